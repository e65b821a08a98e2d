// Stand-in for Karamba3D, which is not available here: own code written from its callers.
// The guid, product and version are what ggKarambaDetect looks for: it finds this as Karamba 3.1.
using System.Reflection;
using System.Runtime.InteropServices;

[assembly: AssemblyTitle("Karamba")]
[assembly: AssemblyProduct("Karamba3D")]
[assembly: AssemblyVersion("3.1.0.0")]
[assembly: AssemblyFileVersion("3.1.0.0")]
[assembly: Guid("BC862CDA-098E-4d35-B817-D7A4F8FF0E3D")]
