/*
 * Turns raw IP traffic into per-packet events for an owner object. The traffic comes from a raw IP
 * socket, from the capture object `capture`, or from replayed pcap and pcapng files. Frames from
 * capture and files pass through ProcessFrame, which keeps only the two accepted EtherTypes,
 * removes the 14-byte Ethernet header and hands the rest to RaiseIPPacket. RaiseIPPacket decodes
 * the IPv4 or IPv6 header and calls owner.FireIPPacket. The `packet` field holds the bytes being
 * decoded only while one event is raised. File parsing keeps its position between 10000-byte
 * reads, in fields for pcap and in a PcapNgState for pcapng.
 */
using System;

namespace ipw240P
{
	/// <summary>
	/// Resumable position of the pcapng parser. Step 1 expects the first section header, 2 the type
	/// and length of the next block, 3 the block body, 4 its options and 5 the trailing length
	/// copy. Buffer starts as an MHS and is rebuilt as an MHx when the section header shows the
	/// other byte order.
	/// </summary>
	internal sealed class PcapNgState
	{
		/// <summary>
		/// Set by the first section header; step 3 refuses any block body before it.
		/// </summary>
		public bool HeaderSeen = false;
		public int BlockType = 0;
		public int BlockLength = 0;
		public int OptionsLength = 0;
		/// <summary>
		/// Body bytes already passed for blocks handled across several reads (name records,
		/// secrets, skipped blocks); set back to 0 when such a block's body is done.
		/// </summary>
		public int BytesConsumed = 0;
		public int Step = 1;
		/// <summary>
		/// Taken from the first interface block only and used to cap simple-packet lengths.
		/// </summary>
		public int SnapLength = 0;
		public MHx Buffer = new MHS();
	}

	internal sealed class eMF : eMN
	{
		#region Methods

		/// <summary>
		/// Classic pcap state kept between reads: the captured length of the pending record, the
		/// step (0 global header, 1 record header, 2 record data), the reader picked by the magic's
		/// byte order, carried-over bytes, and the record time in microseconds.
		/// </summary>
		private int packetLength;
		private int pcapStep;
		private MHx headerReader;
		private euL pcapBuffer;
		private long packetTime;

		/// <summary>
		/// Holds the IP packet only while RaiseIPPacket runs, and is put back to euP.xtg
		/// afterwards, so e() gives the current packet during an event.
		/// </summary>
		private byte[] packet = euP.xtg;
		/// <summary>
		/// Last mode accepted by ra; xr applies it again when the socket is set up, so a mode
		/// chosen before connecting still takes effect.
		/// </summary>
		private int receiveAllMode = 1;
		/// <summary>
		/// Stays null unless the events object is an eMz; then no address, packet or error events
		/// are fired.
		/// </summary>
		private eMz owner = null;
		private eeL capture = new eeL();

		public eMF(object events, object parent) : base(parent)
		{
			if (events is eMz)
			{
				// Reset runs after the owner is set, so the object starts with default mode and
				// empty parse state.
				owner = (eMz)events;
			}
			Reset();
		}

		/// <summary>
		/// Returns the mode to its default and clears the pcap parse fields and the capture object,
		/// so a following file replay starts again at the global header.
		/// </summary>
		private void Reset()
		{
			packet = euP.xtg;
			receiveAllMode = 1; //RCVALL_OFF
			Wp(1000);

			packetLength = 0;
			pcapStep = 0;
			headerReader = null;
			pcapBuffer = null;
			packetTime = 0;
			capture.h();

		}

		public override void Tf()
		{
			Reset();
		}

		/// <summary>
		/// Handles four setting names and passes any other to the base class. A read (setting.h()
		/// true) returns the current value as text. A write applies the value and returns "". The
		/// capture-related names throw error 118 when euP.X() is false, before anything is read or
		/// changed.
		/// </summary>
		protected internal override string WB(euk setting)
		{
			if (setting.P("UseWinPcap"))
			{
				if (!euP.X())
				{
					throw new euS(118, "The 'UseWinPcap' is not supported in current platform.");
				}
				if (setting.h())
				{
					return (capture.t()).ToString();
				}
				else
				{
					capture.q(setting.J());
				}
			}
			else if (setting.P("ListInterface") && setting.h())
			{
				if (!euP.X())
				{
					throw new euS(118, "The 'ListInterface' is not supported in current platform.");
				}
				return capture.i();
			}
			else if (setting.P("SelectedInterface"))
			{
				if (!euP.X())
				{
					throw new euS(118, "The 'SelectedInterface' is not supported in current platform.");
				}
				if (setting.h())
				{
					return (capture.g()).ToString();
				}
				else
				{
					// An interface number at or above capture.m() is rejected with 118 and the
					// selection is left unchanged.
					if (!(setting.P() < capture.m()))
					{
						throw new euS(118, "Interface number out of range.");
					}
					capture.P(setting.P());
				}
			}
			else if (setting.P("ReceiveAllMode"))
			{
				if (setting.h())
				{
					return (V()).ToString();
				}
				else
				{
					// Writing goes through ra, so the socket is updated before the stored value.
					ra(setting.P());
				}
			}
			else
			{
				return base.WB(setting);
			}
			return "";
		}

