/*
 * Converts key material from PuTTY PPK text, JWK JSON, PEM, PKCS#8, SSH2 encrypted containers,
 * OpenSSH public lines and blobs, and OpenSSH private key containers into the fields of a
 * KeyMaterial2. The code sets key._Reh to 1 alongside the _BQe RSA fields, 2 with the _HyH DSA
 * fields, 3 with the _jCe curve fields and 4 with the _VyD Edwards fields. PEM text is first
 * turned into an IKeyBlob and copied over by ApplyKeyBlob. The SSH-style parsers read
 * length-prefixed values from a ByteBuffer2 in the exact order each format defines. Problems
 * surface as MailException, with 280 where a wrong passphrase is the likely cause and 271 for
 * malformed or unsupported input. Extra values such as comments, JWK members and certificate dates
 * go into key._unf through NetworkHelpers.SyncSet.
 */
using nsoftware.IPWorks.System;
using System;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using nsoftware.IPWorks;

#pragma warning disable 1591

namespace TlsHandshake
{
	internal partial class CertificateHelper
	{
	/// <summary>
	/// Copies an already-parsed blob into key, dispatching on blob._bOB(): 1 casts to RsaKeyBlob, 2
	/// to DsaKeyBlob, 3 to CurveNames and 4 to EdKeyBlob. Any other value leaves the key with only
	/// the _ouE call applied and raises nothing. Null components in the blob are skipped, so a
	/// public-only blob leaves the private fields as _ouE left them.
	/// </summary>
	public static void ApplyKeyBlob(KeyMaterial2 key, IKeyBlob blob)
	{
		key._ouE();

		if (blob._bOB() == 1)
		{
			RsaKeyBlob rsa = (RsaKeyBlob) blob;
			key._Reh = 1;
			// Each present RSA component goes through _eYA() before being stored. DP and DQ are
			// filled only when the blob carries them; the PPK and SSH2 paths instead call
			// ComputeMissingCrtParameters.
			if (rsa._aGj != null) key._BQe.Exponent = rsa._aGj._eYA();
			if (rsa._fWE != null) key._BQe.Modulus = rsa._fWE._eYA();
			if (rsa._loC != null) key._BQe.P = rsa._loC._eYA();
			if (rsa._W3f != null) key._BQe.Q = rsa._W3f._eYA();
			if (rsa._4YA != null) key._BQe.DP = rsa._4YA._eYA();
			if (rsa._mud != null) key._BQe.DQ = rsa._mud._eYA();
			if (rsa._wyj != null) key._BQe.InverseQ = rsa._wyj._eYA();
			if (rsa._4fH != null) key._BQe.D = rsa._4fH._eYA();
		}
		else if (blob._bOB() == 2)
		{
			DsaKeyBlob dsa = (DsaKeyBlob) blob;
			key._Reh = 2;
			if (dsa._jHH != null) key._HyH.P = dsa._jHH._eYA();
			if (dsa._88j != null) key._HyH.Q = dsa._88j._eYA();
			if (dsa._qkh != null) key._HyH.G = dsa._qkh._eYA();
			if (dsa._moB != null) key._HyH.Y = dsa._moB._eYA();
			if (dsa._Lob != null) key._HyH.X = dsa._Lob._eYA();
		}
		else if (blob._bOB() == 3)
		{
			CurveNames ec = (CurveNames) blob;
			// For curve and Edwards blobs, _Reh is copied from the blob's own _bOB(), which is 3
			// inside this branch and 4 in the Edwards branch.
			key._Reh = ec._bOB();
			key._jCe._buI = ec._DjI;
			// _buI is assigned first, on the line above, before _r4A() is consulted for each
			// coordinate and for the scalar passed to AlgorithmParameters._GCD.
			if (ec._75I != null) key._jCe._SOJ = AlgorithmParameters._GCD(ec._75I._eYA(), key._jCe._r4A());
			if (ec._zCF != null) key._jCe._GqD = AlgorithmParameters._GCD(ec._zCF._eYA(), key._jCe._r4A());
			if (ec._GNH != null) key._jCe._4ei = AlgorithmParameters._GCD(ec._GNH._eYA(), key._jCe._r4A());
		}
		else if (blob._bOB() == 4)
		{
			EdKeyBlob ed = (EdKeyBlob) blob;
			key._Reh = ed._bOB();
			key._VyD._buI = ed._gQj;
			if (ed._kMF() != null) key._VyD._diF = ed._tGg;
			if (ed._ySA() != null) key._VyD._nXI = ed._sOI;
		}
	}

