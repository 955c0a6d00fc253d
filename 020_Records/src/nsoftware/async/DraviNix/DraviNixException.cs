using nsoftware.@async.DraviNix;
using System;
using System.Runtime.Serialization;

namespace nsoftware.@async.DraviNix {

/* <summary>
The exception that is thrown when an error occurs during the course of an operation.
</summary>
*/
  [Serializable()]
  public class DraviNixException : System.SystemException {

    private int code = -1;

    protected DraviNixException (SerializationInfo si, StreamingContext sc) : base(si, sc)
    {
      // Reads back the error code stored by GetObjectData, so both methods must use the same
      // "code" key.
      code = (int) si.GetValue("code", typeof(int));
    }

    [System.Security.SecurityCritical]
    public override void GetObjectData (SerializationInfo info, StreamingContext context)
    {
      base.GetObjectData (info, context);
      info.AddValue ("code", code);
    }

    /*
     * Retrieves the original exception
     * if caught from IPWorks and exception
     * has been wrapped.
     */
    private static System.Exception GetOriginalException(System.Exception e) {
      // Strips every TlsException wrapper, so InnerException holds the first exception that is not
      // of that type, or null.
      while (e != null && e is Records.TlsException)
        e = e.InnerException;
      return e;
    }

    /* <summary>
    Initializes a new instance of the <code>DraviNixException</code> class.
    </summary>
    */
    public DraviNixException() { }

    /* <summary>
    Initializes a new instance of the <code>DraviNixException</code> class with a detailed message.
    </summary>
    <param name='msg'>The message that describes the error.</param>
    */
    public DraviNixException(string msg) : this (msg, null, "") { }

    /* <summary>
    Initializes a new instance of the <code>DraviNixException</code> class with a detailed message and the control responsible.
    </summary>
    <param name='msg'>The message that describes the error.</param>
    <param name='ctl'>The control responsible.</param>
    */
    public DraviNixException(string msg, string ctl) : this (msg, null, ctl) { }
    /* <summary>
    Initializes a new instance of the <code>DraviNixException</code> class with a detailed message and error code.
    </summary>
    <param name='code'>The error code.</param>
    <param name='msg'>The message that describes the error.</param>
    */
    public DraviNixException(int code, string msg) : this (msg, null, "") { this.code = code; }
    /* <summary>
    Initializes a new instance of the <code>DraviNixException</code> class with a detailed message and error code.
    </summary>
    <param name='code'>The error code.</param>
    <param name='msg'>The message that describes the error.</param>
    <param name='ctl'>The control responsible.</param>
    */
    public DraviNixException(int code, string msg, string ctl) : this (msg, null, ctl) { this.code = code; }

    /* <summary>
    Internal constructor
    </summary>
    */
    internal DraviNixException(Records.TlsException e) : this (e.T(), e, "") { }
    /* <summary>
    Internal constructor
    </summary>
    */
    internal DraviNixException(Records.TlsException e, string ctl) : this (e.T(), e, ctl) { }

    /* <summary>
    Initializes a new instance of the <code>DraviNixException</code> class with a detailed message and inner exception.
    </summary>
    <param name='msg'>The message that describes the error.</param>
    <param name='e'>Reference to the exception that has been thrown.</param>
    */
    public DraviNixException(string msg, System.Exception e) : this(msg, e, "") { }

    /* <summary>
    Initializes a new instance of the <code>DraviNixException</code> class with a detailed message and inner exception.
    </summary>
    <param name='msg'>The message that describes the error.</param>
    <param name='e'>Reference to the exception that has been thrown.</param>
    <param name='ctl'>The control responsible.</param>
    */
    public DraviNixException(string msg, System.Exception e, string ctl) : base(msg, GetOriginalException(e)) {
      // Takes the code from the wrapper before it is stripped, and replaces any code given to the
      // base call. The int-code constructors then set their own code afterwards.
      if (e != null && e is Records.TlsException)
        code = ((Records.TlsException)e).K();
      // The name of the control responsible is kept in Source. A null argument leaves Source
      // unset.
      this.Source = ctl;
    }

    /* <summary>
    Retrieves the error code of the exception.
    </summary>
    */
    public int Code { get { return code; } }

  }

}
