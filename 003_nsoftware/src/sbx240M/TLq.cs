/*
 * Verifies, inspects and removes signatures in a SOAP document, registered through Jv as
 * SOAPVerifier. Verify loads the document only when fby is 0, raises fby around a pass that calls
 * n for every signature handler, and sets emu when at least one handler exists. GetSignedData and
 * Unsign open the document through E and turn a signature id into a handler index in fva. They
 * pass Ju exceptions through and send other exceptions to ie.q.
 */
namespace sbx240M
{
    [Jv("SOAPVerifier", 924, "")]
    public class TLq : TLg
    {
        /// <summary>
        /// Keeps owner in ejy only when it is a TLf, and sets ejz and emv before any operation
        /// runs.
        /// </summary>
        public TLq( object owner, object context )
            : base( owner, context )
        {
            if ( owner is TLf )
                ejy = (TLf)owner;
            ejz = "SOAPVerifier";
            emv = true;
        }

        public override void xg()
        {
            base.xg();
        }

        [JM("Open")]
        public void S()
        {
            TLq self = this;
            self.E();
        }

        [JM("Close")]
        public void I( bool saveChanges )
        {
            TLq self = this;
            self.k(saveChanges);
        }

        [JM("GetSignedData")]
        public void E( string signatureId, int referenceIndex )
        {
            TLq self = this;
            ekf = Jx.H();
            try
            {
                self.E();
                try
                {
                    // A negative lookup triggers ku.X; the next check rejects an index at or past
                    // SignatureHandlerCount.
                    int index = end.xN( ku.d(signatureId) );
                    if ( index < 0 )
                        ku.X();
                    if ( index >= fva.SignatureHandlerCount )
                        Jx.xL( "Failed to load signature data" );
                    SBXMLSOAP.TElXMLSOAPCustomSignatureHandler handler = fva[index];
                    if ( !( ( (object)handler ) is SBXMLSOAP.TElXMLSOAPBaseSignatureHandler ) )
                        Jx.w( 33554436, "Unsupported signature type" );
                    SBXMLSOAP.TElXMLSOAPBaseSignatureHandler baseHandler = (SBXMLSOAP.TElXMLSOAPBaseSignatureHandler)((object)handler);
                    // referenceIndex must lie in 0..References.Count-1, so with 2 references only
                    // 0 and 1 pass.
                    if ( referenceIndex >= 0 ? referenceIndex >= baseHandler.References.Count : true )
                        Jx.xL( "Index out of bounds" );
                    SBXMLSec.TElXMLReference reference = baseHandler.References[referenceIndex];
                    // The chosen reference's data is passed to ie.F together with ekd, eke and
                    // ekg, and the result replaces ekf.
                    ekf = ie.F( reference.GetReferencedData(1), ekd, eke, ekg );
                }
                finally
                { fby--; }
            }
            catch ( Ju )
            {
                throw;
            }
            catch ( System.Exception ex )
            {
                ie.q( ex, "Operation failed" );
            }
        }

        [JM("Verify")]
        public void w()
        {
            TLq self = this;
            // emu is cleared first, so it stays false when loading fails or no signature handler
            // exists.
            emu = false;
            // Loading runs only when fby is 0; a call made while fby is above 0 goes straight to
            // the handler pass.
            if ( fby == 0 )
            {
                ((TLg)self).w();
                try
                {
                    ((TLg)self).S();
                    self.M();
                }
                catch ( Ju )
                {
                    throw;
                }
                catch ( System.Exception ex )
                {
                    ie.q( ex, "Failed to load the file" );
                }
            }

            // fby is raised for the pass and lowered in the finally, followed by k, so an
            // exception from n still restores the counter.
            fby++;
            try
            {
                emu = fva.SignatureHandlerCount > 0;
                int last = fva.SignatureHandlerCount - 1;
                int index = 0;
                if ( index <= last )
                {
                    last++;
                    do
                    {
                        self.n(index);
                        index++;
                    }
                    while ( index != last );
                }
            }
            finally
            { fby--;
                ((ke)self).k(); }
        }

        [JM("Unsign")]
        public void J( string signatureId )
        {
            TLq self = this;
            ekf = Jx.H();
            try
            {
                bool saved = false;
                self.E();
                try
                {
                    int index;
                    // When Jx.xY holds for the id, index -1 selects every signature. The range
                    // check lets -1 through but rejects anything below it and anything at or past
                    // SignatureHandlerCount.
                    if ( Jx.xY(signatureId) )
                        index = -1;
                    else
                    { index = end.xN( ku.d(signatureId) );
                        if ( index < 0 )
                            ku.X(); }
                    if ( index >= -1 ? index >= fva.SignatureHandlerCount : true )
                        Jx.xL( "Failed to load signature data" );
                    if ( !( index < 0 ) )
                        fva.RemoveSignature(index);
                    else
                    {
                        // Removes handlers starting from the last until none remain.
                        while ( true )
                        {
                            if ( fva.SignatureHandlerCount <= 0 )
                                break;
                            fva.RemoveSignature(fva.SignatureHandlerCount - 1);
                        }
                    }
                    if ( fby > 1 )
                        ((TLg)self).S();
                    // saved becomes true only after removal succeeds, so k in the finally gets
                    // false whenever an earlier step threw.
                    saved = true;
                }
                finally
                { self.k( saved ); }
            }
            catch ( Ju )
            {
                throw;
            }
            catch ( System.Exception ex )
            {
                ie.q( ex, "Operation failed" );
            }
        }

        public override JP.AX xh()
        {
            // Returns the single vQ factory instance, which creates TLq objects through Q.
            return TLq.vQ.v;
        }

        public class vQ : TLg.EB
        {
            internal static readonly TLq.vQ v;
            public vQ()
            {
            }

            public override System.Type xz()
            {
                return typeof( TLq );
            }

            static vQ()
            {
                v = new TLq.vQ();
            }

            public override object Q( object owner, object context )
            {
                return (object)new TLq( owner, context );
            }
        }
    }
}
