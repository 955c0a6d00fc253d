/*
 * Builds a JSON header object from buffered fields, extra headers, a certificate chain and keys.
 * ToString first lets the subclass fill a list through WriteHeaders, then appends the common
 * fields that are set in a fixed order and the extra headers last, and writes every entry with a
 * JsonWriter. A set payload bypasses all of this in ToString and WriteSerialized. The constructor
 * and Reset both run ClearFields. Static helpers add header entries, write a chain as a JSON array
 * and verify a chain.
 */
using System;
using telvinor240O.System;
using System.Threading.Tasks;
#pragma warning disable 1591

namespace XmlEncryption {
  internal abstract class JoseHeader : KeyContainerBase {

    #region Public Members

    private ByteBuffer3 contentType = new ByteBuffer3();
    public void AddContentType(string value) { contentType.v(value); }

    private ByteBuffer3 critical = new ByteBuffer3();
    public void AddCritical(string value) { critical.v(value); }

    private ByteBuffer3 jwk = new ByteBuffer3();
    public void AddJwk(string value) { jwk.v(value); }

    private ByteBuffer3 jku = new ByteBuffer3();
    public void AddJku(string value) { jku.v(value); }

    private ByteBuffer3 keyId = new ByteBuffer3();
    public void AddKeyId(string value) { keyId.v(value); }
    public string GetKeyId() {
    return keyId.xw();
  }

    private ByteBuffer3 type = new ByteBuffer3();
    public void SetType(string value) { type.v(value); }

    private ByteBuffer3 x5c = new ByteBuffer3();
    public void AddX5c(string value) { x5c.v(value); }

    private ByteBuffer3 x5t = new ByteBuffer3();
    public void AddX5t(string value) { x5t.v(value); }

    /// <summary>
    /// Unlike AddX5t, this goes through SetThumbprint, which runs xF() on the buffer before storing
    /// a re-encoded value; AddX5tS256 and SetX5tS256 differ in the same way.
    /// </summary>
    public void SetX5t(string value) { SetThumbprint(value, x5t); }

    private ByteBuffer3 x5tS256 = new ByteBuffer3();
    public void AddX5tS256(string value) { x5tS256.v(value); }

    public void SetX5tS256(string value) { SetThumbprint(value, x5tS256); }

    private ByteBuffer3 x5u = new ByteBuffer3();
    public void AddX5u(string value) { x5u.v(value); }

    private ByteBuffer3 initVector = new ByteBuffer3();
    public void SetInitVector(byte[] value) { initVector.o(value); }
    public byte[] GetInitVector() {
      return initVector.xg();
  }

    private ByteBuffer3 authTag = new ByteBuffer3();
    public void SetAuthTag(byte[] value) { authTag.o(value); }
    public byte[] GetAuthTag() {
      return authTag.xg();
  }

    private ByteBuffer3 payload = new ByteBuffer3();
    public void SetPayload(string value) { payload.v(value); }

    private EntryList extraHeaders = new EntryList();

    private StringList criticalHeaders = new StringList();

    private StringList understoodHeaders = new StringList();

    private StringList certificateChain = new StringList();

    public StringList GetCertificateChain() {
      return certificateChain;
  }
    public void AddCertificate(string value) {
      certificateChain.e(value);
  }
    public void ClearCertificates() {
      certificateChain.U();
  }

    private EntryList keys = new EntryList();

    public EntryList GetKeys() {
      return keys;
  }
    public void AddKey(string value) {
      // The key text is wrapped as a CertificateRef with the constant 9, the same one
      // VerifyChainAsync uses for joined PEM text.
      CertificateRef key = new CertificateRef(9, value, "", "*");
      keys.Add(key);
  }

    protected internal CertificateRef signingKey = null;
    public void SetSigningKey(CertificateRef value) {
      signingKey = value;
  }

    /// <summary>
    /// ToString calls this on an empty list before adding any common field, so a subclass's entries
    /// come first in the JSON.
    /// </summary>
    protected internal abstract void WriteHeaders(EntryList t);
    public virtual void Reset() { ClearFields(); }

    public JoseHeader() {
      this.ClearFields();
    }

    public void AddExtraHeader(string name, string value, int type) {
      AddHeader(extraHeaders, name, value, type);
  }
    /// <summary>
    /// Each entry of hdrs must be a HeaderEntry or the cast throws; the entries are added to
    /// extraHeaders, and hdrs itself is not kept.
    /// </summary>
    public void SetExtraHeaders(EntryList hdrs) {
      extraHeaders.Clear();
      for (int i = 0; i < hdrs.Count; ++i) {
        HeaderEntry hdr = (HeaderEntry) hdrs[i];
        extraHeaders.Add(hdr);
      }
    }

