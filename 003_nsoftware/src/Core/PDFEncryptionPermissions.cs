/*
 * Permission flags, each a distinct power of two, so several can be combined with bitwise OR into
 * one int; for example, Print plus Copy gives 5.
 */
namespace Core
{
    [ClassName("PDFEncryptionPermissions")]
    public class PDFEncryptionPermissions
    {
        public const int Print = 1;
        public const int Modify = 2;
        public const int Copy = 4;
        public const int ModifyAnnotations = 8;
        public const int FillForms = 16;
        public const int ExtractAccessibility = 32;
        public const int Assemble = 64;
        public const int PrintHighQuality = 128;
    }
}
