/*
 * Computes or checks the digest value of every reference in a SignatureContext2 during a single
 * pass over the document. VerifyDigests and ComputeDigests both prime each reference's digest pipe
 * through SignatureReference2.Canonicalize, run the pass through FlushPending, and then inspect
 * the digest each reference ended up holding. While the pass runs, EmitDefault hands each event's
 * text to every non-omitted reference, and Finish closes their pipes, which is where the fresh
 * digest values are stored. The signature field is shared with those callbacks, so a public method
 * must set it before the pass begins.
 */
namespace XmlEncryption
{
	/// <summary>
	/// Helper class that verifies / computes digest value of the references.
	/// </summary>
	internal sealed class ReferenceVerifier : XmlProcessor
	{
		/// <summary>
		/// The signature data holding the references.
		/// </summary>
		private SignatureContext2 signature;
		
		/// <summary>
		/// Digest values given in the signature for each reference.
		/// </summary>
		private StringList expectedDigests = new StringList();

		/// <summary>
		/// Create a new instance of <c>ReferenceVerifier</c>.
		/// </summary>
		public ReferenceVerifier() : base(null, new object())
        {
        }

		/// <summary>
		/// Verifies all reference values against their signature counterparts.
		/// </summary>
		/// <param name="signatureData">
		/// The signature data holding the references.
		/// </param>
		/// <param name="preserveWhitespace">
		/// True if whitespace is preserved in canonicalization.
		/// </param>
		/// <param name="normalizeLineEndings">
		/// True if line endings are normalized in canonicalization.
		/// </param>
        public void VerifyDigests(SignatureContext2 signatureData, bool preserveWhitespace, bool normalizeLineEndings)
        {
			// Stored before anything else because EmitDefault and Finish read signature.References
			// while the pass runs.
			signature = signatureData;
			this.expectedDigests.m();
            // Without a SignatureXPath, null goes to Canonicalize, which then uses "Signature" for
            // the enveloped step.
            string signaturePath = signature.SignatureXPath.l() > 0 ? signature.SignatureXPath.c() : null;
			for (int index = 0; index < signature.References.Count; index++)
			{
				SignatureReference2 reference = (SignatureReference2)(signature.References[index]);
                // The digest taken from the signature is handed to expectedDigests before
                // SetDigestValue overwrites it; the comparison loop below reads expectedDigests at
                // the same index.
                expectedDigests.U(reference.GetDigestValue());
				reference.SetDigestValue("");
                // true selects verifying, so an enveloped transform takes the existing signature
                // element at signaturePath out of the digested data.
                reference.Canonicalize(((AlgorithmNameMapper)(this)).GetSink(), true, preserveWhitespace, normalizeLineEndings, signaturePath);
			}
			ReportPosition(0, 0);
            ((IFileSettings)(this)).FlushPending();
			ReportPosition(100, 0);
			ByteBuffer expected = new ByteBuffer();
			for (int index = 0; index < signature.References.Count; index++)
            {
				SignatureReference2 reference = (SignatureReference2)(signature.References[index]);
				// Omitted references received no text in EmitDefault, so there is no computed
				// digest to compare.
				if (reference.IsOmitted())
				{
					continue;
				}
                expected.l(expectedDigests.k(index));
                // The first mismatching reference aborts verification; references after it are not
                // checked.
                if (!expected.AA(reference.GetDigestValue()))
				{
					ByteBuffer message = new ByteBuffer();
                    // The test through e on the computed digest picks the message: one branch
                    // reports the referenced element as not found, and the other reports the
                    // expected and computed digest values.
                    if (((CharsetProvider)(this)).e(reference.GetDigestValue()) == 0)
					{
                        message.l("Cannot find XMLElement \"{1}\" with URI \"{0}\".");
                        message.b("{0}", reference.GetUri());
                        message.b("{1}", reference.GetElementPath());
                    }
					else
					{
                        message.l("Failed to match digest value for the reference with URI \"{0}\": Expected \"{1}\" but was \"{2}\".");
                        message.b("{0}", reference.GetUri());
                        message.b("{1}", expected.c());
                        message.b("{2}", reference.GetDigestValue());
                    }
                    ((AlgorithmNameMapper)(this)).NotifyStart(FormatInt("Error matching digest {0} value:", index));
                    ((AlgorithmNameMapper)(this)).NotifyStart(message.c());
					// Both lines go out through NotifyStart before the 603 exception leaves the
					// method, so the log also shows the reference index.
					throw new EngineException(603, message.c());
				}
            }
        }

		/// <summary>
		/// Compute all reference values.
		/// </summary>
		/// <param name="signatureData">
		/// The signature data holding the references.
		/// </param>
		/// <param name="preserveWhitespace">
		/// True if whitespace is preserved in canonicalization.
		/// </param>
		/// <param name="normalizeLineEndings">
		/// True if line endings are normalized in canonicalization.
		/// </param>
		public void ComputeDigests(SignatureContext2 signatureData, bool preserveWhitespace, bool normalizeLineEndings)
        {
			signature = signatureData;
			for (int index = 0; index < signature.References.Count; index++)
            {
				SignatureReference2 reference = (SignatureReference2)(signature.References[index]);
				reference.SetDigestValue("");
				// false selects signing: no signature element exists in the document yet, so no
				// enveloped element is removed and no path is needed.
				reference.Canonicalize(((AlgorithmNameMapper)(this)).GetSink(), false, preserveWhitespace, normalizeLineEndings, ((string)(null)));
			}
			ReportPosition(0, 0);
            ((IFileSettings)(this)).FlushPending();
			ReportPosition(100, 0);
			ByteBuffer empty = new ByteBuffer();
			for (int index = 0; index < signature.References.Count; index++)
			{
				SignatureReference2 reference = (SignatureReference2)(signature.References[index]);
				if (reference.IsOmitted())
				{
					continue;
				}
				// A digest that still tests equal to a fresh buffer means the pass stored nothing
				// for this reference, and that is reported as an element that could not be found.
				if (empty.AA(reference.GetDigestValue()))
				{
					ByteBuffer message = new ByteBuffer();
					message.l("Failed to calculate digest value: Cannot find XMLElement \"{1}\" with URI \"{0}\".");
                    message.b("{0}", reference.GetUri());
                    message.b("{1}", reference.GetElementPath());
                    throw new EngineException(603, message.c());
                }
            }
        }

        protected internal override void EmitDefault(int kind, string text, string namespaceUri, string qualifiedName, string attributes)
        {
			// The offset is advanced by the length of the byte array ByteArrayHelper.nw yields for
			// the text, before the text is fanned out to the references.
			AdvanceOffset(ByteArrayHelper.nw(text).Length, 0);
			for (int index = 0; index < signature.References.Count; index++)
            {
				SignatureReference2 reference = (SignatureReference2)(signature.References[index]);
				if (reference.IsOmitted())
				{
					continue;
				}
                // false keeps each pipe open for more text; only Finish passes true.
                reference.AddTransform(text, false);
			}
        }
		
        protected internal override void Finish()
        {
			for (int i = 0; i < signature.References.Count; i++)
            {
				SignatureReference2 reference = (SignatureReference2)(signature.References[i]);
				if (reference.IsOmitted())
				{
					continue;
				}
                // The empty final chunk with true makes AddTransform store each reference's
                // digest; base.Finish only runs after all references are closed.
                reference.AddTransform("", true);
            }
            base.Finish();
        }
	}
}
