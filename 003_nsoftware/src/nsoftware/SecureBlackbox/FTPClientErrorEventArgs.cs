/*
 * Event argument giving handlers a read-only error code and description. Both values and the
 * internal Charset field are filled inside the assembly.
 */
using System;

namespace nsoftware.SecureBlackbox
{
	public class FTPClientErrorEventArgs : System.EventArgs
	{
    	internal String	Charset;

		internal int _ErrorCode;
    	public int ErrorCode { get { return _ErrorCode; } }
    
		internal String _Description;
    	public String Description { get { return _Description; } }


		public FTPClientErrorEventArgs() : base () {}

	} // class FTPClientErrorEventArgs

} // namespace nsoftware.SecureBlackbox
