// Written from its callers (the class is absent from the part): a qbXML document with a cursor that
// paths such as "/QBXML/QBXMLMsgsRs/[1]" move, read through the short member names the engine uses.
using System;
using System.Xml;

namespace App.Transactions {
	/// <summary>An element of a parsed document.</summary>
	internal sealed class RequestMessage {
		internal readonly XmlElement Node;

		internal RequestMessage(XmlElement node) {
			Node = node;
		}

		public string U() { return Node.Name; }
		public string GetName() { return Node.Name; }
		/// <summary>Number of child elements.</summary>
		public int h() { return Children(Node).L(); }
		public NativeList M() { return Children(Node); }
		/// <summary>Text of the element.</summary>
		public string L() { return Node.InnerText; }
		public string GetText() { return Node.InnerText; }
		/// <summary>The first child element of that name, or null.</summary>
		public RequestMessage FindChild(string name) { return Node[name] == null ? null : new RequestMessage(Node[name]); }

		internal static NativeList Children(XmlNode node) {
			NativeList list = new NativeList();
			foreach (XmlNode child in node.ChildNodes) {
				if (child is XmlElement) list.Add(new RequestMessage((XmlElement)child));
			}
			return list;
		}
	}

	internal class QbXmlRequest {
		private XmlDocument document;
		private XmlElement current;
		private string currentPath = "";
		private bool buildDom = true;
		/// <summary>Decode entities in values (the AutoDecode setting).</summary>
		public bool v = true;

		/// <summary>The element the cursor is on.</summary>
		public RequestMessage ajf {
			get { return current == null ? null : new RequestMessage(current); }
		}

		public void sP() { document = null; current = null; currentPath = ""; }
		public void Reset() { sP(); }
		public void t(bool dom) { buildDom = dom; }
		public void SetBuildDom(bool dom) { buildDom = dom; }

		public void Z(string xml) {
			XmlDocument doc = new XmlDocument();
			try {
				doc.LoadXml(xml ?? "");
			}
			catch (XmlException ex) {
				throw new NativeException(901, "Error parsing XML: " + ex.Message);
			}
			document = doc;
			current = doc.DocumentElement;
			currentPath = "/";
		}
		public void LoadXml(string xml) { Z(xml); }
		public void U(string xml) { Z(xml); }

		/// <summary>Moves the cursor; a part is a name, "name[n]" or "[n]" (the n-th child element, from 1).</summary>
		public void he(string path) {
			XmlElement found = Find(path);
			if (found == null) {
				throw new NativeException(902, "XPath not found: " + path);
			}
			current = found;
			currentPath = path;
		}
		public void SelectPath(string path) { he(path); }
		/// <summary>Moves the cursor when the path exists.</summary>
		public bool hX(string path) {
			XmlElement found = Find(path);
			if (found == null) return false;
			current = found;
			currentPath = path;
			return true;
		}
		public bool hN(string path) { return Find(path) != null; }
		/// <summary>The element at the path, or null.</summary>
		public RequestMessage SelectElement(string path) { return Find(path) == null ? null : new RequestMessage(Find(path)); }

		private XmlElement Find(string path) {
			if (document == null || document.DocumentElement == null) {
				throw new NativeException(901, "No XML document loaded.");
			}
			XmlNode node = document;
			bool relative = !path.StartsWith("/");
			if (relative && current != null) node = current;
			foreach (string part in path.Split('/')) {
				if (part.Length == 0 || part == ".") continue;
				string name = part;
				int index = 1;
				int open = part.IndexOf('[');
				if (open != -1 && part.EndsWith("]")) {
					if (!int.TryParse(part.Substring(open + 1, part.Length - open - 2), out index)) return null;
					name = part.Substring(0, open);
				}
				XmlElement next = null;
				int seen = 0;
				foreach (XmlNode child in node.ChildNodes) {
					XmlElement element = child as XmlElement;
					if (element == null || (name.Length > 0 && element.Name != name && element.LocalName != name)) continue;
					if (++seen == index) {
						next = element;
						break;
					}
				}
				if (next == null) return null;
				node = next;
			}
			return node == document ? document.DocumentElement : (XmlElement) node;
		}

		private XmlElement Current() {
			if (current == null) throw new NativeException(901, "No XML document loaded.");
			return current;
		}

		/// <summary>Attributes of the current element: count, name, value, value by name.</summary>
		public int j() { return Current().Attributes.Count; }
		public string f(int i) { return Current().Attributes[i].Name; }
		public string c(int i) { return Current().Attributes[i].Value; }
		public string o(string name) { return Current().GetAttribute(name); }
		public string G(RequestMessage element, string name) { return element.Node.GetAttribute(name); }

		/// <summary>Child elements of the current element.</summary>
		public NativeList W() { return RequestMessage.Children(Current()); }
		public NativeList GetChildren() { return W(); }
		public int si() { return W().L(); }
		public string sq() { return Current().LocalName; }
		public string sB() { return Current().InnerText; }
		public string sY() { return currentPath; }
		public string sa() { return Current().InnerXml; }
		public string ss() { return Current().OuterXml; }

		public string i(RequestMessage element) { return element.Node.InnerText; }
		public string U(RequestMessage element) { return element.Node.InnerXml; }
		public string Q(RequestMessage element) { return element.Node.OuterXml; }
		public string GetNodeXml(RequestMessage element) { return element.Node.OuterXml; }

		public static string EscapeXml(string s) {
			if (s == null) return "";
			return s.Replace("&", "&amp;").Replace("<", "&lt;").Replace(">", "&gt;").Replace("\"", "&quot;").Replace("'", "&apos;");
		}
		public static string P(string s) { return EscapeXml(s); }

		public static string UnescapeXml(string s) {
			if (s == null) return "";
			return s.Replace("&lt;", "<").Replace("&gt;", ">").Replace("&quot;", "\"").Replace("&apos;", "'").Replace("&amp;", "&");
		}
		public static string e(string s) { return UnescapeXml(s); }

		/// <summary>Refuses text that XML cannot carry (control characters other than tab, CR and LF).</summary>
		public static void ValidateText(string s) {
			if (s == null) return;
			foreach (char ch in s) {
				if (ch < ' ' && ch != '\t' && ch != '\r' && ch != '\n') {
					throw new NativeException(101, "Invalid character in text value.");
				}
			}
		}
	}
}
