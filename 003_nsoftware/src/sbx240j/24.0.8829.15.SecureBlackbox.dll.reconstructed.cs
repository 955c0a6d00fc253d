/*
 * Holds support types for XML signature handling. The typed lists dmL, dmE and djU create their
 * own items and accept copies only from lists of their own type. dmR is a key-info entry that dmE
 * fills from X.509 data. dmN parses and prints a formatting spec, then uses it to indent elements
 * and wrap long text. Y(node, context) must run first to record the target node, its depth and the
 * whitespace before it; CC and the other Y overloads read that state. dmY orders dgN objects by
 * jv() in descending ordinal order.
 */
namespace sbx240J
{



    /// <summary>
    /// Comparer for dgN objects that sorts by the jv() string, largest first.
    /// </summary>
    internal sealed class dmY : System.Collections.IComparer
    {
        public int Compare(object x, object y)
        {
            dgN first = x as dgN;
            dgN second = y as dgN;
            // The arguments are swapped so that larger strings come first: with ordinal comparison
            // "b" sorts before "a" and "B" before "a".
            return string.CompareOrdinal(second.jv(), first.jv());
        }
    }

    /// <summary>
    /// Each of these classes is empty and carries only an aF attribute with a name string.
    /// </summary>
    [aF("XMLSignatureMethodType")]
    public class dmU
    {
    }

    [aF("XMLTextType")]
    public class dmF
    {
    }

    [aF("XAdESVersionEnum")]
    public class dmH
    {
    }

    [aF("XAdESUpgradeKinds")]
    public class dmT
    {
    }

    [aF("XMLKeyEncryptionType")]
    public class dmS
    {
    }

    [aF("XMLReferenceTargetType")]
    public class dmV
    {
    }

    /// <summary>
    /// Typed list of dmc items: fQ returns a new empty dmL and fh a new dmc, so both overrides
    /// produce objects of this list's own types.
    /// </summary>
    [aB("XMLNamespaceList", "XMLNamespace")]
    public class dmL : aV, System.Collections.IList
    {
        public override aV fQ()
        {
            return new dmL();
        }
        public override ai fh()
        {
            return new dmc();
        }
        /// <summary>
        /// The cast throws if the item stored at index is not a dmc.
        /// </summary>
        public dmc m(int index)
        {
            dmL list = this;
            return (dmc)list.fj(index);
        }
        public override void fy()
        {
            base.fy();
        }
        public override void Lh(aV source)
        {
            // A source that is not a dmL triggers ap.dL() before the copy is handed to base.Lh.
            if (!(source is dmL))
            {
                ap.dL();
            }
            base.Lh(source);
        }
    }

    /// <summary>
    /// Formatting settings plus per-node state used to lay out XML output: where indentation
    /// starts, how deep to indent, which character to use and how long base64 lines may be.
    /// </summary>
    public class dmN
    {
        private SBXMLCore.TElXMLDOMNode targetNode;
        private SBXMLCore.TElXMLDOMNode contextNode;
        /// <summary>
        /// Whitespace that follows the last line break before the target element; CC uses it only
        /// when startingLevel is -1.
        /// </summary>
        private string baseIndent;
        /// <summary>
        /// Set by Y(node, context) to 1 for an element target plus one for each element ancestor,
        /// and 0 for any other node.
        /// </summary>
        private int nodeLevel;
        private int base64MaxLength;
        private int indentSize;
        /// <summary>
        /// -1 counts depth from the target node, -2 from the document root, and 0 to 1000 is a
        /// fixed starting depth.
        /// </summary>
        private int startingLevel;
        private char indentChar;
        /// <summary>
        /// Holds "auto", "yes" with the casing it was given in, or "no"; Cd reads it.
        /// </summary>
        private string indentBeforeMain;
        /// <summary>
        /// While false, both formatting Y overloads return without changing their arguments, and dg
        /// reports "none".
        /// </summary>
        private bool enabled;

        public dmN()
        {

            dmN self = this;
            // Every instance starts from the defaults that db sets, with formatting disabled.
            self.db();
        }

