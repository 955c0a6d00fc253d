/*
 * Wraps an XML-signature reference together with settings for building its transform chain and an
 * optional data-object-format description, and adds a list type that holds these wrappers. Most
 * getters read directly from the wrapped reference's transform chain and fall back to a stored
 * string when no matching transform exists. Boolean and method setters add or delete transforms in
 * that chain. XPath prefix lists and XPath-filter-2 expressions, filter words and prefix lists are
 * only stored by their setters; Oi later turns them into namespace maps and filter items on
 * transforms already in the chain, so those setters and the transform toggles must run before Oi.
 * New transforms go through OV, which places XPath, XPath-filter-2 and enveloped-signature
 * transforms before the first transform of any other kind.
 */
namespace talvilin {
    using System;
    using System.Text;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Runtime;
    using TElXMLReference = SBXMLSec.TElXMLReference;
    using TElXMLTransform = SBXMLTransform.TElXMLTransform;
    using TElXMLXPathFilter2Transform = SBXMLTransform.TElXMLXPathFilter2Transform;
    using TElXMLC14NTransform = SBXMLTransform.TElXMLC14NTransform;
    using TElXMLXPathTransform = SBXMLTransform.TElXMLXPathTransform;
    using TElXMLEnvelopedSignatureTransform = SBXMLTransform.TElXMLEnvelopedSignatureTransform;
    using TElXMLBase64Transform = SBXMLTransform.TElXMLBase64Transform;
    using TElXMLDataObjectFormat = SBXMLAdES.TElXMLDataObjectFormat;
    using TElXMLAdESElement = SBXMLAdES.TElXMLAdESElement;
    using TElXMLNamespaceMap = SBXMLCore.TElXMLNamespaceMap;
    using TElXMLDOMElement = SBXMLCore.TElXMLDOMElement;
    using TElXMLDOMDocument = SBXMLCore.TElXMLDOMDocument;
    using TElXMLXPathFilterItem = SBXMLTransform.TElXMLXPathFilterItem;
    
