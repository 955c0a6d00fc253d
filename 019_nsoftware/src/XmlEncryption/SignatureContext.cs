/*
 * Holds the state of one XML digital signature: id, algorithm names, signature value, raw
 * signature XML, a list of SignatureReference entries and a KeyInfoBuilder. VerifySignature reads
 * SignatureXml into these fields and hands the key information to Processor. BuildSignature goes
 * the other way, rendering the fields into a ds:Signature document stored in SignatureXml.
 * SignatureReference slots map as follows: GetId is the Reference URI attribute,
 * GetInclusivePrefixes the digest value, GetCanonicalizationMethod the comma-joined transforms,
 * and GetKeyInfoName the matching comma-joined PrefixList values.
 */
using System;

namespace XmlEncryption {

internal sealed class SignatureContext : SignatureUtilities {
	public bool UseDefaultPrefix;
	private ByteBuffer3 xmlNamespace = new ByteBuffer3();

	public ByteBuffer3 SignatureId = new ByteBuffer3();
	public ByteBuffer3 CanonicalizationMethod = new ByteBuffer3();
	public ByteBuffer3 SignatureMethod = new ByteBuffer3();
	public ByteBuffer3 SignatureValue = new ByteBuffer3();
	public ByteBuffer3 SignatureXml = new ByteBuffer3();
	public ByteBuffer3 DefaultPrefixList = new ByteBuffer3();

	public ByteBuffer3 InclusiveNamespaces = new ByteBuffer3();
	public EntryList References = new EntryList();
	public KeyInfoBuilder Processor = new KeyInfoBuilder();

	public SignatureContext() : base() {
		ih();
	}

	public override void ih() {
		this.ResetState(false);
	}

	/// <summary>
	/// DefaultPrefixList is not touched here. Processor is reset only when resetGenericSignature is
	/// false, which is the path taken from the constructor through ih.
	/// </summary>
	public void ResetState(bool resetGenericSignature) {
		this.SignatureId.xF();
		this.CanonicalizationMethod.v("C14N");
		this.SignatureMethod.v("RSA-SHA1");
		this.SignatureValue.xF();
		this.SignatureXml.xF();
		this.References.Clear();
		this.InclusiveNamespaces.xF();
		if (!resetGenericSignature) {
			this.Processor.Reset();
		}
		this.UseDefaultPrefix = false;
	}

	/// <summary>
	/// Fields are read from fixed paths rooted at /Signature and references come from
	/// ParseReferences. The two algorithm fields then go through WriteCanonicalName and
	/// WriteSignatureName, which write into the same buffers they read from.
	/// </summary>
	public void VerifySignature(XmlTransformer cfgReferenceParser, CertificateRef httpHelper) 
	{
		XmlNodeContext tmpXml = new XmlNodeContext(null, new object());
		NotifyClose("Parsing signature element:");
		NotifyClose(this.SignatureXml.xw());
		tmpXml.St(true);
		tmpXml.ii(this.SignatureXml.xw());
		CopyAttributeValue(tmpXml, "/Signature", "id", this.SignatureId);
		CopyAttributeValue(tmpXml, "/Signature/SignedInfo/CanonicalizationMethod", "Algorithm", this.CanonicalizationMethod);
		CopyAttributeValue(tmpXml, "/Signature/SignedInfo/CanonicalizationMethod/InclusiveNamespaces", "PrefixList", this.InclusiveNamespaces);
		CopyAttributeValue(tmpXml, "/Signature/SignedInfo/SignatureMethod", "Algorithm", this.SignatureMethod);
		CopyAttributeText(tmpXml, "/Signature/SignatureValue", this.SignatureValue);
		ParseReferences(tmpXml);
		WriteCanonicalName(this.CanonicalizationMethod.xw(), this.CanonicalizationMethod);
		WriteSignatureName(this.SignatureMethod.xw(), this.SignatureMethod);
		NotifyClose("Finished parsing signature element:");
		NotifyClose(AppendTrimmed("SignatureId            =", this.SignatureId.xw()));
		NotifyClose(AppendTrimmed("CanonicalizationMethod =", this.CanonicalizationMethod.xw()));
		NotifyClose(AppendTrimmed("SignatureMethod        =", this.SignatureMethod.xw()));
		NotifyClose(AppendTrimmed("SignatureValue         =", this.SignatureValue.xw()));
		LogReferences();
		// The HMAC-SHA1 test reads SignatureMethod after WriteSignatureName has rewritten it, so
		// it must stay after that call; the flag is false only for that method.
		this.Processor.ParseKeyInfo(cfgReferenceParser, tmpXml, this.SignatureXml.xw(), "/Signature", httpHelper, !MatchesValue(this.SignatureMethod.xw(), "HMAC-SHA1"));
	}

