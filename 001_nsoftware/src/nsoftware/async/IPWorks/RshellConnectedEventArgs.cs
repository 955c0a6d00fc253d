/*
 * Holds a status code and description as read-only event data; code inside the assembly sets them
 * through the internal fields behind each getter.
 */
using System;
using nsoftware.IPWorks;

namespace nsoftware.@async.IPWorks{
	public class RshellConnectedEventArgs : EventArgs{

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
		/// Internal only, with no public getter.
		/// </summary>
		internal string Charset = null;

		public RshellConnectedEventArgs(){
		}
		
	}
}
