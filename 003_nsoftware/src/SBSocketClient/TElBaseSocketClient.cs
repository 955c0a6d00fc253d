/*
 * Runs a client connection in one of two modes, chosen when the connection opens. In the first
 * mode it drives its own TElSocket. In the second it passes sends and receives to the OnReceive
 * and OnSend handlers. OpenSocket copies UseInternalSocket into FDoUseInternalSocket, then sets
 * the target address, SOCKS or web-tunnel proxy and an optional port knock, and connects;
 * DoReceive, DoSend, DataAvailable and CanReceive all branch on that copy. Received bytes are
 * appended to FDataBuf by HandleIncomingData and counted in FDataLen. CanReceive keeps calling the
 * DoDataAvailable hook until that buffer is non-empty. Each successful connect, send or receive
 * stamps FLastOpTick, which DoMessageLoop compares with SocketTimeout. Failures go through
 * IntClose, which closes the socket, sends a closing knock and may raise OnCloseConnection.
 */
using System;

using SBUtils;
using SBConstants;
using SBX509;
using SBStrUtils;
using SBTypes;
using SBSocket;
using SBBufferUtils;
using SBDumper;
using SBDateUtils;
using SBStringList;
using SBDNSSECTypes;
using SBPortKnock;
using SBBaseClasses;

namespace SBSocketClient
{
	/// <summary>
    /// A base SocketClient component class.
	/// </summary>
	[PopulateAsyncMethods(true)]
	public class TElBaseSocketClient : TSBControlBase
	{
		
		
		/// <summary>
		/// Destination host, stored trimmed by SetAddress; it can only be changed while Active is
		/// false, and OpenSocket requires it when the internal socket is used.
		/// </summary>
		protected internal string FAddress;

		protected internal int FPort;
		
		/// <summary>
		/// Timeout that DoMessageLoop compares with tick differences; the default is 60000.
		/// SetSocketTimeout rejects negatives, and zero turns off the DoMessageLoop timeout check
		/// and makes DataAvailable wait with no limit.
		/// </summary>
		protected internal int FSocketTimeout;
		
		protected internal int FSocksAuthentication;
		
		protected internal string FSocksPassword;
		
		protected internal int FSocksPort;
		
		protected internal string FSocksServer;
		
		protected internal string FSocksUserCode;
		
		protected internal int FSocksVersion;
		
		protected internal bool FSocksUseIPv6;
		
		protected internal bool FUseSocks;
		
		protected internal bool FUseWebTunneling;
		
		protected internal string FWebTunnelAddress;
		
		protected internal int FWebTunnelAuthentication;
		
		protected internal string FWebTunnelPassword;
		
		protected internal int FWebTunnelPort;
		
		protected internal string FWebTunnelUserId;
		
		protected internal TElStringList FWebTunnelRequestHeaders;
		
		protected internal TElStringList FWebTunnelResponseHeaders;
		
		protected internal string FWebTunnelResponseBody;
		
		protected internal int FProxyResult;
		
		protected internal bool FUseLocalPortForwarding;
		
		protected internal int FLocalForwardingPort;
		
		/// <summary>
		/// Set after OpenSocket sends the opening knock; IntClose and Interrupt use it to send the
		/// closing knock, then clear it so that knock is sent only once.
		/// </summary>
		protected internal bool FKnockedToOpen;
		
		protected internal TElPortKnock FPortKnock;
		
		/// <summary>
		/// Cleared at the start of OpenSocket and set, with FLastDestPort, only after a successful
		/// connect with the internal socket.
		/// </summary>
		protected internal string FLastDestAddress;
		
		protected internal int FLastDestPort;
		
		protected internal TElMessageLoopEvent FMessageLoop;
		
		protected internal bool FUseInternalSocket;
		
		protected internal TElSocket FSocket;
		
		/// <summary>
		/// Copy of FUseInternalSocket taken in OpenSocket; the I/O paths read this copy, so
		/// changing UseInternalSocket during a connection takes effect only at the next open.
		/// </summary>
		protected internal bool FDoUseInternalSocket;
		
		/// <summary>
		/// Tick count of the last successful connect, send or receive; DoMessageLoop measures idle
		/// time from it.
		/// </summary>
		protected internal uint FLastOpTick;
		
		/// <summary>
		/// Receive buffer; only the first FDataLen bytes hold data, and its length can be larger
		/// than FDataLen.
		/// </summary>
		protected internal byte[] FDataBuf;
		
		protected internal int FDataLen;
		
		protected internal int FErrorCode;
		
		/// <summary>
		/// Cleared by DoReceive whenever a receive returns zero bytes.
		/// </summary>
		protected internal bool FDataReceived;
		
		protected internal TSBDNSErrorEvent FOnDNSError;
		
		protected internal TSBDNSKeyNeededEvent FOnDNSKeyNeeded;
		
		protected internal TSBDNSKeyValidateEvent FOnDNSKeyValidate;
		
		protected internal TSBDNSResolveEvent FOnDNSResolve;
		
		protected internal TSBErrorEvent FOnError;
		
		protected internal TSBCloseConnectionEvent FOnCloseConnection;
		
		protected internal TSBReceiveEvent FOnReceive;
		
		protected internal TSBSendEvent FOnSend;
		
		protected internal TSBSocketStatusEvent FOnSocketStatus;
		
		protected internal int FIncomingSpeedLimit;
		
		protected internal int FOutgoingSpeedLimit;
		
		/// <summary>
		/// Gates OnCloseConnection in IntClose; Destroy clears it first so that teardown raises no
		/// close event.
		/// </summary>
		protected internal bool FReportClosing;
		
		protected internal TElSocketSettings FSocketSettings;
		
		protected internal bool FSkipTimeChecksInSendRecv;
		
		/// <summary>
		/// When true, the CanReceive loops also stop once the socket leaves the connected state
		/// (state 4); the constructor sets it to false.
		/// </summary>
		protected internal bool FCheckConnectedInCanReceive;
		
		
		/// <summary>
		/// Empty in this class. DataAvailable and CanReceive call it when the socket reports
		/// readable data, and CanReceive stops waiting once DataAreInBuffers turns true, so an
		/// override that fills FDataBuf ends those waits.
		/// </summary>
		protected internal virtual void DoDataAvailable()
		{
		}
		
		/// <summary>
		/// Without the internal socket the hook is called at once; with it the socket is polled
		/// first, and the hook runs only if data turns up.
		/// </summary>
		protected internal virtual void DataAvailable()
		{
			TElBaseSocketClient self = this;
			if (!FDoUseInternalSocket)
			{
				DoDataAvailable();
			}
			else
			{
				int dataTimeout;
				// With SocketTimeout 0, CanReceive(-1) blocks until data is readable; with 60000
				// it waits at most 200 and returns without calling the hook if nothing came.
				if (self.SocketTimeout == 0)
				{
					dataTimeout = -1;
				}
				else
				{
					dataTimeout = 200;
				}
				if (FSocket.CanReceive(dataTimeout))
				{
					DoDataAvailable();
				}
			}
		}
		
