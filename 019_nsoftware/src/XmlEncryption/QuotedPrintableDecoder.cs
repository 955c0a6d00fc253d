/*
 * Decodes quoted-printable bytes in pieces. Each Decode call joins the previous call's leftover
 * bytes with the new input, turns equals-sign hex escapes into single bytes and drops soft line
 * breaks. An escape cut off at the end of the input is kept for the next call.
 */
using ipworksencrypt_secureblackbox.System;  

namespace XmlEncryption {
	internal sealed class QuotedPrintableDecoder {
		internal byte[] PendingBytes = new byte[0];
		public QuotedPrintableDecoder() {
		}
		public byte[] Decode(byte[] data, int offset, int count) {
			byte[] single = new byte[1];
			byte[] input = new byte[PendingBytes.Length + count];
			System.Array.Copy(PendingBytes, 0, input, 0, PendingBytes.Length);
			System.Array.Copy(data, offset, input, PendingBytes.Length, count);
			ByteBuffer4 output = new ByteBuffer4();
			int current;
			int i = 0;
			byte[] hex = new byte[2];
			while (i < input.Length) {
				int next = i;
				current = input[next++];
				if (current == 61) {
					if (!(next < input.Length)) {
						break;
					}

					int first = input[next++];
					if (first == 61) {
						// A second '=' must be followed by CR LF, and the byte after them then
						// serves as the first hex digit.
						if (!(next + 2 < input.Length)) {
							break;
						}

						if (input[next++] == 13 && input[next++] == 10) {
							first = input[next++];
						}
						else {
							throw new ArchiveException(1, "Protocol error.");
						}

					}

					hex[0] = (byte) first;
					if (!(next < input.Length)) {
						break;
					}

					hex[1] = input[next++];
					// An equals sign followed by CR LF is a soft line break and produces no
					// output.
					if (hex[0] == 13 && hex[1] == 10) {
						i = next;
						continue;
					}

					bool isHex = (hex[0] >= 48 && hex[0] <= 57 || hex[0] >= 65 && hex[0] <= 70 || hex[0] >= 97 && hex[0] <= 102) && (hex[1] >= 48 && hex[1] <= 57 || hex[1] >= 65 && hex[1] <= 70 || hex[1] >= 97 && hex[1] <= 102);
					if (isHex) {
						// Digits map by ASCII range, subtracting 48, 55 or 87; for example "=4a"
						// gives 4 << 4 = 64 plus 10, so the byte 74.
						int value = (byte) (hex[0] - (hex[0] > 96 ? 87 : hex[0] > 64 ? 55 : 48) << 4 & 240);
						value |= (byte) (hex[1] - (hex[1] > 96 ? 87 : hex[1] > 64 ? 55 : 48) & 15);
						single[0] = (byte) (value & 255);
						output.f(single, 0, 1);
					}
					else {
						throw new ArchiveException(1, "Protocol error.");
					}

				}
				else {
					output.r(current);
				}

				i = next;
			}

			// i still points at the '=' of any incomplete escape, so those bytes are carried into
			// PendingBytes rather than lost.
			PendingBytes = StringUtils.m(input, i, input.Length - i);
			return output.n();
		}
	}
}
