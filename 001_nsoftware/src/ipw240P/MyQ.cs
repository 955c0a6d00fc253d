/*
 * Models one MIME body part: its Content-Type, Content-Disposition, Content-ID and
 * transfer-encoding values, extra header parameters, and a body held as bytes, a file path or a
 * stream. k(eaa,...) parses header lists into the fields, and Cb rebuilds the list from the fields
 * through Ct when it is empty. Setting a path (m) or bytes (en) clears what the other one set.
 * When no type or encoding is known, each fills them in, from the extension map for names or by
 * scanning the bytes. A part created with a parent and vwx false loads its body from the parent on
 * first access.
 */
using System;
using System.Collections;
using System.IO;
using System.Text;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;

namespace ipw240P {
	internal class MyQ : euQ {
		private static string[] encodingNames; // These must be lower case!
		private static char[] invalidFileNameChars; // these need to be sanitized from filenames
		/// <summary>
		/// Maps a lower-case file extension to a pair of content type and encoding name;
		/// ApplyFileName lowercases the extension before the lookup.
		/// </summary>
		private static Hashtable extensionTypes;
		static MyQ() {
			encodingNames = new string[] {"7bit", "quoted-printable", "base64", "8bit", "binary", "uuencode"};
			invalidFileNameChars = new char[] {'\\', '/', '"', ':', '?', '*', '<', '>', '|'};
			extensionTypes = new Hashtable();
			euI.V(extensionTypes, "avi", new string[] {"video/avi", encodingNames[2]});
			euI.V(extensionTypes, "bmp", new string[] {"image/bmp", encodingNames[1]});
			euI.V(extensionTypes, "com", new string[] {"application/octet-stream", encodingNames[2]});
			euI.V(extensionTypes, "css", new string[] {"text/css", encodingNames[1]});
			euI.V(extensionTypes, "doc", new string[] {"application/msword", encodingNames[2]});
			euI.V(extensionTypes, "exe", new string[] {"application/octet-stream", encodingNames[2]});
			euI.V(extensionTypes, "gif", new string[] {"image/gif", encodingNames[1]});
			euI.V(extensionTypes, "gz", new string[] {"application/gzip", encodingNames[2]});
			euI.V(extensionTypes, "htm", new string[] {"text/html", encodingNames[1]});
			euI.V(extensionTypes, "html", new string[] {"text/html", encodingNames[1]});
			euI.V(extensionTypes, "jpg", new string[] {"image/jpeg", encodingNames[2]});
			euI.V(extensionTypes, "jpeg", new string[] {"image/jpeg", encodingNames[2]});
			euI.V(extensionTypes, "mid", new string[] {"audio/midi", encodingNames[2]});
			euI.V(extensionTypes, "midi", new string[] {"audio/midi", encodingNames[2]});
			euI.V(extensionTypes, "mjpg", new string[] {"video/x-motion-jpeg", encodingNames[2]});
			euI.V(extensionTypes, "mov", new string[] {"video/quicktime", encodingNames[2]});
			euI.V(extensionTypes, "mp2", new string[] {"audio/mpeg", encodingNames[2]});
			euI.V(extensionTypes, "mp3", new string[] {"audio/mpeg", encodingNames[2]});
			euI.V(extensionTypes, "mpeg", new string[] {"video/mpeg", encodingNames[2]});
			euI.V(extensionTypes, "mpg", new string[] {"video/mpeg", encodingNames[2]});
			euI.V(extensionTypes, "pdf", new string[] {"application/pdf", encodingNames[2]});
			euI.V(extensionTypes, "png", new string[] {"image/png", encodingNames[2]});
			euI.V(extensionTypes, "ppt", new string[] {"application/mspowerpoint", encodingNames[2]});
			euI.V(extensionTypes, "sgm", new string[] {"text/sgml", encodingNames[1]});
			euI.V(extensionTypes, "sgml", new string[] {"text/sgml", encodingNames[1]});
			euI.V(extensionTypes, "swf", new string[] {"application/x-shockwave-flash", encodingNames[2]});
			euI.V(extensionTypes, "tar", new string[] {"application/x-tar", encodingNames[2]});
			euI.V(extensionTypes, "tif", new string[] {"image/tiff", encodingNames[2]});
			euI.V(extensionTypes, "tiff", new string[] {"image/tiff", encodingNames[2]});
			euI.V(extensionTypes, "txt", new string[] {"text/plain", encodingNames[1]});
			euI.V(extensionTypes, "wav", new string[] {"audio/wav", encodingNames[2]});
			euI.V(extensionTypes, "wma", new string[] {"audio/x-ms-wma", encodingNames[2]});
			euI.V(extensionTypes, "wmv", new string[] {"video/x-ms-wmv", encodingNames[2]});
			euI.V(extensionTypes, "xml", new string[] {"text/xml", encodingNames[1]});
			euI.V(extensionTypes, "zip", new string[] {"application/x-compressed", encodingNames[2]});
		}

