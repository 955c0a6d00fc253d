/*
 * Keeps two structures for walking nested data. ScopeStack holds a stack of Scope entries, each
 * with its own counter and integer state. It sends state reads and writes to the top scope, or to
 * a stack-level value when no scope remains. PathNode builds a tree in which each parent links its
 * first and last child, the children form a doubly linked sibling chain, and the child count is
 * cached. Paths are resolved one segment at a time: Resolve and LocateNode handle a segment, which
 * SplitIndex may split into a name and a bracketed index, then recurse into the chosen node while
 * the reader has more. GetSlashPath and GetBracketPath rebuild a path by recursing upward through
 * parents.
 */
namespace TlsHandshake
{
    /// <summary>
    /// One stack entry: Kind records the type given to the constructor, Counter is advanced through
    /// ScopeStack.Increment, and State starts at 1, or at 3 when the type is 1.
    /// </summary>
    internal class Scope
    {
        public int Kind = 0;
        public int Counter = 0;
        public int State = 1;

        public Scope(int iStackType)
        {
            Kind = iStackType;
            if (iStackType == 1)
            {
                State = 3;
            }
        }
    }
    /// <summary>
    /// Stack of Scope objects; current always mirrors the last list element, or is null when the
    /// list is empty, so every method that reads current sees the top of the stack.
    /// </summary>
    internal class ScopeStack
    {
        Common.ObjectList scopes = new Common.ObjectList();

        Scope current = null;
        /// <summary>
        /// Stack-level state, used only while no scope is on the stack; GetState and SetState fall
        /// back to it when current is null.
        /// </summary>
        int state = 0;

        public void Push(int iStackType)
        {
            // Only types 0 and 1 create a scope; any other value is ignored and leaves both the
            // list and current unchanged.
            if (iStackType == 0 || iStackType == 1)
            {
                scopes.Add(new Scope(iStackType));
                current = (Scope) scopes[scopes.Count - 1];
            }
        }
        public void Pop()
        {
            if (scopes.Count > 0)
            {
                scopes.RemoveAt(scopes.Count - 1);
                current = (scopes.Count > 0) ? (Scope)scopes[scopes.Count - 1] : null;
                // Popping the last scope sets the stack-level state to 4, which keeps IsEmpty
                // false until Reset; popping an already empty stack changes nothing.
                if (current == null)
                {
                    state = 4;
                }
            }
        }
        /// <summary>
        /// Increment and GetCounter act on the top scope only and need one to exist: with nothing
        /// pushed, current is null and dereferencing it throws.
        /// </summary>
        public void Increment()
        {
            current.Counter++;
        }
        public int GetCounter()
        {
            return current.Counter;
        }
        public int GetDepth()
        {
            return scopes.Count;
        }
        public bool HasCurrent()
        {
            return (current != null);
        }
        public bool IsEmpty()
        {
            // True only when the stack is new or just Reset; after pushing and then popping
            // everything, state is 4, so this returns false even though no scope remains.
            return (current == null && scopes.Count == 0 && state == 0);
        }

        /// <summary>
        /// Restores the starting condition, including the stack-level state of 0 that IsEmpty
        /// checks.
        /// </summary>
        public void Reset()
        {
            scopes.Clear();
            current = null;
            state = 0;
        }

        /// <summary>
        /// Reads the top scope's State, or the stack-level state when empty; for example after
        /// Push(1) this returns 3, and after popping that scope it returns 4.
        /// </summary>
        public int GetState()
        {
            if (current == null)
            {
                return state;
            }
            else
            {
                return current.State;
            }
        }
        /// <summary>
        /// Writes follow the same routing as GetState, so a value set while a scope is pushed is
        /// lost once that scope is popped.
        /// </summary>
        public void SetState(int iParseState)
        {
            if (current != null)
            {
                current.State = iParseState;
            }
            else
            {
                state = iParseState;
            }
        }
    }
    /// <summary>
    /// Tree node with an optional name and a separate raw name held in Segments. It also has a
    /// numeric index that is filled in only when an indexed selection picks this node; unnamed
    /// nodes use that index as their path segment.
    /// </summary>
    internal class PathNode : CancellableBase
    {
        internal Common.TextBuilder Segments = new Common.TextBuilder();
        private string name = "";
        /// <summary>
        /// firstChild and lastChild bound a chain joined by prevSibling and nextSibling; childCount
        /// is kept up to date by InsertAfter and RemoveChild rather than counted on demand.
        /// </summary>
        private PathNode parent = null, prevSibling = null, nextSibling = null, firstChild = null, lastChild = null;

