/*
 * Models one signature in an office document, together with a typed list of such signatures. Atl
 * keeps the signature type, three flags, an expiry time, a signature-info object, an id, a part
 * name, a line index and a nested Ato collection. It exposes seventeen named settings through a
 * string interface: AU tells whether a name is known, AV reads a value as text and M writes one,
 * and each hands any other name to the base class. The constructor and BE set the defaults, Ad
 * copies another Atl, and BV passes the owned objects through fo.v before the base runs. AtI is
 * the list that creates Atl items.
 */
using System;
using System.Collections;

namespace sbx240k
{
    [fw("OfficeSignature",4353,"")]
    public class Atl : AAS
    {
        #region Fields
        /// <summary>
        /// Signature type code, which Qn keeps in the range 0 to 5.
        /// </summary>
        protected internal int n;
        protected internal bool i;
        protected internal bool U;
        protected internal bool g;
        protected internal System.DateTime p;
        protected internal SBOfficeXMLCore.TElOfficeXMLSignatureInfoV1 t;
        protected internal string fqt;
        protected internal string A;
        protected internal int u;
        protected internal Ato T;
        #endregion

        #region Methods
        /// <summary>
        /// This reads as an OR chain, because each ternary yields true once an earlier test has
        /// matched. The result is true when the base class knows the name or fo.e matches it to any
        /// of the seventeen names below, which are the same names AV and M handle.
        /// </summary>
        protected internal override bool AU(string name)
        {
            return !(!(!(!(!(!(!(!(!(!(!(!(!(!(!(!(!base.AU(name) ? fo.e(name, (string)"SignatureInfoIncluded") : true) ? fo.e(name, (string)"SignatureInfoText") : true) ? fo.e(name, (string)"SignatureInfoComments") : true) ? fo.e(name, (string)"SignatureInfoDelegateSuggestedSigner") : true) ? fo.e(name, (string)"SignatureInfoDelegateSuggestedSigner2") : true) ? fo.e(name, (string)"SignatureInfoDelegateSuggestedSignerEmail") : true) ? fo.e(name, (string)"SignatureInfoImage") : true) ? fo.e(name, (string)"SignatureInfoValidLnImage") : true) ? fo.e(name, (string)"SignatureInfoInvalidLnImage") : true) ? fo.e(name, (string)"SignatureInfoSignatureType") : true) ? fo.e(name, (string)"SignatureInfoAddress1") : true) ? fo.e(name, (string)"SignatureInfoAddress2") : true) ? fo.e(name, (string)"SignatureId") : true) ? fo.e(name, (string)"SignaturePartName") : true) ? fo.e(name, (string)"SignatureLineIndex") : true) ? fo.e(name, (string)"SignTime") : true) ? fo.e(name, (string)"ExpireTime") : true;
        }

        protected internal override string AV(string name)
        {
            // Each known name is converted to text by fj.wB.u().Bw. The two times are formatted by
            // fo.T first, and SignTime reads the inherited field efu. Any unknown name is left to
            // base.AV.
            if (fo.e(name, (string)"SignatureInfoIncluded")) return fj.wB.u().Bw(this.t.Included);
            else if (fo.e(name, (string)"SignatureInfoText")) return fj.wB.u().Bw(this.t.SignatureText);
            else if (fo.e(name, (string)"SignatureInfoComments")) return fj.wB.u().Bw(this.t.SignatureComments);
            else if (fo.e(name, (string)"SignatureInfoDelegateSuggestedSigner")) return fj.wB.u().Bw(this.t.DelegateSuggestedSigner);
            else if (fo.e(name, (string)"SignatureInfoDelegateSuggestedSigner2")) return fj.wB.u().Bw(this.t.DelegateSuggestedSigner2);
            else if (fo.e(name, (string)"SignatureInfoDelegateSuggestedSignerEmail")) return fj.wB.u().Bw(this.t.DelegateSuggestedSignerEmail);
            else if (fo.e(name, (string)"SignatureInfoImage")) return fj.wB.u().Bw(this.t.SignatureImage);
            else if (fo.e(name, (string)"SignatureInfoValidLnImage")) return fj.wB.u().Bw(this.t.ValidSignatureLnImage);
            else if (fo.e(name, (string)"SignatureInfoInvalidLnImage")) return fj.wB.u().Bw(this.t.InvalidSignatureLnImage);
            else if (fo.e(name, (string)"SignatureInfoSignatureType")) return fj.wB.u().Bw((long)this.t.SignatureType);
            else if (fo.e(name, (string)"SignatureInfoAddress1")) return fj.wB.u().Bw(this.t.SignatureInfoV2.Address1);
            else if (fo.e(name, (string)"SignatureInfoAddress2")) return fj.wB.u().Bw(this.t.SignatureInfoV2.Address2);
            else if (fo.e(name, (string)"SignatureId")) return fj.wB.u().Bw(fqt);
            else if (fo.e(name, (string)"SignaturePartName")) return fj.wB.u().Bw(this.A);
            else if (fo.e(name, (string)"SignatureLineIndex")) return fj.wB.u().Bw((long)u);
            else if (fo.e(name, (string)"SignTime")) return fj.wB.u().Bw(fo.T(efu));
            else if (fo.e(name, (string)"ExpireTime")) return fj.wB.u().Bw(fo.T(this.p));
            else return base.AV(name);
        }

