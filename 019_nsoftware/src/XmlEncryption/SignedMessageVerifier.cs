/*
 * Verifies PKCS#7/CMS signed messages that arrive in chunks. The input is either a multipart body,
 * split by a MIME boundary into signed content and a detached signature, or a single SignedData
 * structure that may be PEM or Base64 encoded. Content bytes are hashed as they arrive, with one
 * digest or with every supported digest depending on the micalg header, and each block is also
 * passed to the output sink. Callers push data through ProcessInput and then call Finish, which
 * finalizes the hashes and checks the signers against matching certificates; results are read
 * afterwards through the getters. VerifySignature checks an already complete signature in a single
 * call.
 */
namespace XmlEncryption;

using System;
using System.Text;
using System.Security.Cryptography;


internal sealed class SignedMessageVerifier : ContentSink
{
	/// <summary>
	/// Same as the full constructor, but the micalg parameter from the headers is honoured, so only
	/// the digest it names is computed.
	/// </summary>
	internal SignedMessageVerifier(ICertificateEvents2 events, IBlockCipher output, AttributeList signerCerts, string headers) : this(events, output, signerCerts, headers, false) { } 

	/// <summary>
	/// Receives every content block after it has been hashed; the last flag of HashBlock marks the
	/// final block of a part.
	/// </summary>
	private IBlockCipher output = null;
	/// <summary>
	/// Built with this object as its ContentSink; it parses the non-multipart form incrementally,
	/// and in multipart mode it loads the detached signature in Finish.
	/// </summary>
	private Pkcs7Parser parser = null;
	/// <summary>
	/// Tail of earlier input that the parser did not consume; it is prepended to the next chunk.
	/// </summary>
	private byte[] pending = new byte[0];
	/// <summary>
	/// Digest of the content for the algorithm the signer used, set only after Finish or a
	/// verification succeeds.
	/// </summary>
	private byte[] digest = new byte[0];
	private byte[] detachedSignature = new byte[0];
	/// <summary>
	/// The boundary bytes with the leading "--"; empty means the input is not multipart, and this
	/// selects the branch taken in ProcessInput.
	/// </summary>
	private byte[] boundary = new byte[0];
	private CertificateHandle signerCertificate = null;
	private AttributeList signerCerts = null;
	private AttributeList messageCerts = null;
	/// <summary>
	/// At most one of these is created when micalg names a known digest; otherwise all are created,
	/// and a null one is skipped while hashing and finalizes to a null digest.
	/// </summary>
	private HashAlgorithm md5Hash = null;
	private HashAlgorithm sha1Hash = null;
	private HashAlgorithm sha256Hash = null;
	private HashAlgorithm sha384Hash = null;
	private HashAlgorithm sha512Hash = null;
	private HashAlgorithm sha224Hash = null;
	/// <summary>
	/// Holds multipart bytes not yet assigned to a part, so that a boundary split across two chunks
	/// can still be found.
	/// </summary>
	private ByteBuffer buffer = new ByteBuffer();
	/// <summary>
	/// Multipart parsing stage: 0 before the first boundary, 1 in the signed part headers, 2 in the
	/// signed content, 3 in the signature part headers, 4 in the signature body, 5 done.
	/// </summary>
	private int state = 0;
	/// <summary>
	/// Certificates that follow the matched signer certificate in the message's certificate list;
	/// they form the chain passed to revocation checking.
	/// </summary>
	private AttributeList extraCerts = new AttributeList();
	/// <summary>
	/// True until the first chunk has been checked for Base64, so detection runs only once per
	/// message.
	/// </summary>
	private bool detectEncoding = true;
	private Base64Decoder base64Decoder = null;
	private PemDecoder pemDecoder = new PemDecoder();
	/// <summary>
	/// Number of bytes of encapsulated content currently held in contentBuffer and not yet hashed.
	/// </summary>
	private int contentLength = 0;
	private byte[] contentBuffer = new byte[65536];
	private string hashName = "";
	private string capabilities = "";
	private string signingTime = "";
	private bool textMode = false;
	private bool requirePss = false;
	private bool skipVerification = false;
	private bool checkRevocation = false;
	private string signatureAlgorithm = "";
	private ICertificateEvents2 events = null;
	private StreamAdapter contentStream = null;
	private IChunkStream logger = null;

	/// <summary>
	/// Parses micalg and boundary from the given headers and sets up the hash objects. A
	/// CryptographicException raised while creating a required hash becomes an EngineException with
	/// code 10220.
	/// </summary>
	internal SignedMessageVerifier(ICertificateEvents2 events, IBlockCipher output, AttributeList signerCerts, string headers, bool ignoreMicalg) : base()
	{
		this.events = events;
		this.output = output;
		this.signerCerts = signerCerts;
		parser = new Pkcs7Parser(this);
		try
		{
			// One-element arrays act as output parameters for ParseContentType.
			string[] micalg = new string[] {""};
			string[] boundaryValue = new string[] {""};
			ParseContentType(headers, micalg, boundaryValue);
			if ((boundaryValue[0] != null) && (boundaryValue[0].Length > 0))
			{
				// The boundary as it appears on its delimiter line, for example "abc" becomes
				// "--abc".
				boundary = ByteArrayHelper.GetBytes("--" + boundaryValue[0]);
				Log(logger, 1, "VERIFY", "Input message boundary: " + boundaryValue[0]);
			}
			if (ignoreMicalg)
			{
				// Clearing micalg sends control to the final else branch, so every digest is
				// computed and the signer's own algorithm decides which one is compared.
				micalg[0] = "";
			}
			if (ByteArrayHelper.EqualsIgnoreCase(micalg[0], "sha1") || ByteArrayHelper.EqualsIgnoreCase(micalg[0], "sha-1"))
			{
				sha1Hash = CryptoUtil.CreateHash("sha1");
			}
			else if (ByteArrayHelper.EqualsIgnoreCase(micalg[0], "md5"))
			{
				md5Hash = CryptoUtil.CreateHash("md5");
			}
			else if (ByteArrayHelper.EqualsIgnoreCase(micalg[0], "sha-256") || ByteArrayHelper.EqualsIgnoreCase(micalg[0], "sha256"))
			{
				sha256Hash = CryptoUtil.CreateHash("sha-256");
			}
			else if (ByteArrayHelper.EqualsIgnoreCase(micalg[0], "sha-384") || ByteArrayHelper.EqualsIgnoreCase(micalg[0], "sha384"))
			{
				sha384Hash = CryptoUtil.CreateHash("sha-384");
			}
			else if (ByteArrayHelper.EqualsIgnoreCase(micalg[0], "sha-512") || ByteArrayHelper.EqualsIgnoreCase(micalg[0], "sha512"))
			{
				sha512Hash = CryptoUtil.CreateHash("sha-512");
			}
			else if (ByteArrayHelper.EqualsIgnoreCase(micalg[0], "sha-224") || ByteArrayHelper.EqualsIgnoreCase(micalg[0], "sha224"))
			{
				sha224Hash = CryptoUtil.CreateHash("sha-224");
			}
			else
			{
				// No usable micalg: every digest is computed because the signer's algorithm is
				// known only after parsing. MD5 and SHA-224 failures are swallowed, leaving those
				// hashes null; the other algorithms must be available.
				sha1Hash = CryptoUtil.CreateHash("sha1");
				try
				{
					md5Hash = CryptoUtil.CreateHash("md5");
				}
				catch (Exception) {}
				sha256Hash = CryptoUtil.CreateHash("sha-256");
				sha384Hash = CryptoUtil.CreateHash("sha-384");
				sha512Hash = CryptoUtil.CreateHash("sha-512");
				try 
				{
					sha224Hash = CryptoUtil.CreateHash("sha-224");
				}
				catch (Exception) {}
			}
		}
		catch (CryptographicException ex)
		{
			throw new EngineException(10220, ex.Message);
		}
	}

