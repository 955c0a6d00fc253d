/*
 * Represents a frame of type 27 carrying Data. Read takes exactly 8 via buf._dLf(8), Write emits
 * the type and then Data as given, and Describe shows Data in hex.
 */
using System;
using System.Security.Cryptography;

namespace TlsHandshake {
	// Path Response Frame
	internal class PathResponseFrame : Frame {
		// Members.
		public byte[] Data;

		// Constructors
		public PathResponseFrame() {
			FrameType = 27;
		}

		public PathResponseFrame(byte[] data) {
			FrameType = 27;
			Data = data;
		}

		public override void Read(VarIntBuffer buf) {
			Data = buf._dLf(8);
		}

		public override void Write(VarIntBuffer buf) {
			buf._1Ed(27);
			buf._IhC(Data);
		}

		public override String Describe() {
			return "PATH_RESPONSE: (Data: " + Codec.ToHex(Data) + ")";
		}
	}
}
