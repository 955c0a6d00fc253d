/*
 * Runs one incoming message through nested layers. The body is read from the given stream,
 * de-chunked when required, and handed either to a tl decryptor or straight to Y; from there Y, N,
 * B and f pass it along in that order, each handing it to a CmsDecompressor or
 * SmimeSignatureVerifier when that stage is active for its layer. PreHandlingChecksForDecryption
 * parses each layer's inner headers out of the data into origHeaders, and every stage that starts
 * copies and then clears origHeaders, so the next check sees only the inner headers. The innermost
 * content can be hashed and base64-decoded before it is written to out_sink, which may be wrapped
 * in a Kd. The setters must be called before o, which reads all input, finishes the stages and
 * collects their results.
 */
using System;
using System.Linq;
using System.Text;
using System.IO;

using nsoftware.InEDI;

namespace ibe160C
{
	#pragma warning disable 1591

	internal sealed class tC : Jt, tJ
	{
		/// <summary>
		/// Both shorter constructors pass false for each flag they leave out, so header detection
		/// of encryption and signatures stays off unless _communicator is true.
		/// </summary>
		internal tC(Kt tp, object baseObject, EngineStream d) : this(tp, baseObject, d, false, false, false)
		{
		}

		internal tC(Kt tp, object baseObject, EngineStream d, bool _communicator) : this(tp, baseObject, d, _communicator, false, false)
		{
		}

		/// <summary>
		/// When true, the Content-Type text in the headers alone can start decryption or signature
		/// verification. When false, only hf or hW can start them.
		/// </summary>
		private bool communicator = false;
		/// <summary>
		/// Chooses the running hash in CheckForHashFlip: 1 sha1, 2 md5 (unless um.adb), 3 sha-224,
		/// 4 sha-256, 5 sha-384, 6 sha-512. Any other nonzero value creates no hash. It also
		/// decides whether P or l returns the digest.
		/// </summary>
		private int fEncNonCompression = 0;
		private bool expectingEncrypted = false; // if true, throw error if message is not decrypted
		private bool expectingSigned = false; // if true, throw error if message is not signed
		private bool newpassDecryptor = true;
		private bool addSigningTimeAttr = true;
		private bool chunkedInput = false; // if true, decode a chunked transfer-encoded body

		/// <summary>
		/// The *HeadersDone flags record that a layer's inner headers have been parsed.
		/// SetBypassDecryptIfNeeded sets them, and while a flag is false that layer's data only
		/// goes into decryptParser.
		/// </summary>
		private bool decryptorStarted = false;
		private bool decryptHeadersDone = false;
		private bool decompressionStarted = false;
		private bool decompressAfterVerify = false; // the compressed content is inside the signature
		private bool decompressHeadersDone = false;
		private bool signingStarted = false;
		private bool verifyHeadersDone = false;
		private bool headersHashed = false;
		private bool assumeCompressed = false;
		private bool decryptorState = false;

		/// <summary>
		/// Filled from verifier.v() when a signature was checked, or from hashFlipper in
		/// fetchResult when none was.
		/// </summary>
		private byte[] digest = new byte[0];
		private string headers = "";
		private string compressedHeaders = "";
		/// <summary>
		/// Headers of the layer currently being processed. o sets them to the outer headers, and
		/// PreHandlingChecksForDecryption replaces them with each inner layer's headers.
		/// </summary>
		private string origHeaders = "";
		private string encryptedHeaders = "";
		private string decryptAlgOID = "";
		private string encryptPrivKey = "";
		private string TIEncryptAlgOID = "";
		private string recipCertFile = "";
		private string recipCertSubject = "";
		private string digestAlgOID = "";
		private string compressAlgOID = "";
		private string signedHeaders = "";
		private string signAlgOID = "";
		private string verifierResult = "";

		/// <summary>
		/// Collects a layer's leading bytes until the header separator is found; it is set back to
		/// null once that layer's headers are resolved.
		/// </summary>
		private ByteBuffer decryptParser = null;
		private EngineStream out_sink = null; // final sink for entire decoded message

		private CertificateObject recipCert = null; // recipient certificate for decryption
		private EngineArrayList digestAlgs = null;