		/// <summary>
		/// U is the header list that Cb returns and that Ct rebuilds when it is empty; Ct appends
		/// the entries of j after the headers it generates.
		/// </summary>
		protected internal eaa U = new eaa();
		protected internal eaa j = new eaa();
		protected internal string vwp = "";
		protected internal string S = "";
		protected internal string vwq = "";
		protected internal string y = "";
		protected internal string L = "";
		protected internal string vwr = "";
		protected internal string vws = "";
		protected internal string q = "";
		protected internal string H = "";
		protected internal string r = "";
		protected internal string T = "";
		protected internal eax vwt = null;
		protected internal eax vwu = null;
		public byte[] vwv = euW.b;
		public int vww = -1;
		/// <summary>
		/// False means the body is still held by parentMessage; LoadFromParent fetches it and sets
		/// this to true.
		/// </summary>
		protected internal bool vwx = true;
		private MyV parentMessage = null;
		public long vwz = -1;
		public long C = -1;
		public long vxa = -1;
		public long vxb = -1;
		private bool inheritedFlag = false;
		
		public MyQ(string fileName) { k(fileName); }
		public MyQ(eax source) { this.eT(source); }
		/// <summary>
		/// The encoding is set before eT, so eT's base64 default applies only when no encoding was
		/// given.
		/// </summary>
		public MyQ(eax source, string encoding) {
			if (encoding.Length > 0) R(encoding);
			this.eT(source);
		}
		public MyQ(byte[] data) : this("", -1, data) { }
		/// <summary>
		/// WL runs first, so the detection in en, which needs both type and encoding empty, does
		/// not replace the type.
		/// </summary>
		public MyQ(string headers, int encoding, byte[] data) {
			this.WL("text/plain");
			this.s(headers);
			o(encoding);
			en(data);
		}


		public MyQ() : this(true /* internalStream */, (MyV)null) {

		}

		/// <summary>
		/// With a parent, the inherited flag comes from parent.P() and the charset T starts from
		/// parent.SW().
		/// </summary>
		public MyQ(bool internalStream, MyV parent) {
		vwx = internalStream;
		parentMessage = parent;
		if (parent != null) {
			n(parent.P());
			T = parent.SW();
		}
	}
	
		public bool b() { return inheritedFlag; }
		public void n(bool v) { inheritedFlag = v; }
 
		public string J() { return r; } // boundary //
	
		public void e(string value) {
			r = (object) value != null ? value : "";
		}

		/// <summary>
		/// Text before the first ';' becomes the disposition and the rest goes to b. A ';' at index
		/// 0 is not treated as a separator.
		/// </summary>
		public void i(string value) {
			int separator = value.IndexOf(";", StringComparison.Ordinal);
			if (separator > 0) {
				this.y = euT.Sy(value, 0, separator);
				b(euT.JC(value, separator + 1));
			} else {
				this.y = value;
			}
		}
	
		public string w() {
			return this.y;
		}

		/// <summary>
		/// filename goes to vws, sanitized when parentMessage.Y() holds; name goes to q; every
		/// other parameter is kept in L, joined by "; ".
		/// </summary>
		public void b(string v) {
			L = "";
			eaa parameters = MBI.SQ(v);
			for (int index = 0; index < parameters.Count; index++) {
				MBI parameter = (MBI) parameters[index];
				if (parameter.SS("filename")) {
					vws = MWg.h(parameter.Wx());
					vws = this.SanitizeIfRequested(vws);
				} else if (parameter.SS("name")) {
					q = MWg.h(parameter.Wx());
				} else {
					if (L.Length > 0) L += "; ";
					L += parameter.ToString();
				}
			}
		}

