/*
 * Reads a response body synchronously as text or bytes, blocking the caller until the read
 * finishes and returning null when any exception is raised.
 */
using System;
using System.Net.Http;
using System.Threading.Tasks;

namespace EapNetworkLib
{
    public static class HttpResponseMessageExtensions
    {
        public static string GetStringContent(this HttpResponseMessage response)
        {
            try
            {
                // Exceptions from the read surface through Result wrapped in AggregateException,
                // which the catch turns into null.
                return Task.Run(() => (response.Content)?.ReadAsStringAsync()).Result;
            }
            catch (Exception)
            {
                return null;
            }
        }

        public static byte[] GetByteContent(this HttpResponseMessage response)
        {
            try
            {
                return Task.Run(() => (response.Content)?.ReadAsByteArrayAsync()).Result;
            }
            catch (Exception)
            {
                return null;
            }
        }
    }
}
