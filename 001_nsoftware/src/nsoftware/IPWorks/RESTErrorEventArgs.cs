/*
 * Event data for an error: a read-only error code and description, both filled through internal
 * fields.
 */
namespace nsoftware.IPWorks {
using System;
using System.ComponentModel;
using System.Reflection.Emit;
using nsoftware.async.IPWorks;
using nsoftware.IPWorks;

public class RESTErrorEventArgs : EventArgs {
  internal string Charset;


  internal int _ErrorCode;

  public int ErrorCode {
    get { return _ErrorCode; }
  }

  internal string _Description;

  public string Description {
    get { return _Description; }
  }

}
}
