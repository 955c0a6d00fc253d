using System;

namespace nsoftware.ZenviRio {
   /// <summary>
   ///   Log exception.
   /// </summary>
   [System.Serializable()]
   public class ZenviRioObjsearchException : nsoftware.ZenviRio.ZenviRioException {
      /// <summary>
      /// Serializable exception type whose public constructors each pass straight to ZenviRioException.
      /// </summary>
      public ZenviRioObjsearchException() : base() {}
      public ZenviRioObjsearchException(string msg) : base(msg) {}
      public ZenviRioObjsearchException(string msg, System.Exception e) : base(msg,e) {}
      protected ZenviRioObjsearchException(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context) : base(info,context) {}
      [System.Security.Permissions.SecurityPermission(System.Security.Permissions.SecurityAction.Demand, SerializationFormatter=true)]
      public override void GetObjectData(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context) {
         base.GetObjectData(info,context);
      }
      /// <summary>
      /// Wraps a native error so callers see an ZenviRio exception.
      /// </summary>
      internal ZenviRioObjsearchException(App.Transactions.NativeException e) : base(e) {}
   }


}
