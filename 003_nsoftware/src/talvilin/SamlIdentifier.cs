/*
 * Represents one SAML identifier (a name ID, issuer, base ID or encrypted ID) as six string fields
 * and converts it to and from the SBXMLSAMLCore element classes. LoadFrom attaches the given
 * security handler to an encrypted ID, calls Decrypt and reads the inner identifier; SaveTo writes
 * the fields into an element of the matching kind. ToString produces Key=value text joined by
 * semicolons, and ExtractProperty reads a single key back from such text. Compose builds that text
 * from loose values through a temporary instance, while IsEqualTo and IsEmpty compare or test all
 * six fields.
 */
namespace talvilin
{
    /// <summary>
    /// OT subclass; the constructor calls Reset, so every field starts from the Ol.h() result.
    /// </summary>
    public class SamlIdentifier : OT
    {
        protected internal string format;
        protected internal string spNameQualifier;
        protected internal string spProvidedID;
        protected internal string value;
        protected internal string nameQualifier;
        /// <summary>
        /// Local name of the XML element LoadFrom was given, taken before any decryption.
        /// </summary>
        protected internal string idType;

        /// <summary>
        /// Factory override that returns a new, reset SamlIdentifier.
        /// </summary>
        public override OT aQ() => new SamlIdentifier();
        
        /// <summary>
        /// Every field gets the result of Ol.h(). LoadFrom calls this first, so fields the element
        /// lacks do not keep values from an earlier load.
        /// </summary>
        public void Reset()
        {
            this.value = Ol.h();
            this.nameQualifier = Ol.h();
            this.spNameQualifier = Ol.h();
            this.format = Ol.h();
            this.spProvidedID = Ol.h();
            this.idType = Ol.h();
        }

        /// <summary>
        /// Copies all six fields from source via its accessors; Ol.x() is called first when source
        /// is of another type.
        /// </summary>
        public override void Dv(OT source)
        {
            if (!(source is SamlIdentifier))
            {
                Ol.x();
            }
            this.format = (source as SamlIdentifier).Format();
            this.spNameQualifier = (source as SamlIdentifier).SPNameQualifier();
            this.spProvidedID = (source as SamlIdentifier).SPProvidedID();
            this.value = (source as SamlIdentifier).Value();
            this.nameQualifier = (source as SamlIdentifier).NameQualifier();
            this.idType = (source as SamlIdentifier).IDType();
        }

        public void LoadFrom(SBXMLSAMLCore.TElSAMLID id, SBXMLSAMLCore.TElSAMLSecurityHandler handler)
        {
            SamlIdentifier self = this;
            if (!(id is SBXMLSAMLCore.TElSAMLID))
            {
                Ol.x();
            }
            self.Reset();
            // Read from the outer element, so an encrypted ID records the encrypted element's
            // local name, not that of the identifier inside it.
            this.idType = id.XMLElement.LocalName;
            if (id is SBXMLSAMLCore.TElSAMLEncryptedIDElement)
            {
                (id as SBXMLSAMLCore.TElSAMLEncryptedIDElement).EncryptedElement.Handler = handler;
                (id as SBXMLSAMLCore.TElSAMLEncryptedIDElement).Decrypt();
                // From here on id is the decrypted inner identifier, and its type decides the
                // branch below.
                id = (id as SBXMLSAMLCore.TElSAMLEncryptedIDElement).ID;
            }
            // A base ID supplies only the two qualifiers; value, format and SP-provided ID stay as
            // Reset left them.
            if (id is SBXMLSAMLCore.TElSAMLBaseIDElement)
            {
                this.nameQualifier = (id as SBXMLSAMLCore.TElSAMLBaseIDElement).NameQualifier;
                this.spNameQualifier = (id as SBXMLSAMLCore.TElSAMLBaseIDElement).SPNameQualifier;
            }
            else if (!(id is SBXMLSAMLCore.TElSAMLNameIDElement) ? id is SBXMLSAMLCore.TElSAMLIssuerElement : true)
            {
                // Name ID and issuer elements supply all five properties other than idType.
                this.value = (id as SBXMLSAMLCore.TElSAMLNameIDElement).Value;
                this.nameQualifier = (id as SBXMLSAMLCore.TElSAMLNameIDElement).NameQualifier;
                this.spNameQualifier = (id as SBXMLSAMLCore.TElSAMLNameIDElement).SPNameQualifier;
                this.format = (id as SBXMLSAMLCore.TElSAMLNameIDElement).Format;
                this.spProvidedID = (id as SBXMLSAMLCore.TElSAMLNameIDElement).SPProvidedID;
            }
            else
            {
                // Any other identifier kind reaches Ol.x().
                Ol.x();
            }
        }

