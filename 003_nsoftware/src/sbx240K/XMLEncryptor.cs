/*
 * Encrypts a selected XML element, a node's content or an external byte payload into XML
 * Encryption markup. It also holds the records that describe PDF security handlers and pages.
 * XMLEncryptorImpl collects its settings through getter and setter pairs and through the
 * name-based Ah and o dispatch. Encrypt then checks those settings, builds a fresh document and
 * loads the input with LoadDocument. It runs the library encryptor, places the resulting
 * EncryptedData or EncryptedKey element, and writes the output with SaveDocument. The format
 * callbacks let the formatter, then the owning component, shape whitespace while markup is
 * written. PDFSecurityInfo and PDFPageProps copy values out of PDF handler and page objects, and
 * their list classes create and type-check those items.
 */
namespace sbx240k {

/// <summary>
/// Keeps one set of encryption options per instance. The options, including a key that Encrypt
/// generated, survive an Encrypt call until Reset runs.
/// </summary>
[fX("XMLEncryptor", 1800, "")]
public class XMLEncryptorImpl : fp
{
	private const int ErrorInvalidParameter = 1048578;
	private const int ErrorInputFileNotFound = 39845889;
	private const int ErrorNodeNotFound = 39845896;

	/// <summary>
	/// Values for encryptedDataType. Element replaces the selected element, Content replaces what
	/// the selected node holds, and External encrypts externalData and inserts the result under a
	/// node.
	/// </summary>
	private const short EncryptedDataElement = 0;
	private const short EncryptedDataContent = 1;
	private const short EncryptedDataExternal = 2;

	/// <summary>
	/// Values for keyEncryptionType. Encrypt pairs Transport with keyEncryptionCertificate and Wrap
	/// with the symmetric keyEncryptionKey.
	/// </summary>
	private const short KeyEncryptionTransport = 0;
	private const short KeyEncryptionWrap = 1;

	/// <summary>
	/// Algorithm identifiers stored by SetEncryptionMethod. Encrypt maps each one to a Method code
	/// and a key size in bytes.
	/// </summary>
	private const int AlgorithmRC4 = 28673;
	private const int AlgorithmDES = 28674;
	private const int Algorithm3DES = 28675;
	private const int AlgorithmAES128 = 28677;
	private const int AlgorithmAES192 = 28678;
	private const int AlgorithmAES256 = 28679;
	private const int AlgorithmCamellia128 = 28697;
	private const int AlgorithmCamellia192 = 28698;
	private const int AlgorithmCamellia256 = 28699;
	private const int AlgorithmSEED = 28704;

	/// <summary>
	/// Method codes given to the library encryptor's EncryptionMethod. MethodAESGCM is assigned
	/// nowhere but in place of MethodAES when useGCM is set.
	/// </summary>
	private const short Method3DES = 0;
	private const short MethodAES = 1;
	private const short MethodCamellia = 2;
	private const short MethodDES = 3;
	private const short MethodRC4 = 4;
	private const short MethodSEED = 5;
	private const short MethodAESGCM = 6;

	/// <summary>
	/// DOM node type of a text node, tested by the whitespace placement code and by
	/// EndsWithEmptyText.
	/// </summary>
	private const int TextNodeType = 3;

	/// <summary>
	/// Set only when the constructor's owner is an AYC. While it is null, the format callbacks skip
	/// the Fire calls.
	/// </summary>
	protected AYC component;
	/// <summary>
	/// Rebuilt in every Encrypt call and passed to fo.v in that call's finally block.
	/// </summary>
	protected SBXMLCore.TElXMLDOMDocument document;
	protected string inputFile;
	protected string outputFile;
	protected System.IO.Stream inputStream;
	protected System.IO.Stream outputStream;
	/// <summary>
	/// Read as the input document when neither a file nor a stream is set. Reset leaves it
	/// unchanged.
	/// </summary>
	protected byte[] inputBytes;
	/// <summary>
	/// Encrypt sets this to fo.b() before each run. SaveDocument fills it only when output goes to
	/// neither a file nor a stream.
	/// </summary>
	protected byte[] outputBytes;
	protected string keyName;
	protected string mimeType;
	protected bool writeBOM;
	protected string tempPath;
	protected string encoding;
	/// <summary>
	/// The payload encrypted in external mode. The element and content modes ignore it.
	/// </summary>
	protected byte[] externalData;
	/// <summary>
	/// Path of the target node, resolved with knownNamespaces by AYQ.s or AYQ.e.
	/// </summary>
	protected string xmlNode;
	/// <summary>
	/// The constructor makes namespaceList refer to the same object as knownNamespaces, so
	/// AddKnownNamespace shows through both.
	/// </summary>
	protected Awl knownNamespaces;
	protected Awl namespaceList;
	protected int encryptionAlgorithm;
	protected short encryptedDataType;
	protected bool useGCM;
	protected bool encryptKey;
	protected short keyEncryptionType;
	protected short keyTransportMethod;
	protected short keyWrapMethod;
	/// <summary>
	/// The session key. When it is empty, Encrypt generates one and stores it back here, so GetKey
	/// returns it afterwards. The next Encrypt then checks its length against the chosen algorithm,
	/// so switching from AES-256 to AES-128 with this key is rejected.
	/// </summary>
	protected byte[] encryptionKey;
	protected byte[] keyEncryptionKey;
	protected ApG keyEncryptionCertificate;
	protected Awz formatter;
	protected string encryptedDataID;
	protected string encryptedKeyID;
	protected string keyInfoID;
	protected string encryptedKeyInfoID;
	protected string keyInfoCustomXML;
	protected string encryptedKeyInfoCustomXML;
	/// <summary>
	/// Reset sets the prefixes to xenc and ds, and ApplyIDs passes them through AYQ.vE before
	/// setting them on the encrypted data.
	/// </summary>
	protected string encryptionPrefix;
	protected string signaturePrefix;
	protected string encryptedKeyXMLElement;
	/// <summary>
	/// When true, Encrypt emits only the EncryptedKey element under encryptedKeyXMLElement, and
	/// external mode is refused.
	/// </summary>
	protected bool encryptedKeyOnly;

