namespace sbx240M
{
    public class TLD : Ja
    {
        /// <summary>
        /// SessionNotOnOrAfter of an authentication statement, stored as the text Jx.xF produces.
        /// </summary>
        protected internal string x = "";
        /// <summary>
        /// Authenticating authorities, with CRLF between entries.
        /// </summary>
        protected internal string N = "";
        /// <summary>
        /// AuthnInstant, stored as the text Jx.xF produces.
        /// </summary>
        protected internal string fvl = "";
        /// <summary>
        /// AuthnContextClassRef.
        /// </summary>
        protected internal string J = "";
        /// <summary>
        /// SessionIndex.
        /// </summary>
        protected internal string o = "";
        /// <summary>
        /// SubjectLocality DNS name.
        /// </summary>
        protected internal string d = "";
        /// <summary>
        /// Resource of an authorization-decision statement.
        /// </summary>
        protected internal string fvm = "";
        /// <summary>
        /// Evidence text; WD adds an Evidence element only when this is non-null and non-empty.
        /// </summary>
        protected internal string A = "";
        /// <summary>
        /// Text of AuthnContextDecl; WD creates the declaration element only when Jx.xY does not
        /// hold for it.
        /// </summary>
        protected internal string c = "";
        /// <summary>
        /// Decision as an int, converted by Tfw.Z when read and by Tfw.C when written; q does not
        /// reset it.
        /// </summary>
        protected internal int fvn = 0;
        /// <summary>
        /// SubjectLocality address.
        /// </summary>
        protected internal string fvo = "";
        /// <summary>
        /// Actions, one 'Namespace=...;Value=...' entry each, with CRLF between entries.
        /// </summary>
        protected internal string fvp = "";
        /// <summary>
        /// Statement kind: 0 authentication, 1 attribute, 2 authorization decision. WD returns null
        /// for any other value, and q does not reset it.
        /// </summary>
        protected internal int I = 0;
        /// <summary>
        /// AuthnContext choice, recorded by S as 'v1' or 'v2'.
        /// </summary>
        protected internal string T = "";
        /// <summary>
        /// AuthnContextDeclRef.
        /// </summary>
        protected internal string E = "";

        /// <summary>
        /// Returns a new TLD whose strings the constructor has already cleared.
        /// </summary>
        public override Ja xm()
        {
            return new TLD();
        }

        public override void ig( Ja source )
        {
            // A source that is not a TLD, including null, reaches Jx.C before any field is
            // touched. Every field, the ints included, is then read through the SpecialName
            // getters.
            if ( !( ( (object)source ) is TLD ) )
                Jx.C();
            this.x = ( (TLD)( (object)source ) ).qX();
            N = ( (TLD)( (object)source ) ).qs();
            fvl = ( (TLD)( (object)source ) ).qy();
            this.J = ( (TLD)( (object)source ) ).qP();
            this.o = ( (TLD)( (object)source ) ).qj();
            d = ( (TLD)( (object)source ) ).qo();
            fvm = ( (TLD)( (object)source ) ).qk();
            A = ( (TLD)( (object)source ) ).qA();
            this.c = ( (TLD)( (object)source ) ).qf();
            fvn = ( (TLD)( (object)source ) ).qt();
            fvo = ( (TLD)( (object)source ) ).qV();
            fvp = ( (TLD)( (object)source ) ).qi();
            I = ( (TLD)( (object)source ) ).qM();
            T = ( (TLD)( (object)source ) ).qD();
            E = ( (TLD)( (object)source ) ).qr();
        }

