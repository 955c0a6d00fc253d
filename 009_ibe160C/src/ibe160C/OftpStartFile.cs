/*
 * Holds the header of a command written with the letter 'H': virtual file name, date and time,
 * user data, addresses, record format and sizes, plus security, cipher, compression, enveloping
 * and description fields at level 3. Parse reads it from received bytes at fixed offsets, and
 * Write emits the same layout into an OftpPacket, with field widths chosen by protocol level.
 * InitHash must run before UpdateHash and FinishHash, which compute the file hash with the
 * algorithm picked by the cipher suite. ReplaceMacros and the date helpers turn header values into
 * names, and FormatDateTime and NormalizeDateTime are also used by OftpEndResponse.
 */
using System;
using System.IO;
using System.Text;


namespace ibe160C
{
    internal sealed class OftpStartFile
    {
        // Last value handed out for %CurrentTime%, so that each value is unique.
        private static object TickLock = new Object();
        private static String PreviousTicks = "";

        private String virtualFileName;
        private String virtualFileDate;
        private String virtualFileTime;
        /// <summary>
        /// Caches the result of FormatDate. dateFormat is set by Reset and not changed anywhere
        /// else in this class.
        /// </summary>
        private String formattedDate;
        private string dateFormat;
        private string userData;
        private string originator;
        private String destination;
        private String fileFormat;
        private String description;
        private byte[] fileHash;
        /// <summary>
        /// A one-character flag read at pos + 161 at level 3. Write sends it through WriteField
        /// with width 1, so a longer value makes Write throw.
        /// </summary>
        private String signedEerpRequest;
        private int maxRecordSize;
        private int fileSize;
        private int originalFileSize;
        private int restartPosition;
        private int securityLevel;
        private int cipherSuite;
        private int compression;
        private int envelopingFormat;
        /// <summary>
        /// Null after Reset until InitHash runs.
        /// </summary>
        private RunningHash hasher;

        public OftpStartFile()
        {
            Reset();
        }

        /// <summary>
        /// Reset clears the strings, hash, hasher, signedEerpRequest and cipher suite, and restores
        /// file format U and the default date format. The sizes, restart position, security level,
        /// compression, enveloping format and description keep their previous values.
        /// </summary>
        public void Reset()
        {
            virtualFileName = "";
            virtualFileDate = "";
            virtualFileTime = "";
            formattedDate = "";
            dateFormat = "MM/dd/yyyy HH:mm:ss";
            userData = "";
            originator = "";
            destination = "";
            fileFormat = "U";
            fileHash = new byte[0];
            hasher = null;
            signedEerpRequest = "";
            cipherSuite = 0;
        }

        public String GetVirtualFileName()
        {
            return virtualFileName;
        }

        public String GetVirtualFileDate()
        {
            return virtualFileDate;
        }

        public String GetVirtualFileTime()
        {
            return virtualFileTime;
        }

        public String GetUserData()
        {
            return userData;
        }

        public String GetOriginator()
        {
            return originator;
        }

        public String GetDestination()
        {
            return destination;
        }

        public String GetDescription()
        {
            return description;
        }

        public String GetSignedEerpRequest()
        {
            return signedEerpRequest;
        }

        public byte[] GetFileHash()
        {
            return fileHash;
        }

        public String GetFileHashString()
        {
            if (fileHash.Length == 0) return "";
            return Pb.m(fileHash);
        }

        /// <summary>
        /// Outputs the file format as a number.
        /// </summary>
        /// <returns>0 for unstructured, 1 for text, 2 for fixed and 3 for variable format.</returns>
        public int GetFileFormat()
        {
            // Any letter other than U, T, F or V, such as an unexpected value Parse copied from
            // the packet, is reported as 0.
            if (fileFormat.Equals("U"))
            {
                return 0;
            }
            else if (fileFormat.Equals("T"))
            {
                return 1;
            }
            else if (fileFormat.Equals("V"))
            {
                return 3;
            }
            else if (fileFormat.Equals("F"))
            {
                return 2;
            }
            else
                return 0;
        }

        public int GetMaxRecordSize()
        {
            return maxRecordSize;
        }

        public int GetRestartPosition()
        {
            return restartPosition;
        }

