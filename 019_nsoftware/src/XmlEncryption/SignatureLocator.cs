/*
 * Streams the document once and collects every XML-DSig Signature element it meets, handing them
 * to the caller in two lists paired by position. HandleElement uses haveSignature to track whether
 * it is inside a signature. A type 1 event in the signature namespace starts accumulation into
 * buffer with a rebuilt start tag carrying in-scope namespace declarations. Later events are
 * appended while the flag is set, and a type 2 event in that namespace closes the entry.
 */
using System;
using System.Threading.Tasks;

namespace XmlEncryption {

internal sealed class SignatureLocator : NamespaceScopeWriter {
	private bool haveSignature;
	private StringList signatures = new StringList();
	private StringList signatures2 = new StringList();

	private ByteBuffer3 buffer = new ByteBuffer3();

	public SignatureLocator() : base(null, new object()) {
	}

	public async Task FindSignaturesAsync(StringList signatures, StringList contents) 
	{
		NotifyOpen("Finding all signature elements.");
		this.buffer.xF();
		this.signatures.U();
		this.signatures2.U();
		this.haveSignature = false;
		signatures.U();
		this.ProcessRange(0, 0);
		await ((XmlStreamWriter)this).FlushAsync();
		this.ProcessRange(100, 0);
		NotifyOpen(FormatInt("{0} signature elements found.", this.signatures.X()));
		// Index i of both internal lists is copied out together, keeping the caller's signatures
		// and contents paired.
		for (int i = 0; i < this.signatures.X(); i++)
		{
			signatures.e(this.signatures.p(i));
			contents.e(this.signatures2.p(i));
			NotifyClose(FormatInt("Signarue {0}:", i));
			NotifyClose(this.signatures.p(i));
		}
		NotifyOpen("Finished finding signature elements.");
	}

	protected internal override void HandleElement(int type, string name, string prefix, string uri, string value) {
		this.AdvanceOffset(StringUtils.nc(name).Length, 0);

		// This check runs before the haveSignature test, so it fires even when the flag is false.
		// It appends name, records the buffer together with the FlushAsync result as one pair, and
		// clears the flag.
		if ((type == 2) && CheckNamespaceAttribute(uri, "Signature", "http://www.w3.org/2000/09/xmldsig#")) {
			this.haveSignature = false;
			this.buffer.k(name);
			this.signatures.e(this.buffer.xw());
			this.signatures2.e(FlushAsync());
			this.buffer.xF();
			return;
		}
		else if (this.haveSignature) {
			this.buffer.k(name);
			return;
		}
		else if (type == 1) {
			if (CheckNamespaceAttribute(uri, "Signature", "http://www.w3.org/2000/09/xmldsig#")) {
				this.haveSignature = true;
				ByteBuffer3 uriValue = new ByteBuffer3();
				NotifyClose("Found Signature element, starting to normalize");
				stripNamespaces(uri, uriValue);
				buffer.k(uriValue.xw());
				NotifyClose("Normalize succeeded.");
				NotifyText(FormatSingle("Signature value with ancestor namespace: {0}", uriValue.xw()));
			}
			return;
		}
	}

	/// <summary>
	/// Writes "&lt;" and the given name, then three attribute groups: namespaces copied from the
	/// current element with FindNamespace values, ApplyNodes names resolved by ResolvePrefix, and
	/// used namespaces with FindUsedNamespace values. A failed lookup records "" so each value list
	/// stays as long as its name list.
	/// </summary>
	private void stripNamespaces(string name, ByteBuffer3 value) {
		StringList nso = new StringList();
		StringList prefix = new StringList();
		StringList attrs = new StringList();
		StringList namespaces = new StringList();
		StringList uris = new StringList();
		StringList ns = new StringList();

		NamespaceScope namespaces1 = GetCurrentElement();
		namespaces1.AppendUsedNamespaces(nso);
		namespaces1.CopyAllNamespaces(attrs);
		ApplyNodes(ns);

		for (int i = 0; i < ns.X(); i++) {
			namespaces.e(ResolvePrefix(ns.p(i), false));
		}

		ByteBuffer3 newVal = new ByteBuffer3();
		int k = 0;
		while (k < nso.X()) {
			newVal.xF();
			if (namespaces1.FindUsedNamespace(nso.p(k), newVal)) {
				prefix.e(newVal.xw());
			}
			else {
				prefix.e("");
			}
			k++;
		}
		for (int j = 0; j < attrs.X(); j++) {
			newVal.xF();
			if (namespaces1.FindNamespace(attrs.p(j), newVal)) {
				uris.e(newVal.xw());
			}
			else {
				uris.e("");
			}
		}

		value.k("<");
		value.k(name);

		appendAttributes(attrs, uris, value);
		appendAttributes(ns, namespaces, value);
		appendAttributes(nso, prefix, value);
		value.k(">");
	}

	/// <summary>
	/// Pairs names and values by index and writes name="value", skipping names equal to "". The
	/// value list must have at least as many entries as the name list.
	/// </summary>
	private void appendAttributes(StringList nso, StringList prefix, ByteBuffer3 value) {
		int i;
		for (i = 0; i < nso.X(); i++) {
			if (MatchesValue(nso.p(i), "")) {
				continue;
			}
			value.k(" ");
			value.k(nso.p(i));
			value.k("=\"");
			value.k(prefix.p(i));
			value.k("\"");
		}
	}
}

}
