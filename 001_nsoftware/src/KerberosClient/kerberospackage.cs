/*
 * Provides bit-level and cryptographic helpers, reads and writes Kerberos credential caches, and
 * carries length-prefixed Kerberos records over a connection. CredentialCache3 turns cache bytes
 * into TicketInfo records through ParseCache, ReadPrincipal and ReadCredential. Those bytes come
 * from a file, a DIR: directory or a MEMORY: string. It picks the record matching clientName and
 * realm and loads its ticket and session key. SerializeCredential writes one credential back in
 * the version 4 layout that ParseCache reads. KerberosRecordStream prefixes each outgoing record
 * with a 4-byte length, connects to the host and port the cache reports, and reassembles incoming
 * frames per host:port. It hands each complete frame to CredentialCache3.OnDataReceived, which
 * stores it in outputBuffer under the _KMD lock and wakes waiting threads.
 */
using IPWorks.KeyChecks;
using System;
using System.Collections;
using System.Data;
using System.IO;
using System.IO.Compression;
using System.Globalization;
using System.Text;

#pragma warning disable 1591

namespace KerberosClient
{
  /*<summary>Provides basic cryptographic and marshalling functions, such as encryption algorithms, credential cache marshalling, etc.</summary>*/
  internal partial class CredentialCache3 : CredentialCacheBase
  {
    /*<summary>Processes and raises debug events.</summary>*/
    private void LogTraffic(
      int direction,
      string message,
      ParseLogger data)
    {
      ParseLogger entry = new ParseLogger();
      entry._QPh(message);
      // The raw packet bytes, preceded by _lAD, are appended only when logKerberosPackets is set
      // or _IcI() is at least 3; otherwise only the message text is logged.
      if (logKerberosPackets || _IcI() >= 3)
      {
        entry._QPh(_lAD);
        entry._ZdH(data._ZIG());
      }
      // The same text goes out twice: once through WriteLog tagged with the direction, and once as
      // a level-3 Info entry prefixed "Sent " for direction 0 and "Received " for any other value.
      WriteLog(direction, entry._M4C());
      Log(3, (direction == 0 ? "Sent " : "Received ") + entry._M4C(), "Info");
    }

