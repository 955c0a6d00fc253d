using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;

namespace FtpClient {
	/// <summary>What the JSON reader reports to its owner while it parses.</summary>
	internal interface ICacheAccess {
		void OnStartElementName(string localName);
		void OnEndElementName(string localName);
		void OnCharacters(string text);
	}

	/// <summary>A node of a parsed JSON document: an object member or array item ("" name), with its children or value.</summary>
	internal sealed class StoredItem {
		public readonly string Name;
		public readonly StoredItem Parent;
		public readonly List<StoredItem> Children = new List<StoredItem>();
		public string Text = "";
		public int Start, End;

		public StoredItem(string name, StoredItem parent) { Name = name; Parent = parent; }
		public string GetName() { return Name; }
		public string GetText() { return Text; }
	}

	/// <summary>
	/// Parses a JSON response into a tree under a root named "json" (object members by key, array items
	/// with an empty name) and walks it by XPath: "/json/a/b", "[2]" (the 2nd child), "b[2]", "..".
	/// </summary>
	internal sealed class JsonCache {
		private readonly ICacheAccess handler;
		private string source = "";
		private int at;
		private StoredItem document, current;
		private string lastPath = "";
		private bool buildTree = true;
		private int stringOptions;

		public JsonCache(object eventHandler, object owner) { handler = eventHandler as ICacheAccess; }

		public void Reset() { source = ""; document = current = null; lastPath = ""; }
		public void Dispose() { Reset(); }
		public bool GetBuildTree() { return buildTree; }
		public void SetBuildTree(bool value) { buildTree = value; }
		public void SetStringOptions(int value) { stringOptions = value; }

		public void Parse(string text) {
			source = text ?? "";
			at = 0;
			StoredItem root = new StoredItem("json", null);
			document = new StoredItem("", null);
			document.Children.Add(root);
			ReadValue(root);
			SkipSpace();
			if (at < source.Length) throw new ProtocolException(201, "Unexpected text after the JSON value at " + at + ".");
			if (!buildTree) document = null;
			current = document == null ? null : root;
			lastPath = "/json";
		}

		private void ReadValue(StoredItem node) {
			if (handler != null) handler.OnStartElementName(node.Name);
			SkipSpace();
			node.Start = at;
			char c = Peek();
			if (c == '{') {
				at++;
				SkipSpace();
				if (Peek() == '}') at++;
				else {
					do {
						SkipSpace();
						string name = ReadString();
						SkipSpace();
						Expect(':');
						StoredItem child = new StoredItem(name, node);
						node.Children.Add(child);
						ReadValue(child);
						SkipSpace();
					} while (Next(','));
					Expect('}');
				}
			} else if (c == '[') {
				at++;
				SkipSpace();
				if (Peek() == ']') at++;
				else {
					do {
						StoredItem child = new StoredItem("", node);
						node.Children.Add(child);
						ReadValue(child);
						SkipSpace();
					} while (Next(','));
					Expect(']');
				}
			} else {
				node.Text = c == '"' ? ReadString() : ReadLiteral();
				if (handler != null) handler.OnCharacters(node.Text);
			}
			node.End = at;
			if (handler != null) handler.OnEndElementName(node.Name);
		}

		private string ReadString() {
			Expect('"');
			StringBuilder text = new StringBuilder();
			while (at < source.Length && source[at] != '"') {
				char c = source[at++];
				if (c == '\\' && at < source.Length) {
					c = source[at++];
					switch (c) {
						case 'n': c = '\n'; break;
						case 't': c = '\t'; break;
						case 'r': c = '\r'; break;
						case 'b': c = '\b'; break;
						case 'f': c = '\f'; break;
						case 'u':
							if (at + 4 > source.Length) throw new ProtocolException(201, "Bad escape in a JSON string.");
							c = (char) int.Parse(source.Substring(at, 4), NumberStyles.HexNumber);
							at += 4;
							break;
					}
				}
				text.Append(c);
			}
			Expect('"');
			return text.ToString();
		}

		private string ReadLiteral() {
			int start = at;
			while (at < source.Length && "-+.eE0123456789truefalsn".IndexOf(source[at]) >= 0) at++;
			if (at == start) throw new ProtocolException(201, "Unexpected character in JSON at " + at + ".");
			return source.Substring(start, at - start);
		}

		private void SkipSpace() { while (at < source.Length && char.IsWhiteSpace(source[at])) at++; }
		private char Peek() { return at < source.Length ? source[at] : '\0'; }
		private bool Next(char c) { if (Peek() != c) return false; at++; return true; }
		private void Expect(char c) { if (!Next(c)) throw new ProtocolException(201, "JSON: '" + c + "' expected at " + at + "."); }

		private StoredItem Resolve(string path) {
			if (document == null) throw new ProtocolException(210, "DOM tree unavailable (set BuildDOM to true and reparse).");
			StoredItem node = path.StartsWith("/", StringComparison.Ordinal) || current == null ? document : current;
			foreach (string step in path.Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries)) {
				if (step == ".") continue;
				if (step == "..") { node = node.Parent; if (node == null) return null; continue; }
				string name = step;
				int index = 1, open = step.IndexOf('[');
				if (open >= 0 && step.EndsWith("]", StringComparison.Ordinal)) {
					name = step.Substring(0, open);
					if (!int.TryParse(step.Substring(open + 1, step.Length - open - 2), out index)) return null;
				}
				StoredItem found = null;
				foreach (StoredItem child in node.Children) {
					if ((name.Length == 0 || name == child.Name) && --index == 0) { found = child; break; }
				}
				if (found == null) return null;
				node = found;
			}
			return node;
		}

		public bool HasPath(string path) {
			return document != null && !string.IsNullOrEmpty(path) && Resolve(path) != null;
		}

		public void SelectPath(string path) {
			if (string.IsNullOrEmpty(path) || path == ".") return;
			StoredItem node = Resolve(path);
			if (node == null) throw new ProtocolException(207, "Invalid XPath.");
			current = node;
			lastPath = path;
		}

		/// <summary>Selects the path when it is there; false (and nothing changed) when not.</summary>
		public bool AttributeExists(string path) {
			if (!HasPath(path)) return false;
			SelectPath(path);
			return true;
		}

		public DirEntryList2 GetNodes() {
			DirEntryList2 nodes = new DirEntryList2();
			if (current != null) nodes.AddRange(current.Children);
			return nodes;
		}

		public string GetNodeName() { return current == null ? "" : current.Name; }
		public string GetParentName() { return current == null || current.Parent == null ? "" : current.Parent.Name; }
		public string GetNodeValue() { return lastPath; }
		public string GetNodeText() { return current == null ? "" : current.Text; }
		/// <summary>The current node's JSON as written.</summary>
		public string GetTagText() { return current == null ? "" : source.Substring(current.Start, current.End - current.Start); }
	}
}
