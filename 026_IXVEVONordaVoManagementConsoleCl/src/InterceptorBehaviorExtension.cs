/*
 * Lets WCF configuration attach the cookie inspector to client endpoints. The class is both the
 * configuration element and the endpoint behavior: CreateBehavior returns a new instance of the
 * class itself. When WCF applies that instance to a client, ApplyClientBehavior adds a new
 * CookieMessageInspector to that client's runtime. The other three IEndpointBehavior hooks are
 * empty, so the behavior adds no binding parameters, does nothing on the service side and performs
 * no validation.
 */
namespace IXVEVO.NordaVo.ManagementConsole.Client.Controller
{
    using System;
    using System.ServiceModel.Configuration;
    using System.ServiceModel.Description;
    using System.ServiceModel.Channels;
    using System.ServiceModel.Dispatcher;
    using IXVEVO.NordaVo.ManagementConsole.Client.Common;

    using IXVEVO.NordaVo.ManagementConsole.ExceptionAndLogging;
    using System.ServiceModel;

    public class InterceptorBehaviorExtension : BehaviorExtensionElement, IEndpointBehavior
        {
            #region Public Properties

            public override Type BehaviorType
            {
                // Must name the type that CreateBehavior returns, which here is this class.
                get { return typeof(InterceptorBehaviorExtension); }
            }

            #endregion

            #region IEndpointBehavior

            public void AddBindingParameters(ServiceEndpoint endpoint, BindingParameterCollection bindingParameters)
            {
            }

            public void ApplyClientBehavior(ServiceEndpoint endpoint, ClientRuntime clientRuntime)
            {
                // Each client runtime gets its own inspector, and the inspector has no fields, so
                // the instances share no state.
                clientRuntime.MessageInspectors.Add(new CookieMessageInspector());
            }

            public void ApplyDispatchBehavior(ServiceEndpoint endpoint, EndpointDispatcher endpointDispatcher)
            {
            }

            public void Validate(ServiceEndpoint endpoint)
            {
            }

            #endregion

           

            protected override object CreateBehavior()
            {
                //return custom endpoint behavior
                return new InterceptorBehaviorExtension();
            }
        }
    
}
