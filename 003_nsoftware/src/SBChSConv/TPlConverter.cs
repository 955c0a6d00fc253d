using System;
using System.IO;
using System.Text;

// Written from its callers (SBMIME.TElConverter; the header assemblers convert "utf-16" text to the message charset and back):
// the charset converter of the SBChSConv unit, absent from the first commit. The charsets are the platform's encodings
// (System.Text.Encoding by name); the unit's own charset tables (cs* units, TPlCharset) are not used.
namespace SBChSConv
{
	public partial class TPlConverter : SBBaseClasses.TSBDisposableBase
	{
		protected string FSrcCharsetName = "";
		protected string FDstCharsetName = "";

		public TPlConverter() : base()
		{
		}

		public TPlConverter(string SrcCharset, string DstCharset) : base()
		{
			FSrcCharsetName = SrcCharset ?? "";
			FDstCharsetName = DstCharset ?? "";
		}

		public TPlConverter(SBChSConvBase.IPlCharset SrcCharset, SBChSConvBase.IPlCharset DstCharset) : base()
		{
			FSrcCharsetName = SrcCharset == null ? "" : SrcCharset.GetName();
			FDstCharsetName = DstCharset == null ? "" : DstCharset.GetName();
		}

		public string SrcCharsetName { get { return FSrcCharsetName; } set { FSrcCharsetName = value ?? ""; } }

		public string DstCharsetName { get { return FDstCharsetName; } set { FDstCharsetName = value ?? ""; } }

		/// <summary>The encoding of a charset name; empty names are 8-bit bytes (ISO-8859-1). Unknown names raise.</summary>
		public static Encoding GetCharsetEncoding(string Name)
		{
			if (string.IsNullOrEmpty(Name)) return Encoding.GetEncoding("iso-8859-1");
			SBChSConvCharsets.__Global.Initialize();
			return Encoding.GetEncoding(Name.Trim());
		}

		/// <summary>Reads Source from its position to the end as text in the source charset and writes it to Dest in the
		/// destination charset. MaxChars &gt; 0 limits the characters converted.</summary>
		public void Convert(Stream Source, Stream Dest, short Options, int MaxChars)
		{
			MemoryStream all = new MemoryStream();
			Source.CopyTo(all);
			string text = GetCharsetEncoding(FSrcCharsetName).GetString(all.GetBuffer(), 0, (int)all.Length);
			if (MaxChars > 0 && text.Length > MaxChars) text = text.Substring(0, MaxChars);
			byte[] outBytes = GetCharsetEncoding(FDstCharsetName).GetBytes(text);
			Dest.Write(outBytes, 0, outBytes.Length);
		}

		/// <summary>Source bytes in the source charset to Dest in the destination charset.</summary>
		public void Convert(byte[] Source, out byte[] Dest, short Options)
		{
			MemoryStream m = new MemoryStream();
			Convert(new MemoryStream(Source ?? new byte[0], false), m, Options, 0);
			Dest = m.ToArray();
		}
	}
}