	/// <summary>
	/// Returns the digest recorded by Finish, not the message content; it is empty until Finish
	/// succeeds.
	/// </summary>
	public byte[] GetContent()
	{
		return digest;
	}

	public void SetSignerCertificates(AttributeList certificates)
	{
		signerCerts = certificates;
	}


	public AttributeList GetCertificates()
	{
		return messageCerts;
	}

	public AttributeList GetExtraCertificates()
	{
		return extraCerts;
	}

	/// <summary>
	/// Returns the name of the digest algorithm used by the signer, such as "sha-256", after
	/// Finish.
	/// </summary>
	public string GetContentType()
	{
		return hashName;
	}

	/// <summary>
	/// Returns the signature algorithm name found by AlgorithmNames for the signer's signature OID.
	/// </summary>
	public string GetHashName()
	{
		return signatureAlgorithm;
	}

	/// <summary>
	/// Returns the comma-separated algorithm names from the signer's capabilities attribute, if one
	/// was present.
	/// </summary>
	public string GetSignerRoles()
	{
		return capabilities;
	}

	public string GetSigningTime()
	{
		return signingTime;
	}

	/// <summary>
	/// When set, multipart content has its line endings normalized to CRLF before hashing.
	/// </summary>
	public void SetTextMode(bool value)
	{
		textMode = value;
	}

	/// <summary>
	/// When set, a signer that did not use RSASSA-PSS fails verification.
	/// </summary>
	public void SetRequireRsaPss(bool value)
	{
		requirePss = value;
	}

	/// <summary>
	/// When set, content is read from this stream in Finish rather than taken from the encapsulated
	/// content buffer.
	/// </summary>
	public void SetContentStream(StreamAdapter stream)
	{
		contentStream = stream;
	}

	public void SetLogger(IChunkStream log)
	{
		logger = log;
	}

	/// <summary>
	/// When set and a certificate event handler exists, Finish only reports the signers and checks
	/// no signature.
	/// </summary>
	public void SetSkipVerification(bool value)
	{
		skipVerification = value;
	}

	public void SetCheckRevocation(bool value)
	{
		checkRevocation = value;
	}

	/// <summary>
	/// Feeds one chunk of input. In multipart mode all bytes are buffered and 0 is returned.
	/// Otherwise it returns how many bytes of pending plus this chunk the parser consumed. Errors
	/// are rethrown as ParseException or SignatureException, or wrapped in StorageException.
	/// </summary>
	public int ProcessInput(byte[] data, int offset, int count)
	{
		try
		{
			if (boundary.Length != 0)
			{
				int index;
				int end = offset + count;
				switch (state)
				{
					// Skips the preamble up to the first boundary, then drops the boundary and the
					// two bytes of the line break after it.
					case 0:
						buffer.Append(data, offset, end);
						// The offset is advanced to end so that the cases reached by goto treat
						// this input as already consumed.
						offset = end;
						index = buffer.IndexOf(boundary);
						if (index < 0) 
						{
							break;
						}
						// Example: with boundary "--abc" found at index 10, bytes 0 to 16 are
						// removed (10 + 5 + 2).
						buffer.Remove(0, index + boundary.Length + 2);
						state = 1;
						goto case 1;
					// Headers of the signed part belong to the signed data, so they are hashed and
					// forwarded as long as they end with a blank line before any boundary.
					case 1:
						byte[] part;
						int partLength;
						buffer.Append(data, offset, end);
						offset = end;
						index = buffer.IndexOf(CharsetProvider.DoubleCrLf);
						if (index < 0) 
						{
							// If no blank line has arrived yet and the buffer does not look like
							// headers, the part has no header block and the bytes are treated as
							// content.
							if (!MimeScanner.LooksLikeHeaders(buffer.ToArray(), false))
								state = 2;
							break;
						}
						if (MimeScanner.LooksLikeHeaders(buffer.ToArray(), true) && !((ByteBuffer.Find(buffer.ToArray(), boundary) < index)))
						{
							part = buffer.Slice(0, index + CharsetProvider.DoubleCrLf.Length);
							buffer.Remove(0, index + CharsetProvider.DoubleCrLf.Length);
							UpdateHashes(part);
							output.HashBlock(part, 0, part.Length, false);
						}
						state = 2;
						goto case 2;
					// Signed content runs until the next boundary. The line break before the
					// boundary is not part of the content, so it is excluded from the hash.
					case 2:
						buffer.Append(data, offset, end);
						offset = end;
						index = buffer.IndexOf(boundary);
						if (index < 0) 
						{
							// Without a boundary in view, everything except the last
							// boundary.Length + 2 bytes is hashed now; the held bytes may be the
							// start of a boundary split across chunks.
							if (buffer.Length() > boundary.Length + 2)
							{
								// Example: 100 buffered bytes with a 5-byte boundary hashes 93
								// bytes and keeps 7.
								part = buffer.Slice(0, buffer.Length() - (boundary.Length + 2));
								partLength = part.Length;
								if (textMode) 
								{
									// Normalization happens after partLength is saved, because the
									// buffer must lose the raw length even though the hashed bytes
									// may grow.
									part = NormalizeLineEndings(part);
								}
								UpdateHashes(part);
								buffer.Remove(0, partLength);
								output.HashBlock(part, 0, part.Length, false);
							}
							break;
						}
						// The slice stops 2 bytes before the boundary to drop its preceding CRLF;
						// an index of 0 or 1 hashes nothing here.
						if (index > 1)
						{
							part = buffer.Slice(0, index - 2);
							if (textMode) 
							{
								part = NormalizeLineEndings(part);
							}
							UpdateHashes(part);
							buffer.Remove(0, index + boundary.Length + 2);
							output.HashBlock(part, 0, part.Length, true);
						}
						state = 3;
						goto case 3;
					// Skips the headers of the signature part; the 4 bytes removed after index are
					// the blank line that ends them.
					case 3:
						buffer.Append(data, offset, end);
						offset = end;
						index = buffer.IndexOf(CharsetProvider.DoubleCrLf);
						if (index < 0) 
						{
							break;
						}
						buffer.Remove(0, index + 4);
						state = 4;
						goto case 4;
					// Gathers the signature part until the closing boundary. It is decoded and
					// loaded only in Finish.
					case 4:
						buffer.Append(data, offset, end);
						offset = end;
						index = buffer.IndexOf(boundary);
						if (index < 0) 
						{
							break;
						}
						detachedSignature = buffer.Slice(0, index);
						state = 5;
						goto case 5;
					case 5:
						break;
				}
				return 0;
			}
			else
			{
				// PEM armour is stripped first; when PEM is found the body is known to be Base64,
				// so detection is turned off and a decoder is created.
				if (pemDecoder.Process(data, offset, count))
				{
					data = pemDecoder.GetBuffer();
					offset = pemDecoder.GetOffset();
					count = pemDecoder.GetLength();
					// A chunk that holds only armour lines, or only a partial one, yields no data
					// yet.
					if (count == 0) return 0;
					if (pemDecoder.IsPem()) Log(logger, 1, "INFO", "Input message PEM encoded");
					if (base64Decoder == null && pemDecoder.IsPem())
					{
						detectEncoding = false;
						base64Decoder = new Base64Decoder();
					}
				}
				if (detectEncoding)
				{
					// Only the first chunk decides Base64 versus binary DER; later chunks reuse
					// that decision.
					if (MimeScanner.IsBase64(data, offset, count))
					{
						Log(logger, 1, "INFO", "Input message Base64 encoded");
						base64Decoder = new Base64Decoder();
					}
					detectEncoding = false;
				}
				if (base64Decoder != null)
				{
					data = base64Decoder.Decode(data, offset, count);
					offset = 0;
					count = data.Length;
				}
				// Unconsumed bytes from the previous call are joined with the new ones, so the
				// parser always sees a contiguous stream.
				byte[] combined = new byte[pending.Length + count];
				ArrayHelper.Copy(pending, 0, combined, 0, pending.Length);
				ArrayHelper.Copy((Array) data, offset, combined, pending.Length, count);
				int consumed = parser.Parse(combined, 0);
				// Whatever the parser did not consume is kept for the next call; if it consumed
				// everything, pending becomes empty.
				pending = new byte[combined.Length - consumed];
				ArrayHelper.Copy((Array) combined, consumed, pending, 0, combined.Length - consumed);
				return consumed;
			}
		}
		catch (Exception ex)
		{
			if (ex is ParseException)
			{
				throw (ParseException) ex;
			}
			if (ex is SignatureException)
			{
				throw (SignatureException) ex;
			}
			// Code 447 from the engine means the parser ran out of input, and it keeps that code
			// for the caller.
			if ((ex is EngineException) && (((EngineException) ex).GetCode() == 447))
			{
				throw new StorageException(ex, 447, "Missing data.");
			}
			if ((ex is EngineException) && (((EngineException) ex).GetCode() == 304))
			{
				throw new StorageException(ex, 304, EngineException.Describe(ex));
			}
			throw new StorageException(ex, 10196, "Signature is not a correct PKCS7 signature.");
		}
	}

