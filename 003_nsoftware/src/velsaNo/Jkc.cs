/*
 * Holds one Office signature's settings: a type index, three flags, an expiry time, an info object
 * with texts, images and addresses, an id, a part name, a line index and a list of signed parts.
 * Named properties are handled as strings: EH says which names are known, Ed reads them and d
 * writes them, each falling back to the base for other names. xA resets the settings, ES copies
 * them from another Jkc, and xC disposes of the info object and the part list. The [SpecialName]
 * methods only forward to the plain accessors.
 */
using System;
using System.Runtime.CompilerServices;
using aN;
namespace velsaNo
{
    [aJ("OfficeSignature",4353,"")]
    public class Jkc : Gi
    {
        /// <summary>
        /// Holds the signature type index, which L keeps within 0 to 5.
        /// </summary>
        protected internal int gcm;
        protected internal bool C;
        protected internal bool J;
        protected internal bool W;
        protected internal DateTime gcn;
        /// <summary>
        /// Owned by this instance: it is created in the constructor, cleared in place by xA, filled
        /// by Assign in ES and disposed of in xC.
        /// </summary>
        protected internal SBOfficeXMLCore.TElOfficeXMLSignatureInfoV1 gco;
        /// <summary>
        /// Holds the signature id, which defaults to "#auto".
        /// </summary>
        protected internal string S;
        protected internal string V;
        /// <summary>
        /// Holds the signature line index, which defaults to -1.
        /// </summary>
        protected internal int q;
        /// <summary>
        /// Holds the owned list of signed parts, copied with Ep in ES and disposed of in xC.
        /// </summary>
        protected internal JkN gcp;
        protected internal override bool EH(string i)
        {
            // Names are matched with aT.EW, and any name the base accepts is also reported as
            // known.
            return base.EH(i)||aT.EW(i,"SignatureInfoIncluded")||aT.EW(i,"SignatureInfoText")||aT.EW(i,"SignatureInfoComments")||aT.EW(i,"SignatureInfoDelegateSuggestedSigner")||aT.EW(i,"SignatureInfoDelegateSuggestedSigner2")||aT.EW(i,"SignatureInfoDelegateSuggestedSignerEmail")||aT.EW(i,"SignatureInfoImage")||aT.EW(i,"SignatureInfoValidLnImage")||aT.EW(i,"SignatureInfoInvalidLnImage")||aT.EW(i,"SignatureInfoSignatureType")||aT.EW(i,"SignatureInfoAddress1")||aT.EW(i,"SignatureInfoAddress2")||aT.EW(i,"SignatureId")||aT.EW(i,"SignaturePartName")||aT.EW(i,"SignatureLineIndex")||aT.EW(i,"SignTime")||aT.EW(i,"ExpireTime");
        }
        protected internal override string Ed(string i)
        {
            // Each branch turns its value into text with xA on aN.sd.R(). SignTime reads the
            // inherited eqq field and ExpireTime reads gcn, both formatted with aT.U. Address1 and
            // Address2 come from the nested SignatureInfoV2 object.
            if (aT.EW(i,"SignatureInfoIncluded")) return aN.sd.R().xA(gco.Included); else if (aT.EW(i,"SignatureInfoText")) return aN.sd.R().xA(gco.SignatureText); else if (aT.EW(i,"SignatureInfoComments")) return aN.sd.R().xA(gco.SignatureComments); else if (aT.EW(i,"SignatureInfoDelegateSuggestedSigner")) return aN.sd.R().xA(gco.DelegateSuggestedSigner); else if (aT.EW(i,"SignatureInfoDelegateSuggestedSigner2")) return aN.sd.R().xA(gco.DelegateSuggestedSigner2); else if (aT.EW(i,"SignatureInfoDelegateSuggestedSignerEmail")) return aN.sd.R().xA(gco.DelegateSuggestedSignerEmail); else if (aT.EW(i,"SignatureInfoImage")) return aN.sd.R().xA(gco.SignatureImage); else if (aT.EW(i,"SignatureInfoValidLnImage")) return aN.sd.R().xA(gco.ValidSignatureLnImage); else if (aT.EW(i,"SignatureInfoInvalidLnImage")) return aN.sd.R().xA(gco.InvalidSignatureLnImage); else if (aT.EW(i,"SignatureInfoSignatureType")) return aN.sd.R().xA(gco.SignatureType); else if (aT.EW(i,"SignatureInfoAddress1")) return aN.sd.R().xA(gco.SignatureInfoV2.Address1); else if (aT.EW(i,"SignatureInfoAddress2")) return aN.sd.R().xA(gco.SignatureInfoV2.Address2); else if (aT.EW(i,"SignatureId")) return aN.sd.R().xA(this.S); else if (aT.EW(i,"SignaturePartName")) return aN.sd.R().xA(this.V); else if (aT.EW(i,"SignatureLineIndex")) return aN.sd.R().xA(this.q); else if (aT.EW(i,"SignTime")) return aN.sd.R().xA(aT.U(this.eqq)); else if (aT.EW(i,"ExpireTime")) return aN.sd.R().xA(aT.U(this.gcn)); else return base.Ed(i);
        }
        protected internal override void d(string i, string t)
        {
            if (aT.EW(i,"SignatureInfoIncluded")) gco.Included=aN.sd.R().q(t); else if (aT.EW(i,"SignatureInfoText")) gco.SignatureText=aN.sd.R().L(t); else if (aT.EW(i,"SignatureInfoComments")) gco.SignatureComments=aN.sd.R().L(t); else if (aT.EW(i,"SignatureInfoDelegateSuggestedSigner")) gco.DelegateSuggestedSigner=aN.sd.R().L(t); else if (aT.EW(i,"SignatureInfoDelegateSuggestedSigner2")) gco.DelegateSuggestedSigner2=aN.sd.R().L(t); else if (aT.EW(i,"SignatureInfoDelegateSuggestedSignerEmail")) gco.DelegateSuggestedSignerEmail=aN.sd.R().L(t); else if (aT.EW(i,"SignatureInfoImage")) gco.SignatureImage=aN.sd.R().I(t); else if (aT.EW(i,"SignatureInfoValidLnImage")) gco.ValidSignatureLnImage=aN.sd.R().I(t); else if (aT.EW(i,"SignatureInfoInvalidLnImage")) gco.InvalidSignatureLnImage=aN.sd.R().I(t); else if (aT.EW(i,"SignatureInfoSignatureType")) gco.SignatureType=aN.sd.R().K(t); else if (aT.EW(i,"SignatureInfoAddress1")) gco.SignatureInfoV2.Address1=aN.sd.R().L(t); else if (aT.EW(i,"SignatureInfoAddress2")) gco.SignatureInfoV2.Address2=aN.sd.R().L(t); else if (aT.EW(i,"SignatureId")) this.S=aN.sd.R().L(t); else if (aT.EW(i,"SignaturePartName")) this.V=aN.sd.R().L(t); else if (aT.EW(i,"SignatureLineIndex")) this.q=aN.sd.R().K(t); else if (aT.EW(i,"SignTime")) eqq=aT.e(aN.sd.R().L(t)); else if (aT.EW(i,"ExpireTime")) this.gcn=aT.e(aN.sd.R().L(t)); else base.d(i, t);
        }
        /// <summary>
        /// Reset sets C to true, as the constructor does. A reset instance matches
        /// a new one.
        /// </summary>
        public override void xA()
        {
            base.xA();
            this.gcm=0;
            C=true;
            J=false;
            W=false;
            this.gcn=SBDateUtils.__Global.EmptyDateTime();
            // The info object is cleared in place rather than replaced, so the same owned object
            // stays in use; Included must be set to true again after Clear.
            this.gco.Clear();
            this.gco.Included=true;
            this.S="#auto";
            this.V="";
            this.q=-1;
            this.gcp.Clear();
        }
        public override aw xV()
        {
            return new Jkc();
        }
        public override void ES(aw i)
        {
            // aT.c is called when the source is not a Jkc, and the casts below assume it is one.
            if (!(i is Jkc)) aT.c();
            gcm=((i) as Jkc).gcm;
            C=((i) as Jkc).C;
            J=((i) as Jkc).J;
            W=((i) as Jkc).W;
            this.gcn=((i) as Jkc).gcn;
            // The source's info is assigned into this instance's existing object, and its part
            // list is copied into this list, instead of either reference being taken over.
            this.gco.Assign(((i) as Jkc).gco);
            this.S=((i) as Jkc).S;
            this.V=((i) as Jkc).V;
            this.q=((i) as Jkc).q;
            this.gcp.Ep((ac)((i) as Jkc).gcp);
            base.ES(i);
        }
        public int I()
        {
            return this.gcm;
        }
        public void L(int i)
        {
            // Values 0 to 5 are kept. Anything else, such as 6 or -1, is stored as 0 rather than
            // raising an error.
            if (i>=0&&i<=5)
            gcm=i;
            else
            this.gcm=0;
        }
        public bool a()
        {
            return this.C;
        }
        public void P(bool i)
        {
            this.C=i;
        }
        public bool X()
        {
            return this.J;
        }
        public void f(bool i)
        {
            this.J=i;
        }
        public bool w()
        {
            return this.W;
        }
        public void n(bool i)
        {
            this.W=i;
        }
        public string M()
        {
            return this.gco.SignatureText;
        }
        public void D(string i)
        {
            this.gco.SignatureText=i;
        }
        public string c()
        {
            return this.gco.SignatureComments;
        }
        public void Y(string i)
        {
            this.gco.SignatureComments=i;
        }
        /// <summary>
        /// The expiry time has no direct setter here; it is written through the ExpireTime name in
        /// d.
        /// </summary>
        public string P()
        {
            return aT.U(this.gcn);
        }
        /// <summary>
        /// The info object and the part list are created here, so xA, ES and xC can use them
        /// without null checks.
        /// </summary>
        public Jkc()
        {
            this.gcm=0;
            C=true;
            J=false;
            W=false;
            this.gcn=SBDateUtils.__Global.EmptyDateTime();
            this.gco=new SBOfficeXMLCore.TElOfficeXMLSignatureInfoV1();
            this.gco.Included= true;
            this.S="#auto";
            this.V="";
            this.q=-1;
            this.gcp=new JkN();
        }
        public override void xC()
        {
            // Both owned objects go through aT.j before the base disposal, and each field receives
            // whatever aT.j leaves.
            object disposed=this.gco;
            aT.j(ref disposed);
            this.gco=(SBOfficeXMLCore.TElOfficeXMLSignatureInfoV1)disposed;
            disposed=this.gcp;
            aT.j(ref disposed);
            this.gcp=(JkN)disposed;
            base.xC();
        }
        [ar("OfficeSignatureType")]
        public int ad_
        {
            get
            {
                Jkc signature=this;
                return signature.I();
            }
            set
            {
                Jkc signature=this;
                signature.L(value);
            }
        }
        [SpecialName]
        public bool U()
        {
            Jkc signature=this;
            return signature.a();
        }
        [SpecialName]
        public void b(bool i)
        {
            Jkc signature=this;
            signature.P(i);
        }
        [SpecialName]
        public bool v()
        {
            Jkc signature=this;
            return signature.X();
        }
        [SpecialName]
        public void G(bool i)
        {
            Jkc signature=this;
            signature.f(i);
        }
        [SpecialName]
        public bool Y()
        {
            Jkc signature=this;
            return signature.w();
        }
        [SpecialName]
        public void R(bool i)
        {
            Jkc signature=this;
            signature.n(i);
        }
    }
}
