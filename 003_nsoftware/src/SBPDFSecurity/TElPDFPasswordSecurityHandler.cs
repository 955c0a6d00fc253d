// SBPDFSecurity's password (standard) security handler, absent from the repo: written from its callers (the PDF
// engines in Core, the document's encryption path in Pdf/*, the unit's own __Global). It implements the standard
// security handler of ISO 32000: revisions 2-4 (RC4 40-128 bits, AES-128; MD5 key derivation) and 5/6 (AES-256;
// SHA-256 and the hardened hash of revision 6), the O/U/OE/UE/Perms entries, and per-object encryption.
// RC4 runs over BouncyCastle (the built-in provider has none), hashes and AES over System.Security.Cryptography.
using System;
using System.Security.Cryptography;
using System.Text;
using SBPDFCore;

namespace SBPDFSecurity
{
	public class TElPDFPasswordSecurityHandler : Pdf.TElPDFSecurityHandler
	{
		public new class MetaClass : Pdf.TElPDFSecurityHandler.MetaClass
		{
			public static readonly MetaClass Instance = new MetaClass();
			public override object @new() { return new TElPDFPasswordSecurityHandler(); }
		}

		// The 32-byte padding string of the standard handler.
		internal static readonly byte[] PasswordPadding = {
			0x28, 0xBF, 0x4E, 0x5E, 0x4E, 0x75, 0x8A, 0x41, 0x64, 0x00, 0x4E, 0x56, 0xFF, 0xFA, 0x01, 0x08,
			0x2E, 0x2E, 0x00, 0xB6, 0xD0, 0x68, 0x3E, 0x80, 0x2F, 0x0C, 0xA9, 0xFE, 0x64, 0x53, 0x69, 0x7A };

		protected internal string FUserPassword = "";
		protected internal string FOwnerPassword = "";
		// 0 until chosen: InitializeEncryption takes it from the algorithm (6 only when set so for AES-256).
		protected internal int FRevisionNumber;
		protected internal SBPDFUtils.TElPDFPermissions FPermissions = new SBPDFUtils.TElPDFPermissions();
		protected internal int FP;
		protected internal byte[] FO = new byte[0], FU = new byte[0], FOE = new byte[0], FUE = new byte[0], FPerms = new byte[0];
		// The file encryption key, known after encryption was initialized or a password was accepted.
		protected internal byte[] FKey;

		public override Pdf.TElPDFSecurityHandler.MetaClass GetMetaClass() { return MetaClass.Instance; }

		public override string GetName() { return "Standard"; }

		public override bool IsEncryptionHandler() { return true; }

		public string UserPassword { get { return FUserPassword; } set { FUserPassword = value ?? ""; } }
		public string OwnerPassword { get { return FOwnerPassword; } set { FOwnerPassword = value ?? ""; } }
		public int RevisionNumber { get { return FRevisionNumber; } set { FRevisionNumber = value; } }
		public SBPDFUtils.TElPDFPermissions Permissions { get { return FPermissions; } }

		/// <summary>Checks UserPassword against U; when it matches, the file key is ready for decryption.</summary>
		public bool IsUserPasswordValid()
		{
			byte[] key = FRevisionNumber >= 5 ? CheckUserR6(Utf8(FUserPassword)) : CheckUserR4(Latin1(FUserPassword));
			if (key != null) FKey = key;
			return key != null;
		}

		/// <summary>Checks OwnerPassword against O (revision 2-4: by recovering the user password from O).</summary>
		public bool IsOwnerPasswordValid()
		{
			byte[] key;
			if (FRevisionNumber >= 5)
			{
				byte[] pw = Utf8(FOwnerPassword);
				key = null;
				if (FO.Length >= 48 && FU.Length >= 48 && Equal(Hash(pw, Sub(FO, 32, 8), Sub(FU, 0, 48)), FO, 32))
					key = AesNoPad(false, Hash(pw, Sub(FO, 40, 8), Sub(FU, 0, 48)), FOE, true);
			}
			else
			{
				byte[] rc4 = OwnerKey(Latin1(FOwnerPassword));
				byte[] user = Sub(FO, 0, 32);
				if (FRevisionNumber == 2)
					user = RC4(rc4, user);
				else
					for (int i = 19; i >= 0; i--)
						user = RC4(XorKey(rc4, i), user);
				key = CheckUserR4(user);
			}
			if (key != null) FKey = key;
			return key != null;
		}

