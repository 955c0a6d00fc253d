/*
 * Integer codes for the encryption type: None is zero, then RC4 and AES.
 */
namespace Core
{
    [ClassName("PDFEncryptionType")]
    public class PDFEncryptionType
    {
        public const int None = 0;
        public const int RC4 = 1;
        public const int AES = 2;
    }
}