        /// <summary>
        /// Writes the fields into id using the same three-way split as LoadFrom. idType is not
        /// written, and no encryption happens here.
        /// </summary>
        public void SaveTo(SBXMLSAMLCore.TElSAMLID id, SBXMLSAMLCore.TElSAMLSecurityHandler handler)
        {
            if (id is SBXMLSAMLCore.TElSAMLBaseIDElement)
            {
                (id as SBXMLSAMLCore.TElSAMLBaseIDElement).NameQualifier = this.nameQualifier;
                (id as SBXMLSAMLCore.TElSAMLBaseIDElement).SPNameQualifier = this.spNameQualifier;
            }
            else if (!(id is SBXMLSAMLCore.TElSAMLNameIDElement) ? id is SBXMLSAMLCore.TElSAMLIssuerElement : true)
            {
                (id as SBXMLSAMLCore.TElSAMLNameIDElement).Value = this.value;
                (id as SBXMLSAMLCore.TElSAMLNameIDElement).NameQualifier = this.nameQualifier;
                (id as SBXMLSAMLCore.TElSAMLNameIDElement).SPNameQualifier = this.spNameQualifier;
                (id as SBXMLSAMLCore.TElSAMLNameIDElement).Format = this.format;
                (id as SBXMLSAMLCore.TElSAMLNameIDElement).SPProvidedID = this.spProvidedID;
            }
            else
            {
                // Other identifier kinds reach Ol.x() with no field written.
                Ol.x();
            }
        }

        /// <summary>
        /// Appends Key=value; for each field whose Ol.h check is false, in the order Value,
        /// NameQualifier, SPNameQualifier, Format, SPProvidedID, IDType. For example, value u1 and
        /// format f give Value=u1;Format=f; before the ending check below.
        /// </summary>
        public override string ToString()
        {
            string str = Ol.h();
            if (!Ol.h(this.value))
            {
                str = str + "Value=" + this.value + ";";
            }
            if (!Ol.h(this.nameQualifier))
            {
                str = str + "NameQualifier=" + this.nameQualifier + ";";
            }
            if (!Ol.h(this.spNameQualifier))
            {
                str = str + "SPNameQualifier=" + this.spNameQualifier + ";";
            }
            if (!Ol.h(this.format))
            {
                str = str + "Format=" + this.format + ";";
            }
            if (!Ol.h(this.spProvidedID))
            {
                str = str + "SPProvidedID=" + this.spProvidedID + ";";
            }
            if (!Ol.h(this.idType))
            {
                str = str + "IDType=" + this.idType + ";";
            }
            // Only when the text ends in ';' is it passed to Ol.h with start Ol.K() and a length
            // one less than its own.
            if (SBStrUtils.__Global.StringEndsWith(str, ";"))
            {
                string s = str;
                int startIndex = Ol.K();
                string s2 = str;
                int length;
                if (s2 != null)
                {
                    length = s2.Length;
                }
                else
                {
                    length = 0;
                }
                str = Ol.h(s, startIndex, length - 1);
            }
            return str;
        }

