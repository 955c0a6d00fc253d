/*
 * Carries a connection event string, a status code and a description as read-only event data.
 * Public callers can only read them; values are assigned through the internal fields, which start
 * at null or 0 until set.
 */
using System;
using nsoftware.IPWorks;

namespace nsoftware.@async.IPWorks{
	public class RshellConnectionStatusEventArgs : EventArgs{

		/// <include file="-docs.xml" path="docs//item[@name='e_ConnectionEvent']/*" />
		public string ConnectionEvent{ 
			get { 
				return _ConnectionEvent; 
			} 
		}
		internal string _ConnectionEvent = null;

		/// <include file="-docs.xml" path="docs//item[@name='e_StatusCode']/*" />
		public int StatusCode{ 
			get { 
				return _StatusCode; 
			} 
		}
		internal int _StatusCode = 0;

		/// <include file="-docs.xml" path="docs//item[@name='e_Description']/*" />
		public string Description{ 
			get { 
				return _Description; 
			} 
		}
		internal string _Description = null;

		/// <summary>
		/// Not exposed publicly.
		/// </summary>
		internal string Charset = null;

		public RshellConnectionStatusEventArgs(){
		}
		
	}
}
