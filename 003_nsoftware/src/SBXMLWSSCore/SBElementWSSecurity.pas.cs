/*
 * Models two WS-Security elements that carry certificates. TElXMLWSSEKeyIdentifier keeps its ID,
 * type URIs and base64 text in fields. LoadFromXML fills those fields from a KeyIdentifier
 * element, and SaveToXML writes them into a new element; its binary Data is decoded from, or
 * encoded into, that text on each access. TElXMLWSSEBinarySecurityToken instead reads and writes
 * its text and attributes directly on the loaded XML element, so it needs one before any property
 * is touched. Its token type comes from the ValueType and EncodingType pair and selects how
 * certificates are packed: a single certificate, a PKCS#7 signed-data message, or an ASN.1 PKI
 * path.
 */
using System;
using SBStrUtils;
using SBCustomCertStorage;
using SBX509;
using SBXMLDefs;
using SBXMLCore;
using SBASN1Tree;
using SBPKCS7;
using SBUtils;
using SBBaseClasses;
using SBXMLUtils;
using SBBufferUtils;

namespace SBXMLWSSCore
{
	/// <summary>
	/// Holds a KeyIdentifier's state in plain string fields. Nothing is read back from the XML
	/// element after LoadFromXML, so edits to the fields appear only in the next SaveToXML.
	/// </summary>
	public class TElXMLWSSEKeyIdentifier : TElXMLCustomElement
	{
		protected internal string FValue;
		protected internal string FID;
		protected internal string FEncodingType;
		protected internal string FValueType;
		
		protected internal byte[] GetData()
		{
			byte[] Result;

			// Decodes the stored text on every read, so assigning Value directly also changes what
			// Data returns.
			Result = SBXMLUtils.__Global.ConvertFromBase64String(FValue);
			return Result;
		}
		
		protected internal void SetData(byte[] AValue)
		{
			FValue = SBXMLUtils.__Global.ConvertToBase64String(AValue);
			// Setting binary data also marks the encoding as base64 binary, but it leaves
			// ValueType as it was.
			FEncodingType = "http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-soap-message-security-1.0#Base64Binary";
		}
		
		public override void Destroy()
		{
			SBUtils.__Global.ReleaseString(ref FID);
			SBUtils.__Global.ReleaseString(ref FValueType);
			SBUtils.__Global.ReleaseString(ref FEncodingType);
			SBUtils.__Global.ReleaseString(ref FValue);
			base.Destroy();
		}

		/// <summary>
		/// Resets all four fields to the empty XML string. LoadFromXML relies on this before
		/// reading a new element.
		/// </summary>
		public override void Clear()
		{
			base.Clear();
			FID = SBXMLDefs.__Global.EmptyXMLString;
			FValueType = SBXMLDefs.__Global.EmptyXMLString;
			FEncodingType = SBXMLDefs.__Global.EmptyXMLString;
			FValue = SBXMLDefs.__Global.EmptyXMLString;
		}

		public override void LoadFromXML(TElXMLDOMElement Element)
		{
			String s = null;

			// Clearing runs before the checks, so a failed load leaves the fields empty rather
			// than holding the previous values.
			Clear();
			if (Element == null)
				throw new EElXMLWSSError(725003, "No XML element available.");
			// Both the local name and the secext namespace must match, so a KeyIdentifier in any
			// other namespace is refused with 725009.
			if (Element.LocalName != "KeyIdentifier" || Element.NamespaceURI != "http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-wssecurity-secext-1.0.xsd") {
				throw new EElXMLWSSError(725009, "Invalid XML element.");
			}
			this.FXMLElement = Element;
			FID = __Global.WSUGetElementId(FXMLElement);
			FEncodingType = FXMLElement["EncodingType"];
			FValueType = FXMLElement["ValueType"];
			// Only leading and trailing whitespace of the strict text is removed before the text
			// is stored as the base64 value.
			s = SBStrUtils.__Global.StringTrim(SBXMLUtils.__Global.GetStrictTextFromXMLElement(Element));
			FValue = s;
		}

