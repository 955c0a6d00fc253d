using System;

namespace nsoftware.SecureBlackbox {
   /// <summary> 
   /// Provides data for the DcauthAsyncCompletedEventHandler event.
   /// 
   /// <remarks> The DcauthAsyncCompleted event is fired when the component has finished
   ///  an asynchronous method.</remarks>
   /// </summary>
   public class DcauthAsyncCompletedEventArgs : EventArgs {
      /// <summary>
      /// Internal so code in this assembly can fill the values after construction while callers
      /// only read them.
      /// </summary>
      internal int _ErrorCode;
      internal string _Description;

      /// <summary>Returns the error code caused by the asynchronous method.</summary>
      public int ErrorCode {
         get {
             return _ErrorCode;
         }
      }

      /// <summary>Returns the error description caused by the asynchronous method.</summary>
      public string Description {
         get {
             return _Description;
         }
      }

      /// <summary>
      /// Until the fields are assigned, ErrorCode reads 0 and Description reads null.
      /// </summary>
      public DcauthAsyncCompletedEventArgs() {
      }
   }
}
