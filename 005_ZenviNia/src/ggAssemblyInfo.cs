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
