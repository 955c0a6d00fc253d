/*
 * Represents one WebSocket frame, both for building outgoing frames and for parsing incoming
 * bytes. The long constructor splits a payload into a primary frame plus continuation children
 * held in fragments, and z serializes a single frame's header and payload. The parser j is an
 * incremental state machine that keeps its state between calls, so bytes can arrive in pieces; a
 * non-final data frame collects following continuation frames as children until one carries FIN. A
 * version of 0 switches both building and parsing to the legacy delimited format.
 */
using System;
using System.Runtime;
using ipw240x;

namespace ipw240x {
/* ssT.cs
 * WebSocket Message Parser */

internal sealed class ssT : Nk {
	/// <summary>
	/// Parse state: 0 first header byte, 1 mask and length byte, 2 extended length, 3 mask key, 4
	/// payload, 5 collecting continuation frames, 6 complete.
	/// </summary>
	private int state = 0;	/* internal only */

	/* Frame layout:
		fin bit (bool)
		rsv1 bit (bool)
		rsv2 bit (bool)
		rsv3 bit (bool)
		opcode (4 bits)
		masked bit (bool)
		payload length (7 bits, extended by 2 or 8 bytes)
		mask bytes (byte[4])
		payload data
	 */

	//byte 0, bits 7-4
	private bool fin = false;
	private bool rsv1 = false;
	private bool rsv2 = false;
	private bool rsv3 = false;
	private int opcode = 0;	//0: continuation - 1/2: text/binary - 8: close - 9: ping - 10: pong

	//byte 1, bit 7
	private bool masked = false;
	//byte 1, bits 6-0
	private long payloadLength = 0;	//7 bits that encode payload length unless length is 126 / 127, in which case payload length is in additional byte(s)
	private byte[] maskKey = Nj.n;
	
	private byte[] payloadData = Nj.n;

	/// <summary>
	/// Child ssT frames: the continuation frames that follow a non-final primary frame, whether
	/// built or parsed.
	/// </summary>
	private d fragments = new d();

	//Fragment Schema
	private int version = 13;

	/*** PUBLIC METHODS ***/

	/* Constructor(s) */
	public ssT() : base() {
	}

	public ssT(int opt, int op, bool mask, byte[] payload, int offset, int len, int maxframelen) : base() {
		version = opt;
		opcode = op;

		if (version == 0) {
			//Non-standard fragment
			payloadData = saE.P(payload, offset, len);
		}
		else {
			/* prefix, opcode, [mask], payload length, [mask key], payload */
			
			//Standard fragment
			int plen = maxframelen > 0 ? Math.Min(len, maxframelen) : len;

			// The primary frame takes at most maxframelen bytes, and a maxframelen of zero or less
			// means no split; with len 300 and maxframelen 128 the primary keeps 128 and the loop
			// adds children of 128 and 44.
			payloadData = saE.P(payload, offset, plen);
			payloadLength = plen;
			offset += plen;
			len -= plen;

			masked = mask;
			if (masked) {
				// Each built frame draws its own 4-byte key from RF.g(4), children included, since
				// they run this constructor too.
				maskKey = RF.g(4);
			}

			// Children are built with opcode 0, so this block never runs for them and splitting
			// happens only in the primary frame; the primary is FIN only when nothing remains
			// after its own part.
			if (opcode != 0) {
				//Primary Fragment can be an empty payload / 0 length message
				this.fin = (len <= 0);

				//Subsequent fragments follow
				ssT child = null;
				while (len > 0) {
					plen = maxframelen > 0 ? Math.Min(len, maxframelen) : len;

					//Create new continuation fragment
					child = new ssT(version, 0, masked, payload, offset, plen, maxframelen);
					fragments.Add(child);

					offset += plen;
					len -= plen;
				}

				if (child != null) {
					//Last fragment is flagged as FIN
					child.fin = true;
				}
			}
		}
	}

	/* Methods */
	public void w() {
		this.state = 0;
		this.fin = false;
		this.rsv1 = false;
		this.rsv2 = false;
		this.rsv3 = false;
		this.opcode = 0;
		this.masked = false;
		this.payloadLength = 0;
		this.maskKey = Nj.n;
		this.payloadData = Nj.n;
		fragments.Clear();
	}

