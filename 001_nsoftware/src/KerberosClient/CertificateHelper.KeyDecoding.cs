/*
 * Converts asymmetric keys between encoded forms and the in-memory CryptoKey. It reads OpenSSH
 * private key blobs, PEM text and raw DER, whether bare or wrapped in PKCS#8 PrivateKeyInfo or
 * SubjectPublicKeyInfo. It also exports a loaded certificate store in many formats and generates
 * new key pairs. Every path uses the same KeyType numbering: 1 fills RsaParameters, 2
 * DsaParameters, 3 EcKey, and 4 EdKey for both the Ed and X curves. The public decoders set
 * KeyType from a PEM label or an algorithm OID first, and only then call ParsePublicKeyData or
 * ParsePrivateKeyData, which branch on it. Failures come out as MailException with codes 271, 280,
 * 288 or 292.
 */
using System;
using System.Collections;
using System.Globalization;
using System.Security.Cryptography;
using IPWorks.KeyChecks;

namespace KerberosClient
{
	/// <summary>
	/// Key utility functions.
	/// </summary>
	internal partial class CertificateHelper
	{
		/// <summary>
		/// Mode value handed to CertificateSigner.Initialize when the OpenSSH cipher name contains
		/// "-ctr". It is a cast integer, not one of the named CipherMode members used elsewhere
		/// here.
		/// </summary>
		private const CipherMode CtrMode = (CipherMode)6;

		/// <summary>
		/// Decodes an OpenSSH private key, decrypting it when it is protected.
		/// </summary>
		/// <param name="tepr">Key to store the unencrypted key in.</param>
		/// <param name="keyData">Key data from key blob.</param>
		/// <param name="password">Password for key.</param>
		public static void DecodeOpenSshPrivateKey(CryptoKey tepr, byte[] keyData, String password)
		{
			// Reads the blob strictly in sequence: magic, cipher name, KDF name and options, key
			// count, public key section, then the private section, decrypted first if needed.
			// Every read moves the reader forward, so a skipped or extra read shifts every later
			// field.
			try
			{
				// Defaults for an unencrypted key: an empty salt and zero rounds. They are still
				// passed to DeriveBcryptKey further down.
				byte[] salt = new byte[0];
				byte[] cipherKey = new byte[32];
				byte[] iv = new byte[AesBlockSize];
				int rounds = 0;

				// Decode the OpenSSH key blob.

				PacketBuffer dataReader = new PacketBuffer(keyData);

				// The blob must begin with the OpenSSH magic C string. Any other prefix stops
				// decoding at once.
				if (!TextUtil.AreEqual(dataReader.ReadCString(), OpenSshKeyMagic))
				{
					throw new MailException("Error decoding MAGIC.");
				}

				// Decode and validate the cipher options.

				String format = dataReader.ReadString().ToLower(CultureInfo.InvariantCulture);
				// The AES key length comes from the prefix of the first string. For example,
				// "aes128-ctr" gives 16 bytes, "aes192-cbc" gives 24, and any other name gives 32.
				cipherKey = new byte[format.StartsWith("aes128", StringComparison.Ordinal) ? 16 : format.StartsWith("aes192", StringComparison.Ordinal) ? 24 : 32];
				String cipher = dataReader.ReadString();
				// This second string is the KDF name. "none" is followed by one empty options
				// string. Any other value is read as a length word, a prefixed salt and a round
				// count.
				if (TextUtil.AreEqual(cipher, "none"))
				{
					// non-encrypted keys won't have the salt/iv, just read the rest of key material.
					dataReader.ReadString();
				}
				else
				{
					// bcrypt key
					dataReader.ReadInt32();
					salt = dataReader.ReadPrefixedBytes();
					rounds = dataReader.ReadInt32();
				}

				// Skip the key count and the public key length.

				dataReader.ReadInt32();
				// Per the comment above, these two words are the key count and the public key
				// length. Neither is checked, so only the first key in a blob is decoded.
				dataReader.ReadInt32();

				// Derive the cipher key and IV.

				DeriveBcryptKey(password, cipher, salt, rounds, cipherKey, iv);

				// Skip the public key fields.

				String keyAlg = dataReader.ReadString();
				// The public copy of the key is skipped field by field, using the field count for
				// its algorithm. An algorithm name matching none of these branches skips nothing,
				// and the next read is taken as the blob length.
				if (TextUtil.AreEqual(keyAlg, SshRsaName))
				{
					dataReader.ReadPrefixedBytes();
					dataReader.ReadPrefixedBytes();
				}
				else if (TextUtil.AreEqual(keyAlg, SshDssName))
				{
					dataReader.ReadPrefixedBytes();
					dataReader.ReadPrefixedBytes();
					dataReader.ReadPrefixedBytes();
					dataReader.ReadPrefixedBytes();
				}
				else if (keyAlg.StartsWith("ecdsa-sha2-", StringComparison.Ordinal))
				{
					dataReader.ReadString(); // curve name
					dataReader.ReadPrefixedBytes(); // point
				}
				else if (TextUtil.AreEqual(keyAlg, SshEd25519Name) ||
					TextUtil.AreEqual(keyAlg, SshEd448Name))
				{
					// Ed25519 and Ed448 keep only one public field here, so a single read skips
					// them.
					dataReader.ReadPrefixedBytes(); // public key
				}

				// Pull out the cipher blob.

				int blobLen = dataReader.ReadInt32();

				// If it is encrypted, decrypt the blob.

				if (TextUtil.AreEqual(cipher, "bcrypt"))
				{
					// Decryption happens only when the KDF name is exactly "bcrypt". The AES mode
					// comes from the first string: "-cbc" selects CBC and "-ctr" selects CtrMode.
					// A name without an "aes" prefix, or with neither suffix, throws.
					CertificateSigner dcipher = new CertificateSigner();
					if (!format.StartsWith("aes", StringComparison.Ordinal))
					{
						throw new MailException("Unsupported cipher name: " + format);
					}
					CipherMode mode;
					if (format.IndexOf("-cbc", StringComparison.Ordinal) > 0)
					{
						mode = CipherMode.CBC;
					}
					else if (format.IndexOf("-ctr", StringComparison.Ordinal) > 0)
					{
						mode = CtrMode;
					}
					else
					{
						throw new MailException("Unsupported cipher name: " + format);
					}
					dcipher.Initialize("aes", cipherKey, iv, true, mode, PaddingMode.None);
					// The whole blob is decrypted in one Finish call with no padding. The
					// plaintext therefore keeps the blob's length, including any padding bytes the
					// format appends.
					byte[] plain = dcipher.Finish(dataReader.ReadBytes(blobLen), 0, blobLen, true);
					// Set the reader over the decrypted key data.
					dataReader.Clear();
					// The reader is cleared and pointed at the plaintext, so the reads below work
					// the same whether or not the key was encrypted.
					dataReader.AssignSegment(plain, 0, plain.Length);
				}

				// Skip the check numbers.

				dataReader.ReadInt32();
				// The two check words are read and discarded, not compared. A wrong password
				// therefore shows up only as garbage in the fields below, or as a read failure.
				dataReader.ReadInt32();

				String type = dataReader.ReadString();

				// Private fields come in OpenSSH order. For RSA that is modulus, exponent, D,
				// InverseQ, P, Q. DP and DQ are not filled by this path.
				if (TextUtil.AreEqual(type, SshRsaName))
				{
					tepr.KeyType = 1;
					tepr.RsaParameters.Modulus = dataReader.ReadPrefixedBytes();
					tepr.RsaParameters.Exponent = dataReader.ReadPrefixedBytes();
					tepr.RsaParameters.D = dataReader.ReadPrefixedBytes();
					tepr.RsaParameters.InverseQ = dataReader.ReadPrefixedBytes();
					tepr.RsaParameters.P = dataReader.ReadPrefixedBytes();
					tepr.RsaParameters.Q = dataReader.ReadPrefixedBytes();
				}
				else if (TextUtil.AreEqual(type, SshDssName))
				{
					tepr.KeyType = 2;
					tepr.DsaParameters.P = dataReader.ReadPrefixedBytes();
					tepr.DsaParameters.Q = dataReader.ReadPrefixedBytes();
					tepr.DsaParameters.G = dataReader.ReadPrefixedBytes();
					tepr.DsaParameters.Y = dataReader.ReadPrefixedBytes();
					tepr.DsaParameters.X = dataReader.ReadPrefixedBytes();
				}
				else if (type.StartsWith("ecdsa-sha2-", StringComparison.Ordinal))
				{
					tepr.KeyType = 3;
					// The curve is found from its name string. The private scalar is padded or
					// trimmed by FitToLength to the curve's key size before it is stored.
					tepr.EcKey.CurveId = EcCurveHelper.GetCurveIdByName(dataReader.ReadString());
					tepr.EcKey.SetPublicKey(dataReader.ReadPrefixedBytes());
					tepr.EcKey.PrivateValue = EcParams.FitToLength(dataReader.ReadPrefixedBytes(), tepr.EcKey.GetKeySize());
				}
				else if (TextUtil.AreEqual(type, SshEd25519Name))
				{
					byte[] pub = dataReader.ReadPrefixedBytes();
					byte[] buffer = dataReader.ReadPrefixedBytes();
					String comment = dataReader.ReadString();
					// The private field holds twice the needed length, and only its first half is
					// kept as the private key. For example, a 64-byte field yields a 32-byte key.
					byte[] key = new byte[buffer.Length / 2];

					ArrayHelper.Copy(buffer, 0, key, 0, key.Length);

					tepr.KeyType = 4;

					tepr.EdKey.CurveId = 3;
					tepr.EdKey.PrivateKey = key;
					tepr.EdKey.PublicKey = pub;
					// The key comment that follows the key material is stored in the Attributes
					// table under "comment". ExportKey reads it back from there for OpenSSH
					// private export.
					PlatformHelper.DictionarySet(tepr.Attributes, "comment", comment);
				}
				else if (TextUtil.AreEqual(type, SshEd448Name))
				{
					byte[] pub = dataReader.ReadPrefixedBytes();
					byte[] buffer = dataReader.ReadPrefixedBytes();
					String comment = dataReader.ReadString();
					// Same layout as Ed25519. Only the curve id differs, 4 here instead of 3.
					byte[] key = new byte[buffer.Length / 2];

					ArrayHelper.Copy(buffer, 0, key, 0, key.Length);

					tepr.KeyType = 4;

					tepr.EdKey.CurveId = 4;
					tepr.EdKey.PrivateKey = key;
					tepr.EdKey.PublicKey = pub;
					PlatformHelper.DictionarySet(tepr.Attributes, "comment", comment);
				}
			}
			catch (MailException ipe)
			{
				// MailExceptions raised above pass through with their own messages. Any other
				// failure is caught below and rewrapped as code 271.
				throw ipe;
			}
			catch (CryptographicException e)
			{
				throw new MailException(271, "Failed to decode OpenSSH private key: " + MailException.GetMessage(e));
			}
			catch (Exception e)
			{
				throw new MailException(271, "Failed to decode OpenSSH private key: " + MailException.GetMessage(e));
			}
		}

