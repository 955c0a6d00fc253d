using System;
using System.Text;
using SBCryptoProv;
using SBHashFunction;
using SBOfficeCommon;
using SBOfficeXMLCore;
using SBSymmetricCrypto;
using static SBOfficeSecurity.__Global;

namespace SBOfficeSecurity
{
	/// <summary>
	/// The agile password key encryptor (absent from the first commit, written from its callers: the agile handler,
	/// the office encryptor and decryptor engines). [MS-OFFCRYPTO] 2.3.4.11-13: the password hash is iterated
	/// SpinCount times over a random salt; hashing it with a block key gives the key that encrypts the verifier
	/// input, the verifier hash and the document key, each with the salt as IV.
	/// </summary>
	public class TElOfficeOpenXMLPasswordKeyEncryptor : TElOfficeOpenXMLKeyEncryptor
	{
		internal string FPassword = "";
		internal int FSpinCount = 100000;
		internal int FSaltSize = 16;
		internal int FCipherAlgorithm = 28677;
		internal int FHashAlgorithm = 28929;
		internal TSBSymmetricCryptoMode FCipherChaining = TSBSymmetricCryptoMode.cmCBC;
		internal byte[] FSaltValue;
		internal byte[] FEncryptedVerifierHashInput;
		internal byte[] FEncryptedVerifierHashValue;
		internal byte[] FEncryptedKeyValue;

		public TElOfficeOpenXMLPasswordKeyEncryptor(TElOfficeOpenXMLAgileEncryptionHandler Handler) : base(Handler)
		{
		}

		public string Password
		{
			get { return FPassword; }
			set { FPassword = value ?? ""; FUserInfoChecked = false; FUserInfoValid = false; }
		}

		public int SpinCount { get { return FSpinCount; } set { FSpinCount = value; } }

		public int SaltSize { get { return FSaltSize; } set { FSaltSize = value; } }

		public int HashAlgorithm
		{
			get { return FHashAlgorithm; }
			set { AgileEncryptionHashAlgorithmToString(value); FHashAlgorithm = value; }
		}

		public int CipherAlgorithm
		{
			get { return FCipherAlgorithm; }
			set { AgileEncryptionCipherAlgorithmToString(value); FCipherAlgorithm = value; }
		}

		int KeyBits { get { return FCipherAlgorithm == 28677 ? 128 : FCipherAlgorithm == 28678 ? 192 : 256; } }

		const int BlockSize = 16;

		TElCustomCryptoProviderManager Manager { get { return FHandler == null ? null : FHandler.CryptoProviderManager; } }

		byte[] Hash(params byte[][] Parts)
		{
			TElHashFunction H = new TElHashFunction(FHashAlgorithm, null, Manager, null);
			try
			{
				foreach (byte[] P in Parts)
					H.Update(P, 0, P.Length);
				return H.Finish();
			}
			finally { H.Free(); }
		}

		/// <summary>The key for a block key: H(H_spin || BlockKey), cut to KeyBits or widened with 0x36.</summary>
		byte[] DeriveKey(byte[] BlockKey)
		{
			byte[] H = Hash(FSaltValue, Encoding.Unicode.GetBytes(FPassword));
			byte[] Iterator = new byte[4];
			for (uint i = 0; i < FSpinCount; i++)
			{
				SBOfficeBinaryCore.__Global.UInt32ToBuffer(ref Iterator, 0, i);
				H = Hash(Iterator, H);
			}
			return Fit(Hash(H, BlockKey), KeyBits >> 3);
		}

		static byte[] Fit(byte[] Value, int Size)
		{
			byte[] Result = new byte[Size];
			for (int i = 0; i < Size; i++)
				Result[i] = i < Value.Length ? Value[i] : (byte)0x36;
			return Result;
		}

		byte[] Crypt(bool Encrypt, byte[] Key, byte[] Data)
		{
			TElSymmetricCryptoFactory Factory = new TElSymmetricCryptoFactory();
			Factory.CryptoProviderManager = Manager;
			TElSymmetricCrypto Crypto = Factory.CreateInstance(FCipherAlgorithm, FCipherChaining);
			TElSymmetricKeyMaterial KM = new TElSymmetricKeyMaterial(Manager, null);
			try
			{
				KM.Key = Key;
				KM.IV = Fit(FSaltValue, BlockSize);
				Crypto.KeyMaterial = KM;
				Crypto.Padding = TSBSymmetricCipherPadding.cpNone;
				byte[] Input = Fit(Data, (Data.Length + BlockSize - 1) / BlockSize * BlockSize);
				Array.Clear(Input, Data.Length, Input.Length - Data.Length);
				byte[] Output = null;
				int Size = 0;
				if (Encrypt) Crypto.Encrypt(Input, 0, Input.Length, ref Output, 0, ref Size);
				else Crypto.Decrypt(Input, 0, Input.Length, ref Output, 0, ref Size);
				Output = new byte[Size];
				if (Encrypt) Crypto.Encrypt(Input, 0, Input.Length, ref Output, 0, ref Size);
				else Crypto.Decrypt(Input, 0, Input.Length, ref Output, 0, ref Size);
				Array.Resize(ref Output, Size);
				return Output;
			}
			finally
			{
				Crypto.Free();
				KM.Free();
				Factory.Free();
			}
		}

