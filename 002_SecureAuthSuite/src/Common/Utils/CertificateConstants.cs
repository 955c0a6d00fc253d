/*
 * Fixed values for building certificate requests: distinguished name attribute keys, a key size,
 * extended key usage OIDs, a SCEP attribute OID and CryptoAPI provider type numbers.
 */
namespace Secure.Auth.Suite.Common.Utils
{
    internal static class CertificateConstants
    {
        /// <summary>
        /// Standard X.500 short names used as keys in a distinguished name string, e.g. CN for the
        /// common name and OU for the organizational unit.
        /// </summary>
        internal const string COMMONNAME      = "CN";
        internal const string LOCALITY        = "L";
        internal const string STATEORPROVINCE = "ST";
        internal const string COUNTRY         = "C";
        internal const string EMAIL           = "E";
        internal const string USERID          = "UID";
        internal const string ORGANIZATION    = "O";
        internal const string ORGANIZATIONUNIT = "OU";
        internal const string SERIALNUMBER    = "SERIALNUMBER";

        /// <summary>
        /// The default key length is 2048 bits.
        /// </summary>
        internal const int    KEY_BITS             = 2048;
        internal const string DEVAUTHPROFILE       = "Device Authentication";
        /// <summary>
        /// These are the extended key usage OIDs for server authentication, client authentication,
        /// email protection and smart card logon.
        /// </summary>
        internal const string EKU_OID_SERVERAUTH   = "1.3.6.1.5.5.7.3.1";
        internal const string EKU_OID_CLIENTAUTH   = "1.3.6.1.5.5.7.3.2";
        internal const string EKU_OID_EMAIL        = "1.3.6.1.5.5.7.3.4";
        internal const string EKU_OID_SCARDAUTH    = "1.3.6.1.4.1.311.20.2.2";
        internal const string P7_OID_TRANSACTIONID = "2.16.840.1.113733.1.9.7";
        /// <summary>
        /// Provider type numbers as CryptoAPI defines them.
        /// </summary>
        internal const int    PROV_RSA_FULL        = 1;
        internal const int    PROV_RSA_AES         = 24;

        internal const string KEYWORD_IDEVID  = "_mDevice";
        internal const string KEYWORD_LDEVID  = "_device";
    }
}
