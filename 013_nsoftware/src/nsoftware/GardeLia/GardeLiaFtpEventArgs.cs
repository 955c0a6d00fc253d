/*
 * Event-argument classes for the Ftp component's events. Fire methods fill the internal fields
 * directly, and handlers read them through get-only properties; Accept in the SSL server
 * authentication args is the one value a handler writes back. Byte-array properties return clones,
 * so a handler's changes never reach the buffer the component passed in.
 */
using System;


		namespace nsoftware.GardeLia {

	#region FtpConnectionStatusEventArgs
	
	public class FtpConnectionStatusEventArgs : EventArgs
	{
		#region Properties
		internal string _ConnectionEvent;
		public string ConnectionEvent
		{
			get { return _ConnectionEvent; }
		}
	
		internal int _StatusCode;
		public int StatusCode
		{
			get { return _StatusCode; }
		}
	
		internal string _Description;
		public string Description
		{
			get { return _Description; }
		}
	
		/// <summary>
		/// Filled by the Fire methods from the session's charset.
		/// </summary>
		internal string Charset;
		#endregion
	}
	#endregion
	
	#region FtpDirListEventArgs
	
	public class FtpDirListEventArgs : EventArgs
	{
		#region Properties
		internal string _DirEntry;
		public string DirEntry
		{
			get { return _DirEntry; }
		}
	
		internal string _FileName;
		public string FileName
		{
			get { return _FileName; }
		}
	
		internal bool _IsDir;
		public bool IsDir
		{
			get { return _IsDir; }
		}
	
		internal long _FileSize;
		public long FileSize
		{
			get { return _FileSize; }
		}
	
		internal string _FileTime;
		public string FileTime
		{
			get { return _FileTime; }
		}
	
		internal string Charset;
		#endregion
	}
	#endregion
	
	#region FtpEndTransferEventArgs
	
	public class FtpEndTransferEventArgs : EventArgs
	{
		#region Properties
		internal int _Direction;
		public int Direction
		{
			get { return _Direction; }
		}
	
		internal string Charset;
		#endregion
	}
	#endregion
	
	#region FtpErrorEventArgs
	
	public class FtpErrorEventArgs : EventArgs
	{
		#region Properties
		internal int _ErrorCode;
		public int ErrorCode
		{
			get { return _ErrorCode; }
		}
	
		internal string _Description;
		public string Description
		{
			get { return _Description; }
		}
	
		/// <summary>
		/// Left null when the args are built by ReportEventError, which sets only the code and
		/// description.
		/// </summary>
		internal string Charset;
		#endregion
	}
	#endregion
	
	#region FtpPITrailEventArgs
	
	public class FtpPITrailEventArgs : EventArgs
	{
		#region Properties
		internal int _Direction;
		public int Direction
		{
			get { return _Direction; }
		}
	
		internal string _Message;
		public string Message
		{
			get { return _Message; }
		}
	
		internal string Charset;
		#endregion
	}
	#endregion
	
	#region FtpSSLServerAuthenticationEventArgs
	
	public class FtpSSLServerAuthenticationEventArgs : EventArgs
	{
		#region Properties
		public byte[] CertEncoded
		{
			// Goes through CertEncodedB, so each read returns a fresh copy.
			get { return CertEncodedB; }
		}

		internal byte[] _CertEncodedB;
		public byte[] CertEncodedB
		{
			get 
			{ 
				if (_CertEncodedB == null) return null; 
				// Cloned on every read: two reads give two separate arrays.
				return (byte[]) _CertEncodedB.Clone();
			}
		}
	
		internal string _CertSubject;
		public string CertSubject
		{
			get { return _CertSubject; }
		}
	
		internal string _CertIssuer;
		public string CertIssuer
		{
			get { return _CertIssuer; }
		}
	
		internal string _Status;
		public string Status
		{
			get { return _Status; }
		}
	
		/// <summary>
		/// FireSSLServerAuthentication overwrites this with accept[0] before any handler sees it,
		/// so the true initializer only matters for args built elsewhere.
		/// </summary>
		internal bool _Accept = true;
		public bool Accept
		{
			set { _Accept = value; }
			get { return _Accept; }
		}
		internal string Charset;
		#endregion
	}
	#endregion
	
	#region FtpSSLStatusEventArgs
	
	public class FtpSSLStatusEventArgs : EventArgs
	{
		#region Properties
		internal string _Message;
		public string Message
		{
			get { return _Message; }
		}
	
		internal string Charset;
		#endregion
	}
	#endregion
	
	#region FtpStartTransferEventArgs
	
	public class FtpStartTransferEventArgs : EventArgs
	{
		#region Properties
		internal int _Direction;
		public int Direction
		{
			get { return _Direction; }
		}
	
		internal string Charset;
		#endregion
	}
	#endregion
	
	#region FtpTransferEventArgs
	
	public class FtpTransferEventArgs : EventArgs
	{
		public byte[] Text
		{
			// Goes through TextB, so each read clones the bytes again.
			get { return TextB; }
		}

		#region Properties
		internal int _Direction;
		public int Direction
		{
			get { return _Direction; }
		}
	
		internal long _BytesTransferred;
		public long BytesTransferred
		{
			get { return _BytesTransferred; }
		}
	
		internal int _PercentDone;
		public int PercentDone
		{
			get { return _PercentDone; }
		}
	
		internal byte[] _TextB;
		public byte[] TextB
		{
			get 
			{ 
				if (_TextB == null) return null; 
				// Cloned on every read, so reading Text or TextB repeatedly in a large transfer
				// allocates a new array each time.
				return (byte[]) _TextB.Clone();
			}
		}
	
		internal string Charset;
		#endregion
	}
	#endregion

	}
