/*
 * Declares a plain holder for SSH1 session parameters and an instantiable Unit class derived from
 * __Global.
 */
using SBConstants;
using SBASN1;
using SBUtils;
using SBMD;
using SBStrUtils;
using SBMath;
using SBCrypto;
using SBCryptoProv;
using SHA1;
using SBSHA2;
using MD5;
using SHA256;
using SBAEAD;
using SBMAC;
using SBHashFunction;
using SBRSA;
using SBDSA;
using SBWinCertStorage;
using SBX509;
using SBPKCS7;
using SBPGPKeys;
using SBNonceManager;
using SBEdDSA;
using SBReader;
using SBX509Ext;
using SBRandom;
using SBConstants;
using SBStrUtils;

namespace SBSSHCommon
{
    public struct TSSH1Params
    {
        public byte[] SessionID;
        public byte[] SessionKey;
        public int Cipher, Auth;



        /// <summary>
        /// Only an explicit new TSSH1Params() runs this and allocates the 16-byte and 32-byte
        /// buffers; default(TSSH1Params) leaves both arrays null.
        /// </summary>
        public TSSH1Params()
        {
            this.SessionID = new byte[16];
            this.SessionKey = new byte[32];
            this.Cipher = 0;
            this.Auth = 0;
        }
    }

    public class Unit : __Global
    {
        public Unit()
        {
        }
    }

}
