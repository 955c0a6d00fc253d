using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text;
using nsoftware.Sys.Internal.Public;
using Org.BouncyCastle.Crypto.Digests;
using Org.BouncyCastle.Crypto.Engines;
using Org.BouncyCastle.Crypto.Parameters;

namespace CertificateTools {
	/// <summary>
	/// Client side of NTLM and Negotiate for the connection classes (TcpClientControl.BuildAuthToken).
	/// On Windows (not Mono) Negotiate, Kerberos, the current logon (no user and password) and the
	/// sealing mode go to the system SSPI; otherwise NTLM runs here: the type-1 negotiate message, and
	/// for the server's type-2 challenge the type-3 reply with NTLMv2 (default) or NTLMv1 responses,
	/// deriving the sign and seal keys.
	/// </summary>
	internal class NtlmAuthenticator {
		private const string Signature = "NTLMSSP";
		private const int FlagUnicode = 0x1, FlagOem = 0x2, FlagRequestTarget = 0x4, FlagSign = 0x10, FlagSeal = 0x20;
		private const int FlagLmKey = 0x80, FlagNtlm = 0x200, FlagOemDomain = 0x1000, FlagOemWorkstation = 0x2000;
		private const int FlagAlwaysSign = 0x8000, FlagExtendedSecurity = 0x80000, FlagTargetInfo = 0x800000;
		private const int FlagVersion = 0x2000000, Flag128 = 0x20000000, FlagKeyExchange = 0x40000000;
		private const int Flag56 = unchecked((int)0x80000000);
		private const int AvEol = 0, AvChannelBindings = 10;
		private const int ContinueNeeded = 0x90312;

		private readonly bool serverSide;
		private readonly bool useSystem;
		private readonly bool extendedProtection;
		private bool useNtlmV2 = true;
		private bool useNtResponseAsLm = true;
		private bool useKeyExchange;
		private int contextFlags;
		private Certificate2 serverCertificate;

		private string user = "", domain = "", password = "", workstation = "", remoteHost = "";
		private int negotiatedFlags;
		private Encoding charset = Encoding.ASCII;
		private byte[] serverSealKey, serverSignKey;
		private RC4Engine serverSealCipher;

		private SecHandle context = new SecHandle(), credentials = new SecHandle(), bindings = new SecHandle();
		private StringBuilder log = new StringBuilder();

		/// <summary>The flags select the server side, the system SSPI (sealing) and extended protection.</summary>
		public NtlmAuthenticator(bool serverSide, bool useSystem, bool extendedProtection) {
			this.serverSide = serverSide;
			this.useSystem = useSystem;
			this.extendedProtection = extendedProtection;
		}

		~NtlmAuthenticator() {
			if (IsSystemAvailable()) SystemNTLM.FreeHandles(ref context, ref credentials);
		}

		public void SetUseNtlmV2(bool value) { useNtlmV2 = value; }
		/// <summary>SSPI context request flags (ISC_REQ_*).</summary>
		public void SetFlags(int value) { contextFlags = value; }
		/// <summary>Asks for signing, sealing and key exchange in the negotiate message.</summary>
		public void SetOption(bool value) { useKeyExchange = value; }
		/// <summary>The TLS server certificate whose hash the NTLMv2 channel binding carries.</summary>
		public void SetServerCertificate(Certificate2 value) { serverCertificate = value; }
		/// <summary>NTLMv1 without extended security: true sends the NT response in the LM field, false a real LM response.</summary>
		public void SetNoLmResponse(bool value) { useNtResponseAsLm = value; }
		public string GetLog() { return log.ToString(); }

		private static bool IsSystemAvailable() {
			return ByteConstants.IsWindows() && Type.GetType("Mono.Runtime") == null;
		}

		private bool UsesSystem(string scheme) {
			return IsSystemAvailable() && (string.Equals(scheme, "Negotiate", StringComparison.OrdinalIgnoreCase) || string.Equals(scheme, "Kerberos", StringComparison.OrdinalIgnoreCase)
				|| (user.Length == 0 && password.Length == 0) || useSystem);
		}

