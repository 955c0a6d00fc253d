/*
 * Holds one DNS resource record in one of three forms and turns a chosen field into bytes or text.
 * The byte-array constructor keeps a message buffer plus the offset and length of the record data,
 * the string constructor keeps a space-separated text form, and the list constructor keeps
 * prepared field values; GetFieldBytes picks its path by which of these is filled. The static
 * recordTypes table maps a type code to its mnemonic and field names and drives GetFieldCount,
 * GetTypeName, GetFieldName and SetFieldIndex. A field is built only while fieldBuffer.l() is 0
 * and is then reused, and SetFieldIndex calls fieldBuffer.b() when the index changes. Wire-form
 * domain names are read through ReadLabels, which follows compression pointers only backwards.
 */
using System;
using System.Collections;
using System.Drawing.Design;

namespace XmlEncryption
{
	/// <summary>
	///   The Record class.
	/// </summary>
	/// <remarks>
	///   The Record class represents a DNS resource record.
	/// </remarks>
	internal sealed class DnsRecord : MimeEntityBase
	{
		/// <summary>
		/// Indexed by type code 0–255; 27 codes have entries (1–21, 28, 33, 35, 37, 38 and 39), and
		/// a null slot marks a type whose fields cannot be named. Field names are in RDATA order,
		/// e.g. code 15 gives MX with PREFERENCE at index 0 and EXCHANGE at index 1.
		/// </summary>
		private static NameParts[] recordTypes;

		static DnsRecord()
		{
			recordTypes = new NameParts[256];
			for (int i = 0; i < 256; i++)
			{
				recordTypes[i] = null;
			}
			recordTypes[1] = new NameParts("A", new String[] { "ADDRESS" });
			recordTypes[2] = new NameParts("NS", new String[] { "DNAME" });
			recordTypes[3] = new NameParts("MD", new String[] { "MADNAME" });
			recordTypes[4] = new NameParts("MF", new String[] { "MADNAME" });
			recordTypes[5] = new NameParts("CNAME", new String[] { "CNAME" });
			recordTypes[6] = new NameParts("SOA", new String[] { "MNAME","RNAME","SERIAL","REFRESH","RETRY","EXPIRE","MINIMUM" });
			recordTypes[7] = new NameParts("MB", new String[] { "MADNAME" });
			recordTypes[8] = new NameParts("MG", new String[] { "MGMNAME" });
			recordTypes[9] = new NameParts("MR", new String[] { "NEWNAME" });
			recordTypes[10] = new NameParts("NULL", new String[0]);
			recordTypes[11] = new NameParts("WKS", new String[] { "ADDRESS","PROTOCOL","SERVICEMAP" });
			recordTypes[12] = new NameParts("PTR", new String[] { "PTRDNAME" });
			recordTypes[13] = new NameParts("HINFO", new String[] { "CPU","OS" });
			recordTypes[14] = new NameParts("MINFO", new String[] { "RMAILBX","EMAILBX" });
			recordTypes[15] = new NameParts("MX", new String[] { "PREFERENCE","EXCHANGE" });
			recordTypes[16] = new NameParts("TXT", new String[] { "TXT" });
			recordTypes[17] = new NameParts("RP", new String[] { "MBOXDNAME","TXTDNAME" });
			recordTypes[18] = new NameParts("AFSDB", new String[] { "SUBTYPE","HOSTNAME" });
			recordTypes[19] = new NameParts("X25", new String[] { "PSDNADDRESS" });
			recordTypes[20] = new NameParts("ISDN", new String[] { "ISDNADDRESS" });
			recordTypes[21] = new NameParts("RT", new String[] { "PREFERENCE","INTERMEDIATE" });
			recordTypes[28] = new NameParts("AAAA", new String[] { "ADDRESS" });
			recordTypes[33] = new NameParts("SRV", new String[] { "PRIORITY","WEIGHT","PORT","TARGET" });
			recordTypes[35] = new NameParts("NAPTR", new String[] { "ORDER","PRIORITY","FLAGS","SERVICES","REGEXP","REPLACEMENT" });
			recordTypes[37] = new NameParts("CERT", new String[] { "TYPE","KEYTAG","ALGORITHM","CERTIFICATE" });
			recordTypes[38] = new NameParts("A6", new String[] { "PREFIX_LEN","ADDRESS_SUFFIX","PREFIX_NAME" });
			recordTypes[39] = new NameParts("DNAME", new String[] { "DNAME" });
		}

