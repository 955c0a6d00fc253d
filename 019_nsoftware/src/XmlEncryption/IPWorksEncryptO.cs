/*
 * Holds the pieces of an XML element path matcher, plus thin SymmetricCipher subclasses that
 * differ only in the constant passed to the base constructor. NamespaceScope keeps one element's
 * name, its namespace/prefix pairs, its depth and a flag, and ElementState keeps pairs and a used
 * list keyed by an element id. PathFilter compiles a path string into LocationStep objects and, as
 * elements are walked, keeps a list of MatchState objects that each track how far along the path a
 * parent scope has got. Advance must be called for an element before Accepts is asked about it,
 * because matching checks the scope last registered by Advance.
 */
using System;
using System.Resources;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace XmlEncryption {
    internal sealed class ProtocolClient : SymmetricCipher {
        /// <summary>
        /// Only the constant 12 given to the base sets this cipher apart from the other two
        /// subclasses.
        /// </summary>
        public ProtocolClient(Object parent, Object container) : base(parent, container, 12) {
        }

        public void Configure(int value) {
            // Forwards the value unchanged; GetOutputData reads the same setting back.
            SetSalsa20Algorithm(value);
        }

        public int GetOutputData() {
            return GetSalsa20Algorithm();
        }

#region Async 

        public async Task<byte[]> SetKeyData(byte[] data) {
            // The false argument is passed to the base async encryptor unchanged; ReceiveAsync
            // below is the matching decrypt call with the same flag.
            return await EncryptBufferAsync(data, false);
        }

        public async Task<byte[]> ReceiveAsync(byte[] data) {
            return await DecryptBufferAsync(data, false);
        }

#endregion 
    }

    internal sealed class SessionRequest : SymmetricCipher {
        public SessionRequest(Object parent, Object container) : base(parent, container, 8) {
			// The 192 key size is set after the base constructor has run with the constant 8, so
			// it applies on top of whatever the base set up.
			SetKeySize(192);
        }
    }

    internal sealed class SessionResponse : SymmetricCipher {
        public SessionResponse(Object parent, Object container) : base(parent, container,9) {
        }
    }

    /// <summary>
    /// The namespaces and prefixes lists are kept index-aligned by AddNamespace, and the used lists
    /// by AddUsedNamespace, so lookups find a match in one list and read the entry at the same
    /// index from its partner.
    /// </summary>
    internal sealed class NamespaceScope {
        private bool flagged = false;
        /// <summary>
        /// Minus one here and in Reset marks a scope whose depth has not been set yet.
        /// </summary>
        private int depth = -1;

        private StringList namespaces = new StringList();
        private StringList prefixes = new StringList();
        private StringList usedNamespaces = new StringList();
        private StringList usedPrefixes = new StringList();
        private ByteBuffer3 currentName = new ByteBuffer3();

        public NamespaceScope() {
            this.Reset();
        }

        /// <summary>
        /// Returns every field to its starting state so one instance can be reused for another
        /// element.
        /// </summary>
        public void Reset() {
            namespaces.U();
            prefixes.U();
            usedNamespaces.U();
            usedPrefixes.U();
            currentName.xF();
            flagged = false;
            depth = -1;
        }

        public string GetCurrentName() {
            return currentName.xw();
        }

        public void SetCurrentName(string name) {
            currentName.v(name);
        }

        public bool IsFlagged() {
            return flagged;
        }

        public void SetFlagged(bool b) {
            flagged = b;
        }

        public void AddNamespace(string ns, string prefix) {
            namespaces.e(ns);
            prefixes.e(prefix);
        }

        public void AddUsedNamespace(string v, string vn) {
            usedNamespaces.e(v);
            usedPrefixes.e(vn);
        }

        public bool FindNamespace(string prefix, ByteBuffer3 r) {
            // The argument is matched against the namespaces list and the paired prefixes entry is
            // written into r, despite the parameter name.
            return FindInScope(namespaces, prefixes, prefix, r);
        }

        /// <summary>
        /// Scans E from index 0 and stops at the first hit, so if the same key was added twice, the
        /// earlier pair wins. On no hit r is left untouched and false is returned.
        /// </summary>
        public static bool FindInScope(StringList E, StringList w, string prefix, ByteBuffer3 r) {
            ByteBuffer3 c = new ByteBuffer3();
            c.v(prefix);
            for (int i = 0; i < E.X(); i++) {
                if (c.Q(E.p(i))) {
                    r.v(w.p(i));
                    return true;
                }
            }
            return false;
        }

        public bool FindUsedNamespace(string v, ByteBuffer3 r) {
            ByteBuffer3 c = new ByteBuffer3();
            c.v(v);
            for (int i = 0; i < usedNamespaces.X(); i++) {
                if (c.Q(usedNamespaces.p(i))) {
                    r.v(usedPrefixes.p(i));
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Both the argument and each stored used namespace have everything up to their first colon
        /// cut off before comparing, so a prefixed and an unprefixed form of the same local part
        /// can match. The prefix paired with the first match is written into r.
        /// </summary>
        public bool FindUsedNamespaceByPrefix(string v, ByteBuffer3 r) {
            ByteBuffer3 c = new ByteBuffer3();
            ByteBuffer3 cp = new ByteBuffer3();
            c.v(v);
            int ip = c.T(":");
            if (ip >= 0) c.r(ip + 1);
            for (int i = 0; i < usedNamespaces.X(); i++) {
                cp.v(usedNamespaces.p(i));
                ip = cp.T(":");
                if (ip >= 0) cp.r(ip + 1);
                if (c.Q(cp.xw())) {
                    r.v(usedPrefixes.p(i));
                    return true;
                }
            }
            return false;
        }

        public int GetDepth() {
            return depth;
        }

        public void SetDepth(int n) {
            depth = n;
        }

        public void CopyAllNamespaces(StringList eNS) {
            CopyNamespaces(eNS, false);
        }

        public void CopyUsedNamespaces(StringList eNS) {
            // Copies this scope's prefixes list, not its used lists, into eNS, skipping entries
            // that G already finds there, so it does not add duplicates.
            for (int i = 0; i < prefixes.X(); i++) {
                if (eNS.G(prefixes.p(i)) == -1) {
                    eNS.e(prefixes.p(i));
                }
            }
        }

        /// <summary>
        /// With op false every namespace is appended even if eNS already holds it. With op true,
        /// entries already present are skipped.
        /// </summary>
        public void CopyNamespaces(StringList eNS, bool op) {
            for (int i = 0; i < namespaces.X(); i++) {
                if (op && eNS.G(namespaces.p(i)) != -1) 
                    continue;
                eNS.e(namespaces.p(i));
            }
        }

        public void AppendUsedNamespaces(StringList v) {
            // Appends without any duplicate check.
            for (int i = 0; i < usedNamespaces.X(); i++) {
                v.e(usedNamespaces.p(i));
            }
        }

        public override string ToString() {
            ByteBuffer3 r = new ByteBuffer3();
            r.v(currentName.ToString());
            r.k(": ");
            r.k(namespaces.ToString());

            return r.ToString();
        }
    }

    /// <summary>
    /// Tracks, for one element id, its namespace/prefix pairs and a list of used namespaces kept
    /// free of duplicates by AddUsed.
    /// </summary>
    internal sealed class ElementState {
        private int elementId = -1;
        private StringList namespaces = new StringList();
        private StringList prefixes = new StringList();
        private StringList used = new StringList();
        public ElementState() {
            Reset();
        }

        public void Reset() {
            this.used.U();
            this.elementId = -1;
            namespaces.U();
            this.prefixes.U();
        }

        public int GetElementId() {
            return this.elementId;
        }

        public void SetElementId(int n) {
            this.elementId = n;
        }

        /// <summary>
        /// Data flows from the scope into this element: the scope's namespaces are appended to this
        /// element's namespaces list, and the scope's prefixes into this element's prefixes list.
        /// </summary>
        public void CopyToScope(NamespaceScope r) {
            r.CopyAllNamespaces(namespaces);
            r.CopyUsedNamespaces(this.prefixes);
        }

        public bool FindElementNamespace(string prefix, ByteBuffer3 r) {
            return NamespaceScope.FindInScope(namespaces, this.prefixes, prefix, r);
        }

        public bool IsUsed(string um) {
            ByteBuffer3 cur = new ByteBuffer3();
            cur.v(um);
            for (int i = 0; i < this.used.X(); i++) {
                if (cur.Q(this.used.p(i))) return true;
            }
            return false;
        }

        public int GetUsedCount() {
            return this.used.X();
        }

        public void AddUsed(string ns) {
            // add ns to used ns, if it is not included yet
            if (!IsUsed(ns)) {
                this.used.e(ns);
            }
        }

        /// <summary>
        /// The scan runs from the end and stops after the first hit, so only the most recently
        /// added matching entry is removed.
        /// </summary>
        public void RemoveUsed(string ns) {
            // remove this ns from used ns if it is included there
            ByteBuffer3 cur = new ByteBuffer3();
            cur.v(ns);
            for (int i = this.used.X() - 1; i >= 0; i--) {
                if (cur.Q(this.used.p(i))) {
                    this.used.U(i);
                    break;
                }
            }
        }

        public void CopyUsed(StringList target) {
            // The target is emptied first, so it ends up holding exactly this element's used list
            // rather than a merge.
            target.U();
            for (int i = 0; i < this.used.X(); i++) 
                target.e(this.used.p(i));
        }

        public override string ToString() {
            ByteBuffer3 r = new ByteBuffer3();
            r.v("XmlElementId:");
            r.k(this.elementId.ToString() ?? "");
            r.k(" UsedNS:");
            r.k(used.ToString());
            r.k(" EleNS:");
            r.k(namespaces.ToString());

            return r.ToString();
        }
    }

    /// <summary>
    /// One parsed path step: an element name, an optional positive position, or an attribute
    /// name/value test, with Parse reporting 0 on success and 1 on failure.
    /// </summary>
    internal sealed class LocationStep {
        private int position = -1;
        private ByteBuffer3 attributeName = new ByteBuffer3();
        private ByteBuffer3 attributeValue = new ByteBuffer3();
        private ByteBuffer3 name = new ByteBuffer3();

        public LocationStep() {
            Reset();
        }

        public void Reset() {
            position = -1;
            attributeName.xF();
            this.attributeValue.xF();
            this.name.xF();
        }

        private void Extract(ByteBuffer3 eb, int bp, int ep) {
            eb.a(bp,  ep);
        }

        private void Extract(ByteBuffer3 eb, int istart) {
            eb.r(istart);
        }

        /// <summary>
        /// State from any earlier parse is cleared first, so a failed parse leaves the step empty
        /// rather than half-filled from before.
        /// </summary>
        public int Parse(string p) {
            Reset();
            ByteBuffer3 sn = new ByteBuffer3();
            sn.v(p);
            // A step starting with "@" is a bare attribute test with no element name.
            if (sn.G("@")) {
                return ParseAttribute(sn.xw());
            } else {
                int rp = sn.T("[");
                int fr = sn.T("]");
                // Only a bracket pair with "]" after "[" is treated as a predicate. The text
                // before "[" becomes the name, the text between the brackets is the predicate, and
                // anything left after "]" is an error.
                if (rp >= 0 && fr > rp) {
                    ByteBuffer3 fs = new ByteBuffer3();
                    this.name.v(p);
                    this.Extract(this.name, 0, rp);
                    this.name.xq();
                    fs.v(p);
                    this.Extract(fs, rp + 1, fr);
                    fs.xq();
                    this.Extract(sn, fr + 1);
                    sn.xq();
                    // Trailing text after the closing bracket, such as in "a[1]b", fails the step
                    // and clears the name that was already set.
                    if (sn.xu() > 0) {
                        this.name.xF();
                        return 1;
                    } else if (fs.G("@")) {
                        return ParseAttribute(fs.xw());
                    } else {
                        return ParsePosition(fs.xw());
                    }
                } else if (rp < 0 && fr < 0) {
                    this.name.v(p);
                    this.name.xq();
                    return 0;
                } else {
                    return 1;
                }
            }

        }

        public bool IsPositional() {
            // Positions are 1-based, so 0 and the -1 reset value both mean the step has no
            // position.
            return position > 0;
        }

        public bool HasAttributeTest() {
            return attributeName.xu() > 0 && this.attributeValue.xu() > 0;
        }

        public bool HasName() {
            return this.name.xu() > 0;
        }

        public string GetName() {
            return this.name.xw();
        }

        public int GetPosition() {
            return position;
        }

        /// <summary>
        /// Succeeds only when the scope has a used namespace whose part after the colon matches the
        /// attribute name, and that entry's paired prefix matches the expected value.
        /// </summary>
        public bool MatchesAttribute(NamespaceScope r) {
            ByteBuffer3 ns = new ByteBuffer3();
            if (r.FindUsedNamespaceByPrefix(attributeName.xw(), ns))
                return ns.Q(this.attributeValue.xw());
            return false;
        }

        /// <summary>
        /// An exact match of the element name wins. Otherwise a name like "x:item" can still match
        /// a step named "item", because the comparison is made against a colon followed by the step
        /// name, and only when that is shorter than the element's name.
        /// </summary>
        public bool MatchesName(NamespaceScope r) {
            if (this.name.Q(r.GetCurrentName())) return true;
            ByteBuffer3 c = new ByteBuffer3();
            c.k(r.GetCurrentName());
            ByteBuffer3 cp = new ByteBuffer3();
            cp.k(":");
            cp.k(this.name.xw());
            if (cp.xu() < c.xu() && c.Y(cp.xw())) return true;
            return false;
        }

        // attribute
        private int ParseAttribute(string pattr) {
            ByteBuffer3 sattr = new ByteBuffer3();
            sattr.v(pattr);
            if (sattr.G("@")) {
                // The "=" must come after the leading "@" (index above 0). Otherwise both
                // attribute fields are cleared and 1 is returned.
                int ep = sattr.J('=');
                if (ep > 0) {
                    attributeName.v(sattr.xw());
                    this.attributeValue.v(sattr.xw());

                    this.Extract(attributeName, 1, ep);
                    this.Extract(this.attributeValue, ep + 1);

                    attributeName.xq();
                    this.attributeValue.xq();

                    // Only a value wrapped in matching quotes of one kind is unwrapped, so "'x'"
                    // gives x, while a value quoted with one kind on each side keeps its quotes.
                    if (this.attributeValue.G("\"") && this.attributeValue.Y("\"")) this.attributeValue.Ew('"');
                    else if (this.attributeValue.G("'") && this.attributeValue.Y("'")) this.attributeValue.Ew('\'');

                    return 0;
                }
            }

            attributeName.xF();
            this.attributeValue.xF();
            return 1;
        }

        private int ParsePosition(string eb) {
            ByteBuffer3 cn = new ByteBuffer3();
            cn.v(eb);
            // Only a result above zero counts. "0", a negative number or any text for which xz
            // gives no positive value resets the position to -1 and fails.
            position = cn.xz();
            if (position > 0)
                return 0;

            position = -1;
            return 1;
        }
    }
    /// <summary>
    /// used for track the path is look for element is current element container's child or desendant
    /// </summary>
    internal sealed class MatchState {

        /// <summary>
        /// Index into PathFilter's step list of the next step this state must match. Set through
        /// SetPosition by PathFilter.
        /// </summary>
        private int position = -1;

        /// <summary>
        /// Name of the step at position, if any, so Enter can count same-named children for a named
        /// positional step such as item[2].
        /// </summary>
        private ByteBuffer3 pendingName = new ByteBuffer3();

        /// <summary>
        /// Parent element whose children this state examines. PathFilter.Advance uses reference
        /// equality against it to route each new child here.
        /// </summary>
        private NamespaceScope scope;
        // last element visited
        private NamespaceScope current;
        // how many element are visited
        private int visitedCount = 0;
        // how many of the visited elements fulfill the name criterias
        private int matchedCount = 0;
        public MatchState() {
            Reset();
        }

        public void Reset() {
            pendingName.xF();
            visitedCount = 0;
            matchedCount = 0;
            this.position = -1;
            scope = null;
            this.current = null;
        }

        public int GetPosition() {
            return this.position;
        }

        public NamespaceScope GetScope() {
            return scope;
        }

        public NamespaceScope GetCurrentScope() {
            return this.current;
        }

        public void SetPosition(int n) {
            this.position = n;
        }

        public void SetScope(NamespaceScope xeb) {
            scope = xeb;
        }

        public void SetPendingName(string s) {
            pendingName.v(s);
        }

        /// <summary>
        /// Called once per child of scope in document order. The visited count feeds unnamed
        /// positions like [3], and the matched count feeds named ones like item[3].
        /// </summary>
        public void Enter(NamespaceScope xeb) {
            this.current = xeb;
            this.visitedCount = this.visitedCount + 1;
            if (pendingName.xu() > 0 && NameMatches(xeb, pendingName.xw())) {
                this.matchedCount = this.matchedCount + 1;
            }
        }

        public bool Matches(NamespaceScope xeb, LocationStep o) {
            // Only the child most recently passed to Enter can match, so Accepts must follow the
            // Advance call for the same element.
            if (!ReferenceEquals(this.current ,xeb)) return false;

            if (o.HasName()) { 
                if (!NameMatches(xeb, o.GetName())) return false;
            }

            // Example: for step item[2], the children a, item and item give a matched count of 2
            // on the third child, and that child matches. For [2] alone the second child matches
            // whatever its name.
            if (o.IsPositional()) {
                if (!o.HasName()) {
                    if (!(this.visitedCount == o.GetPosition())) return false;
                }
                else {
                    if (!(this.matchedCount == o.GetPosition())) return false;
                }
            }

            if (o.HasAttributeTest()) {
                if (!o.MatchesAttribute(xeb)) return false;
            }
            return true;
        }

        /// <summary>
        /// Uses the same exact-or-colon-suffix rule as LocationStep.MatchesName, applied to the
        /// pending name or a step name passed in.
        /// </summary>
        private bool NameMatches(NamespaceScope xeb, string s) {
            ByteBuffer3 t = new ByteBuffer3();
            t.v(s);
            if (t.Q(xeb.GetCurrentName())) return true;
            ByteBuffer3 c = new ByteBuffer3();
            c.k(xeb.GetCurrentName());
            ByteBuffer3 cp = new ByteBuffer3();
            cp.k(":");
            cp.k(t.xw());
            if (cp.xu() < c.xu() && c.Y(cp.xw())) return true;
            return false;
        }
    }

    /// <summary>
    /// This class used for parsing the naming path
    /// it use marker object list to find the matched object
    /// </summary>
    internal sealed class PathFilter {
        /// <summary>
        /// 0 is a lone attribute test, 1 is a lone name with no predicate, 2 is a slash-separated
        /// path of steps, and 3 is the root path that accepts everything.
        /// </summary>
        private int mode = 0;

        private ByteBuffer3 path = new ByteBuffer3();

        private LocationStep step = new LocationStep();

        private EntryList steps = new EntryList();

        private EntryList states = new EntryList();

        public PathFilter() {
            Reset();
        }

        public void Reset() {
            mode = 0;
            path.xF();
            step.Reset();
            steps.Clear();
            states.Clear();
        }

        public string GetPath() {
            return path.xw();
        }

        /// <summary>
        /// Returns 0 on success. On failure it returns the failing step's code or 1, and the mode
        /// is left at 0 from Reset.
        /// </summary>
        public int Compile(string br) {
            Reset();
            ByteBuffer3 f = new ByteBuffer3();
            f.v(br);
            f.xq();
            path.v(br);
            int res = 0;
            // Both an empty or blank string and a single "/" compile to the accept-all root mode.
            if (f.xu() == 0 || f.Q("/")) {
                // root
                mode = 3;
                res = 0;
            } else if (f.G("@")) {
                res = step.Parse(br);
                if (res == 0) mode = 0;
            } else if (f.G("/")) {
                ByteBuffer3 seg = new ByteBuffer3();
                StringSplitter subp = new StringSplitter();
                // Empty segments, for example from "a//b" or a trailing slash, are skipped. The
                // first segment that fails to parse aborts compilation with its code.
                subp.X(br, "/");
                while (subp.o()) {
                    seg.v(subp.v());
                    seg.xq();
                    if (seg.xu() > 0) {
                        LocationStep os = new LocationStep();
                        res = os.Parse(seg.xw());
                        if (res != 0) return res;

                        this.steps.Add(os);
                    }
                }
                if (res == 0) mode = 2;
            } else {
                res = step.Parse(br);
                // Without a path there is no parent to count siblings in, so a lone name with a
                // position or attribute predicate is rejected.
                if (step.HasAttributeTest() || step.IsPositional()) res = 1;
                if (res == 0) mode = 1;
            }
            return res;
        }

        public bool Accepts(NamespaceScope r) {
            if (mode == 3) {
                return true;
            }
            else if (mode == 0) {
                return step.MatchesAttribute(r);
            }
            else if (mode == 1) {
                return step.MatchesName(r);
            }
            else if (mode == 2) {
                // Only the most recently added match state is consulted, as ListExtensions.Q
                // returns it from states.
                if (states.Count == 0) return false;
                MatchState c = (MatchState)ListExtensions.Q(states);
                // A state that has not yet seen a child accepts only when its position has already
                // run past the last step. For example, "/root" whose single step was consumed by
                // matching the root element in Advance.
                if (c.GetCurrentScope() == null) {
                    if (c.GetPosition() >= this.steps.Count)
                        return true;
                } else if (c.GetPosition() < this.steps.Count) {
                    LocationStep eop = (LocationStep)this.steps[c.GetPosition()];
                    // On a match of an inner step, a new state is pushed that looks for the next
                    // step among this element's children. The element itself is accepted only when
                    // the final step matched.
                    if (c.Matches(r, eop)) {
                        if (c.GetPosition() == this.steps.Count - 1) 
                            return true;

                        MatchState n = new MatchState();
                        n.SetScope(r);
                        n.SetPosition(c.GetPosition() + 1);
                        if (steps.Count > c.GetPosition() + 1) {
                            LocationStep op = (LocationStep)this.steps[c.GetPosition() + 1];
                            n.SetPendingName(op.GetName());
                        }
                        this.states.Add(n);
                    }
                }
            }
            else{
                // all,  not find
                return false;
            }
            return false;

        }

        /// <summary>
        /// r is the parent scope, and null when E is the root element. In path mode this must run
        /// for each element before Accepts for it, and compilation must have produced at least one
        /// step, since steps[0] is read.
        /// </summary>
        public void Advance(NamespaceScope r, NamespaceScope E) {
            if (mode != 2) return;

            if (r == null) {
                states.Clear();
                MatchState n = new MatchState();
                n.SetScope(E);
                LocationStep f = (LocationStep)this.steps[0];
                bool q = false;
                // A first step with a predicate is left for Accepts to test on the root (position
                // 0). A plain name is tested against the root here and consumed (position 1). When
                // neither applies no state is added, and nothing in this walk is accepted.
                if (f.HasAttributeTest() || f.IsPositional()) {
                    n.SetPosition(0);
                    q = true;
                } else {
                    if (f.MatchesName(E)) {
                        n.SetPosition(1);
                        q = true;
                    }
                }

                if (steps.Count > 1) {
                    LocationStep op = (LocationStep)steps[1];
                    n.SetPendingName(op.GetName());
                }
                if (q) {
                    states.Add(n);
                }
            } else {
                // Each state whose parent is r is told about its new child E. States added after
                // it belong to an earlier sibling's subtree, so they are dropped and cannot match
                // under the new child.
                for (int i = 0; i < states.Count; i++) {
                    MatchState cn = (MatchState)states[i];
                    if (ReferenceEquals(cn.GetScope(), r)) {
                        cn.Enter(E);
                        for (int j = states.Count - 1; j > i; j--) {
                            states.RemoveAt(j);
                        }
                    }
                }
            }
        }
    }

}