	/// <summary>
	/// Sets the defaults: AES-256 without GCM, element mode, certificate transport for the key, the
	/// xenc and ds prefixes and a byte order mark on output. The certificate goes through
	/// SetKeyEncryptionCertificate(null) and the document through fo.v before their fields are
	/// cleared. inputBytes, outputBytes and the formatter object itself are kept, and the formatter
	/// gets an Xt call.
	/// </summary>
	private void Reset()
	{
		SetKeyEncryptionCertificate(null);
		if (this.document != null)
		{
			object temp = this.document;
			fo.v(ref temp);
			this.document = (SBXMLCore.TElXMLDOMDocument)temp;
			this.document = null;
		}
		knownNamespaces.Clear();
		formatter.Xt();
		inputFile = "";
		outputFile = "";
		inputStream = null;
		outputStream = null;
		externalData = fo.b();
		xmlNode = "";
		encoding = "";
		keyName = "";
		mimeType = "";
		writeBOM = true;
		tempPath = "";
		encryptionAlgorithm = AlgorithmAES256;
		useGCM = false;
		encryptedDataType = EncryptedDataElement;
		encryptKey = true;
		keyEncryptionType = KeyEncryptionTransport;
		keyTransportMethod = 0;
		keyWrapMethod = 6;
		encryptionKey = fo.b();
		keyEncryptionKey = fo.b();
		encryptedDataID = "";
		encryptedKeyID = "";
		keyInfoID = "";
		encryptedKeyInfoID = "";
		keyInfoCustomXML = "";
		encryptedKeyInfoCustomXML = "";
		encryptionPrefix = "xenc";
		signaturePrefix = "ds";
		encryptedKeyXMLElement = "";
		encryptedKeyOnly = false;
	}

	/// <summary>
	/// The formatter adjusts the text first, then the result goes through fo.Hs to the component's
	/// FireFormatText. The value read back with fo.HM replaces text, so the component's change
	/// comes last. Without a component, only the formatter's change applies.
	/// </summary>
	protected void HandleFormatText(object sender, ref string text, short textType, int level, string path)
	{
		formatter.o(ref text, textType, level, path);
		if (this.component != null)
		{
			string[] textRef = fo.Hs(text);
			this.component.FireFormatText(textRef, textType, level, path);
			text = fo.HM(textRef);
		}
	}

	/// <summary>
	/// Uses the same two-stage flow for an element's start and end whitespace. For a level 1
	/// element with non-empty start whitespace, and when formatter.QX returns true for the current
	/// mode, that whitespace is then also copied into formatter.XE().
	/// </summary>
	protected void HandleFormatElement(object sender, SBXMLCore.TElXMLDOMElement element, int level, string path, ref string startTagWhitespace, ref string endTagWhitespace)
	{
		formatter.V(element, level, path, ref startTagWhitespace, ref endTagWhitespace);
		if (this.component != null)
		{
			string[] startRef = fo.Hs(startTagWhitespace);
			string[] endRef = fo.Hs(endTagWhitespace);
			this.component.FireFormatElement(startRef, endRef, level, path, AYQ.vR(element));
			startTagWhitespace = fo.HM(startRef);
			endTagWhitespace = fo.HM(endRef);
		}
		bool hasWhitespace = level == 1 && startTagWhitespace != null && startTagWhitespace.Length > 0;
		if (hasWhitespace && formatter.QX(encryptedDataType == EncryptedDataExternal))
		{
			// When XE does not return an element, the whitespace becomes a text node appended to
			// the element's owner document.
			if (!(formatter.XE() is SBXMLCore.TElXMLDOMElement))
			{
				element.OwnerDocument.AppendChild(element.OwnerDocument.CreateTextNode(startTagWhitespace));
			}
			else if (formatter.XE().LastChild != null && formatter.XE().LastChild.NodeType == TextNodeType && fo.H(fo.g(formatter.XE().LastChild.NodeValue)))
			{
				// When XE's element ends in a text node whose value passes the fo.H test, the
				// whitespace is inserted before that node rather than after it.
				SBXMLUtils.__Global.InsertTextBeforeXMLElement(startTagWhitespace, formatter.XE() as SBXMLCore.TElXMLDOMElement, formatter.XE().LastChild);
			}
			else
			{
				SBXMLUtils.__Global.AddTextToXMLElement(startTagWhitespace, formatter.XE() as SBXMLCore.TElXMLDOMElement);
			}
		}
	}

	public string GetInputFile()
	{
		return inputFile;
	}

	public void SetInputFile(string value)
	{
		inputFile = value;
	}

	public string GetOutputFile()
	{
		return outputFile;
	}

	public void SetOutputFile(string value)
	{
		outputFile = value;
	}

	public System.IO.Stream GetInputStream()
	{
		return inputStream;
	}

	public void SetInputStream(System.IO.Stream value)
	{
		inputStream = value;
	}

	public System.IO.Stream GetOutputStream()
	{
		return outputStream;
	}

	public void SetOutputStream(System.IO.Stream value)
	{
		outputStream = value;
	}

	public byte[] GetInputBytes()
	{
		return inputBytes;
	}

	public void SetInputBytes(byte[] value)
	{
		inputBytes = fo.HP(value);
	}

	public byte[] GetOutputBytes()
	{
		return outputBytes;
	}

	public byte[] GetData()
	{
		return externalData;
	}

	public void SetData(byte[] value)
	{
		externalData = fz.m(value);
	}

	public string GetEncoding()
	{
		return encoding;
	}

	public void SetEncoding(string value)
	{
		encoding = value;
	}

	public string GetXMLNode()
	{
		return xmlNode;
	}

	public void SetXMLNode(string value)
	{
		xmlNode = value;
	}

	/// <summary>
	/// Maps the stored short back to the public number. Any stored value outside 0 to 2 reads as 0.
	/// </summary>
	public int GetEncryptedDataType()
	{
		switch (encryptedDataType)
		{
		case EncryptedDataElement:
			return 0;
		case EncryptedDataContent:
			return 1;
		case EncryptedDataExternal:
			return 2;
		default:
			return 0;
		}
	}

	/// <summary>
	/// Values outside 0 to 2 fall back to element mode without an error. For example, 5 stores
	/// EncryptedDataElement.
	/// </summary>
	public void SetEncryptedDataType([fU("XMLEncryptedDataType")] int value)
	{
		switch (value)
		{
		case 0:
			encryptedDataType = EncryptedDataElement;
			break;
		case 1:
			encryptedDataType = EncryptedDataContent;
			break;
		case 2:
			encryptedDataType = EncryptedDataExternal;
			break;
		default:
			encryptedDataType = EncryptedDataElement;
			break;
		}
	}

	public string GetEncryptionMethod()
	{
		return AAQ.ld(encryptionAlgorithm);
	}

	/// <summary>
	/// Stores whatever code AAQ.lA returns. Encrypt's algorithm switch is where an unmatched code
	/// is reported.
	/// </summary>
	public void SetEncryptionMethod(string value)
	{
		encryptionAlgorithm = AAQ.lA(value);
	}

	public bool GetUseGCM()
	{
		return useGCM;
	}

	public void SetUseGCM(bool value)
	{
		useGCM = value;
	}

	public bool GetEncryptKey()
	{
		return encryptKey;
	}

	public void SetEncryptKey(bool value)
	{
		encryptKey = value;
	}

	/// <summary>
	/// The getter returns 0 for any stored value but Wrap.
	/// </summary>
	public int GetKeyEncryptionType()
	{
		switch (keyEncryptionType)
		{
		case KeyEncryptionTransport:
			return 0;
		case KeyEncryptionWrap:
			return 1;
		default:
			return 0;
		}
	}