		/// <summary>
		/// Virtual so a subclass that keeps data elsewhere can widen the test; CanReceive relies on
		/// it to decide when to stop waiting.
		/// </summary>
		protected internal virtual bool DataAreInBuffers()
		{
			bool result = FDataLen > 0;
			return result;
		}
		
		/// <summary>
		/// When NoPeek is false it first gives pending socket data a chance to be pulled in; the
		/// result is always true.
		/// </summary>
		protected internal bool IntMessageLoop(bool NoPeek)
		{
			bool result;
			if (!NoPeek)
			{
				DataAvailable();
			}
			result = true;
			return result;
		}
		
		/// <summary>
		/// Runs in this order: pull data, check the idle timeout, then call the user MessageLoop
		/// handler; a false result from that handler is passed back to the caller.
		/// </summary>
		protected internal bool DoMessageLoop(bool NoPeek)
		{
			TElBaseSocketClient self = this;
			if (SBDumper.__Global.Dumper() != null && !(SBDumper.__Global.Dumper().Level == TSBDumperDetailLevel.ddlNone))
			{
			}
			bool result = self.IntMessageLoop(NoPeek);
			if (SBDumper.__Global.Dumper() != null && !(SBDumper.__Global.Dumper().Level == TSBDumperDetailLevel.ddlNone))
			{
			}
			// Example: SocketTimeout 60000, FLastOpTick 1000, current tick 62000 gives a
			// difference of 61000 > 60000, so the call throws. A timeout of 0 or the handler-based
			// mode skips the check.
			if (result && (FDoUseInternalSocket && self.SocketTimeout > 0 && SBDateUtils.__Global.TickDiff(FLastOpTick, SBDateUtils.__Global.GetTickCount()) > (uint) self.SocketTimeout))
			{
				throw new EElSocketError(96270, "Connection timeout");
			}
			if (result && FMessageLoop != null)
			{
				result = FMessageLoop();
			}
			return result;
		}
		
		/// <summary>
		/// DoReceive waits this long for readable data before reading and skips the wait when it is
		/// 0 or less; subclasses can override it to shorten or skip that wait.
		/// </summary>
		protected internal virtual int GetCheckWaitTimeForReceive()
		{
			TElBaseSocketClient self = this;
			int result = self.SocketTimeout;
			return result;
		}
		
		protected internal virtual int GetCheckWaitTimeForSend()
		{
			TElBaseSocketClient self = this;
			int result = self.SocketTimeout;
			return result;
		}
		
		/// <summary>
		/// When false, DoSend treats every nonzero Send result as connection loss; an override
		/// returning true lets the three codes listed in DoSend pass, and the loop then tries
		/// again.
		/// </summary>
		protected internal virtual bool CheckWaitBlockOnSend()
		{
			bool result = false;
			return result;
		}
		
		/// <summary>
		/// Always throws. A zero ResultCode is replaced with 96277, so the exception never carries
		/// code zero.
		/// </summary>
		protected internal virtual void ReportConnectionLoss(int ResultCode, int SupplErrorCode = 0)
		{
			if (ResultCode == 0)
			{
				throw new EElSocketClientConnectionLostError(96277, SupplErrorCode, "Connection lost due to error %d", 96277);
			}
			else
			{
				throw new EElSocketClientConnectionLostError(ResultCode, SupplErrorCode, "Connection lost due to error %d", ResultCode);
			}
		}
		
		protected internal virtual bool GetActive()
		{
			// Active means the socket is in state 4; every other state counts as inactive.
			bool result = FSocket.State == 4;
			return result;
		}
		
		/// <summary>
		/// Grows FDataBuf to exactly the needed size only when it is too small, then appends.
		/// Example: FDataLen 10, buffer length 16, 8 new bytes: 18 &gt; 16, so the buffer is
		/// resized to 18 and the bytes are copied at offset 10. A null Buffer adds nothing.
		/// </summary>
		protected internal virtual void HandleIncomingData(object Sender, byte[] Buffer)
		{
			int bytesGot = Buffer != null ? ((System.Array) Buffer).Length : 0;
			// (Sender) unused in HandleIncomingData
			int fdataBufLength = FDataBuf != null ? ((System.Array) FDataBuf).Length : 0;
			if (fdataBufLength < FDataLen + bytesGot)
			{
				SBUtils.__Global.SetLength(ref FDataBuf, FDataLen + bytesGot);
			}
			SBBufferUtils.__Global.SBMove(Buffer, 0, FDataBuf, FDataLen, bytesGot);
			FDataLen = FDataLen + bytesGot;
		}
		
		/// <summary>
		/// Written is set on every path. A timed-out wait returns zero bytes without raising, while
		/// socket failures close the connection and raise.
		/// </summary>
		protected internal void DoReceive(object Sender, ref byte[] Buffer, int MaxSize, out int Written)
		{
			TElBaseSocketClient self = this;
			if (FDoUseInternalSocket)
			{
				// (Sender) unused
				Written = 0;

				try
				{
					int result;
					int timeout = GetCheckWaitTimeForReceive();
					// If no data arrives within the wait, the method returns Written 0 and the
					// socket is not read.
					if (timeout > 0 && !FSocket.CanReceive(timeout))
					{
						Written = 0;
						return;
					}
					result = FSocket.Receive(ref Buffer, MaxSize, self.SocketTimeout, ref Written);
					// A zero result with zero bytes also counts as loss and ends up reported as
					// 96277; only result 10035 is turned into a quiet zero-byte read.
					if (result != 0 || Written == 0)
					{
						if (result != 10035)
						{
							ReportConnectionLoss(result, 0);
						}
						else
						{
							Written = 0;
						}
					}
				}
				catch (EElSocketError)
				{
					// The socket is closed before the exception is rethrown, so a failed read
					// never leaves the connection open.
					IntClose(true);
					throw;
				}
				catch (EElSocketClientConnectionLostError)
				{
					IntClose(true);
					throw;
				}
				catch (System.Exception An_Exc)
				{
					// If DefaultExceptionHandler returns true, the exception is rethrown
					// unchanged; otherwise the connection is closed and the error is reported as
					// connection loss with code 10054.
					if (SBBaseClasses.__Global.DefaultExceptionHandler(An_Exc, self.InternalObjectID))
					{
						throw;
					}

					IntClose(true);
					ReportConnectionLoss(10054, 0);
				}
			}
			else if (FOnReceive != null)
			{
				FOnReceive(this, ref Buffer, MaxSize, out Written);
			}
			else
			{
				Written = 0;
			}
			// Only reads that return data refresh FLastOpTick, so the DoMessageLoop timeout
			// measures time since the last real traffic.
			if (Written == 0)
			{
				FDataReceived = false;
			}
			else
			{
				FLastOpTick = SBDateUtils.__Global.GetTickCount();
			}
		}
		