        internal int Position;
        internal int Marker;
        internal int Depth;
        internal bool Flagged;
        /// <summary>
        /// index is written by SelectByIndex and LocateNode when a bracketed index selects this
        /// node, and read by the two path builders.
        /// </summary>
        private int childCount = 0, index, score;

        public PathNode() { }
        public PathNode(PathNode parent, int lPosition)
            : this(parent, "", lPosition) { }
        /// <summary>
        /// Depth starts equal to lPosition; no tree operation here changes either of them.
        /// </summary>
        public PathNode(PathNode parent, string szName, int lPosition)
        {
            this.name = szName;
            this.parent = parent;
            this.Position = lPosition;
            this.Depth = lPosition;
        }
        public int GetScore()
        {
            return ReadScore();
        }
        public int ReadScore()
        {
            return score;
        }
        public void SetScore(int iType)
        {
            score = iType;
        }
        public string GetName7()
        {
            return name;
        }
        public void SetName(string szName)
        {
            name = szName;
        }
        /// <summary>
        /// Named nodes contribute their name; unnamed ones contribute their last selected index in
        /// brackets, which is 0 if no selection has set it.
        /// </summary>
        private string GetSlashSegment()
        {
            if (name.Length > 0)
            {
                return name;
            }
            return "[" + index.ToString() + "]";
        }
        public string GetPath(bool bJSONpath)
        {
            if (!bJSONpath)
            {
                return GetSlashPath();
            }
            else
            {
                return GetBracketPath();
            }
        }
        /// <summary>
        /// Builds the path recursively from the root down, each level adding '/' and its segment.
        /// For a root named json, a child a and an unnamed grandchild last selected with index 2,
        /// the result is /json/a/[2].
        /// </summary>
        public string GetSlashPath()
        {
            string sPath = "";
            if (parent != null)
            {
                sPath = parent.GetSlashPath();
            }
            return sPath + "/" + GetSlashSegment();
        }
        /// <summary>
        /// A node named json becomes the root marker $, other names are quoted in brackets, and
        /// unnamed nodes use their index.
        /// </summary>
        private string GetBracketSegment()
        {
            if (name.Length > 0)
            {
                if (name.Equals("json"))
                {
                    return "$";
                }
                return "['" + name + "']";
            }
            return "[" + index.ToString() + "]";
        }
        /// <summary>
        /// Uses the same upward recursion without separators, so the tree above yields $['a'][2].
        /// </summary>
        public string GetBracketPath()
        {
            string sPath = "";
            if (parent != null)
            {
                sPath = parent.GetBracketPath();
            }
            return sPath + GetBracketSegment();
        }
        public int GetChildCount()
        {
            return childCount;
        }

        public PathNode GetFirstChild()
        {
            return firstChild;
        }
        public PathNode GetLastChild()
        {
            return lastChild;
        }
        public PathNode GetNextSibling()
        {
            return nextSibling;
        }
        public PathNode GetPreviousSibling()
        {
            return prevSibling;
        }
        public PathNode GetParent()
        {
            return parent;
        }
        public int CountChildren()
        {
            return childCount;
        }