	/// <summary>
	/// Any value but 1 selects Transport, for example -1 or 2.
	/// </summary>
	public void SetKeyEncryptionType([fU("XMLKeyEncryptionType")] int value)
	{
		switch (value)
		{
		case 0:
			keyEncryptionType = KeyEncryptionTransport;
			break;
		case 1:
			keyEncryptionType = KeyEncryptionWrap;
			break;
		default:
			keyEncryptionType = KeyEncryptionTransport;
			break;
		}
	}

	public int GetKeyTransportMethod()
	{
		switch (keyTransportMethod)
		{
		case 0:
			return 0;
		case 1:
			return 1;
		default:
			return 0;
		}
	}

	/// <summary>
	/// Only 0 and 1 are kept; every other value stores 0.
	/// </summary>
	public void SetKeyTransportMethod([fU("XMLKeyTransportMethod")] int value)
	{
		switch (value)
		{
		case 0:
			keyTransportMethod = 0;
			break;
		case 1:
			keyTransportMethod = 1;
			break;
		default:
			keyTransportMethod = 0;
			break;
		}
	}

	/// <summary>
	/// keyWrapMethod holds the code from AYQ.L and is shown through AYQ.v. Its starting code comes
	/// from Reset.
	/// </summary>
	public string GetKeyWrapMethod()
	{
		return AYQ.v(keyWrapMethod);
	}

	public void SetKeyWrapMethod(string value)
	{
		keyWrapMethod = AYQ.L(value);
	}

	public byte[] GetKey()
	{
		return encryptionKey;
	}

	public void SetKey(byte[] value)
	{
		encryptionKey = fz.m(value);
	}

	public ApG GetKeyEncryptionCertificate()
	{
		return keyEncryptionCertificate;
	}

	/// <summary>
	/// Returns at once when the same instance is passed again. Otherwise the current certificate
	/// goes through fo.v. A non-null value is then cloned into the certificate of a new ApG, so the
	/// field holds its own object rather than the caller's.
	/// </summary>
	public void SetKeyEncryptionCertificate(ApG value)
	{
		if (object.ReferenceEquals(value, keyEncryptionCertificate))
		{
			return;
		}
		object temp = keyEncryptionCertificate;
		fo.v(ref temp);
		keyEncryptionCertificate = (ApG)temp;
		if (value != null)
		{
			keyEncryptionCertificate = new ApG();
			value.GT().Clone((SBX509.TElX509Certificate)keyEncryptionCertificate.GT(), true);
		}
	}

	public byte[] GetKeyEncryptionKey()
	{
		return keyEncryptionKey;
	}

	public void SetKeyEncryptionKey(byte[] value)
	{
		keyEncryptionKey = fz.m(value);
	}

	/// <summary>
	/// Reads a named setting. Names are compared with fo.e, and each field is turned into a string
	/// with BM().Bw. XMLFormatting comes from the formatter rather than a field, and unmatched
	/// names go to the base class.
	/// </summary>
	protected override string Ah(string name)
	{
		if (fo.e(name, "KeyName"))
		{
			return this.BM().Bw(keyName);
		}
		else if (fo.e(name, "MimeType"))
		{
			return this.BM().Bw(mimeType);
		}
		else if (fo.e(name, "EncryptedDataID"))
		{
			return this.BM().Bw(encryptedDataID);
		}
		else if (fo.e(name, "EncryptedKeyID"))
		{
			return this.BM().Bw(encryptedKeyID);
		}
		else if (fo.e(name, "KeyInfoID"))
		{
			return this.BM().Bw(keyInfoID);
		}
		else if (fo.e(name, "EncryptedKeyInfoID"))
		{
			return this.BM().Bw(encryptedKeyInfoID);
		}
		else if (fo.e(name, "KeyInfoCustomXML"))
		{
			return this.BM().Bw(keyInfoCustomXML);
		}
		else if (fo.e(name, "EncryptedKeyInfoCustomXML"))
		{
			return this.BM().Bw(encryptedKeyInfoCustomXML);
		}
		else if (fo.e(name, "EncryptionPrefix"))
		{
			return this.BM().Bw(encryptionPrefix);
		}
		else if (fo.e(name, "SignaturePrefix"))
		{
			return this.BM().Bw(signaturePrefix);
		}
		else if (fo.e(name, "EncryptedKeyXMLElement"))
		{
			return this.BM().Bw(encryptedKeyXMLElement);
		}
		else if (fo.e(name, "EncryptedKeyOnly"))
		{
			return this.BM().Bw(encryptedKeyOnly);
		}
		else if (fo.e(name, "WriteBOM"))
		{
			return this.BM().Bw(writeBOM);
		}
		else if (fo.e(name, "XMLFormatting"))
		{
			return this.BM().Bw(formatter.Xr());
		}
		else if (fo.e(name, "TempPath"))
		{
			return this.BM().Bw(tempPath);
		}
		else
		{
			return base.Ah(name);
		}
	}

	/// <summary>
	/// The write side of Ah, with the same names. Booleans are converted with BM().y and strings
	/// with BM().u. XMLFormatting is handed to formatter.QB, and unmatched names go to the base
	/// class.
	/// </summary>
	protected override void o(string name, string value)
	{
		if (fo.e(name, "KeyName"))
		{
			keyName = this.BM().u(value);
		}
		else if (fo.e(name, "MimeType"))
		{
			mimeType = this.BM().u(value);
		}
		else if (fo.e(name, "EncryptedDataID"))
		{
			encryptedDataID = this.BM().u(value);
		}
		else if (fo.e(name, "EncryptedKeyID"))
		{
			encryptedKeyID = this.BM().u(value);
		}
		else if (fo.e(name, "KeyInfoID"))
		{
			keyInfoID = this.BM().u(value);
		}
		else if (fo.e(name, "EncryptedKeyInfoID"))
		{
			encryptedKeyInfoID = this.BM().u(value);
		}
		else if (fo.e(name, "KeyInfoCustomXML"))
		{
			keyInfoCustomXML = this.BM().u(value);
		}
		else if (fo.e(name, "EncryptedKeyInfoCustomXML"))
		{
			encryptedKeyInfoCustomXML = this.BM().u(value);
		}
		else if (fo.e(name, "EncryptionPrefix"))
		{
			encryptionPrefix = this.BM().u(value);
		}
		else if (fo.e(name, "SignaturePrefix"))
		{
			signaturePrefix = this.BM().u(value);
		}
		else if (fo.e(name, "EncryptedKeyXMLElement"))
		{
			encryptedKeyXMLElement = this.BM().u(value);
		}
		else if (fo.e(name, "EncryptedKeyOnly"))
		{
			encryptedKeyOnly = this.BM().y(value);
		}
		else if (fo.e(name, "WriteBOM"))
		{
			writeBOM = this.BM().y(value);
		}
		else if (fo.e(name, "XMLFormatting"))
		{
			formatter.QB(this.BM().u(value));
		}
		else if (fo.e(name, "TempPath"))
		{
			tempPath = this.BM().u(value);
		}
		else
		{
			base.o(name, value);
		}
	}