	/// <summary>
	/// Completes verification after all input has been given. It flushes PEM leftovers, hashes any
	/// buffered or streamed content, loads a detached signature, finalizes the hashes, verifies the
	/// signers, and stores the results for the getters. The hashes must be complete before
	/// FinalizeHash, so this order matters.
	/// </summary>
	public void Finish()
	{
		try
		{
			byte[] remaining = pemDecoder.Flush();
			if (remaining != null)
				ProcessInput(remaining, 0, remaining.Length);
			// Encapsulated content left in contentBuffer after the last WriteContent is hashed now
			// as the final block; with a content stream, the stream supplies the content instead.
			if (contentLength > 0 && contentStream == null)
			{
				UpdateHashes(contentBuffer, 0, contentLength);
				output.HashBlock(contentBuffer, 0, contentLength, true);
			}
			if (boundary.Length != 0)
			{
				Log(logger, 3, "VERIFY", "Detach message signature:  (" + detachedSignature.Length + ") " + ByteArrayHelper.ToHex(detachedSignature));
				// The detached signature may be Base64 text or raw DER; DecodeSignature chooses
				// which.
				detachedSignature = DecodeSignature(detachedSignature);
				parser.Load(detachedSignature);
			}
			if (contentStream != null)
			{
				int read = 0;
				byte[] chunk = new byte[65536];
				while ((read = contentStream.Read(chunk)) > 0)
				{
					UpdateHashes(chunk, 0, read);
					output.HashBlock(chunk, 0, read, false);
				}
			}
			// Each FinalizeHash yields null for a digest that was not computed, which becomes the
			// result digest if the signer used that algorithm.
			VerificationResult result = VerifyParsed(parser, events, FinalizeHash(md5Hash), FinalizeHash(sha1Hash), FinalizeHash(sha256Hash), FinalizeHash(sha384Hash), FinalizeHash(sha512Hash), FinalizeHash(sha224Hash));
			hashName = result.DigestName;
			digest = result.Digest;
			signerCertificate = result.Certificate;
			capabilities = result.Capabilities;
			signatureAlgorithm = result.SignatureAlgorithm;
			signingTime = result.SigningTime;
		}
		catch (Exception ex)
		{
			if (ex is EngineException)
			{
				EngineException engineError = (EngineException) ex;
				throw new StorageException(engineError, engineError.GetCode(), engineError.GetMessage());
			}
			throw new StorageException(ex, 10196, EngineException.Describe(ex));
		}
	}

	/// <summary>
	/// Verifies a complete signature in one call without the streaming state. When content is null
	/// and the signature encapsulates data, that data is verified. With isDigest, content is taken
	/// as the precomputed digest and supplied for every algorithm.
	/// </summary>
	public VerificationResult VerifySignature(byte[] content, byte[] signature, bool isDigest)
	{
		try
		{
			Pkcs7Parser signatureParser = new Pkcs7Parser(null);
			signatureParser.Load(signature);
			if ((content == null) && (signatureParser.Content is SignedData))
			{
				SignedData signedData = (SignedData) signatureParser.Content;
				if (signedData.EncapContentInfo.Content is DataContent)
				{
					content = ((DataContent) signedData.EncapContentInfo.Content).GetBytes();
				}
			}
			if (isDigest)
			{
				return VerifyParsed(signatureParser, events, content, content, content, content, content, content);
			}
			return VerifyParsed(signatureParser, events,
				HashHelper.Compute("md5", content),
				HashHelper.Compute("sha1", content),
				HashHelper.Compute("sha-256", content),
				HashHelper.Compute("sha-384", content),
				HashHelper.Compute("sha-512", content),
				HashHelper.Compute("sha-224", content));
		}
		catch (Exception ex)
		{
			if (ex is EngineException)
			{
				EngineException engineError = (EngineException) ex;
				throw new StorageException(engineError, engineError.GetCode(), engineError.GetMessage());
			}
			throw new StorageException(ex, 10196, EngineException.Describe(ex));
		}
	}

	/// <summary>
	/// Checks that a SignedData was parsed with at least one signer and exactly one digest
	/// algorithm, then verifies. With one signer, its error is thrown directly; with several, the
	/// first signer that verifies wins, and if none does, the first signer's error is thrown.
	/// </summary>
	private VerificationResult VerifyParsed(Pkcs7Parser parsed, ICertificateEvents2 certEvents, byte[] md5Digest, byte[] sha1Digest, byte[] sha256Digest, byte[] sha384Digest, byte[] sha512Digest, byte[] sha224Digest)
	{
		if (!parsed.HasData)
		{
			throw new StorageException(447, "No more data.");
		}
		if (!(parsed.ContentInfo.Content is SignedData))
		{
			throw new StorageException(10196, "Signature is not a correct PKCS7 signature.");
		}
		SignedData signedData = (SignedData) parsed.ContentInfo.Content;
		// messageCerts is set before any signer check, so GetCertificates reflects the message
		// even when verification fails.
		messageCerts = ExtractCertificates(signedData);
		if (signedData.SignerInfos.Size() <= 0)
		{
			throw new StorageException(10196, "Message was signed by multiple signers, or none.");
		}
		if (signedData.DigestAlgorithms.Size() != 1)
		{
			throw new StorageException(10196, "Signed message contained multiple message digests, or else none.");
		}
		// The skip-verification path applies only when an event handler exists; it returns an
		// empty result with no digest or certificate.
		if (skipVerification && certEvents != null)
		{
			ReportSigners(signedData);
			return new VerificationResult();
		}
		// Logging errors are ignored so that a malformed field that is only logged cannot stop
		// verification.
		try
		{
			LogCertificates(logger, "VERIFY", signedData);
			LogSignerInfos(logger, "VERIFY", signedData);
		}
		catch (Exception){}
		if (signedData.SignerInfos.Size() == 1)
		{
			return VerifySigner(parsed, 0, certEvents, md5Digest, sha1Digest, sha256Digest, sha384Digest, sha512Digest, sha224Digest);
		}
		else
		{
			StorageException firstError = null;
			for (int signerIndex = 0; signerIndex < signedData.SignerInfos.Size(); signerIndex++)
			{
				VerificationResult result;
				try 
				{
					result = VerifySigner(parsed, signerIndex, certEvents, md5Digest, sha1Digest, sha256Digest, sha384Digest, sha512Digest, sha224Digest);
				}
				catch (StorageException ex) 
				{
					if (signerIndex == 0) firstError = ex;
					continue;
				}
				return result;
			}
			throw firstError;
		}
	}

