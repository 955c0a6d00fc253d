/*
 * Exposes a ScalarProperty through public properties; each getter and setter forwards to one
 * method of the inner object and rethrows any MailException as IPWorksException. Public
 * constructors create a new inner object. The internal constructor and Unwrap let
 * ODataEntryPropertyList share its stored object, so edits made through a wrapper reach the list.
 */
using System;
using System.ComponentModel;
using nsoftware.async.IPWorks;
using TlsHandshake;
using Common;
namespace nsoftware.async.IPWorks {
public class ODataEntryProperty : ICloneable, IDisposable, IDescriptor {
  private ScalarProperty obj;

  public ODataEntryProperty()  {
    this.obj = new ScalarProperty(); 
  }
  public ODataEntryProperty(string name,
                            string value)  {
    this.obj = new ScalarProperty(name, value); 
  }
  public ODataEntryProperty(string name,
                            string value,
                            string schemaType)  {
    this.obj = new ScalarProperty(name, value, schemaType); 
  }

  internal ODataEntryProperty(ScalarProperty obj)  {
    this.obj = obj;
  }

  internal ScalarProperty Unwrap() {
    return this.obj;
  }

  #region Public properties


  /// <summary>
  /// DefaultValue attributes only tell designers and serializers which value counts as default;
  /// they set nothing, and the inner object supplies the actual values.
  /// </summary>
  [DefaultValue("")]
  public string Attributes {
    get {
      try {
        return obj.GetName10();
      } catch(MailException e) {
        throw new IPWorksException(e);
      }
    }
    set {
      try {
        obj.SetName(value);
      } catch(MailException e) {
        throw new IPWorksException(e);
      }
    }
  }

  [DefaultValue(false)]
  public bool IsNull {
    get {
      try {
        return obj.IsNull();
      } catch(MailException e) {
        throw new IPWorksException(e);
      }
    }
    set {
      try {
        obj.SetNull(value);
      } catch(MailException e) {
        throw new IPWorksException(e);
      }
    }
  }

  [DefaultValue("")]
  public string Name {
    get {
      try {
        return obj.GetPrefix();
      } catch(MailException e) {
        throw new IPWorksException(e);
      }
    }
    set {
      try {
        obj.SetPrefix(value);
      } catch(MailException e) {
        throw new IPWorksException(e);
      }
    }
  }

  [DefaultValue("")]
  public string SchemaType {
    get {
      try {
        return obj.GetEdmType();
      } catch(MailException e) {
        throw new IPWorksException(e);
      }
    }
    set {
      try {
        obj.SetEdmType(value);
      } catch(MailException e) {
        throw new IPWorksException(e);
      }
    }
  }

  [DefaultValue("")]
  public string Value {
    get {
      try {
        return obj.GetValue();
      } catch(MailException e) {
        throw new IPWorksException(e);
      }
    }
    set {
      try {
        obj.SetValue(value);
      } catch(MailException e) {
        throw new IPWorksException(e);
      }
    }
  }

  /// <summary>
  /// No setter is forwarded, so this value can only come from the inner object.
  /// </summary>
  [DefaultValue("")]
  public string XPath {
    get {
      try {
        return obj.GetAnnotation();
      } catch(MailException e) {
        throw new IPWorksException(e);
      }
    }
  }


  #endregion

  #region Public methods
  /// <summary>
  /// Disposes the inner object only if it implements IDisposable, then clears the field; a second
  /// call finds null and only assigns null again.
  /// </summary>
  public void Dispose() {
    if (obj != null && obj is IDisposable)
      ((IDisposable)(obj)).Dispose();
    obj = null;
  }

  /// <summary>
  /// Wraps the result of the inner object's Clone in a new wrapper, whereas the internal
  /// constructor shares the object it receives.
  /// </summary>
  public object Clone() {
    return new ODataEntryProperty((ScalarProperty)(this.obj.Clone()));
  }

  #endregion

  #region PropertyGrid-related code.

  /// <summary>
  /// EditorBrowsable Never hides this from IntelliSense; it returns an empty array when the inner
  /// object is not an IDescriptor.
  /// </summary>
  [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
  public string[] GetDescriptiveProps() {
    if (obj is IDescriptor) {
      return ((IDescriptor)obj).GetDescriptiveProps();
    } else {
      return new string[0];
    }
  }

  /// <summary>
  /// False whenever the inner object is not an IDescriptor, otherwise the inner object's own
  /// answer.
  /// </summary>
  [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
  public bool GetShouldSerialize() {
    return (obj is IDescriptor) && ((IDescriptor)obj).GetShouldSerialize();
  }

  #endregion
}
}