    /// <summary>
    /// Returns false at the first critical name whose G() result in understoodHeaders is negative;
    /// with no critical names it returns true.
    /// </summary>
    public bool ValidateCriticalHeaders()
    {
      if (criticalHeaders.X() > 0)
      {
        for (int i = 0; i < criticalHeaders.X(); ++i)
        {
          if (understoodHeaders.G(criticalHeaders.p(i)) < 0) return false;
        }
      }

      return true;
    }

    public override string ToString() {
      ByteBuffer3 sb = new ByteBuffer3();
      // A set payload takes precedence, so the header fields are ignored and the result comes from
      // BufferCipher.q over the payload text.
      if (payload.xu() > 0) {
        BufferCipher.q(payload.xw(), sb);
        return sb.xw();
      }
      else {
        EntryList Headers_ = new EntryList();
        WriteHeaders(Headers_);
        // A field is appended only when its xu() is positive, and in this order; crit and x5c get
        // type 1 and the rest get type 2, a value later handed to WritePropertyAndToken.
        if (type.xu() > 0) {
          AddHeader(Headers_, "typ", type.xw(), 2);
        }
        if (contentType.xu() > 0) {
          AddHeader(Headers_, "cty", contentType.xw(), 2);
        }
        if (critical.xu() > 0) {
          AddHeader(Headers_, "crit", critical.xw(), 1);
        }
        if (keyId.xu() > 0) {
          AddHeader(Headers_, "kid", keyId.xw(), 2);
        }
        if (jku.xu() > 0) {
          AddHeader(Headers_, "jku", jku.xw(), 2);
        }
        if (jwk.xu() > 0) {
          AddHeader(Headers_, "jwk", jwk.xw(), 2);
        }
        if (x5u.xu() > 0) {
          AddHeader(Headers_, "x5u", x5u.xw(), 2);
        }
        if (x5t.xu() > 0) {
          AddHeader(Headers_, "x5t", x5t.xw(), 2);
        }
        if (x5tS256.xu() > 0) {
          AddHeader(Headers_, "x5t#S256", x5tS256.xw(), 2);
        }
        if (x5c.xu() > 0) {
          AddHeader(Headers_, "x5c", x5c.xw(), 1);
        }
        if (initVector.xu() > 0) {
          ByteBuffer3 eiv = new ByteBuffer3();
          BufferCipher.u(initVector.xg(), 0, initVector.xu(), eiv);
          AddHeader(Headers_, "iv", eiv.xw(), 2);
        }
        if (authTag.xu() > 0) {
          ByteBuffer3 etag = new ByteBuffer3();
          BufferCipher.u(authTag.xg(), 0, authTag.xu(), etag);
          AddHeader(Headers_, "tag", etag.xw(), 2);
        }
        // Extra headers come last and are not checked against names already in the list, so a
        // repeated name is written again.
        for (int i = 0; i < extraHeaders.Count; ++i) {
          HeaderEntry hdr = (HeaderEntry) extraHeaders[i];
          AddHeader(Headers_, hdr.Y(), hdr.m(), hdr.v());
        }

        JsonWriter JSONB = new JsonWriter(this, this);
        JSONB.WriteStartObject();
        for (int i = 0; i < Headers_.Count; ++i) {
          HeaderEntry hdr = (HeaderEntry) Headers_[i];
          JSONB.WritePropertyAndToken(hdr.Y(), hdr.m(), hdr.v());
        }
        JSONB.WriteEndObject();
        sb.v(JSONB.GetOutput());
        return sb.xw();
      }
    }

    /// <summary>
    /// With a payload, its text goes straight into encodedText and skips the BufferCipher.q step
    /// that ToString uses; otherwise the JSON from ToString goes through BufferCipher.p.
    /// </summary>
    public void WriteSerialized(ByteBuffer3 encodedText) {
      if (payload.xu() > 0) {
        encodedText.Q(payload.xw(), payload.xu());
        return;
      }

      string enc = ToString();
      BufferCipher.p(enc, encodedText);
    }

    /// <summary>
    /// Walks x5c with 1-based indexes: it saves the parser path, checks /json/x5c/[1], then ../[2],
    /// ../[3] and so on until one is not a valid token, and then restores the saved path. For two
    /// elements, [1] and [2] are added and the check of [3] ends the loop.
    /// </summary>
    public void ReadCertificateChain(JsonWriter JSONParser) {
      ByteBuffer3 pf0 = new ByteBuffer3();
      ByteBuffer3 pf1 = new ByteBuffer3();
      ByteBuffer3 pf2 = new ByteBuffer3();
      string PEM_BEGIN = "-----BEGIN CERTIFICATE-----";
      string PEM_END = "-----END CERTIFICATE-----";
      int pfi = 1;
      pf0.v(JSONParser.GetPath());
      JSONParser.SetPath("/json/x5c");
      bool haspf = JSONParser.IsValidToken("/json/x5c/["+1+"]");

      // The chain is emptied first, so with no x5c array it ends up empty rather than keeping
      // older entries.
      certificateChain.U();
      while (haspf) {
        pf2.v(PEM_BEGIN);
        pf2.I('\n');
        pf2.k(JSONParser.GetRecordEnd());
        pf2.I('\n');
        pf2.k(PEM_END);
        certificateChain.e(pf2.xw());

        pf1.v("../[");
        pf1.U(++pfi);
        pf1.I(']');
        haspf = JSONParser.IsValidToken(pf1.xw());
      }
      JSONParser.SetPath(pf0.xw());
    }

