/*
 * Holds named options for an XML AdES signature and exposes them two ways: as typed members, and
 * by string name through iF, im and g, which pass unknown names on to the base class. The options
 * are a canonicalization method, a signature level, a version number, an HMAC flag, a key name,
 * element IDs, claimed roles and three lists. ig copies the options from another instance, xF
 * restores the constructor defaults, and xg hands each owned object to Jx.xg. TTn is a list of
 * such objects whose B returns items already cast to TTk.
 */
using SBXMLAdES;
using SBXMLCore;

namespace sbx240M
{
    public class TTk : kx
    {
        /// <summary>
        /// Stays null until I() first creates it; g passes it on when it writes commitment type
        /// indication keys.
        /// </summary>
        protected internal TElXMLDOMDocument c;
        /// <summary>
        /// Stored in its converted form: T converts with Tcy.We on the way in, and M converts back
        /// with Tcy.WA. The default is 1.
        /// </summary>
        protected internal short n;
        protected internal string fao;
        /// <summary>
        /// Both the "UseHMACSigning" and "HMACSigningUsed" keys read and write this one flag.
        /// </summary>
        protected internal bool fap;
        protected internal string faq;
        protected internal string far;
        protected internal string b;
        protected internal string m;
        protected internal string t;
        protected internal int e;
        /// <summary>
        /// Kept in the range 0 to 28 by q; the default is 2.
        /// </summary>
        protected internal int fas;
        /// <summary>
        /// Set by R: it is true only while e was last set to 4, and is copied in ig and reset in
        /// xF.
        /// </summary>
        protected internal bool fat;
        protected internal string i;
        protected internal string L;
        protected internal TElXMLDataObjectFormatList fau;
        protected internal TElXMLCommitmentTypeIndicationList x;
        protected internal string D;
        protected internal string fav;
        protected internal string faw;
        protected internal string J;
        protected internal string fax;
        protected internal TElXMLQualifyingPropertiesReferenceList v;
        protected internal Tgi fay;
        /// <summary>
        /// Creates the document on first use, so every later call returns the same instance held in
        /// c.
        /// </summary>
        protected internal TElXMLDOMDocument I()
        {
            if (c == null)
                c = new TElXMLDOMDocument();
            return c;
        }
        /// <summary>
        /// Reverses the conversion T applied, so A reads back through Tcy.WA whatever it wrote
        /// through Tcy.We.
        /// </summary>
        public int M()
        {
            return (int)(Tcy.WA(n));
        }

        [Jh("XMLCanonicalizationMethod")]
        public int A
        {
            get
            {
                TTk gs = this;
                return gs.M();
            }

            set
            {
                TTk gs = this;
                gs.T(value);
            }
        }

        public void T([Jh("XMLCanonicalizationMethod")] int a)
        {
            n = (short)(Tcy.We(a));
        }
        public int w()
        {
            return (int)fas;
        }

        /// <summary>
        /// Accepts 0 to 28 inclusive: 28 is stored, while 29 or -1 leave fas as it was and call
        /// Jx.w with the "Unsupported level" code.
        /// </summary>
        public void q(int a)
        {
            if (a >= (int)(0) && a <= 28)
                fas = (int)a;
            else
                Jx.w(1048580 /* Unsupported level */, "Unsupported level");
        }
        [Jh("AdESSignatureLevels")]
        public int F
        {
            get
            {
                TTk gs = this;
                return gs.w();
            }

            set
            {
                TTk gs = this;
                gs.q(value);
            }
        }

        public int G()
        {
            return (int)e;
        }

        /// <summary>
        /// Returns early when the value is unchanged, so fat is only recomputed on a real change.
        /// For example, R(4) sets fat to true and a later R(3) sets it back to false.
        /// </summary>
        public void R(int a)
        {
            if (e == (int)(a))
                return;
            e = (int)(a);
            if (a == 4)
                fat = true;
            else
                fat = false;
        }
        [Jh("XAdESVersionEnum")]
        public int j_
        {
            get
            {
                TTk gs = this;
                return gs.G();
            }

            set
            {
                TTk gs = this;
                gs.R(value);
            }
        }

