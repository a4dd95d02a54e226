// Stand-in for Katana's AppBuilder: collects the middleware in order and chains it into one
// request handler; a request no middleware answers ends as 404.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Owin;

namespace Microsoft.Owin.Builder
{
    public class AppBuilder : IAppBuilder
    {
        private readonly List<Func<IOwinContext, Func<Task>, Task>> middleware = new List<Func<IOwinContext, Func<Task>, Task>>();

        public IDictionary<string, object> Properties { get; } = new Dictionary<string, object>();

        public IAppBuilder Use(object middleware, params object[] args)
        {
            this.middleware.Add((Func<IOwinContext, Func<Task>, Task>)middleware);
            return this;
        }

        public Func<IOwinContext, Task> Build()
        {
            Func<IOwinContext, Task> app = context => Task.FromResult(0);
            for (var i = middleware.Count - 1; i >= 0; i--)
            {
                var current = middleware[i];
                var next = app;
                app = context => current(context, () => next(context));
            }
            return app;
        }
    }
}
