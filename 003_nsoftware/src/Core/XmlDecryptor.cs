/*
 * Decrypts XML Encryption content in a document read from a file, a stream or a byte buffer, and
 * writes the result to a file, a stream or OutputBytes. Callers set the input, output and key
 * material through properties and then call Decrypt, which validates the sources, loads the
 * document, selects the encrypted elements and decrypts each one with a fresh library decryptor.
 * Before each attempt the DecryptionInfoNeeded event lets the owner supply keys after reading the
 * algorithm and key info exposed as properties; a failed attempt is retried only for specific
 * error codes. Reset5 restores all per-operation fields, and the nested factory creates instances
 * and doubles as the value converter for config strings.
 */
namespace Core
{
	using System;
	using nsoftware.SecureBlackbox;

	/// <summary>
	/// Holds per-operation state shared between the property setters and Decrypt; the fields filled
	/// from the document are overwritten for each decrypted element, so after Decrypt they describe
	/// the last element processed.
	/// </summary>
	[TypeInfoAttribute("XMLDecryptor", 1801, "")]
	public class XmlDecryptor : ProviderSettings
	{
		
		/// <summary>
		/// Set only when the owner passed to the constructor implements IDecryptionInfoEvents; when
		/// it is null no events fire and a failed decryption is never retried.
		/// </summary>
		protected internal IDecryptionInfoEvents EventSink;

		/// <summary>
		/// Created by Decrypt and disposed in its finally block, so it does not hold a document
		/// between calls.
		/// </summary>
		protected internal SBXMLCore.TElXMLDOMDocument FXMLDocument;

		protected internal string InputFilePath;

		protected internal string OutputFilePath;

		protected internal System.IO.Stream InputStreamRef;

		protected internal System.IO.Stream OutputStreamRef;

		/// <summary>
		/// Read only when InputFilePath is empty and InputStreamRef is null; a file path or a
		/// stream takes priority over it.
		/// </summary>
		protected internal byte[] InputBuffer;

		/// <summary>
		/// Reset to empty at the start of each Decrypt and filled only when neither an output file
		/// nor an output stream is set.
		/// </summary>
		protected internal byte[] OutputBuffer;

		protected internal string KeyName;

		protected internal string MimeType;

		protected internal bool WriteBom;

		protected internal string TempPath;

		protected internal string DocumentPassword;

		/// <summary>
		/// Cleared for each element Decrypt processes.
		/// </summary>
		protected internal byte[] SessionKeyBytes;

		/// <summary>
		/// When empty, Decrypt selects every xenc:EncryptedData element; otherwise the expression
		/// is resolved through XmlSignatureHelper, with KnownNamespaces supplying the prefixes.
		/// </summary>
		protected internal string NodeSelectorExpr;

		protected internal NamespaceCollection KnownNamespaces;

		/// <summary>
		/// Points to the same collection instance as KnownNamespaces; the constructor assigns both.
		/// </summary>
		protected internal NamespaceCollection KnownNamespaceCopy;

		/// <summary>
		/// Set by Decrypt from the EncryptionMethod URI; the CBC and GCM URIs of one AES key size
		/// map to the same value, and GcmMode tells them apart.
		/// </summary>
		protected internal int AlgorithmId;

		/// <summary>
		/// Raw value copied from the library decryptor; GetEncryptedDataType folds anything other
		/// than 0, 1 or 2 to 0.
		/// </summary>
		protected internal short EncryptedDataKind;

		protected internal bool GcmMode;

		/// <summary>
		/// When true, Decrypt unwraps an encrypted key with KeyEncKeyBytes or KeyCertificate; when
		/// false it hands KeyDataBytes to the library as the data key.
		/// </summary>
		protected internal bool EncryptKeyFlag;

		/// <summary>
		/// With EncryptKeyFlag set, 0 makes Decrypt use KeyCertificate and any other value makes it
		/// use KeyEncKeyBytes.
		/// </summary>
		protected internal short KeyEncType;

		protected internal short KeyTransport;

		protected internal short KeyWrapMethod;

		protected internal byte[] KeyDataBytes;

		protected internal byte[] KeyEncKeyBytes;

		/// <summary>
		/// Owned by this object: SetCertificate stores a new entry and disposes the one it
		/// replaces.
		/// </summary>
		protected internal CertificateEntry KeyCertificate;

		protected internal XmlKeyInfoList KeyInfoItemList;

		protected internal CertificateList2 CertificateList;

		protected internal ExternalCryptoSettings ResetState;

		/// <summary>
		/// When non-empty, names an element found anywhere in the document that Decrypt passes to
		/// the library decryptor along with each EncryptedData element.
		/// </summary>
		protected internal string EncryptedKeyElement;