        /// <summary>
        /// Must accept the same names that im and g handle. A name that matches here but not there
        /// falls through to the base versions.
        /// </summary>
        protected internal override bool iF(string a)
        {
            return base.iF(a)
                || Jx.P(a, "UseHMACSigning")
                || Jx.P(a, "HMACSigningUsed")
                || Jx.P(a, "KeyName")
                || Jx.P(a, "InclusiveNamespacesPrefixList")
                || Jx.P(a, "SignatureID")
                || Jx.P(a, "SignedInfoID")
                || Jx.P(a, "SignatureValueID")
                || Jx.P(a, "KeyInfoID")
                || Jx.P(a, "SignedPropertiesReferenceID")
                || Jx.P(a, "SignedPropertiesID")
                || Jx.P(a, "SignedSignaturePropertiesID")
                || Jx.P(a, "QualifyingPropertiesID")
                || Jx.P(a, "QualifyingPropertiesObjectID")
                || Jx.P(a, "ClaimedRoleText")
                || Jx.P(a, "ClaimedRolesXML")
                || Tcy.WU(a)
                || Tcy.Wp(a)
                || Tcy.Wh(a);
        }

        /// <summary>
        /// Tests names in the same order as iF and turns each field into a string with xe.
        /// List-backed names pass the whole name, together with the matching list, to Tcy.S, Tcy.P
        /// or Tcy.V.
        /// </summary>
        protected internal override string im(string a)
        {
            if (Jx.P(a, "UseHMACSigning") || Jx.P(a, "HMACSigningUsed"))
                return JP.AX.n().xe(fap);
            else if (Jx.P(a, "KeyName"))
                return JP.AX.n().xe(faq);
            else if (Jx.P(a, "InclusiveNamespacesPrefixList"))
                return JP.AX.n().xe(fao);
            else if (Jx.P(a, "SignatureID"))
                return JP.AX.n().xe(far);
            else if (Jx.P(a, "SignedInfoID"))
                return JP.AX.n().xe(b);
            else if (Jx.P(a, "SignatureValueID"))
                return JP.AX.n().xe(m);
            else if (Jx.P(a, "KeyInfoID"))
                return JP.AX.n().xe(t);
            else if (Jx.P(a, "SignedPropertiesReferenceID"))
                return JP.AX.n().xe(D);
            else if (Jx.P(a, "SignedPropertiesID"))
                return JP.AX.n().xe(fav);
            else if (Jx.P(a, "SignedSignaturePropertiesID"))
                return JP.AX.n().xe(faw);
            else if (Jx.P(a, "QualifyingPropertiesID"))
                return JP.AX.n().xe(J);
            else if (Jx.P(a, "QualifyingPropertiesObjectID"))
                return JP.AX.n().xe(fax);
            else if (Jx.P(a, "ClaimedRoleText"))
                return JP.AX.n().xe(i);
            else if (Jx.P(a, "ClaimedRolesXML"))
                return JP.AX.n().xe(L);
            else if (Tcy.WU(a))
                return JP.AX.n().xe(Tcy.S(fau, a));
            else if (Tcy.Wp(a))
                return JP.AX.n().xe(Tcy.P(x, a));
            else if (Tcy.Wh(a))
                return JP.AX.n().xe(Tcy.V(v, a));
            else
                return base.im(a);
        }

        /// <summary>
        /// Parses j with xK for the boolean flag and with xN for every text field. List-backed
        /// names write into the lists through Tcy helpers instead of replacing a field.
        /// </summary>
        protected internal override void g(string a, string j)
        {
            var gs = this;
            if (Jx.P(a, "UseHMACSigning") || Jx.P(a, "HMACSigningUsed"))
                fap = JP.AX.n().xK(j);
            else if (Jx.P(a, "KeyName"))
                faq = JP.AX.n().xN(j);
            else if (Jx.P(a, "InclusiveNamespacesPrefixList"))
                fao = JP.AX.n().xN(j);
            else if (Jx.P(a, "SignatureID"))
                far = JP.AX.n().xN(j);
            else if (Jx.P(a, "SignedInfoID"))
                b = JP.AX.n().xN(j);
            else if (Jx.P(a, "SignatureValueID"))
                m = JP.AX.n().xN(j);
            else if (Jx.P(a, "KeyInfoID"))
                t = JP.AX.n().xN(j);
            else if (Jx.P(a, "SignedPropertiesReferenceID"))
                D = JP.AX.n().xN(j);
            else if (Jx.P(a, "SignedPropertiesID"))
                fav = JP.AX.n().xN(j);
            else if (Jx.P(a, "SignedSignaturePropertiesID"))
                faw = JP.AX.n().xN(j);
            else if (Jx.P(a, "QualifyingPropertiesID"))
                J = JP.AX.n().xN(j);
            else if (Jx.P(a, "QualifyingPropertiesObjectID"))
                fax = JP.AX.n().xN(j);
            else if (Jx.P(a, "ClaimedRoleText"))
                i = JP.AX.n().xN(j);
            else if (Jx.P(a, "ClaimedRolesXML"))
                L = JP.AX.n().xN(j);
            else if (Tcy.WU(a))
                Tcy.h(fau, a, JP.AX.n().xN(j));
            else if (Tcy.Wp(a))
                Tcy.k(x, gs.I(), a, JP.AX.n().xN(j));
            else if (Tcy.Wh(a))
                Tcy.z(v, a, JP.AX.n().xN(j));
            else
                base.g(a, j);
        }

