/*
 * These classes move data between an outer control and network subcomponents, and they turn wire
 * bytes into events. MSa sends each outgoing message framed either by a terminator or by a decimal
 * length prefix. It writes the message to a matching server-side connection if one exists, and
 * otherwise through a client that it connects on demand. Incoming bytes from each peer are
 * reassembled into whole messages for mControl.Bv, and MSF and MSQ only forward their callbacks
 * into MSa, which raises them on an Mgk owner. MSr decodes and builds Telnet IAC sequences, and
 * MSy runs TFTP downloads and uploads with block-size, rollover and timeout options, resends and a
 * 16-bit block counter. MSH parses a first token followed by name="value" attributes, and MSB
 * keeps three strings and a cookie list.
 */
using System;
using System.Collections;

namespace ipw240P
{
	#pragma warning disable 0219, 0168

	#region MSa

	/// <summary>
	/// Owns one MSQ and one MSF and a table (mConnection) that maps each "host:port" key to an euL
	/// holding bytes that don't yet form a whole message. The table is replaced on every SetActive
	/// call, so leftovers from an earlier session are dropped. Every WriteData call reuses the same
	/// mGeneralBuffer and clears it with X before filling it. Data leaves through WriteData and
	/// SendPostData and comes back through the *ForR and *ForS callbacks into
	/// HandleBufferedDataReceived.
	/// </summary>
	internal sealed class MSa
	{
		#region Private Fields

		// the outer class.
		private MSu mControl = null; 

		// used to call the clients events...
		private Mgk mIPPort = null;

		// the subcomponents.
		private MSQ mhttpclient = null;
		private MSF mhttpserver = null; 

		// flag showing if we are active...
		private bool mActive = false;

		// a hashtable of connections...
		private System.Collections.Hashtable mConnection = new System.Collections.Hashtable();

		// for outgoing data...
		private euL mGeneralBuffer = new euL();

		#endregion

		#region Public Methods

		//ctor
		public MSa(object aproxy, object aowner, MSu aControl)
		{
			mControl = aControl;
			

			// Events reach a client only when the proxy is an Mgk; with any other proxy mIPPort
			// stays null, and every do* method below drops its event.
			if (aproxy is Mgk)
			{
				mIPPort = (Mgk)aproxy;
				
			}

			// Each subcomponent receives this instance both as its proxy and as its MSa
			// back-reference, with aowner as the events object, so their overrides call back into
			// this class.
			mhttpclient = new MSQ(this, aowner, this);
			mhttpserver = new MSF(this, aowner, this);
			// These option strings are set once at construction, before any activation: the server
			// gets both, the client only ShareLocalPort.
			mhttpserver.WB("ShareLocalPort=true");
			mhttpserver.WB("UseBackgroundThread=true");
			mhttpclient.WB("ShareLocalPort=true");
		}

		
	/// <summary>
	/// The same value goes to both subcomponents so that they stay in step.
	/// </summary>
	public void SetSubcomponentOption(bool value)
	{
		mhttpclient.WE(value);
		mhttpserver.WE(value);
	}
	/// <summary>
	/// Only the client is read, which is enough because SetOfflineMode always writes both.
	/// </summary>
	public bool GetOfflineMode()
	{
		return mhttpclient.xB();
	}
	public void SetOfflineMode(bool value)
	{
		// Setting the current value again does nothing, even while active; changing it while
		// active throws error 104.
		if (this.GetOfflineMode() == value) return;
		if (GetActive())
		{
			throw new euS(104, "Control is already Active.");
		}        
		mhttpclient.vT(value);
		mhttpserver.vT(value);
	}
	public MQT GetLocalHost()
	{
		// Read from the server alone, but SetLocalHost writes the same value to both
		// subcomponents.
		return mhttpserver.xx();
	}
	public void SetLocalHost(MQT value)
	{
		mhttpclient.vr(value);
		mhttpserver.vr(value);
	}
	public MQT GetOutgoingLocalHost()
	{
		return mhttpserver.xa();
	}
	public bool GetSSLAcceptServerCertEncoded()
	{
		// This setting exists only on the server subcomponent, while SSLCert below exists only on
		// the client.
		return mhttpserver.TO();
	}
	public void SetSSLAcceptServerCertEncoded(bool value)
	{
		mhttpserver.WO(value);
	}
	public MQT GetSSLCert()
	{
		return mhttpclient.xS();
	}
	public void SetSSLCert(MQT value)
	{
		mhttpclient.vH(value);
	}

	#endregion


		#region Public Properties
		public bool GetActive()
		{
			return mActive;
		}

		/// <summary>
		/// Turning on an active control throws 104, while turning it off when it is already off is
		/// allowed and just stops both subcomponents again.
		/// </summary>
		public void SetActive(bool value)
		{
			if (GetActive() && value)
			{
				throw new euS(104, "Control is already Active.");
			}

			if (value)
			{
				// The server receives local host and port from mControl before SB(true) starts it.
				mhttpserver.Or(mControl.SP());
				mhttpserver.Oa(mControl.Sn());
				mhttpserver.SB(true);					

				// When the control's Sn value is 0, the server's SQ value is copied back into the
				// control through LK after starting; likewise, when euT.JD holds for SP, the
				// server's SE value is copied back through LW.
				if (mControl.Sn() == 0)
					mControl.LK(mhttpserver.SQ());

				if (euT.JD(mControl.SP()))
					mControl.LW(mhttpserver.SE());

			}
			else
			{
				mhttpserver.SB(false);
				// Stopping also stops the client, which on the other side is only started lazily
				// by SendPostData.
				SetActiveHttpClient(false);
			}

			mActive = value;
			// This runs on both on and off, so any partial messages buffered per peer are
			// discarded.
			mConnection = new System.Collections.Hashtable();
		}
		
		#endregion

		#region Private Methods
		/// <summary>
		/// Frames one message. Flags 1 to 4 append a terminator: euP.C, euP.xtj, euP.xtk or a
		/// single zero byte. Any other flags value (0, negative, above 4) puts the decimal length
		/// and a space in front, so the 5-byte payload hello goes out as "5 hello".
		/// HandleBufferedDataReceived on the other end parses both forms.
		/// </summary>
		public void WriteData(byte[] data, int flags)
		{
			// An empty payload is dropped before framing; a "0 " prefix would not be read as a
			// length anyway, since the receiver's length parse only starts on digits 1 to 9.
			if (data.Length == 0)
				return;
			if (flags > 0 && flags <= 4)
			{
				mGeneralBuffer.X();
				mGeneralBuffer.u(data);

				if (flags == 1)				
					mGeneralBuffer.u(euP.C);
				else if (flags == 2)				
					mGeneralBuffer.u(euP.xtj);
				else if (flags == 3)				
					mGeneralBuffer.u(euP.xtk);
				else if (flags == 4)				
					mGeneralBuffer.u(new byte[1]);
			}
			else //just send with a length prefix
			{
				mGeneralBuffer.X();
				mGeneralBuffer.u(euT.JP(data.Length.ToString() + " "));
				mGeneralBuffer.u(data);
			}

			// The buffer's array is passed together with its used length m(), so SendPostData
			// sends only that many bytes.
			SendPostData(mGeneralBuffer.V(), mGeneralBuffer.m());
		}
		/// <summary>
		/// The destination is always mControl's Sc/XV pair. A server-side connection with that port
		/// and vy value gets the data first; otherwise the client is used and is started or
		/// retargeted as needed.
		/// </summary>
		public void SendPostData(byte[] data, int length)
		{
			// A null array or a zero length returns without connecting anything.
			if (data == null || length == 0) return;

			string host = mControl.Sc();
			int port = mControl.XV();

			System.Collections.Hashtable hc = mhttpserver.CV();

			// The first matching connection wins and the method returns right after writing, so at
			// most one server connection receives each message.
			IEnumerator chk = hc.Keys.GetEnumerator();
			while (chk.MoveNext())
			{
				object o = chk.Current;
				Moy c = (Moy)hc[ o];

				if (c != null && c.vp() == port)
				{
					if (c.vy().Equals(host))
					{
						c.pj(data, 0, length);
						return;
					}
				}
			}

			// When Wv is true and the client's vy/vp differ from the destination, the client is
			// stopped, retargeted and restarted; when they already match, the data goes straight
			// out.
			if (mhttpclient.Wv())
			{
				if (!mhttpclient.vy().Equals(host) || !(mhttpclient.vp() == port)) //proxy is connected to different destination, force reconnect.
				{
					SetActiveHttpClient(false);
					mhttpclient.SU(host);
					mhttpclient.HC(port);
					SetActiveHttpClient(true);
				}
			}
			else
			{
				// A client that is not yet started gets local host and port from the control
				// before its destination is set, as SetActive does for the server.
				mhttpclient.Or(mControl.SP());
				mhttpclient.Oa(mControl.Sn());

				mhttpclient.SU(host);
				mhttpclient.HC(port);
				SetActiveHttpClient(true);
			}

			// Reached on every path that did not return after writing to a server connection.
			mhttpclient.pj(data, 0, length);
		}
		/// <summary>
		/// When config names UseIPv6 and h() is false, the server receives it as well; in every
		/// other case only the client is given the config. The returned string is always the
		/// client's.
		/// </summary>
		public string DoConfig(euk config)
		{
			if (config.P("UseIPv6"))
			{
				if (config.h())
					return mhttpclient.WB(config);
				else
				{
					mhttpserver.WB(config);
					return mhttpclient.WB(config);
				}
			}
			else
				return mhttpclient.WB(config);
		}

