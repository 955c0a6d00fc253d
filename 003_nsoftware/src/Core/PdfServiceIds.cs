/*
 * Service IDs that count up from the base value 2048, one step each for signature, signer,
 * verifier, permissions, encryptor and decryptor.
 */
namespace Core
{
    public class PdfServiceIds
    {
        public const int SB_SA_ID_PDF_BASE = 2048;
        public const int SB_SA_ID_PDF_SIGNATURE = 2049;
        public const int SB_SA_ID_PDF_SIGNER = 2050;
        public const int SB_SA_ID_PDF_VERIFIER = 2051;
        public const int SB_SA_ID_PDF_PERMISSIONS = 2052;
        public const int SB_SA_ID_PDF_ENCRYPTOR = 2053;
        public const int SB_SA_ID_PDF_DECRYPTOR = 2054;
    }
}
