/*
 * Guides a device through registration with the IRP server, waiting for approval and certificate
 * activation, and shows progress through the bound ProcessState, Step, ProcessError and IsSyncing
 * properties. The commands and OnLoad start the work on background tasks. When the IRP connection
 * check fails, they hand control to the parent view model's ObribeMexation, and the work resumes
 * in ObribeMexationCompleted or stops in ObribeMexationCancelled. RegisterDevice registers or
 * updates the node, writes the server's answer to the local device row, and then waits, pulls an
 * already provisioned certificate, or calls StartCertificateRequest. StartCertificateRequest
 * builds a CSR, gets the issued certificate, joins it with the generated private key and parks it
 * in _certRecordToBeSaved. OnCertificateInstallDone later saves that record and marks the device
 * ACTIVE, so the field must be set before that method runs.
 */
using ZXing;
using IRP.Clients;
using IRP.Common;
using NLog;
using SBPKCS10;
using SBX509;
using Secure.Auth.Suite.Common.Extensions;
using Secure.Auth.Suite.Common.Models.Data;
using Secure.Auth.Suite.Mobile.Extensions;
using Secure.Auth.Suite.Mobile.Infrastructure;
using Secure.Auth.Suite.Mobile.Managers;
using Secure.Auth.Suite.Mobile.Models;
using Secure.Auth.Suite.Mobile.Resx;
using Secure.Auth.Suite.Mobile.Services;
using Secure.Auth.Suite.Mobile.Utils;
using System.Security.Cryptography.X509Certificates;
using System.Text.RegularExpressions;
using IRP.Common.Enumerator;
using Account = Secure.Auth.Suite.Mobile.Models.Account;
using Device = Secure.Auth.Suite.Common.Models.Data.Device;
using Certificate = Secure.Auth.Suite.Common.Models.Data.Certificate;
using Secure.Auth.Suite.Common.Data;
using Profile = Secure.Auth.Suite.Common.Models.Data.Profile;
using CertificateStatus = Secure.Auth.Suite.Common.Models.Data.CertificateStatus;

namespace Secure.Auth.Suite.Mobile.ViewModel
{
    /// <summary>
    /// Implements ISharedService so the parent view model can call ObribeMexationCompleted or
    /// ObribeMexationCancelled once the authentication screen it opened is finished.
    /// </summary>
    public class ActivateProcessViewModel : BaseViewModel, ISharedService
    {
        /// <summary>
        /// Set once in the constructor; supplies the IRP client, node lookups, profiles, the
        /// account used for registration and certificates, and page navigation.
        /// </summary>
        private SecureAuthViewModel _parentVM;
        private bool _isSyncing;
        private string _processError;
        /// <summary>
        /// ProcessState and Step move together through UpdateProcessStage: step 0 with
        /// UNREGISTERED, 1 with REGISTERING or AWAITING, 2 with ACTIVATING, 3 with ACTIVATED; error
        /// states keep whatever step was current.
        /// </summary>
        private ProcessState _processState;
        private int _step;

        /// <summary>
        /// Written by StartCertificateRequest or by the provisioned branch of RegisterDevice, and
        /// read later by OnCertificateInstallDone, which can run on a different thread after the
        /// platform install callback.
        /// </summary>
        private Certificate _certRecordToBeSaved;
        private readonly NLog.ILogger Log = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Resolved when the view model is constructed; used only to hand non-WiFi certificates to
        /// the platform for installation.
        /// </summary>
        private ICertExport _certExportService = ServiceHelper.GetService<ICertExport>();
        /// <summary>
        /// Created on the first certificate request and then reused; it holds the key pair behind
        /// the CSR so ReassociateCertificate can attach the private key to the issued certificate.
        /// </summary>
        private MemoryCertStorage? _requestCertStorage;

        /// <summary>
        /// Reads the device of the selected product, so it returns null until OnLoad has set
        /// SelectedProduct.
        /// </summary>
        private SASDevice CurrentDevice
        {
            get => SelectedProduct?.Device!;
            set 
            {
                if(SelectedProduct == null)
                {
                    CurrentDevice = value;
                }
            }
        }

        private Account? _selectedAccount;
        /// <summary>
        /// Set by OnLoad; the registration and certificate code reads the account from
        /// _parentVM.SelectedAccount instead.
        /// </summary>
        public Account? SelectedAccount
        {
            get { return _selectedAccount; }
            set { _selectedAccount = value; OnPropertyChanged(nameof(SelectedAccount)); }
        }

        private ProductModel? _selectedProduct;
        public ProductModel? SelectedProduct
        {
            get { return _selectedProduct; }
            set { _selectedProduct = value; OnPropertyChanged(nameof(SelectedProduct)); }
        }
        
        private bool _isAuthenticationOn;
        /// <summary>
        /// True while the authentication screen requested by a command is showing; it blocks a
        /// second request and is the condition ResetFlags checks.
        /// </summary>
        public bool IsAuthenticationOn
        {
            get { return _isAuthenticationOn; }
            set { _isAuthenticationOn = value; OnPropertyChanged(nameof(IsAuthenticationOn)); }
        }

