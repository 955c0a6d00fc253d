using System;
using System.Runtime.Serialization;
using nsoftware.async.IPWorks;
using TlsHandshake;

namespace nsoftware.async.IPWorks {
/// <summary>
/// Carries an integer error code with the message. The code stays -1 unless a constructor sets it
/// or it is taken from a MailException.
/// </summary>
[Serializable]
	public class IPWorksException: SystemException
	{
		/// <summary>
		/// Creates a default ("empty") instance of <b>IPWorksException</b>.
		/// </summary>
		public IPWorksException(){}

		protected IPWorksException(SerializationInfo si, StreamingContext sc): base(si, sc)
		{
			// Reads the value written by GetObjectData. Both must use the same "code" name.
			code = (int)si.GetValue("code", typeof(int));
		}

		/// <summary>
		/// -1 means no code was given.
		/// </summary>
		private int code = -1;

		[System.Security.SecurityCritical]
		public override void GetObjectData(SerializationInfo info, StreamingContext context)
		{
			// Base data is written first so the message and inner exception are kept along with
			// the code.
			base.GetObjectData(info, context);
			info.AddValue("code", code);
		}

		/// <summary>
		/// Creates a new <b>IPWorksException</b> with the message <i>msg</i>.
		/// </summary>
		public IPWorksException(string msg) : this(msg, null, "") {}

    /// <summary>
		/// Creates a new <b>IPWorksException</b> with the message msg.
		/// </summary>
    /// <param name="msg">Text describing the reason for the exception.</param>
    /// <param name="ctl">The origin of the exception.</param>
		public IPWorksException(string msg, string ctl) : this(msg, null, ctl) {}

		/// <summary>
		/// Creates a new <b>IPWorksException</b> with the error code <i>code</i> and message <i>msg</i>.
		/// </summary>
		public IPWorksException(int code, string msg) : this(msg, null, "") { this.code = code; }

    /// <summary>
		/// Creates a new <b>IPWorksException</b> with the error code code and message msg.
		/// </summary>
    /// <param name="code">The error code of the exception.</param>
    /// <param name="msg">Text describing the reason for the exception.</param>
    /// <param name="ctl">The origin of the exception.</param>
		public IPWorksException(int code, string msg, string ctl) : this(msg, null, ctl) { this.code = code; }

    /// <summary>
    /// The message and code come from the MailException. The inner exception becomes its first
    /// cause that is not a MailException.
    /// </summary>
    internal IPWorksException(MailException e): this(e.GetErrorMessage(), e, "") {}

    internal IPWorksException(MailException e, string ctl): this(e.GetErrorMessage(), e, ctl) {}

    /// <summary>
		/// Creates a new <b>IPWorksException</b> with the message msg and from the exception e.
		/// </summary>
    /// <param name="msg">Text describing the reason for the exception.</param>
    /// <param name="e">An Exception object that resulted in this exception.</param>
		public IPWorksException(string msg, Exception e) : this(msg, e, "") {}

    /// <summary>
		/// Creates a new <b>IPWorksException</b> with the message msg and from the exception e raised in control ctl.
		/// </summary>
    /// <param name="msg">Text describing the reason for the exception.</param>
    /// <param name="e">An Exception object that resulted in this exception.</param>
    /// <param name="ctl">The origin of the exception.</param>
		public IPWorksException(string msg, Exception e, string ctl) : base(msg, GetOriginalException(e))
    {
      // Only a direct MailException supplies the code here. The int-code constructors assign
      // theirs after this body runs, so theirs wins.
      if (e != null && e is MailException) code = ((MailException)e).GetErrorCode();
      Source = ctl;
		}

    /// <summary>
    /// Skips nested MailException layers. For example, Mail, then Mail, then IOException gives the
    /// IOException. It returns null when the chain holds only MailExceptions.
    /// </summary>
    private static Exception GetOriginalException(Exception e)
    {
		  while(e != null && e is MailException) {
		    e = e.InnerException;
		  }
		  return e;
		}

    /// <summary>
		/// An integer value providing the underlying error code.
		/// </summary>
		public int Code { get { return code; } }
	}
}
