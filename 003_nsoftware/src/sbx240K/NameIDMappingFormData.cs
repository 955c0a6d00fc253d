using System.Windows.Forms;
using SBXMLSAMLCore;
using SBXMLSAMLProtocol;

namespace sbx240k
{
    /// <summary>
    /// Stores form fields associated with the SAMLSP_NameIDMappingForm; used to transfer form data to/from the main form.
    /// </summary>
    public class NameIDMappingFormData : fh
    {
        /// <summary>
        /// Specifies the type of name ID to be returned in the response document.
        /// </summary>
        protected internal string format;

        /// <summary>
        /// A qualified name for the service provider returned in the response.
        /// </summary>
        protected internal string spNameQualifier;

        /// <summary>
        /// Indicates whether the AllowCreate attribute is used.
        /// </summary>
        protected internal bool useAllowCreate;

        /// <summary>
        /// Indicates whether or not the provider is allowed to create a name if no acceptable name exists.
        /// </summary>
        protected internal bool allowCreate;

        /// <summary>
        /// The name or ID as understood by the service provider.
        /// </summary>
        protected internal Anz nameId;

        /// <summary>
        /// Returns a new, empty instance, which Ad fills to make a copy.
        /// </summary>
        public override fh BU() => new NameIDMappingFormData();

        /// <summary>
        /// Resets the stored values.
        /// </summary>
        public void Reset()
        {
            // reset data
            nameId.H();
            format = "";
            spNameQualifier = "";
            // UseAllowCreate decides whether AllowCreate is emitted at all; both start off false.
            useAllowCreate = false;
            allowCreate = false;
        }

        public override void Ad(fh source)
        {
            // A source of any other type is rejected before the casts below.
            if (!(source is NameIDMappingFormData)) fo.x();

            // Copy assigned data
            nameId.Ad((source as NameIDMappingFormData).nameId);
            format = (source as NameIDMappingFormData).get_Format();
            spNameQualifier = (source as NameIDMappingFormData).get_SPNameQualifier();
            useAllowCreate = (source as NameIDMappingFormData).get_UseAllowCreate();
            allowCreate = (source as NameIDMappingFormData).get_AllowCreate();
        }

        /// <summary>
        /// Gets the NameID mapping request data using the provided instance of TElSAMLNameIDMappingRequestElement and stores the associated form fields.
        /// </summary>
        /// <param name="request">The TElSAMLNameIDMappingRequestElement instance to retrieve data from.</param>
        /// <param name="securityHandler">The security handler used to process the NameID.</param>
        public void LoadFrom(SBXMLSAMLProtocol.TElSAMLNameIDMappingRequestElement request, SBXMLSAMLCore.TElSAMLSecurityHandler securityHandler)
        {
            // The type check comes before any member is read. NameIDPolicy is read without a null
            // check.
            if (!(request is SBXMLSAMLProtocol.TElSAMLNameIDMappingRequestElement)) fo.x();

            nameId.Bp(request.NameID, securityHandler);
            format = request.NameIDPolicy.Format;
            allowCreate = request.NameIDPolicy.AllowCreate;
            // Both flags are kept, because an unused AllowCreate still has to round-trip.
            useAllowCreate = request.NameIDPolicy.UseAllowCreate;
            spNameQualifier = request.NameIDPolicy.SPNameQualifier;
        }

        /// <summary>
        /// Sets the NameID mapping request data using the provided instance of TElSAMLNameIDMappingRequestElement with the values from the associated form fields.
        /// </summary>
        /// <param name="request">The TElSAMLNameIDMappingRequestElement instance to set data within.</param>
        /// <param name="securityHandler">The security handler used to process the NameID.</param>
        public void SaveTo(SBXMLSAMLProtocol.TElSAMLNameIDMappingRequestElement request, SBXMLSAMLCore.TElSAMLSecurityHandler securityHandler)
        {
            // A new NameID element and a new policy element replace any existing ones before they
            // are filled in.
            request.NameID = new SBXMLSAMLCore.TElSAMLNameIDElement();
            nameId.BA(request.NameID, securityHandler);
            request.NameIDPolicy = new SBXMLSAMLProtocol.TElSAMLNameIDPolicyElement();
            request.NameIDPolicy.Format = format;
            request.NameIDPolicy.AllowCreate = allowCreate;
            request.NameIDPolicy.UseAllowCreate = useAllowCreate;
            request.NameIDPolicy.SPNameQualifier = spNameQualifier;
        }

