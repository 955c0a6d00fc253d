/*
 * Holds one DNS resource record and turns its data into per-field byte values. The data can come
 * from a raw message buffer, a space-separated text line, or a prepared value list. A static table
 * keyed by type code gives each type's name and field names, and IsKnownType, GetFieldCount,
 * GetFieldName and GetTypeName read from it. Callers choose a field with SetFieldIndex or
 * GetFieldValueByName, and ParseField then writes that field into fieldBuffer. That buffer is
 * reused while its _a7F() is non-zero; SetFieldIndex calls _3vf on it when the index changes.
 * Domain names are read by ParseName, which follows compression pointers.
 */
#pragma warning disable 1591

using System;

namespace CertificateTools {
	/// <summary>
	/// Name and ordered field names of one record type; the position of a name in FieldNames is the
	/// field index used by DnsResourceRecord.
	/// </summary>
	internal class RecordTypeInfo {
		public int FieldCount;
		public string Name = "";
		public string[] FieldNames = {};

		internal RecordTypeInfo(string name, string[] fieldNames) {
			Name = name;
			// FieldCount always equals FieldNames.Length, since both are set from the same array
			// here.
			FieldCount = fieldNames.Length;
			FieldNames = fieldNames;
		}
	}
	internal class DnsResourceRecord : CloneableBase {
		/// <summary>
		/// Type codes are the numeric DNS type values and index recordTypes directly;
		/// MaxRecordTypes (256) sizes that table and also serves as the 256 multiplier when
		/// ParseName rebuilds a compression pointer.
		/// </summary>
		public const int
			TypeA = 1,
			TypeNs = 2,
			TypeMd = 3,
			TypeMf = 4,
			TypeCname = 5,
			TypeSoa = 6,
			TypeMb = 7,
			TypeMg = 8,
			TypeMr = 9,
			TypeNull = 10,
			TypeWks = 11,
			TypePtr = 12,
			TypeHinfo = 13,
			TypeMinfo = 14,
			TypeMx = 15,
			TypeTxt = 16,
			TypeRp = 17,
			TypeAfsdb = 18,
			TypeX25 = 19,
			TypeIsdn = 20,
			TypeRt = 21,
			TypeAaaa = 28,
			TypeSrv = 33,
			TypeNaptr = 35,
			TypeCert = 37,
			TypeA6 = 38,
			TypeDname = 39,
			HexDigitD = 100,
			TypeAxfr = 252,
			MaxRecordTypes = 256;