		public void Wait(int timeout)
		{
			// Only the client takes part; the server subcomponent is not touched.
			mhttpclient.WC(timeout);
		}

		/// <summary>
		/// Wp is set to 60 around the Sy call and then set back to the control's b() value, so
		/// starting or stopping the client always runs with 60 instead of the control's own
		/// setting.
		/// </summary>
		private void SetActiveHttpClient(bool value)
		{
			mhttpclient.Wp(60);
			mhttpclient.Sy(value);
			mhttpclient.Wp(((MQM)mControl).b());
		}
		/// <summary>
		/// Appends data to the peer's buffer and delivers every complete message to mControl.Bv. A
		/// message that begins with 1 to 9 is read as a decimal length, a space, and then that many
		/// bytes; anything else is text up to CR, LF or a zero byte. The consumed count i is passed
		/// to sb.g(0, i), and unparsed bytes stay for the next call. Example: "5 hello3 abcxy"
		/// delivers hello and abc, then stops at i = 12 because xy has no terminator yet.
		/// </summary>
		private void HandleBufferedDataReceived(byte[] data, string remoteHost, int remotePort)
		{
			// Host and port together form the key, so two peers on one host keep separate buffers.
			string tempHost = remoteHost + ":" + remotePort.ToString();

			euL sb = null;

			if (!mConnection.ContainsKey(tempHost))
			{
				sb = new euL();
				mConnection.Add(tempHost, sb);
			}
			else
			{
				sb = (euL)mConnection[tempHost];
			}
			
			sb.u(data);

			byte[] tempBuffer = sb.V();
			int length = sb.m();

			int i = 0;
			while (i < length) 
			{
				// A leading 0 is not taken as a length, so "0abc" followed by LF arrives as one
				// text message.
				if (tempBuffer[i] >= 0x31 && tempBuffer[i] <= 0x39) 
				{
					int size = 0;
					int j;
					for (j = i; j < length; j++) 
					{
						// Digits build up the size: "12 " gives 1*10 + 2 = 12.
						if (tempBuffer[j] >= 0x30 && tempBuffer[j] <= 0x39) 
							size = size * 10 + (tempBuffer[j] - 0x30); 
						else 
						{
							if (tempBuffer[j] == 0x20) 
							{ 
								j++; 
								break; 
							}
							else 
							{ 
								// A digit run ended by anything but a space raises an error event
								// quoting the whole buffer, calls sb.g() and stops parsing this
								// call.
								doError(-1, "Received invalid log message '" + euT.Sj(tempBuffer,0,length) + "', ignore it."); 
								sb.g();
								return; 
							}
						}
					} 
					// The space or the full payload has not arrived yet; the bytes from i onward
					// are kept for the next call.
					if (j >= length || (length - j) < size) 
					{ 
						if (i > 0) 
							sb.g(0,i);
						return; 
					}

					this.mControl.Bv(euT.V(tempBuffer,j,size), remoteHost,remotePort);
					// The next message starts right after the payload, so length-framed messages
					// need no separator between them.
					i = j + size; 
				} 
				else
				{
					int k = i;
					while (k < length && tempBuffer[k] != 10 && tempBuffer[k] != 13 && tempBuffer[k] != 0) 
						k++;

					// Empty lines are skipped and text with no terminator yet is not delivered.
					if (k < length && (k-i) > 0)
					{
						this.mControl.Bv(euT.V(tempBuffer,i,k-i), remoteHost,remotePort);
				
						// When the terminator is LF or a zero byte and an LF follows, both are
						// consumed. A CR ends the line by itself, and the LF after it then becomes
						// an empty line that the next pass skips.
						if (tempBuffer[k] != 13 && k + 1 < length && tempBuffer[k + 1] == 10) 
							k++;

						i = k + 1;
					}
					else if (k < length)
					{
						// An empty line: only its terminator is consumed and nothing is delivered.
						i = k + 1;
					}
					else
					{
						//incomplete buffer sitting in beginning, make sure to clear it out
						if (i > 0) 
							sb.g(0,i);
						return;
					}

				}

				
			}
			// Every byte was parsed; the whole consumed prefix is passed to g.
			if (i > 0) 
				sb.g(0, i);
		}

		#endregion

		#region Events
		/// <summary>
		/// Server-side callbacks find the Moy for a connection id through u; when the lookup
		/// returns null, the event is dropped.
		/// </summary>
		public void ConnectedForR(string aConnectionID, int aStatusCode, string aDescription)
		{
			Moy c = mhttpserver.u(aConnectionID);
			if (c != null)
			{
				// Connect and disconnect events report the connection's vB and vp, while incoming
				// data is keyed by vy and vp.
				doConnected(c.vB(), c.vp(), aStatusCode, aDescription);
			}
		}
		public void HeaderForR(string aConnectionID, int aStatusCode, bool[] aFlag)
		{}
		public void DataInForR(string aConnectionID, byte[] aText, bool aEOL)
		{
			Moy c = mhttpserver.u(aConnectionID);

			// These are the same vy/vp values that SendPostData matches against, so replies and
			// outgoing data refer to one peer key.
			HandleBufferedDataReceived(aText, c.vy(), c.vp());
		}
		public void DisconnectedForR(string aConnectionID, int aStatusCode, string aDescription)
		{
			Moy c = mhttpserver.u(aConnectionID);
			if (c != null)
			{
				doDisconnected(c.vB(), c.vp(), aStatusCode, aDescription);
			}
		}
		public void ErrorForR(string aConnectionID, int aErrorCode, string aDescription)
		{
			// The connection id is put in front of the text, as "Connection[" + id + "]: " +
			// description.
			doError(aErrorCode, "Connection[" + aConnectionID + "]: " + aDescription);
		}
		public void ReadyToSendForR(string aConnectionID)
		{
		}
		public void ConnectedForS(int aStatusCode, string aDescription)
		{ 
			// Client callbacks take host and port from the single client subcomponent, since it
			// holds only one connection at a time.
			doConnected(this.mhttpclient.vB(), this.mhttpclient.vp(), aStatusCode, aDescription);
		}
		public void ConnectionStatusForS(string aLocalHost, int aLocalPort, string aStatusString)
		{
			doConnectionStatus(aLocalHost, aLocalPort, aStatusString);
		}		
		public void DataInForS(byte[] data, bool final)
		{
			// Client data shares the mConnection table with server connections, so a client and a
			// server connection with the same vy/vp pair would append to one buffer.
			HandleBufferedDataReceived(data, mhttpclient.vy(), mhttpclient.vp());
		}
		public void DisconnectedForS(int aStatusCode, string aDescription)
		{ 
			doDisconnected(this.mhttpclient.vB(), this.mhttpclient.vp(), aStatusCode, aDescription);
		}
		public void ErrorForS(int aErrorCode, string aErrorMessage)
		{ 
			doError(aErrorCode, aErrorMessage);
		}
		public void ReadyToSendForS()
		{ 
		}
		public void SSLStatusForS(string aMessage)
		{ 
			doSSLStatus(this.mhttpclient.vB(), this.mhttpclient.vp(), aMessage);
		}
		public void HeaderForRC(object oId, string Header, string FieldValue, int[] SSLServerCert, string[] SSLServerCertBytes, string[] SSLClientCert, string[] SSLClientCertBytes)
		{
		}
		public void SSLServerAuthenticationForS(byte[] aCertEncoded, string aCertSubject, string aCertIssuer, string aStatus, bool[] aAccept)
		{
			doSSLServerAuthentication(this.mhttpclient.vy(), this.mhttpclient.vp(), aCertEncoded, aCertSubject, aCertIssuer, aStatus, aAccept);
		}
		public void SSLClientAuthenticationForRC(object oId, byte[] aCertEncoded, string aCertSubject, string aCertIssuer, string aStatus, bool[] aAccept)
		{
			// The object id is resolved the same way as the string ids of the other server
			// callbacks; unknown ids drop the event.
			Moy c = this.mhttpserver.u(oId);
			if (c != null)
			{
				doSSLClientAuthentication(c.vB(), c.vp(), aCertEncoded, aCertSubject, aCertIssuer, aStatus, aAccept);
			}        
		}
		public void SSLStatusForRC(object oId, string aMessage)
		{
			Moy c = this.mhttpserver.u(oId);
			if (c != null)
			{
				doSSLStatus(c.vB(), c.vp(), aMessage);
			}
		}
		#endregion
		