		private string SanitizeIfRequested(string v) {
			if (parentMessage == null || !parentMessage.Y()) return v; else return u(v);
		}

		/// <summary>
		/// Replaces control characters 0-31 and the characters in invalidFileNameChars with '_':
		/// "a/b:c.txt" becomes "a_b_c.txt".
		/// </summary>
		public static string u(string v) {
			eaT builder = new eaT(v);
			for (int index = 0; index < builder.h(); index++) {
				char ch = builder.X(index);
				bool invalid = false;
				if (ch >= '\0' && ch <= 31) {
					invalid = true;
				}
				if (!invalid) {
					for (int k = 0; k < invalidFileNameChars.Length; k++) {
						if (invalidFileNameChars[k] == ch) {
							invalid = true;
							break;
						}
					}
				}
				if (invalid) builder.m(index, '_');
			}
			return builder.Y();
		}

		public string V() {
			return CP();
		}

		public void V(string v) {
			vwq = v;
		}

		// //
		// summary
		//   Returns the content-ID, if any, specified in the part's headers.
		// //
		public string X() {
			return vwq;
		}


		public virtual void WL(string value) {
			int separator = value.IndexOf(";", StringComparison.Ordinal);
			if (separator > 0) {
				vwp = euT.Sy(value, 0, separator);
				this.P(euT.JC(value, separator + 1));
			} else {
				vwp = value;
			}
		}

		public string m() {
			return vwp;
		}

		public string k() {
			return WD();
		}

		/// <summary>
		/// Also clears T, so a charset is kept only if this value names one. A boundary loses any
		/// CRLF, and parameters other than name and boundary are kept in S.
		/// </summary>
		public void P(string v) {
			S = "";
			T = "";
			eaa parameters = MBI.SQ(v);
			for (int index = 0; index < parameters.Count; index++) {
				MBI parameter = (MBI) parameters[index];
				if (parameter.SS("name")) q = MWg.h(parameter.Wx());
				else if (parameter.SS("boundary")) {
					r = parameter.Wx();
					if (r.Contains("\r\n")) r = r.Replace("\r\n", "");
				}
				else {
					if (S.Length > 0) S += "; ";
					S += parameter.ToString();
					if (parameter.SS("charset")) T = parameter.Wx();
				}
			}
		}

		/// <summary>
		/// Any index outside encodingNames gives an empty name; for example, -1 leaves vwr empty.
		/// </summary>
		public void o(int value) {
			vww = value;
			vwr = (value >= 0 && value < encodingNames.Length) ? encodingNames[value] : "";
		}
	
		public int P() {
			return vww;
		}

		/// <summary>
		/// vwr keeps the trimmed text even when it is unknown, in which case vww is -1. x-uuencode
		/// and x-uue map to index 5.
		/// </summary>
		public void R(string v) {
			v = v.Trim();
			if (v.EndsWith(";", StringComparison.Ordinal)) v = euT.Sy(v, 0, v.Length - 1).Trim();
			vwr = v;
			vww = -1;
			if (euT.JJ("x-uuencode", v) || euT.JJ("x-uue", v)) {
				vww = 5;
			} else {
				for (int index = 0; index < encodingNames.Length; index++) {
					if (euT.JJ(encodingNames[index], v)) {
						vww = index;
						break;
					}
				}
			}
		}

		public string t() {
			return vwr;
		}

		public virtual void WI(string v) { w(v); }
		public void w(string v) { ApplyFileName(v); }
		
		/// <summary>
		/// A type is taken from the extension only when none is set. "photo.JPG" gives image/jpeg
		/// with base64; an unknown extension gives application/octet-stream and leaves the encoding
		/// unchanged. L is always cleared.
		/// </summary>
		private void ApplyFileName(string v) {
			vws = v;
			int dot = v.LastIndexOf('.');
			if (vwp.Length == 0 && dot > -1) {
				try {
					string extension = euT.JC(v, dot + 1).ToLower(CultureInfo.InvariantCulture);
					string[] mapping;
					if ((mapping = (string[]) euI.q(extensionTypes, extension)) != null) {
						WL(mapping[0]);
						R(mapping[1]);
					} else {
						WL("application/octet-stream");
					}
				} catch (Exception) {}
			}
			L = "";
		}
	
