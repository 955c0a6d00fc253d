/*
 * Reads archive entries through wrapping input streams and opens an existing file so that entries
 * can be written into it. IKb decrypts a byte-wise keystream cipher and checks a 12-byte header
 * before any data is returned. IKv passes bytes through unchanged and can keep a checksum, which
 * se compares with an expected value. IKF exposes a bounded window of an IKI file and seeks to its
 * own position before every read. IKN opens an existing file read-write, hands its stream to an
 * IKP writer, and forwards the writing calls to that writer.
 */
using System;
using System.IO;
using System.Threading.Tasks;

namespace ipw240T
{
	internal sealed class IKb : IoY
	{
		internal IoY o;

		internal IKX d;

		internal long mdn;

		internal long k;

		/// <summary>
		/// Consumes the 12 header bytes inside the constructor, so the wrapped stream must sit at
		/// the header, and later reads return only plaintext.
		/// </summary>
		public IKb(IoY input, byte[] key, long crc, long modTime)
		{
			this.o = input;
			this.d = new IKX(key);
			this.mdn = crc;
			this.k = modTime;
			this.CheckEncryptionHeader();
		}

		private void CheckEncryptionHeader()
		{
			// Each header byte is decrypted and fed back into the key state, but only the last one
			// is checked. It is accepted if it equals either the top byte of crc or bits 8 to 15
			// of modTime.
			for (int index = 0; index < 12; ++index)
			{
				int value = this.o.sv();
				if (index == 11)
				{
					byte check = (byte)(value ^ this.d.o());
					byte crcByte = (byte)(this.mdn >> 24);
					byte timeByte = (byte)(this.k >> 8);
					if (check != crcByte && check != timeByte)
					{
						throw new IKZ(105, "The password supplied is incorrect.");
					}
				}
				this.d.E((byte)(value ^ this.d.o()));
			}
		}

		public override int sv()
		{
			int value = this.o.sv();
			int result;
			if (value == -1)
			{
				result = -1;
			}
			else
			{
				// Decrypts with the current keystream byte, then updates the key state with the
				// plaintext, so bytes must be read strictly in order.
				int plain = (value & 255) ^ this.d.o();
				this.d.E((byte)plain);
				result = plain & 255;
			}
			return result;
		}

		public override int O(byte[] buffer, int offset, int count)
		{
			int result = this.o.O(buffer, offset, count);
			// Only the bytes actually read are decrypted. A result of 0 or -1 runs the loop zero
			// times and leaves the key state unchanged.
			for (int index = offset; index < offset + result; ++index)
			{
				buffer[index] = (byte)((buffer[index] & 255) ^ this.d.o());
				this.d.E(buffer[index]);
			}
			return result;
		}

		public override async Task<int> G(byte[] buffer, int offset, int count, System.Threading.CancellationToken token)
		{
			int num = await o.G(buffer, offset, count, token);
			int read = num;
			int i = offset;
			while (i < offset + read)
			{
				buffer[i] = (byte)((buffer[i] & 255) ^ d.o());
				d.E(buffer[i]);
				i++;
			}
			return read;
		}
	}

	internal sealed class IKv : IoY
	{
		internal IoY o;

		internal IIX I;

		internal int n;

		public IKv(IoY input, int crc, bool checkCrc)
		{
			this.o = input;
			if (checkCrc)
			{
				this.I = new IIX();
				this.n = crc;
			}
		}

		public override int sB()
		{
			throw new IOException("Method not supported");
		}

		public override int sv()
		{
			throw new IOException("Method not supported");
		}

		public override long sB(long n)
		{
			return this.o.sB(n);
		}

		public override int O(byte[] buffer, int offset, int count)
		{
			int result = this.o.O(buffer, offset, count);
			if (this.I != null)
			{
				this.I.tG(buffer, offset, result);
			}
			return result;
		}

		public override async Task<int> G(byte[] buffer, int offset, int count, System.Threading.CancellationToken token)
		{

			int num = await o.G(buffer, offset, count, token);
			int read = num;
			if (I != null)
			{
				this.I.tG(buffer, offset, read);
			}
			return read;
		}

		public override void se()
		{
			this.o.se();
			// The expected value is masked to its low 32 bits so that it compares as an unsigned
			// number; for example, -1 becomes 4294967295.
			if (this.I != null && ((long)this.n & 4294967295L) != this.I.BB())
			{
				throw new IKZ(127, "The CRC checksum is incorrect.");
			}
		}
	}

	internal sealed class IKF : IoY
	{
		internal IKI F;

		internal long N;

		internal long h;

		/// <summary>
		/// N is the absolute file position of the next byte and h is the exclusive end. For
		/// example, startpos 100 and size 50 give the window 100 to 149.
		/// </summary>
		public IKF(IKI file, long startpos, long size)
		{
			this.F = file;
			this.N = startpos;
			this.h = startpos + size;
		}

