/*
 * Adapts a DataWriter to System.IO.Stream so that code expecting a Stream can write through it.
 * Write, WriteByte, Flush and Close forward to the writer's WriteBytes, WriteByteValue,
 * FlushOutput and Finish. Reading, seeking, Length, Position and SetLength all throw
 * NotSupportedException, matching CanRead and CanSeek returning false.
 */
using nsoftware.core.j2cs;

using nsoftware.core;


namespace nsoftware.core.j2cs
{
	class WriterStream:System.IO.Stream
	{
		/// <summary>
		/// Every write, flush and close is passed straight to this writer, and the stream keeps no
		/// buffer of its own.
		/// </summary>
		internal DataWriter writer;

		internal WriterStream(DataWriter target)
		{
			writer = target;
		}

		public override bool CanRead
		{
			get
			{
				bool b = false;
				return b;
			}
		}

		public override bool CanSeek
		{
			get
			{
				bool b = false;
				return b;
			}
		}

		public override bool CanWrite
		{
			get
			{
				bool b = true;
				return b;
			}
		}

		public override long Length
		{
			get
			{
				throw new System.NotSupportedException("Length property not supported.");
			}
		}

		public override long Position
		{
			get
			{
				throw new System.NotSupportedException("Position property not supported.");
			}

			set
			{
				throw new System.NotSupportedException("Position property not supported.");
			}
		}

		/// <summary>
		/// Close calls Finish on the writer, and Stream.Dispose calls Close, so leaving a using
		/// block finishes the writer's output.
		/// </summary>
		public override void Close()
		{
			writer.Finish();
		}

		public override void Flush()
		{
			writer.FlushOutput();
		}

		public override int Read(byte[] buf, int off, int len)
		{
			throw new System.NotSupportedException("Reading not supported.");
		}

		public override int ReadByte()
		{
			throw new System.NotSupportedException("Reading not supported.");
		}

		public override long Seek(long offset, System.IO.SeekOrigin origin)
		{
			throw new System.NotSupportedException("Seeking not supported.");
		}

		public override void SetLength(long length)
		{
			throw new System.NotSupportedException("SetLength not supported.");
		}

		public override void Write(byte[] buf, int off, int len)
		{
			writer.WriteBytes(buf, off, len);
		}

		public override void WriteByte(byte b)
		{
			writer.WriteByteValue(b);
		}
	}
}
