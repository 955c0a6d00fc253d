/*
 * Models one WebSocket frame, or one message in the stream format selected by frameType 0, and
 * converts between that model and bytes. The seven-argument constructor builds an outgoing message
 * by splitting its payload into a first frame plus continuation frames held in fragments, and
 * Serialize writes the bytes of one frame. ParseFrame reads incoming bytes incrementally. The
 * state field records how far parsing got, so a call that runs out of bytes returns the index to
 * resume from and a later call continues from there. A non-final frame collects its continuation
 * frames as nested fragments, and GetFullPayload joins them in order.
 */
using System;
using FtpClient;

namespace FtpClient {
	/* WebSocket Frame Structure. */
	internal sealed class WebSocketFrame2 : CloneableRecord {

		/// <summary>
		/// Parse progress: 0 is the first header byte, 1 the mask and length byte, 2 the extended
		/// length, 3 the mask key, 4 the payload, 5 collecting continuation fragments, and 6 done.
		/// </summary>
		private int state = 0;
		private bool isFinal = false;
		private bool rsv1 = false;
		private bool rsv2 = false;
		private bool rsv3 = false;
		private int opcode = 0;
		private bool isMasked = false;
		private long payloadLength = 0;
		private byte[] maskKey = Constants.j;
		private byte[] payload = Constants.j;
		private ObjectList fragments = new ObjectList();
		/// <summary>
		/// A value of 0 selects the stream format; any other value selects the WebSocket format.
		/// </summary>
		private int frameType = 13; // Frame type

		public WebSocketFrame2() {}
		public WebSocketFrame2(int tmpFT, int tmpOC, bool tmpIM, byte[] tmpBU, int tmpOff, int tmpLen, int tmpBS) {
			frameType = tmpFT;
			opcode = tmpOC;
			// Stream messages are never split or masked; the whole range becomes the payload.
			if (frameType == 0) {
				payload = ByteSlicer.q(tmpBU, tmpOff, tmpLen);
			} else {
				// A split size of zero or less keeps the whole range in one frame. Example: tmpLen
				// 10, tmpBS 4 and opcode 1 give this frame 4 bytes with isFinal false, then
				// continuation fragments of 4 and 2 bytes, the last marked final.
				int tmpFS = (tmpBS > 0 ? Math.Min(tmpLen, tmpBS) : tmpLen);
				payload = ByteSlicer.q(tmpBU, tmpOff, tmpFS);
				payloadLength = tmpFS;
				tmpOff += tmpFS;
				tmpLen -= tmpFS;
				isMasked = tmpIM;
				if (isMasked) {
					// Each frame gets its own four-byte mask key from HashFactory.Jm, and that
					// includes every fragment built below.
					maskKey = HashFactory.Jm(4);
				}
				// Only a frame with a non-zero opcode creates fragments. The fragments are built
				// with opcode 0 and exactly their own slice, so they never nest further.
				if (opcode != 0) {
					isFinal = (tmpLen <= 0);
					WebSocketFrame2 tmpFF = null;
					while (tmpLen > 0) {
						tmpFS = (tmpBS > 0 ? Math.Min(tmpLen, tmpBS) : tmpLen);
						tmpFF = new WebSocketFrame2(frameType, 0, isMasked, tmpBU, tmpOff, tmpFS, tmpBS);
						fragments.Add(tmpFF);
						tmpOff += tmpFS;
						tmpLen -= tmpFS;
					}
					if (tmpFF != null) {
						tmpFF.isFinal = true;
					}
				}
			}
		}
		
		/// <summary>
		/// Returns the frame to its unparsed state so it can parse another frame; frameType is
		/// kept.
		/// </summary>
		public void Reset() {
			state = 0;
			isFinal = false;
			rsv1 = false;
			rsv2 = false;
			rsv3 = false;
			opcode = 0;
			isMasked = false;
			payloadLength = 0;
			maskKey = Constants.j;
			payload = Constants.j;
			fragments.Clear();
		}
		
		public void ClearPayload() {
			payload = Constants.j;
			// Only the last fragment is cleared, recursively, which is the one that HasData and
			// GetLastPayload inspect.
			if (GetFragmentCount() > 0) {
				GetFragment(GetFragmentCount() - 1).ClearPayload();
			}
		}

		public void SetFinal(bool tmpF) {
			// For a fragmented message the FIN flag is carried by the last fragment, so that
			// fragment's flag is set instead of this frame's.
			if (fragments.Count > 0) {
				((WebSocketFrame2)fragments[fragments.Count - 1]).isFinal = tmpF;
			} else {
				isFinal = tmpF;
			}
		}

