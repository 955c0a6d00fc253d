/*
 * Extends the Jkl signer with XAdES support and with Timestamp and Upgrade operations on existing
 * signatures. It builds the XAdES processor that every XML-based handler receives, after
 * validating the level in the settings. Timestamp and Upgrade reopen the document for update, find
 * a signature by id in eqa and get a verifier for it from w. Changes are applied through f and
 * saved only when emd ends up set. Events reach a JkG owner through emr, eventSink is cleared, and
 * VH is the factory.
 */
using System;

namespace velsaNo
{
		/// <summary>
		/// Signs office documents with optional XAdES processing, and timestamps or upgrades existing XAdES signatures.
		/// </summary>
	[aU("OfficeSigner", 4355, "")]
	public class Jko : Jkl
    {
        /// <summary>
        /// Replaces the Jkl version so eventSink stays null and a JkG owner becomes emr; the Jkl
        /// constructor calls this before the Jko constructor body runs.
        /// </summary>
        protected override void AssignEventSink(object owner)
        {
            eventSink = null;
            if (owner is JkG)
                emr = (JkG)owner;
        }

        /// <summary>
        /// The S level must pass oe.j or oe.h. When oe.j accepts it, the handlers get no processor
        /// and null is returned. Otherwise a new signer is configured by P from settings.F, and if
        /// P throws it is passed to aT.j before the exception is rethrown. On success the caller's
        /// handler takes ownership through OwnXAdESProcessor.
        /// </summary>
        protected override SBXMLAdESIntf.TElXAdESSigner CreateXAdESSigner()
        {
            Jko signer = this;
            Jkc settings = (Jkc)eqd;

            if (!oe.j(((Gi)settings).S) && !oe.h(((Gi)settings).S))
                aT.Ed(0x00100002, "Invalid XAdES level");

            SBXMLAdESIntf.TElXAdESSigner xadesSigner;
            if (oe.j(((Gi)settings).S))
            {
				xadesSigner = null;
				return xadesSigner;
			}

            signer.qq(true);
			((oU)signer).e();

            xadesSigner = new SBXMLAdESIntf.TElXAdESSigner(null);
            try
            {
                signer.P(xadesSigner, settings.F);
            }
            catch (Exception)
            {
                object disposable = xadesSigner;
                aT.j(ref disposable);
                xadesSigner = (SBXMLAdESIntf.TElXAdESSigner)disposable;
                throw;
            }

            // Lets the host inspect the prepared signer under the name ems plus
            // ".AfterPrepareSigner.XAdESSigner".
            signer.U(0, signer.ems + ".AfterPrepareSigner.XAdESSigner", xadesSigner);

            return xadesSigner;
        }

        protected override void kC(bool[] cancel)
        {
            if (emr != null)
                (emr as JkG).FireDocumentLoaded(cancel);
        }

        /// <summary>
        /// Forwards the timestamp request to a JkG owner so it can fill response and set handled;
        /// nothing happens without one.
        /// </summary>
        protected override void C(string request, string details, string[] response, bool[] handled)
        {
            if (emr != null)
                (emr as JkG).FireTimestampRequest(request, details, response, handled);
        }

        public Jkc I()
        {
            return (Jkc)eqd;
        }

        /// <summary>
        /// Runs after the Jkl constructor, so k ends as 6 rather than 1.
        /// </summary>
        public Jko(object owner, object context) : base(owner, context)
        {
            ems = "OfficeSigner";
            ((Jkc)eqd).k = 6;
        }

        public override void xC() { base.xC(); }

        /// <summary>
        /// Unlike Jka's Open, this always opens for update.
        /// </summary>
        [ae("Open")]
        public void K()
        {
            Jko signer = this;
            signer.L(true);
        }

        [ae("Close")]
        public void R(bool saveChanges)
        {
            Jko signer = this;
            signer.P(saveChanges);
        }

