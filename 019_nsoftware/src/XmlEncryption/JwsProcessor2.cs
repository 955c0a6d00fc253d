/*
 * Signs and verifies JSON Web Signatures. JwsProcessor2 takes input from a caller stream, a file
 * or a byte array. It signs that input with an HMAC key, an ECDSA key or an RSA certificate and
 * writes compact, flattened or general JSON serialization; or it parses such a serialization,
 * checks it and writes back the payload. One SigningState carries the header, payload and
 * signature through each call. When parsing, JwsHeader keeps the received header text so
 * signatures are checked over the exact encoded bytes. Every public operation runs OpenStreams,
 * then the work, then CloseStreams in a finally block; JwsUtils supplies the reading, splitting
 * and key-loading helpers.
 */
using System;
using System.IO;
using System.Text;

namespace XmlEncryption {
/// <summary>
/// Holds the working data of one operation: Header is the configured or parsed header, Payload the
/// raw decoded payload bytes and Signature the raw signature bytes. The processor owns one instance
/// and reuses it across calls, so Reset clears all three together.
/// </summary>
internal sealed class SigningState {
	public JwsSignatureHeader Header = new JwsSignatureHeader();
	public ByteBuffer Payload = new ByteBuffer();
	public ByteBuffer Signature = new ByteBuffer();
	
	internal static byte[] SharedBuffer;

	public void Reset() {
		Header.Reset();
		Payload.Clear();
		Signature.Clear();
	}
}

internal sealed class JwsProcessor2 : CharsetProvider {

 //properties
  //----------

	private bool overwrite;
	public void SetInputBytes(byte[] i) { inputBytes.SetBytes(i); }
	public byte[] GetInputBytes() { return inputBytes.GetBytes(); }
	public string GetInputFile() { return inputFile.GetString(); }
	public void SetInputFile(string i) { inputFile.SetString(i); }
	public string GetOutputFile() { return outputFile.GetString(); }
	public void SetOutputFile(string i) { outputFile.SetString(i); }
	public byte[] GetOutputBytes() { return outputBytes.GetBytes(); }
	/// <summary>
	/// These accessors read and write the header's kid value.
	/// </summary>
	public string GetHeader() { return state.Header.GetKeyId(); }
	public void SetHeader(string i) { state.Header.SetKeyId(i); }
	public int GetAlgorithm() { return state.Header.GetAlgorithm(); }
	private int algorithm;
	/// <summary>
	/// The value is kept here, for IsAlgorithmAllowed to compare against a parsed header, and also
	/// in the header used for signing.
	/// </summary>
	public void SetAlgorithm(int i) { algorithm = i; state.Header.SetAlgorithm(i); }
	public void SetCertificateFormat(int i) { state.Header.SetCertificateFormat(i); }
	public int GetCertificateFormat() { return state.Header.GetCertificateFormat(); }
	public void AddIssuerCert(string i) { state.Header.AddIssuerCert(i); }
	public string GetIssuerCerts() { return state.Header.GetIssuerCerts(); }
	public byte[] GetKey() { return key.GetBytes(); }
	public void SetKey(byte[] i) { key.SetBytes(i); }
	public bool GetOverwrite() { return overwrite; }
	public void SetOverwrite(bool i) { overwrite = i; }
	/// <summary>
	/// These two settings only govern streams the caller supplied; streams that OpenStreams creates
	/// from files or byte arrays are marked for closing in every case.
	/// </summary>
	private bool closeInputStream;
	private bool closeOutputStream;
	private int serializationType;
	private int keyEncoding;
	public int GetSslSecurityFlags() { return sslSecurityFlags; }

	public bool GetValidateCertChain() { return validateCertChain; }
	public void SetValidateCertChain(bool i) { validateCertChain = i; }
	public AttributeList GetHeaders() { return headers; }
	/// <summary>
	/// Root certificates go into the header's signing list, which Verify passes as trusted roots to
	/// VerifyCertificateChain.
	/// </summary>
	public void AddRootCertificate(string i) { state.Header.AddHeaderCertificate(i); }
	public void SetCertificate(CertificateHandle i) { certificate = i; }
	public CertificateHandle GetCertificate() { return certificate; }

  //methods
  //-------

	public JwsProcessor2(object i, object j) : base(j) {
		// Events are raised only when the first argument implements IHeaderEvents; otherwise
		// Listener stays null and the Notify and FireError methods do nothing.
		if (i is IHeaderEvents) {
			Listener = (IHeaderEvents) i;
		}
		// ResetState clears buffers and the SigningState but not the settings assigned below,
		// which keep their values across Reset.
		ResetState();
		serializationType = 0;
		keyEncoding = 0;
		sslSecurityFlags = 16;
		closeInputStream = true;
		closeOutputStream = true;
		strictValidation = false;
		validateCertChain = true;
		allowedAlgorithms.Clear();
	}

	public void Reset() { ResetState(); }

	public void SignCompact() { DoSign(); }

	public void VerifyCompact() { DoVerify(); }

	public void AddHeader(string i, string j, int y) { JwsHeader.AddHeaderParam(headers, i, j, y); }

	public void VerifyGeneral() { DoParse(); }

	public void SetInputStream(StreamAdapter i) { inputStream = i; }

	public void SetOutputStream(StreamAdapter i) { outputStream = i; }

