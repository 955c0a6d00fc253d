/*
 * Reads from a wrapped stream and returns what a ddl codec produces from those bytes. The codec
 * hands its output back through em, which appends to a buffer; LG, bX and Kq read from that buffer
 * and refill it when it is empty. End of input reaches the codec once, after which reads return
 * -1.
 */
using System;

namespace ixdezo {
	internal sealed class Jra : dCh, dod {
		private dCh input = null;
		/// <summary>
		/// Starts with space for five 64 KB chunks; grows when the codec produces more from one input chunk.
		/// </summary>
		private Byte[] buffer = new byte[65536 * 5];
		private ddl codec = null;
		private int length = 0, position = 0;
		private byte[] single = new byte[1];
		private bool finished = false;

		public Jra(dCh stream, int mode){
			input = stream;
			codec = new ddl(this, new object());
			codec.l(mode);
		}
		
		public override int LG(byte[] data, int offset, int count) {
			if (Available() == 0) {
				Fill();
				if (Available() == 0)
					return -1;
			}
			if (count <= Available()) {
				dqG.p(buffer, position, data, offset, count);
				position += count;
				return count;
			}
			int available = Available();
			dqG.p(buffer, position, data, offset, available);
			position += available;
			return available;
		}

		public override int bX(byte[] data) {
			return LG(data, 0, data.Length);
		}

		public override int Kq() {
			int read = LG(single, 0, 1);
			if (read < 0)
				return read;
			else
				return single[0] & 0xFF;
		}
			
		private int Available() {
			return (length - position);
		}
		
		public override void KG() {
			input.KG();		
		}

		private void Fill() {
			byte[] chunk = new byte[65536];		
			length = position = 0;
			// Only em raises length, so this loop keeps feeding 64 KB input chunks until the codec
			// produces output or the input ends.
			while(Available() == 0) {
				int read = input.bX(chunk);
				if (read > 0) {
                    codec.B(dqp.l(chunk, 0, read));
                    codec.t(false);
				}
				else {
					// End of input is signalled to the codec only once; later calls leave the
					// buffer empty, so LG returns -1.
					if (finished)
						return;
					codec.B(null);
					codec.t(true);
					finished = true;
					return;
				}
			}
		}
		
		public void em(byte[] data) {
			if (length + data.Length > buffer.Length)
				Array.Resize(ref buffer, Math.Max(buffer.Length * 2, length + data.Length));
			dqG.p(data, 0, buffer, length, data.Length);
            length += data.Length;
		}
		
		public void eS(byte[] data){

        }

		public void mW(int code, string message) {

        }
    }
}
