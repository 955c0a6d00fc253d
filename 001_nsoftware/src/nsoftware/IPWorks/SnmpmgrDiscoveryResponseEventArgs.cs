namespace nsoftware.IPWorks {
	using nsoftware.core.j2cs;
	/// <summary>Fired when an SNMPv3 discovery response is received.</summary>
	/// <remarks><para>The component always fires this event when an SNMPv3 response is received from an agent. The contents of the incoming packet are reported in the values of the parameters.</para>
	/// <para><b>Respond</b> indicates whether or not the component will send a Report back to the agent. On entry to this event, <b>Respond</b> is initialized to true, indicating that the component will send a default Report response. The user may both inspect and change this value to stop or start a response at will.</para></remarks>
	public class SnmpmgrDiscoveryResponseEventArgs : SnmpmgrEventArgs {
		/// <summary>
		/// All fields are set by the dispatcher before the handler runs. None of them is read back,
		/// so this event cannot change how the response is handled.
		/// </summary>
		public byte[] _EngineIdB;
		internal int _EngineBoots;
		internal int _EngineTime;
		internal string _User;
		internal int _SecurityLevel;
		internal string _SourceAddress;
		/// <summary>
		/// No Respond field exists on this type, so whatever the remarks say, handlers have nothing
		/// to set here.
		/// </summary>
		internal int _SourcePort;

		/// <summary>The Engine Id of the destination device.</summary>
		/// <remarks><para>This is the Engine Id of the device that sent the discovery response.</para></remarks>
		public byte[] EngineIdB {
			get { return _EngineIdB; }
		}

		/// <summary>The Engine Boots of the destination device.</summary>
		/// <remarks><para>This is the number of times the SnmpEngine has been initialized or reinitialized of the device that sent the discovery response.</para></remarks>
		public int EngineBoots {
			get { return _EngineBoots; }
		}

		/// <summary>The Engine Time of the destination device.</summary>
		/// <remarks><para>This is the number of seconds elapsed since the last incrementation of boots as set by the destination device agent.</para></remarks>
		public int EngineTime {
			get { return _EngineTime; }
		}

		/// <summary>The user to include in the response.</summary>
		/// <remarks><para>This parameter holds the user the manager responds with to the agent.</para></remarks>
		public string User {
			get { return _User; }
		}

		/// <summary>The security level of the agent's response.</summary>
		/// <remarks><para>SecurityLevel returns the security level associated with the destination device for authenticating Report packets.</para></remarks>
		public int SecurityLevel {
			get { return _SecurityLevel; }
		}

		/// <summary>The IP address of the source agent.</summary>
		/// <remarks><para>This parameter contains the address of the agent that sent the incoming message. It might not always be available, however, such as when the message arrives through an <b>IPPort</b> component.</para></remarks>
		public string SourceAddress {
			get { return _SourceAddress; }
		}

		/// <summary>The port of the source agent.</summary>
		/// <remarks><para>This is the UDP port of the agent that sent the incoming message. It may not always be available, however, such as when the message arrives through an <b>IPPort</b> component.</para></remarks>
		public int SourcePort {
			get { return _SourcePort; }
		}

	}
}
