// The public-key (certificate) security handler exists in no file of the repo; written from its callers (the
// unit's own __Global, its error classes, Core/CommonHelpers.cs (handler registration), the PDF engines). Encryption
// (ISO 32000 7.6.5): each recipient group is one CMS EnvelopedData (SBMessages' TElMessageEncryptor) of the 20-byte seed
// and the group's permissions (4 bytes, high byte first) for the group's certificates, written into /Recipients: of the
// encryption dictionary (adbe.pkcs7.s4, RC4 without crypt filters) or of the StdCF crypt filter (adbe.pkcs7.s5, AES).
// The file key is SHA-1 (SHA-256 for AES-256) over the seed, the recipients' DER and, without metadata encryption under
// s5, four 0xFF bytes. Decryption opens the envelope with a certificate of CertStorage and its private key (the message
// decryptor's key transport and content steps). Objects are encrypted by the password handler's RC4/AES code.
// Its signing half (CMS signatures over the signed byte ranges) is TElPDFPublicKeySecurityHandler.Signing.cs. Replaces
// TElPDFPublicKeySecurityHandler.Declarations.cs.
using System.Collections.Generic;
using System.IO;
using SBPDFCore;

namespace SBPDFSecurity
{
	public enum TSBPDFPublicKeySignatureType { pstPKCS7SHA1, pstPKCS1SHA1, pstX509RSASHA1 }

	public class EElPDFPublicKeySecurityHandlerError : Pdf.EElPDFSecurityHandlerError
	{
		public EElPDFPublicKeySecurityHandlerError() : base(__Global.SPDFUnsupportedFeature) { }
	}

	public partial class TElPDFPublicKeySecurityHandler : Pdf.TElPDFSecurityHandler
	{
		public new class MetaClass : Pdf.TElPDFSecurityHandler.MetaClass
		{
			public static readonly MetaClass Instance = new MetaClass();
			public override object @new() { return new TElPDFPublicKeySecurityHandler(); }
		}

		protected internal List<TElPDFPublicKeyRecipientGroup> FGroups = new List<TElPDFPublicKeyRecipientGroup>();
		// The password handler's object encryption, holding the file key.
		protected internal TElPDFPasswordSecurityHandler FCipher;

		public override Pdf.TElPDFSecurityHandler.MetaClass GetMetaClass() { return MetaClass.Instance; }

		public override string GetName() { return "Adobe.PubSec"; }

		public override bool IsEncryptionHandler() { return true; }

		// Not for the PAdES signature handler deriving from this one.
		public override bool IsEncryptionFormatSupported(string SubFilter)
		{
			return IsEncryptionHandler() && (SubFilter == "adbe.pkcs7.s4" || SubFilter == "adbe.pkcs7.s5");
		}

		public int AddRecipientGroup()
		{
			FGroups.Add(new TElPDFPublicKeyRecipientGroup());
			return FGroups.Count - 1;
		}

		public TElPDFPublicKeyRecipientGroup this[int Index]
		{
			get { return FGroups[Index]; }
		}

		public int RecipientGroupCount
		{
			get { return FGroups.Count; }
		}

		public override void InitializeEncryption(TElPDFFile PDFFile)
		{
			base.InitializeEncryption(PDFFile);
			CryptMethodName(FStreamEncryptionAlgorithm, 0);
			if (FStreamEncryptionAlgorithm != AlgorithmRC4 || FStreamEncryptionKeyBits <= 0)
				FStreamEncryptionKeyBits = FStreamEncryptionAlgorithm == SBConstants.__Global.SB_ALGORITHM_CNT_AES256 ? 256 : 128;
			FStringEncryptionAlgorithm = FStreamEncryptionAlgorithm;
			FStringEncryptionKeyBits = FStreamEncryptionKeyBits;
			FSubFilter = FStreamEncryptionAlgorithm == AlgorithmRC4 ? "adbe.pkcs7.s4" : "adbe.pkcs7.s5";
			byte[] seed = TElPDFPasswordSecurityHandler.Random(20);
			foreach (TElPDFPublicKeyRecipientGroup g in FGroups)
				g.Envelope(seed, Bits(g.Permissions).PermissionsToP());
			Cipher(seed);
		}