    /*<summary>Fires the log event if the level is enabled.</summary>
   <param name="level">The log level.</param>
   <param name="message">The message to log.</param>
   <param name="category">The log category.</param>*/
    public virtual void Log(
      int level,
      string message,
      string category)
    {
      // Entries above the configured level are dropped; e.g. with _IcI() returning 2, a level-3
      // call returns here while levels 0 to 2 reach WriteEntry.
      if (level > _IcI()) {
        return;
      }
      WriteEntry(level, message, category);
    }
    /// <summary>
    /// KerberosRecordStream.ProcessReceived calls this with each complete frame, after removing its
    /// 4-byte length prefix.
    /// </summary>
    public override void OnDataReceived(
      byte[] data,
      string host,
      int port)
    {
      // Appending and pulsing under the same _KMD lock means a thread waiting on that monitor
      // finds the new bytes in outputBuffer as soon as it wakes.
      lock (_KMD)
      {
        outputBuffer._eMd(data, data.Length);
        PlatformHelper.PulseAll(_KMD);
      }
    }
    /// <summary>
    /// Forwards to config2 only when one is attached; otherwise the message is dropped.
    /// </summary>
    public override void OnMessage(
      int code,
      string message)
    {
      if (config2 != null) {
        config2._hIF(code, message);
      }
    }
    /// <summary>
    /// Direction-tagged traffic entries reach config2 through _Vhc; with no config2 they are
    /// discarded.
    /// </summary>
    public virtual void WriteLog(
      int direction,
      string message)
    {
      if (config2 != null) {
        config2._Vhc(direction, message);
      }
    }
    /// <summary>
    /// Sink for Log, which has already filtered by level, so every entry reaching here is passed on
    /// when config2 is set.
    /// </summary>
    public virtual void WriteEntry(
      int level,
      string message,
      string category)
    {
      if (config2 != null) {
        config2._53G(level, message, category);
      }
    }
    /*<summary>Returns the least common multiple of X and Y.</summary>
   <param name="x">The x.</param>
   <param name="y">The y.</param>
   <returns>The least common multiple of X and Y.</returns>*/
    private static int LeastCommonMultiple(
      int x,
      int y)
    {
      // Euclid's algorithm finds the greatest common divisor, and the product divided by it is the
      // least common multiple.
      int remainder = y;
      int product = x * y;
      // Swaps so x holds the larger value before the first division.
      if (x < y)
      {
        remainder = x;
        x = y;
        y = remainder;
      }
      // Trace for x=4, y=6: after the swap x=6 and y=4; remainders 2 and then 0 leave x=2, and 24
      // / 2 returns 12.
      while (remainder != 0)
      {
        remainder = x % y;
        x = y;
        y = remainder;
      }
      return product / x;
    }
    /*<summary>Adds two bit strings using one's complement addition.</summary>
   <param name="first">The first operand.</param>
   <param name="second">The second operand.</param>
   <param name="length">The operand size in bytes.</param>
   <param name="result">Output value.</param>*/
    private static void OnesComplementAdd(
      byte[] first,
      byte[] second,
      int length,
      ParseLogger result)
    {
      // Bits are numbered from the most significant bit of byte 0 (see IsBitSet), so bit bitCount
      // - 1 is the least significant bit of the last byte, where the addition starts.
      int bitCount = length * 8;
      ParseLogger sum = new ParseLogger();
      result._vQh();
      sum._nP(length, 0);
      int carry = 0;
      // Walks from the lowest bit to the highest so the carry moves toward byte 0; both operands
      // must hold at least length bytes.
      for (int bit = bitCount - 1; bit > -1; bit--)
      {
        int firstBit = IsBitSet(first[bit / 8], bit % 8) ? 1 : 0;
        int secondBit = IsBitSet(second[bit / 8], bit % 8) ? 1 : 0;
        int total = firstBit + secondBit + carry;
        // A total of 0 or 1 writes that value with no carry; a total of 2 leaves the bit as it
        // already is in sum and carries; a total of 3 writes 1 and carries.
        if (total < 2)
        {
          int index = bit / 8;
          SetByteAt(sum, index, SetBit((byte)sum._Vjb(index), bit % 8, total == 1));
          carry = 0;
        }
        else if (total == 2)
        {
          carry = 1;
        }
        else
        {
          int index = bit / 8;
          SetByteAt(sum, index, SetBit((byte)sum._Vjb(index), bit % 8, true));
          carry = 1;
        }
      }
      // One's complement addition folds the final carry back in by adding a same-length value
      // whose last byte is 1; e.g. 0xFF + 0x01 gives 0x00 with a carry, and the second pass yields
      // 0x01.
      if (carry == 1)
      {
        ParseLogger one = new ParseLogger();
        one._nP(bitCount / 8, 0);
        SetByteAt(one, bitCount / 8 - 1, 1);
        // A sum produced with a carry is at most one below all ones, so this second addition
        // cannot carry again and the recursion stops after it.
        OnesComplementAdd(sum._ZIG(), one._ZIG(), sum._mkB(), result);
      }
      else
      {
        result._BHe(sum._ZIG(), sum._mkB());
      }
    }
    /*<summary>Rotates the bits of the input by the given number of positions.</summary>
   <param name="input">The input.</param>
   <param name="length">The output size in bytes.</param>
   <param name="shift">The number of bit positions.</param>
   <param name="output">The output.</param>*/
    private static void RotateBits(
      ParseLogger input,
      int length,
      int shift,
      ParseLogger output)
    {
      output._vQh();
      output._nP(length, 0);
      int bitCount = length * 8;
      // Input bit i lands at (i + shift) mod bitCount; with bit 0 as the most significant bit this
      // rotates right, e.g. length 1 and shift 1 turn 0x81 into 0xC0.
      for (int bit = 0; bit < bitCount; bit++)
      {
        bool value = IsBitSet((byte)input._Vjb(bit / 8), bit % 8);
        // shift is expected to be non-negative; the modulo wraps larger shifts, so a shift of
        // exactly bitCount returns the input unchanged.
        int target = (bit + shift) % bitCount;
        int index = target / 8;
        SetByteAt(output, index, SetBit((byte)output._Vjb(index), target % 8, value));
      }
    }
    /*<summary>Encrypts the data with the specified algorithm.</summary>
   <param name="key">The key.</param>
   <param name="data">The input data.</param>
   <param name="mode">The mode.</param>
   <param name="keyBits">Key length in bits.</param>
   <param name="algorithm">The algorithm.</param>
   <param name="output">Encrypted data.</param>*/
    private static void Encrypt(
      ParseLogger key,
      ParseLogger data,
      int mode,
      int keyBits,
      string algorithm,
      ParseLogger output)
    {
      try
      {
        // CertificateSigner._CjA receives the key length in bytes, e.g. keyBits 256 is passed as
        // 32.
        output._Pw(CertificateSigner._CjA(
          algorithm,
          key._ZIG(),
          data._ZIG(),
          mode,
          keyBits / 8));
      }
      catch (System.Security.Cryptography.CryptographicException ex)
      {
        // Cryptographic failures reach callers as a MailException wrapping the original exception.
        throw new MailException(ex);
      }
    }
    /*<summary>Derives a key from the input.</summary>
   <param name="algorithm">The algorithm ID.</param>
   <param name="key">The key.</param>
   <param name="input">The input.</param>
   <param name="output">The output.</param>*/
    private static void StringToKey(
      string algorithm,
      ParseLogger key,
      ParseLogger input,
      ParseLogger output)
    {
      output._Pw(CertificateSigner._gSe(algorithm, key._ZIG(), input._ZIG()));
    }
    /*<summary>Hashes the input with the specified algorithm.</summary>
   <param name="algorithm">The algorithm.</param>
   <param name="input">The input.</param>
   <param name="output">The output.</param>*/
    private static void HashPassword(
      string algorithm,
      ParseLogger input,
      ParseLogger output)
    {
      output._Pw(CertificateSigner._iMH(algorithm, input._ZIG()));
    }
    /*<summary>Generates a random positive 32-bit nonce.</summary>
   <param name="nonce">The output buffer.</param>*/
    private static void GenerateNonce(
      ParseLogger nonce)
    {
      nonce._vQh();
      nonce._bxh(CertificateSigner._1Ec(4));
      // Masking the first byte with 127 clears its top bit, so the four bytes read as a big-endian
      // 32-bit integer are never negative; e.g. 0xF3 becomes 0x73.
      SetByteAt(nonce, 0, (byte)(nonce._Vjb(0) & 127));
    }
    /*<summary>Returns whether the bit at the position is set.</summary>
   <param name="value">Input.</param>
   <param name="position">Position.</param>*/
    private static bool IsBitSet(
      byte value,
      int position)
    {
      // Position p tests mask 1 << (7 - p), so position 0 is the most significant bit (0x80) and
      // position 7 the least (0x01).
      return (value & 1 << 8 - (position + 1)) != 0;
    }
    /*<summary>Sets or clears the bit at the position.</summary>
   <param name="value">Old value.</param>
   <param name="position">Position.</param>
   <param name="set">Value.</param>*/
    private static byte SetBit(
      byte value,
      int position,
      bool set)
    {
      if (set)
      {
        // Setting ORs in the mask; clearing XORs only when the bit is currently set, so clearing
        // an already clear bit returns the value unchanged.
        return (byte)(((int)value) | 1 << 8 - (position + 1));
      }
      if (!IsBitSet(value, position))
      {
        return value;
      }
      return (byte)(((int)value) ^ 1 << 8 - (position + 1));
    }
    /*<summary>Clones the given state.</summary>
   <param name="state">The state.</param>*/
    private static Asn1Detector CloneState(
      Asn1Detector state)
    {
      return state._y6f();
    }
    /*<summary>Reads a big-endian 32-bit integer from the first four bytes of the input.</summary>
   <param name="data">The input.</param>
   <returns>The integer value.</returns>*/
    private static int ReadInt32BigEndian(
      ParseLogger data)
    {
      // Each byte is masked to 0..255 before shifting; bytes 00 00 01 02 give 258, and a first
      // byte of 0x80 or more gives a negative result. At least four bytes are required.
      return 0 + ((data._Vjb(0) & 255) << 24) + ((data._Vjb(1) & 255) << 16) + ((data._Vjb(2) & 255) << 8) + (data._Vjb(3) & 255);
    }
    /*<summary>Convert to bytes.</summary>
   <param name="value">The number.</param>
   <param name="bigEndian">The bigEndian bool.</param>
   <param name="output">The output buffer.</param>*/
    private static void WriteUInt32(
      uint value,
      bool bigEndian,
      ParseLogger output)
    {
      output._vQh();
      output._nP(4, 0);
      // Byte i of the output receives bits 8i to 8i+7 of value, so 0x01020304 becomes 01 02 03 04
      // when bigEndian is true and 04 03 02 01 otherwise.
      for (int i = 0; i < 4; i++)
      {
        SetByteAt(output, bigEndian ? 3 - i : i, (byte)(value >> i * 8));
      }
    }
    /*<summary>Converts the IANA-assigned identifier to the corresponding enhanced encryption type string.</summary>
   <param name="etype">The IANA-assigned identifier.</param>
   <returns>The corresponding enhanced encryption type string.</returns>*/
    private static string GetEncryptionTypeName(
      int etype)
    {
      // The ids and names here must stay in step with GetEncryptionTypeId and IsSupportedEType;
      // any other id returns "Unknown".
      switch (etype)
      {
        case 3:
          return "des-cbc-md5";
        case 23:
          return "rc4-hmac";
        case 17:
          return "aes128-cts-hmac-sha1-96";
        case 18:
          return "aes256-cts-hmac-sha1-96";
        case 19:
          return "aes128-cts-hmac-sha256-128";
        case 20:
          return "aes256-cts-hmac-sha384-192";
        default:
          return "Unknown";
      }
    }

