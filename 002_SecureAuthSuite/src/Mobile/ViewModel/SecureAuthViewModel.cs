/*
 * Coordinates the mobile app's account, product and device flow: it loads stored accounts, drives
 * navigation between its pages, and syncs a user's identity, certificate profiles, products and
 * device certificates from a server client into the local database. Control usually starts in Init
 * or a command, passes through ConnectToIRP and IRPAuthentication for a session, then SyncEntity,
 * which writes the account, then the profiles, then the products and device rows. The instance
 * holds shared state (the selected account and product, the cached profile list and the server
 * client), and the four child view models receive this instance in the constructor. Database work
 * uses short-lived SASDbContext instances, while bound properties are changed through MainThread
 * so the UI updates on its own thread.
 */
using NLog;
using System.Text;
using Newtonsoft.Json;
using ZXing.Net.Maui;
using System.Net;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.ApplicationModel.DataTransfer;
using System.Collections.ObjectModel;
using System.Security.Cryptography.X509Certificates;

using Secure.Auth.Suite.Mobile.Infrastructure;
using Secure.Auth.Suite.Mobile.Managers;
using Secure.Auth.Suite.Mobile.Models;
using Secure.Auth.Suite.Mobile.Views;
using Secure.Auth.Suite.Mobile.Utils;
using Secure.Auth.Suite.Mobile.Extensions;
using Secure.Auth.Suite.Mobile.Services;
using Secure.Auth.Suite.Common.Extensions;
using Secure.Auth.Suite.Common.Models.Data;
using Secure.Auth.Suite.Common.Utils;
using Secure.Auth.Suite.Mobile.Resx;

using Attribute = IRP.Common.Attribute;
using Secure.Auth.Suite.Common.Data;
using BindableObject = Secure.Auth.Suite.Mobile.Infrastructure.BindableObject;
using Device = Secure.Auth.Suite.Common.Models.Data.Device;
using Data = Secure.Auth.Suite.Common.Models.Data;

namespace Secure.Auth.Suite.Mobile.ViewModel
{
    /// <summary>
    /// The class implements both interfaces itself. AddAccount passes this instance as the
    /// requester, so CancelAuthentication calls back into its own ObribeMexationCancelled.
    /// </summary>
    public class SecureAuthViewModel : BindableObject, ISharedAction, ISharedService
    {
        private readonly Logger Log = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Server client read by every sync method. Each ConnectToIRP call replaces it, and it
        /// stays null until the first connect, which is why GetNode uses a null-conditional call.
        /// </summary>
        private IRP.Client _irpClient;
        private Models.Account _selectedAccount;
        /// <summary>
        /// Capabilities read from the server on the last connect. ConnectToIRP derives the returned
        /// authentication type from them.
        /// </summary>
        private IRP.Common.Enumerator.ServerCapabilities _capabilities;
        private ObservableCollection<Models.Account> _existingAccounts = new ObservableCollection<Models.Account>();
        /// <summary>
        /// Static, so all instances share the vendor device id read by the most recent constructor.
        /// CreateOrUpdateDeviceRecord stores it on new device rows.
        /// </summary>
        private static string _deviceId;
        private ProductModel _selectedProduct;
        /// <summary>
        /// Profile cache read by GetProfiles, LoadCertificate and GetRenewalThreashold.
        /// SyncProfiles rebuilds it from the server and LoadSelectedAccount reloads it from the
        /// database, so its content depends on which of them ran last.
        /// </summary>
        private List<Profile> _accountProfiles;
        /// <summary>
        /// Endpoints from the DNS lookup, handed to each new client built in ConnectToIRP.
        /// </summary>
        private List<IPEndPoint> _serviceRecord = new List<IPEndPoint>();
        /// <summary>
        /// Resolved from the service container on first access, then shared by all instances
        /// through the static Lazy.
        /// </summary>
        private static readonly Lazy<ISCEPProfileService> scepDownloadServiceLazy = new Lazy<ISCEPProfileService>(() => ServiceHelper.GetService<ISCEPProfileService>());
        private static readonly Lazy<IWifiProfileService> wifiDownloadServiceLazy = new Lazy<IWifiProfileService>(() => ServiceHelper.GetService<IWifiProfileService>());
        public ISCEPProfileService SCEPProfileService => scepDownloadServiceLazy.Value;
        public IWifiProfileService WifiProfileService => wifiDownloadServiceLazy.Value;
        /// <summary>
        /// Requester of the current authentication, stored by ObribeMexation so
        /// CancelAuthentication can notify it.
        /// </summary>
        private ISharedService _authRequestor;
        /// <summary>
        /// Bound busy flag. LoadProductCommand refuses to run while it is true, and
        /// LoadSelectedAccount clears it once products are published.
        /// </summary>
        private bool _isSyncing = false;
        public ObservableCollection<Models.Account> ExistingAccounts
        {
            get => _existingAccounts;
            set
            {
                _existingAccounts = value;
                OnPropertyChanged(nameof(ExistingAccounts));
            }
        }
        public Models.Account SelectedAccount
        {
            get => _selectedAccount;
            set
            {
                _selectedAccount = value;
                OnPropertyChanged(nameof(SelectedAccount));
            }
        }
        public ProductModel SelectedProduct
        {
            get => _selectedProduct;
            set
            {
                _selectedProduct = value;
                OnPropertyChanged(nameof(SelectedProduct));
            }
        }
        public bool IsSyncing
        {
            get => _isSyncing;
            set
            {
                _isSyncing = value;
                OnPropertyChanged(nameof(IsSyncing));
            }
        }
        /// <summary>
        /// True when the product list is uniform: either no product is UNAVAILABLE or every product
        /// is. SyncProduct and LoadSelectedAccount set it after each load.
        /// </summary>
        private bool _showAllProducts = false;
        public bool ShowAllProducts
        {
            get => _showAllProducts;
            set
            {
                _showAllProducts = value;
                OnPropertyChanged(nameof(ShowAllProducts));
            }
        }
        /// <summary>
        /// Always set to the inverse of ShowAllProducts after a product load, so the show/hide
        /// option is offered only for a mixed list.
        /// </summary>
        private bool _canShowHide = true;
        public bool CanShowHide
        {
            get => _canShowHide;
            set
            {
                _canShowHide = value;
                OnPropertyChanged(nameof(CanShowHide));
            }
        }

        public RelayCommand AddAccountCommand
        {
#pragma warning disable CA1822
            get => new RelayCommand(() => { });
#pragma warning restore CA1822
        }

        /// <summary>
        /// A null selection is ignored. The page push is not awaited, and the account load runs on
        /// a thread-pool thread. LoadSelectedAccount posts its property updates back to the main
        /// thread and clears IsSyncing there. Only exceptions raised before Task.Run returns reach
        /// this catch; a failure inside LoadSelectedAccount stays in the discarded task.
        /// </summary>
        public RelayCommand<Models.Account> SelectAccountCommand
        {
            get => new RelayCommand<Models.Account>((selectedItem) =>
            {
                if (selectedItem == null) { return; }
                SelectedAccount = selectedItem;
                try
                {
                    IsSyncing = true;
                    App.Current.MainPage.Navigation.PushAsync(new AccountHome(this), false);

                    _ = Task.Run(() =>
                    {
                        LoadSelectedAccount();
                    });
                }
                catch (Exception ex)
                {
                    Log.Error(ex, "Exception when selecting account. " + ex.Message + "." + ex.InnerException?.Message);
                }
            });
        }

        /// <summary>
        /// Only the two device-based product types open a view. Any other type just becomes the
        /// SelectedProduct and nothing else happens.
        /// </summary>
        public RelayCommand<ProductModel> LoadProductCommand
        {
            get => new RelayCommand<ProductModel>((selectedProduct) =>
            {
                SelectedProduct = selectedProduct;

                switch (selectedProduct.Type)
                {
                    case Product.STRONG_DEVICE_AUTHENTICATION:
                    case Product.WIFI_AUTHENTICATION:
                        {
                            LoadDeviceView();
                            break;
                        }
                    default:
                        break;
                }
            },
            (SelectedProduct) =>
            {
                // Can-execute check: its parameter is the command argument, not the
                // SelectedProduct property. UNAVAILABLE products are rejected, and these include
                // the placeholders LoadSelectedAccount creates without a Device, so LoadDeviceView
                // is not reached for them.
                return !IsSyncing
                    && SelectedProduct.Status != DeviceStatus.UNAVAILABLE;
            });
        }

        public RelayCommand GoToSettingCommand
        {
            get => new RelayCommand(() =>
            {
                OnNavigation(UIState.SETTINGS);
            });
        }

