/*
 * Reads and writes SOAP envelopes carried in MIME multipart/related messages and applies
 * WS-Security to them in both directions. On input, bb takes the start id and boundary from the
 * outer Content-Type. EG reads the root part, or a plain XML body, into inputMessageBody and picks
 * the Security header to use. Ec then checks a UsernameToken, decrypts EncryptedData using the
 * EncryptedKey entries and verifies each Signature against element and attachment digests. On
 * output, bP writes the multipart Content-Type, and DD or DG run BuildMessage, which writes the
 * envelope once to compute references and keys and then writes it again with the finished Security
 * header. Per-message state lives in fields that x resets, and certificate details, credentials
 * and log lines are passed to the owner when it is an XXR.
 */
#region

using System;
using System.IO;
using System.Security.Cryptography;

#endregion

namespace calvoTro
{
    // WS-Security processor for SOAP messages with MIME attachments
    sealed class XHY : fm
    {
        /// <summary>
        /// Namespace and type URIs matched when reading security elements and written into outgoing
        /// ones; several lookups try WsseNs and Wsse11Ns in turn, and X509v3Type is the only token
        /// type GetReferencedCert accepts by name.
        /// </summary>
        private const string DsigNs = "http://www.w3.org/2000/09/xmldsig#";
        private const string XmlEncNs = "http://www.w3.org/2001/04/xmlenc#";
        private const string XmlEnc11Ns = "http://www.w3.org/2009/xmlenc11#";
        private const string ExcC14nNs = "http://www.w3.org/2001/10/xml-exc-c14n#";
        private const string WsseNs = "http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-wssecurity-secext-1.0.xsd";
        private const string Wsse11Ns = "http://docs.oasis-open.org/wss/oasis-wss-wssecurity-secext-1.1.xsd";
        private const string WsuNs = "http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-wssecurity-utility-1.0.xsd";
        private const string Base64BinaryType = "http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-soap-message-security-1.0#Base64Binary";
        private const string X509v3Type = "http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-x509-token-profile-1.0#X509v3";
        private const string PasswordTextType = "http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-username-token-profile-1.0#PasswordText";
        private const string PasswordDigestType = "http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-username-token-profile-1.0#PasswordDigest";
        private const string Soap11Ns = "http://schemas.xmlsoap.org/soap/envelope/";
        private const string Soap12Ns = "http://www.w3.org/2003/05/soap-envelope";

        /// <summary>
        /// Certificate that VerifySignature checks SignedInfo against; RequestSignerCert fills it
        /// from a referenced BinarySecurityToken only when an owner exists and this is still null.
        /// </summary>
        private Nu signerCert;

        /// <summary>
        /// Certificate that DecryptData uses to unwrap session keys, throwing 1238 when it is null;
        /// GetSigningCert also falls back to it for signing unless noDefaultSigningCert is set.
        /// </summary>
        private Nu certificate;

        /// <summary>
        /// First choice of certificate for signing outgoing messages; when it is null,
        /// GetSigningCert tries certificate instead.
        /// </summary>
        private Nu signingCert;

        private int partCount;
        /// <summary>
        /// Logging threshold: LogDebug needs 2 or more, LogInfo 1 or more, and LogError and
        /// LogStream any value from 0 up; at 2, Ec also sends the decrypted envelope to the
        /// listener under ".decrypted".
        /// </summary>
        private int logLevel = 1;

        /// <summary>
        /// Header bytes of the MIME part being read: bb sets them from the outer headers, EG reads
        /// them from the stream when they are still of length 0, and ReadNextPartHeaders replaces
        /// them for each later part.
        /// </summary>
        private byte[] rawRequestHeaders = fm.n;

        /// <summary>
        /// Text of the root envelope: EG fills it when reading, Ec rewrites it as Body
        /// EncryptedData is decrypted, and BuildMessage replaces it with each envelope it writes;
        /// all digests and canonicalization read from this text.
        /// </summary>
        private fg inputMessageBody = new fg();

        /// <summary>
        /// Root part that holds the envelope; bY tests it before the attachments, and DD and DG
        /// create it when it is null.
        /// </summary>
        private XHS bodyPart = null;

        /// <summary>
        /// Attachment parts in the order they were read; bY appends parts as it reads them, and DD
        /// writes them after the root part.
        /// </summary>
        private aB bodyParts = new aB();

        /// <summary>
        /// Source that EG reads the incoming message from; x sets it back to null, so it must be
        /// set again through u before each message.
        /// </summary>
        private pX inputStream = null;

        /// <summary>
        /// Reader created by EG over the incoming stream; bY, k and ReadNextPartHeaders continue
        /// from its position, so EG must run before any part lookup.
        /// </summary>
        private id mimeReader = null;

        private pX outputStream = null;

        private fg messageHeaders = new fg();

        /// <summary>
        /// Content id of the root part: on input it comes from the start parameter of the outer
        /// Content-Type, and on output bP sets it from XHm.w().
        /// </summary>
        private fg bodyPartID = new fg();

        /// <summary>
        /// MIME boundary without the leading dashes; when soapBoundary.a() is 0, EG treats the
        /// whole stream as a single body.
        /// </summary>
        private fg soapBoundary = new fg();

        /// <summary>
        /// Markup of one header element other than Security, captured by EG; BuildMessage writes it
        /// into the Header, signs it when a signing certificate exists and encrypts it when
        /// encryptHeaders is set.
        /// </summary>
        private fg headerContent = new fg();

        private fg headerId = new fg();

        /// <summary>
        /// Read through Da; BuildMessage encrypts headerContent only when this is true and
        /// recipients are set.
        /// </summary>
        private bool encryptHeaders = false;

        private fg bodyContent = new fg();

        /// <summary>
        /// Read through DE; when true and recipients are set, BuildMessage encrypts bodyContent. It
        /// starts true, but x sets it to false.
        /// </summary>
        private bool encryptBody = true;

        /// <summary>
        /// Path of the Security header that Ec works on; when EG leaves it unset, Ec returns right
        /// after the UsernameToken check.
        /// </summary>
        private fg securityPath = new fg();

        /// <summary>
        /// Path of the Security header whose UsernameToken is checked; Ec calls VerifyUsernameToken
        /// only when usernameTokenPath.a() is positive.
        /// </summary>
        private fg usernameTokenPath = new fg();

        /// <summary>
        /// encryptedKeyIds, encryptedKeyPaths and decryptedKeys are parallel lists built in Ec, one
        /// entry per EncryptedKey in document order, so one index selects a key's Id, its document
        /// path and its session key once decrypted.
        /// </summary>
        private aB encryptedKeyIds = new aB();

        private aB encryptedKeyPaths = new aB();

        private aB decryptedKeys = new aB();

        /// <summary>
        /// tokenIds, tokenValueTypes and tokenValues are parallel lists of BinarySecurityToken Id,
        /// ValueType and value; Ec fills them from incoming tokens and AddToken from outgoing
        /// certificates, and lookups by id depend on all three sharing one index.
        /// </summary>
        private aB tokenIds = new aB();

        private aB tokenValueTypes = new aB();

        private aB tokenValues = new aB();

        /// <summary>
        /// Document loaded from inputMessageBody; it is reset with UB and loaded again each time
        /// that text changes, so the paths and element positions read from it refer to the current
        /// text.
        /// </summary>
        private VH soapDoc = null;

        /// <summary>
        /// BuildMessage points this writer at a new XHk output before each envelope it writes.
        /// </summary>
        private VV soapWriter = null;

        /// <summary>
        /// When decryptActor.a() is positive, EG uses the Security header whose actor or role
        /// attribute equals this value instead of scanning the headers.
        /// </summary>
        private fg decryptActor = new fg();

        /// <summary>
        /// EG sets this from the namespace bound to the Envelope prefix; BuildMessage writes
        /// Soap12Ns only for 2 and Soap11Ns for any other value.
        /// </summary>
        private int soapVersion = 2; // 1: SOAP 1.1, 2: SOAP 1.2

        /// <summary>
        /// Prefixes used in outgoing markup; soapEnvPrefix is also put into the inclusive prefix
        /// list that SignedInfo is canonicalized with.
        /// </summary>
        private string soapEnvPrefix = "soapenv";

        private string wssePrefix = "wsse";

        private string wsuPrefix = "wsu";

        /// <summary>
        /// Algorithm URIs for outgoing messages; H, bE and bq map short names onto these, while S
        /// stores its value unchanged.
        /// </summary>
        private string encryptionAlgorithm = "http://www.w3.org/2001/04/xmlenc#tripledes-cbc";

        private string keyEncryptionAlgorithm = "http://www.w3.org/2001/04/xmlenc#rsa-oaep-mgf1p";

        /// <summary>
        /// Passed through XQk.d before use in key wrapping; mgfAlgorithm and oaepParams are passed
        /// to XHm as they are.
        /// </summary>
        private string oaepDigestAlgorithm = "SHA256";

        private string mgfAlgorithm = "SHA1";

        private string oaepParams = "";

        private string digestAlgorithm = "http://www.w3.org/2001/04/xmlenc#sha256";

        private string signatureAlgorithm = "http://www.w3.org/2001/04/xmldsig-more#rsa-sha256";

        /// <summary>
        /// Charset given to the XHS parts created or written here and to the XHk output of
        /// BuildMessage.
        /// </summary>
        private fg charset = new fg();

        /// <summary>
        /// wasDecrypted and wasVerified are set by Ec once any EncryptedData has been decrypted or
        /// any Signature verified; read them through Du and DK after Ec returns.
        /// </summary>
        private bool wasDecrypted = false;

        private bool wasVerified = false;

        /// <summary>
        /// Credentials used only when writing a UsernameToken; incoming tokens are judged through
        /// the owner callback instead.
        /// </summary>
        private string wssUserName = "";

        private string wssPassword = "";

        /// <summary>
        /// Actor or role value: on input it selects the Security header searched for the
        /// UsernameToken, and on output it adds a role attribute to the Security element that wraps
        /// the UsernameToken.
        /// </summary>
        private string actor = "";

        private bool useUsernameToken = false;

        /// <summary>
        /// 0 writes a PasswordDigest and any other value writes the password as PasswordText.
        /// </summary>
        private int passwordType = 0;

        /// <summary>
        /// When true, a digest password also writes a Nonce element with Base64Binary encoding, and
        /// that nonce enters the digest.
        /// </summary>
        private bool useNonce = true;

        private fg scratch = new fg();

        /// <summary>
        /// Extra prefixes placed in front of the default inclusive prefix lists; with "ns1" and
        /// soapEnvPrefix "soapenv", SignedInfo gets "ns1 soapenv xsd xsi" and the Body reference
        /// gets "ns1 xsd xsi".
        /// </summary>
        private string inclusivePrefixes = "";

        /// <summary>
        /// Value 1 makes BuildMessage add the signing certificate as a BinarySecurityToken with its
        /// own id; the value is also passed to XHm.U when KeyInfo is built. encryptionKeyInfo works
        /// the same way for the recipient certificate.
        /// </summary>
        private int signingKeyInfo = 0;

        private int encryptionKeyInfo = 0;

        /// <summary>
        /// When false, every InclusiveNamespaces prefix list written for outgoing signatures is
        /// replaced by "".
        /// </summary>
        private bool useInclusivePrefixes = true;

        /// <summary>
        /// Passed unchanged to XHm.U whenever KeyInfo is built for signing or encryption.
        /// </summary>
        private bool keyInfoOption = false;

        /// <summary>
        /// When true, GetSigningCert does not fall back to certificate, so a message is signed only
        /// when signingCert is set.
        /// </summary>
        private bool noDefaultSigningCert = false;

        /// <summary>
        /// BuildMessage encrypts only when this list is non-null and recipientCerts.Q() is
        /// positive, and only the first entry is used to wrap the session key.
        /// </summary>
        private aB recipientCerts = new aB();

        /// <summary>
        /// Receives copies of raw and processed messages and log lines; bO returns false while this
        /// is null, and Ec tests it directly before sending ".decrypted".
        /// </summary>
        private XuB eventListener = null;

