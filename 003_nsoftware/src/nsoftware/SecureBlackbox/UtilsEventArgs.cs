/*
 * Event argument classes for intercept, error, notification and async-completion events. Each
 * exposes read-only public properties over internal fields, so only code in the same assembly can
 * fill them in.
 */
namespace nsoftware.SecureBlackbox {
  using System;

  public class UtilsSupercoreInterceptEventArgs : EventArgs {
    internal string _charset;

    internal int _opId;
    internal string _id;
    internal object _obj;
    
    public int OpId {
      get { return _opId; }
    }

    public string Id {
      get { return _id; }
    }

    public object Obj {
      get { return _obj; }
    }

    /// <summary>
    /// Only this class makes Charset a public settable property.
    /// </summary>
    public string Charset {
      get {
        return _charset;
      }
      set {
        _charset = value;
      }
    }
  }

  public class UtilsErrorEventArgs : EventArgs {
    /// <summary>
    /// Here Charset is an internal field, so it is not visible to handlers outside the assembly.
    /// </summary>
    internal string Charset;

    internal int _ErrorCode;
    
    internal string _Description;
    
    public int ErrorCode {
      get { return _ErrorCode; }
    }

    public string Description {
      get { return _Description; }
    }
  }

  public class UtilsNotificationEventArgs : EventArgs {
    internal string Charset;

    internal string _EventID;
    
    internal string _EventParam;
    
    public string EventID {
      get { return _EventID; }
    }

    public string EventParam {
      get { return _EventParam; }
    }
  }

  public class UtilsAsyncCompletedEventArgs : EventArgs {
    internal int _ErrorCode;
    
    internal string _Description;
    
    public int ErrorCode {
      get { return _ErrorCode; }
    }

    public string Description {
      get { return _Description; }
    }
  }
}