		public bool HasData() {
			if (IsFinished()) {
				return true;
			} else {
				// While fragments are still being collected, data is reported as soon as this
				// frame's own payload is non-empty or the newest fragment has data. A partly
				// received message therefore reports data before its final fragment arrives.
				if (state == 5) {
					if (payload != null && payload.Length > 0) {
						return true;
					} else if (GetFragmentCount() > 0) {
						return GetFragment(GetFragmentCount() - 1).HasData();
					}
				}
				return false;
			}
		}

		public bool IsFinished() {
			return (state == 6);
		}

		public bool IsCompressed() {
			return rsv1;
		}

		public void SetCompressed(bool tmpV) {
			rsv1 = tmpV;
		}

		public int GetOpcode() {
			return opcode;
		}

		public int GetFragmentCount() {
			return fragments.Count;
		}

		public WebSocketFrame2 GetFragment(int tmpIdx) {
			return (WebSocketFrame2)fragments[tmpIdx];
		}

		public void SetVersion(int tmpFT) {
			frameType = tmpFT;
		}

		/* Return the Full Payload, concatenating all nested WebSocket Frame instances. */
		public byte[] GetFullPayload() {
			// This frame's own payload comes first, then each fragment's full payload in the order
			// the fragments were added.
			ByteBuffer tmpF = new ByteBuffer();
			tmpF.C(payload);
			for (int i = 0; i < fragments.Count; i++) {
				tmpF.C(((WebSocketFrame2)fragments[i]).GetFullPayload());
			}
			return tmpF.T();
		}

		/// <summary>
		/// Unlike GetFullPayload, only the newest fragment is appended after this frame's own
		/// payload.
		/// </summary>
		public byte[] GetLastPayload() {
			ByteBuffer tmpF = new ByteBuffer();
			tmpF.C(payload);
			if (GetFragmentCount() > 0) {
				tmpF.C(GetFragment(GetFragmentCount() - 1).GetFullPayload());
			}
			return tmpF.T();
		}

		private byte[] SerializeStream() {
			// In the stream format a close is the two bytes 255, 0, and any other message is
			// written as 0, then the payload, then 255.
			if (opcode == 8) {
				return new byte[] { 255, 0 };
			} else {
				ByteBuffer tmpF = new ByteBuffer();
				tmpF.w(0);
				tmpF.C(payload);
				tmpF.w(255);
				return tmpF.T();
			}
		}

		public byte[] Serialize() {
			if (frameType == 0) { // Stream
				return SerializeStream();
			} else { // WebSocket
				ByteBuffer tmpF = new ByteBuffer();
				byte tmpB = 0;
				// In the first header byte, FIN is 128 and RSV1 to RSV3 are 64, 32 and 16; the low
				// four bits carry the opcode.
				if (isFinal) {
					tmpB |= 128;
				}
				if (rsv1) {
					tmpB |= 64;
				}
				if (rsv2) {
					tmpB |= 32;
				}
				if (rsv3) {
					tmpB |= 16;
				}
				tmpB |= (byte)(opcode & 15);
				tmpF.w(tmpB);
				tmpB = 0;
				byte[] tmpOL = null;
				if (isMasked) {
					tmpB |= 128;
				}
				// Lengths up to 125 fit in the second byte. Lengths from 126 to 65535 use marker
				// 126 plus two length bytes, and larger ones use marker 127 plus eight. Example: a
				// payloadLength of 300 writes 126 and then 300 in two bytes.
				if (payloadLength > 65535) {
					tmpB |= 127;
					tmpOL = new byte[8];
					WriteInt64(payloadLength, tmpOL, 0, 8);
				} else if (payloadLength >= 126) {
					tmpB |= 126;
					tmpOL = new byte[2];
					WriteInt64(payloadLength, tmpOL, 0, 2);
				} else {
					tmpB |= (byte)(payloadLength & 0x7F);
				}
				tmpF.w(tmpB);
				if (tmpOL != null) {
					tmpF.C(tmpOL);
				}
				// The mask key is written before the payload. The payload array itself is XORed in
				// place, byte i with key byte i mod 4.
				if (isMasked) {
					tmpF.C(maskKey);
					for (int i = 0; i < payload.Length; i++) {
						payload[i] = (byte)(payload[i] ^ maskKey[i % 4]);
					}
				}
				// Only this frame's own payload is written; fragments are not included.
				tmpF.C(payload);
				return tmpF.T();
			}
		}

