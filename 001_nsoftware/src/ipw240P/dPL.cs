/*
 * Writes through one of two writers chosen by writerMode: 0 builds dkJ, the only one that gets the
 * length, and any other value builds dPc. The constructor makes each writer's first call at once;
 * k() then forwards buffers and b() ends the output.
 */
namespace ipw240P
{
	using System;
	
	internal sealed class dPL
	{
		private int mode = 0;
		private dkJ snappyWriter = null;
		private dPc alternateWriter = null;
		public dPL(dSy target, dWJ options, long length, int writerMode)
		{
			mode=writerMode;
			if(writerMode == 0)
			{
				snappyWriter = new dkJ(target, options, length);
				snappyWriter.V();
			}
			else
			{
				alternateWriter=new dPc(target, options);
				alternateWriter.g();
			}
		}
	
		public async System.Threading.Tasks.Task k(byte[] buffer, int offset, int count)
		{
			if(mode == 0)
			{
				await snappyWriter.s(buffer, offset, count);
			}
			else
			{
				await alternateWriter.h(buffer, offset, count);
			}
		}

		public async System.Threading.Tasks.Task b()
		{
			if(mode == 0)
			{
				snappyWriter.w();
			}
			else
			{
				await alternateWriter.m();
			}
		}
	}
}
