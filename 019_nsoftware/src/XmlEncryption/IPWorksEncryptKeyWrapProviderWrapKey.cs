using System;
#if !CLR2
using System.Linq;
using System.Runtime.CompilerServices;
#else
using System.Collections.Generic;
#endif
#pragma warning disable 0219, 0414
namespace XmlEncryption {
  internal sealed partial class RsaProcessor : CharsetProvider {
    private CipherEngine2 engine;
    private int hashAlgorithm;
    private long totalBytes;
    private long processedBytes;
    private bool overwrite;
    private bool encodeData;
    private int keySize;
    private int saltLength;
    private bool usePss;
    private bool checkDigestInfo;
    private bool closeInputStream;
    private bool closeOutputStream;
    private RsaKeyParams key = new RsaKeyParams();
    private RsaKeyParams recipientKey = new RsaKeyParams();
    private RsaKeyParams signerKey = new RsaKeyParams();
    protected internal ByteBuffer2 LabelBuffer = new ByteBuffer2();
    private ByteBuffer hashSignature = new ByteBuffer();
    private ByteBuffer hashValue = new ByteBuffer();
    private CertificateHandle privateKeyCertificate = null;
    private CertificateHandle signerCertificate = null;
    private CertificateHandle recipientCertificate = null;
    private IHashEvents events = null;
    protected internal StreamAdapter InputStream = null;
    private StreamAdapter outputStream = null;
    private ByteBuffer inputFile = new ByteBuffer();
    private ByteBuffer outputFile = new ByteBuffer();
    private ByteBuffer2 inputData = new ByteBuffer2();
    private ByteBuffer outputData = new ByteBuffer();
    private bool useOaep = false;
    private ByteBuffer oaepParams = new ByteBuffer();
    private ByteBuffer mgf1HashAlgorithm = new ByteBuffer();
    private bool closeInputAfterUse = false;
    private bool closeOutputAfterUse = false;

    public RsaProcessor(object owner, object config)
     : base(config) {
      if (owner is IHashEvents) {
        events = ((IHashEvents)(owner));
      }
      keySize = 1024;
      engine = new CipherEngine2();
      saltLength = -1;
      checkDigestInfo = true;
      closeInputStream = true;
      closeOutputStream = true;
      this.ResetState();
      mgf1HashAlgorithm.l("SHA256");
    }

    public byte[] GetHashValue() {
      return this.hashValue.f();
    }

    public void SetHashValue(byte[] value) {
      InputStream = null;
      inputData.b();
      inputFile.G();
      this.hashValue.e(value);
    }

    public byte[] GetHashSignature() {
      return hashSignature.f();
    }

    public void SetHashSignature(byte[] value) {
      hashSignature.e(value);
    }

    public int GetHashAlgorithm() {
      return this.hashAlgorithm;
    }

    public void SetHashAlgorithm(int value) {
      this.hashAlgorithm = value;
    }

    public bool GetUseOaep() {
      return this.useOaep;
    }

    public void SetUseOaep(bool value) {
      this.useOaep = value;
    }

    public bool GetUsePss() {
      return usePss;
    }

    public void SetUsePss(bool value) {
      usePss = value;
    }

    public byte[] GetInputData() {
      return inputData.Y();
    }

    public void SetInputData(byte[] value) {
      this.hashValue.G();
      inputData.l(value);
    }

    public byte[] OutputData() {
      return outputData.f();
    }

    public string InputFileName() {
      return inputFile.c();
    }

    public void InputFileName(string value) {
      this.hashValue.G();
      inputFile.l(value);
    }

    public string OutputFileName() {
      return outputFile.c();
    }

    public void OutputFileName(string value) {
      outputFile.l(value);
    }

    public bool OverwriteOutput() {
      return overwrite;
    }

    public void OverwriteOutput(bool value) {
      overwrite = value;
    }

    public bool EncodeOutput() {
      return encodeData;
    }

    public void EncodeOutput(bool value) {
      encodeData = value;
    }

    public string Mgf1HashAlgorithm() {
      return mgf1HashAlgorithm.c();
    }

    public void Mgf1HashAlgorithm(string value) {
      mgf1HashAlgorithm.l(value);
    }

    public string OaepParameters() {
      return oaepParams.c();
    }

    public void OaepParameters(string value) {
      oaepParams.l(value);
    }

    public void PrivateKeyCertificate(CertificateHandle value) {
      privateKeyCertificate = value;
    }

    public CertificateHandle PrivateKeyCertificate() {
      return privateKeyCertificate;
    }

    public void SignerCertificate(CertificateHandle value) {
      signerCertificate = value;
    }

    public CertificateHandle SignerCertificate() {
      return signerCertificate;
    }

    public void RecipientCertificate(CertificateHandle value) {
      recipientCertificate = value;
    }

    public CertificateHandle RecipientCertificate() {
      return recipientCertificate;
    }

    public RsaKeyParams KeyParams() {
      return key;
    }

    public void KeyParams(RsaKeyParams value) {
      key = value;
    }

    public RsaKeyParams SignerKeyParams() {
      return this.signerKey;
    }

    public void SignerKeyParams(RsaKeyParams value) {
      this.signerKey = value;
    }

    public RsaKeyParams RecipientKeyParams() {
      return recipientKey;
    }

    public void RecipientKeyParams(RsaKeyParams value) {
      recipientKey = value;
    }

