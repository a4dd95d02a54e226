using IXVEVO.Ralvidor.Common.Diagnostic;
using IXVEVO.Ralvidor.Common.Utility;
using System;
using System.Reflection;
using System.Web.Http.Controllers;
using System.Web.Http.Dispatcher;

namespace IXVEVO.Ralvidor.Connector.Base.Web.External
{
    /// <summary>
    /// The TypedHttpControllerTypeResolver implements a custom DefaultHttpControllerTypeResolver. This allows a fine grain control of the controller type resolution.
    /// </summary>
    /// <typeparam name="TBaseController"></typeparam>
    public class TypedHttpControllerTypeResolver<TBaseController> : DefaultHttpControllerTypeResolver where TBaseController : IHttpController
    {
        /// <summary>
        /// The base resolver scans the loaded assemblies and keeps only the types this predicate
        /// accepts.
        /// </summary>
        public TypedHttpControllerTypeResolver() : base(IsExternalController)
        {
        }

        /// <summary>
        /// Matches only visible, non-abstract classes that inherit the generic base type.
        /// </summary>
        /// <param name="controllerType"> <see cref="Type"/> of the controller </param>
        /// <returns> A boolean </returns>
        internal static bool IsExternalController(Type controllerType)
        {
            if (controllerType == null)
            {
                throw new ArgumentNullException("controllerType");
            }

            // All four conditions must hold. This excludes abstract bases, interfaces and
            // non-public or nested-in-non-public types, even when they derive from
            // TBaseController.
            return

                controllerType.IsClass &&
                controllerType.IsVisible &&
                !controllerType.IsAbstract &&
                typeof(TBaseController).IsAssignableFrom(controllerType);
        }

    }
}