		private CertificateObject recipRolloverCert = null;
		private EngineArrayList addedDigestAlgs = null;
		private RunningHash hashFlipper = null;
		private tl decryptor = null;
		private CmsDecompressor decompressor = null;
		private SmimeSignatureVerifier verifier = null;
		private bool checkTransferEncoding = true;
		private IncrementalBase64Decoder base64Decoder = null;
		private bool skipFlip = false;
		private bool flipFromPrependedHash = true;
		private bool flipFromInnerHash = false;
		private bool useInnerHashIfExisting = false;
		private bool output_attachment = true;
		private bool addFileHeaders = false;
		private bool wrapOutput = false;
		private tz metadataSink = null;
		private bool includeBase64Attributes = true;
		private int maxLineLength = 0;
		private Kt tppClient = null;
		private EngineStream signatureSink = null;
		private string requiredDigestAlgs = "";

		internal tC(Kt tp, object baseObject, EngineStream d, bool _communicator, bool _expectingEncrypted, bool _expectingSigned) : base(baseObject)
		{
			tppClient = tp;
			out_sink = d;
			communicator = _communicator;
			expectingEncrypted = _expectingEncrypted;
			expectingSigned = _expectingSigned;
		}

		public void hX(string s)
		{
			requiredDigestAlgs = s;
		}

		public void hR(bool b)
		{
			addFileHeaders = b;
		}

		/// <summary>
		/// Returns the digest through Pb.S only when fEncNonCompression is nonzero, and an empty
		/// array otherwise. l is the exact opposite.
		/// </summary>
		public byte[] P()
		{
			return (fEncNonCompression != 0) ? Pb.S(digest, false) : new byte[0];
		}

		public byte[] l()
		{
			return (fEncNonCompression == 0) ? Pb.S(digest, false) : new byte[0];
		}

		public void ht(int v)
		{   // Set fEncNonCompression
			fEncNonCompression = v;
		}

		public void hL(CertificateObject v)
		{   // Set recipCert
			recipCert = v;
		}

		public void hI(CertificateObject v)
		{   // Set recipRolloverCert
			recipRolloverCert = v;
		}

		public string m()
		{
			return compressedHeaders;
		}

		public byte[] C()
		{
			// out_sink only becomes a Kd when f wraps it because hu(true) was set, so without
			// that, C returns null and T, y and S return empty strings.
			if (out_sink is Kd)
				return ((Kd)out_sink).S();
			return null;
		}

		public string T()
		{
			if (out_sink is Kd)
				return ((Kd)out_sink).i();
			return "";
		}

		public string y()
		{
			if (out_sink is Kd)
				return ((Kd)out_sink).l();
			return "";
		}

		public string S()
		{
			if (out_sink is Kd)
				return ((Kd)out_sink).q();
			return "";
		}

		public void hY(bool b)
		{
			output_attachment = b;
		}

		public void hN(string s)
		{
			TIEncryptAlgOID = s;
		}

		public void hB(tz v)
		{
			metadataSink = v;
		}

		/// <summary>
		/// Setting this true before o forces the decryption path even when the headers do not
		/// mention enveloped data.
		/// </summary>
		public void hf(bool b)
		{
			decryptorStarted = b;
		}

		public string b()
		{
			return encryptedHeaders;
		}

		public string j()
		{
			return decryptAlgOID;
		}

		public string e()
		{
			return encryptPrivKey;
		}

		public string G()
		{
			return origHeaders;
		}

		public void hJ(bool b)
		{
			includeBase64Attributes = b;
		}

		public void hu(bool b)
		{
			wrapOutput = b;
		}

		public void hD(string s)
		{
			recipCertFile = s;
		}

		public void hM(string s)
		{
			recipCertSubject = s;
		}

		public string U()
		{
			return signedHeaders;
		}

		public string v()
		{
			return signAlgOID;
		}

		public void hW(bool b)
		{
			signingStarted = b;
		}

		public CertificateObject w()
		{
			return (verifier != null) ? verifier.o() : null;
		}

		/// <summary>
		/// If the verifier already exists, the list is passed to it; otherwise it is kept and given
		/// to the verifier when N creates one.
		/// </summary>
		public void ha(EngineArrayList ciDigestAlgs)
		{
			digestAlgs = ciDigestAlgs;
			if (verifier != null)
				verifier.o(ciDigestAlgs);
		}

		public string i()
		{
			return digestAlgOID;
		}

		public string r()
		{
			return compressAlgOID;
		}

		public EngineArrayList n()
		{
			return addedDigestAlgs;
		}

		public void hz(bool b)
		{
			skipFlip = b;
		}

