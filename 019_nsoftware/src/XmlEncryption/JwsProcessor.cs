/*
 * Signs, verifies and parses JWS values taken from a caller stream, a file or in-memory bytes.
 * Each operation first runs SetupStreams to choose its input and output. It then copies the input
 * into the shared ChannelHub: the payload goes in Inbound, the signature in Outbound and the
 * header in Control. After its own step it always finishes in CleanupStreams, which closes the
 * streams it owns and keeps any in-memory result. Signing builds the signing input and picks HMAC,
 * key-based or certificate-based signing from the header. Verification first parses compact or
 * JSON serialization, then checks the certificate chain, the algorithm policy and the signature.
 */
#pragma warning disable 1591

namespace XmlEncryption {
using System;
using System.IO;
using System.Threading.Tasks;

internal sealed class JwsProcessor : Constants{

	private bool overwriteOutput = false;

	/// <summary>
	/// Under StrictValidation, a parsed header whose k() equals this value is accepted without
	/// consulting the allowed-algorithm list.
	/// </summary>
	private int hashVariant = 0;

	private bool closeInputStream = true;

	private bool closeOutputStream = true;

	private int keyEncoding = 0;

	/// <summary>
	/// 0 writes the compact form, 1 writes a JSON object with a one-entry "signatures" array, and 2
	/// writes the flat JSON form. Parsing overwrites it with the form that was read, so a later
	/// sign reuses that form.
	/// </summary>
	private int serializationType = 0;

	private bool strictValidation = false;

	private bool validateCertChain = true;

	private int sslSecurityFlags = 16;

	/// <summary>
	/// Shared by every operation: Inbound holds the payload bytes, Outbound holds the signature
	/// bytes, and Control holds the header. ResetDefaults clears all three.
	/// </summary>
	private ChannelHub jws = new ChannelHub();
	private ByteBuffer3 inputData = new ByteBuffer3();
	private ByteBuffer3 outputData = new ByteBuffer3();
	private ByteBuffer3 inputPath = new ByteBuffer3();
	private ByteBuffer3 outputPath = new ByteBuffer3();
	private ByteBuffer3 allowedAlgorithms = new ByteBuffer3();
	private ByteBuffer2 keyData = new ByteBuffer2();
	/// <summary>
	/// Used to sign and to verify. When it is null, parsing fills it from the first x5c certificate
	/// in the header.
	/// </summary>
	private CertificateRef signingCert = null;
	private EntryList headerParams = new EntryList();

	/// <summary>
	/// True only for streams this object created, or for caller streams when the matching
	/// Close...AfterProcess flag is set; CleanupStreams closes only owned streams.
	/// </summary>
	private bool ownsInput = false;
	private bool ownsOutput = false;
	// input stream
	private ByteStream inputStream = null; 
	// output stream
	private ByteStream outputStream = null; 

	// input data
	public void SetPayload(byte[] a)
	{
		inputData.o(a);
	}

	public byte[] GetPayload()
	{
		return inputData.xg();
	}

	public string GetInputPath()
	{
		return inputPath.xw();
	}

	public void SetInputPath(String a)
	{
		inputPath.v(a);
	}

	public string GetOutputPath()
	{
		return outputPath.xw();
	}

	public void SetOutputPath(String a)
	{
		outputPath.v(a);
	}

	public byte[] GetSignature()
	{
        return this.outputData.xg();
    }

	public string GetAlgorithm()
	{
        return jws.Control.S();
    }

	public void SetAlgorithm(String a)
	{
        jws.Control.m(a);
    }

	public int GetHashVariant()
	{
        return jws.Control.k();
    }

	public void SetHashVariant(int a)
	{
		hashVariant = a;
        jws.Control.p(a);
    }

	public void SetCertificateFormat(int a)
	{
        jws.Control.o(a);
    }

	public int GetCertificateFormat()
	{
        return jws.Control.Q();
    }

	public void SetIssuerCerts(String a)
	{
        jws.Control.e(a);
    }

	public string GetIssuerCerts()
	{
        return jws.Control.r();
    }

	public byte[] GetKeyBytes()
	{
        return keyData.m();
    }

	public void SetKeyBytes(byte[] a)
	{
        keyData.o(a);
    }

	public bool GetOverwriteOutput()
	{
        return overwriteOutput;
    }

	public void SetOverwriteOutput(bool a)
	{
        overwriteOutput = a;
    }

	public int GetSecurityFlags()
	{
        return sslSecurityFlags;
    }

