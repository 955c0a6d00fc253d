/*
 * Runs XML signing and verification over a document, keeping one SignatureContext2 and handing
 * each phase to a helper processor. Sign makes sure there is at least one reference, has
 * ReferenceVerifier compute the digests, builds the signature markup with key info, and lets
 * SignatureAppender insert it at signatureXPath. Verify has SignatureFinder collect every
 * Signature element with its namespace scope. For each one it parses the element, raises
 * SignatureInfo, checks the reference digests with ReferenceVerifier and checks the signature
 * value with the algorithm named in SignatureMethod. Both methods set progress ranges per phase,
 * and in finally they reset operationMode to 0 and delete the working XML file.
 */
namespace XmlEncryption
{
	/// <summary>
	/// XML Signing implementation.
	/// </summary>
	internal sealed class SignatureEngine : XmlEncryptionProcessor
	{
		/// <summary>
		/// Current operation: 1 verifying, 2 signing, 0 when finished.
		/// </summary>
		private int operationMode;
		
		/// <summary>
		/// Signature location.
		/// </summary>
        private int signatureRelationship;
		
		/// <summary>
		/// Certificate used to verify the signature.
		/// </summary>
        private CertificateHandle verifyCertificate;

		/// <summary>
		/// Certificate used to sign.
		/// </summary>
		private CertificateHandle signingCertificate;

		private bool legacyMode;

		/// <summary>
		/// The signature information data object.
		/// </summary>
		private SignatureContext2 signature = new SignatureContext2();

		/// <summary>
		/// All signature element strings found in the verification.
		/// </summary>
		private StringList signatureElements = new StringList();

		/// <summary>
		/// The namespace scopes for the signature elements found in
		/// the verification.
		/// </summary>
		private StringList namespaceScopes = new StringList();

		/// <summary>
		/// Signature XPath.
		/// </summary>
		private ByteBuffer signatureXPath = new ByteBuffer();

		/// <summary>
		/// HMAC key.
		/// </summary>
        private ByteBuffer2 hmacKey = new ByteBuffer2();

		/// <summary>
		/// Reference list.
		/// </summary>
		private AttributeList referenceList = new AttributeList();

		/// <summary>
		/// Notification object.
		/// </summary>
		private ISignatureEvents events = null;

		/// <summary>
		/// Create a new instance of <c>SignatureEngine</c>.
		/// </summary>
		/// <param name="owner">
		/// Notification object.
		/// </param>
		/// <param name="context">
		/// Passed on to the base class.
		/// </param>
        public SignatureEngine(object owner, object context) : base(owner, context)
        {
			// Events reach the owner only when it implements ISignatureEvents; otherwise events
			// stays null and the Fire methods below do nothing.
			if (owner is ISignatureEvents)
			{
				events = (ISignatureEvents)owner;
			}
            // An EngineException from Reset during construction is swallowed, so the engine is
            // still created.
            try
			{
				this.Reset();
            }
			catch (EngineException)
			{
			}
			legacyMode = false;
        }
		
		/// <summary>
		/// Get the reference list.
		/// </summary>
		public AttributeList GetReferences()
        {
            // The live list is returned, so changes a caller makes to it, for example during the
            // SignatureInfo event, apply to the checks that follow.
            return this.signature.References;
        }
		
		/// <summary>
		/// Get the certificate used for verification.
		/// </summary>
        public CertificateHandle GetCertificates()
        {
            return verifyCertificate;
        }

		/// <summary>
		/// Set the certificate used for verification.
		/// </summary>
		public void SetCertificates(CertificateHandle certificate)
        {
            this.verifyCertificate = certificate;
        }

		/// <summary>
		/// Get the signing certificate.
		/// </summary>
        public CertificateHandle GetSignerCertificate()
        {
            return signingCertificate;
        }

		/// <summary>
		/// Set the signing certificate.
		/// </summary>
        public void SetSignerCertificate(CertificateHandle certificate)
        {
            this.signingCertificate = certificate;
		}

		/// <summary>
		/// Get the HMAC key.
		/// </summary>
        public byte[] GetHmacKey()
        {
            return this.hmacKey.Y();
        }

