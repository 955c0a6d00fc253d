/*
 * Parses an incoming Telnet byte stream into plain data, option negotiations and subnegotiation
 * payloads, and builds the outgoing command packets. dj runs a byte-at-a-time state machine over
 * each received chunk, collecting bytes in the shared buffer and handing them to the owner through
 * the forwarders at the end. State and buffer survive between calls, so a command split across two
 * chunks is completed on the next one.
 */
using melnoLor;
namespace melnoLor {
	internal sealed class RSW : melnoLor.FzY {
		/// <summary>
		/// Parser state for dj: 1 plain data, 2 after a 255 escape, 3 inside a subnegotiation, 4
		/// after 255 inside one, 5 to 8 waiting for the option byte of the four negotiation
		/// commands.
		/// </summary>
		private int state = 1;
		/// <summary>
		/// When set, dj stops parsing and passes received bytes straight through as data.
		/// </summary>
		private bool transparent = false;
		private melnoLor.RMt buffer = new melnoLor.RMt();
		
		private melnoLor.Rlx owner = null;
		public RSW(object component, object context) : base(component, context) {
			if (component is melnoLor.Rlx) {
				owner = (melnoLor.Rlx) component;
			}
			Reset();
		}
		
		public override void xB() {
			Reset();
		}
		
		private void Reset() {
			state = 1;
			transparent = false;
			buffer = new melnoLor.RMt();
			// A failure from ha is swallowed; g is still set to 23 on the next line.
			try {
				this.ha(23);
			} catch (melnoLor.RMF) {
			}
			g = 23;
		}
		
		public override void Ah() {
			IO(this.ic());
		}
		
		public void IO(string host) {
			this.cc(host);
			cI(true);
		}
		
		internal override void xl() {
			base.xl();
			utm = 0;
			xQ();
		}
		
		internal override void AW() {
			uto = this.Sc();
			if (uto == 0) {
				uto = 1;
			}
		}
		
		public void P(byte[] data, int offset, int length) {
			this.S(data, offset, length);
		}
		
		public void IE(byte[] data) {
			this.S(data, 0, data.Length);
		}
		
		public void S(byte[] data, int offset, int length) {
			Ej(data, offset, length);
		}
		
		public void Is(string text) {
			IE(melnoLor.Roz.YX(text));
		}
		
		/// <summary>
		/// Sends 255, command, option as one three-byte packet; Ix through Ij call it with 253,
		/// 254, 251 or 252 and come in identical pairs.
		/// </summary>
		public void Y(byte command, byte option) {
			byte[] packet = new byte[] {255, command, option};
			this.hF(packet);
		}
		
		public void Iy(bool value) {
			transparent = value;
		}
		public bool a() {
			return transparent;
		}
		
		public void Id(byte[] data) {
			P(data, 0, data.Length);
		}
		
		public void IQ(int command) {
			byte[] packet = new byte[] {255, (byte) command};
			this.hF(packet);
		}
		
		public void Il(int command) {
			IQ(command);
		}
		
		public void Ix(int option) {
			Y(253, (byte) option);
		}
		
		public void IA(int option) {
			Y(253, (byte) option);
		}
		
		public void Ic(int option) {
			Y(254, (byte) option);
		}
		
		public void Ih(int option) {
			Y(254, (byte) option);
		}
		
		public void IW(int option) {
			Y(251, (byte) option);
		}
		
		public void IR(int option) {
			Y(251, (byte) option);
		}
		
		public void II(int option) {
			Y(252, (byte) option);
		}
		
		public void Ij(int option) {
			Y(252, (byte) option);
		}
		
		public void If(byte[] data) {
			r(data, 0, data.Length);
		}
		
		public void r(byte[] data, int offset, int length) {
			m(data, offset, length);
		}
		
		public void It(byte[] data) {
			m(data, 0, data.Length);
		}
		
		/// <summary>
		/// Frames the bytes between 255 250 and 255 240; the third argument to packet.S is the end
		/// index offset + length, not a count. For data {24, 0} the packet is 255 250 24 0 255 240.
		/// </summary>
		public void m(byte[] data, int offset, int length) {
			melnoLor.RMt packet = new melnoLor.RMt();
			packet.C(255);
			packet.C(250);
			packet.S(data, offset, length + offset);
			packet.C(255);
			packet.C(240);
			this.hF(packet.H());
		}
		
