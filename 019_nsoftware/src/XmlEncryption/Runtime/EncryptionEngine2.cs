using System;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;
using System.Security.Cryptography.Pkcs;
using System.Security.Cryptography.X509Certificates;
using System.Security.Cryptography.Xml;
using System.Text;

namespace XmlEncryption {
  /// <summary>CMS engine: signed and enveloped data through the framework's SignedCms/EnvelopedCms (written from its callers).</summary>
  internal sealed class EncryptionEngine2 {
    private readonly IEnvelopeEvents events;
    private object syncRoot;
    private string productName = "", buildNumber = "", charset = "UTF-8";
    private bool detachedSignature, enableCompression, useOaep, usePss;
    private byte[] detachedData = new byte[0], inputMessage = new byte[0], outputMessage = new byte[0];
    private string encryptionAlgorithm = "3DES", inputFile = "", outputFile = "", outputFormat = "PEM", hashAlgorithm = "SHA256";
    private int includeCertificates = 1;
    private List<CertificateHandle> certificates = new List<CertificateHandle>();
    private List<CertificateHandle> recipientCerts = new List<CertificateHandle>();
    private List<CertificateHandle> signerCerts = new List<CertificateHandle>();
    private Stream inputStream, outputStream;
    private Exception lastError;

    public EncryptionEngine2(object owner, object syncRoot) { events = owner as IEnvelopeEvents; this.syncRoot = syncRoot; }

    public void set_CharsetValue(string value) { productName = value; }
    public void set_CurrentCodePageValue(string value) { buildNumber = value; }
    public string get_Charset() { return charset; }
    public object get_SyncRoot() { return syncRoot; }
    public void set_SyncRoot(object value) { syncRoot = value; }
    public bool get_DetachedSignatureValue() { return detachedSignature; }
    public void set_DetachedSignatureValue(bool value) { detachedSignature = value; }
    public byte[] get_DetachedSignatureDataBValue() { return detachedData; }
    public void set_DetachedSignatureDataBValue(byte[] value) { detachedData = value ?? new byte[0]; }
    public bool get_EnableCompressionValue() { return enableCompression; }
    public void set_EnableCompressionValue(bool value) { enableCompression = value; }
    public string get_EncryptionAlgorithmValue() { return encryptionAlgorithm; }
    public void set_EncryptionAlgorithmValue(string value) { encryptionAlgorithm = value ?? ""; }
    public int get_IncludeCertificatesValue() { return includeCertificates; }
    public void set_IncludeCertificatesValue(int value) { includeCertificates = value; }
    public string get_InputFileValue() { return inputFile; }
    public void set_InputFileValue(string value) { inputFile = value ?? ""; }
    public byte[] get_InputMessageBValue() { return inputMessage; }
    public void set_InputMessageBValue(byte[] value) { inputMessage = value ?? new byte[0]; }
    public string get_OutputFileValue() { return outputFile; }
    public void set_OutputFileValue(string value) { outputFile = value ?? ""; }
    public string get_OutputFormatValue() { return outputFormat; }
    public void set_OutputFormatValue(string value) { outputFormat = value ?? ""; }
    public byte[] get_OutputMessageBValue() { return outputMessage; }
    public string get_SignatureHashAlgorithmValue() { return hashAlgorithm; }
    public void set_SignatureHashAlgorithmValue(string value) { hashAlgorithm = value ?? ""; }
    public bool get_UseOAEPValue() { return useOaep; }
    public void set_UseOAEPValue(bool value) { useOaep = value; }
    public bool get_UsePSSValue() { return usePss; }
    public void set_UsePSSValue(bool value) { usePss = value; }
    public List<CertificateHandle> get_CertificatesValue() { return certificates; }
    public List<CertificateHandle> get_RecipientCertsValue() { return recipientCerts; }
    public List<CertificateHandle> get_SignerCertsValue() { return signerCerts; }

    public void SetInputStream(Stream stream) { inputStream = stream; }
    public void SetOutputStream(Stream stream) { outputStream = stream; }
    public void SetLastError(Exception ex) { lastError = ex; }
    public string Config(string configurationString) { throw new EngineException(101, "Unknown configuration setting: " + configurationString); }
    public void Dispose() {}

