namespace nsoftware.IPWorks {
	using nsoftware.core.j2cs;
	/// <summary>Fired when a GetResponse packet is received.</summary>
	/// <remarks><para>This event is fired for every incoming SNMP packet that represents a Response packet. The incoming packet can be a response to a SEND issued by the component, or an unsolicited response.</para></remarks>
	public class SnmpmgrResponseEventArgs : SnmpmgrEventArgs {
		/// <summary>
		/// Every value is copied in before the handler runs and none is read back, so the response
		/// event is purely informational.
		/// </summary>
		internal int _RequestId;
		internal int _SNMPVersion;
		internal string _Community;
		internal string _User;
		internal int _SecurityLevel;
		internal string _SourceAddress;
		internal int _SourcePort;
		/// <summary>
		/// Received by value from the dispatcher, which is why this property has no setter.
		/// </summary>
		internal int _ErrorIndex;
		internal int _ErrorStatus;
		internal string _ErrorDescription;

		/// <summary>The ID for the Response packet.</summary>
		/// <remarks><para>This is the requestId from the response packet. This id often matches the outgoing request id, but may not in the case of an unsolicited response.</para></remarks>
		public int RequestId {
			get { return _RequestId; }
		}

		/// <summary>The SNMP version of the inbound response.</summary>
		/// <remarks><para>Contains the SNMP version number given in the packet. The component currently recognizes SNMPv1 (0), SNMPv2c (1), and SNMPv3 (3).</para></remarks>
		public int SNMPVersion {
			get { return _SNMPVersion; }
		}

		/// <summary>The community string.</summary>
		/// <remarks><para>If an inbound response was parsed as SNMPv3, this parameter will be set to the empty string. The community string received from the device is copied from this parameter.</para></remarks>
		public string Community {
			get { return _Community; }
		}

		/// <summary>The user.</summary>
		/// <remarks><para>This holds the <b>User</b> string received from the device. <b>User</b> applies to SNMPv3 packets only.</para></remarks>
		public string User {
			get { return _User; }
		}

		/// <summary>The inbound response security level received.</summary>
		/// <remarks><para>This is the SNMPv3 Security Level parsed by the component from the Response packet.</para></remarks>
		public int SecurityLevel {
			get { return _SecurityLevel; }
		}

		/// <summary>The IP address of the source agent.</summary>
		/// <remarks><para>This parameter contains the address of the agent that sent the response. This value may not always be available, however, such as when the response packet arrives through an <b>IPPort</b> component.</para></remarks>
		public string SourceAddress {
			get { return _SourceAddress; }
		}

		/// <summary>The port of the source agent.</summary>
		/// <remarks><para>This is the UDP port of the agent that sent the inbound response. This value may not always be available, however, such as when the packet arrives through an <b>IPPort</b> component.</para></remarks>
		public int SourcePort {
			get { return _SourcePort; }
		}

		/// <summary>Non-zero to indicate incoming error status.</summary>
		/// <remarks><para>This is normally the value NoError (0) or <b>ErrorStatus</b> is GenErr and there is no error-index.</para></remarks>
		public int ErrorIndex {
			get { return _ErrorIndex; }
		}

		/// <summary>Non-zero to indicate incoming error status.</summary>
		/// <remarks><para>This is normally the value NoError (0). If the value is set, the component parses the error from the packet and returns it in this parameter.</para></remarks>
		public int ErrorStatus {
			get { return _ErrorStatus; }
		}

		/// <summary>A description of a non-zero value in the ErrorStatus.</summary>
		/// <remarks><para>This is an interpretation of a non-zero value in the ErrorStatus parsed by the component.</para></remarks>
		public string ErrorDescription {
			get { return _ErrorDescription; }
		}

	}
}
