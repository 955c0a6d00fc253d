using System;
using System.Timers;
using System.Windows.Forms;

namespace ipw240P {
	/// <summary>
	/// Channel node named "channel"; child nodes are addressed by path strings such as "image/url"
	/// or "category@domain", where the part after "@" names an attribute.
	/// </summary>
	internal sealed class deQ : deB {
		// Default constructor.
		public deQ() : this("", "") {}

		// Constructor.
		public deQ(string title, string description) : base("channel", "") {
			// Reset runs before the title and description are set, so the generator and docs
			// defaults are written first and later setters add to them.
			pD();
			// Marks the node dirty so the next serialization rebuilds its output.
			jhv = true;
			sI(title);
			c(description);
		}

		// Resets the RSSChannel component back to its initial state.
		public override void pD() {
		  	base.pD();
			// Every new or reset channel carries this generator value until the generator setter
			// overwrites it.
			F("IPWorks Version 8.0 RSS Component");
			b("http://backend.userland.com/rss2");
		}

		// Gets the value of the Category property.
		public string F() { 
			return J("category");
		}

		// Gets the value of the CategoryDomain property.
		public string u() { 
			return J("category@domain");
		}

		// Gets the value of the Copyright property.
		public string q() { 
			return J("copyright");
		}

		// Gets the value of the Description property.
		public string w() { 
			return J("description") ;
		}

		// Gets the value of the Docs property.
		public string d() { 
			return J("docs");
		}

		// Gets the value of the Generator property.
		public string c() { 
			return J("generator") ;
		}

		// Gets the value of the ImageDescription property.
		public string o() { 
			return J("image/description");
		}

		// Gets the value of the ImageHeight property.
		public string h() { 
			return J("image/height");
		}

		// Gets the value of the ImageLink property.
		public string P() { 
			return J("image/link");
		}

		// Gets the value of the ImageTitle property.
		public string b() { 
			return J("image/title");
		}

		// Gets the value of the ImageURL property.
		public string s() { 
			return J("image/url");
		}

		// Gets the value of the ImageWidth property.
		public string k() { 
			return J("image/width");
		}

		// Gets the value of the Language property.
		public string g() { 
			return J("language");
		}

		// Gets the value of the LastBuildDate property.
		public string uF() { 
			return J("lastBuildDate");
		}

		// Gets the value of the Link property.
		public string uu() { 
			return J("link");

		}

		// Gets the value of the ManagingEditor property.
		public string uq() { 
			return J("managingEditor");
		}

		// Gets the value of the PubDate property.
		public string uw() { 
			return J("pubDate");
		}

		// Gets the value of the SkipDays property.
		public string ud() { 
			return J("skipDays");
		}

		// Gets the value of the SkipHours property.
		public string uN() { 
			return J("skipHours");
		}

		// Gets the value of the TextInputDescription property.
		public string uT() { 
			return J("textInput/description");
		}

		// Gets the value of the TextInputLink property.
		public string uy() { 
			return J("textInput/link");
		}

		// Gets the value of the TextInputName property.
		public string uc() { 
			return J("textInput/name");
		}

		// Gets the value of the TextInputTitle property.
		public string uo() { 
			return J("textInput/title");
		}

		// Gets the value of the Title property.
		public string uh() { 
			return J("title");
		}

		// Gets the value of the TTL property.
		public string ux() { 
			return J("ttl");
		}

		// Gets the value of the WebMaster property.
		public string uj() { 
			return J("webMaster");
		}

		// Sets the value of the Category property.
		public void s(string value) { 
			b("category", value);
		}

		// Sets the value of the CategoryDomain property.
		public void R(string value) { 
			b("category@domain", value);
		}

		// Sets the value of the Copyright property.
		public void l(string value) { 
			b("copyright", value);
		}

		// Sets the value of the Description property.
		public void c(string value) { 
			b("description", value);
		}

		// Sets the value of the Docs property.
		public void b(string value) { 
			b("docs", value);
		}

		// Sets the value of the Generator property.
		public void F(string value) { 
			b("generator", value);
		}

