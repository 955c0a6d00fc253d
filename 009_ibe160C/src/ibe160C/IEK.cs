/*
 * Reads and checks incoming SOAP messages, sent either as bare XML or as multipart MIME with
 * attachments, and builds outgoing ones that can be signed, encrypted and given a UsernameToken.
 * On input, fq takes the top-level headers and pY pulls the root part into rootSoap. ParseRootSoap
 * then finds the Security header, the header payload and the body, and pM checks the
 * UsernameToken, decrypts in place and verifies signatures. Attachments are read lazily by fR from
 * the shared partReader, strictly in stream order. On output, SS sets the boundary and start id,
 * and Vh or Vk run BuildRootSoap, which calls itself once more to add security data.
 */
namespace ibe160C {
    using System;
    using System.IO;
    using System.Security.Cryptography;

    /// <summary>
    /// State here is kept per message, but pt resets only part of it; code that reuses one instance
    /// for several messages must reapply any setting that pt does not restore.
    /// </summary>
    internal sealed class IEK : um {
        private CertificateObject signerCert;
        private CertificateObject decryptionCert;
        private CertificateObject signingCert;
        private int state;
        /// <summary>
        /// Thresholds: LogDebug needs 2 or more, LogInfo 1 or more and LogError 0 or more. A level
        /// of 2 or more also lets DecryptData log unwrapped keys and use the debug symmetric keys.
        /// </summary>
        private int logLevel = 1;
        /// <summary>
        /// Holds the top-level MIME header bytes given to fq, or the first stream line when fq was
        /// not called; pY treats a leading byte 60, the character '&lt;', as bare XML.
        /// </summary>
        private byte[] headerBytes = um.X;
        /// <summary>
        /// Full envelope text; decryption rewrites it and ParseRootSoap reloads parser from it, so
        /// node offsets from parser match only the current contents.
        /// </summary>
        private ByteBuffer rootSoap = new ByteBuffer();
        private string charset = "UTF-8";
        /// <summary>
        /// Part whose content id equals startId; while it is still null, fR keeps a part with that
        /// id out of attachments so the root is not listed twice.
        /// </summary>
        private IEm rootPart = null;
        private EngineArrayList attachments = new EngineArrayList();
        private EngineStream inputStream = null;
        /// <summary>
        /// One sequential reader shared by pY, b, fR and ReadNextPartHeaders; every read moves it
        /// forward, so an earlier part's body must be consumed before a later part's headers can be
        /// read.
        /// </summary>
        private wl partReader = null;
        private EngineStream outputStream = null;
        private TextValue headers = new TextValue();
        /// <summary>
        /// Content id of the root part, taken from the start parameter in fq or generated by SS.
        /// </summary>
        private TextValue startId = new TextValue();
        private TextValue boundary = new TextValue();
        /// <summary>
        /// Header content outside the Security element; ParseRootSoap fills it on input and
        /// BuildRootSoap writes it, optionally signed, inside the Header on output.
        /// </summary>
        private ByteBuffer headerPayload = new ByteBuffer();
        private TextValue headerPayloadId = new TextValue();
        private bool encryptHeaderPayload = false;
        private bool signHeaderPayload = true;
        private bool transformHeaderPayload = false;
        private ByteBuffer bodyPayload = new ByteBuffer();
        private bool encryptBodyPayload = true;
        private bool transformBodyPayload = false;
        private TextValue securityPath = new TextValue();
        private TextValue usernameTokenPath = new TextValue();
        /// <summary>
        /// encryptedKeyIds, encryptedKeyPaths and decryptedKeys are parallel lists with one entry
        /// for each EncryptedKey in the Security header. A decryptedKeys slot stays null until
        /// DecryptData first needs that key, so each key is unwrapped at most once per pM call.
        /// </summary>
        private EngineArrayList encryptedKeyIds = new EngineArrayList();
        private EngineArrayList encryptedKeyPaths = new EngineArrayList();
        private EngineArrayList decryptedKeys = new EngineArrayList();
        /// <summary>
        /// Parallel lists from the DebugSymmetricKey setting; DecryptData reads them only when no
        /// decryption certificate is set and logLevel is 2 or more.
        /// </summary>
        private EngineArrayList debugKeyIds = new EngineArrayList();
        private EngineArrayList debugKeys = new EngineArrayList();
        /// <summary>
        /// Parallel lists of BinarySecurityToken Id, ValueType and text; pM fills them from the
        /// message for FindReferencedCert, and AddBinaryToken fills them while output is built.
        /// </summary>
        private EngineArrayList tokenIds = new EngineArrayList();
        private EngineArrayList tokenValueTypes = new EngineArrayList();
        private EngineArrayList tokenValues = new EngineArrayList();
        private XmlDocumentReader parser = null;
        private XmlDocumentWriter writer = null;
        private TextValue actor = new TextValue();
        /// <summary>
        /// ParseRootSoap sets 1 or 2. BuildRootSoap writes the SOAP 1.2 namespace only for 2, and
        /// ParseRootSoap reads the actor attribute only for 1 and the role attribute otherwise.
        /// </summary>
        private int soapVersion = 2;
        private string soapPrefix = "soapenv";
        private string wssePrefix = "wsse";
        private string wsuPrefix = "wsu";
        private string encryptionAlgorithm = "http://www.w3.org/2001/04/xmlenc#tripledes-cbc";
        private string keyEncryptionAlgorithm = "http://www.w3.org/2001/04/xmlenc#rsa-oaep-mgf1p";
        private string keyEncryptionDigest = "SHA256";
        private string keyEncryptionMgf = "SHA1";
        private string oaepParams = "";
        private string digestAlgorithm = "http://www.w3.org/2001/04/xmlenc#sha256";
        private string signatureAlgorithm = "http://www.w3.org/2001/04/xmldsig-more#rsa-sha256";
        private TextValue tempPath = new TextValue();
        private bool wasDecrypted = false;
        private bool signatureVerified = false;
        private string userName = "";
        private string password = "";
        private string role = "";
        private bool useUsernameToken = false;
        /// <summary>
        /// Zero makes WriteUsernameToken send a PasswordDigest; any other value sends the password
        /// as PasswordText.
        /// </summary>
        private int passwordType = 0;
        private bool useNonce = true;
        private TextValue pendingData = new TextValue();
        private string inclusivePrefixes = "";
        /// <summary>
        /// Format codes shared with IEt.Q: 1 adds an X509v3 BinarySecurityToken and 3 a PKIPath
        /// one; other values add no token to the Security header.
        /// </summary>
        private int signingTokenFormat = 0;
        private int encryptionTokenFormat = 0;
        private bool useInclusivePrefixes = true;
        private bool normalizeIssuerSubject = false;
        private EngineArrayList headerElements = new EngineArrayList();
        /// <summary>
        /// Passed to each outgoing root part through XQ in Vh and Vk.
        /// </summary>
        private int partEncoding = 4;
        private EngineArrayList signerCACerts = new EngineArrayList();
        private bool verifySignerCertChain = false;
        /// <summary>
        /// BuildRootSoap writes a Timestamp only when this is above zero.
        /// </summary>
        private int timestampExpiry = 0;
        /// <summary>
        /// XPath that pM must be able to resolve, decrypting its parent's EncryptedData first when
        /// needed; empty disables the check.
        /// </summary>
        private string requiredElement = "";
        private bool skipCertFallback = false;
        private EngineArrayList recipientCerts = new EngineArrayList();
        private Ivd messageLog = null;
        /// <summary>
        /// Matched by Si as a case-insensitive substring; the default all turns on every category.
        /// </summary>
        private string logFilter = "all";
        /// <summary>
        /// Set only when the constructor's first argument is an Ifr. Certificate notices, username
        /// checks and log events go through it; without it, NotifySignerInfo never fills signerCert
        /// and CheckUsername leaves every token unaccepted.
        /// </summary>
        private Ifr owner = null;


        /// <summary>
        /// The same p and i go to both parser and writer; p becomes owner only when it is an Ifr,
        /// so any other object gets no callbacks.
        /// </summary>
        public IEK(object p,  object i)
            : base(i) {

            if (p is Ifr) {
                this.owner = (Ifr) p;
            }
            this.parser = new XmlDocumentReader(p, i);
            this.writer = new XmlDocumentWriter(p, i);
            this.writer.K ("");
            this.writer.x ("");
        }

        /// <summary>
        /// Sets the XPath that pM must find after decryption; an empty value turns the check off.
        /// </summary>
        public void x(string p) {
            this.requiredElement = p;
        }

        /// <summary>
        /// When true, VerifySignerChain checks the signer even when no CA certificates are
        /// configured.
        /// </summary>
        public void S(bool p) {
            this.verifySignerCertChain = p;
        }

        /// <summary>
        /// The CA list is cleared first, so this replaces rather than extends it; the SignerCACert
        /// setting with a leading + is the way to append one entry.
        /// </summary>
        public void i(EngineArrayList p) {
            this.signerCACerts.Clear();
            this.signerCACerts.H (p);
        }

        public int pE() {
            return this.partEncoding;
        }

        public void K(int p) {
            this.partEncoding = p;
        }

        public int pO() {
            return this.headerElements.j ();
        }

        public void l(int p) {
            this.headerElements.U (p);
        }

        /// <summary>
        /// Negative or too large indexes give an empty string rather than an exception.
        /// </summary>
        public string q(int p) {
            if ((!(p < 0) && !(p >= this.headerElements.j()))) {
                return ((string) (this.headerElements.T(p)));
            }
            return "";
        }

        /// <summary>
        /// Out-of-range indexes are ignored with no error. The entries are raw XML that
        /// BuildRootSoap signs and copies into the Security header.
        /// </summary>
        public void T(int p, string i) {
            if ((!(p < 0) && !(p >= this.headerElements.j()))) {
                this.headerElements.x (i, p );
            }
        }

        public bool pg() {
            return this.normalizeIssuerSubject;
        }

        /// <summary>
        /// Passed on to IEt.Q when KeyInfo is written for the signing and the encryption
        /// certificates.
        /// </summary>
        public void o(bool p) {
            this.normalizeIssuerSubject = p;
        }

        /// <summary>
        /// When false, every exclusive canonicalization PrefixList used for output signing is empty
        /// instead of listing xsd, xsi and the SOAP prefix.
        /// </summary>
        public void m(bool p) {
            this.useInclusivePrefixes = p;
        }

        public int ph() {
            return this.signingTokenFormat;
        }

        /// <summary>
        /// The same code chooses whether a BinarySecurityToken is added for the signing
        /// certificate, see signingTokenFormat.
        /// </summary>
        public void v(int p) {
            this.signingTokenFormat = p;
        }

        public int pk() {
            return this.encryptionTokenFormat;
        }

        public void w(int p) {
            this.encryptionTokenFormat = p;
        }

        /// <summary>
        /// Certificate used to unwrap EncryptedKey values; GetSigningCert also falls back to it for
        /// signing unless skipCertFallback is set.
        /// </summary>
        public CertificateObject pQ() {
            return this.decryptionCert;
        }

        public void d(CertificateObject p) {
            this.decryptionCert = p;
        }

        /// <summary>
        /// Certificate that VerifySignature checks against; when null, NotifySignerInfo may fill it
        /// from a token in the message, and then the chain check runs.
        /// </summary>
        public CertificateObject pp() {
            return this.signerCert;
        }

        public void Z(CertificateObject p) {
            this.signerCert = p;
        }

        /// <summary>
        /// Keeps the caller's list object itself, so later changes to it are seen. Only its first
        /// certificate wraps the key, and a null or empty list turns encryption off.
        /// </summary>
        public void fx(EngineArrayList p) {
            this.recipientCerts = p;
        }

        public void ff(string p) {
            string i;
            if (p.StartsWith("http://")) {
                this.encryptionAlgorithm = p;
            }
            else {
                // Example: aes256gcm is upper-cased to AES256GCM and, after Pb.e, matches the
                // AES-256-GCM branch; AES on its own selects AES-128-CBC.
                i = p.ToUpper();
                i = Pb.e(i);
                if ((i.Equals("AESCBC128") || i.Equals("AES"))
                            || i.Equals("2.16.840.1.101.3.4.1.2")) {
                    i = "http://www.w3.org/2001/04/xmlenc#aes128-cbc";
                }
                else if ((i.Equals("AESCBC192") || i.Equals("2.16.840.1.101.3.4.1.22"))) {
                    i = "http://www.w3.org/2001/04/xmlenc#aes192-cbc";
                }
                else if ((i.Equals("AESCBC256") || i.Equals("2.16.840.1.101.3.4.1.42"))) {
                    i = "http://www.w3.org/2001/04/xmlenc#aes256-cbc";
                }
                else if (i.Equals("3DES")) {
                    i = "http://www.w3.org/2001/04/xmlenc#tripledes-cbc";
                }
                else if (i.Equals("DES")) {
                    i = "http://www.w3.org/2001/04/xmlenc#des-cbc";
                }
                else if ((i.Equals("AESGCM128") || i.Equals("AES128GCM")) || i.Equals("2.16.840.1.101.3.4.1.6")) {
                    i = "http://www.w3.org/2009/xmlenc11#aes128-gcm";
                }
                else if ((i.Equals("AESGCM192") || i.Equals("AES192GCM")) || i.Equals("2.16.840.1.101.3.4.1.26")) {
                    i = "http://www.w3.org/2009/xmlenc11#aes192-gcm";
                }
                else if ((i.Equals("AESGCM256") || i.Equals("AES256GCM")) || i.Equals("2.16.840.1.101.3.4.1.46")) {
                    i = "http://www.w3.org/2009/xmlenc11#aes256-gcm";
                }
                else {
                    i = "http://www.w3.org/2001/04/xmlenc#tripledes-cbc";
                }
                this.encryptionAlgorithm = i;
            }
        }