		public override TElXMLDOMElement SaveToXML(TElXMLDOMDocument Document, TElXMLCustomFormatter Formatter)
		{
			TElXMLDOMElement Result;

			if (Document == null)
				throw new EElXMLWSSError(725002, "No XML document available.");
			// A new element is made on every call and replaces FXMLElement. The ID, the two
			// attributes and the text are each written only when non-empty, so a cleared object
			// yields a bare element.
			Result = Document.CreateElementNS("http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-wssecurity-secext-1.0.xsd", "KeyIdentifier");
			FXMLElement = Result;
			if (!String.IsNullOrEmpty(FID))
				__Global.WSUSetElementId(FXMLElement, FID);
			if (!String.IsNullOrEmpty(FEncodingType))
				FXMLElement["EncodingType"] = FEncodingType;
			if (!String.IsNullOrEmpty(FValueType))
				FXMLElement["ValueType"] = FValueType;
			if (!String.IsNullOrEmpty(FValue))
				TElXMLCustomFormatter.AppendText(Formatter, Result, FValue, 1);
			return Result;
		}

		public void ExtractCertificates(TElCustomCertStorage CertStorage)
		{
			TElX509Certificate __cert = null;
			byte[] Data = null;

			// Only the X509v3 value type with base64 encoding yields a certificate. Any other
			// pair, or empty decoded data, returns without touching the storage.
			if (FValueType == "http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-x509-token-profile-1.0#X509v3" && FEncodingType == "http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-soap-message-security-1.0#Base64Binary")
			{
				Data = this.Data;
				if (SBUtils.__Global.Length(Data) == 0)
					return;
				__cert = new TElX509Certificate(null);
				try
				{
					__cert.LoadFromBuffer(Data, 0, SBUtils.__Global.Length(Data));
					CertStorage.Add(__cert, true);
				}
				finally
				{
					// The local certificate and the decoded buffer are released even when
					// LoadFromBuffer or Add throws.
					object obj = __cert;
					SBUtils.__Global.FreeAndNil(ref obj);
					SBUtils.__Global.ReleaseArray(ref Data);
				}
			}
		}

		public void SetCertificate( TElX509Certificate Cert)
		{
			byte[] CertData = null;

			// Copies exactly CertificateSize bytes of the certificate's binary form, then stores
			// them as base64 together with the X509v3 and base64 type URIs.
			SBUtils.__Global.SetLength(ref CertData, Cert.CertificateSize);
			SBBufferUtils.__Global.SBMove(Cert.CertificateBinary, 0, CertData, 0, Cert.CertificateSize);
			FValue = SBXMLUtils.__Global.ConvertToBase64String(CertData);
			SBUtils.__Global.ReleaseArray(ref CertData);
			FValueType = "http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-x509-token-profile-1.0#X509v3";
			FEncodingType = "http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-soap-message-security-1.0#Base64Binary";
		}

		public byte[] Data
		{
			get
			{
				return GetData();			
			}
			set
			{
				SetData(value);			
			}
		}
		
		/// <summary>
		/// Gets value of Value
		/// </summary>
		public string Value
		{
			get
			{
				return FValue;			
			}
			set
			{
				FValue = value;
			}
		}
		
		/// <summary>
		/// Gets value of ID
		/// </summary>
		public string ID
		{
			get
			{
				return FID;			
			}
			set
			{
				FID = value;
			}
		}
		
		/// <summary>
		/// Gets value of ValueType
		/// </summary>
		public string ValueType
		{
			get
			{
				return FValueType;			
			}
			set
			{
				FValueType = value;
			}
		}
		
		/// <summary>
		/// Gets value of EncodingType
		/// </summary>
		public string EncodingType
		{
			get
			{
				return FEncodingType;			
			}
			set
			{
				FEncodingType = value;
			}
		}
		
	}
	
