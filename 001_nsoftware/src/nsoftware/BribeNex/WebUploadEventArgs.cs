using nsoftware.IPWorks;
using System;
using System.ComponentModel;
using System.Text;
using System.IO;
using System.Net.Sockets;
using System.Security.Cryptography.X509Certificates;
using Asn1Support;
#if !TRIAL
using CertificateTools;
#endif

namespace nsoftware.BribeNex {
#if !TRIAL
    internal class WebFormExtraValues : LicenseProvider {
      public override global::System.ComponentModel.License GetLicense(LicenseContext context, Type type, Object instance, bool allowExceptions)
      {
        CertificateTools.ComponentLicense foo = null;
        if (context == null) {
          return null;
        }
        if (context.UsageMode == LicenseUsageMode.Runtime) {
          string saveKey = null;
          try {
            saveKey = context.GetSavedLicenseKey(type, null);
          } catch {}
          if (saveKey != null) {
            foo = new CertificateTools.ComponentLicense((System.Text.Encoding.Default.GetBytes(saveKey + "\0")));
            ((WebForm)instance).RuntimeLicense = saveKey;
          }
          if (foo != null) {
            return foo;
          }
        }

        if (foo == null) {
          string s = null;
          int i = 0;
          try {
            s = CertificateTools.LicenseHelper.GetLicenseKey(49, type, ref i);
          } catch {}
          if (s != null) {
            context.SetSavedLicenseKey(type, s);
          }
        }
        return new CertificateTools.ComponentLicense(null);
      }
    }

#endif

	#region WebUploadConnectedEventArgs

	public class WebUploadConnectedEventArgs : EventArgs {
		#region Private Members
		
          internal string Charset;
          internal int _StatusCode;
          internal string _Description;
          #endregion
		#region Public Properties
		public int StatusCode
			{ get { return _StatusCode; } }
		public string Description
			{ get { return _Description; } }
		#endregion
	}
	#endregion
	#region WebUploadConnectionStatusEventArgs

	public class WebUploadConnectionStatusEventArgs : EventArgs {
		#region Private Members
		
          internal string Charset;
          internal string _ConnectionEvent;
          internal int _StatusCode;
          internal string _Description;
          #endregion
		#region Public Properties
		public string ConnectionEvent
			{ get { return _ConnectionEvent; } }
		public int StatusCode
			{ get { return _StatusCode; } }
		public string Description
			{ get { return _Description; } }
		#endregion
	}
	#endregion
	#region WebUploadDisconnectedEventArgs

	public class WebUploadDisconnectedEventArgs : EventArgs {
		#region Private Members
		
          internal string Charset;
          internal int _StatusCode;
          internal string _Description;
          #endregion
		#region Public Properties
		public int StatusCode
			{ get { return _StatusCode; } }
		public string Description
			{ get { return _Description; } }
		#endregion
	}
	#endregion
	#region WebUploadEndTransferEventArgs

	public class WebUploadEndTransferEventArgs : EventArgs {
		#region Private Members
		
          internal string Charset;
          internal int _Direction;
          #endregion
		#region Public Properties
		public int Direction
			{ get { return _Direction; } }
		#endregion
		
	}
	#endregion
	#region WebUploadErrorEventArgs

	public class WebUploadErrorEventArgs : EventArgs {
		#region Private Members
		
          internal string Charset;
          internal int _ErrorCode;
          internal string _Description;
          #endregion
		#region Public Properties
		public int ErrorCode
			{ get { return _ErrorCode; } }
		public string Description
			{ get { return _Description; } }
		#endregion
	}
	#endregion
	#region WebUploadHeaderEventArgs

	public class WebUploadHeaderEventArgs : EventArgs {
		#region Private Members
		
          internal string Charset;
          internal string _Field;
          internal string _Value;
          #endregion
		#region Public Properties
		public string Field
			{ get { return _Field; } }
		public string Value
			{ get { return _Value; } }
		#endregion
	}
	#endregion
	#region WebUploadLogEventArgs

	public class WebUploadLogEventArgs : EventArgs {
		#region Private Members
		
          internal string Charset;
          internal int _LogLevel;
          internal string _Message;
          internal string _LogType;
          #endregion
		#region Public Properties
		public int LogLevel
			{ get { return _LogLevel; } }
		public string Message
			{ get { return _Message; } }
		public string LogType
			{ get { return _LogType; } }
		#endregion
	}
	#endregion
	#region WebUploadRedirectEventArgs