		/// <summary>
		/// Restores every per-operation field to its default and is called from the constructor and
		/// from ClearState. The lists are cleared instead of replaced, so the instances handed out
		/// through KeyInfoItems and Certificates stay the same objects, and AlgorithmId defaults to
		/// the value Decrypt assigns for the AES-256 URIs.
		/// </summary>
		internal void Reset5()
		{
			XmlDecryptor self = this;
			// Going through SetCertificate disposes any held certificate; for null it creates no
			// new entry.
			self.SetCertificate(null);
			object document = FXMLDocument;
			ValueUtilities.DisposeAndNull(ref document);
			FXMLDocument = (SBXMLCore.TElXMLDOMDocument)document;
			// Sets the field to null whatever DisposeAndNull left in the reference.
			FXMLDocument = null;
			KnownNamespaces.Clear();
			KeyInfoItemList.Clear();
			CertificateList.Clear();
			ResetState.ResetDefaults();
			InputFilePath = "";
			OutputFilePath = "";
			InputStreamRef = null;
			OutputStreamRef = null;
			SessionKeyBytes = ValueUtilities.EmptyBytes();
			NodeSelectorExpr = "";
			DocumentPassword = "";
			KeyName = "";
			MimeType = "";
			WriteBom = true;
			TempPath = "";
			AlgorithmId = 28679;
			GcmMode = false;
			EncryptedDataKind = 0;
			EncryptKeyFlag = false;
			KeyEncType = 0;
			KeyTransport = 0;
			KeyWrapMethod = 6;
			KeyDataBytes = ValueUtilities.EmptyBytes();
			KeyEncKeyBytes = ValueUtilities.EmptyBytes();
			EncryptedKeyElement = "";
		}

		/// <summary>
		/// Refreshes KeyInfoItemList from the given KeyInfo and rebuilds CertificateList from its
		/// X509Data items, copying both the single certificate and the whole certificate storage
		/// when they are present. Items of other kinds reach only KeyInfoItemList, and a KeyInfo
		/// with no items leaves CertificateList empty.
		/// </summary>
		protected internal void LoadFromKeyInfo(SBXMLSec.TElXMLKeyInfo AKeyInfo)
		{
			KeyInfoItemList.LoadFromKeyInfo(AKeyInfo);
			CertificateList.Clear();
			SBXMLSec.TElXMLKeyInfoItem item;
			SBXMLSec.TElXMLKeyInfoX509Data x509Data;
			int index;
			int last = AKeyInfo.Count - 1;
			index = 0;
			if (index <= last)
			{
				// Incrementing last turns the inclusive bound into the stop value for the
				// do-while, so a Count of 3 visits indexes 0, 1 and 2 and a Count of 0 skips the
				// loop.
				last++;
				do
				{
					item = AKeyInfo[index];
					if (item is SBXMLSec.TElXMLKeyInfoX509Data)
					{
						x509Data = item as SBXMLSec.TElXMLKeyInfoX509Data;
						if (StreamUtils.IsNotNull(x509Data.Certificate))
						{
							StorageCopier.CopyCertificate(x509Data.Certificate, CertificateList, false, true, false);
						}
						if (StreamUtils.IsNotNull(x509Data.CertStorage))
						{
							StorageCopier.CopyCertificates(x509Data.CertStorage, CertificateList, false, true, false);
						}
					}
					index++;
				}
				while (index != last);
			}
		}

		public string GetInputFileName()
		{
			string result = InputFilePath;
			return result;
		}

		public void SetInputFileName(string value)
		{
			InputFilePath = value;
		}

		public string GetOutputFileName()
		{
			string result = OutputFilePath;
			return result;
		}

		public void SetOutputFileName(string value)
		{
			OutputFilePath = value;
		}

		public System.IO.Stream GetInputStream()
		{
			System.IO.Stream result = InputStreamRef;
			return result;
		}

		public void SetInputStream(System.IO.Stream value)
		{
			InputStreamRef = value;
		}

		public System.IO.Stream GetOutputStream()
		{
			System.IO.Stream result = OutputStreamRef;
			return result;
		}

		public void SetOutputStream(System.IO.Stream value)
		{
			OutputStreamRef = value;
		}

		public byte[] GetInputBytes()
		{
			byte[] result = InputBuffer;
			return result;
		}

		public void SetInputBytes(byte[] value)
		{
			InputBuffer = ValueUtilities.CloneBytes(value);
		}

		public byte[] GetOutputBytes()
		{
			byte[] result = OutputBuffer;
			return result;
		}

		public byte[] GetSessionKey()
		{
			byte[] result = SessionKeyBytes;
			return result;
		}

		public void SetSessionKey(byte[] value)
		{
			SessionKeyBytes = ByteArrayHelper.CopyArray(value);
		}

		public string GetPassword()
		{
			string result = DocumentPassword;
			return result;
		}

		public void SetPassword(string value)
		{
			DocumentPassword = value;
		}

		public string GetNodeSelector()
		{
			string result = NodeSelectorExpr;
			return result;
		}

		public void SetNodeSelector(string value)
		{
			NodeSelectorExpr = value;
		}

		/// <summary>
		/// Passes 0, 1 and 2 through and maps any other stored value to 0; a stored 5, for example,
		/// reads as 0.
		/// </summary>
		public int GetEncryptedDataType()
		{
			int result;
			switch (EncryptedDataKind)
			{
				case 0:
					result = 0;
					break;
				case 1:
					result = 1;
					break;
				case 2:
					result = 2;
					break;
				default:
					result = 0;
					break;
			}
			return result;
		}

		public string GetAlgorithmName()
		{
			string result = CryptoHelpers.GetSymmetricAlgorithmName(AlgorithmId);
			return result;
		}

		public bool GetIsGcm()
		{
			bool result = GcmMode;
			return result;
		}

		public bool GetEncryptKey()
		{
			bool result = EncryptKeyFlag;
			return result;
		}

		/// <summary>
		/// Reports 1 only for a stored 1; every other value copied from the library reads as 0.
		/// </summary>
		public int GetKeyEncryptionType()
		{
			int result;
			if (KeyEncType == 0)
			{
				result = 0;
			}
			else if (KeyEncType == 1)
			{
				result = 1;
			}
			else
			{
				result = 0;
			}
			return result;
		}

