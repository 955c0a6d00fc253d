/*
 * Implements password-based standard encryption for Open XML packages. It reads and writes the
 * encryption header and verifier, derives a symmetric key from the password and salt, tests the
 * password against the stored verifier, and encrypts or decrypts the package stream.
 * GenerateEncryptionKey needs FSalt and FPassword, and it caches its key in FEncryptionKey until
 * the password or algorithm changes. Salt and verifier come from LoadFromStream when reading, or
 * from GenerateEncryptionInfo, which SaveToStream and EncryptStream call when no salt exists yet.
 * DecryptStream runs only after IsPasswordValid accepts the password, and that outcome stays
 * cached until the password is set again.
 */
using System;
using System.Text;
using System.IO;
using SBCryptoProv;
using SBSymmetricCrypto;
using SBHashFunction;
using SBOffice;
using SBOfficeCommon;
using SBOfficeBinaryCore;

namespace SBOfficeSecurity
{
	public class TElOfficeOpenXMLStandardEncryptionHandler : TElOfficeOpenXMLCustomEncryptionHandler 
	{
	/// <summary>
	/// Algorithm code is 28677, 28678 or 28679, written out as AES-128, AES-192 and AES-256 and as
	/// key sizes 128, 192 and 256; it is 0 after construction and 28679 after Reset.
	/// </summary>
	internal Int32 FEncryptionAlgorithm;
	/// <summary>
	/// A 16-byte salt; an empty salt means no encryption info exists yet, which gates
	/// SetEncryptionAlgorithm, SaveToStream, EncryptStream and IsPasswordValid.
	/// </summary>
	internal Byte[] FSalt;
	/// <summary>
	/// The verifier and its digest, both encrypted with the derived key; IsPasswordValid decrypts
	/// them to test the password.
	/// </summary>
	internal Byte[] FEncryptedVerifier;
	internal Byte[] FEncryptedVerifierHash;
	/// <summary>
	/// Unpadded digest length in bytes; the encrypted hash can be longer because it is extended to
	/// whole cipher blocks.
	/// </summary>
	internal Int32 FVerifierHashSize;

	/// <summary>
	/// Cached derived key; an empty array means the next GenerateEncryptionKey call derives it
	/// again.
	/// </summary>
	internal Byte[] FEncryptionKey;
	
	// Password is set by user. FPasswordValid indicates whether the password was verified
	// against the document.
	internal String FPassword;
	internal Boolean FPasswordValid;

	// Marks whether the validity of the password has already been checked.
	internal Boolean FPasswordChecked;

	/// <summary>
	/// Creates fresh encryption info from a random 16-byte salt and a random 16-byte verifier,
	/// encrypted under the key for the current password. The salt is generated before
	/// GenerateEncryptionKey is called because the key is derived from it.
	/// </summary>
	internal void GenerateEncryptionInfo()
	{
		Byte[] hash = null;
		Byte[] key = null;
		try {
		SBUtils.__Global.SetLength(ref FSalt, 16);
		SBUtils.__Global.SetLength(ref hash, 16);
		SBRandom.__Global.SBRndGenerate(ref FSalt, (FSalt != null) ? FSalt.Length : 0);
		SBRandom.__Global.SBRndGenerate(ref hash, (hash != null) ? hash.Length : 0);
		TElHashFunction sha1hash;
		sha1hash = new TElHashFunction(28929, (TElCPParameters)null, FCryptoProviderManager, null);
		try {
		sha1hash.Update(hash, 0, (hash != null) ? hash.Length : 0);
		key = sha1hash.Finish();
		} finally { object obj = sha1hash; SBUtils.__Global.FreeAndNil(ref obj); }
		// Recorded before the digest buffer is extended below, so it holds the real digest length.
		FVerifierHashSize = (key != null) ? key.Length : 0;
		TElSymmetricKeyMaterial keyMaterial = new TElSymmetricKeyMaterial(FCryptoProviderManager, null);
		TElAESSymmetricCrypto symCrypto = new TElAESSymmetricCrypto(FEncryptionAlgorithm, TSBSymmetricCryptoMode.cmECB, FCryptoProviderManager);
		try {
		keyMaterial.Key = GenerateEncryptionKey();
		symCrypto.KeyMaterial = keyMaterial;
		// With padding off, EncryptUpdate needs input that fills whole blocks, which is why the
		// digest is extended before it is encrypted.
		symCrypto.Padding = TSBSymmetricCipherPadding.cpNone;
		symCrypto.InitializeEncryption();
		SBUtils.__Global.SetLength(ref FEncryptedVerifier, (hash != null) ? hash.Length : 0);
		int endPos = (FEncryptedVerifier != null) ? FEncryptedVerifier.Length : 0;
		symCrypto.EncryptUpdate(hash, 0, (hash != null) ? hash.Length : 0, ref FEncryptedVerifier, 0, ref endPos);
		
		// Extends the digest up to a multiple of the block size; a 20-byte digest with 16-byte
		// blocks becomes ((20 - 1) / 16 + 1) * 16 = 32 bytes.
		SBUtils.__Global.SetLength(ref key, ((((key != null) ? key.Length : 0) - 1) / symCrypto.BlockSize + 1) * symCrypto.BlockSize);
		SBUtils.__Global.SetLength(ref FEncryptedVerifierHash, (key != null) ? key.Length : 0);
		endPos = (FEncryptedVerifierHash != null) ? FEncryptedVerifierHash.Length : 0;
		symCrypto.EncryptUpdate(key, 0, (key != null) ? key.Length : 0, ref FEncryptedVerifierHash, 0, ref endPos);
		} finally { object obj = symCrypto; SBUtils.__Global.FreeAndNil(ref obj); obj = keyMaterial; SBUtils.__Global.FreeAndNil(ref obj); }
		} finally { SBUtils.__Global.ReleaseArray(ref hash); SBUtils.__Global.ReleaseArray(ref key); }
	}

