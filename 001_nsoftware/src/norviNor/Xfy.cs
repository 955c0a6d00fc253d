/*
 * Decodes a Snappy framed stream read from the wrapped XQP. c checks the leading identifier bytes
 * against r. D or T pull frames until len decoded bytes are buffered in available or stream.MW()
 * reports nothing left. Each frame is a type byte, a 3-byte little-endian length and a body.
 * Compressed and uncompressed chunks are checked against a masked checksum before their bytes go
 * to available, while other skippable chunks are passed over with stream.GB. ReadNextFrame and
 * ReadNextFrameAsync follow the same steps, one with blocking reads and one with awaited reads.
 */
using System;
using System.Threading.Tasks;
using System.IO;
using System.Threading;

namespace norviNor {

	internal sealed class Xfy : XQP
	{
	public static byte[] r = new byte[] { unchecked((byte)0xff), 0x06, 0x00, 0x00, 0x73, 0x4E, 0x61, 0x50, 0x70, 0x59 };

	private bool staySynced = false;
	private XQP stream = null;
	private Xak available = new Xak();
	private const int MAX_UNCOMPRESSED_DATA_SIZE = 65536;

	public Xfy(XQP @is)
	{
	  stream = @is;
	}

	public override int Mn()
	{
	   throw new Xal("not implemented read()");
	}

	public override int D(byte[] b, int off, int len)
	{
	   // This may return fewer than len bytes when the stream runs dry; with nothing buffered it
	   // returns 0.
	   while (available.F() < len && stream.MW() > 0)
	   {
		 ReadNextFrame();
	   }

	   byte[] data = available.b();
	   // When the request covers everything buffered, all of it is returned and available.l() is
	   // called. Otherwise only len bytes are copied and WI(0, len) is applied to available.
	   if (len >= available.F())
	   {
		  int retSize = available.F();
		  Array.Copy(data, 0, b, off, retSize);
		  available.l();
		  return retSize;
	   }
	  Array.Copy(data, 0, b, off, len);
	  available.WI(0, len);
	  return len;
	}

	public override async Task<int> T(byte[] b, int off, int len, CancellationToken ct)
	{
	   while (available.F() < len && stream.MW() > 0)
	   {
		 await ReadNextFrameAsync();
	   }

	   byte[] data = available.b();
	   if (len >= available.F())
	   {
		  int retSize = available.F();
		  Array.Copy(data, 0, b, off, retSize);
		  available.l();
		  return retSize;
	   }
	  Array.Copy(data, 0, b, off, len);
	  available.WI(0, len);
	  return len;
	}


	/// <summary>
	/// Reads exactly r.Length bytes and throws on the first mismatch; the frame readers only skip a
	/// 0xff chunk without checking it.
	/// </summary>
	public async Task c()
	{
	  byte[] identifierFrameRead = new byte[r.Length];

	  await ReadExactAsync(identifierFrameRead);
	  for (int i = 0; i < identifierFrameRead.Length; i++)
	  {
		if (identifierFrameRead[i] != r[i])
		{
		  throw new Xal("Invalid Identifier frame.");
		}
	  }
	}

	public void A(bool f)
	{
	  staySynced = f;
	}

	/// <summary>
	/// MH is passed through to the wrapped stream only after A(true), and an IOException from it is
	/// rethrown as Xal.
	/// </summary>
	public override void MH()
	{
	   if (staySynced)
	   {
		  try
		  {
			 stream.MH();
		  }
		  catch (IOException e)
		  {
			 throw new Xal(e);
		  }
	   }
	}

