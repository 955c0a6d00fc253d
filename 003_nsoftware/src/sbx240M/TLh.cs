namespace sbx240M
{
    public class TLh : Ja
    {
        /// <summary>
        /// Starts at -1 and is only read and written through G; neither xv nor xi uses it.
        /// </summary>
        protected internal int v = -1;
        /// <summary>
        /// FriendlyName.
        /// </summary>
        protected internal string c = "";
        /// <summary>
        /// Values, one 'ContentType=...;Value=...' entry each, with CRLF between entries.
        /// </summary>
        protected internal string I = "";
        /// <summary>
        /// NameFormat.
        /// </summary>
        protected internal string D = "";
        /// <summary>
        /// Name.
        /// </summary>
        protected internal string M = "";

        public override Ja xm()
        {
            return new TLh();
        }

        public override void ig( Ja source )
        {
            // A null or non-TLh source reaches Jx.C before any field is copied.
            if ( !( ( (object)source ) is TLh ) )
                Jx.C();
            this.v = ( (TLh)( (object)source ) ).X();
            this.c = ( (TLh)( (object)source ) ).d();
            I = ( (TLh)( (object)source ) ).P();
            this.D = ( (TLh)( (object)source ) ).C();
            M = ( (TLh)( (object)source ) ).y();
        }

        public void xv( SBXMLSAMLCore.TElSAMLAttributeElement attribute, SBXMLSAMLCore.TElSAMLSecurityHandler handler )
        {
            if ( !( ( (object)attribute ) is SBXMLSAMLCore.TElSAMLAttributeElement ) )
                Jx.C();
            // For an encrypted attribute, the handler is attached to its EncryptedElement and
            // Decrypt is called before any property is read, so the fields below come from the
            // decrypted content.
            if ( ( (object)attribute ) is SBXMLSAMLCore.TElSAMLEncryptedAttributeElement )
            { ( (SBXMLSAMLCore.TElSAMLEncryptedAttributeElement)( (object)attribute ) ).EncryptedElement.Handler = handler;
                ( (SBXMLSAMLCore.TElSAMLEncryptedAttributeElement)( (object)attribute ) ).Decrypt(); }
            this.c = attribute.FriendlyName;
            this.D = attribute.NameFormat;
            M = attribute.Name;
            I = Jx.n();
            int last = attribute.ValueCount - 1;
            int index = 0;
            if ( index <= last )
            {
                last++;
                do
                {
                    SBXMLSAMLCore.TElSAMLAttributeValue value = attribute[index];
                    I = I + "ContentType=" + value.ContentType + ";" + "Value=" + value.Value;
                    if ( index < attribute.ValueCount - 1 )
                        I += "\r\n";
                    index++;
                }
                while ( index != last );
            }
        }

        public void xi( SBXMLSAMLCore.TElSAMLAttributeElement attribute, SBXMLSAMLCore.TElSAMLSecurityHandler handler )
        {
            // Writes FriendlyName, NameFormat and Name, then adds one value per entry that Tfw.B
            // returns for I; a null result adds none.
            string[] parts = null;
            attribute.FriendlyName = this.c;
            attribute.NameFormat = this.D;
            attribute.Name = M;
            string[] lines = Tfw.B(I);
            string[] linesRef = lines;
            int lineCount;
            if ( lines != null )
                lineCount = ( (System.Array)linesRef ).Length;
            else
            {
                lineCount = 0;
            }
            int last = lineCount - 1;
            int index = 0;
            if ( index <= last )
            {
                last++;
                do
                {
                    // Each value is added before its entry is parsed; if parsing throws, the catch
                    // removes that value and rethrows, leaving earlier values in place.
                    int valueIndex = attribute.AddValue();
                    try
                    {
                        bool parsed = true;
                        // When the ';' position from Jx.C is not below Jx.G(), the entry is split
                        // there into parts[0] and parts[1]; otherwise the entry counts as
                        // unparsed.
                        int separator = Jx.C( lines[index], ";" );
                        if ( !( separator < Jx.G() ) )
                        { parts = Jx.M( parts, 2 );
                            parts[0] = Jx.M( lines[index], Jx.G(), separator - Jx.G() );
                            parts[1] = Jx.Z( lines[index], separator + 1 ); }
                        else parsed = false;
                        if ( parsed )
                        {
                            string[] pair = Jx.T( parts[0], '=', true );
                            string[] firstPair = pair;
                            int firstCount;

                            if ( pair != null )
                                firstCount = ( (System.Array)firstPair ).Length;
                            else
                            {
                                firstCount = 0;
                            }

                            // Each part must split on '=' into exactly two pieces, with a key of
                            // 'contenttype' or 'value' after lowercasing; the keys may come in
                            // either order.
                            if ( firstCount == 2 )
                                if ( SBStrUtils.__Global.StringEquals("contenttype", SBStrUtils.__Global.StringToLower(pair[0])) )
                                    attribute[valueIndex].ContentType = pair[1];
                                else if ( SBStrUtils.__Global.StringEquals("value", SBStrUtils.__Global.StringToLower(pair[0])) )
                                    attribute[valueIndex].Value = pair[1];
                                else
                                    parsed = false;
                            else
                                parsed = false;
                            if ( parsed )
                            {
                                pair = Jx.T( parts[1], '=', true );
                                string[] secondPair = pair;
                                int secondCount;

                                if ( pair != null )
                                    secondCount = ( (System.Array)secondPair ).Length;
                                else
                                {
                                    secondCount = 0;
                                }

                                if ( secondCount == 2 )
                                    if ( SBStrUtils.__Global.StringEquals("contenttype", SBStrUtils.__Global.StringToLower(pair[0])) )
                                        attribute[valueIndex].ContentType = pair[1];
                                    else if ( SBStrUtils.__Global.StringEquals("value", SBStrUtils.__Global.StringToLower(pair[0])) )
                                        attribute[valueIndex].Value = pair[1];
                                    else
                                        parsed = false;
                                else
                                    parsed = false;
                            }
                        }
                        // Any failed step falls back to ContentType 'xs:string' with the whole
                        // entry as Value, overwriting a pair already applied. For example,
                        // 'ContentType=text;bad' ends as xs:string with Value
                        // 'ContentType=text;bad'.
                        if ( !parsed )
                        { attribute[valueIndex].ContentType = "xs:string";
                            attribute[valueIndex].Value = lines[index]; }
                    }
                    catch ( System.Exception )
                    { attribute.RemoveValue(valueIndex);
                        throw; }
                    index++;
                }
                while ( index != last );
            }
        }

        public int G()
        {
            return this.v;
        }

        public void G( int value )
        {
            this.v = value;
        }

        public string k()
        {
            return this.c;
        }

        public void k( string value )
        {
            this.c = value;
        }

        public string n()
        {
            return I;
        }

        public void J( string value )
        {
            I = value;
        }

        public string H()
        {
            return this.D;
        }

        public void q( string value )
        {
            this.D = value;
        }

        public string E()
        {
            return M;
        }

        public void n( string value )
        {
            M = value;
        }

        /// <summary>
        /// Sets the same defaults as the field initializers: v is -1 and every string is empty.
        /// </summary>
        public TLh()
        {
            this.v = -1;
            this.c = "";
            I = "";
            this.D = "";
            M = "";
        }

        public override void xg()
        {
            base.xg();
        }

        /// <summary>
        /// These SpecialName wrappers call the accessors above; ig reads through X, d, P, C and y.
        /// </summary>
        [System.Runtime.CompilerServices.SpecialName]
        public int X()
        {
            TLh self = this;
            return self.G();
        }

        [System.Runtime.CompilerServices.SpecialName]
        public void C( int value )
        {
            TLh self = this;
            self.G(value);
        }

        [System.Runtime.CompilerServices.SpecialName]
        public string d()
        {
            TLh self = this;
            return self.k();
        }

        [System.Runtime.CompilerServices.SpecialName]
        public string P()
        {
            TLh self = this;
            return self.n();
        }

        [System.Runtime.CompilerServices.SpecialName]
        public void V( string value )
        {
            TLh self = this;
            self.J(value);
        }

        [System.Runtime.CompilerServices.SpecialName]
        public string C()
        {
            TLh self = this;
            return self.H();
        }

        [System.Runtime.CompilerServices.SpecialName]
        public void S( string value )
        {
            TLh self = this;
            self.q(value);
        }

        [System.Runtime.CompilerServices.SpecialName]
        public string y()
        {
            TLh self = this;
            return self.E();
        }

        [System.Runtime.CompilerServices.SpecialName]
        public void R( string value )
        {
            TLh self = this;
            self.n(value);
        }
    }
}
