/*
 * Reads incoming TLS records on the client side of a handshake: ReadRecord takes one raw record,
 * decrypts it once a security context is active, and sends it to a handler by content type.
 * DecryptAeadRecord undoes record protection, either by AEAD or by MAC plus padding checks, and
 * rebuilds a plain five-byte-header record. ParseServerExtensions walks the server's extension
 * list, storing ALPN and certificate-type results and sending a message for extensions it does not
 * accept. ProcessPayload cuts a buffer into fragments, and CheckProtocolVersion rejects legacy
 * hellos.
 */
using System;
using System.Threading.Tasks;

namespace Records {
	internal sealed partial class ClientHandshake : IRecordChannel {

		private async Task<int> ParseServerExtensions(ByteBuffer packet) {
			// The value read first is the total length of the extension block; the loop runs until
			// that many bytes of extensions have been counted.
			int extensionsLength = packet.l();
			int consumed = 0;

			while (consumed < extensionsLength)
			{
				int extensionType = packet.l() & 65535;
				int length = packet.l();
				// Each extension costs four header bytes plus its body. A body of 3 bytes adds 7
				// to consumed.
				consumed += 4 + length;

				switch (extensionType)
				{
					case 0:
						packet.O(length);
						break;
					case 1:
						packet.O(length);
						await SendExtensionMessage(47, "Unsupported extension: EXT_MAX_FRAGMENT_LENGTH");
						break;
					case 10:
						CertificateCollection groups = new CertificateCollection();
						// The groups are read into a collection only to check the size; a size
						// that differs from the extension length sends a message but does not stop
						// parsing.
						int groupsLength = ReadExtensionField(packet, 2, 2, groups);
						if (groupsLength != length)
						{
							await SendExtensionMessage(50, "Invalid EXT_SUPPORTED_GROUPS size.");
						}
						break;
					case 14:
						packet.O(length);
						await SendExtensionMessage(47, "Unsupported extension: EXT_USE_SRTP");
						break;
					case 15:
						packet.O(length);
						await SendExtensionMessage(47, "Unsupported extension: EXT_HEARTBEAT");
						break;
					case 16:
						// Skips the list's own length field, which is why position starts at 2.
						packet.l();
						int position = 2;
						AlpnProtocols = "";
						// Each entry is one length byte plus the name. For "h2" and "http/1.1",
						// position goes 2, 5, 14, and AlpnProtocols becomes "h2,http/1.1"; empty
						// names add nothing.
						while (position < length)
						{
							int nameLength = packet.V() & 255;
							if (nameLength > 0 && AlpnProtocols.Length > 0) AlpnProtocols = string.Concat(AlpnProtocols, ",");
							if (nameLength > 0) AlpnProtocols = string.Concat(AlpnProtocols, TextHelper.Ub(packet.kN(nameLength)));
							position += nameLength + 1;
						}
						break;
					case 19:
						packet.O(length);
						await SendExtensionMessage(47, "Unsupported extension: EXT_CLIENT_CERTIFICATE_TYPE");
						break;
					case 42:
						packet.O(length);
						await SendExtensionMessage(47, "Unsupported extension: EXT_EARLY_DATA");
						break;
					case 57:
						ServerCertificateType = packet.kN(length);
						break;
					default:
						packet.O(length);
						await SendExtensionMessage(47, string.Concat("Unsupported extension: ", extensionType.ToString()));
						break;
				}
			}

			// Set only after every extension is read, so it depends on the final
			// UseExtendedMasterSecret value.
			RecordVersion = UseExtendedMasterSecret ? 8 : 31;
			// The extra 2 counts the leading length field, so one 3-byte extension returns 9.
			return consumed + 2;
		}

		private async Task SendNewSessionTicket(bool sent) {
			// Nothing is built or sent unless the caller says the ticket should go out.
			if (!sent) return;

			ByteBuffer buffer = CreateTicketBuffer(4);
			HandshakeMessage ticket = new HandshakeMessage(true);
			RecordCipherContext context = new RecordCipherContext(772, ActiveSecurityContext.v.W.Ky(), ActiveSecurityContext.l);
			context.n = ServerNameIndication.y;
			// The serialized cipher context becomes the ticket payload.
			ticket.P = context.M();
			if (ServerNameIndication.y > 0)
			{
				ticket.Y(ServerNameIndication.y);
			}
			buffer.U(ticket.M());
			// The message is passed to SendHandshakeMessage before it is written out as content
			// type 22.
			SendHandshakeMessage(buffer);
			await q(22, biq.q, buffer);
			LogInfo("NewSessionTicket message sent");
		}

