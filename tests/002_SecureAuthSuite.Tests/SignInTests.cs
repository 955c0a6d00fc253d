using DnsServer;
using IrpServer;
using Secure.Auth.Suite.Mobile.Models;
using Secure.Auth.Suite.Mobile.Resx;
using Secure.Auth.Suite.Mobile.ViewModel;
using Secure.Auth.Suite.Mobile.Views;
using Xunit;

namespace SecureAuthSuite.Tests
{
    /// <summary>The first start of the app with no account: its sign-in page, as the app opens it (SecureAuthViewModel.Init).</summary>
    [Collection("app")]
    public class SignInTests
    {
        private static AuthenticationViewModel SignIn(string password)
        {
            var navigation = Application.Current!.MainPage!.Navigation;
            ((SecureAuthViewModel)navigation.NavigationStack[0].BindingContext).Init();
            var auth = (AuthenticationViewModel)Assert.IsType<Authenticate>(navigation.NavigationStack.Last()).BindingContext;
            auth.Username = IrpServerStandIn.UserId;
            auth.Passphrase = password;
            auth.ConnectCommand.Execute(null);
            Assert.True(AppHost.WaitFor(() => auth.AuthState == AuthState.FAILED || navigation.NavigationStack.Last() is AccountHome), "sign-in did not end");
            return auth;
        }

        [Fact]
        public void Signing_in_opens_the_account_above_home()
        {
            AppHost.FreshApp();
            using var dns = new DnsStandIn(AppHost.DnsPort);
            using var irp = new IrpServerStandIn(AppHost.AnyPort);
            dns.AddSrv("_irp._tcp.corp.test", "127.0.0.1", irp.Port);

            SignIn(IrpServerStandIn.Password);

            var stack = Application.Current!.MainPage!.Navigation.NavigationStack;
            Assert.Collection(stack, p => Assert.IsType<Home>(p), p => Assert.IsType<AccountHome>(p));
        }

        [Fact]
        public void A_wrong_password_shows_the_invalid_credentials_text()
        {
            AppHost.FreshApp();
            using var dns = new DnsStandIn(AppHost.DnsPort);
            using var irp = new IrpServerStandIn(AppHost.AnyPort);
            dns.AddSrv("_irp._tcp.corp.test", "127.0.0.1", irp.Port);

            AuthenticationViewModel auth = SignIn("wrong");

            Assert.Equal(AuthState.FAILED, auth.AuthState);
            Assert.Equal(AppResources.ErrInvalidCredentials, auth.ProcessError);
        }
    }
}