		/// <summary>
		/// Same folding as GetKeyEncryptionType: only a stored 1 reads as 1.
		/// </summary>
		public int GetKeyTransportMethod()
		{
			int result;
			if (KeyTransport == 0)
			{
				result = 0;
			}
			else if (KeyTransport == 1)
			{
				result = 1;
			}
			else
			{
				result = 0;
			}
			return result;
		}

		public string GetKeyWrapMethodName()
		{
			string result = XmlSignatureHelper.CanonicalizationMethodToName(KeyWrapMethod);
			return result;
		}

		public XmlKeyInfoList GetKeyInfoItems()
		{
			XmlKeyInfoList result = KeyInfoItemList;
			return result;
		}

		public CertificateList2 GetCertificates()
		{
			CertificateList2 result = CertificateList;
			return result;
		}

		public byte[] GetKeyData()
		{
			byte[] result = KeyDataBytes;
			return result;
		}

		public void SetKeyData(byte[] value)
		{
			KeyDataBytes = ByteArrayHelper.CopyArray(value);
		}

		public CertificateEntry GetCertificate()
		{
			CertificateEntry result = KeyCertificate;
			return result;
		}

		/// <summary>
		/// Does nothing when given the instance already held, which keeps that object from being
		/// disposed and then cloned from. Otherwise it disposes the current certificate and, for a
		/// non-null value, stores a new CertificateEntry whose native certificate is filled by
		/// cloning the given one, so the caller keeps its own entry.
		/// </summary>
		public void SetCertificate(CertificateEntry value)
		{
			if ((object)value == (object)KeyCertificate)
			{
				return;
			}
			object previous = KeyCertificate;
			ValueUtilities.DisposeAndNull(ref previous);
			KeyCertificate = (CertificateEntry)previous;
			if (StreamUtils.IsNotNull(value))
			{
				KeyCertificate = new CertificateEntry();
				value.NativeCertificate.Clone((SBX509.TElX509Certificate)KeyCertificate.NativeCertificate, true);
			}
		}

		public byte[] GetKeyEncryptionKey()
		{
			byte[] result = KeyEncKeyBytes;
			return result;
		}

		public void SetKeyEncryptionKey(byte[] value)
		{
			KeyEncKeyBytes = ByteArrayHelper.CopyArray(value);
		}

		public ExternalCryptoSettings GetState()
		{
			ExternalCryptoSettings result = ResetState;
			return result;
		}

		public byte[] GenerateEmptyBytes()
		{
			byte[] result = ValueUtilities.EmptyBytes();
			return result;
		}

		public void ApplyBytes(byte[] value)
		{
		}

		/// <summary>
		/// Matches five names case-insensitively and hands the rest to the base class; "writebom",
		/// for example, returns WriteBom formatted by the factory converter.
		/// </summary>
		protected internal override string GetConfig(string name)
		{
			string result;
			if (ValueUtilities.EqualsIgnoreCase(name, "KeyName"))
			{
				result = GetConverter().FormatString(KeyName);
			}
			else if (ValueUtilities.EqualsIgnoreCase(name, "MimeType"))
			{
				result = GetConverter().FormatString(MimeType);
			}
			else if (ValueUtilities.EqualsIgnoreCase(name, "WriteBOM"))
			{
				result = GetConverter().FormatBool(WriteBom);
			}
			else if (ValueUtilities.EqualsIgnoreCase(name, "EncryptedKeyXMLElement"))
			{
				result = GetConverter().FormatString(EncryptedKeyElement);
			}
			else if (ValueUtilities.EqualsIgnoreCase(name, "TempPath"))
			{
				result = GetConverter().FormatString(TempPath);
			}
			else
			{
				result = base.GetConfig(name);
			}
			return result;
		}

		/// <summary>
		/// Only WriteBOM, EncryptedKeyXMLElement and TempPath are settable here; KeyName and
		/// MimeType fall through to the base class, and Decrypt fills them from the document.
		/// </summary>
		protected internal override void SetConfig(string name, string value)
		{
			if (ValueUtilities.EqualsIgnoreCase(name, "WriteBOM"))
			{
				WriteBom = GetConverter().ParseBoolValue(value);
			}
			else if (ValueUtilities.EqualsIgnoreCase(name, "EncryptedKeyXMLElement"))
			{
				EncryptedKeyElement = GetConverter().FormatRaw(value);
			}
			else if (ValueUtilities.EqualsIgnoreCase(name, "TempPath"))
			{
				TempPath = GetConverter().FormatRaw(value);
			}
			else
			{
				base.SetConfig(name, value);
			}
		}

		/// <summary>
		/// Base state is cleared first, then Reset5 restores this class's fields.
		/// </summary>
		protected internal override void ClearState()
		{
			XmlDecryptor self = this;
			base.ClearState();
			self.Reset5();
		}

		/// <summary>
		/// The owner becomes the event sink when it implements IDecryptionInfoEvents. The
		/// collections are created before Reset5 runs, because Reset5 clears them.
		/// </summary>
		public XmlDecryptor(object owner, object context) : base(owner, context)
		{
			XmlDecryptor self = this;
			if (owner is IDecryptionInfoEvents)
			{
				EventSink = (IDecryptionInfoEvents)owner;
			}
			KeyCertificate = null;
			KnownNamespaces = new NamespaceCollection();
			KnownNamespaceCopy = KnownNamespaces;
			FXMLDocument = null;
			KeyInfoItemList = new XmlKeyInfoList();
			CertificateList = new CertificateList2();
			ResetState = new ExternalCryptoSettings();
			self.Reset5();
			RetrieverRegistrar.GetInstance().EnsureInitialized();
		}