    protected internal override string ApplySetting(ConfigReader setting) {
      if (setting.S("UseOAEP")) {
        if (setting.b()) return this.useOaep.ToString();
        this.useOaep = setting.l();
      }
      else if (setting.S("UsePSS")) {
        if (setting.b()) return usePss.ToString();
        usePss = setting.l();
      }
      else if (setting.S("SaltLength")) {
        if (setting.b()) return saltLength.ToString();
        saltLength = setting.n();
      }
      else if (setting.S("KeySize")) {
        if (setting.b()) return keySize.ToString();
        keySize = setting.n();
      }
      else if (setting.S("ExchangeAlgorithm") && setting.b()) {
        return "RSA-PKCS1-KeyEx";
      }
      else if (setting.S("SignatureAlgorithm") && setting.b()) {
        return "http://www.w3.org/2000/09/xmldsig#rsa-sha1";
      }
      else if (setting.S("CloseInputStreamAfterProcessing")) {
        if (setting.b()) {
          return closeInputStream.ToString();
        }
        closeInputStream = setting.l();
      }
      else if (setting.S("CloseOutputStreamAfterProcessing")) {
        if (setting.b()) return closeOutputStream.ToString();
        closeOutputStream = setting.l();
      }
      else if (setting.S("KeyFormat")) {
        if (setting.b()) return key.KeyFormat().ToString();
        key.KeyFormat(setting.n());
        this.signerKey.KeyFormat(setting.n());
        recipientKey.KeyFormat(setting.n());
      }
      else if (setting.S("UseFIPSCompliantAPI")) {
        if (setting.b()) return base.ApplySetting(setting);
        if (!(jhu == setting.l())) {
          base.ApplySetting(setting);
          engine = new CipherEngine2();
        }
      }
      else if (setting.S("MGF1HashAlgorithm")) {
        if (setting.b()) return this.Mgf1HashAlgorithm();
        this.Mgf1HashAlgorithm(setting.f());
      }
      else if (setting.S("OAEPparams")) {
        if (setting.b()) return this.OaepParameters();
        this.OaepParameters(setting.f());
      }
      else if (setting.S("CheckDigestInfo")) {
        if (setting.b()) return checkDigestInfo.ToString();
        checkDigestInfo = setting.l();
      }
      else {
        return base.ApplySetting(setting);
      }
      return "";
    }

    public void GenerateKey() {
      try {
        System.Security.Cryptography.RSAParameters parameters = CipherEngine2.dd(keySize);
        engine.p(parameters);
        key.LoadParameters(parameters);
      }
      catch (System.Security.Cryptography.CryptographicException ex) {
        throw new EngineException((System.Exception)ex);
      }
    }

    public void Reset() {
      this.ResetState();
    }

    public void Decrypt() {
      ByteBuffer input = new ByteBuffer();
      ByteBuffer output = new ByteBuffer();
      string hashName = Base64Codec.c(this.hashAlgorithm);
      ByteBuffer oaepLabel = new ByteBuffer();
      if (this.useOaep && oaepParams.l() > 0) {
        Base64Codec.c(oaepParams.c(), oaepLabel);
      }
      this.LoadKey();
      this.OpenStreams();
      try {
        try {
          ReadAllInput(input);
          if (encodeData) {
            Base64Codec.c(input.c(), output);
            input.Q(output.f(), output.l());
            output.G();
          }
          output.c(engine.f(input.f(), this.useOaep, oaepLabel.f(), hashName, mgf1HashAlgorithm.c()));
          outputStream.sy(output.f());
        }
        catch (System.IO.IOException ex) {
          throw new EngineException(104, "An I/O exception has occurred: " + EngineException.c((System.Exception)ex));
        }
        catch (System.Security.Cryptography.CryptographicException ex) {
          throw new EngineException((System.Exception)ex);
        }
      }
      finally {
        this.CloseStreams();
      }
    }

    public void Encrypt() {
      ByteBuffer input = new ByteBuffer();
      ByteBuffer output = new ByteBuffer();
      string hashName = Base64Codec.c(this.hashAlgorithm);
      ByteBuffer oaepLabel = new ByteBuffer();
      if (this.useOaep && oaepParams.l() > 0) {
        Base64Codec.c(oaepParams.c(), oaepLabel);
      }
      LoadPeerKey(true);
      this.OpenStreams();
      try {
        try {
          ReadAllInput(input);
          output.c(engine.a(input.f(), this.useOaep, oaepLabel.f(), hashName, mgf1HashAlgorithm.c()));
          if (encodeData) {
            input.Q(output.f(), output.l());
            output.G();
            Base64Codec.U(input.f(), input.l(), output);
          }
          outputStream.sy(output.f());
        }
        catch (System.IO.IOException ex) {
          throw new EngineException(104, "An I/O exception has occurred: " + EngineException.c((System.Exception)ex));
        }
        catch (System.Security.Cryptography.CryptographicException ex) {
          throw new EngineException((System.Exception)ex);
        }
      }
      finally {
        this.CloseStreams();
      }
    }

    public void ComputeSignature() {
      PrepareHash();
      SignHash();
    }

    public bool VerifySignature() {
      PrepareHash();
      return VerifyHash();
    }

    public void SetInputStream(StreamAdapter stream) {
      this.hashValue.G();
      InputStream = stream;
    }

    public void SetOutputStream(StreamAdapter stream) {
      outputStream = stream;
    }

    protected internal void ResetState() {
      engine.U();
      LabelBuffer.b();
      key.Clear();
      recipientKey.Clear();
      this.signerKey.Clear();
      this.hashValue.G();
      hashSignature.G();
      inputData.b();
      outputData.G();
      inputFile.G();
      outputFile.G();
      this.CloseStreams();
      this.hashAlgorithm = 2;
      this.useOaep = false;
      overwrite = false;
      encodeData = false;
      usePss = false;
      totalBytes = 0L;
      processedBytes = 0L;
    }

