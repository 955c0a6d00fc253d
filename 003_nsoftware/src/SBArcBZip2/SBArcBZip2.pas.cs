/*
 * Runs bzip2 compression as an archive processing unit. InitializeProcessing opens a compression
 * stream in FBZip2Ctx using the stored level, verbosity and work factor. Each ProcessBlock call
 * feeds a block into that stream, and FinalizeProcessing flushes the rest. Every compressed chunk
 * leaves through ComprOutput to DoOutputData. The three calls share the one context, so they must
 * come in that order.
 */
using System;
using SBBzip2;
using SBArcBase;

namespace SBArcBZip2
{
    public class TElBZip2CompressingUnit : TElArcProcessingUnit
    {
        protected internal TBzip2Context FBZip2Ctx;
        protected internal UInt32 FCompressionLevel;
        protected internal UInt32 FVerbosity;
        protected internal UInt32 FWorkFactor;
        /// <summary>
        /// Output callback for SBBzip2. Returning true tells Compress and FinalizeCompression to
        /// keep going, so this unit never stops them early.
        /// </summary>
        protected internal bool ComprOutput(byte[] Buffer, int StartIndex, int Size, object Param)
        {
            bool result;
            DoOutputData(Buffer, StartIndex, Size);
            result = true;
            return result;
        }

        public TElBZip2CompressingUnit() : base()
        {
            // The defaults are level 9 and work factor 30, and verbosity stays 0. These fields are
            // read only in InitializeProcessing, so property changes take effect at the next
            // initialization.
            FCompressionLevel = 9;
            FWorkFactor = 30;
        }

        public override void InitializeProcessing()
        {
            base.InitializeProcessing();
            SBBzip2.__Global.InitializeCompression(ref FBZip2Ctx, (int)(FCompressionLevel), FVerbosity, FWorkFactor);
        }

        public override void ProcessBlock(byte[] Buffer, int Index, ref int Size)
        {
            // Empty blocks are skipped. Size is never reassigned, so the caller's value comes back
            // unchanged.
            if (Size > 0)
                SBBzip2.__Global.Compress(ref FBZip2Ctx, Buffer, Index, (uint)Size, new SBBzip2.TSBBzip2OutputFunc(ComprOutput), null);
        }


        public override void FinalizeProcessing()
        {
            SBBzip2.__Global.FinalizeCompression(ref FBZip2Ctx, new SBBzip2.TSBBzip2OutputFunc(ComprOutput), null);
            base.FinalizeProcessing();
        }


        public UInt32 CompressionLevel
        {
            get
            {
                return FCompressionLevel;
            }

            set
            {
                FCompressionLevel = value;
            }
        }


        public UInt32 Verbosity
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


        public UInt32 WorkFactor
        {
            get
            {
                return FWorkFactor;
            }

            set
            {
                FWorkFactor = value;
            }
        }
    }
}
