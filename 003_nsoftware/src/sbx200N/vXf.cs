/*
 * Encrypts a whole XML element, an element's content or a separate byte array into an
 * encrypted-data element, using settings held in fields. Input comes from a file, a stream or a
 * byte array and is read by LoadDocument into a DOM document that xj creates for each call. xj
 * checks the settings, maps encryptionAlgorithm to a method and key length, and loads the key and
 * key-encryption material into a TElXMLEncryptor. It then encrypts, places the result in the tree,
 * and has SaveDocument write it to a file, a stream or outputBytes. td and s expose a subset of
 * the settings by case-insensitive name, and the two format handlers run the formatting object and
 * the owner's events while output is built.
 */
using SBBaseClasses;
using SBX509;
using SBXMLCore;
using SBXMLEnc;
using SBXMLSec;
using System;
using System.IO;

namespace sbx200N {
	[fW("XMLEncryptor", 1800, "")
	]
	public class vXf : fl {
		/// <summary>
		/// Descriptor for this class: oR reports vXf as the produced type, C builds a new vXf for
		/// an owner and a container, and the shared instance S is what oB returns.
		/// </summary>
		public class Uw : fl.Ay {
			internal static readonly vXf.Uw S;
			
			public override System.Type oR() {
				return typeof(vXf);
			}
			
			public Uw() {
			}
			/// <summary>
			/// S is created once, at type initialisation, so every vXf instance shares the same
			/// descriptor.
			/// </summary>
			static Uw() {
				S = new vXf.Uw();
			}
			public override object C(Object owner, Object container) {
				return new vXf(owner, container);
			}
			
			public override void on() {
				base.on();
			}
			public override void ov() {
				base.ov();
			}
		}
		/// <summary>
		/// Set only when the constructor's owner is a vXW; while it is null, the format handlers
		/// skip the owner events.
		/// </summary>
		protected vXW owner;
		/// <summary>
		/// Replaced by a new document at the start of each xj call and passed to Di.L when the call
		/// ends; LoadDocument and SaveDocument act on whatever xj has put here.
		/// </summary>
		protected TElXMLDOMDocument document;
		protected string inputFile;
		protected string outputFile;
		protected System.IO.Stream inputStream;
		protected System.IO.Stream outputStream;
		/// <summary>
		/// Used by LoadDocument only when inputFile is empty and inputStream is null.
		/// </summary>
		protected byte[] inputBytes;
		/// <summary>
		/// Reset by xj at the start of each call, and filled by SaveDocument only when neither
		/// outputFile nor outputStream is set.
		/// </summary>
		protected byte[] outputBytes;
		protected string keyName;
		protected string mimeType;
		protected bool writeBOM;
		protected string tempPath;
		protected string encoding;
		/// <summary>
		/// The bytes encrypted when encryptedDataType is 2 and key-only mode is off.
		/// </summary>
		protected byte[] externalData;
		/// <summary>
		/// Path resolved against namespaceStorage to find the node to encrypt, or the node that
		/// receives the result for data type 2.
		/// </summary>
		protected string xmlNode;
		/// <summary>
		/// Created by the constructor and reused across calls; all path lookups use it, even while
		/// namespaces is null.
		/// </summary>
		protected si namespaceStorage;
		/// <summary>
		/// Either null or the same object as namespaceStorage (see Ci).
		/// </summary>
		protected si namespaces;
		/// <summary>
		/// Numeric algorithm id that xj maps to an encryptor method and key length; xx and Ca
		/// convert it to and from a string through ZX.
		/// </summary>
		protected int encryptionAlgorithm;
		/// <summary>
		/// Kept in the range 0 to 2 by CM. 0 replaces the found element, 1 replaces the found
		/// node's content, and 2 encrypts externalData.
		/// </summary>
		protected short encryptedDataType;
		/// <summary>
		/// Accepted by xj only when the mapped method is 1, which it then turns into method 6.
		/// </summary>
		protected bool useGCM;
		protected bool encryptKey;
		/// <summary>
		/// 0 wraps the data key with keyEncryptionCertificate; 1 wraps it with keyEncryptionKey.
		/// </summary>
		protected short keyEncryptionType;
		protected short keyTransportMethod;
		protected short keyWrapMethod;
		/// <summary>
		/// When empty, xj generates a key and stores it back here, so a later call on the same
		/// instance reuses that generated key.
		/// </summary>
		protected byte[] key;
		protected byte[] keyEncryptionKey;
		/// <summary>
		/// Owned by this instance: Cb stores a clone of the caller's certificate, and oh disposes
		/// it.
		/// </summary>
		protected mA keyEncryptionCertificate;
		protected sT formatting;
		protected string encryptedDataID;
		protected string encryptedKeyID;
		protected string keyInfoID;
		protected string encryptedKeyInfoID;
		protected string keyInfoCustomXML;
		protected string encryptedKeyInfoCustomXML;
		protected string encryptionPrefix;
		protected string signaturePrefix;
		/// <summary>
		/// Path of the element that receives the EncryptedKey element, in PostProcessEncryptedData
		/// and in key-only mode.
		/// </summary>
		protected string encryptedKeyXMLElement;
		/// <summary>
		/// When true, xj outputs only an EncryptedKey element and no encrypted data.
		/// </summary>
		protected bool encryptedKeyOnly;
		/// <summary>
		/// These protected properties go through the same get and set methods as the public
		/// accessors, so td and s read and write the same fields.
		/// </summary>
		[Dv]
		protected string KeyName {
			get {
				vXf self = this;
				return self.g();
			}
			set {
				vXf self = this;
				self.S(value);
			}
		}
		