    /*<summary>Takes an enhanced encryption type string and uses it to look the associated IANA encryption type.</summary>
   <param name="name">The enhanced encryption type.</param>
   <returns>The IANA encryption type, or -1 if unknown.</returns>*/
    private static int GetEncryptionTypeId(
      string name)
    {
      // The names are tried in order and the first match wins; a name matching none returns -1,
      // which IsSupportedEType rejects.
      ParseLogger value = new ParseLogger();
      value._Fwd(name);
      if (value._4ci("des-cbc-md5"))
      {
        return 3;
      }
      if (value._4ci("rc4-hmac"))
      {
        return 23;
      }
      if (value._4ci("aes128-cts-hmac-sha1-96"))
      {
        return 17;
      }
      if (value._4ci("aes256-cts-hmac-sha1-96"))
      {
        return 18;
      }
      if (value._4ci("aes128-cts-hmac-sha256-128"))
      {
        return 19;
      }
      if (value._4ci("aes256-cts-hmac-sha384-192"))
      {
        return 20;
      }
      return -1;
    }

    /*<summary>Checks to see whether the etype field is currently supported.</summary>
   <param name="etype">The selected encryption key type.</param>*/
    private bool IsSupportedEType(
      int etype)
    {
      // Accepts exactly the six ids that GetEncryptionTypeName names.
      switch (etype)
      {
        case 3:
        case 23:
        case 17:
        case 18:
        case 19:
        case 20:
          return true;
      }
      return false;
    }

    /*<summary>Parses RFC4120 (RFC1510 too) error code, if the error is known. If the error code is unknown, it just reports this error as an error with raw integer.</summary>
   <param name="code">Error code.</param>
   <returns>The string.</returns>*/
    private static string GetErrorMessage(
      int code)
    {
      // Codes 11 and 12 share one message, and codes without a case, such as 30, 43 and 53 to 59,
      // return "UNKNOWN".
      switch (code)
      {
        case 1:
          return "Client's entry in KDC database has expired";
        case 2:
          return "Server's entry in KDC database has expired";
        case 3:
          return "Requested Kerberos version number not supported";
        case 4:
          return "Client's key encrypted in old master key";
        case 5:
          return "Server's key encrypted in old master key";
        case 6:
          return "Client not found in Kerberos database";
        case 7:
          return "Server not found in Kerberos database";
        case 8:
          return "Multiple principal entries in KDC database";
        case 9:
          return "The client or server has a null key (master key)";
        case 10:
          return "Ticket (TGT) not eligible for postdating";
        case 11:
        case 12:
          return "Requested start time is later than end time";
        case 13:
          return "KDC cannot accommodate requested option";
        case 14:
          return "KDC has no support for encryption type";
        case 15:
          return "KDC has no support for checksum type";
        case 16:
          return "KDC has no support for PADATA type (pre-authentication data)";
        case 17:
          return "KDC has no support for transited type";
        case 18:
          return "Client's credentials have been revoked";
        case 19:
          return "Credentials for server have been revoked";
        case 20:
          return "TGT has been revoked";
        case 21:
          return "Client not yet valid-try again later";
        case 22:
          return "Server not yet valid-try again later";
        case 23:
          return "Password has expired-change password to reset";
        case 24:
          return "Pre-authentication information was invalid";
        case 25:
          return "Additional preauthentication required";
        case 26:
          return "KDC does not know about the requested server";
        case 27:
          return "KDC_ERR_MUST_USE_USER2USER";
        case 28:
          return "KDC_ERR_PATH_NOT_ACCEPTED";
        case 29:
          return "KDC is unavailable";
        case 31:
          return "Integrity check on decrypted field failed";
        case 32:
          return "The ticket has expired";
        case 33:
          return "The ticket is not yet valid";
        case 34:
          return "The request is a replay";
        case 35:
          return "The ticket is not for us";
        case 36:
          return "The ticket and authenticator do not match";
        case 37:
          return "The clock skew is too great";
        case 38:
          return "Network address in network layer header doesn't match address inside ticket";
        case 39:
          return "Protocol version numbers don't match (PVNO)";
        case 40:
          return "Message type is unsupported";
        case 41:
          return "Message stream modified and checksum didn't match";
        case 42:
          return "Message out of order (possible tampering)";
        case 44:
          return "Specified version of key is not available";
        case 45:
          return "Service key not available";
        case 46:
          return "Mutual authentication failed";
        case 47:
          return "Incorrect message direction";
        case 48:
          return "Alternative authentication method required";
        case 49:
          return "Incorrect sequence number in message";
        case 50:
          return "Inappropriate type of checksum in message (checksum may be unsupported)";
        case 51:
          return "Desired path is unreachable";
        case 52:
          return "Too much data";
        case 60:
          return "Generic error; the description is in the e-data field";
        case 61:
          return "Field is too long for this implementation";
        case 62:
          return "The client trust failed or is not implemented";
        case 63:
          return "The KDC server trust failed or could not be verified";
        case 64:
          return "The signature is invalid";
        case 65:
          return "A higher encryption level is needed";
        case 66:
          return "Certificate mismatched";
        case 67:
          return "No TGT was presented or available";
        case 68:
          return "Incorrect domain or principal";
        case 69:
          return "User-to-user authorization is required";
        case 70:
          return "KDC_ERR_CANT_VERIFY_CERTIFICATE";
        case 71:
          return "KDC_ERR_INVALID_CERTIFICATE";
        case 72:
          return "The certificate has be revoked";
        case 73:
          return "Revocation status unknown";
        case 74:
          return "Revocation status unavailable";
        case 75:
          return "Client name mismatched";
        case 76:
          return "KDC name mismatched";
        default:
          return "UNKNOWN";
      }
    }

