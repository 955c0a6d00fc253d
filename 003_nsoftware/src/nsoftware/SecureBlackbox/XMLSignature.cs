using System;
using System.ComponentModel;


using nsoftware.SecureBlackbox;

using Core;

namespace nsoftware.SecureBlackbox {
/// <summary>
/// Reports a computed signature of a XML element.
/// </summary>
public class XMLSignature : System.ICloneable, IDisposable, IDesignerProperties {

  /// <summary>
  /// Every property forwards to this wrapped item; after Dispose it is null and any member access
  /// throws NullReferenceException, not SecureBlackboxException.
  /// </summary>
  private XmlSignatureItem obj;

  /// <summary>
  /// The public constructor creates its own item, so the wrapper starts out owning and disposing
  /// it.
  /// </summary>
  public XMLSignature() {
    obj = new XmlSignatureItem();
  }

  /// <summary>
  /// Wraps an existing item without copying it, so changes made through either side are seen by
  /// both.
  /// </summary>
  internal XMLSignature(XmlSignatureItem obj) {
    this.obj = (XmlSignatureItem) obj;
  }

  /// <summary>
  /// Hands out the live inner item, not a copy; callers must not dispose it while this wrapper is
  /// still in use.
  /// </summary>
  internal XmlSignatureItem Unwrap() {
    return obj;
  }

