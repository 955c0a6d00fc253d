/*
 * Represents a DNS resource record held in one of three forms: the record's data inside a received
 * message buffer, a textual record with space-separated data, or a list of preparsed values.
 * Accessors read the message-derived fields when messageBuf is set and the text fields otherwise.
 * A static table indexed by type code gives each known type its mnemonic and ordered field names.
 * N selects a field index, and m decodes that field lazily into fieldBuffer, reusing it while
 * fieldBuffer.N() is nonzero; readLabels reads domain names and follows compression pointers only
 * backward.
 */
using System;
using System.Windows.Forms;
using System.Collections;
using System.Drawing.Design;

namespace ipw240T {
	// A single Domain Name Service record.
	internal sealed class Uvq : XUP {
		/// <summary>
		/// Has 256 slots indexed by type code; codes with no entry stay null, and isKnownType
		/// treats them as unknown.
		/// </summary>
		private static Uvg[] typeInfo; // type info

		// define fields
		private int fieldIndex = -1;
		/// <summary>
		/// Held by reference, not copied, because name compression pointers in the record refer to
		/// offsets elsewhere in the whole message.
		/// </summary>
		byte[] messageBuf = null;
		int dataOffset = 0;
		string parsedName = "";
		int parsedTtl = 0;
		int parsedType = 0;
		int dataLength = 0;
		System.Collections.ArrayList values = new System.Collections.ArrayList();
		string textName = null;
		int textType = 0;
		int textTtl = 0;
		string textData = null;
		/// <summary>
		/// Caches the current field's decoded bytes; m and l(int) decode only while its N() is 0,
		/// and N calls its o() when the field index changes.
		/// </summary>
		XXX fieldBuffer = new XXX();

		// static constructor initializes the type info table:
		static Uvq() {
			typeInfo = new Uvg[256];
			for (int i = 0; i < 256; i++) {
				typeInfo[i] = null;
			}

			// Position within each name array is the field index used by N, h and m; for example,
			// MX index 1 is EXCHANGE.
			typeInfo[1] = new Uvg("A", new string[] {"ADDRESS"});
			typeInfo[2] = new Uvg("NS", new string[] {"DNAME"});
			typeInfo[3] = new Uvg("MD", new string[] {"MADNAME"});
			typeInfo[4] = new Uvg("MF", new string[] {"MADNAME"});
			typeInfo[5] = new Uvg("CNAME", new string[] {"CNAME"});
			typeInfo[6] = new Uvg("SOA", new string[] {"MNAME", "RNAME",
			               "SERIAL", "REFRESH", "RETRY", "EXPIRE",
			               "MINIMUM"});
			typeInfo[7] = new Uvg("MB", new string[] {"MADNAME"});
			typeInfo[8] = new Uvg("MG", new string[] {"MGMNAME"});
			typeInfo[9] = new Uvg("MR", new string[] {"NEWNAME"});
			typeInfo[10] = new Uvg("NULL", new string[] {});
			typeInfo[11] = new Uvg("WKS", new string[] {"ADDRESS", "PROTOCOL",
			                "SERVICEMAP"});
			typeInfo[12] = new Uvg("PTR", new string[] {"PTRDNAME"});
			typeInfo[13] = new Uvg("HINFO", new string[] {"CPU", "OS"});
			typeInfo[14] = new Uvg("MINFO", new string[] {"RMAILBX",
			                "EMAILBX"});
			typeInfo[15] = new Uvg("MX", new string[] {"PREFERENCE", "EXCHANGE"});
			typeInfo[16] = new Uvg("TXT", new string[] {"TXT"});
			typeInfo[17] = new Uvg("RP", new string[] {"MBOXDNAME", "TXTDNAME"});
			typeInfo[18] = new Uvg("AFSDB", new string[] {"SUBTYPE", "HOSTNAME"});
			typeInfo[19] = new Uvg("X25", new string[] {"PSDNADDRESS"});
			typeInfo[20] = new Uvg("ISDN", new string[] {"ISDNADDRESS"});
			typeInfo[21] = new Uvg("RT", new string[] {"PREFERENCE",
			                "INTERMEDIATE"});
			typeInfo[28] = new Uvg("AAAA", new string[] {"ADDRESS"});
			typeInfo[33] = new Uvg("SRV", new string[] {"PRIORITY", "WEIGHT",
			                "PORT", "TARGET"});
			typeInfo[35] = new Uvg("NAPTR", new string[] {"ORDER", "PRIORITY",
			                "FLAGS", "SERVICES", "REGEXP", "REPLACEMENT"});
			typeInfo[37] = new Uvg("CERT", new string[] {"TYPE", "KEYTAG",
			                "ALGORITHM", "CERTIFICATE"});
			typeInfo[38] = new Uvg("A6", new string[] {"PREFIX_LEN",
			                "ADDRESS_SUFFIX", "PREFIX_NAME"});
			typeInfo[39] = new Uvg("DNAME", new string[] {"DNAME"});
		}