		public override int sB()
		{
			return (int)(this.h - this.N);
		}

		public override int sv()
		{
			int result;
			if (this.N == this.h)
			{
				result = -1;
			}
			else
			{
				// Seeks to N before every read, so the result does not depend on where the file
				// was last left.
				this.F.V(this.N++);
				result = this.F.K() & 255;
			}
			return result;
		}

		public override int O(byte[] buffer, int offset, int count)
		{
			// Clamps the request to what remains: with N 140 and h 150, a request for 20 reads at
			// most 10. The method returns -1 only when nothing remains and count is positive.
			if (count > this.h - this.N)
			{
				count = (int)(this.h - this.N);
				if (count == 0)
				{
					int result = -1;
					return result;
				}
			}
			this.F.V(this.N);
			int num = this.F.o(buffer, offset, count);
			if (num > 0)
			{
				this.N += num;
			}
			return num;
		}

		public override async Task<int> G(byte[] buffer, int offset, int count, System.Threading.CancellationToken token)
		{
			if (count > h - N)
			{
				count = (int)(h - N);
				if (count == 0)
				{
					return -1;
				}
			}
			F.V(N);
			int num = await F.V(buffer, offset, count);
			int read = num;
			if (read > 0)
			{
				N += read;
			}
			return read;
		}

		/// <summary>
		/// A negative skip does nothing. A larger skip stops at the window end and returns the
		/// distance actually moved, without touching the file.
		/// </summary>
		public override long sB(long n)
		{
			long result;
			if (n < 0L)
			{
				result = 0L;
			}
			else
			{
				if (n > this.h - this.N)
				{
					n = this.h - this.N;
				}
				this.N += n;
				result = n;
			}
			return result;
		}
	}

	internal sealed class IKN : IKY, IKH
	{
		internal IKP R;

		internal Ios mdu = null;

		/// <summary>
		/// The file must already exist. It is opened read-write, and its stream is given to IKP
		/// before N() runs and before the mbn and c settings are passed on.
		/// </summary>
		public IKN(string fileName, IMb context, string option, IMM owner) : base(owner)
		{
			this.K = fileName;
			this.mbq = option;
			IEs file = new IEs(fileName);
			if (!file.b())
			{
				throw new IOException("File " + fileName + " does not exist or has been deleted.");
			}
			this.I = new IKI(fileName, "rw");
			try
			{
				this.mdu = this.I.V();
				this.R = new IKP(this.mdu, context, option);
				this.N();
				this.R.cD(this.mbn);
				this.R.y(this.c);
			}
			catch (IKZ ex)
			{
				try
				{
					this.I.A();
				}
				catch (Exception)
				{
				}
				throw ex;
			}
		}

		public void cD(bool value)
		{
			this.R.cD(value);
		}

		public void cY(bool value)
		{
			this.R.cY(value);
		}

		public override void se()
		{
			base.se();
			this.R.se();
		}

		public void cj(IKR entry)
		{
			// A nonzero mbp is a pending start position. The file, its stream and R are all moved
			// there and R.U() runs before the entry is added. mbp is then cleared, so the move
			// happens only once.
			if (this.mbp != 0L)
			{
				this.I.V(this.mbp);
				this.mdu.J(this.mbp);
				this.R.cL(this.mbp);
				this.R.U();
				this.mbp = 0L;
			}
			this.R.cj(entry);
		}

		/// <summary>
		/// Applies the same pending-position step as cj, then adds the entry asynchronously.
		/// </summary>
		public async Task cG(IKR entry)
		{
			if (this.mbp != 0L)
			{
				this.I.V(this.mbp);
				this.mdu.J(this.mbp);
				this.R.cL(this.mbp);
				this.R.U();
				this.mbp = 0L;
			}
			await R.cG(entry);
		}

		public async Task F()
		{
			await R.m();
		}

		/// <summary>
		/// This and the following members pass their calls straight through to R.
		/// </summary>
		public void f(byte[] data, int offset, int count)
		{
			this.R.f(data, offset, count);
		}

		public async Task sZ(byte[] data, int offset, int count){
			await R.sZ(data, offset, count);
		}

		public void sv(int value)
		{
			this.R.sv(value);
		}

		public void cH(int value)
		{
			this.R.cH(value);
		}

		public void ec()
		{
			this.R.ec();
		}

		public async Task eD(){
			await R.eD();
		}

		public void eY()
		{
			this.R.eY();
		}

		public async Task ej(){
			await R.ej();
		}

		public void cu(string value)
		{
			this.R.cu(value);
		}

		public void cL(long position)
		{
			this.R.cL(position);
		}
	}
}