	public bool GetValidateCertChain()
	{
        return validateCertChain;
    }

	public void SetValidateCertChain(bool a)
	{
        validateCertChain = a;
    }

	public EntryList GetParsedHeaders()
	{
        return headerParams;
    }

	public void AddRootCertificate(string a)
	{
        jws.Control.cL(a);
    }

	public void SetSigningCert(CertificateRef a)
	{
        signingCert = a;
    }

	public CertificateRef GetSigningCert()
	{
        return signingCert;
    }

     protected internal JwsEventListener eventListener = null;

	/// <summary>
	/// The listener is kept only if the first argument implements JwsEventListener; otherwise
	/// events are silently dropped. The settings after ResetDefaults are set here because
	/// ResetDefaults does not touch them.
	/// </summary>
	public JwsProcessor(Object a, Object i)
		: base(i)
	{
		if (a is JwsEventListener)
			eventListener = (JwsEventListener)a; 

		ResetDefaults();
		serializationType = 0;
		keyEncoding = 0;
		sslSecurityFlags = 16; // default
		closeInputStream = true;
		closeOutputStream = true;
		strictValidation = false;
		validateCertChain = true;
		allowedAlgorithms.xF();
	}

	/// <summary>
	/// Contains no await, so it finishes synchronously. Serialization type, key encoding,
	/// stream-close flags, validation settings and any caller-supplied streams survive the reset.
	/// </summary>
	public async System.Threading.Tasks.Task ResetAsync()
	{
		ResetDefaults();
	}

	public async System.Threading.Tasks.Task SignAsync()
	{
		await SignCoreAsync();
	}
	
	public async System.Threading.Tasks.Task VerifyAsync()
	{
		await VerifyCoreAsync();
	}
	
	/// <summary>
	/// Runs synchronously. Parameters added here are replaced whenever a header is parsed, because
	/// ProcessHeaderParams clears headerParams first.
	/// </summary>
	public async System.Threading.Tasks.Task AddHeaderParam(string a, string i, int l)
	{
		JoseHeader.AddHeader(headerParams, a, i, l);
	}
	
	public async System.Threading.Tasks.Task ParseAsync()
	{
		await ParseCoreAsync();
	}
	
	public async System.Threading.Tasks.Task SetInputStreamAsync(ByteStream a)
	{
		inputStream = a;
	}
	
	public async System.Threading.Tasks.Task SetOutputStreamAsync(ByteStream a)
	{
		outputStream = a;
	}

	/// <summary>
	/// Only the payload, output, paths, hub channels, key, header parameters, certificate and
	/// overwrite flag are cleared.
	/// </summary>
	private void ResetDefaults()
	{
        inputData.xF();
        outputData.xF();
        inputPath.xF();
        outputPath.xF();
        jws.ResetChannels();
        keyData.U();
        headerParams.Clear();
        hashVariant = 0;
        overwriteOutput = false;
		ownsInput = false;
		ownsOutput = false;
		signingCert = null;
	}

	/// <summary>
	/// The output-file existence check comes before any stream is opened, so a refused overwrite
	/// leaves nothing to clean up. The input source is chosen in priority order: a caller stream,
	/// then inputPath, then the in-memory payload. The output follows the same order, ending with a
	/// MemoryOutputStream.
	/// </summary>
	private void SetupStreams()
	{
		// setup input/output
		if (outputStream == null && outputPath.xu() > 0) {
			// if no output stream and output file specified, check for file existence
			if (!overwriteOutput && BufferCipher.d(outputPath.xw())) {
				throw new ArchiveException(207, "OutputFile already exists and Overwrite is False.");
			}
		}
		// Ownership is recomputed on every call, so values left over from an earlier run never
		// decide what gets closed.
		ownsInput = ownsOutput = false;
		if (inputStream == null) {	
			ownsInput = true;
			if (inputPath.xu() > 0) {
				try {
					inputStream = new FileInputStream(inputPath.xw());
				} catch (System.IO.FileNotFoundException z) {
					throw new ArchiveException(305, "An I/O exception has occurred: " + ArchiveException.k(z));
				}
			} else {
				inputStream = new ByteSource(inputData.xg());
			}
		}
		else {
			// A caller stream is closed afterwards only when closeInputStream is set; in that case
			// the stream is also cleared and must be supplied again before the next call.
			ownsInput = closeInputStream;
		}
		if (outputStream == null) {
			ownsOutput = true;
			if (outputPath.xu() > 0) {
				try {
					outputStream = new ArchiveOutputStream(outputPath.xw());
				} catch (System.IO.FileNotFoundException ae) {
					// The input may already have been opened above, so it is closed before the
					// error propagates.
					CleanupStreams();
					throw new ArchiveException(306, "An I/O exception has occurred: " + ArchiveException.k(ae));
				} catch (System.Exception) {
					CleanupStreams();
					throw;
				}
			} else {
				outputStream = new MemoryOutputStream();
			}
		}
		else {
			ownsOutput = closeOutputStream;
		}
	}

