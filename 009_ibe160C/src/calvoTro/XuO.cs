/*
 * Parses interchange documents by feeding characters from a stream, a file path or a string, one
 * at a time, into the XtV parser. The parser calls back into this class at interchange, functional
 * group, transaction, loop and segment boundaries. Each callback records the latest segment and
 * updates the openScopes bit mask. Unless buildDom is 3, the callbacks also grow a node tree,
 * using buildNode as the insertion cursor, and they forward an event to the owner. After parsing,
 * path strings select a node in that tree (xPathNode), and the accessors read from the selected
 * node or, when no tree is built, from the last segment seen. The busy flag rejects re-entrant
 * parse calls while one is running.
 */
using System;
using System.Text;
using System.IO;

namespace calvoTro {
    internal sealed class XuO : XuV, XuL {
        /// <summary>
        /// Bit flags combined in openScopes. Start callbacks set them and end callbacks clear them.
        /// Pa and the delimiter setters test them.
        /// </summary>
        private const int InterchangeOpen = 1;
        private const int GroupOpen = 2;
        private const int TransactionOpen = 4;

        /// <summary>
        /// Node kind codes passed to nodeFactory and compared with Ri(). NodeTypeOf maps them to
        /// the separate numbering that PP reports.
        /// </summary>
        private const int NodeSegment = 1;
        private const int NodeLoop = 2;
        private const int NodeInterchange = 3;
        private const int NodeGroup = 4;
        private const int NodeTransaction = 5;
        private const int NodeRoot = 6;

        // Instance variables
        private fg encoding = new fg();
        /// <summary>
        /// Tree mode. 3 means no tree is built; 0, 1 and 2 build one and differ only in the insert
        /// modes chosen below. H clamps other values to 3.
        /// </summary>
        private int buildDom;
        /// <summary>
        /// Counts characters handed to the parser. Readers decode before counting, so this is
        /// decoded characters rather than raw input bytes.
        /// </summary>
        private long bytesParsed;
        private int openScopes;
        /// <summary>
        /// When true, SelectXPath stores the node's own F() path instead of the string the caller
        /// passed.
        /// </summary>
        private bool resolveXPathOnSet;
        private bool busy;
        private fg inputData = new fg();
        private fg inputFile = new fg();
        private fg currentXPath = new fg();
        private XtV parser;
        /// <summary>
        /// Last segment given to any callback. Accessors fall back to it only when no tree is being
        /// built.
        /// </summary>
        private Xwa currentSegment;
        /// <summary>
        /// Selected node. Relative paths in FindNode start from it.
        /// </summary>
        private XuJ xPathNode;
        /// <summary>
        /// Created lazily by the first interchange start and cleared by ResetParser.
        /// </summary>
        private XuJ rootNode;
        /// <summary>
        /// Cursor for tree building. Start callbacks descend into the new node, and end callbacks
        /// climb back to the parent of the matching node.
        /// </summary>
        private XuJ buildNode;
        private Xwf nodeFactory = new Xwf();
        /// <summary>
        /// Reused by N() so each call does not allocate a new buffer.
        /// </summary>
        private fg segmentBuffer = new fg();
        private bool useSchemaId;
        /// <summary>
        /// When set, PS reads from it in preference to inputFile and inputData.
        /// </summary>
        private pX inputStream = null;
        /// <summary>
        /// Null when the constructor argument is not an Xtp, in which case every Fire forwarding
        /// method below does nothing.
        /// </summary>
        private Xtp owner;

