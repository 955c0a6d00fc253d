/*
 * Computes the digest of every reference of one signature in a single pass over the document. Both
 * G, which verifies, and O, which signs, first clear each reference's digest value and prepare it
 * against the source. They then run the pass: Fw feeds each node's text to every non-skipped
 * reference, and DX sends a final empty chunk that lets each reference store its new digest. G
 * compares each result with the value read from the signature, while O only checks that every
 * reference received a digest. Any failure throws jAv with code 603.
 */
namespace ipc220B
{        
    /// <summary>
    /// Calculates and checks the digest values of signature references.
    /// </summary>
    internal sealed class QHY : QHj
    {
        /// <summary>
        /// Assigned by G or O before the pass; Fw and DX dereference it, so neither may run before
        /// one of those calls.
        /// </summary>
        private QHR signatureData;
        /// <summary>
        /// Digest values read from the signature, kept at the same index as their reference in myw.
        /// </summary>
        private jEz storedDigests = new jEz();

        #region Constructors

        /// <summary>
        /// Creates a new instance of the class.
        /// </summary>
        public QHY() : base(null, new object())
        {
        }

        #endregion
       

        #region Public methods
        public void G(QHR signatureInfo, bool includeInner, bool includeAncestor)
        {
            signatureData = signatureInfo;

            // Cleared first so that index i here always matches reference i in myw, even when the
            // instance is reused.
            storedDigests.L();

            for (int nIndex = 0; nIndex < signatureData.myw.Count; nIndex++)
            {
                QvC reference = (QvC)signatureData.myw[nIndex];
                storedDigests.wl(reference.M());
                // Emptied so the value found after the pass can only come from this pass's digest.
                reference.M("");

                // Passing true marks this as signature checking, which changes how QvC handles an
                // ENVELOPED transform.
                reference.G(((QUz)this).Q(), true, includeInner, includeAncestor);
            }

            this.QL(0, 0);
            W();
            this.QL(100, 0);

            jEW buf = new jEW();

            for (int nRef = 0; nRef < signatureData.myw.Count; nRef++)
            {
                QvC reference = (QvC)signatureData.myw[nRef];

                if (reference.N())
                {
                    continue;
                }

                buf.W(storedDigests.wh(nRef));

                if (!buf.U(reference.M()))
                {
                    jEW errorMsg = new jEW();

                    // K of the recomputed digest picks the message: when it returns 0 the
                    // reference is reported as its element not being found, otherwise as a
                    // mismatch showing the expected and computed values.
                    if (K(reference.M()) == 0)
                    {
                        errorMsg.W("Cannot find XMLElement \"{1}\" with URI \"{0}\".");
                        errorMsg.B("{0}", reference.x());
                        errorMsg.B("{1}", reference.L());
                    }
                    else
                    {
                        errorMsg.W("Failed to match digest value for the reference with URI \"{0}\": Expected \"{1}\" but was \"{2}\".");
                        errorMsg.B("{0}", reference.x());
                        errorMsg.B("{1}", buf.Q());
                        errorMsg.B("{2}", reference.M());
                    }

                    ((QUz)this).I(QN("Error matching digest {0} value:", nRef));
                    ((QUz)this).I(errorMsg.Q());
                    throw new jAv(603, errorMsg.Q());
                }
            }
        }

        public void O(QHR signatureInfo, bool includeInner, bool includeAncestor)
        {
            signatureData = signatureInfo;

            for (int nIndex = 0; nIndex < signatureData.myw.Count; nIndex++)
            {
                QvC reference = (QvC)signatureData.myw[nIndex];
                reference.M("");

                // Passing false means signing, so an ENVELOPED transform adds the Signature
                // exclusion to the canonicalizer.
                reference.G(((QUz)this).Q(), false, includeInner, includeAncestor);
            }

            this.QL(0, 0);
            W();
            this.QL(100, 0);

            jEW buf = new jEW();
            for (int nRef = 0; nRef < signatureData.myw.Count; nRef++)
            {
                QvC reference = (QvC)signatureData.myw[nRef];

                if (reference.N())
                {
                    continue;
                }

                // buf is never written in this loop; the error text shows that a true result here
                // is taken to mean the reference's element was not reached during the pass.
                if (buf.U(reference.M()))
                {
                    jEW errorMsg = new jEW();

                    errorMsg.W("Failed to calculate digest value: Cannot find XMLElement \"{1}\" with URI \"{0}\".");
                    errorMsg.B("{0}", reference.x());
                    errorMsg.B("{1}", reference.L());

                    throw new jAv(603, errorMsg.Q());
                }
            }
        }

        #endregion
        #region Event responders
        protected internal override void  Fw(int nNodeType, string strText, string strElement, string xmlns, string strAttrList)
        {
            int nSize = jAU.vA(strText).Length;
            Qm(nSize, 0);

            // Unlike QHW, the node is not passed on to base.Fw; each active reference consumes the
            // text instead.
            for (int nRef = 0; nRef < signatureData.myw.Count; nRef++)
            {
                QvC reference = (QvC)signatureData.myw[nRef];

                if (reference.N())
                {
                    continue;
                }

                reference.G(strText, false);
            }
        }

        protected internal override void DX()
        {
            for (int nRef = 0; nRef < signatureData.myw.Count; nRef++)
            {
                QvC reference = (QvC)signatureData.myw[nRef];

                if (reference.N())
                {
                    continue;
                }

                // The empty final chunk lets each reference finish and store its digest before the
                // base class completes.
                reference.G("", true);
            }
            base.DX();
        }
        #endregion
    }
}
