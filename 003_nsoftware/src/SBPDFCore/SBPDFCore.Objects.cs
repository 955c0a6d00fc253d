// SBPDFCore's object model, absent from the repo: written from its callers (the unit's own TElPDFCpxObj,
// TElPDFXRef, TElPDFRefSortedArray, TPDFEnd* and the PDF document classes): only the members they name.
using System;
using System.IO;
using System.Text;

namespace SBPDFCore
{
	public class EElPDFError : SBBaseClasses.ESecureBlackboxError
	{
		public EElPDFError(string AMessage) : base(AMessage) { }
		public EElPDFError(int AErrorCode, string AMessage) : base(AErrorCode, AMessage) { }
		public EElPDFError(int AErrorCode, string AMessageFormat, string Param1) : base(AErrorCode, AMessageFormat, Param1) { }
		public EElPDFError(int AErrorCode, int ASupplErrorCode, string AMessage) : base(AErrorCode, ASupplErrorCode, AMessage) { }
		public EElPDFError(int AErrorCode, string AMessage, Exception InnerException) : base(AErrorCode, AMessage, InnerException) { }
		public EElPDFError(int AErrorCode, string AMessage, bool AInsertErrorCodeToMessage) : base(AErrorCode, AMessage, AInsertErrorCodeToMessage) { }
		public EElPDFError(int AErrorCode, string AMessageFormat, int Param1) : base(AErrorCode, AMessageFormat, Param1) { }
		public EElPDFError(int AErrorCode, string AMessageFormat, string Param1, int Param2) : base(AErrorCode, AMessageFormat, Param1, Param2) { }
		public EElPDFError(int AErrorCode, string AMessageFormat, int Param1, string Param2) : base(AErrorCode, AMessageFormat, Param1, Param2) { }
		public EElPDFError(int AErrorCode, string AMessageFormat, int Param1, int Param2) : base(AErrorCode, AMessageFormat, Param1, Param2) { }
		public EElPDFError(int AErrorCode, string AMessageFormat, string Param1, string Param2) : base(AErrorCode, AMessageFormat, Param1, Param2) { }
		public EElPDFError(int AErrorCode, string AMessageFormat, string Param1, int Param2, int Param3) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3) { }
		public EElPDFError(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3) { }
		public EElPDFError(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3, int Param4) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3, Param4) { }
		public EElPDFError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1) { }
		public EElPDFError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1) { }
		public EElPDFError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, int Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2) { }
		public EElPDFError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, string Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2) { }
		public EElPDFError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1, string Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2) { }
	}

	public class EElPDFTypeError : EElPDFError
	{
		public EElPDFTypeError(int AErrorCode, string AMessageFormat, string Param1) : base(AErrorCode, AMessageFormat, Param1) { }
	}

	public enum TPDFStringEncoding { seBinary, seHexadecimal }

	public class TElPDFObject : SBBaseClasses.TSBDisposableBase
	{
		protected internal TElPDFFile FFile;
		protected internal TElPDFObject FParent;
		// Bytes written after the object (whitespace or line end).
		public byte[] After;

		public TElPDFObject(TElPDFFile Owner)
		{
			FFile = Owner;
		}

		public TElPDFObject Parent { get { return FParent; } }

		/// <summary>The object's serialized form.</summary>
		public byte[] Data { get { MemoryStream ms = new MemoryStream(); WriteBody(ms); return ms.ToArray(); } }

		public virtual TElPDFObject CreateCopy()
		{
			throw new EElPDFError(720897, "Failed to clone object");
		}

		protected internal virtual void WriteBody(Stream S) { }

		protected internal void WriteTo(Stream S)
		{
			WriteBody(S);
			if (After != null)
				S.Write(After, 0, After.Length);
		}

		protected internal static void WriteText(Stream S, string Text)
		{
			byte[] b = Encoding.ASCII.GetBytes(Text);
			S.Write(b, 0, b.Length);
		}
	}

	public class TElPDFNull : TElPDFObject
	{
		public TElPDFNull(TElPDFFile Owner) : base(Owner) { }
		public override TElPDFObject CreateCopy() { return new TElPDFNull(FFile); }
		protected internal override void WriteBody(Stream S) { WriteText(S, "null"); }
	}

	public class TElPDFBoolean : TElPDFObject
	{
		public bool Bool;
		public TElPDFBoolean(TElPDFFile Owner) : base(Owner) { }
		public override TElPDFObject CreateCopy() { TElPDFBoolean r = new TElPDFBoolean(FFile); r.Bool = Bool; return r; }
		protected internal override void WriteBody(Stream S) { WriteText(S, Bool ? "true" : "false"); }
	}

	public class TElPDFReal : TElPDFObject
	{
		public double Value;
		public TElPDFReal(TElPDFFile Owner) : base(Owner) { }
		public long IntValue { get { return (long)Value; } set { Value = value; } }
		public double RealValue { get { return Value; } set { Value = value; } }
		public override TElPDFObject CreateCopy() { TElPDFReal r = new TElPDFReal(FFile); r.Value = Value; return r; }
		protected internal override void WriteBody(Stream S)
		{
			WriteText(S, Value == Math.Floor(Value) ? ((long)Value).ToString(System.Globalization.CultureInfo.InvariantCulture) : Value.ToString("0.#####", System.Globalization.CultureInfo.InvariantCulture));
		}
	}

	public class TElPDFName : TElPDFObject
	{
		public string Name;
		public TElPDFName(TElPDFFile Owner) : base(Owner) { }
		public override TElPDFObject CreateCopy() { TElPDFName r = new TElPDFName(FFile); r.Name = Name; return r; }
		protected internal override void WriteBody(Stream S) { WriteText(S, "/" + Name); }
	}

	public class TElPDFString : TElPDFObject
	{
		public byte[] BinaryValue = new byte[0];
		public TPDFStringEncoding Encoding = TPDFStringEncoding.seBinary;
		public TElPDFString(TElPDFFile Owner) : base(Owner) { }
		public string Str
		{
			get { return SBUtils.__Global.StringOfBytes(BinaryValue); }
			set { BinaryValue = SBUtils.__Global.BytesOfString(value); }
		}
		public override TElPDFObject CreateCopy() { TElPDFString r = new TElPDFString(FFile); r.BinaryValue = (byte[])BinaryValue.Clone(); r.Encoding = Encoding; return r; }
		protected internal override void WriteBody(Stream S)
		{
			StringBuilder sb = new StringBuilder();
			if (Encoding == TPDFStringEncoding.seHexadecimal)
			{
				sb.Append('<');
				foreach (byte b in BinaryValue) sb.Append(b.ToString("X2"));
				sb.Append('>');
				WriteText(S, sb.ToString());
				return;
			}
			S.WriteByte((byte)'(');
			foreach (byte b in BinaryValue)
			{
				if (b == (byte)'(' || b == (byte)')' || b == (byte)'\\') S.WriteByte((byte)'\\');
				S.WriteByte(b);
			}
			S.WriteByte((byte)')');
		}
	}

	public class TElPDFArray : TElPDFObject
	{
		protected internal SBLists.ArrayList FList = new SBLists.ArrayList();
		// Bytes written between the items.
		public byte[] Between;
		// Bytes written before the array's first item.
		public byte[] Before;
		public TElPDFArray(TElPDFFile Owner) : base(Owner) { }
		public int Count { get { return FList.Count; } }
		public TElPDFObject this[long Index] { get { return FList[(int)Index] as TElPDFObject; } set { SetItem(Index, value); } }
		public virtual void SetItem(long Index, TElPDFObject v) { FList[(int)Index] = v; if (v != null) v.FParent = this; }
		public virtual void Add(TElPDFObject v) { FList.Add(v); if (v != null) v.FParent = this; }
		public virtual void Insert(TElPDFObject v, int Position) { FList.Insert(Position, v); if (v != null) v.FParent = this; }
		public virtual void Remove(TElPDFObject v) { FList.Remove(v); }
		public virtual void Clear() { FList.Clear(); }
		public override TElPDFObject CreateCopy()
		{
			TElPDFArray r = new TElPDFArray(FFile);
			r.Between = Between;
			for (int i = 0; i < Count; i++) r.Add(this[i].CreateCopy());
			return r;
		}
		protected internal override void WriteBody(Stream S)
		{
			WriteText(S, "[");
			for (int i = 0; i < Count; i++)
			{
				if (i > 0) { byte[] sp = Between ?? new byte[] { 32 }; S.Write(sp, 0, sp.Length); }
				this[i].WriteTo(S);
			}
			WriteText(S, "]");
		}
	}

	public class TElPDFDictionary : TElPDFObject
	{
		protected internal SBLists.ArrayList FNames = new SBLists.ArrayList();
		protected internal SBLists.ArrayList FValues = new SBLists.ArrayList();
		// Bytes written between the entries.
		public byte[] Between;
		public TElPDFDictionary(TElPDFFile Owner) : base(Owner) { }
		public int Count { get { return FNames.Count; } }

		public void Add(string Name, TElPDFObject Value)
		{
			FNames.Add(Name);
			FValues.Add(Value);
			if (Value != null) Value.FParent = this;
		}

		public void AddInt(string Name, long Value) { TElPDFReal r = new TElPDFReal(FFile); r.Value = Value; Add(Name, r); }
		public void AddBoolean(string Name, bool Value) { TElPDFBoolean r = new TElPDFBoolean(FFile); r.Bool = Value; Add(Name, r); }
		public void AddString(string Name, string Value) { TElPDFString r = new TElPDFString(FFile); r.Str = Value; Add(Name, r); }

		// With Replace an existing entry of the name is replaced, else it is kept and nothing is added.
		public void AddInt(string Name, long Value, bool Replace) { if (Replace || GetItemByName(Name) == null) SetItemByName(Name, new TElPDFReal(FFile) { Value = Value }); }
		public void AddBoolean(string Name, bool Value, bool Replace) { if (Replace || GetItemByName(Name) == null) SetItemByName(Name, new TElPDFBoolean(FFile) { Bool = Value }); }
		public void AddString(string Name, string Value, TPDFStringEncoding Encoding, bool Replace)
		{
			if (!Replace && GetItemByName(Name) != null) return;
			TElPDFString r = new TElPDFString(FFile);
			r.Str = Value;
			r.Encoding = Encoding;
			SetItemByName(Name, r);
		}

		/// <summary>The value of the Index-th entry.</summary>
		public TElPDFObject this[int Index] { get { return FValues[Index] as TElPDFObject; } }

		public TElPDFObject GetItemByName(string Name)
		{
			int i = FNames.IndexOf(Name);
			return i >= 0 ? FValues[i] as TElPDFObject : null;
		}

		public void SetItemByName(string Name, TElPDFObject Value)
		{
			int i = FNames.IndexOf(Name);
			if (i < 0) { Add(Name, Value); return; }
			FValues[i] = Value;
			if (Value != null) Value.FParent = this;
		}

		public void Remove(TElPDFObject Value)
		{
			int i = FValues.IndexOf(Value);
			if (i >= 0) { FNames.RemoveAt(i); FValues.RemoveAt(i); }
		}

		public void RemoveItemByName(string Name)
		{
			int i = FNames.IndexOf(Name);
			if (i >= 0) { FNames.RemoveAt(i); FValues.RemoveAt(i); }
		}

		public void Clear() { FNames.Clear(); FValues.Clear(); }

		public override TElPDFObject CreateCopy()
		{
			TElPDFDictionary r = new TElPDFDictionary(FFile);
			r.Between = Between;
			for (int i = 0; i < Count; i++) r.Add((string)FNames[i], (FValues[i] as TElPDFObject).CreateCopy());
			return r;
		}

		protected internal override void WriteBody(Stream S)
		{
			WriteText(S, "<<");
			for (int i = 0; i < Count; i++)
			{
				byte[] sp = Between ?? new byte[] { 32 };
				if (i > 0) S.Write(sp, 0, sp.Length);
				WriteText(S, "/" + (string)FNames[i] + " ");
				(FValues[i] as TElPDFObject).WriteTo(S);
			}
			WriteText(S, ">>");
		}
	}

	public class TElPDFStream : TElPDFObject
	{
		protected internal TElPDFDictionary FDict;
		// The stream's raw (encoded) content.
		public byte[] Stream = new byte[0];
		public TElPDFStream(TElPDFFile Owner) : base(Owner) { Dict = new TElPDFDictionary(Owner); }
		public TElPDFDictionary Dict { get { return FDict; } set { FDict = value; if (value != null) value.FParent = this; } }

		/// <summary>The stream's data with its /FlateDecode filter undone (other filters are left as they are).</summary>
		public byte[] DecompressedStream
		{
			get
			{
				TElPDFObject f = FDict.GetItemByName("Filter");
				if (f is TElPDFRef) f = (f as TElPDFRef).Obj == null ? null : (f as TElPDFRef).Obj.Obj;
				if (f is TElPDFArray && (f as TElPDFArray).Count == 1) f = (f as TElPDFArray)[0];
				if (!(f is TElPDFName) || (f as TElPDFName).Name != "FlateDecode")
					return Stream;
				MemoryStream ms = new MemoryStream();
				using (Org.BouncyCastle.Utilities.Zlib.ZInputStream z = new Org.BouncyCastle.Utilities.Zlib.ZInputStream(new MemoryStream(Stream)))
					z.CopyTo(ms);
				return ms.ToArray();
			}
		}
		public override TElPDFObject CreateCopy() { TElPDFStream r = new TElPDFStream(FFile); r.Dict = FDict.CreateCopy() as TElPDFDictionary; r.Stream = (byte[])Stream.Clone(); return r; }
		protected internal override void WriteBody(Stream S)
		{
			FDict.SetItemByName("Length", new TElPDFReal(FFile) { Value = Stream.Length });
			FDict.WriteTo(S);
			WriteText(S, "\nstream\n");
			S.Write(Stream, 0, Stream.Length);
			WriteText(S, "\nendstream");
		}
	}

	/// <summary>An indirect object "N G obj ... endobj".</summary>
	public class TElPDFIndirect : TElPDFCpxObj
	{
		protected internal TElPDFObject FObj;
		public int ObjNumber;
		public int GenNumber;
		protected internal bool FXrefAdded;
		protected internal long FOffset;
		public TElPDFIndirect(TElPDFFile Owner) : base(Owner) { }
		public TElPDFObject Obj { get { return FObj; } set { FObj = value; if (value != null) value.FParent = this; } }
		// Marks the object for the next incremental update.
		public void XrefAdd() { FXrefAdded = true; }
		protected internal bool FXrefFree;
		/// <summary>Frees the object: the next save writes it as a free cross-reference entry.</summary>
		public void XrefFree() { FXrefFree = true; }
		public bool XrefAdded() { return FXrefAdded; }
		protected internal override void WriteBody(Stream S)
		{
			WriteText(S, ObjNumber + " " + GenNumber + " obj\n");
			FObj.WriteTo(S);
			WriteText(S, "\nendobj\n");
		}
	}

	/// <summary>An indirect reference "N G R"; Obj resolves it through the owning file.</summary>
	public class TElPDFRef : TElPDFObject
	{
		protected internal int FObjNumber;
		protected internal int FGenNumber;
		public TElPDFRef(TElPDFFile Owner) : base(Owner) { }
		public int ObjNumber { get { return FObjNumber; } }
		public int GenNumber { get { return FGenNumber; } }
		public void SetNumbers(int ObjNum, int GenNum) { FObjNumber = ObjNum; FGenNumber = GenNum; }
		public TElPDFIndirect Obj { get { return FFile == null ? null : FFile.FindObj(FObjNumber, FGenNumber); } }
		public override TElPDFObject CreateCopy() { TElPDFRef r = new TElPDFRef(FFile); r.SetNumbers(FObjNumber, FGenNumber); return r; }
		protected internal override void WriteBody(Stream S) { WriteText(S, FObjNumber + " " + FGenNumber + " R"); }
	}

	/// <summary>A comment line of the file ("%...").</summary>
	public class TElPDFComment : TElPDFObject
	{
		public string Text = "";
		public TElPDFComment(TElPDFFile Owner) : base(Owner) { }
		protected internal override void WriteBody(Stream S) { WriteText(S, "%" + Text); }
	}

	// The unit's enums and event types (absent from the repo), written from their callers.

	public enum TSBPDFStandardType1Font { psfUnknown, psfTimesRoman, psfTimesBold, psfTimesItalic, psfTimesBoldItalic, psfHelvetica, psfHelveticaBold, psfHelveticaOblique, psfHelveticaBoldOblique, psfCourier, psfCourierBold, psfCourierOblique, psfCourierBoldOblique, psfSymbol, psfZapfDingbats }




	/// <summary>The standard security handler's crypt methods: none, RC4 (V2), AES-128 (AESV2), AES-256 (AESV3, AESV4 the ISO 32000-2 name).</summary>
	public enum TSBPDFSecurityHandlerEncryptionMethod { emNone, emUnknown, emV2, emAESV2, emAESV3, emAESV4 }

	public enum TSBPDFEncryptionSubject { esString, esStream }

	/// <summary>Called for each string or stream object when the document is encrypted or decrypted; false stops the walk.</summary>
	public delegate bool TSBPDFCallbackFunc(TElPDFObject Obj);

	public delegate void TSBPDFProgressEvent(object Sender, int Progress, ref bool Cancel);

	public delegate void TSBPDFCreateTemporaryStreamEvent(object Sender, ref Stream Stream, ref bool FreeOnFinish);

	public delegate void TSBPDFDecryptionInfoNeededEvent(object Sender);

	public enum TPDFXrefEntryType { etFree, etNormal, etObjStream }

	/// <summary>How the file is saved: changes appended as an incremental update, or the whole file rewritten.</summary>
	public enum TPDFAssembleType { atAppendChanges, atReassemble }
}