        public void fS(string p) {
            this.keyEncryptionDigest = p;
        }

        public void fi(string p) {
            this.oaepParams = p;
        }

        public void fK(string p) {
            this.keyEncryptionMgf = p;
        }

        public bool pV() {
            return this.skipCertFallback;
        }

        public void fl(bool p) {
            this.skipCertFallback = p;
        }

        /// <summary>
        /// Only the three RSA key transport URIs pass the check. Fail throws before the assignment
        /// on any other value, so the old setting stays.
        /// </summary>
        public void fp(string p) {
            if (!(((Pb.fq(p, "http://www.w3.org/2001/04/xmlenc#rsa-1_5")
                        || Pb.fq(p, "http://www.w3.org/2001/04/xmlenc#rsa-oaep-mgf1p"))
                        || Pb.fq(p, "http://www.w3.org/2009/xmlenc11#rsa-oaep")))) {
                this.Fail(1235, "Invalid KeyEncryptionAlgorithm: " + p);
            }
            this.keyEncryptionAlgorithm = p;
        }

        public void fB(EngineStream p) {
            this.inputStream = p;
        }

        public void fc(EngineStream p) {
            this.outputStream = p;
        }

        /// <summary>
        /// Named settings. In each branch, when p.r() holds the current value is returned as text;
        /// otherwise the value carried by p is stored and an empty string returned. Names that are
        /// not listed go to base.cs.
        /// </summary>
        protected internal override string cs(qz p) {
            string i;
            if (p.w("SOAPPrefix")) {
                if (p.r()) {
                    return ("" + this.Vs());
                }
                this.fJ(p.j());
            }
            else if (p.w("SignerCACert")) {
                if (p.r()) {
                    return "";
                }
                i = p.U();
                // A leading + appends the rest of the value to the CA list; any other value
                // replaces the whole list with this single certificate.
                if (i.StartsWith("+")) {
                    this.signerCACerts.Add (Pb.fE(i, 1));
                }
                else {
                    this.signerCACerts.Clear();
                    this.signerCACerts.Add (i);
                }
            }
            else if (p.w("DebugSymmetricKey")) {
                int separator;
                string keyId, keyValue;

                if (p.r()) {
                    return "";
                }
                i = p.U();
                // The value is split at the first |: key id before it, key after it. This is the
                // same id|key form that DecryptData logs as DebugSymmetricKey= at logLevel 2, so a
                // logged line can be fed back.
                separator = i.IndexOf("|");
                keyId = Pb.W(i, 0, separator);
                keyValue = Pb.fE(i, (separator + 1));
                this.debugKeyIds.Add (keyId);
                this.debugKeys.Add (keyValue);
            }
            else if (p.w("TransformSoapHeaderPayload")) {
                if (p.r()) {
                    return ((this.transformHeaderPayload + ""));
                }
                this.transformHeaderPayload = p.x();
            }
            else if (p.w("TransformSoapBodyPayload")) {
                if (p.r()) {
                    return ((this.transformBodyPayload + ""));
                }
                this.transformBodyPayload = p.x();
            }
            else if (p.w("SignSoapHeaderPayload")) {
                if (p.r()) {
                    return ((this.signHeaderPayload + ""));
                }
                this.signHeaderPayload = p.x();
            }
            else if (p.w("EncryptSoapBodyPayload")) {
                if (p.r()) {
                    return ((this.encryptBodyPayload + ""));
                }
                this.encryptBodyPayload = p.x();
            }
            else if (p.w("NormalizeIssuerSubject")) {
                if (p.r()) {
                    return ("" + this.pg());
                }
                this.o(p.x());
            }
            else if (p.w("RootSoapContent")) {
                // RootSoapContent and rootSoapEncoding can only be read; a write falls through,
                // returns an empty string and changes nothing.
                if (p.r()) {
                    return ("" + this.pL());
                }
            }
            else if (p.w("rootSoapEncoding")) {
                if (p.r()) {
                    return ("" + this.charset);
                }
            }
            else if (p.w("requiredElement")) {
                if (p.r()) {
                    return ("" + this.requiredElement);
                }
                this.requiredElement = p.j();
            }
            else if (p.w("SigningSecurityTokenFormat")) {
                if (p.r()) {
                    return ("" + this.ph());
                }
                this.v(p.m());
            }
            else if (p.w("EncryptionSecurityTokenFormat")) {
                if (p.r()) {
                    return ("" + this.pk());
                }
                this.w(p.m());
            }
            else if (p.w("SoapVer")) {
                if (p.r()) {
                    return ("" + this.Vc());
                }
                this.fw(p.m());
            }
            else {
                return base.cs(p);
            }
            return "";
        }

        public EngineArrayList pX() {
            return this.attachments;
        }

        public string pR() {
            return this.boundary.x ();
        }

        public void fY(string p) {
            this.logFilter = p;
        }

        /// <summary>
        /// Prepares the object for another message. Each attachment and the root part are passed to
        /// Uf before their references are dropped.
        /// </summary>
        public void pt() {
            this.state = 0;
            int i = 0;
            while ((i < this.attachments.j())) {
                ((IEm) (this.attachments.T(i))).Uf();
                i = (i + 1);
            }
            this.attachments.Clear();
            if ((!(this.rootPart == null))) {
                this.rootPart.Uf();
                this.rootPart = null;
            }
            // Not restored here: certificates, algorithm settings, password, passwordType,
            // soapVersion, requiredElement, recipientCerts, signerCACerts, headerElements and
            // tempPath.
            this.headerBytes = um.X;
            this.rootSoap.x();
            this.charset = "UTF-8";
            this.inputStream = null;
            this.partReader = null;
            this.outputStream = null;
            this.headers.C();
            this.startId.C();
            this.boundary.C();
            this.headerPayload.x();
            this.headerPayloadId.C();
            this.encryptHeaderPayload = false;
            this.signHeaderPayload = true;
            this.bodyPayload.x();
            this.encryptBodyPayload = true;
            this.securityPath.C();
            this.usernameTokenPath.C();
            this.encryptedKeyIds.Clear();
            this.encryptedKeyPaths.Clear();
            this.decryptedKeys.Clear();
            this.tokenIds.Clear();
            this.tokenValueTypes.Clear();
            this.tokenValues.Clear();
            this.parser.OQ();
            this.logLevel = 1;
            this.logFilter = "all";
            this.wasDecrypted = false;
            this.signatureVerified = false;
            this.userName = "";
            this.role = "";
            this.inclusivePrefixes = "";
            this.useUsernameToken = false;
            this.useNonce = true;
            this.wssePrefix = "wsse";
            this.wsuPrefix = "wsu";
            this.pendingData.C();
            this.signingTokenFormat = 0;
            this.encryptionTokenFormat = 0;
            // Goes through the fJ setter so soapPrefix returns to soapenv like the other defaults.
            this.fJ ("soapenv");
            this.useInclusivePrefixes = true;
            this.debugKeyIds.Clear();
            this.debugKeys.Clear();
            this.transformHeaderPayload = false;
            this.transformBodyPayload = false;
            this.timestampExpiry = 0;
        }

        public string pL() {
            return this.rootSoap.K ();
        }

        public EngineArrayList pI() {
            return this.attachments;
        }

        public void fE(Ivd p) {
            this.messageLog = p;
        }

        /// <summary>
        /// Parses the top-level MIME headers of an incoming message and takes the start and
        /// boundary parameters from its Content-Type; call it before pY for multipart input.
        /// </summary>
        public void fq(string p) {
            this.headers.H (p);
            this.headerBytes = this.headers.e();
            IEm part = null;
            try {
                try {
                    // A scratch part is created only so that A can parse the header bytes into it
                    // and the content type can be read back.
                    part = new IEm();
                    part.T(this.tempPath.x ());
                }
                catch (IOException ex) {
                    this.Fail(1224, ex);
                }
                A(part, this.headerBytes, base.U);
                TextValue contentType = new TextValue ();
                part.Xk(contentType);
                // Example: a Content-Type carrying boundary="B1" and start="<r1>" makes pY split
                // parts on --B1 and look up the root through fR.
                EngineArrayList parameters = MimeHeaderParameter.v(contentType.x());
                int i = 0;
                while ((i < parameters.j())) {
                    MimeHeaderParameter parameter = ((MimeHeaderParameter) (parameters.q(i)));
                    if (parameter.b("start")) {
                        this.startId.H (MimeHeaders.T(parameter.S()));
                        // SS writes start wrapped in < and >, and this branch reshapes such a
                        // value before fR compares it with part content ids.
                        if ((this.startId.l ("<") && this.startId.n (">"))) {
                            this.startId.v (1);
                            this.startId.qd((this.startId.w() - 1));
                        }
                    }
                    else if (parameter.b("boundary")) {
                        this.boundary.H (parameter.S());
                    }
                    i = (i + 1);
                }
            }
            finally {
                // The scratch part gets Uf on every path, including when Fail throws during
                // parsing.
                if (part != null) {
                    part.Uf();
                }
            }
        }

        /// <summary>
        /// Reads the root SOAP content from inputStream into rootSoap and parses it; fB must run
        /// first, and for multipart input fq too, so that boundary and startId are known.
        /// </summary>
        public void pY() {
            EngineStream input = this.inputStream;
            // Si("Incoming") also holds for a filter of IncomingMessage, because Si looks for the
            // category text inside the filter text.
            if ((this.Si("Incoming") == true)) {
                input = new tu(input, this.messageLog, ".in", this.headers.x());
            }
            this.partReader = new wl(input, um.Y);
            wl reader = this.partReader;
            // With no header bytes from fq, the first line of the stream stands in for the
            // headers.
            if ((this.headerBytes.Length == 0)) {
                ByteBuffer firstLine = new ByteBuffer ();
                firstLine.P(reader.C ());
                firstLine.d(um.acy);
                this.headerBytes = firstLine.S();
            }
            this.rootSoap.K (this.charset);
            // Byte 60 is '<', so the data already is XML; it is taken as the envelope itself and
            // no MIME parsing takes place.
            if ((this.headerBytes [0] == 60)) {
                this.rootSoap.P(this.headerBytes);
            }
            else if ((this.boundary.w() == 0)) {
                reader.G(false);
                reader.y(um.X);
                byte[] buffer = new byte[1024];
                while (true) {
                    try {
                        int read = reader.ca(buffer);
                        if ((read <= 0)) {
                            break;
                        }
                        this.rootSoap.o(buffer, 0, read);
                    }
                    catch (IOException ex) {
                        this.Fail(1224, ex);
                    }
                }
                this.LogInfo("Read Only one part:");
                this.LogInfo(this.rootSoap.K());
            }
            else {
                // Multipart: the delimiter becomes --boundary and fR reads parts until it meets
                // the one named by start; parts before it are kept as attachments.
                reader.G(true);
                reader.y(Pb.Dy(("--" + this.boundary.x())));
                reader.A(base.U);
                this.rootPart = this.fR(this.startId.x());
                if ((this.rootPart == null)) {
                    this.Fail(1225, "Cannot find body part.");
                }
                // fR can return the root before its body was read, so the body is read here up to
                // the next delimiter.
                if ((this.rootPart.U() == false)) {
                    try {
                        b(this.rootPart, this.partReader, this.boundary);
                    }
                    catch (IOException ex) {
                        this.Fail(1224, ex);
                    }
                }
                try {
                    this.rootPart.XF(this.rootSoap);
                }
                catch (IOException ex) {
                    this.Fail(1224, ex);
                }
            }
            // Parsing waits until all root content is in rootSoap; parts after the root stay
            // unread in the stream until fR asks for them.
            this.ParseRootSoap();
            if ((this.Si("IncomingMessage") == true)) {
                this.messageLog.o(".ieb", this.rootSoap.S());
            }
        }

