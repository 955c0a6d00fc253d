/*
 * Holds one XML element and writes it back out as markup. The element has a name, a text string,
 * an attribute list, a namespace attribute list, and child elements kept in the list this class
 * inherits. It can be filled from a parsed node, where a parent named image or textinput prefixes
 * the name, and such prefixed elements print nothing. Children are found by name or by an indexed
 * name such as item[1], and paths with '@' reach attributes. Setting through a path marks the
 * element modified until U writes it.
 */
using System;

namespace ixdezo {
	// XML Tag for the TagList.
	internal class JrV : dqi {
		//properties
		private String elementName = "";
			// Returns or sets the element name.
		private String elementText = "";
			// Contains contents between element start and close tag. Empty case:
			// <test></test> or <test/> Not Empty case:
			// <test>testcase</test>
		
		//data members
		internal bool u = false; // Indicates whether tag has been modified.
		internal dqi T = new dqi(); // tag's attributes
		internal dqi d = new dqi(); // NS Attribute is for supporting NameSpaces
		
		public int zti = 0; // Level pf tree. Used for printing.

		public JrV(string name, string text) {
			elementName = name;
			this.elementText = text;
		}
		
		public JrV(Jaw document, Jay node, bool withChildren) {
			c(document, node, withChildren);
		}

		protected internal void c(Jaw document, Jay node, bool withChildren) {
			elementName = node.l();
			Jay parent = node.j(); // parent
			// The "image" and "textinput" checks both ignore case.
			if (parent != null && parent.l().ToLower(System.Globalization.CultureInfo.InvariantCulture).Equals("image")) {
				// For example, a node url under a parent image becomes image/url, and k, ef and s
				// then skip it.
				elementName = "image/" + elementName;
			}
			else if (parent != null && parent.l().ToLower(System.Globalization.CultureInfo.InvariantCulture).Equals("textinput")) {
				elementName = "textInput/" + elementName;
			}

            // attributes
            this.T = node.aanh;
			Jay current = node; // XmlNode
			int capacity = 16; // default
			if (withChildren)
				capacity = current.h - current.b;
            // children
            dCp buffer = new dCp(capacity);
            buffer.GN(current.w());
            // The text starts with the node's own text. When children are wanted, each child as
            // rendered by the document is appended, so child markup ends up inside elementText.
            if (withChildren) {
				for (Jay child = current.A() ; child != null ; child = child.t()) {
					buffer.GN(document.w(child.aanj, child.L));
				}
			}
			this.elementText = buffer.v();
		}

		public String l(String name) {
			int matches = 0; // Count Matching Children Tags.
			int index = 0; // Read each child element
			// Counts direct children whose name matches exactly and returns the count as text. For
			// example, three item children give "3", and no match gives "0".
			for (index = 0; index < this.l(); index++) {
				JrV child = this.v(index); // Get Child
				if (child.c().Equals(name)) {
					matches++;
				}
			}
			return ("" + (matches));
		}
		
		public String A(String path) {
			String[] parts = dqp.qK(path, "@"); // index name @ attribute name
			// A path such as channel@version finds the child channel and returns its version
			// attribute, or null when that attribute is absent. Without '@' it returns the child's
			// text, and a missing child gives an empty string.
			JrV tag = this.c(parts[0]);
			if (tag == null) {
				return "";
			}
			else if (parts.Length > 1) {
				return tag.g(parts[1]);
			}
			else
				return tag.k();
		}
		
		public void l(String path, String value) {
			String[] parts = dqp.qK(path, "@"); // index name @ attribute name
			JrV tag = this.c(parts[0]);
			// A missing child is created with empty text before its attribute or text is set.
			if (tag == null) {
				tag = new JrV(parts[0], "");
				this.Add(tag);
			}
			if (parts.Length > 1) {
				tag.H(parts[1], value);
			}
			else {
				tag.Q(value);
			}
			u = true;
		}
		
		//	repeaters for Property accessors
		public String c() {
			return this.elementName;
		}

		public String k() {
			return this.elementText;
		}

		public void Q(String text) {
			this.elementText = text;
		}

		public String g(String name) {
			Jai attribute = this.FindAttribute(name);
			if (attribute == null)
				return null;
			else
				return attribute.aanb;
		}

		private Jai FindAttribute(String name) {
			for (int index = 0 ; index < this.T.Count ; index++) {
				if (((Jai) this.T[index]).l().Equals(name)) {
					return (Jai) this.T[index];
				}
			}
			return null;
		}
		
		public void H(String name, String value) {
			Jai attribute = FindAttribute(name);
			if (attribute == null) {
				this.T.Add(attribute = new Jai());
				attribute.T = name;
			}
			attribute.aanb = value;
		}

		// access using dqi.get(int)
		public JrV v(int index) {
			return (JrV) this.w(index);
		}
		
