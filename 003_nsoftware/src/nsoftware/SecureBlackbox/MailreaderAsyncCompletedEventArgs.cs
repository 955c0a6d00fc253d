/*
 * Event data exposing a read-only error code and description, whose fields only code in the same
 * assembly can set.
 */
using System;

namespace nsoftware.SecureBlackbox {
  public class MailreaderAsyncCompletedEventArgs : EventArgs {
    internal int _ErrorCode;
    internal string _Description;
    public int ErrorCode { get { return _ErrorCode; } }
    public string Description { get { return _Description; } }
  }
}
