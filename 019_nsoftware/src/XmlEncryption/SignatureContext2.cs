/*
 * Holds the contents of one XML signature element and converts between that data and its XML text.
 * ProcessSignature reads SignatureXml through XPath lookups into the id, algorithm, value and
 * reference fields, then rewrites the algorithm values into the short names the rest of the code
 * compares against. BuildSignatureXml goes the other way: it unmaps those names and writes a
 * ds-prefixed Signature element back into SignatureXml. Each entry in References is a
 * SignatureReference2 whose comma-separated transform and prefix lists are aligned by position.
 * ResetState restores the defaults between signatures, and the scratch buffer is shared by
 * GetLocalName and BuildIndexedPath.
 */
namespace XmlEncryption
{
	using System;

	/// <summary>
	/// This class contains the data of the signature XML element.
	/// </summary>
	internal sealed class SignatureContext2 : AlgorithmNameMapper
	{
		/// <summary>
		/// True to omit the ds prefix and the enveloped-signature transform.
		/// </summary>
		public bool OmitDsPrefix = false;

		/// <summary>
		/// Temporary variable.
		/// </summary>
		private ByteBuffer scratch = new ByteBuffer();
		
		/// <summary>
		/// SignatureId attribute.
		/// </summary>
		public ByteBuffer SignatureId = new ByteBuffer();

		/// <summary>
		/// CanonicalizationMethod attribute.
		/// </summary>
		public ByteBuffer CanonicalizationMethod = new ByteBuffer();

		/// <summary>
		/// SignatureMethod attribute.
		/// </summary>
		public ByteBuffer SignatureMethod = new ByteBuffer();

		/// <summary>
		/// SignatureValue element string.
		/// </summary>
		public ByteBuffer SignatureValue = new ByteBuffer();

		/// <summary>
		/// Signature element string.
		/// </summary>
		public ByteBuffer SignatureXml = new ByteBuffer();

		/// <summary>
		/// Path of the signature element.
		/// </summary>
		public ByteBuffer SignatureXPath = new ByteBuffer();

		/// <summary>
		/// PrefixList of the canonicalization method's InclusiveNamespaces.
		/// </summary>
		public ByteBuffer InclusiveNamespaces = new ByteBuffer();

		/// <summary>
		/// The reference list
		/// </summary>
		public AttributeList References = new AttributeList();

		/// <summary>
		/// The info data of the signature.
		/// </summary>
		public KeyInfoBuilder2 KeyInfo = new KeyInfoBuilder2();

		/// <summary>
		/// Create a new instance of <c>SignatureContext2</c>.
		/// </summary>
		public SignatureContext2()
		{
			Reset();
		}

		/// <summary>
		/// Reset the content of the object.
		/// </summary>
		public override void Reset()
		{
			ResetState(false);
		}
		
		/// <summary>
		/// Reset the content of the object.
		/// </summary>
		/// <param name="keepKeyInfo">
		/// Keep the key info if true.
		/// </param>
		public void ResetState(bool keepKeyInfo)
		{
			SignatureId.G();
			// These are short names, not URIs: ProcessSignature maps parsed Algorithm values into
			// this form, and BuildSignatureXml unmaps them when writing.
			this.CanonicalizationMethod.l("C14N");
			this.SignatureMethod.l("RSA-SHA1");
			SignatureValue.G();
			SignatureXml.G();
			this.References.Clear();
			InclusiveNamespaces.G();
			// SignatureEngine passes true when it moves on to the next signature during
			// verification, so KeyInfo carries over while every other field is reset.
			if (!keepKeyInfo)
			{
				KeyInfo.yR();
			}
			OmitDsPrefix = false;
		}

