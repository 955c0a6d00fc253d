/*
 * Defines the event-argument types that an SNMP agent component hands to event handlers:
 * discovery, get, get-next, get-bulk and set requests, reports, errors, user password and
 * security-level lookups, password hashing, packet traces and a send-readiness signal. Every value
 * lives in an internal field with a public getter, so code in the same assembly can fill an
 * instance before raising the event. Only a few properties also have setters (Respond, ErrorIndex,
 * ErrorStatus, Password, Algorithm, SecurityLevel and Hash), and these are how a handler returns
 * values to the code that raised the event. Byte-array values also have a string view that is
 * decoded through TextCodec with the instance's internal Charset.
 */
using MibParsing;
using System;
using System.ComponentModel;
using System.Security.Permissions;
using System.ComponentModel.Design;
using System.Windows.Forms;
using System.Windows.Forms.Design;

namespace nsoftware.IPWorksSSNMP {
    #region Event Classes

	#region SnmpagentDiscoveryRequestEventArgs

	/// <summary>
	/// Carries the identity of a remote engine in a discovery exchange: engine ID as raw bytes,
	/// boot count, engine time, user, security level and source endpoint. Respond is the only
	/// member a handler can change.
	/// </summary>
	public class SnmpagentDiscoveryRequestEventArgs : EventArgs {

		internal byte[] _EngineIdB = null;
		/// <summary>
		/// Returns the stored array itself, not a copy, so a handler that edits its elements
		/// changes the bytes that this instance holds.
		/// </summary>
		public byte[] EngineIdB  { get { return _EngineIdB; } }

		/// <summary>
		/// Decodes EngineIdB again on every read, using whatever Charset the instance holds. Two
		/// instances with the same bytes but different Charset values can therefore give different
		/// text.
		/// </summary>
		public string EngineId {
			get { return TextCodec.GetString(EngineIdB, Charset); }
		}

		internal int _EngineBoots = 0;
		public int EngineBoots  { get { return _EngineBoots; } }

		internal int _EngineTime = 0;
		public int EngineTime  { get { return _EngineTime; } }

		internal string _User = null;
		public string User  { get { return _User; } }

		internal int _SecurityLevel = 0;
		public int SecurityLevel  { get { return _SecurityLevel; } }

		internal string _SourceAddress = null;
		public string SourceAddress  { get { return _SourceAddress; } }

		internal int _SourcePort = 0;
		public int SourcePort  { get { return _SourcePort; } }

		internal bool _Respond = false;
		/// <summary>
		/// Starts false, so if no handler assigns it, anyone reading it after the event gets false.
		/// </summary>
		public bool Respond  { 
			get { return _Respond; } 
			set { _Respond = value; } 
		}

		/// <summary>
		/// Has no public accessor; it only affects the string view of the byte-array property
		/// above.
		/// </summary>
		internal string Charset = null;

	}

	#endregion

	#region SnmpagentErrorEventArgs

	/// <summary>
	/// Reports a failure as a numeric code plus a text description, both read-only to handlers.
	/// </summary>
	public class SnmpagentErrorEventArgs : EventArgs {

		internal int _ErrorCode = 0;
		public int ErrorCode  { get { return _ErrorCode; } }

		internal string _Description = null;
		public string Description  { get { return _Description; } }

		internal string Charset = null;

	}

	#endregion

	#region SnmpagentGetBulkRequestEventArgs

	/// <summary>
	/// Describes an incoming get-bulk request: request and message IDs, SNMP version, community or
	/// user with security level, source endpoint, and the NonRepeaters and MaxRepetitions counts as
	/// received. A handler may set the error fields and Respond.
	/// </summary>
	public class SnmpagentGetBulkRequestEventArgs : EventArgs {

		internal int _RequestId = 0;
		public int RequestId  { get { return _RequestId; } }

		internal int _MessageId = 0;
		public int MessageId  { get { return _MessageId; } }

		internal int _SNMPVersion = 0;
		public int SNMPVersion  { get { return _SNMPVersion; } }

