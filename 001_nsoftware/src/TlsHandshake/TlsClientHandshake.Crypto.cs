/*
 * Supplies the cryptographic and bookkeeping helpers of the handshake class. DeriveMasterSecret
 * turns a pre-master secret and both hello randoms into a master secret. DeriveKeyBlock expands
 * that secret into MAC keys, encryption keys and IVs, and ComputeVerifyData builds Finished data
 * over the buffered handshake bytes. Record helpers hash a sequence number, content type, length
 * and payload; version helpers clamp a requested protocol to the enabled range. Parsers and
 * validators check comma-separated settings, and logging helpers emit hex dumps and record traces
 * only when debugLogging or traceEnabled is set.
 */
using System;
using System.Globalization;
using System.IO;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;
using Buffers;

namespace TlsHandshake
{

	internal partial class TlsClientHandshake : IAsyncStream
	{
		/// <summary>
		/// Static, so this one-element array is shared by every instance of the class and every
		/// thread.
		/// </summary>
		public static int[] ReusableIntBuffer = new int[1];

		/// <summary>
		/// Returns the bytes gathered so far in handshakeBuffer, which ComputeVerifyData hashes as
		/// the handshake transcript.
		/// </summary>
		private byte[] GetHandshakeBytes()
		{
			return handshakeBuffer._bce();
		}

		/// <summary>
		/// Picks one of three paths. If _Rlh holds, it uses the nested MD5/SHA1 construction in
		/// ComputeTls10Prf. If _zGE holds, it hashes the transcript and runs it through the
		/// direction-specific cipher from _1U(fromClient), ignoring label. Otherwise it runs the
		/// transcript digest through _4eE with the master secret and label. fromClient only matters
		/// on the _zGE path.
		/// </summary>
		private byte[] ComputeVerifyData(CipherSuitePolicy connection, byte[] label, bool fromClient)
		{
			byte[] masterSecret = connection._tKH;
			byte[] handshakeMessages = GetHandshakeBytes();
			LogBytes("masterSecret", masterSecret);
			LogBytes("data for hsMessages", handshakeMessages);
			if (connection._Rlh())
			{
				return ComputeTls10Prf(label, masterSecret, handshakeMessages);
			}
			if (connection._zGE())
			{
				byte[] hash = connection._5Ab(handshakeMessages);
				LogBytes("hash", hash);
				CipherSuiteNames hmacCipher = connection._1U(fromClient);
				LogBytes("cipher hmac base key", hmacCipher._kkh());
				return hmacCipher._IRh(hash);
			}
			byte[] digest = connection._5Ab(handshakeMessages);
			// Prefers the suite on _zMG and falls back to the one on _gs when that slot is still
			// null; the suite's _DFH gives the output length.
			CipherSuiteNames suite = connection._zMG._qSg;
			if (suite == null)
			{
				suite = connection._gs._qSg;
			}
			return activeCipher._4eE(masterSecret, label, digest, suite._DFH());
		}

		/// <summary>
		/// Hashes twice, once with MD5 and once with SHA1, and joins the two results with _jQh. The
		/// inner hash covers the transcript, then sender if it is not null, then the master secret,
		/// then the pad. The outer hash covers the master secret, a second pad and the inner hash.
		/// </summary>
		private byte[] ComputeTls10Prf(byte[] sender, byte[] masterSecret, byte[] handshakeMessages)
		{
			HashAlgorithm md5 = HmacFactory._t7b("MD5");
			HashAlgorithm sha1 = HmacFactory._t7b("SHA1");
			HandshakeReader data = new HandshakeReader();
			data._tWc(handshakeMessages);
			if (sender != null)
			{
				data._tWc(sender);
			}
			data._tWc(masterSecret);
			byte[] md5Hash = ComputeMacBlock(md5, masterSecret, CipherSuiteNames._rSc, HashMessage(md5, data._bce(), CipherSuiteNames._tcH));
			byte[] shaHash = ComputeMacBlock(sha1, masterSecret, CipherSuiteNames._HRH, HashMessage(sha1, data._bce(), CipherSuiteNames._PX));
			return ChainStatusCodes._jQh(md5Hash, shaHash);
		}