	/// <summary>
	/// Reads "Name: value" header lines strictly in order, threading position forward: the version
	/// line with the key type, then Encryption, Comment, and Public-Lines with its block. The
	/// Argon2 lines follow only for encrypted version 3 files, then Private-Lines with its block,
	/// then Private-MAC. A header whose name differs from the one expected at that point throws
	/// 271, so reordered or extra headers are rejected. After decryption and MAC verification, both
	/// blobs are read as SSH wire fields according to the algorithm name in the public blob.
	/// </summary>
	public static void ParsePuttyKeyFile(KeyMaterial2 key, string text, string passphrase)
	{
		int position = 0;
		// block and fields are one-slot and two-slot arrays filled by the reader helpers, which
		// return the new position separately.
		string[] block = new string[] {""};
		string[] fields = new string[] {"",""};
		position = ReadPuttyHeaderLine(text, position, fields);
		

		int version;
		// The first header's name carries the version and its value is the key type. For example,
		// "PuTTY-User-Key-File-3: ssh-ed25519" gives version 3 and keyType "ssh-ed25519".
		if (KeyNameMatches(fields[0], "PuTTY-User-Key-File-3")) version = 3;
		else if (KeyNameMatches(fields[0], "PuTTY-User-Key-File-2")) version = 2;
		else throw new MailException(271, "Cannot open certificate store: PPK version is unknown.");

		string keyType = fields[1];
			
		position = ReadPuttyHeaderLine(text, position, fields);
		if (!KeyNameMatches(fields[0], "Encryption")) throw new MailException(271, "Cannot open certificate store: PPK encoding method is unknown.");

		string encryption = fields[1];
		// Only these two values are accepted, compared exactly, so a change of case is rejected.
		if (!encryption.Equals("aes256-cbc") && !encryption.Equals("none")) throw new MailException(271, "Cannot open certificate store: PPK encryption-type is unknown.");
			
		position = ReadPuttyHeaderLine(text, position, fields);
		if (!KeyNameMatches(fields[0], "Comment")) throw new MailException(271, "Cannot open certificate store: PPK encoding method is unknown.");

		string comment = fields[1];

		position = ReadPuttyHeaderLine(text, position, fields);
		if (!KeyNameMatches(fields[0], "Public-Lines")) throw new MailException(271, "Cannot open certificate store: PPK encoding method is unknown.");
			
		// lineCount is the number of block lines that follow; a non-numeric count makes int.Parse
		// throw outside any MailException wrapping.
		int lineCount = int.Parse(fields[1]);
		position = ReadPuttyBase64Block(text, position, lineCount, block);
		string publicBlob = block[0];
		byte[] derived = null, macKey;

		// Only encrypted version 3 files carry Argon2 headers; version 2 and unencrypted files go
		// straight on to Private-Lines.
		if (version >= 3 && encryption.Equals("aes256-cbc"))
		{
				// The Argon2 path is refused before any of its headers are read when
				// CryptoProvider reports FIPS enforcement or the platform provider.
				if (CryptoProvider.IsFipsEnforced()) throw new MailException(9999, LibraryUnavailableMessage);
				if (CryptoProvider.IsPlatformProvider()) throw new MailException(280, PpkVersion3PlatformError);

			position = ReadPuttyHeaderLine(text, position, fields);
			if (!KeyNameMatches(fields[0], "Key-Derivation")) throw new MailException(271, "Cannot open certificate store: PPK encoding method is unknown.");
			string kdf = fields[1];
			if (!kdf.Equals("Argon2d") && !kdf.Equals("Argon2i") && !kdf.Equals("Argon2id")) throw new MailException(271, "Cannot open certificate store: PPK Key-Derivation is unknown.");
				
			position = ReadPuttyHeaderLine(text, position, fields);
			if (!KeyNameMatches(fields[0], "Argon2-Memory")) throw new MailException(271, "Cannot open certificate store: PPK encoding method is unknown.");
			string memory = fields[1];
				
			position = ReadPuttyHeaderLine(text, position, fields);
			if (!KeyNameMatches(fields[0], "Argon2-Passes")) throw new MailException(271, "Cannot open certificate store: PPK encoding method is unknown.");
			string passes = fields[1];
				
			position = ReadPuttyHeaderLine(text, position, fields);
			if (!KeyNameMatches(fields[0], "Argon2-Parallelism")) throw new MailException(271, "Cannot open certificate store: PPK encoding method is unknown.");
			string parallelism = fields[1];
				
			position = ReadPuttyHeaderLine(text, position, fields);
			if (!KeyNameMatches(fields[0], "Argon2-Salt")) throw new MailException(271, "Cannot open certificate store: PPK encoding method is unknown.");
			string salt = fields[1];

			try
			{
				// Requests 80 bytes from Argon2. Any failure here, including a non-numeric Passes,
				// Memory or Parallelism value, is reported as a passphrase error (280).
				derived = CryptoProvider.DeriveKeyArgon2(CryptoProvider.GetArgon2Type(kdf), StringUtil._1wG(passphrase), StringUtil._58C(salt), int.Parse(passes), int.Parse(memory), int.Parse(parallelism), 80);
			}
			catch (System.Exception)
			{
				throw new MailException(280, PassphraseErrorMessage);
			}
		}
			
		position = ReadPuttyHeaderLine(text, position, fields);
		if (!KeyNameMatches(fields[0], "Private-Lines")) throw new MailException(271, "Cannot open certificate store: PPK encoding method is unknown.");
			
		lineCount = int.Parse(fields[1]);
		position = ReadPuttyBase64Block(text, position, lineCount, block);
		string privateBlob = block[0];
			
		position = ReadPuttyHeaderLine(text, position, fields);
		if (!KeyNameMatches(fields[0], "Private-MAC")) throw new MailException(271, "Cannot open certificate store: PPK encoding method is unknown.");
		string storedMac = fields[1];
		// Both blobs are converted with StringUtil._1wG and passed through NormalizeDerEncoding;
		// these normalized bytes are what the MAC later covers.
		byte[] privateData = NormalizeDerEncoding(StringUtil._1wG(privateBlob)), publicData = NormalizeDerEncoding(StringUtil._1wG(publicBlob));
			
		if (encryption.Equals("aes256-cbc"))
		{
			CryptoProvider map = new CryptoProvider();
			try
			{
				// The 80 Argon2 bytes are split into a 32-byte AES key, an IV starting at offset
				// 32, and a 32-byte MAC key from offset 48.
				byte[] aesKey = new byte[32], iv = new byte[AesBlockSize];
				if(derived != null) {
					System.Array.Copy(derived, 0, aesKey, 0, 32);
					System.Array.Copy(derived, 32, iv, 0, AesBlockSize );
					macKey = new byte[32];
					System.Array.Copy(derived, 48, macKey, 0, 32);
				}
				else {
					// Version 2 derivation fills the AES key from two SHA-1 digests, each of a
					// 4-byte counter (0, then 1) followed by the passphrase. The MAC key is SHA-1
					// of the fixed label followed by the passphrase. iv keeps the zero bytes it
					// was allocated with.
					byte[] passBytes = StringUtil._1wG(passphrase);
					CryptoProvider sha = new CryptoProvider();
					sha.SetAlgorithm("SHA1");
					sha.AppendDataRange(new byte[4], 0, 4, false);
					sha.AppendData(passBytes, true);
					NetworkHelpers.CopyBytes(sha.FinalizeHash(), 0, aesKey, 0, CurveBrainpoolP224T1);
					sha.FinishOperation();
					sha.AppendDataRange(new byte[] {0, 0, 0, 1}, 0, 4, false);
					sha.AppendData(passBytes, true);
					NetworkHelpers.CopyBytes(sha.FinalizeHash(), 0, aesKey, CurveBrainpoolP224T1, CurveBrainpoolP192R1);
					sha.FinishOperation();
					sha.AppendData(StringUtil._1wG("putty-private-key-file-mac-key"), false);
					sha.AppendData(passBytes, true);
					macKey = sha.FinalizeHash();
				}
				// Initialization and decryption run under _cipherLock, so only one thread at a
				// time executes this pair.
				lock (_cipherLock)
				{
					// No padding is stripped, so the decrypted bytes, trailing padding included,
					// are what the MAC below covers.
					map.InitializeSymmetric("aes", aesKey, iv, true, CipherMode.CBC, PaddingMode.None);
					privateData = map.DecryptSymmetric(privateData, 0, privateData.Length, true);
				}
			}
			catch (System.Exception ex)
			{
				// Errors are wrapped as 271 with the inner message. CBC decryption under a wrong
				// key still yields bytes, so a wrong passphrase is normally caught by the MAC
				// check rather than here.
				string message = "Cannot open certificate store: Could not decrypt data (" + MailException.GetMessage(ex) + ").";
				throw new MailException(ex, 271, message);
			}
		}
		else
		{
			// For unencrypted files, version 3 uses an empty HMAC key. Version 2 uses SHA-1 of the
			// label alone, which equals the passphrase formula with an empty passphrase.
			macKey = version == 3 ? new byte[0] : CryptoProvider.ComputeHash("sha1", StringUtil._1wG("putty-private-key-file-mac-key"));
		}
			
		// The MAC input is keyType, encryption and comment as strings, then the public and private
		// blobs, in this order. Any change to the order or the encoding changes the digest, and
		// every file would fail verification.
		ByteBuffer2 macData = new ByteBuffer2();
		macData._zWg(keyType);
		macData._zWg(encryption);
		macData._zWg(comment);
		macData._AbF(publicData);
		macData._AbF(privateData);
		// Version 3 uses HMAC-SHA256 and version 2 uses HMAC-SHA1. The digest is turned into text
		// by StringUtil._uxe and compared with the Private-MAC value via StringUtil._f4b.
		string computedMac = StringUtil._uxe(CryptoProvider.ComputeHmac(version == 3 ? "hmacsha256" : "hmacsha1", macKey, macData._9RC()));
		if (!StringUtil._f4b(storedMac, computedMac))
		{
			// On an encrypted file a mismatch is reported as a passphrase error (280), because a
			// wrong passphrase yields both a wrong MAC key and wrong plaintext. On an unencrypted
			// file it means the content does not match its MAC (271).
			if (encryption.Equals("aes256-cbc")) throw new MailException(280, PassphraseErrorMessage);
			throw new MailException(271, "Cannot open certificate store: Failed to verify PPK MAC.");
		}

		ByteBuffer2 privateReader = new ByteBuffer2(privateData);
		ByteBuffer2 publicReader = new ByteBuffer2(publicData);
		string algorithm = "";
		try
		{
			// The algorithm name is the first string of the public blob, not the header's key
			// type, and it selects how both blobs are read.
			algorithm = publicReader._KNC();
		}
		catch (MailException ex)
		{
			string message = "Cannot open certificate store: Unknown key structure. Please verify that the PEM data is correctly encoded.";
			throw new MailException(ex, 271, message);
		}
			
		if (StringUtil._f4b(algorithm, SshRsaName))
		{
			key._Reh = 1;
			try
			{
				// The public blob holds e then n, and the private blob holds d, p, q and the
				// inverse of q. DP and DQ are computed afterwards. Read failures are reported as
				// passphrase errors.
				key._BQe.Exponent = publicReader._ylc();
				key._BQe.Modulus = publicReader._ylc();
				key._BQe.D = privateReader._ylc();
				key._BQe.P = privateReader._ylc();
				key._BQe.Q = privateReader._ylc();
				key._BQe.InverseQ = privateReader._ylc();
				ComputeMissingCrtParameters(key);
			}
			catch (System.Exception)
			{
				throw new MailException(280, PassphraseErrorMessage);
			}
		}
		else if (StringUtil._f4b(algorithm, SshDssName))
		{
			key._Reh = 2;
			try
			{
				// DSA takes P, Q, G and Y from the public blob and only X from the private blob.
				key._HyH.P = publicReader._ylc();
				key._HyH.Q = publicReader._ylc();
				key._HyH.G = publicReader._ylc();
				key._HyH.Y = publicReader._ylc();
				key._HyH.X = privateReader._ylc();
			}
			catch (System.Exception)
			{
				throw new MailException(280, PassphraseErrorMessage);
			}
		}
		else if (StringUtil._f4b(algorithm, SshEd25519Name) || StringUtil._f4b(algorithm, SshEd448Name))
		{
			key._Reh = 4;
			byte[] privateKey, publicKey;
			try
			{
				// The private blob holds only the private key bytes. _buI becomes 3 for the
				// Ed25519 name and 4 for the Ed448 name, the same codes ParseJwk uses for Ed25519
				// and Ed448.
				privateKey = privateReader._ylc();
				publicKey = publicReader._ylc();
			}
			catch (System.Exception)
			{
				throw new MailException(280, PassphraseErrorMessage);
			}
			key._VyD._buI = StringUtil._f4b(algorithm, SshEd25519Name) ? (byte) 3 : (byte) 4;
			key._VyD._diF = publicKey;
			key._VyD._nXI = privateKey;
		}
		else if (StringUtil._f4b(algorithm, EcdsaP256KeyType) || StringUtil._f4b(algorithm, EcdsaP384KeyType) || StringUtil._f4b(algorithm, EcdsaP521KeyType))
		{
			key._Reh = 3;
			try
			{
				// The public blob repeats the curve name after the algorithm name. CurveNames._CdF
				// maps it to _buI before the point goes to _vuB and the scalar to _GCD with
				// _r4A().
				key._jCe._buI = CurveNames._CdF(publicReader._KNC());
				key._jCe._vuB(publicReader._ylc());
				key._jCe._4ei = AlgorithmParameters._GCD(privateReader._ylc(), key._jCe._r4A());
			}
			catch (System.Exception)
			{
				throw new MailException(280, PassphraseErrorMessage);
			}
		}
		else
		{
			throw new MailException(271, "Cannot open certificate store: Unrecognized SSH public key algorithm.");
		}
	}
		
