/*
 * Provides XML name records, a scoped namespace-mapping stack, a string cache that reuses one
 * string per distinct character run, and a streaming XML writer. Most write calls on the writer go
 * through PrepareWrite. PrepareWrite opens the output lazily, closes any start tag still left open
 * and adjusts the indent depth. It also records the operation, so the next call can check whether
 * its step is allowed. Open elements live on elementStack. Namespace declarations are gathered on
 * the current element while its start tag is open and are written when that tag is closed. Output
 * goes to a file, to a supplied stream, or to an in-memory buffer when neither is set.
 */
using System;
using System.Text;

namespace ipw240P {

    /// <summary>
    /// Name record whose QualifiedName is rebuilt from Prefix and LocalName by SetPrefix and
    /// SetLocalName, but is taken as given by the four-argument constructor.
    /// </summary>
    internal sealed class XmlName {
        public string LocalName;
        public string Prefix;
        public string NamespaceUri;
        public string QualifiedName;

        public XmlName() {
            this.LocalName = "";
            this.Prefix = "";
            this.NamespaceUri = "";
            this.QualifiedName = "";
        }
        public XmlName(string name) {
            this.LocalName = name;
            this.Prefix = "";
            this.NamespaceUri = "";
            this.QualifiedName = name;
        }
        /// <summary>
        /// Derives QualifiedName through SetPrefix, so ("a", "item", uri) gives "a:item" and an
        /// empty prefix gives "item"; prefix must not be null because its Length is read.
        /// </summary>
        public XmlName(string prefix, string localName, string namespaceUri) {
            this.LocalName = localName;
            this.NamespaceUri = namespaceUri;
            this.SetPrefix(prefix);
        }
        public XmlName(string prefix, string localName, string namespaceUri, string qualifiedName) {
            this.LocalName = localName;
            this.Prefix = prefix;
            this.NamespaceUri = namespaceUri;
            this.QualifiedName = qualifiedName;
        }
        public XmlName(XmlName other) {
            this.LocalName = other.LocalName;
            this.Prefix = other.Prefix;
            this.NamespaceUri = other.NamespaceUri;
            this.QualifiedName = other.QualifiedName;
        }
        public string GetExpandedName() {
            string name = this.LocalName;
            if (this.NamespaceUri.Length > 0 && !this.NamespaceUri.EndsWith("/", System.StringComparison.Ordinal)) {
                name = "/" + name;
            }
            name = this.NamespaceUri + name;
            return name;
        }
        public void SetPrefix(string prefix) {
            this.Prefix = prefix;
            if (this.Prefix.Length > 0) {
                this.QualifiedName = this.Prefix + ":" + this.LocalName;
            }
            else {
                this.QualifiedName = this.LocalName;
            }
        }
        /// <summary>
        /// Calling SetPrefix with the unchanged prefix rebuilds QualifiedName for the new local
        /// name.
        /// </summary>
        public void SetLocalName(string localName) {
            this.LocalName = localName;
            this.SetPrefix(this.Prefix);
        }
        /// <summary>
        /// Accepts the qualified, local or expanded form, each compared through euT.JJ.
        /// </summary>
        public bool Matches(string name) {
            return euT.JJ(this.QualifiedName, name) || euT.JJ(this.LocalName, name) || euT.JJ(name, this.GetExpandedName());
        }
    }