	/// <summary>
	/// Closes only owned streams and nulls them, so the next operation opens fresh ones. A caller
	/// stream that is not owned stays assigned across calls.
	/// </summary>
	private void CleanupStreams()
	{
		// cleanup after encode
		try {
			if (ownsInput && inputStream != null) {
				inputStream.VF();
				inputStream = null;
			}
			if (ownsOutput && outputStream != null) {
				if (outputStream is MemoryOutputStream) {
					// The in-memory result is copied into outputData before the stream is closed.
					// GetSignature returns this copy, which after a verify or parse is the payload
					// rather than a signature.
					outputData.o(((MemoryOutputStream)outputStream).c());
				}
				outputStream.VF();
				outputStream = null;
			}
		} catch (IOException) {
			throw new ArchiveException(304, "Error writing data.");
		}
	}

	/// <summary>
	/// The signing input is the header plus the payload copied into Inbound. Inbound is cleared
	/// first so data from a previous run is not appended.
	/// </summary>
	private async System.Threading.Tasks.Task SignCoreAsync()
	{
		SetupStreams();
		try {
			jws.Inbound.xF();
			await CompactSerializer.CopyStreamAsync(inputStream, jws.Inbound);
			ComputeSignature(jws); // sets JWS parameters: alg and kid
			WriteSerialized(jws);
		} finally {
			CleanupStreams();
		}
	}

	/// <summary>
	/// The input is read completely as text before parsing. Parsing fills the hub that verification
	/// reads, and the payload is written out only after the signature has passed.
	/// </summary>
	private async System.Threading.Tasks.Task VerifyCoreAsync()
	{
		SetupStreams();
		try {
			ByteBuffer3 a = new ByteBuffer3();
			await CompactSerializer.CopyStreamAsync(inputStream, a);
			ParseSerialized(a.xw(), jws);
			await VerifySignatureAsync(jws);
			await WriteOutputAsync();
		} finally {
			CleanupStreams();
		}
	}

	/// <summary>
	/// Same path as verification, but the signature is not checked; the decoded payload is written
	/// out as is.
	/// </summary>
	private async System.Threading.Tasks.Task ParseCoreAsync()
	{
		SetupStreams();
		try {
			ByteBuffer3 a = new ByteBuffer3();
			await CompactSerializer.CopyStreamAsync(inputStream, a);
			ParseSerialized(a.xw(), jws);
			await WriteOutputAsync();
		} finally {
			CleanupStreams();
		}
	}

	/// <summary>
	/// The certificate and extra header parameters are placed into the header first, so they are
	/// part of the signed header. The first matching branch picks the method: HMAC with keyData, a
	/// key loaded from signingCert, or the certificate itself. In the I() case nothing is signed
	/// and Outbound is left as it is. Any other algorithm is rejected with 206.
	/// </summary>
	private void ComputeSignature(ChannelHub a) {
		a.Control.cw(signingCert);
		a.Control.cY(headerParams);
		if (a.Control.U()) {
			// hmac
			if (!(keyData.v() > 0)) {
				throw new ArchiveException(203, "Key must be specified.");
			}
			ByteBuffer2 key = new ByteBuffer2();
			// keyData and keyEncoding go through BufferCipher.b into a new buffer, and that
			// buffer's bytes are used as the HMAC key.
			BufferCipher.b(keyData, keyEncoding, key);
			SignHmac(key.m(), a);
		}
		else if (a.Control.o()) {
			EcKey cert = LoadKey(signingCert, false);
			if (cert.HasNoPrivateKey()) {
				throw new ArchiveException(205, "Certificate must be specified.");
			}
			SignWithKey(cert, a);
		}
		else if (a.Control.v()) {
			if (signingCert == null || !signingCert.kY()) {
				throw new ArchiveException(205, "Certificate must be specified.");
			}
			SignWithCertificate(signingCert, a);
		}
		else if (!a.Control.I()) {
			throw new ArchiveException(206, "Unsupported JWS algorithm.");
		}
	}