		/// <summary>
		/// Decode a SubjectPublicKeyInfo file.
		/// </summary>
		/// <param name="tepr">Key to load public key into.</param>
		/// <param name="pem">Public key as a PEM encoded string.</param>
		public static void DecodePublicKeyText(CryptoKey tepr, String pem)
		{
			// Picks the key type from the PEM label, then hands the DER to ParsePublicKeyData.
			// checkPrivate stays false for the typed labels, which hold a bare key structure. It
			// becomes true only for the generic "PUBLIC KEY" label, which holds a
			// SubjectPublicKeyInfo.
			byte[] pub = null;
			bool checkPrivate = false;

			// The typed labels must be tested before the generic "PUBLIC KEY", because a header
			// such as "RSA PUBLIC KEY" also contains "PUBLIC KEY".
			if (pem.Contains("RSA PUBLIC"))
			{
				pub = TextUtil.DecodePem(TextUtil.GetBytes(pem), "RSA PUBLIC KEY");
				tepr.KeyType = 1;
			}
			else if (pem.Contains("DSA PUBLIC"))
			{
				pub = TextUtil.DecodePem(TextUtil.GetBytes(pem), "DSA PUBLIC KEY");
				tepr.KeyType = 2;
			}
			else if (pem.Contains("EC PUBLIC"))
			{
				pub = TextUtil.DecodePem(TextUtil.GetBytes(pem), "EC PUBLIC KEY");
				tepr.KeyType = 3;
			}
			else if (pem.Contains("PUBLIC KEY"))
			{
				checkPrivate = true;
				pub = TextUtil.DecodePem(TextUtil.GetBytes(pem), "PUBLIC KEY");

				// Only the generic form carries an algorithm OID. Two RSA OIDs map to type 1, and
				// all four 1.3.101 OIDs map to type 4. Any other OID is rejected with code 271.
				String keyAlg = GetPublicKeyOid(pub);

				if (keyAlg.Equals("1.2.840.113549.1.1.1") ||
					keyAlg.Equals("1.2.840.113549.1.1.10"))
				{
					tepr.KeyType = 1;
				}
				else if (keyAlg.Equals("1.2.840.10040.4.1"))
				{
					tepr.KeyType = 2;
				}
				else if (keyAlg.Equals("1.2.840.10045.2.1"))
				{
					tepr.KeyType = 3;
				}
				else if (
					keyAlg.Equals("1.3.101.112") ||
					keyAlg.Equals("1.3.101.113") ||
					keyAlg.Equals("1.3.101.110") ||
					keyAlg.Equals("1.3.101.111"))
				{
					tepr.KeyType = 4;
				}
				else
				{
					String error = "Unknown algorithm OID: " + keyAlg;
					throw new MailException(271, error);
				}
			}
			else
			{
				throw new MailException(271, "Unknown key format.");
			}

			// ParsePublicKeyData reads KeyType, so it must be set before this call.
			ParsePublicKeyData(tepr, pub, checkPrivate);
		}

		/// <summary>
		/// Loads public key bytes of the given key type.
		/// </summary>
		/// <param name="key">Key to store the public key in.</param>
		/// <param name="keyType">Key type.</param>
		/// <param name="keyData">Key bytes.</param>
		public static void LoadPublicKeyBytes(CryptoKey key, int keyType, byte[] keyData)
		{
			key.KeyType = keyType;
			// The data is treated as wrapped only when GetPublicKeyOid finds an algorithm OID in
			// it. A bare structure yields "", so it is parsed as an unwrapped key of the given
			// type.
			ParsePublicKeyData(key, keyData, !TextUtil.IsNullOrEmpty(GetPublicKeyOid(keyData)));
		}