    /// <summary>
    /// Stack of namespace scopes in which a pushed scope gets no list until a mapping is added to
    /// it; those placeholders are counted in pendingScopes.
    /// </summary>
    internal sealed class NamespaceStack {
        /// <summary>
        /// Mapping list of the innermost materialised scope, or null right after PushScope or Clear
        /// until Add creates one.
        /// </summary>
        private System.Collections.Generic.IList<MIr> current;
        public System.Collections.Generic.IList<MIr> GetCurrentScope() {
            return this.current;
        }
        public void Clear() {
            this.scopes.Clear();
            this.current = null;
            this.pendingScopes = 0;
        }
        /// <summary>
        /// On the first Add after one or more pushes, it appends pendingScopes-1 null placeholders
        /// and then a new list for the innermost scope. For example, three pushes then Add append
        /// null, null and a list. After Clear, no placeholders are added.
        /// </summary>
        public void Add(MIr mapping) {
            if (this.current == null) {
                if (this.pendingScopes > 0) {
                    for (int i = 0 ; i < this.pendingScopes - 1 ; i++) {
                        this.scopes.Add((System.Collections.Generic.IList<MIr>)null);
                    }
                    this.pendingScopes = 0;
                }
                this.current = new System.Collections.Generic.List<MIr>();
                this.scopes.Add(this.current);
            }
            this.current.Add(mapping);
        }
        public void PushScope() {
            this.current = null;
            this.pendingScopes++;
        }
        /// <summary>
        /// A pop first cancels unmaterialised pushes. While more remain it returns with current
        /// still null. When the count reaches zero, nothing is removed from scopes because those
        /// pushes never added an entry. Otherwise the last entry is removed.
        /// </summary>
        public void PopScope() {
            bool pendingPopped = false;
            if (this.pendingScopes > 0) {
                this.pendingScopes--;
                if (this.pendingScopes != 0) return ;
                pendingPopped = true;
            }
            int count = this.scopes.Count;
            if (!pendingPopped && count > 0) {
                count--;
                this.scopes.RemoveAt(count);
            }
            // Restores current to the new last entry, which may itself be a null placeholder.
            this.current = count > 0 ? this.scopes[count - 1] : null;
        }
        /// <summary>
        /// Searches from the innermost scope outwards, skipping null placeholders. Within a scope,
        /// the earliest-added mapping whose X() equals the prefix wins, and a null prefix is looked
        /// up as "".
        /// </summary>
        public MIr FindByPrefix(string prefix) {
            if ((object)prefix == null) prefix = "";
            int i = this.scopes.Count - 1;
            for (; !(i < 0) ; i--) {
                System.Collections.Generic.IList<MIr> scope = scopes[i];
                if (scope != null) {
                    for (int j = 0 ; j < scope.Count ; j++) {
                        MIr mapping = scope[j];
                        if (prefix.Equals(mapping.X())) return mapping;
                    }
                }
            }
            return null;
        }
        private System.Collections.Generic.IList<System.Collections.Generic.IList<MIr>> scopes = new System.Collections.Generic.List<System.Collections.Generic.IList<MIr>>();
        private int pendingScopes = 0;
    }

    /// <summary>
    /// Chained hash table that returns one shared string for each distinct run of characters taken
    /// from a StringBuilder, copying a run only on its first appearance.
    /// </summary>
    internal sealed class StringCache {
        private Entry[] buckets;
        private int count;
        /// <summary>
        /// Always one less than the bucket count, a power of two, so hash &amp; mask selects a
        /// bucket.
        /// </summary>
        private int mask;
        /// <summary>
        /// Seeded from TickCount, so hash values differ between instances.
        /// </summary>
        private int seed;

        public StringCache() {
            this.mask = 31;
            this.buckets = new Entry[this.mask + 1];
            this.seed = System.Environment.TickCount;
        }
        /// <summary>
        /// Hashes the characters from start up to end, end being exclusive; an empty or reversed
        /// range returns "". The three shift-and-subtract steps fold high bits into the low bits
        /// that the mask keeps. A lookup compares the stored hash before comparing characters.
        /// </summary>
        public string GetString(StringBuilder text, int start, int end) {
            int length = end - start;
            if (!(length > 0)) return "";
            int hash = seed + length;
            hash = hash + (text[start] ^ (hash << 7));
            for (int i = start + 1; i < end; i++) {
                hash = hash + (text[i] ^ (hash << 7));
            }
            hash = hash - (hash >> 17);
            hash = hash - (hash >> 11);
            hash = hash - (hash >> 5);
            Entry entry;
            for (entry = this.buckets[hash & this.mask]; entry != null; entry = entry.Next) {
                if (entry.Hash == hash && Matches(entry.Value, text, start, end)) {
                    return entry.Value;
                }
            }
            return this.AddEntry(text.ToString(start, length), hash);
        }
        private string AddEntry(string value, int hash) {
            int index = hash & this.mask;
            Entry entry = new Entry(value, hash, this.buckets[index]);
            this.buckets[index] = entry;
            // The post-increment compares the old count, so with mask 31 the 32nd entry triggers a
            // rehash to 64 buckets, and the 64th entry triggers the next one.
            if (count++ == this.mask) {
                this.Rehash();
            }
            return value;
        }
        /// <summary>
        /// Doubles the table, for example mask 31 to 63, and relinks the existing Entry objects by
        /// prepending them. Stored hashes are reused and the order within each chain reverses.
        /// </summary>
        private void Rehash() {
            int newMask = (this.mask << 1) + 1;
            Entry[] newBuckets = new Entry[newMask + 1];
            Entry[] oldBuckets = this.buckets;
            Entry entry, next;
            for (int i = 0 ; i < oldBuckets.Length ; i++) {
                entry = oldBuckets[i];
                for (; entry != null ; entry = next) {
                    int index = entry.Hash & newMask;
                    next = entry.Next;
                    entry.Next = newBuckets[index];
                    newBuckets[index] = entry;
                }
            }
            this.buckets = newBuckets;
            this.mask = newMask;
        }
        /// <summary>
        /// Checks the length first, then each character against the builder range.
        /// </summary>
        public static bool Matches(string value, StringBuilder text, int start, int end) {
            int length = end - start;
            if (!(length == value.Length)) return false;
            for (int i = 0; i < length; i++) {
                if (!(value[i] == text[start + i])) return false;
            }
            return true;
        }
        internal static int[] tableSizes;
        /// <summary>
        /// Chain node that keeps the full hash so rehashing needs no recomputation and most
        /// mismatches skip the character comparison.
        /// </summary>
        internal sealed class Entry {
            public string Value;
            public int Hash;
            public Entry Next;
            public Entry(string value, int hash, Entry next) {
                this.Value = value;
                this.Hash = hash;
                this.Next = next;
            }
        }
    }

