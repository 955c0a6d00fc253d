/*
 * Installs an EAP-TLS enterprise Wi-Fi profile on Android. ConfigureEnterpriseWifi builds a
 * WifiEnterpriseConfig from the identity, the domain suffix, the CA certificates with self-signed
 * ones placed first, and the client key and certificate pulled out through a PKCS#12 round trip.
 * It then chooses by API level: below Q it adds a WifiConfiguration directly, on Q it adds a
 * network suggestion, and on R and later it opens the system add-network screen through
 * MainActivity. On R and later the result arrives in MainActivity.OnActivityResult under the
 * caller's requestCode.
 */
using System.Security.Cryptography.X509Certificates;
using Secure.Auth.Suite.Mobile.Extensions;
using Secure.Auth.Suite.Mobile.Managers;
using Secure.Auth.Suite.Mobile.Models;
using Secure.Auth.Suite.Mobile.Platforms.Android;
using Secure.Auth.Suite.Mobile.Resx;
using Secure.Auth.Suite.Mobile.Services;

namespace Secure.Auth.Suite.Mobile.Platforms.Services
{
    public class WifiProfileService : IWifiProfileService
    {
        readonly NLog.ILogger Log = NLog.LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Returns true when the profile is expected to be in place already. It returns false when
        /// the outcome depends on the user: granting Wi-Fi control on Q, or confirming the settings
        /// screen on R and later. An unexpected suggestion status throws. requestCode is used only
        /// on R and later.
        /// </summary>
        public bool ConfigureEnterpriseWifi(string entityId, WlanModel wlanModel, List<X509Certificate2> caCerts, X509Certificate2? clientCert, int requestCode)
        {
            Log.Info($"Configuring enterprise wifi for {entityId} to access {wlanModel.Ssid}...");

            var context = global::Android.App.Application.Context;
			var isSuccessExpected = true;

			var wifiManager = (global::Android.Net.Wifi.WifiManager)context.GetSystemService(global::Android.Content.Context.WifiService);

            // Enterprise config
            var enterpriseConfig = new global::Android.Net.Wifi.WifiEnterpriseConfig();
            // The entity id is sent as the EAP identity.
            enterpriseConfig.Identity = entityId;
            enterpriseConfig.EapMethod = global::Android.Net.Wifi.WifiEapMethod.Tls;
            // The server certificate must match this domain suffix for the connection to proceed.
            enterpriseConfig.DomainSuffixMatch = wlanModel.DomainSuffix;

            // CA certs
            var caCertificates = new List<Java.Security.Cert.X509Certificate>();
            foreach (var cert in caCerts)
            {
                using (MemoryStream certStream = new MemoryStream(cert.RawData))
                {
                    var c = (Java.Security.Cert.X509Certificate)Java.Security.Cert.CertificateFactory.GetInstance("x.509").GenerateCertificate(certStream);
                    // Equal issuer and subject hashes mark a self-signed certificate, which is
                    // moved to the front. For example, [intermediate, root] becomes [root,
                    // intermediate]. With several roots, the last one processed ends up first.
                    if (cert.ComputeIssuerDNHash() == cert.ComputeSubjectDNHash())
                    {
                        caCertificates.Insert(0, c);
                    }
                    else
                    {
                        caCertificates.Add(c);
                    }
                }
            }

            Log.Info($"{caCerts?.Count ?? 0} Wifi server certificates have been processed.");

#pragma warning disable CA1416
            if (global::Android.OS.Build.VERSION.SdkInt < global::Android.OS.BuildVersionCodes.N)
            {
                // Before Nougat only one CA can be set, so the first entry is used. That is a root
                // when one exists, and null when the list is empty.
                enterpriseConfig.CaCertificate = caCertificates.FirstOrDefault();
            }
            else
            {
                enterpriseConfig.SetCaCertificates(caCertificates.ToArray());
            }
#pragma warning restore CA1416

            Log.Info("Processing Wifi client certificate...");
            // The round trip through PKCS#12 and a Java KeyStore yields the Java private key and
            // certificate objects that SetClientKeyEntry needs. The empty password must match the
            // one used in Load and PasswordProtection below.
            var data = clientCert.Export(X509ContentType.Pkcs12, "");
            var io = new MemoryStream(data);
            var keyStore = Java.Security.KeyStore.GetInstance("pkcs12");
            keyStore.Load(io, "".ToCharArray());

            // extracts certificate and key
            var aliases = keyStore.Aliases();
            // Each alias that holds a key sets the client key entry. If there are several, the
            // last alias wins.
            while (aliases.HasMoreElements)
            {
                var alias = (string)aliases.NextElement();
                var crt = (Java.Security.Cert.X509Certificate)keyStore.GetCertificate(alias);
                if (keyStore.IsKeyEntry(alias))
                {
                    var key = ((Java.Security.KeyStore.PrivateKeyEntry)keyStore.GetEntry(alias, new Java.Security.KeyStore.PasswordProtection("".ToCharArray()))).PrivateKey;
                    enterpriseConfig.SetClientKeyEntry(key, crt);
                }
            }
#pragma warning disable CA1416
            if (global::Android.OS.Build.VERSION.SdkInt < global::Android.OS.BuildVersionCodes.Q)
            {
                var wifiConfig = new global::Android.Net.Wifi.WifiConfiguration();
                // WifiConfiguration expects a text SSID in double quotes, so Corp is stored as
                // "Corp".
                wifiConfig.Ssid = $"\"{wlanModel.Ssid}\"";
                // Both WPA-EAP and IEEE 802.1X key management are allowed for this network.
                wifiConfig.AllowedKeyManagement.Set((int)global::Android.Net.Wifi.KeyManagementType.WpaEap);
                wifiConfig.AllowedKeyManagement.Set((int)global::Android.Net.Wifi.KeyManagementType.Ieee8021x);
                wifiConfig.StatusField = (global::Android.Net.Wifi.WifiStatus.Enabled);
                wifiConfig.EnterpriseConfig = enterpriseConfig;
                wifiManager.AddNetwork(wifiConfig);
            }
            else
            {
                var wifiSuggestionBuilder = new global::Android.Net.Wifi.WifiNetworkSuggestion.Builder().SetSsid(wlanModel.Ssid).SetWpa2EnterpriseConfig(enterpriseConfig);
                // The initial auto-join setting exists only from API 30, so on Q the builder's
                // default applies.
                if (global::Android.OS.Build.VERSION.SdkInt >= global::Android.OS.BuildVersionCodes.R)
                {
                    wifiSuggestionBuilder.SetIsInitialAutojoinEnabled(wlanModel.AutoJoin);
                }
                var suggestion = wifiSuggestionBuilder.Build();

                if (global::Android.OS.Build.VERSION.SdkInt == global::Android.OS.BuildVersionCodes.Q)
                {
                    var r = wifiManager.AddNetworkSuggestions(new List<global::Android.Net.Wifi.WifiNetworkSuggestion> { suggestion });
                    switch (r)
                    {
                        case global::Android.Net.Wifi.NetworkStatus.SuggestionsSuccess:
                        // A duplicate suggestion means the profile is already known, so it counts
                        // as success.
                        case global::Android.Net.Wifi.NetworkStatus.SuggestionsErrorAddDuplicate:
                            Log.Info($"Wifi profile has been added successfully.");
                            break;
                        // The user must first allow this app to change Wi-Fi in the system
                        // settings. The dialog explains how, and the method returns false.
                        case global::Android.Net.Wifi.NetworkStatus.SuggestionsErrorAppDisallowed:
                            isSuccessExpected = false;
                            // this is handled when user taps on Wifi access link, it wont occur if the installation follows the application instructions.
                            GrantWifiControl();
                            break;
                        default:
                            // Any other status aborts with the status name as the message.
                            throw new Exception(r.ToString());
                    }
                }
                else
                {
                    // On R and later the user confirms in the system screen, so success is not
                    // known yet. MainActivity's 2024 and 2025 cases read the per-network result
                    // list.
                    isSuccessExpected = false;
                    var intent = new global::Android.Content.Intent(global::Android.Provider.Settings.ActionWifiAddNetworks);
                    var bundle = new global::Android.OS.Bundle();
                    bundle.PutParcelableArrayList(global::Android.Provider.Settings.ExtraWifiNetworkList, new List<global::Android.OS.IParcelable> { suggestion });
                    intent.PutExtras(bundle);

                    // This is the intent action that is invoked by the Settings app to
                    // add a single Wi-Fi network. The action was added in Android API 30 (Android 11)
                    // https://developer.android.com/reference/android/provider/Settings#ACTION_WIFI_ADD_NETWORKS
                    // The user has to authorize the install action un there system settings
                    ((MainActivity)MainActivity.Instance).StartActivityForResult(intent, requestCode);
                }
            }
#pragma warning restore CA1416

			return isSuccessExpected;
		}