	public void j() {
		/* Remove frame content, but leave fragments */
		this.payloadData = Nj.n;

		//Recursively remove recent content
		if (this.y() > 0) {
			// Only the last fragment is cleared; earlier fragments keep their payloads.
			this.q(this.y() - 1).j();
		}
	}

	public void w(bool v) {
		/* Not FIN flag - set FIN in last fragment */
		if (fragments.Count > 0) {
			((ssT)fragments[fragments.Count - 1]).fin = v;
		}
		else {
			this.fin = v;
		}
	}

	/* Properties */
	/* Readonly */
	public bool q() {
		/* Parse state: data read */
		if (this.D())
			return true;

		// While fragments are being collected, data counts as available if this frame's payload is
		// non-empty or, recursively, the last fragment has some.
		if (this.state == 5) {
			/* Read state inside fragment */
			if (this.payloadData != null && this.payloadData.Length > 0)
				return true;

			if (this.y() > 0) {
				return this.q(this.y() - 1).q();
			}
		}

		return false;
	}

	public bool D() {
		return this.state == 6;
	}

	public bool P() {
		return this.rsv1;
	}

	public void j(bool v) {
		this.rsv1 = v;
	}

	public int c() {
		return this.opcode;
	}

	public int y() {
		return fragments.Count;
	}

	public ssT q(int index) {
		return (ssT)fragments[index];
	}

	public void D(int v) {
		this.version = v;
	}

	/*** INTERNAL (OTHER CLASSES FRAMEWORK/INTERFACE) ***/
	public byte[] g() {
		// Concatenates this payload with every fragment's g(), depth first, giving the whole
		// message.
		saw buffer = new saw();
		buffer.c(this.payloadData);
		for (int i = 0; i < fragments.Count; i++) {
			buffer.c(((ssT)fragments[i]).g());
		}
		return buffer.j();
	}

	public byte[] T() {
		/* Only write out last fragment */
		saw buffer = new saw();
		buffer.c(this.payloadData);
		if (this.y() > 0) {
			buffer.c(this.q(this.y() - 1).g());
		}
		return buffer.j();
	}

	private byte[] BuildLegacyFrame() {
		if (this.opcode == 8)	// close
		{
			/* Just opcode */
			byte[] result = new byte[2];
			// The second byte stays 0 from array initialization.
			result[0] = 255;
			return result;
		}

		saw buffer = new saw();
		buffer.uu(0);	//FIN of 0/false
		buffer.c(this.payloadData);
		buffer.uu(255);	//255 end of frame marker
		return buffer.j();
	}

	public byte[] z() {
		if (version == 0) {
			//80 14 <utf-8 text> ff

			return this.BuildLegacyFrame();
		}

		saw buffer = new saw();

		/* 1 byte:	FIN, RSV1-3, OpCode 
			7-4							3-0 */
		byte b = 0;
		if (this.fin) b |= 128;
		if (rsv1) b |= 64;
		if (rsv2) b |= 32;
		if (rsv3) b |= 16;

		b |= (byte)(opcode & 0x0f);

		buffer.uu(b);

		/* 1 byte
			7		6-0
			Mask	Payload length (ExtPayloadLen) */

		b = 0;
		byte[] extpaylen = null;

		if (masked) b |= 128;

		// Lengths above 65535 use code 127 and 8 extra bytes, 126 through 65535 use 126 and 2
		// extra bytes, smaller ones fit the 7 bits: 200 gives 126 plus two bytes, 70000 gives 127
		// plus eight, 100 is written directly.
		if (payloadLength > 65535)
		{
			//8 - first bit must be 0
			b |= 127;
			extpaylen = new byte[8];

			ssT.E(payloadLength, extpaylen, 0, 8);
		}
		else if (payloadLength >= 126)
		{
			//2
			b |= 126;	//126 - signifies additional byte(s)
			extpaylen = new byte[2];

			ssT.E(payloadLength, extpaylen, 0, 2);
		}
		else {
			b |= (byte)(payloadLength & (long)0x7f);
		}

		buffer.uu(b);

		if (extpaylen != null) {
			buffer.c(extpaylen);
		}

		/* Masking-key */
		if (masked) {
			// Masking XORs the stored payloadData in place, cycling through the 4 key bytes,
			// before it is appended; only this frame is written, so fragments need their own z
			// calls.
			buffer.c(maskKey);

			/* Apply mask */
			for (int i = 0; i < this.payloadData.Length; i++) {
				this.payloadData[i] ^= maskKey[i % 4];
			}
		}

		/* Payload data */
		buffer.c(this.payloadData);

		return buffer.j();

	}

