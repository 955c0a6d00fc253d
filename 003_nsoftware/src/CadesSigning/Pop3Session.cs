/*
 * Drives a POP3 mailbox through the library's TElPOP3Client. Connect builds a client from the
 * stored settings, opens it, records the server's capabilities, sets password or XOAUTH2
 * credentials and logs in; Disconnect tears the client down. FClient is the shared state: it is
 * null before Connect and after Disconnect. RefreshMessageList fills MessageStore with one entry
 * per server message. Delete and the Retrieve methods turn a list position into a server message
 * number through that list, so the list must be filled after connecting and before those calls.
 */
namespace CadesSigning
{
  using nsoftware.SecureBlackbox;
  using System;
  using System.IO;

	public class Pop3Session : ComponentBase
	{
    /// <summary>
    /// The maker becomes the event sink only if it implements IFtpEvents; with any other maker,
    /// every relay below does nothing. The two size providers attach SentBytes and ReceivedBytes to
    /// TlsIdentityHints.
    /// </summary>
    public Pop3Session(object maker, object enclosingClass) : base(maker, enclosingClass)
    {
			if (maker is IFtpEvents)
				EventSink = (IFtpEvents) maker;

			FClient = null;
			SettingsStore = null;
			MessageStore = new MessageList();
			LastCommand = ErrorUtils._MbC();
			AwaitingReply = false;
			PasswordText = ErrorUtils._MbC();
			CapabilityStore = new ServerCapabilities();
			UsernameText = ErrorUtils._MbC();
			// Order sets priority: ApplyAuthentication ranks earlier names higher, so APOP gets
			// the highest priority by default.
			AuthMethods = "APOP,USER,DIGEST-MD5,CRAM-MD5";
			MaxLine = 10000;
			RequestUids = false;
			TempDir = ErrorUtils._MbC();
      TlsIdentityHints._i8c += new SizeProvider(SentBytes);
      TlsIdentityHints._iSB += new SizeProvider(ReceivedBytes);
    }

    /// <summary>
    /// Disconnect runs first. The finally block still passes the capability, settings and message
    /// stores through ErrorUtils._0RA, reassigning each one, and still calls the base Dispose even
    /// when Disconnect throws.
    /// </summary>
    public override void Dispose()
    {
      try
      {
        Disconnect();
      }
      finally
			{
				object localObject = CapabilityStore; ErrorUtils._0RA(ref localObject); CapabilityStore = (ServerCapabilities)localObject;
				object localObject1 = SettingsStore; ErrorUtils._0RA(ref localObject1); SettingsStore = (MailMessageData)localObject1;
				object localObject2 = MessageStore; ErrorUtils._0RA(ref localObject2); MessageStore = (MessageList)localObject2;
				base.Dispose();
			}
    }

		public static void Enable()
		{
			ActivateFactory(Pop3ClientFactory.Instance);
		}
		
    public static void Disable()
    {
      DeactivateFactory(Pop3ClientFactory.Instance);
    }

