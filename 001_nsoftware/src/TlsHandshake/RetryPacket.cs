/*
 * Models a retry packet, which carries no packet number. Writing emits the long header, then the
 * token, then the integrity tag. Parsing reads the header and treats the final 16 bytes as the
 * integrity tag and every byte between the header and the tag as the token. Both paths record the
 * encoded length.
 */
using System;
using System.Text;
using System.Threading.Tasks;


namespace TlsHandshake {
	


    // 19.2 Retry Packet Format
	//  1                   2                   3
	//  0 1 2 3 4 5 6 7 8 9 0 1 2 3 4 5 6 7 8 9 0 1
	// +-+-+-+-+-+-+-+-+-+-+-+-+-+-+-+-+-+-+-+-+-+-+
	// |1|1|T T|0 0 0 0|       Version -> Retry Token
	// +-+-+-+-+-+-+-+-+-+-+-+-+-+-+-+-+-+-+-+-+-+-+
	//
	// 12.3. Packet Numbers
	// Version Negotiation, Retry, and Stateless Reset packets do not include a Packet Number.
	internal class RetryPacket : LongHeaderPacket  {
		
		byte[] originalDestinationId = LicenseChecker.Empty;
		byte[] token = LicenseChecker.Empty;
		byte[] integrityTag = LicenseChecker.Empty;
		
		public RetryPacket(long version) :base() {
			// Header flags are 192 when the version equals this constant and 240 for any other
			// version.
			this.HeaderFlags = (version == 1798521807L) ? 192 : 240;
			this.SetVersion(version);
		}


		public byte[] GetOriginalDestinationId() {
			return this.originalDestinationId;
		}

		public byte[] GetToken() {
			return this.token;
		}

        public void SetToken(byte[] value) {
            this.token = value;
        }

        public byte[] GetIntegrityTag() {
            return this.integrityTag;
        }

        public void SetIntegrityTag(byte[] value) {
            this.integrityTag = value;
        }

		public override void WriteContent(VarIntBuffer buffer, TlsConnection process) {
			
			base.WriteHeader(buffer);
			// Token and tag are written raw, with no length prefix, so a parser can only separate
			// them by the tag's fixed 16-byte size.
			buffer.WriteBytes(this.token);
			buffer.WriteBytes(this.integrityTag);

			this.EncodedLength = buffer.GetPosition();
		}


		public override async Task ParseContentAsync(VarIntBuffer buffer, TlsConnection process) {
			int bytesRead = buffer.GetPosition();
			this.ParseHeader(buffer);
			
			// Everything except the last 16 bytes becomes the token; for example, 56 remaining
			// bytes give a 40-byte token and a 16-byte tag.
			this.token = buffer.ReadBytes(buffer.GetRemaining() - 16);
			// The slice covers every byte from the packet start through the end of the token, not
			// just an ID field.
			this.originalDestinationId = buffer.Slice(bytesRead, (buffer.GetPosition() - bytesRead));
			this.integrityTag = buffer.ReadRemaining();

			this.EncodedLength = (buffer.GetPosition() - bytesRead);
		}


		public override String Describe() {
			StringBuilder b = new StringBuilder();
			b.Append("[RETRY      ] ");
			this.AppendHeader(b);
			// Only the header and the token are shown; the integrity tag is left out.
			b.Append(", Token(" + Codec.ToHex(this.token) + ")" );
			return b.ToString();
		}


	}
	

}