		/// <summary>
		/// Decodes an RFC 5208/PKCS#8/SubjectPublicKeyInfo format public key.
		/// </summary>
		/// <param name="req">Key to store key in.</param>
		/// <param name="keyData">Key bytes.</param>
		/// <param name="checkPrivate">Set to true when the key is wrapped in a SubjectPublicKeyInfo.</param>
		private static void ParsePublicKeyData(CryptoKey req, byte[] keyData, bool checkPrivate)
		{
			// All parse failures, including index errors from a malformed tree, are caught below
			// and reduced to a message. That message is rethrown as one MailException with code
			// 280.
			String error = "";
			try
			{
				Asn1Detector root = new Asn1Detector(keyData);
				root.Decode();

				if (req.KeyType == 1)
				{
					// A wrapped RSA key is the algorithm sequence plus a bit string. The bit
					// string holds an inner sequence of modulus and exponent, so it is decoded a
					// second time. A bare key has those two integers directly as children 0 and 1.
					if (checkPrivate)
					{
						String keyAlg = GetPublicKeyOid(keyData);

						if (!"1.2.840.113549.1.1.1".Equals(keyAlg) &&
							!"1.2.840.113549.1.1.10".Equals(keyAlg))
						{
							throw new Exception("Invalid PKCS8 RSA key data.");
						}

						root = new Asn1Detector(root.GetChild(1).GetBitStringData());
						root.Decode();

						req.RsaParameters.Modulus = root.GetChild(0).GetValue();
						req.RsaParameters.Exponent = root.GetChild(1).GetValue();
					}
					else
					{
						req.RsaParameters.Modulus = root.GetChild(0).GetValue();
						req.RsaParameters.Exponent = root.GetChild(1).GetValue();
					}
				}
				else if (req.KeyType == 2)
				{
					// For wrapped DSA, P, Q and G come from the parameters of the algorithm
					// identifier, at child 0 then child 1. The bit string holds only the Y
					// integer. A bare key lists P, Q, G and Y as children 0 to 3.
					if (checkPrivate)
					{
						String keyAlg = GetPublicKeyOid(keyData);

						if (!"1.2.840.10040.4.1".Equals(keyAlg))
						{
							throw new Exception("Invalid PKCS8 DSA key data");
						}

						req.DsaParameters.P = root.GetChild(0).GetChild(1).GetChild(0).GetValue();
						req.DsaParameters.Q = root.GetChild(0).GetChild(1).GetChild(1).GetValue();
						req.DsaParameters.G = root.GetChild(0).GetChild(1).GetChild(2).GetValue();

						root = new Asn1Detector(root.GetChild(1).GetBitStringData());
						root.Decode();

						req.DsaParameters.Y = root.GetValue();
					}
					else
					{
						req.DsaParameters.P = root.GetChild(0).GetValue();
						req.DsaParameters.Q = root.GetChild(1).GetValue();
						req.DsaParameters.G = root.GetChild(2).GetValue();
						req.DsaParameters.Y = root.GetChild(3).GetValue();
					}
				}
				else if (req.KeyType == 3)
				{
					// The EC branch checks the OID whatever checkPrivate says. EC public keys are
					// therefore always read in the wrapped layout, including those under an "EC
					// PUBLIC KEY" label.
					String keyAlg = GetPublicKeyOid(keyData);

					if (!"1.2.840.10045.2.1".Equals(keyAlg))
					{
						throw new Exception("Invalid PKCS8 ECC key data");
					}

					// The algorithm parameter is either a curve OID or explicit curve parameters.
					if (root.GetChild(0).GetChild(1).GetTag() == 48)
					{
						// Tag 48 is a DER SEQUENCE. In that case the parameter is an explicit
						// curve description, which is parsed and matched to a known curve id.
						// Otherwise it is read as a curve OID.
						EcCurveData curve = ParseCurveParameters(root.GetChild(0).GetChild(1).GetValue());
						req.EcKey.CurveId = EcCurveHelper.GetCurveId(curve);
					}
					else
					{
						req.EcKey.SetCurveOid(root.GetChild(0).GetChild(1).GetObjectId());
					}

					// Import the public key number.
					req.EcKey.SetPublicKey(root.GetChild(1).GetBitStringData());
				}
				else if (req.KeyType == 4)
				{
					// For Ed and X keys, the curve comes from the OID inside the algorithm
					// identifier. The public key is the raw bit string content, and no private
					// part is set.
					req.EdKey.SetCurveOid(root.GetChild(0).GetChild(0).GetObjectId());
					req.EdKey.PublicKey = root.GetChild(1).GetBitStringData();
				}
				else
				{
					throw new MailException(280, "Unknown key type.");
				}
			}
			catch (Exception ee)
			{
				// GetMessage reduces the exception to text. An exception whose message is empty
				// therefore leaves error empty, and nothing is thrown below.
				error = MailException.GetMessage(ee);
			}

			if (!TextUtil.IsNullOrEmpty(error))
			{
				throw new MailException(280, "Error decoding key: " + error);
			}
		}

		/// <summary>
		/// Decode a PrivateKeyInfo format file.
		/// </summary>
		/// <param name="tepr">Key to load private key into.</param>
		/// <param name="pem">Private key as a PEM encoded string.</param>
		public static void DecodePrivateKeyText(CryptoKey tepr, String pem)
		{
			// Mirrors DecodePublicKeyText for private keys. The typed labels mean a bare
			// PKCS#1-style or SEC1-style structure, and the generic "PRIVATE KEY" label means a
			// PKCS#8 PrivateKeyInfo.
			byte[] priv = null;
			bool checkPrivate = false;

			// As with public keys, the typed labels are tested first because each of them also
			// contains "PRIVATE KEY".
			if (pem.Contains("RSA PRIVATE"))
			{
				priv = TextUtil.DecodePem(TextUtil.GetBytes(pem), "RSA PRIVATE KEY");
				tepr.KeyType = 1;
			}
			else if (pem.Contains("DSA PRIVATE"))
			{
				priv = TextUtil.DecodePem(TextUtil.GetBytes(pem), "DSA PRIVATE KEY");
				tepr.KeyType = 2;
			}
			else if (pem.Contains("EC PRIVATE"))
			{
				priv = TextUtil.DecodePem(TextUtil.GetBytes(pem), "EC PRIVATE KEY");
				tepr.KeyType = 3;
			}
			else if (pem.Contains("PRIVATE KEY"))
			{
				checkPrivate = true;

				// Only the generic label is PKCS#8. Its algorithm OID, read by GetPrivateKeyOid,
				// selects the key type with the same mapping used for public keys.
				priv = TextUtil.DecodePem(TextUtil.GetBytes(pem), "PRIVATE KEY");

				// Determine which key it decoded to.
				String keyAlg = GetPrivateKeyOid(priv);

				if (keyAlg.Equals("1.2.840.113549.1.1.1") ||
					keyAlg.Equals("1.2.840.113549.1.1.10"))
				{
					tepr.KeyType = 1;
				}
				else if (keyAlg.Equals("1.2.840.10040.4.1"))
				{
					tepr.KeyType = 2;
				}
				else if (keyAlg.Equals("1.2.840.10045.2.1"))
				{
					tepr.KeyType = 3;
				}
				else if (
					keyAlg.Equals("1.3.101.112") ||
					keyAlg.Equals("1.3.101.113") ||
					keyAlg.Equals("1.3.101.110") ||
					keyAlg.Equals("1.3.101.111"))
				{
					tepr.KeyType = 4;
				}
				else
				{
					String error = "Unknown algorithm OID: " + keyAlg;
					throw new MailException(271, error);
				}
			}
			else
			{
				throw new MailException(271, "Unknown key format.");
			}
			ParsePrivateKeyData(tepr, priv, checkPrivate);
		}

