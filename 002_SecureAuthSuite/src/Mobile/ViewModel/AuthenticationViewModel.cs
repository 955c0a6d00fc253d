/*
 * Runs the sign-in screen for one account. It holds the entered user name, domain and passphrase
 * as bindable state, and its connect command runs the login on a background task. The parent view
 * model reports which auth type the server wants. For OIDC, the issuer and client id are fetched,
 * and then either a still-valid stored token is reused or an external sign-in gets a new one.
 * Other types send the passphrase as the token. Each path ends in the parent's server
 * authentication, after which OIDC, AAD or GSUITE tokens are saved to the local database and the
 * modal page is closed. Failures set AuthState FAILED with a localized ProcessError.
 */
using IRP.Common;
using IRP.Common.CustomException;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Controls;
using NLog;
using Secure.Auth.Suite.Common.Extensions;
using Secure.Auth.Suite.Common.Data;
using Secure.Auth.Suite.Common.Interfaces;
using Secure.Auth.Suite.Mobile.Extensions;
using Secure.Auth.Suite.Mobile.Infrastructure;
using Secure.Auth.Suite.Mobile.Managers;
using Secure.Auth.Suite.Mobile.Models;
using Secure.Auth.Suite.Mobile.Resx;
using System.Security.Authentication;
using BindableObject = Secure.Auth.Suite.Mobile.Infrastructure.BindableObject;

namespace Secure.Auth.Suite.Mobile.ViewModel
{
    public class AuthenticationViewModel : BindableObject
    {
        /// <summary>
        /// Passed to OIDCAuthentication together with _authority and _clientId; all three are
        /// filled only when the server reports OIDC.
        /// </summary>
        private List<string>? _additionalIssuers;
        /// <summary>
        /// Created fresh for each OIDC sign-in that has no valid stored token;
        /// ProcessExternalAuthentication needs it to be set before it runs.
        /// </summary>
        private IExternalAuthentication? _externalAuthentication;
        private AuthState _authState;
        private AuthReason _authReason;
        private string? _username;
        private string? _domain;
        private string? _passphrase;
        /// <summary>
        /// Only a cache: the AbleToConnect getter recomputes it on every read.
        /// </summary>
        private bool _ableToConnect;
        private bool _connecting;
        private AuthType _authType = AuthType.UNKNOWN;
        private string _authority = string.Empty;
        private string _clientId = string.Empty;
        private string? _processError;
        private SecureAuthViewModel _parentVM;
        private bool _canCancel;
        /// <summary>
        /// Notified by IRPAuthenticationDone when authentication finishes; it is null when OnLoad
        /// received none.
        /// </summary>
        private ISharedService? _authRequestor;
        /// <summary>
        /// Time of the previous device-id tap, or null before the first tap of a streak.
        /// </summary>
        private DateTime? _lastTap;
        private byte _numberOfTaps;
        /// <summary>
        /// Five taps in a row, each within 350 ms of the one before, reveal the device id.
        /// </summary>
        private const int NumberOfTapsRequired = 5;
        private const int ToleranceInMs = 350;
        private readonly ILogger Log = LogManager.GetCurrentClassLogger();

        public AuthState AuthState
        {
            get => _authState;
            set
            {
                _authState = value;
                OnPropertyChanged(nameof(AuthState));
            }
        }
        public AuthReason AuthReason
        {
            get => _authReason;
            set
            {
                _authReason = value;
                OnPropertyChanged(nameof(AuthReason));
            }
        }
        public AuthType AuthType
        {
            get => _authType;
            set
            {
                _authType = value;
                OnPropertyChanged(nameof(AuthType));
            }
        }

        public string? Username
        {
            // Reads return trimmed text but the raw value is stored, and AbleToConnect checks the
            // raw field, so a name of only spaces counts as filled in.
            get => _username?.Trim();
            set
            {
                _username = value;
                // UpdateDomain runs after the field is set because it reads Username; the
                // AbleToConnect notice lets the connect button update.
                UpdateDomain();
                OnPropertyChanged(nameof(Username));
                OnPropertyChanged(nameof(AbleToConnect));
            }
        }

        public string? Domain
        {
            get => _domain?.Trim();
            set
            {
                _domain = value;
                OnPropertyChanged(nameof(Domain));
            }
        }

