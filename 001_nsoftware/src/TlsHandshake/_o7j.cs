/*
 * Builds and reads three kinds of QUIC packet, each paired with its own keys from the TLS
 * connection. Handshake packets are encrypted with the client handshake secret. They are decrypted
 * with the server handshake secret, which is derived only after the header is parsed. 0-RTT
 * packets write with the initial keys and parse with the local initial keys. App-data packets use
 * a short header carrying a key phase bit. On parse they choose the current, previous or freshly
 * rotated server traffic keys. Every path records EncodedLength as the bytes consumed from the
 * packet's start position.
 */
using System;
using System.Text;
using System.Threading.Tasks;
using Common;

namespace TlsHandshake {
	
	internal class HandshakePacket : LongHeaderPacket {
		
		public HandshakePacket(long version) :base() {
 			// Header flags are 240 for this version constant and 224 for any other version.
 			this.HeaderFlags = (version == 1798521807L) ? 240 : 224;
			this.SetVersion(version);
		}


		public override int GetTokenLength() {
			return 1;
		}


		public override void WriteContent(VarIntBuffer buffer, TlsConnection process) {
			
			// The start position is captured so the payload helper and EncodedLength both measure
			// from the packet's first byte.
			int bytesRead = buffer.GetPosition();
			
			base.WriteHeader(buffer);
			this.WriteLengthPrefixedPayload(buffer, bytesRead, process.GetClientHandshakeSecret());
 
			this.EncodedLength = (buffer.GetPosition() - bytesRead);
			
		}


		public override async Task ParseContentAsync(VarIntBuffer buffer, TlsConnection process) {
			
			int bytesRead = buffer.GetPosition();
			this.ParseHeader(buffer);
			// Handshake keys must exist before the payload can be decrypted, so they are derived
			// here. Any failure is rethrown as a MailException with a descriptive prefix.
			try {
				process.DeriveHandshakeSecrets();
			}
			catch (Exception e) {
				throw new MailException("Failed to compute handshake keys: " + MailException.GetMessage(e));
			}
			this.ParsePayload(buffer, bytesRead, process.GetServerHandshakeSecret());
 
			this.EncodedLength = (buffer.GetPosition() - bytesRead);
		}


		public override String Describe() {
			StringBuilder b = new StringBuilder();
			b.Append("[HANDSHAKE  ] ");
			this.AppendHeader(b);
			b.Append(", PkNum(" + this.PacketNumber.ToString() + ")" );
			this.AppendFrames(b);
			return b.ToString();
		}




	}
	

	
	internal class ZeroRttPacket : LongHeaderPacket {
		
		public ZeroRttPacket(long version) :base() {
			// Header flags are 224 for this version constant and 208 otherwise.
			this.HeaderFlags = (version == 1798521807L) ? 224 : 208;
			this.SetVersion(version);
		}


		public override int GetTokenLength() {
			return 2;
		}


		public override void WriteContent(VarIntBuffer buffer, TlsConnection process) {
			
			int bytesRead = buffer.GetPosition();
			
			base.WriteHeader(buffer);
			this.WriteLengthPrefixedPayload(buffer, bytesRead, process.GetInitialKeys());
 
			this.EncodedLength = (buffer.GetPosition() - bytesRead);
			
		}


		public override async Task ParseContentAsync(VarIntBuffer buffer, TlsConnection process) {
			
			int bytesRead = buffer.GetPosition();
			this.ParseHeader(buffer);
			// Parsing uses the local initial keys, while writing uses GetInitialKeys.
			this.ParsePayload(buffer, bytesRead, process.GetLocalInitialKeys());
 
			this.EncodedLength = (buffer.GetPosition() - bytesRead);
		}


		public override String Describe() {
			StringBuilder b = new StringBuilder();
			b.Append("[0-RTT      ] ");
			this.AppendHeader(b);
			b.Append(", PkNum(" + this.PacketNumber.ToString() + ")" );
			this.AppendFrames(b);
			return b.ToString();
		}

	}
	

	internal class AppDataPacket : QuicPacket {
		
		protected internal byte[] DestinationId = LicenseChecker.Empty;
		
		public AppDataPacket():base() {
			// The base flags value is 64, and the key phase is ORed in on write.
			this.HeaderFlags = 64;
		}


		public override int GetTokenLength() {
			return 2;
		}


