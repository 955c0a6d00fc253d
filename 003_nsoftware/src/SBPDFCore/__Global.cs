// SBPDFCore's unit functions, absent from the repo: written from their callers (the PDF document in Pdf/*, the
// security handlers and the PDF engines): dictionary/array helpers, text strings (PDFDocEncoding or UTF-16BE), PDF
// dates, number formatting and Flate compression (zlib over BouncyCastle). Replaces __Global.Declarations.cs.
using System;
using System.Globalization;
using System.IO;
using System.Text;

namespace SBPDFCore
{
	public class __Global
	{
		// The unit's error texts are not in the repo, so it has no error table to register.
		public static void RegisterErrors()
		{
		}

		public static TElPDFObject UnwrapPDFObject(TElPDFObject Obj)
		{
			while (Obj is TElPDFRef || Obj is TElPDFIndirect)
				Obj = Obj is TElPDFRef ? ((Obj as TElPDFRef).Obj == null ? null : (Obj as TElPDFRef).Obj.Obj) : (Obj as TElPDFIndirect).Obj;
			return Obj;
		}

		static TElPDFObject Entry(TElPDFDictionary Dict, string Name, bool Required)
		{
			TElPDFObject o = Dict == null ? null : UnwrapPDFObject(Dict.GetItemByName(Name));
			if (o == null && Required)
				throw new EElPDFError("Required entry /" + Name + " not found");
			return o;
		}

		static T Typed<T>(TElPDFObject Obj, string Name, bool Required) where T : TElPDFObject
		{
			if (Obj != null && !(Obj is T) && Required)
				throw new EElPDFError("Entry /" + Name + " has a wrong type");
			return Obj as T;
		}

		public static TElPDFArray GetArrayObjectFromDictionary(TElPDFDictionary Dict, string Name, bool Required)
		{
			return Typed<TElPDFArray>(Entry(Dict, Name, Required), Name, Required);
		}

		public static TElPDFDictionary GetDictionaryObjectFromDictionary(TElPDFDictionary Dict, string Name, bool Required)
		{
			TElPDFObject o = Entry(Dict, Name, Required);
			if (o is TElPDFStream) o = (o as TElPDFStream).Dict;
			return Typed<TElPDFDictionary>(o, Name, Required);
		}

		public static int GetIntObjectFromDictionary(TElPDFDictionary Dict, string Name, int Default, bool Required)
		{
			TElPDFReal r = Typed<TElPDFReal>(Entry(Dict, Name, Required), Name, Required);
			return r == null ? Default : (int)r.IntValue;
		}

		public static double GetRealObjectFromDictionary(TElPDFDictionary Dict, string Name, double Default, bool Required)
		{
			TElPDFReal r = Typed<TElPDFReal>(Entry(Dict, Name, Required), Name, Required);
			return r == null ? Default : r.Value;
		}

		public static bool GetBooleanObjectFromDictionary(TElPDFDictionary Dict, string Name, bool Default, bool Required)
		{
			TElPDFBoolean b = Typed<TElPDFBoolean>(Entry(Dict, Name, Required), Name, Required);
			return b == null ? Default : b.Bool;
		}

		public static string GetNameObjectFromDictionary(TElPDFDictionary Dict, string Name, string Default, bool Required)
		{
			TElPDFName n = Typed<TElPDFName>(Entry(Dict, Name, Required), Name, Required);
			return n == null ? Default : n.Name;
		}

		public static byte[] GetStringObjectFromDictionary(TElPDFDictionary Dict, string Name, bool Required)
		{
			TElPDFString s = Typed<TElPDFString>(Entry(Dict, Name, Required), Name, Required);
			return s == null ? new byte[0] : s.BinaryValue;
		}

		public static void AddBooleanObjectToDictionary(TElPDFDictionary Dict, string Name, bool Value)
		{
			TElPDFBoolean b = new TElPDFBoolean(Dict.FFile);
			b.Bool = Value;
			Dict.SetItemByName(Name, b);
		}

		public static void AddIntObjectToDictionary(TElPDFDictionary Dict, string Name, long Value)
		{
			Dict.SetItemByName(Name, new TElPDFReal(Dict.FFile) { Value = Value });
		}

		public static void AddNameObjectToDictionary(TElPDFDictionary Dict, string Name, string Value)
		{
			Dict.SetItemByName(Name, new TElPDFName(Dict.FFile) { Name = Value });
		}

		public static TElPDFString AddStringObjectToDictionary(TElPDFDictionary Dict, string Name, byte[] Value, TPDFStringEncoding Encoding)
		{
			TElPDFString s = new TElPDFString(Dict.FFile);
			s.BinaryValue = Value ?? new byte[0];
			s.Encoding = Encoding;
			Dict.SetItemByName(Name, s);
			return s;
		}

