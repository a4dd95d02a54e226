/*
 * Builds a header for every outgoing WCF request from three registry values and the current UTC
 * time. BeforeSendRequest reads AuthorizationKey, RegistrationKey and InstanceID through
 * RegistryClass and passes a non-empty authorization value through Controller.GetData. It then
 * adds a timestamp and joins the three values into one NordaVoClientCookie string on the request's
 * HTTP properties. AfterReceiveReply does nothing, and no correlation state passes between the two
 * calls.
 */
namespace IXVEVO.NordaVo.ManagementConsole.Client.Controller
{
    using IXVEVO.NordaVo.ManagementConsole.Client.Common;
    using IXVEVO.NordaVo.ManagementConsole.ExceptionAndLogging;
    using System;
    using System.ServiceModel.Channels;
    using System.ServiceModel.Dispatcher;
    using System.Net;
    using System.Globalization;

    /// <summary>
    /// Attached to every client endpoint by InterceptorBehaviorExtension, so each outgoing service
    /// call gets the NordaVoClientCookie built here.
    /// </summary>
    public class CookieMessageInspector : IClientMessageInspector
    {
        // Called after client receives reply
        public void AfterReceiveReply(ref Message reply,
        object correlationState)
        {
        }

        // Called before client sends request
        public object BeforeSendRequest(ref Message request,
        System.ServiceModel.IClientChannel channel)
        {
            // Any exception below, including a NullReferenceException from Trim when a lookup
            // yields null, is logged by the catch. If that happens before the property is set, the
            // request is sent without this header.
            try
            {
                NordaVoExceptionAndLogger.Log(NordavoLogCategory.Trace, "Begin::CookieMessageInspector:BeforeSendRequest(ref System.ServiceModel.Channels.Message request, System.ServiceModel.IClientChannel channel)");
                string auth = RegistryClass.RegClassInstance.GetRegistryFieldValue("AuthorizationKey");
                if (!string.IsNullOrEmpty(auth))
                {
                    // Only a non-empty stored key goes through GetData; an empty or null one skips
                    // the call.
                    auth = Controller.ControllerInstance.GetData(auth);
                }
                string reg = RegistryClass.RegClassInstance.GetRegistryFieldValue("RegistrationKey");
                string ins = RegistryClass.RegClassInstance.GetRegistryFieldValue("InstanceID");

                // Each ternary yields the trimmed value either way, so these lines amount to a
                // trim.
                auth = string.IsNullOrEmpty(auth.Trim()) ? string.Empty : auth.Trim();
                reg = string.IsNullOrEmpty(reg.Trim()) ? string.Empty : reg.Trim();
                ins = string.IsNullOrEmpty(ins.Trim()) ? string.Empty : ins.Trim();

                string cookievalues = string.Empty;
                // The en-US format keeps the timestamp text the same whatever the machine's
                // regional settings.
                var dat = DateTime.UtcNow.ToString(new CultureInfo("en-US")).ToString();
                auth = auth.Trim() + "|" + dat;
                // cookievalues is empty only on the first append, so only the first pair lacks a
                // leading &. With auth "abc", reg "r1" and ins "i9" the result is
                // AuthorizationKey~abc|<time>&RegistrationKey~r1&InstanceId~i9.
                cookievalues += string.IsNullOrEmpty(cookievalues) ? "AuthorizationKey~" + auth.Trim() : "&AuthorizationKey~" + auth.Trim();
                cookievalues += string.IsNullOrEmpty(cookievalues) ? "RegistrationKey~" + reg.Trim() : "&RegistrationKey~" + reg.Trim();
                cookievalues += string.IsNullOrEmpty(cookievalues) ? "InstanceId~" + ins.Trim() : "&InstanceId~" + ins.Trim();
                // Adding New Cookie
                HttpRequestMessageProperty cookieValue = new HttpRequestMessageProperty();
                // The value goes under the Set-Cookie header name, not Cookie, so the reading side
                // must look for that header.
                cookieValue.Headers[HttpResponseHeader.SetCookie] =
                "NordaVoClientCookie=" + cookievalues;

                // Assigning by name replaces any HttpRequestMessageProperty already on the
                // message.
                request.Properties[HttpRequestMessageProperty.Name] = cookieValue;
                NordaVoExceptionAndLogger.Log(NordavoLogCategory.Trace, "End::CookieMessageInspector:BeforeSendRequest(ref System.ServiceModel.Channels.Message request, System.ServiceModel.IClientChannel channel)");
                return null;
            }
            catch (Exception ex)
            {
                NordaVoExceptionAndLogger.Log(NordavoLogCategory.Error, "Error::CookieMessageInspector:BeforeSendRequest(ref System.ServiceModel.Channels.Message request, System.ServiceModel.IClientChannel channel) : " + ex.Message);
                return null;
            }
        }
    }
}
