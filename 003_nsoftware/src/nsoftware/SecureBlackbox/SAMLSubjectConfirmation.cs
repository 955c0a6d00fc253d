/*
 * Exposes the SAML subject confirmation fields as string properties over a SamlSubjectConfirmation
 * state object. Each getter and setter forwards to the state's Get/Set pair and rethrows any
 * SecureBlackboxErrorBase as a SecureBlackboxException. Clone, Dispose and the designer helpers
 * also delegate to that state.
 */
namespace nsoftware.SecureBlackbox {
using System;
using Core;
using System.ComponentModel;

public class SAMLSubjectConfirmation : ICloneable, IDisposable, IDesignerProperties {
  /// <summary>
  /// Holds every value. Dispose sets this field to null.
  /// </summary>
  private SamlSubjectConfirmation obj;

  public SAMLSubjectConfirmation() {
    this.obj = new SamlSubjectConfirmation();
  }
    
  /// <summary>
  /// Adopts the given state object without copying it, so this wrapper and any other holder of that
  /// object share it.
  /// </summary>
  internal SAMLSubjectConfirmation(SamlSubjectConfirmation obj) {
    this.obj = obj;
  }

  internal SamlSubjectConfirmation Unwrap() {
    return this.obj;
  }

  [DefaultValue("")]
  public String Address {
    get {
      try {
        return obj.GetAddress();
      } catch (SecureBlackboxErrorBase e) {
        throw new SecureBlackboxException(e);
      }
    }
    set {
      try {
        obj.SetAddress(value);
      } catch (SecureBlackboxErrorBase e) {
        throw new SecureBlackboxException(e);
      }
    }
  }

  /// <summary>
  /// Reads and writes the state's placeholder value through GetPlaceholder and SetPlaceholder.
  /// </summary>
  [DefaultValue("")]
  public String Data {
    get {
      try {
        return obj.GetPlaceholder();
      } catch (SecureBlackboxErrorBase e) {
        throw new SecureBlackboxException(e);
      }
    }
    set {
      try {
        obj.SetPlaceholder(value);
      } catch (SecureBlackboxErrorBase e) {
        throw new SecureBlackboxException(e);
      }
    }
  }

  /// <summary>
  /// Maps to the state's AuthType value.
  /// </summary>
  [DefaultValue("")]
  public String DataType {
    get {
      try {
        return obj.GetAuthType();
      } catch (SecureBlackboxErrorBase e) {
        throw new SecureBlackboxException(e);
      }
    }
    set {
      try {
        obj.SetAuthType(value);
      } catch (SecureBlackboxErrorBase e) {
        throw new SecureBlackboxException(e);
      }
    }
  }

  /// <summary>
  /// Maps to the state's Identifier value.
  /// </summary>
  [DefaultValue("")]
  public String ID {
    get {
      try {
        return obj.GetIdentifier();
      } catch (SecureBlackboxErrorBase e) {
        throw new SecureBlackboxException(e);
      }
    }
    set {
      try {
        obj.SetIdentifier(value);
      } catch (SecureBlackboxErrorBase e) {
        throw new SecureBlackboxException(e);
      }
    }
  }

  [DefaultValue("")]
  public String InResponseTo {
    get {
      try {
        return obj.GetInResponseTo();
      } catch (SecureBlackboxErrorBase e) {
        throw new SecureBlackboxException(e);
      }
    }
    set {
      try {
        obj.SetInResponseTo(value);
      } catch (SecureBlackboxErrorBase e) {
        throw new SecureBlackboxException(e);
      }
    }
  }

  [DefaultValue("")]
  public String Method {
    get {
      try {
        return obj.GetMethod();
      } catch (SecureBlackboxErrorBase e) {
        throw new SecureBlackboxException(e);
      }
    }
    set {
      try {
        obj.SetMethod(value);
      } catch (SecureBlackboxErrorBase e) {
        throw new SecureBlackboxException(e);
      }
    }
  }

  /// <summary>
  /// NotBefore and NotOnOrAfter are passed through as plain strings, with no parsing in this
  /// wrapper.
  /// </summary>
  [DefaultValue("")]
  public String NotBefore {
    get {
      try {
        return obj.GetNotBefore();
      } catch (SecureBlackboxErrorBase e) {
        throw new SecureBlackboxException(e);
      }
    }
    set {
      try {
        obj.SetNotBefore(value);
      } catch (SecureBlackboxErrorBase e) {
        throw new SecureBlackboxException(e);
      }
    }
  }

  [DefaultValue("")]
  public String NotOnOrAfter {
    get {
      try {
        return obj.GetNotOnOrAfter();
      } catch (SecureBlackboxErrorBase e) {
        throw new SecureBlackboxException(e);
      }
    }
    set {
      try {
        obj.SetNotOnOrAfter(value);
      } catch (SecureBlackboxErrorBase e) {
        throw new SecureBlackboxException(e);
      }
    }
  }

  [DefaultValue("")]
  public String Recipient {
    get {
      try {
        return obj.GetRecipient();
      } catch (SecureBlackboxErrorBase e) {
        throw new SecureBlackboxException(e);
      }
    }
    set {
      try {
        obj.SetRecipient(value);
      } catch (SecureBlackboxErrorBase e) {
        throw new SecureBlackboxException(e);
      }
    }
  }

  /// <summary>
  /// Disposes the state and drops the reference. A second call does nothing, because of the null
  /// check.
  /// </summary>
  public void Dispose() {
    if (this.obj != null) {
      ((IDisposable)this.obj).Dispose();
    }
    this.obj = null;
  }

  /// <summary>
  /// Wraps the state's CloneObject result in a new wrapper through the internal constructor.
  /// </summary>
  public Object Clone() {
    return new SAMLSubjectConfirmation((SamlSubjectConfirmation)this.obj.CloneObject());
  }

  /// <summary>
  /// Returns an empty array when the state does not implement IDesignerProperties.
  /// GetShouldSerialize below returns false in that case.
  /// </summary>
  [EditorBrowsable(EditorBrowsableState.Never)]
  public string[] GetDescriptiveProps() {
    if ((object)obj is IDesignerProperties) {
      return ((IDesignerProperties)(object)obj).GetDescriptiveProps();
    }
      
    return new string[]{};
  }

  [EditorBrowsable(EditorBrowsableState.Never)]
  public bool GetShouldSerialize() {
    return (object)obj is IDesignerProperties && ((IDesignerProperties)(object)obj).GetShouldSerialize();
  }
}
}
