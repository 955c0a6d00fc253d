/*
 * Part of FtpSession that holds thin async wrappers and one large configuration dispatcher.
 * ConfigOptionAsync matches a ConfigEntry key against a fixed set of names. When IsFlag() is true
 * it returns the current value as text; otherwise it parses and stores the value in a field, in a
 * paired setter, or on keepAliveTimer. Any key it does not recognise goes to ReadRawLineAsync.
 * ApplyTransferModeAsync sends a status only on a live connection but always records the mode, and
 * ConnectAsync runs its setup only when not already connected.
 */
using System;
using System.Threading.Tasks;

namespace TlsHandshake {
	internal partial class FtpSession : TransferSession  {
		/// <summary>
		/// Only forwards ActionAppend to SendStatusAsync; ConfigureAwait(false) is used throughout
		/// so continuations do not need the caller's context.
		/// </summary>
		private async Task SendPendingAsync() {
			await SendStatusAsync(ActionAppend).ConfigureAwait(false);
		}
		private async Task RunCommandAsync(string command) {
			await ChangeDirectoryAsync2(command).ConfigureAwait(false);
		}
		/// <summary>
		/// Mode 1 sends Phase14 and mode 2 sends Phase15; any other value sends nothing.
		/// transferMode is stored in every case, so mode 3 on a live connection, or any mode while
		/// disconnected, is just recorded.
		/// </summary>
		private async Task ApplyTransferModeAsync(int mode) {
			if (IsConnected3()) {
				if (mode == 1) {
					await SendStatusAsync(Phase14).ConfigureAwait(false);
				} else if (mode == 2) {
					await SendStatusAsync(Phase15).ConfigureAwait(false);
				}
			}
			transferMode = mode;
		}
		private async Task<bool> VerifyConnectionAsync() {
			return await CheckConnectionAsync().ConfigureAwait(false);
		}
		/// <summary>
		/// Each branch follows one convention: IsFlag() true is a query and returns the value as
		/// text, false is an assignment that falls through to return "". Example: querying
		/// "FTPProxyType" with dataPort 21 returns "21", while assigning it stores GetInt() into
		/// dataPort and returns "".
		/// </summary>
		private async Task<string> ConfigOptionAsync(ConfigEntry settings) {
			// Both key names read and write the same setting through IsTransferActive and
			// SetTransferActive.
			if (settings.KeyEquals("BlockConnectOnPASV") || settings.KeyEquals("ConnectDIFirst")) {
				if (settings.IsFlag()) {
					return IsTransferActive().ToString();
				} else {
					SetTransferActive(settings.GetBool());
				}
			} else if (settings.KeyEquals("MultilineBanner")) {
				if (settings.IsFlag()) {
					return isRenamePending.ToString();
				} else {
					isRenamePending = settings.GetBool();
				}
			} else if (settings.KeyEquals("FTPProxyType")) {
				if (settings.IsFlag()) {
					return dataPort.ToString();
				} else {
					dataPort = settings.GetInt();
				}
			} else if (settings.KeyEquals("FTPProxyUser")) {
				if (settings.IsFlag()) {
#pragma warning disable CS8603
					// fileNamePrefix is returned as is, so this query can yield null, unlike the
					// string keys that use ?? "".
					return fileNamePrefix;
#pragma warning restore CS8603
				} else {
#pragma warning disable CS8601
					fileNamePrefix = settings.GetRawValue();
#pragma warning restore CS8601
				}
			} else if (settings.KeyEquals("FTPProxyPassword")) {
				if (settings.IsFlag()) {
#pragma warning disable CS8603
					return account;
#pragma warning restore CS8603
				} else {
#pragma warning disable CS8601
					account = settings.GetRawValue();
#pragma warning restore CS8601
				}
			} else if (settings.KeyEquals("PortRange")) {
				if (settings.IsFlag()) {
					// A null port range from keepAliveTimer is reported as "".
					return keepAliveTimer.GetPortRange() ?? "";
				} else {
					keepAliveTimer.SetPortRange(settings.GetRawValue());
				}
			} else if (settings.KeyEquals("PortRangeLastPort")) {
				if (settings.IsFlag()) {
					return keepAliveTimer.GetLastPort().ToString();
				} else {
					keepAliveTimer.SetLastPort(settings.GetInt());
				}
			} else if (settings.KeyEquals("UseRemoteHostAddressForPassive")) {
				if (settings.IsFlag()) {
					return isSuspended.ToString();
				} else {
					isSuspended = settings.GetBool();
				}
			} else if (settings.KeyEquals("ActiveModePORTAddress")) {
				if (settings.IsFlag()) {
					return currentPath ?? "";
				} else {
#pragma warning disable CS8601
					currentPath = settings.GetValue();
#pragma warning restore CS8601
				}
			} else if (settings.KeyEquals("MaxDirEntries")) {
				if (settings.IsFlag()) {
					return selectedIndex.ToString();
				} else {
					selectedIndex = settings.GetInt();
				}
			} else if (settings.KeyEquals("UseClearChannel") || settings.KeyEquals("UseClearCommandChannel")) {
				if (settings.IsFlag()) {
					return IsConnected2().ToString();
				} else {
					// Unlike plain field writes, this assignment awaits ConfigureAsync, so setting
					// the key can do asynchronous work.
					await ConfigureAsync(settings.GetBool()).ConfigureAwait(false);
				}
			} else if (settings.KeyEquals("UseClearDataChannel")) {
				if (settings.IsFlag()) {
					return IsPassive().ToString();
				} else {
					SetPassive(settings.GetBool());
				}
			} else if (settings.KeyEquals("IgnorableErrors")) {
				if (settings.IsFlag()) {
					// The list is read back comma-joined and written by splitting on commas, so
					// "a,b" is stored as two items and read back as "a,b".
					return StringUtil.Join(fileListLines, ",");
				} else {
					fileListLines = StringUtil.Split(settings.GetValue(), ",");
				}
			} else if (settings.KeyEquals("IgnoreDISSLHandshakeErrors")) {
				// A query always returns "False"; an assignment matches this branch but stores
				// nothing and returns "".
				if (settings.IsFlag()) {
					return false.ToString();
				}
			} else if (settings.KeyEquals("StopSSLBeforeDisconnecting")) {
				if (settings.IsFlag()) {
					return isSecure.ToString();
				} else {
					isSecure = settings.GetBool();
				}
			} else if (settings.KeyEquals("UseOldAUTHSSL")) {
				if (settings.IsFlag()) {
					return IsBinary().ToString();
				} else {
					SetBinary(settings.GetBool());
				}
			} else if (settings.KeyEquals("DisconnectDIWhenSSLComplete")) {
				if (settings.IsFlag()) {
					return IsAscii().ToString();
				} else {
					SetAscii(settings.GetBool());
				}
			} else if (settings.KeyEquals("ReuseSSLSessionInDI")) {
				if (settings.IsFlag()) {
					return IsResumeEnabled().ToString();
				} else {
					SetResumeEnabled(settings.GetBool());
				}
			} else if (settings.KeyEquals("ReusePISSLSessionInDI")) {
				if (settings.IsFlag()) {
					return IsVerbose2().ToString();
				} else {
					SetVerbose2(settings.GetBool());
				}
			} else if (settings.KeyEquals("UseProtWhenImplicit")) {
				if (settings.IsFlag()) {
					return isMlsdEnabled.ToString();
				} else {
					isMlsdEnabled = settings.GetBool();
				}
			} else if (settings.KeyEquals("UseEPSV")) {
				if (settings.IsFlag()) {
					return isTemporary.ToString();
				} else {
					isTemporary = settings.GetBool();
				}
			} else if (settings.KeyEquals("UseEPRT")) {
				if (settings.IsFlag()) {
					return isSecureData.ToString();
				} else {
					isSecureData = settings.GetBool();
				}
			} else if (settings.KeyEquals("SingleLineCommandResponse")) {
				if (settings.IsFlag()) {
					return isPreservingDates.ToString();
				} else {
					isPreservingDates = settings.GetBool();
				}
			} else if (settings.KeyEquals("DirEntryFormat")) {
				if (settings.IsFlag()) {
					// Reports "" while no DirEntryFormat has been assigned.
					return controlStream == null ? "" : controlStream.GetFormat();
				} else {
					// Each assignment replaces controlStream with a new DirEntryFormat built from
					// the value.
					controlStream = new DirEntryFormat(settings.GetValue());
				}
			} else if (settings.KeyEquals("DirEntryPattern")) {
				if (settings.IsFlag()) {
					return GetRawRecord();
				} else {
					SetRawRecord(settings.GetValue());
				}
			} else if (settings.KeyEquals("IgnoreEntries")) {
				if (settings.IsFlag()) {
					return StringUtil.Join(featureList, ",");
				} else {
					// Stored via StringUtil.Tokenize rather than Split, but still read back joined
					// with commas.
					featureList = StringUtil.Tokenize(settings.GetValue(), ",", true, false);
				}
			} else if (settings.KeyEquals("CheckTotalEntry")) {
				if (settings.IsFlag()) {
					// The literals match what bool.ToString() returns, so these keys format the
					// same as the others.
					return isKeepAlive ? "True" : "False";
				} else {
					isKeepAlive = settings.GetBool();
				}
			} else if (settings.KeyEquals("SynchronizeDIEvents")) {
				if (settings.IsFlag()) {
					return isAutoDetect.ToString();
				} else {
					isAutoDetect = settings.GetBool();
				}
			} else if (settings.KeyEquals("CalculatePercentDone")) {
				if (settings.IsFlag()) {
					return IsListCached().ToString();
				} else {
					SetListCached(settings.GetBool());
				}
			} else if (settings.KeyEquals("PreserveFileTime")) {
				if (settings.IsFlag()) {
					return IsStrict().ToString();
				} else {
					SetStrict(settings.GetBool());
				}
			} else if (settings.KeyEquals("FileTimeFormat")) {
				if (settings.IsFlag()) {
#pragma warning disable CS8603
					return dateFormat;
#pragma warning restore CS8603
				} else {
#pragma warning disable CS8601
					dateFormat = settings.GetValue();
#pragma warning restore CS8601
				}
			} else if (settings.KeyEquals("UseModeZ")) {
				if (settings.IsFlag()) {
					return IsConnected().ToString();
				} else {
					// The assignment goes through SetBinaryModeAsync and is awaited, while the
					// query reads IsConnected().
					await SetBinaryModeAsync(settings.GetBool()).ConfigureAwait(false);
				}
			} else if (settings.KeyEquals("ModeZCompressionLevel")) {
				if (settings.IsFlag()) {
					return GetMaxRetries().ToString();
				} else {
					// The query reports GetMaxRetries() and the assignment awaits SeekAsync with
					// the parsed integer.
					await SeekAsync(settings.GetInt()).ConfigureAwait(false);
				}
			} else if (settings.KeyEquals("DILinger")) {
				if (settings.IsFlag()) {
					// This key and the following keys through MaxTransferRate keep their values on
					// keepAliveTimer rather than on this session.
					return keepAliveTimer.IsBlocking().ToString();
				} else {
					keepAliveTimer.SetBlocking(settings.GetBool());
				}
			} else if (settings.KeyEquals("DILingerTime")) {
				if (settings.IsFlag()) {
					return keepAliveTimer.GetBufferSize().ToString();
				} else {
					keepAliveTimer.SetBufferSize(settings.GetInt());
				}
			} else if (settings.KeyEquals("DIMaxLineLength")) {
				if (settings.IsFlag()) {
					return keepAliveTimer.GetSendTimeout().ToString();
				} else {
					keepAliveTimer.SetSendTimeout(settings.GetInt());
				}
			} else if (settings.KeyEquals("RealTimeUpload")) {
				if (settings.IsFlag()) {
					return keepAliveTimer.IsRealTimeUpload().ToString();
				} else {
					keepAliveTimer.SetRealTimeUpload(settings.GetBool());
				}
			} else if (settings.KeyEquals("RealTimeUploadAgeLimit")) {
				if (settings.IsFlag()) {
					return keepAliveTimer.GetRealTimeUploadAgeLimit().ToString();
				} else {
					keepAliveTimer.SetRealTimeUploadAgeLimit(settings.GetInt());
				}
			} else if (settings.KeyEquals("MaxTransferRate")) {
				if (settings.IsFlag()) {
					return keepAliveTimer.GetTransferredBytes().ToString();
				} else {
					// This is the only key parsed with GetLong, so values beyond the int range are
					// accepted here.
					keepAliveTimer.SetTransferredBytes(settings.GetLong());
				}
			} else if (settings.KeyEquals("AppendToLocalFile")) {
				if (settings.IsFlag()) {
					return isFollowingLinks ? "True" : "False";
				} else {
					isFollowingLinks = settings.GetBool();
				}
			} else if (settings.KeyEquals("UseMLSD")) {
				if (settings.IsFlag()) {
					return isAborted ? "True" : "False";
				} else {
					isAborted = settings.GetBool();
				}
			} else if (settings.KeyEquals("UseMLST")) {
				if (settings.IsFlag()) {
					return isAppending ? "True" : "False";
				} else {
					isAppending = settings.GetBool();
				}
			} else if (settings.KeyEquals("ActiveModeIP")) {
				if (settings.IsFlag()) {
					return listingText ?? "";
				} else {
#pragma warning disable CS8601
					listingText = settings.GetValue();
#pragma warning restore CS8601
				}
			} else if (settings.KeyEquals("DILocalPort")) {
				if (settings.IsFlag()) {
					return lastReplyCode.ToString();
				} else {
					lastReplyCode = settings.GetInt();
				}
			} else if (settings.KeyEquals("VirtualHostName")) {
				if (settings.IsFlag()) {
#pragma warning disable CS8603
					return errorMessage;
#pragma warning restore CS8603
				} else {
#pragma warning disable CS8601
					errorMessage = settings.GetValue();
#pragma warning restore CS8601
				}
			} else if (settings.KeyEquals("AutoSelectDataIP")) {
				if (settings.IsFlag()) {
					return isEpsvEnabled ? "True" : "False";
				} else {
					isEpsvEnabled = settings.GetBool();
				}
			} else if (settings.KeyEquals("RawDirListData") && settings.IsFlag()) {
				// The query converts the current transferBuffer bytes to text with
				// StringUtil.BytesToString.
				return StringUtil.BytesToString(transferBuffer);
			} else if (settings.KeyEquals("ApplyFileMaskLocally")) {
				if (settings.IsFlag()) {
					return isDebugEnabled ? "True" : "False";
				} else {
					isDebugEnabled = settings.GetBool();
				}
			} else if (settings.KeyEquals("FTPKeepAlive")) {
				if (settings.IsFlag()) {
					return isSynced ? "True" : "False";
				} else {
					isSynced = settings.GetBool();
				}
			} else if (settings.KeyEquals("FTPKeepAliveTime")) {
				if (settings.IsFlag()) {
					return commandTimeout.ToString();
				} else {
					commandTimeout = settings.GetInt();
				}
			} else {
				// Unrecognised keys return whatever ReadRawLineAsync produces for the same entry,
				// for both queries and assignments.
				return await ReadRawLineAsync(settings).ConfigureAwait(false);
			}
			// Reached by every handled assignment and by the IgnoreDISSLHandshakeErrors
			// assignment, so an assignment normally yields "".
			return "";
		}
		private async Task ConnectAsync() {
			// When IsConnected3() is already true, the method does nothing.
			if (!IsConnected3()) {
				// Progress is reported at level 2 with host and port joined by a colon, for
				// example "...at host:21.", using the session's cancellation token.
				await NotifyProgressAsync(2, "Connecting to FTP server at " + GetRemoteHost() + ":" + GetRemotePort().ToString() + ".", GetCancellationToken()).ConfigureAwait(false);
				// Encryption is enabled before ValidateSessionAsync runs, so validation sees the
				// encrypted setting.
				SetEncryption(true);
				await ValidateSessionAsync().ConfigureAwait(false);
			}
		}
	}
}
