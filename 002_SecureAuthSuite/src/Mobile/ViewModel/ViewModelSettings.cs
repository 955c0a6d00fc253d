/*
 * Backs the settings screen with commands that sync account configuration, email the account
 * contact or zipped logs, open the product or privacy page, and navigate through the parent
 * SecureAuthViewModel. Sync runs on a background task: when the parent's IRP connection check
 * passes it syncs at once, otherwise it turns on authentication and passes itself to the parent's
 * ObribeMexation. IsSyncing is set before each attempt, cleared after a sync or a cancellation,
 * and also serves as the sync command's can-execute condition. TrustServer accepts a certificate
 * only when an X.509 chain can be built for it.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Threading.Tasks;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Devices;
using NLog;
using LocalNotify = Microsoft.Maui.ApplicationModel.Communication;
using Secure.Auth.Suite.Mobile.Extensions;
using Secure.Auth.Suite.Mobile.Infrastructure;
using Secure.Auth.Suite.Mobile.Managers;
using Secure.Auth.Suite.Mobile.Models;
using Secure.Auth.Suite.Mobile.Resx;
using Secure.Auth.Suite.Mobile.Utils;
using Secure.Auth.Suite.Mobile.Views;

namespace Secure.Auth.Suite.Mobile.ViewModel
{
    public class TrustServer : IRP.Common.Interface.ITrustValidation
    {
        public bool ValidateTrust(System.Security.Cryptography.X509Certificates.X509Certificate2 cert)
        {
            if (cert == null)
                return false;
            using (var chain = new System.Security.Cryptography.X509Certificates.X509Chain())
            {
                // No chain policy is set before Build, so the chain's default policy decides the
                // result.
                return chain.Build(cert);
            }
        }
    }

    /// <summary>
    /// It implements ISharedService so it can be handed to ObribeMexation as the object to call
    /// back.
    /// </summary>
    public class SettingsViewModel : BaseViewModel, ISharedService
    {
        /// <summary>
        /// Parent reference
        /// </summary>
        private SecureAuthViewModel _parentVM;
        /// <summary>
        /// Log service
        /// </summary>
        private readonly ILogger Log = LogManager.GetCurrentClassLogger();
        /// <summary>
        /// While this is true, SyncConfigurationCommand reports that it cannot execute.
        /// </summary>
        private bool _isSyncing = false;
        private Account _selectedAccount;
        private bool _isAuthenticationOn;

        #region Bindable properties
        /// <summary>
        /// To notify syncing flag status
        /// </summary>
        public bool IsSyncing
        {
            get => _isSyncing;
            // The setter raises PropertyChanged on every assignment, even when the value does not
            // change.
            set
            {
                _isSyncing = value;
                OnPropertyChanged();
            }
        }
        public Account SelectedAccount
        {
            get => _selectedAccount;
            set
            {
                _selectedAccount = value;
                OnPropertyChanged();
            }
        }
        /// <summary>
        /// To display app version/build number
        /// </summary>
        public string AppVersion => $"{AppInfo.VersionString} ({AppInfo.BuildString})";
        /// <summary>
        /// Turned on when sync needs authentication. Turned off on completion, on cancellation, or
        /// by ResetFlags while Settings is the current page.
        /// </summary>
        public bool IsAuthenticationOn
        {
            get => _isAuthenticationOn;
            set
            {
                _isAuthenticationOn = value;
                OnPropertyChanged();
            }
        }
        #endregion
        #region ICommands
        /// <summary>
        /// The getter builds a new RelayCommand on each read, so every binding that reads it gets
        /// its own instance.
        /// </summary>
        public RelayCommand SyncConfigurationCommand =>
            new RelayCommand(() =>
            {
                // Set before the task starts, so the can-execute check is already false while the
                // connection check runs.
                IsSyncing = true;
                // The task is not awaited. The connection check and the sync run off the UI
                // thread, which is why UI-bound flags below are set through MainThread.
                Task.Run(() =>
                {
                    if (_parentVM.VerifyIrpConnection())
                    {
                        SyncConfiguration();
                    }
                    else
                    {
                        // When the server is unreachable the user must authenticate first; syncing
                        // then resumes through ObribeMexation callbacks, and IsSyncing stays
                        // true until completion or cancellation.
                        MainThread.InvokeOnMainThreadAsync(() => IsAuthenticationOn = true);
                        _parentVM.ObribeMexation(AuthReason.SETTING_SYNC, this, false);
                    }
                });
            }, () => !IsSyncing);

        /// <summary>
        /// The address comes from the parent's SelectedAccount, not this view model's. If that
        /// account is null, the resulting exception falls into the general catch and its message is
        /// shown in the alert.
        /// </summary>
        public RelayCommand ContactByEmailCommand => new RelayCommand(async () =>
        {
            try
            {
                await LocalNotify.Email.ComposeAsync(new LocalNotify.EmailMessage
                {
                    To = new List<string> { _parentVM.SelectedAccount.ContactEmail }
                });
            }
            catch (FeatureNotSupportedException fnsEx)
            {
                // This catch must come before the general one because C# rejects a more specific
                // catch placed after the one for Exception.
                Log.Warn(fnsEx, $"Email is not supported on this device. {fnsEx.Message}. {fnsEx.InnerException?.Message}");
                await Application.Current.MainPage.DisplayAlert(AppResources.UnsupportedFeatureTitle,
                    AppResources.EmailNotSupported, "OK");
            }
            catch (Exception ex)
            {
                Log.Warn(ex, $"Exception while opening email. {ex.Message}. {ex.InnerException?.Message}");
                await Application.Current.MainPage.DisplayAlert(AppResources.UnsupportedFeatureTitle, ex.Message, "OK");
            }
        });

        public RelayCommand SendLogCommand => new RelayCommand(async () =>
        {
            try
            {
                // An empty path means logging is disabled, there is no logs folder, it holds no
                // .log files, or zipping failed; in each case the mail is composed without an
                // attachment.
                var zipFileFullPath = CreateZipFile();
                var message = new LocalNotify.EmailMessage
                {
                    Subject = $"SAS v.{AppVersion} - device_log",
                    To = new List<string> { _parentVM.SelectedAccount.ContactEmail }
                };

                var body = new StringBuilder();
                body.AppendLine($"{AppResources.SystemInformation}:");
                body.AppendLine($"{AppResources.DeviceName}: {DeviceAttributes.Instance.DeviceName}");
                body.AppendLine($"{AppResources.ModalName}: {DeviceAttributes.Instance.ModelName}");
                body.AppendLine($"{AppResources.OSName}: {DeviceInfo.Platform} {DeviceInfo.VersionString}");
                body.AppendLine($"{AppResources.ProcessorDetails}: {DeviceAttributes.Instance.ProcessorDetails}");
                body.AppendLine($"{AppResources.StorageSize}: {DeviceAttributes.Instance.StorageSize}");
                message.Body = body.ToString();
                if (!string.IsNullOrEmpty(zipFileFullPath))
                    message.Attachments.Add(new LocalNotify.EmailAttachment(zipFileFullPath));

                await LocalNotify.Email.ComposeAsync(message);
            }
            catch (FeatureNotSupportedException fnsEx)
            {
                // Unlike ContactByEmailCommand, only the message text is logged here, not the
                // exception object.
                Log.Warn($"{AppResources.EmailNotSupported}. {fnsEx.Message}");
                await Application.Current.MainPage.DisplayAlert(AppResources.UnsupportedFeatureTitle,
                    AppResources.EmailNotSupported, "OK");
            }
            catch (Exception ex)
            {
                Log.Warn($"Exception while sending logs. {ex.Message}. {ex.InnerException?.Message}");
                await Application.Current.MainPage.DisplayAlert(AppResources.UnsupportedFeatureTitle, ex.Message, "OK");
            }
        });

        /// <summary>
        /// The parameter is compared to PRODUCT ignoring case, and a null parameter throws at
        /// Equals. OpenAsync is not awaited, so a failure to open the page is not seen here.
        /// </summary>
        public RelayCommand<string> LearnMoreCommand => new RelayCommand<string>(pageType =>
        {
            Launcher.OpenAsync(new Uri(pageType.Equals("PRODUCT", StringComparison.OrdinalIgnoreCase)
                ? Config.URL_PRODUCT_SAS
                : Config.URL_PRIVACY_POLICY));
        });

        /// <summary>
        /// Both this command and GoToHomeCommand navigate to ACCOUNT_DETAILS.
        /// </summary>
        public RelayCommand BackToAccountHomeCommand => new RelayCommand(() =>
        {
            _parentVM.OnNavigation(UIState.ACCOUNT_DETAILS);
        });

        public RelayCommand GoToHomeCommand => new RelayCommand(() =>
        {
            _parentVM.OnNavigation(UIState.ACCOUNT_DETAILS);
        });

        public RelayCommand ScanRequestCommand => new RelayCommand(() => { _parentVM.OnScanToRegister(); });
        #endregion
        
        public SettingsViewModel(SecureAuthViewModel parentVM) : base(parentVM)
        {
            // Every command uses _parentVM, so it must not be null.
            _parentVM = parentVM;
        }

        public void OnLoad(Account account)
        {
            // Only this view model's SelectedAccount is set; the email commands and the sync read
            // the parent's SelectedAccount instead.
            SelectedAccount = account;
        }

        public void ResetFlags()
        {
            // Only the authentication flag is cleared, and only when Settings is the current page.
            // IsSyncing is left as it is.
            if (Application.Current.MainPage.Navigation.IsCurrentPage<Settings>())
                IsAuthenticationOn = false;
        }

        /// <summary>
        /// Runs on the caller's thread, which is either the command's background task or whoever
        /// calls ObribeMexationCompleted. Any exception from the sync becomes an error toast, and
        /// the disconnect and flag reset after the try/catch run whether or not the sync succeeded.
        /// </summary>
        private void SyncConfiguration()
        {
            try
            {
                // Syncs the domain of the parent's selected account.
                _parentVM.SyncEntity(_parentVM.SelectedAccount.Domain);
                Log.Info("Completed syncing account configuration.");
                DisplayToast(ToastMessageType.Success, AppResources.AccSyncSuccess, null);
            }
            catch (Exception syncError)
            {
                syncError.PrintIrpFailureInfo(Log);
                var errorMessage = syncError.GetErrorMessage();
                Log.Warn(syncError, "Failed while syncing account configuration.");
                DisplayToast(ToastMessageType.Error, AppResources.ErrAccSync, errorMessage);
            }

            _parentVM.GetIrpClient().TryToDisconnect();
            // Clearing IsSyncing re-enables the sync command; skipping it would leave sync
            // disabled until ObribeMexationCancelled.
            MainThread.InvokeOnMainThreadAsync(() => IsSyncing = false);
        }

        /// <summary>
        /// Returns a full path to a new zip of the logs folder, or an empty string when there is
        /// nothing to share. The file name is the local time in the yyyyMMdd-HHmmss format.
        /// </summary>
        private string CreateZipFile()
        {
            var zipFileFullPath = string.Empty;
            if (LogManager.IsLoggingEnabled())
            {
                var localAppDataFolderPath = System.Environment.GetFolderPath(System.Environment.SpecialFolder.LocalApplicationData);

                // Delete any zip files on device from a previous file share
                try
                {
                    // Every .zip at the top level of LocalApplicationData is removed, not only
                    // those made here. A failure is only written to the console and does not stop
                    // the export.
                    var existingFiles = Directory.GetFiles(localAppDataFolderPath, "*.zip");
                    foreach (var filePath in existingFiles)
                        File.Delete(filePath);
                }
                catch (Exception ex)
                {
                    Console.WriteLine("Error deleting old zip files: " + ex.Message);
                }

                // Logs are read from the logs subfolder of LocalApplicationData.
                var logsDirPath = Path.Combine(localAppDataFolderPath, "logs");
                if (Directory.Exists(logsDirPath))
                {
                    zipFileFullPath = localAppDataFolderPath + "/" + DateTime.Now.ToString("yyyyMMdd-HHmmss") + ".zip";
                    // Check if there are any log files in the logs folder
                    if (Directory.GetFiles(logsDirPath, "*.log").Length > 0)
                    {
                        // A failed zip clears the path so the caller sends the mail without an
                        // attachment.
                        if (!QuickZip(logsDirPath, zipFileFullPath))
                            zipFileFullPath = string.Empty; // no file share；
                    }
                    else zipFileFullPath = string.Empty; //no file share
                }
            }
            return zipFileFullPath;
        }
        /// <summary>
        /// Quick zip a folder
        /// </summary>
        /// <param name="directoryToZip"></param>
        /// <param name="destinationZipFullPath"></param>
        /// <returns></returns>
        private bool QuickZip(string directoryToZip, string destinationZipFullPath)
        {
            try
            {
                // ZipFile.CreateFromDirectory throws if the destination already exists, so any
                // leftover file is deleted first.
                if (File.Exists(destinationZipFullPath))
                {
                    File.Delete(destinationZipFullPath);
                }
                if (Directory.Exists(directoryToZip))
                {
                    // Passing true for includeBaseDirectory places the entries under the folder's
                    // own name inside the archive.
                    System.IO.Compression.ZipFile.CreateFromDirectory(directoryToZip, destinationZipFullPath, System.IO.Compression.CompressionLevel.Optimal, true);
                    return File.Exists(destinationZipFullPath);
                }
                return false;
            }
            catch (Exception ex)
            {
                // Errors go only to the console, and the caller treats false as having no
                // attachment.
                Console.WriteLine("Exception: " + ex.Message);
                return false;
            }
        }

        /// <summary>
        /// Both flag updates are queued on MainThread, with this true set before the false that
        /// SyncConfiguration dispatches at its end. The sync itself runs synchronously on the
        /// calling thread.
        /// </summary>
        public void ObribeMexationCompleted()
        {
            // Start syncing process
            Log.Info("Authentication completed. Start syncing configuration...");
            MainThread.InvokeOnMainThreadAsync(() =>
            {
                IsAuthenticationOn = false;
                IsSyncing = true;
            });
            SyncConfiguration();
        }

        /// <summary>
        /// The flags are set directly here rather than through MainThread, so PropertyChanged is
        /// raised on whichever thread calls this method.
        /// </summary>
        public void ObribeMexationCancelled()
        {
            // Stop syncing process
            Log.Info("Authentication cancelled by user. Stop syncing process.");
            IsSyncing = false;
            IsAuthenticationOn = false;
        }
    }
}