    private void LoadKey() {
      bool hasCertificate = privateKeyCertificate != null;
      if (key.IsEmpty() && !hasCertificate) {
        throw new EngineException(102, "No Key specified.");
      }
      System.Security.Cryptography.RSAParameters parameters = new System.Security.Cryptography.RSAParameters();
      if (hasCertificate && key.IsEmpty()) {
        try {
          parameters = GetCertificateParameters(privateKeyCertificate, false);
        }
        catch (System.Exception) {
          parameters = GetCertificateParameters(privateKeyCertificate, true);
        }
      }
      else {
        key.CopyTo(ref parameters);
      }
      try {
        if (hasCertificate && key.IsEmpty() && CharsetProvider.W() && (parameters.D == null || parameters.Modulus == null) && (parameters.P == null || parameters.Q == null || parameters.InverseQ == null)) {
          nint handle = privateKeyCertificate.ws();
          engine.X(handle);
        }
        else {
          engine.p(parameters);
        }
      }
      catch (System.Security.Cryptography.CryptographicException ex) {
        throw new EngineException((System.Exception)ex);
      }
      keySize = (((parameters.Modulus.Length + 4) / 8) * 8) * 8;
    }

    private void LoadPeerKey(bool forEncryption) {
      bool hasSignerCertificate = signerCertificate != null;
      bool hasRecipientCertificate = recipientCertificate != null;
      if (forEncryption && recipientKey.IsEmpty() && !hasRecipientCertificate) {
        throw new EngineException(102, "No RecipientKey specified.");
      }
      if (!forEncryption && this.signerKey.IsEmpty() && !hasSignerCertificate) {
        throw new EngineException(102, "No SignerKey specified.");
      }
      System.Security.Cryptography.RSAParameters parameters = new System.Security.Cryptography.RSAParameters();
      if (forEncryption) {
        if (hasRecipientCertificate && recipientKey.IsEmpty()) {
          parameters = GetCertificateParameters(recipientCertificate, true);
        }
        else {
          recipientKey.CopyTo(ref parameters);
        }
      }
      else {
        if (hasSignerCertificate && this.signerKey.IsEmpty()) {
          parameters = GetCertificateParameters(signerCertificate, true);
        }
        else {
          this.signerKey.CopyTo(ref parameters);
        }
      }
      try {
        engine.p(parameters);
      }
      catch (System.Security.Cryptography.CryptographicException ex) {
        throw new EngineException((System.Exception)ex);
      }
      keySize = (((parameters.Modulus.Length + 4) / 8) * 8) * 8;
    }

    private void PrepareHash() {
      if (!(inputFile.l() <= 0 && inputData.c() <= 0) || InputStream != null) {
        this.ComputeHash(this.hashValue);
        if (encodeData) {
          ByteBuffer encoded = new ByteBuffer();
          Base64Codec.U(this.hashValue.f(), this.hashValue.l(), encoded);
          this.hashValue.Q(encoded.f(), encoded.l());
        }
      }
      else if ((this.hashValue.l() <= 0)) {
        throw new EngineException(113, "Input data or HashValue must be specified.");
      }
    }

    private System.Security.Cryptography.RSAParameters GetCertificateParameters(CertificateHandle certificate, bool includePrivate) {
      try {
        System.Security.Cryptography.RSAParameters parameters = (System.Security.Cryptography.RSAParameters)CryptoKeyHelper.d(certificate, includePrivate);
        CryptoUtil.VQ(ref parameters);
        return parameters;
      }
      catch (System.Exception) {
        throw new EngineException(121, "The specified certificate is not suitable for this operation.");
      }
    }

    private void OpenStreams() {
      totalBytes = processedBytes = 0L;
      if (outputStream == null && outputFile.l() > 0 && !overwrite && Base64Codec.b(outputFile.c())) {
        throw new EngineException(111, "OutputFile already exists and Overwrite is False.");
      }
      closeInputAfterUse = closeOutputAfterUse = false;
      if (InputStream == null) {
        closeInputAfterUse = true;
        if (inputFile.l() > 0) {
          try {
            InputStream = new FileReadStream(inputFile.c());
          }
          catch (System.IO.FileNotFoundException ex) {
            throw new EngineException(305, "An I/O exception has occurred: " + EngineException.c((System.Exception)ex));
          }
        }
        else {
          InputStream = new MemoryReadStream(inputData.Y());
        }
      }
      else {
        closeInputAfterUse = closeInputStream;
      }
      try {
        totalBytes = InputStream.Og();
      }
      catch (System.Exception) {
        totalBytes = -1L;
      }
      if (outputStream == null) {
        closeOutputAfterUse = true;
        if (outputFile.l() > 0) {
          try {
            outputStream = new FileWriteStream(outputFile.c());
          }
          catch (System.IO.FileNotFoundException ex) {
            CloseStreams();
            throw new EngineException(306, "An I/O exception has occurred: " + EngineException.c((System.Exception)ex));
          }
          catch (System.Exception) {
            CloseStreams();
            throw;
          }
        }
        else {
          outputStream = new MemoryWriteStream();
        }
      }
      else {
        closeOutputAfterUse = closeOutputStream;
      }
    }