		public byte[] GetDestinationId() {
			return this.DestinationId;
		}

		public void SetDestinationId(byte[] value) {
			this.DestinationId = value;
		}


		public override void WriteContent(VarIntBuffer buffer, TlsConnection process) {
			int bytesRead = buffer.GetPosition();
			
			/*
				1-RTT Packet {
				  Header Form (1) = 0,
				  Fixed Bit (1) = 1,
				  Spin Bit (1),
				  Reserved Bits (2),
				  Key Phase (1),
				  Packet Number Length (2),
				  Destination Connection ID (0..160),
				  Packet Number (8..32),
				  Packet Payload (8..),
				}
			*/
			

			this.HeaderFlags |= (process.GetKeyPhase() << 2);
			// The key phase is shifted into the bit with value 4, so phase 1 turns 64 into 68.
			buffer.WriteByte(this.HeaderFlags);
			// The destination ID is written with no length byte. Parsing reads exactly 8 bytes, so
			// only an 8-byte ID round-trips.
			buffer.WriteBytes(this.DestinationId);


			try {
				// On write, derivation failures are caught and ignored, whereas the parse path
				// turns them into a MailException.
				process.DeriveTrafficSecrets();
			}
			catch (Exception) {
			}


			this.WriteEncryptedPayload(buffer, bytesRead, process.GetClientTrafficSecret());
 
			this.EncodedLength = (buffer.GetPosition() - bytesRead);
			
		}


		public override async Task ParseContentAsync(VarIntBuffer buffer, TlsConnection process) {
			
			int bytesRead = buffer.GetPosition();
			
			// Masking with 255 keeps the flags in the range 0–255.
			this.HeaderFlags = buffer.ReadByte() & 255;
			this.DestinationId = buffer.ReadBytes(8);


			try {
				process.DeriveTrafficSecrets();
			}
			catch (Exception e) {
				throw new MailException("Failed to compute app keys: " + MailException.GetMessage(e));
			}


			PacketProtector pnState = process.GetServerTrafficSecret();
			// This count of remaining bytes is taken before the packet number is read and is later
			// passed to DecryptPayload.
			int pnOffset = buffer.GetRemaining();
			try {
				// The packet number is read with the current server traffic secret, because key
				// selection below depends on that number.
				this.ParsePacketNumber(buffer, bytesRead, pnState);

				// while a key update is in progress, end it once its deadline has passed;
				// before that, packets numbered below the update still use the previous keys
				if (process.IsKeyUpdating()) {
					if (Clock.GetTime() >= process.GetKeyUpdateDeadline()) {
						await process.EndKeyUpdateAsync().ConfigureAwait(false);
					}
					else if (this.PacketNumber < process.GetKeyUpdatePacketNumber()) {
						pnState = process.GetPreviousKeys();
					}
				}
				else {
					
					// a changed key phase bit starts a key update initiated by the peer
					if (((this.HeaderFlags & 4) >> 2) != process.GetKeyPhase()) {
						 // Rotation replaces the server traffic secret, so it is fetched again
						 // afterwards. For example, with a local phase of 0 and flags 68, (68 & 4)
						 // >> 2 = 1, which differs from 0 and starts the update.
						 process.RotateTrafficSecrets();
						 await process.StartKeyUpdateAsync(this.PacketNumber, ((this.HeaderFlags & 4) >> 2)).ConfigureAwait(false);
						 pnState = process.GetServerTrafficSecret();
					}

				}

				// Decryption uses whichever keys the branches above selected.
				this.DecryptPayload(buffer, bytesRead, pnOffset, pnState);
			} catch (Exception e) {
				// Any failure in packet-number parsing, key handling or decryption is wrapped in a
				// MailException.
				throw new MailException(e);
			}

			this.EncodedLength = (buffer.GetPosition() - bytesRead);
		}


		public override String Describe() {
			StringBuilder b = new StringBuilder();
			b.Append("[APP        ] ");
			b.Append("PkNum(" + this.PacketNumber.ToString() + ") ");
			// The key phase bit is shown as 0 or 1, taken from the bit with value 4 in the header
			// flags.
			b.Append("KeyPhaseBit(" + ((this.HeaderFlags & 4) >> 2).ToString() + ")");
			this.AppendFrames(b);
			return b.ToString();
		}


	}

}
