/*
 * Builds DIGEST-MD5 client responses as RFC 2831 defines them. ProcessChallenge must handle the
 * server's first challenge before GetResponse is called, because it stores the realm, nonce, qop,
 * algorithm and charset, and it may create the client nonce that GetResponse uses. A second
 * challenge supplies rspauth, which GetResponseAuth returns. All hashing, hex conversion and
 * transfer encoding go through one static codec, and every instance uses it under a lock.
 */
using System;

namespace ixdeZo {
  internal sealed class SaslDigestMd5Mechanism : SaslMechanism {
    private static byte[] Colon = new byte[] {58}; // 58 is ':'
    private static zB Codec = null;

    /// <summary>
    /// Codec is configured once here and shared by all instances; each use sets its format before
    /// it passes data in.
    /// </summary>
    static SaslDigestMd5Mechanism() {
      Codec = new zB(null, new object());
      Codec.PE(false);
    }

    private static string DecodeText(int format, string text, string textCharset) {
      byte[] data = dxa.sg(text, textCharset);
      return DecodeToText(format, data, textCharset);
    }

    private static string DecodeToText(int format, byte[] data, string textCharset) {
      data = Decode(format, data);
      return dxa.sh(data, textCharset);
    }

    private static byte[] Decode(int format, byte[] data) {
      // The lock keeps the format, input and output calls on the shared codec together, so
      // concurrent callers cannot mix formats or read each other's results.
      lock(Codec) {
        Codec.Px(format);
        Codec.i(data);
        Codec.PO(1);
        return Codec.g();
      }
    }

    private static string EncodeToText(int format, byte[] data, string textCharset) {
      data = Encode(format, data);
      return dxa.sh(data, textCharset);
    }

    private static byte[] Encode(int format, byte[] data) {
      lock(Codec) {
        Codec.Px(format);
        Codec.t(data);
        Codec.PO(2);
        return Codec.o();
      }
    }

    private static byte[] ToHex(byte[] data) {
      return Encode(8, data);
    }

    private static byte[] Digest(int hashAlgorithm, byte[] data) {
      return Encode(hashAlgorithm, data);
    }

    /// <summary>
    /// step counts non-empty challenges: 1 expects the server's initial challenge and 2 the final
    /// challenge that carries rspauth.
    /// </summary>
    private int step = 1;
    private string method = "AUTHENTICATE";
    private string digestUri = "";
    private string realm = "";
    private string nonce = "";
    private string opaque = "";
    private string algorithm = "MD5";
    private string qop = "";
    private string clientNonce = "";
    private string charset = "utf-8";
    /// <summary>
    /// nonceCount feeds the nc field and advances once for each GetResponse call; SetClientNonce
    /// resets it to 1.
    /// </summary>
    private int nonceCount = 1;
    /// <summary>
    /// These thirty-two zeros go into A2 when qop is auth-int or auth-conf.
    /// </summary>
    private string emptyBodyHash = "00000000000000000000000000000000";
    private string responseAuth = "";


    public string GetResponseAuth() {
      return responseAuth;
    }

    public void SetClientNonce(string value) {
      clientNonce = value;
      nonceCount = 1;
    }

    public void SetDigestUri(string value) {
      digestUri = value;
    }

    public void ProcessChallenge(string challenge) {
      // An empty challenge is ignored and does not advance step.
      if(challenge.Length == 0)
        return;
      if(encoding != -1) {
        challenge = DecodeText(encoding, challenge, charset);
      }
      dSJ pairs = SB.k(challenge, ',');
      if(step == 1) {
        charset = SB.V(pairs, "charset");
        qop = SB.V(pairs, "qop");
        algorithm = SB.V(pairs, "algorithm");
        if(algorithm.Length == 0) {
          algorithm = "MD5";
        }

        realm = SB.V(pairs, "realm");
        nonce = SB.V(pairs, "nonce");
        opaque = SB.V(pairs, "opaque");
        if(qop.Length > 0) {
          // Keeps the first offered option that is auth or auth-int: "auth-conf,auth-int,auth"
          // yields auth-int, and a list with neither leaves qop empty.
          string[] options = dxa.o(qop, ",", true);
          qop = "";
          for(int index = 0; index < options.Length; index++) {
            if(options[index].Equals("auth") || options[index].Equals("auth-int")) {
              qop = options[index];
              break;
            }
          }

        }

        // If no usable qop was found, algorithms that start with md5 in any case fall back to
        // auth.
        if(qop.Length == 0 && algorithm.ToLower(System.Globalization.CultureInfo.InvariantCulture).StartsWith("md5", StringComparison.Ordinal))
          qop = "auth";

        // A client nonce that starts with * is left as the caller set it. Otherwise a new one is
        // made by hashing the challenge fields and dxS.V(), then encoding the hash in format 1,
        // which also resets nonceCount.
        if(qop.Length > 0 && !clientNonce.StartsWith("*", StringComparison.Ordinal)) {
          dxo nonceSource = new dxo();
          nonceSource.g(charset);
          nonceSource.R(qop);
          nonceSource.R(algorithm);
          nonceSource.R(realm);
          nonceSource.R(nonce);
          nonceSource.R(opaque);
          nonceSource.k(dxS.V());
          SetClientNonce(EncodeToText(1, Digest(6, nonceSource.Dj()), charset));
        }
      }
      else if(step == 2) {
        responseAuth = SB.V(pairs, "rspauth");
      }

      step++;
    }