    public void Reset() {
      detachedSignature = enableCompression = useOaep = usePss = false;
      detachedData = inputMessage = outputMessage = new byte[0];
      encryptionAlgorithm = "3DES"; inputFile = outputFile = ""; outputFormat = "PEM"; hashAlgorithm = "SHA256"; includeCertificates = 1;
      certificates.Clear(); recipientCerts.Clear(); signerCerts.Clear(); inputStream = outputStream = null;
    }

    /// <summary>Adds a signing/decrypting certificate (with its private key) from a store.</summary>
    public void AddCertificate(int certStoreType, string certStore, string certStorePassword, string certSubject) {
      certificates.Add(new CertificateHandle(certStoreType, certStore, certStorePassword, certSubject));
    }

    public void AddRecipientCert(byte[] certEncoded) {
      recipientCerts.Add(new CertificateHandle(0, Convert.ToBase64String(certEncoded), null, "*"));
    }

    public void Sign() { WriteOutput(SignData(ReadInput()), true); }
    public void Encrypt() { WriteOutput(EncryptData(ReadInput()), true); }
    public void SignAndEncrypt() { WriteOutput(EncryptData(SignData(ReadInput())), true); }
    public void Decrypt() { WriteOutput(DecryptData(Decode(ReadInput()))); }
    public void VerifySignature() { WriteOutput(VerifyData(Decode(ReadInput()))); }
    public void DecryptAndVerifySignature() { WriteOutput(VerifyData(DecryptData(Decode(ReadInput())))); }

    public void GetRecipientInfo() {
      EnvelopedCms cms = new EnvelopedCms();
      cms.Decode(Decode(ReadInput()));
      foreach (RecipientInfo info in cms.RecipientInfos) FireRecipient(info, cms.ContentEncryptionAlgorithm.Oid.FriendlyName);
    }

    public void GetSignerCertInfo() {
      SignedCms cms = new SignedCms();
      cms.Decode(Decode(ReadInput()));
      foreach (SignerInfo signer in cms.SignerInfos) FireSigner(signer);
    }

    private byte[] SignData(byte[] content) {
      if (certificates.Count == 0) throw new EngineException(10191, "No signing certificate specified.");
      SignedCms cms = new SignedCms(new ContentInfo(content), detachedSignature);
      foreach (CertificateHandle handle in certificates) {
        CmsSigner signer = new CmsSigner(SubjectIdentifierType.IssuerAndSerialNumber, handle.Open());
        signer.DigestAlgorithm = new Oid(CryptoConfig.MapNameToOID(hashAlgorithm.Replace("-", "")));
        signer.IncludeOption = includeCertificates == 0 ? X509IncludeOption.None : includeCertificates == 1 ? X509IncludeOption.EndCertOnly : X509IncludeOption.WholeChain;
        cms.ComputeSignature(signer, true);
      }
      return cms.Encode();
    }

    private byte[] VerifyData(byte[] encoded) {
      SignedCms cms = detachedSignature || detachedData.Length > 0 ? new SignedCms(new ContentInfo(detachedData), true) : new SignedCms();
      cms.Decode(encoded);
      signerCerts.Clear();
      foreach (SignerInfo signer in cms.SignerInfos) {
        if (signer.Certificate != null) signerCerts.Add(new CertificateHandle(0, Convert.ToBase64String(signer.Certificate.RawData), null, "*"));
        FireSigner(signer);
      }
      try { cms.CheckSignature(true); }
      catch (CryptographicException ex) { throw new EngineException(10192, "Signature verification failed: " + ex.Message); }
      return cms.ContentInfo.Content;
    }

    private byte[] EncryptData(byte[] content) {
      if (recipientCerts.Count == 0) throw new EngineException(10191, "No recipient certificate specified.");
      EnvelopedCms cms = new EnvelopedCms(new ContentInfo(content), new AlgorithmIdentifier(new Oid(AlgorithmOid(encryptionAlgorithm))));
      CmsRecipientCollection recipients = new CmsRecipientCollection();
      foreach (CertificateHandle handle in recipientCerts) recipients.Add(new CmsRecipient(SubjectIdentifierType.IssuerAndSerialNumber, handle.Open()));
      cms.Encrypt(recipients);
      return cms.Encode();
    }

