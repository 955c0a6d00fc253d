/*
 * Declarations only: interfaces that implementations elsewhere fill in, plain structs (several
 * holding unsafe pointers) and small enums, across three namespaces. Nothing here has a body, so
 * there is no control flow or shared state to follow. Structs use the default sequential layout,
 * so the order of their fields is also their memory order when they are reached through pointers.
 */
using System;
namespace nsoftware.core {
/// <summary>
/// Its SetField, SetIndexedField, AppendField and ClearField signatures match IElementHandler's,
/// but neither interface inherits the other, so a handler meant to serve as both must implement
/// both.
/// </summary>
internal interface IRecordHandler {
  void SetField(int fieldId, j2cs.ibq42d value);
  void SetIndexedField(j2cs.ibq42d name, int index, j2cs.ibq42d value);
  void SetData(byte[] data, bool isFinal);
  void AppendField(int fieldId, j2cs.ibq42d value);
  void ClearField(int fieldId, j2cs.ibq42d value);
  void Reset();
}

internal struct HandleEntry
{
  internal uint Id;
  internal ibq42ek Handle;
}

internal interface IByteSource {
  void Write(byte[] buffer, int offset, int count);
  byte[] ToArray();
  long GetLength();
}

/// <summary>
/// Copying this struct copies the Entries and UserData pointers, not what they point to, so both
/// copies then refer to the same native memory.
/// </summary>
internal struct NativeContext
{
  internal int Flags;
  internal ibq42eh Header;
  internal int Count;
  internal unsafe ibq42e4** Entries;
  internal unsafe void* UserData;
}

internal struct ByteBuffer
{
  internal int Length;
  internal uint Capacity;
  /// <summary>
  /// Length is an int and Capacity a uint, so comparing the two mixes signed and unsigned values.
  /// </summary>
  internal unsafe byte* Data;
}

internal interface IIntCallback {
  void Invoke(int value);
}

internal interface IElementHandler {
  void SetField(int fieldId, j2cs.ibq42d value);
  void SetIndexedField(j2cs.ibq42d name, int index, j2cs.ibq42d value);
  void AppendField(int fieldId, j2cs.ibq42d value);
  void Begin(int kind);
	void ClearField(int fieldId, j2cs.ibq42d value);
  void SetAttribute(j2cs.ibq42d name, j2cs.ibq42d value);
  void SetFlags(j2cs.ibq42d name, bool[] flags);
  void StartElement(j2cs.ibq42d first, j2cs.ibq42d second, j2cs.ibq42d third, j2cs.ibq42d fourth, j2cs.ibq42d fifth, bool isEmpty);
  void End(int kind);
  void AppendIndexedField(j2cs.ibq42d name, int index, j2cs.ibq42d value);
  void SetBinary(int fieldId, long position, byte[] data);
}

internal struct IntTriple
{
  internal int First;
  internal int Second;
  internal int Third;
}

internal struct BufferSegment
{
  internal int Offset;
  internal unsafe byte* Data;
  internal int Length;
}

internal struct IntPair
{
  internal int First;
  internal int Second;
}

/// <summary>
/// Key, Data and Entry (itself holding a BufferSegment) are stored inline by value, so each adds
/// its full size to this struct rather than the size of a reference.
/// </summary>
internal struct NativeRecord
{
  internal uint Flags;
  internal ibq42ch Name;
  internal ibq42bb Value;
  internal ibq42ch Type;
  internal UIntPair Start;
  internal UIntPair End;
  internal ibq42ch Tag;
  internal SegmentEntry Entry;
  internal BufferSegment Key;
  internal BufferSegment Data;
  internal uint Count;
  internal unsafe ibq42cc* Next;
}

internal interface IMessageBuilder {
  void AddPart(byte[] data, j2cs.ibq42d name, j2cs.ibq42d type, j2cs.ibq42d encoding, int offset, int count);
  /// <summary>
  /// The two AddPart overloads share their first four parameters and are chosen by the rest:
  /// (offset, count) or a single bool.
  /// </summary>
  void AddPart(byte[] data, j2cs.ibq42d name, j2cs.ibq42d type, j2cs.ibq42d encoding, bool isFinal);
  void SetHeader(j2cs.ibq42d name, int index, j2cs.ibq42d value, int flags);
  void SetField(int fieldId, j2cs.ibq42d value);
  void SetName(j2cs.ibq42d name);
}

/// <summary>
/// Both fields are private and nothing shown reads them; as Start and End in NativeRecord they take
/// eight bytes each.
/// </summary>
internal struct UIntPair
{
  private uint low;
  private uint high;
}

internal struct SegmentEntry
{
  internal ibq42bb Value;
  internal BufferSegment Segment;
}

internal interface IHostObject {
  void SetTag(object tag);
  object GetTag();
  j2cs.ibq42d GetName();
  int GetId();
}

/// <summary>
/// Inherits IHostObject, so any implementer must also supply SetTag, GetTag, GetName and GetId.
/// </summary>
internal interface IConnectionSettings: IHostObject {
  void SetAddress(j2cs.ibq42d value);
  j2cs.ibq42d GetAddress();
  void SetData(byte[] value);
  byte[] GetData();
  void SetUser(j2cs.ibq42d value);
  j2cs.ibq42d GetUser();
  void SetPort(int value);
  int GetPort();
  void SetTimeout(int value);
  int GetTimeout();
  void SetSecret(j2cs.ibq42d value);
  j2cs.ibq42d GetSecret();
  void SetMode(int value);
  int GetMode();
  void SetActive(bool value);
  bool IsActive();
  bool IsOpen();
  bool IsReady();
  /// <summary>
  /// The void** return type needs an unsafe context in both the implementation and the caller.
  /// </summary>
  unsafe void** GetNativeHandle();
}

internal struct NativeItem
{
  internal int Type;
  internal int Size;
  internal unsafe void* Data;
}

internal struct NativeTable
{
  internal uint Count;
  internal uint Capacity;
  internal unsafe ibq42b2** Buckets;
  internal unsafe void* Owner;
  internal uint BucketCount;
  internal unsafe void** Values;
  internal uint ValueCount;
  internal unsafe uint* Hashes;
  internal int First;
  internal int Last;
  internal int Free;
  internal uint Flags;
  internal uint Version;
  internal uint Reserved;
}

/// <summary>
/// The managed string field prevents taking a pointer to this struct, unlike the structs above.
/// </summary>
internal struct NamedEntry
{
  internal string Name;
  internal int Id;
  internal unsafe ibq42ch* Value;
}
}

