namespace nsoftware.@async.IPWorks {
  using System;
  using System.ComponentModel;

  /// <summary>
  /// Read-only view over a StringPair: BusyType reads its key and BusyRange its value. Neither can
  /// be set here, so the values only come from the wrapped object.
  /// </summary>
  public class CalFreeBusy : System.ICloneable, IDisposable, TlsHandshake.IDescriptor {
    private TlsHandshake.StringPair obj;

    public CalFreeBusy() { 
      obj = new TlsHandshake.StringPair();
    }
  
    internal CalFreeBusy(TlsHandshake.StringPair obj) {
      this.obj = obj;
    }

    internal TlsHandshake.StringPair Unwrap() { return obj; }

    /**
    * A range of time pertaining to Busy Time.
    *
    * This property is initialized to empty. This is a string indicating the formatted period range for the
    * busy time object.
    */
    [DefaultValue("")]
    public string BusyRange {
      get {
        try {
          // A MailException surfaces as IPWorksException; other exceptions pass through unchanged.
          return obj.GetValue();
        }catch(TlsHandshake.MailException ex){throw new IPWorksException(ex);}
      }
    }

    /**
    * The type of busy time object.
    *
    * This property is initialized to empty. This is a string indicating the type of busy time object.
    */
    [DefaultValue("")]
    public string BusyType {
      get {
        try {
          return obj.GetKey();
        }catch(TlsHandshake.MailException ex){throw new IPWorksException(ex);}
      }
    }

    /// <summary>
    /// Disposes the wrapped object when it is disposable. Later reads and Clone fail with a null
    /// reference.
    /// </summary>
    public void Dispose() {
      if (obj != null && obj is IDisposable)
        ((IDisposable)obj).Dispose();
      
      
      obj = null;
    }

    public object Clone() {
      // Copies through the wrapped object's Clone, so the copy is independent of this instance.
      return new CalFreeBusy((TlsHandshake.StringPair)(obj.Clone()));
    }

    [EditorBrowsable(EditorBrowsableState.Never)]
    public string[] GetDescriptiveProps() {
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