        /// <summary>
        /// Adds a timestamp of timestampType to one existing XAdES signature. A negative index is
        /// an error here, unlike Unsign in Jka. The signature's entry becomes eqe for the operation
        /// and is set back to eqd in the finally.
        /// </summary>
        [ae("Timestamp")]
        public void f(string signatureId, int timestampType)
        {
            Jko signer = this;
            // Checked before the try, so a missing timestamp server raises its error directly
            // instead of going through zq.Ep.
            if (aT.a(signer.epm))
                aT.Ed(0x00100002, "No timestamp server specified");

            try
            {
                signer.emy = aT.P();
                signer.kO();
                // emd is cleared first; only if the timestamp step leaves it set does f run on the
                // handler, and only then is the document closed with saveChanges true.
                signer.emd = false;
                bool succeeded = false;

                signer.L(true);

                try
                {
                    int index = signer.eqa.q(oe.I(signatureId));
                    if (index < 0)
                        oe.n();

                    if ((index < 0) || (index >= signer.gct.SignatureHandlerCount))
                        aT.R("Failed to load signature data");

                    signer.eqe = signer.eqa.a(index);

                    Jkc signatureInfo = (Jkc)signer.eqe;
                    SBOffice.TElOfficeCustomSignatureHandler handler = signer.gct[index];
                    SBXMLAdESIntf.TElXAdESVerifier verifier = signer.w(handler);

                    if (!zq.ka(verifier))
                        aT.R("Unsupported signature type");

                    if (!oe.h(((Gi)signatureInfo).S))
                        aT.Ed(0x00100003, "The signature is not a XAdES signature");

                    signer.e(verifier);

                    signer.P(verifier, (Gi)signatureInfo, timestampType);

                    if (signer.emd)
                    {
                        signer.f(handler);
                        succeeded = true;
                    }

                    // VS is called for the index only when gcw is above 1.
                    if (signer.gcw > 1)
                        signer.VS(index);
                }
                finally
                {
                    signer.P(succeeded);
                    signer.eqe = signer.eqd;
                }

            }
            catch (aY)
            {
                throw;
            }
            catch (Exception ex)
            {
                zq.Ep(ex, "Operation failed");
            }
        }

        /// <summary>
        /// Raises an existing XAdES signature to toLevel with the same lookup, checks and save rule
        /// as Timestamp. The upgrade step itself sits between oU.e and oU.f, and oU.f runs even
        /// when it throws.
        /// </summary>
        [ae("Upgrade")]
        public void s(string signatureId, int toLevel)
        {
            Jko signer = this;
            try
            {
                signer.emy = aT.P();
                signer.kO();
                signer.emd = false;
                bool succeeded = false;

                signer.L(true);

                try
                {
                    int index = signer.eqa.q(oe.I(signatureId));
                    if (index < 0)
                        oe.n();

                    if ((index < 0) || (index >= signer.gct.SignatureHandlerCount))
                        aT.R("Failed to load signature data");

                    signer.eqe = signer.eqa.a(index);

                    Jkc signatureInfo = (Jkc)signer.eqe;
                    SBOffice.TElOfficeCustomSignatureHandler handler = signer.gct[index];

                    SBXMLAdESIntf.TElXAdESVerifier verifier = signer.w(handler);
                    if (!zq.ka(verifier))
                        aT.R("Unsupported signature type");

                    if (!oe.h(((Gi)signatureInfo).S))
                        aT.Ed(0x00100003, "The signature is not a XAdES signature");

                    signer.e(verifier);
                    ((oU)signer).e();

                    try
                    {
                        signer.a(verifier, (Gi)signatureInfo, toLevel);
                    }
                    finally
                    {
                        ((oU)signer).f();
                    }

                    if (signer.emd)
                    {
                        signer.f(handler);
                        succeeded = true;
                    }

                    if (signer.gcw > 1)
                        signer.VS(index);
                }
                finally
                {
                    signer.P(succeeded);
                    signer.eqe = signer.eqd;
                }
            }
            catch (aY)
            {
                throw;
            }
            catch (Exception ex)
            {
                zq.Ep(ex, "Operation failed");
            }
        }

        public override aN.sd xT()
        {
            return Jko.VH.Instance;
        }

        /// <summary>
        /// Hides Jkl.Vs.Instance with its own static instance, so xT hands out a factory whose p
        /// builds Jko objects.
        /// </summary>
        public class VH : Jkl.Vs
        {
            internal static new readonly Jko.VH Instance;

            public VH()
            {
            }

            public override Type xH()
            {
                return typeof(Jko);
            }

            static VH()
            {
                Instance = new VH();
            }
            public override object p(object owner, object context)
            {
                return new Jko(owner, context);
            }
        }

    }
}