	/// <summary>
	/// Reports each signer's issuer, serial, key identifier and certificate bytes (empty when not
	/// found) through SetSignerCert. It searches only the certificates embedded in the message.
	/// </summary>
	private void ReportSigners(SignedData signedData) 
	{
		string issuer;
		string serial;
		byte[] certData = CharsetProvider.EmptyBytes;
		byte[] keyId;
		for (int signerIndex = 0; signerIndex < signedData.SignerInfos.Size(); signerIndex++) 
		{
			SignerInfo signer = (SignerInfo) signedData.SignerInfos.Get(signerIndex);
			issuer = CryptoKeyHelper.FormatName(signer.IssuerAndSerial.Issuer.Rdns);
			serial = ByteArrayHelper.ToHex(signer.IssuerAndSerial.SerialNumber.Value);
			keyId = signer.SubjectKeyId.Value;
			EngineException[] error = new EngineException[1];
			CertificateHandle certificate = FindCertificate(issuer, serial, keyId, messageCerts, false, logger, error);
			if (error[0] != null)
				throw error[0];
			certData = (certificate != null) ? certificate.GetBlob() : CharsetProvider.EmptyBytes;
			if (events != null)
				events.SetSignerCert(issuer, serial, ByteArrayHelper.ToHex(keyId), certData);
		}
	}

	/// <summary>
	/// Logs every certificate in the SignedData at level 2; it returns at once unless the logger
	/// accepts level 2 and is complete.
	/// </summary>
	public static void LogCertificates(IChunkStream logger, string category, SignedData signedData)
	{
		if ((logger == null) || (logger.GetCount() < 2) || !logger.IsComplete()) return;
		Log(logger, 2, category, "Certificate count: " + signedData.Certificates.Size());
		for (int certIndex = 0; certIndex < signedData.Certificates.Size(); certIndex++)
		{
			CertificateChoice choice = (CertificateChoice) signedData.Certificates.Get(certIndex);
			Log(logger, 2, category, "-----BEGIN Certificate " + certIndex + "-----");
			if (choice.Certificate != null)
			{
				Log(logger, 2, category, "CertInfoType Certificate");
				LogCertificate(logger, category, choice.Certificate);
			}
			else if (choice.ExtendedCertificate != null)
			{
				Log(logger, 2, category, "CertInfoType ExtendedCertificate");
				ExtendedCertificate extended = choice.ExtendedCertificate;
				Log(logger, 2, category, "CMSVersion      : " + extended.Info.Version.IntValue);
				LogCertificate(logger, category, extended.Info.Certificate);
				Log(logger, 2, category, "UnauthAttributes: " + ByteArrayHelper.ToHex(extended.Info.Attributes.Value));
				Log(logger, 2, category, "SignatureAlg    : " + extended.SignatureAlgorithm.Algorithm.Oid + " (" + CryptoKeyHelper.GetSignatureAlgorithmName(extended.SignatureAlgorithm.Algorithm.Oid) + ")");
				Log(logger, 2, category, "SignatureVal    : (" + extended.Signature.Value.Length + " bytes) " + ByteArrayHelper.ToHex(extended.Signature.Value));
			}
			Log(logger, 2, category, "-----END Certificate " + certIndex + "-----");
		}
	}

	/// <summary>
	/// Logs the to-be-signed fields, algorithm and signature of one X.509 certificate at level 2.
	/// </summary>
	private static void LogCertificate(IChunkStream logger, string category, CertificateStructure certificate)
	{
		if ((logger == null) || (logger.GetCount() < 2) || !logger.IsComplete()) return;
		TbsCertificate tbs = certificate.TbsCertificate;
		Log(logger, 2, category, "Version          : " + ((Asn1Integer) tbs.Version.Content).IntValue);
		Log(logger, 2, category, "Issuer           : " + CryptoKeyHelper.NormalizeName(CryptoKeyHelper.FormatName(tbs.Issuer.Rdns)));
		Log(logger, 2, category, "SerialNumber     : " + ByteArrayHelper.ToHex(tbs.SerialNumber.Value));
		Log(logger, 2, category, "Subject          : " + CryptoKeyHelper.FormatName(tbs.Subject.Rdns));
		Log(logger, 2, category, "ValidityFrom     : " + tbs.Validity.NotBefore.ToDisplayString());
		Log(logger, 2, category, "ValidityTo       : " + tbs.Validity.NotAfter.ToDisplayString());
		Log(logger, 2, category, "PublicKeyAlg     : " + tbs.PublicKeyInfo.AlgorithmId.Algorithm.Oid + CryptoKeyHelper.GetAlgorithmName(tbs.PublicKeyInfo.AlgorithmId.Algorithm.Oid));
		if (tbs.IssuerUniqueId.HasValue()) Log(logger, 2, category, "IssuerUniqueID   : " + ByteArrayHelper.ToHex(tbs.IssuerUniqueId.Value));
		if (tbs.SubjectUniqueId.HasValue()) Log(logger, 2, category, "SubjectUniqueID  : " + ByteArrayHelper.ToHex(tbs.SubjectUniqueId.Value));
		if (tbs.Extensions.HasValue()) Log(logger, 2, category, "Extensions       : " + ByteArrayHelper.ToHex(tbs.Extensions.Value));
		Log(logger, 2, category, "SignatureAlg     : " + certificate.SignatureAlgorithm.Algorithm.Oid + " (" + CryptoKeyHelper.GetSignatureAlgorithmName(certificate.SignatureAlgorithm.Algorithm.Oid) + ")");
		Log(logger, 2, category, "SignatureVal     : (" + certificate.Signature.Value.Length + " bytes) " + ByteArrayHelper.ToHex(certificate.Signature.Value));
	}

