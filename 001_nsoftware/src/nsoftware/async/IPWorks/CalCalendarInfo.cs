namespace nsoftware.@async.IPWorks {
  using System;
  using System.ComponentModel;

  /// <summary>
  /// Public view over a DavProperties object. Each property reads or writes that object directly,
  /// so every wrapper sharing one instance sees the others' changes.
  /// </summary>
  public class CalCalendarInfo : System.ICloneable, IDisposable, TlsHandshake.IDescriptor {
    private TlsHandshake.DavProperties obj;

    public CalCalendarInfo() { 
      obj = new TlsHandshake.DavProperties();
    }
  
    /// <summary>
    /// Wraps the given object without copying it; the list types use this to hand out views over
    /// the items they hold.
    /// </summary>
    internal CalCalendarInfo(TlsHandshake.DavProperties obj) {
      this.obj = obj;
    }

    internal TlsHandshake.DavProperties Unwrap() { return obj; }

    /**
    * The color associated with the calendar object.
    *
    * This property is initially empty.
    */
    [DefaultValue("")]
    public string Color {
      get {
        // A MailException surfaces as IPWorksException, here and in every accessor below. Other
        // exceptions pass through unchanged.
        try {
          return obj.GetCalendarColor();
        }catch(TlsHandshake.MailException ex){throw new IPWorksException(ex);}
      } 
      set {
        try {
          obj.SetCalendarColor(value);
        }
        catch(TlsHandshake.MailException ex){throw new IPWorksException(ex);}
      }
    }

    /**
    * The change tag associated with the calendar object.
    *
    * This property is initially empty.
    *
    * A string value indicating the ctag (change-tag) associated with the calendar collection.
    */
    [DefaultValue("")]
    public string CTag {
      get {
        try {
          return obj.GetCTag();
        }catch(TlsHandshake.MailException ex){throw new IPWorksException(ex);}
      } 
      set {
        try {
          obj.SetCTag(value);
        }
        catch(TlsHandshake.MailException ex){throw new IPWorksException(ex);}
      }
    }

    /**
    * The description of the calendar object.
    *
    * This property is initially empty.
    *
    * A string value indicating the description of the calendar collection.
    */
    [DefaultValue("")]
    public string Description {
      get {
        try {
          return obj.GetCalendarDescription();
        }catch(TlsHandshake.MailException ex){throw new IPWorksException(ex);}
      } 
      set {
        try {
          obj.SetCalendarDescription(value);
        }
        catch(TlsHandshake.MailException ex){throw new IPWorksException(ex);}
      }
    }

    /**
    * The display name associated with the calendar object.
    *
    * This property is initially empty.
    *
    * A string value indicating the display name of the calendar collection.
    */
    [DefaultValue("")]
    public string DisplayName {
      get {
        try {
          return obj.GetDisplayName();
        }catch(TlsHandshake.MailException ex){throw new IPWorksException(ex);}
      } 
      set {
        try {
          obj.SetDisplayName(value);
        }
        catch(TlsHandshake.MailException ex){throw new IPWorksException(ex);}
      }
    }

    /**
    * Returns the number of properties.
    *
    * This property can be used in a loop along with PropertyIndex to
    * retrieve all the properties.
    */
    [DefaultValue(0)]
    public int PropertyCount {
      get {
        try {
          return obj.Count();
        }catch(TlsHandshake.MailException ex){throw new IPWorksException(ex);}
      } 
    }

    /**
    * The index of the current property.
    *
    * This property is used to specify which property information is being referenced. It may have a value
    * ranging from 0 to PropertyCount - 1.
    */
    [DefaultValue(0)]
    public int PropertyIndex {
      get {
        try {
          return obj.GetCurrentIndex();
        }catch(TlsHandshake.MailException ex){throw new IPWorksException(ex);}
      } 
      // Selects the entry that PropertyName and PropertyValue report. The expected range is 0 to
      // PropertyCount - 1, and the wrapped object decides what happens outside it.
      set {
        try {
          obj.SetCurrentIndex(value);
        }
        catch(TlsHandshake.MailException ex){throw new IPWorksException(ex);}
      }
    }

    /**
    * The name or type of the property returned.
    *
    * This property identifies the specific name or type of the property returned.
    */
    [DefaultValue("0")]
    public string PropertyName {
      get {
        try {
          return obj.CurrentName();
        }catch(TlsHandshake.MailException ex){throw new IPWorksException(ex);}
      } 
    }

    /**
    * The value of the returned property.
    *
    * This property will contain the value associated with the returned property.
    */
    [DefaultValue("")]
    public string PropertyValue {
      get {
        try {
          return obj.CurrentValue();
        }catch(TlsHandshake.MailException ex){throw new IPWorksException(ex);}
      } 
    }

    /**
    * The URL associated with the calendar object.
    *
    * This property is initially empty.
    */
    [DefaultValue("")]
    public string URL {
      get {
        try {
          return obj.GetHref();
        }catch(TlsHandshake.MailException ex){throw new IPWorksException(ex);}
      } 
      set {
        try {
          obj.SetHref(value);
        }
        catch(TlsHandshake.MailException ex){throw new IPWorksException(ex);}
      }
    }

    /// <summary>
    /// Disposes the wrapped object when it is disposable, which also affects any list or wrapper
    /// sharing it. Afterwards every accessor and Clone fail with a null reference.
    /// </summary>
    public void Dispose() {
      if (obj != null && obj is IDisposable)
        ((IDisposable)obj).Dispose();
      
      
      obj = null;
    }

    public object Clone() {
      // Clones the wrapped object, so the copy can change without affecting this instance.
      return new CalCalendarInfo((TlsHandshake.DavProperties)(obj.Clone()));
    }

    [EditorBrowsable(EditorBrowsableState.Never)]
    public string[] GetDescriptiveProps() {
      // An empty array is returned when the wrapped object does not implement IDescriptor.
      if (obj is TlsHandshake.IDescriptor)
        return ((TlsHandshake.IDescriptor)obj).GetDescriptiveProps();
      return new string[0];
    }

    [EditorBrowsable(EditorBrowsableState.Never)]
    public bool GetShouldSerialize() {
      // False is returned when the wrapped object does not implement IDescriptor.
      if (obj is TlsHandshake.IDescriptor)
        return ((TlsHandshake.IDescriptor)obj).GetShouldSerialize();
      return false;
    }
  }
}
