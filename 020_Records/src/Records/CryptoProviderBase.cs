namespace Records {
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Security.Cryptography;

// Written from its callers (SnmpSession, SnmpMessageProcessor, CryptoProvider; absent from the repo): one user of the
// user-based security model (RFC 3414, RFC 7860 for SHA-2, AES per RFC 3826 and its 192/256-bit key extensions).
// EngineId, UserName, AuthPassword/ConfiguredAuthProtocol (1 MD5, 2 SHA-1, 3 SHA-256, 4 SHA-512; 0 takes the
// protocol that verified the last message, VerifiedProtocol), PrivPassword/PrivProtocol (1 DES, 2 AES, 3 3DES, 4 AES-192,
// 5 AES-256; LocalizedKeyExtension picks the other key extension for the last two), EngineBoots/EngineClockOffset engine
// boots and time (kept as the distance to the local clock, 0 when unknown), Session the session. Password hashes are kept
// per user once made (MakePasswordHashes, or when the user is stored), so the passwords themselves may be dropped
// afterwards; KeyCache caches them by password.
internal abstract class CryptoProviderBase {
	internal static readonly DerivedKeyCache KeyCache = new DerivedKeyCache();

	internal byte[] EngineId = ComponentSettings.f;
	internal byte[] UserName = ComponentSettings.f;
	internal byte[] AuthPassword = ComponentSettings.f;
	internal byte[] PrivPassword = ComponentSettings.f;
	internal int ConfiguredAuthProtocol;
	internal int PrivProtocol;
	internal int EngineBoots;
	internal long EngineClockOffset;
	internal bool LocalizedKeyExtension;
	internal int VerifiedProtocol;
	internal SnmpSession Session;
	private byte[] authHash;
	private byte[] privHash;
	private bool hashesKept;

	internal int AuthProtocol { get { return ConfiguredAuthProtocol != 0 ? ConfiguredAuthProtocol : VerifiedProtocol != 0 ? VerifiedProtocol : 1; } }

	internal abstract byte[] ComputeHmac(byte[] data);
	internal abstract byte[] EncryptDesCbc(byte[] data, byte[] salt, byte[] privKey);
	internal abstract byte[] DecryptDesCbc(byte[] data, byte[] salt, byte[] privKey);
	internal abstract byte[] EncryptAesCfb(byte[] data, byte[] iv, byte[] key, int keyBits);
	internal abstract byte[] DecryptAesCfb(byte[] data, byte[] iv, byte[] key, int keyBits);
	internal abstract byte[] EncryptTripleDesCbc(byte[] data, byte[] salt, byte[] privKey);
	internal abstract byte[] DecryptTripleDesCbc(byte[] data, byte[] salt, byte[] privKey);

	internal void SetSession(SnmpSession session) { Session = session; }

	// A new message: the protocol found by the last verification no longer applies.
	internal void ClearVerifiedProtocol() { VerifiedProtocol = 0; }

	internal void Clear() {
		EngineId = UserName = AuthPassword = PrivPassword = ComponentSettings.f;
		ConfiguredAuthProtocol = PrivProtocol = EngineBoots = VerifiedProtocol = 0;
		EngineClockOffset = 0;
		LocalizedKeyExtension = false;
		authHash = privHash = null;
		hashesKept = false;
	}

	internal void SetEngineId(byte[] engineId) { EngineId = ByteArrayHelper.A(engineId); }

	internal void SetEngine(byte[] engineId, int engineBoots, int engineTime) {
		EngineId = ByteArrayHelper.A(engineId);
		if (engineBoots < 0) {
			EngineBoots = 0;
			EngineClockOffset = 0;
		} else {
			SetEngineClock(engineBoots, engineTime);
		}
	}

	internal void SetCredentials(byte[] engineId, int authProtocol, byte[] authPassword, int privProtocol, byte[] privPassword) {
		EngineId = ByteArrayHelper.A(engineId);
		ConfiguredAuthProtocol = authProtocol;
		AuthPassword = ByteArrayHelper.A(authPassword);
		PrivProtocol = privProtocol;
		PrivPassword = ByteArrayHelper.A(privPassword);
		authHash = privHash = null;
		MakePasswordHashes(true);
	}

	internal void SetAuthPassword(byte[] authPassword) {
		AuthPassword = ByteArrayHelper.A(authPassword);
		authHash = null;
		hashesKept = false;
	}

	internal void SetPrivPassword(byte[] privPassword) {
		PrivPassword = ByteArrayHelper.A(privPassword);
		privHash = null;
		hashesKept = false;
	}

	internal void CopyFrom(CryptoProviderBase other) {
		EngineId = ByteArrayHelper.A(other.EngineId);
		UserName = ByteArrayHelper.A(other.UserName);
		AuthPassword = ByteArrayHelper.A(other.AuthPassword);
		PrivPassword = ByteArrayHelper.A(other.PrivPassword);
		ConfiguredAuthProtocol = other.ConfiguredAuthProtocol;
		PrivProtocol = other.PrivProtocol;
		EngineBoots = other.EngineBoots;
		EngineClockOffset = other.EngineClockOffset;
		LocalizedKeyExtension = other.LocalizedKeyExtension;
		authHash = other.authHash;
		privHash = other.privHash;
		hashesKept = other.hashesKept;
	}

	// Makes the password hashes now (again when asked) and keeps them with the user.
	internal void MakePasswordHashes(bool again) {
		if (again || authHash == null) authHash = AuthPassword.Length == 0 ? null : PasswordHash(AuthPassword);
		if (again || privHash == null) privHash = PrivPassword.Length == 0 ? null : PasswordHash(PrivPassword);
		hashesKept = true;
	}

	internal int GetVerifiedProtocol() { return VerifiedProtocol; }

	internal void SetEngineClock(int engineBoots, int engineTime) {
		EngineBoots = engineBoots;
		long value = ((long) engineBoots << 32) | (uint) engineTime;
		EngineClockOffset = value == 0 ? 0 : value - ByteArrayHelper.GetLocalEngineClock();
		// 0 marks an unknown time, so a known time level with the local clock is kept as 1 (as the session does).
		if (value != 0 && EngineClockOffset == 0) EngineClockOffset = 1;
	}

	internal long GetEngineBoots() { return EngineClockOffset == 0 ? 0 : (EngineClockOffset + ByteArrayHelper.GetLocalEngineClock()) >> 32; }
	internal long GetEngineTime() { return EngineClockOffset == 0 ? 0 : (EngineClockOffset + ByteArrayHelper.GetLocalEngineClock()) & 0xFFFFFFFFL; }

	internal bool HasUser() { return UserName.Length != 0; }

	// Length of the authentication parameters.
	internal int GetAuthParamsLength() {
		switch (AuthProtocol) {
			case 3: return 24;
			case 4: return 48;
			default: return 12;
		}
	}

	internal static string AuthProtocolName(int protocol) {
		switch (protocol) {
			case 1: return "MD5";
			case 2: return "SHA1";
			case 3: return "SHA256";
			case 4: return "SHA512";
			default: return "";
		}
	}

	internal static string PrivProtocolName(int algorithm) {
		switch (algorithm) {
			case 1: return "DES";
			case 2: return "AES";
			case 3: return "3DES";
			case 4: return "AES192";
			case 5: return "AES256";
			default: return "";
		}
	}

	// The authentication parameters of a whole message (with zeros where they go).
	internal byte[] ComputeAuthParams(byte[] message) {
		return ByteArrayHelper.CopyRange(ComputeHmac(message), 0, GetAuthParamsLength());
	}

	// Checks the authentication parameters of a received message. With no protocol set, each protocol that gives
	// parameters of that length is tried; VerifiedProtocol keeps the one that matched.
	internal bool VerifyAuthParams(byte[] message, byte[] authParams) {
		int at = new ByteHelper().SetData(message).IndexOf(authParams);
		if (at < 0) return false;
		byte[] zeroed = ByteArrayHelper.A(message);
		Array.Clear(zeroed, at, authParams.Length);
		int chosen = ConfiguredAuthProtocol;
		for (int protocol = ConfiguredAuthProtocol != 0 ? ConfiguredAuthProtocol : 1; protocol <= (ConfiguredAuthProtocol != 0 ? ConfiguredAuthProtocol : 4); protocol++) {
			VerifiedProtocol = protocol;
			if (ConfiguredAuthProtocol == 0 && GetAuthParamsLength() != authParams.Length) continue;
			byte[] expected = ComputeAuthParams(zeroed);
			if (ByteArrayHelper.AreEqual(expected, authParams)) return true;
		}
		VerifiedProtocol = 0;
		return false;
	}

	internal byte[] Encrypt(byte[] data, byte[] privParams) {
		byte[] key = PrivKey();
		switch (PrivProtocol) {
			case 1: return EncryptDesCbc(data, privParams, key);
			case 3: return EncryptTripleDesCbc(data, privParams, key);
			case 2: case 4: case 5: return EncryptAesCfb(data, privParams, key, KeyBits());
		}
		throw new EngineException(332, "Unknown encryption algorithm.");
	}

	internal byte[] Decrypt(byte[] data, byte[] privParams) {
		byte[] key = PrivKey();
		switch (PrivProtocol) {
			case 1: return DecryptDesCbc(data, privParams, key);
			case 3: return DecryptTripleDesCbc(data, privParams, key);
			case 2: case 4: case 5: return DecryptAesCfb(data, privParams, key, KeyBits());
		}
		throw new EngineException(332, "Unknown encryption algorithm.");
	}

	internal byte[] GetAuthKey() {
		if (Session != null && Session.AuthenticationKey != null && Session.AuthenticationKey.Length != 0) return Session.AuthenticationKey;
		return Localize(AuthProtocol, AuthHash(), EngineId);
	}

	private int KeyBits() { return PrivProtocol == 4 ? 192 : PrivProtocol == 5 ? 256 : 128; }

	private byte[] AuthHash() {
		if (authHash == null || !hashesKept) authHash = PasswordHash(AuthPassword);
		return authHash;
	}

	private byte[] PrivKey() {
		if (Session != null && Session.EncryptionKey != null && Session.EncryptionKey.Length != 0) return Session.EncryptionKey;
		if (privHash == null || !hashesKept) privHash = PasswordHash(PrivPassword);
		byte[] key = Localize(AuthProtocol, privHash, EngineId);
		int needed = PrivProtocol == 3 || PrivProtocol == 5 ? 32 : PrivProtocol == 4 ? 24 : 16;
		// 3DES, and AES-192/256 when LocalizedKeyExtension is set, extend the key with the localized hash of its last part taken as a
		// password; AES-192/256 otherwise append the hash of the key so far.
		byte[] last = key;
		while (key.Length < needed) {
			byte[] more = PrivProtocol == 3 || LocalizedKeyExtension ? Localize(AuthProtocol, Hash(AuthProtocol, Stretch(last)), EngineId) : Hash(AuthProtocol, key);
			last = more;
			byte[] longer = new byte[key.Length + more.Length];
			Array.Copy(key, longer, key.Length);
			Array.Copy(more, 0, longer, key.Length, more.Length);
			key = longer;
		}
		return ByteArrayHelper.CopyRange(key, 0, needed);
	}

	// The password hash of RFC 3414 A.2, unless the HashPassword event gives one (hex).
	private byte[] PasswordHash(byte[] password) {
		byte[] cached = KeyCache.Get(AuthProtocol, password);
		if (cached != null) return cached;
		string[] given = new string[] { "" };
		if (Session != null) Session.OnEngineLookup(ByteArrayHelper.wE(password), AuthProtocol, given);
		byte[] hash = given[0] != null && given[0].Length != 0 ? ByteArrayHelper.Decode(8, ByteArrayHelper.wu(given[0])) : Hash(AuthProtocol, Stretch(password));
		KeyCache.Put(AuthProtocol, password, hash);
		return hash;
	}

	private static byte[] Stretch(byte[] password) {
		if (password.Length == 0) throw new EngineException(309, "Empty password.");
		byte[] stretched = new byte[1048576];
		for (int i = 0; i < stretched.Length; i++) stretched[i] = password[i % password.Length];
		return stretched;
	}

	private static byte[] Localize(int protocol, byte[] hash, byte[] engineId) {
		byte[] material = new byte[hash.Length * 2 + engineId.Length];
		Array.Copy(hash, material, hash.Length);
		Array.Copy(engineId, 0, material, hash.Length, engineId.Length);
		Array.Copy(hash, 0, material, hash.Length + engineId.Length, hash.Length);
		return Hash(protocol, material);
	}

	private static byte[] Hash(int protocol, byte[] data) {
		using (HashAlgorithm h = protocol == 2 ? (HashAlgorithm) SHA1.Create() : protocol == 3 ? (HashAlgorithm) SHA256.Create() : protocol == 4 ? (HashAlgorithm) SHA512.Create() : MD5.Create()) {
			return h.ComputeHash(data);
		}
	}
}

// Written from its callers: the cache of password hashes (DerivedKeyCacheSize GetSize/SetSize, DerivedKeyCacheStatus GetStatus); the
// oldest hash goes when it is full.
internal sealed class DerivedKeyCache {
	private readonly Dictionary<string, byte[]> hashes = new Dictionary<string, byte[]>();
	private readonly Queue<string> order = new Queue<string>();
	private int size = 16;

	public int GetSize() { return size; }

	public void SetSize(int newSize) {
		lock (hashes) {
			size = newSize;
			Trim();
		}
	}

	public string GetStatus() {
		lock (hashes) return hashes.Count + "/" + size;
	}

	internal byte[] Get(int protocol, byte[] password) {
		byte[] hash;
		lock (hashes) return hashes.TryGetValue(Key(protocol, password), out hash) ? hash : null;
	}

	internal void Put(int protocol, byte[] password, byte[] hash) {
		lock (hashes) {
			string key = Key(protocol, password);
			if (size <= 0 || hashes.ContainsKey(key)) return;
			hashes[key] = hash;
			order.Enqueue(key);
			Trim();
		}
	}

	private void Trim() {
		while (hashes.Count > Math.Max(size, 0)) hashes.Remove(order.Dequeue());
	}

	private static string Key(int protocol, byte[] password) { return protocol + ":" + ByteArrayHelper.ToHex(password); }
}

// Written from its caller (CryptoProvider): HMAC by algorithm name.
internal static class HmacComputer {
	public static byte[] Compute(string algorithmName, byte[] key, byte[] data) {
		using (KeyedHashAlgorithm hmac = algorithmName == "HMACSHA1" ? new HMACSHA1(key) : algorithmName == "HMACSHA256" ? new HMACSHA256(key) : algorithmName == "HMACSHA512" ? (KeyedHashAlgorithm) new HMACSHA512(key) : new HMACMD5(key)) {
			return hmac.ComputeHash(data);
		}
	}
}

// Written from its caller (CryptoProvider): the ciphers by name.
internal static class AlgorithmFactory {
	public static SymmetricAlgorithm Create(string name) {
		if (name == "des") return DES.Create();
		if (name == "3des") return TripleDES.Create();
		return new AesCfb();
	}
}

// AES in CFB mode with 128-bit feedback, whose last block may be short: SNMP's AES (RFC 3826) sends the ciphertext
// unpadded, which the framework's AES in CFB mode refuses.
internal sealed class AesCfb : SymmetricAlgorithm {
	public AesCfb() {
		LegalBlockSizesValue = new KeySizes[] { new KeySizes(128, 128, 0) };
		LegalKeySizesValue = new KeySizes[] { new KeySizes(128, 256, 64) };
		BlockSizeValue = 128;
		FeedbackSizeValue = 128;
		KeySizeValue = 128;
		ModeValue = CipherMode.CFB;
		PaddingValue = PaddingMode.None;
	}

	public override ICryptoTransform CreateEncryptor(byte[] key, byte[] iv) { return new Transform(key, iv, true); }
	public override ICryptoTransform CreateDecryptor(byte[] key, byte[] iv) { return new Transform(key, iv, false); }

	public override void GenerateIV() {
		IVValue = new byte[16];
		RandomNumberGenerator.Create().GetBytes(IVValue);
	}

	public override void GenerateKey() {
		KeyValue = new byte[KeySizeValue / 8];
		RandomNumberGenerator.Create().GetBytes(KeyValue);
	}

	private sealed class Transform : ICryptoTransform {
		private readonly ICryptoTransform block;
		private readonly byte[] register;
		private readonly bool encrypt;

		public Transform(byte[] key, byte[] iv, bool encrypt) {
			using (Aes aes = Aes.Create()) {
				aes.Mode = CipherMode.ECB;
				aes.Padding = PaddingMode.None;
				block = aes.CreateEncryptor(key, new byte[16]);
			}
			register = (byte[]) iv.Clone();
			this.encrypt = encrypt;
		}

		public int InputBlockSize { get { return 16; } }
		public int OutputBlockSize { get { return 16; } }
		public bool CanTransformMultipleBlocks { get { return true; } }
		public bool CanReuseTransform { get { return false; } }

		public int TransformBlock(byte[] input, int offset, int count, byte[] output, int outputOffset) {
			Run(input, offset, count, output, outputOffset);
			return count;
		}

		public byte[] TransformFinalBlock(byte[] input, int offset, int count) {
			byte[] output = new byte[count];
			Run(input, offset, count, output, 0);
			return output;
		}

		// Each 16 bytes are XORed with the encrypted register, which then takes the ciphertext.
		private void Run(byte[] input, int offset, int count, byte[] output, int outputOffset) {
			byte[] stream = new byte[16];
			for (int i = 0; i < count; i += 16) {
				block.TransformBlock(register, 0, 16, stream, 0);
				for (int k = 0; k < 16 && i + k < count; k++) {
					byte b = input[offset + i + k];
					output[outputOffset + i + k] = (byte) (b ^ stream[k]);
					register[k] = encrypt ? output[outputOffset + i + k] : b;
				}
			}
		}

		public void Dispose() { block.Dispose(); }
	}
}

// Written from its callers: the algorithm provider in use. The FIPS provider is put in place only by the
// UseFIPSCompliantAPI setting, whose licence check refuses, so none is ever set here.
internal static class CryptoConfiguration {
	private static object provider = null;
	public static object GetProvider() { return provider; }
}

internal sealed class FipsAlgorithmProvider {
}

// Written from its caller (CngAesCfb): the Windows CNG calls it makes (bcrypt.dll).
internal static class CngNative {
	[DllImport("bcrypt.dll", EntryPoint = "BCryptOpenAlgorithmProvider", CharSet = CharSet.Unicode)]
	public static extern int OpenAlgorithmProvider(out IntPtr algorithm, string algorithmId, string implementation, int flags);
	[DllImport("bcrypt.dll", EntryPoint = "BCryptSetProperty", CharSet = CharSet.Unicode)]
	public static extern int SetProperty(IntPtr handle, string property, byte[] input, int inputLength, int flags);
	[DllImport("bcrypt.dll", EntryPoint = "BCryptGenerateSymmetricKey")]
	public static extern int GenerateSymmetricKey(IntPtr algorithm, out IntPtr key, byte[] keyObject, int keyObjectLength, byte[] secret, int secretLength, int flags);
	[DllImport("bcrypt.dll", EntryPoint = "BCryptEncrypt")]
	public static extern int Encrypt(IntPtr key, byte[] input, int inputLength, IntPtr paddingInfo, byte[] iv, int ivLength, byte[] output, int outputLength, out int written, int flags);
	[DllImport("bcrypt.dll", EntryPoint = "BCryptDecrypt")]
	public static extern int Decrypt(IntPtr key, byte[] input, int inputLength, IntPtr paddingInfo, byte[] iv, int ivLength, byte[] output, int outputLength, out int written, int flags);
	[DllImport("bcrypt.dll", EntryPoint = "BCryptCloseAlgorithmProvider")]
	public static extern int CloseAlgorithmProvider(IntPtr algorithm, int flags);
	[DllImport("bcrypt.dll", EntryPoint = "BCryptDestroyKey")]
	public static extern int DestroyKey(IntPtr key);
}
}