		// constructors
		public Uvq() {
		}

		// record data is binary, loaded from a message source
		public Uvq(byte[] bin, int rdOffset, int rdLength, string resRecordName, int resRecordTtl, int resRecordType) {
			this.messageBuf = bin;
			this.dataOffset = rdOffset;
			this.parsedName = resRecordName;
			this.parsedTtl = resRecordTtl;
			this.parsedType = resRecordType;
			this.dataLength = rdLength;
		}
		
		public Uvq(string name, int type, int ttlSeconds, string data) {
			// Used when messageBuf stays null: d, V, b and l read these fields, and m splits
			// textData on spaces.
			this.textName = name;
			this.textType = type;
			this.textTtl = ttlSeconds;
			this.textData = data;
		}
		
		public Uvq(System.Collections.ArrayList values, int dataLength, string name, int ttlSeconds, int type) {
			// Fills both the parsed and the text copies of name, type and TTL. messageBuf stays
			// null, so the accessors read the text copies, while l(int) switches on parsedType.
			this.values = values;
			this.parsedName = name;
			this.parsedTtl = ttlSeconds;
			this.parsedType = type;
			this.dataLength = dataLength;
			this.textName = name;
			this.textType = type;
			this.textTtl = ttlSeconds;
		}

		// access fields

		// Data holds the record's data.
		public byte[] d() {
			// With a message buffer, takes the dataLength bytes at dataOffset through XUq.C;
			// otherwise passes textData to XUq.bA.
			return (this.messageBuf == null ? XUq.bA(this.textData) : XUq.C(this.messageBuf, this.dataOffset, this.dataLength));
		}

		// ResourceRecordName holds the resource record's name in textual format.
		public string V() {
			return (this.messageBuf == null ? this.textName : this.parsedName);
		}

		private bool isKnownType() {
			// Requires a type from 1 to 255 with a table entry; for example, 28 is known, but 22
			// hits a null slot and is not.
			return (l() > 0 && l() < 256 && typeInfo[l()] != null);
		}

		// FieldCount holds the number of fields in the resource record,
		// as defined by the specification.
		public int U() {
			return isKnownType() ? Uvq.typeInfo[l()].w : 0;
		}
		public int g() {
			return fieldIndex;
		}
		public void N(int value) {
			// U() is 0 for unknown types, so every index is rejected there with error 221.
			// Selecting the current index again keeps the cached field bytes.
			if (value < 0 || value >= U()) {
				throw new XUZ(221, "Field index out of range.");
			}
			if (fieldIndex != value) {
				fieldIndex = value;
				fieldBuffer.o();
			}
		}

		// FieldName holds the name of the current field.
		public string y() {
			return isKnownType() ? Uvq.typeInfo[l()].p[fieldIndex] : "";
		}
		// TtlSeconds holds the "Time to live" in seconds, a count of how long the resource record should be kept.
		public int b() {
			return (this.messageBuf == null ? this.textTtl : this.parsedTtl);
		}

		// Type is the resource record type, as defined by RFC 1035 (and later additions).
		public int l() {
			return (this.messageBuf == null ? this.textType : this.parsedType);
		}

		// Typename returns a text string for Type. If the type is unknown, it returns an empty string.
		public string o() {
			return isKnownType() ? Uvq.typeInfo[l()].a : "";
		}

