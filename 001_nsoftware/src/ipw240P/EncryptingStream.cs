/*
 * Buffers written bytes and encrypts them with an ICryptoTransform before passing the result to an
 * inner DataStream. The write overloads copy data into a fixed buffer. When the buffer is already
 * full as the next write starts, flushBuffer(false) runs TransformBlock over it. flush, flushAsync
 * and close call the final-flush variant, which runs TransformFinalBlock on whatever is buffered,
 * and then flush the inner stream. Encryption failures surface as IPWorksException code 2801.
 */
using System;
using System.Security.Cryptography;
using System.Threading;
using System.Threading.Tasks;

#pragma warning disable IDE0075 // simplify conditional
namespace ipw240p {
	// Output stream that collects data in a buffer and encrypts it with a
	// crypto transform before passing it on to the inner stream.
	internal sealed class EncryptingStream : DataStream {
		private DataStream inner = null;
		private ICryptoTransform transform = null;
		private byte[] buffer = null;
		private int count = 0;

		public EncryptingStream(DataStream stream, ICryptoTransform cryptoTransform) {
			inner = stream;
			transform = cryptoTransform;
			// Sized at 10000 times the input block size that CryptoUtils reports; a size of 16
			// gives a 160000-byte buffer.
			buffer = new byte[CryptoUtils.inputBlockSize(cryptoTransform) * 10000];
		}

		public override void flush() {
			this.flushBuffer(true);
			inner.flush();
		}

		public override async Task flushAsync(CancellationToken cancellationToken) {
			await this.flushBufferAsync(true);
			await inner.flushAsync(cancellationToken);
		}

		public override void write(int value) {
			// A full buffer is only flushed when another byte arrives, so the last full buffer
			// stays available for TransformFinalBlock at the final flush.
			if (!(count < buffer.Length)) {
				this.flushBuffer(false);
			}
			buffer[count++] = (byte)value;
		}

		public override void write(byte[] data) {
			this.write(data, 0, data.Length);
		}

		public override void write(byte[] data, int offset, int length) {
			int written = 0;
			while (written < length) {
				if (!(count < buffer.Length)) {
					this.flushBuffer(false);
				}
				// Copies only what fits. With 100 bytes free and 250 to write, 100 go in, and the
				// rest goes in after the next non-final flush.
				int chunk = Math.Min(length - written, buffer.Length - count);
				Array.Copy(data, offset + written, buffer, count, chunk);
				written += chunk;
				count += chunk;
			}
		}

		public override async Task writeAsync(byte[] data, int offset, int length, CancellationToken cancellationToken) {
			int written = 0;
			while (written < length) {
				if (!(count < buffer.Length)) {
					await this.flushBufferAsync(false);
				}
				int chunk = Math.Min(length - written, buffer.Length - count);
				Array.Copy(data, offset + written, buffer, count, chunk);
				written += chunk;
				count += chunk;
			}
		}

		// Encrypts the buffered data.  A full buffer is passed through as a
		// block unless isFinal is set; otherwise the final block is written.
		public void flushBuffer(bool isFinal) {
			if (count == 0) {
				return;
			}
			try {
				// Only a completely full buffer outside a final flush goes through TransformBlock.
				// A partial buffer, or any final flush, goes through TransformFinalBlock.
				if (count == buffer.Length && !isFinal) {
					byte[] output = new byte[CryptoUtils.outputBlockSize(transform) * 10000];
					int outputLength = transform.TransformBlock(buffer, 0, count, output, 0);
					inner.write(output, 0, outputLength);
				} else {
					inner.write(transform.TransformFinalBlock(buffer, 0, count));
				}
			} catch (Exception ex) {
				throw new IPWorksException(2801, "Error Encrypting data: " + IPWorksException.getMessage(ex));
			}
			// The count is cleared only after the inner write succeeds, so the buffered bytes
			// remain if encryption throws.
			count = 0;
		}

		public async Task flushBufferAsync(bool isFinal) {
			if (count == 0) {
				return;
			}
			try {
				if (count == buffer.Length && !isFinal) {
					byte[] output = new byte[CryptoUtils.outputBlockSize(transform) * 10000];
					int outputLength = transform.TransformBlock(buffer, 0, count, output, 0);
					await inner.writeAsync(output, 0, outputLength);
				} else {
					inner.write(transform.TransformFinalBlock(buffer, 0, count));
				}
			} catch (Exception ex) {
				throw new IPWorksException(2801, "Error Encrypting data: " + IPWorksException.getMessage(ex));
			}
			count = 0;
		}

		public override void close() {
			flush();
			inner.close();
		}
	}
}
#pragma warning restore IDE0075 // simplify conditional
