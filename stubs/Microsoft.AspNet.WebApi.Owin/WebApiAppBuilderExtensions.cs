// Stand-in for Microsoft.AspNet.WebApi.Owin's UseWebApi: each request becomes an HttpRequestMessage
// sent through Web API's HttpServer for the given configuration; the answer is copied to the OWIN
// response. A request that matches no route goes on to the next middleware. Controller types are found
// by Web API's own rule, skipping the types of loaded assemblies that Mono can't load (Mono throws
// TypeLoadException for them, and Web API's resolver would answer every request with 500).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using System.Web.Http;
using System.Web.Http.Controllers;
using System.Web.Http.Dispatcher;
using System.Web.Http.Hosting;
using Microsoft.Owin;

namespace Owin
{
    public static class WebApiAppBuilderExtensions
    {
        public static IAppBuilder UseWebApi(this IAppBuilder builder, HttpConfiguration configuration)
        {
            configuration.Services.Replace(typeof(IHttpControllerTypeResolver), new LoadableControllerTypeResolver());
            var invoker = new HttpMessageInvoker(new HttpServer(configuration));
            return builder.Use((context, next) => Invoke(invoker, context, next));
        }

        private static async Task Invoke(HttpMessageInvoker invoker, IOwinContext context, Func<Task> next)
        {
            var owinRequest = context.Request;
            using (var request = new HttpRequestMessage(new HttpMethod(owinRequest.Method), owinRequest.Uri))
            {
                if (owinRequest.Headers.ContainsKey("Content-Length") || owinRequest.Headers.ContainsKey("Transfer-Encoding"))
                {
                    request.Content = new StreamContent(owinRequest.Body);
                }
                foreach (var header in owinRequest.Headers)
                {
                    if (!request.Headers.TryAddWithoutValidation(header.Key, header.Value))
                    {
                        request.Content?.Headers.TryAddWithoutValidation(header.Key, header.Value);
                    }
                }
                request.Properties[HttpPropertyKeys.IsLocalKey] = new Lazy<bool>(() =>
                    IPAddress.TryParse(owinRequest.RemoteIpAddress, out var address) && IPAddress.IsLoopback(address));

                using (var response = await invoker.SendAsync(request, CancellationToken.None).ConfigureAwait(false))
                {
                    if (response.StatusCode == HttpStatusCode.NotFound && request.Properties.ContainsKey(HttpPropertyKeys.NoRouteMatched))
                    {
                        await next().ConfigureAwait(false);
                        return;
                    }
                    context.Response.StatusCode = (int)response.StatusCode;
                    context.Response.ReasonPhrase = response.ReasonPhrase;
                    var headers = response.Content == null ? response.Headers : response.Headers.Concat(response.Content.Headers);
                    foreach (var header in headers)
                    {
                        context.Response.Headers[header.Key] = header.Value.ToArray();
                    }
                    if (response.Content != null)
                    {
                        await response.Content.CopyToAsync(context.Response.Body).ConfigureAwait(false);
                    }
                }
            }
        }
    
        private sealed class LoadableControllerTypeResolver : DefaultHttpControllerTypeResolver
        {
            public override ICollection<Type> GetControllerTypes(IAssembliesResolver assembliesResolver)
            {
                var controllerTypes = new List<Type>();
                foreach (var assembly in assembliesResolver.GetAssemblies().Where(a => a != null && !a.IsDynamic))
                {
                    Type[] types;
                    try
                    {
                        types = assembly.GetTypes();
                    }
                    catch (System.Reflection.ReflectionTypeLoadException e)
                    {
                        types = e.Types;
                    }
                    catch (TypeLoadException)
                    {
                        continue;
                    }
                    foreach (var type in types)
                    {
                        try
                        {
                            if (type != null && type.IsVisible && IsControllerTypePredicate(type)) controllerTypes.Add(type);
                        }
                        catch (TypeLoadException)
                        {
                        }
                    }
                }
                return controllerTypes;
            }
        }
    }
}