		/// <summary>
		/// Stores the result on pendingCipher._tKH before logging. A non-empty certificatePassword
		/// is used as a file path, and a CLIENT_RANDOM line with the client random and master
		/// secret is appended to that file.
		/// </summary>
		private void DeriveMasterSecret(byte[] preMasterSecret)
		{
			LogBytes("pre-master-secret", preMasterSecret);
			pendingCipher._tKH = pendingCipher._MNA() ? DeriveMasterSecretSsl3(preMasterSecret) : DeriveMasterSecretTls(preMasterSecret);
			if (certificatePassword.Length > 0)
			{
				AppendKeyLogEntry("CLIENT_RANDOM", pendingCipher._2ig, pendingCipher._tKH);
			}
			LogBytes("master-secret", pendingCipher._tKH);
			FireStatus("Master Secret Key generated");
		}

		/// <summary>
		/// Builds the seed as label, client random, then server random with _OWc, and asks _qPC for
		/// CertFlagsMask48 bytes.
		/// </summary>
		private byte[] DeriveMasterSecretSsl3(byte[] preMasterSecret)
		{
			byte[] label = ChainStatusCodes._nJd;
			byte[] clientRandom = pendingCipher._2ig;
			LogBytes("client-random", clientRandom);
			byte[] serverRandom = pendingCipher._lfg;
			LogBytes("server-random", serverRandom);
			byte[] seed = ChainStatusCodes._OWc(label, clientRandom, serverRandom);
			return pendingCipher._qPC(preMasterSecret, seed, CertFlagsMask48);
		}

		/// <summary>
		/// Same as the SSL3 path but the seed is only client random followed by server random, with
		/// no label added here.
		/// </summary>
		private byte[] DeriveMasterSecretTls(byte[] preMasterSecret)
		{
			byte[] clientRandom = pendingCipher._2ig;
			LogBytes("client-random", clientRandom);
			byte[] serverRandom = pendingCipher._lfg;
			LogBytes("server-random", serverRandom);
			byte[] seed = ChainStatusCodes._jQh(clientRandom, serverRandom);
			return pendingCipher._qPC(preMasterSecret, seed, CertFlagsMask48);
		}

		/// <summary>
		/// Computes hash(data || pad). Initialize resets the shared algorithm object, so one
		/// instance can serve several calls in a row.
		/// </summary>
		private byte[] HashMessage(HashAlgorithm hash, byte[] data, byte[] pad)
		{
			hash.Initialize();
			hash.TransformBlock(data, 0, data.Length, data, 0);
			hash.TransformFinalBlock(pad, 0, pad.Length);
			return HmacFactory._RvD(hash);
		}

		/// <summary>
		/// Computes hash(secret || pad || innerHash), the outer step that wraps a HashMessage
		/// result.
		/// </summary>
		private byte[] ComputeMacBlock(HashAlgorithm hash, byte[] secret, byte[] pad, byte[] innerHash)
		{
			hash.Initialize();
			hash.TransformBlock(secret, 0, secret.Length, secret, 0);
			hash.TransformBlock(pad, 0, pad.Length, pad, 0);
			hash.TransformFinalBlock(innerHash, 0, innerHash.Length);
			return HmacFactory._RvD(hash);
		}

		/// <summary>
		/// Fills a new CipherSuitePolicy for this side. It copies _nTE, _fJC and the master secret
		/// from activeCipher when one exists. A resumable session then overwrites _nTE and the
		/// master secret, but only when _eBg is true, canResume is set and _P9d accepts hostName.
		/// </summary>
		private CipherSuitePolicy CreateClientParameters()
		{
			CipherSuitePolicy parameters = new CipherSuitePolicy();
			parameters._gs._6Jh(enableSni);
			parameters._zMG._6Jh(enableSni);
			parameters._rpH = isClient;
			// 769 is the wire code that GetVersionName reports as TLS1.0.
			parameters._qVf = 769;
			parameters._Pjg = clientCertificate;
			if (activeCipher != null)
			{
				parameters._nTE = activeCipher._nTE;
				parameters._fJC = activeCipher._fJC;
				parameters._tKH = activeCipher._tKH;
			}
			if (resumableSession != null && resumableSession._eBg() && canResume && resumableSession._P9d(hostName))
			{
				parameters._nTE = resumableSession._u6f();
				parameters._tKH = resumableSession._iTB();
				FireStatus("Resuming previous SSL session.");
			}
			// The random is a timestamp divided by 1000, followed by _9EE(28); the 28 matches the
			// random-byte part of a hello random. It goes into the client slot _2ig or the server
			// slot _lfg, depending on isClient.
			HandshakeReader random = new HandshakeReader();
			random._rm(ArrayHelper._Fub() / 1000L);
			random._9EE(28);
			if (isClient)
			{
				parameters._2ig = random._bce();
			}
			else
			{
				parameters._lfg = random._bce();
			}
			return parameters;
		}