		/// <summary>
		/// Disposes each owned object before the base class. KnownNamespaceCopy is not handled
		/// separately and still refers to the collection disposed here.
		/// </summary>
		public override void DisposeManaged()
		{
			object item = CertificateList;
			ValueUtilities.DisposeAndNull(ref item);
			CertificateList = (CertificateList2)item;
			item = KeyInfoItemList;
			ValueUtilities.DisposeAndNull(ref item);
			KeyInfoItemList = (XmlKeyInfoList)item;
			item = FXMLDocument;
			ValueUtilities.DisposeAndNull(ref item);
			FXMLDocument = (SBXMLCore.TElXMLDOMDocument)item;
			item = KnownNamespaces;
			ValueUtilities.DisposeAndNull(ref item);
			KnownNamespaces = (NamespaceCollection)item;
			item = KeyCertificate;
			ValueUtilities.DisposeAndNull(ref item);
			KeyCertificate = (CertificateEntry)item;
			item = ResetState;
			ValueUtilities.DisposeAndNull(ref item);
			ResetState = (ExternalCryptoSettings)item;
			base.DisposeManaged();
		}

		/// <summary>
		/// Registration goes through RegisterFactoryCore with the shared factory instance.
		/// </summary>
		public static void RegisterFactory()
		{
			RegisterFactoryCore(XmlDecryptor.XmlDecryptorFactory.Instance52);
		}

		public static void UnregisterFactory()
		{
			UnregisterFactoryCore(XmlDecryptor.XmlDecryptorFactory.Instance52);
		}

		/// <summary>
		/// Registered prefixes are used to resolve NodeSelector and EncryptedKeyXMLElement. Each
		/// call appends an entry, so adding a prefix twice keeps both entries.
		/// </summary>
		[MethodInfoAttribute("AddKnownNamespace")]
		public void AddKnownNamespace(string prefix, string uri)
		{
			NamespaceEntry entry = new NamespaceEntry(prefix, uri);
			KnownNamespaces.AppendReference(entry);
		}