		private async Task ReadRecord(ByteBuffer record) {
			ByteBuffer packet = record;
			ByteBuffer header = new ByteBuffer();

			// In this mode the whole buffer goes to X unparsed, with no decryption or dispatch.
			if (RecordVersion == 20)
			{
				await X(packet.B(), 0, packet.X());
				return;
			}

			// The content type is peeked at offset 0 without moving the read position, so the
			// header can still be read in full later.
			byte contentType = packet.s(0);
			if (ActiveSecurityContext != null && ActiveSecurityContext.r())
			{
				// In multiplexed mode only type 23 records are decrypted; other types pass through
				// as they are.
				if (!IsMultiplexedRecords || contentType == 23)
				{
					// With compression on, the raw record bytes are kept in header before
					// decryption replaces packet.
					if (IsCompressionEnabled) header.U(record.g());
					packet = await ReadPendingMessage(packet);
				}
			}

			// The version falls back from the active context, to biq, to bp(). Normally it is
			// overwritten by the header read below.
			int version = ActiveSecurityContext != null ? ActiveSecurityContext.q : biq != null ? biq.q : bp();
			int length = 0;
			// Leftover plaintext from an earlier record is joined with this record's body (after
			// its 5-byte header) and handled as handshake data; it is then cleared so it is used
			// once only.
			if (PendingPlainText != null)
			{
				byte[] plain = ChainResultCodes.d(PendingPlainText, packet.Y(5));
				packet = new ByteBuffer(plain);
				contentType = 22;
				length = plain.Length;
				PendingPlainText = null;
			}
			else
			{
				contentType = packet.V();
				version = packet.l();
				length = packet.l();
			}

			if (IsCompressionEnabled) SendExtensionMessage(packet, header.X() > 0 ? header : null, false);

			switch (contentType)
			{
				case 22:
					await ReadPlainText(packet, length);
					break;
				case 21:
					await ProcessAlert(packet);
					break;
				case 20:
					// A ChangeCipherSpec is sent back only when N is false and biq.P is null. The
					// handshake is completed in either case.
					if (!N && biq.P == null)
					{
						await SendChangeCipherSpec("ChangeCipherSpec");
					}
					await CompleteHandshake();
					break;
				case 23:
					await SendApplicationData(packet, length);
					break;
				default:
					if (RecordVersion == 2)
					{
						await SendFinished(record);
						break;
					}
					// Unknown content types throw, unless RecordVersion is 2, in which case the
					// raw record goes to SendFinished.
					throw new TlsException(278, "SSL data packet with unknown Content Type");
			}
		}

		private async Task CheckProtocolVersion(ByteBuffer packet) {
			packet.A();
			packet.l();
			byte messageType = packet.V();

			// Every path ends in an exception. A message type other than 1 throws at once;
			// otherwise the version is recorded and an alert is sent first.
			if (messageType != 1)
			{
				throw new TlsException(278, "SSL 2.0 not supported");
			}

			biq = CreateRecordContext();
			biq.q = packet.l();
			await SendAlert(2, 40);
			throw new TlsException(278, "SSL 3.0 and SSL 2.0 are not supported");
		}