	/// <summary>
	/// On a get, each named setting returns its current value as text; on a set, it stores the
	/// parsed value and then returns an empty string. Names not matched here are passed to the base
	/// class.
	/// </summary>
	protected internal override string GetOrSetSetting(ConfigReader i) {
		if (i.Matches("SerializationType")) {
			if (i.IsGet()) {
				return serializationType.ToString();
			} else {
				// SerializationType selects the WriteSerialized format (0 compact, 1 general JSON,
				// 2 flattened JSON; any other value throws when signing). ParseSerialized
				// overwrites it to match the last input it parsed.
				serializationType = i.GetIntValue();
			}
		} else if (i.Matches("StrictValidation")) {
			if (i.IsGet()) {
				return strictValidation.ToString();
			} else {
				strictValidation = i.GetBoolValue();
			}
		} else if (i.Matches("AllowedSigningAlgorithms")) {
			if (i.IsGet()) {
				return allowedAlgorithms.GetString();
			} else {
				allowedAlgorithms.SetString(i.GetValue());
			}
		} else if (i.Matches("ValidateCertChain")) {
			if (i.IsGet()) {
				return GetValidateCertChain().ToString();
			} else {
				SetValidateCertChain(i.GetBoolValue());
			}
		} else if (i.Matches("RawHeader") && i.IsGet()) {
			return state.Header.ToString();
		} else if (i.Matches("CloseInputStreamAfterProcess")) { 		if (i.IsGet()) return closeInputStream.ToString();		else closeInputStream = i.GetBoolValue();
    	} else if (i.Matches("CloseOutputStreamAfterProcess")) { 		if (i.IsGet()) return closeOutputStream.ToString();		else closeOutputStream = i.GetBoolValue();
    	} else if (i.Matches("KeyEncoding")) { 		if (i.IsGet()) return keyEncoding.ToString();		else keyEncoding = i.GetIntValue();
    	} else if (i.Matches("SSLSecurityFlags")) { 		if (i.IsGet()) return GetSslSecurityFlags().ToString();		else sslSecurityFlags = i.GetIntValue();
		} else if (!i.IsGet() && i.Matches("AddRootCertificate")) {
			AddRootCertificate(i.GetValue());
		} else if (i.Matches("IssuerCerts")) {
			if (i.IsGet()) {
				return GetIssuerCerts();
			} else {
				AddIssuerCert(i.GetValue());
			}
		} else if (i.Matches("IncludeCertificateFormat")) {
			if (i.IsGet()) {
				return GetCertificateFormat().ToString();
			} else {
				SetCertificateFormat(i.GetIntValue());
			}
		} else {
    		return base.GetOrSetSetting(i);
    	}
		
		return "";
	}

	int sslSecurityFlags;
	bool validateCertChain;
	bool strictValidation;

	protected internal IHeaderEvents Listener = null;

	private AttributeList headers = new AttributeList();

	/// <summary>
	/// Shared by DoSign, DoVerify and DoParse: Sign and ParseHeader write into it, and WritePayload
	/// reads its payload.
	/// </summary>
	private SigningState state = new SigningState();

	private ByteBuffer inputBytes = new ByteBuffer();
	private ByteBuffer outputBytes = new ByteBuffer();
	private ByteBuffer inputFile = new ByteBuffer();
	private ByteBuffer outputFile = new ByteBuffer();
	private ByteBuffer allowedAlgorithms = new ByteBuffer();
	private ByteBuffer2 key = new ByteBuffer2();
	private CertificateHandle certificate = null;

	/// <summary>
	/// OpenStreams decides these per call and CloseStreams reads them; they say whether the current
	/// streams belong to this call and must be closed.
	/// </summary>
	private bool closeInput = false;
	private bool closeOutput = false;
	/// <summary>
	/// A stream that was not closed stays assigned after the call, so a caller-supplied stream
	/// remains in use for the next operation.
	/// </summary>
	private StreamAdapter inputStream = null;
	private StreamAdapter outputStream = null;

	/// <summary>
	/// Clears per-message data and inputs, including the key and certificate, but leaves settings
	/// such as serializationType, strictValidation and the allowed-algorithm list untouched.
	/// </summary>
	private void ResetState() {
		inputBytes.Clear();
		outputBytes.Clear();
		inputFile.Clear();
		outputFile.Clear();
		state.Reset();
		key.Clear();
		headers.Clear();
		algorithm = 0;
		overwrite = false;
		closeInput = false;
		closeOutput = false;
		certificate = null;
	}

	/// <summary>
	/// Input is chosen by precedence: a caller stream, else InputFile, else InputBytes (possibly
	/// empty). Output follows the same order: a caller stream, else OutputFile, else an in-memory
	/// stream whose content is later copied into OutputBytes.
	/// </summary>
	private void OpenStreams() {
		// The existence check runs before any stream is opened, so a refusal leaves nothing to
		// clean up; it applies only when output would go to a file.
		if (outputStream == null && outputFile.Length() > 0 && !overwrite) {
			if (Base64Codec.FileExists(outputFile.GetString())) {
		    	throw new EngineException(207, "OutputFile already exists and Overwrite is False.");
			}
		}
		
		// The flags are reset first so values left by an earlier call cannot close streams this
		// call did not open.
		closeInput = closeOutput = false;
		
		if (inputStream == null) {
			closeInput = true;
			if (inputFile.Length() > 0) {
		    	try {
					inputStream = new FileReadStream(inputFile.GetString());
		    	} catch (FileNotFoundException e) {
		      		throw new EngineException(305, "An I/O exception has occurred: " + EngineException.GetMessage(e));
		    	}
			} else {
				inputStream = new MemoryReadStream(inputBytes.GetBytes());
			}
		} else {
			closeInput = closeInputStream;
		}
		
		if (outputStream == null) {
			closeOutput = true;
			if (outputFile.Length() > 0) {
		    	try {
					outputStream = new FileWriteStream(outputFile.GetString());
		    	} catch (FileNotFoundException e) {
		      		// The input stream may already be open here, so it is closed before the error
		      		// propagates.
		      		CloseStreams();
		      		throw new EngineException(306, "An I/O exception has occurred: " + EngineException.GetMessage(e));
		    	}
			} else {
				outputStream = new MemoryWriteStream();
			}
		} else {
			closeOutput = closeOutputStream;
		}
	}

	/// <summary>
	/// Closes only what OpenStreams marked, and nulls each closed stream so the next call reopens
	/// from the configured source.
	/// </summary>
	private void CloseStreams() {
		try {
			if (closeInput && inputStream != null) {
				inputStream.Close();
				inputStream = null;
			}
			
			if (closeOutput && outputStream != null) {
				// The in-memory result is copied out before Close so GetOutputBytes can return it
				// afterwards.
				if ((object) outputStream is MemoryWriteStream) {
					outputBytes.SetBytes(((MemoryWriteStream) (object) outputStream).ToArray());
				}
				outputStream.Close();
				outputStream = null;
			}
		} catch (IOException e) {
			throw new EngineException(304, "Error writing data.");
		}
	}

	/// <summary>
	/// The whole input becomes the payload; signing and serialization follow, and CloseStreams runs
	/// even if either step throws.
	/// </summary>
	private void DoSign() {
		OpenStreams();
		
		try {
			// Only Payload is cleared here; the header keeps the algorithm, key id and other
			// values set through the properties.
			state.Payload.Clear();
			JwsUtils.ReadAllBytes(inputStream, state.Payload);
			Sign(state);
			WriteSerialized(state);
		} finally {
			CloseStreams();
		}
	}

	/// <summary>
	/// WritePayload runs only after Verify returns, and Verify throws on any failure, so on this
	/// path the payload reaches the output only after a successful check.
	/// </summary>
	private void DoVerify() {
		OpenStreams();
		
		try {
			ByteBuffer put = new ByteBuffer();
			JwsUtils.ReadAllBytes(inputStream, put);
			// The whole input is treated as text; ParseSerialized fills state and also sets
			// serializationType to match the format it found.
			ParseSerialized(put.GetString(), state);
			Verify(state);
			WritePayload();			
		} finally {
			CloseStreams();
		}
	}

