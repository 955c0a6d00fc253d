using System;
using System.Net.Sockets;
using System.ComponentModel;
using nsoftware.RalnoLor;

namespace nsoftware.@async.RalnoLor {

	/// <summary>
	/// The StreamError event is fired in streaming mode when the ZipStream component encounters an error.
	/// 
	/// <para>Please refer to the event description for details.</para>
	/// </summary>
	public class ZipStreamErrorEventArgs : EventArgs {

		/// <summary>
		/// Never read or written by this class; kept internal alongside the other fields so code in
		/// the same assembly can attach a charset.
		/// </summary>
		internal string Charset = null;

		/// <summary>
		/// Defaults to 0 until code inside the assembly sets it, because the public property is
		/// get-only.
		/// </summary>
		internal int _ErrorCode = 0;
		public int ErrorCode {
			get {
				return _ErrorCode;
			}
		}
	
		internal string _Description = null;
		public string Description {
			get {
				return _Description;
			}
		}
	
		public ZipStreamErrorEventArgs() {}
	}


}
