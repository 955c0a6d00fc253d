using System;

using nsoftware.async.RalsaZa;
using NamedPipes;

namespace nsoftware.@async.RalsaZa {

#pragma warning disable CS1591
	[Serializable]
	public class RalsaZaException : System.SystemException {
		/// <summary>
		/// -1 marks an error with no numeric code supplied.
		/// </summary>
		private int code = -1;

		protected RalsaZaException(System.Runtime.Serialization.SerializationInfo si, System.Runtime.Serialization.StreamingContext sc)
		: base(si, sc) {
			// Restores the code written by GetObjectData; the key "code" must stay identical in
			// both places or deserialization fails.
			code = (int)si.GetValue("code", typeof(int));
		}

		/// <summary>
		/// Must call the base first so the message and inner exception are serialized alongside the
		/// code.
		/// </summary>
		[System.Security.SecurityCritical]
		public override void GetObjectData(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context) {
			base.GetObjectData(info, context);
			info.AddValue("code", code);
		}

		/// <summary>
		/// Walks down nested MailException wrappers so InnerException holds the first
		/// non-MailException cause, or null when the chain ends in wrappers only.
		/// </summary>
		private static Exception GetOriginalException(Exception e) {
			while (e != null && e is MailException) {
				e = e.InnerException;
			}

			return e;
		}


		public RalsaZaException() { }
		public RalsaZaException(string msg) : this(msg, null, "") { }
		public RalsaZaException(string msg, string ctl) : this(msg, null, ctl) { }
		/// <summary>
		/// Code stays -1 unless set here or taken from a MailException.
		/// </summary>
		public RalsaZaException(int code, string msg) : this(msg, null, "") { this.code = code; }
		public RalsaZaException(int code, string msg, string ctl) : this(msg, null, ctl) { this.code = code; }
		internal RalsaZaException(MailException e) : this(e.GetText(), e, "") { }
		internal RalsaZaException(MailException e, string ctl) : this(e.GetText(), e, ctl) { }
		public RalsaZaException(string msg, Exception e) : this(msg, e, "") { }

		public RalsaZaException(string msg, Exception e, string ctl) : base(msg, GetOriginalException(e)) {
			// The code is taken from the outermost MailException passed in, not from any inner one
			// skipped by GetOriginalException.
			if (e != null && e is MailException) {
				code = ((MailException)e).GetCode();
			}

			// Source reports the component name; the message-only overloads pass an empty string.
			Source = ctl;
		}

		public int Code { get { return code; } }
	}
	public class PipeClientConnectedEventArgs : EventArgs {
		internal string Charset;
		public PipeClientConnectedEventArgs() {}
	}

	public class PipeClientDataInEventArgs : EventArgs {
		internal string Charset;
		internal byte[] _TextB;
		internal bool EndOfLine;
		/// <summary>
		///  Returns the data received from the remote host.
		/// </summary>
		public byte[] TextB { get{ return _TextB;} }
		/// <summary>
		///  Returns the data received from the remote host.
		/// </summary>
		public string Text { get{ return Configuration.EncodingHelper.GetString(TextB, Charset);} }
		/// <summary>
		///  Returns True if an end-of-line was just read, otherwise returns False.
		/// </summary>
		public bool EOL { get{ return EndOfLine;} }
		public PipeClientDataInEventArgs() {}
	}

	public class PipeClientDisconnectedEventArgs : EventArgs {
		internal string Charset;
		public PipeClientDisconnectedEventArgs() {}
	}

	public class PipeClientErrorEventArgs : EventArgs {
		internal string Charset;
		internal int _ErrorCode;
		internal string _Description;
		/// <summary>
		///  Returns an error code indicating the exception or error condition (0 if none).
		/// </summary>
		public int ErrorCode { get{ return _ErrorCode;} }
		/// <summary>
		///  Returns a text description of the exception or error condition (empty if none).
		/// </summary>
		public string Description { get{ return _Description;} }
		public PipeClientErrorEventArgs() {}
	}

	public class PipeClientReadyToSendEventArgs : EventArgs {
		internal string Charset;
		public PipeClientReadyToSendEventArgs() {}
	}
}
