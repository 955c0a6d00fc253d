/*
 * Turns characters into segments and envelope events. Qe takes one character at a time: in state 0
 * Qr gathers the header in the way chosen by syntax.pg(), and in state 1 characters go to the
 * tokenizer, which is handed this object through e(this). HandleSegment numbers each segment,
 * sorts out envelope segments, keeps three counters and the control numbers, inserts missing
 * headers and trailers, tracks the schema position and forwards events to the listener. r(syntax)
 * must be called before input, because syntax is null after construction and Qr uses it.
 */
using System;

namespace ibe160C
{
  internal sealed class Iud : IvO
  {
    /// <summary>
    /// 0 while Qr gathers a header and 1 afterwards. It returns to 0 at an interchange trailer and
    /// when Qp restarts a header.
    /// </summary>
    private int state;
    private int segmentCount;
    private bool delimitersKnown;
    private bool inInterchange;
    private bool inTransaction;
    private string interchangeControlNumber;
    private string groupControlNumber;
    private string transactionControlNumber;
    private bool validateSegmentDetail;
    private bool allowShortHeader;
    private bool validateElements;
    private EdiStandardHandler syntax;
    private EdifactMessageDescriptor schema;
    private IJh schemaNode;
    private Ivw errorSink;
    private int validationLevel;
    /// <summary>
    /// headerBuffer holds only the header text Qr is collecting. segmentBuffer holds every raw
    /// character of the current segment until HandleSegment finishes.
    /// </summary>
    private TextBuilder headerBuffer = new TextBuilder();
    private TextBuilder segmentBuffer = new TextBuilder();
    /// <summary>
    /// Index 0 is raised by body segments and reset at a transaction header. Index 1 is raised by
    /// transaction headers and reset at group and interchange headers. Index 2 is raised by group
    /// headers and reset at interchange headers. Each is checked by CheckCount at the matching
    /// trailer.
    /// </summary>
    private int[] counters = new int[3];
    private IuE tokenizer = new IuE();
    private IvO listener = null;
    private IJm nodeFactory = new IJm();
    private EdiSegment probeSegment = new EdiSegment();

    /// <summary>
    /// validationLevel is not set here, so it stays 0 and every check gated on e() is off until v
    /// or C is called.
    /// </summary>
    public Iud(IvO listener)
    {
      this.listener = listener;
      this.tokenizer.e(this);
      this.syntax = null;
      this.errorSink = null;
      this.schema = null;
      this.state = 0;
      this.segmentCount = 0;
      this.delimitersKnown = false;
      this.inInterchange = false;
      this.inTransaction = false;
      this.validateSegmentDetail = false;
      this.allowShortHeader = false;
      this.validateElements = true;
      this.schemaNode = null;
      ResetCounter(0);
      ResetCounter(1);
      ResetCounter(2);
    }

    public bool F()
    {
      return this.delimitersKnown;
    }

    public void e(bool value)
    {
      this.delimitersKnown = value;
    }

    /// <summary>
    /// The tokenizer is rebuilt to suit the syntax: Iuu when pL() is positive, IuE otherwise. The
    /// new tokenizer is registered with this object again.
    /// </summary>
    public void r(EdiStandardHandler syntax)
    {
      this.syntax = syntax;
      if (UsesSchema())
        this.tokenizer = new Iuu(this.syntax);
      else
        this.tokenizer = new IuE();
      this.tokenizer.e(this);
    }

    public void C(EdifactMessageDescriptor schema)
    {
      this.schema = schema;
    }

    public void A(Ivw errorSink)
    {
      this.errorSink = errorSink;
    }

    public bool l()
    {
      return this.validateSegmentDetail;
    }

    public void x(bool value)
    {
      this.validateSegmentDetail = value;
    }

    public bool S()
    {
      return this.allowShortHeader;
    }

    public void H(bool value)
    {
      this.allowShortHeader = value;
    }

