/*
 * Represents a frame of type 30 with no fields. Write passes only the value 30 to buf._1Ed, and
 * Describe returns a fixed label.
 */
using System;
using System.Security.Cryptography;

namespace TlsHandshake {
	// Handshake Done Frame
	internal class HandshakeDoneFrame : Frame {
		// Constructors
		public HandshakeDoneFrame() {
			FrameType = 30;
		}

		public override void Write(VarIntBuffer buf) {
			buf._1Ed(30);
		}

		public override String Describe() {
			return "HANDSHAKE_DONE: ";
		}
	}
}
