/*
 * Turns SSH message numbers into readable names for output, and tests whether an int belongs to
 * one fixed set of codes. Both methods are static, share no state and can be called in any order.
 */
namespace SBSSHConstants
{
  public partial class __Global
  {
    /// <summary>
    /// Looks up the code in a switch and returns its name. Some numbers are reused by more than one
    /// key-exchange or authentication method, so those cases return every matching name joined by
    /// slashes; the caller cannot tell from the number alone which one was meant. For example, 31
    /// yields five names.
    /// </summary>
    public static string GetSSHPacketNameByCode(int Code)
    {
        switch(Code)
        {
          case 1: return "SSH2_MSG_DISCONNECT";
          case 2: return "SSH2_MSG_IGNORE";
          case 3: return "SSH2_MSG_UNIMPLEMENTED";
          case 4: return "SSH2_MSG_DEBUG";
          case 5: return "SSH2_MSG_SERVICE_REQUEST";
          case 6: return "SSH2_MSG_SERVICE_ACCEPT";
          case 20: return "SSH2_MSG_KEXINIT";
          case 21: return "SSH2_MSG_NEWKEYS";
          case 30: return "SSH2_MSG_KEXDH_INIT/SSH2_MSG_KEXRSA_PUBKEY/SSH2_MSG_KEX_ECDH_INIT/SSH_MSG_KEXGSS_INIT";
          case 31: return "SSH2_MSG_KEXDH_REPLY/SSH2_MSG_KEXRSA_SECRET/SSH2_MSG_KEX_ECDH_REPLY/SSH2_MSG_KEX_DH_GEX_GROUP/SSH_MSG_KEXGSS_CONTINUE";
          case 32: return "SSH2_MSG_KEX_DH_GEX_INIT/SSH2_MSG_KEXRSA_DONE/SSH_MSG_KEXGSS_COMPLETE";
          case 33: return "SSH2_MSG_KEX_DH_GEX_REPLY/SSH_MSG_KEXGSS_HOSTKEY";
          case 34: return "SSH2_MSG_KEX_DH_GEX_REQUEST/SSH_MSG_KEXGSS_ERROR";
          case 40: return "SSH_MSG_KEXGSS_GROUPREQ";
          case 41: return "SSH_MSG_KEXGSS_GROUP";
          case 50: return "SSH2_MSG_USERAUTH_REQUEST";
          case 51: return "SSH2_MSG_USERAUTH_FAILURE";
          case 52: return "SSH2_MSG_USERAUTH_SUCCESS";
          case 53: return "SSH2_MSG_USERAUTH_BANNER";
          // Code 60 has four meanings, depending on the authentication method in progress.
          case 60: return "SSH2_MSG_USERAUTH_PK_OK/SSH2_MSG_USERAUTH_INFO_REQUEST/SSH2_MSG_USERAUTH_PASSWD_CHANGEREQ/SSH_MSG_USERAUTH_GSSAPI_RESPONSE";
          case 61: return "SSH2_MSG_USERAUTH_INFO_RESPONSE/SSH_MSG_USERAUTH_GSSAPI_TOKEN";
          case 63: return "SSH_MSG_USERAUTH_GSSAPI_EXCHANGE_COMPLETE";
          case 64: return "SSH_MSG_USERAUTH_GSSAPI_ERROR";
          case 65: return "SSH_MSG_USERAUTH_GSSAPI_ERRTOK";
          case 66: return "SSH_MSG_USERAUTH_GSSAPI_MIC";
          case 80: return "SSH2_MSG_GLOBAL_REQUEST";
          case 81: return "SSH2_MSG_REQUEST_SUCCESS";
          case 82: return "SSH2_MSG_REQUEST_FAILURE";
          case 90: return "SSH2_MSG_CHANNEL_OPEN";
          case 91: return "SSH2_MSG_CHANNEL_OPEN_CONFIRMATION";
          case 92: return "SSH2_MSG_CHANNEL_OPEN_FAILURE";
          case 93: return "SSH2_MSG_CHANNEL_WINDOW_ADJUST";
          case 94: return "SSH2_MSG_CHANNEL_DATA";
          case 95: return "SSH2_MSG_CHANNEL_EXTENDED_DATA";
          case 96: return "SSH2_MSG_CHANNEL_EOF";
          case 97: return "SSH2_MSG_CHANNEL_CLOSE";
          case 98: return "SSH2_MSG_CHANNEL_REQUEST";
          case 99: return "SSH2_MSG_CHANNEL_SUCCESS";
          case 100: return "SSH2_MSG_CHANNEL_FAILURE";
          // Any code not listed, such as 0, 7 to 19, 62 or a negative number, gets this
          // placeholder instead of an exception.
          default: return "SSH2_MSG_<UNKNOWN>";
        }
    }

    /// <summary>
    /// Returns true for 46 to 49, for 54 to 60, and for the four SSH2_MSG_USERAUTH_* constants
    /// named in the expression. Any other code gives false.
    /// </summary>
    public static bool IsOpenSSHCertAlgorithm(int Code)
    {
        return Code == 46 ||
                Code == 47 ||
                Code == 48 ||
                Code == 49 ||
                Code == SSH2_MSG_USERAUTH_REQUEST ||
                Code == SSH2_MSG_USERAUTH_FAILURE ||
                Code == SSH2_MSG_USERAUTH_SUCCESS ||
                Code == SSH2_MSG_USERAUTH_BANNER ||
                Code == 54 ||
                Code == 55 ||
                Code == 56 ||
                Code == 57 ||
                Code == 58 ||
                Code == 59 ||
                Code == 60;
    }

  }
}
