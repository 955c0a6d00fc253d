// Written from its callers (the X.509/CRL/OCSP units): the ASN.1 tag tree of SBASN1Tree is absent from the first commit.
// Only the members those units call: DER/BER read (definite and indefinite lengths, one-octet identifiers) and DER write.
using System.Collections.Generic;

namespace SBASN1Tree
{
	/// <summary>One ASN.1 element. TagId is the whole identifier octet (class, constructed bit and number).</summary>
	public class TElASN1CustomTag : SBBaseClasses.TSBDisposableBase
	{
		protected byte FTagId;
		protected bool FWriteHeader = true;
		protected long FTagOffset;
		protected long FTagSize;

		public byte TagId
		{
			get { return FTagId; }
			set { FTagId = value; }
		}

		public bool WriteHeader
		{
			get { return FWriteHeader; }
			set { FWriteHeader = value; }
		}

		/// <summary>Offset of the element's first octet in the buffer it was loaded from.</summary>
		public long TagOffset
		{
			get { return FTagOffset; }
		}

		/// <summary>Encoded size of the element (header and content) as loaded.</summary>
		public long TagSize
		{
			get { return FTagSize; }
		}

		public virtual bool IsConstrained
		{
			get { return false; }
		}

		/// <summary>Number of fields (none for a simple tag).</summary>
		public virtual int Count
		{
			get { return 0; }
		}

		public virtual TElASN1CustomTag GetField(int Index)
		{
			throw new System.ArgumentOutOfRangeException("Index");
		}

		/// <summary>The content octets (a constrained tag's are its encoded fields; they are set only on a simple tag).</summary>
		public virtual byte[] Content
		{
			get { return GetEncodedContent(); }
			set { throw new System.InvalidOperationException("Content is set on a simple tag"); }
		}

		/// <summary>The element viewed as a primitive BIT STRING / OCTET STRING (null for a constrained tag).</summary>
		public TElASN1SimpleTag AsBitString
		{
			get { return this as TElASN1SimpleTag; }
		}

		public TElASN1SimpleTag AsOctetString
		{
			get { return this as TElASN1SimpleTag; }
		}

		public bool CheckType(byte TagId, bool Constrained)
		{
			return FTagId == TagId && IsConstrained == Constrained;
		}

		/// <summary>The callers' downcast: gives the tag typed as what it is (constrained or simple).</summary>
		public static dynamic op_Implicit(TElASN1CustomTag Tag)
		{
			return Tag;
		}

		protected virtual byte[] GetEncodedContent()
		{
			return new byte[0];
		}

		internal byte[] Encode()
		{
			System.IO.MemoryStream ms = new System.IO.MemoryStream();
			WriteTo(ms);
			return ms.ToArray();
		}

		// Written from the PKCS#7 message unit's calls: indefinite-length output, the tag number without the
		// constructed bit, the content size, stream output with content write events.
		protected bool FUndefSize;

		/// <summary>When set, a constrained tag is written with the indefinite length form (0x80 ... 00 00).</summary>
		public bool UndefSize
		{
			get { return FUndefSize; }
			set { FUndefSize = value; }
		}

		/// <summary>The identifier octet without the constructed bit (0x24 and 0x04 both give 0x04).</summary>
		public byte TagNum
		{
			get { return (byte)(FTagId & 0xDF); }
		}

		/// <summary>Size of the content octets as they are written (a constrained tag's: its fields' encodings).</summary>
		public virtual long TagContentSize
		{
			get { return GetEncodedContent().Length; }
		}

		public void SaveToStream(System.IO.Stream Stream)
		{
			WriteTo(Stream);
		}

		/// <summary>A simple tag's content as a data source (null for a constrained tag).</summary>
		public virtual ASN1DataSource DataSource
		{
			get { return null; }
		}

		/// <summary>The content octets (a constrained tag's: its primitive fields' content joined). Two-pass: when Size
		/// is less than needed, sets Size and returns false.</summary>
		public virtual bool SaveContentToBuffer(ref byte[] Buffer, ref int Size)
		{
			byte[] c = Content;
			if (Buffer == null || Size < c.Length || Buffer.Length < c.Length)
			{
				Size = c.Length;
				return false;
			}
			System.Array.Copy(c, Buffer, c.Length);
			Size = c.Length;
			return true;
		}

		internal static byte[] LengthOctets(long len)
		{
			if (len < 0x80)
				return new byte[] { (byte)len };
			List<byte> l = new List<byte>();
			for (long v = len; v > 0; v >>= 8)
				l.Insert(0, (byte)v);
			l.Insert(0, (byte)(0x80 | l.Count));
			return l.ToArray();
		}

