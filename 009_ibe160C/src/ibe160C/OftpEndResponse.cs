/*
 * Models a file end response in two forms: one written with the letter 'E' and a negative one
 * written with 'N', which adds a creator, a reason code and a reason text. An instance is filled
 * in one of two ways: from received bytes by ParseEerp or ParseNerp, both of which call Reset
 * first, or from an OftpStartFile through CopyFrom plus the setters. It is then emitted into an
 * OftpPacket by WriteEerp or WriteNerp. At level 3 the writers append a length-prefixed file hash
 * and a second length-prefixed block, which may be produced from BuildSignedData, so that method
 * must see the final field values. Date and time handling delegates to OftpStartFile.
 */
using System;
using ibe160C;

namespace ibe160C
{
    internal sealed class OftpEndResponse
    {
        private String virtualFileName;
        private String virtualFileDate;
        private String virtualFileTime;
        private String userData;
        private String destination;
        private String originator;
        private byte[] fileHash;
        private byte[] signature;
        private String creator;
        /// <summary>
        /// reasonText and reasonCode are set-once: their setters only store a value while the
        /// current one is empty or zero. Only Reset, reached through the constructor and the two
        /// parsers, clears them again.
        /// </summary>
        private String reasonText;
        private int reasonCode;
        /// <summary>
        /// Defaults to true after Reset. BuildSignedData consults it only when reasonCode is above
        /// zero.
        /// </summary>
        private bool includeCreator;

        public OftpEndResponse()
        {
            Reset();
        }

        private void Reset()
        {
            virtualFileName = "";
            virtualFileDate = "";
            virtualFileTime = "";
            userData = "";
            destination = "";
            originator = "";
            fileHash = new byte[0];
            signature = new byte[0];
            creator = "";
            reasonText = "";
            reasonCode = 0;
            includeCreator = true;
        }

        public string GetVirtualFileName()
        {
            return virtualFileName;
        }

        public string GetFormattedDateTime(string format)
        {
            // Joins the stored date and time and formats them with the given pattern.
            // OftpStartFile.FormatDateTime first widens a 12-character stamp to 18 characters and
            // turns any failure into EdiEngineException 680.
            return OftpStartFile.FormatDateTime(virtualFileDate, virtualFileTime, format);
        }

        public string GetDestination()
        {
            return destination;
        }

        public string GetOriginator()
        {
            return originator;
        }

        public byte[] GetFileHash()
        {
            return fileHash;
        }

        public string GetFileHashString()
        {
            // An empty hash yields an empty string without calling Pb.m.
            if (fileHash.Length == 0) return "";
            return Pb.m(fileHash);
        }

        public byte[] GetSignature()
        {
            return signature;
        }

        public string GetSignatureString()
        {
            // An empty signature yields an empty string without calling Pb.m.
            if (signature.Length == 0) return "";
            return Pb.m(signature);
        }

        public string GetCreator()
        {
            return creator;
        }

        public string GetReasonText()
        {
            return reasonText;
        }

        public int GetReasonCode()
        {
            return reasonCode;
        }

        public bool GetIncludeCreator()
        {
            return includeCreator;
        }

        public void SetVirtualFileName(string name)
        {
            virtualFileName = name;
        }

        public void SetDateTime(string dateTime, int level)
        {
            // The normalized stamp is split at character 8 for level 2 and above and at 6 below,
            // matching the 8/10 and 6/6 date and time widths the writers emit. A null or empty
            // input normalizes to an empty string.
            string normalized = OftpStartFile.NormalizeDateTime(dateTime, level);
            if (level >= 2)
            {
                virtualFileDate = Pb.W(normalized, 0, 8);
                virtualFileTime = Pb.fE(normalized, 8);
            }
            else
            {
                virtualFileDate = Pb.W(normalized, 0, 6);
                virtualFileTime = Pb.fE(normalized, 6);
            }
        }

        public void SetDestination(string value)
        {
            destination = value;
        }