		internal byte[] e()
		{
			return packet;
		}

		internal int V()
		{
			lock (this.xtx)
			{
				return receiveAllMode;
			}
		}

		/// <summary>
		/// When a socket exists, sends the mode as the 4-byte BitConverter form of the int through
		/// IOControl. When no socket exists, it only stores the mode. If the call throws, error 202
		/// is raised and receiveAllMode keeps its old value. The lock makes the update and V()
		/// agree.
		/// </summary>
		internal void ra(int mode)
		{
			lock (this.xtx)
			{
				try
				{
					if (xmi != null)
					{
						byte[] input = System.BitConverter.GetBytes(mode);
						int result = xmi.IOControl(unchecked((int)(0x98000001)), input, euP.xtg);
					}
				}
				catch (System.Exception ex)
				{
					string message = "Could not set ReceiveAllMode: " + euS.R(ex);
					throw new euS(202, message);
				}
				receiveAllMode = mode;
			}
		}

		/// <summary>
		/// With capture.t() true, frames go to ProcessFrame through the capture object instead of
		/// the base socket path.
		/// </summary>
		public override void vv(bool value)
		{
			if (capture.t())
			{
				this.capture.e(value, this.ProcessFrame);
			}
			else
			{
				base.vv(value);
			}
		}

		public override bool OK()
		{
			if (capture.t()) return this.capture.Y();
			return base.OK();
		}

	#region PcapFile

		/// <summary>
		/// Fires one address event per entry of eao.V(xlu), then calls gf().
		/// </summary>
		public void q()
		{
			System.Collections.ArrayList addresses = eao.V(xlu);
			for (int i = 0; i < addresses.Count; ++i)
			{
				OnIPAddress(addresses[i].ToString());
			}
			gf();
		}

		// Pcap file formate:
		// Global header + {Packet header + Packet Data}
		// Pcap Next generation file format:
		// EPB(Packet Block) = SHB(Section Header block) + {Block}
		// Block = IDB(Interface Description Block) |
		//         EPB(Enhanced Packet Block) |
		//         SPB(Simple Packet Block)   |
		//         NRB(Name Resolution Block) |
		//         ISB(Interface Statistics Block) |
		//         CB(Custom Block)
		//		   OB(Other Block)
		public void rf(string fileName)
		{
			// Reads the file in 10000-byte chunks. Every chunk is appended to the parser's buffer,
			// and the parser keeps whatever is incomplete for the next chunk. The first chunk
			// alone decides the format. An IOException becomes error 303 naming the file, and
			// errors on close are ignored.
			ear reader = null;
			try
			{
				reader = new ear(new eag(fileName));

				// A fresh buffer and step 0 make each call start at the pcap global header,
				// whatever an earlier replay left.
				this.pcapBuffer = new euL();
				this.pcapStep = 0;

				byte[] buffer = new byte[10000];
				int count = 0;
				count = reader.Read(buffer, 0, buffer.Length);
				// These four bytes are the section-header block type. They read the same in either
				// byte order, so they can be tested before the byte order is known.
				if (count >= 4 && euL.X(euT.V(buffer, 0, 4), new byte[] { 0x0A, 0x0D, 0x0D, 0x0A }))
				{
					PcapNgState state = new PcapNgState();
					do
					{
						state.Buffer.h(buffer, 0, count);
						this.ParsePcapNg(state);
					}
					while ((count = reader.Read(buffer, 0, buffer.Length)) > 0);
				}
				else
				{
					do
					{
						pcapBuffer.V(buffer, 0, count);
						this.ParsePcap(pcapBuffer);
					}
					while ((count = reader.Read(buffer, 0, buffer.Length)) > 0);
				}
			}
			catch (System.IO.IOException ex)
			{
				throw new euS(ex, 303, "Failed to read pcap file \"" + fileName + "\": " + euS.R(ex));
			}
			finally
			{
				if (reader != null)
				{
					try
					{
						reader.Close();
					}
					catch (System.IO.IOException)
					{
					}
				}
			}
		}

