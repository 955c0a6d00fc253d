/*
 * The Android application class. It delegates MAUI startup to MauiProgram.CreateMauiApp, and the
 * Android runtime uses the handle-and-ownership constructor to create it.
 */
using Android.App;
using Android.Runtime;

namespace Secure.Auth.Suite.Mobile.Platforms.Android;

[Application]
public class MainApplication : MauiApplication
{
    public MainApplication(IntPtr handle, JniHandleOwnership ownership)
        : base(handle, ownership)
    {
    }

    protected override Microsoft.Maui.Hosting.MauiApp CreateMauiApp() => MauiProgram.CreateMauiApp();
}
