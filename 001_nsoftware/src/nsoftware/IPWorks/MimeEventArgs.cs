/*
 * Declares the exception type and the event-argument types for Mime. The exception wraps a VOw or
 * a message and supports serialization through its base. Each args class is filled through
 * internal fields before an event fires, and handlers only read it. Header values are kept as raw
 * bytes and decoded with Charset on each read of Value. Error args carry a code and text; progress
 * args carry a percentage.
 */
using System;
using nsoftware.IPWorks.norviNor;

namespace nsoftware.IPWorks {

	[Serializable]
	public class IPWorksMimeException : IPWorksException {
		public IPWorksMimeException() { }

		public IPWorksMimeException(string msg) : base(msg) { }

		public IPWorksMimeException(string msg, Exception e) : base(msg, e) { }

		protected IPWorksMimeException(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context) : base(info, context) { }

		[System.Security.SecurityCritical]
		public override void GetObjectData(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context) {
			base.GetObjectData(info, context);
		}

		/// <summary>
		/// Lets internal code rethrow a VOw as this public exception type.
		/// </summary>
		internal IPWorksMimeException(VOw e) : base(e) { }
	}

	public class MimeErrorEventArgs : EventArgs {
		public int ErrorCode {
			get { return _ErrorCode; }
		}
		public string Description {
			get { return _Description; }
		}

		internal string Charset = null;
		internal int _ErrorCode = 0;
		internal string _Description = null;
	}

	/// <summary>
	/// Describes one header field, tagged with the index of the part it belongs to.
	/// </summary>
	public class MimeHeaderEventArgs : EventArgs {
		internal static char[] O;

		public int PartIndex {
			get { return _PartIndex; }
		}
		public string Field {
			get { return _Field; }
		}
		public byte[] ValueB {
			get { return _ValueB; }
		}
		public string Value {
			// Decodes ValueB again on each read with the Charset captured when the event fired;
			// ValueB returns the stored array itself.
			get { return Vhs.P(ValueB, Charset); }
		}

		internal string Charset = null;
		internal int _PartIndex = 0;
		internal string _Field = null;
		internal byte[] _ValueB = null;
	}

	/// <summary>
	/// PercentDone is whatever integer was stored; this class enforces no range.
	/// </summary>
	public class MimeProgressEventArgs : EventArgs {
		public int PercentDone {
			get { return _PercentDone; }
		}

		internal string Charset = null;
		internal int _PercentDone = 0;
	}
}