		protected internal override void EncryptEncryptionKey(byte[] Key)
		{
			if (FPassword.Length == 0)
				throw new EElOfficeSecurityError(733466, "Password is too short");
			FSaltValue = new byte[FSaltSize];
			byte[] VerifierInput = new byte[FSaltSize];
			SBRandom.__Global.SBRndGenerate(ref FSaltValue, FSaltValue.Length);
			SBRandom.__Global.SBRndGenerate(ref VerifierInput, VerifierInput.Length);
			FEncryptedVerifierHashInput = Crypt(true, DeriveKey(AGILE_ENCRYPTED_VERIFIER_HASH_INPUT_BLOCK_KEY), VerifierInput);
			FEncryptedVerifierHashValue = Crypt(true, DeriveKey(AGILE_ENCRYPTED_VERIFIER_HASH_VALUE_BLOCK_KEY), Hash(VerifierInput));
			FEncryptedKeyValue = Crypt(true, DeriveKey(AGILE_ENCRYPTED_KEY_VALUE_BLOCK_KEY), Key);
			FUserInfoChecked = true;
			FUserInfoValid = true;
		}

		/// <summary>Whether Password decrypts the verifier input to a value whose hash matches the verifier hash.</summary>
		public bool IsPasswordValid()
		{
			if (!FUserInfoChecked)
			{
				if ((FSaltValue == null ? 0 : FSaltValue.Length) == 0)
					throw new EElOfficeSecurityError(733196, "Document is not encrypted");
				byte[] Input = Crypt(false, DeriveKey(AGILE_ENCRYPTED_VERIFIER_HASH_INPUT_BLOCK_KEY), FEncryptedVerifierHashInput);
				Array.Resize(ref Input, FSaltSize);
				byte[] Expected = Hash(Input);
				byte[] Value = Crypt(false, DeriveKey(AGILE_ENCRYPTED_VERIFIER_HASH_VALUE_BLOCK_KEY), FEncryptedVerifierHashValue);
				FUserInfoValid = Value.Length >= Expected.Length && SBBufferUtils.__Global.CompareMem(Value, 0, Expected, 0, Expected.Length);
				FUserInfoChecked = true;
			}
			return FUserInfoValid;
		}

		protected internal override byte[] DecryptEncryptionKey()
		{
			if (!IsPasswordValid())
				throw new EElOfficeSecurityError(733444, "Invalid password");
			return Crypt(false, DeriveKey(AGILE_ENCRYPTED_KEY_VALUE_BLOCK_KEY), FEncryptedKeyValue);
		}

		protected internal override TElOfficeXMLKeyEncryptor CreateXMLKeyEncryptor()
		{
			TElOfficeXMLPasswordKeyEncryptor Result = new TElOfficeXMLPasswordKeyEncryptor();
			Result.SpinCount = FSpinCount;
			Result.KeyData.SaltSize = FSaltSize;
			Result.KeyData.BlockSize = BlockSize;
			Result.KeyData.KeyBits = KeyBits;
			Result.KeyData.HashSize = SBUtils.__Global.GetDigestSizeBits(FHashAlgorithm) >> 3;
			Result.KeyData.CipherAlgorithm = AgileEncryptionCipherAlgorithmToString(FCipherAlgorithm);
			Result.KeyData.CipherChaining = AgileEncryptionCipherChainingToString(FCipherChaining);
			Result.KeyData.HashAlgorithm = AgileEncryptionHashAlgorithmToString(FHashAlgorithm);
			Result.KeyData.SaltValue = FSaltValue;
			Result.EncryptedVerifierHashInput = FEncryptedVerifierHashInput;
			Result.EncryptedVerifierHashValue = FEncryptedVerifierHashValue;
			Result.EncryptedKeyValue = FEncryptedKeyValue;
			return Result;
		}

		protected internal override void LoadFromXMLKeyEncryptor(TElOfficeXMLKeyEncryptor KeyEncryptor)
		{
			TElOfficeXMLPasswordKeyEncryptor X = (TElOfficeXMLPasswordKeyEncryptor)KeyEncryptor;
			FSpinCount = X.SpinCount;
			FSaltSize = X.KeyData.SaltSize;
			FCipherAlgorithm = AgileEncryptionCipherAlgorithmFromString(X.KeyData.CipherAlgorithm, X.KeyData.KeyBits);
			FCipherChaining = AgileEncryptionCipherChainingFromString(X.KeyData.CipherChaining);
			FHashAlgorithm = AgileEncryptionHashAlgorithmFromString(X.KeyData.HashAlgorithm);
			FSaltValue = X.KeyData.SaltValue;
			FEncryptedVerifierHashInput = X.EncryptedVerifierHashInput;
			FEncryptedVerifierHashValue = X.EncryptedVerifierHashValue;
			FEncryptedKeyValue = X.EncryptedKeyValue;
			FUserInfoChecked = false;
		}
	}
}
