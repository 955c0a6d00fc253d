/*
 * Implements the receiving side of an AS2 exchange inside an ASP.NET request: it reads the request
 * headers and body, unwraps signed, encrypted or compressed content, stores the EDI payload and
 * attachments, and builds and delivers a disposition-notification receipt (MDN). A typical pass
 * loads input with ReadRequest, or with SetRequestB and SetRequestHeadersString, then calls
 * ParseRequest to decode, CreateMDNReceipt to build the receipt and SendResponse to deliver it on
 * the HTTP response or asynchronously by HTTP post or mail; ProcessRequest chains the parse and
 * receipt steps. The processingStatus bit field is the shared record of what went wrong: parsing
 * steps set bits, and BuildMdnText and BuildDisposition read them, masked by errorReportingFlags,
 * to word the receipt. The cs method maps named settings onto fields and onto the HTTP client.
 * When InSitu directories are configured, an expectation record is chosen per message and status
 * files compare expected with received properties.
 */
using System;
using System.Collections.Specialized;
using System.Globalization;
using System.IO;
using System.Web;

namespace ibe160C {

    /// <summary>
    /// Results of a parse live in instance fields, so a second request on the same instance
    /// overwrites those of the first; Reset returns most fields to their initial values, and the
    /// static syncRoot is shared by every instance when target files are named and copied.
    /// </summary>
    internal class As2ReceiverEngine : Jt, PC, JS, Ifn, rb, Kt {

        /// <summary>
        /// requireSign and requireEncrypt force ParseRequest onto the secured-message path even for
        /// a plain content type, and CheckSecurityAndSaveAttachments rejects the message with error
        /// 773 and status bit 64 when no signature or encryption was found; ApplyProfile can switch
        /// them on but not off.
        /// </summary>
        private bool requireSign = false;
        private bool requireEncrypt = false;
        /// <summary>
        /// requireOaep and requirePss are tested in CheckSecurityAndSaveAttachments against
        /// encryptionPaddingScheme and Qw as reported by the security processor; the expected
        /// strings are "RSAES-OAEP" and "RSASSA-PSS".
        /// </summary>
        private bool requireOaep = false;
        private bool requirePss = false;
        /// <summary>
        /// When true, AckRequest answers with status 200 and Content-Length 0 instead of the
        /// six-byte body "200 OK".
        /// </summary>
        private bool useStatusCodeOnly = false;
        private bool decodeQuotedPrintable = true;
        /// <summary>
        /// When non-empty, decoding writes here rather than into incomingDirectory, and
        /// ParseRequest afterwards hands the decoded file and a unique target in incomingDirectory
        /// to wx.W.
        /// </summary>
        private string decodeTempDirectory = "";
        private string encryptionAlgorithm = "";
        private string encryptionPaddingScheme = "";
        /// <summary>
        /// Target directory for saved attachments and for the first part of a multipart/related
        /// payload; when empty, CheckSecurityAndSaveAttachments saves nothing, and decoding uses it
        /// only when decodeTempDirectory is empty.
        /// </summary>
        private string incomingDirectory = "";
        /// <summary>
        /// Warnings gathered while parsing, such as the note that the body looks like an AsyncMDN;
        /// LogSummary appends the text to the .log output.
        /// </summary>
        private string extraLogText = "";
        /// <summary>
        /// Null until set; BuildMdnHeaders derives an id from "@" plus the sender's AS2 name while
        /// it is null, and ParseRequest clears it for each new message.
        /// </summary>
        private string mdnMessageId = null;
        /// <summary>
        /// When non-empty, cnc (the AS2-To value) must equal it exactly, otherwise the message
        /// fails with error 773 before any attachment is saved.
        /// </summary>
        private string requiredAS2To = "";
        /// <summary>
        /// Folder for restartable uploads: ParseRequest writes body bytes into a file named from
        /// the sanitized ETag there, and ProcessRestartRequest reports that file's length.
        /// </summary>
        private string restartDirectory = "";
        /// <summary>
        /// cmh is the request body stream; request logging (IJY) and InSitu capture (IJw) each
        /// replace it with a wrapper around the stream they find, so whichever is installed last is
        /// outermost.
        /// </summary>
        protected internal EngineStream cmh = null;
        protected internal EngineStream o = null;
        protected internal bool c = false;
        private bool asyncMdnClientAuth = false;
        private string user = "";
        private string password = "";
        private int authScheme = 0;
        protected internal bool cml = true;
        protected internal bool E = false;
        protected internal bool h = false;
        /// <summary>
        /// cmn holds the RequestFile path; when set, ParseRequest reads the body from that file and
        /// closes it afterwards, and a restart upload overwrites it with the restart file's path.
        /// </summary>
        protected internal string cmn = "";
        /// <summary>
        /// Matched by e() as a substring search against the option names cmo to cmt; cs lower-cases
        /// values it stores, while SetLogOptions stores them as given.
        /// </summary>
        private string logOptions = cmo;
        /// <summary>
        /// s selects the receipt MIC algorithm (see GetMicAlgorithm), cmu the receipt signing
        /// protocol, cmv the disposition mode prefix, and cmw becomes 1 once a compressed layer is
        /// seen.
        /// </summary>
        public int s = 0;
        public int cmu = 0;
        public int cmv = 0;
        public int cmw = 0;
        /// <summary>
        /// Digest of the received content used for Received-Content-MIC; ProcessPlainMessage,
        /// ReadCertExchangePayload and the security processor fill it, and CheckDuplicate reloads
        /// the stored value for a repeated message.
        /// </summary>
        private byte[] mic = null;
        private bool isMultipartRelated = false;
        private bool isCertExchange = false;
        /// <summary>
        /// cna is the AS2-Version sent back in the receipt, "1.2" by default, while f holds the
        /// version the sender declared.
        /// </summary>
        public string cna = "1.2";
        /// <summary>
        /// These fields mirror request headers and are filled by aT: cnb AS2-From, cnc AS2-To, cne
        /// Message-Id, cnf Disposition-Notification-To, z Receipt-delivery-option, QX Subject, QQ
        /// and Qp the signed-receipt-protocol and signed-receipt-micalg parameters, QY
        /// EDIINT-Features; cnd caches the encoded message id built by Eg.
        /// </summary>
        public string cnb = "";
        public string cnc = "";
        public string f = "";
        public string cnd = "";
        public string cne = "";
        public string cnf = "";
        /// <summary>
        /// A non-empty z means the sender asked for an asynchronous receipt at that URL;
        /// SendResponse and AckRequest both branch on it.
        /// </summary>
        public string z = "";
        public string QX = "";
        public string QQ = "";
        public string Qp = "";
        public string QY = "";
        /// <summary>
        /// QU and Qw hold the signature algorithm and scheme the sender used, copied from the
        /// security processor; ParseRequest clears QU per message only when useCryptoApi is false.
        /// </summary>
        public string QU = "";
        public string Qw = "";
        /// <summary>
        /// cng is the log writer created in the constructor and kept through Reset; cnh is the
        /// built receipt that SendResponse, ax and kl read.
        /// </summary>
        protected internal Ivd cng = null;
        protected internal Ilx cnh = null;
        /// <summary>
        /// Parallel lists of extra MDN report fields: index i of the names list pairs with index i
        /// of the values list, and BuildMdnReport uses them to override or extend the generated
        /// fields.
        /// </summary>
        private EngineArrayList mdnHeaderNames = new EngineArrayList();
        private EngineArrayList mdnHeaderValues = new EngineArrayList();
        private string mdnWarning = "";
        private string mdnReportingUA = "";
        private string mdnDisposition = "";
        /// <summary>
        /// A set bit in errorProcessingFlags lets the matching failure bit be recorded without
        /// raising an error, so processing continues; a set bit in errorReportingFlags hides that
        /// bit from the receipt text and disposition. Example: with errorProcessingFlags 8, a
        /// signature authentication failure sets status bit 8 but raises nothing.
        /// </summary>
        private int errorProcessingFlags = 0;
        private int errorReportingFlags = 0;
        /// <summary>
        /// Failure bits: 1 decrypt, 2 decompress, 4 integrity, 8 authentication, 16 signature
        /// protocol, 32 MIC algorithm, 64 insufficient security, 128 unexpected, 256, 512 and 1024
        /// duplicate, illegal or empty filename, 2048 write failure. 32768 alone means no data has
        /// been processed; ParseRequest sets 0 once parsing begins.
        /// </summary>
        private int processingStatus = 32768;
        private bool processChunkedEncoding = false;
        /// <summary>
        /// When no signer certificate is configured, true adopts whichever certificate signed the
        /// message; false adopts it only if IsTrustedSigner accepts it.
        /// </summary>
        private bool acceptAnySignerCert = false;
        /// <summary>
        /// Certificate slots: certificateType picks which of primaryCert, typeOneCert or
        /// typeTwoCert GetCertificate and SetCertificate use, while signerCertType and
        /// sslAcceptServerCertType choose between the two signer slots and the two accepted server
        /// certificate slots.
        /// </summary>
        private CertificateObject rolloverCert = null;
        private CertificateObject primaryCert = null;
        private CertificateObject secondaryCert = null;
        private CertificateObject signerCert = null;
        private CertificateObject signerCertSecondary = null;
        private CertificateObject typeOneCert = null;
        private CertificateObject typeTwoCert = null;
        private CertificateObject sslCert = null;
        private CertificateObject sslAcceptServerCert = null;
        private CertificateObject sslAcceptServerCertAlt = null;
        private int signerCertType = 0;
        private int certificateType = 0;
        private int sslAcceptServerCertType = 0;
        private bool acceptAnyServerCert = false;
        private bool signWithSecondary = false;
        private bool processMimeHeaders = true;
        private bool hashLogNames = false;
        private bool quoteEncodedMessageId = true;
        private bool detectDuplicates = false;
        private bool warnOnMdnFailure = false;
        private string detectDuplicatesFolder = "";
        private string encryptionType = "";
        private string signatureType = "";
        private string fileName = "";
        private string payloadFileName = "";
        /// <summary>
        /// Holds the decoded EDI payload or the path it was written to; replaced by Reset and
        /// filled by the decode paths in ParseRequest.
        /// </summary>
        private Ivx ediData = new Ivx();
        /// <summary>
        /// Handles certificate exchange content; GetCEMDetails and the CEMRequestId setting read
        /// from it, and ProcessCertExchange feeds it the XML and certificates.
        /// </summary>
        private IvI cemHandler = new IvI();
        private string dataDir = null;
        private string contentType = "";
        private string responseSubject = "Message Disposition Notification";
        private string smtpServer = "";
        private string smtpFrom = "";
        private string debugInfo = "";
        private string inSituMyId = "";
        private string inSituRequestDir = "";
        private string inSituLogDir = "";
        private string inSituStatusDir = "";
        private string inSituArchiveDir = "";
        private string inSituPayloadDir = "";
        /// <summary>
        /// col is the request header list aT reads from; com keeps the raw bytes given to
        /// SetRequestB until ParseRequest drops them after decoding.
        /// </summary>
        protected internal EngineArrayList col = new EngineArrayList();
        protected internal byte[] com = um.X;
        /// <summary>
        /// Set by AckRequest even when the reply fails, so SendResponse never acknowledges twice.
        /// </summary>
        private bool alreadyAcknowledged = false;
        private bool useCryptoApi = false;
        /// <summary>
        /// Header names for the AS2 identity fields; an empty pX makes aT skip AS2-From, AS2-To and
        /// AS2-Version, and makes BuildMdnHeaders emit no identity headers or Message-ID.
        /// </summary>
        protected internal string pX = "AS2-From";
        protected internal string pQ = "AS2-To";
        protected internal string pp = "AS2-Version";
        protected internal string pY = "EDIINT-Features";
        /// <summary>
        /// Paths of CA certificates for IsTrustedSigner; the SignerCACert setting replaces the
        /// list, or adds to it when the value begins with '+'.
        /// </summary>
        private EngineArrayList signerCACerts = new EngineArrayList();
        /// <summary>
        /// coq (CloseStreamAfterProcessing) makes ProcessSecuredMessage call securityProcessor.PX()
        /// right after a successful decode; Z (BufferRequest) makes ReadRequest use
        /// request.InputStream directly instead of an Ifx wrapper.
        /// </summary>
        protected internal bool coq = true;
        protected internal bool Z = true;
        /// <summary>
        /// Proxy and firewall settings, handed to the HTTP client only when an asynchronous receipt
        /// is posted.
        /// </summary>
        private FirewallSettings transportSettings = new FirewallSettings();
        private HttpClientBase httpClient = null;
        private Ifg mimeParser = null;
        /// <summary>
        /// Created anew by each ProcessSecuredMessage; null before that and after Reset, and
        /// UpdateSignerCerts dereferences it.
        /// </summary>
        private tC securityProcessor = null;
        private bool normalizeMic = false;
        private bool logHeadersSeparately = false;
        /// <summary>
        /// Receives forwarded events; stays null when the owner given to the constructor or kf does
        /// not implement Iuw, and then the forwarding methods do nothing.
        /// </summary>
        private Iuw eventSink = null;
        private string cemCertDir = "";
        /// <summary>
        /// 0 ignores filename problems, 1 turns them into an MDN warning, 2 turns them into
        /// failures (see I).
        /// </summary>
        private int invalidFilenameMdnAction = 0;
        /// <summary>
        /// 1 after a CEM request, 2 after a CEM response, 0 otherwise; ParseRequest resets it.
        /// </summary>
        private int requestType = 0;
        private string customData = "";
        private bool overwriteCemCerts = false;
        private int filenameSource = 0;
        private bool wrapDigestInfo = true;
        private bool useOldRsa = true;
        private bool usePss = false;
        private bool checkRsaDigestInfo = true;
        /// <summary>
        /// Semicolon-separated "charset:alias" entries applied to the payload charset in
        /// ProcessSecuredMessage.
        /// </summary>
        private string alternateCharsetNames = "";
        private bool acceptAnyHashAlgorithm = false;
        private string requiredSignatureAlgorithms = "";
        private bool usePrintWriter = true;
        /// <summary>
        /// Captured once at construction from HttpContext.Current; every request and response
        /// access uses this captured context, so an instance stays tied to the request that was
        /// current when it was created.
        /// </summary>
        private HttpContext httpContext = HttpContext.Current;
        /// <summary>
        /// cpa is the InSitu expectation record chosen for this message and cpb the InSitu
        /// directory settings; cpb exists only after the InSitu-Request-Dir setting, and a non-null
        /// cpa switches on the InSitu report writers.
        /// </summary>
        protected ICd cpa = null;
        protected ICz cpb = null;
        /// <summary>
        /// Text of InSitu mismatches and parse failures, placed in the summary status file written
        /// by kl.
        /// </summary>
        private string inSituReport = "";

        /// <summary>
        /// The log writer is built first because it takes this; the event sink is kept only when
        /// the owner implements Iuw.
        /// </summary>
        public As2ReceiverEngine(object owner, object settings) : base(settings) {
            cng = new Ivd(this);
            mimeParser = new Ifg(settings);
            httpClient = CreateHttpClient(this, settings);
            if (owner is Iuw) {
                eventSink = (Iuw)owner;
            }
        }

        /// <summary>
        /// Rebinds the event sink; an owner that does not implement Iuw leaves the current sink in
        /// place.
        /// </summary>
        public virtual void kf(object owner) {
            if (owner is Iuw) {
                eventSink = (Iuw)owner;
            }
        }

        public virtual void SetLocalHost(string value) {
            httpClient.SetLocalHost(value);
        }

        public virtual string GetLocalHost() {
            return httpClient.GetLocalHost();
        }

        /// <summary>
        /// Always wraps the stored id in angle brackets, so a null id yields "&lt;&gt;".
        /// </summary>
        public string GetMDNMessageId() {
            return "<" + mdnMessageId + ">";
        }

        public void SetMDNMessageId(string value) {
            if (!ibe160C.Pb.Dp(value)) {
                if (value.StartsWith("<")) {
                    value = ibe160C.Pb.fE(value, 1);
                }
                if (value.EndsWith(">")) {
                    value = ibe160C.Pb.W(value, 0, value.Length - 1);
                }
                if (value.StartsWith("@")) {
                    char[] invalidChars = new char[] { '"', '(', ')', '<', '>', '[', ']', ':', ';', '@', ',', '.', ' ', '\t', '\r', '\n' };
                    for (int i = 0; i < invalidChars.Length; i++) {
                        value = value.Replace(invalidChars[i], '_');
                    }
                    try {
                        string host = ibe160C.Pb.P();
                        mdnMessageId = host + "@" + ibe160C.Pb.fE(value, 1);
                    } catch (Exception) {
                        mdnMessageId = null;
                    }
                } else {
                    mdnMessageId = value;
                }
            }
        }

        public string GetAS2From() {
            return cnb;
        }

        public string GetAS2To() {
            return cnc;
        }

        /// <summary>
        /// f is the AS2-Version the sender sent; GetAS2Version returns the version this side sends
        /// back.
        /// </summary>
        public string GetAS2VersionIncoming() {
            return f;
        }

        public string GetAS2Version() {
            return cna;
        }

        public void SetAS2Version(string value) {
            cna = value;
        }

        public int GetErrorProcessingFlags() {
            return errorProcessingFlags;
        }

        /// <summary>
        /// Bits correspond to processingStatus bits; a set bit stops the matching failure from
        /// raising an error.
        /// </summary>
        public void SetErrorProcessingFlags(int value) {
            errorProcessingFlags = value;
        }

        public int GetErrorReportingFlags() {
            return errorReportingFlags;
        }

        public void SetErrorReportingFlags(int value) {
            errorReportingFlags = value;
        }

