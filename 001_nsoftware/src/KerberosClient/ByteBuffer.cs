/*
 * Keeps bytes in a growable backing array and tracks how many of them are valid in a separate
 * length, so the array may be longer than the data. Assign methods overwrite the contents, while
 * Append and Insert grow them through EnsureCapacity. Remove and Replace shift bytes inside the
 * same array. Instance searches call the static array helpers with the end limited to the valid
 * length. Text conversions use the encoding name in _encoding, which WithEncoding changes; most
 * mutators return the same instance so calls can be chained.
 */
using System;
using System.CodeDom.Compiler;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using System.Xml.Schema;
using IPWorks.KeyChecks;
namespace KerberosClient {
internal class ByteBuffer { 
/// <summary>
/// Only the first _length bytes are meaningful; bytes past that may be stale after Clear,
/// RemoveRange or a shrinking replace.
/// </summary>
private byte[] _buffer; // the buffer
public void SetCollectOnGrow(bool value) {
_collectOnGrow=value;
}
public void SetDoubleGrowth(bool value) {
_doubleGrowth=value;
}
/// <summary>
/// Chooses the growth rule in EnsureCapacity: doubling when set, otherwise required size plus a
/// quarter.
/// </summary>
bool _doubleGrowth;
bool _collectOnGrow;
private int _length;
/// <summary>
/// The array size that Reset restores; SetDefaultCapacity changes it and resets at once.
/// </summary>
private int _defaultCapacity;
internal ByteBuffer():  this(256) {
}
internal ByteBuffer(string text): this(TextUtil.ToBytes(text)) {
}
internal ByteBuffer(byte[] data): this(data, 0, data.Length) {
}
internal ByteBuffer(byte[] data, int offset, int count): this(256) {
AssignRange(data,offset,count);
}
string _encoding=TextUtil.GetDefaultEncoding().WebName;
internal ByteBuffer(int capacity) { _buffer=new byte[capacity]; _defaultCapacity=capacity; }
public ByteBuffer WithEncoding(string encoding) {
_encoding=encoding;
return this;
}
/// <summary>
/// Drops the contents and allocates a fresh array only when the current one differs in size from
/// the default, so an unchanged buffer is reused.
/// </summary>
public void Reset() {
_length=0;
if(_buffer.Length!=_defaultCapacity) _buffer=new byte[_defaultCapacity];
}
/// <summary>
/// Keeps the current array, so capacity gained by earlier growth is retained.
/// </summary>
public void Clear() {
_length=0;
}
public void SetDefaultCapacity(int capacity) {
_defaultCapacity=capacity;
Reset();
}
/// <summary>
/// Copies into the existing array only when it is strictly larger than count; otherwise the array
/// is replaced by the result of TextUtil.CopyOf, so a 256-byte array given exactly 256 bytes is
/// replaced.
/// </summary>
public ByteBuffer AssignRange(byte[] data,int offset,int count) {
if(_buffer.Length > count) ArrayHelper.Copy(data, offset, _buffer, 0, count);
else _buffer=TextUtil.CopyOf(data, offset, count);
_length=count;
return this;
}
public ByteBuffer AssignPrefix(byte[] data, int count) {
return AssignRange(data,0,count);
}
public ByteBuffer AssignAll(byte[] data) {
return AssignPrefix(data, data.Length);
}
public ByteBuffer AssignText(string text) {
return AssignAll(TextUtil.GetBytes(text,_encoding));
}
/// <summary>
/// Adopts the caller's array without copying, so later in-place writes change that array until a
/// growth replaces it.
/// </summary>
public ByteBuffer WrapArray(byte[] data) {
_buffer=data;
_length=(data==null ? 0 : data.Length);
return this;
}
public ByteBuffer SetOrAppend(byte[] data) {
if(_length!=0)
return Append(data);
return AssignAll(data);
}
/// <summary>
/// AppendRange takes an end index rather than a count, hence offset + count here.
/// </summary>
public ByteBuffer SetOrAppendRange(byte[] data, int offset, int count) {
if(_length!=0)
return AppendRange(data, offset, offset + count);
return AssignRange(data, offset, count);
}
public ByteBuffer AppendBuffer(ByteBuffer other) {
Append(other.ToArray());
return this;
}
public ByteBuffer AppendText(string text) {
return Append(TextUtil.GetBytes(text, _encoding));
}
public ByteBuffer Append(byte[] data) {
return AppendRange(data, 0, data.Length);
}
/// <summary>
/// The end is exclusive, so start 2 and end 5 append three bytes; a null array is ignored.
/// </summary>
public ByteBuffer AppendRange(byte[] data, int start, int end) { // appends the bytes from start up to end
if(data!=null) {
int count=end-start;
EnsureCapacity(count);
ArrayHelper.Copy(data, start, _buffer, _length, count);
_length+=count;
}
return this;
}
public ByteBuffer AppendInt(int value) {
return Append(TextUtil.IntToBytes(value));
}
public ByteBuffer AppendPair(int first,int second) {
return Append(TextUtil.PairToBytes(first,second));
}
public ByteBuffer AppendLong(long value) {
return Append(TextUtil.LongToBytes(value,8));
}
public ByteBuffer AppendByte(byte value) {
EnsureCapacity(1);
_buffer[_length++]=value;
return this;
}
/// <summary>
/// Out-of-range or empty ranges leave the buffer unchanged; the tail from end is moved down to
/// start.
/// </summary>
public ByteBuffer RemoveRange(int start, int end) { // removes elements between indices
if(0<=start && start<end && end<=_length) {
ArrayHelper.Copy(_buffer, end, _buffer, start, _length-end);
_length-=(end-start);
}
return this;
}
/// <summary>
/// Appending first both grows the array and sets the new length; a position outside 0..old length
/// leaves the data simply appended at the end.
/// </summary>
public ByteBuffer InsertAt(byte[] data, int position) {
int oldLength=_length;
Append(data); // grows the buffer by the inserted length
// The tail is shifted right by the inserted length and then overwritten at position with the
// inserted bytes.
if(0<=position && position<_length) {
ArrayHelper.Copy(_buffer, position, _buffer, position+data.Length, oldLength-position);
ArrayHelper.Copy(data, 0, _buffer, position, data.Length);
}
return this;
}
public ByteBuffer RemoveFrom(int start) {
return RemoveRange(start,_length);
}
/// <summary>
/// Each match is replaced in place by moving the tail to fit the new length. For example, a 2-byte
/// pattern found at 5 with a 4-byte replacement gives tailSource 7, tailTarget 9 and delta 2.
/// </summary>
public ByteBuffer ReplaceFrom(byte[] pattern, byte[] replacement, int start) { // starting at a given point
if(0<=start && start<_length) {
while(true) {
int found=IndexOfFrom(pattern,start);
if(found==-1) break;
int tailSource=found + pattern.Length,
tailTarget=found + replacement.Length;
int delta=tailTarget-tailSource;
// A negative delta (shorter replacement) needs no growth and moves the tail left.
EnsureCapacity(delta);
ArrayHelper.Copy(_buffer, tailSource, _buffer, tailTarget, (_length-tailSource));
ArrayHelper.Copy(replacement, 0, _buffer, found, replacement.Length);
// Searching resumes after the inserted replacement, so a replacement that contains the pattern is
// not matched again.
start=found + replacement.Length;
_length+=delta;
}
}
return this;
}
public ByteBuffer ReplaceAll(byte[] pattern, byte[] replacement) { // replaces one blob with another
return ReplaceFrom(pattern, replacement, 0);
}
/// <summary>
/// Growth copies only the valid bytes into a new array. With length 200, extra 100 and a 256-byte
/// array, required is 300 and size becomes 375; with doubling it becomes 512.
/// </summary>
private void EnsureCapacity(int extra) {
int required=_length + extra;
if(_buffer.Length<required) {
int size=required + (required/4);
if(_doubleGrowth) {
// Doubling starts from the current array length, or from 1 when the array is empty.
size=Math.Max(_buffer.Length, 1);
for(; size<required; size*=2) {
}
}
byte[] grown=new byte[size];
ArrayHelper.Copy(_buffer, 0, grown, 0, _length);
_buffer=grown;
if(_collectOnGrow) System.GC.Collect();
}
}
public bool StartsWith(byte[] prefix) { // StartsWith
if(_length<prefix.Length) return false;
for(int i=0; i<prefix.Length; ++i) if(_buffer[i]!=prefix[i]) return false;

return true;
}
public static bool HasPrefix(byte[] data, byte[] prefix) { // StartsWith
if(data.Length<prefix.Length) return false;
for(int i=0; i<prefix.Length; ++i) if(data[i]!=prefix[i]) return false;
return true;
}
public static bool HasSuffix(byte[] data, byte[] suffix) { // EndsWith
if(data.Length<suffix.Length) return false;
for(int i=1; i<=suffix.Length; ++i) if(data[data.Length-i]!=suffix[suffix.Length-i]) return false;
return true;
}
public static int FindFrom(byte[] data, byte[] pattern, int start) { // IndexOf
return FindInRange(data,pattern,start,data.Length);
}
public static int FindInRange(byte[] data, byte[] pattern, int start, int end) { // IndexOf
int limit=end-pattern.Length + 1;
if(pattern.Length==0 || limit<0) return -1;
{
byte first=pattern[0];
for(int pos=start; pos<limit; ++pos) if(data[pos]==first) {
int matched=1;
for(; matched<pattern.Length; ++matched) if(data[pos+matched]!=pattern[matched]) break;

if(matched==pattern.Length) return pos;
}
}
return -1;
}
public static int Find(byte[] data, byte[] pattern) { // IndexOf
return FindInRange(data,pattern,0,data.Length);
}
public int IndexOfFrom(byte[] pattern, int start) { // IndexOf
return FindInRange(_buffer,pattern,start,_length);
}
public int IndexOfInRange(byte[] pattern, int start, int end) {
return FindInRange(_buffer,pattern,start,end);
}
public int IndexOf(byte[] pattern) { // IndexOf
return FindInRange(_buffer,pattern,0,_length);
}
/// <summary>
/// start is the index of the last byte a match may end on, and stop is exclusive; the scan walks
/// backwards.
/// </summary>
public static int FindLastInRange(byte[] data, byte[] pattern, int start, int stop) { // LastIndexOf
// Shifts start to the last possible match start: a 10-byte array and a 3-byte pattern give 9 - 2 =
// 7.
start-=pattern.Length - 1;
if(start<0) return -1;
{
byte first=pattern[0];
for(int pos=start; pos>stop; --pos) if(data[pos]==first) {
int matched=1;
for(; matched<pattern.Length; ++matched) if(data[pos+matched]!=pattern[matched]) break;
if(matched==pattern.Length) return pos;
}
}
return -1;
}
public static int FindLast(byte[] data, byte[] pattern) { // LastIndexOf
return FindLastInRange(data,pattern,data.Length-1,-1);
}
public int LastIndexOfFrom(byte[] pattern, int start) { // LastIndexOf
return FindLastInRange(_buffer,pattern,start,-1);
}
public int LastIndexOf(byte[] pattern) { // LastIndexOf
return FindLastInRange(_buffer,pattern,_length-1,-1);
}
public void WriteInt32BigEndian(int index, int value) { // represent 32 bit int as 4 bytes, big-endian
_buffer[index+3]=(byte)(value & 0xFF);
_buffer[index+2]=(byte)((value >> 8) & 0xFF);
_buffer[index+1]=(byte)((value >> 16) & 0xFF);
_buffer[index]=(byte)((value >> 24) & 0xFF);
}
/// <summary>
/// Reassembles four bytes most significant first, so 01 02 03 04 reads as 0x01020304, matching
/// WriteInt32BigEndian.
/// </summary>
public int ReadInt32BigEndian(int index) { // big-endian
return (((_buffer[index] & 0xFF) << 8 | (_buffer[index+1] & 0xFF)) << 8 | (_buffer[index+2] & 0xFF)) << 8 | (_buffer[index+3] & 0xFF);
}
public byte ByteAt(int index) { return _buffer[index]; } // ElementAt
public byte[] ToArray() { // ToArray
byte[] result=new byte[_length];
ArrayHelper.Copy(_buffer, 0, result, 0, _length);
return result;
}
/// <summary>
/// end is exclusive; no check is made against _length.
/// </summary>
public byte[] CopyRange(int start, int end) { // SubArray
byte[] result=new byte[end - start];
ArrayHelper.Copy(_buffer, start, result, 0, end - start);
return result;
}
public byte[] CopyFrom(int start) {
return CopyRange(start,_length);
}
public int GetLength() { // Length
return _length;
}
/// <summary>
/// Returns the internal array itself, which may be longer than GetLength.
/// </summary>
public byte[] GetBuffer() {
return _buffer;
}
/// <summary>
/// Returns false when either array is null, including when both are.
/// </summary>
public static bool ArrayEquals(byte[] first, byte[] second) {
if(first==null || second==null || first.Length!=second.Length) return false;
for(int i=0; i<first.Length; ++i) if(first[i]!=second[i]) return false;
return true;
}
/// <summary>
/// Negative offsets are treated as 0, and false is returned if either array has fewer than count
/// bytes after its offset.
/// </summary>
public static bool RangeEquals(byte[] first, int firstOffset, byte[] second, int secondOffset, int count) {
if(first==null || second==null) return false;
if(firstOffset<0) firstOffset=0;
if(secondOffset<0) secondOffset=0;
if(first.Length-firstOffset<count || second.Length-secondOffset<count) return false;
for(int i=0; i<count; ++i) if(first[firstOffset+i]!=second[secondOffset+i]) return false;
return true;
}
public static int FindFirstMatch(byte[] data, byte[][] candidates) {
for(int i=0; i<candidates.Length; ++i) if(ArrayEquals(data,candidates[i])) return i;
return -1;
}
public string ToText() {
return TextUtil.BytesToString(_buffer, 0, _length);
}
/// <summary>
/// end is exclusive; the bytes are decoded with _encoding, unlike ToText, which does not pass an
/// encoding.
/// </summary>
public string GetTextRange (int start, int end) { // encoded with current encoding
return TextUtil.Decode(_buffer, start, end - start, _encoding);
}
public string GetText() { // encoded with current encoding
return TextUtil.Decode(_buffer, 0, _length, _encoding);
}
}}