		/// <summary>
		/// Loads private key bytes of the given key type.
		/// </summary>
		/// <param name="key">Key to store the private key in.</param>
		/// <param name="keyType">Key type.</param>
		/// <param name="keyData">Key bytes.</param>
		public static void LoadPrivateKeyBytes(CryptoKey key, int keyType, byte[] keyData)
		{
			key.KeyType = keyType;
			// The data counts as PKCS#8 only when it starts with a version INTEGER followed by an
			// algorithm SEQUENCE holding an OID. Otherwise it is parsed as a bare structure of the
			// given key type.
			ParsePrivateKeyData(key, keyData, !TextUtil.IsNullOrEmpty(GetPrivateKeyOid(keyData)));
		}

		/// <summary>
		/// Decodes an RFC 5208/PKCS#8/PrivateKeyInfo ASN.1 format key.
		/// </summary>
		/// <param name="req">Key to store key in.</param>
		/// <param name="keyData">Key bytes.</param>
		/// <param name="checkPrivate">Set to true when the key is wrapped in a PrivateKeyInfo.</param>
		private static void ParsePrivateKeyData(CryptoKey req, byte[] keyData, bool checkPrivate)
		{
			// Same error handling as ParsePublicKeyData: any failure becomes a single
			// MailException with code 280.
			String error = "";
			try
			{
				Asn1Detector root = new Asn1Detector(keyData);
				root.Decode();

				if (req.KeyType == 1)
				{
					// Need to make the second half of an RFC5208 tuple as the input for an RSA key
					// 2: AlgorithmIdentifier
					// 3: PrivateKey

					if (checkPrivate)
					{
						String keyAlg = GetPrivateKeyOid(keyData);

						if (!"1.2.840.113549.1.1.1".Equals(keyAlg) &&
							!"1.2.840.113549.1.1.10".Equals(keyAlg))
						{
							throw new Exception("Invalid PKCS8 RSA key data");
						}

						// A PrivateKeyInfo holds version, AlgorithmIdentifier and a privateKey
						// OCTET STRING at child 2. The content of that octet string is decoded as
						// the inner RSA private key. Both branches then read the same children, 1
						// to 8, because child 0 is the inner version.
						root = new Asn1Detector(root.GetChild(2).GetValue());
						root.Decode();

						req.RsaParameters.Modulus = root.GetChild(1).GetValue();
						req.RsaParameters.Exponent = root.GetChild(2).GetValue();
						req.RsaParameters.D = root.GetChild(3).GetValue();
						req.RsaParameters.P = root.GetChild(4).GetValue();
						req.RsaParameters.Q = root.GetChild(5).GetValue();
						req.RsaParameters.DP = root.GetChild(6).GetValue();
						req.RsaParameters.DQ = root.GetChild(7).GetValue();
						req.RsaParameters.InverseQ = root.GetChild(8).GetValue();
					}
					else
					{
						req.RsaParameters.Modulus = root.GetChild(1).GetValue();
						req.RsaParameters.Exponent = root.GetChild(2).GetValue();
						req.RsaParameters.D = root.GetChild(3).GetValue();
						req.RsaParameters.P = root.GetChild(4).GetValue();
						req.RsaParameters.Q = root.GetChild(5).GetValue();
						req.RsaParameters.DP = root.GetChild(6).GetValue();
						req.RsaParameters.DQ = root.GetChild(7).GetValue();
						req.RsaParameters.InverseQ = root.GetChild(8).GetValue();
					}
					// Runs after both branches. DP, DQ and InverseQ are recomputed from D, P and
					// Q, replacing the values just parsed whenever all three are present.
					CertificateHelper.ComputeCrtParameters(req);
				}
				else if (req.KeyType == 2)
				{
					if (checkPrivate)
					{
						String keyAlg = GetPrivateKeyOid(keyData);

						if (!"1.2.840.10040.4.1".Equals(keyAlg))
						{
							throw new Exception("Invalid PKCS8 DSA key data");
						}

						// P, Q and G sit in the parameters of the algorithm identifier at child 1.
						// X is the integer wrapped in the privateKey octet string. The bare form
						// lists P, Q, G, Y and X after a version at child 0.
						req.DsaParameters.P = root.GetChild(1).GetChild(1).GetChild(0).GetValue();
						req.DsaParameters.Q = root.GetChild(1).GetChild(1).GetChild(1).GetValue();
						req.DsaParameters.G = root.GetChild(1).GetChild(1).GetChild(2).GetValue();

						root = new Asn1Detector(root.GetChild(2).GetValue());
						root.Decode();

						req.DsaParameters.X = root.GetValue();
					}
					else
					{
						req.DsaParameters.P = root.GetChild(1).GetValue();
						req.DsaParameters.Q = root.GetChild(2).GetValue();
						req.DsaParameters.G = root.GetChild(3).GetValue();
						req.DsaParameters.Y = root.GetChild(4).GetValue();
						req.DsaParameters.X = root.GetChild(5).GetValue();
					}
				}
				else if (req.KeyType == 3)
				{
					// Handles both a bare EC private key structure and one wrapped in PKCS#8.
					// Either way, the private scalar is read from child 1 of the inner structure.
					Asn1Detector paramsTagged, paramsPublic;
					if (checkPrivate)
					{
						String keyAlg = GetPrivateKeyOid(keyData);

						if (!"1.2.840.10045.2.1".Equals(keyAlg))
						{
							throw new Exception("Invalid PKCS8 ECC key data");
						}

						// The algorithm parameter is either a curve OID or explicit curve parameters.
						if (root.GetChild(1).GetChild(1).GetTag() == 48)
						{
							// Tag 48 is an explicit curve parameter SEQUENCE, which is mapped to a
							// curve id. Any other tag is read as a named curve OID.
							EcCurveData curve = ParseCurveParameters(root.GetChild(1).GetChild(1).GetValue());
							req.EcKey.CurveId = EcCurveHelper.GetCurveId(curve);
						}
						else
						{
							req.EcKey.SetCurveOid(root.GetChild(1).GetChild(1).GetObjectId());
						}

						// Swap root off the container.
						root = root.GetChild(2).GetOctetStringNode();
						root.Decode();
					}

					// Import the private key number.
					req.EcKey.PrivateValue = root.GetChild(1).GetValue();

					// Start looking at key option data.
					paramsTagged = null;
					paramsPublic = null;
					// After version and private key, the optional fields are the context tags [0]
					// for curve parameters and [1] for the public key. With four children both are
					// present. With three, the one present is identified by a constructed bit 0x20
					// and tag number 0 or 1.
					if (root.GetChildCount() == 4)
					{
						paramsTagged = root.GetChild(2).GetChild(0);
						paramsPublic = root.GetChild(3).GetChild(0);
					}
					else if (root.GetChildCount() == 3)
					{
						if ((root.GetChild(2).GetTag() & 0x20) == 0x20 && (root.GetChild(2).GetTag() & 0x0F) == 0)
						{
							paramsTagged = root.GetChild(2).GetChild(0);
						}
						if ((root.GetChild(2).GetTag() & 0x20) == 0x20 && (root.GetChild(2).GetTag() & 0x0F) == 1)
						{
							paramsPublic = root.GetChild(2).GetChild(0);
						}
					}

					// Import the curve id number.
					if (paramsTagged != null)
					{
						// Inside [0], a value with the 0x10 bit set is a SEQUENCE of explicit
						// curve parameters. Anything else is taken as a curve OID. This can
						// replace a curve already set from the PKCS#8 algorithm identifier.
						if ((paramsTagged.GetTag() & 0x10) == 0x10)
						{
							EcCurveData curve = ParseCurveParameters(paramsTagged.GetValue());
							req.EcKey.CurveId = EcCurveHelper.GetCurveId(curve);
						}
						else
						{
							req.EcKey.SetCurveOid(paramsTagged.GetObjectId());
						}
					}

					// Import the public key number.
					if (paramsPublic != null)
					{
						req.EcKey.SetPublicKey(paramsPublic.GetBitStringData());
					}
					else
					{
						// Complete is called only when no [1] public key was found.
						req.EcKey.Complete();
					}
				}
				else if (req.KeyType == 4)
				{
					// The curve OID comes from the algorithm identifier at child 1, and the
					// privateKey octet string is at child 2.
					req.EdKey.SetCurveOid(root.GetChild(1).GetChild(0).GetObjectId());

					// Unwrap the private key blob.
					Asn1Detector pkBlob = new Asn1Detector(root.GetChild(2).GetValue());
					// The octet string content is itself a DER OCTET STRING, so it is processed
					// once more, and the inner value becomes the raw private key.
					pkBlob.Process();

					req.EdKey.PrivateKey = pkBlob.GetValue();

					// Optional fields start at child 3. Only a primitive element whose tag has
					// both bits 0x81 set, such as the context-specific [1], is taken as the public
					// key. A constructed element like [0] attributes is skipped.
					for (int i = 3; root.GetChildCount() > i; i++)
					{
						if ((root.GetChild(i).GetTag() & 0x20) != 0x20 &&
						   (root.GetChild(i).GetTag() & 0x81) == 0x81)
						{
							req.EdKey.PublicKey = root.GetChild(i).GetValue();
						}
					}

					req.EdKey.Complete();
				}
				else
				{
					throw new MailException(280, "Unknown key type.");
				}
			}
			catch (Exception e)
			{
				error = MailException.GetMessage(e);
			}

			if (!TextUtil.IsNullOrEmpty(error))
			{
				// The message is wrapped in code 280 whichever branch failed, including the
				// "Unknown key type" error raised above.
				throw new MailException(280, "Error decoding key: " + error);
			}
		}

