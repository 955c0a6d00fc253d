/*
 * Turns keys from several encodings into the fields of a CryptoKey: PuTTY PPK files, JWK JSON,
 * PEM, PKCS#8 (optionally password-encrypted), SSH.COM encrypted blobs, and OpenSSH public key
 * lines or blobs. Each public Parse method reads its format, decrypts when a password applies,
 * then fills the RSA, DSA, EC or Ed parameter group and sets KeyType to 1, 2, 3 or 4 to match.
 * ParsePemKey goes through an AsymmetricKey and CopyKeyDataToTarget. The PPK reader steps through
 * header lines with ReadPpkLine and ReadPpkLines using a running position. Failures are raised as
 * MailException, with code 280 for password errors and 271 for malformed or unsupported data.
 */
#region import directives

using System;
using System.Globalization;
using System.IO;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using IPWorks.KeyChecks;

#endregion // import directives

namespace KerberosClient
{
	internal partial class CertificateHelper
	{
		/// <summary>
		/// Clears the target, then dispatches on the source key's type code and casts the source to
		/// the matching key data class. Each component is copied only when present, so a
		/// public-only source leaves the private fields unset. A type code outside 1 to 4 leaves
		/// the target cleared with nothing filled in.
		/// </summary>
		public static void CopyKeyDataToTarget(CryptoKey e, AsymmetricKey o)
		{
			e.Clear();
			if (o.GetKeyType() == 1) // RSAPrivateKey
			{
				// Big-integer components become byte arrays through ToByteArray. Exponent1,
				// Exponent2 and Coefficient map onto the CRT fields DP, DQ and InverseQ.
				RsaKeyData rpki = (RsaKeyData)(object)o;
				e.KeyType = 1;
				if (rpki.PublicExponent != null)
				{
					e.RsaParams.Exponent = rpki.PublicExponent.ToByteArray();
				}
				if (rpki.Modulus != null)
				{
					e.RsaParams.Modulus = rpki.Modulus.ToByteArray();
				}
				if (rpki.Prime1 != null)
				{
					e.RsaParams.P = rpki.Prime1.ToByteArray();
				}
				if (rpki.Prime2 != null)
				{
					e.RsaParams.Q = rpki.Prime2.ToByteArray();
				}
				if (rpki.Exponent1 != null)
				{
					e.RsaParams.DP = rpki.Exponent1.ToByteArray();
				}
				if (rpki.Exponent2 != null)
				{
					e.RsaParams.DQ = rpki.Exponent2.ToByteArray();
				}
				if (rpki.Coefficient != null)
				{
					e.RsaParams.InverseQ = rpki.Coefficient.ToByteArray();
				}
				if (rpki.PrivateExponent != null)
				{
					e.RsaParams.D = rpki.PrivateExponent.ToByteArray();
				}
			}
			else if (o.GetKeyType() == 2) // DSAPrivateKey
			{
				DsaKeyData dpki = (DsaKeyData)(object)o;
				e.KeyType = 2;
				if (dpki.P != null)
				{
					e.DsaParams.P = dpki.P.ToByteArray();
				}
				if (dpki.Q != null)
				{
					e.DsaParams.Q = dpki.Q.ToByteArray();
				}
				if (dpki.G != null)
				{
					e.DsaParams.G = dpki.G.ToByteArray();
				}
				if (dpki.Y != null)
				{
					e.DsaParams.Y = dpki.Y.ToByteArray();
				}
				if (dpki.X != null)
				{
					e.DsaParams.X = dpki.X.ToByteArray();
				}
			}
			else if (o.GetKeyType() == 3) // ECPrivateKey
			{
				EcCurveHelper ecpki = (EcCurveHelper)(object)o;
				// KeyType is taken from the source object rather than a constant. The curve is
				// assigned before the coordinates, and each coordinate is padded with
				// EcParams.PadToLength to the length returned by e.EcData.GetFieldLength.
				e.KeyType = ecpki.GetKeyType();
				e.EcData.Curve = ecpki.CurveId;
				if (ecpki.X != null)
				{
					e.EcData.X = EcParams.PadToLength(ecpki.X.ToByteArray(), e.EcData.GetFieldLength());
				}
				if (ecpki.Y != null)
				{
					e.EcData.Y = EcParams.PadToLength(ecpki.Y.ToByteArray(), e.EcData.GetFieldLength());
				}
				if (ecpki.D != null)
				{
					e.EcData.D = EcParams.PadToLength(ecpki.D.ToByteArray(), e.EcData.GetFieldLength());
				}
			}
			else if (o.GetKeyType() == 4) // EdPrivateKey
			{
				EdKeyData edpki = (EdKeyData)(object)o;
				e.KeyType = edpki.GetKeyType();
				// Ed keys carry a curve code plus raw public and private byte arrays, which are
				// assigned without padding.
				e.EdData.Curve = edpki.Curve;

				if (edpki.GetPublicKey() != null)
				{
	  				e.EdData.PublicKey = edpki.PublicKey;
				}
				if (edpki.GetPrivateKey() != null)
				{
					e.EdData.PrivateKey = edpki.PrivateKey;
				}
			}
		}