	/// <summary>
	/// Runs the base step first, then Reset.
	/// </summary>
	protected override void Bh()
	{
		base.Bh();
		Reset();
	}

	/// <summary>
	/// knownNamespaces and the formatter are created before Reset, because Reset calls Clear and Xt
	/// on them.
	/// </summary>
	public XMLEncryptorImpl(object owner, object container) : base(owner, container)
	{
		if (owner is AYC)
		{
			this.component = (AYC)owner;
		}
		keyEncryptionCertificate = null;
		knownNamespaces = new Awl();
		this.namespaceList = knownNamespaces;
		this.document = null;
		formatter = new Awz();
		Reset();
		Apz.e().s();
	}

	/// <summary>
	/// Passes the document, namespace set, certificate and formatter through fo.v, then calls
	/// base.BV. namespaceList is not passed, since it shares the namespace set's object.
	/// </summary>
	public override void BV()
	{
		object temp = this.document;
		fo.v(ref temp);
		this.document = (SBXMLCore.TElXMLDOMDocument)temp;
		temp = knownNamespaces;
		fo.v(ref temp);
		knownNamespaces = (Awl)temp;
		temp = keyEncryptionCertificate;
		fo.v(ref temp);
		keyEncryptionCertificate = (ApG)temp;
		temp = formatter;
		fo.v(ref temp);
		formatter = (Awz)temp;
		base.BV();
	}

	/// <summary>
	/// Adds a prefix and URI pair used when resolving the xmlNode and encryptedKeyXMLElement paths.
	/// Reset clears all pairs.
	/// </summary>
	[fn("AddKnownNamespace")]
	public void AddKnownNamespace(string prefix, string uri)
	{
		AwS ns = new AwS(prefix, uri);
		knownNamespaces.BS(ns);
	}

