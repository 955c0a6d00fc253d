/*
 * Holds the query and notification helpers of an FTP session. Start and transfer notifications
 * raised on a thread other than the active session's are queued on the data channel, followed by
 * awaiting ReconnectAsync; otherwise they go to the error notifier, if one is set. Helpers that
 * override state for one call (system type, selected index) restore it in finally blocks. Size and
 * modified-time queries send a status action and read the fourth field of the reply.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

#pragma warning disable 1591

namespace TlsHandshake {
  internal partial class FtpSession : TransferSession {
    internal async System.Threading.Tasks.Task NotifyStartTransferAsync(int code, System.Threading.CancellationToken cancelToken) {
      // Queuing happens only when auto-detect is on and a different thread owns the active
      // session; with no notifier and no queuing, the call does nothing.
      if (this.isAutoDetect && this.ActiveSession != null && !ReferenceEquals(NetworkHelpers.GetCurrentThread(), this.ActiveSession))
      {
        this.dataChannel.QueueChangeDirectory(code);
        await ReconnectAsync().ConfigureAwait(false);
      }
      else if (this.errorNotifier != null)
        await this.errorNotifier.FireStartTransfer(code, cancelToken).ConfigureAwait(false);
    }

    internal async System.Threading.Tasks.Task NotifyTransferAsync(int index, long offset, byte[] payload, System.Threading.CancellationToken cancelToken) {
      if (this.isAutoDetect && this.ActiveSession != null && !ReferenceEquals(NetworkHelpers.GetCurrentThread(), this.ActiveSession))
      {
        this.dataChannel.QueueWrite(index, offset, payload);
        await ReconnectAsync().ConfigureAwait(false);
      }
      else if (this.errorNotifier != null)
        await this.errorNotifier.FireTransfer(index, offset, this.isListCached ? this.Segments[index].MapOffset(offset) : 0, payload, cancelToken).ConfigureAwait(false);
    }

    internal async System.Threading.Tasks.Task PumpQueueAsync() {
      NetworkHelpers.ResetHandle(this.SessionId);
      // Polls until the data channel is idle, waiting Phase20 between checks, with the handle
      // reset before and after.
      while (!this.dataChannel.IsIdle())
        await NetworkHelpers.DelayAsync(this.SessionId, Phase20).ConfigureAwait(false);
      NetworkHelpers.ResetHandle(this.SessionId);
    }

    internal async System.Threading.Tasks.Task<bool> CheckConnectionAsAsync(string systemType) {
      string savedSystemType = GetSystemType();
      SetSystemType(systemType);
      try
      {
        return await CheckConnectionAsync().ConfigureAwait(false);
      }
      finally
      {
        // Restored even when the check throws, so the override lasts for this one check only.
        SetSystemType(savedSystemType);
      }
    }

    internal async System.Threading.Tasks.Task<bool> LoadDirectoryEntriesAsync() {
      if (!IsConnected3())
        await SyncStateAsync().ConfigureAwait(false);
      int savedPosition = this.selectedIndex;
      // The selection is cleared while loading and restored in the finally block.
      this.selectedIndex = -1;
      try
      {
        try
        {
          await PrepareAsync().ConfigureAwait(false);
          await EnsureLoggedInAsync().ConfigureAwait(false);
          // True only if at least one entry was loaded; any exception falls through to return
          // false.
          return this.directoryEntries.Count > 0;
        }
        catch (Exception)
        {
        }
      }
      finally
      {
        ClearPassword(null);
        // Entries are discarded after every call, so only the count is reported.
        this.directoryEntries.Clear();
        this.selectedIndex = savedPosition;
      }
      return false;
    }

    internal async System.Threading.Tasks.Task<long> TryGetLocalSizeAsync() {
      try
      {
        return await GetLocalSizeAsync().ConfigureAwait(false);
      }
      catch (Exception)
      {
        // Any failure yields 0, which cannot be told apart from an empty file.
        return 0L;
      }
    }

    internal async System.Threading.Tasks.Task<long> GetRemoteSizeAsync() {
      await SendStatusAsync(ActionGetFileSize).ConfigureAwait(false);
      // long.Parse throws on a non-numeric field, and nothing here catches it.
      return long.Parse(StringUtil.GetField(this.ResponseText, 4));
    }

    internal async System.Threading.Tasks.Task<string> TryReadNextLineAsync() {
      try
      {
        return await ReadNextLineAsync().ConfigureAwait(false);
      }
      catch (Exception)
      {
        return "";
      }
    }

    internal async System.Threading.Tasks.Task<string> GetModifiedTimeAsync() {
      await SendStatusAsync(ActionGetModifiedTime).ConfigureAwait(false);
      string value = StringUtil.GetField(this.ResponseText, 4);
      if (this.dateFormat != null && this.dateFormat.Length > 0)
        return ParseModifiedDate(value);
      // The raw field is returned when no date format is set.
      return value;
    }

    internal async System.Threading.Tasks.Task<string> GetCurrentDirectoryAsync() {
      if (IsConnected3())
      {
        this.fileName = "";
        await SendAsync("PWD").ConfigureAwait(false);
        int start = 0;
        while (start < this.ResponseText.Length)
        {
          // start ends just past the first quote. For `257 "/x"`, start is 5 and the next loop
          // stops end at 7.
          if (this.ResponseText[start++] == '"')
            break;
        }

        int end = start;
        for (; end < this.ResponseText.Length; end++)
        {
          if (this.ResponseText[end] == '"')
            break;
        }

        this.fileName = StringUtil.GetString(this.ResponseText, start, end);
      }

      // When not connected, the previously stored value is returned unchanged.
      return this.fileName;
    }

    internal async System.Threading.Tasks.Task ResetSessionAsync() {
      this.dataChannel = new FtpOperation(this, this.SessionId);
      if (this.keepAliveTimer != null)
      {
        // The old timer is disposed before its replacement is created.
        this.keepAliveTimer.Dispose(true);
        this.keepAliveTimer = null;
      }

      this.keepAliveTimer = new TransferSession2(this, this.SessionId);
      SetBufferSize2(21);
      SetMode(LicenseChecker.Default);

      await StartAsync2(true).ConfigureAwait(false);

      // Defaults are applied only after StartAsync2 completes.
      SetTimeout(60);
      this.activeActionCount = 0;
      this.transferMode = 0;
      this.isLoggedIn = false;
      this.isKeepAliveEnabled = true;
      this.isBinary = false;
      this.isMlsdEnabled = true;
      this.isTemporary = this.isSecureData = false;
      this.isTransferActive = false;
      this.isEpsvEnabled = true;
      this.isSuspended = false;
      this.isSslRequested = false;
      this.isPreservingDates = false;

      SetFlag(true);
      ResetState();
      SetRemoteAddress("");
    }

    internal async System.Threading.Tasks.Task QuitAsync() {
      await SendStatusAsync(0).ConfigureAwait(false);
    }
  }
}