    public void Connect(string destinationHost, int destinationPort)
    {
			Pop3Session localTElPOP3Client = this;
			
			// A host rejected by _bM is reported with code 1048577. A second Connect while FClient
			// is still set is reported with code 1048579. Both go through ErrorUtils._iGc.
			if (ErrorUtils._bM(destinationHost))
				ErrorUtils._iGc(1048577, "No address specified");
			
			if (FClient != null)
				ErrorUtils._iGc(1048579, "The component is already connected");
			
			// CreateClient must come first: it builds FClient with its TLS mode and auth methods,
			// so the BeforeConnect hook below already sees a configured client.
			localTElPOP3Client.CreateClient(destinationHost, destinationPort);
			localTElPOP3Client._6H(0, "POP3Client.BeforeConnect.Client", FClient);
			
			Exception localIOException;
			// If Open fails, Disconnect clears the half-built client. Its own errors are
			// swallowed, so the original exception is the one passed to ErrorLogger._aRA.
			try
			{
				FClient.Open();
			}
			catch (Exception localException)
			{
				localIOException = localException;
        try { Disconnect(); } catch (Exception) { }
        ErrorLogger._aRA(localIOException);
			}


			localTElPOP3Client.CaptureResponse();

			CapabilityStore.Update(FClient);
			
			localTElPOP3Client._6H(0, "POP3Client.AfterConnect.Client", FClient);
			
			FClient.Username = UsernameText;

			// A password beginning with "oauth:" switches this connection to XOAUTH2.
			// Authorization kinds 1 and 2 are turned off and kind 4 on, and the SASL list is cut
			// to XOAUTH2 alone, overriding what ApplyAuthentication set in CreateClient.
			if (!SBStrUtils.__Global.StringStartsWith(PasswordText, "oauth:", true))
			{
				FClient.Password = PasswordText;
      }
			else
			{
				FClient.set_Authorization(1, false);
				FClient.set_Authorization(2, false);
				FClient.set_Authorization(4, true);
				FClient.ClearSASLMechanisms();
				FClient["XOAUTH2"] = true;
				// The token sent as the password is the text after the prefix. The offset is the
				// value of ErrorUtils._itc() plus 6, the length of "oauth:".
				FClient.Password = SBStrUtils.__Global.StringSubstring(PasswordText, ErrorUtils._itc() + 6);
      }
			
      if (EventSink != null)
        EventSink.FireBeforeAuth();
			
			// A login failure goes to ErrorLogger._aRA. Unlike an Open failure, Disconnect is not
			// called first, so FClient stays set.
			try
			{
				localTElPOP3Client._6H(0, "POP3Client.BeforeLogin.Client", FClient);
				FClient.Login();
			}
			catch (Exception localIOException1)
			{
				localIOException = localIOException1;
        ErrorLogger._aRA(localIOException);
			}
			
			// Capabilities are copied again after login, so CapabilityStore ends up with what the
			// client holds once authenticated.
			CapabilityStore.Update(FClient);
			localTElPOP3Client._6H(0, "POP3Client.AfterLogin.Client", FClient);
		}
		
		/// <summary>
		/// Maps the list position to the server message number, deletes that message, then drops
		/// the local entry so later positions match the shorter list. Example: with entries for
		/// server messages 3, 5 and 8, Delete(1) deletes message 5 and leaves 3 and 8, so a second
		/// Delete(1) targets 8.
		/// </summary>
		public void Delete(int index)
		{
			Pop3Session localTElPOP3Client = this;
			
			localTElPOP3Client.CheckConnected();
			
			int i = MessageStore.GetEntry(index).Index;
			
			FClient.DeleteMessage(i);
		
			MessageStore.RemoveAt(index);
		}

		/// <summary>
		/// Does nothing when no client exists. Capabilities and the message list are cleared before
		/// Close, so they end up empty even if Close fails. Errors from _JCb.Clear or Close go to
		/// ErrorLogger._aRA. The finally block then runs _Lvb and passes FClient through _0RA,
		/// storing the result back.
		/// </summary>
		public void Disconnect()
		{
			Pop3Session localTElPOP3Client = this;
			
			if (FClient == null)
				return;
			
			CapabilityStore.Reset();
			MessageStore.Clear();
	  
			try
			{
		
				_JCb.Clear();
				FClient.Close(false);
			}
			catch (Exception localIOException)
			{
        ErrorLogger._aRA(localIOException);
			}finally{
			  localTElPOP3Client._Lvb();
			  object localObject = FClient; ErrorUtils._0RA(ref localObject); 
			  FClient = (SBPOP3Client.TElPOP3Client) localObject;
			}
		}