		// FieldValue holds the value of the current field, if it is defined.
		public byte[] z() {
			// fieldIndex starts at -1. In the text and message paths of m that yields the last
			// field, because the text path takes the last token and the step-by-step decoders run
			// to the end.
			return m(fieldIndex);
		}

		// fieldValue will return the value of the specified field, or raise an exception if there
		// is no such field.
		public byte[] h(string fieldName) {
			// Selects, through N, the first field name that XUq.Am matches, which changes
			// fieldIndex, and then decodes it. For example, "EXCHANGE" on an MX record selects
			// index 1; no match throws error 221.
			string[] fields = Uvq.typeInfo[l()].p;
			for (int i = 0; i < fields.Length; i++) {
				if (XUq.Am(fieldName, fields[i])) {
					N(i);
					return m(i);
				}
			}
			throw new XUZ(221, "No such field exists for this record type.");
		}

		// l(int) returns a specific field of data from the value list.
		public byte[] l(int index) {
			// Decodes from the preparsed values list. For WKS and SRV the result is built in a new
			// buffer and returned uncached: index 0 is cast to string and later entries to Byte
			// (WKS) or int (SRV), so the boxed types must match. Other types cache
			// values[index].ToString().
			if (this.fieldBuffer.N() == 0) {
				XXX k = new XXX();
				switch (this.parsedType) {
					case 11:
						if (index == 0) k.OP((string)this.values[index]);
						else k.Oj((System.Byte) this.values[index]);
						return k.C();
					case 33:
						if (index == 0) k.OP((string)this.values[index]);
						else k.OD((int)this.values[index]);
						return k.C();
				}
				this.fieldBuffer.OP(this.values[index].ToString());
			}
			return this.fieldBuffer.C();
		}

		/// <summary>
		/// Writes one 16-bit group from msgBuf[indx] and msgBuf[indx + 1] in lowercase hex, without
		/// leading zeros but with at least one digit: 00 0a gives "a", 01 00 gives "100", 12 34
		/// gives "1234" and 00 00 gives "0".
		/// </summary>
		private void appendHexGroup(XXX buffer, byte[] msgBuf, int indx) {
			byte[] nibbleChars = new byte[] {(System.Byte) '0', (System.Byte) '1', (System.Byte) '2', (System.Byte) '3', (System.Byte) '4', (System.Byte) '5', (System.Byte) '6', (System.Byte) '7', (System.Byte) '8', (System.Byte) '9', (System.Byte) 'a', (System.Byte) 'b', (System.Byte) 'c', (System.Byte) 'd', (System.Byte) 'e', (System.Byte) 'f'};
			// build a hex string from 2 bytes
			if (((int) msgBuf[indx] & 240) != 0) // upper nibble set?
				buffer.OD((int) nibbleChars[((int) msgBuf[indx] >> 4 & 15)]);
			if (((int) msgBuf[indx] & 240) != 0 || ((int) msgBuf[indx] & 15) != 0)
				buffer.OD((int) nibbleChars[((int) msgBuf[indx]) & 15]);
			if (((int) msgBuf[indx] & 255) != 0 || ((int) msgBuf[indx + 1] & 240) != 0)
				buffer.OD((int) nibbleChars[((int) msgBuf[indx + 1] >> 4 & 15)]);
			buffer.OD((int) nibbleChars[((int) msgBuf[indx + 1]) & 15]);
		}