		/// <summary>
		/// Loops until the whole buffer is written, sending each time from offset total - ready.
		/// Example: 100 bytes, first Send writes 60, so ready is 40 and the next call sends 40
		/// bytes from offset 60.
		/// </summary>
		protected internal void DoSend(object Sender, byte[] Buffer)
		{
			TElBaseSocketClient self = this;
			if (FDoUseInternalSocket)
			{
				// (Sender) unused
				int ready;
				int written = 0;
				ready = Buffer != null ? ((System.Array) Buffer).Length : 0;
				int total = ready;
				while (ready > 0)
				{
					try
					{
						// Checked on every pass, so a connection dropped in the middle of a send
						// is reported as 96258 with supplementary code 96273 after closing.
						if (FSocket.State != 4)
						{
							IntClose(true);
							ReportConnectionLoss(96258, 96273);
						}
						int timeout = GetCheckWaitTimeForSend();
						// A failed writability wait throws a socket error; the catch below closes
						// the connection and turns that error into a connection-loss error.
						if (timeout > 0 && !FSocket.CanSend(timeout))
						{
							throw new EElSocketError(96270, "Connection timeout");
						}
						
						int result = FSocket.Send(Buffer, total - ready, ready, self.SocketTimeout, ref written);

						// A nonzero result is fatal unless CheckWaitBlockOnSend returns true and
						// the code is one of 10035, 10056 or 10036.
						if (result != 0 && 
                            (!CheckWaitBlockOnSend() ||
							((result != 10035) && 
                            (result != 10056) &&
							(result != 10036))))
						{
							ReportConnectionLoss(result, 0);
						}
						// When a tolerated code comes back with nothing written, ready is
						// unchanged and the loop sends the same range again.
						ready = ready - written;
						if (written > 0)
						{
							FLastOpTick = SBDateUtils.__Global.GetTickCount();
						}
					}
					catch (EElSocketError E)
					{
						IntClose(true);
						// Keeps the socket error's code and supplementary code, so callers see
						// only EElSocketClientConnectionLostError from this loop.
						throw new EElSocketClientConnectionLostError(E.ErrorCode, E.SupplErrorCode, "Connection lost due to error %d", E.ErrorCode);
					}
					catch (EElSocketClientConnectionLostError)
					{
						IntClose(true);
						throw;
					}
				}

			}
			else if (FOnSend != null)
			{
				// In handler mode the whole buffer goes to OnSend in one call; if no handler is
				// set, nothing is sent and no error is raised.
				FOnSend(this, Buffer);
			}
		}
		
		protected internal void IntCloseSocket(bool Force)
		{
			TElBaseSocketClient self = this;
			if (FDoUseInternalSocket)
			{
				try
				{
					int state = FSocket.State;
					// Only states 2, 4 and 6 lead to Close; the socket is left as it is in any
					// other state.
					if ((state == 2) || (state == 4) || (state == 6))
					{
						FSocket.Close(Force);
					}
				}
				catch (System.Exception An_Exc)
				{
					// Exceptions for which DefaultExceptionHandler returns false are swallowed, so
					// closing continues in IntClose.
					if (SBBaseClasses.__Global.DefaultExceptionHandler(An_Exc, self.InternalObjectID))
					{
						throw;
					}
				}
			}
		}
		
		protected internal virtual void DoClose(bool Force)
		{
			// (Force) unused in DoClose
		}
		
		/// <summary>
		/// Order: close the socket, send the closing knock if an opening knock was sent, clear the
		/// flag, then raise OnCloseConnection if FReportClosing is set. The flag is cleared even
		/// when FPortKnock is null.
		/// </summary>
		protected internal virtual void IntClose(bool Force)
		{
			TElBaseSocketClient self = this;
			self.IntCloseSocket(Force);
			if (FKnockedToOpen && FPortKnock != null)
			{
				FPortKnock.Knock(FAddress, true);
			}
			FKnockedToOpen = false;

			if (FReportClosing && FOnCloseConnection != null)
			{
				FOnCloseConnection(this, TSBCloseReason.crClose);
			}
		}
		
		/// <summary>
		/// Returns UseWebTunneling. When it is true the out values come from the properties;
		/// otherwise they are null or zero and Headers is left untouched. CopyProxySettings calls
		/// it, so an override changes what the socket receives.
		/// </summary>
		protected internal virtual bool GetWebTunnelSettings(out string Address, out int Port, out int Auth,
			out string UserId, out string Password, TElStringList Headers)
		{
			TElBaseSocketClient self = this;
			bool result = self.UseWebTunneling;
			if (result)
			{
				Address = self.WebTunnelAddress;
				Port = self.WebTunnelPort;
				Auth = self.WebTunnelAuthentication;
				UserId = self.WebTunnelUserId;
				Password = self.WebTunnelPassword;
				if (Headers != null)
				{
					Headers.Assign(self.WebTunnelRequestHeaders);
				}
			}
			else
			{
				Address = null;
				Port = 0;
				Auth = 0;
				UserId = null;
				Password = null;
			}
            return result;
		}
		
		protected internal void SetAddress(string Value)
		{
			TElBaseSocketClient self = this;
			// Compares the trimmed value: setting " host " when FAddress is "host" does nothing,
			// even while Active. Only a real change while connected throws.
			if (FAddress != SBStrUtils.__Global.StringTrim(Value))
			{
				if (!self.Active)
				{
					FAddress = SBStrUtils.__Global.StringTrim(Value);
				}
				else
				{
					throw new EElSocketClientError(96258, "Connection already established");
				}
			}
		}
		
		protected internal void SetPortValue(int Value)
		{
			TElBaseSocketClient self = this;
			// Setting the current port is a no-op even while connected; any other value while
			// Active throws 96258.
			if (FPort != Value)
			{
				if (!self.Active)
				{
					FPort = Value;
				}
				else
				{
					throw new EElSocketClientError(96258, "Connection already established");
				}
			}
		}
		
		protected internal void SetSocketTimeout(int Value)
		{
			// Negative values are ignored without error; 0 is accepted.
			if ((FSocketTimeout != Value) && (Value >= 0))
			{
				FSocketTimeout = Value;
			}
		}
		
		protected internal void SetUseInternalSocket(bool Value)
		{
			if (FUseInternalSocket != Value)
			{
				// Takes effect at the next OpenSocket, which copies this into
				// FDoUseInternalSocket.
				FUseInternalSocket = Value;
			}
		}
		
		protected internal void SetUseSocks(bool Value)
		{
			TElBaseSocketClient self = this;
			// Turning SOCKS on switches web tunneling off; turning it off leaves tunneling as it
			// was.
			FUseSocks = Value;
			if (Value)
			{
				self.UseWebTunneling = false;
			}
		}
		