    /*<summary>Parses RFC4120 RFC1510 error code, if the error is known. If the error code is unknown, it just reports this error as an error with raw integer.</summary>
   <param name="code">Error code.</param>
   <returns>The string.</returns>*/
    private static string GetErrorName(
      int code)
    {
      // Covers the same codes as GetErrorMessage, so a name and a message exist together for every
      // known code, and both return "UNKNOWN" for the rest.
      switch (code)
      {
        case 1:
          return "KDC_ERR_NAME_EXP";
        case 2:
          return "KDC_ERR_SERVICE_EXP";
        case 3:
          return "KDC_ERR_BAD_PVNO";
        case 4:
          return "KDC_ERR_C_OLD_MAST_KVNO";
        case 5:
          return "KDC_ERR_S_OLD_MAST_KVNO";
        case 6:
          return "KDC_ERR_C_PRINCIPAL_UNKNOWN";
        case 7:
          return "KDC_ERR_S_PRINCIPAL_UNKNOWN";
        case 8:
          return "KDC_ERR_PRINCIPAL_NOT_UNIQUE";
        case 9:
          return "KDC_ERR_NULL_KEY";
        case 10:
          return "KDC_ERR_CANNOT_POSTDATE";
        case 11:
          return "KDC_ERR_NEVER_VALID";
        case 12:
          return "KDC_ERR_POLICY";
        case 13:
          return "KDC_ERR_BADOPTION";
        case 14:
          return "KDC_ERR_ETYPE_NOSUPP";
        case 15:
          return "KDC_ERR_SUMTYPE_NOSUPP";
        case 16:
          return "KDC_ERR_PADATA_TYPE_NOSUPP";
        case 17:
          return "KDC_ERR_TRTYPE_NOSUPP";
        case 18:
          return "KDC_ERR_CLIENT_REVOKED";
        case 19:
          return "KDC_ERR_SERVICE_REVOKED";
        case 20:
          return "KDC_ERR_TGT_REVOKED";
        case 21:
          return "KDC_ERR_CLIENT_NOTYET";
        case 22:
          return "KDC_ERR_SERVICE_NOTYET";
        case 23:
          return "KDC_ERR_KEY_EXPIRED";
        case 24:
          return "KDC_ERR_PREAUTH_FAILED";
        case 25:
          return "KDC_ERR_PREAUTH_REQUIRED";
        case 26:
          return "KDC_ERR_SERVER_NOMATCH";
        case 27:
          return "KDC_ERR_MUST_USE_USER2USER";
        case 28:
          return "KDC_ERR_PATH_NOT_ACCEPTED";
        case 29:
          return "KDC_ERR_SVC_UNAVAILABLE";
        case 31:
          return "KRB_AP_ERR_BAD_INTEGRITY";
        case 32:
          return "KRB_AP_ERR_TKT_EXPIRED";
        case 33:
          return "KRB_AP_ERR_TKT_NYV";
        case 34:
          return "KRB_AP_ERR_REPEAT";
        case 35:
          return "KRB_AP_ERR_NOT_US";
        case 36:
          return "KRB_AP_ERR_BADMATCH";
        case 37:
          return "KRB_AP_ERR_SKEW";
        case 38:
          return "KRB_AP_ERR_BADADDR";
        case 39:
          return "KRB_AP_ERR_BADVERSION";
        case 40:
          return "KRB_AP_ERR_MSG_TYPE";
        case 41:
          return "KRB_AP_ERR_MODIFIED";
        case 42:
          return "KRB_AP_ERR_BADORDER";
        case 44:
          return "KRB_AP_ERR_BADKEYVER";
        case 45:
          return "KRB_AP_ERR_NOKEY";
        case 46:
          return "KRB_AP_ERR_MUT_FAIL";
        case 47:
          return "KRB_AP_ERR_BADDIRECTION";
        case 48:
          return "KRB_AP_ERR_METHOD";
        case 49:
          return "KRB_AP_ERR_BADSEQ";
        case 50:
          return "KRB_AP_ERR_INAPP_CKSUM";
        case 51:
          return "KRB_AP_PATH_NOT_ACCEPTED";
        case 52:
          return "KRB_ERR_REP_TOO_BIG";
        case 60:
          return "KRB_ERR_GENERIC";
        case 61:
          return "KRB_ERR_FIELD_TOOLONG";
        case 62:
          return "KDC_ERROR_CLIENT_NOT_TRUSTED";
        case 63:
          return "KDC_ERROR_KDC_NOT_TRUSTED";
        case 64:
          return "KDC_ERROR_INVALID_SIG";
        case 65:
          return "KDC_ERR_KEY_TOO_WEAK";
        case 66:
          return "KDC_ERR_CERTIFICATE_MISMATCH";
        case 67:
          return "KRB_AP_ERR_NO_TGT";
        case 68:
          return "KDC_ERR_WRONG_REALM";
        case 69:
          return "KRB_AP_ERR_USER_TO_USER_REQUIRED";
        case 70:
          return "KDC_ERR_CANT_VERIFY_CERTIFICATE";
        case 71:
          return "KDC_ERR_INVALID_CERTIFICATE";
        case 72:
          return "KDC_ERR_REVOKED_CERTIFICATE";
        case 73:
          return "KDC_ERR_REVOCATION_STATUS_UNKNOWN";
        case 74:
          return "KDC_ERR_REVOCATION_STATUS_UNAVAILABLE";
        case 75:
          return "KDC_ERR_CLIENT_NAME_MISMATCH";
        case 76:
          return "KDC_ERR_KDC_NAME_MISMATCH";
        default:
          return "UNKNOWN";
      }
    }
    /// <summary>
    /// Maps a pre-authentication data type number to its name; unlisted numbers return "Unknown(n)"
    /// with the number filled in, e.g. 5 gives "Unknown(5)".
    /// </summary>
    public static string GetPaDataTypeName(
      int type)
    {
      switch (type)
      {
        case 1:
          return "PA-TGS-REQ";
        case 2:
          return "PA-ENC-TIMESTAMP";
        case 3:
          return "PA-PW-SALT";
        case 11:
          return "PA-ETYPE-INFO";
        case 16:
          return "PA-PK-AS-REQ";
        case 17:
          return "PA-PK-AS-REP";
        case 19:
          return "PA-ETYPE-INFO2";
        case 128:
          return "PA-PAC-REQUEST";
        case 133:
          return "PA-FX-COOKIE";
        case 136:
          return "PA-FAST";
        case 137:
          return "PA-FX-ERROR";
        case 147:
          return "PA-PKINIT-KX";
        case 152:
          return "PA-REDHAT-IDP-OAUTH2";
        default:
          return "Unknown(" + type.ToString() + ")";
      }
    }
    /*<summary>Writes the current UTC time in the KerberosTime format.</summary>
   <param name="output">Receives the formatted time.</param>
   <returns>The microseconds of the current time.</returns>*/
    private static int WriteCurrentTime(
      ParseLogger output)
    {
      // Reading UtcNow once keeps the formatted text and the returned microseconds from the same
      // instant.
      DateTime now = DateTime.UtcNow;
      // Formats as yyyyMMddHHmmss followed by Z using the invariant culture, so the digits do not
      // depend on the machine's locale settings.
      output._Fwd(now.ToString("yyyyMMddHHmmss", DateTimeFormatInfo.InvariantInfo) + "Z");
      // Only millisecond precision is available, so e.g. 123 ms is returned as 123000
      // microseconds.
      return now.Millisecond * 1000;
    }
    /*<summary>Replace octet byte.</summary>
   <param name="buffer">The input.</param>
   <param name="position">The pos.</param>
   <param name="value">The byte.</param>*/
    private static void SetByteAt(ParseLogger buffer, int position, byte value)
    {
      buffer._IDb(position, value);
    }
    /// <summary>
    /// Writes each character as two bytes, low byte first, so "A" appends 0x41 then 0x00; nothing
    /// is written when TextUtil._6TA(text) is true.
    /// </summary>
    public static void WriteUnicodeString(string text, ParseLogger output)
    {
      if (TextUtil._6TA(text)) {
        return;
      }
      for (int i = 0; i < text.Length; i++) {
        int ch = text[i] & 65535;
        output._CDb((byte)ch);
        output._CDb((byte)(ch >> 8));
      }
    }
    /// <summary>
    /// Resolves the location held in cacheName through LoadFromLocation, which handles DIR: itself
    /// and leaves the other forms to ReadCacheBytes.
    /// </summary>
    private void LoadCache()
    {
      if (TextUtil._6TA(cacheName._M4C())) {
        return;
      }
      LoadFromLocation(cacheName._M4C());
    }
    /// <summary>
    /// When cacheLocation equals MemoryPrefix, the serialized credential is encoded into the
    /// location string itself as a "MEMORY:" value that ReadCacheBytes can decode later. Any other
    /// location is written as a file.
    /// </summary>
    private void SaveCredential(ServerSettings settings)
    {
      if (TextUtil._6TA(cacheLocation) || settings == null) {
        return;
      }
      TicketInfo ticket = ToCredential(settings);
      if (cacheLocation.Equals(MemoryPrefix))
      {
        cacheLocation = "MEMORY:" + TextUtil._PJC(SerializeCredential(ticket));
        return;
      }
      WriteToFile(ticket, cacheLocation);
    }
    private void LoadFromLocation(string location)
    {
      // A DIR: location names a directory; the 4 passed to TextUtil._0aD matches the length of
      // "DIR:".
      if (location.StartsWith("DIR:", StringComparison.Ordinal))
      {
        Log(2, "load credential file from DIR cache: " + location, "Info");
        // With no client name, the file named by the directory's "primary" entry is loaded; a
        // missing primary file throws error 202.
        if (clientName._mkB() == 0)
        {
          string primaryPath = Path.Combine(TextUtil._0aD(location, 4), "primary");
          if (!new FilePath(primaryPath)._9Yc()) {
            throw new MailException(202, "No primary file is founded in the specified credential cache directory");
          }
          string primaryName = TextUtil._duH(CertificateHelper.ReadAllBytesFromFile(primaryPath));
          // The name read from the primary file is passed through TextUtil._7vG with carriage
          // return and line feed before it is joined to the directory path.
          primaryName = TextUtil._7vG(primaryName, new char[2]
          {
            '\r',
            '\n'
          });
          Log(2, "The primary credential cache name is: " + primaryName, "Info");
          LoadFromFile(Path.Combine(TextUtil._0aD(location, 4), primaryName));
          return;
        }
        // With a client name, every file except "primary" is parsed, and the first one holding a
        // credential for clientName and realm is loaded. Unreadable files are skipped, and if none
        // match, nothing is loaded and no error is raised.
        FilePath directory = new FilePath(TextUtil._0aD(location, 4));
        FilePath[] files = directory._pth();
        foreach (FilePath file in files)
        {
          if (!TextUtil._Ifb(file._3ig(), "primary"))
          {
            try
            {
              if (FindCredentialIndex(ParseCache(CertificateHelper.ReadAllBytesFromFile(file._1eE())).Tickets, clientName._M4C(), realm._M4C()) >= 0)
              {
                LoadFromFile(file._1eE());
                return;
              }
            }
            catch (Exception)
            {
            }
          }
        }
        return;
      }
      // Any other location, including the MEMORY: and FILE: forms, is resolved by ReadCacheBytes
      // inside LoadFromFile.
      LoadFromFile(location);
    }
    private void LoadFromFile(string location)
    {
      Log(2, "load credential cache: " + location, "Info");
      CredentialSet credentials = ParseCache(ReadCacheBytes(location));
      // A cache whose entries were all dropped by ParseCache throws error 202.
      if (credentials.Tickets.Count == 0) {
        throw new MailException(202, "No valid credential entries found in the kerberos cache");
      }
      // When no credential matches clientName and realm, the first credential in the cache is used
      // instead.
      int index = FindCredentialIndex(credentials.Tickets, clientName._M4C(), realm._M4C());
      TicketInfo ticket = credentials.Tickets[index < 0 ? 0 : index];
      realmBuffer._Pw(ticket.TicketBytes);
      sessionKey._Pw(ticket.SessionKey._dAg);
      SelectEtype(ticket.SessionKey._w0G);
      // Bit 0x10000 of the flags sets isAnonymous. Only non-anonymous tickets set the client name,
      // built as the components joined by "/" plus "@" and the realm, e.g. {"host","web"} in realm
      // R gives "host/web@R".
      isAnonymous = (ticket.Flags & 65536) != 0;
      if (!isAnonymous) {
        _WFf(TextUtil._ZKI(ticket.Client.Components, "/") + "@" + ticket.Client.Realm);
      }
    }
    private static CredentialSet ParseCache(byte[] data)
    {
      CredentialSet credentials = new CredentialSet();
      PacketBuffer packet = new PacketBuffer(data);
      // The first two bytes select the layout: 1284, 1283 and 1282 are 0x0504, 0x0503 and 0x0502,
      // that is byte 5 followed by 4, 3 or 2; any other value throws.
      int version = packet.ReadInt16();
      bool isVersion4 = version == 1284;
      bool isVersion3 = version == 1283;
      bool isVersion2 = version == 1282;
      if (!isVersion4 && !isVersion3 && !isVersion2) {
        throw new MailException(0, "Unsupported Credential Cache version: " + version.ToString());
      }
      if (isVersion4)
      {
        // Version 4 has a tagged header after the version; headerLength counts its bytes, and each
        // tag accounts for 4 bytes of tag and length plus tagLength bytes of value.
        int headerLength = packet.ReadInt16();
        if (headerLength < 0) {
          throw new MailException(202, "Invalid Credential Cache");
        }
        while (headerLength > 0)
        {
          short tag = packet.ReadInt16();
          int tagLength = packet.ReadInt16();
          if (tag == 1)
          {
            // Tag 1 carries two 32-bit values, which are read and discarded.
            packet.ReadInt32();
            packet.ReadInt32();
          }
          headerLength -= 4 + tagLength;
        }
      }
      else if (isVersion2)
      {
        // Version 2 files may use either byte order. The default principal's name type and
        // component count are read, and a count above 65535 is taken as the other byte order, so
        // the data is re-read with AlternatePacketBuffer. Reading restarts at position 2, just
        // after the version.
        try
        {
          packet.ReadInt32();
          if (packet.ReadInt32() > 65535) {
            packet = new AlternatePacketBuffer(data);
          }
          packet.SetPosition(2);
        }
        catch (Exception ex)
        {
          throw new MailException(202, "Failed to detect the byte order of the v2 credential cache file: " + MailException.GetMessage(ex));
        }
      }
      // The cache's default principal comes first, followed by credentials until no bytes remain.
      credentials.Principal = ReadPrincipal(packet);
      while (packet.GetRemaining() > 0)
      {
        TicketInfo ticket = ReadCredential(packet, isVersion3);
        // Entries with a negative name type, a key type of zero or less, an empty key or an empty
        // ticket are skipped rather than failing the whole parse.
        if (ticket != null && ticket.Client.NameType >= 0 && ticket.Server.NameType >= 0 && ticket.SessionKey._w0G > 0 && ticket.SessionKey._dAg.Length != 0 && ticket.TicketBytes.Length != 0) {
          credentials.Tickets.Add(ticket);
        }
      }
      return credentials;
    }
    /// <summary>
    /// Returns the index of the first ticket whose realm matches realmName and whose components
    /// joined with "/" match client, both compared with TextUtil._Ifb, or -1 when none does.
    /// </summary>
    private static int FindCredentialIndex(System.Collections.Generic.List<TicketInfo> tickets, string client, string realmName)
    {
      for (int i = 0; i < tickets.Count; i++)
      {
        TicketInfo ticket = tickets[i];
        string text = TextUtil._ZKI(ticket.Client.Components, "/");
        if (TextUtil._Ifb(ticket.Client.Realm, realmName) && TextUtil._Ifb(text, client)) {
          return i;
        }
      }
      return -1;
    }
    private static Principal ReadPrincipal(PacketBuffer packet)
    {
      Principal principal = new Principal();
      principal.NameType = packet.ReadInt32();
      // The component count is checked with unit size 4, since each component needs at least its
      // 4-byte length prefix; the realm is stored before the components.
      principal.Components = new string[CheckLength(packet, packet.ReadInt32(), 4)];
      principal.Realm = TextUtil._m7f(packet.ReadPrefixedBytes());
      for (int i = 0; i < principal.Components.Length; i++) {
        principal.Components[i] = TextUtil._m7f(packet.ReadPrefixedBytes());
      }
      return principal;
    }
    private static int CheckLength(PacketBuffer packet, int length, int unitSize)
    {
      // Rejects negative lengths and counts that cannot fit in the remaining bytes, e.g. with 10
      // bytes left and unitSize 4, at most 2 is accepted. Dividing the remainder avoids overflow
      // from multiplying length by unitSize.
      if (length < 0 || length > packet.GetRemaining() / unitSize) {
        throw new MailException(202, "Invalid Credential Cache");
      }
      return length;
    }
    private static TicketInfo ReadCredential(PacketBuffer packet, bool isVersion3)
    {
      TicketInfo ticket = new TicketInfo();
      try
      {
        // Principal read failures are swallowed, leaving Client or Server as TicketInfo created
        // them; reading continues from wherever the packet position stopped.
        ticket.Client = ReadPrincipal(packet);
      }
      catch (Exception) { }
      try
      {
        ticket.Server = ReadPrincipal(packet);
      }
      catch (Exception) { }
      ticket.SessionKey._w0G = packet.ReadInt16();
      // Version 3 stores an extra 16-bit field after the key type, which is read and discarded.
      if (isVersion3) {
        packet.ReadInt16();
      }
      int keyLength = CheckLength(packet, packet.ReadInt32(), 1);
      ticket.SessionKey._dAg = packet.ReadBytes(keyLength);
      ticket.AuthTime = packet.ReadInt32();
      ticket.StartTime = packet.ReadInt32();
      ticket.EndTime = packet.ReadInt32();
      ticket.RenewTill = packet.ReadInt32();
      ticket.Forwardable = packet.ReadByte() != 0;
      ticket.Flags = packet.ReadInt32();
      int addressCount = packet.ReadInt32();
      // Each address entry is a 2-byte type, a 4-byte length and the address bytes. Only 4- or
      // 16-byte addresses are accepted, and the whole entry, including its 6-byte header, is kept
      // raw.
      if (addressCount > 0)
      {
        for (int i = 0; i < addressCount; i++)
        {
          int start = packet.Position;
          packet.ReadInt16();
          int addressLength = packet.ReadInt32();
          if (addressLength != 4 && addressLength != 16) {
            throw new MailException(202, "Invalid address length");
          }
          packet.ReadBytes(addressLength);
          ticket.HostAddresses.Add(packet.GetBytes(start, addressLength + 6));
        }
      }
      int authDataCount = packet.ReadInt32();
      // Authorization data entries use the same 6-byte header and are also kept raw, with their
      // length checked against the remaining bytes.
      if (authDataCount > 0)
      {
        for (int j = 0; j < authDataCount; j++)
        {
          int start = packet.Position;
          packet.ReadInt16();
          int authDataLength = CheckLength(packet, packet.ReadInt32(), 1);
          packet.ReadBytes(authDataLength);
          ticket.AuthData.Add(packet.GetBytes(start, authDataLength + 6));
        }
      }
      // A length of zero or less reads nothing and leaves TicketBytes at the value TicketInfo gave
      // it.
      int length = packet.ReadInt32();
      if (length > 0) {
        ticket.TicketBytes = packet.ReadBytes(CheckLength(packet, length, 1));
      }
      // The second ticket field is read into EncPart the same way.
      length = packet.ReadInt32();
      if (length > 0) {
        ticket.EncPart = packet.ReadBytes(CheckLength(packet, length, 1));
      }
      return ticket;
    }
    private TicketInfo ToCredential(ServerSettings settings)
    {
      // Client = { ... } without new sets members on the Client and Server objects TicketInfo
      // already holds, so its constructor must create them. No addresses or authorization data are
      // carried, and Forwardable is always false.
      return new TicketInfo
      {
        Client = 
        {
          NameType = settings.Names._bbG,
          Realm = settings.Hostname,
          Components = settings.Names._cQH
        },
        Server = 
        {
          NameType = settings.Message._jTf._bbG,
          Realm = settings.Message._51h,
          Components = settings.Message._jTf._cQH
        },
        SessionKey = settings.Message._wnH,
        AuthTime = ParseTimeToUnix(settings.Message._MbD),
        StartTime = ParseTimeToUnix(settings.Message._Vcd),
        EndTime = ParseTimeToUnix(settings.Message._FOC),
        RenewTill = ParseTimeToUnix(settings.Message._D0B),
        Forwardable = false,
        Flags = TextUtil._U9D(settings.Message._DDC),
        HostAddresses = new ObjectList(),
        AuthData = new ObjectList(),
        TicketBytes = settings.Nonce,
        EncPart = PlatformInfo._XJD
      };
    }
    private long ParseTimeToUnix(string time)
    {
      // An empty time gives 0; otherwise the value from _vJG() is divided by 1000 with integer
      // truncation.
      if (TextUtil._6TA(time)) {
        return 0L;
      }
      return DateFormatter._O5D(time, false)._vJG() / 1000L;
    }
    private void WriteToFile(TicketInfo ticket, string path)
    {
      // Serialization runs before the file is opened, so its errors are not wrapped in
      // MailException.
      byte[] array = SerializeCredential(ticket);
      DataSource file = null;
      try
      {
        file = new CertFile(path, false);
        file._b8E(array);
        file._TNi();
      }
      catch (Exception ex)
      {
        // Open and write failures are rethrown as MailException.
        throw new MailException(ex);
      }
      finally
      {
        // The file is closed even after a failure; an IOException while closing is ignored so it
        // cannot replace the original error.
        try
        {
          if (file != null) {
            file._YZc();
          }
        }
        catch (IOException) { }
      }
    }
    private byte[] SerializeCredential(TicketInfo ticket)
    {
      PacketBuffer packet = new PacketBuffer();
      // Always written as version 4 (bytes 5, 4, read back as 1284) with a zero header length, so
      // ParseCache reads no tags.
      packet.WriteBytes(new byte[2] { 5, 4 });
      packet.WriteUInt16(0);
      // The client is written twice: first as the cache's default principal, then as the
      // credential's client, followed by the server.
      WritePrincipal(packet, ticket.Client);
      WritePrincipal(packet, ticket.Client);
      WritePrincipal(packet, ticket.Server);
      // No version-3 extra key field is written, matching what ReadCredential expects when
      // isVersion3 is false.
      packet.WriteUInt16(ticket.SessionKey._w0G);
      packet.WriteBytesPrefixed(ticket.SessionKey._dAg);
      packet.WriteUInt32(ticket.AuthTime);
      packet.WriteUInt32(ticket.StartTime);
      packet.WriteUInt32(ticket.EndTime);
      packet.WriteUInt32(ticket.RenewTill);
      packet.WriteByte(ticket.Forwardable ? 1 : 0);
      packet.WriteInt32(ticket.Flags);
      // Zero address and zero authorization data counts are written, so HostAddresses and AuthData
      // are never stored.
      packet.WriteInt32(0);
      packet.WriteInt32(0);
      packet.WriteBytesPrefixed(ticket.TicketBytes);
      packet.WriteBytesPrefixed(ticket.EncPart);
      return packet.ToArray();
    }
    /// <summary>
    /// Mirrors ReadPrincipal: name type, component count, realm, then each component, every string
    /// written with its length prefix.
    /// </summary>
    private void WritePrincipal(PacketBuffer packet, Principal principal)
    {
      packet.WriteInt32(principal.NameType);
      packet.WriteInt32(principal.Components.Length);
      packet.WriteBytesPrefixed(TextUtil._lW(principal.Realm));
      for (int i = 0; i < principal.Components.Length; i++) {
        packet.WriteBytesPrefixed(TextUtil._lW(principal.Components[i]));
      }
    }
    public static byte[] ReadCacheBytes(string location)
    {
      // An empty location yields PlatformInfo._XJD rather than an exception.
      if (TextUtil._6TA(location)) {
        return PlatformInfo._XJD;
      }
      if (location.StartsWith("MEMORY:", StringComparison.Ordinal)) {
        // MEMORY: locations drop MemoryPrefix.Length + 1 leading characters, trim the rest and
        // decode it with TextUtil._A3h, the counterpart of the encoding SaveCredential applies.
        return TextUtil._A3h(TextUtil._0aD(location, MemoryPrefix.Length + 1).Trim());
      }
      if (location.StartsWith("DIR:", StringComparison.Ordinal)) {
        // DIR: locations are resolved to files by LoadFromLocation; here they throw, and
        // IsCredentialValid and IsCredentialRenewable turn that into false.
        throw new MailException(202, "DIR credential cache type is not supported");
      }
      if (location.StartsWith("FILE:", StringComparison.Ordinal)) {
        return CertificateHelper.ReadAllBytesFromFile(TextUtil._0aD(location, FilePrefix.Length + 1).Trim());
      }
      // For plain paths, read failures return PlatformInfo._XJD instead of throwing, unlike FILE:
      // paths.
      try
      {
        return CertificateHelper.ReadAllBytesFromFile(location);
      }
      catch (Exception) { }
      return PlatformInfo._XJD;
    }
    public static bool IsCredentialValid(string location, string client, string realmName)
    {
      try {
        // Any exception, including one for a DIR: location, yields false.
        return IsTicketValid(ReadCacheBytes(location), client, realmName);
      }
      catch (Exception) { }
      return false;
    }
    public static bool IsCredentialRenewable(string location, string client, string realmName)
    {
      try {
        return IsTicketRenewable(ReadCacheBytes(location), client, realmName);
      }
      catch (Exception) { }
      return false;
    }
    private static TicketInfo FindCredential(byte[] data, string client, string realmName)
    {
      // Null or empty data returns null; an empty client falls back to the cache's default
      // principal name and realm.
      if (data == null || data.Length == 0) {
        return null;
      }
      try
      {
        CredentialSet credentials = ParseCache(data);
        if (TextUtil._6TA(client))
        {
          client = TextUtil._ZKI(credentials.Principal.Components, "/");
          realmName = credentials.Principal.Realm;
        }
        int index = FindCredentialIndex(credentials.Tickets, client, realmName);
        if (index < 0) {
          return null;
        }
        return credentials.Tickets[index];
      }
      catch (Exception) { }
      return null;
    }
    public static bool IsTicketValid(byte[] data, string client, string realmName)
    {
      try
      {
        TicketInfo ticket = FindCredential(data, client, realmName);
        if (ticket == null) {
          return false;
        }
        // True only while TextUtil._HiF() is below the EndTime read from the cache.
        return TextUtil._HiF() < ticket.EndTime;
      }
      catch (Exception) { }
      return false;
    }
    public static bool IsTicketRenewable(byte[] data, string client, string realmName)
    {
      try
      {
        TicketInfo ticket = FindCredential(data, client, realmName);
        if (ticket == null) {
          return false;
        }
        // All three must hold: a flag within TicketFlagMask, a positive RenewTill, and
        // TextUtil._HiF() below RenewTill; a RenewTill of 0 is never renewable.
        return (ticket.Flags & TicketFlagMask) != 0 && ticket.RenewTill > 0L && TextUtil._HiF() < ticket.RenewTill;
      }
      catch (Exception) { }
      return false;
    }
  }