		/// <summary>
		/// The list is cleared before the connection check, so even a call while disconnected
		/// leaves it empty. Each size record becomes a SignatureStamp whose Index holds the server
		/// message number and whose Timestamp holds the size. For example, records (1, 1200) and
		/// (2, 340) give entries Index 1/Timestamp 1200 and Index 2/Timestamp 340.
		/// </summary>
		public void RefreshMessageList()
		{
			Pop3Session localTElPOP3Client = this;
			
			SBPOP3Client.TSBPOP3MessageSize[] arrayOfTSBPOP3MessageSize = null;
			SBPOP3Client.TSBPOP3MessageID[] arrayOfTSBPOP3MessageID = null;
	      
			MessageStore.Clear();
			localTElPOP3Client.CheckConnected();
	     
			try
			{
				FClient.GetMessageList(ref arrayOfTSBPOP3MessageSize);
			}
			catch (Exception localIOException)
			{
        ErrorLogger._aRA(localIOException);
			}
			
			if (arrayOfTSBPOP3MessageSize != null)
			{
				for (int i = 0; i < arrayOfTSBPOP3MessageSize.Length; i++)
				{
		
					SignatureStamp localTPOP3MessageEntry = new SignatureStamp();
					localTPOP3MessageEntry.Index = arrayOfTSBPOP3MessageSize[i].Index;
					localTPOP3MessageEntry.Timestamp = arrayOfTSBPOP3MessageSize[i].Size;
					
					MessageStore._XBB(localTPOP3MessageEntry);
				}
			}

			// UIDs are fetched only when the RequestUIDs setting is on and the client reports UIDL
			// support. The i-th ID is written to the i-th entry's Label, so the two replies are
			// paired by position.
			if (RequestUids && FClient.ExtUIDLSupported)
			{
				FClient.GetMessageIDList(ref arrayOfTSBPOP3MessageID);

				if (arrayOfTSBPOP3MessageID != null)
					for (int i = 0; i < arrayOfTSBPOP3MessageID.Length; i++)
						MessageStore.GetEntry(i).Label = arrayOfTSBPOP3MessageID[i].ID;
			}
		}
		
		public void Noop()
		{
			Pop3Session localTElPOP3Client = this;
			
			localTElPOP3Client.CheckConnected();
			FClient.Ping();
		}
		
		/// <summary>
		/// Opens the stream that ErrorLogger._35 returns for the path and receives the message
		/// whose server number is stored at that list position; the stream passes through _0RA in
		/// the finally block. A BlackboxException is rethrown unchanged. Any other exception,
		/// including one from opening the file, goes to ErrorLogger._aRA.
		/// </summary>
		public void RetrieveToFile(int index, string localFile)
		{
			Pop3Session localTElPOP3Client = this;
			localTElPOP3Client.CheckConnected();
			
			try
			{
			  Stream localFileStream = ErrorLogger._35(localFile);
			  try{ 
			    FClient.ReceiveMessage(MessageStore.GetEntry(index).Index, localFileStream);
			  }finally{
			    object localObject = localFileStream; ErrorUtils._0RA(ref localObject);
			    localFileStream = (Stream) localObject;
			  }
			}catch(BlackboxException){
			  throw;
			}catch (Exception localIOException){
			  ErrorLogger._aRA(localIOException);
			}
		}
		
		/// <summary>
		/// When _bM(TempDir) is false, the message is written to a file named by a new GUID under
		/// TempDir and passed to a MessageLoader through _IHc. The path then goes to ErrorUtils._Zv
		/// in a finally block whatever happens. Otherwise the message goes through a MemoryStream
		/// and _RXb. Either way, SetSettings copies the loader's _ApA into SettingsStore.
		/// </summary>
		public void RetrieveMessage(int index)
		{
			Pop3Session localTElPOP3Client = this;
			object storeObject = SettingsStore; ErrorUtils._0RA(ref storeObject); SettingsStore = (MailMessageData) storeObject;
			localTElPOP3Client.CheckConnected();
		
			if (!ErrorUtils._bM(TempDir))
			{
				string str = SBStrUtils.__Global.PathConcatenate(TempDir, SBUtils.__Global.GenerateGUID());

				try
				{
					localTElPOP3Client.RetrieveToFile(index, str);
          
					MessageLoader local_jOb = new MessageLoader(null, null);
					try{
					  local_jOb._IHc(str);
					  localTElPOP3Client.SetSettings(local_jOb._ApA);
					}finally{
					   {
					     object localObject = local_jOb; ErrorUtils._0RA(ref localObject); 
					     local_jOb = (MessageLoader) localObject;
					   }
					}
				}
				finally
				{
					ErrorUtils._Zv(str);
				}
			}else{
			  MemoryStream memoryStream = new MemoryStream();
			  try{
			    localTElPOP3Client.RetrieveToStream(index, memoryStream);
			    // After writing, a MemoryStream's position is at its end. Rewinding makes the
			    // loader read from byte 0 instead of finding nothing.
			    SBStreams.__Global.StreamRewind(memoryStream);
			    
			    MessageLoader local_jOb = new MessageLoader(null, null);
			    try{
			      local_jOb._RXb(memoryStream);
			      localTElPOP3Client.SetSettings(local_jOb._ApA);
			    }finally{
			    object localObject = local_jOb; ErrorUtils._0RA(ref localObject); 
			      local_jOb = (MessageLoader) localObject;
			    }
			  }finally{
			  object localObject = memoryStream; ErrorUtils._0RA(ref localObject);
			    memoryStream = (MemoryStream) localObject;
			  }
			}
		}
		
