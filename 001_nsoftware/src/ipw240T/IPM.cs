using System;
using System.Runtime.ExceptionServices;

namespace ipw240T
{
	/// <exclude/>
	internal sealed class IPM
	{
		private IoY fs = null;
		private IMo level = null;
		private IPo b64 = null;
		private IEX buffer = new IEX();

		public static byte[] I = new byte[]{(byte)0xff,0x06,0x00,0x00,0x73,0x4e,0x61,0x50,0x70,0x59};

		public IPM(IoY stream, IMo compressionLevel)
		{
			fs = stream;
			level = compressionLevel;
		}

		public void o()
		{
			fs.f(I, 0, I.Length);
		}

		public async System.Threading.Tasks.Task V()
		{
			await fs.sZ(I, 0, I.Length);
		}

		public async System.Threading.Tasks.Task w(byte[] b, int off, int len)
		{
			buffer.N(b, off, len);
			if (buffer.A() >= 65536)
			{
				await compress();
			}
		}

		private async System.Threading.Tasks.Task compress()
		{
			byte[] tmp = null;
			if (buffer.A() > 65536)
			{
				// At most 65536 bytes go into one frame, and anything beyond stays in buffer for
				// the next frame.
				tmp = buffer.o(0, 65536);
			}
			else
			{
				tmp = buffer.N();
			}

			Iob output = new Iob();
			b64 = new IPo(output, level, tmp.Length);
			b64.d();
			await b64.h(tmp, 0, tmp.Length);
			byte[] compressed = output.g();

			// header
			fs.sv(0x00);
			// The length covers the 4 CRC bytes plus the data, stored as 3 little-endian bytes.
			// For example, 1000 compressed bytes give 1004, written as 0xEC, 0x03, 0x00.
			int size = 4 + compressed.Length;
			fs.sv(size & 0xff);
			fs.sv((size >> 8) & 0xff);
			fs.sv((size >> 16) & 0xff);

			// crc
			long crc = b64.T();
			fs.sv((int)((crc) & 0xFF));
			fs.sv((int)((crc >> 8) & 0xFF));
			fs.sv((int)((crc >> 16) & 0xFF));
			fs.sv((int)((crc >> 24) & 0xFF));

			// data
			fs.sv(compressed);
			// The consumed bytes are dropped only after the frame is written, so bytes past 65536
			// remain for the next frame.
			buffer.V(0, tmp.Length);
		}

		public async System.Threading.Tasks.Task N()
		{
			do
			{
				await compress();
			} while (buffer.A() > 0);
			fs.se();
		}
	}
}
