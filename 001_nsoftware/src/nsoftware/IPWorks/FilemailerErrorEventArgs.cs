/*
 * Delivers an error's integer code and description to handlers; both are read-only publicly and
 * filled in through internal fields.
 */
namespace nsoftware.IPWorks {
	using System;
	using System.ComponentModel;
	using System.Net.Sockets;

	public class FilemailerErrorEventArgs : EventArgs {
		internal static int[] Table;
		internal string Charset = null;

		internal int _ErrorCode = default(int);
		public int ErrorCode { 
			get { return _ErrorCode; }
		}

		internal string _Description = default(string);
		public string Description { 
			get { return _Description; }
		}
	}
}