	// Generate the EncryptionKey from Password, salt and EncryptionAlgorithm.
	// A key generated earlier is reused.
	internal Byte[] GenerateEncryptionKey()
	{
		// Returns the cached key, so the 50000 rounds below run once per password and algorithm.
		if (((FEncryptionKey != null) ? FEncryptionKey.Length : 0) > 0)
		{
			return FEncryptionKey;
		}

		TElHashFunction sha1Hash;
		Byte[] h0 = null, 
		       password = null, h1 = null, bit5C = null;
		Byte[] result;
		uint i;
		int j;
		sha1Hash = new TElHashFunction(28929, (TElCPParameters)null, FCryptoProviderManager, null);
		try {

		// The first digest covers the salt followed by the password as UTF-16 little-endian bytes.
		sha1Hash.Update(FSalt, 0, (FSalt != null) ? FSalt.Length : 0);
		password = Encoding.Unicode.GetBytes(FPassword);
		sha1Hash.Update(password, 0, (password != null) ? password.Length : 0);
		// The password buffer is reused as a 4-byte counter; UInt32ToBuffer overwrites its
		// contents each round.
		SBUtils.__Global.SetLength(ref password, 4);
		h0 = sha1Hash.Finish();
		// Runs 50000 rounds, each hashing the 4-byte round index followed by the previous digest.
		for (i = 0; i < 50000; i++)
		{
			sha1Hash.Reset();
			SBOfficeBinaryCore.__Global.UInt32ToBuffer(ref password, 0, i);
			sha1Hash.Update(password, 0, (password != null) ? password.Length : 0);
			sha1Hash.Update(h0);
			h0 = sha1Hash.Finish();
		}
		sha1Hash.Reset();

		// The final step hashes the digest followed by a 4-byte block index of 0.
		i = 0;
		sha1Hash.Update(h0, 0, (h0 != null) ? h0.Length : 0);
		SBOfficeBinaryCore.__Global.UInt32ToBuffer(ref password, 0, i);
		sha1Hash.Update(password, 0, (password != null) ? password.Length : 0);
		h0 = sha1Hash.Finish();
		// The buffer is reused at 64 bytes: filled with 0x36, its first digest-length bytes XORed
		// with the digest, then hashed into h1; the same steps with 0x5C yield bit5C.
		SBUtils.__Global.SetLength(ref password, 64);
		SBBufferUtils.__Global.FillChar(password, 64, 0x36, 0);
		for (j = 0; j < ((h0 != null) ? h0.Length : 0); j++)
		{
			password[j] = (Byte)(h0[j] ^ 0x36);
		}
		sha1Hash.Reset();
		sha1Hash.Update(password, 0, (password != null) ? password.Length : 0);
		h1 = sha1Hash.Finish();
		SBBufferUtils.__Global.FillChar(password, 64, 0x5C, 0);
		for (j = 0; j < ((h0 != null) ? h0.Length : 0); j++)
		{
			password[j] = (Byte)(h0[j] ^ 0x5C);
		}
		sha1Hash.Reset();
		sha1Hash.Update(password, 0, (password != null) ? password.Length : 0);
		bit5C = sha1Hash.Finish();
		// The two digests are joined and cut to the key length: 16 bytes for 28677, 24 for 28678
		// and 32 otherwise; with 20-byte digests, the 40-byte join is long enough for all three.
		result = SBBufferUtils.__Global.SBConcatArrays(h1, bit5C);
		
		if (FEncryptionAlgorithm == 28677)
		{
			SBUtils.__Global.SetLength(ref result, 16);
		}
		else if (FEncryptionAlgorithm == 28678)
		{
			SBUtils.__Global.SetLength(ref result, 24);
		}
		else
		{
			SBUtils.__Global.SetLength(ref result, 32);
		}
		// Caching lets verification, encryption and decryption share one derivation.
		FEncryptionKey = result;
		} finally { object obj = sha1Hash; SBUtils.__Global.FreeAndNil(ref obj); SBUtils.__Global.ReleaseArray(ref password); SBUtils.__Global.ReleaseArray(ref h0); SBUtils.__Global.ReleaseArray(ref h1); SBUtils.__Global.ReleaseArray(ref bit5C); }
		return result;
	}