		/// <summary>
		/// Decode a key from a PEM string.
		/// </summary>
		/// <param name="req">Key to load key into.</param>
		/// <param name="pem">Key as a PEM encoded string.</param>
		public static void ImportPemKey(CryptoKey req, String pem)
		{
			AsymmetricKey kp = null;
			// Text that contains "PRIVATE KEY" goes to the PEM private key parser, and anything
			// else to the Base64 parser. For example, an "RSA PUBLIC KEY" PEM takes the Base64
			// path. Either way, the parsed AsymmetricKey is copied into req.
			if (pem.Contains("PRIVATE KEY"))
			{
				kp = ParsePrivateKeyPem(pem);
			}
			else
			{
				kp = ParsePrivateKeyBase64(pem);
			}

			CopyKeyDataToTarget(req, kp);
		}

		/// <summary>
		/// Decode a key file.
		/// </summary>
		/// <param name="req">Key to load key into.</param>
		/// <param name="pem">Key as a PEM encoded string.</param>
		public static void ImportKeyText(CryptoKey req, String pem)
		{
			// Only these four traditional headers use ImportPemKey. All other text, including
			// PKCS#8, SubjectPublicKeyInfo and non-PEM forms, goes to ParsePemKey.
			if (pem.Contains("BEGIN RSA PRIVATE KEY") ||
				pem.Contains("BEGIN RSA PUBLIC KEY") ||
				pem.Contains("BEGIN DSA PRIVATE KEY") ||
				pem.Contains("BEGIN EC PRIVATE KEY"))
			{
				ImportPemKey(req, pem);
			}
			else
			{
				ParsePemKey(req, pem);
			}
		}

		/// <summary>
		/// Takes a PEM key and packages it into PKCS1 (RFC3447).
		/// </summary>
		/// <param name="key">Key in PEM format.</param>
		/// <returns>PKCS1 string.</returns>
		public static String ConvertToPkcs1(String key)
		{
			CryptoKey req = new CryptoKey();

			// The key is first parsed into a fresh CryptoKey, then re-exported through
			// ExportByFormat with the "PKCS1" format name.
			ParsePemKey(req, key);

			return ExportByFormat(req, "PKCS1");
		}

		/// <summary>
		/// Converts a PEM key to a password protected PuTTY private key.
		/// </summary>
		/// <param name="key">Private key in PEM format.</param>
		/// <param name="password">Password for the exported key.</param>
		/// <param name="comment">Comment for the exported key.</param>
		/// <returns>The PuTTY private key.</returns>
		public static String ExportKeyWithPassword(String key, String password, String comment)
		{
			CryptoKey req = new CryptoKey();
			ParsePemKey(req, key);
			// The PuTTY key bytes from ExportPuttyPrivateKey are turned back into a string with
			// TextUtil.GetString.
			return TextUtil.GetString(ExportPuttyPrivateKey(req, password, comment));
		}

		/// <summary>
		/// Derives the CRT values of an RSA private key.
		/// </summary>
		/// <param name="req">Key containing private key.</param>
		public static void ComputeCrtParameters(CryptoKey req)
		{
			// Returns without change unless D, P and Q are all non-empty.
			if (req.RsaParameters.D == null || req.RsaParameters.D.Length == 0 ||
				 req.RsaParameters.P == null || req.RsaParameters.P.Length == 0 ||
				 req.RsaParameters.Q == null || req.RsaParameters.Q.Length == 0)
			{
				return;
			}

			AsnInteger d = new AsnInteger(1, req.RsaParameters.D);
			AsnInteger p = new AsnInteger(1, req.RsaParameters.P);
			AsnInteger q = new AsnInteger(1, req.RsaParameters.Q);

			// DP = d mod (p-1), DQ = d mod (q-1), and InverseQ = q^-1 mod p. For example, with
			// p=11, q=13 and d=103: DP = 103 mod 10 = 3, DQ = 103 mod 12 = 7, and InverseQ = 6,
			// because 13*6 = 78 = 7*11 + 1.
			req.RsaParameters.DP = d.Mod(p.Subtract(AsnInteger.One)).ToByteArray();
			req.RsaParameters.DQ = d.Mod(q.Subtract(AsnInteger.One)).ToByteArray();
			req.RsaParameters.InverseQ = q.ModInverse(p).ToByteArray();
		}

