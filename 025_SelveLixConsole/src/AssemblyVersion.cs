using System.Reflection;

[assembly : AssemblyVersion("4.5.0.28160")]
[assembly : AssemblyFileVersion("4.5.0.28160")]