        /// <summary>
        /// Types enabled for the listener, matched in bO without regard to case.
        /// </summary>
        private string logTypes = "all";

        /// <summary>
        /// Set only when the constructor's owner argument is an XXR; while it is null, certificate
        /// requests, user authentication and logging to the owner are skipped.
        /// </summary>
        private XXR owner = null;

        /// <summary>
        /// Keeps the owner for callbacks only when it is an XXR, but hands the raw owner and
        /// settings to the VH and VV it creates; soapWriter then gets "" through both c and Y.
        /// </summary>
        public XHY(object owner, object settings) : base(settings)
        {
            if (owner is XXR)
            {
                this.owner = (XXR) owner;
            }

            soapDoc = new VH(owner, settings);
            soapWriter = new VV(owner, settings);
            soapWriter.c("");
            soapWriter.Y("");
        }

        public void b(bool value)
        {
            keyInfoOption = value;
        }

        public void Y(bool value)
        {
            useInclusivePrefixes = value;
        }

        public int a()
        {
            return signingKeyInfo;
        }

        public void M(int value)
        {
            signingKeyInfo = value;
        }

        public int G()
        {
            return encryptionKeyInfo;
        }

        public void N(int value)
        {
            encryptionKeyInfo = value;
        }

        public Nu u()
        {
            return certificate;
        }

        public void j(Nu cert)
        {
            certificate = cert;
        }

        public Nu H()
        {
            return signerCert;
        }

        public void T(Nu cert)
        {
            signerCert = cert;
        }

        public void k(aB certs)
        {
            recipientCerts = certs;
        }

        public void H(string algorithm)
        {
            if (algorithm.StartsWith("http://"))
            {
                encryptionAlgorithm = algorithm;
            }
            else
            {
                string name = algorithm.ToUpper();
                name = Vm.c(name);
                if (name.Equals("AESCBC128") || name.Equals("AES") || name.Equals("2.16.840.1.101.3.4.1.2"))
                {
                    name = "http://www.w3.org/2001/04/xmlenc#aes128-cbc";
                }
                else if (name.Equals("AESCBC192") || name.Equals("2.16.840.1.101.3.4.1.22"))
                {
                    name = "http://www.w3.org/2001/04/xmlenc#aes192-cbc";
                }
                else if (name.Equals("AESCBC256") || name.Equals("2.16.840.1.101.3.4.1.42"))
                {
                    name = "http://www.w3.org/2001/04/xmlenc#aes256-cbc";
                }
                else if (name.Equals("3DES"))
                {
                    name = "http://www.w3.org/2001/04/xmlenc#tripledes-cbc";
                }
                else if (name.Equals("DES"))
                {
                    name = "http://www.w3.org/2001/04/xmlenc#des-cbc";
                }
                else if (name.Equals("AESGCM128") || name.Equals("AES128GCM") || name.Equals("2.16.840.1.101.3.4.1.6"))
                {
                    name = "http://www.w3.org/2009/xmlenc11#aes128-gcm";
                }
                else if (name.Equals("AESGCM192") || name.Equals("AES192GCM") || name.Equals("2.16.840.1.101.3.4.1.26"))
                {
                    name = "http://www.w3.org/2009/xmlenc11#aes192-gcm";
                }
                else if (name.Equals("AESGCM256") || name.Equals("AES256GCM") || name.Equals("2.16.840.1.101.3.4.1.46"))
                {
                    name = "http://www.w3.org/2009/xmlenc11#aes256-gcm";
                }
                else
                {
                    name = "http://www.w3.org/2001/04/xmlenc#tripledes-cbc";
                }

                encryptionAlgorithm = name;
            }
        }

        public void F(string value)
        {
            oaepDigestAlgorithm = value;
        }

        public void c(string value)
        {
            oaepParams = value;
        }

        public void P(string value)
        {
            mgfAlgorithm = value;
        }

        public bool O()
        {
            return noDefaultSigningCert;
        }

        public void O(bool value)
        {
            noDefaultSigningCert = value;
        }

        /// <summary>
        /// Unlike H, no short-name mapping is applied here; the value is written into
        /// EncryptionMethod and passed to key wrapping as given.
        /// </summary>
        public void S(string algorithm)
        {
            keyEncryptionAlgorithm = algorithm;
        }

        /// <summary>
        /// Must be set before EG or Ec reads a message; x sets it back to null together with
        /// outputStream.
        /// </summary>
        public void u(pX stream)
        {
            inputStream = stream;
        }

        public void V(pX stream)
        {
            outputStream = stream;
        }

        protected internal override string z(VY value)
        {
            return base.z(value);
        }

        public aB b()
        {
            return bodyParts;
        }

        public string c()
        {
            return soapBoundary.e();
        }

        public void Z(string types)
        {
            logTypes = types;
        }

        /// <summary>
        /// Prepares the instance for another message: each attachment and the root part get Kg
        /// before they are dropped, stream references are cleared, and paths, tokens, keys, flags
        /// and log settings go back to their starting values. Certificates, recipients, algorithms,
        /// soapVersion, soapEnvPrefix, charset, passwordType and decryptActor are left as they are,
        /// and encryptBody ends false, not at its initial true.
        /// </summary>
        public void x()
        {
            partCount = 0;
            for (int i = 0; i < bodyParts.Q(); i++)
            {
                ((XHS) bodyParts.M(i)).Kg();
            }

            bodyParts.Clear();
            if (bodyPart != null)
            {
                bodyPart.Kg();
                bodyPart = null;
            }

            rawRequestHeaders = fm.n;
            inputMessageBody.I();
            inputStream = null;
            mimeReader = null;
            outputStream = null;
            messageHeaders.I();
            bodyPartID.I();
            soapBoundary.I();
            headerContent.I();
            headerId.I();
            encryptHeaders = false;
            bodyContent.I();
            encryptBody = false;
            securityPath.I();
            usernameTokenPath.I();
            encryptedKeyIds.Clear();
            encryptedKeyPaths.Clear();
            decryptedKeys.Clear();
            tokenIds.Clear();
            tokenValueTypes.Clear();
            tokenValues.Clear();
            soapDoc.UB();
            logLevel = 1;
            logTypes = "all";
            wasDecrypted = false;
            wasVerified = false;
            wssUserName = "";
            actor = "";
            inclusivePrefixes = "";
            useUsernameToken = false;
            useNonce = true;
            wssePrefix = "wsse";
            wsuPrefix = "wsu";
            scratch.I();
            signingKeyInfo = 0;
            encryptionKeyInfo = 0;
            useInclusivePrefixes = true;
        }

        public string Z()
        {
            return inputMessageBody.e();
        }

        public aB Ea()
        {
            return bodyParts;
        }

        public void bX(XuB listener)
        {
            eventListener = listener;
        }

        /// <summary>
        /// Parses the outer MIME headers of an incoming message. The text goes into messageHeaders
        /// and its bytes into rawRequestHeaders, and a temporary part is loaded from those bytes
        /// through b so its content type can be read. Call it before EG for a multipart message: EG
        /// treats a soapBoundary of length 0 as a single-part body.
        /// </summary>
        public void bb(string headers)
        {
            messageHeaders.N(headers);
            rawRequestHeaders = messageHeaders.P();
            XHS part = null;
            try
            {
                try
                {
                    part = new XHS();
                    part.x(charset.e());
                }
                catch (IOException e)
                {
                    // ThrowError always throws a VC, so execution never goes on to b with a null
                    // part.
                    ThrowError(1224, e);
                }

                b(part, rawRequestHeaders, m);
                fg contentType = new fg();
                part.nT(contentType);
                // Only the start and boundary parameters are used; any other parameter, such as
                // type, is ignored here.
                aB parameters = iu.V(contentType.e());
                for (int i = 0; i < parameters.Q(); i++)
                {
                    iu parameter = (iu) parameters.k(i);
                    if (parameter.b("start"))
                    {
                        bodyPartID.N(Sm.V(parameter.u()));
                        // The angle-bracket test matters because bodyPartID is later compared with
                        // part ids in bY, while DD and DG write the root Content-ID as "<" +
                        // bodyPartID + ">".
                        if (bodyPartID.O("<") && bodyPartID.P(">"))
                        {
                            bodyPartID.H(1);
                            bodyPartID.bT(bodyPartID.a() - 1);
                        }
                    }
                    else if (parameter.b("boundary"))
                    {
                        soapBoundary.N(parameter.u());
                    }
                }
            }
            finally
            {
                // The temporary part gets Kg whether or not parsing throws.
                if (part != null)
                {
                    part.Kg();
                }
            }
        }

