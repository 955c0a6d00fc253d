/*
 * Parses an interchange one character at a time. Characters first go to z, which collects the
 * interchange header according to the syntax kind (lU). Once the header is complete, characters go
 * to the tokenizer, which is registered with this object through k. Every parsed segment passes
 * through processSegment. That method numbers the segment and resolves its schema. It classifies
 * the segment by tag as an interchange, group or transaction header or trailer, or as an ordinary
 * segment. It keeps the segment, transaction and group counters and the control numbers, and
 * forwards events to the parent handler. Transaction loops are followed through an OLU built at
 * each transaction header. Validation only runs while F() is non-zero, and errors are recorded
 * only when an ORp sink has been set.
 */
using System;

namespace braranex {
internal sealed class ONs : ORE {
    /// <summary>
    /// 0 while the interchange header is being collected, 1 once characters go to the tokenizer;
    /// the interchange trailer sets it back to 0.
    /// </summary>
    private int state;
    /// <summary>
    /// Running segment number, pre-incremented in processSegment, so the first segment gets 1.
    /// </summary>
    private int segmentIndex;
    private bool delimitersKnown;
    private bool extraValidation;
    private bool headerEndsAtNewline;
    private bool strictValidation;
    private OUx syntax;
    private OdU transactionSchema;
    private OLU loop;
    private ORp errors;
    /// <summary>
    /// The constructor leaves this at 0, so no validation runs until Q() sets it to 1 or a() sets
    /// it.
    /// </summary>
    private int validationLevel;
    private dk headerBuffer = new dk();
    private dk segmentText = new dk();
    private int[] counts = new int[3];    // segments, transactions, groups
    private dk interchangeControl = new dk();
    private dk groupControl = new dk();
    private dk transactionControl = new dk();
    private OdR tokenizer = new OdR();
    private ORE handler = null;
    private OLN loopFactory = new OLN();

    /// <summary>
    /// syntax and errors start null and must be set through d and t before any character is
    /// processed, because z and M call syntax.lU() unguarded.
    /// </summary>
    public ONs(ORE parent) {
        handler = parent;
        tokenizer.k(this);
        syntax = null;
        errors = null;
        transactionSchema = null;
        state = 0;
        segmentIndex = 0;
        delimitersKnown = false;
        extraValidation = false;
        headerEndsAtNewline = false;
        strictValidation = true;
        loop = null;
        resetCount(0);
        resetCount(1);
        resetCount(2);
    }

    // accessor methods for fields

    public bool j() {
        return delimitersKnown;
    }

    public void w(bool value) {
        delimitersKnown = value;
    }

    public void d(OUx value) {
        syntax = value;
    }

    public void S(OdU value) {
        transactionSchema = value;
    }

    public void t(ORp value) {
        errors = value;
    }

    public bool o() {
        return extraValidation;
    }

    public void v(bool value) {
        extraValidation = value;
    }

    public bool n() {
        return headerEndsAtNewline;
    }

    public void o(bool value) {
        headerEndsAtNewline = value;
    }

    public bool k() {
        return strictValidation;
    }

    public void Q(bool value) {
        strictValidation = value;
    }

    /// <summary>
    /// Holds the characters seen since the last completed segment; empty text gives "".
    /// </summary>
    public String X() {
        if (segmentText.Q() > 0) {
            return segmentText.h();
        }
        return "";
    }

    public int F() {
        return validationLevel;
    }

    public void a(int value) {
        validationLevel = value;
    }

    // resets the parser state
    public void Q() {
        transactionSchema = null;
        state = 0;
        segmentIndex = 0;
        delimitersKnown = false;
        extraValidation = false;
        headerEndsAtNewline = false;
        loop = null;
        validationLevel = 1;
        headerBuffer.w();
        tokenizer.o();
        segmentText.w();
        resetCount(0);
        resetCount(1);
        resetCount(2);
        interchangeControl.w();
        groupControl.w();
        transactionControl.w();
    }

    public void v() {
        tokenizer.F();
    }

    // processes the next input character
    public void M(char ch) {
        // Every character, header characters included, is recorded before dispatch; processSegment
        // clears the record once a segment is finished.
        segmentText.Q(ch);
        switch (state) {
            case 0:
                if (z(ch)) {
                    state = 1;
                }
                break;
            case 1:
                // Syntax kind 2 hands the tokenizer the syntax cast to OUH; all other kinds use
                // the plain per-character call.
                if (syntax.lU() == 2) {
                    tokenizer.o(ch, (OUH)syntax);
                }
                else {
                    tokenizer.g(ch);
                }
                break;
        }
    }

