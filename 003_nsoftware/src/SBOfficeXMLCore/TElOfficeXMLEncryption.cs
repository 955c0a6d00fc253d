using System;
using System.Collections.Generic;
using SBXMLCore;

namespace SBOfficeXMLCore
{
	/// <summary>
	/// The agile encryption descriptor of [MS-OFFCRYPTO] 2.3.4.10 (absent from the first commit, written from the agile
	/// handler and its password key encryptor): keyData, dataIntegrity and the keyEncryptors list, kept as values and
	/// read from / written to the XML DOM (binary values in base64).
	/// </summary>
	public class TElOfficeXMLEncryption : SBBaseClasses.TSBDisposableBase
	{
		public const string EncryptionNamespace = "http://schemas.microsoft.com/office/2006/encryption";
		public const string PasswordKeyEncryptorNamespace = "http://schemas.microsoft.com/office/2006/keyEncryptor/password";

		public readonly TElOfficeXMLKeyData KeyData = new TElOfficeXMLKeyData();
		public readonly TElOfficeXMLDataIntegrity DataIntegrity = new TElOfficeXMLDataIntegrity();
		public readonly List<TElOfficeXMLKeyEncryptor> KeyEncryptors = new List<TElOfficeXMLKeyEncryptor>();

		internal static string ToB64(byte[] Value) { return Convert.ToBase64String(Value ?? new byte[0]); }

		internal static byte[] FromB64(TElXMLDOMElement E, string Name) { return Convert.FromBase64String(E.GetAttribute(Name) ?? ""); }

		internal static int Int(TElXMLDOMElement E, string Name)
		{
			int Result;
			if (!int.TryParse(E.GetAttribute(Name), out Result))
				throw new SBOfficeCommon.EElOfficeReadError(733954, "Invalid {0} value", Name);
			return Result;
		}

		internal static string LocalName(TElXMLDOMNode Node)
		{
			string Name = Node.NodeName;
			int i = Name.IndexOf(':');
			return i < 0 ? Name : Name.Substring(i + 1);
		}

		internal static TElXMLDOMElement Child(TElXMLDOMNode Parent, string Name)
		{
			for (TElXMLDOMNode N = Parent.FirstChild; N != null; N = N.NextSibling)
				if (N is TElXMLDOMElement && LocalName(N) == Name)
					return (TElXMLDOMElement)N;
			throw new SBOfficeCommon.EElOfficeReadError(733954, "Element {0} not found in the encryption descriptor", Name);
		}

		public TElXMLDOMElement SaveToXML(TElXMLDOMDocument Doc)
		{
			TElXMLDOMElement Root = Doc.CreateElement("encryption");
			Root.SetAttribute("xmlns", EncryptionNamespace);
			Root.SetAttribute("xmlns:p", PasswordKeyEncryptorNamespace);
			TElXMLDOMElement E = Doc.CreateElement("keyData");
			KeyData.Save(E);
			Root.AppendChild(E);
			E = Doc.CreateElement("dataIntegrity");
			E.SetAttribute("encryptedHmacKey", ToB64(DataIntegrity.EncryptedHmacKey));
			E.SetAttribute("encryptedHmacValue", ToB64(DataIntegrity.EncryptedHmacValue));
			Root.AppendChild(E);
			TElXMLDOMElement List = Doc.CreateElement("keyEncryptors");
			foreach (TElOfficeXMLKeyEncryptor K in KeyEncryptors)
			{
				E = Doc.CreateElement("keyEncryptor");
				E.SetAttribute("uri", K.URI);
				E.AppendChild(K.SaveToXML(Doc));
				List.AppendChild(E);
			}
			Root.AppendChild(List);
			return Root;
		}

		public void LoadFromXML(TElXMLDOMElement Root)
		{
			if (Root == null || LocalName(Root) != "encryption")
				throw new SBOfficeCommon.EElOfficeReadError(733954, "Invalid encryption descriptor");
			KeyData.Load(Child(Root, "keyData"));
			TElXMLDOMElement E = Child(Root, "dataIntegrity");
			DataIntegrity.EncryptedHmacKey = FromB64(E, "encryptedHmacKey");
			DataIntegrity.EncryptedHmacValue = FromB64(E, "encryptedHmacValue");
			for (TElXMLDOMNode N = Child(Root, "keyEncryptors").FirstChild; N != null; N = N.NextSibling)
			{
				if (!(N is TElXMLDOMElement) || LocalName(N) != "keyEncryptor")
					continue;
				if (((TElXMLDOMElement)N).GetAttribute("uri") == PasswordKeyEncryptorNamespace)
				{
					TElOfficeXMLPasswordKeyEncryptor K = new TElOfficeXMLPasswordKeyEncryptor();
					K.LoadFromXML(Child(N, "encryptedKey"));
					KeyEncryptors.Add(K);
				}
			}
		}
	}

