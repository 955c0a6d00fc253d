/*
 * Wraps an ssj parser and an sbR writer behind one object that both reads and writes XML and
 * forwards parse events to an sRk owner. Input comes from a caller-supplied stream, a file named
 * by inputFile, or inputText, and jb pushes it into the parser in blocks. Writing is lazy: every
 * write method first calls StartWriter, which sets up the output once, applies the overwrite rule
 * and emits the XML declaration. Named settings are read or written through bk, mostly delegated
 * to the parser or writer, and jA returns everything to its initial state.
 */
using System;
using System.Text;
using System.Net.Sockets;
using System.Security.Cryptography.X509Certificates;

using System.Runtime;

using ipw240x;

namespace ipw240x {
/************************************************************************************************************************/

internal sealed class ssG : NN, EP, ssE {
	private ssj parser;					//internal context
	private sbR writer;
	private bool overwrite;
	private XmlDeclarationInfo declaration = new XmlDeclarationInfo();
	private string inputText = "";
	private System.Text.StringBuilder inputBuilder = new System.Text.StringBuilder();
	private string inputFile = "";
	private string outputFile = "";
	private bool closeInput = false;
	private sa inputStream = null;
	private sa outputStream = null;
	/// <summary>
	/// Decide whether a caller-supplied input or output stream is closed once processing ends; a
	/// stream opened from inputFile is closed regardless.
	/// </summary>
	private bool closeInputAfterProcess = true;
	private bool closeOutputAfterProcess = true;
	/// <summary>
	/// Set by StartWriter and cleared by jc and jA, so output setup and the declaration happen once
	/// per output.
	/// </summary>
	private bool writerStarted = false;
	private bool includeDeclaration = true;

	private sRk owner = null;

	public ssG(object obj, object context) : base(context)
	{
		//Public class
		if (obj is sRk) {
			owner = (sRk)obj;
		}

		parser = new ssj(this, context);
		writer = new sbR(this, context);

		// Construction resets all state through jA; an sMu raised during that reset is swallowed
		// so the object is still created.
		try
		{
			this.jA();
		}
		catch (sMu)
		{
		}
	}

	public override void bl(bool val)
	{
		// The flag is pushed to the parser and the writer as well as the base so all three stay in
		// step.
		parser.bl(val);
		writer.bl(val);
		base.bl(val);
	}

	public bool w() {
		return parser.Bh();
	}

	public void P(bool v) {
		parser.NH(v);
	}

	public string j() {
		return inputText;
	}

	public void u(string v) {
		inputText = v;
	}

	public string q() {
		return saE.sw(writer.L());
	}

	public void j(string v) {
		inputBuilder = new System.Text.StringBuilder();
		inputBuilder.Append(v);
	}

	public string D() {
		return inputFile;
	}

	public void a(string v) {
		inputFile = v;
	}

	public string P() {
		return outputFile;
	}

	public void x(string v) {
		outputFile = v;
	}

	public bool c() {
		return overwrite;
	}

	public void N(bool v) {
		overwrite = v;
	}

	public bool y() {
		return parser.BB();
	}

	public void y(bool v) {
		parser.Nz(v);
	}

	public int g() {
		return parser.Bj();
	}

	public d T() {	//Element array
		return parser.hO();
	}

	/// <summary>
	/// Always returns a new empty d, independent of parser state.
	/// </summary>
	public d x() {	//Attribute array
		return new d();
	}

	public string z() {
		return parser.BY();
	}

	public void T(string v) {
		// Setters like this one accept only values for which saE.bT holds; any other value throws
		// sMu 702.
		if (!saE.bT(v)) {
			throw new sMu(702, "Not yet implemented.");
		}
	}

	public string jw() {
		return parser.BR();
	}

	public string jj() {
		return parser.BF();
	}

	public void w(string v) {
		parser.tx(v);
	}

	public string jq() {
		return parser.Bi();
	}

	public string jD() {
		return parser.BP();
	}

	public void z(string v) {
		if (!saE.bT(v)) {
			throw new sMu(702, "Not yet implemented.");
		}
	}

	public string ji() {
		return parser.BG();
	}

	public void sl(string newvalue) {
		if (!saE.bT(newvalue)) {
			throw new sMu(702, "Not yet implemented.");
		}
	}

	public string jP() {
		return parser.BU();
	}

	public void ss(string newvalue) {
		if (!saE.bT(newvalue)) {
			throw new sMu(702, "Not yet implemented.");
		}
	}

	public d jM() {
		return parser.hD();
	}

	public d jo() {
		return parser.hS();
	}

	public XmlDeclarationInfo js() {
		return declaration;
	}

	public void sb(XmlDeclarationInfo v) {
		declaration = v;
	}

	public void jA() {
		inputText = "";
		inputBuilder = new System.Text.StringBuilder();
		inputFile = "";
		outputFile = "";
		declaration.y();
		overwrite = false;
		this.closeInput = false;
		this.writerStarted = false;
		includeDeclaration = true;

		// Parser and writer are reset after the fields, so the next jb or write starts from empty
		// state.
		parser.hP();
		writer.H();
	}

