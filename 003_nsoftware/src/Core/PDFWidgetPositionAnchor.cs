/*
 * Anchor codes 0 to 5, three to a row: the top row from left to right, then the center row from
 * left to right.
 */
namespace Core
{
    [ClassName("PDFWidgetPositionAnchor")]
    public class PDFWidgetPositionAnchor
    {
        public const int TopLeft = 0;
        public const int TopCenter = 1;
        public const int TopRight = 2;
        public const int CenterLeft = 3;
        public const int Center = 4;
        public const int CenterRight = 5;
    }
}
