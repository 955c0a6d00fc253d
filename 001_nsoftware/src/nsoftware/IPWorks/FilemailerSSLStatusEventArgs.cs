/*
 * Gives SSL status handlers a read-only message string, set through an internal field.
 */
namespace nsoftware.IPWorks {
	using System;
	using System.Net.Sockets;

	public class FilemailerSSLStatusEventArgs : EventArgs {
		internal string Charset = null;

		internal string _Message = default(string);
		public string Message { 
			get { return _Message; }
		}
	}
}
