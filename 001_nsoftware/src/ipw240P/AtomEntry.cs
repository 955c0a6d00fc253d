using System;
using nsoftware.async;

namespace ipw240P {
using static MIt;

internal class AtomEntry : euQ {
	private const int TypeText = 0;
	private const int TypeHtml = 1;
	private const int TypeXhtml = 2;
	private const int TypeXml = 3;

	/// <summary>
	/// Creates a new, empty entry.
	/// </summary>
	public AtomEntry() : this(null, null, -1, "") {
	}

	private int contentType = TypeText;
	private int summaryType = TypeText;
	private int titleType = TypeText;
	public int index = -1;
	protected internal MIB root = null;
	private MIB parent = null;
	public bool changed = true;
	private string xml = "";

	private eaa namespaces = new eaa();

	public AtomEntry(MIB element, MIB parentElement, int elementIndex, string entryXml) {
		if (element == null) {
			element = new MIB(parentElement, "", "entry", "", "entry", new eaa(), new eaa(), -1, -1);
		}
		root = element;
		this.parent = parentElement;
		index = elementIndex;
		if (entryXml.Length > 0) changed = false;
		xml = entryXml;
	}

	protected internal MIu FindAttribute(eaa attributes, string name) {
		for (int i = 0; i < attributes.Count; i++) {
			if (((MIu)attributes[i]).V().Equals(name)) return (MIu)attributes[i];
		}
		return null;
	}

	/// <summary>
	/// Looks up the type attribute of an element in the entry. If not found, returns -1.
	/// </summary>
	/// <param name="path">a path such as content@type</param>
	public int GetAttributeType(string path) {
		MIB element = root;
		string attribute = "";
		attribute = euT.JC(path, path.IndexOf("@", System.StringComparison.Ordinal) + 1);
		path = euT.Sy(path, 0, path.IndexOf("@", System.StringComparison.Ordinal));
		element = element.QX(path);
		if (element == null || FindAttribute(element.xbe, attribute) == null) {
			return -1;
		}
		else {
			return this.ParseType(FindAttribute(element.xbe, attribute).q());
		}
	}

	/// <summary>
	/// Looks up a value in the entry. If not found, returns an empty string.
	/// </summary>
	/// <param name="path">a path such as author/email or category@term</param>
	public virtual string GetValue(string path) {
		string [] parts = euT.Cm(path, "/");
		MIB element = root;
		string attribute = "";
		for (int i = 0; i < parts.Length; i++) {
			string part = parts[i];
			if (part.IndexOf("@", System.StringComparison.Ordinal) > 0) {
				attribute = euT.JC(part, part.IndexOf("@", System.StringComparison.Ordinal) + 1);
				part = euT.Sy(part, 0, part.IndexOf("@", System.StringComparison.Ordinal));
			}
			element = element.QX(part);
			if (element == null) return "";
		}
		if (attribute.Length > 0) {
			if (FindAttribute(element.xbe, attribute) == null) return "";
			else return FindAttribute(element.xbe, attribute).q();
		}
		else return element.k();
	}

	/// <summary>
	/// Gets the email address of the author(s).
	/// </summary>
	public string GetAuthorEmail() {
		return this.GetValue("author/email");
	}

	/// <summary>
	/// Gets the name of the author(s).
	/// </summary>
	public string GetAuthorName() {
		return this.GetValue("author/name");
	}

	/// <summary>
	/// Gets the value of the 'term' attribute on the category element.
	/// </summary>
	public virtual string GetCategoryTerm() {
		return this.GetValue("category@term");
	}

	/// <summary>
	/// Gets the type of the 'type' attribute of the content element.
	/// </summary>
	public int GetContentType() {
		int type = GetAttributeType("content@type");
		return type == -1 ? contentType : type;
	}

	/// <summary>
	/// Gets the current value of Id.
	/// </summary>
	public virtual string GetId() {
		return this.GetValue("id");
	}

	/// <summary>
	/// Gets the current value of Summary.
	/// </summary>
	public string GetSummary() {
		return this.GetValue("summary");
	}

	/// <summary>
	/// Gets the type of the 'type' attribute of the summary element.
	/// </summary>
	public int GetSummaryType() {
		int type = GetAttributeType("summary@type");
		return type == -1 ? summaryType : type;
	}

	/// <summary>
	/// Returns the current value of Title.
	/// </summary>
	public virtual string GetTitle() {
		return this.GetValue("title");
	}

	/// <summary>
	/// Gets the type of the 'type' attribute of the title element.
	/// </summary>
	public int GetTitleType() {
		int type = GetAttributeType("title@type");
		return type == -1 ? titleType : type;
	}

