using System.Collections.Generic;
using System.Threading.Tasks;
using System.Web.Http;
using IXVEVO.Ralvidor.Common.Api.Proxy;
using IXVEVO.Ralvidor.Common.Diagnostic;
using IXVEVO.Ralvidor.Common.Utility;
using System.Net;
using Newtonsoft.Json.Linq;

namespace IXVEVO.Ralvidor.Connector.Base.Web
{
    /// <summary>
    /// API Controller for /api/customerPreferences that is used by Connector to update preferences
    /// </summary>
    [RoutePrefix("api/customerPreferences")]
    public class CustomerPreferencesController : BaseInternalController
    {
        private static readonly ITracer Tracer = InstrumentationFactory.CreateTracer(typeof(CustomerPreferencesController));
        private readonly IConnector cloudProxy;

        /// <summary>
        /// Initializes a new instance of the CustomerPreferencesController class.
        /// </summary>
        /// <param name="cloudProxy">
        /// The cloud proxy.
        /// </param>
        public CustomerPreferencesController(IConnector cloudProxy)
        {
            Guard.ArgumentNotNull(cloudProxy, "cloudProxy");
            this.cloudProxy = cloudProxy;
        }

        /// <summary>
        ///  [PUT] -> updates Customer Preferences
        /// </summary>
        /// <param name="customerPreferences"> The connector preferences to update.</param>
        [RequireApiKey]
        [Route("")]
        public Task Put(Dictionary<string, JToken> customerPreferences)
        {
            Tracer.DebugMsg("Entering CustomerPreferenceController Put Method");
            // A body that is missing or cannot be bound to the dictionary arrives as null and is
            // rejected with 400.
            if (customerPreferences == null)
            {
                Tracer.DebugMsg("customerPreferences is null. Throwing HttpException");
                throw new HttpResponseException(HttpStatusCode.BadRequest);
            }

            // The task is returned without awaiting, so any failure in the update shows up when
            // Web API awaits the task.
            return cloudProxy.UpdateCustomerPreferencesAsync(customerPreferences);
        }
    }
}