		/// <summary>
		/// Reads a PuTTY PPK key. Header lines must appear in a fixed order, because each
		/// ReadPpkLine call consumes the next line from the running position i; a missing or
		/// reordered header fails the name check that follows it. Versions 2 and 3 are accepted,
		/// and version 3 with aes256-cbc adds an Argon2 header block. The private blob is decrypted
		/// when needed, verified with a MAC over the header values and both blobs, and then decoded
		/// into e according to the SSH algorithm name.
		/// </summary>
		public static void ParsePpkFile(CryptoKey e, String o, String pass)
		{
			// o - PPK formatted private key
			// pass - password to use as needed

			int i = 0;
			// Single-element arrays act as out parameters for the helper readers: k receives a
			// joined multi-line value, and vp receives the name and value of one header line.
			String[] k = { "" };
			String[] vp = { "", "" };

			i = ReadPpkLine(o, i, vp);
			int n = 0;
			if (FieldNameEquals(vp[0], "PuTTY-User-Key-File-3"))
			{
				n = 3;
			}
			else if (FieldNameEquals(vp[0], "PuTTY-User-Key-File-2"))
			{
				n = 2;
			}
			else
			{
				throw new MailException(271, "Cannot open certificate store: PPK version is unknown.");
			}
			// The value on the version line is the key algorithm name. It is used only as MAC
			// input below; the key type actually loaded comes from the public blob.
			String kwAlgorithm = vp[1];

			i = ReadPpkLine(o, i, vp);
			if (!FieldNameEquals(vp[0], "Encryption"))
			{
				throw new MailException(271, "Cannot open certificate store: PPK encoding method is unknown.");
			}
			String encType = vp[1];
			if (!encType.Equals("aes256-cbc") && !encType.Equals("none"))
			{
				throw new MailException(271, "Cannot open certificate store: PPK encryption-type is unknown.");
			}

			i = ReadPpkLine(o, i, vp);
			if (!FieldNameEquals(vp[0], "Comment"))
			{
				throw new MailException(271, "Cannot open certificate store: PPK encoding method is unknown.");
			}
			String c = vp[1];

			i = ReadPpkLine(o, i, vp);
			if (!FieldNameEquals(vp[0], "Public-Lines"))
			{
				throw new MailException(271, "Cannot open certificate store: PPK encoding method is unknown.");
			}
			// Public-Lines gives the number of following lines that hold the base64 public blob.
			int p = Int32.Parse(vp[1]);

			i = ReadPpkLines(o, i, p, k);
			String pu = k[0];

			byte[] ak = null; // argon2 output: aes-key, iv and mac-key
			// Only encrypted version 3 files carry Argon2 parameters. An encrypted version 2 file
			// skips this block and uses the SHA-1 key derivation further down.
			if (n >= 3 && encType.Equals("aes256-cbc"))
			{
				if (CertificateSigner.Argon2Disabled())
				{
					throw new MailException(9999, Argon2UnavailableMessage);
				}
				if (CertificateSigner.EncryptionDisabled())
				{
					throw new MailException(280, EncryptionUnavailableMessage);
				}

				i = ReadPpkLine(o, i, vp);
				if (!FieldNameEquals(vp[0], "Key-Derivation"))
				{
					throw new MailException(271, "Cannot open certificate store: PPK encoding method is unknown.");
				}
				String kd = vp[1];
				if (!kd.Equals("Argon2d") && !kd.Equals("Argon2i") && !kd.Equals("Argon2id"))
				{
					throw new MailException(271, "Cannot open certificate store: PPK Key-Derivation is unknown.");
				}

				i = ReadPpkLine(o, i, vp);
				if (!FieldNameEquals(vp[0], "Argon2-Memory"))
				{
					throw new MailException(271, "Cannot open certificate store: PPK encoding method is unknown.");
				}
				String palm = vp[1];

				i = ReadPpkLine(o, i, vp);
				if (!FieldNameEquals(vp[0], "Argon2-Passes"))
				{
					throw new MailException(271, "Cannot open certificate store: PPK encoding method is unknown.");
				}
				String paap = vp[1];

				i = ReadPpkLine(o, i, vp);
				if (!FieldNameEquals(vp[0], "Argon2-Parallelism"))
				{
					throw new MailException(271, "Cannot open certificate store: PPK encoding method is unknown.");
				}
				String papp = vp[1];

				i = ReadPpkLine(o, i, vp);
				if (!FieldNameEquals(vp[0], "Argon2-Salt"))
				{
					throw new MailException(271, "Cannot open certificate store: PPK encoding method is unknown.");
				}
				String pasalt = vp[1];

				try
				{
					// The 80 derived bytes are split later into a 32-byte AES key, a 16-byte IV
					// and a 32-byte MAC key (32 + 16 + 32 = 80). Any failure here, such as a
					// non-numeric parameter or a bad hex salt, is reported as an incorrect
					// password.
					ak = CertificateSigner.DeriveArgon2(CertificateSigner.GetArgon2Variant(kd), TextUtil.GetBytes(pass), TextUtil.HexDecode(pasalt), Int32.Parse(paap), Int32.Parse(palm), Int32.Parse(papp), 80);
				}
				catch (Exception)
				{
					throw new MailException(280, PasswordIncorrectMessage);
				}
			}

			i = ReadPpkLine(o, i, vp);
			if (!FieldNameEquals(vp[0], "Private-Lines"))
			{
				throw new MailException(271, "Cannot open certificate store: PPK encoding method is unknown.");
			}
			p = Int32.Parse(vp[1]);

			i = ReadPpkLines(o, i, p, k);
			String sk = k[0];

			i = ReadPpkLine(o, i, vp);
			if (!FieldNameEquals(vp[0], "Private-MAC"))
			{
				throw new MailException(271, "Cannot open certificate store: PPK encoding method is unknown.");
			}
			String v = vp[1];

			// Both blobs are base64-decoded from the joined line text. When the file is encrypted,
			// pi still holds ciphertext at this point and is replaced by its plaintext below.
			byte[] pi = DecodeBase64(TextUtil.GetBytes(sk)); // private-keys
			byte[] sc = DecodeBase64(TextUtil.GetBytes(pu)); // public-keys

			// decrypt private-key part
			byte[] ai = null;// iv
			byte[] ss = null;
			if (encType.Equals("aes256-cbc")) // Decrypt the binary key-blob
			{
				CertificateSigner e2 = new CertificateSigner();
				try
				{
					byte[] ck = new byte[32]; // aes-key
					ai = new byte[16];
					// A non-null ak means the version 3 Argon2 path ran. Otherwise this is a
					// version 2 file, and the key material is derived from the password with
					// SHA-1.
					if (ak != null)
					{
						System.Buffer.BlockCopy(ak, 0, ck, 0, 32);
						System.Buffer.BlockCopy(ak, 32, ai, 0, 16);
						ss = new byte[32];
						System.Buffer.BlockCopy(ak, 48, ss, 0, 32);
					}
					else
					{
						byte[] e3 = TextUtil.GetBytes(pass);

                        // Construct SHA_Init
                        CertificateSigner sh = new CertificateSigner();
						// Version 2 key: the first 20 bytes are SHA-1 over a 4-byte counter of 0
						// followed by the password. The remaining 12 bytes come from the same hash
						// with a counter of 1, giving 20 + 12 = 32 bytes for AES-256.
						sh.InitHash("SHA1");

						// Construct SHA_Bytes(&z{0x00000000}, 4);
                        sh.UpdateRange(new byte[4], 0, 4, false);

                        // Construct SHA_Bytes(e, len);
                        
                        sh.Update(e3, true);
                       
                        // Construct SHA_Final;
                       
                        PlatformHelper.CopyArray(sh.FinalHash(), 0, ck, 0, 20);

						// ResetHash runs between the three digests so that each one starts from
						// empty input.
						sh.ResetHash();

                        // AES-256: k needs 32 bytes
                        // k = SHA-1(0x00000000 || pass) .. SHA-1(0x00000001 || pass) :: 32
                        
                        sh.UpdateRange(new byte[] { 0x00, 0x00, 0x00, 0x01 }, 0, 4, false);
                        
                        sh.Update(e3, true);
                       
                        PlatformHelper.CopyArray(sh.FinalHash(), 0, ck, 20, 12);

						sh.ResetHash();

                        // The version 2 MAC key is SHA-1 over the fixed label followed by the
                        // password.
                        sh.Update((TextUtil.GetBytes("putty-private-key-file-mac-key")), false);
                        
                        sh.Update(e3, true);
                    
                        ss = sh.FinalHash();
                    }
					// Cipher setup and the transform run under SyncRoot, which serialises them
					// with any other code holding that lock. No padding mode is used, so the
					// private blob must be a whole number of 16-byte AES blocks.
					lock (SyncRoot)
					{
						e2.InitCipher("aes", ck, ai, true, CipherMode.CBC, PaddingMode.None);
						pi = e2.Transform(pi, 0, pi.Length, true);
					}
				}
				catch (Exception e4)
				{
					// Any decryption error is wrapped with code 271, and the inner exception's
					// message is included.
					throw new MailException(e4, 271, "Cannot open certificate store: Could not decrypt data (" + MailException.GetMessage(e4) + ").");
				}
			}
			else if (n == 3)
			{
				// An unencrypted version 3 file uses an empty MAC key.
				ss = new byte[0];
			}
			else
			{
				// An unencrypted version 2 file uses SHA-1 of the label alone, with no password,
				// as its MAC key.
				String ms = "putty-private-key-file-mac-key";
				ss = CertificateSigner.Hash("sha1", TextUtil.GetBytes(ms));
			}

			// The MAC input is written through PacketBuffer in this order: algorithm, encryption
			// type, comment, public blob, then the decrypted private blob. Version 3 uses
			// HMAC-SHA-256 and version 2 uses HMAC-SHA-1.
			PacketBuffer mb = new PacketBuffer();
			mb.WriteString(kwAlgorithm);
			mb.WriteString(encType);
			mb.WriteString(c);
			mb.WriteBytesPrefixed(sc);
			mb.WriteBytesPrefixed(pi);
            String mac = CertificateSigner.ComputeMac((n == 3 ? "hmacsha256" : "hmacsha1"), ss, mb.ToArray());
            mac = TextUtil.NormalizeHex(mac);

			// A mismatch on an encrypted file is raised with code 280 and the password message. An
			// unencrypted file gets code 271 instead.
			if (!TextUtil.SameText(v, mac))
			{
				if (encType.Equals("aes256-cbc"))
				{
					throw new MailException(280, PasswordIncorrectMessage);
				}
				else
				{
					throw new MailException(271, "Cannot open certificate store: Failed to verify PPK MAC.");
				}
			}

			// d reads the decrypted private blob and kp reads the public blob. kp begins with the
			// algorithm name, which decides how both blobs are read.
			PacketBuffer d = new PacketBuffer(pi);
			PacketBuffer kp = new PacketBuffer(sc);
			String keyAlgo = "";
			try
			{
				keyAlgo = kp.ReadString();
			}
			catch (MailException e6)
			{
				String err = "Cannot open certificate store: Unknown key structure. Please verify that the PEM data is correctly encoded.";
				throw new MailException(e6, 271, err);
			}
            if (TextUtil.SameText(keyAlgo, SshRsaName))
            {
                e.Clear();
                e.KeyType = 1;
                try
                {
                    // The public blob supplies e and then n. The private blob supplies d, p, q and
                    // the coefficient stored as InverseQ, in that order.
                    e.RsaParams.Exponent = kp.ReadPrefixedBytes();
                    e.RsaParams.Modulus = kp.ReadPrefixedBytes();
                    e.RsaParams.D = d.ReadPrefixedBytes();
                    e.RsaParams.P = d.ReadPrefixedBytes();
                    e.RsaParams.Q = d.ReadPrefixedBytes();
                    // The CRT exponents DP and DQ are not in the blob, so they are computed
                    // afterwards.
                    e.RsaParams.InverseQ = d.ReadPrefixedBytes();
                    ComputeCrtParameters(e);
                }
                catch (Exception)
                {
                    // Any read error in either blob is reported with code 280 and the password
                    // message.
                    throw new MailException(280, PasswordIncorrectMessage);
                }
            }  
            else if (TextUtil.SameText(keyAlgo, SshDssName))
			{
				e.KeyType = 2;
				try
				{
					e.DsaParams.P = kp.ReadPrefixedBytes();
					e.DsaParams.Q = kp.ReadPrefixedBytes();
					e.DsaParams.G = kp.ReadPrefixedBytes();
					e.DsaParams.Y = kp.ReadPrefixedBytes();
					// DSA takes p, q, g and y from the public blob and only x from the private
					// blob.
					e.DsaParams.X = d.ReadPrefixedBytes();
				}
				catch (Exception)
				{
					throw new MailException(280, PasswordIncorrectMessage);
				}
			}
			else if (TextUtil.SameText(keyAlgo, SshEd25519Name) || TextUtil.SameText(keyAlgo, SshEd448Name))
			{
				e.KeyType = 4;
				byte[] private_key;
				byte[] public_key;
				try
				{
					private_key = d.ReadPrefixedBytes();
					public_key = kp.ReadPrefixedBytes();
				}
				catch (Exception)
				{
					throw new MailException(280, PasswordIncorrectMessage);
				}

				// Curve code 3 marks Ed25519 and 4 marks Ed448, the same codes that ParseJwkKey
				// and ParseSshPublicKeyBlob assign.
				e.EdData.Curve = TextUtil.SameText(keyAlgo, SshEd25519Name) ? 3 : 4;
				e.EdData.PublicKey = public_key;
				e.EdData.PrivateKey = private_key;
			}
			else if (TextUtil.SameText(keyAlgo, EcdsaP256KeyType) || TextUtil.SameText(keyAlgo, EcdsaP384KeyType) || TextUtil.SameText(keyAlgo, EcdsaP521KeyType))
			{
				e.KeyType = 3;
				try
				{
					// For ECDSA the public blob holds a curve identifier string followed by the
					// encoded public point. The private scalar is padded to the curve's field
					// length.
					e.EcData.Curve = EcCurveHelper.FromName(kp.ReadString());
					e.EcData.SetPublicPoint(kp.ReadPrefixedBytes());
					e.EcData.D = EcParams.PadToLength(d.ReadPrefixedBytes(), e.EcData.GetFieldLength());
				}
				catch (Exception)
				{
					throw new MailException(280, PasswordIncorrectMessage);
				}
			}
			else
			{
				throw new MailException(271, "Cannot open certificate store: Unrecognized SSH public key algorithm.");
			}
		}

