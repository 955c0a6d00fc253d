/*
 * Two stream adapters route bytes through a KJt pipe, and each passes itself to the pipe as its
 * callback object. Jlr reads 64 KB chunks from its source and feeds them to the pipe. It then
 * serves reads from whatever the pipe hands back through Pt into its data buffer. JlW gathers
 * writes in a 64 KB buffer and pushes each full or flushed buffer into the pipe, writing whatever
 * comes back through Pd to its output stream.
 */
using System;

namespace zalveZo {
	internal sealed class Jlr : KdK, KKd {
		private KdK source = null;
		private byte[] data = new byte[327680];

		private KJt pipe = null;
		private int count = 0;
		private int position = 0;
		private byte[] single = new byte[1];
		private bool endSent = false;

		public Jlr(KdK streamIn, int timeout) {
			source = streamIn;
			pipe = new KJt(this, new object());
			pipe.H(timeout);
		} 

		/// <summary>
		/// Copies the smaller of count and the number of buffered bytes; -1 means Fill got nothing
		/// before the source ended.
		/// </summary>
		public override int qG(byte[] buffer, int offset, int count) {
			if (Available() == 0) {
				Fill();
				if (Available() == 0) return -1;
			}

			if (count <= Available()) {
				KQE.s(data, position, buffer, offset, count);
				position += count;
				return count;
			}
			else {
				int r = Available();
				KQE.s(data, position, buffer, offset, r);
				position += r;
				return r;
			}
		}

		public override int Nm(byte[] buffer) {
			return qG(buffer, 0, buffer.Length);
		}

		public override int LC() {
			int rv = qG(single, 0, 1);
			if (rv < 0) return rv;
			else return single[0] & 0xff;
		} 

		private int Available() {
			return count - position;
		}

		public override void LA() {
			source.LA();
		}

		/// <summary>
		/// Restarts the buffer at zero, then keeps feeding source chunks until Pt adds bytes; at
		/// source end it signals the pipe only once, guarded by endSent.
		/// </summary>
		private void Fill() {
			byte[] buffer2 = new byte[65536];
			count = position = 0;
			while (Available() == 0) {
				int count2 = source.Nm(buffer2);

				if (count2 > 0) {
					pipe.e(KQJ.o(buffer2, 0, count2));
					pipe.K(false);
				}
				else {
					if (endSent) return;
					pipe.e(null);
					pipe.K(true);
					endSent = true;
					return;
				}
			}
		}

		public void Pt(byte[] ret) {
			// Pt writes after the bytes already buffered, at count, so decoded output must fit in
			// data's 327680 bytes.
			KQE.s(ret, 0, data, count, ret.Length);
			count += ret.Length;
		}
		public void Pd(byte[] ret) {
			// do nothing
		}
		public void dt(int err, string desc) {
			// do nothing
		}
	}

	internal sealed class JlW : KdK, KKd {
		private KdK output = null;
		private byte[] buffer = new byte[65536];
		private KJt pipe = null;
		private int length = 0;

		public JlW(KdK streamOut, int timeout) {
			output = streamOut;
			pipe = new KJt(this, new object());
			pipe.H(timeout);			
		}

		public override void NO(int b) {
			if (length >= buffer.Length) Flush();
			buffer[length++] = (byte)b;
		}

		public override void NO(byte[] b) {
			vI(b, 0, b.Length);
		}

		/// <summary>
		/// Copies in pieces that fit the free space, flushing when the buffer is full: 70000 bytes
		/// into an empty buffer go as 65536, a flush, then 4464.
		/// </summary>
		public override void vI(byte[] b, int off, int len) {
			int i = 0;
			while (i < len) {
				if (length >= buffer.Length) Flush();
				int r = Math.Min(buffer.Length - length, len - i);
				KQE.s(b, off, buffer, length, r);
				length += r;
				off += r;
				i += r;
			}
		}

		private void Flush() {
			pipe.e(KQJ.o(buffer, 0, length));
			pipe.s();
			length = 0;
		}

		public override void ht() {
			Flush();
			output.ht();
		}

		public override void LA() {
			// Flush failures are ignored so that output is still closed.
			try {
				ht();
			} catch (Exception) { }
			output.LA();
		}
		public void Pt(byte[] ret) {
			// do nothing
		}
		public void Pd(byte[] ret) {
			try {
				output.vI(ret, 0, ret.Length);
			}
			catch (Exception) { }
		}
		public void dt(int err, string desc) {
			// do nothing
		}
	}
}
