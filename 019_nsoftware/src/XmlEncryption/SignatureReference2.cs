/*
 * Holds one signature reference, made up of its element path, URI, digest algorithm, digest value,
 * comma-separated transform list and matching prefix list, along with its own DigestPipe2 that
 * computes the digest. Canonicalize configures the pipe from those fields. AddTransform then
 * receives document text chunk by chunk and, on the finishing call, stores the pipe's result as
 * the digest value. ReferenceVerifier drives this sequence for every reference, and
 * SignatureContext2 reads and sets the fields when it parses or writes the Reference markup. Every
 * instance starts from the Reset defaults.
 */
namespace XmlEncryption
{
	using System;

	/// <summary>
	/// This class contains the data of the reference XML element.
	/// </summary>
	internal sealed class SignatureReference2 : ICloneable
    {
		/// <summary>
		/// True if the reference is skipped in digest processing.
		/// </summary>
        private bool isOmitted;

		/// <summary>
		/// Canonicalize, compute digest value and store the result.
		/// </summary>
		/// <param name="sink">
		/// The data source.
		/// </param>
		/// <param name="verifying">
		/// True when verifying; the enveloped signature is then skipped.
		/// </param>
		/// <param name="preserveWhitespace">
		/// True if whitespace is preserved in canonicalization.
		/// </param>
		/// <param name="normalizeLineEndings">
		/// True if line endings are normalized in canonicalization.
		/// </param>
		/// <param name="signaturePath">
		/// Path of the signature element, or null for the default.
		/// </param>
        public void Canonicalize(IXmlSink2 sink, bool verifying, bool preserveWhitespace, bool normalizeLineEndings, string signaturePath)
        {
			StringList transforms = new StringList();
            StringList prefixLists = new StringList();
			// The pipe is reset and reconfigured on each call, so a second Canonicalize discards
			// any earlier pass.
			this.digestPipe.ResetPipe();
			this.digestPipe.SetSink(sink);
			this.digestPipe.SetByteCount(0L);
			this.digestPipe.SetAlgorithm(GetDigestAlgorithm());
			this.digestPipe.WriteTokens(this.GetTransformAlgorithms(), ",", transforms);
			// Transforms and prefix lists are split on commas and paired by position.
			this.digestPipe.WriteTokensRaw(this.GetInclusivePrefixes(), ",", prefixLists);
			bool hasTransform = false;
			bool lastEnveloped = false;
			for (int index = 0; index < transforms.k(); index++)
			{
				// An ENVELOPED transform only adds a processor when verifying, using signaturePath
				// or "Signature". When signing it is skipped, because the signature is not in the
				// document yet.
				if (AlgorithmNameMapper.IsMatch("ENVELOPED", transforms.k(index)))
				{
					lastEnveloped = true;
					if (verifying)
					{
						this.digestPipe.AddBasicProcessor(signaturePath == null ? "Signature" : signaturePath, 1);
					}
					continue;
				}
				lastEnveloped = false;
				hasTransform = true;
				this.digestPipe.AddCanonicalProcessor(transforms.k(index), GetElementPath(), preserveWhitespace, normalizeLineEndings, prefixLists.k(index));
			}
			// When the list ends with ENVELOPED, whitespace is always preserved in the final
			// canonicalization, overriding the caller's setting.
			if (lastEnveloped)
			{
				preserveWhitespace = true;
			}
			// A final C14N step with no element path and no prefix list always closes the chain.
			this.digestPipe.AddCanonicalProcessor("C14N", "", preserveWhitespace, normalizeLineEndings, "");
			// The element path gets its own basic step only when no non-enveloped transform was
			// added. For ENVELOPED alone while verifying, the chain is the Signature step, then
			// the final C14N with whitespace preserved, then the element-path step. With the
			// default C14N list, the chain is C14N at "/" followed by the final C14N.
			if (!hasTransform)
                this.digestPipe.AddBasicProcessor(GetElementPath(), 0);
        }
		
		/// <summary>
		/// XML element path of the reference.
		/// </summary>
		private ByteBuffer elementPath = new ByteBuffer();

		/// <summary>
		/// URI of the reference.
		/// </summary>
		private ByteBuffer uri = new ByteBuffer();

		/// <summary>
		/// Digest algorithm.
		/// </summary>
        private ByteBuffer digestAlgorithm = new ByteBuffer();
		
		/// <summary>
		/// Digest value.
		/// </summary>
        private ByteBuffer digestValue = new ByteBuffer();

		/// <summary>
		/// Transform algorithms, comma separated.
		/// </summary>
		private ByteBuffer transformAlgorithms = new ByteBuffer();

		/// <summary>
		/// InclusiveNamespace list.
		/// </summary>
		private ByteBuffer inclusivePrefixes = new ByteBuffer();

		/// <summary>
		/// Digest computer.
		/// </summary>
		private DigestPipe2 digestPipe = new DigestPipe2();

