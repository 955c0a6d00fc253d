/*
 * Parses a mail string with the inherited ParseMail and copies the resulting alias and address
 * into the base fields only when parsing succeeds.
 */
using System;
using SBUtils;

namespace Collections
{
    internal class MailAddressParser : SBMIME.TElMailAddress
    {
        public bool TryParseAddress(String address)
        {
            MailAddressParser self = this;
            String parsedAlias = CollectionHelper.EmptyString();
            String parsedAddress = CollectionHelper.EmptyString();
            bool parsed = self.ParseMail(address, ref parsedAlias, ref parsedAddress);
            // Returning before the assignments on failure leaves the previously stored address and
            // alias unchanged.
            if (!parsed)
            {
                return parsed;
            }
            fAddress = parsedAddress;
            fAlias = parsedAlias;

            return parsed;
        }

        public MailAddressParser() { }
        public MailAddressParser(String address, String alias) : base(address, alias) { }
    }
}