		/// <summary>
		/// Each setting is handled by name. When setting.b() is true the current value is returned;
		/// otherwise the value from setting.f() is stored and the empty string at the end is
		/// returned.
		/// </summary>
		protected internal override string ResolveKeyInfo(ConfigReader setting)
		{
			if (setting.S("SignatureID"))
			{
				if (setting.b())
				{
					return GetSignatureId();
				}
				else
				{
					this.SetSignatureId(setting.f());
				}
			}
			else if (setting.S("SignatureXML"))
			{
				if (setting.b())
				{
					return GetSignatureXml();
				}
				else
				{
					SetSignatureXml(setting.f());
				}
			}
			else if (setting.S("KeyInfoXML"))
			{
				if (setting.b())
				{
					return this.signature.KeyInfo.CachedOutput.c();
				}
				else
				{
					this.signature.KeyInfo.CachedOutput.l(setting.f());
				}
			}
			else if (setting.S("KeyName"))
			{
				if (setting.b())
				{
					return this.signature.KeyInfo.KeyName.c();
				}
				else
				{
					this.signature.KeyInfo.KeyName.l(setting.f());
				}
			}
			else if (setting.S("SignatureRelationship"))
			{
				if (setting.b())
				{
					return (this.signatureRelationship).ToString();
				}
				else
				{
					// Handed to SignatureAppender as its location: 0 writes the signature before
					// the matched event's text, and 1 writes it after.
					this.signatureRelationship = setting.n();
				}
			}
			else if (setting.S("SignerCertCount") && setting.b())
			{
				return (this.signature.KeyInfo.Certificates.k()).ToString();
			}
			else if (setting.S("SignerCertEncoded") && setting.b())
			{
				int index = setting.H();
				// An index outside the list, such as 2 when two certificates are held, yields an
				// empty string.
				if (index < 0 || index >= this.signature.KeyInfo.Certificates.k())
				{
					return "";
				}
				return this.signature.KeyInfo.Certificates.k(index);
			}
			else if (setting.S("WSTrustXMLSig"))
			{
				if (setting.b())
				{
					return (this.signature.OmitDsPrefix).ToString();
				}
				else
				{
					// WSTrustXMLSig is stored as OmitDsPrefix, which BuildSignatureXml checks when
					// writing signatures.
					this.signature.OmitDsPrefix = setting.l();
				}
			}
			else
			{
				return base.ResolveKeyInfo(setting);
			}
			return "";
		}

		/// <summary>
		/// Each Fire method forwards only when an ISignatureEvents owner was given to the
		/// constructor.
		/// </summary>
		public override void FireError(int code, string description)
		{
			if (events != null)
				events.FireError(code, description);
		}
		
		public void RaiseSignatureInfo(string signatureId, bool certificateParsed)
		{
			if (events != null)
				events.FireSignatureInfo(signatureId, certificateParsed);
		}
		
		public override void FireStatus(string message)
		{
			if (events != null)
				events.FireStatus(message);
		}

		public override void FireProgress(long bytesProcessed, int percent, int operation, bool[] cancel)
		{
			if (events != null)
				events.FireProgress(bytesProcessed, percent, operation, cancel);
		}

		public int GetCanonicalizationIndex()
		{
			return GetCanonicalizationId(this.signature.CanonicalizationMethod.c());
		}
		
		public string GetSignatureMethod()
		{
			return this.signature.SignatureMethod.c();
		}
		
		public string GetSignatureId()
		{
			return this.signature.SignatureId.c();
		}
		
		public string GetSignatureXml()
		{
			return this.signature.SignatureXml.c();
		}
		
		public string GetXPath()
		{
			return this.signatureXPath.c();
		}
		
		public void SetCanonicalization(int value)
		{
			// FormatCanonicalizationName fills the inherited outputBuffer, which is then copied
			// into the signature's CanonicalizationMethod.
			this.FormatCanonicalizationName(value, outputBuffer);
            this.signature.CanonicalizationMethod.l(outputBuffer.c());
		}
		
		public void SetSignatureMethod(string value)
		{
			this.signature.SignatureMethod.l(value);
		}
		
		public void SetSignatureId(string value)
		{
			this.signature.SignatureId.l(value);
		}
		
		public void SetSignatureXml(string value)
		{
			this.signature.SignatureXml.l(value);
		}
		
		public void SetXPath(string value)
		{
			this.signatureXPath.l(value);
		}

		public void SetHmacKey(byte[] value)
		{
			this.hmacKey.l(value);
		}

