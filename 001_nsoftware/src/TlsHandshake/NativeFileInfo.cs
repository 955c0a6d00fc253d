/*
 * Struct laid out for marshalling to native code: Path and Label are inline fixed-length strings
 * of 260 and 132 characters and Tag an inline 8-byte array, alongside handles, counts, status and
 * several CertificateRecord fields.
 */
using System;
using System.Runtime.InteropServices;
namespace TlsHandshake{
/// <summary>
/// ByValTStr marshalling cuts longer strings to the fixed size including the terminator, so Path
/// keeps at most 259 characters and Label at most 131.
/// </summary>
public struct NativeFileInfo{public nint Handle;public int Flags;[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 260)]public string Path;[MarshalAs(UnmanagedType
.ByValTStr, SizeConst = 132)]public string Label;public int Type;[MarshalAs(UnmanagedType.ByValArray, SizeConst = 8)]public byte[] Tag;public
 int Length;public int Offset;public int Count;public nint Context;public CertificateRecord Subject;public CertificateRecord Issuer;public CertificateRecord Owner;public bool IsValid;public CertificateRecord Created
;public CertificateRecord Modified;public int Status;public int Options;}}
