/*
 * Adds a signature type, an identifier and a set of object properties to the XAdES signature
 * configuration. Property ids accepted by XmlSignatureHelper.IsObjectProperty bypass the base
 * class. Writes to them always go to ReferenceSet, while reads come from FObjects when it is set
 * and from ReferenceSet otherwise. The signature type is stored as a 16-bit TBits value and
 * converted to and from int by XmlSignatureHelper.
 */
#pragma warning disable
using System;
using nsoftware.SecureBlackbox;
using TBits = System.Int16;

namespace Core {
  /// <summary>
  /// Holds the settings of an XML signature.
  /// </summary>
  [ParamInfo("XMLSignature", 1803, "")]
  public class XmlSignatureItem
    : XadesSignatureConfig {

    protected internal TBits SignatureKind;
    protected internal TBits Revision;
    protected internal string IdValue;
    protected internal SignatureConfig2 ReferenceSet;
    /// <summary>
    /// Null after construction and after ResetState. While it is null, GetConfigProperty reads
    /// object properties from ReferenceSet.
    /// </summary>
    protected internal SBXMLSig.TElXMLObjectList FObjects = null;

    protected internal override bool HasConfigProperty(string _id) {
      bool _result = base.HasConfigProperty(_id) || XmlSignatureHelper.IsObjectProperty(_id);
      return (_result);
    }

    protected internal override string GetConfigProperty(string _id) {
      string _result;
      if (XmlSignatureHelper.IsObjectProperty(_id))
        if (StreamUtils.IsNotNull(FObjects))
          _result = XmlSignatureHelper.GetObjectConfigProp(FObjects, _id);
        else
          _result = ReferenceSet.GetPropertyValue(_id);
      else
        _result = base.GetConfigProperty(_id);
      return (_result);
    }

    /// <summary>
    /// Writes ignore FObjects. Once FObjects is set, a value written here is not the one
    /// GetConfigProperty returns for the same id.
    /// </summary>
    protected internal override void SetConfigProperty(string _id, string _value) {
      if (XmlSignatureHelper.IsObjectProperty(_id))
        ReferenceSet.SetPropertyValue(_id, _value);
      else
        base.SetConfigProperty(_id, _value);
    }

    /// <summary>
    /// Resets the base class first, then restores this class's fields to the constructor's values.
    /// ReferenceSet is reset in place rather than replaced.
    /// </summary>
    public override void ResetState() {
      base.ResetState();
      SignatureKind = 4;
      Revision = 0;
      IdValue = "";
      ReferenceSet.Reset();
      FObjects = null;
    }

    public override CloneableItem NewInstance() {
      CloneableItem _result = new NativeXAdESSignature();
      return _result;
    }

    /// <summary>
    /// This class's three fields are copied before the base class copies its own state.
    /// ReferenceSet and FObjects keep this instance's values.
    /// </summary>
    public override void CopyFrom(CloneableItem _spFrom) {
      if (!(_spFrom is XmlSignatureItem)) ValueUtilities.ThrowInvalidObjectType();
      SignatureKind = ((_spFrom) as XmlSignatureItem).SignatureKind;
      Revision = ((_spFrom) as XmlSignatureItem).Revision;
      IdValue = ((_spFrom) as XmlSignatureItem).IdValue;
      base.CopyFrom(_spFrom);
    }

    public XmlSignatureItem() {
      SignatureKind = 4;
      Revision = 0;
      IdValue = "";
      ReferenceSet = new SignatureConfig2();
      FObjects = null;
    }

    /// <summary>
    /// ReferenceSet passes through an object local because DisposeAndNull takes ref object.
    /// Afterwards both ReferenceSet and FObjects end up null.
    /// </summary>
    public override void DisposeManaged() {
      object references = ReferenceSet;
      ValueUtilities.DisposeAndNull(ref references);
      ReferenceSet = (SignatureConfig2)references;
      ReferenceSet = null;
      FObjects = null;
      base.DisposeManaged();
    }

    /// <summary>
    /// The stored Int16 is converted through NormalizeEnumToInt, and SetSignatureType converts back
    /// through NormalizeIntToEnum. SignatureType uses these same two methods.
    /// </summary>
    public int GetSignatureType() {
      int _result = XmlSignatureHelper.NormalizeEnumToInt(SignatureKind);
      return (_result);
    }

    public void SetSignatureType([Label("XMLSignatureType")] int _value) { // XMLSignatureType
      SignatureKind = XmlSignatureHelper.NormalizeIntToEnum(_value);
    }

    public string GetIdentifier() {
      string _result = IdValue;
      return (_result);
    }

    public void SetIdentifier(string _value) {
      IdValue = _value;
    }

    [Label("XMLSignatureType")] // XMLSignatureType
    public int SignatureType {
      get {
        XmlSignatureItem _p = this;
        return _p.GetSignatureType();
      }
      set {
        XmlSignatureItem _p = this;
        _p.SetSignatureType(value);
      }
    }

    public string Identifier {
      get {
        XmlSignatureItem _p = this;
        return _p.GetIdentifier();
      }
      set {
        XmlSignatureItem _p = this;
        _p.SetIdentifier(value);
      }
    }
  } // XmlSignatureItem
} // Core
