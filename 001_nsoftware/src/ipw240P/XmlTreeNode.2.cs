/*
 * Models one XML tree node. Parent, sibling and first/last child references form a doubly linked
 * child list, kept alongside attribute and namespace collections, optional text and source
 * offsets. The insert and remove methods keep childCount, the end links and the neighbour links
 * consistent, and they clear the ChildList cache that GetChildren fills lazily. SelectNode
 * resolves a '/'-tokenized path one step at a time from the node reached so far, and filters
 * candidates with MatchesName, HasAttribute and LookupNamespace. The name record may be shared
 * between nodes, so GetOwnNameInfo copies it before it is changed.
 */
using System;
using System.Text;
namespace ipw240P 
{
    internal class XmlTreeNode : euQ {
        private XmlTreeNode parent;
        private XmlTreeNode previous;
        private XmlTreeNode next;
        private XmlTreeNode firstChild;
        private XmlTreeNode lastChild;
        internal eaa Namespaces = new eaa ();
        internal eaa Attributes = new eaa ();
        /// <summary>
        /// Lazily built snapshot of the children returned by GetChildren. Each method that changes
        /// the child links sets it back to null, so the next call rebuilds it.
        /// </summary>
        internal eaa ChildList;
        /// <summary>
        /// Created only when text is first set or appended; while it is null, GetText reads back an
        /// empty string.
        /// </summary>
        private StringBuilder text;
        internal int StartOffset;
        internal int ContentOffset;
        internal int EndOffset;
        internal int CloseOffset;
        /// <summary>
        /// Counts every kind of child, including text and comment nodes. Each insert and remove
        /// updates it rather than recomputing it.
        /// </summary>
        private int childCount = 0;
        /// <summary>
        /// False when nameInfo is shared with another node. GetOwnNameInfo then copies the record
        /// before any change, so the other node is unaffected.
        /// </summary>
        private bool ownsNameInfo = true;
        private MIP nameInfo = new MIP ();
        public XmlTreeNode() {
        }
        /// <summary>
        /// Builds a private name record from the parts, passed in the order uri, qualifiedName,
        /// name, prefix. The attribute and namespace collections are kept by reference.
        /// </summary>
        public XmlTreeNode(XmlTreeNode parent, String name, String prefix, String uri, String qualifiedName, eaa attributes, eaa namespaces, int startOffset, int endOffset) {
            this.parent = parent;
            nameInfo = new MIP(uri, qualifiedName, name, prefix);
            ownsNameInfo = true;
            Attributes = attributes;
            this.Namespaces = namespaces;
            StartOffset = startOffset;
            EndOffset = endOffset;
        }
        /// <summary>
        /// Shares the caller's name record, so a later SetName or SetPrefix forces a copy first.
        /// Text and comment nodes pass null here.
        /// </summary>
        internal XmlTreeNode(XmlTreeNode parent, MIP info, eaa attributes, eaa namespaces, int startOffset, int endOffset) {
            this.parent = parent;
            nameInfo = info;
            ownsNameInfo = false;
            Attributes = attributes;
            this.Namespaces = namespaces;
            StartOffset = startOffset;
            EndOffset = endOffset;
        }
        public String GetName()
        {
            return nameInfo.I;
        }
        public String GetPrefix()
        {
            return nameInfo.xcv;
        }
        public void SetPrefix(String value)
        {
            this.GetOwnNameInfo().xcv = value;
        }
        public String GetNamespaceUri()
        {
            return nameInfo.xcu;
        }
        public String GetQualifiedName()
        {
            return nameInfo.Q;
        }
        public void SetName(String value)
        {
            this.GetOwnNameInfo().R(value);
        }
        /// <summary>
        /// Builds the path recursively from the root: a node "b" under root "a" yields "/a/b".
        /// </summary>
        public String GetPath()
        {
            String path = "";
            if (parent != null) {
                path = parent.GetPath();
            }
            return path + "/" + GetName();
        }
        public int GetChildCount()
        {
            return childCount;
        }
        public XmlTreeNode GetFirstChild()
        {
            return firstChild;
        }
        public XmlTreeNode GetNextSibling()
        {
            return next;
        }
        public XmlTreeNode GetParent()
        {
            return parent;
        }
        /// <summary>
        /// Copy-on-write: a shared or missing record is replaced by a new MIP built from the
        /// current one. The node then marks itself as owner, so later edits reuse that record.
        /// </summary>
        internal MIP GetOwnNameInfo() {
            if (nameInfo == null || !ownsNameInfo) {
                nameInfo = new MIP(nameInfo);
                ownsNameInfo = true;
            }
            return nameInfo;
        }
        /// <summary>
        /// Replaces the name record outright with a new owned one, which ends any sharing.
        /// </summary>
        public void SetName(String first, String second, String third) {
            nameInfo = new MIP(first, second, third);
            ownsNameInfo = true;
        }
        public int CountChildren()
        {
            return childCount;
        }
        public eaa GetElementChildren()
        {
            return GetChildren(true);
        }
        /// <summary>
        /// The flag matters only when the cache is built. Later calls return the cached ChildList
        /// whatever flag they pass, until a structural change clears it.
        /// </summary>
        public eaa GetChildren(bool elementsOnly)
        {
            if (ChildList == null)
            {
                ChildList = new eaa(childCount);
                for (XmlTreeNode child = firstChild; child != null; child = child.next)
                {
                    if (elementsOnly)
                    {
                        if (child.IsElement()) ChildList.Add(child);
                    }
                    else ChildList.Add(child);
                }
            }
            return ChildList;
        }
        /// <summary>
        /// Checks this node's declarations in order and matches the key against either the prefix
        /// or the URI, returning the URI. Otherwise it climbs to the parent, and returns "" at the
        /// root. For example, prefix "x" with URI "urn:a" answers both "x" and "urn:a" with
        /// "urn:a".
        /// </summary>
        public String LookupNamespace(String key)
        {
            for (int index = 0; index < this.Namespaces.Count; index++) {
                XmlNamespaceDeclaration declaration = (XmlNamespaceDeclaration) this.Namespaces[index];
                if (declaration.GetPrefix().Equals(key) || declaration.GetUri().Equals(key))
                    return declaration.GetUri();
            }
            return parent != null ? parent.LookupNamespace(key) : "";
        }
        public XmlTreeNode SelectNode(String path)
        {
            euy tokens = new euy(path, "/");
            tokens.V(true);
            return SelectNode (tokens);
        }
        public XmlTreeNode SelectNode(euy tokens)
        {
            return this.SelectNode(tokens, false);
        }
        public XmlTreeNode SelectNode(euy tokens, bool matchSelf)
        {
            return this.SelectNode(tokens, matchSelf, true, false);
        }
        /// <summary>
        /// Takes one step from tokens and resolves it relative to this node. With matchSelf, the
        /// step is tested against this node instead of its children, and on success this node is
        /// the result.
        /// </summary>
        public XmlTreeNode SelectNode(euy tokens, bool matchSelf, bool resolvePrefixes, bool elementsOnly)
        {
            XmlTreeNode result = null;
            String step = tokens.vH();
            if (step.Equals("."))
            {
                result = this;
            }
            else if (!(!step.Equals("..") && !step.Equals("Parent::")) || step.Equals("++"))
            {
                // Reached for "..", "Parent::" or "++".
                result = parent;
            }
            else if (step.Equals("next()") || step.Equals("following-sibling::*[1]"))
            {
                result = next;
            }
            else if (step.Equals("prev()") || step.Equals("preceding-sibling::*[1]"))
            {
                result = previous;
            }
            else if (step.Equals("last()"))
            {
                result = this;
                for (; result.next != null; result = result.next)
                {
                }
            }
            else if (step.Equals("child::*[1]") || step.Equals("--"))
            {
                result = firstChild;
            }
            else
            {
                // Ordinary step: a name or prefix:name, optionally followed by a bracketed
                // predicate.
                int start = 0;
                int end = 0;
                String predicate = "";
                // The '[' index and the next ']' index separate the predicate from the name part,
                // and both parts are trimmed.
                if ((start = step.IndexOf("[", StringComparison.Ordinal)) > -1)
                {
                    end = step.IndexOf("]", start, StringComparison.Ordinal);
                    predicate = euT.Sy(step, start + 1, end).Trim();
                    step = euT.Sy(step, 0, start).Trim();
                }
                // The prefix is replaced by its namespace URI before the name test. An undeclared
                // prefix makes the whole selection return null.
                if (resolvePrefixes && !((start = step.IndexOf(":", StringComparison.Ordinal)) == -1))
                {
                    String uri = LookupNamespace(euT.Sy(step, 0, start).Trim());
                    if (uri.Length == 0)
                    {
                        return null;
                    }
                    if (!uri.EndsWith("/", StringComparison.Ordinal))
                    {
                        uri += '/';
                    }
                    step = uri + euT.JC(step, start + 1).Trim();
                }
                // With matchSelf, a name that does not match ends the search at once.
                if (matchSelf && step.Length > 0 && !MatchesName(step))
                {
                    return null;
                }
                // Because | binds tighter than &&, a predicate is applied only when this node has
                // children or matchSelf is set. Otherwise control falls to the plain search below,
                // which finds nothing on a childless node.
                if (predicate.Length > 0 && firstChild != null | matchSelf)
                {
                    if (IsNumber(predicate))
                    {
                        start = ParseNumber(predicate);
                        if (firstChild == null & matchSelf)
                        {
                            if (!(start == 1))
                                return null;
                        }
                        else
                        {
                            // The bound is childCount, which counts all children, not only those
                            // that match the step.
                            if (start < 1 || start > childCount)
                            {
                                return null;
                            }
                            if (!matchSelf)
                            {
                                // With no name, the one-based position indexes the GetChildren
                                // list directly.
                                if (step.Length == 0)
                                {
                                    result = (XmlTreeNode) GetChildren(elementsOnly)[start - 1];
                                }
                                else
                                {
                                    // Counts down on each child whose name matches. For "item[2]",
                                    // start is 2: the first item makes it 1, and the second makes
                                    // it 0 and is returned. If there are too few matches, result
                                    // ends as null.
                                    result = firstChild;
                                    while (result != null) {
                                        if (elementsOnly && !result.IsElement())
                                        {
                                            result = result.next;
                                        }
                                        else
                                        {
                                            if (result.MatchesName(step))
                                            {
                                                start--;
                                            }
                                            if (start == 0)
                                            {
                                                break;
                                            }
                                            result = result.next;
                                        }
                                    }
                                }
                            }
                            else if (!(start == 1))
                                return null;
                        }
                    }
                    else if (predicate.StartsWith("@", StringComparison.Ordinal))
                    {
                        // Handles "@name" and "@name=value". For "@id='7'", '=' is at 3; start
                        // moves to 4 and then past the quote to 5, and end moves back from 6 to 5,
                        // so the value comes from index 5 up to 6.
                        String attrName = "";
                        String attrValue = "";
                        // An '=' directly after '@' does not count as a separator, and that text
                        // goes down the name-only branch.
                        if ((start = predicate.IndexOf("=", 1, StringComparison.Ordinal)) > 1)
                        {
                            attrName = euT.Sy(predicate, 1, start).Trim();
                            start++;
                            end = predicate.Length - 1;
                            // The quote character is whatever ends the predicate, so a leading
                            // quote is stripped only if it is that same character.
                            char quote = predicate[end];
                            if (quote == '"' || quote == '\'')
                            {
                                while (start <= end && predicate[start] == quote)
                                {
                                    start++;
                                }
                            }
                            quote = predicate[end];
                            if (quote == '"' || quote == '\'')
                            {
                                while (end >= start && predicate[end] == quote)
                                {
                                    end--;
                                }
                            }
                            attrValue = euT.Sy(predicate, start, end + 1).Trim();
                        }
                        else
                        {
                            // With no value, attrValue stays "", so HasAttribute matches only an
                            // attribute whose value is empty.
                            attrName = euT.JC(predicate, 1).Trim();
                        }
                        if (!matchSelf)
                        {
                            result = firstChild;
                            for (; result != null; result = result.next)
                            {
                                if (result.MatchesName(step) && result.HasAttribute(attrName, attrValue))
                                {
                                    break;
                                }
                            }
                        }
                        else if (!HasAttribute(attrName, attrValue))
                        {
                            return null;
                        }
                    }
                    else if (predicate.StartsWith("last()", StringComparison.Ordinal))
                    {
                        // Handles "last()" and "last()-n". Here end counts how many earlier
                        // matches to skip while walking backwards, so "item[last()-1]" returns the
                        // second-to-last item. A bare "last()-" gives an empty offset, which
                        // IsNumber accepts and ParseNumber reads as 0.
                        end = 0;
                        if ((start = predicate.IndexOf("-", StringComparison.Ordinal)) > -1)
                        {
                            String offsetText = euT.JC(predicate, start + 1).Trim();
                            if (IsNumber(offsetText))
                            {
                                end = ParseNumber(offsetText);
                            }
                            else
                            {
                                return null;
                            }
                        }
                        result = lastChild;
                        for (; result != null; result = result.previous)
                        {
                            if (result.MatchesName(step))
                            {
                                if (end == 0)
                                {
                                    break;
                                }
                                end--;
                            }
                        }
                    }
                    else
                    {
                        return null;
                    }
                }
                else if (!matchSelf)
                {
                    result = firstChild;
                    for (; result != null; result = result.next)
                    {
                        if (result.MatchesName(step))
                        {
                            break;
                        }
                    }
                }
            }
            // After a successful self test, the result is this node, even if a predicate branch
            // walked the children.
            if (matchSelf)
            {
                result = this;
            }
            // When vv() holds and a node was found, resolution continues from that node with
            // matchSelf turned off.
            if (tokens.vv() && result != null)
            {
                return result.SelectNode(tokens, false, resolvePrefixes, elementsOnly);
            }
            else
                return result;
        }
        /// <summary>
        /// An empty name or "*" matches any node; other names go to the name record's test.
        /// </summary>
        public bool MatchesName(String name)
        {
            if (name.Length == 0 || name.Equals("*"))
            {
                return true;
            }
            return nameInfo.l(name);
        }
        private static bool IsNumber(String value) {
            for (int index = 0; index < value.Length; index++) {
                if (!char.IsDigit(value[index])) {
                        return false;
                    }
            }
            return true;
        }
        /// <summary>
        /// Accumulates digits from left to right: "12" gives 1, then 1*10+2 = 12.
        /// </summary>
        private static int ParseNumber(String value) {
            int number = 0;
            for (int index = 0; index < value.Length; index++) {
                number = number * 10 + (value[index] - '0');
            }
            return number;
        }
        /// <summary>
        /// For a "p:name" argument, the prefix must equal k() and only the local part is compared
        /// with V(). The value must equal q() exactly, so "" matches only an empty value.
        /// </summary>
        public bool HasAttribute(String name, String value) {
            String prefix = "";
            int colon = name.IndexOf(":", StringComparison.Ordinal);
            if (!(colon < 0)) {
                prefix = euT.Sy(name, 0, colon);
                name = euT.JC(name, colon + 1);
            }
            int index = 0;
            while (index < Attributes.Count) {
                MIu attribute = (MIu) Attributes[index];
                if (prefix.Length > 0 && !attribute.k().Equals(prefix)) {
                } else if (attribute.V().Equals(name) && attribute.q().Equals(value)) {
                    return true;
                }
                index++;
            }
            return false;
        }
        /// <summary>
        /// Links node as this node's next sibling, then fixes the back link of the following
        /// sibling and the parent's lastChild, count and cache. Any old neighbours of node are not
        /// touched, so node should not already sit in a list.
        /// </summary>
        public void InsertAfter(XmlTreeNode node)
        {
            node.parent = parent;
            node.next = next;
            node.previous = this;
            next = node;
            if (node.next != null) node.next.previous = node;
            if (parent != null) {
                parent.childCount++;
                if ((object)parent.lastChild == (object)this) parent.lastChild = node;
                parent.ChildList = null;
            }
            ChildList = null;
        }
        public void AppendChild(XmlTreeNode node) {
            node.parent = this;
            this.InsertChildAfter(lastChild, node);
        }
        /// <summary>
        /// An empty list or a null anchor leads to a prepend, so a null value for after never means
        /// append.
        /// </summary>
        private void InsertChildAfter(XmlTreeNode after, XmlTreeNode node) {
            childCount++;
            if (!(firstChild != null && lastChild != null) || after == null) {
                PrependChild(node);
            }
            else {
                XmlTreeNode following = after.next;
                after.next = node;
                node.previous = after;
                node.next = following;
                if (following == null) {
                    lastChild = node;
                }
                else {
                    following.previous = node;
                }
                ChildList = null;
            }
        }
        private void PrependChild(XmlTreeNode node) {
            XmlTreeNode first = firstChild;
            if (first == null) {
                lastChild = firstChild = node;
                node.next = null;
                node.previous = null;
            }
            else {
                node.next = firstChild;
                firstChild.previous = node;
                firstChild = node;
            }
            ChildList = null;
        }
        /// <summary>
        /// Resolves path from this node but removes the match only when it is a direct child,
        /// because RemoveChild ignores nodes that have another parent.
        /// </summary>
        public void RemoveNode(String path) {
            XmlTreeNode node = SelectNode(path);
            if (node != null)
                this.RemoveChild(node);
        }
        /// <summary>
        /// Unlinks node and patches firstChild or lastChild when node was at either end. The node
        /// keeps its own parent and sibling references.
        /// </summary>
        public void RemoveChild(XmlTreeNode node) {
            if (!((object)node.parent == (object)this))
                return;
            childCount--;
            XmlTreeNode before = node.previous;
            XmlTreeNode after = node.next;
            if (before == null) {
                firstChild = after;
            }
            else {
                before.next = after;
            }
            if (after == null) {
                lastChild = before;
            }
            else {
                after.previous = before;
            }
            ChildList = null;
        }
        public XmlTreeNode FindChild(String name)
        {
            for (XmlTreeNode child = firstChild; child != null; child = child.next)
            {
                if (child.MatchesName(name))
                    return child;
            }
            return null;
        }
        /// <summary>
        /// Steps index times from the first child: a negative index returns the first child, and an
        /// index at or past the end returns null.
        /// </summary>
        public XmlTreeNode GetChildAt(int index)
        {
            XmlTreeNode child = firstChild;
            for (; index-- > 0 && child != null; child = child.next)
            {
            }
            return child;
        }
        /// <summary>
        /// The new node goes after the child at index. With children A and B, index 0 gives A, n,
        /// B, while index 2 finds no child and prepends, giving n, A, B.
        /// </summary>
        public void InsertChildAt(XmlTreeNode node, int index) {
            XmlTreeNode after = this.GetChildAt(index);
            node.parent = this;
            this.InsertChildAfter(after, node);
        }
        /// <summary>
        /// Clears each child's parent and resets the count and the cache; the children's sibling
        /// links stay as they were.
        /// </summary>
        public void RemoveAllChildren() {
            for (XmlTreeNode child = firstChild; child != null; child = child.next)
            {
                child.parent = null;
            }
            firstChild = null;
            lastChild = null;
            ChildList = null;
            childCount = 0;
        }
        public String GetText()
        {
            return text == null ? "" : text.ToString();
        }
        /// <summary>
        /// A null or empty value drops the builder, so GetText returns "". Otherwise the existing
        /// builder is cleared and reused.
        /// </summary>
        public void SetText(String value)
        {
            if ((object)value == null || value.Length == 0)
            {
                text = null;
            }
            else
            {
                if (text == null)
                {
                    text = new StringBuilder();
                }
                else
                {
                    text.Length = 0;
                }
                text.Append(value);
            }
        }
        public void AppendText(String value)
        {
            if (text == null)
            {
                text = new StringBuilder();
            }
            text.Append(value);
        }
        /// <summary>
        /// Shallow copy: the clone shares the links, collections, text builder and name record with
        /// this node.
        /// </summary>
        public override Object Clone() {
            return MemberwiseClone();
        }
        public virtual bool IsText()
        {
            return false;
        }
        public virtual bool IsComment()
        {
            return false;
        }
        public virtual bool IsElement()
        {
            return true;
        }
    }
}
