/*
 * Gathers constants and small helpers shared across the SSH client's partial __Global class. The
 * only mutable shared state is the static tick counter, which TickCounter raises by one per call.
 * AuthTypeNames and AuthTypeConsts are parallel tables read by the same index, so their order and
 * length must stay in step with AuthTypeCount.
 */
using System;
using SBUtils;
using SBConstants;
using SBASN1;
using SBASN1Tree;
using SBRandom;
using SBSSHCommon;
using SBStrUtils;
using SBMD;
using SBMath;
using SBCryptoProv;
using SBHashFunction;
using SBSymmetricCrypto;
using SBRDN;
using SBX509;
using SBPKCS7;
using SBPKCS10;
using SBPGPUtils;
using SBPGPKeys;
using SBCustomCertStorage;
using SBStrUtils;

namespace SBSSHClient
{
public static partial class __Global
{
    /// <summary>
    /// These alias the enum members as constants so code in this namespace can use the short names
    /// directly.
    /// </summary>
    public const TSSHClientState
        csBefore = TSSHClientState.csBefore,
        csIdentificationLineReceived = TSSHClientState.csIdentificationLineReceived,
        csIdentificationLineSent = TSSHClientState.csIdentificationLineSent;
    
    public const TSBSSHCertAuthMode
        camAuto = TSBSSHCertAuthMode.camAuto,
        camStandard = TSBSSHCertAuthMode.camStandard,
        camTectia = TSBSSHCertAuthMode.camTectia,
        camRawPublicKey = TSBSSHCertAuthMode.camRawPublicKey;

    public const int SSH_OPEN_ADMINISTRATIVELY_PROHIBITED = 1;

    /// <summary>
    /// Equals the length of both AuthTypeNames and AuthTypeConsts, which hold seven entries each.
    /// </summary>
    public const int AuthTypeCount = 7;

    /// <summary>
    /// These are fixed text constants identifying particular server software, each made by casting
    /// a string to TByteArrayConst.
    /// </summary>
    internal static readonly SBConstants.TByteArrayConst TECTIA_ID = (SBConstants.TByteArrayConst)"SSH Secure Shell";
    internal static readonly SBConstants.TByteArrayConst TECTIA_ID2 = (SBConstants.TByteArrayConst)"SSH Tectia Server";
    internal static readonly SBConstants.TByteArrayConst FREESSHD_ID = (SBConstants.TByteArrayConst)"WeOnlyDo";
    internal static readonly SBConstants.TByteArrayConst TECTIA_ES_ID = (SBConstants.TByteArrayConst)"SSH Secure Shell Toolkit";
    internal static readonly SBConstants.TByteArrayConst FRESSH_ID = (SBConstants.TByteArrayConst)"FreSSH";
    internal static readonly SBConstants.TByteArrayConst GLOBALSCAPESSH_ID = (SBConstants.TByteArrayConst)"GlobalScape";
    internal static readonly SBConstants.TByteArrayConst OPENSSH_ID = (SBConstants.TByteArrayConst)"OpenSSH";
    internal static readonly SBConstants.TByteArrayConst MIKROTIK29_ID = (SBConstants.TByteArrayConst)"Mikrotik_v2.9";
    internal static readonly SBConstants.TByteArrayConst WSFTP_ID = (SBConstants.TByteArrayConst)"WS_FTP";
    internal static readonly SBConstants.TByteArrayConst MODSFTP_ID = (SBConstants.TByteArrayConst)"mod_sftp/0.9";
    internal static readonly SBConstants.TByteArrayConst PMPSERVER_ID = (SBConstants.TByteArrayConst)"PMP SCP Server";
    internal static readonly SBConstants.TByteArrayConst ZSERVER_ID = (SBConstants.TByteArrayConst)"zFTPServer";
    internal static readonly SBConstants.TByteArrayConst F7U12_ID = (SBConstants.TByteArrayConst)"f7u12";
    internal static readonly SBConstants.TByteArrayConst FServU_ID = (SBConstants.TByteArrayConst)"Serv-U_";
    internal static readonly SBConstants.TByteArrayConst MAVERICK_ID = (SBConstants.TByteArrayConst)"Maverick_SSHD";
    internal static readonly SBConstants.TByteArrayConst APACHE_ID = (SBConstants.TByteArrayConst)"APACHE-SSHD";
    internal static readonly SBConstants.TByteArrayConst CISCO_ID = (SBConstants.TByteArrayConst)"Cisco";
    internal static readonly SBConstants.TByteArrayConst CRUSHFTPSSHD_ID = (SBConstants.TByteArrayConst)"CrushFTPSSHD";

    /// <summary>
    /// Entry i pairs with AuthTypeConsts[i]. "publickey" appears twice, at index 3 with flag 2 and
    /// at index 6 with flag 128, so a name alone does not select a single flag.
    /// </summary>
    internal static readonly string[] AuthTypeNames = new string[] { "gssapi-keyex", "gssapi-with-mic", "keyboard-interactive", "publickey", "password", "hostbased", "publickey" };

    /// <summary>
    /// Each value is a distinct power of two, so flags can be combined into one mask; for example,
    /// password (4) with publickey (2) gives 6.
    /// </summary>
    internal static readonly int[] AuthTypeConsts = new int[] { 64, 32, 16, 2, 4, 8, 128 };

    internal static long G_TickCounter = 0L;

    internal static void TickCounter()
    {
        G_TickCounter++;
    }

    internal static byte[] HashMD5(byte[] Buffer)
    {
        // Built from a numeric algorithm identifier with no crypto provider.
        SBHashFunction.TElHashFunction HashFunction = new SBHashFunction.TElHashFunction(28930, (SBCryptoProv.TElCustomCryptoProvider)null);
        try
        {
            HashFunction.Update(Buffer);
            return HashFunction.Finish();
        }
        finally
        {
            // The finally block frees the hash object even if Update or Finish throws; FreeAndNil
            // needs an object reference, hence the local.
            object HashObj = HashFunction;
            SBUtils.__Global.FreeAndNil(ref HashObj);
        }
    }

    internal static int Max(int A, int B)
    {
        return A >= B ? A : B;
    }
}
}
