/*
 * Event data with no public members, only an internal charset field.
 */
using System;
namespace nsoftware.GardeLia {
  public class SslclientReadyToSendEventArgs : EventArgs {
    internal string Charset = null;
    public SslclientReadyToSendEventArgs() {}
  }
}
