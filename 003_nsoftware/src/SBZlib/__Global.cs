using System;
using SBZCommonUnit;
using Org.BouncyCastle.Utilities.Zlib;

namespace SBZlib
{
    /// <summary>
    /// The SBZlib unit's functions (absent from the first commit, written from their callers: archive, CMS, PGP, SSH, PDF and
    /// office units) over BouncyCastle's zlib stream. Negative window bits select raw deflate (no zlib header and no Adler-32
    /// trailer), as in zlib's deflateInit2; on the inflate side UseZLibHeader does the same.
    /// </summary>
    public class __Global
    {
        const int MAX_WBITS = 15;
        const int ChunkSize = 16384;

        static void RaiseError(ZStream Z, int Code)
        {
            throw new SBBaseClasses.ESecureBlackboxError(Code, "ZLib error " + Code + (Z != null && Z.msg != null ? ": " + Z.msg : ""));
        }

        /// <summary>zlib-format deflate (2-byte header, Adler-32 trailer) at the given level.</summary>
        public static void InitializeCompression(ref TZlibContext Context, int CompressionLevel)
        {
            InitializeCompressionEx(ref Context, CompressionLevel, MAX_WBITS);
        }

        public static void InitializeCompressionEx(ref TZlibContext Context, int CompressionLevel, int WindowBits = -MAX_WBITS)
        {
            ZStream Z = new ZStream();
            int Bits = Math.Max(9, Math.Abs(WindowBits));
            int R = Z.deflateInit(CompressionLevel, Bits, WindowBits < 0);
            if (R != JZlib.Z_OK)
                RaiseError(Z, R);
            Context.strm.Z = Z;
            Context.strm.Deflating = true;
        }

        /// <summary>zlib-format inflate.</summary>
        public static void InitializeDecompression(ref TZlibContext Context)
        {
            InitializeDecompressionEx(ref Context, true);
        }

        public static void InitializeDecompressionEx(ref TZlibContext Context, bool UseZLibHeader)
        {
            ZStream Z = new ZStream();
            int R = Z.inflateInit(MAX_WBITS, !UseZLibHeader);
            if (R != JZlib.Z_OK)
                RaiseError(Z, R);
            Context.strm.Z = Z;
            Context.strm.Deflating = false;
        }

        /// <summary>Deflates InSize bytes and flushes the output to a byte boundary (each call's output can be inflated at once).</summary>
        public static void Compress(ref TZlibContext Context, byte[] InBuffer, uint InSize, ref byte[] OutBuffer, ref uint OutSize)
        {
            CompressEx(ref Context, InBuffer, InSize, ref OutBuffer, ref OutSize, true);
        }

        /// <summary>
        /// Deflates InSize bytes of InBuffer. OutSize comes in as the room in OutBuffer and goes out as the bytes written; the
        /// buffer grows when the output does not fit. Flush forces out everything pending (a sync flush).
        /// </summary>
        public static void CompressEx(ref TZlibContext Context, byte[] InBuffer, uint InSize, ref byte[] OutBuffer, ref uint OutSize, bool Flush)
        {
            ZStream Z = Context.strm.Z;
            Z.next_in = InBuffer;
            Z.next_in_index = 0;
            Z.avail_in = (int)InSize;
            Run(Z, Flush ? JZlib.Z_SYNC_FLUSH : JZlib.Z_NO_FLUSH, ref OutBuffer, ref OutSize);
        }

        /// <summary>Ends the deflate stream: the last block (and the trailer in zlib format) go to OutBuffer as in CompressEx.</summary>
        public static void FinalizeCompressionEx(ref TZlibContext Context, ref byte[] OutBuffer, ref uint OutSize)
        {
            ZStream Z = Context.strm.Z;
            if (Z == null)
            {
                OutSize = 0;
                return;
            }
            Z.next_in = new byte[0];
            Z.next_in_index = 0;
            Z.avail_in = 0;
            try
            {
                Run(Z, JZlib.Z_FINISH, ref OutBuffer, ref OutSize);
            }
            finally
            {
                Z.deflateEnd();
                Z.free();
                Context.strm.Z = null;
            }
        }

        static void Run(ZStream Z, int Flush, ref byte[] OutBuffer, ref uint OutSize)
        {
            byte[] Chunk = new byte[ChunkSize];
            System.IO.MemoryStream Output = new System.IO.MemoryStream();
            while (true)
            {
                Z.next_out = Chunk;
                Z.next_out_index = 0;
                Z.avail_out = Chunk.Length;
                int R = Z.deflate(Flush);
                if (R != JZlib.Z_OK && R != JZlib.Z_STREAM_END && R != JZlib.Z_BUF_ERROR)
                    RaiseError(Z, R);
                Output.Write(Chunk, 0, Chunk.Length - Z.avail_out);
                if (R == JZlib.Z_STREAM_END || (Z.avail_in == 0 && Z.avail_out > 0))
                    break;
            }
            int Produced = (int)Output.Length;
            if (OutBuffer == null || OutBuffer.Length < Produced)
                Array.Resize(ref OutBuffer, Produced);
            Output.Position = 0;
            Output.Read(OutBuffer, 0, Produced);
            OutSize = (uint)Produced;
        }

        /// <summary>
        /// Inflates InSize bytes of InBuffer, handing each piece of output to OutputFunc (with Param). A false answer from
        /// OutputFunc stops the call; corrupt data raises an error.
        /// </summary>
        public static void DecompressEx(ref TZlibContext Context, byte[] InBuffer, uint InSize, TSBZLibOutputFunc OutputFunc, object Param)
        {
            ZStream Z = Context.strm.Z;
            byte[] Chunk = new byte[ChunkSize];
            Z.next_in = InBuffer;
            Z.next_in_index = 0;
            Z.avail_in = (int)InSize;
            while (true)
            {
                Z.next_out = Chunk;
                Z.next_out_index = 0;
                Z.avail_out = Chunk.Length;
                int R = Z.inflate(JZlib.Z_NO_FLUSH);
                if (R != JZlib.Z_OK && R != JZlib.Z_STREAM_END && R != JZlib.Z_BUF_ERROR)
                    RaiseError(Z, R);
                int Size = Chunk.Length - Z.avail_out;
                if (Size > 0 && !OutputFunc(Chunk, Size, Param))
                    break;
                if (R == JZlib.Z_STREAM_END || R == JZlib.Z_BUF_ERROR || (Z.avail_in == 0 && Z.avail_out > 0))
                    break;
            }
        }

        public static void FinalizeDecompressionEx(ref TZlibContext Context)
        {
            ZStream Z = Context.strm.Z;
            if (Z == null)
                return;
            Z.inflateEnd();
            Z.free();
            Context.strm.Z = null;
        }
    }
}