	/// <summary>
	/// Unlike the key identifier, every property here reads and writes the loaded XML element
	/// directly. Each getter and setter throws EElXMLWSSError when no element is loaded.
	/// </summary>
	public class TElXMLWSSEBinarySecurityToken : TElXMLWSSEBaseToken
	{
		protected internal void SetCertificatesToPKIPath(TElCustomCertStorage CertStorage)
		{
			TElX509Certificate __cert = null;
			TElASN1ConstrainedTag cont = null;
			TElASN1SimpleTag tag = null;
			byte[] buf = null;
			int i = 0;

			// Builds a container with tag 0x30 holding one headerless child per certificate. Each
			// child's content is that certificate's bytes, in storage order.
			cont = SBASN1Tree.TElASN1ConstrainedTag.CreateInstance();
			try
			{
				cont.TagId = 0x30;
				for (i = 0; i <= CertStorage.Count - 1; ++i)
				{
					tag = cont.GetField(cont.AddField(false)) as TElASN1SimpleTag;
					tag.WriteHeader = false;
					__cert = CertStorage[i];
					SBUtils.__Global.SetLength(ref buf, __cert.CertificateSize);
					SBBufferUtils.__Global.SBMove(__cert.CertificateBinary, 0, buf, 0, SBUtils.__Global.Length(buf));
					tag.Content = SBBufferUtils.__Global.CloneArray(buf);
				}
				// The first SaveToBuffer call, with a size of 0, is used to learn the needed
				// length. The buffer is then resized, the second call writes the encoding, and the
				// result is trimmed to the written size.
				i = 0;
				cont.SaveToBuffer(ref buf,  ref i);
				SBUtils.__Global.SetLength(ref buf, i);
				cont.SaveToBuffer(ref buf,  ref i);
				SBUtils.__Global.SetLength(ref buf, i);
				// Data is set before the type URIs, and all three setters need a loaded element,
				// so calling this on an unloaded token throws before any attribute changes.
				this.Data = SBXMLUtils.__Global.ConvertToBase64String(buf);
				this.ValueType = "http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-x509-token-profile-1.0#X509PKIPathv1";
				this.EncodingType = "http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-soap-message-security-1.0#Base64Binary";
			}
			finally
			{
				object obj = cont;
				SBUtils.__Global.FreeAndNil(ref obj);
				SBUtils.__Global.ReleaseArray(ref buf);
			}
		}

		/// <summary>
		/// Returns the element's text exactly as stored, with no trimming and no base64 decoding.
		/// </summary>
		protected internal string GetData()
		{
			string Result;

			if (FXMLElement == null)
				throw new EElXMLWSSError(729347, "Element is not loaded");
			Result = SBXMLUtils.__Global.GetTextFromXMLElement(FXMLElement);
			return Result;
		}
		
		protected internal string GetEncodingType()
		{
			string Result;

			if (FXMLElement == null)
				throw new EElXMLWSSError(729348, "BinarySecurityToken is not loaded");
			Result = FXMLElement["EncodingType"];
			return Result;
		}
		
		protected internal TSBXMLWSSETokenType GetTokenType()
		{
			string VT = null;
			string ET = null;

			VT = ValueType;
			ET = EncodingType;
			try
			{
				// X509v1 and X509v3 value types both map to X509v3. Each recognised value type
				// also needs the base64 encoding URI, or the result is Unknown; for example,
				// ValueType ending in #PKCS7 with an empty EncodingType gives Unknown.
				if ((VT == "http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-x509-token-profile-1.0#X509v1" || VT == "http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-x509-token-profile-1.0#X509v3") &&
					(ET == "http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-soap-message-security-1.0#Base64Binary"))
				{
					return TSBXMLWSSETokenType.X509v3;
				}
				else if ((VT == "http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-x509-token-profile-1.0#PKCS7") &&
					(ET == "http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-soap-message-security-1.0#Base64Binary"))
				{
					return TSBXMLWSSETokenType.PKCS7;
				}
				else if ((VT == "http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-x509-token-profile-1.0#X509PKIPathv1") &&
					(ET == "http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-soap-message-security-1.0#Base64Binary"))
				{
					return TSBXMLWSSETokenType.X509PKIPathv1;
				}
				else return TSBXMLWSSETokenType.Unknown;
			}
			finally
			{
				SBUtils.__Global.ReleaseString(ref VT);
				SBUtils.__Global.ReleaseString(ref ET);
			}
		}
		
		protected internal string GetValueType()
		{
			string Result;

			if (FXMLElement == null)
				throw new EElXMLWSSError(729348, "BinarySecurityToken is not loaded");
			Result = FXMLElement["ValueType"];
			return Result;
		}
		
		protected internal void SetData( string Value)
		{
			if (FXMLElement == null)
				throw new EElXMLWSSError(729347, "Element is not loaded");
			FXMLElement.TextContent = Value;
		}
		
		protected internal void SetEncodingType( string Value)
		{
			if (FXMLElement == null)
				throw new EElXMLWSSError(729348, "BinarySecurityToken is not loaded");
			FXMLElement["EncodingType"] = Value;
		}
		
