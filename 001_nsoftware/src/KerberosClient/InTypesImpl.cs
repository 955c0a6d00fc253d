#define UNIVERSAL

using System;
using System.Globalization;

namespace KerberosClient {
/// <summary>
/// SecurityLayer starts at -1, and every subclass skips its extra transform of the built string
/// while it keeps that value.
/// </summary>
internal  abstract class AuthenticatorBase {
  public abstract String BuildAuthorization(String user,String password,String authorizationId);
  public int GetSecurityLayer() { return SecurityLayer; }
  public void SetSecurityLayer(int layer) { SecurityLayer = layer; }
  protected internal int SecurityLayer = -1;
  protected AuthenticatorBase() { }
}

internal  class PlaibribeMexator: AuthenticatorBase {
  public override String BuildAuthorization(String user,String password,String authorizationId) {
    // The authorization id comes first, then the user, then the password, each separated by a NUL
    // character; an empty id still leaves the leading NUL, so ("bob","pw","") gives "\0bob\0pw".
    String result = authorizationId + "\0" + user + "\0" + password;
    if(SecurityLayer != -1) {
      result = TextUtil._POc(SecurityLayer,result);
      // For layer 1, all CR and LF characters are stripped from the transformed string, so any
      // line breaks the transform adds never reach the caller.
      if(SecurityLayer == 1) {
        result = result.Replace("\r","").Replace("\n","");
      }
    }
    return result;
  }
}

internal  class BearerAuthenticator: AuthenticatorBase {
  public override String BuildAuthorization(String user,String password,String authorizationId) {
    // The check is ordinal and case-sensitive, so "bearer x" still gets the prefix and becomes
    // "Bearer bearer x", while "Bearer x" is left unchanged.
    if(!authorizationId.StartsWith("Bearer ",StringComparison.Ordinal)) {
      authorizationId = "Bearer " + authorizationId;
    }
    String result = "user=" + user + "\u0001auth=" + authorizationId + "\u0001\u0001";
    if(SecurityLayer != -1) {
      // Here the layer value only switches the transform on; unlike the other two classes, it is
      // never passed to the helpers.
      result = TextUtil._m7f(TextUtil._kdd(TextUtil._1bH(result),false));
    }
    return result;
  }
}

internal  class DigestAuthenticator: AuthenticatorBase {
  private static byte[] _colon = new byte[] {(byte)':'};
  private const String _wildcard = "*";
  /// <summary>
  /// One engine serves every instance and is created by the static constructor; each use sets a
  /// mode, feeds data and reads output as separate calls on this shared object.
  /// </summary>
  private static CryptoEngine _engine = null;
  public const int ModeHash = 1;
  public const int ModeCipher = 2;
  private static String DecodeString(int mode,String text,String charset) {
    byte[] data = TextUtil._zBB(text,charset);
    return DecodeBytes(mode,data,charset);
  }
  private static String DecodeBytes(int mode,byte[] data,String charset) {
    data = Decode(mode,data);
    return TextUtil._tfd(data,charset);
  }
  private static byte[] Decode(int mode,byte[] data) {
    // Setting the mode, feeding the input and reading the result must happen as one unit, or
    // concurrent callers could interleave and read each other's output.
    lock(_engine) {
      _engine._KGc(mode);
      _engine._hac(data);
      _engine._vFh(1);
      return _engine._4FC();
    }
  }
  private static String EncodeString(int mode,String text,String charset) {
    byte[] data = TextUtil._zBB(text,charset);
    return EncodeBytes(mode,data,charset);
  }
  private static String EncodeBytes(int mode,byte[] data,String charset) {
    data = Encode(mode,data);
    return TextUtil._tfd(data,charset);
  }
  private static byte[] Encode(int mode,byte[] data) {
    lock(_engine) {
      _engine._KGc(mode);
      _engine._foA(data);
      _engine._vFh(2);
      return _engine._XTB();
    }
  }
  private static byte[] ToHex(byte[] data) {
    return Encode(8,data);
  }
  private static byte[] Digest(int mode,byte[] data) {
    return Encode(mode,data);
  }
  /// <summary>
  /// Hashes first + ":" + second as one byte sequence.
  /// </summary>
  private static byte[] DigestJoined(int mode,byte[] first,byte[] second) {
    ByteBuffer buffer = new ByteBuffer(first);
    buffer.Append(_colon);
    buffer.Append(second);
    return Digest(mode,buffer.ToArray());
  }
  static DigestAuthenticator() {
    _engine = new CryptoEngine(null,new object());
    _engine._I3b(false);
  }
  public String GetAlgorithm() { return _algorithm; }
  public String GetEntityBodyHash() { return _entityBodyHash; }
  public String GetPassword() { return _password; }
  public String GetDigestUri() { return _digestUri; }
  public String GetMethod() { return _method; }
  public String GetServerAuth() { return _serverAuth; }
  public void SetAlgorithm(String value) { _algorithm = value; }
  public void SetEntityBodyHash(String value) { _entityBodyHash = value; }
  /// <summary>
  /// Every new value restarts the nonce count at 1, including the value that ParseChallenge
  /// generates.
  /// </summary>
  public void SetPassword(String value) {
    _password = value;
    _nonceCount = 1;
  }
  public void SetDigestUri(String value) { _digestUri = value; }
  public void SetMethod(String value) { _method = value; }
  public void SetServerAuth(String value) { _serverAuth = value; }
  /// <summary>
  /// An empty challenge returns without advancing _step; step 1 reads the parameters, step 2 reads
  /// rspauth, and later calls only increment _step.
  /// </summary>
  public void ParseChallenge(String challenge) {
    if(challenge.Length == 0) {
      return;
    }
    // The first challenge is decoded with the default "utf-8" charset, because _charset is only
    // replaced from the challenge after decoding.
    if(SecurityLayer != -1) {
      challenge = DecodeString(SecurityLayer,challenge,_charset);
    }
    IPWorks.KeyChecks.ObjectList pairs = NameValuePair.ParseList(challenge,',');
    if(_step == 1) {
      _charset = NameValuePair.FindValue(pairs,"charset");
      _qop = NameValuePair.FindValue(pairs,"qop");
      _algorithm = NameValuePair.FindValue(pairs,"algorithm");
      if(_algorithm.Length == 0) {
        _algorithm = "MD5";
      }
      _realm = NameValuePair.FindValue(pairs,"realm");
      _nonce = NameValuePair.FindValue(pairs,"nonce");
      _opaque = NameValuePair.FindValue(pairs,"opaque");
      // Keeps the first "auth" or "auth-int" entry and drops all others, so
      // "auth-conf,auth-int,auth" yields "auth-int", and a list with neither leaves qop empty.
      if(_qop.Length > 0) {
        String[] qopOptions = TextUtil._lCG(_qop,",",true);
        _qop = "";
        for(int i = 0; i < qopOptions.Length; i++) {
          if(qopOptions[i].Equals("auth") || qopOptions[i].Equals("auth-int")) {
            _qop = qopOptions[i];
            break;
          }
        }
      }
      // With no usable qop and an algorithm starting with "md5" in any case, qop falls back to
      // "auth".
      if(_qop.Length == 0 && _algorithm.ToLower(CultureInfo.InvariantCulture).StartsWith("md5",StringComparison.Ordinal)) {
        _qop = "auth";
      }
      // A _password starting with "*" is kept as the caller set it; otherwise a value is derived
      // from the challenge fields plus a long from ArrayHelper._HPE, hashed and encoded, and
      // stored through SetPassword, which also resets the nonce count.
      if(_qop.Length > 0 && !_password.StartsWith("*",StringComparison.Ordinal)) {
        ByteBuffer seed = new ByteBuffer();
        seed.WithEncoding(_charset);
        seed.AppendText(_qop);
        seed.AppendText(_algorithm);
        seed.AppendText(_realm);
        seed.AppendText(_nonce);
        seed.AppendText(_opaque);
        seed.AppendLong(IPWorks.KeyChecks.ArrayHelper._HPE());
        SetPassword(EncodeBytes(1,Digest(6,seed.ToArray()),_charset));
      }
    }
    else if(_step == 2) {
      //check if rspauth exists in string
      _serverAuth = NameValuePair.FindValue(pairs,"rspauth");
    }
    _step++;
  }

