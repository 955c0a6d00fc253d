/*
 * Runs one CMS operation per call: encrypt, sign, sign-and-encrypt, decrypt, verify,
 * decrypt-and-verify, compressed-message processing, or reading signer certificates. Callers first
 * set inputs, outputs, certificates and named settings through the accessors and f. Each public
 * trigger calls Run. Run opens input and output with jr, hands inputStream and outputStream to a
 * builder (wEY) or reader (wEV, wEi), and closes them again with jZ. The same instance is passed
 * to those helpers as wYm/wYd, so their log and event calls come back through wi, K and the Fire
 * methods to the optional owner.
 */
using System;
using nsoftware.IPWorksEncrypt;

namespace ipc200E{


internal sealed class wYK:Lg, wYm, wYd{
  /// <summary>
  /// The owner is kept only when ownerObject is a wEu; otherwise owner stays null and the Fire
  /// methods and wi drop their events. jg then applies the reset defaults, which override several
  /// field initializers, such as outputFormat going from 1 to 0.
  /// </summary>
  public wYK(Object ownerObject, Object context) : base(context)	{
    if (ownerObject is wEu){
      owner=(wEu)ownerObject;
    }
    jg();
  }

  private String inputFile="";
  private byte[] inputData=null;
  private String outputFile="";
  private byte[] outputData=null;
  /// <summary>
  /// These are the streams actually used during an operation, set by jr; they may be the caller's
  /// own streams or ones jr opened itself.
  /// </summary>
  private CB inputStream=null;
  private CB outputStream=null;
  private bool closeInputStream=false;
  private bool closeOutputStream=false;
  private bool encodeOutput=true;
  /// <summary>
  /// When these are true, jr created the stream, so jZ and the error path in Run close it
  /// regardless of the CloseInput/CloseOutput settings.
  /// </summary>
  private bool ownsInputStream=false;
  private bool ownsOutputStream=false;
  private bool detached=false;
  private bool generateTimestamp=true;
  private bool useOaep=false;
  private bool usePss=false;
  private bool requireOaep=false;
  private bool requirePss=false;
  private bool extraOption=false;
  private bool compressBeforeSign=false;
  private bool wrapDigestInfo=true;
  private bool includeHeaders=true;
  private bool overwrite=true;
  private bool useRandomFilling=true;
  private bool contentAlreadyEncoded=false;
  private bool includeInternalHeaders=true;
  private bool useAlgorithmOids=false;
  private CE certificates=new CE();
  private CE recipientCerts=new CE();
  private CE signerCertList=new CE();
  private po extraCertificate=null;
  private String oaepRsaHashAlgorithm="sha256";
  private String oaepMgf1HashAlgorithm="";
  private String oaepParams="";
  private String contentTypeOid="1.2.840.113549.1.7.1";
  private String signatureTimestamp="";
  private String encryptionAlgorithm="";
  private String signingAlgorithm="";
  private String csp="";
  private String recipientCert="";
  private String recipientCertFile="";
  private String inputMessageHeaders="";
  private String internalHeaders="";
  private String outputMessageHeaders="";
  private String inputContentType="";
  private String inputContentTransferEncoding="";
  private String logFileName="";
  private String logDirectory="";
  private String logFilePath="";
  /// <summary>
  /// 0 is SMIME, 1 is PEM and 2 is DER, as mapped by b and jy.
  /// </summary>
  private int outputFormat=1;
  private int certIncludeMode=1;
  /// <summary>
  /// Holds the Run code of the running operation (0 while idle); BuildInternalHeaders uses it to
  /// pick which default headers to build.
  /// </summary>
  private int currentOperation=0;
  private int signerInfoType=0;
  private int recipientInfoType=0;
  private int logLevel=1;
  private byte[] detachedContent=Lg.x;
  private CB userInputStream=null;
  private CB userOutputStream=null;
  private wEu owner=null;
  /// <summary>
  /// Set by jr only for detached input: it then holds the opened input while inputStream reads
  /// detachedContent, and it is handed to the verifier in Verify.
  /// </summary>
  private CB signatureStream=null;
  /// <summary>
  /// Non-null only while Verify runs, so S can pass newly added certificates to the active
  /// verifier.
  /// </summary>
  private wEV verifier=null;

