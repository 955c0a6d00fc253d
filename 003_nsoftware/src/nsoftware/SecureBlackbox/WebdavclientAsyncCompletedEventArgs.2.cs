/*
 * Event data with an integer error code and a description, set through internal fields within the
 * assembly and read through get-only properties.
 */
using System;
using System.ComponentModel;

namespace nsoftware.SecureBlackbox {
#region Event Args
public class WebdavclientAsyncCompletedEventArgs : EventArgs {
   internal int _ErrorCode;
   public int ErrorCode {
      get { return _ErrorCode; }
   }

   internal string _Description;
   public string Description {
      get { return _Description; }
   }

}
#endregion

}