        public string? Passphrase
        {
            get => _passphrase?.Trim();
            set
            {
                _passphrase = value;
                OnPropertyChanged(nameof(Passphrase));
                OnPropertyChanged(nameof(AbleToConnect));
            }
        }

        public bool AbleToConnect
        {
            get
            {
                // Example: user "bob", not connecting, AuthType UNKNOWN gives true even with no
                // passphrase; once discovery sets AuthType to UPA, an empty passphrase gives
                // false.
                _ableToConnect = !_connecting && !string.IsNullOrEmpty(_username) && (AuthType != AuthType.UPA || !string.IsNullOrEmpty(_passphrase));
                return _ableToConnect;
            }
            set
            {
                _ableToConnect = value;
                OnPropertyChanged(nameof(AbleToConnect));
            }
        }

        public bool Connecting
        {
            get => _connecting;
            set
            {
                _connecting = value;
                OnPropertyChanged(nameof(Connecting));
                // Changing Connecting also changes AbleToConnect, so connecting disables the
                // connect button.
                OnPropertyChanged(nameof(AbleToConnect));
            }
        }

        public string? ProcessError
        {
            get => _processError;
            set
            {
                _processError = value;
                OnPropertyChanged(nameof(ProcessError));
            }
        }

        public bool CanCancel
        {
            get => _canCancel;
            set
            {
                _canCancel = value;
                OnPropertyChanged(nameof(CanCancel));
            }
        }

        public RelayCommand ConnectCommand
        {
            get
            {
                // Each read of the property builds a new command instance.
                return new(() =>
                {
                    AuthState = AuthState.CREDENTIAL;
                    Connecting = true;

                    // Server discovery and authentication are blocking calls, so they run on a
                    // thread-pool task and the command returns at once.
                    Task.Run(() => {
                        try
                        {
                            // The domain selects the server; the returned type chooses the path
                            // below.
                            AuthType aType = _parentVM.ConnectToIRP(Domain);
                            if (aType == AuthType.OIDC)
                            {
                                Log.Info("IDcentral supports OIDC authentication. Fetching Oidc parametesr...");
                                OIDCParams oidcinfo = _parentVM.GetIrpClient().GetOidcParameters(false);
                                _authority = oidcinfo.Issuer;
                                _clientId = oidcinfo.ClientId;
                                _additionalIssuers = oidcinfo.AdditionalIssuers;
                                Log.Info("Fetching Oidc parameters done.");
                            }
                            // The UI update is queued and not awaited, so the task continues. For
                            // UPA, Connecting is cleared so the user can edit the passphrase.
                            // Other types stay in the connecting state.
                            MainThread.InvokeOnMainThreadAsync(() =>
                            {
                                AuthType = aType;
                                Connecting = aType != AuthType.UPA;
                            });

                            // For UPA with no passphrase, the task stops here. The user has to
                            // enter one and connect again, and that runs discovery once more.
                            if (aType != AuthType.UPA || (aType == AuthType.UPA && Passphrase.IsNotNullNorEmpty()))
                            {
                                ProcessAuthenticate(aType);
                            }
                        }
                        catch (InvalidCredentialException icE)
                        {
                            Log.Error(icE, $"Unable to authenticate user {Username} due to invalid credentials. " + icE.Message);
                            MainThread.InvokeOnMainThreadAsync(() =>
                            {
                                Connecting = false;
                                AuthState = AuthState.FAILED;
                                // The stored token is discarded after a credentials failure, so
                                // the next attempt does not reuse it.
                                _parentVM.SelectedAccount!.Token = string.Empty;
                                ProcessError = AppResources.ErrInvalidCredentials ?? "";
                            });
                        }
                        catch (IrpException irpE)
                        {
                            Log.Error(irpE, $"Unable to authenticate user. " + irpE.Message + ". " + irpE.OriginalMessage);
                            MainThread.InvokeOnMainThreadAsync(() =>
                            {
                                Connecting = false;
                                AuthState = AuthState.FAILED;
                                ProcessError = AppResources.AuthFailed ?? "";
                            });
                        }
                        catch (Exception e)
                        {
                            MainThread.InvokeOnMainThreadAsync(() =>
                            {
                                Connecting = false;
                                AuthState = AuthState.FAILED;
                                ProcessError = AppResources.ConnectionFailed ?? "";
                            });
                            Log.Error(e, e.Message);
                        }
                    });
                });
            }
        }