		// The password handler's /P bits (revision 4) of a group's permissions.
		protected internal static TElPDFPasswordSecurityHandler Bits(SBPDFUtils.TElPDFPermissions Permissions)
		{
			TElPDFPasswordSecurityHandler c = new TElPDFPasswordSecurityHandler();
			c.FRevisionNumber = 4;
			c.FPermissions = Permissions;
			return c;
		}

		// The cipher of the file key from the seed.
		protected internal void Cipher(byte[] Seed)
		{
			bool aes256 = FStreamEncryptionAlgorithm == SBConstants.__Global.SB_ALGORITHM_CNT_AES256;
			TElPDFPasswordSecurityHandler c = new TElPDFPasswordSecurityHandler();
			c.FRevisionNumber = aes256 ? 5 : 4;
			byte[] all = Seed;
			foreach (TElPDFPublicKeyRecipientGroup g in FGroups)
				all = TElPDFPasswordSecurityHandler.Concat(all, g.FData, new byte[0]);
			if (!FEncryptMetadata && FSubFilter == "adbe.pkcs7.s5")
				all = TElPDFPasswordSecurityHandler.Concat(all, new byte[] { 0xFF, 0xFF, 0xFF, 0xFF }, new byte[0]);
			c.FKey = TElPDFPasswordSecurityHandler.Sub(SBHashFunction.TElHashFunction.Hash(aes256 ? SBConstants.__Global.SB_ALGORITHM_DGST_SHA256 : SBConstants.__Global.SB_ALGORITHM_DGST_SHA1, all, 0, all.Length), 0, FStreamEncryptionKeyBits / 8);
			c.FStreamEncryptionAlgorithm = FStreamEncryptionAlgorithm;
			c.FStringEncryptionAlgorithm = FStringEncryptionAlgorithm;
			c.FStreamEncryptionKeyBits = FStreamEncryptionKeyBits;
			c.FStringEncryptionKeyBits = FStringEncryptionKeyBits;
			c.FEncryptMetadata = FEncryptMetadata;
			FCipher = c;
		}

		public override void SaveBaseEncryptionProps(TElPDFDictionary Dictionary)
		{
			base.SaveBaseEncryptionProps(Dictionary);
			TElPDFArray rec = new TElPDFArray(Dictionary.FFile);
			foreach (TElPDFPublicKeyRecipientGroup g in FGroups)
			{
				TElPDFString s = new TElPDFString(Dictionary.FFile);
				s.BinaryValue = g.FData;
				s.Encoding = TPDFStringEncoding.seHexadecimal;
				rec.Add(s);
			}
			TElPDFDictionary cf = Unwrap(Dictionary.GetItemByName("CF")) as TElPDFDictionary;
			(cf == null ? Dictionary : (TElPDFDictionary)cf.GetItemByName("StdCF")).SetItemByName("Recipients", rec);
		}

		/// <summary>Reads /Recipients, of the dictionary or else of its StmF crypt filter.</summary>
		public override void LoadCustomEncryptionProps(TElPDFDictionary Dictionary)
		{
			FGroups.Clear();
			FCipher = null;
			TElPDFArray rec = Unwrap(Dictionary.GetItemByName("Recipients")) as TElPDFArray;
			TElPDFDictionary cf = Unwrap(Dictionary.GetItemByName("CF")) as TElPDFDictionary;
			if (rec == null && cf != null)
			{
				TElPDFDictionary f = Unwrap(cf.GetItemByName(SBPDFCore.__Global.GetNameObjectFromDictionary(Dictionary, "StmF", "Identity", false))) as TElPDFDictionary;
				rec = f == null ? null : Unwrap(f.GetItemByName("Recipients")) as TElPDFArray;
			}
			for (int i = 0; rec != null && i < rec.Count; i++)
			{
				TElPDFPublicKeyRecipientGroup g = new TElPDFPublicKeyRecipientGroup();
				g.FData = ((TElPDFString)Unwrap(rec[i])).BinaryValue;
				if (g.FMessage.LoadFromBuffer(g.FData) != 0 || g.FMessage.ContentType != SBPKCS7.TSBPKCS7ContentType.ctEnvelopedData)
					throw new Pdf.EElPDFSecurityHandlerError(__Global.SPDFInvalidPKCS7Data);
				FGroups.Add(g);
			}
		}