        /// <summary>
        /// Returns detached copies, not the children themselves. Each copy has no parent, siblings
        /// or children and keeps only name, Position, raw name and score, with Depth reset to
        /// Position by the constructor; changing a copy leaves the tree untouched.
        /// </summary>
        public Common.ObjectList GetChildrenSnapshot()
        {
            Common.ObjectList list = new Common.ObjectList(childCount);
            PathNode pChild = firstChild;

            while (pChild != null)
            {
                PathNode pNode = new PathNode(null, pChild.name, pChild.Position);
                pNode.SetRawName(pChild.GetRawName());
                pNode.SetScore(pChild.GetScore());
                list.Add(pNode);

                pChild = pChild.nextSibling;
            }
            return list;
        }
        /// <summary>
        /// Counts the siblings including this node by reading the parent's cached count; a root
        /// returns 0.
        /// </summary>
        public int ParentChildCount(string szSeparator)
        {
            if (parent != null)
            {
                return parent.childCount;
            }
            return 0;
        }
        /// <summary>
        /// Splits the text on '/' and resolves it from this node with deep matching and the insert
        /// offset both off.
        /// </summary>
        public PathNode SelectText(string path)
        {
            return Select(new Common.TokenReader(path, "/"));
        }
        public PathNode Select(Common.TokenReader path)
        {
            return Resolve(path, false, false);
        }
        public PathNode SelectFrom(Common.TokenReader path, bool bDeep)
        {
            return Resolve(path, bDeep, false);
        }
        /// <summary>
        /// Handles one segment. While path._bJj() holds and a node was found, it resolves the rest
        /// from that node with bDeep cleared, so deep matching applies to the first segment only; a
        /// null at any step ends the walk with null.
        /// </summary>
        public PathNode Resolve(Common.TokenReader path, bool bDeep, bool bInsert)
        {
            PathNode pChild = null;
            string sPath = path._iu();

            if (sPath.Equals("."))
            {
                pChild = this;
            }
            else if (sPath.Equals("..") || sPath.Equals("Parent::") || sPath.Equals("++"))
            {
                pChild = parent;
            }
            else if (sPath.Equals("next()") || sPath.Equals("following-sibling::*[1]"))
            {
                pChild = nextSibling;
            }
            else if (sPath.Equals("prev()") || sPath.Equals("preceding-sibling::*[1]"))
            {
                pChild = prevSibling;
            }
            else if (sPath.Equals("last()"))
            {
                // last() here means the last sibling of this node, found by walking forward from
                // this node, not its last child.
                pChild = this;
                while (pChild.nextSibling != null)
                {
                    pChild = pChild.nextSibling;
                }
            }
            else if (sPath.Equals("child::*[1]") || sPath.Equals("--"))
            {
                pChild = firstChild;
            }
            else
            {
                // One-element array used as an out slot that receives the bracket content.
                string[] restPath = new string[] { "" };
                sPath = SplitIndex(sPath, restPath);
                string szRest = restPath[0];

                // Unless _Hch(sPath) holds or bDeep is set, the first child whose name matches is
                // chosen and a miss ends resolution; otherwise the name search is skipped and
                // pChild stays null.
                if (!StringUtil._Hch(sPath) && !bDeep)
                {
                    pChild = firstChild;
                    while (pChild != null)
                    {
                        if (pChild.Matches(sPath))
                        {
                            break;
                        }
                        pChild = pChild.nextSibling;
                    }
                    if (pChild == null)
                    {
                        return null;
                    }
                }
                // The bracket index applies to the children of the node just chosen, not to its
                // siblings: if child items has three children, items[2] yields the second of those
                // three. With no name step, it applies to this node's children.
                if (szRest.Length > 0)
                {
                    if (pChild == null)
                    {
                        pChild = this;
                    }
                    pChild = pChild.SelectByIndex(szRest, bDeep, bInsert);
                    if (pChild == null)
                    {
                        return null;
                    }
                }
            }
            // In deep mode this node itself becomes the result when its own name matches the
            // segment, replacing any index result.
            if (bDeep)
            {
                if (Matches(sPath))
                {
                    pChild = this;
                }
            }
            if (path._bJj() && pChild != null)
            {
                return pChild.Resolve(path, false, bInsert);
            }
            return pChild;
        }
        /// <summary>
        /// Numeric indexes are 1-based over all children. With bInsert the number is raised by one
        /// before the bound check, so among three children 0 picks the first child and 3 is
        /// rejected; the stored index is still the number as written.
        /// </summary>
        private PathNode SelectByIndex(string szLeft, bool bDeep, bool bInsert)
        {
            PathNode pChild = null;
            int lValue = 0, lIndex = 0;

            if (IsNumber(szLeft))
            {
                lValue = ParseNumber(szLeft);
                if (bInsert)
                {
                    lValue++;
                }
                if (lValue < 1 || lValue > childCount)
                {
                    return null;
                }
                if (!bDeep)
                {
                    pChild = firstChild;
                    while (pChild != null)
                    {
                        lValue--;
                        if (lValue == 0)
                        {
                            break;
                        }
                        pChild = pChild.nextSibling;
                    }
                    pChild.index = ParseNumber(szLeft);
                }
                else
                {
                    // In deep mode a number that passes the range check selects this node itself,
                    // and only a value of 1 after the bInsert step is accepted.
                    if (lValue != 1)
                    {
                        return null;
                    }
                    return this;
                }
            }
            else if (szLeft.StartsWith("last()", System.StringComparison.Ordinal))
            {
                lIndex = 0;
                // An offset after '-' counts back from the last child; an offset that is not all
                // digits rejects the segment.
                if ((lValue = szLeft.IndexOf('-')) > -1)
                {
                    string szIndex = StringUtil._05G(szLeft, lValue + 1).Trim();
                    if (IsNumber(szIndex))
                    {
                        lIndex = ParseNumber(szIndex);
                    }
                    else
                    {
                        return null;
                    }
                }
                // With no children, or an offset not below childCount, there is no match.
                pChild = lastChild;
                if (pChild == null)
                {
                    return null;
                }
                // lIdx is the 1-based position of the target: with five children, last()-1 walks
                // back one step to the fourth child and stores index 4.
                int lIdx = pChild.parent.childCount - lIndex;

                while (pChild != null)
                {
                    if (lIndex == 0)
                    {
                        break;
                    }
                    lIndex--;
                    pChild = pChild.prevSibling;
                }
                if (pChild == null)
                {
                    return null;
                }
                pChild.index = lIdx;
            }
            else
            {
                return null;
            }
            return pChild;
        }
        /// <summary>
        /// Variant driven by a PathTokenizer: @ and $ stand for this node and .. yields null. The
        /// recursion continues from the found node while path.HasMore() is true.
        /// </summary>
        public PathNode LocateNode(PathTokenizer path)
        {
            PathNode pChild = null;

            string sPath = path.NextToken();

            if (sPath.Equals("@") || sPath.Equals("$"))
            {
                pChild = this;
            }
            else if (sPath.Equals(".."))
            {
                return null;
            }
            else
            {
                int lValue = 0, lIndex = 0;

                string[] restPath = new string[] { "" };
                sPath = SplitIndex(sPath, restPath);
                string szRest = restPath[0];

                if (szRest.Length > 0 && firstChild != null)
                {
                    // Here indexes are 0-based and count only children that match the name, so
                    // "a[1]" is the second child named "a". The bound check uses the total child
                    // count; with too few matching children there is no match.
                    if (IsNumber(szRest))
                    {
                        lValue = ParseNumber(szRest);
                        if (lValue < 0 || lValue >= childCount)
                        {
                            return null;
                        }
                        pChild = firstChild;

                        // Each matching child lowers lValue, and the walk stops at the child that
                        // takes it below zero; for children a, b, a and index 1, the second a is
                        // found.
                        while (pChild != null)
                        {
                            if (pChild.Matches(sPath))
                            {
                                lValue--;
                            }
                            if (lValue < 0)
                            {
                                break;
                            }

                            pChild = pChild.nextSibling;
                        }
                        if (pChild == null)
                        {
                            return null;
                        }
                        pChild.index = ParseNumber(szRest);
                    }
                    else if (szRest.StartsWith("last()", System.StringComparison.Ordinal))
                    {
                        lIndex = 0;
                        if ((lValue = szRest.IndexOf("-", System.StringComparison.Ordinal)) > -1)
                        {
                            string szIndex = StringUtil._05G(szRest, lValue + 1).Trim();
                            if (IsNumber(szIndex))
                            {
                                lIndex = ParseNumber(szIndex);
                            }
                            else
                            {
                                return null;
                            }
                        }

                        // Walks back from the last child counting only matching names, but the
                        // stored index comes from the total child count: with children a, b, a, c,
                        // a[last()-1] returns the first a and stores 3.
                        pChild = lastChild;
                        int lIdx = pChild.parent.childCount - lIndex;
                        while (pChild != null)
                        {
                            if (pChild.Matches(sPath))
                            {
                                if (lIndex == 0)
                                {
                                    break;
                                }
                                lIndex--;
                            }
                            pChild = pChild.prevSibling;
                        }
                        if (pChild == null)
                        {
                            return null;
                        }
                        pChild.index = lIdx;
                    }
                    else
                    {
                        return null;
                    }
                }
                else
                {
                    // With no bracket index, or with no children, the first child with a matching
                    // name is taken, or null if none matches.
                    pChild = firstChild;
                    while (pChild != null)
                    {
                        if (pChild.Matches(sPath))
                        {
                            break;
                        }
                        pChild = pChild.nextSibling;
                    }
                }
            }
            if (path.HasMore() && pChild != null)
            {
                return pChild.LocateNode(path);
            }
            return pChild;
        }
        /// <summary>
        /// An empty pattern or * matches every node; any other pattern is compared with this node's
        /// name through _f4b.
        /// </summary>
        public bool Matches(string szName)
        {
            if (szName.Length == 0 || szName.Equals("*"))
            {
                return true;
            }
            return StringUtil._f4b(name, szName);
        }
        /// <summary>
        /// Separates a segment into the name before the first bracket and the bracket content,
        /// which goes to restPath[0]; text after the closing bracket is dropped. For example
        /// items[2] gives items with rest 2, and with no closing bracket the whole segment is the
        /// name.
        /// </summary>
        static private string SplitIndex(string szLeft, string[] restPath)
        {
            // With backslashes the segment is scanned one character at a time so that \[, \] and
            // \\ become literal characters: a\[x\][3] yields the name a[x] and rest 3. An
            // unescaped [ with no later ] is kept as part of the name.
            if (szLeft.Contains("\\"))
            {
                //if we are dealing with escaped characters, parse the path again, stripping out the escape characters
                Common.TextBuilder psb = new Common.TextBuilder();
                for (int i = 0; i < szLeft.Length; i++)
                {
                    char chr = szLeft[i];
                    if (chr == '\\')
                    {
                        if (i + 1 < szLeft.Length)
                        {
                            char nextChar = szLeft[i + 1];
                            if ((nextChar == '[') || (nextChar == ']') || (nextChar == '\\'))
                            {
                                i++;
                                psb.AppendChar(szLeft[i]);
                                continue;
                            }
                        }
                    }
                    if (chr == '[')
                    {
                        int lEnd = szLeft.IndexOf("]", i, System.StringComparison.Ordinal);
                        if (lEnd > i)
                        {
                            restPath[0] = StringUtil._Cad(szLeft, i + 1, lEnd);
                            break;
                        }
                    }

                    psb.AppendChar(chr);
                }

                return psb.ToText();
            }
            else if (szLeft.Contains("["))
            {
                //check if a list index has been supplied
                int lStart = szLeft.IndexOf("[", System.StringComparison.Ordinal);
                int lEnd = szLeft.IndexOf("]", lStart, System.StringComparison.Ordinal);
                if (lEnd > lStart)
                {
                    restPath[0] = StringUtil._Cad(szLeft, lStart + 1, lEnd);
                    return StringUtil._Cad(szLeft, 0, lStart);
                }
                return szLeft;
            }
            return szLeft;
        }
        /// <summary>
        /// Accepts only digit characters and returns true for an empty string, which ParseNumber
        /// then reads as 0.
        /// </summary>
        static private bool IsNumber(string szText)
        {
            for (int i = 0; i < szText.Length; i++)
            {
                if (!char.IsDigit(szText[i]))
                {
                    return false;
                }
            }
            return true;
        }
        /// <summary>
        /// Builds the decimal value one character at a time, so 42 becomes 4*10+2 and an empty
        /// string gives 0.
        /// </summary>
        static private int ParseNumber(string szText)
        {
            int iValue = 0;
            for (int i = 0; i < szText.Length; i++)
            {
                iValue *= 10;
                iValue += ((int)szText[i]) - 48;
            }
            return iValue;
        }

