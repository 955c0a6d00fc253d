/*
 * Holds the FTP session's settings and cached state, and the helpers that read server data.
 * ResetState puts every field back to its default and builds new listing matchers. SetRawRecord
 * reads a custom listing description into indices and a matcher. ParseModifiedDate turns a server
 * timestamp into text in dateFormat. WriteLogLine builds a per-connection log file name from a
 * data-channel port. ResolveAddress chooses the host to use for the data connection. Directory
 * entries are created only when first read.
 */
#pragma warning disable 612, 1591, 3010

using System;
using Common;

namespace TlsHandshake {
	internal partial class FtpSession : TransferSession {
		/// <summary>
		/// Index fields start at -1 to mean "not set" until SetRawRecord fills them; each of the
		/// three listing matchers is built new, so a matcher set up earlier is not kept.
		/// </summary>
		private void ResetState() {
			userName = "";
			password = "";
			account2 = "";
			RemotePath = "";
			fileName = "";
			serverResponse = "";
			isListCached = true;
			isStrict = false;
			isAuthenticated = false;
			isBinaryMode = false;
			isSecure = false;
			isAnonymous = false;
			isRecursive = true;
			isUsingDefaultDir = true;
			homeDirectory = "";
			fileSizeText = "0";
			featureList = new string[0];
			fileListLines = new string[0];
			isRenamePending = false;
			fileNamePrefix = "";
			account = "";
			dataPort = 0;
			lastListingLine = "";
			hasListing = false;
			isFollowingLinks = false;
			currentPath = "";
			selectedIndex = -1;
			dateFormat = "M/d/yyyy hh:mm:ss tt";
			listingText = "";
			controlStream = null;
			parser = null;
			lastError = "";
			lastReplyIndex = -1;
			listingNameIndex = -1;
			recordId = -1;
			dateIndex = -1;
			recordValue = "";
			unixListParser = new PatternMatcher(UnixListingPattern, 5);
			dosListParser = new PatternMatcher(DosListingPattern, 5);
			ftpListParser = new PatternMatcher(LegacyListingPattern, 5);
			isAutoDetect = true;
			directoryEntries = new ObjectList();
			isCanceled = false;
			maxRetries = 7;
			isAborted = false;
			isAppending = false;
			isKeepAlive = true;
			encodingName = "";
			errorMessage = "";
			lastReplyCode = 0;
			isDebugEnabled = false;
			isSynced = false;
			commandTimeout = 30;
			bytesTransferred = 0L;
		}
		public void SetConnected(bool value) {
			isKeepAliveEnabled = value;
		}
		public bool IsOpen() {
			return isKeepAliveEnabled;
		}
		public string GetRawRecord() {
			return lastError;
		}
		/// <summary>
		/// Expects "id,reply,name,date[=value]|pattern": "1,2,3,4=x|p" sets recordId 1,
		/// lastReplyIndex 2, listingNameIndex 3, dateIndex 4, recordValue "x" and a matcher for
		/// "p". Null or empty only clears the matcher and keeps the old indices; the raw text is
		/// stored either way so GetRawRecord returns it.
		/// </summary>
		public void SetRawRecord(string value) {
			if (value == null || value.Length == 0) {
				parser = null;
			} else {
				int separatorIndex = value.IndexOf("|", StringComparison.Ordinal);
				string[] fields = StringUtil.Split(StringUtil.Substring(value, 0, separatorIndex), ",", true);
				recordId = int.Parse(fields[0]);
				lastReplyIndex = int.Parse(fields[1]);
				listingNameIndex = int.Parse(fields[2]);
				string[] dateParts = StringUtil.Split(fields[3], "=", true);
				dateIndex = int.Parse(dateParts[0]);
				recordValue = "";
				if (dateParts.Length > 1) {
					recordValue = dateParts[1];
				}
				parser = new PatternMatcher(StringUtil.SubstringFrom(value, separatorIndex + 1), 5);
			}
			lastError = value;
		}
		protected internal override string DecodeText(byte[] buffer, int offset, int count) {
			return EncodingHelper.Decode(buffer, offset, count);
		}
		public void SetUserName(string value) {
			userName = value != null ? value : "";
		}
		public string GetUserName() {
			return userName;
		}
		public void SetPassword(string value) {
			password = value != null ? value : "";
		}
		public string GetPassword() {
			return password;
		}
		public void SetAccount(string value) {
			account2 = value != null ? value : "";
		}
		public string GetAccount() {
			return account2;
		}
		/// <summary>
		/// Throws error 143 while any action is running; when connected, it blocks until the
		/// change-directory action finishes.
		/// </summary>
		public void SetPendingCommand(string value) {
			if (activeActionCount != 0) {
				throw new MailException(143, "Busy performing current action.");
			}
			if (value == null) {
				value = "";
			}
			fileName = value;
			if (IsConnected3()) {
				SyncExtensions.WaitSync(SendStatusAsync(ActionChangeDirectory));
			}
		}
		public void SetSystemType(string value) {
			serverResponse = value != null ? value : "";
		}
		public string GetSystemType() {
			return serverResponse;
		}
		/// <summary>
		/// Digits after the first '.' are read as a whole number of milliseconds, so ".250" adds
		/// 250; if they cannot be parsed, no milliseconds are added.
		/// </summary>
		private string ParseModifiedDate(string value) {
			int milliseconds = 0;
			int dotIndex = value.IndexOf('.');
			DateTimeValue timestamp;
			if (dotIndex > 0) {
				string fraction = StringUtil.SubstringFrom(value, dotIndex + 1);
				try {
					milliseconds = (int)StringUtil.ParseLong(fraction);
				} catch (Exception) {
				}
				value = StringUtil.Substring(value, 0, dotIndex);
			}
			// " GMT" is appended to match the literal in the pattern, so the time is read as GMT
			// before it is formatted with dateFormat.
			timestamp = DateTimeValue.ParseExactValue("yyyyMMddHHmmss GMT", value + " GMT");
			if (milliseconds > 0) {
				timestamp.AddMilliseconds(milliseconds);
			}
			return timestamp.FormatWithZone(dateFormat);
		}
		public virtual void SetVerbose(bool value) {
			isLoggedIn = value;
		}
		public bool IsVerbose() {
			return isLoggedIn;
		}
		public void SetTimeout2(int value) {
			transferMode = value;
		}
		public int GetTimeout() {
			return transferMode;
		}
		public bool IsConnected() {
			return isCanceled;
		}
		public int GetMaxRetries() {
			return maxRetries;
		}
		public string GetFileSizeText() {
			return fileSizeText;
		}
		/// <summary>
		/// Null or empty is stored as "0", so the getter never returns an empty string.
		/// </summary>
		public void SetFileSizeText(string value) {
			fileSizeText = value == null || value.Length == 0 ? "0" : value;
		}
		/// <summary>
		/// Does nothing when no record file is set or when the address cannot be parsed. The
		/// extended form takes the port from the fourth "|" field; the comma form takes the last
		/// two of six numbers, so from port 0 "a,b,c,d,4,1" gives 4*256+1 = 1025.
		/// </summary>
		private void WriteLogLine(int port, string address, bool isExtended) {
			if (GetRecordToFile().Length <= 0) {
				return;
			}
			if (!StringUtil.IsEmpty(address)) {
				if (isExtended) {
					string[] parts = StringUtil.SplitAll(address, "|", true, true);
					if (parts.Length < 4) {
						return;
					}
					try {
						port = int.Parse(parts[3]);
					} catch (FormatException) {
						return;
					}
				} else {
					string[] numbers = StringUtil.Split(address, ",", true);
					if (numbers.Length < 6) {
						return;
					}
					try {
						for (int i = 0; i < 2; i++) {
							port *= 256;
							port += int.Parse(numbers[4 + i]);
						}
					} catch (FormatException) {
						return;
					}
				}
			}
			// The port and current milliseconds go before the extension: "log.txt" becomes
			// "log_1025_<millis>.txt". With no dot, or a dot only at the start, they are added at
			// the end.
			int dotIndex = GetRecordToFile().LastIndexOf(".", StringComparison.Ordinal);
			if (dotIndex > 0) {
				keepAliveTimer.SetRecordToFile(StringUtil.Substring(GetRecordToFile(), 0, dotIndex) + "_" + port + "_" + Clock.CurrentTimeMillis() + StringUtil.SubstringFrom(GetRecordToFile(), dotIndex));
			} else {
				keepAliveTimer.SetRecordToFile(GetRecordToFile() + "_" + port + "_" + Clock.CurrentTimeMillis());
			}
		}
		/// <summary>
		/// A data host in 10.x, 192.168.x, or 172.x with a second octet above Phase15 and below 32
		/// is replaced by the control host; an identical host is returned at once.
		/// </summary>
		private string ResolveAddress(string controlHost, string dataHost) {
			if (controlHost.Equals(dataHost)) {
				return controlHost;
			}
			string[] octets = StringUtil.Split(dataHost, ".", true);
			int first = StringUtil.ParseInt(octets[0]);
			int second = StringUtil.ParseInt(octets[1]);
			if (first == 10 || (first == 172 && second > Phase15 && second < 32 || first == 192 && second == 168)) {
				return controlHost;
			}
			return dataHost;
		}
		internal override void UpdateIpVersionEffective() {
			SecurityMode = 3;
		}
		public bool IsIdle() {
			return activeActionCount == 0;
		}
		public int GetActiveCount() {
			return activeActionCount;
		}
		public ObjectList GetDirectoryEntries() {
			return directoryEntries;
		}
		public int GetEntryCount() {
			return directoryEntries.Count;
		}
		public ResourceInfo GetEntry(int index) {
			EnsureEntryLoaded(index);
			return (ResourceInfo)directoryEntries[index];
		}
		/// <summary>
		/// Throws error 202 for an index out of range and fills an empty slot with a new
		/// ResourceInfo, so GetEntry never returns null.
		/// </summary>
		internal void EnsureEntryLoaded(int index) {
			if (index < 0 || index >= directoryEntries.Count) {
				throw new MailException(202, "Invalid DirEntry index.");
			}
			if (directoryEntries[index] == null) {
				directoryEntries.SetAt(new ResourceInfo(), index);
			}
		}
		/// <summary>
		/// When no notifier is set, the error is dropped; otherwise the call waits for the handler,
		/// which also gets the last reply.
		/// </summary>
		public override void OnProxyError(int code, string description) {
			if (errorNotifier != null) {
				SyncExtensions.WaitSync(errorNotifier.FireError(code, description, GetLastReply()));
			}
		}
	}
}