        public void S( SBXMLSAMLCore.TElSAMLStatementAbstractType statement, SBXMLSAMLCore.TElSAMLSecurityHandler handler )
        {
            TLD self = this;
            // A null statement fails this type test and reaches Jx.C.
            if ( !( ( (object)statement ) is SBXMLSAMLCore.TElSAMLStatementAbstractType ) )
                Jx.C();
            self.q();
            SBXMLSAMLCore.TElSAMLAuthnStatementElement authn;
            int last, index;
            if ( ( (object)statement ) is SBXMLSAMLCore.TElSAMLAuthnStatementElement )
            { I = 0;
                authn = (SBXMLSAMLCore.TElSAMLAuthnStatementElement)( (object)statement );
                fvl = Jx.xF( authn.AuthnInstant );
                this.o = authn.SessionIndex;
                this.x = Jx.xF( authn.SessionNotOnOrAfter );
                if ( authn.SubjectLocality != null )
                { fvo = authn.SubjectLocality.Address;
                    d = authn.SubjectLocality.DNSName; }
                // Choice 0 is recorded as 'v1' and any other choice as 'v2', which WD maps back to
                // sacV1 and sacV2.
                if ( (int)authn.AuthnContext.Choice == 0 )
                    T = "v1";
                else
                    T = "v2";
                this.J = authn.AuthnContext.AuthnContextClassRef;
                E = authn.AuthnContext.AuthnContextDeclRef;
                N = "";
                if ( authn.AuthnContext.AuthnContextDecl != null )
                    this.c = authn.AuthnContext.AuthnContextDecl.TextValue;
                // Joins the authorities with CRLF between entries but not after the last, so
                // ['a','b'] gives 'a\r\nb'; an empty list leaves N empty.
                last = authn.AuthnContext.AuthenticatingAuthorities.Count - 1;
                index = 0;
                if ( index <= last )
                {
                    last++;
                    do
                    {
                        N += authn.AuthnContext.AuthenticatingAuthorities[index];
                        if ( index < authn.AuthnContext.AuthenticatingAuthorities.Count - 1 )
                            N += "\r\n";
                        index++;
                    }
                    while ( index != last );
                }
            }
            else if ( ( (object)statement ) is SBXMLSAMLCore.TElSAMLAttributeStatementElement )
                I = 1;
            else if ( ( (object)statement ) is SBXMLSAMLCore.TElSAMLAuthzDecisionStatementElement )
            { I = 2;
                SBXMLSAMLCore.TElSAMLAuthzDecisionStatementElement authz = (SBXMLSAMLCore.TElSAMLAuthzDecisionStatementElement)( (object)statement );
                fvm = authz.Resource;
                fvn = Tfw.Z( authz.Decision );
                if ( authz.Evidence != null )
                    A = authz.Evidence.TextValue;
                fvp = "";
                // Each action becomes 'Namespace=<ns>;Value=<value>', with CRLF between actions;
                // for example, two actions give
                // 'Namespace=n1;Value=read\r\nNamespace=n2;Value=write'. This is the format WD
                // parses.
                last = authz.ActionCount - 1;
                index = 0;
                if ( index <= last )
                {
                    last++;
                    do
                    {
                        SBXMLSAMLCore.TElSAMLActionElement action = authz[index];
                        fvp = fvp + "Namespace=" + action._Namespace + ";Value=" + action.Value;
                        if ( index < authz.ActionCount - 1 )
                            fvp += "\r\n";
                        index++;
                    }
                    while ( index != last );
                }
            }
        }

