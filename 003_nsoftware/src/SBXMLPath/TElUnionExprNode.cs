// Written from its callers (the expression nodes of SBXMLPath are absent from the first commit): the query node
// TElXPath.ParseQuery builds for a whole expression and EvaluateQuery runs. It takes location paths joined by '|', each
// a chain of steps separated by '/' or '//' (absolute or relative): '.', '..', '*', name tests with or without a prefix
// (the prefix resolved through the query's namespace map, as TElStepNode does), 'prefix:*', '@name' / '@*', node(),
// text(), comment(), and the child / descendant / descendant-or-self / self / parent / attribute axes. Predicates,
// functions, operators and the other axes raise "not implemented" (TElXPath hands that to its default exception
// handler). Results are in document order without duplicates.
using System;
using SBXMLCore;

namespace SBXMLPath
{
	public class TElUnionExprNode : TElXPathNode
	{
		// One step: axis (4 child, 5 descendant, 6 descendant-or-self, 13 self, 10 parent, 3 attribute, as TElStepNode numbers
		// them), node test (1 name, 3 text, 2 comment, 5 any node) and the name's prefix and local part ("*": any).
		class Step
		{
			public short Axis, Test;
			public string Prefix = "", LocalName = "";
		}

		class LocationPath
		{
			public bool Absolute;
			public System.Collections.Generic.List<Step> Steps = new System.Collections.Generic.List<Step>();
		}

		protected internal TElXPath m_XPath;
		private System.Collections.Generic.List<LocationPath> m_Paths = new System.Collections.Generic.List<LocationPath>();

		static void NotSupported(string sQuery)
		{
			throw new SBXMLDefs.EElXMLError(SBXMLDefs.__Global.SB_XML_ERROR_NOT_IMPLEMENTED, "XPath expression not supported: " + sQuery);
		}

		// Splits S at Separator outside quotes, brackets and parentheses.
		static System.Collections.Generic.List<string> SplitTop(string S, char Separator)
		{
			System.Collections.Generic.List<string> parts = new System.Collections.Generic.List<string>();
			int depth = 0, start = 0;
			char quote = '\0';
			for (int i = 0; i < S.Length; i++)
			{
				char c = S[i];
				if (quote != '\0')
				{
					if (c == quote) quote = '\0';
				}
				else if (c == '\'' || c == '"') quote = c;
				else if (c == '[' || c == '(') depth++;
				else if (c == ']' || c == ')') depth--;
				else if (c == Separator && depth == 0)
				{
					parts.Add(S.Substring(start, i - start));
					start = i + 1;
				}
			}
			parts.Add(S.Substring(start));
			return parts;
		}

		static Step ParseStep(string Text, string sQuery)
		{
			Step s = new Step();
			string t = Text.Trim();
			s.Axis = 4;
			s.Test = 1;
			if (t == ".") { s.Axis = 13; s.Test = 5; return s; }
			if (t == "..") { s.Axis = 10; s.Test = 5; return s; }
			int axisEnd = t.IndexOf("::", StringComparison.Ordinal);
			if (axisEnd >= 0)
			{
				switch (t.Substring(0, axisEnd).Trim())
				{
					case "child": s.Axis = 4; break;
					case "descendant": s.Axis = 5; break;
					case "descendant-or-self": s.Axis = 6; break;
					case "self": s.Axis = 13; break;
					case "parent": s.Axis = 10; break;
					case "attribute": s.Axis = 3; break;
					default: NotSupported(sQuery); break;
				}
				t = t.Substring(axisEnd + 2).Trim();
			}
			else if (t.StartsWith("@", StringComparison.Ordinal))
			{
				s.Axis = 3;
				t = t.Substring(1).Trim();
			}
			if (t == "node()") { s.Test = 5; return s; }
			if (t == "text()") { s.Test = 3; return s; }
			if (t == "comment()") { s.Test = 2; return s; }
			foreach (char c in t)
				if (!(char.IsLetterOrDigit(c) || c == '_' || c == '-' || c == '.' || c == ':' || c == '*'))
					NotSupported(sQuery);
			if (t.Length == 0)
				NotSupported(sQuery);
			int colon = t.IndexOf(':');
			if (colon >= 0)
			{
				s.Prefix = t.Substring(0, colon);
				s.LocalName = t.Substring(colon + 1);
			}
			else
				s.LocalName = t;
			if ((s.LocalName.Length == 0) || (s.LocalName.IndexOf('*') >= 0 && s.LocalName != "*") || s.Prefix.IndexOf('*') >= 0)
				NotSupported(sQuery);
			return s;
		}

		static LocationPath ParsePath(string Text, string sQuery)
		{
			LocationPath p = new LocationPath();
			string t = Text.Trim();
			if (t.Length == 0)
				NotSupported(sQuery);
			System.Collections.Generic.List<string> parts = SplitTop(t, '/');
			int i = 0;
			if (parts[0].Trim().Length == 0)
			{
				// A leading '/': the path starts at the document node; '//' adds a descendant-or-self::node() step.
				p.Absolute = true;
				i = 1;
				if (parts.Count == 2 && parts[1].Trim().Length == 0)
					return p;
			}
			for (; i < parts.Count; i++)
			{
				if (parts[i].Trim().Length == 0)
				{
					if (i == parts.Count - 1)
						NotSupported(sQuery);
					Step d = new Step();
					d.Axis = 6;
					d.Test = 5;
					p.Steps.Add(d);
					continue;
				}
				p.Steps.Add(ParseStep(parts[i], sQuery));
			}
			return p;
		}

