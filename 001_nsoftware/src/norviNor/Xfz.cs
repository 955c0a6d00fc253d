/*
 * Encodes data in Snappy framing onto dest. c or v writes the identifier bytes y. j buffers input
 * and emits a chunk for every 65536 bytes gathered. P emits whatever is left and then calls
 * dest.MH().
 */
using System;
using System.Threading.Tasks;

namespace norviNor {

	internal sealed class Xfz
	{
	public static byte[] y = new byte[] { unchecked((byte)0xff), 0x06, 0x00, 0x00, 0x73, 0x4E, 0x61, 0x50, 0x70, 0x59 };
	private const int MAX_UNCOMPRESSED_DATA_SIZE = 65536;
	private XQP dest = null;
	private Xwm encoder = null;

	private Xsm frameEncoder = null;
	private Xak inputBuffer = new Xak();
	public Xfz(XQP baseOut, Xwm encoder)
	{
	  dest = baseOut;
	  this.encoder = encoder;
	}

	public void c()
	{
	  dest.C(y, 0, y.Length);
	}

	public async Task v()
	{
	  await dest.fC(y, 0, y.Length);
	}

	private async Task WriteChunk()
	{
	  byte[] chunk = null;
	  // A chunk holds at most 65536 input bytes, and the rest stays buffered for the next call.
	  if (inputBuffer.F() > MAX_UNCOMPRESSED_DATA_SIZE)
	  {
		chunk = inputBuffer.WS(0, MAX_UNCOMPRESSED_DATA_SIZE);
	  }
	  else
	  {
		chunk = inputBuffer.Y();
	  }

	  XQO baos = new XQO();

	  frameEncoder = new Xsm(baos, encoder, chunk.Length);

	  frameEncoder.O();
	  await frameEncoder.g(chunk, 0, chunk.Length);


	  byte[] result = baos.U();

	  // The chunk header is type 0, then a 3-byte little-endian length counting the 4 checksum
	  // bytes, then the checksum from frameEncoder.h, low byte first.
	  dest.Mz(0);
	  int length = (4 + result.Length);
	  dest.Mz(length & 0xff);
	  dest.Mz(length >> 8 & 0xff);
	  dest.Mz(length >> 16 & 0xff);
	  long masked = frameEncoder.h();
	  dest.Mz((int)(masked & 0xff));
	  dest.Mz((int)(masked >> 8 & 0xff));
	  dest.Mz((int)(masked >> 16 & 0xff));
	  dest.Mz((int)(masked >> 24 & 0xff));

	  dest.Mz(result);
	  inputBuffer.WI(0, chunk.Length);
	}
	public async Task P()
	{
	  // The do-while writes one chunk even when nothing is buffered.
	  do
	  {
		await WriteChunk();
	  } while (inputBuffer.F() > 0);
	  dest.MH();
	}

	public async Task j(byte[] b, int off, int len)
	{
	   inputBuffer.Y(b, off, len);
	   while (inputBuffer.F() >= MAX_UNCOMPRESSED_DATA_SIZE)
	   {
		 await WriteChunk();
	   }
	}
	}

}
