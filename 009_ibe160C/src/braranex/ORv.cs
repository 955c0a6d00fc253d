/*
 * Builds an interchange of EDI segments and streams it out as it is written. Callers open and
 * close nested levels: interchange, group, transaction, then segments, elements and components.
 * `state` records the deepest open level. Opening a level first closes any open level at the same
 * or a deeper depth, and closing one writes its trailer with the segment, transaction or group
 * count. Each finished segment is formatted by the `c()` formatter, whose kind `a()` changes the
 * syntax, and is written to the output stream and also passed to the owner as bytes. Delimiters
 * and the segment suffix can only change while nothing is open.
 */
using System;
using System.IO;

namespace braranex {
  internal sealed class ORv : ORs  {
    /// <summary>
    /// Line ending after each segment and text block: 0 writes none, 1 writes "\r", 2 writes "\n",
    /// and any other value writes "\r\n".
    /// </summary>
    private int segmentSuffix;
    private int fileWriteMode;
    private bool unaWritten;
    /// <summary>
    /// Nesting level: 0 nothing open, 1 interchange, 2 functional group, 3 transaction.
    /// </summary>
    private int state;
    /// <summary>
    /// Level in force when the transaction opened (1 or 2), so ending the transaction returns to
    /// the interchange or to the group.
    /// </summary>
    private int previousState;
    private int groupCount;
    private int transactionCount;
    /// <summary>
    /// Segments in the current transaction, counting the header and, at the end, the trailer; the
    /// trailer carries this value.
    /// </summary>
    private int segmentCount;
    private int segmentIndex;
    /// <summary>
    /// Position of the element being written in the current segment; it moves forward only when an
    /// open element is ended.
    /// </summary>
    private int elementIndex;
    /// <summary>
    /// Last component index written; -1 means the next `xC(string)` writes component 0.
    /// </summary>
    private int componentIndex;
    /// <summary>
    /// True between `xK()` and `xD()`; it keeps `xD()` from advancing `elementIndex` twice.
    /// </summary>
    private bool elementOpen;
    private OWN currentSegment;
    private OWN interchangeHeader;
    private OWN groupHeader;
    private OWN transactionHeader;
    private OdU transactionSchema;
    private bool includeUna;
    private bool transactionOnly;
    private bool includeEmptyElements;
    private bool crossFieldValidation;
    private bool suppressMemoryStream;
    private dk outputFile = new dk();
    /// <summary>
    /// Bytes collected from an owned memory stream when output closes; `I()` returns them.
    /// </summary>
    private dk outputData = new dk();
    /// <summary>
    /// Names of open loops, innermost last; cleared when a transaction starts.
    /// </summary>
    private dR loopStack = new dR();
    private OWL segmentFactory = new OWL();
    private fs outputStream = null;
    /// <summary>
    /// Whether `CloseOutput` may close and drop `outputStream`; set by `PrepareOutput`.
    /// </summary>
    private bool ownsStream = false;
    private ORx owner = null;
    private dk controllingAgency = new dk();
    private dk encoding = new dk();
    private bool closeStreamAfterInterchange = false;
    
    public ORv(object anObj, object ae)  : base(ae)  {
      // Only an `ORx` owner gets errors, warnings and output bytes; with any other object those
      // events are dropped.
      if (anObj != null && anObj is ORx) {
        owner = (ORx) anObj;
      }
      Reset();
      encoding.d("ascii");
      this.includeUna = true;
      this.transactionOnly = false;
      includeEmptyElements = true;
      controllingAgency.d("UN");
      crossFieldValidation = false;
      closeStreamAfterInterchange = false;
      suppressMemoryStream = false;
    }
    
    public override void f(bool _isclosing) {
      try {
        // Output is closed only when closing; any exception is swallowed so disposal never throws.
        if (_isclosing) {
          CloseOutput();
        }
      }
      catch (Exception) {}
    }
    
    public bool u() {
      return crossFieldValidation;
    }
    
    
    public void u(bool value) {
      crossFieldValidation = value;
    }
    
    public int j() {
      return fileWriteMode;
    }
    
    
    public void j(int value) {
      fileWriteMode = value;
      // Values outside 0..2 fall back to 0, the mode that refuses to write over an existing file
      // in `PrepareOutput`.
      if (fileWriteMode < 0 || fileWriteMode > 2) {
        fileWriteMode = 0;
      }
    }
    