	/// <summary>
	/// Returns the current 'updated' value.
	/// </summary>
	public string GetUpdated() {
		return this.GetValue("updated");
	}

	/// <summary>
	/// Sets the value of the email element of the author of the entry.
	/// </summary>
	public void SetAuthorEmail(string value) {
		this.SetValue("author/email", value);
	}

	/// <summary>
	/// Sets the value of the name element of the author of the entry.
	/// </summary>
	public void SetAuthorName(string value) {
		this.SetValue("author/name", value);
	}

	/// <summary>
	/// Sets the value of the 'term' attribute on the category element.
	/// </summary>
	public void SetCategoryTerm(string value) {
		this.SetValue("category@term", value);
	}

	/// <summary>
	/// Sets the 'id'.
	/// </summary>
	public void SetId(string value) {
		this.SetValue("id", value);
	}

	/// <summary>
	/// Sets the summary of the entry.
	/// </summary>
	public void SetSummary(string value) {
		this.SetValue("summary", value);
		SetTypeAttribute("summary@type", GetSummaryType(), value.Length == 0);
	}

	/// <summary>
	/// Sets the entry's human friendly title.
	/// </summary>
	public void SetTitle(string value) {
		this.SetValue("title", value);
		SetTypeAttribute("title@type", GetTitleType(), value.Length == 0);
	}

	private void SetTypeAttribute(string path, int type, bool remove) {
		MIB element = root;
		string attribute = "";
		attribute = euT.JC(path, path.IndexOf("@", System.StringComparison.Ordinal) + 1);
		path = euT.Sy(path, 0, path.IndexOf("@", System.StringComparison.Ordinal));
		if (remove) root.Qo(path);
		if (element.QX(path) != null) {
			element = element.QX(path);
		}
		else return;
		MIu typeAttribute = null;
		typeAttribute = FindAttribute(element.xbe, attribute);
		if (typeAttribute == null) {
			typeAttribute = new MIu(attribute, "", "", TypeName(type));
			element.xbe.Add(typeAttribute);
		}
		else typeAttribute.i = TypeName(type);
		changed = true;
	}

	/// <summary>
	/// Sets a value somewhere in the entry.
	/// </summary>
	/// <param name="path">a path such as author/name or content</param>
	/// <param name="value">the new value</param>
	public virtual void SetValue(string path, string value) {
		if (value.Length == 0) {
			RemoveValue(path);
		}
		else {
			string [] parts = euT.Cm(path, "/");
			MIB element = root;
			string attribute = "";
			for (int i = 0; i < parts.Length; i++) {
				string part = parts[i];
				if (part.IndexOf("@", System.StringComparison.Ordinal) > 0) {
					attribute = euT.JC(part, part.IndexOf("@", System.StringComparison.Ordinal) + 1);
					part = euT.Sy(part, 0, part.IndexOf("@", System.StringComparison.Ordinal));
				}
				if (element.QX(part) != null) {
					element = element.QX(part);
				}
				else {
					MIB child = new MIB();
					child.c("", part, "http://www.w3.org/2005/Atom");
					element.u(child);
					element = element.QX(part);
				}
			}
			if (attribute.Length > 0) {
				MIu existing = null;
				existing = FindAttribute(element.xbe, attribute);
				if (existing == null) {
					existing = new MIu(attribute, "", "", value);
					element.xbe.Add(existing);
				}
				else existing.i = value;
			}
			else {
				element.QY(value);
				changed = true;
			}
		}
	}

	private void RemoveValue(string path) {
		string [] parts = euT.Cm(path, "/");
		MIB element = root;
		string attribute = "";
		for (int i = 0; i < parts.Length; i++) {
			string part = parts[i];
			if (part.IndexOf("@", System.StringComparison.Ordinal) > 0) {
				attribute = euT.JC(part, part.IndexOf("@", System.StringComparison.Ordinal) + 1);
				part = euT.Sy(part, 0, part.IndexOf("@", System.StringComparison.Ordinal));
			}
			if (element.QX(part) != null) {
				element = element.QX(part);
			}
			else return;
		}
		if (attribute.Length > 0) {
			MIu existing = null;
			existing = FindAttribute(element.xbe, attribute);
			if (existing == null) return;
			element.xbe.Remove(existing);
		}
		for (int level = parts.Length - 1; !(level < 0); level--) {
			if (element.V() == 0 && (element.xbe.Count == 0 || HasOnlyTypeAttributes(element.xbe))) {
				MIB empty = element;
				element = element.P();
				element.QV(empty);
			}
			else {
				break;
			}
		}
		changed = true;
	}

	private bool HasOnlyTypeAttributes(eaa attributes) {
		bool result = true;
		for (int i = 0; i < attributes.Count; i++) {
			if (!((MIu)attributes[i]).V().Equals("type")) {
				result = false;
			}
		}
		return result;
	}