		[Dv]
		protected string MimeType {
			get {
				vXf self = this;
				return self.P();
			}
			set {
				vXf self = this;
				self.y(value);
			}
		}
		
		[Dv]
		protected bool WriteBOM {
			get {
				vXf self = this;
				return self.F();
			}
			set {
				vXf self = this;
				self.L(value);
			}
		}
		
		[Dv]
		protected string TempPath {
			get {
				vXf self = this;
				return self.K();
			}
			set {
				vXf self = this;
				self.Z(value);
			}
		}
		
		/// <summary>
		/// Goes through xB and CM, so any value outside 0 to 2 is stored and read back as 0.
		/// </summary>
		[DX("XMLEncryptedDataType")
		]
		public int a {
			get {
				vXf self = this;
				return self.xB();
			}
			set {
				vXf self = this;
				self.CM(value);
			}
		}
		
		[DX("XMLKeyEncryptionType")
		]
		public int fk_ {
			get {
				vXf self = this;
				return self.xA();
			}
			set {
				vXf self = this;
				self.Cu(value);
			}
		}
		
		[DX("XMLKeyTransportMethod")
		]
		public int fl_ {
			get {
				vXf self = this;
				return self.xq();
			}
			set {
				vXf self = this;
				self.CW(value);
			}
		}
		
		/// <summary>
		/// td and s use this descriptor to convert setting values to and from strings and booleans.
		/// </summary>
		public override Dr.Az oB() {
			return vXf.Uw.S;
		}
		
		/// <summary>
		/// Prefixes are always passed through sP.AE, while each ID is set only when non-empty, so
		/// empty IDs leave the encryptor's own values. xj calls this after Encrypt and before Save,
		/// so the IDs end up in the saved elements.
		/// </summary>
		private void SetIdentifiers(TElXMLEncryptedData data) {
			data.EncryptionPrefix = sP.AE(encryptionPrefix);
			data.SignaturePrefix = sP.AE(signaturePrefix);
			if (!Di.N(encryptedDataID)) {
				data.ID = encryptedDataID;
			}
			if (!Di.N(encryptedKeyID)) {
				data.EncryptedKey.ID = encryptedKeyID;
			}
			if (!Di.N(keyInfoID)) {
				data.KeyInfo.ID = keyInfoID;
			}
			if (!Di.N(encryptedKeyInfoID)) {
				data.EncryptedKey.KeyInfo.ID = encryptedKeyInfoID;
			}
		}
		
		/// <summary>
		/// Runs after Save, once the elements exist. It moves the EncryptedKey element under the
		/// element named by encryptedKeyXMLElement, then applies the two custom KeyInfo strings,
		/// when non-empty, to the data and key elements through sP.H.
		/// </summary>
		private void PostProcessEncryptedData(TElXMLEncryptedData data) {
			if (!Di.N(encryptedKeyXMLElement) && data.EncryptedKey.XMLElement != null) {
				TElXMLDOMNode target = sP.H(document, encryptedKeyXMLElement, namespaceStorage);
				if (target == null) {
					Di.w(39845896, "XML element not found: " + encryptedKeyXMLElement);
				}
				// The key element is detached from its current parent before it is appended, so it
				// ends up only under target.
				target.AppendChild(data.EncryptedKey.XMLElement.ParentNode.DetachChild(data.EncryptedKey.XMLElement));
			}
			if (data.XMLElement != null && !Di.N(keyInfoCustomXML)) {
				sP.H(data.XMLElement, keyInfoCustomXML);
			}
			if (data.EncryptedKey.XMLElement != null && !Di.N(encryptedKeyInfoCustomXML)) {
				sP.H(data.EncryptedKey.XMLElement, encryptedKeyInfoCustomXML);
			}
		}
		
		protected void AssignOwner(object value) {
			if (value is vXW) {
				owner = (vXW)value;
			}
		}
		
		/// <summary>
		/// The formatting object adjusts the text first. The text is then wrapped by Di.xf so the
		/// owner's event can replace it, and read back with Di.xR.
		/// </summary>
		protected void FormatTextHandler(object sender, ref string text, short textType, int level, string path ) {
			formatting.g(ref text, textType, level, path);
			{
				if (owner != null) {
					string[] textRef = Di.xf(text);
					owner.FireFormatText(textRef, textType, level, path);
					text = Di.xR(textRef);
				}
			}
		}
		
