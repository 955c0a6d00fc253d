/*
 * Event data describing one listed message by number, UID string and size, each set through an
 * internal field and read through a getter-only property.
 */
using System;
using System.Security;
using nsoftware.IPWorks;

namespace nsoftware.IPWorks {
public class POPMessageListEventArgs : EventArgs {
internal string Charset;
internal int _MessageNumber;
public int MessageNumber {
 get {
  return _MessageNumber;
 }
}

internal string _MessageUID;
public string MessageUID {
 get {
  return _MessageUID;
 }
}

internal int _MessageSize;
public int MessageSize {
 get {
  return _MessageSize;
 }
}

}
}
