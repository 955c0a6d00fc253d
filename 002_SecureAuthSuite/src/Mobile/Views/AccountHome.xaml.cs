/*
 * Code-behind for the account home page that opens and closes its menu panels when tapped, sends
 * some taps through the app shell to other views, listens on MessagingCenter for map pins and API
 * responses, logs the user out and shows a native alert. Most handlers flip the IsVisible flag of
 * an element declared in the XAML, so what the page shows is held in those elements rather than in
 * fields. Where a handler both navigates and toggles a menu, the navigation is awaited first, so
 * the menu changes only after HandleNavigation completes.
 */
using Secure.Auth.Suite.Mobile.Platforms.Android;
using Secure.Auth.Suite.Mobile.Native.Apis;
using Secure.Auth.Suite.Mobile.Native.Blockchain;
using Secure.Auth.Suite.Mobile.Native.Did;
using Secure.Auth.Suite.Mobile.Native.Integrations.Linkedin;
using Secure.Auth.Suite.Mobile.Native.Integrations.Telegram;
using Secure.Auth.Suite.Mobile.Native.Net;
using Secure.Auth.Suite.Mobile.Native.Security.Cryptography;
using Secure.Auth.Suite.Mobile.Services;
using Secure.Auth.Suite.Mobile.Session;
using System;
using System.IdentityModel.Tokens.Jwt;
using System.Security.Cryptography;

namespace Secure.Auth.Suite.Mobile.Views;