  /// <summary>
  /// Each branch gets the value when setting.v() is true; otherwise it assigns the value and
  /// returns "". Names not matched here go to the base class.
  /// </summary>
  protected internal override String f(Lm setting) {
    if (setting.t("GenerateSignatureTimestamp")){
      // This check comes before the get/set test, so both reading and writing this setting throw
      // 204 when the Crypto API path is active.
      if (UsesCryptoApi()){
        throw new LR(204, "Generating timestamps is not configurable when using the Crypto API.");
      }
      if (setting.v())	return generateTimestamp.ToString();
      generateTimestamp=setting.h();
      return "";
    }
    else if (setting.t("CloseInputStreamAfterProcess")){
      if (setting.v())	return closeInputStream.ToString();
      closeInputStream=setting.h();
      return "";
    }
    else if (setting.t("CloseOutputStreamAfterProcess")){
      if (setting.v())	return closeOutputStream.ToString();
      closeOutputStream=setting.h();
      return "";
    }
    else if (setting.t("CompressBeforeSign")){
      if (setting.v())	return compressBeforeSign.ToString();
      compressBeforeSign=setting.h();
      return "";
    }
    else if (setting.t("ContentTypeOID")){
      if (setting.v())	return contentTypeOid;
      contentTypeOid=setting.n();
      return "";
    }
    else if (setting.t("IncludeHeaders")){
      if (setting.v())	return includeHeaders.ToString();
      includeHeaders=setting.h();
      return "";
    }
    else if (setting.t("IncludeInternalHeaders")){
      if (setting.v())	return includeInternalHeaders.ToString();
      includeInternalHeaders=setting.h();
      return "";
    }
    else if (setting.t("InputContentType")){
      if (setting.v())	return inputContentType ?? "";
      inputContentType=setting.n();
      return "";
    }
    else if (setting.t("InputContentTransferEncoding")){
      if (setting.v())	return inputContentTransferEncoding ?? "";
      inputContentTransferEncoding=setting.n();
      return "";
    }
    else if (setting.t("InputMessageHeaders")){
      if (setting.v())	return inputMessageHeaders;
      inputMessageHeaders=setting.n();
      return "";
    }
    else if (setting.t("LogDirectory")){
      if (setting.v())	return logDirectory;
      logDirectory=setting.n();
      return "";
    }
    else if (setting.t("LogFileName")){
      if (setting.v())	return logFileName;
      logFileName=setting.n();
      return "";
    }
    else if (setting.t("LogLevel")){
      if (setting.v())	return logLevel.ToString();
      logLevel=setting.e();
      return "";
    }
    else if (setting.t("OutputMessageHeaders")){
      if (setting.v())	return outputMessageHeaders;
      outputMessageHeaders=setting.n();
      return "";
    }
    else if (setting.t("OAEPRSAHashAlgorithm")){
      // The OAEP settings go through the same accessors the public API uses, so the setting and
      // the property always show the same value.
      if (setting.v())	return this.jC() ?? "";
      t(setting.n());
      return "";
    }
    else if (setting.t("OAEPMGF1HashAlgorithm")){
      if (setting.v())	return jX() ?? "";
      J(setting.n());
      return "";
    }
    else if (setting.t("OAEPParams")){
      if (setting.v())	return jI() ?? "";
      e(setting.n());
      return "";
    }
    else if (setting.t("RecipientCert")){
      if (setting.v())	return recipientCert;
      recipientCert=setting.n();
      return "";
    }
    else if (setting.t("RecipientCertFile")){
      if (setting.v())	return recipientCertFile;
      recipientCertFile=setting.n();
      return "";
    }
    else if (setting.t("RecipientInfoType")){
      if (setting.v())	return recipientInfoType.ToString();
      recipientInfoType=setting.e();
      return "";
    }
    else if (setting.t("RequireOAEP")){
      if (setting.v())	return requireOaep.ToString();
      requireOaep=setting.h();
      return "";
    }
    else if (setting.t("RequirePSS")){
      if (setting.v())	return requirePss.ToString();
      requirePss=setting.h();
      return "";
    }
    else if (setting.t("SignatureTimeStamp")){
      if (setting.v())	return signatureTimestamp;
      signatureTimestamp=setting.n();
      return "";
    }
    else if (setting.t("SignerInfoType")){
      if (setting.v())	return signerInfoType.ToString();
      signerInfoType=setting.e();
      return "";
    }
    else if (setting.t("UseAlgorithmOIDs")){
      if (setting.v())	return useAlgorithmOids.ToString();
      useAlgorithmOids=setting.h();
      return "";
    }
    else if (setting.t("UseRandomFilling")){
      if (setting.v())	return useRandomFilling.ToString();
      useRandomFilling=setting.h();
      return "";
    }
    else if (setting.t("WrapDigestInfo")){
      if (setting.v())	return wrapDigestInfo.ToString();
      wrapDigestInfo=setting.h();
      return "";
    }
    else if (setting.t("UseCryptoAPI")){
      // UseCryptoAPI is the inverse of UseInternalSecurityAPI below; both read and write the same
      // base flag. Setting UseCryptoAPI=true stores false.
      if (setting.v())	return (!base.r()).ToString();
      base.X(!setting.h());
      return "";
    }
    else if (setting.t("CSP")){
      // Unlike the timestamp setting, CSP is only available when the Crypto API is selected; both
      // get and set throw 204 otherwise.
      if (!UsesCryptoApi()){
        throw new LR(204, "Getting the CSP is not available when not using the Crypto API.");
      }
      if (setting.v())	return Z();
      r(setting.X());
      return "";
    }
    else if (setting.t("UseInternalSecurityAPI")){
      if (setting.v())	return base.r().ToString();
      base.X(setting.h());
      return "";
    }
    else if (setting.t("UseFIPSCompliantAPI")){
      // Only reading is handled here; an assignment is passed on to the base class.
      if (setting.v())	return "" + Lg.yt;
      return base.f(setting);
    }
    else return base.f(setting);
  }

