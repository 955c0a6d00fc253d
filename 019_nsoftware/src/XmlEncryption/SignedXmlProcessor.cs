/*
 * Signs an XML document or checks the signatures already in one, and passes status, progress,
 * error and signature-info events to an optional listener. Signing runs in this order: it adds a
 * default reference when none exist, computes reference digests, builds SignedInfo with any
 * certificate key info, and then writes the signature. Checking finds every signature and its
 * KeyInfo, then checks each one's reference digests and its signature value. Both paths share one
 * SignatureContext, and checking overwrites it for each signature. Reset, which the constructor
 * calls, must leave the fields set up before either path runs.
 */
using System;
using System.Threading.Tasks;
using XmlEncryption;
namespace XmlEncryption {
	#pragma warning disable CS1573
	internal sealed class SignedXmlProcessor : XmlTransformer {
	#pragma warning restore CS1573
		private int operationState;
		private int signatureRelationship;
		private CertificateRef signerCert;
		private CertificateRef certificate;
		/// <summary>
		/// Shared state for both paths: signature id, signature XML, algorithm, canonicalization
		/// name, references (eyd) and key info (eye).
		/// </summary>
		private SignatureContext context = new SignatureContext();
		/// <summary>
		/// Filled together with signatureKeyInfos by the locator and read with the same index, so
		/// entry i of each belongs to one signature.
		/// </summary>
		private StringList signatures = new StringList();
		private StringList signatureKeyInfos = new StringList();
		/// <summary>
		/// Handed to SignatureWriter as the place to write the signature; Reset sets it back to
		/// "/".
		/// </summary>
		private ByteBuffer3 parentPath = new ByteBuffer3();
		/// <summary>
		/// Key for the HMAC check, also passed to the writer; when it is empty, HMAC checking
		/// throws.
		/// </summary>
		private ByteBuffer2 hmacKey = new ByteBuffer2();
		private bool flag;
		private EntryList entries = new EntryList();
		
	    /// <summary>
	    /// Set only when the first constructor argument implements SignatureListener; otherwise
	    /// every Fire method does nothing.
	    /// </summary>
	    private SignatureListener listener = null;

		public SignedXmlProcessor(Object z, Object aa): base(z, aa)
		{
			if (z is SignatureListener) {
				listener = (SignatureListener)z;
			}

			// ArchiveException from Reset is swallowed, so that error type never stops
			// construction.
			try {
				Reset();
			}
			catch (ArchiveException) {
			}
			flag = false;
		}
		
		public EntryList GetReferences() {
			return context.eyd;
		}
		
		public CertificateRef PreserveWhitespace() {
			return signerCert;
		}

		public void SetKeyInfo(CertificateRef z) {
			signerCert = z;
		}

		public CertificateRef GetCurrentElement() {
			return certificate;
		}
		
		public void SetKeyInfoElement(CertificateRef z) {
			certificate = z;
		}
		
		public byte[] Flush() {
			return this.hmacKey.m();
		}
		
		/// <summary>
		/// Handles named properties. z.b() chooses read or write: a read returns the value, a write
		/// stores it and returns "". SignerCertCount and SignerCertEncoded can only be read, so a
		/// write to them, like any unknown name, falls through to the base class.
		/// </summary>
		protected internal override async Task<String> ProcessRequestAsync(PropertyRequest z) {
			if (z.p("SignatureID"))
			{
				if (z.b()) {
					return GetSignatureId();
				}
				SetSignatureId(z.H());
				return "";
			}

			if (z.p("SignatureXML")) {
				if (z.b()) {
					// GetDepth reads context.M, the same field SetSignatureXml writes, so this
					// read and write round-trip.
					return GetDepth();
				}
				SetSignatureXml(z.H());
				return "";
			}

			if (z.p("KeyInfoXML")) {
				if (z.b()) {
					return context.eye.q.xw();
				}
				context.eye.q.v(z.H());
				return "";
			}

			if (z.p("KeyName")) {
				if (z.b()) {
					return context.eye.A.xw();
				}
				context.eye.A.v(z.H());
				return "";
			}

			if (z.p("SignatureRelationship")) {
				if (z.b()) {
					return signatureRelationship.ToString();
				}
				signatureRelationship = z.o();
				return "";
			}

			if (z.p("SignerCertCount") && z.b()) {
				return context.eye.euh.X().ToString();
			}

			if (z.p("SignerCertEncoded") && z.b()) {
				// An index out of range returns "" instead of throwing; with two certificates,
				// index 2 gives "".
				int intDummySignerCertIdx = z.Q();
				if (intDummySignerCertIdx < 0 || intDummySignerCertIdx >= context.eye.euh.X()) {
					return "";
				}

				return context.eye.euh.p(intDummySignerCertIdx);
			}
			
			if (z.p("WSTrustXMLSig")) {
				if (z.b()) {
					return context.H.ToString();
				}
				context.H = z.c();
				return "";
			}

			return await base.ProcessRequestAsync(z);
		}
		
