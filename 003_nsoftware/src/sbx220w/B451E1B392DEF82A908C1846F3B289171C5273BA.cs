/*
 * Verifies the Authenticode signatures in a file, stream or byte buffer and exposes what it finds.
 * QQs.f checks the input, clears earlier results and opens a TTalveLixManager. For each signature
 * it fires found and validated events, stores a QQa record in a QQH list, and checks the signer's
 * chain, then the timestamp's chain, with a TElX509CertificateValidator registered in the
 * chainValidation object. That validator exists only between InitValidator and DoneValidator
 * inside f. Named settings are read and written through km and z, and QQs.GD is the factory that
 * creates QQs instances.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.ComponentModel;
namespace sbx220w {
#pragma warning disable 1591

/// <summary>
/// Holds the results for one signature: values copied from the manager's signature, plus chain and
/// timestamp results that QQs.f writes into the fields directly afterwards.
/// </summary>
public class QQa : zs {
  protected internal int chainValidationDetails;
  /// <summary>
  /// Reset sets this to 3, and it stays 3 unless f validates the signer's chain and overwrites it.
  /// </summary>
  protected internal int chainValidationResult;
  protected internal System.DateTime claimedSigningTime;
  protected internal string description;
  protected internal int errorCode;
  protected internal string errorMessage;
  protected internal string fileHashAlgorithm;
  protected internal string hashAlgorithm;
  protected internal byte[] signatureBytes;
  /// <summary>
  /// Reset sets this to 1; LoadFromSignature replaces it with the converted validity of the
  /// signature.
  /// </summary>
  protected internal int signatureValidationResult;
  /// <summary>
  /// Created once in the constructor and then filled in place through Assign and Reset, so other
  /// code can keep a reference to it.
  /// </summary>
  protected internal SBPKCS7Utils.TElPKCS7Issuer signer;
  protected internal int statementType;
  protected internal string url;
  /// <summary>
  /// Only set by f, and only when the signature's timestamp is valid; otherwise it keeps the value
  /// from Reset.
  /// </summary>
  protected internal System.DateTime validatedSigningTime;
  protected internal string validationLog;
  /// <summary>
  /// Copies the manager signature's data into this record, cloning the signing time and the
  /// signature bytes. The signer is assigned into the existing object, so the constructor must have
  /// created it. The chain fields, validatedSigningTime and validationLog are not touched here; f
  /// fills them after the record is added to the list.
  /// </summary>
  protected internal void LoadFromSignature(SBAuthenticode.TTalveLixSignature signature) {
    claimedSigningTime = SBDateUtils.__Global.DateTimeClone(signature.SigningTime);
    description = signature.Description;
    errorCode = signature.ErrorCode;
    errorMessage = signature.ErrorMessage;
    // The file digest value goes through GetDigestAlgorithm before QOG.Yq converts it, while the
    // signature digest on the next line is passed to QOG.Yq directly.
    fileHashAlgorithm = QOG.Yq(SBAuthenticode.__Global.GetDigestAlgorithm(signature.FileDigestAlgorithm)
);
    hashAlgorithm = QOG.Yq(signature.SignatureDigestAlgorithm);
    signatureBytes = SBBufferUtils.__Global.CloneArray(signature.SignatureValue);
    signatureValidationResult = QsK.H(signature.Validity);
    statementType = (int)(signature.StatementType);
    url = signature.URL;
    signer.Assign(signature.Signer);
  }
  /// <summary>
  /// Restores the defaults; the constructor calls it, and so does ko when its source is null.
  /// signer is reset in place rather than replaced.
  /// </summary>
  protected internal void Reset() {
    chainValidationDetails = 0;
    chainValidationResult = 3;
    validationLog = "";
    claimedSigningTime = zE.M();
    description = zE.f();
    errorCode = 0;
    errorMessage = zE.f();
    fileHashAlgorithm = zE.f();
    hashAlgorithm = zE.f();
    signatureBytes = zE.d();
    signatureValidationResult = 1;
    statementType = 0;
    url = zE.f();
    validatedSigningTime = zE.M();
    validationLog = zE.f();
    signer.Reset();
  }
  /// <summary>
  /// Copies another record into this one. A null source resets the record, and a source that is not
  /// a QQa goes to zE.Y before the copy. The base state is copied first. Times and the byte array
  /// are passed through their clone helpers, strings are shared, and the signer is assigned into
  /// this record's own signer object.
  /// </summary>
  public override void ko(zs source) {
    if (source == null) {
      Reset();
      return ;
    } 
    
    if (!(source is QQa)) 
      zE.Y();
    
    base.ko(source);
    chainValidationDetails = (source as QQa).chainValidationDetails;
    chainValidationResult = (source as QQa).chainValidationResult;
    claimedSigningTime = SBDateUtils.__Global.DateTimeClone((source as QQa).claimedSigningTime);
    description = (source as QQa).description;
    errorCode = (source as QQa).errorCode;
    errorMessage = (source as QQa).errorMessage;
    fileHashAlgorithm = (source as QQa).fileHashAlgorithm;
    hashAlgorithm = (source as QQa).hashAlgorithm;
    signatureBytes = zE.GT((source as QQa).signatureBytes);
    signatureValidationResult = (source as QQa).signatureValidationResult;
    statementType = (source as QQa).statementType;
    url = (source as QQa).url;
    validatedSigningTime = SBDateUtils.__Global.DateTimeClone((source as QQa).validatedSigningTime);
    validationLog = (source as QQa).validationLog;
    signer.Assign((source as QQa).signer);
  }
  /// <summary>
  /// Creates a new blank record whose constructor has already run Reset.
  /// </summary>
  public override zs Lj() {
    return new QQa();
  }
  
  /// <summary>
  /// signer must exist before Reset runs, because Reset calls signer.Reset.
  /// </summary>
  public QQa() {
    {
      signer = new SBPKCS7Utils.TElPKCS7Issuer();
      Reset();
    }
  }
  /// <summary>
  /// Passes the owned signer to zE.J by reference and stores the result back into the field before
  /// the base Lu runs.
  /// </summary>
  public override void Lu() {
    {
      object obj = signer;
      
      zE.J(ref obj);
      signer = (SBPKCS7Utils.TElPKCS7Issuer)obj;
      base.Lu();
    }
  }
  public int H() {
    return chainValidationDetails;
  }
  public int K() {
    return chainValidationResult;
  }
  /// <summary>
  /// Both time getters return the stored DateTime converted to a string through zE.M; the other
  /// getters return fields as stored.
  /// </summary>
  public string n() {
    return zE.M(claimedSigningTime);
  }
  public string R() {
    return description;
  }
  public int b() {
    return errorCode;
  }
  public string t() {
    return errorMessage;
  }
  public string W() {
    return fileHashAlgorithm;
  }
  public string d() {
    return hashAlgorithm;
  }
  public byte[] Y() {
    return signatureBytes;
  }
  public int C() {
    return signatureValidationResult;
  }
  public int V() {
    return statementType;
  }
  public string GL() {
    return url;
  }
  public string GG() {
    return zE.M(validatedSigningTime);
  }
  public string GS() {
    return validationLog;
  }
}

/// <summary>
/// List of QQa records. Lq makes QQa the element type the base list creates, which is what lets O
/// cast each item back to QQa.
/// </summary>
public class QQH : zm, IList {
  public override zm Lc() {
    return new QQH();
  }
  public override zs Lq() {
    return new QQa();
  }
  /// <summary>
  /// Casts the base item at index to QQa; an item of any other type would throw
  /// InvalidCastException.
  /// </summary>
  public QQa O(int index) {
    return (QQa)(E(index));
  }
  
  public QQH() {
  }
  public override void Lu() {
    base.Lu();
  }
}

/// <summary>
/// Verifies the signatures of one input per call to f, keeping per-call results and delegating
/// chain settings and chain results to chainValidation.
/// </summary>
public class QQs : QyD {
  /// <summary>
  /// Set only when the owner passed to the constructor is a QQp; while it is null, every On*
  /// handler returns without firing anything.
  /// </summary>
  protected QQp eventSink;
  protected Lr chainValidation;
  protected int actualChecksum;
  protected QnT certificates;
  protected Qnv crls;
  protected QnH ocsps;
  protected byte[] inputBytes;
  protected string inputFile;
  protected System.IO.Stream inputStream;
  /// <summary>
  /// Points at the last record appended to signatures during f; it is null before the first
  /// signature is processed.
  /// </summary>
  protected QQa currentSignature;
  /// <summary>
  /// Starts at 1 for each signature and is replaced only when that signature is actually validated,
  /// so after f it describes the last signature.
  /// </summary>
  protected int signatureValidationResult;
  protected QQH signatures;
  protected bool signed;
  /// <summary>
  /// Set to true at the start of f. It is cleared when any signature is skipped by the event
  /// handler or validates with a result other than 0.
  /// </summary>
  protected bool allSignaturesValid;
  protected Qnc signingCertificate;
  protected int specifiedChecksum;
  protected Qnc timestampCertificate;
  protected iQ timestamp;
  protected QnT usedCertificates;
  /// <summary>
  /// When set, it overrides the time used to check the signer's chain; see the choice in f.
  /// </summary>
  protected System.DateTime validationMoment;
  /// <summary>
  /// Passed to the manager as its BufferSize; the default 1048576 is 1024 × 1024 bytes.
  /// </summary>
  protected int bufferSize;
  /// <summary>
  /// Passed to the manager as DelayValidation; when it is true, f calls sig.Validate itself for
  /// each signature whose validation is requested.
  /// </summary>
  protected bool delayVerification;
  protected string tempPath;
  /// <summary>
  /// Non-null only inside the signature loop of f, from InitValidator until DoneValidator.
  /// </summary>
  protected SBCertValidator.TElX509CertificateValidator certValidator;
  protected string customValue;
  /// <summary>
  /// Creates the certificate validator and registers it with chainValidation, both directly and
  /// through its d() object. If any step throws, DoneValidator undoes the partial setup before the
  /// exception is rethrown.
  /// </summary>
  protected void InitValidator() {
    try {
      chainValidation.O();
      certValidator = new SBCertValidator.TElX509CertificateValidator();
      chainValidation.b(certValidator);
      chainValidation.d().H(certValidator);
    }
    catch (Exception) {
      DoneValidator();
      throw;
    }
  }
  /// <summary>
  /// Reverses InitValidator: it unregisters the validator from chainValidation.d(), passes it to
  /// zE.J, and then calls chainValidation.IT.
  /// </summary>
  protected void DoneValidator() {
    chainValidation.d().U(certValidator);
    object obj = certValidator;
    
    zE.J(ref obj);
    certValidator = (SBCertValidator.TElX509CertificateValidator)obj;
    chainValidation.IT();
  }
  /// <summary>
  /// Reports a finished chain check to the sink, turning the subject name into a DN string.
  /// </summary>
  protected void OnChainValidated(SBRDN.TElRelativeDistinguishedName subject, int validationResult, int validationDetails) {
    if (eventSink == null) 
      return ;
    
    eventSink.FireChainValidated(subject.SaveToDNString(), validationResult, validationDetails);
  }
  protected void OnSignatureValidated(SBPKCS7Utils.TElPKCS7Issuer issuer, int validationResult) {
    if (eventSink == null) 
      return ;
    
    eventSink.FireSignatureValidated(issuer.Issuer.SaveToDNString(), issuer.SerialNumber, issuer.SubjectKeyIdentifier, validationResult);
  }
  protected void OnTimestampValidated(SBPKCS7Utils.TElPKCS7Issuer issuer, System.DateTime time, int validationResult) {
    if (eventSink != null) 
      eventSink.FireTimestampValidated(issuer.Issuer.SaveToDNString(), issuer.SerialNumber, issuer.SubjectKeyIdentifier, zE.M(time), validationResult, 0, 0);
  }
  protected void OnTLSCertValidate(string serverHost, string serverIP, bool[] accept) {
    if (eventSink != null) 
      eventSink.FireTLSCertValidate(serverHost, serverIP, accept);
  }
  protected void OnChainElementNeeded(int kind, string certificateSubject, string caKeyId) {
    if (eventSink != null) 
      eventSink.FireChainElementNeeded(kind, certificateSubject, caKeyId);
  }
  protected void OnChainElementDownload(int kind, string certificateSubject, string caKeyId, string url, int[] action) {
    if (eventSink != null) 
      eventSink.FireChainElementDownload(kind, certificateSubject, caKeyId, url, action);
  }
  protected void OnChainValidationProgress(string eventKind, string certificateSubject, string caSubject, int[] action) {
    if (eventSink != null) 
      eventSink.FireChainValidationProgress(eventKind, certificateSubject, caSubject, action);
  }
  protected void OnError(int errorCode, string description) {
    if (eventSink != null) 
      eventSink.FireError(errorCode, description);
  }
  protected void OnTLSHandshake(string serverHost, bool[] abort) {
    if (eventSink != null) 
      eventSink.FireTLSHandshake(serverHost, abort);
  }
  protected void OnTLSEstablished(string host, string version, string ciphersuite, byte[] connectionId, bool[] abort) {
    if (eventSink != null) 
      eventSink.FireTLSEstablished(host, version, ciphersuite, connectionId, abort);
  }
  protected void OnTLSShutdown(string host) {
    if (eventSink != null) 
      eventSink.FireTLSShutdown(host);
  }
  /// <summary>
  /// After the event fires, every certificate in chainValidation.f() is added to
  /// chainValidation.d().U(). The loop runs index from 0 to count−1: for a count of 3, last is 2,
  /// becomes 3 after the increment, and the indexes 0, 1 and 2 are processed. For a count of 0 the
  /// if check skips the loop.
  /// </summary>
  protected void OnTLSCertNeeded(string host, string caNames) {
    if (eventSink != null) 
      eventSink.FireTLSCertNeeded(host, caNames);
    
    int 
      last = chainValidation.f().get_Count() - 1;
    int 
      index = 0;
    
    if (index <= last) {
      last++;
      do {
        chainValidation.d().U().Add((chainValidation.f().d(index).A as SBX509.TElX509Certificate), true);
        index++;
      } while (index != last);
    } 
  }
  /// <summary>
  /// The ref flags are wrapped by zE.GP into arrays so the handler can change them, then read back
  /// through zE.GQ. With no sink, the caller's values are left as they were (true in f).
  /// </summary>
  protected void OnSignatureFound(SBPKCS7Utils.TElPKCS7Issuer issuer, bool certFound, ref bool validateSignature, ref bool validateChain) {
    if (eventSink == null) 
      return ;
    
    bool[] signatureFlag = zE.GP(validateSignature);
    bool[] chainFlag = zE.GP(validateChain);
    
    eventSink.FireSignatureFound(issuer.Issuer.SaveToDNString(), issuer.SerialNumber, issuer.SubjectKeyIdentifier, certFound, signatureFlag, chainFlag);
    validateSignature = zE.GQ(signatureFlag);
    validateChain = zE.GQ(chainFlag);
  }
  /// <summary>
  /// Works the same way as OnSignatureFound, but for the timestamp flags and the timestamp event.
  /// </summary>
  protected void OnTimestampFound(SBPKCS7Utils.TElPKCS7Issuer issuer, bool certFound, ref bool validateTimestamp, ref bool validateChain) {
    if (eventSink == null) 
      return ;
    
    bool[] timestampFlag = zE.GP(validateTimestamp);
    bool[] chainFlag = zE.GP(validateChain);
    
    eventSink.FireTimestampFound(issuer.Issuer.SaveToDNString(), issuer.SerialNumber, issuer.SubjectKeyIdentifier, certFound, timestampFlag, chainFlag);
    validateTimestamp = zE.GQ(timestampFlag);
    validateChain = zE.GQ(chainFlag);
  }
  /// <summary>
  /// Reads a setting by name. Names that chainValidation recognizes are checked first, so they take
  /// precedence over the three local settings. Any other name goes to the base class.
  /// </summary>
  protected override string km(string name) {
    if  (chainValidation.LL(name))
      return chainValidation.LI(name);
    else if  (zE.K(name, "BufferSize"))
      return Ly().LB((long)bufferSize);
    else if  (zE.K(name, "DelayVerification"))
      return Ly().LB(delayVerification);
    else if  (zE.K(name, "TempPath"))
      return Ly().LB(tempPath);
    else
      return base.km(name);
  } 
  /// <summary>
  /// Writes a setting by name, using the same lookup order as km; the value is converted through
  /// the GD instance's parsers.
  /// </summary>
  protected override void z(string name, string value) {
    if  (chainValidation.LL(name))
      chainValidation.kh(name, value);
    else if  (zE.K(name, "BufferSize"))
      bufferSize = Ly().M(value);
    else if  (zE.K(name, "DelayVerification"))
      delayVerification = Ly().S(value);
    else if  (zE.K(name, "TempPath"))
      tempPath = Ly().R(value);
    else
      base.z(name, value);
  } 
  /// <summary>
  /// Routes the TLS callbacks from both chainValidation and its d() object to the same handlers, so
  /// a TLS event from either one reaches the sink. The chain element, progress and error callbacks
  /// come only from d().
  /// </summary>
  public QQs(object owner, object context) : base(owner, context) {
    if (owner is QQp) 
      eventSink = owner as QQp;
    
    chainValidation = new Lr();
    chainValidation.E(new LQ(OnTLSCertValidate));
    chainValidation.n(new Ln(OnTLSHandshake));
    chainValidation.S(new LO(OnTLSEstablished));
    chainValidation.R(new LG(OnTLSShutdown));
    chainValidation.p(new Lw(OnTLSCertNeeded));
    chainValidation.d().W(new Qnp(OnChainElementNeeded));
    chainValidation.d().x(new Qns(OnChainElementDownload));
    chainValidation.d().p(new Qnm(OnChainValidationProgress));
    chainValidation.d().C(new QnE(OnError));
    chainValidation.d().Q(new Qnb(OnTLSHandshake));
    chainValidation.d().V(new QnL(OnTLSEstablished));
    chainValidation.d().i(new Qni(OnTLSShutdown));
    chainValidation.d().Z(new Qnx(OnTLSCertNeeded));
    actualChecksum = 0;
    certificates = new QnT();
    crls = new Qnv();
    ocsps = new QnH();
    inputFile = "";
    inputStream = null;
    currentSignature = null;
    signatures = new QQH();
    signatureValidationResult = 1;
    signed = false;
    allSignaturesValid = false;
    signingCertificate = null;
    specifiedChecksum = 0;
    timestampCertificate = null;
    timestamp = new iQ();
    usedCertificates = new QnT();
    validationMoment = zE.M();
    bufferSize = 1048576;
    tempPath = "";
    customValue = "";
    QOy.f().Q();
  }
  /// <summary>
  /// DoneValidator runs first, because it uses chainValidation and certValidator. Each owned object
  /// is then passed to zE.J and written back, with chainValidation handled last, before the base Lu
  /// runs.
  /// </summary>
  public override void Lu() {
    DoneValidator();
    object obj = timestamp;
    
    zE.J(ref obj);
    timestamp = (iQ)obj;
    obj = certificates;
    zE.J(ref obj);
    certificates = (QnT)obj;
    obj = crls;
    zE.J(ref obj);
    crls = (Qnv)obj;
    obj = ocsps;
    zE.J(ref obj);
    ocsps = (QnH)obj;
    obj = signatures;
    zE.J(ref obj);
    signatures = (QQH)obj;
    obj = signingCertificate;
    zE.J(ref obj);
    signingCertificate = (Qnc)obj;
    obj = timestampCertificate;
    zE.J(ref obj);
    timestampCertificate = (Qnc)obj;
    obj = usedCertificates;
    zE.J(ref obj);
    usedCertificates = (QnT)obj;
    obj = chainValidation;
    zE.J(ref obj);
    chainValidation = (Lr)obj;
    base.Lu();
  }
  /// <summary>Validates the signature(s).</summary>
  public void f() {
    // This raises an error when there is no file, no stream and no non-empty byte buffer. When a
    // file is given, a stream or bytes that are also set are not checked against it, and the file
    // is used.
    if ((zE.l(inputFile) && (inputStream == null)) && ((inputBytes == null) || (inputBytes.Length == 0))) 
      zE.R(1048578, "Neither input filename nor an input stream have been provided");
    
    if ((!zE.l(inputFile) && (inputStream != null))) 
      zE.R(1048578, "Either input filename or input stream should be specified, but not both");
    
    // The file's existence is checked before any results are cleared, so a bad path leaves the
    // previous results in place.
    if ((!zE.l(inputFile) && !System.IO.File.Exists(inputFile))) 
      zE.R(28311553, "The input file does not exist");
    
    // Clears all results from any earlier call so that the getters reflect only this input.
    allSignaturesValid = true;
    actualChecksum = 0;
    certificates.Clear();
    crls.Clear();
    ocsps.Clear();
    signatures.Clear();
    currentSignature = null;
    signed = false;
    specifiedChecksum = 0;
    usedCertificates.Clear();
    object obj = signingCertificate;
    
    zE.J(ref obj);
    signingCertificate = (Qnc)obj;
    obj = timestampCertificate;
    
    zE.J(ref obj);
    timestampCertificate = (Qnc)obj;
    timestamp.BA();
    System.IO.Stream
      stream = null;
    
    // With no file name, a supplied stream takes precedence; otherwise the byte buffer is wrapped
    // through Qys.U. With a file name, stream stays null and the manager opens the file by name.
    if (zE.l(inputFile)) {
      if (inputStream == null) 
        stream = Qys.U(inputBytes);
      else 
        stream = inputStream;
    }
    try {
      SBAuthenticode.TTalveLixManager 
        manager = new SBAuthenticode.TTalveLixManager();
      
      try {
        manager.BufferSize = bufferSize;
        manager.DelayValidation = delayVerification;
        
        try {
          if (!zE.l(inputFile))
            signed = manager.Open(inputFile);
          else
            signed = manager.Open(stream);
        }
        catch (Exception ex) {
          // An exception from Open is handed to Qys.Pm; if control continues, signed keeps the
          // false set above.
          Qys.Pm(ex);
        } 
        try {
          // The declared checksum is read before the signed check, so it is available even for
          // unsigned input.
          specifiedChecksum = (int)(manager.SpecifiedChecksum);
          l(0, "AuthenticodeVerifier.Manager", manager);
          
          // For unsigned input the method returns without starting the validator, and
          // allSignaturesValid keeps the true set above. The finally blocks still close the
          // manager and release the stream.
          if (!signed) 
            return ;
          
          InitValidator();
          try {
            // The same count−1 do/while pattern as in OnTLSCertNeeded, so zero signatures means no
            // iterations.
            int 
              last = manager.SignatureCount - 1;
            int 
              index = 0;
            
            if (index <= last) {
              last++;
              do {
                // Per-signature outputs are cleared at the start of each iteration. After the
                // loop, the certificates, timestamp and validity fields therefore describe the
                // last signature only.
                obj = signingCertificate;
                
                zE.J(ref obj);
                signingCertificate = (Qnc)obj;
                obj = timestampCertificate;
                
                zE.J(ref obj);
                timestampCertificate = (Qnc)obj;
                timestamp.BA();
                chainValidation.U();
                currentSignature = null;
                signatureValidationResult = 1;
                SBAuthenticode.TTalveLixSignature 
                  sig = manager[index];
                
                l(0, "AuthenticodeVerifier.Signature", sig);
                // Appends the signature's embedded certificates to certificates, which accumulates
                // across all signatures of the input.
                QOf.y((sig.Certificates as SBCustomCertStorage.TElCustomCertStorage), certificates, false);
                bool
                  validateSignature = true;
                
                bool 
                  validateChain = true;
                
                // certFound is true when the manager found the signing certificate; the handler
                // may clear either flag to skip that check.
                OnSignatureFound(sig.Signer, !(sig.SigningCertificate == null), ref validateSignature, ref validateChain);
                
                // With delayed verification the manager defers the work, so it is run here, and
                // the computed checksum is captured afterwards.
                if ((delayVerification && validateSignature)) {
                  sig.Validate();
                }
                // Read after any deferred Validate call and overwritten for each signature, so it
                // ends holding the manager's value after the last one.
                actualChecksum = (int)(manager.ActualChecksum);
                
                QQa 
                  info = new QQa();
                
                // If loading fails, the new record is passed to zE.J and the exception propagates,
                // so the record is never added to the list.
                try {
                  info.LoadFromSignature(sig);
                }
                
                catch (Exception) {
                  obj = info;
                  
                  zE.J(ref obj);
                  info = (QQa)obj;
                  throw;
                }
                signatures.i(info);
                
                // Points currentSignature at the record just appended; the chain and timestamp
                // results below are written into it.
                currentSignature = signatures.O(signatures.get_Count() - 1);
                // A signature the handler chose not to validate keeps result 1, gets no chain or
                // timestamp checks, and clears allSignaturesValid.
                if (!validateSignature) {
                  allSignaturesValid = false;
                }
                else {
                  signatureValidationResult = QsK.H(sig.Validity);
                  
                  if (sig.SigningCertificate != null) {
                    signingCertificate = new Qnc();
                    // The signing certificate is cloned into the A object of a new Qnc, so the
                    // result does not depend on the manager, which is closed later.
                    sig.SigningCertificate.Clone((SBX509.TElX509Certificate)signingCertificate.A, false);
                  }
                  
                  OnSignatureValidated(sig.Signer, signatureValidationResult);
                  if (signatureValidationResult != 0) 
                    allSignaturesValid = false;
                  
                  if ((validateChain && (sig.SigningCertificate != null))) {
                    l(0, "AuthenticodeVerifier.BeforeSignatureChainValidate.Validator", certValidator);
                    System.DateTime
                      validationTime;
                    
                    // Chooses the time for the signer's chain check. An explicit validation moment
                    // wins when zE.Q does not reject it; otherwise a valid timestamp's signing
                    // time is used; otherwise the current UTC time. For example, an unset moment
                    // and a valid timestamp from some past date check the chain as of that past
                    // date.
                    if (!zE.Q(validationMoment))
                      validationTime = validationMoment;
                    else if ((sig.Timestamp != null) && (sig.Timestamp.Validity == SBAuthenticode.TSBAuthenticodeSignatureValidity.asValidTimestamp))
                      validationTime = sig.Timestamp.SigningTime;
                    else
                      validationTime = SBDateUtils.__Global.DateTimeUtcNow();
                    
                    SBX509.TSBCertificateValidity 
                      validity = SBX509.TSBCertificateValidity.cvChainUnvalidated;
                    int 
                      reason = 0;
                    
                    // The validator's raw validity and reason are converted through QOG and stored
                    // in chainValidation. They are then copied into the current record together
                    // with the log, so each record keeps its own chain result.
                    certValidator.Validate(sig.SigningCertificate, (sig.Certificates as SBCustomCertStorage.TElCustomCertStorage), false, validationTime, ref validity, ref reason);
                    chainValidation.YY(QOG.d(validity));
                    chainValidation.Yd(QOG.C(reason));
                    chainValidation.YI(certValidator.InternalLogger.Log.Text);
                    currentSignature.chainValidationResult = chainValidation.UG();
                    currentSignature.chainValidationDetails = chainValidation.Up();
                    currentSignature.validationLog = chainValidation.UL();
                    
                    // Appends the certificates the validator used to usedCertificates, which
                    // accumulates over both chain checks and all signatures.
                    QOf.y((certValidator.UsedCertificates as SBCustomCertStorage.TElCustomCertStorage), usedCertificates, false);
                    OnChainValidated(sig.SigningCertificate.SubjectRDN, chainValidation.UG(), chainValidation.Up());
                  }
                  
                  // Timestamps are processed only for signatures that were validated. The flags
                  // are set back to true so the signer's choices do not carry over to the
                  // timestamp event.
                  if (sig.Timestamp != null) {
                    l(0, "AuthenticodeVerifier.Timestamp", sig.Timestamp);
                    validateSignature = true;
                    validateChain = true;
                    OnTimestampFound(sig.Timestamp.Signer, !(sig.Timestamp.SigningCertificate == null), ref validateSignature, ref validateChain);
                    
                    if (validateSignature) {
                      timestamp.Bq(QOG.Yq(sig.Timestamp.SignatureDigestAlgorithm));
                      timestamp.BR(sig.Timestamp.SigningTime);
                      timestamp.Q = QsK.l(sig.Timestamp.TimestampType);
                      
                      timestamp.n = QsK.H(sig.Timestamp.Validity);
                      timestamp.n = QsK.H(sig.Timestamp.Validity);
                      // validatedSigningTime is set only for a valid timestamp; otherwise the
                      // record keeps the value from Reset.
                      if (sig.Timestamp.Validity == SBAuthenticode.TSBAuthenticodeSignatureValidity.asValidTimestamp) 
                        currentSignature.validatedSigningTime = sig.Timestamp.SigningTime;
                      
                      if (sig.Timestamp.SigningCertificate != null) {
                        timestampCertificate = new Qnc();
                        sig.Timestamp.SigningCertificate.Clone((SBX509.TElX509Certificate)timestampCertificate.A, false);
                      }
                      
                      OnTimestampValidated(sig.Timestamp.Signer, sig.Timestamp.SigningTime, timestamp.n);
                      if ((validateChain && (sig.Timestamp.SigningCertificate != null))) {
                        l(0, "AuthenticodeVerifier.BeforeTimestampChainValidate.Validator", certValidator);
                        SBX509.TSBCertificateValidity 
                          validity = SBX509.TSBCertificateValidity.cvChainUnvalidated;
                        int 
                          reason = 0;
                        
                        // The timestamp's chain is checked as of its own signing time. Its result
                        // is reported only through OnChainValidated and is not stored in
                        // chainValidation or in the record.
                        certValidator.Validate(sig.Timestamp.SigningCertificate, (sig.Certificates as SBCustomCertStorage.TElCustomCertStorage), false, sig.Timestamp.SigningTime, ref validity, ref reason);
                        QOf.y((certValidator.UsedCertificates as SBCustomCertStorage.TElCustomCertStorage), usedCertificates, false);
                        OnChainValidated(sig.Timestamp.SigningCertificate.SubjectRDN, QOG.d(validity), QOG.C(reason));
                      }
                    }
                  }
                }
                index++;
              } while (index != last);
            }
          }
          
          finally {
            // Runs whether the loop finishes or throws, so the validator never outlives this call.
            DoneValidator();
          }
        }
        
        finally {
          manager.Close();
        }
      }
      
      finally {
        // Cleanup happens in this order: the validator is released, then the manager is closed,
        // then the manager is passed to zE.J.
        obj = manager;
        
        zE.J(ref obj);
        manager = (SBAuthenticode.TTalveLixManager)obj;
      }
    }
    
    finally {
      // Only a stream built here from inputBytes is passed to zE.J; a stream supplied by the
      // caller is left alone.
      if ((stream != null) && !(stream == inputStream)) {
        obj = stream;
        
        zE.J(ref obj);
        stream = (System.IO.Stream)obj;
        stream = null;
      }
    }
  }
  public int M() {
    return actualChecksum;
  }
  /// <summary>
  /// Getters that read chainValidation return whatever it holds after f, which is the state from
  /// the last signer chain check.
  /// </summary>
  public QnT i() {
    return chainValidation.x();
  }
  public QnT J() {
    return certificates;
  }
  public int Y() {
    return chainValidation.Up();
  }
  public int n() {
    return chainValidation.UG();
  }
  public string S() {
    return chainValidation.UL();
  }
  public byte[] d() {
    return inputBytes;
  }
  public string Z() {
    return inputFile;
  }
  public System.IO.Stream GX() {
    return inputStream;
  } 
  public QnT GG() {
    return chainValidation.a();
  }
  public Qnv Gl() {
    return chainValidation.Y();
  }
  public QnH Go() {
    return chainValidation.V();
  }
  public QQa Gw() {
    return currentSignature;
  }
  public QQH GP() {
    return signatures;
  } 
  public int GQ() {
    return signatureValidationResult;
  }
  public bool Gc() {
    return signed;
  }
  public bool GA() {
    return allSignaturesValid;
  }
  public Qnc Gk() {
    return signingCertificate;
  }
  public int Gf() {
    return specifiedChecksum;
  }
  public QnT GM() {
    return chainValidation.n();
  }
  public Qnc GB() {
    return timestampCertificate;
  }
  /// <summary>
  /// True once a timestamp certificate has been captured; the value is cleared for each signature,
  /// so it reflects the last signature.
  /// </summary>
  public bool Ge() {
    return timestampCertificate != null;
  }
  public iQ Gi() {
    return timestamp;
  }
  public string Gv() {
    return zE.M(validationMoment);
  }
  public Dv Gu() {
    return chainValidation.UO();
  }
  public Db GJ() {
    return chainValidation.Uk();
  }
  public zQ GY() {
    return chainValidation.UQ();
  }
  public QnT Gn() {
    return chainValidation.f();
  }
  public QnT GS() {
    return chainValidation.M();
  }
  public int Gh() {
    return ((QnD)chainValidation).f();
  }
  public bool Gr() {
    return chainValidation.Uj();
  }
  public bool Gd() {
    return chainValidation.UU();
  }
  /// <summary>
  /// Both signing-time getters return an empty string when no signature record exists yet, for
  /// example before f or for unsigned input.
  /// </summary>
  public string GT() {
    if (currentSignature != null) 
      return zE.M(currentSignature.claimedSigningTime);
    else 
      return "";
  }
  public string GZ() {
    if (currentSignature != null) 
      return zE.M(currentSignature.validatedSigningTime);
    else 
      return "";
  }
  public Qnv lX() {
    return crls;
  }
  public QnH lG() {
    return ocsps;
  }
  public string ll() {
    return customValue;
  } 
  public void n(QnT value) {
    chainValidation.l(value);
  }
  public void O(byte[] value) {
    inputBytes = zE.GT(value);
  }
  public void f(string value) {
    inputFile = value;
  }
  public void U(System.IO.Stream value) {
    inputStream = value;
  }
  public void K(QnT value) {
    chainValidation.p(value);
  }
  public void J(Qnv value) {
    chainValidation.n(value);
  }
  public void a(QnH value) {
    chainValidation.E(value);
  }
  public void H(QnT value) {
    chainValidation.J(value);
  }
  /// <summary>
  /// Parses the text through zE.i; f then uses the stored value as the chain validation time.
  /// </summary>
  public void p(string value) {
    validationMoment = zE.i(value);
  }
  public void E(int value) {
    chainValidation.R(value);
  }
  public void b(bool value) {
    chainValidation.H(value);
  }
  public void i(bool value) {
    chainValidation.YO(value);
  }
  public void x(QnT value) {
    chainValidation.b(value);
  }
  public void Qy(string value) {
    customValue = value;
  }
  /// <summary>
  /// Exposes GQ under the tag "SignatureValidity"; k below exposes the chain result from n the same
  /// way.
  /// </summary>
  [zJ("SignatureValidity")]
  public int F {
    get {
      return GQ();
    }
  }
  [zJ("ChainValidity")]
  public int k {
    get {
      return n();
    }
  }
  /// <summary>
  /// Factory for QQs. Instance is created once by the static constructor, returned by Ly, and used
  /// by km and z to format and parse setting values.
  /// </summary>
  public class GD : QyD.Gi {
    internal static readonly QQs.GD Instance;
    
    public GD() {
    }
    public override Type Lr() {
      return typeof(QQs);
    }
    static GD() {
      Instance = new QQs.GD();
    }
    /// <summary>
    /// Creates a verifier for the given owner and context; the constructor wires the event sink
    /// only when the owner is a QQp.
    /// </summary>
    public override object kF(object owner, object context) {
      return new QQs(owner, context);
    }
    public override void Lz() {
      base.Lz();
    }
    public override void IF() {
      base.IF();
    }
  } 
  public override zp.GL Ly() {
    return QQs.GD.Instance;
  } 
}

/// <summary>
/// These classes have no members; each one only carries a zT attribute with the name shown.
/// </summary>
[zT("ChainElementKind")]
public class QQm {
}
[zT("ValidationEventAction")]
public class QQE {
}
[zT("ChainValidity")]
public class QQb {
}
[zT("CertificateValidityReason")]
public class QQL {
}
[zT("SignatureValidity")]
public class QQi {
}
[zT("CertStatus")]
public class QQx {
}
[zT("RevocationReason")]
public class QQD {
}
[zT("CertKeyUsage")]
public class QQz {
}
[zT("CertFileFormat")]
public class Qny {
}
[zT("NetscapeCertType")]
public class QnQ {
}
[zT("CertExtState")]
public class Qnn {
}
[zT("CrossCertificationValidationStrategy")]
public class QnO {
}
[zT("WeakAlgorithmHandlingMode")]
public class QnG {
}
[zT("AsyncSignMethod")]
public class Qnw {
}
[zT("QualifiedStatus")]
public class Qnr {
}
[zT("ExternalCryptoMode")]
public class Qnf {
}
[zT("PKCS11SessionType")]
public class QnU {
}
[zT("QualifiedStatementsType")]
public class QnK {
}
#pragma warning restore 1591

}
