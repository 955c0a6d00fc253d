using System;
using System.Runtime.Serialization;
using System.Security;

namespace nsoftware.IPWorks {

	/// <summary>
	/// The exception that is thrown when an unhandled IPWorks exception occurs.
	/// </summary>
	[Serializable]
    public class IPWorksException : System.SystemException
    {
		/// <summary>
		/// Stays -1 unless a code is given or taken from a wrapped NativeException; the
		/// parameterless constructor keeps -1.
		/// </summary>
		private int code = -1;

		/// <summary>Used by the serialization mechanism.</summary>
        protected IPWorksException(SerializationInfo si, StreamingContext sc) : base(si, sc)
        {
			// Reads the "code" entry that GetObjectData writes, so the two names must stay equal.
			code = (int) si.GetValue("code",typeof(int));
        }
        
        /// <summary>
        /// Overriding GetObjectData of a serialisable exception needs the same security attribute
        /// as the base method.
        /// </summary>
        [SecurityCritical]
		public override void GetObjectData (SerializationInfo info, StreamingContext context)
		{
			// Base data goes first, and "code" is added next to it.
			base.GetObjectData (info, context);
			info.AddValue ("code", code);
		}

		/// <summary>
		/// Returns the first inner exception that is not a NativeException, or null if the whole
		/// chain is native.
		/// </summary>
		private static System.Exception GetOriginalException(System.Exception e) 
		{
			// Walks InnerException links; a chain with several NativeException layers is unwrapped
			// completely.
			while (e != null && e is CertificateTools.NativeException)
				e = e.InnerException;
			// This result becomes InnerException, so callers never see the native wrapper there.
			return e;
		}

		/// <summary>
		///  Initializes a new instance of IPWorksException.
		/// </summary>
		public IPWorksException() {}

		/// <summary>
		///  Initializes a new instance of IPWorksException with a specified error message.
		/// </summary>
		public IPWorksException(string msg) : this(msg,(Exception) null, "") {}

		/// <summary>
		///  Initializes a new instance of IPWorksException with a specified error message.
		/// </summary>
		public IPWorksException(string msg, string ctl) : this(msg,(Exception) null, ctl) {}


		/// <summary>
		///  Initializes a new instance of IPWorksException with a specified error code and error message.
		/// </summary>
		public IPWorksException(int code, string msg) : this(msg, (Exception) null, "") {this.code = code;}


		/// <summary>
		///  Initializes a new instance of IPWorksException with a specified error code and error message.
		/// </summary>
		public IPWorksException(int code, string msg, string ctl) : this(msg, (Exception) null, ctl) {this.code = code;}

		/// <summary>
		///  Initializes a new instance of IPWorksException with IPWorksException and source control.
		/// </summary>
		internal IPWorksException(CertificateTools.NativeException e) : this(e.GetMessageText(), e, "") {}

		/// <summary>
		///  Initializes a new instance of IPWorksException with IPWorksException and source control.
		/// </summary>
		internal IPWorksException(CertificateTools.NativeException e, string ctl) : this(e.GetMessageText(), e, ctl) {}

		/// <summary>
		///  Initializes a new instance of IPWorksException with a specified error message and a reference to the inner exception that is the cause of this exception.
		/// </summary>
		public IPWorksException(string msg, System.Exception e) : this(msg, e, "") {}

		/// <summary>
		///  Initializes a new instance of IPWorksException with a specified error message and a reference to the inner exception that is the cause of this exception.
		/// </summary>
		public IPWorksException(string msg, System.Exception e, string ctl) : base(msg, GetOriginalException(e))
		{
			// The code is taken from the exception as passed in, before unwrapping, so it reflects
			// the native error and not the inner cause.
			if (e != null && e is CertificateTools.NativeException)
				this.code = ((CertificateTools.NativeException) e).GetCode();
			// Source holds the name of the component that raised the error, for example
			// "DTLSServer", or "" when none is given.
			this.Source = ctl;
		}

		/// <summary>
		/// Returns the code of the exception.
		/// </summary>
		public int Code { get {return this.code;}}
	}

}
