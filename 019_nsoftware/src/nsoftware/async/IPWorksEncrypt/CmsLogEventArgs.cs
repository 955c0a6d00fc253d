/*
 * Event data for a CMS log entry: the library sets the internal fields, and handlers read the
 * level, message text and log type through read-only properties.
 */
using System;
using nsoftware.async.IPWorksEncrypt;

namespace nsoftware.async.IPWorksEncrypt {
	using ipc220B;
 public class CmsLogEventArgs : EventArgs {		
		public int LogLevel { get { return _LogLevel; } }
		public string Message { get { return _Message; } }
		public string LogType { get { return _LogType; } }
		internal string Charset = null;
		internal int _LogLevel = 0;
		internal string _Message = null;
		internal string _LogType = null;
		public CmsLogEventArgs() {
		}
	}
}
