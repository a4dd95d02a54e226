using System;
using System.Collections;
using System.Collections.Generic;
using System.Net.Http;
using System.Web.Http;
using System.Web.Http.Filters;
using IXVEVO.Ralvidor.Common.Api.Proxy;

namespace IXVEVO.Ralvidor.Connector.Base.Web
{
    /// <summary>
    /// Filter that converts IEnumerable REsponses to EnumerableResults so that OData can be applied in the controllers
    /// </summary>
    [AttributeUsage(AttributeTargets.Method)]
    public sealed class EnumerableFilter : ActionFilterAttribute
    {
        /// <summary>
        /// Occurs after the action has executed
        /// </summary>
        /// <param name="actionExecutedContext"></param>
        public override void OnActionExecuted(HttpActionExecutedContext actionExecutedContext)
        {
            if (actionExecutedContext != null)
            {
                // Only GET responses are wrapped; other methods keep their content unchanged.
                if (HttpMethod.Get == actionExecutedContext.Request.Method)
                {
                    HttpResponseMessage response = actionExecutedContext.Response;
                    if (response != null)
                    {
                        System.Net.Http.ObjectContent objectContent = response.Content as ObjectContent;
                        if (objectContent != null)
                        {
                            // Dictionaries are also enumerable, but they are left as they are.
                            IEnumerable incomingValue = objectContent.Value as IEnumerable;
                            //Skip if the response is a non-queryable object
                            if (incomingValue != null && !(incomingValue is IDictionary))
                            {
                                // This checks whether the runtime type of the value is generic. A
                                // generic List, for example, passes.
                                Type[] declaredArguments = objectContent.GetType().IsGenericType ? objectContent.GetType().GetGenericArguments()[0].GetGenericArguments() : Type.EmptyTypes;
                                if (incomingValue.GetType().IsGenericType && declaredArguments.Length == 1)
                                {
                                    // The element type is taken from the generic type argument of
                                    // ObjectContent<T>, which is the declared return type and not
                                    // the runtime type. For IEnumerable<Foo> this gives
                                    // EnumerableResults<Foo>. Other declared types take the
                                    // non-generic path below.
                                    Type queryableType = typeof(EnumerableResults<>).MakeGenericType(declaredArguments);

                                    // If the formatter cannot write the wrapper type, the original
                                    // content is kept.
                                    if (objectContent.Formatter.CanWriteType(queryableType))
                                    {
                                        object queryable = Activator.CreateInstance(queryableType);
                                        // The property is found by name at runtime, so renaming
                                        // Results on EnumerableResults<T> breaks this code only
                                        // when it runs.
                                        queryable.GetType().GetProperty("Results").SetValue(queryable, incomingValue, null);

                                        Type contentType =
                                            typeof(ObjectContent<>).MakeGenericType(new[] { queryableType });

                                        object newContent = Activator.CreateInstance(contentType, queryable, objectContent.Formatter);
                                        response.Content = newContent as HttpContent;
                                    }

                                }
                                else
                                {
                                    //enumerable without generic type
                                    if (objectContent.Formatter.CanWriteType(typeof(EnumerableResults)))
                                    {
                                        var queryable = new EnumerableResults
                                                        {
                                                            Results = incomingValue
                                                        };
                                        var newContent = new ObjectContent<EnumerableResults>(queryable, objectContent.Formatter);
                                        response.Content = newContent;
                                    }

                                }
                            }

                        }

                    }
                }
            }
            base.OnActionExecuted(actionExecutedContext);
        }
    }
}