	/// <summary>
	/// Checks the options, prepares the session key and the key-encryption data, loads the input,
	/// encrypts in one of three placement modes and saves the document. The checks run before any
	/// library object is created. The finally block restores encryptedDataType and passes the key
	/// data, encryptor and document through fo.v even when encryption fails.
	/// </summary>
	[fn("Encrypt")]
	public void Encrypt()
	{
		// A document left over from an earlier call goes through fo.v first.
		object temp = this.document;
		fo.v(ref temp);
		this.document = (SBXMLCore.TElXMLDOMDocument)temp;

		// External-data mode with no XML node path needs no input source, as the load step below
		// then skips loading; every other mode needs a file, a stream or input bytes, and a file
		// and a stream together are refused.
		if (encryptedDataType != EncryptedDataExternal || !fo.H(xmlNode))
		{
			int inputLength = inputBytes == null ? 0 : inputBytes.Length;
			if (fo.H(inputFile) && inputStream == null && inputLength == 0)
			{
				fo.m(ErrorInvalidParameter, "Neither input filename nor an input stream have been provided");
			}
			if (!fo.H(inputFile) && inputStream != null)
			{
				fo.m(ErrorInvalidParameter, "Either input filename or input stream should be specified, but not both");
			}
		}
		// This existence check runs in every mode, so an input file given in external mode must
		// exist too.
		if (!fo.H(inputFile) && !System.IO.File.Exists(inputFile))
		{
			fo.m(ErrorInputFileNotFound, "The input file does not exist");
		}
		// Output goes to a file or to a stream, never both. With neither set, SaveDocument writes
		// to outputBytes.
		if (!fo.H(outputFile) && outputStream != null)
		{
			fo.m(ErrorInvalidParameter, "Either output filename or output stream should be specified, but not both");
		}
		if (encryptedKeyOnly && encryptedDataType == EncryptedDataExternal)
		{
			fo.m(ErrorInvalidParameter, "Either input filename or input stream should be specified, but not both");
		}

		short method = 0;
		int keySize = 0;
		// Maps the algorithm to a library method and a key size in bytes. For example,
		// AlgorithmAES192 gives MethodAES and 24. Any other identifier reaches the default case.
		switch (encryptionAlgorithm)
		{
		case AlgorithmRC4:
			method = MethodRC4;
			keySize = 16;
			break;
		case AlgorithmDES:
			method = MethodDES;
			keySize = 8;
			break;
		case Algorithm3DES:
			method = Method3DES;
			keySize = 24;
			break;
		case AlgorithmAES128:
			method = MethodAES;
			keySize = 16;
			break;
		case AlgorithmAES192:
			method = MethodAES;
			keySize = 24;
			break;
		case AlgorithmAES256:
			method = MethodAES;
			keySize = 32;
			break;
		case AlgorithmCamellia128:
			method = MethodCamellia;
			keySize = 16;
			break;
		case AlgorithmCamellia192:
			method = MethodCamellia;
			keySize = 24;
			break;
		case AlgorithmCamellia256:
			method = MethodCamellia;
			keySize = 32;
			break;
		case AlgorithmSEED:
			method = MethodSEED;
			keySize = 16;
			break;
		default:
			fo.m(ErrorInvalidParameter, "Unsupported encryption algorithm");
			break;
		}

		// DES and 3DES use an 8-byte IV and all others 16. For example, Camellia-256 gives keySize
		// 32 and ivSize 16, later requested as a 256-bit key and a 128-bit IV.
		int ivSize = (method == Method3DES || method == MethodDES) ? 8 : 16;

		// An empty key is accepted only when encryptKey is set, because Encrypt then generates
		// one. RC4 accepts a supplied key of up to 32 bytes. Every other method needs exactly
		// keySize bytes, so a 16-byte key with AlgorithmAES256 is refused.
		int keyLength = encryptionKey == null ? 0 : encryptionKey.Length;
		if (keyLength == 0)
		{
			if (!encryptKey)
			{
				fo.m(ErrorInvalidParameter, "No encryption key provided");
			}
		}
		else if (method == MethodRC4)
		{
			if (keyLength > 32)
			{
				fo.m(ErrorInvalidParameter, "Encryption key has invalid length, or invalid encryption method is used");
			}
		}
		else if (keyLength != keySize)
		{
			fo.m(ErrorInvalidParameter, "Encryption key has invalid length, or invalid encryption method is used");
		}

		// GCM is accepted only for AES, and it replaces MethodAES with MethodAESGCM. The key and
		// IV sizes were already fixed above.
		if (useGCM)
		{
			if (method == MethodAES)
			{
				method = MethodAESGCM;
			}
			else
			{
				fo.m(ErrorInvalidParameter, "The chosen encryption method does not support GCM");
			}
		}

		// Transport needs a certificate and Wrap needs a non-empty key-encryption key. Without
		// encryptKey, neither is checked.
		if (encryptKey)
		{
			if (keyEncryptionType == KeyEncryptionTransport)
			{
				if (keyEncryptionCertificate == null)
				{
					fo.m(ErrorInvalidParameter, "No key encryption certificate has been provided");
				}
			}
			else if (keyEncryptionKey == null || keyEncryptionKey.Length == 0)
			{
				fo.m(ErrorInvalidParameter, "Key encryption key is empty");
			}
		}

		outputBytes = fo.b();
		// Kept because the EncryptedKeyOnly path overwrites encryptedDataType; the outer finally
		// restores it.
		short savedDataType = encryptedDataType;
		SBXMLSec.TElXMLKeyInfoSymmetricData keyEncryptionKeyData = null;
		SBXMLSec.TElXMLKeyInfoX509Data keyEncryptionCertificateData = null;
		this.document = new SBXMLCore.TElXMLDOMDocument();
		SBXMLSec.TElXMLKeyInfoSymmetricData keyData = new SBXMLSec.TElXMLKeyInfoSymmetricData(true);
		SBXMLEnc.TElXMLEncryptor encryptor = new SBXMLEnc.TElXMLEncryptor((System.ComponentModel.Component)null);
		try
		{
			encryptor.EncryptionMethod = method;
			encryptor.EncryptKey = encryptKey;
			encryptor.KeyName = keyName;
			encryptor.EncryptedDataType = encryptedDataType;
			// A generated key has keySize * 8 bits, for example 128 for RC4 or SEED, and is
			// written back into encryptionKey. A new IV is generated on every call, even with a
			// supplied key.
			if (encryptionKey == null || encryptionKey.Length == 0)
			{
				keyData.Key.Generate(keySize * 8);
				encryptionKey = keyData.Key.Key;
			}
			else
			{
				keyData.Key.Key = encryptionKey;
			}
			keyData.Key.GenerateIV(ivSize * 8);
			encryptor.KeyData = keyData;
			if (encryptKey)
			{
				encryptor.KeyEncryptionType = keyEncryptionType;
				encryptor.KeyTransportMethod = keyTransportMethod;
				encryptor.KeyWrapMethod = keyWrapMethod;
				// The stored certificate is cloned into a certificate owned by this call's key
				// info object rather than shared.
				if (keyEncryptionType == KeyEncryptionTransport)
				{
					keyEncryptionCertificateData = new SBXMLSec.TElXMLKeyInfoX509Data(true);
					keyEncryptionCertificateData.Certificate = new SBX509.TElX509Certificate((SBBaseClasses.TSBComponentBase)null);
					keyEncryptionCertificate.GT().Clone(keyEncryptionCertificateData.Certificate, true);
					encryptor.KeyEncryptionKeyData = keyEncryptionCertificateData;
				}
				else
				{
					keyEncryptionKeyData = new SBXMLSec.TElXMLKeyInfoSymmetricData(true);
					keyEncryptionKeyData.Key.Key = keyEncryptionKey;
					encryptor.KeyEncryptionKeyData = keyEncryptionKeyData;
				}
			}
			// With both format events hooked, markup written by the encryptor passes through
			// HandleFormatText and HandleFormatElement.
			encryptor.OnFormatText += new SBXMLSec.TSBXMLFormatTextEvent(HandleFormatText);
			encryptor.OnFormatElement += new SBXMLSec.TSBXMLFormatElementEvent(HandleFormatElement);

			bool loadDocument;
			// The input is loaded in every non-external mode. In external mode it is loaded
			// whenever a node path, file or stream is set. With none of these, it is loaded only
			// if inputBytes has content; otherwise the result goes into the new empty document.
			if (encryptedDataType != EncryptedDataExternal || !fo.H(xmlNode) || !fo.H(inputFile) || inputStream != null)
			{
				loadDocument = true;
			}
			else
			{
				loadDocument = inputBytes != null && inputBytes.Length != 0;
			}
			if (loadDocument)
			{
				LoadDocument();
			}

			try
			{
				SBXMLCore.TElXMLDOMNode node;
				SBXMLCore.TElXMLDOMElement result;
				// EncryptedKeyOnly encrypts an empty payload and inserts only the EncryptedKey
				// element under encryptedKeyXMLElement; the data type is forced to external until
				// the call ends, so the encryptor takes no document node.
				if (encryptedKeyOnly)
				{
					if (!encryptKey)
					{
						fo.m(ErrorInvalidParameter, "Encryption key has invalid length, or invalid encryption method is used");
					}
					// The target is resolved with AYQ.s. A missing element is reported with
					// ErrorNodeNotFound and the path.
					node = AYQ.s(this.document, encryptedKeyXMLElement, knownNamespaces);
					if (node == null)
					{
						fo.m(ErrorNodeNotFound, "XML element not found: " + encryptedKeyXMLElement);
					}
					formatter.Af(node, null);
					encryptedDataType = EncryptedDataExternal;
					encryptor.EncryptedDataType = EncryptedDataExternal;
					encryptor.Encrypt(SBUtils.__Global.EmptyArray());
					// ApplyIDs runs before the key element is built, so the IDs and prefixes are
					// already on the EncryptedKey.
					ApplyIDs(encryptor.EncryptedData);
					// A separate formatter with the same callbacks writes the key element, which
					// AppendElement builds into this document. The XML Encryption and XML
					// Signature namespace URIs are then bound to the chosen prefixes.
					SBXMLSec.TElXMLFormatter keyFormatter = new SBXMLSec.TElXMLFormatter();
					keyFormatter.OnFormatText = new SBXMLSec.TSBXMLFormatTextEvent(HandleFormatText);
					keyFormatter.OnFormatElement = new SBXMLSec.TSBXMLFormatElementEvent(HandleFormatElement);
					try
					{
						result = SBXMLCore.TElXMLCustomFormatter.AppendElement(keyFormatter, null, encryptor.EncryptedData.EncryptedKey, this.document);
						SBXMLUtils.__Global.AddPrefixes(result, encryptor.EncryptedData.EncryptionPrefix, "http://www.w3.org/2001/04/xmlenc#");
						SBXMLUtils.__Global.AddPrefixes(result, encryptor.EncryptedData.SignaturePrefix, "http://www.w3.org/2000/09/xmldsig#");
						if (!fo.H(encryptedKeyInfoCustomXML))
						{
							AYQ.v(result, encryptedKeyInfoCustomXML);
						}
					}
					finally
					{
						temp = keyFormatter;
						fo.v(ref temp);
						keyFormatter = (SBXMLSec.TElXMLFormatter)temp;
					}
					// Inserting before a trailing empty text node keeps that node last inside the
					// target.
					if (EndsWithEmptyText(node))
					{
						node.InsertBefore(result, node.LastChild);
					}
					else
					{
						node.AppendChild(result);
					}
				}
				else if (encryptor.EncryptedDataType == EncryptedDataExternal)
				{
					// External mode puts EncryptedData under the node at xmlNode, or under the
					// document element when no path is given.
					if (!fo.H(xmlNode))
					{
						node = AYQ.s(this.document, xmlNode, knownNamespaces);
						if (node == null)
						{
							fo.m(ErrorNodeNotFound, "XML element not found: " + xmlNode);
						}
					}
					else
					{
						node = this.document.DocumentElement;
					}
					formatter.Af(node, null);
					encryptor.MimeType = mimeType;
					encryptor.Encrypt(externalData);
					ApplyIDs(encryptor.EncryptedData);
					// Save builds the EncryptedData element. ApplyPlacement runs after it because
					// it works on the XMLElement objects of that saved markup.
					result = encryptor.Save(this.document);
					ApplyPlacement(encryptor.EncryptedData);
					// A null node, as when the document has no root element, makes EncryptedData a
					// direct child of the document.
					if (node == null)
					{
						this.document.AppendChild(result);
					}
					else if (EndsWithEmptyText(node))
					{
						node.InsertBefore(result, node.LastChild);
					}
					else
					{
						node.AppendChild(result);
					}
				}
				else
				{
					// Element mode resolves an element with AYQ.s. Content mode resolves any node
					// with AYQ.e.
					if (encryptor.EncryptedDataType == EncryptedDataElement)
					{
						node = AYQ.s(this.document, xmlNode, knownNamespaces);
						if (node == null)
						{
							fo.m(ErrorNodeNotFound, "XML element not found: " + xmlNode);
						}
						// Here formatter.Af gets the parent and the element being replaced; the
						// other modes pass the node and null.
						formatter.Af(node.ParentNode, node);
					}
					else
					{
						node = AYQ.e(this.document, xmlNode, knownNamespaces);
						if (node == null)
						{
							fo.m(ErrorNodeNotFound, "XML node not found: " + xmlNode);
						}
						formatter.Af(node, null);
					}
					encryptor.Encrypt(node);
					ApplyIDs(encryptor.EncryptedData);
					result = encryptor.Save(this.document);
					ApplyPlacement(encryptor.EncryptedData);
					// Element mode swaps the element for EncryptedData. Content mode on an element
					// removes every child, last first, then appends EncryptedData. Content mode on
					// any other node replaces that node.
					if (encryptor.EncryptedDataType == EncryptedDataElement)
					{
						node.ParentNode.ReplaceChild(result, node);
					}
					else if (node is SBXMLCore.TElXMLDOMElement)
					{
						while (node.LastChild != null)
						{
							node.RemoveChild(node.LastChild);
						}
						node.AppendChild(result);
					}
					else
					{
						node.ParentNode.ReplaceChild(result, node);
					}
				}
			}
			catch (fI)
			{
				// fI exceptions pass through unchanged, and any other exception goes to IM.AM with
				// a failure message. SaveDocument follows this block inside the same try, so an
				// exception that leaves the block skips the save.
				throw;
			}
			catch (System.Exception ex)
			{
				IM.AM(ex, "Failed to encrypt data");
			}
			SaveDocument();
		}
		finally
		{
			encryptedDataType = savedDataType;
			temp = keyData;
			fo.v(ref temp);
			keyData = (SBXMLSec.TElXMLKeyInfoSymmetricData)temp;
			temp = keyEncryptionKeyData;
			fo.v(ref temp);
			keyEncryptionKeyData = (SBXMLSec.TElXMLKeyInfoSymmetricData)temp;
			temp = keyEncryptionCertificateData;
			fo.v(ref temp);
			keyEncryptionCertificateData = (SBXMLSec.TElXMLKeyInfoX509Data)temp;
			temp = encryptor;
			fo.v(ref temp);
			encryptor = (SBXMLEnc.TElXMLEncryptor)temp;
			temp = this.document;
			fo.v(ref temp);
			this.document = (SBXMLCore.TElXMLDOMDocument)temp;
		}
	}