		public virtual string WM() { return u(); }
		public string u() {
			return vws;
		}
	
		public virtual void Wf(string value) {
			q = value;
		}
	
		public string Y() {
			return q;
		}

		public void X(eaa headers) {
			R(headers, true);
		}
	
		public void R(eaa headers, bool parse) {
			k(headers, parse, false);
		}
	
		/// <summary>
		/// Every header ends up in U as given. When parse is true, the four Content-* headers also
		/// update the matching fields.
		/// </summary>
		public void k(eaa headers, bool parse, bool embedded) {
			j.Clear();
			U.Clear();
			for (int index = 0; index < headers.Count; index++) {
				MBS header = (MBS) headers[index];
				MBS field = (MBS) headers[index];
				bool keep = true;
				if (header.q("Content-Type")) {
					if (parse) {
						this.WL(field.X());
					}
				} else if (header.q("Content-ID")) {
					if (parse) V(field.X());
				} else if (header.q("Content-Disposition")) {
					if (parse) i(field.X());
				} else if (header.q("Content-Transfer-Encoding")) {
					if (parse) R(field.X());
				} else if (!header.q("MIME-Version") | embedded) {
					keep = true;
				}
			
				if (keep) U.Add(headers[index]);
				else j.Add(headers[index]);
			}
		}

		public eaa Cb() {
			if (U.Count == 0) Ct();
			return U;
		}


		public void s(string v) {
			eaa headers = new eaa();
			MWg.g(headers, v);
			X(headers);
		}

		public string CJ() {
			return MWg.m(Cb());
		}

		public void k(string v) {
			m(v, false);
		}

		/// <summary>
		/// A path replaces any byte body, and with it the encoding and type. When attach is true or
		/// neither is set, the name from eaV(v).w() becomes name and filename, the disposition
		/// becomes attachment and the encoding base64.
		/// </summary>
		public void m(string v, bool attach) {
			if (v == null) this.H = ""; else {
				this.H = v;
				if (vwv.Length != 0) {
					vwv = euW.b;
					vwr = "";
					vwp = "";
				}
				if (attach || (vwr.Length == 0 && vwp.Length == 0)) {
					string name = new eaV(v).w();
					o(2);
					Wf(name);
					i("attachment");
					ApplyFileName(name);
				}
			}
		}

		public string Cw() {
			this.LoadFromParent(true);
			return this.H;
		}

		public void e(byte[] v, int offset, int length) {
			en(euT.V(v, offset, length));
		}

		/// <summary>
		/// Setting bytes drops a path, along with the name, disposition, filename, encoding and
		/// type it set.
		/// </summary>
		public void en(byte[] v) {
			vwv = v != null ? v : euW.b;
			if (this.H.Length != 0) {
				this.H = "";
				Wf("");
				i("");
				w("");
				vwr = "";
				vwp = "";
			}
			// With no type and no encoding, the bytes are scanned. Any control byte other than CR,
			// LF or TAB gives application/octet-stream; otherwise the type is text/plain,
			// quoted-printable if some byte is above 126 and base64 if none is. For example,
			// "Hi\r\n" gives text/plain with base64.
			if (vwr.Length == 0 && vwp.Length == 0) {
				bool highChars = false;
				bool binary = false;
				for (int index = vwv.Length - 1; index >= 0; index--) {
					char ch = (char)vwv[index];
					if (ch < 32 && ch != 13 && ch != 10 && ch != 9) {
						highChars = false;
						binary = true;
						break;
					}
					if (ch > 126) {
						highChars = true;
					}
				}
				o(highChars ? 1 : 2);
				vwp = binary ? "application/octet-stream" : "text/plain";
			}
			vwx = true;
		}

		public byte[] CV() {
			return CX();
		}

		public byte[] CX() {
			this.LoadFromParent(false);
			return vwv;
		}

		public byte[] Cm() {
			return vwv;
		}


		/// <summary>
		/// Runs only once. Afterwards parentMessage is null, vwz is 0 and C is the loaded length,
		/// and T falls back to the parent's SW() when euT.JD(T) holds.
		/// </summary>
		private void LoadFromParent(bool stringNotByteOK) {
			if (!vwx && parentMessage != null) {
				parentMessage.o(this, stringNotByteOK);
				vwx = true;
				if (euT.JD(T)) T = parentMessage.SW();
				parentMessage = null;
				vwz = 0;
				C = vwv.Length;
			}
		}