        public RelayCommand ScanRequestCommand
        {
            get => new RelayCommand(() =>
            {
                OnScanToRegister();
            });
        }

        public RelayCommand<BarcodeDetectionEventArgs> BarcodeDetectedCommand
        {
            get => new RelayCommand<BarcodeDetectionEventArgs>((result) =>
            {
                MainThread.InvokeOnMainThreadAsync(async () =>
                {
                    await App.Current.MainPage.Navigation.PopAsync();
                });

            });
        }

        private AuthenticationViewModel AuthVM;
        private ActivateProcessViewModel ActivateProcessVM;
        private DeviceDetailsViewModel DeviceDetailsVM;
        private SettingsViewModel SettingsVM;
        /// <summary>
        /// Resolved once per instance at construction. SyncDeviceCertificateStatus uses it as the
        /// last check on a stored certificate.
        /// </summary>
        private ICertValidation _certValidationService = ServiceHelper.GetService<ICertValidation>();
        /// <summary>
        /// Reads the vendor device id into the shared static field and gives each child view model
        /// this instance, so they can call back into it.
        /// </summary>
        public SecureAuthViewModel()
        {
            _deviceId = DeviceAttributes.Instance.VendorDeviceId;
            AuthVM = new AuthenticationViewModel(this);
            ActivateProcessVM = new ActivateProcessViewModel(this);
            DeviceDetailsVM = new DeviceDetailsViewModel(this);
            SettingsVM = new SettingsViewModel(this);
        }

        /// <summary>
        /// Routes an install result by request code. The two Wi-Fi codes go to the device details
        /// view model, and every other code, including unknown ones, is treated as a certificate
        /// install for the activation flow.
        /// </summary>
        public void OnInstallationComplete(bool result, int requestCode)
        {
            switch (requestCode)
            {
                case (int)RequestCode.INSTALL_WIFI_PROFILE:
                case (int)RequestCode.VERIFY_WIFI_PROFILE:
                    DeviceDetailsVM.OnWifiProfileInstallDone(result);
                    break;
                default:
                    ActivateProcessVM.OnCertificateInstallDone(result);
                    break;
            }
        }

        /// <summary>
        /// Opens the details of the device named by a renewal notification. The steps are: mark
        /// details busy, start navigation, find the device row by id, switch to the owning account,
        /// reload that account's products, then select the matching product. Any exception clears
        /// the busy flag and drops the request with a warning.
        /// </summary>
        public void OnRenewNotificationReceived(Certificate certRecord)
        {
            if (certRecord == null) return;

            try
            {
                Log.Info($"Load Device {certRecord.DeviceId} when renew notification is clicked");
                DeviceDetailsVM.IsSyncing = true;

                // OnNavigation is async void, so this caller does not wait for the page change to
                // finish before the database lookup below.
                OnNavigation(UIState.DEVICE_DETAILS);

                Product product = Product.UNKNOWN;
                using (SASDbContext dbCtx = new SASDbContext(isTracking: true))
                {
                    Device? targetDevice = dbCtx.Devices.FirstOrDefault(x => x.Id == certRecord.DeviceId);

                    targetDevice.ThrowIfNull(AppResources.UnableToFindDeive);

                    product = targetDevice.Product;

                    Log.Info("Found device for product " + product.GetEnumDescription() + ". Load device attributes...");

                    // Falls back to the current account when the device's owner is not among the
                    // loaded accounts.
                    SelectedAccount = ExistingAccounts.FirstOrDefault(x => x.Id == targetDevice.UserId) ?? SelectedAccount;
                }

                LoadSelectedAccount();

                // Chooses the product of the device's type from the freshly loaded list.
                // FirstOrDefault gives null when the account has no product of that type.
                SelectedProduct = SelectedAccount.SupportedProducts.FirstOrDefault(x => x.Type == product);

                DeviceDetailsVM.IsSyncing = false;
            }
            catch (Exception ex)
            {
                DeviceDetailsVM.IsSyncing = false;
                Log.Warn(ex, $"Exception while processing renew notification for {certRecord.DeviceId}. Renew request will be ignored. {ex.Message}");
            }
        }

        /// <summary>
        /// Completion callback of authentication. For a newly added account the account data is
        /// synced before the account page is shown; other reasons only navigate. The IsSyncing
        /// updates are posted to the main thread without awaiting, while SyncEntity runs on the
        /// calling thread.
        /// </summary>
        public void ObribeMexationCompleted()
        {
            if (AuthVM.AuthReason == AuthReason.HOME_ADD_ACCOUNT)
            {
                MainThread.InvokeOnMainThreadAsync(() => { return IsSyncing = true; });

                // SyncEntity reads through the current _irpClient and does not connect it itself.
                SyncEntity(SelectedAccount.Domain);

                MainThread.InvokeOnMainThreadAsync(() => { return IsSyncing = false; });
            }

            OnNavigation(UIState.ACCOUNT_DETAILS);
        }

        /// <summary>
        /// Drops the server session when authentication is abandoned. It is reached through
        /// CancelAuthentication when this instance was the requester.
        /// </summary>
        public void ObribeMexationCancelled()
        {
            _irpClient.TryToDisconnect();
        }

        /// <summary>
        /// Signals the matching download service. Any other profile type is ignored.
        /// </summary>
        public void OnProfileDownloaded(ProfileServiceType profileType)
        {
            switch (profileType)
            {
                case ProfileServiceType.SCEP:
                    SCEPProfileService.ProfileDownloaded();
                    break;
                case ProfileServiceType.Wifi:
                    WifiProfileService.ProfileDownloaded();
                    break;
            }
        }

        /// <summary>
        /// Pass through
        /// </summary>
        /// <returns></returns>
        public IRP.Client GetIrpClient()
        {
            return _irpClient;
        }

        /// <summary>
        /// Check is there any valid irp client for sync only.
        /// </summary>
        /// <returns></returns>
        public bool VerifyIrpConnection()
        {
            // An already authenticated client is reused. Otherwise a new client is built for the
            // selected account's domain and logged in with that account's UserId and Token. Any
            // failure there returns false instead of an exception.
            if (_irpClient?.IsAuthenticated() ?? false)
                return true;

            try
            {
                ConnectToIRP(SelectedAccount?.Domain);
                IRPAuthentication();

                return true;
            }
            catch (Exception ex)
            {
                ex.PrintIrpFailureInfo(Log);

                Log.Warn(ex, "Unable to complete irp connection verification. User will be navigated to authentication screen");
            }

            return false;
        }

        /// <summary>
        /// Hands the account and reason to the authentication view model and records the requester
        /// before showing the page. Adding an account pushes an ordinary, unanimated page; every
        /// other reason opens an animated modal. That split is why CancelAuthentication pops a
        /// modal only for the non-add reasons.
        /// </summary>
        public void ObribeMexation(AuthReason authReason, ISharedService authFrom, bool popParent = false)
        {
            MainThread.InvokeOnMainThreadAsync(async () =>
            {
                try
                {
                    AuthVM.OnLoad(SelectedAccount, authReason, authFrom);
                    _authRequestor = authFrom;

                    if (authReason == AuthReason.HOME_ADD_ACCOUNT)
                    {
                        await App.Current.MainPage.Navigation.PushAsync(new Authenticate(AuthVM), false);
                    }
                    else
                    {
                        await App.Current.MainPage.Navigation.PushModalAsync(new Authenticate(AuthVM), true);
                    }
                }
                catch (Exception ex)
                {
                    Log.Error(ex, ex.Message);
                }

            });
        }
        /// <summary>
        /// Notifies the requester first, then closes the modal. For HOME_ADD_ACCOUNT no page is
        /// popped, because that flow was pushed onto the ordinary stack.
        /// </summary>
        public void CancelAuthentication(AuthReason authReason)
        {
            MainThread.InvokeOnMainThreadAsync(async () =>
            {
                _authRequestor?.ObribeMexationCancelled();

                if (authReason != AuthReason.HOME_ADD_ACCOUNT)
                {
                    await App.Current.MainPage.Navigation.PopModalAsync();
                }
            });
        }

