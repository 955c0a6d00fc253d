using System.Windows.Forms;
using SBXMLSAMLCore;

namespace sbx240k
{
    /// <summary>
    /// Stores form fields associated with the SAMLIDP_SSOSubjectDataForm; used to transfer form data to/from the main form.
    /// </summary>
    public class SSOSubjectDataFormData : fh
    {
        /// <summary>
        /// Specifies a time instant at which the assertion has expired.
        /// </summary>
        protected internal string notOnOrAfter;

        /// <summary>
        /// ID of the SAML-defined request message that resulted in this response.
        /// </summary>
        protected internal string inResponseTo;

        /// <summary>
        /// Specifies a lower bound for the validity of the assertion.
        /// </summary>
        protected internal string notBefore;

        /// <summary>
        /// The URL to which the assertion is to be delivered.
        /// </summary>
        protected internal string recipient;

        /// <summary>
        /// The method by which subject data is to be confirmed. This asserts that the subject of the assertion is the party that presented the assertion.
        /// </summary>
        protected internal string method;

        /// <summary>
        /// The XML type of the subject data.
        /// </summary>
        protected internal string dataType;

        /// <summary>
        /// The network address from which the presenter of the assertion is expected to present the assertion.
        /// </summary>
        protected internal string address;

        /// <summary>
        /// The unique identifier of the subject.
        /// </summary>
        protected internal Anz nameId;

        /// <summary>
        /// Returns a new, empty instance, which Ad fills to make a copy.
        /// </summary>
        public override fh BU() => new SSOSubjectDataFormData();

        public override void Ad(fh source)
        {
            // A source of any other type is rejected before the casts below.
            if (!(source is SSOSubjectDataFormData)) fo.x();

            // Copy assigned data
            nameId.Ad((source as SSOSubjectDataFormData).nameId);
            notOnOrAfter = (source as SSOSubjectDataFormData).get_NotOnOrAfter();
            inResponseTo = (source as SSOSubjectDataFormData).get_InResponseTo();
            notBefore = (source as SSOSubjectDataFormData).get_NotBefore();
            recipient = (source as SSOSubjectDataFormData).get_Recipient();
            method = (source as SSOSubjectDataFormData).get_Method();
            dataType = (source as SSOSubjectDataFormData).get_DataType();
            address = (source as SSOSubjectDataFormData).get_Address();
        }

        /// <summary>
        /// Gets the subject confirmation data using the provided instance of TElSAMLSubjectConfirmationElement and stores the associated form fields.
        /// </summary>
        /// <param name="confirmation">The TElSAMLSubjectConfirmationElement instance to retrieve form data from.</param>
        /// <param name="securityHandler">The security handler used to process the subject ID.</param>
        public void LoadFrom(SBXMLSAMLCore.TElSAMLSubjectConfirmationElement confirmation, SBXMLSAMLCore.TElSAMLSecurityHandler securityHandler)
        {
            // The type check comes before the confirmation is read. SubjectConfirmationData is
            // read only when present.
            if (!(confirmation is SBXMLSAMLCore.TElSAMLSubjectConfirmationElement)) fo.x();

            method = confirmation._Method;
            // nameId is loaded only when the confirmation carries an ID; otherwise it keeps its
            // previous contents.
            if (confirmation.ID != null) this.nameId.Bp(confirmation.ID, securityHandler);
            if (confirmation.SubjectConfirmationData == null) return;
            recipient = confirmation.SubjectConfirmationData.Recipient;
            inResponseTo = confirmation.SubjectConfirmationData.InResponseTo;
            dataType = confirmation.SubjectConfirmationData.AType;
            address = confirmation.SubjectConfirmationData.Address;
            // The date values are turned into strings for the text fields; SaveTo turns them back
            // with fo.R.
            notBefore = fo.T(confirmation.SubjectConfirmationData.NotBefore);
            notOnOrAfter = fo.T(confirmation.SubjectConfirmationData.NotOnOrAfter);
        }