		public override void Reset()
		{
			base.Reset();
			// Reset returns to verify mode, relationship 0 and the XPath "/", which
			// SignatureAppender treats as appending at the end of the root element.
			this.operationMode = 1;
			this.signatureRelationship = 0;
			if (this.signature == null)
				this.signature = new SignatureContext2();
			if (this.signatureElements == null)
				this.signatureElements = new StringList();
			if (this.namespaceScopes == null)
				this.namespaceScopes = new StringList();
			if (this.hmacKey == null)
				this.hmacKey = new ByteBuffer2();
			if (this.signatureXPath == null)
				this.signatureXPath = new ByteBuffer();

			this.signatureElements.m();
			this.namespaceScopes.m();
			this.hmacKey.b();
            ((XmlProcessor)(this)).SetMode(2);
			this.signature.Reset();
            // The sink is handed to the signature only after base.Reset and signature.Reset have
            // run.
            this.signature.SetSink(((AlgorithmNameMapper)(this)).GetSink());
			this.signatureXPath.l("/");
		}

		public void Sign()
		{
			this.operationMode = 2;
			((AlgorithmNameMapper)(this)).NotifyStart("Starting to sign XML.");
			bool addedDefault = false;
			try
			{
				// With no references a default one is added, taking the SignatureReference2.Reset
				// values: element path "/", a SHA1 digest and a C14N transform. The finally block
				// removes it again, so later calls do not see it.
				addedDefault = this.signature.References.Count == 0;
				if (addedDefault)
				{
					SignatureReference2 reference = new SignatureReference2();
					this.signature.References.Add(reference);
				}
				// Stream input or progress-event input is first staged in a temporary file whose
				// name goes to GetEncryptionName; the finally block deletes that file and passes
				// an empty name again.
				if (this.inputStream != null || this.ReadFromProgressEvent)
				{
					ByteBuffer tempFile = new ByteBuffer();
					this.AssignTempFileName(tempFile);
					this.GetEncryptionName(tempFile.c());
				}
				this.ReportRange(0, 100, 0, 0);
				// The order matters: digests must exist before BuildSignature writes DigestValue,
				// and AppendSignatureElement computes SignatureValue over the markup built from
				// them.
				this.ComputeReferenceDigests();
				this.BuildSignature();
				this.AppendSignatureElement();
				this.ReportRange(0, 100, 100, 0);
			}
			finally
			{
				((AlgorithmNameMapper)(this)).NotifyStart("Finished signing XML.");
				// operationMode is set back to 0 even when signing fails.
				this.operationMode = 0;
				if (addedDefault)
					this.signature.References.Clear();
				base.DeleteFileQuietly(base.GetXmlFilePath());
				GetEncryptionName("");
			}
		}

		public void Verify()
		{
			this.operationMode = 1;
			((AlgorithmNameMapper)(this)).NotifyStart("Starting to verify signature(s).");
			base.GetFrameCount();
			try
			{
				if (this.inputStream != null || this.ReadFromProgressEvent)
				{
					ByteBuffer tempFile = new ByteBuffer();
					this.AssignTempFileName(tempFile);
					this.GetEncryptionName(tempFile.c());
				}
				this.ReportRange(0, 100, 0, 0);
				this.LocateSignatures();
				this.ReportRange(50, 95, 0, 0);
				// Scopes are passed per signature only when they differ. If all match, null goes
				// on, VerifySignature stores an empty SignatureXPath, and Canonicalize falls back
				// to "Signature".
				bool useScopes = !AllScopesEqual(this.namespaceScopes);
				for (int index = 0; index < this.signatureElements.k(); index++)
				{
					// Each signature gets an equal share of the 50 to 95 range; with three
					// signatures the ranges are 50–65, 65–80 and 80–95.
					int start = 50 + (45 * index) / this.signatureElements.k();
					int end = 50 + (45 * (index + 1)) / this.signatureElements.k();
					((AlgorithmNameMapper)(this)).NotifyStart(FormatInt("Verifying signature {0}:", index));
					this.SetProgressStart(start);
					this.SetProgressEnd(end);
					VerifySignature(signatureElements.k(index), useScopes ? this.namespaceScopes.k(index) : ((string)(null)));
				}
				this.ReportRange(50, 95, 100, 0);
				this.ReportRange(0, 100, 100, 0);
			}
			finally
			{
				((AlgorithmNameMapper)(this)).NotifyStart("Finished verify signature(s).");
				this.operationMode = 0;
				base.DeleteFileQuietly(base.GetXmlFilePath());
				GetEncryptionName("");
			}
		}
		
