/*
 * Holds the fields of a SAML name ID mapping request: the name identifier as a JrN, and the name
 * ID policy as a format, an SP name qualifier and two flags. ReadFrom fills them from a request
 * element and passes the security handler on to the JrN. StoreTo replaces the request's NameID and
 * NameIDPolicy with new elements built from the same fields. ES copies another JrV, and Clear
 * resets everything to empty or false.
 */
namespace velsaNo
{
    /// <summary>
    /// Holds the SAML NameID mapping request statement.
    /// </summary>
    public class JrV : aw
    {
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Security", "CA2214:DoNotCallOverridableMethodsInConstructors")]
        public JrV() : base()
        {
            // Created before Clear, because Clear calls nameID.f().
            this.nameID = new JrN();
            this.Clear();
        }
        protected internal string nameIDFormat = new string((char)0, 0);
        protected internal string spNameQualifier = new string((char)0, 0);
        protected internal bool useAllowCreate = false;
        protected internal bool allowCreate = false;
        protected internal JrN nameID;
        public override aw xV() { return new JrV(); }
        public void Clear()
        {
            nameID.f();
            nameIDFormat = "";
            spNameQualifier = "";
            useAllowCreate = false;
            allowCreate = false;
        }
        public override void ES(aw source)
        {
            if (!(source is JrV))
                aT.c();

            // The source's name identifier is copied into this object's own JrN, which is never
            // swapped for the source's instance.
            nameID.ES(((JrV)source).nameID);
            this.nameIDFormat = ((JrV)source).NameIDFormat();
            this.spNameQualifier = ((JrV)source).SPNameQualifier();
            this.useAllowCreate = ((JrV)source).UseAllowCreate();
            this.allowCreate = ((JrV)source).AllowCreate();
        }
        public void ReadFrom(SBXMLSAMLProtocol.TElSAMLNameIDMappingRequestElement request, SBXMLSAMLCore.TElSAMLSecurityHandler handler)
        {
            if (!(request is SBXMLSAMLProtocol.TElSAMLNameIDMappingRequestElement))
                aT.c();
            // Clear is not called, but every field is overwritten below. request.NameIDPolicy is
            // expected to be present, since all four policy values are read from it.
            nameID.K(request.NameID, handler);

            this.nameIDFormat = request.NameIDPolicy.Format;
            this.allowCreate = request.NameIDPolicy.AllowCreate;
            this.useAllowCreate = request.NameIDPolicy.UseAllowCreate;
            this.spNameQualifier = request.NameIDPolicy.SPNameQualifier;
        }
        public void StoreTo(SBXMLSAMLProtocol.TElSAMLNameIDMappingRequestElement request, SBXMLSAMLCore.TElSAMLSecurityHandler handler)
        {
            // Any existing NameID and NameIDPolicy children are replaced rather than merged.
            request.NameID = new SBXMLSAMLCore.TElSAMLNameIDElement();
            nameID.q(request.NameID, handler);

            request.NameIDPolicy = new SBXMLSAMLProtocol.TElSAMLNameIDPolicyElement();
            request.NameIDPolicy.Format = this.nameIDFormat;
            request.NameIDPolicy.AllowCreate = this.allowCreate;
            request.NameIDPolicy.UseAllowCreate = this.useAllowCreate;
            request.NameIDPolicy.SPNameQualifier = this.spNameQualifier;
        }
        public string GetNameIDFormat()
        {
            return nameIDFormat;
        }
        public void SetNameIDFormat(string value)
        {
            this.nameIDFormat = value;
        }
        public string GetNameID()
        {
            return nameID.ToString();
        }
        public void SetNameID(string value)
        {
            // Passes the text and the held JrN to JMM.HG.L().U without reassigning the field.
            JMM.HG.L().U(value, nameID);
        }
        public string GetSPNameQualifier()
        {
            return spNameQualifier;
        }
        public void SetSPNameQualifier(string value)
        {
            this.spNameQualifier = value;
        }
        public bool GetUseAllowCreate()
        {
            return useAllowCreate;
        }
        public void SetUseAllowCreate(bool value)
        {
            this.useAllowCreate = value;
        }
        public bool GetAllowCreate()
        {
            return allowCreate;
        }
        public void SetAllowCreate(bool value)
        {
            this.allowCreate = value;
        }
        public override void xC()
        {
            // nameID goes by reference through aT.j and is cast back to JrN before base.xC runs.
            object temp = nameID;
            aT.j(ref temp);
            nameID = (JrN)temp;

            base.xC();
        }
        [System.Runtime.CompilerServices.SpecialName] public string NameIDFormat() { var d = this; return d.GetNameIDFormat(); }
        [System.Runtime.CompilerServices.SpecialName] public string SPNameQualifier() { var d = this; return d.GetSPNameQualifier(); }
        [System.Runtime.CompilerServices.SpecialName] public bool UseAllowCreate() { var d = this; return d.GetUseAllowCreate(); }
        [System.Runtime.CompilerServices.SpecialName] public bool AllowCreate() { var d = this; return d.GetAllowCreate(); }
    }
}
