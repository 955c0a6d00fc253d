/*
 * Wraps one string so it can be carried and cloned as a record. The parameterless constructor
 * stores an empty string rather than null.
 */
namespace FtpClient
{
    /// <summary>
    ///  Holds a single text value.
    /// </summary>
    internal sealed class TextValue2 : CloneableRecord
    {
        private string cookie;

        public TextValue2(string cookie)
        {
            this.cookie = cookie;
        }

        public TextValue2()
        {
            cookie = "";
        }

        public string GetText()
        {
            return cookie;
        }

        public override object Clone()
        {
            return MemberwiseClone();
        }
    }
} // end of package