		/// <summary>
		/// Writes into the caller's stream at its current position and does not dispose that stream
		/// here. Unlike RetrieveToFile and RetrieveBytes, it sends every exception to
		/// ErrorLogger._aRA, BlackboxException included.
		/// </summary>
		public void RetrieveToStream(int index, Stream localStream)
		{
			Pop3Session localTElPOP3Client = this;
			localTElPOP3Client.CheckConnected();
			
			try
			{
				FClient.ReceiveMessage(MessageStore.GetEntry(index).Index, localStream);
			}
			catch (Exception localIOException)
			{
        ErrorLogger._aRA(localIOException);
			}
		}
		
		/// <summary>
		/// Receives into a temporary MemoryStream and converts it with ErrorLogger._0Wc. A
		/// BlackboxException is rethrown. For any other exception handed to _aRA, the method
		/// returns null if control comes back.
		/// </summary>
		public byte[] RetrieveBytes(int index)
		{
			Pop3Session localTElPOP3Client = this;
			localTElPOP3Client.CheckConnected();
			
			byte[] arrayOfByte = null;
			Stream localMemoryStream;
			
			try
			{
				localMemoryStream = new MemoryStream();
				try{
				  FClient.ReceiveMessage(MessageStore.GetEntry(index).Index, localMemoryStream);
				  arrayOfByte = ErrorLogger._0Wc(localMemoryStream);
				}finally{
				  	object localObject = localMemoryStream; ErrorUtils._0RA(ref localObject);
					localMemoryStream = (Stream) localObject;
				}
			}catch(BlackboxException){
			  throw;
			}catch (Exception localIOException){
			  ErrorLogger._aRA(localIOException);
			}
			
			return arrayOfByte;
		}
		
		/// <summary>
		/// The refresh is needed because Delete already removed entries from MessageStore locally.
		/// Reloading the list after the server undelete brings those entries back with their server
		/// numbers.
		/// </summary>
		public void Undelete()
		{
			Pop3Session localTElPOP3Client = this;
			
			localTElPOP3Client.CheckConnected();
			
			FClient.Undelete();
			localTElPOP3Client.RefreshMessageList();
		}
		
		public MailMessageData GetSettings()
		{
			MailMessageData localTElByteArray = SettingsStore;
			return localTElByteArray;
		}
		
		public MessageList GetMessages()
		{
			MessageList localTPOP3MessageEntryList = MessageStore;
			return localTPOP3MessageEntryList;
		}
		
		public string GetPassword()
		{
			string str = PasswordText;
			return str;
		}
		
		public ServerCapabilities GetCapabilities()
		{
			ServerCapabilities localTSBPOP3ExtensionSet = CapabilityStore;
			return localTSBPOP3ExtensionSet;
		}
		
		public string GetUsername()
		{
			string str = UsernameText;
			return str;
		}

		/// <summary>
		/// The same reference returns at once, so an object is never copied onto itself. Null
		/// passes the current store through _0RA. Any other value is copied into a MailMessageData
		/// owned by this session, which is created on first use.
		/// </summary>
		public void SetSettings(MailMessageData value)
		{
			if ((object) value == (object) SettingsStore)
				return;
			
			if (value == null){
				object localObject = SettingsStore;
				ErrorUtils._0RA(ref localObject);
				SettingsStore = (MailMessageData) localObject;
			}else{
				if (SettingsStore == null)
					SettingsStore = new MailMessageData();
				
				SettingsStore.CopyFrom(value);
			}
		}

		/// <summary>
		/// The value is kept for the next Connect and is also pushed to a live client at once. This
		/// direct path skips Connect's "oauth:" prefix check, so the raw value, prefix included,
		/// becomes FClient.Password.
		/// </summary>
		public void SetPassword(string value)
		{
			PasswordText = value;
			if (FClient != null)
				FClient.Password = value;
		}

