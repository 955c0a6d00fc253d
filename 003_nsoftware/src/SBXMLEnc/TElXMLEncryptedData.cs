// Written from its callers (absent from the first commit): the XML Encryption structures the first-commit
// TElXMLDecryptor, TElXMLEncProcessor and TElXMLEncryptedKey work on (EncryptedData / EncryptedKey with their
// EncryptionMethod, KeyInfo and CipherData), each read from and written to its element; the names the units give the
// data-type, encryption-method and key-encryption codes (the values of SBXMLSec's xedt*/xem*/xet*/xkt*/xwm* codes); and
// TElXMLEncryptor, written from the XML encryptor engine's calls (Core/XmlEncryptor.cs): it encrypts an element, an
// element's content or binary data with the symmetric key data it is given (CBC: the IV first, then the cipher text, as
// the decryptor reads it; GCM: the 12-byte nonce first). With EncryptKey, the key goes in an EncryptedKey inside KeyInfo:
// RSA key transport (rsa-1_5 or rsa-oaep-mgf1p, over SBRSA) for the key encryption key data's RSA key, or the RFC 3394
// AES key wrap (kw-aes128/192/256) with its symmetric key; the other key wraps (3DES, Camellia, SEED) raise "unsupported
// key encryption".
using System;
using SBXMLCore;
using SBXMLSec;
using SBXMLDefs;

namespace SBXMLEnc
{
	public static class TSBXMLDataType
	{
		public const short xdtElement = SBXMLSec.__Global.xedtElement;
		public const short xdtContent = SBXMLSec.__Global.xedtContent;
		public const short xdtBinary = SBXMLSec.__Global.xedtExternal;
	}

	public static class TSBXMLEncryptionMethod
	{
		public const short xem3DES = SBXMLSec.__Global.xem3DES;
		public const short xemAES = SBXMLSec.__Global.xemAES;
		public const short xemCamellia = SBXMLSec.__Global.xemCamellia;
		public const short xemDES = SBXMLSec.__Global.xemDES;
		public const short xemArcfour = SBXMLSec.__Global.xemRC4;
		public const short xemSEED = SBXMLSec.__Global.xemSEED;
		public const short xemAESGCM = SBXMLSec.__Global.xemAES_GCM;
	}

	public static class TSBXMLKeyEncryptionType
	{
		public const short xketRSA = SBXMLSec.__Global.xetKeyTransport;
		public const short xketAES = SBXMLSec.__Global.xetKeyWrap;
	}

	public static class TSBXMLKeyTransportMethod
	{
		public const short xktmPKCS1v1_5 = SBXMLSec.__Global.xktRSA15;
		public const short xktmOAEP = SBXMLSec.__Global.xktRSAOAEP;
	}

	public static class TSBXMLKeyWrapMethod
	{
		public const short xkw3DES = SBXMLSec.__Global.xwm3DES;
		public const short xkwAES128 = SBXMLSec.__Global.xwmAES128;
		public const short xkwAES192 = SBXMLSec.__Global.xwmAES192;
		public const short xkwAES256 = SBXMLSec.__Global.xwmAES256;
		public const short xkwCamellia128 = SBXMLSec.__Global.xwmCamellia128;
		public const short xkwCamellia192 = SBXMLSec.__Global.xwmCamellia192;
		public const short xkwCamellia256 = SBXMLSec.__Global.xwmCamellia256;
		public const short xkwSEED128 = SBXMLSec.__Global.xwmSEED;
	}

	// A CipherReference: the cipher value comes from its URI (resolving references is not supported: CipherValue
	// stays empty).
	public class TElXMLCipherReference : SBBaseClasses.TSBDisposableBase
	{
		public string URI = "";
		public byte[] CipherValue = new byte[0];
	}

	public class TElXMLCipherData : SBBaseClasses.TSBDisposableBase
	{
		public byte[] CipherValue = new byte[0];
		protected internal TElXMLCipherReference FCipherReference;

		public TElXMLCipherReference CipherReference
		{
			get
			{
				if (FCipherReference == null)
					FCipherReference = new TElXMLCipherReference();
				return FCipherReference;
			}
		}