  /// <summary>
  /// Caller-supplied streams take precedence over InputFile/InputData and OutputFile in jr; they
  /// are closed only when the matching Close...AfterProcess setting is true.
  /// </summary>
  public void P(CB stream) {
    userInputStream=stream;
  }

  public void W(CB stream) {
    userOutputStream=stream;
  }

  public void O(int storeType, String store, String password, String subject) {
    po cert=new po(storeType, store, password, subject);
    certificates.Add(cert);
  }

  /// <summary>
  /// While Verify is running, the updated collection is also passed to the live verifier, so a
  /// certificate added mid-verification can still be used.
  /// </summary>
  public void S(byte[] encoded) {
    po cert=new po(encoded);
    recipientCerts.Add(cert);
    if (verifier != null){
      verifier.y(recipientCerts);
    }
  }

  /// <summary>
  /// Each trigger maps to one Run code: n=1 encrypt, X=2 sign, I=3 sign and encrypt, W=4 decrypt,
  /// y=5 verify, F=6 decrypt and verify, b=7 compressed, S=8 read signer certificates, t=0 reset.
  /// </summary>
  public void n() {
    Run(1);
  }

  public void X() {
    Run(2);
  }

  public void I() {
    Run(3);
  }

  public void W() {
    Run(4);
  }

  public void F() {
    Run(6);
  }

  public void y() {
    Run(5);
  }

  public void t() {
    Run(0);
  }

  public void b() {
    Run(7);
  }

  public void S() {
    Run(8);
  }

  public void a(bool value) {
    detached=value;
  }

  public bool k() {
    return detached;
  }

  public void D(byte[] value) {
    detachedContent=value;
  }

  public byte[] U() {
    return detachedContent;
  }

  public void n(String value) {
    encryptionAlgorithm=value;
  }

  public String P() {
    return encryptionAlgorithm;
  }

  public CE M() {
    return certificates;
  }

  public CE h() {
    return recipientCerts;
  }

  public CE e() {
    return this.signerCertList;
  }

  public void c(String value) {
    // The value is uppercased and normalised through Ld.X and wEd.S before it is stored, so r()
    // may return a different spelling than the one set; a null value throws on ToUpper.
    this.signingAlgorithm=wEd.S(Ld.X(value.ToUpper()));
  }

  public String r() {
    return this.signingAlgorithm;
  }

  protected internal String Z() {
    return csp;
  }

  protected internal void r(String value) {
    csp=value;
  }

  public bool jn() {
    return usePss;
  }

  public void F(bool value) {
    usePss=value;
  }

  public bool jj() {
    return useOaep;
  }

  public void I(bool value) {
    useOaep=value;
  }

  public void t(String value) {
    oaepRsaHashAlgorithm=value;
  }

  public String jC() {
    return oaepRsaHashAlgorithm;
  }

  public void J(String value) {
    this.oaepMgf1HashAlgorithm=value;
  }

  public String jX() {
    return this.oaepMgf1HashAlgorithm;
  }

  public void e(String value) {
    oaepParams=value;
  }

  public String jI() {
    return oaepParams;
  }

  public void X(bool value) {
    this.extraOption=value;
  }

  public bool jW() {
    return this.extraOption;
  }

  public void O(int value) {
    certIncludeMode=value;
  }

  public int jF() {
    return certIncludeMode;
  }

  /// <summary>
  /// Accepts only the three format names after trimming; any other text throws 220 and leaves
  /// outputFormat unchanged.
  /// </summary>
  public void b(String value) {
    value=value.Trim();
    if (Ld.a(value, "SMIME")){
      outputFormat=0;
    }
    else if (Ld.a(value, "PEM")){
      outputFormat=1;
    }
    else if (Ld.a(value, "DER")){
      outputFormat=2;
    }
    else {
      throw new LR(220, "invalid format,  it should be in the format of 'SMIME', 'PEM' or 'DER' ");
    }
  }

  public String jy() {
    if (outputFormat == 0){
      return "SMIME";
    }
    else if (outputFormat == 1){
      return "PEM";
    }
    else if (outputFormat == 2){
      return "DER";
    }
    else return "";
  }

  public override void FireError(int code, String description) {
    if (owner != null){
      owner.FireError(code, description);
    }
  }