	/// <summary>
	/// Works like DoVerify without the Verify step: the payload is decoded and written, but the
	/// signature is not checked.
	/// </summary>
	private void DoParse() {
		OpenStreams();
		
		try {
			ByteBuffer put = new ByteBuffer();
			JwsUtils.ReadAllBytes(inputStream, put);
			ParseSerialized(put.GetString(), state);
			WritePayload();			
		} finally {
			CloseStreams();
		}
	}

	/// <summary>
	/// Picks the signing primitive from the header's algorithm family. The certificate and custom
	/// header parameters are copied into the header first so that WriteHeaderTo includes them in
	/// the signed header.
	/// </summary>
	private void Sign(SigningState put) {
		put.Header.SetCertificate(certificate);
		put.Header.SetHeaderParams(headers);
		if (put.Header.IsHmacAlgorithm()) {
			if (!(key.Length() > 0)) {
				throw new EngineException(203, "Key must be specified.");
            }
            ByteBuffer2 kb = new ByteBuffer2();
            // The key is decoded according to the KeyEncoding setting, so the length SignHmac
            // checks is that of the decoded bytes.
            Base64Codec.DecodeKey(key, keyEncoding, kb);
			SignHmac(kb.GetBytes(), put);
		} else if (put.Header.IsEcdsaAlgorithm()) {
			// LoadKey rejects a missing or unreadable certificate and, in signing mode, a
			// public-only key.
			KeyContainer2 cert = LoadKey(certificate, false);
            if (cert.IsPublicOnly())
            {
				throw new EngineException(205, "Certificate must be specified.");
            }
            SignEcdsa(cert, put);
		} else if (put.Header.IsRsaAlgorithm()) {
			if (certificate == null || !certificate.HasPrivateKey()) {
				throw new EngineException(205, "Certificate must be specified.");
			}
			SignRsa(certificate, put);			
		} else if (put.Header.IsNoneAlgorithm()) {
			// For the unsigned algorithm nothing is computed and no signature bytes are produced
			// here.
			return;
		} else {
			throw new EngineException(206, "Unsupported JWS algorithm.");
		}
	}

	/// <summary>
	/// Checks run in a fixed order: the certificate chain from the header's x5c, then the
	/// allowed-algorithm rule when StrictValidation is on, then the signature itself. Any failure
	/// throws, so a normal return means success.
	/// </summary>
	private void Verify(SigningState put) {
		bool result = false;
		
		StringList tmpl = put.Header.GetCustomParams();
		// The chain is validated only when x5c gave at least one entry. Its first entry becomes
		// the end certificate, and the roots added through AddRootCertificate act as trust
		// anchors.
		if (validateCertChain && tmpl.GetCount() > 0) {
			CertificateHandle tcert = new CertificateHandle(7, tmpl.Get(0), "", "*");
			JwsHeader.VerifyCertificateChain(tcert, tmpl, ((JwsHeader) put.Header).GetSigningHeaders(), sslSecurityFlags);
		}
		
		if (strictValidation) {
			bool validAlg = IsAlgorithmAllowed(put);
			if (!validAlg) {
				throw new EngineException(202, "Failed to verify signature: invalid Algorithm.");
			}
		}
		
		if (put.Header.IsHmacAlgorithm()) {
			if (!(key.Length() > 0)) {
				throw new EngineException(203, "Key must be specified.");
            }
            ByteBuffer2 kb = new ByteBuffer2();
            Base64Codec.DecodeKey(key, keyEncoding, kb);
			result = VerifyHmac(kb.GetBytes(), put);
		} else if (put.Header.IsEcdsaAlgorithm()) {
			// The certificate may have been set by the caller or taken from the first x5c entry
			// during ParseHeader.
			if (!HasCertificate()) {
				throw new EngineException(205, "Certificate (or SignerCert) must be specified.");
            }
			// Passing true allows a public-only key, since verification needs no private part.
			KeyContainer2 cert = LoadKey(certificate, true);
			result = VerifyEcdsa(cert, put);
		} else if (put.Header.IsRsaAlgorithm()) {
			if (!HasCertificate()) {
				throw new EngineException(205, "Certificate (or SignerCert) must be specified.");
            }
			result = VerifyRsa(certificate, put);
		} else if (put.Header.IsNoneAlgorithm()) {
			// An unsigned token passes only if its algorithm equals the configured Algorithm or is
			// named in AllowedSigningAlgorithms, whatever StrictValidation says.
			result = IsAlgorithmAllowed(put);
		} else {
			throw new EngineException(206, "Unsupported JWS algorithm.");
		}
		
		if (!result) {
			throw new EngineException(202, "Failed to verify signature.");
		}
	}

	/// <summary>
	/// If Algorithm was set to the same id the header parsed to, this returns true without reading
	/// the list. Otherwise a list such as "ES256,RS256" is split on commas, and the header's alg
	/// name must be found among the entries.
	/// </summary>
	private bool IsAlgorithmAllowed(SigningState put) {
		bool validAlg = put.Header.GetAlgorithm() == algorithm;
		if (!validAlg && allowedAlgorithms.Length() > 0) {
			StringList algList = new StringList();
			String[] algs = ByteArrayHelper.Split(allowedAlgorithms.GetString(), ",");
			for (int i = 0; i < algs.Length; i++) { algList.Add(algs[i]); }
			validAlg = algList.IndexOf(put.Header.GetAlgorithmName()) >= 0;
		}
		return validAlg;
	}

