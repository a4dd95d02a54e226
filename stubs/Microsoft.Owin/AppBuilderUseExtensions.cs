// Stand-in for Katana's AppBuilderUseExtensions: inline middleware on IAppBuilder.
using System;
using System.Threading.Tasks;
using Microsoft.Owin;

namespace Owin
{
    public static class AppBuilderUseExtensions
    {
        public static IAppBuilder Use(this IAppBuilder app, Func<IOwinContext, Func<Task>, Task> handler)
        {
            return app.Use((object)handler);
        }
    }
}