	/// <summary>
	/// Refused once a salt exists, because the stored verifier was made under the current key;
	/// clearing FEncryptionKey forces a new derivation with the new algorithm.
	/// </summary>
	internal void SetEncryptionAlgorithm(Int32 Value)
	{
		if (((FSalt != null) ? FSalt.Length : 0) != 0)
		{
			throw new EElOfficeSecurityError(733463, "Cannot modify encryption handler properties (document already encrypted)");
		}
		if ((Value != 28677) && (Value != 28678) && (Value != 28679))
		{
			throw new EElOfficeSecurityError(733441, "Unsupported algorithm ({0})", Value);
		}
		FEncryptionAlgorithm = Value;
		SBUtils.__Global.SetLength(ref FEncryptionKey, 0);
	}

	/// <summary>
	/// Accepts 1 to 255 characters, and null counts as length 0. Clearing FPasswordChecked and the
	/// key makes the next check or stream call derive and test again.
	/// </summary>
	internal void SetPassword(String Value)
	{
		if (((Value != null) ? Value.Length : 0) <= 0)
		{
			throw new EElOfficeSecurityError(733466, "Password is too short");
		}
		if (((Value != null) ? Value.Length : 0) > 255)
		{
			throw new EElOfficeSecurityError(733467, "Password is too long");
		}

		FPassword = Value;
		FPasswordChecked = false;
		SBUtils.__Global.SetLength(ref FEncryptionKey, 0);
	}


	/// <summary>
	/// Accepts Open XML documents whose encryption version is 3.2 or 4.2.
	/// </summary>
	protected internal override Boolean IsEncryptionVersionSupported(TSBOfficeVersion Version, TSBOfficeDocumentFormat DocumentFormat)
	{
		Boolean result;
		result = (DocumentFormat == TSBOfficeDocumentFormat.OpenXML) && ((Version.Major == 3) || (Version.Major == 4)) && (Version.Minor == 2);
		return result;
	}

	protected internal override TElOfficeCustomSecurityHandler NewInstance()
	{
		TElOfficeCustomSecurityHandler result = new TElOfficeOpenXMLStandardEncryptionHandler();
		return result;
	}

