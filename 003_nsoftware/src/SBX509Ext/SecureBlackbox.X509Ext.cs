/*
 * Enumerates the general-name kinds an X.509 extension entry can hold, with an unknown value and a
 * permanent-identifier value.
 */
namespace SBX509Ext
{
    public enum TSBGeneralName
    {
        gnRFC822Name = 0,
        gnDNSName = 1,
        gnDirectoryName = 2,
        gnEdiPartyName = 3,
        gnUniformResourceIdentifier = 4,
        gnIPAddress = 5,
        gnRegisteredID = 6,
        gnOtherName = 7,
        gnUnknown = 8,
        gnPermanentIdentifier = 9,
    }
}
