using System;
using System.ComponentModel;
using nsoftware.IPWorks;

namespace nsoftware.IPWorks {
			/// <summary>
			/// Read-only error details. Fields are filled inside the assembly before the event is
			/// raised, and Charset is not exposed.
			/// </summary>
			public class MXErrorEventArgs : System.EventArgs {
			internal string Charset;
/*
* This is the error code, this is a non-zero value in the case where an error occurs.
*/
			internal int _ErrorCode;
			
			public int ErrorCode {
				get {
					
					return _ErrorCode;
				}
			}
/*
* A description of the error (if any).
*/
			internal string _Description;
			
			public string Description {
				get {
					
					return _Description;
				}
			}
		}
}