		// m(int) returns a specific field of data.
		public byte[] m(int index) {
			// Picks the source: the values list if it has entries, else the text data when there
			// is no message buffer, else the raw record in messageBuf.
			if (this.values.Count > 0) {
				return l(index);
			} else if (this.messageBuf == null) {
				if (this.fieldBuffer.N() == 0) {
					string[] fields = XUq.AA(this.textData, " ");
					string val = (index >= 0 ? fields[index] : fields[fields.Length-1]);
					this.fieldBuffer.OB(XUq.z(val, new char[] {'.'}));
				}
				return this.fieldBuffer.C();
			} else {
				if (this.fieldBuffer.N() == 0) {
					// Decoding starts at the record data offset. Multi-field cases decode fields
					// in order and break once index is reached, because variable-length names and
					// strings before a field decide where it starts; for example, the SOA serial
					// follows two names.
					int rdPos = this.dataOffset;
					switch (this.parsedType) {
						// Writes four bytes as decimal octets joined by byte 46 ('.'); for
						// example, c0 00 02 01 gives 192.0.2.1.
						case 1: // A (IPv4)
							this.fieldBuffer.Oc(XUq.bA(((int) (this.messageBuf[rdPos++] & 255)).ToString() ?? "")).Oj(46);
							this.fieldBuffer.Oc(XUq.bA(((int) (this.messageBuf[rdPos++] & 255)).ToString() ?? "")).Oj(46);
							this.fieldBuffer.Oc(XUq.bA(((int) (this.messageBuf[rdPos++] & 255)).ToString() ?? "")).Oj(46);
							this.fieldBuffer.Oc(XUq.bA(((int) (this.messageBuf[rdPos++] & 255)).ToString() ?? ""));
							break;
						case 2: // NS
						case 3:
						case 4:
						case 5: // CNAME
						case 7:
						case 8:
						case 9:
						case 12: // PTR
						case 19:
						case 20:
						case 39: // DNAME
							rdPos = Uvq.readDomainName((byte[]) this.messageBuf,
							        rdPos, this.fieldBuffer);
							break;
						// Finds the longest run of all-zero 16-bit groups, keeping the first run
						// on ties since only a strictly longer run replaces it. Runs of a single
						// group are dropped, and the chosen run is written as "::".
						case 28: // AAAA (IPv6)
							byte[] sep = XUq.bA(":");
							byte[] sepsep = XUq.bA("::");
							int offset = rdPos;
							int chosenIdx = -1;
							int chosenCount = 0;
							int currIdx = -1;
							int currCount = 0;
							int j;
							for (j = 0; j < 8; j++) {
								if (this.messageBuf[offset + j*2] == 0 && this.messageBuf[offset + j*2 + 1] == 0) {
									if (currIdx == -1) {
										currIdx = j;
										currCount = 1;
									} else
										currCount++;
								}
								else {
									if (currIdx != -1) {
										if (chosenIdx == -1 || currCount > chosenCount) {
											chosenIdx = currIdx;
											chosenCount = currCount;
										}
										currIdx = -1;
									}
								}
							}
							if (currIdx != -1) {
								if (chosenIdx == -1 || currCount > chosenCount) {
									chosenIdx = currIdx;
									chosenCount = currCount;
								}
							}
							if (chosenIdx != -1 && chosenCount < 2)
								chosenIdx = -1;
							// A zero run from group 0 that covers six groups, or five groups
							// followed by ffff, selects the form that writes the last four bytes
							// as a dotted IPv4 address. For example, twelve zero bytes followed by
							// c0 00 02 01 give ::192.0.2.1.
							if (chosenIdx == 0 && (chosenCount == 6 || (chosenCount == 5 && this.messageBuf[offset + 10] == (byte)0xFF && this.messageBuf[offset + 10 + 1] == (byte)0xFF))) {
								this.fieldBuffer.Ok((byte[]) sepsep); // ::
								if (chosenCount == 5)
									this.fieldBuffer.Ok(XUq.bA(""));
								this.fieldBuffer.Oc(XUq.bA(((int) (this.messageBuf[offset + 12] & 255)).ToString() ?? "")).Oj(46);
								this.fieldBuffer.Oc(XUq.bA(((int) (this.messageBuf[offset + 12 + 1] & 255)).ToString() ?? "")).Oj(46);
								this.fieldBuffer.Oc(XUq.bA(((int) (this.messageBuf[offset + 12 + 2] & 255)).ToString() ?? "")).Oj(46);
								this.fieldBuffer.Oc(XUq.bA(((int) (this.messageBuf[offset + 12 + 3] & 255)).ToString() ?? ""));
							}
							else {
								// At the chosen run a ':' is written and the run is skipped, and
								// the usual separator before the next group completes "::"; a run
								// that reaches the end adds the second ':' itself. For example,
								// 2001:db8:0:0:0:0:0:1 gives 2001:db8::1, and an all-zero address
								// gives "::".
								for (j = 0; j < 8; j++) {
									if (j == chosenIdx) {
										this.fieldBuffer.Oc(sep);
										j += chosenCount;
										if (j == 8) {
											this.fieldBuffer.Oc(sep);
											break;
										}
									}
									if (j != 0)
										this.fieldBuffer.Oc(sep);
									appendHexGroup(this.fieldBuffer, this.messageBuf, offset + j*2);
								}
							} 
							break;
						// MNAME and RNAME are domain names; SERIAL, REFRESH, RETRY, EXPIRE and
						// MINIMUM are 4-byte numbers read with XUq.A.
						case 6: // SOA
							rdPos = Uvq.readDomainName((byte[]) this.messageBuf,
							        rdPos, this.fieldBuffer);
							if (index == 0) break;
							rdPos = Uvq.readDomainName((byte[]) this.messageBuf,
							        rdPos, this.fieldBuffer);
							if (index == 1) break;
							this.fieldBuffer.o();
							this.fieldBuffer.Oc(XUq.bA(XUq.A(this.messageBuf, rdPos, 4).ToString() ?? ""));
							rdPos += 4;
							if (index == 2) break;
							this.fieldBuffer.o();
							this.fieldBuffer.Oc(XUq.bA(XUq.A(this.messageBuf, rdPos, 4).ToString() ?? ""));
							rdPos += 4;
							if (index == 3) break;
							this.fieldBuffer.o();
							this.fieldBuffer.Oc(XUq.bA(XUq.A(this.messageBuf, rdPos, 4).ToString() ?? ""));
							rdPos += 4;
							if (index == 4) break;
							this.fieldBuffer.o();
							this.fieldBuffer.Oc(XUq.bA(XUq.A(this.messageBuf, rdPos, 4).ToString() ?? ""));
							rdPos += 4;
							if (index == 5) break;
							this.fieldBuffer.o();
							this.fieldBuffer.Oc(XUq.bA(XUq.A(this.messageBuf, rdPos, 4).ToString() ?? ""));
							rdPos += 4;
							break;
						// Reads only the first length-prefixed string: a length byte, then that
						// many bytes.
						case 16: // TXT
							this.fieldBuffer.o();
							this.fieldBuffer.Oc(XUq.C(this.messageBuf, rdPos + 1, this.messageBuf[rdPos] & 0xff));
							rdPos += this.messageBuf[rdPos] + 1;
							break;
						case 13: // HINFO
							this.fieldBuffer.o();
							this.fieldBuffer.Oc(XUq.C(this.messageBuf, rdPos + 1, this.messageBuf[rdPos] & 0xff));
							rdPos += (this.messageBuf[rdPos] & 0xff) + 1;
							if (index == 0) break;
							this.fieldBuffer.o();
							this.fieldBuffer.Oc(XUq.C(this.messageBuf, rdPos + 1, this.messageBuf[rdPos] & 0xff));
							rdPos += (this.messageBuf[rdPos] & 0xff) + 1;
							break;
						case 14: // MINFO
						case 17: // RP
							rdPos = Uvq.readDomainName((byte[]) this.messageBuf,
							        rdPos, this.fieldBuffer);
							if (index == 0) break;
							rdPos = Uvq.readDomainName((byte[]) this.messageBuf,
							        rdPos, this.fieldBuffer);
							break;
						// A 2-byte number followed by a domain name.
						case 15: // MX
						case 18: // AFSDB
						case 21: // RT
							this.fieldBuffer.Oc(XUq.bA(XUq.A(this.messageBuf, rdPos, 2).ToString() ?? ""));
							rdPos += 2;
							if (index == 0) break;
							rdPos = Uvq.readDomainName((byte[]) this.messageBuf,
							        rdPos, this.fieldBuffer);
							break;
						// A 4-byte address and a 1-byte protocol are followed by a bitmap in which
						// bit i of bitmap byte k, most significant bit first, stands for port 8k +
						// i. The set ports are listed separated by spaces; for example, bitmap 00
						// 80 lists 8.
						case 11: // WKS
							this.fieldBuffer.Oc(XUq.bA(((int) (this.messageBuf[rdPos++] & 255)).ToString() ?? "")).Oj(46);
							this.fieldBuffer.Oc(XUq.bA(((int) (this.messageBuf[rdPos++] & 255)).ToString() ?? "")).Oj(46);
							this.fieldBuffer.Oc(XUq.bA(((int) (this.messageBuf[rdPos++] & 255)).ToString() ?? "")).Oj(46);
							this.fieldBuffer.Oc(XUq.bA(((int) (this.messageBuf[rdPos++] & 255)).ToString() ?? ""));
							if (index == 0) break;
							this.fieldBuffer.o();
							this.fieldBuffer.Oc(XUq.bA(((int) (this.messageBuf[rdPos++] & 255)).ToString() ?? ""));
							if (index == 1) break;
							this.fieldBuffer.o();
							byte bits = 128;
							int port = 0;
							for (; rdPos < this.messageBuf.Length; rdPos++) {
								for (int i = 0; i < 8; port++, i++) {
									if ((this.messageBuf[rdPos] & (bits >> i)) != 0) {
										if (this.fieldBuffer.N() > 0)
											 this.fieldBuffer.Oj(32); // space
										this.fieldBuffer.Oc(XUq.bA(port.ToString() ?? ""));
									}
								}
							}
							break;
						// PRIORITY, WEIGHT and PORT are 2-byte numbers, followed by the TARGET
						// name.
						case 33: // SRV
							this.fieldBuffer.Oc(XUq.bA(XUq.A(this.messageBuf, rdPos, 2).ToString() ?? ""));
							rdPos += 2;
							if (index == 0) break;
							this.fieldBuffer.o();
							this.fieldBuffer.Oc(XUq.bA(XUq.A(this.messageBuf, rdPos, 2).ToString() ?? ""));
							rdPos += 2;
							if (index == 1) break;
							this.fieldBuffer.o();
							this.fieldBuffer.Oc(XUq.bA(XUq.A(this.messageBuf, rdPos, 2).ToString() ?? ""));
							rdPos += 2;
							if (index == 2) break;
							rdPos = Uvq.readDomainName((byte[]) this.messageBuf,
							        rdPos, this.fieldBuffer);
							break;
						// ORDER and PRIORITY are 2-byte numbers; the four later fields are each
						// read with readDomainName.
						case 35: // NAPTR
							this.fieldBuffer.Oc(XUq.bA(XUq.A(this.messageBuf, rdPos, 2).ToString() ?? ""));
							rdPos += 2;
							if (index == 0) break;
							this.fieldBuffer.o();
							this.fieldBuffer.Oc(XUq.bA(XUq.A(this.messageBuf, rdPos, 2).ToString() ?? ""));
							rdPos += 2;
							if (index == 1) break;
							rdPos = Uvq.readDomainName((byte[]) this.messageBuf,
							        rdPos, this.fieldBuffer);
							if (index == 2) break;
							rdPos = Uvq.readDomainName((byte[]) this.messageBuf,
							        rdPos, this.fieldBuffer);
							if (index == 3) break;
							rdPos = Uvq.readDomainName((byte[]) this.messageBuf,
							        rdPos, this.fieldBuffer);
							if (index == 4) break;
							rdPos = Uvq.readDomainName((byte[]) this.messageBuf,
							        rdPos, this.fieldBuffer);
							break;
						// TYPE and KEYTAG take 2 bytes each and ALGORITHM takes 1, so the
						// certificate is the remaining dataLength - 5 bytes. After those 5 bytes,
						// rdPos + dataLength - 5 equals dataOffset + dataLength, the end of the
						// record data.
						case 37: // CERT
							this.fieldBuffer.Oc(XUq.bA(XUq.A(this.messageBuf, rdPos, 2).ToString() ?? ""));
							rdPos += 2;
							if (index == 0) break;
							this.fieldBuffer.o();
							this.fieldBuffer.Oc(XUq.bA(XUq.A(this.messageBuf, rdPos, 2).ToString() ?? ""));
							rdPos += 2;
							if (index == 1) break;
							this.fieldBuffer.o();
							this.fieldBuffer.Oc(XUq.bA(XUq.A(this.messageBuf, rdPos, 1).ToString() ?? ""));
							rdPos += 1;
							if (index == 2) break;
							this.fieldBuffer.o();
							this.fieldBuffer.E(this.messageBuf, rdPos, rdPos + this.dataLength - 5);
							break;
						case 38: // A6
							int prefixLen = XUq.A(this.messageBuf, rdPos, 1);
							this.fieldBuffer.o();
							this.fieldBuffer.Oc(XUq.bA(prefixLen.ToString() ?? ""));
							if (index == 0) break;
							rdPos += 1;
							// suffixLen is the number of bytes holding the address bits after the
							// prefix, rounded up: prefix 64 gives (64 + 7) / 8 = 8, prefix 0 gives
							// 16 and prefix 128 gives 0. The prefix name follows the suffix.
							int suffixLen = (128 - prefixLen + 7) / 8;
							this.fieldBuffer.o();
							this.fieldBuffer.Oc(XUq.bA(XUq.CC(this.messageBuf, rdPos, suffixLen) ?? ""));
							if (index == 1) break;
							Uvq.readDomainName((byte[]) this.messageBuf, rdPos + suffixLen, this.fieldBuffer);
							break;
						// Type 10 (NULL) has a table entry but no decoder, so it ends up here,
						// like every type not listed above, with error 223.
						default:
							string excMsg = "Unknown record type (can't parse fields).";
							throw new XUZ(223, excMsg);
					}
				}
				return this.fieldBuffer.C();
			}
		}