		public override void EncryptObject(TElPDFObject Obj)
		{
			FCipher.Crypt(Obj, true);
		}

		/// <summary>The first envelope that a certificate of CertStorage (with its private key) opens gives the seed and
		/// its group's permissions.</summary>
		public override void DecryptObject(TElPDFObject Obj)
		{
			SBMessages.TElMessageDecryptor d = FCipher == null ? new SBMessages.TElMessageDecryptor(null) : null;
			for (int i = 0; FCipher == null && i < FGroups.Count; i++)
				for (int j = 0; FCipher == null && CertStorage != null && j < CertStorage.Count; j++)
					for (int k = 0; FCipher == null && k < FGroups[i].RecipientInfoCount; k++)
					{
						byte[] cek = null, plain = new byte[64];
						int size = plain.Length;
						if (CertStorage[j].PrivateKeyExists && FGroups[i].RecipientInfoMatch(k, CertStorage[j])
							&& d.DecryptKey(CertStorage[j], FGroups[i].FMessage.EnvelopedData[k], ref cek)
							&& d.DecryptContent(FGroups[i].FMessage.EnvelopedData.EncryptedContent, new byte[0], cek, null, new byte[0], ref plain, ref size, null) && size >= 24)
						{
							Bits(FGroups[i].Permissions).PToPermissions(plain[20] << 24 | plain[21] << 16 | plain[22] << 8 | plain[23]);
							Cipher(TElPDFPasswordSecurityHandler.Sub(plain, 0, 20));
						}
					}
			if (FCipher == null)
				throw new Pdf.EElPDFSecurityHandlerError(__Global.SPDFNoCertificateForEncryptionFound);
			FCipher.Crypt(Obj, false);
		}
	}

	public class TElPDFPublicKeyRecipientGroup : SBBaseClasses.TSBDisposableBase
	{
		public SBPDFUtils.TElPDFPermissions Permissions = new SBPDFUtils.TElPDFPermissions();
		protected internal SBCustomCertStorage.TElMemoryCertStorage FCertificates = new SBCustomCertStorage.TElMemoryCertStorage();
		// The group's EnvelopedData as written into /Recipients, and as read from there.
		protected internal byte[] FData = new byte[0];
		protected internal SBPKCS7.TElPKCS7Message FMessage = new SBPKCS7.TElPKCS7Message();

		public void AddRecipient(SBX509.TElX509Certificate Certificate)
		{
			FCertificates.Add(Certificate, false);
		}

		protected internal void Envelope(byte[] Seed, int P)
		{
			SBMessages.TElMessageEncryptor e = new SBMessages.TElMessageEncryptor(null);
			e.CertStorage = FCertificates;
			MemoryStream ms = new MemoryStream();
			byte[] data = TElPDFPasswordSecurityHandler.Concat(Seed, new byte[] { (byte)(P >> 24), (byte)(P >> 16), (byte)(P >> 8), (byte)P }, new byte[0]);
			if (e.Encrypt(new MemoryStream(data), ms) != 0)
				throw new Pdf.EElPDFSecurityHandlerError(__Global.SPDFNoCertificateForEncryptionFound);
			FData = ms.ToArray();
		}

		public int RecipientInfoCount
		{
			get { return FMessage.ContentType == SBPKCS7.TSBPKCS7ContentType.ctEnvelopedData ? FMessage.EnvelopedData.RecipientCount : 0; }
		}

		public SBPKCS7Utils.TElPKCS7Issuer get_RecipientInfos(int Index)
		{
			return FMessage.EnvelopedData[Index].Issuer;
		}

		public bool RecipientInfoMatch(int Index, SBX509.TElX509Certificate Certificate)
		{
			return SBMessages.__Global.CertCorrespondsToIssuer(Certificate, get_RecipientInfos(Index));
		}
	}
}