	/// <summary>
	/// Reads one line at position via ReadLine, trims it, and splits it at the first colon into a
	/// trimmed name and value. "Argon2-Salt: 12ab" gives ["Argon2-Salt", "12ab"], and a value
	/// containing further colons keeps them. A line without a colon leaves both fields empty, so
	/// the caller's name check fails and throws.
	/// </summary>
	static int ReadPuttyHeaderLine(string text, int position, string[] fields)
	{
		fields[0] = "";
		fields[1] = "";
		string[] line = new string[] {""};
		position = ReadLine(text, position, line);
		line[0] = line[0].Trim();
		int colon = line[0].IndexOf(":", StringComparison.Ordinal);
		if (colon < 0)
		{
			return position;
		}
		fields[0] = StringUtil._Cad(line[0], 0, colon).Trim();
		fields[1] = StringUtil._05G(line[0], colon + 1).Trim();
		return position;
	}

	/// <summary>
	/// Concatenates the next lineCount trimmed lines into result[0] without separators and returns
	/// the position after them. A count of 0 yields an empty string and consumes no lines.
	/// </summary>
	static int ReadPuttyBase64Block(string text, int position, int lineCount, string[] result)
	{
		result[0] = "";
		string[] line = new string[] {""};
		for (int i = 0; i < lineCount; i++)
		{
			position = ReadLine(text, position, line);
			line[0] = line[0].Trim();
			result[0] += line[0];
		}
		
		return position;
	}
		