		/// <summary>
		/// The next token of the exchange: with no challenge the opening token, else the reply to it.
		/// A "DOMAIN\user" name gives the domain when none is set.
		/// </summary>
		public byte[] CreateToken(string scheme, string userName, string userDomain, string userPassword, string host, byte[] challenge, object sessionContext) {
			bool first = challenge == null || challenge.Length == 0;
			if (first) log = new StringBuilder();
			if (userDomain == null || userDomain.Length == 0) {
				int index = userName.IndexOf('\\');
				if (index > -1) {
					userDomain = userName.Substring(0, index);
					userName = userName.Substring(index + 1);
				}
			}
			user = userName ?? "";
			domain = userDomain ?? "";
			password = userPassword ?? "";
			remoteHost = host ?? "";
			log.Append("Getting authentication token").Append(UsesSystem(scheme) ? " (System SSPI)." : ".").Append("\r\n");
			log.Append("\tauth=\"").Append(scheme).Append("\", remote host=\"").Append(remoteHost).Append("\", user=\"").Append(user)
				.Append("\", domain=\"").Append(domain).Append("\", password(len)=\"").Append(password.Length).Append("\"\r\n");
			if (!first) LogToken("Input token", challenge);

			byte[] token;
			if (UsesSystem(scheme)) {
				if (first) SystemNTLM.FreeHandles(ref context, ref credentials);
				string package = string.Equals(scheme, "Kerberos", StringComparison.OrdinalIgnoreCase) ? "Kerberos" : string.Equals(scheme, "NTLM", StringComparison.OrdinalIgnoreCase) ? "NTLM" : "Negotiate";
				int status = 0;
				token = SystemNTLM.GetAuthenticationToken(package, user, password, domain, remoteHost, challenge, user.Length > 0, ref context, ref credentials, ref bindings, extendedProtection, contextFlags, ref status);
				if (status == ContinueNeeded) log.Append("\tFurther exchanges needed.\r\n");
			} else if (serverSide) {
				token = new byte[0];
			} else if (first) {
				log.Append("Generating negotiate data.\r\n");
				token = CreateNegotiateMessage();
			} else {
				log.Append("Generating authentication data.\r\n");
				token = CreateAuthenticateMessage(challenge);
			}
			LogToken("Generated token", token);
			log.Append("Finished getting authentication token.\r\n");
			return token;
		}

		/// <summary>The session key of the system context; empty on the managed path.</summary>
		public byte[] GetSessionKey() {
			if (IsSystemAvailable() && (user.Length == 0 && password.Length == 0 || useSystem)) return SystemNTLM.QuerySessionKey(context);
			return new byte[0];
		}

		/// <summary>The user of the system context; empty on the managed path.</summary>
		public string GetCurrentUser() {
			if (IsSystemAvailable() && (user.Length == 0 && password.Length == 0 || useSystem)) return SystemNTLM.QueryContextAttrNames(context);
			return "";
		}

		/// <summary>
		/// Unwraps a sealed message from the server (done[0] tells whether it was encrypted). The
		/// managed path decrypts the data after the 16-byte signature with the server's RC4 seal key and
		/// verifies the signature's checksum over it; with no seal key negotiated the result is empty.
		/// </summary>
		public byte[] ProcessChallenge(byte[] message, int flags, bool[] done) {
			if (IsSystemAvailable() && useSystem) {
				bool encrypted = false;
				byte[] plain = SystemNTLM.DecryptMessage(context, message, message.Length, ref encrypted);
				done[0] = encrypted;
				return plain;
			}
			if (serverSealCipher == null && serverSealKey != null) {
				serverSealCipher = new RC4Engine();
				serverSealCipher.Init(false, new KeyParameter(serverSealKey));
			}
			if (serverSealCipher == null || message.Length < 16) return new byte[0];
			byte[] output = new byte[message.Length - 16];
			serverSealCipher.ProcessBytes(message, 16, output.Length, output, 0);
			if (!SignatureMatches(message, output)) throw new NativeException(0, "NTLM message signature is invalid.");
			return output;
		}