    public bool A()
    {
      return this.validateElements;
    }

    public void i(bool value)
    {
      this.validateElements = value;
    }

    public string r() {
      return this.segmentBuffer.U() > 0 ? this.segmentBuffer.H() : "";
    }

    public int e()
    {
      return this.validationLevel;
    }

    public void v(int value)
    {
      this.validationLevel = value;
    }

    /// <summary>
    /// Sets validationLevel to 1 and clears the per-stream state. syntax, errorSink, listener and
    /// validateElements are kept, so the same setup can read a new input.
    /// </summary>
    public void C()
    {
      this.schema = null;
      this.state = 0;
      this.segmentCount = 0;
      this.delimitersKnown = false;
      this.inInterchange = false;
      this.inTransaction = false;
      this.validateSegmentDetail = false;
      this.allowShortHeader = false;
      this.schemaNode = null;
      this.validationLevel = 1;
      this.tokenizer.F();
      this.headerBuffer.H(0);
      this.segmentBuffer.H(0);
      ResetCounter(0);
      ResetCounter(1);
      ResetCounter(2);
      this.interchangeControlNumber = "";
      this.groupControlNumber = "";
      this.transactionControlNumber = "";
    }

    /// <summary>
    /// Skips header parsing. In state 0, and when syntax.pp() is false, a generated interchange
    /// header is handled and input goes straight to the tokenizer.
    /// </summary>
    public void H()
    {
      if ((this.state != 0) || (this.syntax.pp()))
        return;
      InsertInterchangeHeader();
      this.state = 1;
    }

    /// <summary>
    /// Flushes the tokenizer with pY(), then inserts at most one trailer. The interchange trailer
    /// takes precedence when an interchange is open and pV() is false.
    /// </summary>
    public void K()
    {
      this.tokenizer.pY();
      if ((this.inInterchange) && (!this.syntax.pV()))
      {
        InsertInterchangeTrailer();
        return;
      }
      if ((this.inTransaction) && (!this.syntax.pR()))
        InsertTransactionTrailer();
    }

    public void Qe(char c)
    {
      // Header characters are kept here too, so r() and the segment generated in HandleSegment see
      // the full raw text.
      this.segmentBuffer.hg(c);
      bool headerDone = false;
      switch (this.state)
      {
      case 0:
        headerDone = Qr(c);
        if (headerDone)
          this.state = 1;
        break;
      case 1:
        if (this.syntax.pg() == 2)
        {
          this.tokenizer.r(c, (Iuv)this.syntax);
          break;
        }
        this.tokenizer.A(c);
        break;
      }
    }

