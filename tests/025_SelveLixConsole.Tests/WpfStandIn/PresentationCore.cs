// Stands in for WPF's PresentationCore (Windows only; Mono has none) so 025's converters load in tests.
using System.Reflection;

[assembly: AssemblyVersion("4.0.0.0")]

namespace System.Windows
{
    public enum Visibility : byte { Visible, Hidden, Collapsed }
}