		/// <summary>Seals (or only signs) a message with the system context; empty on the managed path.</summary>
		public byte[] Wrap(byte[] message, int flags, bool encrypt) {
			if (IsSystemAvailable() && useSystem) return SystemNTLM.EncryptMessage(context, encrypt, message, message.Length);
			return new byte[0];
		}

		private byte[] CreateNegotiateMessage() {
			charset = Encoding.ASCII;
			if (workstation.Length == 0) {
				try { workstation = System.Net.Dns.GetHostName().ToUpperInvariant(); } catch (Exception) { }
			}
			int flags = Flag56 | Flag128 | FlagVersion | FlagExtendedSecurity | FlagAlwaysSign | FlagNtlm | FlagRequestTarget | FlagOem | FlagUnicode;
			if (useKeyExchange) flags |= FlagSign | FlagSeal | FlagKeyExchange;
			negotiatedFlags = flags;
			MessageWriter msg = new MessageWriter(1, 32);
			WriteVersion(msg);
			byte[] domainBytes = charset.GetBytes(domain), hostBytes = charset.GetBytes(workstation);
			if (domainBytes.Length > 0) { msg.Field(16, domainBytes); flags |= FlagOemDomain; }
			if (hostBytes.Length > 0) { msg.Field(24, hostBytes); flags |= FlagOemWorkstation; }
			msg.SetInt32(12, flags);
			return msg.ToArray();
		}