		public override void FireError(int c, String d) {
			if (listener != null) listener.FireError(c, d);
		}
		
		public void ResolvePrefix(string z, bool aa) {
			if (listener != null) listener.FireSignatureInfo(z, aa);

		}
		
		public override void FireStatus(string d)
		{
			if (listener != null) listener.FireStatus(d);
		}
		public override void FireProgress(long c, int d, int e, bool[] f)
		{
			if (listener != null) listener.FireProgress(c, d, e, f);
		}

		public int GetCanonicalizationMethodId() {
			return S(context.K.xw());
		}
		
		public string CompleteAsync() {
			return context.eyc.xw();
		}

		public string GetSignatureId() {
			return context.A.xw();
		}

		public string GetDepth() {
			return context.M.xw();
		}
	
		public string NormalizeLineEndings2() {
			return parentPath.xw();
		}

		/// <summary>
		/// Turns the id into its name form through T and stores it in context.K, where
		/// GetCanonicalizationMethodId reads it back through S.
		/// </summary>
		public void UpdateRelationship(int z) {
			this.T(z, P);
			context.K.v(P.xw());
		}

		public void SetSignatureAlgorithm(string z) {
			context.eyc.v(z);
		}

		public void SetSignatureId(string z) {
			context.A.v(z);
		}

		public void SetSignatureXml(string z) {
			context.M.v(z);
		}

		public void SetSourceXml(string z) {
			parentPath.v(z);
		}

		public void SetBinaryData(byte[] z) {
			this.hmacKey.o(z);
		}

		/// <summary>
		/// Recreates any null field, then empties the lists and key, clears the context and sets
		/// the parent path back to "/". ResetAsync repeats these steps after the async base reset,
		/// so the two must stay in step.
		/// </summary>
		public override void Reset()
		{
			base.Reset();

			operationState = 1;
			signatureRelationship = 0;
			if (context == null) context = new SignatureContext();
			if (signatures == null) signatures = new StringList();
			if (signatureKeyInfos == null) signatureKeyInfos = new StringList();
			if (this.hmacKey == null) this.hmacKey = new ByteBuffer2();
			if (parentPath == null) parentPath = new ByteBuffer3();

			signatures.U();
			signatureKeyInfos.U();
			this.hmacKey.U();
			SetMode(2);
			context.ih();
			context.l(k());
			parentPath.v("/");
		}

		public async override Task ResetAsync()
		{
			await base.ResetAsync();

			operationState = 1;
			signatureRelationship = 0;
			if (context == null) context = new SignatureContext();
			if (signatures == null) signatures = new StringList();
			if (signatureKeyInfos == null) signatureKeyInfos = new StringList();
			if (this.hmacKey == null) this.hmacKey = new ByteBuffer2();
			if (parentPath == null) parentPath = new ByteBuffer3();

			//Simple Init
			signatures.U();
			signatureKeyInfos.U();
			this.hmacKey.U();
			SetMode(2);
			context.ih();
			context.l(k());
			parentPath.v("/");
		}

		public async Task SignXmlAsync()
		{
			operationState = 2;

			e("Starting to sign XML.");
			bool booleanEncodedInDoc = false;

			try {
				// A default reference exists only for this call; the finally block removes it, so
				// a caller's empty list is still empty afterwards.
				booleanEncodedInDoc = (context.eyd.Count == 0);
				if (booleanEncodedInDoc) {

					SignatureReference defaultReference = new SignatureReference();
					context.eyd.Add(defaultReference);
				}

				// Stream input is first read into text through Ac and set as the input file,
				// because later stages read the input file.
				if (this.inputStream != null || this.ReadFromProgressEvent) {
					ByteBuffer3 sb1 = new ByteBuffer3();
					Ac(sb1);
					this.SetInputFile(sb1.xw());
				}

				// Each stage reports within its own subrange: digests 5–45, SignedInfo 50–70,
				// writing 75–95.
				a(0, 100, 0, 0);
				await ComputeDigestsAsync();
				BuildSignedInfo();
				await WriteSignatureAsync();
				a(0, 100, 100, 0);
			}
			finally {
				e("Finished signing XML.");
				// These run even when a stage throws, so the default reference and the input file
				// are always cleared.
				operationState = 0; // ready
				// clear out all our references
				// clearing out the references
				if (booleanEncodedInDoc) context.eyd.Clear();
				
				AN(GetInputFile());
				SetInputFile("");
			}
		}