    private void CloseStreams() {
      try {
        if (closeInputAfterUse && InputStream != null) {
          InputStream.OF();
          InputStream = null;
        }
        if (closeOutputAfterUse && outputStream != null) {
          if (outputStream is MemoryWriteStream) {
            outputData.e(((MemoryWriteStream)(outputStream)).a());
          }
          outputStream.OF();
          outputStream = null;
        }
      }
      catch (System.IO.IOException) {
        throw new EngineException(304, "Error writing data.");
      }
    }

    private void ComputeHash(ByteBuffer hash) {
      string hashName = Base64Codec.c(this.hashAlgorithm);
      byte[] buffer = new byte[262144];
      int count = 0;
      CipherEngine2 hasher = new CipherEngine2();
      this.OpenStreams();
      try {
        try {
          hasher.d(hashName);
          do {
            count = InputStream.Cu(buffer);
            if (count > 0) {
              hasher.S(buffer, 0, count, false);
            }
            this.AdvanceProgress((long)(count));
          } while (count > 0);
          hasher.S(jhr, 0, 0, true);
          hash.e(hasher.VY());
        }
        catch (System.IO.IOException ex) {
          throw new EngineException(104, "An I/O exception has occurred: " + EngineException.c((System.Exception)ex));
        }
        catch (System.Security.Cryptography.CryptographicException ex) {
          throw new EngineException(106, EngineException.c((System.Exception)ex));
        }
      }
      finally {
        this.CloseStreams();
      }
    }

    private void SignHash() {
      string hashName = Base64Codec.c(this.hashAlgorithm);
      this.LoadKey();
      hashSignature.G();
      try {
        if (encodeData) {
          ByteBuffer signature = new ByteBuffer();
          ByteBuffer decoded = new ByteBuffer();
          Base64Codec.c(this.hashValue.c(), decoded);
          signature.e(engine.m(decoded.f(), hashName, usePss, hashName, saltLength));
          Base64Codec.U(signature.f(), signature.l(), hashSignature);
        }
        else {
          hashSignature.e(engine.m(this.hashValue.f(), hashName, usePss, hashName, saltLength));
        }
      }
      catch (System.Security.Cryptography.CryptographicException ex) {
        throw new EngineException((System.Exception)ex);
      }
    }

    private bool VerifyHash() {
      string hashName = Base64Codec.c(this.hashAlgorithm);
      ByteBuffer hash = new ByteBuffer();
      ByteBuffer signature = new ByteBuffer();
      LoadPeerKey(false);
      if ((hashSignature.l() <= 0)) {
        throw new EngineException(124, "HashSignature must be specified.");
      }
      if (encodeData) {
        Base64Codec.c(hashSignature.c(), signature);
        Base64Codec.c(this.hashValue.c(), hash);
      }
      else {
        hash.Q(this.hashValue.f(), this.hashValue.l());
        signature.Q(hashSignature.f(), hashSignature.l());
      }
      try {
        return engine.p(signature.f(), hash.f(), hashName, usePss, hashName, saltLength, checkDigestInfo);
      }
      catch (System.Security.Cryptography.CryptographicException ex) {
        throw new EngineException((System.Exception)ex);
      }
    }

    private void ReadAllInput(ByteBuffer target) {
      byte[] buffer = new byte[262144];
      int count = 0;
      do {
        count = InputStream.Cu(buffer);
        if (count > 0) {
          target.m(buffer, count);
        }
      } while (count > 0);
    }

    public void AdvanceProgress(long count) {
      if (!(count > 0)) return;
      processedBytes += count;
      int percent = -1;
      if (totalBytes > 0) {
        percent = (int)((processedBytes * 100) / totalBytes);
        if (percent > 100) {
          percent = 100;
        }
      }
      FireProgress(processedBytes, percent);
    }

    public override void FireError(int code, string description) {
      if (events != null) {
        events.FireError(code, description);
      }
    }

    public void FireProgress(long bytesProcessed, int percent) {
      if (events != null) {
        events.FireProgress(bytesProcessed, percent);
      }
    }
  }

  internal partial class RsaKeyParams : MimeEntityBase {
    private int keyFormat;
    private ByteBuffer exponent = new ByteBuffer();
    private ByteBuffer modulus = new ByteBuffer();
    private ByteBuffer primeP = new ByteBuffer();
    private ByteBuffer primeQ = new ByteBuffer();
    private ByteBuffer primeExponentP = new ByteBuffer();
    private ByteBuffer primeExponentQ = new ByteBuffer();
    private ByteBuffer inverseQ = new ByteBuffer();
    private ByteBuffer privateExponent = new ByteBuffer();
    private ByteBuffer publicKeyText = new ByteBuffer();
    private ByteBuffer privateKeyText = new ByteBuffer();

    public RsaKeyParams() {
      Clear();
      keyFormat = 0;
    }

    public RsaKeyParams(byte[] modulusBytes, byte[] exponentBytes)
     : this() {
      modulus.e(modulusBytes);
      this.exponent.e(exponentBytes);
    }

    public RsaKeyParams(byte[] modulusBytes, byte[] privateExponentBytes, byte[] primePBytes, byte[] primeQBytes, byte[] primeExponentPBytes, byte[] primeExponentQBytes)
     : this() {
      modulus.e(modulusBytes);
      privateExponent.e(privateExponentBytes);
      this.primeP.e(primePBytes);
      primeQ.e(primeQBytes);
      primeExponentP.e(primeExponentPBytes);
      primeExponentQ.e(primeExponentQBytes);
    }

    public byte[] Exponent() {
      return GetBytes(this.exponent);
    }

    public void Exponent(byte[] value) {
      SetBuffer(this.exponent, value, 0, ((value == null) ? 0 : value.Length));
    }