        /// <summary>
        /// Sets the subject confirmation data using the provided instance of TElSAMLSubjectConfirmationElement with the values from the associated form fields.
        /// </summary>
        /// <param name="confirmation">The TElSAMLSubjectConfirmationElement instance to set data within.</param>
        /// <param name="securityHandler">The security handler used to process the subject ID.</param>
        public void SaveTo(SBXMLSAMLCore.TElSAMLSubjectConfirmationElement confirmation, SBXMLSAMLCore.TElSAMLSecurityHandler securityHandler)
        {
            // Clear runs first, so no element from an earlier save survives the rebuild.
            confirmation.Clear();

            string methodValue = method;
            int methodLength;
            if (methodValue != null)
                methodLength = methodValue.Length;
            else
            {
                methodLength = 0;
            }
            // A method is required. An empty or null method throws, and nothing after this is
            // written.
            if (methodLength > 0) confirmation._Method = method;
            else throw new fI(1048580, "Invalid value : SubjectConfirmation.Method");

            // The ID is written only when nameId.D() is false.
            if (!this.nameId.D())
            {
                // The element type is chosen from which nameId parts are empty: only a particular
                // combination gets a base ID, and every other case gets a NameID element.
                if (!fo.H(this.nameId.K()) && !fo.H(this.nameId.y()) && fo.H(this.nameId.J()) && fo.H(this.nameId.P()) && fo.H(this.nameId.b()) && fo.H(this.nameId.O())) confirmation.ID = new TElSAMLBaseIDElement();
                else confirmation.ID = new TElSAMLNameIDElement();
                // BA fills whichever element was just created.
                this.nameId.BA(confirmation.ID, securityHandler);
            }
            // The data element is created only if at least one of its fields is non-empty; the
            // non-short-circuit | makes every test run.
            if (!fo.H(recipient) | !fo.H(inResponseTo) | !fo.H(dataType) | !fo.H(address) | !fo.H(notBefore) | !fo.H(notOnOrAfter))
            {
                confirmation.SubjectConfirmationData = new TElSAMLSubjectConfirmationDataElement();
                confirmation.SubjectConfirmationData.Recipient = recipient;
                confirmation.SubjectConfirmationData.InResponseTo = inResponseTo;
                confirmation.SubjectConfirmationData.AType = dataType;
                confirmation.SubjectConfirmationData.Address = address;
                string notBeforeValue = notBefore;
                int notBeforeLength;
                if (notBeforeValue != null)
                    notBeforeLength = notBeforeValue.Length;
                else
                {
                    notBeforeLength = 0;
                }
                // An empty date string is skipped instead of being parsed, so the property keeps
                // its default.
                if (notBeforeLength > 0) confirmation.SubjectConfirmationData.NotBefore = fo.R(notBefore);
                string notOnOrAfterValue = notOnOrAfter;
                int notOnOrAfterLength;
                if (notOnOrAfterValue != null)
                    notOnOrAfterLength = notOnOrAfterValue.Length;
                else
                {
                    notOnOrAfterLength = 0;
                }
                if (notOnOrAfterLength > 0) confirmation.SubjectConfirmationData.NotOnOrAfter = fo.R(notOnOrAfter);
            }
        }

        /// <summary>
        /// Gets or sets the value representing the TElSAMLSubjectConfirmationElement.ID property.
        /// </summary>
        public string GetNameId() => this.nameId.ToString();

        /// <summary>
        /// Gets or sets the value representing the TElSAMLSubjectConfirmationElement.ID property.
        /// </summary>
        public void SetNameId(string value) => AGl.YI.s().b(value, this.nameId);

        /// <summary>
        /// Gets or sets the value representing the TElSAMLSubjectConfirmationDataElement.NotOnOrAfter property.
        /// </summary>
        public string GetNotOnOrAfter() => notOnOrAfter;

        /// <summary>
        /// Gets or sets the value representing the TElSAMLSubjectConfirmationDataElement.NotOnOrAfter property.
        /// </summary>
        public void SetNotOnOrAfter(string value) => notOnOrAfter = value;

        /// <summary>
        /// Gets or sets the value representing the TElSAMLSubjectConfirmationDataElement.InResponseTo property.
        /// </summary>
        public string GetInResponseTo() => inResponseTo;

