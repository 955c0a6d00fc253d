using System.Windows.Forms;

namespace sbx240k
{
    /// <summary>
    /// Stores form fields associated with the SAMLIDP_SSOProfileForm; used to transfer form data to/from the main form.
    /// </summary>
    public class SSOProfileFormData : fh
    {
        /// <summary>
        /// Represents a specific provider; the unique SAML name of the provider.
        /// </summary>
        protected internal string providerId;

        /// <summary>
        /// The location of the provider's endpoint.
        /// </summary>
        protected internal string location;

        /// <summary>
        /// A human-readable name for the identity provider.
        /// </summary>
        protected internal string name;

        /// <summary>
        /// Returns a new, empty instance, which Ad fills to make a copy.
        /// </summary>
        public override fh BU() => new SSOProfileFormData();

        /// <summary>
        /// Copies the provider ID, location and name from another instance of the same type.
        /// </summary>
        public override void Ad(fh source)
        {
            // A source of any other type is rejected before the casts below.
            if (!(source is SSOProfileFormData)) fo.x();

            // Copy assigned data
            providerId = (source as SSOProfileFormData).get_ProviderId();
            location = (source as SSOProfileFormData).get_Location();
            name = (source as SSOProfileFormData).get_Name();
        }

        /// <summary>
        /// Gets the IDP entry data using the provided instance of TElSAMLIDPEntryElement and stores the associated form fields.
        /// </summary>
        /// <param name="entry">The TElSAMLIDPEntryElement instance to retrieve form data from.</param>
        public void LoadFrom(SBXMLSAMLProtocol.TElSAMLIDPEntryElement entry)
        {
            // The type check comes before the entry's properties are read.
            if (!(entry is SBXMLSAMLProtocol.TElSAMLIDPEntryElement)) fo.x();

            providerId = entry.ProviderID;
            location = entry.Loc;
            name = entry.Name;
        }

        /// <summary>
        /// Sets the IDP entry data using the provided instance of TElSAMLIDPEntryElement with the values from the associated form fields.
        /// </summary>
        /// <param name="entry">The TElSAMLIDPEntryElement instance to set data within.</param>
        public void SaveTo(SBXMLSAMLProtocol.TElSAMLIDPEntryElement entry)
        {
            // All three values are written as they are, including empty strings; no element is
            // created here.
            entry.ProviderID = providerId;
            entry.Loc = location;
            entry.Name = name;
        }

        /// <summary>
        /// Gets or sets the value representing the TElSAMLIDPEntryElement.ProviderID property.
        /// </summary>
        public string GetProviderId() => providerId;

        /// <summary>
        /// Gets or sets the value representing the TElSAMLIDPEntryElement.ProviderID property.
        /// </summary>
        public void SetProviderId(string value) => providerId = value;

        /// <summary>
        /// Gets or sets the value representing the TElSAMLIDPEntryElement.Loc property.
        /// </summary>
        public string GetLocation() => location;

        /// <summary>
        /// Gets or sets the value representing the TElSAMLIDPEntryElement.Loc property.
        /// </summary>
        public void SetLocation(string value) => location = value;

        /// <summary>
        /// Gets or sets the value representing the TElSAMLIDPEntryElement.Name property.
        /// </summary>
        public string GetName() => name;

        /// <summary>
        /// Gets or sets the value representing the TElSAMLIDPEntryElement.Name property.
        /// </summary>
        public void SetName(string value) => name = value;
        #region Constructors and Destructors
        /// <summary>
        /// Initializes a new instance of the SSOProfileFormData class.
        /// </summary>
        public SSOProfileFormData()
        {
            // There is no Reset here, so the constructor sets the empty defaults directly.
            providerId = "";
            location = "";
            name = "";
        }

        /// <summary>
        /// This class owns no objects, so only the base cleanup runs.
        /// </summary>
        public override void BV()
        {
            base.BV();
        }
        #endregion
        #region Property wrappers
        /// <summary>
        /// Gets or sets the value representing the TElSAMLIDPEntryElement.ProviderID property.
        /// </summary>
        [System.Runtime.CompilerServices.SpecialName]
        public string get_ProviderId()
        {
            SSOProfileFormData self = this;
            return self.GetProviderId();
        }

        /// <summary>
        /// Gets or sets the value representing the TElSAMLIDPEntryElement.ProviderID property.
        /// </summary>
        [System.Runtime.CompilerServices.SpecialName]
        public void set_ProviderId(string value)
        {
            SSOProfileFormData self = this;
            self.SetProviderId(value);
        }

        /// <summary>
        /// Gets or sets the value representing the TElSAMLIDPEntryElement.Loc property.
        /// </summary>
        [System.Runtime.CompilerServices.SpecialName]
        public string get_Location()
        {
            SSOProfileFormData self = this;
            return self.GetLocation();
        }

        /// <summary>
        /// Gets or sets the value representing the TElSAMLIDPEntryElement.Loc property.
        /// </summary>
        [System.Runtime.CompilerServices.SpecialName]
        public void set_Location(string value)
        {
            SSOProfileFormData self = this;
            self.SetLocation(value);
        }

        /// <summary>
        /// Gets or sets the value representing the TElSAMLIDPEntryElement.Name property.
        /// </summary>
        [System.Runtime.CompilerServices.SpecialName]
        public string get_Name()
        {
            SSOProfileFormData self = this;
            return self.GetName();
        }

        /// <summary>
        /// Gets or sets the value representing the TElSAMLIDPEntryElement.Name property.
        /// </summary>
        [System.Runtime.CompilerServices.SpecialName]
        public void set_Name(string value)
        {
            SSOProfileFormData self = this;
            self.SetName(value);
        }
        #endregion
    }
}