		/// <summary>
		/// Exports a key based on the format and type.
		/// </summary>
		/// <param name="request">Certificate/Key being exported.</param>
		/// <param name="format">The export format.</param>
		/// <param name="isPrivate">Set to True for private key export.</param>
		/// <param name="password">Password used to encrypt private keys.</param>
		/// <param name="exportOptions">Hashtable of key/value pairs for options.</param>
		/// <param name="storeType">Certificate store type.</param>
		/// <param name="clientFile">Optional client application file path.</param>
		/// <returns>Byte array containing the exported certificate blob.</returns>
		public static byte[] ExportKey(CertificateStore request, String format, bool isPrivate, String password, Hashtable exportOptions, String storeType, String clientFile)
		{
			// Each branch below matches one format name. A branch that finds nothing to export
			// does not return but falls through to the unsupported-format error at the end.
			if (request.IsEmpty())
			{
				throw new MailException(288, "A valid certificate must be loaded before exporting.");
			}
			// Private export is refused outright when the store holds a key bag.
			if (isPrivate && request.HasKeyBag())
			{
				throw new MailException(288, "Cannot export PKCS#11 certificate's private key");
			}

			// The "Comment" option defaults to "". It is used by the SSH public, SSH2 private and
			// PPK exports.
			String comment = (PlatformHelper.DictionaryGet(exportOptions, "Comment") == null) ? "" : (String)PlatformHelper.DictionaryGet(exportOptions, "Comment");

			if (TextUtil.AreEqual(format, "Auto"))
			{
				// Auto picks the richest form available. A PKCS#12 store with private export gives
				// PKCS#12. Otherwise it tries certificate PEM, then PKCS#8 of the key container,
				// private or public.
				if (request.HasPkcs12() & isPrivate)
				{
					return EncodePkcs12(request.CurrentCertificate().Parsed.Certificate, password, request.ActiveKeyContainer(), null, storeType, clientFile);
				}
				else if (request.GetCertificateData().Length != 0)
				{
					return TextUtil.EncodePem(request.GetCertificateData(), "CERTIFICATE");
				}
				else if (request.HasKeyContainer())
				{
					if (isPrivate)
					{
						if (!request.HasPrivateKey())
						{
							throw new MailException(288, "Cannot export public key to PKCS8 private key format.");
						}
						return TextUtil.GetBytes(ExportPrivatePkcs8(request.ActiveKeyContainer(), password));
					}
					else
					{
						return TextUtil.GetBytes(ExportPublicPkcs8(request.ActiveKeyContainer()));
					}
				}
			}
			else if (TextUtil.AreEqual(format, "PFX") || TextUtil.AreEqual(format, "PKCS12"))
			{
				if (request.HasPkcs12())
				{
					return EncodePkcs12(request.CurrentCertificate().Parsed.Certificate, password, request.ActiveKeyContainer(), null, storeType, clientFile);
				}
				else if (request.HasKeyContainer())
				{
					// With only a key container, a certificate is generated for it, using the
					// "FakeCertSubject" option, because PKCS#12 output is built around a
					// certificate. The container's private key is included only if it has one.
					String fakeCertSubject = (String)PlatformHelper.DictionaryGet(exportOptions, "FakeCertSubject");

					CertificateAsn fakeCert = CreateFakeCertificate(request.ActiveKeyContainer(), fakeCertSubject);

					if (!request.ActiveKeyContainer().HasPrivateKey())
					{
						return EncodePkcs12(fakeCert, password, null, null, storeType, clientFile);
					}
					else
					{
						return EncodePkcs12(fakeCert, password, request.ActiveKeyContainer(), null, storeType, clientFile);
					}
				}
				else if (request.HasPlainCertificate())
				{
					// A plain certificate is packed into PKCS#12 with no key.
					return EncodePkcs12(request.CurrentCertificate().Parsed.Certificate, password, null, null, storeType, clientFile);
				}
			}
			else if (TextUtil.AreEqual(format, "P7B"))
			{
				if (request.HasCertBag())
				{
					// An existing certificate bag is returned as its raw bytes. Without one, a new
					// signed message is built holding the certificate data.
					return request.GetRawData();
				}
				else if (request.HasKeyContainer())
				{
					throw new MailException(288, "Cannot export key to P7B format.");
				}
				else
				{
					ByteBuilder p7b = Pkcs7Store.CreateSignedMessage();
					Pkcs7Store.AddContent(p7b, request.GetCertificateData());
					return p7b.ToArray();
				}
			}
			else if (TextUtil.AreEqual(format, "X509"))
			{
				if (request.HasKeyContainer())
				{
					throw new MailException(288, "Cannot export key to X509 format.");
				}
				else
				{
					return TextUtil.EncodePem(request.GetCertificateData(), "CERTIFICATE");
				}
			}
			else if (TextUtil.AreEqual(format, "XML"))
			{
				// Public XML export of a store with certificate data returns an X509Data element
				// with the Base64 certificate. Otherwise an RSA or DSA key container is written in
				// the XML key format. EC and Ed keys are refused.
				if (!isPrivate && request.GetCertificateData().Length != 0)
				{
					return TextUtil.GetBytes("<X509Data><X509Certificate>" + TextUtil.GetString(TextUtil.EncodeBase64(request.GetCertificateData())) + "</X509Certificate></X509Data>");
				}
				else if (request.ActiveKeyContainer() != null)
				{
					if (isPrivate && !request.HasPrivateKey())
					{
						throw new MailException(288, "Cannot export public key to XML private key format.");
					}

					if (request.HasRsaKey())
					{
						if (!isPrivate)
						{
							return TextUtil.GetBytes(EncodeRsaXml(request.ExportRsaPublic(), false));
						}
						else
						{
							return TextUtil.GetBytes(EncodeRsaXml(request.ExportRsaPrivate(), true));
						}
					}
					else if (request.HasDsaKey())
					{
						if (!isPrivate)
						{
							return TextUtil.GetBytes(EncodeDsaXml(request.ExportDsaPublic(), false));
						}
						else
						{
							return TextUtil.GetBytes(EncodeDsaXml(request.ExportDsaPrivate(), true));
						}
					}
					else
					{
						throw new MailException(288, "Cannot export ECDSA key or EdDSA key to XML format.");
					}
				}
			}
			else if (TextUtil.AreEqual(format, "PKCS8"))
			{
				if (request.ActiveKeyContainer() == null)
				{
					throw new MailException(288, "Cannot export certificate to PKCS8 format.");
				}
				else if (isPrivate)
				{
					if (!request.HasPrivateKey())
					{
						throw new MailException(288, "Cannot export public key to PKCS8 private key format.");
					}
					else
					{
						return TextUtil.GetBytes(ExportPrivatePkcs8(request.ActiveKeyContainer(), password));
					}
				}
				else
				{
					return TextUtil.GetBytes(ExportPublicPkcs8(request.ActiveKeyContainer()));
				}
			}
			else if (TextUtil.AreEqual(format, "PEM"))
			{
				if (isPrivate)
				{
					// PEM is resolved by calling ExportKey again with a concrete format. Private
					// RSA or DSA keys go to PKCS1 and other private keys to PKCS8. A public export
					// goes to X509 when a certificate is loaded, and to PKCS1 or PKCS8 otherwise.
					return ExportKey(request, (request.ActiveKeyContainer().IsRsa() || request.ActiveKeyContainer().IsDsa()) ? "PKCS1" : "PKCS8", true, password, exportOptions, storeType, clientFile);
				}
				else if (request.CurrentCertificate() != null)
				{
					return ExportKey(request, "X509", false, password, exportOptions, storeType, clientFile);
				}
				else if (request.ActiveKeyContainer() != null)
				{
					return ExportKey(request, (request.ActiveKeyContainer().IsRsa() || request.ActiveKeyContainer().IsDsa()) ? "PKCS1" : "PKCS8", false, password, exportOptions, storeType, clientFile);
				}
			}
			else if (TextUtil.AreEqual(format, "PKCS1"))
			{
				if (request.ActiveKeyContainer() == null)
				{
					throw new MailException(288, "Cannot export certificate to PKCS1 format.");
				}
				else if (isPrivate)
				{
					if (!request.HasPrivateKey())
					{
						throw new MailException(288, "Cannot export public key to PKCS1/PEM private key format.");
					}
					return TextUtil.GetBytes(ExportPrivatePkcs1(request.ActiveKeyContainer(), password));
				}
				else
				{
					return TextUtil.GetBytes(ExportPublicPkcs1(request.ActiveKeyContainer()));
				}
			}
			else if (format.ToLower(CultureInfo.InvariantCulture).StartsWith("openssh", StringComparison.Ordinal))
			{
				if (request.ActiveKeyContainer() == null)
				{
					throw new MailException(288, "Cannot export certificate to OpenSSH format.");
				}
				else if (isPrivate)
				{
					if (!request.HasPrivateKey())
					{
						throw new MailException(288, "Cannot export public key to OpenSSHPrivateKey format.");
					}

					// Private OpenSSH export takes its comment from the key's own "comment"
					// attribute, such as the one set by DecodeOpenSshPrivateKey, not from the
					// "Comment" option.
					String keyComment = (PlatformHelper.DictionaryGet(request.ActiveKeyContainer().Attributes, "comment") == null)
							? ""
							: (String)PlatformHelper.DictionaryGet(request.ActiveKeyContainer().Attributes, "comment");

					return TextUtil.GetBytes(ExportOpenSshPrivateKey(request.ActiveKeyContainer(), password, keyComment));
				}
				else
				{
					string[] retSplitA = TextUtil.Split(format, "|", true);
					// A format may carry a line length after "|". For example, "OpenSSH|64" wraps
					// at 64 and plain "OpenSSH" at 72. A non-numeric suffix makes int.Parse throw
					// FormatException.
					int lineLen = retSplitA.Length > 1 ? int.Parse(retSplitA[1]) : 72;
					return TextUtil.GetBytes(ExportSshPublicKey(request.ActiveKeyContainer(), false, lineLen, comment));
				}
			}
			else if (format.ToLower(CultureInfo.InvariantCulture).StartsWith("ssh2publickey", StringComparison.Ordinal))
			{
				if (request.ActiveKeyContainer() == null)
				{
					throw new MailException(288, "Cannot export certificate to SSH2PublicKey format.");
				}
				else
				{
					string[] retSplitA = TextUtil.Split(format, "|", true);
					int lineLen = retSplitA.Length > 1 ? int.Parse(retSplitA[1]) : 72;
					return TextUtil.GetBytes(ExportSshPublicKey(request.ActiveKeyContainer(), true, lineLen, comment));
				}
			}
			else if (format.ToLower(CultureInfo.InvariantCulture).StartsWith("ssh2privatekey", StringComparison.Ordinal))
			{
				if (request.ActiveKeyContainer() == null)
				{
					throw new MailException(288, "Cannot export certificate to SSH2PublicKey format.");
				}
				else
				{
					string[] retSplitA = TextUtil.Split(format, "|", true);
					int lineLen = retSplitA.Length > 1 ? int.Parse(retSplitA[1]) : 72;
					return TextUtil.GetBytes(ExportSshPrivateKey(request.ActiveKeyContainer(), lineLen, comment, password));
				}
			}
			else if (TextUtil.AreEqual(format, "JWK"))
			{
				if (request.ActiveKeyContainer() == null)
				{
					throw new MailException(288, "Cannot export certificate to JWK format.");
				}
				else
				{
					// The container's Attributes are replaced by the "CertAttrs" option before the
					// JWK is built, which discards any attributes it held before.
					request.ActiveKeyContainer().Attributes = (Hashtable)PlatformHelper.DictionaryGet(exportOptions, "CertAttrs");

					if (isPrivate && !request.HasPrivateKey())
					{
						throw new MailException(288, "Cannot export public key to JWK private key format.");
					}
					return TextUtil.GetBytes(ExportJwk(request.ActiveKeyContainer(), isPrivate));
				}
			}
			else if (TextUtil.AreEqual(format, "PPK"))
			{
				if (request.ActiveKeyContainer() == null)
				{
					throw new MailException(288, "Cannot export certificate to PPK format.");
				}
				else if (!request.HasPrivateKey())
				{
					throw new MailException(288, "Cannot export public key to PPK format.");
				}
				else
				{
					return ExportPuttyPrivateKey(request.ActiveKeyContainer(), password, comment);
				}
			}
			// Reached for unknown format names, and for known branches that found nothing to
			// export.
			throw new MailException(292, "Unsupported export format: " + format);
		}