        /// <summary>
        /// Reads the root envelope from inputStream and records where its security data is. Three
        /// shapes are handled: a body starting with "&lt;", a single part read to the end of the
        /// stream when no boundary is known, and a multipart stream whose root part bY finds by
        /// bodyPartID. The text is then loaded, the SOAP version is taken from the Envelope prefix,
        /// and the paths and content fields used by Ec and BuildMessage are filled.
        /// </summary>
        public void EG()
        {
            pX stream = inputStream;
            // With "Incoming" enabled in bO, the stream is wrapped in an Op built with the
            // listener, the ".in" tag and the message headers.
            if (bO("Incoming"))
            {
                stream = new Op(stream, eventListener, ".in", messageHeaders.e());
            }

            mimeReader = new id(stream, fm.vn);
            id reader = mimeReader;
            // When bb supplied no headers, a Vg built from the reader's first block and fm.H
            // provides rawRequestHeaders, and the "<" test below checks its first byte.
            if (rawRequestHeaders.Length == 0)
            {
                Vg firstBlock = new Vg();
                firstBlock.H(reader.l());
                firstBlock.O(fm.H);
                rawRequestHeaders = firstBlock.l();
            }

            // A message starting with "<" is plain XML, not a MIME part
            if (rawRequestHeaders[0] == 60)
            {
                inputMessageBody.j(rawRequestHeaders);
            }
            else if (soapBoundary.a() == 0)
            {
                // Single-part branch: the reader is set up with false and fm.n, and each read of
                // up to 1024 bytes is appended to inputMessageBody until Lv returns 0 or less.
                reader.Y(false);
                reader.c(fm.n);
                byte[] chunk = new byte[1024];
                while (true)
                {
                    try
                    {
                        int chunkSize = reader.Lv(chunk);
                        if (chunkSize <= 0)
                        {
                            break;
                        }

                        inputMessageBody.K(chunk, chunkSize);
                    }
                    catch (IOException e)
                    {
                        ThrowError(1224, e);
                    }
                }

                LogInfo("Read Only one part:");
                LogInfo(inputMessageBody.e());
            }
            else
            {
                // The delimiter given to the reader is "--" followed by the boundary, the form
                // MIME delimiter lines take; with boundary "B" the reader is set up with "--B".
                reader.Y(true);
                reader.c(Vm.UG("--" + soapBoundary.e()));
                reader.G(m);
                // bY reads parts from the stream until one matches the start id; when the stream
                // ends first it returns null and error 1225 follows.
                bodyPart = bY(bodyPartID.e());
                if (bodyPart == null)
                {
                    ThrowError(1225, "Cannot find body part.");
                }

                // When bodyPart.l() is false, k reads the part's remaining content from mimeReader
                // before S copies it into inputMessageBody.
                if (!bodyPart.l())
                {
                    try
                    {
                        k(bodyPart, mimeReader, soapBoundary);
                    }
                    catch (IOException e)
                    {
                        ThrowError(1224, e);
                    }
                }

                try
                {
                    bodyPart.S(inputMessageBody);
                }
                catch (IOException e)
                {
                    ThrowError(1224, e);
                }
            }

            // The envelope is loaded with tg(true). A load failure raises 1226, and so does a
            // document for which tR("/Envelope/Header") is false, so a message without a Header is
            // rejected.
            soapDoc.UB();
            soapDoc.tg(true);
            try
            {
                soapDoc.ta(inputMessageBody.e());
            }
            catch (Exception e)
            {
                ThrowError(1226, e);
            }

            if (!soapDoc.tR("/Envelope/Header"))
            {
                ThrowError(1226, "Invalid SOAP document.");
            }

            // The namespace declared for the Envelope prefix decides the version: only Soap11Ns
            // gives 1 and any other namespace gives 2. If the prefix fails the Vm.sU test or no
            // declaration matches it, soapVersion keeps its earlier value.
            soapDoc.tP("/Envelope");
            string envelopePrefix = soapDoc.BD();
            if (!Vm.sU(envelopePrefix))
            {
                for (int i = 0; i < soapDoc.Bf().Q(); i++)
                {
                    VN ns = (VN) soapDoc.Bf().M(i);
                    if (!ns.e().Equals(envelopePrefix))
                    {
                        continue;
                    }

                    if (ns.x().Equals(Soap11Ns))
                    {
                        soapVersion = 1;
                    }
                    else
                    {
                        soapVersion = 2;
                    }

                    break;
                }
            }

            soapDoc.tP("/Envelope/Header");
            // SOAP 1.1 names this attribute actor and SOAP 1.2 names it role, so the attribute in
            // the paths below follows soapVersion.
            string actorAttribute = soapVersion == 1 ? "actor" : "role";
            securityPath.I();
            usernameTokenPath.I();

            // With actor "next" and SOAP 1.2, the path tested is
            // /Envelope/Header/Security[@role="next"]; usernameTokenPath gets it only when such a
            // header exists.
            if (actor.Length > 0)
            {
                string actorPath = "/Envelope/Header/Security[@" + actorAttribute + "=\"" + actor + "\"]";
                if (soapDoc.tR(actorPath))
                {
                    usernameTokenPath.N(actorPath);
                }
            }

            // Otherwise, when a UsernameToken exists under a Security header, usernameTokenPath is
            // set from the path reported for that element's parent.
            if (usernameTokenPath.a() <= 0)
            {
                string usernamePath = "/Envelope/Header/Security/UsernameToken";
                if (soapDoc.tR(usernamePath))
                {
                    usernameTokenPath.N(soapDoc.tj(usernamePath).x().c());
                }
            }

            // With decryptActor set there is no scan, so headerContent and headerId stay as they
            // were and no header element is captured.
            if (decryptActor.a() > 0)
            {
                string decryptPath = "/Envelope/Header/Security[@" + actorAttribute + "=\"" + decryptActor.e() + "\"]";
                if (soapDoc.tR(decryptPath))
                {
                    securityPath.N(decryptPath);
                }
            }
            else
            {
                // Walks the Header's child elements. The first Security element with no
                // UsernameToken child and no actor or role attribute becomes securityPath, indexed
                // by its position among Security elements: the second one gives
                // /Envelope/Header/Security[2]. Each other element seen is captured into
                // headerContent and headerId. The loop stops once a Security path is chosen and
                // headerContent.a() is positive.
                string headerPath = "/Envelope/Header";
                soapDoc.tP(headerPath);
                aB headerNodes = soapDoc.H();
                int securityCount = 0;
                bool foundSecurity = false;
                for (int i = 0; i < headerNodes.Q(); i++)
                {
                    Vp node = (Vp) headerNodes.M(i);
                    if (node.x("Security"))
                    {
                        securityCount++;
                        if (!foundSecurity)
                        {
                            // A Security element holding a UsernameToken is counted for the path
                            // index but never chosen for decryption and signature checks; that
                            // token is checked through usernameTokenPath instead.
                            bool hasUserToken = node.d("UsernameToken") != null;
                            if (!hasUserToken)
                            {
                                string actorValue = null;
                                for (int j = 0; j < node.P.Q(); j++)
                                {
                                    Vt attribute = (Vt) node.P.M(j);
                                    if (attribute.w(actorAttribute))
                                    {
                                        actorValue = attribute.G();
                                        break;
                                    }
                                }

                                // actorValue stays null when the element has no attribute of that
                                // name; only an element that passes the Vm.sU test on it is
                                // chosen.
                                if (Vm.sU(actorValue))
                                {
                                    foundSecurity = true;
                                    headerPath = headerPath + "/Security[" + securityCount + "]";
                                    securityPath.N(headerPath);
                                }
                            }
                        }
                    }
                    else
                    {
                        // The element's wsu:Id is kept in headerId, so BuildMessage references the
                        // header by that id when it signs it again.
                        headerContent.N(soapDoc.l(node.ati, node.t));
                        headerId.N(XHm.N(node, "Id", WsuNs));
                    }

                    if (foundSecurity && headerContent.a() > 0)
                    {
                        break;
                    }
                }
            }

            // bodyContent receives the Body content so BuildMessage can write it back; with
            // "IncomingMessage" enabled, the listener also gets the whole root text under ".ieb".
            soapDoc.tP("/Envelope/Body");
            bodyContent.N(soapDoc.BE());
            if (bO("IncomingMessage"))
            {
                eventListener.w(".ieb", inputMessageBody.e());
            }
        }

        /// <summary>
        /// Copies one part's content from reader into part until Lv returns 0 or less, then calls
        /// part.nx(true). The reader is set up with fm.vn and then with "--" plus the boundary
        /// before reading. It always returns true; callers catch IOException around it.
        /// </summary>
        public static bool k(XHS part, id reader, fg boundary)
        {
            reader.Y(false);
            reader.c(fm.vn);
            reader.Y(true);
            reader.c(Vm.UG("--" + boundary.e()));
            byte[] buffer = new byte[4096];
            byte[] pendingLineEnd = null;
            while (true)
            {
                int count = reader.Lv(buffer);
                if (count <= 0)
                {
                    break;
                }

                // The line end held back from the previous read is written only now that more data
                // has arrived, so it belonged to the content and not to the delimiter.
                if (pendingLineEnd != null)
                {
                    part.P(pendingLineEnd, 0, pendingLineEnd.Length);
                    pendingLineEnd = null;
                }

                // Hold back a trailing CRLF: it belongs to the boundary if this is the last chunk
                if (count > 1 && buffer[count - 2] == 13 && buffer[count - 1] == 10)
                {
                    pendingLineEnd = fm.H;
                    count -= 2;
                }

                part.P(buffer, 0, count);
            }

            part.nx(true);
            return true;
        }

        /// <summary>
        /// signingCert comes first; certificate is the fallback only while O() is false, and with
        /// neither set the result is null and BuildMessage signs nothing.
        /// </summary>
        private Nu GetSigningCert()
        {
            Nu cert = EZ();
            if (cert == null && !O())
            {
                cert = u();
            }

            return cert;
        }

        /// <summary>
        /// Reads the next block up to fm.vn from mimeReader and makes it the next part's
        /// rawRequestHeaders; returns false at the closing delimiter or when no headers follow,
        /// which ends the scan in bY.
        /// </summary>
        private bool ReadNextPartHeaders()
        {
            id reader = mimeReader;
            reader.Y(false);
            reader.c(fm.vn);
            byte[] block = reader.l();
            // A block that Vg.M matches against "--" follows the final delimiter "--boundary--",
            // so there are no more parts.
            if (Vg.M(block, Vm.UG("--")))
            {
                return false;
            }

            // The first two bytes of the block are skipped and fm.H is added to the end before the
            // bytes become rawRequestHeaders; any other block clears them to fm.n.
            if (Vg.M(block, fm.H))
            {
                Vg headers = new Vg();
                headers.l(block, 2, block.Length - 2);
                headers.O(fm.H);
                rawRequestHeaders = headers.l();
            }
            else
            {
                rawRequestHeaders = fm.n;
            }

            return rawRequestHeaders.Length > 0;
        }

        /// <summary>
        /// Loads header bytes into part: stringHelper.l turns them into text, Sm.y fills properties
        /// from it, each entry's x() is passed through stringHelper.I and stored back with l, and
        /// the resulting Ng list goes to part.nb. It always returns true, so in bY only
        /// ReadNextPartHeaders decides whether a part was read.
        /// </summary>
        public static bool b(XHS part, byte[] headerBytes, Vk stringHelper)
        {
            string headers = stringHelper.l(headerBytes);
            aB properties = new aB();
            Sm.y(properties, headers);
            for (int i = 0; i < properties.Q(); i++)
            {
                iX pair = (iX) properties.k(i);
                pair.l(stringHelper.I(pair.x()));
            }

            Ng headerList = new Ng();
            headerList.Q(properties, true, false);
            part.nb(headerList);
            return true;
        }

        /// <summary>
        /// Checks one ds:Signature in two stages: SignedInfo at signaturePath is canonicalized from
        /// inputMessageBody and checked against SignatureValue with H(), raising 1227 on failure.
        /// Then each Reference is digested and compared with its DigestValue: "#" references
        /// through RefDigest, "cid:" references through the matching attachment, any other URI
        /// raising 1228 and a mismatch raising 1229.
        /// </summary>
        private void VerifySignature(Vp signature, string signaturePath)
        {
            Vp canonElement = XHm.Q(signature, "CanonicalizationMethod", DsigNs);
            string canonMethod = XHm.c(canonElement, "Algorithm");
            string signatureMethod = XHm.Q(signature, "SignatureMethod", DsigNs, "Algorithm");
            string signatureValue = XHm.a(signature, "SignatureValue", DsigNs);
            string canonPrefixList = XHm.Q(canonElement, "InclusiveNamespaces", ExcC14nNs, "PrefixList");
            Vp keyInfoElement = XHm.Q(signature, "KeyInfo", DsigNs);
            // This runs before the SignedInfo check because it may fill signerCert, which H()
            // returns to that check.
            RequestSignerCert(keyInfoElement);

            string signedInfo = TransformSignature(canonMethod, canonPrefixList, signaturePath, "", null);
            try
            {
                XHm.l(signedInfo, H(), signatureMethod, signatureValue);
            }
            catch (Exception e)
            {
                ThrowError(1227, e);
            }

            // envelope is read only for j() and k() passed to RefDigest; the digest input itself
            // comes from inputMessageBody.
            Vp envelope = soapDoc.tj("/Envelope");
            aB references = XHm.H(signature, "Reference", DsigNs);
            for (int p = 0; p < references.Q(); p++)
            {
                Vp reference = (Vp) references.M(p);
                string refURI = XHm.c(reference, "URI");
                LogDebug("Verify ref uri=" + refURI);
                string refDigestMethod = XHm.Q(reference, "DigestMethod", DsigNs, "Algorithm");
                string refDigestValue = XHm.a(reference, "DigestValue", DsigNs);
                string refTransform = XHm.Q(reference, "Transform", DsigNs, "Algorithm");
                string refPrefixList = XHm.Q(reference, "InclusiveNamespaces", ExcC14nNs, "PrefixList");

                XHS attachment = null;
                string actualDigest = "";
                fg unTransformed = new fg();

                // A URI such as "#Body-1" names an element in the envelope, with the id taken from
                // index 1; "cid:part1" names an attachment, with the id taken from index 4, just
                // past the prefix.
                if (refURI.StartsWith("#"))
                {
                    string refId = Vm.XY(refURI, 1);
                    actualDigest = RefDigest(refId, refTransform, refPrefixList, refDigestMethod, envelope.j(), envelope.k());
                }
                else if (refURI.StartsWith("cid:"))
                {
                    string cid = Vm.XY(refURI, 4);
                    attachment = bY(cid);
                    if (attachment == null)
                    {
                        ThrowError(1225, "Cannot find part with id: " + cid + " to verify.");
                    }
                    else
                    {
                        // IndexOf('#') + 1 is the position just after '#', so the name comes from
                        // the end of the DigestMethod URI; a URI without '#' gives position 0.
                        string digestName = Vm.XY(refDigestMethod, refDigestMethod.IndexOf('#') + 1);
                        attachment.nW(digestName);
                        attachment.nC(refTransform);
                        fg partDigest = new fg();
                        try
                        {
                            // The attachment digests itself with the chosen digest and transform;
                            // unTransformed is passed only on this path, so only attachments get
                            // the second comparison below.
                            attachment.I(partDigest, false, unTransformed);
                        }
                        catch (IOException e)
                        {
                            ThrowError(1224, e);
                        }

                        actualDigest = Vm.N(partDigest.P());
                    }
                }
                else
                {
                    ThrowError(1228, "Unknown reference: " + refURI);
                }

                LogDebug("Verify ref DigestValue=" + refDigestValue);
                LogDebug("Verify ref ActualDigest=" + actualDigest);

                bool isMatch = refDigestValue.Equals(actualDigest);
                // When the transformed digest differs and unTransformed.a() is positive,
                // DigestValue is compared again with the value from unTransformed, and a match
                // there is accepted.
                if (!isMatch && unTransformed.a() > 0)
                {
                    LogError("ExcC14n digest match failed. Checking digest with no canonicalization.");
                    isMatch = refDigestValue.Equals(Vm.N(unTransformed.P()));
                }

                if (!isMatch)
                {
                    // Before the error is thrown, the attachment's transform, headers and
                    // transformed content are logged to help trace the mismatch.
                    if (attachment != null)
                    {
                        LogError("Attachment Uri:" + refURI);
                        LogError("Attachment transform:" + attachment.T());
                        fg headers = new fg();
                        attachment.nn(headers);
                        LogError("Attachment transformed headers:" + headers.e());
                        LogError("Attachment transformed content:");
                        try
                        {
                            fg content = new fg();
                            LogStream(attachment.l(false, content));
                        }
                        catch (IOException e)
                        {
                            LogError("Not able to read transformed content." + VC.Q(e));
                        }
                    }

                    ThrowError(1229, "Digest verification failed for: " + refURI
                                     + ", Expected: " + refDigestValue
                                     + ", but was: " + actualDigest);
                }
            }
        }