	/// <summary>
	/// SignatureValue and each reference's digest are emitted as they stand, so callers rebuild
	/// after computing them, as SignatureWriter.AppendSignature does. IsEnabled selects a bare URI
	/// over a "#"-prefixed one, and an empty GetId yields URI="".
	/// </summary>
	public void BuildSignature() {
		int i;
		int j;
		ByteBuffer3 xml       = new ByteBuffer3();
		ByteBuffer3 sid       = new ByteBuffer3();
		ByteBuffer3 cmeth     = new ByteBuffer3();
		ByteBuffer3 smethod   = new ByteBuffer3();
		ByteBuffer3 keyin     = new ByteBuffer3();

		// Parse input parameters

		if (this.SignatureId.xu() > 0) {
			sid.v(FormatSingle("Id=\"{0}\"", this.SignatureId.xw()));
		}
		ExpandCanonicalName(this.CanonicalizationMethod.xw(), cmeth);
		ExpandSignatureName(this.SignatureMethod.xw(), smethod);
		this.Processor.WriteKeyInfo(keyin, (this.SignatureValue.xu() > 0));

		xml.k(FormatTwo("<ds:Signature {0}xmlns:ds=\"{1}\">", sid.xw(), "http://www.w3.org/2000/09/xmldsig#"));
		xml.k("<ds:SignedInfo>");
		xml.k(FormatSingle("<ds:CanonicalizationMethod Algorithm=\"{0}\"></ds:CanonicalizationMethod>", cmeth.xw()));
		xml.k(FormatSingle("<ds:SignatureMethod Algorithm=\"{0}\"></ds:SignatureMethod>", smethod.xw()));

		for (i = 0; i < this.References.Count; i++) {
			SignatureReference item = (SignatureReference)this.References[i];
			StringList transformList = new StringList();
			StringList inclusiveNamespacesList = new StringList();
			ByteBuffer3 digalg = new ByteBuffer3();

			// Transforms are split on commas and PrefixList values keep their empty entries, so
			// slot j of each list belongs to the same transform. For example, transforms "A,B"
			// with prefixes ",ds" give two slots each, and only B gets an InclusiveNamespaces
			// element.
			this.WriteTokens(item.GetCanonicalizationMethod(), ",", transformList);
			WriteTokensKeepEmpty(item.GetKeyInfoName(), ",", inclusiveNamespacesList);
			for (j = 0; j < transformList.X(); j++) {
				ByteBuffer3 emfTemp = new ByteBuffer3();
				ExpandTransformName(transformList.p(j), emfTemp);
				transformList.a(j, emfTemp.xw());
			}

			ExpandDigestName(item.GetDigestMethod(), digalg);

			if (((Constants)this).r(item.GetId()) > 0) {
				if (item.IsEnabled()) {
					xml.k(FormatSingle("<ds:Reference URI=\"{0}\">", item.GetId()));
				}
				else {
					xml.k(FormatSingle("<ds:Reference URI=\"#{0}\">", item.GetId()));
				}
			}
			else {
				xml.k("<ds:Reference URI=\"\">");
			}
			xml.k("<ds:Transforms>");
			// Without UseDefaultPrefix the enveloped-signature transform is written first and the
			// loop skips any listed copy, so it appears exactly once; with UseDefaultPrefix it is
			// never written.
			if (!(UseDefaultPrefix)) {
				xml.k(FormatSingle("<ds:Transform Algorithm=\"{0}\"></ds:Transform>", "http://www.w3.org/2000/09/xmldsig#enveloped-signature"));
			}
			for (j = 0; j < transformList.X(); j++) {
				if (MatchesValue(transformList.p(j), "http://www.w3.org/2000/09/xmldsig#enveloped-signature")) {
					continue;
				}
				xml.k(FormatSingle("<ds:Transform Algorithm=\"{0}\">", transformList.p(j)));
				// Prefix lists are attached only when both lists have the same slot count;
				// otherwise positions cannot be paired and no InclusiveNamespaces element is
				// written for this reference.
				if (transformList.X() == inclusiveNamespacesList.X()) {
					ByteBuffer3 emfTemp1 = new ByteBuffer3();
					emfTemp1.v(inclusiveNamespacesList.p(j));
					emfTemp1.xq();
					if (emfTemp1.xu() > 0) {
						xml.k(FormatSingle("<ec:InclusiveNamespaces xmlns:ec=\"http://www.w3.org/2001/10/xml-exc-c14n#\" PrefixList=\"{0}\"/>", inclusiveNamespacesList.p(j)));
					}
				}
				xml.k("</ds:Transform>");
			}
			xml.k("</ds:Transforms>");
			xml.k(FormatSingle("<ds:DigestMethod Algorithm=\"{0}\"></ds:DigestMethod>", digalg.xw()));
			xml.k(FormatSingle("<ds:DigestValue>{0}</ds:DigestValue>", item.GetInclusivePrefixes()));
			xml.k("</ds:Reference>");
		}

		xml.k("</ds:SignedInfo>");
		xml.k(FormatSingle("<ds:SignatureValue>{0}</ds:SignatureValue>", this.SignatureValue.xw()));
		xml.k(keyin.xw());
		xml.k("</ds:Signature>");

		this.SignatureXml.v(xml.xw());
		if (UseDefaultPrefix) {
			this.SignatureXml.U("xmlns:ds", "xmlns");
			this.SignatureXml.U("ds:", "");
		}
	}

