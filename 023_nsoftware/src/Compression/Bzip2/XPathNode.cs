/*
 * Models a node of a parsed XML tree and resolves simple path expressions against it. Children
 * form a doubly linked list from first to last child, and each child holds its parent; the node
 * also keeps a child count and a lazily built child list that any insertion clears. Select
 * consumes one path step per call and narrows it by an optional [index], [@attr=value] or
 * [last()-n] predicate. It then calls itself on the chosen node while path.U() is true. Name tests
 * go through MatchesName and QualifiedName, attribute tests through HasAttribute, and namespace
 * prefixes through LookupNamespace, which searches up the parent chain.
 */
using System;
using System.Text;

namespace Compression.Bzip2{
    internal sealed class XPathNode : SNy
    {
        private XPathNode m_parent;
        private XPathNode m_previous;
        private XPathNode m_next;
        private XPathNode m_firstChild;
        private XPathNode m_lastChild;
        internal Syi Namespaces;
        internal Syi Attributes;
        internal Syi ChildCache;
        private StringBuilder m_text = null;
        /// <summary>
        /// Builds a root node with an empty name, empty namespace and attribute lists, and no
        /// parent.
        /// </summary>
        public XPathNode()
        {
            Namespaces = new Syi();
            Attributes = new Syi();
            m_name = new QualifiedName();
            m_isRoot = true;
        }
        /// <summary>
        /// Builds a child node; the parent link is stored here, but the node joins the parent's
        /// child list only through AppendChild.
        /// </summary>
        internal XPathNode(XPathNode parent, QualifiedName qname, Syi attributes, Syi namespaces, int type, int line)
        {
            m_parent = parent;
            m_name = qname;
            m_isRoot = false;
            Attributes = attributes;
            Namespaces = namespaces;
            Position = type;
            LineNumber = line;
        }
        public string GetFullName()
        {
            return m_name.FullName;
        }

        public string GetNamespace()
        {
            return m_name.Namespace;
        }

        public string GetPrefix()
        {
            return m_name.Prefix;
        }

        public string GetLocalName()
        {
            return m_name.LocalName;
        }
        /// <summary>
        /// Recurses up to the root, appending a slash and this node's full name at each level, so
        /// the cost grows with depth.
        /// </summary>
        public string GetPath()
        {
            string path = "";
            if (m_parent != null)
            {
                path = m_parent.GetPath();
            }
            return path + "/" + GetFullName();
        }
        public XPathNode GetFirstChild()
        {
            return m_firstChild;
        }

        public XPathNode GetNextSibling()
        {
            return m_next;
        }

        public XPathNode GetParent()
        {
            return m_parent;
        }
        /// <summary>
        /// Lists children in sibling order and keeps the list until an insertion clears ChildCache,
        /// so callers share the same list object.
        /// </summary>
        public Syi GetChildren()
        {
            if (ChildCache == null)
            {
                ChildCache = new Syi(m_childCount);
                for (XPathNode node = m_firstChild; node != null; node = node.m_next)
                {
                    ChildCache.Add(node);
                }
            }
            return ChildCache;
        }

        /**
         * Gets the URI for a prefix.
         *
         * @param prefix Prefix whose URI should be queried.
         * @return Namespace URI bound to the specified prefix.
         */
        public String LookupNamespace(String p)
        {
            // A declaration matches when either its J() or its r() equals p, and its r() is
            // returned; otherwise the search moves to the parent, and if nothing matches by the
            // root the result is an empty string.
            for (int i = 0; i < Namespaces.Count; i++)
            {
                SSU ns = (SSU)Namespaces[i];
                if (ns.J().Equals(p) || ns.r().Equals(p))
                    return ns.r();
            }
            return (m_parent != null) ? m_parent.LookupNamespace(p) : "";
        }

