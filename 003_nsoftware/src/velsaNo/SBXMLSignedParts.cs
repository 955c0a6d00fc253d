/*
 * Wraps an XML signature reference (frd) and a data object format (frk) behind paired getter and
 * setter methods, so callers can edit digest, URI and transform settings without handling the
 * transform chain themselves. Setters that deal with transforms scan frd.TransformChain, then
 * update or delete the matching transforms. New transforms are added through qF, which places
 * XPath, XPath Filter 2 and enveloped-signature transforms before the first transform of any other
 * kind unless x is set. XPath, filter and prefix text is also kept in plain string fields, and qK
 * later turns those strings into namespace maps and filter items against a caller-supplied
 * context, so it must run after the strings are set and the transforms are added. JiJ is a list
 * whose item type is JiU.
 */
using System;
using System.Collections;
using System.Text;
using System.Windows.Forms;
using System.Security.Cryptography.X509Certificates;
using System.Runtime.CompilerServices;
namespace velsaNo
{
    /// <summary>
    /// Each instance owns one TElXMLReference and one TElXMLDataObjectFormat. Members that map onto
    /// them read and write those objects directly. The other fields hold settings that only take
    /// effect when methods such as qu, qq or qK use them.
    /// </summary>
    [aJ("XMLReference", 1793, "")]
    public class JiU : aw
    {
        /// <summary>
        /// The wrapped reference: ID, URI, digest and the transform chain are read from it and
        /// written to it directly, and q replaces it when copying from another reference.
        /// </summary>
        protected SBXMLSec.TElXMLReference frd = null;
        protected int b;
        /// <summary>
        /// XPath expression kept outside the chain; kf returns it when no XPath transform exists,
        /// and qu seeds a new XPath transform with it.
        /// </summary>
        protected String fre;
        /// <summary>
        /// Space-separated namespace prefixes for the XPath transform; ks falls back to it and qK
        /// resolves it into that transform's namespace map.
        /// </summary>
        protected String l;
        /// <summary>
        /// Comma-separated XPath expressions for the XPath Filter 2 transform, paired by position
        /// with k and frg in LoadFilterItems.
        /// </summary>
        protected String frf;
        /// <summary>
        /// Comma-separated filter operation names (intersect, subtract, union), paired by position
        /// with frf in LoadFilterItems.
        /// </summary>
        protected String k;
        /// <summary>
        /// Comma-separated list whose entries are space-separated prefix lists, one entry per
        /// filter item.
        /// </summary>
        protected String frg;
        /// <summary>
        /// Prefix that qq copies into ExclusiveCanonicalizationPrefix; changing it through aq later
        /// does not touch transforms that were already set up.
        /// </summary>
        protected String frh;
        protected String fri;
        protected String S;
        protected bool frj;
        protected bool V;
        /// <summary>
        /// When true, qF appends every transform at the end instead of placing XPath, filter and
        /// enveloped transforms ahead of other kinds.
        /// </summary>
        protected bool x;
        /// <summary>
        /// Data object format whose description, encoding, MIME type and object identifier are
        /// exposed as strings.
        /// </summary>
        protected SBXMLAdES.TElXMLDataObjectFormat frk = null;
        protected bool R;
        protected String frl;