		/// <summary>
		/// Find all signature elements in the document.
		/// </summary>
        private void LocateSignatures()
        {
			SignatureFinder finder = new SignatureFinder();
			((AlgorithmNameMapper)(this)).EnterDepth(5);
			((AlgorithmNameMapper)(this)).SetDepth(45);
            finder.SetSink(((AlgorithmNameMapper)(this)).GetSink());
            finder.CopyFrom((IFileSettings)(this));
            finder.FindSignatures(this.signatureElements, this.namespaceScopes);
			// A document with no Signature element fails with 606 before anything is verified.
			if (this.signatureElements.k() == 0)
				throw new EngineException(606, "Cannot find a valid signature in the XML document.");
        }

		private void VerifySignature(string signatureXml, string signaturePath)
		{
			int start = base.GetLine();
			int end = ((AlgorithmNameMapper)(this)).GetColumn();
			// A new empty CertificateHandle is created when none was set, so later code always has
			// an object to use.
			if (this.verifyCertificate == null)
			{
				this.verifyCertificate = new CertificateHandle();
			}
			CertificateHandle parsedCertificate = new CertificateHandle();
			// KeyInfo carries over from the previous signature; every other field starts from the
			// defaults.
			this.signature.ResetState(true);
			SetFilters("");
            this.signature.SignatureXml.l(signatureXml);
            this.signature.SignatureXPath.l(signaturePath == null ? "" : signaturePath);
			this.ReportPosition(10, 0);
			this.signature.ProcessSignature(this, parsedCertificate);
			this.ReportPosition(30, 0);
			// A certificate found in KeyInfo replaces the stored one; otherwise the certificate
			// given through SetCertificates is used.
			if (this.signature.KeyInfo.CertificateParsed)
			{
				this.verifyCertificate = parsedCertificate;
			}
			NotifyEnd("Firing SignatureInfo event.");
			// The event fires after parsing and before any check, so whatever is changed through
			// GetReferences or SetCertificates while it runs is what the checks below use.
			this.RaiseSignatureInfo(GetSignatureId(), this.signature.KeyInfo.CertificateParsed);
			NotifyEnd("SignatureInfo event has returned. The current references are:");
			this.signature.GetLine();
			((AlgorithmNameMapper)(this)).EnterDepth(start + (((end - start) * 35) / 100));
			((AlgorithmNameMapper)(this)).SetDepth(start + (((end - start) * 65) / 100));
            // The digest check gets 35 to 65 percent of this signature's range; with start 50 and
            // end 65, integer division gives 55 and 59.
            this.VerifyReferenceDigests();
			((AlgorithmNameMapper)(this)).EnterDepth(start);
			((AlgorithmNameMapper)(this)).SetDepth(end);
            // The value check gets the full range back.
            this.VerifySignatureValue();
        }

		private void VerifyReferenceDigests()
        {
			((AlgorithmNameMapper)(this)).NotifyStart("Verifying digest value for all references.");
            ReferenceVerifier verifier = new ReferenceVerifier();
            verifier.SetSink(((AlgorithmNameMapper)(this)).GetSink());
            verifier.CopyFrom((IFileSettings)(this));
            // Uses the same whitespace and line-ending getters as ComputeReferenceDigests.
            verifier.VerifyDigests(this.signature, base.GetPreserveWhitespace(), GetNormalizeLineEndings());
			((AlgorithmNameMapper)(this)).NotifyStart("Finished verifying digest value for all references.");
		}
		