		protected internal void SetUseWebTunneling(bool Value)
		{
			TElBaseSocketClient self = this;
			// Mirror of SetUseSocks: turning tunneling on switches SOCKS off, so the two are never
			// switched on together through these setters.
			FUseWebTunneling = Value;
			if (Value)
			{
				self.UseSocks = false;
			}
		}
		
		/// <summary>
		/// LocalAddress and LocalPort are read and written directly on the socket's outgoing
		/// binding; this class keeps no copy of them.
		/// </summary>
		protected internal string GetLocalAddress()
		{
			TElBaseSocketClient self = this;
			string result = self.SocketBinding.LocalIntfAddress;
			return result;
		}
		
		protected internal int GetLocalPort()
		{
			TElBaseSocketClient self = this;
			int result = self.SocketBinding.Port;
			return result;
		}
		
		protected internal void SetLocalAddress(string Value)
		{
			TElBaseSocketClient self = this;
			self.SocketBinding.LocalIntfAddress = Value;
		}
		
		protected internal void SetLocalPort(int Value)
		{
			TElBaseSocketClient self = this;
			self.SocketBinding.Port = Value;
		}
		
		/// <summary>
		/// Stored and pushed to the socket at once, so the limit applies even to a live connection.
		/// </summary>
		protected internal virtual void SetIncomingSpeedLimit(int Value)
		{
			FIncomingSpeedLimit = Value;
			FSocket.IncomingSpeedLimit = Value;
		}
		
		protected internal virtual void SetOutgoingSpeedLimit(int Value)
		{
			FOutgoingSpeedLimit = Value;
			FSocket.OutgoingSpeedLimit = Value;
		}
		
		protected internal bool GetUseIPv6()
		{
			bool result = FSocket.UseIPv6;
			return result;
		}
		
		protected internal bool GetUsingIPv6()
		{
			bool result = FSocket.UsingIPv6;
			return result;
		}
		
		protected internal void SetUseIPv6(bool Value)
		{
			FSocket.UseIPv6 = Value;
		}
		
		/// <summary>
		/// Returns an empty string while FSocket is null; otherwise it returns whatever the socket
		/// reports.
		/// </summary>
		protected internal string GetRemoteHost()
		{
			string result = "";
			if (FSocket != null)
			{
				result = FSocket.RemoteHostname;
			}
			return result;
		}
		
		protected internal string GetRemoteIP()
		{
			string result = "";
			if (FSocket != null)
			{
				result = FSocket.RemoteIPAddress;
			}
			return result;
		}
		
		protected internal void SetSocketBinding(TElClientSocketBinding Value)
		{
			TElBaseSocketClient self = this;
			// Copies into the socket's own binding with Assign and does not swap the object, so
			// SocketBinding always returns the socket's instance.
			self.SocketBinding.Assign(Value);
		}
		
		protected internal TElClientSocketBinding GetSocketBinding()
		{
			TElClientSocketBinding result = FSocket.OutgoingLocalBinding;
			return result;
		}
		
		protected internal TElDNSSettings GetDNS()
		{
			TElDNSSettings result = FSocket.DNS;
			return result;
		}
		
		protected internal void SetDNS(TElDNSSettings AValue)
		{
			FSocket.DNS.Assign(AValue);
		}
		
		protected internal void SetPortKnock(TElPortKnock Value)
		{
			FPortKnock = Value;
		}
		
		/// <summary>
		/// Reads the socket's live value, or -1 without a socket; ProxyResult instead holds the
		/// value captured right after the last Connect.
		/// </summary>
		protected internal int GetWebTunnelResult()
		{
			int result;
			if (FSocket != null)
			{
				result = FSocket.ProxyResult;
			}
			else
			{
				result = -1;
			}
			return result;
		}
		
		/// <summary>
		/// Lets CanReceive skip the state check unless FCheckConnectedInCanReceive is set, so
		/// buffered or pending data can still be drained after a disconnect.
		/// </summary>
		protected internal bool ConditionallyCheckConnected()
		{
			bool result;
			if (FCheckConnectedInCanReceive)
			{
				result = FSocket.State == 4;
			}
			else
			{
				result = true;
			}
			return result;
		}
		
		protected internal void CopyProxySettings(TElSocket Socket)
		{
			TElBaseSocketClient self = this;
			// SOCKS fields are copied only when SOCKS is on; otherwise the socket keeps whatever
			// SOCKS values it had before.
			Socket.UseSocks = self.UseSocks;
			if (self.UseSocks)
			{
				Socket.SocksAuthentication = self.SocksAuthentication;
				Socket.SocksPassword = self.SocksPassword;
				Socket.SocksPort = self.SocksPort;
				Socket.SocksServer = self.SocksServer;
				Socket.SocksUserCode = self.SocksUserCode;
				Socket.SocksVersion = self.SocksVersion;
				Socket.SocksUseIPv6 = SocksUseIPv6;
			}
			string webTunnelAddress;
			string webTunnelUserId;
            string webTunnelPassword; 
			int webTunnelPort, webTunnelAuthentication;
			TElStringList webTunnelHeaders = new TElStringList();
			try
			{
				// Tunnel values come through the virtual GetWebTunnelSettings and pass through a
				// temporary header list, which the finally block frees on success or failure.
				Socket.UseWebTunneling = GetWebTunnelSettings(out webTunnelAddress, out webTunnelPort, 
					out webTunnelAuthentication, out webTunnelUserId, out webTunnelPassword, webTunnelHeaders);
				if (Socket.UseWebTunneling)
				{
					Socket.WebTunnelAddress = webTunnelAddress;
					Socket.WebTunnelPort = webTunnelPort;
					Socket.WebTunnelAuthentication = webTunnelAuthentication;
					Socket.WebTunnelUserId = webTunnelUserId;
					Socket.WebTunnelPassword = webTunnelPassword;
					Socket.WebTunnelRequestHeaders.Assign(webTunnelHeaders);                
				}
			}
			finally
			{
                object headersObj = webTunnelHeaders;
                SBUtils.__Global.FreeAndNil(ref headersObj);
                webTunnelHeaders = (TElStringList)headersObj;
                // The local copies of the tunnel address and credentials are blanked after use.
                webTunnelAddress = "";
                webTunnelUserId = "";
                webTunnelPassword = "";
            }
		}
		
		protected internal virtual void SetupSocketAddress()
		{
			TElBaseSocketClient self = this;
			if (FDoUseInternalSocket)
			{
				string targetAddress;
				int targetPort;
				if (self.UseLocalPortForwarding)
				{
					targetAddress = "127.0.0.1";
					targetPort = self.LocalForwardingPort;
				}
				else
				{
					targetAddress = FAddress;
					targetPort = FPort;
				}
				FSocket.Address = targetAddress;
				FSocket.Port = targetPort;
			}
		}
		