		public override void InitializeEncryption(TElPDFFile PDFFile)
		{
			base.InitializeEncryption(PDFFile);
			int alg = FStreamEncryptionAlgorithm;
			if (alg == SBConstants.__Global.SB_ALGORITHM_CNT_AES256)
				FRevisionNumber = FRevisionNumber == 6 ? 6 : 5;
			else if (alg == SBConstants.__Global.SB_ALGORITHM_CNT_AES128)
				FRevisionNumber = 4;
			else if (alg == AlgorithmRC4)
			{
				if (FStreamEncryptionKeyBits <= 0) FStreamEncryptionKeyBits = 128;
				FRevisionNumber = FStreamEncryptionKeyBits <= 40 ? 2 : 3;
				if (FRevisionNumber == 2) FStreamEncryptionKeyBits = 40;
			}
			else
				throw new EElPDFPasswordSecurityHandlerError(string.Format(__Global.SFPDFUnsupportedAlgorithm, alg));
			// Strings are encrypted as streams are.
			FStringEncryptionAlgorithm = FStreamEncryptionAlgorithm;
			FStringEncryptionKeyBits = FStreamEncryptionKeyBits;
			FP = PermissionsToP();
			if (FRevisionNumber >= 5)
			{
				FKey = Random(32);
				byte[] upw = Utf8(FUserPassword), opw = Utf8(FOwnerPassword);
				byte[] uvs = Random(8), uks = Random(8);
				FU = Concat(Hash(upw, uvs, null), uvs, uks);
				FUE = AesNoPad(true, Hash(upw, uks, null), FKey, true);
				byte[] ovs = Random(8), oks = Random(8);
				FO = Concat(Hash(opw, ovs, FU), ovs, oks);
				FOE = AesNoPad(true, Hash(opw, oks, FU), FKey, true);
				byte[] perms = new byte[16];
				BitConverter.GetBytes(FP).CopyTo(perms, 0);
				perms[4] = perms[5] = perms[6] = perms[7] = 0xFF;
				perms[8] = (byte)(FEncryptMetadata ? 'T' : 'F');
				perms[9] = (byte)'a'; perms[10] = (byte)'d'; perms[11] = (byte)'b';
				Random(4).CopyTo(perms, 12);
				FPerms = AesNoPad(true, FKey, perms, false);
			}
			else
			{
				byte[] user = Latin1(FUserPassword);
				byte[] owner = FOwnerPassword.Length > 0 ? Latin1(FOwnerPassword) : user;
				byte[] rc4 = OwnerKey(owner);
				FO = RC4(rc4, Pad(user));
				if (FRevisionNumber >= 3)
					for (int i = 1; i <= 19; i++)
						FO = RC4(XorKey(rc4, i), FO);
				FKey = FileKeyR4(user);
				FU = ComputeU(FKey);
			}
		}

		public override void SaveCustomEncryptionProps(TElPDFDictionary Dictionary)
		{
			SetInt(Dictionary, "R", FRevisionNumber);
			SetString(Dictionary, "O", FO);
			SetString(Dictionary, "U", FU);
			SetInt(Dictionary, "P", FP);
			if (FRevisionNumber >= 5)
			{
				SetString(Dictionary, "OE", FOE);
				SetString(Dictionary, "UE", FUE);
				SetString(Dictionary, "Perms", FPerms);
			}
		}

		public override void LoadCustomEncryptionProps(TElPDFDictionary Dictionary)
		{
			TElPDFReal r = Unwrap(Dictionary.GetItemByName("R")) as TElPDFReal;
			if (r == null || r.IntValue < 2 || r.IntValue > 6)
				throw new EElPDFPasswordSecurityHandlerError(string.Format(__Global.SFPDFUnsupportedRevision, r == null ? 0 : r.IntValue));
			FRevisionNumber = (int)r.IntValue;
			FO = GetString(Dictionary, "O");
			FU = GetString(Dictionary, "U");
			FOE = GetString(Dictionary, "OE");
			FUE = GetString(Dictionary, "UE");
			FPerms = GetString(Dictionary, "Perms");
			TElPDFReal p = Unwrap(Dictionary.GetItemByName("P")) as TElPDFReal;
			if (p == null || FO.Length < 32 || FU.Length < 32)
				throw new EElPDFPasswordSecurityHandlerError(__Global.SPDFInvalidPasswordInfo);
			FP = unchecked((int)p.IntValue);
			PToPermissions(FP);
			TElPDFReal len = Unwrap(Dictionary.GetItemByName("Length")) as TElPDFReal;
			if (FRevisionNumber == 2)
				FStreamEncryptionKeyBits = FStringEncryptionKeyBits = 40;
			else if (len != null && FRevisionNumber == 3)
				FStreamEncryptionKeyBits = FStringEncryptionKeyBits = (int)len.IntValue;
			FKey = null;
		}

