/*
 * Buffers log entries and writes them to a file from a background thread. Each entry records its
 * level, source, text, thread id, tick count and UTC time when it is constructed. The thread
 * copies the owner's settings once and then loops: it pulls pending entries from the owner into a
 * local list, formats those whose level is enabled, disposes them, clears the list and sleeps.
 * StopAndTerminate moves the owner's remaining entries into a trailing list and detaches the
 * owner. Execute writes that trailing list once after its loop ends.
 */
using SBBaseClasses;
using SBDateUtils;
using SBLists;
using SBLogger;
using SBStreams;
using SBStrUtils;
using SBThreading;
using SBUtils;
using System;
using System.IO;
namespace SBLogger {
	#region Auxiliary types
	internal class TElStandardGlobalLoggerEntry : TSBDisposableBase {
		protected internal TSBGlobalLoggerLevel FLevel;
		protected internal string FSource;
		protected internal string FLine;
		protected internal long FThreadID;
		protected internal System.DateTime FTime;
		protected internal uint FTick;
		
		public TElStandardGlobalLoggerEntry(TSBGlobalLoggerLevel Level, string Source, string Line) : base() {
			FLevel = Level;
			FSource = Source;
			FLine = Line;
			FThreadID = SBUtils.__Global.GetCurrentThreadID();
			FTick = SBDateUtils.__Global.GetTickCount();
			FTime = SBDateUtils.__Global.UTCNow();
		}
		
		public override void Destroy() {
			FSource = "";
			FLine = "";
			base.Destroy();
		}
	}
	
	internal class TElStandardGlobalLoggerThread : TElThread {
		protected internal TElStandardGlobalLogger FOwner;
		protected internal int FUpdateTime;
		protected internal TSBTraceDestination FDestination;
		protected internal string FFilename;
		protected internal TSBGlobalLoggerLevel FLogLevel;
		protected internal ArrayList FTrailingList;
		public class MetaClass : TElThread.MetaClass {
			public static readonly MetaClass Instance;
			
			protected internal MetaClass() {
			}
			static MetaClass() {
				Instance = new MetaClass();
			}
			public override Type ActualType() {
				return typeof(TElStandardGlobalLoggerThread);
			}
			public object Create(TElStandardGlobalLogger Owner) {
				return new TElStandardGlobalLoggerThread(Owner);
			}
		}
		
		/// <summary>
		/// The outer catch swallows every exception, so a failed write ends the thread without
		/// reporting anything.
		/// </summary>
		protected internal override void Execute() {
			try {
				ArrayList LocalEntries = new ArrayList();
				try {
					while (!Terminated) {
						if (FOwner != null) {
							FOwner.SafelyPickLastEntries(LocalEntries);
						}
						TraceEntriesAndResetList(LocalEntries);
						SBThreading.__Global.Sleep(FUpdateTime);
					}
				} finally {
					Object _temp_ref_0 = LocalEntries; SBUtils.__Global.FreeAndNil(ref _temp_ref_0); LocalEntries = (ArrayList) _temp_ref_0;
				}
				// This writes the entries that StopAndTerminate moved here, which may have arrived
				// after the loop's last pass.
				TraceEntriesAndResetList(FTrailingList);
				Object _temp_ref_1 = FTrailingList; SBUtils.__Global.FreeAndNil(ref _temp_ref_1); FTrailingList = (ArrayList)_temp_ref_1;
			} catch (Exception) {
			}
		}
		
		/// <summary>
		/// Entries are picked before FOwner is cleared, and Terminate is called last. This way the
		/// loop's final pass and the trailing write see a detached owner.
		/// </summary>
		protected internal void StopAndTerminate() {
			if (FOwner != null) {
				FOwner.SafelyPickLastEntries(FTrailingList);
			}
			FOwner = null;
			Terminate();
		}
		
		/// <summary>
		/// The file is reopened on every batch and released in finally. If opening fails, FStream
		/// stays null, and entries are still formatted but not written.
		/// </summary>
		protected internal void TraceEntries(ArrayList List) {
			FileStream FStream = null;
			if (List.Count == 0) {
				return;
			}
			if (FDestination == TSBTraceDestination.tdNone) {
				return;
			}
			// File output needs tdFile and a non-empty name; a null name counts as length 0.
			Boolean EnableFile = (FDestination == TSBTraceDestination.tdFile) && (FFilename != null ? FFilename.Length : 0) > 0;
			if (EnableFile) {
				try {
					if (File.Exists(FFilename)) {
						FStream = new FileStream(FFilename, FileMode.Open);
						// Seeking to the stream's size appends new lines instead of overwriting
						// from offset 0.
						FStream.Position = SBStreams.__Global.StreamSize(FStream);
					} else {
						FStream = new FileStream(FFilename, FileMode.Create);
					}
				} catch (Exception) {
					FStream = null;
				}
			}
			try {
				for (int I = 0, _stop_ = List.Count - 1; I <= _stop_; I++) {
					TElStandardGlobalLoggerEntry Entry = List[I] as TElStandardGlobalLoggerEntry;
					if (!IsLevelEnabled(Entry.FLevel, FLogLevel)) {
						continue;
					}
					String Str = FormatLogEntryString(FDestination, Entry, FDestination == TSBTraceDestination.tdFile);
					if (FDestination == TSBTraceDestination.tdFile) {
						if (FStream != null) {
							Byte[] Data = SBStrUtils.__Global.StrToUTF8(Str);
							FStream.Write(Data, 0, (Data != null ? Data.Length : 0));
						}
					}
				}
			} finally {
				Object _temp_ref_2 = FStream; SBUtils.__Global.FreeAndNil(ref _temp_ref_2); FStream = (FileStream)_temp_ref_2;
			}
		}
		