	/// <summary>
	/// Ordinal, case-sensitive equality, so "encryption" does not match "Encryption".
	/// </summary>
	static bool KeyNameMatches(string actual, string expected)
	{
		return actual.Equals(expected);
	}
		
	/// <summary>
	/// kty must be present and selects RSA (1), EC (3) or OKP (4); every top-level member is then
	/// matched by name to the fields of that type. Every member, recognized or not, is also stored
	/// in key._unf as "JWK_" + reader._UoH() + "_" + name. The x5c, nbf and exp steps at the end
	/// read their values back from there.
	/// </summary>
	public static void ParseJwk(KeyMaterial2 key, string json)
	{
		JsonPathReader reader = new JsonPathReader(null, new object());
		reader._nqj(1);
		reader._Jn(true);
		reader._WAg(true);
		reader._0sI(json);

		if (reader._3fc("/json/kty"))
		{
			string kty = reader._WPD();
			if (kty.Equals("RSA")) key._Reh = 1;
			else if (kty.Equals("EC")) key._Reh = 3;
			else if (kty.Equals("OKP")) key._Reh = 4;
			else throw new MailException(271, "Unsupported 'kty'.");
		}
		else throw new MailException(271, "No 'kty' found.");

		reader._V7F("/json/");
		Common.ObjectList names = reader._PIj();
		for (int i = 0; i < names.Count; i++)
		{
			string name = ((PathNode)names[i]).GetName7();
				
			reader._V7F("/json/" + name);
			string value = reader._WPD();

			// Members are handled one at a time, so an EC x or y seen before crv is stored as
			// StringUtil._Ere returns it, without passing through _GCD as in ApplyKeyBlob.
			if (key._Reh == 3) {
				if ("crv".Equals(name)) {
					if ("P-256".Equals(value)) key._jCe._buI = 0;
					else if ("P-384".Equals(value)) key._jCe._buI = 1;
					else if ("P-521".Equals(value)) key._jCe._buI = 2;
					else if ("secp256k1".Equals(value)) key._jCe._buI = CurveSecp256k1;
					else if ("BP-256".Equals(value)) key._jCe._buI = BrainpoolP256CurveId;
					else if ("BP-384".Equals(value)) key._jCe._buI = AesBlockSize;
					else if ("BP-512".Equals(value)) key._jCe._buI = BrainpoolP512CurveId;
					else throw new MailException(271, "Unsupported 'crv' value.");
				}
				else if ("x".Equals(name)) key._jCe._SOJ = StringUtil._Ere(value);
				else if ("y".Equals(name)) key._jCe._GqD = StringUtil._Ere(value);
				else if ("d".Equals(name)) key._jCe._4ei = StringUtil._Ere(value);
			}
				
			if (key._Reh == 1) {
				// For RSA, every member value, including non-key members, goes through
				// StringUtil._Ere before its name is checked.
				byte[] bytes = StringUtil._Ere(value);
				if ("n".Equals(name)) key._BQe.Modulus = bytes;
				else if ("e".Equals(name)) key._BQe.Exponent = bytes;
				else if ("d".Equals(name)) key._BQe.D = bytes;
				else if ("p".Equals(name)) key._BQe.P = bytes;
				else if ("q".Equals(name)) key._BQe.Q = bytes;
				else if ("dp".Equals(name)) key._BQe.DP = bytes;
				else if ("dq".Equals(name)) key._BQe.DQ = bytes;
				else if ("qi".Equals(name)) key._BQe.InverseQ = bytes;
			}
			else if (key._Reh == 4)
			{
				if ("crv".Equals(name)) {
					if ("Ed25519".Equals(value)) key._VyD._buI = 3;
					else if ("Ed448".Equals(value)) key._VyD._buI = 4;
					else if ("X25519".Equals(value)) key._VyD._buI = 5;
					else if ("X448".Equals(value)) key._VyD._buI = 6;
					else throw new MailException(271, "Unsupported 'crv' value.");
				}
				else if ("x".Equals(name)) key._VyD._diF = StringUtil._Ere(value);
				else if ("d".Equals(name)) key._VyD._nXI = StringUtil._Ere(value);
			}
			// The lookups below put the fixed values 1 and 3 in the middle segment. x5c, nbf and
			// exp are therefore found only when reader._UoH() returned that value as the member
			// was stored.
			NetworkHelpers.SyncSet(key._unf, "JWK_" + reader._UoH().ToString() + "_" + name, value);
		}

		// RSA requires n and e, and EC requires x and y. Private members are optional, so a
		// public-only JWK passes, and OKP keys have no required-member check.
		if (key._Reh == 1) {
			if (key._BQe.Modulus == null || key._BQe.Exponent == null) throw new MailException(271, "RSA's 'n' and/or 'e' header is missing.");
		}

		if (key._Reh == 3) {
			if (key._jCe._SOJ == null || key._jCe._GqD == null) throw new MailException(271, "ECDSA's 'x' and/or 'y' header is missing.");
		}

		if (NetworkHelpers.SyncContains(key._unf, "JWK_" + 1.ToString() + "_x5c"))
		{
			// The stored x5c text is cleaned of the bracket, quote and line-break characters
			// passed to _bPj, split on commas, and each entry is wrapped in BEGIN/END CERTIFICATE
			// lines. The first certificate supplies JWK-NotBefore and JWK-NotAfter.
			string[] chain = StringUtil._Xud(StringUtil._bPj((string) NetworkHelpers.SyncGet(key._unf, "JWK_" + 1.ToString() + "_x5c"), '[', ']', '"', '\r', '\n'), ",", true);
			for (int i = 0; i < chain.Length; i++)
			{
				chain[i] = "-----BEGIN CERTIFICATE-----\r\n" + StringUtil._bPj(chain[i], ' ', '"') + "\r\n-----END CERTIFICATE-----";
			}
			NetworkHelpers.SyncSet(key._unf, "JWK-CertChain", chain);
			Certificate2 cert = new Certificate2(CERT_TYPES.ACRT_SPKI, chain[0], "", "*");
			NetworkHelpers.SyncSet(key._unf, "JWK-NotBefore", cert.GetNotBeforeText());
			NetworkHelpers.SyncSet(key._unf, "JWK-NotAfter", cert.GetNotAfterText());
		}

		// nbf and exp are checked after x5c, so when present they replace the certificate dates.
		// Seconds are multiplied by 1000 (60 becomes 60000 ms) before conversion to UTC and
		// formatting as "dd-MMM-yyyy HH:mm:ss".
		if (NetworkHelpers.SyncContains(key._unf, "JWK_" + 3.ToString() + "_nbf"))
		{
			string notBefore = (string) NetworkHelpers.SyncGet(key._unf, "JWK_" + 3.ToString() + "_nbf");
			NetworkHelpers.SyncSet(key._unf, "JWK-NotBefore", (new DateTimeValue(StringUtil._5eJ(notBefore) * 1000L).ToUtc()).FormatWithZone("dd-MMM-yyyy HH:mm:ss"));
		}

		if (NetworkHelpers.SyncContains(key._unf, "JWK_" + 3.ToString() + "_exp"))
		{
			string notAfter = (string) NetworkHelpers.SyncGet(key._unf, "JWK_" + 3.ToString() + "_exp");
			NetworkHelpers.SyncSet(key._unf, "JWK-NotAfter", (new DateTimeValue(StringUtil._5eJ(notAfter) * 1000L).ToUtc()).FormatWithZone("dd-MMM-yyyy HH:mm:ss"));
		}
	}
        
