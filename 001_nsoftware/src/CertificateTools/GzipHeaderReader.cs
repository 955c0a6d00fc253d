/*
 * Reads a gzip header piece by piece on top of FixedLengthReader. It takes three leading bytes,
 * the flag byte and six more fixed bytes. It then takes the optional extra field, name, comment
 * and header CRC that the flag bits ask for, in that order. Setting remaining to 0 ends the
 * header.
 */
using System;
using Asn1Support;

namespace CertificateTools {
internal class GzipHeaderReader : FixedLengthReader {
	internal const int StateStart = 100;
	internal const int StateId = 110;
	internal const int StateFlags = 120;
	internal const int StateExtraLength = 130;
	internal const int StateExtraData = 131;
	internal const int StateName = 140;
	internal const int StateComment = 150;
	internal const int StateHeaderCrc = 160;
	internal int Flags;
	internal int State = StateStart;
	internal TextBuffer Window = new TextBuffer();

	public GzipHeaderReader() {
		SetRemaining(3);
		State = StateStart;
	}

	public override void ProcessData(byte[] data, int offset, int length) {
		int current = State;
		switch (current) {
		case StateStart:
			State = StateId;
			SetRemaining(1);
			break;
		case StateId:
			Flags = data[offset];
			State = StateFlags;
			SetRemaining(6);
			break;
		case StateFlags:
			// Bit 4 marks an extra field, 8 a name, 16 a comment and 2 a two-byte header CRC. Each
			// later state repeats the checks for the parts still to come.
			if ((Flags & 4) != 0) {
				State = StateExtraLength;
				SetRemaining(2);
			} else if ((Flags & 8) != 0) {
				State = StateName;
				SetRemaining(1);
			} else if ((Flags & 16) != 0) {
				State = StateComment;
				SetRemaining(1);
			} else if ((Flags & 2) != 0) {
				State = StateHeaderCrc;
				SetRemaining(2);
			} else {
				SetRemaining(0);
			}
			break;
		case StateExtraLength:
			int low = data[offset] & 255;
			int high = data[offset + 1] & 255;
			// The extra length is little-endian: bytes 16 and 1 give 16 + 256 = 272.
			int extraLength = low + (high << 8);
			if (extraLength > 0) {
				State = StateExtraData;
				SetRemaining(extraLength);
			} else if ((Flags & 8) != 0) {
				State = StateName;
				SetRemaining(1);
			} else if ((Flags & 16) != 0) {
				State = StateComment;
				SetRemaining(1);
			} else if ((Flags & 2) != 0) {
				State = StateHeaderCrc;
				SetRemaining(2);
			} else {
				SetRemaining(0);
			}
			break;
		case StateExtraData:
			SetRemaining(0);
			if ((Flags & 8) != 0) {
				State = StateName;
				SetRemaining(1);
			} else if ((Flags & 16) != 0) {
				State = StateComment;
				SetRemaining(1);
			} else if ((Flags & 2) != 0) {
				State = StateHeaderCrc;
				SetRemaining(2);
			} else {
				SetRemaining(0);
			}
			break;
		case StateName:
			// Name and comment are read one byte at a time. A non-zero byte leaves remaining at 1,
			// and only the terminating zero moves on.
			if (data[offset] != 0) {
				break;
			}
			if ((Flags & 16) != 0) {
				State = StateComment;
				SetRemaining(1);
			} else if ((Flags & 2) != 0) {
				State = StateHeaderCrc;
				SetRemaining(2);
			} else {
				SetRemaining(0);
			}
			break;
		case StateComment:
			if (data[offset] != 0) {
				break;
			}
			if ((Flags & 2) != 0) {
				State = StateHeaderCrc;
				SetRemaining(2);
			} else {
				SetRemaining(0);
			}
			break;
		case StateHeaderCrc:
			SetRemaining(0);
			break;
		}
	}
} // GzipHeaderReader
} // end of namespace CertificateTools
