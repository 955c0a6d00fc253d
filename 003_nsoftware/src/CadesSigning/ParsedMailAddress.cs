/*
 * Wraps the mail address type so a string can be parsed into this instance, filling the inherited
 * alias and address fields only on success.
 */
using SBMIME;

namespace CadesSigning
{
    internal class ParsedMailAddress : TElMailAddress
    {
        public bool TryParse(string text)
        {
            ParsedMailAddress self = this;
            string alias = ErrorUtils._MbC();
            string address = ErrorUtils._MbC();
            // If parsing fails, the existing fields stay untouched.
            if (!self.ParseMail(text, ref alias, ref address))
            {
                return false;
            }
            self.fAddress = address;
            self.fAlias = alias;
            return true;
        }

        public ParsedMailAddress()
        {
        }

        public ParsedMailAddress(string alias, string address) : base(alias, address)
        {
        }
    }
}
