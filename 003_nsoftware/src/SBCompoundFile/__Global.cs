using System;

namespace SBCompoundFile
{
	/// <summary>
	/// The unit's globals (absent from the first commit, written from their callers): the file signatures, the
	/// sentinel entry that stands for "no entry" (SID 0xFFFFFFFF) in the directory tree, and the name check.
	/// </summary>
	public class __Global
	{
		public static readonly byte[] CompoundFileSignature = new byte[] { 0xD0, 0xCF, 0x11, 0xE0, 0xA1, 0xB1, 0x1A, 0xE1 };

		public static readonly byte[] CompoundFileSignatureBeta = new byte[] { 0x0E, 0x11, 0xFC, 0x0D, 0xD0, 0xCF, 0x11, 0x0E };

		public static readonly TElCompoundFileCustomEntry SentinelNode = NewSentinel();

		static TElCompoundFileCustomEntry NewSentinel()
		{
			TElCompoundFileCustomEntry Result = new TElCompoundFileCustomEntry(null);
			Result.FSID = UInt32.MaxValue;
			Result.FLeftEntry = Result;
			Result.FRightEntry = Result;
			Result.FChildEntry = Result;
			return Result;
		}

		/// <summary>1 to 31 UTF-16 characters, none of '/', '\', ':' and '!'.</summary>
		public static bool IsValidDirectoryEntryName(string Name)
		{
			if (Name == null || Name.Length < 1 || Name.Length > 31)
				return false;
			return Name.IndexOfAny(new char[] { '/', '\\', ':', '!' }) < 0;
		}

		/// <summary>Copies the streams and sub-storages under Source, at any depth, into Dest.</summary>
		public static void CopyStorage(TElCompoundFileStorageEntry Source, TElCompoundFileStorageEntry Dest)
		{
			for (TElCompoundFileCustomEntry Entry = Source.GetFirstChild(); Entry != null; Entry = Source.GetNextEntry(Entry))
			{
				if (Entry is TElCompoundFileStorageEntry)
					CopyStorage((TElCompoundFileStorageEntry)Entry, Dest.CreateSubStorage(Entry.Name));
				else
				{
					TElCompoundFileVirtualStream From = ((TElCompoundFileStreamEntry)Entry).Stream, To = Dest.CreateStream(Entry.Name).Stream;
					SBStreams.__Global.CopyStream(From, To, 0, From.Size, true);
					From.Close();
					To.Close();
				}
			}
		}

		/// <summary>Directory order: a shorter name first, then the upper-cased names by code unit.</summary>
		public static int CompareDirectoryEntryNames(string A, string B)
		{
			if (A.Length != B.Length)
				return A.Length < B.Length ? -1 : 1;
			return string.CompareOrdinal(A.ToUpperInvariant(), B.ToUpperInvariant());
		}
	}
}
