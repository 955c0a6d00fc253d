/*
 * Struct pairing a native handle with host name, address, port and a NativeHandles set.
 */
using System;
namespace TlsHandshake{
internal struct ResolverEntry{public nint Handle;public string HostName;public string Address;public NativeHandles Info;public int Port;}}
