/*
 * OTP error and ID constants, plus a lookup from a hash algorithm name to its library ID.
 */
namespace App.Events
{
    public class OtpErrorCodes
    {
        public const int SB_ERROR_OTP_USER_NOT_FOUND = 25165825;
    }

    public class OtpSaIds
    {
        /// <summary>
        /// Base ID 4608; the others follow at base + 1 to base + 4.
        /// </summary>
        public const int SB_SA_ID_OTP_BASE = 4608;
        public const int SB_SA_ID_OTP_USER = 4609;
        public const int SB_SA_ID_OTP_USER_MANAGER = 4610;
        public const int SB_SA_ID_OTP_CLIENT = 4611;
        public const int SB_SA_ID_OTP_SERVER = 4612;
    }

    public class HashAlgorithmMapper
    {
        public static int GetHashAlgorithmId(string name)
        {
            // Starts at the SHA1 ID, so if RaiseError returns for an unsupported name, the caller
            // gets the SHA1 ID.
            int id = 29441;
            if (SBStrUtils.__Global.StringEquals(name, "SHA1", true))
            {
                id = 29441;
            }
            else if (SBStrUtils.__Global.StringEquals(name, "SHA256", true))
            {
                id = 29443;
            }
            else if (SBStrUtils.__Global.StringEquals(name, "SHA512", true))
            {
                id = 29445;
            }
            else
            {
                BindingHelper.RaiseError(1048577, "Unsupported hash algorithm");
            }
            return id;
        }
    }
}
