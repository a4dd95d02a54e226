/*
 * Holds the case name and message templates shared by the HTTP diagnostic tests; the inherited
 * request helpers fill DetailsFormat and UnhandledErrorFormat when they build each case result.
 */
namespace IXVEVO.Ralvidor.Connector.Ext.Diagnostics.Http
{
    public abstract class BaseHttpTest : DeviceDiagnosticTest
    {
        #region Case names
        public const string HttpGetCaseName = "HttpGet";
        #endregion

        #region Error messages
        public const string UnhandledErrorFormat = "Caught exception {0} ({1}) with message: '{2}'";
        #endregion

        #region Values
        public const string EmptyContentValue = "Http request response content was empty";
        #endregion

        #region Details strings
        public const string DetailsFormat = "{0} request against '{1}' responded with '{2}: {3}'";
        #endregion
    }
}