	/// <summary>The cipher parameters shared by keyData and a password key encryptor's encryptedKey.</summary>
	public class TElOfficeXMLKeyData
	{
		public int SaltSize;
		public int BlockSize;
		public int KeyBits;
		public int HashSize;
		public string CipherAlgorithm = "";
		public string CipherChaining = "";
		public string HashAlgorithm = "";
		public byte[] SaltValue;

		internal void Save(TElXMLDOMElement E)
		{
			E.SetAttribute("saltSize", SaltSize.ToString());
			E.SetAttribute("blockSize", BlockSize.ToString());
			E.SetAttribute("keyBits", KeyBits.ToString());
			E.SetAttribute("hashSize", HashSize.ToString());
			E.SetAttribute("cipherAlgorithm", CipherAlgorithm);
			E.SetAttribute("cipherChaining", CipherChaining);
			E.SetAttribute("hashAlgorithm", HashAlgorithm);
			E.SetAttribute("saltValue", TElOfficeXMLEncryption.ToB64(SaltValue));
		}

		internal void Load(TElXMLDOMElement E)
		{
			SaltSize = TElOfficeXMLEncryption.Int(E, "saltSize");
			BlockSize = TElOfficeXMLEncryption.Int(E, "blockSize");
			KeyBits = TElOfficeXMLEncryption.Int(E, "keyBits");
			HashSize = TElOfficeXMLEncryption.Int(E, "hashSize");
			CipherAlgorithm = E.GetAttribute("cipherAlgorithm");
			CipherChaining = E.GetAttribute("cipherChaining");
			HashAlgorithm = E.GetAttribute("hashAlgorithm");
			SaltValue = TElOfficeXMLEncryption.FromB64(E, "saltValue");
		}
	}

	public class TElOfficeXMLDataIntegrity
	{
		public byte[] EncryptedHmacKey;
		public byte[] EncryptedHmacValue;
	}

	/// <summary>A key encryptor entry of the descriptor, identified by its URI.</summary>
	public abstract class TElOfficeXMLKeyEncryptor
	{
		public abstract string URI { get; }

		public abstract TElXMLDOMElement SaveToXML(TElXMLDOMDocument Doc);
	}

	/// <summary>The password key encryptor (p:encryptedKey): cipher parameters, spin count and the encrypted values.</summary>
	public class TElOfficeXMLPasswordKeyEncryptor : TElOfficeXMLKeyEncryptor
	{
		public readonly TElOfficeXMLKeyData KeyData = new TElOfficeXMLKeyData();
		public int SpinCount;
		public byte[] EncryptedVerifierHashInput;
		public byte[] EncryptedVerifierHashValue;
		public byte[] EncryptedKeyValue;

		public override string URI { get { return TElOfficeXMLEncryption.PasswordKeyEncryptorNamespace; } }

		public override TElXMLDOMElement SaveToXML(TElXMLDOMDocument Doc)
		{
			TElXMLDOMElement E = Doc.CreateElement("p:encryptedKey");
			E.SetAttribute("spinCount", SpinCount.ToString());
			KeyData.Save(E);
			E.SetAttribute("encryptedVerifierHashInput", TElOfficeXMLEncryption.ToB64(EncryptedVerifierHashInput));
			E.SetAttribute("encryptedVerifierHashValue", TElOfficeXMLEncryption.ToB64(EncryptedVerifierHashValue));
			E.SetAttribute("encryptedKeyValue", TElOfficeXMLEncryption.ToB64(EncryptedKeyValue));
			return E;
		}

		public void LoadFromXML(TElXMLDOMElement E)
		{
			SpinCount = TElOfficeXMLEncryption.Int(E, "spinCount");
			KeyData.Load(E);
			EncryptedVerifierHashInput = TElOfficeXMLEncryption.FromB64(E, "encryptedVerifierHashInput");
			EncryptedVerifierHashValue = TElOfficeXMLEncryption.FromB64(E, "encryptedVerifierHashValue");
			EncryptedKeyValue = TElOfficeXMLEncryption.FromB64(E, "encryptedKeyValue");
		}
	}
}
