using Microsoft.Maui.Controls;
using Secure.Auth.Suite.Mobile.ViewModel;

namespace Secure.Auth.Suite.Mobile.Views;

public partial class Settings : ContentPage
{
    /// <summary>
    /// The view model arrives through the constructor and becomes the binding context the XAML
    /// bindings read from.
    /// </summary>
    public Settings(SettingsViewModel sasVM)
    {
        InitializeComponent();

        BindingContext = sasVM;
    }

    protected override void OnAppearing()
    {
        // Base call comes first so MAUI lifecycle handling runs before the flags reset.
        base.OnAppearing();

        // Reset the flags each time the contentPage is displayed.
        (BindingContext as SettingsViewModel).ResetFlags();
    }
}