        /// <summary>
        /// Decrypts one xenc:EncryptedData. The session key comes from the EncryptedKey named by a
        /// SecurityTokenReference in KeyInfo, trying the 1.0 wsse namespace before 1.1; it is
        /// unwrapped with certificate on first use and kept in decryptedKeys. A CipherValue is
        /// decrypted and returned as text, while a "cid:" CipherReference is decrypted inside the
        /// matching attachment and "" is returned.
        /// </summary>
        private string DecryptData(Vp encryptedData)
        {
            string dataId = XHm.c(encryptedData, "Id");
            string mimeType = XHm.c(encryptedData, "MimeType");
            string dataType = XHm.c(encryptedData, "Type");
            string encMethod = XHm.Q(encryptedData, "EncryptionMethod", XmlEncNs, "Algorithm");
            string keyURI = "";

            // Without KeyInfo, keyURI stays "" and the key is chosen by the fallback after the
            // loop; with KeyInfo, a Reference URI that fails the Vm.sU test or lacks "#" raises
            // 1230.
            Vp keyInfo = XHm.Q(encryptedData, "KeyInfo", DsigNs);
            if (keyInfo != null)
            {
                keyURI = XHm.Q(keyInfo, "Reference", WsseNs, "URI");
                if (Vm.sU(keyURI))
                {
                    keyURI = XHm.Q(keyInfo, "Reference", Wsse11Ns, "URI");
                }

                if (Vm.sU(keyURI))
                {
                    ThrowError(1230, "Could not find key id for: " + dataId);
                }

                if (!keyURI.StartsWith("#"))
                {
                    ThrowError(1230, "Invalid key reference id: " + keyURI);
                }

                keyURI = Vm.XY(keyURI, 1);
            }

            fL sessionKey = new fL();
            int keyIndex = -1;
            // With a key URI, entries with other ids are skipped, and the matching entry is
            // decrypted if needed and ends the loop; ids K1 and K2 with URI "K2" skip index 0 and
            // set keyIndex to 1. When keyURI passes the Vm.sU test, every EncryptedKey is
            // unwrapped in turn and the loop runs to the end.
            for (int i = 0; i < encryptedKeyIds.Q(); i++)
            {
                if (!Vm.sU(keyURI) && !encryptedKeyIds.M(i).Equals((object) keyURI))
                {
                    continue;
                }

                if (encryptedKeyIds.M(i).Equals((object) keyURI))
                {
                    keyIndex = i;
                }

                // The null placeholder added in Ec marks a key that has not been unwrapped; after
                // unwrapping, the key is handed to decryptedKeys.I with its index i so later
                // EncryptedData can use it without another RSA step.
                sessionKey = (fL) decryptedKeys.M(i);
                if (sessionKey == null)
                {
                    LogDebug("Decrypting Key: " + keyURI);
                    Vp encryptedKeyNode = soapDoc.tj(encryptedKeyPaths.M(i).ToString());
                    Vp keyEncMethod = XHm.Q(encryptedKeyNode, "EncryptionMethod", XmlEncNs);
                    string keyEncAlgorithm = XHm.c(keyEncMethod, "Algorithm");
                    LogDebug("Algorithm: " + keyEncAlgorithm);
                    string oaepParam = XHm.a(keyEncMethod, "OAEPparams", XmlEncNs);
                    fg oaep = new fg();
                    if (!Vm.sU(oaepParam))
                    {
                        LogDebug("OAEPparaams: " + oaepParam);
                        oaep.N(oaepParam);
                        oaep.N();
                        oaep.x();
                    }

                    // The MGF algorithm is read from the xenc11 MGF element; when it passes the
                    // Vm.sU test, the default below is filled in only for the two RSA-OAEP URIs.
                    string mgfAlgo = XHm.Q(keyEncMethod, "MGF", XmlEnc11Ns, "Algorithm");
                    if (keyEncAlgorithm.Equals("http://www.w3.org/2001/04/xmlenc#rsa-oaep-mgf1p") || keyEncAlgorithm.Equals("http://www.w3.org/2009/xmlenc11#rsa-oaep"))
                    {
                        if (Vm.sU(mgfAlgo))
                        {
                            // Default from RFC 3447 B.2.1 MGF1
                            mgfAlgo = "http://www.w3.org/2009/xmlenc11#mgf1sha1";
                        }

                        LogDebug("MGF:" + mgfAlgo);
                    }

                    string digestMethod = XHm.Q(keyEncMethod, "DigestMethod", DsigNs, "Algorithm");
                    LogDebug("DigestMethod: " + digestMethod);
                    Vp cipherValueNode = XHm.Q(encryptedKeyNode, "CipherValue", XmlEncNs);
                    string cipherValue = XHm.a(cipherValueNode, "CipherValue", XmlEncNs);
                    LogDebug("CipherValue: " + cipherValue);

                    // The owner callback runs before certificate is checked, so a certificate set
                    // in response is the one used; if none is set, 1238 follows.
                    RequestDecryptionCert(i, encMethod);
                    if (u() == null)
                    {
                        ThrowError(1238, "Cannot decrypt key. No certificate is specified.");
                    }

                    sessionKey = new fL();
                    try
                    {
                        XHm.g(cipherValue, digestMethod, u(), mgfAlgo, oaep.e(), sessionKey);
                        decryptedKeys.I(sessionKey, i);
                    }
                    catch (VC error)
                    {
                        // The message compares the issuer and serial named in the EncryptedKey
                        // with those of certificate, showing the serial both through XXz.mr and as
                        // Rs returns it. The serial is compared only when an issuer name is
                        // present.
                        string issuer = XHm.a(encryptedKeyNode, "X509IssuerName", DsigNs);
                        string serial = XHm.a(encryptedKeyNode, "X509SerialNumber", DsigNs);
                        string message = "Cannot decrypt key. This may indicate the incorrect certificate is specified.";
                        if (!Vm.sU(issuer))
                        {
                            Nu cert = u();
                            if (!issuer.Equals(cert.se()))
                            {
                                message = message + " The required certificate's issuer is: '" + issuer
                                          + "' but the specified certificate's issuer is '" + cert.se() + "'.";
                            }

                            if (!serial.Equals(cert.Rs()))
                            {
                                string hexSerial = cert.Rs();
                                string decSerial = XXz.mr(hexSerial);
                                message = message + " The required certificate's serial number is: '" + serial
                                          + "' but the specified certificate's serial number is '" + decSerial
                                          + "' (Hex:'" + hexSerial + "').";
                            }
                        }

                        message = message + " Inner Exception: " + error.O();
                        ThrowError(1238, message);
                    }
                }

                if (keyIndex >= 0)
                {
                    break;
                }
            }

            // Fallback when no entry matched: without a key URI and with decryptedKeys.Q()
            // positive, the key at index 0 is used. Otherwise, including when the message has no
            // EncryptedKey, 1230 is raised.
            if (keyIndex < 0)
            {
                if (Vm.sU(keyURI) && decryptedKeys.Q() > 0)
                {
                    keyIndex = 0;
                    sessionKey = (fL) decryptedKeys.M(0);
                }
                else
                {
                    ThrowError(1230, "Cannot find key for id: " + keyURI);
                }
            }

            Vp cipherData = XHm.Q(encryptedData, "CipherData", XmlEncNs);
            Vp cipherReference = XHm.Q(cipherData, "CipherReference", XmlEncNs);
            string dataCipherValue = XHm.a(cipherData, "CipherValue", XmlEncNs);
            // CipherReference takes precedence when both are present; with neither, 1231 is
            // raised.
            if (cipherReference == null && Vm.sU(dataCipherValue))
            {
                ThrowError(1231, "No CipherReference or CipherValue node found in: " + dataId);
            }

            // Only "cid:" references are accepted, and the part must already be known or readable
            // through bY, otherwise 1225 is raised.
            if (cipherReference != null)
            {
                string cipherRef = XHm.c(cipherReference, "URI");
                if (!cipherRef.StartsWith("cid:"))
                {
                    ThrowError(1232, "Only cid references are supported.");
                }

                string cid = Vm.XY(cipherRef, 4);
                if (Vm.sU(cid))
                {
                    ThrowError(1226, "Bad format, the cid is empty.");
                }

                XHS contentPart = bY(cid);
                if (contentPart == null)
                {
                    ThrowError(1225, "Cannot find part with id: " + cid);
                }

                // The part is set with nl(true), given the EncryptedData Type and decrypted with
                // the session key, encMethod and boundary; an IOException becomes 1236, and the
                // MimeType attribute, when present, is then passed to contentPart.a.
                try
                {
                    contentPart.nl(true);
                    contentPart.ne(dataType);
                    contentPart.a(sessionKey, encMethod, soapBoundary);
                }
                catch (IOException e)
                {
                    ThrowError(1236, e);
                }

                if (!Vm.sU(mimeType))
                {
                    contentPart.a(mimeType);
                }
            }
            else
            {
                return XHm.b(dataCipherValue, encMethod, sessionKey);
            }

            return "";
        }