        /// <summary>
        /// Gets or sets the value representing the TElSAMLSubjectConfirmationDataElement.InResponseTo property.
        /// </summary>
        public void SetInResponseTo(string value) => inResponseTo = value;

        /// <summary>
        /// Gets or sets the value representing the TElSAMLSubjectConfirmationDataElement.NotBefore property.
        /// </summary>
        public string GetNotBefore() => notBefore;

        /// <summary>
        /// Gets or sets the value representing the TElSAMLSubjectConfirmationDataElement.NotBefore property.
        /// </summary>
        public void SetNotBefore(string value) => notBefore = value;

        /// <summary>
        /// Gets or sets the value representing the TElSAMLSubjectConfirmationDataElement.Recipient property.
        /// </summary>
        public string GetRecipient() => recipient;

        /// <summary>
        /// Gets or sets the value representing the TElSAMLSubjectConfirmationDataElement.Recipient property.
        /// </summary>
        public void SetRecipient(string value) => recipient = value;

        /// <summary>
        /// Gets or sets the value representing the TElSAMLSubjectConfirmationElement.Method property.
        /// </summary>
        public string GetMethod() => method;

        /// <summary>
        /// Gets or sets the value representing the TElSAMLSubjectConfirmationElement.Method property.
        /// </summary>
        public void SetMethod(string value) => method = value;

        /// <summary>
        /// Gets or sets the value representing the TElSAMLSubjectConfirmationDataElement.AType property.
        /// </summary>
        public string GetDataType() => dataType;

        /// <summary>
        /// Gets or sets the value representing the TElSAMLSubjectConfirmationDataElement.AType property.
        /// </summary>
        public void SetDataType(string value) => dataType = value;

        /// <summary>
        /// Gets or sets the value representing the TElSAMLSubjectConfirmationDataElement.Address property.
        /// </summary>
        public string GetAddress() => address;

        /// <summary>
        /// Gets or sets the value representing the TElSAMLSubjectConfirmationDataElement.Address property.
        /// </summary>
        public void SetAddress(string value) => address = value;

        /// <summary>
        /// Gets or sets the value representing the TElSAMLSubjectConfirmationDataElement.Any property.
        /// </summary>
        public string GetAny() => "";

