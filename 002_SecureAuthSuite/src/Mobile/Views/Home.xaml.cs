/*
 * Builds a compiled-XAML view whose bindings read from a view model passed in by the constructor.
 */
using Microsoft.Maui.Controls.Xaml;
using Secure.Auth.Suite.Mobile.ViewModel;

namespace Secure.Auth.Suite.Mobile.Views;

[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class Home
{
    public Home(SecureAuthViewModel sasVM)
    {
        InitializeComponent();
        // Assigned after InitializeComponent, so bindings declared in the XAML resolve against
        // this view model.
        BindingContext = sasVM;
    }

    protected override void OnAppearing()
    {
        base.OnAppearing();
    }
}