    public void Exponent(byte[] value, int offset, int length) {
      SetBuffer(this.exponent, value, offset, length);
    }

    public byte[] Modulus() {
      return GetBytes(modulus);
    }

    public void Modulus(byte[] value) {
      SetBuffer(modulus, value, 0, ((value == null) ? 0 : value.Length));
    }

    public void Modulus(byte[] value, int offset, int length) {
      SetBuffer(modulus, value, offset, length);
    }

    public byte[] PrimeQ() {
      return GetBytes(primeQ);
    }

    public void PrimeQ(byte[] value) {
      SetBuffer(primeQ, value, 0, ((value == null) ? 0 : value.Length));
    }

    public void PrimeQ(byte[] value, int offset, int length) {
      SetBuffer(primeQ, value, offset, length);
    }

    public byte[] PrimeP() {
      return GetBytes(this.primeP);
    }

    public void PrimeP(byte[] value) {
      SetBuffer(this.primeP, value, 0, ((value == null) ? 0 : value.Length));
    }

    public void PrimeP(byte[] value, int offset, int length) {
      SetBuffer(this.primeP, value, offset, length);
    }

    public byte[] PrimeExponentP() {
      return GetBytes(primeExponentP);
    }

    public void PrimeExponentP(byte[] value) {
      SetBuffer(primeExponentP, value, 0, ((value == null) ? 0 : value.Length));
    }

    public void PrimeExponentP(byte[] value, int offset, int length) {
      SetBuffer(primeExponentP, value, offset, length);
    }

    public byte[] PrimeExponentQ() {
      return GetBytes(primeExponentQ);
    }

    public void PrimeExponentQ(byte[] value) {
      SetBuffer(primeExponentQ, value, 0, ((value == null) ? 0 : value.Length));
    }

    public void PrimeExponentQ(byte[] value, int offset, int length) {
      SetBuffer(primeExponentQ, value, offset, length);
    }

    public byte[] InverseQ() {
      return GetBytes(inverseQ);
    }

    public void InverseQ(byte[] value) {
      SetBuffer(inverseQ, value, 0, ((value == null) ? 0 : value.Length));
    }

    public void InverseQ(byte[] value, int offset, int length) {
      SetBuffer(inverseQ, value, offset, length);
    }

    public byte[] PrivateExponent() {
      return GetBytes(privateExponent);
    }

    public void PrivateExponent(byte[] value) {
      SetBuffer(privateExponent, value, 0, ((value == null) ? 0 : value.Length));
    }

    public void PrivateExponent(byte[] value, int offset, int length) {
      SetBuffer(privateExponent, value, offset, length);
    }

    public int KeyFormat() {
      return keyFormat;
    }

    public void KeyFormat(int value) {
      keyFormat = value;
    }

    public string ExportKeyString() {
      if (IsEmpty()) {
        return "";
      }
      else {
        publicKeyText.G();
        if (keyFormat == 0) {
          ExportEncoded(false, true, publicKeyText);
        }
        else if (keyFormat == 2) {
          ExportEncoded(false, false, publicKeyText);
        }
        else {
          WriteParameters(false, publicKeyText);
        }
        return publicKeyText.c();
      }
    }

    public void ImportKeyString(string value) {
      if (((object)value == null) || !(value.Length > 0)) {
        return;
      }
      ValidateKeyString(value, false);
      if (Base64Codec.l(value)) {
        ReadPem(value, false);
      }
      else {
        ImportEncoded(value, false);
      }
    }

    public string ExportPrivateKeyString() {
      if (IsPublicOnly()) {
        return "";
      }
      else {
        this.privateKeyText.G();
        if (keyFormat == 0) {
          ExportEncoded(true, true, this.privateKeyText);
        }
        else if (keyFormat == 2) {
          ExportEncoded(true, false, this.privateKeyText);
        }
        else {
          WriteParameters(true, this.privateKeyText);
        }
        return this.privateKeyText.c();
      }
    }

    public void ImportPrivateKeyString(string value) {
      if (((object)value == null) || !(value.Length > 0)) {
        return;
      }
      ValidateKeyString(value, true);
      if (Base64Codec.l(value)) {
        ReadPem(value, true);
      }
      else {
        ImportEncoded(value, true);
      }
    }

    public void LoadParameters(System.Security.Cryptography.RSAParameters parameters) {
      SetParameters(parameters, true);
    }

    public void SetParameters(System.Security.Cryptography.RSAParameters parameters, bool includePrivate) {
      this.Exponent(parameters.Exponent);
      Modulus(parameters.Modulus);
      if (includePrivate) {
        PrivateExponent(parameters.D);
        PrimeP(parameters.P);
        this.PrimeQ(parameters.Q);
        this.PrimeExponentP(parameters.DP);
        this.PrimeExponentQ(parameters.DQ);
        this.InverseQ(parameters.InverseQ);
      }
    }

    public void CopyTo(ref System.Security.Cryptography.RSAParameters parameters) {
      CopyToParameters(ref parameters, true);
    }

    public void CopyToParameters(ref System.Security.Cryptography.RSAParameters parameters, bool includePrivate) {
      if (this.exponent.l() > 0) {
        parameters.Exponent = Exponent();
      }
      if (modulus.l() > 0) {
        parameters.Modulus = this.Modulus();
      }
      if (includePrivate) {
        if (privateExponent.l() > 0) {
          parameters.D = PrivateExponent();
        }
        if (this.primeP.l() > 0) {
          parameters.P = PrimeP();
        }
        if (primeQ.l() > 0) {
          parameters.Q = PrimeQ();
        }
        if (primeExponentP.l() > 0) {
          parameters.DP = this.PrimeExponentP();
        }
        if (primeExponentQ.l() > 0) {
          parameters.DQ = this.PrimeExponentQ();
        }
        if (inverseQ.l() > 0) {
          parameters.InverseQ = this.InverseQ();
        }
      }
      CryptoUtil.VQ(ref parameters);
    }

