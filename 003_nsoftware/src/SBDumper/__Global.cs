/*
 * Supplies process-wide logging support for the dumper: constants for detail levels, rotation,
 * flush and content modes, bit flags that choose which fields a log line carries, a shared
 * TElDumper created on demand, and helpers that append strings as UTF-8 lines to a file, hand them
 * to console, system-log and debugger writers, format timestamps and escape control characters.
 * Each list writer reduces to its single-string counterpart, called once per entry in index order.
 * Dumper() creates the shared instance under SBUtils' global lock when G_Dumper is null, then
 * gives every caller the same object.
 */
using System;
using System.Text;
using System.IO;

using SBUtils;
using SBStrUtils;
using SBConstants;
using SBStringList;
using SBDateUtils;
using SBUtilsCore;
using SBTypes;

#pragma warning disable 0168
#pragma warning disable 0219
#pragma warning disable 0162

namespace SBDumper
{
	public class __Global
	{
		public const TSBDumperDetailLevel ddlNone = TSBDumperDetailLevel.ddlNone;

		public const TSBDumperDetailLevel ddlFatal = TSBDumperDetailLevel.ddlFatal;

		public const TSBDumperDetailLevel ddlError = TSBDumperDetailLevel.ddlError;

		public const TSBDumperDetailLevel ddlWarning = TSBDumperDetailLevel.ddlWarning;

		public const TSBDumperDetailLevel ddlInfo = TSBDumperDetailLevel.ddlInfo;

		public const TSBDumperDetailLevel ddlDebug = TSBDumperDetailLevel.ddlDebug;

		public const TSBDumperDetailLevel ddlTrace = TSBDumperDetailLevel.ddlTrace;

		public const TSBDumperRotationMode drmNoRotation = TSBDumperRotationMode.drmNoRotation;

		public const TSBDumperRotationMode drmDeleteOlder = TSBDumperRotationMode.drmDeleteOlder;

		public const TSBDumperRotationMode drmKeepOlder = TSBDumperRotationMode.drmKeepOlder;

		public const TSBDumperFlushMode dfmImmediateFlush = TSBDumperFlushMode.dfmImmediateFlush;

		public const TSBDumperFlushMode dfmUponReachingMaxCount = TSBDumperFlushMode.dfmUponReachingMaxCount;

		public const TSBDumperFlushMode dfmManual = TSBDumperFlushMode.dfmManual;

		public const TSBDumperContentType dctString = TSBDumperContentType.dctString;

		public const TSBDumperContentType dctBinary = TSBDumperContentType.dctBinary;

		public const int ERROR_DUMPER_NO_DUMP_FILE = 0x33001;

		/// <summary>
		/// Single-bit flags meant to be OR-ed into one mask; for example, time plus level plus
		/// method gives 1 + 2 + 32 = 35.
		/// </summary>
		public const int SB_DUMPER_FLAG_WRITE_TIME = (int)1;

		public const int SB_DUMPER_FLAG_WRITE_LEVEL = (int)2;

		public const int SB_DUMPER_FLAG_WRITE_PACKAGE = (int)4;

		public const int SB_DUMPER_FLAG_WRITE_MODULE = (int)8;

		public const int SB_DUMPER_FLAG_WRITE_CLASS = (int)16;

		public const int SB_DUMPER_FLAG_WRITE_METHOD = (int)32;

		public const int SB_DUMPER_FLAG_WRITE_THREADID = (int)64;

		public const int SB_DUMPER_FLAG_WRITE_CONTENTTYPE = (int)128;

		public const int SB_DUMPER_FLAG_WRITE_CONTENT = (int)256;

		public const int SB_DUMPER_FLAG_WRITE_OBJECTID = (int)512;

		/// <summary>
		/// Created during type initialization from the configured dump file name; Dumper() replaces
		/// it only when it is null.
		/// </summary>
		internal static TElDumper G_Dumper = new TElDumper(SBUtils.__Global.GetDumperFilename(), false);

