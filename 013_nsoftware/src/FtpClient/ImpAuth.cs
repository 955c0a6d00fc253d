using System;

namespace FtpClient {
  /*
   * CredentialBuilder Class
   */

  abstract class CredentialBuilder {

    /*
     * Virtual Method(s)
     */

    // returns the credential string
    public abstract string BuildCredential(string username, string password, string extra);

    /// <summary>
    /// Stores the encoding format that BuildCredential applies to its result; Digest also uses it
    /// to decode incoming challenges. Passing -1 restores the default of no encoding.
    /// </summary>
    public void SetAlgorithm(int cp) {
      Algorithm = cp;
    }

    // encoding to use on the credential data
    protected internal int Algorithm = -1;

    protected CredentialBuilder() {
    }

  }//</CredentialBuilder>

  /*
   * PlainCredential Class
   */

  sealed class PlainCredential : CredentialBuilder {

    /// <summary>
    /// Lays out authzid NUL username NUL password as in SASL PLAIN; an empty authzid still leaves
    /// the leading NUL. When Algorithm is set the whole string is encoded, and with format 1 any CR
    /// or LF in the encoded text is removed so the result is a single line.
    /// </summary>
    public override string BuildCredential(string username, string password, string authzid) {
      string retVal = authzid + "\0" + username + "\0" + password;
      if (Algorithm != -1) {
        retVal = ByteArrayHelper.EncodeString(Algorithm, retVal);
        if (Algorithm == 1) retVal = retVal.Replace("\r", "").Replace("\n", "");
      }
      return retVal;
    }

    public PlainCredential() {
    }
  }//</PlainCredential>

  /*
   * BearerCredential Class
   */
  sealed class BearerCredential : CredentialBuilder {

    // returns client-side credential string
    public override string BuildCredential(string username, string password, string token) {
      // Adds the "Bearer " prefix only when it is missing, so a bare token abc and the string
      // "Bearer abc" both produce auth=Bearer abc.
      if (!token.StartsWith("Bearer ", StringComparison.Ordinal)) token = "Bearer " + token;
      string retVal = "user=" + username + "\u0001auth=" + token + "\u0001\u0001";

      // apply the configured encoding
      if (Algorithm != -1) {
        // Any Algorithm other than -1 takes this same path: the UTF-8 bytes go through
        // EncodeBytes(..., false) and NormalizeEncoded, and the Algorithm value itself is not
        // passed along.
        retVal = ByteArrayHelper.NormalizeEncoded(ByteArrayHelper.EncodeBytes(ByteArrayHelper.GetUtf8Bytes(retVal), false));
      }

      return retVal;
    }//</BuildCredential>

    public BearerCredential() {
    }

  }//</BearerCredential>

  /*
   * DigestCredential Class
   */
  sealed class DigestCredential : CredentialBuilder {
    // instance data

    // internal states
    // 1 - initial challenge
    // 2 - response authentication
    private int state = 1;

    // method that was used in the request
    private string method = "AUTHENTICATE";

    // instance variables
    private string uri = "";
    /// <summary>
    /// Challenge values captured by ProcessChallenge in state 1 and reused by every later
    /// BuildCredential.
    /// </summary>
    private string realm = "";
    private string nonce = "";
    private string opaque = "";
    private string algorithm = "MD5";
    private string qop = "";
    /// <summary>
    /// A leading * marks a caller-fixed client nonce that ProcessChallenge will not replace;
    /// BuildCredential strips the * before using it.
    /// </summary>
    private string cNonce = "";
    private string charset = "utf-8";
    /// <summary>
    /// SetSecret resets this to 1 and each BuildCredential uses it and then increments it, so
    /// successive responses on one nonce carry counts 1, 2, 3 and so on.
    /// </summary>
    private int nonceCount = 1;
    private string entityBodyHash = "00000000000000000000000000000000";

    private string rspAuth = "";

    // class private constants
    static byte[] colonByte;
    /// <summary>
    /// Shared by all instances. DecodeBytes and EncodeBytes lock on it because its format, input
    /// and output are set and read in separate calls.
    /// </summary>
    static AuthSession hasher;

    /*
     * static constructor
     */
    static DigestCredential() {

      // colon
      colonByte = new byte[] {(byte)':'};

      // initiate our single object for encoding and hashing
      hasher = null;
      hasher = new AuthSession(null, new object());
      hasher.SetRaiseEvents(false);
    }

    private static string DecodeText(int format, string text, string textCharset) {
      byte[] data = ByteArrayHelper.StringToBytes(text, textCharset);
      return DecodeToString(format, data, textCharset);
    }