		/// <summary>
		/// Expands the master secret with the seed of server random then client random. When _Rlh
		/// holds the label is ByteArrays._Gyf, otherwise ChainStatusCodes._1Gc.
		/// </summary>
		private void DeriveKeyBlock(CipherSuitePolicy current_connection)
		{
			byte[] master_secret = current_connection._tKH;
			CipherSuiteNames cipher = current_connection._gs._qSg;
			byte[] label;
			byte[] seed = ChainStatusCodes._jQh(current_connection._lfg, current_connection._2ig);

			if (current_connection._Rlh()) label = ByteArrays._Gyf;
			else label = ChainStatusCodes._1Gc;

			// In this branch the block holds two keys and two 4-byte IVs, with no MAC keys. A
			// 16-byte key asks for 2 * (16 + 4) = 40 bytes. The keys go in with ByteArrays._Gyf in
			// place of an IV, and the IVs are passed separately to _XAb.
			if (cipher._P1F())
			{
				byte[] keyBlock = current_connection._4eE(master_secret, label, seed, 2 * (cipher._U0D() + 4));
				LogBytes("Key Block", keyBlock);

				HandshakeReader key_block_data = new HandshakeReader(keyBlock);

				byte[] client_write_key =
					key_block_data._RdC(cipher._U0D());

				byte[] server_write_key =
					key_block_data._RdC(cipher._U0D());

				byte[] client_write_iv = key_block_data._RdC(4);
				byte[] server_write_iv = key_block_data._RdC(4);
				current_connection._MQA(client_write_key, ByteArrays._Gyf);
				current_connection._2QF(server_write_key, ByteArrays._Gyf);
				current_connection._XAb(client_write_iv, server_write_iv);
				return;
			}

			// A fixed 256 bytes are generated and read in order: client MAC key, server MAC key,
			// client key, server key, then the IVs. The lengths from _X7D, _U0D and _pif must fit
			// in 256 bytes.
			byte[] temp_key_block = current_connection._4eE(master_secret, label, seed, 256);

			LogBytes("Key Block", temp_key_block);

			HandshakeReader key_block = new HandshakeReader(temp_key_block);
			byte[] client_mac_key = key_block._RdC(cipher._X7D());
			LogBytes("Client MAC Key", client_mac_key);
			byte[] server_mac_key = key_block._RdC(cipher._X7D());
			LogBytes("Server MAC Key", server_mac_key);
			byte[] client_encryption_key = key_block._RdC(cipher._U0D());
			byte[] server_encryption_key = key_block._RdC(cipher._U0D());
			// When _W2B holds, each key is run through _4eE again. This uses its own label, a seed
			// of client random then server random (the reverse order), and length _2me. The IVs
			// are then read from a fresh block of 2 * _pif bytes built from ByteArrays._Gyf, not
			// from the rest of the first block.
			if (cipher._W2B())
			{
				seed = ChainStatusCodes._jQh(current_connection._2ig, current_connection._lfg);
				client_encryption_key = current_connection._4eE(client_encryption_key, ChainStatusCodes._BIb, seed, cipher._2me());
				server_encryption_key = current_connection._4eE(server_encryption_key, ChainStatusCodes._fi, seed, cipher._2me());
				key_block = new HandshakeReader(current_connection._4eE(ByteArrays._Gyf, ChainStatusCodes._owg, seed, 2 * cipher._pif()));
			}
			byte[] client_iv = key_block._RdC(cipher._pif());
			byte[] server_iv = key_block._RdC(cipher._pif());
			LogBytes("Client Encryption Key", client_encryption_key);
			LogBytes("Server Encryption Key", server_encryption_key);
			LogBytes("Client IV", client_iv);
			LogBytes("server IV", server_iv);
			current_connection._UU(client_mac_key, server_mac_key);
			current_connection._MQA(client_encryption_key, client_iv);
			current_connection._2QF(server_encryption_key, server_iv);
		}