  public void FireRecipientInfo(String issuer, String serialNumber, String subjectKeyIdentifier, String encryptionAlgorithm) {
    if (owner != null){
      owner.FireRecipientInfo(issuer, serialNumber, subjectKeyIdentifier, encryptionAlgorithm);
    }
  }

  public void FireSignerCertInfo(String issuer, String serialNumber, String subjectKeyIdentifier, byte[] certEncoded) {
    if (owner != null){
      owner.FireSignerCertInfo(issuer, serialNumber, subjectKeyIdentifier, certEncoded);
    }
  }

  public int HH() {
    return logLevel;
  }

  /// <summary>
  /// A message is emitted when its level is at or below logLevel. It goes to the owner's Log event,
  /// and also to the .log file when LogDirectory is set. The line is written as "[pK.e()] [level]
  /// [type] message" followed by CRLF.
  /// </summary>
  public void wi(int level, String message, String logType) {
    if (logLevel >= level && owner != null){
      owner.FireLog(level, message, logType);
    }
    if (logLevel >= level && !Ld.dE(logDirectory)){
      byte[] line=Ld.du(Lp.Q("[%s] [%d] [%s] %s\r\n", new object[] {pK.e(), level, logType, message}));
      WriteLogData(".log", line, 0, line.Length);
    }
  }

  /// <summary>
  /// Lets the helpers write extra log data to a file named logFilePath plus the given extension; it
  /// does nothing when LogDirectory is empty.
  /// </summary>
  public void K(String extension, byte[] data, int offset, int length) {
    WriteLogData(extension, data, offset, length);
  }

  public void d(String extension, byte[] data, int offset, int length) {
    this.K(extension, data, offset, length);
  }

  public bool HV() {
    return true;
  }

  /// <summary>
  /// Every call opens the file in append mode, writes, and closes it again. A write failure is
  /// reported through FireError with code 304 instead of being thrown, so logging never aborts the
  /// operation.
  /// </summary>
  private void WriteLogData(String extension, byte[] data, int offset, int length) { unchecked {
    if (Ld.dE(logDirectory)) return;
    CR writer=null;
    try{
      writer=new CR(logFilePath + extension, true);
      writer.V(data, offset, length);
      writer.wd();
    }catch (Exception ex){
      String message="Unable to write log file " + logFilePath + ": " + LR.b(ex);
      FireError(304, message);
    }finally{
      if (writer != null){
        try{
          writer.wm();
        }catch (Exception){
        }
      }
    }
  }}

  /// <summary>
  /// Runs at the start of every operation from jr. It makes sure the directory exists and ends in a
  /// separator, then chooses a base path without extension in logFilePath. When no LogFileName is
  /// set, the name is the current time in the pattern below.
  /// </summary>
  private void PrepareLogFile() { unchecked {
    if (Ld.dE(logDirectory)) return;
    String directory="";
    try{
      directory=new Cs(logDirectory).a();
      if (!directory.EndsWith("" + Cs.cm()))	directory=directory + Cs.cm();
      Cs dir=new Cs(directory);
      dir.ct();
    }catch (Exception ex){
      String message="Cannot create log directory \"" + directory + "\": " + LR.b(ex);
      throw new LR(306, message);
    }
    String path=logFileName;
    String pattern="yyyy-MM-dd-HH-mm-ss-fff";
    if (Ld.dE(path))	path=pK.r(pattern);
    path=directory + path;
    lock (yz){
      Cs file=new Cs(path + ".log");
      try{
        // If the first candidate fails the c()/P() checks, numbered names are tried from 2 to
        // 2000. For example, with base "run", the order is run.log, run-2.log, run-3.log. The
        // suffix is kept in logFilePath so that later writes add only the extension. The search
        // runs under a lock on yz.
        if (file.c() || !file.P()){
          int suffix=2;
          bool found=false;
          while (suffix <= 2000){
            file=new Cs(path + "-" + suffix + ".log");
            if (!file.c() && file.P()){
              found=true;
              break;
            }
            suffix++;
          }
          if (!found){
            String message="Cannot create log file in directory \"" + directory + "\": access denied or too many duplicate logs detected.";
            throw new LR(306, message);
          }
          path=path + "-" + suffix;
        }
      }catch (System.IO.IOException ex){
        String message="Cannot create log file in directory \"" + directory + "\": " + LR.b(ex);
        throw new LR(306, message);
      }
    }
    logFilePath=path;
  }}

  public void Z(String value) {
    inputFile=value;
  }

  public String jd() {
    return inputFile;
  }

  public void PL(byte[] value) {
    inputData=value;
  }

  public byte[] jt() {
    return inputData;
  }

  public void PP(String value) {
    outputFile=value;
  }

  public String jA() {
    return outputFile;
  }

  public byte[] jb() {
    return outputData;
  }

