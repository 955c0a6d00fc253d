// SBPDFCore's file class (parser and incremental writer), absent from the repo: written from its callers (TElPDFCpxObj,
// TElPDFXRef, TElPDFRefSortedArray, the xref comparers, the PDF document's Load/Save/Trailer/Root/Version/Add/FindObj
// calls). Classic cross-reference tables only; cross-reference streams raise "unsupported".
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace SBPDFCore
{
	public class TElPDFXrefEntry
	{
		public int ObjN;
		public int GenN;
		public long Ofs;
		public TPDFXrefEntryType EntryType = TPDFXrefEntryType.etNormal;
		// For an object kept in an object stream: that stream's object number (Ofs is then the index in it).
		public int StmObjN;
	}

	public partial class TElPDFFile : SBBaseClasses.TSBDisposableBase
	{
		protected internal object FOwner;
		protected internal List<byte[]> FWhitespaces = new List<byte[]>();
		protected internal Dictionary<long, TElPDFIndirect> FObjects = new Dictionary<long, TElPDFIndirect>();
		internal TElPDFRefSortedArray FRoot;
		protected internal SBLists.ArrayList FXRefs = new SBLists.ArrayList();
		protected internal TElPDFDictionary FTrailer;
		protected internal long FStartXRef;
		protected internal byte[] FData;
		protected internal int FPos;
		public Stream Stream;
		public string NewLine = "\r\n";
		public int Version;
		public bool ContainsObjectStreams;
		// How Save writes: appended as an incremental update, or the whole file rewritten as one revision.
		public TPDFAssembleType AssembleType = TPDFAssembleType.atAppendChanges;
		public bool PromptReassemble, SplitHybridReferenceSection, SkipObjLoadingFromObjStream;
		protected internal Dictionary<long, TElPDFXrefEntry> FEntries = new Dictionary<long, TElPDFXrefEntry>();
		protected internal TSBPDFProgressEvent FOnProgress;
		protected internal TSBPDFCallbackFunc FOnDecryptStream;
		protected internal TSBPDFCreateTemporaryStreamEvent FOnCreateTemporaryStream;

		public event TSBPDFProgressEvent OnProgress { add { FOnProgress += value; } remove { FOnProgress -= value; } }
		public event TSBPDFCallbackFunc OnDecryptStream { add { FOnDecryptStream += value; } remove { FOnDecryptStream -= value; } }
		public event TSBPDFCreateTemporaryStreamEvent OnCreateTemporaryStream { add { FOnCreateTemporaryStream += value; } remove { FOnCreateTemporaryStream -= value; } }

		/// <summary>Hybrid files (a classic table plus an XRefStm cross-reference stream) are not read, so never true.</summary>
		public bool HybridXRefUsed { get { return false; } }

		public TElPDFXrefEntry GetXRefEntry(int ObjNumber, int GenNumber)
		{
			TElPDFXrefEntry e;
			return FEntries.TryGetValue(((long)ObjNumber << 16) | (uint)GenNumber, out e) ? e : null;
		}

		public TElPDFFile(object Owner)
		{
			FOwner = Owner;
			FRoot = new TElPDFRefSortedArray(this);
		}

		public byte[] NewLineBytes { get { return Encoding.ASCII.GetBytes(NewLine); } }
		public TElPDFArray Root { get { return FRoot; } }
		public TElPDFDictionary Trailer { get { return FTrailer; } set { FTrailer = value; } }
		public bool Encrypted { get { return FTrailer != null && FTrailer.GetItemByName("Encrypt") != null; } }

		public int GetWhitespaceBytesIndex(byte[] Value)
		{
			for (int i = 0; i < FWhitespaces.Count; i++)
				if (SBBufferUtils.__Global.CompareContent(FWhitespaces[i], Value))
					return i;
			FWhitespaces.Add(Value);
			return FWhitespaces.Count - 1;
		}

		public byte[] GetWhitespaceBytes(int Index)
		{
			return Index >= 0 && Index < FWhitespaces.Count ? FWhitespaces[Index] : new byte[0];
		}

		public void Clear(bool ClearStream)
		{
			FObjects.Clear();
			FRoot.Clear();
			FXRefs.Clear();
			FTrailer = null;
			FStartXRef = 0;
			ContainsObjectStreams = false;
			if (ClearStream)
				Stream = null;
		}

		public TElPDFIndirect FindObj(int ObjNumber, int GenNumber)
		{
			TElPDFIndirect r;
			return FObjects.TryGetValue(((long)ObjNumber << 16) | (uint)GenNumber, out r) ? r : null;
		}

		public void Add(TElPDFIndirect Obj)
		{
			FObjects[((long)Obj.ObjNumber << 16) | (uint)Obj.GenNumber] = Obj;
			TElPDFRef r = new TElPDFRef(this);
			r.SetNumbers(Obj.ObjNumber, Obj.GenNumber);
			if (FRoot.Find(Obj.ObjNumber, Obj.GenNumber) == null)
				FRoot.Add(r);
		}

		public int GetLastObjectNum()
		{
			int r = 0;
			foreach (TElPDFIndirect o in FObjects.Values)
				r = Math.Max(r, o.ObjNumber);
			return r;
		}

		#region Loading

		public void Load()
		{
			MemoryStream ms = new MemoryStream();
			Stream.Position = 0;
			Stream.CopyTo(ms);
			FData = ms.ToArray();
			int hdr = IndexOf("%PDF-", 0);
			if (hdr < 0 || hdr > 1024 || FData.Length < hdr + 8)
				throw new EElPDFError("Not a PDF document");
			Version = (FData[hdr + 5] - '0') * 100 + (FData[hdr + 7] - '0') * 10;
			int sx = LastIndexOf("startxref");
			if (sx < 0)
				throw new EElPDFError("Cross-reference table not found");
			FPos = sx + 9;
			FStartXRef = ReadInt();
			Dictionary<long, TElPDFXrefEntry> entries = new Dictionary<long, TElPDFXrefEntry>();
			HashSet<long> seen = new HashSet<long>();
			long ofs = FStartXRef;
			while (ofs >= 0 && seen.Add(ofs))
			{
				TElPDFXRef section = ReadXRefSection(ofs, entries);
				FXRefs.Add(section);
				if (FTrailer == null)
					FTrailer = section.Trailer;
				TElPDFReal prev = section.Trailer.GetItemByName("Prev") as TElPDFReal;
				ofs = prev != null ? prev.IntValue : -1;
			}
			List<TElPDFXrefEntry> list = new List<TElPDFXrefEntry>();
			FEntries.Clear();
			foreach (TElPDFXrefEntry e in entries.Values)
				if (e != null) { list.Add(e); FEntries[((long)e.ObjN << 16) | (uint)e.GenN] = e; }
			list.Sort((a, b) => new TXrefSortByOfs().Compare(a, b));
			foreach (TElPDFXrefEntry e in list)
			{
				if (e.EntryType == TPDFXrefEntryType.etObjStream)
					continue;
				TElPDFIndirect obj = ReadIndirect(e.Ofs);
				if (obj.ObjNumber != e.ObjN)
					throw new EElPDFError("Invalid cross-reference entry for object " + e.ObjN.ToString());
				obj.FOffset = e.Ofs;
				Add(obj);
			}
			LoadObjectStreams(list);
		}

		// Cross-reference streams and object streams (TElPDFFile.XRefStreams.cs): without that file a cross-reference
		// stream is refused below.
		partial void ReadXRefStream(long Offset, Dictionary<long, TElPDFXrefEntry> Entries, ref TElPDFXRef Section);

		partial void LoadObjectStreams(List<TElPDFXrefEntry> Entries);

		protected internal TElPDFXRef ReadXRefSection(long Offset, Dictionary<long, TElPDFXrefEntry> Entries)
		{
			if (Offset >= FData.Length)
				throw new EElPDFError("Cross-reference table not found");
			FPos = (int)Offset;
			SkipWhitespace();
			if (!ReadKeyword("xref"))
			{
				TElPDFXRef stream = null;
				ReadXRefStream(Offset, Entries, ref stream);
				if (stream != null)
					return stream;
				ContainsObjectStreams = true;
				throw new EElPDFError("Cross-reference streams are not supported");
			}
			TElPDFXRef section = new TElPDFXRef(this);
			while (true)
			{
				SkipWhitespace();
				if (ReadKeyword("trailer"))
					break;
				int first = (int)ReadInt();
				int count = (int)ReadInt();
				for (int i = 0; i < count; i++)
				{
					long eofs = ReadInt();
					int gen = (int)ReadInt();
					SkipWhitespace();
					byte kind = FData[FPos++];
					long key = first + i;
					if (kind == (byte)'n' && !Entries.ContainsKey(key))
						Entries[key] = new TElPDFXrefEntry { ObjN = first + i, GenN = gen, Ofs = eofs };
					else if (kind == (byte)'f' && !Entries.ContainsKey(key))
						Entries[key] = null;
				}
			}
			TElPDFDictionary trailer = ReadObject() as TElPDFDictionary;
			if (trailer == null)
				throw new EElPDFError("Invalid trailer");
			section.Trailer = trailer;
			return section;
		}

		protected internal TElPDFIndirect ReadIndirect(long Offset)
		{
			FPos = (int)Offset;
			TElPDFIndirect result = new TElPDFIndirect(this);
			result.ObjNumber = (int)ReadInt();
			result.GenNumber = (int)ReadInt();
			SkipWhitespace();
			if (!ReadKeyword("obj"))
				throw new EElPDFError("Indirect object expected at offset " + Offset.ToString());
			TElPDFObject value = ReadObject();
			SkipWhitespace();
			if (value is TElPDFDictionary && ReadKeyword("stream"))
			{
				if (FData[FPos] == 13) FPos++;
				if (FData[FPos] == 10) FPos++;
				TElPDFStream stm = new TElPDFStream(this);
				stm.Dict = (TElPDFDictionary)value;
				TElPDFReal len = stm.Dict.GetItemByName("Length") as TElPDFReal;
				int end = len != null && FPos + len.IntValue <= FData.Length ? FPos + (int)len.IntValue : IndexOf("endstream", FPos);
				if (end < 0)
					throw new EElPDFError("Stream end not found");
				if (len == null)
					while (end > FPos && (FData[end - 1] == 10 || FData[end - 1] == 13)) end--;
				stm.Stream = new byte[end - FPos];
				Array.Copy(FData, FPos, stm.Stream, 0, end - FPos);
				FPos = end;
				SkipWhitespace();
				if (!ReadKeyword("endstream"))
					throw new EElPDFError("Stream end not found");
				value = stm;
			}
			result.Obj = value;
			if (!(ReadObject() is TPDFEndObj))
				throw new EElPDFError("endobj expected at offset " + Offset.ToString());
			return result;
		}

		static bool IsWhite(byte b) { return b == 0 || b == 9 || b == 10 || b == 12 || b == 13 || b == 32; }
		static bool IsDelimiter(byte b) { return IsWhite(b) || "()<>[]{}/%".IndexOf((char)b) >= 0; }

		protected internal void SkipWhitespace()
		{
			while (FPos < FData.Length)
			{
				if (IsWhite(FData[FPos])) FPos++;
				else if (FData[FPos] == (byte)'%') { while (FPos < FData.Length && FData[FPos] != 10 && FData[FPos] != 13) FPos++; }
				else break;
			}
		}

		protected internal bool ReadKeyword(string Keyword)
		{
			if (FPos + Keyword.Length > FData.Length || Encoding.ASCII.GetString(FData, FPos, Keyword.Length) != Keyword)
				return false;
			if (FPos + Keyword.Length < FData.Length && !IsDelimiter(FData[FPos + Keyword.Length]))
				return false;
			FPos += Keyword.Length;
			return true;
		}

		protected internal string ReadToken()
		{
			SkipWhitespace();
			int start = FPos;
			while (FPos < FData.Length && !IsDelimiter(FData[FPos])) FPos++;
			return Encoding.ASCII.GetString(FData, start, FPos - start);
		}

		protected internal long ReadInt()
		{
			string t = ReadToken();
			long v;
			if (!long.TryParse(t, System.Globalization.NumberStyles.AllowLeadingSign, System.Globalization.CultureInfo.InvariantCulture, out v))
				throw new EElPDFError("Number expected, found \"" + t + "\"");
			return v;
		}

		/// <summary>Reads one object; returns TPDFEndA for "]", TPDFEndD for ">>" and TPDFEndObj for "endobj".</summary>
		protected internal TElPDFObject ReadObject()
		{
			SkipWhitespace();
			if (FPos >= FData.Length)
				throw new EElPDFError("Unexpected end of file");
			byte c = FData[FPos];
			if (c == (byte)'/')
			{
				FPos++;
				int start = FPos;
				while (FPos < FData.Length && !IsDelimiter(FData[FPos])) FPos++;
				TElPDFName n = new TElPDFName(this);
				n.Name = DecodeName(Encoding.ASCII.GetString(FData, start, FPos - start));
				return n;
			}
			if (c == (byte)'<' && FPos + 1 < FData.Length && FData[FPos + 1] == (byte)'<')
			{
				FPos += 2;
				TElPDFDictionary d = new TElPDFDictionary(this);
				while (true)
				{
					TElPDFObject key = ReadObject();
					if (key is TPDFEndD) break;
					if (!(key is TElPDFName))
						throw new EElPDFError("Name expected in dictionary");
					TElPDFObject value = ReadObject();
					if (value is TPDFEndD || value is TPDFEndA || value is TPDFEndObj)
						throw new EElPDFError("Value expected in dictionary");
					d.Add(((TElPDFName)key).Name, value);
				}
				return d;
			}
			if (c == (byte)'>' && FPos + 1 < FData.Length && FData[FPos + 1] == (byte)'>')
			{
				FPos += 2;
				return new TPDFEndD(this);
			}
			if (c == (byte)'<')
			{
				FPos++;
				int end = IndexOf(">", FPos);
				if (end < 0) throw new EElPDFError("Unexpected end of file");
				string hex = Encoding.ASCII.GetString(FData, FPos, end - FPos).Replace(" ", "").Replace("\r", "").Replace("\n", "").Replace("\t", "");
				if (hex.Length % 2 == 1) hex += "0";
				TElPDFString s = new TElPDFString(this);
				s.Encoding = TPDFStringEncoding.seHexadecimal;
				s.BinaryValue = new byte[hex.Length / 2];
				for (int i = 0; i < s.BinaryValue.Length; i++)
					s.BinaryValue[i] = Convert.ToByte(hex.Substring(i * 2, 2), 16);
				FPos = end + 1;
				return s;
			}
			if (c == (byte)'(')
				return ReadLiteralString();
			if (c == (byte)'[')
			{
				FPos++;
				TElPDFArray a = new TElPDFArray(this);
				while (true)
				{
					TElPDFObject item = ReadObject();
					if (item is TPDFEndA) break;
					if (item is TPDFEndD || item is TPDFEndObj)
						throw new EElPDFError("Unterminated array");
					a.Add(item);
				}
				return a;
			}
			if (c == (byte)']')
			{
				FPos++;
				return new TPDFEndA(this);
			}
			int tokenStart = FPos;
			string tok = ReadToken();
			if (tok == "true" || tok == "false") return new TElPDFBoolean(this) { Bool = tok == "true" };
			if (tok == "null") return new TElPDFNull(this);
			if (tok == "endobj") return new TPDFEndObj(this);
			double num;
			if (tok.Length == 0 || !double.TryParse(tok, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out num))
				throw new EElPDFError("Unexpected token \"" + (tok.Length == 0 ? ((char)c).ToString() : tok) + "\"");
			// "N G R" is a reference; otherwise the token is a plain number.
			int save = FPos;
			long gen;
			string t2 = ReadToken();
			if (tok.IndexOf('.') < 0 && long.TryParse(t2, out gen))
			{
				if (ReadToken() == "R")
				{
					TElPDFRef r = new TElPDFRef(this);
					r.SetNumbers((int)num, (int)gen);
					return r;
				}
			}
			FPos = save;
			return new TElPDFReal(this) { Value = num };
		}

		protected internal TElPDFString ReadLiteralString()
		{
			FPos++;
			MemoryStream ms = new MemoryStream();
			int depth = 1;
			while (true)
			{
				if (FPos >= FData.Length) throw new EElPDFError("Unexpected end of file");
				byte b = FData[FPos++];
				if (b == (byte)'\\')
				{
					byte e = FData[FPos++];
					switch ((char)e)
					{
						case 'n': ms.WriteByte(10); break;
						case 'r': ms.WriteByte(13); break;
						case 't': ms.WriteByte(9); break;
						case 'b': ms.WriteByte(8); break;
						case 'f': ms.WriteByte(12); break;
						case '\r': if (FPos < FData.Length && FData[FPos] == 10) FPos++; break;
						case '\n': break;
						default:
							if (e >= (byte)'0' && e <= (byte)'7')
							{
								int v = e - '0';
								for (int k = 0; k < 2 && FData[FPos] >= (byte)'0' && FData[FPos] <= (byte)'7'; k++)
									v = v * 8 + (FData[FPos++] - '0');
								ms.WriteByte((byte)v);
							}
							else
								ms.WriteByte(e);
							break;
					}
					continue;
				}
				if (b == (byte)'(') depth++;
				if (b == (byte)')' && --depth == 0) break;
				ms.WriteByte(b);
			}
			TElPDFString s = new TElPDFString(this);
			s.BinaryValue = ms.ToArray();
			return s;
		}

		static string DecodeName(string Raw)
		{
			if (Raw.IndexOf('#') < 0) return Raw;
			StringBuilder sb = new StringBuilder();
			for (int i = 0; i < Raw.Length; i++)
			{
				if (Raw[i] == '#' && i + 2 < Raw.Length)
				{
					sb.Append((char)Convert.ToByte(Raw.Substring(i + 1, 2), 16));
					i += 2;
				}
				else
					sb.Append(Raw[i]);
			}
			return sb.ToString();
		}

		protected internal int IndexOf(string Text, int From)
		{
			byte[] p = Encoding.ASCII.GetBytes(Text);
			for (int i = From; i <= FData.Length - p.Length; i++)
			{
				int j = 0;
				while (j < p.Length && FData[i + j] == p[j]) j++;
				if (j == p.Length) return i;
			}
			return -1;
		}

		protected internal int LastIndexOf(string Text)
		{
			byte[] p = Encoding.ASCII.GetBytes(Text);
			for (int i = FData.Length - p.Length; i >= 0; i--)
			{
				int j = 0;
				while (j < p.Length && FData[i + j] == p[j]) j++;
				if (j == p.Length) return i;
			}
			return -1;
		}

		#endregion

		/// <summary>
		/// Appends an incremental update to Stream: the objects marked by XrefAdd, a cross-reference section for
		/// them and a trailer whose Prev points to the previous section.
		/// </summary>
		public void Save()
		{
			if (AssembleType == TPDFAssembleType.atReassemble)
			{
				SaveReassembled();
				return;
			}
			List<TElPDFXrefEntry> written = new List<TElPDFXrefEntry>();
			List<TElPDFIndirect> changed = new List<TElPDFIndirect>();
			foreach (TElPDFIndirect o in FObjects.Values)
				if (o.FXrefFree)
					written.Add(new TElPDFXrefEntry { ObjN = o.ObjNumber, GenN = o.GenNumber + 1, EntryType = TPDFXrefEntryType.etFree });
				else if (o.FXrefAdded) changed.Add(o);
			RemoveFreed();
			changed.Sort((a, b) => a.ObjNumber - b.ObjNumber);
			Stream.Seek(0, SeekOrigin.End);
			byte[] nl = NewLineBytes;
			Stream.Write(nl, 0, nl.Length);
			foreach (TElPDFIndirect o in changed)
			{
				o.FOffset = Stream.Position;
				written.Add(new TElPDFXrefEntry { ObjN = o.ObjNumber, GenN = o.GenNumber, Ofs = o.FOffset });
				o.WriteTo(Stream);
				o.FXrefAdded = false;
			}
			written.Sort((a, b) => new TXrefSortByObj().Compare(a, b));
			long xrefOfs = Stream.Position;
			StringBuilder sb = new StringBuilder("xref\n");
			int i = 0;
			while (i < written.Count)
			{
				int j = i;
				while (j + 1 < written.Count && written[j + 1].ObjN == written[j].ObjN + 1) j++;
				sb.Append(written[i].ObjN).Append(' ').Append(j - i + 1).Append('\n');
				for (int k = i; k <= j; k++)
					sb.Append(written[k].Ofs.ToString("D10")).Append(' ').Append(written[k].GenN.ToString("D5")).Append(written[k].EntryType == TPDFXrefEntryType.etFree ? " f\r\n" : " n\r\n");
				i = j + 1;
			}
			sb.Append("trailer\n");
			TElPDFObject.WriteText(Stream, sb.ToString());
			TElPDFDictionary trailer = FTrailer.CreateCopy() as TElPDFDictionary;
			trailer.SetItemByName("Size", new TElPDFReal(this) { Value = GetLastObjectNum() + 1 });
			trailer.SetItemByName("Prev", new TElPDFReal(this) { Value = FStartXRef });
			trailer.WriteTo(Stream);
			TElPDFObject.WriteText(Stream, "\nstartxref\n" + xrefOfs + "\n%%EOF\n");
			TElPDFXRef section = new TElPDFXRef(this);
			section.Trailer = trailer;
			FXRefs.Insert(0, section);
			FTrailer = trailer;
			FStartXRef = xrefOfs;
		}
	
		/// <summary>Objects freed by XrefFree leave the file's object table.</summary>
		protected internal void RemoveFreed()
		{
			List<TElPDFIndirect> freed = new List<TElPDFIndirect>();
			foreach (TElPDFIndirect o in FObjects.Values)
				if (o.FXrefFree) freed.Add(o);
			foreach (TElPDFIndirect o in freed)
			{
				FObjects.Remove(((long)o.ObjNumber << 16) | (uint)o.GenNumber);
				TElPDFObject r = FRoot.Find(o.ObjNumber, o.GenNumber);
				if (r != null) FRoot.Remove(r);
			}
		}

		/// <summary>Rewrites the whole stream as one revision: header, every object, one cross-reference table and a
		/// trailer without Prev.</summary>
		protected internal void SaveReassembled()
		{
			RemoveFreed();
			List<TElPDFIndirect> objs = new List<TElPDFIndirect>(FObjects.Values);
			objs.Sort((a, b) => a.ObjNumber - b.ObjNumber);
			Stream.SetLength(0);
			Stream.Position = 0;
			TElPDFObject.WriteText(Stream, "%PDF-" + (Version / 100) + "." + (Version / 10 % 10) + "\n");
			Stream.Write(new byte[] { 0x25, 0xE2, 0xE3, 0xCF, 0xD3, 0x0A }, 0, 6);
			int last = GetLastObjectNum();
			long[] offs = new long[last + 1];
			int[] gens = new int[last + 1];
			foreach (TElPDFIndirect o in objs)
			{
				o.FOffset = offs[o.ObjNumber] = Stream.Position;
				gens[o.ObjNumber] = o.GenNumber;
				o.WriteTo(Stream);
				Stream.Write(NewLineBytes, 0, NewLineBytes.Length);
				o.FXrefAdded = false;
			}
			long xrefOfs = Stream.Position;
			StringBuilder sb = new StringBuilder("xref\n0 " + (last + 1) + "\n0000000000 65535 f\r\n");
			for (int i = 1; i <= last; i++)
				sb.Append(offs[i] > 0 ? offs[i].ToString("D10") + " " + gens[i].ToString("D5") + " n\r\n" : "0000000000 00001 f\r\n");
			sb.Append("trailer\n");
			TElPDFObject.WriteText(Stream, sb.ToString());
			TElPDFDictionary trailer = FTrailer.CreateCopy() as TElPDFDictionary;
			trailer.SetItemByName("Size", new TElPDFReal(this) { Value = last + 1 });
			trailer.RemoveItemByName("Prev");
			trailer.RemoveItemByName("XRefStm");
			trailer.WriteTo(Stream);
			TElPDFObject.WriteText(Stream, "\nstartxref\n" + xrefOfs + "\n%%EOF\n");
			TElPDFXRef section = new TElPDFXRef(this);
			section.Trailer = trailer;
			FXRefs.Clear();
			FXRefs.Add(section);
			FTrailer = trailer;
			FStartXRef = xrefOfs;
		}
	}
}