        /// <summary>
        /// Named property dispatch. When y.I() is true, the current value is returned as a string;
        /// otherwise the value from y is applied and "" is returned. Names not listed here go to
        /// base.z. HasXPath and PrintXML act only when y.I() is false; otherwise the chain falls
        /// through to base.z.
        /// </summary>
        protected internal override string z(VY y)  {
            if (y.O("Encoding")) {
                if (y.I()) {
                    return I();
                }
                N(y.T());
            }
            else if (y.O("CrossFieldValidationEnabled")) {
                if (y.I()) {
                    return "" + GetCrossFieldValidation();
                }
                LQ(y.G());
            }
            else if (y.O("ResolveXPathOnSet")) {
                if (y.I()) {
                    return "" + GetResolveXPathOnSet();
                }
                d(y.G());
            }
            else if (y.O("ElementDelimiter")) {
                if (y.I()) {
                    return "" + GetElementDelimiter();
                }
                // Each delimiter setter throws 1100 unless an interchange is currently open.
                SetElementDelimiter(N(y));
            }
            else if (y.O("SegmentDelimiter")) {
                if (y.I()) {
                    return "" + GetSegmentDelimiter();
                }
                SetSegmentDelimiter(N(y));
            }
            else if (y.O("ComponentDelimiter")) {
                if (y.I()) {
                    return "" + GetComponentDelimiter();
                }
                SetComponentDelimiter(N(y));
            }
            else if (y.O("ReleaseChar")) {
                if (y.I()) {
                    return "" + GetReleaseChar();
                }
                SetReleaseChar(N(y));
            }
            else if (y.O("ConvertToXML")) {
                if (y.I()) {
                    return "";
                }
                // Converts the given text using a separate translator; the parse state of this
                // object is left untouched.
                return ConvertToXml(y.w());
            }
            else if (y.O("HasXPath") && !y.I()) {
                return "" + XPathExists(y.T());
            }
            else if ((y.O("PrintXElements") || y.O("PrintXML")) && !y.I()) {
                return PV();
            }
            else if (y.O("AllowShortISA")) {
                if (y.I()) {
                    return "" + GetAllowShortIsa();
                }
                LO(y.G());
            }
            else if (y.O("AllowTrailingSeparator")) {
                if (y.I()) {
                    return "" + GetAllowTrailingSeparator();
                }
                Ld(y.G());
            }
            else if (y.O("UseSchemaId")) {
                if (y.I()) {
                    return "" + useSchemaId;
                }
                useSchemaId = y.G();
            }
            else {
                return base.z(y);
            }
            return "";
        }

        /// <summary>
        /// Order matters here. The parser must exist before hW runs, because hW passes the base
        /// object to it. gK(this) registers this object for callbacks before any input arrives.
        /// </summary>
        public XuO(object y, object ac) : base(ac) {
            owner = (Xtp) (y is Xtp ? y : null);
            parser = new XtV(this);
            parser.gK(this);
            Reset();
            hW(0);
        }

        /// <summary>
        /// After the base update, hands the parser the current base.M() result so both stay in
        /// step.
        /// </summary>
        public override void hW(int y) {
            base.hW(y);
            parser.gD(base.M());
        }

        /// <summary>
        /// Full reset: clears every input source, restores ASCII encoding and sets buildDom to 0,
        /// so by default a tree is built with insert mode 0.
        /// </summary>
        private void Reset() {
            buildDom = 0;
            useSchemaId = false;
            inputStream = null;
            inputData.I();
            inputFile.I();
            encoding.N("ASCII");
            ResetParser();
        }

        /// <summary>
        /// Clears only per-parse state. Input sources, encoding, buildDom and useSchemaId survive,
        /// which is why b and j call this instead of Reset.
        /// </summary>
        private void ResetParser() {
            bytesParsed = 0;
            resolveXPathOnSet = false;
            busy = false;
            openScopes = 0;
            currentSegment = null;
            xPathNode = null;
            rootNode = null;
            buildNode = null;
            parser.r();
            currentXPath.I();
        }

        public void Pb() {
            Reset();
        }

        /// <summary>
        /// Returns false without touching the selection for null, "" or ".", or when no tree
        /// exists. Otherwise it may move the selection through SelectXPath.
        /// </summary>
        public bool I(string y) {
            if (y == null || y.Equals("") || y.Equals(".")) {
                return false;
            }
            if (rootNode == null) {
                return false;
            }

            return SelectXPath(y);
        }

        public bool e(string y) {
            return XPathExists(y);
        }

        private void CheckBusy() {
            if (busy) {
                throw new VC(1100, "Component is busy.");
            }
        }

        private bool GetCrossFieldValidation() {
            return parser.e();
        }

        protected internal void LQ(bool y) {
            parser.gt(y);
        }

        protected internal void LO(bool y) {
            parser.gJ(y);
        }

        private bool GetAllowShortIsa() {
            return parser.b();
        }