		/// <summary>
		/// Only the first colon splits the line, so 'Comment: a:b' yields 'Comment' and 'a:b'. A
		/// line without a colon leaves both parts empty, which makes the caller's header name check
		/// fail.
		/// </summary>
		private static int ReadPpkLine(String t, int c, String[] e)
		{
			// t: input
			// c: starting point
			// e: content of line (split into two parts. [0] is the part before the colon, [1] is after the colon)
			// return: 0 or greater: position of start of next line, <0: no more data on or after c

			e[0] = "";
			e[1] = "";
			int p;
			String[] l = { "" };

			c = ReadTextLine(t, c, l);
			l[0] = l[0].Trim();
			p = l[0].IndexOf(":", StringComparison.Ordinal);
			if (p < 0)
			{
				return c;
			}
			e[0] = TextUtil.Substring(l[0], 0, p).Trim();
			e[1] = TextUtil.SubstringFrom(l[0], p + 1).Trim();
			return c;
		}

		/// <summary>
		/// Reads exactly a lines, trims each one and concatenates them with no separator,
		/// rebuilding base64 text that was split across lines. When a is zero, the result is an
		/// empty string and c is returned unchanged.
		/// </summary>
		private static int ReadPpkLines(String t, int c, int a, String[] k)
		{
			// t: The text that we want to extract the multiline value from
			// c: the index to start at
			// a: how many lines to extract
			// k: the actual multiline value
			// return: 0 or greater: position of start of next line, <0: no more data on or after c

			k[0] = "";
			String[] l = { "" };
			for (int i = 0; i < a; ++i)
			{
				c = ReadTextLine(t, c, l);
				l[0] = l[0].Trim();
				k[0] = k[0] + l[0];
			}
			return c;
		}

