/*
 * Records a file's expected and actual hash with a pass flag fixed at construction, and formats
 * them as a fixed-width row.
 */
namespace XWData
{
    public class ValidationResult
    {
        public string Filename      { get; }
        public string ExpectedHash  { get; }
        public string ActualHash    { get; }
        public bool ValidatedOK     { get; }
        public string Comment       { get; }

        public ValidationResult(string fname, string expectedHash, string actualHash, string comment)
        {
            Filename        = fname;
            ExpectedHash    = expectedHash;
            ActualHash      = actualHash;
            // Ordinal, case-sensitive equality: hashes differing only in letter case fail.
            ValidatedOK     = ActualHash == ExpectedHash;
            Comment         = comment;
        }

        public override string ToString()
        {
            // PadRight never truncates, so longer values shift later columns; null fields throw
            // here.
            return Filename.PadRight(80) + ExpectedHash.PadRight(50) + ActualHash.PadRight(50) + ValidatedOK.ToString().PadRight(15) + Comment;
        }
    }
}
