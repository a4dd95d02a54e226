/*
 * Names the three diagnostics tests, with explicit values zero to two.
 */
namespace IXVEVO.Ralvidor.Connector.Base.Web
{
    public enum DiagnosticsTest
    {
        ConfigurationTest = 0,

        ConnectionTest = 1,

        RegistrationTest = 2,
    }
}