	/// <summary>
	/// Logs each SignerInfo at level 2. A subject key identifier is shown instead of issuer and
	/// serial when present. The message-digest attribute is decoded as an octet string, and other
	/// signed attributes are shown as hex.
	/// </summary>
	public static void LogSignerInfos(IChunkStream logger, string category, SignedData signedData)
	{
		if ((logger == null) || (logger.GetCount() < 2) || !logger.IsComplete()) return;
		Log(logger, 2, category, "SignerInfo count : " + signedData.SignerInfos.Size());
		for (int signerIndex = 0; signerIndex < signedData.SignerInfos.Size(); signerIndex++)
		{
			SignerInfo signer = (SignerInfo) signedData.SignerInfos.Get(signerIndex);
			Log(logger, 2, category, "-----BEGIN SignerInfo " + signerIndex + "-----");
			Log(logger, 2, category, "CMSVersion   : " + signer.Version.IntValue);
			if (signer.SubjectKeyId.Value.Length != 0)
			{
				Log(logger, 2, category, "SubjectKeyIdentifier : " + ByteArrayHelper.ToHex(signer.SubjectKeyId.Value));
			}
			else
			{
				Log(logger, 2, category, "Issuer       : " + CryptoKeyHelper.FormatName(signer.IssuerAndSerial.Issuer.Rdns));
				Log(logger, 2, category, "SerialNumber : " + ByteArrayHelper.ToHex(signer.IssuerAndSerial.SerialNumber.Value));
			}
			Log(logger, 2, category, "DigestAlg    : " + signer.DigestAlgorithm.Algorithm.Oid + " (" + AlgorithmNames.GetDigestName(signer.DigestAlgorithm.Algorithm.Oid) + ")");
			if (signer.SignedAttributes.HasValue())
			{
				for (int attrIndex = 0; attrIndex < signer.SignedAttributes.Size(); attrIndex++)
				{
					Asn1Attribute attribute = (Asn1Attribute) signer.SignedAttributes.Get(attrIndex);
					Asn1Element value = attribute.Values.Get(0);
					if (attribute.Type.Oid.Equals("1.2.840.113549.1.9.4"))
					{ 
						Asn1OctetString digestValue = new Asn1OctetString();
						digestValue.Decode(value.GetEncoded());
						Log(logger, 2, category, "Signed digest: " + ByteArrayHelper.ToHex(digestValue.Value));
					}
					else
					{
						Log(logger, 2, category, "SignedAttr " + attrIndex + " : (" + attribute.Type.Oid + ") " + ByteArrayHelper.ToHex(value.GetEncoded()));
					}
				}
			}
			Log(logger, 2, category, "SignatureAlg : " + signer.SignatureAlgorithm.Algorithm.Oid + " (" + CryptoKeyHelper.GetSignatureAlgorithmName(signer.SignatureAlgorithm.Algorithm.Oid) + ") ");
			if (signer.SignatureAlgorithm.Algorithm.Oid.Equals("1.2.840.113549.1.1.10"))
			{
				// The PSS OID carries PssParameters, from which digest, mask digest and salt
				// length are logged.
				PssParameters pss = (PssParameters) signer.SignatureAlgorithm.Parameters;
				Log(logger, 2, category, "PSS sigAlgorithm:     " + pss.DigestAlgorithm.Algorithm.Oid);
				Log(logger, 2, category, "PSS maskGenAlgorithm: " + pss.MaskGenAlgorithm.DigestAlgorithm.Algorithm.Oid);
				Log(logger, 2, category, "PSS saltLength:       " + pss.SaltLength.IntValue);
			}
			Log(logger, 2, category, "SignatureVal : (" + signer.Signature.Value.Length + " bytes) " + ByteArrayHelper.ToHex(signer.Signature.Value));
			if (signer.UnsignedAttributes.HasValue())
			{
				Log(logger, 2, category, "UnsignedAttrs:  (" + signer.UnsignedAttributes.Value.Length + " bytes) " + ByteArrayHelper.ToHex(signer.UnsignedAttributes.Value));
			}
			Log(logger, 2, category, "-----END SignerInfo " + signerIndex + "-----");
		}
	}

