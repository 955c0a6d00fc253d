using System;

namespace nsoftware.IPWorks {
	using nsoftware.core.j2cs;
	/// <summary>Fired when a Report packet is received.</summary>
	/// <remarks>
	/// <para>When the event handler exits, the component uses the information in this packet to update the variables held by the component (generally, by calling <b>Set</b>) and to generate a response, if necessary. The <b>Respond</b> property indicates whether to generate a response after this event.</para>
	/// <para>Because errors are normally reported by Response packets, the handling code must inspect the <b>ErrorStatus</b> parameter for all Reports to ensure that there is no error reported.</para>
	/// <para>The application may retry the request in the case of a timeout. It must do so by creating a new request id and issuing a new <b>Send#Request</b> method with the <b>UseDiscoveredValues</b> property set to true.</para></remarks>
	public class SnmpmgrReportEventArgs : SnmpmgrEventArgs {
		/// <summary>
		/// FireReport passes these by value, so the ErrorIndex and ErrorStatus setters change only
		/// this object and never reach the caller.
		/// </summary>
		internal int _RequestId;
		internal int _SNMPVersion;
		internal string _Community;
		internal string _User;
		internal int _SecurityLevel;
		internal string _SourceAddress;
		internal int _SourcePort;
		internal int _ErrorIndex;
		internal int _ErrorStatus;
		internal string _ErrorDescription;

		/// <summary>The Request ID for the Report packet.</summary>
		/// <remarks>
		/// <para>The component copies the request id from this parameter into the Report packets it creates. The application may check this value on receipt of a report to determine the ID of the packet the report is a reply to.</para>
		/// <para>The application may retry a request in the case of a timeout. It must do so by creating a new request id and issuing a new <b>Send#&lt;Packet#Type&gt;</b> method with the <b>UseDiscoveredValues</b> parameter set to true.</para></remarks>
		public int RequestId {
			get { return _RequestId; }
		}

		/// <summary>The SNMP version used for the inbound or outbound Report packet.</summary>
		/// <remarks><para>Contains the SNMP version given in the packet. Users can also set or override the value if they need to change SNMP versions.</para></remarks>
		public int SNMPVersion {
			get { return _SNMPVersion; }
		}

		/// <summary>The community string.</summary>
		/// <remarks><para>If an inbound report was parsed as SNMPv3, this parameter will be set to the empty string. The community string received from the device is copied from this parameter. An outbound report is normally issued when a community or other authentication error is found in an incoming request. When the event handler exits, the component uses the community string and version in this parameter for all authentication.</para></remarks>
		public string Community {
			get { return _Community; }
		}

		/// <summary>The user.</summary>
		/// <remarks><para>This holds the <b>User</b> string received from the device. <b>User</b> applies to SNMPv3 packets only.</para></remarks>
		public string User {
			get { return _User; }
		}

		/// <summary>The security level received.</summary>
		/// <remarks><para>This is the SNMPv3 Security Level parsed by the component from the Report packet.</para></remarks>
		public int SecurityLevel {
			get { return _SecurityLevel; }
		}

		/// <summary>The IP address of the source manager.</summary>
		/// <remarks>
		/// <para>For an Inbound Report, this parameter contains the address of the agent that sent the report. This value may not always be available, however, such as when the report packet arrives through an <b>IPPort</b> component.</para>
		/// <para>For an Outbound Report, this parameter contains the address of the device the manager is sending the report to. This property defines the destination device for outbound reports. The value of this parameter can be changed in the event-handler.</para></remarks>
		public string SourceAddress {
			get { return _SourceAddress; }
		}

		/// <summary>The port of the source agent.</summary>
		/// <remarks>
		/// <para>This is the UDP port of the agent that sent the inbound report. This value may not always be available, however, such as when the packet arrives through an <b>IPPort</b> component.</para>
		/// <para>For an Outbound Report, this parameter contains the address of the device the manager is sending the report to. This property defines the destination device port number for outbound reports. The value of this parameter can be changed in the event-handler.</para></remarks>
		public int SourcePort {
			get { return _SourcePort; }
		}

		/// <summary>Non-zero to indicate incoming or outgoing error status.</summary>
		/// <remarks><para>For an inbound packet, the value of this is normally NoError (0) or, if <b>ErrorStatus</b> is GenErr and there is no error-index information in the packet, the value is -1. Otherwise it will be non-zero. For an outbound packet (an error response), the initial value is the value of the component's <b>ErrorStatus</b> property. To create error messages, you can override this value as needed. (For example, you could use this to respond to inbound packets with an error.)</para></remarks>
		public int ErrorIndex {
			get { return _ErrorIndex; }
			// Changing this has no effect outside the handler, because FireReport does not copy
			// the value back.
			set { _ErrorIndex = value; }
		}

		/// <summary>The SNMP status code.</summary>
		/// <remarks><para>For an inbound packet, this parameter returns the status code for the packet. For an outbound packet (error response), the initial value is the value of the component's <b>ErrorStatus</b> property.</para></remarks>
		public int ErrorStatus {
			get { return _ErrorStatus; }
			// Same as ErrorIndex: the value is not read back after the event.
			set { _ErrorStatus = value; }
		}

		/// <summary>A descriptive string for the status code.</summary>
		/// <remarks><para>This parameter contains a description for the status code in the <b>ErrorStatus</b> parameter. The initial value is the description of the status as provided by the component, but you can also set or override the value of this parameter.</para></remarks>
		public string ErrorDescription {
			get { return _ErrorDescription; }
		}

	}
}