    public bool o() {
      return transactionOnly;
    }
    
    
    public void o(bool value) {
      transactionOnly = value;
    }
    
    public bool F() {
      return includeEmptyElements;
    }
    
    
    public void F(bool value) {
      includeEmptyElements = value;
    }
    
    public string g() {
      return controllingAgency.h();
    }
    
    
    public void g(string value) {
      controllingAgency.d(value);
    }
    
    public string v() {
      return encoding.h();
    }
    
    
    public void v(string value) {
      encoding.d(value);
    }
    
    public string Y() {
      return outputFile.h();
    }
    
    
    public void Y(string value) {
      outputFile.d(value);
      // A new target file needs its own UNA text, so the written flag is cleared.
      unaWritten = false;
    }
    
    public int b() {
      return segmentSuffix;
    }

    
    public void b(int value) {
      // Ignored while any level is open, so segments of one interchange all end the same way.
      if (state == 0) {
        segmentSuffix = value;
      }
    }
    
    public bool h() {
      return includeUna;
    }
    
    
    public void h(bool value) {
      includeUna = value;
    }
    
    
    public void I(bool value) {
      unaWritten = value;
    }
    
    
    public void R(bool value) {
      // Has an effect only with the `a() == 2` formatter and is ignored otherwise.
      if (this.a() == 2 && c() != null) {
        OUH @out = (OUH) (c());
        @out.n(value);
      }
    }
    
    public byte[] I() {
      // Bytes still held in a memory stream are added to `outputData` before it is returned.
      if ((outputStream != null) && (outputStream) is xN) {
        outputData.M(((xN)outputStream).L());
      }
      return outputData.Y();
    }
    
    public bool R() {
      return closeStreamAfterInterchange;
    }
    
    
    public void n(bool value) {
      closeStreamAfterInterchange = value;
    }
    
    
    public void L(bool value) {
      suppressMemoryStream = value;
    }
    
    public void n() {
      Reset();
    }
    
    public void L() {
      // Pushes out the pending segment and flushes the stream without closing any level, so counts
      // and state stay as they are.
      if (currentSegment != null) {
        FlushSegment();
      }
      
      if (outputStream != null) {
        try {
          outputStream.Ns();
        }
        catch (IOException ioE) {
          throw OUy.Vd(ioE);
        }
      }
    }

    public void z(string anInterchangeType) {
      dk tempStr = new dk();
      OUx fnct = c();
      OUg delim = new OUg();
      Mz errText = null;
      // Closes any open interchange first, which writes its trailers and closes output, before a
      // new interchange starts.
      CloseLevels(0);
      try {
        PrepareOutput();
        if (this.a() != 2) {
          // The segment delimiter and suffix are checked only for formatters other than `a() ==
          // 2`: with both empty, segments could not be told apart.
          v(delim);
          if (delim.I() == 0 && segmentSuffix == 0) {
            throw new Mz(1010, "Suffix is required when segment delimiter is empty.");
          }
        }

        fnct.ls(anInterchangeType);
        // UNA text is written once per target; `Y(string)` and `xF(fs)` clear the flag so the next
        // file or stream gets it again.
        if ((includeUna && !unaWritten)) {
          unaWritten = true;
          fnct.lE(tempStr);
          WriteText(tempStr.h());
        }
        state = 1;
        interchangeHeader = segmentFactory.e();
        fnct.lH(interchangeHeader);
        StartSegment(interchangeHeader);
        // Counts groups under this interchange; the interchange trailer uses it.
        groupCount = 0;
      }
      catch (Mz e) {
        errText = e;
      }
      finally {
        if (errText != null) {
          FireError(errText.h(), errText.Y());
        }
      }
      if (errText != null) {
        throw errText;
      }
    }
    
    public void z() {
      Mz errText = null;
      OUx fnct = c();
      // Closes an open group (and its transaction) but keeps the interchange.
      CloseLevels(1);
      try {
        PrepareOutput();
        if (currentSegment != null) {
          FlushSegment();
        }
        state = 2;
        groupHeader = segmentFactory.e();
        fnct.lD(groupHeader);
        StartSegment(groupHeader);
        // Transactions are counted per group so the group trailer gets the right number.
        transactionCount = 0;
        groupCount++;
      }
      catch (Mz e) {
        errText = e;
      }
      finally {
        if (errText != null) {
          FireError(errText.h(), errText.Y());
        }
      }
      if (errText != null) {
        throw errText;
      }
    }
    