        /// <summary>
        /// Sets the parent before linking because InsertAfter does not; the child goes to the end
        /// of the chain.
        /// </summary>
        public void AppendChild(PathNode pChild)
        {
            pChild.parent = this;
            InsertAfter(lastChild, pChild);
        }
        /// <summary>
        /// lWhere 0 inserts before this node and 1 after it, both among the parent's children, so a
        /// root returns false; 2 makes pChild the first child and 3 the last. pChild.parent is
        /// assigned before the switch, so a false return still leaves it set to this node's null
        /// parent.
        /// </summary>
        public bool InsertRelative(PathNode pChild, int lWhere)
        {
            pChild.parent = lWhere < 2 ? parent : this;

            switch (lWhere)
            {
                case 0:
                    if (parent == null)
                    {
                        return false;
                    }
                    parent.InsertAfter(prevSibling, pChild);
                    break;
                case 1:
                    if (parent == null)
                    {
                        return false;
                    }
                    parent.InsertAfter(this, pChild); ;
                    break;
                case 2:
                    InsertAfter(null, pChild);
                    break;
                case 3:
                    InsertAfter(lastChild, pChild);
                    break;
            }
            return true;
        }
        /// <summary>
        /// Counts first, then prepends when the chain is empty or the anchor is null. Otherwise it
        /// splices pInsert after pChild and moves lastChild when the anchor was last. pInsert's old
        /// neighbours, if any, are not unlinked.
        /// </summary>
        private void InsertAfter(PathNode pChild, PathNode pInsert)
        {
            childCount++;

            if (firstChild == null || lastChild == null || pChild == null)
            {
                InsertFirst(pInsert);
                return;
            }
            PathNode pNext = pChild.nextSibling;
            pChild.nextSibling = pInsert;
            pInsert.prevSibling = pChild;
            pInsert.nextSibling = pNext;
            if (pNext == null)
            {
                lastChild = pInsert;
            }
            else
            {
                pNext.prevSibling = pInsert;
            }
        }
        /// <summary>
        /// An empty chain makes pChild both first and last with no siblings; otherwise pChild
        /// becomes the new head.
        /// </summary>
        private void InsertFirst(PathNode pChild)
        {
            if (firstChild == null)
            {
                firstChild = lastChild = pChild;
                pChild.prevSibling = null;
                pChild.nextSibling = null;
                return;
            }
            pChild.nextSibling = firstChild;
            firstChild.prevSibling = pChild;
            firstChild = pChild;
        }
        /// <summary>
        /// Drops all children at once; the detached children keep their own parent and sibling
        /// fields.
        /// </summary>
        public void ClearChildren()
        {
            childCount = 0;
            firstChild = null;
            lastChild = null;
        }

