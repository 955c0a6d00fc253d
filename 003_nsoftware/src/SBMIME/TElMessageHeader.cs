using System;
using System.IO;
using SBLists;

// Written from its callers (TElMessage, the part classes, Core.MailWriter2/MailLoader): the header of a message part, absent from
// the first commit. It keeps its items in order: fields (TElMessageHeaderField) and, for address fields, parsed address lists
// (TElMailAddressList).
namespace SBMIME
{
	public class TElMessageHeader : SBBaseClasses.TSBDisposableBase
	{
		protected internal ArrayList fItems = new ArrayList();
		protected internal bool FAllowLongLines;
		protected internal bool FCombineParameters;
		/// <summary>Stream position where the header began, and the header's length in bytes (with its empty line).</summary>
		protected internal int fStreamPosBegin;
		protected internal int fBodyLen;

		public int StreamPosBegin { get { return fStreamPosBegin; } set { fStreamPosBegin = value; } }

		public int BodyLen { get { return fBodyLen; } set { fBodyLen = value; } }

		public TElMessageHeader() : base()
		{
		}

		public override void Destroy()
		{
			Clear();
			base.Destroy();
		}

		public void Clear()
		{
			fItems.Clear();
		}

		public bool AllowLongLines { get { return FAllowLongLines; } set { FAllowLongLines = value; } }

		public bool CombineParameters { get { return FCombineParameters; } set { FCombineParameters = value; } }

		public int FieldsCount
		{
			get
			{
				int n = 0;
				for (int i = 0; i < fItems.Count; i++) if (fItems[i] is TElMessageHeaderField) n++;
				return n;
			}
		}

		public int MailAddressListCount
		{
			get
			{
				int n = 0;
				for (int i = 0; i < fItems.Count; i++) if (fItems[i] is TElMailAddressList) n++;
				return n;
			}
		}

		public TElMessageHeaderField GetField(int Index)
		{
			int n = 0;
			for (int i = 0; i < fItems.Count; i++)
			{
				TElMessageHeaderField f = fItems[i] as TElMessageHeaderField;
				if (f != null && n++ == Index) return f;
			}
			return null;
		}

		/// <summary>The Index-th field (zero-based) named Name, compared without case; null when there is none.</summary>
		public TElMessageHeaderField GetField(string Name, int Index)
		{
			int i = FindItem(Name, Index, false);
			return i < 0 ? null : (TElMessageHeaderField)fItems[i];
		}

		public TElMailAddressList GetMailAddressList(int Index)
		{
			int n = 0;
			for (int i = 0; i < fItems.Count; i++)
			{
				TElMailAddressList l = fItems[i] as TElMailAddressList;
				if (l != null && n++ == Index) return l;
			}
			return null;
		}

		public TElMailAddressList GetMailAddressList(string Name, int Index)
		{
			int i = FindItem(Name, Index, true);
			return i < 0 ? null : (TElMailAddressList)fItems[i];
		}

		protected internal int FindItem(string Name, int Index, bool Lists)
		{
			int n = 0;
			for (int i = 0; i < fItems.Count; i++)
			{
				object o = fItems[i];
				string name = Lists ? (o is TElMailAddressList ? ((TElMailAddressList)o).FieldName : null) : (o is TElMessageHeaderField ? ((TElMessageHeaderField)o).Name : null);
				if (name != null && __Global.WideSameText(name, Name) && n++ == Index) return i;
			}
			return -1;
		}

		public TElMessageHeaderField AddField(string Name, string Value, bool bMakeUnique)
		{
			if (bMakeUnique) DeleteField(Name, 0);
			TElMessageHeaderField f = new TElMessageHeaderField(Name, Value);
			f.fAllowLongHeaderLines = FAllowLongLines;
			fItems.Add(f);
			return f;
		}

		public void AddField(TElMessageHeaderField Field)
		{
			fItems.Add(Field);
		}

		/// <summary>Sets the value of the Index-th field named Name (its parameters kept), adding the field when it is absent or
		/// when bAddNew.</summary>
		public TElMessageHeaderField SetField(string Name, string Value, int Index, bool bAddNew)
		{
			TElMessageHeaderField f = bAddNew ? null : GetField(Name, Index);
			if (f == null) return AddField(Name, Value, false);
			f.Value = Value;
			return f;
		}

