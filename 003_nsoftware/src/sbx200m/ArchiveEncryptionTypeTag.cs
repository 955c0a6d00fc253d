/*
 * Empty class whose lC attribute names ArchiveEncryptionType, the string the EncryptionType
 * property's lk attribute uses.
 */
namespace sbx200m
{
    [lC("ArchiveEncryptionType")]
    public class ArchiveEncryptionTypeTag
    {
    }
}