	private async Task ReadNextFrameAsync()
	{
		int type = stream.Mn();

	  byte[] tmp = new byte[3];
		await ReadExactAsync(tmp);

		// The length is little-endian over 3 bytes: 0x10, 0x00, 0x01 gives 0x010010, which is
		// 65552.
		int size = (tmp[0] & 0xff);
		size |= (tmp[1] & 0xff) << 8;
		size |= (tmp[2] & 0xff) << 16;

		// Type 0xff is the identifier chunk, so its body is skipped with GB rather than checked.
		if (type == 0xff)
		{
			stream.GB(size);

			return;
		}
		if (type == 0x00)
		{
			byte[] scratch_types_01 = new byte[4];
			await ReadExactAsync(scratch_types_01);

			long expectedCrc = scratch_types_01[0] & 0xffL;
			expectedCrc |= (scratch_types_01[1] & 0xffL) << 8;
			expectedCrc |= (scratch_types_01[2] & 0xffL) << 16;
			expectedCrc |= (scratch_types_01[3] & 0xffL) << 24;

			// The length counts the 4 checksum bytes, so anything shorter is malformed, and size -
			// 4 is the body length.
			if (size < scratch_types_01.Length)
			{
				throw new Xal("Snappy format error, invalid chunk length");
			}
			byte[] data = new byte[size - scratch_types_01.Length];
			await ReadExactAsync(data);

			// raw snappy decompress.
			XQh byteIn = new XQh(data);
			XsV iis = new XsV(byteIn);
			iis.Q();
			long varInt = iis.s();

			// A declared decompressed length above 65536 is rejected before allocating, after
			// masking it to its low 32 bits.
			if ((varInt & 0xffffffffL) > MAX_UNCOMPRESSED_DATA_SIZE)
			{
				throw new Xal("Snappy format error, invalid chunk length");
			}
			byte[] uncompressed = new byte[(int)(varInt & 0xffffffffL)];
			int bytesRead = await iis.Mn(uncompressed);

			Xfr crc32 = new Xfr();
			crc32.m(uncompressed, 0, bytesRead);
			long actualCrc = crc32.l();

			// The checksum is compared in masked form, as Snappy framing stores it, after v
			// rotates it and adds a constant.
			long maskedCrc = v(actualCrc);
			if (!(maskedCrc == expectedCrc))
			{
				throw new Xal("CRC failed.");
			}

			available.Y(uncompressed, 0, bytesRead);
			return;

		}
		if (type == 0x01)
		{
			byte[] crcAndData = new byte[4];
		  await ReadExactAsync(crcAndData);

		  long expectedCrc = crcAndData[0] & 0xffL;
			expectedCrc |= (crcAndData[1] & 0xffL) << 8;
			expectedCrc |= (crcAndData[2] & 0xffL) << 16;
			expectedCrc |= (crcAndData[3] & 0xffL) << 24;

			// read off the CRC and then the uncompressed payload (accounting for the CRC bytes).

			if (size < crcAndData.Length)
			{
				throw new Xal("Snappy format error, invalid chunk length");
			}
			byte[] uncompressed = new byte[size - crcAndData.Length];
		  await ReadExactAsync(uncompressed);

		  Xfr crc32 = new Xfr();
			crc32.m(uncompressed, 0, uncompressed.Length);
			long actualCrc = crc32.l();

			long maskedCrc = v(actualCrc);
			if (!(maskedCrc == expectedCrc))
			{
				throw new Xal("CRC failed.");
			}

			available.F(uncompressed);
			return;

		}
		// Types 0x80 to 0xfd are reserved skippable chunks and 0xfe is padding, all skipped; 0x02 to
		// 0x7f are reserved unskippable and must fail.
		if ((type >= 0x80 && type <= 0xfe))
		{
			stream.GB(size);
			return;
		}
		if ((type >= 0x02 && type <= 0x7f))
		{
			throw new Xal("Snappy format error, unskippable block");
		}
	}

