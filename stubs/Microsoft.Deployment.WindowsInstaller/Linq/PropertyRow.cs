// Stand-in for a row of DTF's Property table query: one property of an installer database.
namespace Microsoft.Deployment.WindowsInstaller.Linq
{
    public class PropertyRow
    {
        public string Property { get; set; }

        public string Value { get; set; }
    }
}