		#region Private Methods
		

		//client handlers for property controls
		public void doConnected(string LocalHost, int LocalPort, int StatusCode, string Description)
		{
			// Each do* method forwards to mIPPort and does nothing when the constructor's proxy
			// was not an Mgk.
			if (mIPPort !=null) 
			{
				mIPPort.FireConnected(LocalHost, LocalPort, StatusCode, Description);
			}
		}
		public void doDisconnected(string LocalHost, int LocalPort, int StatusCode, string Description)
		{
			if (mIPPort !=null) 
			{
				mIPPort.FireDisconnected(LocalHost, LocalPort, StatusCode, Description);
			}
		}
		public void doConnectionStatus(string LocalHost, int LocalPort, string StatusString)
		{
			if (mIPPort !=null) 
			{
				mIPPort.FireConnectionStatus(LocalHost, LocalPort, StatusString);
			}
		}
		public void doSSLClientAuthentication(string LocalHost, int LocalPort, byte[] CertEncoded, string CertSubject, string CertIssuer, string Status, bool[] Accept)
		{
			if (mIPPort !=null) 
			{
				mIPPort.FireSSLClientAuthentication(LocalHost, LocalPort, CertEncoded, CertSubject, CertIssuer, Status, Accept);
			}
		}

		public void doSSLServerAuthentication(string LocalHost, int LocalPort, byte[] CertEncoded, string CertSubject, string CertIssuer, string Status, bool[] Accept)
		{
			if (mIPPort !=null) 
			{
				mIPPort.FireSSLServerAuthentication(LocalHost, LocalPort, CertEncoded, CertSubject, CertIssuer, Status, Accept);
			}
		}

		public void doSSLStatus(string LocalHost, int LocalPort, string Message)
		{
			if (mIPPort !=null) 
			{
				mIPPort.FireSSLStatus(LocalHost, LocalPort, Message);
			}
		}
		public void doError(int ErrorCode, string Description)
		{
			if (mIPPort !=null) 
			{
				mIPPort.FireError(ErrorCode, Description);
			}
		}
		#endregion
		

	}
	#endregion

	#region MSF



	/// <summary>
	/// Server subcomponent whose overrides only forward each event to the MSa given at
	/// construction, as the matching *ForR or *ForRC call.
	/// </summary>
	internal sealed class MSF : MoN
	{
		private MSa ipc = null;

		public MSF(object aProxy, object aEvents, MSa aIPC) : base(aProxy, aEvents)
		{
			ipc = aIPC;
		}

		protected internal override void BK(string ConnectionId, int StatusCode, string Description) 
		{
			ipc.ConnectedForR(ConnectionId, StatusCode, Description);
		}
		protected internal override void BI(string ConnectionId, int StatusCode, bool[] Flag) 
		{
			ipc.HeaderForR(ConnectionId, StatusCode, Flag);
		}
		protected internal override void BL(string ConnectionId, byte[] Text, bool EOL)
		{
			ipc.DataInForR(ConnectionId, Text, EOL);
		}
		protected internal override void BZ(string ConnectionId, int StatusCode, string Description) 
		{
			ipc.DisconnectedForR(ConnectionId, StatusCode, Description);
		}
		protected internal override void pU(string ConnectionId, int ErrorCode, string Description) 
		{
			ipc.ErrorForR(ConnectionId, ErrorCode, Description);
		}
		public override void Ox(string ConnectionId) 
		{
			ipc.ReadyToSendForR(ConnectionId);
		}

		public override void jy(object oId, byte[] CertEncoded, string CertSubject, string CertIssuer, string Status, bool[] Accept)
		{
			ipc.SSLClientAuthenticationForRC(oId, CertEncoded, CertSubject, CertIssuer, Status, Accept);
		}
		public override void DU(object oId, string Message)
		{
			ipc.SSLStatusForRC(oId, Message);
		}
		public override void H(object oId, string Header, string FieldValue, int[] SSLServerCert, string[] SSLServerCertBytes, string[] SSLClientCert, string[] SSLClientCertBytes) 
		{
			ipc.HeaderForRC(oId, Header, FieldValue, SSLServerCert, SSLServerCertBytes, SSLClientCert, SSLClientCertBytes);
		}
		
	}
	#endregion
	#region MSQ
	/// <summary>
	/// Client subcomponent whose overrides forward to MSa's *ForS methods; the Extra argument of NN
	/// is not passed on.
	/// </summary>
	internal sealed class MSQ : Moy	
	{
		private MSa ipc = null;
		public MSQ(object aProxy, object aEvents, MSa aIPC) : base(aProxy, aEvents)
		{
			ipc = aIPC;
		}

		public override void QB(int StatusCode, string Description)
		{
			ipc.ConnectedForS(StatusCode, Description);
		}

		public override void NN(string LocalHost, int LocalPort, string StatusString, string Extra)
		{
			ipc.ConnectionStatusForS(LocalHost, LocalPort, StatusString);
		}

		public override void QD(byte[] Text, bool EOL)
		{
			ipc.DataInForS(Text, EOL);
		}

		public override void QQ(int StatusCode, string Description)
		{
			ipc.DisconnectedForS(StatusCode, Description);
		}

		public override void FireError(int ErrorCode, string Description)
		{
			ipc.ErrorForS(ErrorCode, Description);
		}

		public override void Tv()
		{
			ipc.ReadyToSendForS();
		}

		public override void FireSSLStatus(string Message)
		{
			ipc.SSLStatusForS(Message);
		}

		public override void FireSSLServerAuthentication(byte[] CertEncoded, string CertSubject, string CertIssuer, string Status, bool[] Accept)
		{
			ipc.SSLServerAuthenticationForS(CertEncoded, CertSubject, CertIssuer, Status, Accept);
		}

	}
	#endregion

	#region MSH
	/// <summary>
	/// Holds one parsed message: firstLine plus attribute names and values in two parallel
	/// ArrayLists, whose indexes must stay aligned.
	/// </summary>
	internal sealed class MSH
	{
		string firstLine = "";
		System.Collections.ArrayList AttributeKeyList = new System.Collections.ArrayList();
		System.Collections.ArrayList AttributeValueList = new System.Collections.ArrayList();
		public MSH()
		{
		}