        /**
         * Retrieve node matching path.
         *
         * @param path Request path.
         * @param fromroot True if path starts from the document root.
         * @return XmlNode The matching node, or null if no matching node.
         */
        public XPathNode Select(SNA path, bool fr)
        {
            XPathNode selected = null;
            int sp = 0;
            int ep;

            /*
             * Current token
             */
            String token = path.n();

            // "." keeps this node and ".." moves to the parent, which is null at the root; neither
            // applies a predicate.
            if (token.Equals(".")) 
                selected = this;
            else if (token.Equals(".."))
                selected = this.m_parent;
            else
            {
                /*
                 * Selector value
                 */
                int vs, ve;
                // value holds the bracket contents; without a predicate it stays empty, and only
                // the plain name search near the end applies, which runs when fr is false.
                String value = "";

                /*
                 * Index value / predicate
                 */
                if ((sp = token.IndexOf("[", StringComparison.Ordinal)) > -1)
                {
                    // Splits a bracketed predicate off the step, so "item[2]" leaves token "item"
                    // and value "2".
                    ve = token.IndexOf("]", sp, StringComparison.Ordinal);
                    value = SNj.d(token, sp + 1, ve).Trim();
                    token = SNj.d(token, 0, sp).Trim();
                }

                /*
                 * Namespace predicate
                 */
                if ((sp = token.IndexOf(":", StringComparison.Ordinal)) >= 0)
                {
                    // A prefix is replaced by its bound namespace plus a slash, so "ns:item"
                    // becomes "<uri>/item", the same shape QualifiedName.GetPath builds; an
                    // unbound prefix makes the whole selection null.
                    String uri = LookupNamespace(SNj.d(token, 0, sp).Trim());
                    if (uri.Length == 0)
                    {
                        return null;
                    }
                    if (!uri.EndsWith("/", StringComparison.Ordinal))
                    {
                        uri += "/";
                    }
                    token = uri + SNj.b(token, sp + 1).Trim();
                }

                /*
                 * If we're looking for an exact path, consider this segment of the path
                 */
                if (fr && token.Length > 0)
                {
                    // With fr set, this node itself must carry the step's name, and a mismatch
                    // ends the selection.
                    if (!MatchesName(token))
                        return null;
                }

                /*
                 * Just make sure we're not wasting our time on a node
                 * that doesn't have any children.
                 */
                if (value.Length > 0 && (m_firstChild != null || fr))
                {
                    /*
                     * Solve index
                     */
                    if (IsNumber(value))
                    {
                        /*
                         * Do not require <= m_children.Count here, it may still be required later
                         * in case that this node is a recursive one.
                         */
                        int i = ToNumber(value);
                        // A childless node reached with fr can satisfy only index 1, meaning the
                        // node itself.
                        if (m_firstChild == null && fr)
                        {
                            /*
                             * Index but no children. Math tells that no children.count will
                             * satisfy our index.
                             */
                            if (i != 1) return null;
                        }
                        else
                        {
                            /*
                             * Don't use the element index to read the child, some children
                             * may not match our path, but probably we will have to skip
                             * through many of them to find one matching our path request.
                             */
                            if (i < 1 || i > m_childCount) { return null; }
                            // Indexes are 1-based and bounded by the total child count, even when
                            // only some children match the name.
                            if (!fr)
                            {
                                // Without a name, the index picks the i-th child directly; with a
                                // name, it counts only matching children, so children a, b, a with
                                // "a[2]" end on the third child, and too few matches leave
                                // selected null.
                                if (token.Length == 0)
                                {
                                    selected = (XPathNode)GetChildren()[i - 1];
                                }
                                else
                                {
                                    selected = m_firstChild;
                                    while (selected != null)
                                    {
                                        if (selected.MatchesName(token)) { i--; }
                                        if (i == 0) { break; }
                                        selected = selected.m_next;
                                    }
                                }
                            }
                            else
                            {
                                // Under fr the index refers to this node itself, so only 1 is
                                // accepted.
                                if (i != 1) return null;
                            }
                        }
                    }
                    else if (value.StartsWith("@", StringComparison.Ordinal))
                    {
                        /*
                         * Solve attribute
                         */
                        String name = "";
                        String val = "";
                        // Parses @name=value, stripping repeated quote characters from both ends
                        // when the last character is a quote, so @id="7" gives name id and value
                        // 7; with no '=' the value stays empty, and HasAttribute then looks for an
                        // empty value.
                        if ((sp = value.IndexOf("=", 1, StringComparison.Ordinal)) > 1)
                        {
                            name = SNj.d(value, 1, sp).Trim();
                            sp++;
                            ep = value.Length - 1;
                            char qc = value[ep];
                            if (qc == '\"' || qc == '\'')
                            {
                                while (value[sp] == qc) { sp++; }
                            }
                            qc = value[ep];
                            if (qc == '\"' || qc == '\'')
                            {
                                while (value[ep] == qc) { ep--; }
                            }
                            val = SNj.d(value, sp, ep + 1).Trim();
                        }
                        else
                        {
                            name = SNj.b(value, 1).Trim();
                        }
                        /*
                         * if we're not doing an exact path, then just loop over our children
                         * until we've found one whose name and value match.
                         */
                        if (!fr)
                        {
                            // Without fr, the first child with a matching name and attribute is
                            // selected, or null if none qualifies.
                            selected = m_firstChild;
                            while (selected != null)
                            {
                                if (selected.MatchesName(token)
                                        && selected.HasAttribute(name, val)) { break; }
                                selected = selected.m_next;
                            }
                        }
                        else
                        {
                            // if our exact path (as spec'ed by value) does not have the att values, then we don't have a match.
                            if (!HasAttribute(name, val)) return null;
                        }
                    }
                    else if (value.StartsWith("last()", StringComparison.Ordinal))
                    {
                        /*
                         * Last child
                         */
                        int back = 0;
                        // An optional -n counts back from the last matching child, so last()-1
                        // selects the second-to-last match; a non-numeric offset yields null.
                        if ((sp = value.IndexOf("-", StringComparison.Ordinal)) > -1)
                        {
                            String li = SNj.b(value, sp + 1).Trim();
                            if (IsNumber(li))
                            {
                                back = ToNumber(li);
                            }
                            else
                            {
                                return null;
                            }
                        }
                        selected = m_lastChild;
                        while (selected != null)
                        {
                            if (selected.MatchesName(token))
                            {
                                if (back == 0) { break; }
                                back--;
                            }
                            selected = selected.m_previous;
                        }
                    }
                    else
                    {
                        // Any other predicate form selects nothing.
                        return null;
                    }
                }
                else if (!fr)
                {
                    /*
                     * No index defined: Let's just try to find the first node
                     * whose name matches our token.
                     */
                    selected = m_firstChild;
                    // Without a predicate, the first child whose name matches is taken; an empty
                    // token or "*" matches any child.
                    while (selected != null)
                    {
                        if (selected.MatchesName(token))
                        {
                            break;
                        }
                        selected = selected.m_next;
                    }
                }
            }

            // Under fr every failed test has already returned null, so reaching here means this
            // node matches the step.
            if (fr) { selected = this; }
            // Further steps continue from the selected node in relative mode; a null selection
            // stops the walk.
            if (path.U() && selected != null)
            {
                return selected.Select(path, false);
            }

            return selected;
        }
        public bool MatchesName(String str)
        {
            // An empty name or "*" is a wildcard; any other string is tested against the full
            // name, the local name and the path.
            if (str.Length == 0 || str.Equals("*"))
            {
                return true;
            }
            return m_name.Matches(str);
        }

