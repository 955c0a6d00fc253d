using System.Windows.Forms;
using SBXMLSAMLCore;
using SBXMLSAMLProtocol;

namespace sbx240k
{
    /// <summary>
    /// Stores form fields associated with the SAMLSP_ManageNameIDForm; used to transfer form data to/from the main form.
    /// </summary>
    public class ManageNameIDFormData : fh
    {
        /// <summary>
        /// The ID for the subject that should be changed to.
        /// </summary>
        protected internal string newId;

        /// <summary>
        /// The NameID details that specify the subject that should have its ID changed.
        /// </summary>
        protected internal Anz nameId;

        /// <summary>
        /// An encrypted NameID indicating the ID that the subject should be changed to.
        /// </summary>
        protected internal string newEncryptedId;

        /// <summary>
        /// The text of the Terminate element, indicating that the federation with the principal is to be terminated.
        /// </summary>
        protected internal string terminate;

        /// <summary>
        /// Returns a new, empty instance, which Ad fills to make a copy.
        /// </summary>
        public override fh BU() => new ManageNameIDFormData();

        /// <summary>
        /// Resets the stored values.
        /// </summary>
        public void Reset()
        {
            // reset data
            nameId.H();
            // Starting from empty strings lets SaveTo treat "not entered" and "empty" the same
            // way.
            newId = "";
            newEncryptedId = "";
            terminate = "";
        }

        public override void Ad(fh source)
        {
            // A source of any other type is rejected before the casts below.
            if (!(source is ManageNameIDFormData)) fo.x();

            // Copy assigned data
            nameId.Ad((source as ManageNameIDFormData).nameId);
            // nameId is copied into this instance's own object, not shared with the source.
            newId = (source as ManageNameIDFormData).get_NewId();
            newEncryptedId = (source as ManageNameIDFormData).get_NewEncryptedId();
            terminate = (source as ManageNameIDFormData).get_Terminate();
        }

        /// <summary>
        /// Gets the manage name ID request data using the provided instance of TElSAMLManageNameIDRequestElement and stores the associated form fields.
        /// </summary>
        /// <param name="request">The TElSAMLManageNameIDRequestElement instance to retrieve form data from.</param>
        /// <param name="securityHandler">The security handler used to process the NameID.</param>
        public void LoadFrom(SBXMLSAMLProtocol.TElSAMLManageNameIDRequestElement request, SBXMLSAMLCore.TElSAMLSecurityHandler securityHandler)
        {
            // The type check comes before any member of the request is read.
            if (!(request is SBXMLSAMLProtocol.TElSAMLManageNameIDRequestElement)) fo.x();

            nameId.Bp(request.NameID, securityHandler);
            newId = request.NewID;
            // Optional elements are read only when present; if they are absent, the field is left
            // empty.
            newEncryptedId = "";
            terminate = "";
            if (request.NewEncryptedID != null) newEncryptedId = request.NewEncryptedID.TextValue;
            if (request.Terminate != null) terminate = request.Terminate.TextValue;
        }

        /// <summary>
        /// Sets the manage name ID request data using the provided instance of TElSAMLManageNameIDRequestElement with the values from the associated form fields.
        /// </summary>
        /// <param name="request">The TElSAMLManageNameIDRequestElement instance to set data within.</param>
        /// <param name="securityHandler">The security handler used to process the NameID.</param>
        /// <param name="allowEmpty">Whether a request without a new ID, encrypted ID or terminate value is accepted.</param>
        public void SaveTo(SBXMLSAMLProtocol.TElSAMLManageNameIDRequestElement request, SBXMLSAMLCore.TElSAMLSecurityHandler securityHandler, bool allowEmpty)
        {
            // A new NameID element is always attached before BA fills it, so the request never
            // holds a NameID left over from an earlier call.
            request.NameID = new TElSAMLNameIDElement();
            nameId.BA(request.NameID, securityHandler);

            // Only one of NewID, NewEncryptedID and Terminate is written, in that order of
            // precedence. If newId is filled in, the other two are ignored.
            string newIdValue = newId;
            int newIdLength;
            if (newIdValue != null)
                newIdLength = newIdValue.Length;
            else
            {
                newIdLength = 0;
            }
            if (newIdLength > 0) request.NewID = newId;
            else
            {
                // The encrypted ID is used only when there is no plain new ID.
                string encryptedValue = newEncryptedId;
                int encryptedLength;
                if (encryptedValue != null)
                    encryptedLength = encryptedValue.Length;
                else
                {
                    encryptedLength = 0;
                }
                if (encryptedLength > 0)
                {
                    request.NewEncryptedID = new TElSAMLEncryptedElement();
                    request.NewEncryptedID.TextValue = newEncryptedId;
                }
                else
                {
                    // Terminate is the last choice. If all three are empty, the request is
                    // rejected unless allowEmpty is set.
                    string terminateValue = terminate;
                    int terminateLength;
                    if (terminateValue != null)
                        terminateLength = terminateValue.Length;
                    else
                    {
                        terminateLength = 0;
                    }
                    if (terminateLength > 0)
                    {
                        request.Terminate = new TElSAMLElement();
                        request.Terminate.TextValue = terminate;
                    }
                    else if (allowEmpty == false) throw new fI(1048580, "Invalid value");
                }
            }
        }

