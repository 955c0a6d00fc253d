/*
 * Verifies and edits the signatures of a SOAP message through the handler collection gbn of its
 * base. Verify loads the message only when emf is zero. It raises emf while it calls b for each
 * signature index and lowers it again afterwards. GetSignedData and Unsign call f before their
 * work and finish with emf-- or q in a finally block, and both pick a signature by an identifier
 * that eqa.q turns into an index. Exceptions of type aY pass through unchanged, and zq.Ep wraps
 * all others with a message.
 */
using System;
using aN;
using SBXMLSec;
using SBXMLSOAP;
namespace velsaNo
{
    [aU("SOAPVerifier",924,"")]
    public class Jke : JMa
    {
        public Jke(object p,object at) : base(p,at)
        {
            // emr is set only when the owner is a Jkd.
            if (p is Jkd) emr=(Jkd)p;
            ems="SOAPVerifier";
            ept=true;
        }
        public override void xC()
        {
            base.xC();
        }
        [ae("Open")]
        public void L()
        {
            Jke verifier=this;
            verifier.f();
        }
        [ae("Close")]
        public void f(bool p)
        {
            Jke verifier=this;
            verifier.q(p);
        }
        [ae("GetSignedData")]
        public void f(string p,int at)
        {
            Jke verifier=this;
            // emy is reset before the work, so a failed call leaves that value rather than an
            // earlier result.
            emy=aT.P();
            try
            {
                verifier.f();
                try
                {
                    int index=eqa.q(oe.I(p));
                    // A negative index calls oe.n(), and the check below rejects indexes at or
                    // past the handler count.
                    if (index<0) oe.n();
                    if (index>=gbn.SignatureHandlerCount)
                        aT.R("Failed to load signature data");
                    TElXMLSOAPCustomSignatureHandler handler=gbn[index];
                    // Only base handlers carry the reference list used below, so other handler
                    // types stop here.
                    if (!(handler is TElXMLSOAPBaseSignatureHandler))
                        aT.Ed(33554436,"Unsupported signature type");
                    TElXMLSOAPBaseSignatureHandler baseHandler=(handler) as TElXMLSOAPBaseSignatureHandler;
                    // at is a zero-based reference position. With 3 references, 0 to 2 are
                    // accepted and 3 fails.
                    if (at<0||at>=baseHandler.References.Count)
                        aT.R("Index out of bounds");
                    TElXMLReference reference=baseHandler.References[at];
                    // The referenced bytes go to zq.q together with emw, emx and emz, and the
                    // result is kept in emy.
                    emy=zq.q(reference.GetReferencedData(1),emw,emx,emz);
                }
                finally
                {
                    // emf is lowered here whether the lookup succeeded or threw.
                    emf--;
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
        [ae("Verify")]
        public void q()
        {
            Jke verifier=this;
            eps=false;
            // The message is loaded only at emf zero, so a call made while emf is above zero
            // reuses what is already loaded.
            if (emf==0)
            {
                verifier.e();
                try
                {
                    verifier.v();
                    verifier.X();
                }
                catch (aY)
                {
                    throw;
                }
                catch (Exception ex)
                {
                    zq.Ep(ex,"Failed to load the file");
                }
            }
            // emf is raised before the loop and lowered in the finally block, so the calls made
            // inside the loop see a nonzero count.
            emf++;
            try
            {
                // eps becomes true only when at least one handler exists. With none, the loop is
                // skipped and eps stays false.
                eps=gbn.SignatureHandlerCount>0;
                int last=gbn.SignatureHandlerCount-1;
                int index=0;
                // last is raised by one and used as an exclusive end. With 3 handlers, last goes
                // from 2 to 3 and b runs for 0, 1 and 2.
                if (index<=last)
                {
                    last++;
                    do
                    {
                        verifier.b(index);
                        index++;
                    }
                    while (!(index==last));
                }
            }
            finally
            {
                emf--;
                ((oU)verifier).f();
            }
        }
        [ae("Unsign")]
        public void s(string p)
        {
            Jke verifier=this;
            emy=aT.P();
            try
            {
                bool success=false;
                verifier.f();
                try
                {
                    int index;
                    // An empty identifier gives -1, which means that every signature is removed.
                    if (aT.a(p))
                    index=-1;
                    else
                    {
                        index=eqa.q(oe.I(p));
                        if (index<0) oe.n();
                    }
                    // -1 passes this check, while any other negative value, or an index at or past
                    // the count, fails.
                    if (index<-1||index>=gbn.SignatureHandlerCount)
                        aT.R("Failed to load signature data");
                    if (!(index<0))
                    gbn.RemoveSignature(index);
                    else
                    while (true)
                    {
                        // Signatures are removed from the last one down, always at the current
                        // last index, until none remain.
                        if (!(gbn.SignatureHandlerCount>0))
                        break;
                        gbn.RemoveSignature(gbn.SignatureHandlerCount-1);
                    }
                    if (emf>1)
                    verifier.v();
                    // success becomes true only after every step has finished, so q receives false
                    // whenever anything above threw.
                    success=true;
                }
                finally
                {
                    verifier.q(success);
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
            return Jke.VU.f;
        }
        public class VU : JMa.HX
        {
            internal static readonly Jke.VU f=new Jke.VU();
            public VU()
            {
            }
            public override Type xH()
            {
                return typeof(Jke);
            }
            public override object p(object at,object bm)
            {
                return new Jke(at,bm);
            }
        }
    }
}