		/// <summary>
		/// Checks that exactly one input source and at most one output target are set, loads the
		/// document, decrypts each selected element in place, and saves the result only if the
		/// document still has a root element. Library errors propagate unchanged; any other
		/// exception from the decryption phase is rethrown through StreamUtils with "Failed to
		/// decrypt data".
		/// </summary>
		[MethodInfoAttribute("Decrypt")]
		public void Decrypt()
		{
			XmlDecryptor self = this;
			SBXMLEnc.TElXMLDecryptor decryptor;
			SBXMLSec.TElXMLKeyInfoSymmetricData keyData;
			SBXMLSec.TElXMLKeyInfoSymmetricData keyEncKeyData;
			SBXMLSec.TElXMLKeyInfoX509Data x509Data;
			SBXMLCore.TElXMLDOMNode node;
			SBXMLCore.TElXMLDOMElement element;
			SBXMLCore.TElXMLDOMElement keyElement;
			SBXMLCore.TElXMLNamespaceMap namespaceMap;
			SBXMLCore.TElXMLNodeSet nodes;
			string algorithm;
			int index;
			int childIndex;
			int errorCode;
			bool cancel;
			// A document left over from an earlier call is disposed before a new one is created.
			object disposable = FXMLDocument;
			ValueUtilities.DisposeAndNull(ref disposable);
			FXMLDocument = (SBXMLCore.TElXMLDOMDocument)disposable;
			bool noInput;
			// Input counts as missing only when there is no file path, no stream, and InputBuffer
			// is null or has zero length.
			if (ValueUtilities.IsNullOrEmptyString(InputFilePath) && InputStreamRef == null)
			{
				byte[] inputBytes = InputBuffer;
				int inputLength;
				if (inputBytes != null)
				{
					inputLength = inputBytes.Length;
				}
				else
				{
					inputLength = 0;
				}
				noInput = inputLength == 0;
			}
			else
			{
				noInput = false;
			}
			if (noInput)
			{
				ValueUtilities.ThrowWithCode(1048578, "Neither input filename nor an input stream have been provided");
			}
			// A file path together with a non-empty InputBuffer is accepted; LoadDocument then
			// reads the file and ignores the buffer.
			if (!ValueUtilities.IsNullOrEmptyString(InputFilePath) && InputStreamRef != null)
			{
				ValueUtilities.ThrowWithCode(1048578, "Either input filename or input stream should be specified, but not both");
			}
			if (!ValueUtilities.IsNullOrEmptyString(InputFilePath) && !System.IO.File.Exists(InputFilePath))
			{
				ValueUtilities.ThrowWithCode(39845889, "The input file does not exist");
			}
			if (!ValueUtilities.IsNullOrEmptyString(OutputFilePath) && OutputStreamRef != null)
			{
				ValueUtilities.ThrowWithCode(1048578, "Either output filename or output stream should be specified, but not both");
			}
			// Cleared before any work, so a run that fails after this point leaves OutputBytes
			// empty.
			OutputBuffer = ValueUtilities.EmptyBytes();
			nodes = null;
			FXMLDocument = new SBXMLCore.TElXMLDOMDocument();
			try
			{
				// Called before the inner try, so load errors carry the message LoadDocument gives
				// them and are not wrapped a second time.
				LoadDocument();
				try
				{
					// Without a selector, the xenc prefix is bound to the XML Encryption namespace
					// and every EncryptedData element in the document is selected.
					if (ValueUtilities.IsNullOrEmptyString(NodeSelectorExpr))
					{
						namespaceMap = new SBXMLCore.TElXMLNamespaceMap();
						try
						{
							namespaceMap.AddNamespace("xenc", "http://www.w3.org/2001/04/xmlenc#");
							nodes = FXMLDocument.SelectNodes("//xenc:EncryptedData", namespaceMap);
						}
						finally
						{
							disposable = namespaceMap;
							ValueUtilities.DisposeAndNull(ref disposable);
							namespaceMap = (SBXMLCore.TElXMLNamespaceMap)disposable;
						}
					}
					else
					{
						// A custom selector may return nodes that are not elements; the loop below
						// skips them.
						nodes = XmlSignatureHelper.FindXMLNodeSet(FXMLDocument, NodeSelectorExpr, KnownNamespaces);
					}
					// A null result and an empty set raise the same error.
					if (StreamUtils.IsNotNull(nodes) ? nodes.Count == 0 : true)
					{
						ValueUtilities.ThrowWithCode(39845896, "XML document contains no xenc:EncryptedData element");
					}
					int last = nodes.Count - 1;
					index = 0;
					if (index <= last)
					{
						last++;
						do
						{
							node = nodes[index];
							if (node is SBXMLCore.TElXMLDOMElement)
							{
								element = node as SBXMLCore.TElXMLDOMElement;
								keyData = null;
								keyEncKeyData = null;
								x509Data = null;
								// A new library decryptor for each element; the finally block
								// disposes it together with any key-info objects created for this
								// element.
								decryptor = new SBXMLEnc.TElXMLDecryptor((SBBaseClasses.Component)null);
								try
								{
									// With EncryptedKeyXMLElement set, the same located key
									// element is loaded with every EncryptedData element.
									if (!ValueUtilities.IsNullOrEmptyString(EncryptedKeyElement))
									{
										keyElement = XmlSignatureHelper.FindXMLElement(FXMLDocument, EncryptedKeyElement, KnownNamespaces);
										if (!StreamUtils.IsNotNull(keyElement))
										{
											ValueUtilities.ThrowWithCode(39845896, "XML element not found: " + EncryptedKeyElement);
										}
										decryptor.Load(element, keyElement);
									}
									else
									{
										decryptor.Load(element);
									}
									// These fields are overwritten for each element, so the event
									// handler sees the values of the element being decrypted.
									SessionKeyBytes = ValueUtilities.EmptyBytes();
									EncryptedDataKind = decryptor.EncryptedDataType;
									KeyName = decryptor.KeyName;
									MimeType = decryptor.MimeType;
									EncryptKeyFlag = decryptor.EncryptKey;
									KeyEncType = decryptor.KeyEncryptionType;
									KeyTransport = decryptor.KeyTransportMethod;
									KeyWrapMethod = decryptor.KeyWrapMethod;
									algorithm = decryptor.EncryptedData.EncryptionMethod.Algorithm;
									// GcmMode is reset here and set again only by the three GCM
									// URIs; an unlisted URI throws before any key is requested.
									GcmMode = false;
									if (algorithm == "http://www.w3.org/2001/04/xmlenc#tripledes-cbc")
									{
										AlgorithmId = 28675;
									}
									else if (algorithm == "http://www.w3.org/2001/04/xmlenc#aes128-cbc")
									{
										AlgorithmId = 28677;
									}
									else if (algorithm == "http://www.w3.org/2001/04/xmlenc#aes192-cbc")
									{
										AlgorithmId = 28678;
									}
									else if (algorithm == "http://www.w3.org/2001/04/xmlenc#aes256-cbc")
									{
										AlgorithmId = 28679;
									}
									else if (algorithm == "http://www.w3.org/2009/xmlenc11#aes128-gcm")
									{
										AlgorithmId = 28677;
										GcmMode = true;
									}
									else if (algorithm == "http://www.w3.org/2009/xmlenc11#aes192-gcm")
									{
										AlgorithmId = 28678;
										GcmMode = true;
									}
									else if (algorithm == "http://www.w3.org/2009/xmlenc11#aes256-gcm")
									{
										AlgorithmId = 28679;
										GcmMode = true;
									}
									else if (algorithm == "http://www.w3.org/2001/04/xmlenc#des-cbc")
									{
										AlgorithmId = 28674;
									}
									else if (algorithm == "http://www.w3.org/2001/04/xmldsig-more#camellia128-cbc")
									{
										AlgorithmId = 28697;
									}
									else if (algorithm == "http://www.w3.org/2001/04/xmldsig-more#camellia192-cbc")
									{
										AlgorithmId = 28698;
									}
									else if (algorithm == "http://www.w3.org/2001/04/xmldsig-more#camellia256-cbc")
									{
										AlgorithmId = 28699;
									}
									else if (algorithm == "http://www.w3.org/2001/04/xmldsig-more#arcfour")
									{
										AlgorithmId = 28673;
									}
									else if (algorithm == "http://www.w3.org/2007/05/xmldsig-more#seed128-cbc")
									{
										AlgorithmId = 28704;
									}
									else
									{
										ValueUtilities.ThrowWithCode(39845895, "Unsupported encryption algorithm");
									}
									// When the key is encrypted, key info and certificates are
									// read from the EncryptedKey's KeyInfo instead of the
									// EncryptedData's.
									if (EncryptKeyFlag)
									{
										self.LoadFromKeyInfo(decryptor.EncryptedData.EncryptedKey.KeyInfo);
									}
									else
									{
										self.LoadFromKeyInfo(decryptor.EncryptedData.KeyInfo);
									}
									// Each pass first raises DecryptionInfoNeeded, so the handler
									// can set KeyData, KeyEncryptionKey or Certificate before they
									// are read, and then tries to decrypt; it leaves the loop on
									// code 0 and otherwise retries or throws.
									while (true)
									{
										cancel = RequestDecryptionInfo();
										if (EncryptKeyFlag)
										{
											if (KeyEncType == 0)
											{
												if (!StreamUtils.IsNotNull(KeyCertificate))
												{
													ValueUtilities.ThrowWithCode(1048578, "No key decryption certificate has been provided");
												}
												// The certificate is cloned into a new X509Data
												// object owned by this iteration instead of handing
												// KeyCertificate itself to the decryptor.
												x509Data = new SBXMLSec.TElXMLKeyInfoX509Data(true);
												x509Data.Certificate = new SBX509.TElX509Certificate((SBBaseClasses.TSBComponentBase)null);
												KeyCertificate.NativeCertificate.Clone(x509Data.Certificate, true);
												decryptor.KeyEncryptionKeyData = x509Data;
											}
											else
											{
												byte[] keyEncKey = KeyEncKeyBytes;
												int keyEncKeyLength;
												if (keyEncKey != null)
												{
													keyEncKeyLength = keyEncKey.Length;
												}
												else
												{
													keyEncKeyLength = 0;
												}
												// A null key-encryption key and an empty one both
												// count as missing.
												if (keyEncKeyLength == 0)
												{
													ValueUtilities.ThrowWithCode(1048578, "Key decryption key is empty");
												}
												keyEncKeyData = new SBXMLSec.TElXMLKeyInfoSymmetricData(true);
												keyEncKeyData.Key.Key = KeyEncKeyBytes;
												decryptor.KeyEncryptionKeyData = keyEncKeyData;
											}
										}
										else
										{
											byte[] keyBytes = KeyDataBytes;
											int keyLength;
											if (keyBytes != null)
											{
												keyLength = keyBytes.Length;
											}
											else
											{
												keyLength = 0;
											}
											// A null key and an empty key both count as missing.
											if (keyLength == 0)
											{
												ValueUtilities.ThrowWithCode(1048578, "No decryption key provided");
											}
											keyData = new SBXMLSec.TElXMLKeyInfoSymmetricData(true);
											keyData.Key.Key = KeyDataBytes;
											decryptor.KeyData = keyData;
										}
										errorCode = decryptor.Decrypt(FXMLDocument);
										if (errorCode == 0)
										{
											break;
										}
										// Retries only when the handler returned false and the
										// code matches the key mode: 34096 without an encrypted
										// key, 34128 with one. With no EventSink,
										// RequestDecryptionInfo returns true, so the first failure
										// throws. For example, with EncryptKey true, code 34096
										// and a handler answer of false, the condition is false
										// and the call throws.
										if (cancel ? false : !(decryptor.EncryptKey ? false : errorCode == 34096) ? decryptor.EncryptKey && errorCode == 34128 : true)
										{
											continue;
										}
										ValueUtilities.ThrowWithCode(errorCode, "Failed to decrypt data");
									}
									// Type 2 content goes to the SaveExternalData event, if there
									// is a sink, and the EncryptedData element is removed with
									// nothing in its place.
									if (decryptor.EncryptedDataType == 2)
									{
										if (EventSink != null)
										{
											EventSink.FireSaveExternalData(decryptor.DecryptedData);
										}
										element.ParentNode.RemoveChild(element);
									}
									else if (StreamUtils.IsNotNull(decryptor.DecryptedNode))
									{
										// The decrypted node takes the element's place, and
										// DecryptedNode is then cleared so the decryptor no longer
										// refers to that node when it is disposed.
										element.ParentNode.ReplaceChild(decryptor.DecryptedNode, element);
										decryptor.DecryptedNode = null;
									}
									else if (decryptor.EncryptedDataType != 1 ? false : StreamUtils.IsNotNull(decryptor.DecryptedNodeList))
									{
										node = element.ParentNode;
										int lastChild = decryptor.DecryptedNodeList.Length - 1;
										childIndex = 0;
										if (childIndex <= lastChild)
										{
											lastChild++;
											do
											{
												node.InsertBefore(decryptor.DecryptedNodeList[childIndex].CloneNode(true), element);
												childIndex++;
											}
											while (childIndex != lastChild);
										}
										node.RemoveChild(element);
									}
								}
								finally
								{
									disposable = keyData;
									ValueUtilities.DisposeAndNull(ref disposable);
									keyData = (SBXMLSec.TElXMLKeyInfoSymmetricData)disposable;
									disposable = keyEncKeyData;
									ValueUtilities.DisposeAndNull(ref disposable);
									keyEncKeyData = (SBXMLSec.TElXMLKeyInfoSymmetricData)disposable;
									disposable = x509Data;
									ValueUtilities.DisposeAndNull(ref disposable);
									x509Data = (SBXMLSec.TElXMLKeyInfoX509Data)disposable;
									disposable = decryptor;
									ValueUtilities.DisposeAndNull(ref disposable);
									decryptor = (SBXMLEnc.TElXMLDecryptor)disposable;
								}
							}
							index++;
						}
						while (index != last);
					}
				}
				catch (SecureBlackboxErrorBase)
				{
					throw;
				}
				catch (System.Exception ex)
				{
					StreamUtils.ThrowWithMessage(ex, "Failed to decrypt data");
				}
				// When the document has no root element, nothing is written and OutputBytes stays
				// empty.
				if (StreamUtils.IsNotNull(FXMLDocument.DocumentElement))
				{
					SaveDocument();
				}
			}
			finally
			{
				// The node set and the document are disposed even when decryption fails.
				disposable = nodes;
				ValueUtilities.DisposeAndNull(ref disposable);
				nodes = (SBXMLCore.TElXMLNodeSet)disposable;
				disposable = FXMLDocument;
				ValueUtilities.DisposeAndNull(ref disposable);
				FXMLDocument = (SBXMLCore.TElXMLDOMDocument)disposable;
			}
		}