	/// <summary>
	/// The checks run in order: certificate chain, then algorithm policy, then signature. The first
	/// failure throws, and a signature that does not match throws 202.
	/// </summary>
	private async System.Threading.Tasks.Task VerifySignatureAsync(ChannelHub a)
	{
		bool verified = false;
		StringList chain = ((JoseHeader)a.Control).GetCertificateChain();
		// The chain is checked only when validation is enabled and the header carried
		// certificates; element 0 is treated as the certificate being checked.
		if (validateCertChain && chain.X() > 0) {
			CertificateRef cert = new CertificateRef(7, chain.p(0), "", "*");
			await JoseHeader.VerifyChainAsync(cert, chain, a.Control.T(), sslSecurityFlags);
		}
		// The header passes when its k() equals hashVariant. Otherwise AllowedSigningAlgorithms is
		// split on commas and the header's m() value must equal one entry; for example, "A,B"
		// yields the entries A and B.
		if (strictValidation) {
			bool allowed = a.Control.k() == hashVariant;
			if (!allowed && allowedAlgorithms.xu() > 0) {
				StringList names = new StringList();
				string[] parts = StringUtils.e(allowedAlgorithms.xw(), ",");
				for (int idx = 0; idx < parts.Length; idx++) {
					names.e(parts[idx]);
				}
				allowed = names.G(a.Control.m()) >= 0;
			}
			if (!allowed) {
				throw new ArchiveException(202, "Failed to verify signature: invalid Algorithm.");
			}
		}
		if (a.Control.U()) {
			// hmac
			if (!(keyData.v() > 0)) {
				throw new ArchiveException(203, "Key must be specified.");
			}
			ByteBuffer2 key = new ByteBuffer2();
			BufferCipher.b(keyData, keyEncoding, key);
			verified = VerifyHmac(key.m(), a);
		}
		else if (a.Control.o()) {
			// A certificate taken from the header's x5c also counts here, since parsing may have
			// set signingCert.
			if (!HasSigningCert()) {
				throw new ArchiveException(205, "Certificate (or SignerCert) must be specified.");
			}
			EcKey cert = LoadKey(signingCert, true);
			verified = VerifyWithKey(cert, a);
		}
		else if (a.Control.v()) {
			if (!HasSigningCert()) {
				throw new ArchiveException(205, "Certificate (or SignerCert) must be specified.");
			}
			verified = VerifyWithCertificate(signingCert, a);
		}
		else if (a.Control.I()) {
			// an unsigned value only verifies when no key or certificate was given to check it with
			verified = !(keyData.v() > 0) && !HasSigningCert();
		}
		else {
			throw new ArchiveException(206, "Unsupported JWS algorithm.");
		}
		if (!verified) {
			throw new ArchiveException(202, "Failed to verify signature.");
		}
	}

	/// <summary>
	/// Compact form joins the encoded header, payload and signature with dots, as
	/// "header.payload.signature". The JSON forms put the same three encoded parts under
	/// "protected", "payload" and "signature". The finished text is written to the output stream in
	/// a single call.
	/// </summary>
	private void WriteSerialized(ChannelHub a)
	{
		ByteBuffer3 output = new ByteBuffer3();
		if (serializationType == 0) {
			a.Control.co(output);
			output.I('.');
			BufferCipher.u(a.Inbound.xg(), 0, a.Inbound.xu(), output);
			output.I('.');
			BufferCipher.u(a.Outbound.xg(), 0, a.Outbound.xu(), output);
		}
		else if (serializationType == 2 || serializationType == 1) {
			ByteBuffer3 headerB64 = new ByteBuffer3();
			ByteBuffer3 sigB64    = new ByteBuffer3();
			ByteBuffer3 payloadB64 = new ByteBuffer3();

			a.Control.co(headerB64);
			BufferCipher.u(a.Outbound.xg(), 0, a.Outbound.xu(), sigB64);
			BufferCipher.u(a.Inbound.xg(), 0, a.Inbound.xu(), payloadB64);

			JsonWriter json = new JsonWriter(null, new Object());
			json.WriteStartObject();
			json.WritePropertyAndToken("payload", payloadB64.xw(), 2);

			// In the general form, the signature object is built as its own JSON text and inserted
			// whole as the "signatures" value.
			if (serializationType == 1) {
				JsonWriter sigJ = new JsonWriter(null, new Object());
				sigJ.WriteStartArray();
				sigJ.WriteStartObject();
				sigJ.WritePropertyAndToken("protected", headerB64.xw(), 2);
				sigJ.WritePropertyAndToken("signature", sigB64.xw(), 2);
				sigJ.WriteEndObject();
				sigJ.WriteEndArray();
				json.WritePropertyAndToken("signatures", sigJ.GetOutput(), 6);
			}
			else {
				json.WritePropertyAndToken("protected", headerB64.xw(), 2);
				json.WritePropertyAndToken("signature", sigB64.xw(), 2);
			}
			json.WriteEndObject();
			output.k(json.GetOutput());
		}
		else {
			throw new ArchiveException(206, "JSON Serialization is not supported.");
		}
		try {
			outputStream.A(output.xg(), 0, output.xu());
		} catch (IOException e) {
			throw new ArchiveException(e, 208, "Error writing data.");
		}
	}

