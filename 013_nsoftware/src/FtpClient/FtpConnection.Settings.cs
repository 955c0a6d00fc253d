/*
 * Reads and writes connection settings by name, and runs the existence checks, command sending and
 * reply reading for an FTP control connection. The method bP compares the requested name against a
 * fixed chain of names. It either returns the current value as a string or stores a new one in a
 * field or accessor pair, and it passes any name it does not match to the base class. ExistsAsync
 * and IsAliveAsync temporarily change the file name and entry limit, then restore them whatever
 * happens. SendCommandAsync writes one CRLF-terminated line and can then wait for a reply.
 * ConfigureAsync gathers multiline replies and hands each complete reply to NegotiateAsync.
 */
using System;
using System.Threading.Tasks;

namespace FtpClient
{
	internal sealed partial class FtpConnection : FtpSessionBase{

		#region Protected members and events

		#region Unique Methods

		/// <summary>
		/// Each branch follows the same shape. When Options.V() is true it returns the stored value
		/// as text. Otherwise it stores the converted value, and execution falls through to the
		/// final return of an empty string. The first name that matches wins, so a name that
		/// appears in two conditions is handled only by the earlier one.
		/// </summary>
		internal override async Task<String> bP(PropertyRequest Options) {
		  if (Options.sG("BlockConnectOnPASV") || Options.sG("ConnectDIFirst")) {
		    if (Options.V())
		      return IsBusy().ToString();
		    else
		      SetBusy(Options.K());
		  }
		  else if (Options.sG("MultilineBanner")) {
		    if (Options.V())
		      return allowOverwrite.ToString();
		    else
		      allowOverwrite = Options.K();
		  }
		  else if (Options.sG("FTPProxyType")) {
		    if (Options.V())
		      return pendingLength.ToString();
		    else
		      pendingLength = Options.d();
		  }
		  else if (Options.sG("FTPProxyUser")) {
		    if (Options.V())
		      return remotePath;
		    else
		      remotePath = Options.q();
		  }
		  else if (Options.sG("FTPProxyPassword")) {
		    if (Options.V())
		      return serverDirectory;
		    else
		      serverDirectory = Options.q();
		  }
		  else if (Options.sG("PortRange")) {
		    // A null value from connectionHandler.o() is reported as an empty string rather than
		    // null.
		    if (Options.V())
		      return connectionHandler.o() ?? "";
		    else
		      connectionHandler.j(Options.q());
		  } 
		  else if (Options.sG("PortRangeLastPort")) {
		    if (Options.V())
		      return connectionHandler.A().ToString();
		    else
		      connectionHandler.B(Options.d());
		  }
		  else if (Options.sG("UseRemoteHostAddressForPassive")) {
		    if (Options.V())
		      return hasData.ToString();
		    else
		      hasData = Options.K();
		  }
		  else if (Options.sG("ActiveModePORTAddress")) {
		    if (Options.V())
		      return lastListing ?? "";
		    else
		      lastListing = Options.T();
		  }
		  else if (Options.sG("MaxDirEntries")) {
		    if (Options.V())
		      return remoteFileIndex.ToString();
		    else
		      remoteFileIndex = Options.d();
		  }
		  else if (Options.sG("UseClearChannel") || Options.sG("UseClearCommandChannel")) {
		    // Writing this setting opens or closes the connection through ConnectAsync, so a write
		    // here does I/O and can fail. Reading it only reports IsOpen().
		    if (Options.V())
		      return IsOpen().ToString();
		    else
		      await ConnectAsync(Options.K());
		  } 
		  else if (Options.sG("UseClearDataChannel")) {
		    if (Options.V())
		      return GetPassiveMode().ToString();
		    else
		      SetPassiveMode(Options.K());                
		  }
		  else if (Options.sG("IgnorableErrors")) {
		    // The addresses are stored as a collection and exchanged as one comma-joined string,
		    // so "a,b" is split on commas when written and joined with commas when read.
		    if (Options.V())
		      return StringHelper.cs(this.passiveAddresses , "," );
		    else
		      this.passiveAddresses =  StringHelper.cm(Options.T() , "," );

		  }
		  else if (Options.sG("IgnoreDISSLHandshakeErrors")) {
		    // Reading this name always yields "False". Writing it changes nothing and returns an
		    // empty string.
		    if (Options.V())
		      return (false).ToString();
		  }
		  else if (Options.sG("StopSSLBeforeDisconnecting")) {
		    if (Options.V())
		      return this.connected.ToString();
		    else
		      this.connected = Options.K();
		  }
		  else if (Options.sG("UseOldAUTHSSL")) {
		    if (Options.V())
		      return this.GetKeepAlive().ToString();
		    else
		      SetKeepAlive(Options.K());
		  }
		  else if (Options.sG("DisconnectDIWhenSSLComplete")) {
		    if (Options.V())
		      return GetResumeEnabled().ToString();
		    else
		      SetResumeEnabled(Options.K());
		  }
		  else if (Options.sG("ReuseSSLSessionInDI")) {
		    if (Options.V())
		      return GetKeepTimestamps().ToString();
		    else
		      SetKeepTimestamps(Options.K());
		  }
		  else if (Options.sG("ReusePISSLSessionInDI")) {
		    if (Options.V())
		      return GetSkipHidden().ToString();
		    else
		      SetSkipHidden(Options.K());
		  }
		  else if (Options.sG("UseProtWhenImplicit")) {
		    if (Options.V())
		      return autoLogin.ToString();
		    else
		      autoLogin = Options.K();
		  }
		  else if (Options.sG("UseEPSV")) {
		    if (Options.V())
		      return this.cancelled.ToString();
		    else
		      this.cancelled = Options.K();
		  }
		  else if (Options.sG("UseEPRT")) {
		    if (Options.V())
		      return paused.ToString();
		    else
		      paused = Options.K();
		  }
		  else if (Options.sG("SingleLineCommandResponse")) {
		    if (Options.V())
		      return transferring.ToString();
		    else
		      transferring = Options.K();
		  }
		  else if (Options.sG("DirEntryFormat")) {
		    // Writing replaces the whole parser with one built from the given text. Before the
		    // first write a read returns an empty string.
		    if (Options.V())
		      return (listingParser != null) ? listingParser.GetRawList() : "";
		    else
		      listingParser = new FileInfoParser (Options.T());
		  }
		  else if (Options.sG("DirEntryPattern")) {
		    if (Options.V())
		      return GetParserRule();
		    else
		      SetParserRule(Options.T());
		  } 
		  else if (Options.sG("IgnoreEntries")) {
		    // The text is split on commas before being stored. The two boolean arguments select
		    // StringHelper.X's splitting options.
		    if (Options.V())
		      return StringHelper.cs(supportedFeatures , "," );
		    else
		      supportedFeatures = StringHelper.X(Options.T() , ",", true ,false );
		  } 
		  else if (Options.sG("CheckTotalEntry")) {
		    if (Options.V())
		      return useCompression? "True": "False";
		    else
		      useCompression = Options.K();
		  } 

		  else if (Options.sG("SynchronizeDIEvents")) {
		    if (Options.V())
		      return allowRestart.ToString();
		    else
		      allowRestart = Options.K();
		  }
		  else if (Options.sG("CalculatePercentDone")) {
		    if (Options.V())
		      return GetAutoDetectType().ToString();
		    else
		      SetAutoDetectType(Options.K());
		  }
		  else if (Options.sG("PreserveFileTime")) {
		    if (Options.V())
		      return GetForceAscii().ToString();
		    else
		      SetForceAscii(Options.K());
		  }
		  else if (Options.sG("FileTimeFormat")) {
		    if (Options.V())
		      return dateFormat;
		    else
		      dateFormat = Options.T();
		  }
		  else if (Options.sG("UseModeZ")) {
		    // Both Mode Z writes are awaited, because XU and XC are asynchronous.
		    if (Options.V())
		      return ii().ToString();
		    else
		      await XU(Options.K());
		  }
		  else if (Options.sG("ModeZCompressionLevel")) {
		    if (Options.V())
		      return iU().ToString();
		    else
		      await XC(Options.d());
		  } else if (Options.sG("DILinger")) {
		    if (Options.V())
		      return connectionHandler.uD().ToString();
		    else
		      connectionHandler.Go(Options.K());
		  }
		  else if (Options.sG("DILingerTime")) {
		    if (Options.V())
		      return connectionHandler.ux().ToString();
		    else
		      connectionHandler.GV(Options.d());
		  }
		  else if (Options.sG("DIMaxLineLength")) {
		    if (Options.V())
		      return connectionHandler.mB().ToString();
		    else
		      connectionHandler.Gx(Options.d());
		  }
		  else if (Options.sG("RealTimeUpload")) {
		    if (Options.V())
		      return connectionHandler.P().ToString();
		    else
		      connectionHandler.P(Options.K());
		  }
		  else if (Options.sG("RealTimeUploadAgeLimit")) {
		    if (Options.V())
		      return connectionHandler.w().ToString();
		    else
		      connectionHandler.K(Options.d());
		  }
		  else if (Options.sG("MaxTransferRate")) {
		    if (Options.V())
		      return connectionHandler.ui().ToString();
		    else
		      connectionHandler.GT(Options.h());
		  }

		  else if (Options.sG("AppendToLocalFile")) {
		    if (Options.V())
		      return listingRequested? "True": "False";
		    else
		      listingRequested = Options.K();
		  }

		  else if (Options.sG("UseMLSD")) {
		    if (Options.V())
		      return closeOnError? "True": "False";
		    else
		      closeOnError = Options.K();
		  }

		  else if (Options.sG("UseMLST")) {
		    if (Options.V())
		      return closed? "True": "False";
		    else
		      closed = Options.K();
		  }

		  else if (Options.sG("ActiveModeIP")) {
		    if (Options.V())
		      return rawListing ?? "";
		    else
		      rawListing = Options.T();
		  }
		  else if (Options.sG("DILocalPort")) {
		    if (Options.V())
		      return bytesTransferred.ToString();
		    else
		      bytesTransferred = Options.d();
		  }
		  else if (Options.sG("VirtualHostName")) {
		    if (Options.V())
		      return lastCommand;
		    else
		      lastCommand = Options.T();
		  }
		  else if (Options.sG("AutoSelectDataIP")) {
		    if (Options.V())
		      return useBinary? "True": "False";
		    else
		      useBinary = Options.K();
		  }
		  else if (Options.sG("RawDirListData") && Options.V()) {
		    // This name matches only on a read. A write with this name falls through to the
		    // following checks and then to the base class.
		    return StringHelper.ch(DefaultBuffer);
		  }
		  else if (Options.sG("ApplyFileMaskLocally")) {
		    if (Options.V())
		      return restarting? "True": "False";
		    else
		      restarting = Options.K();
		  } else {
		    // Names not recognised here are resolved by the base class, and its result is returned
		    // unchanged.
		    return await base.bP(Options);
		  }

		  // Every successful write, and the no-op write above, returns an empty string.
		  return "";
		}
		#endregion
		#endregion

