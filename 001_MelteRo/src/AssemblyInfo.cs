using System.Reflection;
using System.Runtime.CompilerServices;

[assembly: AssemblyTitle("MelteRo")]
[assembly: AssemblyDescription("MelteRo")]
[assembly: AssemblyCompany("Example Devices Inc.")]
[assembly: AssemblyProduct("MelteRo")]
[assembly: AssemblyCopyright("Copyright © 2015")]

[assembly: AssemblyVersion("3.122.3.0")]
[assembly: AssemblyFileVersion("3.122.3.0")]
[assembly: InternalsVisibleTo("Tests")]
