/*
 * Event data with an error code and description, filled through the internal underscore fields and
 * read through getters.
 */
namespace nsoftware.SecureBlackbox
{
  using CadesSigning;
  using System;

  public class RestclientAsyncCompletedEventArgs : EventArgs
  {
		internal int _ErrorCode;
		
		internal string _Description;

    public int ErrorCode
    {
      get { return _ErrorCode; }
    }

    public string Description
    {
      get { return _Description; }
    }
  }
}
