/*
 * Drives the bzlib port for bzip2 compression and decompression, one block at a time. A caller
 * first calls InitializeCompression or InitializeDecompression to create the bz_stream inside a
 * TBzip2Context. It then passes blocks to Compress or Decompress, and ends with
 * FinalizeCompression or FinalizeDecompression, which end the stream and clear Context.strm. Each
 * block is copied into a TSBByteArray wrapper, bzlib fills an output wrapper, and each filled
 * portion is copied to a byte array and handed to the caller's TSBBzip2OutputFunc along with
 * Param.
 */
using System;
using SBUtils;
using SBBzlib;
using SBBzip2Utils;

namespace SBBzip2
{
    public class __Global
    {
        /// <summary>
        /// Only initialization failure is raised as EElBzip2Error. Compression and decompression
        /// failures below are thrown as plain System.Exception.
        /// </summary>
        public const String SBzip2InitializationFailed = "Bzip2 initialization failed";
        /// <summary>
        /// The %d placeholder is swapped for {0} before String.Format, so for code -1 the message
        /// reads "Compression failed, error -1".
        /// </summary>
        public const String SCompressionFailed = "Compression failed, error %d";
        public const String SDecompressionFailed = "Decompression failed, error %d";
        /// <summary>
        /// Context is passed by ref so the new stream lands in the caller's context. Any nonzero
        /// status from BZ2_bzCompressInit throws.
        /// </summary>
        public static void InitializeCompression(ref TBzip2Context Context, int CompressionLevel, UInt32 Verbosity = 0, UInt32 WorkFactor = 30)
        {
            Context.strm = new SBBzlib.bz_stream();
            int Status = SBBzlib.__Global.BZ2_bzCompressInit(Context.strm, CompressionLevel, (int)(Verbosity), (int)(WorkFactor));
            if (Status != 0)
                throw new EElBzip2Error(SBzip2InitializationFailed);
        }

        public static void InitializeDecompression(ref TBzip2Context Context, UInt32 Verbosity = 0, bool Small = false)
        {
            Context.strm = new SBBzlib.bz_stream();
            SBBzlib.__Global.BZ2_bzDecompressInit(Context.strm, (int)(Verbosity), Small);
        }

        /// <summary>
        /// Uses action 0 (BZ_RUN in bzlib), so the stream is not finished here and bzlib may hold
        /// data back until FinalizeCompression. InStartIndex + InSize must not exceed
        /// InBuffer.Length, or the copy loop throws.
        /// </summary>
        public static void Compress(ref TBzip2Context Context, byte[] InBuffer, int InStartIndex, UInt32 InSize, TSBBzip2OutputFunc OutputFunc, object Param)
        {
            int n;
            int sz;
            TSBByteArray inStr;
            TSBByteArray outStr;
            TSBByteArrayPointer inP;
            TSBByteArrayPointer outP;

            byte[] buf = null;

            inStr = new SBBzip2Utils.TSBByteArray((int)(InSize));
            // The output buffer is the input size plus 256 bytes, so a 4096-byte block gets a
            // 4352-byte buffer.
            sz = (int)(InSize + 256);
            outStr = new SBBzip2Utils.TSBByteArray(sz);

            inP = new TSBByteArrayPointer(inStr, "source");
            outP = new TSBByteArrayPointer(outStr, "dest");

            try
            {
                for (var __j = 0; __j <= ((int)(InSize)) - 1; __j++)
                {
                    inStr.SetData(InBuffer[__j + (InStartIndex)], (int)(__j));
                };

                Context.strm.next_in = inP;
                Context.strm.avail_in = (int)(InSize);

                // The loop repeats only while bzlib filled the whole output buffer (avail_out is
                // 0), since more output may then be waiting. A partly filled buffer ends it, and
                // so does OutputFunc returning false.
                do
                {
                    // next_out is reset to offset 0 on each pass, because the previous pass's
                    // bytes have already been copied out.
                    Context.strm.next_out = outP;
                    Context.strm.next_out.Offset = 0;
                    Context.strm.avail_out = (int)(sz);
                    // compress   
                    n = SBBzlib.__Global.BZ2_bzCompress(Context.strm, 0);
                    // In bzlib, 1 is BZ_RUN_OK. Any other code throws.
                    if (n == 1)
                    {
                        // sz minus avail_out is the number of bytes written this pass. With sz
                        // 4352 and avail_out 4000, 352 bytes are copied and sent.
                        if ((int)(sz) - Context.strm.avail_out > 0)
                        {
                            SBUtils.__Global.SetLength(ref buf, (int)(sz) - Context.strm.avail_out);
                            for (var __j = 0; __j <= (int)((int)(sz) - Context.strm.avail_out - 1); __j++)
                            {
                                buf[__j] = outStr.GetData(__j);
                            };
                            if (!OutputFunc(buf, 0, (int)(sz) - Context.strm.avail_out, Param))
                                break;
                        }
                    }
                    else
                        throw new System.Exception(String.Format(SCompressionFailed.Replace("%d", "{0}"), n.ToString()));
                }
                while (!(Context.strm.avail_out != 0));
            }
            finally
            {
                // Runs on success and on any exception, releasing the four wrappers created above.
                object obj = inP;
                SBUtils.__Global.FreeAndNil(ref obj);
                obj = outP;
                SBUtils.__Global.FreeAndNil(ref obj);
                obj = inStr;
                SBUtils.__Global.FreeAndNil(ref obj);
                obj = outStr;
                SBUtils.__Global.FreeAndNil(ref obj);
            };
        }