	/// <summary>
	/// Verifies one SignerInfo against the supplied digests. It checks the algorithms, finds the
	/// signer certificate, optionally validates the chain, checks signed attributes against the
	/// content digest, and finally checks the signature. Any failure surfaces as a
	/// StorageException, which lets VerifyParsed move on to the next signer.
	/// </summary>
	private VerificationResult VerifySigner(Pkcs7Parser parsed, int signerIndex, ICertificateEvents2 certEvents, byte[] md5Digest, byte[] sha1Digest, byte[] sha256Digest, byte[] sha384Digest, byte[] sha512Digest, byte[] sha224Digest)
	{
		try
		{
			VerificationResult result = new VerificationResult();
			SignedData signedData = (SignedData) parsed.ContentInfo.Content;
			DigestAlgorithmIdentifier digestAlgorithm = (DigestAlgorithmIdentifier) signedData.DigestAlgorithms.Get(0);
			SignerInfo signer = (SignerInfo) signedData.SignerInfos.Get(signerIndex);
			// The signer's digest algorithm must equal the single one declared in the SignedData.
			if (!signer.DigestAlgorithm.Algorithm.Oid.Equals(digestAlgorithm.Algorithm.Oid))
			{
				throw new StorageException(10220, "Mismatch in message digest algorithm information.");
			}
			result.SignatureAlgorithm = AlgorithmNames.GetSignatureName(signer.SignatureAlgorithm.Algorithm.Oid);
			bool isPss = signer.SignatureAlgorithm.Algorithm.Oid.Equals("1.2.840.113549.1.1.10");
			// -1 is left as the salt length for non-PSS signatures.
			int saltLength = -1;
			if (isPss)
			{
				PssParameters pss = (PssParameters) signer.SignatureAlgorithm.Parameters;
				saltLength = pss.SaltLength.IntValue;
			}
			else if (requirePss)
			{
				throw new EngineException(10192, "S/MIME message was not signed with RSASSA-PSS.");
			}
			// Only the RSA and ECDSA signature OIDs listed here, or PSS, are accepted; any other
			// OID is rejected before the certificate lookup.
			if (!signer.SignatureAlgorithm.Algorithm.Oid.Equals("1.2.840.113549.1.1.1")
				&& !signer.SignatureAlgorithm.Algorithm.Oid.Equals("1.2.840.113549.1.1.4")
				&& !signer.SignatureAlgorithm.Algorithm.Oid.Equals("1.2.840.113549.1.1.5")
				&& !signer.SignatureAlgorithm.Algorithm.Oid.Equals("1.2.840.113549.1.1.11")
				&& !signer.SignatureAlgorithm.Algorithm.Oid.Equals("1.2.840.113549.1.1.12")
				&& !signer.SignatureAlgorithm.Algorithm.Oid.Equals("1.2.840.113549.1.1.13")
				&& !signer.SignatureAlgorithm.Algorithm.Oid.Equals("1.2.840.113549.1.1.14")
				&& !signer.SignatureAlgorithm.Algorithm.Oid.Equals("1.2.840.10045.2.1")
				&& !signer.SignatureAlgorithm.Algorithm.Oid.Equals("1.2.840.10045.4.1")
				&& !signer.SignatureAlgorithm.Algorithm.Oid.Equals("1.2.840.10045.4.3.1")
				&& !signer.SignatureAlgorithm.Algorithm.Oid.Equals("1.2.840.10045.4.3.2")
				&& !signer.SignatureAlgorithm.Algorithm.Oid.Equals("1.2.840.10045.4.3.3")
				&& !signer.SignatureAlgorithm.Algorithm.Oid.Equals("1.2.840.10045.4.3.4")
				&& !isPss)
			{
				throw new StorageException(10220, "Message digest was encrypted with unknown algorithm: " + signer.SignatureAlgorithm.Algorithm.Oid);
			}
			byte[] serialBytes = signer.IssuerAndSerial.SerialNumber.Value;
			// The serial is upper-case hex so that it reads the same way in messages and in the
			// SetSignerCert event.
			string serial = ByteArrayHelper.ToHex(serialBytes).ToUpper(System.Globalization.CultureInfo.InvariantCulture);
			byte[] signatureValue = signer.Signature.Value;
			string issuer = CryptoKeyHelper.FormatName(signer.IssuerAndSerial.Issuer.Rdns);
			byte[] keyId = signer.SubjectKeyId.Value;
			EngineException[] error = new EngineException[1];
			Log(logger, 1, "VERIFY", "Attempting to find a matching certificate in SignerCerts. SignerCerts count: " + ((signerCerts == null) ? 0 : signerCerts.Count));
			// Certificate lookup order: configured signer certificates (with store lookup), then
			// the certificates embedded in the message only when none are configured, and then the
			// configured list again.
			CertificateHandle certificate = FindCertificate(issuer, serial, keyId, signerCerts, true, logger, error);
			if (certificate == null && ((signerCerts == null) || (signerCerts.Count == 0)))
			{
				Log(logger, 1, "VERIFY", "Attempting to find a matching certificate in signature (" + CryptoKeyHelper.NormalizeName(issuer) + ")");
				certificate = FindCertificate(issuer, serial, keyId, messageCerts, false, logger, error);
			}
			// The event fires before the final checks, so a handler sees the signer, and an empty
			// certificate when none matched, even if verification later fails.
			if (certEvents != null)
			{
				byte[] certData = ByteArrayHelper.ToByteArray((certificate == null) ? CharsetProvider.EmptyBytes : certificate.GetRawData());
				certEvents.SetSignerCert(issuer, serial, ByteArrayHelper.ToHex(keyId).ToUpper(System.Globalization.CultureInfo.InvariantCulture), certData);
			}
			if (certificate == null)
			{
				Log(logger, 1, "VERIFY", "Could not find certificate in signature, check SignerCerts again");
				certificate = FindCertificate(issuer, serial, keyId, signerCerts, true, logger, error);
			}
			if (certificate == null)
			{
				// A store lookup failure is preferred over the generic messages because it
				// explains why the configured certificate was not found.
				if (error[0] != null) throw error[0];
				if ((signerCerts != null) && (signerCerts.Count > 0))
				{
					throw new StorageException(10201, "The certificate specified does not match the signature. The expected certificate's serial number is: " + serial + ".");
				}
				if ((messageCerts == null) || (messageCerts.Count == 0))
				{
					throw new StorageException(10198, "A certificate was not provided, and was not included in the signed message. The expected certificate's serial number is: " + serial + ".");
				}
				throw new StorageException(10201, "Could not find a certificate matching the signature. The expected certificate's serial number is: " + serial + ".");
			}
			Log(logger, 1, "VERIFY", "Matched Issuer      : " + CryptoKeyHelper.NormalizeName(issuer));
			Log(logger, 1, "VERIFY", "Matched SerialNumber: " + ByteArrayHelper.ToHex(signer.IssuerAndSerial.SerialNumber.Value));
			// Certificates listed after the signer certificate, matched by serial number, are
			// collected as the chain; certificates before it are not.
			bool afterSigner = false;
			for (int certIndex = 0; certIndex < messageCerts.Count; certIndex++)
			{
				CertificateHandle candidate = (CertificateHandle) messageCerts[certIndex];
				if (afterSigner) extraCerts.Add(candidate);
				if (candidate.GetSerialNumber().Equals(certificate.GetSerialNumber())) afterSigner = true;
			}
			if (checkRevocation)
			{
				string[] warning = new string[1];
				string[] failure = new string[1];
				string chain = "";
				for (int chainIndex = 0; chainIndex < extraCerts.Count; chainIndex++)
				{
					// The chain is passed as Base64 certificates, one per CRLF-terminated line.
					chain += ByteArrayHelper.EncodeBase64(((CertificateHandle) extraCerts[chainIndex]).GetEncoded()) + "\r\n";
				}
				uint status = CryptoKeyHelper.ValidateChain(certificate, chain, "", "", 0, warning, failure);
				if (certEvents != null && !ByteArrayHelper.IsNullOrEmpty(warning[0]))
				{
					// A warning from chain validation is reported through the event but does not
					// stop verification; only a non-valid status does.
					certEvents.FireError(280, warning[0]);
				}
				if (status != ChainStatus.Valid)
				{
					throw new EngineException(280, failure[0]);
				}
			}
			// The signer's digest OID chooses which precomputed digest applies; the digest must
			// have been computed, or the result digest is null.
			string digestKey = AlgorithmNames.GetDigestKey(digestAlgorithm.Algorithm.Oid);
			if (digestKey.Equals("md5"))
			{
				result.DigestName = "md5";
				result.Digest = md5Digest;
			}
			else if (digestKey.Equals("sha1"))
			{
				result.DigestName = "sha1";
				result.Digest = sha1Digest;
			}
			else if (digestKey.Equals("sha256"))
			{
				result.DigestName = "sha-256";
				result.Digest = sha256Digest;
			}
			else if (digestKey.Equals("sha384"))
			{
				result.DigestName = "sha-384";
				result.Digest = sha384Digest;
			}
			else if (digestKey.Equals("sha512"))
			{
				result.DigestName = "sha-512";
				result.Digest = sha512Digest;
			}
			else if (digestKey.Equals("sha224"))
			{
				result.DigestName = "sha-224";
				result.Digest = sha224Digest;
			}
			else
			{
				throw new StorageException(10196, "Unsupported hash algorithm: " + digestAlgorithm.Algorithm.Oid);
			}
			byte[] computed = ByteArrayHelper.CopyBytes(result.Digest);
			Log(logger, 2, "VERIFY", "Computed hash: " + ByteArrayHelper.ToHex(computed));
			byte[] signedHash = null;

			// Without signed attributes, the signature covers the content digest itself.
			if (!signer.SignedAttributes.Present)
			{
				signedHash = computed;
			}
			else
			{
				byte[] attributes = signer.SignedAttributes.GetEncoded();
				// Signed attributes are stored with an implicit context tag, but CMS hashes them
				// re-encoded as a SET, so the first byte becomes the DER SET tag 49 before
				// hashing.
				attributes[0] = 49;
				signedHash = ComputeHash(attributes, digestAlgorithm.Algorithm.Oid);
				bool digestFound = false;
				for (int attrIndex = 0; attrIndex < signer.SignedAttributes.Size(); attrIndex++)
				{
					// The message-digest attribute must hold exactly one value equal to the
					// computed content digest; if it is missing, verification fails after the
					// loop.
					if (((Asn1Attribute) signer.SignedAttributes.Get(attrIndex)).Type.Oid.Equals("1.2.840.113549.1.9.4"))
					{
						Asn1ValueSet digestValues = ((Asn1Attribute) signer.SignedAttributes.Get(attrIndex)).Values;
						if (digestValues.Size() != 1)
						{
							throw new StorageException(10196, "Could not find Message Digest in authenticatedAttributes.");
						}
						Asn1Element digestElement = digestValues.Get(0);
						Asn1OctetString messageDigest = new Asn1OctetString();
						messageDigest.Decode(digestElement.GetEncoded());
						if (!BytesEqual(messageDigest.Value, computed))
						{
							throw new StorageException(10196, "Message digest mismatch in signature.");
						}
						digestFound = true;
					}
					else if (((Asn1Attribute) signer.SignedAttributes.Get(attrIndex)).Type.Oid.Equals("1.2.840.113549.1.9.15"))
					{
						Asn1ValueSet capabilityValues = ((Asn1Attribute) signer.SignedAttributes.Get(attrIndex)).Values;
						if (capabilityValues.Size() >= 1)
						{
							Asn1Element capabilityElement = capabilityValues.Get(0);
							// The attribute's value contents hold the capability list parsed by
							// ParseCapabilities.
							result.Capabilities = ParseCapabilities(capabilityElement.Value);
						}
					}
					else if (((Asn1Attribute) signer.SignedAttributes.Get(attrIndex)).Type.Oid.Equals("1.2.840.113549.1.9.5"))
					{
						Asn1ValueSet timeValues = ((Asn1Attribute) signer.SignedAttributes.Get(attrIndex)).Values;
						if (timeValues.Size() >= 1)
						{
							Asn1Element timeElement = timeValues.Get(0);
							Asn1Time timeValue = new Asn1Time();
							timeValue.Decode(timeElement.GetEncoded());
							// A signing time that cannot be displayed is only reported and logged;
							// verification goes on without it.
							try
							{
								result.SigningTime = timeValue.ToDisplayString();
							}
							catch (EngineException ex)
							{
								if (certEvents != null) certEvents.FireError(10192, ex.GetMessage());
								Log(logger, 1, "VERIFY", ex.GetMessage());
							}
						}
					}
				}
				if (!digestFound)
				{
					throw new StorageException(10196, "Unable to find message digest in signature.");
				}
			}
			// If the first attempt fails, it is retried with the final flag false, and only when
			// both attempts fail is the signature rejected.
			bool valid = SignatureValidator.Verify(certificate, signatureValue, signedHash, digestKey, isPss, saltLength, true);
			if (!valid)
			{
				valid = SignatureValidator.Verify(certificate, signatureValue, signedHash, digestKey, isPss, saltLength, false);
			}
			if (!valid)
			{
				throw new StorageException(10196, "Signature is not valid.");
			}
			result.Certificate = certificate;
			Log(logger, 2, "VERIFY", "Matched SignerInfo index: " + signerIndex);
			return result;
		}
		catch (Exception ex)
		{
			if (ex is EngineException)
			{
				EngineException engineError = (EngineException) ex;
				throw new StorageException(engineError, engineError.GetCode(), engineError.GetMessage());
			}
			throw new StorageException(ex, 10196, EngineException.Describe(ex));
		}
	}

