/*
 * A bindable account model. Its public properties hold the name, email, domain, contact details,
 * default flag and supported products, and each setter raises a property-change notification, even
 * when the value is unchanged. Its internal properties hold the id, user id, token, organization
 * details and OTA URIs, and they raise no notifications.
 */
using System.Collections.ObjectModel;
using Secure.Auth.Suite.Mobile.Infrastructure;
using BindableObject = Secure.Auth.Suite.Mobile.Infrastructure.BindableObject;

namespace Secure.Auth.Suite.Mobile.Models
{
    public class Account : BindableObject
    {
        /// <summary>
        /// The collection starts empty rather than null, so bindings can read it at once. Adding or
        /// removing items raises the collection's own change events. Replacing the whole collection
        /// is what raises the SupportedProducts notification.
        /// </summary>
        private ObservableCollection<ProductModel> _supportedProducts = new ObservableCollection<ProductModel>();
        public ObservableCollection<ProductModel> SupportedProducts
        {
            get { return _supportedProducts; }
            set
            {
                // Any value is stored, including null, and there is no equality check before the
                // notification.
                _supportedProducts = value;
                OnPropertyChanged("SupportedProducts");
            }
        }

        /// <summary>
        /// These auto-properties raise no change notification, so a bound view will not refresh
        /// when they change.
        /// </summary>
        internal int Id { get; set; }
        internal string UserId { get; set; }
        internal string Token { get; set; }
        internal string Organization { get; set; }
        internal string OrganizationUnit { get; set; }
        internal string StateOrProvince { get; set; }
        internal string Country { get; set; }
        internal string DevAuthOtaUri { get; set; }
        internal string WifiAuthOtaUri { get; set; }

        private string _name;
        public string Name
        {
            get { return _name; }
            set
            {
                _name = value;
                OnPropertyChanged("Name");
            }
        }
        private string _email;
        public string Email
        {
            get { return _email; }
            set
            {
                _email = value;
                OnPropertyChanged("Email");
            }
        }
        private string _domain;
        public string Domain
        {
            get { return _domain; }
            set
            {
                _domain = value;
                OnPropertyChanged("Domain");
            }
        }
        private string _contactName;
        public string ContactName
        {
            get { return _contactName; }
            set
            {
                _contactName = value;
                OnPropertyChanged("ContactName");
            }
        }
        private string _contactEmail;
        public string ContactEmail
        {
            get { return _contactEmail; }
            set
            {
                _contactEmail = value;
                OnPropertyChanged("ContactEmail");
            }
        }
        private string _contactPhone;
        public string ContactPhone
        {
            get { return _contactPhone; }
            set
            {
                _contactPhone = value;
                OnPropertyChanged("ContactPhone");
            }
        }
        private bool _isDefault;
        public bool IsDefault
        {
            get { return _isDefault; }
            set
            {
                _isDefault = value;
                OnPropertyChanged("IsDefault");
            }
        }
    }
}