		public void SetUsername(string value)
		{
			UsernameText = value;
			if (FClient != null)
				FClient.Username = value;
		}
		
    public MailMessageData Settings
    {
      get
      {
        Pop3Session localTElPOP3Client = this;
        return localTElPOP3Client.GetSettings();
      }

      set
      {
        Pop3Session localTElPOP3Client = this;
        localTElPOP3Client.SetSettings(value);
      }
    }
    public MessageList Messages
    {
      get
      {
        Pop3Session localTElPOP3Client = this;
        return localTElPOP3Client.GetMessages();
      }

    }
    public string Password
    {
      get
      {
        Pop3Session localTElPOP3Client = this;
        return localTElPOP3Client.GetPassword();
      }

      set
      {
        Pop3Session localTElPOP3Client = this;
        localTElPOP3Client.SetPassword(value);
      }
    }
    public ServerCapabilities Capabilities
    {
      get
      {
        Pop3Session localTElPOP3Client = this;
        return localTElPOP3Client.GetCapabilities();
      }

    }
    public string Username
    {
      get
      {
        Pop3Session localTElPOP3Client = this;
        return localTElPOP3Client.GetUsername();
      }

      set
      {
        Pop3Session localTElPOP3Client = this;
        localTElPOP3Client.SetUsername(value);
      }

    }

		/// <summary>
		/// Null unless the maker implements IFtpEvents; each relay method checks it first.
		/// </summary>
		protected internal IFtpEvents EventSink = null;
		
    protected internal MailMessageData SettingsStore;
    protected internal MessageList MessageStore;
    protected internal string LastCommand;
    protected internal bool AwaitingReply;
    protected internal string PasswordText;

    protected internal ServerCapabilities CapabilityStore;
    protected internal string UsernameText;
    /// <summary>
    /// Comma-separated list. SetSetting stores it normalised, and the list order sets priority in
    /// ApplyAuthentication.
    /// </summary>
    protected internal string AuthMethods;
    protected internal int MaxLine;
    protected internal bool RequestUids;
    protected internal string TempDir;

    protected internal SBPOP3Client.TElPOP3Client FClient = null;

    /// <summary>
    /// When _LPc._yn is 3, the web tunnel's response header text and body are copied into _LPc.
    /// ClientInfoHelper.TakeInfo then runs with the client and TlsIdentityHints in either case.
    /// </summary>
    protected internal void CaptureResponse()
    {
      if (_LPc._yn == 3)
      {
        _LPc._3lb = FClient.WebTunnelResponseHeaders.Text;
        _LPc._gGc = FClient.WebTunnelResponseBody;
      }
      ClientInfoHelper.TakeInfo(FClient, TlsIdentityHints);
    }
    
    /// <summary>
    /// Turns authorization kinds 1, 2 and 4 off and clears the SASL list, then walks AuthMethods in
    /// order. USER enables kind 1 and APOP enables kind 2. Any other name enables that SASL
    /// mechanism, plus kind 4 the first time such a name appears. Each gets priority i - j, so
    /// earlier names rank higher. For the default "APOP,USER,DIGEST-MD5,CRAM-MD5" (i = 4): APOP
    /// gets 4, USER 3, kind 4 and DIGEST-MD5 2, and CRAM-MD5 1.
    /// </summary>
    protected internal void ApplyAuthentication()
    {
      if (FClient == null)
      {
        return;
      }
      
      FClient.set_Authorization(1, false);
      FClient.set_Authorization(2, false);
      FClient.set_Authorization(4, false);
      
      FClient.ClearSASLMechanisms();
      string[] arrayOfString = SBStrUtils.__Global.StringSplit(AuthMethods, ',');
      int i = arrayOfString == null ? 0 : arrayOfString.Length;
      
      string str;
      for (int j = 0; j < i; j++)
      {

    	  str = arrayOfString[j];
          if (SBStrUtils.__Global.StringEquals(str, "USER"))
          {
            FClient.set_Authorization(1, true);
            FClient.set_AuthorizationPriorities(1, i - j);
          }
          else if (SBStrUtils.__Global.StringEquals(str, "APOP"))
          {
            FClient.set_Authorization(2, true);
            FClient.set_AuthorizationPriorities(2, i - j);
          }
          else
          {
            if (!FClient.get_Authorization(4))
            {
              FClient.set_Authorization(4, true);
              FClient.set_AuthorizationPriorities(4, i - j);
            }
            FClient[str] = true;
            FClient.set_SASLMechanismPriorities(str, i - j);
          }
      }
    }
    