        /// <summary>
        /// Checks the UsernameToken in the Security header at usernameTokenPath, trying the 1.0 and
        /// then the 1.1 wsse namespace, and raises 1201 when the token or its Password is absent.
        /// The owner callback decides acceptance, except for PasswordDigest, where the digest is
        /// recomputed here. Without an owner accepted[0] stays false, so any token not matching
        /// PasswordDigestType ends in 1242.
        /// </summary>
        private void VerifyUsernameToken()
        {
            if (usernameTokenPath.a() <= 0)
            {
                return;
            }

            string wsseNs = WsseNs;
            Vp userNode = XHm.Q(soapDoc.tj(usernameTokenPath.e()), "UsernameToken", wsseNs);
            if (userNode == null)
            {
                wsseNs = Wsse11Ns;
                userNode = XHm.Q(soapDoc.tj(usernameTokenPath.e()), "UsernameToken", wsseNs);
            }

            if (userNode == null)
            {
                ThrowError(1201, "UsetnameToken not found.");
            }

            string username = XHm.a(userNode, "Username", wsseNs);
            Vp passwordNode = XHm.Q(userNode, "Password", wsseNs);
            if (passwordNode == null)
            {
                ThrowError(1201, "Password node not found.");
            }

            Vp nonceNode = XHm.Q(userNode, "Nonce", wsseNs);
            // nonce stays fm.n unless a Nonce with Base64Binary encoding is present; any other
            // encoding of a present nonce value raises 1201.
            byte[] nonce = fm.n;
            if (nonceNode != null)
            {
                string nonceValue = XHm.a(userNode, "Nonce", wsseNs);
                if (!Vm.sU(nonceValue))
                {
                    string encodingType = XHm.c(nonceNode, "EncodingType");
                    if (Vm.XR(encodingType, Base64BinaryType))
                    {
                        nonce = Vm.G(nonceValue);
                    }
                    else
                    {
                        ThrowError(1201, "Not supported nonce encoding type:" + encodingType);
                    }
                }
            }

            string passwordTypeValue = XHm.c(passwordNode, "Type");
            string passwordValue = XHm.a(userNode, "Password", wsseNs);
            // passwords and accepted are arrays so the owner callback can hand values back; the
            // digest branch reads passwords[0] after the call.
            string[] passwords = new string[] { passwordValue };
            bool[] accepted = new bool[1];
            AuthenticateUser(username, passwords, passwordTypeValue, accepted);

            string errorDetail = "UsernameToken not accepted.";
            // For PasswordDigest, accepted[0] is overwritten with digest.F(passwordValue), where
            // the digest is SHA-1 over nonce, Created and passwords[0] in that order, so the
            // owner's own yes or no is not used for this type.
            if (Vm.XR(passwordTypeValue, PasswordDigestType))
            {
                string created = XHm.a(userNode, "Created", WsuNs);
                fg digest = new fg();
                try
                {
                    ComputePasswordDigest(nonce, created, passwords[0], digest);
                }
                catch (CryptographicException)
                {
                    ThrowError(1237, "Cannot calculate password digest.");
                }

                accepted[0] = digest.F(passwordValue);
                errorDetail = "Password digest does not match, probably the password is incorrect.";
            }

            if (!accepted[0])
            {
                ThrowError(1242, errorDetail);
            }
        }

        /// <summary>
        /// Processes the security of an incoming message in a fixed order: read it with EG if
        /// inputMessageBody is still unfilled, check a UsernameToken, collect tokens and encrypted
        /// keys from the chosen Security header, decrypt the Body, decrypt EncryptedData held in
        /// the header, and verify each Signature. Decryption comes first, so references are
        /// digested over the decrypted text.
        /// </summary>
        public void Ec()
        {
            // If inputMessageBody.a() is still not positive after EG, no root part could be read
            // and 1225 is raised.
            if (inputMessageBody.a() <= 0)
            {
                EG();
            }

            if (inputMessageBody.a() <= 0)
            {
                ThrowError(1225, "Cannot find root part.");
            }

            if (usernameTokenPath.a() > 0)
            {
                VerifyUsernameToken();
            }

            // Without a chosen Security header nothing is decrypted or verified, and wasDecrypted
            // and wasVerified keep their earlier values.
            if (securityPath.a() <= 0)
            {
                return;
            }

            // Tokens are collected before any decryption or verification because GetReferencedCert
            // resolves "#id" references only against these lists.
            tokenIds.Clear();
            tokenValueTypes.Clear();
            tokenValues.Clear();
            aB binSecTokens = XHm.H(soapDoc.tj(securityPath.e()), "BinarySecurityToken", WsseNs);
            for (int i = 0; i < binSecTokens.Q(); i++)
            {
                Vp token = (Vp) binSecTokens.M(i);
                tokenIds.Add((object) XHm.N(token, "Id", WsuNs));
                tokenValueTypes.Add((object) XHm.c(token, "ValueType"));
                tokenValues.Add((object) token.N());
            }

            // Key paths use 1-based indexes: the first EncryptedKey under
            // /Envelope/Header/Security[2] is stored as
            // /Envelope/Header/Security[2]/EncryptedKey[1].
            encryptedKeyIds.Clear();
            decryptedKeys.Clear();
            encryptedKeyPaths.Clear();
            aB encryptedKeys = XHm.H(soapDoc.tj(securityPath.e()), "EncryptedKey", XmlEncNs);
            for (int i = 0; i < encryptedKeys.Q(); i++)
            {
                Vp encryptedKey = (Vp) encryptedKeys.M(i);
                string keyPath = securityPath.e() + "/EncryptedKey[" + (i + 1) + "]";
                encryptedKeyPaths.Add((object) keyPath);
                encryptedKeyIds.Add((object) XHm.c(encryptedKey, "Id"));
                // A null entry stands for a key not yet unwrapped; DecryptData fills it on first
                // use.
                decryptedKeys.Add((object) null);
            }

            // Each pass decrypts the first EncryptedData in the Body, hands its markup and the
            // decrypted text to inputMessageBody.c, and loads the document again. The loop runs
            // until tR no longer finds EncryptedData in the Body, and bodyContent is refreshed on
            // each pass.
            while (soapDoc.tR("/Envelope/Body/EncryptedData"))
            {
                Vp encElement = soapDoc.tj("/Envelope/Body/EncryptedData");
                string contentText = DecryptData(encElement);
                inputMessageBody.c(soapDoc.l(encElement.ati, encElement.t), contentText);
                wasDecrypted = true;
                soapDoc.UB();
                soapDoc.tg(true);
                soapDoc.d(inputMessageBody.e());
                soapDoc.tP("/Envelope/Body");
                bodyContent.N(soapDoc.BE());
            }

            // EncryptedData held directly in the Security header is decrypted here; its returned
            // text is not used, while a CipherReference acts on its attachment part.
            soapDoc.tP(securityPath.e());
            for (int i = 0; i < soapDoc.BO(); i++)
            {
                Vp node = (Vp) soapDoc.H().M(i);
                if (node.x("EncryptedData"))
                {
                    DecryptData(node);
                    wasDecrypted = true;
                }
            }

            if (logLevel >= 2 && eventListener != null)
            {
                eventListener.w(".decrypted", inputMessageBody.e());
            }

            // Signature paths count only Signature children, so the second one is
            // .../Signature[2]; VerifySignature needs this path to find the same SignedInfo in
            // inputMessageBody.
            int signatureCount = 0;
            for (int i = 0; i < soapDoc.BO(); i++)
            {
                Vp node = (Vp) soapDoc.H().M(i);
                if (node.x("Signature"))
                {
                    signatureCount++;
                    string signaturePath = securityPath.e() + "/Signature[" + signatureCount + "]";
                    VerifySignature(node, signaturePath);
                    wasVerified = true;
                }
            }
        }

        /// <summary>
        /// Finds a part by id and reads the stream only as far as needed. The root part is tested
        /// first, then the known attachments, then new parts are read one at a time until one
        /// matches. Returns null when the stream has no more parts.
        /// </summary>
        public XHS bY(string partId)
        {
            if (bodyPart != null && bodyPart.ni(partId))
            {
                return bodyPart;
            }

            // Known parts whose l() is false are finished with k as the loop passes them, so
            // mimeReader is past their content before headers of later parts are read.
            for (int i = 0; i < bodyParts.Q(); i++)
            {
                XHS part = (XHS) bodyParts.M(i);
                if (part.ni(partId))
                {
                    return part;
                }

                if (!part.l())
                {
                    try
                    {
                        k(part, mimeReader, soapBoundary);
                    }
                    catch (IOException e)
                    {
                        ThrowError(1224, e);
                    }
                }
            }

            // Read further parts from the stream until the requested one is found
            while (true)
            {
                XHS part = null;
                try
                {
                    part = new XHS();
                    part.x(charset.e());
                }
                catch (IOException e)
                {
                    ThrowError(1224, e);
                }

                // A false result from ReadNextPartHeaders ends the search with null; b always
                // returns true.
                if (!(ReadNextPartHeaders() && b(part, rawRequestHeaders, m)))
                {
                    return null;
                }

                try
                {
                    k(part, mimeReader, soapBoundary);
                }
                catch (IOException e)
                {
                    ThrowError(1224, e);
                }

                // A part matching bodyPartID while bodyPart is still null is the root, so it is
                // not added to bodyParts and is returned to EG instead.
                if (!(bodyPart == null && part.ni(bodyPartID.e())))
                {
                    bodyParts.Add((object) part);
                }

                if (part.ni(partId))
                {
                    return part;
                }
            }
        }

        public void bM(fg target)
        {
            target.bb(headerContent);
        }

        /// <summary>
        /// Markup set here is written into the Header by BuildMessage when no encrypted header is
        /// passed, and it is also what gets signed and encrypted.
        /// </summary>
        public void bR(string value)
        {
            headerContent.N(value);
        }

        public void bN(fg target)
        {
            target.bb(bodyContent);
        }

        /// <summary>
        /// Markup set here is written into the Body by BuildMessage when no encrypted body is
        /// passed, and it is what the Body reference digests and what gets encrypted.
        /// </summary>
        public void bj(string value)
        {
            bodyContent.N(value);
        }

        public void bT(fg target)
        {
            target.bb(securityPath);
        }

        /// <summary>
        /// Takes effect for parts created or written after the call, and for the next XHk output in
        /// BuildMessage.
        /// </summary>
        public void bk(string value)
        {
            charset.N(value);
        }

        public string Ex()
        {
            return headerId.e();
        }

        public void bW(string value)
        {
            headerId.N(value);
        }

        public void bL(string prefix)
        {
            soapEnvPrefix = prefix;
        }

        public void bH(int version)
        {
            soapVersion = version;
        }

        public void bE(string algorithm)
        {
            if (algorithm.StartsWith("http://"))
            {
                digestAlgorithm = algorithm;
            }
            else
            {
                fg uri = new fg();
                XQf mapper = new XQf((object) null, new object());
                mapper.d(algorithm, uri);
                digestAlgorithm = uri.e();
            }
        }

        public void bq(string algorithm)
        {
            if (algorithm.StartsWith("http://"))
            {
                signatureAlgorithm = algorithm;
            }
            else
            {
                fg uri = new fg();
                XQf mapper = new XQf((object) null, new object());
                mapper.G(algorithm, uri);
                signatureAlgorithm = uri.e();
            }
        }

        public Nu EZ()
        {
            return signingCert;
        }

        public void bF(Nu cert)
        {
            signingCert = cert;
        }

        public bool Da()
        {
            return encryptHeaders;
        }

        public bool DE()
        {
            return encryptBody;
        }

        private string RefDigest(string refId, string transform, string prefixes, string digestMethod,
                                 string envelopePrefix, string envelopeNs)
        {
            LogDebug("RefDigest, rid=" + refId);
            LogDebug("RefDigest, transform=" + transform);
            LogDebug("RefDigest, pref=" + prefixes);
            string transformed = XHm.e(inputMessageBody.e(), "@Id=" + refId, transform, prefixes);
            if (Vm.sU(transformed))
            {
                transformed = XHm.e(inputMessageBody.e(), "@id=" + refId, transform, prefixes);
            }

            LogDebug("RefDigest, transformedref=" + transformed);
            string hash = null;
            try
            {
                hash = XHm.F(transformed, Vm.XY(digestMethod, digestMethod.IndexOf('#') + 1));
            }
            catch (CryptographicException e)
            {
                ThrowError(1237, e);
            }

            LogDebug("RefDigest, hash=" + hash);
            return hash;
        }

        /// <summary>
        /// Canonicalizes the SignedInfo under path2Signature from inputMessageBody. If signMethod
        /// passes the Vm.sU test the canonical text is returned, so VerifySignature can check it;
        /// otherwise XHm.k signs it with cert, and any failure becomes 1233.
        /// </summary>
        private string TransformSignature(string transform, string prefixes, string path2Signature,
                                          string signMethod, Nu cert)
        {
            LogDebug("TransformSignature, transform=" + transform);
            LogDebug("TransformSignature, pref=" + prefixes);
            LogDebug("TransformSignature, path2Signature=" + path2Signature);
            LogDebug("TransformSignature, signMethod=" + signMethod);
            string canonSignedInfo = XHm.e(inputMessageBody.e(), path2Signature + "/SignedInfo", transform, prefixes);
            LogDebug("TransformSignature, tranformedSig=" + canonSignedInfo);
            if (Vm.sU(signMethod))
            {
                return canonSignedInfo;
            }

            try
            {
                return XHm.k(canonSignedInfo, cert, signMethod);
            }
            catch (Exception e)
            {
                ThrowError(1233, e);
                return "";
            }
        }