		/// <summary>
		/// Runs formatting and the owner event the same way as FormatTextHandler, for the text
		/// written before and after an element.
		/// </summary>
		protected void FormatElementHandler(object sender, TElXMLDOMElement element , int state, string name, ref string textBefore, ref string textAfter) {
			formatting.O(element, state, name, ref textBefore, ref textAfter);
			{
				if (owner != null) {
					string[] beforeRef = Di.xf(textBefore);
					string[] afterRef = Di.xf(textAfter);
					owner.FireFormatElement(beforeRef, afterRef, state, name, sP.AN(element));
					textBefore = Di.xR(beforeRef);
					textAfter = Di.xR(afterRef);
				}
			}
			// When state is 1, textBefore is non-empty and formatting.g accepts the data-type-2
			// flag, textBefore is also written into the document itself: at document level when
			// formatting.A() is not an element, otherwise inside that element.
			if ((state == 1) && !string.IsNullOrEmpty(textBefore) && formatting.g(encryptedDataType == 2)) {
				if (!(formatting.A() is TElXMLDOMElement)) {
					element.OwnerDocument.AppendChild(element.OwnerDocument.CreateTextNode(textBefore));
				}
				else {
					// NodeType 3 is a DOM text node. When the last child is a text node that
					// passes the Di.w and Di.N test (the same tail check xj uses when placing
					// elements), the text goes before it so that node stays last.
					if (formatting.A().LastChild != null && formatting.A().LastChild.NodeType == 3 && Di.N(Di.w(formatting.A().LastChild.NodeValue))) {
						SBXMLUtils.__Global.InsertTextBeforeXMLElement(textBefore, formatting.A() as TElXMLDOMElement, formatting.A().LastChild);
					}
					else {
						SBXMLUtils.__Global.AddTextToXMLElement(textBefore, formatting.A() as TElXMLDOMElement);
					}
				}
			}
		}
		
		/// <summary>
		/// An input file takes precedence over a stream, and a stream over inputBytes. Named calls
		/// to O come before and after the load, and any exception goes to fQ.S with a load-failure
		/// message.
		/// </summary>
		protected void LoadDocument() {
			vXf self = this;
			try {
				self.O(0, "XMLEncryptor.BeforeOpenDocument.XMLDocument", document);
				if (!Di.N(inputFile)) {
					document.LoadFromFile(inputFile, encoding, true);
					} else {
						System.IO.Stream stream;
						if (inputStream == null) {
							stream = fQ.r(inputBytes);
							} else {
								stream = inputStream;
							}
						try {
							document.LoadFromStream(stream, encoding, true);
							} finally {
							// Only the stream built from inputBytes is passed to Di.L; a stream
							// supplied by the caller is left open.
							if (stream != inputStream) {
								object obj = stream;
								Di.L(ref obj);
								stream = (System.IO.Stream)obj;
							}
						}
				}
				self.O(0, "XMLEncryptor.AfterLoadDocument.XMLDocument", document);
				} catch (System.Exception ex) {
				fQ.S(ex, "Failed to load the file");
			}
		}
		
		/// <summary>
		/// writeBOM is copied onto the document before writing. An output file takes precedence,
		/// then the caller's stream, then a temporary memory stream whose contents become
		/// outputBytes. Failures go to fQ.S.
		/// </summary>
		protected void SaveDocument() {
			vXf self = this;
			try {
				self.O(0, "XMLEncryptor.BeforeSaveDocument.XMLDocument", document);
				document.WriteBOM = writeBOM;
				if (!Di.N(outputFile)) {
					document.SaveToFile(outputFile, (short)0, encoding);
					} else {
						System.IO.Stream stream;
						if (outputStream == null) {
							stream = new System.IO.MemoryStream();
							} else {
								stream = outputStream;
							}
						try {
							document.SaveToStream(stream, (short)0, encoding);
							// Only the temporary memory stream is copied into outputBytes; with a
							// caller stream, outputBytes stays as xj reset it.
							if (outputStream == null) {
								outputBytes = fQ.K(stream);
							}
							} finally {
							if (stream != outputStream) {
								object obj = stream;
								Di.L(ref obj);
								stream = (System.IO.Stream)obj;
							}
						}
				}
				} catch (System.Exception ex) {
				fQ.S(ex, "Failed to save the file");
			}
		}
		
		public string A() {
			return inputFile;
		}
		
		public void F(string value) {
			inputFile = value;
		}
		
		public string q() {
			return outputFile;
		}
		
		public void P(string value) {
			outputFile = value;
		}
		
		public System.IO.Stream N() {
			return inputStream;
		}
		
		public void K(System.IO.Stream value) {
			inputStream = value;
		}
		
		public System.IO.Stream L() {
			return outputStream;
		}
		
		public void b(System.IO.Stream value) {
			outputStream = value;
		}
		
		public byte[] j() {
			return inputBytes;
		}
		
		public void V(byte[] value) {
			inputBytes = Di.xE(value);
		}
		
		public byte[] H() {
			return outputBytes;
		}
		
		public string g() {
			return keyName;
		}
		
		public void S(string value) {
			keyName = value;
		}
		
		public string P() {
			return mimeType;
		}
		