    /// <summary>
    /// Clears per-connection state: settings through _0RA, capabilities and the message list. It
    /// then builds a fresh client, wires its error, log and progress events, and copies address,
    /// port, line limit and TLS settings onto it. ConnectionModes._U3A picks the TLS mode: 0 uses
    /// implicit TLS on port 995 and plain text elsewhere (port 110 gives plain text), 1 is plain, 2
    /// explicit and 3 implicit. Any other value leaves UseSSL untouched by this switch.
    /// Authentication is applied last.
    /// </summary>
    protected internal void CreateClient(string paramString, int paramInt)
    {
      Pop3Session localTElPOP3Client = this;

			object localObject = SettingsStore;  ErrorUtils._0RA(ref localObject); SettingsStore = (MailMessageData) localObject;
      if (CapabilityStore != null)
      {
        CapabilityStore.Reset();
      }
      
      MessageStore.Clear();
      
      FClient = new SBPOP3Client.TElPOP3Client();
      localTElPOP3Client.SetupTLSClientEvents(FClient);
      
      FClient.OnError += new SBUtils.TSBErrorEvent(OnError);
      FClient.OnLog += new SBPOP3Client.TSBPOP3LogEvent(tsbPOP3LogEventCallback);
      FClient.OnProgress += new SBTypes.TSBProgressEvent(OnProgress);
      
      FClient.Address = paramString;
      FClient.AutoCAPA = SBPOP3Client.TSBPOP3AutoCAPAMode.capaBoth;

      FClient.MaxLineLength = MaxLine;
      FClient.Port = paramInt;
      
      localTElPOP3Client.ApplyTLSClientSettings(FClient);
      switch (ConnectionModes._U3A)
      {
        case 0: 
          if (paramInt == 995)
          {
            FClient.UseSSL = true;
            FClient.SSLMode = SBSSLCommon.TSBSSLMode.smImplicit;
          } else
          {
            FClient.UseSSL = false;
          }
          break;
        case 1: 
          FClient.UseSSL = false;
          break;
        case 2: 
          FClient.UseSSL = true;
          FClient.SSLMode = SBSSLCommon.TSBSSLMode.smExplicit;
          break;
        case 3: 
          FClient.UseSSL = true;
          FClient.SSLMode = SBSSLCommon.TSBSSLMode.smImplicit;
          break;
      }
      localTElPOP3Client.ApplyAuthentication();
      localTElPOP3Client._bVA();
    }

    protected internal void CheckConnected()
    {
      if (FClient == null)
        ErrorUtils._iGc(1048579, "The client is not connected");
    }

    /// <summary>
    /// These overrides pass the library's TLS and signing callbacks to the sink unchanged when one
    /// is set. Array arguments are the same instances, so values the sink writes into them are
    /// visible to the caller.
    /// </summary>
    protected internal override void OnExternalSign(string a, string b, string c, string d, string[] e)
    {
      if (EventSink != null)
        EventSink.FireExternalSign(a, b, c, d, e);
    }

    protected internal override void OnTlsCertValidate(string a, string b, bool[] c)
    {
      if (EventSink != null)
        EventSink.FireTLSCertValidate(a, b, c);
    }
    
    protected internal override void OnTlsCertNeeded(string a, string b)
    {
      if (EventSink != null)
        EventSink.FireTLSCertNeeded(a, b);
    }

    protected internal override void OnTlsPsk(string a, string b)
    {
      if (EventSink != null)
        EventSink.FireTLSPSK(a, b);
    }

    protected internal override void OnTlsHandshake(string a, bool[] b)
    {
      if (EventSink != null)
        EventSink.FireTLSHandshake(a, b);
    }

