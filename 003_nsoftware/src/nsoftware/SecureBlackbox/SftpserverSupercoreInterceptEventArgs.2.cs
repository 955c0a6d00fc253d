/*
 * Carries the operation id, string id and raw object from FireSupercoreIntercept. Nothing is read
 * back.
 */
using System;

namespace nsoftware.SecureBlackbox {
  public class SftpserverSupercoreInterceptEventArgs : EventArgs {

  public string Charset;
  public int _opId;
  public string _id;
  public object _obj;

  }

}