  /// <summary>
  /// Reset to defaults: clears data, certificates and detached settings, sets algorithms to 3DES
  /// and SHA256 through their setters, and sets outputFormat to 0 (SMIME). Log, OAEP and PSS
  /// settings are not touched.
  /// </summary>
  public void jg() {
    this.currentOperation=0;
    detached=false;
    detachedContent=Lg.x;
    inputData=Lg.x;
    outputData=Lg.x;
    recipientCerts.Clear();
    certificates.Clear();
    // This sets the same base flag that the UseInternalSecurityAPI setting writes.
    base.X(true);
    n("3DES");
    c("SHA256");
    inputFile="";
    outputFile="";
    internalHeaders="";
    closeOutputStream=false;
    closeInputStream=false;
    useRandomFilling=true;
    overwrite=true;
    outputFormat=0;
    signatureStream=null;
  }

  private void Run(int operation) {
    this.currentOperation=operation;
    // Code 0 only resets, so it neither opens nor closes streams; all other codes go through jr
    // before and jZ after.
    if (operation != 0){
      jr();
    }
    try{
      switch (operation) {
      case 0:
        this.jg();
        return;
      case 1:
        Encrypt();
        break;
      case 2:
        this.Sign();
        break;
      case 3:
        SignAndEncrypt();
        break;
      case 4:
        Decrypt();
        break;
      case 5:
        this.Verify();
        break;
      case 6:
        this.DecryptAndVerify();
        break;
      case 7:
        ProcessCompressed();
        break;
      case 8:
        ReadSignerCertificates();
        break;
      }
    }catch (LR ex){
      // Streams are cleaned up and the error rethrown only on the internal path. When the Crypto
      // API is selected, the LR is not rethrown, and control falls through to jZ.
      if (!UsesCryptoApi()){
        try{
          // Only streams that jr opened are closed here; streams the caller supplied are left open
          // for the caller to handle.
          if (ownsInputStream){
            if (signatureStream != null){
              signatureStream.wm();
              signatureStream=null;
            }
            inputStream.wm();
            inputStream=null;
          }
          if (ownsOutputStream){
            outputStream.wm();
            outputStream=null;
          }
        }catch (Exception){
        }
        throw ex;
      }
    }
    jZ();
    this.currentOperation=0;
  }

  /// <summary>
  /// PEM turns on output encoding and DER turns it off; SMIME (0) keeps whatever value encodeOutput
  /// already had.
  /// </summary>
  private void ApplyOutputFormat() {
    if (outputFormat == 1){
      encodeOutput=true;
    }
    else if (outputFormat == 2){
      encodeOutput=false;
    }
  }

  /// <summary>
  /// For SMIME with IncludeHeaders, the builder's headers are written first and
  /// OutputMessageHeaders is cleared. Without IncludeHeaders they stay in OutputMessageHeaders for
  /// the caller. For PEM the body is framed by BEGIN/END CMS lines; DER is copied as is. The body
  /// is copied in 64 KiB chunks until ws returns 0 or less.
  /// </summary>
  private void CopyOutput(CB source, CB target, int format, String headers) { unchecked {
    this.outputMessageHeaders=headers;
    this.wi(1, "Using format: " + jy(), "INFO");
    if (this.includeHeaders && format == 0){
      target.wY(Ld.df(headers));
      this.outputMessageHeaders="";
    }
    else if (format == 1){
      target.wY(Ld.df("-----BEGIN CMS-----\r\n"));
    }
    int count=0;
    byte[] buffer=new byte[65536];
    while ((count=source.ws(buffer)) > 0){
      target.V(buffer, 0, count);
    }
    if (format == 1){
      target.wY(Ld.df("\r\n-----END CMS-----\r\n"));
    }
  }}

  private void Encrypt() { unchecked {
    ApplyOutputFormat();
    if (UsesCryptoApi()){
      return;
    }
    // At least one recipient certificate with a non-empty rr() is required before building;
    // otherwise PW throws 199.
    PW(recipientCerts);
    this.BuildInternalHeaders();
    wEY builder=new wEY(yz);
    builder.J(encryptionAlgorithm);
    builder.v(recipientCerts);
    builder.U(useOaep);
    builder.CC(this.jC());
    builder.Cg(jX());
    builder.CQ(jI());
    builder.Ct(this);
    builder.O(recipientInfoType);
    // The two flags after inputStream differ between operations: Encrypt passes true/false, Sign
    // false/true, SignAndEncrypt true/true. Internal headers are passed only when
    // IncludeInternalHeaders is set.
    CB result=builder.a(inputStream, true, this.extraOption, false, this.includeInternalHeaders ? internalHeaders : "", encodeOutput, 0);
    try{
      CopyOutput(result, outputStream, outputFormat, builder.O());
    }catch (System.IO.IOException ex){
      throw new LR(220, "Unable to encrypt stream(" + LR.F(ex, true) + ").");
    }
  }}

