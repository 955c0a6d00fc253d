/*
 * Event-argument types for intercept, document-loaded, error and notification events. Their
 * internal fields are filled by code in the same assembly, and handlers read them through getters.
 * Only Charset on the intercept args and Cancel on the document-loaded args can be set, which lets
 * a handler pass a value back.
 */
using nsoftware.SecureBlackbox;

#pragma warning disable 1591

namespace nsoftware.SecureBlackbox {


public class PdfencryptorSupercoreInterceptEventArgs : System.EventArgs
{
  internal string _charset = null;
  internal string _id = null;
  internal object _obj = null;
  internal int _opId = 0;
  public int OpId { get { return _opId; } }

  public string Id { get { return _id; } }

  public object Obj { get { return _obj; } }

  public string Charset
  {
  get { return _charset; }
  set { _charset = value; }
  }

  public PdfencryptorSupercoreInterceptEventArgs() {}
}

public class PdfencryptorDocumentLoadedEventArgs : System.EventArgs
{
  /// <summary>
  /// This Charset is internal only; unlike the one on the intercept args, handlers cannot see it.
  /// </summary>
  internal string Charset = null;

/// <summary>
/// Stays false unless a handler sets it.
/// </summary>
internal bool _Cancel = false;
    public bool Cancel
  {
  get { return _Cancel; }
  set { _Cancel = value; }
  }

  public PdfencryptorDocumentLoadedEventArgs() {}
}

public class PdfencryptorErrorEventArgs : System.EventArgs
{
  internal string Charset = null;

  internal int _ErrorCode = 0;
  public int ErrorCode { get { return _ErrorCode; } }

  internal string _Description = null;
  public string Description { get { return _Description; } }

  public PdfencryptorErrorEventArgs() {}
}

public class PdfencryptorNotificationEventArgs : System.EventArgs
{
  internal string Charset = null;

  internal string _EventID = null;
  public string EventID { get { return _EventID; } }

  internal string _EventParam = null;
  public string EventParam { get { return _EventParam; } }

  public PdfencryptorNotificationEventArgs() {}
}
}
#pragma warning restore 1591
