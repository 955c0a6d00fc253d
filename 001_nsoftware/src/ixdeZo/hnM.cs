/*
 * Routes every read to one decoder, chosen once from the compression type: 0 builds hnB and any
 * other value builds hnG, both over the same stream. M reads the chosen decoder's header, and p
 * reports hnB.s() or inner.Ch().
 */
using System;
using System.Threading;
using System.Threading.Tasks;

namespace ixdezo
{
	internal sealed class hnM: hap
	{
		private hap inner = null;
		private int compressionType = 0;
		private hnB defaultStream = null;
		private hnG snappyStream = null;
		private bool closeInner = false;
		
		public hnM(hap _stream, int _compressionType): base()
		{
			inner = _stream;
			compressionType = _compressionType;
			// Only one decoder is created and the other field stays null, so every method branches
			// on compressionType the same way.
			if (_compressionType == 0)
				defaultStream = new hnB(_stream);
			else
				snappyStream = new hnG(_stream);
		}
		
		public override int CW()
		{
			if (compressionType == 0)
				return defaultStream.CW();
			return snappyStream.CW();
		}

		public override int i(byte[] _array, int _offset, int _length)
		{
			if (compressionType == 0)
			    return defaultStream.i(_array, _offset, _length);
			return snappyStream.i(_array, _offset, _length);
		}
		
		public override async Task<int> b(byte[] _array, int _offset, int _length, CancellationToken _param4)
		{
			if (compressionType == 0)
				return await defaultStream.b(_array, _offset, _length, _param4);
			return await snappyStream.b(_array, _offset, _length, _param4);
		}
		
		public async Task M()
		{
			if (compressionType == 0)
				defaultStream.w();
			else
				await snappyStream.A();
		}
		
		public long p()
		{
			if (compressionType == 0)
				return defaultStream.s();
			else
				return inner.Ch();
		}
		
		public void M(bool _param1)
		{
			closeInner = _param1;
			if (compressionType == 0)
				defaultStream.c(_param1);
			else
				snappyStream.l(_param1);
		}
		
		public override void Cm()
		{
			// Closes inner directly rather than through the decoder's Cm, and does so only after
			// M(true).
			if (closeInner)
			{
				try
				{
					inner.Cm();
				}
				catch (System.IO.IOException e)	
				{
					 throw new hua(e);
				}
			}
		}
	}
}