		/// <summary>
		/// One slot per possible type code 0..255; only the codes filled in the static constructor
		/// count as known.
		/// </summary>
		private static RecordTypeInfo[] recordTypes = new RecordTypeInfo[MaxRecordTypes];
		static DnsResourceRecord() {
			// Codes with no entry below, such as 22 to 27, 0 and 252, stay null, so IsKnownType
			// reports them as unknown.
			for( int i = 0; i < MaxRecordTypes; i++ ) {
				recordTypes[i] = null;
			}

			recordTypes[TypeA]  = new RecordTypeInfo("A"    , new string[] {"ADDRESS"} );
			recordTypes[TypeNs]  = new RecordTypeInfo("NS"   , new string[] {"DNAME"  } );
			recordTypes[TypeMd]  = new RecordTypeInfo("MD"   , new string[] {"MADNAME"} );
			recordTypes[TypeMf]  = new RecordTypeInfo("MF"   , new string[] {"MADNAME"} );
			recordTypes[TypeCname] = new RecordTypeInfo("CNAME", new string[] {"CNAME"  } );
			recordTypes[TypeSoa]  = new RecordTypeInfo("SOA"  , new string[] {"MNAME", "RNAME", "SERIAL", "REFRESH", "RETRY", "EXPIRE", "MINIMUM"  } );
			recordTypes[TypeMb]  = new RecordTypeInfo("MB"   , new string[] {"MADNAME"} );
			recordTypes[TypeMg]  = new RecordTypeInfo("MG"   , new string[] {"MGMNAME"} );
			recordTypes[TypeMr]  = new RecordTypeInfo("MR"   , new string[] {"NEWNAME"} );
			recordTypes[TypeNull] = new RecordTypeInfo("NULL", new string[] { } );
			recordTypes[TypeWks] = new RecordTypeInfo("WKS" , new string[] {"ADDRESS", "PROTOCOL", "SERVICEMAP" } );
			recordTypes[TypePtr] = new RecordTypeInfo("PTR" , new string[] {"PTRDNAME"} );
			recordTypes[TypeHinfo] = new RecordTypeInfo("HINFO", new string[] {"CPU", "OS" } );
			recordTypes[TypeMinfo] = new RecordTypeInfo("MINFO", new string[] {"RMAILBX", "EMAILBX" } );
			recordTypes[TypeMx] = new RecordTypeInfo("MX", new string[] {"PREFERENCE", "EXCHANGE"} );
			recordTypes[TypeTxt] = new RecordTypeInfo("TXT", new string[] {"TXT"} );
			recordTypes[TypeRp]  = new RecordTypeInfo("RP"   , new string[] {"MBOXDNAME", "TXTDNAME"} );
			recordTypes[TypeAfsdb] = new RecordTypeInfo("AFSDB", new string[] {"SUBTYPE", "HOSTNAME"} );
			recordTypes[TypeX25] = new RecordTypeInfo("X25", new string[] {"PSDNADDRESS"} );
			recordTypes[TypeIsdn] = new RecordTypeInfo("ISDN", new string[] {"ISDNADDRESS"} );
			recordTypes[TypeRt]   = new RecordTypeInfo("RT"   , new string[] {"PREFERENCE", "INTERMEDIATE"} );

			recordTypes[TypeAaaa] = new RecordTypeInfo("AAAA", new string[] {"ADDRESS"} );
			recordTypes[TypeSrv] = new RecordTypeInfo("SRV" , new string[] {"PRIORITY", "WEIGHT", "PORT", "TARGET"} );
			recordTypes[TypeNaptr] = new RecordTypeInfo("NAPTR", new string[] {"ORDER", "PRIORITY", "FLAGS", "SERVICES", "REGEXP", "REPLACEMENT"} );

			recordTypes[TypeCert] = new RecordTypeInfo("CERT",    new string[] {"TYPE", "KEYTAG", "ALGORITHM", "CERTIFICATE"} );
			recordTypes[TypeA6]   = new RecordTypeInfo("A6"  ,    new string[] {"PREFIX_LEN", "ADDRESS_SUFFIX", "PREFIX_NAME" } );
			recordTypes[TypeDname]   = new RecordTypeInfo("DNAME",    new string[] {"DNAME" } );
		}

		/// <summary>
		/// Starts at -1, meaning no field is chosen yet; SetFieldIndex only accepts
		/// 0..GetFieldCount()-1.
		/// </summary>
		private int fieldIndex = -1;
		private string name = "";
		/// <summary>
		/// Filled only by the list constructor; when non-empty, ParseField takes its values in
		/// place of decoding data or textData.
		/// </summary>
		private System.Collections.ArrayList values = new System.Collections.ArrayList();
		private ByteBuffer2 fieldBuffer = new ByteBuffer2();

		public DnsResourceRecord() {
		}
		/// <summary>
		/// Wire form: the record's data is the dataLength bytes at offset inside the whole message,
		/// which is kept so name pointers can reach earlier parts of it.
		/// </summary>
		public DnsResourceRecord(byte[] messageData, int offset, int length, string recordName, int classValue, int typeValue) {
			data = messageData;
			dataOffset = offset;
			name = recordName;
			recordClass = classValue;
			recordType = typeValue;
			dataLength = length;
		}
		/// <summary>
		/// Text form: data stays null, so every getter falls back to the text fields and ParseField
		/// splits text on spaces.
		/// </summary>
		public DnsResourceRecord(string recordName, int typeValue, int classValue, string text) {
			textName = recordName;
			textType = typeValue;
			textClass = classValue;
			textData = text;
		}
		/// <summary>
		/// List form sets both the wire and the text name, type and class, but leaves data null, so
		/// the getters return the text copies.
		/// </summary>
		public DnsResourceRecord(System.Collections.ArrayList list, int length, string recordName, int classValue, int typeValue) {
			values = list;
			name = recordName;
			textName = recordName;
			textType = typeValue;
			textClass = classValue;
			recordClass = classValue;
			recordType = typeValue;
			dataLength = length;
		}

