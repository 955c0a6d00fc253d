/*
 * Base for parsers that take input in steps whose size the subclass sets through SetBytesNeeded.
 * Process hands each input to its buffer through m and, while l() minus consumed covers
 * bytesNeeded, calls OnChunk with that step and moves consumed past it. A count of 0 means done.
 * Reset sets 0, so a plain instance is complete from the start.
 */
using System.Diagnostics;
using System.ComponentModel.Design;

namespace XmlEncryption
{
    internal class StreamStateMachine
    {
    	private int bytesNeeded;
    	/// <summary>
    	/// Buffer offset up to which steps have been passed to OnChunk.
    	/// </summary>
    	private int consumed;
    	private ByteBuffer buffer = new ByteBuffer();
    	public StreamStateMachine()
        {
            Reset();
        }
    	public bool IsComplete()
    	{
    		return this.bytesNeeded == 0;
    	}
    	public void Reset()
    	{
    		this.buffer.G();
    		this.bytesNeeded = 0;
    		this.consumed = 0;
    	}
    	public void SetBytesNeeded(int count)
    	{
    		this.bytesNeeded = count;
    	}
    	public int Process(byte[] data, int offset, int count)
    	{
    		int position = offset;
    		byte[] input = new byte[count];
    		System.Array.Copy(data, offset, input, 0, count);
    		this.buffer.m(input, count);
    		while (this.bytesNeeded > 0 && count > 0)
    		{
    			int available = this.buffer.l() - this.consumed;
    			if (this.bytesNeeded <= available)
    			{
    				// Bytes of this input taken by the step: with l() at 5, consumed 0, count 5
    				// and 3 needed, used = 5 + 3 + 0 - 5 = 3, leaving count 2.
    				int used = count + this.bytesNeeded + this.consumed - this.buffer.l();
    				position += used;
    				count -= used;
    				int length = this.bytesNeeded;
    				// OnChunk normally sets the next bytesNeeded, which the loop checks again.
    				this.OnChunk(this.buffer.f(), this.consumed, length);
    				this.consumed += length;
    			}
    			else
    			{
    				// A step that does not fit yet counts the rest of this input as consumed.
    				position += count;
    				count = 0;
    				break;
    			}
    		}
    		// Returns the number of input bytes taken, which GzipProcessor uses as the start of
    		// the data after the header.
    		return position - offset;
    	}
    	public virtual void OnChunk(byte[] data, int offset, int count)
    	{
    	}
    }
}