		/// <summary>Size of the whole encoding as WriteTo writes it.</summary>
		internal virtual long EncodedSize()
		{
			long c = TagContentSize;
			return FWriteHeader ? 1 + LengthOctets(c).Length + c : c;
		}

		internal virtual void WriteTo(System.IO.Stream S)
		{
			byte[] content = GetEncodedContent();
			if (FWriteHeader)
			{
				S.WriteByte(FTagId);
				byte[] l = LengthOctets(content.Length);
				S.Write(l, 0, l.Length);
			}
			S.Write(content, 0, content.Length);
		}

		/// <summary>Writes the encoding at Buffer[StartIndex]. When Size is less than needed, sets Size to the size needed and returns false.</summary>
		public bool SaveToBuffer(ref byte[] Buffer, int StartIndex, ref int Size)
		{
			byte[] enc = Encode();
			if (Buffer == null || Size < enc.Length || Buffer.Length - StartIndex < enc.Length)
			{
				Size = enc.Length;
				return false;
			}
			System.Array.Copy(enc, 0, Buffer, StartIndex, enc.Length);
			Size = enc.Length;
			return true;
		}

		public bool SaveToBuffer(ref byte[] Buffer, ref int Size)
		{
			return SaveToBuffer(ref Buffer, 0, ref Size);
		}

		/// <summary>Reads one element at Pos (not past End). Returns the element and moves Pos past it; null on malformed data.</summary>
		internal static TElASN1CustomTag ReadTag(byte[] Buffer, ref int Pos, int End)
		{
			int start = Pos;
			if (Pos + 2 > End)
				return null;
			byte id = Buffer[Pos++];
			if ((id & 0x1f) == 0x1f)
				return null;
			int lenByte = Buffer[Pos++];
			int len = -1;
			if (lenByte < 0x80)
				len = lenByte;
			else if (lenByte > 0x80)
			{
				int n = lenByte & 0x7f;
				if (n > 4 || Pos + n > End)
					return null;
				long l = 0;
				for (int i = 0; i < n; i++)
					l = (l << 8) | Buffer[Pos++];
				if (l > End - Pos)
					return null;
				len = (int)l;
			}
			TElASN1CustomTag tag;
			if ((id & 0x20) != 0)
			{
				TElASN1ConstrainedTag c = new TElASN1ConstrainedTag();
				if (len >= 0)
				{
					if (Pos + len > End || !c.ReadFields(Buffer, Pos, Pos + len, false))
						return null;
					Pos += len;
				}
				else
				{
					int p = c.ReadFieldsUntilEoc(Buffer, Pos, End);
					if (p < 0)
						return null;
					Pos = p;
					c.UndefSize = true;
				}
				tag = c;
			}
			else
			{
				if (len < 0 || Pos + len > End)
					return null;
				TElASN1SimpleTag s = new TElASN1SimpleTag();
				s.Content = SBBufferUtils.__Global.CloneArray(Buffer, Pos, len);
				Pos += len;
				tag = s;
			}
			tag.FTagId = id;
			tag.FTagOffset = start;
			tag.FTagSize = Pos - start;
			return tag;
		}
	}

	/// <summary>A primitive element: identifier plus content octets.</summary>
	public class TElASN1SimpleTag : TElASN1CustomTag
	{
		protected byte[] FContent = new byte[0];

		public override byte[] Content
		{
			get { return FDataSource != null ? FDataSource.ToBuffer() : FContent; }
			set { FContent = value ?? new byte[0]; if (FDataSource != null) FDataSource.Init(FContent); }
		}

		public static TElASN1SimpleTag CreateInstance()
		{
			return new TElASN1SimpleTag();
		}

		protected override byte[] GetEncodedContent()
		{
			return FDataSource != null ? FDataSource.ToBuffer() : FContent;
		}

		// Written from the PKCS#7 message unit's calls: the content as a data source (buffer, stream, virtual),
		// fragmented output (a constructed string of FragmentSize pieces) and the content write events.
		ASN1DataSource FDataSource;
		int FFragmentSize;

		/// <summary>The content as a data source; made on first use from the content octets.</summary>
		public override ASN1DataSource DataSource
		{
			get
			{
				if (FDataSource == null)
				{
					FDataSource = new ASN1DataSource();
					FDataSource.Init(FContent);
				}
				return FDataSource;
			}
		}

		public int FragmentSize
		{
			get { return FFragmentSize; }
			set { FFragmentSize = value; }
		}

		public event SBTypes.TNotifyEvent OnContentWriteBegin;
		public event SBTypes.TNotifyEvent OnContentWriteEnd;

		long DataSize()
		{
			return FDataSource != null ? FDataSource.Size : FContent.Length;
		}

		bool Fragmented
		{
			get { return FFragmentSize > 0 && DataSize() > FFragmentSize; }
		}