        /// <summary>
        /// Busy indicator; StartActivationProcess sets it and every exit path of the activation and
        /// verify methods clears it again on the main thread.
        /// </summary>
        public bool IsSyncing
        {
            get { return _isSyncing; }
            set
            {
                _isSyncing = value;
                OnPropertyChanged(nameof(IsSyncing));
            }
        }

        public ProcessState ProcessState
        {
            get { return _processState; }
            set { _processState = value; OnPropertyChanged(nameof(ProcessState)); }
        }

        public int Step
        {
            get { return _step; }
            set { _step = value; OnPropertyChanged(nameof(Step)); }
        }

        public string ProcessError
        {
            get { return _processError; }
            set {  _processError = value; OnPropertyChanged(nameof(ProcessError)); }
        }

        /// <summary>
        /// Each read returns a new RelayCommand; the work runs on Task.Run so the network and
        /// database calls stay off the UI thread.
        /// </summary>
        public RelayCommand StartRegisterCommand
        {
            get
            {
                return new RelayCommand(() =>
                {
                    Log.Info("Start registering deivce..");
                    Task.Run(() =>
                    {
                        // Without a working connection the user is sent to authenticate first;
                        // ObribeMexationCompleted resumes registration afterwards.
                        if (_parentVM.VerifyIrpConnection())
                        {
                            //it is possible at this position that device has been registered
                            //so this step will try to sync date between bot device and server
                            //note device may return a conflict error to indicate device has been registerd.
                            UpdateProcessStage(ProcessState.REGISTERING, 0);
                            RegisterDevice();
                        }
                        else
                        {
                            // Only one authentication request is raised at a time; further taps
                            // while the screen is up do nothing.
                            if (!IsAuthenticationOn)
                            {
                                //turn on authentication screen flag
                                MainThread.InvokeOnMainThreadAsync(() => IsAuthenticationOn = true);
                                // ObribeMexation is called right away, without waiting for the
                                // queued flag update on the main thread.
                                _parentVM.ObribeMexation(AuthReason.REGISTER_DEVICE, this);
                            }
                        }
                    });
                });
            }
        }

        /// <summary>
        /// Leaves the page without touching the device record or the process state.
        /// </summary>
        public RelayCommand SkipRegisterCommand
        {
            get
            {
                return new RelayCommand(async () =>
                {
                    Log.Info("User cancelled register process.");
                    await Application.Current.MainPage!.Navigation.PopAsync();
                });
            }
        }

        /// <summary>
        /// Uses the same connection gate as StartRegisterCommand but passes DEVICE_ACTION; after
        /// authentication ObribeMexationCompleted chooses activation because the state is then at
        /// or past AWAITING.
        /// </summary>
        public RelayCommand VerifyApprovalCommand
        {
            get
            {
                return new RelayCommand(() =>
                {
                    Log.Info("Start verifing process...");
                    Task.Run(() =>
                    {
                        // Without a working connection, the work resumes from
                        // ObribeMexationCompleted after the user authenticates.
                        if (_parentVM.VerifyIrpConnection())
                        {
                            //query server for device status
                            StartActivationProcess();
                        }
                        else
                        {
                            // Same single-request guard as in StartRegisterCommand.
                            if (!IsAuthenticationOn)
                            {
                                //turn on authentication screen flag 
                                MainThread.InvokeOnMainThreadAsync(() => IsAuthenticationOn = true);
                                _parentVM.ObribeMexation(AuthReason.DEVICE_ACTION, this);
                            }
                        }
                    });
                });
            }
        }

        public RelayCommand BackToAccountHomeCommand
        {
            get
            {
                return new RelayCommand(() =>
                {
                    // Returns to the device details screen without changing any state here.
                    _parentVM.OnNavigation(UIState.DEVICE_DETAILS);
                });
            }
        }

        public ActivateProcessViewModel(SecureAuthViewModel parentVM) : base(parentVM)
        {
            this._parentVM = parentVM;
        }

