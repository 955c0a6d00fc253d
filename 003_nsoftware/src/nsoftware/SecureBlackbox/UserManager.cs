namespace nsoftware.SecureBlackbox {
	using System;
	using System.ComponentModel;
	using Core;

/// <summary>
/// The exception that is thrown when the component encounters a processing error.
/// </summary>
[Serializable()]
public class SecureBlackboxUserManagerException : SecureBlackboxException{
	public SecureBlackboxUserManagerException() : base() { }
	public SecureBlackboxUserManagerException(string msg) : base(msg) { }
	public SecureBlackboxUserManagerException(string msg, Exception e) : base(msg,e) { }
	
	/// <summary>
	/// Wraps an internal component error so callers see the public exception type.
	/// </summary>
	internal SecureBlackboxUserManagerException(Core.SecureBlackboxException2 e) : base(e) { }
}

/// <summary>
///  This class provides data for the SecureBlackboxUserManager SupercoreIntercept event.
/// </summary>
public class UserManagerSupercoreInterceptEventArgs : EventArgs{
    /// <summary>
    /// The charset value is settable by the handler through Charset. All other fields are filled
    /// internally and exposed read-only.
    /// </summary>
    internal string _charset;
  internal int _opId;
  internal string _id;
  internal object _obj;

  /// <summary>
  ///  Reserved for future use.
  /// </summary>
  public int OpId{
    get{return _opId;}
  }

  /// <summary>
  ///  Reserved for future use.
  /// </summary>
  public string Id {
    get{return _id;}
  }

  /// <summary>
  ///  Reserved for future use.
  /// </summary>
  public object Obj {
    get{return _obj;}
  }

  /// <summary>
  ///  Reserved for future use.
  /// </summary>
  public string Charset { 
	get{return _charset;} 
	set{ _charset=value;} 
  }
}                                                                           


/// <summary>
///  This class provides data for the SecureBlackboxUserManager Error event.
/// </summary>
public class UserManagerErrorEventArgs : EventArgs{
  internal string Charset;
  /// <summary>
  /// The code matches the errorCode value the server passes to its error event, including the fixed
  /// fallback code for exceptions that carry none.
  /// </summary>
  internal int _ErrorCode;
  internal string _Description;

  /// <summary>
  ///  Code of the error that occured during event's execution.
  /// </summary>
  public int ErrorCode {
    get{return _ErrorCode;}
  }

  /// <summary>
  ///  Textual description of the error that occured during event's execution.
  /// </summary>
  public string Description {
    get{return _Description;}
  }
}                                                    


/// <summary>
///  This class provides data for the SecureBlackboxUserManager Notification event.
/// </summary>
public class UserManagerNotificationEventArgs : EventArgs{
  internal string Charset;
  /// <summary>
  /// The id names the notification, such as ListeningStarted or ListeningStopped. For those two the
  /// parameter is "address:port".
  /// </summary>
  internal string _EventID;
  internal string _EventParam;

  /// <summary>
  ///  This parameter specifies the notification type.
  /// </summary>
  public string EventID {
    get{return _EventID;}
  }

  /// <summary>
  ///  This parameter provides additional information about the notification.
  /// </summary>
  public string EventParam {
    get{return _EventParam;}
  }
}                                  
}