		/// <summary>
		/// Uses the ordinal, case-sensitive String.Equals, so header names must match exactly.
		/// </summary>
		private static bool FieldNameEquals(String p, String c)
		{
			return p.Equals(c);
		}

		// read public key -- update e for result
		public static void ParseJwkKey(CryptoKey e, String pub)
		{
			// Parse out JSON properties and convert them from JSON-encoded
			// array of bytes to decoded binary array and return that.
			JsonReader j = new JsonReader(null, new Object());
			j.SetInputMode(1);
			// A DOM is built and relaxed parsing is enabled so that the XPath lookups below can
			// navigate the parsed object.
			j.SetBuildDom(true);
			j.SetRelaxed(true);
			j.Parse(pub);

			// kty is resolved first because the property loop below branches on KeyType: RSA gives
			// 1, EC gives 3 and OKP gives 4. Any other value, or a missing kty, is rejected.
			if (j.TrySetXPath("/json/kty"))
			{
				String kt = j.GetValue();
				if (kt.Equals("RSA"))
				{
					e.KeyType = 1;
				}
				else if (kt.Equals("EC"))
				{
					e.KeyType = 3;
				}
				else if (kt.Equals("OKP"))
				{
					e.KeyType = 4;
				}
				else
				{
					throw new MailException(271, "Unsupported 'kty'.");

				}
			}
			else
			{
				throw new MailException(271, "No 'kty' found.");
			}

			j.SetXPath("/json/");
			ObjectList vs = j.GetChildren();
			// Every top-level property is visited. Names that are not key fields for the current
			// type add nothing to the key data, but they are still recorded in Properties.
			for (int i = 0; i < vs.Count; i++)
			{
				String c = ((JsonProperty)vs[i]).GetName();
				j.SetXPath("/json/" + c);

				String s = j.GetValue();
				// values in b are Base64 Url encoded --> need b
				if (e.KeyType == 3)
				{
					if ("crv".Equals(c))
					{
						if ("P-256".Equals(s))
						{
							// P-256, P-384 and P-521 map to curve codes 0, 1 and 2; the remaining
							// curve names use named constants.
							e.EcData.Curve = 0;
						}
						else if ("P-384".Equals(s))
						{
							e.EcData.Curve = 1;
						}
						else if ("P-521".Equals(s))
						{
							e.EcData.Curve = 2;
						}
						else if ("secp256k1".Equals(s))
						{
							e.EcData.Curve = CurveSecp256k1;
						}
						else if ("BP-256".Equals(s))
						{
							e.EcData.Curve = BrainpoolP256Curve;
						}
						else if ("BP-384".Equals(s))
						{
							e.EcData.Curve = AesBlockSize;
						}
						else if ("BP-512".Equals(s))
						{
							e.EcData.Curve = BrainpoolP512Curve;
						}
						else
						{
							throw new MailException(271, "Unsupported 'crv' value.");
						}
					}
					else if ("x".Equals(c))
					{
						e.EcData.X = TextUtil.Base64UrlDecode(s);
					}
					else if ("y".Equals(c))
					{
						e.EcData.Y = TextUtil.Base64UrlDecode(s);
					}
					else if ("d".Equals(c))
					{
						e.EcData.D = TextUtil.Base64UrlDecode(s);
					}
				}

				if (e.KeyType == 1)
				{
					// For RSA, every property value is base64url-decoded before its name is
					// checked.
					byte[] b = TextUtil.Base64UrlDecode(s);
					if ("n".Equals(c))
					{
						e.RsaParams.Modulus = b;
					}
					else if ("e".Equals(c))
					{
						e.RsaParams.Exponent = b;
					}
					else if ("d".Equals(c))
					{
						e.RsaParams.D = b;
					}
					else if ("p".Equals(c))
					{
						e.RsaParams.P = b;
					}
					else if ("q".Equals(c))
					{
						e.RsaParams.Q = b;
					}
					else if ("dp".Equals(c))
					{
						e.RsaParams.DP = b;
					}
					else if ("dq".Equals(c))
					{
						e.RsaParams.DQ = b;
					}
					else if ("qi".Equals(c))
					{
						e.RsaParams.InverseQ = b;
					}
				}

				if (e.KeyType == 4)
				{
					if ("crv".Equals(c))
					{
						if ("Ed25519".Equals(s))
						{
							e.EdData.Curve = 3;
						}
						else if ("Ed448".Equals(s))
						{
							e.EdData.Curve = 4;
						}
						else if ("X25519".Equals(s))
						{
							e.EdData.Curve = 5;
						}
						else if ("X448".Equals(s))
						{
							e.EdData.Curve = 6;
						}
						else
						{
							throw new MailException(271, "Unsupported 'crv' value.");
						}
					}
					else if ("x".Equals(c))
					{
						e.EdData.PublicKey = TextUtil.Base64UrlDecode(s);
					}
					else if ("d".Equals(c))
					{
						e.EdData.PrivateKey = TextUtil.Base64UrlDecode(s);
					}
				}

				// Each property's raw string is also stored under 'JWK_' + value type + '_' +
				// name; for example, exp with value type 3 becomes 'JWK_3_exp'. The checks after
				// the loop look entries up by these keys.
				PlatformHelper.DictionarySet(e.Properties, "JWK_" + j.GetValueType().ToString() + "_" + c, s);
			}

			if (e.KeyType == 1)
			{
				// RSA requires both n and e, and EC requires both x and y. OKP keys get no
				// presence check here.
				if (e.RsaParams.Modulus == null || e.RsaParams.Exponent == null)
				{
					throw new MailException(271, "RSA's 'n' and/or 'e' header is missing.");
				}
			}

			if (e.KeyType == 3)
			{
				if (e.EcData.X == null || e.EcData.Y == null)
				{
					throw new MailException(271, "ECDSA's 'x' and/or 'y' header is missing.");
				}
			}

			if (PlatformHelper.DictionaryContains(e.Properties, "JWK_" + 1.ToString() + "_x5c"))
			{
				// The x5c text is stripped of brackets, quotes and line breaks, then split on
				// commas. Each base64 entry is wrapped in PEM certificate markers, and the first
				// entry supplies the validity dates.
				String[] ary = TextUtil.Split(TextUtil.StripChars((String)PlatformHelper.DictionaryGet(e.Properties, "JWK_" + 1.ToString() + "_x5c"), new[] { '[', ']', '\"', '\r', '\n' }), ",", true);
				for (int i = 0; i < ary.Length; i++)
				{
					ary[i] = "-----BEGIN CERTIFICATE-----\r\n" + TextUtil.StripChars(ary[i], new[] { ' ', '\"' }) + "\r\n-----END CERTIFICATE-----";
				}
				PlatformHelper.DictionarySet(e.Properties, "JWK-CertChain", ary);
				Certificate c = new Certificate(7, ary[0], "", "*");
				PlatformHelper.DictionarySet(e.Properties, "JWK-NotBefore", c.GetNotBefore());
				PlatformHelper.DictionarySet(e.Properties, "JWK-NotAfter", c.GetNotAfter());
			}
			// nbf and exp, stored under value type 3, are handled after x5c, so they overwrite any
			// dates taken from the certificate. Each seconds value is multiplied by 1000 before
			// formatting; for example, 1700000000 becomes 1700000000000.
			if (PlatformHelper.DictionaryContains(e.Properties, "JWK_" + 3.ToString() + "_nbf"))
			{
				String t = (String)PlatformHelper.DictionaryGet(e.Properties, "JWK_" + 3.ToString() + "_nbf");
				PlatformHelper.DictionarySet(e.Properties, "JWK-NotBefore", new DateFormatter(TextUtil.ParseLong(t) * 1000L).Format("dd-MMM-yyyy HH:mm:ss"));
			}
			if (PlatformHelper.DictionaryContains(e.Properties, "JWK_" + 3.ToString() + "_exp"))
			{
				String t = (String)PlatformHelper.DictionaryGet(e.Properties, "JWK_" + 3.ToString() + "_exp");
				PlatformHelper.DictionarySet(e.Properties, "JWK-NotAfter", new DateFormatter(TextUtil.ParseLong(t) * 1000L).Format("dd-MMM-yyyy HH:mm:ss"));
			}
		}