	/// <summary>
	/// Builds the output in the format chosen by serializationType and writes it in one call.
	/// Payload and signature are base64url-encoded here, while WriteHeaderTo supplies the header
	/// already encoded.
	/// </summary>
	private void WriteSerialized(SigningState put) {
		ByteBuffer val = new ByteBuffer();
		
		if (serializationType == 0) {
			// WriteHeaderTo may replace the buffer's content, so it runs first on the empty
			// buffer, before the dots and the other segments are appended.
			put.Header.WriteHeaderTo(val);
			val.Append('.');
			Base64Codec.EncodeUrl(put.Payload.GetBytes(), 0, put.Payload.Length(), val);
			val.Append('.');
			Base64Codec.EncodeUrl(put.Signature.GetBytes(), 0, put.Signature.Length(), val);
		} else if (serializationType == 2 || serializationType == 1) {
			ByteBuffer ph = new ByteBuffer();
			ByteBuffer sig = new ByteBuffer();
			ByteBuffer pl = new ByteBuffer();
			
			put.Header.WriteHeaderTo(ph);
			Base64Codec.EncodeUrl(put.Signature.GetBytes(), 0, put.Signature.Length(), sig);
			Base64Codec.EncodeUrl(put.Payload.GetBytes(), 0, put.Payload.Length(), pl);
			
			JsonDnsMessage json = new JsonDnsMessage(null, new Object());
			json.StartObject();			
			json.PutProperty("payload", pl.GetString(), 2);
			
			if (serializationType == 1) {
				JsonDnsMessage json2 = new JsonDnsMessage(null, new Object());
				json2.StartArray();
				json2.StartObject();
				json2.PutProperty("protected", ph.GetString(), 2);
				json2.PutProperty("signature", sig.GetString(), 2);
				json2.EndObject();
				json2.EndArray();
				json.PutProperty("signatures", json2.GetOutput(), 6);
			} else {
				json.PutProperty("protected", ph.GetString(), 2);
				json.PutProperty("signature", sig.GetString(), 2);
			}
			json.EndObject();
			val.Append(json.GetOutput());
		} else {			
			throw new EngineException(206, "JSON Serialization is not supported.");
		}
		
		try {
			outputStream.Write(val.GetBytes(), 0, val.Length());
		} catch (IOException e) {
			throw new EngineException(e, 208, "Error writing data.");
		}
	}

	/// <summary>
	/// Tells compact from JSON by splitting on dots: two or three fields are compact (header,
	/// payload, optional signature). Anything else is parsed as JSON and must hold either a
	/// top-level signature (flattened form) or a signatures array (general form).
	/// </summary>
	private void ParseSerialized(string cont, SigningState put) {
		if (!(SafeLength(cont) > 0)) {
			// Null or empty input fails here, before any splitting.
			throw new EngineException(201, "Invalid serialized JWS value.");
		}
		
		StringList flds = new StringList();
		JwsUtils.SplitCompactSerialization(cont, flds);
		if (flds.GetCount() == 2 || flds.GetCount() == 3) {
			serializationType = 0;
			ParseHeader(flds.Get(0), put.Header);
			put.Payload.Clear();
			Base64Codec.DecodeUrlSegment(flds.Get(1), put.Payload);
			if (flds.GetCount() == 3) {
				put.Signature.Clear();
				Base64Codec.DecodeUrlSegment(flds.Get(2), put.Signature);
			}
		} else {
			JsonDnsMessage json = new JsonDnsMessage(this, this);
			json.Config("StringProcessingOptions=1");
			json.EnableDom(true);
			json.SetInputData(cont);
			
			try {
				json.Parse();
			} catch (EngineException e) {
				// Parser errors are replaced with the same 201 error that empty input gives.
				throw new EngineException(201, "Invalid serialized JWS value.");
			}
			
			bool json_flat = false;
			bool json_general = false;
			json_flat = json.TryXPath("/json/signature");
			json_general = json.TryXPath("/json/signatures");
			if (json_flat || json_general) {
				// The detected form is remembered, so a later sign on this processor writes the
				// same format unless SerializationType is set again.
				serializationType = json_flat ? 2 : 1;
				json.SetXPath("/json/payload");
				put.Payload.Clear();
				Base64Codec.DecodeUrl(json.GetXText(), put.Payload);
				// For the general form only the first signatures entry is read.
				json.SetXPath(json_flat ? "/json/signature" : "/json/signatures/[1]/signature");
				put.Signature.Clear();
				Base64Codec.DecodeUrl(json.GetXText(), put.Signature);

				bool ph = false;
				// The protected header is optional in both JSON forms; without it the header keeps
				// its current contents.
				ph = json.TryXPath(json_flat ? "/json/protected" : "/json/signatures/[1]/protected");
				if (ph) {
					ParseHeader(json.GetXText(), put.Header);
				}
			} else {
				throw new EngineException(206, "JSON deserialize is not supported.");
			}
		}
	}

	/// <summary>
	/// Resets the header and the processor's headers list, then stores the encoded text as the raw
	/// header, which is later reused verbatim for the signing input. It walks every top-level JSON
	/// member in order: each member raises an event, is copied into headers and goes to its setter
	/// if the name is known; unknown names become custom header parameters.
	/// </summary>
	private void ParseHeader(string val, JwsSignatureHeader j) {
		ByteBuffer test = new ByteBuffer();
		headers.Clear();
		j.Reset();
		j.SetRawHeader(val);
		Base64Codec.DecodeUrlSegment(val, test);
		int ji = 1;
		ByteBuffer jis = new ByteBuffer();
		
		JsonDnsMessage jx = new JsonDnsMessage(null, new Object());
		jx.SetInputData(test.GetString());
		jx.EnableDom(true);
		jx.SetParseOptions(3);
		jx.SetParseFlag(true);
		jx.Parse();
		
		// Members are visited by position: first /json/[1], then the relative paths ../[2], ../[3]
		// and so on until TryXPath fails. For a header with alg and kid the loop runs twice and
		// stops when it tries [3].
		jis.SetString("/json/[1]");
		bool hji = jx.TryXPath(jis.GetString());
		
		while (hji) {
			// This local buffer holds the member name and hides the processor's key field inside
			// the loop.
			ByteBuffer key = new ByteBuffer();
			key.SetString(jx.GetXElement());
			string nodeVal = jx.GetXText();
			int nodeValLen = jx.GetXValueType();
			
			//parameters supported for all algorithms
			JwsHeader.AddHeaderParam(headers, key.GetString(), nodeVal, nodeValLen);
			NotifyHeaderParam(key.GetString(), nodeVal, nodeValLen);
			
			// An alg value the header cannot map stops parsing with error 206, and the message
			// names the value.
			if (key.EqualsString("alg")) {
				j.SetAlgorithmName(nodeVal);
				if (j.IsUnsupportedAlgorithm()) {
					ByteBuffer val2 = new ByteBuffer();
					val2.Append("Unsupported algorithm ");
					val2.Append(nodeVal);
					throw new EngineException(206, val2.GetString());
				}
			} else if (key.EqualsString("cty")) {
				j.SetContentType(nodeVal);
			} else if (key.EqualsString("crit")) {
				j.SetCritical(nodeVal);
			} else if (key.EqualsString("jwk")) {
				j.SetJwkKey(nodeVal);
			} else if (key.EqualsString("jku")) {
				j.SetJkuUrl(nodeVal);
			} else if (key.EqualsString("kid")) {
				j.SetKeyId(nodeVal);
			} else if (key.EqualsString("typ")) {
				j.SetTypeName(nodeVal);
			} else if (key.EqualsString("x5c")) {
				// ReadCertificateChain moves the XPath cursor into the x5c array and back, so the
				// relative ../[n] step below still works afterwards.
				j.ReadCertificateChain(jx);
				j.AddX5c(nodeVal);
				StringList certs = j.GetCustomParams();
				string ltc = certs.Get(0);
				// The first chain entry becomes the verification certificate only when none was
				// set and chain validation is on. The assignment persists until Reset or
				// SetCertificate.
				if (SafeLength(ltc) > 0 && certificate == null && validateCertChain) {
					certificate = new CertificateHandle(7, ltc, "", "*");
				}
			} else if (key.EqualsString("x5t")) {
				j.SetX5t(nodeVal);
			} else if (key.EqualsString("x5t#S256")) {
				j.SetX5tS256(nodeVal);
			} else if (key.EqualsString("x5u")) {
				j.SetX5u(nodeVal);			
			} else {
				j.AddHeaderParam(key.GetString(), nodeVal, nodeValLen);
			}
			
			ji += 1;
			jis.SetString("../[");
			jis.AppendInt(ji);
			jis.Append(']');
			hji = jx.TryXPath(jis.GetString());
		}

		NotifySignerInfo(j.GetKeyId(), j.GetAlgorithmName());
	}