		protected internal void SetValueType( string Value)
		{
			if (FXMLElement == null)
				throw new EElXMLWSSError(729348, "BinarySecurityToken is not loaded");
			FXMLElement["ValueType"] = Value;
		}
		/// <summary>
		/// Without a name, the element is called BinarySecurityToken. The ParentElement forms pass
		/// the parent on to the base token.
		/// </summary>
		public TElXMLWSSEBinarySecurityToken() : this("BinarySecurityToken") { }
		public TElXMLWSSEBinarySecurityToken(String AName) : base(AName) {}
		public TElXMLWSSEBinarySecurityToken(TElXMLDOMElement ParentElement) : this(ParentElement, "BinarySecurityToken") { }
		public TElXMLWSSEBinarySecurityToken(TElXMLDOMElement ParentElement, String AName) : base(ParentElement, AName) {}
		
		/// <summary>
		/// Clears object's internals
		/// </summary>
		public override void Destroy()
		{
			base.Destroy();
		}

		public override void Clear()
		{
			base.Clear();
		}

		public override void LoadFromXML(TElXMLDOMElement Element)
		{
			base.LoadFromXML(Element);
		}

		public void ExtractCertificates(TElCustomCertStorage CertStorage)
		{
			TElX509Certificate __cert = null;

			// Unknown token types add nothing. X509v3 adds one certificate, while the PKCS7 and
			// PKI path types may add several.
			switch (TokenType)
			{
				case TSBXMLWSSETokenType.X509v3:
				{
					__cert = new TElX509Certificate(null);
					try
					{
						// If the token's decoded data is empty, LoadCertificate leaves the new
						// certificate unloaded, and it is still passed to Add.
						LoadCertificate(__cert);
						CertStorage.Add(__cert,  true);
					}
					finally
					{
						object obj = __cert;
						SBUtils.__Global.FreeAndNil(ref obj);
					}
					break;
				}
				case TSBXMLWSSETokenType.PKCS7:
				{
					LoadCertificatesFromPKCS7(CertStorage);
					break;
				}
				case TSBXMLWSSETokenType.X509PKIPathv1:
				{
					LoadCertificatesFromPKIPath(CertStorage);
					break;
				}
				default:
				{
					break;
				}
			}
		}

		/// <summary>
		/// Needs a loaded element, because Data, ValueType and EncodingType are all written
		/// directly onto it.
		/// </summary>
		public void SetCertificate( TElX509Certificate Cert)
		{
			byte[] CertData = null;

			SBUtils.__Global.SetLength(ref CertData, Cert.CertificateSize);
			SBBufferUtils.__Global.SBMove(Cert.CertificateBinary, 0, CertData, 0, Cert.CertificateSize);
			Data = SBXMLUtils.__Global.ConvertToBase64String(CertData);
			SBUtils.__Global.ReleaseArray(ref CertData);
			ValueType = "http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-x509-token-profile-1.0#X509v3";
			EncodingType = "http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-soap-message-security-1.0#Base64Binary";
		}

		public void SetCertificate( TElX509Certificate Cert,  TSBXMLWSSETokenType TokenType)
		{
			TElMemoryCertStorage CertStorage = null;

			// The PKCS7 and PKI path forms wrap the single certificate in a temporary memory
			// storage, so the multi-certificate writers serve both cases. X509v3, Unknown and any
			// other value fall back to the plain single-certificate form.
			switch (TokenType)
			{
				case TSBXMLWSSETokenType.PKCS7:
				case TSBXMLWSSETokenType.X509PKIPathv1:
				{
					CertStorage = new  TElMemoryCertStorage(null);
					try
					{
						CertStorage.Add(Cert,  false);
						if (TokenType == TSBXMLWSSETokenType.PKCS7)
							SetCertificates(CertStorage);
						else SetCertificatesToPKIPath(CertStorage);
					}
					finally
					{
						object obj = CertStorage;
						SBUtils.__Global.FreeAndNil(ref obj);
					}
					break;
				}
				default:
				{
					SetCertificate(Cert);
					break;
				}
			}
		}