        /**
		* Checks whether all chars of the string are digits.
		* @param s the string to check.
		* @return true if all chars are digits, false otherwise.
		*/

        private static bool IsNumber(String s)
        {
            // Returns true for an empty string, since no character fails the check.
            for (int i = 0; i < s.Length; i++)
            {
                if (!char.IsDigit(s[i]))
                {
                    return false;
                }
            }
            return true;
        }
        private static int ToNumber(String s)
        {
            int result = 0;
            for (int i = 0; i < s.Length; i++)
            {
                // Builds the value left to right, subtracting 48, the code of '0', for each digit,
                // so "12" gives 1 and then 12.
                result = (10 * result) + s[i] - 48;
            }
            return result;
        }
        /*
         * compare attribute name/value predicate with the attributes that this
         * node has.
         */
        public bool HasAttribute(String name, String value)
        {
            String prefix = "";

            // A prefixed name such as "x:id" limits matches to attributes whose J() equals "x"; an
            // unprefixed name ignores prefixes.
            int cp = name.IndexOf(":", StringComparison.Ordinal);
            if (cp >= 0)
            {
                prefix = SNj.d(name, 0, cp);
                name = SNj.b(name, cp + 1);
            }

            for (int i = 0; i < Attributes.Count; i++)
            {
                SSy attr = (SSy)Attributes[i];
                /*
                 * Wrong prefix?
                 */
                if (prefix.Length > 0 && !attr.J().Equals(prefix))
                {
                    continue;
                }
                if (attr.w().Equals(name)
                        && attr.n().Equals(value))
                {
                    return true;
                }
            }
            return false;
        }
        /*
         * Append a child to this node.
         */
        public void AppendChild(XPathNode node)
        {
            // The parent link is set before insertion, and the node always goes after the current
            // last child.
            node.m_parent = this;
            InsertAfter(m_lastChild, node);
        }