		/// <summary>
		/// 768 through 771 are checked against their own flags, in the order FormatEnabledVersions
		/// uses. With HasAlertFlags set, any code _fcE accepts and 771 are also allowed.
		/// </summary>
		private bool IsVersionSupported(short protocol)
		{
			if (protocol == ProtocolFlagsMask768 && HasCertFlags()) return true;
			if (protocol == 769 && HasSessionFlags()) return true;
			if (protocol == 770 && HasProtocolFlags()) return true;
			if (protocol == 771 && HasHandshakeFlags()) return true;

			return HasAlertFlags() && (CipherSuitePolicy._fcE(protocol) || protocol == 771);
		}

		private void EncryptAndAppend(byte[] data, HandshakeReader output, long sequenceNumber, byte contentType)
		{
			byte[] encrypted = EncryptRecord(activeCipher._zMG, data, 0, data.Length, sequenceNumber, contentType);
			output._tWc(encrypted);
		}

		/// <summary>
		/// _MNA on activeCipher, not on the cipher argument, decides which record builder runs.
		/// </summary>
		private byte[] EncryptRecord(RecordCipher cipher, byte[] data, int offset, int count, long sequenceNumber, byte contentType)
		{
			if (activeCipher._MNA())
			{
				return EncryptAeadRecord(cipher, data, offset, count, sequenceNumber, contentType);
			}
			return EncryptCbcRecord(cipher, data, offset, count, sequenceNumber, contentType);
		}

		/// <summary>
		/// Builds a 13 + count buffer: sequence number, content type, the version from
		/// activeCipher._qVf, the length and the payload. The suite's _IRh then runs over the whole
		/// buffer.
		/// </summary>
		private byte[] EncryptAeadRecord(RecordCipher cipher, byte[] data, int offset, int count, long sequenceNumber, byte contentType)
		{
			HandshakeReader record = new HandshakeReader(13 + count);
			record._JUD(sequenceNumber);
			record._jNF(contentType);
			record._Uib(activeCipher._qVf);
			record._cxB(count);
			record._eQC(data, offset, count);
			return cipher._qSg._IRh(record._bce());
		}

		/// <summary>
		/// Computes hash(macKey || outerPad || hash(macKey || innerPad || seq || type || length ||
		/// data)), with the hash named by _PqB. The capacity allows for an 8-byte sequence number,
		/// a 1-byte type and a 2-byte length. No version field is written here.
		/// </summary>
		private byte[] EncryptCbcRecord(RecordCipher cipher, byte[] data, int offset, int count, long sequenceNumber, byte contentType)
		{
			CipherSuiteNames suite = cipher._qSg;
			byte[] macKey = suite._kkh();
			byte[] innerPad = suite._ayB();
			HandshakeReader inner = new HandshakeReader(macKey.Length + 8 + 1 + 2 + count + innerPad.Length);
			inner._tWc(macKey);
			inner._tWc(innerPad);
			inner._JUD(sequenceNumber);
			inner._jNF(contentType);
			inner._cxB(count);
			inner._eQC(data, offset, count);
			string hashName = suite._PqB();
			byte[] innerHash = ComputeHashOf(hashName, inner._bce());
			byte[] outer = ChainStatusCodes._OWc(macKey, suite._dJH(), innerHash);
			return ComputeHashOf(hashName, outer);
		}

		/// <summary>
		/// Creates a new algorithm object on every call, so nothing is shared between calls.
		/// </summary>
		private static byte[] ComputeHashOf(string hashName, byte[] data)
		{
			return HmacFactory._t7b(hashName).ComputeHash(data);
		}

		/// <summary>
		/// Hashes client random, server random and parameters in that order with the named
		/// algorithm, then signs the digest with pendingCipher._sRb.
		/// </summary>
		private byte[] ComputeSignature(byte[] parameters, string hashName)
		{
			byte[] data = ChainStatusCodes._OWc(pendingCipher._2ig, pendingCipher._lfg, parameters);
			data = CreateHashAlgorithm(hashName).ComputeHash(data);
			return pendingCipher._sRb(data);
		}

		private byte[] GenerateRandomKey()
		{
			return HmacFactory._RqF(32);
		}

		/// <summary>
		/// Overwrites the array in place, so every holder of the same reference sees zeros
		/// afterwards.
		/// </summary>
		private void ClearBytes(byte[] data)
		{
			for (int i = 0; i < data.Length; i++)
			{
				data[i] = 0;
			}
		}