		/// <summary>Puts Field in place of the first field of its name (the replaced object is not freed: the callers swap
		/// fields between headers), or adds it.</summary>
		public TElMessageHeaderField SetField(TElMessageHeaderField Field)
		{
			if (Field == null) return null;
			int i = FindItem(Field.Name, 0, false);
			if (i < 0) fItems.Add(Field); else fItems[i] = Field;
			return Field;
		}

		public void DeleteField(string Name, int Index)
		{
			int i = FindItem(Name, Index, false);
			if (i >= 0) fItems.RemoveAt(i);
		}

		public void AddMailAddressList(TElMailAddressList List)
		{
			if (List != null) fItems.Add(List);
		}

		public void DeleteMailAddressList(string Name, int Index)
		{
			int i = FindItem(Name, Index, true);
			if (i >= 0) fItems.RemoveAt(i);
		}

		/// <summary>Parses the header block (fields ending with CRLF). Address fields become address lists; the other fields'
		/// values are decoded (RFC 2047 words, RFC 2231 parameters when CombineParameters). Charset gives the 8-bit text's
		/// charset and comes back as the Content-Type charset when the header has one (unless IgnoreNativeCharset).</summary>
		public int Parse(byte[] Source, ref string Charset, bool IgnoreNativeCharset)
		{
			Clear();
			int offset = 0, len = Source == null ? 0 : Source.Length;
			string cs = Charset;
			while (offset < len)
			{
				int before = offset;
				TElMessageHeaderField f = new TElMessageHeaderField();
				f.fAllowLongHeaderLines = FAllowLongLines;
				f.Parse(Source, ref offset, cs, IgnoreNativeCharset);
				if (offset <= before) break;
				if (string.IsNullOrEmpty(f.Name)) continue;
				if (__Global.IsAddressListField(f.Name, false))
				{
					TElMailAddressList l = new TElMailAddressList();
					l.Parse(f.Body, cs, IgnoreNativeCharset);
					l.FieldName = f.Name;
					fItems.Add(l);
					continue;
				}
				if (FCombineParameters) f.CombineParameters(cs, IgnoreNativeCharset);
				else f.ConvertNonAsciiValues(cs, IgnoreNativeCharset);
				fItems.Add(f);
			}
			TElMessageHeaderField ct = GetField("Content-Type", 0);
			if (ct != null && !IgnoreNativeCharset)
			{
				string found = ct.GetParamValue("charset");
				if (!string.IsNullOrEmpty(found)) Charset = found;
			}
			return 0;
		}

		/// <summary>Writes the fields and address lists, each ending with CRLF (no empty line). Returns 0, or the first
		/// non-zero item result.</summary>
		public int Assemble(Stream Destination, string Charset, TElHeaderEncoding Encoding)
		{
			int result = 0;
			for (int i = 0; i < fItems.Count; i++)
			{
				byte[] b = SBUtils.__Global.EmptyAnsiString();
				int r;
				TElMailAddressList l = fItems[i] as TElMailAddressList;
				if (l != null)
				{
					if (l.TotalCount == 0) continue;
					r = l.Assemble(l.FieldName, ref b, Charset, Encoding, FAllowLongLines);
				}
				else r = ((TElMessageHeaderField)fItems[i]).Assemble(ref b, Charset, Encoding);
				if (b.Length < 2 || b[b.Length - 2] != 0x0d || b[b.Length - 1] != 0x0a) b = SBStrUtils.__Global.SBConcatAnsiStrings(b, SBConstants.__Global.CRLFByteArray);
				Destination.Write(b, 0, b.Length);
				if (result == 0 && r < 0) result = r;
			}
			return result;
		}

		public TElMessageHeader Clone()
		{
			TElMessageHeader h = new TElMessageHeader();
			h.FAllowLongLines = FAllowLongLines;
			h.FCombineParameters = FCombineParameters;
			for (int i = 0; i < fItems.Count; i++)
			{
				object o = fItems[i];
				h.fItems.Add(o is TElMailAddressList ? (object)((TElMailAddressList)o).Clone() : ((TElMessageHeaderField)o).Clone());
			}
			return h;
		}
	}
}
