using Secure.Auth.Suite.Mobile.ViewModel;

// Absent from the first commit: the pages the view models navigate to whose code and markup are missing (their XAML
// is not in the repo either), written from their callers: each shows its view model (BindingContext); and the
// InitializeComponent of the settings page, whose markup is not in the repo.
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

    // Settings.xaml is not in the repo: nothing to load. The other pages' InitializeComponent is generated from their markup.
    public partial class Settings { private void InitializeComponent() { } }
}