        /// <summary>
        /// Resolves the '/'-separated path from this node and removes the result only if it is a
        /// direct child, because RemoveChild checks the parent.
        /// </summary>
        public void RemoveSelected(string szName)
        {
            PathNode pRemove = SelectText(szName);
            RemoveChild(pRemove);
        }

        public void RemoveChild(PathNode pChild)
        {
            // Nodes whose parent is not this exact object are ignored, so the count and links stay
            // consistent.
            if (!object.ReferenceEquals(pChild.parent, this))
            {
                return;
            }

            // The removed node's own parent and sibling fields are left as they were; only the
            // neighbours and the bounds are relinked.
            childCount--;
            PathNode pChildPrev = pChild.prevSibling, pChildNext = pChild.nextSibling;

            if (pChildPrev == null)
            {
                firstChild = pChildNext;
            }
            else
            {
                pChildPrev.nextSibling = pChildNext;
            }

            if (pChildNext == null)
            {
                lastChild = pChildPrev;
            }
            else
            {
                pChildNext.prevSibling = pChildPrev;;
            }
        }
        /// <summary>
        /// Position is 0-based; an out-of-range position removes nothing.
        /// </summary>
        public void RemoveAt(int lWhere)
        {
            PathNode pRemove = ChildAt(lWhere);
            if (pRemove != null)
            {
                RemoveChild(pRemove);
            }
        }

