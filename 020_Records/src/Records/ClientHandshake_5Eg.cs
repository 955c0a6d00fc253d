/*
 * Processes incoming handshake messages for one connection: Certificate, CertificateVerify in two
 * forms, CertificateRequest in two forms, and ServerKeyExchange in DH, ECDH and RSA forms. Each
 * handler first checks RecordVersion against the value it expects and calls SendChangeCipherSpec
 * with the message name when they differ. Parsed results go into the shared
 * PendingSecurityContext: peer certificate, key exchange object, signature schemes and request
 * flags. Most handlers then set RecordVersion to a new value, and the value one handler sets is
 * the one a later handler checks for, so they must run in handshake order.
 */
using System;
using System.Security.Cryptography;
using System.Threading.Tasks;

namespace Records
{
	internal sealed partial class ClientHandshake : IRecordChannel
	{

		/// <summary>
		/// Stores the first certificate in the list as the peer certificate and checks the whole
		/// chain. For key exchange algorithms 13 and 14 it also builds an ECDH context from that
		/// certificate. A server that requires client authentication fails with code 276 when no
		/// certificate arrives.
		/// </summary>
		private async Task ProcessCertificate(ByteBuffer reader)
		{
			int[] extensionTypes;
			CertificateMessage certificateList;
			KeyExchange2 keyContext;
			DheKeyExchange keyContextWriter;
			CertificateInfo certificateWrapper;

			LogInfo("Certificate message received");
			if (RecordVersion != 3 && RecordVersion != 31)
			{
				await SendChangeCipherSpec("Certificate");
			}
			// Parse is given the whole buffer and a one-element array holding the reader's current
			// position, not a slice of the buffer.
			extensionTypes = new int[] { reader.GetPosition() };
			certificateList = new CertificateMessage(true);
			certificateList.Parse(reader.GetBytes(), extensionTypes);
			// An empty list leaves PeerCertificate as it was. The null check below only raises the
			// error when this side is not the client and AuthenticateClients is set.
			if (certificateList.Certificates.Count > 0)
			{
				PendingSecurityContext.PeerCertificate = new CertificateData((byte[])certificateList.Certificates[0]);
			}
			if (PendingSecurityContext.PeerCertificate == null)
			{
				if (!IsClient && AuthenticateClients)
				{
					throw new TlsException(276, "Client did not send any certificates and SSLAuthenticateClients is true");
				}
			}
			await ValidateCertificateChain(PendingSecurityContext.PeerCertificate, certificateList.Certificates);
			if (PendingSecurityContext.Suite.Info.KeyExchangeAlgorithm() == 13 || PendingSecurityContext.Suite.Info.KeyExchangeAlgorithm() == 14)
			{
				keyContext = KeyExchange2.CreateEcdh();
				// The ECDH context is cast to DheKeyExchange to reach SetCertificate, so this step
				// depends on CreateEcdh returning an object of that type.
				keyContextWriter = (DheKeyExchange)(object)keyContext;
				certificateWrapper = (CertificateInfo)CertificateUtil.ToCertificateInfo(PendingSecurityContext.PeerCertificate);
				keyContextWriter.SetCertificate(certificateWrapper);
				PendingSecurityContext.KeyExchange = keyContext;
			}
			RecordVersion = 4;
			// Describe is called only when a certificate is present.
			if (PendingSecurityContext.PeerCertificate != null)
			{
				PeerCertificateInfo = PendingSecurityContext.PeerCertificate.Describe();
			}
		}