		/// <summary>
		/// Text that contains 'PRIVATE KEY' anywhere is parsed as PEM private key text; anything
		/// else is passed as the same string to ParsePrivateKeyDer. CopyKeyDataToTarget then clears
		/// e and fills it from the result.
		/// </summary>
		public static void ParsePemKey(CryptoKey e, String o)
		{
			// o is a PEM file
			AsymmetricKey i = null;
			if (o.Contains("PRIVATE KEY"))
			{
				i = ParsePrivateKeyPemText(o);
			}
			else
			{
				i = ParsePrivateKeyDer(o);
			}
			CopyKeyDataToTarget(e, i);
		}

		/// <summary>
		/// Optionally base64-decodes the input. For an encrypted key, it reads the algorithm
		/// identifier from child 0, decrypts the octets from child 1 with DecryptPbeData, and then
		/// loads the plaintext according to the key type found from its OID. Every failure,
		/// including a wrong password, is rethrown with code 271 and the inner message.
		/// </summary>
		public static void ParsePkcs8Key(CryptoKey e, byte[] o, bool fbd, bool v, String pass)
		{
			// o - contains encoded or bin data
			// fbd - is base64
			// v - is encrypted
			// pass - password
			Asn1Detector pki = null;
			try
			{
				if (fbd)
				{
					o = DecodeBase64(o);
				}
				if (v)
				{
					pki = new Asn1Detector(o);
					o = pki.GetChild(0).GetChildData(1);
					String pbe = pki.GetChild(0).GetChild(0).GetOid();
					Asn1Detector ps = null;
					String ea = "";
					byte[] ai = null; // aes-iv
					byte[] sf = null; // salt
					int ic = 0; // iteraction-count
					String dm = ""; // digest-method

					if (pbe.Equals("1.2.840.113549.1.5.13")) // PBES2
					{
						String pbkdf = pki.GetChild(0).GetChild(0).GetChild(1).GetChild(0).GetOid();

						// The PBKDF2 parameters provide the salt as an octet string and the
						// iteration count as an integer.
						ps = pki.GetChild(0).GetChild(0).GetChild(1).GetChild(0).GetChild(1);
						sf = ps.GetOctetString();
						ic = ps.GetInteger();

						dm = "hmacsha1";
						// The PRF element is optional. When it is absent or unreadable, the
						// exception is swallowed and the HMAC-SHA-1 default stays in place.
						try
						{
							if (ps.GetChild(2).GetOid().Equals("1.2.840.113549.2.9"))
							{
								dm = "hmacsha256";
							}
						}
						catch (Exception) { }
						// The encryption scheme holds the cipher OID and its IV octet string. Only
						// 3DES, AES-128 and AES-256 in CBC mode are mapped; any other OID is
						// rejected, and the OID is included in the message.
						Asn1Detector ecp = pki.GetChild(0).GetChild(0).GetChild(1).GetChild(1);

						ea = ecp.GetOid();
						ai = ecp.GetOctetString();

						// only 3 enc for PBES2: AES128, AES256, DES3
						if (!pbkdf.Equals("1.2.840.113549.1.5.12") || !pbe.Equals("1.2.840.113549.1.5.13"))
						{
							throw new MailException(271, "Failed to decode PKCS8 private key: Unsupported PBKDF or PBES2 algorithm.");
						}
						if (ea.Equals("1.2.840.113549.3.7"))
						{
							//DES-EDE3-CBC
							ea = "DES-EDE3-CBC";
						}
						else if (ea.Equals("2.16.840.1.101.3.4.1.2"))
						{
							//AES-128-CBC
							ea = "AES-128-CBC";
						}
						else if (ea.Equals("2.16.840.1.101.3.4.1.42"))
						{
							// AES-256-CBC
							ea = "AES-256-CBC";
						}
						else
						{
							throw new MailException(271, "Failed to decode PKCS8 private key: Unsupported encryption algorithm. (OID: " + ea + ")");
						}
					}
					else
					{
						// PBES1 schemes keep the salt and iteration count directly in the
						// parameters, and the OID fixes both cipher and digest. No IV is read on
						// this path, so ai stays null.
						ps = pki.GetChild(0).GetChild(0).GetChild(1);
						sf = ps.GetOctetString();
						ic = ps.GetInteger();
						// is PKCS-5 according to https://datatracker.ietf.org/doc/html/rfc5208
						if (pbe.Equals("1.2.840.113549.1.5.1"))
						{
							// PKCS5_ID_PBE_WithMD2AndDES_CBC
							ea = "DES-CBC";
							dm = "MD2";
						}
						else if (pbe.Equals("1.2.840.113549.1.5.4"))
						{
							//PKCS5_ID_PBE_WithMD2AndRC2_CBC
							ea = "RC2-CBC";
							dm = "MD2";
						}
						else if (pbe.Equals("1.2.840.113549.1.5.3"))
						{
							//PKCS5_ID_PBE_WithMD5AndDES_CBC
							ea = "DES-CBC";
							dm = "MD5"; // PKCS5_DIGEST_MD5;
						}
						else if (pbe.Equals("1.2.840.113549.1.5.6"))
						{
							//PKCS5_ID_PBE_WithMD5AndRC2_CBC)
							ea = "RC2-CBC";
							dm = "MD5"; // PKCS5_DIGEST_MD5;
						}
						else if (pbe.Equals("1.2.840.113549.1.5.10"))
						{
							//PKCS5_ID_PBE_WithSHA1AndDES_CBC
							ea = "DES-CBC";
							dm = "SHA1"; // PKCS5_DIGEST_SHA1
						}
						else if (pbe.Equals("1.2.840.113549.1.5.11"))
						{
							//PKCS5_ID_PBE_WithSHA1AndRC2_CBC)
							ea = "RC2-CBC";
							dm = "SHA1"; // PKCS5_DIGEST_SHA1
						}
						else
						{
							throw new MailException(271, "Failed to decode PKCS8 private key: Unsupported pbesType oid: " + pbe + ".");
						}
					}

					// Decrypt it
					o = DecryptPbeData(o, pass, ea, sf, false, dm, ic, ai);
				} // if v
				int kt = GetKeyTypeFromOid(GetPrivateKeyOid(o));
				LoadPrivateKeyBytes(e, kt, o);
			}
			catch (Exception e2)
			{
				throw new MailException(271, "Failed to decode PKCS8 private key: " + MailException.GetMessage(e2));
			}

		}

