/*
 * Holds the toast and error-panel state used by the screens, and builds enterprise Wi-Fi profiles
 * from provisioning attributes sent by the server. DisplayToast sets the toast text and type on
 * the UI thread and starts a timer that calls ResetToast. ResetToast clears the toast unless the
 * error area is open, and hiding the error area clears it too. For Wi-Fi, the attributes are
 * mapped into a WlanModel, the CA certificates for its auth issuer are fetched, and the parent's
 * Wi-Fi profile service installs the profile with the client certificate.
 */
using IRP.Common;
using IRP.Message;
using System.Collections.Generic;
using System.Linq;
using Attribute = IRP.Message.Attribute;
using Microsoft.Maui.Controls;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Storage;
using NLog;
using Secure.Auth.Suite.Common.Data;
using Secure.Auth.Suite.Mobile.Infrastructure;
using Secure.Auth.Suite.Mobile.Managers;
using Secure.Auth.Suite.Mobile.Models;
using Secure.Auth.Suite.Mobile.Utils;
using System.Data;
using Secure.Auth.Suite.Common.Extensions;
using BindableObject = Secure.Auth.Suite.Mobile.Infrastructure.BindableObject;

namespace Secure.Auth.Suite.Mobile.ViewModel
{
    public class BaseViewModel : BindableObject
    {
        private readonly ILogger Log = LogManager.GetCurrentClassLogger();
        private SecureAuthViewModel _parentVM;
        private bool _showSyncResult;
        private string _toastTitle = string.Empty;
        private string _toastDescription = string.Empty;
        private bool _openError = false;
        private ToastMessageType _toastType;

        public bool ShowSyncResult
        {
            get => _showSyncResult;
            set
            {
                _showSyncResult = value;
                OnPropertyChanged(nameof(ShowSyncResult));
            }
        }

        public string ToastTitle
        {
            get => _toastTitle!;
            set
            {
                _toastTitle = value;
                OnPropertyChanged(nameof(ToastTitle));
            }
        }

        public string ToastDescription
        {
            get => _toastDescription!;
            set
            {
                _toastDescription = value;
                OnPropertyChanged(nameof(ToastDescription));
            }
        }

        public bool OpenError
        {
            get => _openError;
            set
            {
                _openError = value;

                OnPropertyChanged(nameof(OpenError));
            }
        }

        public ToastMessageType ToastType
        {
            get => _toastType;
            set
            {
                _toastType = value;
                OnPropertyChanged(nameof(ToastType));
            }
        }

        /// <summary>
        /// Hides the toast but keeps its title and description; while OpenError is true, ResetToast
        /// leaves them in place for the error panel.
        /// </summary>
        public RelayCommand ShowErrorAreaCommand => new(() =>
        {
            OpenError = true;
            ToastType = ToastMessageType.Hidden;
        });

        public RelayCommand HideErrorAreaCommand => new(() =>
        {
            OpenError = false;
            ResetToast();
        });

        public BaseViewModel(SecureAuthViewModel parentVM)
        {
            _parentVM = parentVM;
        }

        public void DisplayToast(ToastMessageType messageType, string title, string? description = null)
        {
            MainThread.InvokeOnMainThreadAsync(() =>
            {
                try
                {
                    ToastTitle = title ?? string.Empty;
                    ToastDescription = description ?? string.Empty;
                    ToastType = messageType;
                    ShowSyncResult = true;
                    // ResetToast always returns false, so this timer fires once.
                    Device.StartTimer(Config.TOAST_TIMER_INTERVAL, ResetToast);
                }
                catch (Exception e)
                {
                    Log.Error(e, $"Unable to display message. " + title);
                }
            });
        }

        /// <summary>
        /// Returns false in both branches so it can serve as a one-shot timer callback. With the
        /// error area open it changes nothing.
        /// </summary>
        public bool ResetToast()
        {
            if (OpenError)
            {
                return false;
            }
            MainThread.InvokeOnMainThreadAsync(() =>
            {
                ShowSyncResult = false;
                ToastType = ToastMessageType.Hidden;
                ToastTitle = string.Empty;
                ToastDescription = string.Empty;
            });
            return false;
        }

        /// <summary>
        /// The request code passes through unchanged, and the service's result is returned.
        /// </summary>
        internal bool ProcessWifiAuthCertificate(List<Attribute> attributes, System.Security.Cryptography.X509Certificates.X509Certificate2 clientCert, int requestCode)
        {
            Log.Info($"Number of provisioning attributes received - {attributes.Count()}");
            WlanModel wlanModel = GetWifiProfile(attributes);

            // AuthIssuer is never null here, because GetWifiProfile turns a missing issuer into an
            // empty string.
            List<System.Security.Cryptography.X509Certificates.X509Certificate2> caCert = _parentVM.GetIrpClient()!.GetCaCertificates(wlanModel.AuthIssuer!, false);

            return _parentVM.WifiProfileService!.ConfigureEnterpriseWifi(_parentVM.SelectedAccount!.UserId, wlanModel, caCert, clientCert, requestCode);
        }

        /// <summary>
        /// Attribute names must match exactly, and the first match wins. Missing flags become
        /// false, and missing SSID, domain suffix and issuer become empty, but AuthType and
        /// EAPProtocol stay null. Flags ignore case: "TRUE" gives true, "yes" gives false.
        /// </summary>
        internal WlanModel GetWifiProfile(List<Attribute> attrs)
        {
            WlanModel wifiProfile = new()
            {
                Ssid = attrs.FirstOrDefault(x => x.Name == "wifi_ssid")?.Value ?? string.Empty,
                AuthType = attrs.FirstOrDefault(x => x.Name == "auth_type")?.Value,
                AutoJoin = attrs.FirstOrDefault(x => x.Name == "auto_connect")?.Value?.ToLower() == "true",
                HiddenNetwork = attrs.FirstOrDefault(x => x.Name == "connect_hidden_network")?.Value?.ToLower() == "true",
                EAPProtocol = attrs.FirstOrDefault(x => x.Name == "eap_type")?.Value,
                DomainSuffix = attrs.FirstOrDefault(x => x.Name.Equals("domain_suffix"))?.Value ?? string.Empty,
            };
            wifiProfile.AuthIssuer = attrs.Where(x => x.Name.Equals("auth_issuer"))?.FirstOrDefault()?.Value ?? string.Empty;
            return wifiProfile;
        }
    }
}