	/// <summary>
	/// Text containing "PRIVATE KEY" anywhere, including longer labels that embed it, goes to
	/// ParseDerKeyPair; anything else goes to ParseEncryptedDerKey. Either result is then copied
	/// into key by ApplyKeyBlob.
	/// </summary>
	public static void LoadPemKey(KeyMaterial2 key, string pem)
	{
		IKeyBlob blob = null;
		if (pem.Contains("PRIVATE KEY"))
		{
			blob = ParseDerKeyPair(pem); // pem private key
		}
		else
		{
			blob = ParseEncryptedDerKey(pem);
		}
		ApplyKeyBlob(key, blob);
	}

	/// <summary>
	/// When encrypted, data is replaced by asn._kmF(0)._iXi(1), and the scheme OID comes from
	/// asn._kmF(0)._kmF(0). The scheme parameters yield cipher, hash, salt, iterations and, for
	/// PBES2, an IV, which go to EncryptWithCipher with false. The output is then parsed as a plain
	/// private key. Every exception, including the MailExceptions raised inside, is rewrapped as
	/// 271 with the prefix and the inner message.
	/// </summary>
	public static void DecodePkcs8(KeyMaterial2 key, byte[] data, bool normalize, bool encrypted, string passphrase)
	{
		Asn1Node asn = null;
		try
		{
			if (normalize) data = NormalizeDerEncoding(data);
			if (encrypted)
			{
				asn = new Asn1Node(data);
				data = asn._kmF(0)._iXi(1);
				string schemeOid = asn._kmF(0)._kmF(0)._0oG();
				Asn1Node parameters = null;
				string cipher = "";
				byte[] iv = null, salt = null;
				int iterations = 0;
				string hash = "";
					
				// 1.2.840.113549.1.5.13 is PBES2, and its KDF must be PBKDF2
				// (1.2.840.113549.1.5.12). The third KDF parameter may name HMAC-SHA256
				// (1.2.840.113549.2.9). If that element is absent, the exception is swallowed and
				// hmacsha1 stays.
				if (schemeOid.Equals("1.2.840.113549.1.5.13"))
				{
					string kdfOid = asn._kmF(0)._kmF(0)._kmF(1)._kmF(0)._0oG();
					parameters = asn._kmF(0)._kmF(0)._kmF(1)._kmF(0)._kmF(1);
					salt = parameters._ly();
					iterations = parameters._bKG();
					hash = "hmacsha1";
					try
					{
						if (parameters._kmF(2)._0oG().Equals("1.2.840.113549.2.9")) hash = "hmacsha256";
					}
					catch (System.Exception)
					{
							
					}
					Asn1Node encryptionScheme = asn._kmF(0)._kmF(0)._kmF(1)._kmF(1);
					cipher = encryptionScheme._0oG();
					iv = encryptionScheme._ly();
					if (!kdfOid.Equals("1.2.840.113549.1.5.12") || !schemeOid.Equals("1.2.840.113549.1.5.13"))
					{
						throw new MailException(271, "Failed to decode PKCS8 private key: Unsupported PBKDF or PBES2 algorithm.");
					}
					// Only these three cipher OIDs are mapped to names for EncryptWithCipher; any
					// other OID throws and the message includes it.
					if (cipher.Equals("1.2.840.113549.3.7")) cipher = "DES-EDE3-CBC";
					else if (cipher.Equals("2.16.840.1.101.3.4.1.2")) cipher = "AES-128-CBC";
					else if (cipher.Equals("2.16.840.1.101.3.4.1.42")) cipher = "AES-256-CBC";
					else throw new MailException(271, "Failed to decode PKCS8 private key: Unsupported encryption algorithm. (OID: " + cipher + ")");
						
				}
				else
				{
					// For the PBES1 schemes, the parameters sit directly under the algorithm
					// identifier and iv stays null. Each OID fixes both the cipher and the hash.
					parameters = asn._kmF(0)._kmF(0)._kmF(1);
					salt = parameters._ly();
					iterations = parameters._bKG();

					if (schemeOid.Equals("1.2.840.113549.1.5.1")) {cipher = "DES-CBC"; hash = "MD2";}
					else if (schemeOid.Equals("1.2.840.113549.1.5.4")) {cipher = "RC2-CBC"; hash = "MD2";}
					else if (schemeOid.Equals("1.2.840.113549.1.5.3")) {cipher = "DES-CBC"; hash = "MD5";}
					else if (schemeOid.Equals("1.2.840.113549.1.5.6")) {cipher = "RC2-CBC"; hash = "MD5";}
					else if (schemeOid.Equals("1.2.840.113549.1.5.10")) {cipher = "DES-CBC"; hash = "SHA1";}
					else if (schemeOid.Equals("1.2.840.113549.1.5.11")) {cipher = "RC2-CBC"; hash = "SHA1";}
					else throw new MailException(271, "Failed to decode PKCS8 private key: Unsupported pbesType oid: " + schemeOid + ".");
				}
				data = EncryptWithCipher(data, passphrase, cipher, salt, false, hash, iterations, iv);
			}

			// The private-key OID found in the plaintext, mapped through MapOidToKeyType, chooses
			// how ImportPrivateKeyWithType fills key.
			int keyType = MapOidToKeyType(GetPrivateKeyOid(data));
			ImportPrivateKeyWithType(key, keyType, data);
		}
		catch (System.Exception ex)
		{
			throw new MailException(271, "Failed to decode PKCS8 private key: " + MailException.GetMessage(ex));
		}
	}
        