        public int GetSecurityLevel()
        {
            return securityLevel;
        }

        public int GetCipherSuite()
        {
            return cipherSuite;
        }

        public string GetHashAlgorithm()
        {
            // Cipher suites pair up by hash: 1 and 2 give sha1, 3 and 4 sha256, 5 and 6 sha512.
            // Zero and any other value give an empty name, which InitHash hands to RunningHash
            // unchanged.
            if (cipherSuite == 1 || cipherSuite == 2)
                return "sha1";
            else if (cipherSuite == 3 || cipherSuite == 4)
                return "sha256";
            else if (cipherSuite == 5 || cipherSuite == 6)
                return "sha512";
            return "";
        }

        public int GetCompression()
        {
            return compression;
        }

        public void SetVirtualFileName(String s)
        {
            virtualFileName = s;
        }

        public void SetOriginator(String s)
        {
            originator = s;
        }

        public void SetDestination(String s)
        {
            destination = s;
        }

        public void SetDescription(String s)
        {
            description = s;
        }

        public void SetSignedEerpRequest(String s)
        {
            signedEerpRequest = s;
        }

        /// <summary>
        /// Set the file format.
        /// </summary>
        /// <param name="value">0 for unstructured, 1 for text, 2 for fixed and 3 for variable format.</param>
        public void SetFileFormat(int value)
        {
            // Values outside 0 to 3 match no case and leave the current letter unchanged.
            switch (value)
            {
                case 0:
                    fileFormat = "U";
                    break;

                case 1:
                    fileFormat = "T";
                    break;

                case 2:
                    fileFormat = "F";
                    break;

                case 3:
                    fileFormat = "V";
                    break;
            }
        }

        /// <summary>
        /// Set the maximum record size.
        /// </summary>
        /// <param name="value">The maximum record size.</param>
        public void SetMaxRecordSize(int value)
        {
            maxRecordSize = value;
        }

        public void SetFileSize(int value)
        {
            fileSize = value;
        }

        public void SetOriginalFileSize(int value)
        {
            originalFileSize = value;
        }

        public void SetRestartPosition(int value)
        {
            restartPosition = value;
        }

        public void SetSecurityLevel(int value)
        {
            securityLevel = value;
        }

        public void SetCipherSuite(int value)
        {
            cipherSuite = value;
        }

        public void SetCompression(int value)
        {
            compression = value;
        }

        public void SetEnvelopingFormat(int value)
        {
            envelopingFormat = value;
        }

        public String FormatDate(String s)
        {
            // When s equals dateFormat, a non-empty formattedDate is returned as it is. For any
            // other s the cache is cleared and refilled with that pattern's result.
            if (s.Equals(dateFormat) == false)
                formattedDate = "";
            if (formattedDate.Length == 0)
                formattedDate = FormatDateTime(virtualFileDate, virtualFileTime, s);
            return formattedDate;
        }

        private static String GetCurrentTime()
        {
            return new CA().l("");
        }

        public String GetSafeVirtualFileName()
        {
            // Keeps letters and digits (Char.IsLetterOrDigit, so non-ASCII letters as well) and
            // the listed punctuation including space, and drops everything else, such as slashes,
            // colons, asterisks and question marks. Example: IN/ORD:01*.edi becomes INORD01.edi.
            StringBuilder result = new StringBuilder(virtualFileName.Length);
            for (int i = 0; i < virtualFileName.Length; i++)
            {
                char c = virtualFileName[i];
                switch (c)
                {
                    case '.':
                    case '_':
                    case '-':
                    case '%':
                    case '$':
                    case '#':
                    case '@':
                    case ',':
                    case ';':
                    case ' ':
                    case '!':
                    case '^':
                    case '&':
                    case '(':
                    case ')':
                    case '+':
                    case '=':
                    case '`':
                    case '~':
                    case '[':
                    case ']':
                    case '{':
                    case '}':
                    case '\'':
                        result = result.Append(c);
                        break;
                    default:
                        if (Char.IsLetterOrDigit(c))
                        {
                            result = result.Append(c);
                        }
                        break;
                }
            }
            return result.ToString();
        }

