/*
 * Holds one SAML subject confirmation as plain strings plus an identifier element, and converts it
 * to and from the native SBXMLSAMLCore element. AssignNative fills the fields from a native
 * element, turning its dates into text. ExportNative clears a native element and rebuilds it: it
 * requires Method, chooses the ID element type from which identifier fields are set, and creates
 * confirmation data only when at least one of its six fields is non-empty. The public properties
 * forward to Get and Set pairs that read or write the fields directly. The exception is
 * Identifier, which is built from and parsed into IdentifierData.
 */
namespace Core{
  public class SamlSubjectConfirmation : CloneableItem{
    // properties
    protected internal string NotOnOrAfterText;
    /// <summary>
    /// Every text field starts as an empty string. NotBeforeText and NotOnOrAfterText hold dates as
    /// text and are converted only on import and export.
    /// </summary>
    protected internal string InResponseToText;
    protected internal string NotBeforeText;
    protected internal string RecipientText;
    protected internal string MethodText;
    protected internal string AuthTypeText;
    protected internal string AddressText;

    // class members
    protected internal IdentifierElement IdentifierData;
    
    // functions
    public override CloneableItem NewInstance(){
      // Returns a fresh, empty instance of this same type for the base class to fill.
      CloneableItem result;
      
      result = new SamlSubjectConfirmation();
      return result;
    } //function NewInstance
    
    /// <summary>
    /// Reads the source through its public properties, which return the same fields. IdentifierData
    /// must be non-null on both sides, so an instance after DisposeManaged cannot take part.
    /// </summary>
    public override void CopyFrom(CloneableItem source){
      if (!(source is SamlSubjectConfirmation)) ValueUtilities.ThrowInvalidObjectType();
      IdentifierData.CopyFrom((CloneableItem)(source as SamlSubjectConfirmation).IdentifierData);
      NotOnOrAfterText = (source as SamlSubjectConfirmation).NotOnOrAfter;
      InResponseToText = (source as SamlSubjectConfirmation).InResponseTo;
      NotBeforeText = (source as SamlSubjectConfirmation).NotBefore;
      RecipientText = (source as SamlSubjectConfirmation).Recipient;
      MethodText = (source as SamlSubjectConfirmation).Method;
      AuthTypeText = (source as SamlSubjectConfirmation).AuthType;
      AddressText = (source as SamlSubjectConfirmation).Address;
    } //function CopyFrom
    
    public void AssignNative(SBXMLSAMLCore.TElSAMLSubjectConfirmationElement Source, SBXMLSAMLCore.TElSAMLSecurityHandler Handler){
      // Source is already typed, so this check fails only for a null source, which is rejected
      // instead of causing a null dereference later.
      if (!(Source is SBXMLSAMLCore.TElSAMLSubjectConfirmationElement)) ValueUtilities.ThrowInvalidObjectType();
      MethodText = Source._Method;
      // When the native element has no ID, IdentifierData keeps whatever it held before.
      if (Source.ID != null) IdentifierData.AssignNative(Source.ID, Handler);
      // With no confirmation data, the method returns here, and the six data fields keep their
      // earlier values instead of being reset.
      if (Source.SubjectConfirmationData == null) return;
      RecipientText = Source.SubjectConfirmationData.Recipient;
      InResponseToText = Source.SubjectConfirmationData.InResponseTo;
      AuthTypeText = Source.SubjectConfirmationData.AType;
      AddressText = Source.SubjectConfirmationData.Address;
      NotBeforeText = ValueUtilities.FormatDateTime(Source.SubjectConfirmationData.NotBefore);
      NotOnOrAfterText = ValueUtilities.FormatDateTime(Source.SubjectConfirmationData.NotOnOrAfter);
    } //function AssignNative
    
