namespace IXVEVO.Ralvidor.Connector.Base.Web
{
    /// <summary>
    /// Result of a diagnostics test.
    /// </summary>
    public class DiagnosticsResult
    {
        /// <summary>
        /// Gets or sets the name of the test
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// Gets or sets the result of the test
        /// </summary>
        public string Result { get; set; }

        /// <summary>
        /// Gets or sets the action suggested by the test error, if any
        /// </summary>
        public string Action { get; set; }
    }
}