		public void ks(bool b)
		{
			flipFromPrependedHash = b;
		}

		public void kc(bool b)
		{
			flipFromInnerHash = b;
		}

		public void kE(bool b)
		{
			useInnerHashIfExisting = b;
		}

		public void kO(bool b)
		{
			addSigningTimeAttr = b;
		}

		public void kg(int v)
		{
			maxLineLength = v;
		}

		public void kh(bool b)
		{
			newpassDecryptor = b;
		}

		public bool F()
		{
			return decryptorState;
		}

		public void kk(bool b)
		{
			chunkedInput = b;
		}

		public void o(string headerParam, EngineStream finalSink)
		{
			headers = headerParam;

			// The lowercased headers must contain this exact line with CRLF before and after it
			// and a single space after the colon. A Transfer-Encoding line at the very start of
			// the headers, or with different spacing, is not matched.
			bool skipSink = (chunkedInput && headers.ToLower().Contains("\r\ntransfer-encoding: chunked\r\n")) ? true : false;

			if (skipSink)
				finalSink = new ChunkedInputStream(finalSink);

			origHeaders = headerParam;

			Write(".input", "==Headers==\r\n" + headerParam);

			// see if the Content-Type requires decryption
			if (decryptorStarted || (communicator && origHeaders.ToLower().IndexOf("application/pkcs7-mime") != -1 && origHeaders.ToLower().IndexOf("enveloped-data") != -1))
			{
				encryptedHeaders = origHeaders;

				decryptorStarted = true;
				// The decryptor receives this instance; Y also logs decrypted bytes whenever
				// decryptor is set.
				decryptor = new tl(tppClient, this, recipCert, recipCertFile, recipCertSubject, flipFromPrependedHash);
				decryptor.U(newpassDecryptor);
				decryptor.F(flipFromInnerHash);
				if (recipRolloverCert != null)
					decryptor.b(recipRolloverCert);

				Write(".input", "==Decryptor==\r\n   Cert         : " + ((recipCert != null) ? "Issuer(" + recipCert.pI() + ") SeriNum(" + recipCert.xa() + ") Subject(" + recipCert.pT() + ")" : "Null") +
					"\r\n   RecipientCert: " + recipCertFile +
					"\r\n   RecipCertFile: " + recipCertSubject +
					"\r\n   RolloverCert : " + ((recipRolloverCert != null) ? "Issuer(" + recipRolloverCert.pI() + ") SeriNum(" + recipRolloverCert.xa() + ") Subject(" + recipRolloverCert.pT() + ")" : "Null"));
				// Cleared so that only the headers found inside the decrypted content drive the
				// compression and signature checks. Otherwise the outer enveloped-data headers
				// would be tested again.
				origHeaders = "";

				CheckForHashFlip();
			}
			else
			{   // an unencrypted message was received
				if (expectingEncrypted)
					throw new EdiEngineException(773, "Encryption was expected, and an unencrypted message was received.");
			}

			Write(".input", "\r\n\r\n==Input Content==\r\n");

			int numRead;
			// Each chunk read is passed on with isFinal false. Reading stops on the first read
			// that returns zero or less.
			byte[] xferBuf = new byte[262144];
			try
			{
				while ((numRead = finalSink.ca(xferBuf)) > 0)
				{
					Write(".input", xferBuf, 0, numRead);
					Write(".debug", "\r\n===Read " + numRead + " bytes===\r\n");
					Write(".debug", xferBuf, 0, numRead);

					if (decryptor != null) // if we are decrypting content
						decryptor.b(xferBuf, 0, numRead);
					else
						Y(xferBuf, 0, numRead, false);
					ch(0);
				}

				// Stages are finished from outermost to innermost: decryptor, then a decompressor
				// that sits outside the signature, then the verifier, then a decompressor that
				// sits inside it. Results are read from each stage only after it finishes.
				if (decryptor != null)
				{
					Write(".debug", "\r\n===Start decryptor.finish()===\r\n");
					decryptor.H();
					Write(".debug", "\r\n===End decryptor.finish()===\r\n");
					decryptAlgOID = decryptor.A();
					encryptPrivKey = decryptor.w();
					decryptorState = decryptor.m();
				}

				if (!decompressAfterVerify && decompressor != null)
					decompressor.w();

				if (verifier != null)
				{
					verifier.j();

					digestAlgOID = verifier.C();
					addedDigestAlgs = verifier.x();
					digest = verifier.v();
					signAlgOID = verifier.G();
					compressAlgOID = verifier.H();
					verifierResult = verifier.A();

					// Only when Pb.Dp returns false for the list set by hX is the verifier's
					// digest algorithm checked against it.
					if (!Pb.Dp(requiredDigestAlgs))
					{
						CheckForDigestAlgFlip();
					}
				}

				if (decompressAfterVerify && decompressor != null)
					decompressor.w();

				// Without a signature, the digest comes from the running hash; with one, the
				// digest already came from the verifier.
				if (!signingStarted)
					fetchResult();

				fp();

				if (out_sink != null)
				{
					try
					{
						// EX is called only after all stages have finished, so everything they
						// flush reaches out_sink first. Write errors become error 304.
						out_sink.EX();
					}
					catch (IOException e)
					{
						throw new EdiEngineException(304, "Error writing data (" + EdiEngineException.U(e, true) + ").");
					}
				}
			}
			catch (IOException ex)
			{
				// IOExceptions from reading or from any stage are wrapped. When Pb.Dp returns true
				// for the message, ex.ToString() supplies the text instead.
				if (Pb.Dp(ex.Message))
				{
					throw new EdiEngineException(ex, ex.ToString());
				}
				throw new EdiEngineException(ex);
			}
		}

