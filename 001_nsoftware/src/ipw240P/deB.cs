using System;
using System.Globalization;
using System.Timers;
using System.Windows.Forms;

namespace ipw240P {
	/// <summary>
	/// Generic XML node: a name, text, an attribute list, and its child nodes held in the base
	/// collection.
	/// </summary>
	internal class deB : dSJ {
		private string name = "";
		private string text = "";
		internal bool jhv = false;
		internal dSJ R = new dSJ();
		internal dSJ L = new dSJ();
		public int Q = 0;

		public deB(string value, string value2) {
			name = value;
			text = value2;
		}

		public deB(dFV p, dFJ child, bool copynches) {
			k(p, child, copynches);
		}

		protected internal void k(dFV p, dFJ child, bool copynches) {
			name = child.Ey();
			dFJ ch = child.EW();
			// Children of image or textinput get a path prefix, which keeps them out of direct
			// output so their parent writes them instead. Both are matched case-insensitively.
			if(ch != null && ch.Ey().ToLower(CultureInfo.InvariantCulture).Equals("image")) {
				name = "image/" + name;
			} else if(ch != null && ch.Ey().ToLower(CultureInfo.InvariantCulture).Equals("textinput")) {
				name = "textInput/" + name;
			}
			R = child.lux;
			dFJ node = child;

			int sbLen = 16; //default size
			// When copying nested content, the buffer is sized to the source span of the node.
			if(copynches) {
				sbLen = node.lva - node.luz;
			}
			dSr sb = new dSr(sbLen);
			sb.CL(node.EH());

			if(copynches) {
				for(dFJ child2 = node.EC(); child2 != null; child2 = child2.ET()) {
					sb.CL(p.b(child2.M, child2.N));
				}	
			}
			text = sb.Y();
		}


		
		// Gets the size of the collection of nodes by name 
		public string b(string value) {
			// Counts child nodes with exactly this name and returns the count as a string; no
			// match gives "0".
			int tmp = 0;
			for(int i=0; i<base.V(); i++) {
				deB item = m(i);
				if(item.V().Equals(value)) {
					tmp++;
				}
			}

			return tmp.ToString();
		}

		// Gets a simple node (of the collection of simple nodes) by name 
		public string J(string value) {
			// "name@attr" reads an attribute of the named child. A missing child, or a missing
			// attribute, gives "".
			string[] tmp = dxa.sQ(value, "@");
			deB next = k(tmp[0]);
			if(next == null) {
				return "";
			} else if(tmp.Length > 1) {
				return next.V(tmp[1]) ?? "";
			} else return next.X();
		}

		// Sets the value of a simple node (of the collection of simple nodes) by name 
		public void b(string param, string value) {
			string[] tmp = dxa.sQ(param, "@");
			deB next = k(tmp[0]);
			if(next == null) {
				// A missing child is created on first set, so setting a value never fails for lack
				// of a node.
				next = new deB(tmp[0], "");
				Add(next);
			}
			if(tmp.Length > 1) {
				next.J(tmp[1], value);
			} else {
				next.w(value);
			}
			jhv = true;
		}

		public string V() {
			return name;
		}

		public string X() {
			return text;
		}

		// Sets the text of the node.
		public void w(string value) {
			text = value;
		}

		// Gets the value of an attribute (of the collection of simple nodes) by name 
		public string V(string value) {
		  	daI tmp = FindAttribute(value);
		  	if(tmp == null) return null;
		  	else return tmp.N;
		}

		private daI FindAttribute(string value) {
			for(int i=0; i<R.Count; i++) {
				if(((daI) R[i]).k().Equals(value)) {
					return (daI) R[i];
				}
			}
			return null;
		}

		// Sets the value of an attribute (of the collection of simple nodes) by name 
		public void J(string param, string value) {
		  	daI tmp = FindAttribute(param);
		  	if(tmp == null) {
		  		R.Add(tmp = new daI());
		  		tmp.U = param;
		  	}
			tmp.N = value;
		}