        /// <summary>
        /// Gets or sets the value representing the TElSAMLSubjectConfirmationDataElement.Any property.
        /// </summary>
        public void SetAny(string value)
        {
        }
        #region Constructors and Destructors
        /// <summary>
        /// Initializes a new instance of the SSOSubjectDataFormData class.
        /// </summary>
        public SSOSubjectDataFormData()
        {
            // There is no Reset in this class, so the constructor sets the defaults directly.
            // nameId is created here, because BV and Ad use it.
            notOnOrAfter = "";
            inResponseTo = "";
            notBefore = "";
            recipient = "";
            method = "";
            dataType = "";
            address = "";
            this.nameId = new Anz();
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
        /// Gets or sets the value representing the TElSAMLSubjectConfirmationElement.ID property.
        /// </summary>
        [System.Runtime.CompilerServices.SpecialName]
        public void set_NameId(string value)
        {
            SSOSubjectDataFormData self = this;
            self.SetNameId(value);
        }

        /// <summary>
        /// Gets or sets the value representing the TElSAMLSubjectConfirmationDataElement.NotOnOrAfter property.
        /// </summary>
        [System.Runtime.CompilerServices.SpecialName]
        public string get_NotOnOrAfter()
        {
            SSOSubjectDataFormData self = this;
            return self.GetNotOnOrAfter();
        }

        /// <summary>
        /// Gets or sets the value representing the TElSAMLSubjectConfirmationDataElement.NotOnOrAfter property.
        /// </summary>
        [System.Runtime.CompilerServices.SpecialName]
        public void set_NotOnOrAfter(string value)
        {
            SSOSubjectDataFormData self = this;
            self.SetNotOnOrAfter(value);
        }

        /// <summary>
        /// Gets or sets the value representing the TElSAMLSubjectConfirmationDataElement.InResponseTo property.
        /// </summary>
        [System.Runtime.CompilerServices.SpecialName]
        public string get_InResponseTo()
        {
            SSOSubjectDataFormData self = this;
            return self.GetInResponseTo();
        }

        /// <summary>
        /// Gets or sets the value representing the TElSAMLSubjectConfirmationDataElement.InResponseTo property.
        /// </summary>
        [System.Runtime.CompilerServices.SpecialName]
        public void set_InResponseTo(string value)
        {
            SSOSubjectDataFormData self = this;
            self.SetInResponseTo(value);
        }

        /// <summary>
        /// Gets or sets the value representing the TElSAMLSubjectConfirmationDataElement.NotBefore property.
        /// </summary>
        [System.Runtime.CompilerServices.SpecialName]
        public string get_NotBefore()
        {
            SSOSubjectDataFormData self = this;
            return self.GetNotBefore();
        }

        /// <summary>
        /// Gets or sets the value representing the TElSAMLSubjectConfirmationDataElement.NotBefore property.
        /// </summary>
        [System.Runtime.CompilerServices.SpecialName]
        public void set_NotBefore(string value)
        {
            SSOSubjectDataFormData self = this;
            self.SetNotBefore(value);
        }

        /// <summary>
        /// Gets or sets the value representing the TElSAMLSubjectConfirmationDataElement.Recipient property.
        /// </summary>
        [System.Runtime.CompilerServices.SpecialName]
        public string get_Recipient()
        {
            SSOSubjectDataFormData self = this;
            return self.GetRecipient();
        }

        /// <summary>
        /// Gets or sets the value representing the TElSAMLSubjectConfirmationDataElement.Recipient property.
        /// </summary>
        [System.Runtime.CompilerServices.SpecialName]
        public void set_Recipient(string value)
        {
            SSOSubjectDataFormData self = this;
            self.SetRecipient(value);
        }

        /// <summary>
        /// Gets or sets the value representing the TElSAMLSubjectConfirmationElement.Method property.
        /// </summary>
        [System.Runtime.CompilerServices.SpecialName]
        public string get_Method()
        {
            SSOSubjectDataFormData self = this;
            return self.GetMethod();
        }

        /// <summary>
        /// Gets or sets the value representing the TElSAMLSubjectConfirmationElement.Method property.
        /// </summary>
        [System.Runtime.CompilerServices.SpecialName]
        public void set_Method(string value)
        {
            SSOSubjectDataFormData self = this;
            self.SetMethod(value);
        }

        /// <summary>
        /// Gets or sets the value representing the TElSAMLSubjectConfirmationDataElement.AType property.
        /// </summary>
        [System.Runtime.CompilerServices.SpecialName]
        public string get_DataType()
        {
            SSOSubjectDataFormData self = this;
            return self.GetDataType();
        }

        /// <summary>
        /// Gets or sets the value representing the TElSAMLSubjectConfirmationDataElement.AType property.
        /// </summary>
        [System.Runtime.CompilerServices.SpecialName]
        public void set_DataType(string value)
        {
            SSOSubjectDataFormData self = this;
            self.SetDataType(value);
        }

        /// <summary>
        /// Gets or sets the value representing the TElSAMLSubjectConfirmationDataElement.Any property.
        /// </summary>
        [System.Runtime.CompilerServices.SpecialName]
        public void set_Any(string value)
        {
            SSOSubjectDataFormData self = this;
            self.SetAny(value);
        }

        /// <summary>
        /// Gets or sets the value representing the TElSAMLSubjectConfirmationDataElement.Address property.
        /// </summary>
        [System.Runtime.CompilerServices.SpecialName]
        public string get_Address()
        {
            SSOSubjectDataFormData self = this;
            return self.GetAddress();
        }

        /// <summary>
        /// Gets or sets the value representing the TElSAMLSubjectConfirmationDataElement.Address property.
        /// </summary>
        [System.Runtime.CompilerServices.SpecialName]
        public void set_Address(string value)
        {
            SSOSubjectDataFormData self = this;
            self.SetAddress(value);
        }
        #endregion
    }
}