		public void SetCertificates( TElCustomCertStorage CertStorage)
		{
			TElPKCS7Message msg = null;
			byte[] buf = null;
			int sz = 0;

			msg = new TElPKCS7Message();
			try
			{
				// The certificates are carried in a signed-data message whose inner content type
				// is PKCS#7 data. Only the certificate list is filled in.
				msg.ContentType = TSBPKCS7ContentType.ctSignedData;
				CertStorage.ExportTo(msg.SignedData.Certificates);
				msg.SignedData.ContentType = SBPKCS7.__Global.SB_OID_PKCS7_DATA;
				// As in the PKI path writer, the first save learns the size and the second fills
				// the resized buffer.
				msg.SaveToBuffer(ref buf, ref sz);
				SBUtils.__Global.SetLength(ref buf, sz);
				msg.SaveToBuffer(ref buf, ref sz);
				SBUtils.__Global.SetLength(ref buf, sz);
				Data = SBXMLUtils.__Global.ConvertToBase64String(buf);
				ValueType = "http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-x509-token-profile-1.0#PKCS7";
				EncodingType = "http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-soap-message-security-1.0#Base64Binary";
			}
			finally
			{
				object obj = msg;
				SBUtils.__Global.FreeAndNil(ref obj);
				SBUtils.__Global.ReleaseArray(ref buf);
			}
		}

		public void SetCertificates( TElCustomCertStorage CertStorage,  TSBXMLWSSETokenType TokenType)
		{
			// Example: for a storage of three certificates, X509v3 writes only the first. With an
			// empty storage, X509v3 leaves the token unchanged, while Unknown or PKCS7 still
			// produces a PKCS#7 message with no certificates.
			switch (TokenType)
			{
				case TSBXMLWSSETokenType.X509PKIPathv1:
				{
					SetCertificatesToPKIPath(CertStorage);
					break;
				}
				case TSBXMLWSSETokenType.X509v3:
				{
					if (CertStorage.Count > 0)
						SetCertificate(CertStorage[0]);
					break;
				}
				default:
				{
					SetCertificates(CertStorage);
					break;
				}
			}
		}

		/// <summary>
		/// Data is the element's raw text, which is base64 for the certificate forms. This differs
		/// from the key identifier, whose Data property returns decoded bytes.
		/// </summary>
		public string Data
		{
			get
			{
				return GetData();			
			}
			set
			{
				SetData(value);			
			}
		}
		public string EncodingType
		{
			get
			{
				return GetEncodingType();			
			}
			set
			{
				SetEncodingType(value);			
			}
		}
		public string ValueType
		{
			get
			{
				return GetValueType();			
			}
			set
			{
				SetValueType(value);			
			}
		}
		/// <summary>
		/// Gets value of TokenType
		/// </summary>
		public TSBXMLWSSETokenType TokenType
		{
			get
			{
				return GetTokenType();			
			}
		}
		
		#region MetaClass implementation
		
		/// <summary>
		/// Returns type instance for TElXMLWSSEBinarySecurityToken class
		/// </summary>
		/// <returns>
		/// MetaClass instance
		/// </returns>
		public override TElXMLWSSEElement.MetaClass GetMetaClass()
		{
			return TElXMLWSSEBinarySecurityToken.MetaClass.Instance;
		}
		
		/// <summary>
		/// Encapsulates a meta class.
		/// </summary>
		public new class MetaClass : TElXMLWSSEBaseToken.MetaClass
		{
			public static readonly MetaClass Instance = new MetaClass();
			
			protected internal MetaClass() {}
			
			/// <summary>
			/// Returns a type of actual object represented by a descendant of this metaclass
			/// </summary>
			public override Type ActualType()
			{
				return typeof(TElXMLWSSEBinarySecurityToken);
			}
			
			/// <summary>
			/// Instantiate an object. 
			/// </summary>
			public object @new()
			{
				TElXMLWSSEBinarySecurityToken result = new TElXMLWSSEBinarySecurityToken();
				return result;
			}
			
			/// <summary>
			/// Instantiate an object. 
			/// </summary>
			public override Object @new(String AName)
			{
				TElXMLWSSEBinarySecurityToken result = new TElXMLWSSEBinarySecurityToken(AName);
				return result;
			}
			
			/// <summary>
			/// Instantiate an object. 
			/// </summary>
			public Object @new(TElXMLDOMElement ParentElement)
			{
				TElXMLWSSEBinarySecurityToken result = new TElXMLWSSEBinarySecurityToken(ParentElement);
				return result;
			}
			
			/// <summary>
			/// Instantiate an object. 
			/// </summary>
			public override Object @new(TElXMLDOMElement ParentElement, String AName)
			{
				TElXMLWSSEBinarySecurityToken result = new TElXMLWSSEBinarySecurityToken(ParentElement, AName);
				return result;
			}
		}
		#endregion
		