        /// <summary>
        /// Gets or sets the value representing the TElSAMLManageNameIDRequestElement.NewID property.
        /// </summary>
        public string GetNewId() => newId;

        /// <summary>
        /// Gets or sets the value representing the TElSAMLManageNameIDRequestElement.NewID property.
        /// </summary>
        public void SetNewId(string value) => newId = value;

        /// <summary>
        /// Gets or sets the value representing the TElSAMLManageNameIDRequestElement.NameID property.
        /// </summary>
        public string GetNameId() => nameId.ToString();

        /// <summary>
        /// Gets or sets the value representing the TElSAMLManageNameIDRequestElement.NameID property.
        /// </summary>
        public void SetNameId(string value) => AGl.YI.s().b(value, nameId);

        /// <summary>
        /// Gets or sets the value representing the TElSAMLManageNameIDRequestElement.NewEncryptedID property.
        /// </summary>
        public string GetNewEncryptedId() => newEncryptedId;

        /// <summary>
        /// Gets or sets the value representing the TElSAMLManageNameIDRequestElement.NewEncryptedID property.
        /// </summary>
        public void SetNewEncryptedId(string value) => newEncryptedId = value;

        /// <summary>
        /// Gets or sets the value representing the TElSAMLManageNameIDRequestElement.Terminate property.
        /// </summary>
        public string GetTerminate() => terminate;

        /// <summary>
        /// Gets or sets the value representing the TElSAMLManageNameIDRequestElement.Terminate property.
        /// </summary>
        public void SetTerminate(string value) => terminate = value;
        #region Constructors and Destructors
        /// <summary>
        /// Initializes a new instance of the ManageNameIDFormData class.
        /// </summary>
        public ManageNameIDFormData()
        {
            // nameId has to exist before Reset, because Reset calls nameId.H().
            ManageNameIDFormData self = this;
            this.nameId = new Anz();
            self.Reset();
        }

        /// <summary>
        /// The owned nameId object is released before the base cleanup runs.
        /// </summary>
        public override void BV()
        {
            // fo.v takes an object by reference, so the field goes through a local and the result
            // is written back.
            object nameIdObject = this.nameId;
            fo.v(ref nameIdObject);
            this.nameId = (Anz)nameIdObject;
            base.BV();
        }
        #endregion
        #region Property wrappers
        /// <summary>
        /// Gets or sets the value representing the TElSAMLManageNameIDRequestElement.NewID property.
        /// </summary>
        [System.Runtime.CompilerServices.SpecialName]
        public string get_NewId()
        {
            ManageNameIDFormData self = this;
            return self.GetNewId();
        }

        /// <summary>
        /// Gets or sets the value representing the TElSAMLManageNameIDRequestElement.NewEncryptedID property.
        /// </summary>
        [System.Runtime.CompilerServices.SpecialName]
        public string get_NewEncryptedId()
        {
            ManageNameIDFormData self = this;
            return self.GetNewEncryptedId();
        }

        /// <summary>
        /// Gets or sets the value representing the TElSAMLManageNameIDRequestElement.Terminate property.
        /// </summary>
        [System.Runtime.CompilerServices.SpecialName]
        public string get_Terminate()
        {
            ManageNameIDFormData self = this;
            return self.GetTerminate();
        }
        #endregion
    }
}
