/*
 * Turns web failures into library-specific exceptions and passes most of them to the Manager
 * through its logging throw methods. The first Handle overload deals with transport failures. It
 * checks the status values first and then looks for lowercase substrings in the Reason text, in a
 * fixed order, so the first match decides the exception type. The second overload deals with HTTP
 * protocol failures. It builds a message from the status code, the host address and the response
 * body with unprintable characters masked. It then picks one of two status-code switches by
 * authentication type. A Gone status skips the Manager and is thrown directly with a fixed
 * message.
 */
using System;
using System.Net;
using System.Text.RegularExpressions;

namespace EapNetworkLib
{
    internal static class WebExceptionHandler
    {
        /// <summary>
        /// startTime is subtracted from DateTime.UtcNow, so it has to be a UTC timestamp or the
        /// reported elapsed time is off by the local offset.
        /// </summary>
        public static void Handle(DeviceAddress device, 
                                     Manager manager, 
                                     string signature, 
                                     DateTime startTime, 
                                     EapWebException webException)
        {
            var message = signature + " failed.";
            // These status checks run before any Reason text matching, so a trust failure or
            // timeout is classified by status whatever its text says.
            if (webException.Status == WebExceptionStatus.TrustFailure)
            {
                manager.ThrowExceptionMessageWithLogging(new EapTlsCertificateInvalidException(message, webException));
            }
            else if (webException.Status == WebExceptionStatus.Timeout)
            {
                var diffTime = DateTime.UtcNow - startTime;
                // The Minutes, Seconds and Milliseconds components of the TimeSpan are used, not
                // its totals. An elapsed time of 75.5 s prints as "01 mins, 15 secs, 500 ms", and
                // whole hours are not shown.
                message = String.Format("{0} timed out after {1:00} mins, {2:00} secs, {3:00} ms",
                                        signature, diffTime.Minutes, diffTime.Seconds, diffTime.Milliseconds);

                manager.ThrowExceptionMessageWithLogging(new EapHttpTimeoutException(message));
            }
            else if (webException.Reason.ToLowerInvariant().Contains("the underlying connection was closed: the connection was closed unexpectedly"))
            {
                // This check has to stay ahead of the generic "closed" check further down. That
                // check also matches this text and would map it to a connection-refused exception
                // instead of a server error.
                message = signature + " Caught a WebException communicating with address=" + device.HostAddress +
                          " " + webException.Message;

                manager.ThrowExceptionMessageWithLogging(new EapInternalServerErrorException(message, webException));
            }
            else if (webException.Reason.ToLowerInvariant().Contains("could not create ssl/tls secure channel"))
            {
                // Only the plain "<signature> failed." message is used here, without the host
                // address or the exception text.
                manager.ThrowExceptionMessageWithLogging(new EapConnectionRefusedException(message, webException));
            }
            else if (webException.Reason.ToLowerInvariant().Contains("the request was aborted"))
            {
                message = signature + " Caught a WebException communicating with address=" + device.HostAddress +
                          " " + webException.Message;

                manager.ThrowExceptionMessageWithLogging(new EapHttpTimeoutException(message, webException));
            }
            else if (webException.Reason.ToLowerInvariant().Contains("unable to connect"))
            {
                message = signature + " Caught a WebException communicating with address=" + device.HostAddress;

                manager.ThrowExceptionMessageWithLogging(new EapConnectionException(message, webException));
            }   
            else if (webException.Reason.ToLowerInvariant().Contains("closed"))
            {
                // Catches any remaining Reason that contains "closed" after the more specific
                // closed-connection text has been tested.
                message = signature + " Caught a WebException communicating with address=" + device.HostAddress + " " +
                          webException.Message;

                manager.ThrowExceptionMessageWithLogging(new EapConnectionRefusedException(message, webException));
            }
            else
            {
                // Any unmatched failure falls through to a general network exception, which goes
                // through ThrowExceptionWithLogging rather than the message variant used above.
                manager.ThrowExceptionWithLogging(new EapNetworkException(message, webException));
            }
        }

