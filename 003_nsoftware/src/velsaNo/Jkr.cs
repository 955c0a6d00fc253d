/*
 * Maps the names SHA1, SHA256 and SHA512, compared with StringEquals and the flag true, to their
 * digest constants. Any other name raises an error through aT.Ed with its own code.
 */
using aN;
namespace velsaNo
{
    public class Jkr
    {
        const int DigestSha1=29441;
        const int DigestSha256=29443;
        const int DigestSha512=29445;
        public static int L(string a)
        {
            int b=DigestSha1;
            if (SBStrUtils.__Global.StringEquals(a,"SHA1",true)) b=DigestSha1; else if (SBStrUtils.__Global.StringEquals(a,"SHA256",true)) b=DigestSha256; else if (SBStrUtils.__Global.StringEquals(a,"SHA512",true)) b=DigestSha512; else aT.Ed(1048577,"Unsupported hash algorithm");
            return b;
        }
        public Jkr()
        {
        }
    }
}