		public async Task GetFallbackInputFile()
		{
			operationState = 1;

			e("Starting to verify signature(s).");
			GetOutputFile();

			try {
				if (this.inputStream != null || this.ReadFromProgressEvent) {
					ByteBuffer3 sb1 = new ByteBuffer3();
					Ac(sb1);
					this.SetInputFile(sb1.xw());
				}

				a(0, 100, 0, 0);
				await LoadSignaturesAsync();

				a(50, 95, 0, 0);
				// When all KeyInfo strings match, or there are fewer than two, null is passed and
				// context.f stays blank. Each signature gets its own KeyInfo only when they
				// differ.
				bool fixcert = (!AreAllEqual(signatureKeyInfos));
				int i;
				for (i = 0; i < signatures.X(); i++) {
					int intProgressA, intProgressB;
					// Splits 50–95 evenly with integer division; with three signatures the ranges
					// are 50–65, 65–80 and 80–95.
					intProgressA = 50 + 45 * i / signatures.X();
					intProgressB = 50 + 45 * (i + 1) / signatures.X();
					e(Bk("Verifying signature {0}:", i));
					ProgressMinimum2(intProgressA);
					ProgressMaximum(intProgressB);
					await VerifySignatureAsync(signatures.p(i), (fixcert ? signatureKeyInfos.p(i) : null));
				}

				a(50, 95, 100, 0);

				a(0, 100, 100, 0);
			}
			finally
			{
				e("Finished verify signature(s).");
				operationState = 0;
				AN(GetInputFile());
				SetInputFile("");
			}
		}

		private async Task LoadSignaturesAsync()
		{
			SignatureLocator verifier = new SignatureLocator();
			AS(5);
			AA(45);

			verifier.l(k());
			await verifier.Pu(this);

			await verifier.g(signatures, signatureKeyInfos);
			
			// Finding no signature is an error, so checking never succeeds on a document that has
			// none.
			if (signatures.X() == 0) throw new ArchiveException(606, "Cannot find a valid signature in the XML document.");
		}
		
		/// <summary>
		/// Compares each entry with the first through Y, where nonzero means different; zero or one
		/// entry returns true.
		/// </summary>
		private bool AreAllEqual(StringList p) {
			bool rtn = true;
			if (p.X() > 1) {
				string subj;
				subj = p.p(0);
				for (int i = 1; i < p.X(); i++) {
					if (Y(subj, p.p(i)) != 0) {
						rtn = false;
						break;
					}
				}
			}

			return rtn;
		}

		/// <summary>
		/// Checks one signature: it loads the signature and its KeyInfo into the cleared context,
		/// notifies the listener, checks the digests and then checks the signature value.
		/// </summary>
		private async Task VerifySignatureAsync(string str, string keyInfo)
		{
			int oldstart = m();
			int oldend = U();

			// Ensures later steps always get a certificate object even when the caller never set
			// one.
			if (signerCert == null) {
				signerCert = new CertificateRef();
			}
			
			CertificateRef tempCert = new CertificateRef();
			context.S(true); // reset
			SetOutputText("");

			// set current signature
			context.M.v(str);
			context.f.v(keyInfo == null ? "" : keyInfo);

			Bs(10, 0);

			context.S(this, tempCert);

			Bs(30, 0);

			// we need to update the internal cert
			if (context.eye.Y) signerCert = tempCert;
			r("Firing SignatureInfo event.");
			// This fires before VerifySignatureValue reads signerCert, so a handler that calls
			// SetKeyInfo changes the certificate used for this signature.
			ResolvePrefix(GetSignatureId(), context.eye.Y);
			r("SignatureInfo event has returned. The current references are:");
			context.c();

			// Digest checking runs in 35–65% of this signature's slice; for slice 50–65 that is
			// 55–59, and the slice is restored afterwards.
			AS(oldstart + (oldend - oldstart) * 35 / 100);
			AA(oldstart + (oldend - oldstart) * 65 / 100);
			await VerifyDigestsAsync();
			AS(oldstart);
			AA(oldend);
			VerifySignatureValue();
		}
		
