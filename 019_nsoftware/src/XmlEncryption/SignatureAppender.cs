/*
 * Inserts a finished signature element into the document as it streams through, at a point chosen
 * by an XPath and a relationship value. AppendSignature copies its inputs into fields, sets the
 * XPath filter, runs the pass and fails with 608 if no insertion point was met. EmitDefault
 * watches the events, and on the first one that qualifies it calls ComputeSignatureElement, which
 * computes the SignatureValue with the namespaces in scope at that point. It then writes the
 * rebuilt SignatureXml next to the event's own text. All output and the final Finish go to the
 * IFileSettings target passed in, which during signing is the SignatureEngine.
 */
namespace XmlEncryption
{
	/// <summary>
	/// Helper class that appends the signature XML element to
	/// the XML document.
	/// </summary>
	internal sealed class SignatureAppender : XmlProcessor
    {
		/// <summary>
		/// True if the signature element has been appended.
		/// </summary>
		private bool appended;

		/// <summary>
		/// Where the signature goes relative to the matched element.
		/// </summary>
        private int location;

		/// <summary>
		/// True if whitespace is preserved in canonicalization.
		/// </summary>
		private bool preserveWhitespace;

		/// <summary>
		/// True if line endings are normalized in canonicalization.
		/// </summary>
		private bool normalizeLineEndings;
		
		/// <summary>
		/// The signature XPath.
		/// </summary>
		private ByteBuffer xpath = new ByteBuffer();

		/// <summary>
		/// HMAC key.
		/// </summary>
        private ByteBuffer2 hmacKey = new ByteBuffer2();

		/// <summary>
		/// The signature data.
		/// </summary>
		private SignatureContext2 signature;

		/// <summary>
		/// The event firing object.
		/// </summary>
		private IFileSettings eventTarget;

		/// <summary>
		/// The signing certificate.
		/// </summary>
		private CertificateHandle certificate;
		
		/// <summary>
		/// Create a new instance of <c>SignatureAppender</c>.
		/// </summary>
		public SignatureAppender() : base(null, new object())
        {
            // These defaults only hold until AppendSignature overwrites every one of these fields.
            this.appended = false;
			this.preserveWhitespace = false;
			this.normalizeLineEndings = true;
            this.hmacKey.b();
            this.location = 0;
        }

		/// <summary>
		/// Append the signature element to XML document.
		/// </summary>
		/// <param name="target">
		/// The event firing object.
		/// </param>
		/// <param name="signatureXPath">
		/// XPath pointing to the location of the XML document
		/// where the signature is to be appended.
		/// </param>
		/// <param name="relationship">
		/// Where the signature goes relative to the matched element.
		/// </param>
		/// <param name="keepWhitespace">
		/// True if whitespace is preserved in canonicalization.
		/// </param>
		/// <param name="normalize">
		/// True if line endings are normalized in canonicalization.
		/// </param>
		/// <param name="signatureData">
		/// The signature data.
		/// </param>
		/// <param name="signingCertificate">
		/// The signing certificate.
		/// </param>
		/// <param name="key">
		/// HMAC key.
		/// </param>
		public void AppendSignature(IFileSettings target, string signatureXPath, int relationship, bool keepWhitespace, bool normalize, SignatureContext2 signatureData,
			CertificateHandle signingCertificate, ByteBuffer2 key)
        {
			this.eventTarget = target;
			this.certificate = signingCertificate;
			this.signature = signatureData;
			// Reset on each call, so the 608 check below reflects only this pass.
			this.appended = false;
			this.location = relationship;
			this.preserveWhitespace = keepWhitespace;
			this.normalizeLineEndings = normalize;
            this.hmacKey.T(key.Y(), key.c());
            this.SetFilters(signatureXPath);
			SetMode(2);
			// The XPath is also kept in xpath, which EmitDefault uses to tell the root-element
			// default from a filtered match.
			this.xpath.l(signatureXPath);
			((AlgorithmNameMapper)(this)).NotifyStart("Starting to append Signature XML element.");
			NotifyEnd(FormatOne("XPath: {0}", signatureXPath));
            ReportPosition(0, 0);
            ((IFileSettings)(this)).FlushPending();
			ReportPosition(100, 0);
			((AlgorithmNameMapper)(this)).NotifyStart("Append of Signature XML element done.");
			// appended is only set inside EmitDefault, so false here means no event in the whole
			// pass qualified as an insertion point.
			if (!this.appended)
			{
				throw new EngineException(608, "Invalid SignatureXPath value.");
			}
        }