		/// <summary>
		/// Emits the collected bytes as one data event and empties the buffer; an empty buffer
		/// fires nothing.
		/// </summary>
		private void FlushData() {
			if (buffer.L() > 0) {
				Ip(buffer.H());
				buffer.k();
			}
		}
		
		public override void dj(byte[] data, bool isFinal) {
			for (int i = 0; i < data.Length; i++) {
				// Checked per byte, so transparent mode applies from the current position: the
				// rest of the chunk from index i goes out unparsed as data.
				if (transparent) {
					buffer.S(data, i, data.Length);
					FlushData();
					return;
				}
				byte value = data[i];
				switch (state) {
				case 1:
					if (value == 255) {
						state = 2;
					}
					else {
						buffer.v(value);
					}
					break;
				// A doubled 255 is a literal 255. Any other byte is a command, so pending data is
				// flushed first to keep it ahead of the command event and out of a subnegotiation
				// payload, which reuses the same buffer. Example: chunk 65 255 255 66 255 253 1
				// yields data 65 255 66, then IM(1).
				case 2:
					if (value == 255) {
						buffer.v((byte) 255);
						state = 1;
					}
					else {
						FlushData();
						if (value == 253) {
							state = 5;
						}
						else if (value == 254) {
							state = 6;
						}
						else if (value == 251) {
							state = 7;
						}
						else if (value == 252) {
							state = 8;
						}
						else if (value == 250) {
							state = 3;
						}
						else {
							Ig(value);
							state = 1;
						}
					}
					break;
				case 5:
					IM(value);
					state = 1;
					break;
				case 6:
					IK(value);
					state = 1;
					break;
				case 7:
					jN(value);
					state = 1;
					break;
				case 8:
					jB(value);
					state = 1;
					break;
				case 3:
					if (value == 255) {
						state = 4;
					}
					else {
						buffer.v(value);
					}
					break;
				case 4:
					// Inside a subnegotiation 255 255 is a literal 255, 255 240 ends it and hands
					// the payload to IZ, and any other byte after 255 reports error 4001 and drops
					// the rest of the chunk.
					if (value == 255) {
						buffer.v((byte) 255);
						state = 3;
					}
					else if (value == 240) {
						if (buffer.L() > 0) {
							IZ(buffer.H());
							buffer.k();
						}
						state = 1;
					}
					else  {
						jt(new melnoLor.RMF(4001, "Invalid server response."));
						return;
					}
					break;
				}
			}
			// Plain data is flushed at the end of every chunk. Partial subnegotiation bytes stay in
			// the buffer until the subnegotiation completes.
			if (state != 3 && state != 4)
				FlushData();
		}
		
		/// <summary>
		/// Each forwarder from here on relays to the owner and does nothing when the component
		/// given to the constructor was not an Rlx.
		/// </summary>
		public void Ig(int command) {
			if (owner != null) {
				owner.FireCommand(command);
			}
		}
		
		public override void dx(int statusCode, string description) {
			if (owner != null) {
				owner.FireConnected(statusCode, description);
			}
		}
		
		public override void ux(string connectionEvent, int statusCode, string description, string extra) {
			if (owner != null) {
				owner.FireConnectionStatus(connectionEvent, statusCode, description);
			}
		}
		
		public override void dA(int statusCode, string description) {
			if (owner != null) {
				owner.FireDisconnected(statusCode, description);
			}
		}
		
		public void Ip(byte[] text) {
			if (owner != null) {
				owner.FireDataIn(text);
			}
		}
		
		public void IM(int option) {
			if (owner != null) {
				owner.FireDo(option);
			}
		}
		
		public void IK(int option) {
			if (owner != null) {
				owner.FireDont(option);
			}
		}
		
		public override void dc(int errorCode, string description) {
			if (owner != null) {
				owner.FireError(errorCode, description);
			}
		}
		
		public override void xg() {
			base.xg();
			if (owner != null) {
				owner.FireReadyToSend();
			}
		}
		
		public void IZ(byte[] option) {
			if (owner != null) {
				owner.FireSubOption(option);
			}
		}
		
		public void jN(int option) {
			if (owner != null) {
				owner.FireWill(option);
			}
		}
		
		public void jB(int option) {
			if (owner != null) {
				owner.FireWont(option);
			}
		}
	}
}