		/// <summary>
		/// Reads an SSH.COM encrypted private key blob. After base64 decoding, it checks a fixed
		/// magic number and skips a version field. It then reads the key algorithm name, the cipher
		/// name and the length-prefixed encrypted body, and decrypts that body with
		/// DecryptSshComData before parsing it by algorithm prefix.
		/// </summary>
		public static void ParseSshComKey(CryptoKey e, byte[] o, String p)
		{
			// o - contains encoded or bin data
			// p - password

			o = DecodeBase64(o);
			PacketBuffer i = new PacketBuffer(o);
			if (i.ReadInt32() != 1064303083)
			{
				String errStr = "Cannot open certificate store: Invalid header in \"SSH2 ENCRYPTED PRIVATE\" data.";
				throw new MailException(271, errStr);
			}

			// Read stream version
			i.ReadInt32();
			String ma = i.ReadString();
			String mt = i.ReadString();
			// Read PK
			o = i.ReadPrefixedBytes();

			o = DecryptSshComData(o, p, mt, null, true);

			// The algorithm name is lower-cased with the invariant culture so that the ordinal
			// prefix checks below match regardless of the original case.
			ma = ma.ToLower(CultureInfo.InvariantCulture);
			PacketBuffer ds = new PacketBuffer(o);
			if (ma.StartsWith("if-modn{sign{rsa", StringComparison.Ordinal))
			{
				try
				{
					// ver = 1
					e.KeyType = 1;
					ds.ReadInt32();

					// Fields come in the order e, d, n, the coefficient stored as InverseQ, then q
					// and p, each read with ReadBitBytes. The CRT exponents are then derived by
					// ComputeCrtParameters.
					e.RsaParams.Exponent = ds.ReadBitBytes();
					e.RsaParams.D = ds.ReadBitBytes();
					e.RsaParams.Modulus = ds.ReadBitBytes();
					e.RsaParams.InverseQ = ds.ReadBitBytes();
					e.RsaParams.Q = ds.ReadBitBytes();
					e.RsaParams.P = ds.ReadBitBytes();
					ComputeCrtParameters(e);
				}
				catch (Exception)
				{
					// Any read failure in these branches is reported with code 280 as an incorrect
					// password.
					String err = "Error decoding key: Password was incorrect.";
					throw new MailException(280, err);
				}

			}
			else if (ma.StartsWith("dl-modp{sign{dsa", StringComparison.Ordinal))
			{
				try
				{
					e.KeyType = 2;
					// Two leading integers are skipped. The field order here is p, g, q, y, x,
					// unlike the p, q, g order in the SSH public blob.
					ds.ReadInt32();
					ds.ReadInt32();
					e.DsaParams.P = ds.ReadBitBytes();
					e.DsaParams.G = ds.ReadBitBytes();
					e.DsaParams.Q = ds.ReadBitBytes();
					e.DsaParams.Y = ds.ReadBitBytes();
					e.DsaParams.X = ds.ReadBitBytes();
				}
				catch (Exception)
				{
					String err = "Error decoding key: Password was incorrect.";
					throw new MailException(280, err);
				}

			}
			else if (ma.StartsWith("ec-modp", StringComparison.Ordinal))
			{
				try
				{
					e.KeyType = 3;
					ds.ReadInt32();
					ds.ReadInt32();
					// Only the curve name and the private scalar are read; the public point is
					// derived afterwards with ComputePublicKey.
					e.EcData.Curve = EcCurveHelper.FromName(ds.ReadString());
					e.EcData.D = EcParams.PadToLength(ds.ReadBitBytes(), e.EcData.GetFieldLength());
					e.EcData.ComputePublicKey();// compute the public key
				}
				catch (Exception)
				{
					String err = "Error decoding key: Password was incorrect.";
					throw new MailException(280, err);
				}

			}
			else
			{
				throw new MailException(280, "Unsupported key type.");
			}
		}

