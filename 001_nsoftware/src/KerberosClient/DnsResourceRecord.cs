/*
 * Holds one DNS resource record and turns its data into text, one field at a time. A record comes
 * from a slice of a raw message buffer, from a type, class and space-separated value string, or
 * from a prepared list of field values. The getters pick the wire members when a byte buffer was
 * given and the text members otherwise. A static table maps each known type code to its name and
 * ordered field names. Callers choose a field with SetFieldIndex or GetFieldBytesByName, then read
 * it through GetFieldBytes or ToText, which decode it and cache the text until the index changes.
 */
using System;
using System.Collections;
namespace KerberosClient {
internal class DnsResourceRecord : MailEntity {
public const int TypeA = 1;
public const int TypeNs = 2;
public const int TypeMd = 3;
public const int TypeMf = 4;
public const int TypeCname = 5;
public const int TypeSoa = 6;
public const int TypeMb = 7;
public const int TypeMg = 8;
public const int TypeMr = 9;
public const int TypeNull = 10;
public const int TypeWks = 11;
public const int TypePtr = 12;
public const int TypeHinfo = 13;
public const int TypeMinfo = 14;
public const int TypeMx = 15;
public const int TypeTxt = 16;
public const int TypeRp = 17;
public const int TypeAfsdb = 18;
public const int TypeX25 = 19;
public const int TypeIsdn = 20;
public const int TypeRt = 21;
public const int TypeAaaa = 28;
public const int TypeSrv = 33;
public const int TypeNaptr = 35;
public const int TypeCert = 37;
public const int TypeA6 = 38;
public const int TypeDname = 39;
public const int LetterD = 100;
public const int ReservedCode252 = 252;
public const int TableSize = 256;
/// <summary>
/// Indexed directly by type code. Codes with no entry count as unknown: FieldCount returns 0 for
/// them, and the name getters return empty strings.
/// </summary>
private static RecordTypeInfo[] RecordTypes;
/// <summary>
/// Wire-mode source: the record data is _dataLength bytes of this array starting at _dataOffset.
/// Whether this is non-null decides whether the getters read the _record* members or the _text*
/// members.
/// </summary>
private byte[] _data;
private int _dataOffset;
private int _recordClass;
private int _recordType;
private int _dataLength;
/// <summary>
/// Text-mode members, read by the getters whenever _data is null.
/// </summary>
private string _textName;
private int _textType;
private int _textClass;
private string _textValue;
/// <summary>
/// Fills the lookup table once. The order of each FieldNames array is the field index that
/// FormatField decodes, so both must change together.
/// </summary>
static DnsResourceRecord() {
RecordTypes = new RecordTypeInfo[TableSize];
for (int i = 0; i < TableSize; i++) {
RecordTypes[i] = null;
}
RecordTypes[1] = new RecordTypeInfo("A", new string[]{"ADDRESS"});
RecordTypes[2] = new RecordTypeInfo("NS", new string[]{"DNAME"});
RecordTypes[3] = new RecordTypeInfo("MD", new string[]{"MADNAME"});
RecordTypes[4] = new RecordTypeInfo("MF", new string[]{"MADNAME"});
RecordTypes[5] = new RecordTypeInfo("CNAME", new string[]{"CNAME"});
RecordTypes[6] = new RecordTypeInfo("SOA", new string[]{"MNAME", "RNAME", "SERIAL", "REFRESH", "RETRY", "EXPIRE", "MINIMUM"});
RecordTypes[7] = new RecordTypeInfo("MB", new string[]{"MADNAME"});
RecordTypes[8] = new RecordTypeInfo("MG", new string[]{"MGMNAME"});
RecordTypes[9] = new RecordTypeInfo("MR", new string[]{"NEWNAME"});
RecordTypes[TypeNull] = new RecordTypeInfo("NULL", new string[0]);
RecordTypes[TypeWks] = new RecordTypeInfo("WKS", new string[]{"ADDRESS", "PROTOCOL", "SERVICEMAP"});
RecordTypes[TypePtr] = new RecordTypeInfo("PTR", new string[]{"PTRDNAME"});
RecordTypes[TypeHinfo] = new RecordTypeInfo("HINFO", new string[]{"CPU", "OS"});
RecordTypes[TypeMinfo] = new RecordTypeInfo("MINFO", new string[]{"RMAILBX", "EMAILBX"});
RecordTypes[TypeMx] = new RecordTypeInfo("MX", new string[]{"PREFERENCE", "EXCHANGE"});
RecordTypes[TypeTxt] = new RecordTypeInfo("TXT", new string[]{"TXT"});
RecordTypes[TypeRp] = new RecordTypeInfo("RP", new string[]{"MBOXDNAME", "TXTDNAME"});
RecordTypes[TypeAfsdb] = new RecordTypeInfo("AFSDB", new string[]{"SUBTYPE", "HOSTNAME"});
RecordTypes[TypeX25] = new RecordTypeInfo("X25", new string[]{"PSDNADDRESS"});
RecordTypes[TypeIsdn] = new RecordTypeInfo("ISDN", new string[]{"ISDNADDRESS"});
RecordTypes[TypeRt] = new RecordTypeInfo("RT", new string[]{"PREFERENCE", "INTERMEDIATE"});
RecordTypes[TypeAaaa] = new RecordTypeInfo("AAAA", new string[]{"ADDRESS"});
RecordTypes[TypeSrv] = new RecordTypeInfo("SRV", new string[]{"PRIORITY", "WEIGHT", "PORT", "TARGET"});
RecordTypes[TypeNaptr] = new RecordTypeInfo("NAPTR", new string[]{"ORDER", "PRIORITY", "FLAGS", "SERVICES", "REGEXP", "REPLACEMENT"});
RecordTypes[TypeCert] = new RecordTypeInfo("CERT", new string[]{"TYPE", "KEYTAG", "ALGORITHM", "CERTIFICATE"});
RecordTypes[TypeA6] = new RecordTypeInfo("A6", new string[]{"PREFIX_LEN", "ADDRESS_SUFFIX", "PREFIX_NAME"});
RecordTypes[TypeDname] = new RecordTypeInfo("DNAME", new string[]{"DNAME"});
}
/// <summary>
/// -1 means no field is selected. In text mode, FormatField with -1 returns the last
/// space-separated part.
/// </summary>
private int _fieldIndex = -1;
private string _name = "";
/// <summary>
/// When non-empty, FormatField serves fields from this list and ignores both _data and _textValue.
/// </summary>
private ArrayList _values = new ArrayList();
/// <summary>
/// Cached text of the current field. While non-empty it is returned whatever index FormatField
/// receives, so it is only valid for the index last set through SetFieldIndex.
/// </summary>
private ByteBuffer _fieldBuffer = new ByteBuffer();
public DnsResourceRecord() {
}
/// <summary>
/// Keeps a reference to the caller's array rather than a copy. The owner name comes in already
/// decoded, because compressed names can point anywhere in the message.
/// </summary>
public DnsResourceRecord(byte[] data, int offset, int length, string name, int recordClass, int recordType) {
_data = data;
_dataOffset = offset;
_name = name;
_recordClass = recordClass;
_recordType = recordType;
_dataLength = length;
}
public DnsResourceRecord(string name, int recordType, int recordClass, string value) {
_textName = name;
_textType = recordType;
_textClass = recordClass;
_textValue = value;
}
/// <summary>
/// Sets both the wire and the text members for type and class. FormatValues switches on
/// _recordType, while the getters read the text members because _data stays null.
/// </summary>
public DnsResourceRecord(ArrayList values, int length, string name, int recordClass, int recordType) {
_values = values;
_name = name;
_textName = name;
_textType = recordType;
_textClass = recordClass;
_recordClass = recordClass;
_recordType = recordType;
_dataLength = length;
}
/// <summary>
/// Returns the raw record data slice in wire mode, and the value string's bytes otherwise.
/// </summary>
public byte[] GetBytes() {
if (_data != null) {
return TextUtil.SubArray(_data, _dataOffset, _dataLength);
}
return TextUtil.GetBytes(_textValue);
}
public string GetName() {
if (_data != null) {
return _name;
}
return _textName;
}
/// <summary>
/// Known means a code from 1 to 255 whose table slot is filled.
/// </summary>
private bool IsKnownType() {
return GetRecordType() > 0 && GetRecordType() < TableSize && RecordTypes[GetRecordType()] != null;
}
public int FieldCount() {
if (!IsKnownType()) {
return 0;
}
return RecordTypes[GetRecordType()].FieldCount;
}
public int FieldIndex() {
return _fieldIndex;
}
/// <summary>
/// The range check uses FieldCount, so an unknown type rejects every index. The cache is cleared
/// only when the index really changes, so setting the same index again does not cause a reparse.
/// </summary>
public void SetFieldIndex(int index) {
if (index < 0 || index >= FieldCount()) {
throw new MailException(221, "Field index out of range.");
}
if (_fieldIndex != index) {
_fieldIndex = index;
_fieldBuffer.Reset();
}
}
public string GetFieldName() {
if (!IsKnownType()) {
return "";
}
return RecordTypes[GetRecordType()].FieldNames[_fieldIndex];
}
public int GetClass() {
if (_data != null) {
return _recordClass;
}
return _textClass;
}
public int GetRecordType() {
if (_data != null) {
return _recordType;
}
return _textType;
}
public string GetTypeName() {
if (!IsKnownType()) {
return "";
}
return RecordTypes[GetRecordType()].TypeName;
}
public byte[] GetFieldBytes() {
return FormatField(_fieldIndex);
}
/// <summary>
/// Case-insensitive linear search of the field names. A match also becomes the current index, which
/// resets the cache before formatting. If no name matches, error 221 is thrown.
/// </summary>
public byte[] GetFieldBytesByName(string fieldName) {
string[] names = RecordTypes[GetRecordType()].FieldNames;

int i=0;
for (; i < names.Length; i++) {
if (TextUtil.EqualsIgnoreCase(fieldName, names[i])) {
SetFieldIndex(i);
return FormatField(i);
}
}
throw new MailException(221, "No such field exists for this record type.");
}
/// <summary>
/// For WKS (11) and SRV (33), a fresh buffer is built on every call and the cache is not used. WKS
/// index 0 is the address string and its other fields are single bytes. SRV index 3 is the target
/// string and its other fields are ints. Every other type caches the value's ToString text.
/// </summary>
public byte[] FormatValues(int index) {
if (_fieldBuffer.GetLength() == 0) {
ByteBuffer buffer = new ByteBuffer();
switch (_recordType) {
case 11:

if (index == 0) {
buffer.AppendText((string)_values[index]);
}
else {
 buffer.AppendByte((byte)_values[index]);
}
return buffer.ToArray();
case 33:

if (index == 3) {
buffer.AppendText((string)_values[index]);
}
else {
 buffer.AppendInt((int)_values[index]);
}
return buffer.ToArray();
}
_fieldBuffer.AppendText(_values[index].ToString());
}
return _fieldBuffer.ToArray();
}
/// <summary>
/// Writes a 16-bit group from two bytes as hex with leading zero nibbles dropped, but always at
/// least one digit. TypeMx (15) serves as the low-nibble mask and 240 as the high-nibble mask.
/// Bytes 00 0a give "a", and 01 00 gives "100".
/// </summary>
private void AppendHexGroup(ByteBuffer output, byte[] data, int offset) {
byte[] hexDigits = new byte[]{48, 49, 50, 51, 52, 53, 54, 55, 56, 57, 97, 98, 99, LetterD, 101, 102};
if ((data[offset] & 240) != 0) {
output.AppendInt(hexDigits[data[offset] >> 4 & TypeMx]);
}
if ((data[offset] & 240) != 0 || (data[offset] & TypeMx) != 0) {
output.AppendInt(hexDigits[data[offset] & TypeMx]);
}
if ((data[offset] & 255) != 0 || (data[offset + 1] & 240) != 0) {
output.AppendInt(hexDigits[data[offset + 1] >> 4 & TypeMx]);
}
output.AppendInt(hexDigits[data[offset + 1] & TypeMx]);
}
/// <summary>
/// Sources are tried in order: the value list, then the text value, then the wire data. Text and
/// wire results are cached in _fieldBuffer.
/// </summary>
public byte[] FormatField(int index) {
if (_values.Count > 0) {
return FormatValues(index);
}
if (_data == null) {
if (_fieldBuffer.GetLength() == 0) {
// Example: the value "10 mx.test." with index 1 picks "mx.test.", and trimming the dots stores
// "mx.test".
string[] parts = TextUtil.Split(_textValue, " ");
string part = index >= 0 ? parts[index] : parts[parts.Length - 1];
_fieldBuffer.AssignText(TextUtil.TrimEnd(part, new char[]{'.'}));
}
return _fieldBuffer.ToArray();
}
// Walks the fixed fields from the start of the record data up to the requested index. Each deeper
// step resets the buffer, so it ends up holding only the requested field.
if (_fieldBuffer.GetLength() == 0) {
int offset = _dataOffset;
switch (_recordType) {
case 1:
// A record: the four address bytes in dotted decimal.
_fieldBuffer.Append(TextUtil.GetBytes((_data[offset++] & 255).ToString() ?? "")).AppendByte(46);
_fieldBuffer.Append(TextUtil.GetBytes((_data[offset++] & 255).ToString() ?? "")).AppendByte(46);
_fieldBuffer.Append(TextUtil.GetBytes((_data[offset++] & 255).ToString() ?? "")).AppendByte(46);
_fieldBuffer.Append(TextUtil.GetBytes((_data[offset++] & 255).ToString() ?? ""));
break;
case 2:
case 3:
case 4:
case 5:
case 7:
case 8:
case 9:
case 12:
case 19:
case 20:
case 39:
// Types whose only field is one domain name.
offset = ReadDomainName(_data, offset, _fieldBuffer);
break;
case 28:
byte[] colon = TextUtil.GetBytes(":");
byte[] doubleColon = TextUtil.GetBytes("::");
int start = offset;
int group;
int bestStart = -1;
int bestLength = 0;
int runStart = -1;
int runLength = 0;
group = 0;
// Finds the longest run of all-zero 16-bit groups. The strict > keeps the first run on ties, and
// the check after the loop catches a run that reaches group 7.
for (; group < 8; group++) {
if (_data[start + group * 2] == 0 && _data[start + group * 2 + 1] == 0) {
if (runStart == -1) {
runStart = group;
runLength = 1;
}
else {
 runLength++;
}
}
else if (runStart != -1) {
 if (bestStart == -1 || runLength > bestLength) {
bestStart = runStart;
bestLength = runLength;
}
runStart = -1;
}
}
if (runStart != -1) {
if (bestStart == -1 || runLength > bestLength) {
bestStart = runStart;
bestLength = runLength;
}
}
// A single zero group is not compressed.
if (bestStart != -1 && bestLength < 2) {
bestStart = -1;
}
// Groups 0–5 zero, or groups 0–4 zero with bytes 10–11 both 255, print bytes 12–15 as an embedded
// IPv4 address after "::" or "::ffff:".
if (bestStart == 0) {
if (bestLength == 6 || bestLength == 5 && _data[start + TypeNull] == 255 && _data[start + TypeNull + 1] == 255) {
_fieldBuffer.AssignAll(doubleColon);
if (bestLength == 5) {
_fieldBuffer.AssignAll(TextUtil.GetBytes("::ffff:"));
}
_fieldBuffer.Append(TextUtil.GetBytes((_data[start + TypePtr] & 255).ToString() ?? ""));
_fieldBuffer.AppendByte(46);
_fieldBuffer.Append(TextUtil.GetBytes((_data[start + TypePtr + 1] & 255).ToString() ?? ""));
_fieldBuffer.AppendByte(46);
_fieldBuffer.Append(TextUtil.GetBytes((_data[start + TypePtr + 2] & 255).ToString() ?? ""));
_fieldBuffer.AppendByte(46);
_fieldBuffer.Append(TextUtil.GetBytes((_data[start + TypePtr + 3] & 255).ToString() ?? ""));
break;
}
}
// At the zero run, one colon is written and the run is skipped; the colon written before the next
// group makes "::". Example: 2001:db8:0:0:0:0:0:1 becomes "2001:db8::1". An all-zero address
// reaches group 8 and ends as "::".
group = 0;
for (; group < 8; group++) {
if (group == bestStart) {
_fieldBuffer.Append(colon);
group += bestLength;
if (group == 8) {
_fieldBuffer.Append(colon);
break;
}
}
if (group != 0) {
_fieldBuffer.Append(colon);
}
AppendHexGroup(_fieldBuffer, _data, start + group * 2);
}
break;
case 6:
// SOA: index 0 is MNAME and index 1 is RNAME. Deeper indexes skip both names, then read 4-byte
// values in turn, so index 2 yields SERIAL.
offset = ReadDomainName(_data, offset, _fieldBuffer);
if (index != 0) {
offset = ReadDomainName(_data, offset, _fieldBuffer);
if (index != 1) {
_fieldBuffer.Reset();
_fieldBuffer.Append(TextUtil.GetBytes(TextUtil.ReadUInt(_data, offset, 4).ToString() ?? ""));
offset += 4;
if (index != 2) {
_fieldBuffer.Reset();
_fieldBuffer.Append(TextUtil.GetBytes(TextUtil.ReadUInt(_data, offset, 4).ToString() ?? ""));
offset += 4;
if (index != 3) {
_fieldBuffer.Reset();
_fieldBuffer.Append(TextUtil.GetBytes(TextUtil.ReadUInt(_data, offset, 4).ToString() ?? ""));
offset += 4;
if (index != 4) {
_fieldBuffer.Reset();
_fieldBuffer.Append(TextUtil.GetBytes(TextUtil.ReadUInt(_data, offset, 4).ToString() ?? ""));
offset += 4;
if (index != 5) {
_fieldBuffer.Reset();
_fieldBuffer.Append(TextUtil.GetBytes(TextUtil.ReadUInt(_data, offset, 4).ToString() ?? ""));
offset += 4;
}
}
}
}
}
}
break;
case 16:
_fieldBuffer.Reset();
// Only the first length-prefixed string of the TXT data is read.
_fieldBuffer.Append(TextUtil.SubArray(_data, offset + 1, _data[offset] & 255));
offset += _data[offset] + 1;
break;
case 13:
// HINFO: two length-prefixed strings, CPU at index 0 and OS after it.
_fieldBuffer.Reset();
_fieldBuffer.Append(TextUtil.SubArray(_data, offset + 1, _data[offset] & 255));
offset += (_data[offset] & 255) + 1;
if (index != 0) {
_fieldBuffer.Reset();
_fieldBuffer.Append(TextUtil.SubArray(_data, offset + 1, _data[offset] & 255));
offset += (_data[offset] & 255) + 1;
}
break;
case 14:
case 17:
// MINFO and RP: two consecutive domain names.
offset = ReadDomainName(_data, offset, _fieldBuffer);
if (index != 0) {
offset = ReadDomainName(_data, offset, _fieldBuffer);
}
break;
case 15:
case 18:
case 21:
// MX, AFSDB and RT: a 2-byte number followed by a domain name. Index 0 gives the number.
_fieldBuffer.Append(TextUtil.GetBytes(TextUtil.ReadUInt(_data, offset, 2).ToString() ?? ""));
offset += 2;
if (index != 0) {
offset = ReadDomainName(_data, offset, _fieldBuffer);
}
break;
case 11:
// WKS: a four-byte address, then one protocol byte, then a port bitmap.
_fieldBuffer.Append(TextUtil.GetBytes((_data[offset++] & 255).ToString() ?? "")).AppendByte(46);
_fieldBuffer.Append(TextUtil.GetBytes((_data[offset++] & 255).ToString() ?? "")).AppendByte(46);
_fieldBuffer.Append(TextUtil.GetBytes((_data[offset++] & 255).ToString() ?? "")).AppendByte(46);
_fieldBuffer.Append(TextUtil.GetBytes((_data[offset++] & 255).ToString() ?? ""));
byte mask;
if (index != 0) {
 _fieldBuffer.Reset();
_fieldBuffer.Append(TextUtil.GetBytes((_data[offset++] & 255).ToString() ?? ""));
if (index != 1) {
_fieldBuffer.Reset();
// Scans each bitmap byte from its high bit down. Bit positions count from the start of the bitmap
// and run to the end of the record data. A first byte of 0x41 lists ports "1 7", separated by
// spaces.
mask = 128;
int port = 0;
for (; offset < _dataOffset + _dataLength; offset++) {
for (int bit = 0; bit < 8; bit++) {
if ((_data[offset] & mask >> bit) != 0) {
if (_fieldBuffer.GetLength() > 0) {
_fieldBuffer.AppendByte(32);
}
_fieldBuffer.Append(TextUtil.GetBytes(port.ToString() ?? ""));
}
port++;
}
}
}
}
break;
case 33:
// SRV: priority, weight and port, each 2 bytes, then the target name.
_fieldBuffer.Append(TextUtil.GetBytes(TextUtil.ReadUInt(_data, offset, 2).ToString() ?? ""));
offset += 2;
if (index != 0) {
_fieldBuffer.Reset();
_fieldBuffer.Append(TextUtil.GetBytes(TextUtil.ReadUInt(_data, offset, 2).ToString() ?? ""));
offset += 2;
if (index != 1) {
_fieldBuffer.Reset();
_fieldBuffer.Append(TextUtil.GetBytes(TextUtil.ReadUInt(_data, offset, 2).ToString() ?? ""));
offset += 2;
if (index != 2) {
offset = ReadDomainName(_data, offset, _fieldBuffer);
}
}
}
break;
case 35:
// NAPTR: order and preference, each 2 bytes. Then three length-prefixed strings, each read by
// ReadLabels without following further labels. The replacement domain name comes last.
_fieldBuffer.Append(TextUtil.GetBytes(TextUtil.ReadUInt(_data, offset, 2).ToString() ?? ""));
offset += 2;
if (index != 0) {
_fieldBuffer.Reset();
_fieldBuffer.Append(TextUtil.GetBytes(TextUtil.ReadUInt(_data, offset, 2).ToString() ?? ""));
offset += 2;
if (index != 1) {
offset = ReadLabels(_data, offset, _fieldBuffer, false);
if (index != 2) {
offset = ReadLabels(_data, offset, _fieldBuffer, false);
if (index != 3) {
offset = ReadLabels(_data, offset, _fieldBuffer, false);
if (index != 4) {
offset = ReadDomainName(_data, offset, _fieldBuffer);
}
}
}
}
}
break;
case 37:
// CERT: type (2 bytes), key tag (2 bytes), algorithm (1 byte), then the certificate bytes.
_fieldBuffer.Append(TextUtil.GetBytes(TextUtil.ReadUInt(_data, offset, 2).ToString() ?? ""));
offset += 2;
if (index != 0) {
_fieldBuffer.Reset();
_fieldBuffer.Append(TextUtil.GetBytes(TextUtil.ReadUInt(_data, offset, 2).ToString() ?? ""));
offset += 2;
if (index != 1) {
_fieldBuffer.Reset();
_fieldBuffer.Append(TextUtil.GetBytes(TextUtil.ReadUInt(_data, offset, 1).ToString() ?? ""));
offset++;
if (index != 2) {
 _fieldBuffer.Reset();
// The 5 header bytes already consumed are subtracted, so the range covers the rest of the record
// data.
_fieldBuffer.AppendRange(_data, offset, offset + _dataLength - 5);
}
}
}
break;
case 38:
// A6: the number of suffix bytes is the bits not covered by the prefix, rounded up to whole bytes.
// A prefix of 64 gives (64+7)/8 = 8 bytes, and a prefix of 0 gives 16. The prefix name follows the
// suffix.
int prefixLength = TextUtil.ReadUInt(_data, offset, 1);
_fieldBuffer.Reset();
_fieldBuffer.Append(TextUtil.GetBytes(prefixLength.ToString() ?? ""));
if (index != 0) {
offset++;
int suffixLength = (128 - prefixLength + 7) / 8;
_fieldBuffer.Reset();
_fieldBuffer.Append(TextUtil.GetBytes(TextUtil.ToHex(_data, offset, suffixLength) ?? ""));
if (index != 1) {
ReadDomainName(_data, offset + suffixLength, _fieldBuffer);
}
}
break;
default:
// Codes without a case here throw error 223, even if the table lists them.
string message = "Unknown record type (can't parse fields).";
throw new MailException(223, message);
}
}
// An empty result is not cached, so it is decoded again on the next call.
return _fieldBuffer.ToArray();
}
/// <summary>
/// The CERT certificate field (index 3) is passed through TextUtil.Encode before it becomes a
/// string. Every other field is converted as-is.
/// </summary>
public string ToText() {
byte[] value = FormatField(_fieldIndex);
if (_recordType == TypeCert && _fieldIndex == 3) {
return TextUtil.GetString(TextUtil.Encode(8, value));
}
return TextUtil.GetString(value);
}
/// <summary>
/// Both wrappers clear the output first, so the buffer holds only the name just read.
/// </summary>
private static int ReadDomainName(byte[] data, int offset, ByteBuffer output) {
output.Reset();
return ReadName(data, offset, output, true);
}
private static int ReadLabels(byte[] data, int offset, ByteBuffer output, bool followLabels) {
output.Reset();
return ReadName(data, offset, output, followLabels);
}
/// <summary>
/// Appends labels joined by dots and follows compression pointers. The return value is where the
/// caller resumes: just past the terminating zero, or just past the first pointer if one was met.
/// With followLabels false, it returns after one label. An out-of-range offset ends the read.
/// </summary>
private static int ReadName(byte[] data, int offset, ByteBuffer output, bool followLabels) {
int result = -1;
int limit = offset;
while (true) {
if (offset >= data.Length || offset < 0) {
return result == -1 ? data.Length : result;
}
if (data[offset] == 0) {
return result == -1 ? offset + 1 : result;
}
// A length byte with either of its top two bits set is a 2-byte pointer: 256 times its low six
// bits plus the next byte. Example: at offset 43, C0 0C jumps to offset 12 and the caller resumes
// at 45.
if ((data[offset] & 192) != 0) {
int pointer = TableSize * (data[offset] & 63) + data[offset + 1];
if (result == -1) {
result = offset + 2;
}
// Each jump must land before the previous start or target, so pointer loops end instead of
// repeating.
if (pointer >= limit) {
return result;
}
limit = pointer;
offset = pointer;
continue;
}
if (output.GetLength() > 0) {
output.AppendByte(46);
}
output.AppendRange(data, offset + 1, offset + 1 + data[offset]);
if (!followLabels) {
return result == -1 ? offset + 1 + data[offset] : result;
}
offset = offset + 1 + data[offset];
}
}
/// <summary>
/// Gives the copy its own empty cache and a shallow copy of the value list. The raw data array
/// reference is shared with the original.
/// </summary>
public override object Clone() {
DnsResourceRecord copy = (DnsResourceRecord)base.MemberwiseClone();
copy._fieldBuffer = new ByteBuffer();
copy._values = (ArrayList)_values.Clone();
return copy;
}
}
}