        public void SetOriginator(string value)
        {
            originator = value;
        }

        public void SetFileHash(string value)
        {
            if (value == null || value.Length == 0)
                fileHash = new byte[0];
            fileHash = Pb.j(value);
        }

        public void SetSignature(string value)
        {
            if (value == null || value.Length == 0)
                signature = new byte[0];
            signature = Pb.j(value);
        }

        public void SetCreator(string value)
        {
            creator = value;
        }

        public void SetReasonText(string value)
        {
            // Keeps the first non-empty text: once reasonText holds something, later calls are
            // ignored until Reset. WriteNerp therefore falls back to IEl.Qf only when nothing was
            // set.
            if (reasonText == null || reasonText.Length == 0)
            {
                reasonText = value;
            }
        }

        public void SetReasonCode(int code)
        {
            // Only the first non-zero code sticks. For example, SetReasonCode(3) followed by
            // SetReasonCode(5) leaves 3, while a call with 0 leaves the field open for a later
            // call.
            if (reasonCode == 0)
            {
                reasonCode = code;
            }
        }

        public void SetIncludeCreator(bool value)
        {
            includeCreator = value;
        }

        public byte[] BuildSignedData(int level)
        {
            // Passing false skips the four-byte length header, so the returned bytes hold only the
            // fields below. This is the input handed to tO in WriteEerp and WriteNerp.
            OftpPacket packet = new OftpPacket(false);
            // The order and widths follow the end response layout (name 26, date and time 8/10 or
            // 6/6, destination and originator 25 each) but leave out the command letter, the
            // reserved gaps and user data. WriteField right-pads with spaces and throws
            // EdiEngineException 202 for over-long values.
            packet.WriteField(this.virtualFileName, 26, "Virtual File Name");

            if (level >= 2)
            {
                packet.WriteField(virtualFileDate, 8, "Virtual File Date");
                packet.WriteField(virtualFileTime, 10, "Virtual File Time");
            }
            else
            {
                packet.WriteField(virtualFileDate, 6, "Virtual File Date");
                packet.WriteField(virtualFileTime, 6, "Virtual File Time");
            }

            packet.WriteField(destination, 25, "Destination");
            packet.WriteField(originator, 25, "Originator");

            // The creator goes in only when the reason code is non-zero and includeCreator is
            // true. Otherwise the originator is followed directly by the hash bytes.
            if (reasonCode > 0)
            {
                if (includeCreator)
                {
                    packet.WriteField(creator, 25, "Creator");
                }
            }

            // The hash is appended raw, without a length prefix.
            packet.Write(fileHash);
            return packet.GetBytes();
        }

        public void ParseEerp(byte[] bytes, int pos, int level)
        {
            // Reset runs first so that fields this response type or level does not carry (hash,
            // signature, creator, reason) come back empty or zero instead of keeping values from
            // an earlier parse.
            Reset();

            // Offsets are relative to pos, the command letter, so the name starts at pos + 1. The
            // reserved gap is 9 bytes below level 2 and 3 bytes from level 2, so in both layouts
            // the time ends at pos + 48 and every later field keeps the same offset.
            virtualFileName = Pb.U(bytes, pos + 1, 26).Trim();
            if (level < 2)
            {
                virtualFileDate = Pb.U(bytes, pos + 36, 6);
                virtualFileTime = Pb.U(bytes, pos + 42, 6);
            }
            else
            {
                virtualFileDate = Pb.U(bytes, pos + 30, 8);
                virtualFileTime = Pb.U(bytes, pos + 38, 10);
            }

            // From here on, user data is 8 wide at 48, destination 25 at 56 and originator 25 at
            // 81, which gives 106 bytes before the level 3 extension.
            userData = Pb.U(bytes, pos + 48, 8).Trim();
            destination = Pb.U(bytes, pos + 56, 25).Trim();
            originator = Pb.U(bytes, pos + 81, 25).Trim();

            // At level 3, two more bytes must exist at pos + 106 for the big-endian hash length.
            // CheckLength throws EdiEngineException with 'Packet too short.' otherwise.
            if (level == 3)
                CheckLength(bytes, pos + 106, 2);

            // The hash and signature are read only when the second hash length byte is non-zero.
            // Each is a two-byte big-endian length followed by that many bytes, and every length
            // is bounds-checked before the copy. Example: length bytes 0x00 0x14 give a 20-byte
            // hash at pos + 108, and the signature length then sits at pos + 128.
            if (level == 3 && bytes[pos + 107] != 0)
            {
                int length = OftpPacket.ToInt16(bytes[pos + 106], bytes[pos + 107]);
                CheckLength(bytes, pos + 108, length);
                fileHash = Pb.o(bytes, pos + 108, length);

                int pos2 = pos + 108 + length;
                CheckLength(bytes, pos2, 2);
                int length2 = OftpPacket.ToInt16(bytes[pos2], bytes[pos2 + 1]);
                CheckLength(bytes, pos2 + 2, length2);
                signature = Pb.o(bytes, pos2 + 2, length2);
            }
        }

