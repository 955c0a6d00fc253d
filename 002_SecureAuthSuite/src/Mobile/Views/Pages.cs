using Secure.Auth.Suite.Mobile.ViewModel;

// Absent from the first commit: the pages the view models navigate to whose code and markup are missing (their XAML
// is not in the repo either), written from their callers: each shows its view model (BindingContext); and the
// InitializeComponent of the pages whose markup is not built.
namespace Secure.Auth.Suite.Mobile.Views
{
    public partial class AccountHome
    {
        public AccountHome(SecureAuthViewModel sasVM)
        {
            InitializeComponent();
            BindingContext = sasVM;
        }
    }

    public class Authenticate : ContentPage
    {
        public Authenticate(AuthenticationViewModel authVM) => BindingContext = authVM;
    }

    public class DeviceDetails : ContentPage
    {
        public DeviceDetails(DeviceDetailsViewModel deviceDetailsVM) => BindingContext = deviceDetailsVM;
    }

    public class ActivateProcess : ContentPage
    {
        public ActivateProcess(ActivateProcessViewModel activateProcessVM) => BindingContext = activateProcessVM;
    }

    // The markup of these pages is not built (see the project file; Settings.xaml is not in the repo): nothing to load.
    public partial class Settings { private void InitializeComponent() { } }

    public partial class Home : ContentPage { private void InitializeComponent() { } }

    public partial class AccountHome { private void InitializeComponent() { } }

    public partial class ScanCode { private void InitializeComponent() { } }

    public partial class AccountSelection { private void InitializeComponent() { } }
}
