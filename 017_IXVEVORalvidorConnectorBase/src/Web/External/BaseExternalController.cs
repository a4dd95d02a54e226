using System.Security.Claims;
using System.Web.Http;
using IXVEVO.Ralvidor.Common.Diagnostic;
using IXVEVO.Ralvidor.Common.Utility;
using System.Web.Http.Filters;
using IXVEVO.Ralvidor.Connector.Base.Web;
using IXVEVO.Ralvidor.Common.Api.Proxy;
using System.Net.Http;
using Microsoft.Owin;
using System.Web;
using Microsoft.Owin.Builder;

namespace IXVEVO.Ralvidor.Connector.Base.Web.External
{
    /// <summary>
    /// Abstract base class for the external Controller of a connector in order to support
    /// its own authentication logic, responsive desktop process, etc.  This allows the
    /// connector's external controller to easily access the router, database, utilities, etc.
    /// </summary>
    public abstract class BaseExternalController : ApiController
    {

        #region Constructors and Finalizer

        /// <summary>
        /// Being abstract, this type is never picked as a controller itself when it is the type
        /// argument of TypedHttpControllerTypeResolver. Only its concrete public subclasses are
        /// resolved.
        /// </summary>
        protected  BaseExternalController(): base()
        {
        }

        #endregion
    }
}