        /// <summary>
        /// Each target is reached by pushing its new page and then calling PopToPage with Home or
        /// AccountHome. The work runs on the main thread. The method is async void, so callers
        /// cannot await it and its exceptions are not returned to them.
        /// </summary>
        public async void OnNavigation(UIState nextState)
        {
            var prevPageType = App.Current.MainPage.Navigation.GetCurrentPageType();
            Log.Info($"Navigation from {prevPageType} to {nextState}");

            await MainThread.InvokeOnMainThreadAsync(async () =>
            {
                switch (nextState)
                {
                    case UIState.HOME:
                        {
                            await App.Current.MainPage.Navigation.PopToPage<Home>();
                            break;
                        }
                    case UIState.ACCOUNT_DETAILS:
                        {
                            await App.Current.MainPage.Navigation.PushAsync(new AccountHome(this), false);
                            await App.Current.MainPage.Navigation.PopToPage<Home>();
                            // Raises the SelectedAccount change again after the pages settle, so
                            // bindings re-read the account that SyncEntity updated.
                            OnPropertyChanged("SelectedAccount");
                            break;
                        }
                    case UIState.SETTINGS:
                        {
                            SettingsVM.OnLoad(SelectedAccount);
                            await App.Current.MainPage.Navigation.PushAsync(new Settings(SettingsVM), false);
                            await App.Current.MainPage.Navigation.PopToPage<AccountHome>();
                            break;
                        }
                    case UIState.DEVICE_DETAILS:
                        {
                            DeviceDetailsVM.OnLoad(SelectedProduct, SelectedAccount);
                            await App.Current.MainPage.Navigation.PushAsync(new DeviceDetails(DeviceDetailsVM), false);
                            await App.Current.MainPage.Navigation.PopToPage<AccountHome>();
                            break;
                        }
                    case UIState.ACTIVATE_PROCESS:
                        {
                            // The process stage is set from the product's device before the page
                            // is built, and OnLoad runs only after the push completes.
                            ActivateProcessVM.SetProcessStage(SelectedProduct.Device);
                            await App.Current.MainPage.Navigation.PushAsync(new ActivateProcess(ActivateProcessVM), false);

                            ActivateProcessVM.OnLoad(SelectedProduct, SelectedAccount);

                            await App.Current.MainPage.Navigation.PopToPage<AccountHome>();
                            break;
                        }
                }
            });
        }

        public void OnScanToRegister()
        {
            try
            {
                // The push is not awaited, so only exceptions thrown synchronously by PushAsync
                // reach these catch blocks.
                App.Current.MainPage.Navigation.PushAsync(new ScanCode(this), false);
            }
            catch (FeatureNotSupportedException fnsEx)
            {
                Log.Error(fnsEx, "Feature is not supported on the device. " + fnsEx.Message);
            }
            catch (PermissionException pEx)
            {
                Log.Error(pEx, "Permission exception :" + pEx.Message);
            }
            catch (Exception ex)
            {
                Log.Error(ex, "CapturePhotoAsync THREW: " + ex.Message);
            }
        }

        /// <summary>
        /// Reads all stored accounts into the bound collection, turning each stored token's bytes
        /// into a UTF-8 string (empty when null). With no accounts, the add-account authentication
        /// starts. Otherwise the default account, or else the first, is selected, its page is
        /// pushed and its products are loaded on the calling thread.
        /// </summary>
        public void Init()
        {
            try
            {
                List<Data.Account> accounts = new List<Data.Account>();
                using (SASDbContext dbCtx = new SASDbContext(isTracking: true))
                {
                    accounts = dbCtx.Accounts.ToList();
                }

                if (accounts != null)
                {
                    Log.Info($"Loading {accounts.Count} accounts from database...");

                    // Cleared first so a second Init call does not duplicate accounts.
                    ExistingAccounts.Clear();
                    foreach (Data.Account account in accounts)
                    {
                        ExistingAccounts.Add(new Models.Account()
                        {
                            Id = account.Id,
                            Name = account.Name,
                            Token = account.Token == null ? string.Empty : Encoding.UTF8.GetString(account.Token),
                            Email = account.Email,
                            ContactName = account.ContactName,
                            ContactEmail = account.ContactEmail,
                            ContactPhone = account.ContactPhone,
                            IsDefault = account.IsDefault,
                            UserId = account.UserId,
                            Domain = account.Domain
                        });
                    }
                }

                if (ExistingAccounts.Count == 0)
                {
                    AddAccount();
                }
                else
                {
                    // Example: with accounts A, B (default) and C, B is selected. With none marked
                    // default, A is.
                    SelectedAccount = ExistingAccounts.FirstOrDefault(x => x.IsDefault) ?? ExistingAccounts.First();

                    // IsSyncing stays true until the main-thread update in LoadSelectedAccount
                    // clears it, which blocks LoadProductCommand in the meantime.
                    IsSyncing = true;
                    App.Current.MainPage.Navigation.PushAsync(new AccountHome(this), false);
                    LoadSelectedAccount();
                }
            }
            catch (Exception ex)
            {
                Log.Error(ex, "Exception during initialization. " + ex.Message + "." + ex.InnerException?.Message);
            }

            Log.Info("Device name: " + DeviceAttributes.Instance.DeviceName);
        }

        /// <summary>
        /// Opens a new server connection for the domain and returns the login method it supports.
        /// The order is: DNS lookup of server records, drop any previous client, build a protocol
        /// V2 client that uses TrustServer for trust checks, connect, then read capabilities.
        /// VerifyIrpConnection follows it with IRPAuthentication before any sync.
        /// </summary>
        public AuthType ConnectToIRP(string domain)
        {
            Log.Info($"Connecting to IDcentral...");

            Log.Info($"Try to find server for " + (domain ?? "") + "...");

            _serviceRecord.Clear();
            // Result blocks the calling thread until the lookup finishes, and an exception from
            // the lookup arrives wrapped in an AggregateException.
            _serviceRecord = new DNSManager().GetServerRecordsIrp(domain).Result;
            _serviceRecord.ThrowIfNullOrEmpty(AppResources.NoIRPFound);

            Log.Info($"Service found.");

            // Runs before the field is replaced, so the previous client is told to disconnect
            // before the new one is built.
            _irpClient.TryToDisconnect();

            _irpClient = new IRP.Client(
                serviceRecords: _serviceRecord,
                trustValidation: new TrustServer(),
                protocolVersion: IRP.Common.Enumerator.ProtocolVersion.V2,
                domain: domain);

            _irpClient.TryConnect();

            IPEndPoint connectedEndpoint = _irpClient.ConnectedEndPoint;
            Log.Info($"Connected end point: {connectedEndpoint.Address}");

            Log.Info($"Get service capabilities...");

            _capabilities = _irpClient.Capabilities;
            _capabilities.ThrowIfNull(AppResources.NoCapFound);

            // Capabilities are checked in priority order: UPA wins over OIDC. With neither flag set,
            // the result is UPA.
            AuthType authType = _capabilities.HasFlag(IRP.Common.Enumerator.ServerCapabilities.UPA) ? AuthType.UPA :
                                _capabilities.HasFlag(IRP.Common.Enumerator.ServerCapabilities.OIDC) ? AuthType.OIDC :
                                AuthType.UPA;

            Log.Info($"Authentication type: {authType}");
            return authType;
        }

        /// <summary>
        /// Logs in with the selected account's UserId as the entity id and its Token string as the
        /// passphrase. ConnectToIRP has to have created _irpClient first.
        /// </summary>
        public void IRPAuthentication()
        {
            Log.Info("IDcentral authentication...");
            IRP.Common.Credential credential = new IRP.Common.Credential()
            {
                EntityId = SelectedAccount.UserId,
                Passphrase = SelectedAccount.Token
            };

            _irpClient.Connect(credential);
        }

