/*
 * Extends a mail address type with a parse step that splits text into alias and address, keeping
 * both on the instance only when parsing succeeds.
 */
namespace App.Items
{
    internal class ParsedMailAddress : SBMIME.TElMailAddress
    {
        public bool TryParseAddress(string mailText)
        {
            ParsedMailAddress self = this;
            string alias = ApiHelper._cWb();
            string address = ApiHelper._cWb();
            bool parsed = self.ParseMail(mailText, ref alias, ref address);
            // Failure leaves both stored fields unchanged.
            if (!parsed)
            {
                return parsed;
            }
            fAddress = address;
            fAlias = alias;
            return parsed;
        }

        public ParsedMailAddress() { }
        public ParsedMailAddress(string address, string alias) : base(address, alias) { }
    }
}
