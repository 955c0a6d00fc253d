/*
 * Provides a read-only stream that inflates the content of a PKCS#7 compressed-data object as the
 * caller reads. The constructor sums the sizes of the compressed content parts into totalSize.
 * Read walks the parts in order and feeds up to 32 KB at a time to the zlib context, whose
 * callback OnOutput appends the inflated bytes to output; Read then copies buffered bytes to the
 * caller. A zero-byte read finalizes the decompressor and sets finished, which ReleaseResources
 * checks so that the context is finalized once.
 */
using System;
using System.IO;

namespace taltalin
{
	internal sealed class DecompressingStream : Stream, IDisposable
	{
		private Stream source;

		private SBPKCS7.TElPKCS7CompressedData compressedData;

		/// <summary>
		/// Index of the content part being read; together with partOffset it marks the next
		/// compressed byte to fetch.
		/// </summary>
		private int partIndex;

		/// <summary>
		/// Read offset inside the current part; it is reset to 0 when Read moves on to the next
		/// part.
		/// </summary>
		private long partOffset;

		private SBZlib.TZlibContext context;

		private long bytesRead;

		private long position;

		private byte[] output;

		private long totalSize;

		/// <summary>
		/// Reported Length: one byte beyond the known size while inflating, exact once finished.
		/// </summary>
		private long length;

		private bool finished;

		protected internal SBTypes.TSBProgressEvent Progress;
		
		private int TakeOutput(byte[] buffer, int offset, int count)
		{
			int taken = (int)SBUtils.__Global.Min(count, SBUtils.__Global.GetLength(this.output));
			SBBufferUtils.__Global.SBMove(this.output, 0, buffer, offset, taken);
			SBBufferUtils.__Global.SBMove(this.output, taken, this.output, 0, SBUtils.__Global.GetLength(this.output) - taken);
			SBUtils.__Global.SetLength(ref this.output, SBUtils.__Global.GetLength(this.output) - taken);
			return taken;
		}
		
		private void AppendOutput(byte[] buffer, int offset, int count)
		{
			int oldLength = SBUtils.__Global.GetLength(this.output);
			SBUtils.__Global.SetLength(ref this.output, oldLength + count);
			SBBufferUtils.__Global.SBMove(buffer, offset, this.output, oldLength, count);
		}
		
		/// <summary>
		/// Called by DecompressEx for each block of inflated data; the block is appended to output,
		/// where Read picks it up.
		/// </summary>
		private bool OnOutput(byte[] buffer, int count, object param)
		{
			this.AppendOutput(buffer, 0, count);
			return true;
		}
		
		/// <summary>
		/// data must stay usable while the stream is read, because its parts are read from it on
		/// demand.
		/// </summary>
		public DecompressingStream(SBPKCS7.TElPKCS7CompressedData data)
		{
			this.compressedData = data;
			this.partIndex = 0;
			this.source = null;
			this.bytesRead = 0L;
			this.partOffset = 0L;
			this.position = 0L;
			SBUtils.__Global.SetLength(ref this.output, 0);
			this.totalSize = 0L;
			for (int i = 0; i < data.CompressedContentPartCount; i++)
			{
				this.totalSize += data[i].Size;
			}
			this.length = 1L;
			this.finished = false;
			this.Progress = null;
			SBZlib.__Global.InitializeDecompressionEx(ref this.context, true);
		}
		
		/// <summary>
		/// Skips finalization when Read already finalized the context at the end of the input.
		/// </summary>
		public void ReleaseResources()
		{
			if (!this.finished)
			{
				SBZlib.__Global.FinalizeDecompressionEx(ref this.context);
			}
			SBUtils.__Global.ReleaseArray(ref this.output);
		}
		
		public new void Dispose()
		{
			this.ReleaseResources();
			base.Dispose();
		}
		
		public override bool CanRead => true;
		
		public override bool CanSeek => true;
		
		public override bool CanWrite => false;
		
		public override long Length => this.length;

		public override long Position 
		{
			get => this.position;
			set
			{
			}
		}
		