		public void y(string value) {
			mimeType = value;
		}
		
		public bool F() {
			return writeBOM;
		}
		
		public void L(bool value) {
			writeBOM = value;
		}
		
		public string K() {
			return tempPath;
		}
		
		public void Z(string value) {
			tempPath = value;
		}
		
		public byte[] w() {
			return externalData;
		}
		
		public void Cn(byte[] value) {
			externalData = Dm.r(value);
		}
		
		public string O() {
			return encoding;
		}
		
		public void CC(string value) {
			encoding = value;
		}
		
		public string D() {
			return xmlNode;
		}
		
		public void Ce(string value) {
			xmlNode = value;
		}
		
		public si Z() {
			return namespaces;
		}
		
		/// <summary>
		/// Passing the current value does nothing, which avoids loading the storage into itself.
		/// Any other non-null value is loaded into namespaceStorage with tW, and namespaces then
		/// points at that storage; null clears the storage.
		/// </summary>
		public void Ci(si value) {
			if (value != namespaces) {
				if (value != null) {
					namespaceStorage.tW(value);
					namespaces = namespaceStorage;
					} else {
						namespaceStorage.Clear();
						namespaces = null;
					}
			}
		}
		
		/// <summary>
		/// Any stored value outside 0 to 2 reads back as 0.
		/// </summary>
		public int xB() {
			switch (encryptedDataType) {
				case 0 : 
					return 0;
				case 1 : 
					return 1;
				case 2 : 
					return 2;
				default: 
					return 0;
			}
		}
		
		/// <summary>
		/// Out-of-range input is stored as 0; for example, 5 gives 0.
		/// </summary>
		public void CM([DX("XMLEncryptedDataType")
		]
		int value) {
			switch (value) {
				case 0 : 
					encryptedDataType = 0;
					break;
				case 1 : 
					encryptedDataType = 1;
					break;
				case 2 : 
					encryptedDataType = 2;
					break;
				default: 
					encryptedDataType = 0;
					break;
			}
		}
		
		public string xx() {
			return ZX.xL(encryptionAlgorithm);
		}
		
		public void Ca(string value) {
			encryptionAlgorithm = ZX.xN(value);
		}
		
		public bool xE() {
			return useGCM;
		}
		
		public void CF(bool value) {
			useGCM = value;
		}
		
		public bool xC() {
			return encryptKey;
		}
		
		public void CQ(bool value) {
			encryptKey = value;
		}
		
		/// <summary>
		/// Any value other than 0 or 1 reads back as 0, and Cu stores any other input as 0 in the
		/// same way.
		/// </summary>
		public int xA() {
			switch (keyEncryptionType) {
				case 0 : 
					return 0;
				case 1 : 
					return 1;
				default: 
					return 0;
			}
		}
		
		public void Cu([DX("XMLKeyEncryptionType")
		]
		int value) {
			switch (value) {
				case 0 : 
					keyEncryptionType = 0;
					break;
				case 1 : 
					keyEncryptionType = 1;
					break;
				default: 
					keyEncryptionType = 0;
					break;
			}
		}
		
		/// <summary>
		/// Same clamping as xA: only 0 and 1 are kept, and CW stores anything else as 0.
		/// </summary>
		public int xq() {
			switch (keyTransportMethod) {
				case 0 : 
					return 0;
				case 1 : 
					return 1;
				default: 
					return 0;
			}
		}
		
		public void CW([DX("XMLKeyTransportMethod")
		]
		int value) {
			switch (value) {
				case 0 : 
					keyTransportMethod = 0;
					break;
				case 1 : 
					keyTransportMethod = 1;
					break;
				default: 
					keyTransportMethod = 0;
					break;
			}
		}
		
		/// <summary>
		/// keyWrapMethod is held as a short and converted to and from a string through sP.
		/// </summary>
		public string xN() {
			return sP.A(keyWrapMethod);
		}
		
		public void CP(string value) {
			keyWrapMethod = sP.K(value);
		}
		
		public byte[] xL() {
			return key;
		}
		
		public void CK(byte[] value) {
			key = Dm.r(value);
		}
		
		public mA xY() {
			return keyEncryptionCertificate;
		}
		
		/// <summary>
		/// Assigning the current instance returns early. Otherwise the old certificate is passed to
		/// Di.L, and a non-null value is cloned into a new mA, so this instance keeps its own copy.
		/// </summary>
		public void Cb(mA value) {
			if (value == keyEncryptionCertificate) {
				return;
			}
			object obj = keyEncryptionCertificate;
			Di.L(ref obj);
			keyEncryptionCertificate = (mA)obj;
			if (value != null) {
				keyEncryptionCertificate = new mA();
				value.at_.Clone((TElX509Certificate)(keyEncryptionCertificate.at_), true);
			}
		}
		
		public byte[] xu() {
			return keyEncryptionKey;
		}
		
		public void CX(byte[] value) {
			keyEncryptionKey = Dm.r(value);
		}
		