  /*<summary>Sends and receives length-prefixed Kerberos records over a connection.</summary>*/
  internal class KerberosRecordStream : EndpointBase
  {
    /*<summary>Reference to the Kerberos control.</summary>*/
    private CredentialCache3 cache;
    /*<summary>Receives log events.</summary>*/
    private KerberosConfig config;
    /*<summary>Bool indicating the control is active or not.</summary>*/
    private bool active;
    /*<summary>Bool to determine whether the connection is restarted when the remote settings change.</summary>*/
    private bool restartOnChange;
    /*<summary>Receive buffers by connection.</summary>*/
    private Hashtable connections = new Hashtable();
    /*<summary>Buffer holding data written while not connected.</summary>*/
    private ByteBuffer pendingData = new ByteBuffer();

  /*<summary>Creates a new instance of this class.</summary>*/
  public KerberosRecordStream(object owner, object context, CredentialCache3 credentialCache) : base(null, context)
    {
      // owner is kept as config only when it is a KerberosConfig; with any other owner, OnLog
      // drops its messages.
      cache = credentialCache;
      if (owner is KerberosConfig)
        config = (KerberosConfig)owner;
    }

    /*<summary>Sets the restart mechanism.</summary>*/
    public void SetFlushMode(bool restart)
    {
      // Selects the path WriteRecord takes when it connects or the target changes:
      // RestartConnection when true, ResetConnection(true) otherwise.
      restartOnChange = restart;
    }

