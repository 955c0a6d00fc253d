/*
 * Provides readers and OutputWriter subclasses for in-memory text, byte buffers and files. It also
 * has a pushback stream for re-reading bytes, a Stream adapter over a byte-at-a-time source, an
 * FNV-1a string hash and two filter predicates. Most of the stream types differ only in which base
 * stream they give OutputWriter.
 */
using System;
using System.IO;
using App.Cryptography;

namespace Filtering
{
	internal class CharBufferReader
	{
		private char[] chars;
		private int position;

		public CharBufferReader(string text)
		{
			chars = text != null ? text.ToCharArray() : new char[0];
		}

		public int GetLength()
		{
			return chars.Length;
		}

		/// <summary>
		/// Returns -1 once every character has been read, and otherwise clamps count to what
		/// remains. With 5 chars, position 3 and count 10, it copies 2 chars.
		/// </summary>
		private int ReadChars(char[] target, int offset, int count)
		{
			if (position >= chars.Length)
			{
				return -1;
			}
			if (position + count > chars.Length)
			{
				count = chars.Length - position;
			}
			Array.Copy(chars, position, target, offset, count);
			position += count;
			return count;
		}

		public int ReadBytes(byte[] buffer, int offset, int count)
		{
			char[] read = new char[count];
			count = ReadChars(read, 0, count);
			if (count == -1)
			{
				return -1;
			}
			for (int i = 0; i < count; i++)
			{
				// The cast keeps only the low 8 bits of each char, so characters above 255 are
				// cut.
				buffer[offset + i] = (byte)read[i];
			}
			return count;
		}

		public int ReadByte()
		{
			if (position < chars.Length)
			{
				return chars[position++] & 255;
			}
			return -1;
		}
	}

	internal class DecodedTextStream : OutputWriter
	{
		internal DecodedTextStream()
		{
		}

		public override string ReadAllText()
		{
			byte[] data = GetBytes();
			// Decodes all bytes written so far with the encoding that DeviceInfoCodec.GetEncoding
			// returns.
			return DeviceInfoCodec.GetEncoding().GetString(data, 0, data.Length);
		}
	}

	internal class BufferStream : OutputWriter
	{
		public long GetLength()
		{
			return baseStream.Length;
		}

		public byte[] ToArray()
		{
			return GetBytes();
		}

		public void Reset()
		{
			// Position is reset before SetLength, so later writes begin at 0 in an empty stream.
			baseStream.Position = 0L;
			baseStream.SetLength(0L);
		}

		public BufferStream()
		{
		}
	}

	internal class ByteArrayStream : OutputWriter
	{
		internal ByteArrayStream(byte[] data) : base(new MemoryStream(data))
		{
		}

		internal ByteArrayStream(byte[] data, int offset, int count) : base(new MemoryStream(data, offset, count))
		{
		}
	}

	/// <summary>
	/// Bytes pushed back are read before the base stream. A read returns only pushed bytes while
	/// any remain, so with 3 pending a Read for 10 returns 3.
	/// </summary>
	internal class PushbackStream : OutputWriter
	{
		private byte[] pushback;
		private int position;
		private int available;

		internal PushbackStream(OutputWriter source) : this(source, 1024)
		{
		}

		internal PushbackStream(OutputWriter source, int size) : base(OutputWriter.GetBaseStream(source))
		{
			pushback = new byte[size];
			position = 0;
			available = 0;
		}

		public override int ReadByte()
		{
			if (available > 0)
			{
				return ReadPushedByte();
			}
			return base.ReadByte();
		}

		public override int Read(byte[] buffer, int offset, int count)
		{
			if (available > 0)
			{
				return ReadPushed(buffer, offset, count);
			}
			return base.Read(buffer, offset, count);
		}

		public override int GetAvailable()
		{
			return available + base.GetAvailable();
		}

		private int ReadPushedByte()
		{
			available--;
			return pushback[position++];
		}

		private int ReadPushed(byte[] buffer, int offset, int count)
		{
			count = Math.Min(available, count);
			Array.Copy(pushback, position, buffer, offset, count);
			position += count;
			available -= count;
			return count;
		}

		public int UnreadByte(int value)
		{
			Unread(new byte[] { (byte)value });
			return value;
		}

		public int Unread(byte[] data)
		{
			return PushBack(data, 0, data.Length);
		}

		public int PushBack(byte[] data, int offset, int count)
		{
			// Moves the pending bytes to the front and then appends the new ones, so bytes come
			// back in the order they were pushed. Pushing 1 and then 2 reads back 1, then 2. If
			// the pending count plus count exceeds the buffer size, Array.Copy throws.
			Array.Copy(pushback, position, pushback, 0, available);
			position = 0;
			Array.Copy(data, offset, pushback, available, count);
			available += count;
			return count;
		}
	}

