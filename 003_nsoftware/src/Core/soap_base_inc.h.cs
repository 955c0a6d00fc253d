/*
 * Numeric identifiers for SOAP components, numbered in the 920 to 926 range; 922 is not used among
 * them.
 */
namespace Core
{
    public class SoapServiceIds {
        public const int SB_SA_ID_SOAP_BASE               = 920;
        public const int SB_SA_ID_SOAP_QUICK_SIGNER       = 921;
        public const int SB_SA_ID_SOAP_SIGNER             = 923;
        public const int SB_SA_ID_SOAP_VERIFIER           = 924;
        public const int SB_SA_ID_SOAP_CLIENT             = 925;
        public const int SB_SA_ID_SOAP_SIGNATURE          = 926;
    }
}