	/// <summary>
	/// Wraps each plain or extended certificate of the SignedData in a CertificateHandle; an empty
	/// choice is reported through the events and skipped.
	/// </summary>
	private AttributeList ExtractCertificates(SignedData signedData)
	{
		AttributeList certificates = new AttributeList();
		for (int certIndex = 0; certIndex < signedData.Certificates.Size(); certIndex++)
		{
			CertificateChoice choice = (CertificateChoice) signedData.Certificates.Get(certIndex);
			if (choice.Certificate != null)
			{
				certificates.Add(new CertificateHandle(choice.Certificate.GetEncoded()));
			}
			else if (choice.ExtendedCertificate != null)
			{
				certificates.Add(new CertificateHandle(choice.ExtendedCertificate.Info.Certificate.GetEncoded()));
			}
			else
			{
				if (events != null)
				{
					events.FireError(10196, "Signed content contained an empty certificate.");
				}
			}
		}
		return certificates;
	}

	/// <summary>
	/// Returns the first candidate whose normalized issuer and serial match, or whose subject key
	/// identifier equals keyId. When allowStore is set and nothing matched, a candidate with
	/// subject "*" is loaded from its store by issuer and serial. A store failure sets error[0] and
	/// returns null. Null or empty candidates give null.
	/// </summary>
	private CertificateHandle FindCertificate(string issuer, string serial, byte[] keyId, AttributeList candidates, bool allowStore, IChunkStream log, EngineException[] error)
	{
		if ((candidates == null) || (candidates.Count == 0))
			return null;
		CertificateHandle found = null;
		issuer = CryptoKeyHelper.NormalizeName(issuer);
		for (int certIndex = 0; certIndex < candidates.Count; certIndex++)
		{
			CertificateHandle candidate = (CertificateHandle) candidates[certIndex];
			if (log != null && log.GetCount() >= 2 && log.IsComplete())
			{
				global::ByteBuffer message = new global::ByteBuffer();
				message.Format("SignerCert issuer: %s, serialNumber: %s\r\n", new object[] { CryptoKeyHelper.NormalizeName(candidate.GetIssuer()), candidate.GetSerialNumber() });
				message.AppendFormat("SignerInfo issuer: %s, serialNumber: %s", new object[] { CryptoKeyHelper.NormalizeName(issuer), serial });
				Log(log, 2, "VERIFY", message.GetText());
			}
			string candidateSerial = candidate.GetSerialNumber();
			// An odd-length hex serial gets a leading zero so FromHex sees whole bytes; for
			// example "ABC" becomes "0ABC", two bytes.
			candidateSerial = (candidateSerial.Length % 2 == 1) ? "0" + candidateSerial : candidateSerial;
			if ((candidate != null)
				&& ((CryptoKeyHelper.NormalizeName(candidate.GetIssuer()).Equals(issuer) && CryptoKeyHelper.SerialEquals(ByteArrayHelper.FromHex(serial), ByteArrayHelper.FromHex(candidateSerial)))
				|| ((keyId != null && keyId.Length != 0) && BytesEqual(candidate.GetSubjectKeyId(), keyId))))
			{
				found = candidate;
				break;
			}
		}
		if (allowStore && (found == null))
		{
			for (int storeIndex = 0; storeIndex < candidates.Count; storeIndex++)
			{
				CertificateHandle storeCert = (CertificateHandle) candidates[storeIndex];
				if ((storeCert != null) && storeCert.GetSubject().Equals("*"))
				{
					try
					{
						storeCert.LoadFromStore(issuer, serial);
					}
					catch (Exception)
					{
						error[0] = new StorageException(10201, "The certificate was not found in the specified store. The expected certificate's serial number is: " + serial + ".");
						return null;
					}
					found = storeCert;
					break;
				}
			}
		}
		return found;
	}

	/// <summary>
	/// Walks a run of concatenated DER sequences, takes the leading OID of each, maps it to an
	/// algorithm name and returns the distinct names in order joined with commas. It stops at the
	/// first element without bit 16 in its tag or one longer than the remaining bytes. Example:
	/// three entries naming A, B, A give "A,B".
	/// </summary>
	private static string ParseCapabilities(byte[] data)
	{
		AttributeList names = new AttributeList();
		while (data.Length != 0)
		{
			Asn1Reader reader = new Asn1Reader(data);
			reader.ReadHeader();
			if ((reader.GetTag() & 16) != 16)
			{
				break;
			}
			if ((reader.GetHeaderLength() + reader.GetLength()) > data.Length)
			{
				break;
			}
			byte[] item = new byte[reader.GetHeaderLength() + reader.GetLength()];
			byte[] rest = new byte[data.Length - item.Length];
			ArrayHelper.Copy((Array) data, 0, item, 0, item.Length);
			ArrayHelper.Copy((Array) data, item.Length, rest, 0, rest.Length);
			data = rest;
			reader = new Asn1Reader(item);
			reader.ReadSequence();
			string oid = reader.ReadOid();
			string name = CryptoKeyHelper.GetAlgorithmName(oid);
			bool exists = false;
			for (int nameIndex = 0; nameIndex < names.Count; nameIndex++)
			{
				if (names[nameIndex].Equals(name)) 
				{
					exists = true;
					break;
				}
			}
			if (!exists) names.Add(name);
		}
		string joined = "";
		for (int nameIndex = 0; nameIndex < names.Count; nameIndex++)
		{
			if (nameIndex == 0)
				joined += names[nameIndex];
			else
				joined = joined + "," + names[nameIndex];
		}
		return joined;
	}

