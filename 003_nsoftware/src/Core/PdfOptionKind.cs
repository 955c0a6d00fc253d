/*
 * Option kind codes: Default is zero, then First, Second and Third.
 */
namespace Core
{
    public class PdfOptionKind
    {
        public const int Default = 0;
        public const int First = 1;
        public const int Second = 2;
        public const int Third = 3;
    }
}