        private void InsertAfter(XPathNode before, XPathNode node)
        {
            m_childCount++;
            // With an empty list or no anchor node, InsertFirst does the linking; the count has
            // already been raised above.
            if (m_firstChild == null || m_lastChild == null || before == null)
            {
                this.InsertFirst(node);
            }
            else
            {
                XPathNode next = before.m_next;
                before.m_next = node;
                node.m_previous = before;
                node.m_next = next;
                // Inserting after the last child makes the new node the last child.
                if ((object)next == null)
                {
                    m_lastChild = node;
                }
                // Clearing the cache makes the next GetChildren rebuild the list including the new
                // node.
                ChildCache = null;
            }
        }
        /**
         * Insert a child to this node (ignore prefix).
         */
        private void InsertFirst(XPathNode node)
        {
            /* add the child */
            XPathNode firstChild = m_firstChild;
            // The first child also becomes the last, with no sibling links.
            if (firstChild == null)
            {
                m_lastChild = m_firstChild = node;
                node.m_next = null;
                node.m_previous = null;
            }
            else
            {
                node.m_next = m_firstChild;
                m_firstChild.m_previous = node;
                m_firstChild = node;
            }
            ChildCache = null;
        }
        /**
         * Retrieve the value of this node.
         * @return the value of a node, as a string.
         */
        public string GetText()
        {
            return m_text == null ? "" : m_text.ToString();
        }

        public void SetText(string str)
        {
            // Null or empty text is stored as null, which GetText reports as an empty string.
            if(str == null || str.Length == 0) {
                m_text = null;
            } else {
                if (m_text == null) {
                    m_text = new System.Text.StringBuilder();
                } else {
                    // An existing builder is emptied and reused rather than replaced.
                    m_text.Length = 0;
                }
                m_text.Append(str);
            }
        }

        public void AppendText(string str)
        {
            if (m_text == null) {
                m_text = new StringBuilder();
            }
            m_text.Append(str);
        }

        public override object Clone()
        {
            // MemberwiseClone is shallow: the copy shares the parent, sibling and child links, the
            // attribute and namespace lists, and the text builder with the original.
            return this.MemberwiseClone();
        }

        //***  PROPERTIES  *******************************************************
        internal int Position;
        internal int LineNumber;
        internal int Depth;
        internal int NodeId;
        private int m_childCount;
        private bool m_isRoot;
        private QualifiedName m_name;
    }
}