    public bool Qr(char c)
    {
      // Whitespace or a byte-order mark before the first header character is dropped.
      if ((this.headerBuffer.U() == 0) && ((char.IsWhiteSpace(c)) || (c == '\uFEFF')))
      {
        return false;
      }
      this.headerBuffer.hg(c);
      if (this.syntax.pg() == 0)
      {
        // Kind 0 has a fixed-length header that the 106th character completes. When S() is true, a
        // CR or LF ends it early: the line break is removed and the X12StandardHandler gets
        // i(true).
        if (this.headerBuffer.U() >= 106)
        {
          ProcessHeader();
          this.headerBuffer.H(0);
          return true;
        }

        if ((this.S()) && ((c == '\r') || (c == '\n')))
        {
          if (this.syntax.pg() == 0)
            ((X12StandardHandler)this.syntax).i(true);

          this.headerBuffer.H(this.headerBuffer.U() - 1);
          ProcessHeader();
          this.headerBuffer.H(0);
          return true;
        }
      }
      else if (this.syntax.pg() == 1)
      {
        if (this.delimitersKnown)
        {
          EdiDelimiters delimiters = this.syntax.j();
          if (delimiters.v(c))
          {
            EdiSegment segment = this.syntax.QM(this.headerBuffer.H());
            HandleSegment(segment);

            this.tokenizer.r(this.syntax.j());
            this.headerBuffer.H(0);
            return true;
          }
        }
        else
        {
          // Until the delimiters are known, the 9th character triggers a check. Text starting with
          // "UNA" is passed to QM and discarded, and delimitersKnown is set either way, so later
          // characters are tested with syntax.j().
          if (this.headerBuffer.U() == 9)
          {
            if (this.headerBuffer.T("UNA") == 0)
            {
              this.syntax.QM(this.headerBuffer.H());
              this.headerBuffer.H(0);
            }
            this.delimitersKnown = true;
          }
          return false;
        }
      }
      else if (this.syntax.pg() == 3)
      {
        // c is already the last buffered character, so the one before it sits at U()-2. A
        // terminator that is the first character, or that follows a character delimiters.o
        // accepts, does not end the header.
        char previous = this.headerBuffer.U() < 2 ? '\0' : this.headerBuffer.K(this.headerBuffer.U() - 2);
        EdiDelimiters delimiters = this.syntax.j();
        if ((delimiters.v(c)) && (previous != 0) && (!delimiters.o(previous)))
        {
          EdiSegment segment = this.syntax.QM(this.headerBuffer.H());
          HandleSegment(segment);

          this.tokenizer.r(this.syntax.j());
          this.headerBuffer.H(0);
          return true;
        }
        return false;
      }
      else if (this.syntax.pg() == 5)
      {
        // Kind 5 ends its header at CR. An interchange header is generated first unless one is
        // already open or S() accepts this segment's tag.
        if (c == '\r')
        {
          EdiSegment segment = this.syntax.QM(this.headerBuffer.H());
          if (!(this.inInterchange || this.syntax.S(segment.T())))
            InsertInterchangeHeader();

          HandleSegment(segment);

          this.tokenizer.r(this.syntax.j());
          this.tokenizer.m();
          this.headerBuffer.H(0);
          return true;
        }
      }
      else if (c == '>')
      {
        // Any other kind ends at '>' once QM yields a segment, and delimitersKnown is then taken
        // from the Iuv's P().
        EdiSegment segment = this.syntax.QM(this.headerBuffer.H());
        if (segment != null)
        {
          Iuv xmlSyntax = (Iuv)this.syntax;
          e(xmlSyntax.P());
          HandleSegment(segment);
          this.headerBuffer.H(0);
          return true;
        }
      }

      return false;
    }

    private void ProcessHeader()
    {
      EdiSegment segment = this.syntax.QM(this.headerBuffer.H());
      HandleSegment(segment);
      this.tokenizer.r(this.syntax.j());
    }

    private void LoadTransactionSchema(EdiSegment segment)
    {
      // schema is cleared before Ek, so a schema exists afterwards only if one is supplied, for
      // example through C, while the listener handles Ek.
      this.schema = null;
      string schemaId = this.syntax.QB(segment);
      Ek(this.syntax, schemaId);
    }