	public class WebUploadRedirectEventArgs : EventArgs {
		#region Private Members
		
          internal string Charset;
          internal string _Location;
          internal bool _Accept;
          #endregion
		#region Public Properties
		public string Location
			{ get { return _Location; } }
		public bool Accept
			{ get { return _Accept; } set { _Accept = value; } }
		#endregion
	}
	#endregion
	#region WebUploadSetCookieEventArgs

	public class WebUploadSetCookieEventArgs : EventArgs {
		#region Private Members
		
          internal string Charset;
          internal string _Name;
          internal string _Value;
          internal string _Expires;
          internal string _Domain;
          internal string _Path;
          internal bool _Secure;
          #endregion
		#region Public Properties
		public string Name
			{ get { return _Name; } }
		public string Value
			{ get { return _Value; } }
		public string Expires
			{ get { return _Expires; } }
		public string Domain
			{ get { return _Domain; } }
		public string Path
			{ get { return _Path; } }
		public bool Secure
			{ get { return _Secure; } }
		#endregion
	}
	#endregion
	#region WebUploadSSLServerAuthenticationEventArgs

	public class WebUploadSSLServerAuthenticationEventArgs : EventArgs {
		#region Private Members
		
          internal string Charset;
          internal byte[] _CertEncodedB;
          internal string _CertSubject;
          internal string _CertIssuer;
          internal string _Status;
          internal bool _Accept;
          #endregion
        #region Public Properties
        public byte[] CertEncodedB
          { get { return _CertEncodedB; } }
        public string CertEncoded
          { get { return Asn1Support.EncodingHelper.ToText(CertEncodedB, Charset); } }
		public string CertSubject
			{ get { return _CertSubject; } }
		public string CertIssuer
			{ get { return _CertIssuer; } }
		public string Status
			{ get { return _Status; } }
		public bool Accept
			{ get { return _Accept; } set { _Accept = value; } }
		#endregion
	}
	#endregion
	#region WebUploadSSLStatusEventArgs

	public class WebUploadSSLStatusEventArgs : EventArgs {
		#region Private Members
		
          internal string Charset;
          internal string _Message;
          #endregion
		#region Public Properties
		public string Message
			{ get { return _Message; } }
		#endregion
	}
	#endregion
	#region WebUploadStartTransferEventArgs

	public class WebUploadStartTransferEventArgs : EventArgs {
		#region Private Members
		
          internal string Charset;
          internal int _Direction;
          #endregion
		#region Public Properties
		public int Direction
			{ get { return _Direction; } }
		#endregion
		
	}
	#endregion
	#region WebUploadStatusEventArgs

	public class WebUploadStatusEventArgs : EventArgs {
		#region Private Members
		
          internal string Charset;
          internal string _HTTPVersion;
          internal int _StatusCode;
          internal string _Description;
          #endregion
		#region Public Properties
		public string HTTPVersion
			{ get { return _HTTPVersion; } }
		public int StatusCode
			{ get { return _StatusCode; } }
		public string Description
			{ get { return _Description; } }
		#endregion
	}
	#endregion
	#region WebUploadTransferEventArgs

	public class WebUploadTransferEventArgs : EventArgs {
		#region Private Members
		
          internal string Charset;
          internal int _Direction;
          internal long _BytesTransferred;
          internal int _PercentDone;
          internal byte[] _TextB;
          #endregion
		#region Public Properties
		public int Direction
			{ get { return _Direction; } }
		public long BytesTransferred
			{ get { return _BytesTransferred; } }
		public int PercentDone
			{ get { return _PercentDone; } }
        public byte[] TextB
          { get { return _TextB; } }
        public string Text
          { get { return Asn1Support.EncodingHelper.ToText(TextB, Charset); } }
		#endregion
	}
	#endregion
	#region WebUploadUploadProgressEventArgs

	public class WebUploadUploadProgressEventArgs : EventArgs {
		#region Private Members
		
          internal string Charset;
          internal int _PercentDone;
          #endregion
		#region Public Properties
		public int PercentDone
			{ get { return _PercentDone; } }
		#endregion
	}
	#endregion

}