        /// <summary>
        /// The current reference is passed through aT.j before the field is overwritten with
        /// reference.Clone(), and a null argument fails at the Clone call.
        /// </summary>
        public void q(SBXMLSec.TElXMLReference reference)
        {
            Object setTempVar = frd;
            aT.j(ref setTempVar);
            frd = (SBXMLSec.TElXMLReference)setTempVar;
            frd = reference.Clone();
        }
        /// <summary>
        /// Copies every setting from another JiU: the reference through q, the plain fields by
        /// assignment and the data object format through Assign on the existing frk. aT.c is called
        /// first when source is not a JiU.
        /// </summary>
        public override void ES(aw source)
        {
            JiU self = this;
            if (!(source is JiU)) aT.c();
            self.q(((JiU)source).aa_);
            b = ((JiU)source).b;
            fre = ((JiU)source).fre;
            l = ((JiU)source).l;
            frf = ((JiU)source).frf;
            k = ((JiU)source).k;
            frg = ((JiU)source).frg;
            frh = ((JiU)source).frh;
            fri = ((JiU)source).fri;
            S = ((JiU)source).S;
            frj = ((JiU)source).frj;
            V = ((JiU)source).V;
            x = ((JiU)source).x;
            R = ((JiU)source).R;
            frk.Assign((SBXMLAdES.TElXMLAdESElement)((JiU)source).frk);
        }
        public override aw xV()
        {
            return new JiU();
        }
        public String f()
        {
            return frd.ID;
        }
        public void a(String value)
        {
            frd.ID = value;
        }
        public String s()
        {
            return frd.URI;
        }
        public void w(String value)
        {
            frd.URI = value;
        }
        /// <summary>
        /// Maps the reference's numeric digest method to a hash algorithm value and then to text
        /// through JfV.kU; X does the reverse mapping.
        /// </summary>
        public String e()
        {
            return JfV.kU(SBXMLSec.__Global.DigestMethodToHashAlgorithm(frd.DigestMethod));
        }
        /// <summary>
        /// When aT.a(value) holds, the same default method 3 that the constructors set is stored;
        /// otherwise the text is mapped through JfV.kj and HashAlgorithmToDigestMethod.
        /// </summary>
        public void X(String value)
        {
            try
            {
                if (aT.a(value)) frd.DigestMethod = 3; else frd.DigestMethod = SBXMLSec.__Global.HashAlgorithmToDigestMethod(JfV.kj(value));
            }
            catch (Exception)
            {
                // Any exception from the mapping is discarded and replaced by an aT.Ed call with
                // this message, so the original error details are not passed on.
                aT.Ed(1048580, "Unsupported hash algorithm");
            }
        }
        public byte[] P()
        {
            return frd.DigestValue;
        }
        public void I(byte[] value)
        {
            frd.DigestValue = SBBufferUtils.__Global.CloneArray(value);
        }
        public String a()
        {
            return frd.RefType;
        }
        public void t(String value)
        {
            frd.RefType = value;
        }
        public bool U()
        {
            return frd.HasURI;
        }
        public void K(bool value)
        {
            frd.HasURI = value;
        }
        public byte[] j()
        {
            return frd.URIData;
        }
        public void o(byte[] value)
        {
            frd.URIData = SBBufferUtils.__Global.CloneArray(value);
        }
        public int M()
        {
            return b;
        }
        /// <summary>
        /// Stores the target type without checking it and without touching the reference.
        /// </summary>
        public void z([ar("XMLReferenceTargetType")] int value)
        {
            b = value;
        }
        /// <summary>
        /// Returns the method of the last C14N transform in the chain, converted through JiH.R, or
        /// 0 when there is none. The scan runs from the end, so a later C14N transform wins over an
        /// earlier one.
        /// </summary>
        public int c()
        {
            int last = frd.TransformChain.Count - 1;
            for (int transformsIndex = last; transformsIndex >= 0; transformsIndex--)
            {
                SBXMLTransform.TElXMLTransform transform = frd.TransformChain[transformsIndex];
                if (transform is SBXMLTransform.TElXMLC14NTransform)
                {
                    int method = JiH.R(((SBXMLTransform.TElXMLC14NTransform)transform).CanonicalizationMethod);
                    return method;
                }
            }
            return 0;
        }
        /// <summary>
        /// Value 0 removes every C14N transform. Any other value updates the last C14N transform
        /// and stops, or adds a new one when none exists.
        /// </summary>
        public void qC([ar("XMLCanonicalizationMethod")] int value)
        {
            JiU self = this;
            int last = frd.TransformChain.Count - 1;
            for (int transformsIndex = last; transformsIndex >= 0; transformsIndex--)
            {
                SBXMLTransform.TElXMLTransform transform = frd.TransformChain[transformsIndex];
                if (transform is SBXMLTransform.TElXMLC14NTransform)
                {
                    // For a nonzero value only the last C14N transform changes; earlier ones are
                    // left as they are.
                    if (value != 0)
                    {
                        ((SBXMLTransform.TElXMLC14NTransform)transform).CanonicalizationMethod = JiH.M(value);
                        return;
                    }
                    // Deleting at the current index works because the scan goes downward, so the
                    // indexes still to be visited do not shift. Example: chain [C14N, Base64,
                    // C14N] with value 0 deletes index 2 and then index 0, leaving [Base64].
                    frd.TransformChain.Delete(transformsIndex);
                }
            }
            // Reached with a nonzero value only when no C14N transform was found; qF appends it
            // because C14N is not one of the kinds it moves forward.
            if (value != 0) self.qF(new SBXMLTransform.TElXMLC14NTransform(JiH.M(value)));
        }
        /// <summary>
        /// Returns the prefix list of the last C14N transform, or an empty string when there is
        /// none; unlike ks and kP, this has no stored fallback field.
        /// </summary>
        public String L()
        {
            String prefixList = "";
            int last = frd.TransformChain.Count - 1;
            for (int transformsIndex = last; transformsIndex >= 0; transformsIndex--)
            {
                SBXMLTransform.TElXMLTransform transform = frd.TransformChain[transformsIndex];
                if (transform is SBXMLTransform.TElXMLC14NTransform)
                {
                    prefixList = ((SBXMLTransform.TElXMLC14NTransform)transform).InclusiveNamespacesPrefixList;
                    return prefixList;
                }
            }
            return prefixList;
        }
        /// <summary>
        /// Sets the inclusive namespace prefix list on the last C14N transform. When no C14N
        /// transform exists, it creates one with method 3 if aT.a(value) is false.
        /// </summary>
        public void qq(String value)
        {
            JiU self = this;
            int last = frd.TransformChain.Count - 1;
            for (int transformsIndex = last; transformsIndex >= 0; transformsIndex--)
            {
                SBXMLTransform.TElXMLTransform transform = frd.TransformChain[transformsIndex];
                if (transform is SBXMLTransform.TElXMLC14NTransform)
                {
                    SBXMLTransform.TElXMLC14NTransform c14n = (SBXMLTransform.TElXMLC14NTransform)transform;
                    // Only methods 3 and 4 take the list. frh is copied into the transform here,
                    // so a later aq change needs another call to qq to reach it.
                    if (c14n.CanonicalizationMethod == 3 || c14n.CanonicalizationMethod == 4)
                    {
                        c14n.InclusiveNamespacesPrefixList = value;
                        c14n.ExclusiveCanonicalizationPrefix = JiH.FY(frh);
                    }
                    else if (!aT.a(value)) aT.Ed(1048580, "Canonicalization method doesn't support InclusiveNamespaces PrefixList.");
                    // Returns after the first C14N transform found from the end, whether or not
                    // the list was applied.
                    return;
                }
            }
            // A new transform is only created when aT.a(value) is false; otherwise the chain is
            // left unchanged.
            if (!aT.a(value))
            {
                SBXMLTransform.TElXMLC14NTransform newTransform = new SBXMLTransform.TElXMLC14NTransform(3);
                newTransform.InclusiveNamespacesPrefixList = value;
                newTransform.ExclusiveCanonicalizationPrefix = JiH.FY(frh);
                self.qF(newTransform);
            }
        }
        /// <summary>
        /// Searches the chain from the start; any enveloped-signature transform makes the result
        /// true.
        /// </summary>
        public bool X()
        {
            int last = frd.TransformChain.Count - 1;
            for (int transformsIndex = 0; transformsIndex <= last; transformsIndex++)
            {
                if (frd.TransformChain[transformsIndex] is SBXMLTransform.TElXMLEnvelopedSignatureTransform)
                {
                    bool found = true;
                    return found;
                }
            }
            return false;
        }
        /// <summary>
        /// True keeps an existing enveloped transform or adds one through qF; false removes every
        /// enveloped transform in the chain.
        /// </summary>
        public void qa(bool value)
        {
            JiU self = this;
            int last = frd.TransformChain.Count - 1;
            for (int transformsIndex = last; transformsIndex >= 0; transformsIndex--)
            {
                if (frd.TransformChain[transformsIndex] is SBXMLTransform.TElXMLEnvelopedSignatureTransform)
                {
                    // Returning as soon as one is found for true keeps the chain from getting a
                    // duplicate.
                    if (value) return;
                    frd.TransformChain.Delete(transformsIndex);
                }
            }
            if (!value) return;
            // Reached only when no enveloped transform exists; qF inserts it before the first
            // transform that is not XPath, XPath Filter 2 or enveloped, unless x is set.
            self.qF(new SBXMLTransform.TElXMLEnvelopedSignatureTransform());
        }
        public bool h()
        {
            int last = frd.TransformChain.Count - 1;
            for (int transformsIndex = last; transformsIndex >= 0; transformsIndex--)
            {
                if (frd.TransformChain[transformsIndex] is SBXMLTransform.TElXMLBase64Transform)
                {
                    bool found = true;
                    return found;
                }
            }
            return false;
        }
        /// <summary>
        /// Same add-or-remove pattern as qa for the Base64 transform; Base64 is not one of the
        /// kinds qF moves forward, so a new one is appended at the end.
        /// </summary>
        public void qg(bool value)
        {
            JiU self = this;
            int last = frd.TransformChain.Count - 1;
            for (int transformsIndex = last; transformsIndex >= 0; transformsIndex--)
            {
                if (frd.TransformChain[transformsIndex] is SBXMLTransform.TElXMLBase64Transform)
                {
                    if (value) return;
                    frd.TransformChain.Delete(transformsIndex);
                }
            }
            if (!value) return;
            self.qF(new SBXMLTransform.TElXMLBase64Transform());
        }
        public bool v()
        {
            int last = frd.TransformChain.Count - 1;
            for (int transformsIndex = 0; transformsIndex <= last; transformsIndex++)
            {
                if (frd.TransformChain[transformsIndex] is SBXMLTransform.TElXMLXPathTransform)
                {
                    bool found = true;
                    return found;
                }
            }
            return false;
        }
        /// <summary>
        /// Same add-or-remove pattern for the XPath transform.
        /// </summary>
        public void qu(bool value)
        {
            JiU self = this;
            int last = frd.TransformChain.Count - 1;
            for (int transformsIndex = last; transformsIndex >= 0; transformsIndex--)
            {
                if (frd.TransformChain[transformsIndex] is SBXMLTransform.TElXMLXPathTransform)
                {
                    if (value) return;
                    frd.TransformChain.Delete(transformsIndex);
                }
            }
            if (!value) return;
            SBXMLTransform.TElXMLXPathTransform xpathTransform = new SBXMLTransform.TElXMLXPathTransform();
            // sd returns kf, and no XPath transform is in the chain at this point, so kf returns
            // the stored fre; the new transform starts with the expression set through qE.
            xpathTransform.XPath = self.sd();
            self.qF(xpathTransform);
        }
        /// <summary>
        /// Returns the XPath of the first XPath transform from the start of the chain, or fre when
        /// there is none.
        /// </summary>
        public String kf()
        {
            int last = frd.TransformChain.Count - 1;
            for (int transformsIndex = 0; transformsIndex <= last; transformsIndex++)
            {
                SBXMLTransform.TElXMLTransform transform = frd.TransformChain[transformsIndex];
                if (transform is SBXMLTransform.TElXMLXPathTransform)
                {
                    String xpath = ((SBXMLTransform.TElXMLXPathTransform)transform).XPath;
                    return xpath;
                }
            }
            return fre;
        }
        /// <summary>
        /// Stores the expression in fre and also writes it into the first XPath transform if one
        /// exists; no transform is created here, because qu does that.
        /// </summary>
        public void qE(String value)
        {
            fre = value;
            int last = frd.TransformChain.Count - 1;
            for (int transformsIndex = 0; transformsIndex <= last; transformsIndex++)
            {
                SBXMLTransform.TElXMLTransform transform = frd.TransformChain[transformsIndex];
                if (transform is SBXMLTransform.TElXMLXPathTransform)
                {
                    ((SBXMLTransform.TElXMLXPathTransform)transform).XPath = value;
                    return;
                }
            }
        }
        /// <summary>
        /// Rebuilds a space-separated prefix list from the first XPath transform's namespace map,
        /// leaving out empty entries and xml. Falls back to l when the result is empty.
        /// </summary>
        public String ks()
        {
            String result = "";
            int last = frd.TransformChain.Count - 1;
            for (int transformsIndex = 0; transformsIndex <= last; transformsIndex++)
            {
                SBXMLTransform.TElXMLTransform transform = frd.TransformChain[transformsIndex];
                if (transform is SBXMLTransform.TElXMLXPathTransform)
                {
                    SBXMLCore.TElXMLNamespaceMap map = ((SBXMLTransform.TElXMLXPathTransform)transform).NamespaceMap;
                    int skipped = 0;
                    int lastPrefix = map.Count - 1;
                    for (int prefixIndex = 0; prefixIndex <= lastPrefix; prefixIndex++)
                    {
                        if (SBStrUtils.__Global.StringIsEmpty(map[prefixIndex]) || map[prefixIndex] == "xml") skipped++;
                        else
                        {
                            // The space goes before every kept entry except the first, which is
                            // detected by comparing the index with the number skipped so far.
                            // Example: entries ["", "xml", "a", "b"] skip two, write "a" at index
                            // 2 (2 > 2 is false) and " b" at index 3, giving "a b".
                            if (prefixIndex > skipped) result += " ";
                            result += map[prefixIndex];
                        }
                    }
                    // Only the first XPath transform is read.
                    break;
                }
            }
            if ((result != null ? result.Length : 0) == 0) result = l;
            return result;
        }
        /// <summary>
        /// Only stores the prefixes; the XPath transform's namespace map changes when qK runs.
        /// </summary>
        public void qw(String value)
        {
            l = value;
        }
        public bool ke()
        {
            int last = frd.TransformChain.Count - 1;
            for (int transformsIndex = 0; transformsIndex <= last; transformsIndex++)
            {
                if (frd.TransformChain[transformsIndex] is SBXMLTransform.TElXMLXPathFilter2Transform)
                {
                    bool found = true;
                    return found;
                }
            }
            return false;
        }
        /// <summary>
        /// Same add-or-remove pattern for the XPath Filter 2 transform; a new one is created with
        /// no items, and LoadFilterItems fills it during qK.
        /// </summary>
        public void qX(bool value)
        {
            JiU self = this;
            int last = frd.TransformChain.Count - 1;
            for (int transformsIndex = last; transformsIndex >= 0; transformsIndex--)
            {
                if (frd.TransformChain[transformsIndex] is SBXMLTransform.TElXMLXPathFilter2Transform)
                {
                    if (value) return;
                    frd.TransformChain.Delete(transformsIndex);
                }
            }
            if (!value) return;
            self.qF(new SBXMLTransform.TElXMLXPathFilter2Transform());
        }
        /// <summary>
        /// Joins the XPath of each filter item with commas, reading each XPath Filter 2 transform
        /// in the chain in order, and returns frf when the result is empty.
        /// </summary>
        public String kP()
        {
            String result = "";
            int last = frd.TransformChain.Count - 1;
            for (int transformsIndex = 0; transformsIndex <= last; transformsIndex++)
            {
                SBXMLTransform.TElXMLTransform transform = frd.TransformChain[transformsIndex];
                if (transform is SBXMLTransform.TElXMLXPathFilter2Transform)
                {
                    SBXMLTransform.TElXMLXPathFilter2Transform filterTransform = (SBXMLTransform.TElXMLXPathFilter2Transform)transform;
                    int lastItem = filterTransform.Count - 1;
                    for (int itemIndex = 0; itemIndex <= lastItem; itemIndex++)
                    {
                        SBXMLTransform.TElXMLXPathFilterItem item = filterTransform[itemIndex];
                        if (itemIndex > 0) result += ",";
                        result += item.XPath;
                    }
                }
            }
            if (SBStrUtils.__Global.StringIsEmpty(result)) result = frf;
            return result;
        }
        /// <summary>
        /// Stores the list only; filter items are built from it in LoadFilterItems.
        /// </summary>
        public void qr(String value)
        {
            frf = value;
        }
        /// <summary>
        /// Turns each item's Filter code back into a name. Code 1 reads as intersect and 2 as
        /// subtract. Any other code reads as union, including the 4 that LoadFilterItems stores for
        /// union.
        /// </summary>
        public String ka()
        {
            String result = "";
            int last = frd.TransformChain.Count - 1;
            for (int transformsIndex = 0; transformsIndex <= last; transformsIndex++)
            {
                SBXMLTransform.TElXMLTransform transform = frd.TransformChain[transformsIndex];
                if (transform is SBXMLTransform.TElXMLXPathFilter2Transform)
                {
                    SBXMLTransform.TElXMLXPathFilter2Transform filterTransform = (SBXMLTransform.TElXMLXPathFilter2Transform)transform;
                    int lastItem = filterTransform.Count - 1;
                    for (int itemIndex = 0; itemIndex <= lastItem; itemIndex++)
                    {
                        SBXMLTransform.TElXMLXPathFilterItem item = filterTransform[itemIndex];
                        if (itemIndex > 0) result += ",";
                        if (item.Filter == 1) result += "intersect";
                        else if (item.Filter == 2) result += "subtract";
                        else result += "union";
                    }
                }
            }
            if (SBStrUtils.__Global.StringIsEmpty(result)) result = k;
            return result;
        }
        /// <summary>
        /// Stores the names only; LoadFilterItems turns them into Filter codes.
        /// </summary>
        public void qm(String value)
        {
            k = value;
        }
        /// <summary>
        /// Builds one comma-separated entry per item of the first XPath Filter 2 transform. Each
        /// entry is a space-separated list of that item's prefixes, without empty entries or xml,
        /// using the same rule as ks. Falls back to frg when the whole result is empty.
        /// </summary>
        public String kU()
        {
            String result = "";
            int last = frd.TransformChain.Count - 1;
            for (int transformsIndex = 0; transformsIndex <= last; transformsIndex++)
            {
                SBXMLTransform.TElXMLTransform transform = frd.TransformChain[transformsIndex];
                if (transform is SBXMLTransform.TElXMLXPathFilter2Transform)
                {
                    SBXMLTransform.TElXMLXPathFilter2Transform filterTransform = (SBXMLTransform.TElXMLXPathFilter2Transform)transform;
                    int lastItem = filterTransform.Count - 1;
                    for (int itemIndex = 0; itemIndex <= lastItem; itemIndex++)
                    {
                        // The comma is written before the prefixes, so an item with no kept
                        // prefixes still holds its position. Example: three items where only the
                        // middle one has none give "a,,b".
                        if (itemIndex > 0) result += ",";
                        SBXMLTransform.TElXMLXPathFilterItem item = filterTransform[itemIndex];
                        int skipped = 0;
                        int lastPrefix = item.NamespaceMap.Count - 1;
                        for (int prefixIndex = 0; prefixIndex <= lastPrefix; prefixIndex++)
                        {
                            if (SBStrUtils.__Global.StringIsEmpty(item.NamespaceMap[prefixIndex]) || item.NamespaceMap[prefixIndex] == "xml") skipped++;
                            else
                            {
                                if (prefixIndex > skipped) result += " ";
                                result += item.NamespaceMap[prefixIndex];
                            }
                        }
                    }
                    break;
                }
            }
            if (SBStrUtils.__Global.StringIsEmpty(result)) result = frg;
            return result;
        }
        /// <summary>
        /// Stores the list only; LoadFilterItems resolves its entries into item namespace maps.
        /// </summary>
        public void qI(String value)
        {
            frg = value;
        }
        /// <summary>
        /// fri, S, frj, V and R are plain stored values exposed through these getter and setter
        /// pairs; nothing else in this class reads them apart from ES copying them.
        /// </summary>
        public String kj()
        {
            return fri;
        }
        public void qJ(String value)
        {
            fri = value;
        }
        public String kM()
        {
            return S;
        }
        public void qB(String value)
        {
            S = value;
        }
        public bool kc()
        {
            return frj;
        }
        public void qt(bool value)
        {
            frj = value;
        }
        public bool kL()
        {
            return V;
        }
        /// <summary>
        /// Unless x is set, XPath, XPath Filter 2 and enveloped-signature transforms are inserted
        /// just before the first transform of any other kind, and everything else is appended.
        /// Example: chain [Enveloped, C14N] plus a new XPath transform becomes [Enveloped, XPath,
        /// C14N].
        /// </summary>
        public void qF(SBXMLTransform.TElXMLTransform transform)
        {
            if (!x)
            {
                if (!(transform is SBXMLTransform.TElXMLXPathFilter2Transform) && !(transform is SBXMLTransform.TElXMLXPathTransform) && !(transform is SBXMLTransform.TElXMLEnvelopedSignatureTransform))
                {
                    frd.TransformChain.Add(transform);
                    return;
                }
                else
                {
                    int last = frd.TransformChain.Count - 1;
                    for (int transformsIndex = 0; transformsIndex <= last; transformsIndex++)
                    {
                        SBXMLTransform.TElXMLTransform existing = frd.TransformChain[transformsIndex];
                        if (!(existing is SBXMLTransform.TElXMLXPathFilter2Transform) && !(existing is SBXMLTransform.TElXMLXPathTransform) && !(existing is SBXMLTransform.TElXMLEnvelopedSignatureTransform))
                        {
                            frd.TransformChain.Insert(transformsIndex, transform);
                            return;
                        }
                    }
                }
            }
            // Reached when x is set, or when every existing transform is one of the three kinds
            // (an empty chain included), so the new transform goes at the end.
            frd.TransformChain.Add(transform);
        }
        /// <summary>
        /// Fills XPath transforms' namespace maps from l and XPath Filter 2 transforms' items from
        /// frf, k and frg, resolving prefixes against context. It works on the chain as it stands,
        /// so the transforms must already have been added through qu or qX.
        /// </summary>
        public void qK(JVz context)
        {
            JiU self = this;
            int last = frd.TransformChain.Count - 1;
            for (int transformsIndex = 0; transformsIndex <= last; transformsIndex++)
            {
                SBXMLTransform.TElXMLTransform transform = frd.TransformChain[transformsIndex];
                if (transform is SBXMLTransform.TElXMLXPathTransform) self.LoadNamespaces(((SBXMLTransform.TElXMLXPathTransform)transform).NamespaceMap, l, context);
                else if (transform is SBXMLTransform.TElXMLXPathFilter2Transform) self.LoadFilterItems((SBXMLTransform.TElXMLXPathFilter2Transform)transform, context);
            }
        }
        public bool kX()
        {
            return R;
        }
        public void qp(bool value)
        {
            R = value;
        }
        /// <summary>
        /// Description, encoding and MIME type are converted between XML strings and plain strings
        /// on every access; nothing is cached in this class.
        /// </summary>
        public String kh()
        {
            return SBXMLUtils.__Global.XMLStringToString(frk.Description);
        }
        public void ql(String value)
        {
            frk.Description = SBXMLUtils.__Global.StringToXMLString(value);
        }
        public String kv()
        {
            return SBXMLUtils.__Global.XMLStringToString(frk.Encoding);
        }
        public void qN(String value)
        {
            frk.Encoding = SBXMLUtils.__Global.StringToXMLString(value);
        }
        /// <summary>
        /// Returns an empty string for an empty identifier. Returns the bare identifier text when
        /// there is no description, no documentation reference and the qualifier is not 1, and
        /// otherwise the identifier saved as an XML element. Example: after qd("urn:x") with no
        /// description or references, the qualifier is 2, so this returns "urn:x".
        /// </summary>
        public String sf()
        {
            if (frk.ObjectIdentifier.IsEmpty()) return "";
            else if (aT.a(frk.ObjectIdentifier.Description) && frk.ObjectIdentifier.DocumentationReferences.Count == 0 && frk.ObjectIdentifier.IdentifierQualifier != 1) return SBXMLUtils.__Global.XMLStringToString(frk.ObjectIdentifier.Identifier);
            else
            {
                {
                    SBXMLCore.TElXMLDOMElement element = default(SBXMLCore.TElXMLDOMElement);
                    // A temporary document hosts the saved element; both go through aT.j in
                    // finally, which runs after the return value has been taken.
                    SBXMLCore.TElXMLDOMDocument document = new SBXMLCore.TElXMLDOMDocument();
                    try
                    {
                        element = frk.ObjectIdentifier.SaveToXML(document);
                        return SBXMLUtils.__Global.XMLStringToString(element.OuterXML);
                    }
                    finally
                    {
                        Object setTempVar = element;
                        aT.j(ref setTempVar);
                        element = (SBXMLCore.TElXMLDOMElement)setTempVar;
                        setTempVar = document;
                        aT.j(ref setTempVar);
                        document = (SBXMLCore.TElXMLDOMDocument)setTempVar;
                    }
                }
            }
        }
        /// <summary>
        /// Input starting with '&lt;' is parsed as XML and loaded into the object identifier;
        /// text starting with "urn:" (any case) gets qualifier 2, and any other text gets
        /// qualifier 3.
        /// </summary>
        public void qd(String value)
        {
            // When aT.a(value) holds, the whole object identifier is cleared instead of set.
            if (aT.a(value)) frk.ObjectIdentifier.Clear();
            else if (value[aT.f()] == '<')
            {
                {
                    SBXMLCore.TElXMLDOMElement element = default(SBXMLCore.TElXMLDOMElement);
                    SBXMLCore.TElXMLDOMDocument document = new SBXMLCore.TElXMLDOMDocument();
                    try
                    {
                        // Nothing in this method catches a parse or load failure, so it leaves the
                        // method after the finally block has run.
                        element = SBXMLUtils.__Global.ParseElementFromXMLString(SBXMLUtils.__Global.StringToXMLString(value), document);
                        frk.ObjectIdentifier.LoadFromXML(element);
                    }
                    finally
                    {
                        Object setTempVar = element;
                        aT.j(ref setTempVar);
                        element = (SBXMLCore.TElXMLDOMElement)setTempVar;
                        setTempVar = document;
                        aT.j(ref setTempVar);
                        document = (SBXMLCore.TElXMLDOMDocument)setTempVar;
                    }
                }
            }
            else if (SBStrUtils.__Global.StringStartsWith(value, "urn:", false))
            {
                frk.ObjectIdentifier.IdentifierQualifier = 2;
                frk.ObjectIdentifier.Identifier = SBXMLUtils.__Global.StringToXMLString(value);
            }
            else
            {
                frk.ObjectIdentifier.IdentifierQualifier = 3;
                frk.ObjectIdentifier.Identifier = SBXMLUtils.__Global.StringToXMLString(value);
            }
        }
        public String sk()
        {
            return SBXMLUtils.__Global.XMLStringToString(frk.MimeType);
        }
        public void qo(String value)
        {
            frk.MimeType = SBXMLUtils.__Global.StringToXMLString(value);
        }
        /// <summary>
        /// Defaults: digest method 3, empty stored lists, "ec" as the exclusive canonicalization
        /// prefix, all flags false, and a data object format built with 3.
        /// </summary>
        public JiU() : base()
        {
            frd = new SBXMLSec.TElXMLReference();
            frd.DigestMethod = 3;
            b = 0;
            fre = "";
            l = "";
            frf = "";
            k = "";
            frg = "";
            frh = "ec";
            fri = "";
            S = "";
            frj = false;
            V = false;
            x = false;
            frk = new SBXMLAdES.TElXMLDataObjectFormat(3);
            R = false;
        }
        /// <summary>
        /// Same defaults as the parameterless constructor, plus the reference ID.
        /// </summary>
        [ae("", true)]
        public JiU(String id) : base()
        {
            frd = new SBXMLSec.TElXMLReference();
            frd.ID = id;
            frd.DigestMethod = 3;
            b = 0;
            fre = "";
            l = "";
            frf = "";
            k = "";
            frg = "";
            frh = "ec";
            fri = "";
            S = "";
            frj = false;
            V = false;
            x = false;
            frk = new SBXMLAdES.TElXMLDataObjectFormat(3);
            R = false;
        }
        /// <summary>
        /// Sets the URI after the id constructor has set up the defaults.
        /// </summary>
        [ae("", true)]
        public JiU(String id, String uri) : this(id)
        {
            frd.URI = uri;
        }
        /// <summary>
        /// Passes frd and frk through aT.j and stores the results back before calling base.xC, so
        /// the base implementation runs after both fields are handled.
        /// </summary>
        public override void xC()
        {
            Object setTempVar = frd;
            aT.j(ref setTempVar);
            frd = (SBXMLSec.TElXMLReference)setTempVar;
            setTempVar = frk;
            aT.j(ref setTempVar);
            frk = (SBXMLAdES.TElXMLDataObjectFormat)setTempVar;
            base.xC();
        }
        /// <summary>
        /// ss, qH, qy, sr and qS forward to f, w, X, j and o and add no checks of their own.
        /// </summary>
        public String ss()
        {
            JiU self = this;
            return self.f();
        }
        public void qH(String value)
        {
            JiU self = this;
            self.w(value);
        }
        public void qy(string value)
        {
            JiU self = this;
            self.X(value);
        }
        public byte[] sr()
        {
            JiU self = this;
            return self.j();
        }
        public void qS(byte[] value)
        {
            JiU self = this;
            self.o(value);
        }
        /// <summary>
        /// Reads and writes the target type through M and z.
        /// </summary>
        [ar("XMLReferenceTargetType")]
        public int C
        {
            get
            {
                JiU self = this;
                return self.M();
            }
            set
            {
                JiU self = this;
                self.z(value);
            }
        }
        public void qz(bool value)
        {
            V = value;
        }
        /// <summary>
        /// Forwards to kf; qu relies on it for the initial XPath text.
        /// </summary>
        public string sd()
        {
            JiU self = this;
            return self.kf();
        }
        /// <summary>
        /// Reads and writes the method through c and qC, so setting 0 removes every C14N transform.
        /// </summary>
        [ar("XMLCanonicalizationMethod")]
        public int J
        {
            get
            {
                JiU self = this;
                return self.c();
            }
            set
            {
                JiU self = this;
                self.qC(value);
            }
        }
        /// <summary>
        /// Only changes what later qq calls copy into C14N transforms.
        /// </summary>
        public void aq(string value)
        {
            frh = value;
        }
        /// <summary>
        /// Switches qF between placing XPath, filter and enveloped transforms early (false) and
        /// plain appending (true); transforms already in the chain stay where they are.
        /// </summary>
        public void aa(bool value)
        {
            x = value;
        }
        /// <summary>
        /// sy through aw forward to the getter and setter pairs for fri, S, frj and R.
        /// </summary>
        public string sy()
        {
            JiU self = this;
            return self.kj();
        }
        public void ag(string value)
        {
            JiU self = this;
            self.qJ(value);
        }
        public string sW()
        {
            JiU self = this;
            return self.kM();
        }
        public void au(string value)
        {
            JiU self = this;
            self.qB(value);
        }
        public bool si()
        {
            JiU self = this;
            return self.kc();
        }
        public void aE(bool value)
        {
            JiU self = this;
            self.qt(value);
        }
        public bool sP()
        {
            JiU self = this;
            return self.kX();
        }
        public void aw(bool value)
        {
            JiU self = this;
            self.qp(value);
        }
        /// <summary>
        /// frl is a plain stored string with this getter and aX as its setter.
        /// </summary>
        public String sa()
        {
            return frl;
        }
        public void aX(string value)
        {
            frl = value;
        }
        /// <summary>
        /// Exposes the wrapped reference object itself, so changes made through it show up in every
        /// getter that reads frd.
        /// </summary>
        [af(false)]
        public SBXMLSec.TElXMLReference aa_
        {
            get
            {
                return frd;
            }
        }
        /// <summary>
        /// Exposes frk itself in the same way.
        /// </summary>
        [af(false)]
        public SBXMLAdES.TElXMLDataObjectFormat p
        {
            get
            {
                return frk;
            }
        }
        /// <summary>
        /// Clears the map, then refills it from a space-separated prefix string by looking each
        /// prefix up in the namespace map returned by JiH.D(context). A prefix is added only when
        /// aT.a is false for the URI that FindNamespace returns; other prefixes are skipped without
        /// an error.
        /// </summary>
        private void LoadNamespaces(SBXMLCore.TElXMLNamespaceMap map, String prefixes, JVz context)
        {
            map.Clear();
            String[] prefixArray = SBStrUtils.__Global.StringSplit(prefixes, ' ', true);
            // With no prefixes the method returns with the map already cleared, and JiH.D is never
            // called.
            if ((prefixArray != null ? prefixArray.Length : 0) == 0) return;
            SBXMLCore.TElXMLNamespaceMap contextMap = JiH.D(context);
            try
            {
                int last = (prefixArray != null ? prefixArray.Length : 0) - 1;
                for (int prefixIndex = 0; prefixIndex <= last; prefixIndex++)
                {
                    String prefix = SBStrUtils.__Global.StringTrim(prefixArray[prefixIndex]);
                    if (aT.a(prefix)) continue;
                    String namespaceUri = contextMap.FindNamespace(prefix);
                    if (!aT.a(namespaceUri)) map.AddNamespace(prefix, namespaceUri);
                }
            }
            finally
            {
                // aT.j runs on contextMap in finally, so it is reached even when a lookup throws.
                Object setTempVar = contextMap;
                aT.j(ref setTempVar);
                contextMap = (SBXMLCore.TElXMLNamespaceMap)setTempVar;
            }
        }
        /// <summary>
        /// Builds filter items by position from three comma-separated strings: entry i of frf, of k
        /// and of frg. Items are appended to whatever the transform already holds.
        /// </summary>
        private void LoadFilterItems(SBXMLTransform.TElXMLXPathFilter2Transform transform, JVz context)
        {
            JiU self = this;
            String[] filters = SBStrUtils.__Global.StringSplit(k, ',', false);
            String[] xpaths = SBStrUtils.__Global.StringSplit(frf, ',', false);
            String[] namespaces = SBStrUtils.__Global.StringSplit(frg, ',', false);
            int count = (xpaths != null ? xpaths.Length : 0);
            int xpathCount = count;
            int filterCount = (filters != null ? filters.Length : 0);
            // Only as many items as the shorter of the XPath and name lists are built. Example: if
            // the split gives "/a", "/b", "/c" and "intersect", "union", count becomes 2 and /c is
            // not used.
            if (xpathCount > filterCount) count = (filters != null ? filters.Length : 0);
            int last = count - 1;
            String text;
            for (int itemIndex = 0; itemIndex <= last; itemIndex++)
            {
                text = SBStrUtils.__Global.StringTrim(xpaths[itemIndex]);
                // A blank XPath entry is skipped together with its filter name and prefix list,
                // because all three share itemIndex.
                if (SBStrUtils.__Global.StringIsEmpty(text)) continue;
                SBXMLTransform.TElXMLXPathFilterItem item = new SBXMLTransform.TElXMLXPathFilterItem();
                transform.Add(item);
                item.XPath = text;
                text = SBStrUtils.__Global.StringTrim(filters[itemIndex]);
                // A name matching none of the three leaves Filter at the value the new item
                // started with.
                if (SBStrUtils.__Global.StringEquals(text, "intersect", true)) item.Filter = 1;
                else if (SBStrUtils.__Global.StringEquals(text, "subtract", true)) item.Filter = 2;
                else if (SBStrUtils.__Global.StringEquals(text, "union", true)) item.Filter = 4;
                // frg may have fewer entries than there are items; items past its end get no
                // namespaces.
                if (itemIndex < (namespaces != null ? namespaces.Length : 0)) self.LoadNamespaces(item.NamespaceMap, namespaces[itemIndex], context);
            }
            // When the transform still holds no items, the whole trimmed frf becomes one item's
            // XPath, commas included. The first frg entry supplies its prefixes, and no filter
            // name is set for it.
            if (transform.Count == 0)
            {
                text = SBStrUtils.__Global.StringTrim(frf);
                if (!SBStrUtils.__Global.StringIsEmpty(text))
                {
                    SBXMLTransform.TElXMLXPathFilterItem singleItem = new SBXMLTransform.TElXMLXPathFilterItem();
                    transform.Add(singleItem);
                    singleItem.XPath = text;
                    if ((namespaces != null ? namespaces.Length : 0) > 0) self.LoadNamespaces(singleItem.NamespaceMap, namespaces[0], context);
                }
            }
        }
    }
    /// <summary>
    /// List of JiU items: xy returns a new empty JiJ, xg returns a new JiU as an element instance,
    /// and L casts the element at an index back to JiU.
    /// </summary>
    [ad("XMLReferenceList", "XMLReference")]
    public class JiJ : ac, IList
    {
        public override ac xy()
        {
            return new JiJ();
        }
        public override aw xg()
        {
            return new JiU();
        }
        public JiU L(int index)
        {
            JiJ self = this;
            return (JiU)self.c(index);
        }
        public JiJ() : base() { }
        public override void xC()
        {
            base.xC();
        }
        /// <summary>
        /// aT.c is called when source is not a JiJ, before base.Ep copies it.
        /// </summary>
        public override void Ep(ac source)
        {
            if (!(source is JiJ)) aT.c();
            base.Ep(source);
        }
    }
}