        /// <summary>
        /// Restores the default settings, clears the recorded node state and disables formatting;
        /// Cf with "auto" re-enables the same defaults.
        /// </summary>
        public void db()
        {

            this.targetNode = null;
            contextNode = null;
            baseIndent = "";
            nodeLevel = 0;
            base64MaxLength = 64;
            this.indentSize = 1;
            indentChar = '\t';
            this.startingLevel = -1;
            indentBeforeMain = "auto";
            enabled = false;
        }

        /// <summary>
        /// Parses a spec such as "indent:2;indent-char:space" into the settings; dg produces the
        /// reverse form.
        /// </summary>
        public void Cf(string value)
        {
            try
            {
                string spec = ap.CE(ap.fh(value));
                // A spec for which ap.fb returns true, or one equal to "none" in any case,
                // disables formatting and leaves the other fields as they were.
                if (!ap.fb(spec) ? SBStrUtils.__Global.StringEquals(spec, "none", true) : true)
                {
                    enabled = false;
                    return;
                }
                // Every setting returns to its default before the items are read, so a key left
                // out of the spec does not keep an earlier value.
                enabled = true;
                base64MaxLength = 64;
                this.indentSize = 1;
                indentChar = '\t';
                this.startingLevel = -1;
                indentBeforeMain = "auto";
                if (spec == "auto")
                    return;
                // Commas and semicolons both separate items, so "indent:2,base64-max-length:76"
                // reads the same as its semicolon form.
                spec = SBStrUtils.__Global.StringReplace(spec, ",", ";");
                string[] items = SBStrUtils.__Global.StringSplit(spec, ';', true);
                string[] itemsCopy = items;
                int itemCount;
                if (items != null)
                    itemCount = ((System.Array)itemsCopy).Length;
                else
                {
                    itemCount = 0;
                }
                int lastIndex = itemCount - 1;
                int i = 0;
                if (i <= lastIndex)
                {
                    lastIndex++;
                    do
                    {
                        string key;
                        string val;
                        // An item without a colon is treated as a key with an empty value, which
                        // only the "auto" key accepts without falling back to a default.
                        if (!SBStrUtils.__Global.StringSplitPV(items[i], out key, out val, ':'))
                        {
                            key = items[i];
                            val = "";
                        }
                        key = ap.fh(key);
                        val = ap.fh(val);
                        // An "auto" item resets everything read before it in the same spec, so
                        // "indent:3;auto" ends with an indent size of 1.
                        if (SBStrUtils.__Global.StringEquals(key, "auto", true))
                        {
                            base64MaxLength = 64;
                            this.indentSize = 1;
                            indentChar = '\t';
                            this.startingLevel = -1;
                            indentBeforeMain = "auto";
                        }
                        else if (SBStrUtils.__Global.StringEquals(key, "indent", true))
                        {
                            // A non-numeric value falls back to 1; the result is clamped to
                            // 0..1000, so "indent:-4" gives 0 and "indent:5000" gives 1000.
                            this.indentSize = SBStrUtils.__Global.StrToIntDef(val, 1);
                            if (this.indentSize < 0)
                                this.indentSize = 0;
                            if (this.indentSize > 1000)
                                this.indentSize = 1000;
                        }
                        else if (SBStrUtils.__Global.StringEquals(key, "indent-char", true))
                        {
                            // Only "space" selects a space; any other value, including an empty
                            // one, selects a tab.
                            if (SBStrUtils.__Global.StringEquals(val, "space", true))
                                indentChar = ' ';
                            else
                                indentChar = '\t';
                        }
                        else if (SBStrUtils.__Global.StringEquals(key, "indent-before-main", true))
                        {
                            // "auto" and "yes" are stored as given; any other value becomes "no".
                            if (!SBStrUtils.__Global.StringEquals(val, "auto", true) ? SBStrUtils.__Global.StringEquals(val, "yes", true) : true)
                                indentBeforeMain = val;
                            else
                                indentBeforeMain = "no";
                        }
                        else if (SBStrUtils.__Global.StringEquals(key, "base64-max-length", true))
                        {
                            // Falls back to 64 when the value is not numeric and is raised to at
                            // least 10; no upper bound is applied.
                            base64MaxLength = SBStrUtils.__Global.StrToIntDef(val, 64);
                            if (base64MaxLength < 10)
                                base64MaxLength = 10;
                        }
                        else if (SBStrUtils.__Global.StringEquals(key, "starting-level", true))
                        {
                            // "root" maps to -2 and "node" to -1; a number below -2 becomes -1, so
                            // "-5" acts as "node" while "-2" acts as "root".
                            if (SBStrUtils.__Global.StringEquals(val, "root", true))
                                this.startingLevel = -2;
                            else if (SBStrUtils.__Global.StringEquals(val, "node", true))
                                this.startingLevel = -1;
                            else
                                this.startingLevel = SBStrUtils.__Global.StrToIntDef(val, -1);
                            if (this.startingLevel < -2)
                                this.startingLevel = -1;
                            if (this.startingLevel > 1000)
                                this.startingLevel = 1000;
                        }
                        else
                            throw new ao(1048580, "Invalid value");
                        i++;
                    } while (i != lastIndex);
                }
            }
            catch (ao)
            {
                throw;
            }
            catch (System.Exception ex)
            {
                EV.R(ex, 1048580, "Invalid value");
            }
        }

