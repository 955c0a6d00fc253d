/*
 * Builds, sends and checks outbound AS2 messages over HTTP. As2SenderEngine collects the payload,
 * attachments or certificate-exchange content, passes it through cqn for signing, encryption and
 * compression as configured, adds AS2 and MDN request headers into XC, and posts it through the
 * HttpClientBase members it inherits. The synchronous reply, an MDN file or a sample receipt is
 * loaded into cpq and checked by ProcessMdn and CheckDisposition against the MIC in X and the
 * message id in D recorded at build time. BuildRequest must run before SendRequest, PostToFile or
 * Restart read X, D and XC, and Restart stores a built request under an etag so a later call can
 * resend only the missing byte range. An optional InSitu test (cqz, cra) receives upload and
 * status files written by S, and all logging goes through cpz, filtered by the substring rules of
 * G.
 */
namespace ibe160C {
    using System;
    /// <summary>
    /// One instance holds the settings and per-message state (X, D, XC, cpq, tempFile) of a single
    /// message at a time; ca() returns most of the per-message part to defaults between messages.
    /// </summary>
    internal class As2SenderEngine : HttpClientBase, Ifn, rb, Kt {
        /// <summary>
        /// Owner cast to Iuq when the constructor receives one; every Fire override and Eh forward
        /// to it and do nothing while it is null.
        /// </summary>
        private Iuq component;
        /// <summary>
        /// MIC bytes for the last outgoing message, or for the one restored for verification; null
        /// means no MIC is known. BuildRequest clears it, SetOriginalContentMIC and the send paths
        /// fill it, and CheckDisposition compares it with the MDN's Received-Content-MIC.
        /// </summary>
        protected internal byte[] X = null;
        /// <summary>
        /// Payload source: BuildRequest reads its stream j() first, then the file path P(), then
        /// the bytes K(); y() gives the filename and T() the content type used in headers.
        /// </summary>
        public Ivx cph = new Ivx();
        /// <summary>
        /// Certificate-exchange details; BuildCemRequest turns them into the XML part and, in
        /// request mode, one certificate part per detail.
        /// </summary>
        private IvI cemInfo = new IvI();
        /// <summary>
        /// Raw profile text stored by SetTPInfo for our side and the partner; ApplyProfiles acts
        /// only once both are non-empty.
        /// </summary>
        private string selfProfile = "";
        private string partnerProfile = "";
        protected internal bool J = true;
        public string b = "";
        public string u = "";
        /// <summary>
        /// AS2-Version header value; ca() restores this same default.
        /// </summary>
        public string cpl = "1.2";
        public string cpm = "";
        /// <summary>
        /// Disposition-Notification-Options value. ResolveSignatureAlgorithm takes the earliest
        /// algorithm named here when no signature algorithm is set, and ProcessMdn searches it for
        /// signed-receipt-protocol and signed-receipt-micalg to decide whether a signed receipt and
        /// a MIC check are expected.
        /// </summary>
        public string cpn = "signed-receipt-protocol=optional, pkcs7-signature; signed-receipt-micalg=optional, sha-256, sha1";
        /// <summary>
        /// Receipt delivery option: empty means the MDN comes back in the HTTP reply (logged as
        /// Synchronous), non-empty means asynchronous delivery to this value.
        /// </summary>
        public string cpo = "";
        /// <summary>
        /// Content type of the multipart/related body made by BuildMultipartBody; while non-empty,
        /// BuildRequest uses it in place of the payload's own content type.
        /// </summary>
        public string cpp = "";
        /// <summary>
        /// Last MDN loaded from the HTTP reply, a file, a sample or the caller; GetMDNReceipt falls
        /// back to the empty cpr while this is null.
        /// </summary>
        protected internal Ilx cpq = null;
        protected internal Ilx cpr = new Ilx();
        /// <summary>
        /// Log categories as text. G checks substrings, so the default "all", or any value
        /// containing it, enables every category.
        /// </summary>
        private string logOptions = cps;
        /// <summary>
        /// When true, request headers are logged under a separate .headers suffix instead of being
        /// prefixed to the .req log.
        /// </summary>
        private bool logHeadersToSeparateFile = false;
        public string cpy = "";
        /// <summary>
        /// Log target for this engine; every write below is gated by G and goes to cpz under a
        /// suffix such as .log, .err, .mdn, .dat, .req, .headers or .etag.
        /// </summary>
        protected internal Ivd cpz = null;
        /// <summary>
        /// Directory for asynchronous-MDN verification data, kept with a trailing separator by
        /// SetAsyncMDNInfoDir; empty disables both the write in BuildRequest and the lookup in
        /// VerifyReceipt.
        /// </summary>
        public string cqa = "";
        /// <summary>
        /// Restart directory; when non-empty, Post goes through Restart instead of sending
        /// directly, and SendRequest does not take X from cqn outside the CEM modes.
        /// </summary>
        public string cqb = "";
        /// <summary>
        /// Compression format; SetCompressionFormat accepts only 0 and 1, and BuildRequest
        /// compresses only when it is 1.
        /// </summary>
        public int cqc = 0;
        /// <summary>
        /// Extra MIME parts; while any are present BuildRequest wraps the payload into a
        /// multipart/related body. ca() does not clear this list.
        /// </summary>
        private EngineArrayList attachments = new EngineArrayList();
        /// <summary>
        /// Receipt signer certificate. ProcessMdn verifies with it and the rollover certificate
        /// when either is set, then replaces it with the signer the verifier reports.
        /// </summary>
        public CertificateObject M = null;
        private CertificateObject rolloverReceiptSignerCert = null;
        /// <summary>
        /// Chooses the slot GetReceiptSignerCert and SetReceiptSignerCert use: 1 means the rollover
        /// slot, any other value means M.
        /// </summary>
        private int receiptSignerCertType = 0;
        /// <summary>
        /// Message id used by the previous BuildRequest; if D still equals it, a fresh local part
        /// is generated so two builds do not share an id.
        /// </summary>
        private string lastMessageId = "";
        /// <summary>
        /// Encoded message id used in log and info-file names: D, its PG hash when hashLogNames is
        /// set, or the IEC.x form when Eg expands MessageId.
        /// </summary>
        public string o = "";
        public string D = "";
        /// <summary>
        /// When true, message ids used in log and info-file names go through PG first.
        /// </summary>
        private bool hashLogNames = false;
        private bool quoteEncodedMessageId = true;
        /// <summary>
        /// True only after SetMessageId stored a caller-supplied id verbatim; NewMessageId and
        /// RefreshMessageId clear it.
        /// </summary>
        protected internal bool c = false;
        private bool binarySignature = false;
        /// <summary>
        /// Parallel lists of custom request headers: index i of headerNames belongs to index i of
        /// headerValues, and SetRequestHeader keeps them in step.
        /// </summary>
        private EngineArrayList headerNames = new EngineArrayList();
        private EngineArrayList headerValues = new EngineArrayList();
        public string E = "";
        /// <summary>
        /// Debug text appended to by the methods here and returned by the DebugInfo option.
        /// </summary>
        protected internal string W = "";
        /// <summary>
        /// Header names for the AS2 identity, version and features headers. dC skips the AS2 block
        /// when XT is empty, and BuildRequest skips the AS2From or AS2To presence check when z or
        /// XT is empty.
        /// </summary>
        protected internal string z = "AS2-From";
        protected internal string XT = "AS2-To";
        protected internal string XX = "AS2-Version";
        protected internal string Xb = "EDIINT-Features";
        /// <summary>
        /// EDIINT-Features value written by dC with the other AS2 headers.
        /// </summary>
        protected internal string Xu = "CEM, multiple-attachments, AS2-Reliability";
        /// <summary>
        /// ApplyB64Encoding option; selects part encoding 2 rather than 4 in multipart bodies and,
        /// for messages with no signing, encryption or compression, wraps the payload in a MIME
        /// part made through tA.
        /// </summary>
        protected internal bool cqi = false;
        private string[] reservedHeaders = new string[16];
        /// <summary>
        /// Header block for the request being built: dC's AS2 headers plus the content headers
        /// BuildRequest adds; SendRequest and PostToFile hand it to km, and Restart stores it on
        /// disk.
        /// </summary>
        protected internal string XC = "";
        /// <summary>
        /// Restart key made from the AS2To digest and the hex MIC; empty means the next Restart
        /// builds and stores a fresh request.
        /// </summary>
        private string etag = "";
        private bool acceptAnySignerCert = false;
        private int sslAcceptServerCertType = 0;
        /// <summary>
        /// Reused MIME writer for multipart bodies; BuildMultipartBody clears its part list before
        /// each use and calls U() afterwards.
        /// </summary>
        private MimeMessage mimeWriter = null;
        protected internal tE cqn = null;
        /// <summary>
        /// When non-empty, BufferRequest spools into a temp file in this directory instead of
        /// memory; tempFile records that file so SendRequest and PostToFile can delete it
        /// afterwards.
        /// </summary>
        private string encodeToTempDir = "";
        private FilePath tempFile = null;
        private bool sendContentTransferEncoding = true;
        /// <summary>
        /// Byte count read by BufferRequest, used as Content-Length by PostToFile.
        /// </summary>
        private long encodedLength = 0;
        private bool includeHeaders = true;
        /// <summary>
        /// Headers recorded by PostToFile when IncludeHeaders is off, readable through the
        /// MessageHeaders option.
        /// </summary>
        private string messageHeaders = "";
        /// <summary>
        /// 0 for a normal payload, 1 while building a certificate-exchange request, 2 for a
        /// response; set to 1 or 2 only inside try blocks whose finally puts it back to 0.
        /// </summary>
        private int cemMode = 0;
        private string customData = "";
        /// <summary>
        /// When true, CheckDisposition does not raise processed/warning dispositions.
        /// </summary>
        private bool allowMdnWarnings = false;
        private bool normalizeMic = false;
        private bool acceptAnyHashAlgorithm = false;
        private string requiredSignatureAlgorithms = "";
        private string rsaHashAlgorithm = "sha256";
        private string mgf1HashAlgorithm = "";
        private string oaepParams = "";
        /// <summary>
        /// MIC hash code used throughout: 1 sha1, 2 md5, 3 sha-224, 4 sha-256, 5 sha-384, 6
        /// sha-512, 0 none chosen.
        /// </summary>
        private int micAlgorithm = 0;
        /// <summary>
        /// Capture buffers: cqx collects data passed to p only while an InSitu test is active, cqy
        /// collects data passed to Q on every send; S writes them into test files.
        /// </summary>
        protected internal ByteBuffer cqx = null;
        protected internal ByteBuffer cqy = null;
        /// <summary>
        /// InSitu settings set through options: XJ my id, XY data dir, XF request dir, XH log dir,
        /// Xr status dir, Xn archive dir, Xv payload dir.
        /// </summary>
        protected internal string XJ = "";
        protected internal string XY = "";
        protected internal string XF = "";
        protected internal string XH = "";
        protected internal string Xr = "";
        protected internal string Xn = "";
        protected internal string Xv = "";
        /// <summary>
        /// Current InSitu test and its configuration; the calls to S in this class happen only
        /// while cqz is non-null.
        /// </summary>
        protected ICd cqz = null;
        protected ICz cra = null;
        /// <summary>
        /// True only while ProcessMdn runs on behalf of VerifyReceipt, so S picks the MDN itself
        /// rather than the captured HTTP response.
        /// </summary>
        private bool verifyingReceipt = false;
        /// <summary>
        /// Order matters: cpz, mimeWriter and cqn must exist before the message id, headers and log
        /// filename are set, and Qh reads header-name fields that the field initializers have
        /// already filled.
        /// </summary>
        public As2SenderEngine(object owner, object context) : base(owner, context) {
            if (owner is Iuq) {
                component = (Iuq)owner;
            }
            cpz = new Ivd(this);
            mimeWriter = new MimeMessage(null, context);
            cqn = new tE(context);
            // Gives D a generated value before any send.
            NewMessageId();
            Qh();
            ky("1.1");
            SetUserAgent("EDI Integrator AS2Sender Component - www.nsoftware.com");
            cB(262144);
            cpz.w("%Timestamp%-sent");
        }
        /// <summary>
        /// Fills reservedHeaders from the current values of XT, z, XX and Xb, so changing those
        /// fields afterwards does not change this list.
        /// </summary>
        protected internal virtual void Qh() {
            int index = 0;
            reservedHeaders[index++] = "Accept";
            reservedHeaders[index++] = "From";
            reservedHeaders[index++] = "Referer";
            reservedHeaders[index++] = "Pragma";
            reservedHeaders[index++] = "Date";
            reservedHeaders[index++] = XT;
            reservedHeaders[index++] = z;
            reservedHeaders[index++] = XX;
            reservedHeaders[index++] = Xb;
            reservedHeaders[index++] = "Subject";
            reservedHeaders[index++] = "Message-Id";
            reservedHeaders[index++] = "Disposition-Notification-To";
            reservedHeaders[index++] = "Disposition-Notification-Options";
            reservedHeaders[index++] = "Receipt-Delivery-Option";
            reservedHeaders[index++] = "Host";
            reservedHeaders[index++] = "Content-Length";
        }
        /// <summary>
        /// Returns per-message settings to their defaults and generates a new message id.
        /// Attachments, log options, receipt signer certs, TLS and InSitu settings and most flags
        /// are left as they were and carry over to the next message.
        /// </summary>
        public override void ca() {
            base.ResetHeaders();
            cqz = null;
            X = null;
            cph = new Ivx();
            b = "";
            u = "";
            cpl = "1.2";
            cpm = "";
            cpn = "signed-receipt-protocol=optional, pkcs7-signature; signed-receipt-micalg=optional, sha-256, sha1";
            cpo = "";
            cqc = 0;
            cpq = null;
            lastMessageId = "";
            cpy = "";
            D = "";
            c = false;
            E = "";
            etag = "";
            encodeToTempDir = "";
            base.Pa(null);
            selfProfile = "";
            partnerProfile = "";
            headerNames = new EngineArrayList();
            headerValues = new EngineArrayList();
            mimeWriter.Kx();
            sendContentTransferEncoding = false;
            includeHeaders = true;
            messageHeaders = "";
            // A fresh id keeps the next message from reusing the previous D.
            NewMessageId();
            cpz.w("%Timestamp%-sent");
            cqn.b();
        }
        /// <summary>AS2 From header.</summary>
        public string GetAS2From() {
            return b;
        }
        public void SetAS2From(string value) {
            b = value;
        }
        /// <summary>AS2 To header.</summary>
        public string GetAS2To() {
            return u;
        }
        public void SetAS2To(string value) {
            u = value;
        }
        /// <summary>AS2 version.</summary>
        public string GetAS2Version() {
            return cpl;
        }
        public void SetAS2Version(string value) {
            cpl = value;
        }
        /// <summary>Type of compression to apply.</summary>
        public int GetCompressionFormat() {
            return cqc;
        }
        public void SetCompressionFormat(int value) {
            // Only 0 and 1 are accepted; anything else raises 511 and keeps the old value.
            if (!(value == 0 ? true : value == 1)) {
                throw new EdiEngineException(511, "Unsupported compression format.");
            }
            cqc = value;
        }
        /// <summary>The file to transmit.</summary>
        public Ivx GetEDIData() {
            return cph;
        }
        public void SetEDIData(Ivx value) {
            cph = value;
        }
        public string GetEncryptionAlgorithm() {
            return cqn.y();
        }
        public void SetEncryptionAlgorithm(string value) {
            cqn.T(value);
        }
        public string GetLogFile() {
            return cpz.l();
        }
        public string GetLogDirectory() {
            return cpz.U();
        }
        public void SetLogDirectory(string value) {
            cpz.U(value);
        }
        public string GetLogOptions() {
            return logOptions;
        }
        public void SetLogOptions(string value) {
            logOptions = value;
        }
        /// <summary>
        /// True when logOptions contains "all" anywhere or contains the given category. Matching is
        /// by substring, so for example "status,mdn" enables G("status") and G("mdn") but not
        /// G("errors").
        /// </summary>
        protected internal bool G(string option) {
            return logOptions.IndexOf(cps) != -1 || !(logOptions.IndexOf(option) == -1);
        }
        public string GetAsyncMDNInfoDir() {
            return cqa;
        }
        public void SetAsyncMDNInfoDir(string dir) {
            // Clearing first makes an empty argument disable the feature. Otherwise cqa becomes
            // FilePath(dir).ww() with FilePath.wu() appended when it does not already end with it,
            // and the directory is created when v() is false; any exception becomes 614.
            cqa = "";
            bool skip = !dir.Equals("");
            if (skip) {
                try {
                    cqa = new FilePath(dir).ww();
                    skip = cqa.EndsWith("" + FilePath.wu());
                    if (!skip) {
                        cqa = cqa + FilePath.wu();
                    }
                    skip = new FilePath(cqa).v();
                    if (!skip) {
                        new FilePath(cqa).wc();
                    }
                } catch (System.Exception ex) {
                    throw new EdiEngineException(614, EdiEngineException.G(ex));
                }
            }
        }
        public string GetMDNDeliveryOption() {
            return cpo;
        }
        public void SetMDNDeliveryOption(string value) {
            cpo = value;
        }
        /// <summary>Disposition-Notification-Options header value.</summary>
        public string GetMDNOptions() {
            return cpn;
        }
        public void SetMDNOptions(string value) {
            // Accepts either a full option string, stored as given, or a bare algorithm name in
            // any case (sha1, sha-1, md5, sha-256, sha-384, sha-512, sha-224), which is expanded
            // into a full string asking for a signed receipt with that single MIC algorithm.
            // "SHA-256" becomes the string ending "micalg=optional, sha-256", while "sha256"
            // without the hyphen matches nothing and is stored verbatim.
            bool skip = !value.ToLower().Equals("sha1") && !value.ToLower().Equals("sha-1");
            if (!skip) {
                value = "signed-receipt-protocol=optional, pkcs7-signature; signed-receipt-micalg=optional, sha1";
            } else {
                skip = !value.ToLower().Equals("md5");
                if (!skip) {
                    value = "signed-receipt-protocol=optional, pkcs7-signature; signed-receipt-micalg=optional, md5";
                } else {
                    skip = !value.ToLower().Equals("sha-256");
                    if (!skip) {
                        value = "signed-receipt-protocol=optional, pkcs7-signature; signed-receipt-micalg=optional, sha-256";
                    } else {
                        skip = !value.ToLower().Equals("sha-384");
                        if (!skip) {
                            value = "signed-receipt-protocol=optional, pkcs7-signature; signed-receipt-micalg=optional, sha-384";
                        } else {
                            skip = !value.ToLower().Equals("sha-512");
                            if (!skip) {
                                value = "signed-receipt-protocol=optional, pkcs7-signature; signed-receipt-micalg=optional, sha-512";
                            } else {
                                skip = !value.ToLower().Equals("sha-224");
                                if (!skip) {
                                    value = "signed-receipt-protocol=optional, pkcs7-signature; signed-receipt-micalg=optional, sha-224";
                                }
                            }
                        }
                    }
                }
            }
            cpn = value;
        }
        /// <summary>Disposition-Notification-To address.</summary>
        public string GetMDNTo() {
            return cpm;
        }
        public void SetMDNTo(string value) {
            cpm = value;
        }
        /// <summary>Unique identifier for each message.</summary>
        public virtual string GetMessageId() {
            return D;
        }
        public void SetMessageId(string messageId) {
            // An empty id regenerates through RefreshMessageId. An id starting with '@' goes
            // through Pb.fE from index 1, each listed character becomes '_', D is set to "x@" plus
            // the result and RefreshMessageId then rebuilds D around its '@'. Any other id is
            // stored verbatim and c is set to mark it caller-supplied.
            c = false;
            char[] invalid;
            bool skip = !messageId.Equals("");
            if (!skip) {
                this.RefreshMessageId();
            } else {
                skip = !messageId.StartsWith("@");
                if (!skip) {
                    messageId = ibe160C.Pb.fE(messageId, 1);
                    invalid = new char[]{'"', '(', ')', '<', '>', '[', ']', ':', ';', '@', ',', '.', ' ', '\t', '\r', '\n'};
                    for (int index = 0; index < invalid.Length; index++) {
                        messageId = messageId.Replace(invalid[index], '_');
                    }
                    D = "x@" + messageId;
                    this.RefreshMessageId();
                } else {
                    D = messageId;
                    c = true;
                }
            }
        }
        public void SetOriginalContentMIC(string mic) {
            OJ lines;
            string line, message;
            // Reads text in the "mic, algorithm" form GetOriginalContentMIC produces, one entry
            // per CRLF-separated line. Each line must end with one of the listed lower-case
            // suffixes or 524 is thrown; the part before the suffix, through Pb.W and Pb.DS,
            // becomes X and micAlgorithm gets the matching code, a later line overwriting an
            // earlier one. An empty argument clears X but leaves micAlgorithm as it was.
            bool skip = !mic.Equals("");
            if (!skip) {
                X = null;
            } else {
                lines = new OJ(mic, "\r\n");
                while (lines.K()) {
                    line = lines.H();
                    skip = !line.EndsWith(", sha1");
                    if (!skip) {
                        micAlgorithm = 1;
                        X = ibe160C.Pb.DS(ibe160C.Pb.W(line, 0, line.ToLower().IndexOf(", sha1")));
                    } else {
                        skip = !line.EndsWith(", sha-1");
                        if (!skip) {
                            micAlgorithm = 1;
                            X = ibe160C.Pb.DS(ibe160C.Pb.W(line, 0, line.ToLower().IndexOf(", sha-1")));
                        } else {
                            skip = !line.EndsWith(", md5");
                            if (!skip) {
                                micAlgorithm = 2;
                                X = ibe160C.Pb.DS(ibe160C.Pb.W(line, 0, line.ToLower().IndexOf(", md5")));
                            } else {
                                skip = !line.EndsWith(", sha-256");
                                if (!skip) {
                                    micAlgorithm = 4;
                                    X = ibe160C.Pb.DS(ibe160C.Pb.W(line, 0, line.ToLower().IndexOf(", sha-256")));
                                } else {
                                    skip = !line.EndsWith(", sha-384");
                                    if (!skip) {
                                        micAlgorithm = 5;
                                        X = ibe160C.Pb.DS(ibe160C.Pb.W(line, 0, line.ToLower().IndexOf(", sha-384")));
                                    } else {
                                        skip = !line.EndsWith(", sha-512");
                                        if (!skip) {
                                            micAlgorithm = 6;
                                            X = ibe160C.Pb.DS(ibe160C.Pb.W(line, 0, line.ToLower().IndexOf(", sha-512")));
                                        } else {
                                            skip = !line.EndsWith(", sha-224");
                                            if (!skip) {
                                                micAlgorithm = 3;
                                                X = ibe160C.Pb.DS(ibe160C.Pb.W(line, 0, line.ToLower().IndexOf(", sha-224")));
                                            } else {
                                                message = "Unrecognized or absent hashing algorithm name in MIC value " + line;
                                                throw new EdiEngineException(524, message);
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }
        /// <summary>MIC used to validate any MDN responses to this request.</summary>
        public string GetOriginalContentMIC() {
            // Renders X through Pb.Dj followed by ", ", the name for micAlgorithm and a CRLF;
            // gives "" when X is null and no suffix when micAlgorithm is 0.
            string result = "";
            bool skip = X == null;
            if (!skip) {
                result += ibe160C.Pb.Dj(X);
                skip = !(micAlgorithm == 2);
                if (!skip) result += ", md5\r\n"; else {
                    skip = !(micAlgorithm == 1);
                    if (!skip) result += ", sha1\r\n"; else {
                        skip = !(micAlgorithm == 4);
                        if (!skip) result += ", sha-256\r\n"; else {
                            skip = !(micAlgorithm == 5);
                            if (!skip) result += ", sha-384\r\n"; else {
                                skip = !(micAlgorithm == 6);
                                if (!skip) result += ", sha-512\r\n"; else {
                                    skip = !(micAlgorithm == 3);
                                    if (!skip) result += ", sha-224\r\n";
                                }
                            }
                        }
                    }
                }
            }
            return result;
        }
        public CertificateObject GetReceiptSignerCert() {
            // Type 1 routes to the rollover slot; any other type uses M.
            if (receiptSignerCertType == 1) {
                return rolloverReceiptSignerCert;
            } else return M;
        }
        public void SetReceiptSignerCert(CertificateObject cert) {
            if (receiptSignerCertType == 1) {
                rolloverReceiptSignerCert = cert;
            } else M = cert;
        }
        public void SetSSLAcceptServerCert(CertificateObject cert) {
            // With sslAcceptServerCertType 1 the cert is kept in the inherited ags field;
            // otherwise it goes to Tm and is read back through vm.
            if (sslAcceptServerCertType == 1) {
                ags = cert;
            } else {
                Tm(cert);
            }
        }
        public CertificateObject GetSSLAcceptServerCert() {
            if (sslAcceptServerCertType == 1) {
                return ags;
            } else {
                return this.vm();
            }
        }
        /// <summary>The headers and content returned in the MDN.</summary>
        public Ilx GetMDNReceipt() {
            // The empty cpr lets callers read headers and content without a null check before any
            // MDN is loaded.
            return cpq == null ? cpr : cpq;
        }
        public void SetMDNReceipt(Ilx mdn) {
            // The partner sends the MDN, so its AS2-From becomes our AS2To (u) and its AS2-To our
            // AS2From (b), both unquoted by PY. With an InSitu id set the matching test is loaded,
            // then D takes cpq.H() and o its PG form when hashLogNames is set. A parse failure is
            // logged to whichever of .log, .err and .mdn G allows and rethrown as 611; an empty id
            // afterwards is logged and raised the same way.
            cpq = mdn;
            EngineArrayList headers;
            string message, error;
            bool skip;
            try {
                headers = new EngineArrayList();
                MimeHeaders.F(headers, cpq.A());
                u = PY(tO.S(headers, z));
                b = PY(tO.S(headers, XT));
                skip = XJ == null || !(XJ.Length > 0);
                if (!skip) {
                    this.LoadInSituTest();
                }
                D = cpq.H();
                skip = !hashLogNames;
                if (!skip) {
                    o = PG(D);
                }
            } catch (System.Exception ex) {
                skip = cpz.m() || cpz.A();
                if (!skip) {
                    cpz.v();
                }
                message = "Could not parse incoming message as an MDN: " + EdiEngineException.G(ex);
                skip = !G(cpt);
                if (!skip) {
                    cpz.e(".log", message);
                }
                skip = !G(L);
                if (!skip) {
                    cpz.e(".err", message);
                }
                skip = !G(Y);
                if (!skip) {
                    cpz.e(".mdn", cpq.A() + "\r\n");
                    cpz.o(".mdn", cpq.w());
                }
                error = "Message was not a valid Message Disposition Notification.";
                throw new EdiEngineException(611, error);
            }
            skip = D != null && !D.Equals("");
            if (!skip) {
                message = "Could not parse Message Id in MDN.";
                skip = cpz.m() || cpz.A();
                if (!skip) {
                    cpz.v();
                }
                skip = !G(cpt);
                if (!skip) {
                    cpz.e(".log", message);
                }
                skip = !G(L);
                if (!skip) {
                    cpz.e(".err", message);
                }
                skip = !G(Y);
                if (!skip) {
                    cpz.e(".mdn", cpq.A() + "\r\n");
                    cpz.o(".mdn", cpq.w());
                }
                error = "Was not able to find a MessageId.";
                throw new EdiEngineException(611, error);
            }
        }
        /// <summary>Certificates to use in message encryption.</summary>
        public EngineArrayList GetRecipientCerts() {
            return cqn.n();
        }
        /// <summary>Signature algorithm.</summary>
        public string GetSignatureAlgorithm() {
            return cpy;
        }
        public void SetSignatureAlgorithm(string value) {
            // Iul.T normalizes the name and any EdiEngineException it raises becomes 601. A
            // non-empty result also goes to SetMDNOptions, which rewrites the MDN options only
            // when the name is one of its bare algorithm names, so signature and requested receipt
            // MIC agree.
            try {
                cpy = Iul.T(value);
            } catch (EdiEngineException) {
                throw new EdiEngineException(601, "Unsupported signature algorithm.");
            }
            if (cpy.Length > 0) {
                this.SetMDNOptions(cpy);
            }
        }
        public CertificateObject GetSigningCert() {
            return cqn.T();
        }
        public CertificateObject GetRolloverSigningCert() {
            return cqn.F();
        }
        /// <summary>Cert to use for message signing.</summary>
        public void SetSigningCert(CertificateObject cert) {
            // null clears the signing cert, which turns signing off in BuildRequest; a non-null
            // cert must pass pb() or 223 is raised before cqn changes.
            if (!(cert == null ? true : cert.pb())) {
                throw new EdiEngineException(223, "SigningCert must have a private key.");
            }
            cqn.n(cert);
        }
        public void SetRolloverSigningCert(CertificateObject cert) {
            if (!(cert == null ? true : cert.pb())) {
                throw new EdiEngineException(223, "RolloverSigningCert must have a private key.");
            }
            cqn.S(cert);
        }
        public bool GetAcceptAnySignerCert() {
            return acceptAnySignerCert;
        }
        public void SetAcceptAnySignerCert(bool value) {
            acceptAnySignerCert = value;
        }
        /// <summary>Subject line of the request.</summary>
        public string GetSubject() {
            return E;
        }
        public void SetSubject(string value) {
            E = value;
        }
        public EngineArrayList GetAttachments() {
            return this.attachments;
        }
        public EngineArrayList GetCEMDetails() {
            return cemInfo.S();
        }
        public string GetEtag() {
            return etag;
        }
        public void SetEtag(string value) {
            etag = value;
        }
        public string GetRestartDirectory() {
            return cqb;
        }
        public void SetRestartDirectory(string value) {
            cqb = value;
        }
        public string GetLogFilename() {
            return cpz.o();
        }
        public void SetLogFilename(string value) {
            cpz.w(value);
        }
        public void SetRSAHashAlgorithm(string value) {
            rsaHashAlgorithm = value;
        }
        public string GetRSAHashAlgorithm() {
            return rsaHashAlgorithm;
        }
        public string GetMGF1HashAlgorithm() {
            return mgf1HashAlgorithm;
        }
        public void SetMGF1HashAlgorithm(string value) {
            mgf1HashAlgorithm = value;
        }
        public void SetOAEPParams(string value) {
            oaepParams = value;
        }
        public string GetOAEPParams() {
            return oaepParams;
        }
        public void SetTPInfo(string profile) {
            // IEC parses the profile; a q() of "self" stores it as our profile and anything else
            // as the partner's. ApplyProfiles then runs but changes nothing until both are stored.
            IEC parsed = new IEC(null, this);
            parsed.Ka(profile);
            if (parsed.q().Equals("self")) {
                selfProfile = profile;
            } else {
                partnerProfile = profile;
            }
            this.ApplyProfiles();
        }
        /// <summary>
        /// Builds D from two Pb.P() values joined by '@' and clears c.
        /// </summary>
        private void NewMessageId() {
            string localPart = ibe160C.Pb.P();
            string domain = ibe160C.Pb.P();
            D = localPart + "@" + domain;
            c = false;
        }
        /// <summary>
        /// Puts a new Pb.P() value in front of what Pb.fE returns for D at its '@' index; if that
        /// throws, NewMessageId replaces D entirely.
        /// </summary>
        private void RefreshMessageId() {
            try {
                string localPart = ibe160C.Pb.P();
                D = localPart + ibe160C.Pb.fE(D, D.IndexOf('@'));
                c = false;
            } catch (System.Exception) {
                NewMessageId();
            }
        }
        /// <summary>
        /// Event forwarders: each passes its arguments to the matching Fire method on component and
        /// does nothing without one.
        /// </summary>
        public override void k(int code, string description) {
            if (component != null) {
                component.FireConnected(code, description);
            }
        }
        public override void V(int code, string description) {
            if (component != null) {
                component.FireDisconnected(code, description);
            }
        }
        public override void FireError(int code, string description) {
            if (component != null) {
                component.FireError(code, description);
            }
        }
        public override void FireHeader(string field, string value) {
            if (component != null) {
                component.FireHeader(field, value);
            }
        }
        public override void FireStartTransfer(int direction) {
            if (component != null) {
                component.FireStartTransfer(direction);
            }
        }
        public override void FireEndTransfer(int direction) {
            if (component != null) {
                component.FireEndTransfer(direction);
            }
        }
        public override void FireTransfer(int direction, long bytesTransferred, int percentDone, byte[] text) {
            if (component != null) {
                component.FireTransfer(direction, bytesTransferred, percentDone, text);
            }
        }
        public void Eh(string logType, byte[] text) {
            if (component != null) component.FireLog(logType, text);
        }
        public override void FireSSLStatus(string message) {
            // The base always receives the message first. The status log gets only the text from
            // "Negotiated SSL parameters" onward, and only when aem is set, is the very object
            // wx.o() returns, and the status category is enabled.
            base.FireSSLStatus(message);
            int index;
            bool skip = aem == null || !((object)wx.o() == (object)aem);
            if (!skip) {
                skip = !G(cpt) || !message.Contains("Negotiated SSL parameters");
                if (!skip) {
                    index = message.IndexOf("Negotiated SSL parameters");
                    message = ibe160C.Pb.fE(message, index);
                    cpz.e(".log", "\r\n" + message + "\r\n");
                }
            }
        }
        public void I(string aa, string ab, bool ac, bool ad, bool af) {
        }
        public void ch(string aa, string ab, string ac) {
        }
        public void cY(string aa, string ab) {
        }
        /// <summary>
        /// Copies each chunk into cqy before the base class handles it, adding the bytes from oR()
        /// after the last chunk; capture happens only once SendRequest has created cqy.
        /// </summary>
        public override void Q(byte[] data, bool last) {
            bool skip = cqy == null;
            if (!skip) {
                cqy.d(data);
                skip = !last;
                if (!skip) {
                    cqy.d(oR());
                }
            }
            base.Q(data, last);
        }
        /// <summary>
        /// Copies data into cqx when an InSitu send created it, then lets the base class continue.
        /// </summary>
        public override void p(int code, byte[] data) {
            if (cqx != null) {
                cqx.d(data);
            }
            base.p(code, data);
        }
        /// <summary>
        /// Index of the first custom header whose name matches under Pb.fq, or -1 when none does.
        /// </summary>
        public int PV(string name) {
            for (int index = 0; index < headerNames.j(); index++) {
                if (ibe160C.Pb.fq(name, (string)headerNames.q(index))) {
                    return index;
                }
            }
            return -1;
        }
        /// <summary>
        /// Resolves both paths to full form and checks the target starts with the directory plus a
        /// separator, ignoring case. The added separator keeps "/mdn2/x" from counting as inside
        /// "/mdn", and full-path resolution makes "/mdn/../x" count as outside.
        /// </summary>
        private static bool IsWithinDir(string dir, string path) {
            string basePath = System.IO.Path.GetFullPath(dir);
            string separator = System.IO.Path.DirectorySeparatorChar.ToString();
            if (!basePath.EndsWith(separator)) basePath += separator;
            return System.IO.Path.GetFullPath(path).StartsWith(basePath, System.StringComparison.OrdinalIgnoreCase);
        }
        /// <summary>
        /// Linear scan of the 16 reserved names using Pb.fq.
        /// </summary>
        private bool IsReservedHeader(string name) {
            for (int index = 0; index < reservedHeaders.Length; index++) {
                if (ibe160C.Pb.fq(name, reservedHeaders[index])) {
                    return true;
                }
            }
            return false;
        }
        /// <summary>
        /// Copies settings from both profiles in a fixed order and does nothing unless SetTPInfo
        /// stored both. Later steps rely on earlier ones: the MDN options and delivery option
        /// change only after MDNTo is decided, and the receipt-signer fallback and the encryption
        /// check use the partner encryption cert read first. A missing required value raises 618
        /// partway through, leaving earlier steps applied.
        /// </summary>
        private void ApplyProfiles() {
            IEC self = new IEC(null, this);
            IEC partner = new IEC(null, this);
            string message;
            FilePath sentDir;
            CertificateObject encryptionCert, receiptCert, signingCert, fallbackCert;
            bool skip = !selfProfile.Equals("") && !partnerProfile.Equals("");
            if (skip) {
                self.Ka(selfProfile);
                partner.Ka(partnerProfile);
                skip = self.hF() == null;
                if (!skip) {
                    SetAS2From(self.hF());
                }
                skip = partner.hF() == null;
                if (!skip) {
                    this.SetAS2To(partner.hF());
                }
                // An SSL cert from our profile is passed to cR only when hi() is also non-null;
                // otherwise 618 is raised.
                skip = self.hS() == null;
                if (!skip) {
                    skip = !(self.hi() == null);
                    if (!skip) {
                        message = "SSL cert specified, but SSL cert password omitted.";
                        throw new EdiEngineException(618, message);
                    }
                    cR(self.hS());
                }
                // Creates a Sent folder under partner.C() and uses it as log directory when it
                // exists and wP() holds; any exception here is ignored, so the log directory stays
                // as it was.
                skip = partner.C() == null;
                if (!skip) {
                    try {
                        sentDir = new FilePath(partner.C(), "Sent");
                        skip = sentDir.v();
                        if (!skip) {
                            sentDir.wc();
                        }
                        skip = !sentDir.v() || !sentDir.wP();
                        if (!skip) {
                            SetLogDirectory(sentDir.ww());
                        }
                    } catch (System.Exception) {
                    }
                }
                // When partner.PD() holds, MDNTo comes from self.hq() or, when that is empty, a
                // fixed placeholder address so an MDN is still requested.
                skip = !partner.PD();
                if (!skip) {
                    skip = self.hq() == null || self.hq().Equals("");
                    if (!skip) {
                        this.SetMDNTo(self.hq());
                    } else {
                        this.SetMDNTo("request-mdn@none.org");
                    }
                }
                // Only with MDNTo set: cpn is emptied when partner.Px() is false, and when
                // partner.Pq() holds the delivery option comes from self.hT(), which must be
                // present or 618 is raised.
                skip = cpm.Equals("");
                if (!skip) {
                    skip = partner.Px();
                    if (!skip) {
                        cpn = "";
                    }
                    skip = partner.Pq();
                    if (!skip) {
                        skip = !(self.hT() == null);
                        if (!skip) {
                            message = "Async MDN requested, but url for Async MDN not specified.";
                            throw new EdiEngineException(618, message);
                        }
                        this.SetMDNDeliveryOption(self.hT());
                    }
                }
                // A partner encryption cert replaces the whole recipient list with that single
                // cert.
                encryptionCert = partner.hG();
                skip = encryptionCert == null;
                if (!skip) {
                    cqn.n().Clear();
                    cqn.n().Add(encryptionCert);
                }
                // With partner.Ph() true the algorithm is fixed to "3DES" and a partner encryption
                // cert is required; otherwise the algorithm is cleared, and BuildRequest then
                // encrypts nothing because it needs a non-empty algorithm.
                skip = !partner.Ph();
                if (!skip) {
                    skip = !(encryptionCert == null);
                    if (!skip) {
                        message = "Encryption preferred, but partner's encryption cert not specified.";
                        throw new EdiEngineException(618, message);
                    }
                    SetEncryptionAlgorithm("3DES");
                } else {
                    SetEncryptionAlgorithm("");
                }
                // With partner.Px() true the receipt signer is the partner's hC() cert, else its
                // encryption cert; having neither raises 618.
                skip = !partner.Px();
                if (!skip) {
                    receiptCert = partner.hC();
                    skip = receiptCert == null;
                    if (!skip) {
                        SetReceiptSignerCert(receiptCert);
                    } else {
                        skip = encryptionCert == null;
                        if (!skip) {
                            SetReceiptSignerCert(encryptionCert);
                        } else {
                            message = "Requesting signed MDN, but partner's signing cert unknown.";
                            throw new EdiEngineException(618, message);
                        }
                    }
                }
                // With partner.Pr() true our signing cert is self.hC(), else self.hG();
                // SetSigningCert still requires a private key, and having neither raises 618.
                skip = !partner.Pr();
                if (!skip) {
                    signingCert = self.hC();
                    fallbackCert = self.hG();
                    skip = signingCert == null;
                    if (!skip) {
                        SetSigningCert(signingCert);
                    } else {
                        skip = fallbackCert == null;
                        if (!skip) {
                            SetSigningCert(fallbackCert);
                        } else {
                            message = "Preference to sign outgoing data, but neither signing nor encryption cert(is also used for signing if a separate signing cert is not configured) is specified.";
                            throw new EdiEngineException(618, message);
                        }
                    }
                }
                // The server cert, compression, URL and async MDN info directory change only when
                // the partner profile supplies them.
                skip = partner.hS() == null;
                if (!skip) {
                    SetSSLAcceptServerCert(partner.hS());
                }
                skip = !partner.PP();
                if (!skip) {
                    SetCompressionFormat(1);
                }
                skip = partner.hw() == null;
                if (!skip) {
                    base.SetURL(partner.hw());
                }
                skip = partner.hP() == null;
                if (!skip) {
                    SetAsyncMDNInfoDir(partner.hP());
                }
            }
        }
        private void ApplyStandardHeaders() {
            int index;
            bool skip = (index = PV("Accept")) == -1;
            if (!skip) {
                PF((string)headerValues.q(index));
            }
            skip = (index = PV("From")) == -1;
            if (!skip) {
                this.Pz((string)headerValues.q(index));
            }
            skip = (index = PV("Referer")) == -1;
            if (!skip) {
                kk((string)headerValues.q(index));
            }
            skip = (index = PV("Pragma")) == -1;
            if (!skip) {
                kl((string)headerValues.q(index));
            }
        }
        public string dC() {
            // Builds the header block as tO.m entries in a fixed order. Identity, version,
            // features, Date, Subject and Message-Id are written only when XT is non-empty; Date
            // uses a custom Date header if one was set, otherwise dG. The MDN option and delivery
            // entries follow only when MDNTo is set, and custom headers come last, minus reserved
            // names.
            string headers = "";
            int dateIndex;
            bool skip = XT.Equals("");
            if (!skip) {
                // PL quotes identities containing spaces, backslashes or quotes, so Acme Corp is
                // sent as "Acme Corp".
                headers += tO.m(XT, PL(u));
                headers += tO.m(z, PL(b));
                headers += tO.m(XX, cpl);
                headers += tO.m(Xb, Xu);
                dateIndex = PV("Date");
                skip = !(dateIndex == -1);
                if (!skip) {
                    headers += tO.m("Date", dG());
                } else {
                    headers += tO.m("Date", (string)headerValues.q(dateIndex));
                }
                headers += tO.m("Subject", E);
                // D is held without angle brackets and wrapped only here.
                headers += tO.m("Message-Id", "<" + D + ">");
            }
            headers += tO.m("Disposition-Notification-To", cpm);
            skip = cpm.Equals("");
            if (!skip) {
                headers += tO.m("Disposition-Notification-Options", cpn);
                headers += tO.m("Receipt-delivery-option", cpo);
            }
            for (int index = 0; index < headerNames.j(); index++) {
                skip = IsReservedHeader((string)headerNames.q(index));
                if (!skip) {
                    headers += tO.m((string)headerNames.q(index), (string)headerValues.q(index));
                }
            }
            return headers;
        }
        /// <summary>
        /// Fills an empty signature algorithm from the MDN options, with sha-256 as default, and
        /// lowercases the result so the exact comparisons in ResolveMicAlgorithm can match.
        /// </summary>
        private void ResolveSignatureAlgorithm() {
            if (cpy.Equals("")) {
                cpy = A(cpn, "sha-256");
            }
            cpy = cpy.ToLower();
        }
        /// <summary>
        /// Returns the algorithm whose name occurs earliest in options, or defaultAlgorithm when
        /// options is null or empty or names none of them. Both hyphenated and plain spellings are
        /// searched; the result is one of the spellings returned below or the default. With the
        /// default cpn, "sha-256" occurs before "sha1", so the result is "sha-256".
        /// </summary>
        public static string A(string options, string defaultAlgorithm) {
            int sha1, md5, sha256, sha384, sha512, sha224, first;
            bool skip = options != null && options.Length > 0;
            if (!skip) return defaultAlgorithm; else {
                options = options.ToLower();
                // sha1 tries the plain spelling first and "sha-1" only when that is absent; the
                // others try the hyphenated spelling first.
                sha1 = options.IndexOf("sha1");
                skip = sha1 >= 0;
                if (!skip) sha1 = options.IndexOf("sha-1");
                md5 = options.IndexOf("md5");
                sha256 = options.IndexOf("sha-256");
                skip = !(sha256 == -1);
                if (!skip) sha256 = options.IndexOf("sha256");
                sha384 = options.IndexOf("sha-384");
                skip = !(sha384 == -1);
                if (!skip) sha384 = options.IndexOf("sha384");
                sha512 = options.IndexOf("sha-512");
                skip = !(sha512 == -1);
                if (!skip) sha512 = options.IndexOf("sha512");
                sha224 = options.IndexOf("sha-224");
                skip = !(sha224 == -1);
                if (!skip) sha224 = options.IndexOf("sha224");
                // first starts at sha1's position, or int.MaxValue when sha1 is absent, then takes
                // the minimum over every position found. If no name is found it stays
                // int.MaxValue, equals none of the positions, and the last else returns the
                // default.
                first = sha1;
                skip = !(first == -1);
                if (!skip) first = int.MaxValue;
                skip = md5 == -1;
                if (!skip) first = System.Math.Min(first, md5);
                skip = sha256 == -1;
                if (!skip) first = System.Math.Min(first, sha256);
                skip = sha384 == -1;
                if (!skip) first = System.Math.Min(first, sha384);
                skip = sha512 == -1;
                if (!skip) first = System.Math.Min(first, sha512);
                skip = sha224 == -1;
                if (!skip) first = System.Math.Min(first, sha224);
                skip = !(first == -1);
                if (!skip) return defaultAlgorithm; else {
                    skip = !(first == sha1);
                    if (!skip) return "sha1"; else {
                        skip = !(first == md5);
                        if (!skip) return "md5"; else {
                            skip = !(first == sha256);
                            if (!skip) return "sha-256"; else {
                                skip = !(first == sha384);
                                if (!skip) return "sha-384"; else {
                                    skip = !(first == sha512);
                                    if (!skip) return "sha-512"; else {
                                        skip = !(first == sha224);
                                        if (!skip) return "sha-224"; else return defaultAlgorithm;
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Maps the lowercased signature algorithm to a micAlgorithm code, but only when a signing
        /// cert is set or an MDN with options is requested; otherwise the code stays 0. A name not
        /// in the list, such as sha256 without the hyphen, also leaves 0.
        /// </summary>
        private void ResolveMicAlgorithm() {
            micAlgorithm = 0;
            string algorithm;
            bool skip = this.GetSigningCert() == null && (cpm.Equals("") || cpn.Equals(""));
            if (!skip) {
                algorithm = cpy.ToLower();
                skip = !algorithm.Equals("sha1");
                if (!skip) {
                    micAlgorithm = 1;
                } else {
                    skip = !algorithm.Equals("md5");
                    if (!skip) {
                        micAlgorithm = 2;
                    } else {
                        skip = !algorithm.Equals("sha-256");
                        if (!skip) {
                            micAlgorithm = 4;
                        } else {
                            skip = !algorithm.Equals("sha-384");
                            if (!skip) {
                                micAlgorithm = 5;
                            } else {
                                skip = !algorithm.Equals("sha-512");
                                if (!skip) {
                                    micAlgorithm = 6;
                                } else {
                                    skip = !algorithm.Equals("sha-224");
                                    if (!skip) {
                                        micAlgorithm = 3;
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Banner line written to the log before each MDN is recorded.
        /// </summary>
        internal static string dB() {
            return "" + "---TIMESTAMP " + CA.K("") + " [" + EngineClock.F() + "]---\r\n";
        }
        /// <summary>
        /// Current UTC time in the RFC 1123 "r" pattern with invariant culture, used for the Date
        /// header when the caller set none.
        /// </summary>
        internal static string dG() {
            return System.DateTime.UtcNow.ToString("r", System.Globalization.DateTimeFormatInfo.InvariantInfo);
        }
        /// <summary>
        /// Checks an MDN's Disposition, then optionally its MIC and Original-Message-ID, and raises
        /// a coded EdiEngineException for the first problem. The order is failed/, processed/error,
        /// processed/failure, no "processed" at all, MIC, message id, then processed/warning, so a
        /// failure disposition is reported before any MIC mismatch.
        /// </summary>
        private void CheckDisposition(bool checkMic, bool checkMessageId) {
            EngineArrayList headers = new EngineArrayList();
            MimeHeaders.F(headers, cpq.m());
            string disposition = tO.S(headers, "Disposition");
            cpq.H(disposition);
            string lower = disposition.ToLower();
            int failedIndex = lower.IndexOf("failed/");
            string detail;
            int errorIndex, failureIndex, processedIndex;
            string micHeader, message;
            int commaIndex;
            string algorithm, receivedMic, expectedMic, originalId;
            int warningIndex;
            bool skip = failedIndex == -1;
            if (!skip) {
                // Adding 7 moves past the seven characters of "failed/"; "Failure: unsupported
                // format" maps to 600, unsupported MIC-algorithms to 601, and any other detail to
                // 602.
                detail = ibe160C.Pb.fE(disposition, failedIndex + 7);
                skip = !ibe160C.Pb.fq(detail, "Failure: unsupported format");
                if (!skip) {
                    throw new EdiEngineException(600, "MDN Error: Unsupported signing protocol");
                }
                skip = !ibe160C.Pb.fq(detail, "Failure: unsupported MIC-algorithms");
                if (!skip) {
                    throw new EdiEngineException(601, "MDN Error: Unsupported MIC algorithms");
                }
                throw new EdiEngineException(602, "MDN Error: " + detail);
            }
            errorIndex = lower.IndexOf("processed/error");
            skip = errorIndex == -1;
            if (!skip) {
                // Adding 10 moves past "processed/", so detail starts at the error text; the four
                // known errors map to 611 through 614 and anything else to 615.
                detail = ibe160C.Pb.fE(disposition, errorIndex + 10);
                skip = !ibe160C.Pb.fq(detail, "Error: decryption-failed");
                if (!skip) {
                    throw new EdiEngineException(611, "MDN Error: Decryption failed.");
                }
                skip = !ibe160C.Pb.fq(detail, "Error: authentication-failed");
                if (!skip) {
                    throw new EdiEngineException(612, "MDN Error: Authentication failed.");
                }
                skip = !ibe160C.Pb.fq(detail, "Error: integrity-check-failed");
                if (!skip) {
                    throw new EdiEngineException(613, "MDN Error: Could not verify content integrity.");
                }
                skip = !ibe160C.Pb.fq(detail, "Error: unexpected-processing-error");
                if (!skip) {
                    throw new EdiEngineException(614, "MDN Error: Unexpected processing error.");
                }
                throw new EdiEngineException(615, "MDN Error: " + detail);
            }
            failureIndex = lower.IndexOf("processed/failure");
            skip = failureIndex == -1;
            if (!skip) {
                detail = ibe160C.Pb.fE(disposition, failureIndex + 10);
                throw new EdiEngineException(602, "MDN Error: " + detail);
            }
            // Reached only when no failure form matched; a disposition without "processed" cannot
            // be interpreted and gives 611.
            processedIndex = lower.IndexOf("processed");
            skip = !(processedIndex == -1);
            if (!skip) {
                throw new EdiEngineException(611, "Unable to parse MDN. Disposition: " + disposition);
            }
            skip = !checkMic;
            if (!skip) {
                // The header has the form "mic, algorithm": text after the first comma, trimmed
                // and lowercased, names the algorithm, and the trimmed text before it is later
                // compared with X rendered by Pb.Dj. A missing header gives 521 and a missing
                // comma 523.
                micHeader = tO.S(headers, "Received-Content-MIC");
                skip = !micHeader.Equals("");
                if (!skip) {
                    message = "A Message Integrity Check was requested, but not provided in the MDN.";
                    throw new EdiEngineException(521, message);
                }
                commaIndex = micHeader.IndexOf(',');
                skip = !(commaIndex == -1);
                if (!skip) {
                    throw new EdiEngineException(523, "Unable to parse Message Integrity Check.");
                }
                algorithm = ibe160C.Pb.fE(micHeader, commaIndex + 1).Trim();
                algorithm = algorithm.ToLower();
                receivedMic = ibe160C.Pb.W(micHeader, 0, commaIndex).Trim();
                expectedMic = "<not calculated for this algorithm>";
                // Each branch requires X to exist and to have been made with the same algorithm,
                // otherwise 524. For example a sha-256 MIC in the MDN while micAlgorithm is 1
                // fails here rather than as a mismatch.
                skip = !ibe160C.Pb.fq(algorithm, "sha1") && !ibe160C.Pb.fq(algorithm, "sha-1");
                if (!skip) {
                    skip = X != null && micAlgorithm == 1;
                    if (!skip) {
                        message = "Unexpected SHA1 hashing algorithm used. (Check MDNOptions.)";
                        throw new EdiEngineException(524, message);
                    }
                    expectedMic = ibe160C.Pb.Dj(X);
                } else {
                    skip = !ibe160C.Pb.fq(algorithm, "md5");
                    if (!skip) {
                        skip = X != null && micAlgorithm == 2;
                        if (!skip) {
                            message = "Unexpected MD5 hashing algorithm used. (Check MDNOptions.)";
                            throw new EdiEngineException(524, message);
                        }
                        expectedMic = ibe160C.Pb.Dj(X);
                    } else {
                        skip = !ibe160C.Pb.fq(algorithm, "sha-256") && !ibe160C.Pb.fq(algorithm, "sha256");
                        if (!skip) {
                            skip = X != null && micAlgorithm == 4;
                            if (!skip) {
                                message = "Unexpected SHA-256 hashing algorithm used. (Check MDNOptions.)";
                                throw new EdiEngineException(524, message);
                            }
                            expectedMic = ibe160C.Pb.Dj(X);
                        } else {
                            skip = !ibe160C.Pb.fq(algorithm, "sha-384") && !ibe160C.Pb.fq(algorithm, "sha384");
                            if (!skip) {
                                skip = X != null && micAlgorithm == 5;
                                if (!skip) {
                                    message = "Unexpected SHA-384 hashing algorithm used. (Check MDNOptions.)";
                                    throw new EdiEngineException(524, message);
                                }
                                expectedMic = ibe160C.Pb.Dj(X);
                            } else {
                                skip = !ibe160C.Pb.fq(algorithm, "sha-512") && !ibe160C.Pb.fq(algorithm, "sha512");
                                if (!skip) {
                                    skip = X != null && micAlgorithm == 6;
                                    if (!skip) {
                                        message = "Unexpected SHA-512 hashing algorithm used. (Check MDNOptions.)";
                                        throw new EdiEngineException(524, message);
                                    }
                                    expectedMic = ibe160C.Pb.Dj(X);
                                } else {
                                    skip = !ibe160C.Pb.fq(algorithm, "sha-224") && !ibe160C.Pb.fq(algorithm, "sha224");
                                    if (!skip) {
                                        skip = X != null && micAlgorithm == 3;
                                        if (!skip) {
                                            message = "Unexpected SHA-224 hashing algorithm used. (Check MDNOptions.)";
                                            throw new EdiEngineException(524, message);
                                        }
                                        expectedMic = ibe160C.Pb.Dj(X);
                                    } else {
                                        message = "Unsupported " + algorithm + " hashing algorithm used.";
                                        throw new EdiEngineException(524, message);
                                    }
                                }
                            }
                        }
                    }
                }
                // Exact, case-sensitive comparison of the two strings; any difference raises 522
                // with both values in the message.
                skip = expectedMic.Equals(receivedMic);
                if (!skip) {
                    message = "The Message Integrity Check returned by the server is incorrect. Expected: " + expectedMic + "; Received : " + receivedMic;
                    throw new EdiEngineException(522, message);
                }
            }
            skip = !checkMessageId;
            if (!skip) {
                // Angle brackets are removed from either end before comparing with D, which is
                // held without them.
                originalId = tO.S(headers, "Original-Message-ID");
                skip = !originalId.StartsWith("<");
                if (!skip) {
                    originalId = ibe160C.Pb.fE(originalId, 1);
                }
                skip = !originalId.EndsWith(">");
                if (!skip) {
                    originalId = ibe160C.Pb.W(originalId, 0, originalId.Length - 1);
                }
                skip = originalId.Equals(D);
                if (!skip) {
                    message = "The Message ID returned by the server does not match. Expected: " + D + "; Received: " + originalId;
                    throw new EdiEngineException(522, message);
                }
            }
            // Warnings are checked last and only when allowMdnWarnings is false: a
            // duplicate-document warning is accepted, authentication-failed with processing
            // continued gives 621, and any other warning 622.
            skip = allowMdnWarnings;
            if (!skip) {
                warningIndex = lower.IndexOf("processed/warning");
                skip = warningIndex == -1;
                if (!skip) {
                    detail = ibe160C.Pb.fE(disposition, warningIndex + 10);
                    skip = !ibe160C.Pb.fq(detail, "Warning: duplicate-document");
                    if (skip) {
                        skip = !ibe160C.Pb.fq(detail, "Warning: authentication-failed, processing continued");
                        if (!skip) {
                            message = "MDN Warning: Authentication failed, processing continued by receiver.";
                            throw new EdiEngineException(621, message);
                        }
                        throw new EdiEngineException(622, "MDN Warning: " + detail);
                    }
                }
            }
        }
        /// <summary>
        /// Reads the whole file into memory in 4096-byte chunks, splits it at the first um.Y
        /// separator into header text and body, and loads them through SetMDNReceipt. Read failures
        /// other than EdiEngineException become 305; the stream is closed in finally and close
        /// errors are ignored.
        /// </summary>
        private void LoadMdnFile(string fileName) {
            EngineStream input = null;
            ByteBuffer data = new ByteBuffer();
            byte[] buffer;
            int read, separator;
            string headers;
            byte[] body;
            bool skip;
            try {
                try {
                    input = new FileInputStream(fileName);
                    buffer = new byte[4096];
                    read = input.ca(buffer);
                    while (read > 0) {
                        data.o(buffer, 0, read);
                        read = input.ca(buffer);
                    }
                } catch (EdiEngineException) {
                    throw;
                } catch (System.Exception ex) {
                    throw new EdiEngineException(305, "Failed to process MDN file (" + EdiEngineException.G(ex) + ").");
                }
            } finally {
                skip = input == null;
                if (!skip) {
                    try {
                        input.EV();
                        input = null;
                    } catch (System.Exception) {
                    }
                }
            }
            separator = data.KK(um.Y);
            // A separator at position 0 or none at all raises 305, since the MDN needs a header
            // section before the body.
            skip = separator <= 0;
            if (!skip) {
                headers = ibe160C.Pb.Dx(data.e(0, separator));
                body = data.Kj(separator + um.Y.Length);
                this.SetMDNReceipt(new Ilx(headers, body, false));
            } else {
                throw new EdiEngineException(305, "Can not find headers separator(CRLFCRLF) of MDN file.");
            }
        }
        private void VerifyMdn(bool verifying) {
            this.ProcessMdn(verifying, false);
        }
        /// <summary>
        /// Logs the MDN when allowed, checks its signature, then runs CheckDisposition. Errors are
        /// collected in error rather than thrown at once, so the InSitu files below are written
        /// with the error text before the exception leaves.
        /// </summary>
        private void ProcessMdn(bool verifying, bool ignoreMic) {
            EdiEngineException error = null;
            verifyingReceipt = verifying;
            bool expectMdn, expectSigned, checkMic;
            string contentType, message;
            tC verifier;
            EngineArrayList certs;
            string errorText;
            bool skip = !G(Y);
            if (!skip) {
                cpz.e(".log", dB());
                cpz.e(".mdn", cpq.A() + "\r\n");
                cpz.o(".mdn", cpq.w());
            }
            // An MDN is expected when verifying explicitly, or when MDNTo is set and no delivery
            // option is set. Example: cpm set and cpo empty gives true; setting cpo makes it false
            // unless verifying.
            expectMdn = verifying || !cpm.Equals("") && cpo.Equals("");
            // A signed receipt is expected only when the options contain signed-receipt-protocol;
            // the MIC is checked only when not ignored, cpq.G() holds, a signature was expected
            // and signed-receipt-micalg was requested.
            expectSigned = expectMdn && !(cpn.ToLower().IndexOf("signed-receipt-protocol") == -1);
            checkMic = !ignoreMic && cpq.G() && expectSigned && !(cpn.ToLower().IndexOf("signed-receipt-micalg") == -1);
            skip = !cpq.G();
            if (!skip) {
                contentType = cpq.e();
                // Only application/pkcs7-signature and its x- variant are accepted; any other
                // format raises 502 at once instead of being collected.
                skip = ibe160C.Pb.fq(contentType, "application/pkcs7-signature") || ibe160C.Pb.fq(contentType, "application/x-pkcs7-signature");
                if (!skip) {
                    message = "The receipt is signed with an unsupported signature format: " + cpq.e();
                    throw new EdiEngineException(502, message);
                }
                try {
                    verifier = new tC((Kt)this, adf, (EngineStream)new MemoryOutputStream(), true);
                    verifier.a(cp());
                    verifier.hz(normalizeMic);
                    verifier.hR(acceptAnyHashAlgorithm);
                    verifier.hX(requiredSignatureAlgorithms);
                    certs = new EngineArrayList();
                    // Trust sources: the configured receipt signer and rollover certs when either
                    // is set, otherwise the first recipient cert if there is one.
                    skip = M == null && rolloverReceiptSignerCert == null;
                    if (!skip) {
                        skip = M == null;
                        if (!skip) certs.Add(M);
                        skip = rolloverReceiptSignerCert == null;
                        if (!skip) certs.Add(rolloverReceiptSignerCert);
                    } else {
                        skip = cqn.n().j() <= 0;
                        if (!skip) {
                            certs.Add(cqn.n().T(0));
                        }
                    }
                    verifier.ha(certs);
                    verifier.o(cpq.A(), new MemoryInputStream(cpq.w()));
                    // With no receipt signer configured, a signature that checks out only against
                    // a cert found in the response is not treated as proof of origin: error 532
                    // unless acceptAnySignerCert is set. This applies when no certs were supplied
                    // or the verifier reports no signer.
                    skip = !(M == null && rolloverReceiptSignerCert == null && (certs.j() <= 0 || verifier.w() == null)) || acceptAnySignerCert;
                    if (!skip) {
                        message = "Signature could be verified using the certificate included in the response, but authenticity could not be established.";
                        error = new EdiEngineException(532, message);
                    }
                    // M takes verifier.w(), which may be null.
                    M = verifier.w();
                } catch (EdiEngineException ex) {
                    message = "The receipt signature could not be verified: " + ex.w();
                    error = new EdiEngineException((System.Exception)ex, 532, message);
                }
            } else {
                skip = !expectSigned;
                if (!skip) {
                    message = "The receipt was unsigned, and a signed receipt was expected.";
                    error = new EdiEngineException(531, message);
                }
            }
            skip = !(error == null);
            if (!skip) {
                // Disposition checks need cpq.m() to be non-empty and are skipped when MDNTo is
                // empty outside VerifyReceipt; an empty cpq.m() is an error (533) only when an MDN
                // was expected.
                skip = cpq.m().Length <= 0;
                if (!skip) {
                    skip = cpm.Equals("") && !verifying;
                    if (!skip) {
                        try {
                            CheckDisposition(checkMic, true);
                        } catch (EdiEngineException ex) {
                            error = ex;
                        }
                    }
                } else {
                    skip = !expectMdn;
                    if (!skip) {
                        message = "An MDN was expected in the HTTP reply, but was not returned.";
                        error = new EdiEngineException(533, message);
                    }
                }
            }
            W = W + "[AS2Sender] Doing InSitu? " + (cqz == null) + "\r\n";
            errorText = error == null ? "" : error.w();
            // InSitu result files are written only while a test is active and an MDN was expected.
            skip = cqz == null || !expectMdn;
            if (!skip) {
                this.S(errorText, cqz.dra.X, true);
                this.S(errorText, (ICK)cqz.dra.dqu, true);
                skip = cqz.dra.p == null;
                if (!skip) {
                    this.S(errorText, cqz.dra.p, false);
                }
            }
            skip = cqz == null || !verifying && !cpo.Equals("") && !cpn.Equals("");
            if (!skip) {
                this.S(errorText, cqz.drb, false);
                W = W + "[AS2Sender, InSitu] Results of moving file: " + cra.KY(cqz);
            }
            // The flag is reset before the collected error is thrown, so later S calls do not
            // treat their content as part of a verification.
            verifyingReceipt = false;
            skip = error == null;
            if (!skip) {
                throw error;
            }
        }
        /// <summary>Adds a header to the request.</summary>
        /// <remarks>If a header with the same name already exists, the new value replaces the old value.
        /// </remarks>
        public void SetRequestHeader(string name, string value) {
            int index = headerNames.IndexOf(name);
            if (index == -1) {
                headerNames.Add(name);
                headerValues.Add(value);
            } else {
                headerValues.x(value, index);
            }
        }
        /// <summary>Verifies a previously received MDN.</summary>
        public void VerifyReceipt() {
            FilePath infoFile;
            XmlDocumentReader reader;
            string mic, options, message;
            // An MDN must already be loaded through SetMDNReceipt, the MDNFile option or
            // ReadAsyncReceipt.
            bool skip = !(cpq == null);
            if (!skip) {
                throw new EdiEngineException(533, "No MDN was specified.");
            }
            // With an info directory, the file is named by the MDN's message id (PG-hashed when
            // hashLogNames is set) and must resolve inside that directory; its CustomData,
            // OriginalContentMIC and OriginalMDNOptions restore the state saved at send time. Any
            // exception in this block, the 615 for a missing file included, leaves as 614.
            skip = cqa.Equals("");
            if (!skip) {
                try {
                    o = cpq.H();
                    skip = !hashLogNames;
                    if (!skip) {
                        o = PG(o);
                    }
                    infoFile = new FilePath(cqa, o);
                    skip = !IsWithinDir(cqa, infoFile.ww()) || !infoFile.v();
                    if (!skip) {
                        reader = new XmlDocumentReader(null, this);
                        reader.Qr(true);
                        reader.o(infoFile.ww());
                        skip = !reader.QV("/AsyncMDNVerificationData/CustomData");
                        if (!skip) {
                            customData = reader.ox();
                        }
                        reader.QD("/AsyncMDNVerificationData/OriginalContentMIC");
                        mic = reader.ox();
                        skip = mic == null;
                        if (!skip) {
                            this.SetOriginalContentMIC(mic);
                        }
                        reader.QD("/AsyncMDNVerificationData/OriginalMDNOptions");
                        options = reader.ox();
                        skip = options == null;
                        if (!skip) {
                            this.SetMDNOptions(options);
                        }
                    } else {
                        message = "The AysncMDNInfoDir was set, but the file corresponding to the incoming message could not be found. Please set the OriginalContentMIC and OriginalMDNOptions and try again.";
                        throw new EdiEngineException(615, message);
                    }
                } catch (System.Exception ex) {
                    throw new EdiEngineException(614, EdiEngineException.G(ex));
                }
            }
            W += "[AS2Sender] VerifyReceipt called.\r\n";
            W = W + "[AS2Sender] AS2From: " + b + "\r\n";
            W = W + "[AS2Sender] AS2To: " + u + "\r\n";
            skip = cqz == null;
            if (!skip) {
                W += "[AS2Sender, InSitu] There is a current InSitu test. \r\n";
            } else {
                W += "[AS2Sender] There is not a current InSitu test.\r\n";
            }
            skip = cpz.m() || cpz.A();
            if (!skip) {
                cpz.v();
            }
            skip = !G(cpt);
            if (!skip) {
                cpz.e(".log", "MDN verification requested.\r\n");
                cpz.e(".log", "Original message Id: " + cpq.H() + "\r\n");
                skip = this.GetOriginalContentMIC() == null || this.GetOriginalContentMIC().Equals("");
                if (!skip) {
                    cpz.e(".log", "Original message MIC: " + this.GetOriginalContentMIC() + "\r\n");
                }
                cpz.e(".log", "MDN Options: " + cpn + "\r\n");
            }
            // Failures are logged to .err and .log as allowed; only EdiEngineException is
            // rethrown, and exceptions of other types end after logging.
            try {
                VerifyMdn(true);
                skip = !G(cpt);
                if (!skip) {
                    cpz.e(".log", "The receipt was successfully verified.");
                }
            } catch (System.Exception ex) {
                skip = !G(L);
                if (!skip) {
                    cpz.e(".err", "FAILURE: " + EdiEngineException.G(ex));
                }
                skip = !G(cpt);
                if (!skip) {
                    cpz.e(".log", "FAILURE: " + EdiEngineException.G(ex));
                }
                skip = !(ex is EdiEngineException);
                if (!skip) {
                    throw (EdiEngineException)ex;
                }
            }
        }
        /// <summary>Requests certificates for message encryption and signing.</summary>
        public void SendCEMRequest(string requestId) {
            // cemMode 1 makes BuildRequest build a certificate-exchange request instead of the
            // payload; the finally resets it so the next Post sends the payload again. Each detail
            // must pass Km() before anything is built.
            cemMode = 1;
            try {
                cemInfo.C(requestId);
                EngineArrayList details = cemInfo.S();
                for (int index = 0; index < details.j(); index++) {
                    Ivb detail = (Ivb)details.T(index);
                    if (!detail.Km()) throw new EdiEngineException(0, "Missing certificate information for the CEMDetail object at index " + index + ".");
                }
                EngineStream request = dy();
                SendRequest(request);
            } finally {
                cemMode = 0;
            }
        }
        public void SendCEMResponse(string requestId) {
            EngineArrayList details;
            Ivb detail;
            EngineStream request;
            // A requestId for which Pb.Dp is true is rejected with 619 before cemMode changes;
            // then mode 2 works like SendCEMRequest, with each detail required to pass KO().
            bool skip = !ibe160C.Pb.Dp(requestId);
            if (!skip) throw new EdiEngineException(619, "Invalid request id.");
            cemMode = 2;
            try {
                cemInfo.C(requestId);
                details = cemInfo.S();
                for (int index = 0; index < details.j(); index++) {
                    detail = (Ivb)details.T(index);
                    if (!detail.KO()) throw new EdiEngineException(0, "Missing certificate information for the CEMDetail object at index " + index + ".");
                }
                request = dy();
                SendRequest(request);
            } finally {
                cemMode = 0;
            }
        }
        /// <summary>
        /// Looks up the InSitu test with AS2To as recipient and AS2From as originator.
        /// </summary>
        protected internal virtual ICd QQ() {
            return H(u, b);
        }
        /// <summary>
        /// Delegates to As2ReceiverEngine.F with the third argument false, passing W by reference
        /// so that call can extend the debug text.
        /// </summary>
        internal ICd H(string recipient, string originator) {
            return As2ReceiverEngine.F(recipient, originator, false, cra, ref W);
        }
        /// <summary>
        /// Builds cra from the InSitu directory fields, looks up the test for the current
        /// identities and, when the test names a certificate file in v, loads it from the request
        /// directory XF as receipt signer M.
        /// </summary>
        private void LoadInSituTest() {
            cra = new ICz();
            cra.m(XY);
            cra.F(XF);
            cra.H(Xv);
            cra.P(Xr);
            cra.C(Xn);
            cra.G(XH);
            cra.K(XJ);
            cqz = QQ();
            bool skip = cqz == null;
            if (!skip) {
                W += "[AS2Sender, InSitu] Found an InSitu test request.\r\n";
                skip = cqz.v == null || !(cqz.v != "");
                if (!skip) {
                    M = new CertificateObject(System.IO.Path.Combine(XF, cqz.v));
                }
            }
        }
        /// <summary>Creates a test MDN.</summary>
        public virtual void ReadAsyncReceipt() {
            Ifh sample = new Ifh();
            // The sample's e() and r() give header text and body, which SetMDNReceipt parses
            // exactly like a received MDN.
            this.SetMDNReceipt(new Ilx(sample.e(), sample.r(), false));
        }
        public static string x(string text, string oldValue, string newValue) {
            return text.Replace(oldValue, newValue);
        }
        /// <summary>
        /// Unfolds header lines: a CRLF followed by a space or tab is joined onto the previous line
        /// keeping that whitespace, so "a\r\n b" becomes "a b".
        /// </summary>
        public static string Pw(string text) {
            string unfolded = x(text, "\r\n ", " ");
            return x(unfolded, "\r\n\t", "\t");
        }
        /// <summary>
        /// Quotes a value containing a space, backslash or double quote; backslashes are doubled
        /// before quotes are escaped so the escaping backslashes are not doubled again. null and
        /// empty come back unchanged. Example: Acme "East" becomes "Acme \"East\"".
        /// </summary>
        public static string PL(string value) {
            int space, backslash, quote;
            string escaped;
            bool skip = value != null && value.Length != 0;
            if (!skip) {
                return value;
            } else {
                space = value.IndexOf(" ");
                backslash = value.IndexOf("\\");
                quote = value.IndexOf("\"");
                skip = !(space == -1 && backslash == -1) || !(quote == -1);
                if (!skip) {
                    return value;
                } else {
                    escaped = x(value, "\\", "\\\\");
                    escaped = x(escaped, "\"", "\\\"");
                    return "\"" + escaped + "\"";
                }
            }
        }
        /// <summary>
        /// Only a value whose first character is a double quote changes: it is trimmed and passed
        /// to Pb.W with start 1 and an end one short of its length when the raw value ends in a
        /// quote, or the full length otherwise, then escaped quotes and backslashes are unescaped.
        /// It is applied to received identities, where dC applies PL to sent ones.
        /// </summary>
        public static string PY(string value) {
            string result;
            bool endsWithQuote;
            bool skip = value != null && value.Length != 0;
            if (!skip) {
                return value;
            } else {
                skip = value[0] == '"';
                if (!skip) {
                    return value;
                } else {
                    result = value.Trim();
                    endsWithQuote = value[value.Length - 1] == '"';
                    skip = !endsWithQuote;
                    if (!skip) {
                        result = ibe160C.Pb.W(result, 1, result.Length - 1);
                    } else {
                        result = ibe160C.Pb.W(result, 1, result.Length);
                    }
                    result = x(result, "\\\"", "\"");
                    result = x(result, "\\\\", "\\");
                    return result;
                }
            }
        }
        /// <summary>
        /// Names logged as originator and recipient by BuildRequest; virtual, so a subclass can
        /// report other values.
        /// </summary>
        protected internal virtual string Qp() {
            return b;
        }
        protected internal virtual string QV() {
            return u;
        }
        /// <summary>
        /// Handles named options. Where option.r() is tested, true returns the current value as
        /// text and false applies the new value, a set returning "". Options tested with &amp;&amp;
        /// option.r() are read-only, so a set falls through and, with no later match, reaches
        /// base.cs. Data-Dir and most InSitu options only set, while DebugInfo, InSitu-Originator,
        /// InSitu-Recipient and InSitu-Start only return.
        /// </summary>
        protected internal override string cs(qz option) {
            string target, mode;
            int index;
            if (option.w("AS2Version")) {
                if (option.r()) return this.GetAS2Version();
                this.SetAS2Version(option.j());
            } else if (option.w("AuthScheme")) {
                if (option.r()) return "" + jS();
                this.Pn(option.m());
            } else if (option.w("BinarySignature")) {
                if (option.r()) return "" + binarySignature;
                binarySignature = option.x();
            } else if (option.w("Data-Dir")) {
                XY = option.j();
            } else if (option.w("DebugInfo")) {
                return W;
            } else if (option.w("AcceptAnySignerCert")) {
                if (option.r()) return "" + this.GetAcceptAnySignerCert();
                this.SetAcceptAnySignerCert(option.x());
            } else if (option.w("FollowRedirects")) {
                if (option.r()) return "" + ju();
                kQ(option.m());
            } else if (option.w("From")) {
                if (option.r()) return jo();
                this.Pz(option.U());
            } else if (option.w("GetSSLUrl")) {
                if (option.r()) return "";
                base.C(option.U());
            } else if (option.w("InSitu-Archive-Dir")) {
                Xn = option.j();
            } else if (option.w("InSitu-File")) {
                // Builds cra from the current InSitu fields, so the directory options must be set
                // before InSitu-File; KF then reads the given value and its k text is added to W.
                cra = new ICz();
                cra.K(XJ);
                cra.m(XY);
                cra.F(XF);
                cra.H(Xv);
                cra.P(Xr);
                cra.C(Xn);
                cra.G(XH);
                cra.KF(option.j());
                W = W + "[AS2Sender, InSitu] -- InSitu log info from parsing test: \r\n" + cra.k;
            } else if (option.w("InSitu-Log-Dir")) {
                XH = option.j();
            } else if (option.w("InSitu-MyId")) {
                XJ = option.j();
            } else if (option.w("InSitu-Originator")) {
                return cra.H();
            } else if (option.w("InSitu-Payload-Dir")) {
                Xv = option.j();
            } else if (option.w("InSitu-Recipient")) {
                return cra.l();
            } else if (option.w("InSitu-Request-Dir")) {
                XF = option.j();
            } else if (option.w("InSitu-Start")) {
                W += "[AS2Sender, InSitu] Starting InSitu test.";
                // InSitu-Start needs a configuration from InSitu-File or LoadInSituTest.
                if (cra == null) {
                    throw new EdiEngineException(0, "InSituInfo is null.");
                }
                return cra.KB(this);
            } else if (option.w("InSitu-Status-Dir")) {
                Xr = option.j();
            } else if (option.w("LogOptions")) {
                if (option.r()) return GetLogOptions();
                // Stored lowercased so G's substring checks against the lower-case category names
                // match whatever case the caller used.
                SetLogOptions(option.j().ToLower());
            } else if (option.w("Password")) {
                if (option.r()) return jq();
                base.Pi(option.U());
            } else if (option.w("PostToFile")) {
                if (option.r()) return "";
                // Value is a path, optionally followed by ";cemreq" or ";cemres" to write a
                // certificate-exchange request or response instead of the payload; a ';' at
                // position 0 is not split. cemMode returns to 0 even when the write fails.
                target = option.j();
                mode = "";
                index = target.IndexOf(";");
                if (index > 0) {
                    mode = ibe160C.Pb.fE(target, index + 1);
                    target = ibe160C.Pb.W(target, 0, index);
                }
                if (ibe160C.Pb.fq(mode, "cemreq")) cemMode = 1;
                else if (ibe160C.Pb.fq(mode, "cemres")) cemMode = 2;
                try {
                    this.PostToFile(target);
                } finally {
                    cemMode = 0;
                }
            } else if (option.w("IncludeHeaders")) {
                if (option.r()) return includeHeaders ? "True" : "False";
                includeHeaders = option.x();
            } else if (option.w("MDNFile")) {
                if (option.r()) return "";
                this.LoadMdnFile(option.j());
            } else if (option.w("MessageHeaders") && option.r()) {
                return messageHeaders;
            } else if (option.w("Subject")) {
                if (option.r()) return GetSubject();
                this.SetSubject(option.U());
            } else if (option.w("User")) {
                if (option.r()) return jy();
                base.Pw(option.U());
            } else if (option.w("UserAgent")) {
                if (option.r()) return GetUserAgent();
                SetUserAgent(option.U());
            } else if (option.w("EncodedMessageId")) {
                if (option.r()) return o;
                o = option.U();
            } else if (option.w("HashLogNames")) {
                if (option.r()) return "" + hashLogNames;
                hashLogNames = option.x();
            } else if (option.w("QuoteEncodedMessageId")) {
                if (option.r()) return "" + quoteEncodedMessageId;
                quoteEncodedMessageId = option.x();
            } else if (option.w("EncodeToTempDir")) {
                if (option.r()) return encodeToTempDir;
                encodeToTempDir = option.U();
            } else if (option.w("LogFilename")) {
                if (option.r()) return GetLogFilename();
                this.SetLogFilename(option.U());
            } else if (option.w("SendContentTransferEncoding")) {
                if (option.r()) return "" + sendContentTransferEncoding;
                sendContentTransferEncoding = option.x();
            } else if (option.w("CompressFirst")) {
                if (option.r()) return "" + cqn.w();
                cqn.Z(option.x());
            } else if (option.w("UseOldRSA")) {
                if (option.r()) return "" + cqn.i();
                cqn.bQ(option.x());
            } else if (option.w("UsePSS")) {
                if (option.r()) return "" + cqn.A();
                cqn.bS(option.x());
            } else if (option.w("LogDebug")) {
                if (option.r()) return "" + cpz.hV();
                cpz.x(option.x());
            } else if (option.w("LogHeadersToSeparateFile")) {
                if (option.r()) return "" + logHeadersToSeparateFile;
                logHeadersToSeparateFile = option.x();
            } else if (option.w("CEMRequestId") && option.r()) {
                return cemInfo.w();
            } else if (option.w("CEMNormalizeIssuer")) {
                if (option.r()) return "" + cemInfo.i();
                cemInfo.T(option.x());
            } else if (option.w("SSLAcceptServerCertType")) {
                if (option.r()) return "" + sslAcceptServerCertType;
                sslAcceptServerCertType = option.m();
            } else if (option.w("ReceiptSignerCertType")) {
                if (option.r()) return "" + receiptSignerCertType;
                receiptSignerCertType = option.m();
            } else if (option.w("CustomData")) {
                if (option.r()) return customData;
                customData = option.U();
            } else if (option.w("MDNDisposition") && option.r()) {
                return cpq == null ? "" : cpq.b();
            } else if (option.w("AllowMDNWarnings")) {
                if (option.r()) return "" + allowMdnWarnings;
                allowMdnWarnings = option.x();
            } else if (option.w("WrapDigestInfo")) {
                if (option.r()) return "" + cqn.r();
                cqn.bb(option.x());
            } else if (option.w("UseOAEP")) {
                if (option.r()) return "" + cqn.o();
                cqn.F(option.x());
            } else if (option.w("NormalizeMIC")) {
                if (option.r()) return "" + normalizeMic;
                normalizeMic = option.x();
            } else if (option.w("RSAHashAlgorithm") || option.w("OAEPRSAHashAlgorithm")) {
                if (option.r()) return "" + GetRSAHashAlgorithm();
                SetRSAHashAlgorithm(option.j());
            } else if (option.w("MGF1HashAlgorithm") || option.w("OAEPMGF1HashAlgorithm")) {
                if (option.r()) return "" + this.GetMGF1HashAlgorithm();
                SetMGF1HashAlgorithm(option.j());
            } else if (option.w("OAEPParams")) {
                if (option.r()) return "" + GetOAEPParams();
                this.SetOAEPParams(option.j());
            } else if (option.w("ApplyB64Encoding")) {
                if (option.r()) return "" + cqi;
                cqi = option.x();
            } else if (option.w("AcceptAnyHashAlgorithm")) {
                if (option.r()) return "" + acceptAnyHashAlgorithm;
                acceptAnyHashAlgorithm = option.x();
            } else if (option.w("RequiredSignatureAlgorithms")) {
                if (option.r()) return "" + requiredSignatureAlgorithms;
                requiredSignatureAlgorithms = option.j();
            } else {
                return base.cs(option);
            }
            return "";
        }
        /// <summary>
        /// Reads the whole source into memory, or into a new temp file under encodeToTempDir,
        /// counting bytes in encodedLength, and returns a stream over the copy. The source is
        /// closed in finally in both cases, so callers must continue with the returned stream;
        /// IOException becomes 751.
        /// </summary>
        private EngineStream BufferRequest(EngineStream source) {
            tempFile = null;
            EngineStream output = null;
            int read = 0;
            encodedLength = 0L;
            ByteBuffer memory;
            byte[] buffer;
            bool skip;
            try {
                skip = encodeToTempDir != null && encodeToTempDir.Length != 0;
                if (!skip) {
                    memory = new ByteBuffer();
                    buffer = new byte[65536];
                    while ((read = source.k(buffer, 0, buffer.Length)) > 0) {
                        memory.o(buffer, 0, read);
                        encodedLength += read;
                    }
                    return new MemoryInputStream(memory.S());
                }
                // tempFile stays set so the caller's finally can delete it after the send.
                tempFile = FilePath.A(encodeToTempDir);
                output = new FileOutputStream(tempFile, false);
                buffer = new byte[4096];
                while ((read = source.k(buffer, 0, buffer.Length)) > 0) {
                    output.Q(buffer, 0, read);
                    encodedLength += read;
                }
                output.EX();
                output.EV();
                return new FileInputStream(tempFile);
            } catch (System.IO.IOException ex) {
                throw new EdiEngineException(751, EdiEngineException.G(ex));
            } finally {
                skip = output == null;
                if (!skip) {
                    try {
                        output.EV();
                        output = null;
                    } catch (System.IO.IOException) {
                    }
                }
                skip = source == null;
                if (!skip) {
                    try {
                        source.EV();
                        source = null;
                    } catch (System.IO.IOException) {
                    }
                }
            }
        }
        /// <summary>
        /// Wraps the payload and every attachment into a multipart/related body through mimeWriter
        /// and stores its Content-Type in cpp. The payload part is added first after the list is
        /// cleared and is named as the start part; each part is labelled "&lt;mime-part-N&gt;"
        /// through w, N being its position, so the payload is &lt;mime-part-0&gt;.
        /// </summary>
        private EngineStream BuildMultipartBody(EngineStream payload) {
            byte[] body;
            MimePart mainPart;
            EngineArrayList parts;
            int index;
            IvY attachment;
            MimePart part;
            string contentType;
            int offset;
            // A null payload means no EDI data source was set; 613.
            bool skip = !(payload == null);
            if (!skip) {
                throw new EdiEngineException(613, "EDI Data not specified.");
            }
            body = null;
            try {
                mainPart = new MimePart(payload);
                mainPart.v("attachment; name=\"" + cph.y() + "\"; filename=\"" + cph.y() + "\"");
                skip = cph.T() == null || cph.T().Equals("");
                if (!skip) {
                    mainPart.q(cph.T());
                } else {
                    mainPart.q("application/octet-stream");
                }
                parts = mimeWriter.KU();
                parts.Clear();
                parts.K(mainPart);
                for (index = 0; index < this.attachments.j(); index++) {
                    attachment = (IvY)this.attachments.q(index);
                    part = new MimePart();
                    // An attachment with a G() stream uses it as content, EN() as name and an
                    // attachment disposition; otherwise the part is built from EN() through d().
                    skip = attachment.G() == null;
                    if (!skip) {
                        part.IA(attachment.G());
                        part.EO(attachment.EN());
                        part.v("attachment");
                    } else {
                        part.d(attachment.EN());
                    }
                    skip = ibe160C.Pb.Dp(attachment.H());
                    if (!skip) {
                        part.Eg(attachment.H());
                        skip = !ibe160C.Pb.Dp(part.EN());
                        if (!skip) {
                            part.EO(attachment.H());
                        }
                    }
                    contentType = attachment.x();
                    skip = contentType == null || !(contentType.Length > 0);
                    if (!skip) {
                        part.q(attachment.x());
                    }
                    parts.K(part);
                }
                for (index = 0; index < parts.j(); index++) {
                    part = (MimePart)parts.q(index);
                    part.P("");
                    part.w("<mime-part-" + index + ">");
                    skip = !cqi;
                    if (!skip) {
                        part.x(2);
                    } else {
                        part.x(4);
                    }
                }
                mimeWriter.l();
                cpp = "multipart/related;  boundary=\"" + mimeWriter.KF() + "\";  start=\"" + mainPart.m() + "\";  type=\"" + mainPart.x() + "\"";
                body = mimeWriter.Ks();
            } finally {
                try {
                    payload.EV();
                } catch (System.IO.IOException) {
                }
                mimeWriter.U();
            }
            offset = 0;
            // A leading CRLF in the written body is dropped from the returned stream.
            skip = body[0] != 13 || !(body[1] == 10);
            if (!skip) {
                offset = 2;
            }
            return new MemoryInputStream(body, offset, body.Length - offset);
        }
        /// <summary>
        /// Builds the certificate-exchange body: one XML part from cemInfo (l() for a request, q()
        /// for a response) and, in request mode only, one certs-only pkcs7 part per detail. The
        /// boundary comes back through boundary[0] so BuildRequest can name it in the
        /// multipart/related Content-Type.
        /// </summary>
        private EngineStream BuildCemRequest(string[] boundary) {
            bool isRequest = cemMode == 1;
            EngineArrayList details = cemInfo.S();
            // cemInfo receives AS2From before its XML is produced.
            cemInfo.F(b);
            string xml = isRequest ? cemInfo.l() : cemInfo.q();
            MimeMessage writer = new MimeMessage(null, new object());
            EngineArrayList parts = writer.KU();
            writer.Bc(false);
            MimePart xmlPart = new MimePart();
            xmlPart.Ib(ibe160C.Pb.Dw(xml));
            xmlPart.q("application/ediint-cert-exchange+xml");
            xmlPart.w("<" + IvI.b() + ".xml>");
            xmlPart.m("");
            parts.Add(xmlPart);
            for (int index = 0; isRequest && index < details.j(); index++) {
                Ivb detail = (Ivb)details.T(index);
                MimePart certPart = new MimePart();
                certPart.Ib(detail.F());
                certPart.q("application/pkcs7-mime; smime-type=certs-only");
                certPart.w("<" + detail.v() + ">");
                certPart.m("");
                parts.Add(certPart);
            }
            writer.l();
            boundary[0] = writer.KF();
            return new MemoryInputStream(writer.Ks());
        }
        /// <summary>
        /// Expands the names AS2To, MessageId and CustomData (matched by Pb.fq) into output and
        /// returns true; any other name returns false. MessageId drops surrounding angle brackets,
        /// stores the PG or IEC.x form in o, and is written inside braces when
        /// quoteEncodedMessageId is set; an empty D gives NULL.
        /// </summary>
        public virtual bool Eg(TextBuilder output, string name) {
            string id;
            int start, end;
            bool skip = !ibe160C.Pb.fq(name, "AS2To");
            if (!skip) {
                output.hg(u);
            } else {
                skip = !ibe160C.Pb.fq(name, "MessageId");
                if (!skip) {
                    id = D;
                    skip = id != null && id.Length != 0;
                    if (!skip) {
                        o = "NULL";
                    } else {
                        start = 0;
                        skip = id.Length <= 0 || !(id[0] == '<');
                        if (!skip) {
                            start++;
                        }
                        end = id.Length;
                        skip = !(id[end - 1] == '>');
                        if (!skip) {
                            end--;
                        }
                        id = ibe160C.Pb.W(id, start, end);
                        skip = !hashLogNames;
                        if (!skip) {
                            o = PG(id);
                        } else {
                            o = IEC.x(id);
                        }
                    }
                    skip = !quoteEncodedMessageId;
                    if (!skip) {
                        output.hg("{" + o + "}");
                    } else {
                        output.hg(o);
                    }
                } else {
                    skip = !ibe160C.Pb.fq(name, "CustomData");
                    if (!skip) {
                        output.hg(customData);
                    } else {
                        return false;
                    }
                }
            }
            return true;
        }
        /// <summary>
        /// Hashes the Pb.DS bytes of value with the "sha1" algorithm from CryptoFactory.h and turns
        /// the digest into text through Pb.o(8, ...) and Pb.Dx. The same input gives the same name,
        /// so VerifyReceipt, hashing the MDN's id the same way, derives the name BuildRequest
        /// passed to cqn.T.
        /// </summary>
        public static string PG(string value) {
            try {
                System.Security.Cryptography.HashAlgorithm hash = CryptoFactory.h("sha1");
                byte[] digest = hash.ComputeHash(ibe160C.Pb.DS(value));
                value = ibe160C.Pb.Dx(ibe160C.Pb.o(8, digest));
            } catch (System.Exception ex) {
                throw new EdiEngineException(ex);
            }
            return value;
        }
        /// <summary>Constructs the AS2 HTTP POST request.</summary>
        public EngineStream dy() {
            return this.BuildRequest(true);
        }
        /// <summary>
        /// Builds the outgoing body and XC: reset X, check identities, write InSitu upload files,
        /// choose the body source (payload, multipart or certificate exchange), resolve algorithms,
        /// refresh a reused message id, build headers, then send it plain or through cqn.O for
        /// signing, encryption and compression. logRequest false, as Restart uses, skips the
        /// request-log wrapper.
        /// </summary>
        private EngineStream BuildRequest(bool logRequest) {
            X = null;
            base.Pa(null);
            W += "[ --- CAS2Sender --- ]\r\n";
            W = W + " AS2From = " + b + "\r\n";
            W = W + " AS2To = " + u + "\r\n";
            W = W + " URL: " + base.GetURL() + "\r\n";
            EngineStream request;
            string[] boundary;
            string message;
            bool encrypt, sign, compress;
            tA encoder;
            MemoryOutputStream output;
            MimeMessage writer;
            MimePart part;
            string headers;
            bool skip = cpz.m();
            if (!skip) {
                cpz.v();
            } else {
                cpz.w();
            }
            // The AS2From and AS2To presence checks run only while the header names z and XT are
            // non-empty.
            skip = z.Equals("");
            if (!skip) {
                skip = !b.Equals("");
                if (!skip) {
                    throw new EdiEngineException(651, "You must set AS2From before posting.");
                }
            }
            skip = XT.Equals("");
            if (!skip) {
                skip = !u.Equals("");
                if (!skip) {
                    throw new EdiEngineException(651, "You must set AS2To before posting.");
                }
            }
            skip = cqz == null;
            if (!skip) {
                skip = cqz.dqx.dqs == null;
                if (!skip) {
                    for (int index = 0; index < cqz.dqx.dqs.Count; index++) {
                        ICt test = (ICt)cqz.dqx.dqs[index];
                        this.S("", (ICK)test, false);
                    }
                }
            }
            request = null;
            boundary = new string[] { "" };
            // Mode 0 sends the payload: its stream, else its file, else its bytes. With none set
            // request stays null, and BuildMultipartBody raises 613 for it when attachments are
            // present.
            skip = !(cemMode == 0);
            if (!skip) {
                request = cph.j();
                skip = !(request == null);
                if (!skip) {
                    skip = cph.P() == null || !(cph.P().Length > 0);
                    if (!skip) {
                        try {
                            request = new FileInputStream(cph.P());
                        } catch (System.IO.IOException ex) {
                            message = "Could not open EDI data file: " + EdiEngineException.G(ex);
                            throw new EdiEngineException((System.Exception)ex, 303, message);
                        }
                    } else {
                        skip = cph.K() == null;
                        if (!skip) {
                            request = new MemoryInputStream(cph.K());
                        }
                    }
                }
                skip = this.attachments.j() <= 0;
                if (!skip) {
                    request = BuildMultipartBody(request);
                }
            } else {
                request = BuildCemRequest(boundary);
            }
            this.ResolveSignatureAlgorithm();
            ResolveMicAlgorithm();
            Pj(null);
            kS(0L);
            // If D is unchanged since the previous build, even a caller-supplied id, the local
            // part is regenerated so a resend gets a new id; lastMessageId then remembers it.
            skip = !lastMessageId.Equals(D);
            if (!skip) {
                this.RefreshMessageId();
            }
            lastMessageId = D;
            ApplyStandardHeaders();
            XC = this.dC();
            // Encryption needs at least one recipient cert and a non-empty algorithm, signing
            // needs a signing cert, compression needs format 1.
            encrypt = GetRecipientCerts().j() > 0 && !GetEncryptionAlgorithm().Equals("");
            sign = !(this.GetSigningCert() == null);
            compress = GetCompressionFormat() == 1;
            W = W + "[AS2Sender] Sign: " + sign + " Encrypt: " + encrypt + " Compress: " + compress + "\r\n";
            skip = !G(cpt);
            if (!skip) {
                skip = base.GetURL().Equals("");
                if (!skip) {
                    cpz.e(".log", "OUTGOING TRANSMISSION TO " + base.GetURL() + "\r\n");
                }
                cpz.e(".log", "Originator: " + Qp() + "\r\n");
                cpz.e(".log", "Recipient: " + QV() + "\r\n");
                cpz.e(".log", "Signature: " + (sign ? "on (" + GetSignatureAlgorithm() + ")" : "off") + "\r\n");
                cpz.e(".log", "Encryption: " + (encrypt ? "on (" + GetEncryptionAlgorithm() + ")" : "off") + "\r\n");
                cpz.e(".log", "Compression: " + (compress ? "on" : "off") + "\r\n");
                cpz.e(".log", "Filename: " + cph.y() + "\r\n");
                cpz.e(".log", "MDN Requested: ");
                skip = cpm.Equals("") || !cpo.Equals("");
                if (!skip) {
                    cpz.e(".log", "Synchronous\r\n");
                } else {
                    skip = cpm.Equals("");
                    if (!skip) {
                        cpz.e(".log", "Asynchronous: " + cpo + "\r\n");
                    } else {
                        cpz.e(".log", "None\r\n");
                    }
                }
                skip = cpm.Equals("");
                if (!skip) {
                    cpz.e(".log", "MDN Signature: " + (cpn.ToLower().IndexOf("signed-receipt-protocol") != -1 ? "on" : "off"));
                }
            }
            // cqn gets cpz for payload logging only when the payload category is enabled, plus the
            // RSA, MGF1 and OAEP settings, before any body transformation runs.
            cqn.bg(G(cpu) ? cpz : null);
            cqn.o(GetRSAHashAlgorithm());
            cqn.m(this.GetMGF1HashAlgorithm());
            cqn.w(GetOAEPParams());
            skip = !G(cpu);
            if (!skip) {
                request = new IJY(request, cpz, ".dat");
            }
            // With no signing, encryption or compression: when cqi is set the payload is wrapped
            // in a single MIME part whose headers join XC and the MIC is taken as sha1 from
            // encoder.e(); otherwise cqn.O runs with every flag off and Content-Disposition and
            // Content-Type are added to XC directly.
            skip = sign || encrypt || compress;
            if (!skip) {
                skip = !cqi;
                if (!skip) {
                    encoder = new tA(request, "", 1);
                    output = new MemoryOutputStream();
                    writer = new MimeMessage(null, adf);
                    part = new MimePart();
                    part.x(2);
                    skip = !cpp.Equals("");
                    if (!skip) {
                        part.q(cph.T());
                    } else {
                        part.q(cpp);
                    }
                    part.IA(encoder);
                    writer.KU().K(part);
                    writer.v((EngineStream)output);
                    XC += writer.KO();
                    micAlgorithm = 1;
                    X = ibe160C.Pb.S(encoder.e(), false);
                    request = this.Pz(output);
                } else {
                    request = cqn.O(request, false, false, false, "", false, micAlgorithm);
                    skip = !(cemMode == 0);
                    if (!skip) {
                        skip = cph.y().Equals("");
                        if (!skip) {
                            XC += tO.m("Content-Disposition", "Attachment; filename=\"" + cph.y() + "\"");
                        }
                        skip = !cpp.Equals("");
                        if (!skip) {
                            XC += tO.m("Content-Type", cph.T());
                        } else {
                            XC += tO.m("Content-Type", cpp);
                        }
                    } else {
                        XC += tO.m("Content-Type", "multipart/related; type=\"application/ediint-cert-exchange+xml\"; boundary=\"" + boundary[0] + "\"");
                    }
                }
            } else {
                // With any transformation the inner MIME headers are built here, cqn.O returns the
                // transformed body, and its outer headers from cqn.m() are unfolded by Pw before
                // joining XC.
                headers = "";
                skip = !(cemMode == 0);
                if (!skip) {
                    skip = !cpp.Equals("");
                    if (!skip) {
                        // A plain payload's inner headers carry its own type, a binary
                        // Content-Transfer-Encoding when sendContentTransferEncoding is set, and
                        // the filename; a multipart body carries only cpp.
                        headers = tO.m("Content-Type", cph.T()) + (sendContentTransferEncoding ? tO.m("Content-Transfer-Encoding", "binary") : "") + tO.m("Content-Disposition", "Attachment; filename=\"" + cph.y() + "\"");
                    } else {
                        headers = tO.m("Content-Type", cpp) + "\r\n";
                    }
                } else {
                    headers += tO.m("Content-Type", "multipart/related; type=\"application/ediint-cert-exchange+xml\"; boundary=\"" + boundary[0] + "\"");
                }
                skip = !binarySignature;
                if (!skip) {
                    cqn.d(true);
                }
                cqn.P(cpy);
                request = cqn.O(request, encrypt, compress, sign, headers, cqi, micAlgorithm);
                XC += Pw(cqn.m());
            }
            // With both an async MDN info dir and a delivery option, verification data keyed by o
            // (D, PG-hashed when hashLogNames is set) goes to cqn.T so VerifyReceipt can later
            // restore the MIC, options and custom data.
            skip = this.GetAsyncMDNInfoDir().Equals("") || this.GetMDNDeliveryOption().Equals("");
            if (!skip) {
                o = D;
                skip = !hashLogNames;
                if (!skip) {
                    o = PG(o);
                }
                cqn.T(this.GetAsyncMDNInfoDir(), GetMDNOptions(), o, customData);
            }
            // Request logging pads the header text until it ends with a blank line and either logs
            // it separately or lets the IJY .req wrapper prefix it.
            skip = !logRequest || !G(g);
            if (!skip) {
                headers = XC;
                while (!headers.EndsWith("\r\n\r\n")) {
                    headers += "\r\n";
                }
                skip = !logHeadersToSeparateFile;
                if (!skip) cpz.e(".headers", headers);
                request = new IJY(request, cpz, ".req", logHeadersToSeparateFile ? null : headers, true);
            }
            return request;
        }
        /// <summary>
        /// Writes the request to a file instead of sending. With includeHeaders the body is
        /// buffered first so Content-Length is known, and the request line and headers from
        /// n("POST") precede it; otherwise only the body is written and the headers, with the
        /// counted length, are kept in messageHeaders. The finally takes X from cqn.S() if unset,
        /// closes the streams and deletes any temp file.
        /// </summary>
        private void PostToFile(string fileName) {
            EngineStream request = dy();
            FileOutputStream output = null;
            FilePath target;
            byte[] buffer;
            int read;
            long total;
            bool skip;
            try {
                try {
                    target = new FilePath(fileName);
                    output = new FileOutputStream(target);
                    skip = !includeHeaders;
                    if (!skip) {
                        request = BufferRequest(request);
                        km("Content-Length: " + encodedLength + "\r\n" + XC);
                        output.cz(this.n("POST"));
                        buffer = new byte[4096];
                        while ((read = request.k(buffer, 0, buffer.Length)) > 0) {
                            output.Q(buffer, 0, read);
                        }
                    } else {
                        buffer = new byte[4096];
                        total = 0L;
                        while ((read = request.k(buffer, 0, buffer.Length)) > 0) {
                            output.Q(buffer, 0, read);
                            total += read;
                        }
                        km("Content-Length: " + total + "\r\n" + XC);
                        messageHeaders = base.i("POST");
                    }
                } catch (System.Exception ex) {
                    throw new EdiEngineException(614, EdiEngineException.G(ex));
                }
            } finally {
                try {
                    skip = !(X == null);
                    if (!skip) {
                        X = cqn.S();
                    }
                    request.EV();
                    skip = tempFile == null;
                    if (!skip) {
                        try {
                            tempFile.P();
                            tempFile = null;
                        } catch (System.Exception) {
                        }
                    }
                } catch (System.IO.IOException) {
                }
                try {
                    output.EV();
                } catch (System.IO.IOException) {
                }
            }
        }
        public void Post() {
            // With a restart directory the etag is cleared so Restart builds and stores a fresh
            // request rather than resuming an older one.
            if (cqb.Length > 0) {
                etag = "";
                this.Restart();
            } else {
                EngineStream request = dy();
                SendRequest(request);
            }
        }
        /// <summary>
        /// Lowercase two-digit hex per byte; bytes 10 and 255 give "0aff".
        /// </summary>
        private string ToHex(byte[] data) {
            System.Text.StringBuilder builder = new System.Text.StringBuilder(data.Length * 2);
            foreach (byte value in data) {
                builder.AppendFormat("{0:x2}", value);
            }
            return builder.ToString();
        }
        /// <summary>Sends the message so that an interrupted transfer can be resumed later.</summary>
        public string Restart() {
            string headers = "";
            FilePath dir, urlFile, headersFile, bodyFile, infoFile;
            EngineStream request;
            FileOutputStream bodyOut, headersOut, urlOut, infoOut;
            byte[] buffer;
            int read;
            TextBuilder info;
            string random;
            string basePath;
            FilePath urlTarget, headersTarget, bodyTarget, infoTarget, savedInfo;
            XmlDocumentReader reader;
            string mic, options, mdnTo, messageId;
            FileInputStream headersIn, urlIn;
            ByteBuffer data;
            byte[] readBuffer;
            int count;
            bool savedSetting;
            EngineArrayList responseHeaders;
            long offset;
            string contentLength;
            EngineStream body;
            FilePath savedBody;
            long length, lastByte;
            // With no etag: build the request once, store body, headers, URL and verification info
            // in temp files, derive the etag and move the files to <etag>.url, .headers, .body and
            // .info. With an etag: restore the saved verification data and headers (and the URL
            // when none is set) and resume from the offset the server reports.
            bool skip = !(etag.Length == 0);
            if (!skip) {
                dir = new FilePath(cqb);
                skip = dir.v();
                if (!skip) {
                    dir.wc();
                }
                urlFile = FilePath.A(cqb);
                headersFile = FilePath.A(cqb);
                bodyFile = FilePath.A(cqb);
                infoFile = FilePath.A(cqb);
                request = this.BuildRequest(false);
                bodyOut = null;
                headersOut = null;
                urlOut = null;
                infoOut = null;
                try {
                    try {
                        bodyOut = new FileOutputStream(bodyFile);
                        buffer = new byte[4096];
                        while ((read = request.k(buffer, 0, buffer.Length)) > 0) {
                            bodyOut.Q(buffer, 0, read);
                        }
                        headersOut = new FileOutputStream(headersFile);
                        headers = XC;
                        headersOut.cz(ibe160C.Pb.DS(headers));
                        urlOut = new FileOutputStream(urlFile);
                        urlOut.cz(ibe160C.Pb.DS(base.GetURL()));
                        // The etag needs X, so it is taken from cqn.S() when building left it
                        // null.
                        skip = !(X == null);
                        if (!skip) X = cqn.S();
                        info = new TextBuilder();
                        info.hg("<RestartMDNVerificationData>\n");
                        info.hg("<MessageId>" + D + "</MessageId>\n");
                        info.hg("<MDNTo>" + cpm + "</MDNTo>\n");
                        info.hg("<OriginalContentMIC>" + this.GetOriginalContentMIC() + "</OriginalContentMIC>\n");
                        info.hg("<OriginalMDNOptions>" + GetMDNOptions() + "</OriginalMDNOptions>\n");
                        skip = ibe160C.Pb.Dp(customData);
                        if (!skip) {
                            info.hg("<CustomData>" + customData + "</CustomData>\n");
                        }
                        info.hg("</RestartMDNVerificationData>\n");
                        infoOut = new FileOutputStream(infoFile);
                        infoOut.cz(ibe160C.Pb.Dy(info.H()));
                    } catch (System.Exception ex) {
                        headersFile.P();
                        bodyFile.P();
                        urlFile.P();
                        infoFile.P();
                        throw new EdiEngineException(614, EdiEngineException.G(ex));
                    }
                } finally {
                    // If cqn.S() still gives nothing, X becomes RunningHash.F of a Pb.P() value so
                    // the etag still has a hex part.
                    skip = !(X == null);
                    if (!skip) {
                        X = cqn.S();
                        skip = !(X == null);
                        if (!skip) {
                            random = ibe160C.Pb.P();
                            X = ibe160C.RunningHash.F(ibe160C.Pb.Dy(random));
                        }
                    }
                    try {
                        skip = request == null;
                        if (!skip) request.EV();
                    } catch (System.IO.IOException) {
                    }
                    try {
                        skip = urlOut == null;
                        if (!skip) urlOut.EV();
                    } catch (System.IO.IOException) {
                    }
                    try {
                        skip = bodyOut == null;
                        if (!skip) bodyOut.EV();
                    } catch (System.IO.IOException) {
                    }
                    try {
                        skip = headersOut == null;
                        if (!skip) headersOut.EV();
                    } catch (System.IO.IOException) {
                    }
                    try {
                        skip = infoOut == null;
                        if (!skip) infoOut.EV();
                    } catch (System.IO.IOException) {
                    }
                    // etag is Pb.m of the AS2To bytes, an underscore, then ToHex(X); it names all
                    // four stored files.
                    etag = ibe160C.Pb.m(ibe160C.Pb.DS(u)) + "_" + this.ToHex(X);
                    skip = !G(cpv);
                    if (!skip) {
                        cpz.o(".etag", ibe160C.Pb.DS(etag));
                    }
                    basePath = System.IO.Path.Combine(cqb, etag);
                    urlTarget = new FilePath(basePath + ".url");
                    // An existing file with the same etag name is deleted before wx.W puts the new
                    // one in its place.
                    skip = !urlTarget.v();
                    if (!skip) {
                        urlTarget.P();
                    }
                    wx.W(urlFile, urlTarget);
                    headersTarget = new FilePath(basePath + ".headers");
                    skip = !headersTarget.v();
                    if (!skip) {
                        headersTarget.P();
                    }
                    wx.W(headersFile, headersTarget);
                    bodyTarget = new FilePath(basePath + ".body");
                    skip = !bodyTarget.v();
                    if (!skip) {
                        bodyTarget.P();
                    }
                    wx.W(bodyFile, bodyTarget);
                    infoTarget = new FilePath(basePath + ".info");
                    skip = !infoTarget.v();
                    if (!skip) {
                        infoTarget.P();
                    }
                    wx.W(infoFile, infoTarget);
                }
            } else {
                // A missing or unreadable info file is tolerated: every exception while restoring
                // is ignored and current settings stay.
                savedInfo = new FilePath(System.IO.Path.Combine(cqb, etag + ".info"));
                try {
                    skip = !savedInfo.v();
                    if (!skip) {
                        reader = new XmlDocumentReader(null, this);
                        reader.Qr(true);
                        reader.o(savedInfo.ww());
                        skip = !reader.QV("/RestartMDNVerificationData/CustomData");
                        if (!skip) {
                            customData = reader.ox();
                        }
                        reader.QD("/RestartMDNVerificationData/OriginalContentMIC");
                        mic = reader.ox();
                        skip = mic == null;
                        if (!skip) {
                            this.SetOriginalContentMIC(mic);
                        }
                        reader.QD("/RestartMDNVerificationData/OriginalMDNOptions");
                        options = reader.ox();
                        skip = options == null;
                        if (!skip) {
                            this.SetMDNOptions(options);
                        }
                        reader.QD("/RestartMDNVerificationData/MDNTo");
                        mdnTo = reader.ox();
                        skip = mdnTo == null;
                        if (!skip) {
                            this.SetMDNTo(mdnTo);
                        }
                        reader.QD("/RestartMDNVerificationData/MessageId");
                        messageId = reader.ox();
                        skip = messageId == null;
                        if (!skip) {
                            this.SetMessageId(messageId);
                        }
                    }
                } catch (System.Exception) {
                }
                skip = cpz.m();
                if (!skip) {
                    cpz.v();
                } else {
                    cpz.w();
                }
                headersIn = null;
                urlIn = null;
                try {
                    try {
                        headersIn = new FileInputStream(System.IO.Path.Combine(cqb, etag + ".headers"));
                        data = new ByteBuffer();
                        readBuffer = new byte[4096];
                        while ((count = headersIn.ca(readBuffer)) > 0) {
                            data.o(readBuffer, 0, count);
                        }
                        headers = data.K();
                        // The stored URL is used only when no URL is currently set.
                        skip = !(base.GetURL().Length == 0);
                        if (!skip) {
                            urlIn = new FileInputStream(System.IO.Path.Combine(cqb, etag + ".url"));
                            data.x();
                            while ((count = urlIn.ca(readBuffer)) > 0) {
                                data.o(readBuffer, 0, count);
                            }
                            base.SetURL(data.K());
                        }
                    } catch (System.Exception ex) {
                        throw new EdiEngineException(303, EdiEngineException.G(ex));
                    }
                } finally {
                    try {
                        skip = headersIn == null;
                        if (!skip) headersIn.EV();
                    } catch (System.IO.IOException) {
                    }
                    try {
                        skip = urlIn == null;
                        if (!skip) urlIn.EV();
                    } catch (System.IO.IOException) {
                    }
                }
            }
            // The Etag header goes in front of the stored headers, and km applies them before the
            // T call below.
            headers = tO.m("Etag", "\"" + etag + "\"") + headers;
            km(headers);
            // T runs with Pe switched off; the finally restores the previous jf() value even when
            // T throws. The Content-Length of its response becomes the offset to resume from.
            savedSetting = jf();
            Pe(false);
            try {
                T(base.GetURL());
            } finally {
                Pe(savedSetting);
            }
            responseHeaders = new EngineArrayList();
            MimeHeaders.F(responseHeaders, jn());
            offset = 0L;
            contentLength = tO.S(responseHeaders, "Content-Length");
            skip = contentLength == null || contentLength.Equals("");
            if (!skip) {
                offset = ibe160C.Pb.Dr(contentLength);
            }
            // Offset is clamped: negative becomes 0, a value at or past the stored length becomes
            // the last byte index. A 1000-byte body with 400 reported gives "bytes 400-999/1000"
            // and skips 400 bytes; 1500 reported gives 999-999; an empty body gives 0-0/0.
            skip = offset >= 0L;
            if (!skip) {
                offset = 0L;
            }
            body = null;
            try {
                try {
                    savedBody = new FilePath(System.IO.Path.Combine(cqb, etag + ".body"));
                    length = savedBody.b();
                    lastByte = length - 1L;
                    skip = offset < length;
                    if (!skip) {
                        offset = lastByte;
                    }
                    skip = !(length == 0L);
                    if (!skip) {
                        offset = 0L;
                        lastByte = 0L;
                    }
                    body = new FileInputStream(savedBody);
                    headers = tO.m("Content-Range", "bytes " + offset + "-" + lastByte + "/" + length) + headers;
                    skip = offset <= 0L;
                    if (!skip) {
                        body.cW(offset);
                    }
                    // XC becomes the Content-Range line plus the Etag and stored headers, which
                    // SendRequest passes to km.
                    XC = headers;
                    skip = !G(g);
                    if (!skip) {
                        skip = !logHeadersToSeparateFile;
                        if (!skip) cpz.e(".headers", XC);
                        body = new IJY(body, cpz, ".req", logHeadersToSeparateFile ? null : XC, true);
                    }
                    SendRequest(body);
                } catch (EdiEngineException) {
                    throw;
                } catch (System.Exception ex) {
                    throw new EdiEngineException(303, EdiEngineException.G(ex));
                }
            } finally {
                try {
                    body.EV();
                } catch (System.Exception) {
                }
            }
            return etag;
        }
        /// <summary>
        /// Sends the built request and handles the reply. With jm() true the stream goes to A as it
        /// is, otherwise BufferRequest copies it first. After y(url), X comes from cqn.S() when
        /// still null unless a restart directory is set outside CEM modes, and the reply becomes
        /// cpq and is checked by VerifyMdn. Any exception is wrapped and thrown from the finally
        /// after clean-up, logging and InSitu failure files.
        /// </summary>
        private void SendRequest(EngineStream request) {
            bool statusWritten = false;
            EdiEngineException error;
            string message;
            bool skip = cqz == null;
            if (!skip) {
                // cqx captures data only during InSitu tests, cqy on every send, for S to write
                // later.
                cqx = new ByteBuffer();
            }
            cqy = new ByteBuffer();
            error = null;
            try {
                try {
                    skip = !jm();
                    if (!skip) {
                        this.A(request);
                    } else {
                        request = BufferRequest(request);
                        this.A(request);
                    }
                    km(XC);
                    y(base.GetURL());
                    skip = !(cqb.Length == 0 || cemMode == 1 || cemMode == 2) || X != null;
                    if (!skip) {
                        X = cqn.S();
                    }
                    skip = !G(cpt);
                    if (!skip) {
                        cpz.e(".log", "\r\nTransmission was successful.\r\n");
                    }
                    skip = cqz == null;
                    if (!skip) {
                        // statusWritten keeps the finally from also writing failure files for
                        // steps already recorded as sent.
                        statusWritten = true;
                        this.S("", cqz.dqx.X, false);
                        skip = cqz.dqx.a == null;
                        if (!skip) {
                            this.S("", (ICK)cqz.dqx.a, false);
                        }
                    }
                    // The reply headers jn() and body jA() become cpq even for async requests;
                    // ProcessMdn decides from cpm and cpo whether an MDN was expected.
                    cpq = new Ilx(jn(), jA(), false);
                    VerifyMdn(false);
                    skip = !G(cpt);
                    if (!skip) {
                        skip = cpm.Equals("") || !cpo.Equals("");
                        if (!skip) {
                            skip = cpn.ToLower().IndexOf("signed-receipt-protocol") == -1;
                            if (!skip) {
                                cpz.e(".log", "The MDN was signed and was successfully verified.");
                            } else {
                                cpz.e(".log", "The MDN was successfully verified.");
                            }
                        } else {
                            skip = cpo.Equals("");
                            if (!skip) {
                                cpz.e(".log", "Verification of receipt is pending an asynchronous MDN.");
                            }
                        }
                    }
                } catch (System.Exception ex) {
                    error = new EdiEngineException(ex);
                }
            } finally {
                this.A(null);
                skip = request == null;
                if (!skip) {
                    try {
                        request.EV();
                        request = null;
                    } catch (System.IO.IOException) {
                    }
                }
                skip = tempFile == null;
                if (!skip) {
                    try {
                        tempFile.P();
                        tempFile = null;
                    } catch (System.Exception) {
                    }
                }
                // A non-null adc takes precedence over the error caught here.
                skip = adc == null;
                if (!skip) error = adc;
                skip = error == null;
                if (!skip) {
                    message = error.w();
                    W = W + "[AS2Sender] ERROR: " + message + "\r\n";
                    skip = !G(cpt);
                    if (!skip) {
                        cpz.e(".log", "\r\n\r\nFAILURE: " + message);
                    }
                    skip = !G(L);
                    if (!skip) {
                        cpz.e(".err", "FAILURE: " + message);
                    }
                    skip = cqz == null ? true : statusWritten;
                    if (!skip) {
                        skip = cqz.dqx.dqs == null;
                        if (!skip) {
                            for (int index = 0; index < cqz.dqx.dqs.Count; index++) {
                                ICt test = (ICt)cqz.dqx.dqs[index];
                                this.S(message, (ICK)test, false);
                            }
                        }
                        skip = cqz.dqx.a == null;
                        if (!skip) {
                            this.S(message, (ICK)cqz.dqx.a, false);
                        }
                        this.S(message, cqz.drb, false);
                        W = W + "[AS2Sender, InSitu] Results of moving file: " + cra.KY(cqz);
                    }
                }
                skip = error == null;
                if (!skip) throw error;
            }
        }
        /// <summary>
        /// Calls EX() and returns an input stream over the buffer's bytes; IOException becomes 751.
        /// </summary>
        public EngineStream Pz(MemoryOutputStream output) {
            try {
                output.EX();
                return new MemoryInputStream(output.x());
            } catch (System.IO.IOException ex) {
                throw new EdiEngineException((System.Exception)ex, 751, "Error reading stream.");
            }
        }
        /// <summary>
        /// Decompresses data into output when encoding names gzip or deflate and returns true. It
        /// returns false without writing for null or empty data, an encoding for which Pb.Dp is
        /// true, or any other encoding. For gzip the header is checked and skipped first, then the
        /// same inflater reads the rest.
        /// </summary>
        public static bool m(byte[] data, string encoding, MemoryOutputStream output) {
            int position;
            int flags, extraLength;
            dv inflater;
            byte[] buffer;
            int read;
            bool skip = data != null && data.Length > 0 && !ibe160C.Pb.Dp(encoding);
            if (!skip) return false; else {
                encoding = encoding.ToLower();
                skip = encoding.Contains("gzip") || encoding.Contains("deflate");
                if (!skip) return false; else {
                    position = 0;
                    skip = !encoding.Contains("gzip");
                    if (!skip) {
                        bool valid;
                        // The first three bytes must be the gzip magic pair and the deflate method
                        // value; otherwise 102.
                        if (data[position++] == 31 && data[position++] == 139) valid = data[position++] == 8; else valid = false;
                        if (!valid) {
                            throw new EdiEngineException(102, "The GZIP header is invalid.");
                        }
                        flags = data[position++];
                        // Any reserved flag bit (mask 224) makes the header invalid.
                        skip = (flags & 224) == 0;
                        if (!skip) {
                            throw new EdiEngineException(102, "The GZIP header is invalid.");
                        }
                        // Skips the four-byte modification time and the extra-flags and OS bytes.
                        position += 4;
                        position++;
                        position++;
                        // Extra field: a little-endian two-byte length followed by that many
                        // bytes; length bytes 6 and 0 skip 6.
                        skip = (flags & 4) == 0;
                        if (!skip) {
                            int low = data[position++] & 255;
                            int high = data[position++] & 255;
                            extraLength = low + (high << 8);
                            position += extraLength;
                        }
                        // File name and comment are zero-terminated; each loop stops after the
                        // zero byte or at the end of data.
                        skip = (flags & 8) == 0;
                        if (!skip) do {
                            skip = position < data.Length && data[position++] != 0;
                        } while (skip);
                        skip = (flags & 16) == 0;
                        if (!skip) do {
                            skip = position < data.Length && data[position++] != 0;
                        } while (skip);
                        // Skips the two-byte header CRC.
                        skip = (flags & 2) == 0;
                        if (!skip) {
                            position++;
                            position++;
                        }
                    }
                    inflater = new dv();
                    buffer = new byte[65536];
                    inflater.T(data, position, data.Length - position);
                    // Reads inflated output in 64 KiB chunks until inflater.S() is no longer
                    // positive.
                    do {
                        read = inflater.o(buffer, 0, buffer.Length);
                        output.Q(buffer, 0, read);
                        skip = inflater.S() > 0;
                    } while (skip);
                    return true;
                }
            }
        }
        /// <summary>
        /// Attach an InSitu test and its configuration directly, without the lookup in
        /// LoadInSituTest.
        /// </summary>
        public void Jr(ICd test) {
            cqz = test;
        }
        public void Jh(ICz info) {
            cra = info;
        }
        /// <summary>
        /// Writes one InSitu result file for a step. The name is cra.P() plus step.X, with "_send"
        /// when AS2From equals a non-empty AS2To, then ".uld" for ICt steps, ".sts" for status
        /// calls, or "_P.sts" or "_N.sts" by whether errorText is empty. Content depends on step
        /// and phase; nothing is written when none is found.
        /// </summary>
        protected void S(string errorText, ICK step, bool isStatus) {
            string path = cra.P();
            byte[] content;
            ICt test;
            int index;
            string fileName;
            System.IO.FileStream stream;
            ByteBuffer buffer;
            // Steps whose G is ICO.v are written only when there is error text.
            bool skip = !(step.G == ICO.v);
            if (!skip) {
                skip = !errorText.Equals("");
                if (!skip) {
                    return;
                }
            }
            path += step.X;
            skip = !b.Equals(u) || b.Equals("");
            if (!skip) {
                path += "_send";
            }
            skip = !((object)step is ICt);
            if (!skip) {
                path += ".uld";
            } else {
                skip = !isStatus;
                if (!skip) {
                    path += ".sts";
                } else {
                    path += errorText.Equals("") ? "_P.sts" : "_N.sts";
                }
            }
            skip = !((object)step is ICt) ? true : isStatus;
            if (!skip) {
                // Upload content: for U equal to ICO.x, the bytes captured in cqx; otherwise the
                // payload file from the test's list in Xv (o is 1-based) when the list has more
                // than one entry, else the payload's bytes or file. A list file that cannot be
                // read writes nothing.
                skip = !(((ICt)(object)step).U == ICO.x);
                if (!skip) {
                    content = cqx.S();
                } else {
                    skip = cqz.W.Count <= 1;
                    if (!skip) {
                        try {
                            test = (ICt)(object)step;
                            index = test.o - 1;
                            fileName = (string)cqz.W[index];
                            stream = new System.IO.FileStream(System.IO.Path.Combine(Xv, fileName), System.IO.FileMode.Open, System.IO.FileAccess.Read);
                            content = new byte[stream.Length];
                            stream.Read(content, 0, (int)stream.Length);
                            stream.Close();
                        } catch {
                            content = null;
                        }
                    } else {
                        skip = cph.K() == null || !(cph.K().Length > 0);
                        if (!skip) {
                            content = cph.K();
                        } else {
                            skip = cph.P() == null;
                            if (!skip) {
                                stream = new System.IO.FileStream(cph.P(), System.IO.FileMode.Open, System.IO.FileAccess.Read);
                                content = new byte[stream.Length];
                                stream.Read(content, 0, (int)stream.Length);
                                stream.Close();
                            } else {
                                content = null;
                            }
                        }
                    }
                }
            } else {
                // Status content outside VerifyReceipt is the captured response (cqy) for U equal
                // to ICO.x or the MDN text from cpq.m(); during VerifyReceipt it is the MDN
                // headers (for U equal to ICO.x) plus body; any other step gets the error text.
                skip = !((object)step is ICt && isStatus) || verifyingReceipt;
                if (!skip) {
                    skip = !(((ICt)(object)step).U == ICO.x);
                    if (!skip) {
                        content = cqy.S();
                    } else {
                        content = ibe160C.Pb.Dy(cpq.m());
                    }
                } else {
                    skip = !((object)step is ICt && isStatus) || !verifyingReceipt;
                    if (!skip) {
                        buffer = new ByteBuffer();
                        skip = !(((ICt)(object)step).U == ICO.x);
                        if (!skip) {
                            buffer.d(ibe160C.Pb.Dy(cpq.A() + "\r\n"));
                        }
                        buffer.d(cpq.w());
                        content = buffer.S();
                    } else {
                        content = ibe160C.Pb.Dy(errorText);
                    }
                }
            }
            skip = content == null;
            if (!skip) {
                // FileMode.Create replaces a file left by an earlier run of the same step.
                stream = new System.IO.FileStream(path, System.IO.FileMode.Create, System.IO.FileAccess.Write, System.IO.FileShare.None);
                stream.Write(content, 0, content.Length);
                stream.Close();
            }
        }
        /// <summary>
        /// Category names matched by G against logOptions; cps turns on all of them.
        /// </summary>
        protected internal static string cps = "all";
        protected internal static string cpt = "status";
        protected internal static string L = "errors";
        protected internal static string g = "request";
        protected internal static string cpu = "payload";
        protected internal static string Y = "mdn";
        protected internal static string cpv = "etag";
    }
}
