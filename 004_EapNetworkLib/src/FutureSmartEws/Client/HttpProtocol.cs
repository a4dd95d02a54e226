/*
 * Names the two URL schemes, https and http, as lowercase enum members.
 */
using System.Net.Http;
using System.Security.Cryptography;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Formatting = Newtonsoft.Json.Formatting;

namespace FutureSmartEws.Client
{
    public enum HttpProtocol
    {
        https,
        http
    }
}