        public PathNode FindChild(string szName)
        {
            PathNode pChild = firstChild;
            while (pChild != null)
            {
                if (pChild.Matches(szName))
                {
                    return pChild;
                }
                pChild = pChild.nextSibling;
            }
            return null;
        }
        /// <summary>
        /// 0-based walk; a position past the end returns null, and a negative one returns the first
        /// child because the loop never runs.
        /// </summary>
        public PathNode ChildAt(int lWhere)
        {
            PathNode pChild = firstChild;
            while (lWhere-- > 0 && pChild != null)
            {
                pChild = pChild.nextSibling;
            }
            return pChild;
        }
        /// <summary>
        /// Inserts after the child at lWhere, not at it: with A, B, C, lWhere 1 gives A, B, X, C,
        /// and a position past the end makes X the first child. The parent field is not set here.
        /// </summary>
        public void InsertChildAt(PathNode pChild, int lWhere)
        {
            PathNode pWhere = ChildAt(lWhere);
            InsertAfter(pWhere, pChild);
        }
        public void AddChildAt(PathNode pChild, int lWhere)
        {
            InsertChildAt(pChild, lWhere);
        }
        /// <summary>
        /// The raw name lives in Segments, apart from name; GetChildrenSnapshot copies it across
        /// with SetRawName.
        /// </summary>
        public string GetRawName()
        {
            return Segments.ToText();
        }
        /// <summary>
        /// Clears the builder before appending, so the value replaces the raw name rather than
        /// extending it.
        /// </summary>
        public void SetRawName(string szValue)
        {
            Segments.SetLength(0);
            Segments.AppendString(szValue);
        }
        /// <summary>
        /// Shallow copy: the clone's parent, sibling and child references point to the same nodes
        /// as the original's, while no node in the tree links to the clone.
        /// </summary>
        public override object Clone()
        {
            return MemberwiseClone();
        }
    }
}