        /// <summary>
        /// Reloads parser from rootSoap and derives soapPrefix, soapVersion, usernameTokenPath,
        /// securityPath and the header and body payloads. pM runs it again after every decryption,
        /// because each replacement changes the text and its offsets.
        /// </summary>
        private void ParseRootSoap() {
            this.parser.OQ();
            this.parser.Qr(true);
            try {
                if( (this.logLevel >= 2)) {
                    this.LogDebug(("Loading root soap:" + this.rootSoap.K()));
                }
                this.parser.Qe(this.rootSoap.K());
            }
            catch (Exception ex) {
                this.Fail(1226, ex);
            }
            // The prefix on the Envelope element is looked up among its namespace declarations:
            // the SOAP 1.1 namespace gives version 1, any other namespace gives 2, and with no
            // matching declaration the earlier version stays.
            this.parser.QD("/Envelope");
            this.fJ(this.parser.oi());
            if ((Pb.Dp(this.soapPrefix) == false)) {
                int i = 0;
                while ((i < this.parser.oY().j())) {
                    XmlNamespaceDeclaration ns = ((XmlNamespaceDeclaration) (this.parser.oY().T(i)));
                    if ((ns.S().Equals(this.soapPrefix) == true)) {
                        if ((ns.x().Equals("http://schemas.xmlsoap.org/soap/envelope/") == true)) {
                            this.soapVersion = 1;
                        }
                        else {
                            this.soapVersion = 2;
                        }
                        break;
                    }
                    i = (i + 1);
                }
            }
            if ((this.parser.QY("/Envelope/Header") == true)) {
                this.parser.QD("/Envelope/Header");
                string roleAttribute = ((this.soapVersion == 1)
                            ? "actor" : "role");
                this.securityPath.C();
                this.usernameTokenPath.C();
                this.actor.C();
                // A configured role first picks the Security header whose role or actor attribute
                // equals it, provided that header holds a UsernameToken.
                if ((this.role.Length > 0)) {
                    string rolePath = ("/Envelope/Header/Security[@" + (roleAttribute + ("=\"" + (this.role + "\"]"))));
                    if ((this.parser.QY((rolePath + "/UsernameToken")) == true)) {
                        this.usernameTokenPath.H(rolePath);
                    }
                }
                // Otherwise the path comes from the first Security/UsernameToken anywhere under
                // Header.
                if ((this.usernameTokenPath.w() <= 0)) {
                    string tokenPath = "/Envelope/Header/Security/UsernameToken";
                    if ((this.parser.QY(tokenPath) == true)) {
                        this.usernameTokenPath.H(this.parser.QJ(tokenPath).l().v());
                    }
                }
                bool foundSecurity = false;
                if ((this.actor.w() > 0)) {
                    string actorPath = ("/Envelope/Header/Security[@" + (roleAttribute + ("=\"" + (this.actor.x() + "\"]"))));
                    if ((this.parser.QY(actorPath) == true)) {
                        this.securityPath.H(actorPath);
                    }
                }
                else {
                    // With no actor, the Header children are scanned in order. The first Security
                    // element with no UsernameToken and no role attribute becomes securityPath,
                    // numbered among Security siblings. Example: Security with role a, then
                    // Security with no role, gives /Envelope/Header/Security[2].
                    string path = "/Envelope/Header";
                    this.parser.QD(path);
                    EngineArrayList children = this.parser.oo();
                    int securityCount = 0;
                    bool securityFound = false;
                    int i = 0;
                    while ((i < children.j())) {
                        XmlElementNode node = ((XmlElementNode) (children.T(i)));
                        if ((node.q("Security") == true)) {
                            foundSecurity = true;
                            securityCount = (securityCount + 1);
                            if ((securityFound == false)) {
                                bool hasUsernameToken = !((node.v("UsernameToken") == null));
                                if ((hasUsernameToken == false)) {
                                    string actorValue = null;
                                    int k = 0;
                                    while ((k < node.bbs.j())) {
                                        XmlAttributeNode attribute = ((XmlAttributeNode) (node.bbs.T(k)));
                                        if ((attribute.l(roleAttribute) == true)) {
                                            actorValue = attribute.G();
                                            this.actor.H(actorValue);
                                            break;
                                        }
                                        k = (k + 1);
                                    }
                                    if ((Pb.Dp(actorValue) == true)) {
                                        securityFound = true;
                                        path = (path + ("/Security[" + (securityCount + "]")));
                                        this.securityPath.H(path);
                                    }
                                    else if ((this.usernameTokenPath.w() <= 0)) {
                                        path = ("/Envelope/Header/Security[@" + (roleAttribute + ("=\"" + (this.actor.x() + "\"]"))));
                                        if ((this.parser.QY(path) == true)) {
                                            this.securityPath.H(path);
                                        }
                                    }
                                }
                            }
                        }
                        else {
                            // With transformHeaderPayload, the header content is
                            // exclusive-canonicalized by IEt.x, reparsed, and the payload taken
                            // from that copy instead of from the raw text between the node's
                            // offsets.
                            if ((this.transformHeaderPayload == true)) {
                                string transformed = IEt.x(this.rootSoap.K(), this.parser.oJ(), "http://www.w3.org/2001/10/xml-exc-c14n#", "");
                                XmlDocumentReader payloadParser = new XmlDocumentReader(null, new object());
                                payloadParser.Qr(true);
                                payloadParser.Qe(transformed);
                                payloadParser.QD("/Header/");
                                this.fN(payloadParser.ot());
                            }
                            else {
                                this.fN(this.parser.q(node.bbv, node.bbw));
                            }
                            // fN's fv call also writes headerPayloadId through H, and this call
                            // comes after it, so the wsu-qualified Id read here is the last one
                            // written.
                            this.headerPayloadId.H(IEt.r(node, "Id", "http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-wssecurity-utility-1.0.xsd"));
                        }
                        // The scan stops once a Security header is chosen and a header payload
                        // exists; children after that point are not examined.
                        if (((securityFound == true) && (this.headerPayload.U() > 0))) {
                            break;
                        }
                        i = (i + 1);
                    }
                }
                // Fails only when Security elements exist but none could be used and no
                // UsernameToken was found; a Header with no Security at all passes.
                if (((foundSecurity == true) && (this.usernameTokenPath.w() <= 0)) && (this.securityPath.w() <= 0)) {
                    this.Fail(1201, "Cannot find valid Securty node or UsernameToken.");
                }
            }
            if ((this.parser.QY("/Envelope/Body") == true)) {
                this.parser.QD("/Envelope/Body");
                // The body payload follows the same rule as the header: canonicalized and reparsed
                // when transformBodyPayload is set, taken raw otherwise.
                if( (this.transformBodyPayload == true)) {
                    string transformed = IEt.x(this.rootSoap.K(), this.parser.oJ(), "http://www.w3.org/2001/10/xml-exc-c14n#", "");
                    XmlDocumentReader payloadParser = new XmlDocumentReader(null, new object());
                    payloadParser.Qr(true);
                    payloadParser.Qe(transformed);
                    payloadParser.QD("/Body/");
                    this.fo(payloadParser.ot());
                }
                else {
                    this.fo(this.parser.ot());
                }
            }
        }

        /// <summary>
        /// Copies one part's body from i into p up to the next --boundary delimiter. A chunk's
        /// trailing bytes 13 and 10, carriage return and line feed, are held back and written only
        /// if more data follows, so the line break before the delimiter is dropped. Example: reads
        /// of abc CR LF, then de CR LF, then end store abc CR LF de. Always returns true.
        /// </summary>
        public static bool b(IEm p,  wl i,  TextValue ie) {
            i.G(false);
            i.y(um.Y);
            i.G(true);
            i.y(Pb.Dy(("--" + ie.x())));
            byte[] buffer = new byte[4096];
            byte[] pendingCrlf = null;
            while (true) {
                int read = i.ca(buffer);
                if ((read <= 0)) {
                    break;
                }
                if ((pendingCrlf != null)) {
                    p.T(pendingCrlf, 0, pendingCrlf.Length);
                    pendingCrlf = null;
                }
                if ((((read > 1) && (buffer [(read - 2)] == 13)) && (buffer [(read - 1)] == 10))) {
                    pendingCrlf = um.acy;
                    read -= 2;
                }
                p.T(buffer, 0, read);
            }
            p.XT(true);
            p.r();
            return true;
        }

        private bool AllowsLeadingBlankLine() {
            return false;
        }

        /// <summary>
        /// Prefers the signing certificate and falls back to the decryption certificate unless
        /// skipCertFallback is set; a null result makes BuildRootSoap build the message unsigned.
        /// </summary>
        private CertificateObject GetSigningCert() {
            CertificateObject p = this.VE();
            if (((p == null) && (this.pV() == false))) {
                p = this.pQ();
            }
            return p;
        }

        /// <summary>
        /// Reads the line after a delimiter to get the next part's headers; false means the closing
        /// marker was reached or no header bytes were found, and that ends fR's scan.
        /// </summary>
        private bool ReadNextPartHeaders() {
            wl p = this.partReader;
            p.G(false);
            p.y(um.Y);
            byte[] i = p.C();
            if ((((i.Length == 0) && (this.AllowsLeadingBlankLine() == true)))) {
                i = p.C();
                if ((((i.Length > 0) && (ByteBuffer.n(i, Pb.Dy("--")) == false)) && (ByteBuffer.n(i, um.acy) == false))) {
                    ByteBuffer prefixed = new ByteBuffer (um.acy);
                    prefixed.d(i);
                    i = prefixed.S();
                }
            }
            // After --boundary has been consumed, a line that starts with -- is the tail of the
            // closing --boundary-- marker.
            if ((ByteBuffer.n(i, Pb.Dy("--")) == true)) {
                return false;
            }
            // A line starting with um.acy has its first two bytes dropped and um.acy added at the
            // end to form headerBytes; any other line leaves headerBytes empty, so false is
            // returned.
            if ((ByteBuffer.n(i, um.acy) == true)) {
                ByteBuffer headerData = new ByteBuffer ();
                headerData.w(i, 2, (i.Length - 2));
                headerData.d(um.acy);
                this.headerBytes = headerData.S();
            }
            else {
                this.headerBytes = um.X;
            }
            return (this.headerBytes.Length > 0);
        }

        /// <summary>
        /// Decodes the raw header bytes with the codec, splits them into fields, decodes each field
        /// value with the same codec and installs the list on p. It always returns true, so in fR
        /// only ReadNextPartHeaders decides whether another part follows.
        /// </summary>
        public static bool A(IEm p, byte[] i, MimeHeaderCodec ie) {
            string text = ie.C(i);
            EngineArrayList fields = new EngineArrayList ();
            MimeHeaders.F(fields, text);
            int index = 0;
            while ((index < fields.j())) {
                HeaderField field = ((HeaderField) (fields.q(index)));
                field.w(ie.H(field.C()));
                index = (index + 1);
            }
            MimePart headerList = new MimePart ();
            headerList.H(fields, true, false);
            p.Xm(headerList);
            return true;
        }

        /// <summary>
        /// Checks one Signature element found at path i: first the SignatureValue over canonical
        /// SignedInfo, then the digest of every Reference. Any mismatch ends in Fail.
        /// </summary>
        private void VerifySignature(XmlElementNode p,  string i) {
            XmlElementNode canonicalization = IEt.C(p, "CanonicalizationMethod", "http://www.w3.org/2000/09/xmldsig#");
            string canonicalizationAlgorithm = IEt.r(canonicalization, "Algorithm");
            string signatureMethod = IEt.F(p, "SignatureMethod", "http://www.w3.org/2000/09/xmldsig#", "Algorithm");
            string signatureValue = IEt.e(p, "SignatureValue", "http://www.w3.org/2000/09/xmldsig#");
            string prefixList = IEt.F(canonicalization, "InclusiveNamespaces", "http://www.w3.org/2001/10/xml-exc-c14n#", "PrefixList");
            XmlElementNode keyInfo = IEt.C(p, "KeyInfo", "http://www.w3.org/2000/09/xmldsig#");
            // Recorded before NotifySignerInfo, which may fill signerCert from a token in the
            // message. The chain check below runs only for a certificate taken from the message,
            // never for one the caller configured.
            bool noSignerCert = (this.pp() == null);
            this.NotifySignerInfo(keyInfo);
            // An empty signature method makes TransformSignedInfo return the canonical text
            // instead of signing it.
            string signedInfo = this.TransformSignedInfo(canonicalizationAlgorithm, prefixList, i, "", null);
            try {
                IEt.e(signedInfo, this.pp(), signatureMethod, signatureValue);
                if ((((noSignerCert == true) && (this.pp() != null)))) {
                    this.VerifySignerChain();
                }
            }
            catch (Exception ex) {
                this.Fail(1227, ex);
            }
            XmlElementNode envelope = this.parser.QJ("/Envelope");
            EngineArrayList references = IEt.x(p, "Reference", "http://www.w3.org/2000/09/xmldsig#");
            int index = 0;
            while ((index < references.j())) {
                XmlElementNode reference = ((XmlElementNode) (references.T(index)));
                string uri = IEt.r(reference, "URI");
                this.LogDebug(("Verify ref uri=" + uri));
                string digestMethod = IEt.F(reference, "DigestMethod", "http://www.w3.org/2000/09/xmldsig#", "Algorithm");
                string digestValue = IEt.e(reference, "DigestValue", "http://www.w3.org/2000/09/xmldsig#");
                string transform = IEt.F(reference, "Transform", "http://www.w3.org/2000/09/xmldsig#", "Algorithm");
                string refPrefixList = IEt.F(reference, "InclusiveNamespaces", "http://www.w3.org/2001/10/xml-exc-c14n#", "PrefixList");
                IEm part = null;
                string actualDigest = "";
                TextValue rawDigest = new TextValue ();
                // References of the form #id are digested from rootSoap, which already holds
                // decrypted content because pM decrypts before it verifies.
                if (uri.StartsWith("#")) {
                    string refId = Pb.fE(uri, 1);
                    actualDigest = this.DigestReference(this.rootSoap.K(), refId, transform,
                                refPrefixList, digestMethod, envelope.A(), envelope.n());
                }
                else if (uri.StartsWith("cid:")) {
                    string contentId = Pb.fE(uri, 4);
                    part = this.fR(contentId);
                    if ((part == null)) {
                        this.Fail(1225, ("Cannot find part with id: " + (contentId + " to verify.")));
                    }
                    else {
                        string hashName = Pb.fE(digestMethod, (digestMethod.IndexOf('#') + 1));
                        part.XX(hashName);
                        part.Xb(transform);
                        TextValue digestOut = new TextValue ();
                        try {
                            part.q(digestOut, false, rawDigest);
                        }
                        catch (IOException ex) {
                            this.Fail(1224, ex);
                        }
                        actualDigest = Pb.m(digestOut.e());
                    }
                }
                else {
                    this.Fail(1228, ("Unknown reference: " + uri));
                }
                this.LogDebug(("Verify ref DigestValue=" + digestValue));
                this.LogDebug(("Verify ref ActualDigest=" + actualDigest));
                bool matches = digestValue.Equals(actualDigest);
                // A mismatch gets one more try against rawDigest, which only the attachment path
                // fills, before the reference fails.
                if ((matches == false)) {
                    if ((rawDigest.w() > 0)) {
                        this.LogError("ExcC14n digest match failed. Checking digest with no canonicalization.");
                        matches = digestValue.Equals(Pb.m(rawDigest.e()));
                    }
                }
                // Before failing, an attachment's transform, transformed headers and content are
                // logged at error level to help trace the mismatch.
                if ((matches == false)) {
                    if ((part != null)) {
                        this.LogError(("Attachment Uri:" + uri));
                        this.LogError(("Attachment transform:" + part.m()));
                        TextValue transformedHeaders = new TextValue ();
                        part.o(transformedHeaders);
                        this.LogError(("Attachment transformed headers:" + transformedHeaders.x()));
                        this.LogError("Attachment transformed content:");
                        try {
                            ByteBuffer content = new ByteBuffer ();
                            this.LogErrorStream(part.U(false, content));
                        }
                        catch (IOException ex) {
                            this.LogError(("Not able to read transformed content." + EdiEngineException.G(ex)));
                        }
                    }
                    this.Fail(1229, ((((((("Digest verification failed for: " + uri) + ", Expected: ") + digestValue) + ", but was: ") + actualDigest))));
                }
                index = (index + 1);
            }
        }