		protected internal virtual void SetupSocketProxy()
		{
			TElBaseSocketClient self = this;
			if (FDoUseInternalSocket)
			{
				self.CopyProxySettings(FSocket);
			}
		}
		
		/// <summary>
		/// Copies the client's proxy settings to the knocker. With local forwarding the copy is
		/// skipped, so the knocker keeps earlier settings. Callers must make sure FPortKnock is not
		/// null.
		/// </summary>
		protected internal void SetupPortKnock()
		{
			TElBaseSocketClient self = this;
			if (!self.UseLocalPortForwarding)
			{
				FPortKnock.UseSocks = self.UseSocks;
				if (self.UseSocks)
				{
					FPortKnock.SocksAuthentication = self.SocksAuthentication;
					FPortKnock.SocksPassword = self.SocksPassword;
					FPortKnock.SocksPort = self.SocksPort;
					FPortKnock.SocksServer = self.SocksServer;
					FPortKnock.SocksUserCode = self.SocksUserCode;
					FPortKnock.SocksVersion = self.SocksVersion;
					FPortKnock.SocksUseIPv6 = SocksUseIPv6;
				}
				FPortKnock.UseWebTunneling = self.UseWebTunneling;
				if (self.UseWebTunneling)
				{
					FPortKnock.WebTunnelAddress = self.WebTunnelAddress;
					FPortKnock.WebTunnelAuthentication = self.WebTunnelAuthentication;
					FPortKnock.WebTunnelPassword = self.WebTunnelPassword;
					FPortKnock.WebTunnelPort = self.WebTunnelPort;
					FPortKnock.WebTunnelUserId = self.WebTunnelUserId;
					FPortKnock.WebTunnelRequestHeaders.Assign(self.WebTunnelRequestHeaders);
				}
			}
		}
		
		/// <summary>
		/// Order: check state and address, reset bookkeeping, take the I/O mode copy, set address
		/// and proxy, knock, connect, capture proxy results, then record the destination and tick.
		/// </summary>
		protected internal virtual void OpenSocket()
		{
			TElBaseSocketClient self = this;
			int bindResult;

			if (self.Active)
			{
				throw new EElSocketClientError(96258, "Connection already established");
			}
			// The address is required only when the internal socket is used; in handler mode Open
			// succeeds with an empty address.
			if (FUseInternalSocket && ((FAddress == null) || FAddress.Length == 0))
			{
				throw new EElSocketClientError(96260, "Address property is not set");
			}
			FLastDestAddress = "";
			FLastDestPort = 0;
			FErrorCode = 0;
			// The I/O mode is fixed here, before setup, so SetupSocketAddress and SetupSocketProxy
			// act only when the internal socket is chosen.
			FDoUseInternalSocket = FUseInternalSocket;
			SetupSocketAddress();
			SetupSocketProxy();
			if (FDoUseInternalSocket)
			{				
				try
				{
                    FSocket.SocketType = 0;
					FProxyResult = 0;
					if (FPortKnock != null)
					{
						self.SetupPortKnock();
						// Knocks on FAddress itself, even when local forwarding sends the
						// connection to 127.0.0.1.
						FPortKnock.Knock(FAddress, false);
						FKnockedToOpen = true;
					}
					if (SBDumper.__Global.Dumper() != null && !(SBDumper.__Global.Dumper().Level == TSBDumperDetailLevel.ddlNone))
					{
						SBDumper.__Global.Dumper().WriteString(TSBDumperDetailLevel.ddlDebug,  self.InternalObjectID, "Base", "SBSocketClient", "TElBaseSocketClient", "OpenSocket", "Address: " + FSocket.Address);
						SBDumper.__Global.Dumper().WriteString(TSBDumperDetailLevel.ddlDebug,  self.InternalObjectID, "Base", "SBSocketClient", "TElBaseSocketClient", "OpenSocket", "Port: " + SBStrUtils.__Global.IntToStr(FSocket.Port));
					}
					if (SBDumper.__Global.Dumper() != null && !(SBDumper.__Global.Dumper().Level == TSBDumperDetailLevel.ddlNone))
					{
						SBDumper.__Global.Dumper().WriteString(TSBDumperDetailLevel.ddlDebug,  self.InternalObjectID, "Base", "SBSocketClient", "TElBaseSocketClient", "OpenSocket", "OutgoingLocalBinding LocalIntfAddress: " + FSocket.OutgoingLocalBinding.LocalIntfAddress);
						SBDumper.__Global.Dumper().WriteString(TSBDumperDetailLevel.ddlDebug,  self.InternalObjectID, "Base", "SBSocketClient", "TElBaseSocketClient", "OpenSocket", "OutgoingLocalBinding Port: " + SBStrUtils.__Global.IntToStr(FSocket.OutgoingLocalBinding.Port));
						SBDumper.__Global.Dumper().WriteString(TSBDumperDetailLevel.ddlDebug,  self.InternalObjectID, "Base", "SBSocketClient", "TElBaseSocketClient", "OpenSocket", "OutgoingLocalBinding ReuseAddress: " + SBUtils.__Global.SBBoolToStr( FSocket.OutgoingLocalBinding.ReuseAddress));
						SBDumper.__Global.Dumper().WriteString(TSBDumperDetailLevel.ddlDebug,  self.InternalObjectID, "Base", "SBSocketClient", "TElBaseSocketClient", "OpenSocket", "OutgoingLocalBinding Port from " + SBStrUtils.__Global.IntToStr(FSocket.OutgoingLocalBinding.PortRangeFrom) + " to " + SBStrUtils.__Global.IntToStr(FSocket.OutgoingLocalBinding.PortRangeTo));
					}
					if (SBDumper.__Global.Dumper() != null && !(SBDumper.__Global.Dumper().Level == TSBDumperDetailLevel.ddlNone))
					{
						SBDumper.__Global.Dumper().WriteString(TSBDumperDetailLevel.ddlDebug,  self.InternalObjectID, "Base", "SBSocketClient", "TElBaseSocketClient", "OpenSocket", "UseIPv6: " + SBUtils.__Global.SBBoolToStr(FSocket.UseIPv6));
					}
					if (SBDumper.__Global.Dumper() != null && !(SBDumper.__Global.Dumper().Level == TSBDumperDetailLevel.ddlNone))
					{
						SBDumper.__Global.Dumper().WriteString(TSBDumperDetailLevel.ddlDebug,  self.InternalObjectID, "Base", "SBSocketClient", "TElBaseSocketClient", "OpenSocket", "Calling FSocket.Connect");
						SBDumper.__Global.Dumper().WriteString(TSBDumperDetailLevel.ddlDebug,  self.InternalObjectID, "Base", "SBSocketClient", "TElBaseSocketClient", "OpenSocket", "SocketTimeout: " + SBStrUtils.__Global.IntToStr(self.SocketTimeout));
					}
					try
					{					
						bindResult = FSocket.Connect(self.SocketTimeout);
					}
					finally
					{
						FProxyResult = FSocket.ProxyResult;
						FWebTunnelResponseHeaders.Assign(FSocket.WebTunnelResponseHeaders);
						FWebTunnelResponseBody = FSocket.WebTunnelResponseBody;
					}
					if (bindResult != 0)
					{
						throw new EElSocketClientError(bindResult, "Connection error %d", bindResult);
					}
					if (FUseInternalSocket)
					{
						FLastDestAddress = FAddress;
						FLastDestPort = FPort;
					}
					FLastOpTick = SBDateUtils.__Global.GetTickCount();
				}
				catch (EElSocketError ex)
				{
					// Socket errors from any step above are rethrown as client errors with the
					// same code.
					throw new EElSocketClientError(ex.ErrorCode, "Connection error %d", ex.ErrorCode);
				}	
			}
			// Any bytes buffered before the open are discarded.
			FDataLen = 0;
		}
		