    private void LocateInSchema(EdiSegment segment)
    {
      if (this.schemaNode == null) return;
      IJh match = null;
      // The walk moves forward until K accepts the segment. At a node where r() holds and HH() is
      // below w() (a w() of zero or less skips this test), the nodes reached from HN() through
      // Hy() are probed, and a hit ends the walk. When Hy() fails, the walk moves to HD(), firing
      // QB() first if y() or S() holds. Reaching null reports an unknown segment.
      while (!this.schemaNode.K(segment))
      {
        if ((this.schemaNode.r()) && ((this.schemaNode.w() <= 0) || (this.schemaNode.HH() < this.schemaNode.w())))
        {
          match = this.schemaNode.HN();
          while (!match.K(segment))
          {
            if (!match.Hy())
            {
              match = null;
              break;
            }
          }
          if (match != null)
            break;
        }
        if ((!this.schemaNode.S()) && (e() != 0))
          this.schemaNode.r(this.errorSink, this.segmentCount + 1, segment);
        if (!this.schemaNode.Hy())
        {
          if ((this.schemaNode.y()) || (this.schemaNode.S()))
            QB();
          this.schemaNode = this.schemaNode.HD();
          if (this.schemaNode == null)
          {
            ReportUnknownSegment(segment);
            return;
          }
        }
      }
      // At a v() or r() node, Qk is fired with o() or j(), and the walk moves on to HN() or to the
      // probed match. The definition applied below comes from that node.
      if ((this.schemaNode.v()) || (this.schemaNode.r()))
      {
        Qk(this.schemaNode.v() ? this.schemaNode.o() : this.schemaNode.j());

        this.schemaNode.HQ();
        if (e() != 0)
          this.schemaNode.e(this.errorSink, this.segmentCount + 1, this.schemaNode.m());
        if (match == null)
          this.schemaNode = this.schemaNode.HN();
        else
          this.schemaNode = match;
      }
      EdifactSegment definition = this.schemaNode.U();
      int position = segment.C();
      // The number is set to segmentCount + 1 only while the definition is checked and applied, so
      // errors carry the number this segment will get. The old value is restored afterwards.
      segment.QI(this.segmentCount + 1);
      if ((!UsesSchema()) && (e() != 0))
        segment.m(definition, this.errorSink);

      segment.QY(definition);
      segment.QI(position);

      this.schemaNode.HQ();
    }

