/*
 * Declares a bool-returning output callback and a context struct that wraps a TZStreamRec.
 */
using System;

using SBZCommonUnit;

namespace SBZlib
{
    public delegate bool TSBZLibOutputFunc(byte[] Buffer, Int32 Size, object Param);

    public struct TZlibContext
    {
        public TZStreamRec strm;
    }
}