		public override void EncryptObject(TElPDFObject Obj)
		{
			Crypt(Obj, true);
		}

		public override void DecryptObject(TElPDFObject Obj)
		{
			if (FKey == null && !IsUserPasswordValid() && !IsOwnerPasswordValid())
				throw new EElPDFPasswordSecurityHandlerError("Invalid password");
			Crypt(Obj, false);
		}

		protected internal void Crypt(TElPDFObject Obj, bool Encrypt)
		{
			if (FKey == null)
				throw new EElPDFPasswordSecurityHandlerError(__Global.SPDFFailedToGenerateEncryptionKey);
			TElPDFObject holder = Obj;
			while (holder != null && !(holder is TElPDFIndirect))
				holder = holder.Parent;
			TElPDFIndirect ind = holder as TElPDFIndirect;
			// The encryption dictionary's own strings are never encrypted.
			TElPDFRef enc = ind == null || ind.FFile == null || ind.FFile.Trailer == null ? null : ind.FFile.Trailer.GetItemByName("Encrypt") as TElPDFRef;
			if (enc != null && enc.ObjNumber == ind.ObjNumber && enc.GenNumber == ind.GenNumber)
				return;
			if (Obj is TElPDFString)
			{
				TElPDFString s = (TElPDFString)Obj;
				s.BinaryValue = Transform(FStringEncryptionAlgorithm, FStringEncryptionKeyBits, ind, s.BinaryValue, Encrypt);
				s.Encoding = TPDFStringEncoding.seHexadecimal;
			}
			else if (Obj is TElPDFStream)
			{
				TElPDFStream st = (TElPDFStream)Obj;
				TElPDFName type = Unwrap(st.Dict.GetItemByName("Type")) as TElPDFName;
				// Cross-reference streams are never encrypted; metadata streams only when EncryptMetadata is on.
				if (type != null && (type.Name == "XRef" || (type.Name == "Metadata" && !FEncryptMetadata)))
					return;
				st.Stream = Transform(FStreamEncryptionAlgorithm, FStreamEncryptionKeyBits, ind, st.Stream, Encrypt);
			}
		}

		protected internal byte[] Transform(int Algorithm, int KeyBits, TElPDFIndirect Holder, byte[] Data, bool Encrypt)
		{
			if (Algorithm == AlgorithmIdentity || Data == null)
				return Data;
			bool aes = Algorithm == SBConstants.__Global.SB_ALGORITHM_CNT_AES128 || Algorithm == SBConstants.__Global.SB_ALGORITHM_CNT_AES256;
			byte[] key = FKey;
			if (FRevisionNumber < 5)
			{
				// Algorithm 1: the object key is MD5(file key, object number, generation[, "sAlT"]).
				if (Holder == null)
					throw new EElPDFPasswordSecurityHandlerError(__Global.SPDFNotBoundToDocument);
				int n = Holder.ObjNumber, g = Holder.GenNumber;
				byte[] ext = new byte[] { (byte)n, (byte)(n >> 8), (byte)(n >> 16), (byte)g, (byte)(g >> 8) };
				byte[] h = MD5(Concat(FKey, ext, aes ? new byte[] { 0x73, 0x41, 0x6C, 0x54 } : new byte[0]));
				key = Sub(h, 0, Math.Min(FKey.Length + 5, 16));
			}
			if (!aes)
				return RC4(key, Data);
			using (Aes a = Aes.Create())
			{
				a.Mode = CipherMode.CBC;
				a.Padding = PaddingMode.PKCS7;
				a.Key = key;
				if (Encrypt)
				{
					a.IV = Random(16);
					using (ICryptoTransform t = a.CreateEncryptor())
						return Concat(a.IV, t.TransformFinalBlock(Data, 0, Data.Length), new byte[0]);
				}
				if (Data.Length < 32 || Data.Length % 16 != 0)
					return new byte[0];
				a.IV = Sub(Data, 0, 16);
				using (ICryptoTransform t = a.CreateDecryptor())
					return t.TransformFinalBlock(Data, 16, Data.Length - 16);
			}
		}

		// Revisions 2-4.
		protected internal int KeyLength { get { return FRevisionNumber == 2 ? 5 : (FRevisionNumber == 4 && FStreamEncryptionAlgorithm != AlgorithmRC4 ? 16 : Math.Max(5, FStreamEncryptionKeyBits / 8)); } }

