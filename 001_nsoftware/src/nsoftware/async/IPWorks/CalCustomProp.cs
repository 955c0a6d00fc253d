namespace nsoftware.@async.IPWorks {
  using System;
  using System.ComponentModel;

  /// <summary>
  /// Public view over a Contact object. Name, Value and Attribute are kept in that object's name,
  /// email and role fields.
  /// </summary>
  public class CalCustomProp : System.ICloneable, IDisposable, TlsHandshake.IDescriptor {
    private TlsHandshake.Contact obj;

    public CalCustomProp() { 
      obj = new TlsHandshake.Contact();
    }
  
    /// <summary>
    /// Sets only name and value; Attribute keeps whatever the wrapped object starts with.
    /// </summary>
    public CalCustomProp(string name, string value) { 
      obj = new TlsHandshake.Contact(name, value);
    }
  
    public CalCustomProp(string name, string value, string attribute) { 
      obj = new TlsHandshake.Contact(name, value, attribute);
    }
  
    internal CalCustomProp(TlsHandshake.Contact obj) {
      this.obj = obj;
    }

    internal TlsHandshake.Contact Unwrap() { return obj; }

    /**
    * The attribute of the element (if any) associated with the value supplied in Value.
    *
    * This property is initially empty. This is a string value indicating the attribute of the element (if any) associated with the value supplied in Value.
    */

    [DefaultValue("")]
    public string Attribute {
      get {
        // A MailException surfaces as IPWorksException, here and in the other accessors. Other
        // exceptions pass through unchanged.
        try {
          return obj.GetRole();
        }catch(TlsHandshake.MailException ex){throw new IPWorksException(ex);}
      } 
      set {
        try {
          obj.SetRole(value);
        }
        catch(TlsHandshake.MailException ex){throw new IPWorksException(ex);}
      }
    }

    
    /**
    * The name of the element for which Value provides the value.
    *
    * This property is initially empty. This is a string value indicating the name of the element for which Value provides the value.
    */

    [DefaultValue("")]
    public string Name {
      get {
        try {
          return obj.GetName();
        }catch(TlsHandshake.MailException ex){throw new IPWorksException(ex);}
      } 
      set {
        try {
          obj.SetName(value);
        }
        catch(TlsHandshake.MailException ex){throw new IPWorksException(ex);}
      }
    }

    
    /**
    * The value of the element indicated by Name.
    *
    * This property is initially empty. This is a string value indicating the value of the element indicated by Name.
    */

    [DefaultValue("")]
    public string Value {
      get {
        try {
          return obj.GetEmail();
        }catch(TlsHandshake.MailException ex){throw new IPWorksException(ex);}
      } 
      set {
        try {
          obj.SetEmail(value);
        }
        catch(TlsHandshake.MailException ex){throw new IPWorksException(ex);}
      }
    }



    /// <summary>
    /// Disposes the wrapped object when it is disposable, which also affects any list sharing it.
    /// Later accessor or Clone calls fail with a null reference.
    /// </summary>
    public void Dispose() {
      if (obj != null && obj is IDisposable)
        ((IDisposable)obj).Dispose();
      
      
      obj = null;
    }

    public object Clone() {
      // Clones the wrapped object, so the copy is independent of this instance.
      return new CalCustomProp((TlsHandshake.Contact)(obj.Clone()));
    }

    [EditorBrowsable(EditorBrowsableState.Never)]
    public string[] GetDescriptiveProps() {
      // An empty array here, and false below, are returned when the wrapped object does not
      // implement IDescriptor.
      if (obj is TlsHandshake.IDescriptor)
        return ((TlsHandshake.IDescriptor)obj).GetDescriptiveProps();
      return new string[0];
    }

    [EditorBrowsable(EditorBrowsableState.Never)]
    public bool GetShouldSerialize() {
      if (obj is TlsHandshake.IDescriptor)
        return ((TlsHandshake.IDescriptor)obj).GetShouldSerialize();
      return false;
    }
  }
}
