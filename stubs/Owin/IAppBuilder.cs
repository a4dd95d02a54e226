// Stand-in for Owin's IAppBuilder: the list of middleware a web app is built from, plus the
// properties the host and the app share (the host puts its server object there).
using System.Collections.Generic;

namespace Owin
{
    public interface IAppBuilder
    {
        IDictionary<string, object> Properties { get; }

        /// <summary>
        /// Appends a middleware; the host of this stand-in takes a
        /// Func&lt;Microsoft.Owin.IOwinContext, Func&lt;Task&gt;, Task&gt;.
        /// </summary>
        IAppBuilder Use(object middleware, params object[] args);
    }
}