        /// <summary>
        /// An empty user name makes UpdateDomain do nothing. AuthType UNKNOWN means no passphrase
        /// is required until the next discovery.
        /// </summary>
        public RelayCommand ResetCredentialCommand => new(() =>
        {
            Username = string.Empty;
            Domain = string.Empty;
            Passphrase = string.Empty;
            AuthState = AuthState.CREDENTIAL;
            ProcessError = string.Empty;
            AuthType = AuthType.UNKNOWN;
        });

        public RelayCommand CancelAuthenticationCommand
        {
            get
            {
                return new RelayCommand(() =>
                {
                    _parentVM.CancelAuthentication(AuthReason);
                    // When an account is being added from home, the screen goes back to credential
                    // entry and cancel is turned off; for other reasons it ends in CANCELLED.
                    if (AuthReason != AuthReason.HOME_ADD_ACCOUNT)
                    {
                        AuthState = AuthState.CANCELLED;
                    }
                    else
                    {
                        AuthState = AuthState.CREDENTIAL;
                        CanCancel = false;
                    }
                });
            }
        }

        public RelayCommand OnShowDeviceIdTapped
        {
            get
            {
                return new RelayCommand(() =>
                {
                    // The first tap, or any tap within 350 ms of the last one, extends the streak;
                    // a slower tap starts a new count at 1. Example: taps at 0, 200, 400, 600 and
                    // 800 ms reach five and show the id, then the state resets; a 500 ms gap
                    // restarts the count.
                    if (_lastTap == null || (DateTime.Now - _lastTap.Value).TotalMilliseconds < ToleranceInMs)
                    {
                        _numberOfTaps += 1;
                        _lastTap = DateTime.Now;
                        if (_numberOfTaps == NumberOfTapsRequired)
                        {
                            _numberOfTaps = 0;
                            _lastTap = null;
                            _parentVM.DisplayCopyDeviceId();
                        }
                    }
                    else
                    {
                        _numberOfTaps = 1;
                        _lastTap = DateTime.Now;
                    }
                });
            }
        }


        public AuthenticationViewModel(SecureAuthViewModel parentVM)
        {
            _parentVM = parentVM;
        }

        /// <summary>
        /// Must be called before the screen is used. Passphrase is pre-filled from the stored
        /// token, so a saved UPA token enables connect right away. Domain is set after Username, so
        /// any domain split from the user name is replaced by the account's domain.
        /// </summary>
        public void OnLoad(Account? selectedAccount, AuthReason authReason, ISharedService? authFrom)
        {
            Username = selectedAccount?.UserId ?? string.Empty;
            Domain = selectedAccount?.Domain ?? string.Empty;
            Passphrase = selectedAccount?.Token ?? string.Empty;
            AuthState = AuthState.CREDENTIAL;
            AuthReason = authReason;
            _authRequestor = authFrom;
            AuthType = AuthType.UNKNOWN;
            // Cancel is offered only when at least one account already exists.
            CanCancel = _parentVM.ExistingAccounts.Count > 0;
            Log.Info("Authentication OnLoad. User name: " + Username + ", domain: " + Domain);
        }

        /// <summary>
        /// Runs on the background task and needs SelectedAccount to be set; the user name and
        /// domain are copied into it before any token work.
        /// </summary>
        private void ProcessAuthenticate(AuthType aType)
        {
            Log.Info($"Processing {aType} authentication...");
            _parentVM.SelectedAccount!.UserId = Username;
            _parentVM.SelectedAccount.Domain = Domain;
            if (aType == AuthType.OIDC)
            {
                // A stored JWT that is still valid is reused, which skips the external sign-in.
                if (_parentVM.SelectedAccount.Token.IsJwtValid())
                {
                    StartIRPAuthProcess();
                }
                else
                {
                    _externalAuthentication = new OIDCAuthentication(_authority, _clientId, _additionalIssuers);
                    ProcessExternalAuthentication();
                }
            }
            else
            {
                // The raw, untrimmed passphrase field becomes the token.
                _parentVM.SelectedAccount!.Token = _passphrase;
                StartIRPAuthProcess();
            }
        }