		// Sets the value of the ImageDescription property.
		public void m(string value) { 
			b("image/description", value);
		}

		// Sets the value of the ImageHeight property.
		public void h(string value) { 
			b("image/height", value);
		}

		// Sets the value of the ImageLink property.
		public void n(string value) { 
			b("image/link", value);
		}

		// Sets the value of the ImageTitle property.
		public void g(string value) { 
			b("image/title", value);
		}

		// Sets the value of the ImageURL property.
		public void o(string value) { 
			b("image/url", value);
		}

		// Sets the value of the ImageWidth property.
		public void e(string value) { 
			b("image/width", value);
		}

		// Sets the value of the Language property.
		public void V(string value) { 
			b("language", value);
		}

		// Sets the value of the LastBuildDate property.
		public void u(string value) { 
			b("lastBuildDate", value);
		}

		// Sets the value of the Link property.
		public void t(string value) { 
			b("link", value);
		}

		// Sets the value of the ManagingEditor property.
		public void z(string value) { 
			b("managingEditor", value);
		}

		// Sets the value of the PubDate property.
		public void sQ(string value) { 
			b("pubDate", value);
		}

		// Sets the value of the SkipDays property.
		public void ss(string value) { 
			b("skipDays", value);
		}

		// Sets the value of the SkipHours property.
		public void sR(string value) { 
			b("skipHours", value);
		}

		// Sets the value of the Title property.
		public void sI(string value) { 
			b("title", value);
		}

		// Sets the value of the TTL property.
		public void sl(string value) { 
			b("ttl", value);
		}

		// Sets the value of the WebMaster property.
		public void sc(string value) { 
			b("webMaster", value);
		}

		/// <summary>
		/// The image block is written only when title, url and link are all non-empty; description,
		/// height and width are optional. Values are escaped like element text (EscapeValue).
		/// </summary>
		public void sb(dSr sb) {
			if(b().Length != 0 && s().Length != 0 && P().Length != 0) {
				sb.CL("<image>\r\n<title>"+EscapeValue(b())+"</title>\r\n");
				sb.CL("<url>"+EscapeValue(s())+"</url>\r\n");
				sb.CL("<link>"+EscapeValue(P())+"</link>\r\n");
				if(o().Length > 0) sb.CL("<description>"+EscapeValue(o())+"</description>\r\n");
				if(h().Length > 0) sb.CL("<height>"+h()+"</height>\r\n");
				if(k().Length > 0) sb.CL("<width>"+k()+"</width>\r\n");
				sb.CL("</image>\r\n");
			}
		}

		public void sj(dSr sb) {
			// The text input block needs all four fields non-empty, otherwise nothing is written.
			// Values are escaped like element text (EscapeValue).
			if(uT().Length != 0 && uy().Length != 0 && uc().Length != 0 && uo().Length != 0) {
				sb.CL("<textinput>\r\n<description>"+EscapeValue(uT())+"</description>\r\n");
				sb.CL("<link>"+EscapeValue(uy())+"</link>\r\n");
				sb.CL("<name>"+EscapeValue(uc())+"</name>\r\n");
				sb.CL("<title>"+EscapeValue(uo())+"</title>\r\n</textinput>\r\n");
			}
		}

		// Same rule as element text (deB.pW): level 0 escapes, any other level writes verbatim.
		private string EscapeValue(string value) {
			return this.Q == 0 ? EscapeText(value, false) : value;
		}

		// Creates a copy of an RSSChannel Object.
		public override object Clone() {
		  	// A new channel starts from reset, so its defaults already exist before the children
		  	// are copied in.
		  	deQ c = new deQ();
			for(int i=0;i<((dSJ) this).V();i++)  {
				  // Children that are cloneable are copied deeply; any others are shared between
				  // both channels.
				  if(((dSJ) this).m(i) is ICloneable) {
					  c.Add(((deB) ((dSJ) this).m(i)).Clone());
				  } else {
					  c.Add(((dSJ) this).m(i));
				  }
			}
			return c;
		}
		
	}
}