		public string InputFileName
		{
			get
			{
				XmlDecryptor self = this;
				return self.GetInputFileName();
			}
			set
			{
				XmlDecryptor self = this;
				self.SetInputFileName(value);
			}
		}

		public string OutputFileName
		{
			get
			{
				XmlDecryptor self = this;
				return self.GetOutputFileName();
			}
			set
			{
				XmlDecryptor self = this;
				self.SetOutputFileName(value);
			}
		}

		public System.IO.Stream InputStream
		{
			get
			{
				XmlDecryptor self = this;
				return self.GetInputStream();
			}
			set
			{
				XmlDecryptor self = this;
				self.SetInputStream(value);
			}
		}

		public System.IO.Stream OutputStream
		{
			get
			{
				XmlDecryptor self = this;
				return self.GetOutputStream();
			}
			set
			{
				XmlDecryptor self = this;
				self.SetOutputStream(value);
			}
		}

		public byte[] InputBytes
		{
			get
			{
				XmlDecryptor self = this;
				return self.GetInputBytes();
			}
			set
			{
				XmlDecryptor self = this;
				self.SetInputBytes(value);
			}
		}

		/// <summary>
		/// Read-only; Decrypt fills it only when no output file or stream is set.
		/// </summary>
		public byte[] OutputBytes
		{
			get
			{
				XmlDecryptor self = this;
				return self.GetOutputBytes();
			}
		}

