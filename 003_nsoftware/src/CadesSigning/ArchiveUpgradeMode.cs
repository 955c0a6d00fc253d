/*
 * Names four modes with fixed values zero through three.
 */
namespace CadesSigning
{
    public enum ArchiveUpgradeMode
    {
        cuaUpgrade = 0,
        cuaArchiveBaseline = 1,
        cuaArchiveExtended = 2,
        cuaTimestamp = 3,
    }
}