		#region temp methods
		internal void LoadCertificate(TElX509Certificate Cert)
		{
			// The type check runs first, so a mismatched token throws even when its data is empty.
			// Empty decoded data returns quietly and leaves Cert unchanged.
			if (TokenType != TSBXMLWSSETokenType.X509v3)
				throw new EElXMLWSSError(729352, "Invalid value type");
			byte[] Data = SBXMLUtils.__Global.ConvertFromBase64String(this.Data);
			if (SBUtils.__Global.Length(Data) > 0)
			{
				try
				{
					Cert.LoadFromBuffer(Data, 0, SBUtils.__Global.Length(Data));
				}
				finally
				{
					SBUtils.__Global.ReleaseArray(ref Data);
				}
			}
		}

		internal void LoadCertificatesFromPKCS7(TElCustomCertStorage CertStorage)
		{
			TElPKCS7Message msg = null;
			byte[] Data = null;

			if (TokenType != TSBXMLWSSETokenType.PKCS7)
				throw new EElXMLWSSError(729352, "Invalid value type");
			Data = SBXMLUtils.__Global.ConvertFromBase64String(this.Data);
			if (SBUtils.__Global.Length(Data) == 0)
				return;
			msg = new TElPKCS7Message();
			try
			{
				// A non-zero result from LoadFromBuffer, or any content type other than signed
				// data, adds nothing and raises no error.
				if (msg.LoadFromBuffer(Data) == 0)
				{
					if (msg.ContentType == TSBPKCS7ContentType.ctSignedData)
						msg.SignedData.Certificates.ExportTo(CertStorage);
				}
			}
			finally
			{
				object obj = msg;
				SBUtils.__Global.FreeAndNil(ref obj);
				SBUtils.__Global.ReleaseArray(ref Data);
			}
		}

		internal void LoadCertificatesFromPKIPath(TElCustomCertStorage CertStorage)
		{
			TElASN1ConstrainedTag tag = null;
			TElASN1ConstrainedTag cont = null;
			TElX509Certificate __cert = null;
			byte[] Data = null;
			int i = 0;
			int size = 0;

			if (TokenType != TSBXMLWSSETokenType.X509PKIPathv1)
				throw new EElXMLWSSError(729352, "Invalid value type");
			Data = SBXMLUtils.__Global.ConvertFromBase64String(this.Data);
			if (SBUtils.__Global.Length(Data) == 0)
				return;
			__cert = new TElX509Certificate(null);
			tag = SBASN1Tree.TElASN1ConstrainedTag.CreateInstance();
			try
			{
				// The decoded buffer must parse to exactly one top-level field of tag 0x30, whose
				// children are taken as the certificates. Anything else adds nothing.
				if (tag.LoadFromBufferSingle(Data) != -1 && tag.Count == 1 &&
					tag.GetField(0).CheckType(0x30, true))
				{
					cont = tag.GetField(0) as TElASN1ConstrainedTag;
					for (i = 0; i <= cont.Count - 1; ++i)
					{
						// Each child is re-encoded into the reused Data buffer with the same
						// size-then-fill pair of calls, then loaded as a certificate.
						size = 0;
						try
						{
							SBUtils.__Global.SetLength(ref Data, size);
							cont.GetField(i).SaveToBuffer(ref Data, ref size);
							SBUtils.__Global.SetLength(ref Data, size);
							cont.GetField(i).SaveToBuffer(ref Data, ref size);
							__cert.LoadFromBuffer(Data);
							CertStorage.Add(__cert, true);
						}
						catch (Exception E)
						{
							if (SBBaseClasses.__Global.DefaultExceptionHandler(E, ""))
								throw;
						}
					}
				}
			}
			finally
			{
				// The parsed tree, the single certificate object reused for every child, and the
				// buffer are released on every exit path, including a rethrown exception.
				object obj = tag;
				SBUtils.__Global.FreeAndNil(ref obj);
				obj = __cert;
				SBUtils.__Global.FreeAndNil(ref obj);
				SBUtils.__Global.ReleaseArray(ref Data);
			}
		}
		#endregion
		
	}
}