	/// <summary>
	/// Input with two or three dot-separated segments is treated as compact; two segments means
	/// there is no signature and Outbound is left untouched. Any other input is parsed as JSON. A
	/// top-level "signature" selects the flat form; otherwise "signatures" selects the general
	/// form, and only its first entry is read.
	/// </summary>
	private void ParseSerialized(string a, ChannelHub i) {
		// Throws 201 when r(a) is not positive.
		if (((Constants)(this)).r(a) <= 0) {
			throw new ArchiveException(201, "Invalid serialized JWS value.");
		}
		// try compact
		StringList sa = new StringList();
		CompactSerializer.ParseSegments(a, sa);
		if (sa.X() == 2 || sa.X() == 3) {
			// compact serialization
			serializationType = 0;
			ProcessHeaderParams(sa.p(0), i.Control);
			i.Inbound.xF();
			BufferCipher.g(sa.p(1), i.Inbound);
			if (sa.X() == 3) {
				i.Outbound.xF();
				BufferCipher.g(sa.p(2), i.Outbound);
			}
		} else {
			JsonWriter json = new JsonWriter(this, this);
			ResultChecker.H<string>(json.M("StringProcessingOptions=1")); // skip JSON conversions, use byte arrays
			json.SetBuildDom(true);
			json.SetInputText(a);
			try {
				json.ProcessInput();
			} catch (ArchiveException ) {
				throw new ArchiveException(201, "Invalid serialized JWS value.");
			}
			bool signature;
			bool signatures;
			signature = false;
			signatures = false;
			signature = json.IsValidToken("/json/signature");
			signatures = json.IsValidToken("/json/signatures");
			if (signature || signatures) {
				serializationType = signature ? 2 : 1;
				// payload is common
				json.SetPath("/json/payload");
				i.Inbound.xF();
				BufferCipher.q(json.GetRecordEnd(), i.Inbound);
				json.SetPath(signature ? "/json/signature" : "/json/signatures/[1]/signature");
				i.Outbound.xF();
				BufferCipher.q(json.GetRecordEnd(), i.Outbound);

				bool h;
				h = false;
				// A JSON value without a "protected" member keeps whatever header state the hub
				// already holds.
				h = json.IsValidToken(signature ? "/json/protected" : "/json/signatures/[1]/protected");
				if (h) {
					ProcessHeaderParams(json.GetRecordEnd(), i.Control);
				}
			} else {
				throw new ArchiveException(206, "JSON deserialize is not supported.");
			}
		}
	}