    public void ExportNative(SBXMLSAMLCore.TElSAMLSubjectConfirmationElement Dest, SBXMLSAMLCore.TElSAMLSecurityHandler Handler){
      // Clearing first ensures that no ID or confirmation data left from earlier use survives in
      // Dest.
      Dest.Clear();
      // Method is required. With the constructor's empty default, export throws until Method is
      // set.
      if (MethodText != null && MethodText.Length > 0) Dest._Method = MethodText;
      else throw new SecureBlackboxErrorBase(0x100004,"Invalid value : " + "SubjectConfirmation.Method");
      if (!IdentifierData.IsEmpty()) {
        // A base ID element is used only when value, both qualifiers, format, provided ID and ID
        // type are all empty; e.g. setting only FormatText selects a NameID element.
        if ((ValueUtilities.IsNullOrEmptyString(IdentifierData.ValueText) && ValueUtilities.IsNullOrEmptyString(IdentifierData.NameQualifierText)) && (ValueUtilities.IsNullOrEmptyString(IdentifierData.SpNameQualifierText) && ValueUtilities.IsNullOrEmptyString(IdentifierData.NameQualifierText)) && (ValueUtilities.IsNullOrEmptyString(IdentifierData.FormatText) && ValueUtilities.IsNullOrEmptyString(IdentifierData.SpProvidedIdText)) && ValueUtilities.IsNullOrEmptyString(IdentifierData.IdTypeText)) Dest.ID = new SBXMLSAMLCore.TElSAMLBaseIDElement();
        else Dest.ID = new SBXMLSAMLCore.TElSAMLNameIDElement();
        IdentifierData.ExportNative(Dest.ID, Handler);
      }
      // Confirmation data is created only when at least one of the six fields has text, so an
      // instance holding only Method exports without it.
      if (!ValueUtilities.IsNullOrEmptyString(RecipientText) || !ValueUtilities.IsNullOrEmptyString(InResponseToText) || !ValueUtilities.IsNullOrEmptyString(AuthTypeText) || !ValueUtilities.IsNullOrEmptyString(AddressText) || !ValueUtilities.IsNullOrEmptyString(NotBeforeText) || !ValueUtilities.IsNullOrEmptyString(NotOnOrAfterText)) {
        Dest.SubjectConfirmationData = new SBXMLSAMLCore.TElSAMLSubjectConfirmationDataElement();
        Dest.SubjectConfirmationData.Recipient = RecipientText;
        Dest.SubjectConfirmationData.InResponseTo = InResponseToText;
        Dest.SubjectConfirmationData.AType = AuthTypeText;
        Dest.SubjectConfirmationData.Address = AddressText;
        // Dates are parsed only when their text is non-empty, so an unset date stays at the native
        // element's default.
        if (NotBeforeText != null && NotBeforeText.Length > 0) Dest.SubjectConfirmationData.NotBefore = ValueUtilities.ParseDateTime(NotBeforeText);
        if (NotOnOrAfterText != null && NotOnOrAfterText.Length > 0) Dest.SubjectConfirmationData.NotOnOrAfter = ValueUtilities.ParseDateTime(NotOnOrAfterText);
      }
    } //function ExportNative
    
    public string GetIdentifier(){
      string result;
      
      // The identifier text is built from IdentifierData's parts on every read, not stored.
      result = IdentifierData.BuildString();
      return result;
    } //function GetIdentifier
    
    public void SetIdentifier(string value){
      // Parses the text into the existing IdentifierData object, so a later GetIdentifier rebuilds
      // it from the parsed parts.
      SamlNameId.NameIdDescriptor.Instance8.ParseInto(value,IdentifierData);
    } //function SetIdentifier
    
    public string GetNotOnOrAfter(){
      string result;
      
      result = NotOnOrAfterText;
      return result;
    } //function GetNotOnOrAfter
    
    public void SetNotOnOrAfter(string value){
      NotOnOrAfterText = value;
    } //function SetNotOnOrAfter
    
    public string GetInResponseTo(){
      string result;
      
      result = InResponseToText;
      return result;
    } //function GetInResponseTo
    
    public void SetInResponseTo(string value){
      InResponseToText = value;
    } //function SetInResponseTo
    
    public string GetNotBefore(){
      string result;
      
      result = NotBeforeText;
      return result;
    } //function GetNotBefore
    
    public void SetNotBefore(string value){
      NotBeforeText = value;
    } //function SetNotBefore
    
    public string GetRecipient(){
      string result;
      
      result = RecipientText;
      return result;
    } //function GetRecipient
    