    protected internal override void OnTlsEstablished(string paramString1, string paramString2, string paramString3, byte[] paramArrayOfByte, bool[] paramArrayOfBoolean)
    {
      if (EventSink != null)
        EventSink.FireTLSEstablished(paramString1, paramString2, paramString3, paramArrayOfByte, paramArrayOfBoolean);
    }

    protected internal override void OnTlsShutdown(string a)
    {
      if (EventSink != null)
        EventSink.FireTLSShutdown(a);
    }

    /// <summary>
    /// Certificate status has no dedicated sink event. It is sent as the notification
    /// "TLSExtensions.CertificateStatus" with both strings joined by a semicolon, e.g. "a;b".
    /// </summary>
    protected internal override void OnCertificateStatus(string a, string b)
    {
      if (EventSink != null)
        EventSink.FireNotification("TLSExtensions.CertificateStatus", a + ";" + b);
    }

    /// <summary>
    /// Both providers return 0 instead of reading a null client, so the counters can be asked for
    /// before Connect and after Disconnect.
    /// </summary>
    protected internal long SentBytes(object a)
    {
      return FClient == null ? 0L : FClient.TotalBytesSent;
    }

    protected internal long ReceivedBytes(object a)
    {
      return FClient == null ? 0L : FClient.TotalBytesReceived;
    }

		/// <summary>
		/// The ref flag reaches the sink as the array that ErrorUtils._TxB(d) builds. Afterwards d
		/// is set from _g1A of that same array, so a value the sink writes goes back to the client.
		/// </summary>
		protected internal void OnProgress(object a, long b, long c, ref bool d)
		{
			if (EventSink == null)
				return;
			 
			bool[] arrayOfBool = ErrorUtils._TxB(d);
			EventSink.FireProgress(b, c, arrayOfBool);
			d = ErrorUtils._g1A(arrayOfBool);
		}

    protected internal void OnError(object a, int b, bool c, bool d)
    {
      if (EventSink != null)
        EventSink.FireError(b, "");
    }

		/// <summary>
		/// A sent line fires FireCommand and clears AwaitingReply. The first received line after a
		/// command fires FireCommandReply, paired with LastCommand, and further received lines fire
		/// FireCommandReplyData. Example: sending "LIST" and then receiving "+OK", "1 120" and "."
		/// gives one Command, one CommandReply("LIST", "+OK") and two CommandReplyData calls. With
		/// no sink, nothing is tracked and LastCommand is not updated.
		/// </summary>
		protected internal void tsbPOP3LogEventCallback(object Sender, SBPOP3Client.TSBPOP3LogDirection Direction, string Info)
		{
			if (EventSink == null)
				return;
			
			if (Direction == SBPOP3Client.TSBPOP3LogDirection.popSent)
			{
				LastCommand = ((string)Info);
				AwaitingReply = false;
				EventSink.FireCommand(Info);
			}
			else if (!AwaitingReply)
			{
				AwaitingReply = true;
				EventSink.FireCommandReply(LastCommand, Info);
			}
			else
			{
				EventSink.FireCommandReplyData(LastCommand, Info);
			}
		}