        /// <summary>
        /// The digest input is the nonce bytes, then the bytes of created, then the bytes of
        /// password, hashed with SHA-1 as the UsernameToken profile's PasswordDigest requires;
        /// VerifyUsernameToken and WriteUsernameToken both rely on this order.
        /// </summary>
        private static void ComputePasswordDigest(byte[] nonce, string created, string password, fg digest)
        {
            fg input = new fg();
            input.Y(nonce);
            input.Y(Vm.Ub(created));
            input.Y(Vm.Ub(password));
            digest.N(XHm.d(input.P(), "SHA1"));
        }

        /// <summary>
        /// Writes a UsernameToken whose wsu:Id comes from XHm.w(); the Username element is left out
        /// when DH() passes the Vm.sU test. With passwordType 0 a Nonce (when useNonce is set) and
        /// a Created value from XHm.V() are written, and Password carries their digest with the
        /// password; otherwise the password itself is written as PasswordText.
        /// </summary>
        private void WriteUsernameToken(fg output)
        {
            output.b(XHm.Y("<{0}:UsernameToken {1}:Id=\"{2}\">", wssePrefix, wsuPrefix, XHm.w()));
            if (!Vm.sU(DH()))
            {
                output.b(XHm.G("<{0}:Username>{1}</{0}:Username>", wssePrefix, DH()));
            }

            string password = DO();
            string strType = PasswordTextType;
            // Without a nonce the digest still uses fm.n as nonce, so a receiver must leave the
            // nonce out of its digest too.
            if (passwordType == 0)
            {
                strType = PasswordDigestType;
                byte[] nonce = fm.n;
                if (useNonce)
                {
                    nonce = Xk.P(16);
                    string nonceValue = Vm.N(nonce);
                    output.b(XHm.Y("<{0}:Nonce EncodingType=\"{1}\">{2}</{0}:Nonce>", wssePrefix, Base64BinaryType, nonceValue));
                }

                string created = XHm.V();
                output.b(XHm.G("<{0}:Created>{1}</{0}:Created>", wsuPrefix, created));
                try
                {
                    fg digest = new fg();
                    ComputePasswordDigest(nonce, created, password, digest);
                    password = digest.e();
                }
                catch (CryptographicException e)
                {
                    ThrowError(1237, e);
                }
            }

            output.b(XHm.Y("<{0}:Password Type=\"{1}\">{2}</{0}:Password>", wssePrefix, strType, password));
            output.b(XHm.u("</{0}:UsernameToken>", wssePrefix));
        }