        protected internal void Ld(bool y) {
            parser.gn(y);
        }

        private bool GetAllowTrailingSeparator() {
            return parser.T();
        }

        public void d(bool y) {
            resolveXPathOnSet = y;
        }
        private bool GetResolveXPathOnSet() {
            return resolveXPathOnSet;
        }
        public void M(pX y) {
            inputStream = y;
        }
        public string I() {
            return encoding.e();
        }
        public void N(string y) {
            encoding.N(y);
        }
        public int a() {
            return buildDom;
        }
        /// <summary>
        /// Out-of-range values turn tree building off; for example, H(7) or H(-1) both store 3.
        /// </summary>
        public void H(int y) {
            buildDom = y;
            if (buildDom < 0 || buildDom > 3) {
                buildDom = 3;
            }
        }
        public long S() {
            return bytesParsed;
        }
        public string b() {
            return inputData.e();
        }
        public void k(string y) {
            inputData.N(y);
        }
        public string V() {
            return inputFile.e();
        }
        public void Q(string y) {
            inputFile.N(y);
        }
        public string M() {
            return parser.l();
        }
        /// <summary>
        /// Climbs from the selected node through its parents to the nearest transaction node and
        /// asks the schema to write that node's segment into segmentBuffer. Returns "" when there
        /// is no selection or no transaction ancestor.
        /// </summary>
        public string N() {
            if (xPathNode != null)  {
            	XuJ node = xPathNode;
            	while (node != null) {
            		if (node.Ri() == NodeTransaction) {
            			segmentBuffer.I();
            			base.M().EE(node.Rs(), segmentBuffer);
            			return segmentBuffer.e();
            		}
            		node = node.P();
            	}
            }
        	return "";
        }
        /// <summary>
        /// If a node is selected but has no segment, this returns 0. It does not fall back to
        /// currentSegment, because the fallback is only the else branch.
        /// </summary>
        public int x() {
            if (xPathNode != null)  {
            	Xwa segment = xPathNode.Rs();
            	if (segment != null) {
            		return segment.r();
            	}
            }
            else if (!IsBuildingDom() && currentSegment != null) {
        		return currentSegment.r();
            }
            return 0;
        }
        public string Z() {
            if (xPathNode != null) {
                return xPathNode.Rn();
            } else if (!IsBuildingDom() && currentSegment != null) {
        		return currentSegment.c();
            }
            return "";
        }
        public int Pe() {
            if (xPathNode != null)  {
                return xPathNode.Ro();
            }

            return 0;
        }
        public string k() {
            if (xPathNode != null)  {
                return xPathNode.RJ();
            }
            else if (!IsBuildingDom() && currentSegment != null) {
        		return currentSegment.F();
            }
            return "";
        }
        /// <summary>
        /// Type code of the selected node via NodeTypeOf, or of the last segment via SegmentTypeOf
        /// when no tree is built. Returns 0 when neither is available.
        /// </summary>
        public int PP() {
            if (xPathNode != null) {
                return NodeTypeOf(xPathNode);
            }
            else if (!IsBuildingDom() && currentSegment != null) {
        		return SegmentTypeOf(currentSegment);
            }
            return 0;
        }
        public string PC() {
            return currentXPath.e();
        }

        /// <summary>
        /// A path that SelectXPath cannot resolve raises 1012. A path that resolves moves the
        /// selection.
        /// </summary>
        public void O(string y) {
            if (y != null && k(y, "") != 0 && k(y, ".") != 0) {
            	if (!SelectXPath(y)) {
            		throw new VC(1012, "Invalid XPath.");
            	}
            }
        }

        /// <summary>
        /// Elements come from the selected or current segment, or from the shared empty NoElements.
        /// Every element is told the useSchemaId setting before the collection is returned.
        /// </summary>
        public aB PI() {
            aB elements = null;
            int index;

            if (PW() != null) {
                elements = PW().P();
            } else if (!IsBuildingDom() && currentSegment != null) {
                elements = currentSegment.P();
            }

            if (elements == null) {
                elements = NoElements;
            }
            for (index = 0; index < elements.Q(); index ++) {
                ((Xug) elements.k(index)).P(useSchemaId);
            }

            return elements;
        }

