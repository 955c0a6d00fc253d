/*
 * Event data holding an error code and description, set through internal fields and exposed
 * read-only to callers.
 */
namespace nsoftware.SecureBlackbox
{
  using CadesSigning;
  using System;

  public class Pop3clientAsyncCompletedEventArgs : EventArgs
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