    private static string DecodeToString(int format, byte[] data, string textCharset) {
      data = DecodeBytes(format, data);
      return ByteArrayHelper.BytesToString(data, textCharset);
    }

    private static byte[] DecodeBytes(int format, byte[] data) {
      // The lock keeps SetFormat, the input, Run and the output read together, so another thread
      // cannot change the format or input between them.
      lock(hasher) {
        hasher.SetFormat(format);
        hasher.SetEncodedInput(data);
        hasher.Run(1);
        return hasher.GetDecodedOutput();
      }
    }

    private static string EncodeToString(int format, byte[] data, string textCharset) {
      data = EncodeBytes(format, data);
      return ByteArrayHelper.BytesToString(data, textCharset);
    }

    private static byte[] EncodeBytes(int format, byte[] data) {
      lock(hasher) {
        hasher.SetFormat(format);
        hasher.SetDecodedInput(data);
        hasher.Run(2);
        return hasher.GetEncodedOutput();
      }
    }

    private static byte[] ToHex(byte[] data) {
      return EncodeBytes(8, data);
    }

    private static byte[] Encode(int format, byte[] data) {
      return EncodeBytes(format, data);
    }

    /*
     * methods to set our private data
     */

    // retrieves the response authentication value from the server
    public string GetRspAuth() {
      return rspAuth;
    }

    public void SetSecret(string newCNonce) {
      cNonce = newCNonce;
      nonceCount = 1;
    }

    public void SetDigestUri(string newURI) {
      uri = newURI;
    }

    /*
     * Processes a server challenge
     */
    public void ProcessChallenge(string authString) {
      // An empty challenge returns without advancing the state.
      if (authString.Length == 0) return;

      // decode the challenge if an encoding is set
      if (base.Algorithm != -1) {
        authString = DecodeText(base.Algorithm, authString, this.charset);
      }

      // key/value pairs of the challenge
      DirEntryList2 parsedString = NameValuePair.ParseParameters(authString, ',');

      // The first challenge fills every parameter; a missing algorithm defaults to MD5.
      if (this.state == 1) {
        charset = NameValuePair.FindValue(parsedString, "charset");
        this.qop = NameValuePair.FindValue(parsedString, "qop");
        algorithm = NameValuePair.FindValue(parsedString, "algorithm");
        if (algorithm.Length == 0) {
          algorithm = "MD5";
        }
        realm = NameValuePair.FindValue(parsedString, "realm");
        nonce = NameValuePair.FindValue(parsedString, "nonce");
        this.opaque = NameValuePair.FindValue(parsedString, "opaque");
        if (this.qop.Length > 0) {
          // qop may have multiple values (choose the first one that matches)
          string[] qopList = ByteArrayHelper.Split(this.qop, ",", true);
          this.qop = "";
          // Keeps the first entry that is exactly auth or auth-int. For example,
          // qop=auth-conf,auth-int selects auth-int, and a list with neither leaves qop empty.
          for (int i = 0; i < qopList.Length; i++) {
            if (qopList[i].Equals("auth") || qopList[i].Equals("auth-int")) {
              this.qop = qopList[i];
              break;
            }
          }
        }

        // With no usable qop and an MD5-family algorithm, qop falls back to auth, which enables
        // the client-nonce step below.
        if (this.qop.Length == 0 && algorithm.ToLower(System.Globalization.CultureInfo.InvariantCulture).StartsWith("md5", StringComparison.Ordinal)) this.qop = "auth";

        // A fresh client nonce comes from the challenge fields plus a random value, hashed with
        // format 6 and then encoded with format 1. SetSecret also resets nonceCount.
        if (this.qop.Length > 0 && !cNonce.StartsWith("*", StringComparison.Ordinal)) {
          BodyEncoder digestHash = new BodyEncoder();

          digestHash.SetCharset(charset);
          digestHash.Append(this.qop);
          digestHash.Append(algorithm);
          digestHash.Append(realm);
          digestHash.Append(nonce);
          digestHash.Append(this.opaque);
          digestHash.AppendValue(RandomSource.Next());

          // derive the client nonce
          this.SetSecret(EncodeToString(1, Encode(6, digestHash.ToArray()), charset));
        }
      }//</if state==1>
      else if (this.state == 2) {
        // The second call only records rspauth for GetRspAuth; any later calls parse the challenge
        // but store nothing.
        rspAuth = NameValuePair.FindValue(parsedString, "rspauth");
      }

      // increment state counter
      state++;

    }//</ProcessChallenge>