        /// <summary>
        /// Because this is async void, ConnectCommand's task returns at the first await and its
        /// handlers never see errors raised here, so this method reports its own failures through
        /// ShowErrorMessage.
        /// </summary>
        private async void ProcessExternalAuthentication()
        {
            try
            {
                Log.Info($"External authentication..");
                await _externalAuthentication!.SignOutAsync();
                await _externalAuthentication!.SignInAsync();

                string token = _externalAuthentication!.GetToken();
                // An empty token is handled as a credentials failure by the first handler below.
                if (token.IsNullOrEmpty())
                {
                    throw new InvalidCredentialException("Unable to get valid OIDC token");
                }

                Log.Info("Got token.");
                _parentVM.SelectedAccount!.Token = token;

                StartIRPAuthProcess();
            }
            catch (InvalidCredentialException icE)
            {
                Log.Error(icE, $"Unable to authenticate user {Username} due to invalid credentials. " + icE.Message);
                ShowErrorMessage(AppResources.ErrInvalidCredentials);
            }
            catch (IrpException irpE)
            {
                Log.Error(irpE, $"Exception while processing external authentication. " + irpE.Message + ". " + irpE.OriginalMessage);
                ShowErrorMessage(AppResources.AuthFailed);
            }
            catch (Exception e)
            {
                Log.Error(e, $"Exception while processing external authentication. " + e.Message + ". " + e.InnerException?.Message);
                ShowErrorMessage(AppResources.AuthFailed);
            }
        }

        /// <summary>
        /// Only when adding an account from home: "user@sample" sets Domain to "sample"; with
        /// "a@b@c" only the second part, "b", is used.
        /// </summary>
        private void UpdateDomain()
        {
            if (AuthReason == AuthReason.HOME_ADD_ACCOUNT && Username!.Contains("@"))
            {
                string[] parts = Username!.Split('@');
                Domain = parts[1];
            }
        }

        /// <summary>
        /// The PROCESS state is queued to the UI thread before the blocking IRPAuthentication call.
        /// IRPAuthenticationDone later checks for PROCESS, which depends on this update. Exceptions
        /// from the call go to the caller's handlers.
        /// </summary>
        private void StartIRPAuthProcess()
        {
            MainThread.InvokeOnMainThreadAsync(() =>
            {
                Connecting = false;
                AuthState = AuthState.PROCESS;
            });
            _parentVM.IRPAuthentication();
            Log.Info($"{AuthType} authentication done.");

            IRPAuthenticationDone();
        }

        private void IRPAuthenticationDone()
        {
            // Only these token-based types store the token they used back into the database.
            if (AuthType == AuthType.OIDC || AuthType == AuthType.AAD || AuthType == AuthType.GSUITE)
            {
                UpdateAccountToken();
            }

            // When the reason is not adding from home and the state is still PROCESS, the modal is
            // popped and SUCCESS is set after the pop; when adding from home, the page stays open.
            if (AuthReason != AuthReason.HOME_ADD_ACCOUNT && AuthState == AuthState.PROCESS)
            {
                MainThread.InvokeOnMainThreadAsync(async () =>
                {
                    await Application.Current!.MainPage!.Navigation.PopModalAsync();
                    AuthState = AuthState.SUCCESS;
                });
            }

            // The requestor is notified whatever the reason was.
            _authRequestor?.ObribeMexationCompleted();
        }

        /// <summary>
        /// Failures are only logged, so a sign-in that worked is not turned into a failure. Only
        /// the first account whose UserId matches is updated; if none matches, nothing is saved.
        /// The token is stored as UTF-8 bytes.
        /// </summary>
        private void UpdateAccountToken()
        {
            try
            {
                using SASDbContext dbContext = new(true);
                Common.Models.Data.Account? account = dbContext.Accounts.FirstOrDefault(x => x.UserId == _parentVM.SelectedAccount!.UserId);
                if (account != null)
                {
                    account.Token = System.Text.Encoding.UTF8.GetBytes(_parentVM.SelectedAccount!.Token);
                    _ = dbContext.SaveChanges();
                }
            }
            catch (Exception e)
            {
                Log.Warn($"Failed to update account token. " + e.Message + ". " + e.InnerException?.Message);
            }
        }

        /// <summary>
        /// All three properties change together on the UI thread; callers may run on any thread.
        /// </summary>
        private void ShowErrorMessage(string pError)
        {
            MainThread.InvokeOnMainThreadAsync(() =>
            {
                ProcessError = pError;
                AuthState = AuthState.FAILED;
                Connecting = false;
            });
        }
    }
}