		/// <summary>
		/// Walks records with pcapStep and returns as soon as a part does not fit in the remaining
		/// bytes. Step 0 needs the 24-byte global header, step 1 a 16-byte record header, and step
		/// 2 packetLength bytes of frame.
		/// </summary>
		private void ParsePcap(euL data)
		{
			int offset = 0;
			int remaining = data.m();
			while (true)
			{
				switch (pcapStep)
				{
				case 0: // header
					if (remaining < 24) return;  // 24 bytes for global header
					byte[] magic = data.P(offset, offset + 4);
					// The same magic in the two byte orders selects MHS or MHx, and that reader
					// decodes every later record header.
					if (euL.X(magic, new byte[] { 0xD4, 0xC3, 0xB2, 0xA1 }))
					{
						headerReader = new MHS();
					}
					else if (euL.X(magic, new byte[] { 0xA1, 0xB2, 0xC3, 0xD4 }))
					{
						headerReader = new MHx();
					}
					else
					{
						throw new euS(651, "Invalid magic number : 0x" + BitConverter.ToString(magic).Replace("-", string.Empty).ToUpper()
                                                                       + " find in Pcap data.");
					}
					offset += 24;
					remaining -= 24;
					pcapStep = 1;
					break;
				case 1:  // packet header
					if (remaining < 16)
					{
						pcapBuffer.V(data.P(offset, offset + remaining));
						return;  // 16 bytes for packet header
					}
					headerReader.g(data.P(offset, offset + 16));
					headerReader.X();
					long time_secs = headerReader.hR(4); // 4 octets
					long time_usecs = headerReader.hR(4); // 4 octets
					// For example, seconds 3 and microseconds 250000 give 3250000.
					packetTime = time_secs * 1000000 + time_usecs; // UTC time,unit:us

					headerReader.J(8);
					// The value read after J(8) is taken as the record's captured length and sets
					// how many bytes step 2 waits for.
					packetLength = headerReader.z();
					offset += 16;
					remaining -= 16;
					pcapStep = 2;
					break;
				case 2:  // packet data
					if (remaining < packetLength)
					{
						pcapBuffer.V(data.P(offset, offset + remaining));
						return;  
					}
					// The whole backing array is passed with an offset, so no frame copy is made
					// here.
					ProcessFrame(data.V(), offset, packetLength, packetTime);
					offset += packetLength;
					remaining -= packetLength;
					pcapStep = 1;
					break;
				}
			}
		}

		/// <summary>
		/// Treats the bytes as an Ethernet frame with the EtherType at bytes 12–13. Only the IPv4
		/// and IPv6 types pass. For those, the 14-byte header is removed and the IP packet is
		/// raised. Any other type fires error 652 and raises nothing.
		/// </summary>
		private void ProcessFrame(byte[] data, int offset, int length, long time)
		{
			byte[] etherType = euT.V(data, offset + 12, 2);
			string protocolName = GetEtherTypeName(etherType);

			if (protocolName != null)
			{
				// Values up to 1500 are 802.3 length fields, not types, so the two bytes after the
				// header choose the message. For example, 0x00 0x40 (64) with 0xAA 0xAA reports
				// SNAP.
				if (!(euT.Sq(etherType, 0, 2) > 1500L))
				{
					byte[] llcHeader = euT.V(data, offset + 14, 2);
					if (euL.X(llcHeader, new byte[] { 0xFF, 0xFF }))
					{
						this.FireError(652, "Invalid IP packet: Novell raw IEEE 802.3.");
					}
					else if (euL.X(llcHeader, new byte[] { 0xAA, 0xAA }))
					{
						this.FireError(652, "Invalid IP packet: IEEE 802.2 SNAP.");
					}
					else
					{
						this.FireError(652, "Invalid IP packet: IEEE 802.2 LLC.");
					}
				}
				else
				{
					this.FireError(652, "Invalid IP packet: " + protocolName + ".");
				}
			}
			else
			{
				// A 60-byte frame gives a 46-byte IP packet.
				packet = euT.V(data, offset + 14, length - 14);
				RaiseIPPacket(time);
				packet = euP.xtg;
			}
		}