	public void LogReferences() {
		int i;

		NotifyClose(FormatInt("{0} references in the signature:", this.References.Count));
		for (i = 0; i < this.References.Count; i++) {
			SignatureReference r = (SignatureReference)this.References[i];
			NotifyClose(FormatInt("Reference {0}:", i));
			NotifyClose(AppendTrimmed("XMLElement      =", r.GetUri()));
			NotifyClose(AppendTrimmed("URI             =", r.GetId()));
			NotifyClose(AppendTrimmed("DigestAlgorithm =", r.GetDigestMethod()));
			NotifyClose(AppendTrimmed("DigestValue     =", r.GetInclusivePrefixes()));
			NotifyClose(AppendTrimmed("Transforms      =", r.GetCanonicalizationMethod()));
		}
	}

	/// <summary>
	/// Adds one SignatureReference per SignedInfo child whose unprefixed name is Reference, in
	/// document order. If SignedInfo is absent, the method returns without adding any.
	/// </summary>
	private void ParseReferences(XmlNodeContext tmpXml) {
		string siPath = "/Signature/SignedInfo";
		int i;
		int n;

		if (!(tmpXml.SG(siPath))) {
			return;
		}
		tmpXml.Sm(siPath);
		n = tmpXml.EN();
		for (i = 0; i < n; i++) {
			string tagName;

			// Re-selected on every pass because the transform reads below select other nodes
			// through Sm.
			tmpXml.Sm(siPath);
			tagName = GetNodeName(tmpXml, i);
			if (!(MatchesValue(tagName, "Reference"))) {
				continue;
			}
			SignatureReference r = new SignatureReference();
			ByteBuffer3 resComp = new ByteBuffer3();
			ByteBuffer3 uri     = new ByteBuffer3();
			ByteBuffer3 digalg  = new ByteBuffer3();
			ByteBuffer3 digval  = new ByteBuffer3();
			ByteBuffer3 transformList = new ByteBuffer3();
			ByteBuffer3 inclusiveNamespacesList = new ByteBuffer3();
			ByteBuffer3 transformS = new ByteBuffer3();

			resComp.v(GetAttributedNodeName(siPath, "/", i));
			CopyAttributeValue(tmpXml, resComp.xw(), "URI", uri);
			CopyAttributeValue(tmpXml, AppendTrimmed(resComp.xw(), "/DigestMethod"), "Algorithm", digalg);
			CopyAttributeText(tmpXml, AppendTrimmed(resComp.xw(), "/DigestValue"), digval);
			WriteDigestName(digalg.xw(), digalg);
			string ts = AppendTrimmed(resComp.xw(), "/Transforms");
			if (tmpXml.SG(ts)) {
				tmpXml.Sm(ts);
				int j, n1 = tmpXml.EN();
				for (j = 0; j < n1; j++) {
					tmpXml.Sm(AppendTrimmed(resComp.xw(), "/Transforms"));
					tagName = GetNodeName(tmpXml, j);
					if (!(MatchesValue(tagName, "Transform"))) {
						continue;
					}
					ByteBuffer3 transformPath = new ByteBuffer3();
					transformPath.v(GetAttributedNodeName(resComp.xw(), "/Transforms/", j));
					tmpXml.Sm(transformPath.xw());
					CopyAttributeValue(tmpXml, transformPath.xw(), "Algorithm", transformS);
					WriteTransformName(transformS.xw(), transformS);
					// Separators are added to both lists together, and a missing PrefixList still
					// appends an entry. This keeps the two comma lists aligned slot by slot for
					// BuildSignature.
					if (j > 0) {
						transformList.k(",");
						inclusiveNamespacesList.k(",");
					}
					transformList.k(transformS.xw());
					transformPath.k("/InclusiveNamespaces");
					ByteBuffer3 incTemp = new ByteBuffer3();
					CopyAttributeValue(tmpXml, transformPath.xw(), "PrefixList", incTemp);
					inclusiveNamespacesList.k(incTemp.xw());
				}
			}
			r.SetId(uri.xw());
			r.SetDigestMethod(digalg.xw());
			r.SetInclusivePrefixes(digval.xw());
			r.SetCanonicalizationMethod(transformList.xw());
			r.SetKeyInfoName(inclusiveNamespacesList.xw());
			this.References.Add(r);
		}
	}

	/// <summary>
	/// Reads the name of child nodeIndex of the current selection. A colon found by T leads to
	/// r(pos + 1), so callers compare against unprefixed names such as "Reference".
	/// </summary>
	private string GetNodeName(XmlNodeContext tmpXml, int nodeIndex) {
		XmlAttribute tmpNode = (XmlAttribute)(tmpXml.p()[nodeIndex]);

		xmlNamespace.v(tmpNode.c());

		int pos = xmlNamespace.T(":");
		if (!(pos < 0)) {
			xmlNamespace.r(pos + 1);
		}
		return xmlNamespace.xw();
	}

	/// <summary>
	/// Builds a one-based positional path: path "/Signature/SignedInfo", delimiter "/" and i = 2
	/// give "/Signature/SignedInfo/[3]". Both helpers return text from the shared xmlNamespace
	/// buffer, so callers copy the result before the next call, as ParseReferences does with
	/// resComp and transformPath.
	/// </summary>
	private string GetAttributedNodeName(string path, string delimiter, int i) {
		xmlNamespace.v(path);
		xmlNamespace.k(delimiter);
		xmlNamespace.k("[");
		xmlNamespace.U(i + 1);
		xmlNamespace.k("]");
		return xmlNamespace.xw();
	}
}

}