		private byte[] CreateAuthenticateMessage(byte[] token) {
			if (token.Length < 32 || Encoding.ASCII.GetString(token, 0, 7) != Signature || token[7] != 0)
				throw new NativeException(0, "Could not process server's NTLM authentication token: invalid signature.");
			if (BitConverter.ToInt32(token, 8) != 2)
				throw new NativeException(0, "Could not process server's NTLM authentication token: invalid message type.");
			int flags = BitConverter.ToInt32(token, 20);
			negotiatedFlags = flags;
			if ((flags & FlagUnicode) != 0) {
				negotiatedFlags &= ~FlagOem;
				charset = Encoding.Unicode;
			} else if ((flags & FlagOem) == 0) {
				throw new NativeException(0, "Could not process server's NTLM authentication token: no charset negotiated.");
			}
			if ((flags & (FlagExtendedSecurity | FlagNtlm)) == 0)
				throw new NativeException(0, "Could not process server's NTLM authentication token: no NTLM version negotiated.");
			if ((flags & FlagRequestTarget) != 0) negotiatedFlags |= FlagTargetInfo;
			byte[] serverChallenge = Sub(token, 24, 8);

			List<byte[]> avPairs = new List<byte[]>();
			if ((flags & FlagTargetInfo) != 0 && token.Length >= 48) {
				int len = BitConverter.ToUInt16(token, 40), ofs = BitConverter.ToInt32(token, 44);
				for (int p = ofs; p + 4 <= ofs + len;) {
					int id = BitConverter.ToUInt16(token, p), size = BitConverter.ToUInt16(token, p + 2);
					if (id == AvEol) break;
					avPairs.Add(Sub(token, p, 4 + size));
					p += 4 + size;
				}
			}

			byte[] ntHash = Md4(Encoding.Unicode.GetBytes(password));
			byte[] ntResponse, lmResponse, key = null, encryptedKey = new byte[0];
			if (useNtlmV2) {
				byte[] clientChallenge = CryptoRandom.GetBytes(8);
				byte[] v2Hash = HmacMd5(ntHash, Encoding.Unicode.GetBytes(user.ToUpperInvariant() + domain));
				lmResponse = (negotiatedFlags & FlagTargetInfo) != 0 ? new byte[0] : Concat(HmacMd5(v2Hash, Concat(serverChallenge, clientChallenge)), clientChallenge);
				byte[] binding = GetChannelBindingsHash();
				if (binding != null) avPairs.Add(Concat(new byte[] { AvChannelBindings, 0, 16, 0 }, binding));
				byte[] blob = CreateBlob(avPairs, clientChallenge);
				byte[] proof = HmacMd5(v2Hash, Concat(serverChallenge, blob));
				ntResponse = Concat(proof, blob);
				if ((negotiatedFlags & (FlagSign | FlagSeal)) != 0) {
					key = HmacMd5(v2Hash, proof);
					if ((negotiatedFlags & FlagKeyExchange) != 0) {
						byte[] baseKey = key;
						key = CryptoRandom.GetBytes(16);
						encryptedKey = Rc4(baseKey, key);
					}
				}
			} else {
				if ((negotiatedFlags & FlagExtendedSecurity) != 0) {
					byte[] clientChallenge = CryptoRandom.GetBytes(8);
					ntResponse = DesResponse(ntHash, Sub(Md5(Concat(serverChallenge, clientChallenge)), 0, 8));
					lmResponse = new byte[24];
					Array.Copy(clientChallenge, lmResponse, 8);
				} else {
					ntResponse = DesResponse(ntHash, serverChallenge);
					lmResponse = useNtResponseAsLm ? ntResponse : DesResponse(LmHash(password), serverChallenge);
				}
				if ((negotiatedFlags & (FlagSign | FlagSeal)) != 0) {
					byte[] sessionKey = Md4(ntHash);
					if ((negotiatedFlags & FlagExtendedSecurity) != 0) {
						byte[] baseKey = HmacMd5(sessionKey, Concat(serverChallenge, Sub(lmResponse, 0, 8)));
						key = CryptoRandom.GetBytes(16);
						encryptedKey = Rc4(baseKey, key);
					} else if ((negotiatedFlags & FlagLmKey) != 0) {
						byte[] lm = Sub(LmHash(password), 0, 7);
						key = Concat(DesEncrypt(lm, Sub(lmResponse, 0, 8)), DesEncrypt(Concat(lm, new byte[] { 0xbd, 0xbd, 0xbd, 0xbd }), Sub(lmResponse, 0, 8)));
					} else {
						key = sessionKey;
					}
				}
			}
			if ((negotiatedFlags & FlagSeal) != 0 && key != null) serverSealKey = SealKey(key, false);
			if ((negotiatedFlags & FlagExtendedSecurity) != 0 && key != null) serverSignKey = Md5(Concat(key, Encoding.ASCII.GetBytes("session key to server-to-client signing key magic constant\0")));

			MessageWriter msg = new MessageWriter(3, 64);
			msg.SetInt32(60, negotiatedFlags);
			WriteVersion(msg);
			msg.Field(28, charset.GetBytes(domain));
			msg.Field(36, charset.GetBytes(user));
			msg.Field(44, charset.GetBytes(workstation));
			msg.Field(12, lmResponse);
			msg.Field(20, ntResponse);
			msg.Field(52, encryptedKey);
			return msg.ToArray();
		}

		/// <summary>MD5 of the gss channel bindings over "tls-server-end-point:" and the SHA-256 of the server certificate; null without one.</summary>
		private byte[] GetChannelBindingsHash() {
			if (serverCertificate == null) return null;
			byte[] encoded = serverCertificate.GetCertificateBytes();
			if (encoded == null || encoded.Length == 0) return null;
			byte[] appData;
			using (SHA256 sha = SHA256.Create()) appData = Concat(Encoding.ASCII.GetBytes("tls-server-end-point:"), sha.ComputeHash(encoded));
			// Initiator and acceptor address types and lengths are zero; then the application data.
			return Md5(Concat(new byte[16], Concat(BitConverter.GetBytes(appData.Length), appData)));
		}