    /// <summary>
    /// Trims the input and each comma-separated entry and skips blank entries. APOP and USER are
    /// accepted as they are. Any other name is accepted only if SBSASL.CreateSASLClient returns a
    /// client for it; that probe client then goes through _0RA. Unknown names go to ErrorUtils._4SB
    /// with code 1048577. Accepted names are upper-cased and joined by commas, e.g. " apop , ,USER"
    /// gives "APOP,USER".
    /// </summary>
    protected internal string NormalizeAuthList(string a)
    {
			Pop3Session localTElPOP3Client = this;
      
      string[] arrayOfString = null;
      string str1 = SBStrUtils.__Global.StringTrim(a);
      if (ErrorUtils._bM(str1))
        ErrorUtils._iGc(1048577, "No authentication method(s) specified");

      arrayOfString = SBStrUtils.__Global.StringSplit(str1, ',', true);
      int i = arrayOfString == null ? 0 : arrayOfString.Length;
      
      SBSASL.TElSASLClient localTElSASLClient = null;
      
      string str2 = ErrorUtils._MbC();
      for (int j = 0; j < i; j++)
      {
        str1 = SBStrUtils.__Global.StringTrim(arrayOfString[j]);
        if (ErrorUtils._bM(str1))
          continue;
        
        if ((!(SBStrUtils.__Global.StringEqualsIgnoreCase(str1, "APOP"))) && 
        	(!(SBStrUtils.__Global.StringEqualsIgnoreCase(str1, "USER"))))
        {
          localTElSASLClient = SBSASL.__Global.CreateSASLClient(str1);
          if (localTElSASLClient == null)
            ErrorUtils._4SB(1048577, "The following authentication method is not supported: {0}", new object[] { str1 });

					object localObject = localTElSASLClient; ErrorUtils._0RA(ref localObject); localTElSASLClient = (SBSASL.TElSASLClient) localObject;
        }
        
        if (ErrorUtils._bM(str2))
        {
          str2 = SBStrUtils.__Global.StringToUpper(str1);
        }
        else
        {
          str2 = (str2 + "," + SBStrUtils.__Global.StringToUpper(str1));
        }
      }
      
      // Checked again because input such as " , " passes the first check yet leaves no entries.
      if (ErrorUtils._bM(str2))
        ErrorUtils._iGc(1048577, "No authentication method(s) specified");
      
      return str2;
    }
    
    protected internal override string GetSetting(string a)
    {
      string str;
      if (ErrorUtils._akc(a, "Authentications"))
      {
        str = AuthMethods;
      }
      else if (ErrorUtils._akc(a, "MaxLineLength"))
      {
        str = GetFactory()._P0A(MaxLine);
      }
      else if (ErrorUtils._akc(a, "RequestUIDs"))
      {
        str = GetFactory()._rsB(RequestUids);
      }
      else if (ErrorUtils._akc(a, "TempPath"))
      {
        str = GetFactory()._wQA(TempDir);
      }
      else
      {
        str = base.GetSetting(a);
      }
      
      return str;
    }
    

    /// <summary>
    /// Authentications is validated by NormalizeAuthList before it is stored. Authentications and
    /// MaxLineLength reach a client only in CreateClient, so changes to them take effect at the
    /// next Connect.
    /// </summary>
    protected internal override void SetSetting(string a, string b)
    {
      Pop3Session localTElPOP3Client = this;
      
      if (ErrorUtils._akc(a, "Authentications"))
      {
        AuthMethods = localTElPOP3Client.NormalizeAuthList(b);
      }
      else if (ErrorUtils._akc(a, "MaxLineLength"))
      {
        MaxLine = GetFactory()._E1(b);
      }
      else if (ErrorUtils._akc(a, "RequestUIDs"))
      {
        RequestUids = GetFactory()._Nd(b);
      }
      else if (ErrorUtils._akc(a, "TempPath"))
      {
        TempDir = GetFactory()._2wb(b);
      }
      else
      {
        base.SetSetting(a, b);
      }
    }

		public override ComponentHost.ValueConverter GetFactory()
		{
			return Pop3ClientFactory.Instance;
		}

		public static void ActivateFactory(ComponentHost.ValueConverter pParamVarCBaseFactory)
		{
			ComponentBase.ComponentFactory._LDc.Register();
		}

		public static void DeactivateFactory(ComponentHost.ValueConverter pParamVarCBaseFactory)
		{
			ComponentBase.ComponentFactory._LDc.Unregister();
		}

		/// <summary>
		/// Singleton factory. It reports Pop3Session as its type, builds instances with the same
		/// two constructor arguments, and routes Register and Unregister to the static
		/// ActivateFactory and DeactivateFactory.
		/// </summary>
		public class Pop3ClientFactory : ComponentBase.ComponentFactory
		{
			public static readonly Pop3ClientFactory Instance;
			
			protected internal Pop3ClientFactory() { }
			static Pop3ClientFactory()
			{
				Instance = new Pop3ClientFactory();
			}

			public override System.Type GetClientType()
			{
				return typeof(Pop3Session);
			}

			public override object CreateInstance(object paramObject1, object paramObject2)
			{
				return new Pop3Session(paramObject1, paramObject2);
			}

			public override void Register()
			{
				Pop3Session.ActivateFactory(this);
			}

			public override void Unregister()
			{
				Pop3Session.DeactivateFactory(this);
			}
		}
	}
}
