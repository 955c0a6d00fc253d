/*
 * Drives the device details screen for one product of the selected account: it shows the device's
 * status and lets the user sync that status with the server or run the next device action, such as
 * registration, activation or Wi-Fi profile installation. Both commands do their work on a
 * background task and first ask the parent view model whether the server connection is verified;
 * if not, they record an AuthReason and call the parent's ObribeMexation, and
 * ObribeMexationCompleted or ObribeMexationCancelled then resumes or stops the work. A sync writes
 * the server's status, attributes and any new certificate into the local database through
 * short-lived SASDbContext instances, then updates the bound SASDevice on the main thread.
 * IsSyncing is the shared busy flag: it gates both commands and is set and cleared around the sync
 * and action paths. OnLoad must run before the commands, since those paths read SelectedProduct
 * and its Device.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.Maui.ApplicationModel;
using NLog;
using Secure.Auth.Suite.Common.Extensions;
using Secure.Auth.Suite.Common.Models.Data;
using Secure.Auth.Suite.Mobile.Extensions;
using Secure.Auth.Suite.Mobile.Infrastructure;
using Secure.Auth.Suite.Mobile.Managers;
using Secure.Auth.Suite.Mobile.Models;
using Secure.Auth.Suite.Mobile.Resx;
using Secure.Auth.Suite.Mobile.Services;
using Secure.Auth.Suite.Mobile.Views;
using System;
using System.Linq;
using System.Threading.Tasks;
using Node = IRP.Common.Node;
using SystemAttribute = Secure.Auth.Suite.Common.Models.Data.Attribute;
using Account = Secure.Auth.Suite.Mobile.Models.Account;
using Device = Secure.Auth.Suite.Common.Models.Data.Device;
using Secure.Auth.Suite.Common.Data;

namespace Secure.Auth.Suite.Mobile.ViewModel {
    /// <summary>
    /// Passed as the ISharedService argument of the parent's ObribeMexation call;
    /// ObribeMexationCompleted and ObribeMexationCancelled are the methods that resume or stop the
    /// pending work.
    /// </summary>
    public class DeviceDetailsViewModel : BaseViewModel, ISharedService {
        #region Commands

        /// <summary>
        /// Expression-bodied, so every read builds a new command. Its can-execute check refuses
        /// while IsSyncing is true, and IsSyncing is set before the task starts, so the check
        /// already fails while the task runs.
        /// </summary>
        public RelayCommand SyncDeviceStatusCommand =>
            new RelayCommand(() => {
                IsSyncing = true;
                // The connection check and the sync run on a thread-pool thread; UI-bound state
                // changes inside them are posted back through MainThread.
                Task.Run(() => {
                    if (_parentVM.VerifyIrpConnection()) {
                        SyncDeviceStatus();
                    } else {
                        // The reason is recorded before authentication starts so
                        // ObribeMexationCompleted can resume the right action. The flag change
                        // is posted to the main thread because this code runs inside Task.Run.
                        MainThread.InvokeOnMainThreadAsync(() => {
                            _authReason = AuthReason.DEVICE_SYNC;
                            IsAuthenticationOn = true;
                        });
                        // IsSyncing stays true here; it is cleared later by
                        // ObribeMexationCancelled, by the resumed sync or action, or by
                        // ResetFlags.
                        _parentVM.ObribeMexation(AuthReason.DEVICE_SYNC, this);
                    }
                });
            }, () => IsSyncing == false);

        /// <summary>
        /// Same flow as SyncDeviceStatusCommand, but it runs the platform-specific device action
        /// and records DEVICE_ACTION as the reason.
        /// </summary>
        public RelayCommand DeviceActionCommand =>
            new RelayCommand(() => {
                IsSyncing = true;
                Task.Run(() => {
                    if (_parentVM.VerifyIrpConnection()) {
                        ProcessDeviceAction();
                    } else {
                        MainThread.InvokeOnMainThreadAsync(() => {
                            _authReason = AuthReason.DEVICE_ACTION;
                            IsAuthenticationOn = true;
                        });
                        _parentVM.ObribeMexation(AuthReason.DEVICE_ACTION, this);
                    }
                });
            }, () => IsSyncing == false);

        public RelayCommand BackToAccountHomeCommand => new RelayCommand(() => {
            _parentVM.OnNavigation(UIState.ACCOUNT_DETAILS);
        });

        /// <summary>
        /// The Certificate tab is accepted only when the device has a certificate; every other tab
        /// is always accepted. Example: with Device.Certificate null, CERTIFICATE is refused and
        /// ABOUT is accepted.
        /// </summary>
        public RelayCommand<DeviceDetailView> DetailTabTappedCommand =>
            new RelayCommand<DeviceDetailView>(
                (targetView) => {
                    SelectedDetailView = targetView;
                },
                (x) => x != DeviceDetailView.CERTIFICATE || SelectedProduct.Device.Certificate != null
            );

        #endregion

        #region Private Fields

        private readonly ILogger Log = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Supplies the server client, the authentication flow, the SCEP profile service and
        /// navigation; every server, SCEP and navigation call in this class goes through it.
        /// </summary>
        private SecureAuthViewModel _parentVM;
        private bool _isSyncing;
        private DeviceDetailView _selectedDetailView;
        private Account _selectedAccount;
        private bool _hasAction;
        /// <summary>
        /// Set by a command before authentication starts, then read by ObribeMexationCompleted to
        /// choose between sync and action.
        /// </summary>
        private AuthReason _authReason;
        private bool _isAuthenticationOn;
        private ProductModel _selectedProduct;

        #endregion

        #region Constructors

        public DeviceDetailsViewModel(SecureAuthViewModel parentVM) : base(parentVM) {
            _parentVM = parentVM;
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Points the view at a new product and account and resets the tab to About, so a tab
        /// chosen for an earlier product is not kept.
        /// </summary>
        public void OnLoad(ProductModel selectedProduct, Account account) {
            SelectedProduct = selectedProduct;
            SelectedAccount = account;
            SelectedDetailView = DeviceDetailView.ABOUT;
        }

        public void ResetFlags() {
            // ios will pop up new window after successful wifi profile installation, 
            // we need to clear the authentication flag as soon as the window is opened
            if (Microsoft.Maui.Controls.Application.Current.MainPage.Navigation.IsCurrentPage<DeviceDetails>() &&
                IsAuthenticationOn == true) {
                // Both flags are cleared together so the commands' IsSyncing check passes again.
                IsAuthenticationOn = false;
                IsSyncing = false;
            }
        }

        /// <summary>
        /// Shows a success toast for true and an error toast for false.
        /// </summary>
        public void OnWifiProfileInstallDone(bool installResult) {
            if (installResult == true) {
                DisplayToast(ToastMessageType.Success, AppResources.ProfileInstallSuccess);
            } else {
                DisplayToast(ToastMessageType.Error, AppResources.ErrProfileInstall);
            }
        }

        #endregion

        #region Properties

        /// <summary>
        /// Returns null when no product is selected.
        /// </summary>
        private SASDevice CurrentDevice {
            get { return SelectedProduct?.Device; }
            set {
                if (SelectedProduct == null) {
                    CurrentDevice = value;
                }
            }
        }

        public bool IsSyncing {
            get { return _isSyncing; }
            set {
                _isSyncing = value;
                OnPropertyChanged(nameof(IsSyncing));
            }
        }

        /// <summary>
        /// The getter computes its value from the device status on each read, so a view sees a
        /// change only when PropertyChanged is raised for HasAction, as SyncDeviceStatus does after
        /// each sync.
        /// </summary>
        public bool HasAction {
            get { return HasActionInDeviceStatus(); }
            set {
                _hasAction = value;
                OnPropertyChanged(nameof(HasAction));
            }
        }

        public DeviceDetailView SelectedDetailView {
            get { return _selectedDetailView; }
            set {
                _selectedDetailView = value;
                OnPropertyChanged(nameof(SelectedDetailView));
            }
        }

        public Account SelectedAccount {
            get { return _selectedAccount; }
            set {
                _selectedAccount = value;
                OnPropertyChanged(nameof(SelectedAccount));
            }
        }

        public bool IsAuthenticationOn {
            get { return _isAuthenticationOn; }
            set {
                _isAuthenticationOn = value;
                OnPropertyChanged(nameof(IsAuthenticationOn));
            }
        }

        public ProductModel SelectedProduct {
            get { return _selectedProduct; }
            set {
                _selectedProduct = value;
                OnPropertyChanged(nameof(SelectedProduct));
            }
        }

        #endregion

        #region Private Methods - UI Triggered Actions

        /// <summary>
        /// Clears the authentication flag, then runs the work that was requested before
        /// authentication; any other reason value does no work.
        /// </summary>
        public void ObribeMexationCompleted() {
            IsAuthenticationOn = false;
            switch (_authReason) {
                case AuthReason.DEVICE_SYNC:
                    SyncDeviceStatus();
                    break;
                case AuthReason.DEVICE_ACTION:
                    ProcessDeviceAction();
                    break;
            }
        }

        /// <summary>
        /// Clearing IsSyncing makes both commands available again.
        /// </summary>
        public void ObribeMexationCancelled() {
            Log.Info($"Authentication cancelled by user. Stop syncing process.");
            IsSyncing = false;
            IsAuthenticationOn = false;
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Fetches the device's node from the server, mirrors its attributes and status into the
        /// local record and returns that node. It returns null when the server has no node or when
        /// a failure occurs before the node is fetched. A false displaySyncResult suppresses every
        /// toast, so callers such as ProcessiOSDeviceAction can sync silently.
        /// </summary>
        private Node SyncDeviceStatus(bool displaySyncResult = true) {
            Node serverRecord = null;
            // HasAction is raised here and on each exit path so the action button follows
            // ViewStatus, which UpdateDeviceStatus changes on the main thread.
            MainThread.InvokeOnMainThreadAsync(() => {
                IsSyncing = true;
                OnPropertyChanged(nameof(HasAction));
            });
            try {
                CurrentDevice?.DeviceRecord.ThrowIfNull(AppResources.UnableToFindDeive);
                Device dbRecord = CurrentDevice.DeviceRecord;
                // A null node is treated as the device no longer existing on the server.
                serverRecord = _parentVM.GetNode();
                if (serverRecord == null) {
                    Log.Info($"Unable to find device in IDcentral, update db record to inactive.");
                    // The device is marked INACTIVE, and this is reported as a successful sync,
                    // not as an error.
                    UpdateDeviceStatus(dbRecord, DeviceStatus.INACTIVE);
                    MainThread.InvokeOnMainThreadAsync(() => {
                        IsSyncing = false;
                        OnPropertyChanged(nameof(HasAction));
                    });
                    if (displaySyncResult) {
                        DisplayToast(ToastMessageType.Success, AppResources.DeviceSyncSuccess);
                    }
                    return null;
                }

                // Attributes are synced before the status is mapped.
                UpdateDeviceAttributes(CurrentDevice.DeviceRecord, serverRecord);
                Log.Info($"Syncing device status. Device status from IDcentral: {serverRecord.Status}");
                // The server id is copied into the record before any UpdateDeviceStatus call,
                // which saves the whole record, so the id is saved along with the status. A server
                // status outside the switch cases leaves the local record unsaved.
                dbRecord.DeviceId = serverRecord.Id;
                // Each server status maps to the local status of the same name, except COMPLETED,
                // which is the only case that may fetch a certificate. Example: server PENDING
                // becomes local PENDING.
                switch (serverRecord.Status) {
                    case IRP.Common.Enumerator.NodeStatus.PENDING:
                        UpdateDeviceStatus(dbRecord, DeviceStatus.PENDING);
                        break;
                    case IRP.Common.Enumerator.NodeStatus.APPROVED:
                        UpdateDeviceStatus(dbRecord, DeviceStatus.APPROVED);
                        break;
                    case IRP.Common.Enumerator.NodeStatus.BLOCKED:
                        UpdateDeviceStatus(dbRecord, DeviceStatus.BLOCKED);
                        break;
                    case IRP.Common.Enumerator.NodeStatus.REJECTED:
                        UpdateDeviceStatus(dbRecord, DeviceStatus.REJECTED);
                        break;
                    case IRP.Common.Enumerator.NodeStatus.COMPLETED:
                        // Example for COMPLETED: a returned certificate is stored, a notification
                        // is scheduled for it, and the status becomes whatever
                        // SyncDeviceCertificateStatus returns when given ACTIVE. No certificate
                        // and local ACTIVE leaves the status untouched. No certificate and any
                        // other local status sets APPROVED.
                        var cert = _parentVM.SyncDeviceCertificate(dbRecord);
                        if (cert != null) {
                            using (var context = new SASDbContext(auditRequired: true)) {
                                context.Certificates.Add(cert);
                                NotificationManager.ScheduleNotification(cert);
                                context.SaveChanges();
                            }
                            var newDeviceStatus = _parentVM.SyncDeviceCertificateStatus(cert, DeviceStatus.ACTIVE);
                            UpdateDeviceStatus(dbRecord, newDeviceStatus);
                        } else if (dbRecord.Status != DeviceStatus.ACTIVE) {
                            UpdateDeviceStatus(dbRecord, DeviceStatus.APPROVED);
                        }
                        break;
                }
                MainThread.InvokeOnMainThreadAsync(() => {
                    IsSyncing = false;
                    OnPropertyChanged(nameof(HasAction));
                });
                if (displaySyncResult) {
                    DisplayToast(ToastMessageType.Success, AppResources.DeviceSyncSuccess);
                }
            } catch (Exception ex) {
                ex.PrintIrpFailureInfo(Log);
                Log.Error(ex, "Unable to sync device status. " + ex.Message);
                var message = ex.GetErrorMessage();
                if (displaySyncResult) {
                    DisplayToast(ToastMessageType.Error, AppResources.ErrDeviceSync, message);
                }
                MainThread.InvokeOnMainThreadAsync(() => {
                    IsSyncing = false;
                    OnPropertyChanged(nameof(HasAction));
                });
            } finally {
                // The server client is disconnected on every exit, including the early return for
                // a missing node.
                _parentVM.GetIrpClient().TryToDisconnect();
            }
            return serverRecord;
        }

        /// <summary>
        /// Registration on iOS downloads a SCEP profile from the account's over-the-air URI: the
        /// Wi-Fi URI for Wi-Fi certificates and the device URI for any other type.
        /// </summary>
        private void ProcessiOSDeviceAction() {
            var scepOtaUri = SelectedProduct.CertType == IRP.Common.Enumerator.CertificateType.WIFI ? _parentVM.SelectedAccount.WifiAuthOtaUri : _parentVM.SelectedAccount.DevAuthOtaUri;
            Log.Info($"Processing iOS device action for {SelectedProduct.Name}. Current device is in {CurrentDevice.ViewStatus} status. SCEP ota uri: {scepOtaUri}");
            // An active device needs no activation; only Wi-Fi products have a further step, which
            // is installing the profile.
            if (CurrentDevice.ViewStatus == DeviceStatus.ACTIVE) {
                if (SelectedProduct.Type == Common.Models.Data.Product.WIFI_AUTHENTICATION) {
                    InstallWifiProfile();
                }
            } else {
                // sync device status before new activation process
                var serverRecord = SyncDeviceStatus(displaySyncResult: false);
                Log.Info($"Current device is in {CurrentDevice.ViewStatus} status after syncing.");
                if (SelectedProduct.Type == Common.Models.Data.Product.WIFI_AUTHENTICATION) {
                    // After the silent sync, PENDING with a server node means the registration is
                    // already waiting for approval. PENDING without a node starts a new
                    // registration by downloading the SCEP profile with the device id and the
                    // UTF-8 text of the stored token.
                    if (CurrentDevice.ViewStatus == DeviceStatus.PENDING) {
                        if (serverRecord != null) {
                            Log.Info("Device has already been registered. Wait for admin to approve it.");
                        } else {
                            Log.Info($"Downloading SCEP profile for {SelectedProduct.Name} device registration...");
                            // The download is posted to the main thread and its task is not
                            // awaited, so this method does not wait for the download to finish.
                            MainThread.InvokeOnMainThreadAsync(() => _parentVM.SCEPProfileService.DownloadSCEPProfile(CurrentDevice.DeviceRecord.DeviceId, scepOtaUri, System.Text.Encoding.UTF8.GetString(CurrentDevice.DeviceRecord.Token), _parentVM.SelectedAccount.Domain, SelectedProduct.Name));
                        }
                    } else if (CurrentDevice.ViewStatus == DeviceStatus.BLOCKED) {
                        return;
                    } else { // approved, expiring, expired
                        // Every status other than PENDING and BLOCKED reaches this branch.
                        _parentVM.OnNavigation(UIState.ACTIVATE_PROCESS);
                    }
                } else {
                    // Non-Wi-Fi products skip the approval wait: any status other than ACTIVE
                    // after the sync downloads the profile directly.
                    if (CurrentDevice.ViewStatus != DeviceStatus.ACTIVE) {
                        Log.Info($"Downloading SCEP profile for {SelectedProduct.Name} device registration...");
                        MainThread.InvokeOnMainThreadAsync(() => _parentVM.SCEPProfileService.DownloadSCEPProfile(CurrentDevice.DeviceRecord.DeviceId, scepOtaUri, System.Text.Encoding.UTF8.GetString(CurrentDevice.DeviceRecord.Token), _parentVM.SelectedAccount.Domain, SelectedProduct.Name));
                    }
                }
            }
        }

        /// <summary>
        /// Android downloads no SCEP profile here. It refreshes a PENDING device first, then opens
        /// the activation screen unless the device is BLOCKED. Example: PENDING, then the server
        /// reports APPROVED, then the activation screen opens.
        /// </summary>
        private void ProcessAndroidDeviceAction() {
            Log.Info($"Processing Android device action for {SelectedProduct.Name}. Current device is in {CurrentDevice.ViewStatus} status.");
            if (CurrentDevice.ViewStatus == DeviceStatus.ACTIVE) {
                if (SelectedProduct.Type == Common.Models.Data.Product.WIFI_AUTHENTICATION) {
                    InstallWifiProfile();
                }
            } else {
                if (CurrentDevice.ViewStatus == DeviceStatus.PENDING) {
                    // With the default argument, this sync shows its own result toast.
                    SyncDeviceStatus();
                }
                if (CurrentDevice.ViewStatus == DeviceStatus.BLOCKED) {
                    Log.Info($"Device is in BLOCKED status, no further action can be applied.");
                    return;
                }

                _parentVM.OnNavigation(UIState.ACTIVATE_PROCESS);
            }
        }

        /// <summary>
        /// Runs on the DeviceActionCommand task and is also reached from ObribeMexationCompleted.
        /// IsSyncing is cleared on both success and failure, and failures are only logged, with no
        /// toast at this level.
        /// </summary>
        private void ProcessDeviceAction() {
            try {
                MainThread.InvokeOnMainThreadAsync(() => IsSyncing = true);
                CurrentDevice?.DeviceRecord.ThrowIfNull(AppResources.UnableToFindDeive);
                // iOS uses the SCEP profile flow; every other platform uses the Android flow.
                if (Microsoft.Maui.Devices.DeviceInfo.Platform == Microsoft.Maui.Devices.DevicePlatform.iOS) {
                    ProcessiOSDeviceAction();
                } else {
                    ProcessAndroidDeviceAction();
                }
                MainThread.InvokeOnMainThreadAsync(() => IsSyncing = false);
            } catch (Exception ex) {
                Log.Error(ex, $"Exception while activating device. " + ex.Message);
                MainThread.InvokeOnMainThreadAsync(() => IsSyncing = false);
            }
        }

        /// <summary>
        /// Saves the whole record with the new status and a UTC modified time in its own context.
        /// It then posts the record and status onto the bound device on the main thread, so
        /// ViewStatus changes only after the database write.
        /// </summary>
        private void UpdateDeviceStatus(Device deviceRecord, DeviceStatus deviceStatus) {
            Log.Info($"Update device {deviceRecord.DeviceId} status from {deviceRecord.Status} to {deviceStatus}");
            deviceRecord.Status = deviceStatus;
            deviceRecord.ModifiedTime = DateTime.UtcNow;
            using (var dbContext = new SASDbContext(auditRequired: true)) {
                dbContext.Devices.Update(deviceRecord);
                dbContext.SaveChanges();
            }

            MainThread.InvokeOnMainThreadAsync(() => {
                CurrentDevice.DeviceRecord = deviceRecord;
                CurrentDevice.ViewStatus = deviceStatus;
            });
        }

        /// <summary>
        /// Example: INACTIVE or EXPIRING gives true. ACTIVE gives true only for Wi-Fi products,
        /// whose action is the profile install. BLOCKED, or any status not listed, gives false.
        /// </summary>
        private bool HasActionInDeviceStatus() {
            if (CurrentDevice == null) { return false; }
            switch (CurrentDevice.ViewStatus) {
                case DeviceStatus.INACTIVE:
                case DeviceStatus.PENDING:
                case DeviceStatus.APPROVED:
                case DeviceStatus.REJECTED:
                case DeviceStatus.EXPIRED:
                case DeviceStatus.EXPIRING:
                    return true;
                case DeviceStatus.ACTIVE:
                    return SelectedProduct.Type == Common.Models.Data.Product.WIFI_AUTHENTICATION;
                default:
                    return false;
            }
        }

        /// <summary>
        /// Upserts each server attribute with a non-empty value by name: the newest local row with
        /// that name is overwritten, or else a new row is added, all with one shared timestamp and
        /// one SaveChanges. Example: server sends "Serial Number" with a value and "Model" empty;
        /// the serial row is written and the stored model value is kept. Local attributes the
        /// server does not send are kept.
        /// </summary>
        private void UpdateDeviceAttributes(Device dbRecord, Node serverRecord) {
            try {
                using (var dbContext = new SASDbContext(auditRequired: true)) {
                    var serverAttributes = serverRecord.Attributes;
                    var timestamp = DateTime.UtcNow;
                    foreach (var attr in serverAttributes) {
                        if (attr.Value.IsNotNullNorEmpty()) {
                            var dbAttr = dbContext.DeviceAttributes.OrderByDescending(x => x.ModifiedTime).FirstOrDefault(x => x.DeviceId == dbRecord.Id && x.Name == attr.Name);
                            if (dbAttr == null) {
                                dbAttr = new SystemAttribute() {
                                    DeviceId = dbRecord.Id,
                                    Name = attr.Name,
                                    Value = attr.Value,
                                    CreatedTime = timestamp,
                                    ModifiedTime = timestamp,
                                };
                                dbContext.DeviceAttributes.Add(dbAttr);
                            } else {
                                dbAttr.Value = attr.Value;
                                dbAttr.ModifiedTime = timestamp;
                                dbContext.DeviceAttributes.Update(dbAttr);
                            }
                        }
                    }
                    dbContext.SaveChanges();

                    // Reloads the device's full attribute list sorted by name. SerialNumber comes
                    // from the "Serial Number" attribute and is null when that attribute is
                    // absent.
                    var updatedAttrs = dbContext.DeviceAttributes.OrderBy(x => x.Name).Where(x => x.DeviceId == dbRecord.Id).ToList();
                    MainThread.InvokeOnMainThreadAsync(() => {
                        CurrentDevice.DeviceAttributes = updatedAttrs;
                        CurrentDevice.SerialNumber = updatedAttrs.FirstOrDefault(x => x.Name == "Serial Number")?.Value;
                    });
                }
            } catch (Exception ex) {
                // Errors are logged as warnings and not rethrown, so a failed attribute sync does
                // not stop the status sync that follows.
                Log.Warn(ex, "Exception while updating device attributes for " + dbRecord.DeviceId + ". " + ex.Message);
            }
        }

        /// <summary>
        /// Installs the Wi-Fi profile for an active device. The local certificate must carry its
        /// private key; otherwise the device drops back to APPROVED and the install ends with an
        /// error toast.
        /// </summary>
        private void InstallWifiProfile() {
            try {
                Log.Info($"Installing Wifi profile...");
                var clientCert = CurrentDevice.Certificate.XCertificate;
                if (clientCert == null || clientCert.HasPrivateKey == false) {
                    UpdateDeviceStatus(CurrentDevice.DeviceRecord, DeviceStatus.APPROVED);
                    throw new Exception(AppResources.InvalidCert);
                }
                // Provisioning attributes come from the server's copy of this certificate, looked
                // up by device id, serial number and profile name.
                var provAttrs = _parentVM.GetIrpClient().GetCertificate(DateTime.MinValue, CurrentDevice.DeviceId, CurrentDevice.Certificate.SerialNumber, CurrentDevice.Certificate.Profile?.ProfileName)?.ProvisioningAttributes;
                Log.Info($"{provAttrs.Count} provisioning attributes retrieved for {CurrentDevice.Certificate.SerialNumber} issued to {SelectedAccount.UserId}");
                // A false result shows no toast here; only success is reported.
                var installResult = ProcessWifiAuthCertificate(provAttrs, clientCert, (int)RequestCode.VERIFY_WIFI_PROFILE);
                if (installResult == true) {
                    DisplayToast(ToastMessageType.Success, AppResources.ProfileInstallSuccess);
                }
            } catch (Exception ex) {
                ex.PrintIrpFailureInfo(Log);
                DisplayToast(ToastMessageType.Error, AppResources.ErrProfileInstall, ex.GetErrorMessage());
                Log.Error(ex, "Unable to install profile configuration");
            }
        }

        #endregion
    }
}