        /// <summary>
        /// Fails on the first part after the first that isn't name="value" with a non-empty name
        /// and a quoted value of at least one inner character. For example, a="" fails (length 2),
        /// a= fails (the '=' is last), and =x fails (index 0). Pairs added before a failure stay in
        /// the lists, and a second Parse call appends to them.
        /// </summary>
        public bool Parse(string aLogMessage)
        {
            // A lone "-" is accepted without changing firstLine or the lists.
            if ("-".Equals(aLogMessage))
                return true;

            string[] parts = euT.Cm(aLogMessage, " ");
            firstLine = parts[0];
            int index;
            for (int i = 1; i < parts.Length; i++)
            {
                index = parts[i].IndexOf("=", StringComparison.Ordinal);
                if (index <= 0 || index >= parts[i].Length - 1)
                    /* (name or value empty or missing) */
                    return false;

                string tempName = euT.Sy(parts[i],0,index);
                string tempValue = euT.JC(parts[i],index+1);
                int vl = tempValue.Length;
                if (vl <= 2 || tempValue[0] != '"' || tempValue[vl - 1] != '"')
                    return false;

                AttributeKeyList.Add(tempName);
                AttributeValueList.Add(euT.Sy(tempValue,1,vl-1));
            }
            return true;
        }


        /// <summary>
        /// Rebuilds the message inside square brackets with every value re-quoted, for example
        /// [first a="b"].
        /// </summary>
        public override String ToString()
        {
            string retVal = "[" + firstLine;
            for (int i = 0; i < AttributeKeyList.Count; i++)
            {
                retVal = retVal
                                + " "
                                + AttributeKeyList[i]
                                + "=\""
                                + AttributeValueList[i]
                                + "\"";
            }
            retVal += "]";
            return retVal;
        }
	
	    public string GetAttrKey(int index)
        {
            // An index outside the list makes the ArrayList indexer throw
            // ArgumentOutOfRangeException; the same holds for the other indexed accessors.
            return (string)AttributeKeyList[index];
        }


        public void SetAttrKey(string aKey, int index)
        {
            AttributeKeyList[index] = aKey;
        }

	    public string GetAttrValue(int index)
        {
            return (string)AttributeValueList[index];
        }

        public void SetAttrValue(string aValue, int index)
        {
            AttributeValueList[index] = aValue;
        }

        public string GetFirstLine()
        {
            return firstLine;
        }

        public void SetFirstLine(string aFirstLine)
        {
            firstLine = aFirstLine;
        }

        public int GetAttrCount()
        {
            return AttributeKeyList.Count;
        }

	
	 /// <summary>
	 /// Removes from both lists at the same index, so later names and values stay paired.
	 /// </summary>
	 public void RemoveAttr(int index)
        {
            AttributeKeyList.RemoveAt(index);
            AttributeValueList.RemoveAt(index);
        }

	}
    #endregion
	#region MSB
    /// <summary>
    /// Record of a host, a response string and a status string, with a list of MIr cookies.
    /// </summary>
    internal sealed class MSB
    {
        public string mResponse;
        public string mHost;
        public string mStatusString;
        public bool mReady;

        //ctor
        public MSB() : this("", "", "")
        {
        }
        public eaa cookies = new eaa();
        public MSB(string hostname, string response, string statusString)
        {
            mResponse = response;
            mStatusString = statusString;
            mHost = hostname;
        }

		/// <summary>
		/// Joins host and response with a colon: host a and response 8080 give a:8080. With an
		/// empty host, only the response is returned.
		/// </summary>
		public string GetHostandPort()
        {
            if (mHost.Length > 0)
            {
                return mHost + ":" + mResponse;
            }
            return mResponse;
        }

		public MIr AddCookie(string remoteHost, string name)
		{
			MIr c = new MIr(name, remoteHost);
			cookies.Add(c);
			return c;
		}

		/// <summary>
		/// Searches from the newest entry back, so when AddCookie was called twice with one name,
		/// the later cookie is returned; null if no c.X() equals name.
		/// </summary>
		public MIr RetrieveCookie(string name)
		{
			for(int i = cookies.Count - 1; i >= 0; i--)
			{
				MIr c = (MIr)cookies[i];
				if (c.X().Equals(name))
				{
					return c;
				}
			}
			return null;
		}
    }
	#endregion
	#region MSN
	/// <summary>
	/// Adds nothing to Moy beyond implementing Mgo; the constructor passes both arguments through
	/// unchanged.
	/// </summary>
	internal sealed class MSN : Moy, Mgo
	{
		public MSN(object proxy, object events) : base(proxy, events)
		{
		}

	}
    #endregion
    #region MSo
	/// <summary>
	/// Adds nothing to MoN; the constructor passes both arguments through unchanged.
	/// </summary>
	internal sealed class MSo : MoN
	{

		public MSo(object aProxy, object aEvents) : base(aProxy, aEvents)
		{
		}
	}
	#endregion

    #region MSr
	/// <summary>
	/// Telnet stream handler. Incoming bytes are decoded into DataIn, Command, Do, Dont, Will, Wont
	/// and SubOption events for an Mgx owner, and outgoing IAC sequences are built here.
	/// </summary>
	internal sealed class MSr : Moo
	{
		// parser states
		private const int tsData = 1;
		private const int tsIAC = 2;
		private const int tsSB = 3;
		private const int tsSBIAC = 4;
		private const int tsDO = 5;
		private const int tsDONT = 6;
		private const int tsWILL = 7;
		private const int tsWONT = 8;

		// telnet command bytes
		private const byte tcSE = 240;
		private const byte tcSB = 250;
		private const byte tcWILL = 251;
		private const byte tcWONT = 252;
		private const byte tcDO = 253;
		private const byte tcDONT = 254;
		private const byte tcIAC = 255;

		/// <summary>
		/// Parser state is kept between QD calls, so a sequence split across two reads (255 at the
		/// end of one, 253 at the start of the next) is still decoded.
		/// </summary>
		private int mstate = tsData;
		/// <summary>
		/// When true, QD stops decoding and passes the remaining bytes on as data.
		/// </summary>
		private bool mDone = false;
		/// <summary>
		/// Collects plain data or subnegotiation bytes until the next flush.
		/// </summary>
		private euL mBuf = new euL();

		private Mgx mOwner = null;


		public MSr(object proxy, object events) : base(proxy, events)
		{
			if (proxy is Mgx)
			{
				mOwner = (Mgx)proxy;
			}
			
			Reset();
		}

		public override void TC()
		{
			Reset();
		}

		/// <summary>
		/// Clears the parser and sets port 23, the standard Telnet port, through HC; an euS thrown
		/// by HC is ignored, and W is set to 23 either way.
		/// </summary>
		private void Reset()
		{
			mstate = tsData;
			mDone = false;
			mBuf = new euL();

			this.Wp(0);

			try
			{
				this.HC(23);
			}
			catch (euS)
			{}

			W = 23;
		}


		public override void WC()
		{
			DoConnect(vy());

		}


		public void DoConnect(string host)
		{
			SU(host);
			this.Sy(true);
		}

      internal override void Ty()
      {
         
         base.Ty();
         

         this.vpp = 0;
         this.TN();

      }
      internal override void WT()
      {
         // vpr ends up as the xy value, or 1 when that value is 0, so it is never 0 after this
         // call.
         vpr = this.xy();
         if (vpr == 0)
         {
            vpr = 1;
         }
      }


		#region Line Mode methods


		public void Send(byte[] text)
		{
			// Line-mode sending passes bytes straight to pj, so 255 bytes in the text are not
			// doubled here.
			SendData(text, 0, text.Length);
		}
		public void SendData(byte[] data, int start, int length)
		{                       
            pj(data, start, length);
		}

		public void SendText(string text)
		{
            this.Send(euT.JL(text));
		}
		#endregion


		#region Raw mode methods
		/// <summary>
		/// Builds a three-byte sequence: SendDo(1) sends 255 253 1.
		/// </summary>
		public void SendTNCommand(byte command, byte arg)
		{
            byte[] toSend = new byte[] { tcIAC, command, arg };
			this.Hx(toSend);
		}

		public void SetDone(bool value)
		{
			mDone = value;
		}

		public bool GetDone()
		{
			return mDone;
		}

		public void SendCommand(int command)
		{
			// Builds a two-byte IAC sequence; the int is cast to byte, so only its low 8 bits are
			// sent.
			byte[] toSend = new byte[] { tcIAC, (byte)command };
			this.Hx(toSend);
		}
		public void SetCommand(int command)
		{
			SendCommand(command);
		}
		public void SendDo(int argument)
		{
			SendTNCommand(tcDO, (byte)argument);
		}
		public void SendDont(int argument)
		{
			SendTNCommand(tcDONT, (byte)argument);
		}
        public void SendWill(int argument)
        {
            SendTNCommand(tcWILL, (byte) argument);
        }