		protected internal void HandleDNSError(object Sender, string Server, int ErrorCode, string ErrorMessage)
		{
			// (Sender) unused
			if (FOnDNSError != null)
			{
				FOnDNSError(this, Server, ErrorCode, ErrorMessage);
			}
		}
		
		protected internal virtual void HandleDNSKeyNeeded(object Sender, string Owner, ushort KeyTag, byte Algorithm, ref TElDNSPublicKeyRecord Key, ref bool ReleaseKey)
		{
			// (Sender) unused
			if (FOnDNSKeyNeeded != null)
			{
				FOnDNSKeyNeeded(this, Owner, KeyTag, Algorithm, ref Key, ref ReleaseKey);
			}
		}
		
		/// <summary>
		/// Unlike the other DNS handlers, a missing OnDNSKeyValidate handler is an error, so key
		/// validation cannot pass silently.
		/// </summary>
		protected internal virtual void HandleDNSKeyValidate(object Sender, TElDNSPublicKeyRecord Key, ref bool Valid)
		{
			// (Sender) unused
			if (FOnDNSKeyValidate != null)
			{
				FOnDNSKeyValidate(this, Key, ref Valid);
			}
			else
			{
				throw new EElSocketClientError(42832, "DNS key validation handler is not assigned. Please handle the OnDNSKeyValidate event and implement proper key validation code there.");
			}
		}
		
		protected internal virtual void HandleDNSResolve(object Sender, string HostName, TElDNSResourceRecordSet Response, int aResult, byte SecurityStatus)
		{
			// (Sender) unused
			if (FOnDNSResolve != null)
			{
				FOnDNSResolve(this, HostName, Response, aResult, SecurityStatus);
			}
		}
		
		protected internal virtual void HandleSocketStatus(object Sender, int SocketEvent, string Comment)
		{
			// (Sender) unused in HandleSocketStatus
			if (FOnSocketStatus != null)
			{
				FOnSocketStatus(this, SocketEvent, Comment);
			}
		}
		
		/// <summary>
		/// Clears the receive buffer before connecting so no data from an earlier connection is
		/// left over.
		/// </summary>
		public virtual void Open()
		{
			SBUtils.__Global.SetLength(ref FDataBuf, 0);
			FDataLen = 0;
			OpenSocket();
		}
		
		/// <summary>
		/// Buffered data answers at once. In handler mode only the buffer is checked. Otherwise
		/// Timeout 0 drains without waiting, -1 waits without limit, and any other value is a
		/// budget spent across repeated waits.
		/// </summary>
		public virtual bool CanReceive(int Timeout)
		{
			TElBaseSocketClient self = this;
			uint tc, startTC;
			bool result;
			if (!FDoUseInternalSocket)
			{
				result = DataAreInBuffers();
			}
			else
			{
				result = DataAreInBuffers();
				if (!result)
				{
					try
					{
						if (Timeout == 0)
						{
							// With Timeout 0 the loop keeps calling the hook while data is
							// readable and does not stop at the first data, draining everything
							// already pending.
							while (self.ConditionallyCheckConnected() && FSocket.CanReceive(0))
							{
								DoDataAvailable();
							}
						}
						else if (Timeout == -1)
						{
							while (self.ConditionallyCheckConnected() && FSocket.CanReceive(-1))
							{
								DoDataAvailable();
								if (DataAreInBuffers())
								{
									break;
								}
							}
						}
						else
						{
							// Example: Timeout 1000, first wait returns after 300, hook runs, tc
							// becomes about 300, so the next wait gets about 700; the loop stops
							// once tc reaches 1000.
							tc = 0;
							startTC = SBDateUtils.__Global.GetTickCount();
							while ((tc < (uint) Timeout) && self.ConditionallyCheckConnected() && FSocket.CanReceive(Timeout - (int) tc))
							{
								DoDataAvailable();
								tc = SBDateUtils.__Global.TickDiff(startTC, SBDateUtils.__Global.GetTickCount());
								if (DataAreInBuffers())
								{
									break;
								}
							}
						}
						result = DataAreInBuffers();
					}
					catch (EElSocketClientConnectionLostError)
					{
						// A connection loss is not raised while data is already buffered; the
						// method returns true so the caller can read that data first.
						if (DataAreInBuffers())
						{
							result = true;
						}
						else
						{
							throw;
						}
					}
					catch (System.Exception)
					{
						throw;
					}
				}
			}
			return result;
		}
		
		public virtual string Address
		{
			get {
				return this.FAddress;
			}
			set
			{
				TElBaseSocketClient self = this;
				self.SetAddress(value);
			}
		}
		
		public virtual int Port
		{
			get {
				return this.FPort;
			}
			set
			{
				TElBaseSocketClient self = this;
				self.SetPortValue(value);
			}
		}
		
		public virtual bool UseInternalSocket
		{
			get {
				return this.FUseInternalSocket;
			}
			set
			{
				TElBaseSocketClient self = this;
				self.SetUseInternalSocket(value);
			}
		}
		
		public bool UseLocalPortForwarding
		{
			get {
				return this.FUseLocalPortForwarding;
			}
			set
			{
				FUseLocalPortForwarding = value;
			}
		}
		
		public int LocalForwardingPort
		{
			get {
				return FLocalForwardingPort;
			}
			set
			{
				FLocalForwardingPort = value;
			}
		}
		
		public virtual TElSocket InternalSocket
		{
			get {
				return this.FSocket;
			}
		}
		
