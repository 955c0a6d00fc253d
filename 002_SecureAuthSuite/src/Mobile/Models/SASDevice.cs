/*
 * Bindable view model for one device as shown in the app: name, model, serial, owner, token,
 * product feature, display status, attributes and certificate. Each of these properties raises a
 * change notification when set. DeviceId is read through the server-side Device record held in
 * DeviceRecord. DeviceRecord and RenewalThreshold are plain properties without notifications.
 */
using Newtonsoft.Json;
using Secure.Auth.Suite.Common.Constant;
using Secure.Auth.Suite.Common.Extensions;
using Secure.Auth.Suite.Common.Models.Data;
using Secure.Auth.Suite.Mobile.Infrastructure;
using BindableObject = Secure.Auth.Suite.Mobile.Infrastructure.BindableObject;
using Device = Secure.Auth.Suite.Common.Models.Data.Device;

namespace Secure.Auth.Suite.Mobile.Models
{
    public class SASDevice : BindableObject
    {
        private int _id;
        private string _deviceName;
        private string _modelName;
        private string _serialNumber;
        private string _owner;
        private string _token;
        private Product _feature;
        private DeviceStatus _viewStatus;
        /// <summary>
        /// Starts as an empty list, so DeviceAttributes is never null unless a caller assigns null.
        /// </summary>
        private List<Common.Models.Data.Attribute> _deviceAttributes = new();
        private DeviceCertificate _certificate;

        /// <summary>
        /// Every notifying setter stores the value and then raises its own name only. None compares
        /// old and new values, so assigning the same value still notifies.
        /// </summary>
        public int Id
        {
            get
            {
                return _id;
            }
            set
            {
                _id = value;
                OnPropertyChanged(nameof(Id));
            }
        }

        /// <summary>
        /// Device Id -URL to device on portal.
        /// This will be URL to device record.
        /// </summary>
        public string DeviceId
        {
            get
            {
                // Null when DeviceRecord is null. Because DeviceId is computed, setting
                // DeviceRecord raises no change for it.
                return DeviceRecord?.DeviceId;
            }
        }

        /// <summary>
        /// Device name reference from server
        /// </summary>
        public string DeviceName
        {
            get
            {
                return _deviceName;
            }
            set
            {
                _deviceName = value;
                OnPropertyChanged(nameof(DeviceName));
            }
        }

        /// <summary>
        /// Device Model and manufacturer
        /// </summary>
        public string ModelName

        {
            get
            {
                return _modelName;
            }
            set
            {
                _modelName = value;
                OnPropertyChanged(nameof(ModelName));
            }
        }

        /// <summary>
        /// Serial number of device
        /// </summary>
        public string SerialNumber
        {
            get
            {
                return _serialNumber;
            }
            set
            {
                _serialNumber = value;
                OnPropertyChanged(nameof(SerialNumber));
            }
        }

        /// <summary>
        /// Device Owner First+Last
        /// </summary>
        public string Owner
        {
            get
            {
                return _owner;
            }
            set
            {
                _owner = value;
                OnPropertyChanged(nameof(Owner));
            }
        }

        public string Token
        {
            get
            {
                return _token;
            }
            set
            {
                _token = value;
                OnPropertyChanged(nameof(Token));
            }
        }

        /// <summary>
        /// as per device status, update status
        /// </summary>
        public DeviceStatus ViewStatus
        {
            get
            {
                return _viewStatus;
            }
            set
            {
                // ViewStatus is stored on its own; nothing in this class derives it from
                // DeviceRecord or Certificate.
                _viewStatus = value;
                OnPropertyChanged(nameof(ViewStatus));
            }
        }

        /// <summary>
        /// Device Attributes
        /// </summary>
        public List<Common.Models.Data.Attribute> DeviceAttributes
        {
            get
            {
                return _deviceAttributes;
            }
            set
            {
                // Replacing the list notifies; adding to or removing from the existing list does
                // not.
                _deviceAttributes = value;
                OnPropertyChanged(nameof(DeviceAttributes));
            }
        }

        /// <summary>
        /// Device Certificate
        /// </summary>
        public DeviceCertificate Certificate
        {
            get
            {
                return _certificate;
            }
            set
            {
                // Replacing the certificate notifies, but changes to its own properties do not,
                // since DeviceCertificate is a plain class.
                _certificate = value;
                OnPropertyChanged(nameof(Certificate));
            }
        }

        /// <summary>
        /// Device service(Feature)
        /// </summary>
        public Product Feature
        {
            get
            {
                return _feature;
            }
            set
            {
                // Feature uses the same Product enum as ProductModel.Type.
                _feature = value;
                OnPropertyChanged(nameof(Feature));
            }
        }

        /// <summary>
        /// DeviceRecord and RenewalThreshold raise no notifications, so views bound to them, or to
        /// DeviceId, are not refreshed when they change.
        /// </summary>
        public Device DeviceRecord { get; set; }

        public int RenewalThreshold { get; set; }
    }
}