        // Writes the envelope. Without a body id this is the first pass, which builds the
        // security header and calls itself again; the second pass computes the signature value.
        private void BuildMessage(string securityHeader, string headerXml, string bodyXml,
                                  string headerPartId, string bodyPartId)
        {
            // Each pass writes the envelope into a new XHk output: Envelope with xsd, xsi, ds and
            // xenc declarations, a Header with wsu:Id, the security header and header markup, and
            // a Body with wsu:Id and body markup. The written text then replaces inputMessageBody.
            XHk output = new XHk(charset.e(), "");
            soapWriter.T(output.r());
            soapWriter.b("1.0", true, false);
            // roleSecurityStart carries the actor and wraps only the UsernameToken; securityStart,
            // without a role, wraps keys, encrypted references, tokens and the signature.
            string roleSecurityStart = Vm.sU(actor)
                ? XHm.H("<{3}:Security xmlns:{3}=\"{0}\" xmlns:{4}=\"{1}\" {2}:mustUnderstand=\"true\" >", WsseNs, WsuNs, soapEnvPrefix, wssePrefix, wsuPrefix)
                : XHm.H("<{3}:Security xmlns:{3}=\"{0}\" xmlns:{4}=\"{1}\" {2}:mustUnderstand=\"true\" {2}:role=\"" + actor + "\">", WsseNs, WsuNs, soapEnvPrefix, wssePrefix, wsuPrefix);
            string securityStart = XHm.H("<{3}:Security xmlns:{3}=\"{0}\" xmlns:{4}=\"{1}\" {2}:mustUnderstand=\"true\">", WsseNs, WsuNs, soapEnvPrefix, wssePrefix, wsuPrefix);
            string securityEnd = "</" + wssePrefix + ":Security>";
            string envelopeNs = soapVersion == 2 ? Soap12Ns : Soap11Ns;
            soapWriter.Y(soapEnvPrefix + ":Envelope", envelopeNs);
            soapWriter.Y("xmlns:xsd", "", "http://www.w3.org/1999/XMLSchema");
            soapWriter.Y("xmlns:xsi", "", "http://www.w3.org/1999/XMLSchema-instance");
            soapWriter.Y("xmlns:ds", "", "http://www.w3.org/2000/09/xmldsig#");
            soapWriter.Y("xmlns:xenc", "", "http://www.w3.org/2001/04/xmlenc#");
            soapWriter.Y(soapEnvPrefix + ":Header", envelopeNs);

            // Ids made on the first pass are handed to the second call, so both writes carry the
            // same Header and Body ids and the References computed on the first pass still point
            // at them.
            if (Vm.sU(headerPartId))
            {
                headerPartId = XHm.w();
            }

            soapWriter.Y(wsuPrefix + ":Id", WsuNs, headerPartId);
            if (!Vm.sU(securityHeader))
            {
                soapWriter.e(securityHeader);
            }

            // Encrypted header markup passed in replaces headerContent; the Body below works the
            // same with encrypted body markup and bodyContent.
            if (!Vm.sU(headerXml))
            {
                soapWriter.e(headerXml);
            }
            else if (headerContent.a() > 0)
            {
                soapWriter.e(headerContent.e());
            }

            soapWriter.c();
            soapWriter.Y(soapEnvPrefix + ":Body", envelopeNs);
            bool firstPass = false;
            // A missing body id marks the first pass; the recursive call always passes the id, so
            // the recursion stops after one level.
            if (Vm.sU(bodyPartId))
            {
                bodyPartId = XHm.w();
                firstPass = true;
            }

            soapWriter.Y(wsuPrefix + ":Id", WsuNs, bodyPartId);
            if (!Vm.sU(bodyXml))
            {
                soapWriter.e(bodyXml);
            }
            else if (bodyContent.a() > 0)
            {
                soapWriter.e(bodyContent.e());
            }

            soapWriter.c();
            soapWriter.c();
            soapWriter.I();
            inputMessageBody.I();
            output.a(inputMessageBody);
            output.u();
            // The signing certificate is looked up on both passes: the first pass uses it to build
            // references, the second to compute SignatureValue.
            Nu signCert = GetSigningCert();

            // Second pass: if the written security header holds a Signature, SignedInfo is
            // canonicalized from the final text, signed, and the result is inserted in place of
            // the SignatureValue content, then the document is loaded again from the new text.
            if (!firstPass)
            {
                soapDoc.UB();
                soapDoc.tg(true);
                soapDoc.d(inputMessageBody.e());
                LogDebug("WSSE Header:");
                LogDebug(securityHeader);
                string signPath = "/Envelope/Header/Security/Signature";
                if (soapDoc.tR(signPath))
                {
                    // Example: inclusivePrefixes "a" and soapEnvPrefix "soapenv" give "a soapenv
                    // xsd xsi"; this must equal the prefix list written into the Signature on the
                    // first pass, or the receiver's canonical form would differ.
                    string prefixList = (Vm.sU(inclusivePrefixes) ? "" : inclusivePrefixes + " ") + soapEnvPrefix + " xsd xsi";
                    if (!useInclusivePrefixes)
                    {
                        prefixList = "";
                    }

                    string signatureValue = TransformSignature(ExcC14nNs, prefixList, signPath, signatureAlgorithm, signCert);
                    Vp sigValNode = soapDoc.tj(signPath + "/SignatureValue");
                    fg signedMessage = new fg();
                    // The new text joins soapDoc.l(0, sigValNode.atj), the signature value and
                    // soapDoc.l(sigValNode.K, inputMessageBody.a()).
                    signedMessage.N(soapDoc.l(0, sigValNode.atj));
                    signedMessage.b(signatureValue);
                    signedMessage.b(soapDoc.l(sigValNode.K, inputMessageBody.a()));
                    inputMessageBody = signedMessage;
                    soapDoc.UB();
                    soapDoc.tg(true);
                    soapDoc.d(inputMessageBody.e());
                }

                LogInfo("Root Soap:");
                LogInfo(inputMessageBody.e());
                if (bO("OutgoingMessage"))
                {
                    eventListener.w(".oeb", inputMessageBody.e());
                }
            }
            else
            {
                // First pass: the envelope was just written without security data, so the header
                // and Body digests below are taken over it, before any encrypted markup replaces
                // that content on the second pass.
                LogDebug("Raw soap content:");
                LogDebug(inputMessageBody.e());
                // Token lists are cleared so the indexes AddToken yields for this message start at
                // 0 and match signTokenIndex and encryptedKeyTokens.
                tokenIds.Clear();
                tokenValueTypes.Clear();
                tokenValues.Clear();

                string signature = null;
                aB references = new aB();
                int signTokenIndex = -1;

                // Without a signing certificate nothing is referenced or signed, and each
                // attachment gets nr(false).
                if (signCert != null)
                {
                    string c14nAlgo = ExcC14nNs;
                    // The header is referenced only when headerContent.a() is positive, with
                    // prefix list "xsd xsi" unless useInclusivePrefixes is false;
                    // inclusivePrefixes is not added to this list.
                    if (headerContent.a() > 0)
                    {
                        string headerPrefixList = "xsd xsi";
                        if (!useInclusivePrefixes)
                        {
                            headerPrefixList = "";
                        }

                        // headerId from a parsed message comes first; otherwise the Header's own
                        // wsu:Id, headerPartId, is referenced.
                        string refId = Ex();
                        if (Vm.sU(refId))
                        {
                            refId = headerPartId;
                        }

                        string headerDigest = RefDigest(refId, c14nAlgo, headerPrefixList, digestAlgorithm, soapEnvPrefix, envelopeNs);
                        references.Add((object) XHm.w("#" + refId, c14nAlgo, headerPrefixList, digestAlgorithm, headerDigest));
                    }

                    // The Body reference is added whenever a signing certificate exists, so the
                    // signature always covers the Body.
                    string bodyPrefixList = (Vm.sU(inclusivePrefixes) ? "" : inclusivePrefixes + " ") + "xsd xsi";
                    if (!useInclusivePrefixes)
                    {
                        bodyPrefixList = "";
                    }

                    string bodyDigest = RefDigest(bodyPartId, c14nAlgo, bodyPrefixList, digestAlgorithm, soapEnvPrefix, envelopeNs);
                    references.Add((object) XHm.w("#" + bodyPartId, c14nAlgo, bodyPrefixList, digestAlgorithm, bodyDigest));

                    // Only attachments whose V() is true are signed: each is digested with the
                    // name after '#' in digestAlgorithm, referenced as "cid:" plus its id with the
                    // part's own transform T(), and then marked with nr(true).
                    for (int i = 0; i < bodyParts.Q(); i++)
                    {
                        XHS part = (XHS) bodyParts.M(i);
                        if (!part.V())
                        {
                            continue;
                        }

                        fg cid = new fg();
                        part.l(cid);
                        part.nW(Vm.XY(digestAlgorithm, digestAlgorithm.IndexOf("#") + 1));
                        fg partDigest = new fg();
                        try
                        {
                            part.x(charset.e());
                            part.I(partDigest, true, (fg) null);
                        }
                        catch (IOException e)
                        {
                            ThrowError(1224, e);
                        }

                        references.Add((object) XHm.w("cid:" + cid.e(), part.T(), "", digestAlgorithm, Vm.N(partDigest.P())));
                        part.nr(true);
                    }
                }
                else
                {
                    // Clearing nr on each attachment when not signing keeps a flag set for an
                    // earlier message from carrying over.
                    for (int i = 0; i < bodyParts.Q(); i++)
                    {
                        XHS part = (XHS) bodyParts.M(i);
                        part.nr(false);
                    }
                }

                // A Signature element is built only when a reference exists, which here means
                // whenever a signing certificate was found.
                if (references.Q() > 0)
                {
                    string keyInfoId = XHm.w();
                    string strId = "STR-" + XHm.w();
                    string tokenId = "";
                    // With signingKeyInfo 1 the certificate is added as a token, and its index is
                    // kept so the BinarySecurityToken is written just before the Signature that
                    // refers to it by "#" + tokenId.
                    if (signingKeyInfo == 1)
                    {
                        tokenId = XHm.w();
                        AddToken(tokenId, X509v3Type, signCert);
                        signTokenIndex = tokenIds.Q() - 1;
                    }

                    string keyInfo = XHm.U(signingKeyInfo, keyInfoId, strId, wssePrefix, wsuPrefix, signCert, "#" + tokenId, keyInfoOption);
                    string signatureId = XHm.w();
                    string prefixList = (Vm.sU(inclusivePrefixes) ? "" : inclusivePrefixes + " ") + soapEnvPrefix + " xsd xsi";
                    if (!useInclusivePrefixes)
                    {
                        prefixList = "";
                    }

                    signature = XHm.F(signatureId, ExcC14nNs, prefixList, signatureAlgorithm, references, "", keyInfo);
                }

                aB encryptedPartRefs = new aB();
                aB encryptedKeys = new aB();
                aB encryptedKeyTokens = new aB();
                string encryptedHeader = null;
                string encryptedBody = null;

                // Encryption uses one session key from XHm.j for encryptionAlgorithm, shared by
                // the header, the Body and every attachment whose O() is true; key generation
                // failures become 1235.
                if (recipientCerts != null && recipientCerts.Q() > 0)
                {
                    bool encrypted = false;
                    fL sessionKey = new fL();
                    try
                    {
                        XHm.j(encryptionAlgorithm, sessionKey);
                    }
                    catch (Exception e)
                    {
                        ThrowError(1235, e);
                    }

                    // The header is encrypted only when Da() is true and headerContent.a() is
                    // positive; the Body likewise needs DE() and bodyContent.a() to be positive.
                    if (Da() && headerContent.a() > 0)
                    {
                        encryptedHeader = XHm.O(headerContent.e(), encryptionAlgorithm, sessionKey);
                        encrypted = true;
                    }

                    if (DE() && bodyContent.a() > 0)
                    {
                        encryptedBody = XHm.O(bodyContent.e(), encryptionAlgorithm, sessionKey);
                        encrypted = true;
                    }

                    for (int i = 0; i < bodyParts.Q(); i++)
                    {
                        XHS part = (XHS) bodyParts.M(i);
                        if (!part.O())
                        {
                            continue;
                        }

                        try
                        {
                            part.e(sessionKey, encryptionAlgorithm);
                        }
                        catch (IOException e)
                        {
                            ThrowError(1224, e);
                        }

                        encrypted = true;
                    }

                    // When nothing was encrypted, no EncryptedKey is written even if recipients
                    // are set.
                    if (encrypted)
                    {
                        // keyId ties things together: each EncryptedData points at "#" + keyId,
                        // and the EncryptedKey lists every data id in dataRefs.
                        string keyId = XHm.w();
                        aB dataRefs = new aB();
                        if (!Vm.sU(encryptedHeader))
                        {
                            string headerDataId = XHm.w();
                            encryptedHeader = XHm.l(headerDataId, encryptionAlgorithm, "#" + keyId, encryptedHeader, wssePrefix);
                            dataRefs.Add((object) ("#" + headerDataId));
                        }

                        if (!Vm.sU(encryptedBody))
                        {
                            string bodyDataId = XHm.w();
                            encryptedBody = XHm.l(bodyDataId, encryptionAlgorithm, "#" + keyId, encryptedBody, wssePrefix);
                            dataRefs.Add((object) ("#" + bodyDataId));
                        }

                        // Each encrypted attachment gets an EncryptedData that refers to "cid:"
                        // plus its id with the SwA Attachment-Ciphertext-Transform; these go into
                        // the Security header, not into the Body.
                        for (int i = 0; i < bodyParts.Q(); i++)
                        {
                            XHS part = (XHS) bodyParts.M(i);
                            if (!part.O())
                            {
                                continue;
                            }

                            fg cid = new fg();
                            part.l(cid);
                            string partDataId = XHm.w();
                            fg cipher = new fg();
                            part.O(cipher);
                            string encryptedPart = XHm.h(partDataId, encryptionAlgorithm, "#" + keyId, cipher.e(), "cid:" + cid.e(),
                                                         "http://docs.oasis-open.org/wss/oasis-wss-SwAProfile-1.1#Attachment-Ciphertext-Transform", wssePrefix);
                            encryptedPartRefs.Add((object) encryptedPart);
                            dataRefs.Add((object) ("#" + partDataId));
                        }

                        // Only the first recipient certificate wraps the session key, so one
                        // EncryptedKey is written per message.
                        Nu recipient = (Nu) recipientCerts.M(0);
                        fg oaepDigest = new fg();
                        new XQk().d(oaepDigestAlgorithm, oaepDigest);
                        if (oaepDigest.a() == 0)
                        {
                            oaepDigest.N("");
                        }

                        string cipherKey = XHm.Y(sessionKey, keyEncryptionAlgorithm, oaepDigest.e(), mgfAlgorithm, recipient, oaepParams);
                        string strId = "STR-" + XHm.w();
                        string tokenId = "";
                        // With encryptionKeyInfo 1 the recipient certificate is added as a token,
                        // and its index is recorded for the assembly step below.
                        if (encryptionKeyInfo == 1)
                        {
                            tokenId = XHm.w();
                            AddToken(tokenId, X509v3Type, recipient);
                            encryptedKeyTokens.Add((object) (tokenIds.Q() - 1));
                        }

                        string keyInfoId = XHm.w();
                        string keyInfo = XHm.U(encryptionKeyInfo, keyInfoId, strId, wssePrefix, wsuPrefix, recipient, "#" + tokenId, keyInfoOption);
                        string encryptedKey = XHm.H(keyId, keyEncryptionAlgorithm, oaepDigest.e(), mgfAlgorithm, cipherKey, dataRefs, oaepParams, keyInfo);
                        encryptedKeys.Add((object) encryptedKey);
                    }
                }

                // With a UsernameToken requested, DO() must pass the Vm.sU test or 1241 is raised;
                // the token goes into its own Security element with the role attribute.
                fg usernameToken = new fg();
                if (Dq())
                {
                    if (Vm.sU(DO()))
                    {
                        ThrowError(1241, "Password is empty.");
                    }

                    fg token = new fg();
                    WriteUsernameToken(token);
                    if (token.a() > 0)
                    {
                        usernameToken.b(roleSecurityStart);
                        usernameToken.b(token.e());
                        usernameToken.b(securityEnd);
                    }
                }

                // Order inside the Security element: for each EncryptedKey, its
                // BinarySecurityToken when one was recorded, then the key; then the encrypted
                // attachment references; then the signer's token and the Signature.
                fg security = new fg();
                bool hasSecurityContent = false;
                security.b(securityStart);
                for (int i = 0; i < encryptedKeys.Q(); i++)
                {
                    // encryptedKeyTokens holds at most one index, so for the single EncryptedKey,
                    // i of 0 selects the recorded token.
                    if (encryptedKeyTokens.Q() > 0)
                    {
                        int tokenIndex = 0;
                        if (i < encryptedKeyTokens.Q())
                        {
                            tokenIndex = (int) encryptedKeyTokens.M(i);
                        }

                        if (tokenIndex >= 0 && tokenIndex < tokenIds.Q())
                        {
                            security.b(XHm.W((string) tokenIds.M(tokenIndex), wssePrefix, wsuPrefix, Base64BinaryType,
                                             (string) tokenValueTypes.M(tokenIndex), (string) tokenValues.M(tokenIndex)));
                        }
                    }

                    security.b(encryptedKeys.M(i).ToString());
                    hasSecurityContent = true;
                }

                for (int i = 0; i < encryptedPartRefs.Q(); i++)
                {
                    security.b(encryptedPartRefs.M(i).ToString());
                    hasSecurityContent = true;
                }

                if (!Vm.sU(signature))
                {
                    if (signTokenIndex >= 0 && signTokenIndex < tokenIds.Q())
                    {
                        security.b(XHm.W((string) tokenIds.M(signTokenIndex), wssePrefix, wsuPrefix, Base64BinaryType,
                                         (string) tokenValueTypes.M(signTokenIndex), (string) tokenValues.M(signTokenIndex)));
                    }

                    security.b(signature);
                    hasSecurityContent = true;
                }

                // When none of those parts were added, security.I() is applied before the
                // UsernameToken block is appended to it.
                security.b(securityEnd);
                if (!hasSecurityContent)
                {
                    security.I();
                }

                security.b(usernameToken.e());
                // The second pass receives the finished security XML, the encrypted header and
                // body, and the ids from the first pass.
                BuildMessage(security.ToString(), encryptedHeader, encryptedBody, headerPartId, bodyPartId);
            }
        }

        /// <summary>
        /// Adds one entry to each of the three token lists so their indexes stay aligned; the value
        /// is derived from cert.sR() through Vm.c and Vm.UW.
        /// </summary>
        private void AddToken(string tokenId, string valueType, Nu cert)
        {
            tokenIds.Add((object) tokenId);
            tokenValueTypes.Add((object) valueType);
            tokenValues.Add((object) Vm.UW(Vm.c(cert.sR(), false)));
        }

        /// <summary>
        /// Prepares an outgoing multipart message: a new root id from XHm.w() and, if none is set,
        /// a boundary of "NSMIMEBoundary_" plus an XHm.w() value. A Content-Type naming the
        /// boundary, type application/soap+xml and start "&lt;id&gt;" is appended to headers and
        /// copied into messageHeaders. Call this before DD or DG, which use both values.
        /// </summary>
        public void bP(fg headers)
        {
            bodyPartID.N(XHm.w());
            if (soapBoundary.a() == 0)
            {
                soapBoundary.N("NSMIMEBoundary_" + XHm.w());
            }

            headers.b("Content-Type: multipart/related; boundary=\"");
            headers.b(soapBoundary.e());
            headers.b("\"; type=\"application/soap+xml\"; start=\"<");
            headers.b(bodyPartID.e());
            headers.b(">\"");
            messageHeaders.bb(headers);
        }

        /// <summary>
        /// Builds the envelope with BuildMessage, stores it in the root part and writes the whole
        /// multipart body to outputStream: root part first, then each attachment in bodyParts.
        /// </summary>
        public void DD()
        {
            if (bodyPart == null)
            {
                bodyPart = new XHS();
                bodyPart.x(charset.e());
            }

            // The root Content-ID is the bodyPartID in angle brackets, matching the start
            // parameter written by bP.
            bodyPart.r("<" + bodyPartID.e() + ">");
            bodyPart.a("application/soap+xml; charset=UTF-8");
            bodyPart.nv(4);
            BuildMessage(null, null, null, null, null);
            bodyPart.M(inputMessageBody.P());

            // With boundary "B" the output is "--B", fm.H, the part and fm.H for every part, then
            // "--B--" and fm.H.
            string boundary = "--" + soapBoundary.e();
            pX stream = outputStream;
            // With "Outgoing" enabled in bO, writing goes through an XHg built with the listener,
            // the ".out" tag and the message headers.
            if (bO("Outgoing"))
            {
                stream = new XHg(stream, eventListener, ".out", messageHeaders.e());
            }

            stream.LX(Vm.UG(boundary));
            stream.LX(fm.H);
            bodyPart.x(charset.e());
            bodyPart.np(stream);
            stream.LX(fm.H);
            for (int i = 0; i < bodyParts.Q(); i++)
            {
                XHS part = (XHS) bodyParts.M(i);
                stream.LX(Vm.UG(boundary));
                stream.LX(fm.H);
                part.x(charset.e());
                part.np(stream);
                stream.LX(fm.H);
            }

            stream.LX(Vm.UG(boundary));
            stream.LX(Vm.UG("--"));
            stream.LX(fm.H);
        }