        public SBXMLSAMLCore.TElSAMLStatementAbstractType WD( SBXMLSAMLCore.TElSAMLSecurityHandler handler )
        {
            SBXMLSAMLCore.TElSAMLStatementAbstractType statement = null;
            SBXMLSAMLCore.TElSAMLAuthnStatementElement authn;
            string[] items;
            int last, index;
            if ( I == 0 )
            {
                authn = new SBXMLSAMLCore.TElSAMLAuthnStatementElement();
                statement = authn;
                // When Jx.xY holds for fvl, the instant is the current UTC time. When it holds for
                // x, the session end is one hour after now, so a statement built at 10:00 UTC ends
                // at 11:00.
                if ( Jx.xY( fvl ) )
                    authn.AuthnInstant = SBDateUtils.__Global.DateTimeUtcNow();
                else
                    authn.AuthnInstant = Jx.xm( fvl );
                if ( Jx.xY( this.x ) )
                    authn.SessionNotOnOrAfter = SBDateUtils.__Global.DateTimeAddHours(SBDateUtils.__Global.DateTimeUtcNow(), 1);
                else
                    authn.SessionNotOnOrAfter = Jx.xm( this.x );
                authn.SessionIndex = this.o;
                // SubjectLocality is created unless Jx.xY holds for both the address fvo and the
                // DNS name d; both properties are then assigned from those fields.
                if ( Jx.xY( fvo ) ? !Jx.xY( d ) : true )
                {
                    authn.SubjectLocality = new SBXMLSAMLCore.TElSAMLSubjectLocalityElement();
                    authn.SubjectLocality.Address = fvo;
                    authn.SubjectLocality.DNSName = d;
                }
                // Only 'v2', as matched by StringEquals, selects sacV2; 'v1', empty or any other
                // text selects sacV1.
                if ( SBStrUtils.__Global.StringEquals(T, "v2", true) )
                    authn.AuthnContext.Choice = SBXMLSAMLCore.TSBSAMLAuthnContextChoice.sacV2;
                else
                    authn.AuthnContext.Choice = SBXMLSAMLCore.TSBSAMLAuthnContextChoice.sacV1;
                authn.AuthnContext.AuthnContextClassRef = this.J;
                authn.AuthnContext.AuthnContextDeclRef = E;
                if ( !Jx.xY( this.c ) )
                {
                    authn.AuthnContext.AuthnContextDecl = new SBXMLSAMLCore.TElSAMLElement();
                    authn.AuthnContext.AuthnContextDecl.TextValue = this.c;
                }
                // Existing authorities are cleared, and then the entries from Tfw.B(N) are added
                // in order; a null result from Tfw.B adds none.
                authn.AuthnContext.AuthenticatingAuthorities.Clear();
                items = Tfw.B(N);
                string[] authorities = items;
                int authorityCount;

                if ( items != null )
                    authorityCount = ( (System.Array)authorities ).Length;
                else
                {
                    authorityCount = 0;
                }

                last = authorityCount - 1;
                index = 0;
                if ( index <= last )
                {
                    last++;
                    do
                    {
                        authn.AuthnContext.AuthenticatingAuthorities.Add(items[index]);
                        index++;
                    }
                    while ( index != last );
                }
            }
            else if ( I == 1 )
                statement = new SBXMLSAMLCore.TElSAMLAttributeStatementElement();
            else if ( I == 2 )
            { SBXMLSAMLCore.TElSAMLAuthzDecisionStatementElement authz = new SBXMLSAMLCore.TElSAMLAuthzDecisionStatementElement();
                statement = authz;
                authz.Resource = fvm;
                authz.Decision = Tfw.C( fvn );
                string evidence = A;
                int evidenceLength;

                // A null or empty A leaves Evidence unset.
                if ( ( object)evidence != null )
                    evidenceLength = evidence.Length;
                else
                {
                    evidenceLength = 0;
                }
                if ( evidenceLength > 0 )
                { authz.Evidence = new SBXMLSAMLCore.TElSAMLEvidenceElement();
                    authz.Evidence.TextValue = A; }
                // Each action entry must split on ';' through Jx.T into exactly two parts, and
                // each part into exactly one 'key=value' pair. Keys must be 'namespace' or 'value'
                // after lowercasing, in either order; anything else throws Ju with 'Invalid
                // value'.
                items = Tfw.B(fvp);
                string[] actions = items;
                int actionCount;

                if ( items != null )
                    actionCount = ( (System.Array)actions ).Length;
                else
                {
                    actionCount = 0;
                }

                last = actionCount - 1;
                index = 0;
                if ( index <= last )
                {
                    last++;
                    do
                    {
                        // The action is added before its entry is parsed, so the catch removes it
                        // again when the entry is malformed. Actions from earlier entries stay,
                        // and the exception propagates.
                        int actionIndex = authz.AddAction();
                        try
                        {
                            string[] parts = Jx.T( items[index], ';', true );
                            string[] partsRef = parts;
                            int partCount;

                            if ( parts != null )
                                partCount = ( (System.Array)partsRef ).Length;
                            else
                            {
                                partCount = 0;
                            }
                            if ( partCount != 2 )
                                throw new Ju( 1048580, "Invalid value" );
                            string[] pair = Jx.T( parts[0], '=', true );
                            string[] firstPair = pair;
                            int firstCount;

                            if ( pair != null )
                                firstCount = ( (System.Array)firstPair ).Length;
                            else
                            {
                                firstCount = 0;
                            }
                            if ( firstCount != 2 )
                                throw new Ju( 1048580, "Invalid value" );
                            // A repeated key such as 'Value=a;Value=b' is accepted: the second
                            // pair overwrites the first, and the namespace is never assigned for
                            // that action.
                            if ( SBStrUtils.__Global.StringEquals("namespace", SBStrUtils.__Global.StringToLower(pair[0])) )
                                authz[actionIndex]._Namespace = pair[1];
                            else if ( SBStrUtils.__Global.StringEquals("value", SBStrUtils.__Global.StringToLower(pair[0])) )
                                authz[actionIndex].Value = pair[1];
                            else
                                throw new Ju( 1048580, "Invalid value" );
                            pair = Jx.T( parts[1], '=', true );
                            string[] secondPair = pair;
                            int secondCount;

                            if ( pair != null )
                                secondCount = ( (System.Array)secondPair ).Length;
                            else
                            {
                                secondCount = 0;
                            }
                            if ( secondCount != 2 )
                                throw new Ju( 1048580, "Invalid value" );
                            if ( SBStrUtils.__Global.StringEquals("namespace", SBStrUtils.__Global.StringToLower(pair[0])) )
                                authz[actionIndex]._Namespace = pair[1];
                            else if ( SBStrUtils.__Global.StringEquals("value", SBStrUtils.__Global.StringToLower(pair[0])) )
                                authz[actionIndex].Value = pair[1];
                            else
                                throw new Ju( 1048580, "Invalid value" );
                        }
                        catch ( System.Exception )
                        { authz.RemoveAction(actionIndex);
                            throw; }
                        index++;
                    }
                    while ( index != last );
                }
            }
            return statement;
        }