        public void SendWont(int argument)
        {
            SendTNCommand(tcWONT, (byte)argument);
        }
		#endregion

		public void SendSubOption(byte[] argument)
		{
			SendSubOption(argument, 0, argument.Length);
		}

		/// <summary>
		/// Wraps the argument between IAC SB and IAC SE; argument bytes equal to 255 are not
		/// doubled here.
		/// </summary>
		public void SendSubOption(byte[] argument, int start, int length)
		{
			euL temp = new euL();
			temp.w(tcIAC);
			temp.w(tcSB);
			temp.V(argument, start, length + start);
			temp.w(tcIAC);
			temp.w(tcSE);
			this.Hx(temp.Y());
		}

		/// <summary>
		/// Sends buffered plain data as one DataIn event; nothing fires when the buffer is empty.
		/// </summary>
		private void UpdateData()
		{
			if (mBuf.m() > 0)
			{
				DoDataInEvent(mBuf.Y());
				mBuf.g();
			}

		}

        /// <summary>
        /// Runs the state machine one byte at a time and flushes plain data before each command
        /// event, so events come in stream order. Example: a, b, 255, 251, 1, c gives DataIn "ab",
        /// then Will(1), then DataIn "c".
        /// </summary>
        public override void QD(byte[] data, bool final)
        {

            for (int i = 0; i < data.Length; i++)
            {
                // Once mDone is set, the rest of this chunk is handed to mBuf.V and flushed, and
                // decoding stops.
                if (this.mDone)
                {
                    this.mBuf.V(data, i, data.Length);
                    this.UpdateData();
                    return;
                }
                byte byteData = data[i];
                switch (mstate)
                {

                    case tsData:
                                if (byteData == tcIAC)
                                    mstate = tsIAC;
                                else
                                    this.mBuf.F(byteData);
                        break;

                    case tsIAC:
                                // IAC IAC is an escaped 255 data byte, not a command.
                                if (byteData == tcIAC)
                            {
                                this.mBuf.F(tcIAC);
                                        mstate = tsData;
                            } 
                            else 
                            {
                        this.UpdateData();

                                if (byteData == tcDO) 
                                    mstate = tsDO;
                                else if (byteData == tcDONT) 
                                    mstate = tsDONT;
                                else if (byteData == tcWILL) 
                                    mstate = tsWILL;
                                else if (byteData == tcWONT) 
                                    mstate = tsWONT;
                                else if (byteData == tcSB) 
                                    mstate = tsSB;
                                else 
                                {                      
                                    // Any other byte after IAC, including 240 outside a
                                    // subnegotiation, is reported through DoCommandEvent.
                                    DoCommandEvent(byteData);                                    
                                    mstate = tsData;
                                }
                            }
                        break;

                    case tsDO:                            
                        DoDoEvent(byteData);
                        mstate = tsData;
                        break;
                    case tsDONT:
                        DoDontEvent(byteData);
                        mstate = tsData;
                        break;
                    case tsWILL:
                        DoWillEvent(byteData);
                        mstate = tsData;
                        break;
                    case tsWONT:
                        DoWontEvent(byteData);
                        mstate = tsData;
                        break;
                    // mBuf was flushed when the IAC before SB arrived, so here it gathers only
                    // subnegotiation bytes.
                    case tsSB:
                        if (byteData == tcIAC)
                            mstate = tsSBIAC;
                        else
                            this.mBuf.F(byteData);
                        break;
                    case tsSBIAC:
                        // Inside a subnegotiation, IAC IAC is a literal 255 and IAC SE ends it
                        // with one SubOption event (none if empty). Any other byte raises error
                        // 4001 through ra and drops the rest of the chunk.
                        if (byteData == tcIAC)
                        {
                            this.mBuf.F(tcIAC);
                            mstate = tsSB;
                        }
                        else if (byteData == tcSE)
                        {
                            if (this.mBuf.m() > 0)
                            {
                                this.DoSubOptionEvent(mBuf.Y());
                                mBuf.g();
                            }
                            mstate = tsData;
                        }
                        else
                        {
                           
                            this.ra(new euS(4001, "Invalid server response."));
                            return;
                        }
                        break;
                    default:
                        break;


                }
            }
            // Plain data is flushed at the end of each chunk, so one line of text may reach the
            // owner as several DataIn events.
            this.UpdateData();
        }

		
		public void DoCommandEvent(int command)
		{
			// Each event forwarder reaches mOwner only when the constructor's proxy was an Mgx;
			// otherwise the event is dropped.
			if (mOwner != null) mOwner.FireCommand(command);
		}
		public override void QB(int status, string description)
		{
			if (mOwner != null) mOwner.FireConnected(status, description);
		}
		public override void NN(string host, int status, string statusmessage, string extra)
		{
			if (mOwner != null) mOwner.FireConnectionStatus(host, status, statusmessage);
		}
		public override void QQ(int status, string description)
		{
			if (mOwner != null) mOwner.FireDisconnected(status, description);
		}
		public void DoDataInEvent(byte[] TextB)
		{
			if (mOwner != null) mOwner.FireDataIn(TextB);
		}
		public void DoDoEvent(int arg)
		{
			if (mOwner != null) mOwner.FireDo(arg);
		}
		public void DoDontEvent(int arg)
		{
			if (mOwner != null) mOwner.FireDont(arg);
		}
		public override void FireError(int errorCode, string Description)
		{
			if (mOwner != null) mOwner.FireError(errorCode, Description);
		}
		public override void Tv()
		{
			// The base handler runs before the owner's ReadyToSend event.
			base.Tv();
			if (mOwner != null) mOwner.FireReadyToSend();
		}
		public void DoSubOptionEvent(byte[] arg)
		{
			if (mOwner != null) mOwner.FireSubOption(arg);
		}
		public void DoWillEvent(int arg)
		{
			if (mOwner != null) mOwner.FireWill(arg);
		}
		public void DoWontEvent(int arg)
		{
			if (mOwner != null) mOwner.FireWont(arg);
		}
			
	}
	#endregion
	#region MSy
	/// <summary>
	/// TFTP client. DoTransfer sends a read or write request, handles an option acknowledgement,
	/// then moves data blocks with acknowledgements, and Bv filters and records each reply. Opcodes
	/// follow the protocol: 1 read request, 2 write request, 3 data, 4 ack, 5 error, 6 option ack.
	/// </summary>
	internal sealed class MSy : eMS
	{

		/// <summary>
		/// Block size in use, 512 by default and settable from 8 to 65464. A transfer whose options
		/// the server ignored drops it to 512, and it is restored afterwards. Reset leaves it
		/// alone, as it does the timeout option.
		/// </summary>
		private int perfTransferredBytes = 512;


		/// <summary>
		/// 0 when idle, 1 during a download, 2 during an upload; it is changed under xtx and makes
		/// a second transfer throw 130.
		/// </summary>
		private int mActionNum = 0; //current action
		private eax mUploadStream = null, mDownloadStream = null;
		private bool mCloseLocalFile = true;
		/// <summary>
		/// 65468 bytes are the largest block (65464) plus the 4-byte header.
		/// </summary>
		private byte[] mReceiveBuffer = new byte[65468];
		private byte[] mSendBuffer = new byte[65468];
		/// <summary>
		/// mServerPort is 0 until the first reply, whose source port is then adopted for the rest
		/// of the transfer.
		/// </summary>
		private int mPacketNum = 0, mReceivedSize = 0, mServerPort = 0;
		private MgS mOwner = null;
		private string mLocalFile = "", mRemoteFile = "";
		/// <summary>
		/// Defaults: 3 resends, port 69 (the standard TFTP port) and 5 seconds between resends.
		/// </summary>
		private int mTotalWaitRetries = 3 , mRemotePort = 69, mWaitRetryInterval = 5;
		/// <summary>
		/// Set by Bv when the awaited reply arrives; SendPacket clears it before every send.
		/// </summary>
		private bool mAckReceived = false;