	/// <summary>
	/// Accepts the encryption info only if its flags, algorithm, hash algorithm, key size and salt
	/// length match the combinations this handler writes; then it copies salt, verifier data and
	/// hash size into the fields.
	/// </summary>
	protected internal override void LoadFromStream(Stream Stream)
	{
		var encInfo = new TElOfficeEncryptionInfoV2();
		try {
		encInfo.EncryptionVerifier.ExpectedEncryptedVerifierHashSize = 32;
		encInfo.LoadFromStream(Stream);
	
		// Masking with 0x2c and requiring 0x24 means bits 0x04 and 0x20 must be set and 0x08
		// clear, checked in the outer flags and again in the header copy.
		if ((encInfo.EncryptionHeaderFlags & 0x2c) != 0x24)
		{
			throw new EElOfficeSecurityError(733446, "Invalid EncryptionHeader flags");
		}

		if ((encInfo.EncryptionHeader.Flags & 0x2c) != 0x24)
		{
			throw new EElOfficeSecurityError(733446, "Invalid EncryptionHeader flags");
		}
		// Maps header AlgID 26126, 26127 and 26128 to algorithm codes 28677, 28678 and 28679;
		// SaveToStream applies the reverse mapping.
		if (encInfo.EncryptionHeader.AlgID == 26126)
		{
			FEncryptionAlgorithm = 28677;
		}
		else if (encInfo.EncryptionHeader.AlgID == 26127)
		{
			FEncryptionAlgorithm = 28678;
		}
		else if (encInfo.EncryptionHeader.AlgID == 26128)
		{
			FEncryptionAlgorithm = 28679;
		}
		else
		{
			throw new EElOfficeSecurityError(733447, "Invalid encryption algorithm");
		}
		if (encInfo.EncryptionHeader.AlgIDHash != 32772)
		{
			throw new EElOfficeSecurityError(733448, "Invalid hash algorithm");
		}
		// The key size must agree with the algorithm; for example, 28678 requires 192.
		if (((FEncryptionAlgorithm == 28677) && (encInfo.EncryptionHeader.KeySize != 128)) ||
			((FEncryptionAlgorithm == 28678) && (encInfo.EncryptionHeader.KeySize != 192)) ||
			((FEncryptionAlgorithm == 28679) && (encInfo.EncryptionHeader.KeySize != 256)))
		{
			throw new EElOfficeSecurityError(733449, "Invalid encryption algorithm key size");
		}

		if (((encInfo.EncryptionVerifier.Salt != null) ? encInfo.EncryptionVerifier.Salt.Length : 0) != 16)
		{
			throw new EElOfficeSecurityError(733450, "Invalid EncryptionVerifier salt size");
		}
		
		FSalt = encInfo.EncryptionVerifier.Salt;
		FEncryptedVerifier = encInfo.EncryptionVerifier.EncryptedVerifier;
		FEncryptedVerifierHash = encInfo.EncryptionVerifier.EncryptedVerifierHash;
		FVerifierHashSize = (Int32)encInfo.EncryptionVerifier.VerifierHashSize;
		} finally { object obj = encInfo; SBUtils.__Global.FreeAndNil(ref obj); }
	}

	/// <summary>
	/// Writes the header and verifier, generating them first when no salt exists, with the same
	/// field values LoadFromStream checks for.
	/// </summary>
	protected internal override void SaveToStream(Stream Stream)
	{
		if (((FSalt != null) ? FSalt.Length : 0) == 0)
		{
			GenerateEncryptionInfo();
		}
		TElOfficeEncryptionInfoV2 encInfo = new TElOfficeEncryptionInfoV2();
		try {
		encInfo.EncryptionHeaderFlags = 0x24;
		encInfo.EncryptionHeader.Flags = 0x24;
		if (FEncryptionAlgorithm == 28677)
		{
			encInfo.EncryptionHeader.AlgID = 26126;
		}
		else if (FEncryptionAlgorithm == 28678)
		{
			encInfo.EncryptionHeader.AlgID = 26127;
		}
		else if (FEncryptionAlgorithm == 28679)
		{
			encInfo.EncryptionHeader.AlgID = 26128;
		}
		else
		{
			// Any other code, including the 0 set by the constructor, is rejected here.
			throw new EElOfficeSecurityError(733441, "Unsupported algorithm ({0})", FEncryptionAlgorithm);
		}
		encInfo.EncryptionHeader.AlgIDHash = 32772;
		if (FEncryptionAlgorithm == 28677)
		{
			encInfo.EncryptionHeader.KeySize = 128;
		}
		else if (FEncryptionAlgorithm == 28678)
		{
			encInfo.EncryptionHeader.KeySize = 192;
		}
		else
		{
			encInfo.EncryptionHeader.KeySize = 256;
		}
		encInfo.EncryptionHeader.ProviderType = 24;
		encInfo.EncryptionHeader.CSPName = "Microsoft Enhanced RSA and AES Cryptographic Provider";
		encInfo.EncryptionVerifier.Salt = FSalt;
		encInfo.EncryptionVerifier.EncryptedVerifier = FEncryptedVerifier;
		encInfo.EncryptionVerifier.EncryptedVerifierHash = FEncryptedVerifierHash;
		encInfo.EncryptionVerifier.VerifierHashSize = (UInt32)FVerifierHashSize;
		encInfo.SaveToStream(Stream);
		} finally { object obj = encInfo; SBUtils.__Global.FreeAndNil(ref obj); }
	}

