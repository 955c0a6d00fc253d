/*
 * Splits MIB-style module text into integer token codes and holds the tree of named, numbered
 * nodes built from them. MibTokenizer pulls one character at a time from an ICharSource, skips
 * whitespace and "--" comments, and sorts each token as a keyword, a quoted string (136), a number
 * (129) or another word (59), with -1 at end of input. Its state carries over between calls:
 * LastChar keeps the delimiter that ended the last token, a single token can be pushed back, and
 * an optional Capture records raw characters. MibNode links parents and children, passes marking
 * and dotted qualified names down the tree, and builds dotted labels from Ids.
 */
using System;
using System.Collections;

namespace Records {
	sealed class MibTokenizer {
		/// <summary>
		/// The ICharSource constructor does not run this one, so a tokenizer built that way starts
		/// with ModuleName null and Source set.
		/// </summary>
		internal MibTokenizer() {
			this.name = "";
			this.code = "";
			this.ModuleName = "RFC1155-SMI";
		}

		string name = "", code = "";
		internal string ModuleName;
		internal ICharSource Source;
		internal int LineNumber;
		internal string PushedBackText;
		internal int PushedBackToken;
		internal TextBuffer Capture;
		internal ObjectList ScannedNames = new ObjectList();
		internal ObjectList ScannedValues = new ObjectList();
		internal char LastChar = ' ';
		internal int CharCount = 0;

		internal MibTokenizer(ICharSource xls) {
			this.Source = xls;
		}

		/// <summary>
		/// GetPrefix gives only the first part set by SetName; GetFullName joins both parts.
		/// </summary>
		internal string GetPrefix() {
			return name;
		}

		internal string GetFullName() {
			return name + code;
		}

		internal void SetName(string s) {
			NameSplitter parts = new NameSplitter(s);
			name = parts.B() + NameSplitter.U();
			code = parts.X();
		}

		internal static bool IsWhitespace(int c) {
			char s = (char)c;
			return s == ' ' || s == '\t' || s == '\r' || s == '\n';
		}

		/// <summary>Return the position of the first character in the specified string that is not a digit (RFC2578 non-numerical).
		/// Return -1 if all characters are digits (RFC2578.)
		/// </summary>
		///
		internal static int FirstNonDigitIndex(string s) {
			for (int i = 0; i < s.Length; i++) {
				char c = s[i];
				if (c < '0' || c > '9') {
					return i;
				}
			}
			return -1;
		}

		internal void StartCapture() {
			this.Capture = new TextBuffer();
		}

		/// <summary>
		/// Clearing Capture stops further recording; when capture was never started this returns an
		/// empty string.
		/// </summary>
		internal string StopCapture() {
			string s = Capture != null ? Capture.l() : "";
			Capture = null;
			return s;
		}

		/// <summary>
		/// The token just scanned is stored as pushed back, so the next ScanToken returns it again,
		/// which lets a caller look ahead one token.
		/// </summary>
		internal int ReadToken(TextBuffer txt) {
			PushedBackToken = ScanToken(txt);
			PushedBackText = txt.l();
			return PushedBackToken;
		}