        /// <summary>
        /// Reads the same field that the "SignatureValueID" key reaches through im.
        /// </summary>
        public string l()
        {
            return m;
        }

        /// <summary>
        /// Writes the same field that the "SignatureValueID" key reaches through g.
        /// </summary>
        public void O(string a)
        {
            m = a;
        }

        /// <summary>
        /// Copies every option field from a, passes the three lists to Assign and calls base.ig
        /// last. Neither c nor fay is copied, so each instance keeps its own.
        /// </summary>
        public override void ig(Ja a)
        {
            if (!(a is TTk))
                Jx.C();
            TTk s = (TTk)(a);
            n = (short)(s.n);
            fao = (string)(s.fao);
            fap = (bool)(s.fap);
            faq = (string)(s.faq);
            far = (string)(s.far);
            b = (string)(s.b);
            m = (string)(s.m);
            t = (string)(s.t);
            fas = (int)(s.fas);
            e = (int)(s.e);
            fat = (bool)(s.fat);
            D = (string)(s.D);
            fav = (string)(s.fav);
            faw = (string)(s.faw);
            J = (string)(s.J);
            fax = (string)(s.fax);
            i = (string)(s.i);
            L = (string)(s.L);
            // Calls Assign on this object's existing lists instead of taking a's list references.
            fau.Assign(s.fau);
            x.Assign(s.x);
            v.Assign(s.v);
            base.ig(a);
        }

        /// <summary>
        /// Sets the same defaults that xF restores, and also creates the three lists and fay, which
        /// live as long as the object.
        /// </summary>
        public TTk() : base()
        {
            c = null;
            n = (short)(1);
            fao = Jx.n();
            fap = (bool)(false);
            faq = "";
            far = "";
            b = "";
            m = "";
            t = "";
            fas = (int)(2);
            e = (int)(3);
            fat = (bool)(false);
            D = "";
            fav = "";
            faw = "";
            J = "";
            fax = "";
            i = "";
            L = "";
            fau = new TElXMLDataObjectFormatList();
            x = new TElXMLCommitmentTypeIndicationList();
            v = new TElXMLQualifyingPropertiesReferenceList();
            fay = new Tgi();
        }

        /// <summary>
        /// Passes each owned object by reference to Jx.xg and stores whatever comes back, then lets
        /// the base class do the same for its own objects.
        /// </summary>
        public override void xg()
        {
            object o = fau; Jx.xg(ref o); fau = (TElXMLDataObjectFormatList)(o);
            o = x; Jx.xg(ref o); x = (TElXMLCommitmentTypeIndicationList)(o);
            o = v; Jx.xg(ref o); v = (TElXMLQualifyingPropertiesReferenceList)(o);
            o = c; Jx.xg(ref o); c = (TElXMLDOMDocument)(o);
            o = fay; Jx.xg(ref o); fay = (Tgi)(o);
            base.xg();
        }

        /// <summary>
        /// Resets the base first, then restores the constructor defaults. The lists are cleared
        /// rather than replaced, and c and fay are left as they are.
        /// </summary>
        public override void xF()
        {
            base.xF();
            n = (short)(1);
            fao = Jx.n();
            fap = (bool)(false);
            faq = "";
            far = "";
            b = "";
            m = "";
            t = "";
            fas = (int)(2);
            e = (int)(3);
            fat = (bool)(false);
            D = "";
            fav = "";
            faw = "";
            J = "";
            fax = "";
            i = "";
            L = "";
            fau.Clear();
            x.Clear();
            v.Clear();
        }
    }

    public class TTn : kk, System.Collections.IList
    {
        /// <summary>
        /// Hides the inherited B and casts the item from J(a) to TTk, so the list is expected to
        /// hold only TTk items.
        /// </summary>
        public new TTk B(int a)
        {
            var gs = this;
            return (TTk)gs.J(a);
        }

        /// <summary>
        /// Calls Jx.C when a is not a TTn, then leaves the copying to the base class.
        /// </summary>
        public override void ib(Je a)
        {
            if (!(a is TTn))
                Jx.C();
            base.ib(a);
        }

        public TTn() : base()
        {
        }
    }
}
