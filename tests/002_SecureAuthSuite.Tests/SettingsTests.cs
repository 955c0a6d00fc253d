using System.Net;
using System.Net.Sockets;
using Secure.Auth.Suite.Common.Data;
using Secure.Auth.Suite.Mobile.Models;
using Secure.Auth.Suite.Mobile.Resx;
using Secure.Auth.Suite.Mobile.ViewModel;
using Secure.Auth.Suite.Mobile.Views;
using DnsServer;
using IrpServer;
using Xunit;

namespace SecureAuthSuite.Tests
{
    [Collection("app")]
    public class SettingsTests
    {
        private static SettingsViewModel OpenSettings(SecureAuthViewModel vm)
        {
            vm.OnNavigation(UIState.SETTINGS);
            return Assert.IsType<SettingsViewModel>(Application.Current!.MainPage!.Navigation.NavigationStack.Last().BindingContext);
        }

        [Fact]
        public void Sync_fetches_the_account_configuration_again()
        {
            AppHost.FreshApp();
            using var dns = new DnsStandIn(AppHost.DnsPort);
            using var irp = new IrpServerStandIn(AppHost.AnyPort);
            dns.AddSrv("_irp._tcp.corp.test", "127.0.0.1", irp.Port);
            var vm = new SecureAuthViewModel { SelectedAccount = new Account { UserId = IrpServerStandIn.UserId, Domain = "corp.test", Token = IrpServerStandIn.Password } };
            var settings = OpenSettings(vm);

            settings.SyncConfigurationCommand.Execute(null);

            Assert.True(AppHost.WaitFor(() => settings.ToastType != ToastMessageType.Hidden && !settings.IsSyncing), "no sync result");
            Assert.Equal(ToastMessageType.Success, settings.ToastType);
            Assert.Equal(AppResources.AccSyncSuccess, settings.ToastTitle);
            using var db = new SASDbContext();
            Assert.Equal("help@corp.test", db.Accounts.Single().ContactEmail);
        }

        [Fact]
        public void Sync_without_a_reachable_server_asks_the_user_to_sign_in()
        {
            AppHost.FreshApp();
            var closed = new TcpListener(IPAddress.Loopback, 0);
            closed.Start();
            int port = ((IPEndPoint)closed.LocalEndpoint).Port;
            closed.Stop();
            using var dns = new DnsStandIn(AppHost.DnsPort);
            dns.AddSrv("_irp._tcp.corp.test", "127.0.0.1", port);
            var vm = new SecureAuthViewModel { SelectedAccount = new Account { UserId = IrpServerStandIn.UserId, Domain = "corp.test" } };
            var settings = OpenSettings(vm);

            settings.SyncConfigurationCommand.Execute(null);

            Assert.True(AppHost.WaitFor(() => Application.Current!.MainPage!.Navigation.ModalStack.Count > 0), "no sign-in page");
            Assert.IsType<Authenticate>(Application.Current!.MainPage!.Navigation.ModalStack.Last());
            Assert.True(settings.IsAuthenticationOn);
            Assert.True(settings.IsSyncing);
        }
    }
}
