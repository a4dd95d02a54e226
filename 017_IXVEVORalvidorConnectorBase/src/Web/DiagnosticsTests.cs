using System.Collections.Generic;

namespace IXVEVO.Ralvidor.Connector.Base.Web
{
    /// <summary>
    /// Returns a list of the available diagnositc tests.
    /// </summary>
    public class DiagnosticsTests
    {
        /// <summary>
        /// Constructor that initializes the <see cref="Tests" /> property.
        /// </summary>
        public DiagnosticsTests()
        {
            // The names listed are the enum member names, which are exactly what the diagnostics
            // controller accepts as a test name.
            Tests = System.Enum.GetNames(typeof(DiagnosticsTest));
        }

        /// <summary>
        /// Gets or sets Tests;
        /// </summary>
        public IEnumerable<string> Tests { get; private set; }
    }
}
