namespace MelteRo.Pipes
{
    /// <summary>
    /// Parameters to send over via the DSMP protocol.
    /// </summary>
    class DsmpRequestParams
    {
        /// <summary>
        /// Element name.
        /// </summary>
        public string Element { get; set; }

        /// <summary>
        /// Sub-Element attribute name.
        /// </summary>
        public string Attribute { get; set; }

        /// <summary>
        /// For some reason DSMP includes windowsDomainNameHint in the post request.
        /// If it's not supplied we'll send an empty string to retain full compatibility with the old Samm implementation.
        /// </summary>
        public string WindowsDomainNameHint { get; set; }

        /// <summary>
        /// Apply DSMP data bundle parameters to the IPipeline.
        /// </summary>
        /// <param name="pipeline">Pipeline to check for additional params.</param>
        public DsmpRequestParams(IPipeline pipeline)
        {
            // Missing keys leave these null. A value that is not a string makes the cast throw.
            pipeline.Parameters.TryGetValue("element", out object element);
            pipeline.Parameters.TryGetValue("attribute", out object attribute);

            this.Element = (string)element;
            this.Attribute = (string)attribute;

            pipeline.Parameters.TryGetValue("domainNameHint", out object windowsDomainNameHint);
            // This can stay null here, even though the property docs mention an empty string.
            this.WindowsDomainNameHint = (string)windowsDomainNameHint;
        }
    }
}
