/*
 * Drives XAdES signing, timestamping and level upgrades of SOAP message signatures, registered
 * through the Jv attribute as SOAPSigner. oj builds and configures a TElXAdESSigner from the
 * settings object eng when the level allows one. The WA, We, WN and WK overrides run the base step
 * first and then add their own helper call. Timestamp and Upgrade share one sequence: open through
 * E, turn the signature id into a handler index, require a base SOAP handler with an XAdES
 * verifier and a XAdES level, act on it, then close with k(fbw) and restore enh and fvb.
 */
namespace sbx240M
{
    [Jv("SOAPSigner", 923, "")]
    public class TLB : TLM
    {
        protected override void Wt( object owner )
        {
            // Clears fvc and keeps owner in ejy only when it is a TLL; any other owner leaves ejy
            // as it was, and K then fires nothing while ejy is null.
            fvc = null;
            if ( owner is TLL )
                ejy = (TLL)owner;
        }

        protected override SBXMLAdESIntf.TElXAdESSigner oj()
        {
            TLB self = this;
            TLy settings = (TLy)( (object)eng );
            // When ku.S holds for the level F, the check below returns null and no signer is
            // built; when neither ku.S nor ku.V holds, Jx.w is called with the invalid-level
            // message.
            if ( ku.S(((TTk)settings).F) ? false : !ku.V(((TTk)settings).F) )
                Jx.w( 1048578, "Invalid XAdES level" );
            SBXMLAdESIntf.TElXAdESSigner xadesSigner;
            if ( ku.S(((TTk)settings).F) )
            {
                xadesSigner = null;
                return xadesSigner;
            }

            self.y(true);
            ((ke)self).J();
            xadesSigner = new SBXMLAdESIntf.TElXAdESSigner( (System.ComponentModel.Component)null );
            // If configuring the new signer through y throws, the signer goes through Jx.xg by
            // reference before the exception is rethrown, so the caller never receives a
            // half-configured signer.
            try
            {
                self.y(xadesSigner, ((kx)settings).e);
            }
            catch ( System.Exception )
            {
                object signerObject = xadesSigner;
                Jx.xg( ref signerObject );
                xadesSigner = (SBXMLAdESIntf.TElXAdESSigner)signerObject;
                throw;
            }

            // Reached only after y succeeds, with a name built from ejz; for example, an ejz of
            // 'SOAPSigner' gives 'SOAPSigner.AfterPrepareSigner.XAdESSigner'.
            self.B(0, string.Concat(ejz, ".AfterPrepareSigner.XAdESSigner"), xadesSigner);
            return xadesSigner;
        }

        protected override void WA( SBXMLSig.TElXMLSigner xmlSigner )
        {
            base.WA(xmlSigner);
        }

        protected override void We( SBXMLSig.TElXMLSigner xmlSigner )
        {
            TLB self = this;
            base.We(xmlSigner);
            self.WF(xmlSigner);
        }

        protected override void WN( SBXMLSig.TElXMLSigner xmlSigner )
        {
            TLB self = this;
            base.WN(xmlSigner);
            self.WY(xmlSigner);
            // Dp reads the XAdES processor through fvb, so fvb must be set when WN runs; Timestamp
            // and Upgrade set it to null again when they finish.
            self.Dp(xmlSigner, (SBXMLAdESIntf.TElXAdESSigner)( (object)fvb.XAdESProcessor ));
        }

        protected override void WK( SBXMLSig.TElXMLSigner xmlSigner )
        {
            TLB self = this;
            base.WK(xmlSigner);
            self.Wb(xmlSigner);
        }

        protected override void K( string server, string request, string[] response, bool[] success )
        {
            // Forwards the request to the owner's FireTimestampRequest only when the constructor
            // stored a TLL owner; response and success are arrays, so the handler can write
            // results into them.
            if ( ejy != null )
                ((TLL)( ejy )).FireTimestampRequest(server, request, response, success);
        }

        public TLy q()
        {
            return (TLy)( (object)eng );
        }

        /// <summary>
        /// After the base constructor has run, sets fas on the settings object to 2.
        /// </summary>
        public TLB( object owner, object context )
            : base( owner, context )
        {
            ((TLy)( (object)eng )).fas = 2;
        }

        public override void xg()
        {
            base.xg();
        }

        [JM("Open")]
        public void w()
        {
            TLB self = this;
            ((TLg)self).E();
        }

        [JM("Close")]
        public void G( bool saveChanges )
        {
            TLB self = this;
            self.k(saveChanges);
        }