		/// <summary>
		/// Parses the stream format using the same resumable state values as ParseFrame.
		/// </summary>
		private int ParseStreamFrame(byte[] tmpBU, int tmpIdx) {
			byte tmpB;
			if (state == 0) {
				if (tmpBU.Length - tmpIdx < 1) {
					return tmpIdx;
				} else {
					tmpB = tmpBU[tmpIdx++];
					// A leading 0 starts a message that ends at the next 255. A leading 255 starts
					// a length-prefixed message, or a close when the length byte is 0.
					isFinal = !IsBitSet(tmpB, 7); // EOF
					if ((isFinal && tmpB != 0) || (!isFinal && tmpB != 255)) {
						// EOF must be 0, other packets must be 255
						throw new EngineException(4003, "Invalid data packet.");
					}
					opcode = 1; // Opcode for Text
					isMasked = false;
					state = (isFinal ? 4 /*Payload*/: 2 /*Length*/);
				}
			}
			if (state == 2) {
				// Length
				if (tmpBU.Length - tmpIdx < 1) {
					return tmpIdx;
				} else {
					tmpB = tmpBU[tmpIdx++];
					payloadLength = 0;
					// A zero length byte after 255 is the close frame, which has no payload.
					if (tmpB == 0) {
						opcode = 8; // Close
						state = 6; // Done
						return tmpIdx;
					}
					if (tmpB != 0) {
						int tmpI = tmpIdx;
						// Length bytes are base 128, and a set high bit means another byte
						// follows. Example: 0x81 0x05 gives 1*128 + 5 = 133.
						do {
							payloadLength *= 128;
							payloadLength += tmpB & 0x7F;
							if (payloadLength > int.MaxValue) {
								throw new EngineException(4003, "Invalid data packet.");
							}
							if (!IsBitSet(tmpB, 7)) {
								break;
							}
							if (tmpI < tmpBU.Length) {
								tmpB = tmpBU[tmpI++];
							} else {
								// When the bytes run out mid-length, state stays 2 and the
								// returned index points back at the first length byte, so the
								// whole length is read again on the next call.
								return tmpIdx - 1;
							}
						} while (true);
						tmpIdx = tmpI;
					}
					state = 4; // Payload
				}
			}
			if (state == 4) {
				// Payload
				if (payloadLength > 0) {
					// Use length to read payload
					if (tmpBU.Length - tmpIdx < payloadLength) {
						return tmpIdx;
					} else {
						payload = ByteSlicer.q(tmpBU, tmpIdx, (int)payloadLength);
						tmpIdx += (int)payloadLength;
						state = 6; // Done
					}
				} else {
					// Read until next 255 (which signifies MessageEnd) 
					ByteBuffer tmpF = new ByteBuffer();
					tmpF.C(payload);
					for (; tmpIdx < tmpBU.Length && state == 4; tmpIdx++) {
						if ((tmpBU[tmpIdx] & 0xFF) != 255) {
							tmpF.w(tmpBU[tmpIdx]);
						} else {
							state = 6; // Done
						}
					}
					payload = tmpF.T();
					payloadLength = (state == 6 ? tmpF.o() : 0);
				}
			}
			return tmpIdx;
		}

