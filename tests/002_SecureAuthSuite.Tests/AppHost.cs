using System.Net;
using MauiPlatform;
using Secure.Auth.Suite.Mobile;
using Secure.Auth.Suite.Mobile.Platforms.Services;
using Secure.Auth.Suite.Mobile.Services;
using Secure.Auth.Suite.Mobile.Utils;
using Xunit;

namespace SecureAuthSuite.Tests
{
    [CollectionDefinition("app", DisableParallelization = true)]
    public class AppCollection { }

    /// <summary>
    /// The app as its host starts it: the platform (stubs/MauiPlatform), then MauiProgram, which registers the device
    /// services (stubs/SecureAuthDevice). The device's DNS server is the DNS stand-in on 127.0.0.1; the app's database and
    /// device folder go to a temporary folder.
    /// </summary>
    internal static class AppHost
    {
        private static bool _started;
        public static readonly IPEndPoint DnsPort = new(IPAddress.Loopback, 53), AnyPort = new(IPAddress.Loopback, 0);

        public static NotificationService Notifications => (NotificationService)ServiceHelper.GetService<INotificationService>();

        public static void Start()
        {
            if (_started) return;
            _started = true;
            string data = Path.Combine(Path.GetTempPath(), "sas-tests-" + Environment.ProcessId);
            Directory.CreateDirectory(data);
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", data);
            Environment.SetEnvironmentVariable("SECUREAUTH_DNS_SERVERS", "127.0.0.1");
            PlatformHost.Init();
            MauiProgram.CreateMauiApp();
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
}