        /// <summary>
        /// Builds certificates from the signerCACerts texts and passes them to Kx. It runs when
        /// verifySignerCertChain is set or any CA is configured, and a nonzero result for
        /// signerCert is thrown as the exception code.
        /// </summary>
        private void VerifySignerChain() {
            EngineArrayList p = new EngineArrayList ();
            int i = 0;
            while ((i < this.signerCACerts.j())) {
                string certText = ((string) (this.signerCACerts.T(i)));
                CertificateObject cert = new CertificateObject(7, certText, "", "*");
                p.Add (cert);
                i = (i + 1);
            }
            if( (this.verifySignerCertChain || (p.j() > 0))) {
                Kx validator = new Kx ();
                validator.K(p);
                int code = validator.U(this.pp());
                if ((code != 0)) {
                    throw (new EdiEngineException (code, ("The signature value is ok, but the signer cert chain is not trusted. Code: " + code)));
                }
            }
        }

        /// <summary>
        /// Decrypts one EncryptedData element. It finds the key through KeyInfo and unwraps that
        /// EncryptedKey on first use, then either decrypts inline CipherValue and returns the
        /// plaintext, or decrypts a cid: attachment in place and returns an empty string so the
        /// element drops out of rootSoap.
        /// </summary>
        private string DecryptData(XmlElementNode p) {
            string dataId = IEt.r(p, "Id");
            string mimeType = IEt.r(p, "MimeType");
            string dataType = IEt.r(p, "Type");
            string algorithm = IEt.F(p, "EncryptionMethod", "http://www.w3.org/2001/04/xmlenc#", "Algorithm");
            string keyId = "";
            XmlElementNode keyInfo = IEt.C(p, "KeyInfo", "http://www.w3.org/2000/09/xmldsig#");
            // The key id comes from a SecurityTokenReference Reference URI in either the 1.0 or
            // the 1.1 namespace and must begin with #, which is then dropped.
            if (keyInfo != null) {
                keyId = IEt.F(keyInfo, "Reference", "http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-wssecurity-secext-1.0.xsd", "URI");
                if (Pb.Dp(keyId)) {
                    keyId = IEt.F(keyInfo, "Reference", "http://docs.oasis-open.org/wss/oasis-wss-wssecurity-secext-1.1.xsd", "URI");
                }
                if (Pb.Dp(keyId)) {
                    this.Fail(1230, ("Could not find key id for: " + dataId));
                }
                if (keyId.StartsWith("#") == false) {
                    this.Fail(1230, ("Invalid key reference id: " + keyId));
                }
                keyId = Pb.fE(keyId, 1);
            }
            ur key = new ur ();
            int keyIndex = -1;
            // With a key id, only the entry with the same Id is used. With none, each entry is
            // visited and unwrapped in turn, stopping at one whose Id equals the empty id.
            for (int index = 0; (index < this.encryptedKeyIds.j()); index += 1) {
                if ((Pb.Dp(keyId) || this.encryptedKeyIds.T(index).Equals(keyId))) {
                    if ((this.encryptedKeyIds.T(index).Equals(keyId))) {
                        keyIndex = index;
                    }
                    key = ((ur) (this.decryptedKeys.T(index)));
                    if ((key == null)) {
                        this.LogDebug(("Decrypting Key: " + keyId));
                        XmlElementNode encryptedKey = this.parser.QJ (this.encryptedKeyPaths.T(index).ToString());
                        XmlElementNode method = IEt.C(encryptedKey, "EncryptionMethod", "http://www.w3.org/2001/04/xmlenc#");
                        string keyAlgorithm = IEt.r(method, "Algorithm");
                        this.LogDebug(("Algorithm: " + keyAlgorithm));
                        string oaep = IEt.e(method, "OAEPparams", "http://www.w3.org/2001/04/xmlenc#");
                        TextValue oaepValue = new TextValue ();
                        if ((Pb.Dp(oaep) == false)) {
                            this.LogDebug(("OAEPparaams: " + oaep));
                            oaepValue.H(oaep);
                            oaepValue.o();
                            oaepValue.H();
                        }
                        string mgf = IEt.F(method, "MGF", "http://www.w3.org/2009/xmlenc11#", "Algorithm");
                        // For the two OAEP algorithms a missing MGF defaults to MGF1 with SHA-1.
                        if ((keyAlgorithm.Equals("http://www.w3.org/2001/04/xmlenc#rsa-oaep-mgf1p") || (keyAlgorithm.Equals("http://www.w3.org/2009/xmlenc11#rsa-oaep")))) {
                            if ((Pb.Dp(mgf) == true)) {
                                mgf = "http://www.w3.org/2009/xmlenc11#mgf1sha1";
                            }
                            this.LogDebug(("MGF:" + mgf));
                        }
                        string keyDigest = IEt.F(method, "DigestMethod", "http://www.w3.org/2000/09/xmldsig#", "Algorithm");
                        this.LogDebug(("DigestMethod: " + keyDigest));
                        XmlElementNode cipherNode = IEt.C(encryptedKey, "CipherValue", "http://www.w3.org/2001/04/xmlenc#");
                        string cipherText = IEt.e(cipherNode, "CipherValue", "http://www.w3.org/2001/04/xmlenc#");
                        this.LogDebug(("CipherValue: " + cipherText));
                        this.NotifyRecipientInfo(index, algorithm);
                        // A missing decryption certificate is tolerated only in debug mode with
                        // debug keys loaded; in every other case decryption stops here with 1238.
                        if ((this.pQ() == null)) {
                            if( ( this.logLevel >= 2 && this.debugKeys.j() > 0) ) {
                                this.LogDebug("It seems that we are debugging, Certificate is null, but we have debug symmetric key, let's continue.");
                             }
                            else {
                                this.Fail(1238, "Cannot decrypt key. No certificate is specified.");
                            }
                        }
                        key = new ur ();
                        try {
                            this.LogDebug("doDecryptKey now");
                            if( (this.pQ() == null && this.logLevel >= 2 && this.debugKeys.j() > 0 ) ) {
                                this.LogDebug("It seems that we are debugging, Certificate is null, try use debug symmetric key");
                                // With exactly one debug key it is used whatever the key id; with
                                // several, the one whose id matches keyId is taken.
                                if( (this.debugKeys.j() == 1) ) {
                                    this.LogDebug("There is only one debug symmetric key, just use it: " + this.debugKeys.q(0));
                                    if( (this.debugKeyIds.j() == 1) ) {
                                        this.LogDebug("There is only one debug symmetric key, its key id is: " + this.debugKeyIds.q(0));
                                    } 
                                    key.v(Pb.DG(this.debugKeys.q(0).ToString()));
                                } else {
                                    this.LogDebug("Try to find debug symmetric key, by key id: " + keyId);
                                    for (int debugIndex = 0; (debugIndex < this.debugKeyIds.j()); debugIndex += 1) {
                                        string debugKeyId = this.debugKeyIds.q(debugIndex).ToString();
                                        if( (Pb.fq(debugKeyId, keyId)) ) {
                                            string debugKey = this.debugKeys.q(debugIndex).ToString();
                                            this.LogDebug(("OK, found debug symmetric key: " + debugKey));
                                            key.v(Pb.DG(debugKey));
                                            break;
                                        }
                                    }
                                }
                            }
                            // If key.H() is still zero after the debug path, the wrapped key in
                            // CipherValue is unwrapped by IEt.w with the decryption certificate,
                            // OAEP digest, MGF and params.
                            if ((key.H() == 0)) {
                                IEt.w(cipherText, keyDigest, this.pQ(), mgf, oaepValue.x(), key);
                            }
                            if( (this.logLevel >= 2) ) {
                                this.LogDebug(("decrypted symmetric key:" + Pb.DB(key.m())));
                                this.LogDebug(("DebugSymmetricKey=" + keyId + "|" + Pb.DB(key.m())));
                            }
                            // Caching the key at index means later EncryptedData elements that
                            // share this EncryptedKey skip the unwrap.
                            this.decryptedKeys.x (key, index);
                        }
                        catch (EdiEngineException ex) {
                            // The failure message compares the issuer and serial named in the
                            // EncryptedKey with the configured certificate, showing its serial
                            // both through Ivb.pj and in hex.
                            string issuer = IEt.e(encryptedKey, "X509IssuerName", "http://www.w3.org/2000/09/xmldsig#");
                            string serial = IEt.e(encryptedKey, "X509SerialNumber", "http://www.w3.org/2000/09/xmldsig#");
                            string message = "Cannot decrypt key. This may indicate the incorrect certificate is specified.";
                            if( (Pb.Dp(issuer) == false) ) {
                                CertificateObject cert = this.pQ();
                                if( (issuer.Equals(cert.pI()) == false) ) {
                                    message = (message + (" The required certificate\'s issuer is: \'" + (issuer + ("\' but the specified certificate\'s issuer is \'" + (cert.pI() + "\'.")))));
                                }
                                if( (serial.Equals(cert.xa()) == false) ) {
                                    string hexSerial = cert.xa();
                                    string certSerial = Ivb.pj(hexSerial);
                                    message = (message + (" The required certificate\'s serial number is: \'" + (serial + ("\' but the specified certificate\'s serial number is \'" + (certSerial + ("\' (Hex:\'" + (hexSerial + "\').")))))));
                                }
                            }
                            message = (message + (" Inner Exception: " + ex.w()));
                            this.Fail(1238, message);
                        }
                    }
                    if ((keyIndex >= 0)) {
                        break;
                    }
                }
            }
            // When no entry matched, an empty key id falls back to the first cached key; an id
            // that was given but is unknown fails with 1230.
            if( (keyIndex < 0) ) {
                if( (Pb.Dp(keyId) && this.decryptedKeys.j() > 0) ) {
                    keyIndex = 0;
                    key = ((ur) (this.decryptedKeys.T(0)));
                }
                else {
                    this.Fail(1230, "Cannot find key for id: " + keyId);
                }
            }
            XmlElementNode cipherData = IEt.C(p, "CipherData", "http://www.w3.org/2001/04/xmlenc#"
                            );
            XmlElementNode cipherReference = IEt.C(cipherData, "CipherReference", "http://www.w3.org/2001/04/xmlenc#");
            string cipherValue = IEt.e(cipherData, "CipherValue", "http://www.w3.org/2001/04/xmlenc#");
            // One of the two forms must exist: CipherReference to an attachment, or inline
            // CipherValue; with neither, 1231 is raised.
            if( (cipherReference == null && Pb.Dp(cipherValue)) ) {
                this.Fail(1231, ("No CipherReference or CipherValue node found in: " + dataId));
            }
            if( (cipherReference != null) ) {
                string uri = IEt.r(cipherReference, "URI");
                // Only cid: URIs are accepted, and an empty content id after the prefix is
                // rejected before the part lookup.
                if( (uri.StartsWith("cid:") == false) ) {
                    this.Fail(1232, "Only cid references are supported.");
                }
                string contentId = Pb.fE(uri, 4);
                if( (Pb.Dp(contentId)) ) {
                    this.Fail(1226, "Bad format, the cid is empty.");
                }
                IEm part = this.fR(contentId);
                if( (part == null) ) {
                    this.Fail(1225, ("Cannot find part with id: " + contentId));
                }
                // The part is decrypted in place using the EncryptedData Type, the key, the
                // algorithm and the message boundary.
                try {
                    part.XL(true);
                    part.XC(dataType);
                    part.x(key, algorithm, this.boundary);
                }
                catch (IOException ex) {
                    this.Fail(1236, ex);
                }
                // A MimeType attribute on EncryptedData becomes the part's content type after
                // decryption.
                if( (Pb.Dp(mimeType) == false) ) {
                    part.r(mimeType);
                }
                return "";
            }
            // Inline data is decrypted and decoded with the message charset, and the text replaces
            // the EncryptedData element in rootSoap.
            return Pb.fR(IEt.l(cipherValue, algorithm, key), this.charset);
        }