		// process the decrypted data
		public void Y(byte[] d, int s, int len, bool isFinal)
		{
			if (decryptor != null)
				Write(".decrypt", d, s, len);

			// Until this layer's headers are resolved, data is buffered and nothing goes further.
			// Once they are resolved, only the bytes after the headers continue, and s and len are
			// reset to cover the returned array.
			if (decryptorStarted && !decryptHeadersDone)
			{
				d = PreHandlingChecksForDecryption(d, s, len, isFinal);
				s = 0;
				len = d.Length;
				if (!decryptHeadersDone)
					return;
			}

			if (decompressor == null && verifier == null)
			{
				// Content counts as compressed when the current headers contain both strings.
				// decompressAfterVerify stays false because this layer sits outside any signature.
				if ((origHeaders.Length == 0 && assumeCompressed) || (origHeaders.ToLower().IndexOf("application/pkcs7-mime") != -1 && origHeaders.ToLower().IndexOf("compressed-data") != -1))
				{
					compressedHeaders = origHeaders;
					decompressionStarted = true;
					decompressAfterVerify = false;
					decompressor = new CmsDecompressor(this, origHeaders, decompressAfterVerify);
					origHeaders = "";
					CheckForHashFlip();
				}
			}

			// With an outer decompressor active, the raw bytes go to it; otherwise they pass
			// directly to N.
			if (!decompressAfterVerify && decompressor != null)
			{
				decompressor.A(d, s, len);
			}
			else
			{
				N(d, s, len, isFinal);
			}
		}

		public void N(byte[] d, int s, int len, bool isFinal)
		{   // Handle the data after it is decrypted and uncompressed, before it is verified
			if (!decompressAfterVerify && decompressor != null)
				Write(".decompress", d, s, len);

			// A decompressor outside the signature brings its own inner headers, which are parsed
			// here before verification is considered.
			if (decompressionStarted && !decompressAfterVerify && !decompressHeadersDone)
			{
				d = PreHandlingChecksForDecryption(d, s, len, isFinal);
				s = 0;
				len = d.Length;
				if (!decompressHeadersDone)
					return;
			}

			if (verifier == null)
			{
				// A signature is detected from the current headers only in communicator mode, or
				// forced through hW. The verifier gets the digest list, the signature sink and the
				// metadata sink.
				if (signingStarted || (communicator && (origHeaders.ToLower().IndexOf("multipart/signed") != -1 || origHeaders.ToLower().IndexOf("signed-data") != -1)))
				{   // Start the verifier because we have detected a signature is expected
					signedHeaders = origHeaders;
					signingStarted = true;
					verifier = new SmimeSignatureVerifier(tppClient, this, digestAlgs, origHeaders, flipFromPrependedHash, addSigningTimeAttr, addFileHeaders);
					verifier.j(skipFlip);
					verifier.v(useInnerHashIfExisting);
					verifier.d(signatureSink);
					verifier.C(metadataSink);
					origHeaders = "";
				}
				else
				{
					// When no signature was found but expectingSigned is true, processing stops
					// with error 773 before any content reaches the output.
					if (expectingSigned)
						throw new EdiEngineException(773, "A signature was expected and not provided.");
				}
			}

			if (verifier != null)
				verifier.b(d, s, len);
			else
				B(d, s, len, isFinal);
		}

