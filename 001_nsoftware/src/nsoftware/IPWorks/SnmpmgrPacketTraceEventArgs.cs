namespace nsoftware.IPWorks {
	using nsoftware.core.j2cs;
	/// <summary>Fired for every packet sent or received.</summary>
	/// <remarks><para>This one-way event is fired for every packet sent to or received from other agents. It reports only the packet and the direction.</para></remarks>
	public class SnmpmgrPacketTraceEventArgs : SnmpmgrEventArgs {
		/// <summary>
		/// Direction 0 means outbound and 1 means inbound. The address and port therefore name the
		/// destination for outbound packets and the source for inbound ones.
		/// </summary>
		public byte[] _PacketB;
		internal int _Direction;
		internal string _PacketAddress;
		internal int _PacketPort;

		/// <summary>Additional detail about the event.</summary>
		/// <remarks>This is the actual data received.</remarks>
		public byte[] PacketB {
			get { return _PacketB; }
		}

		/// <summary>Indicates whether the packet is inbound or outbound.</summary>
		/// <remarks><para>This indicates the direction of the packet relative to the component. A value of zero means outbound; one means inbound.</para></remarks>
		public int Direction {
			get { return _Direction; }
		}

		/// <summary>The source agent's address.</summary>
		/// <remarks><para>When <b>Direction</b> is Outbound, this is the address of the remote agent to whom the packet is sent. When <b>Direction</b> is Inbound, this is the address of the source agent.</para></remarks>
		public string PacketAddress {
			get { return _PacketAddress; }
		}

		/// <summary>The source agent's port.</summary>
		/// <remarks><para>This is the remote port of the agent. For inbound (received) packets this is the source port. For outbound packets this is the destination port.</para></remarks>
		public int PacketPort {
			get { return _PacketPort; }
		}

	}
}