        public static void Handle(DeviceAddress device,
                                     Manager manager,
                                     string signature,
                                     EapWebProtocolException webException)
        {
            var message = signature + " failed.";

            // Store status code
            message += $" HTTP status code={webException.Status} for address={device.HostAddress}";

            // Check for content and display
            if (!string.IsNullOrEmpty(webException.Content))
            {
                var result = webException.Content;
                // Every character outside tab, line feed, carriage return and printable ASCII
                // (0x20 to 0x7E) becomes '*', so "café" followed by a NUL character becomes
                // "caf**".
                result = Regex.Replace(result, "[^\\u0009\\u000A\\u000D\\u0020-\\u007E]", "*");
                message += ", content=" + result;
            }

            // Handle error
            if (webException.AuthenticationType == AuthenticationType.Bearer)
            {
                // Only the Bearer type uses the OAuth mapping, and every other authentication type
                // goes to the basic mapping.
                HandleOAuthContext(manager, message, webException);
            }
            else
            {
                HandleBasicAuthContext(manager, message, webException);
            }
        }
        /// <summary>
        /// Differs from the basic mapping only for 401 and 403. Here a 401 is always an OAuth
        /// access failure, and the outcome of a 403 depends on whether the response had a body.
        /// </summary>
        private static void HandleOAuthContext(Manager manager, string message, EapWebProtocolException webException)
        {
            switch (webException.Status)
            {
                case HttpStatusCode.Unauthorized:
                {
                    manager.ThrowExceptionMessageWithLogging(new EapOAuthAccessException(message, webException));
                    break;
                }
                case HttpStatusCode.Forbidden:
                {
                    // A 403 with no body counts as an OAuth access failure. A 403 with a body is
                    // reported as resource-not-found, and that body is already embedded in the
                    // message.
                    if (string.IsNullOrEmpty(webException.Content))
                    {
                        manager.ThrowExceptionMessageWithLogging(new EapOAuthAccessException(message, webException));
                    }
                    else
                    {
                        manager.ThrowExceptionMessageWithLogging(new EapResourceNotFoundException(message, webException));
                    }
                    break;
                }
                case HttpStatusCode.ServiceUnavailable:
                {
                    manager.ThrowExceptionMessageWithLogging(new EapInternalServerErrorException(message, webException));
                    break;
                }
                case HttpStatusCode.NotFound:
                {
                    manager.ThrowExceptionMessageWithLogging(new EapResourceNotFoundException(message, webException));
                    break;
                }
                case HttpStatusCode.InternalServerError:
                {
                    manager.ThrowExceptionMessageWithLogging(new EapInternalServerErrorException(message, webException));
                    break;
                }
                case HttpStatusCode.Gone:
                {
                    // Thrown directly rather than through manager, so the built message with
                    // status and content is dropped and no manager method is called.
                    throw new EapConnectionException("Unable to connect. Device probably disconnected.");
                }
                default:
                {
                    // Any status not listed, such as 400, becomes a general network exception.
                    manager.ThrowExceptionWithLogging(new EapNetworkException(message, webException));
                    break;
                }
            }
        }
        /// <summary>
        /// 401 and 403 map to the same unauthorized-access exception, and the response body is not
        /// checked.
        /// </summary>
        private static void HandleBasicAuthContext(Manager manager, string message, EapWebProtocolException webException)
        {
            switch (webException.Status)
            {
                case HttpStatusCode.Unauthorized:
                case HttpStatusCode.Forbidden:
                {
                    manager.ThrowExceptionMessageWithLogging(new EapUnauthorizedAccessException(message, webException));
                    break;
                }
                case HttpStatusCode.ServiceUnavailable:
                {
                    manager.ThrowExceptionMessageWithLogging(new EapInternalServerErrorException(message, webException));
                    break;
                }
                case HttpStatusCode.NotFound:
                {
                    manager.ThrowExceptionMessageWithLogging(new EapResourceNotFoundException(message, webException));
                    break;
                }
                case HttpStatusCode.InternalServerError:
                {
                    manager.ThrowExceptionMessageWithLogging(new EapInternalServerErrorException(message, webException));
                    break;
                }
                case HttpStatusCode.Gone:
                {
                    // As in the OAuth mapping, this throws directly with a fixed message and
                    // bypasses manager.
                    throw new EapConnectionException("Unable to connect. Device probably disconnected.");
                }
                default:
                {
                    manager.ThrowExceptionWithLogging(new EapNetworkException(message, webException));
                    break;
                }
            }
        }
    }
}