		public override void Flush()
		{
		}
		
		/// <summary>
		/// Answers only offset-0 queries from End or Current, without moving; every other request
		/// returns 0.
		/// </summary>
		public override long Seek(long offset, SeekOrigin origin)
		{
			long result;
			if (origin == SeekOrigin.End && offset == 0L)
			{
				result = this.length;
			}
			else if (origin == SeekOrigin.Current && offset == 0L)
			{
				result = this.position;
			}
			else
			{
				result = 0L;
			}
			return result;
		}
		
		public override void SetLength(long value)
		{
		}
		
		public override int Read(byte[] buffer, int offset, int count)
		{
			byte[] chunk = null;
			// Inside checked, an overflowing int cast or sum throws OverflowException instead of
			// wrapping.
			checked
			{
				SBUtils.__Global.SetLength(ref chunk, 32768);
				int total = 0;
				int read = this.TakeOutput(buffer, offset, count);
				offset += read;
				count -= read;
				position += read;
				total += read;
				int result;
				try
				{
					while (true)
					{
						if (count <= 0)
						{
							break;
						}
						bool cancel;
						if (!this.finished)
						{
							if (this.source != null)
							{
								read = this.source.Read(chunk, 0, (int)SBUtils.__Global.Min(SBUtils.__Global.GetLength(chunk), this.totalSize - this.bytesRead));
							}
							else
							{
								// Moves to the next part once the current one is consumed; past
								// the last part read becomes 0, which finalizes decompression.
								if (this.partOffset >= this.compressedData[this.partIndex].Size)
								{
									this.partIndex++;
									this.partOffset = 0L;
								}
								if (this.partIndex >= this.compressedData.CompressedContentPartCount)
								{
									read = 0;
								}
								else
								{
									// Each read is capped by the 32 KB chunk and by the compressed
									// bytes left of totalSize.
									read = this.compressedData[this.partIndex].Read(chunk, 0, (int)SBUtils.__Global.Min(SBUtils.__Global.GetLength(chunk), this.totalSize - this.bytesRead), this.partOffset);
									this.partOffset += read;
								}
							}
							this.bytesRead += read;
							cancel = false;
							if (read > 0)
							{
								SBZlib.__Global.DecompressEx(ref this.context, chunk, (uint)read, this.OnOutput, null);
							}
							else
							{
								SBZlib.__Global.FinalizeDecompressionEx(ref this.context);
								this.finished = true;
							}
							// Progress is reported after each chunk has been inflated, with counts
							// of compressed bytes across all parts.
							if (this.Progress != null)
							{
								this.Progress(this, this.totalSize, this.bytesRead, ref cancel);
							}
							if (cancel)
							{
								throw new Dnn(8213, "Cancelled by user");
							}
						}
						int available = SBUtils.__Global.GetLength(this.output);
						read = (int)SBUtils.__Global.Min(available, count);
						// Copies exactly read bytes, since TakeOutput also takes min(count,
						// buffered).
						this.TakeOutput(buffer, offset, count);
						offset += read;
						this.position += read;
						total += read;
						count -= read;
						if (!this.finished)
						{
							this.length = this.position + SBUtils.__Global.GetLength(this.output) + 1L;
						}
						else
						{
							this.length = this.position + SBUtils.__Global.GetLength(this.output);
						}
						if (this.finished && SBUtils.__Global.GetLength(this.output) == 0)
						{
							break;
						}
					}
					result = total;
				}
				finally
				{
					SBUtils.__Global.ReleaseArray(ref chunk);
				}
				return result;
			}
		}
		
		public override void Write(byte[] buffer, int offset, int count)
		{
		}

		/// <summary>
		/// Chains handler onto Progress; any handler setting cancel aborts Read with Dnn.
		/// </summary>
		public void AddProgressHandler(SBTypes.TSBProgressEvent handler)
		{
			this.Progress = Delegate.Combine(this.Progress, handler) as SBTypes.TSBProgressEvent;
		}
	}
}