		internal string _Community = null;
		public string Community  { get { return _Community; } }

		internal string _User = null;
		public string User  { get { return _User; } }

		internal int _SecurityLevel = 0;
		public int SecurityLevel  { get { return _SecurityLevel; } }

		internal string _SourceAddress = null;
		public string SourceAddress  { get { return _SourceAddress; } }

		internal int _SourcePort = 0;
		public int SourcePort  { get { return _SourcePort; } }

		internal int _NonRepeaters = 0;
		public int NonRepeaters  { get { return _NonRepeaters; } }

		internal int _MaxRepetitions = 0;
		public int MaxRepetitions  { get { return _MaxRepetitions; } }

		internal int _ErrorIndex = 0;
		/// <summary>
		/// ErrorIndex and ErrorStatus both start at 0 and can be written, but ErrorDescription
		/// cannot. A handler can change the numeric error but not its text.
		/// </summary>
		public int ErrorIndex  { 
			get { return _ErrorIndex; } 
			set { _ErrorIndex = value; } 
		}

		internal int _ErrorStatus = 0;
		public int ErrorStatus  { 
			get { return _ErrorStatus; } 
			set { _ErrorStatus = value; } 
		}

		internal string _ErrorDescription = null;
		public string ErrorDescription  { get { return _ErrorDescription; } }

		internal bool _Respond = false;
		/// <summary>
		/// Defaults to false like every other Respond in this file, so a handler has to assign it
		/// explicitly for a true value to be seen.
		/// </summary>
		public bool Respond  { 
			get { return _Respond; } 
			set { _Respond = value; } 
		}

		internal static char[] CharBuffer;
	
		internal string Charset = null;

	}

	#endregion

	#region SnmpagentGetNextRequestEventArgs

	/// <summary>
	/// Same shape as the get request arguments: identifiers, version, credentials, source endpoint,
	/// writable error index and status, read-only error description and Respond.
	/// </summary>
	public class SnmpagentGetNextRequestEventArgs : EventArgs {

		internal int _RequestId = 0;
		public int RequestId  { get { return _RequestId; } }

		internal int _MessageId = 0;
		public int MessageId  { get { return _MessageId; } }

		internal int _SNMPVersion = 0;
		public int SNMPVersion  { get { return _SNMPVersion; } }

		internal string _Community = null;
		public string Community  { get { return _Community; } }

		internal string _User = null;
		public string User  { get { return _User; } }

		internal int _SecurityLevel = 0;
		public int SecurityLevel  { get { return _SecurityLevel; } }

		internal string _SourceAddress = null;
		public string SourceAddress  { get { return _SourceAddress; } }

		internal int _SourcePort = 0;
		public int SourcePort  { get { return _SourcePort; } }

		internal int _ErrorIndex = 0;
		public int ErrorIndex  { 
			get { return _ErrorIndex; } 
			set { _ErrorIndex = value; } 
		}

		internal int _ErrorStatus = 0;
		public int ErrorStatus  { 
			get { return _ErrorStatus; } 
			set { _ErrorStatus = value; } 
		}

		internal string _ErrorDescription = null;
		public string ErrorDescription  { get { return _ErrorDescription; } }

		internal bool _Respond = false;
		public bool Respond  { 
			get { return _Respond; } 
			set { _Respond = value; } 
		}

		internal string Charset = null;

	}

	#endregion

	#region SnmpagentGetRequestEventArgs

	/// <summary>
	/// Arguments for a plain get request, identical in members to the get-next and set variants.
	/// Only ErrorIndex, ErrorStatus and Respond are writable.
	/// </summary>
	public class SnmpagentGetRequestEventArgs : EventArgs {

		internal int _RequestId = 0;
		public int RequestId  { get { return _RequestId; } }

		internal int _MessageId = 0;
		public int MessageId  { get { return _MessageId; } }

		internal int _SNMPVersion = 0;
		public int SNMPVersion  { get { return _SNMPVersion; } }