		/// <summary>
		/// Load a single signature element.
		/// </summary>
		/// <param name="processor">
		/// The method that resolves external XML.
		/// </param>
		/// <param name="certificate">
		/// Receives the certificate parsed from KeyInfo.
		/// </param>
		public void ProcessSignature(XmlEncryptionProcessor processor, CertificateHandle certificate)
		{
			XmlBaseWriter reader = new XmlBaseWriter(null, new object());
			NotifyEnd("Parsing signature element:");
			NotifyEnd(SignatureXml.c());
			reader.kw(true);
			reader.OF(SignatureXml.c());
			// Each lookup writes straight into its field; the lookup paths carry no namespace
			// prefix.
			ReadAttributeValue(reader, "/Signature", "id", SignatureId);
			ReadAttributeValue(reader, "/Signature/SignedInfo/CanonicalizationMethod", "Algorithm", this.CanonicalizationMethod);
			ReadAttributeValue(reader, "/Signature/SignedInfo/CanonicalizationMethod/InclusiveNamespaces", "PrefixList", InclusiveNamespaces);
			ReadAttributeValue(reader, "/Signature/SignedInfo/SignatureMethod", "Algorithm", this.SignatureMethod);
			ReadAttributeText(reader, "/Signature/SignatureValue", SignatureValue);
			ParseReferences(reader);
			// Both Algorithm values are rewritten in place only after all reads. Later
			// comparisons, such as the HMAC-SHA1 test just below and the algorithm choice in
			// SignatureEngine, use the rewritten form.
			MapC14nUri(this.CanonicalizationMethod.c(), this.CanonicalizationMethod);
			MapSignatureUri(this.SignatureMethod.c(), this.SignatureMethod);
			NotifyEnd("Finished parsing signature element:");
			NotifyEnd(AppendFormat("SignatureId            =", SignatureId.c()));
			NotifyEnd(AppendFormat("CanonicalizationMethod =", this.CanonicalizationMethod.c()));
			NotifyEnd(AppendFormat("SignatureMethod        =", this.SignatureMethod.c()));
			NotifyEnd(AppendFormat("SignatureValue         =", SignatureValue.c()));
			// GetLine only logs the references just parsed.
			GetLine();
			// KeyInfo is parsed last; the final argument is false only when SignatureMethod is
			// HMAC-SHA1.
			this.KeyInfo.ParseKeyInfo(processor, reader, SignatureXml.c(), "/Signature", certificate, 
				!AlgorithmNameMapper.IsMatch(this.SignatureMethod.c(), "HMAC-SHA1"));
		}