        /// <summary>
        /// Pulls the user and hierarchy for SelectedAccount.UserId, stores them through
        /// UpdateAccount, then syncs profiles and products under the returned row id. The order
        /// matters: SyncProfiles writes the profile rows that SyncProduct reads to decide whether a
        /// product has a certificate profile, and both need the id from UpdateAccount. A new row
        /// gets an empty token, and UpdateAccount leaves an existing row's token untouched.
        /// </summary>
        public void SyncEntity(string domain)
        {
            Log.Info($"Getting user {SelectedAccount.UserId}...");

            IRP.Common.User user = _irpClient.GetUser(SelectedAccount.UserId);

            Log.Info($"User details retrieved successfully for {SelectedAccount.UserId}.");

            Data.Account dbAccount = new Data.Account()
            {
                UserId = user.Id,
                Name = user.Name,
                Email = user.EmailAddress,
                Organization = user.Organization,
                Domain = domain,
                Status = AccountStatus.ACTIVE,
                Token = Array.Empty<byte>(),
            };

            // The model takes the server identity now because SyncProduct and the device record
            // code query and log with SelectedAccount.UserId. The remaining fields are set on the
            // main thread below.
            SelectedAccount.UserId = user.Id;
            SelectedAccount.Name = user.Name;
            SelectedAccount.Email = user.EmailAddress;

            Log.Info($"Getting hierarchy...");

            IRP.Common.Hierarchy hierarchy = SyncHierarchy();

            Log.Info($"Support information retrieved from: {hierarchy?.Name}");

            // With no hierarchy, because SyncHierarchy returns null on failure, the contact fields
            // become empty strings instead of null.
            dbAccount.ContactName = hierarchy?.ContactName ?? string.Empty;
            dbAccount.ContactEmail = hierarchy?.ContactEmail ?? string.Empty;
            dbAccount.ContactPhone = hierarchy?.ContactPhone ?? string.Empty;

            int uId = UpdateAccount(dbAccount);

            // Copies the database id back, because SyncProduct, CreateOrUpdateDeviceRecord and
            // RemoveUnassignedProfiles match rows by SelectedAccount.Id.
            SelectedAccount.Id = uId;
            SyncProfiles(SelectedAccount.Id);
            SyncProduct(SelectedAccount.Id);

            // Initialize model
            MainThread.InvokeOnMainThreadAsync(() =>
            {
                // Posted to the main thread because these properties are bound. The update is not
                // awaited, so SyncEntity can return before it runs. IsDefault is set only on the
                // model; the database row is not changed here.
                SelectedAccount.Name = dbAccount.Name;
                SelectedAccount.Email = dbAccount.Email;
                SelectedAccount.ContactEmail = dbAccount.ContactEmail;
                SelectedAccount.ContactName = dbAccount.ContactName;
                SelectedAccount.ContactPhone = dbAccount.ContactPhone;
                SelectedAccount.IsDefault = true;
                SelectedAccount.Organization = user.Organization;
                SelectedAccount.OrganizationUnit = user.OrganizationUnit;
                SelectedAccount.StateOrProvince = user.StateOrProvince;
                SelectedAccount.Country = user.CountryCode;
                SelectedAccount.UserId = user.Id;

                // Adds the account to the bound list only when no entry has the same UserId and
                // Email, compared without regard to case, so syncing an existing account again
                // does not duplicate it.
                if (ExistingAccounts.FirstOrDefault(x => x.UserId.Equals(SelectedAccount.UserId, StringComparison.OrdinalIgnoreCase)
                                                      && x.Email.Equals(SelectedAccount.Email, StringComparison.OrdinalIgnoreCase)) == null)
                {
                    ExistingAccounts.Add(SelectedAccount);
                }
            });
        }

        /// <summary>
        /// Upserts by UserId. A new row gets created and modified times and ACTIVE status. An
        /// existing row takes only name, email, organization, domain and the contact fields,
        /// keeping its token, status and creation time. The returned id of an inserted row is the
        /// one SaveChanges assigns.
        /// </summary>
        public int UpdateAccount(Data.Account dbAccount)
        {
            using (SASDbContext dbCtx = new SASDbContext(isTracking: true))
            {
                Data.Account account = dbCtx.Accounts.FirstOrDefault(x => x.UserId == dbAccount.UserId);
                if (account == null)
                {
                    Log.Info("Creating account " + dbAccount.UserId);
                    dbAccount.CreatedTime = dbAccount.ModifiedTime = DateTime.UtcNow;
                    dbAccount.Status = AccountStatus.ACTIVE;

                    account = dbCtx.Accounts.Add(dbAccount).Entity;
                }
                else
                {
                    Log.Info("Updating account " + dbAccount.UserId);
                    account.Name = dbAccount.Name;
                    account.Email = dbAccount.Email;
                    account.Organization = dbAccount.Organization;
                    account.Domain = dbAccount.Domain;
                    account.ContactEmail = dbAccount.ContactEmail;
                    account.ContactName = dbAccount.ContactName;
                    account.ContactPhone = dbAccount.ContactPhone;
                    account.ModifiedTime = DateTime.UtcNow;
                }

                dbCtx.SaveChanges();

                return account.Id;
            }
        }

        /// <summary>
        /// Returns the server hierarchy after the null and name checks. Any exception is logged as
        /// a warning and gives null, so a hierarchy failure does not stop SyncEntity.
        /// </summary>
        public IRP.Common.Hierarchy SyncHierarchy()
        {
            try
            {
                IRP.Common.Hierarchy hierarchy = _irpClient.GetHierarchy();

                hierarchy.ThrowIfNull("Cannot find hierarchy");
                hierarchy.Name.ThrowIfNullOrEmpty("Invalid Hierarchy name");

                return hierarchy;
            }
            catch (Exception ex)
            {
                Log.Warn(ex, "Exception while getting hierarchy. This exception can be ignored. " + ex.Message);
            }

            return null;
        }

        /// <summary>
        /// Rebuilds the profile cache from the server's group profiles, keeping only certificate
        /// types in Config.SUPPORTED_CERT_TYPES. It then upserts those rows under uId, keyed by
        /// profile name, and deletes the account's stored profiles the server no longer returns.
        /// Any exception is logged and swallowed, which can leave the cache partly built.
        /// </summary>
        public void SyncProfiles(int uId)
        {
            try
            {
                Log.Info("Fetching profiles");

                _accountProfiles = new List<Profile>();

                // GetProfile is called once, but the Where is deferred: Count(), ToList() and
                // RemoveUnassignedProfiles each enumerate the filtered sequence again.
                IEnumerable<IRP.Common.Profile> profiles = _irpClient.GetProfile(IRP.Common.Enumerator.ProfileType.Group).Where(x => Config.SUPPORTED_CERT_TYPES.Contains(x.CertType));

                Log.Info($"{profiles.Count()} supported profiles retrieved.");

                foreach (IRP.Common.Profile irpProfile in profiles.ToList())
                {
                    // The int casts truncate server timespans: a 29.9-day renewal threshold
                    // becomes 29 days, and the validation threshold is kept in hours. A trailing
                    // slash on the OTA URI is removed and a null URI becomes empty. The keystore
                    // PIN is stored empty.
                    Profile dbProfile = new Profile()
                    {
                        UserId = uId,
                        HierarchyName = irpProfile.HierarchyName,
                        ProfileName = irpProfile.ProfileName,
                        CertificateType = irpProfile.CertType,
                        RenewalThreshold = (int)irpProfile.RenewalThreshold.TotalDays,
                        ValidationThreshold = (int)irpProfile.ValidationThreshold.TotalHours,
                        ValidityDays = (int)irpProfile.Validity.TotalDays,
                        KeyAlgorithm = irpProfile.KeyAlgorithm,
                        HashAlgorithm = irpProfile.HashAlgorithm,
                        KeystoreName = irpProfile.KeyStoreName,
                        KeystoreType = irpProfile.KeyStoreType,
                        KeystorePath = irpProfile.KeyStorePath ?? string.Empty,
                        KeystorePin = string.Empty,
                        KeystoreAuto = irpProfile.KeyStoreAuto,
                        OtaUri = irpProfile.OtaUri?.TrimEnd('/') ?? string.Empty
                    };

                    _accountProfiles.Add(dbProfile);

                    if (dbProfile.OtaUri.IsNotNullNorEmpty())
                    {
                        // Update account ota url
                        string otaUrl = dbProfile.OtaUri;

                        // Example: a base of svc/ad becomes svc/ad/v1/enroll, and a value already
                        // containing /v1/enroll is used as is. Only AndDev and AndWifi profiles
                        // set an account URI, and when several profiles share a type the last one
                        // wins.
                        if (!otaUrl.Contains("/v1/enroll"))
                        {
                            otaUrl = otaUrl.TrimEnd('/') + $"/v1/enroll";
                        }

                        switch (dbProfile.CertificateType)
                        {
                            case IRP.Common.Enumerator.CertificateType.AndDev:
                                SelectedAccount.DevAuthOtaUri = otaUrl;
                                break;
                            case IRP.Common.Enumerator.CertificateType.AndWifi:
                                SelectedAccount.WifiAuthOtaUri = otaUrl;
                                break;
                            default:
                                break;
                        }
                    }
                }

                DateTime nowTime = DateTime.UtcNow;

                using (SASDbContext dbCtx = new SASDbContext(isTracking: true))
                {
                    // When the server returned no supported profiles this block is skipped, yet
                    // the removal below still runs and deletes every stored profile of the
                    // account.
                    if (_accountProfiles.Any())
                    {
                        Log.Info("Updating profiles to database");

                        foreach (Profile profile in _accountProfiles)
                        {
                            // Matches by account and profile name. An existing row keeps its
                            // hierarchy name, certificate type and OTA URI; only its thresholds,
                            // validity, revocation flag, algorithms and keystore settings are
                            // refreshed.
                            Profile? dbProfile = dbCtx.Profiles.FirstOrDefault(x => x.UserId == uId && x.ProfileName == profile.ProfileName);
                            if (dbProfile == null)
                            {
                                // One timestamp is shared across all rows written in this pass.
                                profile.CreatedTime = nowTime;
                                profile.ModifiedTime = nowTime;
                                dbCtx.Profiles.Add(profile);

                                Log.Info("Successfully inserted profile details [" + profile.ProfileName + "] for " + SelectedAccount.UserId);
                            }
                            else
                            {
                                dbProfile.RenewalThreshold = profile.RenewalThreshold;
                                dbProfile.ValidationThreshold = profile.ValidationThreshold;
                                dbProfile.ValidityDays = profile.ValidityDays;
                                dbProfile.AllowRevocation = profile.AllowRevocation;
                                dbProfile.KeyAlgorithm = profile.KeyAlgorithm;
                                dbProfile.HashAlgorithm = profile.HashAlgorithm;
                                dbProfile.KeystoreType = profile.KeystoreType;
                                dbProfile.KeystoreName = profile.KeystoreName;
                                dbProfile.KeystorePath = profile.KeystorePath ?? string.Empty;
                                dbProfile.KeystorePin = profile.KeystorePin ?? string.Empty;
                                dbProfile.KeystoreAuto = profile.KeystoreAuto;
                                dbProfile.ModifiedTime = nowTime;

                                dbCtx.Profiles.Update(dbProfile);

                                Log.Info("Successfully updated profile details [" + profile.ProfileName + "] for " + SelectedAccount.UserId);
                            }
                        }

                        // A single SaveChanges commits all the inserts and updates together.
                        dbCtx.SaveChanges();
                    }

                    // Ensure that DB profiles is in sync with profiles from IRP.
                    RemoveUnassignedProfiles(dbCtx, profiles);
                }
            }
            catch (Exception ex)
            {
                Log.Warn(ex, "Exception while updating profiles.");
            }
        }

