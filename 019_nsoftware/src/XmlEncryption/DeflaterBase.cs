/*
 * Abstract base holding shared state for a block compressor: the input range given by SetInput, a
 * BitBuffer2 collecting compressed bits, a state number and a running count of bytes handed out.
 * Subclasses implement ProcessBlock. Callers drain output with DrainOutput, or with FinishOutput,
 * which first closes off any partial byte. The Is… checks combine the input position or state with
 * whether the bit buffer holds written bytes.
 */
using System.ComponentModel.Design;

namespace XmlEncryption
{
    internal abstract class DeflaterBase
    {
    	internal byte[] window;
    	internal int stage;
    	internal int lastStage;
        internal byte[] inputData;
        internal int inputOffset;
        internal int inputEnd;

        internal long totalBytes;
    	internal BitBuffer2 bitBuffer;
        internal int state;
        static internal short UnsetMarker = -1;                   //0xFFFF

    	public abstract int ProcessBlock(byte[] data, int offset, int count);

        /// <summary>
        /// bitBuffer is not created here; a subclass must assign it before Reset or any of the
        /// check and output methods run.
        /// </summary>
        public virtual void Reset()
        {
            state = 0;
            totalBytes = 0L;
            bitBuffer.Reset();
            stage = 1;
            lastStage = 1;
        }
        public bool IsInputFinished()
        {
            // True when SetInput's range is used up and the bit buffer has no written bytes; bits
            // still waiting in its accumulator do not count.
            return (this.inputOffset == this.inputEnd) && bitBuffer.IsEmpty();
        }
        public bool IsFlushed()
        {
            return state == 2 && bitBuffer.IsEmpty();
        }
        public bool IsIdle()
        {
            return state == 0 && bitBuffer.IsEmpty();
        }
        public int DrainOutput(byte[] data, int offset, int count)
        {
            int read = bitBuffer.ReadBytes(data, offset, count);
            // Adds the bytes actually handed out, which may be fewer than count.
            this.totalBytes += (long)read;
            return read;
        }
        public int FinishOutput(byte[] data, int offset, int count)
        {
            // With bits pending, writes 3 zero bits, pads to a byte, then writes the four marker
            // bytes. In deflate terms this is an empty non-final stored block, which puts all
            // output so far on a byte boundary where it can be read. With no pending bits, nothing
            // is added.
            if (this.bitBuffer.bitCount > 0)
            {
                this.bitBuffer.WriteBits(0, 3);
                this.bitBuffer.FlushBits();
                this.bitBuffer.WriteBits(0, 16);   //00 00 ff ff
                this.bitBuffer.WriteBits(65535, 16);
            }
            return this.bitBuffer.ReadBytes(data, offset, count);
        }
        /// <summary>
        /// Keeps a reference to the caller's array, not a copy, so it must stay unchanged until
        /// consumed. inputEnd is exclusive: offset 10 and count 5 give inputEnd 15.
        /// </summary>
        public void SetInput(byte[] data, int offset, int count)
        {
            this.inputData = data;
            this.inputOffset = offset;
            this.inputEnd = offset + count;
        }
        /// <summary>
        /// IsIdle tests state 0 and IsFlushed tests state 2; these two setters give 1 and 3.
        /// </summary>
        public void SetHeaderState()
        {
            this.state = 1;
        }
        public void SetTrailerState()
        {
            this.state = 3;
        }
    }
}
