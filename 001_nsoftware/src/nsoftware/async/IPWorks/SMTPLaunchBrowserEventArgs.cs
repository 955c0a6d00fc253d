/*
 * Event data for a browser launch. Unlike most event data here, URL and Command both have setters,
 * so a handler can replace either value.
 */
namespace nsoftware.@async.IPWorks {
	using System;
	using System.Runtime.InteropServices.ComTypes;
	using System.Threading;

	public class SMTPLaunchBrowserEventArgs : AsyncEventArgs {
		internal String Charset;
		internal String _URL;
		internal String _Command;

		public SMTPLaunchBrowserEventArgs(CancellationToken cancellationToken) : base(cancellationToken) {
		}

		public String URL { 
			get { 
				return _URL; 
			} 
			set {
				_URL = value;
			}
		}

		public String Command { 
			get { 
				return _Command; 
			} 
			set {
				_Command = value;
			}
		}

	}
}