        /// <summary>
        /// Makes sure that <paramref name="length"/> bytes starting at <paramref name="offset"/> lie within the buffer.
        /// </summary>
        private static void CheckLength(byte[] bytes, int offset, int length)
        {
            // The test is written as offset > bytes.Length - length instead of offset + length >
            // bytes.Length, so a large length cannot overflow the sum. Example: with a 110-byte
            // buffer, offset 108 and length 4 fails because 108 > 106, while length 2 passes.
            if (length < 0 || offset < 0 || offset > bytes.Length - length)
            {
                throw new EdiEngineException(0, "Packet too short.");
            }
        }

        /// <summary>
        /// Parses a negative end response.
        /// </summary>
        public void ParseNerp(byte[] bytes, int pos, int level)
        {
            Reset();

            // This response is always read with the 8-character date and 10-character time layout,
            // whatever the level: reserved gap 6, date at 33, time at 41, and the destination
            // starting at pos + 51.
            virtualFileName = Pb.U(bytes, pos + 1, 26).Trim();
            virtualFileDate = Pb.U(bytes, pos + 33, 8);
            virtualFileTime = Pb.U(bytes, pos + 41, 10);

            destination = Pb.U(bytes, pos + 51, 25).Trim();
            originator = Pb.U(bytes, pos + 76, 25).Trim();
            creator = Pb.U(bytes, pos + 101, 25).Trim();

            // The reason code is two characters at 126 and the text length three characters at
            // 128, so the text can be up to 999 bytes. int.Parse throws FormatException when
            // either field is not a number.
            reasonCode = int.Parse(Pb.U(bytes, pos + 126, 2));
            int length = int.Parse(Pb.U(bytes, pos + 128, 3));

            CheckLength(bytes, pos + 131, length);
            reasonText = Pb.U(bytes, pos + 131, length);

            if (level == 3)
                CheckLength(bytes, pos + 131 + length, 2);

            // This is the same level 3 extension as in ParseEerp, placed right after the reason
            // text, and it is read only when the second hash length byte is non-zero. Example:
            // with a 10-byte reason text the hash length sits at pos + 141, and a 32-byte hash
            // puts the signature length at pos + 175.
            if (level == 3 && bytes[pos + 131 + length + 1] != 0)
            {
                int pos2 = pos + 131 + length;
                int length2 = OftpPacket.ToInt16(bytes[pos2], bytes[pos2 + 1]);
                CheckLength(bytes, pos2 + 2, length2);
                fileHash = Pb.o(bytes, pos2 + 2, length2);

                pos2 += 2 + length2;
                CheckLength(bytes, pos2, 2);
                int length3 = OftpPacket.ToInt16(bytes[pos2], bytes[pos2 + 1]);
                CheckLength(bytes, pos2 + 2, length3);
                signature = Pb.o(bytes, pos2 + 2, length3);
            }
        }