    internal sealed class XmlOutputWriter : MQM {
        private MLu owner;

        /// <summary>
        /// The owner is kept only when it is an MLu; otherwise FireError drops errors.
        /// </summary>
        public XmlOutputWriter(object owner, object context) : base(context) {
            if (owner is MLu) {
                this.owner = (MLu)owner;
            }
            this.m("utf-8");
        }
        /// <summary>
        /// A null name becomes "". A non-empty name clears any stream from SetOutputStream, so the
        /// last setter wins. The change takes effect only when PrepareWrite next finds no active
        /// stream.
        /// </summary>
        public void SetOutputFile(string fileName) {
            this.outputFile = (object)fileName != null ? fileName : "";
            if (outputFile.Length > 0) {
                this.outputStream = null;
            }
        }
        public string GetIndentString() {
            return indentString;
        }
        public void SetIndentString(string value) {
            this.indentString = (object)value != null ? value : "";
        }
        public string GetLineBreak() {
            return lineBreak;
        }
        public void SetLineBreak(string value) {
            this.lineBreak = (object)value != null ? value : "";
        }
        public bool GetCloseStream() {
            return closeStream;
        }
        public void SetCloseStream(bool value) {
            closeStream = value;
        }
        public void SetProcessNamespaces(bool value) {
            processNamespaces = value;
        }
        public char GetQuoteChar() {
            return quoteChar;
        }
        public void SetQuoteChar(char value) {
            quoteChar = value;
        }
        /// <summary>
        /// Returns what buffer holds, which WriteBytes fills only while no stream is active.
        /// </summary>
        public byte[] GetOutputData() {
            return buffer.Y();
        }
        /// <summary>
        /// Handles the CloseStream and QuoteChar settings. When setting.h() is true, the current
        /// value is returned as text; otherwise the value is applied and "" is returned. QuoteChar
        /// takes the first character of setting.R(), and other settings go to the base class.
        /// </summary>
        protected internal override string WB(euk setting) {
            if (setting.P("CloseStream")) {
                if (setting.h()) return GetCloseStream().ToString() ?? "";
                SetCloseStream(setting.J());
            }
            else if (setting.P("QuoteChar")) {
                if (setting.h()) return GetQuoteChar().ToString() ?? "";
                SetQuoteChar(setting.R()[0]);
            }
            else {
                return base.WB(setting);
            }
            return "";
        }
        /// <summary>
        /// Unlike Close, writes no end tags: it discards open elements, clears the buffer and
        /// returns to the initial state, ignoring euS errors from closing the output.
        /// </summary>
        public void Reset() {
            try {
                CloseOutput();
            }
            catch (euS) {
            }
            buffer.g();
            elementStack.J();
            lastOperation = 0;
            depth = 0;
            hasWritten = false;
        }
        /// <summary>
        /// Ends every open element so the document is complete. It keeps the first euS so the
        /// output is still closed and the state reset before the error is rethrown.
        /// </summary>
        public void Close() {
            euS error = null;
            try {
                while (elementStack.F() > 0) {
                    this.EndElement();
                }
            }
            catch (euS ex) {
                error = ex;
            }
            CloseOutput();
            elementStack.J();
            lastOperation = 0;
            depth = 0;
            if (error != null) {
                throw error;
            }
        }
        /// <summary>
        /// A non-null stream clears the file name, so the file and the stream do not compete in
        /// PrepareWrite.
        /// </summary>
        public void SetOutputStream(eax stream) {
            this.outputStream = stream;
            if (this.outputStream != null) {
                this.outputFile = "";
            }
        }
        /// <summary>
        /// Text is written unescaped between "&lt;?" and "?&gt;"; null or empty text writes
        /// nothing.
        /// </summary>
        public void WriteProcessingInstruction(string text) {
            if ((object)text != null && text.Length > 0) {
                this.PrepareWrite(9);
                this.WriteRaw("<?" + text + "?>");
            }
        }
        /// <summary>
        /// Splits and validates the name before any state changes, so an invalid name throws 402
        /// with nothing written. Only "&lt;name" is written; the tag stays open for attributes and
        /// declarations until the next operation closes it.
        /// </summary>
        public void StartElement(string name, string namespaceUri) {
            string[] localName = new string[1];
            string[] prefix = new string[1];
            this.SplitName(name, prefix, localName);
            this.PrepareWrite(1);
            MSB element = new MSB(prefix[0], localName[0], namespaceUri);
            // For an element opened on an empty stack, it records an empty-prefix, empty-URI
            // mapping and flags it with w(true), the same call CloseStartTag makes after writing a
            // declaration.
            if (elementStack.k()) {
                element.V("", "").w(true);
            }
            elementStack.n(element);
            // The element declares its prefix only when FindNamespace finds no suitable mapping
            // among open elements.
            if (processNamespaces && this.FindNamespace(prefix[0], namespaceUri, true) == null) {
                element.V(prefix[0], namespaceUri);
            }
            this.WriteRaw("<" + name);
        }
        /// <summary>
        /// PrepareWrite writes " /&gt;" or the end tag while the element is still on top, and only
        /// then is it popped.
        /// </summary>
        public void EndElement() {
            this.PrepareWrite(2);
            elementStack.q();
        }
        public void WriteElement(string name, string namespaceUri, string text) {
            this.StartElement(name, namespaceUri);
            this.PutString(text);
            this.EndElement();
        }
        /// <summary>
        /// Without namespace processing, this skips PrepareWrite, so no state check is made and
        /// lastOperation is unchanged. With processing, an xmlns or xmlns:p attribute is not
        /// written. It is recorded as a declaration on the current element and written by
        /// CloseStartTag if no open element already has it.
        /// </summary>
        public void PutAttribute(string name, string namespaceUri, string value) {
            if (!processNamespaces) {
                this.WriteRaw(" " + name + "=");
                this.WriteQuoted(value);
            }
            else {
                string[] localName = new string[1];
                string[] prefix = new string[1];
                this.SplitName(name, prefix, localName);
                this.PrepareWrite(3);
                if (this.IsXmlPrefix(prefix[0], localName[0])) {
                    this.WriteRaw(" " + name + "=");
                    this.WriteQuoted(value);
                }
                else if (this.IsNamespaceDeclaration(prefix, localName)) {
                    if (this.FindNamespace(localName[0], value, true) == null) {
                        ((MSB)elementStack.Y()).V(localName[0], value);
                    }
                }
                else {
                    this.WriteRaw(" " + name + "=");
                    this.WriteQuoted(value);
                    // A prefixed or namespaced attribute must have its prefix declared. An
                    // unprefixed one borrows the current element's prefix field k. A prefix the
                    // first element scanned already maps to another URI makes FindNamespace throw
                    // 401.
                    if (!this.IsEmpty(prefix[0]) || !this.IsEmpty(namespaceUri)) {
                        if (this.IsEmpty(prefix[0])) {
                            prefix[0] = ((MSB)elementStack.Y()).k;
                        }
                        if (this.FindNamespace(prefix[0], namespaceUri, false) == null) {
                            ((MSB)elementStack.Y()).V(prefix[0], namespaceUri);
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Content text is escaped, and its element is marked so no indentation is added inside it.
        /// </summary>
        public void PutString(string text) {
            if ((object)text != null && text.Length > 0) {
                this.PrepareWrite(4);
                this.WriteText(text, true);
            }
        }
        /// <summary>
        /// Written unescaped, and allowed even when no element is open.
        /// </summary>
        public void PutRaw(string text) {
            if ((object)text != null && text.Length > 0) {
                this.PrepareWrite(8);
                this.WriteText(text, false);
            }
        }
        /// <summary>
        /// The comment body is escaped and wrapped in "&lt;!-- " and " --&gt;".
        /// </summary>
        public void WriteComment(string text) {
            if ((object)text != null && text.Length > 0) {
                this.PrepareWrite(5);
                this.WriteRaw("<!-- ");
                this.WriteText(text, true);
                this.WriteRaw(" -->");
            }
        }
        /// <summary>
        /// The section is written unescaped, so "]]&gt;" inside the text is passed through
        /// unchanged.
        /// </summary>
        public void WriteCData(string text) {
            if ((object)text != null && text.Length > 0) {
                this.PrepareWrite(6);
                this.WriteText("<![CDATA[" + text + "]]>", false);
            }
        }
        /// <summary>
        /// Only allowed before any output or directly after an element end. The encoding value
        /// comes from xts.i().
        /// </summary>
        public void WriteDeclaration(string version, bool includeEncoding, bool standalone) {
            this.PrepareWrite(7);
            this.WriteRaw("<?xml version=");
            this.WriteQuoted(version);
            if (includeEncoding) {
                this.WriteRaw(" encoding=");
                this.WriteQuoted(xts.i());
            }
            if (standalone) {
                this.WriteRaw(" standalone=");
                this.WriteQuoted("yes");
            }
            this.WriteRaw("?>");
        }
        private bool IsEmpty(string value) {
            return (object)value == null || value.Length == 0;
        }
        /// <summary>
        /// Returns the parts through one-element arrays. "ns:item" gives "ns" and "item", and a
        /// name without a colon is checked whole. A leading colon leaves valid false and throws
        /// 402. Text after the first colon, including any further colons, is judged by IsValidName.
        /// </summary>
        private void SplitName(string name, string[] prefix, string[] localName) {
            prefix[0] = "";
            localName[0] = name;
            bool valid = false;
            int colon = name.IndexOf(':');
            if (colon > 0) {
                prefix[0] = euT.Sy(name, 0, colon);
                localName[0] = euT.JC(name, colon + 1);
                valid = this.IsValidName(prefix[0]);
                valid = valid && this.IsValidName(localName[0]);
            }
            else if (colon < 0) {
                valid = this.IsValidName(localName[0]);
            }
            if (!valid) {
                throw new euS(402, "Invalid XML name: \"" + name + "\".");
            }
        }
        /// <summary>
        /// An empty name is rejected; the first character is checked with MIy.vf and each later one
        /// with MIy.vI.
        /// </summary>
        private bool IsValidName(string name) {
            if (name.Length == 0) return false;
            if (!MIy.vf(name[0])) {
                return false;
            }
            int i = 1;
            while (i < name.Length) {
                if (MIy.vI(name[i])) {
                }
                else return false;
                i++;
            }
            return true;
        }
        /// <summary>
        /// "xmlns:p" is a declaration for "p". A bare "xmlns" also counts, and its local part is
        /// rewritten to "" so the caller declares the default namespace.
        /// </summary>
        private bool IsNamespaceDeclaration(string[] prefix, string[] localName) {
            if (prefix[0].Equals("xmlns")) {
                return true;
            }
            else if (prefix[0].Length == 0 && localName[0].Equals("xmlns")) {
                localName[0] = "";
                return true;
            }
            else return false;
        }
        private bool IsXmlPrefix(string prefix, string localName) {
            return prefix.Equals("xml");
        }
        /// <summary>
        /// Opens the output on first use, preferring the file over the supplied stream; if neither
        /// is set, activeStream stays null and bytes go to the buffer. It then checks that the
        /// operation is allowed and updates depth. The codes are: 1 start, 2 end, 3 attribute, 4
        /// text, 5 comment, 6 CDATA, 7 declaration, 8 raw and 9 processing instruction. A last
        /// operation of 1 or 3 means a start tag is still open.
        /// </summary>
        private void PrepareWrite(int operation) {
            if (activeStream == null) {
                if (outputFile.Length > 0) {
                    try {
                        activeStream = (eax)(System.IO.Stream)new eay((System.IO.Stream)(eax)new eaL(this.outputFile));
                        closeActiveStream = true;
                        // Resetting hasWritten means the first bytes of a new output get no
                        // leading line break.
                        hasWritten = false;
                    }
                    catch (System.IO.IOException) {
                        string message = "Cannot open file \"" + this.outputFile + "\".";
                        throw new euS(306, message);
                    }
                }
                else if (this.outputStream != null) {
                    activeStream = this.outputStream;
                    // A supplied stream is closed by CloseOutput only when CloseStream is set,
                    // whereas an opened file is always closed.
                    closeActiveStream = closeStream;
                    hasWritten = false;
                }
            }
            MSB element = elementStack.k() ? null : (MSB)elementStack.Y();
            switch (operation) {
                case 1: {
                    if (this.lastOperation == 1 || this.lastOperation == 3) {
                        this.CloseStartTag(false);
                    }
                    this.WriteIndent();
                    this.depth++;
                    break;
                }
                // An element with nothing after its start tag is closed as " />". Otherwise depth
                // drops before indenting, so the end tag lines up with its start tag. For example,
                // <a> with child <b/> gives "<a>", a line break, one indent, "<b />", a line
                // break, then "</a>".
                case 2: {
                    if (elementStack.k()) {
                        throw new euS(401, "No elements are currently open.");
                    }
                    if (this.lastOperation == 1 || this.lastOperation == 3) {
                        this.CloseStartTag(true);
                        this.depth--;
                    }
                    else {
                        this.depth--;
                        this.WriteIndent();
                        this.WriteRaw("</" + element.OL() + ">");
                    }
                    break;
                }
                // Throws if no element is open. Marking the element as having text stops
                // WriteIndent from adding breaks inside mixed content.
                case 4: {
                    if (elementStack.k()) {
                        throw new euS(401, "Can't write content text here.");
                    }
                    if (this.lastOperation == 1 || this.lastOperation == 3) {
                        this.CloseStartTag(false);
                    }
                    element.Q = true;
                    break;
                }
                // Attributes are accepted only while the start tag is still open, directly after
                // StartElement or another attribute.
                case 3: {
                    if (!(this.lastOperation == 1 || this.lastOperation == 3)) {
                        throw new euS(401, "Attributes cannot be written at this time.");
                    }
                    break;
                }
                case 5:
                case 9: {
                    if (this.lastOperation == 1 || this.lastOperation == 3) {
                        this.CloseStartTag(false);
                    }
                    this.WriteIndent();
                    break;
                }
                case 6: {
                    if (this.lastOperation == 1 || this.lastOperation == 3) {
                        this.CloseStartTag(false);
                    }
                    element.Q = true;
                    break;
                }
                case 7: {
                    if (!(this.lastOperation == 0 || this.lastOperation == 2)) {
                        throw new euS(401, "Cannot write an XML declaration at this time.");
                    }
                    break;
                }
                // Raw text may appear outside any element, so the mark is set only when one is
                // open.
                case 8: {
                    if (this.lastOperation == 1 || this.lastOperation == 3) {
                        this.CloseStartTag(false);
                    }
                    if (element != null) {
                        element.Q = true;
                    }
                    break;
                }
            }
            // Recording the operation here lets the next call know whether a start tag is still
            // open.
            this.lastOperation = operation;
        }
        /// <summary>
        /// Writes every declaration on the top element that is not yet flagged, flags it, and then
        /// ends the tag.
        /// </summary>
        private void CloseStartTag(bool empty) {
            MSB element = (MSB)elementStack.Y();
            if (!processNamespaces) this.WriteRaw(empty ? " />" : ">");
            else {
                for (int i = 0 ; i < element.wwz.Count ; i++) {
                    MIr mapping = (MIr)element.wwz[i];
                    if (!mapping.k()) {
                        mapping.w(true);
                        this.WriteRaw(" xmlns");
                        if (mapping.X().Length > 0) {
                            this.WriteRaw(":" + mapping.X());
                        }
                        this.WriteRaw("=");
                        this.WriteQuoted(mapping.V());
                    }
                }
                this.WriteRaw(empty ? " />" : ">");
            }
        }
        /// <summary>
        /// Scans elements by index from 0, and the first one with a mapping for the prefix decides.
        /// A matching URI returns that mapping. A different URI returns null so a new declaration
        /// is added, except at index 0 with allowRemap false, which throws 401.
        /// </summary>
        private MIr FindNamespace(string prefix, string namespaceUri, bool allowRemap) {
            for (int i = 0 ; i < elementStack.F() ; i++) {
                MSB element = (MSB)elementStack.F(i);
                MIr mapping = element.b(prefix);
                if (mapping != null) {
                    if (mapping.V(namespaceUri)) {
                        return mapping;
                    }
                    else if (i == 0 && !allowRemap) {
                        string message = "The prefix \"" + prefix + "\" cannot be mapped to namespace \"" + namespaceUri + "\" because it has already been mapped to \"" + mapping.V() + "\".";
                        throw new euS(401, message);
                    }
                    else {
                        return null;
                    }
                }
            }
            return null;
        }
        /// <summary>
        /// Writes nothing before the first bytes of an output or inside an element holding text.
        /// Otherwise it writes the line break and then indentString once per level of depth.
        /// </summary>
        private void WriteIndent() {
            if (!hasWritten) return;
            if (!elementStack.k()) {
                MSB element = (MSB)elementStack.Y();
                if (element.Q) {
                    return;
                }
            }
            if (this.lineBreak.Length > 0) {
                this.WriteRaw(this.lineBreak);
            }
            if (this.indentString.Length > 0) {
                for (int i = 0; i < this.depth; i++) {
                    this.WriteRaw(this.indentString);
                }
            }
        }
        /// <summary>
        /// Escape turns both quote characters into entities, so the value cannot end the attribute
        /// early whichever quoteChar is used.
        /// </summary>
        private void WriteQuoted(string value) {
            this.WriteRaw(quoteChar.ToString() + this.Escape(value) + quoteChar.ToString());
        }
        private void WriteRaw(string text) {
            this.WriteText(text, false);
        }
        /// <summary>
        /// Text is converted to bytes by xts.i before being written.
        /// </summary>
        private void WriteText(string text, bool escape) {
            if ((object)text != null && text.Length > 0) {
                string output = escape ? this.Escape(text) : text;
                this.WriteBytes(xts.i(output));
            }
        }
        /// <summary>
        /// hasWritten is set even when bytes go to the buffer, so indentation starts after the
        /// first output either way. IO errors are rethrown wrapped in euS.
        /// </summary>
        private void WriteBytes(byte[] data) {
            hasWritten = true;
            if (activeStream != null) {
                try {
                    activeStream.pM(data, 0, data.Length);
                }
                catch (System.IO.IOException ex) {
                    throw new euS(ex);
                }
            }
            else {
                this.buffer.u(data);
            }
        }
        /// <summary>
        /// Closes the stream only if this writer should, and ignores IO errors. Both stream fields
        /// are cleared, so a supplied stream must be set again. outputFile is kept, so the next
        /// write reopens the file.
        /// </summary>
        private void CloseOutput() {
            if (this.closeActiveStream && this.activeStream != null) {
                try {
                    this.activeStream.WL();
                }
                catch (System.IO.IOException) {
                }
            }
            this.outputStream = this.activeStream = null;
            this.hasWritten = false;
        }
        /// <summary>
        /// The ampersand is replaced first so later entities are not escaped twice: "&lt;" becomes
        /// "&amp;lt;", not "&amp;amp;lt;".
        /// </summary>
        private string Escape(string text) {
            text = text.Replace("&", "&amp;");
            text = text.Replace("<", "&lt;");
            text = text.Replace(">", "&gt;");
            text = text.Replace("\"", "&quot;");
            text = text.Replace("\'", "&apos;");
            return text;
        }
        public override void FireError(int code, string description) {
            if (owner != null) {
                owner.FireError(code, description);
            }
        }
        string outputFile = "";
        string indentString = "\t";
        string lineBreak = "\r\n";
        eax outputStream = null;
        eax activeStream = null;
        bool closeStream = true;
        /// <summary>
        /// Decided when the output is opened: true for a file this writer opened, and the
        /// CloseStream setting for a supplied stream.
        /// </summary>
        bool closeActiveStream = true;
        euL buffer = new euL();
        Mxz elementStack = new Mxz();
        /// <summary>
        /// Code of the last PrepareWrite operation, using the codes listed there; 0 means nothing
        /// has been written since the last reset.
        /// </summary>
        int lastOperation = 0;
        /// <summary>
        /// Number of elements whose start tag has been written and not yet closed, used as the
        /// indent count.
        /// </summary>
        int depth = 0;
        char quoteChar = '\"';
        bool hasWritten = false;
        bool processNamespaces = true;
    }
}
