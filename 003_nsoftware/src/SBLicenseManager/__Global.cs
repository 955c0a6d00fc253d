/*
 * Holds one string constant whose text reports a failure to read a license key.
 */
namespace SBLicenseManager
{
    public static class __Global
    {
        public const string SFailedToReadLicenseKey = "Failed to read license key";

    }
    
}