		public static void AddReferenceToDictionary(TElPDFDictionary Dict, string Name, TElPDFRef Ref)
		{
			Dict.SetItemByName(Name, Ref);
		}

		// With Replace an existing entry of the name is replaced, else it is kept and nothing is added.
		public static void AddNameObjectToDictionary(TElPDFDictionary Dict, string Name, string Value, bool Replace)
		{
			if (Replace || Dict.GetItemByName(Name) == null) AddNameObjectToDictionary(Dict, Name, Value);
		}

		public static void AddIntObjectToDictionary(TElPDFDictionary Dict, string Name, long Value, bool Replace)
		{
			if (Replace || Dict.GetItemByName(Name) == null) AddIntObjectToDictionary(Dict, Name, Value);
		}

		public static void AddReferenceToDictionary(TElPDFDictionary Dict, string Name, TElPDFRef Ref, bool Replace)
		{
			if (Replace || Dict.GetItemByName(Name) == null) AddReferenceToDictionary(Dict, Name, Ref);
		}

		public static TElPDFString AddStringObjectToDictionary(TElPDFDictionary Dict, string Name, byte[] Value, TPDFStringEncoding Encoding, bool Replace)
		{
			if (!Replace && Dict.GetItemByName(Name) is TElPDFString) return Dict.GetItemByName(Name) as TElPDFString;
			return AddStringObjectToDictionary(Dict, Name, Value, Encoding);
		}

		public static TElPDFArray AddRectangleObjectToDictionary(TElPDFDictionary Dict, string Name, long A, long B, long C, long D)
		{
			TElPDFArray a = new TElPDFArray(Dict.FFile);
			foreach (long v in new[] { A, B, C, D }) AddIntObjectToArray(a, v);
			Dict.SetItemByName(Name, a);
			return a;
		}

		public static TElPDFArray AddRealRectangleObjectToDictionary(TElPDFDictionary Dict, string Name, double A, double B, double C, double D)
		{
			TElPDFArray a = new TElPDFArray(Dict.FFile);
			foreach (double v in new[] { A, B, C, D }) AddRealObjectToArray(a, v);
			Dict.SetItemByName(Name, a);
			return a;
		}

		public static void AddIntObjectToArray(TElPDFArray Arr, long Value)
		{
			Arr.Add(new TElPDFReal(Arr.FFile) { Value = Value });
		}

		public static void AddRealObjectToArray(TElPDFArray Arr, double Value)
		{
			Arr.Add(new TElPDFReal(Arr.FFile) { Value = Value });
		}

		public static void AddNameObjectToArray(TElPDFArray Arr, string Value)
		{
			Arr.Add(new TElPDFName(Arr.FFile) { Name = Value });
		}

		public static void AddStringObjectToArray(TElPDFArray Arr, byte[] Value, TPDFStringEncoding Encoding)
		{
			TElPDFString s = new TElPDFString(Arr.FFile);
			s.BinaryValue = Value ?? new byte[0];
			s.Encoding = Encoding;
			Arr.Add(s);
		}

		public static TElPDFStream CreateStream(TElPDFFile File)
		{
			return new TElPDFStream(File);
		}

		/// <summary>Deflates the stream's data (zlib) and sets /Filter /FlateDecode; a stream already filtered stays as it is.</summary>
		public static void CompressStream(TElPDFStream Stream, bool Force)
		{
			if (Stream.Dict.GetItemByName("Filter") != null && !Force)
				return;
			MemoryStream ms = new MemoryStream();
			using (Org.BouncyCastle.Utilities.Zlib.ZOutputStream z = new Org.BouncyCastle.Utilities.Zlib.ZOutputStream(ms, Org.BouncyCastle.Utilities.Zlib.JZlib.Z_BEST_COMPRESSION))
				z.Write(Stream.Stream, 0, Stream.Stream.Length);
			Stream.Stream = ms.ToArray();
			AddNameObjectToDictionary(Stream.Dict, "Filter", "FlateDecode");
		}

		// PDFDocEncoding 0x80-0xA0 (the rest of 0x20-0xFF is Latin-1).
		static readonly char[] DocEncodingHigh = {
			'\u2022', '\u2020', '\u2021', '\u2026', '\u2014', '\u2013', '\u0192', '\u2044', '\u2039', '\u203A', '\u2212', '\u2030', '\u201E', '\u201C', '\u201D', '\u2018',
			'\u2019', '\u201A', '\u2122', '\uFB01', '\uFB02', '\u0141', '\u0152', '\u0160', '\u0178', '\u017D', '\u0131', '\u0142', '\u0153', '\u0161', '\u017E', '\uFFFD', '\u20AC' };