	/// <summary>
	/// The first integer read must equal a fixed magic value, and the next one is skipped. The key
	/// type, the cipher name and the key data blob follow. The blob is processed by
	/// EncryptPrivateKey with the passphrase and cipher name, and the result is read with _80D in a
	/// layout chosen by the key type prefix. Read failures in every branch become "Password was
	/// incorrect" (280).
	/// </summary>
	public static void DecodeSsh2EncryptedKey(KeyMaterial2 key, byte[] data, string passphrase)
	{
		data = NormalizeDerEncoding(data);
		ByteBuffer2 reader = new ByteBuffer2(data);
			
		if (reader._OJd() != 0x3F6FF9EB) throw new MailException(271, "Cannot open certificate store: Invalid header in \"SSH2 ENCRYPTED PRIVATE\" data.");
		reader._OJd();
		string keyType = reader._KNC();
		string cipherName = reader._KNC();
		data = reader._ylc(); // the private key data
		data = EncryptPrivateKey(data, passphrase, cipherName, null, true);
		// Lower-casing with the invariant culture makes the prefix checks below case-insensitive,
		// whatever the current locale.
		keyType = keyType.ToLower(System.Globalization.CultureInfo.InvariantCulture);
		ByteBuffer2 keyReader = new ByteBuffer2(data); // private key data is added to a new buffer data object
		if (keyType.StartsWith("if-modn{sign{rsa", StringComparison.Ordinal))
		{
			try
			{
				key._Reh = 1;
				// RSA layout after one skipped integer: e, d, n, InverseQ, Q, P. DP and DQ are
				// then derived by ComputeMissingCrtParameters.
				keyReader._OJd();
				key._BQe.Exponent = keyReader._80D();
				key._BQe.D = keyReader._80D();
				key._BQe.Modulus = keyReader._80D();
				key._BQe.InverseQ = keyReader._80D();
				key._BQe.Q = keyReader._80D();
				key._BQe.P = keyReader._80D();
				ComputeMissingCrtParameters(key);
			}
			catch (System.Exception)
			{
				string message = "Error decoding key: Password was incorrect.";
				throw new MailException(280, message);
			}
		}
		else if (keyType.StartsWith("dl-modp{sign{dsa", StringComparison.Ordinal))
		{
			try
			{
				key._Reh = 2;
				keyReader._OJd();
				keyReader._OJd();
				// DSA layout after two skipped integers is P, G, Q, Y, X, with G before Q, unlike
				// the PPK and OpenSSH readers.
				key._HyH.P = keyReader._80D();
				key._HyH.G = keyReader._80D();
				key._HyH.Q = keyReader._80D();
				key._HyH.Y = keyReader._80D();
				key._HyH.X = keyReader._80D();
			}
			catch (System.Exception)
			{
				string message = "Error decoding key: Password was incorrect.";
				throw new MailException(280, message);
			}
		}
		else if (keyType.StartsWith("ec-modp", StringComparison.Ordinal))
		{
			try
			{
				key._Reh = 3;
				keyReader._OJd();
				keyReader._OJd();
				// The curve name precedes the scalar, and _KCg() is called only after both _buI
				// and _4ei are set.
				key._jCe._buI = CurveNames._CdF(keyReader._KNC());
				key._jCe._4ei = AlgorithmParameters._GCD(keyReader._80D(), key._jCe._r4A()); // curves private key scalar
				key._jCe._KCg();
			}
			catch (System.Exception)
			{
				string message = "Error decoding key: Password was incorrect.";
				throw new MailException(280, message);
			}
		}
		else throw new MailException(280, "Unsupported key type.");
	}