		/// <summary>
		/// Returns null only for 0x0800 (IPv4) and 0x86DD (IPv6), which ProcessFrame accepts. Any
		/// other value gets a label. Unlisted values are shown as hex, such as "(0x1234)Unknown".
		/// </summary>
		private string GetEtherTypeName(byte[] p)
		{   // This array from https://en.wikipedia.org/wiki/EtherType
			if (p[0] == 8 && p[1] == 0) return null; else if (p[0] == 8 && p[1] == 6) return "(0x0806)Address Resolution Protocol (ARP)"; else if (p[0] == 8 && p[1] == 66) return "(0x0842)Wake-on-LAN"; else if (p[0] == 34 && p[1] == 243) return "(0x22F3)IETF TRILL Protocol"; else if (p[0] == 96 && p[1] == 3) return "(0x6003)DECnet Phase IV"; else if (p[0] == 128 && p[1] == 53) return "(0x8035)Reverse Address Resolution Protocol"; else if (p[0] == 128 && p[1] == 155) return "(0x809B)AppleTalk (Ethertalk)"; else if (p[0] == 128 && p[1] == 243) return "(0x80F3)AppleTalk Address Resolution Protocol (AARP)"; else if (p[0] == 129 && p[1] == 0) return "(0x8100)VLAN-tagged frame (IEEE 802.1Q) and Shortest Path Bridging IEEE 802.1aq"; else if (p[0] == 129 && p[1] == 55) return "(0x8137)IPX"; else if (p[0] == 130 && p[1] == 4) return "(0x8204)QNX Qnet"; else if (p[0] == 134 && p[1] == 221) return null; else if (p[0] == 136 && p[1] == 8) return "(0x8808)Ethernet flow control"; else if (p[0] == 136 && p[1] == 25) return "(0x8819)CobraNet"; else if (p[0] == 136 && p[1] == 71) return "(0x8847)MPLS unicast"; else if (p[0] == 136 && p[1] == 72) return "(0x8848)MPLS multicast"; else if (p[0] == 136 && p[1] == 99) return "(0x8863)PPPoE Discovery Stage"; else if (p[0] == 136 && p[1] == 100) return "(0x8864)PPPoE Session Stage"; else if (p[0] == 136 && p[1] == 112) return "(0x8870)Jumbo Frames (proposed)"; else if (p[0] == 136 && p[1] == 123) return "(0x887B)HomePlug 1.0 MME"; else if (p[0] == 136 && p[1] == 142) return "(0x888E)EAP over LAN (IEEE 802.1X)"; else if (p[0] == 136 && p[1] == 146) return "(0x8892)PROFINET Protocol"; else if (p[0] == 136 && p[1] == 154) return "(0x889A)HyperSCSI (SCSI over Ethernet)"; else if (p[0] == 136 && p[1] == 162) return "(0x88A2)ATA over Ethernet"; else if (p[0] == 136 && p[1] == 164) return "(0x88A4)EtherCAT Protocol"; else if (p[0] == 136 && p[1] == 168) return "(0x88A8)Provider Bridging (IEEE 802.1ad) & Shortest Path Bridging IEEE 802.1aq"; else if (p[0] == 136 && p[1] == 171) return "(0x88AB)Ethernet Powerlink"; else if (p[0] == 136 && p[1] == 204) return "(0x88CC)Link Layer Discovery Protocol (LLDP)"; else if (p[0] == 136 && p[1] == 205) return "(0x88CD)SERCOS III"; else if (p[0] == 136 && p[1] == 225) return "(0x88E1)HomePlug AV MME"; else if (p[0] == 136 && p[1] == 227) return "(0x88E3)Media Redundancy Protocol (IEC62439-2)"; else if (p[0] == 136 && p[1] == 229) return "(0x88E5)MAC security (IEEE 802.1AE)"; else if (p[0] == 136 && p[1] == 231) return "(0x88E7)Provider Backbone Bridges (PBB) (IEEE 802.1ah)"; else if (p[0] == 136 && p[1] == 247) return "(0x88F7)Precision Time Protocol (PTP) over Ethernet (IEEE 1588)"; else if (p[0] == 136 && p[1] == 251) return "(0x88FB)Parallel Redundancy Protocol (PRP)"; else if (p[0] == 137 && p[1] == 2) return "(0x8902)IEEE 802.1ag Connectivity Fault Management (CFM) Protocol / ITU-T Recommendation Y.1731 (OAM)"; else if (p[0] == 137 && p[1] == 6) return "(0x8906)Fibre Channel over Ethernet (FCoE)"; else if (p[0] == 137 && p[1] == 20) return "(0x8914)FCoE Initialization Protocol"; else if (p[0] == 137 && p[1] == 21) return "(0x8915)RDMA over Converged Ethernet (RoCE)"; else if (p[0] == 137 && p[1] == 29) return "(0x891D)TTEthernet Protocol Control Frame (TTE)"; else if (p[0] == 137 && p[1] == 47) return "(0x892F)High-availability Seamless Redundancy (HSR)"; else if (p[0] == 144 && p[1] == 0) return "(0x9000)Ethernet Configuration Testing Protocol"; else return "(0x" + BitConverter.ToString(p).Replace("-", string.Empty) + ")Unknown";
		}

