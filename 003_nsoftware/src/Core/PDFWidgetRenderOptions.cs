/*
 * Render option flags, each a distinct power of two that can be combined by OR; None is zero, and
 * Border plus Caption gives 5.
 */
namespace Core
{
    [ClassName("PDFWidgetRenderOptions")]
    public class PDFWidgetRenderOptions
    {
        public const int None = 0;
        public const int Border = 1;
        public const int Background = 2;
        public const int Caption = 4;
        public const int Icon = 8;
        public const int Value = 16;
        public const int Focus = 32;
    }
}
