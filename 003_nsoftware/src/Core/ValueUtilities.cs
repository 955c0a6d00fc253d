/*
 * Static helpers for the rest of the program: small constants, error raising, string splitting and
 * joining, parsing of names with a bracketed suffix, one-element arrays used as by-reference
 * boxes, array resizing, file access, and number and date conversions. Most of them build on each
 * other. IndexOfOrdinal and SubstringSafe sit under the split and bracket parsers, and ParseInt
 * sits under the list parser. ParseDateTime tries a culture parse, then the compact digit form
 * built by ParseDatePart and ParseTimePart, then a lenient parse, and last a numeric value. The
 * date from DateFromDouble(0) serves as the "no date" marker for formatting and parsing, and the
 * class keeps no state of its own.
 */
using System;
using System.Globalization;
using System.IO;
namespace Core
{
    public partial class ValueUtilities
    {
        /// <summary>
        /// Zero and One stand in for literal 0 and 1 throughout the class, so index arithmetic
        /// below reads as calls.
        /// </summary>
        public static int Zero() { int a = 0; return a;}
        public static int One() { int a = 1; return a;}
        public static string Empty() { string a = ""; return a;}
        public static bool IsNullOrEmptyString(string a) { bool b; b = string.IsNullOrEmpty(a); return b;}
        /// <summary>
        /// ResizeBytes with a size of zero always allocates, so each call returns a fresh
        /// zero-length array rather than a shared one.
        /// </summary>
        public static byte[] EmptyBytes()
        { byte[] a = null; a = ResizeBytes(a, Zero()); return a;}
        /// <summary>
        /// The marker date is whatever DateFromDouble maps 0 to; IsZeroDate tests a value by
        /// converting it back and comparing with 0.
        /// </summary>
        public static DateTime ZeroDate()
        { DateTime a; a = DateFromDouble(0); return a; }
        public static bool IsZeroDate(DateTime a)
        { bool b; b = DateTimeToDouble(a) == 0; return b; }
        public static void ThrowError(string a)
        {throw new SecureBlackboxErrorBase(a);}
        public static void ThrowFormatted(string a, params object[] b)
        {throw new SecureBlackboxErrorBase(string.Format(a, b));}
        /// <summary>
        /// The code is added to the message in decimal and as eight uppercase hex digits, so code
        /// 255 with "Bad" gives "Bad (255/0x000000FF)", and -1 shows as 0xFFFFFFFF.
        /// </summary>
        public static void ThrowWithCode(int a, string b)
        { string c; c = b + " (" + IntToString(a) + "/0x" + ToHexString(a, 8) + ")"; throw new SecureBlackboxErrorBase(a, c); }
        public static void ThrowFormattedWithCode(int a, string b, params object[] c)
        { string d; d = string.Format(b, c) + " (" + IntToString(a) + "/0x" + ToHexString(a, 8) + ")"; throw new SecureBlackboxErrorBase(a, d); }
        public static void ThrowNotSupported()
        { throw new SecureBlackboxErrorBase("The method is not supported on current platform"); }
        public static void ThrowNotImplemented()
        { throw new SecureBlackboxErrorBase("The method is not yet implemented"); }
        public static void ThrowPropertyMissing()
        { throw new SecureBlackboxErrorBase("Property missing on current platform"); }
        public static void ThrowInvalidObjectType()
        { throw new SecureBlackboxErrorBase("Invalid object type"); }
        public static void ThrowContainerExpected()
        { throw new SecureBlackboxErrorBase("Container object expected"); }
        public static void ThrowAbstractError()
        { throw new SecureBlackboxErrorBase("Abstract error"); }
        /// <summary>
        /// The context text is added only when it is non-empty, so index 5 with "items" gives
        /// "Index out of bounds(5) (items)".
        /// </summary>
        public static void ThrowIndexOutOfBounds(int a, string b)
        { string c; c = "Index out of bounds(" + IntToString(a) + ")"; if (!IsNullOrEmptyString(b))c += " (" + b + ")"; throw new SecureBlackboxErrorBase(c); }
        /// <summary>
        /// The marker date formats as an empty string, and whole-second values omit the fraction;
        /// FFF also drops trailing zeros, so 120 ms prints as ".12".
        /// </summary>
        public static string FormatDateTime(DateTime a)
        { string b; if (IsZeroDate(a)) b = Empty(); else if (a.Millisecond == 0) b = a.ToString("yyyy-MM-dd HH:mm:ss"); else b = a.ToString("yyyy-MM-dd HH:mm:ss.FFF"); return b; }
        /// <summary>
        /// Empty input yields the marker date, and each later attempt runs only when the earlier
        /// one gives the marker. A numeric string is read by ParseDouble (current culture, then
        /// dot-decimal) and mapped through DateFromDouble. Any failure there becomes an error
        /// quoting the input.
        /// </summary>
        public static DateTime ParseDateTime(string a)
        { DateTime b; if (IsNullOrEmptyString(a)) { b = ZeroDate(); return b; } if (DateTime.TryParse(a, out b)) return b; b = ParseDateTimeCombined(a); if (! IsZeroDate(b)) return b; b = ParseDateLenient(a); if (! IsZeroDate(b)) return b; try { b = DateFromDouble(ParseDouble(a)); } catch (Exception) { ThrowError("Cannot convert \"" + a + "\" to date/time"); } return b; }
        /// <summary>
        /// The caller's reference is cleared before Dispose runs, so the variable is already null
        /// even if Dispose throws; objects that are not IDisposable are just dropped.
        /// </summary>
        public static void DisposeAndNull(ref object a)
        { object b; b = a;if (b == null)return; a = null; if (b is IDisposable)(b as IDisposable)?.Dispose(); b = null; }
        /// <summary>
        /// Null becomes an empty string, so callers can chain string calls on the result.
        /// </summary>
        public static string TrimOrEmpty(string a)
        { string b; if (a == null)b = Empty(); else b = a.Trim(); return b; }
        /// <summary>
        /// Works in two passes over the same loop, first counting fields to size the array, then
        /// filling it. The index runs one past the last character, and that extra position acts as
        /// a closing separator so the last field is emitted. With c true empty fields are skipped:
        /// "a,,b" gives ["a","","b"] when c is false and ["a","b"] when c is true. Empty input
        /// gives an empty array, or one empty string when c is false.
        /// </summary>
        public static string[] SplitByChar(string a, char b, bool c)
        { int d, e, f, g, h, k; string[] i = null; if (IsNullOrEmptyString(a)) { if (c)i = ResizeStrings(i, Zero()); else { i = ResizeStrings(i, One()); i[Zero()] = Empty(); }return i; } k = Zero(); g = Zero(); h = a.Length; d = h - One(); e = h + Zero(); for (f = Zero(); f <= e; f++) { if (((f > d)||(a[f] == b))) { if ((c ? f > g : true)) k++; g = f + One(); } } i = ResizeStrings(i, k); k = Zero(); g = Zero(); e = h + Zero(); for (f = Zero(); f <= e; f++) { if (((f > d)||(a[f] == b))) { if ((c ? f > g : true)) { if (f == g) i[k] = Empty(); else i[k] = SubstringSafe(a, g, f - g); k++; } g = f + One(); } } return i; }
        /// <summary>
        /// Each pass cuts at the next ordinal match and keeps the rest; when none is left the
        /// remainder becomes the last piece. "a::" split on "::" gives ["a",""], or ["a"] when c is
        /// true. If c skips every piece the result stays null, not an empty array.
        /// </summary>
        public static string[] SplitByString(string a, string b, bool c)
        { if((IsNullOrEmptyString(b))) ThrowError("Separator cannot be empty"); int d, e; string f = a, g; bool h = false; string[] i = null; do { d = IndexOfOrdinal(f, b); if(d<Zero()) { g = f; f = Empty(); h = true; } else { g = SubstringSafe(f, Zero(), d - Zero()); f = SubstringFrom(f, d + b.Length); } if (((g?.Length ?? Zero()) > Zero()) || !c) { e = (i != null ? i.Length : Zero()); i = ResizeStrings(i, e+1); i[e] = g; } } while (!h); return i; }
        /// <summary>
        /// A separator is added only after a non-empty accumulated string, so leading empty items
        /// vanish: ["","a","b"] gives "a,b", while ["a","","b"] gives "a,,b".
        /// </summary>
        public static string JoinStrings(string[] a, char b)
        { int c; string d; d = Empty(); if ((a?.Length ?? Zero()) == Zero()) return d; for (c = Zero(); c < a?.Length; c++) { if (!IsNullOrEmptyString(d)) d = d + new string(b, One()); d = d + a[c]; } return d; }
        /// <summary>
        /// Same joining rule as JoinStrings over the first c items, with c clamped to the array
        /// length; zero or a negative c gives an empty string.
        /// </summary>
        public static string JoinFirstItems(string[] a, char b, int c)
        { int d; string e; e = Empty(); if ((c == Zero()) || ((a?.Length ?? Zero()) == Zero())) return e; if (c > a?.Length) c = a?.Length ?? Zero(); for (d = Zero(); d < c; d++) { if (!IsNullOrEmptyString(e)) e = e + new string(b, One()); e = e + a[d]; } return e; }
        /// <summary>
        /// Compares under the current culture, so the result can differ between machines for
        /// letters whose case mapping is culture-specific.
        /// </summary>
        public static bool EqualsIgnoreCase(string a, string b)
        { bool c; c = string.Equals(a, b, System.StringComparison.CurrentCultureIgnoreCase); return c; }
        /// <summary>
        /// Splits on commas (char 44), skipping empty fields. A field with a hyphen (char 45) and
        /// non-empty text on both sides is a range, and any other field goes to ParseInt. The array
        /// starts with one slot per field and grows by high minus low for each range. So "1,3-5"
        /// gives [1,3,4,5], and "-5" is a plain negative because its left side is empty. Every
        /// failure, including a reversed range, is reported as an invalid range of the whole input.
        /// </summary>
        public static int[] ParseIntegerList(string a)
        { int b, c, d, e, f, g; string[] h; string i, j = null, k = null; bool l; int[] m = null; try { h = SplitByChar(a, (char)44, true); m = ResizeInts(m, h?.Length ?? Zero()); d = Zero(); for (b = Zero(); b < h?.Length; b++) { i = TrimOrEmpty(h[b]); l = false; e = IndexOfOrdinal(i, new string((char)45, One())); if (e >= Zero()) { j = TrimOrEmpty(SubstringSafe(i, Zero(), e - Zero())); k = TrimOrEmpty(SubstringSafe(i, e + One(), i.Length - e - One())); if (((j != Empty()) && (k != Empty())))l = true; } if (l) { f = ParseInt(j); g = ParseInt(k); if (g < f) ThrowError("Invalid integer range: " + a); 	m = ResizeInts(m, m.Length + g - f); for (c = f; c <= g; c++) { m[d] = c; d++; } } else { m[d] = ParseInt(i); 	d++; } } } catch (Exception) { ThrowError("Invalid integer range: " + a); } return m; }
        /// <summary>
        /// Only strings of at least four characters ending in ']' (char 93) are split. "Item[ 3 ]"
        /// gives ["Item","3"], and any other input gives [input, ""].
        /// </summary>
        public static string[] SplitBracketSuffix(string a)
        { int b; string[] c = null; c = ResizeStrings(c, 2); c[Zero()] = a; c[One()] = Empty(); if (((a?.Length ?? Zero()) < 4) || (a[(a?.Length ?? Zero()) - One()] != (char)93)) return c; b = IndexOfOrdinal(a, "["); if (b >= Zero()) { c[Zero()] = TrimOrEmpty(SubstringSafe(a, Zero(), b)); c[One()] = TrimOrEmpty(SubstringSafe(a, Zero() + One() + b, (a?.Length ?? Zero()) - One() - b - One())); } return c; }
        /// <summary>
        /// Uses the same ending-bracket rule as SplitBracketSuffix but returns just the trimmed
        /// part before '[' (char 91), or the input unchanged.
        /// </summary>
        public static string ExtractBaseName(string a)
        { int b; string c; c = a; if (((a?.Length ?? Zero()) < 4) || (a[(a?.Length ?? Zero()) - One()] != (char)93)) return c; b = IndexOfOrdinal(a, new string((char)91, One())); if (b >= Zero()) { c = TrimOrEmpty(SubstringSafe(a, Zero(), b)); } return c; }
        /// <summary>
        /// Returns the trimmed text between '[' and the final ']'. When b is true and that text is
        /// longer than one character, one pair of matching single (39) or double (34) quotes is
        /// removed, so "Key['abc']" gives "abc". Names without the bracket form give an empty
        /// string.
        /// </summary>
        public static string ExtractBracketValue(string a, bool b = true)
        { int c; char d; string e; e = Empty(); if (((a?.Length ?? Zero()) < 4) || (a[(a?.Length ?? Zero()) - One()] != (char)93)) return e; c = IndexOfOrdinal(a, new string((char)91, One())); if (c < Zero()) return e; e = TrimOrEmpty(SubstringSafe(a, c + One(), (a?.Length ?? Zero()) - One() - c - One())); if ((b && ((e?.Length ?? Zero()) > One()))) { d = e[Zero()]; if (((((d == 39) || (d == 34))&&(e[(e?.Length ?? Zero()) - One()] == d)))) e = TrimOrEmpty(SubstringSafe(e, Zero() + One(), (e?.Length ?? Zero()) - 2)); } return e; }
        /// <summary>
        /// Quotes are kept here, and a name without brackets gives an empty value, which ParseInt
        /// rejects with an error.
        /// </summary>
        public static int ExtractBracketInt(string a)
        { int b; b = ParseInt(ExtractBracketValue(a, false)); return b; }
        public static bool HasBracketIndex(string a)
        { bool b; b = false; if (((a?.Length ?? Zero()) < 4) || (a[(a?.Length ?? Zero()) - One()] != (char)93)) return b; b = IndexOfOrdinal(a, new string((char)91, One())) >= Zero(); return b; }
        /// <summary>
        /// The Pack methods wrap a value in a one-element array that a callee can write back into;
        /// each Unpack requires exactly one element and raises an error for null or any other
        /// length.
        /// </summary>
        public static int[] PackInt(int a)
        { int[] b = null; b = new int[One()]; b[Zero()] = a; return b; }
        public static int UnpackInt(int[] a)
        { if ((a?.Length ?? Zero()) != One()) ThrowError("Cannot unpack by-reference integer variable"); int b; b = a[Zero()]; return b; }
        public static long[] PackLong(long a) 
        { long[] b = null; b = new long[One()]; b[Zero()] = a; return b; }
        public static long UnpackLong(long[] a)
        { if ((a?.Length ?? Zero()) != One()) throw new SecureBlackboxErrorBase("Cannot unpack by-reference 64-bit integer variable"); long b; b = a[Zero()]; return b; }
        public static bool[] PackBool(bool a)
        { bool[] b = null; b = new bool[One()]; b[Zero()] = a; return b; }
        public static bool UnpackBool(bool[] a)
        { if ((a?.Length ?? Zero()) != One()) ThrowError("Cannot unpack by-reference boolean variable"); bool b; b = a[Zero()]; return b; }
        public static string[] PackString(string a)
        { string[] b = null; b = new string[One()]; b[Zero()] = a; return b; }
        public static string UnpackString(string[] a)
        { if((a?.Length ?? Zero()) != One()) ThrowError("Cannot unpack by-reference string variable"); string b; b = a[Zero()]; return b; }
        /// <summary>
        /// The int is cast to short, which in the default unchecked context keeps the low 16 bits,
        /// so 70000 is stored as 4464.
        /// </summary>
        public static short[] PackShort(int a)
        { short[] b = null; b = new short[One()]; b[Zero()] = (short)a; return b; }
        public static short UnpackShort(short[] a)
        { if((a?.Length ?? Zero()) != One()) ThrowError("Cannot unpack by-reference integer variable"); short b; b = a[Zero()]; return b; }
        public static DateTime[] PackDateTime(DateTime a)
        { DateTime[] b = null; b = new DateTime[One()]; b[Zero()] = a; return b; }
        public static DateTime UnpackDateTime(DateTime[] a)
        { if((a?.Length ?? Zero()) != One()) ThrowError("Cannot unpack by-reference date-time variable"); DateTime b; b = a[Zero()]; return b; }
        /// <summary>
        /// Size zero always yields a new empty array. A matching length returns the same instance.
        /// Otherwise Array.Resize builds a new array that keeps the common prefix and zero-fills
        /// the rest, and a null source just gets a new zeroed array.
        /// </summary>
        public static byte[] ResizeBytes(byte[] a, int b)
        { byte[] c; if (b == Zero()) c = new byte[Zero()]; else {
                if ((a?.Length ?? Zero()) == b)c = a;
                else { Array.Resize(ref a, b); c = a; }
            } return c; }
        /// <summary>
        /// Array.Resize creates the array when it is null and throws on a negative size; the same
        /// holds for the three resizers below.
        /// </summary>
        public static bool[] ResizeBools(bool[] a, int b) { Array.Resize(ref a, b); bool[] c = a; return c;}
        public static int[] ResizeInts(int[] a, int b) { Array.Resize(ref a, b); int[] c = a; return c; }
        public static string[] ResizeStrings(string[] a, int b) { Array.Resize(ref a, b); string[] c = a; return c; }
        public static byte[][] ResizeByteArrays(byte[][] a, int b) { Array.Resize(ref a, b); byte[][] c = a; return c; }
        /// <summary>
        /// The caller owns the returned stream and must dispose it; a missing file makes the
        /// FileStream constructor throw.
        /// </summary>
        public static Stream OpenFileRead(string a) { Stream b; b = new FileStream(a, FileMode.Open, FileAccess.Read); return b; }
        /// <summary>
        /// FileMode.Create truncates an existing file to zero length before writing.
        /// </summary>
        public static Stream CreateFileWrite(string a) { Stream b; b = new FileStream(a, FileMode.Create); return b; }
        public static bool FileExists(string a)
        { bool b = false; b = File.Exists(a); return b;}
        /// <summary>
        /// File.Delete does not throw for a file that does not exist, so a missing file still
        /// reports true; only an exception such as a locked file or denied access gives false.
        /// </summary>
        public static bool TryDeleteFile(string a)
        { bool b = false; try { File.Delete(a); b = true; } catch (Exception) { b = false; }; return b;}
        public static string GetFileName(string a) { string b = ""; b = Path.GetFileName(a); return b; }
        /// <summary>
        /// Returns -1 both when the file does not exist and when reading its length throws.
        /// </summary>
        public static long GetFileSize(string a)
        { long b = 0; FileInfo c = new FileInfo(a); if (c.Exists) { try { b = c.Length; } catch (Exception) { b = -1L;}; }else b = -1L; return b; }
        public static string FormatString(string a, params object[] b)
        { string c; c = string.Format(a, b); return c; }
        /// <summary>
        /// A null string to search gives -1 instead of throwing; the comparison is ordinal, so it
        /// is culture-independent and case-sensitive.
        /// </summary>
        public static int IndexOfOrdinal(string a, string b) { int c; if (a == null) c = Zero() - One(); else c = a.IndexOf(b, StringComparison.Ordinal); return c; }
        public static int IndexOfOrdinalFrom(string a, string b, int c) { int d; if (a == null) d = Zero() - One(); else d = a.IndexOf(b, c, StringComparison.Ordinal); return d; }
        /// <summary>
        /// A start past the last character yields an empty string, so cutting after a separator
        /// that ends the text gives "".
        /// </summary>
        public static string SubstringFrom(string a, int b) { string c; if ((a == null)||(b > a.Length - One())) c = Empty(); else c = a.Substring(b); return c; }
        /// <summary>
        /// The length is clamped to the end of the string, so ("abcdef", 4, 10) gives "ef".
        /// int.MaxValue is tested on its own because adding it to a positive start would overflow
        /// to a negative number and skip the clamp.
        /// </summary>
        public static string SubstringSafe(string a, int b, int c)
        { int d; string e; if (a == null) e = Empty(); else if (b > a.Length - One()) e = Empty(); else { d = a.Length - One(); if ((b + c > d)||(c == int.MaxValue)) e = a.Substring(b); else e = a.Substring(b, c); } return e; }
        /// <summary>
        /// Pads to b uppercase hex digits; negative values print in two's complement, so -1 with 8
        /// gives "FFFFFFFF".
        /// </summary>
        public static string ToHexString(int a, int b) { string c; c = a.ToString("X" + b.ToString()); return c; }
        public static string IntToString(int a) { string b; b = a.ToString(); return b; }
        public static string LongToString(long a) { string b; b = a.ToString(); return b; }
        /// <summary>
        /// A leading '$' marks hexadecimal, so "$1F" gives 31 and "$FFFFFFFF" gives -1. Other text
        /// goes to Convert.ToInt32, which throws on bad format or overflow.
        /// </summary>
        public static int ParseInt(string a)
        { if (IsNullOrEmptyString(a)) ThrowError("Invalid integer value: " + a); int b; if (a[Zero()] != '$') b = Convert.ToInt32(a); else b = Convert.ToInt32(a.Substring(One()), 16); return b; }
        /// <summary>
        /// Follows the same '$' rule as ParseInt, but empty input and any conversion failure return
        /// the default b instead of throwing.
        /// </summary>
        public static long ParseLongOrDefault(string a, long b)
        { try
            { if ((a?.Length ?? Zero()) > Zero()) { if (a[Zero()] != '$') return Convert.ToInt64(a); else return Convert.ToInt64(a.Substring(One()), 16); } else return b; }
            catch (Exception)
            { return b; } }
        public static long ParseLong(string a)
        { if (IsNullOrEmptyString(a)) ThrowError("Invalid integer value: " + a); long b; if (a[Zero()] != '$') b = Convert.ToInt64(a); else b = Convert.ToInt64(a.Substring(One()), 16); return b; }
        /// <summary>
        /// Tries the current culture first and, if that throws, the dot-decimal culture; if the
        /// second parse also fails its exception propagates.
        /// </summary>
        public static double ParseDouble(string a) { try { return Double.Parse(a); } catch (Exception) { return ParseDoubleInvariant(a); } }
        /// <summary>
        /// CommonHelpers.DotDecimalCulture is created on first use, so these invariant routines
        /// work without setup by the caller.
        /// </summary>
        public static double ParseDoubleInvariant(string a) { if (CommonHelpers.DotDecimalCulture == null) CommonHelpers.InitDotDecimalCulture(); return Double.Parse(a, NumberStyles.Float, CommonHelpers.DotDecimalCulture); }
        public static string DoubleToString(double a) { string b; b = a.ToString(); return b; }
        public static string DoubleToStringInvariant(double a) { if (CommonHelpers.DotDecimalCulture == null) CommonHelpers.InitDotDecimalCulture(); string b; b = a.ToString(CommonHelpers.DotDecimalCulture); return b; }
        /// <summary>
        /// Unlike bool.ToString, which gives "True" and "False", this returns lowercase text.
        /// </summary>
        public static string BoolToString(bool a) { string b; if (a) b = "true"; else b = "false"; return b; }
        public static string ToLowerSafe(string a) { string b; if (a == null) b = Empty(); else b = a.ToLower(); return b; }
        public static void CopyBytes(byte[] a, int b, byte[] c, int d, int e) { Array.Copy(a, b, c, d, e); }
        /// <summary>
        /// A null source has length 0, and CopyBytesRange returns a new empty array for that
        /// without reading the source.
        /// </summary>
        public static byte[] CloneBytes(byte[] a)
        { byte[] b; b = CopyBytesRange(a, Zero(), a?.Length ?? Zero()); return b; }
        /// <summary>
        /// A zero count returns a new empty array without touching a; otherwise Array.Copy throws
        /// if the range runs past the source.
        /// </summary>
        public static byte[] CopyBytesRange(byte[] a, int b, int c)
        { byte[] d; if (c == Zero()) d = new byte[Zero()]; else { d = new byte[c]; Array.Copy(a, b, d, Zero(), d?.Length ?? Zero()); } return d; }
        protected internal static DateTime DateFromDouble(double a)
        {
            var b = DoubleToDateTime(a); return b;
        }
        protected internal static string DateToString(DateTime a) { return a.ToString(); }
        /// <summary>
        /// Uses DateTime.Parse under the current culture and swallows any failure, returning the
        /// marker date.
        /// </summary>
        protected internal static DateTime ParseDateLenient(string a)
        {
            DateTime b = ZeroDate();
            try { b = DateTime.Parse(a); } catch (Exception) { }
            return b; }
        /// <summary>
        /// Builds year, month and day as digits padded to 4, 2 and 2 (year 987 becomes "0987"),
        /// then the separator b, then hour, minute and second padded to two digits, then "Z". The
        /// value is not converted to UTC and milliseconds are dropped.
        /// </summary>
        protected internal static string FormatIsoCompact(DateTime a, string b)
        {
            UInt16 c, d, e; string f, g, h; c = (UInt16)a.Year; d = (UInt16)a.Month; e = (UInt16)a.Day; d %= 100; e %= 100;
            f = c.ToString(); g = d.ToString(); h = e.ToString(); while (f.Length < 4)f = Zero() + f; if (g.Length == One()) g = Zero() + g; if (h.Length == One()) h = Zero() + h; string i;
            i = f + g + h; f = a.Hour.ToString(); g = a.Minute.ToString(); h = a.Second.ToString();
            if ((f?.Length ?? Zero()) == One())f = Zero()+f;
            if ((g?.Length ?? Zero()) == One()) g = Zero() + g;
            if ((h?.Length ?? Zero()) == One()) h = Zero() + h;
            i = i + b + f+ g + h + "Z";
            return i; }
        /// <summary>
        /// The calendar fields come from ParseDatePart and the time fields from ParseTimePart, each
        /// read at fixed positions. A part that fails contributes the matching fields of the marker
        /// date.
        /// </summary>
        protected internal static DateTime ParseDateTimeCombined(string a)
        { DateTime c, d; DateTime b; c = ParseDatePart(a);d = ParseTimePart(a);
            b = new DateTime(c.Year, c.Month, c.Day, d.Hour, d.Minute, d.Second, d.Millisecond); return b; }
        protected internal static DateTime ParseDatePart(string a)
        {
            UInt16 b, c, d;
            int e;
            DateTime f;
            f = ZeroDate();
            // Accepts only digits and '+', '.', 'T', 'Z'; any other character returns the marker
            // date at once.
            if((a?.Length ?? Zero()) == Zero()) return f;
            for(e = Zero(); e <= a?.Length - One(); e++) {
                switch (a[e])
                {
                    case (char)'+':
                    case (char)'.':
                    case (char)'T':
                    case (char)'Z':
                        break;
                    default:
                        if ((a[e] >= 48) && (a[e] <= 57))break;
                        return f;
                }
            }
            // Year comes from characters 0-3, month from 4-5 and day from 6-7; shorter input
            // defaults month and day to 1 and year to 0. A non-digit gives the same defaults, and
            // year 0 then fails the range check below.
            if ((a?.Length ?? Zero()) < 4) b = 0; else b = (UInt16)SBDecStr4ToIntDef(a, Zero(), 0, true);
            if ((a?.Length ?? Zero()) < 6) c = 1; else c = (UInt16)SBDecStr2ToIntDef(a, Zero() + 4, 1, true);
            if ((a?.Length ?? Zero()) < 8) d = 1; else d = (UInt16)SBDecStr2ToIntDef(a, Zero() + 6, 1, true);
            // A date is built only for a positive year, month 1 to 12 and day 1 to 31.
            if ((b > 0) && (c > 0) && (c < 13) && (d > 0) && (d < 32))f = new DateTime(b, c, d);
            return f; }
        protected internal static DateTime ParseTimePart(string a)
        { UInt16 b, c, d, e;
            int f;
            DateTime g;
            g = ZeroDate();
            if ((a?.Length ?? Zero()) == Zero()) return g;
            // Applies the same character filter as ParseDatePart before any digits are read.
            for (f = Zero(); f <= a?.Length - One(); f++) { switch (a[f]) { case (char)43: case (char)46: case 'T': case (char)90: break; default: if ((a[f] >= 48) && (a[f] <= 57)) break; return g; } }
            // Reads hours at 8-9, minutes at 10-11 and seconds at 12-13. Milliseconds are three
            // digits at 15-17, read only when the string has 18 or more characters and character
            // 14 is '.'. Short input, non-digits and out-of-range fields all throw inside the try,
            // leaving the marker date.
            try { b = (UInt16)SBDecStr2ToInt(a, Zero() + 8, false); c = (UInt16)SBDecStr2ToInt(a, Zero() + 10, false); d = (UInt16)SBDecStr2ToInt(a, Zero() + 12, false); if ((a?.Length ?? Zero()) >= 18 && (a[15 - One()] == '.')) e = (UInt16)SBDecStr3ToInt(a, Zero() + 15, true); else e = 0; g = new DateTime(1, 1, 1, b, c, d, e); } catch (Exception) { }
            return g;
        }
        /// <summary>
        /// Reads two ASCII digits (48 to 57) at StartOffset as a decimal number, returning
        /// DefaultValue when the offset is negative, the text is too short or a character is not a
        /// digit. With SkipLengthCheck true the caller must guarantee the characters exist, or
        /// indexing throws.
        /// </summary>
        protected internal static int SBDecStr2ToIntDef(string SourceString, int StartOffset, int DefaultValue, bool SkipLengthCheck = false) { return (((StartOffset >= Zero()) && (SkipLengthCheck || ((StartOffset + One()) < ((SourceString?.Length ?? Zero()) + Zero())))) && (((SourceString[StartOffset] >= 48) && (SourceString[StartOffset] <= 57)) && ((SourceString[(StartOffset + One())] >= 48) && (SourceString[(StartOffset + One())] <= 57)))) ? (SourceString[StartOffset] - 48) * 10 + (SourceString[(StartOffset + One())] - 48) : DefaultValue; }
        /// <summary>
        /// The three-digit form of the same rule: "123" at offset 0 gives 1*100 + 2*10 + 3 = 123.
        /// </summary>
        protected internal static int SBDecStr3ToIntDef(string SourceString, int StartOffset, int DefaultValue, bool SkipLengthCheck = false) { return (((StartOffset >= Zero()) && (SkipLengthCheck || ((StartOffset + 2) < ((SourceString?.Length ?? Zero()) + Zero())))) && (((SourceString[StartOffset] >= 48) && (SourceString[StartOffset] <= 57)) && ((SourceString[(StartOffset + One())] >= 48) && (SourceString[(StartOffset + One())] <= 57)) && ((SourceString[(StartOffset + 2)] >= 48) && (SourceString[(StartOffset + 2)] <= 57)))) ? (SourceString[StartOffset] - 48) * 100 + (SourceString[(StartOffset + One())] - 48) * 10 + (SourceString[(StartOffset + 2)] - 48) : DefaultValue; }
        /// <summary>
        /// The four-digit form: "1234" gives 1*1000 + 2*100 + 3*10 + 4 = 1234, which ParseDatePart
        /// uses for the year.
        /// </summary>
        protected internal static int SBDecStr4ToIntDef(string SourceString, int StartOffset, int DefaultValue, bool SkipLengthCheck = false) { return (((StartOffset >= Zero()) && (SkipLengthCheck || ((StartOffset + 3) < ((SourceString?.Length ?? Zero()) + Zero())))) && (((SourceString[StartOffset] >= 48) && (SourceString[StartOffset] <= 57)) && ((SourceString[(StartOffset + One())] >= 48) && (SourceString[(StartOffset + One())] <= 57)) && ((SourceString[(StartOffset + 2)] >= 48) && (SourceString[(StartOffset + 2)] <= 57)) && ((SourceString[(StartOffset + 3)] >= 48) && (SourceString[(StartOffset + 3)] <= 57)))) ? (SourceString[StartOffset] - 48) * 1000 + (SourceString[(StartOffset + One())] - 48) * 100 + (SourceString[(StartOffset + 2)] - 48) * 10 + (SourceString[(StartOffset + 3)] - 48) : DefaultValue; }
        /// <summary>
        /// Same digit rule as SBDecStr2ToIntDef, but bad input raises an error quoting the slice
        /// that was tried; ParseTimePart relies on that throw to detect failure.
        /// </summary>
        protected internal static int SBDecStr2ToInt(string SourceString, int StartOffset, bool SkipLengthCheck = false) { int a = 0; if (((StartOffset >= Zero()) && (SkipLengthCheck || ((StartOffset + One()) < ((SourceString?.Length ?? Zero()) + Zero())))) && (((SourceString[StartOffset] >= 48) && (SourceString[StartOffset] <= 57)) && ((SourceString[(StartOffset + One())] >= 48) && (SourceString[(StartOffset + One())] <= 57)))) a = (SourceString[StartOffset] - 48) * 10 + (SourceString[(StartOffset + One())] - 48); else ThrowError("Invalid integer value: " + SubstringSafe(SourceString, StartOffset, 2)); return a; }
        /// <summary>
        /// The three-digit throwing form, used for the milliseconds in ParseTimePart.
        /// </summary>
        protected internal static int SBDecStr3ToInt(string SourceString, int StartOffset, bool SkipLengthCheck = false) { int a = 0; if (((StartOffset >= Zero()) && (SkipLengthCheck || ((StartOffset + 2) < ((SourceString?.Length ?? Zero()) + Zero())))) && (((SourceString[StartOffset] >= 48) && (SourceString[StartOffset] <= 57)) && ((SourceString[(StartOffset + One())] >= 48) && (SourceString[(StartOffset + One())] <= 57)) && ((SourceString[(StartOffset + 2)] >= 48) && (SourceString[(StartOffset + 2)] <= 57)))) a = (SourceString[StartOffset] - 48) * 100 + (SourceString[(StartOffset + One())] - 48) * 10 + (SourceString[(StartOffset + 2)] - 48); else ThrowError("Invalid integer value: " + SubstringSafe(SourceString, StartOffset, 3)); return a; }
        /// <summary>
        /// The four-digit throwing form; the error message quotes up to four characters from
        /// StartOffset.
        /// </summary>
        protected internal static int SBDecStr4ToInt(string SourceString, int StartOffset, bool SkipLengthCheck = false) { int a = 0; if (((StartOffset >= Zero()) && (SkipLengthCheck || ((StartOffset + 3) < ((SourceString?.Length ?? Zero()) + Zero())))) && (((SourceString[StartOffset] >= 48) && (SourceString[StartOffset] <= 57)) && ((SourceString[(StartOffset + One())] >= 48) && (SourceString[(StartOffset + One())] <= 57)) && ((SourceString[(StartOffset + 2)] >= 48) && (SourceString[(StartOffset + 2)] <= 57)) && ((SourceString[(StartOffset + 3)] >= 48) && (SourceString[(StartOffset + 3)] <= 57)))) a = (SourceString[StartOffset] - 48) * 1000 + (SourceString[(StartOffset + One())] - 48) * 100 + (SourceString[(StartOffset + 2)] - 48) * 10 + (SourceString[(StartOffset + 3)] - 48); else ThrowError("Invalid integer value: " + SubstringSafe(SourceString, StartOffset, 4)); return a; }
        /// <summary>
        /// Maps '0'-'9' to 0-9, 'A'-'F' (65 to 70) and 'a'-'f' (97 to 102) to 10-15, so 'C' (67)
        /// gives 67 - 55 = 12. Any other byte raises an error that shows the character.
        /// </summary>
        internal static byte HexDigitValue(byte a) { byte b = 0; if ((a >= 48)&&(a <= 57))b = (byte)(a - 48); else if ((a >= 65)&&(a <= 70))b = (byte)(a - 55); else if ((a >= 97)&&(a <= 102))b = (byte)(a - 87); else ThrowError("String contains non-hexadecimal characters: " + new string((char)a, One())); return b; } 
    }
}
