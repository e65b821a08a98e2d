using System.Reflection;

[assembly: AssemblyTitle("ZenviNia.ggMCM")]
[assembly: AssemblyDescription("Import Structural Modelling Files in .ism.dgn format")]
[assembly: AssemblyConfiguration("")]
[assembly: AssemblyCompany("ZenviNia Pty Ltd")]
[assembly: AssemblyProduct("ZenviNia")]
[assembly: AssemblyCopyright("")]
[assembly: AssemblyTrademark("")]
[assembly: AssemblyCulture("")]
[assembly: AssemblyVersion("25.8.14.8")]
[assembly: AssemblyFileVersion("25.8.14.8")]
[assembly: System.Runtime.InteropServices.Guid("0409033F-DA62-4A64-9EEC-B6ED8F6F5B9A")]
[assembly: System.Runtime.CompilerServices.InternalsVisibleTo("ZenviNia.Tests")]
