/*
 * Stores a key name, public key bytes, a key algorithm name and certificate bytes. Each is exposed
 * through a Get/Set pair and a property that forwards to that pair. The constructor gives every
 * field an empty value, so no field is null on a new item. CopyFrom reads the source through its
 * properties and writes through this item's setters, so the byte arrays go through
 * ByteArrayHelper.CopyArray.
 */
#pragma warning disable
using nsoftware.SecureBlackbox;

namespace Core {
  /// <summary>
  /// Holds a key information item of an XML signature.
  /// </summary>
  /// <remarks>
  /// This type keeps the key name, the key, its algorithm and the certificate.
  /// </remarks>
  [ParamInfo("XMLKeyInfoItem", 1802, "")]
  public class XmlKeyInfoItem
    : CloneableItem {

    /// <summary>
    /// These fields are public, so assigning them directly skips the ByteArrayHelper calls that
    /// SetKey and SetCertificate make.
    /// </summary>
    public string KeyName;
    public byte[] PublicKey;
    public string KeyAlgorithm;
    public byte[] Certificate;

    public override CloneableItem NewInstance() {
      CloneableItem _result = new XmlKeyInfoItem();
      return _result;
    }

    /// <summary>
    /// Unlike MessagePartData, a null source does not reset this item. Null fails the type check
    /// and goes to ThrowInvalidObjectType.
    /// </summary>
    public override void CopyFrom(CloneableItem _spFrom) {
      XmlKeyInfoItem _p = this;
      if (!(_spFrom is XmlKeyInfoItem)) ValueUtilities.ThrowInvalidObjectType();
      _p.SetName(((_spFrom) as XmlKeyInfoItem).Name);
      _p.SetKey(((_spFrom) as XmlKeyInfoItem).Key);
      _p.SetAlgorithm(((_spFrom) as XmlKeyInfoItem).Algorithm);
      _p.SetCertificate(((_spFrom) as XmlKeyInfoItem).Certificate2);
    }

    public string GetName() {
      string _result = KeyName;
      return (_result);
    }

    public void SetName(string _value) {
      KeyName = _value;
    }

    /// <summary>
    /// Returns the stored array itself, so a caller that changes its elements also changes this
    /// item.
    /// </summary>
    public byte[] GetKey() {
      byte[] _result;
      _result = PublicKey;
      return _result;
    }

    public void SetKey(byte[] _value) {
      PublicKey = ByteArrayHelper.CopyArray(_value);
    }

    /// <summary>
    /// Takes _count bytes from data starting at _offset, through ByteArrayHelper.Slice.
    /// SetCertificateRange does the same for Certificate.
    /// </summary>
    public void SetKeyRange(byte[] data, int _offset, int _count) {
      PublicKey = ByteArrayHelper.Slice(data, _offset, _count);
    }

    public string GetAlgorithm() {
      string _result = KeyAlgorithm;
      return (_result);
    }

    public void SetAlgorithm(string _value) {
      KeyAlgorithm = _value;
    }

    /// <summary>
    /// As in GetKey, the field's array is returned as it is, without passing through
    /// ByteArrayHelper.
    /// </summary>
    public byte[] GetCertificate() {
      byte[] _result;
      _result = Certificate;
      return _result;
    }

    public void SetCertificate(byte[] _value) {
      Certificate = ByteArrayHelper.CopyArray(_value);
    }

    public void SetCertificateRange(byte[] data, int _offset, int _count) {
      Certificate = ByteArrayHelper.Slice(data, _offset, _count);
    }

    public XmlKeyInfoItem() {
      KeyName = ValueUtilities.Empty();
      PublicKey = ValueUtilities.EmptyBytes();
      KeyAlgorithm = ValueUtilities.Empty();
      Certificate = ValueUtilities.EmptyBytes();
    }

    public override void DisposeManaged() {
      base.DisposeManaged();
    }

    public string Name {
      get {
        XmlKeyInfoItem _p = this;
        return _p.GetName();
      }
      set {
        XmlKeyInfoItem _p = this;
        _p.SetName(value);
      }
    }

    public byte[] Key {
      get {
        XmlKeyInfoItem _p = this;
        return _p.GetKey();
      }
      set {
        XmlKeyInfoItem _p = this;
        _p.SetKey(value);
      }
    }

    public string Algorithm {
      get {
        XmlKeyInfoItem _p = this;
        return _p.GetAlgorithm();
      }
      set {
        XmlKeyInfoItem _p = this;
        _p.SetAlgorithm(value);
      }
    }

    public byte[] Certificate2 {
      get {
        XmlKeyInfoItem _p = this;
        return _p.GetCertificate();
      }
      set {
        XmlKeyInfoItem _p = this;
        _p.SetCertificate(value);
      }
    }
  } // XmlKeyInfoItem
} // Core
