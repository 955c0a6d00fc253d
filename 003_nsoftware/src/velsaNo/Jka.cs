/*
 * Verifies and removes signatures on an office document through the open and close calls inherited
 * from Jkb. Verify opens with openForUpdate false while ept is briefly cleared, passes each
 * signature handler index to VV, reports the last entry of eqa through EV and then closes without
 * saving. Unsign opens for update and maps a signature id to an index in eqa. It removes that
 * handler, or every handler for index -1, and then passes its outcome to e. A JkX owner receives
 * DocumentLoaded, and the nested ap class creates instances.
 */
using System;

namespace velsaNo
{
		/// <summary>
		/// Verifies the signatures of office documents and removes signatures from them.
		/// </summary>
	[aU("OfficeVerifier", 4356, "")]
	public class Jka : Jkb
    {
        /// <summary>
        /// The cancel array is handed on unchanged, so the owner's handler can set its element;
        /// nothing fires when the owner was not a JkX.
        /// </summary>
        protected override void kC(bool[] cancel)
        {
            if (emr != null)
                (emr as JkX).FireDocumentLoaded(cancel);
        }

        public Jka(object owner, object context) : base(owner, context)
        {
            if (owner is JkX)
                emr = (JkX)owner;
            ems = "OfficeVerifier";
            ept = true;
        }

        public override void xC() { base.xC(); }

        /// <summary>
        /// Open and Close forward to L and P; Verify calls them with false, and Unsign opens with
        /// true.
        /// </summary>
        [ae("Open")]
        public void e(bool openForUpdate)
        {
            Jka verifier = this;
            verifier.L(openForUpdate);
        }

        [ae("Close")]
        public void o(bool saveChanges)
        {
            Jka verifier = this;
            verifier.P(saveChanges);
        }

        [ae("Verify")]
        public void f()
        {
            Jka verifier = this;
            try
            {
                verifier.eps = false;
                verifier.kO();
                // ept is saved here and restored in the finally, so it returns to its earlier
                // value even when L throws.
                bool savedFlag = verifier.ept;

                verifier.ept = false;

                try
                {
                    verifier.L(false);
                }
                finally
                {
                    verifier.ept = savedFlag;
                }

                try
                {
                    verifier.eps = verifier.gct.SignatureHandlerCount > 0;

                    // Visits indices 0 to count-1. With 3 handlers upperBound becomes 2 and then
                    // 3, so VV runs for 0, 1 and 2; with no handlers the loop is skipped.
                    int upperBound = verifier.gct.SignatureHandlerCount - 1;

                    int index = 0;
                    if (index <= upperBound)
                    {
                        upperBound++;
                        do
                        {
                            verifier.VV(index);
                            index++;
                        } while (index != upperBound);
                    }

                    // Only the last entry of eqa is kept in eqe and reported; an empty eqa skips
                    // this step.
                    if (verifier.eqa.get_Count() > 0)
                    {
                        verifier.eqe = verifier.eqa.a(verifier.eqa.get_Count() - 1);
                        verifier.kO();
                        verifier.EV(verifier.eqe.lN(), 0x00040000);
                    }
                }
                finally
                {
                    // Once L has succeeded, the document is closed without saving even if VV or EV
                    // throws.
                    verifier.P(false);
                    ((oU)verifier).f();
                }
            }
            catch (aY)
            {
                // aY exceptions pass through as they are; any other exception goes to zq.Ep with a
                // generic message.
                throw;
            }
            catch (Exception ex)
            {
                zq.Ep(ex, "Operation failed");
            }
        }

        [ae("Unsign")]
        public void I(string signatureId)
        {
            Jka verifier = this;
            try
            {
                verifier.emy = aT.P();
                verifier.kO();
                bool succeeded = false;

                verifier.L(true);

                try
                {
                    int index = verifier.eqa.q(oe.I(signatureId));
                    if (index < 0)
                        oe.n();

                    // A -1 index passes this check. If execution continues past oe.n, every
                    // signature is removed, last first, so the handlers still waiting to be
                    // removed keep their indices.
                    if ((index < -1) || (index >= verifier.gct.SignatureHandlerCount))
                        aT.R("Failed to load signature data");

                    if (index >= 0)
                        verifier.gct.RemoveSignature(index);
                    else
                        while (verifier.gct.SignatureHandlerCount > 0)
                            verifier.gct.RemoveSignature(verifier.gct.SignatureHandlerCount - 1);

                    succeeded = true;
                }
                finally
                {
                    ((Jkb)verifier).e(succeeded);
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
            return Jka.ap.Instance;
        }

        public class ap : Ve
        {
            internal static readonly Jka.ap Instance;

            public ap()
            {
            }

            public override Type xH()
            {
                return typeof(Jka);
            }

            static ap()
            {
                Instance = new ap();
            }
            public override object p(object owner, object context)
            {
                return new Jka(owner, context);
            }
        }
    }
}
