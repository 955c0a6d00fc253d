/*
 * Copies a document to a downstream writer and inserts a freshly computed signature at the element
 * chosen by an XPath. AppendSignatureAsync stores the target, context and options, configures the
 * base writer with the XPath, and flushes. HandleElement watches for the match, computes the
 * signature value, rebuilds SignatureXml and emits it through HandleText, which sends text
 * straight to nextFilter. A run that never matches ends with ArchiveException 608.
 */
using System;
using System.Threading.Tasks;

namespace XmlEncryption {

internal sealed class SignatureWriter : NamespaceScopeWriter {
	private XmlStreamWriter nextFilter;
	private SignatureContext signature;
	private CertificateRef httpHelper;

	private bool foundXPath;
	private int xpathStyle;
	private bool resolveNamespaces;
	private bool concatWhitespaces;
	private ByteBuffer3 xpath = new ByteBuffer3();
	private ByteBuffer2 namespaces = new ByteBuffer2();

	public SignatureWriter() : base(null, new object()) {
		this.foundXPath = false;
		this.resolveNamespaces = false;
		this.concatWhitespaces = true;
		this.namespaces.U();
		this.xpathStyle = 0;
	}

	public async Task AppendSignatureAsync( 
		XmlStreamWriter target, 
		string xpath, 
		int insertPos, 
		bool comments, 
		bool enveloped, 
		SignatureContext signature, 
		CertificateRef resolver,
		ByteBuffer2 context
	) {
		this.nextFilter = target;
		this.httpHelper = resolver;
		this.signature = signature;
		this.foundXPath = false;
		this.xpathStyle = insertPos;
		// The comments flag is kept in resolveNamespaces and enveloped in concatWhitespaces.
		// AppendSignature passes the two in that order to CalculateSignatureValue.
		this.resolveNamespaces = comments;
		this.concatWhitespaces = enveloped;

		this.namespaces.Y(context.m(), context.v());

		SetOutputText(xpath);
		SetMode(2);

		this.xpath.v(xpath);

		NotifyOpen("Starting to append Signature XML element.");
		NotifyClose(FormatSingle("XPath: {0}", xpath));
		this.ProcessRange(0, 0);
		await ((XmlStreamWriter)this).FlushAsync();
		this.ProcessRange(100, 0);
		NotifyOpen("Append of Signature XML element done.");
		if (!(foundXPath)) {
			throw new ArchiveException(608, "Invalid SignatureXPath value.");
		}
	}

	protected internal override void HandleElement(int type, string name, string prefix, string uri, string value) {
		this.AdvanceOffset(StringUtils.nc(name).Length, 0);
		if (!(foundXPath)) {
			// An empty XPath or "/" places the signature at the first type 2 event at depth 1. It
			// is emitted before that event is forwarded by the final base call.
			if (this.xpath.xu() == 0 || (this.xpath.Q("/"))) {
				if ((type == 2) && (GetDepth() == 1)) {
					foundXPath = true;
					NotifyClose("XPath found, appending signature element.");
					AppendSignature();
					NotifyClose(FormatSingle("Signature element: {0}", this.signature.SignatureXml.xw()));
					HandleText(0, this.signature.SignatureXml.xw());
				}
			}
			else {
				if (type == 2) {
					NamespaceScope nso = GetCurrentElement();
					if (nso.IsFlagged()) {
						foundXPath = true;
						NotifyClose("XPath found, appending signature element.");
						AppendSignature();
						NotifyClose(FormatSingle("Signature element: {0}", this.signature.SignatureXml.xw()));
						// An insertPos of 0 emits the signature before forwarding the matched
						// event, and 1 emits it after.
						if (xpathStyle == 0) {
							HandleText(0, this.signature.SignatureXml.xw());
							base.HandleElement(type, name, prefix, uri, value);
						}
						else if (xpathStyle == 1) {
							base.HandleElement(type, name, prefix, uri, value);
							HandleText(0, this.signature.SignatureXml.xw());
						}
						return;
					}
				}
			}
		}
		base.HandleElement(type, name, prefix, uri, value);
	}

	/// <summary>
	/// Computes the signature value over the current SignatureXml. When namespaces are in scope, it
	/// is wrapped in a &lt;doc&gt; element declaring each one with its ResolvePrefix value, e.g.
	/// xmlns:a="urn:x", so those declarations are part of the text given to
	/// CalculateSignatureValue.
	/// </summary>
	private void AppendSignature() {
		StringList namespaceNames = new StringList();
		ByteBuffer3 doc = new ByteBuffer3();

		NamespaceScope nso = GetCurrentElement();

		ProcessRange(40, 0);
		ApplyNodes(namespaceNames);

		nso.CopyAllNamespaces(namespaceNames);

		if (namespaceNames.X() > 0)
		{
			doc.k("<doc ");
			for (int i = 0; i < namespaceNames.X(); i++) {
				string name = namespaceNames.p(i);
				string val  = ResolvePrefix(name, true);
				doc.k(FormatTwo("{0}=\"{1}\" ", name, val));
			}
			doc.k(">");
			doc.k(this.signature.SignatureXml.xw());
			doc.k("</doc>");
		}
		else {
			doc.k(this.signature.SignatureXml.xw());
		}

		ByteBuffer3 emfTemp = new ByteBuffer3();
		SignatureCalculator cbj1 = new SignatureCalculator();

		ITransformHost ju = ((SignatureUtilities)this).GetListener();
		// The value from ju.ig() is saved, iN(false) is applied for the calculation, and the saved
		// value is handed back to iN afterwards; a null listener skips both steps.
		bool b = false;
		if (ju != null) {
			b = ju.ig();
			ju.iN(false);
		}
		cbj1.SetListener(ju);
		cbj1.CalculateSignatureValue(doc.xw(),
			this.signature.CanonicalizationMethod.xw(),
			this.resolveNamespaces,
			this.concatWhitespaces,
			this.signature.SignatureMethod.xw(),
			this.httpHelper,
			namespaces,
			emfTemp
		);
		// The value must be stored before BuildSignature, which renders SignatureValue into the
		// rebuilt SignatureXml that HandleElement then emits.
		this.signature.SignatureValue.v(emfTemp.xw());
		this.signature.BuildSignature();
		ProcessRange(80, 0);
		if (ju != null) {
			ju.iN(b);
		}
	}

	protected internal override void HandleText(int contentType, string value) {
		nextFilter.HandleText(contentType, value);
	}

	/// <summary>
	/// Completion runs on this writer first and on nextFilter second, in both the sync and async
	/// forms.
	/// </summary>
	protected internal override void CompleteOutput() {
		base.CompleteOutput();
		nextFilter.CompleteOutput();
	}

	protected internal override async Task CompleteOutputAsync() {
		await base.CompleteOutputAsync();
		await nextFilter.CompleteOutputAsync();
	}
}

}