		public void LoadFromXML(TElXMLDOMElement Element)
		{
			CipherValue = new byte[0];
			FCipherReference = null;
			TElXMLDOMElement v = SBXMLSec.__Global.FindChildElementEnc(Element, "CipherValue");
			if (v != null)
				CipherValue = SBXMLUtils.__Global.ConvertFromBase64String(SBXMLUtils.__Global.GetStrictTextFromXMLElement(v));
			TElXMLDOMElement r = SBXMLSec.__Global.FindChildElementEnc(Element, "CipherReference");
			if (r != null)
				CipherReference.URI = r["URI"];
		}

		public TElXMLDOMElement SaveToXML(TElXMLDOMDocument Document, TElXMLCustomFormatter Formatter)
		{
			TElXMLDOMElement Result = Document.CreateElementNS("http://www.w3.org/2001/04/xmlenc#", "CipherData");
			TElXMLDOMElement v = Document.CreateElementNS("http://www.w3.org/2001/04/xmlenc#", "CipherValue");
			TElXMLCustomFormatter.AppendElementWithText(Formatter, Result, v, SBXMLUtils.__Global.ConvertToBase64String(CipherValue), 1);
			return Result;
		}
	}

	public class TElXMLEncryptedType : TElXMLCustomElement
	{
		protected internal string FName = "EncryptedData";
		public string ID = "";
		public string DataType = "";
		public string MimeType = "";
		public string Encoding = "";
		public TElXMLEncryptionMethodType EncryptionMethod = new TElXMLEncryptionMethodType();
		public TElXMLKeyInfo KeyInfo = new TElXMLKeyInfo();
		public TElXMLCipherData CipherData = new TElXMLCipherData();
		public SBCryptoProv.TElCustomCryptoProviderManager CryptoProviderManager;

		public override void Clear()
		{
			base.Clear();
			ID = DataType = MimeType = Encoding = "";
			EncryptionMethod.Clear();
			KeyInfo.Clear();
			CipherData = new TElXMLCipherData();
		}

		public virtual bool IsEmpty()
		{
			return EncryptionMethod.IsEmpty() && KeyInfo.IsEmpty() && CipherData.CipherValue.Length == 0 && DataType.Length == 0;
		}

		public override void LoadFromXML(TElXMLDOMElement Element)
		{
			Clear();
			if (Element == null)
				throw new EElXMLEncryptedDataStructureError(725003, "No XML element available.");
			if (Element.LocalName != FName)
				throw new EElXMLEncryptedDataStructureError(725009, "Invalid XML element.");
			FXMLElement = Element;
			ID = Element["Id"];
			DataType = Element["Type"];
			MimeType = Element["MimeType"];
			Encoding = Element["Encoding"];
			TElXMLDOMElement e = SBXMLSec.__Global.FindChildElementEnc(Element, "EncryptionMethod");
			if (e != null)
				EncryptionMethod.LoadFromXML(e);
			e = SBXMLSec.__Global.FindChildElementSig(Element, "KeyInfo");
			if (e != null)
				LoadKeyInfo(e);
			e = SBXMLSec.__Global.FindChildElementEnc(Element, "CipherData");
			if (e == null)
				throw new EElXMLEncryptedDataStructureError(725010, "XML element '{0}' not found.", "CipherData");
			CipherData.LoadFromXML(e);
		}

		protected internal virtual void LoadKeyInfo(TElXMLDOMElement Element)
		{
			KeyInfo.LoadFromXML(Element);
		}

		public override TElXMLDOMElement SaveToXML(TElXMLDOMDocument Document, TElXMLCustomFormatter Formatter)
		{
			TElXMLDOMElement Result = Document.CreateElementNS("http://www.w3.org/2001/04/xmlenc#", FName);
			if (ID.Length > 0) Result["Id"] = ID;
			if (DataType.Length > 0) Result["Type"] = DataType;
			if (MimeType.Length > 0) Result["MimeType"] = MimeType;
			if (Encoding.Length > 0) Result["Encoding"] = Encoding;
			FXMLElement = Result;
			if (!EncryptionMethod.IsEmpty())
				TElXMLCustomFormatter.AppendElement(Formatter, Result, EncryptionMethod, Document);
			SaveKeyInfo(Result, Document, Formatter);
			TElXMLCustomFormatter.AppendElement(Formatter, Result, CipherData.SaveToXML(Document, Formatter));
			return Result;
		}

		protected internal virtual void SaveKeyInfo(TElXMLDOMElement Parent, TElXMLDOMDocument Document, TElXMLCustomFormatter Formatter)
		{
			if (!KeyInfo.IsEmpty())
			{
				TElXMLDOMElement ki = KeyInfo.SaveToXML(Document, Formatter);
				TElXMLCustomFormatter.AppendElement(Formatter, Parent, ki);
			}
		}
	}

