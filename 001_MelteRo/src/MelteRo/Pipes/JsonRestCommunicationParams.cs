using System;

namespace MelteRo.Pipes
{
    /// <summary>
    /// Apply JSON REST XML data bundle parameters to the IPipeline.
    /// </summary>
    class JsonRestCommunicationParams : HttpCommunicationParams
    {
        public HttpOperationType SetOpType { get; set; }
        public HttpOperationType GetOpType { get; set; }

        /// <summary>
        /// Apply JSON REST XML data bundle parameters to the IPipeline.
        /// </summary>
        /// <param name="pipeline">Pipeline to check for additional params.</param>
        public JsonRestCommunicationParams(IPipeline pipeline, string url) : base(pipeline, url)
        {

            // Get the Content-type header, if any.
            pipeline.Parameters.TryGetValue("contentTypeHeader", out object contentTypeHeader);
            // The cast to string throws if the parameter is not a string; empty values add no
            // header.
            if ((contentTypeHeader != null) && (!string.IsNullOrEmpty((string)contentTypeHeader)))
            {
                Headers.Add("Content-type", contentTypeHeader.ToString());
            }

            pipeline.Parameters.TryGetValue("getOperation", out object getOp);
            if (getOp != null)
            {
                // Enum.Parse is case-sensitive and throws on a name it does not know. When the
                // parameter is missing, the property keeps the enum default.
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