        protected internal override void M(string name, string value)
        {
            // This mirrors AV. The text is parsed with the converter that fits the field: y for
            // the flag, q for the type and line index, v for the three images and u for strings.
            // The two times are parsed again by fo.R, and names that match none fall through to
            // base.M.
            if (fo.e(name, (string)"SignatureInfoIncluded")) this.t.Included = fj.wB.u().y(value);
            else if (fo.e(name, (string)"SignatureInfoText")) this.t.SignatureText = fj.wB.u().u(value);
            else if (fo.e(name, (string)"SignatureInfoComments")) this.t.SignatureComments = fj.wB.u().u(value);
            else if (fo.e(name, (string)"SignatureInfoDelegateSuggestedSigner")) this.t.DelegateSuggestedSigner = fj.wB.u().u(value);
            else if (fo.e(name, (string)"SignatureInfoDelegateSuggestedSigner2")) this.t.DelegateSuggestedSigner2 = fj.wB.u().u(value);
            else if (fo.e(name, (string)"SignatureInfoDelegateSuggestedSignerEmail")) this.t.DelegateSuggestedSignerEmail = fj.wB.u().u(value);
            else if (fo.e(name, (string)"SignatureInfoImage")) this.t.SignatureImage = fj.wB.u().v(value);
            else if (fo.e(name, (string)"SignatureInfoValidLnImage")) this.t.ValidSignatureLnImage = fj.wB.u().v(value);
            else if (fo.e(name, (string)"SignatureInfoInvalidLnImage")) this.t.InvalidSignatureLnImage = fj.wB.u().v(value);
            else if (fo.e(name, (string)"SignatureInfoSignatureType")) this.t.SignatureType = fj.wB.u().q(value);
            else if (fo.e(name, (string)"SignatureInfoAddress1")) this.t.SignatureInfoV2.Address1 = fj.wB.u().u(value);
            else if (fo.e(name, (string)"SignatureInfoAddress2")) this.t.SignatureInfoV2.Address2 = fj.wB.u().u(value);
            else if (fo.e(name, (string)"SignatureId")) fqt = fj.wB.u().u(value);
            else if (fo.e(name, (string)"SignaturePartName")) this.A = fj.wB.u().u(value);
            else if (fo.e(name, (string)"SignatureLineIndex")) u = fj.wB.u().q(value);
            else if (fo.e(name, (string)"SignTime")) efu = fo.R(fj.wB.u().u(value));
            else if (fo.e(name, (string)"ExpireTime")) this.p = fo.R(fj.wB.u().u(value));
            else base.M(name, value);
        }

        public override void BE()
        {
            // After the base reset, t and T are cleared in place rather than replaced, so any
            // references to them stay the same objects.
            base.BE();
            n = 0;
            i = false;
            this.U = false;
            g = false;
            this.p = SBDateUtils.__Global.EmptyDateTime();
            this.t.Clear();
            this.t.Included = true;
            // The default signature id is #auto, the same as in the constructor.
            fqt = "#auto";
            this.A = "";
            // -1 is the default line index here and in the constructor.
            u = -1;
            T.Clear();
        }

        public override fh BU()
        {
            return new Atl();
        }

        public override void Ad(fh source)
        {
            // A source of another type is first handed to fo.x(). The fields are then copied one
            // by one, with t and T filled through Assign and AC on this instance's own objects,
            // and base.Ad runs last.
            if (!((object)source is Atl)) fo.x();
            n = ((object)source as Atl).n;
            i = ((object)source as Atl).i;
            this.U = ((object)source as Atl).U;
            g = ((object)source as Atl).g;
            this.p = ((object)source as Atl).p;
            this.t.Assign(((object)source as Atl).t);
            fqt = ((object)source as Atl).fqt;
            this.A = ((object)source as Atl).A;
            u = ((object)source as Atl).u;
            T.AC((fM)((object)source as Atl).T);
            base.Ad(source);
        }