		private int mOpcode = 0;
		private int mBlockNum = 0;
		/// <summary>
		/// Value the block counter wraps to after 65535; only 0 or 1 is accepted.
		/// </summary>
		private int mRollOverNumber = 0;

		// Support for "rollover" option
		private bool mSendRollOverOption = false;

		private int mTransferMode = 0;

		// Support for "Timeout" Option
		private int mLocalTimeout = 0;

        public MSy(object aProxy, object aEvents) : base(aProxy, aEvents)
        {
			if (aProxy is MgS)
			{
				mOwner = (MgS)aProxy;
			}
			
			Reset();
		}



		public override void Tf()
		{	
			Reset();
		}

		/// <summary>
		/// Restores transfer state and Wp(60); the block size and the timeout option are left as
		/// they were.
		/// </summary>
		private void Reset()
		{
			mActionNum = 0; //current action
			mUploadStream = null;
			mDownloadStream = null;
			mCloseLocalFile = true;
			mReceiveBuffer = new byte[65468];
			mSendBuffer = new byte[65468];
			mPacketNum = 0;
			mReceivedSize = 0;
			mServerPort = 0;
			mLocalFile = "";
			mRemoteFile = "";
			mTotalWaitRetries = 3 ;
			mRemotePort = 69;
			mWaitRetryInterval = 5;
			mAckReceived = false;

			mOpcode = 0;
			mBlockNum = 0;
			mRollOverNumber = 0;

			mSendRollOverOption = false;

			mTransferMode = 0;

			this.Wp(60);
		}



		public void Download()
		{
			Transfer(1);
		}
		public void Upload()
		{
			Transfer(2);
		}

		/// <summary>
		/// A stream and a local file are alternatives: setting a stream clears the file name, and a
		/// non-empty file name clears both streams, so the last call wins.
		/// </summary>
		public void SetDownloadStream(eax stream)
		{
			mDownloadStream = stream;
			if (stream != null)
			{
				mLocalFile = "";
			}
		}

		public void SetUploadStream(eax stream)
		{
			mUploadStream = stream;
			if (stream != null)
			{
				mLocalFile = "";
			}
		}

		/// <summary>
		/// Each recognised name branches on prop.h(): false applies the value and returns "", true
		/// returns the current value as text. A BlockSize or RollOverNumber outside its range
		/// throws from its setter, and unknown names go to the base.
		/// </summary>
		protected internal override string WB(euk prop)
		{
			if (prop.P("CloseStreamAfterTransfer"))
			{
				if (!prop.h())
				{
					mCloseLocalFile = prop.J();
					return "";
				}
				else
				{
					return mCloseLocalFile + "";
				}
			}
            else if (prop.P("TransferMode"))
            {
                if (!prop.h())
                {
                    this.SetTransferMode(prop.P());
                    return "";
                }
                else
                {
                    return this.GetTransferMode() + "";
                }
            }
			else if (prop.P("BlockSize"))
			{
				if (!prop.h())
				{
					SetBlockSize(prop.P());
					return "";
				}
				else
				{
					return GetBlockSize() + "";
				}
			} 
			else if (prop.P("RollOverNumber")) 
			{
				if (!prop.h())
				{
					SetRollOverNumber(prop.P());
					return "";
				}
				else
				{
					return GetRollOverNumber() + "";
				}
			} 
			else if (prop.P("SendRolloverOption")) 
			{
				if (!prop.h())
				{
					SetSendRollOverOption(prop.J());
					return "";
				}
				else 
				{
					return GetSendRollOverOption() + "";
				}
			} 
			else if (prop.P("TimeoutOption"))
            {
                if (!prop.h())
                {
                    SetTimeoutOption(prop.P());
                    return "";
                }
                else
                {
                    return GetTimeoutOption() + "";
                }
            }
			else  
			{
				return base.WB(prop);
			}
		}

		public string GetLocalFile()
		{
			return mLocalFile;
		}
		public void SetLocalFile(string file)
		{
			mLocalFile = euT.J(file);
			if (mLocalFile.Length != 0)
			{
				mDownloadStream = null;
				mUploadStream = null;
			}
		}
		public void SetRemoteFile(string file)
		{
			mRemoteFile = (file != null ? file : "");
		}

		public string GetRemoteFile()
		{
			return mRemoteFile;
		}
		public void SetURL(string url)
		{
			rf(url);
		}

		public string GetURL()
		{
			return this.Sc();
		}
		public void SetTotalWaitRetries(int retries)
		{
			// Negative retries become 0, and 0 means one send and a single wait interval before
			// the timeout error.
			mTotalWaitRetries = retries > 0 ? retries : 0;
		}

		public int GetTotalWaitRetries()
		{
			return mTotalWaitRetries;
		}
		public void SetWaitRetryInterval(int interval)
		{
			mWaitRetryInterval = interval;
		}

		public int GetWaitRetryInterval()
		{
			return mWaitRetryInterval;
		}
		public void SetRemotePort(int port)
		{
			mRemotePort = port;
		}

		public int GetRemotePort()
		{
			return mRemotePort;
		}
		public int GetTransferMode()
		{
			return mTransferMode;
		}
		public void SetTransferMode(int mode)
		{
			mTransferMode = mode;
		}

		public bool IsDone()
		{
			return mActionNum == 0;
		}

		public void Transfer(int type)
		{
			DoTransfer(type);
		}

		/// <summary>
		/// The block field has 16 bits, so after 65535 the counter goes to the rollover number (0
		/// or 1), not to 65536.
		/// </summary>
		private void NextBlockNumber()
		{
			mBlockNum++;
			if (mBlockNum > 65535)
			{
				mBlockNum = GetRollOverNumber();
			}
		}

