/*
 * Reads from input and writes a copy of every byte read to output: one byte through BZ for NJ, and
 * the filled part of the buffer through T for m. NG closes input when closeInput is true or input
 * is a LoggingStream, then calls Ns and NG on output.
 */
using System;

namespace braranex {

    internal sealed class TeeStream : fs {
        private fs output = null;
        private fs input = null;
        private bool closeInput = true;

		public TeeStream(fs input, fs output, bool closeInput)
		{
			this.input = input;
			this.output = output;
			this.closeInput = closeInput;
		}

		public override int Nl()
		{
			return input.Nl();
		}

		public override int NJ()
		{
			int value = input.NJ();
			if (!(value == -1))
			{
				output.BZ(value);
			}
			return value;
		}

		public override int m(byte[] buffer, int offset, int count)
		{
			count = input.m(buffer, offset, count);
			// Only a positive count is copied, so end of stream writes nothing.
			if (count > 0)
			{
				output.T(buffer, offset, count);
			}
			return count;
		}

		public override void  NG()
		{
			System.IO.IOException error;
			if (!(closeInput ? false : !(input is LoggingStream)))
			{
				try
				{
					input.NG();
				}
				catch (System.IO.IOException ex)
				{
					error = ex;
				}
			}
			try
			{
				// Each close step catches its own IOException so the later steps still run; an
				// ObjectDisposedException from Ns is ignored.
				output.Ns();
			}
			catch (System.IO.IOException ex)
			{
				error = ex;
			}
			catch (System.ObjectDisposedException)
			{
			}
			try
			{
				output.NG();
			}
			catch (System.IO.IOException ex)
			{
				error = ex;
			}
		}
    }
}