	/// <summary>
	/// Reports version 3.2, one of the two versions IsEncryptionVersionSupported accepts.
	/// </summary>
	protected internal override TSBOfficeVersion GetEncryptionVersionInfo()
	{
		TSBOfficeVersion result = new TSBOfficeVersion();
		result.Major = 3;
		result.Minor = 2;
		return result;
	}

	/// <summary>
	/// Records the cipher name, a 16-byte block size and cipher mode 0; every code other than 28677
	/// and 28678 is named AES-256.
	/// </summary>
	protected internal override void WriteEncryptionTransformInfo(Stream Stream)
	{
		TElOfficeEncryptionTransformInfo info = new TElOfficeEncryptionTransformInfo();
		try {
		if (FEncryptionAlgorithm == 28677)
		{
			info.EncryptionName = "AES-128";
		}
		else if (FEncryptionAlgorithm == 28678)
		{
			info.EncryptionName = "AES-192";
		}
		else
		{
			info.EncryptionName = "AES-256";
		}
		info.EncryptionBlockSize = 16;
		info.CipherMode = 0;
		info.SaveToStream(Stream);
		} finally { object obj = info; SBUtils.__Global.FreeAndNil(ref obj); }
	}

	/// <summary>
	/// The package holds an 8-byte plaintext size followed by ciphertext in whole blocks. The
	/// output is trimmed to that size, so with size 100 and 16-byte blocks, 112 bytes are decrypted
	/// and 100 are kept.
	/// </summary>
	protected internal override void DecryptStream(Stream Source, Stream Dest)
	{
		Byte[] lenBuf = null;
		if (!IsPasswordValid())
		{
			throw new EElOfficeSecurityError(733444, "Invalid password");
		}
		try {
		SBUtils.__Global.SetLength(ref lenBuf, 8);
		if (Source.Read(lenBuf, 0, 8) != 8)
		{
			throw new EElOfficeSecurityError(733461, "Failed to read data size from EncryptedPackage");
		}
		long size = SBOfficeBinaryCore.__Global.BufferToInt64(lenBuf, 0);
		// Rejects a declared size larger than the data left in Source.
		if (SBStreams.__Global.StreamBytesRemaining(Source) < size)
		{
			throw new EElOfficeSecurityError(733445, "Invalid EncryptedPackage stream size value");
		}
		TElSymmetricKeyMaterial keyMaterial = new TElSymmetricKeyMaterial(FCryptoProviderManager, null);
		TElAESSymmetricCrypto symCrypto = new TElAESSymmetricCrypto(FEncryptionAlgorithm, TSBSymmetricCryptoMode.cmECB, FCryptoProviderManager);
		try {
		keyMaterial.Key = GenerateEncryptionKey();
		symCrypto.KeyMaterial = keyMaterial;
		symCrypto.Padding = TSBSymmetricCipherPadding.cpNone;
		symCrypto.Decrypt(Source, Dest, 0);
		} finally { object obj = symCrypto; SBUtils.__Global.FreeAndNil(ref obj); obj = keyMaterial; SBUtils.__Global.FreeAndNil(ref obj); }
		// Position is pulled back before SetLength so Dest is not left positioned past its new
		// end.
		if (Dest.Position > size)
		{
			Dest.Position = size;
		}
		Dest.SetLength(size);
		} finally { SBUtils.__Global.ReleaseArray(ref lenBuf); }
	}