	/// <summary>
	/// Decodes the header segment and walks its top-level members by index, /json/[1], /json/[2]
	/// and so on, moving with the relative path "../[n]" until no member exists. Each member is
	/// recorded with its depth, raised as an event and routed by name into the header reader;
	/// unknown names go to p(). An alg value that the reader flags after assignment throws 206.
	/// </summary>
	private void ProcessHeaderParams(string a, IJoseHeaderReader i) {
		ByteBuffer3 paramsJ = new ByteBuffer3(); // base64url
		// Parsed parameters replace any added through AddHeaderParam, so GetParsedHeaders reflects
		// only the last parsed header.
		headerParams.Clear();
		i.iL();
		i.cB(a);
		BufferCipher.g(a, paramsJ); // paramsJ = a 'decoded'
		int idx = 1;
		ByteBuffer3 pa = new ByteBuffer3();
		JsonWriter json = new JsonWriter(null, new Object());
		json.SetInputText(paramsJ.xw());
		json.SetBuildDom(true);
		json.SetStringProcessing(3); // convert numbers to strings
		json.SetShowXText(true); // convert booleans to strings
		json.ProcessInput();
		pa.v("/json/[1]"); // json array
		bool h = json.IsValidToken(pa.xw());
		while (h) {
			ByteBuffer3 key = new ByteBuffer3();
			key.v(json.GetCurrentText());
			String eq = json.GetRecordEnd();
			int X = json.GetDepth();
			JoseHeader.AddHeader(headerParams, key.xw(), eq, X);
			RaiseHeaderParam(key.xw(), eq, X);
			if (key.Q("alg")) {
				i.a(eq);
				if (i.b()) {
					ByteBuffer3 errB = new ByteBuffer3();
					errB.k("Unsupported algorithm ");
					errB.k(eq);
					throw new ArchiveException(206, errB.xw());
				}
			}
			else if (key.Q("cty")) {
				i.c(eq);
			}
			else if (key.Q("crit")) {
				i.Y(eq);
			}
			else if (key.Q("jwk")) {
				i.o(eq);
			}
			else if (key.Q("jku")) {
				i.v(eq);
			}
			else if (key.Q("kid")) {
				i.m(eq);
			}
			else if (key.Q("typ")) {
				i.G(eq);
			}
			else if (key.Q("x5c")) {
				i.cv(json);
				i.r(eq);
				StringList arr = ((JoseHeader)(i)).GetCertificateChain();
		        string cert = arr.p(0);
		        // Only the first chain certificate is used, and never over a certificate the
		        // caller already set.
		        if (signingCert == null && ((Constants)(this)).r(cert) > 0) {
		        	signingCert = new CertificateRef(7, cert, "", "*"); // cert in DER format
		        }
			}
			else if (key.Q("x5t")) {
				((JoseHeader)(i)).AddX5t(eq);
			}
			else if (key.Q("x5t#S256")) {
				i.Q(eq);
			}
			else if (key.Q("x5u")) {
				i.X(eq);
			}
			else {
				i.p(key.xw(), eq, X);
			}
			idx++;
			pa.v("../[");
			pa.U(idx); //array index
			pa.I(']');
			h = json.IsValidToken(pa.xw());
		}
		// Raised once after all members are read, so listeners see the final header values.
		RaiseSignerInfo(i.S(), i.m());
	}

	/// <summary>
	/// Writes the decoded payload in Inbound, not the serialized value.
	/// </summary>
	private async System.Threading.Tasks.Task WriteOutputAsync()
	{
		try {
			await outputStream.BR(jws.Inbound.xg(), 0, jws.Inbound.xu());
		} catch (IOException e) {
			throw new ArchiveException(e, 208, "Error writing data.");
		}
	}

	private bool HasSigningCert() {
		return signingCert != null;
	}

	private System.Threading.Tasks.Task<string> BaseProcessPropertyAsync(PropertyRequest a) => base.M(a);

	// HMAC
	private static void BuildSigningInput(ChannelHub a, ByteBuffer3 i) {
		a.Control.co(i);
		i.I('.');
		BufferCipher.u(a.Inbound.xg(), 0, a.Inbound.xu(), i);
	}

	private static byte[] ComputeHmac(ChannelHub a, byte[] i) {
		ByteBuffer3 sign = new ByteBuffer3();
		BuildSigningInput(a, sign);
		int _hmacType = a.Control.k();
		HmacProcessor hmac = new HmacProcessor(null, new Object());
		// Any k() other than 0 or 1 falls to the last branch.
		if (_hmacType == 0) {
			hmac.d(13); // sha256
		}
		else if (_hmacType == 1) {
			hmac.d(14); // sha384
		}
		else {
			hmac.d(15); // sha512
		}
		hmac.I(false);
		hmac.p(i);
		return hmac.c(sign.xg(), true);
	}

	/// <summary>
	/// The key must be at least as long as the hash output. For example, k() = 1 gives 384 bits, so
	/// the key needs 384/8 = 48 bytes, and a 32-byte key throws 204. The computed value replaces
	/// the contents of Outbound.
	/// </summary>
	private static void SignHmac(byte[] a, ChannelHub i) {
		int _hmacType = i.Control.k();
		int minlen;
		if (_hmacType == 0) {
			minlen = 256;
		}
		else if(_hmacType == 1) {
			minlen = 384;
		}
		else {
			minlen = 512;
		}
		if (a.Length < minlen/8) {
			ByteBuffer3 errMsg = new ByteBuffer3();
			errMsg.k("The Key length must be at least ");
			errMsg.U(minlen);
			errMsg.k(" bits.");
			throw new ArchiveException(204, errMsg.xw());
		}
		byte[] sigDER = ComputeHmac(i, a);
		i.Outbound.o(sigDER);
	}

