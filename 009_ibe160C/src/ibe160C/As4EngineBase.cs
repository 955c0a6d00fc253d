/*
 * Holds the shared state and logic for building and reading AS4 (ebMS 3.0) messages, with
 * configuration and per-message values kept in fields that getters, setters and the string-keyed
 * setting dispatcher cs read and write. Sending runs through j, which writes the ebMS Messaging
 * header with BuildUserMessage, WriteSignalMessage and an optional pull request, then returns a
 * new IEK carrying that header, the MIME parts and every security setting. Receiving is split in
 * two. sp reads the raw message through ctj and parses the Messaging header into the fields. so
 * then checks duplicates, verifies and calls sq to extract payloads, record message ids and build
 * a receipt. The stage counter M (0 reset, 1 header read, 2 parsed, 3 receipt created) keeps so
 * and the receipt step from running twice, and Eh resets it along with the rest of the state; AC
 * checks an incoming receipt against the original message, which Ah can store in
 * AsyncReceiptInfoDir beforehand.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Text;
using System.Windows.Forms;
using System.Resources;
using nsoftware.InEDI;
#pragma warning disable 1692, 1591

namespace ibe160C {
/// <summary>
/// The base class for the EDIIntegrator family of components.
/// </summary>
internal abstract class As4EngineBase : HttpClientBase, Ifn, Ifr
{
    //Default Configuration Settings
    private string componentName = "";
    /// <summary>
    /// Directory where Ah saves each outgoing message as "&lt;MessageId&gt;.msg" and where AC looks
    /// it up by the receipt's RefToMessageId when no original message is set; DeleteOriginalMessage
    /// removes the file once a receipt passes. The file helpers below return early or do nothing
    /// while this is empty.
    /// </summary>
    private string asyncReceiptInfoDir = "";
    /// <summary>
    /// Target directory for extracted payloads in sq when a part has no output stream of its own;
    /// read through GetIncomingDirectory and set through SetIncomingDirectory.
    /// </summary>
    private string dataDirectory = "";
    /// <summary>
    /// Value 1 makes BuildUserMessage mark parts for gzip and add a CompressionType property;
    /// SetProfile sets it to 1 for profiles 1 and 2, and Eh puts it back to 0.
    /// </summary>
    private int compressionMode = 0;
    /// <summary>
    /// Consulted only while compression is on: when false, parts for which IEm.Xa reports true on
    /// their MIME type are sent uncompressed.
    /// </summary>
    private bool compressXmlPayloads = true;
    private string contentEncryptionAlgorithm = "AES128GCM";
    /// <summary>
    /// Kept in its full URI form; AJ maps the short names RSA-v1.5, RSA-OAEP and RSA-OAEP-XMLENC11
    /// onto their URIs and stores any other value as given.
    /// </summary>
    private string keyEncryptionAlgorithm = "http://www.w3.org/2001/04/xmlenc#rsa-oaep-mgf1p";
    private string rsaHashAlgorithm = "SHA256";
    private string referenceHashAlgorithm = "SHA256";
    private string mgf1HashAlgorithm = "SHA256";
    private string oaepParams = "";
    /// <summary>
    /// When true, so rejects a message whose id marker file already exists in the log directory and
    /// sq asks for those markers to be created; it requires a log directory, and SetProfile turns
    /// it on for profile 1.
    /// </summary>
    private bool detectDuplicates = false;
    /// <summary>
    /// Text placed after "@" in every id produced by NewMessageId and NewContentId; Eh does not
    /// reset it.
    /// </summary>
    private string idRight = "nsoftware";
    /// <summary>
    /// Namespace prefixes used when writing the envelope and Messaging header; ParseMessagingHeader
    /// overwrites both with the prefixes of a received message, and j restores "soapenv" when the
    /// SOAP prefix has been cleared.
    /// </summary>
    private string soapPrefix = "soapenv";
    private string ebPrefix = "eb3";
    
    //Base Fields
    protected internal int receiptReplyMode = 0;
    /// <summary>
    /// Profile chosen through SetProfile and limited to 0, 1 or 2; BuildUserMessage checks for 1 to
    /// leave out RefToMessageId, write an empty ConversationId and force all payloads into
    /// attachments.
    /// </summary>
    protected internal int cse = 0;
    /// <summary>
    /// W holds the UserMessage id returned by GetMessageId. a is set true only by Ih; while it is
    /// true BuildUserMessage sends W instead of generating an id and SetMessageId does not move the
    /// log files. ParseUserMessage clears a before storing a received id.
    /// </summary>
    protected internal string W = "";
    /// <summary>
    /// csf copies the received MessageId, f holds the received Timestamp and csg the
    /// RefToMessageId; ParseUserMessage fills all three and ResetUserMessage and Eh clear them.
    /// </summary>
    protected internal string csf = "";
    protected internal string f = "";
    protected internal string csg = "";
    protected internal bool a = false;
    /// <summary>
    /// csh and csi are the id and timestamp of the pull request signal, generated in j or taken
    /// from a received SignalMessage; so and sq also check csh for duplicates.
    /// </summary>
    protected internal string csh = "";
    protected internal string csi = "";
    /// <summary>
    /// csj, R, csk, csl, csm and L are the pull request's RefToMessageId, ConversationId,
    /// AgreementRef, Service, Service type and Action; j writes them into an outgoing PullRequest
    /// and ParsePullRequest fills them from a received one.
    /// </summary>
    protected internal string csj = "";
    protected internal string R = "";
    protected internal string csk = "";
    protected internal string csl = "";
    protected internal string csm = "";
    protected internal string L = "";
    /// <summary>
    /// t and z are the receipt signal's id and timestamp, Nd and NN those of the error signal; j
    /// generates them when sending, ParseSignalMessage fills them when receiving, and QX clears all
    /// four before each header parse.
    /// </summary>
    protected internal string t = "";
    protected internal string z = "";
    protected internal string Nd = "";
    /// <summary>
    /// NH holds the original SOAP message a receipt is checked against and Nm its UserMessage id;
    /// SetOriginalSOAPMessage fills both, and AC can reload them from AsyncReceiptInfoDir.
    /// </summary>
    protected internal string NN = "";
    protected internal string NH = "";
    protected internal string Nm = "";
    /// <summary>
    /// g is built with true and csn with false; BuildUserMessage requires each of them to hold at
    /// least one party id and a role, and ParseUserMessage fills them from From and To.
    /// </summary>
    protected internal IvJ g = new IvJ(true);
    protected internal IvJ csn = new IvJ(false);
    /// <summary>
    /// NG, NS and Nb are the AgreementRef value, its type and its pmode attribute; Nv, Ne, No and
    /// Nu the Service, its type, the Action and the ConversationId of the UserMessage.
    /// </summary>
    protected internal string NG = "";
    protected internal string NS = "";
    protected internal string Nb = "";
    protected internal string Nv = "";
    protected internal string Ne = "";
    protected internal string No = "";
    protected internal string Nu = "";
    /// <summary>
    /// Written as the mpc attribute of outgoing UserMessage and PullRequest elements, compared
    /// against a received UserMessage, and replaced by the mpc of a received PullRequest.
    /// </summary>
    protected internal string NQ = "";
    /// <summary>
    /// cso collects message properties (IvC), csp the payload parts (IvE) and O the error entries
    /// (Ivu) in both directions; Cs prunes O before j writes an error signal.
    /// </summary>
    protected internal EngineArrayList cso = new EngineArrayList();
    protected internal EngineArrayList csp = new EngineArrayList();
    protected internal EngineArrayList O = new EngineArrayList();
    /// <summary>
    /// J is the receipt built by BuildReceipt and returned by GetReceipt; csq is replaced by cO for
    /// every Receipt found in an incoming SignalMessage, so the last one read is kept.
    /// </summary>
    protected internal Ivn J = new Ivn();
    protected internal Ivn csq = new Ivn();
    /// <summary>
    /// When true, sp and so close csx after use and clear both csx and this flag.
    /// </summary>
    protected internal bool csr = false;
    private CertificateObject certificate = null;
    private string signatureAlgorithm = "SHA256";
    private CertificateObject partyCertificate = null;
    private CertificateObject signerCertificate = null;
    private EngineArrayList additionalItems = new EngineArrayList();
    private bool hasUserMessage = false;
    private bool closeStreamAfterProcessing = true;
    private string logOptions = "all";
    /// <summary>
    /// Log object shared with ctj; m appends ".log" entries through it, and the log directory and
    /// file name are read from it.
    /// </summary>
    protected internal Ivd X = null;
    private int logLevel = 1;
    /// <summary>
    /// Stream of the incoming message, created by AA from a non-empty byte array and handed to ctj
    /// in sp.
    /// </summary>
    protected internal EngineStream csx = null;
    private byte[] inputData = um.X;
    /// <summary>
    /// MIME headers of the incoming message as a list; Af fills it from a header string and sN
    /// renders it back for ctj.
    /// </summary>
    protected internal EngineArrayList csz = new EngineArrayList();
    /// <summary>
    /// Backing values of the BufferRequest, UseStatusCodeOnly and WarnOnReceiptFailure settings;
    /// within this class only cs reads or writes them, and Eh leaves them unchanged.
    /// </summary>
    protected internal bool cta = true;
    protected internal bool ctb = false;
    protected internal bool ctc = false;
    /// <summary>
    /// Value of the TempPath setting; it is passed to ctj, to every IEK built in j and to every
    /// MIME part created for a payload.
    /// </summary>
    protected internal string Nf = "";
    private bool requireEncryption = false;
    private bool requireSignature = false;
    private string password = "";
    private int passwordType = 0;
    private string userName = "";
    private bool useNonce = true;
    private string filenameProperty = "";
    private int messageType = 0;
    private bool attachXmlFiles = true;
    private bool allowWarnings = false;
    /// <summary>
    /// sp sets 1 after the header is read, so sets 2 before extracting payloads, and the receipt
    /// builder sets 3; so returns early from 2 on and the receipt builder from 3 on.
    /// </summary>
    protected internal int M = 0;
    /// <summary>
    /// ctj reads and verifies the incoming message; ctk keeps a 1201 error from the first header
    /// parse so that so can parse the header again after ctj.pM() has run.
    /// </summary>
    protected internal IEK ctj = null;
    protected internal EdiEngineException ctk = null;
    private int signingSecurityTokenFormat = 0;
    private int encryptionSecurityTokenFormat = 0;
    private bool buildInclusiveNamespaces = true;
    private bool transformReceipt = true;
    private bool normalizeIssuerSubject = true;
    private bool forceSigningCert = false;
    private bool quoteFilename = true;
    private EngineArrayList wsseHeaderPayloadNodes = new EngineArrayList();
    /// <summary>
    /// Handed to each outgoing MIME part and to the IEK built by j; set through the
    /// ContentTransferEncoding setting.
    /// </summary>
    private int contentTransferEncoding = 4;
    /// <summary>
    /// Sent to ctj in so together with verifySignerCertChain; the SignerCACert setting appends a
    /// value that starts with "+" and replaces the list for any other value.
    /// </summary>
    private EngineArrayList signerCACerts = new EngineArrayList();
    private bool verifySignerCertChain = false;
    /// <summary>
    /// Entries of the form "DebugSymmetricKey=..." that sp replays into ctj.Config after resetting
    /// ctj; Eh clears them.
    /// </summary>
    private EngineArrayList debugSettings = new EngineArrayList();

    /// <summary>
    /// X is created before ctj because ctj receives it through fE; the name given here appears in
    /// the user agent string and as the "[name]" tag of every line m sends to the Eh hook.
    /// </summary>
    public As4EngineBase(string name, object owner, object context) : base(owner, context)
    {
        componentName = name;
        X = new Ivd(this);
        ctj = new IEK(this, context);
        ctj.fE(X);
        ky("1.1");
        SetUserAgent("EDI Integrator " + name + " Component - www.nsoftware.com");
        cse = 0;
        ebPrefix = "eb3";
        soapPrefix = "soapenv";
    }

  /**
   * <summary>Gets the value of the ContentTransferEncoding setting.</summary>
   **/
    public int x()
    {
        return contentTransferEncoding;
    }
    public void b(int value)
    {
        contentTransferEncoding = value;
    }
  /**
   * <summary>Gets the value of the PullRefToMessageId property.</summary>
   **/
    public string e()
    {
        return csj;
    }
    public void A(string value)
    {
        csj = value;
    }
  /**
   * <summary>Gets the value of the PullConversationId property.</summary>
   **/
    public string C()
    {
        return R;
    }
    public void v(string value)
    {
        R = value;
    }
  /**
   * <summary>Gets the value of the PullAgreementRef property.</summary>
   **/
    public string w()
    {
        return csk;
    }
    public void l(string value)
    {
        csk = value;
    }
  /**
   * <summary>Gets the value of the PullService property.</summary>
   **/
    public string F()
    {
        return csl;
    }
    public void C(string value)
    {
        csl = value;
    }
  /**
   * <summary>Gets the value of the PullServiceType property.</summary>
   **/
    public string y()
    {
        return csm;
    }
    public void n(string value)
    {
        csm = value;
    }
  /**
   * <summary>Gets the value of the PullAction property.</summary>
   **/
    public string v()
    {
        return L;
    }
    public void w(string value)
    {
        L = value;
    }
  /**
   * <summary>Gets the number of elements in WsseHeaderPayloadNode.</summary>
   **/
    public int r()
    {
        // q resizes the list, so the count must be set before y can store a value at a new index.
        return wsseHeaderPayloadNodes.j();
    }
    public void q(int count)
    {
        wsseHeaderPayloadNodes.U(count);
    }
  /**
   * <summary>Gets the value of element i in WsseHeaderPayloadNode.</summary>
   **/
    public string P(int index)
    {
        // Out-of-range reads return "" rather than throwing, and y likewise ignores writes outside
        // 0 to count minus one.
        if (index < 0 || index >= wsseHeaderPayloadNodes.j())
        {
            return "";
        } else
        {
            return (String) wsseHeaderPayloadNodes.T(index);
        }
    }
    public void y(int index, string value)
    {
        if (index < 0 || index >= wsseHeaderPayloadNodes.j())
        {
            return;
        } else
        {
            wsseHeaderPayloadNodes.x(value, index);
        }
    }
  /**
   * <summary>Gets the value of the QuoteFilename property.</summary>
   **/
    public bool q()
    {
        return quoteFilename;
    }
    public void x(bool value)
    {
        quoteFilename = value;
    }
  /**
   * <summary>Gets the value of the normalizeIssuerSubject property.</summary>
   **/
    public bool o()
    {
        return normalizeIssuerSubject;
    }
    public void m(bool value)
    {
        normalizeIssuerSubject = value;
    }
  /**
   * <summary>Gets the value of the TransformReceipt property.</summary>
   **/
    public bool K()
    {
        return transformReceipt;
    }
    public void K(bool value)
    {
        transformReceipt = value;
    }
  /**
   * <summary>Gets the value of the BuildInclusiveNamespaces property.</summary>
   **/
    public bool H()
    {
        return buildInclusiveNamespaces;
    }
    public void r(bool value)
    {
        buildInclusiveNamespaces = value;
    }
  /**
   * <summary>Gets the value of the SigningSecurityTokenFormat property.</summary>
   **/
    public int T()
    {
        return signingSecurityTokenFormat;
    }
    public void S(int value)
    {
        signingSecurityTokenFormat = value;
    }
  /**
   * <summary>Gets the value of the EncryptionSecurityTokenFormat property.</summary>
   **/
    public int Z()
    {
        return encryptionSecurityTokenFormat;
    }
    public void d(int value)
    {
        encryptionSecurityTokenFormat = value;
    }
  /**
   * <summary>Gets the value of the LogOptions property.</summary>
   **/
    public string ex()
    {
        return logOptions;
    }
    /// <summary>
    /// Forwards the new options to ctj when it exists; cs lowercases the text before calling this.
    /// </summary>
    public void Ib(string value)
    {
        logOptions = value;
        if (ctj != null)
        {
            ctj.fY(value);
        }
    }
    /// <summary>
    /// Returns X.o() as text; SetMessageId and RefreshLogDirectoryForFrom search it, together with
    /// X.x(), for the %messageid% and %as4from% placeholders.
    /// </summary>
    public string ee()
    {
        return Convert.ToString(X.o());
    }
    public void SetAsyncReceiptInfoDir(string value)
    {
        asyncReceiptInfoDir = value;
    }
    public string GetAsyncReceiptInfoDir()
    {
        return asyncReceiptInfoDir;
    }
    public void SetMPC(string value)
    {
        NQ = value;
    }
    public string GetMPC()
    {
        return NQ;
    }
    public int GetCompressionFormat()
    {
        return compressionMode;
    }
    public void SetCompressionFormat(int value)
    {
        compressionMode = value;
    }
  /**
   * <summary>Gets the value of the ContentEncryptionAlgorithm property.</summary>
   **/
    public string GetEncryptionAlgorithm()
    {
        return contentEncryptionAlgorithm;
    }
    public void SetEncryptionAlgorithm(string value)
    {
        contentEncryptionAlgorithm = value;
    }
    public void Il(string value)
    {
        rsaHashAlgorithm = value;
    }
  /**
   * <summary>Gets the value of the RSAHashAlgorithm property.</summary>
   **/
    public string eL()
    {
        return this.rsaHashAlgorithm;
    }
    public string eM()
    {
        return this.mgf1HashAlgorithm;
    }
    public void IE(string value)
    {
        mgf1HashAlgorithm = value;
    }
    public void Iu(string value)
    {
        oaepParams = value;
    }
  /**
   * <summary>Gets the value of the OAEPParams property.</summary>
   **/
    public string eB()
    {
        return this.oaepParams;
    }
    /// <summary>
    /// Returns the live list rather than a copy of it; j passes it to the message through fx when
    /// it has entries, and BuildUserMessage sets XL on each MIME part while it is non-empty.
    /// </summary>
    public EngineArrayList GetRecipientCerts()
    {
        return this.additionalItems;
    }
    /// <summary>
    /// Three certificates are kept apart: this one goes to IEK.Sx, the party certificate from
    /// GetCertificate goes to d and the signer certificate to Z, both in j and on ctj in so.
    /// </summary>
    public CertificateObject GetSigningCert()
    {
        return certificate;
    }
    public void SetSigningCert(CertificateObject value)
    {
        certificate = value;
    }
    public string GetOriginalSOAPMessage()
    {
        return this.NH;
    }
    /// <summary>
    /// Parses the message and, when a UserMessage MessageId is present, stores it as the original
    /// id as well; if it is absent the previous id is kept. The paths are written without namespace
    /// prefixes.
    /// </summary>
    public void SetOriginalSOAPMessage(string value)
    {
        NH = value;
        XmlDocumentReader parser = new XmlDocumentReader(null, GetSyncRoot());
        parser.Qr(true);
        parser.Qe(NH);
        if (parser.QY("/Envelope/Header/Messaging/UserMessage/MessageInfo/MessageId"))
        {
            parser.QD("/Envelope/Header/Messaging/UserMessage/MessageInfo/MessageId");
            this.SetOriginalSOAPMessageId(parser.ox());
        }
    }
    public string GetOriginalSOAPMessageId()
    {
        return this.Nm;
    }
    public void SetOriginalSOAPMessageId(string value)
    {
        Nm = value;
    }
    public int GetReceiptReplyMode()
    {
        return this.receiptReplyMode;
    }
    public void SetReceiptReplyMode(int value)
    {
        receiptReplyMode = value;
    }
  /**
   * <summary>Gets the AS4From party.</summary>
   **/
    public IvJ GetAS4From()
    {
        return this.g;
    }
    public void SetAS4From(IvJ value)
    {
        this.g = value;
    }
    public IvJ GetAS4To()
    {
        return this.csn;
    }
    public void SetAS4To(IvJ value)
    {
        this.csn = value;
    }
    public CertificateObject GetCertificate()
    {
        return partyCertificate;
    }
    public void SetCertificate(CertificateObject value)
    {
        partyCertificate = value;
    }
  /**
   * <summary>Gets the value of the ConversationId property.</summary>
   **/
    public string GetConversationId()
    {
        return Nu;
    }
    public void SetConversationId(string value)
    {
        Nu = value;
    }
  /**
   * <summary>Sets the value of the Profile property.</summary>
   **/
    public void SetProfile(int profile)
    {
        // Only 0, 1 or 2 are accepted; anything else throws 1219 before cse changes. Profile 0
        // changes nothing else, so settings left by an earlier profile stay in place.
        switch (profile)
        {
        case 0:
        case 1:
        case 2:
            break;
        default:
            throw new EdiEngineException(1219, "Invalid profile value: " + profile);
        }
        cse = profile;
        // Profile 1 turns on gzip compression, XML attachments and duplicate detection, and sets
        // AES128GCM with SHA256 for the signature, RSA, reference and MGF1 hashes.
        if (profile == 1)
        {
            this.SetCompressionFormat(1);
            this.Av(true);
            this.SetEncryptionAlgorithm("AES128GCM");
            detectDuplicates = true;
            this.SetSignatureAlgorithm("SHA256");
            this.Il("SHA256");
            this.Au("SHA256");
            this.IE("SHA256");
        }
        // Profile 2 applies the same algorithms and compression but, instead of duplicate
        // detection, requires both encryption and signature on received user messages and sets
        // both security token formats to 1.
        if (profile == 2)
        {
            this.SetCompressionFormat(1);
            this.Av(true);
            this.SetEncryptionAlgorithm("AES128GCM");
            this.fA(true);
            this.ff(true);
            this.SetSignatureAlgorithm("SHA256");
            this.Il("SHA256");
            this.Au("SHA256");
            this.IE("SHA256");
            d(1);
            this.S(1);
        }
    }
  /**
   * <summary>Gets the value of the Profile property.</summary>
   **/
    public int GetProfile()
    {
        return cse;
    }
  /**
   * <summary>Returns the collection of payload items.</summary>
   **/
    public EngineArrayList GetEDIData()
    {
        return this.csp;
    }
  /**
   * <summary>Returns the collection of ErrorInfo items.</summary>
   **/
    public EngineArrayList GetErrors()
    {
        return this.O;
    }
  /**
   * <summary>Gets the value of the MessageId property.</summary>
   **/
    public string GetMessageId()
    {
        return W;
    }
    /// <summary>
    /// Marks the id as supplied, so BuildUserMessage sends it unchanged instead of generating a new
    /// one.
    /// </summary>
    public void Ih(string value)
    {
        this.W = value;
        this.a = true;
    }
    public string GetRefToMessageId()
    {
        return csg;
    }
    public void SetRefToMessageId(string value)
    {
        this.csg = value;
    }
  /**
   * <summary>Returns the collection of message properties.</summary>
   **/
    public EngineArrayList GetMessageProperties()
    {
        return this.cso;
    }
    public Ivn eJ()
    {
        return this.csq;
    }
    public Ivn GetReceipt()
    {
        return this.J;
    }
    public void SetReceipt(Ivn value)
    {
        J = value;
    }
  /**
   * <summary>Gets the value of the Service property.</summary>
   **/
    public string GetService()
    {
        return Nv;
    }
    public void SetService(string value)
    {
        Nv = value;
    }
  /**
   * <summary>Gets the value of the ServiceType property.</summary>
   **/
    public string GetServiceType()
    {
        return Ne;
    }
    public void SetServiceType(string value)
    {
        Ne = value;
    }
  /**
   * <summary>Gets the value of the Action property.</summary>
   **/
    public string GetServiceAction()
    {
        return No;
    }
    public void SetServiceAction(string value)
    {
        No = value;
    }
    public string GetAgreementRef()
    {
        return NG;
    }
    public void SetAgreementRef(string value)
    {
        NG = value;
    }
    public string sw()
    {
        return Nb;
    }
    public void Id(string value)
    {
        Nb = value;
    }
    public string sF()
    {
        return NS;
    }
    public void Iz(string value)
    {
        NS = value;
    }
    public string GetSignatureAlgorithm()
    {
        return signatureAlgorithm;
    }
    /// <summary>
    /// Normalizes names and OIDs to one stored form: the text is lowercased first, so "SHA-256"
    /// becomes "sha-256" and is stored as "SHA256". Null and empty store "", and an unmatched value
    /// throws 601 with the previous algorithm kept.
    /// </summary>
    public void SetSignatureAlgorithm(string value)
    {
        if (value == null)
        {
            value = "";
        }
        value = value.ToLower();
        if (value.Equals(""))
        {
            signatureAlgorithm = "";
        } else
        {
            if (value.Equals("sha1") || value.Equals("sha-1") || value.Equals("1.3.14.3.2.26"))
            {
                signatureAlgorithm = "SHA1";
            } else
            {
                if (value.Equals("md5") || value.Equals("1.2.840.113549.2.5"))
                {
                    signatureAlgorithm = "MD5";
                } else
                {
                    if (value.Equals("sha-256") || value.Equals("sha256") || value.Equals("1.3.14.3.2.26"))
                    {
                        signatureAlgorithm = "SHA256";
                    } else
                    {
                        if (value.Equals("sha-384") || value.Equals("sha384") || value.Equals("1.3.14.3.2.26"))
                        {
                            signatureAlgorithm = "SHA384";
                        } else
                        {
                            if (value.Equals("sha-512") || value.Equals("sha512") || value.Equals("1.3.14.3.2.26"))
                            {
                                signatureAlgorithm = "SHA512";
                            } else
                            {
                                if (value.Equals("sha-224") || value.Equals("sha224") || value.Equals("1.3.14.3.2.26"))
                                {
                                    signatureAlgorithm = "SHA224";
                                } else
                                {
                                    throw new EdiEngineException(601, "Unsupported signature algorithm.");
                                }
                            }
                        }
                    }
                }
            }
        }
    }
    public void SetSignerCert(CertificateObject value)
    {
        signerCertificate = value;
    }
    public CertificateObject GetSignerCert()
    {
        return signerCertificate;
    }
    public byte[] sB()
    {
        return inputData;
    }
    /// <summary>
    /// Null is treated as an empty array, and an empty array leaves csx null, so sp then hands ctj
    /// no stream.
    /// </summary>
    public void AA(byte[] value)
    {
        csx = null;
        value = value != null ? value : new byte[0];
        if (value.Length > 0)
        {
            csx = new MemoryInputStream(value);
        }
    }
    public string sN()
    {
        return MimeHeaders.G(csz);
    }
    /// <summary>
    /// MimeHeaders.F parses the header text into csz, and sN renders csz back through
    /// MimeHeaders.G.
    /// </summary>
    public void Af(string value)
    {
        MimeHeaders.F(csz, value);
    }
  /**
   * <summary>Gets the value of the MessageType property.</summary>
   **/
    public int sy()
    {
        return messageType;
    }
  /**
   * <summary>Gets the value of the AttachXMLFiles property.</summary>
   **/
    public bool sg()
    {
        return attachXmlFiles;
    }
    public void Av(bool value)
    {
        attachXmlFiles = value;
    }
  /**
   * <summary>Gets the value of the AllowWarnings property.</summary>
   **/
    public bool sv()
    {
        return allowWarnings;
    }
    public void Al(bool value)
    {
        allowWarnings = value;
    }
  /**
   * <summary>Gets the value of the ForceSigningCert property.</summary>
   **/
    public bool sa()
    {
        return forceSigningCert;
    }
    public void AE(bool value)
    {
        forceSigningCert = value;
    }
    public string sr()
    {
        return referenceHashAlgorithm;
    }
    public void Au(string value)
    {
        referenceHashAlgorithm = value;
    }
    public string su()
    {
        return keyEncryptionAlgorithm;
    }
    /// <summary>
    /// Example: "RSA-OAEP" becomes the rsa-oaep-mgf1p URI that is also the default. The names are
    /// compared through Pb.fq.
    /// </summary>
    public void AJ(string algorithm)
    {
        if (ibe160C.Pb.fq(algorithm, "RSA-v1.5"))
        {
            algorithm = "http://www.w3.org/2001/04/xmlenc#rsa-1_5";
        } else
        {
            if (ibe160C.Pb.fq(algorithm, "RSA-OAEP"))
            {
                algorithm = "http://www.w3.org/2001/04/xmlenc#rsa-oaep-mgf1p";
            } else
            {
                if (ibe160C.Pb.fq(algorithm, "RSA-OAEP-XMLENC11"))
                {
                    algorithm = "http://www.w3.org/2009/xmlenc11#rsa-oaep";
                }
            }
        }
        keyEncryptionAlgorithm = algorithm;
    }
    /// <summary>
    /// Resets all per-message state through Eh.
    /// </summary>
    public override void ca()
    {
        Eh();
    }
    /// <summary>
    /// Builds the receipt only once per message: after the first call M is 3 and later calls only
    /// log at debug level. The three arguments reach BuildReceipt unchanged.
    /// </summary>
    public void m(string refToMessageId, string originalMessage, string securityPath)
    {
        if (M >= 3)
        {
            m(2, "The receipt is already created and will not be re-created.");
            return;
        }
        m(1, "Creating receipt.");
        BuildReceipt(refToMessageId, originalMessage, securityPath);
        M = 3;
        m(1, "Finished creating receipt.");
    }
    /// <summary>
    /// Checks an incoming receipt against the original message and deletes the stored original when
    /// they match; each failure adds an InvalidReceipt error (code 1214) to O and throws. The
    /// checks run only when Pb.Dp does not hold for the receipt content K().
    /// </summary>
    protected internal void AC(Ivn receipt)
    {
        if (!ibe160C.Pb.Dp(receipt.K()))
        {
            if (ibe160C.Pb.Dp(receipt.m()))
            {
                AddErrorForCode(1214);
                throw new EdiEngineException(1214, "RefToMessageId of the receipt is empty.");
            }
            // Without both an original id and message, the original is loaded from
            // AsyncReceiptInfoDir as "<RefToMessageId>.msg" and its UserMessage MessageId read
            // out; if either is still missing afterwards, the receipt is rejected.
            if (ibe160C.Pb.Dp(Nm) || ibe160C.Pb.Dp(NH))
            {
                if (!ibe160C.Pb.Dp(asyncReceiptInfoDir))
                {
                    string refToMessageId = receipt.m();
                    if (!ibe160C.Pb.Dp(refToMessageId))
                    {
                        NH = ReadOriginalMessage(refToMessageId);
                        if (ibe160C.Pb.Dp(NH))
                        {
                            m(0, "Original message was not found in the AsyncReceiptInfoDir: " + GetAsyncReceiptInfoDir());
                            AddErrorForCode(1214);
                            throw new EdiEngineException(1214, "Original message was not found in the AsyncReceiptInfoDir.");
                        }
                        XmlDocumentReader originalParser = new XmlDocumentReader(null, new object());
                        originalParser.Qr(true);
                        originalParser.Qe(NH);
                        string userMessagePath = "/Envelope/Header/Messaging/UserMessage";
                        if (originalParser.QY(userMessagePath))
                        {
                            XmlElementNode userMessage = originalParser.QJ(userMessagePath);
                            Nm = IEt.e(userMessage, "MessageId", "http://docs.oasis-open.org/ebxml-msg/ebms/v3.0/ns/core/200704/");
                        }
                    }
                }
                if (ibe160C.Pb.Dp(Nm) || ibe160C.Pb.Dp(NH))
                {
                    AddErrorForCode(1214);
                    throw new EdiEngineException(1214, "OriginalSOAPMessage is empty.");
                }
            }
            // The ids are compared with ordinal, case-sensitive Equals: a receipt referring to
            // "A@x" does not match an original "a@x".
            bool idsMatch = Nm.Equals(receipt.m());
            if (!idsMatch)
            {
                AddErrorForCode(1214);
                throw new EdiEngineException(1214, "The message Id in the receipt does not match the original message Id.");
            }
            XmlDocumentReader receiptParser = new XmlDocumentReader(this, adf);
            receiptParser.Qr(true);
            receiptParser.Qe(receipt.K());
            XmlDocumentReader originalMessageParser = new XmlDocumentReader(this, adf);
            originalMessageParser.Qr(true);
            originalMessageParser.Qe(NH);
            // A receipt with NonRepudiationInformation is checked digest by digest against the
            // original's SignedInfo. Without that element the receipt must instead contain a copy
            // of the original UserMessage.
            if (receiptParser.QY("/Receipt/NonRepudiationInformation"))
            {
                XmlElementNode nonRepudiationInfo = receiptParser.QJ("/Receipt/NonRepudiationInformation");
                XmlElementNode signedInfo = originalMessageParser.QJ("/Envelope/Header/Security/Signature/SignedInfo");
                if (signedInfo == null)
                {
                    AddErrorForCode(1214);
                    throw new EdiEngineException(1214, "The original message was not signed, but the receipt is signed.");
                }
                // Children of SignedInfo that are not Reference elements are skipped; a Reference
                // whose URI has no partner in the receipt fails just as a differing DigestValue
                // does.
                for (int referenceIndex = 0;referenceIndex < signedInfo.T();referenceIndex++)
                {
                    XmlElementNode reference = signedInfo.d(referenceIndex);
                    if (!reference.q("Reference"))
                    {
                        continue;
                    }
                    string uri = r(reference, "URI", true);
                    bool found = false;
                    for (int partIndex = 0;partIndex < nonRepudiationInfo.T();partIndex++)
                    {
                        XmlElementNode partInfo = nonRepudiationInfo.d(partIndex);
                        if (!partInfo.q("MessagePartNRInformation"))
                        {
                            continue;
                        }
                        XmlElementNode receiptReference = o(partInfo, "Reference", true);
                        string receiptUri = r(receiptReference, "URI", true);
                        if (uri.Equals(receiptUri))
                        {
                            found = true;
                            if (!v(reference, "DigestValue", true).Equals(v(receiptReference, "DigestValue", true)))
                            {
                                AddErrorForCode(1214);
                                throw new EdiEngineException(1214, "Receipt digest does not match (part " + uri + ").");
                            }
                        }
                    }
                    if (!found)
                    {
                        AddErrorForCode(1214);
                        throw new EdiEngineException(1214, "Receipt digest does not match (part " + uri + ").");
                    }
                }
            } else
            {
                // The receipt's UserMessage is passed through IEt.x with the exclusive c14n
                // algorithm URI and compared first with the original's raw text, then with that
                // text after each CRLF becomes LF.
                XmlElementNode originalUserMessage = o(originalMessageParser.QJ("/Envelope/Header/Messaging"), "UserMessage", true);
                string receiptUserMessage = IEt.x(receipt.K(), "/Receipt/UserMessage", "http://www.w3.org/2001/10/xml-exc-c14n#", "");
                string originalText = originalMessageParser.q(originalUserMessage.bbv, originalUserMessage.bbw);
                // Each further comparison runs only when the previous one failed: the original
                // through IEt.x the same way, then both sides through IEt.X with two false flags,
                // and last IEt.F on the pair; the receipt is rejected only when all of them fail.
                if (!receiptUserMessage.Equals(originalText) && !receiptUserMessage.Equals(originalText.Replace("\r\n", "\n")))
                {
                    string canonicalOriginal = IEt.x(NH, "/Envelope/Header/Messaging/UserMessage", "http://www.w3.org/2001/10/xml-exc-c14n#", "");
                    if (!receiptUserMessage.Equals(canonicalOriginal))
                    {
                        receiptUserMessage = IEt.X(receipt.K(), "/Receipt/UserMessage", "http://www.w3.org/2001/10/xml-exc-c14n#", "", false, false);
                        canonicalOriginal = IEt.X(NH, "/Envelope/Header/Messaging/UserMessage", "http://www.w3.org/2001/10/xml-exc-c14n#", "", false, false);
                        if (!receiptUserMessage.Equals(canonicalOriginal))
                        {
                            if (!IEt.F(canonicalOriginal, receiptUserMessage))
                            {
                                AddErrorForCode(1214);
                                throw new EdiEngineException(1214, "The UserMessage in the receipt does not match the original message.");
                            }
                        }
                    }
                }
            }
            // Reached only after every check passed, so a failing receipt leaves the stored
            // original in place for a later attempt.
            DeleteOriginalMessage(Nm);
        }
    }

    /// <summary>
    /// Reads or writes one named setting: setting.w tests the name and setting.r tells a read from
    /// a write. A read returns the value as text, a write returns "", and names not handled here go
    /// to the base class.
    /// </summary>
    protected internal override string cs(qz setting)
    {
        if (setting.w("BufferRequest"))
        {
            if (setting.r())
            {
                return "" + cta;
            }
            cta = setting.x();
        } else if (setting.w("UseStatusCodeOnly"))
        {
            if (setting.r())
            {
                return "" + ctb;
            }
            ctb = setting.x();
        } else if (setting.w("WarnOnReceiptFailure"))
        {
            if (setting.r())
            {
                return "" + ctc;
            }
            ctc = setting.x();
        } else if (setting.w("TempPath"))
        {
            if (setting.r())
            {
                return "" + Nf;
            }
            Nf = setting.j();
        } else if (setting.w("LogOptions"))
        {
            if (setting.r())
            {
                return ex();
            }
            // Stored lowercased through Ib, which also passes it to ctj.
            this.Ib(setting.j().ToLower());
        } else if (setting.w("PullMessageId"))
        {
            // PullMessageId and MessageType can only be read; a write reaches the end and returns
            // "" without changing anything.
            if (setting.r())
            {
                return CB();
            }
        } else if (setting.w("CompressXmlPayloads"))
        {
            if (setting.r())
            {
                return "" + CN();
            }
            this.fb(setting.x());
        } else if (setting.w("DetectDuplicates"))
        {
            if (setting.r())
            {
                return "" + detectDuplicates;
            }
            detectDuplicates = setting.x();
        } else if (setting.w("CloseStreamAfterProcessing"))
        {
            if (setting.r())
            {
                return "" + closeStreamAfterProcessing;
            }
            closeStreamAfterProcessing = setting.x();
        } else if (setting.w("IdRight"))
        {
            if (setting.r())
            {
                return "" + idRight;
            }
            idRight = setting.j();
        } else if (setting.w("LogLevel"))
        {
            if (setting.r())
            {
                return "" + logLevel;
            }
            // Goes through fI, so a level outside 0 to 2 throws 1223 and leaves the old level.
            this.fI(setting.m());
        } else if (setting.w("RequireEncryption"))
        {
            if (setting.r())
            {
                return "" + requireEncryption;
            }
            this.fA(setting.x());
        } else if (setting.w("RequireSignature"))
        {
            if (setting.r())
            {
                return "" + requireSignature;
            }
            this.ff(setting.x());
        } else if (setting.w("UseNonce"))
        {
            if (setting.r())
            {
                return "" + useNonce;
            }
            this.fu(setting.x());
        } else if (setting.w("FilenameProperty"))
        {
            if (setting.r())
            {
                return "" + filenameProperty;
            }
            filenameProperty = setting.U();
        } else if (setting.w("MessageType"))
        {
            if (setting.r())
            {
                return "" + messageType;
            }
        } else if (setting.w("AttachXMLFiles"))
        {
            if (setting.r())
            {
                return "" + sg();
            }
            this.Av(setting.x());
        } else if (setting.w("AllowWarnings"))
        {
            if (setting.r())
            {
                return "" + sv();
            }
            this.Al(setting.x());
        } else if (setting.w("FromIdCount"))
        {
            if (setting.r())
            {
                return "" + GetAS4From().A();
            }
            GetAS4From().q(setting.m());
        } else if (setting.w("FromId"))
        {
            // Indexed settings take the position from setting.v and leave bounds handling to the
            // party object.
            int index = setting.v();
            if (setting.r())
            {
                return "" + GetAS4From().T(index);
            }
            GetAS4From().m(index, setting.j());
        } else if (setting.w("FromIdType"))
        {
            int index = setting.v();
            if (setting.r())
            {
                return "" + GetAS4From().i(index);
            }
            GetAS4From().F(index, setting.j());
        } else if (setting.w("ToIdCount"))
        {
            if (setting.r())
            {
                return "" + GetAS4To().A();
            }
            GetAS4To().q(setting.m());
        } else if (setting.w("ToId"))
        {
            int index = setting.v();
            if (setting.r())
            {
                return "" + GetAS4To().T(index);
            }
            GetAS4To().m(index, setting.j());
        } else if (setting.w("ToIdType"))
        {
            int index = setting.v();
            if (setting.r())
            {
                return "" + GetAS4To().i(index);
            }
            GetAS4To().F(index, setting.j());
        } else if (setting.w("agreementRefPMode"))
        {
            if (setting.r())
            {
                return "" + sw();
            }
            this.Id(setting.j());
        } else if (setting.w("agreementRefType"))
        {
            if (setting.r())
            {
                return "" + sF();
            }
            this.Iz(setting.j());
        } else if (setting.w("RSAHashAlgorithm") || setting.w("OAEPRSAHashAlgorithm"))
        {
            // Both setting names address the same stored hash algorithm; the MGF1 pair below works
            // the same way.
            if (setting.r())
            {
                return "" + eL();
            }
            this.Il(setting.j());
        } else if (setting.w("MGF1HashAlgorithm") || setting.w("OAEPMGF1HashAlgorithm"))
        {
            if (setting.r())
            {
                return "" + eM();
            }
            this.IE(setting.j());
        } else if (setting.w("OAEPParams"))
        {
            if (setting.r())
            {
                return "" + eB();
            }
            this.Iu(setting.j());
        } else if (setting.w("SigningSecurityTokenFormat"))
        {
            if (setting.r())
            {
                return "" + T();
            }
            this.S(setting.m());
        } else if (setting.w("EncryptionSecurityTokenFormat"))
        {
            if (setting.r())
            {
                return "" + Z();
            }
            d(setting.m());
        } else if (setting.w("BuildInclusiveNamespaces"))
        {
            if (setting.r())
            {
                return "" + H();
            }
            r(setting.x());
        } else if (setting.w("TransformReceipt"))
        {
            if (setting.r())
            {
                return "" + K();
            }
            this.K(setting.x());
        } else if (setting.w("EBPrefix"))
        {
            if (setting.r())
            {
                return "" + CC();
            }
            this.Ar(setting.j());
        } else if (setting.w("SOAPPrefix"))
        {
            if (setting.r())
            {
                return "" + Cw();
            }
            this.AS(setting.j());
        } else if (setting.w("normalizeIssuerSubject"))
        {
            if (setting.r())
            {
                return "" + o();
            }
            this.m(setting.x());
        } else if (setting.w("EDIDataPartId"))
        {
            // Reads or replaces the href of an existing payload part; when csp.T gives null for
            // the index, nothing is read or written and "" is returned.
            int index = setting.v();
            IvE part = (IvE) csp.T(index);
            if (part != null)
            {
                if (setting.r())
                {
                    return part.m();
                }
                part.Qg(setting.U());
            }
        } else if (setting.w("ForceSigningCert"))
        {
            if (setting.r())
            {
                return "" + sa();
            }
            this.AE(setting.x());
        } else if (setting.w("ReferenceHashAlgorithm"))
        {
            if (setting.r())
            {
                return "" + sr();
            }
            this.Au(setting.j());
        } else if (setting.w("KeyEncryptionAlgorithm"))
        {
            if (setting.r())
            {
                return "" + su();
            }
            this.AJ(setting.j());
        } else if (setting.w("QuoteFilename"))
        {
            if (setting.r())
            {
                return "" + q();
            }
            x(setting.x());
        } else if (setting.w("WsseHeaderPayloadNodesCount"))
        {
            if (setting.r())
            {
                return "" + r();
            }
            q(setting.m());
        } else if (setting.w("WsseHeaderPayloadNode"))
        {
            int index = setting.v();
            if (setting.r())
            {
                return "" + P(index);
            }
            y(index, setting.j());
        } else if (setting.w("PullRefToMessageId"))
        {
            if (setting.r())
            {
                return "" + e();
            }
            A(setting.j());
        } else if (setting.w("PullConversationId"))
        {
            if (setting.r())
            {
                return "" + C();
            }
            this.v(setting.j());
        } else if (setting.w("PullAgreementRef"))
        {
            if (setting.r())
            {
                return "" + w();
            }
            this.l(setting.j());
        } else if (setting.w("PullService"))
        {
            if (setting.r())
            {
                return "" + F();
            }
            C(setting.j());
        } else if (setting.w("PullServiceType"))
        {
            if (setting.r())
            {
                return "" + y();
            }
            this.n(setting.j());
        } else if (setting.w("PullAction"))
        {
            if (setting.r())
            {
                return "" + v();
            }
            w(setting.j());
        } else if (setting.w("ContentTransferEncoding"))
        {
            if (setting.r())
            {
                return "" + x();
            }
            b(setting.m());
        } else if (setting.w("SignerCACert"))
        {
            if (setting.r())
            {
                return "";
            }
            // A value starting with "+" is added to the list, taking Pb.fE from position 1, while
            // any other value clears the list first; so "A" followed by "+B" leaves two entries. A
            // read returns "".
            string cert = setting.U();
            if (cert.StartsWith("+"))
            {
                signerCACerts.Add(ibe160C.Pb.fE(cert, 1));
            } else
            {
                signerCACerts.Clear();
                signerCACerts.Add(cert);
            }
        } else if (setting.w("VerifySignerCertChain"))
        {
            if (setting.r())
            {
                return "" + verifySignerCertChain;
            }
            verifySignerCertChain = setting.x();
        } else if (setting.w("DebugSymmetricKey"))
        {
            // Entries accumulate until Eh clears them, and sp passes each one to ctj.Config.
            debugSettings.Add("DebugSymmetricKey=" + setting.j());
        } else
        {
            return base.cs(setting);
        }
        return "";
    }
    /// <summary>
    /// Code 1220 maps to the DecompressionFailure ebMS error in AddErrorForCode.
    /// </summary>
    private void FailBadGzip()
    {
        string error = "Bad GZIP format.";
        m(0, error);
        throw new EdiEngineException(1220, error);
    }
    /// <summary>
    /// Writes every payload of a received user message to its destination, then asks for message id
    /// markers when duplicate detection is on, creates the receipt when needed and logs each
    /// collected error. so calls this once M has reached 2.
    /// </summary>
    protected internal virtual void sq()
    {
        for (int i = 0;hasUserMessage && i < csp.j();i++)
        {
            // The loop condition includes hasUserMessage, so without a parsed UserMessage no
            // payload is extracted, though the later steps still run.
            IvE part = (IvE) csp.T(i);
            bool partFlag = part.KR();
            bool closeOutput = false;
            // Destination order: the part's own stream from d(), then a file in the incoming
            // directory named by As2ReceiverEngine.cf from the part's i() value and "edi.data",
            // then a memory buffer. Only streams opened here are closed in the finally block.
            EngineStream output = part.d();
            if (output == null && !ibe160C.Pb.Dp(GetIncomingDirectory()))
            {
                // The file name chosen is also stored on the part through H, so the caller can
                // find where the payload went.
                FilePath directory = new FilePath(dataDirectory);
                directory.wc();
                string fileName = As2ReceiverEngine.cf(dataDirectory, part.i(), "edi.data");
                part.H(fileName);
                output = new FileOutputStream(fileName);
                closeOutput = true;
            }
            bool inMemory = false;
            if (output == null)
            {
                output = new MemoryOutputStream();
                closeOutput = true;
                inMemory = true;
            }
            string href = part.m();
            try
            {
                // An href for which Pb.Dp holds, or one starting with "#", takes the SOAP body
                // bytes from ctj.pa(); "cid:" takes the attachment whose id follows the
                // four-character prefix; anything else throws 1204, which maps to
                // ExternalPayloadError.
                if (ibe160C.Pb.Dp(href) || href.StartsWith("#"))
                {
                    byte[] body = ctj.pa();
                    output.cz(body);
                } else if (href.StartsWith("cid:"))
                {
                    IEm attachment = ctj.fR(ibe160C.Pb.fE(href, 4));
                    IEr content = attachment.T();
                    content.K();
                    EngineStream input = content.d();
                    // Only "application/gzip" is accepted as a compression type, and it needs a
                    // MIME type on the part, else 1245; any other type throws 1220. A failure to
                    // open the gzip stream is reported as "Bad GZIP format.".
                    if (!ibe160C.Pb.Dp(part.j()))
                    {
                        if (ibe160C.Pb.fq(part.j(), "application/gzip"))
                        {
                            if (ibe160C.Pb.Dp(part.P()))
                            {
                                throw new EdiEngineException(1245, "MIME type of the payload is required.");
                            }
                            try
                            {
                                GzipInputStream gzip = new GzipInputStream(input);
                                gzip.F("");
                                input = gzip;
                            } catch (Exception )
                            {
                                FailBadGzip();
                            }
                        } else
                        {
                            throw new EdiEngineException(1220, "Unsupported compression type: " + part.j());
                        }
                    }
                    // Copies in 4096-byte chunks until ca returns zero or less; read errors 101
                    // and 102 are reported as bad gzip data and any other engine error is
                    // rethrown.
                    byte[] buffer = new byte[4096];
                    while (true)
                    {
                        int read = 0;
                        try
                        {
                            read = input.ca(buffer);
                        } catch (EdiEngineException ex)
                        {
                            if (ex.U() == 102 || ex.U() == 101)
                            {
                                FailBadGzip();
                            } else
                            {
                                throw ex;
                            }
                        }
                        if (read <= 0)
                        {
                            break;
                        }
                        output.Q(buffer, 0, read);
                    }
                } else
                {
                    throw new EdiEngineException(1204, "Invalid part href: " + href);
                }
                // For memory output the collected bytes from x() are stored on the part with e(),
                // so they can be read back from the part.
                if (inMemory)
                {
                    part.e(((MemoryOutputStream) output).x());
                }
                // The flag read from KR before writing is set back on the part afterwards.
                part.Qr(partFlag);
            } catch (System.IO.IOException ex)
            {
                m(0, "Error writing to stream: " + EdiEngineException.G(ex));
                throw new EdiEngineException(774, "Error writing to stream: " + EdiEngineException.G(ex));
            } finally
            {
                if (closeOutput && output != null)
                {
                    try
                    {
                        output.EV();
                    } catch (System.IO.IOException ex)
                    {
                        m(0, "Error closing stream: " + EdiEngineException.G(ex));
                    }
                }
            }
        }
        // Asks CheckMessageIdFile to create a marker for each id that is set (user message, pull
        // request, receipt); a result other than 0 is only logged and does not stop processing.
        if (detectDuplicates)
        {
            if (!ibe160C.Pb.Dp(W))
            {
                if (CheckMessageIdFile(true, "messageId", ctj.pL()) != 0)
                {
                    m(0, "Creation of message id file failed for: " + W);
                }
            }
            if (!ibe160C.Pb.Dp(csh))
            {
                if (CheckMessageIdFile(true, "pullMessageId", ctj.pL()) != 0)
                {
                    m(0, "Creation of message id file failed for: " + csh);
                }
            }
            if (!ibe160C.Pb.Dp(t))
            {
                if (CheckMessageIdFile(true, "receiptMessageId", ctj.pL()) != 0)
                {
                    m(0, "Creation of message id file failed for: " + t);
                }
            }
        }
        // A receipt is created only for a user message, never in reply mode 2, and only when J is
        // null or J.H() is true; it refers to W and uses the raw message and security path read
        // from ctj.
        if (hasUserMessage && receiptReplyMode != 2 && (this.J == null || this.J.H()))
        {
            string originalMessage = ctj.pL();
            TextValue securityPath = new TextValue();
            ctj.fg(securityPath);
            this.m(W, originalMessage, securityPath.x());
        }
        for (int i = 0;i < this.O.j();i++)
        {
            this.m(0, this.O.T(i).ToString());
        }
    }
    /// <summary>
    /// Clears the signal-related state before a new header parse; the user message fields are
    /// cleared separately by ResetUserMessage when a UserMessage is found, and messageType is not
    /// reset here.
    /// </summary>
    protected internal virtual void QX()
    {
        t = "";
        z = "";
        Nd = "";
        NN = "";
        this.O.Clear();
        this.J.F();
        csq.F();
        hasUserMessage = false;
    }
    /// <summary>
    /// Fires every collected error as event 1213 and logs it, then throws 1213 with the selected
    /// texts joined by CRLF. An error is selected when Pb.Dp holds for refToMessageId, when its d()
    /// equals it, or when it is the only one; with AllowWarnings, severity-0 entries are left out.
    /// Example: a warning and a failure both for "m1" with AllowWarnings on throw only the failure
    /// text.
    /// </summary>
    protected internal void An(string refToMessageId)
    {
        if (this.O != null && this.O.j() > 0)
        {
            string errors = "";
            for (int i = 0;i < this.O.j();i++)
            {
                Ivu error = (Ivu) this.O.T(i);
                string text = error.ToString();
                FireError(1213, text);
                m(0, "Receive error: " + text);
                if (ibe160C.Pb.Dp(refToMessageId) || refToMessageId.Equals(error.d()) || this.O.j() == 1)
                {
                    if (allowWarnings)
                    {
                        if (error.b() == 0)
                        {
                            continue;
                        }
                    }
                    if (!ibe160C.Pb.Dp(errors))
                    {
                        errors = errors + "\r\n";
                    }
                    errors = errors + text;
                }
            }
            if (!ibe160C.Pb.Dp(errors))
            {
                throw new EdiEngineException(1213, errors);
            }
        }
    }
    /// <summary>
    /// Resets the base class, the stage counter, all message fields, the error and receipt objects,
    /// ctj and most settings. Certificates, recipient certificates, LogOptions, IdRight,
    /// QuoteFilename, ContentTransferEncoding, the signer CA list, VerifySignerCertChain, the
    /// signature algorithm, the WSSE node list and the BufferRequest, UseStatusCodeOnly and
    /// WarnOnReceiptFailure flags keep their values.
    /// </summary>
    protected internal override void Eh()
    {
        base.Eh();
        M = 0;
        csx = null;
        inputData = new byte[0];
        W = "";
        csf = "";
        a = false;
        this.f = "";
        csg = "";
        this.g.x();
        csn.x();
        NG = "";
        NS = "";
        Nb = "";
        Nv = "";
        Ne = "";
        No = "";
        Nu = "";
        cso.Clear();
        csp.Clear();
        csh = "";
        csi = "";
        csj = "";
        R = "";
        csk = "";
        csl = "";
        csm = "";
        L = "";
        t = "";
        z = "";
        Nd = "";
        NN = "";
        Nf = "";
        cse = 0;
        this.O.Clear();
        this.J.F();
        csq.F();
        ctj.pt();
        receiptReplyMode = 0;
        compressionMode = 0;
        contentEncryptionAlgorithm = "AES128GCM";
        keyEncryptionAlgorithm = "http://www.w3.org/2001/04/xmlenc#rsa-oaep-mgf1p";
        rsaHashAlgorithm = "SHA256";
        referenceHashAlgorithm = "SHA256";
        mgf1HashAlgorithm = "SHA256";
        NH = "";
        Nm = "";
        NQ = "";
        asyncReceiptInfoDir = "";
        dataDirectory = "";
        compressXmlPayloads = true;
        detectDuplicates = false;
        closeStreamAfterProcessing = true;
        logLevel = 1;
        requireEncryption = false;
        requireSignature = false;
        password = "";
        passwordType = 0;
        userName = "";
        useNonce = true;
        filenameProperty = "";
        messageType = 0;
        attachXmlFiles = true;
        allowWarnings = false;
        ebPrefix = "eb3";
        soapPrefix = "soapenv";
        signingSecurityTokenFormat = 0;
        encryptionSecurityTokenFormat = 0;
        buildInclusiveNamespaces = true;
        transformReceipt = true;
        normalizeIssuerSubject = true;
        forceSigningCert = false;
        debugSettings.Clear();
    }
    /// <summary>
    /// Builds the outgoing message: the Messaging header gets an optional UserMessage, an optional
    /// receipt signal, an optional pull request and, if errors remain after Cs, an error signal.
    /// The ids and timestamps for each signal are generated here and kept in the fields for later
    /// duplicate checks and logging.
    /// </summary>
    protected internal IEK j(string refToMessageId, string receiptRefToMessageId, string receipt, bool includePullRequest, bool includeUserMessage)
    {
        XmlDocumentWriter writer = new XmlDocumentWriter(this, adf);
        writer.K("");
        writer.x("");
        writer.T(ebPrefix + ":Messaging", "http://docs.oasis-open.org/ebxml-msg/ebms/v3.0/ns/core/200704/");
        string messagingId = IEt.b();
        // The wsu:Id value comes from IEt.b() and is also handed to the message through fv at the
        // end.
        writer.W("wsu:Id", "http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-wssecurity-utility-1.0.xsd", messagingId);
        if (ibe160C.Pb.Dp(soapPrefix))
        {
            this.AS("soapenv");
        }
        // The envelope is fixed to SOAP 1.2: version 2 and the SOAP 1.2 envelope namespace are
        // hard-coded, and mustUnderstand is written as "true" on Messaging.
        int soapVersion = 2;
        string soapNamespace = "http://www.w3.org/2003/05/soap-envelope";
        writer.W(soapPrefix + ":mustUnderstand", soapNamespace, "true");
        // The new message object takes the prefixes, log settings, temp path, SOAP version,
        // certificates and every algorithm and token format from this engine; the "ebms" value
        // passed to Sc is fixed.
        IEK message = new IEK(this, adf);
        message.SK(ebPrefix);
        message.Sc("ebms");
        message.fE(X);
        message.fY(ex());
        message.Sl(this.Cg());
        message.fa(Nf);
        message.fJ(soapPrefix);
        message.fw(soapVersion);
        message.Sx(GetSigningCert());
        message.fZ(GetSignatureAlgorithm());
        message.d(GetCertificate());
        message.Z(GetSignerCert());
        message.ff(GetEncryptionAlgorithm());
        message.fp(su());
        message.fS(eL());
        message.fd(sr());
        message.fK(eM());
        message.fi(eB());
        message.w(Z());
        message.v(this.T());
        message.m(H());
        message.o(o());
        message.fl(sa());
        if (additionalItems != null && additionalItems.j() > 0)
        {
            message.fx(additionalItems);
        }
        // SY receives the negated Pb.Dp result for the token user name, and the user name,
        // password, password type and nonce flag follow.
        message.SY(!ibe160C.Pb.Dp(this.GetTokenUser()));
        message.Sp(this.GetTokenUser());
        message.SB(this.GetTokenPassword());
        message.SE(GetTokenPasswordType());
        message.Sq(this.Cu());
        // WSSE header payload nodes are copied by count and index, so the count set through
        // WsseHeaderPayloadNodesCount decides how many go out.
        message.l(r());
        for (int i = 0;i < r();i++)
        {
            message.T(i, P(i));
        }
        message.K(x());
        if (includeUserMessage)
        {
            // Any failure in BuildUserMessage, including its own 1210 validation errors, is logged
            // and rethrown as 1206 with the original text appended.
            try
            {
                BuildUserMessage(writer, message, refToMessageId);
            } catch (Exception ex)
            {
                string error = "Could not build user message: " + EdiEngineException.G(ex);
                m(0, error);
                throw new EdiEngineException(1206, error);
            }
        }
        // A receipt signal gets a fresh id and timestamp in t and z, and its RefToMessageId is
        // receiptRefToMessageId rather than refToMessageId.
        if (!ibe160C.Pb.Dp(receipt))
        {
            t = NewMessageId();
            z = NewTimestamp();
            WriteSignalMessage(writer, receipt, this.t, z, receiptRefToMessageId, false);
        }
        // The PullRequest is written by a separate writer into a memory buffer and inserted as
        // text; each field appears only when it is set, and the type attribute only inside a
        // Service element.
        if (includePullRequest)
        {
            XmlDocumentWriter pullWriter = new XmlDocumentWriter(null, new object());
            pullWriter.x("");
            pullWriter.K("");
            MemoryOutputStream pullBuffer = new MemoryOutputStream();
            pullWriter.m(pullBuffer);
            pullWriter.T(ebPrefix + ":PullRequest", "http://docs.oasis-open.org/ebxml-msg/ebms/v3.0/ns/core/200704/");
            if (!ibe160C.Pb.Dp(NQ))
            {
                pullWriter.W("mpc", "", NQ);
            }
            if (!ibe160C.Pb.Dp(csj))
            {
                pullWriter.T(ebPrefix + ":RefToMessageId", "http://docs.oasis-open.org/ebxml-msg/ebms/v3.0/ns/core/200704/");
                pullWriter.G(csj);
                pullWriter.C();
            }
            if (!ibe160C.Pb.Dp(R))
            {
                pullWriter.T(ebPrefix + ":ConversationId", "http://docs.oasis-open.org/ebxml-msg/ebms/v3.0/ns/core/200704/");
                pullWriter.G(R);
                pullWriter.C();
            }
            if (!ibe160C.Pb.Dp(csk))
            {
                pullWriter.T(ebPrefix + ":AgreementRef", "http://docs.oasis-open.org/ebxml-msg/ebms/v3.0/ns/core/200704/");
                pullWriter.G(csk);
                pullWriter.C();
            }
            if (!ibe160C.Pb.Dp(csl))
            {
                pullWriter.T(ebPrefix + ":Service", "http://docs.oasis-open.org/ebxml-msg/ebms/v3.0/ns/core/200704/");
                if (!ibe160C.Pb.Dp(csm))
                {
                    pullWriter.W("type", "", csm);
                }
                pullWriter.G(csl);
                pullWriter.C();
            }
            if (!ibe160C.Pb.Dp(L))
            {
                pullWriter.T(ebPrefix + ":Action", "http://docs.oasis-open.org/ebxml-msg/ebms/v3.0/ns/core/200704/");
                pullWriter.G(L);
                pullWriter.C();
            }
            pullWriter.C();
            pullWriter.P();
            pullWriter.H();
            this.csh = NewMessageId();
            this.csi = NewTimestamp();
            string pullRequest;
            pullRequest = ibe160C.Pb.Dj(pullBuffer.x());
            WriteSignalMessage(writer, pullRequest, csh, csi, "", false);
        }
        // Cs drops errors whose P() flag was cleared, which WriteError and ParseSignalMessage do,
        // so only newly added errors reach the error signal.
        Cs();
        if (this.O.j() > 0)
        {
            this.Nd = NewMessageId();
            this.NN = NewTimestamp();
            // The error signal's RefToMessageId is the refToMessageInError shared by all errors,
            // or empty as soon as one differs or fails the check. Example: refs "a","a" give "a";
            // "a","b" give "".
            string refToMessageInError = ((Ivu) this.O.T(0)).d();
            for (int i = 1;i < this.O.j();i++)
            {
                string otherRef = ((Ivu) this.O.T(i)).d();
                if (ibe160C.Pb.Dp(otherRef) || !otherRef.Equals(refToMessageInError))
                {
                    refToMessageInError = "";
                    break;
                }
            }
            WriteSignalMessage(writer, "", this.Nd, this.NN, refToMessageInError, true);
        }
        // The header XML is turned into text with Pb.Dm and stored on the message through fN.
        writer.H();
        string header;
        header = ibe160C.Pb.Dm(writer.F());
        message.fN(header);
        message.fv(messagingId);
        return message;
    }
    /// <summary>
    /// First receive step: resets and configures ctj, replays debug settings after that reset,
    /// passes MIME headers and the input stream, reads the message with ctj.pY, then parses the
    /// Messaging header and sets M to 1.
    /// </summary>
    protected internal void sp()
    {
        ctj.pt();
        ctj.fa(Nf);
        ctj.Sc("ebms");
        ctj.fY(ex());
        ctj.Sl(this.Cg());
        for (int i = 0;i < debugSettings.j();i++)
        {
            string debugSetting = debugSettings.q(i).ToString();
            ctj.Config(debugSetting);
        }
        ctj.fq(sN());
        ctj.fB(csx);
        m(2, "Csoapsa: Starting to read message.");
        try
        {
            ctj.pY();
        } catch (Exception ex)
        {
            // A read failure closes csx when csr is set; whether it is fatal depends on
            // receiptReplyMode as described on that field, and a fatal one adds and throws 1201.
            if (csr && csx != null)
            {
                try
                {
                    csx.EV();
                } catch (Exception )
                {
                }
                csx = null;
                csr = false;
            }
            bool invalid = true;
            if (receiptReplyMode == 2)
            {
                invalid = false;
            } else if (receiptReplyMode == 1)
            {
                invalid = ctj.pL().Length > 0 && !ibe160C.Pb.fq(ctj.pL(), "200 OK");
            }
            if (invalid)
            {
                m(0, "Invalid eb message (Unexpected data). " + EdiEngineException.G(ex));
                AddErrorForCode(1201);
                throw new EdiEngineException(1201, "Invalid eb message (Unexpected data). " + EdiEngineException.G(ex));
            }
        }
        try
        {
            ParseMessagingHeader();
            M = 1;
        } catch (EdiEngineException ex)
        {
            // A 1201 from the header parse is kept in ctk so so can parse again after ctj.pM();
            // duplicate From or To (1246, 1247) become 1201; other codes propagate and leave M
            // unchanged.
            if (ex.U() == 1201)
            {
                M = 1;
                ctk = ex;
            } else if (ex.U() == 1246 || ex.U() == 1247)
            {
                throw new EdiEngineException(1201, ex.w());
            } else
            {
                throw ex;
            }
        }
    }
    /// <summary>
    /// Sets the SOAP prefix from ctj.Vs(), wraps ctj.pW() in a Header element so it parses as one
    /// document, takes the ebMS prefix from Messaging (eb3 when none) and dispatches each
    /// UserMessage and SignalMessage child. Nothing happens when the header text is empty.
    /// </summary>
    private void ParseMessagingHeader()
    {
        AS(ctj.Vs());
        string header = ctj.pW();
        if (header.Length > 0)
        {
            QX();
            XmlDocumentReader parser = new XmlDocumentReader(this, adf);
            parser.Qr(true);
            parser.Qe("<Header>" + header + "</Header>");
            if (!parser.QY("/Header/Messaging"))
            {
                throw new EdiEngineException(1201, "There is no ebXML Messaging element.");
            }
            parser.QD("/Header/Messaging");
            ebPrefix = parser.oi();
            if (ibe160C.Pb.Dp(ebPrefix))
            {
                ebPrefix = "eb3";
            }
            EngineArrayList children = parser.oo();
            // signalCount is 1 for the first SignalMessage, giving cO the 1-based index its path
            // needs.
            for (int signalCount = 0, i = 0;i < children.j();i++)
            {
                XmlElementNode child = (XmlElementNode) children.T(i);
                if (child.q("UserMessage"))
                {
                    ParseUserMessage(parser, child);
                } else if (child.q("SignalMessage"))
                {
                    signalCount++;
                    ParseSignalMessage(parser, child, signalCount);
                }
            }
        }
    }
    /// <summary>
    /// Second receive step: duplicate checks, verification through ctj.pM with the configured
    /// certificates, policy checks, then payload extraction in sq. It returns at once when M is
    /// already 2 or more, and every engine error is added to O through AddErrorForCode before being
    /// rethrown.
    /// </summary>
    protected internal void so()
    {
        string error;
        if (M >= 2)
        {
            m(2, "The request is already parsed and will not be re-parsed.");
            return;
        }
        if (detectDuplicates)
        {
            // Duplicate markers live in the log directory, so detection is refused with 1218 when
            // none is set; CheckMessageIdFile returns 1 only when the marker for that id already
            // exists.
            if (ibe160C.Pb.Dp(GetLogDirectory()))
            {
                error = "LogDirectory must be set if DetectDuplicates is enabled.";
                m(0, error);
                AddErrorForCode(1218);
                throw new EdiEngineException(1218, error);
            }
            if (!ibe160C.Pb.Dp(W))
            {
                if (CheckMessageIdFile(false, "messageId", ctj.pL()) == 1)
                {
                    error = "Duplicate message detected with Id: " + W;
                    m(0, error);
                    AddErrorForCode(1218);
                    throw new EdiEngineException(1218, error);
                }
            }
            if (!ibe160C.Pb.Dp(csh))
            {
                if (CheckMessageIdFile(false, "pullMessageId", ctj.pL()) == 1)
                {
                    error = "Duplicate message detected with Id: " + csh;
                    m(0, error);
                    AddErrorForCode(1218);
                    throw new EdiEngineException(1218, error);
                }
            }
            if (!ibe160C.Pb.Dp(t))
            {
                if (CheckMessageIdFile(false, "receiptMessageId", ctj.pL()) == 1)
                {
                    error = "Duplicate message detected with Id: " + t;
                    m(0, error);
                    AddErrorForCode(1218);
                    throw new EdiEngineException(1218, error);
                }
            }
        }
        // ctj gets the temp path, both certificates, the signer CA list, the chain flag and the
        // Messaging path before pM runs.
        m(1, "Parsing eb message.");
        ctj.fa(Nf);
        ctj.d(GetCertificate());
        ctj.Z(GetSignerCert());
        ctj.i(signerCACerts);
        ctj.S(verifySignerCertChain);
        ctj.x("/Envelope/Header/Messaging");
        try
        {
            ctj.pM();
            // The WSSE header payload node list is resized to ctj.pO() and filled from ctj.q(i).
            q(ctj.pO());
            for (int i = 0;i < r();i++)
            {
                y(i, ctj.q(i));
            }
            // Re-parses the header held back by sp now that pM has run; a second 1201 here
            // propagates.
            if (ctk != null)
            {
                ParseMessagingHeader();
                this.ctk = null;
            }
        } catch (EdiEngineException ex)
        {
            AddErrorForCode(ex.U());
            throw ex;
        } finally
        {
            // Whether or not verification succeeded, csx is closed when csr is set, and the
            // certificate from ctj.pp() fills in when no signer certificate was configured.
            if (csr && csx != null)
            {
                try
                {
                    csx.EV();
                } catch (Exception )
                {
                }
                csx = null;
                csr = false;
            }
            if (GetSignerCert() == null)
            {
                SetSignerCert(ctj.pp());
            }
        }
        // Signature and encryption requirements are checked only when bit 2, set for a received
        // UserMessage, is present in messageType.
        if ((sy() & 2) == 2)
        {
            if (requireSignature && !ctj.VQ())
            {
                error = "RequireSignature is set to 'True', but the message is not signed.";
                m(0, error);
                AddErrorForCode(1239);
                throw new EdiEngineException(1239, error);
            }
            if (requireEncryption && !ctj.Vp())
            {
                error = "RequireEncryption is set to 'True', but the message is not encrypted.";
                m(0, error);
                AddErrorForCode(1240);
                throw new EdiEngineException(1240, error);
            }
        }
        // M becomes 2 before sq runs, so a failure during payload extraction still keeps so from
        // running again.
        M = 2;
        try
        {
            sq();
        } catch (EdiEngineException ex)
        {
            AddErrorForCode(ex.U());
            throw ex;
        }
        m(1, "Finished parsing eb message.");
    }
    protected internal void sK()
    {
        this.X.w();
        if (!this.X.m())
        {
            this.X.v();
            this.X.x(true);
            ctj.fY(ex());
            ctj.Sl(this.Cg());
        } else
        {
            X.w();
        }
    }
    /// <summary>
    /// Fills the user message fields from a UserMessage element, replacing any earlier one.
    /// PartyInfo, MessageInfo and CollaborationInfo must each appear exactly once,
    /// MessageProperties and PayloadInfo are optional, and other children are logged and skipped;
    /// violations add error 1201 to O and throw.
    /// </summary>
    private void ParseUserMessage(XmlDocumentReader parser, XmlElementNode userMessage)
    {
        if (userMessage == null)
        {
            return;
        }
        ResetUserMessage();
        hasUserMessage = true;
        m(2, "Found UserMessage element.");
        // Bits in messageType: 1 PullRequest, 2 UserMessage, 4 Receipt, 8 Error; a message with a
        // user message and a receipt ends with 6. Only Eh resets it.
        messageType |= 2;
        // An MPC mismatch is only logged, and the received value replaces NQ; the message is not
        // rejected.
        if (!ibe160C.Pb.Dp(NQ))
        {
            string mpc = r(userMessage, "mpc", true);
            if (!ibe160C.Pb.fq(NQ, mpc))
            {
                string error = "The MPC in the response does not match the MPC in the request: expected: " + NQ + ", but was: " + mpc;
                m(0, error);
                this.SetMPC(mpc);
            }
        }
        XmlElementNode partyInfo = null;
        XmlElementNode messageInfo = null;
        XmlElementNode collaborationInfo = null;
        for (int i = 0;i < userMessage.T();i++)
        {
            XmlElementNode child = userMessage.d(i);
            if (child.q("MessageInfo"))
            {
                m(2, "Found MessageInfo element.");
                if (messageInfo != null)
                {
                    string error = "Invalid eb message (MessageInfo element can only occur once).";
                    m(0, error);
                    AddErrorForCode(1201);
                    throw new EdiEngineException(1201, error);
                }
                messageInfo = child;
                string messageId = v(child, "MessageId", true);
                // a is cleared first so SetMessageId may move the log files when the log path uses
                // %messageid%.
                this.a = false;
                SetMessageId(messageId);
                this.csf = messageId;
                this.f = v(child, "Timestamp", true);
                this.csg = v(child, "RefToMessageId", false);
                m(2, "\tMessageId: " + W + ", Timestamp: " + this.f);
                if (!ibe160C.Pb.Dp(csg))
                {
                    m(2, "\tRefToMessageId: " + this.csg);
                }
            } else if (child.q("PartyInfo"))
            {
                m(2, "Found PartyInfo element.");
                if (partyInfo != null)
                {
                    string error = "Invalid eb message (PartyInfo element can only occur once).";
                    m(0, error);
                    AddErrorForCode(1201);
                    throw new EdiEngineException(1201, error);
                }
                partyInfo = child;
                XmlElementNode from = null;
                XmlElementNode to = null;
                for (int partyIndex = 0;partyIndex < partyInfo.T();partyIndex++)
                {
                    XmlElementNode party = partyInfo.d(partyIndex);
                    if (party.q("From"))
                    {
                        // The error added to O uses 1201 (InvalidHeader) while the exception
                        // carries 1246 or 1247, which sp turns into 1201.
                        if (from != null)
                        {
                            string error = "Invalid eb message (From element can only occur once).";
                            m(0, error);
                            AddErrorForCode(1201);
                            throw new EdiEngineException(1246, error);
                        }
                        from = party;
                        m(2, "Found From element in PartyInfo.");
                        // Role is required, and every PartyId child is added with its optional
                        // type attribute.
                        this.g.x(v(from, "Role", true));
                        for (int idIndex = 0;idIndex < from.T();idIndex++)
                        {
                            XmlElementNode partyId = from.d(idIndex);
                            if (partyId.q("PartyId"))
                            {
                                this.g.K(partyId.QX(), r(partyId, "type", false));
                            }
                        }
                        m(2, "\tPartyId: " + this.g.e() + ", Role: " + this.g.C() + ", @type: " + this.g.r());
                    } else if (party.q("To"))
                    {
                        if (to != null)
                        {
                            string error = "Invalid eb message (To element can only occur once).";
                            m(0, error);
                            AddErrorForCode(1201);
                            throw new EdiEngineException(1247, error);
                        }
                        to = party;
                        m(2, "Found To element in PartyInfo.");
                        this.csn.x(v(to, "Role", true));
                        for (int idIndex = 0;idIndex < to.T();idIndex++)
                        {
                            XmlElementNode partyId = to.d(idIndex);
                            if (partyId.q("PartyId"))
                            {
                                this.csn.K(partyId.QX(), r(partyId, "type", false));
                            }
                        }
                        m(2, "\tPartyId: " + this.csn.e() + ", Role: " + this.csn.C() + ", @type: " + this.csn.r());
                    } else
                    {
                        string error = "Invalid eb message (unexpected element: " + party.j() + ").";
                        m(0, error);
                        AddErrorForCode(1201);
                        throw new EdiEngineException(1201, error);
                    }
                }
                if (from == null)
                {
                    string error = "Invalid eb message (Can not find From element).";
                    m(0, error);
                    AddErrorForCode(1201);
                    throw new EdiEngineException(1201, error);
                }
                if (to == null)
                {
                    string error = "Invalid eb message (Can not find To element).";
                    m(0, error);
                    AddErrorForCode(1201);
                    throw new EdiEngineException(1201, error);
                }
                // Runs once both parties are known, so a log path using %as4from% can move to the
                // sender's location.
                RefreshLogDirectoryForFrom();
            } else if (child.q("CollaborationInfo"))
            {
                m(2, "Found CollaborationInfo element.");
                if (collaborationInfo != null)
                {
                    string error = "Invalid eb message (CollaborationInfo element can only occur once).";
                    m(0, error);
                    AddErrorForCode(1201);
                    throw new EdiEngineException(1201, error);
                }
                collaborationInfo = child;
                // AgreementRef is optional, but Service, Action and ConversationId are required,
                // and o and v throw 1201 when one is missing.
                XmlElementNode agreementRef = o(collaborationInfo, "AgreementRef", false);
                if (agreementRef != null)
                {
                    m(2, "Found AgreementRef element.");
                    this.NG = agreementRef.QX();
                    this.NS = r(agreementRef, "type", false);
                    this.Nb = r(agreementRef, "pmode", false);
                    m(2, "\tAgreementRef: " + NG + ", @type: " + NS + ", @pmode: " + Nb);
                }
                XmlElementNode service = o(child, "Service", true);
                m(2, "Found Service element.");
                this.Nv = service.QX();
                this.Ne = r(service, "type", false);
                m(2, "\tService: " + Nv + ", @type: " + Ne);
                this.No = v(child, "Action", true);
                m(2, "Found Action element.");
                m(2, "\tAction: " + this.No);
                this.Nu = v(child, "ConversationId", true);
                m(2, "Found ConversationId element.");
                m(2, "\tConversationId: " + this.Nu);
            } else if (child.q("MessageProperties"))
            {
                m(2, "Found MessageProperties element.");
                // Each Property needs a name attribute; its type is optional and its value is the
                // element text.
                for (int propertyIndex = 0;propertyIndex < child.T();propertyIndex++)
                {
                    XmlElementNode property = child.d(propertyIndex);
                    if (property.q("Property"))
                    {
                        m(2, "Found Property element.");
                        IvC messageProperty = new IvC(r(property, "name", true), property.QX(), r(property, "type", false));
                        this.cso.Add(messageProperty);
                        m(2, "\tName: " + messageProperty.U() + ", Value: " + messageProperty.H() + ", @type: " + messageProperty.K());
                    }
                }
            } else if (child.q("PayloadInfo"))
            {
                m(2, "Found PayloadInfo element.");
                for (int partIndex = 0;partIndex < child.T();partIndex++)
                {
                    XmlElementNode partInfo = child.d(partIndex);
                    if (partInfo.q("PartInfo"))
                    {
                        m(2, "Found PartInfo element.");
                        // Each PartInfo becomes an IvE in csp before its properties are read;
                        // MimeType and CompressionType are matched by name, the name held in
                        // filenameProperty supplies the file name, and every other property is
                        // kept on the part.
                        IvE part = new IvE();
                        string href;
                        href = r(partInfo, "href", false);
                        part.Qg(href);
                        csp.Add(part);
                        bool hasMimeType = false;
                        bool hasFileName = false;
                        XmlElementNode partProperties;
                        partProperties = o(partInfo, "PartProperties", false);
                        if (partProperties != null)
                        {
                            m(2, "Found PartProperties element.");
                            for (int propertyIndex = 0;propertyIndex < partProperties.T();propertyIndex++)
                            {
                                XmlElementNode property = partProperties.d(propertyIndex);
                                if (property.q("Property"))
                                {
                                    m(2, "Found Property element.");
                                    string propertyName = r(property, "name", true);
                                    string propertyValue = property.QX();
                                    m(2, "\tName: " + propertyName + ", Value: " + propertyValue);
                                    if (Iul.l(propertyName, "MimeType"))
                                    {
                                        part.r(propertyValue);
                                        part.C(propertyValue);
                                        hasMimeType = true;
                                    } else if (Iul.l(propertyName, "CompressionType"))
                                    {
                                        part.A(propertyValue);
                                    } else if (Iul.l(propertyName, filenameProperty))
                                    {
                                        part.x(propertyValue);
                                        part.i(propertyValue);
                                        hasFileName = true;
                                    } else
                                    {
                                        IvC extraProperty = new IvC(propertyName, propertyValue);
                                        part.QO(extraProperty);
                                    }
                                }
                            }
                        }
                        // Where PartProperties gave no MIME type or file name, they are read from
                        // the matching MIME entity: the SOAP body for a "#" href or one for which
                        // Pb.Dp holds, or the attachment after "cid:". For the file name XH is
                        // tried first and Xn when XH gives nothing.
                        IEm source = null;
                        if (ibe160C.Pb.Dp(href) || href.StartsWith("#"))
                        {
                            source = ctj.VV();
                        } else if (part.m().StartsWith("cid:"))
                        {
                            source = ctj.fR(part.m().Substring(4));
                        }
                        if (source != null)
                        {
                            if (!hasMimeType)
                            {
                                TextValue mimeType = new TextValue();
                                source.H(mimeType);
                                if (mimeType.w() > 0)
                                {
                                    part.r(mimeType.x());
                                }
                            }
                            if (!hasFileName)
                            {
                                TextValue fileName = new TextValue();
                                source.XH(fileName);
                                TextValue name = new TextValue();
                                source.Xn(name);
                                if (fileName.w() <= 0)
                                {
                                    fileName = name;
                                }
                                if (fileName.w() > 0)
                                {
                                    part.QQ(fileName.x());
                                    part.i(name.x());
                                    part.H(name.x());
                                }
                            }
                        }
                        part.Qr(false);
                    }
                }
            } else
            {
                m(2, "Unknown element " + child.j());
            }
        }
        // The required-section checks run after the loop, so a missing section is reported only
        // once all children have been read.
        if (partyInfo == null)
        {
            string error = "Invalid eb message (Can not find PartyInfo element).";
            m(0, error);
            AddErrorForCode(1201);
            throw new EdiEngineException(1201, error);
        }
        if (messageInfo == null)
        {
            string error = "Invalid eb message (Can not find MessageInfo element).";
            m(0, error);
            AddErrorForCode(1201);
            throw new EdiEngineException(1201, error);
        }
        if (collaborationInfo == null)
        {
            string error = "Invalid eb message (Can not find CollaborationInfo element).";
            m(0, error);
            AddErrorForCode(1201);
            throw new EdiEngineException(1201, error);
        }
    }
    /// <summary>
    /// Stores a received PullRequest in the same fields j uses to write one; mpc always replaces
    /// NQ, and absent children leave the previous values.
    /// </summary>
    private void ParsePullRequest(XmlDocumentReader parser, XmlElementNode pullRequest)
    {
        NQ = IEt.r(pullRequest, "mpc");
        for (int i = 0;i < pullRequest.T();i++)
        {
            XmlElementNode child = pullRequest.d(i);
            if (child.q("RefToMessageId"))
            {
                csj = child.QX();
            } else if (child.q("ConversationId"))
            {
                R = child.QX();
            } else if (child.q("AgreementRef"))
            {
                csk = child.QX();
            } else if (child.q("Service"))
            {
                csl = child.QX();
                csm = IEt.r(child, "type");
            } else if (child.q("Action"))
            {
                L = child.QX();
            }
        }
    }
    /// <summary>
    /// Returns a new receipt object for one Receipt element. With TransformReceipt on, its text is
    /// taken from the raw message by a 1-based path, e.g. "SignalMessage[1]/Receipt[2]" for the
    /// second receipt in the first signal, and passed through IEt.x with exclusive c14n; otherwise
    /// the element's raw source range bbv to bbw is copied.
    /// </summary>
    protected internal virtual Ivn cO(XmlDocumentReader parser, XmlElementNode receipt, int signalIndex, int receiptIndex)
    {
        csq = new Ivn();
        if (this.K())
        {
            csq.F(IEt.x(ctj.pL(), "/Envelope/Header/Messaging/SignalMessage[" + (signalIndex) + "]/Receipt[" + (receiptIndex) + "]", "http://www.w3.org/2001/10/xml-exc-c14n#", ""));
        } else
        {
            csq.F(parser.q(receipt.bbv, receipt.bbw));
        }
        return csq;
    }
    /// <summary>
    /// errorCode and severity attributes are required; the severity text goes through AO, so
    /// anything other than "failure" becomes 0.
    /// </summary>
    private Ivu ParseError(XmlElementNode errorElement)
    {
        Ivu error = new Ivu();
        error.C(r(errorElement, "origin", false));
        error.b(r(errorElement, "category", false));
        error.A(r(errorElement, "errorCode", true));
        error.w(AO(r(errorElement, "severity", true)));
        error.n(r(errorElement, "refToMessageInError", false));
        error.v(v(errorElement, "Description", false));
        error.l(v(errorElement, "ErrorDetail", false));
        error.q(r(errorElement, "shortDescription", false));
        return error;
    }
    /// <summary>
    /// Adds an ebMS error for an engine code: 1201, 1225, 1226, 1231, 1232 give EBMS:0009
    /// InvalidHeader; 1227, 1229, 1230, 1242 EBMS:0101; 1236, 1238 EBMS:0102; 1220 EBMS:0303; 1239,
    /// 1240 EBMS:0103; 1214 EBMS:0302; 1204 EBMS:0011; any other EBMS:0004. Severity is always 1
    /// and the description empty.
    /// </summary>
    private void AddErrorForCode(int code)
    {
        string errorCode = "";
        string description = "";
        string shortDescription = "";
        string refToMessageInError = "";
        string category = "Communication";
        int severity = 1;
        if (code == 1225 || code == 1201 || code == 1226 || code == 1231 || code == 1232)
        {
            errorCode = "EBMS:0009";
            shortDescription = "InvalidHeader";
            category = "Unpackaging";
            refToMessageInError = GetMessageId();
        } else if (code == 1242)
        {
            errorCode = "EBMS:0101";
            shortDescription = "FailedAuthentication";
            category = "Processing";
            // Only 1242 refers to the pull request id from CB(); every other code refers to the
            // user message id.
            refToMessageInError = CB();
        } else if (code == 1230 || code == 1227 || code == 1229)
        {
            errorCode = "EBMS:0101";
            shortDescription = "FailedAuthentication";
            category = "Processing";
            refToMessageInError = GetMessageId();
        } else if (code == 1238 || code == 1236)
        {
            errorCode = "EBMS:0102";
            shortDescription = "FailedDecryption";
            category = "Processing";
            refToMessageInError = GetMessageId();
        } else if (code == 1220)
        {
            errorCode = "EBMS:0303";
            shortDescription = "DecompressionFailure";
            category = "Communication";
            refToMessageInError = GetMessageId();
        } else if (code == 1239 || code == 1240)
        {
            errorCode = "EBMS:0103";
            shortDescription = "PolicyNoncompliance";
            category = "Processing";
            refToMessageInError = GetMessageId();
        } else if (code == 1214 || code == 1240)
        {
            errorCode = "EBMS:0302";
            shortDescription = "InvalidReceipt";
            category = "Communication";
            refToMessageInError = GetMessageId();
        } else if (code == 1204)
        {
            errorCode = "EBMS:0011";
            shortDescription = "ExternalPayloadError";
            category = "Content";
            refToMessageInError = GetMessageId();
        } else
        {
            errorCode = "EBMS:0004";
            shortDescription = "Other";
            category = "Content";
            refToMessageInError = GetMessageId();
        }
        Ivu error = new Ivu(errorCode, severity, description, shortDescription);
        error.n(refToMessageInError);
        error.b(category);
        this.O.Add(error);
    }
    /// <summary>
    /// Optional attributes and child elements are written only when their values pass the check;
    /// P(false) afterwards lets Cs remove the error before the next build.
    /// </summary>
    private void WriteError(XmlDocumentWriter writer, Ivu error)
    {
        writer.T(ebPrefix + ":Error", "http://docs.oasis-open.org/ebxml-msg/ebms/v3.0/ns/core/200704/");
        writer.W("errorCode", "", error.S());
        writer.W("severity", "", AK(error.b()));
        if (!ibe160C.Pb.Dp(error.q()))
        {
            writer.W("origin", "", error.q());
        }
        if (!ibe160C.Pb.Dp(error.w()))
        {
            writer.W("category", "", error.w());
        }
        if (!ibe160C.Pb.Dp(error.d()))
        {
            writer.W("refToMessageInError", "", error.d());
        }
        if (!ibe160C.Pb.Dp(error.j()))
        {
            writer.W("shortDescription", "", error.j());
        }
        if (!ibe160C.Pb.Dp(error.i()))
        {
            writer.M(ebPrefix + ":Description", "http://docs.oasis-open.org/ebxml-msg/ebms/v3.0/ns/core/200704/", error.i());
        }
        if (!ibe160C.Pb.Dp(error.l()))
        {
            writer.M(ebPrefix + ":ErrorDetail", "http://docs.oasis-open.org/ebxml-msg/ebms/v3.0/ns/core/200704/", error.l());
        }
        error.P(false);
        writer.C();
    }
    /// <summary>
    /// The SignalMessage is written unless Pb.Dp holds for content and O is empty; writeErrors
    /// chooses between writing the error elements and inserting content as raw XML with writer.U.
    /// </summary>
    private void WriteSignalMessage(XmlDocumentWriter writer, string content, string messageId, string timestamp, string refToMessageId, bool writeErrors)
    {
        if (!ibe160C.Pb.Dp(content) || this.O.j() != 0)
        {
            writer.T(ebPrefix + ":SignalMessage", "http://docs.oasis-open.org/ebxml-msg/ebms/v3.0/ns/core/200704/");
            writer.T(ebPrefix + ":MessageInfo", "http://docs.oasis-open.org/ebxml-msg/ebms/v3.0/ns/core/200704/");
            writer.M(ebPrefix + ":Timestamp", "http://docs.oasis-open.org/ebxml-msg/ebms/v3.0/ns/core/200704/", timestamp);
            writer.M(ebPrefix + ":MessageId", "http://docs.oasis-open.org/ebxml-msg/ebms/v3.0/ns/core/200704/", messageId);
            if (!ibe160C.Pb.Dp(refToMessageId))
            {
                writer.M(ebPrefix + ":RefToMessageId", "http://docs.oasis-open.org/ebxml-msg/ebms/v3.0/ns/core/200704/", refToMessageId);
            }
            writer.C();
            if (writeErrors)
            {
                for (int i = 0;i < this.O.j();i++)
                {
                    WriteError(writer, (Ivu) this.O.T(i));
                }
            } else
            {
                writer.U(content);
            }
            writer.C();
        }
    }
    /// <summary>
    /// Writes the UserMessage element and turns each payload into a MIME part or the SOAP body of
    /// message; nothing is written when csp is empty. Missing parties, Service or Action throw 1210
    /// before any output.
    /// </summary>
    private void BuildUserMessage(XmlDocumentWriter writer, IEK message, string refToMessageId)
    {
        m(1, "Started building user message.");
        if (csp == null || csp.j() <= 0)
        {
        } else
        {
            if (this.g == null || this.g.A() == 0 || ibe160C.Pb.Dp(this.g.C()))
            {
                throw new EdiEngineException(1210, "Id and Role of AS4From are required.");
            }
            if (csn == null || csn.A() == 0 || ibe160C.Pb.Dp(csn.C()))
            {
                throw new EdiEngineException(1210, "Id and Role of AS4To are required.");
            }
            if (ibe160C.Pb.Dp(Nv))
            {
                throw new EdiEngineException(1210, "Service is required.");
            }
            if (ibe160C.Pb.Dp(No))
            {
                throw new EdiEngineException(1210, "ServiceAction is required.");
            }
            writer.T(ebPrefix + ":UserMessage", "http://docs.oasis-open.org/ebxml-msg/ebms/v3.0/ns/core/200704/");
            if (!ibe160C.Pb.Dp(NQ))
            {
                writer.W("mpc", "", NQ);
            }
            // A new id is generated unless W is set and was supplied through Ih.
            if (ibe160C.Pb.Dp(W) || !this.a)
            {
                string messageId = NewMessageId();
                SetMessageId(messageId);
            }
            m(2, "Building UserMessage at id: " + W);
            m(2, "Building MessageInfo element.");
            writer.T(ebPrefix + ":MessageInfo", "http://docs.oasis-open.org/ebxml-msg/ebms/v3.0/ns/core/200704/");
            writer.M(ebPrefix + ":Timestamp", "http://docs.oasis-open.org/ebxml-msg/ebms/v3.0/ns/core/200704/", NewTimestamp());
            writer.M(ebPrefix + ":MessageId", "http://docs.oasis-open.org/ebxml-msg/ebms/v3.0/ns/core/200704/", W);
            // Profile 1 never writes RefToMessageId and later writes an empty ConversationId;
            // other profiles use Nu or, when Pb.Dp holds for it, the message id itself.
            if (cse != 1)
            {
                if (!ibe160C.Pb.Dp(refToMessageId))
                {
                    writer.M(ebPrefix + ":RefToMessageId", "http://docs.oasis-open.org/ebxml-msg/ebms/v3.0/ns/core/200704/", refToMessageId);
                }
            }
            m(2, "Building UserMessage with RefToMessageId: " + refToMessageId);
            writer.C();
            m(2, "Building PartyInfo element.");
            writer.T(ebPrefix + ":PartyInfo", "http://docs.oasis-open.org/ebxml-msg/ebms/v3.0/ns/core/200704/");
            writer.T(ebPrefix + ":From", "http://docs.oasis-open.org/ebxml-msg/ebms/v3.0/ns/core/200704/");
            for (int i = 0;i < this.g.A();i++)
            {
                writer.T(ebPrefix + ":PartyId", "http://docs.oasis-open.org/ebxml-msg/ebms/v3.0/ns/core/200704/");
                if (!ibe160C.Pb.Dp(this.g.i(i)))
                {
                    writer.W("type", "", this.g.i(i));
                }
                writer.G(this.g.T(i));
                writer.C();
            }
            writer.M(ebPrefix + ":Role", "http://docs.oasis-open.org/ebxml-msg/ebms/v3.0/ns/core/200704/", this.g.C());
            writer.C();
            writer.T(ebPrefix + ":To", "http://docs.oasis-open.org/ebxml-msg/ebms/v3.0/ns/core/200704/");
            for (int i = 0;i < csn.A();i++)
            {
                writer.T(ebPrefix + ":PartyId", "http://docs.oasis-open.org/ebxml-msg/ebms/v3.0/ns/core/200704/");
                if (!ibe160C.Pb.Dp(csn.i(i)))
                {
                    writer.W("type", "", csn.i(i));
                }
                writer.G(csn.T(i));
                writer.C();
            }
            writer.M(ebPrefix + ":Role", "http://docs.oasis-open.org/ebxml-msg/ebms/v3.0/ns/core/200704/", this.csn.C());
            writer.C();
            writer.C();
            RefreshLogDirectoryForFrom();
            m(2, "Building CollaborationInfo element.");
            writer.T(ebPrefix + ":CollaborationInfo", "http://docs.oasis-open.org/ebxml-msg/ebms/v3.0/ns/core/200704/");
            if (!ibe160C.Pb.Dp(NG))
            {
                writer.T(ebPrefix + ":AgreementRef", "http://docs.oasis-open.org/ebxml-msg/ebms/v3.0/ns/core/200704/");
                if (!ibe160C.Pb.Dp(NS))
                {
                    writer.W("type", "", NS);
                }
                if (!ibe160C.Pb.Dp(Nb))
                {
                    writer.W("pmode", "", Nb);
                }
                writer.G(NG);
                writer.C();
            }
            writer.T(ebPrefix + ":Service", "http://docs.oasis-open.org/ebxml-msg/ebms/v3.0/ns/core/200704/");
            if (!ibe160C.Pb.Dp(Ne))
            {
                writer.W("type", "", Ne);
            }
            writer.G(Nv);
            writer.C();
            writer.M(ebPrefix + ":Action", "http://docs.oasis-open.org/ebxml-msg/ebms/v3.0/ns/core/200704/", No);
            if (cse == 1)
            {
                writer.M(ebPrefix + ":ConversationId", "http://docs.oasis-open.org/ebxml-msg/ebms/v3.0/ns/core/200704/", "");
            } else
            {
                writer.M(ebPrefix + ":ConversationId", "http://docs.oasis-open.org/ebxml-msg/ebms/v3.0/ns/core/200704/", ibe160C.Pb.Dp(Nu) ? W : Nu);
            }
            writer.C();
            if (cso != null && cso.j() > 0)
            {
                m(2, "Building MessageProperties element.");
                writer.T(ebPrefix + ":MessageProperties", "http://docs.oasis-open.org/ebxml-msg/ebms/v3.0/ns/core/200704/");
                for (int i = 0;i < cso.j();i++)
                {
                    IvC property = (IvC) cso.T(i);
                    writer.T(ebPrefix + ":Property", "http://docs.oasis-open.org/ebxml-msg/ebms/v3.0/ns/core/200704/");
                    writer.W("name", "", property.U());
                    if (!ibe160C.Pb.Dp(property.K()))
                    {
                        writer.W("type", "", property.K());
                    }
                    writer.G(property.H());
                    writer.C();
                }
                writer.C();
            }
            m(2, "Building PayloadInfo element.");
            writer.T(ebPrefix + ":PayloadInfo", "http://docs.oasis-open.org/ebxml-msg/ebms/v3.0/ns/core/200704/");
            IvE bodyPart = null;
            // The first part with no content id and an XML type per IEm.Xa goes into the SOAP body
            // with an empty id, unless AttachXMLFiles or profile 1 forces attachments; any other
            // part without an id gets one from NewContentId. Parts whose KR() is false are skipped
            // in both loops.
            bool attachAll = attachXmlFiles || cse == 1;
            for (int i = 0;i < csp.j();i++)
            {
                IvE part = (IvE) csp.T(i);
                if (!part.KR())
                {
                    continue;
                }
                if (ibe160C.Pb.Dp(part.m()))
                {
                    if (!attachAll && bodyPart == null && IEm.Xa(part.T()))
                    {
                        part.Qg("");
                        bodyPart = part;
                    } else
                    {
                        part.Qg(NewContentId());
                    }
                }
                writer.T(ebPrefix + ":PartInfo", "http://docs.oasis-open.org/ebxml-msg/ebms/v3.0/ns/core/200704/");
                if (!ibe160C.Pb.Dp(part.m()))
                {
                    writer.W("href", "", "cid:" + part.m());
                }
                writer.T(ebPrefix + ":PartProperties", "http://docs.oasis-open.org/ebxml-msg/ebms/v3.0/ns/core/200704/");
                EngineArrayList properties = new EngineArrayList();
                // With compression format 1 a part gets a CompressionType of application/gzip and
                // is marked through Qu(true) and A, except XML parts while CompressXmlPayloads is
                // off.
                if (GetCompressionFormat() == 1)
                {
                    if (!(IEm.Xa(part.T()) && !this.compressXmlPayloads))
                    {
                        properties.Add(new IvC("CompressionType", "application/gzip"));
                        part.Qu(true);
                        part.A("application/gzip");
                    }
                }
                if (!ibe160C.Pb.Dp(part.T()))
                {
                    properties.Add(new IvC("MimeType", part.T()));
                }
                // Extra properties kept on the part are appended after CompressionType and
                // MimeType through properties.H(part.Kj()).
                if (part.U() > 0)
                {
                    properties.H(part.Kj());
                }
                for (int propertyIndex = 0;propertyIndex < properties.j();propertyIndex++)
                {
                    IvC property = (IvC) properties.T(propertyIndex);
                    writer.T(ebPrefix + ":Property", "http://docs.oasis-open.org/ebxml-msg/ebms/v3.0/ns/core/200704/");
                    writer.W("name", "", property.U());
                    writer.G(property.H());
                    writer.C();
                }
                // When filenameProperty is set, a property of that name carries part.i().
                if (!ibe160C.Pb.Dp(filenameProperty))
                {
                    writer.T(ebPrefix + ":Property", "http://docs.oasis-open.org/ebxml-msg/ebms/v3.0/ns/core/200704/");
                    writer.W("name", "", filenameProperty);
                    writer.G(part.i());
                    writer.C();
                }
                writer.C();
                writer.C();
            }
            writer.C();
            writer.C();
            m(2, "UserMessage XML is ready. Starting to build SOAP message");
            // Second pass: each part becomes an IEm built from a file path S(), a stream y() or
            // bytes K(); for a file part where KO() is true the file is opened as an input stream
            // instead of being handed over by path.
            for (int i = 0;i < csp.j();i++)
            {
                IvE part = (IvE) csp.T(i);
                if (!part.KR())
                {
                    continue;
                }
                IEm mimePart = null;
                EngineStream input = null;
                bool closeInput = false;
                // A file part with KO() false is passed to IEm by path together with its content
                // id, or a new IEt.b() id when Pb.Dp holds for the id.
                if (!ibe160C.Pb.Dp(part.S()))
                {
                    if (part.KO())
                    {
                        mimePart = new IEm();
                        mimePart.T(Nf);
                        mimePart.XQ(this.x());
                        closeInput = true;
                        try
                        {
                            input = new FileInputStream(part.S());
                        } catch (System.IO.FileNotFoundException )
                        {
                            // this is thrown if the file does not exist
                            m(0, "Error opening file to compress.");
                            throw new EdiEngineException(1221, "Input file not found: " + part.S());
                        }
                    } else
                    {
                        mimePart = new IEm(part.S());
                        mimePart.T(Nf);
                        mimePart.XQ(this.x());
                        string contentId = part.m();
                        if (ibe160C.Pb.Dp(contentId))
                        {
                            contentId = IEt.b();
                        }
                        mimePart.F(contentId);
                    }
                } else
                {
                    mimePart = new IEm();
                    mimePart.T(Nf);
                    mimePart.XQ(this.x());
                    input = part.y();
                    if (input != null)
                    {
                        mimePart.XJ(input);
                    } else
                    {
                        try
                        {
                            mimePart.XY(part.K());
                        } catch (EdiEngineException )
                        {
                            throw new EdiEngineException(1224, "Error setting content for data at index " + (i) + " .");
                        }
                    }
                }
                // Every part gets the CloseStreamAfterProcessing flag, its content id, its MIME
                // type and the XL flag set while recipient certificates exist.
                mimePart.Xo(closeStreamAfterProcessing);
                mimePart.F(part.m());
                mimePart.r(part.T());
                mimePart.XL((this.additionalItems.j() > 0));
                // The body part is serialized into a buffer and set as the SOAP body through fm,
                // closing its input when this method opened it or CloseStreamAfterProcessing is
                // on; every other part is added to message.pI().
                if (object.ReferenceEquals(part, bodyPart))
                {
                    ByteBuffer body = new ByteBuffer();
                    mimePart.n(body);
                    message.fm(body.S());
                    if ((closeInput || closeStreamAfterProcessing) && input != null)
                    {
                        try
                        {
                            input.EV();
                        } catch (System.IO.IOException )
                        {
                            m(0, "Error closing file stream.");
                        }
                    }
                } else
                {
                    // Attachments also get the QuoteFilename flag and the part's i() value through
                    // Xr and Xv.
                    mimePart.b(q());
                    mimePart.Xr(part.i());
                    mimePart.Xv(part.i());
                    if (part.KO())
                    {
                        // Compress after MIME headers have been built.
                        IEr compressed = new IEr(Nf, "");
                        // The content is gzipped in 4096-byte chunks into a temporary IEr under Nf
                        // and attached with XP, with part.j() passed to r; the source stream is
                        // closed here only when this method opened the file.
                        if (input == null)
                        {
                            input = new MemoryInputStream(part.K());
                        }
                        GzipOutputStream gzip = new GzipOutputStream(compressed.T());
                        try
                        {
                            byte[] buffer = new byte[4096];
                            while (true)
                            {
                                int read = input.ca(buffer);
                                if (read <= 0)
                                {
                                    gzip.EV();
                                    break;
                                }
                                gzip.Q(buffer, 0, read);
                            }
                        } catch (System.IO.IOException )
                        {
                            m(0, "Error compressing file.");
                            throw new EdiEngineException(1222, "Error compressing file.");
                        } finally
                        {
                            if (closeInput && input != null)
                            {
                                try
                                {
                                    input.EV();
                                } catch (System.IO.IOException )
                                {
                                    m(0, "Error closing file stream.");
                                }
                            }
                        }
                        compressed.K();
                        if (closeStreamAfterProcessing)
                        {
                            // With CloseStreamAfterProcessing on, UU is called on the part;
                            // otherwise its stream is cleared with XJ(null) before the compressed
                            // data is attached.
                            mimePart.UU();
                        } else
                        {
                            mimePart.XJ(null);
                        }
                        mimePart.XP(compressed);
                        mimePart.r(part.j());
                    }
                    message.pI().Add(mimePart);
                }
            }
            m(1, "Finished building user message.");
        }
    }
    /// <summary>
    /// Builds J as the receipt for refToMessageId: a signed original gives one
    /// MessagePartNRInformation per SignedInfo Reference under NonRepudiationInformation, an
    /// unsigned one a copy of its UserMessage. With TransformReceipt on the copies go through
    /// exclusive c14n, otherwise they are taken raw; an original without UserMessage throws 1205.
    /// </summary>
    private void BuildReceipt(string refToMessageId, string originalMessage, string securityPath)
    {
        this.J = new Ivn();
        this.J.G(refToMessageId);
        XmlDocumentWriter writer = new XmlDocumentWriter(this, adf);
        writer.K("");
        writer.x("");
        writer.T(this.ebPrefix + ":Receipt", "http://docs.oasis-open.org/ebxml-msg/ebms/v3.0/ns/core/200704/");
        XmlDocumentReader parser = new XmlDocumentReader(this, adf);
        parser.Qr(true);
        parser.Qe(originalMessage);
        // When Pb.Dp holds for securityPath, /Envelope/Header/Security is used if present;
        // otherwise the reference path is not checked and the UserMessage branch runs.
        if (ibe160C.Pb.Dp(securityPath))
        {
            if (parser.QY("/Envelope/Header/Security"))
            {
                securityPath = "/Envelope/Header/Security";
            }
        }
        string referencePath = securityPath + "/Signature/SignedInfo/Reference";
        if (!ibe160C.Pb.Dp(securityPath) && parser.QY(referencePath))
        {
            // reference.l() is used as the SignedInfo element, and all its children are walked,
            // not only the first Reference matched by the path.
            XmlElementNode reference = parser.QJ(referencePath);
            writer.T("ebbp:NonRepudiationInformation", "http://docs.oasis-open.org/ebxml-bp/ebbp-signals-2.0");
            XmlElementNode signedInfo = reference.l();
            int referenceCount = 0;
            for (int i = 0;i < signedInfo.T();i++)
            {
                reference = signedInfo.d(i);
                if (!reference.q("Reference"))
                {
                    continue;
                }
                // referenceCount counts only Reference children and gives the 1-based index for
                // the path, so the second Reference is addressed as "Reference[2]".
                referenceCount++;
                writer.T("ebbp:MessagePartNRInformation", "http://docs.oasis-open.org/ebxml-bp/ebbp-signals-2.0");
                if (this.K())
                {
                    writer.U(IEt.X(originalMessage, referencePath + "[" + (referenceCount) + "]", "http://www.w3.org/2001/10/xml-exc-c14n#", "", true, false));
                } else
                {
                    writer.U(parser.q(reference.bbv, reference.bbw));
                }
                writer.C();
            }
            writer.C();
        } else
        {
            XmlElementNode userMessage = parser.QJ("/Envelope/Header/Messaging/UserMessage");
            if (userMessage == null)
            {
                m(0, "Unknown orginal message.");
                throw new EdiEngineException(1205, "Unknown original message.");
            }
            if (this.K())
            {
                writer.U(IEt.x(originalMessage, userMessage.v(), "http://www.w3.org/2001/10/xml-exc-c14n#", ""));
            } else
            {
                writer.U(parser.q(userMessage.bbv, userMessage.bbw));
            }
        }
        writer.H();
        this.J.F(ibe160C.Pb.Dm(writer.F()));
    }
    /// <summary>
    /// Handles the marker file for one id in the log directory: returns 1 when it exists, 0 when
    /// create is set and a new file was made, and 2 otherwise, including when Eg yields no name, on
    /// a write failure (the partial file is removed) and on any exception, which is only logged at
    /// debug level.
    /// </summary>
    private int CheckMessageIdFile(bool create, string idName, string content)
    {
        try
        {
            string directory = GetLogDirectory().Trim();
            // A trailing slash or backslash is removed before FilePath.o() and the name from Eg
            // are appended.
            if (directory.EndsWith("\\") || directory.EndsWith("/"))
            {
                directory = ibe160C.Pb.W(directory, 0, directory.Length - 1);
            }
            TextBuilder path = new TextBuilder();
            path.hg(directory + FilePath.o());
            if (this.Eg(path, idName))
            {
                FilePath file = new FilePath(path.H());
                if (file.v())
                {
                    return 1;
                }
                if (create && file.wX())
                {
                    EngineStream output = null;
                    try
                    {
                        if (content != null && content.Length > 0)
                        {
                            output = new FileOutputStream(file);
                            output.cz(ibe160C.Pb.Dw(file.j()));
                            output.EX();
                            output.EV();
                            output = null;
                        }
                    } catch (Exception )
                    {
                        if (output != null)
                            output.EV();
                        file.P();
                        return 2;
                    }
                    return 0;
                }
            }
        } catch (Exception ex)
        {
            m(2, EdiEngineException.G(ex));
        }
        return 2;
    }
    private string NewContentId()
    {
        return IEt.b() + "@" + Cy();
    }
    private string NewMessageId()
    {
        return IEt.b() + "@" + Cy();
    }
    private string NewTimestamp()
    {
        return IEt.A();
    }
    /// <summary>
    /// Stores a new message id and moves the log files only when the log path or ee() contains
    /// %messageid% (compared in lowercase) and a is false. The same id, or a null X, changes
    /// nothing.
    /// </summary>
    private void SetMessageId(string messageId)
    {
        if (messageId.Equals(W) || this.X == null)
        {
            return;
        }
        W = messageId;
        if (!(X.x().ToLower().Contains("%messageid%") || ee().ToLower().Contains("%messageid%")))
            return;

        if (a)
            return;

        RefreshLogDirectory();
    }
    /// <summary>
    /// Recomputes the log location after X.w and X.v; if the log file name changed, every file in
    /// the old directory is moved to the new directory under the new name plus the part Pb.fE
    /// returns from its first '.', replacing existing targets. The old directory is deleted when
    /// the directory itself changed.
    /// </summary>
    private void RefreshLogDirectory()
    {
        string oldDirectory = GetLogDirectory();
        string oldLogName = GetLogFile();
        this.X.w();
        this.X.v();
        if (!oldLogName.Equals(GetLogFile()))
        {
            // The log directory has changed.
            FilePath newLog = new FilePath(GetLogFile());
            string newLogName = newLog.j();
            FilePath oldDir = new FilePath(oldDirectory);
            FilePath[] files = oldDir.wQ();
            for (int i = 0;i < files.Length;i++)
            {
                string fileName = files[i].j();
                string extension = ibe160C.Pb.fE(fileName, fileName.IndexOf('.'));
                FilePath target = new FilePath(GetLogDirectory(), newLogName + extension);
                if (target.j().Equals(fileName))
                {
                    continue;
                }
                if (target.v())
                {
                    target.P();
                }
                wx.W(files[i], target);
            }
            if (!GetLogDirectory().Equals(oldDirectory))
            {
                oldDir.P();
            }
        }
    }
    /// <summary>
    /// Moves the log files only when the log path or ee() contains %as4from% in any case.
    /// </summary>
    private void RefreshLogDirectoryForFrom()
    {
        if (!(X.x().ToLower().Contains("%as4from%") || ee().ToLower().Contains("%as4from%")))
            return;
        RefreshLogDirectory();
    }
    /// <summary>
    /// Reads one SignalMessage: MessageInfo supplies id, timestamp and RefToMessageId, Error
    /// entries go into O, a PullRequest fills the pull fields and each Receipt goes through cO. The
    /// id and timestamp are then kept as an error signal if any Error was found, else as a pull
    /// request, else as a receipt whose RefToMessageId is set.
    /// </summary>
    private void ParseSignalMessage(XmlDocumentReader parser, XmlElementNode signal, int signalIndex)
    {
        if (signal == null)
            return;
        m(2, "Found SignalMessage element.");
        string messageId = "";
        string timestamp = "";
        string refToMessageId = "";
        bool hasError = false;
        bool hasPullRequest = false;
        int receiptCount = 0;
        Ivn receiptInfo = null;
        for (int i = 0;i < signal.T();i++)
        {
            XmlElementNode child = signal.d(i);
            if (child.q("MessageInfo"))
            {
                m(2, "Found MessageInfo element.");
                messageId = v(child, "MessageId", true);
                timestamp = v(child, "Timestamp", true);
                refToMessageId = v(child, "RefToMessageId", false);
                m(2, "\tMessageId: " + messageId + ", Timestamp: " + timestamp);
                if (!ibe160C.Pb.Dp(refToMessageId))
                {
                    m(2, "\tRefToMessageId: " + refToMessageId);
                }
            } else if (child.q("Error"))
            {
                messageType |= 8;
                hasError = true;
                m(2, "Found Error element.");
                Ivu error = ParseError(child);
                // An error refers to the signal's RefToMessageId unless it has its own
                // refToMessageInError attribute; MessageInfo must come before the Error for the
                // first value to be available.
                error.n(refToMessageId);
                string refToMessageInError = r(child, "refToMessageInError", false);
                if (!ibe160C.Pb.Dp(refToMessageInError))
                {
                    error.n(refToMessageInError);
                }
                this.O.Add(error);
                // P(false) marks a received error so Cs drops it before j writes errors of its
                // own.
                error.P(false);
                m(2, "\t@errorCode: " + error.S() + ", @severity: " + AK(error.b()) + ", Description: " + error.i());
            } else if (child.q("PullRequest"))
            {
                messageType |= 1;
                hasPullRequest = true;
                ParsePullRequest(parser, child);
            } else if (child.q("Receipt"))
            {
                receiptCount++;
                messageType |= 4;
                receiptInfo = cO(parser, child, signalIndex, receiptCount);
            } else
            {
                m(2, "Unknown element " + child.j());
            }
        }
        if (hasError)
        {
            Nd = messageId;
            NN = timestamp;
        } else if (hasPullRequest)
        {
            this.csh = messageId;
            this.csi = timestamp;
        } else
        {
            t = messageId;
            z = timestamp;
            receiptInfo.G(refToMessageId);
        }
    }
    /// <summary>
    /// Clears the user message fields, both parties, properties, payload parts and MIME headers; a
    /// and hasUserMessage are left to the caller.
    /// </summary>
    private void ResetUserMessage()
    {
        W = "";
        csf = "";
        this.f = "";
        csg = "";
        this.g.x();
        csn.x();
        NG = "";
        NS = "";
        Nb = "";
        Nv = "";
        Ne = "";
        No = "";
        Nu = "";
        cso.Clear();
        csp.Clear();
        csz.Clear();
    }
    /// <summary>
    /// Checks that fileName resolves to a path strictly inside directory. A separator is appended
    /// to the base so "/data/r" does not accept "/data/r2/x", the length test rejects the directory
    /// itself, the prefix test ignores case, and any exception gives false; "../x.msg" resolves
    /// outside and gives false.
    /// </summary>
    private static bool IsInsideDirectory(string directory, string fileName)
    {
        try
        {
            string basePath = System.IO.Path.GetFullPath(directory);
            if (!basePath.EndsWith(System.IO.Path.DirectorySeparatorChar.ToString()) && !basePath.EndsWith(System.IO.Path.AltDirectorySeparatorChar.ToString()))
            {
                basePath = basePath + System.IO.Path.DirectorySeparatorChar;
            }
            string fullPath = System.IO.Path.GetFullPath(System.IO.Path.Combine(basePath, fileName));
            return fullPath.Length > basePath.Length && fullPath.StartsWith(basePath, StringComparison.OrdinalIgnoreCase);
        } catch (Exception )
        {
            return false;
        }
    }
    /// <summary>
    /// Writes data to fileName in AsyncReceiptInfoDir, creating the directory when needed and
    /// overwriting an existing file; nothing happens without a directory, and a name outside it or
    /// an IO failure throws 1215.
    /// </summary>
    private void SaveAsyncReceiptInfo(string fileName, string data)
    {
        if (!ibe160C.Pb.Dp(asyncReceiptInfoDir))
        {
            if (!IsInsideDirectory(asyncReceiptInfoDir, fileName))
            {
                m(0, "Error saving data to AsyncReceiptInfoDir (Invalid file name).");
                throw new EdiEngineException(1215, "Error saving data to AsyncReceiptInfoDir (Invalid file name).");
            }
            FilePath directory = new FilePath(asyncReceiptInfoDir);
            if (!directory.wP())
            {
                directory.wc();
            }
            FilePath file = new FilePath(directory.ww(), fileName);
            FileOutputStream output = null;
            try
            {
                output = new FileOutputStream(file, false);
                output.cz(ibe160C.Pb.Dw(data));
                output.EX();
                output.EV();
            } catch (System.IO.FileNotFoundException )
            {
                m(0, "Error saving data to AsyncReceiptInfoDir (File not found).");
                throw new EdiEngineException(1215, "Error saving data to AsyncReceiptInfoDir (File not found).");
            } catch (System.IO.IOException )
            {
                m(0, "Error saving data to AsyncReceiptInfoDir.");
                throw new EdiEngineException(1215, "Error saving data to AsyncReceiptInfoDir.");
            } finally
            {
                if (output != null)
                {
                    try
                    {
                        output.EV();
                    } catch (System.IO.IOException )
                    {
                    }
                }
            }
        }
    }
    /// <summary>
    /// Returns the file's text, or "" when no directory is set, the name leaves the directory, or
    /// the directory or file is missing; IO failures throw 1216.
    /// </summary>
    private string ReadAsyncReceiptInfo(string fileName)
    {
        if (ibe160C.Pb.Dp(asyncReceiptInfoDir))
        {
            return "";
        }
        if (!IsInsideDirectory(asyncReceiptInfoDir, fileName))
        {
            return "";
        }
        FilePath directory = new FilePath(asyncReceiptInfoDir);
        if (!directory.wP())
        {
            return "";
        }
        FilePath file = new FilePath(directory.ww(), fileName);
        if (!file.v())
        {
            return "";
        }
        FileInputStream input = null;
        try
        {
            input = new FileInputStream(file);
            byte[] chunk = new byte[4096];
            TextValue buffer = new TextValue();
            while (input.EQ() > 0)
            {
                int read = input.ca(chunk);
                if (read <= 0)
                    break;
                buffer.g(chunk, read);
            }
            return buffer.x();
        } catch (System.IO.FileNotFoundException )
        {
            m(0, "Error reading data from AsyncReceiptInfoDir (File not found).");
            throw new EdiEngineException(1216, "Error reading data from AsyncReceiptInfoDir (File not found).");
        } catch (System.IO.IOException )
        {
            m(0, "Error reading data from AsyncReceiptInfoDir.");
            throw new EdiEngineException(1216, "Error reading data from AsyncReceiptInfoDir.");
        } finally
        {
            if (input != null)
            {
                try
                {
                    input.EV();
                } catch (System.IO.IOException )
                {
                }
            }
        }
    }
    /// <summary>
    /// Originals are keyed by MessageId with ".msg" appended, matching what Ah writes.
    /// </summary>
    private string ReadOriginalMessage(string messageId)
    {
        return ReadAsyncReceiptInfo(messageId + ".msg");
    }
    /// <summary>
    /// Does nothing, without error, whenever the directory or file is missing or the name leaves
    /// the directory.
    /// </summary>
    private void DeleteOriginalMessage(string messageId)
    {
        string fileName = messageId + ".msg";
        if (ibe160C.Pb.Dp(asyncReceiptInfoDir))
        {
            return;
        }
        if (!IsInsideDirectory(asyncReceiptInfoDir, fileName))
        {
            return;
        }
        FilePath directory = new FilePath(asyncReceiptInfoDir);
        if (!directory.wP())
        {
            return;
        }
        FilePath file = new FilePath(directory.ww(), fileName);
        if (!file.v())
        {
            return;
        }
        file.P();
    }
    /// <summary>
    /// Removes errors whose P() is false; walking from the end keeps the indexes of entries not yet
    /// visited valid after each removal.
    /// </summary>
    protected internal void Cs()
    {
        for (int i = this.O.j() - 1;i >= 0;i--)
        {
            bool keep = ((Ivu) this.O.T(i)).P();
            if (!keep)
            {
                this.O.Remove(i);
            }
        }
    }
    /// <summary>
    /// Saves an outgoing message under its UserMessage MessageId so AC can load it for a receipt
    /// that arrives later; nothing is saved without AsyncReceiptInfoDir or without a UserMessage.
    /// </summary>
    protected internal void Ah(string message)
    {
        if (!ibe160C.Pb.Dp(GetAsyncReceiptInfoDir()))
        {
            XmlDocumentReader parser = new XmlDocumentReader(null, new object());
            parser.Qr(true);
            parser.Qe(message);
            string userMessagePath = "/Envelope/Header/Messaging/UserMessage";
            if (parser.QY(userMessagePath))
            {
                XmlElementNode userMessage = parser.QJ(userMessagePath);
                string messageId = IEt.e(userMessage, "MessageId", "http://docs.oasis-open.org/ebxml-msg/ebms/v3.0/ns/core/200704/");
                SaveAsyncReceiptInfo(messageId + ".msg", message);
            }
        }
    }
    /// <summary>
    /// Logs text when level does not exceed LogLevel (0 ERROR, 1 INFO, 2 DEBUG), so with LogLevel 1
    /// debug lines are dropped. Lines go to the ".log" entry of X when ctj.Si("log") is true, and
    /// always to the Eh hook tagged with the component name.
    /// </summary>
    protected internal void m(int level, string text)
    {
        if (level <= this.Cg())
        {
            if (this.X != null && ctj.Si("log"))
            {
                this.X.e(".log", "[" + Am(level) + "]" + text + "\r\n");
            }
            this.Eh(Am(level), "[" + this.componentName + "]" + text);
        }
    }
    /// <summary>
    /// Text of the named child, or "" when an optional child is missing.
    /// </summary>
    protected internal string v(XmlElementNode parent, string name, bool required)
    {
        XmlElementNode element = o(parent, name, required);
        return element != null ? element.QX() : "";
    }
    /// <summary>
    /// Looks the child up through parent.v; a missing required child throws 1201, a missing
    /// optional one gives null.
    /// </summary>
    protected internal XmlElementNode o(XmlElementNode parent, string name, bool required)
    {
        XmlElementNode element = parent.v(name);
        if (element == null && required)
        {
            throw new EdiEngineException(1201, "The " + name + " element is REQUIRED.");
        }
        return element;
    }
    /// <summary>
    /// Scans the attributes in order and takes the first one whose l(name) is true; a missing
    /// required attribute throws 1201 and a missing optional one gives "".
    /// </summary>
    protected internal string r(XmlElementNode element, string name, bool required)
    {
        XmlAttributeNode attribute = null;
        for (int i = 0;i < element.bbs.j();i++)
        {
            if (((XmlAttributeNode) element.bbs.q(i)).l(name))
            {
                attribute = (XmlAttributeNode) element.bbs.q(i);
                break;
            }
        }
        if (attribute == null && required)
        {
            throw new EdiEngineException(1201, "The " + name + " attribute is REQUIRED.");
        }
        if (attribute == null)
            return "";
        return attribute.G();
    }
    /// <summary>
    /// Level names used in log lines; any level other than 0, 1 or 2 gives "".
    /// </summary>
    public static string Am(int level)
    {
        switch (level)
        {
        case 2:
            return "DEBUG";
        case 1:
            return "INFO";
        case 0:
            return "ERROR";
        default:
            return "";
        }
    }
    /// <summary>
    /// Gives 1 only for "failure" as judged by Iul.l; "warning" and any other text give 0.
    /// </summary>
    public static int AO(string severity)
    {
        if (Iul.l(severity, "warning"))
        {
            return 0;
        } else if (Iul.l(severity, "failure"))
        {
            return 1;
        } else
        {
            return 0;
        }
    }
    /// <summary>
    /// Inverse of AO for 0 and 1; any other value gives "", and WriteError then writes an empty
    /// severity attribute.
    /// </summary>
    public static string AK(int severity)
    {
        switch (severity)
        {
        case 0:
            return "WARNING";
        case 1:
            return "FAILURE";
        default:
            return "";
        }
    }
    /// <summary>
    /// Reads one line without its terminator: LF ends it, CR ends it and consumes one more
    /// character, and a negative value from Ep ends it at end of input. Example: "AB\r\nC" returns
    /// "AB" and leaves "C" unread.
    /// </summary>
    protected internal static string At(EngineStream input)
    {
        System.Text.StringBuilder line = new System.Text.StringBuilder();
        int ch = input.Ep();
        while (ch >= 0)
        {
            if (ch == 13)
            {
                input.Ep();
                break;
            }
            else if (ch == 10)
            {
                break;
            }
            line.Append((char) ch);
            ch = input.Ep();
        }
        return line.ToString();
    }
    /// <summary>
    /// Empty here; the virtual hooks can be overridden by derived classes to receive log lines and
    /// events.
    /// </summary>
    public new virtual void Eh(string level, string message)
    {
    }
    public new void Eh(string name, byte[] data)
    {
    }
    /// <summary>
    /// Certificate callbacks push the currently configured certificate to ctj again; their
    /// arguments are not used.
    /// </summary>
    public new virtual void cc(string issuer, string serialNumber, string subjectKeyIdentifier, string algorithm)
    {
        ctj.d(GetCertificate());
    }
    public new virtual void cN(string issuer, string serialNumber, string subjectKeyIdentifier)
    {
        ctj.Z(GetSignerCert());
    }
    public new virtual void cE(string name, string[] values, string text, bool[] flags)
    {
    }
  /**
   * <summary>Sets the value of the EBPrefix property.</summary>
   **/
    public void Ar(string value)
    {
        ebPrefix = value;
    }
    public string CC()
    {
        return ebPrefix;
    }
    public void AS(string value)
    {
        soapPrefix = value;
    }
    public string Cw()
    {
        return soapPrefix;
    }
    public void SetLogDirectory(string value)
    {
        // The log location lives in X, so setting it here also moves where CheckMessageIdFile
        // keeps its markers.
        X.U(value);
    }
    public string GetLogDirectory()
    {
        return X.U();
    }
    public string GetLogFile()
    {
        return X.l();
    }
    /// <summary>
    /// Appends the name for an id to path and reports whether it did. AS4From gives the first From
    /// party id with ':' replaced by '_', so "urn:a:b" becomes "urn_a_b", or an IEt.b() value
    /// without parties. MessageId (generated first when Pb.Dp holds for W) and receiptMessageId
    /// give the id without angle brackets, passed through IEC.x and wrapped in braces; any other
    /// name returns false.
    /// </summary>
    public virtual bool Eg(TextBuilder path, string idName)
    {
        if (ibe160C.Pb.fq(idName, "AS4From"))
        {
            if (this.g.A() > 0)
            {
                string fromId = this.g.T(0);
                fromId = fromId.Replace(":", "_");
                path.hg(fromId);
            } else
            {
                path.hg(IEt.b());
            }
            return true;
        }
        string id = null;
        if (ibe160C.Pb.fq(idName, "MessageId"))
        {
            if (ibe160C.Pb.Dp(W))
            {
                this.W = NewMessageId();
            }
            id = W;
        }
        if (ibe160C.Pb.fq(idName, "receiptMessageId"))
        {
            id = this.t;
        }
        if (!ibe160C.Pb.Dp(id))
        {
            int start = 0;
            // Example: for "<abc@h>" of length 7, start becomes 1 and end 6, and Pb.W(id, 1, 6) is
            // taken before the braces are added.
            if (id.Length > 0 && id[0] == '<')
            {
                start++;
            }
            int end = id.Length;
            if (id[end - 1] == '>')
            {
                end--;
            }
            id = ibe160C.Pb.W(id, start, end);
            path.hg("{" + IEC.x(id) + "}");
            return true;
        }
        return false;
    }
    public string GetIncomingDirectory()
    {
        return dataDirectory;
    }
    public void SetIncomingDirectory(string value)
    {
        dataDirectory = value;
    }
  /**
   * <summary>Gets the value of the PullMessageId property.</summary>
   **/
    public string CB()
    {
        return this.csh;
    }
  /**
   * <summary>Gets the value of the CompressXmlPayloads property.</summary>
   **/
    public bool CN()
    {
        return compressXmlPayloads;
    }
    public void fb(bool value)
    {
        compressXmlPayloads = value;
    }
  /**
   * <summary>Gets the value of the IdRight.</summary>
   **/
    public string Cy()
    {
        return idRight;
    }
  /**
   * <summary>Gets the value of the LogLevel.</summary>
   * <remarks>
   * The valid values are 0, 1 and 2.
   **/
    public int Cg()
    {
        return logLevel;
    }
    /// <summary>
    /// Only 0, 1 and 2 are accepted, otherwise 1223 is thrown; a valid level is also passed to ctj.
    /// </summary>
    public void fI(int level)
    {
        if (!(level >= 0 && level <= 2))
        {
            throw new EdiEngineException(1223, "Only 0, 1 or 2 is valid for log level.");
        }
        logLevel = level;
        if (ctj != null)
        {
            ctj.Sl(level);
        }
    }
    /// <summary>
    /// so checks these two flags only for received user messages; profile 2 turns both on and Eh
    /// turns both off.
    /// </summary>
    public void fA(bool value)
    {
        requireEncryption = value;
    }
    public void ff(bool value)
    {
        requireSignature = value;
    }
    public void SetTokenPassword(string value)
    {
        password = value;
    }
    public string GetTokenPassword()
    {
        return password;
    }
    public void SetTokenPasswordType(int value)
    {
        passwordType = value;
    }
    public int GetTokenPasswordType()
    {
        return passwordType;
    }
    public void SetTokenUser(string value)
    {
        userName = value;
    }
    public string GetTokenUser()
    {
        return userName;
    }
    public bool Cu()
    {
        return useNonce;
    }
    public void fu(bool value)
    {
        useNonce = value;
    }
}
}