    public void SetRecipient(string value){
      RecipientText = value;
    } //function SetRecipient
    
    public string GetMethod(){
      string result;
      
      result = MethodText;
      return result;
    } //function GetMethod
    
    public void SetMethod(string value){
      MethodText = value;
    } //function SetMethod
    
    public string GetAuthType(){
      string result;
      
      result = AuthTypeText;
      return result;
    } //function GetAuthType
    
    public void SetAuthType(string value){
      AuthTypeText = value;
    } //function SetAuthType
    
    public string GetAddress(){
      string result;
      
      result = AddressText;
      return result;
    } //function GetAddress
    
    public void SetAddress(string value){
      AddressText = value;
    } //function SetAddress
    
    /// <summary>
    /// Placeholder always reads as an empty string, and its setter discards the value.
    /// </summary>
    public string GetPlaceholder(){
      string result;
      
      result = "";
      return result;
    } //function GetPlaceholder
    
    public void SetPlaceholder(string value){
    } //function SetPlaceholder
    
    /// <summary>
    /// IdentifierData is created here, and CopyFrom, AssignNative and ExportNative all rely on it
    /// being non-null.
    /// </summary>
    public SamlSubjectConfirmation(){
      NotOnOrAfterText = "";
      InResponseToText = "";
      NotBeforeText = "";
      RecipientText = "";
      MethodText = "";
      AuthTypeText = "";
      AddressText = "";
      IdentifierData = new IdentifierElement();
    } //function SamlSubjectConfirmation
    
    public override void DisposeManaged(){
      // The field goes through an object-typed local because a ref argument must match the
      // parameter type exactly; the result is then cast back into the field.
      object obj;
      obj = IdentifierData;
      ValueUtilities.DisposeAndNull(ref obj);
      IdentifierData = (IdentifierElement)obj;
      base.DisposeManaged();
    } //function DisposeManaged
    
    // properties
    public string Identifier{
      // The properties forward to their Get and Set methods, so code that overrides or changes a
      // getter also changes what CopyFrom reads from a source.
      get{
        SamlSubjectConfirmation self = this;
        return self.GetIdentifier();
      }
      set{
        SamlSubjectConfirmation self = this;
        self.SetIdentifier(value);
      }
    }
    public string NotOnOrAfter{
      get{
        SamlSubjectConfirmation self = this;
        return self.GetNotOnOrAfter();
      }
      set{
        SamlSubjectConfirmation self = this;
        self.SetNotOnOrAfter(value);
      }
    }
    public string InResponseTo{
      get{
        SamlSubjectConfirmation self = this;
        return self.GetInResponseTo();
      }
      set{
        SamlSubjectConfirmation self = this;
        self.SetInResponseTo(value);
      }
    }
    public string NotBefore{
      get{
        SamlSubjectConfirmation self = this;
        return self.GetNotBefore();
      }
      set{
        SamlSubjectConfirmation self = this;
        self.SetNotBefore(value);
      }
    }
    public string Recipient{
      get{
        SamlSubjectConfirmation self = this;
        return self.GetRecipient();
      }
      set{
        SamlSubjectConfirmation self = this;
        self.SetRecipient(value);
      }
    }
    public string Method{
      get{
        SamlSubjectConfirmation self = this;
        return self.GetMethod();
      }
      set{
        SamlSubjectConfirmation self = this;
        self.SetMethod(value);
      }
    }
    public string AuthType{
      get{
        SamlSubjectConfirmation self = this;
        return self.GetAuthType();
      }
      set{
        SamlSubjectConfirmation self = this;
        self.SetAuthType(value);
      }
    }
    public string Placeholder{
      get{
        SamlSubjectConfirmation self = this;
        return self.GetPlaceholder();
      }
      set{
        SamlSubjectConfirmation self = this;
        self.SetPlaceholder(value);
      }
    }
    public string Address{
      get{
        SamlSubjectConfirmation self = this;
        return self.GetAddress();
      }
      set{
        SamlSubjectConfirmation self = this;
        self.SetAddress(value);
      }
    }
  } //SamlSubjectConfirmation
}