        /// <summary>
        /// Writes only the settings that differ from their defaults, joined by semicolons. With
        /// indent size 2 and a space character the result is "indent:2;indent-char:space". If
        /// nothing differs, the result is "auto".
        /// </summary>
        public string dg()
        {
            string result = default;
            try
            {
                if (!enabled)
                    return "none";
                result = "";
                if (this.indentSize != 1)
                    result = "indent:" + ap.CV(this.indentSize);
                if (indentChar != '\t')
                {
                    if (!ap.fb(result))
                        result += ";";
                    result += "indent-char:space";
                }
                if (indentBeforeMain != "auto")
                {
                    if (!ap.fb(result))
                        result += ";";
                    result = result + "indent-before-main:" + indentBeforeMain;
                }
                if (base64MaxLength != 64)
                {
                    if (!ap.fb(result))
                        result += ";";
                    result = result + "base64-max-length:" + ap.CV(base64MaxLength);
                }
                if (this.startingLevel != -1)
                {
                    if (!ap.fb(result))
                        result += ";";
                    result += "starting-level:";
                    // -2 is written back as "root"; a fixed level is written as its number.
                    if (this.startingLevel == -2)
                        result += "root";
                    else
                        result += ap.CV(this.startingLevel);
                }
                if (ap.fb(result))
                    result = "auto";
            }
            catch (ao)
            {
                throw;
            }
            catch (System.Exception ex)
            {
                EV.R(ex, 1048580, "Invalid value");
            }
            return result;
        }

        /// <summary>
        /// Builds the indent for a nesting level. In node mode, for an element target with
        /// baseIndent "  ", indent size 1 and tabs, level 2 gives (1 + 2 - 1) * 1 = 2 tabs after "
        /// ". When the computed count is zero or negative, no indent characters are added.
        /// </summary>
        public string CC(int level)
        {
            string indent = "";
            int depth;
            // Only node mode starts from baseIndent; root mode and fixed levels start from an
            // empty string.
            if (this.startingLevel == -1)
            {
                indent = baseIndent;
                if (this.targetNode is SBXMLCore.TElXMLDOMElement)
                    depth = 1;
                else
                    depth = 0;
            }
            else if (this.startingLevel == -2)
                depth = nodeLevel;
            else
                depth = this.startingLevel;
            depth = (depth + level - 1) * this.indentSize;
            int last = depth - 1;
            int i = 0;
            if (i <= last)
            {
                last++;
                do
                {
                    indent += new string(indentChar, 1);
                    i++;
                } while (i != last);
            }
            return indent;
        }

        /// <summary>
        /// Returns true whenever the setting is "yes", in any case. It returns defaultValue only
        /// for "auto" and false for "no".
        /// </summary>
        public bool Cd(bool defaultValue)
        {
            return !SBStrUtils.__Global.StringEquals(indentBeforeMain, "yes", true) ? defaultValue && SBStrUtils.__Global.StringEquals(indentBeforeMain, "auto", true) : true;
        }