		/// <summary>
		/// Type 0 calls Tp and returns. Any other type claims mActionNum under xtx, calls LK(0),
		/// La(mRemotePort) and vv(true), then runs the download or upload loop. The finally block
		/// closes owned streams, calls vv(false), clears mActionNum and restores the block size.
		/// </summary>
		private void DoTransfer(int type)
		{
			if (type == 0)
			{
				Tp();
				return;
			}

			lock (xtx) 
			{
				if (mActionNum != 0)
				{
					throw new euS(130, "Busy performing current action.");
				}
				this.Ty();

				mActionNum = type;

			}

			if (type != 0) 
			{
				try
				{
					LK(0);
					this.La(mRemotePort);
					vv(true);				
				}
				catch
				{
					// When setup throws, the busy flag is cleared before rethrowing, so a later
					// transfer can still start.
					lock (xtx)
					{
						mActionNum = 0;
					}
					throw;
				}
			}
			eax tempL = null, tempR = null;
			int requestedBlockSize = 0;
			euS closeError = null;
			bool completed = false;
			try 
			{ 
				byte[] lFileBuffer;
				long remoteFileLength;
				int rLength;
                switch (type) 
                {
					case 1: //DOWNLOAD
						if (mDownloadStream == null) 
						{
							if (mLocalFile.Length == 0)
								throw new euS(126, "A valid local file must be provided for put operations.");
							try 
							{
								tempL = new eay(new eaL(mLocalFile));
							} 
							catch (System.IO.IOException e) 
							{
								string temp = "Cannot open local file: " 
									+ euS.R(e);
								throw new euS(127, temp);
							}
						} 
						else 
						{
							tempL = mDownloadStream;
						}


						// The server port is reset so that the first reply's port is adopted; a
						// read request is answered with data block 1.
						mServerPort = 0;
						mBlockNum = 1;
						SendRequest(1);
						// A server that ignores options answers with plain data in 512-byte blocks.
						if (this.mOpcode == 3 && GetBlockSize() != 512)
						{
							requestedBlockSize = GetBlockSize();
							perfTransferredBytes = 512;
						}

						// An option ack is answered with ACK 0. Because that reply set
						// mAckReceived, SendAck moves mBlockNum to 1 before sending, so the wait
						// expects data block 1.
						if (this.mOpcode == 6) 
						{
							mBlockNum = 0;
							SendAck(true);
						}

						// The last reply must be data (3); an error reply has already thrown 124
						// inside SendRequest.
						if (!(this.mOpcode == 3)) 
							throw new euS(123, "Wrong response from server.");
						
						lock (xtx) 
						{
							StartTransferEvent(1);
							TransferEvent(1, 0, -1, euP.xtg);
						}

						while (true)  //loop to receive file.
						{
							// The payload is the packet size less the 4 header bytes.
							int length = mReceivedSize - 4;
							if (tempL != null) 
							{
								try 
								{
									tempL.pM(this.mReceiveBuffer, 4, length);
									lFileBuffer = euP.xtg;
								} 
								catch (System.IO.IOException e) 
								{
									string temp = "Cannot write to local file: " 
										+ euS.R(e);
									throw new euS(128, temp);
								}
							} 
							else 
							{
								lFileBuffer = new byte[length];
								eaJ.F(mReceiveBuffer, 4, lFileBuffer , 0, lFileBuffer.Length);
							}

							lock (xtx) 
							{
								// Bytes so far = (block - 1) * block size + payload: a third block
								// of 100 bytes at size 512 gives 2 * 512 + 100 = 1124.
								TransferEvent(1, (mBlockNum - 1) * GetBlockSize()
									+ length, -1, lFileBuffer);
							}
							// A block shorter than the block size is the last one, and its ACK is
							// sent without waiting. A file that is an exact multiple of the block
							// size ends with a 0-byte block.
							if (length < GetBlockSize())
							{
								SendAck(false);
								break;
							} 
							else 
							{
								SendAck(true);

								if (!(this.mOpcode == 3)) {
									throw new euS(123,
											"Wrong response from server.");
								}
							}
						} 
						lock (xtx) 
						{
							EndTransferEvent(1);
						}
						break;

					case 2 : // UPLOAD

						remoteFileLength = 0;

						if (mUploadStream == null) 
						{
							if (mLocalFile.Length == 0)
							{
								throw new euS(126, "A valid local file must be provided for put operations.");
							}
							try
							{
								tempR = new ear(new eag(mLocalFile));
							} 
							catch (System.IO.IOException e) 
							{
								string temp = "Cannot open local file: "
									+ euS.R(e);
								throw new euS(127, temp);
							}
						} 
						else 
						{
							tempR = mUploadStream;
						}

						// If the length cannot be read it stays 0, and each progress event then
						// reports 100 percent.
						try 
						{
							remoteFileLength = tempR.WK();
						} 
						catch (System.Exception) 
						{
						}


						mServerPort = 0;
						// A write request is acknowledged with ACK 0 or an option ack, so 0 is the
						// block number awaited.
						mBlockNum = 0;
						SendRequest(2);
						// Without an option ACK the server ignored the options, so 512-byte blocks
						// are sent.
						if (this.mOpcode != 6 && GetBlockSize() != 512)
						{
							requestedBlockSize = GetBlockSize();
							perfTransferredBytes = 512;
						}

						if (!( this.mOpcode == 6
							|| (this.mOpcode == 4 && mReceiveBuffer[2] * 256 + mReceiveBuffer[3] == 0)))
						{
							throw new euS(125, "Invalid server response.");
						}

						lock (xtx) 
						{
							StartTransferEvent(0);
							TransferEvent(0, 0, 0, euP.xtg);
						}
                        // Bytes 0 to 1 hold the data opcode 3, and bytes 2 to 3 hold the block
                        // number, high byte first.
                        mSendBuffer[0] = 0;
                        mSendBuffer[1] = 3;
						rLength = GetBlockSize();
						mBlockNum = 1;

						// The loop runs while the last block was full, so a file whose size is a
						// multiple of the block size ends with a 4-byte packet carrying no data.
						while (rLength == GetBlockSize()) 
						{
							mSendBuffer[2] = (byte) (mBlockNum / 256);
							mSendBuffer[3] = (byte) (mBlockNum % 256);

							try 
							{
                                rLength = 0;
                                // Reads are repeated until the block is full or Br returns -1, so
                                // short reads in the middle don't end the transfer early.
                                while (rLength != GetBlockSize())
                                {
                                    int num = tempR.Br(mSendBuffer, 4 + rLength, GetBlockSize() - rLength);
                                    if (num == -1)
                                    {
                                        break;
                                    }
                                    rLength += num;
                                }
							} 
							catch (System.IO.IOException e) 
                            {
								string temp = "Cannot read from local file: "+ euS.R(e);
								throw new euS(129, temp);
							}

							this.mPacketNum = 4 + rLength;

							SendPacket(true);

							if (!(this.mOpcode == 4)) 
							{
								throw new euS(125,
										"Invalid server response.");
							}
                            lFileBuffer = new byte[rLength];

							eaJ.F(mSendBuffer, 4, lFileBuffer, 0, lFileBuffer.Length);

							lock (xtx) 
							{
								// Percent = 100 * sent / length: 1024 of 4096 bytes gives 25.
								long tempTotalReceived = (mBlockNum - 1) * GetBlockSize()
									+ rLength;

								TransferEvent(0, (int) tempTotalReceived, remoteFileLength == 0
									? 100
									: (int) (100L * tempTotalReceived / remoteFileLength), lFileBuffer);
							}
							
                            this.NextBlockNumber();
                        
                        }
						lock (xtx) 
						{
							EndTransferEvent(0);
						}
						break;
				} //switch
				completed = true;
			} //try
			finally 
			{

				// A file opened here is always closed, and a caller's stream only when
				// mCloseLocalFile is set. A close error on the download side is kept as 128, while
				// close errors on the upload side are ignored.
				if ((mDownloadStream == null || this.mCloseLocalFile) && tempL != null) 
				{
					try 
					{
						tempL.WL();
					} 
					catch (System.IO.IOException e) {
						string temp = "Cannot write to local file: "
							+ euS.R(e);
						closeError = new euS(128, temp);
					}
				}
				if ((mUploadStream == null || this.mCloseLocalFile) && tempR != null) 
				{
					try 
					{
						tempR.WL();
					} 
					catch (System.IO.IOException) 
					{
					}
				}
				vv(false);

				lock (xtx) 
				{
					mActionNum = 0;
					base.gf();
				}
				// The block size requested before the transfer comes back if it was dropped to
				// 512.
				if (requestedBlockSize != 0)
				{
					perfTransferredBytes = requestedBlockSize;
				}
				// The close error is thrown only after a completed transfer, so it never replaces
				// an exception already in flight.
				if (completed && closeError != null)
				{
					throw closeError;
				}
			}//finally
		}
        /// <summary>
        /// Appends name, a zero byte, the decimal value and another zero byte: blksize with 1024
        /// adds "blksize", 0, "1024", 0.
        /// </summary>
        private void AddOption(string name, int value)
        {
            byte[] temp;

            temp = euT.JL(name);
            eaJ.F(temp, 0, mSendBuffer, mPacketNum, temp.Length);
            mPacketNum += temp.Length;

            mSendBuffer[mPacketNum++] = 0;
			
			string s = value.ToString() + "";
			temp = euT.JL(s);
			eaJ.F(temp, 0, mSendBuffer, mPacketNum, temp.Length);
			mPacketNum += temp.Length;
			
            mSendBuffer[mPacketNum++] = 0;
        }
		
		 /// <summary>
		 /// Builds a request: 0, opcode, the remote file name, 0, then "netascii" for mode 1 or
		 /// "octet" otherwise, then 0. Options are added only when they differ from the defaults:
		 /// blksize when not 512, rollover when enabled, and timeout when above 0.
		 /// </summary>
		 internal void SendRequest(byte command)
        {
            mPacketNum = 0;
            mSendBuffer[mPacketNum++] = 0;
            mSendBuffer[mPacketNum++] = command;
			
			byte[] temp = euT.JL(mRemoteFile);
            eaJ.F(temp, 0, mSendBuffer, mPacketNum, temp.Length);
            mPacketNum += temp.Length;
            mSendBuffer[mPacketNum++] = 0;

			string mode = (GetTransferMode() == 1) ? "netascii" : "octet";
            temp = euT.JL(mode);
            eaJ.F(temp, 0, mSendBuffer, mPacketNum, temp.Length);
            mPacketNum += temp.Length;
            mSendBuffer[mPacketNum++] = 0;


			if (512 != GetBlockSize())
                AddOption("blksize", GetBlockSize());

            if (GetSendRollOverOption())
                AddOption("rollover", GetRollOverNumber());

            if (GetTimeoutOption() > 0)
                AddOption("timeout", GetTimeoutOption());
				
				SendPacket(true);
				// An error reply holds the code in bytes 2 to 3 and the text from byte 4; Math.Max
				// keeps the text length from going negative on a short packet.
				if (this.mOpcode == 5)
				{
					int errorCode = euT.d(mReceiveBuffer, 2, 2);
					string errorMsg = "Server error. [" + errorCode + "] ";
					errorMsg += euT.Sk(mReceiveBuffer, 4, Math.Max(0, mReceivedSize - 4 - 1)) + ".";
					throw new euS(124, errorMsg);
				}
				
        }
		