        /// <summary>
        /// Any certificateType outside 0 to 2 falls back to primaryCert, the same slot
        /// SetCertificate fills for such values.
        /// </summary>
        public CertificateObject GetCertificate() {
            if (certificateType == 0) {
                return primaryCert;
            } else if (certificateType == 1) {
                return typeOneCert;
            } else if (certificateType == 2) {
                return typeTwoCert;
            } else {
                return primaryCert;
            }
        }

        /// <summary>
        /// A non-null certificate for which pb() is false is rejected with error 223 before any
        /// slot changes.
        /// </summary>
        public void SetCertificate(CertificateObject value) {
            if (!(value == null || value.pb())) {
                throw new EdiEngineException(223, "Certificate must have a private key.");
            }
            if (certificateType == 0) {
                primaryCert = value;
            } else if (certificateType == 1) {
                typeOneCert = value;
            } else if (certificateType == 2) {
                typeTwoCert = value;
            } else {
                primaryCert = value;
            }
        }

        public CertificateObject GetRolloverCertificate() {
            return rolloverCert;
        }

        /// <summary>
        /// Used as the second signing certificate for receipts when typeTwoCert is null, and passed
        /// to the security processor through hI.
        /// </summary>
        public void SetRolloverCertificate(CertificateObject value) {
            if (!(value == null || value.pb())) {
                throw new EdiEngineException(223, "RolloverCertificate must have a private key.");
            }
            rolloverCert = value;
        }

        public CertificateObject GetSSLCert() {
            return sslCert;
        }

        /// <summary>
        /// Given to the HTTP client through cR when an asynchronous receipt is posted.
        /// </summary>
        public void SetSSLCert(CertificateObject value) {
            if (!(value == null || value.pb())) {
                throw new EdiEngineException(223, "SSLCert must have a private key.");
            }
            sslCert = value;
        }

        /// <summary>
        /// 0 until ProcessSecuredMessage sees a compressed layer, then 1.
        /// </summary>
        public int GetCompressionFormat() {
            return cmw;
        }

        public Ivx GetEDIData() {
            return ediData;
        }

        public string GetEncryptionType() {
            return encryptionType;
        }

        public string GetEncryptionAlgorithm() {
            return encryptionAlgorithm;
        }

        public string GetEncryptionPaddingScheme() {
            return encryptionPaddingScheme;
        }

        public string GetLogFile() {
            return cng.l();
        }

        public string GetLogDirectory() {
            return cng.U();
        }

        public void SetLogDirectory(string value) {
            cng.U(value);
        }

        public string GetLogOptions() {
            return logOptions;
        }

        public void SetLogOptions(string value) {
            logOptions = value;
        }

        /// <summary>
        /// True when logOptions contains "all" or the given option as a substring; e.g. logOptions
        /// "status,mdn" passes e(cmp) and e(cmt) but not e(cmq). IndexOf here is case-sensitive, so
        /// an option stored in upper case through SetLogOptions does not match.
        /// </summary>
        protected internal bool e(string option) {
            return logOptions.IndexOf(cmo) != -1 || logOptions.IndexOf(option) != -1;
        }

        public string GetIncomingDirectory() {
            return incomingDirectory;
        }

        public void SetIncomingDirectory(string value) {
            incomingDirectory = value;
        }

        public string GetCEMCertDir() {
            return cemCertDir;
        }

        public void SetCEMCertDir(string value) {
            cemCertDir = value;
        }

        public int GetMDNMICAlgorithm() {
            return s;
        }

        public void SetMDNMICAlgorithm(int value) {
            s = value;
        }

        /// <summary>
        /// Formats the MIC as Pb.Dj(mic), a comma, a space and an algorithm name, ending in CRLF,
        /// ready for the Received-Content-MIC line. The name comes from the length of Pb.U(mic): 20
        /// gives sha1, 32 gives sha-256, and so on; any other length uses GetMicAlgorithm when it
        /// names a known algorithm, else sha1. A null or empty mic gives an empty string.
        /// </summary>
        public string Ej() {
            if (mic == null || mic.Length <= 0) {
                return "";
            }
            string result = ibe160C.Pb.Dj(mic) + ", ";
            switch (ibe160C.Pb.U(mic).Length) {
                case 16:
                    result += "md5";
                    break;
                case 20:
                    result += "sha1";
                    break;
                case 28:
                    result += "sha-224";
                    break;
                case 32:
                    result += "sha-256";
                    break;
                case 48:
                    result += "sha-384";
                    break;
                case 64:
                    result += "sha-512";
                    break;
                default:
                    string algorithm = GetMicAlgorithm();
                    if (ibe160C.Pb.fq(algorithm, "sha1") || ibe160C.Pb.fq(algorithm, "md5") || ibe160C.Pb.fq(algorithm, "sha-256") || ibe160C.Pb.fq(algorithm, "sha-384") || ibe160C.Pb.fq(algorithm, "sha-512") || ibe160C.Pb.fq(algorithm, "sha-224")) {
                        result += algorithm.ToLower();
                    } else {
                        result += "sha1";
                    }
                    break;
            }
            return result + "\r\n";
        }

        public Ilx GetMDNReceipt() {
            return cnh;
        }

        public void SetMDNReceipt(Ilx value) {
            cnh = value;
        }

        public string GetMDNReportingUA() {
            return mdnReportingUA;
        }

        public void SetMDNReportingUA(string value) {
            mdnReportingUA = value;
        }

        /// <summary>
        /// 0, 1 and 2 select the automatic or manual prefixes in BuildDisposition; other values add
        /// no prefix.
        /// </summary>
        public int GetMDNSendingMode() {
            return cmv;
        }

        public void SetMDNSendingMode(int value) {
            cmv = value;
        }

        public string GetMDNTo() {
            return cnf;
        }

        public string GetMDNWarning() {
            return mdnWarning;
        }

        public void SetMDNWarning(string value) {
            mdnWarning = value;
        }

        public string GetMessageId() {
            return cne;
        }

        public string GetReceiptDeliveryOption() {
            return z;
        }

        public void SetSenderSignatureAlgorithm(string value) {
            QU = value;
        }

        public string GetSenderSignatureAlgorithm() {
            return QU;
        }

        public string GetSenderSignatureScheme() {
            return Qw;
        }

        /// <summary>
        /// signerCertType 1 addresses the secondary slot, any other value the primary one.
        /// </summary>
        public CertificateObject GetSignerCert() {
            if (signerCertType == 1) {
                return signerCertSecondary;
            } else {
                return signerCert;
            }
        }

        /// <summary>
        /// After storing, the non-null signer slots are passed to the security processor if one
        /// exists; ProcessSecuredMessage passes them again when it creates a new one.
        /// </summary>
        public void SetSignerCert(CertificateObject value) {
            if (signerCertType == 1) {
                signerCertSecondary = value;
            } else {
                signerCert = value;
            }
            if (securityProcessor != null) {
                EngineArrayList certs = new EngineArrayList();
                if (signerCert != null) certs.Add(signerCert);
                if (signerCertSecondary != null) certs.Add(signerCertSecondary);
                securityProcessor.ha(certs);
            }
        }

        public bool GetAcceptAnySignerCert() {
            return acceptAnySignerCert;
        }

        public void SetAcceptAnySignerCert(bool value) {
            acceptAnySignerCert = value;
        }

        /// <summary>
        /// ai and Pk read and write cmu, the receipt signing protocol choice used by
        /// GetReceiptSigningProtocol.
        /// </summary>
        public int ai() {
            return cmu;
        }

        public void Pk(int value) {
            cmu = value;
        }

        public byte[] GetRequestB() {
            return com;
        }

        /// <summary>
        /// New bytes reset processingStatus to the not-processed value and drop any old stream; a
        /// stream over the bytes is made only when they are non-empty, so empty input leaves cmh
        /// null and CmsOidNames will call ReadRequest.
        /// </summary>
        public void SetRequestB(byte[] value) {
            processingStatus = 32768;
            cmh = null;
            com = value != null ? value : um.X;
            if (com.Length > 0) {
                cmh = new MemoryInputStream(value);
            }
        }

        public EngineArrayList GetRequestHeaders() {
            return col;
        }

        /// <summary>
        /// Replacing the header list re-derives every header-based field at once through aT.
        /// </summary>
        public void Pm(EngineArrayList value) {
            col = value;
            aT();
        }

        public string GetRequestHeadersString() {
            return MimeHeaders.G(col);
        }

        /// <summary>
        /// Parses the text into the existing col, marks the message unprocessed and re-derives the
        /// header fields.
        /// </summary>
        public void SetRequestHeadersString(string value) {
            MimeHeaders.F(col, value);
            processingStatus = 32768;
            aT();
        }

        public string GetRequestedMICAlgorithms() {
            return Qp;
        }

        public string GetRequestedSignatureProtocol() {
            return QQ;
        }

        /// <summary>
        /// Returns the processingStatus bit field; 32768 means no data has been processed.
        /// </summary>
        public int GetScanResult() {
            return processingStatus;
        }

        public string GetSignatureType() {
            return signatureType;
        }

        public EngineArrayList GetAttachments() {
            return mimeParser.KU();
        }

        public EngineArrayList GetCEMDetails() {
            return cemHandler.S();
        }

        public void SetFirewall(FirewallSettings value) {
            transportSettings = value;
        }

        public FirewallSettings GetFirewall() {
            return transportSettings;
        }

        public string GetLogFilename() {
            return cng.o();
        }

        public void SetLogFilename(string value) {
            cng.w(value);
        }

        /// <summary>
        /// Hook for subclasses: StartLogging calls cng.w() when it returns true and cng.v()
        /// otherwise.
        /// </summary>
        protected internal virtual bool kW() {
            return false;
        }