		/// <summary>
		/// Sets defaults, creates the socket and its settings wrapper, and routes the socket's DNS
		/// and status events through handlers that pass this client as sender.
		/// </summary>
		public TElBaseSocketClient(TSBComponentBase AOwner)
		{
			FUseInternalSocket = true;
			FLastDestAddress = "";
			FLastDestPort = 0;
			FUseSocks = false;
			FSocksPort = 1080;
			FSocksUserCode = "";
			FSocksPassword = "";
			FSocksVersion = 1;
			FSocksUseIPv6 = false;
			FWebTunnelPort = 3128;
			FProxyResult = 0;
			FSocket = new TElSocket();
			FAddress = "";
			FSocketTimeout = 60000;
			FSocketSettings = new TElSocketSettings(FSocket);
			FSocket.OnDNSError += HandleDNSError;
			FSocket.OnDNSKeyNeeded += HandleDNSKeyNeeded;
			FSocket.OnDNSKeyValidate += HandleDNSKeyValidate;
			FSocket.OnDNSResolve += HandleDNSResolve;
			FSocket.OnStatus += HandleSocketStatus;

			FDataLen = 0;
			FLastDestAddress = "";
			FLastDestPort = 0;
			FWebTunnelRequestHeaders = new TElStringList();
			FWebTunnelResponseHeaders = new TElStringList();
			FCheckConnectedInCanReceive = false;
		}

        public TElBaseSocketClient() : this((TSBComponentBase)null) { }
		
		/// <summary>
		/// FReportClosing is cleared first so that no close event is raised during teardown. The
		/// owned lists, socket and settings are freed, and stored credentials are blanked before
		/// base.Destroy.
		/// </summary>
		public override void Destroy()
		{
			FReportClosing = false;

			object freed = FWebTunnelRequestHeaders;
			SBUtils.__Global.FreeAndNil(ref freed);
			FWebTunnelRequestHeaders = (TElStringList)freed;
			freed = FWebTunnelResponseHeaders;
			SBUtils.__Global.FreeAndNil(ref freed);
			FWebTunnelResponseHeaders = (TElStringList)freed;
			freed = FSocket;
			SBUtils.__Global.FreeAndNil(ref freed);
			FSocket = (TElSocket)freed;
			freed = FSocketSettings;
			SBUtils.__Global.FreeAndNil(ref freed);
			FSocketSettings = (TElSocketSettings)freed;
			SBUtils.__Global.ReleaseArray(ref FDataBuf);
			FSocksPassword = "";
			FSocksServer = "";
			FSocksUserCode = "";
			FWebTunnelAddress = "";
			FWebTunnelPassword = "";
			FWebTunnelUserId = "";
			FWebTunnelResponseBody = "";
			base.Destroy();
		}
		
		/// <summary>
		/// Copies proxy, timeout, binding, DNS and buffer state. FDataBuf is cloned, while the
		/// MessageLoop delegate is shared. Address, Port, PortKnock, local forwarding and the other
		/// event handlers are not copied.
		/// </summary>
		public void Assign(TElBaseSocketClient Source)
		{
			TElBaseSocketClient self = this;
			TElBaseSocketClient src = Source;
			FSocketTimeout = src.SocketTimeout;
			FSocksAuthentication = src.SocksAuthentication;
			FSocksPassword = src.SocksPassword;
			FSocksPort = src.SocksPort;
			self.SocksServer = src.SocksServer;
			self.SocksUserCode = src.SocksUserCode;
			self.SocksVersion = src.SocksVersion;
			FSocksUseIPv6 = src.SocksUseIPv6;
			FUseSocks = src.UseSocks;
			FUseWebTunneling = src.UseWebTunneling;
			FWebTunnelAddress = src.WebTunnelAddress;
			FWebTunnelAuthentication = src.WebTunnelAuthentication;
			FWebTunnelPassword = src.WebTunnelPassword;
			FWebTunnelPort = src.WebTunnelPort;
			FWebTunnelUserId = src.WebTunnelUserId;
			FWebTunnelRequestHeaders.Assign(src.WebTunnelRequestHeaders);
			FProxyResult = src.ProxyResult;
			FMessageLoop = src.FMessageLoop;
			FUseInternalSocket = src.FUseInternalSocket;
			FDoUseInternalSocket = src.FDoUseInternalSocket;
			FLastOpTick = src.FLastOpTick;
			FDataBuf = SBBufferUtils.__Global.CloneArray(src.FDataBuf);
			FDataLen = src.FDataLen;
			FErrorCode = src.FErrorCode;
			FDataReceived = src.FDataReceived;
			// Goes through the binding's Assign, so the target socket keeps its own binding
			// object.
			self.SocketBinding.Assign(src.SocketBinding);
			FIncomingSpeedLimit = src.IncomingSpeedLimit;
			FOutgoingSpeedLimit = src.OutgoingSpeedLimit;
			FReportClosing = src.FReportClosing;
			FSocket.DNS.Assign(src.FSocket.DNS);
			src = null;
		}
		
		/// <summary>
		/// Checks the live UseInternalSocket, not the copy taken at open, and closes with force in
		/// state 4 or higher. It raises no OnCloseConnection, but does send the closing knock.
		/// </summary>
		public virtual void Interrupt()
		{
			if (FUseInternalSocket && (FSocket.State >= 4))
			{
				FSocket.Close(true);
			}
			if (FKnockedToOpen && FPortKnock != null)
			{
				FPortKnock.Knock(FAddress, true);
			}
			FKnockedToOpen = false;
		}
		
		public virtual void Close(bool Silent = false)
		{
			// Silent is passed to IntClose as the Force flag.
			IntClose(Silent);
		}
		
		public string RemoteHost
		{
			get
			{
				TElBaseSocketClient self = this;
				return self.GetRemoteHost();
			}
		}
		
		public string RemoteIP
		{
			get
			{
				TElBaseSocketClient self = this;
				return self.GetRemoteIP();
			}
		}
		
		public bool Active
		{
			get
			{
				return GetActive();
			}
		}
		
		public int WebTunnelResult
		{
			get
			{
				TElBaseSocketClient self = this;
				return self.GetWebTunnelResult();
			}
		}
		
		/// <summary>
		/// Captured in OpenSocket after Connect returns or throws, so it survives a failed connect.
		/// </summary>
		public int ProxyResult
		{
			get
			{
				return FProxyResult;
			}
		}
		
		public bool UsingIPv6
		{
			get
			{
				TElBaseSocketClient self = this;
				return self.GetUsingIPv6();
			}
		}
		
		public TElSocketSettings SocketSettings
		{
			get
			{
				return FSocketSettings;
			}
		}
		
		public TElClientSocketBinding SocketBinding
		{
			get
			{
				TElBaseSocketClient self = this;
				return self.GetSocketBinding();
			}
			set
			{
				TElBaseSocketClient self = this;
				self.SetSocketBinding(value);
			}
		}
		
		public int SocketTimeout
		{
			get {
				return this.FSocketTimeout;
			}
			set
			{
				TElBaseSocketClient self = this;
				self.SetSocketTimeout(value);
			}
		}
		