        /// <summary>
        /// Checks the end-of-document state. Leftover unparsed text, once trimmed, raises 1014.
        /// Open scopes are then tested innermost first, so with both a transaction and a group
        /// open, the transaction error is the one raised.
        /// </summary>
        public void Pa() {
            CheckBusy();
            fg pending;
            pending = new fg();
            pending.N(parser.l().Trim());
            if (pending.a() > 0) {
                throw new VC(1014, "Document contains incomplete segments.");
            }
            if ((openScopes & TransactionOpen) != 0) {
                throw new VC(1015, "Document contains an open transaction set.");
            }
            if ((openScopes & GroupOpen) != 0) {
                throw new VC(1015, "Document contains an open functional group.");
            }
            if ((openScopes & InterchangeOpen) != 0) {
                throw new VC(1015, "Document contains an open interchange.");
            }
        }
        /// <summary>
        /// Source priority is stream, then a non-empty file name, then the inputData string.
        /// </summary>
        public void PS() {
            if (inputStream != null) {
                j(inputStream);
            }
            else if (inputFile.a() > 0) {
                b(inputFile.e());
            }
            else {
                this.u(inputData.e());
            }
        }
        /// <summary>
        /// Unlike b and j, this neither resets parser state nor finishes the parse, nor selects the
        /// root. Repeated calls therefore continue the same document.
        /// </summary>
        protected internal void u(string y) {
            CheckBusy();
            busy = true;
            try {
                for (int i = y.Length, ac = 0; ac < i; ac++) {
                    parser.gi(y[ac]);
                    bytesParsed += 1;
                }
            }
            finally {
                busy = false;
            }
        }
        /// <summary>
        /// Reads the file in 10000-character chunks with the configured encoding and calls Ut after
        /// each chunk. parser.O() runs after the last chunk. IOExceptions become error 303, and the
        /// reader is closed in every case.
        /// </summary>
        protected internal void b(string y) {
            pX source = null;
            System.IO.TextReader reader = null;

            CheckBusy();
            ResetParser();
            busy = true;
            try {
                source = new LN(y);
                reader = St.v(source, encoding.e());
                char[] buffer;
                buffer = new char[(int)10000];
                int len;
                while ((len = reader.Read(buffer, 0, 10000)) > 0) {
                    for (int i = 0; i < len; i++) {
                        bytesParsed += 1;
                        parser.gi(buffer[i]);
                    }
                    Ut();
                }
                parser.O();

                if (IsBuildingDom()) {
                    // FindNode rewrites "/" to "root/", so after a parse with a tree the root node
                    // becomes the selection.
                    this.O("/");
                }
            } catch (System.IO.IOException ioExc) {
                throw new VC(ioExc, 303, "Could not parse EDI file: " + VC.Q(ioExc));
            } finally {
                busy = false;
                if (reader != null) {
                    try {
                        reader.Close();
                    }catch (System.IO.IOException) {
                    }
                }
            }
        }