		public byte[] SessionKey
		{
			get
			{
				XmlDecryptor self = this;
				return self.GetSessionKey();
			}
			set
			{
				XmlDecryptor self = this;
				self.SetSessionKey(value);
			}
		}

		public string NodeSelector
		{
			get
			{
				XmlDecryptor self = this;
				return self.GetNodeSelector();
			}
			set
			{
				XmlDecryptor self = this;
				self.SetNodeSelector(value);
			}
		}

		public string Password
		{
			get
			{
				XmlDecryptor self = this;
				return self.GetPassword();
			}
			set
			{
				XmlDecryptor self = this;
				self.SetPassword(value);
			}
		}

		[LabelAttribute("XMLEncryptedDataType")]
		public int EncryptedDataType
		{
			get
			{
				XmlDecryptor self = this;
				return self.GetEncryptedDataType();
			}
		}

		public string AlgorithmName
		{
			get
			{
				XmlDecryptor self = this;
				return self.GetAlgorithmName();
			}
		}

		public bool IsGcm
		{
			get
			{
				XmlDecryptor self = this;
				return self.GetIsGcm();
			}
		}

		public bool EncryptKey
		{
			get
			{
				XmlDecryptor self = this;
				return self.GetEncryptKey();
			}
		}

		[LabelAttribute("XMLKeyEncryptionType")]
		public int KeyEncryptionType
		{
			get
			{
				XmlDecryptor self = this;
				return self.GetKeyEncryptionType();
			}
		}

		[LabelAttribute("XMLKeyTransportMethod")]
		public int KeyTransportMethod
		{
			get
			{
				XmlDecryptor self = this;
				return self.GetKeyTransportMethod();
			}
		}

		public string KeyWrapMethodName
		{
			get
			{
				XmlDecryptor self = this;
				return self.GetKeyWrapMethodName();
			}
		}

		public byte[] KeyData
		{
			get
			{
				XmlDecryptor self = this;
				return self.GetKeyData();
			}
			set
			{
				XmlDecryptor self = this;
				self.SetKeyData(value);
			}
		}

		public XmlKeyInfoList KeyInfoItems
		{
			get
			{
				XmlDecryptor self = this;
				return self.GetKeyInfoItems();
			}
		}

		public CertificateList2 Certificates
		{
			get
			{
				XmlDecryptor self = this;
				return self.GetCertificates();
			}
		}

		public ExternalCryptoSettings State
		{
			get
			{
				XmlDecryptor self = this;
				return self.GetState();
			}
		}

		public CertificateEntry Certificate
		{
			get
			{
				XmlDecryptor self = this;
				return self.GetCertificate();
			}
			set
			{
				XmlDecryptor self = this;
				self.SetCertificate(value);
			}
		}

		public byte[] KeyEncryptionKey
		{
			get
			{
				XmlDecryptor self = this;
				return self.GetKeyEncryptionKey();
			}
			set
			{
				XmlDecryptor self = this;
				self.SetKeyEncryptionKey(value);
			}
		}

		/// <summary>
		/// The shared factory instance also serves as the value converter that GetConfig and
		/// SetConfig use.
		/// </summary>
		public override ComponentBase.ValueConverter GetConverter()
		{
			return XmlDecryptor.XmlDecryptorFactory.Instance52;
		}