		/// <summary>
		/// Parses from the start of state.Buffer. When a step lacks bytes, it calls QT(0, offset)
		/// with the count already consumed and returns without changing Step, so the same step
		/// tries again after rf appends the next chunk. Block, option and record lengths are
		/// rounded up to multiples of 4 before use.
		/// </summary>
		private void ParsePcapNg(PcapNgState state)
		{
			int offset = 0;
			int remaining = state.Buffer.TG();
			while (remaining > 0)
			{
				switch (state.Step)
				{
				case 1:
					// Section Header Block
					if (remaining < 12) return;  // 4 + 4 + 4
					// The byte-order field follows the block type and length. Its order decides
					// whether Buffer is rebuilt as an MHx before any length is decoded.
					byte[] magic = state.Buffer.Qv(offset + 8, 4);
					if (euL.X(magic, new byte[] { 0x1A, 0x2B, 0x3C, 0x4D }))
					{
						state.Buffer = new MHx(state.Buffer.m());
					}
					else if (!euL.X(magic, new byte[] { 0x4D, 0x3C, 0x2B, 0x1A }))
					{
						throw new euS(653, "Invalid magic number : 0x" + BitConverter.ToString(magic).Replace("-", string.Empty).ToUpper()
                                                                       + " find in PcapNG data.");
					}
					state.Buffer.J(offset);
					state.BlockType = state.Buffer.z();
					state.BlockLength = state.Buffer.z();
					// Rounds up to a multiple of 4, for example 29 to 32; 32 stays 32.
					state.BlockLength = ((state.BlockLength + 3) / 4) * 4;
					offset += 8;
					remaining -= 8;
					// The first section header goes straight to its body; later blocks come in
					// through step 2.
					state.Step = 3;
					state.HeaderSeen = true;
					break;
				case 2:
					// First 8bytes of next block
					if (remaining < 8)
					{
						state.Buffer.QT(0, offset);
						return;  // 4 + 4
					}
					state.Buffer.J(offset);
					state.BlockType = state.Buffer.z();
					state.BlockLength = state.Buffer.z();
					state.BlockLength = ((state.BlockLength + 3) / 4) * 4;
					offset += 8;
					remaining -= 8;
					state.Step = 3;
					break;
				case 3:
					if (!state.HeaderSeen) throw new euS(653, "First block must be SHB.");
					switch (state.BlockType)
					{
					// Needs 16 body bytes and accepts only version 1.0. The options length is the
					// block length minus 12 framing bytes (type, length, trailing length) and the
					// 16 body bytes, so a 28-byte block has none.
					case 0x0A0D0D0A: // Section Header Block
						if (remaining < 16)
						{
							state.Buffer.QT(0, offset);
							return;  // 4 * 4
						}
						state.Buffer.J(offset + 4);
						int majorVersion = state.Buffer.s();
						int minorVersion = state.Buffer.s();
						if (majorVersion != 1 || minorVersion > 0)
						{
							throw new euS(653, string.Format("Unsupported SHB version {0}.{1}.", majorVersion, minorVersion));
						}
						offset += 16;
						remaining -= 16;
						state.OptionsLength = state.BlockLength - 12 - 16;
						state.Step = 4;
						break;
					case 0x00000001: // Interface Description Block
						// 20 is the 12 framing bytes plus the 8-byte fixed body.
						if (state.BlockLength < 20) throw new euS(653, "Invalid IDB.");
						if (remaining < 8)
						{
							state.Buffer.QT(0, offset);
							return;  // 4 * 2
						}
						state.Buffer.J(offset + 4); // LinkType(2) + Reserved(2) + SnapLen(4)
						// Later interface blocks keep the first snap length.
						state.SnapLength = state.SnapLength == 0 ? state.Buffer.z() : state.SnapLength;
						offset += 8;
						remaining -= 8;
						state.OptionsLength = state.BlockLength - 12 - 8;
						state.Step = 4;
						break;
					// The original length is capped at SnapLength and then padded. For example, 61
					// with a snap length of 65535 gives 61 captured bytes padded to 64, so 68
					// bytes must be present before the frame is raised.
					case 0x00000003: // Simple Packet Block
						if (remaining < 4)
						{
							state.Buffer.QT(0, offset);
							return; // 4 * 1
						}
						state.Buffer.J(offset); // OriginalLen(4)
						int dataLength = state.Buffer.z();
						int capturedLength = dataLength < state.SnapLength ? dataLength : state.SnapLength;
						dataLength = ((capturedLength + 3) / 4) * 4;
						if (remaining < 4 + dataLength)
						{
							state.Buffer.QT(0, offset);
							return;  // 4 + CapturedLen
						}
						ProcessFrame(state.Buffer.R(), offset + 4, capturedLength, 0);
						offset += 4 + dataLength;
						remaining -= 4 + dataLength;
						// A simple packet block has no options, so the parser moves straight to
						// the trailing length.
						state.OptionsLength = 0;
						state.Step = 5;
						break;
					case 0x00000002: // Packet Block(obsolete)
					// The fixed part is 20 bytes: interface id, two timestamp halves, captured
					// length and original length. The frame begins right after it.
					case 0x00000006: // Enhanced Packet Block
						if (remaining < 20)
						{
							state.Buffer.QT(0, offset);
							return; // 4 * 5
						}
						state.Buffer.J(offset + 12); // InterfaceID(4) + TS(8)
						int packetCapturedLength = state.Buffer.z(); // CapturedLen
						int paddedLength = ((packetCapturedLength + 3) / 4) * 4;
						if (remaining < 20 + paddedLength)
						{
							state.Buffer.QT(0, offset);
							return;  // 5 * 4 + DataLen
						}
						state.Buffer.J(offset + 4);
						long t1 = state.Buffer.hR(4) & 0XFFFFFFFFL;
						long t2 = state.Buffer.hR(4) & 0XFFFFFFFFL;
						// The first half is the high word and the masks keep both halves unsigned.
						// For example, 1 and 16 give 4294967312.
						long time = (t1 << 32) | t2;
						ProcessFrame(state.Buffer.R(), offset + 20, packetCapturedLength, time);
						offset += paddedLength + 20;
						remaining -= (paddedLength + 20);
						// For example, a block length of 84 with 42 captured bytes (padded to 44)
						// leaves 84−12−64 = 8 option bytes.
						state.OptionsLength = state.BlockLength - 12 - (paddedLength + 20);
						state.Step = 4;
						break;
					// Handles one record per pass and stays in step 3, adding each record's size
					// to BytesConsumed. A record with type 0 and length 0 ends the list, and what
					// remains of the block becomes options. For example, a 40-byte block with one
					// 8-byte record plus the end record leaves 40−12−12 = 16.
					case 0x00000004: // Name Resolution Block
						if (remaining < 4) // 4 * 1
						{
							state.Buffer.QT(0, offset);
							return;
						}
						state.Buffer.J(offset);
						int recordType = state.Buffer.s();
						int recordLength = state.Buffer.s();
						recordLength = ((recordLength + 3) / 4) * 4;
						if (remaining < 4 + recordLength)
						{
							state.Buffer.QT(0, offset);
							return;  // 4 * 2 + RecordDataLen
						}
						offset += 4 + recordLength;
						remaining -= (4 + recordLength);
						if (recordType == 0x0000 && recordLength == 0x0000)
						{
							state.OptionsLength = state.BlockLength - (state.BytesConsumed + 4) - 12;
							state.BytesConsumed = 0;
							state.Step = 4;
						}
						else
						{
							state.BytesConsumed += 4 + recordLength;
							state.Step = 3;
						}
						break;
					// The statistics body before the options is a fixed 12 bytes.
					case 0x00000005: // Interface Statistics Block
						if (remaining < 12)
						{
							state.Buffer.QT(0, offset);
							return;
						}
						offset += 12;
						remaining -= 12;
						state.OptionsLength = state.BlockLength - 12 - 12;
						state.Step = 4;
						break;
					// The first pass reads the 8-byte header, adds it to BytesConsumed and works
					// out the options from the padded secrets length. Later passes skip secret
					// bytes, even across chunks. For example, a 48-byte block with a secrets
					// length of 10 (padded to 12) has 16 option bytes and 12 secret bytes left
					// after the header.
					case 0x0000000A: // Decryption Secrets Block
						if (state.BytesConsumed == 0)  // Next block begain
						{
							if (remaining < 8)
							{
								state.Buffer.QT(0, offset);
								return;  // 4 * 2
							}
							state.BytesConsumed += 8;
							state.Buffer.J(offset + 4);
							int secretsLength = ((state.Buffer.z() + 3) / 4) * 4;
							state.OptionsLength = state.BlockLength - 12 - (8 + secretsLength);
							offset += 8;
							remaining -= 8;
						}
						int secretsRemaining = state.BlockLength - 12 - state.OptionsLength - state.BytesConsumed;
						if (remaining > secretsRemaining)
						{
							offset += secretsRemaining;
							remaining -= secretsRemaining;
							state.Step = 4;
							state.BytesConsumed = 0;
						}
						else
						{
							state.BytesConsumed += remaining;
							state.Buffer.Tr();
							return;
						}
						break;
					case 0x00000007:
					case 0x00000008:
					case 0x00000009:
					case 0x00000204:
					// The body and options are skipped together, so the parser then goes straight
					// to the trailing length.
					default:
						int skipLength = state.BlockLength - 12 - state.BytesConsumed;
						if (remaining > skipLength)
						{
							offset += skipLength;
							remaining -= skipLength;
							state.Step = 5;
							state.BytesConsumed = 0;
						}
						else
						{
							state.BytesConsumed += remaining;
							state.Buffer.Tr();
							return;
						}
						break;
					}
					break;
				case 4:
					// Options are type and length pairs whose values are padded to 4 bytes. For
					// example, a length of 5 uses 4+8 = 12 bytes. The loop ends once OptionsLength
					// reaches zero or below.
					while (state.OptionsLength > 0)
					{
						if (remaining < 4)
						{
							state.Buffer.QT(0, offset);
							return; // 4
						}
						state.Buffer.J(offset); // Type(2) + Length(2)
						int optionCode = state.Buffer.s();
						int optionLength = state.Buffer.s();
						optionLength = ((optionLength + 3) / 4) * 4;
						if (remaining < 4 + optionLength)
						{
							state.Buffer.QT(0, offset);
							return;  // 4 * 2 + Length
						}
						offset += (optionLength + 4);
						remaining -= (optionLength + 4);
						state.OptionsLength -= (optionLength + 4);
					}
					state.Step = 5;
					break;
				case 5:
					// Second Block Total Length
					if (remaining < 4)
					{
						state.Buffer.QT(0, offset);
						return;  // 4
					}
					state.Buffer.J(offset);
					int totalLength = state.Buffer.z();
					// Compares the trailing copy with the rounded length from the block's start; a
					// mismatch throws 653.
					if (!(totalLength == state.BlockLength))
					{
						throw new euS(653, "Total block lengths not match.");
					}
					offset += 4;
					remaining -= 4;
					state.Step = 2;
					break;
				}
			}
			// Bytes consumed by finished blocks are passed to QT before the next chunk is
			// appended.
			if (offset > 0) state.Buffer.QT(0, offset);
		}

