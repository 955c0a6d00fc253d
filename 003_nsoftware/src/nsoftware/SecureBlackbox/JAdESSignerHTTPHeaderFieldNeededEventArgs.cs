/*
 * Asks a handler for the value of an HTTP header field: FieldName is read-only, and the handler
 * answers through FieldValues.
 */
namespace nsoftware.SecureBlackbox
{
using System;

public class JAdESSignerHTTPHeaderFieldNeededEventArgs: EventArgs
{
  internal string Charset;
  
  internal String _FieldName; // readonly
  internal String _FieldValues;
  public String FieldName
  {
    get { return _FieldName; }
  }
  public String FieldValues
  {
    get { return _FieldValues; }
    set { _FieldValues = value; }
  }

  public JAdESSignerHTTPHeaderFieldNeededEventArgs()
  {
  }

}
}