		/// <summary>
		/// -1 means no field chosen yet; GetFieldData and GetFieldText pass it on unchanged, and
		/// the text form then takes its last element.
		/// </summary>
		private int fieldIndex = -1;
		/// <summary>
		/// Non-null only for the wire form; GetName, GetDataLength and GetRecordType read the text
		/// fields whenever it is null.
		/// </summary>
		private byte[] rawData = null;
		/// <summary>
		/// Position in rawData where this record's RDATA begins; wire-form parsing starts here.
		/// </summary>
		private int rDataOffset = 0;
		private String recordName = "";
		private int dataLength = 0;
		private int recordType = 0;
		/// <summary>
		/// Among the parsed fields, only the CERT certificate uses this length, to find where the
		/// record's bytes end.
		/// </summary>
		private int rDataLength = 0;
		/// <summary>
		/// A non-empty list takes precedence over both other forms in GetFieldBytes.
		/// </summary>
		private ArrayList fieldValues = new ArrayList();
		private String textName = null;
		private int textType = 0;
		private int textLength = 0;
		private String textData = null;
		/// <summary>
		/// Holds the current field's bytes between calls so a field is parsed once per index.
		/// </summary>
		private ByteBuffer fieldBuffer = new ByteBuffer();

		public DnsRecord() : base() {}
		public DnsRecord(byte[] bArray, int index, int rDataLength, String name, int dataLength, int type) : base()
		{
			rawData = bArray;
			rDataOffset = index;
			recordName = name;
			this.dataLength = dataLength;
			recordType = type;
			this.rDataLength = rDataLength;
		}
		public DnsRecord(String name, int type, int dataLength, String data) : base()
		{
			textName = name;
			textType = type;
			textLength = dataLength;
			textData = data;
		}
		public DnsRecord(ArrayList values, int rDataLength, String name, int dataLength, int type) : base()
		{
			fieldValues = values;
			recordName = name;
			this.dataLength = dataLength;
			recordType = type;
			this.rDataLength = rDataLength;
		}

		/// <summary>
		///   Returns the record name.
		/// </summary>
		public String GetName()
		{
			return rawData == null ? textName : recordName;
		}

		private bool IsKnownType() {
			// Code 0, negative codes, codes of 256 or more and empty table slots all count as
			// unknown.
			return GetRecordType() > 0 && GetRecordType() < 256 && recordTypes[GetRecordType()] != null;
		}

		/// <summary>
		///   Returns number of fields contained in this record type.
		/// </summary>
		public int GetFieldCount()
		{
			// Unknown types report 0 fields, so SetFieldIndex rejects every index for them.
			return IsKnownType() ? recordTypes[GetRecordType()].Count : 0;
		}

		/// <summary>
		///   Sets the field index.
		/// </summary>
		public void SetFieldIndex(int idx)
		{
			// The valid range is 0 to GetFieldCount()-1; for an MX record 0 and 1 pass and 2
			// throws error 221.
			if (idx < 0 || idx >= GetFieldCount())
			{
				throw new EngineException(221, "Field index out of range.");
			}
			// Setting the same index again keeps the stored field bytes, so repeated reads of one
			// field parse it once.
			if (fieldIndex != idx)
			{
				fieldIndex = idx;
				fieldBuffer.b();
			}
		}

		/// <summary>
		///   Returns field name.
		/// </summary>
		public String GetFieldName()
		{
			return IsKnownType() ? recordTypes[GetRecordType()].Values[fieldIndex] : "";
		}

		/// <summary>
		///   Returns the data length.
		/// </summary>
		public int GetDataLength()
		{
			return rawData == null ? textLength : dataLength;
		}