	#endregion

		/// <summary>
		/// Socket type and protocol given to the base class for the raw IP socket.
		/// </summary>
		protected override System.Net.Sockets.SocketType xS()
		{
			return System.Net.Sockets.SocketType.Raw;
		}

		protected override System.Net.Sockets.ProtocolType xO()
		{
			return System.Net.Sockets.ProtocolType.IP;
		}

		/// <summary>
		/// Always returns true for this socket type.
		/// </summary>
		protected override bool xa()
		{
			return true;
		}

		/// <summary>
		/// Applies the stored receive mode again, turns on broadcast, then calls LR(Sk()), ignoring
		/// any exception it throws.
		/// </summary>
		protected override void xr()
		{
			ra(receiveAllMode);
			xmi.SetSocketOption(
				System.Net.Sockets.SocketOptionLevel.Socket,
				System.Net.Sockets.SocketOptionName.Broadcast,
				1);
			try
			{
				LR(Sk());
			}
			catch
			{
			}
		}

		/// <summary>
		/// Data from the base socket path is raised as a packet with time 0; host and port are not
		/// used.
		/// </summary>
		public override void Bv(byte[] data, string host, int port)
		{
			packet = data;
			RaiseIPPacket(0);
			packet = euP.xtg;
		}

		/// <summary>
		/// Throws 650 unless four bytes are present at offset.
		/// </summary>
		private string ReadIPv4Address(int offset)
		{
			if (offset + 4 > packet.Length)
			{
				throw new euS(650, "Can't read packet.");
			}
			System.Net.IPAddress address = new System.Net.IPAddress(euT.V(packet, offset, 4));
			return address.ToString();
		}

