/*
 * In-memory byte source over the array passed to the constructor, read one byte at a time with -1
 * at the end. Write enlarges the array to exactly count + position bytes when the data would not
 * fit. Once more than 65536 bytes have been read, the next ReadByte drops the read prefix and sets
 * position back to 0.
 */
using System.ComponentModel.Design;

namespace XmlEncryption
{
	internal sealed class GrowableMemoryStream : StreamAdapter
    {
    	internal int position = 0;
    	internal byte[] buffer = null;
    	public GrowableMemoryStream(byte[] data)
    	{
    		this.buffer = data;
    	}
    	public override void Write(byte[] data)
    	{
    		this.Write(data, 0, data.Length);
    	}
    	public override void Write(byte[] data, int offset, int count)
    	{
            if (count + this.position > buffer.Length)
            {
                byte[] previous = new byte[buffer.Length];
                ArrayHelper.H(this.buffer, 0, previous, 0, this.buffer.Length);
                this.buffer = new byte[count + this.position];
                ArrayHelper.H(previous, 0, this.buffer, 0, previous.Length);
            }
            ArrayHelper.H(data, offset, this.buffer, this.position, count);
    	}
    	public override int ReadByte()
    	{
    		// Trimming stops the array from keeping a large prefix that will not be read again;
    		// position 70000 in a 100000-byte array leaves 30000 bytes.
    		if (this.position > 65536)
    		{
    			byte[] array = new byte[this.buffer.Length - this.position];
    			ArrayHelper.H(this.buffer, this.position, array, 0, this.buffer.Length - this.position);
    			this.buffer = array;
    			this.position = 0;
    		}
    		// Masking with 255 keeps byte values in 0..255, so they never collide with -1.
    		return (this.position >= this.buffer.Length) ? -1 : (this.buffer[this.position++] & 255);
    	}
    	public override int Read(byte[] data)
    	{
    		return this.Read(data, 0, data.Length);
    	}
    	public override int Read(byte[] data, int offset, int count)
    	{
    		// Stops at the end of the data and returns the number read, possibly 0; with data
    		// null, bytes are still consumed but not stored.
    		int i = 0;
    		int value = -1;
    		while (i < count)
    		{
    			value = this.ReadByte();
    			if (value == -1)
    			{
    				break;
    			}
    			if (data != null)
    			{
    				data[offset + i] = (byte)value;
    			}
    			i++;
    		}
    		return i;
    	}
    }
}