		/// <summary>
		/// With no handshakeOptions the session is dropped, and LoadSession returns null, so no
		/// resumption is possible.
		/// </summary>
		private void StoreSession(KeyMaterialSource session)
		{
			if (handshakeOptions != null)
			{
				handshakeOptions._l4G(session);
			}
		}

		private KeyMaterialSource LoadSession(byte[] sessionId)
		{
			if (handshakeOptions != null)
			{
				return handshakeOptions._3fh(sessionId);
			}
			return null;
		}

		/// <summary>
		/// Checks from newest to oldest and returns the first enabled version; TLS1.3 being enabled
		/// also yields 771. Throws when no version flag is set.
		/// </summary>
		private short GetHighestVersion()
		{
			if (HasHandshakeFlags() || HasAlertFlags())
			{
				return 771;
			}
			if (HasProtocolFlags())
			{
				return 770;
			}
			if (HasSessionFlags())
			{
				return 769;
			}
			if (HasCertFlags())
			{
				return ProtocolFlagsMask768;
			}
			throw new HandshakeException(ErrorUnsupportedCertificate, "No supported protocol versions enabled");
		}

		/// <summary>
		/// Mirror of GetHighestVersion, checking from oldest to newest; it throws under the same
		/// condition.
		/// </summary>
		private short GetLowestVersion()
		{
			if (HasCertFlags())
			{
				return ProtocolFlagsMask768;
			}
			if (HasSessionFlags())
			{
				return 769;
			}
			if (HasProtocolFlags())
			{
				return 770;
			}
			if (HasHandshakeFlags() || HasAlertFlags())
			{
				return 771;
			}
			throw new HandshakeException(ErrorUnsupportedCertificate, "No supported protocol versions enabled");
		}

		private string GetVersionName(short version)
		{
			switch (version)
			{
			case 768:
				return "SSL3.0";
			case 769:
				return "TLS1.0";
			case 770:
				return "TLS1.1";
			case 771:
				return "TLS1.2";
			case 772:
				return "TLS1.3";
			default:
				return "Unknown SSL/TLS version";
			}
		}

		/// <summary>
		/// Clamps the requested version down one step at a time past disabled versions. For
		/// example, 771 with only TLS1.0 enabled drops to 770, then 769, and stays there because
		/// HasSessionFlags is true. It throws when the result is the disabled SSL3 slot or lies
		/// below GetLowestVersion, calling WaitAsync(2, 40) first.
		/// </summary>
		private async Task<short> NegotiateVersionAsync(short version)
		{
			if (version < ProtocolFlagsMask768)
			{
				throw new HandshakeException(ErrorUnsupportedCertificate, "SSL 2.0 not supported");
			}
			if (version > 771)
			{
				version = 771;
			}
			if (version > 770 && !HasHandshakeFlags() && !HasAlertFlags())
			{
				version = 770;
			}
			if (version > 769 && !HasProtocolFlags() && !HasHandshakeFlags() && !HasAlertFlags())
			{
				version = 769;
			}
			if (version > ProtocolFlagsMask768 && !HasSessionFlags() && !HasProtocolFlags() && !HasHandshakeFlags() && !HasAlertFlags())
			{
				version = ProtocolFlagsMask768;
			}
			if (version == ProtocolFlagsMask768 && !HasCertFlags())
			{
				await WaitAsync(2, 40);
				throw new HandshakeException(ErrorNoClientCertificate, "Client wants SSL3 protocol and it's disabled, or both SSL3 and TLS1 are disabled");
			}
			if (version < GetLowestVersion())
			{
				await WaitAsync(2, 40);
				throw new HandshakeException(ErrorNoClientCertificate, "Client wants " + GetVersionName(version) + " protocol, but the lowest enabled protocol is " + GetVersionName(GetLowestVersion()));
			}
			return version;
		}

		// Support functions
		private void AppendKeyLogEntry(string label, byte[] clientRandom, byte[] secret)
		{
			// The file is created if it does not exist, then opened in append mode with ReadWrite
			// sharing. Each call therefore adds one line of label, hex client random and hex
			// secret, ended by LineFeed.
			if (!File.Exists(certificatePassword))
			{
				File.Create(certificatePassword).Dispose();
			}
			FileStream stream = File.Open(certificatePassword, FileMode.Append, FileAccess.Write, FileShare.ReadWrite);
			byte[] line = ByteArrayUtil._1Of(label + " " + ByteArrayUtil._WXA(clientRandom) + " " + ByteArrayUtil._WXA(secret) + ((char)LineFeed).ToString());
			stream.Write(line, 0, line.Length);
			stream.Dispose();
		}

