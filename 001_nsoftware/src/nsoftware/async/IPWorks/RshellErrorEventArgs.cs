/*
 * Reports an error as a read-only code and description; the getters return internal fields
 * directly, so an unset instance yields 0 and null.
 */
using System;
using nsoftware.IPWorks;

namespace nsoftware.@async.IPWorks{
	public class RshellErrorEventArgs : EventArgs{

		/// <include file="-docs.xml" path="docs//item[@name='e_ErrorCode']/*" />
		public int ErrorCode{ 
			get { 
				return _ErrorCode; 
			} 
		}
		internal int _ErrorCode = 0;

		/// <include file="-docs.xml" path="docs//item[@name='e_Description']/*" />
		public string Description{ 
			get { 
				return _Description; 
			} 
		}
		internal string _Description = null;

		internal string Charset = null;

		public RshellErrorEventArgs(){
		}
		
	}
}