    public void xp(string anSt) {
      Mz errText = null;
      OUx x12Fnct = c();

      // Ends any open transaction but leaves the group or interchange open.
      CloseLevels(2);
      dk tempStr;
      OUi o;
      OUH @out;

      try {
        PrepareOutput();
        if (currentSegment != null) {
          FlushSegment();
        }
        transactionSchema = F(anSt);
        // A missing schema is reported but not thrown: the transaction goes on with a null schema,
        // and `R(...)` then builds segments without schema checks.
        if (transactionSchema == null) {
          tempStr = new dk();
          tempStr.P("Could not find schema for transaction set ");
          tempStr.P(anSt);
          FireError(1005, tempStr.h());
        }
        previousState = state;
        state = 3;
        transactionHeader = segmentFactory.e();
        // The formatter kind decides how the controlling agency from `g()` reaches the header:
        // kind 1 via `P`, kind 2 via `v`.
        if (x12Fnct.lU() == 1) {
          o = (OUi) (x12Fnct);
          o.P(this.g());
        }
        else if (x12Fnct.lU() == 2) {
          @out = (OUH) (x12Fnct);
          @out.v(this.g());
        }
        x12Fnct.BK(transactionSchema, anSt, transactionHeader);
        StartSegment(transactionHeader);

        // The header counts as the first segment of the transaction.
        segmentCount = 1;
        transactionCount++;
        loopStack.e();
      }
      catch (Mz e) {
        errText = e;
      }
      finally {
        if (errText != null) {
          FireError(errText.h(), errText.Y());
        }
      }
      if (errText != null) {
        throw errText;
      }
    }

    
    public void xx(string wrapperSegmentType) {
      R(wrapperSegmentType, null, null, false);
    }

    public void R(string wrapperSegmentType, string segmentID, string extraField, bool allowAnySegmentID) {
      // A TA1 segment belongs to the interchange itself, so it is allowed only at level 1; others
      // need an open transaction unless `allowAnySegmentID` is set.
      if (wrapperSegmentType.Equals("TA1")) {
        if (state != 1) {
          throw OUy.X("Cannot create a new TA1 segment before creating a interchange first.");
        }
      }
      else if ((state != 3) && (!allowAnySegmentID)) {
        throw OUy.X("Cannot create a new segment before creating a transaction first.");
      }
      if (currentSegment != null) {
        FlushSegment();
      }
      
      // With a schema the segment type must be known to it, or `OUy.w` throws; `segmentID` and
      // `extraField`, when not empty, override the schema's values.
      if (transactionSchema != null) {
        OdO schemaData = transactionSchema.M(wrapperSegmentType);
        if (schemaData == null) {
          throw OUy.w(wrapperSegmentType);
        }

        OWN segment = null;
        segment = segmentFactory.e();
        segment.Q(schemaData);
        if (!OUy.d(segmentID)) {
          segment.e(segmentID);
        }

        if (!OUy.d(extraField)) {
          segment.h(extraField);
        }

        StartSegment(segment);
      }
      else {
        OWN segment = null;
        segment = segmentFactory.e();
        // Without a schema the type name is used as the segment ID unless `segmentID` is given.
        segment.e(OUy.d(segmentID) ? wrapperSegmentType : segmentID);
        if (!OUy.d(extraField)) {
          segment.h(extraField);
        }

        StartSegment(segment);
      }
      segmentCount++;
    }
    
    public void xp() {
      FlushSegment();
    }
    
    /// <summary>
    /// Ends the transaction by writing a trailer whose first element is the segment count. Example:
    /// header (count 1) plus two data segments gives 3, and the trailer makes it 4, so 4 is
    /// written.
    /// </summary>
    public void xx() {
      FlushSegment();
      if (state == 3) {
        segmentCount++;
        currentSegment = segmentFactory.e();
        OUx fnct = c();
        fnct.BV(transactionSchema, transactionHeader, currentSegment);
        currentSegment.o(0, segmentCount);
        FlushSegment();
      }
      
      transactionSchema = null;
      transactionHeader = null;
      // In transaction-only mode there is no envelope to return to, so output closes right after
      // the trailer.
      if (o()) {
        state = 0;
        CloseOutput();
      }
      else {
        state = previousState;
      }
    }
    
