/*
 * Reads characters one at a time, builds segments, tracks interchange, group and transaction
 * nesting, and passes segments on to the next XuL handler. In state 0, gi lets gs build a header
 * segment until the format's end rule fires; in state 1, chars go to elementParser, which holds
 * this instance from the constructor. ProcessSegment numbers each segment, dispatches on its tag,
 * keeps three counters and stored control texts, and checks them at each trailer. An interchange
 * trailer puts state back to 0. format must be set through gD before any char arrives.
 */
namespace calvoTro {

internal sealed class XtV : XuL {
	private fg buffer = new fg();
	private int state = 0;
	private int segmentCount = 0;
	private bool delimitersRead = false;
	private bool postValidate = false;
	private bool lineBreakTerminated = false;
	private bool validateSegments = true;
	private fg rawSegment = new fg();
	private XHd format = null;
	/// <summary>
	/// Per level: [0] counts segments in the current transaction, including its header and trailer;
	/// [1] counts transactions in the current group; [2] counts groups in the current interchange.
	/// </summary>
	private int[] counts = {0, 0, 0};
	private XuS errorSink = null;
	private Xaf schema = null;
	private Xff schemaNode = null;
	private fg interchangeControl = new fg();
	private fg groupControl = new fg();
	private fg transactionControl = new fg();
	private XaH elementParser = new XaH();
	private XuL handler = null;
	private Xfa schemaNodeFactory;


	public XtV(XuL next) {
		handler = next;
		elementParser.x((XuL) this);
		this.format = null;
		this.errorSink = null;
		this.schema = null;
		this.state = 0;
		this.segmentCount = 0;
		this.delimitersRead = false;
		this.postValidate = false;
		this.lineBreakTerminated = false;
		this.validateSegments = true;
		this.schemaNode = null;
		this.schemaNodeFactory = new Xfa();
		this.ResetCount(0);
		this.ResetCount(1);
		this.ResetCount(2);
	}

	public bool x() {
		return this.delimitersRead;
	}

	public void gg(bool value) {
		this.delimitersRead = value;
	}

	public void gD(XHd value) {
		this.format = value;
	}

	public void go(Xaf value) {
		this.schema = value;
	}

	public void gK(XuS value) {
		this.errorSink = value;
	}

	public bool e() {
		return this.postValidate;
	}

	public void gt(bool value) {
		this.postValidate = value;
	}

	public bool b() {
		return this.lineBreakTerminated;
	}

	public void gJ(bool value) {
		this.lineBreakTerminated = value;
	}

	public bool T() {
		return this.validateSegments;
	}

	public void gn(bool value) {
		this.validateSegments = value;
	}

	public string l() {
		if (this.rawSegment.a() > 0) {
			return this.rawSegment.e();
		} else {
			return "";
		}
	}

	/// <summary>
	/// Clears parse position, counters, buffers, control texts, schema and the delimiter,
	/// post-validate and line-break flags. format, errorSink, handler and validateSegments are
	/// kept.
	/// </summary>
	public void r() {
		this.schema = null;
		this.state = 0;
		this.segmentCount = 0;
		this.delimitersRead = false;
		this.postValidate = false;
		this.lineBreakTerminated = false;
		this.schemaNode = null;
		this.buffer.I();
		this.elementParser.d();
		this.rawSegment.I();
		this.ResetCount(0);
		this.ResetCount(1);
		this.ResetCount(2);
		this.interchangeControl.I();
		this.groupControl.I();
		this.transactionControl.I();
	}

	public void O() {
		this.elementParser.G();
	}

	/// <summary>
	/// Every char goes into rawSegment first, so l returns the text of the segment in progress;
	/// ProcessSegment clears it after each segment.
	/// </summary>
	public void gi(char c) {
		this.rawSegment.T(c);
		bool headerDone;
		switch (this.state) {
			case 0:
				headerDone = this.gs(c);
				if (headerDone) {
					this.state = 1;
				}
				break;

			case 1:
				if (this.format.Ry() == 2) {
					this.elementParser.x(c, (XHB) this.format);
				} else {
					this.elementParser.l(c);
				}
				break;
		}
	}

