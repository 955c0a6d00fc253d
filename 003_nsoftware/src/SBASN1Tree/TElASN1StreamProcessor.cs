// Written from its callers (TElASN1SmartStreamProcessor, the CRL loader): the streaming ASN.1 walker of SBASN1Tree is absent
// from the first commit. Only the members called: a depth-first walk raising begin/end events with the tag's position and
// ancestry, and tag paths of the form "SEQUENCE,true,0,0:INTEGER,false,1,1" (name or number, constrained, index range).
using System;
using System.Collections.Generic;

namespace SBASN1
{
	public class EElASN1Error : SBBaseClasses.ESecureBlackboxError
	{
		public EElASN1Error(int AErrorCode, string AMessage) : base(AErrorCode, AMessage) { }
	}
}

namespace SBASN1Tree
{
	public class EElASN1PathError : SBASN1.EElASN1Error
	{
		public EElASN1PathError(int AErrorCode, string AMessage) : base(AErrorCode, AMessage) { }
	}

	/// <summary>A tag met during the walk: identifier, where it lies, its index among its siblings, and its parent.</summary>
	public class TElASN1TagInfo
	{
		public byte TagID;
		public bool Constrained;
		public long Offset;
		public long Size;
		public long ContentOffset;
		public long ContentSize;
		public int Index;
		public TElASN1TagInfo Parent;

		public int Depth
		{
			get { return Parent == null ? 0 : Parent.Depth + 1; }
		}
	}

	public class TElASN1TagPathElement
	{
		public byte TagID;
		public bool Constrained;
		public int MinIndex;
		public int MaxIndex;

		public bool Equals(byte TagID, bool Constrained, int MinIndex, int MaxIndex)
		{
			return this.TagID == TagID && this.Constrained == Constrained && this.MinIndex == MinIndex && this.MaxIndex == MaxIndex;
		}

		internal bool Matches(TElASN1TagInfo Info)
		{
			return Info.TagID == TagID && Info.Constrained == Constrained && Info.Index >= MinIndex && Info.Index <= MaxIndex;
		}
	}

	/// <summary>A chain of element patterns from the outermost tag down.</summary>
	public class TElASN1TagPath : SBBaseClasses.TSBDisposableBase
	{
		protected internal List<TElASN1TagPathElement> FElements = new List<TElASN1TagPathElement>();
		protected internal bool FOwned;
		protected internal TSBASN1TagPathHandler FHandler;

		static readonly Dictionary<string, byte> TagNames = new Dictionary<string, byte>
		{
			{ "BOOLEAN", 0x01 }, { "INTEGER", 0x02 }, { "BIT STRING", 0x03 }, { "OCTET STRING", 0x04 }, { "NULL", 0x05 },
			{ "OBJECT", 0x06 }, { "UTCTIME", 0x17 }, { "GENERALIZEDTIME", 0x18 }, { "SEQUENCE", 0x30 }, { "SET", 0x31 }
		};

		public int ElementCount
		{
			get { return FElements.Count; }
		}

		public TElASN1TagPathElement this[int Index]
		{
			get { return FElements[Index]; }
		}

		public void InitFromString(string Path)
		{
			FElements.Clear();
			foreach (string part in Path.Split(':'))
			{
				string[] f = part.Split(',');
				TElASN1TagPathElement e = new TElASN1TagPathElement();
				string name = f[0].Trim().ToUpperInvariant();
				e.TagID = TagNames.ContainsKey(name) ? TagNames[name] : byte.Parse(name);
				e.Constrained = bool.Parse(f[1].Trim());
				e.MinIndex = int.Parse(f[2].Trim());
				e.MaxIndex = int.Parse(f[3].Trim());
				FElements.Add(e);
			}
		}

		public void Assign(TElASN1TagPath Source)
		{
			FElements.Clear();
			foreach (TElASN1TagPathElement s in Source.FElements)
				FElements.Add(new TElASN1TagPathElement { TagID = s.TagID, Constrained = s.Constrained, MinIndex = s.MinIndex, MaxIndex = s.MaxIndex });
		}

		/// <summary>True when the tag and each of its ancestors match the path's elements level by level.</summary>
		public bool TagMatches(TElASN1TagInfo TagInfo)
		{
			if (TagInfo.Depth != FElements.Count - 1)
				return false;
			for (TElASN1TagInfo t = TagInfo; t != null; t = t.Parent)
				if (!FElements[t.Depth].Matches(t))
					return false;
			return true;
		}
	}

