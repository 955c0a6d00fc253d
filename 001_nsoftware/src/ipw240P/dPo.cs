/*
 * Bit reader over a 64 KB buffer for the LZW decoder in dPN. f holds the bytes, t counts the valid
 * bytes and h is the bit read position, with codes read least significant bit first.
 */
using System;

namespace ipw240P {
internal sealed class dPo
{
	public dPo()
	{
	}
	public void s()
	{
		// Drops fully read bytes from the front and keeps the bit offset within the first byte.
		int consumed = this.h / 8;
		this.t -= consumed;
		Array.Copy(this.f, consumed, this.f, 0, this.t);
		this.h %= 8;
	}

	public bool b(int width)
	{
		// By precedence this is (t - t % width) << 3, the bits in whole groups of eight codes.
		// Example: t 100 and width 9 give 792.
		int limit = this.t - this.t % width << 3;
		return this.h >= limit;
	}

	public int J(dSy source)
	{
		this.s();
		int count = source.a(this.f, this.t, this.f.Length - this.t - 1);
		if (count <= 0)
		{
			return count;
		}
		this.t += count;
		return count;
	}

	public async System.Threading.Tasks.Task<int> w(dSy source)
	{
		this.s();
		int count = await source.BB(this.f, this.t, this.f.Length - this.t - 1);
		int result;
		if (count <= 0)
		{
			result = count;
		}
		else
		{
			this.t += count;
			result = count;
		}
		return result;
	}

	public int R()
	{
		int bytesLeft = this.t - this.h / 8;
		return bytesLeft * 8 - this.h % 8;
	}

	public int V(int width)
	{
		int index = this.h / 8;
		// Three bytes cover a code of up to 16 bits plus an offset of up to 7.
		int result = ((this.f[index] & 255) | ((this.f[index + 1] & 255) << 8) | ((this.f[index + 2] & 255) << 16)) >> this.h % 8 & ~(-1 << width);
		this.h += width;
		return result;
	}

	public void X(int width)
	{
		int groupBits = width * 8;
		// Rounds h up to a multiple of width*8 bits. Example: h 10 with width 9 gives 72, and h 0
		// stays 0.
		this.h = this.h - 1 + groupBits - (this.h - 1 + groupBits) % groupBits;
	}

	internal byte[] f = new byte[65536];

	internal int h = 0;

	internal int t = 0;
}
}