    private void HandleSegment(EdiSegment segment)
    {
      if (segment == null)
        return;
      segment.QI(++this.segmentCount);
      try
      {
        if (segment.w() == null)
          segment.QY(this.syntax.QW(segment.T()));

        this.syntax.QD(segment);
      }
      catch (EdiEngineException ex) {
        // When an errorSink is present, codes 1101, 1103 and 1104 are reported and processing
        // continues. 1102 is reported, passed to Qs and rethrown. Every other case is rethrown,
        // including those three codes when errorSink is null.
        if ((ex.U() == 1101) && (this.errorSink != null))
          this.errorSink.s(10, EdiEngineException.G(ex), segment.C(), segment.T(), "024", "8", "1", segment.i() + 1);
        else if ((ex.U() == 1103) && (this.errorSink != null))
          this.errorSink.s(12, EdiEngineException.G(ex), segment.C(), segment.T(), "014", "8", "8", segment.i() + 1);
        else if ((ex.U() == 1104) && (this.errorSink != null))
          this.errorSink.s(12, EdiEngineException.G(ex), segment.C(), segment.T(), "015", "8", "9", segment.i() + 1);
        else
        {
          if (ex.U() == 1102) {
            try {
              if (this.errorSink != null)
                this.errorSink.s(10, EdiEngineException.G(ex), segment.C(), segment.T(), "022", "8", "1", segment.i() + 1);

              Qs(segment);
            }
            catch (Exception)
            {
            }
          }
          throw;
        }
      }
      string tag = segment.T();
      if (this.syntax.S(tag))
      {
        // A new interchange header closes one still open by inserting its trailer first, unless
        // pV() is true.
        if ((this.inInterchange) && (!this.syntax.pV()))
          InsertInterchangeTrailer();

        this.inInterchange = true;

        Qs(segment);
        ResetCounter(2);
        ResetCounter(1);

        this.interchangeControlNumber = this.syntax.Qf(segment);
      }
      else if (this.syntax.b(tag))
      {
        if ((this.inTransaction) && (!this.syntax.pR()))
          InsertTransactionTrailer();
        this.inInterchange = false;
        Qc(segment);
        if (e() != 0) {
          // Error 3 is raised if the first element differs from counter 2. Error 4 is raised if
          // the control number differs from the one saved at the interchange header. State 0 then
          // makes Qr parse the next header.
          CheckCount(3, segment, 2);
          CheckControlNumber(4, segment, this.interchangeControlNumber);
        }
        this.interchangeControlNumber = "";
        this.groupControlNumber = "";
        this.transactionControlNumber = "";

        this.state = 0;
      }
      else if (this.syntax.i(tag))
      {
        QE(segment);
        ResetCounter(1);
        IncrementCounter(2);
        this.groupControlNumber = "";
        try {
          // A failure with code 1011 is reported and the group control number stays empty, so
          // input continues.
          this.groupControlNumber = this.syntax.QJ(segment);
        }
        catch (EdiEngineException ex) {
          if ((ex.U() == 1011) && (this.errorSink != null))
            this.errorSink.s(10, EdiEngineException.G(ex), segment.C(), segment.T(), "024", "8", "1", segment.i() + 1);
          else
            throw;
        }
      } else if (this.syntax.d(tag))
      {
        if ((this.inTransaction) && (!this.syntax.pR()))
          InsertTransactionTrailer();
        QO(segment);
        if (e() != 0) {
          CheckCount(2, segment, 1);
          CheckControlNumber(5, segment, this.groupControlNumber);
        }
      }
      else if (this.syntax.l(tag))
      {
        if ((this.inTransaction) && (!this.syntax.pR()))
          InsertTransactionTrailer();
        this.inTransaction = true;

        // The schema is set up before Qg, so when a node exists the header gets schemaNode.U()
        // before the listener sees it.
        LoadTransactionSchema(segment);

        if ((this.schemaNode != null) && (segment.w() == null)) {
          segment.QY(this.schemaNode.U());
          this.schemaNode.H();
        }

        Qg(segment);
        ResetCounter(0);
        IncrementCounter(1);
        EdiStandardHandler settings = this.syntax.pI() != null ? this.syntax.pI() : this.syntax;
        // Counter 0 counts the header itself when pX() holds on the settings, which are pI() when
        // present and syntax otherwise. Example: the header, 3 body segments and a trailer counted
        // through pR() give 5.
        if (settings.pX())
          IncrementCounter(0);

        this.transactionControlNumber = this.syntax.Qu(segment);
        if (GetCounter(2) == 0)
          IncrementCounter(2);
      }
      else if (this.syntax.q(tag))
      {
        // Before the trailer is passed on, QB() fires for each node where y() or S() holds, moving
        // to HD() each time.
        while ((this.schemaNode != null) && ((this.schemaNode.y()) || (this.schemaNode.S())))
        {
          QB();
          this.schemaNode = this.schemaNode.HD();
        }

        this.inTransaction = false;

        Qh(segment);
        if (this.syntax.pR())
          IncrementCounter(0);
        if (e() != 0) {
          CheckCount(1, segment, 0);
          CheckControlNumber(6, segment, this.transactionControlNumber);
        }
      }
      else
      {
        // Outside a transaction, and with pX() false, a segment built from the raw text by cB and
        // tagged with q() is handled first. If the original still has no definition, it is then
        // located in the schema and passed to QD again.
        if ((!this.inTransaction) && (!this.syntax.pX()))
        {
          EdiSegment generated = new EdiSegment();
          generated.y(0, this.segmentBuffer.H());
          this.syntax.cB(null, segment.T(), generated);
          generated.QN(this.syntax.q());
          HandleSegment(generated);

          if ((this.schemaNode != null) && (segment.w() == null)) {
            LocateInSchema(segment);
            this.syntax.QD(segment);
          }
        }

        IncrementCounter(0);

        gr(segment);
        if ((this.schemaNode != null) && (e() != 0)) {
          if ((UsesSchema()) && (segment.w() != null))
            segment.m(segment.w(), this.errorSink);
          this.schemaNode.e(this.errorSink, segment.C(), segment.T());
        }

        // The transaction trailer is generated right after a segment whose tag equals ps() of the
        // schema's last entry. This requires that entry to have T() == 1 and S() <= 0, the schema
        // to have more than two entries, and pR() to be false.
        if ((this.inTransaction) && (!this.syntax.pR()) && (this.schema != null) && (this.schema.S() > 2)) {
          IlP last = this.schema.QM(this.schema.S() - 1);
          if ((last.T() == 1) && (last.S() <= 0) &&
            (Iul.T(last.ps(), tag)))
            InsertTransactionTrailer();
        }
      }
      if (e() != 0) {
        // Both validation passes need a nonzero level. Element checks also depend on
        // validateElements, and the detailed pass runs only when validateSegmentDetail is set.
        segment.S(this.errorSink, this.validateElements);
        if (this.validateSegmentDetail)
          segment.pg(this.errorSink);
      }
      this.segmentBuffer.H(0);
    }