        /// <summary>
        /// Replaces the %macros% in a name with the values of this file header.
        /// </summary>
        /// <param name="package">The name containing %macros%.</param>
        /// <returns>The name with the macros replaced.</returns>
        public string ReplaceMacros(String package)
        {
            String NewName = package;

            // The plain macros are replaced first, case-insensitively, by findAndReplace.
            // %VirtualFileDate% becomes the raw date and time joined together, and it does not
            // match %VirtualFileDate:...% because the colon differs.
            NewName = findAndReplace(NewName, "%VirtualFileName%", GetSafeVirtualFileName());
            NewName = findAndReplace(NewName, "%VirtualFileDate%", this.virtualFileDate + this.virtualFileTime);
            NewName = findAndReplace(NewName, "%Originator%", originator);
            NewName = findAndReplace(NewName, "%Destination%", destination);
            NewName = findAndReplace(NewName, "%UserData%", userData);

            // The time is computed only when the macro is present. The loop under TickLock keeps
            // asking for the time until it differs from the last value handed out by any instance,
            // since PreviousTicks is static, so consecutive calls never get the same value.
            if (containsIgnoreCase(NewName, "%CurrentTime%"))
            {
                String stime = "";

                lock (TickLock)
                {
                    do
                    {
                        stime = GetCurrentTime();
                    } while (stime.Equals(PreviousTicks));
                    PreviousTicks = stime;
                }

                NewName = findAndReplace(NewName, "%CurrentTime%", stime);
            }

            if (containsIgnoreCase(NewName, "%GUID%"))
            {
                // Every %GUID% occurrence gets the same value, because a single Pb.P() result,
                // with '-' removed and upper-cased, is passed for the whole replacement.
                NewName = findAndReplace(NewName, "%GUID%", Pb.P().Replace("-", "").ToUpper());
            }

            // Only the first %VirtualFileDate:pattern% token is expanded: the text between the
            // colon and the next '%' is used as the FormatDateTime pattern, and the token up to
            // and including that '%' is replaced. Without a closing '%', or with an empty pattern,
            // the token is left as typed. A bad stamp or pattern raises EdiEngineException 680.
            String s = "%VirtualFileDate:";
            if (containsIgnoreCase(NewName, s))
            {
                int startpos = NewName.ToLower().IndexOf(s.ToLower());
                int parmstart = startpos + s.Length;
                int endpos = NewName.IndexOf("%", parmstart);
                if (endpos > parmstart && startpos >= 0)
                {
                    String tag = Pb.W(NewName, parmstart, endpos);
                    String DateStr = FormatDateTime(this.virtualFileDate, this.virtualFileTime, tag);
                    NewName = Pb.W(NewName, 0, startpos) + DateStr + Pb.fE(NewName, (endpos + 1));
                }
            }

            return NewName;
        }

        /// <summary>
        /// Case insensitive string replacement.
        /// </summary>
        /// <param name="s">Source string.</param>
        /// <param name="sub">Search string.</param>
        /// <param name="sub_new">Replacement string.</param>
        /// <returns></returns>
        private static string findAndReplace(String s, String sub, String sub_new)
        {
            // Matching uses lower-cased copies, but the text between matches is copied from the
            // original, so the case of the surrounding text is kept. Example: replacing
            // %Originator% with X1 in Out_%originator%.txt finds p1 = 4, appends Out_ and X1,
            // moves p2 to 16 and appends the tail .txt. A null or empty source or search string, a
            // null replacement, or no match returns s unchanged.
            if (s == null || s.Length == 0 || sub == null || sub.Length == 0 || sub_new == null)
                return s;

            String lower = s.ToLower();
            String find = sub.ToLower();

            int p1 = lower.IndexOf(find);
            if (p1 < 0)
                return s;

            int p2 = 0;
            System.Text.StringBuilder retval = new System.Text.StringBuilder();
            while (p1 >= 0)
            {
                if (p1 > p2)
                    retval.Append(Pb.W(s, p2, p1));
                retval.Append(sub_new);
                p2 = p1 + sub.Length;
                p1 = lower.IndexOf(find, p2);
            }
            if (p2 > 0 && p2 < s.Length)
                retval.Append(Pb.fE(s, p2));

            return retval.ToString();
        }