        /// <summary>
        /// Returns false for anything that is not a SamlIdentifier, null included. Otherwise all
        /// six fields must match under StringEquals, idType included, so identifiers loaded from
        /// differently named elements compare unequal even when their values agree.
        /// </summary>
        public bool IsEqualTo(object other)
        {
            bool flag = false;
            if (!(other is SamlIdentifier))
            {
                return flag;
            }
            return SBStrUtils.__Global.StringEquals(this.value, (other as SamlIdentifier).Value()) && SBStrUtils.__Global.StringEquals(this.nameQualifier, (other as SamlIdentifier).nameQualifier) && SBStrUtils.__Global.StringEquals(this.spNameQualifier, (other as SamlIdentifier).SPNameQualifier()) && SBStrUtils.__Global.StringEquals(this.format, (other as SamlIdentifier).Format()) && SBStrUtils.__Global.StringEquals(this.spProvidedID, (other as SamlIdentifier).SPProvidedID()) && SBStrUtils.__Global.StringEquals(this.idType, (other as SamlIdentifier).IDType());
        }      
        
        /// <summary>
        /// The Get/Set pairs give direct field access with no checks.
        /// </summary>
        public string GetFormat() => 
            this.format;

        public void SetFormat(string newValue)
        {
            this.format = newValue;
        }

        public string GetSPNameQualifier() => 
            this.spNameQualifier;

        public void SetSPNameQualifier(string newValue)
        {
            this.spNameQualifier = newValue;
        }

        public string GetSPProvidedID() => 
            this.spProvidedID;

        public void SetSPProvidedID(string newValue)
        {
            this.spProvidedID = newValue;
        }

        public string GetValue() => 
            this.value;

        public void SetValue(string newValue)
        {
            this.value = newValue;
        }

        public string GetNameQualifier() => 
            this.nameQualifier;

        public void SetNameQualifier(string newValue)
        {
            this.nameQualifier = newValue;
        }

        public string GetIDType() => 
            this.idType;

        public void SetIDType(string newValue)
        {
            this.idType = newValue;
        }

        /// <summary>
        /// Reset at construction gives every field the Ol.h() value.
        /// </summary>
        public SamlIdentifier()
        {
            SamlIdentifier self = this;
            self.Reset();
        }

        /// <summary>
        /// Only calls base.av().
        /// </summary>
        public override void av()
        {
            base.av();
        }

        /// <summary>
        /// True only when the Ol.h check holds for all six fields. ToString uses the same check to
        /// skip a field, so an empty identifier yields text with no Key=value parts.
        /// </summary>
        public bool IsEmpty() => 
            Ol.h(this.value) && Ol.h(this.nameQualifier) && Ol.h(this.spNameQualifier) && Ol.h(this.format) && Ol.h(this.spProvidedID) && Ol.h(this.idType);

        /// <summary>
        /// Builds the ToString text for the given values without a caller-owned object. The
        /// temporary identifier goes to Ol.f in the finally block, after the return value has been
        /// computed or when a setter or ToString throws.
        /// </summary>
        public static string Compose(string value, string idType, string format, string nameQualifier, string spNameQualifier, string spProvidedID)
        {
            SamlIdentifier identifier = new SamlIdentifier();
            try
            {
                identifier.Value(value);
                identifier.IDType(idType);
                identifier.Format(format);
                identifier.NameQualifier(nameQualifier);
                identifier.SPNameQualifier(spNameQualifier);
                identifier.SPProvidedID(spProvidedID);
                return identifier.ToString();
            }
            finally
            {
                object c2 = identifier;
                Ol.f(ref c2);
                identifier = (SamlIdentifier) c2;
            }
        }

