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

        // The zlib buffer fields (SBXMLSAMLBind's compressed processor sets them around inflate), kept by the
        // BouncyCastle stream: valid after inflateInit2_.
        public byte[] next_in { get { return Z.next_in; } set { Z.next_in = value; } }
        public uint next_in_index { get { return (uint)Z.next_in_index; } set { Z.next_in_index = (int)value; } }
        public int avail_in { get { return Z.avail_in; } set { Z.avail_in = value; } }
        public byte[] next_out { get { return Z.next_out; } set { Z.next_out = value; } }
        public uint next_out_index { get { return (uint)Z.next_out_index; } set { Z.next_out_index = (int)value; } }
        public int avail_out { get { return Z.avail_out; } set { Z.avail_out = value; } }
        public int total_out { get { return (int)Z.total_out; } }
    }
}
