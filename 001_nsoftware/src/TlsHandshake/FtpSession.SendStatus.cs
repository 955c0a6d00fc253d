/*
 * Runs one numbered FTP action selected by Step, using activeActionCount as a busy marker shared
 * with any action already running. While an action is active, only step 0 (tear down) and step 1
 * (abort, then wait) are accepted. Otherwise the method marks Step as active, sends the matching
 * control commands, and for transfers and listings prepares keepAliveTimer's data connection,
 * attaching the stream before the command is sent. Afterwards it drains that connection, closes
 * the streams it opened, and may copy file times. It then resets shared state and reports the
 * first error through OnError before FinishAction.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using Common;

namespace TlsHandshake
{
  internal partial class FtpSession : TransferSession
  {
    internal async Task SendStatusAsync(int Step)
    {
      // A nonzero activeActionCount means an action is running; here only steps 0 and 1 are
      // allowed, and any other step throws.
      if (activeActionCount != 0)
      {
        if (Step != 1 && Step != 0)
          throw new MailException(ReplyCode143, "Busy performing current action.");
        // Closing keeps the request for step 1 even if a failed ABOR later turns Step into 0.
        bool Closing = Step == 1;
        bool Disposed = false;
        // The abort reports an error, polls in Phase20 delays until the count reaches 0, writes
        // raw bytes and sends ABOR; Disposed records that ABOR went out.
        if (Step == 1)
        {
          try
          {
            if (activeActionCount != 0)
              OnError(new MailException(ReplyCode141, "FTP protocol error: Transfer aborted by user"));
            while (activeActionCount != 0)
              await NetworkHelpers.DelayAsync(null, Phase20);
            SetAutoReconnect(true);
            WriteRaw(new byte[] { 255, 244, 255, 242 });
            await SendRecordAsync("ABOR", null, false, false).ConfigureAwait(false);
            Disposed = true;
          }
          catch (MailException ex)
          {
            // A failed ABOR is reported through SendReplyAsync, and Step becomes 0 so the teardown
            // below runs instead.
            await SendReplyAsync(ReplyCode141, "Failed to send ABOR command: " + MailException.GetMessage(ex), GetCancellationToken()).ConfigureAwait(false);
            Step = 0;
          }
        }
        // Teardown turns security off, quits the base session and calls the timer's connect
        // routine with both flags false.
        if (Step == 0)
        {
          await ChangeSecurityAsync(false);
          await QuitBaseAsync().ConfigureAwait(false);
          await keepAliveTimer.ConnectInternalAsync(false, false).ConfigureAwait(false);
        }
        // After step 1, this waits for the running action to clear the count against a deadline
        // and throws error 201 once the deadline has passed.
        if (Closing)
        {
          NetworkHelpers.ResetHandle(waitHandle);
          // The deadline is Timeout * TimeoutInMilliseconds, or 10000 ms when Timeout is 0 or
          // negative.
          DateTimeValue Logger = new DateTimeValue().AddMilliseconds(Timeout > 0 ? Timeout * TimeoutInMilliseconds : 10000);
          while (activeActionCount != 0)
          {
            if (Logger.CompareTo(DateTimeValue.CreateNow()) < 0)
              throw new MailException(201, "Timeout.");
            await NetworkHelpers.DelayAsync(waitHandle, Phase20).ConfigureAwait(false);
          }
        }
        // Passive mode is switched off only when ABOR was sent without error.
        if (Disposed)
          await SetPassiveModeAsync(false).ConfigureAwait(false);
        return;
      }

      // When nothing is running, steps 0 and 1 have nothing to stop.
      if (Step == 0 || Step == 1)
        return;
      // Step Phase24 is refused while IsConnected3 reports true.
      if (Step == Phase24)
      {
        if (IsConnected3())
          throw new MailException(ReplyCode143, "Busy performing current action.");
        await StartAsync().ConfigureAwait(false);
        return;
      }

      ResetSession();
      // This runs step 2 first when not connected. activeActionCount is still 0 here, so the
      // nested call is not rejected as busy, and its own cleanup resets the count before this
      // action claims it.
      if (!IsConnected3() && Step != 2 && Step != 3)
        await SendStatusAsync(2).ConfigureAwait(false);
      // From here every exit must put the count back to 0, as the catch below and the final
      // cleanup do.
      activeActionCount = Step;

      StreamAdapter PrimaryEndpoint = null;
      StreamAdapter FallbackEndpoint = null;
      // Transport stays null when RemotePath is empty; transfers then use LocalStream or
      // SourceStream.
      LocalFile Transport = null;
      if (RemotePath.Length > 0)
        Transport = new LocalFile(RemotePath);
      // Connected decides whether the streams are closed in the cleanup. It becomes true when this
      // method opens them from a local file.
      bool Connected = useBlocking;
      long startByte = 0L;
      try
      {
        // fileSizeText holds the resume offset, for example "1024" gives startByte 1024; text that
        // is not a number clears the count and throws.
        if (fileSizeText != null && fileSizeText.Length > 0)
          startByte = long.Parse(fileSizeText);
      }
      catch (FormatException ex)
      {
        activeActionCount = 0;
        throw new MailException(ReplyCommandSuperfluous, "Invalid StartByte: " + MailException.GetMessage(ex));
      }
      keepAliveTimer.SetStartByte(startByte);
      // FirstError keeps the first failure; later failures are only stored while it is still null.
      MailException FirstError = null;

      try
      {
        switch (Step)
        {
          case 2:
          case 16:
            // Only step 2 does session setup; step 16 goes straight to the directory change.
            if (Step == 2)
            {
              isSslRequested = false;
              await SetTransferModeAsync(true).ConfigureAwait(false);
              // isSslRequested is cleared first, so CloseAsync runs only if it is still false
              // after SetTransferModeAsync(true).
              if (!isSslRequested)
                await CloseAsync().ConfigureAwait(false);
              // PROT P is chosen when isMlsdEnabled is set and the IP version is 1, or it is 0 and
              // the remote port is not 21.
              if (isBinaryMode)
              {
                await SendAsync("PBSZ 0").ConfigureAwait(false);
                await SendAsync("PROT C").ConfigureAwait(false);
              }
              else if (isMlsdEnabled && (GetIpVersion() == 1 || (GetIpVersion() == 0 && GetRemotePort() != 21)))
              {
                await SendAsync("PBSZ 0").ConfigureAwait(false);
                await SendAsync("PROT P").ConfigureAwait(false);
              }
              if (isAuthenticated)
              {
                await SendAsync("CCC").ConfigureAwait(false);
                await FlushAsync3().ConfigureAwait(false);
              }
              // transferMode 1 sends TYPE A and 2 sends TYPE I; cases 14 and 15 set these values
              // so that the next setup applies them again.
              if (transferMode == 1)
                await SendCommandWithArgAsync("TYPE", "A").ConfigureAwait(false);
              else if (transferMode == 2)
                await SendCommandWithArgAsync("TYPE", "I").ConfigureAwait(false);
              // When isCanceled is set, MODE Z is sent, followed by a compression level taken from
              // maxRetries.
              if (isCanceled)
              {
                await SendCommandWithArgAsync("MODE", "Z").ConfigureAwait(false);
                await SendCommandWithArgAsync("OPTS MODE Z LEVEL", maxRetries.ToString()).ConfigureAwait(false);
              }
              // An empty fileName ends step 2 here; otherwise it shares the directory change with
              // step 16.
              if (fileName.Length == 0)
                break;
            }
            if (fileName.Equals(".."))
              await SendAsync("CDUP").ConfigureAwait(false);
            else
              await SendCommandWithArgAsync("CWD", fileName).ConfigureAwait(false);
            // The cached entries are cleared because they belonged to the previous directory.
            directoryEntries.Clear();
            break;

          case 3:
            // QUIT is sent only while connected. Its error is passed to OnError instead of being
            // thrown, and the finally block still flushes and resets the transfer mode.
            if (!IsConnected3())
              break;
            try
            {
              try
              {
                await SendAsync("QUIT").ConfigureAwait(false);
              }
              catch (MailException LastError)
              {
                if (LastError.GetErrorCode() == 301)
                  await NotifyProgressAsync(2, "Forcing disconnection from FTP server.", GetCancellationToken()).ConfigureAwait(false);
                OnError(LastError);
              }
            }
            finally
            {
              if (isSecure && HandshakeState == 3)
                await FlushAsync3().ConfigureAwait(false);
              await SetTransferModeAsync(false).ConfigureAwait(false);
            }
            break;

          case 4:
            // A download refuses to overwrite an existing file unless isKeepAliveEnabled or
            // isFollowingLinks is set.
            if (!isKeepAliveEnabled && Transport != null && Transport.Exists() && !isFollowingLinks)
              throw new MailException(ReplyCode148, "LocalFile already exists and Overwrite is False.");
            if (serverResponse == null || serverResponse.Length == 0)
              throw new MailException(ReplyCode146, "Please specify a remote file for download.");
            if (Transport != null)
            {
              if (startByte > 0L && !Transport.Exists())
                throw new MailException(ReplyCode145, "Local file does not exist and StartByte > 0");
              if (isFollowingLinks && !Transport.Exists())
                throw new MailException(ReplyCode145, "Local file does not exist and AppendToLocalFile=True");
              LocalFile file = Transport;
              // The file is opened for appending when resuming or when isFollowingLinks is set, so
              // the file must already exist in both cases.
              bool append = startByte > 0L || isFollowingLinks;
              // A stream opened here is always closed in the cleanup because Connected is set,
              // while LocalStream is closed only when useBlocking was true.
              FallbackEndpoint = StreamAdapter.Wrap(new ForwardingStream(StreamAdapter.GetStream(new FileWriteAdapter(file, append))));
              Connected = true;
            }
            else
              FallbackEndpoint = LocalStream;
            Segments[1].Size = 0L;
            // If SIZE is rejected with a MailException, the size stays 0; otherwise the text after
            // the 4-character reply prefix is parsed, so "213 2048" gives 2048.
            if (isListCached)
            {
              try
              {
                await SendCommandWithArgAsync("SIZE", serverResponse).ConfigureAwait(false);
                Segments[1].Size = long.Parse(StringUtil.Substring(ResponseText, 4));
              }
              catch (MailException)
              {
              }
            }
            // Mode 3 is used when there is an output stream and mode 1 when there is not; the
            // stream is attached before RETR so that incoming data has somewhere to go.
            await keepAliveTimer.PrepareDataConnectionAsync(FallbackEndpoint != null ? 3 : 1).ConfigureAwait(false);
            await LoadListingAsync().ConfigureAwait(false);
            keepAliveTimer.SetOutputStream(FallbackEndpoint);
            // REST is sent only for a nonempty offset other than "0", for example REST 1024.
            if (fileSizeText.Length > 0 && !fileSizeText.Equals("0"))
              await SendCommandWithArgAsync("REST", fileSizeText).ConfigureAwait(false);
            await SendCommandWithArgAsync("RETR", serverResponse).ConfigureAwait(false);
            // Session processing is pumped until the timer reports no pending work, which means
            // the transfer has completed.
            while (keepAliveTimer.GetPendingCount() != 0)
              await ((ExpectSession)this).StartAsync().ConfigureAwait(false);
            break;

          case 5:
          case 12:
          case 13:
            // Only STOU (step 13) may leave the remote name empty.
            if (Step != 13 && (serverResponse == null || serverResponse.Length == 0))
              throw new MailException(ReplyCode146, "Please specify a remote file for upload.");
            if (Transport == null && SourceStream == null)
              throw new MailException(ReplyCode145, "Please specify a local file for upload.");
            // SourceStream is preferred, and the local file is opened only when SourceStream is
            // null.
            PrimaryEndpoint = SourceStream;
            Segments[1].Size = 0L;
            if (PrimaryEndpoint == null)
            {
              PrimaryEndpoint = StreamAdapter.Wrap(new ReadAheadStream(StreamAdapter.GetStream(new FileReadAdapter(Transport))));
              Connected = true;
              if (isListCached)
                Segments[0].Size = Transport.Length;
            }
            else if (isListCached)
            {
              try
              {
                Segments[0].Size = SourceStream.Available();
              }
              catch (IOException)
              {
              }
            }
            // The local read skips the same number of bytes that REST announces to the server.
            if (startByte != 0L)
              PrimaryEndpoint.SkipBytes(startByte);
            await keepAliveTimer.PrepareDataConnectionAsync(2).ConfigureAwait(false);
            await LoadListingAsync().ConfigureAwait(false);
            keepAliveTimer.SetInputStream(PrimaryEndpoint);
            if (fileSizeText.Length > 0 && !fileSizeText.Equals("0"))
              await SendCommandWithArgAsync("REST", fileSizeText).ConfigureAwait(false);
            // Step 5 sends STOR, step 12 sends APPE, and anything else reaching here (13) sends
            // STOU.
            if (Step == 5)
              await SendCommandWithArgAsync("STOR", serverResponse).ConfigureAwait(false);
            else if (Step == 12)
              await SendCommandWithArgAsync("APPE", serverResponse).ConfigureAwait(false);
            else
              await SendCommandWithArgAsync("STOU", serverResponse).ConfigureAwait(false);
            while (keepAliveTimer.GetPendingCount() != 0)
              await ((ExpectSession)this).StartAsync().ConfigureAwait(false);
            break;

          case 6:
            await SendCommandWithArgAsync("DELE", serverResponse).ConfigureAwait(false);
            break;

          case 7:
            await SendCommandWithArgAsync("RNFR", serverResponse).ConfigureAwait(false);
            // The new name for the rename comes from lastListingLine.
            await SendCommandWithArgAsync("RNTO", lastListingLine).ConfigureAwait(false);
            break;

          case 8:
          case 9:
            directoryEntries.Clear();
            // This path sends MLST without a data connection. When encodingName is longer than 3
            // characters and starts with a space, it is parsed without that space and without its
            // last two characters.
            if (isAppending && !isAborted)
            {
              await SendCommandWithArgAsync("MLST", isDebugEnabled ? "" : serverResponse).ConfigureAwait(false);
              if (encodingName.Length > 3 && encodingName[0] == ' ')
                await ListDirectoryAsync(StringUtil.Substring(encodingName, 1, encodingName.Length - "\r\n".Length), 6).ConfigureAwait(false);
              break;
            }
            // isAborted selects mode 6 with MLSD; otherwise step 8 uses mode 4 with NLST and step
            // 9 uses mode 5 with LIST.
            await keepAliveTimer.PrepareDataConnectionAsync(isAborted ? 6 : (Step == 8 ? 4 : 5)).ConfigureAwait(false);
            await LoadListingAsync().ConfigureAwait(false);
            await SendCommandWithArgAsync(isAborted ? "MLSD" : (Step == 8 ? "NLST" : "LIST"), isDebugEnabled ? "" : serverResponse).ConfigureAwait(false);
            while (keepAliveTimer.GetPendingCount() != 0)
              await ((ExpectSession)this).StartAsync().ConfigureAwait(false);
            break;

          case 10:
            await SendCommandWithArgAsync("MKD", serverResponse).ConfigureAwait(false);
            break;

          case 11:
            await SendCommandWithArgAsync("RMD", serverResponse).ConfigureAwait(false);
            break;

          case 14:
            await SendCommandWithArgAsync("TYPE", "A").ConfigureAwait(false);
            transferMode = 1;
            break;

          case 15:
            await SendCommandWithArgAsync("TYPE", "I").ConfigureAwait(false);
            transferMode = 2;
            break;

          case 17:
            // A nonempty homeDirectory is sent through SendDataAsync; otherwise only the passive
            // setting is applied.
            if (homeDirectory != null && homeDirectory.Length > 0)
              await SendDataAsync(homeDirectory, null, isPreservingDates).ConfigureAwait(false);
            else
              await SetPassiveModeAsync(isPreservingDates).ConfigureAwait(false);
            break;

          case 18:
            await SendCommandWithArgAsync("SIZE", serverResponse).ConfigureAwait(false);
            break;

          case 19:
            await SendCommandWithArgAsync("MDTM", serverResponse).ConfigureAwait(false);
            break;

          case 20:
            await SendCommandWithArgAsync("MODE", "Z").ConfigureAwait(false);
            break;

          case 21:
            await SendCommandWithArgAsync("MODE", "S").ConfigureAwait(false);
            break;

          case 22:
            await SendCommandWithArgAsync("OPTS MODE Z LEVEL", maxRetries.ToString()).ConfigureAwait(false);
            break;
        }
      }
      catch (IOException ex)
      {
        // IOException is given code 303, a MailException is copied, and any other exception is
        // wrapped with code 0.
        FirstError = new MailException(303, "Could not open LocalFile: " + MailException.GetMessage(ex));
      }
      catch (MailException ex)
      {
        FirstError = new MailException((Exception)ex);
      }
      catch (Exception ex)
      {
        FirstError = new MailException(ex, 0, "Unknown error: " + MailException.GetMessage(ex));
      }
      if (FirstError is null)
        FirstError = TakePendingError();
      OnError(null);

      try
      {
        try
        {
          // The data connection is drained by pumping while it connects, closing it, waiting for
          // completion and pumping pending work. Errors raised here never replace an earlier one.
          while (keepAliveTimer.IsConnecting())
            await ((ExpectSession)this).StartAsync().ConfigureAwait(false);
          await keepAliveTimer.ConnectInternalAsync(false, false).ConfigureAwait(false);
          await keepAliveTimer.WaitForCompletionAsync().ConfigureAwait(false);
          while (keepAliveTimer.GetPendingCount() != 0)
            await ((ExpectSession)this).StartAsync().ConfigureAwait(false);
        }
        catch (Exception ex)
        {
          if (FirstError is null)
            FirstError = new MailException(ex);
        }
      }
      finally
      {
        // Only streams this method opened are closed, and IOExceptions while closing are ignored.
        if (FallbackEndpoint != null && Connected)
        {
          try
          {
            FallbackEndpoint.Close();
          }
          catch (IOException)
          {
          }
          FallbackEndpoint = null;
        }
        try
        {
          if (PrimaryEndpoint != null && Connected)
            PrimaryEndpoint.Close();
          PrimaryEndpoint = null;
        }
        catch (Exception)
        {
        }
        try
        {
          // After a strict download, the MDTM text after the reply prefix is split at the dot. The
          // digits after the dot are added as milliseconds, and a Phase14-length stamp is
          // converted to milliseconds since the Unix epoch.
          if (Step == 4 && Transport != null && isStrict)
          {
            await SendCommandWithArgAsync("MDTM", serverResponse).ConfigureAwait(false);
            string stamp = StringUtil.Substring(ResponseText, 4);
            int dot = stamp.IndexOf(".", StringComparison.Ordinal);
            int fraction = 0;
            if (dot > 0)
            {
              fraction = int.Parse(StringUtil.Substring(stamp, dot + 1));
              stamp = StringUtil.Substring(stamp, 0, dot);
            }
            if (stamp.Length == Phase14)
            {
              DateTime modified = DateTime.ParseExact(stamp, "yyyyMMddHHmmss", null);
              Transport.SetLastModified((long)(modified.Subtract(new DateTime(1970, 1, 1, 0, 0, 0)).TotalMilliseconds + fraction));
            }
          }
          // After a strict upload, MFMT sends the local modification time formatted in UTC with
          // milliseconds, followed by the remote name.
          if (Step == 5 && Transport != null && isStrict)
          {
            string stamp = new DateTimeValue(Transport.GetLastModified()).FormatUtc("yyyyMMddHHmmss.fff");
            await SendRecordAsync("MFMT", stamp + " " + serverResponse, true, true).ConfigureAwait(false);
          }
        }
        catch (Exception ex)
        {
          // A failure to copy file times is only reported and does not become FirstError.
          await SendReplyAsync(ReplyCode142, "Failed to preserve file time. Error: " + MailException.GetMessage(ex), GetCancellationToken()).ConfigureAwait(false);
        }
      }

      if (!(FirstError is null))
      {
        // A failed download deletes a local file that is still empty.
        if (Step == 4 && Transport != null && Transport.Length == 0L)
          Transport.Delete();
        // Error 301 is reworded as "Interrupted." while the session is still connected and as
        // "Timeout." otherwise.
        if (FirstError.GetErrorCode() == 301)
        {
          string msg = IsConnected3() ? "Interrupted." : "Timeout.";
          FirstError = new MailException((Exception)FirstError, FirstError.GetErrorCode(), msg);
        }
      }
      if (FirstError is null)
        FirstError = TakePendingError();
      OnError(null);

      try
      {
        try
        {
          // The second argument tells ApplyModesAsync whether the action succeeded so far.
          if (!hasListing && IsConnected3())
            await ApplyModesAsync(false, FirstError is null).ConfigureAwait(false);
        }
        catch (Exception ex)
        {
          if (FirstError is null)
            FirstError = new MailException(ex);
        }
      }
      finally
      {
        // The finally block always clears the listing lines, resets the data connection to mode 0
        // and zeroes the count, so the next call is not rejected as busy.
        OnStarting();
        fileListLines = new string[0];
        await keepAliveTimer.PrepareDataConnectionAsync(0).ConfigureAwait(false);
        activeActionCount = 0;
      }

      // A failed step 2 on a live connection switches the transfer mode off.
      if (!(FirstError is null) && Step == 2 && IsConnected3())
        await SetTransferModeAsync(false).ConfigureAwait(false);
      // The final error, or null on success, is reported before FinishAction.
      OnError(FirstError);
      FinishAction();
    }
  }
}