        /// <summary>
        /// Checks the UsernameToken at usernameTokenPath; the owner decides acceptance, and for
        /// PasswordDigest the digest is recomputed here.
        /// </summary>
        private void VerifyUsernameToken() {
            bool p = (this.usernameTokenPath.w() > 0);
            if( (p == false) ) {
                return;
            }
            string ns = "http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-wssecurity-secext-1.0.xsd";
            // The token is looked up in the 1.0 WS-Security namespace first, then in 1.1;
            // whichever matches also sets ns for the child lookups.
            XmlElementNode token = IEt.C(this.parser.QJ(this.usernameTokenPath.x()), "UsernameToken", ns);
            if( (token == null) ) {
                ns = "http://docs.oasis-open.org/wss/oasis-wss-wssecurity-secext-1.1.xsd";
                token = IEt.C(this.parser.QJ(this.usernameTokenPath.x()), "UsernameToken", ns);
            }
            if( (token == null) ) {
                this.Fail(1201, "UsernameToken not found.");
            }
            string user = IEt.e(token, "Username", ns);
            XmlElementNode passwordNode = IEt.C(token, "Password", ns);
            if( (passwordNode == null) ) {
                this.Fail(1201, "Password node not found.");
            }
            XmlElementNode nonceNode = IEt.C(token, "Nonce", ns);
            byte[] nonce = um.X;
            // A Nonce is only accepted with the Base64Binary encoding type; an empty nonce leaves
            // the digest input without nonce bytes.
            if( (nonceNode != null) ) {
                string nonceText = IEt.e(token, "Nonce", ns);
                if( (Pb.Dp(nonceText) == false) ) {
                    string encodingType = IEt.r(nonceNode, "EncodingType");
                    if( (Pb.fq(encodingType, "http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-soap-message-security-1.0#Base64Binary") == true) ) {
                        nonce = Pb.j(nonceText);
                    }
                    else {
                        this.Fail(1201, ("Not supported nonce encoding type:" + encodingType));
                    }
                }
            }
            string passwordKind = IEt.r(passwordNode, "Type");
            string passwordText = IEt.e(token, "Password", ns);
            // Single-item arrays let the owner's cE change both the password and the accepted
            // flag; passwords[0] starts as the received Password text.
            string[] passwords = new string[] {
                        passwordText};
            bool[] accepted = new bool[] {
                        false};
            this.CheckUsername(user, passwords, passwordKind, accepted);
            string message = "UsernameToken not accepted.";
            // For PasswordDigest the owner's accepted flag is replaced by comparing the received
            // value with a digest computed from nonce, Created and whatever passwords[0] holds
            // after CheckUsername.
            if( (Pb.fq(passwordKind, "http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-username-token-profile-1.0#PasswordDigest") == true) ) {
                string created = IEt.e(token, "Created", "http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-wssecurity-utility-1.0.xsd");
                TextValue digest = new TextValue ();
                try {
                    ComputePasswordDigest(nonce, created, passwords [0], digest);
                }
                catch (CryptographicException ) {
                    this.Fail(1237, "Cannot calculate password digest.");
                }
                accepted[0] = digest.K(passwordText);
                message = "Password digest does not match, probably the password is incorrect.";
            }
            // For PasswordText the owner's flag stands alone; with no owner it stays false and the
            // token is rejected with 1242.
            if( (accepted[0] == false) ) {
                this.Fail(1242, message);
            }
        }

        /// <summary>
        /// Decrypts EncryptedData anywhere under path p, depth first. It returns the content of p,
        /// read back from the parser, when anything was decrypted, and an empty string when nothing
        /// was or p does not exist.
        /// </summary>
        private string DecryptChildren(string p) {
            bool again;
            if( (this.parser.QY(p) == false) ) {
                return "";
            }
            bool decryptedAny = false;
            do {
                again = false;
                this.parser.QD(p);
                int index = 0;
                while ((index < this.parser.oR())) {
                    XmlElementNode node = ((XmlElementNode) (this.parser.oo().T(index)));
                    if( (node.q("EncryptedData")) ) {
                        if( (this.logLevel >= 2) ) {
                            this.LogDebug(("Found:" + node.v()));
                        }
                        int start = node.bbv;
                        int end = node.bbw;
                        if( (this.logLevel >= 2) ) {
                            this.LogDebug(("Before decrypt:" + (node.v() + (":" + this.parser.q(start, end)))));
                        }
                        string plain = this.DecryptData(node);
                        if( (this.logLevel >= 2) ) {
                            this.LogDebug(("After decrypt:" + (node.v() + (":" + plain))));
                        }
                        string soap = this.rootSoap.K();
                        // String.Replace swaps every occurrence of the element's exact text in
                        // rootSoap, after which the whole document is reparsed.
                        soap = soap.Replace(this.parser.q(start, end), plain);
                        this.rootSoap.j(soap);
                        this.wasDecrypted = true;
                        // Reparsing makes the old child index and offsets stale, so the scan
                        // breaks and starts again from p until one full pass finds nothing.
                        this.ParseRootSoap();
                        again = true;
                        decryptedAny = true;
                        break;
                    }
                    else {
                        // Children that are not EncryptedData are searched recursively; a nonempty
                        // result means the document changed and the scan must restart.
                        string inner = this.DecryptChildren(node.v());
                        if( (Pb.Dp(inner) == false) ) {
                            this.wasDecrypted = true;
                            again = true;
                            decryptedAny = true;
                            break;
                        }
                    }
                    this.parser.QD(p);
                    index = (index + 1);
                }
            } while (again);
            if( (decryptedAny) ) {
                this.parser.QD(p);
                return ( this.parser.oL());
            }
            return "";
        }

        /// <summary>
        /// Decrypts, one at a time, the elements that path p selects. Each pass reparses, so the
        /// loop ends only when p no longer resolves; a cid: element returns empty text and is
        /// removed, which still moves the loop on.
        /// </summary>
        private void DecryptAll(string p) {
            while ((this.parser.QY(p) == true)) {
                XmlElementNode node = this.parser.QJ(p);
                this.LogDebug(("Decrypt " + node.v()));
                string plain = this.DecryptData(node);
                string soap = this.rootSoap.K().Replace(this.parser.q(node.bbv, node.bbw), plain);
                this.rootSoap.j(soap);
                this.wasDecrypted = true;
                this.ParseRootSoap();
            }
        }

        /// <summary>
        /// Checks an incoming message after pY: UsernameToken first, then with a Security header it
        /// collects tokens and keys, decrypts, and verifies every Signature in order. Output flags
        /// are VQ and Vp.
        /// </summary>
        public void pM() {
            if( (this.usernameTokenPath.w() > 0) ) {
                this.VerifyUsernameToken();
            }
            if( (this.securityPath.w() <= 0) ) {
                return;
            }
            this.tokenIds.Clear();
            this.tokenValueTypes.Clear();
            this.tokenValues.Clear();
            // Tokens are collected before any decryption so that FindReferencedCert can resolve
            // KeyInfo references during both decryption and verification.
            EngineArrayList tokens = IEt.x(this.parser.QJ(this.securityPath.x()), "BinarySecurityToken", "http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-wssecurity-secext-1.0.xsd");
            int index = 0;
            while( (index < tokens.j())) {
                XmlElementNode token = ((XmlElementNode) (tokens.T(index)));
                this.tokenIds.Add (IEt.r(token, "Id", "http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-wssecurity-utility-1.0.xsd"));
                this.tokenValueTypes.Add (IEt.r(token, "ValueType"));
                this.tokenValues.Add(token.QX());
                index = (index + 1);
            }
            this.encryptedKeyIds.Clear();
            this.decryptedKeys.Clear();
            this.encryptedKeyPaths.Clear();
            EngineArrayList keys = IEt.x(this.parser.QJ(this.securityPath.x()), "EncryptedKey", "http://www.w3.org/2001/04/xmlenc#");
            index = 0;
            while( (index < keys.j())) {
                XmlElementNode keyNode = ((XmlElementNode) (keys.T(index)));
                // XPath positions are 1-based: the third EncryptedKey gets
                // Security/EncryptedKey[3], and its decryptedKeys slot starts as null.
                string keyPath = (this.securityPath.x() + ("/EncryptedKey[" + ((index + 1) + "]")));
                this.encryptedKeyPaths.Add (keyPath);
                this.encryptedKeyIds.Add(IEt.r(keyNode, "Id"));
                this.decryptedKeys.Add(null);
                index = (index + 1);
            }
            if( (Pb.Dp(this.requiredElement) == false) ) {
                if( (this.parser.QY(this.requiredElement) == false) ) {
                    this.LogDebug(("The " + (this.requiredElement + "is not found, let\'s try decrypt it")));
                    string path = this.requiredElement;
                    // Example: /Envelope/Body/Order/ loses its trailing slash, giving parent
                    // /Envelope/Body, so /Envelope/Body/EncryptedData is decrypted before the
                    // check repeats.
                    int slash = path.LastIndexOf("/");
                    while (slash == (path.Length - 1)) {
                        path = Pb.W(path, 0, slash);
                        slash = path.LastIndexOf("/");
                    }
                    string parentPath = "";
                    if( (slash >= 0) ) {
                        parentPath = Pb.W(path, 0, slash);
                    }
                    if( (Pb.Dp(parentPath) == false) ) {
                        this.DecryptAll((parentPath + "/EncryptedData"));
                        if( (this.parser.QY(this.requiredElement) == false) ) {
                            this.LogDebug(("Can not decrypt for " + (this.requiredElement + " node")));
                            throw (new EdiEngineException (1201, ("There is no " + (this.requiredElement + " element."))));
                        }
                    }
                }
                // Runs even when the required element was present, so any EncryptedData nested
                // inside it is also decrypted.
                string decryptedHeader = this.DecryptChildren(this.requiredElement);
                if( (this.logLevel >= 2) ) {
                    this.LogDebug(("decryptedHeader:" + decryptedHeader));
                }
            }
            // Decryption covers EncryptedData directly under Envelope, Body and Security; anything
            // deeper is reached only through requiredElement.
            this.DecryptAll("/Envelope/EncryptedData");
            this.DecryptAll("/Envelope/Body/EncryptedData");
            this.DecryptAll((this.securityPath.x() + "/EncryptedData"));
            if( (this.logLevel >= 2 && this.messageLog != null) ) {
                this.messageLog.o(".decrypted", this.rootSoap.S());
            }
            // Runs after all decryption, so References are digested against plaintext; this
            // matches BuildRootSoap, which signs before it encrypts.
            this.parser.QD(this.securityPath.x());
            this.headerElements.Clear();
            int signatureCount = 0;
            for (index = 0; (index < this.parser.oR()); index += 1) {
                XmlElementNode node = ((XmlElementNode) (this.parser.oo().T(index)));
                if( (node.q("Signature")) ) {
                    signatureCount = (signatureCount + 1);
                    // Signatures are numbered in order, so the second one found is verified at
                    // Security/Signature[2].
                    string signaturePath = (this.securityPath.x() + ("/Signature[" + (signatureCount + "]")));
                    this.VerifySignature(node, signaturePath);
                    this.signatureVerified = true;
                }
                else if( (!node.q("BinarySecurityToken") && !node.q("EncryptedKey") && !node.q("EncryptedData"))) {
                    this.headerElements.Add (this.parser.q(node.bbv, node.bbw));
                }
            }
        }

        /// <summary>
        /// Finds a part by content id: the root part, then known attachments, then new parts read
        /// from the stream until a match appears or the parts run out. Returns null when none
        /// matches.
        /// </summary>
        public IEm fR(string p) {
            IEm part;

            if( (!(this.rootPart == null) && this.rootPart.v(p)) ) 
                return this.rootPart;
            
            for (int i = 0; (i < this.attachments.j()); i += 1) {
                part = ((IEm) (this.attachments.T(i)));
                if( (part.v(p)) ) {
                    return part;
                }
                // An attachment whose body was not yet read is read out now, so the shared reader
                // reaches the parts after it.
                if( (part.U() == false) ) {
                    try {
                        b(part, this.partReader, this.boundary);
                    }
                    catch (IOException ex) {
                        this.Fail(1224, ex);
                    }
                }
            }
            while (true) {
                part = null;
                try {
                    part = new IEm();
                    part.T(this.tempPath.x());
                }
                catch (IOException ex) {
                    this.Fail(1224, ex);
                }
                // A new part is created for every header block; the loop ends when
                // ReadNextPartHeaders finds no more, since A always returns true.
                if( (this.ReadNextPartHeaders() && IEK.A(part, this.headerBytes, base.U)) == false) 
                    break;
                
                try {
                    b(part, this.partReader, this.boundary);
                }
                catch (IOException ex) {
                    this.Fail(1224, ex);
                }
                // While the root is still being searched for, a part with the start id is not
                // added to attachments; pY keeps it as rootPart.
                if( !(this.rootPart == null && part.v(this.startId.x())) ) {
                    this.attachments.Add (part);
                }
                if( (part.v(p)) ) {
                    return part;
                }
            }
            return null;
        }

        public string pW() {
            return this.headerPayload.K ();
        }

        /// <summary>
        /// Stores the header payload and takes its root element's Id, falling back to ID and then
        /// id; fv records an empty result too.
        /// </summary>
        public void fN(string p) {
            this.headerPayload.K (this.charset);
            this.headerPayload.j(p);
            if( (Pb.Dp(p) == false) ) {
                XmlDocumentReader i = new XmlDocumentReader(null, new object());
                i.Qr(true);
                i.Qe(p);
                string id = IEt.r(i.QJ("/"), "Id");
                if( (Pb.Dp(id)) ) {
                    id = IEt.r(i.QJ("/"), "ID");
                }
                if( (Pb.Dp(id)) ) {
                    id = IEt.r(i.QJ("/"), "id");
                }
                this.fv(id);
            }
        }

        public byte[] pa() {
            return this.bodyPayload.S();
        }

        /// <summary>
        /// The string form stores body payload text, and fm stores raw bytes; both first set the
        /// buffer's charset.
        /// </summary>
        public void fo(string p) {
            this.bodyPayload.K (this.charset);
            this.bodyPayload.j(p);
        }

        public void fm(byte[] p) {
            this.bodyPayload.K (this.charset);
            this.bodyPayload.P(p);
        }

        public void fg(TextValue p) {
            p.qO(this.securityPath);
        }

        public void fa(string p) {
            this.tempPath.H (p);
        }

        public string pz() {
            return this.headerPayloadId.x ();
        }

        public void fv(string p) {
            this.headerPayloadId.H (p);
        }

        public string Vs() {
            return this.soapPrefix;
        }

        public void fJ(string p) {
            this.soapPrefix = p;
        }