	/// <summary>
	/// True only when the last child is a text node whose value, after fo.g, is null or has zero
	/// length. A node with no children gives false.
	/// </summary>
	private static bool EndsWithEmptyText(SBXMLCore.TElXMLDOMNode node)
	{
		if (node.LastChild == null || node.LastChild.NodeType != TextNodeType)
		{
			return false;
		}
		string text = fo.g(node.LastChild.NodeValue);
		return text == null || text.Length == 0;
	}

	[fU("XMLEncryptedDataType")]
	public int EncryptedDataType
	{
		get
		{
			return GetEncryptedDataType();
		}
		set
		{
			SetEncryptedDataType(value);
		}
	}

	[fU("XMLKeyEncryptionType")]
	public int KeyEncryptionType
	{
		get
		{
			return GetKeyEncryptionType();
		}
		set
		{
			SetKeyEncryptionType(value);
		}
	}

	[fU("XMLKeyTransportMethod")]
	public int KeyTransportMethod
	{
		get
		{
			return GetKeyTransportMethod();
		}
		set
		{
			SetKeyTransportMethod(value);
		}
	}

	public override fj.wB BM()
	{
		return ClassInfo.Instance;
	}

	/// <summary>
	/// A set input file takes precedence. Otherwise inputStream is read, or, when it is null, a
	/// stream built from inputBytes by IM.BG. Only a stream built here goes to fo.v afterwards, so
	/// the caller's inputStream is not passed. Exceptions go to IM.AM with a load message.
	/// </summary>
	private void LoadDocument()
	{
		try
		{
			this.m(0, "XMLEncryptor.BeforeOpenDocument.XMLDocument", this.document);
			if (!fo.H(inputFile))
			{
				this.document.LoadFromFile(inputFile, encoding, true);
			}
			else
			{
				System.IO.Stream stream;
				if (inputStream == null)
				{
					stream = IM.BG(inputBytes);
				}
				else
				{
					stream = inputStream;
				}
				try
				{
					this.document.LoadFromStream(stream, encoding, true);
				}
				finally
				{
					if (!object.ReferenceEquals(stream, inputStream))
					{
						object temp = stream;
						fo.v(ref temp);
						stream = (System.IO.Stream)temp;
					}
				}
			}
			this.m(0, "XMLEncryptor.AfterLoadDocument.XMLDocument", this.document);
		}
		catch (System.Exception ex)
		{
			IM.AM(ex, "Failed to load the file");
		}
	}

