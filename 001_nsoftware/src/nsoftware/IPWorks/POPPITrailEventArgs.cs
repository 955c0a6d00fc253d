/*
 * Event data for one trail entry, pairing an integer direction with its message text, both
 * read-only.
 */
using System;
using System.Security;
using nsoftware.IPWorks;

namespace nsoftware.IPWorks {
public class POPPITrailEventArgs : EventArgs {
internal string Charset;
internal int _Direction;
public int Direction {
 get {
  return _Direction;
 }
}

internal string _Message;
public string Message {
 get {
  return _Message;
 }
}

}
}