	/* Parsing */
	private int ParseLegacy(byte[] mData, int offset) {
		byte b;

		// A first byte of 0 starts a frame ended by a 255 byte and goes to state 4; a first byte
		// of 255 starts a length-prefixed frame and goes to state 2; any other byte throws sMu
		// 4003.
		if (this.state == 0) {	//Start of frame
			if (mData.Length - offset < 1)
				return offset;

			b = mData[offset++];

			fin = !ssT.IsBitSet(b, 7);

			if (fin && b != 0 || !fin && b != 255)
			{
				throw new sMu(4003, "Invalid data packet.");
			}

			opcode = 1;
			masked = false;
			this.state = fin ? 4 : 2;
		}

		if (this.state == 2) {	//Get Length
			if (mData.Length - offset < 1)
				return offset;

			b = mData[offset++];
			payloadLength = 0;

			// The length is built from 7-bit groups, multiplying by 128 for each, while the high
			// bit of the next byte is set; a length beyond int.MaxValue throws, and running out of
			// bytes returns without leaving state 2.
			if (b != 0) {
				int o = offset;

				do {
					payloadLength = payloadLength * 128 + (b & 127);

					if (payloadLength > int.MaxValue) {
						throw new sMu(4003, "Invalid data packet.");
					}

					if (o < mData.Length) {
						b = mData[o++];
					}
					else {
						return offset;
					}
				} while (ssT.IsBitSet(b, 7));	//high bit set

				offset = o;
			}

			this.state = 4;
		}

		if (this.state == 4) {	//Payload
			// A known length waits until the whole payload is present; a zero length means
			// delimited text, copied byte by byte up to a 255 and appended to payload from earlier
			// calls, so the frame can complete across several calls.
			if (payloadLength > 0) {
				if (mData.Length - offset < payloadLength) return offset;

				this.payloadData = saE.P(mData, offset, (int)payloadLength);
				offset += (int)payloadLength;
				this.state = 6;
			}
			else {
				saw buffer = new saw();
				buffer.c(this.payloadData);

				for (; offset < mData.Length && this.state == 4; offset++) {
					if (((mData[offset] & 0xff) != 255))	//255
					{
						buffer.uu(mData[offset]);
					}
					else {
						this.state = 6;
					}
				}

				this.payloadData = buffer.j();
				payloadLength = buffer.B();
			}
		}

		return offset;
	}