    /// <summary>
    /// One signature reference plus the settings used to shape its transforms. The constructors
    /// create both owned objects, reference and dataObjectFormat, and av passes them through
    /// talvilin.Ol.f before the base cleanup.
    /// </summary>
    [Oa("XMLReference", 1793, "")]
    public class ICy : OT {
        /// <summary>
        /// The wrapped reference: ID, URI, digest and transform chain are read and written on it
        /// directly, and u exposes it as it is.
        /// </summary>
        protected TElXMLReference reference;
        protected int targetType;
        /// <summary>
        /// Stored only; the chain reads it back through BB when no XPath transform exists, and n
        /// uses it when it creates one.
        /// </summary>
        protected string xpathExpression;
        /// <summary>
        /// Space-separated prefixes, turned into the XPath transform's namespace map only when Oi
        /// runs.
        /// </summary>
        protected string xpathPrefixList;
        /// <summary>
        /// The three filter-2 strings are comma lists aligned by position, so entry i of each
        /// describes filter item i in FillXPathFilter2.
        /// </summary>
        protected string xpathFilter2Expressions;
        protected string xpathFilter2Filters;
        protected string xpathFilter2PrefixList;
        /// <summary>
        /// Read at the moment M adds or edits a C14N transform, so it must be set with OC before M
        /// to take effect; later changes leave existing transforms as they are.
        /// </summary>
        protected string exclusivePrefix;
        protected string targetElement;
        protected string customElementId;
        protected bool autoGenerateElementId;
        protected bool referenceFlag;
        protected TElXMLDataObjectFormat dataObjectFormat;
        protected bool useDataObjectFormat;
        protected internal string v;
        /// <summary>
        /// Passes the current reference through talvilin.Ol.f and stores back what it returns, then
        /// keeps value.Clone() rather than the caller's object.
        /// </summary>
        public void K(TElXMLReference value) {
		    object old = reference;
		    talvilin.Ol.f(ref old);
		    reference = (TElXMLReference)old;
		    reference = value.Clone();
		}
        /// <summary>
        /// Copies every setting from another ICy; the reference goes through K and the data-object
        /// format through Assign, so this instance keeps its own objects.
        /// </summary>
        public override void Dv(OT source) {
            ICy self = this;
            // Any source that is not an ICy is handed to talvilin.Ol.x before the casts below are
            // reached.
            if (!((object)source is ICy)) talvilin.Ol.x();
            self.K(((object)source as ICy).u);
            targetType = ((object)source as ICy).targetType;
            xpathExpression = ((object)source as ICy).xpathExpression;
            xpathPrefixList = ((object)source as ICy).xpathPrefixList;
            xpathFilter2Expressions = ((object)source as ICy).xpathFilter2Expressions;
            xpathFilter2Filters = ((object)source as ICy).xpathFilter2Filters;
            xpathFilter2PrefixList = ((object)source as ICy).xpathFilter2PrefixList;
            exclusivePrefix = ((object)source as ICy).exclusivePrefix;
            targetElement = ((object)source as ICy).targetElement;
            customElementId = ((object)source as ICy).customElementId;
            autoGenerateElementId = ((object)source as ICy).autoGenerateElementId;
            referenceFlag = ((object)source as ICy).referenceFlag;
            useDataObjectFormat = ((object)source as ICy).useDataObjectFormat;
            dataObjectFormat.Assign((TElXMLAdESElement)((object)source as ICy).dataObjectFormat);
        }
        public override OT aQ() => new ICy();
        public string P() => reference.ID;
        public void B(string value) => reference.ID = value;
        public string B() => reference.URI;
        public void h(string value) => reference.URI = value;
        /// <summary>
        /// Maps the reference's digest-method code to a hash algorithm and then to its name through
        /// IIh.BX; V does the reverse mapping.
        /// </summary>
        public string h() => IIh.BX(SBXMLSec.__Global.DigestMethodToHashAlgorithm(reference.DigestMethod));
        public void V(string value) {
            try {
                // When talvilin.Ol.h holds for the name, the code returns to 3, the same value the
                // constructors set.
                if (talvilin.Ol.h(value)) reference.DigestMethod = 3; else reference.DigestMethod = SBXMLSec.__Global.HashAlgorithmToDigestMethod(IIh.Bj(value));
            } catch (Exception) {
                // Any exception from the name lookup or mapping becomes error 1048580 through
                // talvilin.Ol.C, so callers see one error code for any name that cannot be mapped.
                talvilin.Ol.C(1048580, "Unsupported hash algorithm");
            }
        }
        public byte[] Y() => reference.DigestValue;
        public void i(byte[] value) => reference.DigestValue = SBBufferUtils.__Global.CloneArray(value);
        public string l() => reference.RefType;
        public void g(string value) => reference.RefType = value;
        public bool q() => reference.HasURI;
        public void l(bool value) => reference.HasURI = value;
        public byte[] s() => reference.URIData;
        public void E(byte[] value) => reference.URIData = SBBufferUtils.__Global.CloneArray(value);
        public int A() => targetType;
        /// <summary>
        /// Stored only; nothing in this class reads targetType besides its getter and Dv.
        /// </summary>
        public void x([OE("XMLReferenceTargetType")] int value) => targetType = value;
        /// <summary>
        /// Reports the method of the first C14N transform from the front, mapped through Ibh.Y, or
        /// 0 when the chain has none; r treats 0 as removing them.
        /// </summary>
        public int j() {
		    int first = 0;
		    int last = reference.TransformChain.Count - 1;
		    for (int index = first; index <= last; index++) {
		        TElXMLTransform transform = reference.TransformChain[index];
		        if (transform is TElXMLC14NTransform) {
		            int method = Ibh.Y(((TElXMLC14NTransform)transform).CanonicalizationMethod);
		            return method;
		        }
		    }
		    return 0;
		}
        /// <summary>
        /// Nonzero updates an existing C14N transform in place or adds a new one; 0 deletes every
        /// C14N transform.
        /// </summary>
        public void r([OE("XMLCanonicalizationMethod")] int value) {
		    ICy self = this;
		    int first = 0;
		    int last = reference.TransformChain.Count - 1;
		    // Walks from the end so Delete(index) shifts only entries already visited.
		    for (int index = last; index >= first; index--) {
		        TElXMLTransform transform = reference.TransformChain[index];
		        if (transform is TElXMLC14NTransform) {
		            // Returns at the first C14N transform found from the end, so with a nonzero
		            // value only that one changes and none are deleted.
		            if (value != 0) {
		                ((TElXMLC14NTransform)transform).CanonicalizationMethod = Ibh.s(value);
		                return;
		            } else reference.TransformChain.Delete(index);
		        }
		    }
		    // Reached only when no C14N transform was found, or after all of them were deleted for
		    // 0, in which case nothing is added.
		    if (value != 0) self.OV(new TElXMLC14NTransform(Ibh.s(value)));
		}
        /// <summary>
        /// Returns the prefix list of the first C14N transform, or an empty string when there is
        /// none.
        /// </summary>
        public string E() {
		    string result = "";
		    int first = 0;
		    int last = reference.TransformChain.Count - 1;
		    for (int index = first; index <= last; index++) {
		        TElXMLTransform transform = reference.TransformChain[index];
		        if (transform is TElXMLC14NTransform) {
		            result = ((TElXMLC14NTransform)transform).InclusiveNamespacesPrefixList;
		            return result;
		        }
		    }
		    return result;
		}
        /// <summary>
        /// Applies an inclusive-namespaces prefix list to the first C14N transform, or creates one
        /// with method code 3 when the chain has none.
        /// </summary>
        public void M(string value) {
		    ICy self = this;
		    int first = 0;
		    int last = reference.TransformChain.Count - 1;
		    TElXMLTransform transform;
		    TElXMLC14NTransform c14n;
		    for (int index = first; index <= last; index++) {
		        transform = reference.TransformChain[index];
		        if (transform is TElXMLC14NTransform) {
		            c14n = (TElXMLC14NTransform)transform;
		            // Only method codes 3 and 4 take the prefix list; any other code rejects a
		            // value for which talvilin.Ol.h does not hold with error 1048580.
		            if (c14n.CanonicalizationMethod == 3 || c14n.CanonicalizationMethod == 4) {
		                c14n.InclusiveNamespacesPrefixList = value;
		                c14n.ExclusiveCanonicalizationPrefix = Ibh.vR(exclusivePrefix);
		            } else if (!talvilin.Ol.h(value)) talvilin.Ol.C(1048580, "Canonicalization method doesn't support InclusiveNamespaces PrefixList.");
		            // Only the first C14N transform is considered, whether or not it accepted the
		            // value.
		            return;
		        }
		    }
		    // Nothing is added for a value for which talvilin.Ol.h holds, so clearing the list on
		    // a chain with no C14N transform leaves it unchanged.
		    if (!talvilin.Ol.h(value)) {
		        c14n = new TElXMLC14NTransform((short) (3));
		        c14n.InclusiveNamespacesPrefixList = value;
		        c14n.ExclusiveCanonicalizationPrefix = Ibh.vR(exclusivePrefix);
		        self.OV(c14n);
		    }
		}
        /// <summary>
        /// True when the chain holds at least one enveloped-signature transform.
        /// </summary>
        public bool V() {
		    int last = reference.TransformChain.Count - 1;
		    int first = 0;
		    for (int index = first; index <= last; index++) {
		        if (reference.TransformChain[index] is TElXMLEnvelopedSignatureTransform) {
		            bool found = true;
		            return found;
		        }
		    }
		    return false;
		}
        /// <summary>
        /// True keeps an existing enveloped-signature transform or adds one through OV; false
        /// deletes all of them, walking backwards so deletion does not shift unvisited entries.
        /// </summary>
        public void C(bool value) {
		    ICy self = this;
		    int first = 0;
		    int last = reference.TransformChain.Count - 1;
		    for (int index = last; index >= first; index--) {
		        if (reference.TransformChain[index] is TElXMLEnvelopedSignatureTransform) {
		            if (value) return;
		            reference.TransformChain.Delete(index);
		        }
		    }
		    if (!value) return;
		    self.OV(new TElXMLEnvelopedSignatureTransform());
		}
        /// <summary>
        /// True when any Base64 transform is in the chain.
        /// </summary>
        public bool f() {
		    int first = 0;
		    int last = reference.TransformChain.Count - 1;
		    for (int index = first; index <= last; index++) {
		        if (reference.TransformChain[index] is TElXMLBase64Transform) {
		            bool found = true;
		            return found;
		        }
		    }
		    return false;
		}
        /// <summary>
        /// Same toggle pattern as C, for Base64 transforms; OV appends them at the end of the
        /// chain.
        /// </summary>
        public void W(bool value) {
		    ICy self = this;
		    int first = 0;
		    int last = reference.TransformChain.Count - 1;
		    for (int index = last; index >= first; index--) {
		        if (reference.TransformChain[index] is TElXMLBase64Transform) {
		            if (value) return;
		            reference.TransformChain.Delete(index);
		        }
		    }
		    if (!value) return;
		    self.OV(new TElXMLBase64Transform());
		}
        /// <summary>
        /// True when any XPath transform is in the chain.
        /// </summary>
        public bool BP() {
		    int last = reference.TransformChain.Count - 1;
		    int first = 0;
		    for (int index = first; index <= last; index++) {
		        if (reference.TransformChain[index] is TElXMLXPathTransform) {
		            bool found = true;
		            return found;
		        }
		    }
		    return false;
		}
        /// <summary>
        /// True keeps an existing XPath transform or adds one; false deletes every XPath transform.
        /// </summary>
        public void n(bool value) {
		    ICy self = this;
		    int first = 0;
		    int last = reference.TransformChain.Count - 1;
		    for (int index = last; index >= first; index--) {
		        if (reference.TransformChain[index] is TElXMLXPathTransform) {
		            if (value) return;
		            reference.TransformChain.Delete(index);
		        }
		    }
		    if (!value) return;
		    TElXMLXPathTransform xpathTransform = new TElXMLXPathTransform();
		    // No XPath transform exists at this point, so BE falls back to the stored
		    // xpathExpression.
		    xpathTransform.XPath = self.BE();
		    self.OV(xpathTransform);
		}
        /// <summary>
        /// Reads the expression from the first XPath transform, or the stored xpathExpression when
        /// there is none.
        /// </summary>
        public string BB() {
		    int last = reference.TransformChain.Count - 1;
		    int first = 0;
		    for (int index = first; index <= last; index++) {
		        TElXMLTransform transform = reference.TransformChain[index];
		        if (transform is TElXMLXPathTransform) {
		            string xpath = ((TElXMLXPathTransform)transform).XPath;
		            return xpath;
		        }
		    }
		    return xpathExpression;
		}
        /// <summary>
        /// Updates both the stored expression and the first XPath transform, so the change shows at
        /// once and also survives a later n(true).
        /// </summary>
        public void Ou(string value) {
		    xpathExpression = value;
		    int last = reference.TransformChain.Count - 1;
		    int first = 0;
		    for (int index = first; index <= last; index++) {
		        TElXMLTransform transform = reference.TransformChain[index];
		        if (transform is TElXMLXPathTransform) {
		            ((TElXMLXPathTransform)transform).XPath = value;
		            return;
		        }
		    }
		}
        /// <summary>
        /// Builds a space-separated list from the first XPath transform's namespace map, skipping
        /// entries that are empty or equal to xml.
        /// </summary>
        public string Bm() {
		    string result = "";
		    int last = reference.TransformChain.Count - 1;
		    int first = 0;
		    for (int index = first; index <= last; index++) {
		        TElXMLTransform transform = reference.TransformChain[index];
		        if (transform is TElXMLXPathTransform) {
		            TElXMLNamespaceMap map = ((TElXMLXPathTransform)transform).NamespaceMap;
		            int skipped = 0;
		            int lastPrefix = map.Count - 1;
		            for (int prefixIndex = skipped; prefixIndex <= lastPrefix; prefixIndex++) {
		                // skipped counts left-out entries, so a space goes in only after a kept
		                // prefix; for the map ["xml", "a", "", "b"] the result is "a b".
		                if (String.IsNullOrEmpty(map[prefixIndex]) || map[prefixIndex] == "xml") skipped++; else {
		                    if (prefixIndex > skipped) result += " ";
		                    result += map[prefixIndex];
		                }
		            }
		            break;
		        }
		    }
		    // An empty result, from no XPath transform or only skipped entries, falls back to the
		    // stored list.
		    if (String.IsNullOrEmpty(result)) result = xpathPrefixList;
		    return result;
		}
        /// <summary>
        /// Stores the list only; it reaches the XPath transform's namespace map when Oi runs.
        /// </summary>
        public void OO(string value) => xpathPrefixList = value;
        /// <summary>
        /// True when any XPath-filter-2 transform is in the chain.
        /// </summary>
        public bool Bh() {
		    int last = reference.TransformChain.Count - 1;
		    int first = 0;
		    for (int index = first; index <= last; index++) {
		        if (reference.TransformChain[index] is TElXMLXPathFilter2Transform) {
		            bool found = true;
		            return found;
		        }
		    }
		    return false;
		}
        /// <summary>
        /// Toggle like n, for XPath-filter-2 transforms; a new one starts with no items until Oi
        /// fills it.
        /// </summary>
        public void OK(bool value) {
		    ICy self = this;
		    int first = 0;
		    int last = reference.TransformChain.Count - 1;
		    for (int index = last; index >= first; index--) {
		        if (reference.TransformChain[index] is TElXMLXPathFilter2Transform) {
		            if (value) return;
		            reference.TransformChain.Delete(index);
		        }
		    }
		    if (!value) return;
		    self.OV(new TElXMLXPathFilter2Transform());
		}
        /// <summary>
        /// Joins the XPath of every item in each filter-2 transform with commas, in the format
        /// FillXPathFilter2 splits; the loop does not stop after the first matching transform.
        /// </summary>
        public string BN() {
		    string result = "";
		    int last = reference.TransformChain.Count - 1;
		    int first = 0;
		    for (int index = first; index <= last; index++) {
		        TElXMLTransform transform = reference.TransformChain[index];
		        if (transform is TElXMLXPathFilter2Transform) {
		            TElXMLXPathFilter2Transform filter2 = (TElXMLXPathFilter2Transform)transform;
		            int lastItem = filter2.Count - 1;
		            int firstItem = 0;
		            for (int itemIndex = firstItem; itemIndex <= lastItem; itemIndex++) {
		                TElXMLXPathFilterItem item = filter2[itemIndex];
		                if (itemIndex > 0) result += ",";
		                result += item.XPath;
		            }
		        }
		    }
		    // Falls back to the stored comma list when the chain yields nothing.
		    if (String.IsNullOrEmpty(result)) result = xpathFilter2Expressions;
		    return result;
		}
        public void OQ(string value) => xpathFilter2Expressions = value;
        /// <summary>
        /// Builds a comma list of filter words, one per item, in the same order as BN.
        /// </summary>
        public string BD() {
		    string result = "";
		    int last = reference.TransformChain.Count - 1;
		    int first = 0;
		    for (int index = first; index <= last; index++) {
		        TElXMLTransform transform = reference.TransformChain[index];
		        if (transform is TElXMLXPathFilter2Transform) {
		            TElXMLXPathFilter2Transform filter2 = (TElXMLXPathFilter2Transform)transform;
		            int lastItem = filter2.Count - 1;
		            int firstItem = 0;
		            for (int itemIndex = firstItem; itemIndex <= lastItem; itemIndex++) {
		                TElXMLXPathFilterItem item = filter2[itemIndex];
		                if (itemIndex > 0) result += ",";
		                // Code 1 reads as intersect and 2 as subtract; every other code, including
		                // the 4 that FillXPathFilter2 writes for union, reads as union.
		                if (item.Filter == 1) result += "intersect"; else if (item.Filter == 2) result += "subtract"; else result += "union";
		            }
		        }
		    }
		    if (String.IsNullOrEmpty(result)) result = xpathFilter2Filters;
		    return result;
		}
        public void OB(string value) => xpathFilter2Filters = value;
        /// <summary>
        /// Builds prefix lists per filter item: commas between items, spaces between an item's
        /// prefixes, e.g. "a b,c" for two items, matching the format Op stores.
        /// </summary>
        public string BY() {
		    string result = "";
		    int last = reference.TransformChain.Count - 1;
		    int first = 0;
		    for (int index = first; index <= last; index++) {
		        TElXMLTransform transform = reference.TransformChain[index];
		        if (transform is TElXMLXPathFilter2Transform) {
		            TElXMLXPathFilter2Transform filter2 = (TElXMLXPathFilter2Transform)transform;
		            int lastItem = filter2.Count - 1;
		            int firstItem = 0;
		            for (int itemIndex = firstItem; itemIndex <= lastItem; itemIndex++) {
		                if (itemIndex > 0) result += ",";
		                TElXMLXPathFilterItem item = filter2[itemIndex];
		                int skipped = 0;
		                int lastPrefix = item.NamespaceMap.Count - 1;
		                int firstPrefix = 0;
		                for (int prefixIndex = firstPrefix; prefixIndex <= lastPrefix; prefixIndex++) {
		                    // Same skipping rule as Bm: empty and xml entries are left out, and a
		                    // space comes only after a kept prefix.
		                    if (String.IsNullOrEmpty(item.NamespaceMap[prefixIndex]) || item.NamespaceMap[prefixIndex] == "xml") skipped++; else {
		                        if (prefixIndex > skipped) result += " ";
		                        result += item.NamespaceMap[prefixIndex];
		                    }
		                }
		            }
		            // Only the first filter-2 transform is read.
		            break;
		        }
		    }
		    if (String.IsNullOrEmpty(result)) result = xpathFilter2PrefixList;
		    return result;
		}
        /// <summary>
        /// Stored only, like OO; FillXPathFilter2 reads it by position.
        /// </summary>
        public void Op(string value) => xpathFilter2PrefixList = value;
        public string Bl() => targetElement;
        public void Oh(string value) => targetElement = value;
        public string Bq() => customElementId;
        public void Ot(string value) => customElementId = value;
        public bool BR() => autoGenerateElementId;
        public void OS(bool value) => autoGenerateElementId = value;
        public bool Bk() => referenceFlag;
        /// <summary>
        /// Adds a transform while keeping XPath, XPath-filter-2 and enveloped-signature transforms
        /// before the other kinds.
        /// </summary>
        public void OV(TElXMLTransform value) {
		    // Any other kind, such as C14N or Base64, simply goes to the end.
		    if (!(value is TElXMLXPathFilter2Transform || value is TElXMLXPathTransform || value is TElXMLEnvelopedSignatureTransform)) {
		        reference.TransformChain.Add(value);
		        return;
		    }
		    int last = reference.TransformChain.Count - 1;
		    int first = 0;
		    for (int index = first; index <= last; index++) {
		        TElXMLTransform transform = reference.TransformChain[index];
		        // Inserts before the first transform outside that group; for the chain [Enveloped,
		        // C14N], adding an XPath transform gives [Enveloped, XPath, C14N].
		        if (!(transform is TElXMLXPathFilter2Transform || transform is TElXMLXPathTransform || transform is TElXMLEnvelopedSignatureTransform)) {
		            reference.TransformChain.Insert(index, value);
		            return;
		        }
		    }
		    // The chain is empty or holds only group members, so the new one goes last.
		    reference.TransformChain.Add(value);
		}
        /// <summary>
        /// Turns the stored prefix and filter-2 strings into namespace maps and filter items on the
        /// transforms already in the chain; source supplies the known prefixes.
        /// </summary>
        public void Oi(ICs source) {
		    ICy self = this;
		    int last = reference.TransformChain.Count - 1;
		    int first = 0;
		    for (int index = first; index <= last; index++) {
		        TElXMLTransform transform = reference.TransformChain[index];
		        // Each XPath transform gets its namespace map rebuilt from xpathPrefixList; each
		        // filter-2 transform has its items rebuilt from scratch.
		        if (transform is TElXMLXPathTransform) self.LoadNamespaces(((TElXMLXPathTransform)transform).NamespaceMap, xpathPrefixList, source); else if (transform is TElXMLXPathFilter2Transform) self.FillXPathFilter2((TElXMLXPathFilter2Transform)transform, source);
		    }
		}
        public bool Bc() => useDataObjectFormat;
        public void Og(bool value) => useDataObjectFormat = value;
        /// <summary>
        /// The description, encoding and MIME type accessors convert between plain strings and the
        /// XML string form used by the data-object-format object.
        /// </summary>
        public string Bs() => SBXMLUtils.__Global.XMLStringToString(dataObjectFormat.Description);
        public void OJ(string value) => dataObjectFormat.Description = SBXMLUtils.__Global.StringToXMLString(value);
        public string BO() => SBXMLUtils.__Global.XMLStringToString(dataObjectFormat.Encoding);
        public void OD(string value) => dataObjectFormat.Encoding = SBXMLUtils.__Global.StringToXMLString(value);
        /// <summary>
        /// Returns an empty string for an empty identifier, the bare identifier text when it has no
        /// description, no documentation references and a qualifier other than 1, and otherwise the
        /// identifier serialized as an XML element.
        /// </summary>
        public string BA() {
		    if (dataObjectFormat.ObjectIdentifier.IsEmpty()) return ""; else if (talvilin.Ol.h(dataObjectFormat.ObjectIdentifier.Description) && dataObjectFormat.ObjectIdentifier.DocumentationReferences.Count == 0 && dataObjectFormat.ObjectIdentifier.IdentifierQualifier != 1) return SBXMLUtils.__Global.XMLStringToString(dataObjectFormat.ObjectIdentifier.Identifier); else {
		        TElXMLDOMElement element = null;
		        // A scratch document only for building the element; both go through talvilin.Ol.f
		        // in the finally block, even if saving fails.
		        TElXMLDOMDocument document = new TElXMLDOMDocument();
		        try {
		            element = dataObjectFormat.ObjectIdentifier.SaveToXML(document);
		            return SBXMLUtils.__Global.XMLStringToString(element.OuterXML);
		        } finally {
		            object temp = element;
		            talvilin.Ol.f(ref temp);
		            element = (TElXMLDOMElement)temp;
		            temp = document;
		            talvilin.Ol.f(ref temp);
		            document = (TElXMLDOMDocument)temp;
		        }
		    }
		}
        /// <summary>
        /// Reverse of BA: clears the identifier, loads it from an XML element, or stores the text
        /// with a qualifier chosen by its prefix.
        /// </summary>
        public void OF(string value) {
		    // A value starting with '<' at position talvilin.Ol.K() is treated as an XML element
		    // and parsed into a scratch document.
		    if (talvilin.Ol.h(value)) dataObjectFormat.ObjectIdentifier.Clear(); else if (value[talvilin.Ol.K()] == '<') {
		        TElXMLDOMElement element = null;
		        TElXMLDOMDocument document = new TElXMLDOMDocument();
		        try {
		            element = SBXMLUtils.__Global.ParseElementFromXMLString(SBXMLUtils.__Global.StringToXMLString(value), document);
		            dataObjectFormat.ObjectIdentifier.LoadFromXML(element);
		        } finally {
		            object temp = element;
		            talvilin.Ol.f(ref temp);
		            element = (TElXMLDOMElement)temp;
		            temp = document;
		            talvilin.Ol.f(ref temp);
		            document = (TElXMLDOMDocument)temp;
		        }
		    } else if (SBStrUtils.__Global.StringStartsWith(value, "urn:", false)) {
		        dataObjectFormat.ObjectIdentifier.IdentifierQualifier = 2;
		        dataObjectFormat.ObjectIdentifier.Identifier = SBXMLUtils.__Global.StringToXMLString(value);
		    } else {
		        // Any other text is stored with qualifier 3, which BA also returns as plain text.
		        dataObjectFormat.ObjectIdentifier.IdentifierQualifier = 3;
		        dataObjectFormat.ObjectIdentifier.Identifier = SBXMLUtils.__Global.StringToXMLString(value);
		    }
		}
        public string BI() => SBXMLUtils.__Global.XMLStringToString(dataObjectFormat.MimeType);
        public void Ol(string value) => dataObjectFormat.MimeType = SBXMLUtils.__Global.StringToXMLString(value);
        /// <summary>
        /// Defaults: digest code 3, exclusive prefix "ec", all lists empty, all flags false, and a
        /// new data-object-format object built with the argument 3.
        /// </summary>
        public ICy() {
		    reference = new TElXMLReference();
		    reference.DigestMethod = 3;
		    targetType = 0;
		    xpathExpression = "";
		    xpathPrefixList = "";
		    xpathFilter2Expressions = "";
		    xpathFilter2Filters = "";
		    xpathFilter2PrefixList = "";
		    exclusivePrefix = "ec";
		    targetElement = "";
		    customElementId = "";
		    autoGenerateElementId = false;
		    referenceFlag = false;
		    dataObjectFormat = new TElXMLDataObjectFormat((short) (3));
		    useDataObjectFormat = false;
		}
        [Ov("", true)]
        public ICy(string id) {
		    reference = new TElXMLReference();
		    reference.ID = id;
		    reference.DigestMethod = 3;
		    targetType = 0;
		    xpathExpression = "";
		    xpathPrefixList = "";
		    xpathFilter2Expressions = "";
		    xpathFilter2Filters = "";
		    xpathFilter2PrefixList = "";
		    exclusivePrefix = "ec";
		    targetElement = "";
		    customElementId = "";
		    autoGenerateElementId = false;
		    referenceFlag = false;
		    dataObjectFormat = new TElXMLDataObjectFormat((short) (3));
		    useDataObjectFormat = false;
		}
        [Ov("", true)]
        public ICy(string id, string uri) : this(id) => reference.URI = uri;
        /// <summary>
        /// Passes the reference and data-object format through talvilin.Ol.f and stores back what
        /// it returns, then runs the base cleanup.
        /// </summary>
        public override void av() {
		    object temp = reference;
		    talvilin.Ol.f(ref temp);
		    reference = (TElXMLReference)temp;
		    temp = dataObjectFormat;
		    talvilin.Ol.f(ref temp);
		    dataObjectFormat = (TElXMLDataObjectFormat)temp;
		    base.av();
		}
        [System.Runtime.CompilerServices.SpecialName]
        public string Bj() {
            ICy self = this;
            return self.P();
        }
        [System.Runtime.CompilerServices.SpecialName]
        public void OE(string value) {
            ICy self = this;
            self.h(value);
        }
        [System.Runtime.CompilerServices.SpecialName]
        public void Oa(string value) {
            ICy self = this;
            self.V(value);
        }
        [System.Runtime.CompilerServices.SpecialName]
        public byte[] BX() {
            ICy self = this;
            return self.s();
        }
        [System.Runtime.CompilerServices.SpecialName]
        public void Ox(byte[] value) {
            ICy self = this;
            self.E(value);
        }
        /// <summary>
        /// Property form of A and x over targetType.
        /// </summary>
        [OE("XMLReferenceTargetType")]
        public int af_ {
            get {
                ICy self = this;
                return self.A();
            }
            set {
                ICy self = this;
                self.x(value);
            }
        }
        [System.Runtime.CompilerServices.SpecialName]
        public void Oy(bool value) => referenceFlag = value;
        [System.Runtime.CompilerServices.SpecialName]
        public string BE() {
            ICy self = this;
            return self.BB();
        }
        /// <summary>
        /// Property form of j and r, so assigning 0 removes every C14N transform.
        /// </summary>
        [OE("XMLCanonicalizationMethod")]
        public int ag_ {
            get {
                ICy self = this;
                return self.j();
            }
            set {
                ICy self = this;
                self.r(value);
            }
        }
        [System.Runtime.CompilerServices.SpecialName]
        public void OC(string value) => exclusivePrefix = value;
        [System.Runtime.CompilerServices.SpecialName]
        public string Bu() {
            ICy self = this;
            return self.Bl();
        }
        [System.Runtime.CompilerServices.SpecialName]
        public void OW(string value) {
            ICy self = this;
            self.Oh(value);
        }
        [System.Runtime.CompilerServices.SpecialName]
        public string Bt() {
            ICy self = this;
            return self.Bq();
        }
        [System.Runtime.CompilerServices.SpecialName]
        public void On(string value) {
            ICy self = this;
            self.Ot(value);
        }
        [System.Runtime.CompilerServices.SpecialName]
        public bool BG() {
            ICy self = this;
            return self.BR();
        }
        [System.Runtime.CompilerServices.SpecialName]
        public void Oz(bool value) {
            ICy self = this;
            self.OS(value);
        }
        [System.Runtime.CompilerServices.SpecialName]
        public bool Bf() {
            ICy self = this;
            return self.Bc();
        }
        [System.Runtime.CompilerServices.SpecialName]
        public void Ku(bool value) {
            ICy self = this;
            self.Og(value);
        }
        [System.Runtime.CompilerServices.SpecialName]
        public string Bz() => this.v;
        [OC(false)]
        public TElXMLReference u => reference;
        [OC(false)]
        public TElXMLDataObjectFormat N => dataObjectFormat;
        /// <summary>
        /// Rebuilds map from a space-separated prefix list, adding only prefixes that the map from
        /// Ibh.x(source) can resolve.
        /// </summary>
        private void LoadNamespaces(TElXMLNamespaceMap map, string prefixList, ICs source) {
		    // Cleared first, so an empty list or one with no resolvable prefixes leaves the map
		    // empty.
		    map.Clear();
		    string[] prefixes = SBStrUtils.__Global.StringSplit(prefixList, ' ', true);
		    if ((prefixes != null ? prefixes.GetLength(0) : 0) == 0) return;
		    // This lookup map goes through talvilin.Ol.f in the finally block once the loop ends
		    // or fails.
		    TElXMLNamespaceMap knownNamespaces = Ibh.x(source);
		    try {
		        int last = (prefixes != null ? prefixes.GetLength(0) : 0) - 1;
		        int first = 0;
		        for (int index = first; index <= last; index++) {
		            string prefix = SBStrUtils.__Global.StringTrim(prefixes[index]);
		            // Blank entries produced by extra spaces are skipped.
		            if (talvilin.Ol.h(prefix)) continue;
		            string namespaceUri = knownNamespaces.FindNamespace(prefix);
		            // Prefixes with no namespace found are silently skipped.
		            if (!talvilin.Ol.h(namespaceUri)) map.AddNamespace(prefix, namespaceUri);
		        }
		    } finally {
		        object temp = knownNamespaces;
		        talvilin.Ol.f(ref temp);
		        knownNamespaces = (TElXMLNamespaceMap)temp;
		    }
		}
        /// <summary>
        /// Rebuilds a filter-2 transform's items from the three stored comma lists, pairing entries
        /// by position.
        /// </summary>
        private void FillXPathFilter2(TElXMLXPathFilter2Transform transform, ICs source) {
		    ICy self = this;
		    string[] filters = SBStrUtils.__Global.StringSplit(xpathFilter2Filters, ',', false);
		    string[] expressions = SBStrUtils.__Global.StringSplit(xpathFilter2Expressions, ',', false);
		    string[] prefixLists = SBStrUtils.__Global.StringSplit(xpathFilter2PrefixList, ',', false);
		    // Only as many items as the shorter of the filter and expression lists; with filters
		    // "intersect,subtract" and expressions "//a,//b,//c" the result is //a intersect and
		    // //b subtract, and //c is dropped.
		    int count = Math.Min(filters != null ? filters.Length : 0, expressions != null ? expressions.Length : 0);
		    int last = count - 1;
		    transform.FItems.Clear();
		    int first = 0;
		    for (int index = first; index <= last; index++) {
		        string text = SBStrUtils.__Global.StringTrim(expressions[index]);
		        // A blank expression is skipped, but the index still advances, so later items stay
		        // aligned with their filter and prefix entries.
		        if (SBStrUtils.__Global.StringIsEmpty(text)) continue;
		        TElXMLXPathFilterItem item = new TElXMLXPathFilterItem();
		        transform.Add(item);
		        item.XPath = text;
		        text = SBStrUtils.__Global.StringTrim(filters[index]);
		        // Matching ignores case; any other word leaves item.Filter as the new item set it.
		        if (SBStrUtils.__Global.StringEquals(text, "intersect", true)) item.Filter = 1; else if (SBStrUtils.__Global.StringEquals(text, "subtract", true)) item.Filter = 2; else if (SBStrUtils.__Global.StringEquals(text, "union", true)) item.Filter = 4;
		        // Prefix-list entries beyond the end of the list leave that item's namespace map
		        // untouched.
		        if (index < (prefixLists != null ? prefixLists.Length : 0)) self.LoadNamespaces(item.NamespaceMap, prefixLists[index], source);
		    }
		    // When pairing produced no items, for example because the filter list gave no entries,
		    // the whole trimmed expression string becomes one item with no filter word set.
		    if (transform.Count == 0) {
		        string expression = SBStrUtils.__Global.StringTrim(xpathFilter2Expressions);
		        if (!SBStrUtils.__Global.StringIsEmpty(expression)) {
		            TElXMLXPathFilterItem singleItem = new TElXMLXPathFilterItem();
		            transform.Add(singleItem);
		            singleItem.XPath = expression;
		            // The single item takes only the first prefix-list entry.
		            if ((prefixLists != null ? prefixLists.Length : 0) > 0) self.LoadNamespaces(singleItem.NamespaceMap, prefixLists[0], source);
		        }
		    }
		}
    }
    
    /// <summary>
    /// List of ICy wrappers; the base list creates new items through ay and new lists through aI.
    /// </summary>
    [Ob("XMLReferenceList", "XMLReference")]
    public class ICO : OW, System.Collections.IList {
        public override OW aI() => new ICO();
        public override OT ay() => new ICy();
        /// <summary>
        /// Casts the entry from j(index) to ICy; a non-ICy entry would raise InvalidCastException.
        /// </summary>
        public ICy W(int index) {
            ICO self = this;
            return ((ICy)(self.j(index)));
        }
        public ICO() {
	    }
        public override void av() => base.av();
        public override void DI(OW source) {
		    // A source that is not an ICO is handed to talvilin.Ol.x before the base copy runs.
		    if (!((object)source is ICO)) Ol.x();
		    base.DI(source);
		}
    }
}