    public override string GetResponse(string user, string password, string authorizationId) {
      String cnonce = clientNonce;
      // For a nonce that starts with *, the value from dxa.sa(cnonce, 1) is what goes into both
      // the hash and the cnonce field.
      if(cnonce.StartsWith("*", StringComparison.Ordinal)) {
        cnonce = dxa.sa(cnonce, 1);
      }

      // nc is built from the current count, and then nonceCount advances, so repeated calls send
      // rising counts.
      byte[] count = Encode(8, dxa.sp(nonceCount++, 4));
      int hashAlgorithm = -1;
      // hashAlgorithm becomes 6 only when the algorithm starts with MD5 in any case; otherwise -1
      // is passed on to Digest.
      if(algorithm.ToUpper(System.Globalization.CultureInfo.InvariantCulture).StartsWith("MD5", StringComparison.Ordinal)) {
        hashAlgorithm = 6;
      }

      dxo buffer = new dxo();
      buffer.g(charset);
      buffer.R(user);
      buffer.e(Colon);
      buffer.R(realm);
      buffer.e(Colon);
      buffer.R(password);
      // For md5-sess, A1 becomes H(user:realm:password):nonce:cnonce, plus :authzid when one is
      // given; otherwise A1 stays user:realm:password.
      if(dxa.sF(algorithm, "md5-sess")) {
        buffer.i(Digest(hashAlgorithm, buffer.Dj()));
        buffer.e(Colon);
        buffer.R(nonce);
        buffer.e(Colon);
        buffer.R(cnonce);
        if(authorizationId != null && authorizationId.Length > 0) {
          buffer.e(Colon);
          buffer.R(authorizationId);
        }
      }

      byte[] a1 = buffer.Dj();
      // encode a2 for the body response
      buffer.P(method);
      buffer.e(Colon);
      buffer.R(digestUri);
      // A2 is AUTHENTICATE:digest-uri, extended with the zero body hash when qop is auth-int or
      // auth-conf.
      if(dxa.sF(qop, "auth-int") || dxa.sF(qop, "auth-conf")) {
        buffer.e(Colon);
        buffer.R(emptyBodyHash);
      }

      byte[] a2 = buffer.Dj();
      // hash(h(a1):nonce:nc:cnonce:qop:h(a2))
      buffer.i(ToHex(Digest(hashAlgorithm, a1)));
      buffer.e(Colon);
      buffer.R(nonce);
      buffer.e(Colon);
      buffer.e(count);
      buffer.e(Colon);
      buffer.R(cnonce);
      buffer.e(Colon);
      buffer.R(qop);
      buffer.e(Colon);
      buffer.e(ToHex(Digest(hashAlgorithm, a2)));
      byte[] response = ToHex(Digest(hashAlgorithm, buffer.Dj()));
      // The reply is a list of comma-separated name=value pairs. Strings are quoted, but nc, qop
      // and response are not, and authzid is sent only for md5-sess.
      buffer.P("username=\"" + user + "\"");
      buffer.R(",realm=\"" + realm + "\"");
      buffer.R(",nonce=\"" + nonce + "\"");
      buffer.R(",cnonce=\"" + cnonce + "\"");
      buffer.R(",nc=").e(count);
      if(qop.Length > 0) {
        buffer.R(",qop=" + qop);
      }

      if(digestUri.Length > 0) {
        buffer.R(",digest-uri=\"" + digestUri + "\"");
      }
      if(authorizationId != null && authorizationId.Length > 0 && dxa.sF(algorithm, "md5-sess")) {
        buffer.R(",authzid=\"" + authorizationId + "\"");
      }

      buffer.R(",response=").e(response);
      if (charset.Length > 0) buffer.R(",charset=" + charset);
      // When an encoding is set, the whole reply is encoded in that format before it is returned.
      if(encoding != -1) {
        buffer.i(Encode(encoding, buffer.Dj()));
      }

      return buffer.Dy();
    }
  }
}