  private void Sign() { unchecked {
    ApplyOutputFormat();
    if (UsesCryptoApi()){
      return;
    }
    PW(certificates);
    this.BuildInternalHeaders();
    wEY builder=new wEY(yz);
    builder.Ch(!encodeOutput);
    builder.W(signerInfoType);
    builder.t(certificates);
    builder.h(extraCertificate);
    builder.CA(detached);
    builder.Cd(generateTimestamp);
    builder.Ci(this.signingAlgorithm);
    builder.P(contentTypeOid);
    builder.n(outputFormat);
    // Modes 0, 1 and 2 set CX/CR to false/false, true/false and true/true; any other value leaves
    // the builder's own defaults.
    if (certIncludeMode == 0){
      builder.CX(false);
      builder.CR(false);
    }
    else if (certIncludeMode == 1){
      builder.CX(true);
      builder.CR(false);
    }
    else if (certIncludeMode == 2){
      builder.CX(true);
      builder.CR(true);
    }
    builder.CL(this.wrapDigestInfo);
    builder.Cm(usePss);
    builder.U(useOaep);
    builder.Cv(this.contentAlreadyEncoded);
    builder.CE(compressBeforeSign);
    builder.Ct(this);
    CB result=builder.a(inputStream, false, this.extraOption, true, this.includeInternalHeaders ? internalHeaders : "", encodeOutput, 0);
    try{
      CopyOutput(result, outputStream, outputFormat, builder.O());
    }catch (System.IO.IOException ex){
      throw new LR(220, "Unable to sign stream(" + LR.F(ex, true) + ").");
    }
  }}

  private void SignAndEncrypt() { unchecked {
    ApplyOutputFormat();
    if (UsesCryptoApi()){
      return;
    }
    // Only the recipient collection is checked here, not the signing certificates.
    PW(recipientCerts);
    this.BuildInternalHeaders();
    wEY builder=new wEY(yz);
    builder.Ch(!encodeOutput);
    builder.t(certificates);
    builder.h(extraCertificate);
    builder.CA(detached);
    builder.J(encryptionAlgorithm);
    builder.Cd(generateTimestamp);
    builder.Ci(this.signingAlgorithm);
    builder.P(contentTypeOid);
    builder.n(outputFormat);
    if (certIncludeMode == 0){
      builder.CX(false);
      builder.CR(false);
    }
    else if (certIncludeMode == 1){
      builder.CX(true);
      builder.CR(false);
    }
    else if (certIncludeMode == 2){
      builder.CX(true);
      builder.CR(true);
    }
    builder.v(recipientCerts);
    builder.U(useOaep);
    builder.CC(this.jC());
    builder.Cg(jX());
    builder.CQ(jI());
    builder.CL(this.wrapDigestInfo);
    builder.Cm(usePss);
    builder.Cv(this.contentAlreadyEncoded);
    builder.CE(compressBeforeSign);
    builder.Ct(this);
    builder.O(recipientInfoType);
    CB result=builder.a(inputStream, true, this.extraOption, true, this.includeInternalHeaders ? internalHeaders : "", encodeOutput, 0);
    try{
      CopyOutput(result, outputStream, outputFormat, builder.O());
    }catch (System.IO.IOException ex){
      throw new LR(220, "Unable to encrypt stream (" + LR.F(ex, true) + ").");
    }
  }}

  private void Decrypt() { unchecked {
    // The InputMessageHeaders setting supplies the headers unless the input itself starts with a
    // MIME header block, which is then read off the stream.
    String headers=inputMessageHeaders;
    if (HasMimeHeaders()){
      headers=PS(inputStream);
    }
    // This check runs before the Crypto API test, so a missing certificate throws 199 on both
    // paths.
    PW(certificates);
    if (UsesCryptoApi()){
      return;
    }
    wEV reader=new wEV((wYm)this, yz, outputStream);
    reader.HH(useRandomFilling);
    reader.U(true);
    reader.Z(this.requireOaep);
    reader.Ht(requirePss);
    // Only the first entry of the certificate collection is passed to the reader.
    reader.t((po)certificates.l(0));
    reader.P(recipientCert);
    reader.q(recipientCertFile);
    reader.S((wYd)this);
    reader.n(headers, inputStream);
    // The algorithm the reader found is stored with n, so P() returns it after decryption.
    n(reader.P());
    if (!reader.l())	throw new LR(192, "Unable to decrypt message.");
  }}