	public class TElXMLEncryptedData : TElXMLEncryptedType
	{
		protected internal TElXMLEncryptedKey FEncryptedKey;
		public string EncryptionPrefix = "";
		public string SignaturePrefix = "";

		public TElXMLEncryptedKey EncryptedKey
		{
			get
			{
				if (FEncryptedKey == null)
					FEncryptedKey = new TElXMLEncryptedKey();
				return FEncryptedKey;
			}
		}

		// An EncryptedKey inside KeyInfo is the data's encrypted key.
		protected internal override void LoadKeyInfo(TElXMLDOMElement Element)
		{
			base.LoadKeyInfo(Element);
			TElXMLDOMElement ek = SBXMLSec.__Global.FindChildElementEnc(Element, "EncryptedKey");
			if (ek != null)
				EncryptedKey.LoadFromXML(ek);
		}

		protected internal override void SaveKeyInfo(TElXMLDOMElement Parent, TElXMLDOMDocument Document, TElXMLCustomFormatter Formatter)
		{
			if (FEncryptedKey == null || FEncryptedKey.IsEmpty())
			{
				base.SaveKeyInfo(Parent, Document, Formatter);
				return;
			}
			TElXMLDOMElement ki = KeyInfo.SaveToXML(Document, Formatter);
			TElXMLCustomFormatter.AppendElement(Formatter, ki, FEncryptedKey, Document);
			TElXMLCustomFormatter.AppendElement(Formatter, Parent, ki);
		}
	}

	public class TElXMLEncryptor : TElXMLEncProcessor
	{
		public TElXMLEncryptor(SBBaseClasses.Component AOwner) : base(AOwner)
		{
		}

		// The formatting hooks of the element writer; Save writes without a formatter, so they are held only.
		public event SBXMLSec.TSBXMLFormatTextEvent OnFormatText;
		public event SBXMLSec.TSBXMLFormatElementEvent OnFormatElement;

		public short EncryptionMethod
		{
			get { return FEncryptionMethod; }
			set { FEncryptionMethod = value; }
		}

		public short EncryptedDataType
		{
			get { return FEncryptedDataType; }
			set { FEncryptedDataType = value; }
		}

		public bool EncryptKey
		{
			get { return FEncryptKey; }
			set { FEncryptKey = value; }
		}

		public short KeyEncryptionType
		{
			get { return FKeyEncryptionType; }
			set { FKeyEncryptionType = value; }
		}

		public short KeyTransportMethod
		{
			get { return FKeyTransportMethod; }
			set { FKeyTransportMethod = value; }
		}

		public short KeyWrapMethod
		{
			get { return FKeyWrapMethod; }
			set { FKeyWrapMethod = value; }
		}

		public string MimeType
		{
			get { return FMIMEType; }
			set { FMIMEType = value ?? ""; }
		}

		static string AlgorithmURI(short Method, int KeySize)
		{
			switch (Method)
			{
				case TSBXMLEncryptionMethod.xem3DES: return "http://www.w3.org/2001/04/xmlenc#tripledes-cbc";
				case TSBXMLEncryptionMethod.xemAES: return "http://www.w3.org/2001/04/xmlenc#aes" + (KeySize * 8) + "-cbc";
				case TSBXMLEncryptionMethod.xemAESGCM: return "http://www.w3.org/2009/xmlenc11#aes" + (KeySize * 8) + "-gcm";
				case TSBXMLEncryptionMethod.xemCamellia: return "http://www.w3.org/2001/04/xmldsig-more#camellia" + (KeySize * 8) + "-cbc";
				case TSBXMLEncryptionMethod.xemDES: return "http://www.w3.org/2001/04/xmlenc#des-cbc";
				case TSBXMLEncryptionMethod.xemArcfour: return "http://www.w3.org/2001/04/xmldsig-more#arcfour";
				case TSBXMLEncryptionMethod.xemSEED: return "http://www.w3.org/2007/05/xmldsig-more#seed128-cbc";
			}
			throw new EElXMLEncryptionError(726029, "The encryption method is incorrect.");
		}