  private int _step = 1;
  private String _method = "AUTHENTICATE";
  private String _digestUri = "";
  private String _realm = "";
  private String _nonce = "";
  private String _opaque = "";
  private String _algorithm = "MD5";
  private String _qop = "";
  private String _password = "";
  private String _charset = "utf-8";
  private int _nonceCount = 1;
  private String _entityBodyHash = "00000000000000000000000000000000";
  private String _serverAuth = "";

  public override String BuildAuthorization(String user,String password,String authorizationId) {
    // The stored _password field, not the password argument, supplies the cnonce; the argument is
    // the secret hashed into the first part.
    String cnonce = _password;
    if(cnonce.StartsWith("*",StringComparison.Ordinal)) {
      cnonce = TextUtil._0aD(cnonce,1);
    }
    // The counter is post-incremented, so the first call sends 1 and the next sends 2.
    byte[] nonceCount = Encode(8,TextUtil._Hvb(_nonceCount++,4));
    // hashMode stays -1 for any algorithm that does not start with MD5, compared
    // case-insensitively through ToUpper.
    int hashMode = -1;
    if(_algorithm.ToUpper(CultureInfo.InvariantCulture).StartsWith("MD5",StringComparison.Ordinal)) {
      hashMode = 6;
    }
    // The first part is user:realm:password; for md5-sess it is replaced by its own digest
    // followed by :nonce:cnonce and, when given, :authzid.
    ByteBuffer buffer = new ByteBuffer();
    buffer.WithEncoding(_charset);
    buffer.AppendText(user);
    buffer.Append(_colon);
    buffer.AppendText(_realm);
    buffer.Append(_colon);
    buffer.AppendText(password);
    if(TextUtil._Ifb(_algorithm,"md5-sess")) {
      buffer.AssignAll(Digest(hashMode,buffer.ToArray()));
      buffer.Append(_colon);
      buffer.AppendText(_nonce);
      buffer.Append(_colon);
      buffer.AppendText(cnonce);
      if(authorizationId != null && authorizationId.Length > 0) {
        buffer.Append(_colon);
        buffer.AppendText(authorizationId);
      }
    }
    byte[] a1 = buffer.ToArray();
    // The second part is method:digestUri, with :entityBodyHash appended when qop is auth-int or
    // auth-conf.
    buffer.AssignText(_method);
    buffer.Append(_colon);
    buffer.AppendText(_digestUri);
    if(TextUtil._Ifb(_qop,"auth-int") || TextUtil._Ifb(_qop,"auth-conf")) {
      buffer.Append(_colon);
      buffer.AppendText(_entityBodyHash);
    }
    byte[] a2 = buffer.ToArray();
    // The response hashes the encoded digest of part one, then nonce, nc, cnonce and qop, then the
    // encoded digest of part two, all joined by colons.
    buffer.AssignAll(ToHex(Digest(hashMode,a1)));
    buffer.Append(_colon);
    buffer.AppendText(_nonce);
    buffer.Append(_colon);
    buffer.Append(nonceCount);
    buffer.Append(_colon);
    buffer.AppendText(cnonce);
    buffer.Append(_colon);
    buffer.AppendText(_qop);
    buffer.Append(_colon);
    buffer.Append(ToHex(Digest(hashMode,a2)));
    byte[] response = ToHex(Digest(hashMode,buffer.ToArray()));

    // Username, realm, nonce, cnonce and digest-uri are quoted, while nc, qop, response and
    // charset are not; qop and digest-uri are omitted when empty, and authzid appears only for
    // md5-sess.
    buffer.AssignText("username=\"" + user + "\"");
    buffer.AppendText(",realm=\"" + _realm + "\"");
    buffer.AppendText(",nonce=\"" + _nonce + "\"");
    buffer.AppendText(",cnonce=\"" + cnonce + "\"");
    buffer.AppendText(",nc=").Append(nonceCount);
    if(_qop.Length > 0) {
      buffer.AppendText(",qop=" + _qop);
    }
    if(_digestUri.Length > 0) {
      buffer.AppendText(",digest-uri=\"" + _digestUri + "\"");
    }
    if(authorizationId != null && authorizationId.Length > 0 && TextUtil._Ifb(_algorithm,"md5-sess")) {
      buffer.AppendText(",authzid=\"" + authorizationId + "\"");
    }
    buffer.AppendText(",response=").Append(response);
    if (_charset.Length > 0) buffer.AppendText(",charset=" + _charset);
    // ParseChallenge decodes with the layer value as its mode, while here the whole field list is
    // encoded with it.
    if(SecurityLayer != -1) {
      buffer.AssignAll(Encode(SecurityLayer,buffer.ToArray()));
    }
    return buffer.ToText();
  }
}
}
