/*
 * Event-argument classes for the OCSP manager's intercept, error, notification and TLS-stage
 * events. Their fields are internal, so only code in this assembly fills them, and handlers read
 * the values through getters. The only writable properties are Charset on the intercept arguments,
 * Accept, and the two Abort flags, so a handler can change just these. Most classes also hold an
 * internal Charset field that handlers cannot reach.
 */
using nsoftware.SecureBlackbox;
using System;

namespace nsoftware.SecureBlackbox {
	public class OcspmanagerSupercoreInterceptEventArgs : EventArgs {
		internal string _charset = null;
		internal string _id = null;
		internal object _obj = null;
		/// <summary>
		/// _opId has no initializer, so OpId reads 0 until assembly code sets it.
		/// </summary>
		internal int _opId;

		public int OpId
		{
			get { return _opId; }
		}

		public String  Id
		{
			get { return _id; }
		}

		public Object  Obj
		{
			get { return _obj; }
		}

		public String  Charset
		{
			get { return _charset; }
			set { _charset = value; }
		}

	}

	public class OcspmanagerErrorEventArgs : EventArgs {
		/// <summary>
		/// Here Charset is a plain internal field, not a property, so unlike the intercept
		/// arguments it is hidden from handlers.
		/// </summary>
		internal string Charset = null;
		internal int _ErrorCode = 0;
		internal string _Description = null;

		public int  ErrorCode
		{
			get { return _ErrorCode; }
		}

		public String  Description
		{
			get { return _Description; }
		}

	}

	public class OcspmanagerNotificationEventArgs : EventArgs {
		internal string Charset = null;
		internal string _EventID = null;
		internal string _EventParam = null;

		public String  EventID
		{
			get { return _EventID; }
		}

		public String  EventParam
		{
			get { return _EventParam; }
		}

	}


	public class OcspmanagerTLSCertNeededEventArgs : EventArgs {
		internal string Charset = null;
		internal string _Host = null;
		internal string _CANames = null;

		public String  Host
		{
			get { return _Host; }
		}

		public String  CANames
		{
			get { return _CANames; }
		}

	}

	public class OcspmanagerTLSCertValidateEventArgs : EventArgs {
		internal string Charset = null;
		internal string _ServerHost = null;
		internal string _ServerIP = null;
		/// <summary>
		/// Accept stays false unless a handler sets it.
		/// </summary>
		internal bool _Accept = false;

		public String  ServerHost
		{
			get { return _ServerHost; }
		}

		public String  ServerIP
		{
			get { return _ServerIP; }
		}

		public Boolean  Accept
		{
			get { return _Accept; }
			set { _Accept = value; }
		}

	}

	public class OcspmanagerTLSEstablishedEventArgs : EventArgs {
		internal string Charset = null;
		internal string _Host = null;
		internal string _Version = null;
		internal string _Ciphersuite = null;
		/// <summary>
		/// ConnectionId returns this array itself rather than a copy, so a handler that changes its
		/// bytes changes the stored array.
		/// </summary>
		internal byte[] _ConnectionId = null;
		/// <summary>
		/// Abort stays false unless a handler sets it.
		/// </summary>
		internal bool _Abort = false;

		public String  Host
		{
			get { return _Host; }
		}

		public String  Version
		{
			get { return _Version; }
		}

		public String  Ciphersuite
		{
			get { return _Ciphersuite; }
		}

		public Byte[]  ConnectionId
		{
			get { return _ConnectionId; }
		}

		public Boolean  Abort
		{
			get { return _Abort; }
			set { _Abort = value; }
		}

	}

	public class OcspmanagerTLSHandshakeEventArgs : EventArgs {
		internal string Charset = null;
		internal string _Host = null;
		/// <summary>
		/// As with the established event, Abort starts false and only a handler sets it to true.
		/// </summary>
		internal bool _Abort = false;

		public String  Host
		{
			get { return _Host; }
		}

		public Boolean  Abort
		{
			get { return _Abort; }
			set { _Abort = value; }
		}

	}

	public class OcspmanagerTLSPSKEventArgs : EventArgs {
		internal string Charset = null;
		internal string _Host = null;
		internal string _Hint = null;

		public String  Host
		{
			get { return _Host; }
		}

		public String  Hint
		{
			get { return _Hint; }
		}

	}

	public class OcspmanagerTLSShutdownEventArgs : EventArgs {
		internal string Charset = null;
		internal string _Host = null;

		public String  Host
		{
			get { return _Host; }
		}

	}

}
