#pragma warning disable CS1591,CS0169,CS0067,CS0219,CS1574,CS1570,CS0618,CS0675,CS0465,CS0693

using System;
using System.ComponentModel;
using XmlEncryption;

namespace nsoftware.IPWorksEncrypt {
	///<summary>This event fires when an error occurs.</summary>
	///<remarks>ErrorCode and Description return the error information.</remarks>  
	public class Argon2ErrorEventArgs : EventArgs
	{
		/// <summary>The error code.</summary>
		public int ErrorCode { get { return _ErrorCode; } }
		/// <summary>A description of the error.</summary>
		public string Description { get { return _Description; } }
		/// <summary>
		/// Filled in by the component before the event is raised. Both error fields keep their
		/// defaults, 0 and null, until then.
		/// </summary>
		internal string Charset = null;
		internal int _ErrorCode = 0;
		internal string _Description = null;
		
	}
}

#pragma warning restore CS1591,CS0169,CS0067,CS0219,CS1574,CS1570,CS0618,CS0675,CS0465,CS0693