        /// <summary>
        /// Records the node being formatted and its context, then measures how deep it sits and
        /// which whitespace precedes it. For a non-element node this stops with nodeLevel 0 and an
        /// empty baseIndent.
        /// </summary>
        public void Y(SBXMLCore.TElXMLDOMNode node, SBXMLCore.TElXMLDOMNode context)
        {
            this.targetNode = node;
            contextNode = context;
            baseIndent = "";
            nodeLevel = 0;
            if (!(this.targetNode is SBXMLCore.TElXMLDOMElement))
                return;
            nodeLevel++;
            SBXMLCore.TElXMLDOMNode current = node.ParentNode;
            while (true)
            {
                // Climbs while the ancestor's NodeType is 1, so a document node above the top
                // element ends the count; an element directly under the document gets nodeLevel 1.
                if (!(current != null ? current.NodeType == 1 : false))
                {
                    break;
                }
                nodeLevel++;
                current = current.ParentNode;
            }
            current = node.ParentNode;
            if (current == null)
                return;
            current = current.FirstChild;
            string precedingText = "";
            while (true)
            {
                if (!(current != null ? !(current == node) : false))
                {
                    break;
                }
                // Text siblings (NodeType 3) are joined together, but any other sibling type
                // clears the buffer. Only the text run directly before the node is kept.
                if (current.NodeType == 3)
                    precedingText += current.NodeValue;
                else
                    precedingText = "";
                current = current.NextSibling;
            }
            string textCopy = precedingText;
            int textLength;
            if (precedingText != null)
                textLength = textCopy.Length;
            else
            {
                textLength = 0;
            }
            int pos = textLength;
            while (true)
            {
                // pos moves backward while the character at pos - ap.Cu() is a space or a tab.
                if (!(pos > 0 ? precedingText[pos - ap.Cu()] == ' ' ? true : precedingText[pos - ap.Cu()] == '\t' : false))
                {
                    break;
                }
                pos--;
            }
            bool endsWithinText;
            if (pos > 0)
            {
                int posCopy = pos;
                string textRef = precedingText;
                int len;
                if (precedingText != null)
                    len = textRef.Length;
                else
                {
                    len = 0;
                }
                // True only when at least one space or tab was stepped over and some text is still
                // left before pos.
                endsWithinText = posCopy < len;
            }
            else
                endsWithinText = false;
            // The whitespace counts as indentation only if the character just before it is a
            // carriage return or line feed; otherwise baseIndent stays empty.
            if (!endsWithinText ? false : precedingText[pos - ap.Cu()] == '\r' ? true : precedingText[pos - ap.Cu()] == '\n')
            {
                dmN self = this;
                string source = precedingText;
                int start = pos - ap.Cu() + 1;
                string sourceRef = precedingText;
                int fullLength;
                if (precedingText != null)
                    fullLength = sourceRef.Length;
                else
                {
                    fullLength = 0;
                }
                // Passes the position just after that line break and the count of characters
                // stepped over to ap.S, and stores the result as baseIndent.
                self.baseIndent = ap.S(source, start, fullLength - pos);
            }
            else
                baseIndent = "";
        }

        /// <summary>
        /// Sets prefix to a newline plus the indent for level. suffix receives the same string only
        /// when dmz.TK(element) returns true, or for an UnsignedSignatureProperties element at
        /// level 5; otherwise suffix is left as the caller passed it.
        /// </summary>
        public void Y(SBXMLCore.TElXMLDOMElement element, int level, string name, ref string prefix, ref string suffix)
        {
            dmN self = this;
            if (!enabled)
                return;
            prefix = "\n" + self.CC(level);
            if (!dmz.TK(element) ? level == 5 && element.LocalName == "UnsignedSignatureProperties" : true)
                suffix = prefix;
        }