        private static bool containsIgnoreCase(String s, String sub)
        {
            // A null argument yields false instead of an exception.
            if (s == null || sub == null) return false;
            return s.ToLower().Contains(sub.ToLower());
        }

        public void SetDateTime(CA gdt, int level)
        {
            String dt;
            // Unlike OftpEndResponse.SetDateTime, these overloads do not normalize: the text is
            // cut at character 8 for level 2 and above and at 6 below, and the rest becomes the
            // time.
            if (level >= 2)
            {
                dt = gdt.l("");
                virtualFileDate = Pb.W(dt, 0, 8);
                virtualFileTime = Pb.fE(dt, 8);
            }
            else
            {
                dt = gdt.l("");
                virtualFileDate = Pb.W(dt, 0, 6);
                virtualFileTime = Pb.fE(dt, 6);
            }
        }

        public void SetDateTime(String s, int level)
        {
            // The string is split as given, so it must already be in the layout of the level.
            if (level >= 2)
            {
                virtualFileDate = Pb.W(s, 0, 8);
                virtualFileTime = Pb.fE(s, 8);
            }
            else
            {
                virtualFileDate = Pb.W(s, 0, 6);
                virtualFileTime = Pb.fE(s, 6);
            }
        }

        public void InitHash()
        {
            // Any failure while creating or starting the running hash is rethrown as
            // EdiEngineException 220.
            try
            {
                hasher = new RunningHash(GetHashAlgorithm());
                hasher.w();
            }
            catch (Exception e)
            {
                throw new EdiEngineException(220, "Unknown crypto error: " + EdiEngineException.G(e));
            }
        }

        public void UpdateHash(byte[] buf)
        {
            // Must follow InitHash: hasher is null after Reset, so calling this earlier throws
            // NullReferenceException.
            hasher.q(buf);
        }

        public void FinishHash()
        {
            fileHash = hasher.S();
            // fileHash is assigned only here and in Reset, so it is never null and callers can
            // rely on Length.
            if (fileHash == null) fileHash = new byte[0];
        }

        public bool IsKnownFileName()
        {
            // True unless IEl.QJ returns -1. GetKnownFileNameIndex returns that same value.
            return (IEl.QJ(virtualFileName) != -1);
        }

        public int GetKnownFileNameIndex()
        {
            return IEl.QJ(virtualFileName);
        }

        public static String FormatDateTime(String date, String time, String format)
        {
            try
            {
                String s = date + time;
                // A 12-character stamp (6-character date plus 6-character time, the layout below
                // level 2) is widened to 18 characters with a leading 20 and four trailing zeros.
                // That is the same length as the 8-character date plus 10-character time used from
                // level 2.
                if (s.Length == 12) s = "20" + s + "0000";

                CA gdt = new CA(CA.L(s, false));
                return gdt.l(format);
            }
            catch (Exception)
            {
                throw new EdiEngineException(680, "Invalid date timestamp.");
            }
        }

        public static String NormalizeDateTime(String s, int level)
        {
            // A null or empty input returns an empty string before CA is used.
            if (s == null || s.Length == 0)
                return "";

            CA gdt = new CA(CA.L(s, false));
            if (level >= 2)
            {
                String z = null;
                z = gdt.l("");
                return z;
            }
            else
            {
                return gdt.l("");
            }
        }

