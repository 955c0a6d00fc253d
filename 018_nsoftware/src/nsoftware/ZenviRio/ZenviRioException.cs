/*
 * Wraps errors with an integer code, -1 by default, copied from a passed NativeException; the
 * inner exception skips NativeException layers, and serialization stores the code under "code".
 */
using System;
using System.Runtime.Serialization;
using App.Transactions;

namespace nsoftware.ZenviRio
{
  
[Serializable]
public class ZenviRioException : SystemException {
  private int code = -1;

  protected ZenviRioException(SerializationInfo si, StreamingContext sc) : base(si,sc) {
    this.code = (int) si.GetValue("code", typeof(int));
  }

  [System.Security.Permissions.SecurityPermission(System.Security.Permissions.SecurityAction.Demand, SerializationFormatter=true)]
  public override void GetObjectData(SerializationInfo info, StreamingContext context) {
    base.GetObjectData(info, context);
    info.AddValue("code", this.code);
  }

  private static Exception GetOriginalException(Exception e){
    // If every link is a NativeException, this returns null and no inner exception is kept.
    while((e != null) && (e is NativeException)) {
      e = e.InnerException;
    }
    return e;
  }

  public ZenviRioException() {
  }
  public ZenviRioException (String msg) : this (msg, (Exception) null) {
  }
  internal ZenviRioException (NativeException e) : this (e.GetMessage(), e) {
  }

  public ZenviRioException (String msg, Exception e) : base (msg, GetOriginalException(e)) {
    // The code comes from the outermost exception given, before unwrapping.
    if ((e != null) && (e is NativeException)) {
      this.code = ((NativeException) e).GetCode();
    }
  }

  public int Code { get { return code; } }
}

}