		/* Returns the InputBuffer index from which to start reading next iteration. Throws trappable error. */
		public int ParseFrame(byte[] tmpBU, int tmpIdx) {
			// A null or empty buffer returns 0 and leaves state unchanged.
			if (tmpBU == null || tmpBU.Length == 0) {
				return 0;
			} else if (frameType == 0) {
				// Stream
				return ParseStreamFrame(tmpBU, tmpIdx);
			} else {
				// WebSocket
				byte tmpB;
				if (state == 0) {
					// Opcode
					if (tmpBU.Length - tmpIdx < 1) {
						return tmpIdx;
					}
					tmpB = tmpBU[tmpIdx++];
					isFinal = IsBitSet(tmpB, 7);
					rsv1 = IsBitSet(tmpB, 6);
					rsv2 = IsBitSet(tmpB, 5);
					rsv3 = IsBitSet(tmpB, 4);
					opcode = tmpB & 0xF;
					state = 1;
				}
				if (state == 1) {
					// Mask, Length
					if (tmpBU.Length - tmpIdx < 1) {
						return tmpIdx;
					}
					tmpB = tmpBU[tmpIdx++];
					isMasked = IsBitSet(tmpB, 7);
					payloadLength = tmpB & 0x7F;
					state = 2;
				}
				if (state == 2) {
					// Length - maybe
					if (payloadLength >= 126) {
						// Need to read more length bytes first
						int tmpOL = (payloadLength >= 127 ? 8 : 2);
						if (tmpBU.Length - tmpIdx < tmpOL) {
							return tmpIdx;
						}
						payloadLength = ReadBigEndian(tmpBU, tmpIdx, tmpOL);
						if (payloadLength < 0 || payloadLength > int.MaxValue) {
							throw new EngineException(4003, "Invalid data packet.");
						}
						tmpIdx += tmpOL;
					}
					if (isMasked) {
						state = 3; // Need Mask
					} else {
						state = 4; // Next is payload
					}
				}
				if (state == 3) {
					// Mask
					if (tmpBU.Length - tmpIdx < 4) {
						return tmpIdx;
					}
					maskKey = ByteSlicer.q(tmpBU, tmpIdx, 4);
					tmpIdx += 4;
					state = 4; // Next is payload
				}
				if (state == 4) {
					// Payload
					if (tmpBU.Length - tmpIdx < payloadLength) {
						// Need to read more payload bytes first
						return tmpIdx;
					}
					payload = ByteSlicer.q(tmpBU, tmpIdx, (int)payloadLength);
					tmpIdx += (int)payloadLength;
					if (isMasked) {
						for (int i = 0; i < payload.Length; i++) {
							payload[i] = (byte)(payload[i] ^ maskKey[i % 4]);
						}
					}
					// A continuation frame (opcode 0) is complete on its own even without FIN,
					// because the parent frame decides when the message ends. A non-final data
					// frame moves on to collect fragments.
					if (isFinal || opcode == 0) {
						state = 6;
					} else {
						state = 5; // Continue
					}
				}
				if (state == 5) {
					WebSocketFrame2 tmpF = null;
					// Parsing continues in the newest fragment until that fragment finishes; a new
					// fragment is started only after the previous one is done.
					if (fragments.Count > 0) {
						tmpF = (WebSocketFrame2)fragments[fragments.Count - 1];
						if (tmpF.IsFinished()) {
							tmpF = new WebSocketFrame2();
							fragments.Add(tmpF);
						}
					} else {
						tmpF = new WebSocketFrame2();
						fragments.Add(tmpF);
					}
					tmpIdx = tmpF.ParseFrame(tmpBU, tmpIdx);
					// The message ends only when a finished fragment carries FIN. Otherwise the
					// index is returned and the next call resumes inside the same fragment.
					if (tmpF.IsFinished() && tmpF.isFinal) { // Done
						state = 6;
					} else {
						return tmpIdx;
					}
				}
				return tmpIdx;
			}
		}

		/// <summary>
		/// Codes not listed here, including -1, return an empty string.
		/// </summary>
		public static string GetCloseReason(int tmpSC) {
			switch (tmpSC) {
				case 1000: return "Normal Closure";
				case 1001: return "Going Away";
				case 1002: return "Protocol Error";
				case 1003: return "Unsupported Data";
				case 1005: return "No Status Received";
				case 1006: return "Abnormal Closure";
				case 1007: return "Invalid Frame Payload Data";
				case 1008: return "Policy Violation";
				case 1009: return "Message Too Big";
				case 1010: return "Mandatory Extension Missing";
				case 1011: return "Internal Server Error";
				case 1015: return "TLS Handshake Error";
			}
			return "";
		}

		/* Create a Close frame */
		public static WebSocketFrame2 CreateCloseFrame(int tmpFT, int tmpSC, string tmpSD, bool tmpIM) {
			// The close payload is the status code in two bytes followed by the description bytes.
			// A split size of -1 keeps it in a single frame.
			ByteBuffer tmpF = new ByteBuffer();
			byte[] tmpSN = new byte[2];
			WriteInt64(tmpSC, tmpSN, 0, tmpSN.Length);
			tmpF.C(tmpSN);
			tmpF.C(ByteSlicer.cg(tmpSD));
			return new WebSocketFrame2(tmpFT, 8, tmpIM, tmpF.T(), 0, tmpF.o(), -1);
		}

		// Utilities
		public static void WriteInt64(long tmpI, byte[] tmpBU, int tmpIdx, int tmpO) {
			ByteSlicer.j(tmpI, tmpBU, tmpIdx, tmpO);
		}

		public static long ReadBigEndian(byte[] tmpBU, int tmpIdx, int tmpLen) {
			return ByteSlicer.cq(tmpBU, tmpIdx, tmpLen);
		}

		private static bool IsBitSet(byte tmpB, int tmpI) {
			// Bit 0 is the least significant, so IsBitSet(b, 7) tests the 128 bit.
			return ((tmpB & (1 << tmpI)) != 0);
		}

		public static bool VerifyAcceptKey(byte[] tmpK, int tmpO, int tmpC) {
			byte[] tmpSH = ByteSlicer.cg(ByteSlicer.cc(tmpK, tmpO, tmpC));
			return (ByteBuffer.u(tmpK, tmpO, tmpSH, 0, tmpC));
		}
	}
}
