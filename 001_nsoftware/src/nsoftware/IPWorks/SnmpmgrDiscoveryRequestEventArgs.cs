namespace nsoftware.IPWorks {
	using nsoftware.core.j2cs;
	/// <summary>Fired when an SNMPv3 discovery packet is received.</summary>
	/// <remarks>
	/// <para>This event is fired when the SNMP Manager receives a discovery request. Users may optionally change the response to the request. The <b>Respond</b> parameter indicates whether the component will generate a response back to the request packet.</para>
	/// <para>A discovery request is sent from an appliction who is attempting to discover a manager. A typical discovery request is initiated by a command like: snmpget -v3 host:port. The application will start the discovery process before a payload is sent. This is accomplished by sending an empty packet with the reportable flag of the Message Header set and the user and authentication/privacy parameters empty. The discovery response updates snmpget with the manager's authoritative engine boots, engine time, and engine id parameters. If a discovery response is not received by the application, then it will be unable to determine the user capabilities of the manager, and subsequent SET and GET requests to the manager will not be successful as the user defined appliation pamameters will not be considered against the manager's USM configuration.</para></remarks>
	public class SnmpmgrDiscoveryRequestEventArgs : SnmpmgrEventArgs {
		/// <summary>
		/// Filled once by the dispatcher before the handler runs. Every other field except _Respond
		/// is read-only to handlers.
		/// </summary>
		public byte[] _EngineIdB;
		internal int _EngineBoots;
		internal int _EngineTime;
		internal string _User;
		internal int _SecurityLevel;
		internal string _SourceAddress;
		internal int _SourcePort;
		/// <summary>
		/// Copied in from respond[0] before the handler and written back to respond[0] afterwards.
		/// This is how the handler decides whether a reply goes out.
		/// </summary>
		internal bool _Respond;

		/// <summary>The Engine Id of the destination device.</summary>
		/// <remarks><para>This is the Engine Id of the device that sent the discovery request.</para></remarks>
		public byte[] EngineIdB {
			get { return _EngineIdB; }
		}

		/// <summary>The Managers's Engine Boots.</summary>
		/// <remarks><para>On receipt of the discovery request, boots represents the number of times the manager has been reinitialized. An agent reports its boots to an application so that the application can determine if the agent is reinitialized. The requesting application can initialize this variable to zero.</para>
		/// <para>This causes SetEngineBoots() to be called, which increments the boots variable if EngineTime is already set to it's retention limit of 2147483647.</para></remarks>
		public int EngineBoots {
			get { return _EngineBoots; }
		}

		/// <summary>The Managers's Engine Time.</summary>
		/// <remarks><para>The local agent will update the engine time variable with seconds elapsed since the last incrementation of boots or (since system boot using the Unix Timeticks method). The requesting application can initialize this variable to zero.</para></remarks>
		public int EngineTime {
			get { return _EngineTime; }
		}

		/// <summary>The user to include in the response.</summary>
		/// <remarks><para>On return from the event, this parameter holds the user to include in the response. The requesting application will not update its SecurityName based on receipt of this user.</para></remarks>
		public string User {
			get { return _User; }
		}

		/// <summary>The security level of the request.</summary>
		/// <remarks><para>SecurityLevel returns the security level of the request. This is required for Discovery Response authentication.</para></remarks>
		public int SecurityLevel {
			get { return _SecurityLevel; }
		}

		/// <summary>The IP address of the source agent.</summary>
		/// <remarks><para>This parameter contains the address of the source agent.</para></remarks>
		public string SourceAddress {
			get { return _SourceAddress; }
		}

		/// <summary>The port of the source agent.</summary>
		/// <remarks><para>This is the UDP port of the source agent. This value may not always be available, however, such as when the message arrives through an <b>IPPort</b> component.</para></remarks>
		public int SourcePort {
			get { return _SourcePort; }
		}

		/// <summary>Indicates whether a response should be sent.</summary>
		/// <remarks><para>On return from the event, this parameter indicates whether or not the component will send a Report response once it has processed the incoming packet. This is false by default for Responses and true for Requests and other responses.</para></remarks>
		public bool Respond {
			get { return _Respond; }
			// The only value a handler can change. It is copied back to the caller even if the
			// handler threw and the exception was suppressed.
			set { _Respond = value; }
		}

	}
}