		/// <summary>
		///   Returns the record type code.
		/// </summary>
		public int GetRecordType()
		{
			return rawData == null ? textType : recordType;
		}

		/// <summary>
		///   Returns the record type name.
		/// </summary>
		public String GetTypeName()
		{
			return IsKnownType() ? recordTypes[GetRecordType()].Name : "";
		}

		/// <summary>
		///   Returns the current field data.
		/// </summary>
		public byte[] GetFieldData()
		{
			return GetFieldBytes(fieldIndex);
		}

		/// <summary>
		/// WKS (11) and SRV (33) values are built in a fresh local buffer on each call and not
		/// stored; position 0 must hold a String and the rest a boxed byte for WKS or a boxed int
		/// for SRV, since unboxing needs the exact type. Other types store the value's ToString()
		/// in fieldBuffer.
		/// </summary>
		public byte[] GetListFieldBytes(int index)
		{
			if (fieldBuffer.l() == 0)
			{
				ByteBuffer ld = new ByteBuffer();
				switch (recordType)
				{
					case 11:
						if (index == 0)
							ld.k((String)fieldValues[index]);
						else
							ld.T((byte)fieldValues[index]);
						return ld.p();
					case 33:
						if (index == 0)
							ld.k((String)fieldValues[index]);
						else
							ld.d((int)fieldValues[index]);
						return ld.p();
				}
				fieldBuffer.k(fieldValues[index].ToString());
			}
			return fieldBuffer.p();
        }

        /// <summary>
        /// Writes the 16-bit group k[i], k[i+1] one nibble at a time, high nibble first, as bArray
        /// entries, dropping leading zero nibbles but always writing the last; bytes 00 0A give one
        /// digit, 01 00 give three, and 00 00 give one.
        /// </summary>
        private void AppendHexSegment(ByteBuffer ob, byte[] k, int i) {
            byte[] bArray = new byte[]{48, 49, 50, 51, 52, 53, 54, 55, 56, 57, 97, 98, 99, 100, 101, 102};
            if ((k[i] & 0xF0) != 0)
                ob.d(bArray[(k[i] >> 4) & 0x0F]);
            if ((k[i] & 0xF0) != 0 || (k[i] & 0x0F) != 0)
                ob.d(bArray[k[i] & 0x0F]);
            if ((k[i] & 0xFF) != 0 || (k[i+1] & 0xF0) != 0)
                ob.d(bArray[(k[i+1] >> 4) & 0x0F]);
            ob.d(bArray[k[i+1] & 0x0F]);

        }