[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class AccountHome : ContentPage
{
    private bool tabMenuOpen = false;
    private bool apiTabMenuOpen = false;
    private bool addressesTabMenuOpen = false;
    private bool clientTabMenuOpen = false;
    private bool locationTabMenuOpen = false;
    private bool enterpriseTabMenuOpen = false;
    private bool keystoreTabMenuOpen = false;
    private bool securityTabMenuOpen = false;
    private bool sessionTabMenuOpen = false;
    private bool userTabMenuOpen = false;
    private bool statisticsTabMenuOpen = false;

    public AccountHome()
    {
        InitializeComponent();

        // Setup event handler for the object sent from GeoMapping map
        MessagingCenter.Subscribe<object>(this, "request.send.geoMapPins", (args) =>
        {
            double latitude = args.From<double>("latitude")!;
            double longitude = args.From<double>("longitude")!;
            string message = args.From<string>("message")!;

            APIs.apiGeoMappingPins(latitude, longitude);
        });

        // Subscribe to API process listener
        MessagingCenter.Subscribe<object, object>(this, "invoke.apiSend", async (sender, args) =>
        {
            // The pattern "args is object" matches any non-null value, so every real response goes
            // to ApiProcesser.ProcessRequest and only a null argument reaches the alert branch.
            if (args is object response)
            {
                // invoke handler for APIs process
                ApiProcesser.ProcessRequest(response);
            }
            else if (args is null)
            {
                await DisplayAlert("API Failed", $"Response is null, indicating an " +
                    $"error, please retry your API request again, if failure persists, " +
                    $"check/verify your API request payload, and verify your internet connection, " +
                    $"then try again!", "OK");
            }
        });
    }

    // Invoke api request
    private async void OnSendTapped(object sender, EventArgs e)
    {
        // Sends the current text of the api and token entries as they are typed, with no checks
        // here.
        await APIs.GetApiPublicCaller(api.Text, token.Text);
    }

    // Handler methods
    private void TabMenu_Tapped(object sender, TappedEventArgs e)
    {
        // Toggles the assets panel only when the element exists; if assets is null, both branches
        // are skipped and nothing changes.
        if (assets is object && assets.IsVisible)
        {
            assets.IsVisible = false;
        }
        else if (assets is object && assets.IsVisible == false)
        {
            assets.IsVisible = true;
        };

        // userTabMenuOpen is never assigned on this page, so this branch runs only if some other
        // code sets it.
        if (userTabMenuOpen)
        {
            userUserOptsStack.IsVisible = false;
        };
    }

    private void ApiTabMenu_Tapped(object sender, TappedEventArgs e)
    {
        apisMenu.IsVisible = !apisMenu.IsVisible;
    }

    private async void DidTabMenu_Tapped(object sender, TappedEventArgs e)
    {
        // Index 0 of sixPanelViewsPair is the DID view; the other shell handlers use indexes 1, 2,
        // 3, 6 and 7 of the same table.
        await ((AppShell)Shell.Current!).HandleNavigation(view: MauiProgram.sixPanelViewsPair[0]);

        didMenu.IsVisible = !didMenu.IsVisible;
    }

    private void AddressTabMenu_Tapped(object sender, TappedEventArgs e)
    {
        addressesMenu.IsVisible = !addressesMenu.IsVisible;
    }

    private void UserTabMenu_Tapped(object sender, TappedEventArgs e)
    {
        // The user menu and the status and menu layouts are kept opposite: opening the user menu
        // hides both layouts, and closing it shows them again.
        userMenu.IsVisible = !userMenu.IsVisible;

        statusStackLayout.IsVisible = !userMenu.IsVisible;
        menusStackLayout.IsVisible = !userMenu.IsVisible;

        // The user options sub-stack is collapsed on every tap, so it never stays open when the
        // user menu is reopened.
        userUserOptsStack.IsVisible = false;
    }

    private void StatisticsTabMenu_Tapped(object sender, TappedEventArgs e)
    {
        statisticsMenu.IsVisible = !statisticsMenu.IsVisible;
    }

    private void securityOpts_Tapped(object sender, TappedEventArgs e)
    {
    }

    private async void AndroidIntentTabMenu_Tapped(object sender, TappedEventArgs e)
    {
        await ((AppShell)Shell.Current!).HandleNavigation(view: MauiProgram.sixPanelViewsPair[1]);

        androidIntentsMenu.IsVisible = !androidIntentsMenu.IsVisible;
    }

    private async void ServersTabMenu_Tapped(object sender, TappedEventArgs e)
    {
        await ((AppShell)Shell.Current!).HandleNavigation(view: MauiProgram.sixPanelViewsPair[2]);

        serversMenu.IsVisible = !serversMenu.IsVisible;
    }

    private void ClientTabMenu_Tapped(object sender, TappedEventArgs e)
    {
    }

    private void LocationTabMenu_Tapped(object sender, TappedEventArgs e)
    {
        locationMenu.IsVisible = !locationMenu.IsVisible;
    }

    private void EnterprisesTabMenu_Tapped(object sender, TappedEventArgs e)
    {
        enterpriseMenu.IsVisible = !enterpriseMenu.IsVisible;
    }

    private async void KeystoreTabMenu_Tapped(object sender, TappedEventArgs e)
    {
        keystoreMenu.IsVisible = !keystoreMenu.IsVisible;
    }

    private async void SessionTabMenu_Tapped(object sender, TappedEventArgs e)
    {
        // This handler uses index 4 of fiveTabMenuViewsPair instead of the six-panel table, and it
        // does not toggle any menu.
        await ((AppShell)Shell.Current!).HandleNavigation(
            view: MauiProgram.fiveTabMenuViewsPair[4]);
    }

    private void OptionsMenu_Tapped(object sender, TappedEventArgs e)
    {
        optionsMenu.IsVisible = !optionsMenu.IsVisible;
    }

    private async void AuthorizeAccount_Tapped(object sender, TappedEventArgs e)
    {
        await ((AppShell)Shell.Current!).HandleNavigation(view: MauiProgram.sixPanelViewsPair[3]);

        accountsMenu.IsVisible = !accountsMenu.IsVisible;
    }

    private async void SettingsTapped(object sender, EventArgs e)
    {
        // optionsMenu is hidden only when navigation succeeds; any exception from HandleNavigation
        // falls to the native alert instead.
        try
        {
            await ((AppShell)Shell.Current!).HandleNavigation(
                view: MauiProgram.sixPanelViewsPair[6]);

            optionsMenu.IsVisible = false;
        }
        catch (Exception ex)
        {
            googleAlert(title: "Unavailable", message: "Setting " +
                "configuration is unavailable ");
        }
    }

    private async void favoritesTapped(object sender, EventArgs e)
    {
        await ((AppShell)Shell.Current!).HandleNavigation(
            view: MauiProgram.sixPanelViewsPair[7]
        );

        userMenu.IsVisible = false;
    }

    private async void ChangeAuthSessionTapped(object sender, EventArgs e)
    {
        await ((AppShell)Shell.Current!).HandleNavigation(
            view: MauiProgram.fiveTabMenuViewsPair[5]
        );

        userMenu.IsVisible = false;
    }

    // Account OAuth
    private async void accountLogOutTapped(object sender, EventArgs e)
    {
        // The Authenticator is built on the view of the shell's current page, wrapped by a
        // PageManager with an empty callback.
        var page = (ContentPage)Shell.Current!.CurrentPage;
        var pageManager = new PageManager(page, () => { });
        var oAuthentication = new Authenticator(pageManager.View!);

        await oAuthentication.RequestLogout(MauiProgram.isAppLaunched);

        // The toast is shown once RequestLogout completes; if the logout call throws, no toast is
        // shown and the options menu stays open.
        LargeToast.Make(message: $"Logout was {"successful".Coal()}.", 
            duration: ToastDuration.Normal, 
            textSize: 14, 
            backgroundColor: Color.FromArgb("#121212"),
            textColor: Color.FromArgb("#FFFFFF"))
            .Show();

        optionsMenu.IsVisible = false;
    }

    private void leftNavBookModifyUser_Tapped(object sender, TappedEventArgs e)
    {
        // The new state is worked out once and then used for all three elements; for example, if
        // userMenu was hidden, f is true, so the menu opens and both layouts close.
        bool f = !this.userMenu.IsVisible;

        userMenu.IsVisible = f;

        statusStackLayout.IsVisible = !f;
        menusStackLayout.IsVisible = !f;
    }

    private void userUserOpts_Tapped(object sender, TappedEventArgs e)
    {
        userUserOptsStack.IsVisible = !userUserOptsStack.IsVisible;
    }

    private void userProfileChangeTapped(object sender, EventArgs e)
    {
    }

    private void userNameChangeTapped(object sender, EventArgs e)
    {
    }

    private void displayTabsOpts_Tapped(object sender, TappedEventArgs e)
    {

    }

    private void chkAutoUpdateUser_Tapped(object sender, TappedEventArgs e)
    {
        chkAutoUpdateUserOpts.IsVisible = !chkAutoUpdateUserOpts.IsVisible;
    }

    /// <summary>
    /// Shows the native Continue/Cancel dialog, then reads GetAlertState right after the call
    /// returns. It writes that value to MauiProgram.isAlertConfirmed and returns it. The method
    /// contains no await, so the task it returns has already completed when the caller gets it.
    /// </summary>
    private async Task<bool> googleAlert(string title, string message)
    {
        var native = MauiProgram.androidNative;

        native!.ShowSuccessAlertDialog(
            title: title,
            message: message,
            yLabel: "Continue",
            nLabel: "Cancel"
        );

        MauiProgram.isAlertConfirmed = native.GetAlertState;

        return native.GetAlertState;
    }
    /// <summary>
    /// Holds three optional strings: a user name, an issuer value and a domain. Nothing on this
    /// page creates or reads it.
    /// </summary>
    public class WelcomeParams
    {
        public string? Username { get; set; }
        public string? Iss { get; set; }
        public string? Domain { get; set; }
    }
}