        public int Xr()
        {
            return n;
        }

        public void Qn(int value)
        {
            // Only 0 to 5 are kept and anything else becomes 0. For example, 4 is stored as 4,
            // while 6 or -2 store 0.
            if (value < 0 ? false : value <= 5) n = value;
            else n = 0;
        }

        public bool XE()
        {
            return i;
        }

        public void QG(bool value)
        {
            i = value;
        }

        public bool XU()
        {
            return this.U;
        }

        public void Qt(bool value)
        {
            this.U = value;
        }

        public bool XV()
        {
            return g;
        }

        public void Qr(bool value)
        {
            g = value;
        }

        public string Xd()
        {
            return this.t.SignatureText;
        }

        public void QE(string value)
        {
            this.t.SignatureText = value;
        }

        public string XC()
        {
            return this.t.SignatureComments;
        }

        public void QU(string value)
        {
            this.t.SignatureComments = value;
        }

        /// <summary>
        /// Returns the expiry time p formatted by fo.T, which is the same text AV gives for
        /// ExpireTime.
        /// </summary>
        public string Xj()
        {
            return fo.T(this.p);
        }

        /// <summary>
        /// Creates the owned t and T objects that BE, Ad and BV later use in place; t starts with
        /// Included set to true.
        /// </summary>
        public Atl()
        {
            n = 0;
            i = true;
            this.U = false;
            g = false;
            this.p = SBDateUtils.__Global.EmptyDateTime();
            this.t = new SBOfficeXMLCore.TElOfficeXMLSignatureInfoV1();
            this.t.Included = true;
            fqt = "#auto";
            this.A = "";
            u = -1;
            T = new Ato();
        }

        public override void BV()
        {
            // Each owned object is passed to fo.v by reference, and whatever comes back is stored
            // in the field again before base.BV runs.
            object obj = this.t;
            fo.v(ref obj);
            this.t = (SBOfficeXMLCore.TElOfficeXMLSignatureInfoV1)obj;
            obj = T;
            fo.v(ref obj);
            T = (Ato)obj;
            base.BV();
        }
        #endregion

        #region Properties
        /// <summary>
        /// The setter goes through Qn, so assigning an out-of-range type stores 0.
        /// </summary>
        [fU("OfficeSignatureType")]
        public int r
        {
            get
            {
                Atl self = this;
                return self.Xr();
            }

            set
            {
                Atl self = this;
                self.Qn(value);
            }
        }

        /// <summary>
        /// These SpecialName pairs wrap the flag accessors: XM and Qd for i, Xo and QC for U, and
        /// XS and Qj for g.
        /// </summary>
        [System.Runtime.CompilerServices.SpecialName]
        public bool XM()
        {
            Atl self = this;
            return self.XE();
        }

        [System.Runtime.CompilerServices.SpecialName]
        public void Qd(bool value)
        {
            Atl self = this;
            self.QG(value);
        }

        [System.Runtime.CompilerServices.SpecialName]
        public bool Xo()
        {
            Atl self = this;
            return self.XU();
        }

        [System.Runtime.CompilerServices.SpecialName]
        public void QC(bool value)
        {
            Atl self = this;
            self.Qt(value);
        }

        [System.Runtime.CompilerServices.SpecialName]
        public bool XS()
        {
            Atl self = this;
            return self.XV();
        }

        [System.Runtime.CompilerServices.SpecialName]
        public void Qj(bool value)
        {
            Atl self = this;
            self.Qr(value);
        }
        #endregion
    }

    /// <summary>
    /// Typed list of Atl items, tagged with a list name and an item name. Bd creates an empty list
    /// of the same type, and BC yields a fresh Atl for each new item.
    /// </summary>
    [fk("OfficeSignatureList", "OfficeSignature")]
    public class AtI : AAl, System.Collections.IList
    {
        public override fM Bd()
        {
            return new AtI();
        }

        public override fh BC()
        {
            return new Atl();
        }

        /// <summary>
        /// Casts the base item at the given index to Atl; the index is passed to Bh without a check
        /// here.
        /// </summary>
        public Atl v(int index)
        {
            AtI self = this;
            return (Atl)self.Bh(index);
        }

        public AtI()
        {
        }

        public override void BV()
        {
            base.BV();
        }

        public override void AC(fM source)
        {
            // Only another AtI is accepted as a source; anything else is handed to fo.x() before
            // base.AC runs.
            if (!((object)source is AtI)) fo.x();
            base.AC(source);
        }
    }
}
