/*
 * Read-only event data made of a status code and a description, each returned straight from an
 * internal field that stays 0 or null unless assembly code sets it.
 */
using System;
using nsoftware.IPWorks;

namespace nsoftware.@async.IPWorks{
	public class RshellDisconnectedEventArgs : EventArgs{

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

		internal string Charset = null;

		public RshellDisconnectedEventArgs(){
		}
		
	}
}
