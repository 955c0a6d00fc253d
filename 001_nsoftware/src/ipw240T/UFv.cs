/*
 * Builds and parses Protocol Buffers messages carried in gRPC frames on top of the UFM base, using
 * one buffer, message, both for the outgoing message being written and for the last message
 * received. Writing is a state machine: K sets a field number, a typed write emits tag and value,
 * To/TL and Tf/TN open and close nested and packed frames, and closing the outermost frame adds
 * the five-byte gRPC prefix and hands the frame to V. Reading mirrors this with a stack of frames:
 * Tp enters a message, TS reads a tag, a typed read or TE consumes the value, and Td or TB leaves
 * the frame. MoveTo walks a slash-separated path of field numbers to position the reader. IR
 * unpacks incoming frames, eI captures grpc-status and grpc-message, and log, status and error
 * events go to the owning Ujw when there is one.
 */
using System;
using System.Collections.Generic;
using nsoftware.IPWorks;
namespace ipw240T {
internal sealed class UFv: UFM {
/// <summary>
/// Values of the grpc-status and grpc-message headers seen by eI; ResetRead clears both, so they
/// describe only the latest received message.
/// </summary>
private string grpcStatus;
private string grpcMessage;
/// <summary>
/// Shared by both directions: K stores the number that the next write tags, and ReadTag stores the
/// number of the tag just read.
/// </summary>
private int fieldNumber;
private int wireType;
/// <summary>
/// Offset into message of the next byte to read; every read method advances it past what it
/// consumed.
/// </summary>
private int readPos;
/// <summary>
/// Elements left in the open packed frame; A sets it, each packed read decrements it, and -1 marks
/// a failed count.
/// </summary>
private int packedCount;
private string xpath;
/// <summary>
/// -1 means not yet counted; TT computes it lazily through CountXChildren, and a successful MoveTo
/// resets it to -1.
/// </summary>
private int xchildren;
private bool compress = false;
/// <summary>
/// Holds the outgoing message under construction and also the body of the last received frame; To
/// clears it before writing if a received message is still in it.
/// </summary>
private XXX message = new XXX();
/// <summary>
/// Reusable work buffer for varint lengths, the outgoing frame and the values returned by TJ and
/// Tg.
/// </summary>
private XXX scratch = new XXX();
private int timeout = 0;
private bool messageReceived = false;
/// <summary>
/// Frames of two entries each, [state, start]; state 0 awaits a field number, 1 has a field number
/// pending, and 2 is inside a packed field.
/// </summary>
private XXw writeStack = new XXw();
/// <summary>
/// Frames of three entries each, [start, state, end], where start is readPos at the time of the
/// push and end bounds the frame's bytes.
/// </summary>
private XXw readStack = new XXw();
private Ujw owner = null;
public UFv(object parent, object context):base(parent, context) {
// Events are forwarded only when the parent is a Ujw; with any other parent, owner stays null and
// kD, IW and et drop them.
if (parent is Ujw) {
owner = (Ujw)parent;
}
this.Yv();
Rm("2.0");
// AT and Rx are the same calls that Ys uses for the ContentType and UserAgent settings.
AT("application/grpc+proto");
Rx("grpc-net/24.0");
Ak(true);
}
/// <summary>
/// Returns to a blank state: no open write frames, empty buffers, no timeout and no read position.
/// Ds calls it before the base teardown.
/// </summary>
protected internal override void Yv() {
base.Yv();
Yk(60);
compress = false;
writeStack.Clear();
message.o();
scratch.o();
this.timeout = 0;
messageReceived = false;
ResetRead();
}
public override void Ds() {
this.Yv();
base.Ds();
}
/// <summary>
/// Handles four named settings and passes any other to the base. When setting.J() is true the
/// current value is returned; otherwise the new value is applied and an empty string is returned.
/// </summary>
protected internal override string Ys(XUL setting) {
if (setting.N("CompressData")) {
if (setting.J()) {
return compress.ToString() ?? "";
}
compress = setting.b();
}else if (setting.N("MessageDataHex")) {
XUM hex = new XUM();
if (setting.J()) {
hex.V(message.C(), 0, message.N());
return hex.o();
}message.o();
message.Oc(XUq.N(8, XUq.by(setting.g())));
ResetRead();
}else if (setting.N("ContentType")) {
if (setting.J()) {
return kJ();
}
AT(setting.g());
}else if (setting.N("UserAgent")) {
if (setting.J()) {
return this.Dw();
}
Rx(setting.g());
}else {
return base.Ys(setting);
}
return "";
}
/// <summary>
/// State is the second-to-last entry because each write frame is pushed as state, then start.
/// </summary>
private int WriteState() {
return (int)writeStack[writeStack.Count-2];
}
private int WriteStart(){
return (int)XXD.V(writeStack);
}
private void SetWriteState(int state) {
writeStack.F((object)state, writeStack.Count - 2);
}
private void PushWrite(int state) {
writeStack.Add((object)state);
// The start recorded is message.N() at the moment of the push; TL and TN later take message.N()
// minus it as the nested body length.
writeStack.Add((object)message.N());
}
private void PopWrite() {
writeStack.RemoveAt(writeStack.Count-1);
writeStack.RemoveAt(writeStack.Count-1);
}
private int WriteDepth(){
return writeStack.Count/2;
}
/// <summary>
/// Frames are pushed as start, state, end, so state sits second from the top and start third.
/// </summary>
private int ReadState() {
return (int)readStack[readStack.Count-2];
}
private int ReadEnd(){
return (int)XXD.V(readStack);
}
private int ReadStart() {
return (int)readStack[readStack.Count-3];
}
private void SetReadState(int state) {
readStack.F((object)state, readStack.Count - 2);
}
private void PushRead(int state, int end) {
// The saved start is the current readPos, which after Tp's ReadLength is the first byte of the
// nested body; ./ and SeekStep rewind to it.
readStack.Add((object)readPos);
readStack.Add((object)state);
readStack.Add((object)end);
}
private void PopRead() {
readStack.RemoveAt(readStack.Count-1);
readStack.RemoveAt(readStack.Count-1);
readStack.RemoveAt(readStack.Count-1);
}
private int ReadDepth(){
return readStack.Count/3;
}
private void ResetRead() {
fieldNumber = 0;
wireType = 0;
readPos = 0;
packedCount = 0;
xchildren = -1;
xpath = "";
readStack.Clear();
grpcStatus = "";
grpcMessage = "";
}
/// <summary>
/// Write misuse is reported as error 1000, read misuse as 1001 and path errors as 1002, each
/// carrying the operation name.
/// </summary>
private void CheckWriteState(int state, string operation) {
if (!(WriteState() == state)) throw new XUZ(1000, operation);
}
private void CheckReadState(int state, string operation) {
if (!(this.ReadState() == state)) throw new XUZ(1001, operation);
}
private void WriteTag(XXX dest, int type) {
// The tag is (field << 3 | wire type), written as a varint. Example: field 2, type 2 gives 0x12.
this.WriteVarint(dest, ((long)fieldNumber << 3) | (long)type);
}
private static byte[] FloatBytes(float value) {
return System.BitConverter.GetBytes(value);
}
public static float h(byte[] data) {
return System.BitConverter.ToSingle(data, 0);
}
public static double r(byte[] data) {
return System.BitConverter.ToDouble(data, 0);
}
private static byte[] DoubleBytes(double value) {
return System.BitConverter.GetBytes(value);
}
/// <summary>
/// float.Parse uses the current culture, as does ToString in TU, so text written and read in the
/// same culture round-trips; any parse failure becomes error 1000 quoting the text.
/// </summary>
private void WriteFloat(XXX dest, string text) {
float value = 0f;
try {
value = float.Parse(text);
}catch (System.Exception) {
throw new XUZ(1000,"Failed to Write float value '" + text + "'.");
}
dest.Oc(FloatBytes(value));
}
private void WriteDouble(XXX dest, string text) {
double value = 0d;
try {
value = double.Parse(text);
}catch (System.Exception) {
throw new XUZ(1000,"Failed to Write double value '" + text + "'.");
}
dest.Oc(DoubleBytes(value));
}
/// <summary>
/// Emits seven bits per byte, low group first, with the high bit set on every byte but the last;
/// the branch is chosen by the unsigned value, so negatives take the ten-byte form. Example: 300 is
/// 0xAC then 0x02, because 300 &amp; 127 is 44, plus 128 gives 0xAC, and 300 &gt;&gt; 7 is 2.
/// </summary>
private void WriteVarint(XXX dest, long value) {
long bits=value;
ulong uvalue=(ulong)value;
if (uvalue < 128UL) {
dest.Oj((byte)bits);
}else if (uvalue < 16384UL) {
dest.Oj((byte)(bits & 127L | 128L));
dest.Oj((byte)(bits >> 7));
}else if (uvalue < 2097152UL) {
dest.Oj((byte)(bits & 127L | 128L));
dest.Oj((byte)(bits >> 7 & 127L | 128L));
dest.Oj((byte)(bits >> 14));
}else if (uvalue < 268435456UL) {
dest.Oj((byte)(bits & 127L | 128L));
dest.Oj((byte)(bits >> 7 & 127L | 128L));
dest.Oj((byte)(bits >> 14 & 127L | 128L));
dest.Oj((byte)(bits >> 21));
}else if (uvalue < 34359738368UL) {
dest.Oj((byte)(bits & 127L | 128L));
dest.Oj((byte)(bits >> 7 & 127L | 128L));
dest.Oj((byte)(bits >> 14 & 127L | 128L));
dest.Oj((byte)(bits >> 21 & 127L | 128L));
dest.Oj((byte)(bits >> 28));
}else if (uvalue < 4398046511104UL) {
dest.Oj((byte)(bits & 127L | 128L));
dest.Oj((byte)(bits >> 7 & 127L | 128L));
dest.Oj((byte)(bits >> 14 & 127L | 128L));
dest.Oj((byte)(bits >> 21 & 127L | 128L));
dest.Oj((byte)(bits >> 28 & 127L | 128L));
dest.Oj((byte)(bits >> 35));
}else if (uvalue < 562949953421312UL) {
dest.Oj((byte)(bits & 127L | 128L));
dest.Oj((byte)(bits >> 7 & 127L | 128L));
dest.Oj((byte)(bits >> 14 & 127L | 128L));
dest.Oj((byte)(bits >> 21 & 127L | 128L));
dest.Oj((byte)(bits >> 28 & 127L | 128L));
dest.Oj((byte)(bits >> 35 & 127L | 128L));
dest.Oj((byte)(bits >> 42));
}else if (uvalue < 72057594037927936UL) {
dest.Oj((byte)(bits & 127L | 128L));
dest.Oj((byte)(bits >> 7 & 127L | 128L));
dest.Oj((byte)(bits >> 14 & 127L | 128L));
dest.Oj((byte)(bits >> 21 & 127L | 128L));
dest.Oj((byte)(bits >> 28 & 127L | 128L));
dest.Oj((byte)(bits >> 35 & 127L | 128L));
dest.Oj((byte)(bits >> 42 & 127L | 128L));
dest.Oj((byte)(bits >> 49));
}else if (uvalue < 9223372036854775808UL) {
dest.Oj((byte)(bits & 127L | 128L));
dest.Oj((byte)(bits >> 7 & 127L | 128L));
dest.Oj((byte)(bits >> 14 & 127L | 128L));
dest.Oj((byte)(bits >> 21 & 127L | 128L));
dest.Oj((byte)(bits >> 28 & 127L | 128L));
dest.Oj((byte)(bits >> 35 & 127L | 128L));
dest.Oj((byte)(bits >> 42 & 127L | 128L));
dest.Oj((byte)(bits >> 49 & 127L | 128L));
dest.Oj((byte)(bits >> 56));
}else {
// Values of 2^63 and above, including every negative long, need ten bytes; the tenth holds only
// bit 63, which is always 1 here.
dest.Oj((byte)(bits & 127L | 128L));
dest.Oj((byte)(bits >> 7 & 127L | 128L));
dest.Oj((byte)(bits >> 14 & 127L | 128L));
dest.Oj((byte)(bits >> 21 & 127L | 128L));
dest.Oj((byte)(bits >> 28 & 127L | 128L));
dest.Oj((byte)(bits >> 35 & 127L | 128L));
dest.Oj((byte)(bits >> 42 & 127L | 128L));
dest.Oj((byte)(bits >> 49 & 127L | 128L));
dest.Oj((byte)(bits >> 56 & 127L | 128L));
dest.Oj(1);
}
}
/// <summary>
/// Places a varint length in front of the byte at start, then swaps that one byte for [varint
/// bytes, original byte]. The effect is to insert the length before the nested body. An empty body
/// has no byte at start, so the length is appended instead.
/// </summary>
private void InsertLength(int start, int length){
scratch.o();
this.WriteVarint(scratch, (long)length);
// Example: a 200-byte body gives the two-byte length 0xC8 0x01, so the first body byte becomes
// three bytes and the body shifts right by two.
int size=scratch.N();
if (start==message.N()) {
message.Oe(scratch);
return;
}
byte[] first=message.F(start,start+1);
byte[] replaced=new byte[size+1];
XXY.w(scratch.C(), 0, replaced, 0, size);
replaced[size]=first[0];
message.J(first,replaced,start);
}
private void ReadTag() {
// Splits the tag varint back into the field number and the wire type held in its low three bits.
long tag = this.ReadVarint();
fieldNumber=(int)(tag>> 3);
wireType=(int)(tag & 7);
}
/// <summary>
/// Decodes byte by byte from readPos, checking before each byte that the buffer still has it; each
/// continuation byte's high bit, already added into result, is subtracted before the next group is
/// added. Example: 0xAC 0x02 gives 172, minus 128 is 44, plus 2 &lt;&lt; 7 is 300, and readPos
/// moves by 2.
/// </summary>
private long ReadVarint() {
XXX data=message;
int start=readPos;
long next=0L;
long result=0L;
if (!(data.N() > start))throw new XUZ(1001, "Message truncated.");
result = data.OM(start) & 255;
if (result < 128L) {
readPos++;
return result;
}
result -= 128;
if (!(data.N() > start + 1))throw new XUZ(1001, "Message truncated.");
next = data.OM(start + 1) & 255;
result += next << 7;
if (next < 128L) {
readPos += 2;
return result;
}
result -= 16384;
if (!(data.N() > start + 2))throw new XUZ(1001, "Message truncated.");
next = data.OM(start + 2) & 255;
result += next << 14;
if (next < 128L) {
readPos += 3;
return result;
}
result -= 2097152;
if (!(data.N() > start + 3))throw new XUZ(1001, "Message truncated.");
next = data.OM(start + 3) & 255;
result += next << 21;
if (next < 128L) {
readPos += 4;
return result;
}
result -= 268435456;
if (!(data.N() > start + 4))throw new XUZ(1001, "Message truncated.");
next = data.OM(start + 4) & 255;
result += next << 28;
if (next < 128L) {
readPos += 5;
return result;
}
result -= 34359738368L;
if (!(data.N() > start + 5))throw new XUZ(1001, "Message truncated.");
next = data.OM(start + 5) & 255;
result += next << 35;
if (next < 128L) {
readPos += 6;
return result;
}
result -= 4398046511104L;
if (!(data.N() > start + 6))throw new XUZ(1001, "Message truncated.");
next = data.OM(start + 6) & 255;
result += next << 42;
if (next < 128L) {
readPos += 7;
return result;
}
result -= 562949953421312L;
if (!(data.N() > start + 7))throw new XUZ(1001, "Message truncated.");
next = data.OM(start + 7) & 255;
result += next << 49;
if (next < 128L) {
readPos += 8;
return result;
}
result -= 72057594037927936L;
if (!(data.N() > start + 8))throw new XUZ(1001, "Message truncated.");
next = data.OM(start + 8) & 255;
result += next << 56;
if (next < 128L) {
readPos += 9;
return result;
}
// Subtracting long.MinValue wraps and clears bit 63, where the ninth byte's continuation bit
// landed; the tenth byte may then only be 0 or 1, since it supplies bit 63 alone.
result -= long.MinValue;
if (!(data.N() > start + 9))throw new XUZ(1001, "Message truncated.");
next = data.OM(start + 9) & 255;
result += next << 63;
if (next < 2L) {
readPos += 10;
return result;
}
throw new XUZ(1001, "Message varint length overflow.");
}
/// <summary>
/// Bounds the length by the end of the current read frame, or by the whole message when no frame is
/// open. Example: with frame end 20 and readPos 15, a length of 6 is rejected as truncated and 5 is
/// accepted.
/// </summary>
private int ReadLength() {
long length=this.ReadVarint();
int end=(ReadDepth()>0) ? this.ReadEnd() : message.N();
if (length<0L || length>(long)(end-readPos))throw new XUZ(1001, "Message truncated.");
return (int)length;
}
private void ReportCompressUnsupported(){
// et only fires the owner's error event and does not throw, so the caller continues.
et(1003,"Compress data is not supported now.");
}
/// <summary>
/// Parses one step up to the next slash: an optional field number, an optional [occurrence], and an
/// optional #type with an optional [element]. Whitespace may surround each part and every number
/// must be positive. Results go out through the one-element arrays, with -1 marking a part that was
/// absent. Example: 3[2]#v[4] gives field 3, occurrence 2, packed wire type 0 and element 4.
/// </summary>
private void ParseStep(string[] path, int[] field, int[] index, int[] packedType, int[] packedIndex){
int end=path[0].IndexOf("/",System.StringComparison.Ordinal);
if (end<0) end=path[0].Length;
char[] chars=path[0].ToCharArray();
int pos=0;
field[0]=-1;
index[0]=-1;
packedType[0]=-1;
packedIndex[0]=-1;
while (pos<end && (chars[pos]==' ' || chars[pos]=='\t'))pos++;
if (pos==end)throw new XUZ(1002,"xpath invalid");
if (chars[pos]>='0' && chars[pos]<='9') {
field[0]=0;
while (pos<end && chars[pos]>='0' && chars[pos]<='9') {
field[0]=field[0]*10+(chars[pos]-48);
pos++;
}if (!(field[0]>0))throw new XUZ(1002,"xpath invalid");
while (pos<end && (chars[pos]==' ' || chars[pos]=='\t'))pos++;
}if (pos==end) {
// A bare number such as 3 ends the step here, with the index and packed parts left at -1.
path[0]=XUq.Ai(path[0],end);
}else {
// [n] with no field number in front leaves field at -1, which SeekStep treats as the nth field of
// any number.
if (chars[pos]=='[') {
pos++;
while (pos<end && (chars[pos]==' ' || chars[pos]=='\t'))pos++;
if (pos==end || (chars[pos]<'0' || chars[pos]>'9'))throw new XUZ(1002,"xpath invalid");
index[0]=0;
while (pos<end && chars[pos]>='0' && chars[pos]<='9') {
index[0]=index[0]*10+(chars[pos]-48);
pos++;
}if (!(index[0]>0))throw new XUZ(1002,"xpath invalid");
while (pos<end && (chars[pos]==' ' || chars[pos]=='\t'))pos++;
if (pos==end || chars[pos]!=']')throw new XUZ(1002,"xpath invalid");
pos++;
while (pos<end && (chars[pos]==' ' || chars[pos]=='\t'))pos++;
}if (pos==end) {
path[0]=XUq.Ai(path[0],end);
}else {
if (chars[pos]=='#') {
pos++;
string rest=XUq.Ai(path[0],pos);
// Long and one-letter names map to wire types: varint or v to 0, fixed32 or i to 5, fixed64 or l
// to 1. The long names are tried first.
if (g(rest,"varint",6)==0) {
packedType[0]=0;
pos+=6;
}else if (g(rest,"fixed32",7)==0) {
packedType[0]=5;
pos+=7;
}else if (g(rest,"fixed64",7)==0) {
packedType[0]=1;
pos+=7;
}else if (g(rest,"v",1)==0) {
packedType[0]=0;
pos++;
}else if (g(rest,"i",1)==0) {
packedType[0]=5;
pos++;
}else if (g(rest,"l",1)==0) {
packedType[0]=1;
pos++;
}else throw new XUZ(1002,"xpath invalid");
while (pos<end && (chars[pos]==' ' || chars[pos]=='\t'))pos++;
// A # part without [n] leaves packedIndex at -1, so no elements are skipped.
if (pos==end) {
path[0]=XUq.Ai(path[0],end);
return;
}if (chars[pos]!='[') {
throw new XUZ(1002,"xpath invalid");
}pos++;
while (pos<end && (chars[pos]==' ' || chars[pos]=='\t'))pos++;
if (pos==end || (chars[pos]<'0' || chars[pos]>'9'))throw new XUZ(1002,"xpath invalid");
packedIndex[0]=0;
while (pos<end && chars[pos]>='0' && chars[pos]<='9') {
packedIndex[0]=packedIndex[0]*10+(chars[pos]-48);
pos++;
}if (!(packedIndex[0]>0))throw new XUZ(1002,"xpath invalid");
while (pos<end && (chars[pos]==' ' || chars[pos]=='\t'))pos++;
if (pos==end || chars[pos]!=']')throw new XUZ(1002,"xpath invalid");
pos++;
while (pos<end && (chars[pos]==' ' || chars[pos]=='\t'))pos++;
if (pos==end) {
path[0]=XUq.Ai(path[0],end);
return;
}}if (!(pos==end))throw new XUZ(1002,"xpath invalid");
}}}
/// <summary>
/// Rescans the current frame from its start, reading tags with TS and skipping unmatched values
/// with TE, until the occurrence-th match. It stops in read state 1 with the found field's value
/// next. Reaching the frame end first makes the path invalid. With neither field nor occurrence
/// given, the current field is used as it is.
/// </summary>
private void SeekStep(int field, int occurrence, int packedType, int packedIndex){
int count;
long value;
if(field>0 || occurrence>0){
// A field number with no [n] means its first occurrence.
if(occurrence<0)occurrence=1;
readPos=ReadStart();
int found=0;
int matches=0;
while(true) {
found=TS();
if(found==0)throw new XUZ(1002,"xpath invalid");
if(field==-1 || field==found)matches++;
if(matches==occurrence) {
break;
}
TE();
}}if(!(packedType<0)){
if(!(wireType==2))throw new XUZ(1002,"xpath invalid");
count=A(packedType);
if(packedIndex>packedCount)throw new XUZ(1002,"xpath invalid");
while(packedIndex>1) {
if(packedType==0)value=TH();
if(packedType==5)value=Tx();
if(packedType==1)value=TM();
packedIndex--;
}packedCount=count;
}}
/// <summary>
/// A path ending in ] names one item, and a packed path without an index counts its elements.
/// Otherwise the current frame is rescanned to count fields with the current number, and then
/// position, tag and state are restored.
/// </summary>
private void CountXChildren(){
if (xpath.Length==0)return;
if (xpath.Contains("#")) {
if (xpath.EndsWith("]",System.StringComparison.Ordinal)) {
xchildren=1;
}else {
xchildren=packedCount;
}
}else if (xpath.EndsWith("]",System.StringComparison.Ordinal)) {
xchildren=1;
}else {
int savedField=fieldNumber;
int savedWire=wireType;
int savedPos=readPos;
int savedState=this.ReadState();
readPos=ReadStart();
SetReadState(0);
int number=-1;
int count=0;
// TS returns 0 at the frame end; an exception from a malformed field also ends the count with what
// was found so far.
while (true) {
try {
number=TS();
if (number==savedField)count++;
if (number==0) {
break;
}
TE();
}catch (System.Exception) {
break;
}}xchildren=count;
fieldNumber=savedField;
wireType=savedWire;
readPos=savedPos;
SetReadState(savedState);
}}
/// <summary>
/// Snapshots every read field and the read stack first. On success with testOnly false, the new
/// position and path are kept; otherwise all of it is restored, so a failed or test move leaves the
/// reader unchanged. Failures are rethrown as error 1002.
/// </summary>
private bool MoveTo(string path, bool testOnly){
int[] field=new int[]{-1};
int[] index=new int[]{-1};
int[] packedType=new int[]{-1};
int[] packedIndex=new int[]{-1};
int savedPos=readPos;
int savedField=fieldNumber;
int savedWire=wireType;
int savedPacked=packedCount;
int savedChildren=xchildren;
XXw savedStack=new XXw();
savedStack.AddRange(readStack);
string savedXPath=xpath;
string rest=path;
rest=rest.Trim();
// An absolute path restarts from a fresh root frame over the whole message.
if (rest.StartsWith("/",System.StringComparison.Ordinal)) {
readPos=0;
readStack.Clear();
rest=XUq.Ai(rest, 1);
PushRead(0,message.N());
}else {
// A relative path cannot continue from inside a packed frame, so that frame is dropped and the
// enclosing message is rewound.
if (this.ReadState()==2) {
PopRead();
readPos=ReadStart();
SetReadState(0);
}}Exception error=null;
try {
while (rest.Length > 0) {
rest=rest.Trim();
// ./ rewinds to the start of the current message; ../ leaves one level but never the root frame.
if (rest.StartsWith("./",System.StringComparison.Ordinal)) {
readPos=ReadStart();
SetReadState(0);
rest=XUq.Ai(rest, 2);
}else if (rest.StartsWith("../",System.StringComparison.Ordinal)) {
if (!(ReadDepth()>1))throw new XUZ(1002,"xpath invalid");
PopRead();
readPos=ReadStart();
SetReadState(0);
rest=XUq.Ai(rest, 3);
}else {
string[] step=new string[]{rest};
ParseStep(step,field,index,packedType,packedIndex);
rest=step[0];
SeekStep(field[0],index[0],packedType[0],packedIndex[0]);
if (rest.Length > 0 && !rest.StartsWith("/",System.StringComparison.Ordinal))throw new XUZ(1002,"xpath invalid");
if (rest.Length == 0) {
break;
}
rest=XUq.Ai(rest, 1);
rest.Trim();
// A step followed by more path must name a message field, so it cannot be packed; Tp then enters
// that field's body.
if (!(packedType[0]==-1))throw new XUZ(1002,"xpath invalid");
Tp();
}
}}catch (Exception ex) {
error=ex;
}finally {
if (error==null && !testOnly) {
xchildren=-1;
xpath=path;
xpath=xpath.Trim();
}else {
readPos=savedPos;
fieldNumber=savedField;
wireType=savedWire;
packedCount=savedPacked;
xchildren=savedChildren;
readStack.Clear();
readStack.AddRange(savedStack);
xpath=savedXPath;
}
}if (error!=null)throw new XUZ(1002,XUZ.w(error));
return true;
}
public byte[] E(){
return message.C();
}
public string o(){
return grpcStatus;
}
public string N(){
return grpcMessage;
}
public int K(){
return timeout;
}
public void C(int value){
timeout=value;
}
public string TC(){
return xpath;
}
public void i(string value){
// Setting the same path again does nothing; otherwise MoveTo either moves the reader or throws
// with the reader unchanged.
if (value == null)throw new XUZ(1002,"XPath can not be NULL.");
if (XUq.Am(xpath, value))return;
MoveTo(value,false);
}
public int TT(){
// Counts lazily and caches the result until the next successful MoveTo; a count that is still
// negative reads as 0.
if (xchildren<0)CountXChildren();
return (xchildren<0) ? 0 : xchildren;
}
public void Tp(){
// At depth 0 the root frame spans the whole message; otherwise a field tag must have been read,
// and its length varint bounds the new frame. Any other state is error 1001.
if (ReadDepth()==0) {
readPos=0;
PushRead(0,message.N());
}else if (this.ReadState()==1) {
long length=ReadLength();
PushRead(0,(int)(readPos+length));
}else {
throw new XUZ(1001,"BeginReadMessage");
}}
public void Td(){
// The frame must be fully consumed; the parent returns to state 0 because its field's value is now
// finished.
CheckReadState(0,"EndReadMessage");
int end = this.ReadEnd();
PopRead();
if (!(readPos == end))throw new XUZ(1001,"EndReadMessage has left bytes.");
if (ReadDepth()>0) {
SetReadState(0);
}}
/// <summary>
/// Pushes a packed frame over the field's bytes and counts elements without reading them. For
/// varints, each byte with the high bit clear ends one value; fixed widths divide the length, so 12
/// bytes of fixed32 give 3. Any other type leaves the count at 0. On a bad length the count becomes
/// -1, and the frame's state is set to 2 either way.
/// </summary>
public int A(int packedType){
long length=ReadLength();
PushRead(2,(int)(readPos+length));
packedCount=0;
try {
if (packedType == 0){
for(int i=0;i<length;i++) {
if ((message.OM(readPos+i) & 128) ==0)packedCount++;
}
}else if (packedType == 5){
if ((length % 4) != 0) {
throw new XUZ(1001,"Parse packed value length failed.");
}packedCount=(int)(length / 4);
}else if (packedType == 1){
if ((length % 8) != 0) {
throw new XUZ(1001,"Parse packed value length failed.");
}packedCount=(int)(length / 8);
}}catch (XUZ ex) {
packedCount=-1;
throw ex;
}finally {
SetReadState(2);
}return packedCount;
}
public void TB(){
// As in Td, but for a packed frame: all element bytes must be consumed before it is popped.
if (!(readPos==this.ReadEnd())) {
throw new XUZ(1001,"EndReadPacked has left bytes");
}PopRead();
if (ReadDepth() > 0) {
SetReadState(0);
}}
/// <summary>
/// Returns 0 at the end of the current frame; otherwise it reads the tag and moves to state 1, so
/// one value read or TE must follow.
/// </summary>
public int TS(){
CheckReadState(0,"ReadFieldNumber");
if (ReadDepth()>0 && this.ReadEnd()==readPos) {
return 0;
}else {
ReadTag();
SetReadState(1);
return fieldNumber;
}}
/// <summary>
/// Inside a packed frame each call reads one element and the state stays 2; otherwise the state
/// must be 1 and returns to 0. Any nonzero varint is true.
/// </summary>
public bool Ty(){
int state=this.ReadState();
if (state==2) {
packedCount--;
}else {
CheckReadState(1,"ReadBool");
}long value=this.ReadVarint();
if (state==1)SetReadState(0);
return value!=0;
}
public byte[] TJ(){
CheckReadState(1,"ReadBytes");
long length=ReadLength();
scratch.Ok(message.F(readPos, (int)(readPos + length)));
readPos += (int)length;
SetReadState(0);
return scratch.C();
}
/// <summary>
/// Reads eight bytes through BitConverter and returns the number as text in the current culture. In
/// a packed frame the count is decremented first, and going below zero is an error.
/// </summary>
public string TA(){
int state=this.ReadState();
if (state==2) {
packedCount--;
if (packedCount<0)throw new XUZ(1001,"Packed value overflow.");
}else {
CheckReadState(1,"ReadDouble");
}scratch.Ok(message.F(readPos, readPos + 8));
readPos += 8;
double value=r(scratch.C());
if(state==1)SetReadState(0);
return value.ToString() ?? "";
}
public string TU(){
int state=this.ReadState();
if (state==2) {
packedCount--;
if (packedCount<0)throw new XUZ(1001,"Packed value overflow.");
}else {
CheckReadState(1,"ReadFloat");
}scratch.Ok(message.F(readPos, readPos + 4));
readPos += 4;
float value=h(scratch.C());
if(state==1)SetReadState(0);
return value.ToString() ?? "";
}
public string Tg(){
CheckReadState(1, "ReadString");
long length = ReadLength();
scratch.Ok(message.F(readPos, (int)(readPos + length)));
readPos += (int)length;
SetReadState(0);
return scratch.K();
}
/// <summary>
/// The varint is cast to int, keeping its low 32 bits, so a negative int32 sent as ten bytes of -1
/// comes back as -1.
/// </summary>
public int TV(){
int state = this.ReadState();
if (state == 2) {
packedCount--;
if (packedCount<0)throw new XUZ(1001,"Packed value overflow.");
}else {
CheckReadState(1, "ReadInt32");
}long value = this.ReadVarint();
if (state == 1)SetReadState(0);
return (int) value;
}
public long TH(){
int state = this.ReadState();
if (state == 2) {
packedCount--;
if (packedCount < 0) throw new XUZ(1001, "Packed value overflow.");
}else {
CheckReadState(1, "ReadInt64");
}long value = this.ReadVarint();
if (state == 1)SetReadState(0);
return value;
}
/// <summary>
/// Undoes ZigZag with (v &gt;&gt; 1) ^ -(v &amp; 1): 3 gives 1 ^ -1 = -2, and 4 gives 2.
/// </summary>
public int Tq(){
int state = this.ReadState();
if (state == 2) {
packedCount--;
if (packedCount < 0) throw new XUZ(1001, "Packed value overflow.");
}else {
CheckReadState(1, "ReadSint32");
}long value = this.ReadVarint();
int decoded=(int)((value>>1) ^ (-(value&1)));
if (state == 1)SetReadState(0);
return decoded;
}
public long Tw(){
int state = this.ReadState();
if (state == 2) {
packedCount--;
if (packedCount<0)throw new XUZ(1001,"Packed value overflow.");
}else {
CheckReadState(1,"ReadSint64");
}long value = this.ReadVarint();
long decoded=((value>>1) ^ (-(value&1)));
if (state==1)SetReadState(0);
return decoded;
}
/// <summary>
/// Assembles four bytes little-endian, lowest first, so 01 00 00 00 is 1.
/// </summary>
public int Tx(){
int state = this.ReadState();
if (state == 2) {
packedCount--;
if (packedCount < 0) throw new XUZ(1001, "Packed value overflow.");
}else {
CheckReadState(1, "ReadFixed32");
}int value=((message.OM(readPos + 3) & 255) << 24) | ((message.OM(readPos + 2) & 255) << 16) | ((message.OM(readPos + 1) & 255) << 8) | (message.OM(readPos) & 255);
readPos += 4;
if (state == 1)SetReadState(0);
return value;
}
public long TM(){
int state=this.ReadState();
if (state==2) {
packedCount--;
if (packedCount<0)throw new XUZ(1001,"Packed value overflow.");
}else {
CheckReadState(1,"ReadFixed64");
}long value=((long)(message.OM(readPos + 7) & 255) << 56) | ((long)(message.OM(readPos + 6) & 255) << 48) | ((long)(message.OM(readPos + 5) & 255) << 40) | ((long)(message.OM(readPos + 4) & 255) << 32) | ((long)(message.OM(readPos + 3) & 255) << 24) | ((long)(message.OM(readPos + 2) & 255) << 16) | ((long)(message.OM(readPos + 1) & 255) << 8) | (message.OM(readPos) & 255);
readPos+=8;
if (state==1)SetReadState(0);
return value;
}
/// <summary>
/// Skips the pending value by wire type: varint bytes up to and including the first without the
/// high bit, 8 or 4 bytes for fixed values, or a length prefix and its bytes. Wire types 3, 4 and
/// any others are rejected.
/// </summary>
public void TE(){
CheckReadState(1,"Skip");
long length = 0L;
switch (wireType) {
case 0:
while ((message.OM(readPos)& 128) > 0)readPos++;
readPos++;
break;
case 1:
readPos += 8;
break;
case 2:
length=ReadLength();
readPos += (int)length;
break;
case 5:
readPos += 4;
break;
default:
throw new XUZ(1001,"Unknown wire type '" + wireType + "'.");
}SetReadState(0);
}
/// <summary>
/// At depth 0, a buffer still holding a received message is cleared so writing starts fresh. When
/// nested, the pending field gets a length-delimited tag and the new frame starts after it, with
/// its length inserted later by TL.
/// </summary>
public void To(){
if (WriteDepth()==0) {
if (messageReceived) {
messageReceived=false;
message.o();
}PushWrite(0);
}else if (WriteState()==1) {
WriteTag(message, 2);
PushWrite(0);
}else {
throw new XUZ(1000,"BeginWriteMessage");
}}
/// <summary>
/// Closing the root frame sends the message as one gRPC frame: a flag byte, the body length as four
/// big-endian bytes, then the body. For example, a 5-byte body is preceded by 00 00 00 00 05, and
/// the buffer is cleared afterwards. Closing a nested frame inserts the body length and returns the
/// parent to state 0.
/// </summary>
public void TL(){
CheckWriteState(0, "EndWriteMessage");
int start=WriteStart();
PopWrite();
if (WriteDepth()==0) {
// et does not throw, so the frame is still built, its flag byte following compress and its body
// left unchanged.
if (compress)ReportCompressUnsupported();
scratch.o();
scratch.Oj((byte)(compress ? 1 : 0));
int length=message.N();
scratch.Oj((byte)((length >> 24) & 255));
scratch.Oj((byte)((length >> 16) & 255));
scratch.Oj((byte)((length >> 8) & 255));
scratch.Oj((byte)(length & 255));
scratch.Oe(message);
V(scratch.x(), 0, scratch.N());
message.o();
}else {
InsertLength(start, message.N()-start);
this.SetWriteState(0);
}}
/// <summary>
/// Needs a pending field number. It writes that field's length-delimited tag and opens a state 2
/// frame, in which the typed writers emit bare values without tags; TN closes it by inserting the
/// byte length.
/// </summary>
public void Tf(){
if (WriteState()==1) {
WriteTag(message, 2);
PushWrite(2);
}else {
throw new XUZ(1000,"BeginPackedMessage");
}}
public void TN(){
CheckWriteState(2, "EndPackedMessage");
int start=WriteStart();
PopWrite();
InsertLength(start, message.N()-start);
this.SetWriteState(0);
}
/// <summary>
/// The number is not range-checked here; WriteTag shifts it into the tag.
/// </summary>
public void K(int number){
CheckWriteState(0, "WriteFieldNumber");
fieldNumber=number;
this.SetWriteState(1);
}
/// <summary>
/// In a packed frame only the value is written; otherwise the pending field gets a tag of wire type
/// 0 and the state returns to 0. The typed writers below follow the same split.
/// </summary>
public void V(bool value){
int flag=value ? 1 : 0;
if (WriteState()==2) {
this.WriteVarint(message, (long) flag);
}else {
CheckWriteState(1, "WriteBool");
WriteTag(message, 0);
this.WriteVarint(message, (long) flag);
this.SetWriteState(0);
}
}
/// <summary>
/// Bytes cannot be packed: the state must be 1, and the value is written as tag, length varint and
/// data.
/// </summary>
public void U(byte[] data){
CheckWriteState(1, "WriteBytes");
WriteTag(message, 2);
this.WriteVarint(message, (long)data.Length);
message.Oc(data);
this.SetWriteState(0);
}
public void bn(string value){
if (WriteState()==2) {
WriteDouble(message, value);
}else {
CheckWriteState(1, "WriteDouble");
WriteTag(message, 1);
WriteDouble(message, value);
this.SetWriteState(0);
}}
public void bb(string value){
if (WriteState()==2) {
WriteFloat(message, value);
}else {
CheckWriteState(1, "WriteFloat");
WriteTag(message, 5);
WriteFloat(message, value);
this.SetWriteState(0);
}}
/// <summary>
/// The int widens to long, so a negative value sign-extends and takes ten bytes; -1 becomes nine
/// 0xFF bytes and a final 0x01.
/// </summary>
public void bg(int value){
if (WriteState()==2) {
this.WriteVarint(message, value);
}else {
CheckWriteState(1, "WriteInt32");
WriteTag(message, 0);
this.WriteVarint(message, value);
this.SetWriteState(0);
}}
public void bQ(long value){
if (WriteState()==2) {
this.WriteVarint(message, value);
}else {
CheckWriteState(1, "WriteInt64");
WriteTag(message, 0);
this.WriteVarint(message, value);
this.SetWriteState(0);
}}
/// <summary>
/// ZigZag maps small magnitudes to small varints: 0 to 0, -1 to 1, 1 to 2, -2 to 3.
/// </summary>
public void bO(int value){
if (WriteState()==2) {
int packed=value;
this.WriteVarint(message, (packed>>31) ^ (packed << 1));
}else {
CheckWriteState(1, "WriteSint32");
WriteTag(message, 0);
int single=value;
this.WriteVarint(message, (single >> 31) ^ (single << 1));
this.SetWriteState(0);
}}
public void bW(long value){
if (WriteState()==2) {
long packed=value;
this.WriteVarint(message, (packed >> 63) ^ (packed << 1));
}else {
CheckWriteState(1, "WriteSint64");
WriteTag(message, 0);
long single=value;
this.WriteVarint(message, (single>>63) ^ (single << 1));
this.SetWriteState(0);
}}
/// <summary>
/// Four bytes little-endian, lowest first, with wire type 5 when not packed.
/// </summary>
public void bF(int value){
if (WriteState()==2) {
int packed=value;
message.Oj((byte)(packed & 255));
message.Oj((byte)((packed >> 8) & 255));
message.Oj((byte)((packed >> 16) & 255));
message.Oj((byte)((packed >> 24) & 255));
}else {
CheckWriteState(1, "WriteFixed32");
WriteTag(message, 5);
int single=value;
message.Oj((byte)(single & 255));
message.Oj((byte)((single >> 8) & 255));
message.Oj((byte)((single >> 16) & 255));
message.Oj((byte)((single >> 24) & 255));
this.SetWriteState(0);
}}
public void bS(long value){
if (WriteState()==2) {
long packed=value;
message.Oj((byte)(packed & 255));
message.Oj((byte)((packed >> 8) & 255));
message.Oj((byte)((packed >> 16) & 255));
message.Oj((byte)((packed >> 24) & 255));
message.Oj((byte)((packed >> 32) & 255));
message.Oj((byte)((packed >> 40) & 255));
message.Oj((byte)((packed >> 48) & 255));
message.Oj((byte)((packed >> 56) & 255));
}else {
CheckWriteState(1, "WriteFixed64");
WriteTag(message, 1);
long single=value;
message.Oj((byte)(single & 255));
message.Oj((byte)((single >> 8) & 255));
message.Oj((byte)((single >> 16) & 255));
message.Oj((byte)((single >> 24) & 255));
message.Oj((byte)((single >> 32) & 255));
message.Oj((byte)((single >> 40) & 255));
message.Oj((byte)((single >> 48) & 255));
message.Oj((byte)((single >> 56) & 255));
this.SetWriteState(0);
}}
public void bh(string value){
// Strings cannot be packed, so state 2 fails with its own message before the usual state 1 check.
if (WriteState()==2) {
throw new XUZ(1000,"Only repeated fields of primitive numeric types can be declared \"packed\". String can not be \"packed\"");
}CheckWriteState(1, "WriteString");
WriteTag(message, 2);
this.WriteVarint(message, ((XUD)this).N(value));
message.OP(value);
this.SetWriteState(0);
}
/// <summary>
/// A test move: MoveTo restores the reader afterwards, and any failure becomes false.
/// </summary>
public bool br(string path){
try {
return MoveTo(path, true);
}catch (System.Exception) {
return false;
}}
/// <summary>
/// Works like br but keeps the new position; a failed move restores the reader and returns false.
/// </summary>
public bool bL(string path){
try {
return MoveTo(path, false);
}catch (System.Exception) {
return false;
}}
/// <summary>
/// Captures the gRPC status trailers, then lets the base handle the header as usual.
/// </summary>
public override void eI(string name, string value) {
if (XUq.Am(name,"grpc-status")) {
grpcStatus=value;
}else if (XUq.Am(name,"grpc-message")){
grpcMessage=value;
}base.eI(name, value);
}
/// <summary>
/// gRPC headers go directly after the first CRLF when a request line is requested, and in front of
/// the base headers otherwise. If no CRLF is found after the first character, the base text is
/// returned unchanged.
/// </summary>
public override string eP(string request, bool withRequestLine){
string headers = base.eP(request, withRequestLine);
if (withRequestLine) {
int lineEnd = headers.IndexOf("\r\n",System.StringComparison.Ordinal);
if (lineEnd>0) {
headers=XUq.z(headers, 0, lineEnd + 2) + BuildHeaders() + XUq.Ai(headers, lineEnd + 2);
}
}else {
headers = BuildHeaders() + headers;
}
return headers;
}
/// <summary>
/// The log, status and error callbacks only forward to owner; without one they are dropped.
/// </summary>
public override void kD(int level, string message, string logType){
if(owner!=null) {
owner.FireLog(level,message,logType);
}
}
public override void IW(string eventName, int statusCode, string description, string extra){
if(owner!=null) {
owner.FireConnectionStatus(eventName,statusCode,description);
}
}
public override void et(int code, string description){
if(owner!=null) {
owner.FireError(code,description);
}
}
/// <summary>
/// After the base consumes the data, checks Ec() for a complete gRPC frame: flag byte, four-byte
/// big-endian length, then body. Only when all 5 + length bytes are present is the body copied into
/// message, the rest passed to OY, read state reset and FireMessageIn raised; with a length of 10,
/// 15 bytes are needed.
/// </summary>
public override void IR(int stream, long position, int length, byte[] data){
base.IR(stream,position,length,data);
if (Ec().Length >= 5) {
bool compressed=Ec()[0]!=0;
int messageLength=((Ec()[1]& 255) << 24) | ((Ec()[2]& 255) << 16) | ((Ec()[3]& 255) << 8) | (Ec()[4]& 255);
// A length whose top bit is set is negative as an int and is not taken.
if(messageLength>=0 && !((long)Ec().Length<5L+messageLength))
{
message.y(Ec(), 5, messageLength);
OY(XUq.C(Ec(), 5 + messageLength, r() - 5 - messageLength));
if (compressed) {
et(1003,"Compressed message is not supported now.");
}messageReceived=true;
ResetRead();
if(owner!=null) {
owner.FireMessageIn(compressed,messageLength);
}}
}
}
/// <summary>
/// grpc-timeout is sent in whole seconds with the S unit, and only when timeout is positive, so 30
/// gives grpc-timeout: 30S; te: trailers is always added.
/// </summary>
private string BuildHeaders(){
string headers = "";
if (timeout>0) {
headers=headers + "grpc-timeout: " + K() + "S\r\n";
}headers = headers + "te: trailers\r\n";
return headers;
}
}
}
