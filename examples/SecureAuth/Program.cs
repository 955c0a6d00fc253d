// Does the host's part of the SecureAuth app (002), as Android's MauiApplication would: the platform start
// (stubs/MauiPlatform), MauiProgram.CreateMauiApp(), the App in its window and its first page, on a freshly installed
// device (its data in a new folder). Then it signs in and activates the device through the app's own view models, against
// the IRP server stand-in that the DNS stand-in names, and prints the states and the result the app shows.
// Usage: SecureAuth [user [password]] (default: the IRP stand-in's alice@corp.test, secret).
using System.ComponentModel;
using System.Security.Cryptography.X509Certificates;
using MauiPlatform;
using Secure.Auth.Suite.Common.Data;
using Secure.Auth.Suite.Common.Models.Data;
using Secure.Auth.Suite.Mobile;
using Secure.Auth.Suite.Mobile.Models;
using Secure.Auth.Suite.Mobile.ViewModel;
using Secure.Auth.Suite.Mobile.Views;

class Program
{
    static int Main(string[] args)
    {
        string data = Directory.CreateTempSubdirectory("secureauth-device-").FullName;
        Environment.SetEnvironmentVariable("XDG_DATA_HOME", data);
        if (Environment.GetEnvironmentVariable("SECUREAUTH_DNS_SERVERS") == null)
            Environment.SetEnvironmentVariable("SECUREAUTH_DNS_SERVERS", "127.0.0.1");
        Console.WriteLine("device data: " + data);

        PlatformHost.Init();
        MauiApp mauiApp = MauiProgram.CreateMauiApp();
        var app = (Secure.Auth.Suite.Mobile.App)mauiApp.Services.GetRequiredService<IApplication>();
        Application.Current = app;
        var window = (Window)((IApplication)app).CreateWindow(null);
        ((IWindow)window).Created();
        var navigation = ((NavigationPage)window.Page).Navigation;
        var home = (Home)navigation.NavigationStack[0];
        Console.WriteLine("first page: Home: " + string.Join(" | ", home.GetVisualTreeDescendants().OfType<Label>().Select(label => label.Text)));

        // With no account on the device the app opens its sign-in page.
        if (!WaitFor(() => navigation.NavigationStack.LastOrDefault() is Authenticate)) return Fail("no sign-in page");
        var auth = (AuthenticationViewModel)navigation.NavigationStack.Last().BindingContext;
        Print(auth, nameof(auth.AuthState), () => "sign-in: " + auth.AuthState);
        auth.Username = args.Length > 0 ? args[0] : "alice@corp.test";
        auth.Passphrase = args.Length > 1 ? args[1] : "secret";
        auth.ConnectCommand.Execute(null);
        if (!WaitFor(() => auth.AuthState == AuthState.FAILED || navigation.NavigationStack.LastOrDefault() is AccountHome, 60))
            return Fail("sign-in did not end");
        if (auth.AuthState == AuthState.FAILED) return Fail(auth.ProcessError);

        var sas = (SecureAuthViewModel)home.BindingContext;
        if (!WaitFor(() => !sas.IsSyncing)) return Fail("account sync did not end");
        Console.WriteLine($"account: {sas.SelectedAccount.Name} <{sas.SelectedAccount.Email}>");
        foreach (ProductModel product in sas.SelectedAccount.SupportedProducts)
            Console.WriteLine($"  {product.Name}: {product.Status}");

        // The IRP stand-in holds no feature licence, so the app shows the device product unavailable (its card opens only
        // its details): the example opens its activation behind that check. The page's button starts the registration.
        sas.SelectedProduct = sas.SelectedAccount.SupportedProducts.Single(p => p.Type == Product.STRONG_DEVICE_AUTHENTICATION);
        sas.OnNavigation(UIState.ACTIVATE_PROCESS);
        if (!WaitFor(() => navigation.NavigationStack.LastOrDefault() is ActivateProcess)) return Fail("no activation page");
        var activate = (ActivateProcessViewModel)navigation.NavigationStack.Last().BindingContext;
        Print(activate, nameof(activate.ProcessState), () => "activation: " + activate.ProcessState);
        activate.StartRegisterCommand.Execute(null);
        if (!WaitFor(() => activate.ProcessState is ProcessState.ACTIVATED or ProcessState.ACTIVATE_ERROR or ProcessState.REGISTER_ERROR, 60))
            return Fail("activation did not end");
        if (activate.ProcessState != ProcessState.ACTIVATED) return Fail(activate.ProcessError);

        using var db = new SASDbContext();
        foreach (Certificate stored in db.Certificates)
        {
            using var cert = X509CertificateLoader.LoadCertificate(stored.Content);
            Console.WriteLine($"stored certificate: {cert.Subject}, issuer {cert.Issuer}, serial {stored.SerialNumber}, valid to {stored.ValidTo:u}, {stored.Status}");
        }
        return 0;
    }

    static void Print(INotifyPropertyChanged viewModel, string property, Func<string> line)
    {
        string last = line();
        Console.WriteLine(last);
        viewModel.PropertyChanged += (_, e) =>
        {
            if (e.PropertyName != property || line() == last) return;
            Console.WriteLine(last = line());
        };
    }

    static bool WaitFor(Func<bool> condition, int seconds = 30)
    {
        var until = DateTime.UtcNow.AddSeconds(seconds);
        while (!condition() && DateTime.UtcNow < until) Thread.Sleep(50);
        return condition();
    }

    static int Fail(string message)
    {
        Console.WriteLine("failed: " + message);
        return 1;
    }
}