		/// <summary>
		/// Create a new instance of <c>SignatureReference2</c>.
		/// </summary>
		/// <param name="path">
		/// XML element path of the reference.
		/// </param>
		/// <param name="referenceUri">
		/// URI of the reference.
		/// </param>
		/// <param name="algorithm">
		/// Digest algorithm of the reference.
		/// </param>
		/// <param name="value">
		/// Digest value provided in the signature XML.
		/// </param>
		/// <param name="transforms">
		/// Transform algorithms of the reference.
		/// </param>
		public SignatureReference2(string path, string referenceUri, string algorithm, string value, string transforms)
        {
            // Reset runs first so inclusivePrefixes and isOmitted get their defaults; the five
            // arguments then replace the rest.
            this.Reset();
            this.elementPath.l(path);
            this.uri.l(referenceUri);
            this.digestAlgorithm.l(algorithm);
            this.digestValue.l(value);
            this.transformAlgorithms.l(transforms);
        }

		/// <summary>
		/// Create a new instance of <c>SignatureReference2</c>.
		/// </summary>
        public SignatureReference2()
        {
            this.Reset();
        }
		
		/// <summary>
		/// Reset the content of the object.
		/// </summary>
        public void Reset()
        {
			// The defaults are path "/", a SHA1 digest and a single C14N transform. isOmitted is
			// assigned nowhere else in this class, so it stays false.
			this.elementPath.l("/");
			this.uri.G();
			this.digestAlgorithm.l("SHA1");
			this.digestValue.G();
			this.transformAlgorithms.l("C14N");
			this.inclusivePrefixes.G();
			this.isOmitted = false;
        }

		/// <summary>
		/// Feed document data and, at the end, store the computed digest value.
		/// </summary>
		/// <param name="data">
		/// The data source.
		/// </param>
		/// <param name="finish">
		/// True at the end of the document.
		/// </param>
		public void AddTransform(string data, bool finish)
        {
            // Every chunk goes into the pipe. The digest is stored only on the finishing call and
            // only when the pipe has processors; otherwise the earlier value stays.
            this.digestPipe.ProcessInput(data, finish);
			if (finish)
			{
				if (this.digestPipe.GetProcessorCount() > 0L)
				{
					this.SetDigestValue(this.digestPipe.GetResult());
				}
			}
        }
		
		/// <summary>
		/// Get the XML element that is associated with the reference.
		/// </summary>
		public string GetElementPath()
        {
            return this.elementPath.c();
        }
		
		/// <summary>
		/// Get the URI of the reference.
		/// </summary>
		public string GetUri()
        {
            return this.uri.c();
        }
		
		/// <summary>
		/// Get the digest algorithm.
		/// </summary>
		public string GetDigestAlgorithm()
        {
            return this.digestAlgorithm.c();
		}

		/// <summary>
		/// Get the digest value provided in the signature XML.
		/// </summary>
		public string GetDigestValue()
        {
            return this.digestValue.c();
        }

		/// <summary>
		/// Get the transform algorithm.
		/// </summary>
		public string GetTransformAlgorithms()
        {
            return this.transformAlgorithms.c();
        }

		/// <summary>
		/// Get the InclusiveNamespace list.
		/// </summary>
		public string GetInclusivePrefixes()
        {
            return this.inclusivePrefixes.c();
        }

		/// <summary>
		/// True if the reference is skipped in digest processing.
		/// </summary>
		public bool IsOmitted()
        {
            return this.isOmitted;
        }

		/// <summary>
		/// Set the XML element that is associated with the reference.
		/// </summary>
		public void SetElementPath(string value)
        {
            this.elementPath.l(value);
        }

		/// <summary>
		/// Set the URI of the reference.
		/// </summary>
		public void SetUri(string value)
        {
            this.uri.l(value);
        }

		/// <summary>
		/// Set the digest algorithm.
		/// </summary>
		public void SetDigestAlgorithm(string value)
        {
            this.digestAlgorithm.l(value);
        }

		/// <summary>
		/// Set the digest value provided in the signature XML.
		/// </summary>
		public void SetDigestValue(string value)
        {
            this.digestValue.l(value);
        }

		/// <summary>
		/// Set the transform algorithm.
		/// </summary>
		public void SetTransformAlgorithms(string value)
        {
            this.transformAlgorithms.l(value);
        }

		/// <summary>
		/// Set the InclusiveNamespace list.
		/// </summary>
		public void SetInclusivePrefixes(string value)
        {
            this.inclusivePrefixes.l(value);
        }

		public object Clone()
		{
            // The copy is built from the text fields and gets a new DigestPipe2 of its own, so the
            // two never share digest state.
            SignatureReference2 copy = new SignatureReference2(this.elementPath.c(), this.uri.c(), this.digestAlgorithm.c(), this.digestValue.c(), this.transformAlgorithms.c());
            copy.SetInclusivePrefixes(this.GetInclusivePrefixes());
            return copy;
		}
	}
}
