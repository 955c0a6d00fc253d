/*
 * Declares compile-time constants: one string key for custom parameters and a set of integer
 * identifiers sorted by name prefix, for other code to compare against. Neither class holds state
 * or logic.
 */
namespace Core {
    /// <summary>
    /// The only member besides the empty constructor is a const, which callers read through the
    /// type name, so an instance carries no data.
    /// </summary>
    public class CustomParameterNames {
        public const string SB_DC_NEO_CUSTOM_PARAMETERS = "neocps";
        public CustomParameterNames() {
        }
    }

    /// <summary>
    /// Const values are copied into calling assemblies at compile time, so callers must be rebuilt
    /// when any value here changes.
    /// </summary>
    public class PkiIdentifiers {
        /// <summary>
        /// Every other identifier in this class is above this base, starting at 257.
        /// </summary>
        public const int SB_SA_ID_PKI_BASE = 256;
        public const int SB_SA_ID_PKI_CERTIFICATE = 257;
        public const int SB_SA_ID_PKI_CERTIFICATEREQUEST = 258;
        public const int SB_SA_ID_PKI_CERTIFICATECONVERTER = 259;
        public const int SB_SA_ID_PKI_CERTIFICATEMANAGER = 260;
        public const int SB_SA_ID_PKI_CERTIFICATEGENERATOR = 261;
        public const int SB_SA_ID_PKI_CERTIFICATEEXTENSION = 261;
        public const int SB_SA_ID_PKI_CERTIFICATESTORAGE = 262;
        public const int SB_SA_ID_PKI_CRL = 263;
        public const int SB_SA_ID_PKI_OCSPRESPONSE = 264;
        public const int SB_SA_ID_PKI_CERTIFICATEVALIDATOR = 265;
        public const int SB_SA_ID_PKI_CRLMANAGER = 266;
        public const int SB_SA_ID_PKI_OCSPMANAGER = 267;

        public const int SB_SA_ID_PKI_SIGNATUREATTRIBUTE = 276;
        public const int SB_SA_ID_PKI_MESSAGESIGNER = 277;
        public const int SB_SA_ID_PKI_MESSAGEVERIFIER = 278;
        public const int SB_SA_ID_PKI_MESSAGEENCRYPTOR = 279;
        public const int SB_SA_ID_PKI_MESSAGEDECRYPTOR = 280;
        public const int SB_SA_ID_PKI_CADESSIGNER = 281;
        public const int SB_SA_ID_PKI_CADESVERIFIER = 282;

        public const int SB_SA_ID_PKI_CRLENTRYINFO = 283;

        /// <summary>
        /// These user and external-crypto identifiers lack the PKI prefix but use the same
        /// numbering.
        /// </summary>
        public const int SB_SA_ID_USER_ACCOUNT = 284;
        public const int SB_SA_ID_USER_MANAGER = 285;

        public const int SB_SA_ID_EXTERNALCRYPTO = 286;

        public const int SB_SA_ID_PKI_MESSAGETIMESTAMPER = 287;
        public const int SB_SA_ID_PKI_MESSAGETIMESTAMPVERIFIER = 288;

        public const int SB_SA_ID_PKI_MESSAGECOMPRESSOR = 288;
        public const int SB_SA_ID_PKI_MESSAGEDECOMPRESSOR = 288;
    }
}
