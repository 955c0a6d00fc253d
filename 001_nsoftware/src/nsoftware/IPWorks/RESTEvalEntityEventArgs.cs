/*
 * Event data for an entity: Entity is read-only.
 */
namespace nsoftware.IPWorks {
using System;
using System.Reflection.Emit;
using nsoftware.async.IPWorks;
using nsoftware.IPWorks;

public class RESTEvalEntityEventArgs : EventArgs {
  internal string Charset;


  internal string _Entity;

  public string Entity {
    get { return _Entity; }
  }

  internal string _Value;

  public string Value {
    get { return _Value; }
    // Value is the only writable member, so a handler can set the value for the entity.
    set { _Value = value; }
  }

}
}
