/*
 * The main Android activity. On creation it publishes itself as the static Instance, sets up
 * logging, copies an older database into app data when needed, asks for notification permission on
 * Android 13 and later, and passes notification extras to NotificationManager. It starts the
 * KeyChain certificate-install screen. OnActivityResult receives results for that screen and for
 * Wi-Fi add-network requests, and reports success to App.INSTANCE.OnInstallationComplete on the UI
 * thread. Because LaunchMode is SingleTask, later launches arrive through OnNewIntent instead of
 * creating a new activity.
 */
using Android.App;
using Android.Content.PM;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Microsoft.Maui.Authentication;
using System.Security.Cryptography.X509Certificates;
using Secure.Auth.Suite.Mobile.Managers;

namespace Secure.Auth.Suite.Mobile.Platforms.Android;

[Activity(Label = "SAS", Theme = "@style/Theme.Splash", MainLauncher = true, ScreenOrientation = ScreenOrientation.Portrait, ConfigurationChanges =
        ConfigChanges.ScreenSize | ConfigChanges.Orientation
            | ConfigChanges.UiMode, LaunchMode = LaunchMode.SingleTask, Exported = true)]
public class MainActivity : MauiAppCompatActivity
{
	/// <summary>
	/// Marks certificate-install results in OnActivityResult. It must stay distinct from the Wi-Fi
	/// request codes 2024 and 2025.
	/// </summary>
	const int InstallCertificateRequestCode = 1984;

	/// <summary>
	/// This is null until the first OnCreate. Other classes, such as WifiProfileService, use it to
	/// start activities and to run code on the UI thread.
	/// </summary>
	public static MainActivity Instance { get; private set; }
	readonly NLog.ILogger Log = NLog.LogManager.GetCurrentClassLogger();
	private string[] PermissionsArray;

	protected override void OnCreate(Bundle savedInstanceState)
	{
		// This runs before base.OnCreate so the main style is in place before MAUI builds its
		// views. Passing false leaves attributes that are already set unchanged.
		Theme?.ApplyStyle(Resource.Style.MainTheme, false);
        Instance = this;

		base.OnCreate(savedInstanceState);

		InitializeNLog();
		// This runs after InitializeNLog so that the import's log lines are recorded.
		ImportDatabaseFromXamarinForms();

		// Posting notifications became a runtime permission only at API 33, so earlier versions
		// skip the request.
		if (OperatingSystem.IsAndroidVersionAtLeast(33))
		{
			RequestNotificationPermissions();
		}

		// Check any stored notification under Preferences
		global::Secure.Auth.Suite.Mobile.Managers.NotificationManager.CheckNotificationForExistingCerts();

		// Check if app was started from a notification
		HandleNotification(this.Intent?.Extras);
	}

	public override void OnRequestPermissionsResult(int requestCode, string[] permissions, [GeneratedEnum] global::Android.Content.PM.Permission[] grantResults)
	{
		base.OnRequestPermissionsResult(requestCode, permissions, grantResults);
	}

	protected override void OnResume()
	{
		base.OnResume();
	}

	protected override void OnActivityResult(int requestCode, global::Android.App.Result resultCode, Intent data)
	{
		base.OnActivityResult(requestCode, resultCode, data);

		// By default if user did not follow the instruction given by page one.
		var isSuccess = (int)resultCode == -1;

		switch (requestCode)
		{
			// Intent to install certificate in Android 9 and below
			case InstallCertificateRequestCode:
				Log.Info($"Install certificate to keychain result: {resultCode}");
				RunOnUiThread(() =>
				{
					App.INSTANCE.OnInstallationComplete(isSuccess, InstallCertificateRequestCode);
				});
				break;

			// Intent to config Wifi access
			case 2024:
			// The Wi-Fi cases ignore resultCode and rely on the per-network result list. A list of
			// [0, 2] succeeds, [0, 1] fails, and a missing or empty list fails.
			case 2025:
				isSuccess = false;

				if (data is not null && data.HasExtra("android.provider.extra.WIFI_NETWORK_RESULT_LIST"))
				{
					var resultList = data.GetIntegerArrayListExtra("android.provider.extra.WIFI_NETWORK_RESULT_LIST");
					var resultCodeList = resultList?.Select(x => x.IntValue()).ToArray() ?? Array.Empty<int>();
					if (resultCodeList.Length > 0)
					{
						isSuccess = resultCodeList.Select(x => GetResultFromCode(x)).All(x => x == global::Android.App.Result.Ok);
					}
				}

				// This logs the activity-level result code, not the per-network codes that decided
				// isSuccess.
				Log.Info($"Add Wifi network result: {resultCode}");
				RunOnUiThread(() =>
				{
					App.INSTANCE.OnInstallationComplete(isSuccess, requestCode);
				});
				break;
		}
	}