	/// <summary>
	/// Writes the decoded payload bytes, not the encoded text, to whichever output OpenStreams
	/// selected.
	/// </summary>
	private void WritePayload() {
		try {
			outputStream.Write(state.Payload.GetBytes(), 0, state.Payload.Length());
		} catch (IOException e) {
			throw new EngineException(e, 208, "Error writing data.");
		}
	}

	private bool HasCertificate() {
		return certificate != null;
	}

	/// <summary>
	/// Builds the signing input: encoded header, a dot, then the base64url payload; header text H
	/// and payload bytes abc give "H.YWJj". Sign and verify share this method, and a parsed header
	/// contributes its received encoding, so the checked bytes match what was signed.
	/// </summary>
	private static void BuildSigningInput(SigningState put, ByteBuffer sef) {
		put.Header.WriteHeaderTo(sef);
		sef.Append('.');
		Base64Codec.EncodeUrl(put.Payload.GetBytes(), 0, put.Payload.Length(), sef);
	}

	/// <summary>
	/// Computes a keyed hash of the signing input, with the variant chosen by the header's
	/// algorithm id: ids 0 and 1 each get their own setting, and every other id uses the last one.
	/// </summary>
	private static byte[] ComputeHmac(SigningState put, byte[] key) {
		ByteBuffer sef = new ByteBuffer();
		BuildSigningInput(put, sef);
		
		int x = put.Header.GetAlgorithm();
		HashEngine ts = new HashEngine(null, new Object());
		if (x == 0) {
			ts.SetAlgorithm(13);
		} else if (x == 1) {
			ts.SetAlgorithm(14);
		} else {
			ts.SetAlgorithm(15);
		}
		// The output is raw bytes, not encoded text, so the result can be stored as Signature and
		// compared byte for byte.
		ts.SetEncodeOutput(false);
		ts.SetKey(key);
		
		return ts.ComputeHash(sef.GetBytes(), true);
	}

	/// <summary>
	/// Enforces a minimum key size tied to the algorithm before signing: 256, 384 or 512 bits. For
	/// example, algorithm id 0 with a 20-byte key fails because 20 is less than 256/8 = 32.
	/// </summary>
	private static void SignHmac(byte[] key, SigningState put) {
		int x = put.Header.GetAlgorithm();
		int l = 0;
		if (x == 0) {
			l = 256;
		} else if (x == 1) {
			l = 384;
		} else {
			l = 512;
		}
		
		if (key.Length < l / 8) {
			ByteBuffer e = new ByteBuffer();
			e.Append("The Key length must be at least ");
			e.AppendInt(l);
			e.Append(" bits.");
			throw new EngineException(204, e.GetString());
		}
		
		byte[] signhmac = ComputeHmac(put, key);
		put.Signature.SetBytes(signhmac);
	}

	/// <summary>
	/// Returns false when the header's crit list names something unsupported. Otherwise it
	/// recomputes the MAC over the same signing input and compares it with the received signature.
	/// </summary>
	private static bool VerifyHmac(byte[] key, SigningState put) {
		if (!put.Header.AreCriticalParamsSupported()) {
			return false;
		}
		
		byte[] signhmac = ComputeHmac(put, key);
		return put.Signature.EqualsBytes(signhmac);
	}

	/// <summary>
	/// Maps algorithm ids to RSA settings: ids 3, 4 and 5 run without PSS, and ids 9, 10 and 11
	/// with PSS. Each trio uses the same three hash settings in the same order, and any other id
	/// throws.
	/// </summary>
	private static void ConfigureRsa(RsaProcessor cer, int x) {
		cer.EncodeOutput(false);
		if (x == 3) {
			cer.SetUsePss(false);
			cer.SetHashAlgorithm(2);
		} else if (x == 4) {
			cer.SetUsePss(false);
			cer.SetHashAlgorithm(3);
		} else if (x == 5) {
			cer.SetUsePss(false);
			cer.SetHashAlgorithm(4);
		} else if (x == 9) {
			cer.SetUsePss(true);
			cer.SetHashAlgorithm(2);	
		} else if (x == 10) {
			cer.SetUsePss(true);
			cer.SetHashAlgorithm(3);	
		} else if (x == 11) {
			cer.SetUsePss(true);
			cer.SetHashAlgorithm(4);	
		} else {
			throw new EngineException(206, "Unsupported Algorithm. Should not happen.");
		}
	}

	/// <summary>
	/// Signs with the certificate's private key; the signature is stored as raw bytes because
	/// ConfigureRsa turns output encoding off.
	/// </summary>
	private static void SignRsa(CertificateHandle cert, SigningState put) {
		ByteBuffer sef = new ByteBuffer();
		BuildSigningInput(put, sef);
		
		RsaProcessor cer = new RsaProcessor(null, new Object());
		cer.PrivateKeyCertificate(cert);
		ConfigureRsa(cer, put.Header.GetAlgorithm());
		cer.SetInputMessage(sef.GetBytes());
		cer.ComputeSignature();
		put.Signature.SetBytes(cer.GetSignature());
	}