	/// <summary>
	/// Returns true once a header segment has been processed. Leading whitespace and char 65279 are
	/// skipped while the buffer is empty. The end rule depends on Ry(): 0 ends at 106 chars, or at
	/// CR or LF when lineBreakTerminated is set; 1 ends at a separator after the first-9-chars
	/// step; 3 ends at a separator whose previous char fails separators.c; any other value ends at
	/// '&gt;' once Rn yields a segment.
	/// </summary>
	public bool gs(char c) {
		if (this.buffer.a() == 0 && (char.IsWhiteSpace(c) || c == 65279)) {
			return false;
		}
		this.buffer.T(c);
		if (this.format.Ry() == 0) {
			if (this.buffer.a() >= 106) {
				ProcessBufferedSegment();
				this.buffer.I();
				return true;
			}
			Xaa lineFormat;
			if (b() == true && (c == '\r' || c == '\n')) {
				if (this.format.Ry() == 0) {
					lineFormat = (Xaa) this.format;
					lineFormat.M(true);
				}
				this.buffer.bT(this.buffer.a() - 1);
				ProcessBufferedSegment();
				this.buffer.I();
				return true;
			}
		} else if (this.format.Ry() == 1) {
			XHO separators;
			fg segmentText;
			Xwa segment;
			if (this.delimitersRead) {
				separators = new XHO();
				this.format.O(separators);
				if (separators.u(c)) {
					segmentText = new fg();
					segmentText.bb(this.buffer);
					segment = this.format.Rn(segmentText);
					this.ProcessSegment(segment);
					this.format.O(separators);
					this.elementParser.e(separators);
					this.buffer.I();
					return true;
				}
			} else {
				// Only the first 9 chars get this step. If segmentText.O accepts "UNA", they go to
				// Rn and leave the buffer. Either way delimitersRead is set, so later chars reach
				// the separator test.
				if (this.buffer.a() == 9) {
					segmentText = new fg();
					segmentText.bb(this.buffer);
					if (segmentText.O("UNA") == true) {
						this.format.Rn(segmentText);
						this.buffer.I();
					}
					this.delimitersRead = true;
				}
				return false;
			}
		} else if (this.format.Ry() == 3) {
			// A separator as the very first char has previous '\0' and does not end the segment.
			char previous = this.buffer.a() < 2 ? '\0' : (this.buffer.bj(this.buffer.a() - 2));
			XHO separators = new XHO();
			this.format.O(separators);
			if (separators.u(c) && previous != 0 && separators.c(previous) == false) {
				fg segmentText = new fg();
				segmentText.bb(this.buffer);
				Xwa segment = this.format.Rn(segmentText);
				this.ProcessSegment(segment);
				this.format.O(separators);
				this.elementParser.e(separators);
				this.buffer.I();
				return true;
			}
			return false;
		} else if (c == '>') {
			fg segmentText = new fg();
			segmentText.bb(this.buffer);
			Xwa segment = this.format.Rn(segmentText);
			if (segment != null) {
				XHB markupFormat = (XHB) this.format;
				this.gg(markupFormat.w());
				this.ProcessSegment(segment);
				this.buffer.I();
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Separators are read from format after ProcessSegment, so elementParser gets them as they
	/// stand once this segment has been handled.
	/// </summary>
	private void ProcessBufferedSegment() {
		fg segmentText = new fg();
		XHO separators = new XHO();
		segmentText.bb(this.buffer);
		Xwa segment = this.format.Rn(segmentText);
		this.ProcessSegment(segment);
		this.format.O(separators);
		this.elementParser.e(separators);
	}

	/// <summary>
	/// Em only forwards the key to handler, so schema stays null, and no schemaNode is built,
	/// unless the handler calls go during that callback.
	/// </summary>
	private void LoadSchema(Xwa segment) {
		this.schema = null;
		fg schemaKey = new fg();
		this.format.EE(segment, schemaKey);
		this.Em(this.format, schemaKey.e());
		this.schemaNode = null;
		if (this.schema != null) {
			this.schemaNode = schemaNodeFactory.H(null, this.schema, 0);
		}
	}

	/// <summary>
	/// Each node that refuses the segment is reported through M. When G is false, the walk moves to
	/// O, calling Rg first if c is true; running out of nodes leaves the segment without a schema.
	/// </summary>
	private void ResolveSegmentSchema(Xwa segment) {
		if (this.schemaNode == null) {
			return;
		}
		while (!this.schemaNode.c(segment)) {
			this.schemaNode.M(this.errorSink, this.segmentCount + 1, segment);
			if (!this.schemaNode.G()) {
				if (this.schemaNode.c()) {
					this.Rg();
				}
				this.schemaNode = this.schemaNode.O();
				if (this.schemaNode == null) {
					return;
				}
			}
		}
		if (this.schemaNode.T()) {
			this.RE(this.schemaNode.r());
			this.schemaNode.u();
			this.schemaNode.l(this.errorSink, this.segmentCount + 1, this.schemaNode.k());
			this.schemaNode = this.schemaNode.I();
		}
		Xaw segmentSchema = this.schemaNode.e();
		int savedPosition = segment.r();
		segment.P(this.segmentCount + 1);
		segment.l(segmentSchema, this.errorSink);
		segment.I(segmentSchema);
		segment.P(savedPosition);
		this.schemaNode.u();
	}

	private void ProcessSegment(Xwa c) {
		if (c == null) {
			return;
		}
		// The counter is raised before being assigned, so the first segment is number 1.
		c.P(this.segmentCount = this.segmentCount + 1);
		try {
			if (c.w() == null) {
				c.I(this.format.Ri(c.c()));
			}
			this.format.RJ(c);
		} catch (VC t) {
			if (t.S() == 1101 && this.errorSink != null) {
				errorSink.m(10, VC.Q(t), c.r(), c.c(), "024", "8", "1", (c.N() + 1));
			} else if (t.S() == 1103 && this.errorSink != null) {
				this.errorSink.m(12, VC.Q(t), c.r(), c.c(), "014", "8", "8", (c.N() + 1));
			} else if (t.S() == 1104 && this.errorSink != null) {
				this.errorSink.m(12, VC.Q(t), c.r(), c.c(), "015", "8", "9", (c.N() + 1));
			} else if (t.S() == 1102) {
				try {
					if (this.errorSink != null) {
						this.errorSink.m(10, VC.Q(t), c.r(), c.c(), "022", "8", "1", (c.N() + 1));
					}
					this.hp(c);
				} catch (System.Exception) {
				}
				throw t;
			} else {
				throw t;
			}
		}
		string ha = c.c();
		if (this.format.l(ha)) {
			this.hp(c);
			this.ResetCount(2);
			this.interchangeControl.I();
			this.format.Eq(c, interchangeControl);
		} else if (this.format.T(ha)) {
			this.hv(c);
			this.CheckTotalCount(3, c, 2);
			this.CheckControlNumber(4, c, this.interchangeControl.e());
			this.interchangeControl.I();
			this.groupControl.I();
			this.transactionControl.I();
			// Back to state 0, so the next chars are read as a new header through gs.
			this.state = 0;
		} else if (this.format.d(ha)) {
			this.hX(c);
			this.ResetCount(1);
			this.IncrementCount(2);
			this.groupControl.I();
			try {
				this.format.EU(c, this.groupControl);
			} catch (VC t) {
				// A 1011 from EU is only reported when errorSink is set; otherwise it is rethrown.
				if (t.S() == 1011 && this.errorSink != null) {
					errorSink.m(10, VC.Q(t), c.r(), c.c(), "024", "8", "1", (c.N() + 1));
				} else {
					throw t;
				}
			}
		} else if (this.format.F(ha)) {
			this.hz(c);
			this.CheckTotalCount(2, c, 1);
			this.CheckControlNumber(5, c, this.groupControl.e());
		} else if (this.format.a(ha)) {
			this.LoadSchema(c);
			if (this.schemaNode != null) {
				c.I(this.schemaNode.e());
				this.schemaNode.x();
			}
			this.Rm(c);
			this.ResetCount(0);
			this.IncrementCount(1);
			this.IncrementCount(0);
			this.transactionControl.I();
			this.format.EC(c, this.transactionControl);
			// With no group header before this transaction, counts[2] becomes 1, so the
			// interchange trailer check still sees one group.
			if (this.GetCount(2) == 0) {
				this.IncrementCount(2);
			}
		} else if (this.format.c(ha)) {
			this.RL(c);
			this.IncrementCount(0);
			// For example, a header, three body segments and this trailer give counts[0] = 5 when
			// element 0 is compared.
			this.CheckTotalCount(1, c, 0);
			this.CheckControlNumber(6, c, this.transactionControl.e());
		} else {
			this.IncrementCount(0);
			// gv forwards to handler.Rq; Rq on this class instead feeds ProcessSegment.
			gv(c);
			if (this.schemaNode != null) {
				this.schemaNode.l(this.errorSink, c.r(), c.c());
			}
		}
		c.T(this.errorSink, this.validateSegments);
		if (this.postValidate) {
			c.Pe(this.errorSink);
		}
		this.rawSegment.I();
	}

	private void IncrementCount(int level) {
		this.counts[level] = this.counts[level] + (1);
	}

	private void ResetCount(int level) {
		this.counts[level] = 0;
	}

	private int GetCount(int level) {
		return this.counts[level];
	}

	/// <summary>
	/// Compares the number in element 0 with counts[level] and reports code on mismatch.
	/// </summary>
	private void CheckTotalCount(int code, Xwa segment, int level) {
		Xug k = segment.V(0);
		int n = k.Y();
		if (n != this.GetCount(level)) {
			string o = k.e() + " has an invalid total count number. Actual count was " + this.GetCount(level);
			ReportError(code, segment, o, "000", "8", "7");
		}
	}

	/// <summary>
	/// Skipped when the format, or the inner format of an XHB, reports Ry() 3. Otherwise element 1
	/// must equal the stored control text; code 4 reports with 001 and the others with 000.
	/// </summary>
	private void CheckControlNumber(int code, Xwa segment, string expected) {
		if (this.format.Ry() == 3) {
			return;
		}
		if (this.format.Ry() == 2) {
			XHB k = (XHB) this.format;
			XHd n = k.P();
			if (n != null && n.Ry() == 3) {
				return;
			}
		}
		Xug o = segment.V(1);
		string p = o.a();
		if (!expected.Equals(p)) {
			string q = o.e() + " has an invalid control number. Expected value was: " + expected;
			ReportError(code, segment, q, (code == 4) ? "001" : "000", "8", "7");
		}
	}

	/// <summary>
	/// Nothing is reported without an errorSink, and the last argument is always 0 here.
	/// </summary>
	private void ReportError(int code, Xwa segment, string message, string k, string n, string o) {
		if (this.errorSink != null) {
			this.errorSink.m(code, message, segment.r(), segment.c(), k, n, o, 0);
		}
	}

	public void hp(Xwa segment) {
		if (this.handler != null) {
			this.handler.hp(segment);
		}
	}

	public void hv(Xwa segment) {
		if (this.handler != null) {
			this.handler.hv(segment);
		}
	}

	public void hX(Xwa segment) {
		if (this.handler != null) {
			this.handler.hX(segment);
		}
	}

	public void hz(Xwa segment) {
		if (this.handler != null) {
			this.handler.hz(segment);
		}
	}

	public void Rm(Xwa segment) {
		if (this.handler != null) {
			this.handler.Rm(segment);
		}
	}

	public void RL(Xwa segment) {
		if (this.handler != null) {
			this.handler.RL(segment);
		}
	}

	public void RE(string value) {
		if (this.handler != null) {
			this.handler.RE(value);
		}
	}

	public void Rg() {
		if (this.handler != null) {
			this.handler.Rg();
		}
	}

	public void gv(Xwa segment) {
		if (this.handler != null) {
			this.handler.Rq(segment);
		}
	}

	/// <summary>
	/// Segments arriving through the XuL interface take the full ProcessSegment path.
	/// </summary>
	public void Rq(Xwa segment) {
		this.ProcessSegment(segment);
	}

	public void Em(XHd value, string key) {
		if (this.handler != null) {
			this.handler.Em(value, key);
		}
	}

	public void RU(string tag) {
		Xaw segmentSchema = this.format.Ri(tag);
		if (segmentSchema != null) {
			this.elementParser.b(segmentSchema);
		} else {
			this.elementParser.b(null);
		}
	}

	/// <summary>
	/// Only segments that have no schema yet are resolved.
	/// </summary>
	public void RC(Xwa segment) {
		if (segment.w() == null) {
			this.ResolveSegmentSchema(segment);
		}
	}
}
}
