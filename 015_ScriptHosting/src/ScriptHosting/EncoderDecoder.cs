/*
 * Declares plain value structs with raw pointer fields, two event callback interfaces with
 * identical members, and a contract for a crypto transform that carries a key, all without
 * behaviour of their own. The structs nest into one another: a chain policy points to an array of
 * list pointers, each list to an array of element pointers, and each element points to string
 * arrays. Usage and trust entries embed string arrays by value. Several structs embed CERT_ and
 * CRYPT_ types from the imported namespace, so their layouts depend on those definitions too.
 */
using System;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using nsoftware.Sys.Internal.Public;

namespace ScriptHosting
{
  /// <summary>
  /// C# structs default to sequential layout, so field order and field types here fix the byte
  /// offsets seen by any pointer reading this memory. Reordering or retyping a field changes that
  /// layout.
  /// </summary>
  internal struct NativeStringArray
  {
    public uint Count;
    public unsafe sbyte** Strings;
  }
}

namespace ScriptHosting
{
  internal struct NativeSignerInfo
  {
    internal int Version;
    internal int Kind;
    internal IntPtr Provider;
    internal CRYPT_ALGORITHM_IDENTIFIER Algorithm;
    internal unsafe void* Data;
    internal int Length;
    internal int Flags;
  }
}

namespace ScriptHosting
{
  internal interface IScriptEvents
  {
    void FireError(int p0, string p1);
    void FireFunction(string p0, string[] p1);
  }
}

namespace ScriptHosting
{
  internal struct NativeStringInfo
  {
    public int Flags;
    public unsafe sbyte* Text;
    public unsafe char* Wide;
    public int Offset;
    public int Size;
    public CRYPT_BLOB Blob;
  }
}

namespace ScriptHosting
{
  internal struct NativeArrayHeader
  {
    internal int Length;
    internal int Capacity;
    internal int Flags;
    internal unsafe void** Handles;
  }
}

namespace ScriptHosting
{
  /// <summary>
  /// Size = 512 pads the struct to 512 bytes even though its fields need far less, so its size
  /// stays 512 whatever the pointer width.
  /// </summary>
  [StructLayout(LayoutKind.Sequential, Size = 512)]
  internal struct NativeBufferBlock
  {
    public unsafe char* Name;
    public unsafe char* Title;
    public uint Width;
    public uint Height;
    public uint Style;
    public unsafe void* Data;
    public uint Extra;
  }
}

namespace ScriptHosting
{
  internal struct NativeBlobBuffer
  {
    internal unsafe byte* Data;
    internal int Length;
    internal unsafe CRYPT_BLOB* Blob;
  }
}

namespace ScriptHosting
{
  internal struct NativeStringTable
  {
    public unsafe char* Name;
    public int NameLength;
    public unsafe char* Issuer;
    public int IssuerLength;
    public unsafe char* Subject;
    public int SubjectLength;
    public int Count;
  }
}

namespace ScriptHosting
{
  internal struct NativeChainPolicy
  {
    public int Count;
    public CERT_TRUST_STATUS Status;
    public int Flags;
    public unsafe NativeChainList** Elements;
  }
}

namespace ScriptHosting
{
  internal struct NativeChainList
  {
    public int Size;
    public CERT_TRUST_STATUS Status;
    public int Count;
    public unsafe NativeChainElement** Elements;
    public unsafe void* Handle;
  }
}

namespace ScriptHosting
{
  internal struct NativeChainElement
  {
    public int Size;
    public unsafe CERT_CONTEXT* Context;
    public CERT_TRUST_STATUS Status;
    public IntPtr Reserved;
    public unsafe NativeStringArray* First;
    public unsafe NativeStringArray* Last;
    public unsafe char* Text;
  }
}

namespace ScriptHosting
{
  internal struct NativeIdentityInfo
  {
    public int Id;
    public int Length;
    public unsafe void* Buffer;
  }
}

namespace ScriptHosting
{
  internal struct NativeTextInfo
  {
    public int Kind;
    public uint Length;
    public uint Capacity;
    public unsafe char* Text;
  }
}

namespace ScriptHosting
{
  /// <summary>
  /// Embeds NativeStringArray by value rather than by pointer, so this struct's size and offsets
  /// follow that struct's layout. NativeTrustEntry embeds this struct in turn.
  /// </summary>
  internal struct NativeUsageEntry
  {
    public uint Usage;
    public NativeStringArray Set;
  }
}

namespace ScriptHosting
{
  internal struct NativeSizePair
  {
    internal int Low;
    internal int High;
  }
}

namespace ScriptHosting
{
  internal struct NativeValueHolder
  {
    public IntPtr Value;
  }
}

namespace ScriptHosting
{
  internal struct NativeCertStore
  {
    public uint Count;
    public uint Reserved;
    public unsafe CERT_CONTEXT** Contexts;
    public unsafe void* Handle;
    public uint Flags;
    public unsafe void** Pointers;
    public uint Capacity;
    public unsafe uint* Indices;
    public int Major;
    public int Minor;
    public int Depth;
    public uint Low;
    public uint High;
    public uint Extra;
  }
}

namespace ScriptHosting
{
  internal struct NativeLongPair
  {
    public IntPtr Low;
    public IntPtr High;
  }
}

namespace ScriptHosting
{
  internal struct NativeTrustEntry
  {
    public int Index;
    public NativeUsageEntry Entry;
  }
}

namespace ScriptHosting
{
  /// <summary>
  /// Unlike the other structs, this one holds managed strings. C# forbids pointers to it, so it can
  /// reach native code only through the marshaller. LPWStr turns each string into a pointer to a
  /// null-terminated UTF-16 string.
  /// </summary>
  internal struct NativeProviderInfo
  {
    [MarshalAs(UnmanagedType.LPWStr)]
    public string Name;
    [MarshalAs(UnmanagedType.LPWStr)]
    public string Path;
    public uint Flags;
    public Guid Identifier;
    [MarshalAs(UnmanagedType.LPWStr)]
    public string Description;
    [MarshalAs(UnmanagedType.LPWStr)]
    public string Location;
    public uint Version;
    [MarshalAs(UnmanagedType.LPWStr)]
    public string Comment;
    [MarshalAs(UnmanagedType.LPWStr)]
    public string Tag;
  }
}

namespace ScriptHosting
{
  /// <summary>
  /// Has the same two members as IScriptEvents but is a distinct type, so an object implementing
  /// only one of them cannot be used as the other.
  /// </summary>
  internal interface IScriptEventHandler
  {
    void FireError(int p0, string p1);
    void FireFunction(string p0, string[] p1);
  }
}

namespace ScriptHosting
{
  /// <summary>
  /// Adds the key to ICryptoTransform as an overloaded pair of methods, a getter with no argument
  /// and a setter taking the bytes.
  /// </summary>
  internal interface IKeyedTransform : ICryptoTransform, IDisposable
  {
    byte[] Key();
    void Key(byte[] p0);
  }
}