		// kd returns the value of the current field, if it is defined, in textual format.
		public string kd() {
			// Uses parsedType, which is 0 for text-only records; only CERT field 3 goes through
			// XUq.m(8, value) before XUq.bg.
			byte[] value = m(fieldIndex);
			if (this.parsedType == 37 && fieldIndex == 3)
				return XUq.bg(XUq.m(8, value));
			else
				return XUq.bg(value);
		}

		private static int readDomainName(byte[] messageBuf, int offset, XXX buffer) {
			// Returns the position just past the name as stored at offset, which is 2 bytes past a
			// pointer rather than past the name it points to.
			buffer.o();
			return Uvq.readLabels(messageBuf, offset, buffer, true);
		}

		private static int readLabels(byte[] messageBuf, int offset, XXX buffer, bool usePointers) {
			return Uvq.readLabels(messageBuf, offset, buffer, usePointers, messageBuf.Length);
		}

		// pointerLimit: a compression pointer is only followed when it refers to an
		// offset below the previous pointer target, so every chain of pointers ends.
		private static int readLabels(byte[] messageBuf, int offset, XXX buffer, bool usePointers, int pointerLimit) {
			// validate
			if (offset >= messageBuf.Length || offset < 0)
				return messageBuf.Length;

			// An out-of-range offset returns messageBuf.Length. A zero length byte ends the name,
			// and the position after it is returned.
			if (messageBuf[offset] == 0)
				// 0 length field is terminator
				return offset + 1;
			else if (((int) messageBuf[offset] & 0xc0) != 0) {
				// pointer
				int newOffset = 256 * ((int) messageBuf[offset] & 0x3f) + (int) messageBuf[offset + 1];
				// The target offset is the low 6 bits of the first byte followed by the whole
				// second byte; for example, c0 0c gives 12. The recursive call uses newOffset as
				// its limit, so each later pointer must point strictly lower and the chain ends.
				if (newOffset < pointerLimit)
					Uvq.readLabels(messageBuf, newOffset, buffer, usePointers, newOffset);
				return offset + 2;
			}
			else {
				// string
				if (buffer.N() > 0)
					buffer.Oj((System.Byte) '.');
				// get substring
				buffer.E(messageBuf, offset + 1, ((int) (offset + 1 + messageBuf[offset])));

				// done?
				if (!usePointers)
					return offset + 1 + messageBuf[offset];
				else
					/* create recursion for the next string, not just
					   iterate through all of them. Could be a bad idea for
					   performance with 4 string DNS records, but
					   efficiency comes second to robustness */
					return Uvq.readLabels(messageBuf, (offset + 1 + messageBuf[offset]),
					    buffer, usePointers, pointerLimit);
			}
		}
		public override Object Clone() {
			// The copy gets its own new fieldBuffer and a shallow copy of the values list, while
			// messageBuf remains the same array.
			Uvq copy = (Uvq)this.MemberwiseClone();
			copy.fieldBuffer = new XXX();
			copy.values = (System.Collections.ArrayList)values.Clone();
			return copy;
		}
	}
}
