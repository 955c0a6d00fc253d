/*
 * Signature type codes 0 to 3: standard, visible, invisible or certified.
 */
namespace Core
{
    [ClassName("PDFSignatureTypes")]
    public class PDFSignatureTypes
    {
        public const int Standard = 0;
        public const int Visible = 1;
        public const int Invisible = 2;
        public const int Certified = 3;
    }
}