		internal string _Community = null;
		public string Community  { get { return _Community; } }

		internal string _User = null;
		public string User  { get { return _User; } }

		internal int _SecurityLevel = 0;
		public int SecurityLevel  { get { return _SecurityLevel; } }

		internal string _SourceAddress = null;
		public string SourceAddress  { get { return _SourceAddress; } }

		internal int _SourcePort = 0;
		public int SourcePort  { get { return _SourcePort; } }

		internal int _ErrorIndex = 0;
		public int ErrorIndex  { 
			get { return _ErrorIndex; } 
			set { _ErrorIndex = value; } 
		}

		internal int _ErrorStatus = 0;
		public int ErrorStatus  { 
			get { return _ErrorStatus; } 
			set { _ErrorStatus = value; } 
		}

		internal string _ErrorDescription = null;
		public string ErrorDescription  { get { return _ErrorDescription; } }

		internal bool _Respond = false;
		public bool Respond  { 
			get { return _Respond; } 
			set { _Respond = value; } 
		}

		internal string Charset = null;

	}

	#endregion

	#region SnmpagentGetUserPasswordEventArgs

	/// <summary>
	/// PasswordType and User are read-only inputs. Password and Algorithm are outputs a handler
	/// fills in, with defaults of null and 0 if it leaves them alone.
	/// </summary>
	public class SnmpagentGetUserPasswordEventArgs : EventArgs {

		internal int _PasswordType = 0;
		public int PasswordType  { get { return _PasswordType; } }

		internal string _User = null;
		public string User  { get { return _User; } }

		internal string _Password = null;
		public string Password  { 
			get { return _Password; } 
			set { _Password = value; } 
		}

		internal int _Algorithm = 0;
		public int Algorithm  { 
			get { return _Algorithm; } 
			set { _Algorithm = value; } 
		}

		internal string Charset = null;

	}

	#endregion

	#region SnmpagentGetUserSecurityLevelEventArgs

	/// <summary>
	/// Asks for the security level of a user at a given engine. User and EngineIdB are inputs, and
	/// SecurityLevel is the writable answer, starting at 0.
	/// </summary>
	public class SnmpagentGetUserSecurityLevelEventArgs : EventArgs {

		internal string _User = null;
		public string User  { get { return _User; } }

		internal byte[] _EngineIdB = null;
		public byte[] EngineIdB  { get { return _EngineIdB; } }

		/// <summary>
		/// Decoded afresh on each access from EngineIdB with this instance's Charset, just as in
		/// the discovery arguments.
		/// </summary>
		public string EngineId {
			get { return TextCodec.GetString(EngineIdB, Charset); }
		}

		internal int _SecurityLevel = 0;
		public int SecurityLevel  { 
			get { return _SecurityLevel; } 
			set { _SecurityLevel = value; } 
		}

		internal string Charset = null;

	}

	#endregion

	#region SnmpagentHashPasswordEventArgs

	/// <summary>
	/// Supplies a password and an authentication algorithm number. The handler writes the resulting
	/// Hash, which stays null if nothing assigns it.
	/// </summary>
	public class SnmpagentHashPasswordEventArgs : EventArgs {

		internal string _Password = null;
		public string Password  { get { return _Password; } }

		internal int _AuthAlgorithm = 0;
		public int AuthAlgorithm  { get { return _AuthAlgorithm; } }

		internal string _Hash = null;
		public string Hash  { 
			get { return _Hash; } 
			set { _Hash = value; } 
		}

		internal string Charset = null;

	}

	#endregion

	#region SnmpagentPacketTraceEventArgs

	/// <summary>
	/// Reports one traced packet: its raw bytes, a direction number, and the remote address and
	/// port.
	/// </summary>
	public class SnmpagentPacketTraceEventArgs : EventArgs {

		internal byte[] _PacketB = null;
		/// <summary>
		/// Returns the stored packet array directly, so element changes made by a handler are
		/// visible through Packet as well.
		/// </summary>
		public byte[] PacketB  { get { return _PacketB; } }