		/// <summary>
		/// Expects 'algorithm base64 [comment]'. For 'ssh-rsa AAAA... laptop', i finds the first
		/// space, r marks the start of the base64, the next space ends it, and 'laptop' is saved as
		/// Comment. Without a second space, the base64 runs to the end of the string and no comment
		/// is stored.
		/// </summary>
		public static void ParseOpenSshPublicKey(CryptoKey e, String o)
		{
			// o - single line of text in openssh format (not bin, not PEM, not ppk, not pkcs8)

			int i;
			int r;

			o = o.Trim();

			if (o.StartsWith(SshRsaName + " ", StringComparison.Ordinal) || o.StartsWith("ssh-dsa ", StringComparison.Ordinal)
					|| o.StartsWith("ssh-dss ", StringComparison.Ordinal) || o.StartsWith("ssh-ed25519 ", StringComparison.Ordinal)
					|| o.StartsWith("ssh-ed448 ", StringComparison.Ordinal) || o.StartsWith(EcdsaP256KeyType + " ", StringComparison.Ordinal)
					|| o.StartsWith(EcdsaP384KeyType + " ", StringComparison.Ordinal) || o.StartsWith(EcdsaP521KeyType + " ", StringComparison.Ordinal))
			{
				i = o.IndexOf(' ');
				r = i + 1;
				i = o.IndexOf(' ', r);
				if (i > 0 && TextUtil.Substring(o, i + 1, o.Length).Trim().Length > 0)
				{
					PlatformHelper.DictionarySet(e.Properties, "Comment", TextUtil.Substring(o, i + 1, o.Length).Trim());
				}
				o = TextUtil.Substring(o, r, i > 0 ? i : o.Length);
				// The text prefix only controls entry to this branch; the key type actually loaded
				// comes from the name inside the decoded blob.
				ParseSshPublicKeyBlob(e, TextUtil.ToAsciiBytes(o));
			}
			else
			{
				String err = "Cannot open certificate store: Unrecognized SSH public key algorithm.";
				throw new MailException(271, err);
			}
		}