		/// <summary>
		/// Checks the peer's signature over all handshake messages so far and fails with code 276
		/// on a mismatch. The hash comes from the message's signature scheme when the context uses
		/// signature algorithms, and otherwise from the key type and PRF hash.
		/// </summary>
		private async Task ProcessCertificateVerify(ByteBuffer reader, int index)
		{
			string hashName;
			byte[] signature;
			byte[] handshakeData;
			bool isRsaKey;
			int signatureScheme;

			LogInfo("CertificateVerify message received");
			if (RecordVersion != 4)
			{
				await SendChangeCipherSpec("CertificateVerify");
			}
			hashName = "";
			if (PendingSecurityContext.UsesSignatureAlgorithms())
			{
				signatureScheme = reader.ReadUInt16();
				hashName = GetHashName(signatureScheme);
				if (IsDebugEnabled) LogText("CertificateVerify SignatureScheme:" + ChainResultCodes.SignatureSchemeName(signatureScheme));
			}
			signature = reader.ReadBytes(reader.ReadUInt16());
			LogBytes("signature", signature);
			handshakeData = GetHandshakeMessages();
			LogBytes("data for h2 : hsMessages", handshakeData);
			isRsaKey = PendingSecurityContext.PeerCertificate.KeyAlgorithm() == 1;
			// An empty name means no scheme was read, or GetHashName gave nothing. An RSA key
			// (KeyAlgorithm 1) then defaults to MD5SHA1, raised to SHA256 for PrfHashType 1 or
			// SHA384 for PrfHashType 2. Any other key uses SHA1.
			if (hashName.Length == 0)
			{
				hashName = isRsaKey ? "MD5SHA1" : "SHA1";
				if (isRsaKey && PendingSecurityContext.PrfHashType == 1) hashName = "SHA256";
				if (isRsaKey && PendingSecurityContext.PrfHashType == 2) hashName = "SHA384";
			}
			if (!PendingSecurityContext.VerifySignature(handshakeData, signature, hashName, false))
			{
				LogInfo("Could not validate client certificate verify message");
				throw new TlsException(276, "Could not verify certificate verify signature");
			}
			PeerCertificateInfo = FormatCertificateInfo(PendingSecurityContext.PeerCertificate, hashName, false);
			RecordVersion = 8;
		}

		/// <summary>
		/// The signature is checked against content that BuildCertificateVerifyContent builds from
		/// the handshake data, not against the raw messages. The hash name and the PSS flag both
		/// come from the scheme the peer sent, which is stored in PeerSignatureScheme first.
		/// </summary>
		private async Task ProcessCertificateVerify13(ByteBuffer reader, int index)
		{
			CertificateVerifyMessage signatureMessage;
			int[] signatureSchemes;
			byte[] signatureBytes;
			byte[] handshakeHash;
			byte[] toVerify;
			string hashAlgorithm;
			bool isPssScheme;

			LogInfo("CertificateVerify message received");
			if (RecordVersion != 4)
			{
				await SendChangeCipherSpec("CertificateVerify");
			}
			signatureMessage = new CertificateVerifyMessage(true);
			signatureSchemes = new int[] { reader.GetPosition() };
			signatureMessage.Parse(reader.GetBytes(), signatureSchemes);
			PendingSecurityContext.PeerSignatureScheme = signatureMessage.SignatureScheme;
			if (IsDebugEnabled) LogText("CertificateVerify SignatureScheme:" + ChainResultCodes.SignatureSchemeName(signatureMessage.SignatureScheme));
			signatureBytes = signatureMessage.Signature;
			LogBytes("signature", signatureBytes);
			handshakeHash = GetHandshakeMessages();
			LogBytes("data for h2 : hsMessages", handshakeHash);
			toVerify = PendingSecurityContext.BuildCertificateVerifyContent(handshakeHash, false);
			LogBytes("toVerify", toVerify);
			hashAlgorithm = ChainResultCodes.HashName(PendingSecurityContext.PeerSignatureScheme);
			isPssScheme = PendingSecurityContext.IsPssScheme(PendingSecurityContext.PeerSignatureScheme);
			if (!PendingSecurityContext.VerifySignature(toVerify, signatureBytes, hashAlgorithm, isPssScheme))
			{
				LogInfo("Could not validate client certificate verify message");
				throw new TlsException(276, "Could not verify certificate verify signature");
			}
			PeerCertificateInfo = FormatCertificateInfo(PendingSecurityContext.PeerCertificate, hashAlgorithm, false);
			RecordVersion = 8;
		}

		/// <summary>
		/// Picks a handler from the suite's key exchange algorithm. Code 2 goes to RSA; 11, 12 and
		/// 15 go to ECDH; 1, 13 and 14 only call SendChangeCipherSpec. Every other value is parsed
		/// as DH parameters.
		/// </summary>
		private async Task ProcessServerKeyExchange(ByteBuffer reader, int index)
		{
			int keyExchangeType;

			LogInfo("ServerKeyExchange message received");
			if (RecordVersion != 1)
			{
				await SendChangeCipherSpec("ServerKeyExchange");
			}
			keyExchangeType = PendingSecurityContext.Suite.Info.KeyExchangeAlgorithm();
			switch (keyExchangeType)
			{
				case 2:
					await ProcessServerRsaKeyExchange(reader);
					break;
				case 11:
				case 12:
				case 15:
					await ProcessServerEcdhKeyExchange(reader, index);
					break;
				case 1:
				case 13:
				case 14:
					await SendChangeCipherSpec("ServerKeyExchange");
					break;
				default:
					await ProcessServerDhKeyExchange(reader, index);
					break;
			}
		}