        public void q()
        {
            this.x = "";
            N = "";
            fvl = "";
            this.J = "";
            this.o = "";
            d = "";
            fvm = "";
            A = "";
            this.c = "";
            fvo = "";
            fvp = "";
            T = "";
            E = "";
        }

        /// <summary>
        /// Plain getter and setter pairs follow, one pair per field; the SpecialName wrappers
        /// further down call these.
        /// </summary>
        public string w()
        {
            return this.x;
        }

        public void Wc( string value )
        {
            this.x = value;
        }

        public string X()
        {
            return N;
        }

        public void WY( string value )
        {
            N = value;
        }

        public string y()
        {
            return fvl;
        }

        public void Wj( string value )
        {
            fvl = value;
        }

        public string P()
        {
            return this.J;
        }

        public void WL( string value )
        {
            this.J = value;
        }

        public string k()
        {
            return this.o;
        }

        public void WF( string value )
        {
            this.o = value;
        }

        public string f()
        {
            return d;
        }

        public void Wm( string value )
        {
            d = value;
        }

        public string V()
        {
            return fvm;
        }

        public void Wg( string value )
        {
            fvm = value;
        }

        public string M()
        {
            return A;
        }

        public void Wb( string value )
        {
            A = value;
        }

        public string B()
        {
            return this.c;
        }

        public void WQ( string value )
        {
            this.c = value;
        }

        /// <summary>
        /// Decision in the int form that Tfw.Z produces and Tfw.C accepts.
        /// </summary>
        public int C()
        {
            return fvn;
        }

        public void WU( int value )
        {
            fvn = value;
        }

        public string Z()
        {
            return fvo;
        }

        public void Wp( string value )
        {
            fvo = value;
        }

        public string qg()
        {
            return fvp;
        }

        public void Wh( string value )
        {
            fvp = value;
        }

        /// <summary>
        /// Kind selector read by WD; values other than 0, 1 and 2 make WD return null.
        /// </summary>
        public int qq()
        {
            return I;
        }