		protected internal String FormatLogEntryString(TSBTraceDestination Dest, TElStandardGlobalLoggerEntry Entry, Boolean InsertNewLine) {
			ushort Year, Month, Day, Hour, Minute, Second, Msec;
			SBDateUtils.__Global.DecodeDateTime(Entry.FTime, out Year, out Month, out Day, out Hour, out Minute, out Second, out Msec);
			String Result = "[" + ZeroPad(Year, 4) + "/" + ZeroPad(Month, 2) + "/" + ZeroPad(Day, 2) + " " + ZeroPad(Hour, 2) + ":" + ZeroPad(Minute, 2) + ":" + ZeroPad(Second, 2) + "." + ZeroPad(Msec, 3) + "] ";
			// Only the low 16 bits of the tick survive the ushort cast before padding to ten
			// digits. For example, tick 70000 prints as 0000004464.
			Result = Result + "[" + ZeroPad((ushort)Entry.FTick, 10) + "] ";
			// The thread id is narrowed to int and shown as eight hex digits.
			Result = Result + "[" + SBUtils.__Global.IntToHex((int)Entry.FThreadID, 8) + "] ";
			Result = Result + "[" + Entry.FSource + "] ";
			Result = Result + "(" + LevelName(Entry.FLevel) + ") ";
			Result = Result + Entry.FLine;
			if (InsertNewLine) {
				Result = Result + "\r\n";
			}
			return Result;
		}
		
		protected internal void TraceEntriesAndResetList(ArrayList List) {
			TraceEntries(List);
			try {
				for (int I = 0, _stop_ = List.Count - 1; I <= _stop_; I++) {
					(List[I] as TElStandardGlobalLoggerEntry).Dispose();
				}
			} finally {
				// Clear sits in finally so the list is emptied even if a Dispose throws, which
				// lets the same list hold the next batch.
				List.Clear();
			}
		}
		
		public TElStandardGlobalLoggerThread(TElStandardGlobalLogger Owner) : base(true) {
			FOwner = Owner;
			// Settings are copied by value once, so later changes on the owner do not reach a
			// running thread.
			FUpdateTime = FOwner.FUpdateTime;
			FDestination = FOwner.FDestination;
			FFilename = FOwner.FFilename;
			FLogLevel = FOwner.FLogLevel;
			FTrailingList = new ArrayList();
		}
		
		public override SBThreading.TElThread.MetaClass GetMetaClass() {
			return TElStandardGlobalLoggerThread.MetaClass.Instance;
		}
		
		internal static Boolean IsLevelEnabled(TSBGlobalLoggerLevel EntryLevel, TSBGlobalLoggerLevel LogLevel) {
			int[] MapLevelToInt = {0, 1, 2, 3, 4};
			// The enum value indexes an identity table, so an entry passes when its value is at
			// most the configured level's value. glmNone entries never pass.
			Boolean Result = (MapLevelToInt[(int)EntryLevel] <= MapLevelToInt[(int)LogLevel]) && EntryLevel != TSBGlobalLoggerLevel.glmNone;
			return Result;
		}
		
		/// <summary>
		/// Pads on the left with zeros; values already wider than Digits come back unchanged. For
		/// example, ZeroPad(5, 3) gives "005".
		/// </summary>
		internal static string ZeroPad(ushort Value, int Digits) {
			string Result = SBStrUtils.__Global.IntToStr((int)Value);
			while (Result.Length < Digits) {
				Result = "0" + Result;
			}
			return Result;
		}
		
		internal static string LevelName(TSBGlobalLoggerLevel Level) {
			string Result;
			switch (Level) {
				case TSBGlobalLoggerLevel.glmError: {
					Result = "error";
					break;
				}
				case TSBGlobalLoggerLevel.glmWarning: {
					Result = "warning";
					break;
				}
				case TSBGlobalLoggerLevel.glmInfo: {
					Result = "info";
					break;
				}
				case TSBGlobalLoggerLevel.glmDebug: {
					Result = "debug";
					break;
				}
				// Any level not listed, such as glmNone, gets an empty name, so "()" appears in
				// the formatted line.
				default: {
					Result = "";
					break;
				}
			}
			return Result;
		}
	}
	#endregion
}
