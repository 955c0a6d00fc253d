/*
 * Codes 0 to 3 for the changes a signature allows, from None up to Any.
 */
namespace Core
{
    [ClassName("PDFSignatureAllowedChange")]
    public class PDFSignatureAllowedChange
    {
        public const int None = 0;
        public const int FormFill = 1;
        public const int Annotate = 2;
        public const int Any = 3;
    }
}