		private async Task<ByteBuffer> DecryptAeadRecord(ByteBuffer packet) {
			ByteBuffer result = new ByteBuffer();
			byte contentType = packet.V();
			short version = packet.l();
			int length = packet.l();

			// KV() chooses the AEAD path; the else branch handles MAC-then-decrypt ciphers.
			if (ActiveSecurityContext.v.W.KV())
			{
				ByteBuffer nonce = new ByteBuffer();
				ByteBuffer additionalData = new ByteBuffer();
				byte[] encrypted = EmptyArrays.a;
				byte[] tag = EmptyArrays.a;

				if (IsMultiplexedRecords)
				{
					// The body must be longer than the tag, because the inner content type byte
					// needs room.
					if (length <= ActiveSecurityContext.v.W.Kd())
					{
						await SendAlert(2, 50);
						throw new TlsException(286, "AEAD encrypted packet is too short.");
					}

					byte[] iv = ActiveSecurityContext.v.B();
					long sequence = ActiveSecurityContext.v.A();
					// In this mode the nonce comes from the IV and the read sequence number, and
					// the additional data is the record header exactly as received.
					nonce.U(ComputeAeadNonce(iv, sequence));
					encrypted = packet.kN(packet.W() - ActiveSecurityContext.v.W.Kd());
					tag = packet.kN(ActiveSecurityContext.v.W.Kd());
					additionalData.j(contentType);
					additionalData.kk(version);
					additionalData.kM(length);
				}
				else
				{
					// The body must hold the 8-byte explicit nonce plus the tag. For length 40
					// with a 16-byte tag, dataLength is 40 - 8 - 16 = 16.
					if (length < 8 + ActiveSecurityContext.v.W.Kd())
					{
						await SendAlert(2, 50);
						throw new TlsException(286, "AEAD encrypted packet is too short.");
					}

					long sequence = ActiveSecurityContext.v.A();
					byte[] explicitNonce = packet.kN(8);
					int dataLength = length - 8 - ActiveSecurityContext.v.W.Kd();
					// The nonce is the fixed part from W.B() followed by the 8 explicit bytes. The
					// additional data covers sequence, type, version and plaintext length.
					nonce.U(ActiveSecurityContext.v.W.B());
					nonce.U(explicitNonce);
					additionalData.kP(sequence);
					additionalData.j(contentType);
					additionalData.kk(version);
					additionalData.kM(dataLength);
					encrypted = packet.kN(dataLength);
					tag = packet.kN(ActiveSecurityContext.v.W.Kd());
				}

				Exception failure = null;
				try
				{
					// The nonce, additional data and tag are set before h decrypts. Any exception
					// is kept and reported after the try block, with an alert and a TlsException.
					ActiveSecurityContext.v.W.Y(nonce.g(), additionalData.g(), tag);
					if (IsDebugEnabled)
					{
						LogBytes("AEAD decrypt Nonce", nonce.g());
						LogBytes("AEAD decrypt additional_data", additionalData.g());
						LogBytes("AEAD decrypt tag", tag);
						LogBytes("AEAD encrypted data", encrypted);
					}

					byte[] plain = ActiveSecurityContext.v.W.h(encrypted);
					LogBytes("PlainText from Decrypted", plain);

					if (IsMultiplexedRecords)
					{
						int padding = 0;
						// Trailing zero bytes are padding; the last nonzero byte before them is
						// the real content type and is cut from the data.
						for (int i = plain.Length - 1; i >= 0; i--)
						{
							if (plain[i] != 0) break;
							padding++;
						}
						byte realContentType = plain[plain.Length - padding - 1];
						if (IsDebugEnabled) LogText(string.Concat("Data realContentType:", realContentType.ToString()));
						plain = TextHelper.M(plain, 0, plain.Length - padding - 1);
						result.j(realContentType);
					}
					else
					{
						result.j(contentType);
					}

					result.kk(version);
					LogBytes("AEAD decrypted plaintext", plain);
					result.kM(plain.Length);
					result.U(plain);
				}
				catch (Exception ex)
				{
					failure = ex;
				}

				if (failure != null)
				{
					if (IsDebugEnabled) LogText(string.Concat("AEAD decrypt failed. (", TlsException.K(failure), ")"));
					await SendAlert(2, 20);
					throw new TlsException(286, "AEAD decrypt failed.");
				}
			}
			else
			{
				result.j(contentType);
				result.kk(version);
				byte[] encrypted = packet.kN(length);
				LogBytes("Encrypted data", encrypted);
				byte[] decrypted = ActiveSecurityContext.v.W.h(encrypted);
				LogBytes("Decrypted data", decrypted);

				int decryptedLength = decrypted.Length;
				int padding = 0;
				int start = 0;

				if (!ActiveSecurityContext.v.W.Kc())
				{
					// The last byte gives the padding count. It must fit in what is left after the
					// MAC, the padding-length byte and any explicit IV.
					padding = decrypted[decryptedLength - 1] & 255;
					if (padding > decryptedLength - ActiveSecurityContext.v.W.U() - 1 - (ActiveSecurityContext.p() ? ActiveSecurityContext.v.W.F() : 0))
					{
						await SendAlert(2, 20);
						throw new TlsException(286, "Invalid padding found in encrypted packet");
					}
					if (ActiveSecurityContext.p())
					{
						// When p() is true, the data begins after an explicit IV of F() bytes, so
						// start skips it.
						start += ActiveSecurityContext.v.W.F();
					}
				}

				int macLength = ActiveSecurityContext.v.W.U();
				// With 64 decrypted bytes, a 20-byte MAC and padding 11, the data is 64 - 20 - 12
				// = 32 bytes.
				int dataLength = decryptedLength - macLength - (ActiveSecurityContext.v.W.Kc() ? 0 : padding + 1);
				long sequence = ActiveSecurityContext.v.A();
				byte[] mac = ComputeMac(ActiveSecurityContext.v, decrypted, start, dataLength - start, sequence, contentType);

				int mismatch = 0;
				// Padding bytes and MAC bytes are OR-ed into one mismatch value, so a single check
				// at the end rejects either fault.
				if (!ActiveSecurityContext.v.W.Kc() && ActiveSecurityContext.T())
				{
					for (int i = decryptedLength - 2; i >= decryptedLength - 1 - padding; i--)
					{
						mismatch |= decrypted[i] ^ (byte)padding;
					}
				}

				for (int i = 0; i < macLength; i++)
				{
					mismatch |= decrypted[dataLength + i] ^ mac[i];
				}
				if (mismatch != 0)
				{
					await SendAlert(2, 20);
					throw new TlsException(286, "Invalid MAC found in encrypted packet");
				}

				// The rebuilt record holds only the data between start and the MAC.
				result.kM(dataLength - start);
				result.s(decrypted, start, dataLength - start);
			}

			result.A();
			return result;
		}

		private async Task ProcessPayload(ByteBuffer packet) {
			int offset = 0;
			bool more = true;

			while (more)
			{
				// Fragments are read at a growing offset; a null or empty fragment ends the loop.
				ByteBuffer fragment = ReadFragment(packet, offset);
				if (fragment != null && fragment.X() != 0)
				{
					offset += fragment.X();
					await ProcessRecordFragment(fragment);
				}
				else
				{
					more = false;
				}
			}
		}
	}
}