		/// <summary>
		/// Keeps the request context and picks OurSignatureScheme from each extension of type 13 or
		/// 50. Other extension types are logged and skipped.
		/// </summary>
		private async Task ProcessCertificateRequest13(ByteBuffer reader, int extensionPosition)
		{
			CertificateRequestMessage requestParser;
			int[] requestTypes;
			bool signatureSelected;
			HelloExtension extension;
			CertificateCollection schemeList;
			CertificateCollection ourSchemes;
			int selectedScheme;
			int candidateScheme;

			LogInfo("CertificateRequest message received");
			if (RecordVersion != 31)
			{
				await SendChangeCipherSpec("CertificateRequest");
			}
			requestParser = new CertificateRequestMessage();
			requestTypes = new int[] { reader.GetPosition() };
			requestParser.Parse(reader.GetBytes(), requestTypes);
			PendingSecurityContext.CertificateRequestContext = requestParser.Context;
			signatureSelected = false;
			for (int extensionIndex = 0; extensionIndex < requestParser.Extensions.Size(); extensionIndex++)
			{
				extension = requestParser.Extensions.Get(extensionIndex);
				if (extension.Type == 13 || extension.Type == 50)
				{
					schemeList = extension.GetSignatureSchemes();
					// The configured list is parsed again for each matching extension. An empty
					// result produces alert message 40.
					ourSchemes = ParseSignatureSchemes(Settings, SignatureSchemesSetting);
					if (ourSchemes.Count == 0)
					{
						await SendExtensionMessage(40, "Invalid signature schemes: " + SignatureSchemesSetting);
					}
					selectedScheme = 0;
					// The peer's list decides preference: the first peer scheme that appears
					// anywhere in our list wins. For example, peer [2052, 1027] against ours
					// [1027, 2052] selects 2052. Zero means no match.
					for (int schemeIndex = 0; schemeIndex < schemeList.Count; schemeIndex++)
					{
						candidateScheme = (int)schemeList[schemeIndex];
						for (int ourSchemeIndex = 0; ourSchemeIndex < ourSchemes.Count; ourSchemeIndex++)
						{
							if (candidateScheme == (int)ourSchemes[ourSchemeIndex])
							{
								selectedScheme = candidateScheme;
								break;
							}
						}
						if (selectedScheme > 0)
						{
							break;
						}
					}
					if (selectedScheme == 0)
					{
						await SendExtensionMessage(109, "No matching signature scheme.");
					}
					// A choice from type 50 always sets OurSignatureScheme and sets
					// signatureSelected. A later type 13 extension then cannot replace it, but a
					// type 50 that comes after a type 13 does replace that earlier choice.
					if (extension.Type == 50)
					{
						if (IsDebugEnabled) LogText("Selected Tls13_OurSignatureScheme(EXT_SIG_ALG_CERT):" + ChainResultCodes.SignatureSchemeName(selectedScheme));
						signatureSelected = true;
						PendingSecurityContext.OurSignatureScheme = selectedScheme;
					}
					else if (!signatureSelected)
					{
						if (IsDebugEnabled) LogText("Selected Tls13_OurSignatureScheme(EXT_SIG_ALG):" + ChainResultCodes.SignatureSchemeName(selectedScheme));
						PendingSecurityContext.OurSignatureScheme = selectedScheme;
					}
				}
				else
				{
					LogInfo("Unknown extension \"" + extension.Type.ToString() + "\" in the CertificateRequest, ignore it.");
				}
			}
			RecordVersion = 3;
			PendingSecurityContext.CertificateRequested = true;
		}

