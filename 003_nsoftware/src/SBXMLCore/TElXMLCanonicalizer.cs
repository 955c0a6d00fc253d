// Written from its callers (absent from the first commit): the canonical forms behind
// TElXMLDOMNode.GetOuterXMLCanonical and the canonical save methods (W3C Canonical XML 1.0/1.1 and Exclusive XML
// Canonicalization 1.0, with or without comments; "minimal" as inclusive 1.0). The node-set is the node with its
// descendants: for an element, namespace declarations in scope from its ancestors are rendered on it (inclusive), or
// only those its elements and attributes use (exclusive, plus the InclusiveNamespaces prefixes); xml:* attributes of the
// ancestors are inherited by it (inclusive 1.0).
using System;
using System.Collections.Generic;
using System.Text;

namespace SBXMLCore
{
	public class TElXMLCanonicalizer
	{
		readonly short FMethod;
		readonly bool FComments;
		readonly bool FExclusive;
		readonly List<string> FInclPrefixes = new List<string>();
		readonly StringBuilder FOut = new StringBuilder();
		// For a node cut out of its document (a transform's copy): the node whose ancestors give the namespace and xml:*
		// context above the node's own ancestors.
		TElXMLDOMNode FContext;

		public TElXMLCanonicalizer(short AMethod, string InclNSPrefixList)
		{
			FMethod = AMethod;
			FComments = AMethod == 2 || AMethod == 4 || AMethod == 7;
			FExclusive = AMethod == 3 || AMethod == 4;
			foreach (string p in (InclNSPrefixList ?? "").Split(new char[] { ' ', '\t', '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries))
				FInclPrefixes.Add(p == "#default" ? "" : p);
		}

		public static string EscapeText(string S, bool Canonical)
		{
			StringBuilder sb = new StringBuilder();
			foreach (char c in S ?? "")
			{
				if (c == '&') sb.Append("&amp;");
				else if (c == '<') sb.Append("&lt;");
				else if (c == '>') sb.Append("&gt;");
				else if (c == '\r' && Canonical) sb.Append("&#xD;");
				else sb.Append(c);
			}
			return sb.ToString();
		}

		public static string EscapeAttr(string S, bool Canonical)
		{
			StringBuilder sb = new StringBuilder();
			foreach (char c in S ?? "")
			{
				if (c == '&') sb.Append("&amp;");
				else if (c == '<') sb.Append("&lt;");
				else if (c == '"') sb.Append("&quot;");
				else if (c == '\t') sb.Append("&#x9;");
				else if (c == '\n') sb.Append("&#xA;");
				else if (c == '\r') sb.Append("&#xD;");
				else sb.Append(c);
			}
			return sb.ToString();
		}

		// The namespace declarations in scope at Element (prefix -> URI, "" = default), nearest first.
		IEnumerable<TElXMLDOMNode> AncestorsOrSelf(TElXMLDOMNode Node)
		{
			for (TElXMLDOMNode n = Node; n != null; n = n.fParentNode)
				yield return n;
			for (TElXMLDOMNode n = FContext; n != null; n = n.fParentNode)
				yield return n;
		}

		Dictionary<string, string> InScope(TElXMLDOMNode Element)
		{
			Dictionary<string, string> Result = new Dictionary<string, string>();
			foreach (TElXMLDOMNode n in AncestorsOrSelf(Element))
			{
				TElXMLDOMElement el = n as TElXMLDOMElement;
				if (el == null)
					continue;
				if (el.fAttributes != null)
					for (int i = 0; i < el.fAttributes.Count; i++)
					{
						TElXMLDOMNode a = el.fAttributes[i];
						string pfx = a.fNodeName == "xmlns" ? "" : (a.fNodeName.StartsWith("xmlns:", StringComparison.Ordinal) ? a.fNodeName.Substring(6) : null);
						if (pfx != null && !Result.ContainsKey(pfx))
							Result[pfx] = a.fNodeValue;
					}
				if (el.fNamespaceURI != null && !Result.ContainsKey(el.Prefix))
					Result[el.Prefix] = el.fNamespaceURI;
			}
			return Result;
		}

		public string Canonicalize(TElXMLDOMNode Node, TElXMLDOMNode Context)
		{
			FContext = Context;
			return Canonicalize(Node);
		}

		public string Canonicalize(TElXMLDOMNode Node)
		{
			FOut.Length = 0;
			if (Node is TElXMLDOMDocument)
			{
				bool afterRoot = false;
				for (TElXMLDOMNode n = Node.FirstChild; n != null; n = n.fNextSibling)
				{
					int t = n.GetNodeType();
					if (t == 1)
					{
						WriteElement((TElXMLDOMElement)n, new Dictionary<string, string>(), true);
						afterRoot = true;
					}
					else if (t == 7 || (t == 8 && FComments))
					{
						if (afterRoot) FOut.Append('\n');
						WriteNode(n, null);
						if (!afterRoot) FOut.Append('\n');
					}
				}
			}
			else if (Node is TElXMLDOMElement)
				WriteElement((TElXMLDOMElement)Node, new Dictionary<string, string>(), true);
			else
				WriteNode(Node, null);
			return FOut.ToString();
		}

		void WriteNode(TElXMLDOMNode n, Dictionary<string, string> Rendered)
		{
			switch (n.GetNodeType())
			{
				case 1:
					WriteElement((TElXMLDOMElement)n, Rendered, false);
					break;
				case 3:
				case 4:
					FOut.Append(EscapeText(n.fNodeValue, true));
					break;
				case 5:
					{
						TElXMLDOMDocument doc = n.fOwnerDocument;
						TElXMLParser old = doc.fParser;
						doc.fParser = new TElXMLParser(doc, true, "", false);
						try
						{
							n.InternalSaveToStream(FMethod);
							FOut.Append(doc.fParser.Output);
						}
						finally
						{
							doc.fParser = old;
						}
						break;
					}
				case 7:
					FOut.Append("<?").Append(n.fNodeName);
					if (!string.IsNullOrEmpty(n.fNodeValue))
						FOut.Append(' ').Append(n.fNodeValue);
					FOut.Append("?>");
					break;
				case 8:
					if (FComments)
						FOut.Append("<!--").Append(n.fNodeValue).Append("-->");
					break;
			}
		}

		// Rendered: the declarations the nearest output ancestor has in effect (prefix -> URI).
		void WriteElement(TElXMLDOMElement El, Dictionary<string, string> Rendered, bool Apex)
		{
			Dictionary<string, string> scope = InScope(El);
			SortedDictionary<string, string> decls = new SortedDictionary<string, string>(StringComparer.Ordinal);
			List<TElXMLDOMNode> attrs = new List<TElXMLDOMNode>();
			if (El.fAttributes != null)
				for (int i = 0; i < El.fAttributes.Count; i++)
				{
					TElXMLDOMNode a = El.fAttributes[i];
					if (a.fNodeName != "xmlns" && !a.fNodeName.StartsWith("xmlns:", StringComparison.Ordinal))
						attrs.Add(a);
				}
			List<string> candidates = new List<string>();
			if (FExclusive)
			{
				candidates.Add(El.Prefix);
				foreach (TElXMLDOMNode a in attrs)
					if (a.Prefix.Length > 0 && a.Prefix != "xml")
						candidates.Add(a.Prefix);
				foreach (string p in FInclPrefixes)
					if (scope.ContainsKey(p))
						candidates.Add(p);
			}
			else
				candidates.AddRange(scope.Keys);
			foreach (string p in candidates)
			{
				string uri;
				if (!scope.TryGetValue(p, out uri))
					uri = "";
				string prev;
				bool had = Rendered.TryGetValue(p, out prev);
				if (uri.Length == 0)
				{
					// xmlns="" only undoes a default namespace an output ancestor has in effect.
					if (p.Length == 0 && had && prev.Length > 0)
						decls[p] = "";
					continue;
				}
				if (!had || prev != uri)
					decls[p] = uri;
			}
			if (Apex && (FMethod == 1 || FMethod == 2 || FMethod == 5))
			{
				// xml:* attributes of the ancestors are inherited by the apex element.
				bool first = true;
				foreach (TElXMLDOMNode n in AncestorsOrSelf(El))
				{
					if (first) { first = false; continue; }
					TElXMLDOMElement anc = n as TElXMLDOMElement;
					if (anc == null || anc.fAttributes == null)
						continue;
					for (int i = 0; i < anc.fAttributes.Count; i++)
					{
						TElXMLDOMNode a = anc.fAttributes[i];
						if (a.Prefix != "xml")
							continue;
						bool present = false;
						foreach (TElXMLDOMNode b in attrs)
							if (b.fNodeName == a.fNodeName)
								present = true;
						if (!present)
							attrs.Add(a);
					}
				}
			}
			attrs.Sort(delegate (TElXMLDOMNode x, TElXMLDOMNode y)
			{
				int c = string.CompareOrdinal(x.NamespaceURI, y.NamespaceURI);
				return c != 0 ? c : string.CompareOrdinal(x.GetLocalName(), y.GetLocalName());
			});
			FOut.Append('<').Append(El.fNodeName);
			foreach (KeyValuePair<string, string> d in decls)
			{
				FOut.Append(d.Key.Length == 0 ? " xmlns" : " xmlns:" + d.Key);
				FOut.Append("=\"").Append(EscapeAttr(d.Value, true)).Append('"');
			}
			foreach (TElXMLDOMNode a in attrs)
				FOut.Append(' ').Append(a.fNodeName).Append("=\"").Append(EscapeAttr(a.fNodeValue, true)).Append('"');
			FOut.Append('>');
			Dictionary<string, string> inner = new Dictionary<string, string>(Rendered);
			foreach (KeyValuePair<string, string> d in decls)
				inner[d.Key] = d.Value;
			for (TElXMLDOMNode c = El.FirstChild; c != null; c = c.fNextSibling)
				WriteNode(c, inner);
			FOut.Append("</").Append(El.fNodeName).Append('>');
		}
	}
}