    private void IncrementCounter(int index)
    {
      this.counters[index] += 1;
    }

    private void ResetCounter(int index)
    {
      this.counters[index] = 0;
    }

    private int GetCounter(int index)
    {
      return this.counters[index];
    }

    private void CheckCount(int errorCode, EdiSegment segment, int counterIndex)
    {
      // A segment with no elements is skipped. Example: a first element of 5 against a counter of
      // 4 reports errorCode with "Actual count was 4".
      if (segment.i() <= 0)
        return;
      Ivm countElement = segment.Qu(0);

      int expected = countElement.H();
      if (expected != GetCounter(counterIndex))
      {
        string message = countElement.e() + " has an invalid total count number. Actual count was " + GetCounter(counterIndex);

        ReportError(errorCode, segment, message, "000", "8", "7");
      }
    }

    private void CheckControlNumber(int errorCode, EdiSegment segment, string expected)
    {
      EdiStandardHandler settings = this.syntax.pI() != null ? this.syntax.pI() : this.syntax;
      // Skipped unless pt() holds on the settings. If reading the actual value throws, the message
      // names segment.x() instead of the control element.
      if (!settings.pt())
        return;
      string actual = "";
      Ivm controlElement = null;
      try {
        actual = this.syntax.pc(segment);
        controlElement = segment.Qu(1);
      } catch (Exception) {
      }
      if (!expected.Equals(actual)) {
        string message = (controlElement == null ? segment.x() : controlElement.e()) + " has an invalid control number. Expected value was: " + expected;

        ReportError(errorCode, segment, message, errorCode == 4 ? "001" : "000", "8", "7");
      }
    }

    private void ReportError(int errorCode, EdiSegment segment, string message, string code1, string code2, string code3)
    {
      if (this.errorSink != null)
        this.errorSink.s(errorCode, message, segment.C(), segment.T(), code1, code2, code3, 0);
    }

    private bool UsesSchema()
    {
      return (this.syntax != null) && (this.syntax.pL() > 0);
    }

    private void InsertTransactionTrailer()
    {
      EdiSegment trailer = new EdiSegment();
      this.syntax.cg(null, trailer, trailer, GetCounter(0));
      trailer.QN(this.syntax.S());
      HandleSegment(trailer);
    }

    private void InsertInterchangeHeader()
    {
      EdiSegment header = new EdiSegment();
      this.syntax.Qa(header);
      header.QN(this.syntax.G());
      HandleSegment(header);
    }

    private void InsertInterchangeTrailer()
    {
      EdiSegment trailer = new EdiSegment();
      // Uses counter 2, or counter 1 when counter 2 is zero.
      this.syntax.cf(trailer, trailer, GetCounter(2) == 0 ? GetCounter(1) : GetCounter(2));
      trailer.QN(this.syntax.e());
      HandleSegment(trailer);
    }

