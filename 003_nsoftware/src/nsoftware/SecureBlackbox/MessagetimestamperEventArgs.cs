/*
 * Defines the event-argument classes for the timestamper component, one class for each event.
 * Every class keeps its data in internal fields with their defaults, which assembly code fills in,
 * and exposes them through public getters. Properties that also have setters (TimestampResponse,
 * SuppressDefault, Accept, Abort, and Charset on the intercept args) are the only values an event
 * handler can change.
 */
namespace nsoftware.SecureBlackbox
{
	using System;

				/// <summary>
				/// Unlike the other classes here, Charset is a public read-write property; OpId, Id
				/// and Obj are read-only, and _opId defaults to 0.
				/// </summary>
				public class MessagetimestamperSupercoreInterceptEventArgs : EventArgs
			{
				internal string _charset = null;
internal int _opId;
internal string _id = null;
internal object _obj = null;

			public int OpId { get { return _opId;} }

			public string Id { get { return _id;} }

			public object Obj { get { return _obj;} }

			public string Charset
			{
				get { return _charset; }
				set { _charset = value; }
			}

			
		}

			public class MessagetimestamperErrorEventArgs : EventArgs
			{
				
		/// <summary>
		/// Charset is an internal field with no property, so handlers cannot see it; it starts as
		/// null.
		/// </summary>
		internal string Charset = null;

			internal int _ErrorCode = 0;
		internal string _Description = null;
	

			public int ErrorCode
			{
				get { return _ErrorCode; }
			}

			
			public string Description
			{
				get { return _Description; }
			}

			
		}

			public class MessagetimestamperNotificationEventArgs : EventArgs
			{
				
		internal string Charset = null;

			internal string _EventID = null;
		internal string _EventParam = null;
	

			public string EventID
			{
				get { return _EventID; }
			}

			
			public string EventParam
			{
				get { return _EventParam; }
			}

			
		}

			public class MessagetimestamperTimestampRequestEventArgs : EventArgs
			{
				
		internal string Charset = null;

			internal string _TSA = null;
		internal string _TimestampRequest = null;
		/// <summary>
		/// TimestampResponse starts as null and is one of only two settable values in this class,
		/// along with SuppressDefault.
		/// </summary>
		internal string _TimestampResponse = null;
		/// <summary>
		/// Defaults to false, so the flag stays off unless a handler sets it.
		/// </summary>
		internal bool _SuppressDefault = false;
	

			public string TSA
			{
				get { return _TSA; }
			}

			
			public string TimestampRequest
			{
				get { return _TimestampRequest; }
			}

			
			public string TimestampResponse
			{
				get { return _TimestampResponse; }
				set { _TimestampResponse = value; }
			}

			
			public bool SuppressDefault
			{
				get { return _SuppressDefault; }
				set { _SuppressDefault = value; }
			}

			
		}

			public class MessagetimestamperTLSCertNeededEventArgs : EventArgs
			{
				
		internal string Charset = null;

			internal string _Host = null;
		internal string _CANames = null;
	

			public string Host
			{
				get { return _Host; }
			}

			
			public string CANames
			{
				get { return _CANames; }
			}

			
		}

			public class MessagetimestamperTLSCertValidateEventArgs : EventArgs
			{
				
		internal string Charset = null;

			internal string _ServerHost = null;
		internal string _ServerIP = null;
		/// <summary>
		/// Defaults to false; a handler that never assigns Accept leaves it false.
		/// </summary>
		internal bool _Accept = false;
	

			public string ServerHost
			{
				get { return _ServerHost; }
			}

			
			public string ServerIP
			{
				get { return _ServerIP; }
			}

			
			public bool Accept
			{
				get { return _Accept; }
				set { _Accept = value; }
			}

			
		}

			public class MessagetimestamperTLSEstablishedEventArgs : EventArgs
			{
				
		internal string Charset = null;

			internal string _Host = null;
		internal string _Version = null;
		internal string _Ciphersuite = null;
		/// <summary>
		/// The ConnectionId getter returns the stored array reference itself, so changes a handler
		/// makes to its elements are made to this same array.
		/// </summary>
		internal byte[] _ConnectionId = null;
		/// <summary>
		/// Abort starts as false and is the only settable value in this class.
		/// </summary>
		internal bool _Abort = false;
	

			public string Host
			{
				get { return _Host; }
			}

			
			public string Version
			{
				get { return _Version; }
			}

			
			public string Ciphersuite
			{
				get { return _Ciphersuite; }
			}

			
			public byte[] ConnectionId
			{
				get { return _ConnectionId; }
			}

			
			public bool Abort
			{
				get { return _Abort; }
				set { _Abort = value; }
			}

			
		}

			public class MessagetimestamperTLSHandshakeEventArgs : EventArgs
			{
				
		internal string Charset = null;

			internal string _Host = null;
		/// <summary>
		/// As in the established-connection args, Abort defaults to false and a handler can set it.
		/// </summary>
		internal bool _Abort = false;
	

			public string Host
			{
				get { return _Host; }
			}

			
			public bool Abort
			{
				get { return _Abort; }
				set { _Abort = value; }
			}

			
		}

			/// <summary>
			/// Carries only the host name; nothing in it is settable.
			/// </summary>
			public class MessagetimestamperTLSShutdownEventArgs : EventArgs
			{
				
		internal string Charset = null;

			internal string _Host = null;
	

			public string Host
			{
				get { return _Host; }
			}

			
		}

		}