	/// <summary>
	/// Returns the XML representation of the entry.
	/// </summary>
	public virtual string GetXml() {
		if (root == null || root.V() == 0) {
			return "";
		}
		else {
			if (changed || (xml == null || xml.Length == 0)) {
				euL output = new euL();
				WriteEntry(output);
				xml = output.t();
			}
			changed = false;
			return xml;
		}
	}

	/// <summary>
	/// Sets the XML of the entry.
	/// </summary>
	/// <param name="entryXml">the new XML</param>
	public virtual void SetXml(string entryXml) {
		MIy reader = new MIy(this, new object());
		reader.Hp("http://www.w3.org/2005/Atom");
		reader.V(entryXml, true, false);
		if (index > -1) {
			this.parent.q(reader.xbx, index);
		}
		root = reader.xbx;
		xml = entryXml;
		changed = false;
	}

	public void WriteEntry(euL output) {
		string indent = "";
		if (this.parent == null) output.i("<?xml version=\"1.0\" encoding=\"utf-8\"?>");
		else indent = "\t";
		output.i("\r\n" + indent + "<entry");
		for (int i = 0; i < namespaces.Count; i++) {
			MIr ns = (MIr)namespaces[i];
			output.i(" xmlns");
			if (!ns.X().Equals("xmlns")) {
				output.i(":");
				output.i(ns.X());
			}
			output.i("=\"");
			output.i(ns.V());
			output.i("\"");
		}
		output.i(">");
		this.WriteElements(root, output, indent + "\t");
		output.i("\r\n" + indent + "</entry>");
	}

	private void WriteElements(MIB element, euL output, string indent) {
		for (int i = 0; i < element.V(); i++) {
			MIB child = element.Qk(i);
			output.i("\r\n" + indent + "<" + child.A());
			for (int j = 0; j < child.xbe.Count; j++) {
				MIu attribute = (MIu)child.xbe[j];
				string name = attribute.k().Length > 0 ? attribute.k() + ":" + attribute.V() : attribute.V();
				output.i(" " + name + "=\"" + EscapeXml(attribute.q(), true) + "\"");
			}
			if (child.V() == 0 && child.k().Length == 0) {
				output.i("/>");
			}
			else {
				output.i(">");
				if (child.V() > 0) {
					this.WriteElements(child, output, indent + "\t");
					output.i("\r\n" + indent + "</" + child.A() + ">");
				}
				else if (child.k().Length > 0) {
					WriteText(child, output);
					output.i("</" + child.A() + ">");
				}
			}
		}
	}

	private void WriteText(MIB element, euL output) {
		if (FindAttribute(element.xbe, "type") == null) {
			output.i(EscapeXml(element.k(), false));
		}
		else {
			string type = FindAttribute(element.xbe, "type").q();
			switch (this.ParseType(type)) {
				case TypeText:
				case TypeHtml:
					output.i(EscapeXml(element.k(), false));
					break;
				case TypeXhtml:
					string text = element.k();
					if (text.IndexOf("div", System.StringComparison.Ordinal) < 0 || text.IndexOf(">", System.StringComparison.Ordinal) < text.IndexOf("div", System.StringComparison.Ordinal)) text = "<div xmlns=\"http://www.w3.org/1999/xhtml\">" + text + "</div>";
					output.i(text);
					break;
				case TypeXml:
				default:
					output.i(element.k());
					break;
			}
		}
	}

	private static string EscapeXml(string value, bool escapeQuotes) {
		eaT result = new eaT();
		for (int i = 0; i < value.Length; i++) {
			char ch = value[i];
			switch (ch) {
				case '<':
					result.aj("&lt;");
					break;
				case '>':
					result.aj("&gt;");
					break;
				case '&':
					result.aj("&amp;");
					break;
				case '"':
					if (escapeQuotes) result.aj("&quot;");
					else result.aj(ch);
					break;
				default:
					result.aj(ch);
					break;
			}
		}
		return result.Y();
	}

	private string TypeName(int type) {
		switch (type) {
			case TypeText:
				return "text";
			case TypeHtml:
				return "html";
			case TypeXhtml:
				return "xhtml";
			case TypeXml:
				return "application/xml";
			default:
				return "";
		}
	}

	private int ParseType(string type) {
		if (euT.JJ(type, "html")) return TypeHtml;
		else if (euT.JJ(type, "xhtml")) return TypeXhtml;
		else if (euT.JJ(type, "application/xml")) return TypeXml;
		else return TypeText;
	}

	public override object Clone() {
		return MemberwiseClone();
	}
} // end of AtomEntry

} // end of namespace