    public void Clear() {
      this.exponent.G();
      modulus.G();
      this.primeP.G();
      primeQ.G();
      primeExponentP.G();
      primeExponentQ.G();
      inverseQ.G();
      privateExponent.G();
      publicKeyText.G();
      this.privateKeyText.G();
    }

    public bool IsEmpty() {
      if (modulus.l() <= 0 && this.exponent.l() <= 0 && this.primeP.l() <= 0 && primeQ.l() <= 0 && primeExponentP.l() <= 0 && primeExponentQ.l() <= 0 && inverseQ.l() <= 0 && !(privateExponent.l() > 0)) {
        return true;
      }
      return false;
    }

    public bool IsPublicOnly() {
      if (!IsEmpty() && (privateExponent.l() > 0 || (this.primeP.l() > 0 && primeQ.l() > 0 && primeExponentP.l() > 0 && primeExponentQ.l() > 0))) {
        return false;
      }
      return true;
    }

    private byte[] GetBytes(ByteBuffer buffer) {
      return buffer.f();
    }

    private void SetBuffer(ByteBuffer target, byte[] value, int offset, int length) {
      if (value == null || !(length > 0)) {
        target.G();
      }
      else {
        if (offset + length > value.Length) {
          throw new EngineException(105, "RSA key parameters incorrect.");
        }
        target.e(ByteArrayHelper.p(value, offset, length));
      }
    }

    private void ExportEncoded(bool includePrivate, bool pkcs1, ByteBuffer output) {
      KeyContainer container = new KeyContainer();
      CopyToParameters(ref container.K, includePrivate);
      container.H = 1;
      output.l(CryptoKeyHelper.rc(container, pkcs1 ? "PKCS1" : "PKCS8"));
    }

    private void ImportEncoded(string value, bool includePrivate) {
      KeyContainer container = new KeyContainer();
      CryptoKeyHelper.xQ(container, value);
      if (!(container.H == 1)) {
        throw new EngineException(122, "The specified key is invalid.");
      }
      SetParameters(container.K, includePrivate);
    }

    public void WriteParameters(bool includePrivate, ByteBuffer output) {
      if (IsEmpty()) {
        throw new EngineException(102, "No Key specified.");
      }
      System.Security.Cryptography.RSAParameters parameters = new System.Security.Cryptography.RSAParameters();
      CopyToParameters(ref parameters, includePrivate);
      output.l(CryptoKeyHelper.c(parameters, includePrivate));
    }

    public void ReadPem(string value, bool includePrivate) {
      System.Security.Cryptography.RSAParameters parameters;
      CertificateHandle certificate = new CertificateHandle(17, value, "", "*");
      parameters = (System.Security.Cryptography.RSAParameters)CryptoKeyHelper.c(certificate);
      SetParameters(parameters, includePrivate);
    }

    private void ValidateKeyString(string value, bool includePrivate) {
      bool valid = false;

      ByteBuffer text = new ByteBuffer();
      text.l(value);
      text.r();
      if (includePrivate) {
        valid = text.AN("-----BEGIN RSA PRIVATE") || text.AN("-----BEGIN PRIVATE");

        if (!valid && text.AN("<RSAKeyValue>")) {
          valid = text.Af("<D>") > 0 || text.Af("<d>") > 0;
        }
      }
      else {
        valid = (text.AN("-----BEGIN RSA") || text.AN("-----BEGIN PUBLIC") || text.AN("<RSAKeyValue>"));
      }
      if (!valid) {
        throw new EngineException(122, "The specified key is invalid.");
      }
    }

    public override object Clone() {
      return this.MemberwiseClone();
    }
  }

  internal sealed class BlockCipherWrapper : CryptoCipher {
    public BlockCipherWrapper(object owner, object config)
     : base(owner, config, 12) {
    }

    public void SetParameter(int value) {
      SetSalsaAlgorithm(value);
    }

    public int GetParameter() {
      return GetSalsaAlgorithm();
    }

    public byte[] TransformForward(byte[] data) {
      return EncryptBytes(data, false);
    }

    public byte[] TransformInverse(byte[] data) {
      return this.DecryptBytes(data, false);
    }
  }

  internal sealed class CipherWrapper192 : CryptoCipher {
    public CipherWrapper192(object owner, object config)
     : base(owner, config, 8) {
      SetKeySize(192);
    }
  }

  internal sealed class CipherWrapper9 : CryptoCipher {
    public CipherWrapper9(object owner, object config)
     : base(owner, config, 9) {
    }
  }

  internal sealed class NamespaceMapping {
    private bool found;
    private int index;
    private StringList prefixes = new StringList();
    private StringList namespaces = new StringList();
    private StringList outputPrefixes = new StringList();
    private StringList outputNamespaces = new StringList();
    private ByteBuffer name = new ByteBuffer();

    public NamespaceMapping() {
      this.Reset();
    }

    public void Reset() {
      prefixes.m();
      namespaces.m();
      this.outputPrefixes.m();
      outputNamespaces.m();
      name.G();
      found = false;
      index = -1;
    }

    public string GetName() {
      return name.c();
    }

    public void SetName(string value) {
      name.l(value);
    }