        /// <summary>
        /// Name, date, time, user data and hash are taken over from the start file, while
        /// originator and destination are swapped, so the response is addressed back to the start
        /// file's originator. The hash array is the same instance the start file holds. Reason,
        /// creator and signature are left as they were.
        /// </summary>
        public void CopyFrom(OftpStartFile startFile)
        {
            virtualFileName = startFile.GetVirtualFileName();
            virtualFileDate = startFile.GetVirtualFileDate();
            virtualFileTime = startFile.GetVirtualFileTime();
            userData = startFile.GetUserData();
            destination = startFile.GetOriginator();
            originator = startFile.GetDestination();
            fileHash = startFile.GetFileHash();
        }

        public void WriteEerp(OftpPacket pkt, int level, CertificateObject esid, Object encrypter, bool isSigner)
        {
            // Each field is written at a fixed width, matching what ParseEerp reads. WriteField
            // throws EdiEngineException 202 when a value is longer than its field, for example a
            // 27-character virtual file name.
            pkt.WriteString("E");
            pkt.WriteField(virtualFileName, 26, "Virtual File Name");

            if (level >= 2)
            {
                // A reserved gap of 3 with 8/10 date and time, or 9 with 6/6, makes the time end
                // at the same offset either way: 1 + 26 + 3 + 8 + 10 = 1 + 26 + 9 + 6 + 6 = 48.
                pkt.WriteField("", 3, "Reserved");
                pkt.WriteField(virtualFileDate, 8, "Virtual File Date");
                pkt.WriteField(virtualFileTime, 10, "Virtual File Time");
            }
            else
            {
                pkt.WriteField("", 9, "Reserved");
                pkt.WriteField(virtualFileDate, 6, "Virtual File Date");
                pkt.WriteField(virtualFileTime, 6, "Virtual File Time");
            }

            // The user data field is always written as eight spaces, whatever userData holds.
            pkt.WriteField("", 8, "User Data");
            pkt.WriteField(destination, 25, "Destination");
            pkt.WriteField(originator, 25, "Originator");

            if (level == 3)
            {
                // Signer mode re-sends the hash and signature already held, for example after
                // ParseEerp. Each is preceded by a two-byte big-endian length, so a 20-byte hash
                // goes out as 0x00 0x14 followed by its 20 bytes.
                if (isSigner)
                {
                    byte[] hash = fileHash;
                    byte[] sig = signature;
                    pkt.Write((hash.Length >> 8) & 0xff);
                    pkt.Write(hash.Length & 0xff);
                    pkt.Write(hash);
                    pkt.Write((sig.Length >> 8) & 0xff);
                    pkt.Write(sig.Length & 0xff);
                    pkt.Write(sig);
                }
                else if (esid != null)
                {
                    byte[] hash = fileHash;

                    // The bytes of BuildSignedData(level) are passed to a tO instance set up with
                    // esid and the encrypter. Its jE result is written as the second
                    // length-prefixed block and stored in signature, so GetSignature and a later
                    // signer-mode write return it.
                    tO encrype = new tO(null, encrypter);
                    encrype.Z(false);
                    encrype.Config("IncludeHeaders=false");
                    encrype.Config("IncludeInternalHeaders=false");
                    encrype.w(esid);
                    encrype.Br(BuildSignedData(level));
                    encrype.o(false);
                    encrype.j();
                    byte[] packageci = encrype.jE();

                    pkt.Write((hash.Length >> 8) & 0xff);
                    pkt.Write(hash.Length & 0xff);
                    pkt.Write(hash);
                    pkt.Write((packageci.Length >> 8) & 0xff);
                    pkt.Write(packageci.Length & 0xff);
                    pkt.Write(packageci);
                    signature = packageci;
                }
                else
                {
                    // Four zero bytes stand for a zero hash length and a zero signature length.
                    // The stored hash and signature are cleared to match what was sent.
                    pkt.Write(new byte[4]);
                    fileHash = new byte[0];
                    signature = new byte[0];
                }
            }
            else
            {
                // Below level 3 nothing follows the originator. The hash and signature are cleared
                // so the getters reflect the packet just written.
                fileHash = new byte[0];
                signature = new byte[0];
            }
        }