		internal static bool IsIpAddress(string host)
		{
			if (host == null || host.Length == 0)
			{
				return false;
			}
			try
			{
				_ = IPAddress.Parse(host);
				return false;
			}
			catch
			{
				return true;
			}
		}

		/// <summary>
		/// Lenient counterpart of ValidateTls12SignatureAlgorithms. Entries that do not split into
		/// exactly two parts, or that use an unknown hash or signature name, are skipped rather
		/// than rejected. Each accepted "hash-signature" entry adds two bytes; for example
		/// "sha256-rsa" gives 4, 1, and "all" maps to 255.
		/// </summary>
		internal static byte[] ParseSignatureAlgorithms(string value)
		{
			string[] entries = ByteArrayUtil._MAh(value, ",", true, true);
			ByteBuffer buffer = new ByteBuffer();
			int count = entries.Length;
			for (int i = 0; i < count; i++)
			{
				string[] parts = ByteArrayUtil._MAh(entries[i], "-", true, true);
				if (parts.Length != 2)
				{
					continue;
				}
				int hash = -1;
				int signature = -1;
				string hashName = parts[0].Trim().ToLower(CultureInfo.InvariantCulture);
				string signatureName = parts[1].Trim().ToLower(CultureInfo.InvariantCulture);
				switch (hashName)
				{
				case "none":
					hash = 0;
					break;
				case "md5":
					hash = 1;
					break;
				case "sha1":
					hash = 2;
					break;
				case "sha224":
					hash = 3;
					break;
				case "sha256":
					hash = 4;
					break;
				case "sha384":
					hash = 5;
					break;
				case "sha512":
					hash = 6;
					break;
				case "all":
					hash = 255;
					break;
				}
				switch (signatureName)
				{
				case "anonymous":
					signature = 0;
					break;
				case "rsa":
					signature = 1;
					break;
				case "dsa":
					signature = 2;
					break;
				case "ecdsa":
					signature = 3;
					break;
				case "all":
					signature = 255;
					break;
				}
				if (hash >= 0 && signature >= 0)
				{
					byte[] pair = new byte[2]
					{
						(byte)hash,
						(byte)signature
					};
					buffer._HLg(pair);
				}
			}
			return buffer._kZe();
		}

		/// <summary>
		/// Reads the high byte of a 16-bit code. For example, 0x0401 gives 4 and "SHA256". Both 0
		/// and unknown values give an empty string.
		/// </summary>
		internal static string GetHashName(int algorithm)
		{
			int hash = (algorithm & 0xFF00) >> 8;
			return hash switch
			{
				0=>"", 
				1=>"MD5", 
				2=>"SHA1", 
				3=>"SHA224", 
				4=>"SHA256", 
				5=>"SHA384", 
				6=>"SHA512", 
				_=>"", 
			};
		}

		/// <summary>
		/// Each suite name goes on its own indented line, with lines separated by a semicolon.
		/// </summary>
		internal static string FormatCipherSuites(int[] suites)
		{
			StringBuilder stringBuilder = new StringBuilder();
			stringBuilder.Append("Cipher Suites:\r\n    ");
			int count = suites.Length;
			for (int i = 0; i < count; i++)
			{
				if (i > 0)
				{
					stringBuilder.Append(";\r\n    ");
				}
				stringBuilder.Append(CipherSuiteNames._8tc(suites[i]));
			}
			return stringBuilder.ToString();
		}

		internal static string FormatSelectedVersion(int version)
		{
			StringBuilder stringBuilder = new StringBuilder();
			stringBuilder.Append("Selected TLS Version: ");
			switch (version)
			{
			case 768:
				stringBuilder.Append("SSL3.0");
				break;
			case 769:
				stringBuilder.Append("TLS1.0");
				break;
			case 770:
				stringBuilder.Append("TLS1.1");
				break;
			case 771:
				stringBuilder.Append("TLS1.2");
				break;
			default:
				// Codes outside 768 to 771 are tested with _fcE on their low 16 bits; only those
				// it accepts are shown as TLS1.3.
				if (CipherSuitePolicy._fcE((short)(version & 0xFFFF)))
				{
					stringBuilder.Append("TLS1.3");
				}
				else
				{
					stringBuilder.Append("Unknown (" + version + ")");
				}
				break;
			}
			return stringBuilder.ToString();
		}