		/// <summary>
		/// Names are matched case-insensitively, and each value is converted with oB().oi.
		/// XMLFormatting reads formatting.U(), and unknown names are passed to the base class.
		/// </summary>
		protected override string td(string name) {
			vXf self = this;
			if (SBStrUtils.__Global.StringEquals(name, "KeyName", true)) {
				return oB().oi(self.KeyName);
				} else {
					if (SBStrUtils.__Global.StringEquals(name, "MimeType", true)) {
						return oB().oi(self.MimeType);
						} else {
							if (SBStrUtils.__Global.StringEquals(name, "EncryptedDataID", true)) {
								return oB().oi(encryptedDataID);
								} else {
									if (SBStrUtils.__Global.StringEquals(name, "EncryptedKeyID", true)) {
										return oB().oi(encryptedKeyID);
										} else {
											if (SBStrUtils.__Global.StringEquals(name, "KeyInfoID", true)) {
												return oB().oi(keyInfoID);
												} else {
													if (SBStrUtils.__Global.StringEquals(name, "EncryptedKeyInfoID", true)) {
														return oB().oi(encryptedKeyInfoID);
														} else {
															if (SBStrUtils.__Global.StringEquals(name, "KeyInfoCustomXML", true)) {
																return oB().oi(keyInfoCustomXML);
																} else {
																	if (SBStrUtils.__Global.StringEquals(name, "EncryptedKeyInfoCustomXML", true)) {
																		return oB().oi(encryptedKeyInfoCustomXML);
																		} else {
																			if (SBStrUtils.__Global.StringEquals(name, "EncryptionPrefix", true)) {
																				return oB().oi(encryptionPrefix);
																				} else {
																					if (SBStrUtils.__Global.StringEquals(name, "SignaturePrefix", true)) {
																						return oB().oi(signaturePrefix);
																						} else {
																							if (SBStrUtils.__Global.StringEquals(name, "EncryptedKeyXMLElement", true)) {
																								return oB().oi(encryptedKeyXMLElement);
																								} else {
																									if (SBStrUtils.__Global.StringEquals(name, "EncryptedKeyOnly", true)) {
																										return oB().oi(encryptedKeyOnly);
																										} else {
																											if (SBStrUtils.__Global.StringEquals(name, "WriteBOM", true)) {
																												return oB().oi(self.WriteBOM);
																												} else {
																													if (SBStrUtils.__Global.StringEquals(name, "XMLFormatting", true)) {
																														return oB().oi(formatting.U());
																														} else {
																															if (SBStrUtils.__Global.StringEquals(name, "TempPath", true)) {
																																return oB().oi(self.TempPath);
																																} else {
																																	return base.td(name);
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
		/// String settings are converted with oB().A. The two boolean settings go through oB().b
		/// together with their current value. XMLFormatting is passed to formatting.M, and unknown
		/// names go to the base class.
		/// </summary>
		protected override void s(string name, string value) {
			vXf self = this;
			if (SBStrUtils.__Global.StringEquals(name, "KeyName", true)) {
				self.KeyName = oB().A(value);
				} else {
					if (SBStrUtils.__Global.StringEquals(name, "MimeType", true)) {
						self.MimeType = oB().A(value);
						} else {
							if (SBStrUtils.__Global.StringEquals(name, "EncryptedDataID", true)) {
								encryptedDataID = oB().A(value);
								} else {
									if (SBStrUtils.__Global.StringEquals(name, "EncryptedKeyID", true)) {
										encryptedKeyID = oB().A(value);
										} else {
											if (SBStrUtils.__Global.StringEquals(name, "KeyInfoID", true)) {
												keyInfoID = oB().A(value);
												} else {
													if (SBStrUtils.__Global.StringEquals(name, "EncryptedKeyInfoID", true)) {
														encryptedKeyInfoID = oB().A(value);
														} else {
															if (SBStrUtils.__Global.StringEquals(name, "KeyInfoCustomXML", true)) {
																keyInfoCustomXML = oB().A(value);
																} else {
																	if (SBStrUtils.__Global.StringEquals(name, "EncryptedKeyInfoCustomXML", true)) {
																		encryptedKeyInfoCustomXML = oB().A(value);
																		} else {
																			if (SBStrUtils.__Global.StringEquals(name, "EncryptionPrefix", true)) {
																				encryptionPrefix = oB().A(value);
																				} else {
																					if (SBStrUtils.__Global.StringEquals(name, "SignaturePrefix", true)) {
																						signaturePrefix = oB().A(value);
																						} else {
																							if (SBStrUtils.__Global.StringEquals(name, "EncryptedKeyXMLElement", true)) {
																								encryptedKeyXMLElement = oB().A(value);
																								} else {
																									if (SBStrUtils.__Global.StringEquals(name, "EncryptedKeyOnly", true)) {
																										encryptedKeyOnly = oB().b(value, encryptedKeyOnly);
																										} else {
																											if (SBStrUtils.__Global.StringEquals(name, "WriteBOM", true)) {
																												self.WriteBOM = oB().b(value, self.WriteBOM);
																												} else {
																													if (SBStrUtils.__Global.StringEquals(name, "XMLFormatting", true)) {
																														formatting.M(oB().A(value));
																														} else {
																															if (SBStrUtils.__Global.StringEquals(name, "TempPath", true)) {
																																self.TempPath = oB().A(value);
																																} else {
																																	base.s(name, value);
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
		/// Sets the defaults. With encryptionAlgorithm 28679, xj's switch gives method 1, a 32-byte
		/// key and a 16-byte IV. writeBOM and encryptKey start true, and the prefixes start as xenc
		/// and ds. namespaceStorage and formatting are created here and released in oh.
		/// </summary>
		public vXf(object owner, object container) : base(owner, container) {
			vXf self = this;
			self.AssignOwner(owner);
			inputFile = "";
			outputFile = "";
			inputStream = null;
			outputStream = null;
			externalData = Di.w();
			xmlNode = "";
			encoding = "";
			keyName = "";
			mimeType = "";
			writeBOM = true;
			tempPath = "";
			encryptionAlgorithm = 28679;
			useGCM = false;
			encryptedDataType = 0;
			encryptKey = true;
			keyEncryptionType = 0;
			keyTransportMethod = 0;
			keyWrapMethod = 6;
			key = Di.w();
			keyEncryptionKey = Di.w();
			keyEncryptionCertificate = null;
			namespaceStorage = new si();
			namespaces = null;
			document = null;
			formatting = new sT();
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
			AZ.D().x();
		}
		
		/// <summary>
		/// Passes the document, namespace storage, certificate copy and formatting object to Di.L
		/// before the base cleanup.
		/// </summary>
		public override void oh() {
			object obj = document;
			Di.L(ref obj);
			document = (TElXMLDOMDocument)obj;
			obj = namespaceStorage;
			Di.L(ref obj);
			namespaceStorage = (si)obj;
			obj = keyEncryptionCertificate;
			Di.L(ref obj);
			keyEncryptionCertificate = (mA)obj;
			obj = formatting;
			Di.L(ref obj);
			formatting = (sT)obj;
			base.oh();
		}
		
		/// <summary>
		/// Validates the settings, builds key material, loads the input, encrypts, places the
		/// result and saves it. The finally block restores encryptedDataType and releases
		/// everything created in this call.
		/// </summary>
		[fZ("Encrypt")
		]
		public void xj() {
			vXf self = this;
			object obj = document;
			Di.L(ref obj);
			document = (TElXMLDOMDocument)obj;
			// External-data mode with no node path skips the input checks. Otherwise an input file, a
			// stream or non-empty bytes is required, and a file and a stream may not both be set.
			if (!(encryptedDataType == 2 && Di.N(xmlNode))) {
				if (Di.N(inputFile) && inputStream == null && (inputBytes == null || inputBytes.Length == 0)) {
					Di.w(1048578, "Neither input filename nor an input stream have been provided");
				}
				if (!Di.N(inputFile) && inputStream != null) {
					Di.w(1048578, "Either input filename or input stream should be specified, but not both");
				}
			}
			// The existence check runs whenever inputFile is set, including external-data mode.
			if (!Di.N(inputFile) && !System.IO.File.Exists(inputFile)) {
				Di.w(39845889, "The input file does not exist");
			}
			if (!Di.N(outputFile) && outputStream != null) {
				Di.w(1048578, "Either output filename or output stream should be specified, but not both");
			}
			// Key-only mode cannot be combined with data type 2.
			if (encryptedKeyOnly && encryptedDataType == 2) {
				Di.w(1048578, "Either input filename or input stream should be specified, but not both");
			}
			// Maps the algorithm id to an encryptor method and a key length in bytes; for example,
			// 28673 gives method 4 with 16 bytes. Any id not listed goes to Di.w.
			short method = 0;
			int keyLength = 0;
			switch (encryptionAlgorithm) {
				case 28673 : 
					method = 4;
					keyLength = 16;
					break;
				case 28674 : 
					method = 3;
					keyLength = 8;
					break;
				case 28675 : 
					method = 0;
					keyLength = 24;
					break;
				case 28677 : 
					method = 1;
					keyLength = 16;
					break;
				case 28678 : 
					method = 1;
					keyLength = 24;
					break;
				case 28679 : 
					method = 1;
					keyLength = 32;
					break;
				case 28697 : 
					method = 2;
					keyLength = 16;
					break;
				case 28698 : 
					method = 2;
					keyLength = 24;
					break;
				case 28699 : 
					method = 2;
					keyLength = 32;
					break;
				case 28704 : 
					method = 5;
					keyLength = 16;
					break;
				default: 
					Di.w(1048578, "Unsupported encryption algorithm");
					break;
			}
			int ivLength;
			// Methods 0 and 3 use an 8-byte IV and all others a 16-byte one; for example, 28674
			// gives method 3 and an 8-byte IV.
			if (method == 0 || method == 3) {
				ivLength = 8;
				}
				else {
					ivLength = 16;
				}
			// An empty key is allowed only when encryptKey is set, because one is generated later.
			// Method 4 accepts any length up to 32 bytes, while every other method needs an exact
			// match; for example, 28698 requires 24 bytes.
			int currentKeyLength = key == null ? 0 : key.Length;
			if (currentKeyLength == 0) {
				if (!encryptKey) {
					Di.w(1048578, "No encryption key provided");
				}
				}
				else {
					if (method == 4) {
						if (currentKeyLength > 32) {
							Di.w(1048578, "Encryption key has invalid length, or invalid encryption method is used");
						}
						}
						else {
							if (currentKeyLength != keyLength) {
								Di.w(1048578, "Encryption key has invalid length, or invalid encryption method is used");
							}
					}
			}
			// Checked after the key length so the length check still uses the base method; for
			// example, 28678 with useGCM becomes method 6 with a 24-byte key.
			if (useGCM) {
				if (method == 1) {
					method = 6;
					}
					else {
						Di.w(1048578, "The chosen encryption method does not support GCM");
					}
			}
			if (encryptKey) {
				if (keyEncryptionType == 0) {
					if (keyEncryptionCertificate == null) {
						Di.w(1048578, "No key encryption certificate has been provided");
					}
					}
					else {
						if (keyEncryptionKey == null || keyEncryptionKey.Length == 0) {
							Di.w(1048578, "Key encryption key is empty");
						}
				}
			}
			outputBytes = Di.w();
			// Key-only mode overwrites encryptedDataType, so the original is saved here and
			// restored in finally.
			short savedDataType = encryptedDataType;
			TElXMLKeyInfoSymmetricData kekData = null;
			TElXMLKeyInfoX509Data certData = null;
			document = new TElXMLDOMDocument();
			TElXMLKeyInfoSymmetricData keyData = new TElXMLKeyInfoSymmetricData(true);
			TElXMLEncryptor encryptor = new TElXMLEncryptor((System.ComponentModel.Component)null);
			try {
				encryptor.EncryptionMethod = method;
				encryptor.EncryptKey = encryptKey;
				encryptor.KeyName = keyName;
				encryptor.EncryptedDataType = encryptedDataType;
				// An empty key is generated at keyLength*8 bits (32 bytes gives 256) and written
				// back to key. A new IV is generated on every call, even when the key is reused.
				if (key == null || key.Length == 0) {
					keyData.Key.Generate(keyLength * 8);
					key = keyData.Key.Key;
					}
					else {
						keyData.Key.Key = key;
				}
				keyData.Key.GenerateIV(ivLength * 8);
				encryptor.KeyData = keyData;
				if (encryptKey) {
					encryptor.KeyEncryptionType = keyEncryptionType;
					encryptor.KeyTransportMethod = keyTransportMethod;
					encryptor.KeyWrapMethod = keyWrapMethod;
					if (keyEncryptionType == 0) {
						certData = new TElXMLKeyInfoX509Data(true);
						certData.Certificate = new TElX509Certificate((TSBComponentBase)null);
						// The encryptor receives its own clone of the stored certificate, so
						// releasing certData does not touch keyEncryptionCertificate.
						keyEncryptionCertificate.at_.Clone(certData.Certificate, true);
						encryptor.KeyEncryptionKeyData = certData;
						}
						else {
							kekData = new TElXMLKeyInfoSymmetricData(true);
							kekData.Key.Key = keyEncryptionKey;
							encryptor.KeyEncryptionKeyData = kekData;
					}
				}
				// Hooked before any element is built, so formatting and the owner events apply to
				// all output, including Save.
				encryptor.OnFormatText += FormatTextHandler;
				encryptor.OnFormatElement += FormatElementHandler;
				// Loading is skipped only for data type 2 with no xmlNode and no file, stream or
				// bytes. The document then stays empty, and the result becomes its only child.
				if (!(encryptedDataType == 2 && Di.N(xmlNode)) || !Di.N(inputFile) || inputStream != null || (inputBytes != null && inputBytes.Length > 0)) {
					self.LoadDocument();
				}
				try {
					TElXMLDOMNode node;
					TElXMLFormatter keyFormatter;
					TElXMLDOMElement element;
					// In key-only mode, data encryption is run on an empty array only so that an
					// EncryptedKey gets built. That key element alone is formatted and put under
					// encryptedKeyXMLElement, and encryptedDataType is forced to 2 on this
					// instance until the call ends.
					if (encryptedKeyOnly) {
						// Key-only mode needs key encryption turned on, because otherwise no
						// EncryptedKey would exist.
						if (!encryptKey) {
							Di.w(1048578, "Encryption key has invalid length, or invalid encryption method is used");
						}
						node = sP.H(document, encryptedKeyXMLElement, namespaceStorage);
						if (node == null) {
							Di.w(39845896, "XML element not found: " + encryptedKeyXMLElement);
						}
						formatting.U(node, (TElXMLDOMNode)null);
						encryptedDataType = 2;
						encryptor.EncryptedDataType = 2;
						// Encrypting an empty array only serves to make the encryptor build the
						// EncryptedKey.
						byte[] empty = SBUtils.__Global.EmptyArray();
						encryptor.Encrypt(empty);
						self.SetIdentifiers(encryptor.EncryptedData);
						keyFormatter = new TElXMLFormatter();
						keyFormatter.OnFormatText = FormatTextHandler;
						keyFormatter.OnFormatElement = FormatElementHandler;
						try {
							// Only the EncryptedKey element is built, with a separate formatter
							// that is released in finally. The XML Encryption and XML Signature
							// namespace prefixes are then declared on that element itself.
							element = TElXMLCustomFormatter.AppendElement(keyFormatter, (TElXMLDOMElement)null, (TElXMLCustomElement)(encryptor.EncryptedData.EncryptedKey), document);
							SBXMLUtils.__Global.AddPrefixes(element, encryptor.EncryptedData.EncryptionPrefix, "http://www.w3.org/2001/04/xmlenc#");
							SBXMLUtils.__Global.AddPrefixes(element, encryptor.EncryptedData.SignaturePrefix, "http://www.w3.org/2000/09/xmldsig#");
							if (!Di.N(encryptedKeyInfoCustomXML)) {
								sP.H(element, encryptedKeyInfoCustomXML);
							}
						}
						finally {
							if (keyFormatter != null) {
								object formatterObj = keyFormatter;
								Di.L(ref formatterObj);
								keyFormatter = (TElXMLFormatter)(formatterObj);
							}
						}
						// Placing the element before a trailing text node keeps that node last, as
						// in FormatElementHandler.
						if (node.LastChild != null && node.LastChild.NodeType == 3 && Di.N(Di.w(node.LastChild.NodeValue))) {
							node.InsertBefore(element, node.LastChild);
							}
							else {
								node.AppendChild(element);
						}
					}
					else {
						// For data type 2, the result goes under the node found by xmlNode, or
						// under the root element when xmlNode is empty. When the document has no
						// root, it is appended to the document itself.
						if (encryptor.EncryptedDataType == 2) {
							if (!Di.N(xmlNode)) {
								node = sP.H(document, xmlNode, namespaceStorage);
								if (node == null) {
									Di.w(39845896, "XML element not found: " + xmlNode);
								}
								}
								else {
									node = document.DocumentElement;
							}
							formatting.U(node, (TElXMLDOMNode)null);
							encryptor.MimeType = mimeType;
							encryptor.Encrypt(externalData);
							self.SetIdentifiers(encryptor.EncryptedData);
							element = encryptor.Save(document);
							self.PostProcessEncryptedData(encryptor.EncryptedData);
							if (node == null) {
								document.AppendChild(element);
								}
								else {
									if (node.LastChild != null && node.LastChild.NodeType == 3 && Di.N(Di.w(node.LastChild.NodeValue))) {
										node.InsertBefore(element, node.LastChild);
										}
										else {
											node.AppendChild(element);
									}
							}
							}
						else {
							// Type 0 looks up an element with sP.H, and type 1 uses sP.U, which
							// may return a node that is not an element.
							if (encryptor.EncryptedDataType == 0) {
								node = sP.H(document, xmlNode, namespaceStorage);
								if (node == null) {
									Di.w(39845896, "XML element not found: " + xmlNode);
								}
								formatting.U(node.ParentNode, node);
								}
								else {
									node = sP.U(document, xmlNode, namespaceStorage);
									if (node == null) {
										Di.w(39845896, "XML node not found: " + xmlNode);
									}
									formatting.U(node, (TElXMLDOMNode)null);
							}
							encryptor.Encrypt(node);
							self.SetIdentifiers(encryptor.EncryptedData);
							element = encryptor.Save(document);
							self.PostProcessEncryptedData(encryptor.EncryptedData);
							// Type 0 swaps the encrypted element in for the original. Type 1
							// removes an element's children and appends the result in their place,
							// but replaces a non-element node outright.
							if (encryptor.EncryptedDataType == 0) {
								node.ParentNode.ReplaceChild(element, node);
								}
								else {
									if (node is TElXMLDOMElement) {
										while (node.LastChild != null) {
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
				} catch (DT) {
				throw;
				} catch (System.Exception ex) {
				fQ.S(ex, "Failed to encrypt data");
			}
			self.SaveDocument();
			} finally {
			// Restored even on failure, so key-only mode never leaves the instance switched to
			// type 2.
			encryptedDataType = savedDataType;
			if (keyData != null) {
				object item = keyData;
				Di.L(ref item);
				keyData = (TElXMLKeyInfoSymmetricData)(item);
			}
			if (kekData != null) {
				object item = kekData;
				Di.L(ref item);
				kekData = (TElXMLKeyInfoSymmetricData)(item);
			}
			if (certData != null) {
				object item = certData;
				Di.L(ref item);
				certData = (TElXMLKeyInfoX509Data)(item);
			}
			if (encryptor != null) {
				object item = encryptor;
				Di.L(ref item);
				encryptor = (TElXMLEncryptor)(item);
			}
			if (document != null) {
				object item = document;
				Di.L(ref item);
				document = (TElXMLDOMDocument)(item);
			}
		}
		}
	}
}