        public List<Profile> GetProfiles()
        {
            return _accountProfiles;
        }

        /// <summary>
        /// Handles each product in Config.SUPPORTED_PRODUCTS in turn. It asks the server for the
        /// user's entity capability, derives the product status from the license and the stored
        /// profiles and device rows, and creates or updates the matching device row. The list is
        /// published on the main thread only after every product is handled. An exception in any
        /// product ends the loop and is logged, leaving the previous SupportedProducts in place,
        /// while device rows already saved stay saved.
        /// </summary>
        public void SyncProduct(int uId)
        {
            try
            {
                using (SASDbContext dbCtx = new SASDbContext(isTracking: true))
                {
                    ObservableCollection<ProductModel> supportedProducts = new ObservableCollection<ProductModel>();
                    Config.SUPPORTED_PRODUCTS.ForEach((prod) =>
                    {
                        Log.Info("Syncing product " + prod.GetEnumDescription() + " properties...");
                        // Workstation logon asks for LogonEnum, device and Wi-Fi authentication
                        // both ask for AndDevEnum, and any other product asks with None.
                        IRP.Common.Enumerator.EntityCapabilities prodFlag =
                            prod == Product.PASSWORDLESS_WORKSTATION_LOGON ? IRP.Common.Enumerator.EntityCapabilities.LogonEnum :
                            prod == Product.STRONG_DEVICE_AUTHENTICATION || prod == Product.WIFI_AUTHENTICATION ? IRP.Common.Enumerator.EntityCapabilities.AndDevEnum : IRP.Common.Enumerator.EntityCapabilities.None;

                        IRP.Common.EntityCapability entCap = _irpClient.GetEntityCapability(prodFlag, SelectedAccount.UserId);
                        entCap.ThrowIfNull("Unable to get entity capability");

                        LicenseModel licenseModel = new LicenseModel(entCap.Token);
                        ProductModel productModel = new ProductModel() { Type = prod, LicenseKey = entCap.Token };

                        // True when a stored profile has the certificate type of this product.
                        bool certProfileAssigned = dbCtx.Profiles
                            .Where(profile => profile.CertificateType == productModel.CertType)
                            .FirstOrDefault() != null;

                        // Status of the most recently modified device row for this account and
                        // product, or INACTIVE when there is no such row.
                        DeviceStatus dbStatus = dbCtx.Devices
                                .OrderByDescending(x => x.ModifiedTime)
                                .FirstOrDefault(x => (x.UserId == SelectedAccount.Id && x.Product == productModel.Type))?.Status ?? DeviceStatus.INACTIVE;

                        // Rules, in order: an INVALID license or no matching profile gives
                        // UNAVAILABLE. A VALID or AVAILABLE license with a profile turns a stored
                        // UNAVAILABLE into INACTIVE, which LoadDeviceView sends to activation.
                        // Anything else keeps the stored status. Example: license VALID, profile
                        // present, no device row gives dbStatus INACTIVE, so the result is
                        // INACTIVE.
                        productModel.Status = licenseModel.Status == LicenseStatus.INVALID || !certProfileAssigned ? DeviceStatus.UNAVAILABLE :
                                              ((licenseModel.Status == LicenseStatus.VALID || licenseModel.Status == LicenseStatus.AVAILABLE) && certProfileAssigned && dbStatus == DeviceStatus.UNAVAILABLE) ? DeviceStatus.INACTIVE : dbStatus;

                        // create device record
                        Device devRecord = CreateOrUpdateDeviceRecord(uId, productModel, dbCtx);

                        // Built from the row just saved, so the view status goes through the
                        // certificate checks in SyncDeviceCertificateStatus.
                        productModel.Device = LoadSASDevice(dbCtx, devRecord); // cannot be null

                        // Guards against a product type listed twice in the configuration; the
                        // first entry wins.
                        if (supportedProducts.Where(x => x.Type == productModel.Type).FirstOrDefault() == null)
                        {
                            supportedProducts.Add(productModel);
                        }
                    });

                    MainThread.InvokeOnMainThreadAsync(() =>
                    {
                        SelectedAccount.SupportedProducts = supportedProducts;

                        // Example: three products with one UNAVAILABLE make both lookups non-null,
                        // so ShowAllProducts is false and CanShowHide true.
                        ShowAllProducts = supportedProducts.FirstOrDefault(x => x.Status == DeviceStatus.UNAVAILABLE) == null
                                      || supportedProducts.FirstOrDefault(x => x.Status != DeviceStatus.UNAVAILABLE) == null;
                        CanShowHide = !ShowAllProducts;
                    });
                }
            }
            catch (Exception ex)
            {
                Log.Warn(ex, "Exception while syncing products.");
            }
        }

