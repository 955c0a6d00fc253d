using System;

namespace nsoftware.@async.IPWorks
{
	/// <summary>
	///   The data for the <see cref="Rexec.OnDisconnected" /> event.
	/// </summary>
	public class RexecDisconnectedEventArgs : EventArgs {
		/// <summary>
		/// Charset is internal and unused within this class.
		/// </summary>
		internal string Charset = null;
		/// <summary>
		/// Gets the disconnection status code.
		/// </summary>
		public int StatusCode { get { return _StatusCode; } }

		internal int _StatusCode = 0;
		/// <summary>
		/// Gets a descriptive message of the disconnection status.
		/// </summary>
		public string Description { get { return _Description; } }

		/// <summary>
		/// Description remains null unless assigned, since the constructor leaves every field at
		/// its default.
		/// </summary>
		internal string _Description = null;

		public RexecDisconnectedEventArgs() : base() {
      }
	}
}