        /// <summary>
        /// Looks up name, ignoring case, in text of the form ToString produces. An unknown name
        /// throws Os; a key that is not found gives the Ol.h() result.
        /// </summary>
        public static string ExtractProperty(string value, string name)
        {
            string result = Ol.h();
            if (!SBStrUtils.__Global.StringEqualsIgnoreCase(name, "Format") && !SBStrUtils.__Global.StringEqualsIgnoreCase(name, "NameQualifier") && !SBStrUtils.__Global.StringEqualsIgnoreCase(name, "IDType") && !SBStrUtils.__Global.StringEqualsIgnoreCase(name, "SPNameQualifier") && !SBStrUtils.__Global.StringEqualsIgnoreCase(name, "SPProvidedID") && !SBStrUtils.__Global.StringEqualsIgnoreCase(name, "Value"))
            {
                throw new Os(1048580, "Invalid property name");
            }
            // value is broken into segments by Ol.K with ';'; when that yields no segments, the
            // Ol.h() result is returned at once.
            string[] arr = Ol.K(value, ';', true);
            int length;
            if (arr != null)
            {
                length = arr.Length;
            }
            else
            {
                length = 0;
            }
            if (length == 0)
            {
                return result;
            }
            int count = (arr != null ? arr.Length : 0) - 1;
            int index = 0;
            if (index <= count)
            {
                count++;
                do
                {
                    {
                        // Each segment is divided at '=' by Ol.K; fewer than two parts means the
                        // segment has no key.
                        string[] arr2 = Ol.K(arr[index], '=', true);
                        int length2;
                        if (arr2 != null)
                        {
                            length2 = arr2.Length;
                        }
                        else
                        {
                            length2 = 0;
                        }
                        // A segment without a key=value pair is treated as a
                        // bare value. It is returned only when "Value" is asked for, so in
                        // "abc;Format=f" the value is "abc".
                        if (length2 < 2)
                        {
                            if (SBStrUtils.__Global.StringEqualsIgnoreCase(name, "Value"))
                            {
                                result = arr[index];
                                return result;
                            }
                        }
                        else if (SBStrUtils.__Global.StringEqualsIgnoreCase(name, arr2[0]))
                        {
                            // Returns the text after the first '=', so an '=' inside a value
                            // survives: in Format=a=b the first '=' is at index 6, and the result
                            // is a=b.
                            result = arr[index].Substring(arr[index].IndexOf('=') + 1);
                            return result;
                        }
                        // The first match wins; later segments with the same key are never
                        // examined.
                        index++;
                    }
                }
                while (index != count);
            }
            return result;
        }

        /// <summary>
        /// In each accessor pair, the parameterless form returns the field through its Get method
        /// and the one-argument form sets it; Compose uses the setters.
        /// </summary>
        public string Format()
        {
            SamlIdentifier self = this;
            return self.GetFormat();
        }

        public void Format(string newValue)
        {
            SamlIdentifier self = this;
            self.SetFormat(newValue);
        }

        public string SPNameQualifier()
        {
            SamlIdentifier self = this;
            return self.GetSPNameQualifier();
        }

        public void SPNameQualifier(string newValue)
        {
            SamlIdentifier self = this;
            self.SetSPNameQualifier(newValue);
        }

        public string SPProvidedID()
        {
            SamlIdentifier self = this;
            return self.GetSPProvidedID();
        }

        public void SPProvidedID(string newValue)
        {
            SamlIdentifier self = this;
            self.SetSPProvidedID(newValue);
        }

        public string Value()
        {
            SamlIdentifier self = this;
            return self.GetValue();
        }

        public void Value(string newValue)
        {
            SamlIdentifier self = this;
            self.SetValue(newValue);
        }

        public string NameQualifier()
        {
            SamlIdentifier self = this;
            return self.GetNameQualifier();
        }

        public void NameQualifier(string newValue)
        {
            SamlIdentifier self = this;
            self.SetNameQualifier(newValue);
        }

        public string IDType()
        {
            SamlIdentifier self = this;
            return self.GetIDType();
        }

        public void IDType(string newValue)
        {
            SamlIdentifier self = this;
            self.SetIDType(newValue);
        }
    }
}