        /// <summary>
        /// Gets or sets the value representing the TElSAMLNameIDMappingRequestElement.NameIDPolicy.Format property.
        /// </summary>
        public string GetFormat() => format;

        /// <summary>
        /// Gets or sets the value representing the TElSAMLNameIDMappingRequestElement.NameIDPolicy.Format property.
        /// </summary>
        public void SetFormat(string value) => format = value;

        /// <summary>
        /// Gets or sets the value representing the TElSAMLNameIDMappingRequestElement.NameID property.
        /// </summary>
        public string GetNameId() => nameId.ToString();

        /// <summary>
        /// Gets or sets the value representing the TElSAMLNameIDMappingRequestElement.NameID property.
        /// </summary>
        public void SetNameId(string value) => AGl.YI.s().b(value, nameId);

        /// <summary>
        /// Gets or sets the value representing the TElSAMLNameIDMappingRequestElement.NameIDPolicy.SPNameQualifier property.
        /// </summary>
        public string GetSPNameQualifier() => spNameQualifier;

        /// <summary>
        /// Gets or sets the value representing the TElSAMLNameIDMappingRequestElement.NameIDPolicy.SPNameQualifier property.
        /// </summary>
        public void SetSPNameQualifier(string value) => spNameQualifier = value;

        /// <summary>
        /// Gets or sets the UseAllowCreate property.
        /// </summary>
        public bool GetUseAllowCreate() => useAllowCreate;

        /// <summary>
        /// Gets or sets the UseAllowCreate property.
        /// </summary>
        public void SetUseAllowCreate(bool value) => useAllowCreate = value;

        /// <summary>
        /// Gets or sets the AllowCreate property.
        /// </summary>
        public bool GetAllowCreate() => allowCreate;

        /// <summary>
        /// Gets or sets the AllowCreate property.
        /// </summary>
        public void SetAllowCreate(bool value) => allowCreate = value;
        #region Constructors and Destructors
        /// <summary>
        /// Initializes a new instance of the NameIDMappingFormData class.
        /// </summary>
        public NameIDMappingFormData()
        {
            // nameId must exist before Reset, because Reset calls its H method.
            NameIDMappingFormData self = this;
            this.nameId = new Anz();
            self.Reset();
        }

        /// <summary>
        /// The owned nameId object is released before the base cleanup.
        /// </summary>
        public override void BV()
        {
            object nameIdObject = this.nameId;
            fo.v(ref nameIdObject);
            this.nameId = (Anz)nameIdObject;
            base.BV();
        }
        #endregion
        #region Property wrappers
        /// <summary>
        /// Gets or sets the value representing the TElSAMLNameIDMappingRequestElement.NameIDPolicy.Format property.
        /// </summary>
        [System.Runtime.CompilerServices.SpecialName]
        public string get_Format()
        {
            NameIDMappingFormData self = this;
            return self.GetFormat();
        }

        /// <summary>
        /// Gets or sets the value representing the TElSAMLNameIDMappingRequestElement.NameIDPolicy.SPNameQualifier property.
        /// </summary>
        [System.Runtime.CompilerServices.SpecialName]
        public string get_SPNameQualifier()
        {
            NameIDMappingFormData self = this;
            return self.GetSPNameQualifier();
        }

        /// <summary>
        /// Gets or sets the UseAllowCreate property.
        /// </summary>
        [System.Runtime.CompilerServices.SpecialName]
        public bool get_UseAllowCreate()
        {
            NameIDMappingFormData self = this;
            return self.GetUseAllowCreate();
        }

        /// <summary>
        /// Gets or sets the AllowCreate property.
        /// </summary>
        [System.Runtime.CompilerServices.SpecialName]
        public bool get_AllowCreate()
        {
            NameIDMappingFormData self = this;
            return self.GetAllowCreate();
        }
        #endregion
    }
}
