/*
 * Exposes three string constants whose text equals their names: OTPUser, HOTPUser and TOTPUser.
 */
using SBCustomCertStorage;
using SBOTPServer;
using SBUtils;
using SBX509;

namespace SBOTPServer
{
    public static class __Global
    {
        public const string OTPUser = "OTPUser";
        public const string HOTPUser = "HOTPUser";
        public const string TOTPUser = "TOTPUser";

    }
    
}