		/// <summary>
		/// Reads past the certificate-type count and the one-byte entries, then past a
		/// two-byte-length block, so the reader ends after the request. Only the
		/// CertificateRequested flag is kept, and RecordVersion is left as it was.
		/// </summary>
		private async Task ProcessCertificateRequest(ByteBuffer reader, int cursor)
		{
			int typeCount;
			int[] signatureSchemes;
			int contextLength;

			LogInfo("CertificateRequest message received");
			if (RecordVersion != 1)
			{
				await SendChangeCipherSpec("CertificateRequest");
			}
			typeCount = reader.ReadByte() & 65535;
			signatureSchemes = new int[typeCount];
			for (int entryIndex = 0; entryIndex < typeCount; entryIndex++)
			{
				signatureSchemes[entryIndex] = reader.ReadByte();
			}
			contextLength = reader.ReadUInt16();
			reader.ReadBytes(contextLength);
			PendingSecurityContext.CertificateRequested = true;
		}

		/// <summary>
		/// Only curve type 3 is accepted: a two-byte group id followed by a point with a one-byte
		/// length prefix. Any other type throws.
		/// </summary>
		private async Task ProcessServerEcdhKeyExchange(ByteBuffer reader, int cursor)
		{
			KeyExchange2 keyContext;
			int startOffset;
			byte curveType;
			int endOffset;
			int keyLength;
			byte[] serverParams;
			int namedCurve;
			byte[] publicPoint;
			DheKeyExchange keyWriter;
			bool isSha2Hash;
			string hashName;
			int hashType;
			int hashCode;

			keyContext = KeyExchange2.CreateEcdh();
			startOffset = reader.GetPosition();
			curveType = reader.ReadByte();
			if (curveType == 3)
			{
				namedCurve = reader.ReadUInt16() & 65535;
				LogInfo("Selected Group: " + ChainResultCodes.GroupName(namedCurve));
				publicPoint = reader.ReadBytes(reader.ReadByte() & 255);
				keyWriter = (DheKeyExchange)(object)keyContext;
				keyWriter.SetGroup(namedCurve, false);
				keyWriter.SetPeerPublicKey(publicPoint);
			}
			else
			{
				throw new TlsException("Unsupported curve type: " + curveType.ToString());
			}
			// The signed parameters are the bytes from the curve-type byte to the end of the
			// point. For example, a 65-byte point gives 1 + 2 + 1 + 65 = 69 bytes.
			endOffset = reader.GetPosition();
			keyLength = endOffset - startOffset;
			serverParams = reader.GetRange(startOffset, keyLength);
			// Anonymous suites skip signature handling entirely. The key exchange is still stored.
			if (!PendingSecurityContext.Suite.Info.IsAnonymous())
			{
				isSha2Hash = false;
				hashName = PendingSecurityContext.Suite.Info.IsRsaSignature() ? "MD5SHA1" : "SHA1";
				if (PendingSecurityContext.UsesSignatureAlgorithms())
				{
					hashType = reader.ReadByte();
					// Two bytes form hashCode; for example 0x08 then 0x04 gives 2052. First-byte
					// values 1 to 6 are checked first. Only when none of them match do the full
					// codes 2052 to 2059 apply, and those also set isSha2Hash. An unknown value is
					// logged and the suite default stays in place.
					hashCode = hashType << 8 | reader.ReadByte();
					if (hashType == 1) hashName = "MD5";
					else if (hashType == 2) hashName = "SHA1";
					else if (hashType == 3) hashName = "SHA224";
					else if (hashType == 4) hashName = "SHA256";
					else if (hashType == 5) hashName = "SHA384";
					else if (hashType == 6) hashName = "SHA512";
					else if (hashCode == 2052 || hashCode == 2057)
					{
						hashName = "SHA256";
						isSha2Hash = true;
					}
					else if (hashCode == 2053 || hashCode == 2058)
					{
						hashName = "SHA384";
						isSha2Hash = true;
					}
					else if (hashCode == 2054 || hashCode == 2059)
					{
						hashName = "SHA512";
						isSha2Hash = true;
					}
					else
					{
						LogInfo("onServerECDHKeyExchange: Unknown hash algorithm value 0x" + TextHelper.ToHex(hashCode));
					}
				}
				// ReadPlainText gets the signed bytes, the reader positioned after them, and the
				// chosen hash settings.
				await ReadPlainText(serverParams, reader, hashName, isSha2Hash);
				PeerCertificateInfo = FormatCertificateInfo(PendingSecurityContext.PeerCertificate, hashName, isSha2Hash);
			}
			PendingSecurityContext.KeyExchange = keyContext;
		}

