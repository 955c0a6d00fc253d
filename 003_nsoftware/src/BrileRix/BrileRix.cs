/*
 * Declares the callback delegate types that this namespace's memory, thread, progress and stream
 * code is wired through, plus the TSBSzSeek origin enum passed to TSeek. Callers supply methods
 * with matching signatures. In the TSBSzSeek enum, SZ_SEEK_SET is 0, SZ_SEEK_CUR is 1 and
 * SZ_SEEK_END is 2.
 */
using System;
using BrileRix;

namespace BrileRix
{
    public delegate object TAlloc(Type p, UInt32 size);
    public delegate void TFree(Array address);
    public delegate UInt32 THREAD_FUNC_TYPE(object p);
    public delegate void TMf_GetHeads_Func(byte[] bufBase, int p, UInt32 pos, UInt32[] hash, UInt32 hashPos, UInt32 hashMask, UInt32[] heads, int headsPos, UInt32 numHeads, UInt32[] crc);
    public delegate UInt32 TMf_GetMatches_Func(object obj, UInt32[] distances);
    public delegate UInt32 TMf_GetNumAvailableBytes_Func(object obj);
    public delegate int TMf_GetPointerToCurrentPos_Func(object obj);
    public delegate void TMf_Init_Func(object obj);
    public delegate int TMf_Mix_Matches_Func(object p, UInt32 matchMinPos, UInt32[] distances);
    public delegate void TMf_Skip_Func(object obj, UInt32 distances);
    public delegate int TProgress(object p, UInt64 inSize, UInt64 outSize);
    /// <summary>
    /// size is passed by ref, so the callee can overwrite the requested count with a different
    /// value, and the caller sees that value after the call.
    /// </summary>
    public delegate int TRead(object p, byte[] buf, UInt32 bufPos, ref UInt32 size);
    public enum TSBSzSeek : int
    {
        SZ_SEEK_SET,
        SZ_SEEK_CUR,
        SZ_SEEK_END,
    }

    public delegate int TSeek(object p, ref UInt32 pos, TSBSzSeek origin);
    public delegate UInt32 TWrite(object p, byte[] buf, UInt32 size);
}