    public void xu() {
      FlushSegment();
      OUx o;
      // An open transaction is ended first so the group trailer counts it.
      if (state == 3) {
        xx();
      }
      if (state != 2) {
        throw OUy.X("There is no open functional group");
      }
      currentSegment = segmentFactory.e();
      o = c();
      o.Nl(groupHeader, currentSegment);
      // The group trailer carries the number of transactions in this group.
      currentSegment.o(0, transactionCount);
      FlushSegment();
      state = 1;
      groupHeader = null;
    }
    
    public void xj() {
      FlushSegment();
      OUx o;
      if (state == 2) {
        xu();
      }
      else if (state == 3) {
        // When the transaction sits in a group, `xu()` ends both the transaction and the group;
        // otherwise only the transaction is ended.
        if (previousState == 2) {
          xu();
        }
        else {
          xx();
        }
      }
      // If transaction-only mode already closed everything, no interchange trailer is written.
      if (state == 1) {
        currentSegment = segmentFactory.e();
        o = c();
        o.Ni(interchangeHeader, currentSegment);
        // With no groups the trailer counts transactions instead. Example: 0 groups and 3
        // transactions give 3; 2 groups give 2.
        currentSegment.o(0, groupCount == 0 ? transactionCount : groupCount);
        FlushSegment();
      }
      state = 0;
      interchangeHeader = null;

      CloseOutput();
    }
    
    public void w(string aSaveTemp, bool newChild) {
      // After a finished element `elementIndex` already points past it, so `newChild` steps back
      // one to reach the element just written.
      int compIndex = (newChild) ? elementIndex - 1 : elementIndex;
      ORJ i = null;
      
      if (compIndex < currentSegment.X()) {
        i = currentSegment.u(compIndex);
      }
      // The element is created at that position when it does not exist yet.
      if (i == null) {
        currentSegment.g(compIndex);
        i = currentSegment.u(compIndex);
      }
      i.o(aSaveTemp);
    }
    
    public void xu(string anLp) {
      dk tempStr;
      if (state != 3) {
        throw OUy.X("Cannot start a loop before creating a transaction first.");
      }
      
      if (currentSegment != null) {
        FlushSegment();
      }
      
      loopStack.d(anLp);
      // Only the `a() == 2` formatter marks loops in the output, as an opening tag with a
      // `type="Loop"` attribute; for other formatters the stack only tracks nesting.
      if (this.a() == 2) {
        tempStr = new dk();
        tempStr.P("<");
        tempStr.P(anLp);
        tempStr.P(" ");
        tempStr.P("type");
        tempStr.P("=\"");
        tempStr.P("Loop");
        tempStr.P("\">");
        WriteText(tempStr.h());
      }
    }
    
    public void xC() {
      string str;
      dk tempStr;
      if (loopStack.j() == 0) {
        throw OUy.X("No loop need to end.");
      }
      
      if (currentSegment != null) {
        FlushSegment();
      }
      
      // The innermost loop is popped, and its name closes the matching tag.
      str = loopStack.c(loopStack.j() - 1);
      loopStack.c();
      if (this.a() == 2) {
        tempStr = new dk();
        tempStr.P("</");
        tempStr.P(str);
        tempStr.P(">");
        WriteText(tempStr.h());
      }
    }
    
    public void xj(string anEl) {
      CheckSegment();
      xK();
      // Writes a simple element: the value goes at the current position, and `xD()` then moves the
      // position on.
      currentSegment.n(elementIndex, anEl);
      xD();
    }
    
    /// <summary>
    /// Starting and ending with no value leaves an empty element at this position and moves on.
    /// </summary>
    public void xo() {
      CheckSegment();
      xK();
      xD();
    }
    
    public void xF() {
      CheckSegment();
      // Skips one component: `xC(string)` pre-increments, so the next value lands one position
      // further.
      componentIndex++;
    }
    
    public void xK() {
      CheckSegment();
      // An element still open is ended first, so calling this twice in a row advances the
      // position.
      if (elementOpen) {
        xD();
      }

      OOz elementSchema = currentSegment.F(elementIndex);
      // When the segment has a schema, the position must exist in it; segments without a schema
      // accept any position.
      if ((elementSchema == null) && (currentSegment.L() != null)) {
        dk tempStr = new dk();
        tempStr.d("Transaction schema does not include a data element at position ");
        tempStr.a(elementIndex);
        throw new Mz(1010, tempStr.h());
      }
      componentIndex = -1;
      elementOpen = true;
    }
    
