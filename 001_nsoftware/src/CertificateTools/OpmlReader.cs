/*
 * Parses an OPML document from a string and reports its contents to an optional IFieldWriter
 * listener. ReadFromString resets the shared XmlParser, parses the text, then walks the tree: each
 * child of head becomes a SetField call, and each outline under body becomes a WriteRecord call,
 * visited depth first. Navigation moves the parser's current position down and back up with "..",
 * so each step must leave the position where it found it. Without a listener the walk still runs
 * but its results are dropped.
 */
using System;
using Asn1Support;

namespace CertificateTools {
internal class OpmlReader : ExpectSession
{

	/// <summary>
	/// The first argument becomes the listener only when it implements IFieldWriter; any other
	/// object is ignored.
	/// </summary>
	public OpmlReader(object opmlReader, object iStream) : 
			base(iStream) {
		if (opmlReader is IFieldWriter) {
			listener = (IFieldWriter)opmlReader;
		}
		xml = new XmlParser(null, iStream);
	}

	/// <summary>
	/// Disposes the parser before passing the request on to the base class.
	/// </summary>
	public override void OnInterruptRequested(bool disposing)
	{
		if (xml != null)
		{
			xml.Dispose();
		}
		base.OnInterruptRequested(disposing);
	}

	public void ReadFromString(string data) {
		InitParser();
		xml.SetBuildDom(true);
		xml.ParseFile(data);
		ParseDocument();
	}

	public string GetAttribute(string path) {
		return xml.GetAttribute(path);
	}

	public void Reset() {
		InitParser();
	}

	private void InitParser() {
		xml.ResetParser();
		xml.SetBuildDom(true);
		xml.SetCacheContent(true);
	}

	private void ParseDocument() {
		xml.ValidateXPath("/");
		// A root whose node text is not exactly "opml" stops parsing with error 800 before head or
		// body is read.
		if(!IsCurrentElement("opml")) {
			throw new NativeException(ErrorMissingOpmlRoot, "Missing OPML root element.");
		}
		if(xml.HasXPathMatch("head")) {
			xml.ValidateXPath("head");
			ObjectList atts = xml.GetChildNodes();
			for (int i = 0; i < atts.Count; i++) {
				ElementNode att = (ElementNode)atts[i];
				OnHeadField(att.GetName(), att.GetText());
			}
			xml.ValidateXPath("..");
		}
		if(xml.HasXPathMatch("body")) {
			xml.ValidateXPath("body");
			// Children are addressed by 1-based XPath position; non-outline children of body are
			// skipped.
			for(int i=1; i <= xml.GetChildNodes().Count; i++) {
				xml.ValidateXPath("[" + i + "]");
				if(IsCurrentElement("outline")) {
					ReadOutline(0);
				}
				xml.ValidateXPath("..");
			}
			xml.ValidateXPath("..");
		}
	}

	private void ReadOutline(int depth) {
		TextBuffer badAtt = new TextBuffer();

		string text = "";
		string type = "";
		string title = "";
		string url = "";
		string xmlUrl = "";
		string htmlUrl = "";
		string created = "";
		string description = "";

		// Eight known attribute names are matched case-sensitively; any other names are joined
		// with commas, so extra attributes foo and bar give badAtts "foo,bar".
		for (int i = 0; i < xml.attributes.Count; i++) {
			NativeXmlAttribute att = (NativeXmlAttribute)xml.attributes[i];
			if(att.GetName().Equals("text")) {
				text = att.GetValue();
			} else if(att.GetName().Equals("type")) {
				type = att.GetValue();
			} else if(att.GetName().Equals("title")) {
				title = att.GetValue();
			} else if(att.GetName().Equals("url")) {
				url = att.GetValue();
			} else if(att.GetName().Equals("xmlUrl")) {
				xmlUrl = att.GetValue();
			} else if(att.GetName().Equals("htmlUrl")) {
				htmlUrl = att.GetValue();
			} else if(att.GetName().Equals("created")) {
				created = att.GetValue();
			} else if(att.GetName().Equals("description")) {
				description = att.GetValue();
			} else {
				if(badAtt.Size() > 0) { badAtt.AppendString(","); }
				badAtt.AppendString(att.GetName());
			}
		}

		// Reported before the children are visited, so a listener sees each parent first; nested
		// outlines arrive with depth one greater.
		OnOutline(depth, text, type, title, url, xmlUrl, htmlUrl, created, description, badAtt.ToText());

		for(int i=1; i <= xml.GetChildNodes().Count; i++) {
			xml.ValidateXPath("[" + i + "]");
			if(IsCurrentElement("outline")) {
				ReadOutline(depth+1);
			}
			xml.ValidateXPath("..");
		}
	}

	/// <summary>
	/// Returns the node name at the child path and moves back; a missing element gives "" unless
	/// required, which raises error 801.
	/// </summary>
	private string ReadElementText(string element, bool required) {
		if(xml.HasXPathMatch(element)) {
			xml.ValidateXPath(element);
			string el = xml.GetNodeName();
			xml.ValidateXPath("..");
			return el;
		} else {
			if(required) {
				throw new NativeException(ErrorMissingRequiredField, "Missing required field \"" + element + "\".");
			} else {
				return "";
			}
		}
	}

	private bool IsCurrentElement(string el) {
		return xml.GetNodeFullText().Equals(el);
	}

	protected internal void OnHeadField(string name, string value) {
		if (listener != null) {
			listener.SetField(name, value);
		}
	}

	protected internal void OnOutline(int depth, string text, string type, string title, string url, string xmlUrl, string htmlUrl, string created, string description, string badAtts) {
		if (listener != null) {
			listener.WriteRecord(depth, text, type, title, url, xmlUrl, htmlUrl, created, description, badAtts);
		}
	}

	private XmlParser xml;
	private IFieldWriter listener;

	//errors
	public const int ErrorMissingOpmlRoot = 800;
	public const int ErrorMissingRequiredField = 801;
}
}
