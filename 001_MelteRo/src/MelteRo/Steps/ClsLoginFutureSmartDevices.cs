/*
 * Signs in to a device's embedded web server with the pipeline's admin credentials and returns one
 * usable session cookie. It returns null when sign-in reports an error, when no cookies exist for
 * the device's HTTPS root, when every cookie has expired, or when anything throws.
 */
using System;
using System.Net;
using MelteRo.Pipes;
using FutureSmartEws.Client;

namespace MelteRo.Steps
{
    static class ClsLoginFutureSmartDevices
    {
        public static Cookie Login(IPipeline pipeline)
        {
            Cookie cookieGuest = null;

            try
            {
                FutureSmartEwsClient client = new FutureSmartEwsClient(pipeline.Access.Address, pipeline.Access.Credentials.AdminUserName, pipeline.Access.Credentials.AdminPassword);
                client.TrySignIn(out var resultantCookieContainer, out var exception);

                var uri = new Uri("https://" + pipeline.Access.Address + "/");
                CookieCollection cookies = resultantCookieContainer?.GetCookies(uri);

                if (cookies != null && exception == null)
                {
                    // Takes the first unexpired cookie in collection order and ignores any later
                    // ones.
                    foreach (Cookie c in cookies)
                    {
                        if (!c.Expired)
                        {
                            cookieGuest = c;
                            break;
                        }
                    }
                }
            }
            catch (Exception)
            {
                cookieGuest = null;
            }
            return cookieGuest;
        }
    }
}
