/*
 * Holds the per-signature SOAP options on top of the inherited XAdES settings: a signature type
 * code, an XML element text and two token identifiers. The two identifiers are reachable only
 * through the named config-property hooks. The type code and element text have typed accessors and
 * properties. Choosing type 1 or 2 also assigns the canonicalization code, and the constructor and
 * ResetState restore the same defaults.
 */
namespace Core {
  using System.Runtime.CompilerServices;



  [ParamInfoAttribute("SOAPSignature", 926, "")]
  public class SoapSignatureSettings : XadesSignatureConfig {

    
    protected internal int SignatureTypeCode;
    protected internal string XmlElementText;
    protected internal string BinarySecurityTokenId;
    protected internal string SecurityTokenReferenceId;
    
    protected internal override bool HasConfigProperty(string name) {
      // Reduces to: the base knows the name, or it matches "BinarySecurityTokenID", or it matches
      // "SecurityTokenReferenceID", each compared with EqualsIgnoreCase. For example,
      // "SecurityTokenReferenceID" yields true even when the base does not know it.
      bool result = !(!base.HasConfigProperty(name) ? ValueUtilities.EqualsIgnoreCase(name, "BinarySecurityTokenID") : true) ? ValueUtilities.EqualsIgnoreCase(name, "SecurityTokenReferenceID") : true;
      return result;
    }

    protected internal override string GetConfigProperty(string name) {
      string result;
      // Only the two token identifiers are answered here; every other name falls through to the
      // base, so inherited properties keep working.
      if (ValueUtilities.EqualsIgnoreCase(name, "BinarySecurityTokenID")) {
        result = ComponentBase.ValueConverter.Default.FormatString(BinarySecurityTokenId);
      } else if (ValueUtilities.EqualsIgnoreCase(name, "SecurityTokenReferenceID")) {
        result = ComponentBase.ValueConverter.Default.FormatString(SecurityTokenReferenceId);
      } else {
        result = base.GetConfigProperty(name);
      }
      return result;
    }

    protected internal override void SetConfigProperty(string name, string value) {
      // Values are stored after FormatRaw and read back through FormatString in GetConfigProperty;
      // unknown names go to the base setter.
      if (ValueUtilities.EqualsIgnoreCase(name, "BinarySecurityTokenID")) {
        BinarySecurityTokenId = ComponentBase.ValueConverter.Default.FormatRaw(value);
      } else if (ValueUtilities.EqualsIgnoreCase(name, "SecurityTokenReferenceID")) {
        SecurityTokenReferenceId = ComponentBase.ValueConverter.Default.FormatRaw(value);
      } else {
        base.SetConfigProperty(name, value);
      }
    }

    public override void ResetState() {
      // The base reset runs first so the canonicalization code 3 set next overrides whatever the
      // base restored; the values match the constructor's.
      base.ResetState();
      CanonicalizationMethodCode = 3;
      SignatureTypeCode = 0;
      XmlElementText = "";
      BinarySecurityTokenId = "";
      SecurityTokenReferenceId = "";
    }

    public override CloneableItem NewInstance() {
      CloneableItem instance = new SoapSignatureSettings();
      return instance;
    }

    public override void CopyFrom(CloneableItem source) {
      if (!(source is SoapSignatureSettings)) {
        ValueUtilities.ThrowInvalidObjectType();
      }
      // The type code is assigned straight from the source rather than through SetSignatureType,
      // so copying does not touch the canonicalization code here; base.CopyFrom then copies the
      // inherited state.
      SignatureTypeCode = (source as SoapSignatureSettings).SignatureTypeCode;
      XmlElementText = (source as SoapSignatureSettings).XmlElementText;
      BinarySecurityTokenId = (source as SoapSignatureSettings).BinarySecurityTokenId;
      SecurityTokenReferenceId = (source as SoapSignatureSettings).SecurityTokenReferenceId;
      base.CopyFrom(source);
    }

    public int GetSignatureType() {
      int result = SignatureTypeCode;
      return result;
    }

    public void SetSignatureType([LabelAttribute("SOAPSignatureType")] int value) {
      // An unchanged value returns early, so setting the current type again does not restore its
      // canonicalization code.
      if (SignatureTypeCode == value) {
        return;
      }
      if (value == 1) {
        CanonicalizationMethodCode = 3;
        SignatureTypeCode = value;
      } else if (value == 2) {
        CanonicalizationMethodCode = 1;
        SignatureTypeCode = value;
      } else {
        // Any code other than 1 or 2 becomes 0 and leaves the canonicalization code as it was;
        // e.g. setting 7 after 2 gives type 0 with the code still 1.
        SignatureTypeCode = 0;
      }
    }

    public string GetXmlElement() {
      string result = XmlElementText;
      return result;
    }

    public void SetXmlElement(string value) {
      XmlElementText = value;
    }

    public SoapSignatureSettings() {
      CanonicalizationMethodCode = 3;
      SignatureTypeCode = 0;
      XmlElementText = "";
      BinarySecurityTokenId = "";
      SecurityTokenReferenceId = "";
    }

    public override void DisposeManaged() {
      base.DisposeManaged();
    }

    [LabelAttribute("SOAPSignatureType")]
    public int SignatureType {
      get {
        SoapSignatureSettings self = this;
        return self.GetSignatureType();
      }
      set {
        SoapSignatureSettings self = this;
        self.SetSignatureType(value);
      }
    }

    public string XmlElement {
      get {
        SoapSignatureSettings self = this;
        return self.GetXmlElement();
      }
      set {
        SoapSignatureSettings self = this;
        self.SetXmlElement(value);
      }
    }
  }
}