	/// <summary>
	/// Writes the 8-byte size of the data remaining in Source, then the ciphertext; encryption info
	/// is generated first if absent, so the salt the key needs exists.
	/// </summary>
	protected internal override void EncryptStream(Stream Source, Stream Dest)
	{
		if (((FSalt != null) ? FSalt.Length : 0) == 0)
		{
			GenerateEncryptionInfo();
		}

		Byte[] lenBuf = null;
		try {
		Int64 size;
		size = SBStreams.__Global.StreamBytesRemaining(Source);
		SBUtils.__Global.SetLength(ref lenBuf, 8);
		SBOfficeBinaryCore.__Global.Int64ToBuffer(ref lenBuf, 0, size);
		Dest.Write(lenBuf, 0, 8);
		TElSymmetricKeyMaterial keyMaterial = new TElSymmetricKeyMaterial(FCryptoProviderManager, null);
		TElAESSymmetricCrypto symCrypto = new TElAESSymmetricCrypto(FEncryptionAlgorithm, TSBSymmetricCryptoMode.cmECB, FCryptoProviderManager);
		try {
		keyMaterial.Key = GenerateEncryptionKey();
		symCrypto.KeyMaterial = keyMaterial;
		symCrypto.Padding = TSBSymmetricCipherPadding.cpNone;
		// Padding is turned on only when the size is not a whole number of blocks: 100 bytes with
		// 16-byte blocks leaves 4, so PKCS5 is used, while 96 bytes is encrypted as is.
		// DecryptStream trims to the stored size in both cases.
		if (size % symCrypto.BlockSize > 0)
		{
			symCrypto.Padding = TSBSymmetricCipherPadding.cpPKCS5;
		}
		symCrypto.Encrypt(Source, Dest);
		} finally { object obj = symCrypto; SBUtils.__Global.FreeAndNil(ref obj); obj = keyMaterial; SBUtils.__Global.FreeAndNil(ref obj); }
		} finally { SBUtils.__Global.ReleaseArray(ref lenBuf); }
	}

	/// <summary>
	/// Starts with algorithm 0, empty buffers and an empty password; the empty salt marks the
	/// handler as not yet holding encryption info.
	/// </summary>
	public TElOfficeOpenXMLStandardEncryptionHandler(SBBaseClasses.TSBComponentBase Owner)  : base (Owner)
	{
		
		FEncryptionAlgorithm = 0;
		
		FSalt = SBUtils.__Global.EmptyArray();

		FEncryptedVerifier = SBUtils.__Global.EmptyArray();

		FEncryptedVerifierHash = SBUtils.__Global.EmptyArray();

		FVerifierHashSize = 0;

		FEncryptionKey = SBUtils.__Global.EmptyArray();

		FPassword = "";
		
		
		FPasswordValid = false;

		FPasswordChecked = false;
	}

	public TElOfficeOpenXMLStandardEncryptionHandler() : this(null)
	{
	}

	/// <summary>
	/// Releases the salt, verifier buffers, key and password before the base teardown.
	/// </summary>
	public override void Destroy()
	{
		SBUtils.__Global.ReleaseArray(ref FSalt);
		SBUtils.__Global.ReleaseArray(ref FEncryptedVerifier);
		SBUtils.__Global.ReleaseArray(ref FEncryptedVerifierHash);
		SBUtils.__Global.ReleaseArray(ref FEncryptionKey, true);
		SBUtils.__Global.ReleaseString(ref FPassword, true);
		base.Destroy();
	}

	public override string GetName()
	{
		string result = "Open XML Standard Encryption";
		return result;
	}
	
	// Revert the handler to the initial state.
	public override void Reset()
	{
		// FPasswordValid is left unchanged, but it is not read again until a new check sets it,
		// because FPasswordChecked is cleared below.
		FEncryptionAlgorithm = 28679;
		FVerifierHashSize = 0;
		FPassword = "";
		FPasswordChecked = false;
		SBUtils.__Global.SetLength(ref FSalt, 0);
		SBUtils.__Global.SetLength(ref FEncryptedVerifier, 0);
		SBUtils.__Global.SetLength(ref FEncryptedVerifierHash, 0);
		SBUtils.__Global.SetLength(ref FEncryptionKey, 0);
	}