	/// <summary>
	/// Critical-header validation runs first; a failure returns false, which the caller reports as
	/// 202.
	/// </summary>
	private static bool VerifyHmac(byte[] a, ChannelHub i) {
		if (!((JoseHeader)(i.Control)).ValidateCriticalHeaders()) {
			return false;
		}
		byte[] sigDER = ComputeHmac(i, a);
		return i.Outbound.p(sigDER);
	}

	/// <summary>
	/// Only the six listed algorithm indices are accepted; each one sets whether PSS padding is
	/// used and which hash applies, and any other index throws 206.
	/// </summary>
	private static void ConfigureCryptoProcessor(CryptoProcessor a, int i) {
		a.SetUseEncoding(false);
		// set padding
		if (i == 3) {
			// PKCS15v15SHA256
			a.SetUsePss(false);
			a.SetHashAlgorithmId(2); //SHA256
		}
		else if (i == 4) {
			// PKCS15v15SHA384
			a.SetUsePss(false);
			a.SetHashAlgorithmId(3); //SHA384
		}
		else if (i == 5) {
			// PKCS15v15SHA512
			a.SetUsePss(false);
			a.SetHashAlgorithmId(4); //SHA512
		}
		else if (i == 9) {
			// PSSPSHA256
			a.SetUsePss(true);
			a.SetHashAlgorithmId(2); //SHA256
		}
		else if (i == 10) {
			// PSSPSHA384
			a.SetUsePss(true);
			a.SetHashAlgorithmId(3); //SHA384
		}
		else if (i == 11) {
			// PSSPSHA512
			a.SetUsePss(true);
			a.SetHashAlgorithmId(4); //SHA512
		}
		else {
			// should not happen
			throw new ArchiveException(206, "Unsupported Algorithm. Should not happen.");
		}
	}

	/// <summary>
	/// The private key comes from the certificate itself, and the resulting signature value becomes
	/// the contents of Outbound.
	/// </summary>
	private static void SignWithCertificate(CertificateRef a, ChannelHub i) {
		ByteBuffer3 sign = new ByteBuffer3();
		BuildSigningInput(i, sign);

		CryptoProcessor ls = new CryptoProcessor(null, new Object());
		ls.SetPrivateKey(a);
		ConfigureCryptoProcessor(ls, i.Control.k());
		ls.SetDataBuffer(sign.xg());
		ls.ComputeSignature();

		i.Outbound.o(ls.GetSignatureValue());
	}

	private static bool VerifyWithCertificate(CertificateRef a, ChannelHub i) {
		if (!((JoseHeader)(i.Control)).ValidateCriticalHeaders()) {
			return false;
		}
		ByteBuffer3 sign = new ByteBuffer3();
		BuildSigningInput(i, sign);
		CryptoProcessor ls = new CryptoProcessor(null, new Object());
		ls.SetSignerCertificate(a);
		ConfigureCryptoProcessor(ls, i.Control.k());
		ls.SetDataBuffer(sign.xg());
		ls.SetSignatureValue(i.Outbound.xg());
		return ls.VerifyData();
	}
	
	/// <summary>
	/// When i is false a private key is required. Load failures are rethrown as 205, so callers see
	/// a single certificate error.
	/// </summary>
	private static EcKey LoadKey(CertificateRef a, bool i) {
		EcKey cert = null;
		try {
			cert = CompactSerializer.CreateKeyResult(a);
		} catch(ArchiveException) {
			throw new ArchiveException(205, "Missing or invalid certificate.");
		}
		if (!i && cert.HasNoPrivateKey()) {
			throw new ArchiveException(205, "Certificate must have private key.");
		}
		return cert;
	}

	/// <summary>
	/// Index 12 uses the same SHA256 setting as 6; any index other than 6, 7, 8 or 12 throws 206.
	/// </summary>
	private static void ConfigureKeyTransform(AsymmetricCryptoTransform a, int i) {
		a.SetUseBase64(false);
		if (i == 6) {
			a.SetHashAlgorithmIndex(2); //SHA256
		}
		else if (i == 7) {
			a.SetHashAlgorithmIndex(3); //SHA384
		}
		else if (i == 8) {
			a.SetHashAlgorithmIndex(4); //SHA512
		}
		else if (i == 12) {
			a.SetHashAlgorithmIndex(2); //SHA256
		}
		else {
			// should not happen
			throw new ArchiveException(206, "Unsupported Algorithm. Should not happen.");
		}
	}

