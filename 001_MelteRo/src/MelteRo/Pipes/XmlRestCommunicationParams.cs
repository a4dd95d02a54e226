/*
 * Extends the shared HTTP parameter parsing by reading optional entries from the pipeline's
 * Parameters: a Content-type header, a Connection header, and the get and set operation types. The
 * base constructor runs first, so Address, port handling and the empty Headers dictionary are
 * ready before these headers are added.
 */
using System;

namespace MelteRo.Pipes
{
    /// <summary>
    /// Apply REST communication parameters to the IPipeline.
    /// </summary>
    internal class XmlRestCommunicationParams : HttpCommunicationParams
    {
        public HttpOperationType SetOpType { get; set; }
        public HttpOperationType GetOpType { get; set; }

        /// <summary>
        /// Apply REST communication parameters to the IPipeline.
        /// </summary>
        /// <param name="pipeline">Pipeline to check for additional params.</param>
        public XmlRestCommunicationParams(IPipeline pipeline, string url) : base(pipeline, url)
        {

            // Setup the additional headers, if any.
            pipeline.Parameters.TryGetValue("contentTypeHeader", out object contentTypeHeader);
            // The cast to string throws InvalidCastException if the parameter is present but not a
            // string, and an empty string adds no header.
            if ((contentTypeHeader != null) && (!string.IsNullOrEmpty((string)contentTypeHeader)))
            {
                this.Headers.Add("Content-type", contentTypeHeader.ToString());
            }

            pipeline.Parameters.TryGetValue("connectionTypeHeader", out object connectionHeader);
            if ((connectionHeader != null) && (!string.IsNullOrEmpty((string)connectionHeader)))
            {
                this.Headers.Add("Connection", connectionHeader.ToString());
            }

            pipeline.Parameters.TryGetValue("getOperation", out object getOp);
            if (getOp != null)
            {
                // Enum.Parse throws on a name that is not an HttpOperationType member; when the
                // key is absent the property keeps its default value.
                this.GetOpType = (HttpOperationType)Enum.Parse(typeof(HttpOperationType), getOp.ToString());
            }

            pipeline.Parameters.TryGetValue("setOperation", out object setOp);
            if (setOp != null)
            {
                this.SetOpType = (HttpOperationType)Enum.Parse(typeof(HttpOperationType), setOp.ToString());
            }

        }
    }
}