	/// <summary>
	/// Uses the certificate as the signer and checks the stored signature against the rebuilt
	/// signing input.
	/// </summary>
	private static bool VerifyRsa(CertificateHandle cert, SigningState put) {
		if(!put.Header.AreCriticalParamsSupported()) {
			return false;
		}
		
		ByteBuffer sef = new ByteBuffer();
		BuildSigningInput(put, sef);
		
		RsaProcessor cer = new RsaProcessor(null, new Object());
		cer.SignerCertificate(cert);
		ConfigureRsa(cer, put.Header.GetAlgorithm());
		cer.SetInputMessage(sef.GetBytes());
		cer.SetSignature(put.Signature.GetBytes());
		return cer.VerifySignature();
	}

	/// <summary>
	/// Any EngineException from loading becomes a 205 error. With iv true (verification) a
	/// public-only key is accepted; with false (signing) a private key is required.
	/// </summary>
	private static KeyContainer2 LoadKey(CertificateHandle cert, bool iv) {
		KeyContainer2 kc = null;
		try {
			kc = JwsUtils.LoadCertificate(cert);
		} catch (EngineException e) {
			throw new EngineException(205, "Missing or invalid certificate.");
			
		}
		
		if (!iv && kc.IsPublicOnly()) {
			throw new EngineException(205, "Certificate must have private key.");
		}
		
		return kc;
	}

	/// <summary>
	/// Ids 6, 7, 8 and 12 are the only ones accepted; id 12 uses the same hash setting as id 6.
	/// </summary>
	private static void ConfigureEcdsa(CryptoProcessor2 cer, int x) {
		cer.SetBase64Output(false);
		if (x == 6) {
			cer.SetHashAlgorithm(2);
		} else if (x == 7) {
			cer.SetHashAlgorithm(3);
		} else if (x == 8) {
			cer.SetHashAlgorithm(4);
		} else if (x == 12) {
			cer.SetHashAlgorithm(2);
		} else {
			throw new EngineException(206, "Unsupported Algorithm. Should not happen.");
		}
	}

	/// <summary>
	/// Same flow as SignRsa, but it uses a loaded key container instead of a certificate.
	/// </summary>
	private static void SignEcdsa(KeyContainer2 cert, SigningState put) {
		ByteBuffer sef = new ByteBuffer();
		BuildSigningInput(put, sef);
		
		CryptoProcessor2 cer = new CryptoProcessor2(null, new Object());
		ConfigureEcdsa(cer, put.Header.GetAlgorithm());
		cer.SetPrimaryKey(cert);
		cer.SetInputData(sef.GetBytes());
		cer.SignData();
		put.Signature.SetBytes(cer.GetSignatureBuffer());
	}

	private static bool VerifyEcdsa(KeyContainer2 cert, SigningState put) {
		if (!put.Header.AreCriticalParamsSupported()) {
			return false;
		}
		
		ByteBuffer sef = new ByteBuffer();
		BuildSigningInput(put, sef);
		
		CryptoProcessor2 cer = new CryptoProcessor2(null, new Object());
		ConfigureEcdsa(cer, put.Header.GetAlgorithm());
		cer.SetSignerKey(cert);
		cer.SetInputData(sef.GetBytes());
		cer.SetSignatureBuffer(put.Signature.GetBytes());
		return cer.VerifyData();
	}
	
	/// <summary>
	/// Errors, signer info and header parameters are forwarded only when a listener was supplied at
	/// construction.
	/// </summary>
	public override void FireError(int errorCode, string description) {
		if (Listener != null)
			Listener.FireError(errorCode, description);
	}
	
	public void NotifySignerInfo(string payload, string sts) {
		if (Listener != null)
			Listener.FireSignerInfo(payload, sts);
	}
	
	public void NotifyHeaderParam(string nodeKey, string val, int valLen) {
		if (Listener != null)
			Listener.FireHeaderParam(nodeKey, val, valLen);
	}

}

/// <summary>
/// Holds the header fields as strings and turns them into header JSON or its base64url form. It
/// also parses crit lists and x5c chains and validates certificate chains; subclasses add their own
/// fields through WriteHeaderFields.
/// </summary>
internal abstract class JwsHeader : MimeEntityBase {

	private ByteBuffer contentType = new ByteBuffer();
	private ByteBuffer critical = new ByteBuffer();
	private ByteBuffer jwk = new ByteBuffer();
	private ByteBuffer jkuUrl = new ByteBuffer();
	private ByteBuffer keyId = new ByteBuffer();
	private ByteBuffer typeName = new ByteBuffer();
	private ByteBuffer x5c = new ByteBuffer();
	private ByteBuffer x5t = new ByteBuffer();
	private ByteBuffer x5tS256 = new ByteBuffer();
	private ByteBuffer x5u = new ByteBuffer();
	private ByteBuffer iv = new ByteBuffer();
	private ByteBuffer tag = new ByteBuffer();
	/// <summary>
	/// When set, this received encoding takes priority over every other field in ToString and
	/// WriteHeaderTo.
	/// </summary>
	private ByteBuffer rawHeader = new ByteBuffer();
	private AttributeList headerParams = new AttributeList();
	/// <summary>
	/// criticalParams holds the names from crit; AreCriticalParamsSupported checks them against
	/// supportedParams.
	/// </summary>
	private StringList criticalParams = new StringList();
	private StringList supportedParams = new StringList();
	/// <summary>
	/// Each entry is one x5c certificate wrapped in PEM markers; GetCustomParams returns this list.
	/// </summary>
	private StringList certificateChain = new StringList();

	public void SetContentType(string a) { contentType.SetString(a); }
	public void SetCritical(string a) { critical.SetString(a); ParseCriticalNames(a); }

	/// <summary>
	/// For example, ["b64", "exp"] loses its brackets, is split on commas and has quotes and spaces
	/// trimmed, giving b64 and exp. Null or [] leaves the list empty, because empty pieces are
	/// skipped.
	/// </summary>
	private void ParseCriticalNames(string a) {
		criticalParams.Clear();
		if (a == null) return;
		string[] p = a.Trim().TrimStart('[').TrimEnd(']').Split(',');
		foreach (string s in p) {
			string n = s.Trim().Trim('"').Trim();
			if (n.Length > 0) criticalParams.Add(n);
		}
	}
	public void SetJwkKey(string a) { jwk.SetString(a); }
	public void SetJkuUrl(string a) { jkuUrl.SetString(a); }
	public void SetKeyId(string a) { keyId.SetString(a); }
	public string GetKeyId() { return keyId.GetString(); }
	public void SetTypeName(string a) { typeName.SetString(a); }
	public void AddX5c(string a) { x5c.SetString(a); }
	public void SetX5t(string a) { x5t.SetString(a); }
	public void SetX5tFromValue(string a) { SetThumbprint(a, x5t); }
	public void SetX5tS256(string a) { x5tS256.SetString(a); }
	public void SetX5tS256FromValue(string a) { SetThumbprint(a, x5tS256); }
	public void SetX5u(string a) { x5u.SetString(a); }
	public void SetIv(byte[] a) { iv.SetBytes(a); }
	public byte[] GetIv() { return iv.GetBytes(); }
	public void SetTag(byte[] a) { tag.SetBytes(a); }
	public byte[] GetTag() { return tag.GetBytes(); }
	public void SetRawHeader(string a) { rawHeader.SetString(a); }
	public StringList GetCustomParams() { return certificateChain; }
	public void AddCustomParam(string a) { certificateChain.Add(a); }
	public void ClearCustomParams() { certificateChain.Clear(); }