		/// <summary>
		/// Generate an ECC, EdDSA, DSA or RSA key pair.
		/// </summary>
		/// <param name="algorithm">Name of algorithm for the keypair.</param>
		/// <param name="bits">Number of bits for key.</param>
		/// <returns>A CryptoKey containing the key.</returns>
		public static CryptoKey CreateKeyByAlgorithm(String algorithm, int bits)
		{
			// RSA and DSA use bits. For ECDSA, Ed and X keys the curve comes from the name alone,
			// and bits is ignored.
			CryptoKey req = new CryptoKey();
			if (TextUtil.AreEqual(algorithm, "RSA"))
			{
				RSAParameters key = CertificateSigner.GenerateRsaKey(bits);

				req.KeyType = 1;
				req.RsaParameters = key;
			}
			else if (TextUtil.AreEqual(algorithm, "DSA"))
			{
				DSAParameters key = CertificateSigner.GenerateDsaKey(bits);

				req.KeyType = 2;
				req.DsaParameters = key;
			}
			else if (algorithm.ToUpper(CultureInfo.InvariantCulture).StartsWith("ECDSA", StringComparison.Ordinal))
			{
				// The prefix test ignores case, but each full name is matched by
				// TextUtil.AreEqual. A name with the ECDSA prefix that matches no entry throws
				// CryptographicException.
				int algid;
				if (TextUtil.AreEqual(algorithm, "ECDSA_P256"))
				{
					algid = 0;
				}
				else if (TextUtil.AreEqual(algorithm, "ECDSA_P384"))
				{
					algid = 1;
				}
				else if (TextUtil.AreEqual(algorithm, "ECDSA_P521"))
				{
					algid = 2;
				}
				else if (TextUtil.AreEqual(algorithm, "ECDSA_secp256k1"))
				{
					algid = CurveSecp256k1;
				}
				else if (TextUtil.AreEqual(algorithm, "ECDSA_secp224k1"))
				{
					algid = 9;
				}
				else if (TextUtil.AreEqual(algorithm, "ECDSA_secp192k1"))
				{
					algid = 8;
				}
				else if (TextUtil.AreEqual(algorithm, "ECDSA_secp160k1"))
				{
					algid = 7;
				}
				else if (TextUtil.AreEqual(algorithm, "ECDSA_BRAINPOOLP160R1"))
				{
					algid = CurveBrainpoolP160R1;
				}
				else if (TextUtil.AreEqual(algorithm, "ECDSA_BRAINPOOLP192R1"))
				{
					algid = CurveBrainpoolP192R1;
				}
				else if (TextUtil.AreEqual(algorithm, "ECDSA_BRAINPOOLP224R1"))
				{
					algid = CurveBrainpoolP224R1;
				}
				else if (TextUtil.AreEqual(algorithm, "ECDSA_BRAINPOOLP256R1"))
				{
					algid = BrainpoolP256Curve;
				}
				else if (TextUtil.AreEqual(algorithm, "ECDSA_BRAINPOOLP320R1"))
				{
					algid = CurveBrainpoolP320R1;
				}
				else if (TextUtil.AreEqual(algorithm, "ECDSA_BRAINPOOLP384R1"))
				{
					algid = 16;
				}
				else if (TextUtil.AreEqual(algorithm, "ECDSA_BRAINPOOLP512R1"))
				{
					algid = BrainpoolP512Curve;
				}
				else if (TextUtil.AreEqual(algorithm, "ECDSA_BRAINPOOLP160T1"))
				{
					algid = CurveBrainpoolP160T1;
				}
				else if (TextUtil.AreEqual(algorithm, "ECDSA_BRAINPOOLP192T1"))
				{
					algid = CurveBrainpoolP192T1;
				}
				else if (TextUtil.AreEqual(algorithm, "ECDSA_BRAINPOOLP224T1"))
				{
					algid = CurveBrainpoolP224T1;
				}
				else if (TextUtil.AreEqual(algorithm, "ECDSA_BRAINPOOLP256T1"))
				{
					algid = 21;
				}
				else if (TextUtil.AreEqual(algorithm, "ECDSA_BRAINPOOLP320T1"))
				{
					algid = 22;
				}
				else if (TextUtil.AreEqual(algorithm, "ECDSA_BRAINPOOLP384T1"))
				{
					algid = CurveBrainpoolP384T1;
				}
				else if (TextUtil.AreEqual(algorithm, "ECDSA_BRAINPOOLP512T1"))
				{
					algid = CurveBrainpoolP512T1;
				}
				else
				{
					throw new CryptographicException("Unsupported public key algorithm.");
				}
				EcParams key = CertificateSigner.GenerateEcKey(algid);

				req.KeyType = 3;
				req.EcKey = key;
			}
			else if (algorithm.ToUpper(CultureInfo.InvariantCulture).StartsWith("ED", StringComparison.Ordinal))
			{
				// Ed25519 and Ed448 map to curve ids 3 and 4, the same ids that
				// DecodeOpenSshPrivateKey assigns to those keys.
				int algid;
				if (TextUtil.AreEqual(algorithm, "Ed25519"))
				{
					algid = 3;
				}
				else if (TextUtil.AreEqual(algorithm, "Ed448"))
				{
					algid = 4;
				}
				else
				{
					throw new CryptographicException("Unsupported public key algorithm.");
				}
				EcParams key = CertificateSigner.GenerateEcKey(algid);

				req.KeyType = 4;
				req.EdKey = key;
			}
			else if (algorithm.ToUpper(CultureInfo.InvariantCulture).StartsWith("X", StringComparison.Ordinal))
			{
				// The X curves also use KeyType 4 and the EdKey slot, with curve ids 5 and 6.
				int algid;
				if (TextUtil.AreEqual(algorithm, "X25519"))
				{
					algid = 5;
				}
				else if (TextUtil.AreEqual(algorithm, "X448"))
				{
					algid = 6;
				}
				else
				{
					throw new CryptographicException("Unsupported public key algorithm.");
				}
				EcParams key = CertificateSigner.GenerateEcKey(algid);

				req.KeyType = 4;
				req.EdKey = key;
			}
			else
			{
				throw new CryptographicException("Unsupported public key algorithm.");
			}

			return req;
		}