		/// <summary>
		/// Double-checked creation: the unlocked null test keeps the common path cheap, and the
		/// test repeated under the global lock stops two threads from each building a dumper. A new
		/// instance starts with logging off (ddlNone), buffers up to 100 events before flushing,
		/// and is registered as a global object.
		/// </summary>
		public static TElDumper Dumper()
		{
			if (G_Dumper == null)
			{
				SBUtils.__Global.AcquireGlobalLock();
				try
				{
					if (G_Dumper == null)
					{
						// An empty configured file name selects the parameterless constructor
						// instead of a file-backed one.
						if (SBUtils.__Global.GetDumperFilename() != "")
						{
							G_Dumper = new TElDumper(SBUtils.__Global.GetDumperFilename(), false);
						}
						else
						{
							G_Dumper = new TElDumper();
						}
						G_Dumper.Level = TSBDumperDetailLevel.ddlNone;
						G_Dumper.FlushMode = TSBDumperFlushMode.dfmUponReachingMaxCount;
						G_Dumper.MaxEventCount = 100;
						SBUtils.__Global.RegisterGlobalObject((object)G_Dumper, 323, (SBUtils.TSBRegisterObjectNotifyFunc)null);
					}
				}
				finally
				{
					SBUtils.__Global.ReleaseGlobalLock();
				}
			}
			TElDumper result = G_Dumper;
			return result;
		}

		/// <summary>
		/// Appends S plus CRLF to Filename and creates the file if it is absent. An existing file
		/// is opened for writing and positioned at its end, so earlier content is kept, and
		/// FileShare.Read lets other readers keep it open meanwhile.
		/// </summary>
		public static void WriteStringToFile(String S, String Filename)
		{
			FileStream f;
			{
				if (File.Exists(Filename))
				{
					f = new FileStream(Filename, FileMode.Open, FileAccess.Write, FileShare.Read);
					f.Position = f.Length;
				}
				else
				{
					f = new FileStream(Filename, FileMode.Create, FileAccess.Write, FileShare.Read);
				}
				try
				{
					// A null UTF-8 result writes zero bytes, so only the CRLF line break is added.
					Byte[] A = SBStrUtils.__Global.StrToUTF8(S);
					f.Write(A, (int)0, (int)((A != null) ? A.Length : 0));
					f.Write(SBConstants.__Global.CRLFByteArray, (int)0, (int)2);
				}
				finally
				{
					if (f != null)
					{
						f.Dispose();
					}
				}
			}
		}

		/// <summary>
		/// Follows the same append rules as WriteStringToFile, but one file handle serves every
		/// entry, and each entry is written as a UTF-8 line ended with CRLF.
		/// </summary>
		public static void WriteStringsToFile(TElStringList Strings, String Filename)
		{
			FileStream f;
			{
				if (File.Exists(Filename))
				{
					f = new FileStream(Filename, FileMode.Open, FileAccess.Write, FileShare.Read);
					f.Position = f.Length;
				}
				else
				{
					f = new FileStream(Filename, FileMode.Create, FileAccess.Write, FileShare.Read);
				}
				try
				{
					int Index = 0;
					Byte[] A = null;
					// For an empty list the upper bound is -1, the guard fails and nothing is
					// written. Otherwise the bound becomes Count and the loop stops when Index
					// reaches it; for example, 3 entries write indexes 0, 1 and 2.
					int stmp1 = Strings.Count - 1;
					int stmp2 = 0;
					if (stmp2 <= stmp1)
					{
						stmp1 += 1;
						do
						{
							A = SBStrUtils.__Global.StrToUTF8(Strings[Index]);
							f.Write(A, (int)0, (int)((A != null) ? A.Length : 0));
							f.Write(SBConstants.__Global.CRLFByteArray, (int)0, (int)2);
							Index++;
						}
						while (Index != stmp1);
					}
				}
				finally
				{
					if (f != null)
					{
						f.Dispose();
					}
				}
			}
		}

		public static void WriteStringToConsole(String S)
		{
		}

		/// <summary>
		/// Forwards each entry, in index order, to WriteStringToConsole; an empty list makes no
		/// calls.
		/// </summary>
		public static void WriteStringsToConsole(TElStringList Strings)
		{
			int Index = 0;
			int stmp3 = Strings.Count - 1;
			int stmp4 = 0;
			if (stmp4 <= stmp3)
			{
				stmp3 += 1;
				do
				{
					WriteStringToConsole(Strings[Index]);
					Index++;
				}
				while (Index != stmp3);
			}
		}

		public static void WriteStringToSystemLog(String S)
		{
		}