		private void OnIPAddress(string address)
		{
			// Events fire only when an owner exists and xtt is null.
			if (owner != null && xtt == null)
			{
				owner.FireIPAddress(address);
			}
		}

		/// <summary>
		/// Decodes from the version nibble and ignores any version other than 4 or 6. Every length
		/// is checked against the array, and a short or inconsistent packet throws 650. Ports are
		/// read only for TCP (6) and UDP (17) and stay 0 for other protocols.
		/// </summary>
		private void RaiseIPPacket(long time)
		{
			if (owner != null && xtt == null)
			{
				int pos = 0;
				if (packet.Length < 1)
				{
					throw new euS(650, "Can't read packet.");
				}
				int version = packet[pos]>>4 & 15;
				if (version == 4)
				{
					if (packet.Length < 20)
					{
						throw new euS(650, "Can't read packet.");
					}
					// A first byte of 0x45 gives version 4 and a header of 5×4 = 20 bytes.
					int headerLength = (packet[pos++] & 15) * 4;
					int typeOfService = packet[pos++];
					int totalLength = (packet[pos++] << 8) | packet[pos++];
					int identification = (packet[pos++] << 8) | packet[pos++];
					int flags = packet[pos] >> 5;
					// The flags are the top 3 bits of byte 6, and the fragment offset is the low
					// 13 bits of bytes 6–7.
					int fragmentOffset = ((packet[pos++] << 8) | packet[pos++]) & 8191;
					int ttl = packet[pos++];
					int protocol = packet[pos++];
					int checksum = (packet[pos++] << 8) & 0xff00 | packet[pos++];
					string sourceAddress = ReadIPv4Address(pos);
					string destAddress = ReadIPv4Address(pos + 4);
					if (headerLength < 20 || totalLength < headerLength || totalLength > packet.Length)
					{
						throw new euS(650, "Can't read packet.");
					}
					pos = headerLength;
					int sourcePort = 0;
					int destPort = 0;
					if(protocol == 6 || protocol == 17) { // TCP(6)/UDP(17)
						if (pos + 4 > packet.Length)
						{
							throw new euS(650, "Can't read packet.");
						}
						sourcePort = (packet[pos++] << 8) & 0xff00 | packet[pos++];
						destPort = (packet[pos++] << 8) & 0xff00 | packet[pos++];
					}				
					// The payload stops at totalLength, so any frame padding after it is dropped.
					// For example, totalLength 60 with a 20-byte header gives 40 bytes.
					byte[] payload = new byte[totalLength - headerLength];
					Array.Copy(packet, headerLength, payload, 0, payload.Length);
					owner.FireIPPacket(sourceAddress, sourcePort, destAddress, destPort, version, typeOfService, identification, flags, fragmentOffset, ttl, checksum, protocol, payload, time);
				}
				else if (version == 6) {
					if (packet.Length < 40)
					{
						throw new euS(650, "Can't read packet.");
					}
					// The traffic class spans the low nibble of byte 0 and the high nibble of byte
					// 1. The flow label is the 20 bits that follow.
					int trafficClass = ((packet[pos++] & 15) << 4) | (packet[pos] >> 4 & 15);
					long flowLabel = (packet[pos++] & 15) << 16 | (packet[pos++] << 8) | packet[pos++];
					int payloadLength = ((packet[pos++] << 8) & 0xff00) | packet[pos++];
					int nextHeader = packet[pos++];
					int hopLimit = packet[pos++];
					byte[] sourceBytes = new byte[16];
					Array.Copy(packet, pos, sourceBytes, 0, sourceBytes.Length);
					pos+=16;
					System.Net.IPAddress source = new System.Net.IPAddress(sourceBytes);
					byte[] destBytes = new byte[16];
					Array.Copy(packet, pos, destBytes, 0, sourceBytes.Length);
					pos+=16;
					System.Net.IPAddress destination = new System.Net.IPAddress(destBytes);
					// The payload starts after the fixed 40-byte header, and its length is checked
					// against the bytes left.
					int payloadStart = pos;
					if (payloadLength > packet.Length - payloadStart)
					{
						throw new euS(650, "Can't read packet.");
					}
					int sourcePort = 0;
					int destPort = 0;

					if(nextHeader == 6 || nextHeader == 17) { // TCP(6)/UDP(17)
						if (pos + 4 > packet.Length)
						{
							throw new euS(650, "Can't read packet.");
						}
						sourcePort = (packet[pos++] << 8) & 0xff00 | packet[pos++];
						destPort = (packet[pos++] << 8) & 0xff00 | packet[pos++];
					}
					byte[] payload = new byte[payloadLength];
					Array.Copy(packet, payloadStart, payload, 0, payload.Length);
					// Fields that IPv6 lacks are passed as 0.
					owner.FireIPPacket(source.ToString(), sourcePort, destination.ToString(), destPort, version, trafficClass, 0, 0, 0, 0, 0, nextHeader, payload, time);
				}
			}
		}

		/// <summary>
		/// Errors are dropped when no owner was given.
		/// </summary>
		public override void FireError(int code, string description)
		{
			if (owner != null) owner.FireError(code, description);
		}

		#endregion
	}
}