	/// <summary>Walks DER/BER data depth first, raising OnTagBegin (which may skip the tag's children) and OnTagEnd per tag.</summary>
	public class TElASN1StreamProcessor : SBBaseClasses.TSBDisposableBase
	{
		public event TSBASN1StreamProcessorTagBeginEvent OnTagBegin;
		public event TSBASN1StreamProcessorTagEndEvent OnTagEnd;
#pragma warning disable 67
		public event TSBASN1StreamProcessorTagDataEvent OnTagData;
#pragma warning restore 67

		/// <summary>Processes the tags in Buffer[StartIndex..StartIndex+Count); returns the number of bytes consumed.</summary>
		/// <summary>The number of bytes walked; -1 when the data is not valid ASN.1, a path is refused or a handler stops the walk
		/// (the CRL loader tests for -1).</summary>
		public int ProcessBuffer(byte[] Buffer, int StartIndex, int Count, bool SingleTag)
		{
			int pos = StartIndex;
			int end = StartIndex + Count;
			int index = 0;
			try
			{
				while (pos < end)
				{
					pos = ProcessTag(Buffer, pos, end, index++, null);
					if (SingleTag)
						break;
				}
			}
			catch (SBASN1.EElASN1Error)
			{
				return -1;
			}
			return pos - StartIndex;
		}

		/// <summary>Reads Count bytes (all that remain when Count is not positive) from the stream's position and processes them.</summary>
		public long ProcessStream(System.IO.Stream Stream, long Count, bool FromCurrentPosition, bool SingleTag)
		{
			if (Count <= 0)
				Count = Stream.Length - Stream.Position;
			byte[] buf = new byte[Count];
			int read = 0;
			while (read < Count)
			{
				int r = Stream.Read(buf, read, (int)Count - read);
				if (r <= 0)
					break;
				read += r;
			}
			return ProcessBuffer(buf, 0, read, SingleTag);
		}

		int ProcessTag(byte[] Buffer, int Pos, int End, int Index, TElASN1TagInfo Parent)
		{
			int start = Pos;
			if (Pos + 2 > End || (Buffer[Pos] & 0x1f) == 0x1f)
				throw new SBASN1.EElASN1Error(521, "Invalid ASN.1 data");
			TElASN1TagInfo info = new TElASN1TagInfo();
			info.TagID = Buffer[Pos++];
			info.Constrained = (info.TagID & 0x20) != 0;
			info.Index = Index;
			info.Parent = Parent;
			int lenByte = Buffer[Pos++];
			long len = -1;
			if (lenByte < 0x80)
				len = lenByte;
			else if (lenByte > 0x80)
			{
				int n = lenByte & 0x7f;
				if (n > 4 || Pos + n > End)
					throw new SBASN1.EElASN1Error(521, "Invalid ASN.1 data");
				len = 0;
				for (int i = 0; i < n; i++)
					len = (len << 8) | Buffer[Pos++];
			}
			if ((len < 0 && !info.Constrained) || len > End - Pos)
				throw new SBASN1.EElASN1Error(521, "Invalid ASN.1 data");
			info.Offset = start;
			info.ContentOffset = Pos;
			int contentEnd = len >= 0 ? Pos + (int)len : FindEoc(Buffer, Pos, End);
			info.ContentSize = contentEnd - Pos;
			int tagEnd = len >= 0 ? contentEnd : contentEnd + 2;
			info.Size = tagEnd - start;
			bool skip = false;
			if (OnTagBegin != null)
				OnTagBegin(this, info, ref skip);
			if (info.Constrained && !skip)
			{
				int p = Pos;
				int i = 0;
				while (p < contentEnd)
					p = ProcessTag(Buffer, p, contentEnd, i++, info);
			}
			if (OnTagEnd != null)
				OnTagEnd(this, info);
			return tagEnd;
		}

		/// <summary>Finds the end-of-contents octets closing an indefinite-length tag whose content starts at Pos.</summary>
		static int FindEoc(byte[] Buffer, int Pos, int End)
		{
			while (Pos + 2 <= End)
			{
				if (Buffer[Pos] == 0 && Buffer[Pos + 1] == 0)
					return Pos;
				int p = Pos;
				TElASN1CustomTag t = TElASN1CustomTag.ReadTag(Buffer, ref p, End);
				if (t == null)
					break;
				Pos = p;
			}
			throw new SBASN1.EElASN1Error(521, "Invalid ASN.1 data");
		}
	}
}