	public int j(byte[] mData, int offset) {
		// Null or empty input returns 0 rather than the given offset and leaves the state
		// unchanged.
		if (mData == null || mData.Length <= 0)
		{
			//0 length frames are okay
			return 0;
		}

		if (version == 0) {
			return this.ParseLegacy(mData, offset);
		}

		byte b;

		// Each state consumes its bytes only when all of them are present; otherwise the current
		// offset is returned and the state kept, so a later call resumes at the same step.
		if (this.state == 0) {
			if (mData.Length - offset < 1)
				return offset;

			b = mData[offset++];
			fin = ssT.IsBitSet(b, 7);
			rsv1 = ssT.IsBitSet(b, 6);
			rsv2 = ssT.IsBitSet(b, 5);
			rsv3 = ssT.IsBitSet(b, 4);
			opcode = b & 0xf;
			this.state = 1;
		}

		if (this.state == 1) {
			if (mData.Length - offset < 1)
				return offset;

			b = mData[offset++];
			masked = ssT.IsBitSet(b, 7);
			payloadLength = b & 0x7f;
			this.state = 2;
		}

		if (this.state == 2) {
			if (payloadLength >= 126) {
				// A code of 126 means a 2-byte length follows and 127 an 8-byte one; values
				// decoding negative or above int.MaxValue throw sMu 4003, which keeps the later
				// int casts in range.
				int bytes = (payloadLength < 127) ? 2 : 8;

				if (mData.Length - offset < bytes) return offset;

				long extLength = ssT.w(mData, offset, bytes);
				if (extLength < 0 || extLength > int.MaxValue) {
					throw new sMu(4003, "Invalid data packet.");
				}

				payloadLength = extLength;
				offset += bytes;
			}

			if (masked) {
				this.state = 3;
			}
			else {
				this.state = 4;
			}
		}

		if (this.state == 3) {
			if (mData.Length - offset < 4) return offset;

			maskKey = saE.P(mData, offset, 4);
			offset += 4;
			this.state = 4;
		}

		if (this.state == 4) {
			if (mData.Length - offset < payloadLength) return offset;

			this.payloadData = saE.P(mData, offset, (int)payloadLength);
			offset += (int)payloadLength;

			if (masked) {
				//Unmask
				for (int i = 0; i < this.payloadData.Length; i++) {
					this.payloadData[i] ^= maskKey[i % 4];
				}
			}

			// A FIN frame or a continuation frame is complete here; a non-final frame with a
			// nonzero opcode moves on to collect continuations.
			if (this.fin || opcode == 0)
				this.state = 6;
			else
				this.state = 5;
		}

		if (this.state == 5) {
			/* Parse fragments */
			ssT frag = null;

			// A new child is started when there is none yet or the last one is complete; otherwise
			// the partly parsed last child continues.
			if (!(fragments.Count > 0)) {
				frag = new ssT();
				fragments.Add(frag);
			}
			else {
				frag = (ssT)fragments[fragments.Count - 1];
				if (frag.D()) {
					frag = new ssT();
					fragments.Add(frag);
				}
			}

			offset = frag.j(mData, offset);

			// The message completes only when a child finishes with FIN set; a finished non-FIN
			// child leaves state 5, so the next call starts another child.
			if (frag.D() && frag.fin) {
				this.state = 6;
			}
			else {
				return offset;
			}
		}

		return offset;
	}

	/// <summary>
	/// Maps a close status code to its text; codes without a case, such as 1004, give an empty
	/// string.
	/// </summary>
	public static string P(int t) {
		switch (t) {
			case 1000:
				return "Normal Closure";

			case 1001:
				return "Going Away";

			case 1002:
				return "Protocol Error";

			case 1003:
				return "Unsupported Data";

			case 1005:
				return "No Status Received";

			case 1006:
				return "Abnormal Closure";

			case 1007:
				return "Invalid Frame Payload Data";

			case 1008:
				return "Policy Violation";

			case 1009:
				return "Message Too Big";

			case 1010:
				return "Mandatory Extension Missing";

			case 1011:
				return "Internal Server Error";

			case 1015:
				return "TLS Handshake Error";

			default:
				break;
		}

		return "";
	}

	/* Static utility */
	public static ssT D(int o, int c, string d, bool m) {
		// Builds a close frame with opcode 8 whose payload is the status code written by E into 2
		// bytes followed by the description bytes from saE.bP; maxframelen -1 keeps it in one FIN
		// frame.
		saw buf = new saw();
		byte[] status = new byte[2];
		ipw240x.ssT.E(c, status, 0, status.Length);

		buf.c(status);
		buf.c(saE.bP(d));

		return new ssT(o, 8, m, buf.j(), 0, buf.B(), -1);
	}

	/* byte array and value math */
	public static void E(long N, byte[] data, int offset, int len) {
		saE.z(N, data, offset, len);
	}

	public static long w(byte[] data, int offset, int len) {
		return saE.sk(data, offset, len);
	}

	private static bool IsBitSet(byte v, int bit) {
		// Bit 7 is the highest bit of the byte, the one tested for FIN and MASK.
		bool result = !((v & (1 << bit)) == 0);
		return result;
	}

	public static bool j(byte[] mData, int offset, int end) {
		byte[] nonce = saE.bP(saE.sj(mData, offset, end));
		return saw.y(mData, offset, nonce, 0, end);
	}
}

}	//end namespace