	/// <summary>
	/// Takes a line starting with one of the listed algorithm names and a space. "ssh-rsa AAAAB3 my
	/// key" gives start 8 and a second space at 14, so Comment becomes "my key" and the blob text
	/// "AAAAB3". The bytes come from StringUtil.EncodeLabel, and ParseSshPublicKeyBlob decides the
	/// algorithm from the blob itself.
	/// </summary>
	public static void ParseOpenSshPublicLine(KeyMaterial2 key, string line)
	{

		line = line.Trim();

		int space;
		int start;
		if (line.StartsWith("ssh-rsa ", StringComparison.Ordinal) ||
			line.StartsWith("ssh-dsa ", StringComparison.Ordinal) ||
			line.StartsWith("ssh-dss ", StringComparison.Ordinal) ||
			line.StartsWith(SshEd25519Name + " ", StringComparison.Ordinal) ||
			line.StartsWith(SshEd448Name + " ", StringComparison.Ordinal) ||
			line.StartsWith(EcdsaP256KeyType + " ", StringComparison.Ordinal) ||
			line.StartsWith(EcdsaP384KeyType + " ", StringComparison.Ordinal) ||
			line.StartsWith(EcdsaP521KeyType + " ", StringComparison.Ordinal))
		{
			// each of the above subtypes may or may not have a 'comment' after the blob. Find the start position of the comment
			space = line.IndexOf(' ');
			start = space + 1;
			// IndexOf from start returns either -1 or an index of at least 8, so the space > 0
			// tests below separate "found" from "not found". When not found, no comment is stored
			// and the blob runs to the end of the line.
			space = line.IndexOf(' ', start);

			// if a space was found and there is string after it then extract the trimmed Comment
			if ((space > 0) && (StringUtil._Cad(line, space + 1, line.Length).Trim().Length > 0))
			{
				NetworkHelpers.SyncSet(key._unf, "Comment", StringUtil._Cad(line, space + 1, line.Length).Trim());
			}

			// extract the blob
			line = StringUtil._Cad(line, start, (space > 0) ? space : line.Length);

			// store this subtype into the key object
			ParseSshPublicKeyBlob(key, StringUtil.EncodeLabel(line));
		}
		else
		{
			string message = "Cannot open certificate store: Unrecognized SSH public key algorithm.";
			throw new MailException(271, message);
		}
	}

	/// <summary>
	/// The leading algorithm string chooses the layout: RSA is e then n; DSA is P, Q, G, Y; any
	/// "ecdsa-sha2-" name is followed by a curve name and a point; Ed25519 or Ed448 carry the
	/// public bytes. Only public fields are set, and for Edwards keys _nXI is nulled so no earlier
	/// private value remains. An unreadable or unknown algorithm name gives 271; read failures in
	/// the RSA, DSA and ECDSA branches give 280.
	/// </summary>
	public static void ParseSshPublicKeyBlob(KeyMaterial2 key, byte[] blob)
	{
		blob = NormalizeDerEncoding(blob);
		ByteBuffer2 reader = new ByteBuffer2(blob);
		string algorithm = "";
		try
		{
			algorithm = reader._KNC();
		}
		catch (MailException ex)
		{
			string message = "Cannot open certificate store: Unknown key structure. Please verify that the PEM data is correctly encoded.";
			throw new MailException(ex, 271, message);
		}

		if (StringUtil._f4b(algorithm, SshRsaName))
		{
			try
			{
				key._Reh = 1;
				key._BQe.Exponent = reader._ylc();
				key._BQe.Modulus = reader._ylc();
			}
			catch (System.Exception)
			{
				string message = "Error decoding key: Password was incorrect.";
				throw new MailException(280, message);
			}
		}
		else if (StringUtil._f4b(algorithm, SshDssName))
		{
			try
			{
				key._Reh = 2;
				key._HyH.P = reader._ylc();
				key._HyH.Q = reader._ylc();
				key._HyH.G = reader._ylc();
				key._HyH.Y = reader._ylc();
			}
			catch (System.Exception)
			{
				string message = "Error decoding key: Password was incorrect.";
				throw new MailException(280, message);
			}
		}
		else if (algorithm.StartsWith("ecdsa-sha2-", StringComparison.Ordinal))
		{
			try
			{
				key._Reh = 3;
				key._jCe._buI = CurveNames._CdF(reader._KNC());
				key._jCe._vuB(reader._ylc());
			}
			catch (System.Exception)
			{
				string message = "Error decoding key: Password was incorrect.";
				throw new MailException(280, message);
			}
		}
		else if (StringUtil._f4b(algorithm, SshEd25519Name) || StringUtil._f4b(algorithm, SshEd448Name))
		{
			key._Reh = 4;
			key._VyD._buI = StringUtil._f4b(algorithm, SshEd25519Name) ? (byte) 3 : (byte) 4;
			key._VyD._diF = reader._ylc();
			key._VyD._nXI = null;
		}
		else
		{
			string message = "Cannot open certificate store: Unrecognized SSH public key algorithm.";
			throw new MailException(271, message);
		}
	}
	
