/*
 * Stores the settings of one signature reference in ByteBuffer3 fields and drives a DigestPipe
 * from them. WriteReference sets up the pipe from the current digest method, canonicalization
 * tokens and key info names. ProcessInput then feeds data into the same pipe. On the final call,
 * ProcessInput may replace the inclusive prefixes with a value read back from the pipe. Both
 * constructors start from the defaults that Reset sets.
 */
namespace XmlEncryption {
    using System;
#pragma warning disable 1591
    
    internal sealed class SignatureReference : ICloneable {
      private bool enabled;

      /// <summary>
      /// The canonicalization method is split on commas into rel_url, and the key info name into
      /// rel_base with empty entries kept, so the i-th key info name pairs with the i-th method.
      /// For example, "EXC,ENVELOPED" sends EXC to m and ends with env set, so the closing C14N
      /// call gets canonicalization true. "ENVELOPED,EXC" leaves canonicalization as passed,
      /// because the later token clears env.
      /// </summary>
      public void WriteReference(ITransformHost jws, bool isSerial, bool canonicalization, bool enveloped, string ns) {
        StringList rel_url = new StringList();
        StringList rel_base = new StringList();
        digestPipe.ih();
        digestPipe.SetListener(jws);
        digestPipe.SetByteCount(0L);
        digestPipe.SetAlgorithm(GetDigestMethod());
        digestPipe.WriteTokens(GetCanonicalizationMethod(), ",", rel_url);
        digestPipe.WriteTokensKeepEmpty(GetKeyInfoName(), ",", rel_base);
        bool nonenveloped = false;
        bool env = false;
        for (int i = 0; i < rel_url.X(); i++) {
          if (SignatureUtilities.MatchesValue("ENVELOPED", rel_url.p(i))) {
            env = true;
            // In serial mode, an ENVELOPED token calls c with ns, or with "Signature" when ns is
            // null, and skips the rest of the loop body; otherwise the token only marks env.
            if (isSerial) {
              digestPipe.c(ns == null ? "Signature" : ns, 1);
              continue;
            }
          } else {
            env = false;
            nonenveloped = true;
            digestPipe.m(rel_url.p(i), GetUri(), canonicalization, enveloped, rel_base.p(i));
          }
        }
        // Only the last token decides this, because each non-ENVELOPED token resets env to false.
        if (env) {
          canonicalization = true;
        }
        digestPipe.m("C14N", "", canonicalization, enveloped, "");
        // Runs only when no token was anything other than ENVELOPED.
        if (!nonenveloped) digestPipe.c(GetUri(), 0);
      }


      private ByteBuffer3 uri = new ByteBuffer3();
      private ByteBuffer3 id = new ByteBuffer3();
      private ByteBuffer3 digestMethod = new ByteBuffer3();
      private ByteBuffer3 inclusivePrefixes = new ByteBuffer3();
      private ByteBuffer3 canonicalizationMethod = new ByteBuffer3();
      private ByteBuffer3 keyInfoName = new ByteBuffer3();
      private DigestPipe digestPipe = new DigestPipe();
      /// <summary>
      /// Reset runs first, so the key info name and the enabled flag start from Reset's values,
      /// since this constructor takes neither.
      /// </summary>
      public SignatureReference(string uri, string id, string digestMethod, string inclusivePrefixes, string canonicalizationMethod) {
        Reset();
        this.uri.v(uri);
        this.id.v(id);
        this.digestMethod.v(digestMethod);
        this.inclusivePrefixes.v(inclusivePrefixes);
        this.canonicalizationMethod.v(canonicalizationMethod);
      }

      public SignatureReference() {
        Reset();
      }

      public void Reset() {
        this.uri.v("/");
        id.xF();
        this.digestMethod.v("SHA1");
        inclusivePrefixes.xF();
        canonicalizationMethod.v("C14N");
        keyInfoName.xF();
        enabled = false;
      }

      /// <summary>
      /// On the ending call, the inclusive prefixes are replaced by digestPipe.c() only when the
      /// pipe's byte count is above zero; otherwise the earlier value stays.
      /// </summary>
      public void ProcessInput(string data, bool ending) {
        digestPipe.Y(data, ending);
        if (ending) {
          if (digestPipe.GetByteCount() > 0L) {
            SetInclusivePrefixes(digestPipe.c());
          }
        }
      }

      public string GetUri() {
        return this.uri.xw();
      }

      public string GetId() {
        return id.xw();
      }

      public string GetDigestMethod() {
        return this.digestMethod.xw();
      }

      public string GetInclusivePrefixes() {
        return inclusivePrefixes.xw();
      }

      public string GetCanonicalizationMethod() {
        return canonicalizationMethod.xw();
      }

      public string GetKeyInfoName() {
        return keyInfoName.xw();
      }

      public bool IsEnabled() {
        return enabled;
      }

      public void SetUri(string uri) {
        this.uri.v(uri);
      }

      public void SetId(string id) {
        this.id.v(id);
      }

      public void SetDigestMethod(string digestMethod) {
        this.digestMethod.v(digestMethod);
      }

      public void SetInclusivePrefixes(string inclusivePrefixes) {
        this.inclusivePrefixes.v(inclusivePrefixes);
      }

      public void SetCanonicalizationMethod(string canonicalizationMethod) {
        this.canonicalizationMethod.v(canonicalizationMethod);
      }

      public void SetKeyInfoName(string keyInfoName) {
        this.keyInfoName.v(keyInfoName);
      }


      /// <summary>
      /// The copy gets all six text settings but has its own new DigestPipe and the enabled value
      /// that its constructor's Reset leaves.
      /// </summary>
      public object Clone() {
        SignatureReference jwt = new SignatureReference(this.uri.xw(), id.xw(), this.digestMethod.xw(), inclusivePrefixes.xw(), canonicalizationMethod.xw());
        jwt.SetKeyInfoName(GetKeyInfoName());
        return jwt;
      }
    }
#pragma warning restore 1591
}