        /// <summary>
        /// Only kind 1 text longer than base64MaxLength is rewrapped. With the default limit of 64,
        /// a 64-character value stays as it is, while a 65-character one is split onto indented
        /// lines.
        /// </summary>
        public void Y(ref string text, short kind, int level, string name)
        {
            dmN self = this;
            if (!enabled)
                return;
            bool needsWrap;
            if (kind == 1)
            {
                string original = text;
                int originalLength;
                if (original != null)
                    originalLength = original.Length;
                else
                {
                    originalLength = 0;
                }
                needsWrap = originalLength > base64MaxLength;
            }
            else
                needsWrap = false;
            if (needsWrap)
            {
                string indent = self.CC(level);
                string rest = text;
                string wrapped = "\n";
                while (true)
                {
                    string restCopy = rest;
                    int restLength;
                    if (rest != null)
                        restLength = restCopy.Length;
                    else
                    {
                        restLength = 0;
                    }
                    if (restLength <= base64MaxLength)
                    {
                        break;
                    }
                    // Each pass appends one indented line built from ap.S(rest, ap.CS(),
                    // base64MaxLength), and then ap.fC advances rest past that position.
                    wrapped = string.Concat(new string[]{wrapped, indent, ap.S(rest, ap.CS(), base64MaxLength), "\n"});
                    rest = ap.fC(rest, ap.CS() + base64MaxLength);
                }
                string tail = rest;
                int tailLength;
                if (rest != null)
                    tailLength = tail.Length;
                else
                {
                    tailLength = 0;
                }
                // Any remaining characters form a final indented line; an empty remainder adds no
                // blank line.
                if (tailLength > 0)
                    wrapped = wrapped + indent + rest + "\n";
                // The closing indent is one level shallower, so text after the wrapped value lines
                // up with the enclosing element.
                wrapped += self.CC(level - 1);
                text = wrapped;
            }
        }

        /// <summary>
        /// Returns the node recorded by the last Y(node, context) call, or null after db.
        /// </summary>
        public SBXMLCore.TElXMLDOMNode dP()
        {
            return this.targetNode;
        }

        /// <summary>
        /// Returns the context node recorded by the last Y(node, context) call, or null after db.
        /// </summary>
        public SBXMLCore.TElXMLDOMNode dN()
        {
            return contextNode;
        }
    }

    /// <summary>
    /// Key-info entry with two strings and two byte arrays. When dmE.e fills it, Y and flt hold an
    /// issuer DN and serial number, d a subject DN, and flu a subject key identifier.
    /// </summary>
    [ad("XMLKeyInfoItem", 1802, "")]
    public class dmR : ai
    {
        public string Y;
        public byte[] flt;
        public string d;
        public byte[] flu;
        public override ai fN()
        {
            return new dmR();
        }

        /// <summary>
        /// Copies all four values through the source's getters, so byte arrays pass through aN.e
        /// via CC and CI just as they do on direct assignment. A non-dmR source triggers ap.dL()
        /// first.
        /// </summary>
        public override void LQ(ai source)
        {
            dmR target = this;
            if (!(source is dmR))
            {
                ap.dL();
            }
            target.Cf((source as dmR).e());
            target.CC((source as dmR).q());
            target.Cd((source as dmR).v());
            target.CI((source as dmR).w());
        }

        public string B()
        {
            return this.Y;
        }

        public void Cf(string value)
        {
            this.Y = value;
        }

        public byte[] k()
        {
            return flt;
        }

        /// <summary>
        /// Stores the value returned by aN.e rather than the argument itself; CI does the same for
        /// flu.
        /// </summary>
        public void CC(byte[] value)
        {
            flt = aN.e(value);
        }

        public string i()
        {
            return d;
        }

        public void Cd(string value)
        {
            d = value;
        }

        public byte[] n()
        {
            return flu;
        }

        public void CI(byte[] value)
        {
            flu = aN.e(value);
        }

        /// <summary>
        /// Fields start from ap.CX() for the strings and ap.CK() for the byte arrays, not from
        /// null.
        /// </summary>
        public dmR()
        {

            this.Y = ap.CX();
            flt = ap.CK();
            d = ap.CX();
            flu = ap.CK();
        }

        public override void fy()
        {
            base.fy();
        }

        public string e()
        {
            dmR item = this;
            return item.B();
        }

        public byte[] q()
        {
            dmR item = this;
            return item.k();
        }

        public string v()
        {
            dmR item = this;
            return item.i();
        }

        public byte[] w()
        {
            dmR item = this;
            return item.n();
        }
    }

    /// <summary>
    /// Typed list of dmR entries; fQ and fh create a new empty dmE and a new dmR, and Lh accepts
    /// only another dmE as its source.
    /// </summary>
    [aB("XMLKeyInfoList", "XMLKeyInfoItem")]
    public class dmE : aV, System.Collections.IList
    {
        public override aV fQ()
        {
            return new dmE();
        }
        public override ai fh()
        {
            return new dmR();
        }
        public override void fy()
        {
            base.fy();
        }
        public override void Lh(aV source)
        {
            if (!(source is dmE))
            {
                ap.dL();
            }
            base.Lh(source);
        }

