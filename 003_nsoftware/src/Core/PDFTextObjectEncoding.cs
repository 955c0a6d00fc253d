/*
 * Text object encoding codes: Default is zero, then UTF-16 and Raw.
 */
namespace Core
{
    [ClassName("PDFTextObjectEncoding")]
    public class PDFTextObjectEncoding
    {
        public const int Default = 0;
        public const int Utf16 = 1;
        public const int Raw = 2;
    }
}