    private byte[] DecryptData(byte[] encoded) {
      EnvelopedCms cms = new EnvelopedCms();
      cms.Decode(encoded);
      X509Certificate2Collection store = new X509Certificate2Collection();
      foreach (CertificateHandle handle in certificates) store.Add(handle.Open());
      foreach (RecipientInfo info in cms.RecipientInfos) FireRecipient(info, cms.ContentEncryptionAlgorithm.Oid.FriendlyName);
      try { cms.Decrypt(store); }
      catch (CryptographicException ex) { throw new EngineException(10193, "Decryption failed: " + ex.Message); }
      return cms.ContentInfo.Content;
    }

    private static string AlgorithmOid(string name) {
      switch (name.ToUpperInvariant()) {
        case "3DES": case "TRIPLEDES": return "1.2.840.113549.3.7";
        case "DES": return "1.3.14.3.2.7";
        case "RC2": return "1.2.840.113549.3.2";
        case "AES": case "AES128": return "2.16.840.1.101.3.4.1.2";
        case "AES192": return "2.16.840.1.101.3.4.1.22";
        case "AES256": return "2.16.840.1.101.3.4.1.42";
      }
      throw new EngineException(10190, "Unsupported encryption algorithm: " + name);
    }

    private void FireSigner(SignerInfo signer) {
      if (events == null) return;
      X509IssuerSerial id = signer.SignerIdentifier.Value is X509IssuerSerial ? (X509IssuerSerial)signer.SignerIdentifier.Value : default(X509IssuerSerial);
      events.FireSignerCertInfo(id.IssuerName ?? "", id.SerialNumber ?? "", signer.SignerIdentifier.Value as string ?? "", signer.Certificate != null ? signer.Certificate.RawData : new byte[0]);
    }

    private void FireRecipient(RecipientInfo info, string algorithm) {
      if (events == null) return;
      X509IssuerSerial id = info.RecipientIdentifier.Value is X509IssuerSerial ? (X509IssuerSerial)info.RecipientIdentifier.Value : default(X509IssuerSerial);
      events.FireRecipientInfo(id.IssuerName ?? "", id.SerialNumber ?? "", info.RecipientIdentifier.Value as string ?? "", algorithm ?? "");
    }

    /// <summary>The input: stream, file or message.</summary>
    private byte[] ReadInput() {
      if (inputStream != null) { MemoryStream ms = new MemoryStream(); inputStream.CopyTo(ms); return ms.ToArray(); }
      if (inputFile.Length > 0) return File.ReadAllBytes(inputFile);
      if (inputMessage.Length == 0) throw new EngineException(10188, "No input data specified.");
      return inputMessage;
    }

    /// <summary>Input in PEM or DER (a PEM body is base64 between the armour lines).</summary>
    private static byte[] Decode(byte[] input) {
      string text = Encoding.ASCII.GetString(input).Trim();
      if (!text.StartsWith("-----BEGIN", StringComparison.Ordinal)) return input;
      StringBuilder body = new StringBuilder();
      foreach (string line in text.Split('\n')) if (!line.StartsWith("-----", StringComparison.Ordinal)) body.Append(line.Trim());
      return Convert.FromBase64String(body.ToString());
    }

    private void WriteOutput(byte[] data, bool armour) {
      if (armour && outputFormat.Equals("PEM", StringComparison.OrdinalIgnoreCase)) {
        string b64 = Convert.ToBase64String(data, Base64FormattingOptions.InsertLineBreaks);
        data = Encoding.ASCII.GetBytes("-----BEGIN PKCS7-----\r\n" + b64 + "\r\n-----END PKCS7-----\r\n");
      }
      if (outputStream != null) outputStream.Write(data, 0, data.Length);
      else if (outputFile.Length > 0) File.WriteAllBytes(outputFile, data);
      else outputMessage = data;
    }

    private void WriteOutput(byte[] data) { WriteOutput(data, false); }
  }
}