		  #region Private members and events

		  #region Unique Methods

		  /// <summary>
		  /// Lists the given file and reports whether the server returned any entry for it.
		  /// </summary>
		  internal async Task<bool> ExistsAsync(string Value) {
		    // The current file name is saved so that checking another name leaves the connection's
		    // own file name unchanged.
		    string savedValue = GetFileName();
		    SetFileName(Value);
		    // The finally block restores the saved name even if IsAliveAsync throws.
		    try {
		      return await IsAliveAsync();
		    }
		    finally {
		      SetFileName(savedValue);
		    }
		  }

		  /// <summary>
		  /// Lists the current file name and reports whether any entry came back.
		  /// </summary>
		  internal async Task<bool> IsAliveAsync() {
		    // When ax() is false, ResumeTransferAsync is awaited before the listing is attempted.
		    if (!ax()) {
		      await ResumeTransferAsync();
		    }
		    // The entry limit is set to -1 for the duration of the listing and restored
		    // afterwards, whatever the outcome.
		    int savedLimit = remoteFileIndex;
		    remoteFileIndex = -1;
		    try {
		      await xI();
		      await UploadAsync();
		      // The count is read before the finally block clears listingCache, so clearing the
		      // cache does not change the returned value.
		      return listingCache.Count > 0;
		    }
		    catch (Exception) {
		    }
		    finally {
		      // Any exception from the listing is dropped here. The caller sees only false, and s
		      // receives null to reset its error state.
		      s((Exception)null);
		      listingCache.Clear();
		      remoteFileIndex = savedLimit;
		    }
		    // This is reached only when the listing threw, so any failure reads as "no entry".
		    return false;
		  }

