/*
 * Holds the parts of a SAML artifact as fields and fills them from a TElSAMLArtifact. q resets the
 * fields and sets the type code N to 4. G loads an artifact after a reset, and ig copies another
 * TLs, passing each byte array through Jx.Wp.
 */
namespace sbx240M
{
    public class TLs : Ja
    {
        /// <summary>
        /// EndPointIndex.
        /// </summary>
        protected internal int x = 0;
        /// <summary>
        /// MessageHandle bytes.
        /// </summary>
        protected internal byte[] v;
        /// <summary>
        /// TypeCode; q sets it to 4.
        /// </summary>
        protected internal int N = 0;
        /// <summary>
        /// RemainingArtifact bytes.
        /// </summary>
        protected internal byte[] i;
        /// <summary>
        /// SourceID bytes.
        /// </summary>
        protected internal byte[] fvq;
        /// <summary>
        /// Set from Jx.n() by q and not touched by G.
        /// </summary>
        protected internal string fvr = "";

        public override Ja xm()
        {
            return new TLs();
        }

        public void q()
        {
            N = 4;
            this.x = 0;
            fvq = Jx.H();
            this.v = Jx.H();
            i = Jx.H();
            fvr = Jx.n();
        }

        public override void ig( Ja source )
        {
            // A null or non-TLs source reaches Jx.C. Otherwise the six fields are read through the
            // SpecialName getters; for example, M returns v through X.
            if ( !( ( (object)source ) is TLs ) )
                Jx.C();
            this.x = ( (TLs)( (object)source ) ).V();
            this.v = Jx.Wp( ( (TLs)( (object)source ) ).M() );
            N = ( (TLs)( (object)source ) ).B();
            i = Jx.Wp( ( (TLs)( (object)source ) ).C() );
            fvq = Jx.Wp( ( (TLs)( (object)source ) ).Z() );
            fvr = ( (TLs)( (object)source ) ).qg();
        }

        public void G( SBXMLSAMLBind.TElSAMLArtifact artifact )
        {
            TLs self = this;
            // A null artifact fails the type test and reaches Jx.C.
            if ( !( ( (object)artifact ) is SBXMLSAMLBind.TElSAMLArtifact ) )
                Jx.C();
            // Runs q first, so fvr, which the artifact does not supply, is reset.
            self.q();
            N = artifact.TypeCode;
            this.x = artifact.EndPointIndex;
            // SourceID and MessageHandle go through CloneArray, while RemainingArtifact is stored
            // as the artifact returns it.
            fvq = SBBufferUtils.__Global.CloneArray(artifact.SourceID);
            this.v = SBBufferUtils.__Global.CloneArray(artifact.MessageHandle);
            i = artifact.RemainingArtifact;
        }

        public int w()
        {
            return this.x;
        }

        public void k( int value )
        {
            this.x = value;
        }

        public byte[] X()
        {
            return this.v;
        }

        public void J( byte[] value )
        {
            this.v = value;
        }

        public int y()
        {
            return N;
        }

        public void q( int value )
        {
            N = value;
        }

        public byte[] P()
        {
            return i;
        }

        /// <summary>
        /// k() returns fvq, while the overload k(int) writes x.
        /// </summary>
        public byte[] k()
        {
            return fvq;
        }

        public void n( byte[] value )
        {
            fvq = value;
        }

        public string f()
        {
            return fvr;
        }

        public void C( string value )
        {
            fvr = value;
        }

        public TLs()
        {
            TLs self = this;
            self.q();
        }

        public override void xg()
        {
            base.xg();
        }

        [System.Runtime.CompilerServices.SpecialName]
        public int V()
        {
            TLs self = this;
            return self.w();
        }

        [System.Runtime.CompilerServices.SpecialName]
        public byte[] M()
        {
            TLs self = this;
            return self.X();
        }

        [System.Runtime.CompilerServices.SpecialName]
        public int B()
        {
            TLs self = this;
            return self.y();
        }

        [System.Runtime.CompilerServices.SpecialName]
        public byte[] C()
        {
            TLs self = this;
            return self.P();
        }

        [System.Runtime.CompilerServices.SpecialName]
        public byte[] Z()
        {
            TLs self = this;
            return self.k();
        }

        [System.Runtime.CompilerServices.SpecialName]
        public string qg()
        {
            TLs self = this;
            return self.f();
        }
    }
}