    private void ReportUnknownSegment(EdiSegment segment)
    {
      // The message is attached to the segment as code 1004 instead of being thrown. To word it,
      // the schema is walked again from its root: a tag found anywhere means a wrong position,
      // otherwise the tag is undefined.
      string message = "The " + (this.segmentCount + 1) + "th segment with tag " + segment.T();
      if (this.schema != null)
      {
        bool found = false;
        IJh node = this.nodeFactory.H(null, this.schema, 0);
        while (node != null)
        {
          found = node.K(segment);
          if (found)
            break;
          if ((node.v()) || (node.r()))
          {
            node = node.HN();
          }
          else
          {
            while ((node != null) && (!node.Hy()))
              node = node.HD();
          }
        }
        if (found)
          message = message + " is not in a valid position in the specified schema (" + this.schema.C() + " " + this.schema.o() + "). This may indicate that the input file contains segments that are out of order.";
        else
          message = message + " is not defined in the specified schema (" + this.schema.C() + " " + this.schema.o() + ").";
      } else {
        message += " is not defined in the specified schema.";
      }

      segment.Qf(new EdiEngineException(1004, message));
    }

    public void Qs(EdiSegment segment)
    {
      if (this.listener != null)
        this.listener.Qs(segment);
    }

    public void Qc(EdiSegment segment) {
      if (this.listener != null)
        this.listener.Qc(segment);
    }

    public void QE(EdiSegment segment) {
      if (this.listener != null)
        this.listener.QE(segment);
    }

    public void QO(EdiSegment segment)
    {
      if (this.listener != null)
        this.listener.QO(segment);
    }

    public void Qg(EdiSegment segment) {
      if (this.listener != null)
        this.listener.Qg(segment);
    }

    public void Qh(EdiSegment segment) {
      if (this.listener != null)
        this.listener.Qh(segment);
    }

    public void Qk(string name) {
      if (this.listener != null)
        this.listener.Qk(name);
    }

    public void QB() {
      if (this.listener != null)
        this.listener.QB();
    }

    public void gr(EdiSegment segment) {
      if (this.listener != null)
        this.listener.QQ(segment);
    }

    public void QQ(EdiSegment segment)
    {
      HandleSegment(segment);
    }

    public void Ek(EdiStandardHandler source, string schemaId)
    {
      if (this.listener != null)
        this.listener.Ek(source, schemaId);
      this.schemaNode = null;
      if (this.schema != null) {
        this.schemaNode = this.nodeFactory.H(null, this.schema, 0);
        if ((!this.inTransaction) && (!this.syntax.pX())) {
          this.probeSegment.QL(null);
          this.probeSegment.QN(schemaId);
          LocateInSchema(this.probeSegment);
          // Outside a transaction (when pX() is false), the schema id is located as if it were a
          // tag, and the definition found is handed to the tokenizer.
          this.tokenizer.pO(this.probeSegment.w());
        }
      }
    }

    public void Qp(string tag)
    {
      // For kind 5, FHS, BHS and MSH restart header mode: the buffers are cleared and seeded with
      // the tag and delimiters.i(), so Qr parses the segment as a new header.
      if ((this.syntax.pg() == 5) && ((Iul.T(tag, "FHS")) || (Iul.T(tag, "BHS")) || (Iul.T(tag, "MSH"))))
      {
        EdiDelimiters delimiters = this.syntax.j();
        this.segmentBuffer.H(0);
        this.headerBuffer.H(0);
        this.headerBuffer.hg(tag);
        this.headerBuffer.hg(delimiters.i());
        this.state = 0;
      } else {
        // The tokenizer gets the syntax's own definition for the tag; failing that, one found by
        // locating the tag in the schema; failing that, null.
        EdifactSegment definition = this.syntax.QW(tag);
        if (definition != null) {
          this.tokenizer.pO(definition);
        }
        else if ((this.schemaNode != null) && (this.syntax.pL() > 0)) {
          this.probeSegment.QL(null);
          this.probeSegment.QN(tag);
          LocateInSchema(this.probeSegment);
          this.tokenizer.pO(this.probeSegment.w());
        } else {
          this.tokenizer.pO(null);
        }
      }
    }

    public void QV(EdiSegment segment)
    {
      // A segment that already has a definition does not move the schema position.
      if (segment.w() == null)
        LocateInSchema(segment);
    }
  }
}