		  /// <summary>
		  /// These overloads default Account to null and Secure to false, and always pass true as
		  /// the last argument.
		  /// </summary>
		  internal async Task TransferAsync(string Target) {
		    await TransferAsync(Target, null, false, true);
		  }

		  internal async Task TransferAsync(string Host, string Account) {
		    await TransferAsync(Host, Account, false, true);
		  }

		  internal async Task TransferAsync(string Host, string Account, bool Secure) {
		    await TransferAsync(Host, Account, Secure, true);
		  }

		  /// <summary>
		  /// Sends a command to the server.
		  /// </summary>
		  /// <param name="Command">The command to send.</param>
		  /// <param name="Argument">Command specific arguments.</param>
		  internal async Task SendCommandAsync(string Command, string Argument, bool Flag, bool Wait) {

		    // With no argument the command is sent alone, so "NOOP" is sent without a trailing
		    // space.
		    string line = Command;

		    if (!String.IsNullOrEmpty(Argument)) {
		      line = Command + " " + Argument;
		    } 

		    string logged = line;

		    // When Dj() is true and the command is exactly "PASS", only the log copy is masked,
		    // and the real line is still sent. For example, "PASS secret" is logged as "PASS
		    // ******". The comparison is case-sensitive.
		    if (Dj() && Command.Equals("PASS")) {
		      logged = Command + " ";
		      for (int maskIndex = 0; maskIndex < Argument.Length; maskIndex++) logged += "*";
		    }
		    
		    O(0, logged);
		    // The flag is cleared before sending and set again by ConfigureAsync once a reply has
		    // been read.
		    waitingForReply = false;

		    await P(line + "\r\n");

		    // With Wait false the caller must read the reply itself.
		    if (Wait) {
		      await SetPassiveAsync(Flag);
		    }
		  }