	public void jb() {
		// A stream or a file takes precedence over inputText; only when neither is present is the
		// whole inputText handed to the parser in one call.
		if (inputStream != null || c(inputFile) > 0) {
			System.IO.TextReader StreamReader = null;

			char[] cBuff = null;
			int i;
			string ls;

			try {
				parser.hP();

				// A named file wins over a previously set stream: a new sy is opened and marked
				// for closing, while a caller's stream is closed only if closeInputAfterProcess is
				// true.
				if (c(inputFile) > 0) {
					inputStream = new sy(inputFile);
					this.closeInput = true;
				} else {
					this.closeInput = this.closeInputAfterProcess;
				}

				// The reader uses the encoding from afc.a(); text reaches parser.NV in blocks of
				// up to 131072 characters, so 300000 characters arrive as 131072, 131072 and
				// 35856.
				StreamReader = sad.c(inputStream, ipw240x.afc.a());

				cBuff = new char[131072];

				i = 0;

				while( (i = StreamReader.Read(cBuff, 0, cBuff.Length)) > 0 )
				{
					ls = new string(cBuff, 0, i);

					parser.NV(ls);
				}
			} catch (System.IO.IOException ex) {
				// Only IOException is translated, into sMu 305 naming inputFile; other exceptions
				// propagate unchanged.
				throw new sMu(305, "Can't read file \"" + inputFile 
					+ "\": " + sMu.e(ex));
			} finally {
				// inputStream is cleared after closing so a later jb does not reuse a closed
				// stream; errors while closing are ignored.
				if (this.closeInput && inputStream != null) {
					try {
						inputStream.h();
					} catch (System.IO.IOException) { }

					inputStream = null;
				}
			}
		} else {
			parser.NV(inputText);
		}
	}

	public void jc() {
		// Finishes output through writer.j and clears writerStarted, so the next write starts a
		// new output with a fresh declaration.
		writer.j();
		this.writerStarted = false;
	}

	public void H(string name, string value) {
		StartWriter();
		writer.y(name, value);
	}

	public void jy() {
		StartWriter();
		writer.u();
	}

	public void L(string uri, string localName, string name) {
		StartWriter();
		writer.x(uri, localName, name);
	}

	public void sP(string start) {
		StartWriter();
		writer.O(start);
	}

	public void sR(string text) {
		StartWriter();
		writer.B(text);
	}

	public void x(string uri, string localName, string name) {
		StartWriter();
		writer.L(uri, localName, name);
	}

	public void su(string text) {
		StartWriter();
		writer.K(text);
	}

	public void sh(string target) {
		StartWriter();
		writer.c(target);
	}

	public void sj(string val) {
		throw new sMu(702, "Not yet implemented.");
	}

	public void jg() {
		parser.NM(true);
	}

	public void jk() {
		parser.NM(false);
	}

	public void sk(string name) {
		throw new sMu(702, "Not yet implemented.");
	}

	public void sM(string text) {
		parser.NE(text);
	}

	public void si(string val) {
		parser.Ns(val);
	}

	public void sa(sa v) {
		inputStream = v;
	}

	public void sx(sa v) {
		outputStream = v;
	}

	public bool sQ(string path) {
		return parser.tN(path);
	}

	public bool sN(string path) {
		return parser.NU(path);
	}

	public string sy(string path) {
		return parser.NI(path);
	}

	public void jE() {
		parser.hj();
	}