    /*<summary>Returns the is active bool</summary>*/
    public bool IsActive()
    {
      return active;
    }

    /*<summary>Sets whether or not the control is active.</summary>*/
    public void SetActive(
      bool value)
    {
      // Activating twice throws error 104; deactivating is always allowed.
      if (IsActive() & value) {
        throw new MailException(104, "Control is already Active.");
      }
      active = value;
      // Every call discards the per-endpoint receive buffers, so partly received frames are lost.
      connections = new Hashtable();
      if (!value) {
        ResetConnection(false);
      }
    }

    /// <summary>
    /// Frames one record for the host and port the cache currently reports and sends it, or queues
    /// it in pendingData when no connection is up.
    /// </summary>
    public void WriteRecord(byte[] data, int length)
    {
      if (data == null || length == 0) {
        return;
      }
      // A 4-byte length prefix from TextUtil._CRb(length) goes in front, so 100 bytes of data
      // become 104.
      data = TextUtil._4b(TextUtil._CRb(length), data);
      length += 4;
      string host = cache._Gpf();
      int port = cache._dhd();
      _h7E(0);
      if (_cNg())
      {
        // When _cNg() is true but _7Ng() or _P2i() differ from the cache's host and port, the
        // current connection is reset before the new target is set.
        if (!_7Ng().Equals(host) || _P2i() != port)
        {
          ResetConnection(false);
          _vG(host);
          _psh(port);
          if (restartOnChange)
            RestartConnection();
          else
            ResetConnection(true);
        }
      }
      else
      {
        // When _cNg() is false, the values from cache._Wsd() and cache._NS() are applied before
        // the host and port.
        _OfC(cache._Wsd());
        _6Uc(cache._NS());
        _vG(host);
        _psh(port);
        if (restartOnChange)
          RestartConnection();
        else
          ResetConnection(true);
      }
      // The record is sent directly only if _cNg() is true after the connect attempt; otherwise it
      // waits in pendingData for FlushBuffer.
      if (_cNg())
        _sAI(data, 0, length);
      else
        pendingData.AssignRange(data, 0, length);
    }

