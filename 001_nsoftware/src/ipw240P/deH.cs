using System;
using System.Timers;
using System.Windows.Forms;

namespace ipw240P {
	/// <summary>
	/// Item node named "item". Its XML is either rebuilt from the child nodes or kept verbatim from
	/// the last raw value set.
	/// </summary>
	internal sealed class deH : deB {
		// Default constructor.
		public deH() : this("", "", "") {}

		// Constructor.
		public deH(string Title, string Description) : this(Title, Description, "") {}

		private string xml = "";
		private string extraXml = "";
		private bool isPermaLink = true;

		// Constructor.
		public deH(string Title, string Description, string Link) : base("item", "") {
		  	// The dirty flag is set so the first call to the XML getter builds the XML from these
		  	// fields.
		  	jhv = true;
		    SL(Title);
			n(Description);
			SV(Link);	
		}

		internal deH(dFV p, dFJ child, bool copynches) : base(p, child, copynches) {
			// Rebuilds the source text of a parsed item, putting its namespace declarations back
			// so it can be reparsed on its own.
			dSr sb = new dSr("<item");
			dSJ sa = child.n;
			for(int i=0; i<sa.Count; i++) {
				dFe ns = (dFe) sa[i];
				// An empty prefix is written as a default namespace declaration.
				if(ns.X().Length > 0) {
					sb.CL(" xmlns:" + ns.X() + "=\"" + ns.g() + "\"");
				} else {
					sb.CL(" xmlns=\"" + ns.g() + "\"");
				}
			}
			sb.CL(">" + p.b(child.M,child.N) + "</item>");
			xml = sb.Y();
		}


		public string k() {
			// The XML is regenerated only while the item is dirty; otherwise the stored string is
			// returned unchanged.
			if(jhv) {
				dSr sb = new dSr();
				Cb(sb);
				xml = sb.Y();
			}
			return xml;
		}

		public void V(string value) {
			pD();
			// Values the check accepts are stored as raw XML without parsing; anything else is
			// parsed into child nodes. Either way the dirty flag ends up cleared.
			if(dxa.RR(value)) {
				xml = value;
				jhv = false;
			} else {
				dFV parser = new dFV(this, new object());
				parser.l(value, true);
				dFJ tmp = parser.lvr;
				// The item takes its own name and text from the root of the parsed fragment; each
				// top-level child then becomes a node.
				k(parser, tmp, false);
				for(dFJ child = tmp.EC(); child != null; child = child.ET()) {
					deB item = new deB(parser, child, true);
					if(item != null) Add(item);
				}
				xml = value;
				jhv = false;
			}
		}

		// Gets the value of the Author property.
		public string V() { 
			return J("author");
		}

		// Gets the value of the Category property.
		public string A() { 
			return J("category") ;
		}

		// Gets the value of the CategoryDomain property.
		public string u() { 
			return J("category@domain");
		}

		// Gets the value of the Comments property.
		public string Y() { 
			return J("comments");
		}

		// Gets the value of the Description property.
		public string F() { 
			return J("description") ;
		}

		// Gets the value of the EnclosureLength property.
		public string o() { 
			return J("enclosure@length");
		}

		// Gets the value of the EnclosureType property.
		public string c() { 
			return J("enclosure@type");
		}

		// Gets the value of the EnclosureURL property.
		public string n() { 
			return J("enclosure@url");
		}

		// Gets the value of the Guid property.
		public string q() { 
			return J("guid");
		}

		// Gets the value of the IsPermaLink property.
		public bool h() { 
			// The cached flag is used only while the guid has no isPermaLink attribute; an
			// explicit attribute counts as true only when it equals "true".
			if (J("guid@isPermaLink").Length > 0) {
				isPermaLink = J("guid@isPermaLink").Equals("true");
			}

			return isPermaLink;
		}

		// Gets the value of the Link property.
		public string jk() { 
			return J("link");
		}

		// Gets the value of the PubDate property.
		public string jV() { 
			return J("pubDate");
		}

		// Gets the value of the Source property.
		public string jA() { 
			return J("source");
		}

		// Gets the value of the SourceURL property.
		public string ju() { 
			return J("source@url");
		}

		// Gets the value of the Title property.
		public string jY() { 
			return J("title");
		}

		// Sets the value of the Author property.
		public void X(string value) { 
			b("author", value);
		}

		// Sets the value of the Category property.
		public void k(string value) { 
			b("category", value);
		}

		// Sets the value of the CategoryDomain property.
		public void q(string value) { 
			b("category@domain", value);
		}

		// Sets the value of the Comments property.
		public void P(string value) { 
			b("comments", value);
		}

		// Sets the value of the Description property.
		public void n(string value) { 
			b("description", value);
		}

		// Sets the value of the EnclosureLength property.
		public void d(string value) { 
			b("enclosure@length", value);
		}

		// Sets the value of the EnclosureType property.
		public void c(string value) { 
			b("enclosure@type", value);
		}

		// Sets the value of the EnclosureURL property.
		public void i(string value) { 
			b("enclosure@url", value);
		}

		// Sets the value of the Guid property.
		public void b(string value) { 
			b("guid", value);
			// An empty guid clears the attribute. Otherwise the cached flag is written, so setting
			// the flag before the guid still takes effect.
			if(value.Length == 0) {
				b("guid@isPermaLink", "");
			} else {
				b("guid@isPermaLink", isPermaLink ? "true" : "false");
			}
		}

		// Sets the value of the IsPermaLink property.
		public void z(bool value) { 
			isPermaLink = value;
			// The flag is always cached, but it is written as an attribute only when a guid is
			// present.
			if(q().Length > 0) b("guid@isPermaLink", value ? "true" : "false");
		}

		// Sets the value of the Link property.
		public void SV(string value) { 
			b("link", value);
		}

		// Sets the value of the PubDate property.
		public void SS(string value) { 
			b("pubDate", value);
		}

		// Sets the value of the Source property.
		public void SX(string value) { 
			b("source", value);
		}

		// Sets the value of the SourceURL property.
		public void Sy(string value) { 
			b("source@url", value);
		}

		// Sets the value of the Title property.
		public void SL(string value) { 
			b("title", value);
		}

		/// <summary>
		/// The extra XML is added after the child nodes without escaping. The item is marked dirty
		/// so the next build picks it up.
		/// </summary>
		public void Sk(string value) {
			extraXml = value;
			jhv = true;
		}

		// Creates a copy of an RSSItem Object.
		public override object Clone() {
		  	deH c = new deH();
			for(int i=0;i<((dSJ) this).V();i++)  {
				if(((dSJ) this).m(i) is ICloneable) {
					c.Add(((deB) ((dSJ) this).m(i)).Clone());
				} else {
					c.Add(((dSJ) this).m(i));
				}
			}
			// The extra XML is copied separately because it is not stored as a child node.
			c.Sk(extraXml);
			return c;
		}

		public override void pW(dSr sb) {
			base.pW(sb);
			if(extraXml.Length > 0) sb.CL(extraXml + "\r\n");
		}
		
	}

}