  private void Verify() { unchecked {
    String headers="";
    if (HasMimeHeaders()){
      headers=PS(inputStream);
    }
    if (UsesCryptoApi()){
      return;
    }
    try{
      // The verifier is kept in a field, not a local, so S can reach it; finally clears it again
      // on success or failure.
      verifier=new wEV((wYm)this, yz, outputStream);
      verifier.r(true);
      verifier.Z(this.requireOaep);
      verifier.Ht(requirePss);
      verifier.y(this.signerCertList);
      verifier.Hn(signatureStream);
      verifier.S((wYd)this);
      verifier.F(this.extraOption);
      verifier.n(headers, inputStream);
      // On success the message headers, signing time and signer certificates the verifier found
      // replace the current values.
      this.outputMessageHeaders=verifier.M();
      signatureTimestamp=verifier.S();
      this.signerCertList=verifier.e();
    }catch (Exception ex){
      if (ex is LR){
        // Code 201 from the verifier is kept; every other LR code, and any other exception,
        // becomes 196 with the original message attached.
        int code=((LR)ex).O();
        if (code != 201){
          code=196;
        }
        throw new LR(code, "Unable to verify signature: " + LR.b(ex));
      }
      throw new LR(196, "Unable to verify signature: " + LR.b(ex));
    }finally{
      verifier=null;
    }
  }}

  private void DecryptAndVerify() { unchecked {
    String headers="";
    if (HasMimeHeaders()){
      headers=PS(inputStream);
    }
    if (UsesCryptoApi()){
      return;
    }
    PW(certificates);
    wEV reader=new wEV((wYm)this, yz, outputStream);
    reader.HH(useRandomFilling);
    reader.U(true);
    reader.r(true);
    reader.Z(this.requireOaep);
    reader.Ht(requirePss);
    reader.t((po)certificates.l(0));
    reader.P(recipientCert);
    reader.q(recipientCertFile);
    reader.y(this.signerCertList);
    reader.S((wYd)this);
    reader.F(this.extraOption);
    reader.n(headers, inputStream);
    // As in Decrypt, the algorithm found is stored, and the signer certificates found replace
    // signerCertList.
    n(reader.P());
    this.signerCertList=reader.e();
    if (!reader.l())	throw new LR(192, "Unable to decrypt message.");
  }}

  private void ProcessCompressed() { unchecked {
    String headers="";
    if (HasMimeHeaders()){
      headers=PS(inputStream);
    }
    wEi handler=new wEi(this);
    handler.J(useAlgorithmOids);
    handler.U(headers, inputStream);
  }}

  private void ReadSignerCertificates() {
    String headers=inputMessageHeaders;
    if (HasMimeHeaders()){
      headers=PS(inputStream);
    }
    wEV reader=new wEV((wYm)this, yz, outputStream);
    reader.r(true);
    reader.S((wYd)this);
    reader.F(this.extraOption);
    // Here the reader is set up with r(true) and e(true) and no decryption certificate; only the
    // signer certificates it collects are kept.
    reader.e(true);
    reader.n(headers, inputStream);
    this.signerCertList=reader.e();
  }

  private bool UsesCryptoApi() {
    if (!base.r())	return true;
    else	return false;
  }

  protected internal void jr() { unchecked {
    // This check applies only when output goes to OutputFile with no caller stream; an existing
    // file with Overwrite false fails with 10289 before any stream is opened.
    if (userOutputStream == null && outputFile.Length > 0 && !overwrite && new Cs(outputFile).c()){
      throw new LR(10289, "OutputFile already exists and Overwrite is False.");
    }
    ownsInputStream=ownsOutputStream=false;
    inputStream=userInputStream;
    // Input source priority: caller stream, then InputFile, then InputData.
    if (inputStream == null){
      if (inputFile.Length > 0){
        try{
          inputStream=new Cp(new CK(inputFile));
        }catch (System.IO.FileNotFoundException ex){
          throw new LR(ex);
        }
      }
      else {
        inputStream=new Cm(inputData);
      }
      // For detached content opened here, the first input is moved to signatureStream and the
      // detached bytes become the data to read. A caller-supplied input stream skips this swap.
      if (detached && detachedContent.Length > 0){
        signatureStream=inputStream;
        inputStream=new Cm(detachedContent);
      }
      ownsInputStream=true;
    }
    outputStream=userOutputStream;
    if (outputStream == null){
      if (outputFile.Length > 0){
        try{
          outputStream=new Ci(new CR(outputFile));
        }catch (System.IO.FileNotFoundException ex){
          throw new LR(ex);
        }
      }
      else {
        outputStream=new Cg();
      }
      ownsOutputStream=true;
    }
    this.PrepareLogFile();
  }}

  /// <summary>
  /// The data is captured from a Cg before it is closed, so jb() returns it after the operation.
  /// CloseInputStream/CloseOutputStream also close caller streams. An IOException becomes LR code
  /// 0.
  /// </summary>
  protected internal void jZ() { unchecked {
    try{
      if (ownsInputStream || closeInputStream){
        inputStream.wm();
        inputStream=null;
      }
      if (ownsOutputStream){
        if (outputStream is Cg){
          outputData=((Cg)outputStream).b();
        }
      }
      if (signatureStream != null){
        signatureStream.wm();
        signatureStream=null;
      }
      if (ownsOutputStream || closeOutputStream){
        outputStream.wm();
        outputStream=null;
      }
    }catch (System.IO.IOException ex){
      throw new LR(0, "Error writing data (" + LR.F(ex, true) + ").");
    }
  }}