		/// <summary>
		/// Generate the resulting signature string.
		/// </summary>
		public void BuildSignatureXml()
		{
			ByteBuffer xml = new ByteBuffer();
			ByteBuffer idAttribute = new ByteBuffer();
			ByteBuffer canonicalization = new ByteBuffer();
			ByteBuffer signatureMethod = new ByteBuffer();
			ByteBuffer keyInfo = new ByteBuffer();
			// The Id attribute is built only when the SignatureId test passes, and it goes in
			// front of the namespace declaration in the start tag.
			if (SignatureId.l() > 0)
			{
				idAttribute.l(FormatOne("Id=\"{0}\"", SignatureId.c()));
			}
			UnmapC14nName(this.CanonicalizationMethod.c(), canonicalization);
			UnmapSignatureName(this.SignatureMethod.c(), signatureMethod);
			// The flag follows the SignatureValue test. During signing, the call from
			// SignatureEngine.BuildSignature is made before a value exists and the later call from
			// SignatureAppender after it, so the two can produce different KeyInfo.
			this.KeyInfo.WriteKeyInfo(keyInfo, (SignatureValue.l() > 0));
			xml.S(FormatTwo("<ds:Signature {0}xmlns:ds=\"{1}\">", idAttribute.c(), "http://www.w3.org/2000/09/xmldsig#"));
			xml.S("<ds:SignedInfo>");
			xml.S(FormatOne("<ds:CanonicalizationMethod Algorithm=\"{0}\"></ds:CanonicalizationMethod>", canonicalization.c()));
			xml.S(FormatOne("<ds:SignatureMethod Algorithm=\"{0}\"></ds:SignatureMethod>", signatureMethod.c()));
			for (int index = 0; index < this.References.Count; index++)
			{
				SignatureReference2 reference = (SignatureReference2)(this.References[index]);
				StringList transforms = new StringList();
				StringList prefixLists = new StringList();
				ByteBuffer digestMethod = new ByteBuffer();
				// Both comma lists are split into parallel entries, and each transform name is
				// then unmapped in place into the form written as Algorithm.
				WriteTokens(reference.GetTransformAlgorithms(), ",", transforms);
				WriteTokensRaw(reference.GetInclusivePrefixes(), ",", prefixLists);
				for (int t = 0; t < transforms.k(); t++)
				{
					ByteBuffer name = new ByteBuffer();
					UnmapCanonicalizationName(transforms.k(t), name);
					transforms.k(t, name.c());
				}
				UnmapDigestName(reference.GetDigestAlgorithm(), digestMethod);
				// Omitted references write their URI unchanged, other references with a URI get a
				// leading #, and the else branch writes an empty URI.
				if (((CharsetProvider)this).e(reference.GetUri()) > 0)
				{
					if (reference.IsOmitted())
					{
						xml.S(FormatOne("<ds:Reference URI=\"{0}\">", reference.GetUri()));
					}
					else
					{
						xml.S(FormatOne("<ds:Reference URI=\"#{0}\">", reference.GetUri()));
					}
				}
				else
				{
					xml.S("<ds:Reference URI=\"\">");
				}
				xml.S("<ds:Transforms>");
				// The enveloped-signature transform is always written first unless OmitDsPrefix is
				// set. With it set none appears at all, because the loop below also skips any
				// enveloped-signature entry in the list.
				if (!OmitDsPrefix)
				{
					xml.S(FormatOne("<ds:Transform Algorithm=\"{0}\"></ds:Transform>", "http://www.w3.org/2000/09/xmldsig#enveloped-signature"));
				}
				for (int t = 0; t < transforms.k(); t++)
				{
					// Skipping here keeps the transform written above from appearing twice.
					if (AlgorithmNameMapper.IsMatch(transforms.k(t), "http://www.w3.org/2000/09/xmldsig#enveloped-signature"))
					{
						continue;
					}
					xml.S(FormatOne("<ds:Transform Algorithm=\"{0}\">", transforms.k(t)));
					// Prefix entries are only used when both lists have the same count, so the
					// entry at t belongs to this transform; an entry that tests empty after the r
					// call adds no InclusiveNamespaces.
					if (transforms.k() == prefixLists.k())
					{
						ByteBuffer prefixes = new ByteBuffer();
						prefixes.l(prefixLists.k(t));
						prefixes.r();
						if (prefixes.l() > 0)
						{
							xml.S(FormatOne("<ec:InclusiveNamespaces xmlns:ec=\"http://www.w3.org/2001/10/xml-exc-c14n#\" PrefixList=\"{0}\"/>", prefixLists.k(t)));
						}
					}
					xml.S("</ds:Transform>");
				}
				xml.S("</ds:Transforms>");
				xml.S(FormatOne("<ds:DigestMethod Algorithm=\"{0}\"></ds:DigestMethod>", digestMethod.c()));
				// The digest is written as currently stored, so when signing, ComputeDigests must
				// run before this method.
				xml.S(FormatOne("<ds:DigestValue>{0}</ds:DigestValue>", reference.GetDigestValue()));
				xml.S("</ds:Reference>");
			}
			xml.S("</ds:SignedInfo>");
			xml.S(FormatOne("<ds:SignatureValue>{0}</ds:SignatureValue>", SignatureValue.c()));
			xml.S(keyInfo.c());
			xml.S("</ds:Signature>");
			SignatureXml.l(xml.c());

			// The rewrite runs over the finished string, KeyInfo markup included. It turns the ds
			// declaration into a default namespace and removes every ds: prefix.
			if (this.OmitDsPrefix)
			{
				SignatureXml.b("xmlns:ds", "xmlns");
				SignatureXml.b("ds:", "");
			}
        }

		/// <summary>
		/// For debugging purpose.
		/// </summary>
		public void GetLine()
		{
			NotifyEnd(FormatInt("{0} references in the signature:", this.References.Count));
			for (int i = 0; i < this.References.Count; i++)
			{
				SignatureReference2 reference = (SignatureReference2)(this.References[i]);
				NotifyEnd(FormatInt("Reference {0}:", i));
				NotifyEnd(AppendFormat("XMLElement      =", reference.GetElementPath()));
				NotifyEnd(AppendFormat("URI             =", reference.GetUri()));
				NotifyEnd(AppendFormat("DigestAlgorithm =", reference.GetDigestAlgorithm()));
				NotifyEnd(AppendFormat("DigestValue     =", reference.GetDigestValue()));
				NotifyEnd(AppendFormat("Transforms      =", reference.GetTransformAlgorithms()));
			}
		}

