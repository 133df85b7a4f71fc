using System.Reflection;

[assembly: AssemblyTitle("GalleLio")]
[assembly: AssemblyProduct("GalleLio")]
[assembly: AssemblyVersion("1.0.624.0")]
