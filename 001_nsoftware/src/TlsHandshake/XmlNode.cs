/*
 * Holds an in-memory XML tree and a small path evaluator over it, plus simple value holders for
 * text, the XML declaration and namespace declarations. XmlNode keeps each node's children as a
 * doubly linked list (first and last child, previous and next sibling) with a parent link and a
 * separately kept child count, and every insert or remove adjusts those links and drops the cached
 * child list. A path is split by DottedNameTokenizer and EvaluatePath handles it one step at a
 * time, recursing into the node each step selects. Namespace prefixes in a step are resolved by
 * walking namespace lists up the parent chain. AttributeNode and NamespaceNode report themselves
 * as non-elements, so element-only listings skip them.
 */
using System;
using Common;
namespace TlsHandshake {
    /// <summary>
    /// SetText stores null as an empty string, and the parameterless constructor also starts with
    /// an empty string.
    /// </summary>
    internal class TextItem : CancellableBase {
        private string text = "";
        public TextItem() {
        }
        public TextItem(string text) {
            this.text = text;
        }
        public string GetText() {
            return this.text;
        }
        public void SetText(string text) {
            this.text = text == null ? "" : text;
        }
        /// <summary>
        /// MemberwiseClone gives a shallow copy; the only field is an immutable string, so the copy
        /// can be changed independently.
        /// </summary>
        public override object Clone() {
            return this.MemberwiseClone();
        }
    }
    /// <summary>
    /// Holds the version, encoding and standalone values of an XML declaration, defaulting to 1.0,
    /// utf-8 and true; Reset returns all three to those defaults.
    /// </summary>
    internal class XmlDeclaration : CancellableBase {
        private string version = "1.0";
        private string encoding = "utf-8";
        private bool standalone = true;
        public XmlDeclaration() {
        }
        public XmlDeclaration(string version, string encoding, bool standalone) {
            this.version = version;
            this.encoding = encoding;
            this.standalone = standalone;
        }
        public void Reset() {
            this.version = "1.0";
            this.encoding = "utf-8";
            this.standalone = true;
        }
        public string GetVersion() {
            return this.version;
        }
        public void SetVersion(string version) {
            // Null becomes an empty string here, which IsVersionEmpty then reports as empty.
            this.version = version == null ? "" : version;
        }
        public string GetEncoding() {
            return this.encoding;
        }
        public void SetEncoding(string encoding) {
            this.encoding = encoding == null ? "" : encoding;
        }
        public bool GetStandalone() {
            return this.standalone;
        }
        public void SetStandalone(bool standalone) {
            this.standalone = standalone;
        }
        public bool IsVersionEmpty() {
            return this.version.Length <= 0;
        }
        public override object Clone() {
            return this.MemberwiseClone();
        }
    }
    /// <summary>
    /// A tree node whose children form a doubly linked list from firstChild to lastChild;
    /// childCount is adjusted on every insert and remove rather than recounted, and childCache
    /// holds the last list built by GetChildList.
    /// </summary>
    internal class XmlNode : CancellableBase {
        private XmlNode parent = null;
        private XmlNode previousSibling = null;
        private XmlNode nextSibling = null;
        private XmlNode firstChild = null;
        private XmlNode lastChild = null;
        internal ObjectList namespaces = null;
        internal ObjectList attributes = null;
        /// <summary>
        /// Last list built by GetChildList, valid only for the filter recorded in
        /// childCacheElementsOnly; InvalidateCache sets it to null after any change to the child
        /// links.
        /// </summary>
        internal ObjectList childCache = null;
        private bool childCacheElementsOnly = false;
        /// <summary>
        /// Null means no content, and GetContent then returns an empty string.
        /// </summary>
        private System.Text.StringBuilder content = null;
        internal int nodeIndex = 0;
        internal int lineStart = 0;
        internal int nodeLevel = 0;
        internal int lineEnd = 0;
        private int childCount = 0;
        /// <summary>
        /// False when name came from the internal constructor and may be shared with other nodes;
        /// EnsureIdentity replaces it with a new object before any setter changes it.
        /// </summary>
        private bool ownsName = true;
        private QualifiedName name = null;
        public XmlNode() {
            namespaces = new ObjectList();
            attributes = new ObjectList();
            name = new QualifiedName();
            ownsName = true;
        }
        /// <summary>
        /// Builds a new QualifiedName from the parts and keeps the given attribute and namespace
        /// lists as they are; the node is not linked into the parent's child list, which still
        /// needs AppendChild or an insert.
        /// </summary>
        public XmlNode(XmlNode parent, string qualifiedName, string namespaceUri, string prefix, string localName, ObjectList attributes, ObjectList namespaces, int nodeIndex, int nodeLevel) {
            this.parent = parent;
            this.name = new QualifiedName(prefix, localName, qualifiedName, namespaceUri);
            this.ownsName = true;
            this.attributes = attributes;
            this.namespaces = namespaces;
            this.nodeIndex = nodeIndex;
            this.nodeLevel = nodeLevel;
        }
        /// <summary>
        /// Keeps the passed name object and marks it as not owned, so the first rename through
        /// EnsureIdentity switches to a new object instead of changing the shared one.
        /// </summary>
        internal XmlNode(XmlNode parent, QualifiedName name, ObjectList attributes, ObjectList namespaces, int nodeIndex, int nodeLevel) {
            this.parent = parent;
            this.name = name;
            this.ownsName = false;
            this.attributes = attributes;
            this.namespaces = namespaces;
            this.nodeIndex = nodeIndex;
            this.nodeLevel = nodeLevel;
        }
        public int GetNodeIndex() {
            return nodeIndex;
        }
        public void SetNodeIndex(int nodeIndex) {
            this.nodeIndex = nodeIndex;
        }
        public int GetLineStart() {
            return lineStart;
        }
        public void SetLineStart(int lineStart) {
            this.lineStart = lineStart;
        }
        public void SetLineEnd(int lineEnd) {
            this.lineEnd = lineEnd;
        }
        public int GetLineEnd() {
            return lineEnd;
        }
        public void SetNodeLevel(int nodeLevel) {
            this.nodeLevel = nodeLevel;
        }
        public int GetNodeLevel() {
            return nodeLevel;
        }
        public ObjectList GetNamespaces() {
            return namespaces;
        }
        public ObjectList GetAttributes() {
            return attributes;
        }
        /// <summary>
        /// Returns the value of the first attribute whose local name equals localName, ignoring
        /// prefixes, or an empty string when none matches, so a missing attribute and an empty one
        /// look the same.
        /// </summary>
        public string GetAttributeValue(string localName) {
            for (int i = 0; i < attributes.Count; i++) {
                AttributeEntry2 attribute = (AttributeEntry2)attributes[i];
                if (attribute.GetLocalName().Equals(localName))return attribute.GetValue();
            }
            return "";
        }
        public string GetName5() {
            return name.QualifiedName2;
        }
        public string GetValue() {
            // Reads the name's NamespaceUri; SetValue writes the same property through
            // EnsureIdentity.
            return name.NamespaceUri;
        }
        public void SetValue(string value) {
            EnsureIdentity().NamespaceUri = value;
        }
        public string GetUri() {
            // Reads the name's Prefix, which SetUri writes.
            return name.Prefix;
        }
        public void SetUri(string value) {
            EnsureIdentity().SetPrefix(value);
        }
        public string GetQualifiedName() {
            return name.GetFullPath();
        }
        public string GetLocalName() {
            return name.LocalName;
        }
        public void SetLocalName(string localName) {
            EnsureIdentity().SetLocalName(localName);
        }
        /// <summary>
        /// Builds the path recursively from the root down, each level adding '/' and its GetName5
        /// value; for a root named a with a child b, the child's path is /a/b.
        /// </summary>
        public string GetPath() {
            string result = "";
            if (parent != null)result = parent.GetPath();
            return result + "/" + GetName5();
        }
        public int GetChildCount() {
            return childCount;
        }
        public XmlNode GetFirstChild() {
            return firstChild;
        }
        public XmlNode GetLastChild() {
            return lastChild;
        }
        public XmlNode GetNextSibling() {
            return nextSibling;
        }
        public XmlNode GetPreviousSibling() {
            return previousSibling;
        }
        public XmlNode GetParent() {
            return parent;
        }
        /// <summary>
        /// Makes sure name is an object this node owns before a setter changes it: a shared or
        /// missing name is replaced by a new QualifiedName constructed from it, and ownsName is set
        /// so later calls reuse that object.
        /// </summary>
        internal QualifiedName EnsureIdentity() {
            if (name == null || ownsName == false) {
                name = new QualifiedName(name);
                ownsName = true;
            }
            return name;
        }
        /// <summary>
        /// Replaces the name with a new owned object, leaving any previously shared one untouched.
        /// </summary>
        public void SetIdentity(string first, string second, string third) {
            this.name = new QualifiedName(first, second, third);
            this.ownsName = true;
        }
        public int CountChildren() {
            return childCount;
        }
        public ObjectList GetElements() {
            return GetChildList(true);
        }
        /// <summary>
        /// Builds the list once and returns the same ObjectList on later calls with the same
        /// filter; asking for the other filter rebuilds and overwrites the cache, and any insert or
        /// remove clears it. Callers receive the cache itself, not a copy. With elementsOnly,
        /// AttributeNode and NamespaceNode children are left out because IsElement is false for
        /// them.
        /// </summary>
        public ObjectList GetChildList(bool elementsOnly) {
            if (childCache == null || childCacheElementsOnly != elementsOnly) {
                childCache = new ObjectList(childCount);
                childCacheElementsOnly = elementsOnly;
                for (XmlNode child = firstChild; child != null; child = child.nextSibling) {
                    if (elementsOnly) {
                        if (child.IsElement()) {
                            childCache.Add(child);
                        }
                    }
                    else {
                        childCache.Add(child);
                    }
                }
            }
            return childCache;
        }
        public int GetSiblingCount(string value) {
            // Returns the parent's child count, which includes this node; a root returns 0.
            if (parent != null)return parent.childCount;
            return 0;
        }
        /// <summary>
        /// Looks for a declaration on this node whose prefix or URI equals the argument and returns
        /// its URI, then repeats on each ancestor, so the nearest declaration wins; when nothing
        /// matches up to the root, an empty string is returned.
        /// </summary>
        public string ResolveNamespace(string prefixOrUri) {
            for (int i = 0; i < namespaces.Count; i++) {
                XmlNamespace ns = (XmlNamespace)namespaces[i];
                if (ns.GetPrefix().Equals(prefixOrUri) || ns.GetUri().Equals(prefixOrUri))return ns.GetUri();
            }
            if (parent == null)return "";
            return parent.ResolveNamespace(prefixOrUri);
        }
        /// <summary>
        /// Splits pathText on '/' and evaluates it from this node with prefix resolution on, all
        /// node kinds counted and non-strict name tests. For a/b[2], the first step finds this
        /// node's first child matching a, and the next step finds that child's second child
        /// matching b.
        /// </summary>
        public XmlNode SelectNode(string pathText) {
            DottedNameTokenizer path = new DottedNameTokenizer(pathText, "/");
            path._gfJ(true);
            return Select(path);
        }
        public XmlNode Select(DottedNameTokenizer path) {
            return SelectMatching(path, false);
        }
        /// <summary>
        /// matchSelf makes the first step test this node itself instead of searching its children.
        /// </summary>
        public XmlNode SelectMatching(DottedNameTokenizer path, bool matchSelf) {
            return EvaluatePath(path, matchSelf, true, false, false);
        }
        /// <summary>
        /// Takes one step from the tokenizer, picks a node for it, and recurses on that node for
        /// the next step, always with matchSelf false; the final result is null as soon as any step
        /// selects nothing.
        /// </summary>
        public XmlNode EvaluatePath(DottedNameTokenizer path, bool matchSelf, bool resolvePrefixes, bool elementsOnly, bool strict) {
            XmlNode result = null;
            string step = path._Gkg();
            if (step.Equals(".")) {
                result = this;
            }
            else if (step.Equals("..") || step.Equals("Parent::") || step.Equals("++")) {
                result = parent;
            }
            else if (step.Equals("next()") || step.Equals("following-sibling::*[1]")) {
                result = nextSibling;
            }
            else if (step.Equals("prev()") || step.Equals("preceding-sibling::*[1]")) {
                result = previousSibling;
            }
            else if (step.Equals("last()")) {
                result = this;
                while (result.nextSibling != null)result = result.nextSibling;
            }
            else if (step.Equals("child::*[1]") || step.Equals("--")) {
                result = firstChild;
            }
            else {
                // Any other step is a name test, optionally followed by one bracketed predicate
                // that is split off here; item[2] leaves step item and predicate 2.
                int position;
                int end;
                string predicate;
                position = step.IndexOf("[", StringComparison.Ordinal);
                predicate = "";
                if (position > -1) {
                    end = step.IndexOf("]", position, StringComparison.Ordinal);
                    predicate = StringUtil._Cad(step, position + 1, end).Trim();
                    step = StringUtil._Cad(step, 0, position).Trim();
                }
                // A prefix such as ns in ns:item is replaced by the URI it resolves to, joined
                // with '/', so with ns bound to urn:a the step becomes urn:a/item; an unbound
                // prefix ends the whole evaluation with null.
                if (resolvePrefixes) {
                    position = step.IndexOf(":", StringComparison.Ordinal);
                    if (position != -1) {
                        string uri = ResolveNamespace(StringUtil._Cad(step, 0, position).Trim());
                        if (uri.Length == 0)
                            return null;
                        if (uri.EndsWith("/", StringComparison.Ordinal) == false)uri = uri + "/";
                        step = uri + StringUtil._05G(step, position + 1).Trim();
                    }
                }
                // In self-matching mode this node must pass the name test itself; an empty step
                // skips the test.
                if (matchSelf && step.Length > 0 && MatchesNodeTest(step, strict) == false)return null;
                // Predicates are applied only when there are children to search or this node is
                // being tested itself; otherwise control reaches the branch further down, which
                // finds nothing for a childless node.
                if (predicate.Length > 0 && (firstChild != null || matchSelf)) {
                    // A purely numeric predicate is a 1-based position.
                    if (IsNumber(predicate)) {
                        position = ParseNumber(predicate);
                        // A childless node tested against itself satisfies only position 1.
                        if (firstChild == null && matchSelf) {
                            if (position != 1)
                                return null;
                        }
                        else {
                            // Positions past childCount are rejected up front, counting every
                            // child whatever its kind.
                            if (position < 1 || position > childCount)return null;
                            if (matchSelf == false) {
                                // With an empty name, [3] returns the third entry of GetChildList
                                // for the current filter.
                                if (step.Length == 0) {
                                    result = (XmlNode)GetChildList(elementsOnly)[position - 1];
                                }
                                else {
                                    // With a name, the counter drops by one for each matching
                                    // child and the walk stops when it reaches zero; for b[2] over
                                    // children b, c, b the second b is returned, and fewer matches
                                    // than the position leave result null.
                                    result = firstChild;
                                    while (result != null) {
                                        // When elementsOnly is set, non-elements are passed over
                                        // without being counted.
                                        if (elementsOnly && result.IsElement() == false) {
                                            result = result.nextSibling;
                                            continue;
                                        }
                                        if (result.MatchesNodeTest(step, strict))position--;
                                        if (position == 0) {
                                            break;
                                        }
                                        result = result.nextSibling;
                                    }
                                }
                            }
                            else if (position != 1) {
                                return null;
                            }
                        }
                    }
                    else if (predicate.StartsWith("@", StringComparison.Ordinal)) {
                        string attributeName = "";
                        string attributeValue = "";
                        // The '=' counts only when at least one character separates it from '@';
                        // otherwise everything after '@' is taken as the name.
                        if ((position = predicate.IndexOf("=", 1, StringComparison.Ordinal)) > 1) {
                            attributeName = StringUtil._Cad(predicate, 1, position).Trim();
                            position++;
                            end = predicate.Length - 1;
                            // Quote characters equal to the last character are stripped from both
                            // ends of the value; for @id="5" the start moves past the opening
                            // quote to 5 and the end moves back from the closing quote, leaving 5.
                            char quote = predicate[end];
                            if (quote == '"' || quote == '\'') {
                                while (position <= end && predicate[position] == quote) {
                                    position++;
                                }
                            }
                            quote = predicate[end];
                            if (quote == '"' || quote == '\'') {
                                while (end >= position && predicate[end] == quote) {
                                    end--;
                                }
                            }
                            attributeValue = StringUtil._Cad(predicate, position, end + 1).Trim();
                        }
                        else {
                            attributeName = StringUtil._05G(predicate, 1).Trim();
                        }
                        // When searching children, the first child that passes the name test and
                        // has the attribute with that value is chosen; when testing itself, only
                        // this node's attributes are checked.
                        if (matchSelf == false) {
                            result = firstChild;
                            while (result != null) {
                                if (result.MatchesNodeTest(step, strict) && result.HasAttribute(attributeName, attributeValue))break;
                                result = result.nextSibling;
                            }
                        }
                        else if (HasAttribute(attributeName, attributeValue) == false)return null;
                    }
                    else if (predicate.StartsWith("last()", StringComparison.Ordinal)) {
                        end = 0;
                        if ((position = predicate.IndexOf("-", StringComparison.Ordinal)) > -1) {
                            string offsetText = StringUtil._05G(predicate, position + 1).Trim();
                            if (IsNumber(offsetText))end = ParseNumber(offsetText);
                            else return null;
                        }
                        result = lastChild;
                        while (result != null) {
                            if (result.MatchesNodeTest(step, strict)) {
                                if (end == 0)break;
                                end--;
                            }
                            result = result.previousSibling;
                        }
                    }
                    else {
                        return null;
                    }
                }
                else if (matchSelf == false) {
                    result = firstChild;
                    while (result != null) {
                        if (result.MatchesNodeTest(step, strict))break;
                        result = result.nextSibling;
                    }
                }
            }
            // In self-matching mode evaluation continues from this node whatever the step chose,
            // because the step was a test of this node rather than a move.
            if (matchSelf)result = this;
            // The next step runs on the chosen node only while the tokenizer's _kNI() reports
            // true; a null result stops the walk.
            if (path._kNI() && result != null) {
                return result.EvaluatePath(path, false, resolvePrefixes, elementsOnly, strict);
            }
            return result;
        }
        public bool MatchesName(string nodeTest) {
            return MatchesNodeTest(nodeTest, false);
        }
        /// <summary>
        /// An empty test or '*' accepts any node; anything else is left to the name's Matches with
        /// the strict flag.
        /// </summary>
        public bool MatchesNodeTest(string nodeTest, bool strict) {
            if (nodeTest.Length == 0 || nodeTest.Equals("*")) return true;
            return name.Matches(nodeTest, strict);
        }
        /// <summary>
        /// True for all-digit text; an empty string also counts as a number.
        /// </summary>
        private static bool IsNumber(string value) {
            for (int i = 0; i < value.Length; i++) {
                if (char.IsDigit(value[i]) == false)return false;
            }
            return true;
        }
        /// <summary>
        /// Accumulates decimal digits left to right, so '42' gives 4 and then 42; it is only called
        /// after IsNumber has accepted the text.
        /// </summary>
        private static int ParseNumber(string value) {
            int result = 0;
            for (int i = 0; i < value.Length; i++) {
                result = (result * 10) + (value[i] - '0');
            }
            return result;
        }
        /// <summary>
        /// A prefixed name such as p:id is split so that only attributes with prefix p are
        /// compared, while an unprefixed name matches any prefix; local name and value must both
        /// match exactly.
        /// </summary>
        public bool HasAttribute(string attributeName, string value) {
            string prefix = "";
            int colon;
            if ((colon = attributeName.IndexOf(":", StringComparison.Ordinal)) >= 0) {
                prefix = StringUtil._Cad(attributeName, 0, colon);
                attributeName = StringUtil._05G(attributeName, colon + 1);
            }
            for (int i = 0; i < attributes.Count; i++) {
                AttributeEntry2 attribute = (AttributeEntry2)attributes[i];
                if (prefix.Length <= 0 || attribute.GetPrefix().Equals(prefix)) {
                    if (attribute.GetLocalName().Equals(attributeName) && attribute.GetValue().Equals(value)) {
                        return true;
                    }
                }
            }
            return false;
        }
        /// <summary>
        /// Links node in as this node's next sibling under the same parent, fixing the following
        /// neighbour's back link, the parent's count and lastChild, and the parent's cache.
        /// </summary>
        public void InsertAfter(XmlNode node) {
            node.parent = this.parent;
            node.nextSibling = this.nextSibling;
            node.previousSibling = this;
            this.nextSibling = node;
            if (node.nextSibling != null)node.nextSibling.previousSibling = node;
            if (parent != null) {
                parent.childCount++;
                parent.InvalidateCache();
                if (parent.lastChild == this)parent.lastChild = node;
            }
            InvalidateCache();
        }
        /// <summary>
        /// Sets the parent first, then places node after the current last child; for a node with no
        /// children, InsertAfterNode's first-insert path makes it the only child.
        /// </summary>
        public void AppendChild(XmlNode node) {
            node.parent = this;
            InsertAfterNode(lastChild, node);
        }
        /// <summary>
        /// Increments childCount before linking. A null anchor or an empty list makes node the new
        /// first child instead of inserting it after anything.
        /// </summary>
        private void InsertAfterNode(XmlNode anchor, XmlNode node) {
            childCount++;
            if (firstChild == null || lastChild == null || anchor == null) {
                InsertFirst(node);
                return;
            }
            XmlNode following = anchor.nextSibling;
            anchor.nextSibling = node;
            node.previousSibling = anchor;
            node.nextSibling = following;
            // Inserting after the last child makes node the new last child.
            if (following == null)lastChild = node;
            else following.previousSibling = node;
            InvalidateCache();
        }
        /// <summary>
        /// On an empty list node becomes both first and last with its sibling links cleared;
        /// otherwise it is put in front of the current first child.
        /// </summary>
        private void InsertFirst(XmlNode node) {
            if (firstChild == null) {
                firstChild = node;
                lastChild = node;
                node.previousSibling = null;
                node.nextSibling = null;
            }
            else {
                node.nextSibling = firstChild;
                firstChild.previousSibling = node;
                firstChild = node;
            }
            InvalidateCache();
        }
        /// <summary>
        /// Removes whichever descendant the path selects from that node's own parent; a path that
        /// selects nothing, or selects a node without a parent, changes nothing.
        /// </summary>
        public void RemoveByPath(string pathText) {
            XmlNode node = SelectNode(pathText);
            if (node != null && node.parent != null)node.parent.RemoveChild(node);
        }
        /// <summary>
        /// Ignores nodes whose parent is not this node; otherwise the neighbours are linked past
        /// node, and firstChild or lastChild moves when node sat at an end.
        /// </summary>
        public void RemoveChild(XmlNode node) {
            if (node.parent != this)return;
            childCount--;
            XmlNode previous = node.previousSibling;
            XmlNode following = node.nextSibling;
            if (previous == null)firstChild = following;
            else previous.nextSibling = following;
            if (following == null)lastChild = previous;
            else following.previousSibling = previous;
            InvalidateCache();
        }
        /// <summary>
        /// GetChildAt returns null for an index at or past the end, so nothing is removed then; a
        /// negative index yields the first child.
        /// </summary>
        public void RemoveChildAt(int index) {
            XmlNode node = GetChildAt(index);
            if (node != null) {
                RemoveChild(node);
            }
            InvalidateCache();
        }
        private void InvalidateCache() {
            childCache = null;
        }
        public void NoOpHook() {
        }
        /// <summary>
        /// Returns the first child passing the non-strict name test, or null.
        /// </summary>
        public XmlNode FindChildByName(string nodeTest) {
            for (XmlNode child = firstChild; child != null; child = child.nextSibling) {
                if (child.MatchesName(nodeTest))return child;
            }
            return null;
        }
        /// <summary>
        /// Follows index links from the first child: 0 gives the first child, an index equal to or
        /// beyond the count gives null, and a negative index stays on the first child.
        /// </summary>
        public XmlNode GetChildAt(int index) {
            XmlNode result = firstChild;
            while (index-- > 0 && result != null) {
                result = result.nextSibling;
            }
            return result;
        }
        /// <summary>
        /// Collects every child passing the non-strict name test, in order, into a new list on each
        /// call.
        /// </summary>
        public System.Collections.Generic.List<XmlNode> FindChildrenByName(string nodeTest) {
            System.Collections.Generic.List<XmlNode> matches = new System.Collections.Generic.List<XmlNode>();
            for (XmlNode child = firstChild; child != null; child = child.nextSibling) {
                if (child.MatchesName(nodeTest))matches.Add(child);
            }
            return matches;
        }
        /// <summary>
        /// Inserts after the child currently at index, so with children A, B, C, index 1 gives A,
        /// B, X, C; an index past the end finds no anchor and prepends, giving X, A, B, C.
        /// </summary>
        public void InsertChildAt(XmlNode node, int index) {
            XmlNode anchor = GetChildAt(index);
            node.parent = this;
            InsertAfterNode(anchor, node);
        }
        public void InsertChild(XmlNode node, int index) {
            InsertChildAt(node, index);
        }
        /// <summary>
        /// Clears each child's parent link; their sibling links stay in place, which the loop uses
        /// to keep walking.
        /// </summary>
        public void ClearChildren() {
            for (XmlNode child = firstChild; child != null; child = child.nextSibling) {
                child.parent = null;
            }
            firstChild = null;
            lastChild = null;
            InvalidateCache();
            childCount = 0;
        }
        /// <summary>
        /// Null content reads back as an empty string.
        /// </summary>
        public string GetContent() {
            if (content != null) {
                return content.ToString();
            }
            return "";
        }
        /// <summary>
        /// Null or empty text discards the builder; other text replaces the contents, reusing an
        /// existing builder after truncating it.
        /// </summary>
        public void SetContent(string text) {
            if (text == null || text.Length == 0) {
                content = null;
                return;
            }
            if (content == null) {
                content = new System.Text.StringBuilder();
            }
            else {
                content.Length = 0;
            }
            content.Append(text);
        }
        /// <summary>
        /// Creates the builder on first use and appends; appending null or empty text leaves the
        /// content unchanged.
        /// </summary>
        public void AppendContent(string text) {
            if (content == null) {
                content = new System.Text.StringBuilder();
            }
            content.Append(text);
        }
        /// <summary>
        /// MemberwiseClone makes a shallow copy: the clone shares the parent, sibling and child
        /// links, the attribute and namespace lists, the name object, the content builder and the
        /// child cache with this node.
        /// </summary>
        public override object Clone() {
            return this.MemberwiseClone();
        }
        /// <summary>
        /// Node kind checks that subclasses override; IsElement returning false is what removes a
        /// node from element-only listings.
        /// </summary>
        public virtual bool IsAttribute() {
            return false;
        }
        public virtual bool IsNamespace() {
            return false;
        }
        public virtual bool IsElement() {
            return true;
        }
    }
    /// <summary>
    /// A node kind holding attribute text in textValue; it is built with no name and no attribute
    /// or namespace lists, and it reports itself as an attribute, not an element.
    /// </summary>
    internal class AttributeNode : XmlNode {
        public string textValue;
        internal AttributeNode(XmlNode parent, string textValue, int nodeIndex, int nodeLevel) : base(parent, (QualifiedName)null, null, null, nodeIndex, nodeLevel) {
            this.textValue = textValue;
        }
        public override bool IsAttribute() {
            return true;
        }
        public override bool IsElement() {
            return false;
        }
    }
    /// <summary>
    /// A node kind holding a URI in uriValue; it is built with no name and no attribute or
    /// namespace lists, and it reports itself as a namespace, not an element.
    /// </summary>
    internal class NamespaceNode : XmlNode {
        public string uriValue;
        internal NamespaceNode(XmlNode parent, string uriValue, int nodeIndex, int nodeLevel) : base(parent, (QualifiedName)null, null, null, nodeIndex, nodeLevel) {
            this.uriValue = uriValue;
        }
        public override bool IsNamespace() {
            return true;
        }
        public override bool IsElement() {
            return false;
        }
    }
    /// <summary>
    /// One namespace declaration pairing a URI with a prefix, with an isImplicit flag that is only
    /// stored and returned here.
    /// </summary>
    internal class XmlNamespace : CancellableBase {
        private string uri;
        private string prefix;
        private bool isImplicit;
        public XmlNamespace() : this("", "") {
        }
        public XmlNamespace(string uri, string prefix) {
            this.uri = uri;
            this.prefix = prefix;
        }
        public string GetUri() {
            return this.uri;
        }
        public string GetPrefix() {
            return this.prefix;
        }
        public bool IsImplicit() {
            return this.isImplicit;
        }
        public void SetUri(string uri) {
            this.uri = uri;
        }
        public void SetPrefix(string prefix) {
            this.prefix = prefix;
        }
        public void SetImplicit(bool isImplicit) {
            this.isImplicit = isImplicit;
        }
        /// <summary>
        /// In both branches a string argument is in effect compared with the stored URI, since
        /// putting the same prefix and ':' in front of both sides does not change equality; other
        /// objects go to the base Equals9.
        /// </summary>
        public override bool Equals9(object other) {
            if (other is string) {
                string text = (string)other;
                if (text.IndexOf(":", StringComparison.Ordinal) > 0) {
                    return (this.prefix + ":" + text).Equals(this.prefix + ":" + this.uri);
                }
                else {
                    return text.Equals(this.uri);
                }
            }
            return base.Equals9(other);
        }
        public override int GetHashCode() {
            return base.GetHashCode();
        }
        /// <summary>
        /// Renders the declaration as an attribute: a prefix of xmlns gives xmlns="uri", and any
        /// other prefix p gives xmlns:p="uri".
        /// </summary>
        public override string ToString() {
            TextBuilder builder = new TextBuilder();
            builder.AppendString("xmlns");
            if (!prefix.Equals("xmlns"))builder.AppendString(":" + prefix);
            builder.AppendString("=\"" + uri + "\"");
            return builder.ToText();
        }
        /// <summary>
        /// Shallow copy; all fields are strings or a bool, so the copy can be changed
        /// independently.
        /// </summary>
        public override object Clone() {
            return this.MemberwiseClone();
        }
        public bool MatchesUri(string value) {
            return StringUtil._f4b(uri, value);
        }
    }
}