		/// <summary>The NTLMv2 blob: version 1.1, reserved, FILETIME, client challenge, reserved, the AV pairs with their terminator, and a final zero.</summary>
		private static byte[] CreateBlob(List<byte[]> avPairs, byte[] clientChallenge) {
			System.IO.MemoryStream blob = new System.IO.MemoryStream();
			blob.Write(new byte[] { 1, 1, 0, 0, 0, 0, 0, 0 }, 0, 8);
			blob.Write(BitConverter.GetBytes(DateTime.UtcNow.ToFileTimeUtc()), 0, 8);
			blob.Write(clientChallenge, 0, 8);
			blob.Write(new byte[4], 0, 4);
			foreach (byte[] pair in avPairs) blob.Write(pair, 0, pair.Length);
			blob.Write(new byte[8], 0, 8);
			return blob.ToArray();
		}

		/// <summary>
		/// The signature (version, checksum, sequence number) of a sealed message against its decrypted data: with
		/// extended security the checksum is the HMAC-MD5 of the sequence number and data under the server's sign
		/// key (RC4-encrypted after the data when the key was exchanged); without it the RC4-encrypted CRC-32.
		/// </summary>
		private bool SignatureMatches(byte[] message, byte[] plain) {
			byte[] signature = Sub(message, 4, 12);
			bool extended = (negotiatedFlags & FlagExtendedSecurity) != 0;
			if (!extended || (negotiatedFlags & FlagKeyExchange) != 0) serverSealCipher.ProcessBytes(message, 4, extended ? 8 : 12, signature, 0);
			byte[] expected;
			if (extended) {
				expected = Sub(HmacMd5(serverSignKey, Concat(Sub(message, 12, 4), plain)), 0, 8);
			} else {
				uint crc = 0xffffffff;
				foreach (byte b in plain) {
					crc ^= b;
					for (int i = 0; i < 8; i++) crc = (crc >> 1) ^ (0xedb88320 & (0u - (crc & 1)));
				}
				expected = BitConverter.GetBytes(~crc);
				signature = Sub(signature, 4, 4);
			}
			if (BitConverter.ToInt32(message, 0) != 1) return false;
			for (int i = 0; i < expected.Length; i++) if (signature[i] != expected[i]) return false;
			return true;
		}

		private byte[] SealKey(byte[] key, bool client) {
			if ((negotiatedFlags & FlagExtendedSecurity) != 0) {
				byte[] k = (negotiatedFlags & Flag128) != 0 ? key : Sub(key, 0, (negotiatedFlags & Flag56) != 0 ? 7 : 5);
				string magic = client ? "session key to client-to-server sealing key magic constant\0" : "session key to server-to-client sealing key magic constant\0";
				return Md5(Concat(k, Encoding.ASCII.GetBytes(magic)));
			}
			byte[] weak = Sub(key, 0, 8);
			if ((negotiatedFlags & Flag56) != 0) {
				weak[7] = 0xa0;
			} else {
				weak[5] = 0xe5; weak[6] = 0x38; weak[7] = 0xb0;
			}
			return weak;
		}

		private static void WriteVersion(MessageWriter msg) {
			msg.Append(new byte[] { 0, 0, 0, 0, 0, 0, 0, 15 });
		}

		private void LogToken(string caption, byte[] token) {
			log.Append(caption).Append(" (").Append(token == null ? 0 : token.Length).Append(" bytes): ");
			if (token != null) log.Append(BitConverter.ToString(token).Replace("-", ""));
			log.Append("\r\n");
		}

		private static byte[] LmHash(string password) {
			byte[] pwd = new byte[14];
			byte[] upper = Encoding.ASCII.GetBytes(password.ToUpperInvariant());
			Array.Copy(upper, pwd, Math.Min(14, upper.Length));
			byte[] magic = Encoding.ASCII.GetBytes("KGS!@#$%");
			return Concat(DesEncrypt(Sub(pwd, 0, 7), magic), DesEncrypt(Sub(pwd, 7, 7), magic));
		}