		private void VerifySignatureValue()
        {
			((AlgorithmNameMapper)(this)).NotifyStart("Starting to verify signature value.");
            RsaProcessor rsa = new RsaProcessor(((object)(null)), new object());
            ComponentCore dsa = new ComponentCore(((object)(null)), new object());
            CryptoProcessor2 ecdsa = new CryptoProcessor2(((object)(null)), new object());
			HashEngine hmac = new HashEngine(((object)(null)), new object());
			ByteBuffer signedInfo = new ByteBuffer();
			TransformPipe2 pipe = new TransformPipe2();
			int kind = -1;
			this.ReportPosition(70, 0);
            pipe.SetSink(((AlgorithmNameMapper)(this)).GetSink());
            // SignedInfo is canonicalized out of SignatureXml with the signature's
            // canonicalization method and InclusiveNamespaces list; the result is the data the
            // signature is checked against.
            pipe.AddCanonicalProcessor(this.signature.CanonicalizationMethod.c(), "SignedInfo", base.GetPreserveWhitespace(), GetNormalizeLineEndings(), this.signature.InclusiveNamespaces.c());
            pipe.ProcessInput(this.signature.SignatureXml.c(), true);
			signedInfo.l(pipe.GetResult());
			// kind groups the methods: 0 for RSA, 1 for DSA, 2 for HMAC and 3 for ECDSA. Each
			// branch also selects the hash on the matching processor, and an unknown name raises
			// 602 before any key is used.
			string algorithm = this.signature.SignatureMethod.c();
			if (AlgorithmNameMapper.IsMatch(algorithm, "RSA-SHA256"))
			{
				rsa.e(2);
				kind = 0;
			}
			else if (AlgorithmNameMapper.IsMatch(algorithm, "RSA-SHA1"))
			{
				rsa.e(0);
				kind = 0;
			}
			else if (AlgorithmNameMapper.IsMatch(algorithm, "RSA-SHA224"))
			{
				rsa.e(1);
				kind = 0;
			}
			else if (AlgorithmNameMapper.IsMatch(algorithm, "RSA-SHA384"))
			{
				rsa.e(3);
				kind = 0;
			}
			else if (AlgorithmNameMapper.IsMatch(algorithm, "RSA-SHA512"))
			{
				rsa.e(4);
				kind = 0;
			}
			else if (AlgorithmNameMapper.IsMatch(algorithm, "RSA-MD5"))
			{
				rsa.e(7);
				kind = 0;
			}
			else if (AlgorithmNameMapper.IsMatch(algorithm, "DSA-SHA1"))
			{
				dsa.SetHashAlgorithm(0);
				kind = 1;
			}
			else if (AlgorithmNameMapper.IsMatch(algorithm, "HMAC-SHA1"))
			{
				kind = 2;
			}
			else if (AlgorithmNameMapper.IsMatch(algorithm, "ECDSA-SHA1"))
			{
				ecdsa.SetHashAlgorithm(0);
				kind = 3;
			}
			else if (AlgorithmNameMapper.IsMatch(algorithm, "ECDSA-SHA224"))
			{
				ecdsa.SetHashAlgorithm(1);
				kind = 3;
			}
			else if (AlgorithmNameMapper.IsMatch(algorithm, "ECDSA-SHA256"))
			{
				ecdsa.SetHashAlgorithm(2);
				kind = 3;
			}
			else if (AlgorithmNameMapper.IsMatch(algorithm, "ECDSA-SHA384"))
			{
				ecdsa.SetHashAlgorithm(3);
				kind = 3;
			}
			else if (AlgorithmNameMapper.IsMatch(algorithm, "ECDSA-SHA512"))
			{
				ecdsa.SetHashAlgorithm(4);
				kind = 3;
			}
			else
			{
				throw new EngineException(602, FormatOne("Signature algorithm '{0}' is not supported.", algorithm));
			}
			byte[] data = ByteArrayHelper.nw(signedInfo.c());
			byte[] signatureBytes = ByteArrayHelper.Q(this.signature.SignatureValue.c());
			// Only the RSA and DSA kinds require certificate content up front, and they raise 611
			// without it.
			if (kind == 0 || kind == 1)
			{
				if (!base.HasContent(verifyCertificate))
				{
					throw new EngineException(611, "Failed to parse certificate: KeyInfo does not contain X509Data or KeyValue.");
				}
			}
			if (kind == 0)
			{
				rsa.SignerCertificate(verifyCertificate);
				rsa.a(signatureBytes);
				rsa.G(data);
				if (!rsa.VerifySignature())
				{
					throw new EngineException(604, "Failed to verify signature using SignerCert.");
				}
			}
			else if (kind == 1)
			{
				dsa.SetSignerCert(verifyCertificate);
				dsa.SetHashSignature(signatureBytes);
				dsa.SetInputMessage(data);
				if (!dsa.VerifySignature())
				{
					throw new EngineException(604, "Failed to verify signature using SignerCert.");
				}
			}
			else if (kind == 3)
			{
				ecdsa.SetSignerCertificate(verifyCertificate);
				ecdsa.SetSignatureBuffer(signatureBytes);
				ecdsa.SetInputData(data);
				if (!ecdsa.VerifyData())
				{
					throw new EngineException(604, "Failed to verify signature using SignerCert.");
				}
			}
			else
			{
				ByteBuffer computed = new ByteBuffer();
				// HMAC verification raises 604 when the key test fails, before any hashing.
				if (this.hmacKey.c() == 0)
				{
					throw new EngineException(604, "Failed to verify signature: no HMAC key specified.");
				}
				hmac.v(false);
				hmac.k(11);
				hmac.Y(data);
				hmac.G(this.hmacKey.Y());
				hmac.l();
				computed.l(ByteArrayHelper.nf(ByteArrayHelper.S(hmac.e(), false)));
				// The computed HMAC, after the ByteArrayHelper conversions, is checked against the
				// SignatureValue text; a mismatch raises 604.
				if (!computed.AA(this.signature.SignatureValue.c()))
				{
					throw new EngineException(604, "Failed to verify signature.");
				}
			}
			((AlgorithmNameMapper)(this)).NotifyStart("Finished verifying signature value.");
			this.ReportPosition(90, 0);
        }