    public void xD() {
      CheckSegment();
      if (elementOpen) {
        elementIndex++;
        elementOpen = false;
      }
    }
    
    public void xg() {
      CheckSegment();
      OUx fnct = c();
      // Repetition needs formatter support (`lr()`) and a non-zero repetition delimiter.
      if (!fnct.lr()) {
        throw new Mz(1010, "The current EDI standard/version does not support repeatable elements."
            );
      }
      OUg delim = new OUg();
      v(delim);
      if (delim.Y() == '\0') {
        throw new Mz(1010, "A RepeatDelimiter must be set before starting a new document if repeated elements are used."
            );
      }
      // After a simple element is written its position has already moved on, so it steps back to
      // add the repetition to that same element.
      if (!elementOpen) {
        elementIndex--;
      }
      ORJ comp = currentSegment.u(elementIndex);
      comp.CC();
      componentIndex = -1;
    }
    
    public void xC(string aStr) {
      CheckSegment();
      if (!elementOpen) {
        throw new Mz(1010, "StartElement must be called before calling WriteComponentString."
            );
      }
      // The pre-increment means the first call after `xK()` writes component 0.
      currentSegment.h(elementIndex, ++componentIndex, aStr);
    }
    
    public void xo(string anIncomp) {
      // Raw text stands in for a whole transaction: it is written as is, outside any open
      // transaction, and counted for the group or interchange trailer.
      FlushSegment();
      if (state == 3) {
        throw OUy.X("Cannot write a new transaction until the previous one has been closed.");
      }
      transactionSchema = null;
      transactionHeader = null;
      WriteText(anIncomp);
      transactionCount++;
    }
    
    public void xF(fs OA) {
      outputStream = OA;
      // A new stream is a new target, so the UNA text will be written again.
      unaWritten = false;
    }
    
    protected internal override string BA(My aIn) {
      // Gets or sets a property by name: `aIn.o()` true means read, and the value is returned as
      // text; a write returns "". Unknown names go to the base class.
      if (aIn.k("ElementDelimiter")) {
        if (aIn.o()) {
          return string.Concat("", xT());
        }
        else {
          // Delimiter setters change nothing while any level is open.
          xD(Cl(aIn));
        }
      }
      else if (aIn.k("SegmentDelimiter")) {
        if (aIn.o()) {
          return string.Concat("", xb());
        }
        else {
          xg(X(aIn, true));
        }
      }
      else if (aIn.k("ComponentDelimiter")) {
        if (aIn.o()) {
          return string.Concat("", xA());
        }
        else {
          xK(Cl(aIn));
        }
      }
      else if (aIn.k("ReleaseChar")) {
        if (aIn.o()) {
          return string.Concat("", xh());
        }
        else {
          xY(Cl(aIn));
        }
      }
      else if (aIn.k("RepetitionChar")) {
        if (aIn.o()) {
          return string.Concat("", xW());
        }
        else {
          xv(Cl(aIn));
        }
      }
      else if (aIn.k("IncludeUNA")) {
        if (aIn.o()) {
          return string.Concat("", h());
        }
        else {
          h(aIn.e());
        }
      }
      else if (aIn.k("EdifactSyntaxVersion")) {
        if (aIn.o()) {
          return string.Concat("", GetSyntaxVersion());
        }
        else {
          SetSyntaxVersion(aIn.b());
        }
      }
      else if (aIn.k("SegmentSuffix")) {
        if (aIn.o()) {
          return string.Concat("", b());
        }
        else {
          b(aIn.b());
        }
      }
      else if (aIn.k("encoding")) {
        if (aIn.o()) {
          return v();
        }
        else {
          v(aIn.g());
        }
      }
      else if (aIn.k("CloseStreamAfterInterchange")) {
        if (aIn.o()) {
          return string.Concat("", R());
        }
        else {
          n(aIn.e());
        }
      }
      else if (aIn.k("CrossFieldValidationEnabled")) {
        if (aIn.o()) {
          return string.Concat("", u());
        }
        else {
          u(aIn.e());
        }
      }
      else if (aIn.k("TransactionOnly")) {
        if (aIn.o()) {
          return string.Concat("", o());
        }
        else {
          o(aIn.e());
        }
      }
      else if (aIn.k("IncludeEmptyElements")) {
        if (aIn.o()) {
          return string.Concat("", F());
        }
        else {
          F(aIn.e());
        }
      }
      else if (aIn.k("UNH2ControllingAgency")) {
        if (aIn.o()) {
          return g();
        }
        else {
          g(aIn.g());
        }
      }
      else {
        return base.BA(aIn);
      }
      return "";
    }
    
