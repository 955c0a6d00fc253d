/*
 * Event data for a header: a read-only Field name and Value, both filled through internal fields.
 */
namespace nsoftware.IPWorks {
using System;
using System.Reflection.Emit;
using nsoftware.async.IPWorks;
using nsoftware.IPWorks;

public class RESTHeaderEventArgs : EventArgs {
  internal string Charset;


  internal string _Field;

  public string Field {
    get { return _Field; }
  }

  internal string _Value;

  public string Value {
    get { return _Value; }
  }

}
}