		/// <summary>
		/// Forwards each entry, in index order, to WriteStringToSystemLog; an empty list makes no
		/// calls.
		/// </summary>
		public static void WriteStringsToSystemLog(TElStringList Strings)
		{
			int Index = 0;
			int stmp5 = Strings.Count - 1;
			int stmp6 = 0;
			if (stmp6 <= stmp5)
			{
				stmp5 += 1;
				do
				{
					WriteStringToSystemLog(Strings[Index]);
					Index++;
				}
				while (Index != stmp5);
			}
		}

		public static void WriteStringToDebugger(String S)
		{
		}

		/// <summary>
		/// Forwards each entry, in index order, to WriteStringToDebugger; an empty list makes no
		/// calls.
		/// </summary>
		public static void WriteStringsToDebugger(TElStringList Strings)
		{
			int Index = 0;
			int stmp7 = Strings.Count - 1;
			int stmp8 = 0;
			if (stmp8 <= stmp7)
			{
				stmp7 += 1;
				do
				{
					WriteStringToDebugger(Strings[Index]);
					Index++;
				}
				while (Index != stmp7);
			}
		}

		/// <summary>
		/// Formats as year-month-day hour:minute:second.millisecond, zero-padding each part to two
		/// digits and the milliseconds to three, so month 3 becomes 03 and 7 ms becomes 007; the
		/// year is not padded.
		/// </summary>
		public static String DumperDateTimeToStr(DateTime Value)
		{
			ushort Year = 0;
			ushort Month = 0;
			ushort Day = 0;
			ushort Hour = 0;
			ushort Minute = 0;
			ushort Sec = 0;
			ushort MSec = 0;
			SBDateUtils.__Global.DecodeDateTime(Value, out Year, out Month, out Day, out Hour, out Minute, out Sec, out MSec);
			String result = SBStrUtils.__Global.IntToStr(Year) + "-" + 
				SBStrUtils.__Global.StringPadLeft(SBStrUtils.__Global.IntToStr(Month), (Char)48, (int)2) + "-" + 
				SBStrUtils.__Global.StringPadLeft(SBStrUtils.__Global.IntToStr(Day), (Char)48, (int)2) + " " + 
				SBStrUtils.__Global.StringPadLeft(SBStrUtils.__Global.IntToStr(Hour), (Char)48, (int)2) + ":" + 
				SBStrUtils.__Global.StringPadLeft(SBStrUtils.__Global.IntToStr(Minute), (Char)48, (int)2) + ":" + 
				SBStrUtils.__Global.StringPadLeft(SBStrUtils.__Global.IntToStr(Sec), (Char)48, (int)2) + "." + 
				SBStrUtils.__Global.StringPadLeft(SBStrUtils.__Global.IntToStr(MSec), (Char)48, (int)3);
			return result;
		}

		/// <summary>
		/// Works in two passes. The first scans for any character below space other than CR and LF;
		/// if it finds none, it returns Str itself, which also covers null and empty input. Only
		/// when such a character exists is a copy built in which each one becomes \x plus two
		/// upper-case hex digits (a tab, 9, becomes \x09) and each backslash is doubled so escapes
		/// stay unambiguous. CR and LF pass through.
		/// </summary>
		internal static String EscapeConsoleString(String Str)
		{
			StringBuilder A;
			char B = '\0';
			int i = 0;
			bool b = false;
			int stmp9 = ((Str != null) ? Str.Length : 0) - 1;
			int stmp10 = 0;
			if (stmp10 <= stmp9)
			{
				stmp9 += 1;
				do
				{
					B = Str[i];
					if ((B < '\u0020' && B != '\r') && B != '\n')
					{
						b = true;
						break;
					}
					i++;
				}
				while (i != stmp9);
			}
			String result;
			if (!b)
			{
				result = Str;
				return result;
			}
			A = new StringBuilder(((Str != null) ? Str.Length : 0));
			int stmp11 = ((Str != null) ? Str.Length : 0) - 1;
			int stmp12 = 0;
			i = 0;
			if (stmp12 <= stmp11)
			{
				stmp11 += 1;
				do
				{
					B = Str[i];
					if ((B < '\u0020' && B != '\r') && B != '\n')
					{
						A.Append("\\x");
						A.Append(SBStrUtils.__Global.StringToUpperInvariant(SBUtils.__Global.IntToHex(B, 2)));
					}
					else if (B == '\\')
					{
						A.Append("\\\\");
					}
					else
					{
						A.Append(B);
					}
					i++;
				}
				while (i != stmp11);
			}
			result = A.ToString();
			A = null;
			return result;
		}
	}
}