        /// <summary>
        /// Writes a negative end response to the packet.
        /// </summary>
        public void WriteNerp(OftpPacket pkt, int level, CertificateObject esid, Object encrypter, bool isSigner)
        {
            // Defaults are filled in before writing and stay in the object: an empty creator
            // becomes the originator, and an empty reason text is set directly to
            // IEl.Qf(reasonCode), bypassing SetReasonText.
            if (creator.Length == 0)
                creator = originator;

            if (reasonText.Length == 0)
                reasonText = IEl.Qf(reasonCode);
            // buf is computed once, so the three-digit length written below always matches the
            // bytes written after it. WriteNumber throws EdiEngineException 202 if buf has more
            // than 999 bytes.
            byte[] buf = Pb.Dw(reasonText);

            pkt.WriteString("N");
            pkt.WriteField(virtualFileName, 26, "Virtual File Name");

            if (level >= 2)
            {
                // The reserved gap here is 6, not 3 as in WriteEerp, so the date lands at 33 and
                // the time at 41, the offsets ParseNerp reads. Below level 2, the 9-byte gap with
                // 6/6 widths ends the time at 48.
                pkt.WriteField("", 6, "Reserved");
                pkt.WriteField(virtualFileDate, 8, "Virtual File Date");
                pkt.WriteField(virtualFileTime, 10, "Virtual File Time");
            }
            else
            {
                pkt.WriteField("", 9, "Reserved");
                pkt.WriteField(virtualFileDate, 6, "Virtual File Date");
                pkt.WriteField(virtualFileTime, 6, "Virtual File Time");
            }

            pkt.WriteField(destination, 25, "Destination");
            pkt.WriteField(originator, 25, "Originator");
            pkt.WriteField(creator, 25, "Creator");
            // The reason code is zero-padded to two characters, so 7 becomes 07. Codes of 100 or
            // more make WriteNumber throw EdiEngineException 202.
            pkt.WriteNumber(reasonCode, 2, "Reason code");
            pkt.WriteNumber(buf.Length, 3, "Reason text length");
            pkt.Write(buf);

            if (level == 3)
            {
                // The level 3 trailer mirrors WriteEerp. BuildSignedData includes the creator when
                // reasonCode is above zero and includeCreator is set, and the creator default
                // applied above is already in place when it runs.
                if (isSigner)
                {
                    byte[] hash = fileHash;
                    byte[] sig = signature;
                    pkt.Write((hash.Length >> 8) & 0xff);
                    pkt.Write(hash.Length & 0xff);
                    pkt.Write(hash);
                    pkt.Write((sig.Length >> 8) & 0xff);
                    pkt.Write(sig.Length & 0xff);
                    pkt.Write(sig);
                }
                else if (esid != null)
                {
                    byte[] hash = fileHash;
                    tO encrifei = new tO(null, encrypter);
                    encrifei.Z(false);
                    encrifei.Config("IncludeHeaders=false");
                    encrifei.Config("IncludeInternalHeaders=false");
                    encrifei.w(esid);
                    encrifei.Br(BuildSignedData(level));
                    encrifei.o(false);
                    encrifei.j();
                    byte[] packageci = encrifei.jE();

                    pkt.Write((hash.Length >> 8) & 0xff);
                    pkt.Write(hash.Length & 0xff);
                    pkt.Write(hash);
                    pkt.Write((packageci.Length >> 8) & 0xff);
                    pkt.Write(packageci.Length & 0xff);
                    pkt.Write(packageci);
                    signature = packageci;
                }
                else
                {
                    pkt.Write(new byte[4]);
                    fileHash = new byte[0];
                    signature = new byte[0];
                }
            }
            else
            {
                fileHash = new byte[0];
                signature = new byte[0];
            }
        }
    }
}
