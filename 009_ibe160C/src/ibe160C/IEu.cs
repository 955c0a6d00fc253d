/*
 * Applies PGP encryption, signing, decryption and signature checking to a message held as a byte
 * body plus a header string, optionally wrapped as multipart/encrypted or multipart/signed MIME.
 * Each operation reads messageData and messageHeaders and replaces them with its result, so a
 * caller sets the body and headers, runs one operation, then reads both back. The crypto step goes
 * to an external provider type loaded by reflection through q when providerMode is 0, or otherwise
 * to an OpenPgpEngine configured from the stored parameters. Engine callbacks arrive at this
 * object and are passed on to the owner when it implements zY.
 */
using System;
using System.Reflection;

namespace ibe160C {
  internal sealed class IEu:ibe160C.um,zY{
    private OpenPgpEngine pgpEngine;
    /// <summary>
    /// 0 selects the reflection provider; any other value uses OpenPgpEngine, so the default 1 uses
    /// the engine.
    /// </summary>
    private int providerMode = 1;
    private string providerPath = "";
    private string providerTypeName = "IPWorksGISBPGPProvider";
    /// <summary>
    /// When true, w rejects parameter names outside its fixed list.
    /// </summary>
    private bool validateParamNames = true;
    private System.Type providerType = null;
    private System.Object providerInstance = null;
    private byte[] messageData = new byte[0];
    private string messageHeaders = "";
    private bool omitBoundaryQuotes = false;
    private bool headerOption = false;
    /// <summary>
    /// These three flags decide whether headers are put in front of the body before encrypting,
    /// signing and verifying; if the verifying side's flag differs from the signing side's, the
    /// rebuilt content differs from the bytes that were signed.
    /// </summary>
    private bool includeHeadersInEncryption = true;
    private bool includeHeadersInSignature = false;
    private bool includeHeadersInVerification = false;
    private string homeDir = "";
    private string passphrase = "";
    private string userId = "";
    private string recipientUserId = "";
    /// <summary>
    /// Holds the name written into the micalg header; ToPgpHashName turns it into the name handed
    /// to the engine.
    /// </summary>
    private string signingAlgorithm = "sha256";
    private string encryptingAlgorithm = "";
    private string compressionMethod = "";
    private string dsaHashAutoSelect = "";
    private bool engineFlag = false;
    /// <summary>
    /// Set only when the owner implements zY; while null, callbacks are dropped.
    /// </summary>
    private zY eventSink = null;
    private int engineOption = 1;
    public IEu(System.Object owner, System.Object context):base(context) {
      providerPath = "";
      // This engine is kept for decrypt and verify and is the one Es and cY inspect; encrypt and
      // sign build fresh engines instead.
      pgpEngine = new OpenPgpEngine(this,context);
      if (owner is zY)eventSink = ((zY)owner);
    }
    public int F() {
      return engineOption;
    }
    public void A(int value) {
      engineOption = value;
      // Also pushed to the kept engine at once; fresh engines receive it in ConfigureEngine.
      pgpEngine.DD(engineOption);
    }
    public byte[] l() {
      return messageData;
    }
    public void w(byte[] value) {
      messageData = value;
    }
    public string S() {
      return messageHeaders;
    }
    public void m(string value) {
      messageHeaders = value;
    }
    public void d(bool value) {
      omitBoundaryQuotes = value;
    }
    public void H(bool value) {
      headerOption = value;
    }
    public bool A() {
      return includeHeadersInEncryption;
    }
    public void n(bool value) {
      includeHeadersInEncryption = value;
    }
    public int r() {
      return providerMode;
    }
    public void G(int value) {
      providerMode = value;
    }
    public bool e() {
      return validateParamNames;
    }
    public void e(bool value) {
      validateParamNames = value;
    }
    public bool C() {
      return includeHeadersInSignature;
    }
    public void b(bool value) {
      includeHeadersInSignature = value;
    }
    public bool H() {
      return includeHeadersInVerification;
    }
    public void i(bool value) {
      includeHeadersInVerification = value;
    }
    public bool K() {
      return engineFlag;
    }
    public void r(bool value) {
      engineFlag = value;
    }
    public void q(string path) {
      try {
        // The path is stored before loading, so it stays recorded even when loading fails.
        providerPath = path;
        System.Reflection.Assembly assembly = System.Reflection.Assembly.LoadFrom(path);
        // GetType returns null for an unknown type name, which makes the next line throw; the
        // catch turns that into error 665.
        providerType = assembly.GetType(providerTypeName);
        // Creates the instance through its public parameterless constructor.
        this.providerInstance = providerType.InvokeMember("",BindingFlags.Instance | BindingFlags.Public | BindingFlags.CreateInstance,null,null,null);
      }
      catch (System.Exception error) {
        while (error is TargetInvocationException)error = error.InnerException;
        // TargetInvocationException layers are peeled off first, so the wrapped error carries the
        // provider's own exception.
        throw new ibe160C.EdiEngineException(error,665,"Unable to load the PGP Provider");
      }
    }
    public string m() {
      return providerPath;
    }
    public void w(string name, string value) {
      if ((name == null) || (name.Trim().Length == 0))throw new ibe160C.EdiEngineException(665,"The PGP parameter name must not be empty.");
      // The name is lowercased and trimmed before any check, so " HomeDir " matches homedir.
      name = name.ToLower().Trim();
      if (validateParamNames) {
        // Names such as asciiarmor, timeout or gpg-path pass this check but are stored nowhere
        // below; they only reach the provider in mode 0.
        if (( (!name.Equals("asciiarmor")) && (!name.Equals("homedir")) && (!name.Equals("userid")) && (!name.Equals("recipient-userid")) && (!name.Equals("passphrase")) && (!name.Equals("compressionmethod")) && (!name.Equals("encryptingalgorithm")) && (!name.Equals("signingalgorithm")) && (!name.Equals("signature")) && (!name.Equals("autoselectdsasignaturehashalgorithm")) && (!name.Equals("ensurevaliddsasignaturehashalgorithm")) && (!name.Equals("timeout")) && (!name.Equals("usetempfile")) ) && !name.Equals("gpg-path"))throw new ibe160C.EdiEngineException(665,"The PGP parameter name is invalid (" + name + ").");
      }
      if (this.g(name,"homedir") == 0)homeDir = value;
       else if (this.g(name,"passphrase") == 0)passphrase = value;
       else if (this.g(name,"userid") == 0)userId = value;
       else if (this.g(name,"recipient-userid") == 0)recipientUserId = value;
       else if (this.g(name,"compressionmethod") == 0)compressionMethod = value;
       else if (this.g(name,"encryptingalgorithm") == 0)encryptingAlgorithm = value;
       else if (this.g(name,"signingalgorithm") == 0)this.tJ(value);
       else if (this.g(name,"autoselectdsasignaturehashalgorithm") == 0)dsaHashAutoSelect = value;
       else if (this.g(name,"ensurevaliddsasignaturehashalgorithm") == 0)dsaHashAutoSelect = value;
      // In provider mode every accepted name is also forwarded after local storage; CheckProvider
      // makes this throw if q has not loaded a provider yet.
      if (providerMode == 0)ProviderSetParam(name,value);
    }
    /// <summary>
    /// Lowercases and maps the name: "SHA1" becomes "pgp-sha1", "md5" stays "md5", "sha256" stays
    /// "sha256"; anything else throws error 202 and leaves signingAlgorithm unchanged.
    /// </summary>
    public void tJ(string algorithm) {
      algorithm = algorithm.ToLower();
      if (algorithm.Equals("pgp-sha1"))this.signingAlgorithm = "pgp-sha1";
       else if (algorithm.Equals("sha1"))this.signingAlgorithm = "pgp-sha1";
       else if (algorithm.Equals("pgp-md5"))this.signingAlgorithm = "pgp-md5";
       else if (algorithm.Equals("md5"))this.signingAlgorithm = "md5";
       else if (algorithm.Equals("sha256"))this.signingAlgorithm = "sha256";
       else throw new ibe160C.EdiEngineException(202,"Signing algorithm " + algorithm + " not recognized.");
    }
    /// <summary>
    /// Case-insensitive: "PGP-SHA1" gives "sha1", "pgp-md5" gives "md5"; any other name is returned
    /// unchanged, keeping its original case.
    /// </summary>
    private static string ToPgpHashName(string algorithm) {
      string lower = algorithm.ToLower();
      if (lower.Equals("pgp-sha1"))return "sha1";
       else if (lower.Equals("pgp-md5"))return "md5";
      return algorithm;
    }
    /// <summary>
    /// Splits messageData at the first match of um.Y: the body starts 4 bytes after the match and
    /// buffer.e(0, bodyStart - 2) becomes messageHeaders. With no match bodyStart is 0, the headers
    /// become empty and the whole buffer stays as the body.
    /// </summary>
    protected internal void i() {
      ByteBuffer buffer = new ByteBuffer();
      buffer.P(messageData);
      int bodyStart = buffer.KK(ibe160C.um.Y);
      bodyStart = (bodyStart == -1?0:bodyStart + 4);
      messageHeaders = (bodyStart >= 2?ibe160C.Pb.Dx(buffer.e(0,bodyStart - 2)):"");
      messageData = buffer.Kj(bodyStart);
    }
    public void b() {
      messageData = new byte[0];
      messageHeaders = "";
    }
    /// <summary>
    /// With asMime and includeHeadersInEncryption, the headers and um.acy are put in front of the
    /// body so that o() can split them off again through i() after decrypting.
    /// </summary>
    public void S(bool asMime, bool sign) {
      ByteBuffer buffer = new ByteBuffer();
      byte[] plain, encrypted;
      MimeMessage multipart;
      if (includeHeadersInEncryption && asMime) {
        buffer.d(ibe160C.Pb.DS(messageHeaders));
        buffer.d(ibe160C.um.acy);
      }
      buffer.d(messageData);
      plain = buffer.S();
      // Mode 0 calls the reflection provider; any other mode calls a fresh OpenPgpEngine.
      encrypted = (providerMode == 0?ProviderEncrypt(plain,sign):EngineEncrypt(plain,sign));
      if (asMime) {
        multipart = new MimeMessage(null,this);
        multipart.Bc(false);
        multipart.y(omitBoundaryQuotes);
        multipart.Z(headerOption);
        // Part order matters: o() reads the ciphertext from part index 1.
        multipart.KU().K(new MimePart("Content-Type: application/pgp-encrypted",0,ibe160C.Pb.Dy("Version: 1\r\n")));
        multipart.KU().K(new MimePart("Content-Type: application/octet-stream",0,encrypted));
        multipart.l();
        messageData = multipart.Ks();
        // The boundary is quoted unless omitBoundaryQuotes is set, e.g. boundary="X" versus
        // boundary=X; unlike tk, no trailing CRLF is appended here.
        messageHeaders = "Content-Type: multipart/encrypted; protocol=\"application/pgp-encrypted\"; boundary=" + (!omitBoundaryQuotes?"\"":"") + multipart.KF() + (!omitBoundaryQuotes?"\"":"");
      }
       else {
        // Without MIME the body is replaced by Pb.G of the ciphertext and messageHeaders is left
        // unchanged.
        messageData = ibe160C.Pb.G(encrypted);
      }
    }
    /// <summary>
    /// Makes a detached signature over the body, plus the headers when includeHeadersInSignature
    /// and asMime are both set; QF rebuilds the signed bytes the same way.
    /// </summary>
    public void tk(bool asMime) {
      ByteBuffer buffer = new ByteBuffer();
      byte[] content, signature;
      MimeMessage multipart;
      if (includeHeadersInSignature && asMime) {
        buffer.d(ibe160C.Pb.DS(messageHeaders));
        buffer.d(ibe160C.um.acy);
      }
      buffer.d(messageData);
      content = buffer.S();
      signature = (providerMode == 0?this.ProviderSign(content):this.EngineSign(content));
      if (asMime) {
        multipart = new MimeMessage(null,this);
        multipart.Bc(false);
        multipart.y(omitBoundaryQuotes);
        multipart.Z(headerOption);
        // The first part carries the original headers and body; QF takes the content from index 0
        // and the signature from index 1.
        multipart.KU().K(new MimePart(messageHeaders,0,messageData));
        multipart.KU().K(new MimePart("Content-Type: application/pgp-signature",0,signature));
        multipart.l();
        messageData = multipart.Ks();
        // micalg reports the stored name, e.g. pgp-sha1 after tJ("sha1").
        messageHeaders = "Content-Type: multipart/signed; protocol=\"application/pgp-signature\"; micalg=" + this.signingAlgorithm + "; boundary=" + (!omitBoundaryQuotes?"\"":"") + multipart.KF() + (!omitBoundaryQuotes?"\"":"") + "\r\n";
      }
       else {
        // Without MIME only the signature, passed through Pb.G, replaces the body.
        messageData = ibe160C.Pb.G(signature);
      }
    }
    public void o() {
      byte[] encrypted = null;
      // The message is treated as MIME when its headers mention application/pgp-encrypted or a
      // boundary; otherwise the raw body is taken as the ciphertext.
      if (!( (messageHeaders.ToLower().IndexOf("application/pgp-encrypted") != -1)?true:(messageHeaders.ToLower().IndexOf("boundary") != -1))) {
        encrypted = messageData;
      }
       else {
        MimeMessage mime = new MimeMessage(null,this);
        mime.y(omitBoundaryQuotes);
        mime.Z(headerOption);
        mime.K(messageHeaders);
        mime.A(messageData);
        mime.j();
        // Index 1 is the second part, where S places the ciphertext.
        encrypted = mime.Bm(1).w();
      }
      byte[] decrypted = (providerMode == 0?this.ProviderDecrypt(encrypted):this.EngineDecrypt(encrypted));
      messageData = decrypted;
      // i() then separates embedded headers from the decrypted body; when its search finds no
      // match the headers become empty.
      i();
    }
    /// <summary>
    /// messageData and messageHeaders are replaced by the first MIME part before the check runs, so
    /// they hold the signed content afterwards even if verification then fails.
    /// </summary>
    public bool QF() {
      byte[] signature = null;
      byte[] signedContent = null;
      try {
        MimeMessage mime;
        string partHeaders;
        ByteBuffer buffer;
        mime = new MimeMessage(null,this);
        mime.y(omitBoundaryQuotes);
        mime.Z(headerOption);
        // Thrown inside the try, so the catch below rewraps it with code 665.
        if (messageHeaders.ToLower().IndexOf("application/pgp-signature") == -1)throw new ibe160C.EdiEngineException(0,"Data is not PGP signed data.");
        mime.K(messageHeaders);
        mime.A(messageData);
        mime.j();
        messageData = mime.Bm(0).w();
        messageHeaders = mime.Bm(0).i();
        signature = mime.Bm(1).w();
        partHeaders = mime.Bm(1).x();
        if (partHeaders.ToLower().IndexOf("application/pgp-signature") == -1)throw new ibe160C.EdiEngineException(0,"Unable to find PGP signature.");
        buffer = new ByteBuffer();
        // If this differs from the sender's includeHeadersInSignature, the rebuilt bytes will not
        // equal what was signed.
        if (includeHeadersInVerification) {
          buffer.d(ibe160C.Pb.DS(messageHeaders));
          buffer.d(ibe160C.um.acy);
        }
        buffer.d(messageData);
        signedContent = buffer.S();
      }
      catch (Exception error) {
        while (error is TargetInvocationException) {
          error = error.InnerException;
        }
        string message = "Unable to verify signature: " + ibe160C.EdiEngineException.G(error);
        throw new ibe160C.EdiEngineException(error,665,message);
      }
      // Provider mode returns the provider's bool; the engine path returns true or throws.
      return (providerMode == 0?this.ProviderVerify(signature,signedContent):EngineVerify(signature,signedContent));
    }
    /// <summary>
    /// Calls SignAndEncrypt or Encrypt on the provider instance, with the data as the only
    /// argument.
    /// </summary>
    private byte[] ProviderEncrypt(byte[] data, bool sign) {
      string prefix = "Failure to " + ( (sign)?"sign and encrypt ":"encrypt ") + "message: ";
      CheckProvider(prefix + "No PGP provider has been specified");
      byte[] result = null;
      try {
        System.Object[] args = new System.Object[1];
        args[0] = data;
        result = (byte[])providerType.InvokeMember( (sign)?"SignAndEncrypt":"Encrypt",BindingFlags.Instance | BindingFlags.Public | BindingFlags.InvokeMethod,null,this.providerInstance,args);
        // A null or empty result is raised here and then rewrapped by the catch, so the final
        // message carries the prefix.
        if ((result == null) || (result.Length == 0))throw new ibe160C.EdiEngineException(665,prefix + "data returned from the provider was empty.");
        return result;
      }
      catch (Exception error) {
        while (error is TargetInvocationException) {
          error = error.InnerException;
        }
        string message = prefix + ibe160C.EdiEngineException.G(error);
        throw new ibe160C.EdiEngineException(error,665,message);
      }
    }
    private byte[] ProviderSign(byte[] data) {
      CheckProvider("Unable to compute signature: No PGP provider has been specified");
      byte[] result = null;
      try {
        System.Object[] args = new System.Object[1];
        args[0] = data;
        result = (byte[])providerType.InvokeMember("Sign",BindingFlags.Instance | BindingFlags.Public | BindingFlags.InvokeMethod,null,this.providerInstance,args);
        if ((result == null) || (result.Length == 0))throw new ibe160C.EdiEngineException(665,"Failure to sign message: data returned from the provider was empty.");
        return result;
      }
      catch (Exception error) {
        while (error is TargetInvocationException) {
          error = error.InnerException;
        }
        string message = "Unable to compute signature: " + ibe160C.EdiEngineException.G(error);
        throw new ibe160C.EdiEngineException(error,665,message);
      }
    }
    private byte[] ProviderDecrypt(byte[] data) {
      CheckProvider("Unable to decrypt: No PGP provider has been specified");
      byte[] result = null;
      try {
        System.Object[] args = new System.Object[1];
        args[0] = data;
        result = (byte[])providerType.InvokeMember("Decrypt",BindingFlags.Instance | BindingFlags.Public | BindingFlags.InvokeMethod,null,this.providerInstance,args);
        return result;
      }
      catch (Exception error) {
        while (error is TargetInvocationException) {
          error = error.InnerException;
        }
        throw new ibe160C.EdiEngineException(error,665,"Unable to decrypt: " + ibe160C.EdiEngineException.G(error));
      }
    }
    private bool ProviderVerify(byte[] signature, byte[] data) {
      CheckProvider("Unable to verify signature: No PGP provider has been specified");
      bool valid = false;
      try {
        System.Object[] args = new System.Object[2];
        args[0] = signature;
        args[1] = data;
        // VerifySignature receives the signature first, then the data.
        valid = (bool)providerType.InvokeMember("VerifySignature",BindingFlags.Instance | BindingFlags.Public | BindingFlags.InvokeMethod,null,this.providerInstance,args);
        return valid;
      }
      catch (Exception error) {
        while (error is TargetInvocationException) {
          error = error.InnerException;
        }
        string message = "Unable to verify signature: " + ibe160C.EdiEngineException.G(error);
        throw new ibe160C.EdiEngineException(error,665,message);
      }
    }
    private void ProviderSetParam(string name, string value) {
      CheckProvider("Could not invoke the method SetParam of the PGP provider: No PGP provider has been specified");
      try {
        System.Object[] args = new System.Object[2];
        args[0] = name;
        args[1] = value;
        providerType.InvokeMember("SetParam",BindingFlags.Instance | BindingFlags.Public | BindingFlags.InvokeMethod,null,this.providerInstance,args);
      }
      catch (Exception error) {
        while (error is TargetInvocationException) {
          error = error.InnerException;
        }
        string message = "Could not invoke the method SetParam of the PGP provider:" + ibe160C.EdiEngineException.G(error);
        throw new ibe160C.EdiEngineException(error,665,message);
      }
    }
    /// <summary>
    /// Checks only in mode 0; every Provider method is reached only in that mode, so a missing
    /// provider fails here before any reflection call.
    /// </summary>
    private void CheckProvider(string message) {
      if (providerMode != 0)return ;
      if (providerType == null)throw new ibe160C.EdiEngineException(665,message);
    }
    /// <summary>
    /// Sets up an engine for one operation: a signer key built from homeDir with passphrase and
    /// userId, a recipient key, then the optional settings.
    /// </summary>
    private void ConfigureEngine(OpenPgpEngine engine) {
      engine.NN();
      // The default comes first so that the later dsaHashAutoSelect Config call can replace it.
      engine.Config("AutoSelectDSASignatureHashAlgorithm=true");
      engine.DD(engineOption);
      OpenPgpKey signerKey = new OpenPgpKey(this.homeDir);
      signerKey.e(passphrase);
      signerKey.G(userId);
      engine.P().Add(signerKey);
      OpenPgpKey recipientKey = new OpenPgpKey(this.homeDir);
      recipientKey.G(this.recipientUserId);
      // The same recipient key object goes into both engine.j() and engine.A(); cY later updates
      // the first entry of A().
      engine.j().Add(recipientKey);
      engine.A().Add(recipientKey);
      engine.e(true);
      engine.l(engineFlag);
      // Each optional setting is applied only when Pb.Dp returns false for it.
      if (!ibe160C.Pb.Dp(compressionMethod))engine.o(compressionMethod);
      if (!ibe160C.Pb.Dp(encryptingAlgorithm))engine.v(encryptingAlgorithm);
      // The stored name is translated, e.g. "pgp-sha1" is passed as "sha1".
      if (!ibe160C.Pb.Dp(this.signingAlgorithm))engine.Z(IEu.ToPgpHashName(this.signingAlgorithm));
      if (!ibe160C.Pb.Dp(dsaHashAutoSelect))engine.Config("AutoSelectDSASignatureHashAlgorithm=" + dsaHashAutoSelect);
    }
    private byte[] EngineEncrypt(byte[] data, bool sign) {
      try {
        // A new engine per call, so state from one encryption does not carry into the next.
        OpenPgpEngine engine = new OpenPgpEngine(this,adf);
        this.ConfigureEngine(engine);
        engine.T(data);
        if (sign)engine.Nm();
         else engine.Nd();
        return engine.i();
      }
      catch (Exception error) {
        string message = "Failure to " + ( (sign)?"sign and encrypt":"encrypt") + " message: " + ibe160C.EdiEngineException.G(error);
        throw new ibe160C.EdiEngineException(error,665,message);
      }
    }
    private byte[] EngineSign(byte[] data) {
      try {
        OpenPgpEngine engine = new OpenPgpEngine(this,adf);
        this.ConfigureEngine(engine);
        engine.T(data);
        engine.U(true);
        engine.NH();
        return engine.i();
      }
      catch (Exception error) {
        string message = "Unable to compute signature: " + ibe160C.EdiEngineException.G(error);
        throw new ibe160C.EdiEngineException(error,665,message);
      }
    }
    private byte[] EngineDecrypt(byte[] data) {
      try {
        // Decrypt reuses the kept pgpEngine, so the key lists that Es and cY inspect are the ones
        // configured for this operation.
        this.ConfigureEngine(pgpEngine);
        pgpEngine.T(data);
        pgpEngine.y();
        return pgpEngine.i();
      }
      catch (Exception error) {
        string message = "Unable to decrypt: " + ibe160C.EdiEngineException.G(error);
        throw new ibe160C.EdiEngineException(error,665,message);
      }
    }
    private bool EngineVerify(byte[] signature, byte[] data) {
      try {
        this.ConfigureEngine(pgpEngine);
        // The detached signature reaches the engine as text through Pb.o and Pb.Dj inside a Config
        // setting, while the signed content is the input data.
        string setting = "DetachedSignatureData=" + ibe160C.Pb.Dj(ibe160C.Pb.o(8,signature));
        pgpEngine.Config(setting);
        pgpEngine.U(true);
        pgpEngine.T(data);
        pgpEngine.NG();
        // Reaching this line means NG did not throw; any exception becomes error 665.
        return true;
      }
      catch (Exception error) {
        string message = "Unable to decrypt: " + ibe160C.EdiEngineException.G(error);
        throw new ibe160C.EdiEngineException(error,665,message);
      }
    }
    public void cI(string name, string value, string[] values) {
      // The event callbacks here are passed on only when the owner implements zY.
      if (eventSink != null)eventSink.cI(name,value,values);
    }
    public void Es(string keyUser, string detail) {
      // When Pb.Dp holds for userId and the kept engine holds a signer key, keyUser is applied to
      // that first key through G, as ConfigureEngine does with userId.
      if (ibe160C.Pb.Dp(userId) && (pgpEngine.P().j() > 0))((OpenPgpKey)(pgpEngine.P().T(0))).G(keyUser);
      if (eventSink != null)eventSink.Es(keyUser,detail);
    }
    public void cY(string keyUser, string detail, string extra) {
      // Same for the recipient: when Pb.Dp holds for recipientUserId and a key is present, keyUser
      // is applied to the first key of A().
      if (ibe160C.Pb.Dp(this.recipientUserId) && (pgpEngine.A().j() > 0))((OpenPgpKey)(pgpEngine.A().T(0))).G(keyUser);
      if (eventSink != null)eventSink.cY(keyUser,detail,extra);
    }
    public void Ec(string message, int level) {
      if (eventSink != null)eventSink.Ec(message,level);
    }
    public void kI(string message) {
      if (eventSink != null)eventSink.kI(message);
    }
    public void cs(long total, int done, int percent, bool[] cancel) {
      if (eventSink != null)eventSink.cs(total,done,percent,cancel);
    }
  }
}
