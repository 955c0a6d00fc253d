using Secure.Auth.Suite.Mobile.ViewModel;
using Secure.Auth.Suite.Mobile.Views;

namespace Secure.Auth.Suite.Mobile
{
    /// <summary>
    /// Absent from the first commit: the application (MauiProgram's UseMauiApp&lt;App&gt;), written from its callers, with its resource dictionary (App.xaml). Its main
    /// page is a navigation stack rooted at Home, which the view models push onto and pop back to; on start the
    /// stored accounts are loaded.
    /// </summary>
    public partial class App : Application
    {
        private readonly SecureAuthViewModel _sasVM = new SecureAuthViewModel();

        public App()
        {
            InitializeComponent();
            MainPage = new NavigationPage(new Home(_sasVM));
        }

        protected override void OnStart()
        {
            base.OnStart();
            _sasVM.Init();
        }
    }
}
