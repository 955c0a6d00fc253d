/*
 * Widget background style codes: None is zero, then Border and Filled.
 */
namespace Core
{
    [ClassName("PDFWidgetBackgroundStyle")]
    public class PDFWidgetBackgroundStyle
    {
        public const int None = 0;
        public const int Border = 1;
        public const int Filled = 2;
    }
}