		internal string FormatEnabledVersions()
		{
			StringBuilder stringBuilder = new StringBuilder();
			stringBuilder.Append("Enabling TLS versions: ");
			if (HasAlertFlags())
			{
				stringBuilder.Append("TLS1.3 ");
			}
			if (HasHandshakeFlags())
			{
				stringBuilder.Append("TLS1.2 ");
			}
			if (HasProtocolFlags())
			{
				stringBuilder.Append("TLS1.1 ");
			}
			if (HasSessionFlags())
			{
				stringBuilder.Append("TLS1.0 ");
			}
			if (HasCertFlags())
			{
				stringBuilder.Append("SSL3.0");
			}
			return stringBuilder.ToString();
		}

		// Debug data logging helpers
		internal void LogMessage(string message)
		{
			if (debugLogging)
			{
				FireStatus("==" + message);
			}
		}

		/// <summary>
		/// Does nothing unless debugLogging is set; when it is, data must not be null. Rows hold 16
		/// bytes as hex with an ASCII column, and bytes outside 32 to 126 show as dots. A short
		/// last row is padded with three spaces per missing byte, so 20 bytes give one full row and
		/// 12 * 3 = 36 spaces before the last four characters.
		/// </summary>
		internal void LogBytes(string label, byte[] data)
		{
			if (!debugLogging)
			{
				return;
			}
			string output = "==" + label + "==(" + data.Length + " bytes)\r\n";
			string hexDigits = "0123456789ABCDEF";
			string ascii = "";
			int count = data.Length;
			for (int i = 0; i < count; i++)
			{
				output += hexDigits[(data[i] & 0xF0) >> 4];
				output += hexDigits[data[i] & 0xF];
				output += " ";
				if (data[i] < 32 || data[i] > 126)
				{
					ascii += ".";
				}
				else
				{
					ascii += (char)data[i];
				}
				if ((i + 1) % 16 == 0)
				{
					output += "    " + ascii + "\r\n";
					ascii = "";
				}
			}
			if (ascii.Length > 0)
			{
				for (int j = 0; j < 16 - ascii.Length; j++)
				{
					output += "   ";
				}
				output = output + "    " + ascii;
			}
			FireStatus(output);
		}

		/// <summary>
		/// Reads the content type from record[0], and for type 22 the handshake type from
		/// record[5], just past the 5-byte record header. The size shown is the encrypted length
		/// when encrypted bytes are present, otherwise the plain length. When encrypted is given,
		/// both dumps are written.
		/// </summary>
		internal void LogRecord(HandshakeReader plain, HandshakeReader encrypted, bool outgoing)
		{
			if (!traceEnabled)
			{
				return;
			}
			byte[] record = plain._bce();
			byte[] rawRecord = ((encrypted != null) ? encrypted._bce() : ByteArrays._Gyf);
			IParseLogger output = new IParseLogger();
			IParseLogger description = new IParseLogger();
			switch (record[0])
			{
			case 22:
				switch (record[5])
				{
				case 1:
					description._9OB("Handshake Protocol: Client Hello");
					break;
				case 2:
					description._9OB("Handshake Protocol: Server Hello");
					break;
				case 11:
					description._9OB("Handshake Protocol: Certificate");
					break;
				case 12:
					description._9OB("Handshake Protocol: Server Key Exchange");
					break;
				case 13:
					description._9OB("Handshake Protocol: Certificate Request");
					break;
				case 15:
					description._9OB("Handshake Protocol: Certificate Verify");
					break;
				case 14:
					description._9OB("Handshake Protocol: Server Hello Done");
					break;
				case 16:
					description._9OB("Handshake Protocol: Client Key Exchange");
					break;
				case 20:
					description._9OB("Handshake Protocol: Finished");
					break;
				case 0:
					description._9OB("Handshake Protocol: Hello Request");
					break;
				case 6:
					description._9OB("Handshake Protocol: Hello Retry Request");
					break;
				case 4:
					description._9OB("Handshake Protocol: New Session Ticket");
					break;
				case 8:
					description._9OB("Handshake Protocol: Encrypted Extensions");
					break;
				default:
					description._ycg("Handshake Protocol: Unknown (%d)", new object[] { (int)record[5] });
					break;
				}
				break;
			case ChangeCipherSpecType:
				description._9OB("ChangeCipherSpecProtocol: ChangeCipherSpec");
				break;
			case 21:
				description._9OB("Alert");
				break;
			case 23:
				description._9OB("Application Data Protocol: Application Data");
				break;
			default:
				description._ycg("Unknown SSL Content Type (%d)", new object[] { (int)record[0] });
				break;
			}
			output._ycg("[TLS] %s %s (%d bytes)\r\n", new object[] { outgoing ? "Outgoing" : "Incoming", description._3fA(), (rawRecord.Length != 0) ? rawRecord.Length : record.Length });
			if (encrypted != null)
			{
				output._5zC(rawRecord);
				output._U7e("\r\n-----Decrypted (%d bytes)-----\r\n", new object[] { record.Length });
			}
			output._5zC(record);
			FireStatus(output._3fA());
		}

