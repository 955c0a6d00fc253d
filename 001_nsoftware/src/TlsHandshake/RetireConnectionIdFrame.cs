/*
 * Represents a frame of type 25 holding one SequenceNumber. Read and Write handle it as a
 * variable-length integer after the type value, and Describe labels it PkNum.
 */
using System.Security.Cryptography;

namespace TlsHandshake {
	// Retire Connection ID Frame
	internal class RetireConnectionIdFrame : Frame {
		// Members.
		public long SequenceNumber;

		// Constructors
		public RetireConnectionIdFrame() {
			FrameType = 25;
		}

		public RetireConnectionIdFrame(long seqNum) {
			FrameType = 25;
			SequenceNumber = seqNum;
		}

		public override void Read(VarIntBuffer buf) {
			SequenceNumber = buf.ReadVarInt();
		}

		public override void Write(VarIntBuffer buf) {
			buf._1Ed(25);
			buf.WriteVarInt(SequenceNumber);
		}

		public override string Describe() {
			return "RETIRE_CONN_ID: (PkNum: " + SequenceNumber.ToString() + ")";
		}
	}
}