    // collects the interchange header, returns true once it is complete
    public bool z(char ch) {
        if (headerBuffer.Q() == 0 && (Char.IsWhiteSpace(ch) || ch == '\uFEFF')) {
            return false;    // skip leading whitespace and byte order mark
        }
        headerBuffer.Q(ch);
        // Kind 0 has a fixed-length header: it is complete at 106 characters, or earlier at CR/LF
        // when headerEndsAtNewline is set.
        if (syntax.lU() == 0) {
            if (headerBuffer.Q() >= 106) {
                processHeader();
                headerBuffer.w();
                return true;
            }
            if (n() && (ch == '\r' || ch == '\n')) {
                if (syntax.lU() == 0) {
                    OdN fixedHeader = (OdN)syntax;
                    fixedHeader.Y(true);
                }
                // The newline was already appended, so the length is cut by one; a 104-character
                // header followed by '\n' is parsed with exactly 104 characters.
                headerBuffer.eQ(headerBuffer.Q() - 1);
                processHeader();
                headerBuffer.w();
                return true;
            }
        }
        else if (syntax.lU() == 1) {
            // Kind 1: once delimitersKnown is set, the header ends at the first character that the
            // current delimiters' a() accepts, and the new delimiters are then installed in the
            // tokenizer.
            if (delimitersKnown) {
                OUg delims = new OUg();
                syntax.P(delims);
                if (delims.a(ch)) {
                    dk text = new dk();
                    text.ee(headerBuffer);
                    OWN segment = syntax.lx(text);
                    processSegment(segment);
                    syntax.P(delims);
                    tokenizer.P(delims);
                    headerBuffer.w();
                    return true;
                }
            }
            else {
                // After exactly 9 characters, a buffer starting with "UNA" is parsed and
                // discarded. In either case delimitersKnown is set, so later characters are
                // checked against the delimiters.
                if (headerBuffer.Q() == 9) {
                    dk text = new dk();
                    text.ee(headerBuffer);
                    if (text.S("UNA")) {
                        syntax.lx(text);
                        headerBuffer.w();
                    }
                    delimitersKnown = true;
                }
                return false;
            }
        }
        else if (syntax.lU() == 3) {
            // ch has already been appended at index Q()-1, so the previous character is at Q()-2;
            // with 5 characters buffered, index 3 is examined.
            char last = headerBuffer.Q() < 2 ? '\0' : headerBuffer.eM(headerBuffer.Q() - 2);
            OUg delims = new OUg();
            syntax.P(delims);
            // A delimiter ends the header only if there is a previous character and delims.h()
            // rejects it.
            if (delims.a(ch) && last != '\0' && !delims.h(last)) {
                dk text = new dk();
                text.ee(headerBuffer);
                OWN segment = syntax.lx(text);
                processSegment(segment);
                syntax.P(delims);
                tokenizer.P(delims);
                headerBuffer.w();
                return true;
            }
            return false;
        }
        else if (ch == '>') {
            dk text = new dk();
            text.ee(headerBuffer);
            OWN segment = syntax.lx(text);
            if (segment != null) {
                OUH xml = (OUH)syntax;
                w(xml.w());
                processSegment(segment);
                headerBuffer.w();
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// The segment is processed before the delimiters are read, so the tokenizer receives the
    /// delimiters as they stand after the header was parsed.
    /// </summary>
    private void processHeader() {
        dk text = new dk();
        OUg delims = new OUg();
        text.ee(headerBuffer);
        OWN segment = syntax.lx(text);
        processSegment(segment);
        syntax.P(delims);
        tokenizer.P(delims);
    }

    /// <summary>
    /// transactionSchema is cleared first, so it is non-null afterwards only if something calls S()
    /// during the NA callback to the handler. With no schema there is no loop, and trackLoop does
    /// nothing.
    /// </summary>
    private void beginTransaction(OWN segment) {
        transactionSchema = null;
        dk code = new dk();
        syntax.NN(segment, code);
        NA(syntax, code.h());
        loop = null;
        if (transactionSchema != null) {
            loop = loopFactory.d(null, transactionSchema, 0);
        }
    }

    // finds the loop the segment belongs to
    private void trackLoop(OWN segment) {
        if (loop == null) {
            return;
        }
        while (!loop.Y(segment)) {
            if (F() != 0) {
                loop.c(errors, segmentIndex + 1, segment);
            }
            if (!loop.mv()) {
                if (loop.X()) {
                    lJ();
                }
                loop = loop.t();
                if (loop == null) {
                    return;
                }
            }
        }
        // Entering a nested loop fires lq with its name and moves tracking down into it via w().
        if (loop.F()) {
            lq(loop.S());
            loop.I();
            if (F() != 0) {
                loop.Y(errors, segmentIndex + 1, loop.e());
            }
            loop = loop.w();
        }
        OdO schema = loop.c();
        // For validation the segment's number is set to segmentIndex+1, the number processSegment
        // assigns next; the original value is then restored.
        int position = segment.b();
        segment.w(segmentIndex + 1);
        if (F() != 0) {
            segment.X(schema, errors);
        }
        segment.v(schema);
        segment.w(position);
        loop.I();
    }

    private void processSegment(OWN segment) {
        if (segment == null) {
            return;
        }
        // A schema is looked up by tag only when none was already attached, for example by
        // trackLoop.
        segment.w(++segmentIndex);
        try {
            if (segment.L() == null) {
                segment.v(syntax.lO(segment.w()));
            }
            syntax.ly(segment);
        }
        catch (Mz e) {
            if (e.h() == 1101 && errors != null) {
                errors.A(10, Mz.M(e), segment.b(), segment.w(), "024", "8", "1", segment.X() + 1);
            }
            else if (e.h() == 1103 && errors != null) {
                errors.A(12, Mz.M(e), segment.b(), segment.w(), "014", "8", "8", segment.X() + 1);
            }
            else if (e.h() == 1104 && errors != null) {
                errors.A(12, Mz.M(e), segment.b(), segment.w(), "015", "8", "9", segment.X() + 1);
            }
            else {
                // For 1102 the error is recorded and the interchange-header event is still fired.
                // Any failure while doing so is swallowed, so the original exception is the one
                // rethrown.
                if (e.h() == 1102) {
                    try {
                        if (errors != null) {
                            errors.A(10, Mz.M(e), segment.b(), segment.w(), "022", "8", "1", segment.X() + 1);
                        }
                        @if(segment);
                    }
                    catch (Exception) {
                    }
                }
                throw;
            }
        }

        String tag = segment.w();
        // Interchange header: the group count restarts and the header's control number is stored
        // for the trailer check.
        if (syntax.b(tag)) {    // interchange header
            @if(segment);
            resetCount(2);
            interchangeControl.w();
            syntax.Nq(segment, interchangeControl);
        }
        else if (syntax.F(tag)) {    // interchange trailer
            ip(segment);
            if (F() != 0) {
                checkCount(3, segment, 2);
                checkControlNumber(4, segment, interchangeControl.h());
            }
            interchangeControl.w();
            groupControl.w();
            transactionControl.w();
            // Returning to state 0 makes the next character start a new header collection in z.
            state = 0;
        }
        else if (syntax.d(tag)) {    // group header
            iZ(segment);
            resetCount(1);
            incrementCount(2);
            groupControl.w();
            // Error 1011 while reading the group control number is recorded rather than thrown
            // when a sink exists.
            try {
                syntax.Nm(segment, groupControl);
            }
            catch (Mz e) {
                if (e.h() == 1011 && errors != null) {
                    errors.A(10, Mz.M(e), segment.b(), segment.w(), "024", "8", "1", segment.X() + 1);
                }
                else {
                    throw;
                }
            }
        }
        else if (syntax.v(tag)) {    // group trailer
            lA(segment);
            if (F() != 0) {
                checkCount(2, segment, 1);
                checkControlNumber(5, segment, groupControl.h());
            }
        }
        else if (syntax.j(tag)) {    // transaction header
            beginTransaction(segment);
            if (loop != null) {
                segment.v(loop.c());
                loop.v();
            }
            lB(segment);
            // The segment count restarts and then counts the header itself. Header, three segments
            // and trailer give a total of 5.
            resetCount(0);
            incrementCount(1);
            incrementCount(0);
            transactionControl.w();
            syntax.NT(segment, transactionControl);
            // A transaction that arrives with no group header seen still leaves the group count at
            // 1.
            if (getCount(2) == 0) {
                incrementCount(2);
            }
        }
        else if (syntax.I(tag)) {    // transaction trailer
            lN(segment);
            // The trailer counts itself before the check against its own total.
            incrementCount(0);
            if (F() != 0) {
                checkCount(1, segment, 0);
                checkControlNumber(6, segment, transactionControl.h());
            }
        }
        else {
            incrementCount(0);
            wE(segment);
            if (loop != null && F() != 0) {
                loop.Y(errors, segment.b(), segment.w());
            }
        }

        // Whole-segment validation runs after classification for every kind of segment. A rethrown
        // exception above skips both this and the clearing of the collected text.
        if (F() != 0) {
            segment.k(errors, strictValidation);
            if (extraValidation) {
                segment.j(errors);
            }
        }
        segmentText.w();
    }

    private void incrementCount(int i) {
        counts[i] = counts[i] + 1;
    }

    private void resetCount(int i) {
        counts[i] = 0;
    }

    private int getCount(int i) {
        return counts[i];
    }

    // compares the count given in the trailer with the actual one
    private void checkCount(int code, OWN segment, int i) {
        ORJ element = segment.u(0);
        int expected = element.g();
        if (expected != getCount(i)) {
            dk msg = new dk();
            msg.P(element.a());
            msg.P(" has an invalid total count number. Actual count was ");
            msg.a(getCount(i));
            reportError(code, segment, msg.h(), "000", "8", "7");
        }
    }

    // compares the control number of the trailer with the one of the header
    private void checkControlNumber(int code, OWN segment, String expected) {
        // Control numbers are not compared for syntax kind 3, nor for kind 2 when it wraps a kind
        // 3 syntax.
        if (syntax.lU() == 3) {
            return;
        }
        if (syntax.lU() == 2) {
            OUH xml = (OUH)syntax;
            OUx inner = xml.a();
            if (inner != null && inner.lU() == 3) {
                return;
            }
        }
        ORJ element = segment.u(1);
        String actual = element.n();
        // The comparison uses case-sensitive String.Equals; the interchange check (code 4) reports
        // "001", the others "000".
        if (!expected.Equals(actual)) {
            dk msg = new dk();
            msg.P(element.a());
            msg.P(" has an invalid control number. Expected value was: ");
            msg.P(expected);
            reportError(code, segment, msg.h(), code == 4 ? "001" : "000", "8", "7");
        }
    }

    /// <summary>
    /// Trailer errors are reported with position 0; without an error sink nothing is recorded.
    /// </summary>
    private void reportError(int code, OWN segment, String message, String errorCode, String level, String kind) {
        if (errors != null) {
            errors.A(code, message, segment.b(), segment.w(), errorCode, level, kind, 0);
        }
    }

    // events passed on to the handler

    public void @if(OWN segment) {
        if (handler != null) {
            handler.@if(segment);
        }
    }

    public void ip(OWN segment) {
        if (handler != null) {
            handler.ip(segment);
        }
    }

    public void iZ(OWN segment) {
        if (handler != null) {
            handler.iZ(segment);
        }
    }

    public void lA(OWN segment) {
        if (handler != null) {
            handler.lA(segment);
        }
    }

    public void lB(OWN segment) {
        if (handler != null) {
            handler.lB(segment);
        }
    }

    public void lN(OWN segment) {
        if (handler != null) {
            handler.lN(segment);
        }
    }

    public void lq(String name) {
        if (handler != null) {
            handler.lq(name);
        }
    }

    public void lJ() {
        if (handler != null) {
            handler.lJ();
        }
    }

    public void wE(OWN segment) {
        if (handler != null) {
            handler.lm(segment);
        }
    }

    /// <summary>
    /// Segments passed back in through lm go through the same numbering, classification and
    /// validation as header segments.
    /// </summary>
    public void lm(OWN segment) {
        processSegment(segment);
    }

    public void NA(OUx source, String code) {
        if (handler != null) {
            handler.NA(source, code);
        }
    }

    public void lT(String tag) {
        OdO schema = syntax.lO(tag);
        tokenizer.Y(schema);
    }

    /// <summary>
    /// Loop tracking runs only for segments with no schema attached yet.
    /// </summary>
    public void li(OWN segment) {
        if (segment.L() == null) {
            trackLoop(segment);
        }
    }
}
}