		public JrV c(String name) {
			// suports indexed retrieval 'IndexName[N]' e.g. request[1]
			for (int index = 0 ; index < this.l() ; index++) {
				JrV child = this.v(index);
				if (child.c().Equals(name)) {
					return child;
				}
				else if (name.StartsWith(child.c(), System.StringComparison.Ordinal) && name.EndsWith("]", System.StringComparison.Ordinal)) {
					return v(index + int.Parse(dqp.s(name, name.IndexOf("[", System.StringComparison.Ordinal) + 1, name.Length - 1)));
				}
			}
			return null;
		}
		
		public void k(dCp output) {
			// Writes the opening tag with attributes after the name. A tag with no text and no
			// children closes itself with />.
			if (this.elementName.StartsWith("image/", System.StringComparison.Ordinal) || this.elementName.ToLower(System.Globalization.CultureInfo.InvariantCulture).StartsWith("textinput/", System.StringComparison.Ordinal)) {
				return;
			}
			output.GN("<" + this.elementName);
			this.M(output);
			if (this.n()) {
				// With text, the content follows directly; with only children, a line break comes
				// first.
				output.GN((this.elementText.Length > 0) ? ">" : ">\r\n");
			}
			else {
				output.GN("/>\r\n");
			}
		}
		
		public bool n() {
			return this.elementText.Length > 0 || this.l() > 0;
		}

		public void M(dCp output) {
			for (int index = 0 ; index < this.T.Count ; index++) {
				Jai attribute = (Jai) this.T[index];
				output.GN(" ");
				// A namespace prefix, when present, goes before the attribute name. Values are
				// escaped with quotes included.
				if (attribute.o.Length > 0 ) {
					output.GN(attribute.o + ":");
				}
				output.GN(attribute.T + "=\"" + Escape(attribute.aanb, true) + "\"");
			}
		}
		
		public void s(dCp output) {
			if (this.elementName.StartsWith("image/", System.StringComparison.Ordinal) || this.elementName.ToLower(System.Globalization.CultureInfo.InvariantCulture).StartsWith("textinput/", System.StringComparison.Ordinal)) {
				return;
			}
			if (this.n()) {
				output.GN("</" + this.elementName + ">\r\n");
			}
		}

        public virtual void ef(dCp output)
        {
            if (this.elementName.StartsWith("image/", System.StringComparison.Ordinal) || this.elementName.ToLower(System.Globalization.CultureInfo.InvariantCulture).StartsWith("textinput/", System.StringComparison.Ordinal))
            {
                return;
            }
			if (this.n()) {
                // Only text at level zero is escaped; at other levels the text is written as
                // stored. Each child gets this element's level, not one more, before being written
                // through U.
                if (zti == 0)
					output.GN(Escape(this.elementText, false));
                else
                    output.GN(this.elementText);
				for (int index = 0; index < this.l(); index++) {
                    this.v(index).I(this.zti);
					this.v(index).U(output);
				}
			}
		}

        // set indent level for printing
        public void I(int level)
        {
            this.zti = level;
        }

        /// <summary>
        /// Replaces &lt;, &gt; and &amp; with entities, and also double quotes for attribute
        /// values. For example, a&lt;b "c" becomes a&amp;lt;b &amp;quot;c&amp;quot;. Every other
        /// character is copied unchanged.
        /// </summary>
        private static string Escape(string value, bool escapeQuotes)
        {
            dCp result = new dCp();
            for (int index = 0; index < value.Length; index++)
            {
                char ch = value[index];
                switch (ch)
                {
                    case '\t':
                    case '\n':
                    case '\r':
                    case ' ':
                        result.GN(ch);
                        break;
                    case '<':
                        result.GN("&lt;");
                        break;
                    case '>':
                        result.GN("&gt;");
                        break;
                    case '&':
                        result.GN("&amp;");
                        break;
                    case '"':
                        if (escapeQuotes)
                            result.GN("&quot;");
                        else
                            result.GN(ch);
                        break;
                    default:
                        result.GN(ch);
                        break;
                }
            }
            return result.v();
        }

        /// <summary>
        /// Writes the opening tag, then the content with children, then the closing tag, and
        /// afterwards clears the modified flag.
        /// </summary>
        public void U(dCp output) {
			k(output);
			ef(output);
			s(output);
			this.u = false;
		}
		
		/// <summary>
		/// Empties children, attributes and text; the name is reset only when it is item.
		/// </summary>
		public virtual void Pi() { // clear 
			this.Clear();
			this.T.Clear();
			this.d.Clear();
			if (this.elementName.Equals("item"))
				this.elementName = "";
			this.elementText = "";
			this.u = false;
		}

        public override Object Clone() {
			return base.Clone();
		}
	}
}
