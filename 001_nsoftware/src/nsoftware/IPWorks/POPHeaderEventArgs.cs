/*
 * Event data for one header line, holding its field name and value as read-only strings.
 */
using System;
using System.Security;
using nsoftware.IPWorks;
namespace nsoftware.IPWorks {
public class POPHeaderEventArgs : EventArgs {
internal string Charset;
internal string _Field;
public string Field {
 get {
  return _Field;
 }
}

internal string _Value;
public string Value {
 get {
  return _Value;
 }
}

}
}
