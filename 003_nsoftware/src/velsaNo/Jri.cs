/*
 * Holds one SAML IDP entry as three strings (provider ID, location and name), which ReadFrom and
 * StoreTo copy one to one from and to the library's IDP entry element.
 */
namespace velsaNo
{
    /// <summary>
    /// Holds a SAML IDP entry.
    /// </summary>
    public class Jri : aw
    {
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Security", "CA2214:DoNotCallOverridableMethodsInConstructors")]
        public Jri() : base()
        {
            // There is no Clear method; these empty strings are the only starting values.
            this.providerID = "";
            this.location = "";
            this.name = "";
        }
        protected internal string providerID;
        protected internal string location;
        protected internal string name;
        public override aw xV() { return new Jri(); }
        public override void ES(aw source)
        {
            if (!(source is Jri))
                aT.c();

            // ES reads the source through its public wrappers, and all three fields take the
            // source's values.
            this.providerID = ((Jri)source).ProviderID();
            this.location = ((Jri)source).Loc();
            this.name = ((Jri)source).Name();
        }
        public void ReadFrom(SBXMLSAMLProtocol.TElSAMLIDPEntryElement source)
        {
            if (!(source is SBXMLSAMLProtocol.TElSAMLIDPEntryElement))
                aT.c();

            this.providerID = source.ProviderID;
            this.location = source.Loc;
            this.name = source.Name;
        }
        public void StoreTo(SBXMLSAMLProtocol.TElSAMLIDPEntryElement entry)
        {
            // Writes into the entry passed in rather than creating a new one; whatever else the
            // entry holds stays as it was.
            entry.ProviderID = this.providerID;
            entry.Loc = this.location;
            entry.Name = this.name;
        }
        public override void xC()
        {
            base.xC();
        }
        public string GetProviderID()
        {
            return providerID;
        }
        public void SetProviderID(string value)
        {
            this.providerID = value;
        }
        public string GetLoc()
        {
            return location;
        }
        public void SetLoc(string value)
        {
            this.location = value;
        }
        public string GetName()
        {
            return name;
        }
        public void SetName(string value)
        {
            this.name = value;
        }
        /// <summary>
        /// Each pair of wrappers forwards to the Get or Set method of the same name.
        /// </summary>
        [System.Runtime.CompilerServices.SpecialName] public string ProviderID() { var d = this; return d.GetProviderID(); }
        [System.Runtime.CompilerServices.SpecialName] public void ProviderID(string value) { var d = this; d.SetProviderID(value); }
        [System.Runtime.CompilerServices.SpecialName] public string Loc() { var d = this; return d.GetLoc(); }
        [System.Runtime.CompilerServices.SpecialName] public void Loc(string value) { var d = this; d.SetLoc(value); }
        [System.Runtime.CompilerServices.SpecialName] public string Name() { var d = this; return d.GetName(); }
        [System.Runtime.CompilerServices.SpecialName] public void Name(string value) { var d = this; d.SetName(value); }
    }
}
