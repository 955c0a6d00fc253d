/*
 * Provides shared helpers and the reading side of a segment format that uses FHS, BHS, MSH, TXE,
 * BTS and FTS header and trailer segments. Iul holds static helpers for strings, type codes, hash
 * names, error codes and file output. IuE is a character-driven state machine that builds segments
 * through tag, element, component and qualifier states, then hands each finished segment to an
 * attached IvO handler. Iuu adapts it to tags and segments of fixed length. IuJ hashes every byte
 * as it writes it onward. IuC supplies default delimiters and the six schemas, and parses a header
 * line by taking delimiters from its fixed positions and replaying the line through its own IuE,
 * which must be given delimiters and a schema before any characters.
 */
using nsoftware.InEDI;
using System;
using System.Collections;
using System.IO;
using System.Text;
using System.Security.Cryptography;
namespace ibe160C {
    /// <summary>
    /// INTERNAL CLASS.
    /// </summary>
    internal sealed class Iul {
        /// <summary>
        /// Fixing the culture here makes the lower-casing in j and the compare in U behave the same
        /// whatever the current thread culture is.
        /// </summary>
        private static System.Globalization.CultureInfo invariantCulture =
                System.Globalization.CultureInfo.InvariantCulture;
        /// <summary>
        /// True for null or zero length; another w overload below left-pads, so callers choose by
        /// argument count.
        /// </summary>
        public static bool w(string value) {
            return (value == null || value.Length <= 0);
        }
        /// <summary>
        /// Ordinal, case-sensitive equality in which two nulls count as equal; a null first against
        /// a non-null second gives false without calling Equals.
        /// </summary>
        public static bool T(string first,
        string second) {
            if (first == null) { return (second == null); }
            return first.Equals(second);
        }
        /// <summary>
        /// Case-insensitive compare with no culture, so x passes the work to Pb.fq.
        /// </summary>
        public static bool l(string first,
        string second) {
            return x(first, second, null);
        }
        /// <summary>
        /// Case-insensitive compare under invariant-culture rules.
        /// </summary>
        public static bool U(string first,
        string second) {
            return x(first, second, invariantCulture);
        }
        /// <summary>
        /// Nulls are settled first: if either side is null, the result is true only when both are
        /// null. Otherwise a culture uses CompareInfo.Compare with IgnoreCase, where 0 means equal,
        /// and a null culture uses Pb.fq.
        /// </summary>
        public static bool x(string first,
        string second,
        System.Globalization.CultureInfo culture) {
            if ((first == null) || (second == null)) {
                return (first == second);
            }
            if (culture == null) {
                return Pb.fq(first, second);
            } else return culture.CompareInfo.Compare(
        	  first, second, System.Globalization.CompareOptions.IgnoreCase)==0;
        }
        /// <summary>
        /// Null passes through as null instead of throwing.
        /// </summary>
        public static string j(string text) {
            if (text != null) {
                return text.ToLower(invariantCulture);
            }
            return null;
        }
        /// <summary>
        /// Convert.ToInt32 gives 0 for null and throws for text that is not numeric or is outside
        /// the Int32 range.
        /// </summary>
        public static int v(string text) {
            return System.Convert.ToInt32(text);
        }
        public static string P(int number) {
            return number.ToString();
        }   
        /// <summary>
        /// The name is upper-cased first, so "dt" gives 5. Exact names are tried before the prefix
        /// test, so "ID" gives 1, while "N", "N0" or "N2" all give 4. An unknown name gives 0, and
        /// null throws at ToUpper.
        /// </summary>
        public static int b(string typeName) {
            typeName = typeName.ToUpper();
            if (typeName.Equals("DT")) {
                return 5;
            } else if (typeName.Equals("TM")) {
                return 6;
            } else if (typeName.Equals("R")) {
                return 7;
            } else if (typeName.Equals("ID")) {
                return 1;
            } else if (typeName.Equals("AN")) {
                return 3;
            } else if (typeName.Equals("A")) {
                return 2;
            } else if (typeName.Equals("B")) {
                return 8;
            } else if (typeName.StartsWith("N")) {
                return 4;
            }
            return 0;
        }
        /// <summary>
        /// Reverses b, but code 4 always gives "N" with no suffix, 9 gives "Composite" (which b
        /// never returns), and codes outside 0–9 give "".
        /// </summary>
        public static string G(int type) {
            switch(type) {
                case 2: return "A";
                case 3: return "AN";
                case 1:  return "ID";
                case 4:  return "N";
                case 7:  return "R";
                case 5:  return "DT";
                case 6:  return "TM";
                case 8: 
                    return "B";
                case 0:  return "None";
                case 9:  return "Composite";
            }
            return "";
        }
        /// <summary>
        /// Normalises a hash name or OID to one canonical name, so "SHA256" and
        /// "2.16.840.1.101.3.4.2.1" both give "sha-256". Null or empty gives "", and anything else
        /// throws EdiEngineException 1099.
        /// </summary>
        public static string T(string algorithm) {
            string result=null;
            if (algorithm==null) algorithm="";
            // Lower-casing before the comparisons is what lets "SHA-1" and "Sha1" match. The
            // returned name is therefore always lowercase.
            algorithm=j(algorithm);
            if (algorithm.Equals("")) {
                result="";
            } else if (algorithm.Equals("sha1") || algorithm.Equals("sha-1") ||
                    algorithm.Equals("1.3.14.3.2.26")) {
                result="sha1";
            } else if (algorithm.Equals("md5") || algorithm.Equals("1.2.840.113549.2.5")) {
                result="md5";
            } else if (algorithm.Equals("sha-256") ||algorithm.Equals("sha256") ||
                     algorithm.Equals("2.16.840.1.101.3.4.2.1")) {
                result="sha-256";
            } else if (algorithm.Equals("sha-384") ||algorithm.Equals("sha384") ||
                     algorithm.Equals("2.16.840.1.101.3.4.2.2")) {
                result="sha-384";
            } else if (algorithm.Equals("sha-512") ||algorithm.Equals("sha512") ||
                     algorithm.Equals("2.16.840.1.101.3.4.2.3")) {
                result="sha-512";
            } else if (algorithm.Equals("sha-224") ||algorithm.Equals("sha224") ||
                     algorithm.Equals("2.16.840.1.101.3.4.2.4")) {
                result="sha-224";
            } else {
                throw new EdiEngineException(1099,
                            "Unsupported hash algorithm.");
            }
            return result;
        }
        /// <summary>
        /// Each separator closes one part, including an empty part between two adjacent separators.
        /// A trailing separator adds no final empty part, because start then equals length. For
        /// example, "a||b|" has separators at 1, 2 and 4, so the loop adds three parts and nothing
        /// is added afterwards. Empty text gives an empty array; null throws.
        /// </summary>
        public static string [] x(string text,
        char separator) {
            string []empty=new string[0];
            int length = text.Length;
            if (length <= 0) { return empty; } 
            System.Collections.ArrayList parts =
                new System.Collections.ArrayList();
            int start = 0;
            for (int index = 0; index < length; ++index) {
                char ch = text[index];
                if (ch == separator) {
                    parts.Add(Pb.W(text, start, index));
                    start = index + 1;
                }
            }
            if (start < length) {
                parts.Add(Pb.W(text, start, length));
            }
            return (string [])parts.ToArray(typeof(string));
        }
        /// <summary>
        /// Adds a leading zero only to one-character results, so ("X", 5) gives "X05", while 12
        /// gives "X12" and -3 gives "X-3".
        /// </summary>
        public static string C(string prefix, int number) {
            string suffix=P(number);
            if(suffix.Length==1) suffix='0'+suffix;
            return prefix+suffix;
        }
        /// <summary>
        /// Accepts ASCII digits only, unlike wb, which accepts any Unicode decimal digit.
        /// </summary>
        public static bool l(char ch) {
            return (ch >= '0' && ch <= '9');
        }
        /// <summary>
        /// Empty text returns true because the loop never runs; null throws.
        /// </summary>
        public static bool d(string text) {
            for (int index = 0; index < text.Length; ++index) {
                if (!l(text[index])) { return false; }
            }
            return true;
        }
        public static bool K(char ch) {
            return char.IsWhiteSpace(ch);
        }
        /// <summary>
        /// Keeps one counter per name in the table, read and written back through wx.M. With
        /// appendCount, the count is incremented and appended directly, giving "X1", then "X2".
        /// Without it, the first call returns the bare name and stores 2, and later calls give
        /// "X_2", "X_3" and so on. Both modes share the same counter entry.
        /// </summary>
        public static string e(System.Collections.Hashtable counters,
        string name,
        bool appendCount) {
            int count = 0;
            string result = name;
            Object stored=wx.M(counters, name);
            if(stored!=null) count=(int)stored;
            if (appendCount == true) {
                count++;
                result = name + count;
            } else {
                if (count != 0) {
                    result = name + "_" + count;
                } else {
                    count = 1;
                }
                count++;
            }
            stored=count;
            wx.M(counters, name, stored);
            return result;
        }
        /// <summary>
        /// Converts to text and left-pads, so (7, '0', 3) gives "007".
        /// </summary>
        public static string C(int number, char pad, int width) {
            return w(""+number, pad, width);
        }
        /// <summary>
        /// Text already at or beyond the width is returned unchanged, never truncated.
        /// </summary>
        public static string w(string text, char pad, int width) {
            int length = text.Length;
            if(length>=width) return text;
            string padding="";
            for (int index = 0; index < width - length; ++index) {
                padding+=pad;
            }
            return padding+text;
        }
        /// <summary>
        /// Pads to two digits with '0', so ("X", 5) gives "X05" and ("X", 123) gives "X123".
        /// </summary>
        public static string e(string prefix, int number) {
            return prefix+C(number , '0', 2);
        }
        public static string o(string text) {
            return r(text, '_');
        }
        /// <summary>
        /// Null or empty gives "". The first character is kept as it is, but the prefix goes before
        /// it unless it is a letter or '_', so "9abc" with '_' gives "_9abc". Later characters
        /// other than letters, digits, '-', '_' and '.' become '_', so "a b/c" gives "a_b_c".
        /// </summary>
        public static string r(string text,
        char prefix) {
            if (w(text)) { return ""; }
            System.Text.StringBuilder builder= new System.Text.StringBuilder();
            char ch = text[0];
            if (ch != '_' && !wP(ch)) {
                builder.Append(prefix);
            }
            builder.Append(ch);
            int length = text.Length;
            for (int index = 1; index < length; ++index) {
                ch = text[index];
                if (wP(ch) || wb(ch) || ch == '-' || ch == '_'
                || ch == '.') {
                    builder.Append(ch);
                } else {
                    builder.Append('_');
                }
            }
            return builder.ToString();
        }    
        /// <summary>
        /// Any exception, including one from null text, gives false. The null provider means the
        /// current culture formats the parse.
        /// </summary>
        public static bool S(string text,
        string format) {
            try {
                System.DateTime.ParseExact(text, format, null);
                return true;
            } catch (System.Exception) {
                return false;
            }
        }
        /// <summary>
        /// These factories only build exceptions, and callers must throw them. Codes: 1004 for an
        /// undefined segment, 1010 and 1044 carry a given message, 1011 for a missing element,
        /// component or value, and 1020 for a composite mismatch in either direction.
        /// </summary>
        public static EdiEngineException wX(string tag) {
            return new EdiEngineException(1004,
            "The segment with tag "+tag+" is not defined in the specified schema.");
        }
        public static EdiEngineException ww(string message) {
            return new EdiEngineException(1010, message);
        }
        public static EdiEngineException K(string tag, int position) {
            return new EdiEngineException(1011, "Segment "+tag
            +" does not have an element at position "+position);
        }
       public static EdiEngineException m(string tag, int position) {
            return new EdiEngineException(1020, "Element at position "
            +position+" in segment "+tag+" is a composite structure.");
        }
        public static EdiEngineException F(string tag, int position) {
            return new EdiEngineException(1020, "Element at position "
            +position+" in segment "+tag+" is not a composite structure.");
        }   
        public static EdiEngineException TD(string element, int position) {
            return new EdiEngineException(1011, "Element "+element
            +" does not have a component at position "+position);
        }
        public static EdiEngineException TT(string tag, string field) {
            return new EdiEngineException(1011, "Segment "+tag
            +" does not have a value for field "+field);
        }       
        public static EdiEngineException wj(string message) {
            return new EdiEngineException(1044, message);
        }
        public static bool wv(string path) {
            return (new FilePath(path)).v();
        }
        /// <summary>
        /// Unicode letter test used by r for the identifier rules.
        /// </summary>
        public static bool wP(char ch) {
            return (char.IsLetter(ch));
        }
        public static bool wb(char ch) {
            return (char.IsDigit(ch));
        }
        /// <summary>
        /// Never returns. IO errors become EdiEngineException 1000, and everything else becomes EdiEngineException 1099.
        /// </summary>
        public static EdiEngineException wf(System.Exception error) {
            // FileNotFoundException and other IOException subclasses also match this test and get
            // code 1000. The original error is kept as the inner exception in both cases.
            if (error is System.IO.IOException) {
                throw new EdiEngineException((System.Exception) error, 1000, error.Message);
            }
            throw new EdiEngineException((System.Exception) error, 1099, error.Message);
        }
        /// <summary>
        /// The header is written only when writeHeader is true. After that, input is copied when it
        /// is given, otherwise data is written. Any failure becomes code 1000 with the text from
        /// EdiEngineException.G. EV is called on both streams in finally, even on success, and
        /// IOExceptions raised there are ignored.
        /// </summary>
        public static void b(byte[] header, bool writeHeader, EngineStream input, byte[] data,
        string path) {
            FileOutputStream output = null;
            try {
                FilePath file=new FilePath(path);
                output = new FileOutputStream(file);
                if (writeHeader == true) {
                    output.cz(header);
                }
                if(input!=null) {
                    byte[] buffer = new byte[4096];
                    int read;
                    // Copies in 4096-byte chunks until k reports zero or fewer bytes read.
                    while ((read = input.k(buffer, 0, buffer.Length)) > 0) {
                        output.Q(buffer, 0, read);
                    }
                } else {
                    output.cz(data);
                }
            } catch (System.Exception error) {
                throw new EdiEngineException(1000, EdiEngineException.G(error));
            } finally {
                try {
                    if (input != null) {
                        input.EV();
                    }
                } catch (System.IO.IOException) { }
                try {
                    if (output != null) {
                        output.EV();
                    }
                } catch (System.IO.IOException) { }
            }
        }
        /// <summary>
        /// Writes, in order: the headers and uO.a (skipped when Pb.Dp reports the headers empty),
        /// then a "Content-Length: N" line from body.Length, then uO.x, then the body only when it
        /// has bytes. A 12-byte body gives "Content-Length: 12".
        /// </summary>
        public static void F(string headers, byte[] body, string path) {
            EngineStream output = null;
            try {
                output = new FileOutputStream(path);
                if (!Pb.Dp(headers)) {
                    output.cz(Pb.Dy(headers));
                    output.cz(uO.a);
                }
                output.cz(Pb.Dy("Content-Length: " + body.Length));
                output.cz(uO.x);
                if (body.Length > 0) {
                    output.cz(body);
                }
            } catch (System.IO.FileNotFoundException error) {
                throw new EdiEngineException((System.Exception) error);
            } catch (System.IO.IOException error) {
                throw new EdiEngineException((System.Exception) error);
            } finally {
                if (output != null) {
                    try {
                        output.EV();
                    } catch (System.IO.IOException) { }
                }
            }
        }
    }
    /// <summary>
    /// INTERNAL CLASS.
    /// </summary>
    internal class IuE : uK {
        /// <summary>
        /// States: 0 collects the tag, 1 collects a plain element value, 2 collects composite
        /// components, and 3 collects the parts that follow a delimiter matched by XX.
        /// </summary>
        protected internal const int StateSegmentStart = 0;
        protected internal const int StateElementStart = 1;
        protected internal const int StateFieldStart = 2;
        protected internal const int StateQualifierStart = 3;
        /// <summary>
        /// state, escaped and buffer together mark the parse position. SetState clears escaped and
        /// buffer on every transition that goes through it.
        /// </summary>
        private int state;
        /// <summary>
        /// segment is the one being built and becomes null on reset. lastSegment survives resets,
        /// so K can return it after pY.
        /// </summary>
        private EdiSegment segment;
        private EdiSegment lastSegment;
        private bool escaped;
        private EdifactSegment schema;
        private IvO handler;
        private TextBuilder buffer = new TextBuilder();
        private EdiDelimiters delimiters = new EdiDelimiters();
        private IlC factory = new IlC();
        /// <summary>
        /// F already resets the state, segment and schema through m. The lines below also clear
        /// escaped, lastSegment and handler.
        /// </summary>
        public IuE() {
            this.F();
            state = StateSegmentStart;
            escaped = false;
            segment = null;
            lastSegment = null;
            schema = null;
            handler = null;
        }
        /// <summary>
        /// Attaching a handler also throws away any segment in progress without delivering it. The
        /// delimiters are left as they were.
        /// </summary>
        public void e(IvO value) {
            this.F();
            handler = value;
            segment = null;
            lastSegment = null;
            schema = null;
        }
        public void r(EdiDelimiters value) {
            // The values are loaded into the parser's own EdiDelimiters through cc, not held as
            // the caller's object.
            delimiters.cc(value);
        }
        /// <summary>
        /// The schema is applied in pN to the next segment started. m clears it, so it must be set
        /// again after every reset, as IuC.QM does by calling m, then r, then pO.
        /// </summary>
        public virtual void pO(EdifactSegment value) {
            schema = value;
        }
        public EdiSegment K() {
            return lastSegment;
        }
        /// <summary>
        /// Returns to tag reading and drops the segment in progress and the schema. lastSegment,
        /// handler and delimiters are kept.
        /// </summary>
        public void m() {
            SetState(StateSegmentStart);
            segment = null;
            schema = null;
        }
        public void F() {
            this.m();
        }
        /// <summary>
        /// Delivers the segment in progress through Qr and then resets. It does nothing if no tag
        /// has finished yet. Text still in the buffer is not stored as an element here; Iuu.pY
        /// feeds a character through pQ first.
        /// </summary>
        public virtual void pY() {
            if (segment != null) {
                Qr(segment);
                this.m();
            }
        }
        /// <summary>
        /// Only feeds characters, so the caller must call pY to deliver a segment that has no
        /// terminator.
        /// </summary>
        public void C(string text) {
            for (int index = 0; index < text.Length; ++index) {
                A(text[index]);
            }
        }
        /// <summary>
        /// The character after the y() escape is appended literally, in any state, and skips every
        /// delimiter and terminator check; the escape character itself is not stored. Otherwise the
        /// state handler runs first, so that pN has created the segment before the element
        /// bookkeeping below uses it.
        /// </summary>
        public void A(char c) { 
            int previousState = state;
            if (escaped == true) {
                buffer.hg(c);
                escaped = false;
            } else {
                if (c == delimiters.y()) {
                    escaped = true;
                } else {
                    switch (state) {
                        case StateSegmentStart:
                            pk(c);
                            break;
                        case StateElementStart:
                            pQ(c);
                            break;
                        case StateFieldStart:
                            ParseField(c);
                            break;
                        case StateQualifierStart:
                            ParseQualifier(c);
                            break;
                        default:
                            break;
                    }
                    // A new element slot is added when the tag has just ended (state 0 to 1) or on
                    // an i() or H() delimiter, and d() runs on an S() delimiter. No bookkeeping
                    // happens while segment is still null during tag reading.
                    if (segment != null) {
                        if ((previousState == StateSegmentStart 
                        && state == StateElementStart) 
                        || c == delimiters.i() || c == delimiters.H()) {
                            segment.Qa(new Ivm());
                        } else if (c == delimiters.S()) {
                            segment.d();
                        }
                    }
                    // The terminator test runs after dispatch, so the state handler has already
                    // seen the character. A value still buffered in element state is stored
                    // through x before the segment is delivered and the parser reset.
                    if (pg(c)) {
                        if (segment != null) {
                            if (state == StateElementStart && buffer.U() > 0) {
                                x(c);
                            }
                            Qr(segment);
                        }
                        this.m();
                    }
                }
            }
        }
        /// <summary>
        /// Collects characters until '&gt;' and then asks the reader to parse what has been
        /// collected. If the result is incomplete, the buffer is reset. If the reader reports an
        /// error, EdiEngineException 1099 is thrown.
        /// </summary>
        public void r(char c,
        Iuv reader) {
            buffer.hg(c);
            if (c == '>') {
                // One-element arrays act as out parameters for reader.b.
                bool[] incomplete = new bool[1];
                string[] errors = new string[1];
                EdiSegment parsed = reader.b(buffer.H(), incomplete, errors);
                if (parsed != null) {
                    segment = parsed;
                    Qr(segment);
                    this.m();
                } else if (incomplete[0] == true) {
                    buffer.H(0);
                } else if (errors[0] != null && errors[0].Length > 0) {
                    throw new EdiEngineException(1099, errors[0]);
                }
            }
        }
        /// <summary>
        /// Segment-end test on the delimiters; Iuu replaces it with a length test when a segment
        /// length is known.
        /// </summary>
        protected internal virtual bool pg(char c) {
            return delimiters.v(c);
        }
        /// <summary>
        /// Tag-end test; Iuu returns false so that tags end by count instead.
        /// </summary>
        protected internal virtual bool ph(char c) {
           return delimiters.H(c);
        }
        protected internal virtual void pk(char c) {
            // Whitespace while reading a tag is skipped, so spaces and line breaks between
            // segments are ignored. H() is exempt because it may itself be whitespace and still
            // has to reach the tag-end test.
            if (Iul.K(c) && c != delimiters.H()) {
                return;
            }
            if (ph(c)) {
                pN();
                return;
            }
            // A leading CR or LF is never stored as the first character of a tag.
            if (buffer.U() == 0 && (c == '\r' || c == '\n')) {
                return;
            }
            buffer.hg(c);
        }
        /// <summary>
        /// The tag must be read from the buffer before SetState empties it. The handler hears the
        /// tag through QC before the schema is applied to the segment.
        /// </summary>
        protected internal virtual void pN() {
            segment = factory.x();
            segment.QN(buffer.H());
            QC(segment.T());
            if (schema != null) {
                segment.QY(schema);
            }
            SetState(StateElementStart);
        }
        /// <summary>
        /// A composite delimiter (XT) or an element delimiter (H) ends the current element through
        /// x; other characters accumulate.
        /// </summary>
        protected internal virtual void pQ(char c) {
            if (delimiters.XT(c) || delimiters.H(c)) {
                x(c);
            } else {
                buffer.hg(c);
            }
        }
        /// <summary>
        /// Looks up the schema definition for the last element slot (index i() - 1). An XT
        /// delimiter forces composite handling; otherwise the definition decides, and with no
        /// definition the value is plain. On the composite path, state is set directly rather than
        /// through SetState, so the buffered text survives and ParseField stores it as the first
        /// component.
        /// </summary>
        protected internal void x(char c) {
            bool composite = false;
            IvA definition = segment.QW(segment.i() - 1);
            if (delimiters.XT(c)) {
                composite = true;
            } else if (definition != null) {
                composite = definition.H();
            }
            Ivm element = segment.j();
            element.y(definition);
            if (composite == true) {
                state = StateFieldStart;
                ParseField(c);
            } else {
                element.T(buffer.H());
                SetState(StateElementStart);
            }
        }
        /// <summary>
        /// Accessors for subclasses: buffer length, buffer text, current state and current schema.
        /// </summary>
        protected internal int H() {
            return buffer.U();
        }
        protected internal string P() {
            return buffer.H();
        }
        protected internal int C() {
            return state;
        }
        protected internal EdifactSegment G() {
            return schema;
        }
        /// <summary>
        /// Lets the handler react to the current tag through Ek and then reapplies the schema if
        /// one is set. Nothing happens without a handler; a segment must already exist.
        /// </summary>
        protected internal void H(EdiStandardHandler value) { 
            if (handler != null) {
                handler.Ek(value, segment.T());
                 if (schema != null) {
                    segment.QY(schema);
                 }
            }
        }
        /// <summary>
        /// On any n() delimiter, the buffered text becomes a new component. If c also matches XX,
        /// that component is set to "" and the same buffered text, not yet cleared, goes on to
        /// ParseQualifier. An H() delimiter ends the element through pc and returns to element
        /// state; any other delimiter starts the next component.
        /// </summary>
        private void ParseField(char c) {
            if (delimiters.n(c)) {
                Ivg field = new Ivg();
                field.K(buffer.H());
                segment.Qz(field);
                if (delimiters.XX(c)) {
                    field.K("");
                    ParseQualifier(c);
                } else if (delimiters.H(c)) {
                    segment.pc(delimiters);
                    SetState(StateElementStart);
                } else {
                    SetState(StateFieldStart);
                }
            } else {
                buffer.hg(c);
            }
        }
        /// <summary>
        /// The buffered text is stored through ps. If c matches r(), an H() delimiter ends the
        /// element through pc, and any other delimiter calls pE and goes back to component state.
        /// Delimiters that do not match r() keep the parser in qualifier state with an empty
        /// buffer.
        /// </summary>
        private void ParseQualifier(char c) {
            if (delimiters.n(c)) {
                Ivg field = new Ivg();
                field.K(buffer.H());
                segment.ps(field);
                if (delimiters.r(c)) {
                    if (delimiters.H(c)) {
                        segment.pc(delimiters);
                        SetState(StateElementStart);
                    } else {
                        segment.pE(delimiters);
                        SetState(StateFieldStart);
                    }
                } else {
                    SetState(StateQualifierStart);
                }
            } else {
                buffer.hg(c);
            }
        }
        /// <summary>
        /// This is where transitions reset escaped and the buffer. Callers must save the buffered
        /// text first, as pN, x and ParseField do, or it is lost.
        /// </summary>
        private void SetState(int value) {
            state=value;
            escaped = false;
            buffer.H(0);
        }
        /// <summary>
        /// lastSegment is set before the handler calls, so K works even with no handler attached.
        /// QV is always called before QQ.
        /// </summary>
        protected internal void Qr(EdiSegment value) {
            lastSegment = value;
            if (handler != null) {
                handler.QV(value);
                handler.QQ(value);
            }
        }
        protected internal void QC(string tag) {
            if (handler != null) {
                handler.Qp(tag);
            }
        }
    }
    /// <summary>
    /// INTERNAL CLASS.
    /// </summary>
    internal sealed class Iuu : IuE {
        /// <summary>
        /// tagLength is fixed from owner.pL(). A segmentLength of -1 means no fixed length, so the
        /// delimiter rules apply.
        /// </summary>
        private int tagLength;
        private int segmentLength;
        private EdiStandardHandler owner;
        public Iuu(EdiStandardHandler value) {
            owner = value;
            tagLength = owner.pL();
            segmentLength = -1;
        }
        /// <summary>
        /// The length comes from the schema's v(); a null schema leaves the previous length in
        /// place. pN sets it back to -1 whenever a tag completes.
        /// </summary>
        public override void pO(EdifactSegment value) {
            base.pO(value);
            if (value != null) {
                segmentLength = value.v();
            }
        }
        /// <summary>
        /// A value still buffered in element state is pushed through pQ with '\n', the same path as
        /// an input character, before the base flush.
        /// </summary>
        public override void pY() {
            if (C() == StateElementStart
            && H() > 0) {
                    pQ('\n');
            }
            base.pY();
        }
        /// <summary>
        /// With a known length, the segment ends when the buffer holds exactly that many
        /// characters, whatever c is. The buffer holds only the text since the last state change.
        /// </summary>
        protected internal override bool pg(char c) {
            if (segmentLength > 0) {
                return H() == segmentLength;
            } else {
                return base.pg(c);
            }
        }
        /// <summary>
        /// Tags never end on a delimiter here; pk ends them by count.
        /// </summary>
        protected internal override bool ph(char c) {
            return false;
        }
        /// <summary>
        /// The tag ends once tagLength characters are stored, so with a length of 3 the third
        /// character ends it. Skipped whitespace does not count toward the length.
        /// </summary>
        protected internal override void pk(char c) {
            base.pk(c);
            if (H() == tagLength) {
                pN();
            }
        }
        protected internal override void pN() {
            segmentLength = -1;
            base.pN();
        }
        /// <summary>
        /// When no schema is set yet and exactly two characters are buffered, those two characters
        /// go to owner.QL. H(owner) then lets the owner react to the tag and reapplies any schema.
        /// </summary>
        protected internal override void pQ(char c) {
            base.pQ(c);
            if (owner != null && G() == null
             && H() == 2) {
                owner.QL(P());
                H(owner);
            }
        }
    }
    /// <summary>
    /// INTERNAL CLASS.
    /// </summary>
    internal sealed class IuJ : EngineStream {
        /// <summary>
        /// HashAlgorithm.Create returns null for a name it does not recognise.
        /// </summary>
        internal IuJ(string algorithm,
        EngineStream inner)
        : this(HashAlgorithm.Create(algorithm), inner) {
        }
        /// <summary>
        /// finished makes sure the final block is processed only once, whether S or EV reaches it
        /// first.
        /// </summary>
        private HashAlgorithm hash = null;
        private EngineStream inner = null;
        private bool finished = false;
        internal IuJ(HashAlgorithm algorithm,
        EngineStream output) {
            hash = algorithm;
            inner = output;
        }
        /// <summary>
        /// The cast keeps only the low 8 bits of value.
        /// </summary>
        public override void cz(int value) {
            this.Q(new byte[] { (byte)value }, 0, 1);
        }
        public override void cz(byte [] data) {
            Q(data, 0, data.Length);
        }
        public override void Q(byte [] data,
        int offset,
        int count) {
            // Bytes are written onward before they are hashed, so a failed write leaves them out
            // of the hash. TransformBlock only copies its input into the output arguments, which
            // here are the same array and offset, so data is not changed.
            inner.Q(data, offset, count);
            try {
				hash.TransformBlock(data, offset, count, data, offset);
	       } catch (CryptographicException) {
	           throw new System.IO.IOException(
	           "Could not compute hash.");
	       }
        }
        private void FinishHash() {
            try {
	            // The final block uses zero bytes from uO.r. finished is set in finally, so a
	            // failed finish is not tried again.
	            hash.TransformFinalBlock(uO.r, 0, 0);
			} catch (CryptographicException) {
	           throw new EdiEngineException(
	           751,
	           "Could not compute hash.");
	       } finally {
               finished = true;
           }
        }
        /// <summary>
        /// Finishes the hash if needed, then returns the digest through CryptoFactory.y.
        /// </summary>
        public byte [] S() {
            if (!finished) {
                FinishHash();
            }
            return CryptoFactory.y(hash);
        }
        public override void EX() { 
            inner.EX();
        }
        /// <summary>
        /// EX is called on the inner stream before EV, then the hash is finished, so S after this
        /// call gives the digest of everything written.
        /// </summary>
        public override void EV() { 
            inner.EX();
            inner.EV();
            if (!finished) {
                FinishHash();
            }
        }
    }
    /// <summary>
    /// INTERNAL CLASS.
    /// </summary>
    internal sealed class IuC : EdiStandardHandler {
        /// <summary>
        /// This handler's own parser has no IvO attached, so Qr only records each segment for K. QM
        /// is its only user.
        /// </summary>
        private IuE parser = new IuE();
        /// <summary>
        /// The six schemas are built once in the constructor. QW and the attach methods below hand
        /// out these same instances.
        /// </summary>
        private EdifactSegment fileHeader = new EdifactSegment();
        private EdifactSegment batchHeader = new EdifactSegment();
        private EdifactSegment messageHeader = new EdifactSegment();
        private EdifactSegment txeTrailer = new EdifactSegment();
        private EdifactSegment batchTrailer = new EdifactSegment();
        private EdifactSegment fileTrailer = new EdifactSegment();
        /// <summary>
        /// Holds the tag of the first header that QM sees after a pk reset; pV reads it.
        /// </summary>
        private string firstTag = "";
        public IuC() {
            InitTags();
            InitSchemas();
        }
        public override int pg() {
            return 5;
        }
        /// <summary>
        /// Defaults are '\r' for segments, with '|', '^', '~', '\\' and '&amp;' set through P, C,
        /// b, T and m. QM sets the same five from positions 3 to 7 of a header line, so
        /// "MSH|^~\&amp;" gives these same values.
        /// </summary>
        public override void QN(EdiDelimiters delimiters) {
            delimiters.S('\r');
            delimiters.P('|');
            delimiters.C('^');
            delimiters.b('~');
            delimiters.T('\\');
            delimiters.m('&');
        }
        /// <summary>
        /// Also resets the parser and firstTag, so the first header of the next input sets pV
        /// again.
        /// </summary>
        public override void pk() {
            base.pk();
            parser.F();
            firstTag = "";
        }
        
