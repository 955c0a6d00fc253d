/*
 * Runs one numbered FTP action on this connection. Index picks connect, disconnect, download,
 * upload, listing, file and directory commands, or transfer-type and mode settings, while 0 and 1
 * act on an action already running. While an action runs, pendingCount holds its index, so a
 * second call can tear it down or abort it and then poll until pendingCount drops back to zero. A
 * normal action prepares local streams and the start byte, issues its commands, and waits while
 * connectionHandler reports a nonzero state. Cleanup then drains and closes the data channel,
 * closes owned streams, optionally copies file times, clears pendingCount and publishes any error
 * through SetLastError.
 */
using System;
using System.IO;
using System.Threading.Tasks;

namespace FtpClient {
  internal sealed partial class FtpConnection : FileAttachable {
    private async Task PerformActionAsync(int Index) {
      bool flagA;
      bool flagB;
      bool flagC;
      long length;
      DateFormatter entry;
      // headerReader feeds uploads and bodyReader receives downloads; lineA keeps the first error
      // so that the cleanup steps below still run before it is reported.
      StreamAdapter headerReader = null;
      StreamAdapter bodyReader = null;
      FileHandle dataStream = null;
      EngineException lineA = null;

      // A nonzero pendingCount means another action is in progress, so only 0 (tear down) and 1
      // (abort) are accepted here and every other index fails with code 143.
      if (pendingCount != 0) {
        if (Index != 1 && Index != 0) {
          throw new EngineException(143, "Busy performing current action.");
        }
        // flagB records the abort request before Index may be rewritten to 0 by a failed ABOR, so
        // the wait for completion below still happens.
        flagB = Index == 1;
        flagC = false;

        if (Index == 1) {                       // attempt to abort pending task
          try {
            if (pendingCount != 0)
              SetLastError(new EngineException(141, "FTP protocol error: Transfer aborted by user"));

            // Polls every 20 ms until pendingCount is zero, then sends the Telnet interrupt bytes
            // in urgent mode followed by ABOR.
            while (pendingCount != 0) {
              await ThreadWaiter.DelayAsync(null, 20);
            }

            // send an Abort command
            byte[] buffer = {255, 244, 255, 242}; // IAC, IP, IAC, DM  -  Telnet format
            SetUrgentMode(true);
            SendRaw(buffer);
            await TransferAsync("ABOR", null, false, false);
            flagC = true;

          } catch (EngineException lineB) {
            ReportError(141, "Failed to send ABOR command: " + EngineException.Describe(lineB));
            // Falling back to 0 turns a failed abort into a hard teardown of the session, the
            // pending state and the data connection.
            Index = 0;
          }
        }
        if (Index == 0) {
          await CloseSessionAsync(false);
          await ClearPendingAsync();
          await connectionHandler.CloseAsync(false, false);
        }
        if (flagB) {
          ThreadWaiter.Signal(syncRoot);
          // The deadline is timeout * timeoutFactor milliseconds, or 10000 ms when timeout is zero
          // or negative; for example, timeout 5 with timeoutFactor 1000 gives 5000 ms before code
          // 201 is thrown.
          entry = new DateFormatter().AddMilliseconds(((timeout > 0) ? (timeout * timeoutFactor) : 10000));
          while (pendingCount != 0) {
            if (entry.CompareTo(DateFormatter.Now()) < 0) {
              throw new EngineException(201, "Timeout.");
            }
            await ThreadWaiter.DelayAsync(syncRoot, 20);
          }
        }
        // flagC is true only when ABOR was sent without error.
        if (flagC) {
          await SetPassiveAsync(false);
        }
        return;
      }

      // With nothing pending, abort and tear-down have nothing to act on.
      if (Index == 0 || Index == 1)
        return;

      // Action 24 resets state only while disconnected; when connected it is treated as busy.
      if (Index == 24) {
        if (IsConnected()) {
          throw new EngineException(143, "Busy performing current action.");
        }
        ResetState();
        return;
      }

      ClearReplies();
      // Every action other than 2 (connect) and 3 (disconnect) first runs the connect action when
      // no connection exists.
      if (!IsConnected()) {
        switch (Index) {
          case 2:
          case 3:
            break;
          default:
            await StartActionAsync(2);
            break;
        }
      }

      // pendingCount is set before any I/O so that concurrent calls see the connection as busy and
      // can abort it.
      pendingCount = Index;

      // reset session
      if (localFile.Length > 0)
        dataStream = new FileHandle(localFile);
      flagA = closeLocalStreams;
      length = 0;
      try {
        // An empty or null restartOffset leaves the start byte at 0. A non-numeric value clears
        // pendingCount before throwing 202, so the connection is not left marked busy.
        if (restartOffset != null && restartOffset.Length > 0) length = long.Parse(restartOffset);
      }
      catch (FormatException formatError) {
        string text = "Invalid StartByte: " + EngineException.Describe(formatError);
        pendingCount = 0;
        throw new EngineException(202, text);
      }
      connectionHandler.SetStartByte(length);

      try {
        if (Index == 2 || Index == 16) {
          if (Index == 2) {
            verbose = false;
            // verbose is cleared first, and LogonAsync runs only if it is still false after
            // ResetChannelAsync.
            await ResetChannelAsync(true);

            if (!verbose)
              await LogonAsync();

            // In passive mode, PROT C is sent. Otherwise PROT P is sent when autoLogin is set and
            // the SSL start mode is 1, or is 0 with a remote port other than 21.
            if (passiveMode) {
              // RFC 4217 sec 9: PBSZ 0 Precedes the PROT command
              await SendAsync("PBSZ 0");
              await SendAsync("PROT C");
            } else if (autoLogin && (GetSslStartMode() == 1 || GetSslStartMode() == 0 && GetRemotePort() != 21)) {
              await SendAsync("PBSZ 0");
              await SendAsync("PROT P");
            }

            if (authenticated) {
              await SendAsync("CCC");
              await ClearChannelSecurityAsync();
            }

            // lastReplyCode holds the transfer type chosen by actions 14 and 15, so it is
            // reapplied on each connect.
            if (lastReplyCode == 1) {                                   // transfer type ASCII
              await ReplaceFileAsync("TYPE", "A");
            } else if (lastReplyCode == 2) {
              await ReplaceFileAsync("TYPE", "I");                      // transfer type binary
            }

            if (debugTrace) {
              await ReplaceFileAsync("MODE", "Z");
              await ReplaceFileAsync("OPTS MODE Z LEVEL", compressionLevel.ToString());
            }
          }
          // welcomeMessage serves as the directory to change to: ".." sends CDUP, and any other
          // value goes to CWD. Cached listings are cleared because the directory changed.
          if (Index == 16 || welcomeMessage.Length > 0) {
            if (welcomeMessage.Equals("..")) {
              await SendAsync("CDUP");
            } else {
              await ReplaceFileAsync("CWD", welcomeMessage);
            }
            listingCache.Clear();
          }

        } else if (Index == 3) {
          if (IsConnected()) {
            try {
              try {
                await SendAsync("QUIT");
              }
              catch (EngineException lineC) {
                // A QUIT failure is recorded, not rethrown, and the finally block still resets the
                // channel.
                if (lineC.GetCode() == 301) {                    // timeout
                  Log(2, "Forcing disconnection from FTP server.");
                }
                SetLastError((Exception)lineC);
              }
            } finally {
              if (connected && ((DataTransferBase)this).channelSecurity == 3) {
                await ClearChannelSecurityAsync();
              }
              await ResetChannelAsync(false);
            }
          }
        } else if (Index == 4) {                                        // download
          // pre-transfer

          if (!notifyProgress && dataStream != null && dataStream.Exists() && !listingRequested)
            throw new EngineException(148, "LocalFile already exists and Overwrite is False.");

          if ((fileName == null || fileName.Length == 0))
            throw new EngineException(146, "Please specify a remote file for download.");

          if (dataStream != null) {
            if (length > 0 && !dataStream.Exists())
              throw new EngineException(145, "Local file does not exist and StartByte > 0");
            if (listingRequested && !dataStream.Exists())
              throw new EngineException(145, "Local file does not exist and AppendToLocalFile=True");

            // The local file is opened for appending when the start byte is positive or
            // listingRequested is set. flagA marks this stream as one to close during cleanup.
            bodyReader = (StreamAdapter)new TransferStream(new StringStream(dataStream, (length > 0 || listingRequested)));
            flagA = true;
          } else {
            // A caller-supplied downloadStream is closed afterwards only if closeLocalStreams was
            // set.
            bodyReader = downloadStream;
          }

          progressInfo[1].Size = 0;   // will be set by SIZE command later

          // get file size from server
          if (autoDetectType) {
            try {
              await ReplaceFileAsync("SIZE", fileName);
              // The size is read from the reply text after its first four characters.
              // EngineException from SIZE is ignored, leaving Size at 0.
              progressInfo[1].Size = long.Parse(ByteSlicer.Substring(((FileAttachable)this).lastResponse, 4));
            }
            catch (EngineException) {
            }
          }

          // now get ready to download file
          connectionHandler.SetTransferMode(((bodyReader != null) ? 3 : 1));
          // The data channel is opened and given its output stream before REST and RETR are sent;
          // transfer mode 3 is used with an output stream, and mode 1 without one.
          await OpenDataChannelAsync();
          connectionHandler.SetOutput(bodyReader);

          // check if resume point is set
          if (restartOffset.Length > 0 && !restartOffset.Equals("0")) {
            await ReplaceFileAsync("REST", restartOffset);
          }
          await ReplaceFileAsync("RETR", fileName);

          // wait for send/receive
          while (connectionHandler.GetState() != 0) {
            await DoEventsAsync();
          }
        } else if (Index == 5 || Index == 12 || Index == 13) {         // upload
          // pre-transfer
          if (Index != 13 && (fileName == null || fileName.Length == 0))
            throw new EngineException(146, "Please specify a remote file for upload.");

          if (dataStream == null && uploadStream == null)
            throw new EngineException(145, "Please specify a local file for upload.");

          headerReader = uploadStream;

          progressInfo[1].Size = 0;

          if (headerReader == null) {
            // flagA is set because this wrapper over the local file is created here.
            headerReader = new UploadStream(new ByteArrayStream(dataStream));
            flagA = true;   // ensure that this stream gets closed after upload

            // put local file size in progress event data
            if (autoDetectType) {
              progressInfo[0].Size = dataStream.GetLength();
            }
          } else if (autoDetectType) {
            try {
              progressInfo[0].Size = uploadStream.GetLength();
            }
            catch (IOException) {
            }
          }

          // Skipping the start byte makes the upload resume where REST points; for example,
          // StartByte 1000 skips the first 1000 local bytes and sends REST 1000.
          if (length != 0)
            headerReader.Skip(length);

          // now get ready to upload file
          connectionHandler.SetTransferMode(2);
          await OpenDataChannelAsync();
          connectionHandler.SetInput(headerReader);

          // check if resume point is set
          if (restartOffset.Length > 0 && !restartOffset.Equals("0")) {
            await ReplaceFileAsync("REST", restartOffset);
          }
          switch (Index) {                                     // 5=STOR   12=APPE   13=STOU
            case 5:
              await ReplaceFileAsync("STOR", fileName);
              break;
            case 12:
              await ReplaceFileAsync("APPE", fileName);
              break;
            case 13:
              await ReplaceFileAsync("STOU", fileName);
              break;
          }

          // wait for send/receive
          while (connectionHandler.GetState() != 0) {
            await DoEventsAsync();
          }

        } else if (Index == 6) {                                           // delete file
          await ReplaceFileAsync("DELE", fileName);
        } else if (Index == 7) {                                           // rename file
          await ReplaceFileAsync("RNFR", fileName);
          await ReplaceFileAsync("RNTO", statusText);
        } else if (Index == 8) {                                           // get directory listing
          listingCache.Clear();            // clear cached directory info

          // MLST runs on the control channel. A reply line starting with a space is parsed after
          // its leading space and trailing CRLF are stripped, so " type=file; a.txt\r\n" becomes
          // "type=file; a.txt".
          if (closed && !closeOnError) {
            await ReplaceFileAsync("MLST", (restarting ? "" : fileName));

            if (pendingReply.Length > 3 && pendingReply[0] == ' ') {
              ParseListEntry(ByteSlicer.Substring(pendingReply, 1, pendingReply.Length - "\r\n".Length), 6);
            }
          } else {      // prepare for LIST/NLST transfer
            // Transfer mode 6 pairs with MLSD and 4 with NLST; when restarting, the command is
            // sent with an empty argument.
            connectionHandler.SetTransferMode((closeOnError ? 6 : 4));
            await OpenDataChannelAsync();

            // send command
            await ReplaceFileAsync((closeOnError ? "MLSD" : "NLST"), (restarting ? "" : fileName));

            while (connectionHandler.GetState() != 0) {
              await DoEventsAsync();
            }
          }
        } else if (Index == 9) {                                           // get detailed directory listing
          listingCache.Clear();            // clear cached directory info

          if (closed && !closeOnError) {
            await ReplaceFileAsync("MLST", (restarting ? "" : fileName));

            if (pendingReply.Length > 3 && pendingReply[0] == ' ') {
              ParseListEntry(ByteSlicer.Substring(pendingReply, 1, pendingReply.Length - "\r\n".Length), 6);
            }
          } else {      // prepare for LIST/NLST transfer
            // Same flow as the name listing, but with LIST and transfer mode 5.
            connectionHandler.SetTransferMode((closeOnError ? 6 : 5));
            await OpenDataChannelAsync();

            // send command
            await ReplaceFileAsync((closeOnError ? "MLSD" : "LIST"), (restarting ? "" : fileName));

            while (connectionHandler.GetState() != 0) {
              await DoEventsAsync();
            }
          }
        } else if (Index == 10) {                                           // make directory
          await ReplaceFileAsync("MKD", fileName);
        } else if (Index == 11) {                                           // remove directory
          await ReplaceFileAsync("RMD", fileName);
        } else if (Index == 14) {                            // set ASCII mode on data channel
          await ReplaceFileAsync("TYPE", "A");
          // Storing the type lets the connect action reapply it after reconnecting.
          lastReplyCode = 1;
        } else if (Index == 15) {                            // set binary mode on data channel
          await ReplaceFileAsync("TYPE", "I");
          lastReplyCode = 2;

        } else if (Index == 18) {                                         // get filesize
          await ReplaceFileAsync("SIZE", fileName);
        } else if (Index == 19) {                                         // get date and time

          await ReplaceFileAsync("MDTM", fileName);
        } else if (Index == 20) {                                          // set zlib mode on

          await ReplaceFileAsync("MODE", "Z");
        } else if (Index == 21) {

          await ReplaceFileAsync("MODE", "S");
        } else if (Index == 22) {                                         // set compressionLevel

          await ReplaceFileAsync("OPTS MODE Z LEVEL", compressionLevel.ToString());
        } else if (Index == 17) {

          // A nonempty hostName goes to SendCommandAsync; otherwise SetPassiveAsync is called with
          // transferring.
          if (hostName != null && hostName.Length > 0) {
            await SendCommandAsync(hostName, null, transferring);
          } else {
            await SetPassiveAsync(transferring);
          }

        }
      } catch (IOException ioErrorB) {
        string textB = "Could not open LocalFile: " + EngineException.Describe(ioErrorB);
        lineA = new EngineException(303, textB);
      } catch (EngineException lineE) {
        lineA = new EngineException((Exception)lineE);
      } catch (Exception errorA) {
        string textC = "Unknown error: " + EngineException.Describe(errorA);
        lineA = new EngineException(errorA, 0, textC);
      }
      // A pending error is taken only when the action itself raised none; SetLastError(null) then
      // clears the slot.
      if (lineA == null)
        lineA = TakePendingError();
      SetLastError((Exception)null);

      try {
        try {
          // Pending data is drained before the data channel is closed. Errors here replace lineA
          // only if it is still null.
          while (connectionHandler.HasPendingData()) {
            await DoEventsAsync();
          }
          await connectionHandler.CloseAsync(false, false);
          await connectionHandler.WaitIdleAsync();
          while (connectionHandler.GetState() != 0) {
            await DoEventsAsync();
          }
        } catch (Exception errorB) {
          if (lineA == null)
            lineA = new EngineException(errorB);
        }
      } finally {
        // Streams are closed only when flagA is set, and close errors are swallowed.
        if (bodyReader != null && flagA) {
          try {
            bodyReader.CloseStream();
          }
          catch (IOException) {
          }
        }
        try {
          if (headerReader != null && flagA) {                    // close FileStream if necessary
            headerReader.CloseStream();
          }
        } catch (Exception) {
        }
        try {
          // With forceAscii on a file download, the MDTM reply is split at '.'. Digits after the
          // dot are added as milliseconds, so a 14-digit stamp followed by ".250" adds 250. Only
          // 14-digit stamps are applied.
          if ((Index == 4 && dataStream != null) && forceAscii) {
            await ReplaceFileAsync("MDTM", fileName);
            string textD = ByteSlicer.Substring(((FileAttachable)this).lastResponse, 4);
            int countA = textD.IndexOf(".", StringComparison.Ordinal);
            int countB = 0;
            if (countA > 0) {
              countB = int.Parse(ByteSlicer.Substring(textD, countA + 1));
              textD = ByteSlicer.Substring(textD, 0, countA);
            }
            if (textD.Length == 14) {
              DateTime timestamp = DateTime.ParseExact(textD, "yyyyMMddHHmmss", null);
              dataStream.SetLastModified((long)(timestamp.Subtract(new DateTime(1970, 1, 1, 0, 0, 0)).TotalMilliseconds + countB));
            }
          }
          // After a file upload, the local modification time is sent with MFMT.
          if ((Index == 5 && dataStream != null) && forceAscii) {
            long offset = dataStream.GetLastModified();
            DateFormatter entryB = new DateFormatter(offset);
            string textE = entryB.Format("");
            await TransferAsync("MFMT", textE + " " + fileName, true, true);
          }
        } catch (Exception errorD) {
          // Failures while preserving the time are reported with code 142 but do not fail the
          // action.
          ReportError(142, "Failed to preserve file time. Error: " + EngineException.Describe(errorD));
        }
      }

      if (lineA != null) {
        // A failed download that left a zero-length local file removes that file.
        if (Index == 4 && dataStream != null && dataStream.GetLength() == 0) {
          dataStream.Delete();                               // remove empty file
        }
        // Code 301 is reworded as "Interrupted." while still connected, and as "Timeout."
        // otherwise.
        if (lineA.GetCode() == 301) {
          string textF = ((IsConnected()) ? "Interrupted." : "Timeout.");
          lineA = new EngineException((Exception)lineA, lineA.GetCode(), textF);
        }
      }
      if (lineA == null)
        lineA = TakePendingError();
      SetLastError((Exception)null);
      try {
        try {
          if (!waitingForReply && IsConnected()) {
            // The second argument tells ConfigureAsync whether the action succeeded so far.
            await ConfigureAsync(false, (lineA == null));
          }
        } catch (Exception errorE) {
          if (lineA == null)
            lineA = new EngineException(errorE);
        }
      } finally {
        ((ITimeoutProvider)this).ResetTimeout();
        passiveAddresses = new string[] {};
        connectionHandler.SetTransferMode(0);
        pendingCount = 0;
      }
      // A failed connect that still left a connection open is reset.
      if (lineA != null && Index == 2 && IsConnected()) {
        await ResetChannelAsync(false);
      }
      // The final error is published last; passing null marks the action as successful.
      SetLastError((Exception)lineA);
      ((ILicenseGate)this).Verify();
    }
  }
}
