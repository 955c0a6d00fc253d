/*
 * Displays the injected view model's bindings as a page with a dimmed, half-transparent backdrop
 * over the screen beneath it.
 */
using Microsoft.Maui.Controls.PlatformConfiguration;
using Microsoft.Maui.Controls.PlatformConfiguration.iOSSpecific;
using Secure.Auth.Suite.Mobile.ViewModel;

namespace Secure.Auth.Suite.Mobile.Views;

public partial class AccountSelection : ContentPage
{
    public AccountSelection(SecureAuthViewModel sasVM)
    {
        InitializeComponent();

        this.BindingContext = sasVM;

        // When shown modally on iOS, OverFullScreen keeps the presenting page visible behind this
        // one.
        On<iOS>().SetModalPresentationStyle(UIModalPresentationStyle.OverFullScreen);
    }
    protected override void OnAppearing()
    {
        base.OnAppearing();
        // Black at alpha 0.5 dims that page without hiding it.
        BackgroundColor = Color.FromRgba(0, 0, 0, 0.5);
    }
}