        /// <summary>
        /// Rebuilds the list from keyInfo. Only X509Data items contribute, and each one adds one
        /// entry per issuer-serial pair, per subject name and per subject key identifier. For
        /// example, one X509Data with two issuer serials, one subject and one key identifier yields
        /// four entries.
        /// </summary>
        public void e(SBXMLSec.TElXMLKeyInfo keyInfo)
        {
            dmE list = this;
            // Existing entries are removed first, so the list reflects only this keyInfo.
            list.Clear();
            int lastIndex = keyInfo.Count - 1;
            int i = 0;
            if (i <= lastIndex)
            {
                lastIndex++;
                do
                {
                    SBXMLSec.TElXMLKeyInfoItem item = keyInfo[i];
                    if (item is SBXMLSec.TElXMLKeyInfoX509Data)
                    {
                        SBXMLSec.TElXMLKeyInfoX509Data x509Data = item as SBXMLSec.TElXMLKeyInfoX509Data;
                        int last = x509Data.IssuerSerialCount - 1;
                        int j = 0;
                        dmR entry;
                        object boxed;
                        if (j <= last)
                        {
                            last++;
                            do
                            {
                                entry = new dmR();
                                try
                                {
                                    // Issuer DN and serial number for the same index go into one
                                    // entry; the other two fields keep their constructor values.
                                    entry.Cf(x509Data[j].SaveToDNString());
                                    entry.CC(x509Data.get_SerialNumbers(j));
                                }
                                catch (System.Exception)
                                {
                                    // If reading a value throws, the half-built entry is passed to
                                    // ap.fQ and the exception is rethrown. The entry is never
                                    // added, while entries added before the failure stay in the
                                    // list.
                                    boxed = entry;
                                    ap.fQ(ref boxed);
                                    entry = (dmR)boxed;
                                    throw;
                                }
                                list.fX(entry);
                                j++;
                            } while (j != last);
                        }
                        last = x509Data.SubjectRDNCount - 1;
                        j = 0;
                        if (j <= last)
                        {
                            last++;
                            do
                            {
                                entry = new dmR();
                                try
                                {
                                    // Subject names produce entries with only the d field set.
                                    entry.Cd(x509Data.get_SubjectRDNs(j).SaveToDNString());
                                }
                                catch (System.Exception)
                                {
                                    boxed = entry;
                                    ap.fQ(ref boxed);
                                    entry = (dmR)boxed;
                                    throw;
                                }
                                list.fX(entry);
                                j++;
                            } while (j != last);
                        }
                        last = x509Data.SKICount - 1;
                        j = 0;
                        if (j <= last)
                        {
                            last++;
                            do
                            {
                                entry = new dmR();
                                try
                                {
                                    // Key identifiers produce entries with only the flu field set.
                                    entry.CI(x509Data.get_SKIs(j));
                                }
                                catch (System.Exception)
                                {
                                    boxed = entry;
                                    ap.fQ(ref boxed);
                                    entry = (dmR)boxed;
                                    throw;
                                }
                                list.fX(entry);
                                j++;
                            } while (j != last);
                        }
                    }
                    i++;
                } while (i != lastIndex);
            }
        }
    }

    /// <summary>
    /// Plain holder of four public strings with no behaviour of its own.
    /// </summary>
    internal sealed class djY
    {
        public string Y;
        public string d;
        public string x;
        public string B;
    }

    /// <summary>
    /// Plain holder of two integers and two strings with no behaviour of its own.
    /// </summary>
    internal sealed class djB
    {
        public int Y;
        public int d;
        public string g;
        public string T;
    }

    /// <summary>
    /// Typed list of djj signatures built on djm: fQ and fh create a new djU and a new djj, and o
    /// casts each item to djj, which throws if another type is stored.
    /// </summary>
    [aB("XAdESSignatureList", "XAdESSignature")]
    public class djU : djm
    {
        public override aV fQ()
        {
            return new djU();
        }
        public override ai fh()
        {
            return new djj();
        }
        public djj o(int index)
        {
            djU list = this;
            return (djj)list.fj(index);
        }
        public override void Lh(aV source)
        {
            // A source that is not a djU triggers ap.dL() before base.Lh copies it.
            if (!(source is djU))
            {
                ap.dL();
            }
            base.Lh(source);
        }
    }
}
