/*
 * Represents a frame of type 26 carrying Data. Read takes exactly 8 via buf._dLf(8), Write emits
 * the type and then Data as given, and Describe shows Data in hex.
 */
using System;
using System.Security.Cryptography;

namespace TlsHandshake {
	// Path Challenge Frame
	internal class PathChallengeFrame : Frame {
		// Members.
		public byte[] Data;

		// Constructors
		public PathChallengeFrame() {
			FrameType = 26;
		}

		public PathChallengeFrame(byte[] data) {
			FrameType = 26;
			Data = data;
		}

		public override void Read(VarIntBuffer buf) {
			Data = buf._dLf(8);
		}

		public override void Write(VarIntBuffer buf) {
			buf._1Ed(26);
			buf._IhC(Data);
		}

		public override String Describe() {
			return "PATH_CHALLENGE: (Data: " + Codec.ToHex(Data) + ")";
		}
	}
}