		/// <summary>
		/// Canonicalizes SignedInfo from context.M using context.K, then sets mod from the
		/// algorithm name: 0 RSA, 1 DSA, 2 HMAC, 3 ECDSA. Any other name throws 602.
		/// </summary>
		private void VerifySignatureValue() {
			e("Starting to verify signature value.");
			CryptoProcessor sha1rsa = new CryptoProcessor(null,new object());
			DsaVerifier sha1dsa = new DsaVerifier(null,new object());
			AsymmetricCryptoTransform sha1ecdsa = new AsymmetricCryptoTransform(null,new object());
			HmacProcessor sha1hmac = new HmacProcessor(null,new object());
			ByteBuffer3 s = new ByteBuffer3();
			TransformPipe siv = new TransformPipe();
			int mod = -1;
			
			Bs(70, 0);

			siv.l(k());
			siv.AddReference(context.K.xw(), "SignedInfo", base.PreserveWhitespace(), base.NormalizeLineEndings2(), context.q.xw());
			siv.FeedInput(context.M.xw(), true);

			s.v(siv.GetOutput());
	
			string alg = context.eyc.xw();

			if (SignatureUtilities.j(alg, "RSA-SHA256")) {
				sha1rsa.SetHashAlgorithmId(2);
				mod = 0;
			}
			else if (SignatureUtilities.j(alg, "RSA-SHA1")) {
				sha1rsa.SetHashAlgorithmId(0);
				mod = 0;
			}
			else if (SignatureUtilities.j(alg, "RSA-SHA224")) {
				sha1rsa.SetHashAlgorithmId(1);
				mod = 0;
			}
			else if (SignatureUtilities.j(alg, "RSA-SHA384")) {
				sha1rsa.SetHashAlgorithmId(3);
				mod = 0;
			}
			else if (SignatureUtilities.j(alg, "RSA-SHA512")) {
				sha1rsa.SetHashAlgorithmId(4);
				mod = 0;
			}
			else if (SignatureUtilities.j(alg, "RSA-MD5")) {
				sha1rsa.SetHashAlgorithmId(7);
				mod = 0;
			}
			else if (SignatureUtilities.j(alg, "DSA-SHA1")) {
				sha1dsa.U(0);
				mod = 1;
			}
			else if (SignatureUtilities.j(alg, "HMAC-SHA1")) {
				mod = 2;
			}
			else if (SignatureUtilities.j(alg, "ECDSA-SHA1")) {
				sha1ecdsa.SetHashAlgorithmIndex(0);
				mod = 3;
			}
			else if (SignatureUtilities.j(alg, "ECDSA-SHA224")) {
				sha1ecdsa.SetHashAlgorithmIndex(1);
				mod = 3;
			}
			else if (SignatureUtilities.j(alg, "ECDSA-SHA256")) {
				sha1ecdsa.SetHashAlgorithmIndex(2);
				mod = 3;
			}
			else if (SignatureUtilities.j(alg, "ECDSA-SHA384")) {
				sha1ecdsa.SetHashAlgorithmIndex(3);
				mod = 3;
			}
			else if (SignatureUtilities.j(alg, "ECDSA-SHA512")) {
				sha1ecdsa.SetHashAlgorithmIndex(4);
				mod = 3;
			}
			else 
			{
				throw new ArchiveException(602, Be("Signature algorithm '{0}' is not supported.", alg));
			}

			byte[] b1, b2;
			// b1 holds the canonical SignedInfo text; b2 is built from the signature value stored
			// in context.N.
			b1 = StringUtils.nc(s.xw());
			b2 = StringUtils.U(context.N.xw());
			
			// RSA and DSA need a usable signerCert; if AK rejects it, checking stops before any
			// crypto runs.
			if (mod == 0 || mod == 1)
			{
				if (!AK(signerCert))
				{
					throw new ArchiveException(611, "Failed to parse certificate: KeyInfo does not contain X509Data or KeyValue.");
				}
			}
			
			if (mod == 0) //RSA
			{
				sha1rsa.SetSignerCertificate(signerCert);
				sha1rsa.SetSignatureValue(b2);
				sha1rsa.SetDataBuffer(b1);

				if (!sha1rsa.VerifyData())
				{
					throw new ArchiveException(604, "Failed to verify signature using SignerCert.");
				}
			}
			else if (mod == 1) //DSA
			{	
				sha1dsa.f(signerCert);
				sha1dsa.m(b2);
				sha1dsa.v(b1);

				if (!sha1dsa.Pu())
				{
					throw new ArchiveException(604, "Failed to verify signature using SignerCert.");
				}
			}
			else if (mod == 3) //ECDSA
			{	
				sha1ecdsa.SetSignerCertificate(signerCert);
				sha1ecdsa.SetSignature(b2);
				sha1ecdsa.SetInputBytes(b1);

				if (!sha1ecdsa.Verify())
				{
					throw new ArchiveException(604, "Failed to verify signature using SignerCert.");
				}
			}
			else {
				// HMAC: computes over b1 with hmacKey, encodes the result as text and compares it
				// with context.N; a missing key throws 604 before any computation.
				ByteBuffer3 t;
				t = new ByteBuffer3();

				sha1hmac.I(false);
				sha1hmac.d(11);
				sha1hmac.S(b1);
				if (this.hmacKey.v() > 0)
				{
					sha1hmac.p(this.hmacKey.m());
				}
				else
				{
					throw new ArchiveException(604, "Failed to verify signature: no HMAC key specified.");
				}
				sha1hmac.m();
				t.v(StringUtils.nK(StringUtils.H(sha1hmac.d(), false)));
				if (!t.Q(context.N.xw())) {
					throw new ArchiveException(604, "Failed to verify signature.");
				}
			}
			
			e("Finished verifying signature value.");
			Bs(90, 0);
		}