		/// <summary>
		/// Builds a new string from PacketB with Charset on every read, so repeated reads on large
		/// packets repeat the decoding work.
		/// </summary>
		public string Packet {
			get { return TextCodec.GetString(PacketB, Charset); }
		}

		internal int _Direction = 0;
		public int Direction  { get { return _Direction; } }

		internal string _PacketAddress = null;
		public string PacketAddress  { get { return _PacketAddress; } }

		internal int _PacketPort = 0;
		public int PacketPort  { get { return _PacketPort; } }

		internal string Charset = null;

	}

	#endregion

	#region SnmpagentReadyToSendEventArgs

	/// <summary>
	/// Carries no public data, so the event it accompanies only signals that sending can proceed.
	/// </summary>
	public class SnmpagentReadyToSendEventArgs : EventArgs {

		internal string Charset = null;

	}

	#endregion

	#region SnmpagentReportEventArgs

	/// <summary>
	/// Unlike the request arguments, a report has no MessageId and no Respond, and its ErrorIndex
	/// and ErrorStatus are read-only. Handlers can observe the error a report carries but cannot
	/// change it.
	/// </summary>
	public class SnmpagentReportEventArgs : EventArgs {

		internal int _RequestId = 0;
		public int RequestId  { get { return _RequestId; } }

		internal int _SNMPVersion = 0;
		public int SNMPVersion  { get { return _SNMPVersion; } }

		internal string _Community = null;
		public string Community  { get { return _Community; } }

		internal string _User = null;
		public string User  { get { return _User; } }

		internal int _SecurityLevel = 0;
		public int SecurityLevel  { get { return _SecurityLevel; } }

		internal string _SourceAddress = null;
		public string SourceAddress  { get { return _SourceAddress; } }

		internal int _SourcePort = 0;
		public int SourcePort  { get { return _SourcePort; } }

		internal int _ErrorIndex = 0;
		public int ErrorIndex  { get { return _ErrorIndex; } }

		internal int _ErrorStatus = 0;
		public int ErrorStatus  { get { return _ErrorStatus; } }

		internal string _ErrorDescription = null;
		public string ErrorDescription  { get { return _ErrorDescription; } }

		internal string Charset = null;

	}

	#endregion

	#region SnmpagentSetRequestEventArgs

	/// <summary>
	/// Arguments for a set request, with the same members as the get variant. The values to be set
	/// are not part of this type.
	/// </summary>
	public class SnmpagentSetRequestEventArgs : EventArgs {

		internal int _RequestId = 0;
		public int RequestId  { get { return _RequestId; } }

		internal int _MessageId = 0;
		public int MessageId  { get { return _MessageId; } }

		internal int _SNMPVersion = 0;
		public int SNMPVersion  { get { return _SNMPVersion; } }

		internal string _Community = null;
		public string Community  { get { return _Community; } }

		internal string _User = null;
		public string User  { get { return _User; } }

		internal int _SecurityLevel = 0;
		public int SecurityLevel  { get { return _SecurityLevel; } }

		internal string _SourceAddress = null;
		public string SourceAddress  { get { return _SourceAddress; } }

		internal int _SourcePort = 0;
		public int SourcePort  { get { return _SourcePort; } }

		internal int _ErrorIndex = 0;
		public int ErrorIndex  { 
			get { return _ErrorIndex; } 
			set { _ErrorIndex = value; } 
		}

		internal int _ErrorStatus = 0;
		public int ErrorStatus  { 
			get { return _ErrorStatus; } 
			set { _ErrorStatus = value; } 
		}

		internal string _ErrorDescription = null;
		public string ErrorDescription  { get { return _ErrorDescription; } }

		internal bool _Respond = false;
		public bool Respond  { 
			get { return _Respond; } 
			set { _Respond = value; } 
		}

		internal string Charset = null;

	}

	#endregion

	#endregion
}