  /// <summary>
  /// Specifies the canonicalization algorithm to use.
  /// </summary>
  [DefaultValue(XMLCanonicalizationMethods.cxcmNone)]
  public XMLCanonicalizationMethods CanonicalizationMethod {
    // The raw integer is cast without a range check, so an unknown value comes back as an
    // undeclared enum member rather than an error.
    get {
      try {
        return (XMLCanonicalizationMethods) this.obj.GetCanonicalizationMethod();
      } catch(SecureBlackboxErrorBase e) {
        // Library errors are rewrapped so callers only need to catch SecureBlackboxException.
        throw new SecureBlackboxException(e);
      }
    }
    set {
      try {
        // The enum is passed as its underlying integer, so its member values must match what the
        // inner item expects.
        this.obj.SetCanonicalizationMethod((int) value);
      } catch(SecureBlackboxErrorBase e) {
        throw new SecureBlackboxException(e);
      }
    }
  }
  /// <summary>
  /// Collects the canonicalization/signatureform/transform compatibility error flags.
  /// </summary>
  [DefaultValue(0)]
  public int CompatibilityErrors {
    get {
      try {
        // Returned as a plain int of combined flags; zero corresponds to the declared default.
        return this.obj.GetStatusCode();
      } catch(SecureBlackboxErrorBase e) {
        throw new SecureBlackboxException(e);
      }
    }
  }
  /// <summary>
  /// Reports the label assigned to the object containing signature.
  /// </summary>
  [DefaultValue("")]
  public string EntityLabel {
    get {
      try {
        // Read-only; there is no setter for this value.
        return this.obj.GetFullUri();
      } catch(SecureBlackboxErrorBase e) {
        throw new SecureBlackboxException(e);
      }
    }
  }
  /// <summary>
  /// Specifies the hash algorithm to use.
  /// </summary>
  [DefaultValue("Unknown")]
  public string HashAlgorithm {
    get {
      try {
        // Algorithm names are passed through as strings with no validation on this side.
        return this.obj.GetDigestAlgorithm();
      } catch(SecureBlackboxErrorBase e) {
        throw new SecureBlackboxException(e);
      }
    }
    set {
      try {
        this.obj.SetDigestAlgorithm(value);
      } catch(SecureBlackboxErrorBase e) {
        throw new SecureBlackboxException(e);
      }
    }
  }
  /// <summary>
  /// Contains the issuer's distinguished name.
  /// </summary>
  [DefaultValue("")]
  public string IssuerRDN {
    get {
      try {
        // Read-only, so this value is reported after signing or validation and cannot be assigned
        // here.
        return this.obj.GetReference();
      } catch(SecureBlackboxErrorBase e) {
        throw new SecureBlackboxException(e);
      }
    }
  }
  /// <summary>
  /// The ID of the parent entity.
  /// </summary>
  [DefaultValue("")]
  public string ParentEntity {
    get {
      try {
        return this.obj.GetUri();
      } catch(SecureBlackboxErrorBase e) {
        throw new SecureBlackboxException(e);
      }
    }
    set {
      try {
        // Null or empty values are passed straight to the inner item; any rejection arrives as
        // SecureBlackboxException.
        this.obj.SetUri(value);
      } catch(SecureBlackboxErrorBase e) {
        throw new SecureBlackboxException(e);
      }
    }
  }
  /// <summary>
  /// Contains the serial number of the signer's certificate.
  /// </summary>
  public byte[] SerialNumber {
    get {
      try {
        // Byte arrays carry no DefaultValue attribute, so designers have no default to compare
        // them against.
        return this.obj.GetData();
      } catch(SecureBlackboxErrorBase e) {
        throw new SecureBlackboxException(e);
      }
    }
  }
  /// <summary>
  /// Returns a block of binary data carrying the signature itself.
  /// </summary>
  /// <remarks>
  /// A block of binary data carrying the signature itself. This is a non-interpreted byte array, the
  /// actual structure and encoding of the signature depends on the signature algorithm used.
  /// </remarks>
  public byte[] SignatureBytes {
    get {
      try {
        return this.obj.GetSignedDataBytes();
      } catch(SecureBlackboxErrorBase e) {
        throw new SecureBlackboxException(e);
      }
    }
  }
  /// <summary>
  /// Specifies how the signature is formed: enveloped, enveloping or detached.
  /// </summary>
  [DefaultValue(XMLSignatureTypes.cxstEnveloped)]
  public XMLSignatureTypes SignatureType {
    get {
      try {
        // Cast without validation, like CanonicalizationMethod.
        return (XMLSignatureTypes) this.obj.GetSignatureType();
      } catch(SecureBlackboxErrorBase e) {
        throw new SecureBlackboxException(e);
      }
    }
    set {
      try {
        this.obj.SetSignatureType((int) value);
      } catch(SecureBlackboxErrorBase e) {
        throw new SecureBlackboxException(e);
      }
    }
  }
  /// <summary>
  /// Returns the validity of the signature.
  /// </summary>
  [DefaultValue(SignatureValidities.svtValid)]
  public SignatureValidities SignatureValidationResult {
    get {
      try {
        // Read-only; the reported default is svtValid.
        return (SignatureValidities) this.obj.GetSignatureValidityState();
      } catch(SecureBlackboxErrorBase e) {
        throw new SecureBlackboxException(e);
      }
    }
  }
  /// <summary>
  /// Contains the SKI from the signer's certificate.
  /// </summary>
  public byte[] SubjectKeyID {
    get {
      try {
        return this.obj.GetPayload();
      } catch(SecureBlackboxErrorBase e) {
        throw new SecureBlackboxException(e);
      }
    }
  }
  /// <summary>
  /// Contains the signer's distinguished name.
  /// </summary>
  [DefaultValue("")]
  public string SubjectRDN {
    get {
      try {
        return this.obj.GetLabel();
      } catch(SecureBlackboxErrorBase e) {
        throw new SecureBlackboxException(e);
      }
    }
  }
  /// <summary>
  /// Specifies the name of the enveloped element.
  /// </summary>
  [DefaultValue("")]
  public string XMLElement {
    get {
      try {
        return this.obj.GetIdentifier();
      } catch(SecureBlackboxErrorBase e) {
        throw new SecureBlackboxException(e);
      }
    }
    set {
      try {
        this.obj.SetIdentifier(value);
      } catch(SecureBlackboxErrorBase e) {
        throw new SecureBlackboxException(e);
      }
    }
  }

  public void Dispose() {
    // Setting obj to null afterwards makes a second Dispose call a no-op.
    if (this.obj != null) {
      if (obj != null)
        ((IDisposable) obj).Dispose();
      obj = null;
    }
  }

  public object Clone() {
    // Throws NullReferenceException after Dispose. The clone wraps a separate copy, so disposing
    // one does not affect the other.
    return new XMLSignature((XmlSignatureItem) obj.CloneObject());
  }

  /// <summary>
  /// Hidden from IntelliSense because it exists only for design-time tooling.
  /// </summary>
  [EditorBrowsable(EditorBrowsableState.Never)]
  public string[] GetDescriptiveProps() {
    // An inner item without designer support yields an empty array, never null.
    if (obj is IDesignerProperties)
      return ((IDesignerProperties) obj).GetDescriptiveProps();
    else
      return new string[] {};
  }

  [EditorBrowsable(EditorBrowsableState.Never)]
  public bool GetShouldSerialize() {
    // False whenever the inner item lacks designer support.
    return obj is IDesignerProperties && ((IDesignerProperties) obj).GetShouldSerialize();
  }

}

} //end of namespace nsoftware.SecureBlackbox