    /*<summary>Applies the firewall settings and connects or disconnects.</summary>
   <param name="connect">True to connect, False to disconnect.</param>*/
    private void ResetConnection(
      bool connect)
    {
      // The value from cache._1DH() is applied through _fZD before _meh, so it is in place when
      // the connection state changes.
      _fZD(cache._1DH());
      _meh(connect);
    }

    /*<summary>Clears the connection settings and connects again.</summary>*/
    private void RestartConnection()
    {
      // Unlike ResetConnection, this passes 0 to _fZD instead of cache._1DH() and calls _yjE(0)
      // first.
      _yjE(0);
      _fZD(0);
      _meh(true);
    }
    private void ProcessReceived(
      byte[] data,
      string host,
      int port)
    {
      // Buffers are keyed by "host:port", so bytes from different endpoints are never joined into
      // one frame.
      string key = host + ":" + port.ToString();
      ByteBuffer buffer = null;
      if (!connections.ContainsKey(key))
      {
        buffer = new ByteBuffer();
        PlatformHelper.DictionarySet(connections, key, buffer);
      }
      else {
        buffer = (ByteBuffer)PlatformHelper.DictionaryGet(connections, key);
      }
      buffer.Append(data);
      // Delivers every complete frame already buffered. A prefix for 10 plus 6 payload bytes
      // waits; once 4 more arrive, the 14 bytes yield a 10-byte frame and the buffer empties.
      while (buffer.GetLength() >= 4)
      {
        byte[] bytes = buffer.ToArray();
        // The frame length is decoded by TextUtil._0Cg from the first four bytes.
        int length = TextUtil._0Cg(bytes, 0, 4);
        if (buffer.GetLength() < length + 4)
        {
          break;
        }
        byte[] frame = new byte[length];
        Array.Copy(bytes, 4, frame, 0, length);
        cache.OnDataReceived(frame, host, port);
        // Prefix and payload are removed only after delivery, which leaves the next frame's prefix
        // at offset 0.
        buffer.RemoveRange(0, length + 4);
      }
    }
    public override void OnStateChanged(
      int state,
      string description)
    {
      // State 0 reapplies cache._1DH() through _fZD, as ResetConnection does.
      if (state == 0) {
        _fZD(cache._1DH());
      }
    }

    public override void OnReceive(
      byte[] data,
      bool last)
    {
      // The last flag is not used; data is attributed to the current _7Ng() and _P2i(), so it
      // joins that endpoint's buffer.
      ProcessReceived(data, _7Ng(), _P2i());
    }

    public override void OnLog(
      int level,
      string message)
    {
      // Without a KerberosConfig owner, log messages from the connection are dropped.
      if (config != null)
        config._hIF(level, message);
    }

    /*<summary>Sends the data queued while not connected.</summary>*/
    public override void FlushBuffer()
    {
      if (pendingData != null && pendingData.GetLength() > 0)
      {
        // The queued bytes go out in one call and the queue is reset, so each queued record is
        // sent once.
        _qhE(pendingData.ToArray());
        pendingData.Reset();
      }
    }
  }
}
