/*
 * Encrypts everything written to it before passing it to a wrapped stream. Bytes collect in a
 * buffer, each full buffer goes through TransformBlock, and Pm, called directly or from KG, pushes
 * the remainder through TransformFinalBlock. Until Pm runs, the buffered tail is neither encrypted
 * nor written.
 */
using System.Security.Cryptography;
using System;

namespace ixdezo {
	// Client Cipher
	internal sealed class JrB : dCh {
		private dCh output = null;
		private ICryptoTransform transform = null; // cipher
		private Byte[] buffer = null; // enc buffer
		private int count = 0;
		
		public JrB(dCh stream, ICryptoTransform cipher) {
			output = stream;
			transform = cipher;
			// The buffer holds 10000 times the size hfC.D reports for the cipher, so mid-stream
			// flushes always carry that fixed length.
			buffer = new byte[hfC.D(cipher) * 10000];
		}
		
		public override void Pm() {
			M(true);
			output.Pm();
		}
		
		public override void bN(int value) {
			if (count >= buffer.Length)
				M(false);
			buffer[count++] = (byte) value;
		}
		
		public override void bN(byte[] data) {
			fX(data, 0, data.Length);
		}
		
		public override void fX(byte[] data, int offset, int length) {     
			int written = 0;
		   	while (written < length) {
				if (count >= buffer.Length)
					M(false);
				int chunk = Math.Min(length - written, buffer.Length - count);
				dqG.p(data, offset + written, buffer, count, chunk);
				written += chunk;
				count += chunk;
			}		
		}

		public void M(bool final) {
			if (count == 0)
				return;
			try {
				// A full buffer mid-stream uses TransformBlock so later blocks can follow. Any
				// other case, including a full buffer at the end, is finished with
				// TransformFinalBlock.
				if (count == buffer.Length && !final) {
					byte[] encrypted = new byte[hfC.B(transform) * 10000];
					int encryptedLength = transform.TransformBlock(buffer, 0, this.count, encrypted, 0);
					output.fX(encrypted, 0, encryptedLength);			
				}
				else
					output.bN(transform.TransformFinalBlock(buffer, 0, this.count));
			} catch (Exception ex) {
				throw new dqJ(2801, "Error Encrypting data: " + dqJ.l(ex));
			}

			// The count is reset only after a successful transform, so after an error the buffered
			// bytes are still counted.
			count = 0;
		}
		
		public override void KG() {
			Pm();
			output.KG();
		}

	}
}
