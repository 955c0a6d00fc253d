using System;

namespace nsoftware.IPWorks {
	using nsoftware.core.j2cs;
	/// <summary>Fired for erroneous and/or malformed messages.</summary>
	/// <remarks>This event is fired for SNMP packets that cannot be parsed, contain unsupported features, or use inappropriate values.</remarks>
	public class SnmpmgrBadPacketEventArgs : SnmpmgrEventArgs {
		/// <summary>
		/// Holds the received bytes as passed in by the dispatcher; the same array is exposed
		/// through PacketB.
		/// </summary>
		public byte[] _PacketB;

		internal string _SourceAddress;
		internal int _SourcePort;
		internal int _ErrorCode;
		internal string _ErrorDescription;
		/// <summary>
		/// Seeded from the caller's report flag before the handler runs and copied back after it,
		/// so a handler's change decides whether a report PDU is sent.
		/// </summary>
		internal bool _Report;

		/// <summary>The raw packet data.</summary>
		/// <remarks><para>This is the raw packet data as received by the component. SNMP packets are ASN.1 encoded and resemble binary strings rather than text. Therefore they most resemble <b>Byte</b> arrays rather than familiar strings in form.</para>
		/// <para>See <b>PacketString</b> for a string representation of the packet.</para></remarks>
		public byte[] PacketB {
			get { return _PacketB; }
		}

		/// <summary>The IP address of the source agent.</summary>
		/// <remarks><para>This parameter contains the address of the agent that sent the erroneous message. This value may not always be available, however, such as when the message arrives through an <b>IPPort</b> component.</para></remarks>
		public string SourceAddress {
			get { return _SourceAddress; }
		}

		/// <summary>The port of the source agent.</summary>
		/// <remarks><para>This is the UDP port of the agent that sent the erroneous message. This value may not always be available, however, such as when the message arrives through an <b>IPPort</b> component.</para></remarks>
		public int SourcePort {
			get { return _SourcePort; }
		}

		/// <summary>An error code.</summary>
		/// <remarks>
		/// <para>This code indicates the type of error encountered while processing the incoming packet. The value is non-zero only if the packet fails some validity check, such as an incorrect community name for an SNMPv1 packet, and the <b>Report</b> parameter is <b>false</b>.</para>
		/// <para>See <b>ErrorDescription</b> for a printable string with a description of the exception.</para>
		/// </remarks>
		public int ErrorCode {
			get { return _ErrorCode; }
		}

		/// <summary>A description of the bad packet.</summary>
		/// <remarks><para>This contains a printable string description of the exception. See <b>ErrorCode</b> for a numberic code corresponding to this description.</para></remarks>
		public string ErrorDescription {
			get { return _ErrorDescription; }
		}

		/// <summary>If true, generate a report PDU.</summary>
		/// <remarks><para>This flag indicates whether a report PDU will be sent for this packet. The flag is initialized based upon the <b>ErrorCode</b> and the component's current settings, but can be overridden if necessary.</para>
		/// <para><b>Note</b>: <b>ErrorDescription</b> is provided in the case <b>Report</b> is <b>false</b> for the purpose of debugging and logging.</para>
		/// </remarks>
		public bool Report {
			get { return _Report; }
			// Only writable member here. The dispatcher reads it after the handler returns, even
			// when the handler threw and the exception was suppressed.
			set { _Report = value; }
		}

	}
}
