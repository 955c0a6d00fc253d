/*
 * Bundles the streams, progress object, decoder state and encoder state of one LZMA run into a
 * struct. It also declares the input, output and progress callbacks.
 */
using System;
using BrileRix;
using SBLzmaDec;

namespace SBLzma
{
    /// <summary>
    /// Because this is a struct, assigning it copies every field, but the stream, array and object
    /// fields in each copy still refer to the same instances.
    /// </summary>
    public struct TLzmaContext
    {
        public TElFileOutStream outStream;
        public TElFileSeqInStream inStream;
        public TElFileCompressProgress progress;
        public SBLzmaDec.TElLzmaDec state;
        public UInt64 unpackedSize;
        public bool thereIsSize;
        public byte[] OutBuffer;
        public BrileRix.ISzAlloc alloc;
        public object enc;
        public bool decodeInitialized;
        public int level;
        public SBLzmaEnc.TElLzmaEncProps props;
        public UInt32 headerSize;
        public byte[] header;
    }

    public delegate int TSBLzmaInputFunc(byte[] Buffer, int index, int Size);
    public delegate void TSBLzmaOutputFunc(byte[] Buffer, int index, int Size);
    /// <summary>
    /// Cancel is ref, so the progress handler can set it and the caller can read it back.
    /// </summary>
    public delegate void TSBLzmaProgressFunc(UInt64 Processed, UInt64 Total, ref bool Cancel);
}
