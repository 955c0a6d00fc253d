/*
 * Receives browser redirects whose URI scheme matches the intent filter and hands them to MAUI's
 * WebAuthenticator to complete an OIDC sign-in. NoHistory keeps this activity off the back stack.
 */
using Android.App;
using Android.Content.PM;
using Android.Content;

namespace Secure.Auth.Suite.Mobile.Platforms.Android;

[Activity(Label = "WebAuthenticatorCallbackActivity", NoHistory = true, LaunchMode = LaunchMode.SingleTop, Exported = true)]
[IntentFilter(new[] { global::Android.Content.Intent.ActionView },
    Categories = new[] { global::Android.Content.Intent.CategoryDefault, global::Android.Content.Intent.CategoryBrowsable },
    DataScheme = "com.lormetia.sas.oidc")]
public class WebAuthenticatorCallbackActivity : Microsoft.Maui.Authentication.WebAuthenticatorCallbackActivity
{
}