		private byte[] data;
		private int dataOffset;
		private int recordClass;
		private int recordType;
		private int dataLength;

		string textName;
		int textType;
		int textClass;
		string textData;

		// A record names no charset: its text is decoded with the default (UTF-8).
		public string GetCharset() { return ""; }
		/// <summary>
		/// Wire records pass the record's byte range to _cQj; text records pass textData to _txA.
		/// </summary>
		public byte[] GetBytes() {
			if( data != null ) {
				return StringUtil._cQj( data, dataOffset, dataLength );
			}
			return StringUtil._txA( textData );
		}
		public string GetName() {
			if( data != null ) {
				return name;
			}
			return textName;
		}

		private bool IsKnownType() {
			// Known means the type is in 1..255 and has a table entry; unknown types report zero
			// fields and empty names.
			return GetRecordType() > 0 && GetRecordType() < MaxRecordTypes && recordTypes[GetRecordType()] != null;
		}
		public int GetFieldCount() {
			if( !IsKnownType() ) {
				return 0;
			}
			return recordTypes[GetRecordType()].FieldCount;
		}

		public int GetFieldIndex() {
			return fieldIndex;
		}
		public void SetFieldIndex(int index) {
			// For unknown types GetFieldCount is 0, so every index is rejected with error 221.
			if( index < 0 || index >= GetFieldCount() ) {
				throw new NativeException(221, "Field index out of range.");
			}
			// Resetting the buffer only on a real change keeps the cached bytes when the same
			// index is set again.
			if( fieldIndex != index ) {
				fieldIndex = index;

				fieldBuffer._3vf();
			}
		}

		public string GetFieldName() {
			if( !IsKnownType() ) {
				return "";
			}

			// Uses the current fieldIndex as it stands, so a field must have been chosen first.
			return recordTypes[GetRecordType()].FieldNames[fieldIndex];
		}

		public int GetClass() {
			if( data != null ) {
				return recordClass;
			}
			return textClass;
		}
		public int GetRecordType() {
			if( data != null ) {
				return recordType;
			}
			return textType;
		}

		public string GetTypeName() {
			if( !IsKnownType() ) {
				return "";
			}

			return recordTypes[GetRecordType()].Name;
		}

		public byte[] GetCurrentFieldValue() {
			return ParseField( fieldIndex );
		}
		public byte[] GetFieldValueByName(string fieldName) {
			// Names are compared with _8pC; a match also becomes the current field, so later
			// GetCurrentFieldValue calls return the same value.
			string[] names = recordTypes[ GetRecordType() ].FieldNames;
			for( int i = 0; i < names.Length; i++ ) {
				if( StringUtil._8pC( fieldName, names[i] ) ) {
					SetFieldIndex(i);
					return ParseField(i);
				}
			}
			throw new NativeException(221, "No such field exists for this record type.");
		}
		public byte[] GetListValue(int index) {
			// Only builds a value when fieldBuffer's _a7F() returns 0; otherwise the earlier
			// cached bytes are returned.
			if( fieldBuffer._a7F() == 0 ) {
				ByteBuffer2 listBuffer = new ByteBuffer2();

				switch( recordType ) {
				// WKS list values hold a string at index 0 and bytes after it; the result goes
				// into a fresh listBuffer and is not cached.
				case (TypeWks):
					if( index == 0 )
						listBuffer._SKB((string)values[index]);
					else
						listBuffer._dmE((byte)values[index]);
					return listBuffer._abG();
				// SRV list values hold ints at indexes 0 to 2 and the target string at 3, also
				// returned uncached.
				case (TypeSrv):
					if( index == 3 )
						listBuffer._SKB((string)values[index]);
					else
						listBuffer._Ebg((int)values[index]);
					return listBuffer._abG();
				default:
					// All other types write the value's ToString into fieldBuffer, so it is reused
					// by later calls.
					fieldBuffer._SKB(values[index].ToString());
					break;
				}
			}
			return fieldBuffer._abG();
		}
		/// <summary>
		/// Writes one 16-bit block from two bytes as lowercase hex without leading zeros; for
		/// example 0x0d,0xb8 gives "db8", 0x00,0x01 gives "1" and 0x01,0x00 gives "100".
		/// </summary>
		private void AppendHexBlock( ByteBuffer2 buffer, byte[] source, int offset) {
			byte[] hexDigits = {(byte)'0', (byte)'1', (byte)'2', (byte)'3', (byte)'4', (byte)'5', (byte)'6', (byte)'7', (byte)'8', (byte)'9', (byte)'a', (byte)'b', (byte)'c', (byte)'d', (byte)'e', (byte)'f'};

			if( (source[offset] & 0xF0) != 0 ) {
				buffer._Ebg( hexDigits[ (source[offset] >> 4) & 0x0f ]);
			}
			if( (source[offset] & 0xF0) != 0 ||  (source[offset] & 0x0f) != 0) {
				buffer._Ebg( hexDigits[ source[offset] & 0x0f ]);
			}

			// The high nibble of the second byte is written if the first byte is non-zero, since
			// any digit before it makes its zero significant.
			if ( (source[offset] & 0xff) != 0 || (source[offset+1] & 0xF0) != 0) {
				buffer._Ebg( hexDigits[ (source[offset+1] >> 4) & 0x0f ]);
			}
			// The last nibble is always written, so an all-zero block still gives "0".
			buffer._Ebg (hexDigits[ (source[offset+1]) & 0x0f ]);
		}