		  // Get a response from the server
		  /// <summary>
		  /// Reads what the server sent.
		  /// </summary>
		  internal async Task ConfigureAsync(bool Secure) {
		    // This overload always rethrows a stored FtpException.
		    await ConfigureAsync(Secure, true);
		  }
		  
		  /// <summary>
		  /// Reads what the server sent.
		  /// </summary>
		  internal async Task ConfigureAsync(bool Verify, bool Rethrow) {
		    // buffer[0] is zero while no multiline reply is open. Once a reply opens, it holds the
		    // three-digit code followed by a space.
		    char[] buffer = new char[5];
		    bool failed = false;
		    FtpException pending = null;
		    
		    while (!failed) {
		      await bm();
		      
		      O(1, a);
		      
		      // Empty lines are skipped without ending the reply.
		      if (a.Length == 0) {
		        continue;
		      }
		      
		      // A line such as "220-Welcome" opens a multiline reply and records "220 " as the
		      // code the closing line must carry. A single-line reply such as "200 OK" goes
		      // straight to NegotiateAsync.
		      if (buffer[0] == 0) {
		        //check if this is the first line of a multiline response
		        if (a.Length > 3 && a[3] == '-') { //start of multiline
		          buffer[0] = a[0];
		          buffer[1] = a[1];
		          buffer[2] = a[2];
		          buffer[3] = ' ';
		          buffer[4] = '\0';

		          pendingReply = "";
		          continue;
		        }
		      }
		      else {
		        //check if this is the last line of a multiline response
		        if (a.Length < 3 || buffer[0] != a[0] || buffer[1] != a[1]
		            || buffer[2] != a[2] || (a.Length > 3 && a[3] != 0 && buffer[3] != a[3])
		            ) {
		          // Lines inside a multiline reply that do not close it are appended to
		          // pendingReply with CRLF. For "220-Hi", "text", "220 Ready", only "text" is
		          // appended, and "220 Ready" closes the reply.
		          pendingReply += a + "\r\n";
		          continue;
		        }
		        else {
		          // Resetting the marker lets the next reply be read as a fresh one.
		          buffer[0] = '\0'; //last line of a multiline response
		        }
		      }
		      
		      // The loop repeats until NegotiateAsync returns true or throws an FtpException.
		      try
		      {
		        failed = await NegotiateAsync(Verify, Rethrow);
		      }
		      catch (FtpException caught)
		      {
		        // The exception is kept rather than thrown at once, so waitingForReply is still
		        // set before control leaves.
		        pending = caught;
		        failed = true;
		      }
		    } //while
		    
		    waitingForReply = true;
		    
		    // When Rethrow is false, a stored FtpException is discarded, and the method returns
		    // normally.
		    if (Rethrow && pending != null) throw pending;
		  }
		  #endregion
		  #endregion
	}
}