    public void d(ORJ itemt, string aSaveTemp) {
      // Writes one item into the current segment, then records `aSaveTemp` on the element written.
      OdO currCTS = currentSegment.L();
      OOz itemSchema = itemt.X();
      // With both schemas present, the position moves forward until an element matches the item's
      // schema; positions skipped stay empty. Going past the segment's element count throws with
      // the item's name.
      if ((itemSchema != null) && (currCTS != null)) {
        OOz elementSchema = currentSegment.F(elementIndex);
        while (!(elementSchema.iE(itemSchema))) {
          elementIndex++;
          if (elementIndex >= currCTS.k()) {
            throw OUy.w(itemt.a());
          }
          elementSchema = currentSegment.F(elementIndex);
        }
      }
      // Composite items are written as one element: each repetition is selected with `a(i)` and
      // separated by `xg()`, and each repetition's components become successive components, or the
      // item's own value when it has none.
      if (itemt.z()) {
        int itemCount = itemt.I();
        if (itemCount > 0) {
          xK();
          int itemIndex = 0;
          while (itemIndex < itemCount) {
            itemt.a(itemIndex);
            if (itemIndex > 0) {
              xg();
            }
            ORM aelem = itemt.w();
            if ((aelem == null) || (aelem.b() <= 0)) {
              xC(itemt.Q());
            }
            else {
              int ii = 0;
              while (ii < aelem.b()) {
                ORA compi = aelem.R(ii);
                xC(compi.P());
                ii++;
              }
            }
            itemIndex++;
          }
          xD();
        }
        else {
          xK();
          ORM aelem = itemt.w();
          if ((aelem == null) || (aelem.b() <= 0)) {
            xC(itemt.Q());
          }
          else {
            int ii = 0;
            while (ii < aelem.b()) {
              ORA compi = aelem.R(ii);
              xC(compi.P());
              ii++;
            }
          }
          xD();
        }
      }
      else {
        // Simple items write one element per repetition; `xg()` before each later repetition steps
        // back onto the element just ended.
        int itemCount = itemt.I();
        if (itemCount > 0) {
          int itemIndex = 0;
          while (itemIndex < itemCount) {
            itemt.a(itemIndex);
            if (itemIndex > 0) {
              xg();
            }
            xj(itemt.Q());
            itemIndex++;
          }
        }
        else {
          xj(itemt.Q());
        }
      }
      // `elementIndex` now points past the element just written, so `true` makes `w` use the one
      // before.
      w(aSaveTemp, true);
    }
    
    /// <summary>
    /// Returns everything to defaults, including file name, suffix and collected bytes, and closes
    /// any stream without reporting I/O errors.
    /// </summary>
    private void Reset() {
      segmentSuffix = 0;
      fileWriteMode = 0;
      unaWritten = false;
      previousState = 0;
      transactionSchema = null;
      loopStack.e();
      segmentFactory.b();
      outputFile.w();
      outputData.w();
      a(0);
      ResetState();
      
      if (outputStream != null) {
        try {
          outputStream.NG();
        }
        catch (IOException) {}
        outputStream = null;
      }
    }
    
    /// <summary>
    /// Clears only the per-interchange counters and positions; settings and the stream are kept.
    /// </summary>
    private void ResetState() {
      state = 0;
      segmentIndex = 0;
      segmentCount = 0;
      groupCount = 0;
      transactionCount = 0;
      currentSegment = null;
      groupHeader = null;
      interchangeHeader = null;
      transactionHeader = null;
      elementIndex = 0;
      componentIndex = 0;
      elementOpen = false;
    }
    
    protected internal char xA() {
      OUg delim = new OUg();
      v(delim);
      return delim.b();
    }
    
    /// <summary>
    /// Each delimiter setter reads all delimiters from the formatter, changes one and writes them
    /// all back with `S`, and only while nothing is open.
    /// </summary>
    protected internal void xK(char parVal) {
      if (state == 0) {
        OUg delim = new OUg();
        v(delim);
        delim.X(parVal);
        S(delim);
      }
    }
    