		/// <summary>
		/// Returns the first size available: C while unloaded, then the stream's WK (0 on error),
		/// then the file at H, then the bytes, and finally C if it is positive.
		/// </summary>
		public int Ck() {
			if (!vwx) {
				return (int) C;
			} else if (vwt != null) {
				try {
					return vwt.WK();
				} catch (Exception) { // ignore errors
					return 0;
				}
			} else if (this.H.Length > 0) {
				return (int) new eaV(this.H).k();
			} else if (vwv != null && vwv.Length > 0) { return vwv.Length;
			} else if( C > 0 ) { return (int)C;
			} else { return 0;
			}
		}

		public void eT(eax source) {
			vwt = source;
			if (vwr.Length == 0) o(2);
		}


		// //
		// summary
		//   Saves the attachment to the specified target.
		// //
		public void ei(eax target) {
			// The body is first loaded from the parent through CX; an IOException becomes error
			// 304.
			vwu = target;
			try {
				target.xj(CX());
			} catch(IOException e) {
				throw new euS(304, "Cannot write to file: " + euS.R(e));
			}
		}

		protected internal virtual string WD() {
			eaT builder = new eaT();
			// The boundary is quoted unless parentMessage.FP() holds. For example, r "b1", q
			// "x.txt" and S "charset=utf-8" give boundary="b1"; name="x.txt"; charset=utf-8.
			if (r.Length > 0) {
				if( parentMessage != null && parentMessage.FP() ) {
					builder.aj("boundary=" + r);
				} else {
					builder.aj("boundary=\"" + r + "\"");
				}
			}
			if (q.Length > 0) {
				if (builder.h() > 0) builder.aj("; ");
				builder.aj("name=\"" + q + "\"");
			}
			if (S.Length > 0) {
				if (builder.h() > 0) builder.aj("; ");
				builder.aj(S);
			}
			return builder.Y();
		}


		protected internal virtual string CP() {
			string name = q;
			string fileName = vws;
			eaT builder = new eaT();
			if (name.Length > 0) {
				builder.aj("name=\"" + name + "\"");
			}
			if (fileName.Length > 0) {
				if (builder.h() > 0) builder.aj("; ");
				builder.aj("filename=\"" + fileName + "\"");
			}
			if (L.Length > 0) {
				if (builder.h() > 0) builder.aj("; ");
				builder.aj(L);
			}
			return builder.Y();
		}
	
	
		/// <summary>
		/// Header order is Content-Id, Content-Disposition, Content-Type,
		/// Content-Transfer-Encoding, then j; each is skipped when its value is empty.
		/// </summary>
		protected internal virtual void Ct() {
			U.Clear();
			string contentId = this.X();
			if (contentId.Length > 0) U.Add(new MBS("Content-Id", contentId));
			string disposition = w();
			if (disposition.Length > 0) {
				string dispositionParams = V();
				if (dispositionParams.Length > 0) disposition += "; " + dispositionParams;
				U.Add(new MBS("Content-Disposition", disposition));
			}
			string contentType = this.m();
			if (contentType.Length > 0) {
				string typeParams = k();
				if (typeParams.Length > 0) contentType += "; " + typeParams;
				U.Add(new MBS("Content-Type", contentType));
			}
			string encoding = t();
			if (encoding.Length > 0) U.Add(new MBS("Content-Transfer-Encoding", encoding));
			for (int index = 0; index < j.Count; index++) {
				MBS header = (MBS) j[index];
				U.Add(header);
			}
		}

		public eax Cu() {
			return vwt;
		}

		/// <summary>
		/// MemberwiseClone is shallow, so the clone shares U, j, the byte array and the streams
		/// with this part.
		/// </summary>
		public override object Clone() {
			return MemberwiseClone();
		}

		/// <summary>
		/// When euT.JD(T) holds and the inherited flag is set, the body is loaded and euT.b(data)
		/// is returned for non-empty data.
		/// </summary>
		public override string SS() {
			if (euT.JD(T) && b()) {
				byte[] data = CX();
                if (data is object && data.Length > 0) return euT.b(data);
			}
			return T;
		}

		public void eb(string value) { T = value; }

	}
}