	/// <summary>
	/// Sets WriteBOM from writeBOM, then saves to outputFile, else to outputStream, else to a new
	/// MemoryStream whose contents IM.Br turns into outputBytes. Only the MemoryStream made here
	/// goes to fo.v, not the caller's stream.
	/// </summary>
	private void SaveDocument()
	{
		try
		{
			this.m(0, "XMLEncryptor.BeforeSaveDocument.XMLDocument", this.document);
			this.document.WriteBOM = writeBOM;
			if (!fo.H(outputFile))
			{
				this.document.SaveToFile(outputFile, 0, encoding);
			}
			else
			{
				System.IO.Stream stream;
				if (outputStream == null)
				{
					stream = new System.IO.MemoryStream();
				}
				else
				{
					stream = outputStream;
				}
				try
				{
					this.document.SaveToStream(stream, 0, encoding);
					if (outputStream == null)
					{
						outputBytes = IM.Br(stream);
					}
				}
				finally
				{
					if (!object.ReferenceEquals(stream, outputStream))
					{
						object temp = stream;
						fo.v(ref temp);
						stream = (System.IO.Stream)temp;
					}
				}
			}
		}
		catch (System.Exception ex)
		{
			IM.AM(ex, "Failed to save the file");
		}
	}

	/// <summary>
	/// Each ID is set only when its option fails the fo.H test, so unset options leave the
	/// encrypted data's own values. Encrypt calls this between Encrypt and Save or AppendElement,
	/// so the values are present when the markup is written.
	/// </summary>
	private void ApplyIDs(SBXMLEnc.TElXMLEncryptedData encryptedData)
	{
		encryptedData.EncryptionPrefix = AYQ.vE(encryptionPrefix);
		encryptedData.SignaturePrefix = AYQ.vE(signaturePrefix);
		if (!fo.H(encryptedDataID))
		{
			encryptedData.ID = encryptedDataID;
		}
		if (!fo.H(encryptedKeyID))
		{
			encryptedData.EncryptedKey.ID = encryptedKeyID;
		}
		if (!fo.H(keyInfoID))
		{
			encryptedData.KeyInfo.ID = keyInfoID;
		}
		if (!fo.H(encryptedKeyInfoID))
		{
			encryptedData.EncryptedKey.KeyInfo.ID = encryptedKeyInfoID;
		}
	}

	/// <summary>
	/// When encryptedKeyXMLElement is set and a key element exists, EncryptedKey is detached from
	/// its parent and appended to that element. A path that resolves to nothing is reported with
	/// ErrorNodeNotFound. The custom KeyInfo XML for EncryptedData and EncryptedKey is then added
	/// through AYQ.v, each only when its element exists.
	/// </summary>
	private void ApplyPlacement(SBXMLEnc.TElXMLEncryptedData encryptedData)
	{
		if (!fo.H(encryptedKeyXMLElement) && encryptedData.EncryptedKey.XMLElement != null)
		{
			SBXMLCore.TElXMLDOMNode target = AYQ.s(this.document, encryptedKeyXMLElement, knownNamespaces);
			if (target == null)
			{
				fo.m(ErrorNodeNotFound, "XML element not found: " + encryptedKeyXMLElement);
			}
			target.AppendChild(encryptedData.EncryptedKey.XMLElement.ParentNode.DetachChild(encryptedData.EncryptedKey.XMLElement));
		}
		if (encryptedData.XMLElement != null && !fo.H(keyInfoCustomXML))
		{
			AYQ.v(encryptedData.XMLElement, keyInfoCustomXML);
		}
		if (encryptedData.EncryptedKey.XMLElement != null && !fo.H(encryptedKeyInfoCustomXML))
		{
			AYQ.v(encryptedData.EncryptedKey.XMLElement, encryptedKeyInfoCustomXML);
		}
	}

	/// <summary>
	/// The static constructor builds Instance once, and BM returns it. S creates a new
	/// XMLEncryptorImpl with the given owner and container, and Bo returns its type.
	/// </summary>
	public class ClassInfo : fp.wA
	{
		internal static readonly XMLEncryptorImpl.ClassInfo Instance;

		public ClassInfo()
		{
		}

		public override System.Type Bo()
		{
			return typeof(XMLEncryptorImpl);
		}

		static ClassInfo()
		{
			Instance = new XMLEncryptorImpl.ClassInfo();
		}

		public override object S(object owner, object container)
		{
			return new XMLEncryptorImpl(owner, container);
		}

		public override void BS()
		{
			base.BS();
		}

		public override void Bl()
		{
			base.Bl();
		}
	}
}

/// <summary>
/// These classes are empty, apart from an fE attribute that names an enumeration and a public
/// parameterless constructor.
/// </summary>
[fE("PDFSignatureTypes")]
public class PDFSignatureTypesEnum
{
	public PDFSignatureTypesEnum()
	{
	}
}

[fE("PAdESSignatureLevels")]
public class PAdESSignatureLevelsEnum
{
	public PAdESSignatureLevelsEnum()
	{
	}
}

[fE("PDFSignatureAllowedChange")]
public class PDFSignatureAllowedChangeEnum
{
	public PDFSignatureAllowedChangeEnum()
	{
	}
}

[fE("PDFWidgetImageType")]
public class PDFWidgetImageTypeEnum
{
	public PDFWidgetImageTypeEnum()
	{
	}
}

[fE("PDFWidgetBackgroundStyle")]
public class PDFWidgetBackgroundStyleEnum
{
	public PDFWidgetBackgroundStyleEnum()
	{
	}
}

[fE("PDFWidgetPositionAnchor")]
public class PDFWidgetPositionAnchorEnum
{
	public PDFWidgetPositionAnchorEnum()
	{
	}
}

[fE("PDFSignatureSizeEstimationStrategy")]
public class PDFSignatureSizeEstimationStrategyEnum
{
	public PDFSignatureSizeEstimationStrategyEnum()
	{
	}
}

[fE("PDFEncryptionType")]
public class PDFEncryptionTypeEnum
{
	public PDFEncryptionTypeEnum()
	{
	}
}

[fE("PDFTextObjectEncoding")]
public class PDFTextObjectEncodingEnum
{
	public PDFTextObjectEncodingEnum()
	{
	}
}

[fE("PDFEncryptionPermissions")]
public class PDFEncryptionPermissionsEnum
{
	public PDFEncryptionPermissionsEnum()
	{
	}
}

[fE("PDFWidgetRenderOptions")]
public class PDFWidgetRenderOptionsEnum
{
	public PDFWidgetRenderOptionsEnum()
	{
	}
}

/// <summary>
/// Load copies the settings of a PDF security handler. A password handler gives EncryptionType 1,
/// any other handler gives 2, and a null handler runs Reset.
/// </summary>
public class PDFSecurityInfo : fh
{
	/// <summary>
	/// AlgorithmUnknown is the Reset value. The other two match the values of XMLEncryptorImpl's
	/// AlgorithmRC4 and AlgorithmAES256.
	/// </summary>
	private const int AlgorithmUnknown = 32767;
	private const int AlgorithmRC4 = 28673;
	private const int AlgorithmAES256 = 28679;

	public fp Owner;
	public int EncryptionType;
	public int Algorithm;
	public bool EncryptMetadata;
	public int KeyBits;
	public string CustomHandlerName;
	public bool IsCurrentRevision;
	public int Permissions;