		public string LocalAddress
		{
			get
			{
				TElBaseSocketClient self = this;
				return self.GetLocalAddress();
			}
			set
			{
				TElBaseSocketClient self = this;
				self.SetLocalAddress(value);
			}
		}
		
		public int LocalPort
		{
			get
			{
				TElBaseSocketClient self = this;
				return self.GetLocalPort();
			}
			set
			{
				TElBaseSocketClient self = this;
				self.SetLocalPort(value);
			}
		}
		
		public int IncomingSpeedLimit
		{
			get {
				return this.FIncomingSpeedLimit;
			}
			set
			{
				SetIncomingSpeedLimit(value);
			}
		}
		
		public int OutgoingSpeedLimit
		{
			get {
				return this.FOutgoingSpeedLimit;
			}
			set
			{
				SetOutgoingSpeedLimit(value);
			}
		}
		
		public virtual bool UseIPv6
		{
			get
			{
				TElBaseSocketClient self = this;
				return self.GetUseIPv6();
			}
			set
			{
				TElBaseSocketClient self = this;
				self.SetUseIPv6(value);
			}
		}
		
		public int SocksAuthentication
		{
			get {
				return this.FSocksAuthentication;
			}
			set
			{
				FSocksAuthentication = value;
			}
		}
		
		public string SocksPassword
		{
			get {
				return this.FSocksPassword;
			}
			set
			{
				FSocksPassword = value;
			}
		}
		
		public int SocksPort
		{
			get {
				return this.FSocksPort;
			}
			set
			{
				FSocksPort = value;
			}
		}
		
		public string SocksServer
		{
			get {
				return this.FSocksServer;
			}
			set
			{
				FSocksServer = value;
			}
		}
		
		public string SocksUserCode
		{
			get {
				return this.FSocksUserCode;
			}
			set
			{
				FSocksUserCode = value;
			}
		}
		
		public int SocksVersion
		{
			get {
				return this.FSocksVersion;
			}
			set
			{
				FSocksVersion = value;
			}
		}
		
		public virtual bool SocksUseIPv6
		{
			get {
				return this.FSocksUseIPv6;
			}
			set
			{
				FSocksUseIPv6 = value;
			}
		}
		
		public bool UseSocks
		{
			get {
				return this.FUseSocks;
			}
			set
			{
				TElBaseSocketClient self = this;
				self.SetUseSocks(value);
			}
		}
		
		public bool UseWebTunneling
		{
			get {
				return this.FUseWebTunneling;
			}
			set
			{
				TElBaseSocketClient self = this;
				self.SetUseWebTunneling(value);
			}
		}
		
		public string WebTunnelAddress
		{
			get {
				return this.FWebTunnelAddress;
			}
			set
			{
				FWebTunnelAddress = value;
			}
		}
		
		public int WebTunnelAuthentication
		{
			get {
				return this.FWebTunnelAuthentication;
			}
			set
			{
				FWebTunnelAuthentication = value;
			}
		}
		
		public string WebTunnelPassword
		{
			get {
				return this.FWebTunnelPassword;
			}
			set
			{
				FWebTunnelPassword = value;
			}
		}
		
		public int WebTunnelPort
		{
			get {
				return this.FWebTunnelPort;
			}
			set
			{
				FWebTunnelPort = value;
			}
		}
		
		public string WebTunnelUserId
		{
			get {
				return this.FWebTunnelUserId;
			}
			set
			{
				FWebTunnelUserId = value;
			}
		}
		
		/// <summary>
		/// Only a getter is provided: change the headers in place, or use Assign, which copies
		/// them.
		/// </summary>
		public TElStringList WebTunnelRequestHeaders
		{
			get {
				return this.FWebTunnelRequestHeaders;
			}
		}
		
		/// <summary>
		/// Filled by OpenSocket from the socket after every connect attempt.
		/// </summary>
		public TElStringList WebTunnelResponseHeaders
		{
			get {
				return this.FWebTunnelResponseHeaders;
			}
		}
		
		public string WebTunnelResponseBody
		{
			get {
				return this.FWebTunnelResponseBody;
			}
		}
		
		public TElPortKnock PortKnock
		{
			get {
				return this.FPortKnock;
			}
			set
			{
				TElBaseSocketClient self = this;
				self.SetPortKnock(value);
			}
		}
		
		public TElDNSSettings DNS
		{
			get
			{
				TElBaseSocketClient self = this;
				return self.GetDNS();
			}
			set
			{
				TElBaseSocketClient self = this;
				self.SetDNS(value);
			}
		}
		
		public event TSBDNSErrorEvent OnDNSError
		{
			add
			{
				FOnDNSError += value;
			}
			remove
			{
				FOnDNSError -= value;
			}
		}
		
		public event TSBDNSKeyNeededEvent OnDNSKeyNeeded
		{
			add
			{
				FOnDNSKeyNeeded += value;
			}
			remove
			{
				FOnDNSKeyNeeded -= value;
			}
		}
		
		public event TSBDNSKeyValidateEvent OnDNSKeyValidate
		{
			add
			{
				FOnDNSKeyValidate += value;
			}
			remove
			{
				FOnDNSKeyValidate -= value;
			}
		}
		
		public event TSBDNSResolveEvent OnDNSResolve
		{
			add
			{
				FOnDNSResolve += value;
			}
			remove
			{
				FOnDNSResolve -= value;
			}
		}
		
		public event TSBErrorEvent OnError
		{
			add
			{
				FOnError += value;
			}
			remove
			{
				FOnError -= value;
			}
		}
		
		public event TSBCloseConnectionEvent OnCloseConnection
		{
			add
			{
				FOnCloseConnection += value;
			}
			remove
			{
				FOnCloseConnection -= value;
			}
		}
		
		/// <summary>
		/// Used only when the connection was opened in handler mode; DoReceive reports zero bytes
		/// if no handler is set.
		/// </summary>
		public event TSBReceiveEvent OnReceive
		{
			add
			{
				FOnReceive += value;
			}
			remove
			{
				FOnReceive -= value;
			}
		}
		
		public event TSBSendEvent OnSend
		{
			add
			{
				FOnSend += value;
			}
			remove
			{
				FOnSend -= value;
			}
		}
		
		public event TSBSocketStatusEvent OnSocketStatus
		{
			add
			{
				FOnSocketStatus += value;
			}
			remove
			{
				FOnSocketStatus -= value;
			}
		}
		
		/// <summary>
		/// Called from DoMessageLoop after the timeout check. With several subscribers the
		/// multicast delegate returns the last one's result, and false is passed back to the
		/// caller.
		/// </summary>
		public event TElMessageLoopEvent MessageLoop
		{
			add
			{
				FMessageLoop += value;
			}
			remove
			{
				FMessageLoop -= value;
			}
		}
	}
}
