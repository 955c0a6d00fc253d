/*
 * Packs variable-width bit fields into a byte array, lowest bits first, and hands the finished
 * bytes to a reader. WriteBits collects bits in an integer accumulator and stores two bytes each
 * time 16 or more are held. FlushBits writes out the last partial bytes. ReadBytes copies the
 * bytes between readPosition and writePosition and rewinds both to 0 once everything is read. The
 * array doubles in size when writing gets close to its end.
 */
using System;
using System.ComponentModel.Design;

namespace XmlEncryption
{
    internal sealed class BitBuffer2
    {
    	protected internal byte[] buffer;
    	internal int readPosition;
    	internal int writePosition;
    	internal int bitAccumulator;
    	internal int bitCount;
    	/// <summary>
    	/// Margin of 20 bytes below the array end: WriteBits grows the array once writePosition
    	/// passes it, so its two stores stay inside the array.
    	/// </summary>
    	internal int growThreshold;
        public BitBuffer2()
        {
            buffer = new byte[33068];
            growThreshold = buffer.Length - 20;
        }
        public void Reset()
    	{
    		this.readPosition = 0;
    		this.writePosition = 0;
    		this.bitCount = 0;
    	}
    	public void Grow()
    	{
            byte[] larger = new byte[this.buffer.Length * 2];
            ArrayHelper.H(this.buffer, 0, larger, 0, this.buffer.Length);
            this.buffer = larger;
    		this.growThreshold = this.buffer.Length - 20;
    	}
    	public void FlushBits()
    	{
    		if (this.writePosition == this.buffer.Length)
    		{
    			this.Grow();
    		}
    		if (this.bitCount > 0)
    		{
    			this.buffer[this.writePosition++] = (byte)this.bitAccumulator;
    		}
    		// With more than 8 pending bits, a second byte carries bits 8 to 15.
    		if (this.bitCount > 8)
    		{
    			this.buffer[this.writePosition++] = (byte)(this.bitAccumulator >> 8);
    		}
    		this.bitAccumulator = 0;
    		this.bitCount = 0;
    	}
    	public void WriteBits(int value, int count)
    	{
    		// New bits sit above the pending ones: with 3 bits held, WriteBits(5, 3) ORs 5 << 3 =
    		// 40 into the accumulator and leaves 6 bits pending.
    		this.bitAccumulator |= value << this.bitCount;
    		this.bitCount += count;
    		if (this.bitCount >= 16)
    		{
    			if (this.writePosition > this.growThreshold)
    			{
    				this.Grow();
    			}
    			this.buffer[this.writePosition++] = (byte)this.bitAccumulator;
    			this.buffer[this.writePosition++] = (byte)(this.bitAccumulator >> 8);
    			this.bitAccumulator >>= 16;
    			this.bitCount -= 16;
    		}
    	}
    	public bool IsEmpty()
    	{
    		return this.writePosition == 0;
    	}
    	public int ReadBytes(byte[] data, int offset, int count)
    	{
            // A whole byte still in the accumulator is moved into the array first, so the reader
            // can get it in this call.
            if (this.bitCount >= 8)
            {
                this.buffer[this.writePosition++] = (byte)this.bitAccumulator;
                this.bitAccumulator >>= 8;
                this.bitCount -= 8;
            }
            count = Math.Min(count, this.writePosition - this.readPosition);
            ArrayHelper.H(this.buffer, this.readPosition, data, offset, count);
            this.readPosition += count;
            // Once the reader catches up, both positions return to 0 so later writes reuse the
            // array from the start.
            if (this.readPosition == this.writePosition)
            {
                this.writePosition = 0;
                this.readPosition = 0;
            }
            return count;
    	}
    
    }
}