        /// <summary>
        ///   Returns the specified field data.
        /// </summary>
        /// <remarks>
        /// <para>This method is useful for when the Record class is used without a RecordList. In general, you can use the <see cref="SetFieldIndex"/> 
        /// method to index the desired field and then call <see cref="GetFieldData" />.</para>
        /// </remarks>
        public byte[] GetFieldBytes(int index)
        {
            // The list form is tried first, then the text form when rawData is null, and otherwise
            // the wire form.
            if (fieldValues.Count > 0)
            {
                return GetListFieldBytes(index);
            }
            else if (rawData == null)
            {
                // In text form, index selects one element of what Af returns for textData and " ",
                // and any negative index takes the last element.
                if (fieldBuffer.l() == 0)
                {
                    String[] addrs = ByteArrayHelper.Af(textData, " ");
                    String address = index >= 0 ? addrs[index] : addrs[addrs.Length-1];
                    fieldBuffer.l(ByteArrayHelper.AM(address, new char[]{'.'}));
                }
                return fieldBuffer.p();
            }

            // parse bytes into fields
            if (fieldBuffer.l() == 0)
            {
                // Fields that follow one another are parsed in order from the RDATA start, since
                // each begins where the previous ends and domain names vary in length; each
                // multi-field case breaks once the requested index is reached, and any higher
                // index runs through to the last field.
                int pos = rDataOffset;
                switch (recordType)
                {
                    case 1:  // A = address
                        // Each byte is masked to 0–255 and formatted as decimal, so bytes C0 A8 00
                        // 01 give 192, 168, 0 and 1 with '.' between them.
                        fieldBuffer.J(ByteArrayHelper.nL("" + (0xFF & rawData[pos++]))).T((byte) '.');
                        fieldBuffer.J(ByteArrayHelper.nL("" + (0xFF & rawData[pos++]))).T((byte) '.');
                        fieldBuffer.J(ByteArrayHelper.nL("" + (0xFF & rawData[pos++]))).T((byte) '.');
                        fieldBuffer.J(ByteArrayHelper.nL("" + (0xFF & rawData[pos++])));
                        break;

                    // These types hold a single domain name, so index is not consulted.
                    case 2: case 3: case 4: case 5: case 7: case 8: case 9:
                    case 12: case 19: case 20: case 39: // NS, MD, MF, CNAME, MB, MG, MR, PTR, X25, ISDN, DNAME = domain name
                        pos = ReadDomainName(rawData, pos, fieldBuffer);
                        break;

                    case 28:   // AAAA = IPv6 address
                        byte [] cboldColon = ByteArrayHelper.nL(":");
                        byte [] cbnewColon = ByteArrayHelper.nL("::");

                        // Finds the longest run of all-zero 16-bit groups; on equal lengths the
                        // earlier run is kept, because a later run must be strictly longer to
                        // replace it.
                        int addroff = pos;
                        int runIndex = -1;
                        int runCount = 0;
                        int bestIndex = -1;
                        int bestCount = 0;
                        for (int i = 0; i < 8; i++) {
                            if (rawData[addroff + i*2] == 0 && rawData[addroff + i*2 + 1] == 0) {
                                if (runIndex == -1) {
                                    runIndex = i;
                                    runCount = 1;
                                }
                                else {
                                    runCount++;
                                }
                            }
                            else if (runIndex != -1) {
                                if (bestIndex == -1 || runCount > bestCount) {
                                    bestIndex = runIndex;
                                    bestCount = runCount;
                                }
                                runIndex = -1;
                            }
                        }
                        // A run reaching group 7 is closed here, since inside the loop a run is
                        // only closed when a non-zero group follows it.
                        if (runIndex != -1) {
                            if (bestIndex == -1 || runCount > bestCount) {
                                bestIndex = runIndex;
                                bestCount = runCount;
                            }
                        }

                        // a single zero segment is not compacted
                        if (bestIndex != -1 && bestCount < 2)
                            bestIndex = -1;

                        // IPv4-compatible and IPv4-mapped addresses end in dotted notation
                        if (bestIndex == 0 && (bestCount == 6 || bestCount == 5 && rawData[addroff + 10] == (byte)0xFF && rawData[addroff + 10 + 1] == (byte)0xFF)) {
                            // With bestCount 6, groups 0–5 are zero and the last four bytes follow
                            // the double colon as dotted decimal, e.g. ::192.168.0.1.
                            fieldBuffer.I(cbnewColon);
                            if (bestCount == 5)
                                fieldBuffer.I(ByteArrayHelper.nL(""));
                            fieldBuffer.J(ByteArrayHelper.nL("" + (0xFF & rawData[addroff + 12])));
                            fieldBuffer.T((byte) '.');
                            fieldBuffer.J(ByteArrayHelper.nL("" + (0xFF & rawData[addroff + 12 + 1])));
                            fieldBuffer.T((byte) '.');
                            fieldBuffer.J(ByteArrayHelper.nL("" + (0xFF & rawData[addroff + 12 + 2])));
                            fieldBuffer.T((byte) '.');
                            fieldBuffer.J(ByteArrayHelper.nL("" + (0xFF & rawData[addroff + 12 + 3])));
                        }
                        else {
                            // Example: groups 2001 0db8 0 0 0 0 0 1 give bestIndex 2 and bestCount
                            // 5; at i=2 one ':' is written, i jumps to 7, and the usual ':' before
                            // group 7 makes the second, giving 2001:db8::1. When the run reaches
                            // the end, i becomes 8 and the second ':' is written at once, so 1 0 0
                            // 0 0 0 0 0 gives 1:: and all zeros give ::.
                            for (int i = 0; i < 8; i++) {
                                if (i == bestIndex) {
                                    fieldBuffer.J(cboldColon);
                                    i += bestCount;
                                    if (i == 8) {
                                        fieldBuffer.J(cboldColon);
                                        break;
                                    }
                                }

                                if (i != 0)
                                    fieldBuffer.J(cboldColon);

                                AppendHexSegment(fieldBuffer, rawData, addroff + i*2);

                            }
                        }

                        break;

                    // SOA: two domain names (MNAME, RNAME), then five numbers of 4 bytes each,
                    // with pos advancing 4 per number.
                    case 6: // SOA = start of authority
                        pos = ReadDomainName(rawData, pos, fieldBuffer);
                        if (index == 0) {
                            break;
                        }
                        pos = ReadDomainName(rawData, pos, fieldBuffer);
                        if (index == 1) {
                            break;
                        }
                        fieldBuffer.b(); fieldBuffer.J(ByteArrayHelper.nL("" + ByteArrayHelper.U(rawData, pos, 4))); pos += 4;
                        if (index == 2) {
                            break;
                        }
                        fieldBuffer.b(); fieldBuffer.J(ByteArrayHelper.nL("" + ByteArrayHelper.U(rawData, pos, 4))); pos += 4;
                        if (index == 3) {
                            break;
                        }
                        fieldBuffer.b(); fieldBuffer.J(ByteArrayHelper.nL("" + ByteArrayHelper.U(rawData, pos, 4))); pos += 4;
                        if (index == 4) {
                            break;
                        }
                        fieldBuffer.b(); fieldBuffer.J(ByteArrayHelper.nL("" + ByteArrayHelper.U(rawData, pos, 4))); pos += 4;
                        if (index == 5) {
                            break;
                        }
                        fieldBuffer.b(); fieldBuffer.J(ByteArrayHelper.nL("" + ByteArrayHelper.U(rawData, pos, 4))); pos += 4;
                        break;

                    case 16: // TXT
                        // Only the first character-string is read: its first byte gives the length
                        // of the text after it, e.g. 05 followed by five bytes.
                        fieldBuffer.b(); fieldBuffer.J(ByteArrayHelper.p(rawData, pos + 1, rawData[pos] & 0xFF));
                        pos += rawData[pos] + 1;
                        break;

                    case 13: // HINFO = host info
                        // HINFO holds two such length-prefixed strings, CPU then OS; the masked
                        // length moves pos past the first.
                        fieldBuffer.b(); fieldBuffer.J(ByteArrayHelper.p(rawData, pos + 1, rawData[pos] & 0xFF));
                        pos += (rawData[pos] & 0xFF) + 1;
                        if (index == 0) {
                            break;
                        }
                        fieldBuffer.b(); fieldBuffer.J(ByteArrayHelper.p(rawData, pos + 1, rawData[pos] & 0xFF));
                        pos += (rawData[pos] & 0xFF) + 1;
                        break;
                    // MINFO (14) and RP (17) are two domain names in a row.
                    case 14: case 17:
                        pos = ReadDomainName(rawData, pos, fieldBuffer);
                        if (index == 0) {
                            break;
                        }
                        pos = ReadDomainName(rawData, pos, fieldBuffer);
                        break;
                    case 15: case 18: case 21: // MX, AFSDB, RT
                        // A 2-byte number, preference or subtype, comes before the domain name.
                        fieldBuffer.J(ByteArrayHelper.nL("" + ByteArrayHelper.U(rawData, pos, 2)));
                        pos += 2;
                        if (index == 0) {
                            break;
                        }
                        pos = ReadDomainName(rawData, pos, fieldBuffer);
                        break;
                    case 11: // WKS
                        fieldBuffer.J(ByteArrayHelper.nL("" + (0xFF & rawData[pos++]))).T((byte) '.');
                        fieldBuffer.J(ByteArrayHelper.nL("" + (0xFF & rawData[pos++]))).T((byte) '.');
                        fieldBuffer.J(ByteArrayHelper.nL("" + (0xFF & rawData[pos++]))).T((byte) '.');
                        fieldBuffer.J(ByteArrayHelper.nL("" + (0xFF & rawData[pos++])));
                        if (index == 0) {
                            break;
                        }
                        fieldBuffer.b(); fieldBuffer.J(ByteArrayHelper.nL("" + (0xFF & rawData[pos++])));
                        if (index == 1) {
                            break;
                        }
                        fieldBuffer.b();
                        // From here each set bit, read from the high bit of each byte onward,
                        // contributes its bit position counted from the start of the bitmap as a
                        // port, so a first bitmap byte 0x41 gives ports 1 and 7 and a second byte
                        // 0x80 gives port 8.
                        byte mask = 0x80;
                        int port = 0;
                        for (; pos < rawData.Length; pos++) {
                            for (int i = 0; i < 8; port++, i++) {
                                if ((rawData[pos] & (mask >> i)) != 0) {
                                    if (fieldBuffer.l() > 0)
                                        fieldBuffer.T((byte) ' ');
                                    fieldBuffer.J(ByteArrayHelper.nL("" + port));
                                }
                            }
                        }
                        break;
                    case 33: // SRV
                        // SRV: priority, weight and port take 2 bytes each, then the target domain
                        // name.
                        fieldBuffer.J(ByteArrayHelper.nL("" + ByteArrayHelper.U(rawData, pos, 2))); pos += 2;
                        if (index == 0) {
                            break;
                        }
                        fieldBuffer.b(); fieldBuffer.J(ByteArrayHelper.nL("" + ByteArrayHelper.U(rawData, pos, 2))); pos += 2;
                        if (index == 1) {
                            break;
                        }
                        fieldBuffer.b(); fieldBuffer.J(ByteArrayHelper.nL("" + ByteArrayHelper.U(rawData, pos, 2))); pos += 2;
                        if (index == 2) {
                            break;
                        }
                        pos = ReadDomainName(rawData, pos, fieldBuffer);
                        break;
                    case 35: // NAPTR
                        // NAPTR: two 2-byte numbers, then four fields each read with
                        // ReadDomainName.
                        fieldBuffer.J(ByteArrayHelper.nL("" + ByteArrayHelper.U(rawData, pos, 2))); pos += 2;
                        if (index == 0) {
                            break;
                        }
                        fieldBuffer.b(); fieldBuffer.J(ByteArrayHelper.nL("" + ByteArrayHelper.U(rawData, pos, 2))); pos += 2;
                        if (index == 1) {
                            break;
                        }
                        pos = ReadDomainName(rawData, pos, fieldBuffer);
                        if (index == 2) {
                            break;
                        }
                        pos = ReadDomainName(rawData, pos, fieldBuffer);
                        if (index == 3) {
                            break;
                        }
                        pos = ReadDomainName(rawData, pos, fieldBuffer);
                        if (index == 4) {
                            break;
                        }
                        pos = ReadDomainName(rawData, pos, fieldBuffer);
                        break;
                     case 37: // CERT
                        // CERT: type (2 bytes), key tag (2) and algorithm (1) use 5 bytes, so the
                        // certificate field ends at pos + rDataLength - 5, the record's end; with
                        // rDataLength 100 it is 95 bytes.
                        fieldBuffer.J(ByteArrayHelper.nL("" + ByteArrayHelper.U(rawData, pos, 2))); pos += 2;
                        if (index == 0) {
                            break;
                        }
                        fieldBuffer.b(); fieldBuffer.J(ByteArrayHelper.nL("" + ByteArrayHelper.U(rawData, pos, 2))); pos += 2;
                        if (index == 1) {
                            break;
                        }
                        fieldBuffer.b(); fieldBuffer.J(ByteArrayHelper.nL("" + ByteArrayHelper.U(rawData, pos, 1))); pos += 1;
                        if (index == 2) {
                            break;
                        }
                        fieldBuffer.b(); fieldBuffer.v(rawData, pos, pos + rDataLength - 5);
                        break;
                    case 38: // A6
                        int suffixlen = ByteArrayHelper.U(rawData, pos, 1);
                        fieldBuffer.b(); fieldBuffer.J(ByteArrayHelper.nL("" + suffixlen));
                        if (index == 0) {
                            break;
                        }

                        pos++;
                        fieldBuffer.b(); fieldBuffer.J(ByteArrayHelper.nL(ByteArrayHelper.Z(rawData, pos, 16 - suffixlen)));
                        if (index == 1) {
                            break;
                        }

                        ReadDomainName(rawData, 16, fieldBuffer);
                        break;
                    default:
                        // Every type without a case above throws 223, table entries such as NULL
                        // (10) included.
                        String msg = "Unknown record type (can't parse fields).";
                        throw new EngineException(223, msg);
                }
            }

            return fieldBuffer.p();
        }