		/// <summary>
		/// The ACK carries the current mBlockNum. If the previous wait succeeded, the counter then
		/// moves on before sending, so after data block 5 the packet says 5 and the next wait
		/// expects block 6.
		/// </summary>
		internal void SendAck(bool waitForAck)
        {
            mPacketNum = 0;
            mSendBuffer[mPacketNum++] = 0;
            mSendBuffer[mPacketNum++] = 4;
            mSendBuffer[mPacketNum++] = (byte) (mBlockNum / 256);
            mSendBuffer[mPacketNum++] = (byte) (mBlockNum % 256);
            if (mAckReceived) {
                this.NextBlockNumber();
            }

            SendPacket(waitForAck);

            if (!waitForAck)
			{
				return;
			}
            if (this.mOpcode == 5) 
			{
                int errorCode = euT.d(mReceiveBuffer, 2, 2);
                string errorMsg = "Server error. [" + errorCode + "] ";
                errorMsg += euT.Sk(mReceiveBuffer, 4, mReceivedSize - 4) + ".";
                throw new euS(124, errorMsg);
            }
        }

		/// <summary>
		/// Sends the current packet, then waits until Bv sets mAckReceived. Every
		/// mWaitRetryInterval seconds with no answer, the same packet is resent, up to
		/// mTotalWaitRetries times, and one interval after the last send error 201 is thrown. With
		/// the defaults (3 retries, 5 seconds), it gives up after about 20 seconds.
		/// </summary>
		internal void SendPacket(bool waitForAck)
        {
            try
            {

                int tries = mTotalWaitRetries;
                mAckReceived = false;

                DT(mSendBuffer, 0, mPacketNum);
                LD(true);
                if (mAckReceived)
                {
                    WC(1);
                }

                if (!waitForAck)
                    return;
                long stopTime = eaJ.n() + mWaitRetryInterval * 1000;
                while (!mAckReceived && tries >= 0)
                {
                    base.gf();
                    lock (xtx)
                    {
                        // Each wait lasts at most one interval plus 1 ms; Bv calls euI.aj(xtx)
                        // once it sets mAckReceived.
                        WC(mWaitRetryInterval * 1000 + 1);
                    }
                    if (eaJ.n() >= stopTime)
                    {
                        // A resend restarts the interval; when no resends are left, the count just
                        // drops below zero and the loop ends.
                        if (tries > 0)
                        {
                            DT(mSendBuffer, 0, mPacketNum);
                            stopTime = eaJ.n() + mWaitRetryInterval * 1000;
                        }
                        tries--;
                    }
                }
                if (!mAckReceived)
                    throw new euS(201, "Timeout.");
            }
            finally
            {
                // LD(false) runs on every exit, including a timeout or another exception.
                this.LD(false);
            }

        }

		/// <summary>
		/// Drops packets from another host and packets shorter than 4 bytes. Packets that are too
		/// large for the buffer, or longer than block size + 4 without being an option ack, raise
		/// 122. The first reply's port becomes the server port, and packets from any other port are
		/// ignored after that.
		/// </summary>
		public override void Bv(byte[] data, string remoteHost, int remotePort)
		{
			if (!remoteHost.Equals(this.Sz()))
				return;

			if (data == null || data.Length < 4)
				return;

			if (data.Length > mReceiveBuffer.Length
				|| (data.Length > 4 + GetBlockSize() && euT.d(data, 0, 2) != 6))
			{
				FireError(122, "Packet too large.");
				return;
			}

			if (remotePort != this.mServerPort)
			{
				if (this.mServerPort != 0)
					return;
				this.mServerPort = remotePort;

				try
				{
					this.La(mServerPort);
				}
				catch (euS)
				{ }

			}       

			// Once the awaited reply is in, later packets are left until the next send.
			if (mAckReceived)
				return;
			mReceivedSize = data.Length;
			eaJ.F(data, 0, mReceiveBuffer, 0, mReceivedSize);
			mOpcode = euT.d(mReceiveBuffer, 0, 2);
			// A reply counts as awaited when it is an error, an option ack, or its block field
			// equals mBlockNum; the ACK 0 for a write request matches in this way.
			mAckReceived = mOpcode == 5
				|| mBlockNum == euT.d(mReceiveBuffer, 2, 2)
				|| mOpcode == 6;

			// With a non-default block size, an option ack must begin with the option name at
			// offset 2, checked with JJ against blksize. Its value starts at offset 10 (2 + 7 +
			// one zero byte) and is read as at most five digits, since 65464 has five. The
			// server's value then replaces the requested size.
			if (!(512 == GetBlockSize()))
			{
				if (mOpcode == 6)
				{
					string tempMessage = euT.SL(mReceiveBuffer, 2, 7);
					if (!euT.JJ(tempMessage, "blksize"))
					{
						FireError(131, "Unknown blocksize ack package.");
						return;
					}


					byte[] tempData = new byte[5];
					int length = 0;
					for (int j = 0; j < tempData.Length; j++)
					{
						if (mReceiveBuffer[10 + j] == 0)
							break;
						length++;
						tempData[j] = mReceiveBuffer[10 + j];
					}


					try
					{
                        tempMessage = euT.SL(tempData, 0, length);
						int tempInt = int.Parse(tempMessage);
						SetBlockSize(tempInt);
					}
					catch (Exception)
					{
						// A value that isn't a number or is out of range for SetBlockSize ends up
						// here as error 131.
						FireError(131, "Unknown blocksize number.");
						return;
					}
				}
			}
			if (mAckReceived)
			{
				LD(false);
				euI.aj(xtx);
			}

		}

		public void StartTransferEvent(int kind)
		{
			if (mOwner != null)
				mOwner.FireStartTransfer(kind);
		}
		public void TransferEvent(int kind, int aTransferred, int percent, byte[] buffer)
		{
			if (mOwner != null)
				mOwner.FireTransfer(kind,aTransferred,percent, buffer);
		}
		public void EndTransferEvent(int kind)
		{
			if (mOwner != null)			
				mOwner.FireEndTransfer(kind);
			
		}
	
		public override void FireError(int errorCode, string description)
		{
			if (mOwner != null)				
				mOwner.FireError(errorCode, description);			
		}

		public int GetBlockSize()
		{
			return perfTransferredBytes;
		}

		public void SetBlockSize(int aSetTransferredBytes)
		{
			// The range is 8 to 65464, and 65464 plus the 4-byte header fills the 65468-byte
			// buffers exactly.
			if (aSetTransferredBytes > 65464 || aSetTransferredBytes < 8)
			{
				throw new euS("Block size must be between " + 8
						+ " and " + 65464 + " .");
			}
			perfTransferredBytes = aSetTransferredBytes;
		}

		public int GetRollOverNumber()
		{
			return mRollOverNumber;
		}

		public void SetRollOverNumber(int num)
		{
			if (num != 0 && num != 1)
			{
				throw new euS("RollOverNumber must be 1 or 0 ");
			}
			mRollOverNumber = num;
		}
		public int GetTimeoutOption()
		{
			return mLocalTimeout;
		}

		/// <summary>
		/// The timeout option is sent only when this value is above 0.
		/// </summary>
		public void SetTimeoutOption(int timeout)
		{
			mLocalTimeout = timeout;
		}
		public bool GetSendRollOverOption()
		{
			return mSendRollOverOption;
		}

		public void SetSendRollOverOption(bool doSend)
		{
			mSendRollOverOption = doSend;
		}
	}
	#endregion
}
