using System.Collections.Generic;
using System.Net.Http;
using System.Web.Http;
using System.Web.Http.Description;

using IXVEVO.Ralvidor.Common.Diagnostic;
using IXVEVO.Ralvidor.Connector.Base.FeatureEnablement;

namespace IXVEVO.Ralvidor.Connector.Base.Web
{
    /// <summary>
    /// Provides access to customer preference feature setting, generally used by Web UI
    /// </summary>
    [RoutePrefix("api/featureenablement")]
    public class FeatureEnablementController : BaseInternalController
    {
        /// <summary>
        /// An instance of <see cref="ITracer"/> used as the trace handler
        /// on this class.
        /// </summary>
        private static readonly ITracer Tracer = InstrumentationFactory.CreateTracer(typeof(FeatureEnablementController));

        /// <summary>
        /// Used to manage feature enablement
        /// </summary>
        private readonly IFeatureEnablementManager featureManager;

        /// <summary>
        /// Initializes a new instance of the <see cref="FeatureEnablementController"/> class.
        /// </summary>
        /// <param name="featureManager">The feature manager.</param>
        public FeatureEnablementController(IFeatureEnablementManager featureManager)
        {
            this.featureManager = featureManager;
        }

        /// <summary>
        /// Return feature enablement status for all features
        /// </summary>
        /// <returns>A collection of feature settings</returns>
        [ApiExplorerSettings(IgnoreApi = true)]
        [AllowAnonymousAccess]
        [Route("")]
        public IEnumerable<FeatureSetting> Get()
        {
            Tracer.DebugMsg("FeatureEnablementController Get Method");

            // IgnoreApi keeps this action out of generated API descriptions, but it is still
            // reachable at its route.
            return this.featureManager.Features;
        }
    }
}