  /// <summary>
  /// Counts the entries whose rr() is non-empty; throws 199 if none is found, whatever the
  /// collection is used for.
  /// </summary>
  protected internal void PW(CE certs) {
    int count=0;
    for (int index=0; index < certs.n(); index++) {
      if (((po)certs.c(index)).rr().Length > 0)	count++;
    }
    if (count == 0){
      throw new LR(199, "An encryption certificate was not specified.");
    }
  }

  /// <summary>
  /// Reads up to 4096 bytes and tests the text before the first Lg.yn match with wEV.M. The bytes
  /// read are given to the wrapper through k. The wrapper then replaces inputStream, so later
  /// readers start from it rather than from the raw stream. Empty input returns false.
  /// </summary>
  private bool HasMimeHeaders() {
    try{
      bool found=false;
      wEx peekStream=new wEx(inputStream);
      byte[] buffer=new byte[4096];
      int count=peekStream.ws(buffer);
      if (count > 0){
        Lf data=new Lf(buffer, 0, count);
        int end=data.S(Lg.yn);
        if (end >= 0 && wEV.M(data.L(0, end), true))	found=true;
        peekStream.k(data.v());
      }
      inputStream=peekStream;
      return found;
    }catch (System.IO.IOException ex){
      throw new LR(0, "Error reading data:" + LR.b(ex));
    }
  }

  /// <summary>
  /// Reads one byte at a time until a blank line: LF then LF, or LF then CR LF. For "A:
  /// b\r\n\r\nbody", reading stops after the second LF and "body" is left on the stream. The
  /// collected bytes are parsed and re-serialised through jm.
  /// </summary>
  public static String PS(CB stream) { unchecked {
    try{
      Lf buffer=new Lf();
      int current=0;
      while ((current=stream.wg()) > -1) {
        buffer.G((byte)current);
        if (current == 10)
        {
          current=stream.wg();
          buffer.G((byte)current);
          if (current == 13)
          {
            current=stream.wg();
            buffer.G((byte)current);
            if (current == 10)	break;
          }
          else if (current == 10)
          {
            break;
          }
        }
      }
      CE headers=new CE();
      jm.F(headers, buffer.r());
      return jm.b(headers);
    }catch (System.IO.IOException ex) {
      throw new LR(0, "Error reading data:" + LR.b(ex));
    }
  }}

  private void BuildInternalHeaders() { unchecked {
    // The flag is cleared on every call, so it reflects only the current Sign or SignAndEncrypt.
    this.contentAlreadyEncoded=false;
    // Internal headers are built only for SMIME output with IncludeInternalHeaders on; PEM and DER
    // also return here.
    if (outputFormat == 0 && !this.includeInternalHeaders){
      return;
    }
    if (outputFormat == 1 || outputFormat == 2){
      return;
    }
    CE headers=new CE();
    switch (this.currentOperation) {
    case 1:
      if (inputMessageHeaders.Length == 0){
        headers.Add(new NQ("Content-Type", "text/plain; charset=\"iso-8859-1\""));
        headers.Add(new NQ("Content-Transfer-Encoding", "8bit"));
      }
      break;
    case 2:
    case 3:
      String[] fileType=null;
      // The file-type lookup runs only for detached signing of a named input file with no caller
      // stream. Element 0 is used as Content-Type and element 1 as Content-Transfer-Encoding.
      if (detached && userInputStream == null && !(Ld.dE(inputFile))){
        fileType=Nw.xA(inputFile);
      }
      if (detached && (fileType != null || !Ld.dE(inputContentTransferEncoding) || inputMessageHeaders.Contains("Content-Transfer-Encoding"))){
        this.contentAlreadyEncoded=true;
      }
      // Without input headers the defaults are text/plain and 7bit, or the file type's values.
      // With input headers, only the missing Content-Transfer-Encoding (8bit by default) and a
      // file-derived Content-Type are added.
      if (Ld.dE(inputMessageHeaders)){
      headers.Add(new NQ("Content-Type", fileType == null ? "text/plain; charset=\"iso-8859-1\"" : fileType[0]));
      headers.Add(new NQ("Content-Transfer-Encoding", fileType == null ? "7bit" : fileType[1]));
      }
      else {
        if (!inputMessageHeaders.Contains("Content-Transfer-Encoding")){
          headers.Add(new NQ("Content-Transfer-Encoding", fileType == null ? "8bit" : fileType[1]));
        }
        if (fileType != null && !inputMessageHeaders.Contains("Content-Type")){
          headers.Add(new NQ("Content-Type", fileType[0]));
        }
      }
      break;
    }
    // When no header was added, internalHeaders keeps its previous value; only jg clears it.
    if (headers.n() > 0)	internalHeaders=jm.b(headers);
  }}
}


}