		/// <summary>
		/// Decodes field index of the record into fieldBuffer. Fields are read in order: the nested
		/// index checks walk past earlier fields to reach pos of the wanted one, and each later
		/// step calls _3vf before writing, so the buffer ends with the requested field.
		/// </summary>
		public byte[] ParseField(int index) {
			if( values.Count > 0 ) {
				return GetListValue(index);
			}
			if (data == null) {
				if( fieldBuffer._a7F() == 0) {
					// Text form keeps only the data part: fields are split on single spaces, and a
					// negative index takes the last piece, which is then passed to _TOD with '.'.
					string[] fields = StringUtil._JUe(textData, " ");
					string field = (index >= 0) ? fields[index] : fields[fields.Length-1];
					fieldBuffer._CeJ( StringUtil._TOD(field, new char[]{'.'}) );
				}
				return fieldBuffer._abG();
			}
			
			if( fieldBuffer._a7F() == 0) {
				int pos = dataOffset;

				switch( recordType ) {
				case TypeA:			// A
					// Four bytes written as dotted decimal, for example C0 A8 00 01 gives
					// 192.168.0.1.
					fieldBuffer._j6j( StringUtil._txA( ((int)data[pos++] & 0xff) .ToString() ?? "") )._dmE(0x2e);
					fieldBuffer._j6j( StringUtil._txA( ((int)data[pos++] & 0xff) .ToString() ?? "") )._dmE(0x2e);
					fieldBuffer._j6j( StringUtil._txA( ((int)data[pos++] & 0xff) .ToString() ?? "") )._dmE(0x2e);
					fieldBuffer._j6j( StringUtil._txA( ((int)data[pos++] & 0xff) .ToString() ?? "") );
					break;
				case TypeNs:			// NS
				case TypeMd:			// MD
				case TypeMf:			// MF
				case TypeCname:			// CNAME
				case TypeMb:			// MB
				case TypeMg:			// MG
				case TypeMr:			// MR
				case TypePtr:			// PTR
				case TypeX25:			// X25
				case TypeIsdn:			// ISDN
				// All these types hold a single domain name that begins at the record's data.
				case TypeDname:
					{
						pos = ReadName(data, pos, fieldBuffer);
					}
					break;
				case TypeSoa:			// SOA
					{
						pos = ReadName( data, pos, fieldBuffer );					// MNAME		<domain-name>
						// Index 0 stops after MNAME; for index 3, for example, MNAME, RNAME,
						// SERIAL and REFRESH are read and the buffer is left with REFRESH.
						if( index != 0 ) {
							pos = ReadName( data, pos, fieldBuffer );				// RNAME		<domain-name>
							if( index != 1 ) {
								fieldBuffer._3vf();
								fieldBuffer._j6j( StringUtil._txA( StringUtil._NYD( data, pos, 4 ) .ToString() ?? "") );	// SERIAL		32 bit in progressive format
								pos+=4;
								if( index != 2 ) {
									fieldBuffer._3vf();
									fieldBuffer._j6j( StringUtil._txA( StringUtil._NYD( data, pos, 4 ) .ToString() ?? "") );	// REFRESH	32 bit
									pos+=4;
									if( index != 3 ) {
										fieldBuffer._3vf();
										fieldBuffer._j6j( StringUtil._txA( StringUtil._NYD( data, pos, 4 ) .ToString() ?? "") );	// RETRY		32 bit
										pos+=4;
										if( index != 4 ) {
											fieldBuffer._3vf();
											fieldBuffer._j6j( StringUtil._txA( StringUtil._NYD( data, pos, 4 ) .ToString() ?? "") );	// EXPIRE		32 bit
											pos+=4;
											if( index != 5 ) {
												fieldBuffer._3vf();
												fieldBuffer._j6j( StringUtil._txA( StringUtil._NYD( data, pos, 4 ) .ToString() ?? "") );	// MINIMUM	32 bit
												pos+=4;
											}
										}
									}
								}
							}
						}
					}
					break;
				case TypeAaaa:			// AAAA - ipv6 (more standard output)
					{
					byte[] colon = StringUtil._txA(":");
					byte[] doubleColon = StringUtil._txA("::");
					int start = pos;
					int block;
					// Finds the longest run of all-zero 16-bit blocks to shorten to "::"; the
					// strict ">" keeps the earliest run when lengths tie.
					int bestStart = -1;
					int bestLength = 0;
					int runStart = -1;
					int runLength = 0;
					for( block = 0; block < 8; block++ ) {
						if( data[start + (block * 2)] == 0 && data[start + (block*2) + 1] == 0 ) {
							// zero byte, count zero blocks
							if( runStart == -1 ) {
								runStart = block;
								runLength = 1;
							}
							else {
								runLength++;							
							}
						}
						else {
							// non-zero, check for segment end
							if( runStart != -1 ) {
								if( bestStart == -1 ||runLength > bestLength ) {
									bestStart = runStart;
									bestLength = runLength;
								}
								runStart = -1;
							}
						}
					}
					// zero byte at end check
					if( runStart != -1 ) {
						if( bestStart == -1 || runLength > bestLength ) {
							bestStart = runStart;
							bestLength = runLength;
						}
					}

					if( bestStart != -1 ) {
						// A single zero block is written as "0" and not shortened.
						if( bestLength < 2 ) {
							// only 1 block, not valid so don't compress
							bestStart = -1;
 						}
					}

					// A zero run from the start covering 6 blocks, or 5 blocks followed by an ffff
					// block, is written with the last four bytes as a dotted IPv4 quad after the
					// colon prefix.
					if( bestStart == 0 ) {
						// condensed from start. check for v4 compression
						if(   (bestLength == 6)
							||  ( (bestLength == 5) && ( (data[start + (5*2)]&0xff) == 0xff) && ((data[start + (5*2)+1]&0xff) == 0xff) ) ) {
							fieldBuffer._tQC( doubleColon );
						
							if( bestLength == 5 ) {
								fieldBuffer._tQC( StringUtil._txA("::ffff:") );
							}
							fieldBuffer._j6j( StringUtil._txA( ((int)data[start + (6*2)] & 0xff) .ToString() ?? "") );
							fieldBuffer._dmE(0x2e);
							fieldBuffer._j6j( StringUtil._txA( ((int)data[start + (6*2) + 1] & 0xff) .ToString() ?? "") );
							fieldBuffer._dmE(0x2e);
							fieldBuffer._j6j( StringUtil._txA( ((int)data[start + (6*2) + 2] & 0xff) .ToString() ?? "") );
							fieldBuffer._dmE(0x2e);
							fieldBuffer._j6j( StringUtil._txA( ((int)data[start + (6*2) + 3] & 0xff) .ToString() ?? "") );

							break;
						}
					}

					// Example 2001:db8:0:0:0:0:0:1 has bestStart 2 and length 5: blocks 0 and 1
					// give "2001:db8", block 2 writes ":" and jumps to 7, then ":1" is added,
					// giving 2001:db8::1.
					for( block = 0; block < 8; block++ ) {
						if( block == bestStart ) {
							fieldBuffer._j6j( colon );
							block	+= bestLength;
							// A run that reaches the end needs a second colon, for example fe80
							// followed by seven zero blocks gives "fe80::".
							if( block == 8 ) {
								fieldBuffer._j6j( colon );
								break;
							}
						}
						if( block != 0 ) {
							fieldBuffer._j6j( colon );
						}
						AppendHexBlock( fieldBuffer, data, (start + (block*2)) );
					}
					}
					break;

				case TypeCert:			// CERT
					{
						fieldBuffer._j6j( StringUtil._txA( StringUtil._NYD( data, pos, 2 ) .ToString() ?? "") );	// TYPE		16 bit
						pos+=2;
						if( index != 0 ) {
							fieldBuffer._3vf();
							fieldBuffer._j6j( StringUtil._txA( StringUtil._NYD( data, pos, 2 ) .ToString() ?? "") );	// KEYTAG		16 bit
							pos+=2;
							if( index != 1 ) {
								fieldBuffer._3vf();
								fieldBuffer._j6j( StringUtil._txA( StringUtil._NYD( data, pos, 1 ) .ToString() ?? "") );	// ALGORITHM	8 bit
								pos++;
								if( index != 2 ) {
									fieldBuffer._3vf();
									// The certificate is whatever follows the 5 header bytes (2
									// type, 2 key tag, 1 algorithm) up to the record end.
									fieldBuffer._fBg( data, pos, pos + dataLength - 5 );	// CERTIFICATE
								}
							}
						}
					}
					break;

				case TypeA6:			// A6
					{
						int prefixLength = StringUtil._NYD( data, pos, 1 );
						fieldBuffer._3vf();
						fieldBuffer._j6j( StringUtil._txA( prefixLength.ToString() ?? "") );	// PREFIX_LEN		8 bit		0-128
						if( index != 0 ) {
							pos++;
							// Suffix bytes are the prefix-free bits rounded up to whole bytes, for
							// example prefix 64 gives (64+7)/8 = 8 bytes, prefix 0 gives 16 and
							// prefix 128 gives 0.
							int suffixLength = (128 - prefixLength + 7) / 8;
							fieldBuffer._3vf();
							fieldBuffer._j6j( StringUtil._txA( StringUtil._5Jc( data, pos, suffixLength ) ?? "") );	// ADDRESS_SUFFIX
							if( index != 1 ) {
								// PREFIX_NAME starts right after the suffix; pos is not moved past
								// the suffix, so the offset is added here.
								ReadName( data, pos + suffixLength, fieldBuffer );					// PREFIX_NAME	<domain-name>
							}
						}
					}
					break;

				case TypeMx:			// MX
				case TypeAfsdb:			// AFSDB
				case TypeRt:			// RT
					{
						// MX, AFSDB and RT share one layout: a two-byte number read with _NYD,
						// then a domain name.
						fieldBuffer._j6j( StringUtil._txA( StringUtil._NYD( data, pos, 2 ) .ToString() ?? "") );	// PREFERENCE	16 bit
						pos+=2;
						if( index != 0 ) {
							pos = ReadName( data, pos, fieldBuffer );				// EXCHANGE		<domain-name>
						}
					}
					break;
				case TypeTxt:			// TXT
					{
					fieldBuffer._3vf();
					// The first byte is the string length; only the first character-string of the
					// record is read.
					fieldBuffer._j6j( StringUtil._cQj( data, pos+1, (int)data[pos]&0xff ) );	// TXT			character-string
					pos +=(data[pos] + 1);
					}
					break;
				case TypeHinfo:			// HINFO
					{
					fieldBuffer._3vf();
					fieldBuffer._j6j( StringUtil._cQj( data, pos+1, (int)data[pos]&0xff ) );	// CPU			character-string
					// Masking with 0xff keeps the length in 0..255 before stepping past it to the
					// OS string.
					pos +=((data[pos] & 0xff) + 1);	
					if( index != 0 ) {
						fieldBuffer._3vf();
						fieldBuffer._j6j( StringUtil._cQj( data, pos+1, (int)data[pos]&0xff ) );	// OS			character-string
						pos +=((data[pos] & 0xff) + 1);	
					}
					}
					break;
				case TypeMinfo:			// MINFO
				case TypeRp:			// RP
					{
					// MINFO and RP both hold two domain names in a row.
					pos = ReadName( data, pos, fieldBuffer );					// RMAILBX	<domain-name>
					if( index != 0 ) {
						pos = ReadName( data, pos, fieldBuffer );				// EMAILBX	<domain-name>
					}
					}
					break;
				case TypeWks:			// WKS
					{
					fieldBuffer._j6j( StringUtil._txA( ((int)data[pos++] & 0xff) .ToString() ?? "") )._dmE(0x2e);
					fieldBuffer._j6j( StringUtil._txA( ((int)data[pos++] & 0xff) .ToString() ?? "") )._dmE(0x2e);
					fieldBuffer._j6j( StringUtil._txA( ((int)data[pos++] & 0xff) .ToString() ?? "") )._dmE(0x2e);
					fieldBuffer._j6j( StringUtil._txA( ((int)data[pos++] & 0xff) .ToString() ?? "") );	// ADDRESS
					if( index != 0 ) {
						fieldBuffer._3vf();
						fieldBuffer._j6j( StringUtil._txA( ((int)data[pos++] & 0xff) .ToString() ?? "") );	// PROTOCOL
						if( index != 1 ) {
							fieldBuffer._3vf();
							byte mask = 0x80;
							int port = 0;
							// The bitmap runs to the end of this record, and also stops at the end
							// of the message array.
							int end = dataOffset + dataLength;
							for( ; pos < end && pos < data.Length; pos++ ) {		// SERVICEMAP	one bit per port
								for( int bit = 0; bit < 8; bit++ ) {
									// Bits are read from the most significant down, so port = 8 *
									// byte number + bit position; for example 0x40 in the first
									// bitmap byte gives port 1.
									if( (data[pos] & (mask >> bit)) != 0 ) {
										if( fieldBuffer._a7F() > 0 ) {
											fieldBuffer._dmE(0x20);
										}
										fieldBuffer._j6j( StringUtil._txA( port.ToString() ?? "") );
									}
									port++;
								}
							}
						}
					}
					}
					break;
				case TypeSrv:			// SRV
					{
						fieldBuffer._j6j( StringUtil._txA( StringUtil._NYD( data, pos, 2 ) .ToString() ?? "") );	// PRIORITY	16 bit
						pos+=2;
						if( index != 0 ) {
							fieldBuffer._3vf();
							fieldBuffer._j6j( StringUtil._txA( StringUtil._NYD( data, pos, 2 ) .ToString() ?? "") );	// WEIGHT		16 bit
							pos+=2;
							if( index != 1 ) {
								fieldBuffer._3vf();
								fieldBuffer._j6j( StringUtil._txA( StringUtil._NYD( data, pos, 2 ) .ToString() ?? "") );	// PORT		16 bit
								pos+=2;
								if( index != 2 ) {
									pos = ReadName( data, pos, fieldBuffer );		// TARGET		<domain-name>
								}
							}
						}
					}
					break;
				case TypeNaptr:			// NAPTR
					{
						fieldBuffer._j6j( StringUtil._txA( StringUtil._NYD( data, pos, 2 ) .ToString() ?? "") );	// ORDER		16 bit
						pos+=2;
						if( index != 0 ) {
							fieldBuffer._3vf();
							fieldBuffer._j6j( StringUtil._txA( StringUtil._NYD( data, pos, 2 ) .ToString() ?? "") );	// PRIORITY	16 bit
							pos+=2;
							if( index != 1 ) {
								// The character-strings are read with recurse false, so only one
								// length-prefixed piece is taken; REPLACEMENT is read as a full
								// domain name.
								pos = ReadNameSegment( data, pos, fieldBuffer, false );		// FLAGS		character-string
								if( index != 2 ) {
									pos = ReadNameSegment( data, pos, fieldBuffer, false );	// SERVICES	character-string
									if( index != 3 ) {
										pos = ReadNameSegment( data, pos, fieldBuffer, false );	// REGEXP		character-string
										if( index != 4 ) {
											pos = ReadNameSegment( data, pos, fieldBuffer, true );	// REPLACEMENT	<domain-name>
										}
									}
								}
							}
						}
					}
					break;
				default:
					{
					string message = "Unknown record type (can't parse fields).";
					// Types with no case here fail with error 223 instead of giving an empty
					// value.
					throw new NativeException(223, message);
					}
				}
			}

			return fieldBuffer._abG();
		}

