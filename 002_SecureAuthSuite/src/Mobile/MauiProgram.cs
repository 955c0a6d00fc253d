/*
 * Builds the MAUI app host. It sets App as the root and maps the PlainEntry control to its custom
 * renderer. It registers nine service interfaces as singletons and adds the ZXing barcode reader.
 * It then builds the app and passes the service provider to ServiceHelper, so code without
 * constructor injection can resolve the same singleton instances.
 */
using Microsoft.Extensions.Logging;
using Secure.Auth.Suite.Mobile.Controls;
using Secure.Auth.Suite.Mobile.Platforms.Android.Renderers;
using Secure.Auth.Suite.Mobile.Platforms.Services;
using Secure.Auth.Suite.Mobile.Services;
using Secure.Auth.Suite.Mobile.Utils;
using ZXing.Net.Maui.Controls;

namespace Secure.Auth.Suite.Mobile
{
    public static class MauiProgram
    {
        public static MauiApp CreateMauiApp()
        {
            var builder = MauiApp.CreateBuilder();

            builder.UseMauiApp<App>()
                .ConfigureMauiHandlers(handlers =>
                {
                    // Register custom handlers for controls https://devblogs.microsoft.com/dotnet/create-more-advanced-customization-with-dotnet-maui-handlers/
                    handlers.AddHandler<PlainEntry, PlainEntryRenderer>();
                });

            // Register services
            builder.Services
                .AddSingleton<ICertExport, CertExport>()
                .AddSingleton<ICertValidation, CertValidation>()
                .AddSingleton<IDeviceInformation, DeviceInformation>()
                .AddSingleton<IDNSService, DNSService>()
                .AddSingleton<IKeychain, Keychain>()
                .AddSingleton<INotificationService, NotificationService>()
                .AddSingleton<ISCEPProfileService, SCEPProfileService>()
                .AddSingleton<IToastMessage, ToastMessage>()
                .AddSingleton<IWifiProfileService, WifiProfileService>();

            builder.UseBarcodeReader();

            // ServiceHelper is initialized only after Build because it needs the finished
            // provider, so every registration has to come before this call.
            var app = builder.Build();

            // Initialize service locator
            ServiceHelper.Initialize(app.Services);

            // Callers receive the built app with ServiceHelper already usable.
            return app;
        }
    }
}
