/*
 * Collects the text of every Signature element in the xmldsig namespace as the document streams
 * through, together with a rendered path for each. While outside a signature, a start event for
 * such an element begins a new entry with a rebuilt start tag that declares the namespaces in
 * scope, so the copied text can be parsed on its own. Inside a signature, event text is appended
 * until a closing Signature event ends the entry. FindSignatures clears all state, runs the pass
 * and copies both lists to the caller in the same order, so the signature and the scope at one
 * index belong together.
 */
namespace XmlEncryption
{
	/// <summary>
	/// Helper class that finds the XML signature within an XML document.
	/// </summary>
	internal sealed class SignatureFinder : XmlProcessor
    {
		/// <summary>
		/// True if we are in Signature element.
		/// </summary>
		private bool insideSignature = false;
		
		/// <summary>
		/// Signature element strings.
		/// </summary>
        private StringList signatureElements = new StringList();

		/// <summary>
		/// Namespace scope stored with the signature element.
		/// </summary>
        private StringList namespaceScopes = new StringList();

		/// <summary>
		/// The signature element being collected.
		/// </summary>
        private ByteBuffer currentSignature = new ByteBuffer();

		/// <summary>
		/// Create a new instance of <c>SignatureFinder</c>.
		/// </summary>
		public SignatureFinder() : base(null, new object())
        {
        }

		/// <summary>
		/// Find all signatures in the XML document.
		/// </summary>
		/// <param name="signatures">
		/// Output: The signature elements.
		/// </param>
		/// <param name="scopes">
		/// Output: The namespace scopes.
		/// </param>
        public void FindSignatures(StringList signatures, StringList scopes)
        {
			((AlgorithmNameMapper)(this)).NotifyStart("Finding all signature elements.");
			// State from an earlier call is dropped and the caller's lists are emptied, so both
			// end up holding only this document's results.
			currentSignature.G();
			signatureElements.m();
			this.namespaceScopes.m();
            insideSignature = false;
			signatures.m();
			scopes.m();
			ReportPosition(0, 0);
            ((IFileSettings)(this)).FlushPending();
			ReportPosition(100, 0);
			((AlgorithmNameMapper)(this)).NotifyStart(FormatInt("{0} signature elements found.", signatureElements.k()));
			for (int index = 0; index < signatureElements.k(); index++)
			{
				signatures.U(signatureElements.k(index));
				scopes.U(this.namespaceScopes.k(index));
				NotifyEnd(FormatInt("Signarue {0}:", index));
				NotifyEnd(signatureElements.k(index));
			}
			((AlgorithmNameMapper)(this)).NotifyStart("Finished finding signature elements.");
		}

		protected internal override void EmitDefault(int kind, string text, string namespaceUri, string qualifiedName, string attributes)
		{
			AdvanceOffset(ByteArrayHelper.nw(text).Length, 0);
			// The closing test comes first, so the closing text is added before the entry is
			// stored, and RenderPath at that moment gives the scope saved beside it.
			if (kind == 2 && MatchesNodeSet(qualifiedName, "Signature", "http://www.w3.org/2000/09/xmldsig#"))
			{
				/* We've just passed a signature element. */
                insideSignature = false;
				currentSignature.S(text);
				signatureElements.U(currentSignature.c());
				namespaceScopes.U(RenderPath());
				currentSignature.G();
			}
			else if (this.insideSignature)
			{
				// Because this branch precedes the start test, a Signature start inside an open
				// entry is copied as plain text, and the first closing Signature ends the entry.
				currentSignature.S(text);
			}
			else if (kind == 1)
			{
				if (MatchesNodeSet(qualifiedName, "Signature", "http://www.w3.org/2000/09/xmldsig#"))
				{
					insideSignature = true;
					ByteBuffer element = new ByteBuffer();
					NotifyEnd("Found Signature element, starting to normalize");
					// The rebuilt start tag takes the place of the event's own text, which is
					// never added.
					NormalizeSignatureElement(qualifiedName, element);
					this.currentSignature.S(element.c());
					NotifyEnd("Normalize succeeded.");
					NotifyText(FormatOne("Signature value with ancestor namespace: {0}", element.c()));
				}
			}
		}

		/// <summary>
		/// Normalize the name, namespace and attribut of the signature element.
		/// </summary>
		private void NormalizeSignatureElement(string name, ByteBuffer result)
		{
			StringList outputPrefixes = new StringList();
			StringList outputValues = new StringList();
			StringList allPrefixes = new StringList();
			StringList allValues = new StringList();
			StringList namespaceNames = new StringList();
			StringList namespaceValues = new StringList();
			NamespaceMapping frame = GetCurrentFrame();
			frame.CopyOutputPrefixes(outputPrefixes);
			frame.CopyAllPrefixes(allPrefixes);
			CollectNamespaces(namespaceNames);
			for (int index = 0; index < namespaceNames.k(); index++)
			{
				namespaceValues.U(ResolvePrefix(namespaceNames.k(index), false));
			}
			ByteBuffer value = new ByteBuffer();
			for (int index = 0; index < outputPrefixes.k(); index++)
			{
				value.G();
				// A failed lookup adds an empty value, so names and values stay aligned by index
				// for AppendAttributes.
				if (frame.FindByOutputNamespace(outputPrefixes.k(index), value))
				{
					outputValues.U(value.c());
				}
				else
				{
					outputValues.U("");
				}
			}
			for (int index = 0; index < allPrefixes.k(); index++)
			{
				value.G();
				if (frame.TryFindPrefix(allPrefixes.k(index), value))
				{
					allValues.U(value.c());
				}
				else
				{
					allValues.U("");
				}
			}
			result.S("<");
			result.S(name);
			// Declarations are written in this order: frame prefixes, then ancestor namespaces,
			// then output prefixes.
			this.AppendAttributes(allPrefixes, allValues, result);
			this.AppendAttributes(namespaceNames, namespaceValues, result);
			this.AppendAttributes(outputPrefixes, outputValues, result);
			result.S(">");
		}

		private void AppendAttributes(StringList names, StringList values, ByteBuffer result)
		{
			for (int index = 0; index < names.k(); index++)
			{
				// Entries with an empty name are skipped, and the value at the same index is
				// skipped with them.
				if (AlgorithmNameMapper.IsMatch(names.k(index), ""))
				{
					continue;
				}
				result.S(" ");
				result.S(names.k(index));
				result.S("=\"");
				result.S(values.k(index));
				result.S("\"");
			}
		}
	}
}
