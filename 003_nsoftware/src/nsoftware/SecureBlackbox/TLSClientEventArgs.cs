using System;
#if !WINFORMS && !BLACKBOX && WPF
using System.Windows;
#endif
namespace nsoftware.SecureBlackbox
{
	public class TLSClientSupercoreInterceptEventArgs : EventArgs
	{
		internal String _charset;

		public String Charset
		{
			get { return _charset; }
			set { _charset = value; }

		}
		internal int _opId;

		public int OpId
		{
			get { return _opId; }
		}
		internal String _id;

		public String Id
		{
			get { return _id; }
		}
		internal object _obj;

		public object Obj
		{
			get { return _obj; }
		}
		public TLSClientSupercoreInterceptEventArgs() { }
	}

	public class TLSClientErrorEventArgs : EventArgs
	{
		internal String Charset;
		internal int _ErrorCode;

		public int ErrorCode
		{
			get { return _ErrorCode; }
		}
		internal bool _Fatal;

		public bool Fatal
		{
			get { return _Fatal; }
		}
		internal bool _Remote;

		public bool Remote
		{
			get { return _Remote; }
		}
		internal String _Description;

		public String Description
		{
			get { return _Description; }
		}
		public TLSClientErrorEventArgs() { }
	}

	public class TLSClientExternalSignEventArgs : EventArgs
	{
		internal String Charset;
		internal String _OperationId;

		public String OperationId
		{
			get { return _OperationId; }
		}
		internal String _HashAlgorithm;

		public String HashAlgorithm
		{
			get { return _HashAlgorithm; }
		}
		internal String _Pars;

		public String Pars
		{
			get { return _Pars; }
		}
		internal String _Data;

		public String Data
		{
			get { return _Data; }
		}
		internal String _SignedData;

		public String SignedData
		{
			get { return _SignedData; }
			set { _SignedData = value; }
		}
		public TLSClientExternalSignEventArgs() { }
	}

	public class TLSClientNotificationEventArgs : EventArgs
	{
		internal String Charset;
		internal String _EventID;

		public String EventID
		{
			get { return _EventID; }
		}
		internal String _EventParam;

		public String EventParam
		{
			get { return _EventParam; }
		}
		public TLSClientNotificationEventArgs() { }
	}

	public class TLSClientTLSCertNeededEventArgs : EventArgs
	{
		internal String Charset;
		internal String _Host;

		public String Host
		{
			get { return _Host; }
		}
		internal String _CANames;

		public String CANames
		{
			get { return _CANames; }
		}
		public TLSClientTLSCertNeededEventArgs() { }
	}

	public class TLSClientTLSCertValidateEventArgs : EventArgs
	{
		internal String Charset;
		internal String _ServerHost;

		public String ServerHost
		{
			get { return _ServerHost; }
		}
		internal String _ServerIP;

		public String ServerIP
		{
			get { return _ServerIP; }
		}
		internal bool _Accept;

		public bool Accept
		{
			get { return _Accept; }
			set { _Accept = value; }
		}
		public TLSClientTLSCertValidateEventArgs() { }
	}

	public class TLSClientTLSEstablishedEventArgs : EventArgs
	{
		internal String Charset;
		internal String _Host;

		public String Host
		{
			get { return _Host; }
		}
		internal String _Version;

		public String Version
		{
			get { return _Version; }
		}
		internal String _Ciphersuite;

		public String Ciphersuite
		{
			get { return _Ciphersuite; }
		}
		internal byte[] _ConnectionId;

		public byte[] ConnectionId
		{
			get { return _ConnectionId; }
		}
		internal bool _Abort;

		public bool Abort
		{
			get { return _Abort; }
			set { _Abort = value; }
		}
		public TLSClientTLSEstablishedEventArgs() { }
	}

	public class TLSClientTLSHandshakeEventArgs : EventArgs
	{
		internal String Charset;
		internal String _Host;

		public String Host
		{
			get { return _Host; }
		}
		internal bool _Abort;

		public bool Abort
		{
			get { return _Abort; }
			set { _Abort = value; }
		}
		public TLSClientTLSHandshakeEventArgs() { }
	}

	public class TLSClientTLSPSKEventArgs : EventArgs
	{
		internal String Charset;
		internal String _Host;

		public String Host
		{
			get { return _Host; }
		}
		internal String _Hint;

		public String Hint
		{
			get { return _Hint; }
		}
		public TLSClientTLSPSKEventArgs() { }
	}

	public class TLSClientTLSShutdownEventArgs : EventArgs
	{
		internal String Charset;
		internal String _Host;

		public String Host
		{
			get { return _Host; }
		}
		public TLSClientTLSShutdownEventArgs() { }
	}
}