		/// <summary>The 24-byte DES response: the 16-byte hash padded to 21 bytes, three 7-byte keys over the challenge.</summary>
		private static byte[] DesResponse(byte[] hash, byte[] challenge) {
			byte[] k = new byte[21];
			Array.Copy(hash, k, 16);
			return Concat(DesEncrypt(Sub(k, 0, 7), challenge), Concat(DesEncrypt(Sub(k, 7, 7), challenge), DesEncrypt(Sub(k, 14, 7), challenge)));
		}

		/// <summary>DES-ECB of one block under a 56-bit key spread over 8 bytes with odd parity.</summary>
		private static byte[] DesEncrypt(byte[] key56, byte[] block) {
			byte[] key = new byte[8];
			key[0] = key56[0];
			for (int i = 1; i < 7; i++) key[i] = (byte)((key56[i - 1] << (8 - i)) | (key56[i] >> i));
			key[7] = (byte)(key56[6] << 1);
			for (int i = 0; i < 8; i++) {
				int b = key[i] & 0xfe, ones = 0;
				for (int j = 1; j < 8; j++) ones += (b >> j) & 1;
				key[i] = (byte)(b | ((ones & 1) == 0 ? 1 : 0));
			}
			DesEngine des = new DesEngine();
			des.Init(true, new KeyParameter(key));
			byte[] output = new byte[8];
			des.ProcessBlock(block, 0, output, 0);
			return output;
		}

		private static byte[] Md4(byte[] data) {
			MD4Digest md4 = new MD4Digest();
			md4.BlockUpdate(data, 0, data.Length);
			byte[] output = new byte[16];
			md4.DoFinal(output, 0);
			return output;
		}

		private static byte[] Md5(byte[] data) {
			using (MD5 md5 = MD5.Create()) return md5.ComputeHash(data);
		}

		private static byte[] HmacMd5(byte[] key, byte[] data) {
			using (HMACMD5 hmac = new HMACMD5(key)) return hmac.ComputeHash(data);
		}

		private static byte[] Rc4(byte[] key, byte[] data) {
			RC4Engine rc4 = new RC4Engine();
			rc4.Init(true, new KeyParameter(key));
			byte[] output = new byte[data.Length];
			rc4.ProcessBytes(data, 0, data.Length, output, 0);
			return output;
		}

		private static byte[] Sub(byte[] data, int offset, int length) {
			byte[] r = new byte[length];
			Array.Copy(data, offset, r, 0, length);
			return r;
		}

		private static byte[] Concat(byte[] a, byte[] b) {
			byte[] r = new byte[a.Length + b.Length];
			Array.Copy(a, r, a.Length);
			Array.Copy(b, 0, r, a.Length, b.Length);
			return r;
		}

		/// <summary>An NTLM message: the fixed header (signature, type, zeroed field descriptors) and the payload appended after it.</summary>
		private class MessageWriter {
			private readonly System.IO.MemoryStream buffer = new System.IO.MemoryStream();

			public MessageWriter(int type, int headerSize) {
				Append(Encoding.ASCII.GetBytes(Signature + "\0"));
				Append(BitConverter.GetBytes(type));
				Append(new byte[headerSize - 12]);
			}

			public void Append(byte[] data) { buffer.Write(data, 0, data.Length); }

			public void SetInt32(int offset, int value) {
				long end = buffer.Position;
				buffer.Position = offset;
				buffer.Write(BitConverter.GetBytes(value), 0, 4);
				buffer.Position = end;
			}

			/// <summary>Appends data and points the descriptor at offset (length, max length, offset) to it; empty data leaves the descriptor zero.</summary>
			public void Field(int offset, byte[] data) {
				if (data.Length == 0) return;
				int at = (int)buffer.Length;
				SetInt32(offset, data.Length | (data.Length << 16));
				SetInt32(offset + 4, at);
				Append(data);
			}

			public byte[] ToArray() { return buffer.ToArray(); }
		}
	}
}