	protected internal override string bk(saF val) {
		// These six keys are handed whole to the parser's own bk, which decides between reading
		// and writing itself.
		if (val.w("HTMLComments") || val.w("ErrorOnEmptyAttr") || val.w("CheckPendingException")  || val.w("CurrentElementOffset") || val.w("ValidateLessThanSign") || val.w("AllowReservedCharacters")) {
			return parser.bk(val);
		}
		else if (val.w("IgnoreBadAttributePrefixes")) {
			if (val.m()) return ("" + parser.O());
			parser.Nt(val.j());
		}
		else if (val.w("IgnoreBadElementPrefixes")) {
			if (val.m()) {
				return ("" + parser.D());
			}
			parser.NY(val.j());
		}
		else if (val.w("CacheContent")) {
			if (val.m()) {
				return ("" + parser.hN());
			}
			parser.ND(val.j());
		}
		else if (val.w("ResolveXPathOnSet")) {
			if (val.m()) {
				return ("" + parser.S());
			}
			parser.NO(val.j());
		}
		else if (val.w("CustomNamespace")) {
			// CustomNamespace always reads back as empty, whatever was set.
			if (val.m()) return "";
			parser.z(val.L());
		}
		else if (val.w("PreserveWhitespace")) {
			if (val.m()) {
				return ("" + parser.B());
			}
			parser.x(val.j());
		}
		else if (val.w("HasXPath") && !val.m()) {
			return ("" + parser.tN(val.L()));
		}
		else if (val.w("AllowLeadingDigit")) {
			if (val.m()) return ("" + parser.hz());
			parser.NF(val.j());
		}
		else if (val.w("FlushOnEOL")) {
			if (val.m()) return ("" + parser.BQ());
			parser.NJ(val.j());
		}
		else if (val.w("XContents") && val.m()) {
			return (parser.Bv());
		}
		else if (val.w("CloseInputStreamAfterProcess")) {
			if (val.m()) return ("" + closeInputAfterProcess);
			closeInputAfterProcess = val.j();
		}
		else if (val.w("CloseStream") || val.w("CloseOutputStreamAfterProcess")) {
			if (val.m()) return ("" + closeOutputAfterProcess);
			closeOutputAfterProcess = val.j();
		}
		else if (val.w("QuoteChar")) {
			if (val.m()) return ("" + writer.S());
			// Only the first character of the value is kept; an empty value throws when indexed.
			writer.g(val.L()[0]);
		}
		else if (val.w("EOL")) {
			if (val.m()) return (writer.f() ?? "");
			writer.D(val.L());
		}
		else if (val.w("IncludeXMLDeclaration")) {
			if (val.m()) return ("" + includeDeclaration);
			includeDeclaration = val.j();
		}
		else if (val.w("Indent")) {
			if (val.m()) return (writer.D() ?? "");
			writer.H(val.L());
		}
		else if (val.w("ExtraSpaceChars")) {
			if (val.m()) return (parser.he() ?? "");
			parser.Nr(val.L());
		}
		else if (val.w("ExtraNameChars")) {
			if (val.m()) return (parser.hm() ?? "");
			parser.Nl(val.L());
		}
		else if (val.w("Offset")) {
			// Offset can only be read; a write is accepted, ignored and returns an empty string.
			if (val.m()) return ("" + parser.BC());
		}
		else if (val.w("IncludeElementPrefix")) {
			if (val.m()) {
				return ("" + parser.x());
			}
			parser.D(val.j());
		}
		else if (val.w("DisableEvalEntityEvent")) {
			if (val.m()) return ("" + parser.j());
			parser.P(val.j());
		}
		else if (val.w("FireAttributeEvent")) {
			if (val.m()) return ("" + parser.P());
			parser.r(val.j());
		}
		else if (val.w("StringProcessingOptions")) {
			if (val.m()) return "" + parser.N();
			parser.H(val.u());
		}
		else if (val.w("RawText") && val.m()) {
			return (parser.T());
		}
		else
			return base.bk(val);

		return "";
	}

	private void StartWriter() {
		if (!writerStarted) {
			// When an output file is named and Overwrite is false, an existing file stops the
			// write with sMu 304 before the writer is configured.
			if (c(outputFile) > 0) {
				E file;

				file = new E(outputFile);
				if (!overwrite && file.w()) {
					throw new sMu(304, "OutputFile already exists and Overwrite is False.");
				}
			}

			// File, stream and close flag are handed to the writer each time an output starts, so
			// changes made between outputs take effect.
			writer.r(outputFile);
			writer.L(outputStream);
			writer.u(closeOutputAfterProcess);

			// The declaration is written only when declaration.T() is false and
			// IncludeXMLDeclaration is true; its second argument is true when saE.bT of
			// declaration.g() is false.
			if (!declaration.T() && includeDeclaration)
				writer.B(declaration.N(), !saE.bT(declaration.g()), declaration.w());

			writerStarted = true;
		}
	}

	public void tn(string text) {
		// This and the following callbacks are invoked by the parser and reach the owner only when
		// one exists; otherwise the event is dropped.
		if (this.owner != null) {
			this.owner.FireCharacters(text);
		}
	}

	public void bh(string prefix, string uri) {
		if (this.owner != null) {
			this.owner.FireStartPrefixMapping(prefix, uri);
		}
	}

	public void Yt(string prefix) {
		if (this.owner != null) {
			this.owner.FireEndPrefixMapping(prefix);
		}
	}

	public void tQ(string text) {
		if (this.owner != null) {
			this.owner.FireIgnorableWhitespace(text);
		}
	}

	public void bt(string data, string[] output) {
		if (this.owner != null) {
			this.owner.FireEvalEntity(data, output);
		}
	}

	public void F(string name, string uri, string localName, bool isempty) {
		if (this.owner != null) {
			this.owner.FireStartElement(name, uri, localName, isempty);
		}
	}

	public void p(string name, string uri, string localName, bool isempty) {
		if (this.owner != null) {
			this.owner.FireEndElement(name, uri, localName, isempty);
		}
	}

	public void Yh(string target) {
		if (this.owner != null) {
			this.owner.FirePI(target);
		}
	}

	public void YC(string text) {
		if (this.owner != null) {
			this.owner.FireComment(text);
		}
	}

	public void bY(string name, string text) {
		if (this.owner != null) {
			this.owner.FireSpecialSection(name, text);
		}
	}

	public void YY(string text) {
		if (this.owner != null) {
			this.owner.FireMeta(text);
		}
	}

	public override void Q(int errc, string msg) {
		if (this.owner != null) {
			this.owner.FireError(errc, msg);
		}
	}

	public void sT(string data) {
		if (this.owner != null) {
			this.owner.FireXML(data);
		}
	}
}

} //end namespace
