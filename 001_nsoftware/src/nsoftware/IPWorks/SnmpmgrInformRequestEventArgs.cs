namespace nsoftware.IPWorks {
	using nsoftware.core.j2cs;
	/// <summary>Fired when an InformRequest packet is received.</summary>
	/// <remarks>
	/// <para>The SNMP Manager component may receive both inbound and outbound informs. An inbound inform originates from an agent from which the manager requested information. This information is being offered so that additional managers can receive this information as well. A typical use is if a notification whose destination is in the local node is received (e.g. in the context of a Request generated locally). This information is being offered to inform additional managers (the original manager has already received this information).</para>
	/// <para>An outbound inform is an inform originated by the manager. The EngineId of outbound inform PDUs is the manager's EngineId. However, the destination device is identified in the SourceAddress parameter. Required USM parameters for outbound informs (EngineBoots, EngineTime, SecurityLevel, User, LocalKeyU) are configured by the application.</para></remarks>
	public class SnmpmgrInformRequestEventArgs : SnmpmgrEventArgs {
		/// <summary>
		/// Only _ErrorIndex and _ErrorStatus are copied back to the caller after the handler runs.
		/// Changes to any other field are lost.
		/// </summary>
		internal int _RequestId;
		internal int _SNMPVersion;
		internal string _Community;
		internal string _User;
		internal int _SecurityLevel;
		internal string _SourceAddress;
		internal int _SourcePort;
		/// <summary>
		/// Seeded from errorIndex[0] and written back to it after the handler, so a handler can
		/// change the error index the component then uses.
		/// </summary>
		internal int _ErrorIndex;
		/// <summary>
		/// Round-trips through errorStatus[0] in the same way as _ErrorIndex.
		/// </summary>
		internal int _ErrorStatus;
		/// <summary>
		/// There is no setter, so the description a handler sees cannot be replaced from the
		/// handler.
		/// </summary>
		internal string _ErrorDescription;

		/// <summary>The ID for the Inform Request packet.</summary>
		/// <remarks><para>The component copies the ID from this parameter into response packets it creates.</para></remarks>
		public int RequestId {
			get { return _RequestId; }
		}

		/// <summary>The SNMP version.</summary>
		/// <remarks><para>Contains the SNMP version number extracted from the PDU. The component currently recognizes SNMPv1 (0), SNMPv2c (1), and SNMPv3 (3).</para></remarks>
		public int SNMPVersion {
			get { return _SNMPVersion; }
		}

		/// <summary>The community string.</summary>
		/// <remarks><para>If <b>SNMPVersion</b> is 4, this will be an empty string. If the inform is Inbound, the community string received from the device will be copied from this parameter. If the inform is Outbound the community string is copied from the component's <b>Community</b> property to this parameter.</para></remarks>
		public string Community {
			get { return _Community; }
		}

		/// <summary>The user.</summary>
		/// <remarks><para>This holds the <b>User</b> string received from the device. <b>User</b> applies to SNMPv3 packets only.</para></remarks>
		public string User {
			get { return _User; }
		}

		/// <summary>The security level.</summary>
		/// <remarks><para>The component holds the SNMPv3 <b>SecurityLevel</b> associated with the User specified in the Inform packet.</para></remarks>
		public int SecurityLevel {
			get { return _SecurityLevel; }
		}

		/// <summary>The IP address of the source agent.</summary>
		/// <remarks>
		/// <para>For an Inbound Inform Request, this parameter always returns the value from the component's <b>RemoteHost</b> property. It does not reflect particular incoming packet.</para>
		/// <para>For an Outbound Inform, this parameter contains the address of the device the manager is sending the Inform to.</para>
		/// <para>This value defines the destination device for outbound informs.</para>
		/// </remarks>
		public string SourceAddress {
			get { return _SourceAddress; }
		}

		/// <summary>The port of the source agent.</summary>
		/// <remarks>
		/// <para>For an Inbound Inform Request, this parameter always returns the value from the component's <b>RemotePort</b> property. It does not reflect the the source port used on any particular incoming packet.</para>
		/// <para>For an Outbound Inform, this parameter returns the value from the outgoing packet's destination port.</para>
		/// <para>This value defines the destination device port number for outbound informs.</para></remarks>
		public int SourcePort {
			get { return _SourcePort; }
		}

		/// <summary>Set to non-zero to indicate incoming or outgoing error status.</summary>
		/// <remarks><para>For an inbound packet this is normally NoError (0). It can, however, be set to indicate an error. For an outbound packet, the initial value of this is the value of the component's <b>ErrorStatus</b> property. To create error messages, you can override this value as needed (for example, you could use this to respond to inbound packets with an error).</para></remarks>
		public int ErrorIndex {
			get { return _ErrorIndex; }
			// The new value reaches the component only because the dispatcher copies _ErrorIndex
			// back into the caller's array after the event.
			set { _ErrorIndex = value; }
		}

		/// <summary>The SNMP status code.</summary>
		/// <remarks><para>For an inbound packet, this parameter returns the status code for the packet. For an outbound packet (an error response), the initial value is the value of the component's <b>ErrorStatus</b> property.</para></remarks>
		public int ErrorStatus {
			get { return _ErrorStatus; }
			set { _ErrorStatus = value; }
		}

		/// <summary>A descriptive string for the status code.</summary>
		/// <remarks><para>This parameter contains a description for the status code in the <b>ErrorStatus</b> parameter. The initial value is the description of the status as provided by the component, but you can also set or override the value of this parameter.</para></remarks>
		public string ErrorDescription {
			get { return _ErrorDescription; }
		}

	}
}