		protected internal override void EmitDefault(int kind, string text, string namespaceUri, string qualifiedName, string attributes)
		{
			AdvanceOffset(ByteArrayHelper.nw(text).Length, 0);
			// After one insertion every later event falls straight through to base.EmitDefault, so
			// at most one signature is written per pass.
			if (!this.appended)
			{
				/* We are to find a valid insertion point for the signature element. */
				if (this.xpath.l() == 0 || this.xpath.AA("/"))
				{
					/* 
					 * Insert the signature element at the end of the
					 * root element.
					 */
					if (kind == 2 && GetFrameCount() == 1)
					{
						// With an empty or "/" XPath the insertion point is the kind 2 event at
						// frame count 1; the signature is written here, and the event's own text
						// follows through the base.EmitDefault call at the end of the method.
						this.appended = true;
						NotifyEnd("XPath found, appending signature element.");
						ComputeSignatureElement();
						NotifyEnd(FormatOne("Signature element: {0}", this.signature.SignatureXml.c()));
						this.HandleOutput(0, this.signature.SignatureXml.c());
					}
				}
				else
				{
					// For any other XPath the first kind 2 event whose current frame reports
					// IsFound is taken.
					if (kind == 2)
					{
						NamespaceMapping frame = GetCurrentFrame();
						if (frame.IsFound())
						{
							this.appended = true;
							NotifyEnd("XPath found, appending signature element.");
							// The signature value is computed at the insertion point, so the
							// namespaces gathered for it are the ones in scope there.
							ComputeSignatureElement();
							NotifyEnd(FormatOne("Signature element: {0}", this.signature.SignatureXml.c()));
							// location 0 writes the signature ahead of the event's text, and 1
							// writes it after.
							if (this.location == 0)
							{
								this.HandleOutput(0, this.signature.SignatureXml.c());
								base.EmitDefault(kind, text, namespaceUri, qualifiedName, attributes);
							}
							else if (this.location == 1)
							{
								base.EmitDefault(kind, text, namespaceUri, qualifiedName, attributes);
								this.HandleOutput(0, this.signature.SignatureXml.c());
							}
							// Returning skips the fall-through call below, which would otherwise
							// emit the event's text a second time.
							return;
						}
					}
				}
			}
			base.EmitDefault(kind, text, namespaceUri, qualifiedName, attributes);
		}

		/// <summary>
		/// Generate the signature element string.
		/// </summary>
		private void ComputeSignatureElement()
		{
			StringList prefixes = new StringList();
			ByteBuffer element = new ByteBuffer();
			NamespaceMapping frame = GetCurrentFrame();
			ReportPosition(40, 0);
			CollectNamespaces(prefixes);
			frame.CopyAllPrefixes(prefixes);
			// When namespaces are in scope, the signature text is wrapped in a doc element that
			// declares each prefix with the URI from ResolvePrefix, so the value is computed with
			// the same bindings the signature will have once inserted.
			if (prefixes.k() > 0)
			{
				element.S("<doc ");
				for (int index = 0; index < prefixes.k(); index++)
				{
					string prefix = prefixes.k(index);
					string uri = ResolvePrefix(prefix, true);
					element.S(FormatTwo("{0}=\"{1}\" ", prefix, uri));
				}
				element.S(">");
				element.S(this.signature.SignatureXml.c());
				element.S("</doc>");
			}
			else
			{
				element.S(this.signature.SignatureXml.c());
			}
			ByteBuffer signatureValue = new ByteBuffer();
			SignatureValueCalculator calculator = new SignatureValueCalculator();
			IXmlSink2 sink = ((AlgorithmNameMapper)(this)).GetSink();
			bool previousState = false;
			if (sink != null)
			{
				// The value LO reports before the calculation is handed back to hy afterwards, so
				// false is in force only while the calculator runs.
				previousState = sink.LO();
				sink.hy(false);
			}

			calculator.SetSink(sink);
			calculator.CalculateSignatureValue(element.c(), signature.CanonicalizationMethod.c(), preserveWhitespace, normalizeLineEndings, signature.SignatureMethod.c(), this.certificate, hmacKey, signatureValue);
			this.signature.SignatureValue.l(signatureValue.c());
			// Rebuilding after SignatureValue is stored makes the SignatureXml written out carry
			// the new value; BuildSignatureXml also derives its KeyInfo flag from SignatureValue.
			this.signature.BuildSignatureXml();
			this.ReportPosition(80, 0);
			if (sink != null)
			{
				sink.hy(previousState);
			}
		}

		/// <summary>
		/// Forward to the event firing object.
		/// </summary>
		protected internal override void Finish()
        {
            // base.Finish runs before the target's Finish.
            base.Finish();
            eventTarget.Finish();
        }

		/// <summary>
		/// Forward to the event firing object.
		/// </summary>
		protected internal override void HandleOutput(int kind, string text)
        {
            // All output, the signature text included, bypasses this processor and goes straight
            // to the target set in AppendSignature.
            eventTarget.HandleOutput(kind, text);
        }
	}
}