		// Gets an Nche by index 
		new public deB m(int index) { 
			return (deB) base.m(index);
		}	
	
		// Gets an Nche by name 
		public deB k(string value) { 
			for(int i=0; i<base.V(); i++) {
				deB item = m(i);
				if(item.V().Equals(value)) {
					return item;
				} else if(value.StartsWith(item.V(), StringComparison.Ordinal) && value.EndsWith("]", StringComparison.Ordinal)) {
					return m(i+int.Parse(dxa.t(value, value.IndexOf("[", StringComparison.Ordinal)+1, value.Length-1)));
				}
			}
			return null;
		}

		public void P(dSr sb) {
			if(name.StartsWith("image/", StringComparison.Ordinal) || name.ToLower(CultureInfo.InvariantCulture).StartsWith("textinput/", StringComparison.Ordinal)) {

			} else {
				sb.CL("<" + name);
				t(sb);
				// Nodes with neither text nor children are written self-closed.
				if(k()) {
					sb.CL(text.Length > 0 ? ">" : ">\r\n");
				} else {
					sb.CL("/>\r\n");
				}
			}
		}

		public bool k() {
			return text.Length > 0 || base.V() > 0;
		}

		public void t(dSr sb) {
			for(int i=0; i<R.Count; i++) {
				daI j = (daI) R[i];
				sb.CL(" ");
				if(j.M.Length > 0) {
					sb.CL(j.M + ":");
				}
				sb.CL(j.U + "=\"" + EscapeText(j.N, true) + "\"");
			}
		}

		public void u(dSr sb) {
			if(name.StartsWith("image/", StringComparison.Ordinal) || name.ToLower(CultureInfo.InvariantCulture).StartsWith("textinput/", StringComparison.Ordinal)) {
				
			} else if(k()) {
				sb.CL("</" + name + ">\r\n");
			}
		}

		public virtual void pW(dSr sb) {
			if(name.StartsWith("image/", StringComparison.Ordinal) || name.ToLower(CultureInfo.InvariantCulture).StartsWith("textinput/", StringComparison.Ordinal)) {

			} else if(k()) {
				// Level 0 escapes the text. Any other level writes it raw, and children inherit
				// the level.
				sb.CL(this.Q == 0 ? EscapeText(text, false) : text);
				for(int i=0; i<base.V(); i++) {
					m(i).Y(this.Q);
					m(i).Cb(sb);
				}
			}
		}

		public void Y(int iLevel) {
			this.Q = iLevel;
		}

		/// <summary>
		/// Escapes &lt;, &gt; and &amp;. Double quotes are escaped only inside attribute values,
		/// since attributes are written in double quotes.
		/// </summary>
		protected static string EscapeText(string value, bool attributeValue) {
			dSr sb = new dSr();
			for (int i=0; i < value.Length; i++) {
				char ch = value[i];
				switch (ch) {
					case '\t':
					case '\n':
					case '\r':
					case ' ':
						sb.CL(ch);
						break;
					case '<':
						sb.CL("&lt;");
						break;
					case '>':
						sb.CL("&gt;");
						break;
					case '&':
						sb.CL("&amp;");
						break;
					case '"':
						if (attributeValue)
							sb.CL("&quot;");
						else
							sb.CL(ch);
						break;
					default:
						sb.CL(ch);
						break;
				}
			}
			return sb.Y();
		}

		/// <summary>
		/// Open tag, content, then close tag. The dirty flag is cleared only after the whole node
		/// is written.
		/// </summary>
		public void Cb(dSr scb) {
		   	P(scb);
  		    pW(scb);
		    u(scb);
		    jhv = false;
		}

		// Resets the Nche back to its initial state.
		public virtual void pD() {
            Clear();
            R.Clear();
            L.Clear();
            // Only the name "item" is cleared on reset; other nodes keep their name.
            if(name.Equals("item")) {
		    	name = "";
		    }		    
			text = "";
			jhv = false;
		}

		// Creates a copy of an Nche Object.
		public override object Clone() {
			return base.Clone();
		}

		
	}
}