namespace nsoftware.core.j2cs {

internal interface IMatcher {
  bool Matches(ibq42u source, ibq42d value);
}
}

namespace nsoftware.core.qbrputil {

/// <summary>
/// No member is 0, so default(ibq42c) is a value that matches no named member; a is 3 and c is 1.
/// </summary>
public enum ibq42c {
  a = 3,
  b = 2,
  c = 1,
}

/// <summary>
/// As with ibq42c, there is no zero member, so default(ibq42e) is 0 and is not a named value.
/// </summary>
public enum ibq42e {
  a = 2,
  b = 1,
}

public enum ibq42f {
  a = 0,
  b = 1,
  c = 2,
  d = 3,
}

internal interface IPropertyStore {
  void Open();
  void SetProperty(j2cs.ibq42d name, j2cs.ibq42d value);
  j2cs.ibq42d GetValue(j2cs.ibq42d name, int index);
  /// <summary>
  /// The int and ibq42d overloads are chosen by the second argument; a null literal cannot convert
  /// to int, so it selects this one.
  /// </summary>
  j2cs.ibq42d GetValue(j2cs.ibq42d name, j2cs.ibq42d defaultValue);
  void Remove(j2cs.ibq42d name);
  void Close();
  j2cs.ibq42d Lookup(j2cs.ibq42d name);
  j2cs.ibq42d GetText();
  int GetCount();
  short GetMajor();
  short GetMinor();
  int GetStatus();
  void SetStatus(int value);
}

/// <summary>
/// Values run 0 through 4 with no gaps, so default(ibq42k) equals a.
/// </summary>
public enum ibq42k {
  a = 0,
  b = 1,
  c = 2,
  d = 3,
  e = 4,
}

/// <summary>
/// Primary is 0, so a default-initialised RequestMode is Primary.
/// </summary>
internal enum RequestMode {
  Primary = 0,
  Secondary = 1,
  Tertiary = 2,
}
}