	/// <summary>
	/// Buffers encapsulated content in 64 KiB. When a write would fill the buffer, the buffered
	/// bytes and the new ones are hashed and forwarded as one non-final block and the buffer is
	/// emptied; otherwise the bytes are only appended. Finish hashes whatever is left as the final
	/// block.
	/// </summary>
	public void WriteContent(byte[] data, int offset, int count)
	{
		// Example: 65,000 buffered bytes plus a 1,000-byte write reach 66,000 ≥ 65,536, so all
		// 66,000 are hashed and contentLength returns to 0.
		if (contentLength + count >= contentBuffer.Length)
		{
			byte[] combined = new byte[contentLength + count];
			ArrayHelper.Copy((Array) contentBuffer, 0, combined, 0, contentLength);
			ArrayHelper.Copy((Array) data, offset, combined, contentLength, count);
			UpdateHashes(combined, 0, combined.Length);
			if (logger != null && logger.GetCount() >= 3) Log(logger, 3, "VERIFY", "Encapsulated content : " + ByteArrayHelper.ToHex(combined));
			output.HashBlock(combined, 0, combined.Length, false);
			contentLength = 0;
		}
		else
		{
			ArrayHelper.Copy((Array) data, offset, contentBuffer, contentLength, count);
			contentLength += count;
		}
	}

	/// <summary>
	/// Takes micalg and boundary from the parameters after the first ';' of a Content-Type header;
	/// a parameter already found is not overwritten. Scanning stops once both are non-empty, and
	/// either can stay empty.
	/// </summary>
	private void ParseContentType(string headers, string[] micalg, string[] boundaryValue)
	{
		micalg[0] = boundaryValue[0] = "";
		AttributeList headerList = new AttributeList();
		HeaderCodec.ParseHeaders(headerList, headers);
		for (int headerIndex = 0; headerIndex < headerList.Count; headerIndex++)
		{
			NamedValue header = (NamedValue) headerList[headerIndex];
			if (header.MatchesName("Content-Type"))
			{
				if (micalg[0].Length <= 0 || !(boundaryValue[0].Length > 0))
				{
					string value = header.GetValue();
					int separator = value.IndexOf(';');
					if (separator > 0)
					{
						AttributeList parameters = ConfigEntry.Parse(ByteArrayHelper.Substring(value, separator + 1).Trim());
						if (!(micalg[0].Length > 0)) micalg[0] = ConfigEntry.GetValueByName(parameters, "micalg");
						if (!(boundaryValue[0].Length > 0)) boundaryValue[0] = ConfigEntry.GetValueByName(parameters, "boundary");
					}
				}
				if ((micalg[0].Length > 0) && (boundaryValue[0].Length > 0))
				{
					return;
				}
			}
		}
	}

	/// <summary>
	/// Compares two arrays byte by byte; two nulls are equal, and a null never equals a non-null
	/// array.
	/// </summary>
	public static bool BytesEqual(byte[] first, byte[] second)
	{
		if (first == null && second == null) return true;
		if (first == null || second == null) return false;
		if (first.Length != second.Length) return false;
		for (int index = 0; index < first.Length; index++)
			if (first[index] != second[index])
				return false;
		return true;
	}

	/// <summary>
	/// Hashes data with the digest named for the OID; a CryptographicException is wrapped in an
	/// EngineException.
	/// </summary>
	private static byte[] ComputeHash(byte[] data, string oid)
	{
		try
		{
			return HashHelper.Compute(AlgorithmNames.GetDigestName(oid), data);
		}
		catch (CryptographicException ex)
		{
			throw new EngineException(ex);
		}
	}

	/// <summary>
	/// Looks at up to the first 5000 bytes: any byte below '+' other than space, tab, CR or LF, or
	/// above 'z', means binary DER, which is returned as a copy. Otherwise the data is taken as
	/// Base64 text and decoded.
	/// </summary>
	private static byte[] DecodeSignature(byte[] data)
	{
		int limit = 5000;
		if (data.Length < 5000)
		{
			limit = data.Length;
		}
		for (int index = 0; index < limit; index++)
		{
			if (((data[index] < 43) && (data[index] != 32) && (data[index] != 13) && (data[index] != 10) && (data[index] != 9)) || (data[index] > 122))
			{
				return ByteArrayHelper.CopyBytes(data);
			}
		}
		return ByteArrayHelper.DecodeBase64(data);
	}

	private void UpdateHashes(byte[] data)
	{
		UpdateHashes(data, 0, data.Length);
	}

	/// <summary>
	/// Feeds the same bytes to every created hash; any failure becomes an EngineException with code
	/// 10220.
	/// </summary>
	private void UpdateHashes(byte[] data, int offset, int count)
	{
		try 
		{
			if (md5Hash != null)
			{
				md5Hash.TransformBlock(data, offset, count, data, 0);
			}
			if (sha1Hash != null)
			{
				sha1Hash.TransformBlock(data, offset, count, data, 0);
			}
			if (sha256Hash != null)
			{
				sha256Hash.TransformBlock(data, offset, count, data, 0);
			}
			if (sha384Hash != null)
			{
				sha384Hash.TransformBlock(data, offset, count, data, 0);
			}
			if (sha512Hash != null)
			{
				sha512Hash.TransformBlock(data, offset, count, data, 0);
			}
			if (sha224Hash != null)
			{
				sha224Hash.TransformBlock(data, offset, count, data, 0);
			}


		}
		catch (Exception) 
		{
			throw new EngineException(10220, "Unable to calculate message digest.");
		}


	}

	/// <summary>
	/// Closes the hash with an empty final block and returns its value; a hash that was never
	/// created gives null.
	/// </summary>
	private byte[] FinalizeHash(HashAlgorithm hash)
	{
		if (hash == null) return null;
		byte[] empty;
		try 
		{
			empty = new byte[0];
			hash.TransformFinalBlock(empty, 0, 0);


		}
		catch (Exception) 
		{
			throw new EngineException(10220, "Unable to calculate message digest.");
		}
		return CryptoUtil.GetHash(hash);
	}

	/// <summary>
	/// Converts LF to CRLF and then collapses the CR CR LF produced from existing CRLF back to
	/// CRLF. Example: "a\r\nb\n" becomes "a\r\r\nb\r\n" and then "a\r\nb\r\n".
	/// </summary>
	private static byte[] NormalizeLineEndings(byte[] data)
	{
		if (data == null || data.Length == 0) return data;
		ByteBuffer normalized = new ByteBuffer();
		normalized.Load(data);
		normalized.Replace(CharsetProvider.Lf, CharsetProvider.CrLf);
		byte[] doubled = new byte[3];
		doubled[0] = 13;
		doubled[1] = 13;
		doubled[2] = 10;
		normalized.Replace(doubled, CharsetProvider.CrLf);
		return normalized.ToArray();
	}

	/// <summary>
	/// Writes the message only when the logger exists, its level count is at least the given level,
	/// and it reports itself complete.
	/// </summary>
	private static void Log(IChunkStream log, int level, string category, string message)
	{
		if (log != null && log.GetCount() >= level && log.IsComplete())
		{
			log.SetAttribute(level, message, category);
		}
	}
}