		public void B(byte[] d, int s, int len, bool isFinal)
		{   // Process the data after the signature has been handled

			if (verifier != null)
				Write(".verify", d, s, len);

			// The signed content's own headers are parsed before its content is passed on.
			if (signingStarted && !verifyHeadersDone)
			{
				d = PreHandlingChecksForDecryption(d, s, len, isFinal);
				s = 0;
				len = d.Length;
				if (!verifyHeadersDone)
					return;
			}

			if (decompressor == null && verifier != null)
			{
				// Compression found inside the signed content is decompressed after verification,
				// so decompressAfterVerify is true and the finishing order in o changes to match.
				if (origHeaders.ToLower().IndexOf("application/pkcs7-mime") != -1 && origHeaders.ToLower().IndexOf("compressed-data") != -1)
				{
					compressedHeaders = origHeaders;
					decompressionStarted = true;
					decompressAfterVerify = true;
					decompressor = new CmsDecompressor(this, origHeaders, decompressAfterVerify);
					origHeaders = "";
					CheckForHashFlip();
				}
			}

			if (decompressAfterVerify && decompressor != null)
			{
				decompressor.A(d, s, len);
			}
			else
			{
				f(d, s, len, isFinal);
			}
		}

		public void f(byte[] d, int s, int len, bool isFinal)
		{   // Handle the data after it is uncompressed

			if (decompressAfterVerify && decompressor != null)
				Write(".decompress", d, s, len);

			// Inner headers of content decompressed after verification are parsed here.
			// SetBypassDecryptIfNeeded's last branch marks that layer as done.
			if (decompressAfterVerify && !decompressHeadersDone)
			{
				d = PreHandlingChecksForDecryption(d, s, len, isFinal);
				s = 0;
				len = d.Length;
				if (!decompressHeadersDone)
					return;
			}

			// Hashing runs only when no signature is involved. The headers plus a blank-line
			// separator are hashed once, before the first content bytes; each chunk is first
			// copied into its own array by Pb.o.
			if (!signingStarted && fEncNonCompression != 0)
			{
				if (!headersHashed)
				{
					FlipHash(Pb.DS(origHeaders + "\r\n\r\n"));
					headersHashed = true;
				}
				d = Pb.o(d, s, len);
				s = 0;
				len = d.Length;
				UpdateHash(d, s, len);
			}

			// The transfer encoding is checked just once, on the first chunk, using origHeaders as
			// they stand then. Because wrapOutput is still set at that point, wrapped output is
			// never base64-decoded here.
			if (checkTransferEncoding)
			{   // Decode the data if it is base64 transfer-encoded
				if (origHeaders.ToLower().Contains("content-transfer-encoding: base64") && !wrapOutput)
				{
					base64Decoder = new IncrementalBase64Decoder();
				}
				checkTransferEncoding = false;
			}

			if (base64Decoder != null)
			{
				// The decoder keeps a partial group of four between chunks, so chunk boundaries
				// that split a group still decode correctly.
				d = base64Decoder.b(d, s, len);
				s = 0;
				len = d.Length;
			}

			// save the output content
			if (wrapOutput)
			{
				// The wrap happens once, on the first chunk. The Kd receives the final layer's
				// headers, the outer headers and the old out_sink, plus a tw that copies data to
				// the ".dat" metadata channel when a metadata sink exists.
				wrapOutput = false;
				EngineStream dataSink = (metadataSink != null) ? new tw(null, metadataSink, ".dat") : null;
				out_sink = new Kd(TIEncryptAlgOID, origHeaders, output_attachment, dataSink, out_sink, tppClient, headers, maxLineLength);
			}

			try
			{
				out_sink.Q(d, s, len);
			}
			catch (IOException ex)
			{
				throw new EdiEngineException(304, "Error writing data (" + EdiEngineException.U(ex, true) + ").");
			}
		}

		public void PX()
		{
			if (out_sink != null)
			{
				try
				{
					out_sink.EV();
				}
				catch (IOException ex)
				{
					throw new EdiEngineException(304, "Error writing data (" + EdiEngineException.U(ex, true) + ").");
				}
			}
		}

		public void hV(string h)
		{
			origHeaders = h;
		}