	private static void SignWithKey(EcKey a, ChannelHub i) {
		ByteBuffer3 sign = new ByteBuffer3();
		BuildSigningInput(i, sign);

		AsymmetricCryptoTransform ls = new AsymmetricCryptoTransform(null, new Object());
		ConfigureKeyTransform(ls, i.Control.k());
		ls.SetKey(a);
		ls.SetInputBytes(sign.xg());
		ls.Process();

		i.Outbound.o(ls.GetSignature());
	}

	private static bool VerifyWithKey(EcKey a, ChannelHub i) {
		if (!((JoseHeader)(i.Control)).ValidateCriticalHeaders()) {
			return false;
		}
		ByteBuffer3 sign = new ByteBuffer3();
		BuildSigningInput(i, sign);
		AsymmetricCryptoTransform ls = new AsymmetricCryptoTransform(null, new Object());
		ConfigureKeyTransform(ls, i.Control.k());
		ls.SetSignerKey(a);
		ls.SetInputBytes(sign.xg());
		ls.SetSignature(i.Outbound.xg());
		return ls.Verify();
	}

	public override void FireError(int a, String i)
	{
        if (eventListener != null)
        {
            eventListener.FireError(a, i);
        }
    }

	public void RaiseSignerInfo(String a, String i)
	{
        if (eventListener != null)
        {
            eventListener.FireSignerInfo(a, i);
        }
    }

	public void RaiseHeaderParam(String a, String i, int l)
	{
        if (eventListener != null)
        {
            eventListener.FireHeaderParam(a, i, l);
        }
    }

	/// <summary>
	/// Each property name is handled in one of two ways. When a.b() is true, the current value is
	/// returned as a string. Otherwise the value is stored and "" is returned. RawHeader has no set
	/// branch, so setting it falls through to the base handler. AddRootCertificate can only be set,
	/// never read. Names not matched here go to the base handler.
	/// </summary>
	protected internal override async System.Threading.Tasks.Task<String> M(PropertyRequest a)
	{
		String s;
		{
			if (a.p("SerializationType")) { if (a.b()) { s = Convert.ToString(this.serializationType); return s; } else{ this.serializationType = a.o(); return ""; } }
			if (a.p("StrictValidation")) { if (a.b()) { s = Convert.ToString(this.strictValidation); return s; } else{ this.strictValidation = a.c(); return ""; } }

			if (a.p("AllowedSigningAlgorithms")) { if (a.b()) { s = this.allowedAlgorithms.xw(); return s; } else{ this.allowedAlgorithms.v(a.H()); return ""; } }
			if (a.p("ValidateCertChain")) { if (a.b()) { s = Convert.ToString(GetValidateCertChain()); return s; } else{ this.SetValidateCertChain(a.c()); return ""; } }

			if (a.p("RawHeader")) { if (a.b()) { s = Convert.ToString(this.jws.Control); return s; } }

			if (a.p("CloseInputStreamAfterProcess")) { if (a.b()) { s = Convert.ToString(this.closeInputStream); return s; } else{ this.closeInputStream = a.c(); return ""; } }
			if (a.p("CloseOutputStreamAfterProcess")) { if (a.b()) { s = Convert.ToString(this.closeOutputStream); return s; } else{ this.closeOutputStream = a.c(); return ""; } }

			if (a.p("KeyEncoding")) { if (a.b()) { s = Convert.ToString(this.keyEncoding); return s; } else{ this.keyEncoding = a.o(); return ""; } }
			// Reads go through GetSecurityFlags but writes go straight to the field; the value is
			// later passed to chain verification.
			if (a.p("SSLSecurityFlags")) { if (a.b()) { s = Convert.ToString(this.GetSecurityFlags()); return s; } else{ this.sslSecurityFlags = a.o(); return ""; } }

			// write-only
			if (!a.b() && a.p("AddRootCertificate")) { this.AddRootCertificate(a.H()); return ""; }

			if (a.p("IssuerCerts")) { if (a.b()) { s = this.GetIssuerCerts(); return s; } else{ this.SetIssuerCerts(a.H()); return ""; } }

			if (a.p("IncludeCertificateFormat")) { if (a.b()) { s = Convert.ToString(this.GetCertificateFormat()); return s; } else{ this.SetCertificateFormat(a.o()); return ""; } }

			// Any name not handled above, including writes to read-only names, is passed to the
			// base implementation.
			s = await BaseProcessPropertyAsync(a);
			return s;
		}
	}

}//class

} //namespace
#pragma warning restore 1591