        public int Vc() {
            return this.soapVersion;
        }

        public void fw(int p) {
            this.soapVersion = p;
        }

        public void fd(string p) {
            if( (p.StartsWith("http://")) ) {
                this.digestAlgorithm = p;
            }
            else {
                TextValue i = new TextValue ();
                IAu ie = new IAu(null, new object());
                ie.j(p, i);
                this.digestAlgorithm = i.x();
            }
        }

        /// <summary>
        /// Same rule as fd, with names turned into signature method URIs through IAu.w.
        /// </summary>
        public void fZ(string p) {
            if( (p.StartsWith("http://")) ) {
                this.signatureAlgorithm = p;
            }
            else {
                TextValue i = new TextValue ();
                IAu ie = new IAu(null,  new object());
                ie.w(p, i);
                this.signatureAlgorithm = i.x();
            }
        }

        public CertificateObject VE() {
            return this.signingCert;
        }

        public void Sx(CertificateObject p) {
            this.signingCert = p;
        }

        public bool VO() {
            return this.encryptHeaderPayload;
        }

        public bool Vg() {
            return this.encryptBodyPayload;
        }

        /// <summary>
        /// Canonicalizes the element of document p whose Id equals i, or failing that whose id
        /// equals i, using transform ie and prefix list ib. It encodes the result with charset and
        /// hashes it with the name after # in ic, so a URI ending in #sha256 hashes with sha256.
        /// </summary>
        private string DigestReference(string p,  string i,  string ie,  string ib,  string ic,  string id,  string ih) {
            this.LogDebug(("RefDigest, rid=" + i));
            this.LogDebug(("RefDigest, transform=" + ie));
            this.LogDebug(("RefDigest, pref=" + ib));
            string transformed = IEt.x(p, ("@Id=" + i), ie, ib);
            if( (Pb.Dp(transformed) == true) ) {
                transformed = IEt.x(p, ("@id=" + i), ie, ib);
            }
            this.LogDebug(("RefDigest, transformedref=" + transformed));
            string hash = null;
            try {
                hash = IEt.S(Pb.fo(transformed, this.charset), Pb.fE(ic, (ic.IndexOf('#') + 1)));
            }
            catch (CryptographicException ex) {
                this.Fail(1237, ex);
            }
            this.LogDebug(("RefDigest, hash=" + hash));
            return hash;
        }

        /// <summary>
        /// Canonicalizes the SignedInfo under signature path ie with transform p and prefixes i. An
        /// empty method ib returns that text for verification; otherwise IEt.T signs it with
        /// certificate ic and returns the signature value.
        /// </summary>
        private string TransformSignedInfo(string p,  string i,  string ie,  string ib,  CertificateObject ic) {
            this.LogDebug(("TransformSignature, transform=" + p));
            this.LogDebug(("TransformSignature, pref=" + i));
            string transformed = null;
            this.LogDebug(("TransformSignature, path2Signature=" + ie));
            this.LogDebug(("TransformSignature, signMethod=" + ib));
            transformed = IEt.x(this.rootSoap.K(), (ie + "/SignedInfo"), p, i);
            this.LogDebug(("TransformSignature, tranformedSig=" + transformed));
            if( (Pb.Dp(ib)) ) {
                return transformed;
            }
            try {
                return IEt.T(transformed, ic, ib);
            }
            catch (Exception ex) {
                this.Fail(1233, ex);
                return "";
            }
        }

        /// <summary>
        /// Hashes with SHA-1 the concatenation of nonce bytes, Created text and password, in that
        /// order; sender and receiver must use the same order for VerifyUsernameToken to match.
        /// </summary>
        private static void ComputePasswordDigest(byte[] p, string i, string ie, TextValue ib) {
            TextValue data = new TextValue ();
            data.q(p);
            data.q(Pb.Dw(i));
            data.q(Pb.Dw(ie));
            ib.H (IEt.S(data.e(), "SHA1"));
        }

        /// <summary>
        /// Writes a UsernameToken with a generated wsu:Id. For PasswordDigest it adds an optional
        /// 16-byte random Nonce and a Created time, and sends the digest of these with the password
        /// instead of the password itself.
        /// </summary>
        private void WriteUsernameToken(TextValue p) {
            p.T (IEt.y("<{0}:UsernameToken {1}:Id=\"{2}\">", this.wssePrefix, this.wsuPrefix, IEt.b()));
            if( (Pb.Dp(this.VX()) == false) ) {
                p.T (IEt.m ("<{0}:Username>{1}</{0}:Username>", this.wssePrefix, this.VX()));
            }
            string passwordValue = this.VR();
            string passwordKind = "http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-username-token-profile-1.0#PasswordText";
            if( (this.passwordType == 0) ) {
                passwordKind = "http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-username-token-profile-1.0#PasswordDigest";
                byte[] nonce = um.X;
                if( (this.useNonce) ) {
                    nonce = CryptoFactory.e(16);
                    string nonceText = Pb.m(nonce);
                    string encodingType = "http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-soap-message-security-1.0#Base64Binary";
                    p.T(IEt.y("<{0}:Nonce EncodingType=\"{1}\">{2}</{0}:Nonce>", this.wssePrefix, encodingType, nonceText));
                }
                string created = IEt.A();
                p.T(IEt.m("<{0}:Created>{1}</{0}:Created>", this.wsuPrefix, created));
                try {
                    TextValue digest = new TextValue ();
                    IEK.ComputePasswordDigest(nonce, created, passwordValue, digest);
                    passwordValue = digest.x();
                }
                catch (CryptographicException ex) {
                    this.Fail(1237, ex);
                }
            }
            p.T(IEt.y("<{0}:Password Type=\"{1}\">{2}</{0}:Password>", this.wssePrefix, passwordKind, passwordValue));
            p.T(IEt.e("</{0}:UsernameToken>", this.wssePrefix));
        }

