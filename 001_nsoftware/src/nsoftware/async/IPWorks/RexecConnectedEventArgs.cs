using System;

namespace nsoftware.@async.IPWorks
{
	/// <summary>
	///   The data for the <see cref="Rexec.OnConnected" /> event.
	/// </summary>
	/// <remarks>
	///   The <c>StatusCode</c> and <c>Description</c> parameters indicate whether the connection
	///   succeeded or not.
	/// </remarks>
	public class RexecConnectedEventArgs : EventArgs {
		/// <summary>
		/// Charset is internal and no member of this class reads it, so it has no effect on
		/// StatusCode or Description.
		/// </summary>
		internal string Charset = null;
		/// <summary>
		/// Gets the <c>StatusCode</c> of the connection attempt.
		/// </summary>
		public int StatusCode { get { return _StatusCode; } }

		internal int _StatusCode = 0;
		/// <summary>
		/// Gets the <c>Description</c> of the connection attempt.
		/// </summary>
		public string Description { get { return _Description; } }

		/// <summary>
		/// Description stays null until it is assigned, because the constructor sets no field.
		/// </summary>
		internal string _Description = null;

		public RexecConnectedEventArgs() : base() {
      }
	}
}