    /*
     * overidden from parent class
     */
    // returns the digest response
    public override string BuildCredential(string username, string password, string authzid) {
      // a leading * marks a fixed client nonce
      string cn = cNonce;
      if (cn.StartsWith("*", StringComparison.Ordinal)) {
        cn = ByteArrayHelper.RetrieveRight(cn, 1);
      }
      // The current count is written as 4 bytes and encoded with format 8 before nonceCount
      // advances.
      byte[] nc = EncodeBytes(8, ByteArrayHelper.IntToBytes(nonceCount++, 4));
      int ch = -1;

      // ch stays -1 unless the algorithm name starts with MD5 in any letter case; that case
      // selects format 6 for every hash below.
      if (algorithm.ToUpper(System.Globalization.CultureInfo.InvariantCulture).StartsWith("MD5", StringComparison.Ordinal)) {
        ch = 6;
      }

      // first hash UserName:realm:Password
      BodyEncoder Y1 = new BodyEncoder();

      // Y1 first holds username:realm:password, the value the digest scheme calls A1.
      Y1.SetCharset(charset);
      Y1.Append(username);
      Y1.AppendBytes(colonByte);
      Y1.Append(realm);
      Y1.AppendBytes(colonByte);
      Y1.Append(password);

      // if md5-sess - append nonce and cnonce
      if (ByteArrayHelper.EqualsIgnoreCase(algorithm, "md5-sess")) {
        // For md5-sess, A1 becomes the raw hash of that value, followed by :nonce:cnonce and, when
        // given, :authzid.
        Y1.SetBytes(Encode(ch, Y1.ToArray()));
        Y1.AppendBytes(colonByte);
        Y1.Append(nonce);
        Y1.AppendBytes(colonByte);
        Y1.Append(cn);
        if (authzid != null && authzid.Length > 0) {
          Y1.AppendBytes(colonByte);
          Y1.Append(authzid);
        }
      }

      // grab byte array
      byte[] hashArray = Y1.ToArray();

      // method, a : and the uri
      Y1.SetString(method);
      // Y1 is reused here: hashArray already holds A1, and the buffer now holds method:uri (A2),
      // with method fixed at AUTHENTICATE.
      Y1.AppendBytes(colonByte);
      Y1.Append(uri);

      if (ByteArrayHelper.EqualsIgnoreCase(this.qop, "auth-int") || ByteArrayHelper.EqualsIgnoreCase(this.qop, "auth-conf")) {
        Y1.AppendBytes(colonByte);
        Y1.Append(this.entityBodyHash);
      }

      byte[] entityBody = Y1.ToArray();

      // Builds ToHex(H(A1)):nonce:nc:cnonce:qop:ToHex(H(A2)); hashing that buffer and passing it
      // through ToHex gives the response value.
      Y1.SetBytes(ToHex(Encode(ch, hashArray)));
      Y1.AppendBytes(colonByte);
      Y1.Append(nonce);
      Y1.AppendBytes(colonByte);
      Y1.AppendBytes(nc);
      Y1.AppendBytes(colonByte);
      Y1.Append(cn);
      Y1.AppendBytes(colonByte);
      Y1.Append(this.qop);
      Y1.AppendBytes(colonByte);
      Y1.AppendBytes(ToHex(Encode(ch, entityBody)));

      byte[] response = ToHex(Encode(ch, Y1.ToArray()));

      // now build the response string
      Y1.SetString("username=\"" + username + "\"");
      Y1.Append(",realm=\"" + realm + "\"");
      Y1.Append(",nonce=\"" + nonce + "\"");
      Y1.Append(",cnonce=\"" + cn + "\"");
      Y1.Append(",nc=").AppendBytes(nc);
      // qop, digest-uri and charset are written only when non-empty. authzid is written only with
      // md5-sess, matching the case where it entered A1.
      if (this.qop.Length > 0) {
        Y1.Append(",qop=" + this.qop);
      }
      if (uri.Length > 0) {
        Y1.Append(",digest-uri=\"" + uri + "\"");
      }
      if (authzid != null && authzid.Length > 0 && ByteArrayHelper.EqualsIgnoreCase(algorithm, "md5-sess")) {
        Y1.Append(",authzid=\"" + authzid + "\"");
      }
      Y1.Append(",response=").AppendBytes(response);
      if (charset.Length > 0) Y1.Append(",charset=" + charset);
      // apply the configured encoding
      if (base.Algorithm != -1) {
        Y1.SetBytes(EncodeBytes(base.Algorithm, Y1.ToArray()));
      }

      string retVal = Y1.ToText();
      return retVal;
    }//</BuildCredential>

    public DigestCredential() {
    }
  }//</DigestCredential>
}