        /// <summary>
        /// Writes the envelope and runs in two passes. A null ic marks the first pass: after the
        /// plain envelope is written, signature, encryption and username data are prepared and the
        /// method calls itself with them and the same header and body ids. The second pass writes
        /// the final envelope and fills in SignatureValue.
        /// </summary>
        private void BuildRootSoap(string p,  string i,  string ie,  string ib,  string ic) {
            IEr partWriter = new IEr(this.tempPath.x(), "");
            this.writer.m(partWriter.T());
            this.writer.D("1.0", true, false);
            if( (Pb.Dp(this.soapPrefix)) ) {
                this.fJ("soapenv");
            }
            string securityStart = ( (Pb.Dp(this.role) ) ?  IEt.Q( "<{3}:Security xmlns:{3}=\"{0}\" xmlns:{4}=\"{1}\" {2}:mustUnderstand=\"true\" >", "http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-wssecurity-secext-1.0.xsd", "http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-wssecurity-utility-1.0.xsd", this.soapPrefix, this.wssePrefix, this.wsuPrefix) : 
                IEt.Q( "<{3}:Security xmlns:{3}=\"{0}\" xmlns:{4}=\"{1}\" {2}:mustUnderstand=\"true\" {2}:role=\"" + this.role + "\"" + ">", "http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-wssecurity-secext-1.0.xsd", "http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-wssecurity-utility-1.0.xsd", this.soapPrefix, this.wssePrefix, this.wsuPrefix));
            string securityStartNoRole = IEt.Q( "<{3}:Security xmlns:{3}=\"{0}\" xmlns:{4}=\"{1}\" {2}:mustUnderstand=\"true\">", "http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-wssecurity-secext-1.0.xsd", "http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-wssecurity-utility-1.0.xsd", this.soapPrefix, this.wssePrefix, this.wsuPrefix);
            string securityEnd = "</" + (this.wssePrefix + ":Security>");
            string envelopeNs = ((this.soapVersion == 2)
                            ? "http://www.w3.org/2003/05/soap-envelope" : "http://schemas.xmlsoap.org/soap/envelope/");
            this.writer.T((this.soapPrefix + ":Envelope"), envelopeNs);
            this.writer.W("xmlns:xsd", "", "http://www.w3.org/1999/XMLSchema");
            this.writer.W("xmlns:xsi", "", "http://www.w3.org/1999/XMLSchema-instance");
            this.writer.W("xmlns:ds", "", "http://www.w3.org/2000/09/xmldsig#");
            this.writer.W("xmlns:xenc", "", "http://www.w3.org/2001/04/xmlenc#");
            this.writer.T((this.soapPrefix + ":Header"), envelopeNs);
            // A header id generated here is passed to the second pass, so the Header keeps the
            // same wsu:Id both times.
            if( (Pb.Dp(ib)) ) {
                ib = IEt.b();
            }
            this.writer.W((this.wsuPrefix + ":Id"), "http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-wssecurity-utility-1.0.xsd", ib);
            // Inside the Header, the security text p comes first, then the encrypted header if
            // any, otherwise the plain header payload.
            if( (Pb.Dp(p) == false) ) {
                this.writer.U(p);
            }
            if( (Pb.Dp(i) == false) ) {
                this.writer.U(i);
            }
            else if( (this.headerPayload.U() > 0) ) {
                this.writer.U(IEt.S(this.headerPayload.K(), "/", true));
            }
            this.writer.C();
            this.writer.T((this.soapPrefix + ":Body"), envelopeNs);
            // A generated body id marks the first pass; the body digest taken below is over this
            // plaintext body with that id, and the second pass reuses the id.
            bool firstPass = false;
            if( (Pb.Dp(ic)) ) {
                ic = IEt.b();
                firstPass = true;
            }
            this.writer.W((this.wsuPrefix + ":Id"), "http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-wssecurity-utility-1.0.xsd", ic);
            if( (Pb.Dp(ie) == false) ) {
                this.writer.U(ie);
            }
            else if( (this.bodyPayload.U() > 0) ) {
                this.writer.U(IEt.S(this.bodyPayload.K(), "/", true));
            }
            this.writer.C();
            this.writer.C();
            this.writer.H();
            this.rootSoap.x();
            this.rootSoap.K (this.charset);
            partWriter.x(this.rootSoap);
            partWriter.F();
            CertificateObject certificate = this.GetSigningCert();
            // Second pass: the finished envelope is reparsed and, if it holds a Signature, its
            // SignedInfo is canonicalized with exclusive c14n and signed.
            if( (firstPass == false) ) {
                this.parser.OQ();
                this.parser.Qr(true);
                this.parser.m(this.rootSoap.K());
                this.LogDebug("WSSE Header:");
                this.LogDebug(p);
                string signaturePath = "/Envelope/Header/Security/Signature";
                if( (this.parser.QY(signaturePath)) ) {
                    // Example: inclusivePrefixes ns1 gives the PrefixList ns1 soapenv xsd xsi; an
                    // empty setting gives soapenv xsd xsi.
                    string prefixes = ((Pb.Dp(this.inclusivePrefixes) ? "" : (this.inclusivePrefixes + " ")) + (this.soapPrefix + " xsd xsi"));
                    if( (this.useInclusivePrefixes == false) ) {
                        prefixes = "";
                    }
                    string signatureValue = this.TransformSignedInfo("http://www.w3.org/2001/10/xml-exc-c14n#", prefixes, signaturePath, this.signatureAlgorithm, certificate);
                    XmlElementNode valueNode = this.parser.QJ((signaturePath + "/SignatureValue"));
                    ByteBuffer signedSoap = new ByteBuffer ();
                    signedSoap.K(this.charset);
                    // The new text is the envelope before offset bbx of the SignatureValue node,
                    // then the computed value, then the envelope from bby onward; rootSoap and
                    // parser are both replaced with it.
                    signedSoap.j(this.parser.q(0, valueNode.bbx));
                    signedSoap.y(signatureValue);
                    signedSoap.y(this.parser.q(valueNode.bby, this.rootSoap.K().Length));
                    this.rootSoap = signedSoap;
                    this.parser.OQ();
                    this.parser.Qr(true);
                    this.parser.m(this.rootSoap.K());
                }
                this.LogInfo("Root Soap:");
                this.LogInfo(this.rootSoap.K());
                if( (this.Si("OutgoingMessage")) ) {
                    this.messageLog.o(".oeb", this.rootSoap.S());
                }
                return;
            }
            this.LogDebug("Raw soap content:");
            this.LogDebug(this.rootSoap.K());
            this.tokenIds.Clear();
            this.tokenValueTypes.Clear();
            this.tokenValues.Clear();
            string signature = null;
            EngineArrayList references = new EngineArrayList ();
            int signingTokenIndex = -1;
            // Only with a certificate are references gathered; the body reference is always added
            // then, so a certificate always leads to a Signature.
            if( (certificate != null) ) {
                string c14n = "http://www.w3.org/2001/10/xml-exc-c14n#";
                // The header payload is signed only when signHeaderPayload is set and the payload
                // is not empty, using its recorded id.
                if( (this.signHeaderPayload && (this.headerPayload.U() > 0)) ) {
                    string headerPrefixes = "xsd xsi";
                   if(!this.useInclusivePrefixes) {
                        headerPrefixes = "";
                    }
                    string payloadId = this.pz();
                    string headerDigest = this.DigestReference(this.rootSoap.K(), payloadId, c14n, headerPrefixes, this.digestAlgorithm, this.soapPrefix, envelopeNs);
                    references.Add (IEt.D(("#" + payloadId), c14n, headerPrefixes, this.digestAlgorithm, headerDigest));
                }
                string bodyPrefixes = ((Pb.Dp(this.inclusivePrefixes) ? "" : (this.inclusivePrefixes + " ")) + "xsd xsi");
                if( (this.useInclusivePrefixes == false) ) {
                    bodyPrefixes = "";
                }
                string bodyDigest = this.DigestReference(this.rootSoap.K(), ic, c14n, bodyPrefixes, this.digestAlgorithm, this.soapPrefix, envelopeNs);
                references.Add (IEt.D(("#" + ic), c14n, bodyPrefixes, this.digestAlgorithm, bodyDigest));
                int index = 0;
                while( (index < this.attachments.j())) {
                    IEm part = ((IEm) (this.attachments.T(index)));
                    // Attachments for which part.Z() holds are digested and referenced by cid:
                    // with the part's own transform; Xg(true) is then set on each of them.
                    if( (part.Z()) ) {
                        TextValue contentId = new TextValue ();
                        part.S(contentId);
                        part.XX(Pb.fE(this.digestAlgorithm, (this.digestAlgorithm.IndexOf("#") + 1)));
                        TextValue digestOut = new TextValue ();
                        try {
                            part.T(this.tempPath.x());
                            part.q(digestOut, true, null);
                        }
                        catch (IOException ex) {
                            this.Fail(1224, ex);
                        }
                        references.Add (IEt.D(("cid:" + contentId.x()), part.m(), "", this.digestAlgorithm, Pb.m(digestOut.e())));
                        part.Xg(true);
                    }
                    index = (index + 1);
                }
                index = 0;
                while( (index < this.headerElements.j())) {
                    string element = ((string) (this.headerElements.T(index)));
                    // A header element without an Id gets a generated wsu:Id, and the changed XML
                    // is stored back so that the copy written out is the one digested.
                    if( (Pb.Dp(element) == false) ) {
                        XmlDocumentReader elementParser = new XmlDocumentReader(null, adf);
                        elementParser.Qr(true);
                        elementParser.Qe(element);
                        string elementId = IEt.r(elementParser.QJ("/"), "Id");
                        if( (Pb.Dp(elementId)) ) {
                            elementId = IEt.b();
                            element = IEt.v(element, "/", "Id", "http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-wssecurity-utility-1.0.xsd", "wsu", elementId);
                            this.headerElements.x (element, index);
                        }
                        string elementPrefixes = "xsd xsi";
                        if( (this.useInclusivePrefixes == false) ) {
                            elementPrefixes = "";
                        }
                        string elementDigest = this.DigestReference(element, elementId, c14n, elementPrefixes, this.digestAlgorithm
                                , this.soapPrefix, envelopeNs);
                        references.Add (IEt.D(("#" + elementId), c14n, elementPrefixes
                                        , this.digestAlgorithm, elementDigest));
                    }
                    index = (index + 1);
                }
            }
            else {
                int index = 0;
                while( (index < this.attachments.j())) {
                    IEm part = ((IEm) (this.attachments.T(index)));
                    part.Xg(false);
                    index = (index + 1);
                }
            }
            // The signature uses exclusive c14n with the same prefix rule as the second pass, and
            // KeyInfo follows signingTokenFormat: formats 1 and 3 add a BinarySecurityToken and
            // remember its index.
            if( (references.j() > 0) ) {
                string signatureId = IEt.b();
                string strId = ("STR-" + IEt.b());
                string tokenId = "";
                if( (this.ph() == 1) ) {
                    tokenId = IEt.b();
                    this.AddBinaryToken(tokenId, "http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-x509-token-profile-1.0#X509v3", certificate);
                    signingTokenIndex = (this.tokenIds.j() - 1);
                }
                else if( (this.ph() == 3) ) {
                    tokenId = IEt.b();
                    this.AddBinaryToken(tokenId, "http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-x509-token-profile-1.0#X509PKIPathv1", certificate);
                    signingTokenIndex = (this.tokenIds.j() - 1);
                }
                string keyInfo = IEt.Q(this.ph(), signatureId, strId, this.wssePrefix, this.wsuPrefix, certificate, ("#" + tokenId), this.normalizeIssuerSubject);
                string signedInfoId = IEt.b();
                string signaturePrefixes = ((Pb.Dp(this.inclusivePrefixes) ? "" : (this.inclusivePrefixes + " ")) + (this.soapPrefix + " xsd xsi"));
                if( (this.useInclusivePrefixes == false) ) {
                    signaturePrefixes = "";
                }
                signature = IEt.v(signedInfoId, "http://www.w3.org/2001/10/xml-exc-c14n#", signaturePrefixes, this.signatureAlgorithm, references, "", keyInfo);
            }
            EngineArrayList encryptedKeys = new EngineArrayList ();
            EngineArrayList attachmentRefs = new EngineArrayList ();
            EngineArrayList encryptionTokenIndexes = new EngineArrayList ();
            string encryptedHeader = null;
            string encryptedBody = null;
            // One symmetric key is generated for the message and used for header, body and every
            // selected attachment; only recipientCerts' first certificate wraps it.
            if( (this.recipientCerts != null && this.recipientCerts.j() > 0) ) {
                bool encrypted = false;
                ur key = new ur ();
                try {
                    IEt.A(this.encryptionAlgorithm, key);
                    if( (this.logLevel >= 2) ) {
                        this.LogDebug(("Generated symmetric key:" + Pb.DB(key.m())));
                    }
                }
                catch (Exception ex) {
                    this.Fail(1235, ex);
                }
                if( (this.VO() == true && ((this.headerPayload.U() > 0))) ) {
                    encryptedHeader = IEt.U(Pb.fo(IEt.S(this.headerPayload.K(), "/", true), this.charset), this.encryptionAlgorithm, key);
                    encrypted = true;
                }
                // The body is encrypted when encryptBodyPayload is set and it is not empty; the
                // plaintext body was already digested above, so signing comes before encryption.
                if( (this.Vg() && ((this.bodyPayload.U() > 0))) ) {
                    encryptedBody = IEt.U(Pb.fo(IEt.S(this.bodyPayload.K(), "/", true), this.charset), this.encryptionAlgorithm, key);
                    encrypted = true;
                }
                int index = 0;
                while( (index < this.attachments.j())) {
                    IEm part = ((IEm) (this.attachments.T(index)));
                    // Attachments for which part.j() holds are encrypted with the same key; each
                    // one later gets an EncryptedData with a cid: CipherReference and becomes
                    // application/octet-stream.
                    if( (part.j()) ) {
                        try {
                            part.K(key, this.encryptionAlgorithm);
                        }
                        catch (IOException ex) {
                            this.Fail(1224, ex);
                        }
                        encrypted = true;
                    }
                    index = (index + 1);
                }
                // One EncryptedKey lists a DataReference for every encrypted item, so the
                // receiver's DecryptData finds a single key for all of them.
                if( (encrypted) ) {
                    string keyId = IEt.b();
                    EngineArrayList dataRefs = new EngineArrayList ();
                    if( (Pb.Dp(encryptedHeader) == false) ) {
                        string headerDataId = IEt.b();
                        encryptedHeader = IEt.l(headerDataId, this.encryptionAlgorithm, ("#" + keyId), encryptedHeader, this.wssePrefix);
                        dataRefs.Add (("#" + headerDataId));
                    }
                    if( (Pb.Dp(encryptedBody) == false) ) {
                        string bodyDataId = IEt.b();
                        encryptedBody = IEt.l(bodyDataId, this.encryptionAlgorithm, ("#" + keyId), encryptedBody, this.wssePrefix);
                        dataRefs.Add (("#" + bodyDataId));
                    }
                    index = 0;
                    while( (index < this.attachments.j())) {
                        IEm part = ((IEm) (this.attachments.T(index)));
                        if( (part.j()) ) {
                            TextValue contentId = new TextValue ();
                            part.S(contentId);
                            string attachmentDataId = IEt.b();
                            TextValue cipherValue = new TextValue ();
                            part.H(cipherValue);
                            string encryptedData = IEt.D(attachmentDataId, this.encryptionAlgorithm, ("#" + keyId), cipherValue.x(), ("cid:" + contentId.x()), "http://docs.oasis-open.org/wss/oasis-wss-SwAProfile-1.1#Attachment-Ciphertext-Transform", this.wssePrefix);
                            part.r("application/octet-stream");
                            attachmentRefs.Add (encryptedData);
                            dataRefs.Add (("#" + attachmentDataId));
                        }
                        index = (index + 1);
                    }
                    CertificateObject recipientCert = ((CertificateObject)(this.recipientCerts.T(0)));
                    TextValue digestUri = new TextValue ();
                    new XmlSecurityAlgorithms().j(this.keyEncryptionDigest, digestUri);
                    // digestUri comes from keyEncryptionDigest through XmlSecurityAlgorithms and
                    // goes into both the wrapped key and the EncryptedKey element.
                    if( (digestUri.w() == 0) ) {
                        digestUri.H ("");
                    }
                    string encryptedKey = IEt.j(key, this.keyEncryptionAlgorithm, digestUri.x(), this.keyEncryptionMgf, recipientCert, this.oaepParams);
                    string keyStrId = "STR-" + IEt.b();
                    string keyTokenId = "";
                    if( (this.pk() == 1) ) {
                        keyTokenId = IEt.b();
                        this.AddBinaryToken(keyTokenId, "http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-x509-token-profile-1.0#X509v3", recipientCert);
                        encryptionTokenIndexes.Add (this.tokenIds.j() - 1);
                    }
                    else if( (this.pk() == 3) ) {
                        keyTokenId = IEt.b();
                        this.AddBinaryToken(keyTokenId, "http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-x509-token-profile-1.0#X509PKIPathv1", recipientCert);
                        encryptionTokenIndexes.Add (this.tokenIds.j() - 1);
                    }
                    string keyInfoId = IEt.b();
                    string keyInfoText = IEt.Q(this.pk(), keyInfoId, keyStrId, this.wssePrefix, this.wsuPrefix, recipientCert, ("#" + keyTokenId), this.normalizeIssuerSubject);
                    encryptedKeys.Add (IEt.H(keyId, this.keyEncryptionAlgorithm, digestUri.x(), this.keyEncryptionMgf, encryptedKey, dataRefs, this.oaepParams, keyInfoText));
                }
            }
            // The UsernameToken goes into a separate Security element that carries the role
            // attribute, and an empty password fails with 1241 before it is written.
            TextValue usernameSection = new TextValue ();
            if( (this.Vt()) ) {
                if( (Pb.Dp(this.VR())) ) {
                    this.Fail(1241, "Password is empty.");
                }
                TextValue usernameToken = new TextValue ();
                this.WriteUsernameToken(usernameToken);
                if( (usernameToken.w() > 0) ) {
                    usernameSection.T(securityStart);
                    usernameSection.T(usernameToken.x());
                    usernameSection.T(securityEnd);
                }
            }
            // Security header order: Timestamp, header elements, each BinarySecurityToken followed
            // by its EncryptedKey, attachment EncryptedData, signing token, Signature.
            TextValue security = new TextValue ();
            bool hasContent = false;
            security.T(securityStartNoRole);
            if( (this.timestampExpiry > 0) ) {
                string timestampId = IEt.b();
                string timestamp = IEt.K(this.timestampExpiry, this.wsuPrefix, timestampId);
                security.T(timestamp);
            }
            for (int index = 0; (index < this.headerElements.j()); index += 1) {
                string element = ((string) (this.headerElements.T(index)));
                if( (Pb.Dp(element) == false) ) {
                    security.T(element);
                }
            }
            for (int index = 0; (index < encryptedKeys.j()); index += 1) {
                // encryptionTokenIndexes has an entry only when the encryption token format added
                // a token; the EncryptedKey is then preceded by that token.
                if( (encryptionTokenIndexes.j() > 0) ) {
                    int tokenIndex = 0;
                    if( (index < encryptionTokenIndexes.j()) ) {
                        tokenIndex = ((int) (encryptionTokenIndexes.T(index)));
                    }
                    if( (((tokenIndex >= 0) && (tokenIndex < this.tokenIds.j())))) {
                        security.T(IEt.f(((string) (this.tokenIds.T(tokenIndex))), this.wssePrefix, this.wsuPrefix, "http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-soap-message-security-1.0#Base64Binary", ((string) (this.tokenValueTypes.T(tokenIndex))), ((string) (this.tokenValues.T(tokenIndex)))));
                    }
                }
                security.T(encryptedKeys.T(index).ToString());
                hasContent = true;
            }
            for (int index = 0; (index < attachmentRefs.j()); index += 1) {
                security.T(attachmentRefs.T(index).ToString());
                hasContent = true;
            }
            if( (Pb.Dp(signature) == false) ) {
                if( (((signingTokenIndex >= 0) && (signingTokenIndex < this.tokenIds.j()))) ) {
                    security.T(IEt.f(((string) (this.tokenIds.T(signingTokenIndex))), this.wssePrefix, this.wsuPrefix, "http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-soap-message-security-1.0#Base64Binary", ((string) (this.tokenValueTypes.T(signingTokenIndex))), ((string) (this.tokenValues.T(signingTokenIndex)))));
                }
                security.T(signature);
                hasContent = true;
            }
            security.T(securityEnd);
            // hasContent is set only by keys, attachment references and the signature; a Timestamp
            // or header elements alone do not set it.
            if( (hasContent == false) ) {
                security.C();
            }
            security.T(usernameSection.x());
            // The recursive call is the second pass; ib and ic carry the header and body ids
            // chosen in this first pass.
            this.BuildRootSoap(security.ToString(), encryptedHeader, encryptedBody, ib, ic);
        }

        /// <summary>
        /// Appends the three parallel token lists together, so the new token's index is tokenIds'
        /// count minus one; a PKIPath token uses CJ.bJ's encoding of the certificate instead of
        /// pm().
        /// </summary>
        private void AddBinaryToken(string p,  string i,  CertificateObject ie) {
            this.tokenIds.Add (p);
            this.tokenValueTypes.Add (i);
            byte[] encoded = ie.pm();
            if( (i.Equals("http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-x509-token-profile-1.0#X509PKIPathv1")) ) {
                encoded = CJ.bJ(ie);
            }
            this.tokenValues.Add (Pb.Dx(Pb.S(encoded, false)));
        }

