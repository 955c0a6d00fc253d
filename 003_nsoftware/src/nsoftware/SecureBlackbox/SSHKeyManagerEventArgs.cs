/*
 * Event argument classes for SSHKeyManager. Their public getters are read-only, while the internal
 * fields are filled in by the Fire methods and the async tasks before each event is raised.
 */
namespace nsoftware.SecureBlackbox;
using System;
using System.ComponentModel;
using Core;

public class SSHKeyManagerSupercoreInterceptEventArgs: EventArgs
{
  /// <summary>
  /// Unlike in the other argument classes, Charset here is a public settable property over this
  /// field.
  /// </summary>
  internal string _charset = null!;
  internal int _opId = 0;
  public int OpId { get { return _opId; } }
  internal string _id = null!;
  public string Id { get { return _id; } }
  internal object _obj = null!;
  public object Obj { get { return _obj; } }
  public string Charset { get { return _charset; } set { _charset = value; } }

  public SSHKeyManagerSupercoreInterceptEventArgs() : base() { }
} // class SSHKeyManagerSupercoreInterceptEventArgs

public class SSHKeyManagerErrorEventArgs: EventArgs
{
  /// <summary>
  /// Charset is an internal field in this class, so handlers cannot read it.
  /// </summary>
  internal string Charset = null!;
  internal int _ErrorCode = 0;
  public int ErrorCode { get { return _ErrorCode; } }
  internal string _Description = null!;
  public string Description { get { return _Description; } }

  public SSHKeyManagerErrorEventArgs() : base() { }
} // class SSHKeyManagerErrorEventArgs

public class SSHKeyManagerNotificationEventArgs: EventArgs
{
  internal string Charset = null!;
  internal string _EventID = null!;
  public string EventID { get { return _EventID; } }
  internal string _EventParam = null!;
  public string EventParam { get { return _EventParam; } }

  public SSHKeyManagerNotificationEventArgs() : base() { }
} // class SSHKeyManagerNotificationEventArgs

public class SSHKeyManagerAsyncCompletedEventArgs : EventArgs
{
  /// <summary>
  /// These keep their defaults when the async call succeeded and are copied from the caught error
  /// otherwise.
  /// </summary>
  internal int _ErrorCode = 0;
  public int ErrorCode { get { return _ErrorCode; } }
  internal string _Description = null!;
  public string Description { get { return _Description; } }

  public SSHKeyManagerAsyncCompletedEventArgs() : base() { }
} // class SSHKeyManagerAsyncCompletedEventArgs
