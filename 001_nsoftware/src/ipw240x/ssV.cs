/*
 * Loads an element tree from a binary file or stream and hands its root to an ssj parser. The data
 * starts with a two-byte signature, then each element is read recursively as name, namespace URI,
 * text, attributes and a count of child elements. Every string is stored as a 4-byte length from
 * saE.y followed by bytes decoded by saE.su. Namespace prefix and URI pairs met along the way are
 * collected without duplicates in one list shared by all elements of a load.
 */
using System;
using System.IO;


namespace ipw240x {
/************************************************************************************************************************/

internal sealed class ssV {
	private byte[] intBuffer = new byte[4];

	/// <summary>
	/// Never cleared between loads, so a reused instance keeps namespaces gathered by earlier
	/// loads.
	/// </summary>
	private d namespaces = new d();

	public ssV() {
	}
	
	public void D(ssj parser, string path) {
		sa stream = null;
		try {
			stream = (sa) ipw240x.E.b(path, System.IO.FileMode.@Open, System.IO.FileAccess.@Read, 
				System.IO.FileShare.@Read);
		} catch (Exception ex) {
			throw new sMu(ex);
		}

		this.L(parser, stream, true);
	}

	/// <summary>
	/// Any exception, including a failed signature check, is wrapped in sMu; the stream is closed
	/// only when close is true, and D always passes true for the file it opened.
	/// </summary>
	public void L(ssj parser, sa stream, bool close) {
		try {
			this.CheckSignature(stream);
			parser.iQ();
			parser.NH(true);
			parser.w(this.ReadElement(stream, parser, null));
		} catch (Exception ex) {
			throw new sMu(ex);
		} finally {
			if (close && stream != null) {
				try {
					stream.h();
				} catch (System.IO.IOException) { }
			}
		}
	}

	private void CheckSignature(sa stream) {
		byte[] sig = new byte[2];
		int read = stream.C(sig, 0, sig.Length);
		bool valid = (read == sig.Length);
		// Fewer than two bytes, or bytes other than 7 then 2, give sMu 204.
		if (valid) valid = sig[0] == 7 && sig[1] == 2;
		if (!valid) throw new sMu(204,	"Invalid signature found in file");
	}

	private ssz ReadElement(sa stream, ssj parser, ssz parent) {
		string id = this.ReadString(stream);
		string nm = this.ReadString(stream);
		sbs qn = this.ParseName(parser, id, nm);
		string tv = this.ReadString(stream);
		d ats = this.ReadAttributes(stream, parser);
		ssz element = new ssz(parent, qn, ats, this.namespaces, 0, 0);
		element.gU(tv);
		int elems = this.ReadInt(stream);
		for (int i = 0; i < elems; i++) {
			ssz ch = this.ReadElement(stream, parser, element);
			element.q(ch);
		}
		return element;
	}

	private d ReadAttributes(sa stream, ssj parser) {
		int atts = this.ReadInt(stream);
		d list = new d(atts);
		for (int i = 0; i < atts; i++) {
			list.Add(this.ReadAttribute(stream, parser));
		}
		return list;
	}

	private ssd ReadAttribute(sa stream, ssj parser) {
		string id = this.ReadString(stream);
		string nm = this.ReadString(stream);
		sbs qn = this.ParseName(parser, id, nm);
		string tv = this.ReadString(stream);
		return new ssd(qn.w, qn.q, qn.cok, tv);
	}

	private string ReadString(sa stream) {
		int strlen = this.ReadInt(stream);
		// A zero length gives an empty string without reading; a short read decodes only the bytes
		// actually received.
		if (strlen == 0) return "";

		byte[] bytes = new byte[strlen];

		strlen = stream.C(bytes, 0, strlen);

		return saE.su(bytes, 0, strlen);
	}

	private sbs ParseName(ssj parser, string qualifiedName, string uri) {
		string name = qualifiedName;
		int p = qualifiedName.IndexOf(':');
		string prefix = "";
		// Only a colon after the first character splits the name, so ":a" keeps an empty prefix
		// and the whole name.
		if (p > 0) {
			prefix = saE.sR(qualifiedName, 0, p);
			name = saE.al(qualifiedName, p + 1);
		}
		this.AddNamespace(prefix, uri);
		return new sbs(prefix, name, uri, qualifiedName);
	}

	private void AddNamespace(string prefix, string uri) {
		for (int i = 0; i < this.namespaces.Count; i++) {
			sbl ns = (sbl)this.namespaces[i];
			if (prefix.Equals(ns.D()) && uri.Equals(ns.K())) return;
		}
		this.namespaces.Add(new sbl(uri, prefix));
	}

	private int ReadInt(sa stream) {
		stream.C(intBuffer, 0, 4);
		return saE.y(intBuffer, 0, 4);
	}
}

}	//end namespace
