/*
 * Decodes a DNS resource record into text, one field at a time, from one of three sources: the
 * wire bytes of a message, a space-separated text form, or a list of field values. A static table
 * maps each type code to its mnemonic and its field labels, and the field count and names are read
 * from it. Callers choose a field with SetFieldIndex or GetFieldDataByName, then read it with
 * GetFieldData or GetFieldString. GetFieldBytes mostly caches its result in fieldBuffer, which
 * SetFieldIndex clears. Names in wire data are decoded by ParseName, which follows compression
 * pointers only backward.
 */
namespace TlsHandshake
{
using System.Collections;
internal class ResourceRecord : CancellableBase
{
/// <summary>
/// DNS resource record type codes; each known code indexes recordTypes. TypeMX, TypeNULL and
/// TypePTR are also reused below as the numbers 15, 10 and 12.
/// </summary>
public const int TypeA = 1;
public const int TypeNS = 2;
public const int TypeMD = 3;
public const int TypeMF = 4;
public const int TypeCNAME = 5;
public const int TypeSOA = 6;
public const int TypeMB = 7;
public const int TypeMG = 8;
public const int TypeMR = 9;
public const int TypeNULL = 10;
public const int TypeWKS = 11;
public const int TypePTR = 12;
public const int TypeHINFO = 13;
public const int TypeMINFO = 14;
public const int TypeMX = 15;
public const int TypeTXT = 16;
public const int TypeRP = 17;
public const int TypeAFSDB = 18;
public const int TypeX25 = 19;
public const int TypeISDN = 20;
public const int TypeRT = 21;
public const int TypeAAAA = 28;
public const int TypeSRV = 33;
public const int TypeNAPTR = 35;
public const int TypeCERT = 37;
public const int TypeA6 = 38;
public const int TypeDNAME = 39;
public const int LetterD = 100;
/// <summary>
/// TypeAxfr has no recordTypes entry, so IsKnownType is false for it.
/// </summary>
public const int TypeAxfr = 252;
/// <summary>
/// Size of the type table; ParseName also uses it as the multiplier 256 for pointer high bytes.
/// </summary>
public const int TypeTableSize = 256;

/// <summary>
/// Indexed by type code; slots without an entry stay null and count as unknown types.
/// </summary>
private static DnsName[] recordTypes;
/// <summary>
/// Wire mode is chosen whenever rawData is non-null. In that mode, rawData, dataOffset, dataLength,
/// name, recordClass and recordType describe the record.
/// </summary>
private byte[] rawData;
private int dataOffset;
private int recordClass;
private int recordType;
private int dataLength;
private string ownerName;
/// <summary>
/// Owner, type, class and text used when rawData is null.
/// </summary>
private int textRecordType;
private int textRecordClass;
private string textData;
/// <summary>
/// Each entry's label array sets the field count and field names for its type, e.g. SOA has seven
/// fields, MNAME to MINIMUM.
/// </summary>
static ResourceRecord()
{
recordTypes = new DnsName[TypeTableSize];
for (int i=0; i < TypeTableSize; i++)
{
recordTypes[i] = null;
}
recordTypes[TypeA] = new DnsName("A", new string[] {"ADDRESS"});
recordTypes[TypeNS] = new DnsName("NS", new string[] {"DNAME"});
recordTypes[TypeMD] = new DnsName("MD", new string[] {"MADNAME"});
recordTypes[TypeMF] = new DnsName("MF", new string[] {"MADNAME"});
recordTypes[TypeCNAME] = new DnsName("CNAME", new string[] {"CNAME"});
recordTypes[TypeSOA] = new DnsName("SOA", new string[] {"MNAME", "RNAME", "SERIAL", "REFRESH", "RETRY", "EXPIRE", "MINIMUM"});
recordTypes[TypeMB] = new DnsName("MB", new string[] {"MADNAME"});
recordTypes[TypeMG] = new DnsName("MG", new string[] {"MGMNAME"});
recordTypes[TypeMR] = new DnsName("MR", new string[] {"NEWNAME"});
recordTypes[TypeNULL] = new DnsName("NULL", new string[] {});
recordTypes[TypeWKS] = new DnsName("WKS", new string[] {"ADDRESS", "PROTOCOL", "SERVICEMAP"});
recordTypes[TypePTR] = new DnsName("PTR", new string[] {"PTRDNAME"});
recordTypes[TypeHINFO] = new DnsName("HINFO", new string[] {"CPU", "OS"});
recordTypes[TypeMINFO] = new DnsName("MINFO", new string[] {"RMAILBX", "EMAILBX"});
recordTypes[TypeMX] = new DnsName("MX", new string[] {"PREFERENCE", "EXCHANGE"});
recordTypes[TypeTXT] = new DnsName("TXT", new string[] {"TXT"});
recordTypes[TypeRP] = new DnsName("RP", new string[] {"MBOXDNAME", "TXTDNAME"});
recordTypes[TypeAFSDB] = new DnsName("AFSDB", new string[] {"SUBTYPE", "HOSTNAME"});
recordTypes[TypeX25] = new DnsName("X25", new string[] {"PSDNADDRESS"});
recordTypes[TypeISDN] = new DnsName("ISDN", new string[] {"ISDNADDRESS"});
recordTypes[TypeRT] = new DnsName("RT", new string[] {"PREFERENCE", "INTERMEDIATE"});
recordTypes[TypeAAAA] = new DnsName("AAAA", new string[] {"ADDRESS"});
recordTypes[TypeSRV] = new DnsName("SRV", new string[] {"PRIORITY", "WEIGHT", "PORT", "TARGET"});
recordTypes[TypeNAPTR] = new DnsName("NAPTR", new string[] {"ORDER", "PRIORITY", "FLAGS", "SERVICES", "REGEXP", "REPLACEMENT"});
recordTypes[TypeCERT] = new DnsName("CERT", new string[] {"TYPE", "KEYTAG", "ALGORITHM", "CERTIFICATE"});
recordTypes[TypeA6] = new DnsName("A6", new string[] {"PREFIX_LEN", "ADDRESS_SUFFIX", "PREFIX_NAME"});
recordTypes[TypeDNAME] = new DnsName("DNAME", new string[] {"DNAME"});
}

/// <summary>
/// Starts at -1, outside the valid range, until SetFieldIndex is called.
/// </summary>
private int fieldIndex = -1;
private string name = "";
private ArrayList fieldValues = new ArrayList();
/// <summary>
/// Cache for the decoded field; GetFieldBytes fills it only while it is empty.
/// </summary>
private ByteBuffer fieldBuffer = new ByteBuffer();
public ResourceRecord()
{
}
/// <summary>
/// Wire form: the record data is `length` bytes at `offset` inside `data`. The whole message is
/// kept so compression pointers can reach earlier names.
/// </summary>
public ResourceRecord(byte[] data, int offset, int length, string recordName, int recClass, int recType) : base()
{
this.rawData = data;
this.dataOffset = offset;
this.name = recordName;
this.recordClass = recClass;
this.recordType = recType;
this.dataLength = length;
}

public ResourceRecord(string owner, int recType, int recClass, string data) : base()
{
this.ownerName = owner;
this.textRecordType = recType;
this.textRecordClass = recClass;
this.textData = data;
}
/// <summary>
/// Field-list form: type and class go into both the wire and text slots, and the owner into both
/// name slots. rawData stays null, so the getters use the text slots.
/// </summary>
public ResourceRecord(ArrayList values, int length, string recordName, int recClass, int recType) : base()
{
this.fieldValues = values;
this.name = recordName;
this.ownerName = recordName;
this.textRecordType = recType;
this.textRecordClass = recClass;
this.recordClass = recClass;
this.recordType = recType;
this.dataLength = length;
}

/// <summary>
/// Wire mode returns the record's own byte range via _z0j; otherwise the text form passed through
/// _1wG.
/// </summary>
public byte[] GetRawData()
{
if (this.rawData != null)
{
return StringUtil._z0j(this.rawData, this.dataOffset, this.dataLength);
}
return StringUtil._1wG(this.textData);
}

public string GetOwnerName()
{
if (this.rawData != null)
{
return this.name;
}
return this.ownerName;
}

/// <summary>
/// Type 0 and codes outside 1..255 or with no table entry are unknown.
/// </summary>
private bool IsKnownType()
{
return this.GetRecordType() > 0 && this.GetRecordType() < TypeTableSize && recordTypes[this.GetRecordType()] != null;
}

/// <summary>
/// Unknown types report zero fields, so SetFieldIndex rejects every index for them.
/// </summary>
public int GetFieldCount()
{
if (!this.IsKnownType())
{
return 0;
}
return recordTypes[this.GetRecordType()].labelCount;
}
public int GetFieldIndex()
{
return this.fieldIndex;
}

public void SetFieldIndex(int index)
{
if (index < 0 || index >= this.GetFieldCount())
{
throw new MailException(221, "Field index out of range.");
}
// The cache is cleared only when the index actually changes, so reselecting the current field
// keeps its decoded bytes.
if (this.fieldIndex != index)
{
this.fieldIndex = index;
this.fieldBuffer.ResetBuffer();
}
}
public string GetFieldName()
{
if (!this.IsKnownType())
{
return "";
}
return recordTypes[this.GetRecordType()].labels[this.fieldIndex];
}
public int GetRecordClass()
{
if (this.rawData != null)
{
return this.recordClass;
}
return this.textRecordClass;
}

public int GetRecordType()
{
if (this.rawData != null)
{
return this.recordType;
}
return this.textRecordType;
}
public string GetRecordTypeName()
{
if (!this.IsKnownType())
{
return "";
}
return recordTypes[this.GetRecordType()].name;
}

public byte[] GetFieldData()
{
return this.GetFieldBytes(this.fieldIndex);
}

/// <summary>
/// Matches the name against the type's labels with _f4b, selects that field, and decodes it. If
/// nothing matches, it throws 221.
/// </summary>
public byte[] GetFieldDataByName(string fieldName)
{
string[] fieldNames = recordTypes[this.GetRecordType()].labels;
for (int i = 0; i < fieldNames.Length; i++)
{
if (StringUtil._f4b(fieldName, fieldNames[i]))
{
this.SetFieldIndex(i);
return this.GetFieldBytes(i);
}
}
throw new MailException(221, "No such field exists for this record type.");
}
/// <summary>
/// Field-list mode: WKS and SRV return a fresh buffer each call; index 0 holds a string and other
/// indexes hold a byte (WKS) or an int (SRV). Other types cache the value's ToString text in
/// fieldBuffer.
/// </summary>
public byte[] GetTextFieldData(int index)
{
if (this.fieldBuffer.GetLength() == 0)
{
ByteBuffer result = new ByteBuffer();
switch (this.recordType)
{
case TypeWKS:
if (index == 0)
{
result.AppendText((string) this.fieldValues[index]);
}
else
{
result.AppendByte((byte) this.fieldValues[index]);
}
return result.ToArray();
case TypeSRV:
if (index == 0)
{
result.AppendText((string) this.fieldValues[index]);
}
else
{
result.AppendInt32((int) this.fieldValues[index]);
}
return result.ToArray();
default:
this.fieldBuffer.AppendText(this.fieldValues[index].ToString());
break;
}
}

return this.fieldBuffer.ToArray();
}

/// <summary>
/// Writes one 16-bit group from two bytes without leading zeros, via a 16-entry table indexed by
/// nibble (TypeMX, 15, masks the low nibble). For bytes 0, 1 only the last nibble is written; for
/// 13, 184 three nibbles are written.
/// </summary>
private void AppendHexGroup(ByteBuffer buffer, byte[] data, int offset)
{
byte[] hexDigits = new byte[] {48, 49, 50, 51, 52, 53, 54, 55, 56, 57, 97, 98, 99, LetterD, 101, 102};
if ((data[offset] & 240) != 0)
{
buffer.AppendInt32(hexDigits[((data[offset] >> 4) & TypeMX)]);
}
if ((data[offset] & 240) != 0 || (data[offset] & TypeMX) != 0)
{
buffer.AppendInt32(hexDigits[(data[offset] & TypeMX)]);
}
if ((data[offset] & 255) != 0 || (data[offset + 1] & 240) != 0)
{
buffer.AppendInt32(hexDigits[((data[offset + 1] >> 4) & TypeMX)]);
}
buffer.AppendInt32(hexDigits[(data[offset + 1] & TypeMX)]);
}
/// <summary>
/// Field-list mode wins if any values exist. Otherwise rawData picks text or wire parsing.
/// </summary>
public byte[] GetFieldBytes(int index)
{
if (this.fieldValues.Count > 0)
{
return this.GetTextFieldData(index);
}
if (this.rawData == null)
{
if (this.fieldBuffer.GetLength() == 0)
{
string[] parts = StringUtil._Ptj(this.textData, " ");
// The text form is split by _Ptj on a space; a negative index, such as the initial -1, takes the
// last part.
string part = index >= 0 ? parts[index] : parts[parts.Length - 1];
this.fieldBuffer.SetText(StringUtil._bPj(part, new char[] {'.'}));
}
return this.fieldBuffer.ToArray();
}
// Wire fields are variable length, so each case walks from the record start through every earlier
// field to reach the requested index. Nested steps reset the buffer, leaving only the last field
// read.
if (this.fieldBuffer.GetLength() == 0)
{
int pos = this.dataOffset;
switch (this.recordType)
{
// Four bytes written as decimal numbers separated by byte 46.
case TypeA:
this.fieldBuffer.AppendBytes(StringUtil._1wG(""+(this.rawData[pos++] & 255)))._Okj((byte)(46));
this.fieldBuffer.AppendBytes(StringUtil._1wG(""+(this.rawData[pos++] & 255)))._Okj((byte)(46));
this.fieldBuffer.AppendBytes(StringUtil._1wG(""+(this.rawData[pos++] & 255)))._Okj((byte)(46));
this.fieldBuffer.AppendBytes(StringUtil._1wG(""+(this.rawData[pos++] & 255)));
break;
case TypeNS:
case TypeMD:
case TypeMF:
case TypeCNAME:
case TypeMB:
case TypeMG:
case TypeMR:
case TypePTR:
case TypeX25:
case TypeISDN:
case TypeDNAME:
pos = ReadName(this.rawData, pos, this.fieldBuffer);
break;
// Finds the longest run of all-zero 16-bit groups; on ties the first run wins. Runs shorter than
// two groups are dropped so they are not compressed.
case TypeAAAA:
byte[] colon = StringUtil._1wG(":");
byte[] doubleColon = StringUtil._1wG("::");
int start = pos;
int group;
int bestRunStart = -1;
int bestRunLength = 0;
int runStart = -1;
int runLength = 0;
for (group = 0; group < 8; group++)
{
if (this.rawData[start + group*2] == 0 && this.rawData[start + group*2 + 1] == 0)
{
if (runStart == -1)
{
runStart = group;
runLength = 1;
}
else
{
runLength++;
}
}
else if (runStart != -1)
{
if (bestRunStart == -1 || runLength > bestRunLength)
{
bestRunStart = runStart;
bestRunLength = runLength;
}
runStart = -1;
}
}
if (runStart != -1)
{
if (bestRunStart == -1 || runLength > bestRunLength)
{
bestRunStart = runStart;
bestRunLength = runLength;
}
}
// Example: groups 1,0,0,0,0,0,0,1 give a run at group 1 of length 6. Groups 1,0,1,... give a run
// of 1, which is discarded.
if (bestRunStart != -1 && bestRunLength < 2)
{
bestRunStart = -1;
}
// A leading zero run of 6 groups, or of 5 followed by bytes 10–11 both 255, is written with the
// last four bytes (from offset 12) as dotted decimals. The break leaves the switch.
if (bestRunStart == 0)
{
if (bestRunLength == 6 || (bestRunLength == 5 && this.rawData[start + TypeNULL] == 0xFF && this.rawData[start + TypeNULL + 1] == 0xFF))
{
this.fieldBuffer.SetAllContent(doubleColon);
if (bestRunLength == 5)
{
this.fieldBuffer.SetAllContent(StringUtil._1wG("::ffff:"));
}
this.fieldBuffer.AppendBytes(StringUtil._1wG(""+(this.rawData[start + TypePTR] & 255)));
this.fieldBuffer.AppendByte((byte)(46));
this.fieldBuffer.AppendBytes(StringUtil._1wG(""+(this.rawData[start + TypePTR + 1] & 255)));
this.fieldBuffer.AppendByte((byte)(46));
this.fieldBuffer.AppendBytes(StringUtil._1wG(""+(this.rawData[start + TypePTR + 2] & 255)));
this.fieldBuffer.AppendByte((byte)(46));
this.fieldBuffer.AppendBytes(StringUtil._1wG(""+(this.rawData[start + TypePTR + 3] & 255)));
break;
}
}
// Example: groups 2001,db8,0,0,0,0,0,1 with run start 2 and length 5. Group 2 writes one colon and
// jumps to group 7. The separator colon then gives "2001:db8::1". A run ending at group 8 writes
// the second colon and stops.
for (group = 0; group < 8; group++)
{
if (group == bestRunStart)
{
this.fieldBuffer.AppendBytes(colon);
group = group + bestRunLength;
if (group == 8)
{
this.fieldBuffer.AppendBytes(colon);
break;
}
}
if (group != 0)
{
this.fieldBuffer.AppendBytes(colon);
}
this.AppendHexGroup(this.fieldBuffer, this.rawData, start + group*2);
}
break;
// SOA: two names, then five 4-byte numbers formatted from _7nh. Index 0 stops after MNAME and
// index 6 after the fifth number.
case TypeSOA:
pos = ReadName(this.rawData, pos, this.fieldBuffer);
if (index != 0)
{
pos = ReadName(this.rawData, pos, this.fieldBuffer);
if (index != 1)
{
this.fieldBuffer.ResetBuffer();
this.fieldBuffer.AppendBytes(StringUtil._1wG(""+StringUtil._7nh(this.rawData, pos, 4)));
pos = pos + 4;
if (index != 2)
{
this.fieldBuffer.ResetBuffer();
this.fieldBuffer.AppendBytes(StringUtil._1wG(""+StringUtil._7nh(this.rawData, pos, 4)));
pos = pos + 4;
if (index != 3)
{
this.fieldBuffer.ResetBuffer();
this.fieldBuffer.AppendBytes(StringUtil._1wG(""+StringUtil._7nh(this.rawData, pos, 4)));
pos = pos + 4;
if (index != 4)
{
this.fieldBuffer.ResetBuffer();
this.fieldBuffer.AppendBytes(StringUtil._1wG(""+StringUtil._7nh(this.rawData, pos, 4)));
pos = pos + 4;
if (index != 5)
{
this.fieldBuffer.ResetBuffer();
this.fieldBuffer.AppendBytes(StringUtil._1wG(""+StringUtil._7nh(this.rawData, pos, 4)));
pos = pos + 4;
}
}
}
}
}
}
break;
// Only the first length-prefixed string of the record is returned.
case TypeTXT:
this.fieldBuffer.ResetBuffer();
this.fieldBuffer.AppendBytes(StringUtil._z0j(this.rawData, pos + 1, this.rawData[pos] & 255));
pos += this.rawData[pos] + 1;
break;
// HINFO: two length-prefixed strings. Any index other than 0 replaces the first string with the
// second.
case TypeHINFO:
this.fieldBuffer.ResetBuffer();
this.fieldBuffer.AppendBytes(StringUtil._z0j(this.rawData, pos + 1, this.rawData[pos] & 255));
pos += (this.rawData[pos] & 255) + 1;
if (index != 0)
{
this.fieldBuffer.ResetBuffer();
this.fieldBuffer.AppendBytes(StringUtil._z0j(this.rawData, pos + 1, this.rawData[pos] & 255));
pos += (this.rawData[pos] & 255) + 1;
}
break;
case TypeMINFO:
case TypeRP:
pos = ReadName(this.rawData, pos, this.fieldBuffer);
if (index != 0)
{
pos = ReadName(this.rawData, pos, this.fieldBuffer);
}
break;
// A 2-byte number followed by a name; any index other than 0 gives the name.
case TypeMX:
case TypeAFSDB:
case TypeRT:
this.fieldBuffer.AppendBytes(StringUtil._1wG(""+StringUtil._7nh(this.rawData, pos, 2)));
pos += 2;
if (index != 0)
{
pos = ReadName(this.rawData, pos, this.fieldBuffer);
}
break;
// WKS: a dotted address, a protocol byte, then a bitmap. Reading is bounded by both the record's
// end and the array's end.
case TypeWKS:
this.fieldBuffer.AppendBytes(StringUtil._1wG(""+(this.rawData[pos++] & 255)))._Okj((byte)(46));
this.fieldBuffer.AppendBytes(StringUtil._1wG(""+(this.rawData[pos++] & 255)))._Okj((byte)(46));
this.fieldBuffer.AppendBytes(StringUtil._1wG(""+(this.rawData[pos++] & 255)))._Okj((byte)(46));
this.fieldBuffer.AppendBytes(StringUtil._1wG(""+(this.rawData[pos++] & 255)));
if (index != 0)
{
this.fieldBuffer.ResetBuffer();
this.fieldBuffer.AppendBytes(StringUtil._1wG(""+(this.rawData[pos++] & 255)));
if (index != 1)
{
this.fieldBuffer.ResetBuffer();
// Each set bit, most significant first, contributes its overall bit position as a port. Example: a
// first bitmap byte with bits 5 and 7 set gives "5 7".
byte mask = (byte) 128;
int port = 0;
while (pos < this.dataOffset + this.dataLength && pos < this.rawData.Length)
{
for (int bit = 0; bit < 8; bit++)
{
if ((this.rawData[pos] & (mask >> bit)) != 0)
{
if (this.fieldBuffer.GetLength() > 0)
{
this.fieldBuffer.AppendByte((byte)(32));
}
this.fieldBuffer.AppendBytes(StringUtil._1wG(""+port));
}
port++;
}
pos++;
}
}
}
break;
// SRV: three 2-byte numbers, then the target name.
case TypeSRV:
this.fieldBuffer.AppendBytes(StringUtil._1wG(""+StringUtil._7nh(this.rawData, pos, 2)));
pos += 2;
if (index != 0)
{
this.fieldBuffer.ResetBuffer();
this.fieldBuffer.AppendBytes(StringUtil._1wG(""+StringUtil._7nh(this.rawData, pos, 2)));
pos += 2;
if (index != 1)
{
this.fieldBuffer.ResetBuffer();
this.fieldBuffer.AppendBytes(StringUtil._1wG(""+StringUtil._7nh(this.rawData, pos, 2)));
pos += 2;
if (index != 2)
{
pos = ReadName(this.rawData, pos, this.fieldBuffer);
}
}
}
break;
// NAPTR: two 2-byte numbers, then four ReadLabel calls without recursion. Each call reads one
// length-prefixed item or one pointer.
case TypeNAPTR:
this.fieldBuffer.AppendBytes(StringUtil._1wG(""+StringUtil._7nh(this.rawData, pos, 2)));
pos += 2;
if (index != 0)
{
this.fieldBuffer.ResetBuffer();
this.fieldBuffer.AppendBytes(StringUtil._1wG(""+StringUtil._7nh(this.rawData, pos, 2)));
pos += 2;
if (index != 1)
{
pos = ReadLabel(this.rawData, pos, this.fieldBuffer, false);
if (index != 2)
{
pos = ReadLabel(this.rawData, pos, this.fieldBuffer, false);
if (index != 3)
{
pos = ReadLabel(this.rawData, pos, this.fieldBuffer, false);
if (index != 4)
{
pos = ReadLabel(this.rawData, pos, this.fieldBuffer, false);
}
}
}
}
}
break;
// CERT: a 2-byte type, a 2-byte key tag, a 1-byte algorithm, then the remaining dataLength - 5
// bytes.
case TypeCERT:
this.fieldBuffer.AppendBytes(StringUtil._1wG(""+StringUtil._7nh(this.rawData, pos, 2)));
pos += 2;
if (index != 0)
{
this.fieldBuffer.ResetBuffer();
this.fieldBuffer.AppendBytes(StringUtil._1wG(""+StringUtil._7nh(this.rawData, pos, 2)));
pos += 2;
if (index != 1)
{
this.fieldBuffer.ResetBuffer();
this.fieldBuffer.AppendBytes(StringUtil._1wG(""+StringUtil._7nh(this.rawData, pos, 1)));
pos++;
if (index != 2)
{
this.fieldBuffer.ResetBuffer();
this.fieldBuffer.AppendRange(this.rawData, pos, pos + (this.dataLength-5));
}
}
}
break;
// A6: a prefix length byte, then enough bytes to hold the remaining 128 - prefix bits. Prefix 64
// gives (64+7)/8 = 8 bytes, and prefix 0 gives 16. The prefix name follows those bytes.
case TypeA6:
int prefixLength = StringUtil._7nh(this.rawData, pos, 1);
this.fieldBuffer.ResetBuffer();
this.fieldBuffer.AppendBytes(StringUtil._1wG(""+prefixLength));
if (index != 0)
{
pos++;
int suffixLength = (128 - prefixLength + 7) / 8;
this.fieldBuffer.ResetBuffer();
this.fieldBuffer.AppendBytes(StringUtil._1wG(StringUtil._eBe(this.rawData, pos, suffixLength)));
if (index != 1)
{
ReadName(this.rawData, pos + suffixLength, this.fieldBuffer);
}
}
break;
default:
string message = "Unknown record type (can't parse fields).";
throw new MailException(223, message);
} //switch
}
return this.fieldBuffer.ToArray();
}
/// <summary>
/// Reads the current field as a string. The CERT certificate bytes (field 3) pass through _k8I
/// first.
/// </summary>
public string GetFieldString()
{
byte[] data = this.GetFieldBytes(this.fieldIndex);
if (this.recordType == TypeCERT && this.fieldIndex == 3)
{
return StringUtil._FXI(StringUtil._k8I(8, data));
}
return StringUtil._FXI(data);
}
private static void ThrowInvalidFieldIndex()
{
string message = "Invalid field index for record type.";
throw new MailException(221, message);
}

/// <summary>
/// Clears the buffer, then decodes a full name, following pointers.
/// </summary>
private static int ReadName(byte[] data, int offset, ByteBuffer buffer)
{
buffer.ResetBuffer();
return ParseName(data, offset, buffer, true);
}

/// <summary>
/// Like ReadName, but with recurse false only one label, pointer or terminator is read.
/// </summary>
private static int ReadLabel(byte[] data, int offset, ByteBuffer buffer, bool recurse)
{
buffer.ResetBuffer();
return ParseName(data, offset, buffer, recurse);
}

/// <summary>
/// Appends to existing buffer content without clearing it.
/// </summary>
private static int AppendName(byte[] data, int offset, ByteBuffer buffer)
{
return ParseName(data, offset, buffer, true);
}

private static int ParseName(byte[] data, int offset, ByteBuffer buffer, bool recurse)
{
return ResourceRecord.ParseName(data, offset, buffer, recurse, int.MaxValue);
}

/// <summary>
/// Decodes a name at `offset`, joins labels with byte 46, and returns the offset just after the
/// name. A pointer is followed only if it lies before both `offset` and `pointerLimit`. Each
/// followed pointer then becomes the new limit, so jumps strictly decrease and the recursion ends.
/// </summary>
private static int ParseName(byte[] data, int offset, ByteBuffer buffer, bool recurse, int pointerLimit)
{
// Out-of-range offsets end parsing by returning data.Length.
if (offset >= data.Length || offset < 0)
{
return data.Length;
}
if (data[offset] == 0)
{
return offset + 1;
}
// Either of the top two bits set marks a 2-byte pointer. Example: bytes 192, 12 at offset 40 give
// pointer 12. The name at 12 is appended and 42 is returned, while parsing of the current name
// stops there.
if ((data[offset] & 192) != 0)
{
if (offset + 1 >= data.Length)
{
return data.Length;
}
int pointer = ResourceRecord.TypeTableSize*(data[offset] & 63) + data[offset + 1];
if (pointer < offset && pointer < pointerLimit)
{
ResourceRecord.ParseName(data, pointer, buffer, recurse, pointer);
}
return offset + 2;
}
if (data[offset] == 0)
{
return offset + 1;
}
// Byte 46 is inserted only between labels, never before the first one.
if (buffer.GetLength() > 0)
{
buffer.AppendByte((byte)(46));
}
buffer.AppendRange(data, offset+1, offset+1+data[offset]);
// Non-recursive reads return just past this single label.
if (!recurse)
{
return offset+1+data[offset];
}
return ResourceRecord.ParseName(data, offset+1+data[offset], buffer, recurse, pointerLimit);
}

/// <summary>
/// MemberwiseClone shares rawData with the original. The copy gets an empty cache, so it decodes
/// afresh, and a shallow copy of the value list.
/// </summary>
public override object Clone()
{
ResourceRecord copy = (ResourceRecord)this.MemberwiseClone();
copy.fieldBuffer = new ByteBuffer();
copy.fieldValues = (ArrayList)this.fieldValues.Clone();
return copy;
}

}
}
