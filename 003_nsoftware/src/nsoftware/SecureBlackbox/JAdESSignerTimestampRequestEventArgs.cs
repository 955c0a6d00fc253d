/*
 * Exposes a timestamp request and its TSA to handlers, both read-only; a handler can supply
 * TimestampResponse and set SuppressDefault.
 */
namespace nsoftware.SecureBlackbox
{
using System;

public class JAdESSignerTimestampRequestEventArgs: EventArgs
{
  internal string Charset;
  
  internal String _TSA; // readonly
  internal String _TimestampRequest; // readonly
  internal String _TimestampResponse;
  /// <summary>
  /// Starts false; the empty constructor leaves every field at its default.
  /// </summary>
  internal bool _SuppressDefault;
  public String TSA
  {
    get { return _TSA; }
  }
  public String TimestampRequest
  {
    get { return _TimestampRequest; }
  }
  public String TimestampResponse
  {
    get { return _TimestampResponse; }
    set { _TimestampResponse = value; }
  }
  public bool SuppressDefault
  {
    get { return _SuppressDefault; }
    set { _SuppressDefault = value; }
  }

  public JAdESSignerTimestampRequestEventArgs()
  {
  }

}
}