		/// <summary>
		/// Reads prime, generator and peer public value, each with a two-byte length prefix. The
		/// signature check then follows the same steps as the ECDH path.
		/// </summary>
		private async Task ProcessServerDhKeyExchange(ByteBuffer reader, int index)
		{
			KeyExchange2 keyContext;
			int startOffset;
			int endOffset;
			int keyLength;
			byte[] serverParams;
			bool isSha2Hash;
			string hashName;
			int hashType;

			keyContext = KeyExchange2.CreateDh();
			startOffset = reader.GetPosition();
			keyContext.SetPrime(reader.ReadBytes(reader.ReadUInt16()));
			keyContext.SetGenerator(reader.ReadBytes(reader.ReadUInt16()));
			keyContext.SetPeerPublicKey(reader.ReadBytes(reader.ReadUInt16()));
			// Size is measured as prime length in bytes times 8. A 128-byte prime gives 1024 bits
			// and passes; 127 bytes gives 1016 and is rejected after alert (2, 47) is sent, unless
			// AllowWeakDhKeys is set.
			if (!AllowWeakDhKeys && keyContext.GetPrime().Length * 8 < 1024)
			{
				await SendAlert(2, 47);
				throw new TlsException(286, "Received a weak ephemeral Diffie-Hellman key (less than 1024 bits) in Server Key Exchange handshake message.");
			}
			endOffset = reader.GetPosition();
			keyLength = endOffset - startOffset;
			serverParams = reader.GetRange(startOffset, keyLength);
			if (!PendingSecurityContext.Suite.Info.IsAnonymous())
			{
				isSha2Hash = false;
				hashName = PendingSecurityContext.Suite.Info.IsRsaSignature() ? "MD5SHA1" : "SHA1";
				if (PendingSecurityContext.UsesSignatureAlgorithms())
				{
					// Unlike the ECDH path, the two bytes are read as a single value. For RSA
					// suites the default becomes SHA256, or SHA384 when PrfHashType is 2, before
					// the code-specific names. Unmatched codes keep that default.
					hashType = reader.ReadUInt16();
					if (PendingSecurityContext.Suite.Info.IsRsaSignature())
					{
						hashName = "SHA256";
						if (PendingSecurityContext.PrfHashType == 2) hashName = "SHA384";
					}
					if (hashType == 513) hashName = "SHA1";
					else if (hashType == 1025) hashName = "SHA256";
					else if (hashType == 1281) hashName = "SHA384";
					else if (hashType == 1537) hashName = "SHA512";
					else if (hashType == 2052 || hashType == 2057)
					{
						hashName = "SHA256";
						isSha2Hash = true;
					}
					else if (hashType == 2053 || hashType == 2058)
					{
						hashName = "SHA384";
						isSha2Hash = true;
					}
					else if (hashType == 2054 || hashType == 2059)
					{
						hashName = "SHA512";
						isSha2Hash = true;
					}
					else
					{
						LogInfo("onServerDHKeyExchange: Unknown hash algorithm value 0x" + TextHelper.ToHex(hashType));
					}
				}
				await ReadPlainText(serverParams, reader, hashName, isSha2Hash);
				PeerCertificateInfo = FormatCertificateInfo(PendingSecurityContext.PeerCertificate, hashName, isSha2Hash);
			}
			PendingSecurityContext.KeyExchange = keyContext;
		}

		/// <summary>
		/// The modulus and exponent are each read with a two-byte length prefix, and both sit
		/// inside the signed range. The hash is fixed to MD5SHA1, and the key is stored only after
		/// ReadPlainText returns.
		/// </summary>
		private async Task ProcessServerRsaKeyExchange(ByteBuffer reader)
		{
			RSAParameters rsaParameters;
			int modulusStart;
			int endOffset;
			byte[] signedParams;

			rsaParameters = default(RSAParameters);
			modulusStart = reader.GetPosition();
			rsaParameters.Modulus = reader.ReadBytes(reader.ReadUInt16());
			rsaParameters.Exponent = reader.ReadBytes(reader.ReadUInt16());
			endOffset = reader.GetPosition();
			signedParams = reader.GetRange(modulusStart, endOffset - modulusStart);
			await ReadPlainText(signedParams, reader, "MD5SHA1", false);
			PendingSecurityContext.SetServerRsaKey(rsaParameters);
			PeerCertificateInfo = FormatCertificateInfo(PendingSecurityContext.PeerCertificate, "MD5SHA1", false);
		}
	}
}
