/*
 * Widget image type codes: None is zero, then Icon and Picture.
 */
namespace Core
{
    [ClassName("PDFWidgetImageType")]
    public class PDFWidgetImageType
    {
        public const int None = 0;
        public const int Icon = 1;
        public const int Picture = 2;
    }
}
