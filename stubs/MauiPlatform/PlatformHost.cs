// Stands in for the platform start of a MAUI app (on Android, MauiApplication and the platform build of MAUI Essentials):
// the portable (plain net10.0) build has no device information (DeviceInfo throws NotImplementedInReferenceAssemblyException)
// and no main-thread dispatcher. Init gives DeviceInfo the facts of this machine and a dispatcher that runs the work at
// once on the calling thread (no UI thread here). A host calls it before MauiProgram.CreateMauiApp().
using System.Reflection;
using System.Runtime.InteropServices;
using Microsoft.Maui.Devices;
using Microsoft.Maui.Dispatching;

namespace MauiPlatform
{
    public static class PlatformHost
    {
        public static void Init()
        {
            // DeviceInfo.SetCurrent is the platform builds' own hook (internal to MAUI Essentials).
            typeof(DeviceInfo).GetMethod("SetCurrent", BindingFlags.Static | BindingFlags.NonPublic)!.Invoke(null, new object[] { new ThisMachine() });
            DispatcherProvider.SetCurrent(new InlineDispatcher());
        }

        private sealed class ThisMachine : IDeviceInfo
        {
            private static string Dmi(string name) =>
                File.Exists("/sys/class/dmi/id/" + name) ? File.ReadAllText("/sys/class/dmi/id/" + name).Trim() : "unknown";

            public string Model => Dmi("product_name");
            public string Manufacturer => Dmi("sys_vendor");
            public string Name => Environment.MachineName;
            public string VersionString => Environment.OSVersion.Version.ToString();
            public Version Version => Environment.OSVersion.Version;
            public DevicePlatform Platform => DevicePlatform.Create(RuntimeInformation.OSDescription);
            public DeviceIdiom Idiom => DeviceIdiom.Desktop;
            public DeviceType DeviceType => DeviceType.Physical;
        }

        private sealed class InlineDispatcher : IDispatcherProvider, IDispatcher
        {
            public IDispatcher GetForCurrentThread() => this;
            public bool IsDispatchRequired => false;
            public bool Dispatch(Action action) { action(); return true; }
            public bool DispatchDelayed(TimeSpan delay, Action action) => false;
            public IDispatcherTimer CreateTimer() => throw new NotSupportedException();
        }
    }
}
