/*
 * Provides two cooperating pieces: a logger that writes byte ranges to files sharing one opened
 * path prefix, and a tree of linked nodes with a path-style selector. The logger's Open expands
 * %...% macros in the directory and file-name pattern, makes sure the directory exists, and probes
 * numbered ".log" candidates under a static lock. It stores the extension-less result as
 * logPrefix, and every write then appends to logPrefix plus its own extension and hands the bytes
 * to the owner. The nodes keep parent, next and previous links and are built by EdiNodeFactory
 * from numeric type codes 0 to 6. Select walks the tree one step at a time, and GetPath produces
 * paths in the same "/name[n]" form.
 */
namespace braranex {
    internal sealed class LogManager : iq {
        /// <summary>
        /// CurrentTimestamp and DefaultFormattedTime both pass an empty format to fd.a, so they
        /// return the same kind of text.
        /// </summary>
        public static string CurrentTimestamp() {
            return fd.a("");
        }
        public static string DefaultFormattedTime() {
            return fd.a("");
        }
        /// <summary>
        /// A null, empty or whitespace-only format such as "  " falls back to DefaultFormattedTime;
        /// any other format goes to fd.a unchanged.
        /// </summary>
        public static string FormatTime(string format) {
            if (format == null || format.Trim().Length == 0) {
                return DefaultFormattedTime();
            }
            return fd.a(format);
        }
        /// <summary>
        /// The opened path without an extension; an empty value means not open, and IsOpen,
        /// AppendToFile and GetFilePath all test it.
        /// </summary>
        private string logPrefix = "";
        /// <summary>
        /// logDirectory after macro expansion; Open sets it, and GetEffectiveDirectory reports it
        /// only while the log is open.
        /// </summary>
        private string resolvedDirectory = "";
        private string logDirectory = "";
        /// <summary>
        /// Only stored and returned through SetActive and IsActive; nothing else in this class
        /// reads it.
        /// </summary>
        private bool active = false;
        private string fileNamePattern = "%Timestamp%";
        private OOd owner = null;
        public LogManager(OOd owner) {
            this.owner = owner;
        }
        /// <summary>
        /// Clearing logPrefix is enough to close the log: later writes skip the file and
        /// GetFilePath falls back to the temp directory. Directory and pattern are kept, so Open
        /// can be called again.
        /// </summary>
        public void Reset() {
            logPrefix = "";
        }
        public bool IsOpen() {
            return !logPrefix.Equals("");
        }
        public bool HasNoDirectory() {
            return logDirectory.Length == 0;
        }
        public string GetLogPath() {
            return logPrefix;
        }
        public string GetEffectiveDirectory() {
            if (IsOpen()) return resolvedDirectory;
            return logDirectory;
        }
        public void SetResolvedDirectory(string directory) {
            resolvedDirectory = directory;
        }
        public string GetDirectory() {
            return logDirectory;
        }
        public void SetDirectory(string directory) {
            logDirectory = directory;
        }
        public string GetFileNamePattern() {
            return fileNamePattern;
        }
        public void SetFileNamePattern(string pattern) {
            fileNamePattern = pattern;
        }
        /// <summary>
        /// Null or empty text writes nothing and notifies no one. Otherwise the text is turned into
        /// bytes by Mq.EJ, appended, and passed to the owner with line-pair trimming on.
        /// </summary>
        public void WriteText(string extension, string text) {
            if (text == null || text.Length == 0) return;
            byte[] data = Mq.EJ(text);
            AppendToFile(extension, data, 0, data.Length);
            NotifyOwner(extension, data, 0, data.Length, true);
        }
        /// <summary>
        /// data must not be null here, because data.Length is read before Write's own null check.
        /// </summary>
        public void WriteBytes(string extension, byte[] data) {
            Write(extension, data, 0, data.Length);
        }
        /// <summary>
        /// The count is clamped to the bytes left after offset: length 10, offset 4, count 100
        /// gives count 6. An offset at or past the end, or a count of zero or less, returns
        /// silently. The owner gets the range untrimmed.
        /// </summary>
        public void Write(string extension, byte[] data, int offset, int count) {
            if (data == null || offset >= data.Length || count <= 0) return;
            count = System.Math.Min(data.Length - offset, count);
            if (count <= 0) return;
            AppendToFile(extension, data, offset, count);
            NotifyOwner(extension, data, offset, count, false);
        }
        /// <summary>
        /// Steps run in order: expand and create the directory, build the base name, probe for a
        /// usable ".log" name, and only then set logPrefix. A failed Open therefore leaves the
        /// previous logPrefix in place.
        /// </summary>
        public void Open() {
            // Assigned before the try, so resolvedDirectory holds the expanded text even when
            // creating the directory fails.
            resolvedDirectory = ExpandMacros(this.owner, logDirectory);
            string directory = resolvedDirectory;
            try {
                directory = new gJ(directory).n();
                // A trailing gJ.BM() is added when missing so that the later directory + name
                // concatenation joins the two parts.
                if (!directory.EndsWith("" + gJ.BM())) {
                    directory = directory + gJ.BM();
                }
                gJ folder = new gJ(directory);
                folder.BX();
            } catch (System.Exception ex) {
                string message = "Cannot create log directory \"" + directory + "\": " + Mz.M(ex);
                throw new Mz(701, message);
            }
            string basePath = fileNamePattern;
            // A null or empty pattern falls back to "%Timestamp%", the same as the field's
            // default.
            if (basePath == null || basePath.Length == 0) basePath = "%Timestamp%";
            basePath = directory + ExpandMacros(this.owner, basePath);
            // fileLock is static, so all LogManager instances share it and concurrent Open calls
            // cannot probe the same candidate names at once. Only Open takes this lock.
            lock (fileLock) {
                gJ file = new gJ(basePath + ".log");
                try {
                    // The plain basePath + ".log" is tried first. Probing starts when X() is true
                    // or S() is false for that candidate.
                    if (file.X() || !file.S()) {
                        bool created = false;
                        int suffix;
                        // Tries "-2" up to "-2000", 1999 candidates in all. For example, if
                        // "name.log" is rejected and "name-2.log" is accepted, basePath becomes
                        // "name-2". If none is accepted, Mz 701 is thrown.
                        for (suffix = 2; suffix <= 2000; suffix++) {
                            file = new gJ(basePath + "-" + suffix + ".log");
                            if (!file.X() && file.S()) {
                                created = true;
                                break;
                            }
                        }
                        if (!created) {
                            string message = "Cannot create log file in directory \"" + directory + "\": access denied or too many duplicate logs detected.";
                            throw new Mz(701, message);
                        }
                        // The suffix goes onto basePath and not onto the ".log" name, so logPrefix
                        // stays without an extension.
                        basePath = basePath + "-" + suffix;
                    }
                } catch (System.IO.IOException ex) {
                    string message = "Cannot create log file in directory \"" + directory + "\": " + Mz.M(ex);
                    throw new Mz(701, message);
                }
            }
            // Writers add their own extension, so WriteText(".log", ...) lands in the exact file
            // that was probed above.
            logPrefix = basePath;
        }
        /// <summary>
        /// When open, the result is logPrefix + extension. Otherwise it is the temp directory plus
        /// CurrentTimestamp() + extension, so callers always get a path.
        /// </summary>
        public string GetFilePath(string extension) {
            if (!logPrefix.Equals("")) {
                return logPrefix + extension;
            }
            return System.IO.Path.Combine(System.IO.Path.GetTempPath(), CurrentTimestamp() + extension);
        }
        /// <summary>
        /// Text between two '%' is read as a macro name. "Timestamp" and "Date"
        /// (fd.a("yyyy-MM-dd")) are built in, a "date:" prefix supplies its own format, and other
        /// names are offered to source.Bp. Null text or text of one character is returned
        /// unchanged.
        /// </summary>
        private string ExpandMacros(OOd source, string text) {
            if (text == null || text.Length <= 1) return text;
            xU result = new xU();
            xU macro = new xU();
            bool inMacro = false;
            char[] chars = text.ToCharArray();
            for (int i = 0; i < chars.Length; i++) {
                char ch = chars[i];
                if (inMacro) {
                    if (ch == '%') {
                        inMacro = false;
                        string name = macro.X();
                        macro.S(0);
                        if (Mq.Wa(name, "Timestamp")) {
                            result.Tm(CurrentTimestamp());
                        } else if (Mq.Wa(name, "Date")) {
                            result.Tm(fd.a("yyyy-MM-dd"));
                        } else if (name.ToLower().StartsWith("date:")) {
                            // 5 is the length of "date:". The prefix is tested after ToLower, so
                            // "%DATE:HHmm%" also reaches fd.a with the text that follows it.
                            string format = Mq.WJ(name, 5);
                            result.Tm(fd.a(format));
                        } else if (!source.Bp(result, name)) {
                            result.Tm('%' + name);
                            inMacro = true;
                        }
                    } else {
                        macro.Tm(ch);
                    }
                } else if (ch == '%') {
                    inMacro = true;
                } else {
                    result.Tm(ch);
                }
            }
            // An unterminated macro is put back as written: "log%abc" ends with inMacro set and
            // "abc" collected, giving "log%abc".
            if (inMacro) result.Tm('%');
            if (macro.c() > 0) {
                result.Tm(macro.X());
            }
            return result.X();
        }
        /// <summary>
        /// An extension starting with '.' upper-cases Mq.WJ(extension, 1); any other extension is
        /// upper-cased whole. The result is the type name that owner.BZ receives.
        /// </summary>
        private string ToLogType(string extension) {
            if (extension[0] == '.') return Mq.WJ(extension, 1).ToUpper();
            return extension.ToUpper();
        }
        /// <summary>
        /// Does nothing while not open. Each call creates a new xp for logPrefix + extension with
        /// true, writes the range, and calls NG in finally.
        /// </summary>
        private void AppendToFile(string extension, byte[] data, int offset, int count) {
            if (logPrefix.Length == 0) return;
            xp stream = null;
            try {
                try {
                    stream = new xp(logPrefix + extension, true);
                    stream.T(data, offset, count);
                } catch (System.Exception ex) {
                    // The message names logPrefix rather than the full file name with its
                    // extension.
                    string message = "Unable to write log file " + logPrefix + ": " + Mz.M(ex);
                    throw new Mz(701, message);
                }
            } finally {
                if (stream != null) {
                    try {
                        // Exceptions from NG are swallowed so they cannot replace the Mz already
                        // being thrown or turn a completed write into a failure.
                        stream.NG();
                    } catch (System.Exception) {
                    }
                }
            }
        }
        /// <summary>
        /// Does nothing without an owner. With trimming on, the pair Lq.i[0], Lq.i[1] is removed
        /// from the front, and otherwise from the back, while at least two bytes remain. Example:
        /// pair + "x" + pair with count 5 becomes offset 2, count 3, then count 1.
        /// </summary>
        private void NotifyOwner(string extension, byte[] data, int offset, int count, bool trimLineBreaks) {
            if (this.owner == null) return;
            if (trimLineBreaks) {
                while (count >= 2) {
                    if (data[offset] == Lq.i[0] && data[offset + 1] == Lq.i[1]) {
                        offset += 2;
                        count -= 2;
                    } else if (data[offset + count - 2] == Lq.i[0] && data[offset + count - 1] == Lq.i[1]) {
                        count -= 2;
                    } else {
                        break;
                    }
                }
                // Text made only of such pairs trims down to nothing, and the owner is not called.
                if (count <= 0) return;
            }
            // An untrimmed, whole array is passed as it is. Otherwise a count-length array is
            // allocated and filled by gb.o from offset.
            if (offset == 0 && count == data.Length) {
                this.owner.BZ(this.ToLogType(extension), data);
            } else {
                byte[] part = new byte[count];
                gb.o(data, offset, part, 0, count);
                this.owner.BZ(this.ToLogType(extension), part);
            }
        }
        /// <summary>
        /// ".dat" is put in front of the extension: ".in" writes to logPrefix + ".dat.in" and
        /// reports type ToLogType(".dat.in").
        /// </summary>
        public void WriteData(string extension, byte[] data, int offset, int count) {
            Write(".dat" + extension, data, offset, count);
        }
        public void WriteRaw(string extension, byte[] data, int offset, int count) {
            Write(extension, data, offset, count);
        }
        public bool IsActive() {
            return active;
        }
        public void SetActive(bool value) {
            active = value;
        }
        private static object fileLock = new object();
    }
    /// <summary>
    /// Base node with parent and sibling links. It acts as a leaf: no children, empty name and id,
    /// type 0 and no element, until subclasses override these.
    /// </summary>
    internal class EdiNode : Lz {
        private EdiNode parent;
        private EdiNode next;
        private EdiNode previous;
        public EdiNode() {
            parent = null;
            next = null;
            this.previous = null;
        }
        /// <summary>
        /// Only this node's own links are cleared; neighbours and parent still point at it, so
        /// callers must unlink it separately.
        /// </summary>
        public virtual void Clear() {
            parent = null;
            next = null;
            this.previous = null;
        }
        public EdiNode GetParent() {
            return parent;
        }
        public void SetParent(EdiNode node) {
            parent = node;
        }
        public virtual int ChildCount() {
            return 0;
        }
        public virtual EdiNode FirstChild() {
            return null;
        }
        public virtual EdiNode LastChild() {
            return null;
        }
        public virtual string GetName() {
            return "";
        }
        public virtual string GetId() {
            return "";
        }
        public virtual int NodeType() {
            return 0;
        }
        public EdiNode GetNext() {
            return next;
        }
        /// <summary>
        /// Also sets the back link, so a.SetNext(b) makes b.previous a. Select's last() walk from
        /// LastChild depends on these previous links.
        /// </summary>
        public void SetNext(EdiNode node) {
            next = node;
            if (node != null) {
                node.previous = this;
            }
        }
        public void SetPrevious(EdiNode node) {
            this.previous = node;
            if (node != null) {
                node.next = node;
            }
        }
        public virtual void AppendChild(EdiNode node) {
        }
        public virtual void AddChild(EdiNode node, int position) {
        }
        public virtual OWN GetElement() {
            return null;
        }
        public virtual OWN GetAttributeOwner() {
            return null;
        }
        /// <summary>
        /// False when there is no attribute owner or the attribute is missing; otherwise Mq.Wa
        /// compares value with attribute.n().
        /// </summary>
        public bool AttributeEquals(string attributeName, string value) {
            OWN element = GetAttributeOwner();
            if (element == null) return false;
            ORJ attribute = element.c(attributeName);
            if (attribute == null) return false;
            return Mq.Wa(value, attribute.n());
        }
        /// <summary>
        /// Same as AttributeEquals, except that a null value accepts any attribute that is present.
        /// The plain key=value predicate in Select uses this test.
        /// </summary>
        public bool AttributeMatches(string attributeName, string value) {
            OWN element = GetAttributeOwner();
            if (element == null) return false;
            ORJ attribute = element.c(attributeName);
            if (attribute == null) return false;
            return value == null || Mq.Wa(value, attribute.n());
        }
        /// <summary>
        /// An empty pattern or "*" matches any node. Otherwise the pattern is tested with dk.t
        /// against GetName(), then against GetId().
        /// </summary>
        public virtual bool MatchesName(string pattern) {
            dk text = new dk();
            text.d(pattern);
            if (text.Q() == 0 || text.R("*")) {
                return true;
            }
            if (text.t(GetName())) {
                return true;
            }
            return text.t(GetId());
        }
        /// <summary>
        /// Resolves one step taken from path.k() and recurses while path.I() holds. With matchSelf
        /// true the step tests this node itself and yields this node; with false it picks among the
        /// children. "." yields this node and ".." its parent.
        /// </summary>
        public EdiNode Select(dN path, bool matchSelf) {
            EdiNode result = null;
            dk name = new dk();
            name.d(path.k());
            if (name.R(".")) {
                result = this;
            } else if (name.R("..")) {
                result = parent;
            } else {
                int start = 0;
                int end = 0;
                dk predicate = new dk();
                // "name[predicate]" is split: the predicate is the text between '[' and the
                // following ']', and name keeps the text before '['.
                if ((start = name.g("[")) > -1) {
                    end = name.e("]", start);
                    predicate.v(name.ea(start + 1), end - start - 1);
                    predicate.e();
                    name.X(0, start);
                    name.e();
                }
                // When matching self, a name mismatch fails at once; an empty name skips the test.
                if (name.Q() > 0 && matchSelf && !MatchesName(name.h())) {
                    return null;
                }
                // Predicates are evaluated only when this node has children. With no children, a
                // child step finds nothing, and a self step returns this node without checking the
                // predicate.
                if (predicate.Q() > 0 && FirstChild() != null) {
                    // The position is 1-based and rejected outside 1..ChildCount(). That count
                    // includes children of every name, and an empty predicate parses as 0 and
                    // fails.
                    if (IsNumber(predicate.h())) {
                        int position = ParseNumber(predicate.h());
                        if (position < 1 || position > ChildCount()) {
                            return null;
                        }
                        if (!matchSelf) {
                            // Each child with a matching name lowers position by one. [2] over
                            // children N1, REF, N1 stops at the third child; with too few matches
                            // the loop ends with null.
                            for (result = FirstChild(); result != null; result = result.next) {
                                if (result.MatchesName(name.h())) {
                                    position--;
                                }
                                if (position == 0) {
                                    break;
                                }
                            }
                        } else if (position != 1) {
                            return null;
                        }
                    } else if (predicate.S("@")) {
                        dk attributeName = new dk();
                        dk attributeValue = new dk();
                        if ((start = predicate.e("=", 1)) > 1) {
                            attributeName.v(predicate.ea(1), start - 1);
                            attributeName.e();
                            start++;
                            end = predicate.Q() - 1;
                            // Trimming runs only when the last character is ' or ". Start is then
                            // moved past a run of that character and end moved back past it, so
                            // '5' yields 5.
                            char quote = predicate.eM(end);
                            if (quote == '"' || quote == '\'') {
                                while (predicate.eM(start) == quote) {
                                    start++;
                                }
                            }
                            quote = predicate.eM(end);
                            if (quote == '"' || quote == '\'') {
                                while (predicate.eM(end) == quote) {
                                    end--;
                                }
                            }
                            attributeValue.v(predicate.ea(start), end + 1 - start);
                            attributeValue.e();
                        } else {
                            attributeName.d(predicate.ea(1));
                            attributeName.e();
                        }
                        if (!matchSelf) {
                            for (result = FirstChild(); result != null; result = result.next) {
                                if (result.MatchesName(name.h()) && result.AttributeEquals(attributeName.h(), attributeValue.h())) {
                                    break;
                                }
                            }
                        } else if (!this.AttributeEquals(attributeName.h(), attributeValue.h())) {
                            return null;
                        }
                    } else if (predicate.S("last()")) {
                        // An optional "-n" skips n matching children, walking from LastChild
                        // through previous links, so "last()-1" picks the second-to-last match. A
                        // non-digit offset gives null.
                        int skip = 0;
                        if ((start = predicate.g("-")) > -1) {
                            dk offsetText = new dk();
                            offsetText.d(predicate.ea(start + 1));
                            offsetText.e();
                            if (IsNumber(offsetText.h())) {
                                skip = ParseNumber(offsetText.h());
                            } else {
                                return null;
                            }
                        }
                        for (result = LastChild(); result != null; result = result.previous) {
                            if (result.MatchesName(name.h())) {
                                if (skip == 0) {
                                    break;
                                }
                                skip--;
                            }
                        }
                    } else {
                        // Without "@" the attribute test uses AttributeMatches; when there is no
                        // "=", the whole predicate is the key.
                        dk key = new dk();
                        dk value = new dk();
                        if ((start = predicate.g("=")) > 0) {
                            key.v(predicate.h(), start);
                            key.e();
                            start++;
                            end = predicate.Q() - 1;
                            char quote = predicate.eM(end);
                            if (quote == '"' || quote == '\'') {
                                while (predicate.eM(start) == quote) {
                                    start++;
                                }
                            }
                            quote = predicate.eM(end);
                            if (quote == '"' || quote == '\'') {
                                while (predicate.eM(end) == quote) {
                                    end--;
                                }
                            }
                            value.v(predicate.ea(start), end + 1 - start);
                            value.e();
                        } else {
                            key.ee(predicate);
                            key.e();
                            value.w();
                        }
                        if (!matchSelf) {
                            for (result = FirstChild(); result != null; result = result.next) {
                                if (result.MatchesName(name.h()) && result.AttributeMatches(key.h(), value.h())) {
                                    break;
                                }
                            }
                        } else if (!AttributeMatches(key.h(), value.h())) {
                            return null;
                        }
                    }
                } else if (!matchSelf) {
                    // With no predicate, the first child whose name matches is chosen.
                    for (result = FirstChild(); result != null; result = result.next) {
                        if (result.MatchesName(name.h())) {
                            break;
                        }
                    }
                }
            }
            // Any failed self predicate has already returned null, so reaching here means this
            // node matched.
            if (matchSelf) {
                result = this;
            }
            // Later steps always search children, because the recursion passes matchSelf as false.
            if (path.I() && result != null) {
                return result.Select(path, false);
            }
            return result;
        }
        /// <summary>
        /// A node without a parent yields "". Any other node asks its parent, which recurses up to
        /// the top node.
        /// </summary>
        public virtual string GetPath() {
            if (parent != null) {
                return parent.GetChildPath(this);
            }
            return "";
        }
        /// <summary>
        /// index counts, from the first child on, the children whose name matches the child's by
        /// dk.t. The third child that is the second "N1" therefore gives "/N1[2]", which Select's
        /// numeric predicate resolves back. A child not found yields the parent path alone.
        /// </summary>
        protected internal string GetChildPath(EdiNode child) {
            dk path = new dk();
            path.d(this.GetPath());
            int index = 0;
            dk childName = new dk();
            childName.d(child.GetName());
            for (EdiNode node = FirstChild(); node != null; node = node.GetNext()) {
                if (childName.t(node.GetName())) {
                    index++;
                }
                if (node == child) {
                    path.P("/");
                    path.P(childName.h());
                    path.P("[");
                    path.a(index);
                    path.P("]");
                    return path.h();
                }
            }
            return path.h();
        }
        /// <summary>
        /// Uses char.IsDigit, and an empty string returns true.
        /// </summary>
        private static bool IsNumber(string text) {
            for (int i = 0; i < text.Length; i++) {
                if (!char.IsDigit(text[i])) {
                    return false;
                }
            }
            return true;
        }
        /// <summary>
        /// Reads base 10 from left to right: "12" gives 1, then 12. It is called only after
        /// IsNumber.
        /// </summary>
        private static int ParseNumber(string text) {
            int number = 0;
            for (int i = 0; i < text.Length; i++) {
                number = number * 10 + (text[i] - '0');
            }
            return number;
        }
    }
    /// <summary>
    /// Keeps its children as a linked list with first, last and a count; AppendChild goes through
    /// InsertAfter with the current last child.
    /// </summary>
    internal class EdiContainerNode : EdiNode {
        private EdiNode first;
        private EdiNode last;
        private int count;
        public EdiContainerNode() {
            this.first = null;
            this.last = null;
            count = 0;
        }
        /// <summary>
        /// Drops its own links and child list together; the child nodes themselves are left
        /// untouched.
        /// </summary>
        public override void Clear() {
            base.Clear();
            this.first = null;
            this.last = null;
            count = 0;
        }
        public override int ChildCount() {
            return count;
        }
        public override EdiNode FirstChild() {
            return this.first;
        }
        public override EdiNode LastChild() {
            return this.last;
        }
        public override int NodeType() {
            return 0;
        }
        /// <summary>
        /// The parent is set before linking, so the child points back to this container.
        /// </summary>
        public override void AppendChild(EdiNode node) {
            node.SetParent(this);
            InsertAfter(this.last, node);
        }
        public override void AddChild(EdiNode node, int position) {
            node.SetParent(this);
            if (position == 1) {
                this.first = this.last = node;
                count = 1;
            } else {
                AppendChild(node);
            }
        }
        /// <summary>
        /// count rises before branching, so both branches count the node. An empty list or a null
        /// anchor goes to InsertFirst; otherwise the node is spliced in, and last moves when the
        /// anchor was the tail.
        /// </summary>
        private void InsertAfter(EdiNode anchor, EdiNode node) {
            count++;
            if (this.first == null || this.last == null || anchor == null) {
                InsertFirst(node);
            } else {
                EdiNode following = anchor.GetNext();
                anchor.SetNext(node);
                node.SetNext(following);
                if (following == null) {
                    this.last = node;
                }
            }
        }
        /// <summary>
        /// In an empty list the node becomes both first and last; otherwise it is placed ahead of
        /// the old head.
        /// </summary>
        private void InsertFirst(EdiNode node) {
            EdiNode head = this.first;
            if (head == null) {
                this.last = node;
                this.first = this.last;
                node.SetPrevious(null);
                node.SetNext(null);
            } else {
                node.SetNext(head);
                node.SetPrevious(null);
                head.SetPrevious(node);
                this.first = node;
            }
        }
    }
    /// <summary>
    /// Top of the tree, type 6; its constructor calls Clear to start with no links and no children.
    /// </summary>
    internal sealed class EdiRootNode : EdiContainerNode {
        internal EdiRootNode() {
            Clear();
        }
        public override string GetName() {
            return "";
        }
        public override string GetId() {
            return "";
        }
        public override int NodeType() {
            return 6;
        }
        public override OWN GetElement() {
            return null;
        }
        /// <summary>
        /// Only dk.R of "root" against the pattern decides; unlike the base version, "*" and empty
        /// patterns get no special case here.
        /// </summary>
        public override bool MatchesName(string pattern) {
            dk text = new dk();
            text.d("root");
            return text.R(pattern);
        }
    }
    /// <summary>
    /// Fixed name "IX" and type 3; both the id and the attributes come from the wrapped element.
    /// </summary>
    internal sealed class InterchangeNode : EdiContainerNode {
        private OWN element;
        public InterchangeNode(OWN element) {
            this.element = element;
        }
        public override string GetName() {
            return "IX";
        }
        public override string GetId() {
            return this.element.w();
        }
        public override int NodeType() {
            return 3;
        }
        public override OWN GetElement() {
            return this.element;
        }
        public override OWN GetAttributeOwner() {
            return this.element;
        }
    }
    /// <summary>
    /// Fixed name "FG" and type 4; both the id and the attributes come from the wrapped element.
    /// </summary>
    internal sealed class FunctionalGroupNode : EdiContainerNode {
        private OWN element;
        public FunctionalGroupNode(OWN element) {
            this.element = element;
        }
        public override string GetName() {
            return "FG";
        }
        public override string GetId() {
            return this.element.w();
        }
        public override int NodeType() {
            return 4;
        }
        public override OWN GetElement() {
            return this.element;
        }
        public override OWN GetAttributeOwner() {
            return this.element;
        }
    }
    /// <summary>
    /// Fixed name "TX" and type 5; both the id and the attributes come from the wrapped element.
    /// </summary>
    internal sealed class TransactionNode : EdiContainerNode {
        private OWN element;
        public TransactionNode(OWN element) {
            this.element = element;
        }
        public override string GetName() {
            return "TX";
        }
        public override string GetId() {
            return this.element.w();
        }
        public override int NodeType() {
            return 5;
        }
        public override OWN GetElement() {
            return this.element;
        }
        public override OWN GetAttributeOwner() {
            return this.element;
        }
    }
    /// <summary>
    /// A leaf of type 1 whose name comes from element.R() and id from element.w(). It has no
    /// attribute owner, so attribute predicates never match a segment.
    /// </summary>
    internal sealed class SegmentNode : EdiNode {
        private OWN element;
        public SegmentNode(OWN element) {
            this.element = element;
        }
        public override string GetName() {
            return this.element.R();
        }
        public override string GetId() {
            return this.element.w();
        }
        public override int NodeType() {
            return 1;
        }
        public override OWN GetElement() {
            return this.element;
        }
    }
    /// <summary>
    /// Type 2, named at construction with an empty id, so it matches only by loop name, "*" or an
    /// empty pattern.
    /// </summary>
    internal sealed class LoopNode : EdiContainerNode {
        public dk name = new dk();
        public LoopNode(string loopName) {
            name.d(loopName);
        }
        public override string GetName() {
            return name.h();
        }
        public override string GetId() {
            return "";
        }
        public override int NodeType() {
            return 2;
        }
        public override OWN GetAttributeOwner() {
            // A loop's attributes are those of its first child's element; an empty loop yields
            // null, so attribute tests fail.
            SegmentNode firstSegment = (SegmentNode)FirstChild();
            return firstSegment != null ? firstSegment.GetElement() : null;
        }
    }
    /// <summary>
    /// Maps type codes to node classes: 0 container, 1 segment, 2 loop, 3 "IX", 4 "FG", 5 "TX", 6
    /// top node.
    /// </summary>
    internal sealed class EdiNodeFactory : Lz {
        internal EdiNodeFactory() {
        }
        public EdiNode Create(int type) {
            return Create(type, null, "");
        }
        public EdiNode CreateNamed(int type, string name) {
            return Create(type, null, name);
        }
        public EdiNode CreateForElement(int type, OWN element) {
            return Create(type, element, "");
        }
        public EdiNode Create(int type, OWN element, string name) {
            if (type == 0) {
                return new EdiContainerNode();
            }
            if (type == 1) {
                return new SegmentNode(element);
            }
            if (type == 6) {
                return new EdiRootNode();
            }
            if (type == 3) {
                return new InterchangeNode(element);
            }
            if (type == 4) {
                return new FunctionalGroupNode(element);
            }
            if (type == 5) {
                return new TransactionNode(element);
            }
            if (type == 2) {
                return new LoopNode(name);
            }
            // Any other code throws Mz 1099.
            throw new Mz(1099, "Invalid EDINode type.");
        }
    }
}