	/// <summary>
	/// Indicates whether the password is known and valid for this document.
	/// </summary>
	/// <returns>True, if password is valid; False otherwise.</returns>
	/// <exception cref="EElOfficeSecurityError">
	///   <para>Document is not encrypted</para>
	/// </exception>
	public Boolean IsPasswordValid()
	{
		// Decrypts the stored verifier and verifier hash with the derived key, hashes the
		// decrypted verifier, and compares that digest with the start of the decrypted hash; the
		// outcome is cached until SetPassword clears FPasswordChecked.
		TElSymmetricKeyMaterial keyMaterial;
		TElAESSymmetricCrypto symCrypto;
		TElHashFunction sha1hash;
		Byte[] hash = null;
		Byte[] verifierHash = null;

		if (((FSalt != null) ? FSalt.Length : 0) == 0)
		{
			throw new EElOfficeSecurityError(733196, "Document is not encrypted");
		}

		if (FPasswordChecked)
		{
			return FPasswordValid;
		}

		int endPos;
		Boolean result;
		Byte[] resHash = null;
		try {
		keyMaterial = new TElSymmetricKeyMaterial(FCryptoProviderManager, null);
		symCrypto = new TElAESSymmetricCrypto(FEncryptionAlgorithm, TSBSymmetricCryptoMode.cmECB, FCryptoProviderManager);
		try {
		keyMaterial.Key = GenerateEncryptionKey();
		symCrypto.KeyMaterial = keyMaterial;
		symCrypto.Padding = TSBSymmetricCipherPadding.cpNone;
		symCrypto.InitializeDecryption();
		SBUtils.__Global.SetLength(ref hash, (FEncryptedVerifier != null) ? FEncryptedVerifier.Length : 0);
		endPos = (hash != null) ? hash.Length : 0;
		symCrypto.DecryptUpdate(FEncryptedVerifier, 0, (FEncryptedVerifier != null) ? FEncryptedVerifier.Length : 0, ref hash, 0, ref endPos);
		SBUtils.__Global.SetLength(ref verifierHash, (FEncryptedVerifierHash != null) ? FEncryptedVerifierHash.Length : 0);
		endPos = (verifierHash != null) ? verifierHash.Length : 0;
		symCrypto.DecryptUpdate(FEncryptedVerifierHash, 0, (FEncryptedVerifierHash != null) ? FEncryptedVerifierHash.Length : 0, ref verifierHash, 0, ref endPos);
		} finally { object obj = symCrypto; SBUtils.__Global.FreeAndNil(ref obj); obj = keyMaterial; SBUtils.__Global.FreeAndNil(ref obj); }
		sha1hash = new TElHashFunction(28929, (TElCPParameters)null, FCryptoProviderManager, null);
		try {
		sha1hash.Update(hash, 0, (hash != null) ? hash.Length : 0);
		resHash = sha1hash.Finish();
		} finally { object obj = sha1hash; SBUtils.__Global.FreeAndNil(ref obj); }
		// All three must hold: the recomputed digest has the stored length, the decrypted hash is
		// at least that long, and their leading bytes match; block padding after them is ignored.
		result = (((resHash != null) ? resHash.Length : 0) == FVerifierHashSize)
				&& ((((verifierHash != null) ? verifierHash.Length : 0) >= FVerifierHashSize) 
				&& SBBufferUtils.__Global.CompareMem(verifierHash, 0, resHash, 0, (resHash != null) ? resHash.Length : 0));
		FPasswordValid = result;
		FPasswordChecked = true;
		} finally { SBUtils.__Global.ReleaseArray(ref hash); SBUtils.__Global.ReleaseArray(ref verifierHash); SBUtils.__Global.ReleaseArray(ref resHash); }
		return result;
	}
	
	#region Properties Implementation	
	
	/// <summary>
	/// The setter validates the code and is refused once encryption info exists.
	/// </summary>
	public Int32 EncryptionAlgorithm 
	{
		get { return FEncryptionAlgorithm; }
		set { SetEncryptionAlgorithm(value); }
	}

	public String Password 
	{
		get { return FPassword; }
		set { SetPassword(value); }
	}
	#endregion

	#region MetaClass
	/// <summary>
	/// A singleton factory that creates this handler type through its metaclass; the static
	/// constructor builds Instance once.
	/// </summary>
	public new class MetaClass : TElOfficeOpenXMLCustomEncryptionHandler.MetaClass
	{
		public static readonly MetaClass Instance;
		protected internal MetaClass () : base()
		{}
		static MetaClass()
		{
			Instance = new MetaClass();
		}
		public override Type ActualType()
		{
			return typeof(TElOfficeOpenXMLStandardEncryptionHandler);
		}

		public override Object @new(SBBaseClasses.TSBComponentBase Owner)
		{
			return new TElOfficeOpenXMLStandardEncryptionHandler(Owner);
		}

		public override Object @new()
		{
			return new TElOfficeOpenXMLStandardEncryptionHandler();
		}
	}

	/// <summary>
	/// Returns the shared MetaClass singleton.
	/// </summary>
	public override TElOfficeCustomSecurityHandler.MetaClass GetMetaClass()
	{
		return MetaClass.Instance;
	}
	#endregion
	}
}