        /// <summary>
        /// Must run before Vh or Vk, which use startId and boundary. Each call makes a new start
        /// id; an existing boundary, such as one from fq, is kept, otherwise it becomes
        /// NSMIMEBoundary_ followed by a generated id.
        /// </summary>
        public void SS(TextValue p) {
            this.startId.H (IEt.b());
            if( (this.boundary.w() == 0) ) {
                this.boundary.H ("NSMIMEBoundary_" + IEt.b());
            }
            p.T("Content-Type: multipart/related; boundary=\"");
            p.T(this.boundary.x());
            p.T("\"; type=\"application/soap+xml\"; start=\"<");
            p.T(this.startId.x());
            p.T(">\"");
            this.headers.qO(p);
        }

        /// <summary>
        /// Builds the root part from a finished envelope and writes the whole multipart body to
        /// outputStream: each part after --boundary and um.acy, followed by um.acy, then the
        /// closing --boundary-- marker.
        /// </summary>
        public void Vh() {
            this.rootPart = new IEm();
            this.rootPart.T(this.tempPath.x());
            this.rootPart.F("<" + (this.startId.x() + ">"));
            this.rootPart.r("application/soap+xml; charset=UTF-8");
            this.rootPart.XQ(this.pE());
            this.BuildRootSoap(null, null, null, null, null);
            this.rootPart.XY(this.rootSoap.S());
            string p = ("--" + this.boundary.x());
            EngineStream i = this.outputStream;
            if( (this.Si("Outgoing")) ) {
                i = new LoggingWriteStream(i, this.messageLog, ".out", this.headers.x());
            }
            i.cz(Pb.Dy(p));
            i.cz(um.acy);
            this.rootPart.T(this.tempPath.x());
            this.rootPart.XS(i);
            i.cz(um.acy);
            int index = 0;
            while( (index < this.attachments.j())) {
                IEm part = ((IEm) (this.attachments.T(index)));
                i.cz(Pb.Dy(p));
                i.cz(um.acy);
                part.T(this.tempPath.x());
                part.XS(i);
                i.cz(um.acy);
                index = (index + 1);
            }
            i.cz(Pb.Dy(p));
            i.cz(Pb.Dy("--"));
            i.cz(um.acy);
        }

        /// <summary>
        /// Prepares the root part exactly as Vh does but returns a stream that produces the
        /// multipart body from this object, wrapped for logging when Outgoing is enabled.
        /// </summary>
        public EngineStream Vk() {
            this.rootPart = new IEm();
            this.rootPart.T(this.tempPath.x());
            this.rootPart.F("<" + (this.startId.x() + ">"));
            this.rootPart.r("application/soap+xml; charset=UTF-8");
            this.rootPart.XQ(this.pE());
            this.BuildRootSoap(null, null, null, null, null);
            this.rootPart.XY(this.rootSoap.S());
            if( (this.Si("Outgoing")) ) {
                return new tu(new MultipartBodyStream(this), this.messageLog, ".out", this.headers.x());
            }
            return new MultipartBodyStream(this);
        }

        /// <summary>
        /// False without a message log; otherwise true when the filter contains all or the
        /// category, case-insensitively. Example: a filter of IncomingMessage turns on both
        /// IncomingMessage and Incoming.
        /// </summary>
        public bool Si(string p) {
            if( (this.messageLog == null) ) {
                return false;
            }
            return ((this.logFilter.ToLower().IndexOf("all".ToLower()) != -1 || (this.logFilter.ToLower().IndexOf(p.ToLower()) != -1)));
        }

        public void SK(string p) {
            this.inclusivePrefixes = p;
        }

        public void Sl(int p) {
            this.logLevel = p;
        }

        public bool VQ() {
            return this.signatureVerified;
        }

        public bool Vp() {
            return this.wasDecrypted;
        }

        public IEm VV() {
            return this.rootPart;
        }

        public string VX() {
            return this.userName;
        }

        public void Sp(string p) {
            this.userName = p;
        }

        public string VR() {
            return this.password;
        }

        public void SB(string p) {
            this.password = p;
        }

        public void Sc(string p) {
            this.role = p;
        }

        public bool Vt() {
            return this.useUsernameToken;
        }

        public void SY(bool p) {
            this.useUsernameToken = p;
        }

        public void SE(int p) {
            this.passwordType = p;
        }

        public void Sq(bool p) {
            this.useNonce = p;
        }

        /// <summary>
        /// Each log level writes to the .log file when Si("log") holds and always forwards to
        /// FireLog, whatever the filter.
        /// </summary>
        private void LogDebug(string p) {
            if( (this.logLevel < 2) ) {
                return;
            }
            if( (this.Si("log")) ) {
                this.messageLog.e(".log", ("[DEBUG]" + (p + "\r\n")));
            }
            this.FireLog("DEBUG", p);
        }

        private void LogInfo(string p) {
            if( (this.logLevel < 1) ) {
                return;
            }
            if( (this.Si("log")) ) {
                this.messageLog.e(".log", ("[INFO]" + (p + "\r\n")));
            }
            this.FireLog("INFO", p);
        }

        private void LogError(string p) {
            if( (this.logLevel < 0) ) {
                return;
            }
            if( (this.Si("log")) ) {
                this.messageLog.e(".log", ("[ERROR]" + (p + "\r\n")));
            }
            this.FireLog("ERROR", p);
        }

        /// <summary>
        /// Reads p in 3072-byte chunks while p.EQ() stays positive and logs the collected text as
        /// one error entry.
        /// </summary>
        private void LogErrorStream(EngineStream p) {
            if( (this.logLevel < 0) ) {
                return;
            }
            string text = "";
            if( (p != null) ) {
                byte[] buffer = new byte[3072];
                do {
                    int read = p.ca(buffer);
                    if( (read <= 0) ) {
                        break;
                    }
                    text = (text + Pb.m(buffer));
                }
                while ((p.EQ() > 0));
            }
            if( (this.Si("log")) ) {
                this.messageLog.e(".log", ("[ERROR]\r\n" + (text + "\r\n")));
            }
            this.FireLog("ERROR", text);
        }

        /// <summary>
        /// Logs the message and then throws, so code after a Fail call runs only when its condition
        /// did not hold; the Exception form keeps only the message text.
        /// </summary>
        private void Fail(int p,  string i) {
            this.LogError(i);
            throw (new EdiEngineException (p, i));
        }

        private void Fail(int p,  Exception i) {
            this.Fail(p, i.Message);
        }

        /// <summary>
        /// Logs Error[code]: text at info level and raises FireError; unlike Fail, it does not
        /// throw.
        /// </summary>
        public void C(int p,  string i) {
            TextValue message = new TextValue ();
            message.H("Error[");
            message.x(p);
            message.T("]: ");
            message.T(i);
            this.LogInfo(message.x());
            FireError(p, i);
        }

        /// <summary>
        /// Reads a KeyIdentifier in the 1.1 or 1.0 WS-Security namespace; with none, or a null
        /// node, it returns an empty string. Only Base64Binary encoding is accepted, and the
        /// decoded bytes are passed to CryptoUtil.d for the returned text.
        /// </summary>
        private string GetKeyIdentifier(XmlElementNode p) {
            string i = "";
            if( (p == null) ) {
                return i;
            }
            XmlElementNode identifier = IEt.C(p, "KeyIdentifier", "http://docs.oasis-open.org/wss/oasis-wss-wssecurity-secext-1.1.xsd");
            if( (identifier == null) ) {
                identifier = IEt.C(p, "KeyIdentifier", "http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-wssecurity-secext-1.0.xsd");
            }
            if( (identifier == null) )
                return i;
            
            string value = identifier.QX();
            string encodingType = IEt.r(identifier, "EncodingType");
            if( (encodingType.Equals("http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-soap-message-security-1.0#Base64Binary") == false) ) {
                this.Fail(1244, ("KeyIdentifier encoding type not supported:" + encodingType));
            }
            TextValue result = new TextValue ();
            byte[] data = Pb.j(value);
            CryptoUtil.d(data, data.Length, result);
            return result.x();
        }

        /// <summary>
        /// Resolves a SecurityTokenReference Reference URI #id against the tokens pM collected. The
        /// URI must start with #, and each type present must be X509v3 or PKIPath. When both types
        /// are present they must agree, and at least one must be present. Returns null when there
        /// is no Reference in the 1.0 namespace.
        /// </summary>
        private CertificateObject FindReferencedCert(XmlElementNode p) {
            XmlElementNode reference = IEt.C(p, "Reference", "http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-wssecurity-secext-1.0.xsd");
            if( (reference == null) ) {
                return null;
            }
            string uri = IEt.r(reference, "URI");
            string valueType = IEt.r(reference, "ValueType");
            if( (uri.StartsWith("#") == false) ) {
                this.Fail(1238, ("The key reference URI is not supported: " + uri));
            }
            if( ((((Pb.Dp(valueType) == false ) && ("http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-x509-token-profile-1.0#X509v3".Equals(valueType) == false)) && ("http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-x509-token-profile-1.0#X509PKIPathv1".Equals(valueType) == false)))) {
                this.Fail(1238, ("The key reference type is not supported: " + valueType));
            }
            string tokenValue = null;
            string tokenType = "";
            string tokenId = Pb.fE(uri, 1);
            int index = 0;
            while( (index < this.tokenIds.j())) {
                if( (this.tokenIds.T(index).Equals(tokenId)) ) {
                    tokenValue = ((string) (this.tokenValues.T(index)));
                    tokenType = ((string) (this.tokenValueTypes.T(index)));
                    break;
                }
                index = (index + 1);
            }
            if( (Pb.Dp(tokenValue)) ) {
                this.Fail(1238, ("Cannot find the binary token for id: " + tokenId));
            }
            if( ((((Pb.Dp(tokenType) == false) && ("http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-x509-token-profile-1.0#X509v3".Equals(tokenType) == false)) && ("http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-x509-token-profile-1.0#X509PKIPathv1".Equals(tokenType) == false)))) {
                this.Fail(1238, ("The key reference type is not supported: " + tokenType));
            }
            if( ((Pb.Dp(valueType) == false) && (valueType.Equals(tokenType) == false)) )
           {
                this.Fail(1238, (((("The binary token value type is not correct, expected:" + valueType) + ", but was: ") + tokenType)));
            }
            if( (Pb.Dp(valueType) && Pb.Dp(tokenType)) ) {
                this.Fail(1238, "The key reference type is not specified.");
            }
            byte[] data = Pb.j(tokenValue);
            // A PKIPath value type is decoded through CJ.bg into a certificate; any other accepted
            // case builds the certificate straight from the token bytes.
            if( ("http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-x509-token-profile-1.0#X509PKIPathv1".Equals(valueType) == true) ) {
                CertificateObject pathCert = new CertificateObject(7, CJ.bg(data), "", "*");
                return pathCert;
            }
            CertificateObject cert = new CertificateObject(data);
            return cert;
        }

        /// <summary>
        /// Reports the recipient's issuer, serial, data algorithm and key identifier to the owner.
        /// Values from a referenced token override the X509 data, and FindReferencedCert runs even
        /// with no owner, so a bad reference still fails.
        /// </summary>
        private void NotifyRecipientInfo(int p,  string i) {
            XmlElementNode encryptedKey = this.parser.QJ(this.encryptedKeyPaths.T(p).ToString());
            XmlElementNode keyInfo = IEt.C(encryptedKey, "KeyInfo", "http://www.w3.org/2000/09/xmldsig#");
            this.LogDebug("Recipient Key info:");
            this.LogDebug(this.parser.q(keyInfo.bbv, keyInfo.bbw));
            CertificateObject cert = this.FindReferencedCert(keyInfo);
            if( (this.owner != null) ) {
                string issuer = IEt.e(keyInfo, "X509IssuerName", "http://www.w3.org/2000/09/xmldsig#");
                string serial = IEt.e(keyInfo, "X509SerialNumber", "http://www.w3.org/2000/09/xmldsig#");
                if( (cert != null) ) {
                    issuer = cert.pI();
                    serial = cert.xa();
                }
                this.owner.cc(issuer, serial, i, this.GetKeyIdentifier(keyInfo));
            }
        }

        /// <summary>
        /// Like NotifyRecipientInfo, but for the signer; only when an owner exists and no signer
        /// certificate is set does the referenced token become signerCert.
        /// </summary>
        private void NotifySignerInfo(XmlElementNode p) {
            this.LogDebug("Signer Key info:");
            this.LogDebug(this.parser.q(p.bbv, p.bbw));
            CertificateObject cert = this.FindReferencedCert(p);
            if( (this.owner != null) ) {
                string issuer = IEt.e(p, "X509IssuerName", "http://www.w3.org/2000/09/xmldsig#");
                string serial = IEt.e(p, "X509SerialNumber", "http://www.w3.org/2000/09/xmldsig#");
                if( (cert != null) ) {
                    issuer = cert.pI();
                    serial = cert.xa();
                }
                this.owner.cN(issuer, serial, this.GetKeyIdentifier(p));
                if( (this.pp() == null) ) {
                    this.Z(cert);
                }
            }
        }

        /// <summary>
        /// Hands the username, password array, password type and acceptance array to the owner;
        /// with no owner nothing changes and the token stays unaccepted.
        /// </summary>
        private void CheckUsername(string p,  string[] i,  string ie,  bool[] ib) {
            if( (this.owner != null) ) {
                this.owner.cE(p, i, ie, ib);
            }
        }

        private void FireLog(string p,  string i) {
            if( (this.owner != null) ) {
                this.owner.Eh(p, i);
            }
        }
    }
}