		/// <summary>
		/// Called each time a stage starts, so a later call can replace an existing hashFlipper. A
		/// value with no matching algorithm leaves the field as it was, and any failure becomes
		/// error 220.
		/// </summary>
		private void CheckForHashFlip()
		{
			try
			{
				if (fEncNonCompression == 2 && !um.adb)
					hashFlipper = new RunningHash("md5");
				if (fEncNonCompression == 1)
					hashFlipper = new RunningHash("sha1");
				if (fEncNonCompression == 4)
					hashFlipper = new RunningHash("sha-256");
				if (fEncNonCompression == 5)
					hashFlipper = new RunningHash("sha-384");
				if (fEncNonCompression == 6)
					hashFlipper = new RunningHash("sha-512");
				if (fEncNonCompression == 3)
					hashFlipper = new RunningHash("sha-224");
				if (hashFlipper != null)
					hashFlipper.w();
			}
			catch (Exception e)
			{
				throw new EdiEngineException(220, "Unknown crypto error: " + EdiEngineException.G(e));
			}
		}

		private void FlipHash(byte[] input_data)
		{
			if (hashFlipper != null)
				hashFlipper.q(input_data);
		}

		private void UpdateHash(byte[] d, int s, int len)
		{
			if (hashFlipper != null)
				hashFlipper.f(d, s, len);
		}

		private void fetchResult()
		{
			if (hashFlipper != null)
				digest = hashFlipper.S();
		}

		/// <summary>
		/// When every byte is 7-bit, Pb.Dx decodes them. Otherwise the Pb.Dm guess is used only if
		/// converting it back with Pb.Dw gives bytes that Pb.fx matches to the input.
		/// </summary>
		private string ConstructEncForTIHeaderWithEncoding(byte[] _data)
		{   // see if the bytes are 7 bit ascii
			bool ascii = true;
			int i = 0;
			for (; i < _data.Length; i++)
				if ((_data[i] & 0x80) != 0)
				{
					ascii = false;
					break;
				}

			if (!ascii)
			{
				string sGuessEnc = Pb.Dm(_data);
				byte[] encGuessEnc = Pb.Dw(sGuessEnc);
				if (Pb.fx(_data, encGuessEnc))
					return sGuessEnc;
			}
			return Pb.Dx(_data);
		}

		/// <summary>
		/// Appends the chunk to decryptParser and returns the body bytes that are ready, or an
		/// empty array while the headers are still incomplete. Headers are accepted only if x
		/// validates them; on success the bytes after endIndex+4 are returned. Otherwise the whole
		/// buffer is returned as body.
		/// </summary>
		private byte[] PreHandlingChecksForDecryption(byte[] d, int s, int len, bool isFinal)
		{
			if (decryptParser == null)
				decryptParser = new ByteBuffer();

			decryptParser.o(d, s, len);

			int endIndex = decryptParser.KK(um.Y);
			byte[] overEagerLeftoverData = new byte[0];

			// endIndex must be above zero, so a separator at the very start is treated as not
			// found.
			if (endIndex > 0)
			{
				if (x(decryptParser.e(0, endIndex), true))
				{
					origHeaders = ConstructEncForTIHeaderWithEncoding(decryptParser.e(0, endIndex));
					overEagerLeftoverData =
					decryptParser.Kj(endIndex + 4);
				}
				else
				{
					overEagerLeftoverData = decryptParser.S();
				}
				decryptParser = null;
				SetBypassDecryptIfNeeded();
			}
			else
			{   // give up looking for a header after 4096 bytes or at the end of the data
				// Without a separator, buffering continues until the last chunk arrives or more
				// than 4096 bytes are held and x rejects them. Then all buffered bytes pass
				// through as body with origHeaders unchanged.
				if (isFinal || (decryptParser.U() > 4096 && !x(decryptParser.S(), false)))
				{
					overEagerLeftoverData = decryptParser.S();
					decryptParser = null;
					SetBypassDecryptIfNeeded();
				}
			}
			return overEagerLeftoverData;
		}

		/// <summary>
		/// Marks the first unfinished layer in the order decryption, outer decompression,
		/// verification. Otherwise it marks decompressHeadersDone, which covers decompression
		/// inside a signature.
		/// </summary>
		private void SetBypassDecryptIfNeeded()
		{
			if (decryptorStarted && !decryptHeadersDone)
			{
				decryptHeadersDone = true;
			}
			else if (decompressionStarted && !decompressAfterVerify && !decompressHeadersDone)
			{
				decompressHeadersDone = true;
			}
			else if (signingStarted && !verifyHeadersDone)
			{
				verifyHeadersDone = true;
			}
			else
			{
				decompressHeadersDone = true;
			}
		}