		/// <summary>
		/// Retrieve all reference element data.
		/// </summary>
		/// <param name="reader">
		/// The parent XML element.
		/// </param>
		private void ParseReferences(XmlBaseWriter reader)
		{
			string signedInfoPath = "/Signature/SignedInfo";
			// Without SignedInfo no references are added, and References stays as ResetState left
			// it.
			if (!reader.kp(signedInfoPath))
			{
				return;
			}

			reader.kC(signedInfoPath);
			int count = reader.Ah();
			for (int index = 0; index < count; index++)
			{
				// SignedInfo is selected again on each iteration because the reads below use the
				// same reader.
				reader.kC(signedInfoPath);
				// index counts every SignedInfo child, so non-Reference children are skipped but
				// still take positions. With CanonicalizationMethod, SignatureMethod and one
				// Reference, the reference is child 2 and its path ends in /[3].
				if (!AlgorithmNameMapper.IsMatch(this.GetLocalName(reader, index), "Reference"))
				{
					continue;
				}
				SignatureReference2 reference = new SignatureReference2();
				ByteBuffer referencePath = new ByteBuffer();
				ByteBuffer uri = new ByteBuffer();
				ByteBuffer digestMethod = new ByteBuffer();
				ByteBuffer digestValue = new ByteBuffer();
				ByteBuffer transforms = new ByteBuffer();
				ByteBuffer prefixLists = new ByteBuffer();
				ByteBuffer transform = new ByteBuffer();
				ByteBuffer prefixList = new ByteBuffer();
				referencePath.l(BuildIndexedPath(signedInfoPath, "/", index));
				ReadAttributeValue(reader, referencePath.c(), "URI", uri);
				ReadAttributeValue(reader, AppendFormat(referencePath.c(), "/DigestMethod"), "Algorithm", digestMethod);
				ReadAttributeText(reader, AppendFormat(referencePath.c(), "/DigestValue"), digestValue);
				MapDigestUri(digestMethod.c(), digestMethod);

				string transformsPath = AppendFormat(referencePath.c(), "/Transforms");
				if (reader.kp(transformsPath))
				{
					reader.kC(transformsPath);
					int transformCount = reader.Ah();
					for (int t = 0; t < transformCount; t++)
					{
						reader.kC(AppendFormat(referencePath.c(), "/Transforms"));
						if (!AlgorithmNameMapper.IsMatch(GetLocalName(reader, t), "Transform"))
						{
							continue;
						}
						ByteBuffer transformPath = new ByteBuffer();
						transformPath.l(BuildIndexedPath(referencePath.c(), "/Transforms/", t));
						reader.kC(transformPath.c());
						ReadAttributeValue(reader, transformPath.c(), "Algorithm", transform);
						MapCanonicalizationUri(transform.c(), transform);
						// A comma goes into both lists for every t above 0, which keeps positions
						// aligned. For two transforms where only the second has PrefixList "ds",
						// transforms gets two names and prefixLists becomes ",ds".
						if (t > 0)
						{
							transforms.S(",");
							prefixLists.S(",");
						}
						transforms.S(transform.c());
						transformPath.S("/InclusiveNamespaces");
						// Cleared before each read so that a transform without InclusiveNamespaces
						// adds an empty entry instead of repeating the previous list.
						prefixList.G();
						ReadAttributeValue(reader, transformPath.c(), "PrefixList", prefixList);
						prefixLists.S(prefixList.c());
					}
				}
				reference.SetUri(uri.c());
				reference.SetDigestAlgorithm(digestMethod.c());
				reference.SetDigestValue(digestValue.c());
				reference.SetTransformAlgorithms(transforms.c());
				reference.SetInclusivePrefixes(prefixLists.c());
				// Only the URI, digest and list fields are set, so the element path stays at the
				// "/" that SignatureReference2.Reset gives.
				this.References.Add(reference);
			}
		}

		/// <summary>
		/// Get the tag name of a XML element.
		/// </summary>
		private string GetLocalName(XmlBaseWriter reader, int index)
		{
			// The prefix up to the first colon is removed, so both ds:Reference and Reference
			// compare equal to Reference.
			XmlElementNode element = (XmlElementNode)(reader.AM()[index]);
			this.scratch.l(element.k());
			int colon = this.scratch.Af(":");
			if (colon >= 0)
			{
				this.scratch.AS(colon + 1);
			}
			return this.scratch.c();
		}

		/// <summary>
		/// Built from path, separator, "[", index + 1 and "]", which gives a 1-based step such as
		/// /Signature/SignedInfo/[3] for index 2; the text lives in the shared scratch buffer.
		/// </summary>
		private string BuildIndexedPath(string path, string separator, int index)
		{
			this.scratch.l(path);
			this.scratch.S(separator);
			this.scratch.S("[");
			this.scratch.f(index + 1);
			this.scratch.S("]");
			return this.scratch.c();
		}
	}
}