        /// <summary>
        /// Prepares the root part and envelope as DD does, but instead of writing returns an XHC
        /// stream built on this instance, wrapped in an Op when "Outgoing" is enabled.
        /// </summary>
        public pX DG()
        {
            if (bodyPart == null)
            {
                bodyPart = new XHS();
                bodyPart.x(charset.e());
            }

            bodyPart.r("<" + bodyPartID.e() + ">");
            bodyPart.a("application/soap+xml; charset=UTF-8");
            bodyPart.nv(4);
            BuildMessage(null, null, null, null, null);
            bodyPart.M(inputMessageBody.P());

            if (bO("Outgoing"))
            {
                return new Op(new XHC(this), eventListener, ".out", messageHeaders.e());
            }

            return new XHC(this);
        }

        /// <summary>
        /// Matching is by substring without regard to case: logTypes "IncomingMessage" enables both
        /// "Incoming" and "IncomingMessage", and any logTypes containing "all" enables every type;
        /// with no listener the answer is always false.
        /// </summary>
        public bool bO(string type)
        {
            if (eventListener == null)
            {
                return false;
            }

            return logTypes.ToLower().IndexOf("all".ToLower()) != -1
                   || logTypes.ToLower().IndexOf(type.ToLower()) != -1;
        }

        public void bD(string prefixes)
        {
            inclusivePrefixes = prefixes;
        }

        public void bS(int level)
        {
            logLevel = level;
        }

        public bool DK()
        {
            return wasVerified;
        }

        public bool Du()
        {
            return wasDecrypted;
        }

        public XHS Ds()
        {
            return bodyPart;
        }

        public void bg(XHS part)
        {
            bodyPart = part;
        }

        public string DH()
        {
            return wssUserName;
        }

        public void bA(string userName)
        {
            wssUserName = userName;
        }

        public string DO()
        {
            return wssPassword;
        }

        public void bu(string password)
        {
            wssPassword = password;
        }

        public void bV(string value)
        {
            actor = value;
        }

        public bool Dq()
        {
            return useUsernameToken;
        }

        public void bZ(bool value)
        {
            useUsernameToken = value;
        }

        public void iX(int type)
        {
            passwordType = type;
        }

        public void ib(bool value)
        {
            useNonce = value;
        }

        /// <summary>
        /// Debug lines are kept only at logLevel 2 or higher; they go to the listener when "log" is
        /// enabled and to the owner through Log either way.
        /// </summary>
        private void LogDebug(string message)
        {
            if (logLevel < 2)
            {
                return;
            }

            if (bO("log"))
            {
                eventListener.w(".log", "[DEBUG]" + message + "\r\n");
            }

            Log("DEBUG", message);
        }

        /// <summary>
        /// Info lines need logLevel 1 or higher; at the starting level of 1 info and error lines
        /// are kept and debug lines are dropped.
        /// </summary>
        private void LogInfo(string message)
        {
            if (logLevel < 1)
            {
                return;
            }

            if (bO("log"))
            {
                eventListener.w(".log", "[INFO]" + message + "\r\n");
            }

            Log("INFO", message);
        }

        /// <summary>
        /// Error lines are kept for any logLevel from 0 up.
        /// </summary>
        private void LogError(string message)
        {
            if (logLevel < 0)
            {
                return;
            }

            if (bO("log"))
            {
                eventListener.w(".log", "[ERROR]" + message + "\r\n");
            }

            Log("ERROR", message);
        }

        /// <summary>
        /// Reads the stream in blocks of up to 3072 bytes while ER() stays positive and logs the
        /// collected text at error level; a null stream logs "".
        /// </summary>
        private void LogStream(pX stream)
        {
            if (logLevel < 0)
            {
                return;
            }

            string str = "";
            if (stream != null)
            {
                byte[] buffer = new byte[3072];
                do
                {
                    int count = stream.Lv(buffer);
                    if (count <= 0)
                    {
                        break;
                    }

                    str += Vm.N(buffer);
                } while (stream.ER() > 0);
            }

            if (bO("log"))
            {
                eventListener.w(".log", "[ERROR]\r\n" + str + "\r\n");
            }

            Log("ERROR", str);
        }

        /// <summary>
        /// Always throws: the message is logged at error level first, then a VC with the code is
        /// thrown, so code after a call never runs.
        /// </summary>
        private void ThrowError(int errorCode, string errorMessage)
        {
            LogError(errorMessage);
            throw new VC(errorCode, errorMessage);
        }

        /// <summary>
        /// Only the exception's Message is kept; the original exception does not travel with the VC
        /// thrown.
        /// </summary>
        private void ThrowError(int errorCode, Exception e)
        {
            ThrowError(errorCode, e.Message);
        }

        /// <summary>
        /// Logs "Error[code]: message" at info level, e.g. "Error[1225]: Cannot find root part.",
        /// then passes the code and message to FireError.
        /// </summary>
        public void a(int code, string message)
        {
            fg text = new fg();
            text.N("Error[");
            text.M(code);
            text.b("]: ");
            text.b(message);
            LogInfo(text.e());
            FireError(code, message);
        }

        /// <summary>
        /// Returns the KeyIdentifier text from KeyInfo after Vm.G and XQC.T, or "" when KeyInfo or
        /// KeyIdentifier is absent; unlike the Reference lookups, the 1.1 namespace is tried before
        /// 1.0.
        /// </summary>
        private string GetKeyIdentifier(Vp keyInfoElement)
        {
            string encKeyValue = "";
            if (keyInfoElement == null)
            {
                return encKeyValue;
            }

            Vp keyIdentifier = XHm.Q(keyInfoElement, "KeyIdentifier", Wsse11Ns);
            if (keyIdentifier == null)
            {
                keyIdentifier = XHm.Q(keyInfoElement, "KeyIdentifier", WsseNs);
            }

            if (keyIdentifier == null)
            {
                return encKeyValue;
            }

            string keyEncValue = keyIdentifier.N();
            string encodingType = XHm.c(keyIdentifier, "EncodingType");
            // Only Base64Binary encoding is accepted; an EncodingType attribute that differs in
            // any way raises 1244.
            if (!encodingType.Equals(Base64BinaryType))
            {
                ThrowError(1244, "KeyIdentifier encoding type not supported:" + encodingType);
            }

            fg keyValue = new fg();
            byte[] bytes = Vm.G(keyEncValue);
            XQC.T(bytes, bytes.Length, keyValue);
            return keyValue.e();
        }

        /// <summary>
        /// Turns a wsse:Reference (1.0 namespace only) into a certificate built from the matching
        /// BinarySecurityToken collected by Ec, and returns null when KeyInfo has no Reference.
        /// </summary>
        private Nu GetReferencedCert(Vp keyInfoElement)
        {
            Vp keyReference = XHm.Q(keyInfoElement, "Reference", WsseNs);
            if (keyReference == null)
            {
                return null;
            }

            string uri = XHm.c(keyReference, "URI");
            string type = XHm.c(keyReference, "ValueType");
            // Only local "#id" URIs are accepted, so a URI such as "cid:x" raises 1238.
            if (!uri.StartsWith("#"))
            {
                ThrowError(1238, "The key reference URI is not supported: " + uri);
            }

            if (!(Vm.sU(type) || X509v3Type.Equals(type)))
            {
                ThrowError(1238, "The key reference type is not supported: " + type);
            }

            string tokenValue = null;
            string tokenValueType = "";
            string keyRefId = Vm.XY(uri, 1);
            // For URI "#cert1" the id compared with tokenIds starts at index 1 of the URI; the
            // first token with that id wins.
            for (int i = 0; i < tokenIds.Q(); i++)
            {
                if (tokenIds.M(i).Equals((object) keyRefId))
                {
                    tokenValue = (string) tokenValues.M(i);
                    tokenValueType = (string) tokenValueTypes.M(i);
                    break;
                }
            }

            if (Vm.sU(tokenValue))
            {
                ThrowError(1238, "Cannot find the binary token for id: " + keyRefId);
            }

            if (!(Vm.sU(tokenValueType) || X509v3Type.Equals(tokenValueType)))
            {
                ThrowError(1238, "The key reference type is not supported: " + tokenValueType);
            }

            // The Reference ValueType and the token ValueType must agree when both are given, and
            // at least one of them must be given, otherwise 1238 is raised.
            if (!(Vm.sU(type) || type.Equals(tokenValueType)))
            {
                ThrowError(1238, "The binary token value type is not correct, expected:" + type + ", but was: " + tokenValueType);
            }

            if (Vm.sU(type) && Vm.sU(tokenValueType))
            {
                ThrowError(1238, "The key reference type is not specified.");
            }

            Nu cert = new Nu(Vm.G(tokenValue));
            return cert;
        }

        /// <summary>
        /// Sends the issuer, serial, encryption method and key identifier of the EncryptedKey at
        /// keyIndex to owner.Lm. When its KeyInfo references a BinarySecurityToken, that
        /// certificate's issuer and serial replace the X509IssuerName and X509SerialNumber values.
        /// </summary>
        private void RequestDecryptionCert(int keyIndex, string encryptionMethod)
        {
            Vp encryptedKeyNode = soapDoc.tj(encryptedKeyPaths.M(keyIndex).ToString());
            Vp keyInfo = XHm.Q(encryptedKeyNode, "KeyInfo", DsigNs);
            LogDebug("Recipient Key info:");
            LogDebug(soapDoc.l(keyInfo.ati, keyInfo.t));
            // Unlike RequestSignerCert, the certificate found here is never stored; certificate
            // has to be set by the caller or by the owner in response.
            Nu cert = GetReferencedCert(keyInfo);
            if (owner != null)
            {
                string issuer = XHm.a(keyInfo, "X509IssuerName", DsigNs);
                string serial = XHm.a(keyInfo, "X509SerialNumber", DsigNs);
                if (cert != null)
                {
                    issuer = cert.se();
                    serial = cert.Rs();
                }

                owner.Lm(issuer, serial, encryptionMethod, GetKeyIdentifier(keyInfo));
            }
        }

        /// <summary>
        /// Reports the signer's issuer, serial and key identifier to owner.LK and, only when
        /// signerCert is still null, stores the certificate from a referenced token, which may
        /// itself be null.
        /// </summary>
        private void RequestSignerCert(Vp keyInfoElement)
        {
            LogDebug("Signer Key info:");
            LogDebug(soapDoc.l(keyInfoElement.ati, keyInfoElement.t));
            Nu cert = GetReferencedCert(keyInfoElement);
            if (owner != null)
            {
                string issuer = XHm.a(keyInfoElement, "X509IssuerName", DsigNs);
                string serial = XHm.a(keyInfoElement, "X509SerialNumber", DsigNs);
                if (cert != null)
                {
                    issuer = cert.se();
                    serial = cert.Rs();
                }

                owner.LK(issuer, serial, GetKeyIdentifier(keyInfoElement));
                // This check runs after the callback, so a signer certificate set by the owner
                // during LK is kept.
                if (H() == null)
                {
                    T(cert);
                }
            }
        }

        /// <summary>
        /// Without an owner nothing is written into accepted, so accepted[0] stays false.
        /// </summary>
        private void AuthenticateUser(string username, string[] passwords, string passwordTypeValue, bool[] accepted)
        {
            if (owner != null)
            {
                owner.LL(username, passwords, passwordTypeValue, accepted);
            }
        }

        /// <summary>
        /// Only the owner receives these lines; the listener copy is sent by the LogDebug, LogInfo,
        /// LogError and LogStream helpers themselves.
        /// </summary>
        private void Log(string level, string message)
        {
            if (owner != null)
            {
                owner.Lz(level, message);
            }
        }
    }
}
