/*
 * Signs, timestamps and upgrades SOAP signatures on top of JkU, using the XAdES library classes.
 * The overrides hook into the base signing steps: uu builds a XAdES signer when the level in eqd
 * asks for one, and kO, kA and kV add this class's steps after the base ones. Timestamp and
 * Upgrade pick a signature by identifier and, for the duration of the call, point eqe at that
 * signature's settings and gbo at its handler. The finally blocks set eqe back to eqd and gbo to
 * null. Timestamp requests from the library are forwarded to a JkJ owner.
 */
using System;
using aN;
using SBXMLAdESIntf;
using SBXMLSig;
using SBXMLSOAP;
namespace velsaNo
{
    [aU("SOAPSigner",923,"")]
    public class Jkf : JkU
    {
        protected override void kr(object p)
        {
            // gbp is cleared, and emr is set only when the owner is a JkJ.
            gbp=null;
            if (p is JkJ) emr=(JkJ)p;
        }
        protected override TElXAdESSigner uu()
        {
            Jkf signer=this;
            JMG settings=(JMG)eqd;
            // The level must satisfy oe.j or oe.h. oe.j means no XAdES signer is built and null is
            // returned, while oe.h goes on to build one.
            if (!oe.j(settings.S)&&!oe.h(settings.S)) aT.Ed(1048578,"Invalid XAdES level");
            if (oe.j(settings.S))
            return null;
            signer.qq(true);
            ((oU)signer).e();
            // If P throws, the new signer is disposed of before the exception is rethrown, so it
            // is not left undisposed.
            TElXAdESSigner xadesSigner=new TElXAdESSigner((System.ComponentModel.Component)null);
            try
            {
                signer.P(xadesSigner,settings.F);
            }
            catch (Exception)
            {
                object disposed=xadesSigner;
                aT.j(ref disposed);
                xadesSigner=(TElXAdESSigner)disposed;
                throw;
            }
            // The prepared signer is passed to U under a name built from ems before it is returned
            // to the base.
            signer.U(0,ems+".AfterPrepareSigner.XAdESSigner",xadesSigner);
            return xadesSigner;
        }
        protected override void kO(TElXMLSigner p)
        {
            Jkf signer=this;
            base.kO(p);
            signer.f(p);
        }
        protected override void kA(TElXMLSigner p)
        {
            Jkf signer=this;
            base.kA(p);
            signer.X(p);
            // kf also receives the XAdES processor of the current handler gbo, cast to a signer.
            signer.kf(p,(TElXAdESSigner)(gbo.XAdESProcessor));
        }
        protected override void kV(TElXMLSigner p)
        {
            Jkf signer=this;
            base.kV(p);
            signer.P(p);
        }
        protected override void C(string p,string at,string[] bm,bool[] bu)
        {
            // Without a JkJ owner, the timestamp request is not forwarded anywhere.
            if (emr!=null) ((JkJ)emr).FireTimestampRequest(p,at,bm,bu);
        }
        public JMG M()
        {
            return (JMG)eqd;
        }
        public Jkf(object p,object at) : base(p,at)
        {
            ((JMG)eqd).k=2;
        }
        public override void xC()
        {
            base.xC();
        }
        [ae("Open")]
        public void o()
        {
            Jkf signer=this;
            signer.f();
        }
        [ae("Close")]
        public void R(bool p)
        {
            Jkf signer=this;
            signer.q(p);
        }
        [ae("Timestamp")]
        public void I(string p,int at)
        {
            Jkf signer=this;
            // This check comes before any state changes, so a missing server fails before anything
            // is opened.
            if (aT.a(epm)) aT.Ed(1048578,"No timestamp server specified");
            emy=aT.P();
            try
            {
                // emd is cleared first, and whatever value it holds at the end is passed to q in
                // the finally block.
                emd=false;
                signer.f();
                try
                {
                    int index=eqa.q(oe.I(p));
                    if (index<0) oe.n();
                    // Unlike GetSignedData, this call rejects a negative index here as well as one
                    // at or past the count.
                    if (index<0||index>=gbn.SignatureHandlerCount)
                        aT.R("Failed to load signature data");
                    // eqe points at the chosen signature's own settings until the finally block
                    // restores eqd.
                    eqe=eqa.a(index);
                    JMG signatureInfo=(JMG)eqe;
                    TElXMLSOAPCustomSignatureHandler handler=gbn[index];
                    if (!(handler is TElXMLSOAPBaseSignatureHandler))
                        aT.Ed(33554436,"Unsupported signature type");
                    gbo=(handler) as TElXMLSOAPBaseSignatureHandler;
                    TElXAdESVerifier verifier=(TElXAdESVerifier)(gbo.XAdESProcessor);
                    // zq.ka must accept the handler's XAdES processor; otherwise an
                    // unsupported-type error is raised.
                    if (!zq.ka(verifier))
                        aT.R("Unsupported signature type");
                    // The stored level must satisfy oe.h, which excludes signatures that have no
                    // XAdES form.
                    if (!oe.h(signatureInfo.S))
                        aT.Ed(1048579,"The signature is not a XAdES signature");
                    signer.e(verifier);
                    signer.P(verifier,(Gi)signatureInfo,at);
                    // Y receives the index only when emf is above 1.
                    if (emf>1)
                    signer.Y(index);
                }
                finally
                {
                    signer.q(emd);
                    eqe=eqd;
                    gbo=null;
                }
            }
            catch (aY)
            {
                throw;
            }
            catch (Exception ex)
            {
                zq.Ep(ex,"Operation failed");
            }
        }
        [ae("Upgrade")]
        public void a(string p,int at)
        {
            Jkf signer=this;
            emy=aT.P();
            try
            {
                emd=false;
                signer.f();
                try
                {
                    int index=eqa.q(oe.I(p));
                    if (index<0) oe.n();
                    if (index<0||index>=gbn.SignatureHandlerCount)
                        aT.R("Failed to load signature data");
                    eqe=eqa.a(index);
                    JMG signatureInfo=(JMG)eqe;
                    TElXMLSOAPCustomSignatureHandler handler=gbn[index];
                    if (!(handler is TElXMLSOAPBaseSignatureHandler))
                        aT.Ed(33554436,"Unsupported signature type");
                    gbo=(handler) as TElXMLSOAPBaseSignatureHandler;
                    TElXAdESVerifier verifier=(TElXAdESVerifier)(gbo.XAdESProcessor);
                    if (!zq.ka(verifier))
                        aT.R("Unsupported signature type");
                    if (!oe.h(signatureInfo.S))
                        aT.Ed(1048579,"The signature is not a XAdES signature");
                    signer.e(verifier);
                    ((oU)signer).e();
                    try
                    {
                        signer.a(verifier,(Gi)signatureInfo,at);
                    }
                    finally
                    {
                        ((oU)signer).f();
                    }
                    if (emf>1)
                    signer.Y(index);
                }
                finally
                {
                    signer.q(emd);
                    eqe=eqd;
                    gbo=null;
                }
            }
            catch (aY)
            {
                throw;
            }
            catch (Exception ex)
            {
                zq.Ep(ex,"Operation failed");
            }
        }
        public override aN.sd xT()
        {
            return Jkf.Hz.J;
        }
        public class Hz : JkU.Ha
        {
            internal static readonly Jkf.Hz J=new Jkf.Hz();
            public Hz()
            {
            }
            public override Type xH()
            {
                return typeof(Jkf);
            }
            public override object p(object at,object bm)
            {
                return new Jkf(at,bm);
            }
        }
    }
}
