/*
 * Creates a WppClient from a settings source, tracer support and an HttpClient, passing null for
 * all other base constructor arguments.
 */
using System.Net.Http;

namespace IXVEVO.JamServices.Libraries.Wpp
{
    public class WppClientInjectable : WppClient
    {
        public WppClientInjectable(IWppSettingsSource wppSettingsSource, ITracerSupport tracerSupport, HttpClient httpClient)
                                               : base(null, null, null, wppSettingsSource, tracerSupport, null, httpClient)
        {
        }
    }
}
