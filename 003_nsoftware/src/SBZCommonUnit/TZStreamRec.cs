using System;

namespace SBZCommonUnit
{
    /// <summary>
    /// The zlib stream record the SBZlib context holds (absent from the first commit, written from its callers). The deflate and
    /// inflate state lives in a BouncyCastle zlib stream; Deflating tells which of the two was set up.
    /// </summary>
    public struct TZStreamRec
    {
        internal Org.BouncyCastle.Utilities.Zlib.ZStream Z;
        internal bool Deflating;
    }
}