    public bool IsFound() {
      return found;
    }

    public void SetFound(bool value) {
      found = value;
    }

    public void AddNamespace(string prefix, string uri) {
      prefixes.U(prefix);
      namespaces.U(uri);
    }

    public void AddOutputNamespace(string prefix, string uri) {
      this.outputPrefixes.U(prefix);
      outputNamespaces.U(uri);
    }

    public bool TryFindPrefix(string prefix, ByteBuffer result) {
      return Lookup(prefixes, namespaces, prefix, result);
    }

    public static bool Lookup(StringList keys, StringList values, string key, ByteBuffer result) {
      ByteBuffer text = new ByteBuffer();
      text.l(key);
      for (int position = 0; position < keys.k(); position++) {
        if (text.AA(keys.k(position))) {
          result.l(values.k(position));
          return true;
        }
      }
      return false;
    }

    public bool FindByOutputNamespace(string prefix, ByteBuffer result) {
      ByteBuffer text = new ByteBuffer();
      text.l(prefix);
      for (int position = 0; position < this.outputPrefixes.k(); position++) {
        if (text.AA(this.outputPrefixes.k(position))) {
          result.l(outputNamespaces.k(position));
          return true;
        }
      }
      return false;
    }

    public bool FindByQualifiedName(string qualifiedName, ByteBuffer result) {
      ByteBuffer localName = new ByteBuffer();
      ByteBuffer candidate = new ByteBuffer();
      localName.l(qualifiedName);
      int colon = localName.Af(":");
      if (!(colon < 0)) {
        localName.AS(colon + 1);
      }
      for (int position = 0; position < this.outputPrefixes.k(); position++) {
        candidate.l(this.outputPrefixes.k(position));
        colon = candidate.Af(":");
        if (!(colon < 0)) {
          candidate.AS(colon + 1);
        }
        if (localName.AA(candidate.c())) {
          result.l(outputNamespaces.k(position));
          return true;
        }
      }
      return false;
    }

    public int GetIndex() {
      return index;
    }

    public void SetIndex(int value) {
      index = value;
    }

    public void CopyAllPrefixes(StringList target) {
      CopyPrefixes(target, false);
    }

    public void CopyNamespaces(StringList target) {
      for (int position = 0; position < namespaces.k(); position++) {
        target.U(namespaces.k(position));
      }
    }

    public void CopyPrefixes(StringList target, bool skipExisting) {
      int position = 0;
      while (position < prefixes.k()) {
        if (skipExisting && !(target.I(prefixes.k(position)) == -1)) {
        }
        else target.U(prefixes.k(position));
        position++;
      }
    }

    public void CopyOutputPrefixes(StringList target) {
      for (int position = 0; position < this.outputPrefixes.k(); position++) {
        target.U(this.outputPrefixes.k(position));
      }
    }

    public override string ToString() {
      ByteBuffer text = new ByteBuffer();
      text.l(name.ToString());
      text.S(": ");
      text.S(prefixes.ToString());
      return text.ToString();
    }
  }

  internal sealed class NamespaceUsage {
    private int elementId;
    private StringList prefixes = new StringList();
    private StringList namespaces = new StringList();
    private StringList usedNamespaces = new StringList();

    public NamespaceUsage() {
      Reset();
    }

    public void Reset() {
      usedNamespaces.m();
      this.elementId = -1;
      prefixes.m();
      this.namespaces.m();
    }

    public int GetElementId() {
      return this.elementId;
    }

    public void SetElementId(int value) {
      this.elementId = value;
    }

    public void CopyTo(NamespaceMapping mapping) {
      mapping.CopyAllPrefixes(prefixes);
      mapping.CopyNamespaces(this.namespaces);
    }

    public bool Lookup(string key, ByteBuffer result) {
      return NamespaceMapping.Lookup(prefixes, this.namespaces, key, result);
    }

    public bool IsUsed(string uri) {
      ByteBuffer text = new ByteBuffer();
      text.l(uri);
      for (int position = 0; position < usedNamespaces.k(); position++) {
        if (text.AA(usedNamespaces.k(position))) return true;
      }
      return false;
    }

    public int UsedCount() {
      return usedNamespaces.k();
    }

    public void MarkUsed(string uri) {
      if (!IsUsed(uri)) {
        usedNamespaces.U(uri);
      }
    }

    public void Unmark(string uri) {
      ByteBuffer text = new ByteBuffer();
      text.l(uri);
      for (int position = usedNamespaces.k() - 1; !(position < 0); position--) {
        if (text.AA(usedNamespaces.k(position))) {
          usedNamespaces.b(position);
          return;
        }
      }
    }

    public void CopyUsed(StringList target) {
      target.m();
      for (int position = 0; position < usedNamespaces.k(); position++) {
        target.U(usedNamespaces.k(position));
      }
    }

    public override string ToString() {
      ByteBuffer text = new ByteBuffer();
      text.l("XmlElementId:");
      text.S(this.elementId.ToString());
      text.S(" UsedNS:");
      text.S(usedNamespaces.ToString());
      text.S(" EleNS:");
      text.S(prefixes.ToString());
      return text.ToString();
    }
  }

  internal sealed class XPathSelector {
    private int index;
    private ByteBuffer attributeName = new ByteBuffer();
    private ByteBuffer attributeValue = new ByteBuffer();
    private ByteBuffer elementName = new ByteBuffer();

    public XPathSelector() {
      this.Reset();
    }

    public void Reset() {
      index = -1;
      attributeName.G();
      this.attributeValue.G();
      elementName.G();
    }