    protected internal char xT() {
      OUg delim = new OUg();
      v(delim);
      return delim.k();
    }
    
    protected internal void xD(char parVal) {
      if (state == 0) {
        OUg delim = new OUg();
        v(delim);
        delim.Y(parVal);
        S(delim);
      }
    }
    
    protected internal char xb() {
      OUg delim = new OUg();
      v(delim);
      return delim.I();
    }
    
    protected internal void xg(char parVal) {
      if (state == 0) {
        OUg delim = new OUg();
        v(delim);
        delim.R(parVal);
        S(delim);
      }
    }
    
    protected internal char xW() {
      OUg delim = new OUg();
      v(delim);
      return delim.Y();
    }
    
    protected internal void xv(char parVal) {
      if (state == 0) {
        OUg delim = new OUg();
        v(delim);
        delim.P(parVal);
        S(delim);
      }
    }
    
    protected internal char xh() {
      OUg delim = new OUg();
      v(delim);
      return delim.M();
    }
    
    protected internal void xY(char parVal) {
      if (state == 0) {
        OUg delim = new OUg();
        v(delim);
        delim.v(parVal);
        S(delim);
      }
    }
    
    private int GetSyntaxVersion() {
      // Only the `a() == 1` formatter has a syntax version; other kinds report 0 and ignore the
      // setter.
      if (a() == 1) {
        OUi @out = (OUi) (c());
        return @out.lf();
      }
      else {
        return 0;
      }
    }
    
    private void SetSyntaxVersion(int parVal) {
      if (a() == 1) {
        OUi @out = (OUi) (c());
        @out.v(parVal);
      }
    }
    
    private void PrepareOutput() {
      // Runs only when the first level opens; later calls inside an open interchange do nothing.
      if (state == 0) {
        dk tempStr;
        // Mode 0 refuses a file that already exists, with error 306.
        if ((outputFile.Q() > 0) && (j() == 0) && OUy.M(outputFile.h())) {
          tempStr = new dk();
          tempStr.P("File \"");
          tempStr.m(outputFile.h(), outputFile.Q());
          tempStr.P("\" exists and FileWriteMode is not set to overwrite or append.");
          throw new Mz(306, tempStr.h());
        }
        // Counters start over for each new output.
        ResetState();
        ownsStream = false;
        if (outputStream == null) {
          if (outputFile.Q() > 0) {
            try {
              // Mode 2 passes `true` to the file stream; other modes pass `false`.
              outputStream = new xp(outputFile.h(), j() == 2);
            }
            catch (FileNotFoundException fnfe) {
              throw new Mz(306, "An I/O exception has occurred: " + Mz.M(fnfe));
            }
          }
          else {
            // With no file name the output goes to memory unless that is turned off; then only the
            // owner receives bytes.
            if (!suppressMemoryStream) {
              outputStream = new xN();
            }
          }
          // A stream opened here is always owned; a stream given by the caller is closed only when
          // `closeStreamAfterInterchange` is set.
          ownsStream = true;
        }
        else {
          ownsStream = closeStreamAfterInterchange;
        }
      }
    }
    
    private void CloseOutput() {
      // Open levels are closed first so their trailers are written before the flush.
      CloseLevels(0);
      try {
        if (outputStream != null) {
          outputStream.Ns();
          if (ownsStream) {
            // Memory output is copied into `outputData` before the stream is closed, so `I()` can
            // still return it.
            if (outputStream is xN) {
              outputData.M(((xN) outputStream).L());
            }
            outputStream.NG();
            outputStream = null;
          }
        }
      }
      catch (IOException) {
        throw new Mz(306, "Error writing data.");
      }
    }
    
    private void CloseLevels(int objectLayer) {
      // Each close lowers `state`, so the loop stops once it reaches `objectLayer`. Example: from
      // level 3, `CloseLevels(1)` ends the transaction, then the group.
      while (state > objectLayer) {
        CloseCurrentLevel();
      }
    }
    
    private void CheckSegment() {
      if (currentSegment == null) {
        throw new Mz(1010, "A new segment must be started before writing elements or components to it."
            );
      }
    }
    
    private void CloseCurrentLevel() {
      FlushSegment();
      switch (state) {
        case 1:
          xj();
          break;
        case 2:
          xu();
          break;
        case 3:
          xx();
          break;
      }
    }
    