		public static TElXPathNode CreateNode(string sQuery, TElXPath XPath)
		{
			TElUnionExprNode Result = new TElUnionExprNode();
			Result.m_XPath = XPath;
			foreach (string part in SplitTop(sQuery ?? "", '|'))
				Result.m_Paths.Add(ParsePath(part, sQuery));
			return Result;
		}

		static void AddDescendants(TElXMLDOMNode Node, System.Collections.Generic.List<TElXMLDOMNode> Output)
		{
			for (TElXMLDOMNode n = Node.FirstChild; n != null; n = n.NextSibling)
			{
				Output.Add(n);
				AddDescendants(n, Output);
			}
		}

		static bool IsNamespaceDeclaration(TElXMLDOMNode Attribute)
		{
			string name = Attribute.NodeName;
			return name == "xmlns" || name.StartsWith("xmlns:", StringComparison.Ordinal);
		}

		bool Matches(Step S, TElXMLDOMNode Node)
		{
			switch (S.Test)
			{
				case 5: return true;
				case 3: return Node.NodeType == 3 || Node.NodeType == 4;
				case 2: return Node.NodeType == 8;
			}
			int principal = S.Axis == 3 ? 2 : 1;
			if (Node.NodeType != principal)
				return false;
			if (S.Prefix.Length == 0 && S.LocalName == "*")
				return true;
			string uri = m_XPath.FindNamespace(S.Prefix, Node);
			if ((Node.NamespaceURI ?? "") != (uri ?? ""))
				return false;
			return S.LocalName == "*" || Node.LocalName == S.LocalName;
		}

		System.Collections.Generic.List<TElXMLDOMNode> Apply(Step S, TElXMLDOMNode Context)
		{
			System.Collections.Generic.List<TElXMLDOMNode> candidates = new System.Collections.Generic.List<TElXMLDOMNode>();
			switch (S.Axis)
			{
				case 4:
					for (TElXMLDOMNode n = Context.FirstChild; n != null; n = n.NextSibling)
						candidates.Add(n);
					break;
				case 5:
					AddDescendants(Context, candidates);
					break;
				case 6:
					candidates.Add(Context);
					AddDescendants(Context, candidates);
					break;
				case 13:
					candidates.Add(Context);
					break;
				case 10:
					if (Context.ParentNode != null)
						candidates.Add(Context.ParentNode);
					break;
				case 3:
					if (Context.NodeType == 1)
					{
						TElXMLDOMNamedNodeMap attrs = ((TElXMLDOMElement)Context).Attributes;
						for (int i = 0; i < attrs.Count; i++)
							if (!IsNamespaceDeclaration(attrs[i]))
								candidates.Add(attrs[i]);
					}
					break;
			}
			System.Collections.Generic.List<TElXMLDOMNode> result = new System.Collections.Generic.List<TElXMLDOMNode>();
			foreach (TElXMLDOMNode n in candidates)
				if (Matches(S, n))
					result.Add(n);
			return result;
		}

		// The nodes of Root's document in document order (an element's attributes right after it).
		static void DocumentOrder(TElXMLDOMNode Node, System.Collections.Generic.List<TElXMLDOMNode> Output)
		{
			Output.Add(Node);
			if (Node.NodeType == 1)
			{
				TElXMLDOMNamedNodeMap attrs = ((TElXMLDOMElement)Node).Attributes;
				for (int i = 0; i < attrs.Count; i++)
					Output.Add(attrs[i]);
			}
			for (TElXMLDOMNode n = Node.FirstChild; n != null; n = n.NextSibling)
				DocumentOrder(n, Output);
		}

		public override SBLists.ArrayList GetResultList(SBLists.ArrayList ContextList)
		{
			System.Collections.Generic.HashSet<TElXMLDOMNode> found = new System.Collections.Generic.HashSet<TElXMLDOMNode>();
			TElXMLDOMNode root = null;
			for (int c = 0; c < ContextList.Count; c++)
			{
				TElXMLDOMNode context = (TElXMLDOMNode)ContextList[c];
				TElXMLDOMNode top = context;
				while (top.ParentNode != null)
					top = top.ParentNode;
				if (root == null)
					root = top;
				foreach (LocationPath p in m_Paths)
				{
					System.Collections.Generic.List<TElXMLDOMNode> current = new System.Collections.Generic.List<TElXMLDOMNode>();
					current.Add(p.Absolute ? (TElXMLDOMNode)(context.OwnerDocument ?? (context as TElXMLDOMDocument) ?? top) : context);
					foreach (Step s in p.Steps)
					{
						System.Collections.Generic.List<TElXMLDOMNode> next = new System.Collections.Generic.List<TElXMLDOMNode>();
						System.Collections.Generic.HashSet<TElXMLDOMNode> seen = new System.Collections.Generic.HashSet<TElXMLDOMNode>();
						foreach (TElXMLDOMNode n in current)
							foreach (TElXMLDOMNode m in Apply(s, n))
								if (seen.Add(m))
									next.Add(m);
						current = next;
					}
					foreach (TElXMLDOMNode n in current)
						found.Add(n);
				}
			}
			SBLists.ArrayList Result = new SBLists.ArrayList();
			if (found.Count == 0)
				return Result;
			System.Collections.Generic.List<TElXMLDOMNode> order = new System.Collections.Generic.List<TElXMLDOMNode>();
			TElXMLDOMNode start = root;
			if (root.OwnerDocument != null)
				start = root.OwnerDocument;
			DocumentOrder(start, order);
			if (start != root)
				DocumentOrder(root, order);
			foreach (TElXMLDOMNode n in order)
				if (found.Remove(n))
					Result.Add(n);
			// Nodes outside the walked tree (none in a loaded document) keep their evaluation order.
			foreach (TElXMLDOMNode n in found)
				Result.Add(n);
			return Result;
		}
	}
}