		/// <summary>
		/// True only for the five listed group values.
		/// </summary>
		public static bool IsNamedCurve(int group)
		{
			return group == 23 || group == 24 || group == 25 || group == 29 || group == StateHandshakeDone;
		}

		/// <summary>
		/// Strict counterpart of ParseSignatureAlgorithms. Null or blank input returns an empty
		/// string. Any entry that is not exactly one known hash name and one known signature name
		/// joined by "-" throws error 202. Valid input comes back trimmed but otherwise unchanged.
		/// </summary>
		public static string ValidateTls12SignatureAlgorithms(string value)
		{
			if (value == null)
			{
				return "";
			}
			value = value.Trim();
			if (value.Length == 0)
			{
				return "";
			}
			string[] entries = ByteArrayUtil._MAh(value, ",", true, false);
			int count = entries.Length;
			for (int i = 0; i < count; i++)
			{
				string[] parts = ByteArrayUtil._MAh(entries[i], "-", true, false);
				if (parts.Length != 2)
				{
					throw new HandshakeException(202, "Invalid TLS12SignatureAlgorithms value '" + entries[i] + "'.");
				}
				string hashName = parts[0].Trim().ToLower(CultureInfo.InvariantCulture);
				string signatureName = parts[1].Trim().ToLower(CultureInfo.InvariantCulture);
				bool validHash = hashName == "none" || hashName == "md5" || hashName == "sha1" || hashName == "sha224" || hashName == "sha256" || hashName == "sha384" || hashName == "sha512" || hashName == "all";
				bool validSignature = signatureName == "anonymous" || signatureName == "rsa" || signatureName == "dsa" || signatureName == "ecdsa" || signatureName == "all";
				if (!validHash || !validSignature)
				{
					throw new HandshakeException(202, "Invalid TLS12SignatureAlgorithms value '" + entries[i] + "'.");
				}
			}
			return value;
		}

		/// <summary>
		/// Each comma-separated entry must pass Tls13SignatureAlgorithms.Contains, or error 202 is
		/// thrown. Null or blank input gives an empty string.
		/// </summary>
		public static string ValidateTls13SignatureAlgorithms(string value)
		{
			if (value == null)
			{
				return "";
			}
			value = value.Trim();
			if (value.Length == 0)
			{
				return "";
			}
			string[] entries = ByteArrayUtil._MAh(value, ",", true, false);
			int count = entries.Length;
			for (int i = 0; i < count; i++)
			{
				if (!Tls13SignatureAlgorithms.Contains(entries[i]))
				{
					throw new HandshakeException(202, "Invalid TLS13SignatureAlgorithms value '" + entries[i] + "'.");
				}
			}
			return value;
		}

		/// <summary>
		/// The tls13 flag chooses which list string the entries are checked against. Because
		/// allowed is a string, Contains is a substring test on that list.
		/// </summary>
		public static string ValidateSupportedGroups(string value, bool tls13)
		{
			if (value == null)
			{
				return "";
			}
			value = value.Trim();
			if (value.Length == 0)
			{
				return "";
			}
			string[] entries = ByteArrayUtil._MAh(value, ",", true, false);
			string allowed = (tls13 ? Tls13NamedGroupsList : DefaultNamedGroups);
			int count = entries.Length;
			for (int i = 0; i < count; i++)
			{
				if (!allowed.Contains(entries[i]))
				{
					throw new HandshakeException(202, "Invalid TLSSupportedGroups value '" + entries[i] + "'.");
				}
			}
			return value;
		}

	}
}
