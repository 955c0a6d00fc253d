using System;
using System.ComponentModel;

namespace nsoftware.SecureBlackbox {
  using sbx220w;

  
  /// <summary>
  ///  The event arguments used by the Certificatestorage type.
  /// </summary>
  public class CertificatestorageSupercoreInterceptEventArgs:EventArgs {
    /// <summary>
    /// The component fills these internal fields before raising the event. Handlers can only read
    /// OpId, Id and Obj.
    /// </summary>
    internal int _opId;
    /// <summary>
    ///  An opaque value that identifies the specific request that originated the event.
    /// </summary>
    public int OpId {
      get { return _opId;  }
    }
    
    /// <summary>
    ///  An identifier associated with the intercepted request.
    /// </summary>
    public string Id {
      get { return _id;  }
    }
    
    /// <summary>
    ///  The object carried by the intercepted request.
    /// </summary>
    public object Obj {
      get { return _obj;  }
    }
    
    /// <summary>
    ///  The charset used for string operations.
    /// </summary>
    public string Charset {
      get { return _charset;  }
      // This is the only member a handler can change in this class, and it starts as null.
      set { _charset = value;   }
    }
    
    internal string _charset = null;
    internal string _id = null;
    internal object _obj = null;
    
  }

  /// <summary>
  ///  The event arguments used by the Certificatestorage type.
  /// </summary>
  public class CertificatestorageErrorEventArgs:EventArgs {
    
		
    /// <summary>
    ///  The error code reported by the component.
    /// </summary>
    public int ErrorCode {
      get { return _ErrorCode;  }
    }
    
    /// <summary>
    ///  A description of the error as reported by the component.
    /// </summary>
    public string Description {
      get { return _Description;  }
    }
    
    /// <summary>
    /// Unlike the intercept arguments, Charset here is an internal field that handlers cannot see
    /// or set.
    /// </summary>
    internal string Charset = null;
    internal int _ErrorCode = 0;
    internal string _Description = null;
    
		
  }

  /// <summary>
  ///  The event arguments used by the Certificatestorage type.
  /// </summary>
  public class CertificatestorageNotificationEventArgs:EventArgs {
    
		
    /// <summary>
    ///  The name of the event.
    /// </summary>
    public string EventID {
      get { return _EventID;  }
    }
    
    /// <summary>
    ///  The parameter of the event, if any.
    /// </summary>
    public string EventParam {
      get { return _EventParam;  }
    }
    
    internal string Charset = null;
    internal string _EventID = null;
    internal string _EventParam = null;
    
		
  }

  /// <summary>
  ///  The event arguments used by the Certificatestorage type.
  /// </summary>
  public class CertificatestoragePasswordNeededEventArgs:EventArgs {
    /// <summary>
    ///  Describes what the requested password is needed for.
    /// </summary>
    public string NeededFor {
      get { return _NeededFor;  }
    }
    
    /// <summary>
    ///  The password supplied by the event handler.
    /// </summary>
    public string Password {
      get { return _Password;  }
      // Stays null unless a handler assigns a value.
      set { _Password = value;   }
    }
    
    /// <summary>
    ///  Set to true to cancel the operation that requested the password.
    /// </summary>
    public bool Cancel {
      get { return _Cancel;  }
      // Defaults to false, so the operation goes on unless a handler sets it.
      set { _Cancel = value;   }
    }
    
    internal string Charset = null;
    /// <summary>
    /// NeededFor is filled internally and is read-only to handlers.
    /// </summary>
    internal string _NeededFor = null;
    internal string _Password = null;
    internal bool _Cancel = false;
		
  }

}