		protected internal byte[] FileKeyR4(byte[] Password)
		{
			byte[] tail = FRevisionNumber >= 4 && !FEncryptMetadata ? new byte[] { 0xFF, 0xFF, 0xFF, 0xFF } : new byte[0];
			byte[] h = MD5(Concat(Concat(Pad(Password), Sub(FO, 0, 32), BitConverter.GetBytes(FP)), FDocumentID, tail));
			int n = KeyLength;
			if (FRevisionNumber >= 3)
				for (int i = 0; i < 50; i++)
					h = MD5(Sub(h, 0, n));
			return Sub(h, 0, n);
		}

		protected internal byte[] ComputeU(byte[] Key)
		{
			if (FRevisionNumber == 2)
				return RC4(Key, PasswordPadding);
			byte[] c = RC4(Key, MD5(Concat(PasswordPadding, FDocumentID, new byte[0])));
			for (int i = 1; i <= 19; i++)
				c = RC4(XorKey(Key, i), c);
			return Concat(c, new byte[16], new byte[0]);
		}

		protected internal byte[] CheckUserR4(byte[] Password)
		{
			byte[] key = FileKeyR4(Password);
			byte[] u = ComputeU(key);
			return Equal(u, FU, FRevisionNumber == 2 ? 32 : 16) ? key : null;
		}

		protected internal byte[] OwnerKey(byte[] Owner)
		{
			byte[] h = MD5(Pad(Owner));
			if (FRevisionNumber >= 3)
				for (int i = 0; i < 50; i++)
					h = MD5(h);
			return Sub(h, 0, KeyLength);
		}

		// Revisions 5 and 6.
		protected internal byte[] CheckUserR6(byte[] Password)
		{
			if (FU.Length < 48 || !Equal(Hash(Password, Sub(FU, 32, 8), null), FU, 32))
				return null;
			return AesNoPad(false, Hash(Password, Sub(FU, 40, 8), null), FUE, true);
		}

		/// <summary>Revision 5: SHA-256 of password, salt and user data; revision 6: the hardened hash (ISO 32000-2 7.6.4.3.4).</summary>
		protected internal byte[] Hash(byte[] Password, byte[] Salt, byte[] UserData)
		{
			byte[] ud = UserData ?? new byte[0];
			byte[] k;
			using (SHA256 sha = SHA256.Create())
				k = sha.ComputeHash(Concat(Password, Salt, ud));
			if (FRevisionNumber < 6)
				return k;
			for (int i = 0; ; )
			{
				byte[] one = Concat(Password, k, ud);
				byte[] k1 = new byte[one.Length * 64];
				for (int j = 0; j < 64; j++) one.CopyTo(k1, j * one.Length);
				byte[] e;
				using (Aes a = Aes.Create())
				{
					a.Mode = CipherMode.CBC;
					a.Padding = PaddingMode.None;
					a.Key = Sub(k, 0, 16);
					a.IV = Sub(k, 16, 16);
					using (ICryptoTransform t = a.CreateEncryptor())
						e = t.TransformFinalBlock(k1, 0, k1.Length);
				}
				int sum = 0;
				for (int j = 0; j < 16; j++) sum += e[j];
				using (HashAlgorithm h = sum % 3 == 0 ? (HashAlgorithm)SHA256.Create() : sum % 3 == 1 ? (HashAlgorithm)SHA384.Create() : SHA512.Create())
					k = h.ComputeHash(e);
				i++;
				if (i >= 64 && e[e.Length - 1] <= i - 32)
					break;
			}
			return Sub(k, 0, 32);
		}

		/// <summary>AES-256 without padding: CBC with a zero IV (the UE/OE keys) or ECB (Perms).</summary>
		protected internal static byte[] AesNoPad(bool Encrypt, byte[] Key, byte[] Data, bool Cbc)
		{
			if (Data == null || Data.Length == 0 || Data.Length % 16 != 0)
				throw new EElPDFPasswordSecurityHandlerError(__Global.SPDFInvalidPasswordInfo);
			using (Aes a = Aes.Create())
			{
				a.Mode = Cbc ? CipherMode.CBC : CipherMode.ECB;
				a.Padding = PaddingMode.None;
				a.Key = Key;
				a.IV = new byte[16];
				using (ICryptoTransform t = Encrypt ? a.CreateEncryptor() : a.CreateDecryptor())
					return t.TransformFinalBlock(Data, 0, Data.Length);
			}
		}

