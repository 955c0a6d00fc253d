// Absent runtime classes, written from their callers: the XML reader (ibq42c4, with ibq42i adding
// the escape helpers) over System.Xml, addressed by paths such as "/QBXML/QBXMLMsgsRs/[1]".
using System.Xml;
using nsoftware.core.j2cs;

namespace nsoftware.core {
	internal class ibq42c4 {
		private XmlDocument document;
		private XmlNode current;
		private bool buildDom = true;

		public ibq42c4() {
		}

		private ibq42cj handler;
		private bool notify;
		private XmlElement started;

		/// <summary>The parent, when it is an ibq42cj, is told of each element and text as p() reads.</summary>
		public ibq42c4(object owner, object parent) {
			handler = parent as ibq42cj;
		}

		public void j(bool value) {
			notify = value;
		}

		/// <summary>An attribute of the element being started.</summary>
		public ibq42d o(ibq42d name) {
			if (started == null || !started.HasAttribute(ibq42d.a(name))) {
				throw new ibq42cx(901, ibq42d.a(ibq42d.a("Attribute not found: "), name));
			}
			return ibq42d.a(started.GetAttribute(ibq42d.a(name)));
		}

		private void Walk(XmlNode node) {
			foreach (XmlNode child in node.ChildNodes) {
				if (child is XmlElement) {
					XmlElement element = (XmlElement) child;
					ibq42d ns = ibq42d.a(element.NamespaceURI), name = ibq42d.a(element.LocalName), qname = ibq42d.a(element.Name);
					started = element;
					handler.ba(ns, name, qname, element.IsEmpty);
					started = null;
					Walk(element);
					handler.bd(ns, name, qname, element.IsEmpty);
				}
				else if (child is XmlText || child is XmlCDataSection) {
					handler.bb(ibq42i.b(ibq42d.a(child.Value)).d());
				}
			}
		}

		public void aj() {
			document = null;
			current = null;
		}

		public void h(bool value) {
			buildDom = value;
		}

		public void p(ibq42d text) {
			document = new XmlDocument();
			try {
				document.LoadXml(ibq42d.a(text));
			}
			catch (XmlException ex) {
				throw new ibq42cx(901, ibq42d.a(ibq42d.a("XML parse error: "), ibq42d.a(ex.Message)));
			}
			current = document;
			if (notify && handler != null) {
				Walk(document);
			}
		}

		/// <summary>Selects an element: each step is a name, "name[n]" or "[n]" (n-th child element). The empty
		/// path selects the document's last section (a response's message set, after any sign-on section),
		/// as the engines read it (ibq42ci's request status, ibq42ag's result count).</summary>
		public void j(ibq42d path) {
			XmlNode node = document;
			if (path.c("") && document != null && document.DocumentElement != null) {
				node = document.DocumentElement.LastChild as XmlElement ?? (XmlNode) document.DocumentElement;
			}
			foreach (string step in ibq42d.a(path).Split(new[] { '/' }, System.StringSplitOptions.RemoveEmptyEntries)) {
				string name = step;
				int index = 1;
				int bracket = step.IndexOf('[');
				if (bracket >= 0) {
					name = step.Substring(0, bracket);
					index = int.Parse(step.Substring(bracket + 1, step.Length - bracket - 2));
				}
				XmlNode found = null;
				int seen = 0;
				foreach (XmlNode child in node.ChildNodes) {
					if (child.NodeType == XmlNodeType.Element && (name.Length == 0 || child.Name == name) && ++seen == index) {
						found = child;
						break;
					}
				}
				if (found == null) {
					throw new ibq42cx(901, ibq42d.a(ibq42d.a("XPath not found: "), path));
				}
				node = found;
			}
			current = node;
		}

		/// <summary>Number of child elements of the selected element.</summary>
		public int ap() {
			int count = 0;
			if (current == null) {
				return 0;
			}
			foreach (XmlNode child in current.ChildNodes) {
				if (child.NodeType == XmlNodeType.Element) {
					count++;
				}
			}
			return count;
		}

		public int l() {
			return current.Attributes == null ? 0 : current.Attributes.Count;
		}

		public ibq42d h(int index) {
			return ibq42d.a(current.Attributes[index - 1].Name);
		}

		public ibq42d b(int index) {
			return ibq42d.a(current.Attributes[index - 1].Value);
		}

		public ibq42d s() {
			return ibq42d.a(current.InnerText);
		}

		/// <summary>Name of the selected element (the document element when the document is selected).</summary>
		public ibq42d a4() {
			XmlNode node = current is XmlDocument ? ((XmlDocument) current).DocumentElement : current;
			return ibq42d.a(node == null ? "" : node.Name);
		}

		/// <summary>Content of the selected element as XML.</summary>
		public ibq42d b() {
			return ibq42d.a(current.InnerXml);
		}

		/// <summary>The element at a path, as XML.</summary>
		public ibq42d d(ibq42d path) {
			j(path);
			return ibq42d.a(current.OuterXml);
		}
	}

	internal class ibq42i : ibq42c4 {
		public ibq42i() {
		}

		/// <summary>Escapes text for an XML element.</summary>
		public static ibq42d b(ibq42d text) {
			return ibq42d.a(System.Security.SecurityElement.Escape(ibq42d.a(text)));
		}

		/// <summary>Undoes the XML escapes of b.</summary>
		public static ibq42d c(ibq42d text) {
			return ibq42d.a(ibq42d.a(text).Replace("&lt;", "<").Replace("&gt;", ">").Replace("&quot;", "\"").Replace("&apos;", "'").Replace("&amp;", "&"));
		}
	}
}
