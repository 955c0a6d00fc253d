/*
 * Empty class whose lC attribute names ArchiveActionType, the string the Action property's lk
 * attribute uses.
 */
namespace sbx200m
{
    [lC("ArchiveActionType")]
    public class ArchiveActionTypeTag
    {
    }
}