        public void Wz( int value )
        {
            I = value;
        }

        /// <summary>
        /// Version text; WD treats only 'v2' specially.
        /// </summary>
        public string qh()
        {
            return T;
        }

        public void ov( string value )
        {
            T = value;
        }

        public string qw()
        {
            return E;
        }

        public void oi( string value )
        {
            E = value;
        }

        public TLD()
        {
            TLD self = this;
            self.q();
        }

        public override void xg()
        {
            base.xg();
        }

        /// <summary>
        /// The SpecialName accessors wrap the plain ones; for example, qX calls w, which returns x.
        /// ig reads every field through these wrappers.
        /// </summary>
        [System.Runtime.CompilerServices.SpecialName]
        public string qX()
        {
            TLD self = this;
            return self.w();
        }

        [System.Runtime.CompilerServices.SpecialName]
        public void ox( string value )
        {
            TLD self = this;
            self.Wc(value);
        }

        [System.Runtime.CompilerServices.SpecialName]
        public string qs()
        {
            TLD self = this;
            return self.X();
        }

        [System.Runtime.CompilerServices.SpecialName]
        public string qy()
        {
            TLD self = this;
            return self.y();
        }

        [System.Runtime.CompilerServices.SpecialName]
        public void oW( string value )
        {
            TLD self = this;
            self.Wj(value);
        }

        [System.Runtime.CompilerServices.SpecialName]
        public string qP()
        {
            TLD self = this;
            return self.P();
        }

        [System.Runtime.CompilerServices.SpecialName]
        public void oo( string value )
        {
            TLD self = this;
            self.WL(value);
        }

        [System.Runtime.CompilerServices.SpecialName]
        public string qj()
        {
            TLD self = this;
            return self.k();
        }

        [System.Runtime.CompilerServices.SpecialName]
        public void os( string value )
        {
            TLD self = this;
            self.WF(value);
        }

        [System.Runtime.CompilerServices.SpecialName]
        public string qo()
        {
            TLD self = this;
            return self.f();
        }

        [System.Runtime.CompilerServices.SpecialName]
        public string qk()
        {
            TLD self = this;
            return self.V();
        }

        [System.Runtime.CompilerServices.SpecialName]
        public void @or( string value )
        {
            TLD self = this;
            self.Wg(value);
        }

        [System.Runtime.CompilerServices.SpecialName]
        public string qA()
        {
            TLD self = this;
            return self.M();
        }

        [System.Runtime.CompilerServices.SpecialName]
        public void ot( string value )
        {
            TLD self = this;
            self.Wb(value);
        }

        [System.Runtime.CompilerServices.SpecialName]
        public string qf()
        {
            TLD self = this;
            return self.B();
        }

        [System.Runtime.CompilerServices.SpecialName]
        public int qt()
        {
            TLD self = this;
            return self.C();
        }

        [System.Runtime.CompilerServices.SpecialName]
        public void oA( int value )
        {
            TLD self = this;
            self.WU(value);
        }

        [System.Runtime.CompilerServices.SpecialName]
        public string qV()
        {
            TLD self = this;
            return self.Z();
        }

        [System.Runtime.CompilerServices.SpecialName]
        public string qi()
        {
            TLD self = this;
            return self.qg();
        }

        [System.Runtime.CompilerServices.SpecialName]
        public void oe( string value )
        {
            TLD self = this;
            self.Wh(value);
        }

        [System.Runtime.CompilerServices.SpecialName]
        public int qM()
        {
            TLD self = this;
            return self.qq();
        }

        [System.Runtime.CompilerServices.SpecialName]
        public void oN( int value )
        {
            TLD self = this;
            self.Wz(value);
        }

        /// <summary>
        /// Returns T through qh; qr below returns E through qw. These are the last two fields ig
        /// copies.
        /// </summary>
        [System.Runtime.CompilerServices.SpecialName]
        public string qD()
        {
            TLD self = this;
            return self.qh();
        }

        [System.Runtime.CompilerServices.SpecialName]
        public string qr()
        {
            TLD self = this;
            return self.qw();
        }
    }
}