		public override long TagContentSize
		{
			get
			{
				if (!Fragmented)
					return DataSize();
				long n = DataSize(), r = 0;
				for (long p = 0; p < n; p += FFragmentSize)
				{
					long c = System.Math.Min(FFragmentSize, n - p);
					r += 1 + LengthOctets(c).Length + c;
				}
				return r;
			}
		}

		internal override void WriteTo(System.IO.Stream S)
		{
			long size = DataSize();
			if (FWriteHeader)
			{
				S.WriteByte(Fragmented ? (byte)(FTagId | 0x20) : FTagId);
				byte[] l = LengthOctets(TagContentSize);
				S.Write(l, 0, l.Length);
			}
			if (OnContentWriteBegin != null)
				OnContentWriteBegin(this);
			byte[] content = GetEncodedContent();
			if (!Fragmented)
				S.Write(content, 0, content.Length);
			else
			{
				for (int p = 0; p < content.Length; p += FFragmentSize)
				{
					int c = System.Math.Min(FFragmentSize, content.Length - p);
					S.WriteByte(0x04);
					byte[] l = LengthOctets(c);
					S.Write(l, 0, l.Length);
					S.Write(content, p, c);
				}
			}
			if (OnContentWriteEnd != null)
				OnContentWriteEnd(this);
		}
	}

	/// <summary>A constructed element holding fields. A root made by CreateInstance loads a buffer's elements as its fields.</summary>
	public class TElASN1ConstrainedTag : TElASN1CustomTag
	{
		protected List<TElASN1CustomTag> FList = new List<TElASN1CustomTag>();
		/// <summary>The buffer this tag was loaded from (the tags' offsets point into it).</summary>
		protected internal byte[] FBuffer;

		public TElASN1ConstrainedTag()
		{
			FTagId = 0x30;
		}

		public static TElASN1ConstrainedTag CreateInstance()
		{
			return new TElASN1ConstrainedTag();
		}

		public override bool IsConstrained
		{
			get { return true; }
		}

		public override int Count
		{
			get { return FList.Count; }
		}

		public override TElASN1CustomTag GetField(int Index)
		{
			return FList[Index];
		}

		/// <summary>Appends a new constrained or simple field and returns its index.</summary>
		public int AddField(bool Constrained)
		{
			FList.Add(Constrained ? (TElASN1CustomTag)new TElASN1ConstrainedTag() : new TElASN1SimpleTag());
			return FList.Count - 1;
		}

		public void Clear()
		{
			FList.Clear();
		}

		protected override byte[] GetEncodedContent()
		{
			List<byte> res = new List<byte>();
			foreach (TElASN1CustomTag t in FList)
				res.AddRange(t.Encode());
			return res.ToArray();
		}

		// Written from the PKCS#7 message unit's calls: indefinite-length output straight to a stream, the
		// flattened content of a constructed string, the stream loads and their settings.
		public override long TagContentSize
		{
			get
			{
				long r = 0;
				foreach (TElASN1CustomTag t in FList)
					r += t.EncodedSize();
				return r;
			}
		}

		internal override long EncodedSize()
		{
			if (!FWriteHeader)
				return TagContentSize;
			return FUndefSize ? 4 + TagContentSize : 1 + LengthOctets(TagContentSize).Length + TagContentSize;
		}

		internal override void WriteTo(System.IO.Stream S)
		{
			if (FWriteHeader)
			{
				S.WriteByte(FTagId);
				byte[] l = FUndefSize ? new byte[] { 0x80 } : LengthOctets(TagContentSize);
				S.Write(l, 0, l.Length);
			}
			foreach (TElASN1CustomTag t in FList)
				t.WriteTo(S);
			if (FWriteHeader && FUndefSize)
			{
				S.WriteByte(0);
				S.WriteByte(0);
			}
		}

		/// <summary>Set by a read-only stream load; the message unit passes it on to its content readers.</summary>
		public bool ReadOnly { get; set; }

		/// <summary>Held for the stream loads (the tree reads the whole input into memory).</summary>
		public int MaxSimpleTagLength { get; set; }

		void CollectContent(List<byte> Res)
		{
			foreach (TElASN1CustomTag t in FList)
			{
				if (t.IsConstrained)
					((TElASN1ConstrainedTag)t).CollectContent(Res);
				else
					Res.AddRange(t.Content);
			}
		}

		public override bool SaveContentToBuffer(ref byte[] Buffer, ref int Size)
		{
			List<byte> res = new List<byte>();
			CollectContent(res);
			if (Buffer == null || Size < res.Count || Buffer.Length < res.Count)
			{
				Size = res.Count;
				return false;
			}
			res.CopyTo(Buffer, 0);
			Size = res.Count;
			return true;
		}