	/// <summary>
	/// Reads the container in order: magic, cipher name, KDF name and options, key count, then the
	/// public section, which is skipped according to its type. The private section follows and is
	/// decrypted in place only for the bcrypt KDF. MailExceptions pass through unchanged, and any
	/// other exception is wrapped as 271.
	/// </summary>
	public static void DecodeOpenSshPrivateKey(KeyMaterial2 key, byte[] data, string passphrase)
	{
		try
		{
			byte[] salt = new byte[0], aesKey = new byte[32], iv = new byte[AesBlockSize];
			int rounds = 0;
		
			// container section
			ByteBuffer2 reader = new ByteBuffer2(data);
			if (!StringUtil._f4b(reader._kCH(), OpenSshKeyMagic)) throw new MailException("Error decoding MAGIC.");

			string cipherName = reader._KNC().ToLower(System.Globalization.CultureInfo.InvariantCulture);
			// The AES key length comes from the cipher name prefix: "aes128-ctr" gives 16 bytes,
			// "aes192-cbc" 24, and any other name, "none" included, 32.
			aesKey = new byte[cipherName.StartsWith("aes128", StringComparison.Ordinal) ? 16 : cipherName.StartsWith("aes192", StringComparison.Ordinal) ? 24 : 32];
			string kdfName = reader._KNC();
			// With KDF "none", its options string is read and discarded; otherwise one integer is
			// skipped before the salt and rounds are read.
			if (StringUtil._f4b(kdfName, "none"))
			{
				reader._KNC();
			}
			else
			{
				reader._OJd();
				salt = reader._ylc(); // salt
				rounds = reader._OJd(); // rounds
			}

			reader._OJd(); // number of keys
			reader._OJd();

			// aesKey and iv are passed with the sizes chosen above, before the public section is
			// skipped. This call is made for both KDF names.
			DeriveBcryptKey(passphrase, kdfName, salt, rounds, aesKey, iv);
			
			// skip the public section
			string publicType = reader._KNC();
			if (StringUtil._f4b(publicType, SshRsaName))
			{
				reader._ylc(); // E
				reader._ylc(); // M
			}
			else if (StringUtil._f4b(publicType, SshDssName))
			{
				reader._ylc(); // P
				reader._ylc(); // Q
				reader._ylc(); // G
				reader._ylc(); // Y
			}
			else if (publicType.StartsWith("ecdsa-sha2-", StringComparison.Ordinal))
			{
				reader._KNC(); // curve name
				reader._ylc(); // Q
			}
			else if (StringUtil._f4b(publicType, SshEd25519Name) || StringUtil._f4b(publicType, SshEd448Name))
			{
				reader._ylc(); // Q point
			}

			// Finished with the container and public sections - so decrypt the private section
			int privateLength = reader._OJd();
			// With KDF "none", the reader continues straight over the private section after its
			// length has been read.
			if (StringUtil._f4b(kdfName, "bcrypt"))
			{
				CryptoProvider aes = new CryptoProvider();
				// Only "aes" ciphers whose name contains "-cbc" or "-ctr" are accepted, and the
				// mode is picked from that suffix.
				if (!cipherName.StartsWith("aes", StringComparison.Ordinal)) throw new MailException("Unsupported cipher name: " + cipherName);
				CipherMode mode;
				if (cipherName.IndexOf("-cbc", StringComparison.Ordinal) > 0) mode = CipherMode.CBC;
				else if (cipherName.IndexOf("-ctr", StringComparison.Ordinal) > 0) mode = (CipherMode) 6;
				else throw new MailException("Unsupported cipher name: " + cipherName);
				aes.InitializeSymmetric("aes", aesKey, iv, true, mode, PaddingMode.None);
				// privateLength bytes are taken through _dLf and decrypted without removing
				// padding. _GHB and _nMH then refill the reader with the plaintext so the reads
				// below parse it.
				byte[] decrypted = aes.DecryptSymmetric(reader._dLf(privateLength), 0, privateLength, true);
				reader._GHB();
				reader._nMH(decrypted, 0, decrypted.Length); // decrypted private section
			}
				
			// format now - [checkIntA][checkIntB][KeyStringType][ ...by type of key... private/public keys ] [COMMENT] [padding]
			reader._OJd();
			// The two check integers are consumed without being compared, and the key type string
			// follows.
			reader._OJd();
			string privateType = reader._KNC();
			// RSA private fields come in the order n, e, d, InverseQ, P, Q.
			if (StringUtil._f4b(privateType, SshRsaName))
			{
				key._Reh = 1;
				key._BQe.Modulus = reader._ylc(); // Modulus
				key._BQe.Exponent = reader._ylc(); // public exponent
				key._BQe.D = reader._ylc(); // privateExponent
				key._BQe.InverseQ = reader._ylc(); // inverseQ
				key._BQe.P = reader._ylc(); // P
				key._BQe.Q = reader._ylc(); // Q
			}
			else if (StringUtil._f4b(privateType, SshDssName))
			{
				key._Reh = 2;
				key._HyH.P = reader._ylc(); // P
				key._HyH.Q = reader._ylc(); // Q
				key._HyH.G = reader._ylc(); // G
				key._HyH.Y = reader._ylc(); // Y
				key._HyH.X = reader._ylc(); // X
			}
			else if (privateType.StartsWith("ecdsa-sha2-", StringComparison.Ordinal))
			{
				// The private section repeats the curve name and point before the scalar, which
				// goes through _GCD once _buI is set.
				key._Reh = 3;
				key._jCe._buI = CurveNames._CdF(reader._KNC()); // curve id
				key._jCe._vuB(reader._ylc()); // Q point
				key._jCe._4ei = AlgorithmParameters._GCD(reader._ylc(), key._jCe._r4A());
			}
			else if (StringUtil._f4b(privateType, SshEd25519Name))
			{
				byte[] publicKey = reader._ylc(); // public key
				byte[] combined = reader._ylc(); // private key followed by the public key
				string comment = reader._KNC(); // comment

				// A 64-byte combined value for Ed25519 gives its first 32 bytes as the private
				// key; the Ed448 branch below halves its combined value the same way.
				byte[] privateKey = new byte[combined.Length / 2]; // remove the public key leaving just the private key
				Array.Copy(combined, 0, privateKey, 0, privateKey.Length);

				key._Reh = 4;
				key._VyD._buI = 3;
				key._VyD._nXI = privateKey;
				key._VyD._diF = publicKey;
				// The comment is kept in key._unf under "comment", while ParseOpenSshPublicLine
				// stores it under "Comment".
				NetworkHelpers.SyncSet(key._unf, "comment", comment);
			}
			else if (StringUtil._f4b(privateType, SshEd448Name))
			{
				byte[] publicKey = reader._ylc(); // public key
				byte[] combined = reader._ylc(); // private key followed by the public key
				string comment = reader._KNC(); // comment
			
				byte[] privateKey = new byte[combined.Length / 2]; // remove the public key leaving just the private key
				Array.Copy(combined, 0, privateKey, 0, privateKey.Length);

				key._Reh = 4;
				key._VyD._buI = 4;
				key._VyD._nXI = privateKey;
				key._VyD._diF = publicKey;
				NetworkHelpers.SyncSet(key._unf, "comment", comment);
            }
		}
		catch (MailException ex)
		{
			// MailExceptions from the checks above are rethrown as they are.
			// CryptographicException and every other exception become 271 with the same prefix.
			throw ex;
		}
		catch(System.Security.Cryptography.CryptographicException ex)
		{
			throw new MailException(271, "Failed to decode OpenSSH private key: " + MailException.GetMessage(ex));
		}
		catch (System.Exception ex)
		{
			throw new MailException(271, "Failed to decode OpenSSH private key: " + MailException.GetMessage(ex));
		}
	}
    }
}