	private AttributeList signingHeaders = new AttributeList();
	public AttributeList GetSigningHeaders() { return signingHeaders; }
	/// <summary>
	/// Each certificate added here is exported later in VerifyCertificateChain as a trusted root.
	/// </summary>
	public void AddHeaderCertificate(string a) { CertificateHandle cert = new CertificateHandle(9, a, "", "*"); signingHeaders.Add(cert); }

	protected internal CertificateHandle Certificate = null;
	public void SetCertificate(CertificateHandle a) { Certificate = a; }

	protected internal abstract void WriteHeaderFields(AttributeList a);
	public JwsHeader() { ClearAll(); }
	public virtual void Reset() { ClearAll(); }

	public void AddHeaderParam(string a, string d, int e) { AddHeaderParam(headerParams, a, d, e); }

	/// <summary>
	/// Entries are added to this header's own list, so clearing the source list afterwards does not
	/// empty the header.
	/// </summary>
	public void SetHeaderParams(AttributeList a) {
		headerParams.Clear();
		for (int i = 0; i < a.Count; i++) {
			headerParams.Add(a[i]);
		}
	}

	/// <summary>
	/// Returns false as soon as any crit name is missing from supportedParams; an empty crit list
	/// passes.
	/// </summary>
	public bool AreCriticalParamsSupported() {
		if (criticalParams.GetCount() > 0) {
			for (int i = 0; i < criticalParams.GetCount(); i++) {
			  if (supportedParams.IndexOf(criticalParams.Get(i)) < 0) return false;
			}
		}
		return true;
	}

	/// <summary>
	/// With a raw header, returns its decoded text. Otherwise it builds JSON in a fixed order:
	/// subclass fields first; then typ, cty, crit, kid, jku, jwk, x5u, x5t, x5t#S256, x5c, iv and
	/// tag when they are non-empty; then the custom parameters last.
	/// </summary>
	public override string ToString() {
		ByteBuffer sd = new ByteBuffer();
		if (rawHeader.Length() > 0) {
			Base64Codec.DecodeUrl(rawHeader.GetString(), sd);
			return sd.GetString();
		} else {
			AttributeList tl = new AttributeList();
			WriteHeaderFields(tl);
			if (typeName.Length() > 0) {
				AddHeaderParam(tl, "typ", typeName.GetString(), 2);
			}
			//cty
			if (contentType.Length() > 0) {
				AddHeaderParam(tl, "cty", contentType.GetString(), 2);
			}
			//crit
			if (critical.Length() > 0) {
				AddHeaderParam(tl, "crit", critical.GetString(), 1);
			}
			//kid
			if (keyId.Length() > 0) {
				AddHeaderParam(tl, "kid", keyId.GetString(), 2);
			}
			//jku
			if (jkuUrl.Length() > 0) {
				AddHeaderParam(tl, "jku", jkuUrl.GetString(), 2);
			}
			//jwk
			if (jwk.Length() > 0) {
				AddHeaderParam(tl, "jwk", jwk.GetString(), 2);
			}
			//x5u
			if (x5u.Length() > 0) {
				AddHeaderParam(tl, "x5u", x5u.GetString(), 2);
			}
			//x5t
			if (x5t.Length() > 0) {
				AddHeaderParam(tl, "x5t", x5t.GetString(), 2);
			}
			if (x5tS256.Length() > 0) {
				AddHeaderParam(tl, "x5t#S256", x5tS256.GetString(), 2);
			}
			//x5c
			if (x5c.Length() > 0) {
				AddHeaderParam(tl, "x5c", x5c.GetString(), 1);				
			}
			// iv and tag are stored as bytes and encoded to base64url only here.
			if (iv.Length() > 0) {
				ByteBuffer ivp = new ByteBuffer();
				Base64Codec.EncodeUrl(iv.GetBytes(), 0, iv.Length(), ivp);
				AddHeaderParam(tl, "iv", ivp.GetString(), 2);
			}
			if (tag.Length() > 0) {
				ByteBuffer atp = new ByteBuffer();
				Base64Codec.EncodeUrl(tag.GetBytes(), 0, tag.Length(), atp);
				AddHeaderParam(tl, "tag", atp.GetString(), 2);
			}
			
			for (int i = 0; i < headerParams.Count; i++) {
				HeaderParam jhp = (HeaderParam) headerParams[i];
				AddHeaderParam(tl, jhp.GetName(), jhp.GetValue(), jhp.GetValueType());
			}
			
			JsonDnsMessage j = new JsonDnsMessage(this, this);
			j.StartObject();
			
			for (int i = 0; i < tl.Count; i++) {
				HeaderParam jhp = (HeaderParam) tl[i];
				j.PutProperty(jhp.GetName(), jhp.GetValue(), jhp.GetValueType());
			}
			j.EndObject();
			sd.SetString(j.GetOutput());
			return sd.GetString();
		}
	}

	/// <summary>
	/// The raw branch replaces the buffer's content with the received encoding, so a parsed header
	/// is not rebuilt and its signed bytes stay unchanged.
	/// </summary>
	public void WriteHeaderTo(ByteBuffer sn) {
		if (rawHeader.Length() > 0) {
			sn.SetString(rawHeader.GetString(), rawHeader.Length());
		} else {
			string hs = ToString();
			Base64Codec.EncodeUrlString(hs, sn);
		}
	}