		internal int ScanToken(TextBuffer txt) {
			try {
				txt.s(0);
				if (PushedBackText != null) {
					txt.cS(PushedBackText);
					PushedBackText = null;
					return PushedBackToken;
				}
				// Scanning resumes from the character that ended the previous token, not from a
				// fresh read.
				char ch = LastChar;
				for (;;) {
					if (ch == '\uffff') {
						return -1;
					}
					if (ch == '\n') {
						LineNumber++;
					}
					if (! IsWhitespace((int)ch)) {
						break;
					}
					ch = (char)Source.ce();
					if (Capture != null) {
						Capture.cS(ch);
					}
					CharCount++;
				}
				if (ch == '"') { // quoted string
					for (;;) {
						ch = (char)Source.ce();
						if (Capture != null) {
							Capture.cS(ch);
						}
						CharCount++;
						if (ch == '\uffff') {
							return -1;
						}
						if (ch == '\n') {
							LineNumber ++;
						}
						if (ch == '"') {
							// LastChar is set to a space so the closing quote is not scanned again
							// on the next call.
							LastChar = ' ';
							return 136;
						}
						txt.cS(ch);
					}
				}
				if (ch == '-') { // possible comment
					txt.cS(ch);
					ch = (char)Source.ce();
					if (Capture != null) {
						Capture.cS(ch);
					}
					CharCount++;
					// After a second dash the rest of the line is dropped and scanning restarts
					// through a recursive call. A single dash goes on to the general loop along
					// with the next character.
					if (ch == '-') {
						for (;;) {
							ch = (char)Source.ce();
							if (Capture != null) {
								Capture.cS(ch);
							}
							CharCount++;
							if (ch == '\uffff') {
								return -1;
							}
							if (ch == '\n') {
								LineNumber++;
								LastChar = ' ';
								return ScanToken(txt);
							}
						}
					}
				}

				// A token that starts with ':' ends only after an '='. For "::= x" the loop keeps
				// ':', ':' and '=', then stops at the space because LastChar is '='. In any other
				// token a ':' acts as a delimiter.
				bool select_assign = ch == ':';
				for (;;) {
					if (ch == '\n') {
						LineNumber ++;
					}
					if (IsWhitespace((int)ch) ||
					    ch == '(' || ch == ')' ||
					    ch == '{' || ch == '}' ||
					    ch == ',' || ch == ';' ||
					    select_assign && LastChar == '=' || ! select_assign && ch == ':') {
						// Depending on the buffer check, a punctuation delimiter is either taken
						// as this token with LastChar cleared, or left in LastChar so the next
						// call starts on it.
						if (! IsWhitespace((int)ch) && txt.M() == 0) {
							txt.cS(ch);
							LastChar = ' ';
						} else {
							if (ch == '\n') {
								// The newline was already counted above, so storing it would count
								// it a second time when the next call begins.
								LastChar = ' ';
							} else {
								LastChar = ch;
							}
						}
						object reserve = Keywords[txt.l()];
						if (reserve != null) {
							int token = (int)reserve;
							// A keyword entry of 60 is not returned; scanning goes on to the next
							// character.
							if (token != 60) {
								return token;
							}
						} else {
							string t = txt.l();
							if (t.StartsWith("-", StringComparison.Ordinal)) {      //RFC2578 Negative number begins with a '-'
								t = StringUtil.Tp(t, 1);
							}
							// "-12" and "42" give 129, while "ifIndex" gives 59.
							return FirstNonDigitIndex(t) == -1 ? 129 : 59; //(RFC2578) String of digits or an ID, which must contain a letter
						}
					} else {
						txt.cS(ch);
					}
					LastChar = ch;
					ch = (char)Source.ce();
					if (Capture != null) {
						Capture.cS(ch);
					}
					CharCount++;
					// At end of input a token that is still being read is checked against the
					// keywords before -1 is returned.
					if (ch == '\uffff') {
						if (txt.M() > 0) {
							object found = SyncContext.s(Keywords, txt.l());
							if (found != null) {
								return (int)found;
							}
						}
						return -1;
					}
				}
			}
			catch (System.IO.IOException) {
				return -1;
			}
		}

		internal static Hashtable Keywords = KeywordTables.dii;

	} /* class MibTokenizer */

	sealed class OidComponent {
		internal int Number;
		internal string Label;
		internal OidComponent Next;
		/// <summary>
		/// Gives "label(number)" pairs joined by ", " from this component to the end of the chain,
		/// for example "iso(1), org(3)".
		/// </summary>
		public string Describe() {
			OidComponent p = this;
			string s = "";
			while (p != null) {
				if (s.Length > 0) {
					s += ", ";
				}
				s += p.Label + "(" + p.Number + ")";
				p = p.Next;
			}
			return s;

		}
	}

	sealed class ModuleImport {
		internal string ModuleName;
		internal string SymbolName;
		/// <summary>
		/// Stays -1 until something sets it.
		/// </summary>
		internal int Position = -1;
	}

	sealed class MibDefinition {
		internal string Name;
		internal string Syntax;
		internal string Access;
		internal int Value;
		internal string Units;
		internal OidComponent Oid;
		internal MibDefinition Next;
	}

	class MibNode {
		internal string ModuleLabel;
		internal MibDefinition Definition;
		internal int Id;
		internal string Name = "";
		internal string QualifiedName = "";
		internal ObjectList Files = new ObjectList();
		internal ObjectList Modules = new ObjectList();
		internal string SourceText;
		/// <summary>
		/// -1 means no position is known, so LoadSourceText has nothing to read.
		/// </summary>
		internal long Offset = -1;
		internal int Kind = 1;
		internal string Syntax = "";
		internal string Value = "";
		internal int Status = 0;
		internal int Indent = 6;
		internal ObjectList Children;
		internal MibNode Parent;
		internal string Access = "";
		internal string Prefix = "";
		internal bool IsSealed = false;
		internal bool IsMarked = false;

		MibNode(MibTokenizer p, string n) {
			this.Name = n;
			if (p != null) {
				this.Modules.Add(p.ModuleName);
				this.Files.Add(p.GetFullName());
			}
		}

		/// <summary>
		/// A node with no module label uses its own name as its qualified name.
		/// </summary>
		internal MibNode(MibTokenizer p, string n, string tb, int i)
			: this(p, n) {
		ModuleLabel = tb;
		Id = i;
		if (tb == null || tb.Length == 0) {
			QualifiedName = n;
		}
		}

		internal MibNode(MibTokenizer p, string n, int tag) : this(p, n) {

		Kind = tag;
		}

