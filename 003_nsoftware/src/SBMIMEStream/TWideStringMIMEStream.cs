using System;
using System.IO;

// Written from their callers (SBMIME: TElConverter, the header field and address list assemblers): the MIME unit's string streams,
// absent from the first commit. The wide stream holds its text as UTF-16LE bytes, the ansi stream one byte per character.
namespace SBMIMEStream
{
	public class TWideStringMIMEStream : MemoryStream
	{
		public TWideStringMIMEStream(long Capacity) : base((int)Math.Max(0L, Math.Min(Capacity, int.MaxValue)))
		{
		}

		/// <summary>Setting replaces the content and rewinds; reading gives the whole content as text.</summary>
		public string WideData
		{
			get
			{
				byte[] b = ToArray();
				return System.Text.Encoding.Unicode.GetString(b, 0, b.Length & ~1);
			}
			set
			{
				byte[] b = System.Text.Encoding.Unicode.GetBytes(value ?? "");
				SetLength(0);
				Write(b, 0, b.Length);
				Position = 0;
			}
		}
	}

	public class TAnsiStringMIMEStream : MemoryStream
	{
		public TAnsiStringMIMEStream(byte[] Data) : base()
		{
			if (Data != null && Data.Length > 0) Write(Data, 0, Data.Length);
			Position = 0;
		}

		// Written from the S/MIME CAdES handler's calls: the stream as a sized byte buffer.
		public TAnsiStringMIMEStream() : base()
		{
		}

		public long Size { get { return Length; } set { SetLength(value); } }

		public new long Capacity { get { return base.Capacity; } set { base.Capacity = (int)value; } }

		/// <summary>The buffer (at least Size bytes); set, it becomes the contents, read from the start.</summary>
		public byte[] Memory
		{
			get { return GetBuffer(); }
			set { SetLength(0); if (value != null) Write(value, 0, value.Length); Position = 0; }
		}

		public void Squeeze()
		{
			base.Capacity = (int)Length;
		}

		public void Clear(int Capacity)
		{
			SetLength(0);
			base.Capacity = Capacity;
		}
	}
}