		// Data encrypted with the key data's symmetric key: the IV (or GCM nonce) followed by the cipher text.
		protected internal byte[] EncryptData(byte[] Data, SBSymmetricCrypto.TElSymmetricKeyMaterial KeyMaterial, short AMethod)
		{
			SBSymmetricCrypto.TElSymmetricCrypto crypto = GetSymmetricCrypto(AMethod, LengthOf(KeyMaterial.Key));
			try
			{
				byte[] iv = null;
				if (!crypto.IsStreamCipher)
				{
					iv = new byte[AMethod == TSBXMLEncryptionMethod.xemAESGCM ? 12 : crypto.BlockSize];
					SBRandom.__Global.SBRndGenerate(iv, 0, iv.Length);
					if (AMethod == TSBXMLEncryptionMethod.xemAESGCM)
						crypto.Nonce = iv;
					else
						KeyMaterial.IV = iv;
				}
				else
					iv = new byte[0];
				crypto.KeyMaterial = KeyMaterial;
				byte[] output = null;
				int size = 0;
				if (AMethod == TSBXMLEncryptionMethod.xemAESGCM)
				{
					crypto.EncryptAEAD(new byte[0], 0, 0, Data, 0, LengthOf(Data), ref output, 0, ref size);
					SBUtils.__Global.SetLength(ref output, size);
					crypto.EncryptAEAD(new byte[0], 0, 0, Data, 0, LengthOf(Data), ref output, 0, ref size);
				}
				else
				{
					crypto.Encrypt(Data, 0, LengthOf(Data), ref output, 0, ref size);
					SBUtils.__Global.SetLength(ref output, size);
					crypto.Encrypt(Data, 0, LengthOf(Data), ref output, 0, ref size);
				}
				byte[] Result = new byte[iv.Length + size];
				Array.Copy(iv, Result, iv.Length);
				Array.Copy(output, 0, Result, iv.Length, size);
				return Result;
			}
			finally
			{
				crypto.Free();
			}
		}

		void FillEncryptedData(byte[] Data)
		{
			TElXMLKeyInfoSymmetricData key = FKeyData as TElXMLKeyInfoSymmetricData;
			if (key == null)
				throw new EElXMLEncryptionError(726026, "No Key Encryption Key (KEK) data available");
			TElXMLEncryptedData ed = EncryptedData;
			ed.Clear();
			ed.DataType = FEncryptedDataType == TSBXMLDataType.xdtElement ? "http://www.w3.org/2001/04/xmlenc#Element"
				: (FEncryptedDataType == TSBXMLDataType.xdtContent ? "http://www.w3.org/2001/04/xmlenc#Content" : "");
			if (FEncryptedDataType == TSBXMLDataType.xdtBinary)
				ed.MimeType = FMIMEType;
			ed.EncryptionMethod.FAlgorithm = AlgorithmURI(FEncryptionMethod, LengthOf(key.Key.Key));
			ed.CipherData.CipherValue = EncryptData(Data, key.Key, FEncryptionMethod);
			if (FEncryptKey)
				EncryptSessionKey(ed.EncryptedKey, key.Key.Key);
			else
				ed.KeyInfo.KeyName = FKeyName;
		}