		/// <summary>
		/// A child whose Id matches an existing child is ignored. A new child takes this node's
		/// mark and a qualified name built from this node's.
		/// </summary>
		internal void AddChild(MibNode c) {
			if (Children == null) {
				Children = new ObjectList();
			}
			else {
				for (int i = 0; i < Children.Count; i++) {
					MibNode f = (MibNode)Children[i];
					if (f.Id == c.Id) {
						return;
					}
				}
			}
			Children.Add(c);
			c.Parent = this;
			c.SetMarked(IsMarked);
			c.SetQualifiedName(QualifiedName);
		}

		internal MibNode FindChildByName(string n) {
			if (Children == null) {
				return null;
			}
			for (int i = 0; i < Children.Count; i++) {
				MibNode c = (MibNode)Children[i];
				if (c.Name.Equals(n)) {
					return c;
				}
			}
			return null;
		}

		internal MibNode FindChildById(int i) {
			if (Children == null) {
				return null;
			}
			for (int x = 0; x < Children.Count; x++) {
				MibNode c = (MibNode)Children[x];
				if (c.Id == i) {
					return c;
				}
			}
			return null;
		}

		/// <summary>
		/// Children keep the parent's name in ModuleLabel, so they are updated to the new name.
		/// </summary>
		internal void Rename(string t) {
			Name = t;
			if (Children == null) {
				return;
			}
			for (int i = 0; i < Children.Count; i++) {
				MibNode c = (MibNode)Children[i];
				c.ModuleLabel = t;
			}
		}

		/// <summary>
		/// Nothing changes for an empty prefix; otherwise the new dotted name passes down through
		/// every descendant.
		/// </summary>
		internal void SetQualifiedName(string s) {
			if ((s != null) && (s.Length > 0)) {
				this.QualifiedName = s + "." + Name;
				if (Children != null) {
					for (int i = 0; i < Children.Count; i++) {
						MibNode k = (MibNode)Children[i];
						k.SetQualifiedName(QualifiedName);
					}
				}
			}
		}

		/// <summary>
		/// Returns at once when the state is unchanged, so the descendants of a node already in
		/// that state are not visited.
		/// </summary>
		public void SetMarked(bool v) {
			if (IsMarked == v) {
				return;
			}
			IsMarked = v;
			if (Children != null) {
				for (int i = 0; i < Children.Count; i++) {
					((MibNode)Children[i]).SetMarked(v);
				}
			}
		}

		public string GetParentName() {
			if (Parent != null) {
				return Parent.Name;
			} else {
				return ModuleLabel;
			}
		}

		/// <summary>
		/// A root with a non-empty module label returns that label; any other node returns its Ids
		/// from the root, such as "1.3.6".
		/// </summary>
		public string GetLabel() {
			if (Parent == null && ModuleLabel != null) {
				if (ModuleLabel.Length > 0) {
					return ModuleLabel;
				}
			}
			TextBuffer p = new TextBuffer();
			getOIDBuf(p, this);
			return p.l();

		}

		void getOIDBuf(TextBuffer b, MibNode s) {
			if (s.Parent != null) {
				getOIDBuf(b, s.Parent);
				if (b.M() > 0) {
					b.cS('.');
				}
			}
			// Nodes with an empty Name add no Id to the label.
			if (s.Name.Length > 0) {
                b.cS((object)s.Id);
            }
		}

		/// <summary>
		/// Stored text is used first. Otherwise one token is scanned from the first entry in Files,
		/// starting at Offset, and read or close errors are ignored.
		/// </summary>
		internal string LoadSourceText() {
			if (SourceText != null) {
				return StringUtil.Ux(SourceText);
			}
			if (Offset == -1) {
				return "";
			}
			ICharSource s = null;
			TextBuffer txt = new TextBuffer();
			try {
				s = new StringCharSource((string)Files[0]);
				s.cJ(Offset);
				MibTokenizer p = new MibTokenizer(s);
				p.ScanToken(txt);
			}
			catch (System.IO.IOException) {
			}
			if (s != null) {
				try {
					s.cD();
				}
				catch (System.IO.IOException) {
				}
			}
			return StringUtil.Ux(txt.l());
		}


		/// <summary>
		/// A leaf has no children and a non-empty Syntax; it is an accessible leaf when its parent
		/// also has a non-empty Access.
		/// </summary>
		public bool IsLeaf() {
			return (Children == null || Children.Count == 0) && Syntax != null && Syntax.Length > 0;
		}

		public bool IsAccessibleLeaf() {
			return IsLeaf() && (Parent != null && Parent.Access != null && Parent.Access.Length > 0);
		}

		public bool IsSimpleLeaf() {
			return IsLeaf() && !IsAccessibleLeaf();
		}
	}

	sealed class LeafNode : MibNode {
		/// <summary>
		/// Kind 4 sets leaf nodes apart from the default Kind 1.
		/// </summary>
		internal LeafNode(MibTokenizer p, string n)
			: base(p, n, 4) {

		}
	}

} /* Records */