        /// <summary>
        ///   Returns the value of the current field of the Record as text.
        /// </summary>
        public String GetFieldText()
        {
            // The CERT certificate field (type 37, index 3) passes through ByteArrayHelper.r with
            // 8 before text conversion; every other field is converted directly.
            byte[] data = GetFieldBytes(fieldIndex);
            if (recordType == 37 && fieldIndex == 3) {
                return ByteArrayHelper.nT(ByteArrayHelper.r(8, data));
            }
            else
                return ByteArrayHelper.nT(data);
        }

        /// <summary>
        /// Calls output.b() before reading, reads the whole label sequence with keep true, and
        /// returns the position just after the name where it is stored at offset, not after any
        /// pointer target.
        /// </summary>
        private static int ReadDomainName(byte[] buf, int offset, ByteBuffer output)
        {
            output.b();
            return ReadLabels(buf, offset, output, true);
        }

        private static int ReadLabels(byte[] buf, int offset, ByteBuffer output, bool keep)
        {
            // The starting offset is also the first limit, so a pointer inside this name must
            // point before where the name starts.
            return ReadLabels(buf, offset, output, keep, offset);
        }

        // limit is the start of the label sequence being read; compression pointers must refer to an earlier position
        private static int ReadLabels(byte[] buf, int offset, ByteBuffer output, bool keep, int limit)
        {
            // Out-of-range offsets, and below truncated pointers or labels, return buf.Length
            // instead of throwing.
            if (offset >= buf.Length || offset < 0)
            {
                return buf.Length;
            }

            if (buf[offset] == 0)
            {
                return offset + 1;
            }
            else if ((buf[offset] & 0xC0) != 0)
            {
                // compression pointer
                if (offset + 1 >= buf.Length)
                {
                    return buf.Length;
                }
                // The low 6 bits of the first byte and the next byte form the target offset, e.g.
                // C0 0C points to offset 12.
                int nextOffset = 256 * (buf[offset] & 0x3F) + buf[offset + 1];
                // The target becomes the new limit, so each jump goes strictly lower and pointers
                // cannot loop forever; a pointer at or past limit is skipped, which leaves the
                // name cut short. Example: a name at 20 is 03 w w w C0 0C and offset 12 holds 07
                // example 03 com 00; reading from 20 gives www, jumps to 12 (below 20) for example
                // and com, and returns 26.
                if (nextOffset < limit)
                {
                    ReadLabels(buf, nextOffset, output, keep, nextOffset);
                }
                return offset + 2;
            }
            else
            {
                int end = offset + 1 + buf[offset];
                if (end > buf.Length)
                {
                    return buf.Length;
                }
                // A '.' goes before each label except when output.l() is still 0 after
                // ReadDomainName's b() call.
                if (output.l() > 0)
                {
                    output.T((byte) '.');
                }
                output.v(buf, offset + 1, end);
                // With keep false only one label is read and the position after it returned.
                if (!keep)
                {
                    return end;
                }
                else
                {
                    return ReadLabels(buf, end, output, keep, limit);
                }
            }
        }

        /// <summary>
        /// MemberwiseClone is shallow, so the copy shares rawData, fieldValues and fieldBuffer with
        /// the original, and field bytes stored by one can be returned by the other.
        /// </summary>
        public override Object Clone()
        {
            return this.MemberwiseClone();
        }

    }
}