        /// <summary>
        /// Returns the value at index 10 only when the segment has more than 10 elements, so the
        /// index exists; otherwise "".
        /// </summary>
        public override string Qf(EdiSegment segment) {
            if (segment.i() > 10) {
                return segment.QM(10);
            }
            return "";
        }
        public override string QJ(EdiSegment segment) {
            if (segment.i() > 10) {
                return segment.QM(10);
            }
            return "";
        }
        public override string Qu(EdiSegment segment) {
            return segment.QM(9);
        }
        public override string pc(EdiSegment segment) {
            return "";
        }
        /// <summary>
        /// Index 8 is MSH.9, the MSG composite, in the schema below. Components "X" and "Y" give
        /// "X_Y", a single component gives "X", and none gives "".
        /// </summary>
        public override string QB(EdiSegment segment) {
            Ivm element=segment.Qu(8);
            string result="";
            if(element.Qr() > 0) {
                result=element.F(0);
                if(element.Qr() > 1) {
                    result+="_"+element.F(1);
                }
            }
            return result;
        }
        /// <summary>
        /// Only MSH is checked, and it needs at least 12 elements so that index 11 (MSH.12, Version
        /// ID) exists. That element's first component, or its whole value when it has no
        /// components, goes to QL.
        /// </summary>
        public override void QD(EdiSegment segment) {
            if ("MSH".Equals(segment.T())) {
                if (segment.i() < 12) {
                    throw new EdiEngineException(1102,
                    "Invalid segment: Missing elements in MSH or MSH too short.");
                }
                Ivm element = segment.Qu(11);
                if (element.Qr() > 0) {
                    QL(element.F(0));
                } else {
                    QL(element.A());
                }
            }
        }
        public override bool pQ() {
            return false;
        }
        /// <summary>
        /// True only when the first header after a reset was FHS.
        /// </summary>
        public override bool pV() {
            return "FHS".Equals(firstTag);
        }
        public override bool pR() {
            return false;
        }
        /// <summary>
        /// Any segment with at least one element qualifies.
        /// </summary>
        public override bool pE(EdiSegment segment) {
            return (segment.i() > 0);
        }
        public override bool pt() {
            return false;
        }
        protected internal override void QI(EdiDelimiters delimiters) {
            // Forces '\r' as the segment terminator before the base setup runs.
            delimiters.S('\r');
            base.QI(delimiters);
        }
        /// <summary>
        /// Only FHS, BHS and MSH lines are accepted, and at least 10 characters are needed so that
        /// positions 3 to 7 and the text after them exist.
        /// </summary>
        public override EdiSegment QM(string text) {
            if (!text.StartsWith("FHS") && !text.StartsWith("BHS")
              && !text.StartsWith("MSH")) {
                throw new EdiEngineException(1003, 
                "Did not find MSH segment.");
            }
            if (text.Length < 10) {
                throw new EdiEngineException(1102,
                "Invalid segment: Missing elements in MSH or MSH too short.");
            }
            EdiDelimiters delimiters = new EdiDelimiters();
            // Starts from j(), then takes the five delimiters from positions 3 to 7 of the line;
            // "MSH|^~\&..." gives '|', '^', '~', '\\' and '&'.
            delimiters.cc(j());
            delimiters.S('\r');
            delimiters.P(text[3]);
            delimiters.C(text[4]);
            delimiters.b(text[5]);
            delimiters.T(text[6]);
            delimiters.m(text[7]);
            String tag=Pb.W(text, 0, 3);
            if(firstTag.Length <= 0) {
                firstTag=tag;
            }
            // The order matters: m clears the old schema, so delimiters and the schema for this
            // tag are set after it.
            parser.m();
            parser.r(delimiters);
            parser.pO(QW(tag));
            // The line is rebuilt as the tag, two i() characters and the text from index 8 on, so
            // the delimiter characters at 3 to 7 are never parsed as data. The first two elements
            // are filled in after the flush.
            tag+=delimiters.i();
            tag+=delimiters.i();
            tag+=Pb.fE(text, 8);
            parser.C(tag);
            // The line has no terminator, so pY delivers it, and K then returns it.
            parser.pY();
            QI(delimiters);
            EdiSegment segment = parser.K();
            Ivm element = segment.Qu(0);
            element.T(""+delimiters.i());
            element = segment.Qu(1);
            // Element 1 gets the four characters from b, S, y and l, matching the fixed
            // 4-character second element in the schemas below.
            String encoding=""+delimiters.b()+delimiters.S()+delimiters.y()+delimiters.l();
            element.T(encoding);
            return segment;
        }
        /// <summary>
        /// Tags other than the six give null, so the parser applies no schema and decides
        /// composites from delimiters alone.
        /// </summary>
        public override EdifactSegment QW(string tag) {
            if ("FHS".Equals(tag)) {
                return fileHeader;
            } else if ("BHS".Equals(tag)) {
                return batchHeader;
            } else if ("MSH".Equals(tag)) {
                return messageHeader;
            } else if ("TXE".Equals(tag)) {
                return txeTrailer;
            } else if ("BTS".Equals(tag)) {
                return batchTrailer;
            } else if ("FTS".Equals(tag)) {
                return fileTrailer;
            } else {
                return null;
            }
        }
        public override string ph() {
            return "";
        }
        /// <summary>
        /// Qa, Qz, cB and cg attach the shared schema with QL, while cJ and cf use QY. cB also
        /// passes the transaction to the shared MSH schema through Qu.
        /// </summary>
        public override void Qa(EdiSegment segment) {
            segment.QL(fileHeader);
        }
        public override void Qz(EdiSegment segment) {
            segment.QL(batchHeader);
        }
        public override void cB(EdifactMessageDescriptor transaction,
        String name,
        EdiSegment segment) {
            segment.QL(messageHeader);
            messageHeader.Qu(transaction);
        }
        public override void cg(EdifactMessageDescriptor transaction,
        EdiSegment header,
        EdiSegment segment,
        int count) {
            segment.QL(txeTrailer);
        }
        public override void cJ(EdiSegment header,
        EdiSegment segment,
        int count) {
            segment.QY(batchTrailer);
        }
        public override void cf(EdiSegment header,
        EdiSegment segment,
        int count) {
            segment.QY(fileTrailer);
        }
        public override void ps(EdiSegment segment) {
        }
        /// <summary>
        /// The new element is the last one (index j() - 1). When m() is true, it is also passed to
        /// Iuf.P with kind 0; components use kind 1.
        /// </summary>
        private void AddElement(EdifactSegment schema, string reference, int type, int minLength, int maxLength, bool optional,
        string description) {
            schema.X(reference, type, minLength, maxLength, optional, description);
            if (m()) { Iuf.P(0, (IJO)schema.G(schema.j() - 1), description); }
        }
        private void AddComponent(Ivf composite, int type, int minLength, int maxLength, bool optional,
        string description) {
            composite.T(type, minLength, maxLength, optional, description);
            if (m()) { Iuf.P(1, (IJO)composite.w(composite.b() - 1), description); }
        }
        /// <summary>
        /// The composite is added first and fetched back as the last element, then given components
        /// according to compositeType; an unknown type gets none. The reference is set last. Type
        /// codes follow Iul.b: 1 is ID, 3 is AN, 4 is N and 6 is TM.
        /// </summary>
        private void AddComposite(EdifactSegment schema, string reference, bool optional, string description, string compositeType) {
            schema.x(compositeType, optional, description);
            Ivf composite = schema.P(schema.j() - 1);
            if (Iul.T(compositeType, "HD")) {
                AddComponent(composite, 3, 1, 20, false, "Namespace ID");
                AddComponent(composite, 3, 1, 199, true, "Universal ID");
                AddComponent(composite, 3, 1, 6, true,
                    "Universal ID Type");
            } else if (Iul.T(compositeType, "TS")) {
                AddComponent(composite, 6, 1, 24, false, "Time");
                AddComponent(composite, 1, 1, 1, true, "Degree Of Precision");
            } else if (Iul.T(compositeType, "MSG")) {
                AddComponent(composite, 1, 1, 3, false, "Message Code");
                AddComponent(composite, 1, 0, 3, false, "Trigger Event");
                AddComponent(composite, 1, 1, 7, true, "Message Structure");
            } else if (Iul.T(compositeType, "PT")) {
                AddComponent(composite, 1, 1, 3, false, "Processing Id");
                AddComponent(composite, 1, 1, 3, true, "Processing Mode");
            } else if (Iul.T(compositeType, "VID")) {
                AddComponent(composite, 1, 1, 8, false, "Version ID");
            } else if (Iul.T(compositeType, "CDE")) {
                AddComponent(composite, 1, 1, 20, false, "Identifier");
                AddComponent(composite, 1, 1, 199, true, "Text");
                AddComponent(composite, 1, 1, 20, true, "Name Of Coding System");
                AddComponent(composite, 1, 1, 20, true, "Alternate Identifier");
                AddComponent(composite, 1, 1, 199, true, "Alternate Text");
                AddComponent(composite, 1, 1, 20, true,
                    "Name Of Alternate Coding System\n");
            }
            composite.b(reference);
        }
        private void InitTags() {
        	// Sets the inherited p to the six tags that QW recognises.
        	p=new string[]{"FHS", "BHS", "MSH", "TXE", "BTS", "FTS"};
        }
        /// <summary>
        /// Each schema gets o() before any element is defined.
        /// </summary>
        private void InitSchemas() {
            fileHeader.o();
            batchHeader.o();
            messageHeader.o();
            txeTrailer.o();
            batchTrailer.o();
            fileTrailer.o();
            DefineSegment("FHS", fileHeader);
            DefineSegment("BHS", batchHeader);
            DefineSegment("MSH", messageHeader);
            DefineSegment("TXE", txeTrailer);
            DefineSegment("BTS", batchTrailer);
            DefineSegment("FTS", fileTrailer);
        }
        /// <summary>
        /// Element order defines the indexes used above: MSH.1 is index 0, MSH.9 is index 8 (used
        /// by QB) and MSH.12 is index 11 (used by QD). The FHS, BHS and MSH lists start with a
        /// 1-character field separator and a 4-character encoding element, matching what QM writes
        /// into indexes 0 and 1.
        /// </summary>
        private void DefineSegment(string tag, EdifactSegment schema) {
            schema.QI(tag);
            schema.F(tag);
            if (Iul.T(tag, "FHS")) {
                AddElement(schema, "FHS.1", 3, 1, 1, false, "File Field Separator");
                AddElement(schema, "FHS.2", 1, 4, 4, false, "File Encoding Characters");
                AddComposite(schema, "FHS.3", true, "File Sending Application", "HD");
                AddComposite(schema, "FHS.4", true, "File Sending Facility", "HD");
                AddComposite(schema, "FHS.5", true, "File Receiving Application", "HD");
                AddComposite(schema, "FHS.6", true, "File Receiving Facility", "HD");
                AddElement(schema, "FHS.7", 6, 1, 24, true, "File Creation Date/Time");
                AddElement(schema, "FHS.8", 1, 0, 40, true, "File Security");
                AddElement(schema, "FHS.9", 1, 0, 20, true, "File Name/ID");
                AddElement(schema, "FHS.10", 1, 0, 80, true, "File Header Comment");
                AddElement(schema, "FHS.11", 1, 0, 20, true, "File Control ID");
                AddElement(schema, "FHS.12", 1, 0, 20, true, "Reference File Control ID");
                AddComposite(schema, "FHS.13", true,
                    "File Sending Network Address", "HD");
                AddComposite(schema, "FHS.14", true,
                    "File Receiving Network Address", "HD");
            } else if (Iul.T(tag, "BHS")) {
                AddElement(schema, "BHS.1", 3, 1, 1, false, "Batch Field Separator");
                AddElement(schema, "BHS.2", 1, 4, 4, false,
                                "Batch Encoding Characters");
                AddComposite(schema, "BHS.3", true,
                                "Batch Sending Application", "HD");
                AddComposite(schema, "BHS.4", true,
                                "Batch Sending Facility", "HD");
                AddComposite(schema, "BHS.5", true,
                    "Batch Receiving Application", "HD");
                AddComposite(schema, "BHS.6", true,
                    "Batch Receiving Facility", "HD");
                AddElement(schema, "BHS.7", 6, 1, 24, true,
                    "Batch Creation Date/Time");
                AddElement(schema, "BHS.8", 1, 0, 40, true, "Batch Security");
                AddElement(schema, "BHS.9", 1, 0, 20, true, "Batch Name/ID");
                AddElement(schema, "BHS.10", 1, 0, 80, true, "Batch Header Comment");
                AddElement(schema, "BHS.11", 1, 0, 20, true, "Batch Control ID");
                AddElement(schema, "BHS.12", 1, 0, 20, true,
                    "Reference Batch Control ID");
                AddComposite(schema, "BHS.13", true,
                    "Batch Sending Network Address", "HD");
                AddComposite(schema, "BHS.14", true,
                    "Batch Receiving Network Address", "HD");
            } else if (Iul.T(tag, "MSH")) {
                AddElement(schema, "MSH.1", 3, 1, 1, false, "Field Separator");
                AddElement(schema, "MSH.2", 1, 4, 4, false, "Encoding Characters");
                AddComposite(schema, "MSH.3", true, "Sending Application", "HD");
                AddComposite(schema, "MSH.4", true, "Sending Facility", "HD");
                AddComposite(schema, "MSH.5", true, "Receiving Application", "HD");
                AddComposite(schema, "MSH.6", true, "Receiving Facility", "HD");
                AddComposite(schema, "MSH.7", true, "Date/Time Of Message", "TS");
                AddElement(schema, "MSH.8", 3, 0, 40, true, "Security");
                AddComposite(schema, "MSH.9", false, "Message Type", "MSG");
                AddElement(schema, "MSH.10", 3, 0, 20, false,
                    "Message Control ID");
                AddComposite(schema, "MSH.11", false, "Processing ID", "PT");
                AddComposite(schema, "MSH.12", false, "Version ID", "VID");
                AddElement(schema, "MSH.13", 4, 0, 15, true, "Sequence Number");
                AddElement(schema, "MSH.14", 1, 0, 180, true, "Continuation Pointer");
                AddElement(schema, "MSH.15", 1, 0, 2, true,
                    "Accept Acknowledgment Type");
                AddElement(schema, "MSH.16", 1, 0, 2, true, "Application Acknowledgment Type");
                AddElement(schema, "MSH.17", 1, 0, 2, true, "Country Code");
                AddElement(schema, "MSH.18", 1, 0, 6, true, "Character Set");
                AddComposite(schema, "MSH.19", true, "Principal Language Of Message", "CDE");
            } else if (Iul.T(tag, "TXE")) {
                // TXE elements carry an empty reference, unlike the dotted references of the other
                // tags.
                AddElement(schema, "", 4, 1, 10, false,
                    "Number of Included Segments");
                AddElement(schema, "", 4, 1, 5, false,
                    "Number of Included Functional Groups");
            } else if (Iul.T(tag, "BTS")) {
                AddElement(schema, "BTS.1", 4, 1, 10, false,
                    "Batch Message Count");
                AddElement(schema, "BTS.2", 1, 1, 80, false, "Batch Comment");
                AddElement(schema, "BTS.3", 4, 1, 100, false, "Batch Totals");
            } else if (Iul.T(tag, "FTS")) {
                AddElement(schema, "FTS.1", 4, 1, 10, false,
                    "File Batch Count");
                AddElement(schema, "FTS.2", 1, 1, 80, false,
                    "File Trailer Comment");
            }
        }
    }       //The end of IuC.
}   //End ibe160C