	/// <summary>
	/// Each x5c element becomes a PEM block: the BEGIN marker, a newline, the base64 text, a
	/// newline, then the END marker. The caller's XPath position is saved first and restored last
	/// so the caller's own iteration can continue.
	/// </summary>
	public void ReadCertificateChain(JsonDnsMessage j) {
		ByteBuffer sd = new ByteBuffer();
		ByteBuffer sb = new ByteBuffer();
		ByteBuffer ss = new ByteBuffer();
		String sc = "-----BEGIN CERTIFICATE-----";
		String se = "-----END CERTIFICATE-----";				
		int ji = 1;
		
		sd.SetString(j.GetXPath());
		j.SetXPath("/json/x5c");
		bool hji = j.TryXPath("/json/x5c/[1]");
		
		certificateChain.Clear();
		while (hji) {
			ss.SetString(sc);
			ss.Append('\n');
			ss.Append(j.GetXText());
			ss.Append('\n');
			ss.Append(se);
			certificateChain.Add(ss.GetString());
			sb.SetString("../[");
			// ji is incremented before it is formatted, so the steps go ../[2], ../[3] and onward.
			sb.AppendInt(ji += 1);
			sb.Append(']');
			hji = j.TryXPath(sb.GetString());
		}
		
		j.SetXPath(sd.GetString());
	}

	/// <summary>
	/// Appends a new entry on every call, so a name added twice appears twice.
	/// </summary>
	public static void AddHeaderParam(AttributeList a, string d, string e, int g) {
		HeaderParam f = new HeaderParam();
		f.SetName(d);
		f.SetValue(e);
		f.SetValueType(g);
		a.Add(f);
	}

	/// <summary>
	/// Reverses the PEM wrapping from ReadCertificateChain: the markers and CRLF pairs are removed
	/// and the rest trimmed, then the bodies are written as a JSON string array. An empty list
	/// writes nothing at all, not [].
	/// </summary>
	public static void WriteCertificateArray(StringList a, ByteBuffer d) {
		if (a.GetCount() == 0) return;
		ByteBuffer f = new ByteBuffer();
		d.Append('[');
		for (int i = 0; i < a.GetCount(); i++) {
			if (i > 0) {
				d.Append(',');
			}
			d.Append('"');
			f.SetString(a.Get(i));
			f.Replace("-----BEGIN CERTIFICATE-----", "");
			f.Replace("-----END CERTIFICATE-----", "");
			f.Replace("\r\n", "");
			f.Trim();
			d.Append(f.GetString());
			d.Append('"');
		}
		d.Append(']');
	}

	/// <summary>
	/// Validates the chain against the given trusted roots only, with the system store turned off.
	/// A non-zero result becomes error 401, with the library's error text appended when there is
	/// any.
	/// </summary>
	public static void VerifyCertificateChain(CertificateHandle a, StringList d, AttributeList e, int g) {
		int flags = g;
		// Bit 16 of the flags is cleared whenever explicit roots are supplied.
		if (e.Count > 0) {
			flags &= ~16;
		}
		
		CertificateHandle b = a;
		//if we have more than one intermediary certificates then create a temporary root to make CVS happy
		if (d.GetCount() > 1) {
			string dt = "";
			for (int i = 0; i < d.GetCount(); i++) {
				dt = dt + d.Get(i) + "\r\n";				
			}
			b = new CertificateHandle(9, dt, "", a.GetSubject(), "UseInternalSecurityAPI=True");
		}
		
		string kb = "";
		// Each root is encoded and the results are joined with CRLF into the single string that
		// SetTrustedRoots takes.
		for (int i = 0; i < e.Count; i++) {
			kb = kb + ByteArrayHelper.Encode(((CertificateHandle) e[i]).GetEncoded()) + "\r\n";
		}
		
        CertificateChainValidator roots = new CertificateChainValidator();
  		roots.SetTrustedRoots(kb);
		roots.SetFlags(flags);
  		roots.SetUseSystemStore(false);
  		
  		uint r = roots.Validate(b, new string[1], new string[1]);
		if (r != 0) {
			String eX = CryptoKeyHelper.GetErrorText(r);
			throw new EngineException(401, "Failed to verify the certificate chain" + (ByteArrayHelper.IsEmpty(eX) ? "." : ": " + eX));
		}
	}

	/// <summary>
	/// Both the constructor and Reset use this; signingHeaders is not cleared here, so roots added
	/// by AddHeaderCertificate survive it.
	/// </summary>
	private void ClearAll() {
		contentType.Clear();
		critical.Clear();
		jwk.Clear();
		jkuUrl.Clear();
		keyId.Clear();
		typeName.Clear();
		x5c.Clear();
		x5t.Clear();
		x5tS256.Clear();
		x5u.Clear();
		iv.Clear();
		tag.Clear();
		rawHeader.Clear();
		headerParams.Clear();
		certificateChain.Clear();
		criticalParams.Clear();
		supportedParams.Clear();
		Certificate = null;
	}

	/// <summary>
	/// Decodes the given thumbprint form and writes it back as base64url, replacing the target
	/// buffer's content.
	/// </summary>
	private void SetThumbprint(string a, ByteBuffer d) {
		ByteBuffer f = new ByteBuffer();
		d.Clear();
		Base64Codec.DecodeThumbprint(a, f);
		Base64Codec.EncodeUrl(f.GetBytes(), 0, f.Length(), d);
	}
}

/// <summary>
/// Stateless helpers shared by the processor and the header code.
/// </summary>
internal sealed class JwsUtils {
    /// <summary>
    /// Splits on dots and drops the delimiters; for example, "h.p.s" gives the three tokens h, p
    /// and s.
    /// </summary>
    public static void SplitCompactSerialization(string a, StringList b) {
		Tokenizer c = new Tokenizer();
		c.SetInput(a, ".");
		c.SetReturnDelimiters(false);
	    while (c.HasMoreTokens()) {
	      b.Add(c.NextToken());
	    }
    }

	/// <summary>
	/// Appends the whole stream to b in 131072-byte chunks until Read returns zero or less. The
	/// buffer is appended to, not cleared, and I/O errors become error 113.
	/// </summary>
	public static void ReadAllBytes(StreamAdapter a, ByteBuffer b) {
		int c = 0;
		byte[] d = new byte[131072];
		try {
			while ((c = a.Read(d)) > 0) {
				b.Append(d, c);
			}
		} catch (IOException e) {
		  throw new EngineException(113, "An I/O exception has occurred: " + EngineException.GetMessage(e));
		}
	}

	/// <summary>
	/// Extracts the certificate's key parameters into a new key container; LoadKey turns an
	/// EngineException from here into error 205.
	/// </summary>
	public static KeyContainer2 LoadCertificate(CertificateHandle a) {
		AsymmetricKeyParams b;
		KeyContainer2 c = new KeyContainer2();
		b = CryptoProcessor2.ExtractKeyParameters(a);
		c.LoadKeyParams(b, true);
		return c;
	}

}

}