	public void Reset()
	{
		EncryptionType = 0;
		EncryptMetadata = false;
		Permissions = 0;
		Algorithm = AlgorithmUnknown;
		KeyBits = 0;
		CustomHandlerName = "";
		IsCurrentRevision = false;
	}

	public void Load(SBPDF.TElPDFSecurityHandler handler)
	{
		if (handler == null)
		{
			Reset();
		}
		else
		{
			if (handler is SBPDFSecurity.TElPDFPasswordSecurityHandler)
			{
				EncryptionType = 1;
			}
			else
			{
				EncryptionType = 2;
			}
			EncryptMetadata = handler.EncryptMetadata;
			Algorithm = handler.StreamEncryptionAlgorithm;
			// KeyBits is kept only for RC4; an AES handler, for example, gives 0.
			if (Algorithm == AlgorithmRC4)
			{
				KeyBits = handler.StreamEncryptionKeyBits;
			}
			else
			{
				KeyBits = 0;
			}
			CustomHandlerName = handler.CustomName;
			// Only an AES-256 password handler can be marked not current, when its revision number
			// is not 6. Every other handler counts as current.
			if (Algorithm == AlgorithmAES256 && handler is SBPDFSecurity.TElPDFPasswordSecurityHandler)
			{
				IsCurrentRevision = (handler as SBPDFSecurity.TElPDFPasswordSecurityHandler).RevisionNumber == 6;
			}
			else
			{
				IsCurrentRevision = true;
			}
			// Permissions are converted with Akl.Qh only for password handlers. Any other handler
			// leaves the field as it was.
			if (handler is SBPDFSecurity.TElPDFPasswordSecurityHandler)
			{
				Permissions = Akl.Qh((handler as SBPDFSecurity.TElPDFPasswordSecurityHandler).Permissions);
			}
		}
	}

	public override fh BU()
	{
		return new PDFSecurityInfo();
	}

	/// <summary>
	/// Accepts another PDFSecurityInfo; for any other type, fo.x is called.
	/// </summary>
	public override void Ad(fh source)
	{
		if (!(source is PDFSecurityInfo))
		{
			fo.x();
		}
	}

	public PDFSecurityInfo()
	{
		this.Owner = null;
		Reset();
	}

	public override void BV()
	{
		base.BV();
	}

	public int GetEncryptionType()
	{
		return EncryptionType;
	}

	/// <summary>
	/// Turns Algorithm into a name with AAQ.ld, as XMLEncryptorImpl.GetEncryptionMethod does. After
	/// Reset, it converts AlgorithmUnknown.
	/// </summary>
	public string GetEncryptionAlgorithm()
	{
		return AAQ.ld(Algorithm);
	}

	public bool GetEncryptMetadata()
	{
		return EncryptMetadata;
	}

	public int GetPermissions()
	{
		return Permissions;
	}
}

/// <summary>
/// List of PDFSecurityInfo items. Bd creates an empty list of this type, BC creates a new item, and
/// AC checks the source type before copying through the base class.
/// </summary>
public class PDFSecurityInfoList : fM, System.Collections.IList
{
	public override fM Bd()
	{
		return new PDFSecurityInfoList();
	}

	public override fh BC()
	{
		return new PDFSecurityInfo();
	}

	public PDFSecurityInfoList()
	{
	}

	public override void BV()
	{
		base.BV();
	}

	public override void AC(fM source)
	{
		if (!(source is PDFSecurityInfoList))
		{
			fo.x();
		}
		base.AC(source);
	}
}

/// <summary>
/// Page geometry from a page info object. Height, width and rotation are copied as given, and the
/// crop and media box corners are rounded to whole numbers.
/// </summary>
public class PDFPageProps : fh
{
	public int cropLLX;
	public int cropLLY;
	public int cropURX;
	public int cropURY;
	public int height;
	public int width;
	public int rotate;
	public int mediaLLX;
	public int mediaLLY;
	public int mediaURX;
	public int mediaURY;

	/// <summary>
	/// System.Math.Round rounds halves to even, so 2.5 becomes 2 and 3.5 becomes 4. An exception in
	/// the block goes to DefaultExceptionHandler and is rethrown only when it returns true.
	/// Otherwise, corners set before the failure keep their new values and the rest keep their old
	/// ones.
	/// </summary>
	public void Load(SBPDF.TElPDFPageInfo page)
	{
		height = page.Height;
		width = page.Width;
		rotate = page.Rotate;
		try
		{
			cropLLX = (int)System.Math.Round(page.CropLLX);
			cropLLY = (int)System.Math.Round(page.CropLLY);
			cropURX = (int)System.Math.Round(page.CropURX);
			cropURY = (int)System.Math.Round(page.CropURY);
			mediaLLX = (int)System.Math.Round(page.MediaLLX);
			mediaLLY = (int)System.Math.Round(page.MediaLLY);
			mediaURX = (int)System.Math.Round(page.MediaURX);
			mediaURY = (int)System.Math.Round(page.MediaURY);
		}
		catch (System.Exception ex)
		{
			if (SBBaseClasses.__Global.DefaultExceptionHandler(ex, ""))
			{
				throw;
			}
		}
	}

	public override fh BU()
	{
		return new PDFPageProps();
	}

	/// <summary>
	/// Accepts another PDFPageProps; for any other type, fo.x is called.
	/// </summary>
	public override void Ad(fh source)
	{
		if (!(source is PDFPageProps))
		{
			fo.x();
		}
	}

	public PDFPageProps()
	{
	}

	public override void BV()
	{
		base.BV();
	}

	public int GetCropLLX()
	{
		return cropLLX;
	}

	public int GetCropLLY()
	{
		return cropLLY;
	}

	public int GetCropURX()
	{
		return cropURX;
	}

	public int GetCropURY()
	{
		return cropURY;
	}

	public int GetHeight()
	{
		return height;
	}

	public int GetWidth()
	{
		return width;
	}

	public int GetRotate()
	{
		return rotate;
	}

	public int GetMediaLLX()
	{
		return mediaLLX;
	}

	public int GetMediaLLY()
	{
		return mediaLLY;
	}

	public int GetMediaURX()
	{
		return mediaURX;
	}

	public int GetMediaURY()
	{
		return mediaURY;
	}
}

/// <summary>
/// List of PDFPageProps items, built like PDFSecurityInfoList: Bd and BC create the list and an
/// item, and AC checks the source type before the base copy.
/// </summary>
public class PDFPagePropsList : fM, System.Collections.IList
{
	public override fM Bd()
	{
		return new PDFPagePropsList();
	}

	public override fh BC()
	{
		return new PDFPageProps();
	}

	public PDFPagePropsList()
	{
	}

	public override void BV()
	{
		base.BV();
	}

	public override void AC(fM source)
	{
		if (!(source is PDFPagePropsList))
		{
			fo.x();
		}
		base.AC(source);
	}
}

}
