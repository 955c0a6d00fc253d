/*
 * Decompresses a bzip2 stream as a processing unit and defines the bzip2 event codes, action codes
 * and message strings. InitializeProcessing builds a fresh bzip2 context from the Verbosity and
 * Small settings, ProcessBlock feeds each non-empty input block into that context, and
 * FinalizeProcessing flushes whatever the decompressor still holds. Decompressed bytes come back
 * through the DecomprOutput callback, which hands them to the base class routing in DoOutputData.
 * Verbosity and Small are read only when the context is built, so they must be set before
 * InitializeProcessing.
 */
using System;
using System.IO;
using System.Security;


namespace SBArcBZip2
{
    public class __Global
    {
        public const int BZIP2_BUFFER_SIZE = 65536;
        public const int BZIP_EVENT_EXTRACTION_FAILED = 4097;
        public const int BZIP_EVENT_FILE_ALREADY_EXISTS = 4098;
        public const int BZIP_EVENT_CANNOT_CREATE_FILE = 4099;
        public const int BZIP_EVENT_DIR_ALREADY_EXISTS = 4100;
        public const int BZIP_EVENT_FILE_ALREADY_ADDED = 4101;
        public const int BZIP_EVENT_CRC_MISMATCH = 4102;
        /// <summary>
        /// The action codes reuse the values 4097 to 4100 of the event codes, so a number only has
        /// meaning once it is known to be an event or an action.
        /// </summary>
        public const int BZIP_ACTION_IGNORE = 4097;
        public const int BZIP_ACTION_ABORT = 4098;
        public const int BZIP_ACTION_RETRY = 4099;
        public const int BZIP_ACTION_SKIP = 4100;
        public const string SFileAlreadyExists = "File already exists";
        public const string SInvalidPath = "Invalid path";
        public const string SNotExtractNewArchive = "Can't extract from new archive";
        public const string SCannotCreateFile = "Cannot create file";
        public const string SInvalidActionRequested = "Invalid action requested";
        public const string SInvalidOutputFile = "Not correctly set output file";
        public const string SNoOutputStream = "No output stream";
        public const string SInvalidCompressionLevel = "Invalid compression level";
        public const string SInvalidWorkFactor = "Invalid work factor";
        public const string SArchiveAlreadyHaveFile = "Archive already contain a file";
        public const string SNoInputForCompression = "No input for compression";
        public const string SArchiveNotOpened = "Archive is not opened";
        public const string SArchiveNotAssign = "For the new archive must be specified file or stream";
    }

    /// <summary>
    /// Adds no members, so the same constants are also reachable under the name Unit.
    /// </summary>
    public class Unit : __Global
    {
    }


    /// <summary>
    /// Provides bzip2 decompression functionality.
    /// </summary>
    /// <remarks>This unit is capable of processing a stream of data compressed with the bzip2 algorithm.
    /// This unit is generic, i.e. it does not have archive-level functionality.</remarks>
    public class TElBZip2DecompressingUnit : SBArcBase.TElArcProcessingUnit
    {
        /// <summary>
        /// FVerbosity and FSmall are read only by InitializeProcessing; changing them during a run
        /// does not affect the context already in use.
        /// </summary>
        protected internal uint FVerbosity;
        protected internal bool FSmall;
        /// <summary>
        /// Holds the decompressor state between ProcessBlock calls, so a compressed stream may be
        /// split across blocks at any byte; it is passed by ref so each call can update or replace
        /// it.
        /// </summary>
        protected internal SBBzip2.TBzip2Context FBZip2Ctx;

        /// <summary>
        /// Used as the output callback for both Decompress and FinalizeDecompression, so every
        /// decompressed chunk reaches the configured destination through DoOutputData; it returns
        /// true in every case and does not read Param.
        /// </summary>
        protected internal bool DecomprOutput(byte[] Buffer, int StartIndex, int Size, object Param)
        {
            DoOutputData(Buffer, StartIndex, Size);
            bool result = true;
            return result;
        }

        public TElBZip2DecompressingUnit() : base()
        {
            FVerbosity = 0;
            FSmall = false;
        }

        /// <summary>
        /// The base call comes first so the counters are reset and the run is marked in progress
        /// before the new bzip2 context exists.
        /// </summary>
        public override void InitializeProcessing()
        {
            base.InitializeProcessing();
            SBBzip2.__Global.InitializeDecompression(ref FBZip2Ctx, FVerbosity, FSmall);
        }

        public override void ProcessBlock(byte[] Buffer, int Index, ref int Size)
        {
            // A zero or negative Size is skipped, which also keeps the cast to uint from turning a
            // negative length into a huge one; Size is not changed here.
            if (Size > 0)
            {
                SBBzip2.__Global.Decompress(ref FBZip2Ctx, Buffer, Index, (uint)Size, new SBBzip2.TSBBzip2OutputFunc(DecomprOutput), null);
            }
        }

        public override void FinalizeProcessing()
        {
            // Flushing the decompressor comes before the base call, so the last output is written
            // and counted while the run is still marked in progress.
            SBBzip2.__Global.FinalizeDecompression(ref FBZip2Ctx, new SBBzip2.TSBBzip2OutputFunc(DecomprOutput), null);

            base.FinalizeProcessing();
        }

        /// <summary>
        /// Returns or sets a value that defines how much information is presented by the unit.
        /// </summary>
        public uint Verbosity
        {
            get
            {
                return FVerbosity;
            }

            set
            {
                FVerbosity = value;
            }
        }

        /// <summary>
        /// Returns or sets a flag that specifies the amount of memory used by the unit.
        /// </summary>
        public bool Small
        {
            get
            {
                return FSmall;
            }

            set
            {
                FSmall = value;
            }
        }
    }
}
