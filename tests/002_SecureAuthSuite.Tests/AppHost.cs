using System.Reflection;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Maui.Devices;
using Microsoft.Maui.Dispatching;
using Secure.Auth.Suite.Common.Models.Data;
using Secure.Auth.Suite.Mobile.Services;
using Secure.Auth.Suite.Mobile.Utils;
using Xunit;

namespace SecureAuthSuite.Tests
{
    [CollectionDefinition("app", DisableParallelization = true)]
    public class AppCollection { }

    /// <summary>
    /// The app's service locator with the platform services of a device, as MauiProgram wires them: the app's own
    /// certificate validation, and small stand-ins below for the Android ones that are not built. The app's database goes
    /// to a temporary folder.
    /// </summary>
    internal static class AppHost
    {
        private static bool _started;
        public static readonly Reminders Notifications = new();

        public static void Start()
        {
            if (_started) return;
            _started = true;
            string data = Path.Combine(Path.GetTempPath(), "sas-tests-" + Environment.ProcessId);
            Directory.CreateDirectory(data);
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", data);
            typeof(DeviceInfo).GetMethod("SetCurrent", BindingFlags.Static | BindingFlags.NonPublic)!.Invoke(null, new object[] { new TestDevice() });
            DispatcherProvider.SetCurrent(new InlineDispatcher());
            var services = new ServiceCollection()
                .AddSingleton<IDNSService, DeviceDns>()
                .AddSingleton<IDeviceInformation, TestDevice>()
                .AddSingleton<INotificationService>(Notifications)
                .AddSingleton<ICertValidation, Secure.Auth.Suite.Mobile.Platforms.Services.CertValidation>();
            ServiceHelper.Initialize(services.BuildServiceProvider());
        }

        /// <summary>An empty app database and a new application (its main page: Home in a navigation stack).</summary>
        public static void FreshApp()
        {
            Start();
            Microsoft.Data.Sqlite.SqliteConnection.ClearAllPools();
            foreach (string f in Directory.GetFiles(Environment.GetEnvironmentVariable("XDG_DATA_HOME")!, "secure_auth_suite.db*"))
                File.Delete(f);
            Application.Current = new Secure.Auth.Suite.Mobile.App();
        }

        /// <summary>Waits (bounded) for a condition the app reaches on its worker threads.</summary>
        public static bool WaitFor(Func<bool> condition, int seconds = 20)
        {
            var until = DateTime.UtcNow.AddSeconds(seconds);
            while (!condition() && DateTime.UtcNow < until) Thread.Sleep(50);
            return condition();
        }
    }

    internal sealed class TestDevice : IDeviceInformation, IDeviceInfo
    {
        public string GetVendorDeviceId() => "dev-0001";
        public string GetStorageSize() => "64";
        public string GetProcessorDetails() => "arm64";
        public bool GetSecureStorageSupport() => true;
        public string GetSerialNumber() => "SN1";
        public string GetMACAddress() => "02:00:00:00:00:01";
        public string GetModelName() => "Pixel 7 Pro";
        public string GetAndroidDeviceId() => "a1";
        public string Model => "Pixel 7 Pro";
        public string Manufacturer => "Google";
        public string Name => "Alice's phone";
        public string VersionString => "14";
        public Version Version => new(14, 0);
        public DevicePlatform Platform => DevicePlatform.Android;
        public DeviceIdiom Idiom => DeviceIdiom.Phone;
        public DeviceType DeviceType => DeviceType.Physical;
    }

    /// <summary>The renewal reminders the platform would schedule.</summary>
    internal sealed class Reminders : INotificationService
    {
        public readonly List<Certificate> Scheduled = new();
        public void ScheduleNotification(Certificate cert) { lock (Scheduled) Scheduled.Add(cert); }
        public void CheckNotificationsForExistingCerts(List<Certificate> certs) { }
        public void RemoveNotificationForDevice(int deviceId) { }
        public void RemoveNotificationForCertificate(int certificateId) { }
        public void ReadPendingNotifications() { }
    }

    /// <summary>A main-thread dispatcher that runs the work at once (no UI thread here).</summary>
    internal sealed class InlineDispatcher : IDispatcherProvider, IDispatcher
    {
        public IDispatcher GetForCurrentThread() => this;
        public bool IsDispatchRequired => false;
        public bool Dispatch(Action action) { action(); return true; }
        public bool DispatchDelayed(TimeSpan delay, Action action) => false;
        public IDispatcherTimer CreateTimer() => throw new NotSupportedException();
    }
}