		private void ComputeReferenceDigests()
        {
			// Digest computation gets 5 to 45 percent of the signing progress.
			ReferenceVerifier verifier = new ReferenceVerifier();
			((AlgorithmNameMapper)(this)).EnterDepth(5);
			((AlgorithmNameMapper)(this)).SetDepth(45);
            verifier.SetSink(((AlgorithmNameMapper)(this)).GetSink());
            verifier.CopyFrom((IFileSettings)(this));
            verifier.ComputeDigests(this.signature, base.GetPreserveWhitespace(), GetNormalizeLineEndings());
		}

		private void BuildSignature()
		{
			ReportRange(50, 70, 0, 0);
			// KeyInfo is filled before BuildSignatureXml so that the built markup contains it.
			AddKeyInfo();
			this.signature.BuildSignatureXml();
			ReportRange(50, 70, 100, 0);
		}

		private void AddKeyInfo()
        {
			// Without a signing certificate, KeyInfo keeps whatever was set before, such as
			// through the KeyInfoXML or KeyName settings.
			if (this.signingCertificate != null)
			{
				ByteBuffer keyInfo = new ByteBuffer();
				keyInfo.e(signingCertificate.a(false));
				// Line breaks are removed. Text containing an <X509Data> element goes to X509Data,
				// and anything else goes to KeyValue.
				keyInfo.b("\r\n", "");
				if (keyInfo.AG("<X509Data>"))
				{
					this.signature.KeyInfo.X509Data.l(keyInfo.c());
                }
				else
				{
					this.signature.KeyInfo.KeyValue.l(keyInfo.c());
                }
            }
        }
		
        private void AppendSignatureElement()
        {
			// The append phase, which also computes the signature value, gets 75 to 95 percent.
			SignatureAppender appender = new SignatureAppender();
			((AlgorithmNameMapper)(this)).EnterDepth(75);
			((AlgorithmNameMapper)(this)).SetDepth(95);
			SetDebugOutput(true);
            appender.SetSink(((AlgorithmNameMapper)(this)).GetSink());
            appender.CopyFrom((IFileSettings)(this));
            // The engine passes itself as target, so the appender's output and Finish come back
            // through this engine.
            appender.AppendSignature(this, this.signatureXPath.c(), this.signatureRelationship, base.GetPreserveWhitespace(), GetNormalizeLineEndings(), this.signature, this.signingCertificate, this.hmacKey);
        }

		private bool AllScopesEqual(StringList scopes)
		{
			// Zero or one scope counts as all equal; otherwise each later scope is compared with
			// the first through W, and any nonzero result returns false.
			if (scopes.k() > 1)
			{
				string first = scopes.k(0);
				for (int index = 1; index < scopes.k(); index++)
				{
					if (W(first, scopes.k(index)) != 0)
						return false;
				}
				return true;
			}
			return true;
		}
	}
}