		public string GetFieldText() {
			byte[] value = ParseField(fieldIndex);

			// Field 3 of a CERT record is passed through _xCi with 8 before _JH, unlike all other
			// fields.
			if( recordType == TypeCert && fieldIndex == 3 ) {
				// certificate field is special
				return StringUtil._JH( StringUtil._xCi( 8, value ) );
			}

			return StringUtil._JH(value);
		}

		/// <summary>
		/// Calls _3vf on the buffer, then reads a full name; returns the position just after it in
		/// source.
		/// </summary>
		private static int ReadName(byte[] source, int offset, ByteBuffer2 buffer) {
			buffer._3vf();
			return ParseName(source, offset, buffer, true);
		}
		private static int ReadNameSegment( byte[] source, int offset, ByteBuffer2 buffer, bool recurse) {
			buffer._3vf();
			return ParseName(source, offset, buffer, recurse);
		}
		private static int ParseName(byte[] source, int offset, ByteBuffer2 buffer, bool recurse) {
			return ParseName(source, offset, buffer, recurse, source.Length);
		}
		/// <summary>
		/// Appends labels joined by '.' (0x2e) and returns where the name ends at offset. An offset
		/// outside the array returns source.Length. Example: bytes 3 'a' 'b' 'c' 0 at offset 10
		/// give "abc" and return 15.
		/// </summary>
		private static int ParseName(byte[] source, int offset, ByteBuffer2 buffer, bool recurse, int pointerLimit) {
			if( offset >= source.Length || offset < 0 ) {
				return source.Length;
			}
			if( source[offset] == 0 ) {
				return offset+1;
			}
			// A byte with either of its top two bits set is treated as a two-byte compression
			// pointer, and the name ends for this caller right after those two bytes.
			if( (source[offset] & 0xc0) != 0 ) {
				int pointer;

				pointer = MaxRecordTypes * ( source[offset] & 0x3f ) + source[offset + 1];
				// A pointer is followed only if it points before the current limit, and the
				// recursive call uses the pointer as the new limit, so each jump must go strictly
				// backward and loops end.
				if( pointer < pointerLimit ) {
					ParseName(source, pointer, buffer, recurse, pointer);
				}
				return offset+2;
			}
			if( buffer._a7F() > 0 ) {
				buffer._dmE(0x2e);
			}

			buffer._fBg(source, offset+1, offset + 1 + source[offset]);
			if( !recurse ) {
				return (offset + 1 + (source[offset]&0xff));
			}
			// With recurse set, reading goes on label by label until a zero byte, a pointer, or
			// the end of the array.
			return ParseName(source, offset + 1 + (source[offset]&0xff), buffer, recurse, pointerLimit);
		}

		public override Object Clone() {
			// MemberwiseClone leaves the copy sharing data and the strings; the next lines give it
			// its own fieldBuffer and a shallow copy of values, so parsing or list changes in one
			// object do not touch the other.
			DnsResourceRecord copy = (DnsResourceRecord)this.MemberwiseClone();
			copy.fieldBuffer = new ByteBuffer2();
			copy.values = (System.Collections.ArrayList)values.Clone();
			return(Object) copy;
		}
	}
	#pragma warning restore 1591
}
