/*
 * Plain struct bundling native handles for a process, its thread, a read and a write pipe, and a
 * general handle.
 */
using System;
namespace App.Cryptography{
internal struct NativeHandles{public nint Handle;public nint ThreadHandle;public nint ProcessHandle;public nint ReadPipe;public nint WritePipe;}}
