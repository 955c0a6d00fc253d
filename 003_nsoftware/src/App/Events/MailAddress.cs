/*
 * Wraps the mail library's address type with a parse method that changes the stored alias and
 * address only when parsing succeeds, next to a table of mail error codes.
 */
namespace App.Events
{
    internal class MailAddress : SBMIME.TElMailAddress
    {
        public bool TryParse(string value)
        {
            string alias = BindingHelper.EmptyString();
            string address = BindingHelper.EmptyString();
            // Parsing goes into locals first, so a failed parse leaves the current fAddress and
            // fAlias untouched; on success both fields are replaced together.
            bool parsed = ParseMail(value, ref alias, ref address);
            if (!parsed)
            {
                return parsed;
            }
            fAddress = address;
            fAlias = alias;
            return parsed;
        }

        public MailAddress()
        {
        }

        public MailAddress(string alias, string address) : base(alias, address)
        {
        }
    }

    public class MailErrorCodes
    {
        public const int SB_ERROR_MAIL_ASSEMBLY_FAILED = 22020097;
        public const int SB_ERROR_MAIL_PARSING_FAILED = 22020098;
        public const int SB_ERROR_MAIL_NO_DECRYPTION_CERTIFICATE = 22020099;
    }
}