		/// <summary>A PDF text string: UTF-16BE after FE FF, UTF-8 after EF BB BF, else PDFDocEncoding.</summary>
		public static string DecodeTextString(byte[] Value)
		{
			if (Value == null || Value.Length == 0)
				return "";
			if (Value.Length >= 2 && Value[0] == 0xFE && Value[1] == 0xFF)
				return Encoding.BigEndianUnicode.GetString(Value, 2, Value.Length - 2);
			if (Value.Length >= 3 && Value[0] == 0xEF && Value[1] == 0xBB && Value[2] == 0xBF)
				return Encoding.UTF8.GetString(Value, 3, Value.Length - 3);
			StringBuilder sb = new StringBuilder(Value.Length);
			foreach (byte b in Value)
				sb.Append(b >= 0x80 && b <= 0xA0 ? DocEncodingHigh[b - 0x80] : (char)b);
			return sb.ToString();
		}

		/// <summary>PDFDocEncoding when every character has a code there, else FE FF and UTF-16BE.</summary>
		public static byte[] EncodeTextString(string Value)
		{
			Value = Value ?? "";
			byte[] r = new byte[Value.Length];
			for (int i = 0; i < Value.Length; i++)
			{
				char c = Value[i];
				int k = Array.IndexOf(DocEncodingHigh, c);
				if (c < 0x80 || (c > 0xA0 && c <= 0xFF))
					r[i] = (byte)c;
				else if (k >= 0 && c != '\uFFFD')
					r[i] = (byte)(0x80 + k);
				else
				{
					byte[] u = Encoding.BigEndianUnicode.GetBytes(Value);
					byte[] w = new byte[u.Length + 2];
					w[0] = 0xFE; w[1] = 0xFF;
					u.CopyTo(w, 2);
					return w;
				}
			}
			return r;
		}

		/// <summary>"D:YYYYMMDDHHmmSS": with AdjustToUTC the UTC time and "Z", else the local time and its "+HH'mm'" offset.</summary>
		public static string EncodePDFDate(DateTime Value, bool AdjustToUTC)
		{
			if (AdjustToUTC)
				return "D:" + Value.ToUniversalTime().ToString("yyyyMMddHHmmss", CultureInfo.InvariantCulture) + "Z";
			DateTime local = Value.Kind == DateTimeKind.Utc ? Value.ToLocalTime() : Value;
			TimeSpan off = TimeZoneInfo.Local.GetUtcOffset(local);
			return "D:" + local.ToString("yyyyMMddHHmmss", CultureInfo.InvariantCulture) + (off < TimeSpan.Zero ? "-" : "+") +
				Math.Abs(off.Hours).ToString("D2") + "'" + Math.Abs(off.Minutes).ToString("D2") + "'";
		}

		/// <summary>Reads "D:YYYY[MM[DD[HH[mm[SS]]]]][Z|+HH'mm'|-HH'mm']" and returns the UTC time (empty on a bad date).</summary>
		public static DateTime DecodePDFDate(string Value)
		{
			string s = (Value ?? "").Trim();
			if (s.StartsWith("D:")) s = s.Substring(2);
			int[] part = { 0, 1, 1, 0, 0, 0 };
			int[] len = { 4, 2, 2, 2, 2, 2 };
			int pos = 0;
			for (int i = 0; i < 6 && pos + len[i] <= s.Length && char.IsDigit(s[pos]); i++)
			{
				if (!int.TryParse(s.Substring(pos, len[i]), NumberStyles.None, CultureInfo.InvariantCulture, out part[i]))
					return DateTime.MinValue;
				pos += len[i];
			}
			if (pos < 4)
				return DateTime.MinValue;
			DateTime r;
			try { r = new DateTime(part[0], part[1], part[2], part[3], part[4], part[5], DateTimeKind.Utc); }
			catch (ArgumentException) { return DateTime.MinValue; }
			if (pos < s.Length && (s[pos] == '+' || s[pos] == '-'))
			{
				string off = s.Substring(pos + 1).Replace("'", "");
				int oh = 0, om = 0;
				if (off.Length >= 2) int.TryParse(off.Substring(0, 2), out oh);
				if (off.Length >= 4) int.TryParse(off.Substring(2, 2), out om);
				TimeSpan ts = new TimeSpan(oh, om, 0);
				r = s[pos] == '+' ? r - ts : r + ts;
			}
			return r;
		}

		/// <summary>A real number as PDF writes it: invariant, no exponent, at most five decimals.</summary>
		public static string FormatPDFDouble(double Value)
		{
			return Value.ToString("0.#####", CultureInfo.InvariantCulture);
		}
	}

	/// <summary>Gives the unit's functions the class name callers reach them through.</summary>
	public class Unit : __Global
	{
	}
}