		// The session key encrypted for the key encryption key data (the decryptor's counterpart).
		void EncryptSessionKey(TElXMLEncryptedKey EncryptedKey, byte[] Key)
		{
			EncryptedKey.Clear();
			EncryptedKey.KeyInfo.KeyName = FKeyName;
			if (FKeyEncryptionType == TSBXMLKeyEncryptionType.xketRSA)
			{
				UpdateRSAKeyMaterial(false);
				if (FRSAKeyMaterial == null)
					throw new EElXMLEncryptionError(726026, "No Key Encryption Key (KEK) data available");
				byte[] m = FRSAKeyMaterial.PublicModulus, e = FRSAKeyMaterial.PublicExponent, label = SBUtils.__Global.BytesOfString(FRSAKeyMaterial.StrLabel);
				byte[] output = new byte[LengthOf(m)];
				int size = output.Length;
				bool oaep = FKeyTransportMethod == TSBXMLKeyTransportMethod.xktmOAEP;
				if (oaep ? !SBRSA.__Global.EncryptOAEP(Key, 0, LengthOf(Key), m, 0, LengthOf(m), e, 0, LengthOf(e), label, 0, LengthOf(label), FRSAKeyMaterial.HashAlgorithm, output, 0, ref size)
					: !SBRSA.__Global.Encrypt(Key, m, e, ref output, ref size))
					throw new EElXMLEncryptionError(726038, "Unable to encrypt the key with the Key Encryption Key (KEK).");
				SBUtils.__Global.SetLength(ref output, size);
				EncryptedKey.CipherData.CipherValue = output;
				EncryptedKey.EncryptionMethod.FAlgorithm = oaep ? "http://www.w3.org/2001/04/xmlenc#rsa-oaep-mgf1p" : "http://www.w3.org/2001/04/xmlenc#rsa-1_5";
				if (oaep)
				{
					EncryptedKey.EncryptionMethod.FDigestMethod = SBXMLSec.__Global.DigestMethodToURI(SBXMLSec.__Global.HashAlgorithmToDigestMethod(FRSAKeyMaterial.HashAlgorithm));
					EncryptedKey.EncryptionMethod.FOAEPparams = label;
				}
				return;
			}
			TElXMLKeyInfoSymmetricData kek = FKCKeyData as TElXMLKeyInfoSymmetricData;
			if (kek == null)
				throw new EElXMLEncryptionError(726026, "No Key Encryption Key (KEK) data available");
			if (FKeyWrapMethod < TSBXMLKeyWrapMethod.xkwAES128 || FKeyWrapMethod > TSBXMLKeyWrapMethod.xkwAES256)
				throw new EElXMLEncryptionError(726031, "Unsupported Key Encryption Key (KEK) type");
			if (LengthOf(kek.Key.Key) != 8 + 8 * FKeyWrapMethod)
				throw new EElXMLEncryptionError(726028, "The Key Wrap method is incorrect for the current Key Encryption Key (KEK).");
			EncryptedKey.EncryptionMethod.FAlgorithm = "http://www.w3.org/2001/04/xmlenc#kw-aes" + (64 + 64 * FKeyWrapMethod);
			EncryptedKey.CipherData.CipherValue = KeyWrap(28676 + FKeyWrapMethod, Key, kek.Key.Key);
		}

		// RFC 3394 key wrap with the default IV A6A6A6A6A6A6A6A6.
		byte[] KeyWrap(int Algorithm, byte[] Key, byte[] KeyEncryptionKey)
		{
			int n = LengthOf(Key) / 8;
			SBSymmetricCrypto.TElSymmetricCrypto crypto = new SBSymmetricCrypto.TElSymmetricCrypto(Algorithm, SBSymmetricCrypto.TSBSymmetricCryptoMode.cmECB, FCryptoProviderManager, null);
			SBSymmetricCrypto.TElSymmetricKeyMaterial km = new SBSymmetricCrypto.TElSymmetricKeyMaterial(FCryptoProviderManager, null);
			try
			{
				crypto.Padding = SBSymmetricCrypto.TSBSymmetricCipherPadding.cpNone;
				km.Key = KeyEncryptionKey;
				crypto.KeyMaterial = km;
				byte[] Result = new byte[8 * (n + 1)], b = new byte[16], o = new byte[16];
				for (int k = 0; k < 8; k++)
					Result[k] = 0xA6;
				Array.Copy(Key, 0, Result, 8, 8 * n);
				for (int j = 0; j <= 5; j++)
					for (int i = 1; i <= n; i++)
					{
						Array.Copy(Result, 0, b, 0, 8);
						Array.Copy(Result, 8 * i, b, 8, 8);
						int size = 16;
						crypto.Encrypt(b, 0, 16, ref o, 0, ref size);
						long t = (long)n * j + i;
						for (int k = 0; k < 8; k++)
							Result[k] = (byte)(o[k] ^ (byte)(t >> (8 * (7 - k))));
						Array.Copy(o, 8, Result, 8 * i, 8);
					}
				return Result;
			}
			finally
			{
				crypto.Free();
				km.Free();
			}
		}

		// Encrypts binary data (data type binary).
		public void Encrypt(byte[] Data)
		{
			FillEncryptedData(Data ?? new byte[0]);
		}

		// Encrypts Node (data type element) or its content (data type content), as UTF-8 XML.
		public void Encrypt(TElXMLDOMNode Node)
		{
			string xml = FEncryptedDataType == TSBXMLDataType.xdtContent && Node is TElXMLDOMElement
				? ((TElXMLDOMElement)Node).InnerXML : Node.OuterXML;
			FillEncryptedData(SBStrUtils.__Global.StrToUTF8(xml));
		}

		// The EncryptedData element for Document.
		public TElXMLDOMElement Save(TElXMLDOMDocument Document)
		{
			return EncryptedData.SaveToXML(Document, null);
		}
	}
}
