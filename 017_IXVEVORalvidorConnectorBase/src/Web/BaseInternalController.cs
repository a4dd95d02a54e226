using System.Web.Http;
using IXVEVO.Ralvidor.Common.Api.Proxy;

namespace IXVEVO.Ralvidor.Connector.Base.Web
{
    /// <summary>
    /// The object that INTERNAL ApiControllers inherit from
    /// </summary>
    public abstract class BaseInternalController : ApiController
    {
    }
}