        /// <summary>
        /// Downloading a profile needs no follow-up on Android.
        /// </summary>
        public void ProfileDownloaded()        
        {
	        // Intentionally left blank
        }

        /// <summary>
        /// Shows a dialog on the UI thread explaining how to grant Wi-Fi control. The positive
        /// button opens this app's settings page, and cancel only logs a warning.
        /// </summary>
        void GrantWifiControl()
        {
            MainActivity.Instance.RunOnUiThread(() =>
            {
                var alert = new global::Android.App.AlertDialog.Builder(MainActivity.Instance).Create();
                alert.SetTitle(AppResources.RequestWifiControl);
                var sb = new System.Text.StringBuilder();
                sb.AppendLine(AppResources.GrantWifiInstructionTitle);
                sb.AppendLine();            
                sb.AppendLine(AppResources.GrantWifiInstructionSettingStep);
                sb.AppendLine();
                sb.AppendLine(AppResources.GrantWifiInstructionPostSetting);
                alert.SetMessage(sb.ToString());
                alert.SetButton(AppResources.GotoSettings, (c, ev) =>
                {
                    var intent = new global::Android.Content.Intent(global::Android.Provider.Settings.ActionApplicationSettings);
                    // NewTask makes the settings page open in its own task.
                    intent.SetFlags(global::Android.Content.ActivityFlags.NewTask);

                    MainActivity.Instance.StartActivity(intent);
                });
                alert.SetButton2(AppResources.ActionCancel, (c, ev) =>
                {
                    Log.Warn("Wifi profile installation cancelled. User needs to grant the access of Wifi control to SAS.");
                });

                alert.Show();
            });
        }
    }
}