		/// <summary>
		/// When wasChecked is false, the bytes are first cut at the first um.acy match, and false
		/// is returned if there is none. The text must decode, MimeHeaders.v must report no error
		/// and at least one field, and every field's v() text may contain only printable ASCII, CR,
		/// LF, tab or characters above 255.
		/// </summary>
		public static bool x(byte[] hornOfPlenty, bool wasChecked)
		{
			if (!wasChecked)
			{
				int index = ByteBuffer.d(hornOfPlenty, um.acy);
				if (index < 0)
					return false;
				hornOfPlenty = Pb.o(hornOfPlenty, 0, index);
			}

			bool text = true;
			string guessEnc = "";
			int i = 0;
			for (; i < hornOfPlenty.Length; i++)
				if ((hornOfPlenty[i] & 0x80) != 0)
				{
					text = false;
					break;
				}

			if (!text)
			{
				string sGuessEnc = Pb.Dm(hornOfPlenty);
				byte[] encGuessEnc = Pb.Dw(sGuessEnc);
				if (Pb.fx(hornOfPlenty, encGuessEnc))
					guessEnc = sGuessEnc;
				else
					return false;
			}
			else
				guessEnc = Pb.Dx(hornOfPlenty);

			EngineArrayList lines = new EngineArrayList();
			string[] errors = new string[1];
			MimeHeaders.v(lines, guessEnc, errors);
			if (errors[0] != null || lines.j() == 0)
				return false;

			i = 0;
			for (; i < lines.j(); i++)
			{
				string testString = ((HeaderField)lines.q(i)).v();
				int j = 0;
				for (; j < testString.Length; j++)
				{
					char c = testString[j];
					if (!((c >= ' ' && c <= '~') || (c > 255) || c == '\r' || c == '\n' || c == '\t'))
					{
						return false;
					}
				}
			}
			return true;
		}

		static public byte[] s = Encoding.ASCII.GetBytes(":");

		/// <summary>
		/// Writes to a named channel only when a metadata sink is set and its hV() returns true, so
		/// all the logging in this class costs nothing otherwise.
		/// </summary>
		private void Write(string channel_label, string msg)
		{
			if (metadataSink != null && metadataSink.hV())
			{
				byte[] myArray = Pb.Dy(msg);
				metadataSink.J(channel_label, myArray, 0, myArray.Length);
			}
		}

		private void Write(string channel_label, byte[] d, int s, int len)
		{
			if (metadataSink != null && metadataSink.hV())
			{
				metadataSink.J(channel_label, d, s, len);
			}
		}

		/// <summary>
		/// Passes if any listed entry matches digestAlgOID after CmsOidNames.j; an entry that throws is
		/// skipped. If Pb.fi returns null, the check passes.
		/// </summary>
		private void CheckForDigestAlgFlip()
		{   // the signature must use one of the required digest algorithms
			string[] strArray = Pb.fi(requiredDigestAlgs, ",");
			if (strArray != null)
			{
				bool match = false;
				int i = 0;
				for (; i < strArray.Length; i++)
				{
					string knownDigestOID = strArray[i];
					try
					{
						if (Pb.fq(CmsOidNames.j(knownDigestOID), CmsOidNames.j(digestAlgOID)))
						{
							match = true;
							break;
						}
					}
					catch (Exception)
					{
					}
				}

				if (!match)
				{
					throw new EdiEngineException(194, "The required signature algorithms are: " + requiredDigestAlgs + " , but the signature algorithms is: " + digestAlgOID);
				}
			}
		}

		/// <summary>
		/// Checks whether bytes look like base64 text: a byte from 43 through 122, or a space, CR,
		/// LF or tab, passes; any other byte returns false at once. An empty range returns true.
		/// </summary>
		public static bool K(byte[] d, int s, int len)
		{   // check at most 5000 bytes for base64 or whitespace characters
			int end = 5000;
			if (len < 5000)
				end = len;

			for (int i = s; i < end; i++)
			{
				if (!((d[i] >= 43 || d[i] == 32 || d[i] == 13 || d[i] == 10 || d[i] == 9) && d[i] <= 122))
					return false;
			}
			return true;
		}
	}
}
