using System;
using System.Text.RegularExpressions;

namespace FtpClient {
	/// <summary>The events an FTP session raises on the component that owns it.</summary>
	internal interface IEngineHost {
		void FireConnectionStatus(string connectionEvent, int statusCode, string description);
		void FireDirList(string dirEntry, string fileName, bool isDir, long fileSize, string fileTime);
		void FireEndTransfer(int direction);
		void FireError(int errorCode, string description);
		void FirePITrail(int direction, string message);
		void FireSSLStatus(string message);
		void FireStartTransfer(int direction);
		void FireTransfer(int direction, long bytesTransferred, int percentDone, byte[] text);
	}

	/// <summary>One entry of a directory listing.</summary>
	internal sealed class DirEntry {
		public readonly string RawEntry, FileName, FileTime;
		public readonly bool IsDir, IsSymlink;
		public readonly long FileSize;
		public DirEntry(string rawEntry, string fileName, bool isDir, bool isSymlink, long fileSize, string fileTime) {
			RawEntry = rawEntry; FileName = fileName; IsDir = isDir; IsSymlink = isSymlink; FileSize = fileSize; FileTime = fileTime;
		}
		public DirEntry Clone() { return (DirEntry) MemberwiseClone(); }
	}

	/// <summary>A pattern a listing line is matched against (option bit 1: ignore case).</summary>
	internal sealed class ListRegex {
		private readonly Regex regex;
		public ListRegex(string pattern, int options) {
			regex = new Regex(pattern, (options & 1) != 0 ? RegexOptions.IgnoreCase : RegexOptions.None);
		}
		public DirEntryParser vI(string line) {
			return new DirEntryParser(regex.Match(line));
		}
		/// <summary>Every occurrence of find in text replaced.</summary>
		public static string T(string text, string find, string replacement) {
			return text.Replace(find, replacement);
		}
	}

	/// <summary>The match of a listing line: whether it matched, and a group's text.</summary>
	internal sealed class DirEntryParser {
		private readonly Match match;
		public DirEntryParser(Match match) { this.match = match; }
		public bool q() { return match.Success; }
		public string q(int group) { return match.Groups[group].Value; }
	}
}

namespace FtpClient {
	/// <summary>File masks: '*' any run of characters, '?' any one.</summary>
	internal static class MaskMatcher {
		public static bool j(string name, string mask, bool ignoreCase) {
			string pattern = "^" + Regex.Escape(mask ?? "").Replace("\\*", ".*").Replace("\\?", ".") + "$";
			return Regex.IsMatch(name ?? "", pattern, ignoreCase ? RegexOptions.IgnoreCase : RegexOptions.None);
		}
	}
}