        [JM("Timestamp")]
        public void I( string signatureId, int timestampType )
        {
            TLB self = this;
            // Timestamp stops before opening anything when Jx.xY holds for the server setting emo.
            if ( Jx.xY(emo) )
                Jx.w( 1048578, "No timestamp server specified" );
            ekf = Jx.H();
            try
            {
                // fbw starts false and is the flag that k receives in the finally block, so the
                // close gets true only if a later step sets it.
                fbw = false;
                ((TLg)self).E();
                try
                {
                    // The signature id is mapped to a position, and a negative result triggers
                    // ku.X. Any index outside 0..SignatureHandlerCount-1 reaches the load-failure
                    // path; for example, with 3 handlers, index 3 does.
                    int index = end.xN( ku.d(signatureId) );
                    if ( index < 0 )
                        ku.X();
                    if ( index >= 0 ? index >= fva.SignatureHandlerCount : true )
                        Jx.xL( "Failed to load signature data" );
                    enh = end.xe(index);
                    // enh points at the selected signature's info object only for this operation;
                    // the finally block points it back at eng.
                    TLy signatureInfo = (TLy)( (object)enh );
                    SBXMLSOAP.TElXMLSOAPCustomSignatureHandler handler = fva[index];
                    if ( !( ( (object)handler ) is SBXMLSOAP.TElXMLSOAPBaseSignatureHandler ) )
                        Jx.w( 33554436, "Unsupported signature type" );
                    fvb = (SBXMLSOAP.TElXMLSOAPBaseSignatureHandler)((object)handler);
                    // The cast is explicit, so a processor of another type throws
                    // InvalidCastException, which the outer generic catch passes to ie.q.
                    SBXMLAdESIntf.TElXAdESVerifier verifier = (SBXMLAdESIntf.TElXAdESVerifier)( (object)fvb.XAdESProcessor );
                    if ( verifier == null )
                        Jx.xL( "Unsupported signature type" );
                    if ( !ku.V(((TTk)signatureInfo).F) )
                        Jx.w( 1048579, "The signature is not a XAdES signature" );
                    self.Wj(verifier);
                    self.T(verifier, (TTk)signatureInfo, timestampType);
                    if ( fby > 1 )
                        self.q(index);
                }
                finally
                { self.k(fbw);
                    enh = eng;
                    fvb = null; }
            }
            catch ( Ju )
            {
                throw;
            }
            catch ( System.Exception ex )
            {
                // Ju exceptions pass through unchanged, and every other exception goes to ie.q
                // with a generic message.
                ie.q( ex, "Operation failed" );
            }
        }

        [JM("Upgrade")]
        public void M( string signatureId, int toLevel )
        {
            TLB self = this;
            // Uses the same open, lookup and validation steps as Timestamp, but does not require a
            // timestamp server.
            ekf = Jx.H();
            try
            {
                fbw = false;
                ((TLg)self).E();
                try
                {
                    int index = end.xN( ku.d(signatureId) );
                    if ( index < 0 )
                        ku.X();
                    if ( index >= 0 ? index >= fva.SignatureHandlerCount : true )
                        Jx.xL( "Failed to load signature data" );
                    enh = end.xe(index);
                    TLy signatureInfo = (TLy)( (object)enh );
                    SBXMLSOAP.TElXMLSOAPCustomSignatureHandler handler = fva[index];
                    if ( !( ( (object)handler ) is SBXMLSOAP.TElXMLSOAPBaseSignatureHandler ) )
                        Jx.w( 33554436, "Unsupported signature type" );
                    fvb = (SBXMLSOAP.TElXMLSOAPBaseSignatureHandler)((object)handler);
                    SBXMLAdESIntf.TElXAdESVerifier verifier = (SBXMLAdESIntf.TElXAdESVerifier)( (object)fvb.XAdESProcessor );
                    if ( verifier == null )
                        Jx.xL( "Unsupported signature type" );
                    if ( !ku.V(((TTk)signatureInfo).F) )
                        Jx.w( 1048579, "The signature is not a XAdES signature" );
                    self.Wj(verifier);
                    ((ke)self).J();
                    try
                    {
                        // J before and k in a finally bracket the upgrade to toLevel, so k runs
                        // even when E throws.
                        self.E(verifier, (TTk)signatureInfo, toLevel);
                    }
                    finally
                    { ((ke)self).k(); }
                    if ( fby > 1 )
                        self.q(index);
                }
                finally
                { self.k(fbw);
                    enh = eng;
                    fvb = null; }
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
            // Returns the single Ez instance created in its static constructor.
            return TLB.Ez.A;
        }

        /// <summary>
        /// Factory registered for TLB: xz reports the type, and Q builds a new TLB from the given
        /// owner and context.
        /// </summary>
        public class Ez : TLM.Er
        {
            internal static readonly TLB.Ez A;
            public Ez()
            {
            }

            public override System.Type xz()
            {
                return typeof( TLB );
            }

            static Ez()
            {
                A = new TLB.Ez();
            }

            public override object Q( object owner, object context )
            {
                return (object)new TLB( owner, context );
            }
        }
    }
}