	/// <summary>
	/// https://developer.android.com/reference/android/provider/Settings#ACTION_WIFI_ADD_NETWORKS
	/// </summary>
	static global::Android.App.Result GetResultFromCode(int code)
	{
		// Per-network add results: 0 (added) and 2 (already exists) both count as Ok. Every other
		// code maps to Canceled.
		switch (code)
		{
			case 0:
				return global::Android.App.Result.Ok;

			case 2:
				return global::Android.App.Result.Ok;

			default:
				return global::Android.App.Result.Canceled;
		}
	}

	protected override void OnNewIntent(Intent? intent)
	{
		base.OnNewIntent(intent);
		// With SingleTask, tapping a notification while this activity exists arrives here, not in
		// OnCreate.
		HandleNotification(intent?.Extras);
	}

	public void InstallCertificate(X509Certificate2 certificate, string userid)
	{
		Log.Info("Installing certificate " + certificate.SerialNumber + " for " + userid);

		// The certificate is exported as PKCS#12 with an empty password, which is the form the
		// KeyChain install intent takes.
		var certBytes = certificate.Export(X509ContentType.Pfx, "");

		// For example, serial 1A2B and userid u1 give the alias 1A2B-u1-DevAuth.
		var alias = certificate.SerialNumber + "-" + userid + "-DevAuth";

		// The outcome comes back through OnActivityResult under InstallCertificateRequestCode.
		RunOnUiThread(() =>
		{
			var intent = global::Android.Security.KeyChain.CreateInstallIntent();
			intent.PutExtra(global::Android.Security.KeyChain.ExtraPkcs12, certBytes);
			intent.PutExtra(global::Android.Security.KeyChain.ExtraName, alias);
			StartActivityForResult(intent, InstallCertificateRequestCode);
		});
	}

	public void HandleNotification(Bundle? extras)
	{
		if (extras is not null)
		{
			// Get the certificate's ID
			int certId = extras.GetInt("NOTIFICATION_CERTID");

			// Handle the notification
			global::Secure.Auth.Suite.Mobile.Managers.NotificationManager.HandleRenewNotification(extras.GetInt("NOTIFICATION_DEVICEID"), certId);
		}
	}

	private void InitializeNLog()
	{
		var asm = this.GetType().Assembly;
		var appName = asm.GetName().Name;
		var logger = new Log();
		logger.Initialize(asm, appName);
	}

	/// <summary>
	/// Copy Xamarin.Forms database to MAUI data directory
	/// </summary>
	void ImportDatabaseFromXamarinForms()
    {
		// The early return makes the import happen only while no database exists at the MAUI path.
		var mauiDbPath = Path.Combine(FileSystem.AppDataDirectory, "sas.db3");
		if (File.Exists(mauiDbPath))
        {
			return;
        }
        try
        {
			// The earlier database location is under LocalApplicationData/.local/share.
			var xamDbPath = Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.LocalApplicationData), ".local", "share", "sas.db3");
			if (File.Exists(xamDbPath) && !File.Exists(mauiDbPath))
			{
				Log.Info("Importing database from local platform path to application data directory...");
				// File.Copy does not overwrite. Any exception is logged and not rethrown, so
				// startup continues without the old data.
				File.Copy(xamDbPath, mauiDbPath);
			}
			else
            {
				Log.Info("Skipping database import: Either no previous records were found, or the target file already exists.");
			}
		}
        catch (Exception ex)
		{
			Log.Error(ex, "Unable to import database");
		}
	}

    void RequestNotificationPermissions()
	{
		try
		{
			var permissions = new[] { global::Android.Manifest.Permission.PostNotifications };
			if (CheckSelfPermission(global::Android.Manifest.Permission.PostNotifications) != global::Android.Content.PM.Permission.Granted)
			{
                // Request code 0. The answer reaches OnRequestPermissionsResult, which only calls
                // the base method.
                RequestPermissions(permissions, 0);
            }
        }
		catch (Exception ex)
		{
			NLog.LogManager.GetCurrentClassLogger().Error(ex, "Unable to request notification permissions.");
		}
    }
}
