using System;
using System.Reflection;

[assembly: System.Runtime.Versioning.TargetFrameworkAttribute(".NETCoreApp,Version=v6.0", FrameworkDisplayName = ".NET 6.0")]
[assembly: AssemblyInformationalVersionAttribute("24.0.9716")]
#pragma warning disable 436
[assembly: AssemblyCompanyAttribute("&nsoftware Inc.")]
[assembly: AssemblyCopyrightAttribute("Copyright 2023-2025 (c) &nsoftware Inc. All rights reserved.")]
[assembly: AssemblyDescriptionAttribute("Easily handle many details for greater system integration.")]
[assembly: AssemblyFileVersionAttribute("24.0.9716.0")]
[assembly: AssemblyTitleAttribute("RalsaZa")]
[assembly: AssemblyVersionAttribute("24.0.9716.0")]