        /// <summary>
        /// Maps the device's view status to a stage without starting any work; statuses not listed,
        /// such as ACTIVE, leave the current stage unchanged.
        /// </summary>
        public void SetProcessStage(SASDevice currDevice)
        {
            switch (currDevice.ViewStatus)
            {
                case DeviceStatus.INACTIVE:
                    UpdateProcessStage(ProcessState.UNREGISTERED, 0);
                    break;
                case DeviceStatus.PENDING:
                case DeviceStatus.REJECTED:
                    UpdateProcessStage(ProcessState.REGISTERING, 1);
                    break;
                case DeviceStatus.APPROVED:
                case DeviceStatus.EXPIRED:
                case DeviceStatus.EXPIRING:
                    UpdateProcessStage(ProcessState.ACTIVATING, 2);
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Same status-to-stage mapping as SetProcessStage, but PENDING/REJECTED retry registration
        /// and APPROVED/EXPIRED/EXPIRING start activation at once; an INACTIVE device waits for
        /// StartRegisterCommand.
        /// </summary>
        public void OnLoad(ProductModel selectedProduct, Account account)
        {
            this.SelectedAccount = account;
            //switch to selected product
            this.SelectedProduct = selectedProduct;
            // CurrentDevice reads through SelectedProduct, so the product must be assigned on the
            // line above before this switch.
            switch (CurrentDevice.ViewStatus)
            {
                case DeviceStatus.INACTIVE:
                    UpdateProcessStage(ProcessState.UNREGISTERED, 0);
                    break;
                case DeviceStatus.PENDING:
                case DeviceStatus.REJECTED:
                    UpdateProcessStage(ProcessState.REGISTERING, 1);
                    //automatically start register process
                    Task.Run(() =>
                    {
                        // Runs on a background task without the connection check; a failure ends
                        // in REGISTER_ERROR through RegisterDevice's own catch.
                        RegisterDevice();
                    });
                    break;
                case DeviceStatus.APPROVED:
                case DeviceStatus.EXPIRED:
                case DeviceStatus.EXPIRING:
                    //automatically start activation process
                    UpdateProcessStage(ProcessState.ACTIVATING, 2);
                    Task.Run(() =>
                    {
                        // Runs on a background task; StartActivationProcess sets IsSyncing and
                        // picks the platform-specific path.
                        StartActivationProcess();
                    });
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Rolls an in-progress stage back one level when the authentication screen was up, for
        /// example REGISTERING step 1 becomes UNREGISTERED step 0 and ACTIVATING step 2 becomes
        /// AWAITING step 1; does nothing when IsAuthenticationOn is false.
        /// </summary>
        public void ResetFlags()
        {
            if (IsAuthenticationOn)
            {
                IsSyncing = false;
                // States other than REGISTERING and ACTIVATING, such as the error states, pass
                // through unchanged; Step is mapped separately below in the same way.
                ProcessState = ProcessState == ProcessState.REGISTERING ?
                               ProcessState.UNREGISTERED :
                               (ProcessState == ProcessState.ACTIVATING ?
                                 ProcessState.AWAITING :
                                 ProcessState);
                Step = Step == 1 ? 0 : (Step == 2 ? 1 : Step);
                IsAuthenticationOn = false;
            }
        }

        //a callback when certificate install success
        public void OnCertificateInstallDone(bool installResult)
        {
            //do database update here due to Local Certificate Storage is not available
            Task.Run(() =>
            {
                // A false installResult throws InstallCertFailure here and lands in the catch,
                // which shows ACTIVATE_ERROR; RegisterDevice and the WiFi branch of
                // StartCertificateRequest always pass true.
                try
                {
                    installResult.ThrowIfFails(AppResources.InstallCertFailure);
                    Log.Info("Certificate installed to key chain. Start updating database records...");
                    using (var dbContext = new SASDbContext(true))
                    {
                        // A missing record stops the method before any database write.
                        _certRecordToBeSaved.ThrowIfNull(AppResources.SaveCertToDBFailure);
                        dbContext.Certificates.Add(_certRecordToBeSaved);
                        // The certificate row is saved in its own SaveChanges before the device
                        // row is looked up and updated, so the two writes do not form one unit.
                        dbContext.SaveChanges();

                        // Re-reads the device row by the primary key of the in-memory record so
                        // the update applies to the tracked entity of this context.
                        Device? device = (from d in dbContext.Devices
                                          where d.Id == this.CurrentDevice.DeviceRecord.Id
                                          select d).FirstOrDefault();
                        device.ThrowIfNull(AppResources.UnableToFindDeive);
                        device.Status = DeviceStatus.ACTIVE;
                        device.ModifiedTime = DateTime.UtcNow;
                        dbContext.Devices.Update(device);
                        dbContext.SaveChanges();

                        // Replaces the in-memory record with the updated entity so later reads see
                        // the ACTIVE status and new modified time.
                        CurrentDevice.DeviceRecord = device;
                    }

                    //schedule push notification for expiry date
                    NotificationManager.ScheduleNotification(_certRecordToBeSaved);

                    // Bound properties are changed on the main thread; Step 3 marks the flow as
                    // complete.
                    MainThread.InvokeOnMainThreadAsync(() =>
                    {
                        //update  view status
                        ProcessState = ProcessState.ACTIVATED;
                        Step = 3;
                        //Get new row values and assign to view
                        CurrentDevice.Certificate = _parentVM.LoadCertificate(this._certRecordToBeSaved);
                        //update status to active.
                        CurrentDevice.ViewStatus = _parentVM.SyncDeviceCertificateStatus(this._certRecordToBeSaved, DeviceStatus.ACTIVE);
                    });
                }
                catch (Exception ex)
                {
                    // Reached for any failure, including a false installResult, a missing device
                    // row or a database error.
                    MainThread.InvokeOnMainThreadAsync(() =>
                    {
                        ProcessState = ProcessState.ACTIVATE_ERROR;
                        ProcessError = ex.GetMsg(AppResources.ErrInstallationFailed);
                    });
                    // Drops any expiry notification scheduled for this certificate's id so no
                    // reminder remains after a failed save.
                    NotificationManager.RemoveNotificationForCertificate(_certRecordToBeSaved.Id);
                    Log.Error(ex, "Exception while updating database records after certificate install success. " + ex.Message);
                }
            });
        }

        //methods for activation process 
        private void RegisterDevice()
        {
            // Registers a new node or refreshes an existing one, then stores the server's status
            // on the local device row; callers do not check a result, and every failure ends in
            // REGISTER_ERROR via the catch.
            try
            {
                Log.Info("Registering device...");

                // A null node means the server has no node for this device yet, which selects
                // RegisterNode below.
                Node? node = _parentVM.GetNode();
                bool isNew = node == null;
                var m = node == null ?
                    $"No node exist. Start registering node {CurrentDevice.DeviceId}..." :
                    $"Node already exist. Start updating node {CurrentDevice.DeviceId}...";

                Log.Info(m);

                // Built from the local device id, device name and the parent's selected account,
                // always asking for PENDING status.
                Node n = new Node()
                {
                    Id = CurrentDevice.DeviceId,
                    Name = DeviceAttributes.Instance.DeviceName,
                    Status = NodeStatus.PENDING,
                    Organization = _parentVM.SelectedAccount.Organization,
                    OrganizationUnit = _parentVM.SelectedAccount.OrganizationUnit,
                    StateOrProvince = _parentVM.SelectedAccount.StateOrProvince,
                    CountryCode = _parentVM.SelectedAccount.Country,
                };

                n.Attributes = _parentVM.GetDeviceAttributes();

                // An existing node is only re-sent when its status is APPROVAL_MISSING; for any
                // other existing status nothing is sent and the node is just read again.
                if (isNew)
                {
                    //try to register node
                    _parentVM.GetIrpClient().RegisterNode(n);
                }
                else if (node!.Status == NodeStatus.APPROVAL_MISSING)
                {
                    _parentVM.GetIrpClient().UpdateNode(n);
                }

                // The node is fetched again after the write so the server's status drives what
                // follows; if nothing comes back, the locally built n with PENDING status is used.
                node = _parentVM.GetNode(true);

                n = node == null ? n : node;

                // Placeholder until the device row is saved; StartCertificateRequest uses it as
                // the certificate's device key.
                int drId = -1; //for later certificate processing

                using (var dbContext = new SASDbContext(true))
                {
                    //or use current row value?
                    Device? deviceRecord = (from d in dbContext.Devices
                                            where d.Id == this.CurrentDevice.DeviceRecord.Id
                                            select d).FirstOrDefault();

                    deviceRecord.ThrowIfNull(AppResources.UnableToFindDeive);

                    //update device ID
                    deviceRecord.DeviceId = n.Id;

                    // Only APPROVED is kept as APPROVED; every other node status, PROVISIONED
                    // included, is stored as PENDING.
                    deviceRecord.Status = n.Status == NodeStatus.APPROVED ?
                        DeviceStatus.APPROVED :
                        DeviceStatus.PENDING;

                    deviceRecord.ModifiedTime = DateTime.UtcNow;

                    var otp = System.Text.Encoding.UTF8.GetString(deviceRecord.Token);

                    dbContext.Devices.Update(deviceRecord);
                    // The row is saved before any certificate step so the device keeps its new
                    // status even if certificate handling fails.
                    dbContext.SaveChanges();

                    //get id to be used afterwards//
                    drId = deviceRecord.Id;
                    Log.Info($"Device record changes to {deviceRecord.Status} status.");

                    //update current device record
                    CurrentDevice.DeviceRecord = deviceRecord;

                    //When CA is in inline mode, it may return NodeStatus.PROVISIONED for auto-approval
                    //For now we fetch certificate direclty from server
                    if (n.Status == NodeStatus.PROVISIONED)
                    {
                        Log.Info("Device is provisioned. Try to fetch the certificate from server");
                        var cert = _parentVM.SyncDeviceCertificate(deviceRecord);

                        // A null result falls through to the checks below; PROVISIONED is not
                        // APPROVED, so the device then shows as waiting for approval.
                        if (cert != null)
                        {
                            Log.Info("Device certificate has been synced from server.");

                            //process activation
                            UpdateProcessStage(ProcessState.ACTIVATING, 2);

                            // Must be set before OnCertificateInstallDone, which saves this
                            // record; this path has no platform install step, so true is passed
                            // directly.
                            _certRecordToBeSaved = cert;

                            OnCertificateInstallDone(true);

                            // Skips the approval checks because the certificate has already been
                            // handed to OnCertificateInstallDone.
                            return;
                        }
                    }

                    // Requests the certificate on this same background thread, still inside the
                    // database context's using block.
                    if (n.Status == NodeStatus.APPROVED)
                    {
                        Log.Info("Device is approved. ");

                        //start certificate request
                        UpdateProcessStage(ProcessState.ACTIVATING, 2);

                        CurrentDevice.ViewStatus = DeviceStatus.APPROVED;

                        StartCertificateRequest(drId);
                    }
                    else
                    {
                        // Every status other than APPROVED, and PROVISIONED without a synced
                        // certificate, leaves the device waiting.
                        Log.Info("Waiting for approval...");
                        //n.Status == PENDING / WAIT_FOR_APPROVAL
                        //waiting for approval
                        UpdateProcessStage(ProcessState.AWAITING, 1);

                        MainThread.InvokeOnMainThreadAsync(() =>
                        {
                            Log.Info("Account " + _parentVM.SelectedAccount.UserId + " changes to PENDING status.");
                            CurrentDevice.ViewStatus = DeviceStatus.PENDING;
                        });
                    }
                }
            }
            catch (Exception ex)
            {
                // Passes the current Step so the indicator stays at the stage where registration
                // failed.
                UpdateProcessStage(ProcessState.REGISTER_ERROR, Step, ex.GetMsg(AppResources.ErrRegistrationFailed));
                MainThread.InvokeOnMainThreadAsync(() =>
                {
                    // Resetting the view status to INACTIVE makes OnLoad and SetProcessStage treat
                    // the device as unregistered next time.
                    CurrentDevice.ViewStatus = DeviceStatus.INACTIVE;
                });
                ex.PrintIrpFailureInfo(Log);
                Log.Error(ex, "Exception while registering device "+ CurrentDevice.DeviceId+".");
            }
        }

        /// <summary>
        /// Checks whether the server has approved the node; if so it marks the local row APPROVED
        /// and continues straight into the certificate request, otherwise it returns to device
        /// details without showing an error state.
        /// </summary>
        private void VerifyDevice()
        {
            try
            {
                Log.Info("Verifying node stauts...");
                //check node status
                var n = _parentVM.GetNode(true);
                n.ThrowIfNull(AppResources.UnableToFindDeive); //a non-null value should be fetched. this is for test only

                //try storing updated data and set flag back
                using (var dbContext = new SASDbContext(true))
                {
                    var deviceRecord = (from d in dbContext.Devices
                                        where d.Id == this.CurrentDevice.DeviceRecord.Id
                                        select d).FirstOrDefault();

                    deviceRecord.ThrowIfNull(AppResources.UnableToFindDeive);

                    //if node has APPROVED and device is NOT_REGISTERED
                    if (n.Status == NodeStatus.APPROVED)
                    {
                        Log.Info("Device is approved. Update device record status to APPROVED");
                        deviceRecord.DeviceId = n.Id;
                        deviceRecord.Status = DeviceStatus.APPROVED;
                        deviceRecord.ModifiedTime = DateTime.UtcNow;
                        dbContext.Devices.Update(deviceRecord);
                        // The row is saved as APPROVED before the certificate request, so a failed
                        // request still leaves the approval recorded.
                        dbContext.SaveChanges();

                        Log.Info("Start activating device...");

                        //start activating process again...
                        UpdateProcessStage(ProcessState.ACTIVATING, 2);

                        //update
                        CurrentDevice.DeviceRecord = deviceRecord;
                        CurrentDevice.ViewStatus = DeviceStatus.APPROVED;

                        //generate certificate request
                        StartCertificateRequest(deviceRecord.Id);
                    }
                    else
                    {
                        Log.Info("Device is not in approved statue.");

                        //if device is not approved and device is in NOT_REGISTERED status
                        //back to device details to wait for approval again 
                        //this is a weast case as below check should suffice to prevent from getting to this page
                        //this may be caused by status not synced from server
                        MainThread.InvokeOnMainThreadAsync(async () =>
                        {
                            // Cleared here because StartActivationProcess set IsSyncing before
                            // this check began.
                            IsSyncing = false;
                            _parentVM.OnNavigation(UIState.DEVICE_DETAILS);
                        });
                    }
                }
            }
            catch (Exception ex)
            {
                // The ?. keeps the log call working when the exception has no inner exception.
                Log.Warn("Unable to verify device status. " + ex.Message + ". " + ex.InnerException?.Message);
                //catch possible exception while sending msg to server 
                //send back to account home again.
                MainThread.InvokeOnMainThreadAsync(() =>
                {
                    IsSyncing = false;
                    _parentVM.OnNavigation(UIState.DEVICE_DETAILS);
                });
            }
        }

        /// <summary>
        /// Sets the busy flag and ACTIVATING stage, requires a device record, then picks the path
        /// by platform; both platform methods catch their own errors, so this catch mainly handles
        /// a missing record.
        /// </summary>
        private void StartActivationProcess()
        {
            try
            {
                // Not awaited; the checks below go on in the background while the UI update is
                // queued.
                MainThread.InvokeOnMainThreadAsync(() =>
                {
                    IsSyncing = true;
                    UpdateProcessStage(ProcessState.ACTIVATING, 2);
                });

                Log.Info("Start activating process...");

                Device? deviceRecord = CurrentDevice.DeviceRecord;
                deviceRecord.ThrowIfNull(AppResources.UnableToFindDeive);

                // iOS downloads a SCEP profile for some statuses, while Android always works
                // through the in-app CSR flow.
                if (Microsoft.Maui.Devices.DeviceInfo.Platform == Microsoft.Maui.Devices.DevicePlatform.iOS)
                {
                    StartActivationProcessiOS(deviceRecord);
                }
                else
                {
                    StartActivationProcessAndroid(deviceRecord);
                }
            }
            catch (Exception e)
            {
                Log.Error(e, "Exception while activating device. " + e.Message);
                MainThread.InvokeOnMainThreadAsync(() => IsSyncing = false);
                //show msg
                UpdateProcessStage(ProcessState.ACTIVATE_ERROR, Step, e.Message); 
            }
        }

        /// <summary>
        /// Picks the next step from the device's view status: register for INACTIVE/REJECTED,
        /// verify for PENDING, request a new certificate for APPROVED/EXPIRED/EXPIRING; other
        /// statuses only clear IsSyncing.
        /// </summary>
        private void StartActivationProcessAndroid(Device deviceRecord)
        {
            try
            {
                DeviceStatus status = CurrentDevice.ViewStatus;
                Log.Info($"Device is in {status} status");

                switch (status)
                {
                    case DeviceStatus.INACTIVE:
                    case DeviceStatus.REJECTED:
                        UpdateProcessStage(ProcessState.REGISTERING, 1);
                        RegisterDevice();
                        break;
                    case DeviceStatus.PENDING:
                        UpdateProcessStage(ProcessState.AWAITING, 1);
                        VerifyDevice();
                        break;
                    case DeviceStatus.APPROVED:
                    case DeviceStatus.EXPIRED:
                    case DeviceStatus.EXPIRING:
                        UpdateProcessStage(ProcessState.ACTIVATING, 2);
                        StartCertificateRequest(deviceRecord.Id);
                        break;
                    default:
                        break;
                }

                // Runs once the chosen step returns; on the platform export path the install is
                // still pending, so the busy flag clears before OnCertificateInstallDone.
                MainThread.InvokeOnMainThreadAsync(() => IsSyncing = false);
            }
            catch (Exception ex)
            {
                Log.Error(ex, "Exception while activating Android device. " + ex.Message);
                MainThread.InvokeOnMainThreadAsync(() => IsSyncing = false);
                UpdateProcessStage(ProcessState.ACTIVATE_ERROR, Step, ex.GetMsg(AppResources.ErrActivationFailed)); //show msg or return back
            }
        }

        /// <summary>
        /// For WiFi authentication products, uses the same status switch as Android except that
        /// INACTIVE/REJECTED download a SCEP profile; for other products only profile downloads are
        /// handled.
        /// </summary>
        private void StartActivationProcessiOS(Device deviceRecord)
        {
            try
            {
                DeviceStatus status = CurrentDevice.ViewStatus;

                Log.Info($"Device is in {status} status");

                // SCEP_MS products use the account's WiFi OTA link; all other certificate types
                // use the device-auth OTA link.
                String scepOtaUri = SelectedProduct.CertType == CertificateType.SCEP_MS ? 
                                        //wifi profile download link
                                        _parentVM.SelectedAccount.WifiAuthOtaUri! :
                                        //device auth profile download link
                                        _parentVM.SelectedAccount.DevAuthOtaUri;

                if (SelectedProduct.Type == Common.Models.Data.Product.WIFI_AUTHENTICATION)
                {
                    switch (status)
                    {
                        case DeviceStatus.INACTIVE:
                        case DeviceStatus.REJECTED:
                            // The download and navigation run on the main thread; the page is
                            // popped without animation and then device details are shown.
                            MainThread.InvokeOnMainThreadAsync(async () =>
                            {
                                // The device row's token bytes are decoded as UTF-8 and passed
                                // with the device id, the chosen link, the account domain and the
                                // product name.
                                this._parentVM.SCEPProfileService.DownloadSCEPProfile(deviceRecord.DeviceId,
                                    scepOtaUri, System.Text.Encoding.UTF8.GetString(deviceRecord.Token),
                                    _parentVM.SelectedAccount.Domain, SelectedProduct.Name);

                                await Application.Current.MainPage!.Navigation.PopAsync(false);
                                _parentVM.OnNavigation(UIState.DEVICE_DETAILS);
                            });
                            break;
                        case DeviceStatus.PENDING:
                            UpdateProcessStage(ProcessState.AWAITING, 1);
                            VerifyDevice();
                            break;
                        case DeviceStatus.APPROVED:
                        case DeviceStatus.EXPIRED:
                        case DeviceStatus.EXPIRING:
                            UpdateProcessStage(ProcessState.ACTIVATING, 2);
                            StartCertificateRequest(deviceRecord.Id);
                            break;
                    }
                }
                else if (status == DeviceStatus.INACTIVE || status == DeviceStatus.REJECTED ||
                         status == DeviceStatus.EXPIRED || status == DeviceStatus.EXPIRING)//do not handle other status
                {
                    MainThread.InvokeOnMainThreadAsync(async () =>
                    {
                        this._parentVM.SCEPProfileService.DownloadSCEPProfile(deviceRecord.DeviceId,
                                    scepOtaUri, System.Text.Encoding.UTF8.GetString(deviceRecord.Token),
                                    _parentVM.SelectedAccount.Domain, SelectedProduct.Name);
                        await Application.Current.MainPage!.Navigation.PopAsync(false);
                        _parentVM.OnNavigation(UIState.DEVICE_DETAILS);
                    });
                }

                MainThread.InvokeOnMainThreadAsync(() => IsSyncing = false);
            }
            catch (Exception ex)
            {
                Log.Error(ex, "Exception while activating iOS device. " + ex.Message);
                MainThread.InvokeOnMainThreadAsync(() => IsSyncing = false);
                UpdateProcessStage(ProcessState.ACTIVATE_ERROR, Step, ex.GetMsg(AppResources.ErrActivationFailed));
            }
        }

        /// <summary>
        /// Queues all three bound properties onto the main thread together; a null pError clears
        /// any earlier message, and the call returns before the UI has changed.
        /// </summary>
        private void UpdateProcessStage(ProcessState pState, int step, string? pError = null)
        {
            Log.Info($"Update process stage to {pState}");
            MainThread.InvokeOnMainThreadAsync(() =>
            {
                ProcessState= pState;
                Step = step;
                ProcessError= pError;
            });
        }

        private void StartCertificateRequest(int dbDeviceId)
        {
            try
            {
                Log.Info("Start requesting certificate...");
                // Kept across calls so later requests reuse the same storage object.
                if (this._requestCertStorage == null)
                {
                    this._requestCertStorage = new MemoryCertStorage();
                }

                //generate certificate request with public key

                CertificateType targetCertType = this.SelectedProduct.CertType;

                // Takes the first profile whose type matches the product's certificate type; a
                // null list or no match throws UnableToFindProfile with that type in the message.
                Profile? profile = _parentVM.GetProfiles()?.FirstOrDefault(x => x.CertificateType == targetCertType);
                profile.ThrowIfNull(String.Format(AppResources.UnableToFindProfile, targetCertType));

                Log.Info($"Requesting for certificate type: {profile.CertificateType}");

                //GenerateCSR for RSA certificate request
                User u = _parentVM.GetIrpClient().GetUser(_parentVM.SelectedAccount.UserId);

                // Builds the SAN DNS name: device id "AB 12", model "iPhone 14 (Pro)" and domain
                // "corp.local" give "AB12.iPhone14-Pro._device.corp.local", because each run of
                // characters other than letters, digits, space or hyphen becomes "-", spaces are
                // removed and outer hyphens are trimmed.
                String devieId = CurrentDevice.DeviceId.Replace(" ", "").Trim();
                String model = Regex.Replace(DeviceAttributes.Instance.ModelName, "[^a-zA-Z0-9 -]+", "-", RegexOptions.Compiled).Replace(" ", "").Trim().Trim('-');
                String domain = _parentVM.SelectedAccount.Domain.Replace(" ", "").Trim();
                String deviceFQN = $"{devieId}.{model}._device.{domain}";

                Log.Info("DNS name in SAN: " + deviceFQN);

                // Generates a 2048-bit request for this user, with the FQN above, the profile's
                // certificate type and the raw device id.
                SBPKCS10.TElCertificateRequest? request = _requestCertStorage.GenerateCSR(u, 2048, deviceFQN, profile.CertificateType,
                                                                                          CurrentDevice.DeviceId);

                byte[] csrContent = new byte[0];
                // A null request or a failed PEM save both leave success false and raise
                // InvalidCSR.
                bool success = request?.SaveToBufferPEM(out csrContent) ?? false;

                if (!success)
                {
                    throw new Exception(AppResources.InvalidCSR);
                }

                IRP.Common.Certificate c;
                // The PEM bytes are sent with the device id and the profile name; the server's
                // certificate comes back in RawContent.
                c = _parentVM.GetIrpClient().RequestNewCertificate(csrContent, CurrentDevice.DeviceId, profile.ProfileName);

                //Load certificate value as X509 certificate
                c.RawContent.ThrowIfNull(AppResources.GenerateCertError);

                byte[] xCertBytes = c.RawContent!;

                TElX509Certificate xOriginalCert = new TElX509Certificate();

                // Any non-zero return code from the load counts as failure; the empty string is
                // the password argument.
                if (xOriginalCert.LoadFromBufferAuto(xCertBytes, 0, xCertBytes.Length, string.Empty) != 0)
                    throw new Exception(AppResources.InvalidCert);

                // Joins the issued certificate with the private key held by the request so the
                // result can be exported as a PFX.
                X509Certificate2 xCert = request!.ReassociateCertificate(xOriginalCert, ""); //this private key has no password protection

                // A certificate that comes back without a private key is rejected with
                // InvalidCertNoPK.
                xCert?.HasPrivateKey.ThrowIfFails(AppResources.InvalidCertNoPK);

                DateTime createdTime = DateTime.UtcNow;
                //create and save certificate
                this._certRecordToBeSaved = new Secure.Auth.Suite.Common.Models.Data.Certificate()
                {
                    DeviceId = dbDeviceId,
                    ProfileId = profile.Id,
                    SerialNumber = xCert!.SerialNumber, //use serial number as ID
                    IssuerDNHash = (xCert).ComputeIssuerDNHash(),
                    Content = xCert!.Export(X509ContentType.Pfx, ""), //Note private key in certificate requests has no password
                    ValidFrom = xCert!.ValidFrom(), //c.ValidFrom was set to null, we could not fetch the value from backend, so we get the value from certificate
                    ValidTo = xCert!.ValidTo(), //c.ValidTo came with wrong value, so we get the expiry date from certificate
                    Status = CertificateStatus.VALID,
                    CreatedTime = createdTime,
                    ModifiedTime = createdTime,
                    TokenId = new byte[] { }
                };

                //Wifi profile requires different handling
                if (SelectedProduct.Type == Common.Models.Data.Product.WIFI_AUTHENTICATION)
                {
                    // A failed WiFi profile install is only logged; OnCertificateInstallDone is
                    // still called with true, so the record is saved either way.
                    try
                    {
                        ProcessWifiAuthCertificate(c.ProvisioningAttributes, xCert, (int)RequestCode.INSTALL_WIFI_PROFILE); 
                    }
                    catch (Exception e)
                    {
                        Log.Warn(e, $"Error while installing Wifi profile for {this._parentVM.SelectedAccount.UserId}.");
                    }
                    OnCertificateInstallDone(true);
                }
                else
                {
                    Log.Info($"Certificate generated by CA. Start installing certificate for {this._parentVM.SelectedAccount.UserId}");
                    
                    // The export runs on the main thread with the parent's account user id as the
                    // alias.
                    MainThread.InvokeOnMainThreadAsync(() => 
                    {
                        //title should be the alias used during p12 file generation
                        this._certExportService.ExportCertificate(xCert!, _parentVM.SelectedAccount.UserId);
                        //asynchronous process: OnCertificateInstallDone will be get invoked after certificate install finished.
                    });
                }
            }
            catch (Exception ex)
            {
                ex.PrintIrpFailureInfo(Log);

                Log.Error(ex, "Exception while requesting certificate. " + ex.Message);
                // Sets the error directly on the main thread instead of through
                // UpdateProcessStage, so Step stays unchanged and the busy flag is cleared.
                MainThread.InvokeOnMainThreadAsync(() =>
                {
                    ProcessState = ProcessState.ACTIVATE_ERROR;
                    ProcessError = ex.GetMsg(AppResources.ErrActivationFailed);
                    IsSyncing = false;
                });
            }
        }

        /// <summary>
        /// Relies on the enum's order: any state before AWAITING means registration had not
        /// finished, so it resumes RegisterDevice, otherwise activation; it runs on the caller's
        /// thread without a Task.Run here.
        /// </summary>
        public void ObribeMexationCompleted()
        {
            IsAuthenticationOn = false;

            if (ProcessState < ProcessState.AWAITING)
            {
                RegisterDevice();
            }
            else
            {
                StartActivationProcess();
            }
        }

        /// <summary>
        /// UNREGISTERED and AWAITING are resting states and get no error; other states map by the
        /// same enum ordering to REGISTER_ERROR or ACTIVATE_ERROR with the AuthCancel message,
        /// keeping the current Step.
        /// </summary>
        public void ObribeMexationCancelled()
        {
            Log.Info("Authentication cancelled by user. Stop activating process.");
            MainThread.InvokeOnMainThreadAsync(() =>
            {
                IsSyncing = false;
                IsAuthenticationOn = false;
                //update process state and show msg accordingly
                if (ProcessState != ProcessState.UNREGISTERED && ProcessState != ProcessState.AWAITING)
                {
                    if (ProcessState < ProcessState.AWAITING)
                    {
                        UpdateProcessStage(ProcessState.REGISTER_ERROR, Step, AppResources.AuthCancel);
                    }
                    else
                    {
                        UpdateProcessStage(ProcessState.ACTIVATE_ERROR, Step, AppResources.AuthCancel);
                    }
                }
            });
        }
    }
}