		/// <summary>Loads the first element of Stream (at most Count bytes when Count is positive) as the only field.</summary>
		public bool LoadFromStreamSingle(System.IO.Stream Stream, long Count)
		{
			return LoadFromStreamSingle(Stream, false, Count);
		}

		public bool LoadFromStreamSingle(System.IO.Stream Stream, bool ReadOnly, long Count)
		{
			System.IO.MemoryStream ms = new System.IO.MemoryStream();
			byte[] chunk = new byte[8192];
			long left = Count > 0 ? Count : long.MaxValue;
			int n;
			while (left > 0 && (n = Stream.Read(chunk, 0, (int)System.Math.Min(chunk.Length, left))) > 0)
			{
				ms.Write(chunk, 0, n);
				left -= n;
			}
			this.ReadOnly = ReadOnly;
			return LoadFromBufferSingle(ms.ToArray()) >= 0;
		}

		internal bool ReadFields(byte[] Buffer, int Pos, int End, bool Single)
		{
			while (Pos < End)
			{
				TElASN1CustomTag t = ReadTag(Buffer, ref Pos, End);
				if (t == null)
					return false;
				FList.Add(t);
				if (Single)
					break;
			}
			return true;
		}

		internal int ReadFieldsUntilEoc(byte[] Buffer, int Pos, int End)
		{
			while (Pos + 2 <= End)
			{
				if (Buffer[Pos] == 0 && Buffer[Pos + 1] == 0)
					return Pos + 2;
				TElASN1CustomTag t = ReadTag(Buffer, ref Pos, End);
				if (t == null)
					return -1;
				FList.Add(t);
			}
			return -1;
		}

		/// <summary>Loads the elements of Buffer[Start..Start+Size) as this tag's fields; false on malformed data.</summary>
		public bool LoadFromBuffer(byte[] Buffer, int Start, int Size)
		{
			FList.Clear();
			if (Buffer == null || Start < 0 || Size < 0 || Start + Size > Buffer.Length)
				return false;
			FBuffer = Buffer;
			return ReadFields(Buffer, Start, Start + Size, false);
		}

		/// <summary>The four-argument form the EC identifier calls; its last argument does not change the load.</summary>
		public bool LoadFromBuffer(byte[] Buffer, int Start, int Size, bool Flag)
		{
			return LoadFromBuffer(Buffer, Start, Size);
		}

		public bool LoadFromBuffer(byte[] Buffer)
		{
			return LoadFromBuffer(Buffer, 0, Buffer == null ? 0 : Buffer.Length);
		}

		/// <summary>The two-argument form the password vault calls; its flag does not change the load.</summary>
		public bool LoadFromBuffer(byte[] Buffer, bool Flag)
		{
			return LoadFromBuffer(Buffer);
		}

		/// <summary>Loads the rest of Stream (at most Count bytes when Count is positive) as in LoadFromBuffer.</summary>
		public bool LoadFromStream(System.IO.Stream Stream, bool Flag, long Count)
		{
			System.IO.MemoryStream ms = new System.IO.MemoryStream();
			byte[] chunk = new byte[8192];
			long left = Count > 0 ? Count : long.MaxValue;
			int n;
			while (left > 0 && (n = Stream.Read(chunk, 0, (int)System.Math.Min(chunk.Length, left))) > 0)
			{
				ms.Write(chunk, 0, n);
				left -= n;
			}
			return LoadFromBuffer(ms.ToArray());
		}

		// The two-argument form EvsaVel's TElDCAuthToken.LoadFromStream calls.
		public bool LoadFromStream(System.IO.Stream Stream, long Count)
		{
			return LoadFromStream(Stream, false, Count);
		}

		/// <summary>Writes this tag's DER encoding to Stream.</summary>
		public new void SaveToStream(System.IO.Stream Stream)
		{
			WriteTo(Stream);
		}

		/// <summary>Loads the first element of the range as the only field; returns the offset after it, or -1.</summary>
		public int LoadFromBufferSingle(byte[] Buffer, int Start, int Size)
		{
			FList.Clear();
			if (Buffer == null || Start < 0 || Size < 0 || Start + Size > Buffer.Length)
				return -1;
			FBuffer = Buffer;
			int pos = Start;
			TElASN1CustomTag t = ReadTag(Buffer, ref pos, Start + Size);
			if (t == null)
				return -1;
			FList.Add(t);
			return pos;
		}

		/// <summary>The four-argument form the EC key calls; its last argument does not change the load.</summary>
		public int LoadFromBufferSingle(byte[] Buffer, int Start, int Size, bool Flag)
		{
			return LoadFromBufferSingle(Buffer, Start, Size);
		}

		public int LoadFromBufferSingle(byte[] Buffer)
		{
			return LoadFromBufferSingle(Buffer, 0, Buffer == null ? 0 : Buffer.Length);
		}
	}
}