        public void Parse(byte[] bytes, int pos, int level)
        {
            Reset();

            // Offsets are relative to pos, the command letter, and match Write: name at 1, date
            // and time ending at 48 in either layout, user data at 48, destination at 56,
            // originator at 81, the format letter at 106 and a five-digit maximum record size at
            // 107.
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

            userData = Pb.U(bytes, pos + 48, 8).Trim();
            destination = Pb.U(bytes, pos + 56, 25).Trim();
            originator = Pb.U(bytes, pos + 81, 25).Trim();

            fileFormat = Pb.U(bytes, pos + 106, 1);
            maxRecordSize = int.Parse(Pb.U(bytes, pos + 107, 5));

            // Below level 3, the file size (7 digits) and restart position (9 digits) follow at
            // 112 and 119. originalFileSize, securityLevel, compression, envelopingFormat and
            // description keep whatever they held before.
            if (level != 3)
            {
                fileSize = int.Parse(Pb.U(bytes, pos + 112, 7));
                restartPosition = int.Parse(Pb.U(bytes, pos + 119, 9));
            }
            else
            {
                // Level 3 widens the sizes to 13, 13 and 17 digits. It then adds the security
                // level (2), cipher suite (2), compression (1), enveloping format (1),
                // signedEerpRequest (1) and a three-digit description length at 162, with the
                // description starting at 165. int.Parse throws FormatException on a field that is
                // not a number.
                fileSize = int.Parse(Pb.U(bytes, pos + 112, 13));
                originalFileSize = int.Parse(Pb.U(bytes, pos + 125, 13));
                restartPosition = int.Parse(Pb.U(bytes, pos + 138, 17));
                securityLevel = int.Parse(Pb.U(bytes, pos + 155, 2));
                cipherSuite = int.Parse(Pb.U(bytes, pos + 157, 2));
                compression = int.Parse(Pb.U(bytes, pos + 159, 1));
                envelopingFormat = int.Parse(Pb.U(bytes, pos + 160, 1));
                signedEerpRequest = Pb.U(bytes, pos + 161, 1);
                int s = int.Parse(Pb.U(bytes, pos + 162, 3));
                // A zero description length gives an empty description without reading past pos +
                // 165.
                description = (s > 0 ? Pb.F(bytes, pos + 165, s) : "");
            }
        }

        /**
         * Writes the start file command.
         * @param pkt Packet.
         * @param level Protocol level.
         */
        public void Write(OftpPacket pkt, int level)
        {
            // Every WriteField and WriteNumber call throws EdiEngineException 202 when a value
            // exceeds its width, for example a maxRecordSize of 100000 in the five-digit field.
            pkt.WriteString("H");
            pkt.WriteField(virtualFileName, 26, "Virtual Filename");

            if (level >= 2)
            {
                // A reserved gap of 3 or 9 keeps the time ending at offset 48 in both layouts,
                // where Parse expects the user data.
                pkt.WriteField("", 3, "Reserved");
                pkt.WriteField(virtualFileDate, 8, "Viatual File Date");
                pkt.WriteField(virtualFileTime, 10, "Viatual File Time");
            }
            else
            {
                pkt.WriteField("", 9, "Reserved");
                pkt.WriteField(virtualFileDate, 6, "Viatual File Date");
                pkt.WriteField(virtualFileTime, 6, "Viatual File Time");
            }
            pkt.WriteField(userData, 8, "User Data");
            pkt.WriteField(destination, 25, "Destination");
            pkt.WriteField(originator, 25, "Originator");
            // fileFormat must be one character at most: an empty string is padded to a space, and
            // a longer one throws.
            pkt.WriteField(fileFormat, 1, "File Format");
            pkt.WriteNumber(maxRecordSize, 5, "Maximum Record Size");

            if (level < 3)
            {
                pkt.WriteNumber(fileSize, 7, "File Size, 1K blocks");
                pkt.WriteNumber(restartPosition, 9, "Restart Position");
            }
            else
            {
                // The level 3 widths give the offsets Parse uses: original size at 125, restart
                // position at 138 and security level at 155.
                pkt.WriteNumber(fileSize, 13, "File Size, 1K blocks");
                pkt.WriteNumber(originalFileSize, 13, "Original File Size, 1K blocks");
                pkt.WriteNumber(restartPosition, 17, "Restart Position");
                pkt.WriteNumber(securityLevel, 2, "Security Level");
                pkt.WriteNumber(cipherSuite, 2, "Cipher Tuite Selection");
                pkt.WriteNumber(compression, 1, "File compression algorithm");
                pkt.WriteNumber(envelopingFormat, 1, "File enveloping format.");
                pkt.WriteField(signedEerpRequest, 1, "Signed EERP request.");

                // The three-digit length is the byte count of buf, not the character count of
                // description, so more than 999 bytes makes WriteNumber throw.
                byte[] buf = Pb.Dw(description);
                pkt.WriteNumber(buf.Length, 3, "Virtual File Description Length");
                pkt.Write(buf);
            }
        }
    }
}