		// Strip off leading zero in big int.
		private static byte[] StripLeadingZero(byte[] number)
		{
			// Removes at most one leading zero byte. For example, {0x00, 0x80, 0x01} becomes
			// {0x80, 0x01}, and {0x00, 0x00, 0x05} keeps one zero.
			if (number[0] == 0x00)
			{
				return TextUtil.CopyRange(number, 1, number.Length - 1);
			}
			return number;
		}

		/// <summary>
		/// Extract the algorithm OID from a public key.
		/// </summary>
		/// <param name="data">Public key in SubjectPublicKeyInfo format.</param>
		/// <returns>Algorithm OID if found or empty string if not found.</returns>
		public static String GetPublicKeyOid(byte[] data)
		{
			try
			{
				Asn1Detector root = new Asn1Detector(data);
				root.Process();

				// A SubjectPublicKeyInfo starts with an AlgorithmIdentifier SEQUENCE (tag 48)
				// whose first child is an OBJECT IDENTIFIER (tag 6). A bare RSA public key starts
				// with an INTEGER instead, so it yields "".
				if (root.GetChildCount() > 0 && root.GetChild(0).Tag == 48)
				{
					root.GetChild(0).Process();
					if (root.GetChild(0).GetChildCount() > 0 && root.GetChild(0).GetChild(0).Tag == 6)
					{
						return root.GetChild(0).GetChild(0).GetObjectId();
					}
				}
			}
			catch (Exception) { }

			// Any parse exception is swallowed, so malformed input also yields "". Callers treat
			// "" as "not wrapped".
			return "";
		}

		/// <summary>
		/// Extract the algorithm OID from a private key.
		/// </summary>
		/// <param name="data">Private key in RFC5208 format.</param>
		/// <returns>Algorithm OID if found or empty string if not found.</returns>
		public static String GetPrivateKeyOid(byte[] data)
		{
			try
			{
				Asn1Detector root = new Asn1Detector(data);
				root.Process();

				// PKCS#8 needs a version INTEGER (tag 2) followed by an algorithm SEQUENCE (tag
				// 48). A bare RSA private key also starts with an INTEGER, but its second child is
				// another INTEGER, so it yields "".
				if (root.GetChildCount() >= 2 && root.GetChild(0).Tag == 2 && root.GetChild(1).Tag == 48)
				{
					root.GetChild(1).Process();
					if (root.GetChild(1).GetChildCount() > 0 && root.GetChild(1).GetChild(0).Tag == 6)
					{
						return root.GetChild(1).GetChild(0).GetObjectId();
					}
				}
			}
			catch (Exception) { }

			return "";
		}

		/// <summary>
		/// Converts an algorithm OID string to a key type.
		/// </summary>
		/// <param name="oid">OID</param>
		/// <returns>Key type, or 0 if unknown.</returns>
		public static int GetKeyTypeFromOid(String oid)
		{
			// Uses the same OID-to-type mapping as the PEM decoders. Both the Ed and the X OIDs
			// give 4, and anything unrecognised gives 0 rather than throwing.
			int algid = 0;
			if (oid.Equals("1.2.840.113549.1.1.1") || oid.Equals("1.2.840.113549.1.1.10"))
			{
				algid = 1;
			}
			else if (oid.Equals("1.2.840.10040.4.1"))
			{
				algid = 2;
			}
			else if (oid.Equals("1.2.840.10045.2.1"))
			{
				algid = 3;
			}
			else if (oid.Equals("1.3.101.112") || oid.Equals("1.3.101.113"))
			{
				algid = 4;
			}
			else if (oid.Equals("1.3.101.110") || oid.Equals("1.3.101.111"))
			{
				algid = 4;
			}
			else
			{
				algid = 0;
			}
			return algid;
		}
	}
}