		/// <summary>
		/// Decodes a base64 SSH public key blob, reads its algorithm name, then reads the public
		/// fields in SSH wire order. Only the public parts of e are set.
		/// </summary>
		public static void ParseSshPublicKeyBlob(CryptoKey e, byte[] o)
		{
			o = DecodeBase64(o);
			PacketBuffer i = new PacketBuffer(o);
			String ka = "";

			try
			{
				ka = i.ReadString();
			}
			catch (MailException e2)
			{
				String err = "Cannot open certificate store: Unknown key structure. Please verify that the PEM data is correctly encoded.";
				throw new MailException(e2, 271, err);
			}

			// RSA blobs hold e before n.
			if (TextUtil.SameText(ka, SshRsaName))
			{
				try
				{
					e.KeyType = 1;
					e.RsaParams.Exponent = i.ReadPrefixedBytes();
					e.RsaParams.Modulus = i.ReadPrefixedBytes();
				}
				catch (Exception)
				{
					String err = "Error decoding key: Password was incorrect.";
					throw new MailException(280, err);
				}
			}
			else if (TextUtil.SameText(ka, SshDssName))
			{
				try
				{
					e.KeyType = 2;
					e.DsaParams.P = i.ReadPrefixedBytes();
					e.DsaParams.Q = i.ReadPrefixedBytes();
					e.DsaParams.G = i.ReadPrefixedBytes();
					e.DsaParams.Y = i.ReadPrefixedBytes();
				}
				catch (Exception)
				{
					String err = "Error decoding key: Password was incorrect.";
					throw new MailException(280, err);
				}
			}
			else if (ka.StartsWith("ecdsa-sha2-", StringComparison.Ordinal))
			{
				try
				{
					e.KeyType = 3;
					e.EcData.Curve = EcCurveHelper.FromName(i.ReadString());
					e.EcData.SetPublicPoint(i.ReadPrefixedBytes());
				}
				catch (Exception)
				{
					String err = "Error decoding key: Password was incorrect.";
					throw new MailException(280, err);
				}
			}
			else if (TextUtil.SameText(ka, SshEd25519Name) || TextUtil.SameText(ka, SshEd448Name))
			{
				e.KeyType = 4;
				e.EdData.Curve = TextUtil.SameText(ka, SshEd25519Name) ? 3 : 4;
				e.EdData.PublicKey = i.ReadPrefixedBytes();
				// PrivateKey is set to null, so no private half from earlier contents of e remains
				// alongside the new public key.
				e.EdData.PrivateKey = null;
			}
			else
			{
				String err = "Cannot open certificate store: Unrecognized SSH public key algorithm.";
				throw new MailException(271, err);
			}
		}
	}
}
