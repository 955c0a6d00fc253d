/*
 * Wraps an XML encryption engine as a component. Callers set an input (file, stream or bytes), key
 * material and options through properties and named config values, then call Encrypt. Encrypt
 * checks that these settings fit together and builds a new DOM document, which OpenDocument fills
 * when there is input. The engine encrypts an element, a node's content, plain data or only a key,
 * and the result is put back into the tree before SaveDocument writes it out. Two format callbacks
 * pass whitespace and text through the shared indent formatter and, if the owner implements the
 * event interface, through the owner's events.
 */
using System;
namespace Core {
	[TypeInfoAttribute("XMLEncryptor", 1800, "")]
	public class XmlEncryptor : ProviderSettings {
		/// <summary>
		/// Set in the constructor only when the owner implements the event interface. While it is
		/// null, the two format callbacks skip the owner events.
		/// </summary>
		protected internal IFormatEvents2 listener;
		/// <summary>
		/// Document being worked on. Encrypt creates it and disposes it in its finally block, so it
		/// is only set while a call is running.
		/// </summary>
		protected internal SBXMLCore.TElXMLDOMDocument FXMLDocument;
		protected internal string inputFileName;
		protected internal string outputFileName;
		protected internal System.IO.Stream inputStream;
		protected internal System.IO.Stream outputStream;
		/// <summary>
		/// Third input source, used by OpenDocument only when neither a file name nor a stream is
		/// set. ResetState leaves it unchanged.
		/// </summary>
		protected internal byte[] inputData;
		/// <summary>
		/// Encrypt empties it at the start. SaveDocument fills it only when neither an output file
		/// name nor an output stream is set.
		/// </summary>
		protected internal byte[] outputData;
		protected internal string keyName;
		protected internal string mimeType;
		protected internal bool writeBom;
		protected internal string tempPath;
		protected internal string password;
		/// <summary>
		/// Bytes that are encrypted when the data type code is 2 and encryptedKeyOnly is off.
		/// </summary>
		protected internal byte[] plainData;
		protected internal string targetElement;
		protected internal NamespaceCollection knownNamespaces;
		/// <summary>
		/// The constructor points this at the same collection object as knownNamespaces, so both
		/// fields see the same entries.
		/// </summary>
		protected internal NamespaceCollection namespaceTable;
		/// <summary>
		/// Encrypt maps this code to an engine method and a key length. Any code outside that
		/// switch makes Encrypt throw.
		/// </summary>
		protected internal int algorithmCode;
		/// <summary>
		/// Holds only 0, 1 or 2 through the setter. Key-only mode sets it to 2 for the length of
		/// one Encrypt call.
		/// </summary>
		protected internal short encryptedDataTypeCode;
		protected internal bool useGcm;
		protected internal bool encryptKey;
		/// <summary>
		/// 0 or 1. When encryptKey is on, 0 requires a certificate and 1 requires a non-empty
		/// keyEncryptionKeyData.
		/// </summary>
		protected internal short keyEncryptionKind;
		protected internal short keyTransportKind;
		protected internal short keyWrapMethodCode;
		/// <summary>
		/// When this is empty, Encrypt generates a key of the algorithm's length and stores it
		/// here.
		/// </summary>
		protected internal byte[] symmetricKey;
		protected internal byte[] keyEncryptionKeyData;
		/// <summary>
		/// Owned copy. SetEncryptionCertificate clones the caller's certificate into a new entry
		/// and disposes the previous one.
		/// </summary>
		protected internal CertificateEntry certificate;
		/// <summary>
		/// Shared by both format callbacks. Encrypt sets its parent node before the engine runs, so
		/// the level-1 callback knows where to insert whitespace.
		/// </summary>
		protected internal XmlIndentFormatter formatter;
		protected internal string encryptedDataId;
		protected internal string encryptedKeyId;
		protected internal string keyInfoId;
		protected internal string encryptedKeyInfoId;
		protected internal string keyInfoCustomXml;
		protected internal string encryptedKeyInfoCustomXml;
		protected internal string encryptionPrefix;
		protected internal string signaturePrefix;
		/// <summary>
		/// Selector for the element that receives the EncryptedKey element, used in key-only mode
		/// and by ApplyCustomKeyInfo.
		/// </summary>
		protected internal string encryptedKeyXmlElement;
		protected internal bool encryptedKeyOnly;
		/// <summary>
		/// Returns options to their defaults: no certificate or document, no known namespaces,
		/// default formatting, prefixes xenc and ds, key encryption on, data type 0. inputData,
		/// outputData and listener are left as they are.
		/// </summary>
		internal void ResetState() {
			this.SetEncryptionCertificate(null);
			// DisposeAndNull takes an object by reference, so the typed field is copied into a
			// local, passed in, and the result is cast back. The same pattern is used throughout.
			object document = FXMLDocument;
			ValueUtilities.DisposeAndNull(ref document);
			this.FXMLDocument = (SBXMLCore.TElXMLDOMDocument)document;
			this.FXMLDocument = null;
			this.knownNamespaces.Clear();
			this.formatter.ResetDefaults();
			this.inputFileName = "";
			this.outputFileName = "";
			this.inputStream = null;
			this.outputStream = null;
			this.plainData = ValueUtilities.EmptyBytes();
			this.targetElement = "";
			this.password = "";
			this.keyName = "";
			this.mimeType = "";
			this.writeBom = true;
			this.tempPath = "";
			// Default algorithm code. Encrypt maps it to method 1 with a 32-byte key.
			this.algorithmCode = 28679;
			this.useGcm = false;
			this.encryptedDataTypeCode = 0;
			this.encryptKey = true;
			this.keyEncryptionKind = 0;
			this.keyTransportKind = 0;
			this.keyWrapMethodCode = 6;
			this.symmetricKey = ValueUtilities.EmptyBytes();
			this.keyEncryptionKeyData = ValueUtilities.EmptyBytes();
			this.encryptedDataId = "";
			this.encryptedKeyId = "";
			this.keyInfoId = "";
			this.encryptedKeyInfoId = "";
			this.keyInfoCustomXml = "";
			this.encryptedKeyInfoCustomXml = "";
			this.encryptionPrefix = "xenc";
			this.signaturePrefix = "ds";
			this.encryptedKeyXmlElement = "";
			this.encryptedKeyOnly = false;
		}
		/// <summary>
		/// Text callback for the engine and the formatter. The formatter's line wrapping runs
		/// first. The text is then packed into an array so the owner's event can replace it, and
		/// the possibly changed value is unpacked back into the ref parameter.
		/// </summary>
		protected internal void HandleFormatText(object sender, ref string text, short textType, int level, string path) {
			this.formatter.WrapBase64Lines(ref text, textType, level, path);
			if(this.listener != null) {
				string[] packedText = ValueUtilities.PackString(text);
				this.listener.FireFormatText(packedText, textType, level, path);
				text = ValueUtilities.UnpackString(packedText);
			}
		}
		/// <summary>
		/// Element callback. The formatter computes the start and end tag whitespace, and the
		/// owner's event may change both. For a level-1 element, the start whitespace is also added
		/// to the tree near where the element will be placed.
		/// </summary>
		protected internal void tsbXMLFormatElementEventCallback(object Sender, SBXMLCore.TElXMLDOMElement Element, int Level, string Path, ref string StartTagWhitespace, ref string EndTagWhitespace) {
			this.formatter.FormatElement(Element, Level, Path, ref StartTagWhitespace, ref EndTagWhitespace);
			if(this.listener != null) {
				string[] startWhitespace = ValueUtilities.PackString(StartTagWhitespace);
				string[] endWhitespace = ValueUtilities.PackString(EndTagWhitespace);
				this.listener.FireFormatElement(startWhitespace, endWhitespace, Level, Path, XmlSignatureHelper.XMLElementHasChildElements(Element));
				StartTagWhitespace = ValueUtilities.UnpackString(startWhitespace);
				EndTagWhitespace = ValueUtilities.UnpackString(endWhitespace);
			}
			// Runs only for a level-1 element with non-empty start whitespace, and only if the
			// formatter agrees. The flag tells it whether the data type code is 2. If the
			// formatter's parent is not an element, for example a null document element, the
			// whitespace is appended to the document itself.
			if(Level == 1 && (StartTagWhitespace == null ? 0 : StartTagWhitespace.Length) > 0 && this.formatter.ShouldIndentBeforeMain(this.encryptedDataTypeCode == 2)) {
				if(!(this.formatter.ParentNode is SBXMLCore.TElXMLDOMElement)) {
					Element.OwnerDocument.AppendChild(Element.OwnerDocument.CreateTextNode(StartTagWhitespace));
				}
				else {
					// Node type 3 is a text node. If the parent ends with a whitespace-only text
					// node, the indent is inserted before it so that node stays last; otherwise
					// the indent is appended.
					if(StreamUtils.IsNotNull(this.formatter.ParentNode.LastChild) && this.formatter.ParentNode.LastChild.NodeType == 3 && ValueUtilities.IsNullOrEmptyString(ValueUtilities.TrimOrEmpty(this.formatter.ParentNode.LastChild.NodeValue))) {
						SBXMLUtils.__Global.InsertTextBeforeXMLElement(StartTagWhitespace, this.formatter.ParentNode as SBXMLCore.TElXMLDOMElement, this.formatter.ParentNode.LastChild);
					}
					else {
						SBXMLUtils.__Global.AddTextToXMLElement(StartTagWhitespace, this.formatter.ParentNode as SBXMLCore.TElXMLDOMElement);
					}
				}
			}
		}
		public string GetInputFileName() {
			string result = this.inputFileName;
			return result;
		}
		public void SetInputFileName(string value) {
			this.inputFileName = value;
		}
		public string GetOutputFileName() {
			string result = this.outputFileName;
			return result;
		}
		public void SetOutputFileName(string value) {
			this.outputFileName = value;
		}
		public System.IO.Stream GetInputStream() {
			System.IO.Stream result = this.inputStream;
			return result;
		}
		public void SetInputStream(System.IO.Stream value) {
			this.inputStream = value;
		}
		public System.IO.Stream GetOutputStream() {
			System.IO.Stream result = this.outputStream;
			return result;
		}
		public void SetOutputStream(System.IO.Stream value) {
			this.outputStream = value;
		}
		public byte[] GetInputData() {
			byte[] result = this.inputData;
			return result;
		}
		public void SetInputData(byte[] value) {
			this.inputData = ValueUtilities.CloneBytes(value);
		}
		public byte[] GetOutputData() {
			byte[] result = this.outputData;
			return result;
		}
		public byte[] GetPlainData() {
			byte[] result = this.plainData;
			return result;
		}
		public void SetPlainData(byte[] value) {
			this.plainData = ByteArrayHelper.CopyArray(value);
		}
		public string GetPassword() {
			string result = this.password;
			return result;
		}
		public void SetPassword(string value) {
			this.password = value;
		}
		public string GetTargetElement() {
			string result = this.targetElement;
			return result;
		}
		public void SetTargetElement(string value) {
			this.targetElement = value;
		}
		/// <summary>
		/// Any stored code other than 0, 1 or 2 reads as 0.
		/// </summary>
		public int GetEncryptedDataType() {
			int result;
			switch(this.encryptedDataTypeCode) {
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
		/// <summary>
		/// Values outside 0 to 2 are stored as 0; for example, 5 becomes 0.
		/// </summary>
		public void SetEncryptedDataType([LabelAttribute("XMLEncryptedDataType")] int value) {
			switch(value) {
				case 0:
					this.encryptedDataTypeCode = 0;
					break;
				case 1:
					this.encryptedDataTypeCode = 1;
					break;
				case 2:
					this.encryptedDataTypeCode = 2;
					break;
				default:
					this.encryptedDataTypeCode = 0;
					break;
			}
		}
		public string GetAlgorithmName() {
			string result = CryptoHelpers.GetSymmetricAlgorithmName(this.algorithmCode);
			return result;
		}
		/// <summary>
		/// Only converts the name to a code. Encrypt, not this setter, rejects codes it has no
		/// method for.
		/// </summary>
		public void SetAlgorithmName(string value) {
			this.algorithmCode = CryptoHelpers.GetSymmetricAlgorithmId(value);
		}
		public bool GetUseGcm() {
			bool result = this.useGcm;
			return result;
		}
		public void SetUseGcm(bool value) {
			this.useGcm = value;
		}
		public bool GetEncryptKey() {
			bool result = this.encryptKey;
			return result;
		}
		public void SetEncryptKey(bool value) {
			this.encryptKey = value;
		}
		/// <summary>
		/// Stored kinds other than 0 and 1 read as 0.
		/// </summary>
		public int GetKeyEncryptionType() {
			int result;
			if(this.keyEncryptionKind == 0) {
				result = 0;
			}
			else {
				if(this.keyEncryptionKind == 1) {
					result = 1;
				}
				else {
					result = 0;
				}
			}
			return result;
		}
		/// <summary>
		/// Values other than 0 and 1 are stored as 0; for example, 7 becomes 0.
		/// </summary>
		public void SetKeyEncryptionType([LabelAttribute("XMLKeyEncryptionType")] int value) {
			switch(value) {
				case 0:
					this.keyEncryptionKind = 0;
					break;
				case 1:
					this.keyEncryptionKind = 1;
					break;
				default:
					this.keyEncryptionKind = 0;
					break;
			}
		}
		/// <summary>
		/// Stored kinds other than 0 and 1 read as 0.
		/// </summary>
		public int GetKeyTransportMethod() {
			int result;
			if(this.keyTransportKind == 0) {
				result = 0;
			}
			else {
				if(this.keyTransportKind == 1) {
					result = 1;
				}
				else {
					result = 0;
				}
			}
			return result;
		}
		/// <summary>
		/// Values other than 0 and 1 are stored as 0.
		/// </summary>
		public void SetKeyTransportMethod([LabelAttribute("XMLKeyTransportMethod")] int value) {
			switch(value) {
				case 0:
					this.keyTransportKind = 0;
					break;
				case 1:
					this.keyTransportKind = 1;
					break;
				default:
					this.keyTransportKind = 0;
					break;
			}
		}
		public string GetKeyWrapMethodName() {
			string result = XmlSignatureHelper.CanonicalizationMethodToName(this.keyWrapMethodCode);
			return result;
		}
		public void SetKeyWrapMethodName(string value) {
			this.keyWrapMethodCode = XmlSignatureHelper.CanonicalizationMethodFromName(value);
		}
		public byte[] GetSymmetricKey() {
			byte[] result = this.symmetricKey;
			return result;
		}
		public void SetSymmetricKey(byte[] value) {
			this.symmetricKey = ByteArrayHelper.CopyArray(value);
		}
		public CertificateEntry GetEncryptionCertificate() {
			CertificateEntry result = this.certificate;
			return result;
		}
		/// <summary>
		/// Passing the stored instance again does nothing, so the certificate is not disposed and
		/// then cloned from. Otherwise the old copy is disposed. A non-null value is cloned into a
		/// new entry; null leaves the field cleared.
		/// </summary>
		public void SetEncryptionCertificate(CertificateEntry value) {
			if(value == this.certificate) {
				return ;
			}
			object previous = this.certificate;
			ValueUtilities.DisposeAndNull(ref previous);
			this.certificate = (CertificateEntry)previous;
			if(StreamUtils.IsNotNull(value)) {
				this.certificate = new CertificateEntry();
				value.NativeCertificate.Clone(this.certificate.NativeCertificate, true);
			}
		}
		public byte[] GetKeyEncryptionKey() {
			byte[] result = this.keyEncryptionKeyData;
			return result;
		}
		public void SetKeyEncryptionKey(byte[] value) {
			this.keyEncryptionKeyData = ByteArrayHelper.CopyArray(value);
		}
		/// <summary>
		/// Names are compared without regard to case. Each known name returns its field formatted
		/// by the converter as a string or bool, and XMLFormatting returns the formatter's option
		/// string. Any other name goes to the base class.
		/// </summary>
		protected internal override string GetConfig(string name) {
			string result;
			if(ValueUtilities.EqualsIgnoreCase(name, "KeyName")) {
				result = this.GetConverter().FormatString(this.keyName);
			}
			else {
				if(ValueUtilities.EqualsIgnoreCase(name, "MimeType")) {
					result = this.GetConverter().FormatString(this.mimeType);
				}
				else {
					if(ValueUtilities.EqualsIgnoreCase(name, "EncryptedDataID")) {
						result = this.GetConverter().FormatString(this.encryptedDataId);
					}
					else {
						if(ValueUtilities.EqualsIgnoreCase(name, "EncryptedKeyID")) {
							result = this.GetConverter().FormatString(this.encryptedKeyId);
						}
						else {
							if(ValueUtilities.EqualsIgnoreCase(name, "KeyInfoID")) {
								result = this.GetConverter().FormatString(this.keyInfoId);
							}
							else {
								if(ValueUtilities.EqualsIgnoreCase(name, "EncryptedKeyInfoID")) {
									result = this.GetConverter().FormatString(this.encryptedKeyInfoId);
								}
								else {
									if(ValueUtilities.EqualsIgnoreCase(name, "KeyInfoCustomXML")) {
										result = this.GetConverter().FormatString(this.keyInfoCustomXml);
									}
									else {
										if(ValueUtilities.EqualsIgnoreCase(name, "EncryptedKeyInfoCustomXML")) {
											result = this.GetConverter().FormatString(this.encryptedKeyInfoCustomXml);
										}
										else {
											if(ValueUtilities.EqualsIgnoreCase(name, "EncryptionPrefix")) {
												result = this.GetConverter().FormatString(this.encryptionPrefix);
											}
											else {
												if(ValueUtilities.EqualsIgnoreCase(name, "SignaturePrefix")) {
													result = this.GetConverter().FormatString(this.signaturePrefix);
												}
												else {
													if(ValueUtilities.EqualsIgnoreCase(name, "EncryptedKeyXMLElement")) {
														result = this.GetConverter().FormatString(this.encryptedKeyXmlElement);
													}
													else {
														if(ValueUtilities.EqualsIgnoreCase(name, "EncryptedKeyOnly")) {
															result = this.GetConverter().FormatBool(this.encryptedKeyOnly);
														}
														else {
															if(ValueUtilities.EqualsIgnoreCase(name, "WriteBOM")) {
																result = this.GetConverter().FormatBool(this.writeBom);
															}
															else {
																if(ValueUtilities.EqualsIgnoreCase(name, "XMLFormatting")) {
																	result = this.GetConverter().FormatString(this.formatter.ToOptionString());
																}
																else {
																	if(ValueUtilities.EqualsIgnoreCase(name, "TempPath")) {
																		result = this.GetConverter().FormatString(this.tempPath);
																	}
																	else {
																		result = base.GetConfig(name);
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
							}
						}
					}
				}
			}
			return result;
		}
		/// <summary>
		/// Mirror of GetConfig. EncryptedKeyOnly and WriteBOM are parsed as bools, XMLFormatting is
		/// parsed into the formatter's options, and unknown names go to the base class.
		/// </summary>
		protected internal override void SetConfig(string name, string value) {
			if(ValueUtilities.EqualsIgnoreCase(name, "KeyName")) {
				this.keyName = this.GetConverter().FormatRaw(value);
			}
			else {
				if(ValueUtilities.EqualsIgnoreCase(name, "MimeType")) {
					this.mimeType = this.GetConverter().FormatRaw(value);
				}
				else {
					if(ValueUtilities.EqualsIgnoreCase(name, "EncryptedDataID")) {
						this.encryptedDataId = this.GetConverter().FormatRaw(value);
					}
					else {
						if(ValueUtilities.EqualsIgnoreCase(name, "EncryptedKeyID")) {
							this.encryptedKeyId = this.GetConverter().FormatRaw(value);
						}
						else {
							if(ValueUtilities.EqualsIgnoreCase(name, "KeyInfoID")) {
								this.keyInfoId = this.GetConverter().FormatRaw(value);
							}
							else {
								if(ValueUtilities.EqualsIgnoreCase(name, "EncryptedKeyInfoID")) {
									this.encryptedKeyInfoId = this.GetConverter().FormatRaw(value);
								}
								else {
									if(ValueUtilities.EqualsIgnoreCase(name, "KeyInfoCustomXML")) {
										this.keyInfoCustomXml = this.GetConverter().FormatRaw(value);
									}
									else {
										if(ValueUtilities.EqualsIgnoreCase(name, "EncryptedKeyInfoCustomXML")) {
											this.encryptedKeyInfoCustomXml = this.GetConverter().FormatRaw(value);
										}
										else {
											if(ValueUtilities.EqualsIgnoreCase(name, "EncryptionPrefix")) {
												this.encryptionPrefix = this.GetConverter().FormatRaw(value);
											}
											else {
												if(ValueUtilities.EqualsIgnoreCase(name, "SignaturePrefix")) {
													this.signaturePrefix = this.GetConverter().FormatRaw(value);
												}
												else {
													if(ValueUtilities.EqualsIgnoreCase(name, "EncryptedKeyXMLElement")) {
														this.encryptedKeyXmlElement = this.GetConverter().FormatRaw(value);
													}
													else {
														if(ValueUtilities.EqualsIgnoreCase(name, "EncryptedKeyOnly")) {
															this.encryptedKeyOnly = this.GetConverter().ParseBoolValue(value);
														}
														else {
															if(ValueUtilities.EqualsIgnoreCase(name, "WriteBOM")) {
																this.writeBom = this.GetConverter().ParseBoolValue(value);
															}
															else {
																if(ValueUtilities.EqualsIgnoreCase(name, "XMLFormatting")) {
																	this.formatter.ParseOptions(this.GetConverter().FormatRaw(value));
																}
																else {
																	if(ValueUtilities.EqualsIgnoreCase(name, "TempPath")) {
																		this.tempPath = this.GetConverter().FormatRaw(value);
																	}
																	else {
																		base.SetConfig(name, value);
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
							}
						}
					}
				}
			}
		}
		/// <summary>
		/// The base state is cleared first, then this component's fields are reset to defaults.
		/// </summary>
		protected internal override void ClearState() {
			base.ClearState();
			this.ResetState();
		}
		/// <summary>
		/// Order matters here: knownNamespaces and formatter must exist before ResetState runs,
		/// because it clears the one and resets the other.
		/// </summary>
		public XmlEncryptor(object owner, object parameters) : base(owner, parameters) {
			if(owner is IFormatEvents2) {
				this.listener = (IFormatEvents2)(owner);
			}
			this.certificate = null;
			this.knownNamespaces = new NamespaceCollection();
			this.namespaceTable = this.knownNamespaces;
			this.FXMLDocument = null;
			this.formatter = new XmlIndentFormatter();
			this.ResetState();
			RetrieverRegistrar.GetInstance().EnsureInitialized();
		}
		/// <summary>
		/// Disposes the document, the namespace collection, the certificate and the formatter, one
		/// after another, before the base class disposes its own state.
		/// </summary>
		public override void DisposeManaged() {
			object item = this.FXMLDocument;
			ValueUtilities.DisposeAndNull(ref item);
			this.FXMLDocument = (SBXMLCore.TElXMLDOMDocument)item;
			item = this.knownNamespaces;
			ValueUtilities.DisposeAndNull(ref item);
			this.knownNamespaces = (NamespaceCollection)item;
			item = this.certificate;
			ValueUtilities.DisposeAndNull(ref item);
			this.certificate = (CertificateEntry)item;
			item = this.formatter;
			ValueUtilities.DisposeAndNull(ref item);
			this.formatter = (XmlIndentFormatter)item;
			base.DisposeManaged();
		}
		/// <summary>
		/// Registration and unregistration both go through the single static factory instance.
		/// </summary>
		public static void RegisterDefault() {
			RegisterComponent(XmlEncryptor.ComponentInfo.Instance74);
		}
		public static void UnregisterDefault() {
			UnregisterComponent(XmlEncryptor.ComponentInfo.Instance74);
		}
		/// <summary>
		/// Factory and value converter for this component. GetConverter returns its single static
		/// instance, so config values are formatted and parsed through it.
		/// </summary>
		public class ComponentInfo : ProviderSettings.ProviderFactory {
			public static readonly XmlEncryptor.ComponentInfo Instance74;
			protected internal ComponentInfo() {
			}
			static ComponentInfo() {
				Instance74 = new XmlEncryptor.ComponentInfo();
			}
			public override System.Type GetComponentType() {
				return typeof(Core.XmlEncryptor);
			}
			public override object CreateComponent(object owner, object parameters) {
				return new Core.XmlEncryptor(owner, parameters);
			}
			/// <summary>
			/// Open2 and Close2 register and unregister this factory instance.
			/// </summary>
			public override void Open2() {
				XmlEncryptor.RegisterComponent(this);
			}
			public override void Close2() {
				XmlEncryptor.UnregisterComponent(this);
			}
		}
		/// <summary>
		/// Each call adds one prefix and URI pair. The selectors for target and EncryptedKey
		/// elements are resolved against this collection.
		/// </summary>
		[MethodInfoAttribute("AddKnownNamespace")]
		public void AddKnownNamespace(string prefix, string uri) {
			Core.NamespaceEntry entry = new Core.NamespaceEntry(prefix, uri);
			this.knownNamespaces.Add(entry);
		}
		/// <summary>
		/// Checks the settings, then encrypts in one of four modes chosen by encryptedKeyOnly and
		/// the data type code: key only, plain data (code 2), a whole element (code 0) or a node's
		/// content (code 1). Temporaries and the document are disposed on exit, and the data type
		/// code is restored even if the call fails.
		/// </summary>
		[MethodInfoAttribute("Encrypt")]
		public void Encrypt() {
			SBXMLEnc.TElXMLEncryptor encryptor = null;
			SBXMLSec.TElXMLFormatter xmlFormatter = null;
			SBXMLSec.TElXMLKeyInfoSymmetricData keyData = null;
			SBXMLSec.TElXMLKeyInfoSymmetricData kekSymmetricData = null;
			SBXMLSec.TElXMLKeyInfoX509Data kekX509Data = null;
			int ivLength, keyLength;
			short method;
			SBXMLCore.TElXMLDOMNode node;
			SBXMLCore.TElXMLDOMElement element;
			// A document left over from an earlier call is disposed before anything else.
			object disposable = FXMLDocument;
			ValueUtilities.DisposeAndNull(ref disposable);
			this.FXMLDocument = (SBXMLCore.TElXMLDOMDocument)disposable;
			// An input source is required unless the type code is 2 and no target is set; only
			// that combination skips both checks.
			if(this.encryptedDataTypeCode != 2 || !ValueUtilities.IsNullOrEmptyString(this.targetElement)) {
				if(ValueUtilities.IsNullOrEmptyString(this.inputFileName) && this.inputStream == null && (this.inputData == null ? 0 : this.inputData.Length) == 0) {
					ValueUtilities.ThrowWithCode(1048578, "Neither input filename nor an input stream have been provided");
				}
				if(!ValueUtilities.IsNullOrEmptyString(this.inputFileName) && this.inputStream != null) {
					ValueUtilities.ThrowWithCode(1048578, "Either input filename or input stream should be specified, but not both");
				}
			}
			// Runs even when the data type code is 2 and no target is set, so a file name that
			// doesn't exist always fails.
			if(!ValueUtilities.IsNullOrEmptyString(this.inputFileName) && !System.IO.File.Exists(this.inputFileName)) {
				ValueUtilities.ThrowWithCode(39845889, "The input file does not exist");
			}
			if(!ValueUtilities.IsNullOrEmptyString(this.outputFileName) && this.outputStream != null) {
				ValueUtilities.ThrowWithCode(1048578, "Either output filename or output stream should be specified, but not both");
			}
			// encryptedKeyOnly cannot be combined with data type code 2.
			if(this.encryptedKeyOnly && this.encryptedDataTypeCode == 2) {
				ValueUtilities.ThrowWithCode(1048578, "Either input filename or input stream should be specified, but not both");
			}
			method = 0;
			keyLength = 0;
			// Maps the algorithm code to an engine method and a key length in bytes. For example,
			// the default code gives method 1 and 32 bytes, and an unknown code throws.
			switch(this.algorithmCode) {
				case 28673:
					method = 4;
					keyLength = 16;
					break;
				case 28674:
					method = 3;
					keyLength = 8;
					break;
				case 28675:
					method = 0;
					keyLength = 24;
					break;
				case 28677:
					method = 1;
					keyLength = 16;
					break;
				case 28678:
					method = 1;
					keyLength = 24;
					break;
				case 28679:
					method = 1;
					keyLength = 32;
					break;
				case 28697:
					method = 2;
					keyLength = 16;
					break;
				case 28698:
					method = 2;
					keyLength = 24;
					break;
				case 28699:
					method = 2;
					keyLength = 32;
					break;
				case 28704:
					method = 5;
					keyLength = 16;
					break;
				default:
					ValueUtilities.ThrowWithCode(1048578, "Unsupported encryption algorithm");
					break;
			}
			// Methods 0 and 3 use an 8-byte IV and all others use 16. The length is later
			// multiplied by 8 to give bits.
			if(method == 0 || method == 3) {
				ivLength = 8;
			}
			else {
				ivLength = 16;
			}
			// An empty key is allowed only when encryptKey is on, and a key is then generated. A
			// given key must match keyLength exactly, except with method 4, which accepts up to 32
			// bytes. For example, a 20-byte key passes with method 4 but fails with method 1.
			if((this.symmetricKey == null ? 0 : this.symmetricKey.Length) == 0) {
				if(!this.encryptKey) {
					ValueUtilities.ThrowWithCode(1048578, "No encryption key provided");
				}
			}
			else {
				if(method == 4) {
					if((this.symmetricKey == null ? 0 : this.symmetricKey.Length) > 32) {
						ValueUtilities.ThrowWithCode(1048578, "Encryption key has invalid length, or invalid encryption method is used");
					}
				}
				else {
					if((this.symmetricKey == null ? 0 : this.symmetricKey.Length) != keyLength) {
						ValueUtilities.ThrowWithCode(1048578, "Encryption key has invalid length, or invalid encryption method is used");
					}
				}
			}
			// GCM is accepted only with method 1, which then becomes method 6. The length check
			// above has already run against method 1's key length.
			if(this.useGcm) {
				if(method == 1) {
					method = 6;
				}
				else {
					ValueUtilities.ThrowWithCode(1048578, "The chosen encryption method does not support GCM");
				}
			}
			// With key encryption on, kind 0 needs a certificate and kind 1 needs non-empty key
			// encryption key bytes.
			if(this.encryptKey) {
				if(this.keyEncryptionKind == 0) {
					if(!StreamUtils.IsNotNull(this.certificate)) {
						ValueUtilities.ThrowWithCode(1048578, "No key encryption certificate has been provided");
					}
				}
				else {
					if((this.keyEncryptionKeyData == null ? 0 : this.keyEncryptionKeyData.Length) == 0) {
						ValueUtilities.ThrowWithCode(1048578, "Key encryption key is empty");
					}
				}
			}
			this.outputData = ValueUtilities.EmptyBytes();
			kekSymmetricData = null;
			kekX509Data = null;
			// Saved so the finally block can undo key-only mode's change of the code to 2.
			short savedDataTypeCode = this.encryptedDataTypeCode;
			this.FXMLDocument = new SBXMLCore.TElXMLDOMDocument();
			keyData = new SBXMLSec.TElXMLKeyInfoSymmetricData(true);
			encryptor = new SBXMLEnc.TElXMLEncryptor(null);
			try {
				encryptor.EncryptionMethod = method;
				encryptor.EncryptKey = this.encryptKey;
				encryptor.KeyName = this.keyName;
				encryptor.EncryptedDataType = this.encryptedDataTypeCode;
				// The generated key is written back to symmetricKey, so GetSymmetricKey returns it
				// afterwards. A later Encrypt then finds it non-empty and uses it instead of
				// generating a new one.
				if((this.symmetricKey == null ? 0 : this.symmetricKey.Length) == 0) {
					keyData.Key.Generate(keyLength * 8);
					this.symmetricKey = keyData.Key.Key;
				}
				else {
					keyData.Key.Key = this.symmetricKey;
				}
				// A new IV is generated on every call, sized in bits; for example, 16 bytes gives
				// 128.
				keyData.Key.GenerateIV(ivLength * 8);
				encryptor.KeyData = keyData;
				if(this.encryptKey) {
					encryptor.KeyEncryptionType = this.keyEncryptionKind;
					encryptor.KeyTransportMethod = this.keyTransportKind;
					encryptor.KeyWrapMethod = this.keyWrapMethodCode;
					// Kind 0 wraps the key with a clone of the stored certificate; kind 1 uses the
					// raw key encryption key bytes.
					if(this.keyEncryptionKind == 0) {
						kekX509Data = new SBXMLSec.TElXMLKeyInfoX509Data(true);
						kekX509Data.Certificate = new SBX509.TElX509Certificate(null);
						this.certificate.NativeCertificate.Clone(kekX509Data.Certificate, true);
						encryptor.KeyEncryptionKeyData = kekX509Data;
					}
					else {
						kekSymmetricData = new SBXMLSec.TElXMLKeyInfoSymmetricData(true);
						kekSymmetricData.Key.Key = this.keyEncryptionKeyData;
						encryptor.KeyEncryptionKeyData = kekSymmetricData;
					}
				}
				// Both callbacks are hooked up before anything is serialized, so the engine's
				// output passes through the formatter and the owner's events.
				encryptor.OnFormatText += this.HandleFormatText;
				encryptor.OnFormatElement += this.tsbXMLFormatElementEventCallback;
				// The document is loaded only when there is something to load. With code 2, no
				// target and no input, the new empty document is used, and the encrypted data
				// later becomes its root.
				if(this.encryptedDataTypeCode != 2 || !ValueUtilities.IsNullOrEmptyString(this.targetElement) || !ValueUtilities.IsNullOrEmptyString(this.inputFileName) || this.inputStream != null || (this.inputData == null ? 0 : this.inputData.Length) != 0) {
					this.OpenDocument();
				}
				try {
					// Key-only mode encrypts an empty array and keeps only the EncryptedKey
					// element, which is placed inside the element chosen by
					// encryptedKeyXmlElement.
					if(this.encryptedKeyOnly) {
						if(!this.encryptKey) {
							ValueUtilities.ThrowWithCode(1048578, "Encryption key has invalid length, or invalid encryption method is used");
						}
						node = XmlSignatureHelper.FindXMLElement(this.FXMLDocument, this.encryptedKeyXmlElement, this.knownNamespaces);
						if(!StreamUtils.IsNotNull(node)) {
							ValueUtilities.ThrowWithCode(39845896, "XML element not found: " + this.encryptedKeyXmlElement);
						}
						// The formatter's parent is the receiving node, with no reference sibling.
						this.formatter.SetParent(node, null);
						// Forces type code 2 on both this component and the encryptor. The field
						// is restored to its previous value when the call returns.
						this.encryptedDataTypeCode = 2;
						encryptor.EncryptedDataType = 2;
						encryptor.Encrypt(SBUtils.__Global.EmptyArray());
						ApplyIdentifiers(encryptor.EncryptedData);
						xmlFormatter = new SBXMLSec.TElXMLFormatter();
						xmlFormatter.OnFormatText = this.HandleFormatText;
						xmlFormatter.OnFormatElement = this.tsbXMLFormatElementEventCallback;
						try {
							// The EncryptedKey is serialized by its own formatter, hooked to the
							// same callbacks, and prefixes for the encryption and signature
							// namespaces are declared on it.
							element = SBXMLCore.TElXMLCustomFormatter.AppendElement(xmlFormatter, null, encryptor.EncryptedData.EncryptedKey, this.FXMLDocument);
							SBXMLUtils.__Global.AddPrefixes(element, encryptor.EncryptedData.EncryptionPrefix, "http://www.w3.org/2001/04/xmlenc#");
							SBXMLUtils.__Global.AddPrefixes(element, encryptor.EncryptedData.SignaturePrefix, "http://www.w3.org/2000/09/xmldsig#");
							if(!ValueUtilities.IsNullOrEmptyString(this.encryptedKeyInfoCustomXml)) {
								XmlSignatureHelper.ReplaceKeyInfoWithCustomXML(element, this.encryptedKeyInfoCustomXml);
							}
						}
						finally {
							disposable = xmlFormatter;
							ValueUtilities.DisposeAndNull(ref disposable);
							xmlFormatter = (SBXMLSec.TElXMLFormatter)disposable;
						}
						// Same placement rule as in the element callback: insert before a
						// whitespace-only trailing text node, otherwise append.
						if(StreamUtils.IsNotNull(node.LastChild) && node.LastChild.NodeType == 3 && ValueUtilities.IsNullOrEmptyString(ValueUtilities.TrimOrEmpty(node.LastChild.NodeValue))) {
							node.InsertBefore(element, node.LastChild);
						}
						else {
							node.AppendChild(element);
						}
					}
					else {
						// Code 2: the plain data is encrypted and the result is added to the
						// target element, or to the document element when no target is given.
						if(encryptor.EncryptedDataType == 2) {
							if(!ValueUtilities.IsNullOrEmptyString(this.targetElement)) {
								node = XmlSignatureHelper.FindXMLElement(this.FXMLDocument, this.targetElement, this.knownNamespaces);
								if(!StreamUtils.IsNotNull(node)) {
									ValueUtilities.ThrowWithCode(39845896, "XML element not found: " + this.targetElement);
								}
							}
							else {
								node = this.FXMLDocument.DocumentElement;
							}
							this.formatter.SetParent(node, null);
							encryptor.MimeType = this.mimeType;
							encryptor.Encrypt(this.plainData);
							ApplyIdentifiers(encryptor.EncryptedData);
							element = encryptor.Save(this.FXMLDocument);
							ApplyCustomKeyInfo(encryptor.EncryptedData);
							// A null node means the document has no root, so the result becomes
							// the root.
							if(!StreamUtils.IsNotNull(node)) {
								this.FXMLDocument.AppendChild(element);
							}
							else {
								if(StreamUtils.IsNotNull(node.LastChild) && node.LastChild.NodeType == 3 && ValueUtilities.IsNullOrEmptyString(ValueUtilities.TrimOrEmpty(node.LastChild.NodeValue))) {
									node.InsertBefore(element, node.LastChild);
								}
								else {
									node.AppendChild(element);
								}
							}
						}
						else {
							// Code 0 replaces the target element itself, so the formatter's parent
							// is that element's parent, with the element as reference. Code 1
							// looks up any node with FindXMLNode.
							if(encryptor.EncryptedDataType == 0) {
								node = XmlSignatureHelper.FindXMLElement(this.FXMLDocument, this.targetElement, this.knownNamespaces);
								if(!StreamUtils.IsNotNull(node)) {
									ValueUtilities.ThrowWithCode(39845896, "XML element not found: " + this.targetElement);
								}
								this.formatter.SetParent(node.ParentNode, node);
							}
							else {
								node = XmlSignatureHelper.FindXMLNode(this.FXMLDocument, this.targetElement, this.knownNamespaces);
								if(!StreamUtils.IsNotNull(node)) {
									ValueUtilities.ThrowWithCode(39845896, "XML node not found: " + this.targetElement);
								}
								this.formatter.SetParent(node, null);
							}
							// The engine encrypts the node found above. Identifiers are set before
							// Save, and custom KeyInfo is applied after it, because it works on
							// the saved elements.
							encryptor.Encrypt(node);
							ApplyIdentifiers(encryptor.EncryptedData);
							element = encryptor.Save(this.FXMLDocument);
							ApplyCustomKeyInfo(encryptor.EncryptedData);
							// For code 1, an element keeps its own tag but loses every child, and
							// the EncryptedData takes their place. A node that isn't an element is
							// replaced as a whole.
							if(encryptor.EncryptedDataType == 0) {
								node.ParentNode.ReplaceChild(element, node);
							}
							else {
								if(node is SBXMLCore.TElXMLDOMElement) {
									while(StreamUtils.IsNotNull(node.LastChild)) {
										node.RemoveChild(node.LastChild);
									}
									node.AppendChild(element);
								}
								else {
									node.ParentNode.ReplaceChild(element, node);
								}
							}
						}
					}
				}
				catch(SecureBlackboxErrorBase) {
					throw;
				}
				catch(System.Exception ex) {
					StreamUtils.ThrowWithMessage(ex, "Failed to encrypt data");
				}
				// Reached only when the encryption steps finished without an exception.
				SaveDocument();
			}
			finally {
				// Restores the data type code and disposes each temporary object and the document,
				// whatever the outcome.
				this.encryptedDataTypeCode = savedDataTypeCode;
				disposable = keyData;
				ValueUtilities.DisposeAndNull(ref disposable);
				keyData = (SBXMLSec.TElXMLKeyInfoSymmetricData)disposable;
				disposable = kekSymmetricData;
				ValueUtilities.DisposeAndNull(ref disposable);
				kekSymmetricData = (SBXMLSec.TElXMLKeyInfoSymmetricData)disposable;
				disposable = kekX509Data;
				ValueUtilities.DisposeAndNull(ref disposable);
				kekX509Data = (SBXMLSec.TElXMLKeyInfoX509Data)disposable;
				disposable = encryptor;
				ValueUtilities.DisposeAndNull(ref disposable);
				encryptor = (SBXMLEnc.TElXMLEncryptor)disposable;
				disposable = FXMLDocument;
				ValueUtilities.DisposeAndNull(ref disposable);
				this.FXMLDocument = (SBXMLCore.TElXMLDOMDocument)disposable;
			}
		}
		/// <summary>
		/// These properties forward to the Get and Set methods, so the value mapping in those
		/// methods applies here too.
		/// </summary>
		public string InputFileName {
			get {
				return this.GetInputFileName();
			}
			set {
				this.SetInputFileName(value);
			}
		}
		public string OutputFileName {
			get {
				return this.GetOutputFileName();
			}
			set {
				this.SetOutputFileName(value);
			}
		}
		public System.IO.Stream InputStream {
			get {
				return this.GetInputStream();
			}
			set {
				this.SetInputStream(value);
			}
		}
		public System.IO.Stream OutputStream {
			get {
				return this.GetOutputStream();
			}
			set {
				this.SetOutputStream(value);
			}
		}
		public byte[] InputData {
			get {
				return this.GetInputData();
			}
			set {
				this.SetInputData(value);
			}
		}
		/// <summary>
		/// Read-only; only SaveDocument fills it.
		/// </summary>
		public byte[] OutputData {
			get {
				return this.GetOutputData();
			}
		}
		public byte[] PlainData {
			get {
				return this.GetPlainData();
			}
			set {
				this.SetPlainData(value);
			}
		}
		public string TargetElement {
			get {
				return this.GetTargetElement();
			}
			set {
				this.SetTargetElement(value);
			}
		}
		public string Password {
			get {
				return this.GetPassword();
			}
			set {
				this.SetPassword(value);
			}
		}
		[LabelAttribute("XMLEncryptedDataType")]
		public int EncryptedDataType {
			get {
				return this.GetEncryptedDataType();
			}
			set {
				this.SetEncryptedDataType(value);
			}
		}
		public string AlgorithmName {
			get {
				return this.GetAlgorithmName();
			}
			set {
				this.SetAlgorithmName(value);
			}
		}
		public bool UseGcm {
			get {
				return this.GetUseGcm();
			}
			set {
				this.SetUseGcm(value);
			}
		}
		public bool EncryptKey {
			get {
				return this.GetEncryptKey();
			}
			set {
				this.SetEncryptKey(value);
			}
		}
		[LabelAttribute("XMLKeyEncryptionType")]
		public int KeyEncryptionType {
			get {
				return this.GetKeyEncryptionType();
			}
			set {
				this.SetKeyEncryptionType(value);
			}
		}
		[LabelAttribute("XMLKeyTransportMethod")]
		public int KeyTransportMethod {
			get {
				return this.GetKeyTransportMethod();
			}
			set {
				this.SetKeyTransportMethod(value);
			}
		}
		public string KeyWrapMethodName {
			get {
				return this.GetKeyWrapMethodName();
			}
			set {
				this.SetKeyWrapMethodName(value);
			}
		}
		public byte[] SymmetricKey {
			get {
				return this.GetSymmetricKey();
			}
			set {
				this.SetSymmetricKey(value);
			}
		}
		public CertificateEntry EncryptionCertificate {
			get {
				return this.GetEncryptionCertificate();
			}
			set {
				this.SetEncryptionCertificate(value);
			}
		}
		public byte[] KeyEncryptionKey {
			get {
				return this.GetKeyEncryptionKey();
			}
			set {
				this.SetKeyEncryptionKey(value);
			}
		}
		/// <summary>
		/// GetConfig and SetConfig format and parse values through this shared factory instance.
		/// </summary>
		public override ComponentBase.ValueConverter GetConverter() {
			return XmlEncryptor.ComponentInfo.Instance74;
		}
		public static void RegisterComponent(ComponentBase.ValueConverter converter) {
			ProviderSettings.ProviderFactory.Instance.Open2();
		}
		public static void UnregisterComponent(ComponentBase.ValueConverter converter) {
			ProviderSettings.ProviderFactory.Instance.Close2();
		}
		/// <summary>
		/// Loads FXMLDocument from the file name if one is set, otherwise from the input stream,
		/// otherwise from inputData wrapped in a memory stream, passing the password to the loader.
		/// Intercept hooks fire before and after loading. Any failure is rethrown with a load
		/// message.
		/// </summary>
		internal void OpenDocument() {
			try {
				RaiseIntercept(0, "XMLEncryptor.BeforeOpenDocument.XMLDocument", this.FXMLDocument);
				if(!ValueUtilities.IsNullOrEmptyString(this.inputFileName)) {
					this.FXMLDocument.LoadFromFile(this.inputFileName, this.password, true);
				}
				else {
					System.IO.Stream source;
					if(this.inputStream == null) {
						source = StreamUtils.CreateMemoryStream(this.inputData);
					}
					else {
						source = this.inputStream;
					}
					try {
						this.FXMLDocument.LoadFromStream(source, this.password, true);
					}
					finally {
						// Only a stream created here is disposed; the caller's input stream is
						// left open.
						if(source != this.inputStream) {
							object disposable = source;
							ValueUtilities.DisposeAndNull(ref disposable);
							source = (System.IO.Stream)(disposable);
						}
					}
				}
				this.RaiseIntercept(0, "XMLEncryptor.AfterLoadDocument.XMLDocument", this.FXMLDocument);
			}
			catch(System.Exception ex) {
				StreamUtils.ThrowWithMessage(ex, "Failed to load the file");
			}
		}
		/// <summary>
		/// Writes to the output file if one is named, otherwise to the output stream, otherwise to
		/// a memory stream whose bytes become outputData. Whether a BOM is written follows
		/// writeBom, and failures are rethrown with a save message.
		/// </summary>
		internal void SaveDocument() {
			try {
				RaiseIntercept(0, "XMLEncryptor.BeforeSaveDocument.XMLDocument", this.FXMLDocument);
				FXMLDocument.WriteBOM = this.writeBom;
				if(!ValueUtilities.IsNullOrEmptyString(this.outputFileName)) {
					this.FXMLDocument.SaveToFile(this.outputFileName, 0, this.password);
				}
				else {
					System.IO.Stream target;
					if(this.outputStream == null) {
						target = new System.IO.MemoryStream();
					}
					else {
						target = this.outputStream;
					}
					try {
						this.FXMLDocument.SaveToStream(target, 0, this.password);
						if(this.outputStream == null) {
							this.outputData = StreamUtils.ReadAllBytes(target);
						}
					}
					finally {
						// Only the memory stream created here is disposed; the caller's output
						// stream is left open.
						if(target != this.outputStream) {
							object disposable = target;
							ValueUtilities.DisposeAndNull(ref disposable);
							target = (System.IO.Stream)(disposable);
						}
					}
				}
			}
			catch(System.Exception ex) {
				StreamUtils.ThrowWithMessage(ex, "Failed to save the file");
			}
		}
		/// <summary>
		/// Called after the engine encrypts and before serialization, so the prefixes and IDs show
		/// up in the output. An empty ID leaves the engine's own value in place.
		/// </summary>
		internal void ApplyIdentifiers(SBXMLEnc.TElXMLEncryptedData EncryptedData) {
			EncryptedData.EncryptionPrefix = XmlSignatureHelper.NormalizeSelectorList(this.encryptionPrefix);
			EncryptedData.SignaturePrefix = XmlSignatureHelper.NormalizeSelectorList(this.signaturePrefix);
			if(!ValueUtilities.IsNullOrEmptyString(this.encryptedDataId)) {
				EncryptedData.ID = this.encryptedDataId;
			}
			if(!ValueUtilities.IsNullOrEmptyString(this.encryptedKeyId)) {
				EncryptedData.EncryptedKey.ID = this.encryptedKeyId;
			}
			if(!ValueUtilities.IsNullOrEmptyString(this.keyInfoId)) {
				EncryptedData.KeyInfo.ID = this.keyInfoId;
			}
			if(!ValueUtilities.IsNullOrEmptyString(this.encryptedKeyInfoId)) {
				EncryptedData.EncryptedKey.KeyInfo.ID = this.encryptedKeyInfoId;
			}
		}
		/// <summary>
		/// Works on the saved elements. If a selector is set and the EncryptedKey element exists,
		/// that element is moved into the selected element. Custom KeyInfo XML, when configured,
		/// then replaces the KeyInfo of the data and of the key.
		/// </summary>
		internal void ApplyCustomKeyInfo(SBXMLEnc.TElXMLEncryptedData EncryptedData) {
			if(!ValueUtilities.IsNullOrEmptyString(this.encryptedKeyXmlElement) ? StreamUtils.IsNotNull(EncryptedData.EncryptedKey.XMLElement) : false) {
				SBXMLCore.TElXMLDOMNode keyParent = XmlSignatureHelper.FindXMLElement(FXMLDocument, this.encryptedKeyXmlElement, this.knownNamespaces);
				if(!StreamUtils.IsNotNull(keyParent)) {
					ValueUtilities.ThrowWithCode(39845896, "XML element not found: " + this.encryptedKeyXmlElement);
				}
				// The element is detached from its current parent first, so it is moved rather
				// than copied.
				keyParent.AppendChild(EncryptedData.EncryptedKey.XMLElement.ParentNode.DetachChild(EncryptedData.EncryptedKey.XMLElement));
			}
			if(StreamUtils.IsNotNull(EncryptedData.XMLElement) ? !ValueUtilities.IsNullOrEmptyString(this.keyInfoCustomXml) : false) {
				XmlSignatureHelper.ReplaceKeyInfoWithCustomXML(EncryptedData.XMLElement, this.keyInfoCustomXml);
			}
			if(StreamUtils.IsNotNull(EncryptedData.EncryptedKey.XMLElement) ? !ValueUtilities.IsNullOrEmptyString(this.encryptedKeyInfoCustomXml) : false) {
				XmlSignatureHelper.ReplaceKeyInfoWithCustomXML(EncryptedData.EncryptedKey.XMLElement, this.encryptedKeyInfoCustomXml);
			}
		}
	}
}