		/// <summary>
		/// Digest computation for signing, reported in the 5–45 range, with the whitespace and
		/// line-ending settings from the base class.
		/// </summary>
		private async Task ComputeDigestsAsync()
		{
			DigestVerifier dgstvr;
			dgstvr = new DigestVerifier();
			AS(5);
			AA(45);

			dgstvr.l(k());
			await dgstvr.Pu(this);

			await dgstvr.k(context, base.PreserveWhitespace(), base.NormalizeLineEndings2());
		}

		private void BuildSignedInfo() {
			a(50, 70, 0, 0);

			ApplyCertificateKeyInfo();
			// context.S() runs after the key info is applied, so the certificate data is in the
			// context when SignedInfo is built.
			context.S();

			a(50, 70, 100, 0);
		}

		/// <summary>
		/// Strips CRLF from the encoded certificate; text containing &lt;X509Data&gt; goes to eye.c
		/// and anything else to eye.K. With no certificate nothing changes.
		/// </summary>
		private void ApplyCertificateKeyInfo()
		{
			if (certificate != null)
			{
				ByteBuffer3 certEncoded = new ByteBuffer3();

				certEncoded.o(certificate.e(false));

				certEncoded.U("\r\n", "");

				if (certEncoded.EE("<X509Data>"))
				{
					context.eye.c.v(certEncoded.xw());
				}
				else
				{
					context.eye.K.v(certEncoded.xw());
				}
			}
		}
		
		/// <summary>
		/// Writes the finished signature under parentPath with the chosen relationship, passing the
		/// certificate and HMAC key, in the 75–95 range.
		/// </summary>
		private async Task WriteSignatureAsync()
		{
			SignatureWriter j;
			j = new SignatureWriter();
			AS(75);
			AA(95);
			EmitDebugOutput(true);

			j.l(k());

			await j.Pu(this);

			await j.S(this, parentPath.xw(), signatureRelationship, base.PreserveWhitespace(), base.NormalizeLineEndings2(), context, certificate, this.hmacKey);
		}
		
		/// <summary>
		/// Uses DigestVerifier.S to check digests, whereas signing uses DigestVerifier.k to compute
		/// them; both read the same context.
		/// </summary>
		private async Task VerifyDigestsAsync()
		{
			e("Verifying digest value for all references.");
			DigestVerifier j;
			j = new DigestVerifier();

			j.l(k());

			await j.Pu(this);

			await j.S(context, base.PreserveWhitespace(), base.NormalizeLineEndings2());

			e("Finished verifying digest value for all references.");
		}
	}
}
