/*
 * Adds a TryParse to the SBMIME mail address type; it parses text with the inherited ParseMail and
 * copies the parsed alias and address into the object's fields only when parsing succeeds.
 */
using SBMIME;

namespace App.OfficeEncryption
{
    class ParsedMailAddress : TElMailAddress
    {
        public bool TryParse(string text)
        {
            var mailAddress = this;
            string alias = ThrowHelper._qlc();
            string address = ThrowHelper._qlc();
            var parsed = mailAddress.ParseMail(text, ref alias, ref address);
            // On failure false is returned at once, so fAddress and fAlias keep whatever values
            // they held before.
            if (!parsed)
            {
                return parsed;
            }

            fAddress = address;
            fAlias = alias;
            return parsed;
        }

        public ParsedMailAddress() : base()
        {
        }

        public ParsedMailAddress(string name, string address) : base(name, address)
        {
        }
    }

}
