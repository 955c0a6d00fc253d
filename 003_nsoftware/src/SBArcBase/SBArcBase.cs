/*
 * Provides the base for streaming processing units and the error type raised by archive code. A
 * unit is driven by one InitializeProcessing call, any number of ProcessBlock calls and one
 * FinalizeProcessing call; subclasses override these and emit results through DoOutputData.
 * DoOutputData sends each chunk to a single destination, chosen in this order: a downstream unit,
 * then a stream, then an event. Because a downstream unit receives output through its own
 * ProcessBlock, units can be chained into a pipeline. EElArcError only forwards its constructors
 * to the base error class.
 */
using System;
using System.IO;
using System.Security;


namespace SBArcBase
{
    /// <summary>
    /// Adds no members to its base class.
    /// </summary>
    public class Unit : __Global
    {
    }

    /// <summary>
    /// Each constructor passes its arguments unchanged to the base constructor with the same
    /// parameter list; the class adds only a distinct type to catch.
    /// </summary>
    public class EElArcError : SBBaseClasses.ESecureBlackboxError
    {
        public EElArcError(string AMessage) : base(AMessage)
        {
        }

        public EElArcError(int AErrorCode, string AMessage) : base(AErrorCode, AMessage)
        {
        }

        public EElArcError(int AErrorCode, int ASupplErrorCode, string AMessage) : base(AErrorCode, ASupplErrorCode, AMessage)
        {
        }

        public EElArcError(int AErrorCode, string AMessage, System.Exception InnerException) : base(AErrorCode, AMessage, InnerException)
        {
        }

        public EElArcError(int AErrorCode, string AMessage, bool AInsertErrorCodeToMessage) : base(AErrorCode, AMessage, AInsertErrorCodeToMessage)
        {
        }

        public EElArcError(int AErrorCode, string AMessageFormat, string Param1) : base(AErrorCode, AMessageFormat, Param1)
        {
        }

        public EElArcError(int AErrorCode, string AMessageFormat, int Param1) : base(AErrorCode, AMessageFormat, Param1)
        {
        }

        public EElArcError(int AErrorCode, string AMessageFormat, string Param1, int Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
        {
        }

        public EElArcError(int AErrorCode, string AMessageFormat, int Param1, string Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
        {
        }

        public EElArcError(int AErrorCode, string AMessageFormat, int Param1, int Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
        {
        }

        public EElArcError(int AErrorCode, string AMessageFormat, string Param1, string Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
        {
        }

        public EElArcError(int AErrorCode, string AMessageFormat, string Param1, int Param2, int Param3) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3)
        {
        }

        public EElArcError(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3)
        {
        }

        public EElArcError(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3, int Param4) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3, Param4)
        {
        }

        public EElArcError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1)
        {
        }

        public EElArcError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1)
        {
        }

        public EElArcError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, int Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
        {
        }

        public EElArcError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, string Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
        {
        }

        public EElArcError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1, string Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
        {
        }
    }

    public class TElArcProcessingUnit : SBBaseClasses.TSBDisposableBase
    {
        /// <summary>
        /// Used only when neither FOutputProcessingUnit nor FOutputStream is set.
        /// </summary>
        protected internal TSBArcWriteEvent FOutputEvent;
        protected internal System.IO.Stream FOutputStream;
        protected internal TElArcProcessingUnit FOutputProcessingUnit;
        protected internal TSBArcReadEvent FOnRead;
        protected internal TSBArcWriteEvent FOnWrite;
        /// <summary>
        /// Reset to zero by InitializeProcessing and otherwise changed only through the
        /// ProcessedData setter in this class.
        /// </summary>
        protected internal ulong FProcessedData;
        /// <summary>
        /// Grows by the Size of each DoOutputData call, so three 65536-byte chunks give 196608.
        /// </summary>
        protected internal ulong FWrittenData;
        /// <summary>
        /// True from InitializeProcessing until FinalizeProcessing.
        /// </summary>
        protected internal bool FProcessingInProgress;

        /// <summary>
        /// Only the first destination that is set receives the data; the others are ignored even if
        /// assigned. A downstream unit is neither initialized nor finalized here, so whoever builds
        /// the chain must do both.
        /// </summary>
        protected internal virtual void DoOutputData(byte[] Buffer, int Index, int Size)
        {
            if (FOutputProcessingUnit != null)
            {
                // Size is passed by ref, so if the downstream unit changes it, the changed value
                // is what gets added to FWrittenData below.
                FOutputProcessingUnit.ProcessBlock(Buffer, Index, ref Size);
            }
            else if (FOutputStream != null)
            {
                FOutputStream.Write(Buffer, Index, Size);
            }
            else if (FOutputEvent != null)
            {
                FOutputEvent(this, Buffer, Index, Size);
            }
            // The count is increased even when no destination is set, so data can be counted
            // although nothing received it.
            FWrittenData += (uint)Size;
        }

        public TElArcProcessingUnit() : base()
        {
            FOutputEvent = null;
            FOutputStream = null;
            FOutputProcessingUnit = null;
            FProcessedData = 0L;
            FWrittenData = 0L;
            FProcessingInProgress = false;
        }

        /// <summary>
        /// The stream and downstream unit are only dereferenced, not closed or disposed, so their
        /// owner must release them.
        /// </summary>
        public override void Destroy()
        {
            FOutputStream = null;
            FOutputProcessingUnit = null;
            base.Destroy();
        }

        /// <summary>
        /// Subclasses call this first, then set up their own state.
        /// </summary>
        public virtual void InitializeProcessing()
        {
            FProcessedData = 0L;
            FWrittenData = 0L;
            FProcessingInProgress = true;
        }

        /// <summary>
        /// Does nothing with the input; subclasses transform it and emit the result through
        /// DoOutputData.
        /// </summary>
        public virtual void ProcessBlock(byte[] Buffer, int Index, ref int Size)
        {
        }

        /// <summary>
        /// Subclasses flush pending output before calling this.
        /// </summary>
        public virtual void FinalizeProcessing()
        {
            FProcessingInProgress = false;
        }

        public TSBArcWriteEvent OutputEvent
        {
            get
            {
                return FOutputEvent;
            }

            set
            {
                FOutputEvent = value;
            }
        }

        public System.IO.Stream OutputStream
        {
            get
            {
                return FOutputStream;
            }

            set
            {
                FOutputStream = value;
            }
        }

        /// <summary>
        /// Setting a unit makes it take priority over OutputStream and OutputEvent in DoOutputData.
        /// </summary>
        public TElArcProcessingUnit OutputProcessingUnit
        {
            get
            {
                return FOutputProcessingUnit;
            }

            set
            {
                FOutputProcessingUnit = value;
            }
        }

        public ulong ProcessedData
        {
            get
            {
                return FProcessedData;
            }

            set
            {
                FProcessedData = value;
            }
        }

        public ulong WrittenData
        {
            get
            {
                return FWrittenData;
            }

            set
            {
                FWrittenData = value;
            }
        }
    }

}