        /// <summary>
        /// Same chunked loop as b, but reading a caller-supplied stream. Encoding.GetEncoding
        /// throws ArgumentException for an unknown name, and that exception is not wrapped as 303.
        /// </summary>
        public void j(pX y) {
            CheckBusy();
            ResetParser();
            busy = true;
            System.IO.StreamReader reader = null;
            try {
                reader = new System.IO.StreamReader(y, System.Text.Encoding.GetEncoding(encoding.e()));
                char[] buffer = new char[(int)10000];
                int read;
                while ((read = reader.Read(buffer, 0, buffer.Length)) > 0) {
                    for (int i = 0; i < read; ++i) {
                        bytesParsed++;
                        parser.gi(buffer[i]);
                    }
                    Ut();
                }
                parser.O();

                if (IsBuildingDom()) {
                    this.O("/");
                }
            } catch (System.IO.IOException ioExc) {
                throw new VC(ioExc, 303, VC.Q(ioExc));
            } finally {
                busy = false;
            }
        }
        /// <summary>
        /// Delimiter getters and setters read the full delimiter set through Y. Setters change one
        /// member and write the whole set back through x.
        /// </summary>
        private char GetComponentDelimiter() {
            XHO y = new XHO();
            Y(y);
            return y.P();
        }
        private void SetComponentDelimiter(char y) {
            if ((openScopes & InterchangeOpen) == 0) throw new VC(1100, "Cannot change delimiter before the 'StartInterchange' event is fired.");
            XHO delimiters = new XHO();
            Y(delimiters);
            delimiters.P(y);
            x(delimiters);
        }
        private char GetElementDelimiter() {
            XHO y = new XHO();
            Y(y);
            return y.r();
        }
        private void SetElementDelimiter(char y) {
            if ((openScopes & InterchangeOpen) == 0) throw new VC(1100, "Cannot change delimiter before the 'StartInterchange' event is fired.");
            XHO delimiters = new XHO();
            Y(delimiters);
            delimiters.r(y);
            x(delimiters);
        }
        private char GetSegmentDelimiter() {
            XHO y = new XHO();
            Y(y);
            return y.G();
        }
        private void SetSegmentDelimiter(char y) {
            if ((openScopes & InterchangeOpen) == 0) throw new VC(1100, "Cannot change delimiter before the 'StartInterchange' event is fired.");
            XHO delimiters = new XHO();
            Y(delimiters);
            delimiters.G(y);
            x(delimiters);
        }
        private char GetReleaseChar() {
            XHO y = new XHO();
            Y(y);
            return y.N();
        }
        private void SetReleaseChar(char y) {
            if ((openScopes & InterchangeOpen) == 0) throw new VC(1100, "Cannot change delimiter before the 'StartInterchange' event is fired.");
            XHO delimiters = new XHO();
            Y(delimiters);
            delimiters.N(y);
            x(delimiters);
        }
        /// <summary>
        /// Segment behind the current selection, or the last segment when no tree is built; null
        /// otherwise.
        /// </summary>
        protected internal Xwa PW()  {
            if (xPathNode != null)  {
                return xPathNode.Rs();
            }
            else if (!IsBuildingDom() && currentSegment != null) {
                return currentSegment;
            }
            return null;
        }
        /// <summary>
        /// Returns false for "." and for paths rejected by XHJ.G. Throws 1013 when no tree exists.
        /// On a match, it stores the node, calls x() on its segment and records the path. On a
        /// miss, the previous selection is kept.
        /// </summary>
        private bool SelectXPath(string y) {
            if (XHJ.G(y) || y.Equals(".")) {
                return false;
            }
            if (rootNode == null) {
                throw new VC(1013, "DOM tree unavailable (set BuildDOM and reparse).");
            }
            XuJ node = FindNode(y);
            if (node != null) {
                xPathNode = node;
                Xwa segment = xPathNode.Rs();
                if (segment != null) {
                    segment.x();
                }
                currentXPath.N(y);
                if (resolveXPathOnSet) {
                    currentXPath.N(node.F());
                }
            }
            return node != null;
        }
        /// <summary>
        /// Same lookup as SelectXPath, but the selection is never changed.
        /// </summary>
        private bool XPathExists(string y) {
            if (y == null || y.Length == 0 || y.Equals(".")) {
                return false;
            }
            if (rootNode == null) {
                throw new VC(1013, "DOM tree unavailable (set BuildDOM and reparse).");
            }
            return FindNode(y) != null;
        }
        /// <summary>
        /// buildDom 0 gives 0, and 1 or 2 give 1. This is the mode passed to EL when an interchange
        /// node is added under the root.
        /// </summary>
        private int InterchangeInsertMode() {
            switch (a()) {
                case 0 :
                    return 0;
                case 1 :
                case 2 :
                    return 1;
            }
            return 0;
        }
        private bool IsBuildingDom() {
            return (a() != 3);
        }
        /// <summary>
        /// buildDom 0 or 1 gives 0, and 2 gives 1. So buildDom 1 uses mode 1 only for interchanges,
        /// while groups and transactions use 0.
        /// </summary>
        private int ChildInsertMode() {
            switch (a()) {
                case 0 :
                case 1 :
                    return 0;
                case 2 :
                    return 1;
            }
            return 0;
        }
        /// <summary>
        /// These seek methods climb from buildNode to the nearest node of one kind, leaving
        /// buildNode null if no such ancestor exists.
        /// </summary>
        private void SeekInterchangeNode() {
            while (buildNode != null) {
                if (buildNode.Ri() == NodeInterchange) return;
                buildNode = buildNode.P();
            }
        }
        private void SeekTransactionNode() {
            while (buildNode != null) {
                if (buildNode.Ri() == NodeTransaction) return;
                buildNode = buildNode.P();
            }
        }
        private void SeekGroupNode() {
            while (buildNode != null) {
                if (buildNode.Ri() == NodeGroup) return;
                buildNode = buildNode.P();
            }
        }
        /// <summary>
        /// Reads the count carried in the first element of a group or transaction trailer segment.
        /// </summary>
        private int ReadTrailerCount(Xwa y)  {
            Xug element = y.V(0);
            return XHJ.l(element.I());
        }
        /// <summary>
        /// Absolute paths get "root" prefixed; for example, "/A/B" becomes "root/A/B" and is
        /// resolved from rootNode with absolute set. Relative paths start at the selection if there
        /// is one, else at the root. A path with no tokens returns the start node itself.
        /// </summary>
        private XuJ FindNode(string y) {
             bool absolute = false;
            fg path = new fg();
            path.N(y);
            if (path.O("/")) {
                absolute = true;
                fg rooted = new fg();
                rooted.N("root");
                rooted.b(path.e());
                path.bb(rooted);
            }

            XuJ node = null;
            if (!absolute && xPathNode != null) {
                node = xPathNode;
            } else {
                node = rootNode;
            }

            fE tokens = new fE(path.e(), "/");
            if (tokens.G() && node != null) {
                node = node.P(tokens, absolute);
            }

            return node;
        }
        /// <summary>
        /// Mapping: segment 7, interchange 1, group 2, transaction 3, loop 8. The root and any
        /// other kind give 0.
        /// </summary>
        private int NodeTypeOf(XuJ y) {
            if (y.Ri() == NodeSegment) {
                return 7;
            }
            if (y.Ri() == NodeInterchange) {
                return 1;
            }
            if (y.Ri() == NodeGroup) {
                return 2;
            }

            if (y.Ri() == NodeTransaction) {
                return 3;
            }
            if (y.Ri() == NodeLoop) {
                return 8;
            }
            return 0;
        }
        /// <summary>
        /// Without a schema, every segment reports 7. Otherwise the schema predicates are tried in
        /// order, the first match decides the code, and 7 is the fallback.
        /// </summary>
        private int SegmentTypeOf(Xwa y) {
            string tag = y.c();

            XHd schema = base.M();
            if (schema == null) return 7;

            if (schema.l(tag)) {
                return 4;
            } else if (schema.d(tag)) {
                return 11;
            } else if (schema.d(tag)) {
                return 5;
            } else if (schema.F(tag)) {
                return 10;
            } else if (schema.a(tag)) {
                return 6;
            } else if (schema.c(tag)) {
                return 9;
            } else {
                return 7;
            }
        }
        /// <summary>
        /// Builds a fresh XuR with no owner, gives it base.S() and the input text, and sets its two
        /// options from base.P(). Values of base.P() other than 0 or 1 leave the options at XuR's
        /// defaults.
        /// </summary>
        private string ConvertToXml(string y) {
            XuR translator = new XuR(null, new object());
            translator.hB(base.S());
            translator.Q(y);
            if (base.P() == 0) {
                translator.a(1);
                translator.r(0);
            }
            else if (base.P() == 1) {
                translator.a(0);
                translator.r(0);
            }
            translator.M();
            return translator.e();
        }
        /// <summary>
        /// Writes one node as an XML-like line with two spaces of indent per depth; depth 2 gives
        /// four spaces. Each segment element becomes a name="value" attribute. A node with no
        /// children is self-closed; otherwise its children are written at depth+1 before the
        /// closing tag. Lines end with CRLF.
        /// </summary>
        private void AppendNode(XuJ y, fg ac, int aj) {
            fg indent = new fg();
            for (int i = 0; i < aj; i++) {
                indent.b("  ");
            }
            ac.b(indent.e());
            ac.b("<");
            ac.b(y.RJ());
            if (!XHJ.G(y.Rn())) {
                ac.b(" tag=\"");
                ac.b(y.Rn());
                ac.b("\"");
            }
            Xwa segment;
            segment = y.Rs();
            if (segment != null) {
                for (int i = 0; i < segment.N(); i ++) {
                    Xug element;
                    element = segment.V(i);
                    ac.b(" ");
                    ac.b(element.e());
                    ac.b("=\"");
                    ac.b(element.a());
                    ac.b("\"");
                }
            }
            XuJ child;
            child = y.RK();
            if (child == null) {
                ac.b("/>\r\n");
            }
            else {
                ac.b(">\r\n");
                while (child != null) {
                    AppendNode(child, ac, aj + 1);
                    child = child.N();
                }
                ac.b(indent.e());
                ac.b("</");
                ac.b(y.RJ());
                ac.b(">\r\n");
            }
        }
        /// <summary>
        /// The root node itself is not printed; only its children and their descendants are. With
        /// no tree, this returns the emptied cfa buffer.
        /// </summary>
        public string PV() {
            cfa.I();

            if (rootNode != null) {
            	XuJ child;
            	child = rootNode.RK();
            	while (child != null) {
            		AppendNode(child, cfa, 0);
            		child = child.N();
            	}
            }

            return cfa.e();
        }
        /// <summary>
        /// Interchange start. The root is created on first use and the new interchange node is
        /// added under it. Schema failures while building the header text are ignored, so the event
        /// still fires with an empty header.
        /// </summary>
        public void hp(Xwa y) {
            currentSegment = y;
            openScopes |= InterchangeOpen;
            if (IsBuildingDom()) {
                buildNode = nodeFactory.l(NodeInterchange, y);
                if (rootNode == null) {
                    rootNode = nodeFactory.T(NodeRoot);
                }
                rootNode.EL(buildNode, InterchangeInsertMode());
            }
            fg header;
            header = new fg();
            XHd schema;
            schema = base.M();
            try {
                schema.Eq(y, header);
            }
            catch (Exception) {
            }
            c(y.c(), header.e(), parser.l());
        }
        /// <summary>
        /// Interchange end. The cursor climbs to the interchange node and then to its parent, the
        /// root.
        /// </summary>
        public void hv(Xwa y) {
            currentSegment = y;
            openScopes &= ~InterchangeOpen;
            if (IsBuildingDom()) {
                SeekInterchangeNode();
                buildNode = buildNode.P();
            }
            XHd schema;
            schema = base.M();
            G(y.c(), schema.Ry(y), parser.l());
        }
        /// <summary>
        /// Group start. The new node is added under the cursor and becomes the cursor. A 1011
        /// schema error is reported as a warning and the event still fires; any other error stops
        /// the callback.
        /// </summary>
        public void hX(Xwa y) {
            currentSegment = y;
            openScopes |= GroupOpen;
            if (IsBuildingDom()) {
                XuJ node = null;
                node = nodeFactory.l(NodeGroup, y);
                buildNode.EL(node, ChildInsertMode());
                buildNode = node;
            }
            fg header;
            header = new fg();
            XHd schema;
            schema = base.M();
            try {
                schema.EU(y, header);
            } catch (VC e) {
                if (e.S() == 1011) {
                    m(10, VC.Q(e), y.r(), y.c(), "024", "8", "1", y.N() + 1);
                }
                else {
                    throw e;
                }
            }
            this.d(y.c(), header.e(), parser.l());
        }
        /// <summary>
        /// Group end. Climbs past the group node and reports the trailer count read from the
        /// segment.
        /// </summary>
        public void hz(Xwa y) {
            currentSegment = y;
            openScopes &= ~GroupOpen;
            if (IsBuildingDom()) {
                SeekGroupNode();
                buildNode = buildNode.P();
            }
            XHd schema;
            schema = base.M();
            k(y.c(), schema.Ry(y), ReadTrailerCount(y), parser.l());
        }
        /// <summary>
        /// Transaction start. Header and code text both come from the schema, and errors there
        /// propagate to the parser.
        /// </summary>
        public void Rm(Xwa y) {
            currentSegment = y;
            openScopes |= TransactionOpen;
            if (IsBuildingDom()) {
                XuJ node = null;
                node = nodeFactory.l(NodeTransaction, y);
                buildNode.EL(node, ChildInsertMode());
                buildNode = node;
            }
            fg header;
            header = new fg();
            fg code;
            code = new fg();
            XHd schema;
            schema = base.M();
            schema.EC(y, header);
            schema.EE(y, code);
            x(y.c(), header.e(), code.e(), parser.l());
        }
        public void RL(Xwa y) {
            currentSegment = y;
            openScopes &= ~TransactionOpen;
            if (IsBuildingDom()) {
                SeekTransactionNode();
                buildNode = buildNode.P();
            }
            XHd schema;
            schema = base.M();
            c(y.c(), schema.Ry(y), ReadTrailerCount(y), parser.l());
        }
        /// <summary>
        /// Loop start. The node is added with RR rather than EL and becomes the cursor, so the
        /// following segments nest inside the loop until Rg.
        /// </summary>
        public void RE(string y) {
            if (IsBuildingDom()) {
                XuJ node = null;
                node = nodeFactory.G(NodeLoop, y);
                buildNode.RR(node);
                buildNode = node;
            }
            vp(y);
        }
        /// <summary>
        /// Loop end moves the cursor to its parent.
        /// </summary>
        public void Rg() {
            if (IsBuildingDom()) {
                buildNode = buildNode.P();
            }
            Pf();
        }
        /// <summary>
        /// Segment nodes are added as leaves; the cursor stays on the enclosing node.
        /// </summary>
        public void Rq(Xwa y) {
            currentSegment = y;
            if (IsBuildingDom()) {
                XuJ node = null;
                node = nodeFactory.l(NodeSegment, y);
                buildNode.RR(node);
            }
            a(y.c(), y.F(), y.Q(), parser.l());
        }
        public void RU(string y) {
        }
        public void RC(Xwa y) {
        }
        /// <summary>
        /// Looks up the schema for ac. If it is missing, the owner is asked to resolve it through
        /// FireResolveSchema and the lookup is retried once. Whatever results, even null, is passed
        /// to the parser.
        /// </summary>
        public void Em(XHd y, string ac) {
            Xaf schema = T(ac);
            if (schema == null) {
                this.Em(ac, c());
                schema = T(ac);
            }

            parser.go(schema);
        }
        /// <summary>
        /// Every forwarding method below sends its event to the owner only when one exists.
        /// </summary>
        public override void FireError(int y, string ac) {
            if (owner != null) {
                owner.FireError(y, ac);
            }
        }
        public void Em(string y, string ac) {
            if (owner != null) {
                owner.FireResolveSchema(y, ac);
            }
        }
        public override void L(int y, string ac, int aj, string an, string aq, string @as, string av, int ax) {
            if (owner != null) {
                owner.FireWarning(y, ac, aj, an, aq, @as, av, ax);
            }
        }
        public void c(string y, string ac, string aj) {
            if (owner != null) {
                owner.FireStartInterchange(y, ac, aj);
            }
        }
        public void d(string y, string ac, string aj) {
            if (owner != null) {
                owner.FireStartFunctionalGroup(y, ac, aj);
            }
        }
        public void x(string y, string ac, string aj,  string an) {
            if (owner != null) {
                owner.FireStartTransaction(y, ac, aj, an);
            }
        }
        public void vp(string y) {
            if (owner != null) {
                owner.FireStartLoop(y);
            }
        }
        public void Pf() {
            if (owner != null) {
                owner.FireEndLoop();
            }
        }
        public void c(string y, string ac, int aj, string an) {
            if (owner != null) {
                owner.FireEndTransaction(y, ac, aj, an);
            }
        }
        public void k(string y, string ac, int aj, string an) {
            if (owner != null) {
                owner.FireEndFunctionalGroup(y, ac, aj, an);
            }
        }
        public void G(string y, string ac, string aj) {
            if (owner != null) {
                owner.FireEndInterchange(y, ac, aj);
            }
        }
        public void a(string y, string ac, string aj, string an) {
            if (owner != null) {
                owner.FireSegment(y, ac, aj, an);
            }
        }
        /// <summary>
        /// One shared empty collection returned by PI when no segment is available; PI's element
        /// loop does nothing for it.
        /// </summary>
        private static aB NoElements = new aB();
    }
}