    private void FlushSegment() {
      dk temp = new dk();
      string delimTerm = "";
      OUH @out = null;
      OUg delim = new OUg();

      try {
        // Does nothing when there is no pending segment, so callers may flush freely.
        if (currentSegment != null) {
          FinishHeaderSegment();
          // Validation runs only when the base setting `L()` is non-zero; cross-field checks also
          // need `u()`.
          if (base.L() != 0) {
            currentSegment.k(this, true);
            if (u()) {
              currentSegment.j(this);
            }
          }

          // The `a() == 2` formatter gets the line ending passed in; other formatters use the
          // current delimiters.
          if ((this.a() == 2)) {
            if (segmentSuffix == 1) {
              delimTerm = "\r";
            }
            else if (segmentSuffix == 2) {
              delimTerm = "\n";
            }
            else if (segmentSuffix != 0) {
              delimTerm = "\r\n";
            }
          
            @out = ((OUH) (c()));
            @out.c(e());
            @out.b(currentSegment, delimTerm, F(), temp);
          } else {
            v(delim);
            currentSegment.Y(delim, F(), temp);
          }
          
          // The same bytes go both to the stream (if any) and, encoded with `v()`, to the owner's
          // output event.
          if (outputStream != null) {
            outputStream.T(temp.Y(), 0, temp.Q());
          }
          
          byte[] b = Mq.Wh(temp.h(), v());
          xh(b);
          currentSegment = null;
          
          WriteLineEnding();
        }
      }
      catch (IOException ioE) {
        throw OUy.Vd(ioE);
      }
      finally {
        // Positions are reset even when writing fails, so the next segment starts clean.
        currentSegment = null;
        elementIndex = 0;
        componentIndex = -1;
      }
    }
    
    private void FinishHeaderSegment() {
      // Only the three header segments go through the formatter's final step before output.
      if (currentSegment == interchangeHeader || currentSegment == groupHeader || currentSegment == transactionHeader) {
        OUx fnct = c();
        fnct.lU(currentSegment);
      }
    }
    
    private void StartSegment(OWN aSeg) {
      currentSegment = aSeg;
      componentIndex = -1;
      elementIndex = 0;
      elementOpen = false;
      // Each segment gets the next sequence number in the interchange; `ResetState` sets it back
      // to 0.
      aSeg.w(segmentIndex++);
    }
    
    private void WriteText(string aStr) {
      byte[] b = Mq.Wh(aStr, v());
      WriteBytes(b, 0, b.Length);
    }
    
    private void WriteBytes(byte[] b, int off, int len) {
      try {
        // Null or empty input writes nothing, not even a line ending.
        if ((b != null) && (len > 0)) {
          if (outputStream != null) {
            outputStream.T(b, off, len);
          }
          xh(b);
          WriteLineEnding();
        }
      }
      catch (IOException ioE) {
        throw OUy.Vd(ioE);
      }
    }
    
    private void WriteLineEnding() {
      dk tempStr = new dk();
      // Suffix 0 returns at once; any value other than 0, 1 or 2 falls to "\r\n".
      switch (segmentSuffix) {
        case 1:
          tempStr.M(Mq.Wh("\r", v()));
          break;
        case 2:
          tempStr.M(Mq.Wh("\n", v()));
          break;
        case 0:
          return;
        default:
          tempStr.M(Mq.Wh("\r\n", v()));
          break;
      }
      if (outputStream != null) {
        outputStream.BZ(tempStr.Y());
      }
      xh(tempStr.Y());
    }
    
    public override void FireError(int errorCode, string message) {
      // Errors and warnings go only to an `ORx` owner; without one they are dropped.
      if (owner != null) {
        owner.FireError(errorCode, message);
      }
    }
    
    public override void B(int messageNum, string format, int argCount, 
        string arg1, string arg2, string arg3, string arg4, int severity) {
      o(messageNum, format, argCount, arg1, arg3, arg4, severity);
    }
    
    public void o(int messageNum, string errorTextTemplate, int argCount, 
        string arg1, string arg2, string arg3, int severity) {
      if (owner != null) {
        owner.FireWarning(messageNum, errorTextTemplate, argCount, arg1, arg2, 
            arg3, severity);
      }
    }
    
    /// <summary>
    /// Every byte block written, including line endings, is also passed to the owner.
    /// </summary>
    public void xh(byte[] b) {
      if (owner != null) {
        owner.FireOutput(b);
      }
    }
  }
}