	private void ReadNextFrame()
	{
		int type = stream.Mn();

	  byte[] tmp = new byte[3];
		ReadExact(tmp);

		int size = (tmp[0] & 0xff);
		size |= (tmp[1] & 0xff) << 8;
		size |= (tmp[2] & 0xff) << 16;

		if (type == 0xff)
		{
			stream.GB(size);
			return;
		}
		if (type == 0x00)
		{
			byte[] crcBytes = new byte[4];
			ReadExact(crcBytes);

			long expectedCrc = crcBytes[0] & 0xffL;
			expectedCrc |= (crcBytes[1] & 0xffL) << 8;
			expectedCrc |= (crcBytes[2] & 0xffL) << 16;
			expectedCrc |= (crcBytes[3] & 0xffL) << 24;

			if (size < crcBytes.Length)
			{
				throw new Xal("Snappy format error, invalid chunk length");
			}
			byte[] data = new byte[size - crcBytes.Length];
			ReadExact(data);

			// raw snappy decompress.
			XQh byteIn = new XQh(data);
			XsV iis = new XsV(byteIn);
			iis.Q();
			long varInt = iis.s();

			if ((varInt & 0xffffffffL) > MAX_UNCOMPRESSED_DATA_SIZE)
			{
				throw new Xal("Snappy format error, invalid chunk length");
			}
			byte[] uncompressed = new byte[(int)(varInt & 0xffffffffL)];
			int bytesRead = iis.MW(uncompressed);

			Xfr crc32 = new Xfr();
			crc32.m(uncompressed, 0, bytesRead);
			long maskedCrc = v(crc32.l());
			if (!(maskedCrc == expectedCrc))
			{
				throw new Xal("CRC failed.");
			}

			available.Y(uncompressed, 0, bytesRead);
			return;
		}
		if (type == 0x01)
		{
			byte[] crcBytes = new byte[4];
			ReadExact(crcBytes);

			long expectedCrc = crcBytes[0] & 0xffL;
			expectedCrc |= (crcBytes[1] & 0xffL) << 8;
			expectedCrc |= (crcBytes[2] & 0xffL) << 16;
			expectedCrc |= (crcBytes[3] & 0xffL) << 24;

			// read off the CRC and then the uncompressed payload (accounting for the CRC bytes).
			if (size < crcBytes.Length)
			{
				throw new Xal("Snappy format error, invalid chunk length");
			}
			byte[] uncompressed = new byte[size - crcBytes.Length];
			ReadExact(uncompressed);

			Xfr crc32 = new Xfr();
			crc32.m(uncompressed, 0, uncompressed.Length);
			long maskedCrc = v(crc32.l());
			if (!(maskedCrc == expectedCrc))
			{
				throw new Xal("CRC failed.");
			}

			available.F(uncompressed);
			return;
		}
		if ((type >= 0x80 && type <= 0xfe))
		{
			stream.GB(size);
			return;
		}
		if ((type >= 0x02 && type <= 0x7f))
		{
			throw new Xal("Snappy format error, unskippable block");
		}
	}

	/// <summary>
	/// The rotation works on the unsigned 32-bit value: y &gt;&gt; 15 keeps the high 17 bits, y
	/// &lt;&lt; 17 under the mask moves the low 15 bits up, and the final mask wraps the sum.
	/// </summary>
	public long v(long x)
	{
	   long RIPPLE_CONST = 0xa282ead8L;
	   long y = x & 0xffffffffL; // convert into unsigned
	   return (((y >> 15) | (y << 17) & 0xffffffffL) + RIPPLE_CONST) & 0xffffffffL;
	}

	private async Task ReadExactAsync(byte[] b)
	{
		int offset = 0;
		int len = b.Length;
		// Reading continues until b is full, since one read may return fewer bytes; a zero or
		// negative count means the stream ended mid-frame, and the method throws.
		while (len > 0)
		{
			int read = await stream.k(b, offset, len);
			if (read <= 0)
			{
				throw new Xal("stream end");
			}
			offset += read;
			len -= read;
		}
	}

	/// <summary>
	/// Blocking twin of ReadExactAsync, used by ReadNextFrame.
	/// </summary>
	private void ReadExact(byte[] b)
	{
	  int offset = 0;
	  int len = b.Length;
	  while (len > 0)
	  {
		int read = stream.D(b, offset, len);
		if (read <= 0)
		{
		  throw new Xal("stream end");
		}
		offset += read;
		len -= read;
	  }
	}
	}

}