    private void Slice(ByteBuffer buffer, int start, int end) {
      buffer.d(start, end);
    }

    private void Skip(ByteBuffer buffer, int start) {
      buffer.AS(start);
    }

    public int Parse(string expression) {
      this.Reset();
      ByteBuffer text = new ByteBuffer();
      text.l(expression);
      if (text.AN("@")) {
        return ParseAttribute(text.c());
      }
      else {
        int open = text.Af("[");
        int close = text.Af("]");
        if (open >= 0 && close > open) {
          ByteBuffer predicate = new ByteBuffer();
          elementName.l(expression);
          this.Slice(elementName, 0, open);
          elementName.r();
          predicate.l(expression);
          this.Slice(predicate, open + 1, close);
          predicate.r();
          Skip(text, close + 1);
          text.r();
          if (text.l() > 0) {
            elementName.G();
            return 1;
          }
          else if (predicate.AN("@")) {
            return ParseAttribute(predicate.c());
          }
          else {
            return ParseIndex(predicate.c());
          }
        }
        else if (open < 0 && close < 0) {
          elementName.l(expression);
          elementName.r();
          return 0;
        }
        else {
          return 1;
        }
      }
    }

    public bool HasIndex() {
      return index > 0;
    }

    public bool HasAttribute() {
      return attributeName.l() > 0 && this.attributeValue.l() > 0;
    }

    public bool HasElement() {
      return elementName.l() > 0;
    }

    public string GetElementName() {
      return elementName.c();
    }

    public int GetIndex() {
      return index;
    }

    public bool MatchAttribute(NamespaceMapping mapping) {
      ByteBuffer value = new ByteBuffer();
      return (mapping.FindByQualifiedName(attributeName.c(), value) && value.AA(this.attributeValue.c()));
    }

    public bool MatchElement(NamespaceMapping mapping) {
      if (elementName.AA(mapping.GetName())) return true;
      else {
        ByteBuffer fullName = new ByteBuffer();
        fullName.S(mapping.GetName());
        ByteBuffer suffix = new ByteBuffer();
        suffix.S(":");
        suffix.S(elementName.c());
        if (suffix.l() < fullName.l() && fullName.Ac(suffix.c())) {
          return true;
        }
        else return false;
      }
    }

    private int ParseAttribute(string expression) {
      ByteBuffer text = new ByteBuffer();
      text.l(expression);
      if (text.AN("@")) {
        int separator = text.Aq('=');
        if (separator > 0) {
          attributeName.l(text.c());
          this.attributeValue.l(text.c());
          this.Slice(attributeName, 1, separator);
          Skip(this.attributeValue, separator + 1);
          attributeName.r();
          this.attributeValue.r();
          if (this.attributeValue.AN("\"") && this.attributeValue.Ac("\"")) {
            this.attributeValue.Al('"');
          }
          else if (this.attributeValue.AN("'") && this.attributeValue.Ac("'")) {
            this.attributeValue.Al('\'');
          }

          return 0;
        }
      }
      attributeName.G();
      this.attributeValue.G();
      return 1;
    }

    private int ParseIndex(string expression) {
      ByteBuffer text = new ByteBuffer();
      text.l(expression);
      index = text.AA();
      if (index > 0) return 0;
      else {
        index = -1;
        return 1;
      }
    }
  }

  internal sealed class ReferenceMatcher {
    private NamespaceMapping filter;
    private NamespaceMapping current;
    private int count;
    private int matchCount;
    private int index;
    private ByteBuffer context = new ByteBuffer();

    public ReferenceMatcher() {
      this.Reset();
    }

    public void Reset() {
      this.context.G();
      count = 0;
      this.matchCount = 0;
      index = -1;
      filter = null;
      current = null;
    }

    public int GetIndex() {
      return index;
    }

    public NamespaceMapping GetFilter() {
      return filter;
    }

    public NamespaceMapping GetCurrent() {
      return current;
    }

    public void SetIndex(int value) {
      index = value;
    }

    public void SetFilter(NamespaceMapping mapping) {
      filter = mapping;
    }

    public void SetContext(string value) {
      this.context.l(value);
    }

    public void SetCurrent(NamespaceMapping mapping) {
      current = mapping;
      count++;
      if (this.context.l() > 0 && NameMatches(mapping, this.context.c())) {
        this.matchCount++;
      }
    }

    public bool Matches(NamespaceMapping mapping, XPathSelector selector) {
      if (!(object.ReferenceEquals(current, mapping))) return false;
      else {
        if (selector.HasElement()) {
          if (!NameMatches(mapping, selector.GetElementName())) return false;
        }
        if (selector.HasIndex()) {
          if (!selector.HasElement()) {
            if (!(count == selector.GetIndex())) return false;
          }
          else {
            if (!(this.matchCount == selector.GetIndex())) return false;
          }
        }
        if (selector.HasAttribute()) {
          if (!selector.MatchAttribute(mapping)) return false;
        }
        return true;
      }
    }

    private bool NameMatches(NamespaceMapping mapping, string elementName) {
      ByteBuffer expected = new ByteBuffer();
      expected.l(elementName);
      if (expected.AA(mapping.GetName())) return true;
      else {
        ByteBuffer fullName = new ByteBuffer();
        fullName.S(mapping.GetName());
        ByteBuffer suffix = new ByteBuffer();
        suffix.S(":");
        suffix.S(expected.c());
        if (suffix.l() < fullName.l() && fullName.Ac(suffix.c())) {
          return true;
        }
        else return false;
      }
    }
  }
}
