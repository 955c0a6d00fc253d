using NodeStatus = IRP.Common.Enumerator.NodeStatus;
using Secure.Auth.Suite.Common.Data;
using Secure.Auth.Suite.Common.Models.Data;
using Secure.Auth.Suite.Mobile.Models;
using Secure.Auth.Suite.Mobile.Resx;
using Secure.Auth.Suite.Mobile.ViewModel;
using DnsServer;
using IrpServer;
using Xunit;
using Account = Secure.Auth.Suite.Mobile.Models.Account;

namespace SecureAuthSuite.Tests
{
    [Collection("app")]
    public class ActivationTests
    {
        /// <summary>
        /// Signs the account in (server found by DNS SRV), syncs it, and opens the activation screen of the device product,
        /// behind the feature licence check: the server holds no licence, so the app shows the product unavailable.
        /// </summary>
        private static ActivateProcessViewModel OpenActivation(SecureAuthViewModel vm)
        {
            vm.SelectedAccount = new Account { UserId = IrpServerStandIn.UserId, Domain = "corp.test", Token = IrpServerStandIn.Password };
            Assert.True(vm.VerifyIrpConnection());
            vm.SyncEntity("corp.test");
            vm.SelectedProduct = vm.SelectedAccount.SupportedProducts.Single(p => p.Type == Product.STRONG_DEVICE_AUTHENTICATION);
            Assert.Equal(DeviceStatus.UNAVAILABLE, vm.SelectedProduct.Status);
            vm.OnNavigation(UIState.ACTIVATE_PROCESS);
            var page = Application.Current!.MainPage!.Navigation.NavigationStack.Last();
            return Assert.IsType<ActivateProcessViewModel>(page.BindingContext);
        }

        [Fact]
        public void Registers_the_device_and_stores_the_certificate_the_server_provisions()
        {
            AppHost.FreshApp();
            using var dns = new DnsStandIn(AppHost.DnsPort);
            using var irp = new IrpServerStandIn(AppHost.AnyPort);
            dns.AddSrv("_irp._tcp.corp.test", "127.0.0.1", irp.Port);
            var activate = OpenActivation(new SecureAuthViewModel());

            activate.StartRegisterCommand.Execute(null);

            Assert.True(AppHost.WaitFor(() => activate.ProcessState is ProcessState.ACTIVATED or ProcessState.ACTIVATE_ERROR), "activation did not end");
            Assert.Equal(ProcessState.ACTIVATED, activate.ProcessState);
            using var db = new SASDbContext();
            Assert.Equal(DeviceStatus.ACTIVE, db.Devices.Single(d => d.Product == Product.STRONG_DEVICE_AUTHENTICATION).Status);
            Assert.Equal(CertificateStatus.VALID, db.Certificates.Single().Status);
            Assert.Contains(AppHost.Notifications.Scheduled, c => c.SerialNumber == db.Certificates.Single().SerialNumber);
        }

        [Fact]
        public void Certificate_request_of_an_approved_device_stops_at_the_licence_check()
        {
            AppHost.FreshApp();
            using var dns = new DnsStandIn(AppHost.DnsPort);
            using var irp = new IrpServerStandIn(AppHost.AnyPort) { NodeStatusOnRegister = NodeStatus.APPROVED };
            dns.AddSrv("_irp._tcp.corp.test", "127.0.0.1", irp.Port);
            var activate = OpenActivation(new SecureAuthViewModel());
            // The app logs the failure of the request; the licence error is 003's TElCertificateRequest.Generate refusing.
            Exception refused = null;
            var config = new NLog.Config.LoggingConfiguration();
            config.AddRuleForAllLevels(new NLog.Targets.MethodCallTarget("refusal", (e, _) => refused ??= e.Exception as SBBaseClasses.EElLicenseError));
            NLog.LogManager.Configuration = config;

            activate.StartRegisterCommand.Execute(null);

            Assert.True(AppHost.WaitFor(() => activate.ProcessState == ProcessState.ACTIVATE_ERROR), "no activation error");
            Assert.NotNull(refused);
            Assert.Equal(AppResources.ErrActivationFailed, activate.ProcessError);
            using var db = new SASDbContext();
            Assert.Equal(DeviceStatus.APPROVED, db.Devices.Single(d => d.Product == Product.STRONG_DEVICE_AUTHENTICATION).Status);
            Assert.Empty(db.Certificates);
        }
    }
}
