/*
 * Bindable view model for one product entry. Type drives the derived Name, Description and
 * CertType, while Status, Device and PWLDevices hold the state shown for that product. Setting
 * Type raises change notifications for all four dependent properties, so bound views refresh
 * together.
 */
using Secure.Auth.Suite.Common.Constant;
using Secure.Auth.Suite.Common.Extensions;
using Secure.Auth.Suite.Common.Models.Data;
using Secure.Auth.Suite.Mobile.Infrastructure;
using Secure.Auth.Suite.Mobile.Resx;
using CertificateType = IRP.Common.Enumerator.CertificateType;
using BindableObject = Secure.Auth.Suite.Mobile.Infrastructure.BindableObject;

namespace Secure.Auth.Suite.Mobile.Models
{
    public class ProductModel : BindableObject
    {
        private Product _type;
        private DeviceStatus _status;
        private string _licenseKey;
        private SASDevice _device;
        private List<SASDevice> _pwlDevices;

        /// <summary>
        /// Name is derived from the enum's description and has no setter; it changes only through
        /// Type.
        /// </summary>
        public string Name
        {
            get
            {
                return _type.GetEnumDescription();
            }
        }

        public string Description
        {
            get
            {
                switch (_type)
                {
                    case Product.STRONG_DEVICE_AUTHENTICATION:
                        return AppResources.AccountSDADescription;
                    case Product.WIFI_AUTHENTICATION:
                        return AppResources.AccountWifiAuthDescription;
                    case Product.PASSWORDLESS_WORKSTATION_LOGON:
                        return AppResources.AccountPWLDescription;
                }
                // Products without a description case get an empty string rather than null.
                return string.Empty;
            }
        }

        public CertificateType CertType
        {
            get
            {
                switch (_type)
                {
                    case Product.STRONG_DEVICE_AUTHENTICATION:
                        return CertificateType.SDADeviceCert;
                    case Product.WIFI_AUTHENTICATION:
                        return CertificateType.WiFiAuthDeviceCert;
                    // Only SDA and Wi-Fi products map to a certificate type; passwordless logon
                    // and every other product get CertificateType.None.
                    default:
                        return CertificateType.None;
                }
            }
        }

        public Product Type
        {
            get
            {
                return _type;
            }
            set
            {
                _type = value;
                // Name, Description and CertType have no setters of their own, so their
                // notifications are raised here. Without them, bound views would keep showing
                // values for the old type.
                OnPropertyChanged(nameof(Type));
                OnPropertyChanged(nameof(Name));
                OnPropertyChanged(nameof(Description));
                OnPropertyChanged(nameof(CertType));
            }
        }

        public DeviceStatus Status
        {
            get
            {
                return _status;
            }
            set
            {
                _status = value;
                OnPropertyChanged(nameof(Status));
            }
        }

        public string LicenseKey
        {
            get
            {
                return _licenseKey;
            }
            // LicenseKey raises no change notification, so views bound to it are not refreshed
            // when it is set.
            set
            {
                _licenseKey = value;
            }
        }

        public SASDevice Device
        {
            get
            {
                return _device;
            }
            set
            {
                _device = value;
                OnPropertyChanged(nameof(Device));
            }
        }
        /// <summary>
        /// Replacing the list notifies; adding or removing items in the existing List does not,
        /// because List&lt;T&gt; raises no collection events.
        /// </summary>
        public List<SASDevice> PWLDevices
        {
            get
            {
                return _pwlDevices;
            }
            set
            {
                _pwlDevices = value;
                OnPropertyChanged(nameof(PWLDevices));
            }
        }

    }
}
