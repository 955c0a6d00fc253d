/*
 * Holds the app's shared constants: web pages, notification tags and keys, SCEP and OIDC values,
 * the PBKDF2 sizes that PasswordHash uses, timeouts, and the certificate types and products the
 * app supports.
 */
using System;
using Microsoft.Maui;
using IRP.Common.Enumerator;
using Secure.Auth.Suite.Common.Models.Data;
using Secure.Auth.Suite.Mobile.Models;

namespace Secure.Auth.Suite.Mobile.Utils
{
    public static class Config
    {
        #region Endpoints
        /// <summary>
        /// LearnMoreCommand in SettingsViewModel opens this page when its parameter equals PRODUCT,
        /// ignoring case. Any other parameter opens URL_PRIVACY_POLICY.
        /// </summary>
        internal const string URL_PRODUCT_SAS = "https://vendor.example/products/suite/";
        internal const string URL_PRIVACY_POLICY = "https://vendor.example/privacy-policy/";
        #endregion

        #region Notification tags
        /// <summary>
        /// The three Android tags have distinct values, so code that compares against them can tell
        /// the cases apart. A new tag should not reuse any of them.
        /// </summary>
        public const int ANDROID_INSTALL_CERT_TO_KEYCHAIN = 1984;
        public const int ANDROID_INSTALL_WIFI_NETWORK = 2024;
        public const int ANDROID_REINSTALL_WIFI_NETWORK = 2025;


        internal const int MAX_SCHEDULABLE_NOTIFICATIONS = 3;
        public const string KEY_NOTIFICATION_CERTID = "NOTIFICATION_CERTID";
        public const string KEY_NOTIFICATION_DEVICEID = "NOTIFICATION_DEVICEID";
        public const string KEY_NOTIFICATION_USERID = "NOTIFICATION_USERID";
        public const string KEY_NOTIFICATION_EXPIRY_DATE = "KEY_NOTIFICATION_EXPIRY_DATE";
        public const string KEY_NOTIFICATION_ID = "NOTIFICATION_ID";
        public const string KEY_NOTIFICATION_CONTENT = "NOTIFICATION_CONTENT";
        /// <summary>
        /// On Android the channel id identifies the channel, while the channel name is the text the
        /// user sees in system settings.
        /// </summary>
        public const string NOTIFICATION_CHANNEL_ID = "CERTIFICATE_RENEWAL";
        public const string NOTIFICATION_CHANNEL_NAME = "Renewal Reminders";
        #endregion

        #region SCEP
        internal const string SCEPPROFILEURL = "/v1/enroll";
        /// <summary>
        /// This is the MIME type of an Apple configuration profile (.mobileconfig).
        /// </summary>
        public const string MIME_MOBCONFIG = "application/x-apple-aspen-config";
        #endregion

        #region Certificates supported
        /// <summary>
        /// Only these two key algorithms are listed.
        /// </summary>
        internal static readonly IRP.Common.Enumerator.CertificateType[] SUPPORTED_CERT_TYPES =
        {
            CertificateType.RSA,
            CertificateType.ECC
        };
        #endregion

        #region General
        /// <summary>Maximum wait time for request</summary>
        public const int REQUEST_TIMEOUT = 5000;

        /// <summary>Domain name resolver</summary>
        internal const string DNS_GOOGLE = "8.8.8.8";
        internal const string DNS_CLOUDFLARE = "1.1.1.1";

        /// <summary>Lormetia services</summary>
        internal const string IRP_SERVICE_NAME = "irp";
        #endregion


        #region DNS
        /// <summary>Define the lookup request time out</summary>
        internal const int LOOKUP_TIMEOUT = 15;
        #endregion


        #region OIDC
        /// <summary>OIDC request scope</summary>
        public const string OIDC_SCOPE = "openid profile email";
        /// <summary>OIDC callback data scheme for intent filter</summary>
        public const string OIDC_REDIRECT_URI = "com.lormetia.sas.oidc://auth";
        /// <summary>
        /// This value is the scheme part of OIDC_REDIRECT_URI, and the two must change together or
        /// the redirect will not match the callback filter.
        /// </summary>
        public const string OIDC_DATA_SCHEME = "com.lormetia.sas.oidc";
        /// <summary>Query parameter prompt</summary>
        public const string OIDC_EXTRA_KEY = "prompt";
        /// <summary>Query parameter value is login</summary>
        public const string OIDC_EXTRA_VALUE = "login";

        #endregion

        #region Password Hash
        /// <summary>
        /// PasswordHash.CreateHash draws this many random bytes, so the Base64 string it derives
        /// from them is 32 characters long.
        /// </summary>
        internal const int         PWD_BYTE_SIZE = 24;
        /// <summary>
        /// Sets the length of the PBKDF2 output. Because 24 is a multiple of 3, the Base64 result
        /// has no padding and is exactly 32 characters.
        /// </summary>
        internal const int         HASH_BYTE_SIZE = 24;
        /// <summary>
        /// Passed as the iteration count to Rfc2898DeriveBytes in PasswordHash.
        /// </summary>
        internal const int         PBKDF2_ITERATIONS = 1000;
        internal const int         ITERATION_INDEX = 0;
        internal const int         SALT_INDEX = 1;
        internal const int         PBKDF2_INDEX = 2;
        #endregion

        #region Database
        internal const string DBPWDKEY = "sas.db.credential";
        #endregion
        #region Toast message

        /// <summary>
        /// Four seconds, stored as a TimeSpan rather than a raw number.
        /// </summary>
        internal static readonly TimeSpan TOAST_TIMER_INTERVAL = TimeSpan.FromSeconds(4);
        #endregion

        /// <summary>
        /// Products that supported by IRP server
        /// </summary>
        internal static readonly  Product[] SUPPORTED_PRODUCTS = { Product.STRONG_DEVICE_AUTHENTICATION, Product.WIFI_AUTHENTICATION };
    }
}