		// Permission flags and the /P value (bits 3-6 and 9-12 of ISO 32000 table 22; the reserved bits are set).
		protected internal int PermissionsToP()
		{
			int p = FRevisionNumber >= 3 ? unchecked((int)0xFFFFF0C0) : unchecked((int)0xFFFFFFC0);
			if (FPermissions.LowQualityPrint || FPermissions.HighQualityPrint) p |= 4;
			if (FPermissions.Modify) p |= 8;
			if (FPermissions.Extract) p |= 16;
			if (FPermissions.Annotations) p |= 32;
			if (FRevisionNumber >= 3)
			{
				if (FPermissions.FillInForms) p |= 256;
				if (FPermissions.ExtractAcc) p |= 512;
				if (FPermissions.Assemble) p |= 1024;
				if (FPermissions.HighQualityPrint) p |= 2048;
			}
			return p;
		}

		protected internal void PToPermissions(int P)
		{
			bool r2 = FRevisionNumber < 3;
			FPermissions.LowQualityPrint = (P & 4) != 0;
			FPermissions.HighQualityPrint = (P & 4) != 0 && (r2 || (P & 2048) != 0);
			FPermissions.Modify = (P & 8) != 0;
			FPermissions.Extract = (P & 16) != 0;
			FPermissions.Annotations = (P & 32) != 0;
			FPermissions.FillInForms = r2 ? (P & 32) != 0 : (P & 256) != 0;
			FPermissions.ExtractAcc = r2 ? (P & 16) != 0 : (P & 512) != 0;
			FPermissions.Assemble = r2 ? (P & 8) != 0 : (P & 1024) != 0;
		}

		protected internal static byte[] Pad(byte[] Password)
		{
			byte[] r = new byte[32];
			int n = Math.Min(32, Password.Length);
			Array.Copy(Password, r, n);
			Array.Copy(PasswordPadding, 0, r, n, 32 - n);
			return r;
		}

		protected internal static byte[] RC4(byte[] Key, byte[] Data)
		{
			Org.BouncyCastle.Crypto.Engines.RC4Engine e = new Org.BouncyCastle.Crypto.Engines.RC4Engine();
			e.Init(true, new Org.BouncyCastle.Crypto.Parameters.KeyParameter(Key));
			byte[] r = new byte[Data.Length];
			e.ProcessBytes(Data, 0, Data.Length, r, 0);
			return r;
		}

		protected internal static byte[] XorKey(byte[] Key, int Value)
		{
			byte[] r = new byte[Key.Length];
			for (int i = 0; i < r.Length; i++) r[i] = (byte)(Key[i] ^ Value);
			return r;
		}

		protected internal static byte[] MD5(byte[] Data)
		{
			using (System.Security.Cryptography.MD5 m = System.Security.Cryptography.MD5.Create())
				return m.ComputeHash(Data);
		}

		protected internal static byte[] Random(int Count)
		{
			byte[] r = new byte[Count];
			SBRandom.__Global.SBRndGenerate(r, 0, Count);
			return r;
		}

		protected internal static byte[] Concat(byte[] A, byte[] B, byte[] C)
		{
			byte[] r = new byte[A.Length + B.Length + C.Length];
			A.CopyTo(r, 0);
			B.CopyTo(r, A.Length);
			C.CopyTo(r, A.Length + B.Length);
			return r;
		}

		protected internal static byte[] Sub(byte[] Data, int Start, int Count)
		{
			byte[] r = new byte[Math.Max(0, Math.Min(Count, Data.Length - Start))];
			Array.Copy(Data, Start, r, 0, r.Length);
			return r;
		}

		protected internal static bool Equal(byte[] A, byte[] B, int Count)
		{
			if (A.Length < Count || B.Length < Count) return false;
			for (int i = 0; i < Count; i++)
				if (A[i] != B[i]) return false;
			return true;
		}

		// Revision 2-4 passwords are PDFDocEncoding bytes (Latin-1 for the common range); revision 5/6 ones UTF-8, at most 127 bytes.
		protected internal static byte[] Latin1(string S) { return Encoding.GetEncoding(28591).GetBytes(S ?? ""); }

		protected internal static byte[] Utf8(string S) { byte[] b = Encoding.UTF8.GetBytes(S ?? ""); return b.Length > 127 ? Sub(b, 0, 127) : b; }

		protected internal static byte[] GetString(TElPDFDictionary Dictionary, string Key)
		{
			TElPDFString s = Unwrap(Dictionary.GetItemByName(Key)) as TElPDFString;
			return s == null ? new byte[0] : s.BinaryValue;
		}

		protected internal static void SetString(TElPDFDictionary Dictionary, string Key, byte[] Value)
		{
			TElPDFString s = new TElPDFString(Dictionary.FFile);
			s.BinaryValue = Value;
			s.Encoding = TPDFStringEncoding.seHexadecimal;
			Dictionary.SetItemByName(Key, s);
		}
	}
}