        /// <summary>
        /// Compares the server's certificate for this device with the newest stored record. When
        /// IsNewAndValidCertificate accepts the server one, it builds a new Certificate record and
        /// also shows it on the selected product's device through the main thread. The record is
        /// returned without being added to the database here. A null server certificate or any
        /// exception gives null, and exceptions are logged.
        /// </summary>
        public Certificate SyncDeviceCertificate(Device devRecord)
        {
            Log.Info("Getting device certificate record for " + devRecord.DeviceId);

            Certificate devCert = null;
            try
            {
                using (SASDbContext dbCtx = new SASDbContext(isTracking: true))
                {
                    Certificate certRecord = dbCtx.Certificates
                        .OrderByDescending(x => x.CreatedTime)
                        .FirstOrDefault(x => x.DeviceId == devRecord.Id);

                    Log.Info($"Device has certificate records? {certRecord != null}");

                    Log.Info("Syncing certificate status for " + devRecord.DeviceId);

                    // The serial passed is the device row's DeviceId, and the certificate type
                    // comes from SelectedProduct, not from devRecord.
                    IRP.Common.Certificate certificate = _irpClient.GetCertificate(serial: devRecord.DeviceId, certType: SelectedProduct.CertType);

                    DateTime nowTime = DateTime.UtcNow;

                    // Always fetch profile for latest
                    Profile profile = dbCtx.Profiles?.OrderByDescending(profile => profile.ModifiedTime)?.FirstOrDefault(x => x.CertificateType == SelectedProduct.CertType);
                    profile.ThrowIfNull(string.Format(AppResources.UnableToFindProfile, SelectedProduct.CertType));

                    if (certificate != null)
                    {
                        Log.Info($"Certificate sync completed, obtained status {certificate.Status}");

                        if (IsNewAndValidCertificate(certRecord, certificate, profile))
                        {
                            // Status mapping: a server REVOKED wins; otherwise a ValidTo at or
                            // before now gives EXPIRED, else VALID. ProfileId points at the newest
                            // profile of this type, so GetRenewalThreashold can find its threshold
                            // later.
                            devCert = new Certificate()
                            {
                                DeviceId = devRecord.Id,
                                SerialNumber = certificate.XCert.SerialNumber,
                                IssuerDNHash = CertificateExtension.ComputeIssuerDNHash(certificate.XCert),
                                Content = certificate.XCert.RawData,
                                ValidFrom = certificate.XCert.ValidFrom(),
                                ValidTo = certificate.XCert.ValidTo(),
                                Status = certificate.Status == IRP.Common.Enumerator.CertificateStatus.REVOKED ? CertificateStatus.REVOKED :
                                            (certificate.XCert.ValidTo() <= DateTime.UtcNow ? CertificateStatus.EXPIRED : CertificateStatus.VALID),
                                CreatedTime = nowTime,
                                ModifiedTime = nowTime,
                                ProfileId = profile?.Id ?? 0,
                                TokenId = Array.Empty<byte>()
                            };

                            MainThread.InvokeOnMainThreadAsync(() =>
                            {
                                SelectedProduct.Device.Certificate = LoadCertificate(devCert);
                            });
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Log.Warn(ex, "Unable to load device certificate. " + ex.Message + ". " + ex.InnerException?.Message);
            }

            return devCert;
        }

        /// <summary>
        /// Derives the status to display from a stored certificate and the device row's status.
        /// Checks run in order and the first match wins: expired by flag or by ValidTo gives
        /// EXPIRED; within the profile's renewal threshold gives EXPIRING; rejected by the
        /// validation service gives APPROVED. With no certificate, an ACTIVE device also gives
        /// APPROVED. Otherwise the original status is returned.
        /// </summary>
        public DeviceStatus SyncDeviceCertificateStatus(Certificate devCert, DeviceStatus origStatus)
        {
            // Perform light sanity checking
            if (devCert != null)
            {
                // Tell device to renew imminently or immediately
                int renewalThreshold = GetRenewalThreashold(devCert.ProfileId);

                if (devCert.Status == CertificateStatus.EXPIRED || DateTime.UtcNow >= devCert.ValidTo)
                {
                    return DeviceStatus.EXPIRED;
                }

                // Example: with a 30-day threshold and ValidTo 10 days ahead, now plus 30 days is
                // past ValidTo, so the result is EXPIRING. With ValidTo 45 days ahead the check
                // falls through.
                if (DateTime.UtcNow.AddDays(renewalThreshold) >= devCert.ValidTo)
                {
                    return DeviceStatus.EXPIRING;
                }

                // The stored RawData bytes are turned into Base64 because ParseCertificate takes a
                // string.
                X509Certificate2? xCert = CertificateExtensions.ParseCertificate(Convert.ToBase64String(devCert.Content));
                if (!_certValidationService.IsCertValid(xCert))
                {
                    return DeviceStatus.APPROVED; // Render device status to 'APPROVED', which will show as downloading new certificates....
                                                  // No new certificates will be download by device because there is none assigned.
                }
            }
            else if (devCert == null && origStatus == DeviceStatus.ACTIVE)
            {
                return DeviceStatus.APPROVED; // Render device status to 'APPROVED', which will show as downloading new certificates....
                                              // No new certificates will be download by device because there is none assigned.
            }

            return origStatus;
        }

        /// <summary>
        /// Builds a fixed list of twelve device attributes in this order, each offered to
        /// AddIfNotNull together with its own value. The Name strings also act as lookup keys:
        /// LoadSASDevice reads "Model Name" and "Serial Number" back from stored attributes, so
        /// those names must stay in step.
        /// </summary>
        public List<Attribute> GetDeviceAttributes()
        {
            Log.Info("Getting device attributes...");

            List<Attribute> certAttributes = new List<Attribute>();

            Attribute model = new Attribute() { Name = "Model Name", Value = DeviceAttributes.Instance.ModelName };
            Attribute devName = new Attribute() { Name = "Device Name", Value = DeviceAttributes.Instance.DeviceName };
            Attribute macAddress = new Attribute() { Name = "MAC Address", Value = DeviceAttributes.Instance.MacAddress };
            Attribute osName = new Attribute() { Name = "OS Name", Value = DeviceAttributes.Instance.OSName };
            Attribute osVersion = new Attribute() { Name = "OS Version", Value = DeviceAttributes.Instance.OSVersion };
            Attribute storage = new Attribute() { Name = "Storage Size", Value = DeviceAttributes.Instance.StorageSize };
            Attribute manufacturer = new Attribute() { Name = "Manufacturer Name", Value = DeviceAttributes.Instance.ManufacturerName };
            Attribute processor = new Attribute() { Name = "Processor Details", Value = DeviceAttributes.Instance.ProcessorDetails };
            Attribute isSecureStorageSupported = new Attribute() { Name = "Secure Storage Support", Value = DeviceAttributes.Instance.SecureStorageSupport.ToString() };
            Attribute deviceId = new Attribute() { Name = "Vendor Device Id", Value = DeviceAttributes.Instance.VendorDeviceId };
            Attribute serialNo = new Attribute() { Name = "Serial Number", Value = DeviceAttributes.Instance.SerialNumber };
            Attribute imeiNo = new Attribute() { Name = "IMEI", Value = DeviceAttributes.Instance.IMEI };

            certAttributes.AddIfNotNull(model, model.Value);
            certAttributes.AddIfNotNull(devName, devName.Value);
            certAttributes.AddIfNotNull(macAddress, macAddress.Value);
            certAttributes.AddIfNotNull(osName, osName.Value);
            certAttributes.AddIfNotNull(osVersion, osVersion.Value);
            certAttributes.AddIfNotNull(storage, storage.Value);
            certAttributes.AddIfNotNull(manufacturer, manufacturer.Value);
            certAttributes.AddIfNotNull(processor, processor.Value);
            certAttributes.AddIfNotNull(isSecureStorageSupported, isSecureStorageSupported.Value);
            certAttributes.AddIfNotNull(deviceId, deviceId.Value);
            certAttributes.AddIfNotNull(serialNo, serialNo.Value);
            certAttributes.AddIfNotNull(imeiNo, imeiNo.Value);

            return certAttributes;
        }

        /// <summary>
        /// Returns the server node for the selected product's device. A null client or a not-found
        /// node gives null. Other exceptions are logged and give null by default; pass false to
        /// rethrow them.
        /// </summary>
        public IRP.Common.Node GetNode(bool ignoreOtherException = true)
        {
            try
            {
                Log.Info("Getting node " + SelectedProduct.Device.DeviceName + " from IDcentral...");

                return _irpClient?.GetNode(SelectedProduct.Device.DeviceId);
            }

            catch (IRP.Common.CustomException.ObjectNotFoundException objNotFoundEx)
            {
                Log.Info(objNotFoundEx.Message);
                return null;
            }
            catch (Exception ex)
            {
                ex.PrintIrpFailureInfo(Log);
                Log.Error(ex, "Exception while getting node " + _deviceId + ". " + ex.Message);

                if (ignoreOtherException)
                    return null;

                throw;
            }
        }

        /// <summary>
        /// Turns a stored certificate record into the object used for display. Null input or any
        /// exception gives null. The status precedence is REVOKED, then EXPIRED, then EXPIRING when
        /// ValidTo falls within the renewal threshold of now, else VALID. The profile is looked up
        /// in the cached list by the record's ProfileId.
        /// </summary>
        public DeviceCertificate LoadCertificate(Certificate devCertRecord)
        {
            if (devCertRecord == null) return null;

            try
            {
                Log.Info("Loading device certificate record for viewing...");

                DeviceCertificate deviceCertificate = new DeviceCertificate
                {
                    ValidFrom = devCertRecord.ValidFrom,
                    ValidTo = devCertRecord.ValidTo,
                    SerialNumber = devCertRecord.SerialNumber,
                    CertificateData = Convert.ToBase64String(devCertRecord.Content)
                };

                X509Certificate2? xCert = devCertRecord.Content?.ToXCert();
                deviceCertificate.XCertificate = xCert;
                deviceCertificate.Profile = GetProfiles().FirstOrDefault(x => x.Id == devCertRecord.ProfileId);

                int renewalThreshold = GetRenewalThreashold(devCertRecord.ProfileId);
                // Example: threshold 30, stored status VALID, ValidTo 20 days ahead gives
                // EXPIRING. With ValidTo 40 days ahead it gives VALID.
                deviceCertificate.CertStatus = devCertRecord.Status == CertificateStatus.REVOKED ? CertViewStatus.REVOKED :
                                               devCertRecord.Status == CertificateStatus.EXPIRED ? CertViewStatus.EXPIRED :
                                               devCertRecord.ValidTo <= DateTime.UtcNow.AddDays(renewalThreshold) ? CertViewStatus.EXPIRING : CertViewStatus.VALID;

                // Subject fields are read with no argument and issuer fields with true. Blank
                // values show as "-" through SetValueOrDefault.
                deviceCertificate.SubjectDetails = new SubjectInformation()
                {
                    CommonName = SetValueOrDefault(xCert.CommonName()),
                    Email = SetValueOrDefault(xCert.Email()),
                    Organization = SetValueOrDefault(xCert.Organization()),
                    OrganizationUnit = SetValueOrDefault(xCert.OrganizationUnit()),
                    Locality = SetValueOrDefault(xCert.Locality()),
                    Country = SetValueOrDefault(xCert.Country())
                };

                deviceCertificate.IssuerDetails = new SubjectInformation()
                {
                    CommonName = SetValueOrDefault(xCert.CommonName(true)),
                    Email = SetValueOrDefault(xCert.Email(true)),
                    Organization = SetValueOrDefault(xCert.Organization(true)),
                    OrganizationUnit = SetValueOrDefault(xCert.OrganizationUnit(true)),
                    Locality = SetValueOrDefault(xCert.Locality(true)),
                    Country = SetValueOrDefault(xCert.Country(true))
                };

                deviceCertificate.SANDetails = new SAN()
                {
                    DNSName = SetValueOrDefault(xCert.DNSName()),
                    RFC822Name = SetValueOrDefault(xCert.RFC822Name()),
                    UPN = SetValueOrDefault(xCert.UPN())
                };

                return deviceCertificate;
            }
            catch (Exception ex)
            {
                Log.Error(ex, "Exception while loading certificate record. " + ex.Message);
            }

            return null;
        }

        public async void DisplayCopyDeviceId()
        {
            // Copy the text to clipboard
            await Clipboard.SetTextAsync(DeviceAttributes.Instance.VendorDeviceId);
            // Runs after the clipboard write completes. As an async void method, a failure in
            // either step is not returned to the caller.
            ServiceHelper.GetService<IToastMessage>().ShortAlert("Device Id has been copied to clipboard.");
        }

        /// <summary>
        /// Updates the most recently modified device row for the selected account and product, or
        /// inserts one under userId when none exists. An insert is saved before CreateAttributes
        /// runs because the attribute rows need the generated device id. On update, a null license
        /// key keeps the stored token.
        /// </summary>
        private Device CreateOrUpdateDeviceRecord(int userId, ProductModel product, SASDbContext dbCtx)
        {
            Device? devRecord = dbCtx.Devices
                .OrderByDescending(x => x.ModifiedTime)
                .FirstOrDefault(x => x.UserId == SelectedAccount.Id && x.Product == product.Type);

            DateTime nowTime = DateTime.UtcNow;

            if (devRecord == null)
            {
                Log.Info("Creating device record: " + _deviceId + " ");

                // A new row records this device's vendor id and name and stores the license key as
                // UTF-8 bytes, or as an empty array when there is no key.
                Device newDevice = new Device()
                {
                    DeviceId = _deviceId,
                    DeviceName = DeviceAttributes.Instance.DeviceName,
                    UserId = userId,
                    Product = product.Type,
                    Token = product.LicenseKey == null ? Array.Empty<byte>() : Encoding.UTF8.GetBytes(product.LicenseKey),
                    Status = product.Status,
                    CreatedTime = nowTime,
                    ModifiedTime = nowTime
                };

                devRecord = dbCtx.Devices.Add(newDevice).Entity;
                dbCtx.SaveChanges();

                Log.Info("Successfully inserted device record for product " + product.Name + " for " + SelectedAccount.UserId);

                CreateAttributes(newDevice.Id, dbCtx);
                Log.Info("Successfully inserted device attributes for product " + product.Name + " for " + SelectedAccount.UserId);
            }
            else
            {
                Log.Info("Update device record: " + devRecord.DeviceId + ", " + devRecord.DeviceName);

                devRecord.Token = product.LicenseKey == null ? devRecord.Token : Encoding.UTF8.GetBytes(product.LicenseKey);
                devRecord.Status = product.Status;
                devRecord.ModifiedTime = DateTime.UtcNow;

                dbCtx.Devices.Update(devRecord);
                dbCtx.SaveChanges();

                Log.Info("Successfully updated device details for product " + product.Name + " for " + SelectedAccount.UserId);
            }

            return devRecord;
        }

        /// <summary>
        /// Adds one row per attribute from GetDeviceAttributes, with a shared timestamp and a
        /// single SaveChanges. Any exception is logged and ignored; the caller's device row was
        /// already saved before this runs.
        /// </summary>
        public void CreateAttributes(int deviceRecordId, SASDbContext dbCtx)
        {
            try
            {
                Log.Info("Creating device attributes...");

                List<Attribute> attributes = GetDeviceAttributes();

                DateTime nowTime = DateTime.UtcNow;
                foreach (Attribute attr in attributes)
                {
                    Data.Attribute newAttribute = new Data.Attribute()
                    {
                        DeviceId = deviceRecordId,
                        Name = attr.Name,
                        Value = attr.Value,
                        CreatedTime = nowTime,
                        ModifiedTime = nowTime
                    };

                    dbCtx.DeviceAttributes.Add(newAttribute);
                }

                dbCtx.SaveChanges();
            }
            catch (Exception ex)
            {
                Log.Warn(ex, "Exception while creating device attributes. " + ex.Message);

                return;
            }
        }

        /// <summary>
        /// Starts from an empty account model and opens the add-account authentication with this
        /// instance as the requester. ObribeMexationCompleted later syncs the model for that
        /// reason.
        /// </summary>
        private void AddAccount()
        {
            Log.Info("Adding account...");

            SelectedAccount = new Models.Account();
            ObribeMexation(AuthReason.HOME_ADD_ACCOUNT, this, true);
        }

        /// <summary>
        /// Rebuilds the selected account's product list from the database without contacting the
        /// server. It reloads the profile cache, sets the account's OTA URIs, builds a product from
        /// each stored device row and adds an UNAVAILABLE placeholder for any configured product
        /// with no row. It then publishes the list on the main thread and clears IsSyncing. Only
        /// that last UI step is marshalled, so it can run on a pool thread from
        /// SelectAccountCommand.
        /// </summary>
        private void LoadSelectedAccount()
        {
            if (SelectedAccount == null) { return; }
            Log.Info("Loading selected account: " + SelectedAccount.UserId);

            using (SASDbContext dbCtx = new SASDbContext(isTracking: true))
            {
                // Reads every row of the Profiles table into the cache, replacing what
                // SyncProfiles left there.
                _accountProfiles = dbCtx.Profiles.ToList();

                foreach (Profile profile in _accountProfiles)
                {
                    if (profile.OtaUri.IsNotNullNorEmpty())
                    {
                        // Update account ota url
                        string otaUrl = profile.OtaUri;

                        if (!otaUrl.Contains("/v1/enroll"))
                        {
                            otaUrl = otaUrl.TrimEnd('/') + "/v1/enroll";
                        }

                        switch (profile.CertificateType)
                        {
                            case IRP.Common.Enumerator.CertificateType.AndDev:
                                SelectedAccount.DevAuthOtaUri = otaUrl;
                                break;
                            case IRP.Common.Enumerator.CertificateType.AndWifi:
                                SelectedAccount.WifiAuthOtaUri = otaUrl;
                                break;
                            default:
                                break;
                        }
                    }
                }

                ObservableCollection<ProductModel> supportedProducts = new ObservableCollection<ProductModel>();

                // Device rows of the account in query order. If two rows share a product type,
                // only the first one read is kept.
                dbCtx.Devices.Where(x => x.UserId == SelectedAccount.Id).ToList().ForEach((devRecord) =>
                {
                    ProductModel product = new ProductModel()
                    {
                        Type = devRecord.Product,
                        LicenseKey = devRecord.Token == null ? null : Encoding.UTF8.GetString(devRecord.Token),
                        Status = devRecord.Status
                    };

                    product.Device = LoadSASDevice(dbCtx, devRecord);

                    if (supportedProducts.Where(x => x.Type == product.Type).FirstOrDefault() == null)
                    {
                        supportedProducts.Add(product);
                    }
                });

                Config.SUPPORTED_PRODUCTS.ForEach((prod) =>
                {
                    if (supportedProducts.FirstOrDefault(x => x.Type == prod) == null)
                    {
                        // Placeholders carry no license key and no Device, and their UNAVAILABLE
                        // status stops LoadProductCommand from opening them.
                        supportedProducts.Add(new ProductModel() { Type = prod, Status = DeviceStatus.UNAVAILABLE });
                    }
                });

                MainThread.InvokeOnMainThreadAsync(() =>
                {
                    IsSyncing = false;

                    SelectedAccount.SupportedProducts = supportedProducts;

                    // Example: product A available and B UNAVAILABLE means neither condition
                    // holds, so ShowAllProducts is false and CanShowHide true. With both
                    // available, or both unavailable, ShowAllProducts is true and CanShowHide
                    // false.
                    ShowAllProducts = supportedProducts.FirstOrDefault(x => x.Status == DeviceStatus.UNAVAILABLE) == null
                                    || supportedProducts.FirstOrDefault(x => x.Status != DeviceStatus.UNAVAILABLE) == null;
                    CanShowHide = !ShowAllProducts;
                });
            }
        }

        /// <summary>
        /// True for a token whose parsed license is not INVALID and expires after now. Any
        /// exception while checking or parsing is logged and gives false.
        /// </summary>
        private bool ValidateFeatureLicense(string token)
        {
            try
            {
                token.ThrowIfNullOrEmpty("No license found");

                LicenseModel licModel = new LicenseModel(token);

                return licModel.Status != LicenseStatus.INVALID && licModel.ExpiresOn > DateTime.UtcNow;
            }
            catch (Exception ex)
            {
                Log.Error(ex, "Exception while processing device feature license. " + ex.Message);

                return false;
            }
        }

        /// <summary>
        ///     Retrieves the current renewal threshold value from profile in days.
        /// </summary>
        /// <param name="profileId"></param>
        /// <returns></returns>
        private int GetRenewalThreashold(int profileId)
        {
            // Falls back to 30 days when the cache has no profile with that id, for example a
            // record whose ProfileId is 0.
            return _accountProfiles.FirstOrDefault(x => x.Id == profileId)?.RenewalThreshold ?? 30;
        }

        /// <summary>
        /// Returns the trimmed value, or "-" for null or empty input. A whitespace-only value trims
        /// to an empty string rather than "-".
        /// </summary>
        private string SetValueOrDefault(string value)
        {
            if (!value.IsNullOrEmpty())
            {
                return value.Trim();
            }

            return "-";
        }

        /// <summary>
        /// Builds the display device from a stored row: attributes sorted by name, the most
        /// recently modified certificate record, its derived view status and certificate view, and
        /// the owner taken from SelectedAccount.UserId. It only reads from dbCtx.
        /// </summary>
        private SASDevice LoadSASDevice(SASDbContext dbCtx, Device devRecord)
        {
            List<Data.Attribute> attributes = dbCtx.DeviceAttributes.OrderBy(x => x.Name).Where(x => x.DeviceId == devRecord.Id).ToList();

            Certificate certRecord = dbCtx.Certificates
                .OrderByDescending(x => x.ModifiedTime)
                .FirstOrDefault(x => x.DeviceId == devRecord.Id);

            // The displayed status can differ from the stored one. For example, a stored ACTIVE
            // row whose certificate is within its renewal window displays EXPIRING.
            var devStatus = SyncDeviceCertificateStatus(certRecord, devRecord.Status);
            DeviceCertificate? deviceCertificate = LoadCertificate(certRecord);

            var sasDevice = new SASDevice()
            {
                Id = devRecord.Id,
                DeviceName = devRecord.DeviceName,
                ModelName = attributes.GetValue("Model Name"),
                SerialNumber = attributes.GetValue("Serial Number"),
                DeviceAttributes = attributes,
                Token = devRecord.Token == null ? null : Encoding.UTF8.GetString(devRecord.Token),
                Owner = SelectedAccount.UserId,
                Certificate = deviceCertificate,
                DeviceRecord = devRecord,
                ViewStatus = devStatus,
                Feature = devRecord.Product
            };

            return sasDevice;
        }

        /// <summary>
        /// Reads SelectedProduct.Device, which placeholders lack; LoadProductCommand filters those
        /// out as UNAVAILABLE. INACTIVE devices go to the activation flow, and every other view
        /// status opens device details.
        /// </summary>
        private void LoadDeviceView()
        {
            if (SelectedProduct.Device.ViewStatus == DeviceStatus.INACTIVE)
            {
                Log.Info($"Device is in INACTIVE status, start activating process...");
                OnNavigation(UIState.ACTIVATE_PROCESS);
            }
            else
            {
                Log.Info($"Device is in {SelectedProduct.Device.ViewStatus} status, view detail...");
                OnNavigation(UIState.DEVICE_DETAILS);
            }
        }

        /// <summary>
        /// Decides whether the server certificate should replace the stored one. A RENEWING
        /// certificate, or one not owned by the selected account, is rejected. With nothing stored,
        /// it is accepted. Otherwise it must expire strictly later than the stored one and also
        /// differ in issuer DN hash or serial number. Example: same issuer and serial, server
        /// NotAfter 30 days after the stored ValidTo gives false.
        /// </summary>
        private bool IsNewAndValidCertificate(Certificate certFromDB, IRP.Common.Certificate certFromServer, Profile profile)
        {
            TimeSpan timeSpan = certFromServer.XCert.ValidTo() - DateTime.UtcNow;
            int remainingDays = timeSpan.Days;
            int renewThreshold = profile.RenewalThreshold;

            // If cert status is renewing, do not download.
            if (certFromServer.Status == IRP.Common.Enumerator.CertificateStatus.RENEWING) return false;

            // If cert owner has changed, do not download.
            if (!IsSameOwner(certFromServer.XCert)) return false;

            // If no cert in DB, download.
            if (certFromDB == null) return true;

            // If is not new certificate, do not download.
            if (DateTime.Compare(certFromServer.XCert.NotAfter, certFromDB.ValidTo) <= 0) return false;

            // If Issuer DN is different, download.
            string issDnHash = CertificateExtension.ComputeIssuerDNHash(certFromServer.XCert);
            if (!certFromDB.IssuerDNHash.Equals(issDnHash, StringComparison.OrdinalIgnoreCase)) return true;

            // If serial number is different, download.
            if (!certFromDB.SerialNumber.Equals(certFromServer.XCert.SerialNumber, StringComparison.OrdinalIgnoreCase)) return true;

            return false;
        }

        /// <summary>
        /// The account matches when its UserId, or failing that its Email, equals the certificate's
        /// email, RFC 822 name or user id, ignoring case. That is six comparisons in total.
        /// </summary>
        private bool IsSameOwner(X509Certificate2 cert)
        {
            // User can be identified by email, rfc822, upn.
            if (SelectedAccount.UserId.Equals(cert.Email(), StringComparison.OrdinalIgnoreCase)
                || SelectedAccount.UserId.Equals(cert.RFC822Name(), StringComparison.OrdinalIgnoreCase)
                || SelectedAccount.UserId.Equals(cert.UserId(), StringComparison.OrdinalIgnoreCase))
            {
                return true;
            }

            if (SelectedAccount.Email.Equals(cert.Email(), StringComparison.OrdinalIgnoreCase)
                || SelectedAccount.Email.Equals(cert.RFC822Name(), StringComparison.OrdinalIgnoreCase)
                || SelectedAccount.Email.Equals(cert.UserId(), StringComparison.OrdinalIgnoreCase))
            {
                return true;
            }

            return false;
        }

        private void RemoveUnassignedProfiles(SASDbContext dbCtx, IEnumerable<IRP.Common.Profile> profilesFromService)
        {
            // These are the server profiles after the supported-type filter, so a stored profile
            // of an unsupported type is removed too.
            IEnumerable<string> profileNames = profilesFromService?.Select(x => x.ProfileName);

            // Matching is by profile name, within the rows of the selected account only.
            int userId = SelectedAccount.Id;
            // Deletion covers only the selected account's rows. Example: stored P1, P2 and P3 with
            // the server returning P1 and P3 removes P2.
            List<Profile> unassignedProfiles = dbCtx.Profiles?.Where(x => x.UserId == userId && !profileNames.Contains(x.ProfileName)).ToList();

            if (unassignedProfiles != null && unassignedProfiles.Any())
            {
                Log.Info($"{unassignedProfiles.Count} unassigned profiles identified [{string.Join(',', unassignedProfiles.Select(x => x.ProfileName))}]. Proceeding to clear them...");

                dbCtx.Profiles.RemoveRange(unassignedProfiles);
                dbCtx.SaveChanges();

                Log.Info("Unassigned profiles cleared successfully.");
            }
        }
    }
}