    public static void AddHeader(EntryList hdrs, string name, string value, int type) {
      HeaderEntry hdr = new HeaderEntry();
      hdr.S(name);
      hdr.k(value);
      hdr.d(type);

      hdrs.Add(hdr);
  }

    public static void WriteChainJson(StringList chain, ByteBuffer3 jarr) {
      // An empty chain writes nothing to jarr, not even brackets.
      if (chain.X() == 0) return;

      ByteBuffer3 tmp = new ByteBuffer3();

      jarr.I('[');
      // Entries are comma-separated. Each one has the PEM marker lines and the \r\n pairs passed
      // to U with an empty replacement, then goes through xq() and is written between double
      // quotes.
      for (int j = 0; j < chain.X(); ++j) {
        if (j > 0) { jarr.I(','); }
        jarr.I('"');
        tmp.v(chain.p(j));
        tmp.U("-----BEGIN CERTIFICATE-----", "");
        tmp.U("-----END CERTIFICATE-----", "");
        tmp.U("\r\n", "");
        tmp.xq();
        jarr.k(tmp.xw());
        jarr.I('"');
      }
      jarr.I(']');
    }

    public static async Task VerifyChainAsync(CertificateRef certificate, StringList certs, EntryList hdrs, int options) {
			int opts = options;
			// Any entry in hdrs clears bit 0x10 from the validation flags.
			if (hdrs.Count > 0) opts &= ~0x10;
			
			CertificateRef ec0 = certificate;
			// With more than one certificate, every PEM is followed by \r\n and all are joined
			// into a new CertificateRef that keeps certificate.nB(); with zero or one, the given
			// certificate is used as it is.
			if (certs.X() > 1) {
				string pems = ""; int i;
				for (i = 0; i < certs.X(); ++i) {
					pems += certs.p(i) + "\r\n";
				}
				ec0 = new CertificateRef(9, pems, "", certificate.nB(), "UseInternalSecurityAPI=True");
				pems = null;
			}

			string crl0 = ""; int j;
			// Each hdrs entry must be a CertificateRef, and its nK(ns()) text plus \r\n becomes
			// one line of the exclude filter.
			for (j = 0; j < hdrs.Count; ++j) {
				crl0 += StringUtils.nK(((CertificateRef) hdrs[j]).ns()) + "\r\n";
			}

			CertificateChainVerifier cpb = new CertificateChainVerifier();
			cpb.SetExcludeFilter(crl0);
			cpb.SetValidationFlags(opts);
			cpb.SetAllowNativeVerify(false);
			uint result = await cpb.VerifyChainAsync(ec0, new string[1], new string[1]);
			// Any nonzero result throws ArchiveException 401. The KeyFormatter.un text follows a
			// colon unless StringUtils.ny holds for it, in which case the message ends with a
			// period.
			if (result != 0) {
				string message = KeyFormatter.un(result);
				throw new ArchiveException(401, "Failed to verify the certificate chain" + (StringUtils.ny(message) ? "." : ": " + message));
			}
    }

    /// <summary>
    /// keys is the one collection not cleared here, so keys added by AddKey survive Reset.
    /// </summary>
    private void ClearFields() {
      contentType.xF();
      critical.xF();
      jwk.xF();
      jku.xF();
      keyId.xF();
      type.xF();
      x5c.xF();
      x5t.xF();
      x5tS256.xF();
      x5u.xF();
      initVector.xF();
      authTag.xF();
      payload.xF();
      extraHeaders.Clear();
      certificateChain.U();
      criticalHeaders.U();
      understoodHeaders.U();
      signingKey = null;
    }

    /// <summary>
    /// value goes through BufferCipher.d into a scratch buffer, and BufferCipher.u then writes that
    /// result into buf after xF(); iv and tag use the same BufferCipher.u step in ToString.
    /// </summary>
    private void SetThumbprint(string value, ByteBuffer3 buf) {
      ByteBuffer3 t = new ByteBuffer3();
      buf.xF();
      BufferCipher.d(value, t);
      BufferCipher.u(t.xg(), 0, t.xu(), buf);
    }
    #endregion

  }
}