        /// <summary>
        /// Empty input returns without touching the stream. The output buffer is only as large as
        /// the input block, so a block that expands takes several passes.
        /// </summary>
        public static void Decompress(ref TBzip2Context Context, byte[] InBuffer, int InStartIndex, UInt32 InSize, TSBBzip2OutputFunc OutputFunc, object Param)
        {
            TSBByteArray inStr;
            TSBByteArray outStr;
            TSBByteArrayPointer inP;
            TSBByteArrayPointer outP;
            int sz, rc;

            byte[] buf = null;
            if (InSize == 0)
                return;
            // allocate input buffer   
            inStr = new SBBzip2Utils.TSBByteArray((int)(InSize));
            // allocate output buffer   
            sz = (int)(InSize);
            outStr = new SBBzip2Utils.TSBByteArray(sz);
            // set pointers   
            inP = new TSBByteArrayPointer(inStr, "source");
            outP = new TSBByteArrayPointer(outStr, "dest");

            try
            {
                // copy input stream to indata   
                for (var __j = 0; __j <= ((int)(InSize)) - 1; __j++)
                {
                    inStr.SetData(InBuffer[__j + (InStartIndex)], (int)(__j));
                };

                Context.strm.next_in = inP;
                Context.strm.avail_in = (int)(InSize);

                do
                {
                    Context.strm.next_out = outP;
                    Context.strm.next_out.Offset = 0;
                    Context.strm.avail_out = (int)(sz);

                    // decompress   
                    rc = SBBzlib.__Global.BZ2_bzDecompress(Context.strm);

                    // In bzlib, 0 is BZ_OK, 1 is BZ_RUN_OK and 4 is BZ_STREAM_END. Any other code
                    // throws.
                    if ((rc == 1) || (rc == 4) || (rc == 0))
                    {
                        if ((int)(sz) - Context.strm.avail_out > 0)
                        {
                            SBUtils.__Global.SetLength(ref buf, (int)(sz) - Context.strm.avail_out);
                            for (var __j = 0; __j <= ((int)(sz) - Context.strm.avail_out - 1); __j++)
                            {
                                buf[__j] = outStr.GetData(__j);
                            };
                            OutputFunc(buf, 0, (int)(sz) - Context.strm.avail_out, Param);
                        }
                    }
                    else
                        throw new System.Exception(String.Format(SDecompressionFailed.Replace("%d", "{0}"), rc.ToString()));
                    {
                        // Reached only when the code was accepted. At end of stream, the loop
                        // stops after sending the last bytes, even if they filled the buffer
                        // exactly.
                        if (rc == 4)
                            break;
                    }
                }
                while (!(Context.strm.avail_out != 0));
            }
            finally
            {
                object obj = inP;
                SBUtils.__Global.FreeAndNil(ref obj);
                obj = outP;
                SBUtils.__Global.FreeAndNil(ref obj);
                obj = inStr;
                SBUtils.__Global.FreeAndNil(ref obj);
                obj = outStr;
                SBUtils.__Global.FreeAndNil(ref obj);
            };
        }

        /// <summary>
        /// Flushes everything bzlib still holds using action 2 (BZ_FINISH) and no input, through a
        /// fixed 65536-byte buffer. A result of 3 (BZ_FINISH_OK) means more output remains, and 4
        /// (BZ_STREAM_END) means the stream is complete.
        /// </summary>
        public static void FinalizeCompression(ref TBzip2Context Context, TSBBzip2OutputFunc OutputFunc, object Param)
        {
            TSBByteArray outStr;
            TSBByteArrayPointer outP;
            int result;

            byte[] buf = null;
            // allocate output buffer   
            outStr = new SBBzip2Utils.TSBByteArray(65536);
            // set pointers   
            outP = new TSBByteArrayPointer(outStr, "dest");

            try
            {
                Context.strm.next_in = null;
                Context.strm.avail_in = 0;

                // compress bits to stream and write them all to output   
                do
                {
                    Context.strm.next_out = outP;
                    Context.strm.next_out.Offset = 0;
                    Context.strm.avail_out = 65536;

                    // compress   
                    result = SBBzlib.__Global.BZ2_bzCompress(Context.strm, 2);

                    if ((result == 4) || (result == 3))
                    {
                        if (65536 - Context.strm.avail_out > 0)
                        {
                            SBUtils.__Global.SetLength(ref buf, 65536 - Context.strm.avail_out);
                            for (var __j = 0; __j <= (65536 - Context.strm.avail_out - 1); __j++)
                            {
                                buf[__j] = outStr.GetData(__j);
                            };
                            if (!OutputFunc(buf, 0, 65536 - Context.strm.avail_out, Param))
                                break;
                        }
                    }
                    else
                        throw new System.Exception(String.Format(SCompressionFailed.Replace("%d", "{0}"), result.ToString()));
                }
                while (!(Context.strm.avail_out != 0));

                // finish and clean up   
                SBBzlib.__Global.BZ2_bzCompressEnd(Context.strm);

                // After BZ2_bzCompressEnd, the stream is released and Context.strm set to null. A
                // break from OutputFunc still reaches this point, so the context must be
                // initialized again before any further use.
                object strmObj = Context.strm;
                SBUtils.__Global.FreeAndNil(ref strmObj);
                Context.strm = null;
            }
            finally
            {
                object obj = outP;
                SBUtils.__Global.FreeAndNil(ref obj);
                obj = outStr;
                SBUtils.__Global.FreeAndNil(ref obj);
            };
        }

        /// <summary>
        /// Ends decompression and clears Context.strm, so the context must be initialized again
        /// before reuse.
        /// </summary>
        public static void FinalizeDecompression(ref TBzip2Context Context, TSBBzip2OutputFunc OutputFunc, object Param)
        {
            SBBzlib.__Global.BZ2_bzDecompressEnd(Context.strm);

            object strmObj = Context.strm;
            SBUtils.__Global.FreeAndNil(ref strmObj);
            Context.strm = null;
        }
    }
}
