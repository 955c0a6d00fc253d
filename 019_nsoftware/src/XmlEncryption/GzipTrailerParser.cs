/*
 * Header step used by GzipProcessor for zlib: asks for 2 bytes and completes once they arrive,
 * ignoring their content.
 */
using System.ComponentModel.Design;

namespace XmlEncryption
{
    internal sealed class GzipTrailerParser : StreamStateMachine
    {
    	public GzipTrailerParser()
    	{
    		this.SetBytesNeeded(2);
    	}
    	public override void OnChunk(byte[] data, int offset, int count)
    	{
    		this.SetBytesNeeded(0);
    	}
    }
}
