/*
 * Collects written bytes in a 64 KB buffer and hands each full or flushed block to a ddl codec.
 * The codec's output comes back through eS and is written to the wrapped stream. Pm flushes both
 * the codec input and the wrapped stream, and KG does that and then closes it.
 */
using System;

namespace ixdezo {
	internal sealed class Jrw : dCh, dod {
	    private dCh output = null;
		private Byte[] buffer = new byte[65536];
		private ddl codec = null;
		private int count = 0;
		
		public Jrw(dCh stream, int mode) {
		    output = stream;
			codec = new ddl(this, new object());
			codec.l(mode);
		}
		
		public override void bN(int value) {
		    if (count >= buffer.Length)
		        FlushBuffer();
			buffer[count++] = (byte) value;	
		}
		
		public override void bN(byte[] data) {
			fX(data, 0, data.Length);
		}
		
		public override void fX(byte[] data, int offset, int length) {
			int written = 0;
			while (written < length) {
			 	if (count >= buffer.Length)
					FlushBuffer();
				int chunk = Math.Min(buffer.Length - count, length - written);
				dqG.p(data, offset, buffer, count, chunk);
				count += chunk;
				offset += chunk;
				written += chunk;
			}
		}
		
		private void FlushBuffer() {
			// Passes a copy of the used part of the buffer, then tells the codec to process it.
			// This runs even when count is zero.
			codec.B(dqp.l(buffer, 0, count));
			codec.l();
			count = 0;
		}

		public override void Pm() {
			FlushBuffer();
			output.Pm();
		}
		
		public override void KG() {
			// The wrapped stream is closed even when flushing fails.
			try {
				Pm();
			} finally {
				output.KG();
			}
		}
		
		public void em(byte[] data){

        }

		public void eS(byte[] data){
			output.fX(data, 0, data.Length);
        }

		public void mW(int code, string message) {

		}
	}
}