		public static void RegisterFactoryCore(ComponentBase.ValueConverter converter)
		{
			ProviderSettings.ProviderFactory.Instance.Open2();
		}

		public static void UnregisterFactoryCore(ComponentBase.ValueConverter converter)
		{
			ProviderSettings.ProviderFactory.Instance.Close2();
		}

		/// <summary>
		/// Reads FXMLDocument from the file path if one is set, otherwise from InputStreamRef,
		/// otherwise from a memory stream over InputBuffer, and raises intercept hooks before and
		/// after loading. A memory stream it creates is disposed afterwards, while a caller's
		/// stream is left open. Any exception, library errors included, is rethrown through
		/// StreamUtils with "Failed to load the file".
		/// </summary>
		internal void LoadDocument()
		{
			XmlDecryptor self = this;
			try
			{
				self.RaiseIntercept(0, "XMLDecryptor.BeforeOpenDocument.XMLDocument", FXMLDocument);
				if (!ValueUtilities.IsNullOrEmptyString(InputFilePath))
				{
					FXMLDocument.LoadFromFile(InputFilePath, DocumentPassword, true);
				}
				else
				{
					System.IO.Stream stream;
					if (InputStreamRef == null)
					{
						stream = StreamUtils.CreateMemoryStream(InputBuffer);
					}
					else
					{
						stream = InputStreamRef;
					}
					try
					{
						FXMLDocument.LoadFromStream(stream, DocumentPassword, true);
					}
					finally
					{
						// Only a stream this method created is disposed; InputStreamRef belongs to
						// the caller.
						if ((object)stream != (object)InputStreamRef)
						{
							object disposable = stream;
							ValueUtilities.DisposeAndNull(ref disposable);
							stream = (System.IO.Stream)disposable;
						}
					}
				}
				self.RaiseIntercept(0, "XMLDecryptor.AfterLoadDocument.XMLDocument", FXMLDocument);
			}
			catch (System.Exception ex)
			{
				StreamUtils.ThrowWithMessage(ex, "Failed to load the file");
			}
		}

		/// <summary>
		/// Writes FXMLDocument to the output file if one is set, otherwise to OutputStreamRef,
		/// otherwise to a new memory stream whose contents become OutputBuffer. Any exception is
		/// rethrown through StreamUtils with "Failed to save the file".
		/// </summary>
		internal void SaveDocument()
		{
			XmlDecryptor self = this;
			try
			{
				self.RaiseIntercept(0, "XMLDecryptor.BeforeSaveDocument.XMLDocument", FXMLDocument);
				// The WriteBOM config value is applied to the document before any save call.
				FXMLDocument.WriteBOM = WriteBom;
				if (!ValueUtilities.IsNullOrEmptyString(OutputFilePath))
				{
					FXMLDocument.SaveToFile(OutputFilePath, 0, DocumentPassword);
				}
				else
				{
					System.IO.Stream stream;
					if (OutputStreamRef == null)
					{
						stream = new System.IO.MemoryStream();
					}
					else
					{
						stream = OutputStreamRef;
					}
					try
					{
						FXMLDocument.SaveToStream(stream, 0, DocumentPassword);
						// Only the internal memory stream is copied into OutputBuffer; a caller's
						// stream receives the output directly.
						if (OutputStreamRef == null)
						{
							OutputBuffer = StreamUtils.ReadAllBytes(stream);
						}
					}
					finally
					{
						if ((object)stream != (object)OutputStreamRef)
						{
							object disposable = stream;
							ValueUtilities.DisposeAndNull(ref disposable);
							stream = (System.IO.Stream)disposable;
						}
					}
				}
			}
			catch (System.Exception ex)
			{
				StreamUtils.ThrowWithMessage(ex, "Failed to save the file");
			}
		}

		/// <summary>
		/// Returns true when there is no event sink. Otherwise the handler receives a one-element
		/// flag preset to true, and Decrypt reads the value it leaves as whether to stop: true
		/// makes a failed attempt throw, false allows a retry on the matching error codes.
		/// </summary>
		internal bool RequestDecryptionInfo()
		{
			bool[] flag;
			bool result;
			if (EventSink == null)
			{
				result = true;
				return result;
			}
			// Packing the flag into an array lets the handler change the value by writing into it.
			flag = ValueUtilities.PackBool(true);
			EventSink.FireDecryptionInfoNeeded(flag);
			result = ValueUtilities.UnpackBool(flag);
			return result;
		}

		/// <summary>
		/// Singleton factory for XmlDecryptor: Instance52 is built once in the static constructor,
		/// and the protected constructor keeps code outside this class and derived types from
		/// creating further instances.
		/// </summary>
		public class XmlDecryptorFactory : ProviderSettings.ProviderFactory
		{
			
			public static readonly XmlDecryptor.XmlDecryptorFactory Instance52;

			protected internal XmlDecryptorFactory()
			{
			}

			static XmlDecryptorFactory()
			{
				Instance52 = new XmlDecryptor.XmlDecryptorFactory();
			}

			public override Type GetComponentType()
			{
				return typeof(XmlDecryptor);
			}

			/// <summary>
			/// The owner passed here becomes the event sink when it implements
			/// IDecryptionInfoEvents.
			/// </summary>
			public override object CreateComponent(object owner, object context)
			{
				return new XmlDecryptor(owner, context);
			}

			public override void Open2()
			{
				XmlDecryptor.RegisterFactoryCore(this);
			}

			public override void Close2()
			{
				XmlDecryptor.UnregisterFactoryCore(this);
			}
		}
	}
}