	internal class ReadOnlyFileStream : OutputWriter
	{
		internal ReadOnlyFileStream(FileChecker file) : this(file.GetPath())
		{
		}

		internal ReadOnlyFileStream(string path)
		{
			try
			{
				// FileShare.ReadWrite lets other handles keep reading and writing the file while
				// it is open.
				baseStream = FileChecker.OpenFile(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
			}
			catch (IOException)
			{
				// An IOException passes through unchanged, and any other exception is wrapped in
				// one.
				throw;
			}
			catch (Exception ex)
			{
				throw new IOException(ex.Message, ex);
			}
		}
	}

	internal class WritableFileStream : OutputWriter
	{
		/// <summary>
		/// This overload opens GetAbsolute, while the overload that takes append opens GetPath.
		/// </summary>
		internal WritableFileStream(FileChecker file) : this(file.GetAbsolute(), false)
		{
		}

		internal WritableFileStream(FileChecker file, bool append) : this(file.GetPath(), append)
		{
		}

		internal WritableFileStream(string path) : this(path, false)
		{
		}

		internal WritableFileStream(string path, bool append) : this(path, append, FileShare.None)
		{
		}

		internal WritableFileStream(string path, bool append, FileShare share)
		{
			try
			{
				// Without append, FileMode.Create truncates an existing file.
				baseStream = FileChecker.OpenFile(path, append ? FileMode.Append : FileMode.Create, FileAccess.Write, share);
			}
			catch (Exception ex)
			{
				throw new IOException(ex.Message, ex);
			}
		}
	}

	internal class ByteSourceStream : Stream
	{
		public override bool CanRead
		{
			get { return true; }
		}

		public override bool CanSeek
		{
			get { return false; }
		}

		public override bool CanWrite
		{
			get { return false; }
		}

		public override void Flush()
		{
		}

		public override long Length
		{
			get { return GetSourceLength(); }
		}

		public override long Position
		{
			get { throw new NotSupportedException(); }
			set { throw new NotSupportedException(); }
		}

		public override int Read(byte[] buffer, int offset, int count)
		{
			if (buffer == null)
			{
				throw new NullReferenceException();
			}
			if (offset < 0 || count < 0 || count > buffer.Length - offset)
			{
				throw new IndexOutOfRangeException();
			}
			if (count == 0)
			{
				return 0;
			}
			int value = ReadSourceByte();
			if (value == -1)
			{
				// End of source is reported as 0, as Stream.Read normally uses.
				return 0;
			}
			buffer[offset] = (byte)value;
			int read = 1;
			// An IOException after the first byte ends the loop and keeps the bytes read so far,
			// while one on the first byte propagates.
			try
			{
				for (; read < count; read++)
				{
					value = ReadSourceByte();
					if (value == -1)
					{
						break;
					}
					buffer[offset + read] = (byte)value;
				}
			}
			catch (IOException)
			{
			}
			return read;
		}

		public override long Seek(long offset, SeekOrigin origin)
		{
			throw new NotSupportedException();
		}

		public override void SetLength(long value)
		{
			throw new NotSupportedException();
		}

		public override void Write(byte[] buffer, int offset, int count)
		{
			throw new NotSupportedException();
		}

		public virtual int GetSourceLength()
		{
			return 0;
		}

		/// <summary>
		/// Returns 0 and never -1, so without an override Read fills buffers with zeros and never
		/// reports the end.
		/// </summary>
		public virtual int ReadSourceByte()
		{
			return 0;
		}

		public override int ReadByte()
		{
			return ReadSourceByte();
		}

		public ByteSourceStream()
		{
		}
	}
}

/// <summary>
/// Computes 32-bit FNV-1a with the standard offset basis and prime, and multiplication wraps modulo
/// 2^32 in an unchecked context. Each 16-bit char is XORed whole. Null gives 0, the empty string
/// gives 2166136261 and "a" gives 0xE40C292C.
/// </summary>
internal sealed class FnvHasher
{
	internal static uint ComputeHash(string text)
	{
		uint hash = default;
		if (text != null)
		{
			hash = 2166136261u;
			for (int i = 0; i < text.Length; i++)
			{
				hash = (text[i] ^ hash) * 16777619u;
			}
		}
		return hash;
	}
}

namespace Buffers
{
	/// <summary>
	/// Decides from a FileEntry alone whether it is accepted, while IHostNameFilter also takes a
	/// name.
	/// </summary>
	internal interface IConnectionFilter
	{
		bool Accept(FileEntry entry);
	}

	internal interface IHostNameFilter
	{
		bool Accept(FileEntry entry, string name);
	}
}
