using System.Net;
using System.Net.Http;
using System.Web.Http.Controllers;
using System.Web.Http.Filters;
using IXVEVO.Ralvidor.Common.Utility;
using IXVEVO.Ralvidor.Connector.Base.FeatureEnablement;

namespace IXVEVO.Ralvidor.Connector.Base.Web
{
    /// <summary>
    /// Authorization attribute for feature enablement. Uses the feature manager to check whether the
    /// specified feature is enabled or not. THe feature itself should be defined in the features.js file.
    /// </summary>
    [System.AttributeUsage(System.AttributeTargets.Class | System.AttributeTargets.Method)]
    public sealed class FeatureEnablementAttribute : AuthorizationFilterAttribute
    {
        /// <summary>
        /// The feature manager that is used to check whether the feature is enabled
        /// </summary>
        private readonly IFeatureEnablementManager featureManager;

        /// <summary>
        /// Gets the name of the feature.
        /// </summary>
        /// <value>
        /// The name of the feature.
        /// </value>
        public string FeatureName { get; private set; }

        /// <summary>
        /// Initializes a new instance of the FeatureEnablementAttribute class.
        /// </summary>
        /// <param name="featureName">The feature to check - this needs to be defined in features.js</param>
        public FeatureEnablementAttribute(string featureName)
        {
            this.FeatureName = featureName;
            // Each attribute instance creates its own manager, ignoring the dependency container.
            // The feature state comes from whatever FeatureEnablementManager reads.
            this.featureManager = new FeatureEnablementManager();
        }

        /// <summary>
        /// Called when [authorization].
        /// </summary>
        /// <param name="actionContext">The action context.</param>
        public override void OnAuthorization(HttpActionContext actionContext)
        {
            Guard.ArgumentNotNull(actionContext, "actionContext");
            // The base filter runs first, so the feature check happens after it.
            base.OnAuthorization(actionContext);

            if (!featureManager.IsEnabled(this.FeatureName))
            {
                // A disabled feature answers 404, which hides the endpoint instead of reporting
                // that access was refused.
                actionContext.Response = new HttpResponseMessage(HttpStatusCode.NotFound);
            }
        }
    }
}