        /// <summary>
        /// Resolves a name to text; returns false for names it does not handle so callers can fall
        /// back. CheckDuplicate uses "MessageId" to name its marker file. For MessageId one leading
        /// '&lt;' and one trailing '&gt;' are removed, the rest is hashed (HashLogNames) or passed
        /// to IEC.x, cached in cnd and optionally wrapped in braces: "&lt;abc@x&gt;" becomes "{" +
        /// IEC.x("abc@x") + "}". An empty id gives "NULL".
        /// </summary>
        public virtual bool Eg(TextBuilder writer, string name) {
            if (ibe160C.Pb.fq(name, "AS2From")) {
                writer.hg(cnb);
            } else if (ibe160C.Pb.fq(name, "MessageId")) {
                string id = cne;
                if (id == null || id.Length == 0) {
                    cnd = "NULL";
                } else {
                    // Only one bracket on each side is removed; an id without brackets is kept
                    // whole.
                    int start = 0;
                    if (id.Length > 0 && id[0] == '<') {
                        start++;
                    }
                    int end = id.Length;
                    if (id[end - 1] == '>') {
                        end--;
                    }
                    id = ibe160C.Pb.W(id, start, end);
                    if (hashLogNames) {
                        cnd = As2SenderEngine.PG(id);
                    } else {
                        cnd = IEC.x(id);
                    }
                }
                if (quoteEncodedMessageId) {
                    writer.hg("{" + cnd + "}");
                } else {
                    writer.hg(cnd);
                }
            } else if (ibe160C.Pb.fq(name, "CustomData")) {
                writer.hg(customData);
            } else {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Does nothing when cng.m() holds. Otherwise it opens the log through kW's choice and,
        /// with status logging on, writes As2SenderEngine.dB() and the client address to the .log
        /// output.
        /// </summary>
        private void StartLogging() {
            if (!cng.m()) {
                if (kW()) {
                    cng.w();
                } else {
                    cng.v();
                }
                if (e(cmp)) {
                    cng.e(".log", As2SenderEngine.dB());
                    HttpContext context = httpContext;
                    if (context != null) {
                        HttpRequest request = context.Request;
                        if (request != null) cng.e(".log", "IP: " + request.UserHostAddress + "\r\n");
                    }
                }
            }
        }

        /// <summary>
        /// Writes signature, encryption, compression, filename and attachment count, then the
        /// collected warnings, to .log; ParseRequest calls it from its finally block, so it runs on
        /// success and on failure.
        /// </summary>
        private void LogSummary() {
            if (e(cmp)) {
                if (signatureType != null && signatureType.Length > 0) {
                    cng.e(".log", "\r\nSignature: " + signatureType + "\r\n");
                }
                if (encryptionType != null && encryptionType.Length > 0) {
                    cng.e(".log", "\r\nEncryption: " + encryptionType + "\r\n");
                }
                if (cmw == 1) {
                    cng.e(".log", "\r\nCompression: Zlib\r\n");
                }
                if (fileName != null && fileName.Length > 0) {
                    cng.e(".log", "\r\nFilename: " + fileName + "\r\n");
                }
                if (mimeParser.KU().j() > 0) {
                    cng.e(".log", "\r\n\tWith " + mimeParser.KU().j() + " attachments.\r\n");
                }
                cng.e(".log", extraLogText);
            }
        }

        /// <summary>
        /// One message may go to both .err (errors option) and .log (status option).
        /// </summary>
        private void LogError(string message) {
            if (e(cmq)) {
                cng.e(".err", "\r\nERROR: " + message + "\r\n");
            }
            if (e(cmp)) {
                cng.e(".log", "\r\nERROR: " + message + "\r\n");
            }
        }

        private void WriteMdnLog() {
            ax();
        }

        /// <summary>
        /// With mdn logging on, writes the receipt headers, the um.acy separator and the receipt
        /// body to .mdn; cnh must be set by then.
        /// </summary>
        public void ax() {
            if (e(cmt)) {
                cng.e(".mdn", cnh.A());
                cng.o(".mdn", um.acy);
                cng.o(".mdn", cnh.w());
            }
        }

        public void SetRequestStream(EngineStream value) {
            cmh = value;
        }

        /// <summary>
        /// Reads from the captured ASP.NET request: with Z set the request's input stream is used
        /// as it is, otherwise an Ifx wrapper is built from the request. col is cleared before
        /// headers are copied so none linger from an earlier call, and any failure in this block
        /// becomes error 703. aT then refreshes the derived fields.
        /// </summary>
        public virtual void ReadRequest() {
            HttpContext context = httpContext;
            if (context == null) {
                throw new EdiEngineException(704, "There is not a current HTTP Context.");
            }
            HttpRequest request = context.Request;
            if (request == null) {
                throw new EdiEngineException(704, "There is no valid HTTP session from which to read a request.");
            }
            debugInfo += "[AS2Receiver] Reading request.\r\n";
            try {
                if (Z) {
                    cmh = (EngineStream)request.InputStream;
                } else {
                    cmh = (EngineStream)(Stream)new Ifx(request);
                }
                col.Clear();
                NameValueCollection headers = request.Headers;
                string[] names = headers.AllKeys;
                for (int i = 0; i < names.Length; i++) {
                    string name = names[i];
                    string value = headers.Get(name);
                    col.Add(new HeaderField(name, value));
                }
            } catch (Exception ex) {
                throw new EdiEngineException(ex, 703, EdiEngineException.G(ex));
            }
            aT();
            debugInfo += "[AS2Receiver] Finished reading request.\r\n";
        }

        private string GetHeader(string name) {
            return tO.S(col, name);
        }

        private bool HasHeader(string name) {
            return MimeHeaders.G(col, name);
        }

        /// <summary>
        /// Re-derives header fields from col. Example: Disposition-Notification-Options
        /// "signed-receipt-protocol=optional, pkcs7-signature; signed-receipt-micalg=optional,
        /// sha-256" gives QQ "optional, pkcs7-signature", cut at the ';', and Qp "optional,
        /// sha-256", which runs to the end.
        /// </summary>
        protected internal void aT() {
            // AS2 identity fields are taken only when a header name is configured; with an empty
            // pX they keep their earlier values.
            if (!pX.Equals("")) {
                cnb = As2SenderEngine.PY(GetHeader(pX));
                cnc = As2SenderEngine.PY(GetHeader(pQ));
                f = GetHeader(pp);
            }
            cne = GetHeader("Message-Id");
            cnf = GetHeader("Disposition-Notification-To");
            z = GetHeader("Receipt-delivery-option");
            QX = GetHeader("Subject");
            contentType = GetHeader("Content-Type");
            string options = GetHeader("Disposition-Notification-Options");
            QQ = ExtractParameter(options, 0, "signed-receipt-protocol=", ";\r");
            Qp = ExtractParameter(options, 0, "signed-receipt-micalg=", ";\r");
            QY = GetHeader("EDIINT-Features");
        }

        /// <summary>
        /// Setting dispatcher: each branch matches a name with setting.w; when setting.r() holds it
        /// returns the current value as text, otherwise it stores a value taken from the setting.
        /// Branches that also require setting.r() give no match otherwise, so such names then reach
        /// base.cs, as do unmatched names. A handled store returns an empty string.
        /// </summary>
        protected internal override string cs(qz setting) {
            if (setting.w("AcceptAnySignerCert")) {
                if (setting.r()) return "" + GetAcceptAnySignerCert();
                SetAcceptAnySignerCert(setting.x());
            } else if (setting.w("AcceptAnySSLServerCert") || setting.w("AcceptAnyServerCert")) {
                if (setting.r()) return "" + acceptAnyServerCert;
                acceptAnyServerCert = setting.x();
            } else if (setting.w("AssumeEncrypted")) {
                if (setting.r()) return "" + E;
                E = setting.x();
            } else if (setting.w("AssumeSigned")) {
                if (setting.r()) return "" + h;
                h = setting.x();
            } else if (setting.w("AsyncMDNClientAuth")) {
                if (setting.r()) return "" + asyncMdnClientAuth;
                asyncMdnClientAuth = setting.x();
            } else if (setting.w("User")) {
                if (setting.r()) return user;
                user = setting.j();
            } else if (setting.w("Password")) {
                if (setting.r()) return password;
                password = setting.j();
            } else if (setting.w("AuthScheme")) {
                if (setting.r()) return "" + authScheme;
                authScheme = setting.m();
            } else if (setting.w("MaxParts")) {
                if (setting.r()) return "" + mimeParser.G();
                mimeParser.q(setting.m());
            } else if (setting.w("AS2Version") || setting.w("AS2VersionOutgoing")) {
                if (setting.r()) return GetAS2Version();
                SetAS2Version(setting.j());
            } else if (setting.w("AS2VersionIncoming") && setting.r()) {
                return GetAS2VersionIncoming();
            } else if (setting.w("data-dir")) {
                // data-dir is stored whatever setting.r() gives, and debuginfo always returns the
                // accumulated debug text.
                dataDir = setting.j();
            } else if (setting.w("debuginfo")) {
                return debugInfo;
            } else if (setting.w("DecodeQuotedPrintable")) {
                if (setting.r()) return "" + decodeQuotedPrintable;
                decodeQuotedPrintable = setting.x();
            } else if (setting.w("EncryptionAlgorithm") && setting.r()) {
                return ContentEncryptionAlgorithms.H(GetEncryptionAlgorithm());
            } else if (setting.w("EncryptionPaddingScheme") && setting.r()) {
                return GetEncryptionPaddingScheme();
            } else if (setting.w("EncryptionType") && setting.r()) {
                return GetEncryptionType();
            } else if (setting.w("ErrorProcessingFlags")) {
                if (setting.r()) return "" + GetErrorProcessingFlags();
                SetErrorProcessingFlags(setting.m());
            } else if (setting.w("ErrorReportingFlags")) {
                if (setting.r()) return "" + GetErrorReportingFlags();
                SetErrorReportingFlags(setting.m());
            } else if (setting.w("FileName") && setting.r()) {
                return fileName;
            } else if (setting.w("InSitu-Archive-Dir")) {
                inSituArchiveDir = setting.j();
            } else if (setting.w("InSitu-Log-Dir")) {
                inSituLogDir = setting.j();
            } else if (setting.w("InSitu-MyId")) {
                inSituMyId = setting.j();
            } else if (setting.w("InSitu-Payload-Dir")) {
                inSituPayloadDir = setting.j();
            } else if (setting.w("InSitu-Request-Dir")) {
                inSituRequestDir = setting.j();
                cpb = new ICz();
            } else if (setting.w("InSitu-Status-Dir")) {
                inSituStatusDir = setting.j();
            } else if (setting.w("LogOptions")) {
                if (setting.r()) return GetLogOptions();
                // Stored lower-cased so it matches the lower-case names that e() looks for.
                SetLogOptions(setting.j().ToLower());
            } else if (setting.w("MDNMessageId")) {
                if (setting.r()) return GetMDNMessageId();
                SetMDNMessageId(setting.U());
            } else if (setting.w("MDNMICAlgorithm")) {
                if (setting.r()) return "" + GetMDNMICAlgorithm();
                SetMDNMICAlgorithm(setting.m());
            } else if (setting.w("MDNReportingUA")) {
                if (setting.r()) return GetMDNReportingUA();
                SetMDNReportingUA(setting.U());
            } else if (setting.w("MDNSendingMode")) {
                if (setting.r()) return "" + GetMDNSendingMode();
                SetMDNSendingMode(setting.m());
            } else if (setting.w("MDNWarning")) {
                if (setting.r()) return GetMDNWarning();
                SetMDNWarning(setting.U());
            } else if (setting.w("ProcessingError")) {
                // Reads as true when any status bit is set; storing true adds bit 128, storing
                // false clears every bit, so the receipt reports success unless another bit is set
                // later.
                if (setting.r()) return "" + (processingStatus != 0);
                if (setting.x()) {
                    processingStatus |= 128;
                } else {
                    processingStatus = 0;
                }
            } else if (setting.w("ProcessMIMEHeaders")) {
                if (setting.r()) return "" + processMimeHeaders;
                processMimeHeaders = setting.x();
            } else if (setting.w("RequireAS2To")) {
                if (setting.r()) return requiredAS2To;
                requiredAS2To = setting.j();
            } else if (setting.w("ReceiptSigningProtocol")) {
                if (setting.r()) return "" + ai();
                Pk(setting.m());
            } else if (setting.w("RequestFile")) {
                if (setting.r()) return "" + cmn;
                cmn = setting.j();
            } else if (setting.w("RequestedMICAlgorithms") && setting.r()) {
                return GetRequestedMICAlgorithms();
            } else if (setting.w("RequestedSignatureProtocol") && setting.r()) {
                return GetRequestedSignatureProtocol();
            } else if (setting.w("RequireEncrypt")) {
                if (setting.r()) return "" + requireEncrypt;
                requireEncrypt = setting.x();
            } else if (setting.w("RequireSign")) {
                if (setting.r()) return "" + requireSign;
                requireSign = setting.x();
            } else if (setting.w("RequireOAEP")) {
                if (setting.r()) return "" + requireOaep;
                requireOaep = setting.x();
            } else if (setting.w("RequirePSS")) {
                if (setting.r()) return "" + requirePss;
                requirePss = setting.x();
            } else if (setting.w("SenderSignatureAlgorithm")) {
                if (setting.r()) return GetSenderSignatureAlgorithm();
                SetSenderSignatureAlgorithm(setting.j());
            } else if (setting.w("SenderSignatureScheme") && setting.r()) {
                return GetSenderSignatureScheme();
            } else if (setting.w("SignatureType") && setting.r()) {
                return GetSignatureType();
            } else if (setting.w("SignWithSecondary")) {
                if (setting.r()) return "" + signWithSecondary;
                signWithSecondary = setting.x();
            } else if (setting.w("SMTPFrom")) {
                if (setting.r()) return smtpFrom;
                smtpFrom = setting.j();
            } else if (setting.w("SMTPServer")) {
                if (setting.r()) return smtpServer;
                smtpServer = setting.j();
            } else if (setting.w("SMTPSubject") || setting.w("ResponseSubject")) {
                if (setting.r()) return responseSubject;
                responseSubject = setting.j();
            } else if (setting.w("UseCryptoAPI")) {
                if (setting.r()) return "" + useCryptoApi;
                useCryptoApi = setting.x();
            } else if (setting.w("UseStatusCodeOnly")) {
                if (setting.r()) return "" + useStatusCodeOnly;
                useStatusCodeOnly = setting.x();
            } else if (setting.w("DecodeTempDirectory")) {
                if (setting.r()) return decodeTempDirectory;
                decodeTempDirectory = setting.j();
            } else if (setting.w("CloseStreamAfterProcessing")) {
                if (setting.r()) return "" + coq;
                coq = setting.x();
            } else if (setting.w("BufferRequest")) {
                if (setting.r()) return "" + Z;
                Z = setting.x();
            } else if (setting.w("EncodedMessageId")) {
                if (setting.r()) return "" + cnd;
                cnd = setting.j();
            } else if (setting.w("HashLogNames")) {
                if (setting.r()) return "" + hashLogNames;
                hashLogNames = setting.x();
            } else if (setting.w("QuoteEncodedMessageId")) {
                if (setting.r()) return "" + quoteEncodedMessageId;
                quoteEncodedMessageId = setting.x();
            } else if (setting.w("DetectDuplicates")) {
                if (setting.r()) return "" + detectDuplicates;
                detectDuplicates = setting.x();
            } else if (setting.w("DetectDuplicatesFolder")) {
                if (setting.r()) return detectDuplicatesFolder;
                detectDuplicatesFolder = setting.U();
            } else if (setting.w("WarnOnMDNFailure")) {
                if (setting.r()) return "" + warnOnMdnFailure;
                warnOnMdnFailure = setting.x();
            } else if (setting.w("NormalizeMIC")) {
                if (setting.r()) return "" + normalizeMic;
                normalizeMic = setting.x();
            } else if (setting.w("LogDebug")) {
                if (setting.r()) return "" + cng.hV();
                cng.x(setting.x());
            } else if (setting.w("LogHeadersToSeparateFile")) {
                if (setting.r()) return "" + logHeadersSeparately;
                logHeadersSeparately = setting.x();
            } else if (setting.w("LogFilename")) {
                if (setting.r()) return GetLogFilename();
                SetLogFilename(setting.U());
            } else if (setting.w("ETag") && setting.r()) {
                string etag = GetETag();
                return etag == null ? "" : etag;
            } else if (setting.w("CEMCertDir")) {
                if (setting.r()) return GetCEMCertDir();
                SetCEMCertDir(setting.j());
            } else if (setting.w("InvalidFilenameMDNAction")) {
                if (setting.r()) return "" + invalidFilenameMdnAction;
                invalidFilenameMdnAction = setting.m();
            } else if (setting.w("SignerCertType")) {
                if (setting.r()) return "" + signerCertType;
                signerCertType = setting.m();
            } else if (setting.w("CertificateType")) {
                if (setting.r()) return "" + certificateType;
                certificateType = setting.m();
            } else if (setting.w("SSLAcceptServerCertType")) {
                if (setting.r()) return "" + sslAcceptServerCertType;
                sslAcceptServerCertType = setting.m();
            } else if (setting.w("RequestType") && setting.r()) {
                return "" + requestType;
            } else if (setting.w("CEMRequestId") && setting.r()) {
                return cemHandler.w();
            } else if (setting.w("CustomData")) {
                if (setting.r()) return customData;
                customData = setting.U();
            } else if (setting.w("OverwriteCEMCerts")) {
                if (setting.r()) return "" + overwriteCemCerts;
                overwriteCemCerts = setting.x();
            } else if (setting.w("MDNDisposition")) {
                if (setting.r()) return mdnDisposition;
                mdnDisposition = setting.j();
            } else if (setting.w("FilenameSource")) {
                if (setting.r()) return "" + filenameSource;
                filenameSource = setting.m();
            } else if (setting.w("ProxyAuthorization") || setting.w("ProxyAuthScheme") || setting.w("ProxyPassword") || setting.w("ProxyPort") || setting.w("ProxyServer") || setting.w("ProxySSL") || setting.w("ProxyUser") || setting.w("FirewallData") || setting.w("InBufferSize") || setting.w("OutBufferSize") || setting.w("SSLEnabledProtocols") || setting.w("UseIPv6") || setting.w("FollowRedirects") || setting.w("UserAgent") || setting.w("UsePlatformHTTPClient") || setting.w("HttpVersion") || setting.w("ReuseSSLSession") || setting.w("SSLCipherStrength") || setting.w("SSLIncludeCertChain") || setting.w("SSLSecurityFlags") || setting.w("SSLEnabledCipherSuites") || setting.w("TLS12SignatureAlgorithms") || setting.w("TLS12SupportedGroups") || setting.w("TLS13SupportedGroups") || setting.w("TLS13KeyShareGroups") || setting.w("TLS13SignatureAlgorithms")) {
                httpClient.cs(setting);
            } else if (setting.w("AsyncMDNTimeout")) {
                if (setting.r()) return "" + httpClient.GetTimeout();
                httpClient.SetTimeout(setting.m());
            } else if (setting.w("From")) {
                if (setting.r()) return httpClient.jo();
                httpClient.Pz(setting.U());
            } else if (setting.w("WrapDigestInfo")) {
                if (setting.r()) return "" + wrapDigestInfo;
                wrapDigestInfo = setting.x();
            } else if (setting.w("UseOldRSA")) {
                if (setting.r()) return "" + useOldRsa;
                useOldRsa = setting.x();
            } else if (setting.w("UsePSS")) {
                if (setting.r()) return "" + usePss;
                usePss = setting.x();
            } else if (setting.w("CheckRSADigestInfo")) {
                if (setting.r()) return "" + checkRsaDigestInfo;
                checkRsaDigestInfo = setting.x();
            } else if (setting.w("AlternateCharsetNames")) {
                if (setting.r()) return "" + alternateCharsetNames;
                alternateCharsetNames = setting.j();
            } else if (setting.w("UsePrintWriter")) {
                if (setting.r()) return "" + usePrintWriter;
                usePrintWriter = setting.x();
            } else if (setting.w("AcceptAnyHashAlgorithm")) {
                if (setting.r()) return "" + acceptAnyHashAlgorithm;
                acceptAnyHashAlgorithm = setting.x();
            } else if (setting.w("RequiredSignatureAlgorithms")) {
                if (setting.r()) return "" + requiredSignatureAlgorithms;
                requiredSignatureAlgorithms = setting.j();
            } else if (setting.w("ProcessChunkedEncoding")) {
                if (setting.r()) return "" + processChunkedEncoding;
                processChunkedEncoding = setting.x();
            } else if (setting.w("SignerCACert")) {
                // Reads return an empty string. A value starting with '+' adds Pb.fE(certPath, 1)
                // to the list; any other value replaces the whole list.
                if (setting.r()) return "";
                string certPath = setting.U();
                if (certPath.StartsWith("+")) {
                    signerCACerts.Add(ibe160C.Pb.fE(certPath, 1));
                } else {
                    signerCACerts.Clear();
                    signerCACerts.Add(certPath);
                }
            } else {
                return base.cs(setting);
            }
            return "";
        }

        /// <summary>
        /// sslAcceptServerCertType 1 writes the alternate slot; FireSSLServerAuthentication
        /// consults both slots.
        /// </summary>
        public void SetSSLAcceptServerCert(CertificateObject value) {
            if (sslAcceptServerCertType == 1) {
                sslAcceptServerCertAlt = value;
            } else {
                sslAcceptServerCert = value;
            }
        }

        public CertificateObject GetSSLAcceptServerCert() {
            if (sslAcceptServerCertType == 1) {
                return sslAcceptServerCertAlt;
            } else {
                return sslAcceptServerCert;
            }
        }

        public string GetRestartDirectory() {
            return restartDirectory;
        }

        public void SetRestartDirectory(string value) {
            restartDirectory = value;
        }

        /// <summary>
        /// Builds a profile from the given text and applies it through ApplyProfile.
        /// </summary>
        public void SetTPInfo(string value) {
            IEC profile = new IEC(null, this);
            profile.Ka(value);
            ApplyProfile(profile);
        }

        /// <summary>
        /// These notifications are accepted and ignored; nothing reaches eventSink.
        /// </summary>
        public void cg(int code, string message) {
        }

        public void FireConnectionStatus(string connectionEvent, int statusCode, string description) {
        }

        public void ch(int code, string message) {
        }

        public void FireEndTransfer(int direction) {
        }

        /// <summary>
        /// Forwards to the event sink when there is one; otherwise the error is dropped.
        /// </summary>
        public override void FireError(int code, string description) {
            if (eventSink != null) {
                eventSink.FireError(code, description);
            }
        }

        /// <summary>
        /// Forwards a CEM request id and the sender's AS2 name; ProcessCertExchange calls it for
        /// request kind 1.
        /// </summary>
        public void U(string requestId, string sender) {
            if (eventSink != null) {
                eventSink.FireCEMRequest(requestId, sender);
            }
        }

        /// <summary>
        /// Forwards a CEM response the same way, for request kind 2.
        /// </summary>
        public void K(string requestId, string sender) {
            if (eventSink != null) {
                eventSink.FireCEMResponse(requestId, sender);
            }
        }

        /// <summary>
        /// Reports a payload filename to the sink, which may change the duplicate flag through the
        /// one-element array. Nothing more happens for CEM messages or action 0. Action 1 turns the
        /// first of duplicate, illegal or empty, in that order, into an MDN warning; action 2 sets
        /// bit 256, 512 or 1024 and throws tb 776, 777 or 778 unless that bit is set in
        /// errorProcessingFlags. Example: action 2, duplicate, errorProcessingFlags 0 gives status
        /// | 256 and error 776.
        /// </summary>
        public void I(string name, string detail, bool isEmpty, bool isIllegal, bool isDuplicate) {
            bool[] duplicateFlag = new bool[] { isDuplicate };
            cN(name, detail, duplicateFlag);
            isDuplicate = duplicateFlag[0];
            if (isCertExchange || invalidFilenameMdnAction == 0) {
                return;
            }
            if (invalidFilenameMdnAction == 1) {
                if (isDuplicate) {
                    SetMDNWarning("Duplicate-filename-encountered, unique filename generated");
                    if (e(cmp)) {
                        cng.e(".log", "Duplicate document detected, unique filename generated.\r\n");
                    }
                } else if (isIllegal) {
                    SetMDNWarning("Illegal filename, unique filename generated");
                    if (e(cmp)) {
                        cng.e(".log", "Illegal filename, unique filename generated.\r\n");
                    }
                } else if (isEmpty) {
                    SetMDNWarning("Filename for payload not provided, unique filename generated");
                    if (e(cmp)) {
                        cng.e(".log", "Filename for payload not provided, unique filename generated.\r\n");
                    }
                }
            } else if (invalidFilenameMdnAction == 2) {
                if (isDuplicate) {
                    processingStatus = processingStatus | 256;
                    if ((errorProcessingFlags & 256) == 0) {
                        throw new tb(776, "Duplicate filename.");
                    }
                } else if (isIllegal) {
                    processingStatus = processingStatus | 512;
                    if ((errorProcessingFlags & 512) == 0) {
                        throw new tb(777, "Do not accept illegal filename.");
                    }
                } else if (isEmpty) {
                    processingStatus = processingStatus | 1024;
                    if ((errorProcessingFlags & 1024) == 0) {
                        throw new tb(778, "Do not accept empty filename.");
                    }
                }
            }
        }

        public void cN(string name, string detail, bool[] isDuplicate) {
            if (eventSink != null) {
                eventSink.FireEDIDataInfo(name, detail, isDuplicate);
            }
        }

        public void ch(string issuer, string serialNumber, string algorithm) {
            if (eventSink != null) {
                eventSink.FireRecipientInfo(issuer, serialNumber, algorithm);
            }
        }

        /// <summary>
        /// Forwards signer certificate details and then refreshes the processor's signer list,
        /// which needs securityProcessor to be set; with no sink neither happens.
        /// </summary>
        public void cY(string issuer, string serialNumber) {
            if (eventSink != null) {
                eventSink.FireSignerCertInfo(issuer, serialNumber);
                UpdateSignerCerts();
            }
        }

        public void FireHeader(string field, string value) {
        }

        public void M(int code, string name, string value) {
        }

        public void ck(string location, bool[] accept) {
        }

        public void O(string name, string value, string domain, string path, string expires, bool secure) {
        }

        public void FireStartTransfer(int direction) {
        }

        public void W(string statusLine, int statusCode, string description) {
        }

        public void FireTransfer(int direction, long bytesTransferred, int percentDone, byte[] text) {
        }

        public void FireSSLStatus(string message) {
            if (eventSink != null) {
                eventSink.FireSSLStatus(message);
            }
        }

        /// <summary>
        /// Presets accept[0] when Pb.Z holds for the presented encoded certificate and the pW() of
        /// either configured accept certificate; the sink, if any, sees the preset value and may
        /// change it. acceptAnyServerCert is applied separately on the HTTP client.
        /// </summary>
        public void FireSSLServerAuthentication(byte[] certEncoded, string certSubject, string certIssuer, string status, bool[] accept) {
            if (sslAcceptServerCert != null && ibe160C.Pb.Z(certEncoded, sslAcceptServerCert.pW())) {
                accept[0] = true;
            }
            if (!accept[0] && sslAcceptServerCertAlt != null && ibe160C.Pb.Z(certEncoded, sslAcceptServerCertAlt.pW())) {
                accept[0] = true;
            }
            if (eventSink != null) {
                eventSink.FireSSLServerAuthentication(certEncoded, certSubject, certIssuer, status, accept);
            }
        }

        public void Eh(string logType, byte[] data) {
            if (eventSink != null) eventSink.FireLog(logType, data);
        }

        /// <summary>
        /// Sends an already built receipt. URL, receipt body and header text are all required, else
        /// error 772. A URL starting with "http" in any case is posted with the HTTP client, one
        /// starting with lower-case "mailto:" is mailed over SMTP, and anything else gives error
        /// 702.
        /// </summary>
        public void SendAsyncMDN(string url, byte[] receipt, string headers) {
            if (url == null) {
                throw new EdiEngineException(772, "Could not send Async MDN: you must specify the URL.");
            }
            if (receipt == null || receipt.Length == 0) {
                throw new EdiEngineException(772, "Could not send Async MDN: you must specify the receipt to be sent.");
            }
            if (headers == null || headers.Length == 0) {
                throw new EdiEngineException(772, "Could not send Async MDN: you must specify the receipt headers to be sent.");
            }
            if (url.ToLower().StartsWith("http")) {
                try {
                    if (httpClient == null) {
                        // The client is rebuilt from adf when it is null.
                        httpClient = CreateHttpClient(this, adf);
                    }
                    ((um)httpClient).Config("RecordToFile=" + base.Config("RecordToFile"));
                    // Credentials are set only when a user name is configured; authScheme and
                    // password go with it.
                    if (user != null && !ibe160C.Pb.fq(user, "")) {
                        httpClient.Pn(authScheme);
                        httpClient.Pw(user);
                        httpClient.Pi(password);
                    }
                    httpClient.Tz(acceptAnyServerCert);
                    httpClient.Tm(sslAcceptServerCert);
                    httpClient.cR(sslCert);
                    httpClient.Bx(transportSettings);
                    try {
                        // A Date header is appended; if its value cannot be produced the headers
                        // are sent without it.
                        headers = headers + "Date: " + As2SenderEngine.dG() + "\r\n";
                    } catch (Exception) {
                    }
                    httpClient.km(headers);
                    httpClient.Pj(receipt);
                } catch (Exception ex) {
                    throw new EdiEngineException(762, "Could not configure asynchronous post: " + EdiEngineException.G(ex));
                }
                try {
                    httpClient.y(url);
                } catch (Exception ex) {
                    throw new EdiEngineException(762, "Unable to post asynchronous receipt: " + EdiEngineException.G(ex));
                }
            } else if (url.StartsWith("mailto:")) {
                // Mail delivery needs both SMTPServer and SMTPFrom; missing either gives error
                // 761.
                if (smtpServer.Equals("")) {
                    throw new EdiEngineException(761, "Could not mail asynchronous receipt: you must specify a mail server.");
                }
                if (smtpFrom.Equals("")) {
                    throw new EdiEngineException(761, "Could not mail asynchronous receipt: you must specify smtpFrom.");
                }
                try {
                    // 7 is the length of "mailto:", so the recipient is taken from after that
                    // prefix.
                    string recipient = ibe160C.Pb.fE(url, 7);
                    SmtpEngine mailer = new SmtpEngine(null, this);
                    mailer.BQ(smtpServer);
                    mailer.SetFrom(smtpFrom);
                    mailer.SetOtherHeaders(headers);
                    mailer.SetMessageB(receipt);
                    mailer.SetSendTo(recipient);
                    mailer.Send();
                } catch (EdiEngineException ex) {
                    throw new EdiEngineException(761, "Could not mail asynchronous receipt: " + ex.w());
                }
            } else {
                throw new EdiEngineException(702, "Unrecognized value for ReceiptDeliveryOption: " + z);
            }
        }

        /// <summary>
        /// Delivers the outcome of a parse. With no receipt requested (cnf empty) or an
        /// asynchronous one (z set), the HTTP request is first answered with 200 OK unless already
        /// answered; the receipt is logged; then a synchronous receipt is written as the HTTP
        /// response, or an asynchronous one is sent with SendAsyncMDN. Delivery errors are logged
        /// and held, the InSitu report runs if active, and the held error is thrown last.
        /// </summary>
        public virtual void SendResponse() {
            EdiEngineException failure = null;
            bool acknowledge = false;
            if (ibe160C.Pb.Dp(cnf)) {
                if (e(cmp)) {
                    if (alreadyAcknowledged) {
                        cng.e(".log", "Request was already acknowledged. No response to send.\r\n");
                    } else {
                        cng.e(".log", "200 OK returned to client (no receipt requested).\r\n");
                    }
                }
                acknowledge = !alreadyAcknowledged;
            }
            if (!z.Equals("")) {
                if (e(cmp)) {
                    if (alreadyAcknowledged) {
                        cng.e(".log", "200 OK already returned to client.\r\nAsynchronous receipt to " + z + " requested.\r\n");
                    } else {
                        cng.e(".log", "200 OK returned to client.\r\nAsynchronous receipt to " + z + " requested.\r\n");
                    }
                }
                acknowledge = !alreadyAcknowledged;
            }
            if (acknowledge) {
                AckRequest();
            }
            // Logged before delivery, so the .mdn log holds the receipt even when sending fails.
            WriteMdnLog();
            // Synchronous case: a receipt is requested with no delivery option. The receipt's own
            // headers become response headers and its body the response body, with a matching
            // Content-Length.
            if (!cnf.Equals("") && z.Equals("")) {
                HttpContext context = httpContext;
                if (context == null) {
                    throw new EdiEngineException(721, "There is no HTTP environment in which to send a response.");
                }
                HttpResponse response = context.Response;
                if (response == null) {
                    throw new EdiEngineException(721, "There is no HTTP session in which to send a response.");
                }
                if (cnh == null) {
                    throw new EdiEngineException(705, "There is no receipt to send.");
                }
                try {
                    MimeHeaders receiptHeaders = new MimeHeaders();
                    receiptHeaders.m(cnh.A());
                    receiptHeaders.K();
                    for (int i = 0; i < receiptHeaders.x(); i++) {
                        response.AddHeader(receiptHeaders.F(i), receiptHeaders.H(i));
                    }
                    response.AddHeader("Content-Length", "" + cnh.w().Length);
                    response.BinaryWrite(cnh.w());
                    response.Flush();
                    try {
                        context.ApplicationInstance.CompleteRequest();
                    } catch (Exception ex) {
                        // With WarnOnMDNFailure the problem goes to .wrn; otherwise LogError
                        // records it.
                        if (warnOnMdnFailure) cng.e(".wrn", "Error in closing response: " + ex.Message); else LogError("Error in closing response: " + ex.Message);
                    }
                } catch (Exception ex) {
                    if (warnOnMdnFailure) {
                        if (e(cmq)) cng.e(".wrn", EdiEngineException.G(ex));
                    } else LogError(EdiEngineException.G(ex));
                    if (ex is EdiEngineException) {
                        failure = (EdiEngineException)ex;
                    } else {
                        failure = new EdiEngineException(ex, 771, "Cannot send response: " + EdiEngineException.G(ex));
                    }
                }
            } else if (!cnf.Equals("") && !z.Equals("")) {
                try {
                    SendAsyncMDN(z, cnh.w(), cnh.A());
                    if (e(cmp)) {
                        cng.e(".log", "Asynchronous receipt delivered successfully.\r\n");
                    }
                } catch (Exception ex) {
                    string message = "FAILURE delivering asynchronous receipt: " + EdiEngineException.G(ex);
                    // Debug text and the stack trace go to .debug when status logging is on; the
                    // failure itself goes to .log and to .wrn or .err.
                    if (e(cmp)) cng.e(".debug", debugInfo);
                    if (e(cmp)) cng.e(".debug", ex.StackTrace);
                    if (e(cmp)) {
                        cng.e(".log", message);
                    }
                    if (e(cmq)) {
                        cng.e(warnOnMdnFailure ? ".wrn" : ".err", message);
                    }
                    if (ex is EdiEngineException) {
                        failure = (EdiEngineException)ex;
                    } else {
                        failure = new EdiEngineException(ex, 771, "Exception: " + EdiEngineException.G(ex));
                    }
                }
            }
            // kl runs whether or not delivery failed, receiving the held error or null.
            if (cpa != null) {
                kl(failure);
            } else {
                debugInfo += "[AS2Receiver] Not doing InSitu currently.\r\n";
            }
            if (failure != null) {
                throw failure;
            }
        }

        /// <summary>
        /// Finds name case-insensitively from startIndex and returns the text up to the nearest of
        /// any terminators character, or to the end. Example: text "multipart/signed;
        /// protocol=\"application/pkcs7-signature\"", name "protocol=\"" and terminator "\"" give
        /// application/pkcs7-signature. Returns "" when the name is absent.
        /// </summary>
        private static string ExtractParameter(string text, int startIndex, string name, string terminators) {
            int index = text.ToLower().IndexOf(name.ToLower(), startIndex);
            if (index == -1) {
                return "";
            }
            int valueStart = index + name.Length;
            int valueEnd = text.Length;
            for (int i = 0; i < terminators.Length; i++) {
                int position = text.IndexOf(terminators[i], valueStart);
                if (position != -1 && valueEnd > position) {
                    valueEnd = position;
                }
            }
            return ibe160C.Pb.W(text, valueStart, valueEnd);
        }

        /// <summary>
        /// Answers a restart probe with status 200 and a Content-Length equal to the bytes already
        /// stored, with no body; errors while setting the response become 771. Removing
        /// Accept-Encoding from the request headers is attempted and any failure ignored.
        /// </summary>
        private void SendContentLengthResponse(long length) {
            HttpContext context = httpContext;
            if (context == null) {
                throw new EdiEngineException(721, "There is no HTTP environment in which to send a response.");
            }
            try {
                context.Request.Headers.Remove("Accept-Encoding");
            } catch {
            }
            HttpResponse response = context.Response;
            if (response == null) {
                throw new EdiEngineException(721, "There is no HTTP session in which to send a response.");
            }
            try {
                response.StatusCode = 200;
                response.AddHeader("Content-Length", "" + length);
                try {
                    context.ApplicationInstance.CompleteRequest();
                } catch (Exception ex) {
                    LogError("Error in closing response: " + ex.Message);
                }
            } catch (Exception ex) {
                throw new EdiEngineException(771, EdiEngineException.G(ex));
            }
        }

        /// <summary>
        /// Returns most fields to their initial values and rebuilds the MIME parser and HTTP client
        /// from adf. The event sink, certificateType, signerCertType, sslAcceptServerCertType,
        /// rolloverCert, cemCertDir, detectDuplicatesFolder, customData, mdnDisposition and
        /// invalidFilenameMdnAction are not touched and keep their values.
        /// </summary>
        public virtual void Reset() {
            requireSign = false;
            requireEncrypt = false;
            requirePss = false;
            requireOaep = false;
            useStatusCodeOnly = false;
            decodeQuotedPrintable = true;
            decodeTempDirectory = "";
            encryptionAlgorithm = "";
            encryptionPaddingScheme = "";
            incomingDirectory = "";
            extraLogText = "";
            mdnMessageId = null;
            requiredAS2To = "";
            restartDirectory = "";
            cmh = null;
            o = null;
            c = false;
            asyncMdnClientAuth = false;
            user = "";
            password = "";
            authScheme = 0;
            cml = true;
            E = false;
            h = false;
            cmn = "";
            logOptions = cmo;
            s = 0;
            cmu = 0;
            cmv = 0;
            cmw = 0;
            mic = null;
            isMultipartRelated = false;
            cna = "1.2";
            cnb = "";
            cnc = "";
            f = "";
            cnd = "";
            cne = "";
            cnf = "";
            z = "";
            QX = "";
            QQ = "";
            Qp = "";
            QU = "";
            Qw = "";
            // The log writer is reset and its directory and filename cleared, so logging must be
            // configured again after Reset.
            cng.w();
            cng.U("");
            cng.o("");
            cnh = null;
            mdnHeaderNames = new EngineArrayList();
            mdnHeaderValues = new EngineArrayList();
            mdnWarning = "";
            mdnReportingUA = "";
            errorProcessingFlags = 0;
            errorReportingFlags = 0;
            processingStatus = 32768;
            acceptAnySignerCert = false;
            primaryCert = null;
            typeOneCert = null;
            typeTwoCert = null;
            secondaryCert = null;
            signerCert = null;
            signerCertSecondary = null;
            sslCert = null;
            sslAcceptServerCert = null;
            sslAcceptServerCertAlt = null;
            acceptAnyServerCert = false;
            signWithSecondary = false;
            processMimeHeaders = true;
            hashLogNames = false;
            detectDuplicates = false;
            warnOnMdnFailure = false;
            encryptionType = "";
            signatureType = "";
            fileName = "";
            payloadFileName = "";
            ediData = new Ivx();
            dataDir = null;
            contentType = "";
            responseSubject = "Message Disposition Notification";
            smtpServer = "";
            smtpFrom = "";
            debugInfo = "";
            inSituMyId = "";
            inSituRequestDir = "";
            inSituLogDir = "";
            inSituStatusDir = "";
            inSituArchiveDir = "";
            inSituPayloadDir = "";
            col = new EngineArrayList();
            com = um.X;
            alreadyAcknowledged = false;
            useCryptoApi = false;
            pX = "AS2-From";
            pQ = "AS2-To";
            pp = "AS2-Version";
            pY = "EDIINT-Features";
            coq = true;
            Z = true;
            transportSettings = new FirewallSettings();
            httpClient = null;
            mimeParser = null;
            securityProcessor = null;
            normalizeMic = false;
            mimeParser = new Ifg(adf);
            httpClient = CreateHttpClient(this, adf);
            signerCACerts.Clear();
        }

        /// <summary>
        /// Sends a plain 200 reply when no synchronous receipt is due, that is when no receipt was
        /// requested or delivery is asynchronous; with a synchronous request it does nothing. The
        /// body is "200 OK", six bytes to match Content-Length 6, or empty with useStatusCodeOnly.
        /// alreadyAcknowledged is set in a finally block, so a failed reply still counts and
        /// SendResponse will not try again.
        /// </summary>
        public void AckRequest() {
            if (!(cnf != null && cnf.Length > 0) || !z.Equals("")) {
                HttpContext context = httpContext;
                if (context == null) {
                    throw new EdiEngineException(721, "There is no HTTP environment in which to send a response.");
                }
                HttpResponse response = context.Response;
                if (response == null) {
                    throw new EdiEngineException(721, "There is no HTTP session in which to send a response.");
                }
                if (e(cmp)) {
                    if (ibe160C.Pb.Dp(cnf)) {
                        cng.e(".log", "200 OK returned to client (no receipt requested).\r\n");
                    } else if (!z.Equals("")) {
                        cng.e(".log", "200 OK returned to client.\r\nAsynchronous receipt to " + z + " requested.");
                    }
                }
                try {
                    try {
                        response.StatusCode = 200;
                        if (!useStatusCodeOnly) {
                            response.AddHeader("Content-Length", "6");
                            response.Write("200 OK");
                        } else {
                            response.AddHeader("Content-Length", "0");
                        }
                        response.Flush();
                        try {
                            context.ApplicationInstance.CompleteRequest();
                        } catch (Exception ex) {
                            LogError("Error in closing response: " + ex.Message);
                        }
                    } catch (Exception ex) {
                        throw new EdiEngineException(771, EdiEngineException.G(ex));
                    }
                } finally {
                    alreadyAcknowledged = true;
                }
            }
        }

        /// <summary>
        /// Rebuilds the processor's signer list from the non-null signer slots; securityProcessor
        /// must not be null.
        /// </summary>
        private void UpdateSignerCerts() {
            EngineArrayList certs = new EngineArrayList();
            if (signerCert != null) certs.Add(signerCert);
            if (signerCertSecondary != null) certs.Add(signerCertSecondary);
            securityProcessor.ha(certs);
        }

        /// <summary>
        /// Unwraps a signed, encrypted or compressed message through a new security processor
        /// writing to output. Settings are pushed first, then the body is decoded; an
        /// EdiEngineException is mapped to status bits and a held error rather than thrown at once.
        /// The layers found are recorded even on failure, the signer is checked, and only then is
        /// the held error thrown. On success it stores the MIC and inspects the inner content type.
        /// </summary>
        private void ProcessSecuredMessage(EngineStream output) {
            securityProcessor = new tC((Kt)this, adf, output, true, requireEncrypt, requireSign);
            securityProcessor.a(cp());
            string micAlgorithm = GetMicAlgorithm();
            bool hasMicAlgorithm = !micAlgorithm.Equals("");
            securityProcessor.hu(true);
            // The chosen MIC algorithm maps to an index through MicAlgorithmIndex, 0 when none is
            // chosen.
            securityProcessor.ht(hasMicAlgorithm ? MicAlgorithmIndex(micAlgorithm) : 0);
            securityProcessor.hL(primaryCert);
            securityProcessor.hI(rolloverCert);
            UpdateSignerCerts();
            securityProcessor.hY(decodeQuotedPrintable);
            // Decoding uses decodeTempDirectory when set, otherwise incomingDirectory.
            securityProcessor.hN(decodeTempDirectory.Length > 0 ? decodeTempDirectory : incomingDirectory);
            securityProcessor.hz(normalizeMic);
            securityProcessor.kg(filenameSource);
            // The log writer is passed only when payload logging is on.
            securityProcessor.hB(e(cms) ? cng : null);
            securityProcessor.ks(useOldRsa);
            securityProcessor.kO(checkRsaDigestInfo);
            securityProcessor.hR(acceptAnyHashAlgorithm);
            securityProcessor.hX(requiredSignatureAlgorithms);
            securityProcessor.kk(processChunkedEncoding);
            EdiEngineException failure = null;
            try {
                securityProcessor.o(GetRequestHeadersString(), cmh);
                if (coq) {
                    securityProcessor.PX();
                }
                // A CEM message is not treated as EDI data; its content goes to
                // ProcessCertExchange at the end.
                isCertExchange = securityProcessor.G().IndexOf("application/ediint-cert-exchange+xml") >= 0;
                if (!isCertExchange) {
                    // payloadFileName and fileName both start as the path the processor reports.
                    payloadFileName = fileName = securityProcessor.S();
                    ediData.v(securityProcessor.C());
                    ediData.C(securityProcessor.T());
                    ediData.y(securityProcessor.y());
                    ediData.x(payloadFileName);
                    ediData.b(fileName);
                    // The payload charset, lower-cased, is searched in the lower-cased alias list;
                    // the first entry from Pb.T that starts with charset + ":" gives the text
                    // after the colon as the new charset. Example: entry "iso-8859-1:latin1" for
                    // charset ISO-8859-1 gives "latin1".
                    if (!ibe160C.Pb.Dp(alternateCharsetNames) && !ibe160C.Pb.Dp(ediData.cV())) {
                        string aliases = alternateCharsetNames.ToLower();
                        string charset = ediData.cV().ToLower();
                        if (aliases.Contains(charset)) {
                            string[] entries = ibe160C.Pb.T(aliases, ";", true);
                            for (int i = 0; i < entries.Length; i++) {
                                if (entries[i].StartsWith(charset + ":")) {
                                    ediData.i(entries[i].Substring(charset.Length + 1));
                                    break;
                                }
                            }
                        }
                    }
                }
            } catch (EdiEngineException ex) {
                // When the body is wrapped for request logging (IJY), the rest of it is read in
                // 256 KB chunks and discarded, so the wrapper receives the whole body.
                if (cmh is IJY) {
                    try {
                        byte[] buffer = new byte[262144];
                        while (cmh.ca(buffer) > 0) {
                        }
                    } catch (Exception) {
                    }
                }
                // The processor is closed whatever happened, ignoring errors.
                try {
                    securityProcessor.PX();
                } catch (Exception) {
                }
                // When a decode directory was in use and the processor reports a path, that
                // partial file is passed to P().
                if ((decodeTempDirectory.Length > 0 || incomingDirectory.Length > 0) && securityProcessor.S().Length > 0) {
                    new FilePath(securityProcessor.S()).P();
                }
                string message = ex.w();
                int code = ex.U();
                // Maps the failure type to status bits: tt is decryption (bit 1), tr decompression
                // (bit 2), tS signature checks, tb passes through, anything else is bit 128.
                // Within tS, code 201 is authentication (8), 447 missing data (4), 304 a write
                // failure (2048), others integrity (4). errorProcessingFlags can drop the held
                // error for code 447 under tt and for the tS cases; other decryption errors and
                // all decompression errors always fail.
                if (ex is tt) {
                    if (code == 447) {
                        processingStatus |= 1;
                        if ((errorProcessingFlags & 1) == 0) {
                            failure = new EdiEngineException((Exception)ex, 712, "Unable to decrypt data: Missing data (check content-length).");
                        }
                    } else {
                        processingStatus |= 1;
                        failure = new EdiEngineException((Exception)ex, 712, message);
                    }
                } else if (ex is tr) {
                    processingStatus |= 2;
                    failure = new EdiEngineException((Exception)ex, 712, message);
                } else if (ex is tS) {
                    if (code == 201) {
                        processingStatus |= 8;
                        if ((errorProcessingFlags & 8) == 0) {
                            failure = new EdiEngineException((Exception)ex, 731, "Unable to authenticate signature: " + message);
                        }
                    } else if (code == 447) {
                        processingStatus |= 4;
                        if ((errorProcessingFlags & 4) == 0) {
                            failure = new EdiEngineException((Exception)ex, 732, "Unable to verify content integrity: Missing data (check content-length).");
                        }
                    } else if (code == 304) {
                        processingStatus |= 2048;
                        if ((errorProcessingFlags & 2048) == 0) {
                            failure = new EdiEngineException((Exception)ex, 304, "Unable to write incoming file: " + message);
                        }
                    } else {
                        processingStatus |= 4;
                        if ((errorProcessingFlags & 4) == 0) {
                            failure = new EdiEngineException((Exception)ex, 732, "Unable to verify content integrity: " + message);
                        }
                    }
                } else if (ex is tb) {
                    failure = ex;
                } else {
                    processingStatus |= 128;
                    failure = new EdiEngineException((Exception)ex);
                }
            }
            // Layer details are taken even when decoding failed, so the receipt and the getters
            // describe what was found.
            string encryptedContentType = securityProcessor.b();
            if (encryptedContentType.Length > 0) {
                encryptionAlgorithm = securityProcessor.j();
                encryptionPaddingScheme = securityProcessor.e();
                encryptionType = "application/pkcs7-mime";
            }
            string compressedContentType = securityProcessor.m();
            if (compressedContentType.Length > 0) {
                cmw = 1;
            }
            string signedContentType = securityProcessor.U();
            if (signedContentType.Length > 0) {
                QU = securityProcessor.i();
                Qw = securityProcessor.r();
                // signatureType is the protocol parameter of the multipart/signed content type,
                // e.g. application/pkcs7-signature.
                int signedIndex = signedContentType.ToLower().IndexOf("multipart/signed");
                if (signedIndex > 0) {
                    signatureType = ExtractParameter(signedContentType, signedIndex, "protocol=\"", "\"");
                    // With no signer certificate configured, acceptAnySignerCert adopts the
                    // message's certificate; otherwise it is adopted only when IsTrustedSigner
                    // accepts it, else bit 128 is set and error 731 held unless an earlier error
                    // is already held.
                    if (signerCert == null && signerCertSecondary == null && acceptAnySignerCert) {
                        signerCert = securityProcessor.w();
                    } else if (signerCert == null && signerCertSecondary == null && !acceptAnySignerCert) {
                        if (IsTrustedSigner(securityProcessor.w())) {
                            signerCert = securityProcessor.w();
                        } else {
                            processingStatus |= 128;
                            if (failure == null) {
                                failure = new EdiEngineException(731, "Unable to authenticate signature: a signature was found in the request and SignerCert was not specified.");
                            }
                        }
                    }
                }
            }
            if (failure != null) {
                throw failure;
            }
            // Reached only on success: mic comes from the processor, and the inner headers decide
            // multipart/related handling, the AsyncMDN warning and CEM processing.
            mic = securityProcessor.P();
            EngineArrayList innerHeaders = new EngineArrayList();
            MimeHeaders.F(innerHeaders, securityProcessor.G());
            string innerContentType = tO.S(innerHeaders, "Content-Type");
            if (innerContentType.ToLower().IndexOf("multipart/related") != -1) {
                isMultipartRelated = true;
            }
            if (innerContentType.ToLower().IndexOf("disposition-notification") != -1) {
                extraLogText += "WARNING!!! This looks like an AsyncMDN, please ensure your partner is posting to the correct URL.";
            }
            if (isCertExchange) {
                ProcessCertExchange(securityProcessor.C(), securityProcessor.G());
            }
        }

        /// <summary>
        /// Loads each CA path as a certificate and returns true at the first one for which CJ.i
        /// holds with the signer; a CA that fails to load or compare is skipped. An empty list or a
        /// null signer gives false.
        /// </summary>
        private bool IsTrustedSigner(CertificateObject cert) {
            if (signerCACerts == null || cert == null) {
                return false;
            }
            for (int i = 0; i < signerCACerts.j(); i++) {
                string caPath = (string)signerCACerts.T(i);
                CertificateObject caCert = new CertificateObject(7, caPath, "", "*");
                try {
                    if (CJ.i(cert.pm(), caCert.pm())) {
                        return true;
                    }
                } catch (Exception) {
                }
            }
            return false;
        }

        /// <summary>
        /// Index for the security processor, compared case-insensitively: sha1 1, md5 2, sha-224 3,
        /// sha-256 4, sha-384 5, sha-512 6; other names 0.
        /// </summary>
        private int MicAlgorithmIndex(string algorithm) {
            if (algorithm.ToLower().Equals("sha1")) {
                return 1;
            } else if (algorithm.ToLower().Equals("md5")) {
                return 2;
            } else if (algorithm.ToLower().Equals("sha-256")) {
                return 4;
            } else if (algorithm.ToLower().Equals("sha-384")) {
                return 5;
            } else if (algorithm.ToLower().Equals("sha-512")) {
                return 6;
            } else if (algorithm.ToLower().Equals("sha-224")) {
                return 3;
            } else {
                return 0;
            }
        }

        /// <summary>
        /// Makes sure a request and its headers are available. With no stream it reads the current
        /// HTTP request. With no headers, they are read from the front of the body itself, byte by
        /// byte, up to the first empty line; end of stream, or more than 5000 bytes before it,
        /// gives error 702. Example: "A: b\r\n\r\n" stops after the second CRLF, leaving cmh at the
        /// start of the content.
        /// </summary>
        protected internal void CmsOidNames() {
            if (cmh == null) {
                ReadRequest();
            }
            if (cmh == null) {
                throw new EdiEngineException(704, "No request present.");
            }
            if (col.j() == 0) {
                ByteBuffer headerBuffer = new ByteBuffer();
                try {
                    bool atLineStart = false;
                    while (true) {
                        int ch = cmh.Ep();
                        if (ch == -1 || headerBuffer.U() > 5000) {
                            throw new EdiEngineException(702, "Invalid headers: no message headers.");
                        }
                        headerBuffer.i(ch);
                        // After a CR the next byte is stored as well; a CRLF right after another
                        // CRLF ends the headers, and any other byte clears the line-start flag.
                        if (ch == 13) {
                            ch = cmh.Ep();
                            headerBuffer.i(ch);
                            if (ch == 10) {
                                if (atLineStart) {
                                    break;
                                }
                                atLineStart = true;
                                continue;
                            }
                        }
                        atLineStart = false;
                    }
                } catch (IOException ex) {
                    throw new EdiEngineException(703, "Cannot read request stream: " + EdiEngineException.G(ex));
                }
                SetRequestHeadersString(headerBuffer.j());
            }
            // When cne is still empty the derived fields are refreshed from col.
            if (ibe160C.Pb.Dp(cne)) {
                aT();
            }
        }

        /// <summary>
        /// Removes a "-duplicate-" marker and the digits that follow it, the form
        /// MakeUniqueFileName produces; a name without the marker is returned as it is.
        /// </summary>
        private string StripDuplicateSuffix(string name) {
            int index = name.IndexOf("-duplicate-");
            if (index < 0) {
                return name;
            }
            int digitsStart = index + this.v("-duplicate-");
            int count = 0;
            while (digitsStart + count < this.v(name) && char.IsDigit(name[digitsStart + count])) {
                count++;
            }
            return ibe160C.Pb.W(name, 0, index) + ibe160C.Pb.fE(name, digitsStart + count);
        }

        /// <summary>
        /// Builds a target path in directory that avoids existing files. The name is cut to its
        /// last path segment, and defaultName replaces it when Pb.Dp holds or it is "." or "..". It
        /// splits at the first dot after position 0: "x/order.v1.edi" in "in" gives base
        /// Path.Combine("in", "order") and extension ".v1.edi", then candidates
        /// "order-duplicate-1.v1.edi" and on. If the search throws, base plus extension is
        /// returned.
        /// </summary>
        public static string cf(string directory, string name, string defaultName) {
            string basePath = "";
            string extension = "";
            if (ibe160C.Pb.Dp(name)) {
                name = defaultName;
            }
            name = FileNamePart(name);
            if (ibe160C.Pb.Dp(name) || name.Equals(".") || name.Equals("..")) {
                name = defaultName;
            }
            int dot = name.IndexOf(".");
            if (dot > 0) {
                basePath = Path.Combine(directory, ibe160C.Pb.W(name, 0, dot));
                extension = ibe160C.Pb.fE(name, dot);
            } else {
                basePath = Path.Combine(directory, name);
                extension = "";
            }
            string result = basePath + extension;
            try {
                result = MakeUniqueFileName(basePath, extension);
            } catch (Exception) {
            }
            return result;
        }

        /// <summary>
        /// Keeps only what follows the last '/', '\\' or ':' and trims spaces, so "C:\\in\\a.edi "
        /// becomes "a.edi".
        /// </summary>
        private static string FileNamePart(string name) {
            int index = name.LastIndexOfAny(new char[] { '/', '\\', ':' });
            if (index >= 0) {
                name = name.Substring(index + 1);
            }
            return name.Trim();
        }

        /// <summary>
        /// Tries base + extension, then base + "-duplicate-1" + extension and so on, moving on
        /// while file.v() holds for the candidate; the loop stops after -duplicate-1000 and returns
        /// that candidate as it is.
        /// </summary>
        private static string MakeUniqueFileName(string basePath, string extension) {
            string path = basePath + extension;
            FilePath file = new FilePath(path);
            for (int i = 1; file.v() && i <= 1000; i++) {
                path = basePath + "-duplicate-" + i + extension;
                file = new FilePath(path);
            }
            return path;
        }

        /// <summary>
        /// Final checks after a successful parse, in order: required AS2-To, signature, encryption,
        /// PSS and OAEP; each failure throws 773, and all but the AS2-To check set bit 64. Then,
        /// with an incoming directory, each attachment is copied to a unique name; a single failed
        /// copy is skipped, but the count mismatch afterwards throws 774.
        /// </summary>
        private void CheckSecurityAndSaveAttachments() {
            if (!requiredAS2To.Equals("") && !cnc.Equals(requiredAS2To)) {
                throw new EdiEngineException(773, "Post to unkown trading partner " + cnc + ". Post was from " + cnb + ".");
            }
            if (requireSign && GetSignatureType().Equals("")) {
                processingStatus |= 64;
                throw new EdiEngineException(773, "A signature was expected and not provided.");
            }
            if (requireEncrypt && GetEncryptionType().Equals("")) {
                processingStatus |= 64;
                throw new EdiEngineException(773, "Encryption was expected, and an unencrypted message was received.");
            }
            if (requirePss && !"RSASSA-PSS".Equals(Qw)) {
                processingStatus |= 64;
                throw new EdiEngineException(773, "RSASSA-PSS signature scheme was expected, and an " + (ibe160C.Pb.Dp(Qw) ? "unsigned" : Qw + " scheme") + " message was received.");
            }
            if (requireOaep && !"RSAES-OAEP".Equals(encryptionPaddingScheme)) {
                processingStatus |= 64;
                throw new EdiEngineException(773, "RSAES-OAEP encryption padding scheme was expected, and an " + (ibe160C.Pb.Dp(encryptionPaddingScheme) ? "unencrypted" : encryptionPaddingScheme + " scheme") + " message was received.");
            }
            if (!incomingDirectory.Equals("")) {
                int saved = 0;
                try {
                    EngineArrayList attachments = mimeParser.KU();
                    for (int i = 0; i < attachments.j(); i++) {
                        MimePart attachment = (MimePart)attachments.q(i);
                        string sourcePath = attachment.F();
                        string attachmentName = attachment.EN();
                        try {
                            // Choosing the unique name and copying to it happen under the static
                            // lock, so two instances cannot pick the same free name at once.
                            lock (syncRoot) {
                                string targetPath = cf(incomingDirectory, attachmentName, "_attachment.dat");
                                FilePath sourceFile = new FilePath(sourcePath);
                                FilePath targetFile = new FilePath(targetPath);
                                attachment.EO(targetFile.j());
                                wx.W(sourceFile, targetFile);
                            }
                            saved++;
                        } catch (Exception) {
                        }
                    }
                } catch (Exception ex) {
                    throw new EdiEngineException(ex, 774, "Unable to write the incoming data to the directory specified in partner profile:" + EdiEngineException.G(ex));
                }
                if (saved != mimeParser.KU().j()) {
                    throw new EdiEngineException(774, "Unable to write incoming data.");
                }
                // For multipart/related with MIME processing and no output stream, the combined
                // file named by fileName is passed to P() once its parts are saved.
                if (processMimeHeaders && isMultipartRelated && ediData.S() == null) {
                    new FilePath(fileName).P();
                }
            }
        }

        /// <summary>
        /// A "self" profile supplies this side's certificate and the required AS2-To name. Any
        /// other profile describes the partner: with InSitu active it only accepts any server
        /// certificate; otherwise it sets the signer and accepted server certificates, each falling
        /// back to the profile's general certificate. It then uses a Received folder under
        /// profile.C() as log directory (error 701 on I/O failure), turns on requested encryption
        /// and signature requirements, and sets the incoming directory.
        /// </summary>
        private void ApplyProfile(IEC profile) {
            if (profile.q().Equals("self")) {
                if (profile.hG() != null) {
                    SetCertificate(profile.hG());
                }
                if (profile.hF() != null) {
                    requiredAS2To = profile.hF();
                }
            } else {
                if (!ibe160C.Pb.Dp(inSituRequestDir)) {
                    acceptAnyServerCert = true;
                } else {
                    if (profile.hC() != null) {
                        SetSignerCert(profile.hC());
                    } else if (profile.hG() != null) {
                        SetSignerCert(profile.hG());
                    }
                    if (profile.hS() != null) {
                        SetSSLAcceptServerCert(profile.hS());
                    } else if (profile.hG() != null) {
                        SetSSLAcceptServerCert(profile.hG());
                    }
                }
                if (profile.C() != null) {
                    try {
                        FilePath logDirectory = new FilePath(profile.C(), "Received");
                        if (!logDirectory.v()) {
                            logDirectory.wc();
                        }
                        if (logDirectory.v() && logDirectory.wP()) {
                            SetLogDirectory(logDirectory.ww());
                        }
                    } catch (IOException) {
                        throw new EdiEngineException(701, "Uanble to access the log directory " + profile.C() + FilePath.o() + "Received.");
                    }
                }
                if (profile.Pa()) {
                    requireEncrypt = true;
                }
                if (profile.PJ()) {
                    requireSign = true;
                }
                if (profile.G() != null) {
                    incomingDirectory = profile.G();
                }
            }
        }

        /// <summary>
        /// Handles a restart probe: reads the headers, starts logging and, when an ETag is present,
        /// answers with the length of the matching restart file, or 0 when restartFile.v() is
        /// false.
        /// </summary>
        public void ProcessRestartRequest() {
            CmsOidNames();
            StartLogging();
            string etag = GetETag();
            if (etag.Length > 0) {
                FilePath restartFile = new FilePath(Path.Combine(restartDirectory, SanitizeFileName(etag, false)));
                long length = 0L;
                if (restartFile.v()) {
                    length = restartFile.b();
                }
                SendContentLengthResponse(length);
            }
        }

        /// <summary>
        /// Returns the ETag after As2SenderEngine.PY, with one leading '&lt;' and one trailing
        /// '&gt;' removed.
        /// </summary>
        private string GetETag() {
            string etag = As2SenderEngine.PY(GetHeader("Etag"));
            if (etag.StartsWith("<")) {
                etag = ibe160C.Pb.fE(etag, 1);
            }
            if (etag.EndsWith(">")) {
                etag = ibe160C.Pb.W(etag, 0, etag.Length - 1);
            }
            return etag;
        }

        /// <summary>
        /// Main decode step. It clears per-message results, picks the body source, reads headers,
        /// handles a restart upload or duplicate detection, validates the requested receipt
        /// options, then unwraps secured content, a CEM message or a plain payload, and sorts out
        /// multipart/related parts and file names. Errors are held until the finally block has done
        /// InSitu reporting, stream closing and LogSummary; security checks, attachment saving and
        /// duplicate recording follow only on success.
        /// </summary>
        public void ParseRequest() {
            signWithSecondary = false;
            encryptionType = "";
            signatureType = "";
            cmw = 0;
            mdnMessageId = null;
            requestType = 0;
            // With the crypto API setting on, a sender signature algorithm set beforehand is kept.
            if (!useCryptoApi) {
                QU = "";
            }
            Qw = "";
            bool ownsStream = false;
            // A configured RequestFile replaces any stream and is owned, so it is closed at the
            // end.
            if (!ibe160C.Pb.Dp(cmn)) {
                try {
                    cmh = new FileInputStream(cmn);
                    ownsStream = true;
                } catch (IOException ex) {
                    throw new EdiEngineException(751, EdiEngineException.G(ex));
                }
            }
            CmsOidNames();
            // From here the message counts as processed; failures add bits to 0.
            processingStatus = 0;
            StartLogging();
            bool requestLogPending = true;
            string headers = GetRequestHeadersString();
            // Restart upload: applies only when reading from the live request with a restart
            // directory and an etag header. Content-Range "bytes 100-199/500" yields the text
            // between "bytes" and the last '-', here "100", as rangeStart; the body is written
            // into the ETag-named file from that offset, and the whole file then becomes the body
            // to parse.
            if (ibe160C.Pb.Dp(cmn) && restartDirectory.Length > 0 && HasHeader("etag")) {
                string etag = GetETag();
                string contentRange = GetHeader("Content-Range");
                long rangeStart = 0L;
                if (contentRange.Length > 0) {
                    int startIndex = contentRange.IndexOf("bytes") + "bytes".Length;
                    int dash = contentRange.LastIndexOf("-");
                    rangeStart = ibe160C.Pb.Dr(ibe160C.Pb.W(contentRange, startIndex, dash).Trim());
                }
                FilePath restartFile = new FilePath(Path.Combine(restartDirectory, SanitizeFileName(etag, false)));
                RandomAccessFile restartWriter = null;
                try {
                    try {
                        FilePath directory = new FilePath(restartDirectory);
                        if (!directory.v()) {
                            directory.wc();
                        }
                        if (e(cmr)) {
                            // Request logging starts before the body is copied so the log wrapper
                            // sees the uploaded bytes; clearing requestLogPending keeps it from
                            // starting twice.
                            StartRequestLogging(ownsStream);
                        }
                        requestLogPending = false;
                        try {
                            restartWriter = new RandomAccessFile(restartFile, "rw");
                            // Only a positive rangeStart from a Content-Range header is applied to
                            // the writer; otherwise writing begins at the start of the file.
                            if (contentRange.Length > 0 && rangeStart > 0L) {
                                restartWriter.T(rangeStart);
                            }
                        } catch (IOException ex) {
                            throw new EdiEngineException(775, "Unable to open restart log file " + restartFile.j() + ": " + EdiEngineException.G(ex));
                        }
                        byte[] buffer = new byte[65536];
                        int read;
                        while ((read = cmh.k(buffer, 0, buffer.Length)) > 0) {
                            restartWriter.D(buffer, 0, read);
                        }
                    } catch (IOException ex) {
                        throw new EdiEngineException(701, "Unable to write log file " + restartFile.j() + ": " + EdiEngineException.G(ex));
                    }
                } finally {
                    // The upload stream is closed when owned or wrapped for logging; a close
                    // failure becomes error 304.
                    if (ownsStream || cmh is IJY) {
                        try {
                            cmh.EV();
                        } catch (Exception) {
                            throw new EdiEngineException(304, "Logging file failed to close.");
                        }
                    }
                    if (restartWriter != null) {
                        try {
                            restartWriter.e();
                        } catch (Exception) {
                        }
                    }
                }
                // The restart file replaces the body source and is owned from now on.
                cmn = restartFile.wv();
                try {
                    cmh = new FileInputStream(cmn);
                    ownsStream = true;
                } catch (IOException ex) {
                    throw new EdiEngineException(751, EdiEngineException.G(ex));
                }
            } else if (detectDuplicates) {
                if (CheckDuplicate(false) == 1) {
                    SetMDNWarning("duplicate-document");
                    if (e(cmp)) cng.e(".log", "Duplicate document detected.\r\n");
                    return;
                }
            }
            EdiEngineException failure = null;
            try {
                try {
                    // InSitu: directories go to cpb, an expectation record is chosen by Qg, and
                    // when one is found the request is captured and the signer certificate it
                    // names is loaded from the request directory.
                    if (cpb != null) {
                        cpb.F(inSituRequestDir);
                        cpb.H(inSituPayloadDir);
                        cpb.P(inSituStatusDir);
                        cpb.C(inSituArchiveDir);
                        cpb.G(inSituLogDir);
                        cpb.K(inSituMyId);
                        cpa = Qg();
                        if (cpa != null) {
                            StartInSituCapture(ownsStream);
                            if (cpa.n != null && cpa.n != "") {
                                signerCert = new CertificateObject(Path.Combine(inSituRequestDir, cpa.n));
                            }
                        }
                    }
                    // A requested signature protocol other than pkcs7-signature sets bit 16 and
                    // fails with 733 unless errorProcessingFlags allows it.
                    if (!ibe160C.Pb.Dp(QQ) && QQ.ToLower().IndexOf("pkcs7-signature") == -1) {
                        processingStatus |= 16;
                        if ((errorProcessingFlags & 16) == 0) {
                            throw new EdiEngineException(733, "Unsupported signature protocol " + QQ + " requested.");
                        }
                    }
                    // The requested MIC list passes if it mentions any known name, with or without
                    // the hyphen; "optional, sha-256" passes, while "optional, foo" sets bit 32
                    // and fails with 734 unless errorProcessingFlags allows it.
                    if (!ibe160C.Pb.Dp(Qp) && Qp.ToLower().IndexOf("sha1") == -1 && Qp.ToLower().IndexOf("sha-1") == -1 && Qp.ToLower().IndexOf("md5") == -1 && Qp.ToLower().IndexOf("sha-256") == -1 && Qp.ToLower().IndexOf("sha256") == -1 && Qp.ToLower().IndexOf("sha-384") == -1 && Qp.ToLower().IndexOf("sha384") == -1 && Qp.ToLower().IndexOf("sha-512") == -1 && Qp.ToLower().IndexOf("sha512") == -1 && Qp.ToLower().IndexOf("sha-224") == -1 && Qp.ToLower().IndexOf("sha224") == -1) {
                        processingStatus |= 32;
                        if ((errorProcessingFlags & 32) == 0) {
                            throw new EdiEngineException(734, "Unsupported MIC algorithm(s) requested.");
                        }
                    }
                    string lowerContentType = contentType.ToLower();
                    if (requestLogPending && e(cmr)) {
                        StartRequestLogging(ownsStream);
                    }
                    // multipart/encrypted is rejected with 711; signed or pkcs7-mime content, or a
                    // configured requirement, goes to ProcessSecuredMessage, whose inner headers
                    // replace the request headers for later steps.
                    if (lowerContentType.StartsWith("multipart/encrypted")) {
                        throw new EdiEngineException(711, "The AS2 message was encrypted with an unknown protocol.");
                    }
                    if (lowerContentType.StartsWith("multipart/signed") || lowerContentType.StartsWith("application/pkcs7-mime") || requireEncrypt || requireSign) {
                        ProcessSecuredMessage(ediData.S());
                        headers = securityProcessor.G();
                    } else {
                        if (lowerContentType.IndexOf("multipart/related") != -1) {
                            isMultipartRelated = true;
                        }
                        // A plain multipart/related CEM message is decoded into memory and handed
                        // to ProcessCertExchange; any other plain body goes to
                        // ProcessPlainMessage.
                        isCertExchange = lowerContentType.IndexOf("application/ediint-cert-exchange+xml") >= 0;
                        if (isMultipartRelated && isCertExchange) {
                            byte[] payload = ReadCertExchangePayload(cmh);
                            ProcessCertExchange(payload, GetRequestHeadersString());
                        } else {
                            if (lowerContentType.IndexOf("disposition-notification") != -1) {
                                extraLogText += "WARNING!!! This looks like an AsyncMDN, please ensure your partner is posting to the correct URL.";
                            }
                            ProcessPlainMessage();
                        }
                    }
                    // Stored request bytes are dropped once decoding is done.
                    com = um.X;
                    if (!isCertExchange) {
                        mimeParser.Kx();
                        // For multipart/related with MIME processing and no output stream, the
                        // decoded data is parsed as MIME: from a copy named fileName + ".mime"
                        // when a file was written, otherwise from the in-memory data. The first
                        // part becomes the EDI payload and is removed from the attachment list;
                        // the rest stay as attachments.
                        if (processMimeHeaders && isMultipartRelated && ediData.S() == null) {
                            mimeParser.K(headers);
                            if (payloadFileName.Length > 0) {
                                FilePath sourceFile = new FilePath(fileName);
                                FilePath mimeFile = new FilePath(fileName + ".mime");
                                wx.W(sourceFile, mimeFile);
                                fileName = mimeFile.wv();
                                mimeParser.A(ibe160C.Pb.DS(fileName));
                                mimeParser.y();
                            } else {
                                mimeParser.A(ediData.K());
                                mimeParser.j();
                            }
                            EngineArrayList parts = mimeParser.KU();
                            if (parts.j() > 0) {
                                IvY firstPart = (IvY)parts.q(0);
                                parts.y(0);
                                ediData.C(firstPart.x());
                                payloadFileName = Path.Combine(incomingDirectory, firstPart.EN());
                                ediData.w(payloadFileName);
                                ediData.x(payloadFileName);
                                // The first part goes to the output stream when there is one, to a
                                // unique file in incomingDirectory under the lock when that is
                                // set, and otherwise stays in memory with its charset.
                                if (ediData.S() != null) {
                                    firstPart.If(ediData.S());
                                } else if (incomingDirectory.Length > 0) {
                                    try {
                                        string partPath = ((MimePart)firstPart).F();
                                        string partName = firstPart.EN();
                                        try {
                                            lock (syncRoot) {
                                                string targetPath = cf(incomingDirectory, partName, "edi.data");
                                                FilePath sourceFile = new FilePath(partPath);
                                                FilePath targetFile = new FilePath(targetPath);
                                                ediData.w(targetPath);
                                                wx.W(sourceFile, targetFile);
                                            }
                                        } catch (Exception) {
                                            throw;
                                        }
                                    } catch (Exception ex) {
                                        throw new EdiEngineException(ex, 774, "Unable to write the incoming data to the directory specified in partner profile:" + EdiEngineException.G(ex));
                                    }
                                } else {
                                    ediData.v(firstPart.w());
                                    ediData.i(firstPart.cV());
                                }
                            }
                        } else {
                            // When decoding used a separate temp folder, the file is passed on to
                            // a unique name in incomingDirectory, after any "-duplicate-N" suffix
                            // from the temp folder is removed.
                            if (decodeTempDirectory.Length > 0 && !decodeTempDirectory.Equals(incomingDirectory)) {
                                lock (syncRoot) {
                                    FilePath sourceFile = new FilePath(fileName);
                                    string originalName = StripDuplicateSuffix(sourceFile.j());
                                    FilePath targetFile = new FilePath(cf(incomingDirectory, originalName, "edi.data"));
                                    ediData.w(targetFile.wv());
                                    wx.W(sourceFile, targetFile);
                                }
                            }
                            // fileName is then taken from the filename parameter of the
                            // Content-Disposition header.
                            fileName = GetFilenameParameter(MimeHeaderCodec.P(ibe160C.Pb.x(headers, "content-disposition")));
                            payloadFileName = fileName;
                        }
                    }
                } catch (EdiEngineException ex) {
                    LogError(EdiEngineException.G(ex));
                    failure = ex;
                }
            } finally {
                // InSitu reporting, stream closing and LogSummary run whether parsing succeeded or
                // not; a close error is raised as 304 only when a parse error is already held.
                if (cpa != null) {
                    WriteInSituParseReport(failure);
                } else {
                    debugInfo += "[AS2Receiver] Finished with ParseRequest. ";
                }
                if (ownsStream || cmh is IJY) {
                    try {
                        cmh.EV();
                    } catch (Exception) {
                        if (failure != null) {
                            throw new EdiEngineException(304, "Logging file failed to close.");
                        }
                    }
                }
                LogSummary();
            }
            if (failure != null) {
                throw failure;
            }
            // Security checks and attachment saving are skipped for CEM messages and when an
            // InSitu id is set; the message id is recorded for duplicate detection last, after
            // those checks pass.
            if (!isCertExchange) {
                if (inSituMyId.Equals("")) {
                    CheckSecurityAndSaveAttachments();
                }
                if (detectDuplicates) CheckDuplicate(true);
            }
        }

        /// <summary>
        /// Duplicate marker file named by the encoded message id in the duplicates folder, or the
        /// log directory. Returns 1 when the marker exists, loading its contents into mic so the
        /// receipt repeats the stored MIC; 0 after recording when record is true and
        /// markerFile.wX() holds; 2 otherwise or on any error, passing a marker it could not read
        /// or write to P().
        /// </summary>
        private int CheckDuplicate(bool record) {
            try {
                string folder = GetLogDirectory().Trim();
                if (!ibe160C.Pb.Dp(detectDuplicatesFolder)) folder = detectDuplicatesFolder;
                if (folder.EndsWith("\\") || folder.EndsWith("/")) folder = ibe160C.Pb.W(folder, 0, folder.Length - 1);
                TextBuilder path = new TextBuilder();
                path.hg(folder + FilePath.o());
                if (Eg(path, "MessageId")) {
                    FilePath markerFile = new FilePath(path.H());
                    if (markerFile.v()) {
                        EngineStream input = null;
                        try {
                            input = new FileInputStream(markerFile);
                            byte[] buffer = new byte[256];
                            ByteBuffer content = new ByteBuffer();
                            int read = input.k(buffer, 0, buffer.Length);
                            while (read > 0) {
                                content.o(buffer, 0, read);
                                read = input.k(buffer, 0, buffer.Length);
                            }
                            mic = content.S();
                            input.EV();
                            input = null;
                        } catch (Exception) {
                            if (input != null) input.EV();
                            markerFile.P();
                            return 2;
                        }
                        return 1;
                    }
                    if (record && markerFile.wX()) {
                        EngineStream output = null;
                        try {
                            if (mic != null && mic.Length > 0) {
                                output = new FileOutputStream(markerFile);
                                output.cz(mic);
                                output.EX();
                                output.EV();
                                output = null;
                            }
                        } catch (Exception) {
                            if (output != null) output.EV();
                            markerFile.P();
                            return 2;
                        }
                        return 0;
                    }
                }
            } catch (Exception) {
            }
            return 2;
        }

        /// <summary>
        /// Pads the header text to end in a blank line, then wraps cmh in IJY with cng and ".req";
        /// depending on logHeadersSeparately the headers go to a separate .headers log or are
        /// handed to the wrapper.
        /// </summary>
        private void StartRequestLogging(bool ownsStream) {
            string headers = GetRequestHeadersString();
            while (!headers.EndsWith("\r\n\r\n")) {
                headers += "\r\n";
            }
            if (logHeadersSeparately) cng.e(".headers", headers);
            cmh = new IJY(cmh, cng, ".req", logHeadersSeparately ? null : headers, ownsStream);
        }

        /// <summary>
        /// Drops the disposition type before the first ';' and looks up the "filename" parameter
        /// among the rest; a ';' at index 0 leaves the text whole.
        /// </summary>
        private string GetFilenameParameter(string disposition) {
            int index = disposition.IndexOf(";");
            if (index > 0) {
                disposition = ibe160C.Pb.fE(disposition, index + 1);
            }
            EngineArrayList parameters = MimeHeaderParameter.v(disposition);
            return MimeHeaderParameter.u(parameters, "filename");
        }

        /// <summary>
        /// Decodes an unsecured body: every chunk read from cmh goes to the IuJ digest, built over
        /// a Kd decoder given the decode directory, the request headers, an optional .dat log
        /// stream and ediData's output stream. The algorithm defaults to sha1 when none is chosen;
        /// the digest becomes mic, and the decoder supplies the file name and data.
        /// </summary>
        private void ProcessPlainMessage() {
            try {
                EngineStream payloadLog = null;
                if (e(cms)) payloadLog = new tw(null, cng, ".dat");
                Kd decoder = new Kd(decodeTempDirectory.Length > 0 ? decodeTempDirectory : incomingDirectory, GetRequestHeadersString(), false, payloadLog, ediData.S(), (Kt)this);
                IuJ digest = null;
                string algorithm = GetMicAlgorithm();
                if (ibe160C.Pb.Dp(algorithm)) algorithm = "sha1";
                try {
                    digest = new IuJ(algorithm, (EngineStream)decoder);
                    byte[] buffer = new byte[4096];
                    int read;
                    while ((read = cmh.ca(buffer)) > 0) {
                        digest.Q(buffer, 0, read);
                    }
                    digest.EV();
                } catch (Exception ex) {
                    throw new EdiEngineException(ex, 751, "Cannot calculate MIC: " + EdiEngineException.G(ex));
                }
                mic = ibe160C.Pb.S(digest.S(), false);
                fileName = decoder.q();
                payloadFileName = fileName;
                ediData.v(decoder.S());
                ediData.C(decoder.i());
                ediData.y(decoder.l());
                ediData.x(payloadFileName);
                ediData.b(fileName);
            } catch (Exception ex) {
                // Error 304 marks a write failure (bit 2048); other errors set bit 128 only when
                // no bit is set yet, and everything is rethrown as an EdiEngineException.
                if (ex is EdiEngineException && ((EdiEngineException)ex).U() == 304) {
                    processingStatus |= 2048;
                } else if (processingStatus == 0) {
                    processingStatus |= 128;
                }
                throw new EdiEngineException(ex, EdiEngineException.G(ex));
            }
        }

        /// <summary>
        /// Like ProcessPlainMessage but with no directory or output stream and a fixed SHA1 digest;
        /// returns the decoded bytes held by the decoder.
        /// </summary>
        private byte[] ReadCertExchangePayload(EngineStream input) {
            EngineStream payloadLog = null;
            if (e(cms)) payloadLog = new tw(null, cng, ".dat");
            Kd decoder = new Kd("", GetRequestHeadersString(), false, payloadLog, (EngineStream)null, (Kt)this);
            IuJ digest = null;
            try {
                digest = new IuJ("SHA1", (EngineStream)decoder);
                byte[] buffer = new byte[4096];
                int read;
                while ((read = input.ca(buffer)) > 0) {
                    digest.Q(buffer, 0, read);
                }
                digest.EV();
            } catch (Exception ex) {
                throw new EdiEngineException(ex, 751, "Cannot calculate MIC: " + EdiEngineException.G(ex));
            }
            mic = ibe160C.Pb.S(digest.S(), false);
            return decoder.S();
        }

        /// <summary>
        /// Handles a certificate exchange message. The MIME body is parsed; the first cert-exchange
        /// XML part sets the request kind through cemHandler.y. Each certs-only pkcs7-mime part is
        /// handed to cemHandler.P with a target file in cemCertDir, or an empty path. Kind 1 fires
        /// a CEM request event and kind 2 a response event, with the sender's AS2 name.
        /// </summary>
        private void ProcessCertExchange(byte[] data, string headers) {
            mimeParser.Kx();
            mimeParser.K(headers);
            mimeParser.A(data);
            mimeParser.j();
            EngineArrayList parts = mimeParser.KU();
            int requestKind = 0;
            for (int i = 0; i < parts.j(); i++) {
                IvY part = (IvY)parts.T(i);
                string partType = part.x();
                if (partType.IndexOf("application/ediint-cert-exchange+xml") >= 0) {
                    requestKind = cemHandler.y(ibe160C.Pb.Dx(part.w()));
                    break;
                }
            }
            for (int i = 0; i < parts.j(); i++) {
                IvY part = (IvY)parts.T(i);
                string partType = part.x();
                if (partType.IndexOf("application/pkcs7-mime") >= 0 && ((MimePart)part).P().IndexOf("certs-only") >= 0) {
                    string certPath = "";
                    if (cemCertDir.Length > 0) {
                        // File name: sanitized request id, '_' and part.m(), cut at the first dot,
                        // plus ".cer"; e.g. id "req-1" and "cert.a" give "req-1_cert.cer".
                        string certFileName = SanitizeFileName(cemHandler.w() + "_" + part.m(), true) + ".cer";
                        certPath = Path.Combine(cemCertDir, certFileName);
                        try {
                            FilePath certFile = new FilePath(certPath);
                            try {
                                certPath = certFile.wv();
                            } catch (Exception) {
                            }
                            // An existing file is kept unless OverwriteCEMCerts is on; that case
                            // and a failed wX() fire error 306 and clear the path, and the
                            // certificate is still handed on with no file.
                            if (certFile.v()) {
                                if (!overwriteCemCerts) {
                                    FireError(306, "Failed to create local certificate file \"" + certPath + "\": It already exists.");
                                    certPath = "";
                                }
                            } else if (!certFile.wX()) {
                                FireError(306, "Failed to create local certificate file \"" + certPath + "\".");
                                certPath = "";
                            }
                        } catch (IOException ex) {
                            FireError(306, "Failed to create local certificate file \"" + certPath + "\": " + EdiEngineException.G(ex));
                            certPath = "";
                        }
                    }
                    try {
                        cemHandler.P(part.m(), part.w(), certPath);
                    } catch (EdiEngineException) {
                        if (certPath.Length > 0) {
                            try {
                                new FilePath(certPath).P();
                            } catch (Exception) {
                            }
                        }
                        throw;
                    }
                }
            }
            if (requestKind == 1) {
                requestType = 1;
                U(cemHandler.w(), cnb);
            } else if (requestKind == 2) {
                requestType = 2;
                K(cemHandler.w(), cnb);
            }
        }

        /// <summary>
        /// Writes the custom value for name, marks its index in written so BuildMdnReport does not
        /// append it again, and returns false when no custom value exists.
        /// </summary>
        private bool AppendCustomMdnHeader(string name, TextBuilder report, bool[] written) {
            int index = mdnHeaderNames.IndexOf(name);
            if (index != -1) {
                report.hg(name + ": " + (string)mdnHeaderValues.q(index) + "\r\n");
                written[index] = true;
                return true;
            }
            return false;
        }

        /// <summary>
        /// Keeps letters, digits, '_' and '-'; with stopAtDot it ends at the first '.'. Example:
        /// "&lt;ab.c@x&gt;" gives "abcx", or "ab" with stopAtDot.
        /// </summary>
        private static string SanitizeFileName(string value, bool stopAtDot) {
            string result = "";
            for (int i = 0; i < value.Length; i++) {
                char ch = value[i];
                if (ch == '.' && stopAtDot) {
                    break;
                }
                if (ch == '_' || ch == '-' || char.IsLetterOrDigit(ch)) {
                    result = result + ch;
                }
            }
            return result;
        }

        /// <summary>
        /// Picks the MIC algorithm: s 2, 3, 5, 6, 7 and 8 force sha1, md5, sha-256, sha-384,
        /// sha-512 and sha-224, and 4 forces none; otherwise the sender's request parsed from Qp
        /// wins, then s 1 gives sha1 and 9 gives "sha256", and anything else none. Example: s 0
        /// with Qp "optional, sha-256" returns As2SenderEngine.A of that list.
        /// </summary>
        private string GetMicAlgorithm() {
            string requested = null;
            if (!Qp.Equals("")) {
                requested = As2SenderEngine.A(Qp, null);
            }
            if (s == 3) {
                return "md5";
            } else if (s == 2) {
                return "sha1";
            } else if (s == 5) {
                return "sha-256";
            } else if (s == 6) {
                return "sha-384";
            } else if (s == 7) {
                return "sha-512";
            } else if (s == 8) {
                return "sha-224";
            } else if (s == 4) {
                return "";
            } else if (requested != null) {
                return requested;
            } else if (s == 1) {
                return "sha1";
            } else if (s == 9) {
                return "sha256";
            } else {
                return "";
            }
        }

        /// <summary>
        /// cmu 1 signs with pkcs7-signature, 2 never signs, and other values sign only when the
        /// sender asked for pkcs7-signature.
        /// </summary>
        private string GetReceiptSigningProtocol() {
            int requested = 0;
            if (QQ.ToLower().IndexOf("pkcs7-signature") != -1) {
                requested = 1;
            }
            if (cmu == 1) {
                return "pkcs7-signature";
            } else if (cmu == 2) {
                return "";
            } else if (requested == 1) {
                return "pkcs7-signature";
            } else {
                return "";
            }
        }

        /// <summary>
        /// Human-readable part of the receipt. Status bits are masked by errorReportingFlags: 0
        /// gives a success text plus any warning, 32768 a no-data text, anything else a list of
        /// reasons. Example: status 9 with errorReportingFlags 8 leaves 1, so only the decryption
        /// line is listed. Bits 64, 256, 512 and 1024 add no line of their own.
        /// </summary>
        private string BuildMdnText() {
            long status = processingStatus & ~errorReportingFlags;
            string text = "";
            if (status == 0L) {
                text = "The incoming message from " + Qc() + " to " + QE() + " with Id " + cne + " was received successfully. This is not a guarantee that the message has been processed by the receiving translator.\r\n";
                if (!mdnWarning.Equals("")) {
                    text = text + "\r\nA warning has occurred: " + mdnWarning;
                }
                return text;
            }
            if (status == 32768L) {
                return "No EDI data has been processed.";
            }
            text = "The incoming message from " + cnb + " to " + cnc + " with Id " + cne + " was NOT processed successfully. The following error(s) have occurred:\r\n";
            if ((status & 16L) != 0L) {
                text += "\r\nAn unsupported signature protocol was requested.";
            }
            if ((status & 32L) != 0L) {
                text += "\r\nUnsupported MIC algorithms were requested.";
            }
            if ((status & 1L) != 0L) {
                text += "\r\nThe message could not be decrypted.";
            }
            if ((status & 8L) != 0L) {
                text += "\r\nThe sender could not be authenticated.";
            }
            if ((status & 4L) != 0L) {
                text += "\r\nThe message integrity check failed.";
            }
            if ((status & 2L) != 0L) {
                text += "\r\nThe message could not be decompressed.";
            }
            if ((status & 2048L) != 0L) {
                text += "\r\nUnable to write incoming file.";
            }
            if ((status & 128L) != 0L) {
                text += "\r\nUnexpected processing error.";
            }
            text += "\r\n";
            return text;
        }

        /// <summary>
        /// Disposition field: the mode prefix from cmv, then the first masked status bit that
        /// matches, in the order shown. Example: status 5 (decryption and integrity) gives
        /// processed/Error: decryption-failed; status 32768 alone matches no listed bit and ends as
        /// unexpected-processing-error.
        /// </summary>
        private string BuildDisposition() {
            string mode = "";
            if (cmv == 0) {
                mode += "automatic-action/MDN-sent-automatically; ";
            } else if (cmv == 1) {
                mode += "manual-action/MDN-sent-automatically; ";
            } else if (cmv == 2) {
                mode += "manual-action/MDN-sent-manually; ";
            }
            long status = processingStatus & ~errorReportingFlags;
            if (status == 0L && ibe160C.Pb.Dp(mdnWarning)) {
                return mode + "processed";
            } else if (status == 0L) {
                return mode + "processed/Warning: " + mdnWarning;
            } else if ((status & 16L) != 0L) {
                return mode + "failed/Failure: unsupported format";
            } else if ((status & 32L) != 0L) {
                return mode + "failed/Failure: unsupported MIC-algorithms";
            } else if ((status & 1L) != 0L) {
                return mode + "processed/Error: decryption-failed";
            } else if ((status & 8L) != 0L) {
                return mode + "processed/Error: authentication-failed";
            } else if ((status & 4L) != 0L) {
                return mode + "processed/Error: integrity-check-failed";
            } else if ((status & 2L) != 0L) {
                return mode + "processed/Error: decompression-failed";
            } else if ((status & 64L) != 0L) {
                return mode + "processed/Error: insufficient-message-security";
            } else if ((status & 128L) != 0L) {
                return mode + "processed/Error: unexpected-processing-error";
            } else if ((status & 256L) != 0L) {
                return mode + "failed/Failure: Duplicate-filename-encountered, payload rejected";
            } else if ((status & 512L) != 0L) {
                return mode + "failed/Failure: Illegal filename, payload rejected";
            } else if ((status & 1024L) != 0L) {
                return mode + "failed/Failure: Filename for payload not provided, payload rejected";
            } else if ((status & 2048L) != 0L) {
                return mode + "failed/Failure: Unable to write incoming file";
            } else {
                return mode + "processed/Error: unexpected-processing-error";
            }
        }

        /// <summary>
        /// Empty when no MIC algorithm is chosen or no MIC exists; Ej supplies the trailing CRLF.
        /// </summary>
        private string BuildReceivedMicHeader() {
            string algorithm = GetMicAlgorithm();
            if (algorithm.Equals("")) {
                return "";
            }
            string micValue = Ej();
            return ibe160C.Pb.Dp(micValue) ? "" : "Received-Content-MIC: " + micValue;
        }

        /// <summary>
        /// Sender and recipient names used in the success text and recipient fields; subclasses can
        /// override them.
        /// </summary>
        protected internal virtual string Qc() {
            return cnb;
        }

        protected internal virtual string QE() {
            return cnc;
        }

        /// <summary>
        /// Builds the disposition-notification fields in a fixed order; a field present in the
        /// custom lists is written with the custom value instead of the generated one, and custom
        /// fields not used this way are appended at the end.
        /// </summary>
        private string BuildMdnReport() {
            TextBuilder report = new TextBuilder();
            bool[] written = new bool[mdnHeaderNames.j()];
            if (!AppendCustomMdnHeader("Reporting-UA", report, written)) {
                if (mdnReportingUA != null && !mdnReportingUA.Equals("")) {
                    report.hg("Reporting-UA: " + mdnReportingUA + "\r\n");
                }
            }
            AppendCustomMdnHeader("Reporting-UA", report, written);
            AppendCustomMdnHeader("MDN-Gateway", report, written);
            if (!AppendCustomMdnHeader("Original-Recipient", report, written)) {
                report.hg("Original-Recipient: rfc822;" + As2SenderEngine.PL(QE()) + "\r\n");
            }
            if (!AppendCustomMdnHeader("Final-Recipient", report, written)) {
                report.hg("Final-Recipient: rfc822;" + As2SenderEngine.PL(QE()) + "\r\n");
            }
            if (!AppendCustomMdnHeader("Original-Message-ID", report, written)) {
                report.hg("Original-Message-ID: " + cne + "\r\n");
            }
            if (!AppendCustomMdnHeader("Disposition", report, written)) {
                report.hg("Disposition: " + (ibe160C.Pb.Dp(mdnDisposition) ? BuildDisposition() : mdnDisposition) + "\r\n");
            }
            if (!AppendCustomMdnHeader("Received-Content-MIC", report, written)) {
                report.hg(BuildReceivedMicHeader());
            }
            for (int i = 0; i < written.Length; i++) {
                if (!written[i]) {
                    report.hg(mdnHeaderNames.q(i) + ": " + mdnHeaderValues.q(i) + "\r\n");
                }
            }
            return report.H();
        }

        /// <summary>
        /// Receipt headers: the AS2 names are swapped, so this side's name (cnc) goes in AS2-From
        /// and the sender's (cnb) in AS2-To. The message id is generated from "@" plus the sender's
        /// name while unset, and otherwise passed through SetMDNMessageId again.
        /// </summary>
        private string BuildMdnHeaders() {
            string headers = "";
            if (pX != null && pX.Length > 0) {
                headers = headers + pX + ": " + As2SenderEngine.PL(cnc) + "\r\n";
                headers = headers + pQ + ": " + As2SenderEngine.PL(cnb) + "\r\n";
                headers = headers + pp + ": " + cna + "\r\n";
                headers = headers + pY + ": " + ediintFeatures + "\r\n";
                headers = headers + "Subject: " + responseSubject + "\r\n";
                headers += "Content-Description: MIME Message\r\n";
                if (mdnMessageId == null) {
                    SetMDNMessageId("@" + cnb);
                } else {
                    SetMDNMessageId(mdnMessageId);
                }
                headers = headers + "Message-ID: " + GetMDNMessageId() + "\r\n";
            }
            return headers;
        }

        /// <summary>
        /// Builds cnh. A report starting with "@" replaces the generated report with Pb.fE(report,
        /// 1); otherwise the generated report is used with any given report appended. The text
        /// defaults to BuildMdnText. Both go into a multipart/report body, signed when a signing
        /// protocol applies and a certificate exists; headers are the generated headers, the
        /// content header, then the caller's headers.
        /// </summary>
        public virtual void CreateMDNReceipt(string headers, string report, string text) {
            if (report != null && report.StartsWith("@")) {
                report = ibe160C.Pb.fE(report, 1);
            } else {
                string generated = BuildMdnReport();
                if (report != null && report.Length > 0) {
                    generated += report;
                }
                report = generated;
            }
            if (text == null || text.Length == 0) {
                text = BuildMdnText();
            }
            if (headers == null) {
                headers = "";
            }
            MimeMessage receiptMime = new MimeMessage(null, adf);
            receiptMime.m(true);
            receiptMime.KU().K(new MimePart("Content-Type: text/plain", ibe160C.Pb.Dy(text)));
            receiptMime.KU().K(new MimePart("Content-Type: message/disposition-notification", ibe160C.Pb.Dy(report)));
            receiptMime.r("MDNBoundary");
            receiptMime.l();
            string contentHeader = "Content-Type: multipart/report; report-type=disposition-notification; boundary=\"" + receiptMime.KF() + "\"\r\n";
            string protocol = GetReceiptSigningProtocol();
            byte[] body;
            if (ibe160C.Pb.fq(protocol, "pkcs7-signature") && (primaryCert != null || typeOneCert != null)) {
                tO signer = new tO(null, adf);
                if (useCryptoApi) {
                    signer.Config("UseCryptoAPI=true");
                }
                signer.Bw(useOldRsa);
                signer.BP(usePss);
                if (!signWithSecondary) {
                    // Normal signing uses typeOneCert if set, else primaryCert, with typeTwoCert
                    // or else rolloverCert as the second certificate; signWithSecondary uses
                    // secondaryCert alone.
                    if (typeOneCert == null) signer.w(primaryCert); else signer.w(typeOneCert);
                    if (typeTwoCert == null) signer.P(rolloverCert); else signer.P(typeTwoCert);
                } else {
                    signer.w(secondaryCert);
                }
                signer.Br(receiptMime.Ks());
                signer.A(contentHeader);
                signer.y(GetMicAlgorithm().ToUpper());
                signer.r(wrapDigestInfo);
                signer.j();
                contentHeader = signer.oo();
                body = signer.jE();
            } else {
                body = receiptMime.Ks();
            }
            headers = BuildMdnHeaders() + contentHeader + headers;
            string micText = "";
            if (mic != null && mic.Length > 0) {
                micText = ibe160C.Pb.Dj(mic);
            }
            cnh = new Ilx(As2SenderEngine.Pw(headers), body, report, text, micText);
            protocol = GetReceiptSigningProtocol();
            // This check runs after cnh is set, so a receipt exists even when error 741 is thrown.
            if (ibe160C.Pb.fq(protocol, "pkcs7-signature") && primaryCert == null && typeOneCert == null) {
                throw new EdiEngineException(741, "The control has been configured to create a signed receipt, but a cert was not specified, or was not found.");
            }
        }

        /// <summary>
        /// Parses and builds the receipt; errors from either step are passed to z(ex) instead of
        /// propagating, and the receipt step runs even after a parse failure so the receipt can
        /// describe it.
        /// </summary>
        public virtual void ProcessRequest() {
            try {
                ParseRequest();
            } catch (EdiEngineException ex) {
                z(ex);
            }
            try {
                CreateMDNReceipt("", "", "");
            } catch (Exception ex) {
                if (ex is EdiEngineException) {
                    z(ex);
                } else {
                    z(new EdiEngineException(801, EdiEngineException.G(ex)));
                }
            }
            base.H();
        }

        /// <summary>
        /// Used by the constructor, Reset and SendAsyncMDN to build the client that posts
        /// asynchronous receipts.
        /// </summary>
        private static HttpClientBase CreateHttpClient(As2ReceiverEngine receiver, object settings) {
            HttpClientBase client = new HttpClientBase(receiver, settings);
            client.ky("1.1");
            client.SetUserAgent("EDI Integrator AS2Receiver Component - www.nsoftware.com");
            return client;
        }

        /// <summary>
        /// Looks up the InSitu expectation record for this sender and recipient.
        /// </summary>
        protected internal virtual ICd Qg() {
            return y(cnb, cnc);
        }

        internal ICd y(string from, string to) {
            return F(from, to, true, cpb, ref debugInfo);
        }

        /// <summary>
        /// Scans the *.xml files in the InSitu request folder. For incoming messages a record's m
        /// is the sender and o the recipient, swapped otherwise; a record matches when from
        /// contains its sender and to contains its recipient. The newest match by last write time
        /// is returned after its file is copied into inSitu.d() and deleted, so it is used once; a
        /// file that fails to load is logged and skipped. No match returns null.
        /// </summary>
        internal static ICd F(string from, string to, bool incoming, ICz inSitu, ref string log) {
            log = log + "[AS2Receiver, InSitu] Looking for InSitu File from " + from + ".\r\n";
            DirectoryInfo directory = new DirectoryInfo(inSitu.F());
            FileInfo[] files = directory.GetFiles("*.xml");
            long newestTicks = 0L;
            int newestIndex = -1;
            ICd result = null;
            for (int i = 0; i < files.Length; i++) {
                FileInfo file = files[i];
                try {
                    log = log + "[AS2Receiver, InSitu] Examining file in directory : " + file.FullName + "\r\n";
                    ICd candidate = inSitu.Km(file.FullName);
                    string candidateFrom = incoming ? candidate.m : candidate.o;
                    string candidateTo = incoming ? candidate.o : candidate.m;
                    log = log + "[AS2Receiver, InSitu] Looking for " + from + "; this file from " + candidateFrom + " to " + candidateTo + ".\r\n";
                    if (from.IndexOf(candidateFrom) > -1 && to.IndexOf(candidateTo) > -1) {
                        log = log + "[AS2Receiver, InSitu] Timestamp is " + file.LastWriteTime.ToString("r", DateTimeFormatInfo.InvariantInfo) + ".\r\n";
                        long ticks = file.LastWriteTime.Ticks;
                        if (ticks > newestTicks) {
                            newestTicks = ticks;
                            newestIndex = i;
                            result = candidate;
                        }
                    }
                } catch (Exception ex) {
                    log = log + "[AS2Receiver, InSitu] An InSitu error has occured. " + ex.Message + "\r\n\r\nDebug info: \r\n" + inSitu.k;
                }
            }
            if (newestIndex == -1) {
                return null;
            }
            FileInfo selected = files[newestIndex];
            log = log + "[AS2Receiver, InSitu] Returning the file " + selected.FullName + ".\r\n";
            File.Copy(selected.FullName, inSitu.d() + selected.Name, true);
            File.Delete(selected.FullName);
            return result;
        }

        /// <summary>
        /// FileMode.Create truncates an existing file at the path.
        /// </summary>
        private void WriteTextFile(string path, string text) {
            WriteBinaryFile(path, ibe160C.Pb.Dy(text));
        }

        private void WriteBinaryFile(string path, byte[] data) {
            FileStream stream = new FileStream(path, FileMode.Create);
            stream.Write(data, 0, data.Length);
            stream.Close();
        }

        /// <summary>
        /// Null items are never reported; items whose G equals ICO.v are skipped when the step
        /// succeeded.
        /// </summary>
        private bool ShouldReport(ICK item, bool succeeded) {
            if (item == null) {
                return false;
            }
            if (succeeded && item.G == ICO.v) {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Writes the request headers and the two bytes of um.acy to a .uld file in the status
        /// folder named by spec.dqu.X, then wraps cmh with IJw over that file stream, passing on
        /// stream ownership.
        /// </summary>
        private void StartInSituCapture(bool ownsStream) {
            string statusDir = cpb.P();
            ICS spec = cpa.dqz;
            string path = statusDir + spec.dqu.X + ".uld";
            FileStream stream = new FileStream(path, FileMode.Create);
            byte[] headerBytes = ibe160C.Pb.Dy(GetRequestHeadersString());
            stream.Write(headerBytes, 0, headerBytes.Length);
            stream.Write(um.acy, 0, 2);
            cmh = new IJw(cmh, (EngineStream)(Stream)stream, ownsStream);
        }

        /// <summary>
        /// After parsing, writes InSitu status files: a .sts for the spec itself, the payload as
        /// .uld, attachments as .uld when their count matches, pass or fail files for encryption,
        /// signature and compression when those layers were present, and per-file name checks. A
        /// parse failure's message is kept for the summary.
        /// </summary>
        private void WriteInSituParseReport(EdiEngineException failure) {
            string message = "";
            if (failure != null) {
                message = failure.w();
                inSituReport = message;
            }
            debugInfo = debugInfo + "[AS2Receiver, InSitu] After-parse report. Message: " + message + "\r\n";
            ICS spec = cpa.dqz;
            if (spec != null) {
                string statusDir = cpb.P();
                if (ShouldReport(spec.X, true)) {
                    WriteTextFile(statusDir + spec.X.X + ".sts", "");
                }
                bool succeeded = failure == null;
                ICt payloadItem = (ICt)spec.dqt[0];
                if (ShouldReport(payloadItem, succeeded)) {
                    // The payload is written under .wip and then renamed, so the .uld name appears
                    // only once the file is complete; data already on disk is moved from
                    // incomingDirectory instead.
                    string targetPath = statusDir + payloadItem.X + ".uld";
                    string tempPath = statusDir + payloadItem.X + ".wip";
                    if (ediData != null) {
                        byte[] data = ediData.K();
                        if (data != null && data.Length > 0) {
                            WriteBinaryFile(tempPath, ediData.K());
                            File.Move(tempPath, targetPath);
                        } else if (ediData.P().Length > 0) {
                            File.Move(Path.Combine(incomingDirectory, ediData.P()), targetPath);
                        }
                    }
                }
                // Attachment files are moved only when the spec lists exactly one more item than
                // there are attachments, item i matching attachment i-1.
                if (spec.dqt.Count > 1 && mimeParser.KU().j() == spec.dqt.Count - 1) {
                    for (int i = 1; i < spec.dqt.Count; i++) {
                        ICt item = (ICt)spec.dqt[i];
                        if (ShouldReport(item, succeeded)) {
                            string targetPath = statusDir + item.X + ".uld";
                            File.Move(((MimePart)mimeParser.KU().q(i - 1)).F(), targetPath);
                        }
                    }
                }
                if (ShouldReport(spec.Q, succeeded) && !encryptionType.Equals("")) {
                    bool ok = (processingStatus & 1) == 0;
                    WriteTextFile(statusDir + spec.Q.X + (ok ? "_P" : "_N") + ".sts", ok ? "" : message);
                }
                if (ShouldReport(spec.p, succeeded) && !signatureType.Equals("")) {
                    // Bits 4 and 8 (integrity and authentication) decide the signature result.
                    bool ok = (processingStatus & 12) == 0;
                    WriteTextFile(statusDir + spec.p.X + (ok ? "_P" : "_N") + ".sts", ok ? "" : message);
                }
                if (ShouldReport(spec.Y, succeeded) && cmw != 0) {
                    bool ok = (processingStatus & 2) == 0;
                    WriteTextFile(statusDir + spec.Y.X + (ok ? "_P" : "_N") + ".sts", ok ? "" : message);
                }
                for (int i = 0; i < spec.K.Count; i++) {
                    ICK item = (ICK)spec.K[i];
                    if (ShouldReport(item, succeeded)) {
                        string expected = (string)cpa.W[i];
                        string received;
                        // Item 0 is compared with the payload file name, later items with
                        // attachment names, with quotes and spaces trimmed.
                        if (i == 0) {
                            received = payloadFileName.Trim('"', ' ');
                        } else {
                            received = ((IvY)mimeParser.KU().q(i - 1)).EN().Trim('"', ' ');
                        }
                        bool matches = expected.Equals(received);
                        WriteTextFile(statusDir + item.X + (matches ? "_P" : "_N") + ".sts", matches ? "" : "Expected " + expected + "; received " + received);
                    }
                }
            }
        }

        /// <summary>
        /// Compares encryption, signature, compression, receipt request and signed-receipt request
        /// with the expectation record; for AS2 also the sync or async choice and whether an async
        /// URL uses https; and expected against received file names. Each mismatch is added to
        /// inSituReport.
        /// </summary>
        private bool VerifyInSituExpectations() {
            bool matches = true;
            if (cpa.b != !encryptionType.Equals("")) {
                matches = false;
                inSituReport = inSituReport + "\r\nEncryption mismatch. Expected: " + cpa.b + "; Received: " + !encryptionType.Equals("");
            }
            if (cpa.N != !signatureType.Equals("")) {
                matches = false;
                inSituReport = inSituReport + "\r\nSignature mismatch. Expected: " + cpa.N + "; Received: " + !signatureType.Equals("");
            }
            if (cpa.S != cmw.Equals(1)) {
                matches = false;
                inSituReport = inSituReport + "\r\nCompression mismatch. Expected: " + cpa.S + "; Received: " + cmw.Equals(1);
            }
            if (cpa.l != !cnf.Equals("")) {
                matches = false;
                inSituReport = inSituReport + "\r\nMDN request mismatch. Expected: " + cpa.l + "; Received: " + !cnf.Equals("");
            }
            if (cpa.i != !QQ.Equals("")) {
                matches = false;
                inSituReport = inSituReport + "\r\nMDN signature request mismatch. Expected: " + cpa.i + "; Received: " + !QQ.Equals("");
            }
            if (cpa.F == "AS2") {
                if (cpa.dqv != z.Equals("")) {
                    matches = false;
                    inSituReport = inSituReport + "\r\nMDN sync request mismatch. Expected: " + cpa.dqv + "; Received: " + z.Equals("");
                }
                if (!cpa.dqv) {
                    if (cpa.p != (z.ToLower().IndexOf("https") != -1)) {
                        matches = false;
                        inSituReport = inSituReport + "\r\nMDN async SSL request mismatch. Expected: " + cpa.p + "; Received: " + z;
                    }
                }
            }
            if (cpa.dqz != null && cpa.dqz.K.Count > 0) {
                for (int i = 0; i < cpa.W.Count; i++) {
                    string expected = (string)cpa.W[i];
                    string received;
                    if (i == 0) {
                        received = payloadFileName.Trim('"', ' ');
                    } else {
                        received = ((IvY)mimeParser.KU().q(i - 1)).EN().Trim('"', ' ');
                    }
                    if (!expected.Equals(received)) {
                        matches = false;
                        inSituReport = inSituReport + "\r\nExpected " + expected + "; received " + received;
                    }
                }
            }
            return matches;
        }

        /// <summary>
        /// Writes InSitu results after the receipt step: MDN status, receipt headers plus body as
        /// .uld, receipt body copies, and a summary that passes only when no error was held and
        /// processingStatus was 0 with every expectation met.
        /// </summary>
        protected void kl(EdiEngineException failure) {
            bool sent = failure == null;
            string message = sent ? "" : failure.w();
            bool received = processingStatus == 0;
            if (received) {
                received = VerifyInSituExpectations();
            }
            string statusDir = cpb.P();
            ICr mdnSpec = cpa.dqy;
            ICK summary = cpa.drb;
            if (mdnSpec != null) {
                if (mdnSpec.X != null) {
                    if (!(mdnSpec.X.G == ICO.v && failure == null)) {
                        WriteTextFile(statusDir + mdnSpec.X.X + (sent ? "_P" : "_N") + ".sts", sent ? "" : message);
                    }
                }
                if (mdnSpec.a != null) {
                    if (!(mdnSpec.a.G == ICO.v && failure == null)) {
                        string path = statusDir + mdnSpec.a.X + ".uld";
                        FileStream stream = new FileStream(path, FileMode.Create);
                        byte[] bytes = ibe160C.Pb.Dy(cnh.A() + "\r\n");
                        stream.Write(bytes, 0, bytes.Length);
                        bytes = cnh.w();
                        stream.Write(bytes, 0, bytes.Length);
                        stream.Close();
                    }
                }
                if (mdnSpec.dqs != null) {
                    for (int i = 0; i < mdnSpec.dqs.Count; i++) {
                        ICt item = (ICt)mdnSpec.dqs[i];
                        if (!(item.G == ICO.v && failure == null)) {
                            WriteBinaryFile(statusDir + item.X + ".uld", cnh.w());
                        }
                    }
                }
            }
            if (summary != null) {
                bool ok = sent && received;
                string report = "";
                if (!ok) {
                    if (!received) {
                        report = report + "Receive failed: " + inSituReport + "\r\n";
                    }
                    if (!sent) {
                        report = report + "Send MDN failed: " + message + "\r\n";
                    }
                }
                WriteTextFile(statusDir + summary.X + (ok ? "_P" : "_N") + ".sts", ok ? "" : report);
            }
        }

        /// <summary>
        /// Shared by all instances; guards choosing unique target names and copying into them.
        /// </summary>
        private static object syncRoot = new object();
        /// <summary>
        /// Log option names matched by e(); "all" (cmo) enables every kind.
        /// </summary>
        protected internal static string cmo = "all";
        protected internal static string cmp = "status";
        protected internal static string cmq = "errors";
        protected internal static string cmr = "request";
        protected internal static string cms = "payload";
        protected internal static string cmt = "mdn";
        /// <summary>
        /// Sent in the EDIINT-Features header of every receipt that carries AS2 headers.
        /// </summary>
        private static string ediintFeatures = "CEM, multiple-attachments";
    }
}
