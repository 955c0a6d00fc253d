namespace nsoftware.IPWorks {
	using nsoftware.core.j2cs;
	/// <summary>Fired when a SNMP trap packet is received.</summary>
	/// <remarks>
	/// <para>Every SNMP packet that maps internally to a trap packet fires this event. SNMPv1 traps map directly. SNMPv2c traps are dug out of the variable bindings; the trap OID is expected to be the value of the variable binding labeled snmpTrapOID.0.</para>
	/// <para>An SNMPv3
	/// trap is translated into an inform packet internally, if and only if the</para></remarks>
	public class SnmpmgrTrapEventArgs : SnmpmgrEventArgs {
		/// <summary>
		/// Set once before the handler runs; the trap event returns nothing to the component.
		/// </summary>
		internal int _RequestId;
		internal int _SNMPVersion;
		internal string _Community;
		internal string _User;
		internal int _SecurityLevel;
		internal string _TrapOID;
		/// <summary>
		/// Holds the trap time stamp from the packet as an int.
		/// </summary>
		internal int _TimeStamp;
		internal string _SourceAddress;
		internal int _SourcePort;

		/// <summary>The ID for the Trap packet.</summary>
		/// <remarks><para>This is the Trap ID from the packet.</para></remarks>
		public int RequestId {
			get { return _RequestId; }
		}

		/// <summary>Contains the SNMP version extracted from the PDU.</summary>
		/// <remarks><para>On return this contains the SNMP version number extracted from the Trap packet. The component currently recognizes SNMPv1 (0), SNMPv2c (1), and SNMPv3 (3).</para></remarks>
		public int SNMPVersion {
			get { return _SNMPVersion; }
		}

		/// <summary>The community string received in the PDU.</summary>
		/// <remarks><para>This is the community string received from the agent.</para></remarks>
		public string Community {
			get { return _Community; }
		}

		/// <summary>The user.</summary>
		/// <remarks><para>This holds the <b>User</b> string received from the device. <b>User</b> applies to SNMPv3 packets only.</para></remarks>
		public string User {
			get { return _User; }
		}

		/// <summary>The security level received.</summary>
		/// <remarks><para>The component holds the SNMPv3 <b>SecurityLevel</b> exchanged between SNMP agent components for the packet being delivered.</para></remarks>
		public int SecurityLevel {
			get { return _SecurityLevel; }
		}

		/// <summary>The Trap OID.</summary>
		/// <remarks><para>This is the OID of the trap packet being delivered.</para></remarks>
		public string TrapOID {
			get { return _TrapOID; }
		}

		/// <summary>The time stamp.</summary>
		/// <remarks><para>This is the Trap time relative to system up.</para></remarks>
		public int TimeStamp {
			get { return _TimeStamp; }
		}

		/// <summary>The IP address of the source agent.</summary>
		/// <remarks><para>This parameter contains the address of the agent that sent the incoming message. This value may not always be available, however, such as when the message arrives through an <b>IPPort</b> component.</para></remarks>
		public string SourceAddress {
			get { return _SourceAddress; }
		}

		/// <summary>The port of the source agent.</summary>
		/// <remarks><para>This is the UDP port of the agent that sent the incoming message. This value may not always be available, however, such as when the message arrives through an <b>IPPort</b> component.</para></remarks>
		public int SourcePort {
			get { return _SourcePort; }
		}

	}
}
