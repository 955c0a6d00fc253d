/*
 * Relays bytes in both directions between a TCP socket and an SSH tunnel channel, on its own
 * thread. Channel data arrives through OnConnectionData and is queued in a socket-bound buffer
 * guarded by a pooled shared resource. Execute reads the socket into a channel-bound buffer and,
 * in a polling loop, drains each buffer to the opposite side. The socket and the channel each
 * carry a state (establishing, active, closing, closed); once one side closes and the other side's
 * pending data is flushed, the loop closes that other side, and it ends when both are closed or
 * the thread is terminated. Before the loop, Execute may open its own outbound socket or run SOCKS
 * negotiation for dynamic forwarding. An intercept found on the owner's owner, when set, receives
 * raw data and open and close notifications in place of the buffers.
 */
using System;
using System.Net.Sockets;
using System.Threading;
using SBUtils;
using SBBufferUtils;
using SBSharedResource;
using SBDateUtils;
using SBSocket;
using SBSSHCommon;
using SBBaseClasses;
using SBThreading;
using SBDumper;
using SBDNSSECTypes;
using SBDNSSECUtils;

namespace SBSSHForwarding
{
	public class TElSSHForwardedConnection : TElThread, System.IDisposable, IElDisposalTarget
	{
		/// <summary>
		/// Factory the threading framework uses to create this type; Instance is a single shared
		/// object built by the static constructor.
		/// </summary>
		public class MetaClass : SBThreading.TElThread.MetaClass
		{
			public static readonly TElSSHForwardedConnection.MetaClass Instance;
			
			protected internal MetaClass()
			{
			}
			
			static MetaClass()
			{
				Instance = new TElSSHForwardedConnection.MetaClass();
			}
			
			public override System.Type ActualType()
			{
				return typeof(TElSSHForwardedConnection);
			}
			
			public object CreateWithOwner(TElSSHForwardingSession Owner)
			{
				return new TElSSHForwardedConnection(Owner);
			}
			
			public override object @new(bool CreateSuspended)
			{
				// Builds an ownerless connection through the bool constructor, which does not
				// forward CreateSuspended.
				return new TElSSHForwardedConnection(CreateSuspended);
			}
		}
		
		/// <summary>
		/// Local TCP side: either supplied through the Socket property or created by Execute when
		/// EstablishSocketConnection is set.
		/// </summary>
		internal TElSocket FSocket;
		
		/// <summary>
		/// SSH channel side; SetConnection hooks its OnData event, and ConnClosed and the end of
		/// Execute unhook it.
		/// </summary>
		internal TElSSHTunnelConnection FConnection;
		
		/// <summary>
		/// Owning session; FOwner.FOwner supplies socket, proxy and DNS settings, the intercept and
		/// the priority.
		/// </summary>
		internal TElSSHForwardingSession FOwner;
		
		internal TElSSHForwardingTunnel FTunnel;
		
		/// <summary>
		/// Read/write lock taken from a pool, guarding FSocketBuffer between the channel data
		/// callback and Execute; returned to the pool in Destroy.
		/// </summary>
		internal SBSharedResource.TElSharedResource FSharedResource;
		
		/// <summary>
		/// Data read from the socket waiting to go to the channel; only the first FChannelBufferLen
		/// bytes are valid, and the array never shrinks.
		/// </summary>
		internal byte[] FChannelBuffer;
		
		internal int FChannelBufferLen;
		
		/// <summary>
		/// Data from the channel waiting to be written to the socket; its Length is exactly the
		/// number of pending bytes.
		/// </summary>
		internal byte[] FSocketBuffer;
		
		/// <summary>
		/// Lets Execute check for pending socket-bound data without taking the shared resource.
		/// </summary>
		internal bool FSocketBufferEmpty;
		
		internal long FReceivedFromSocket;
		
		internal long FSentToSocket;
		
		internal long FReceivedFromChannel;
		
		internal long FSentToChannel;
		
		internal TSBSSHForwardingSocketState FSocketState;
		
		internal TSBSSHForwardingChannelState FChannelState;
		
		internal object FData;
		
		/// <summary>
		/// Guards the termination flags, FConnection assignment and OnConnectionData.
		/// </summary>
		internal SBThreading.TElCriticalSection FCS;
		
		internal bool FEstablishSocketConnection;
		
		internal string FHost;
		
		internal int FPort;
		
		internal bool FUseOwnerProxySettings;
		
		internal string FForwardedHost;
		
		internal int FForwardedPort;
		
		internal bool FDestUsingIPv6;
		
		internal bool FForwardedUsingIPv6;
		
		internal string FDestHost;
		
		internal int FDestPort;
		
		internal int FBoundPort;
		
		internal bool FAutoAdjustPriority;
		
		internal int FKeepAlivePeriod;
		
		/// <summary>
		/// Set together with FTerminating by StartTermination; Execute treats FTerminating with
		/// FFlushCachedData false as leave to close the socket while data is still queued.
		/// </summary>
		internal bool FFlushCachedData;
		
		internal bool FTerminating;
		
		internal bool FUseDynamicForwarding;
		
		internal bool FResolveDynamicForwardingAddresses;
		
		/// <summary>
		/// Tunnel opened by ConnectLocalTunnel toward the destination that SocksConnect records in
		/// FDynDestHost and FDynDestPort.
		/// </summary>
		internal TElLocalPortForwardSSHTunnel FDynForwardingTunnel;
		
		internal string FDynDestHost;
		
		internal int FDynDestPort;
		
		/// <summary>
		/// Both scratch-buffer sizes default to 512 KiB and are read once when Execute starts.
		/// </summary>
		internal int FSocketReadBufSize;
		
		internal int FSocketWriteBufSize;
		
		/// <summary>
		/// Upper bound on FChannelBufferLen; while it is reached, Execute stops reading the socket,
		/// so the channel side throttles the socket side.
		/// </summary>
		internal int FMaxCacheSize;
		
		/// <summary>
		/// Copied from the channel by ConnClosed so they remain readable after the channel is
		/// released.
		/// </summary>
		internal int FExitStatus;
		
		internal string FExitSignal;
		
		internal string FExitMessage;
		
		internal TElDisposalHelper FDisposalHelper;
		
		/// <summary>
		/// Only records the request under FCS and does not stop the thread. When FlushCachedData is
		/// false and the channel is closed or closing, the next pass of Execute closes the socket
		/// even if FSocketBuffer still holds data.
		/// </summary>
		internal void StartTermination(bool FlushCachedData)
		{
			this.FCS.Acquire();
			try
			{
				this.FFlushCachedData = FlushCachedData;
				this.FTerminating = true;
			}
			finally
			{
				this.FCS.Release();
			}
		}
		
		public TElSSHForwardedConnection(TElSSHForwardingSession Owner) : base(true)
		{
			this.FDisposalHelper = new TElDisposalHelper();
			this.FOwner = Owner;
			this.FSharedResource = SBSharedResource.__Global.SharedResourcePool().Acquire();
			this.FChannelBuffer = new byte[0];
			this.FChannelBufferLen = 0;
			this.FSocketBuffer = new byte[0];
			this.FSocketBufferEmpty = true;
			this.FReceivedFromSocket = 0;
			this.FReceivedFromChannel = 0;
			this.FSentToSocket = 0;
			this.FSentToChannel = 0;
			this.FSocketState = TSBSSHForwardingSocketState.fssEstablishing;
			this.FChannelState = TSBSSHForwardingChannelState.fcsEstablishing;
			this.FCS = new SBThreading.TElCriticalSection();
			this.FEstablishSocketConnection = false;
			this.FHost = "";
			this.FPort = 0;
			this.FUseOwnerProxySettings = false;
			this.FAutoAdjustPriority = true;
			this.FKeepAlivePeriod = 0;
			this.FFlushCachedData = true;
			this.FTerminating = false;
			this.FUseDynamicForwarding = false;
			this.FDynForwardingTunnel = null;
			this.FSocketReadBufSize = 524288;
			this.FSocketWriteBufSize = 524288;
			this.FMaxCacheSize = 1048576;
			this.FExitStatus = 0;
			this.FExitSignal = "";
			this.FExitMessage = "";
		}
		
		/// <summary>
		/// Chains with a null owner, so GetIntercept returns null for such an instance.
		/// </summary>
		public TElSSHForwardedConnection(bool CreateSuspended) : this((TElSSHForwardingSession)(null))
		{
		}
		
		/// <summary>
		/// Frees the socket only if it is still alive, then the critical section, then returns the
		/// shared resource to its pool. The FreeAndNil round trip goes through an object variable
		/// because the ref parameter is typed object.
		/// </summary>
		public virtual void Destroy()
		{
			object tmpObj;
			if (SBUtils.__Global.IsAlive(FSocket))
			{
				tmpObj = this.FSocket;
				SBUtils.__Global.FreeAndNil(ref tmpObj);
				this.FSocket = (TElSocket)tmpObj;
			}
			tmpObj = this.FCS;
			SBUtils.__Global.FreeAndNil(ref tmpObj);
			this.FCS = (SBThreading.TElCriticalSection)tmpObj;
			SBSharedResource.__Global.SharedResourcePool().ReleaseAndNil(ref this.FSharedResource);
		}
		
		/// <summary>
		/// Hands disposal to the helper with this object as the target.
		/// </summary>
		public void Dispose()
		{
			this.FDisposalHelper.DisposeOfMe((IElDisposalTarget)(this), true);
		}
		
		/// <summary>
		/// Requests thread termination; after its loop, Execute closes whatever socket or channel
		/// is still active.
		/// </summary>
		public void Close()
		{
			this.Terminate();
		}
		
		public bool AutoAdjustPriority
		{
			get
			{
				return FAutoAdjustPriority;
			}
			set
			{
				this.FAutoAdjustPriority = value;
			}
		}
		
		public TElSocket Socket
		{
			get
			{
				return FSocket;
			}
			set
			{
				this.SetSocket(value);
			}
		}
		
		/// <summary>
		/// Under the shared resource, takes up to MaxSize bytes from the front of FSocketBuffer,
		/// shifts the rest down and shrinks the array. Example: 10 pending bytes with MaxSize 4
		/// copy 4 bytes, move the remaining 6 to index 0, leave Length 6, and the empty flag stays
		/// false.
		/// </summary>
		internal int ReadFromSocketBuffer(byte[] Buffer, int StartIndex, int MaxSize)
		{
			int Result = 0;
			FSharedResource.WaitToRead();
			try
			{
				Result = (int) (SBUtils.__Global.Min(MaxSize, FSocketBuffer == null ? 0 : FSocketBuffer.Length));
				SBBufferUtils.__Global.SBMove(FSocketBuffer, 0, Buffer, StartIndex, Result);
				SBBufferUtils.__Global.SBMove(FSocketBuffer, Result, FSocketBuffer, 0, FSocketBuffer == null ? 0 : FSocketBuffer.Length - Result);
				SBUtils.__Global.SetLength(ref FSocketBuffer, FSocketBuffer == null ? 0 : FSocketBuffer.Length - Result);
				this.FSocketBufferEmpty = (FSocketBuffer == null ? 0 : FSocketBuffer.Length) == 0;
			}
			finally
			{
				FSharedResource.Done();
			}
			return Result;
		}
		
		/// <summary>
		/// Takes up to MaxSize bytes from the front of FChannelBuffer and shifts the remainder
		/// down; only the length counter drops, the capacity is kept. Example: length 10 with
		/// MaxSize 4 returns 4 and leaves length 6. It takes no lock, and in this class it and
		/// WriteToChannelBuffer are called only from Execute.
		/// </summary>
		internal int ReadFromChannelBuffer(byte[] Buffer, int StartIndex, int MaxSize)
		{
			int Result = 0;
			try
			{
				Result = (int) (SBUtils.__Global.Min(MaxSize, FChannelBufferLen));
				SBBufferUtils.__Global.SBMove(FChannelBuffer, 0, Buffer, StartIndex, Result);
				SBBufferUtils.__Global.SBMove(FChannelBuffer, Result, FChannelBuffer, 0, FChannelBuffer == null ? 0 : FChannelBuffer.Length - Result);
				this.FChannelBufferLen = this.FChannelBufferLen - Result;
			}
			finally
			{
			}
			return Result;
		}
		
		/// <summary>
		/// Appends under the write lock, growing the array to exactly the new total.
		/// </summary>
		internal void WriteToSocketBuffer(byte[] Buffer, int StartIndex, int Size)
		{
			FSharedResource.WaitToWrite();
			try
			{
				int BusySize = 0;
				BusySize = (FSocketBuffer == null ? 0 : FSocketBuffer.Length);
				SBUtils.__Global.SetLength(ref FSocketBuffer, BusySize + Size);
				SBBufferUtils.__Global.SBMove(Buffer, StartIndex, FSocketBuffer, BusySize, Size);
				this.FSocketBufferEmpty = false;
			}
			finally
			{
				FSharedResource.Done();
			}
		}
		
		/// <summary>
		/// Grows the array only when the appended data would pass its capacity. Example: length 6
		/// and capacity 10, appending 3 needs no growth, while appending 8 resizes to 14.
		/// </summary>
		internal void WriteToChannelBuffer(byte[] Buffer, int StartIndex, int Size)
		{
			try
			{
				int BusySize = FChannelBufferLen;
				if (BusySize + Size > (FChannelBuffer == null ? 0 : FChannelBuffer.Length))
				{
					SBUtils.__Global.SetLength(ref FChannelBuffer, BusySize + Size);
				}
				SBBufferUtils.__Global.SBMove(Buffer, StartIndex, FChannelBuffer, BusySize, Size);
				FChannelBufferLen += Size;
			}
			finally
			{
			}
		}
		
		/// <summary>
		/// OnData handler for the channel, run under FCS. Without an intercept the bytes are queued
		/// for the socket; with one, the intercept receives them and ReadBytes stays 0, so
		/// FReceivedFromChannel counts only queued bytes.
		/// </summary>
		internal void OnConnectionData(System.Object Sender, byte[] Buffer)
		{
			TElSSHForwardingIntercept Intercept = null;
			int ReadBytes = 0;
			FCS.Acquire();
			try
			{
				Intercept = this.GetIntercept();
				if (Intercept == null)
				{
					ReadBytes = (Buffer == null ? 0 : Buffer.Length);
					WriteToSocketBuffer(Buffer, 0, ReadBytes);
				}
				else
				{
					Intercept.ChannelRead(this, Buffer);
				}
				FReceivedFromChannel = FReceivedFromChannel + ReadBytes;
			}
			finally
			{
				FCS.Release();
			}
		}
		
		/// <summary>
		/// Returns at once when no DNS error handler is assigned. The GUI lock is held across both
		/// storing the code in the owner's shared FLastInt and running the synchronized call, so no
		/// other connection can overwrite the value in between.
		/// </summary>
		internal void OnDNSError(int ErrorCode)
		{
			if (FOwner.FOwner.FOnDNSError == null)
			{
				return ;
			}
			FOwner.FGuiCS.Acquire();
			try
			{
				FOwner.FLastInt = ErrorCode;
				FOwner.DoSynchronize(new SBThreading.TThreadMethod(FOwner.DoDNSError));
			}
			finally
			{
				FOwner.FGuiCS.Release();
			}
		}
		
		/// <summary>
		/// Same marshalling as OnDNSKeyNeeded's siblings, but two-way: Key and ReleaseKey are read
		/// back from the owner's fields after the synchronized call, so the handler's choices reach
		/// the socket.
		/// </summary>
		internal void OnDNSKeyNeeded(object Sender, string Owner, ushort KeyTag, byte Algorithm, 
			ref TElDNSPublicKeyRecord Key, ref bool ReleaseKey)
		{
			if (!FOwner.FOwner.OnDNSKeyNeededAssigned())
			{
				return ;
			}
            FOwner.FGuiCS.Acquire();
            try
			{
				FOwner.FLastStr1 = Owner;
				FOwner.FLastInt = KeyTag;
				FOwner.FLastInt2 = Algorithm;
				FOwner.FLastObj = Key;
				FOwner.FLastBool = ReleaseKey;
				FOwner.DoSynchronize(new SBThreading.TThreadMethod(FOwner.DoDNSKeyNeeded));
				Key = FOwner.FLastObj as TElDNSPublicKeyRecord;
				ReleaseKey = FOwner.FLastBool;
			}
			finally
			{
				FOwner.FGuiCS.Release();
			}
		}
		
		/// <summary>
		/// Round-trips Valid through FLastBool so the synchronized handler can change the verdict.
		/// </summary>
		internal void OnDNSKeyValidate(object Sender, TElDNSPublicKeyRecord Key, ref bool Valid)
		{
			if (!FOwner.FOwner.OnDNSKeyValidateAssigned())
			{
				return ;
			}
			FOwner.FGuiCS.Acquire();
			try
			{
				FOwner.FLastObj = Key;
				FOwner.FLastBool = Valid;
				FOwner.DoSynchronize(new SBThreading.TThreadMethod(FOwner.DoDNSKeyValidate));
				Valid = FOwner.FLastBool;
			}
			finally
			{
				FOwner.FGuiCS.Release();
			}
		}
		
		/// <summary>
		/// One-way report: stores the resolve details and runs the handler, and nothing is read
		/// back.
		/// </summary>
		internal void OnDNSResolve(object Sender, string HostName, TElDNSResourceRecordSet Response, int ResolveResult, byte SecurityStatus)
		{
			if (!FOwner.FOwner.OnDNSResolveAssigned())
			{
				return ;
			}
			FOwner.FGuiCS.Acquire();
			try
			{
				FOwner.FLastStr1 = HostName;
				FOwner.FLastObj = Response;
				FOwner.FLastInt = ResolveResult;
				FOwner.FLastInt2 = (int)SecurityStatus;
				FOwner.DoSynchronize(new SBThreading.TThreadMethod(FOwner.DoDNSResolve));
			}
			finally
			{
				FOwner.FGuiCS.Release();
			}
		}
		
		/// <summary>
		/// Configures FSocket from the settings holder, connects within SocketTimeout, and marks
		/// the socket active only when Connect returns 0. On success it records whether IPv6 was
		/// used, copies that to the tunnel, and tells the intercept the socket opened.
		/// </summary>
		internal void ConnectViaSocket()
		{
			this.FSocket.Address = FHost;
			this.FSocket.Port = FPort;
			this.FSocket.ApplySettings(FOwner.FOwner.SocketSettings);
			this.FSocket.UseIPv6 = FOwner.FOwner.DestUseIPv6;
			if (FOwner.FOwner.FDestUseDNS)
			{
				this.FSocket.DNS.Assign(FOwner.FOwner.DNS);
				this.FSocket.DNS.Enabled = true;
			}
			// Proxy and web-tunnel settings are copied only when this connection was told to use
			// the owner's proxy settings.
			if (FUseOwnerProxySettings)
			{
				this.FSocket.UseSocks = FOwner.FOwner.UseSocks;
				this.FSocket.SocksAuthentication = FOwner.FOwner.SocksAuthentication;
				this.FSocket.SocksPassword = FOwner.FOwner.SocksPassword;
				this.FSocket.SocksUserCode = FOwner.FOwner.SocksUserCode;
				this.FSocket.SocksPort = FOwner.FOwner.SocksPort;
				this.FSocket.SocksServer = FOwner.FOwner.SocksServer;
				this.FSocket.SocksPort = FOwner.FOwner.SocksPort;
				this.FSocket.SocksVersion = FOwner.FOwner.SocksVersion;
				this.FSocket.SocksUseIPv6 = FOwner.FOwner.SocksUseIPv6;
				this.FSocket.UseWebTunneling = FOwner.FOwner.UseWebTunneling;
				this.FSocket.WebTunnelAddress = FOwner.FOwner.WebTunnelAddress;
				this.FSocket.WebTunnelPort = FOwner.FOwner.WebTunnelPort;
				this.FSocket.WebTunnelAuthentication = FOwner.FOwner.WebTunnelAuthentication;
				this.FSocket.WebTunnelUserId = FOwner.FOwner.WebTunnelUserId;
				this.FSocket.WebTunnelPassword = FOwner.FOwner.WebTunnelPassword;
				this.FSocket.WebTunnelRequestHeaders.Assign(FOwner.FOwner.WebTunnelRequestHeaders);
			}
			int ErrCode = this.FSocket.Connect(FOwner.FOwner.SocketTimeout);
			if (ErrCode != 0)
			{
				// Any nonzero connect code becomes an exception, which Execute turns into closed
				// socket and channel states.
				throw new EElSSHForwardingError(string.Format("SSH connection error ({0})", new object[]{ErrCode}));
			}
			this.FSocketState = TSBSSHForwardingSocketState.fssActive;
			this.FDestUsingIPv6 = this.FSocket.UsingIPv6;
			if (FTunnel != null)
			{
				this.FTunnel.FUsingIPv6 = FDestUsingIPv6;
			}
			TElSSHForwardingIntercept Intercept = this.GetIntercept();
			if (Intercept != null)
			{
				Intercept.SocketOpen(this);
			}
		}
		
		/// <summary>
		/// Runs the server side of a SOCKS handshake on the accepted socket. The three callbacks
		/// are routed to the local forwarding session, and SocksConnect records the requested
		/// destination.
		/// </summary>
		internal void PerformSocksNegotiation()
		{
			FSocket.SocksAccept(FOwner.FOwner.SocketTimeout, new TSBSocksAuthMethodChooseEvent(this.SocksAuthMethodChoose), new TSBSocksAuthPasswordEvent(this.SocksAuthPassword), new TSBSocksConnectEvent(this.SocksConnect), true, FResolveDynamicForwardingAddresses);
		}
		
		/// <summary>
		/// Acts only for a local port forwarding session whose owner is a local port forwarding
		/// object and when a dynamic tunnel exists. It points the tunnel at the SOCKS destination
		/// and opens it under the session lock; when ReportRealClientLocationToServer is set, it
		/// also passes the socket's remote IP and port.
		/// </summary>
		internal void ConnectLocalTunnel()
		{
			if (( !(FOwner is TElSSHLocalPortForwardingSession) || !(FOwner.FOwner is TElSSHLocalPortForwarding) ) || FDynForwardingTunnel == null)
			{
				return ;
			}
			FOwner.FCS.Acquire();
			try
			{
				FDynForwardingTunnel.ToHost = FDynDestHost;
				FDynForwardingTunnel.ToPort = FDynDestPort;
                if (((TElSSHLocalPortForwarding)(FOwner.FOwner)).ReportRealClientLocationToServer)
                {
                    string RemoteHost = this.FSocket.RemoteIPAddress;
                    int RemotePort = this.FSocket.Port;
                    FDynForwardingTunnel.Open(this, RemoteHost, RemotePort);
                }
                else
                {
                    FDynForwardingTunnel.Open(this);
                }
			}
			finally
			{
				FOwner.FCS.Release();
			}
		}
		
		/// <summary>
		/// Null when either owner link is missing, so every caller checks for null before
		/// notifying.
		/// </summary>
		protected internal TElSSHForwardingIntercept GetIntercept()
		{
			return ((FOwner == null) || (FOwner.FOwner == null)) ? null : (TElSSHForwardingIntercept) ( FOwner.FOwner.FIntercept );
		}
		
		/// <summary>
		/// Called when the channel goes away. Under FCS it marks the channel closed, unhooks the
		/// data handler, saves the exit status, signal and message, and drops FConnection so the
		/// send paths in Execute see no channel. It then tells the intercept.
		/// </summary>
		protected internal void ConnClosed()
		{
			this.FCS.Acquire();
			try
			{
				this.FChannelState = TSBSSHForwardingChannelState.fcsClosed;
				if (FConnection != null)
				{
					FConnection.OnData -= new TSSHDataEvent(OnConnectionData);
					FExitStatus = FConnection.ExitStatus;
					FExitSignal = FConnection.ExitSignal;
					FExitMessage = FConnection.ExitMessage;
				}
				FConnection = null;
				TElSSHForwardingIntercept Intercept = GetIntercept();
				if (Intercept != null)
					Intercept.ChannelClose(this);
			}
			finally
			{
				this.FCS.Release();
			}
		}

		protected internal override void Execute()
		{
			TElSSHForwardingIntercept Intercept = null;
			byte[] SocketBufRd = null;
			byte[] SocketBufWr = null;
			int SleepTime = 0;
			int ReceiveTimeout = 0;
			int SleepInterval = 0;
			int SocketReadSize = 0;
			int SentBytes = 0;
			int BytesLeft = 0;
			int SendIndex = 0;
			int SocketBufIndex = 0; 
			int SocketBufBound = 0;
			bool ActiveStep = false;
			int NoSleepingActivity = 0;
			// Idle backoff table, scanned from the largest entry down: the first tick value
			// exceeded by the time since the last activity selects the sleep. Example: 2000 ms
			// idle misses 6400 and 3200 but exceeds 1600, so the thread sleeps 200 ms; under 800
			// ms idle it does not sleep.
			uint[] TickValues = new uint[]{(uint)(800), (uint)(1600), (uint)(3200), (uint)(6400)};
			int[] SleepValues = new int[]{10, 200, 400, 500};
			//	initializing...
			if (
				EstablishSocketConnection && 
				(
					(FHost == null ? 0 : FHost.Length) > 0
				)
			)
			{
				// Outbound socket mode: the DNS events are hooked before ConnectViaSocket so that
				// DNSSEC callbacks during resolution reach the owner.
				FSocket = new TElSocket();
				try
				{
					this.FSocket.SocketType = TSBSocketType.stTCP;
					this.FSocket.OnDNSKeyNeeded += new TSBDNSKeyNeededEvent(OnDNSKeyNeeded);
					this.FSocket.OnDNSKeyValidate += new TSBDNSKeyValidateEvent(OnDNSKeyValidate);
					this.FSocket.OnDNSResolve += new TSBDNSResolveEvent(OnDNSResolve);
					ConnectViaSocket();
				}
				catch (EElDNSSECError E)
				{
					if (
						!(
							(
								SBDumper.__Global.Dumper() == null
							) || 
							(
								SBDumper.__Global.Dumper().Level == TSBDumperDetailLevel.ddlNone
							)
						)
					)
					{
						SBDumper.__Global.Dumper().WriteException(TSBDumperDetailLevel.ddlDebug, "", "SSHClient", "SBSSHForwarding", "TElSSHForwardedConnection", "Execute", E);
					}
					// A DNSSEC failure is reported to the owner, and both states are set to closed
					// so the main loop never runs.
					OnDNSError(E.ErrorCode);
					this.FSocketState = TSBSSHForwardingSocketState.fssClosed;
					this.FChannelState = TSBSSHForwardingChannelState.fcsClosed;
				}
				catch (Exception E)
				{
					// The default handler decides whether to rethrow; otherwise the failure only
					// closes both sides.
					if (SBBaseClasses.__Global.DefaultExceptionHandler(E, ""))
						throw;
					this.FSocketState = TSBSSHForwardingSocketState.fssClosed;
					this.FChannelState = TSBSSHForwardingChannelState.fcsClosed;
				}
			}
			if (FUseDynamicForwarding)
			{
				try
				{
					// SOCKS negotiation must come first because it fills in the destination that
					// ConnectLocalTunnel uses.
					PerformSocksNegotiation();
					ConnectLocalTunnel();
				}
				catch (Exception E)
				{
					if (SBBaseClasses.__Global.DefaultExceptionHandler(E, ""))
						throw;
					this.FSocketState = TSBSSHForwardingSocketState.fssClosed;
					this.FChannelState = TSBSSHForwardingChannelState.fcsClosed;
				}
			}
			// SleepTime is the pause length and SleepInterval is how many loop passes run between
			// pauses. Priorities other than low and normal pause for 0 ms on every pass.
			// ReceiveTimeout is 0 in every case, so CanReceive only polls.
			switch (FOwner.FOwner.FPriority)
			{
				case TSBSSHForwardingPriority.sfpLow :
				{
					SleepTime = 10;
					ReceiveTimeout = 0;
					SleepInterval = 1000;
					break;
				}
				case TSBSSHForwardingPriority.sfpNormal :
				{
					SleepTime = 10;
					ReceiveTimeout = 0;
					SleepInterval = 2000;
					break;
				}
				default :
				{
					SleepTime = 0;
					ReceiveTimeout = 0;
					SleepInterval = 0;
					break;
				}
			}
			// SocketBufRd is reused for socket reads and for channel sends; SocketBufWr holds the
			// chunk currently being written to the socket.
			SBUtils.__Global.SetLength(ref SocketBufRd, FSocketReadBufSize);
			SBUtils.__Global.SetLength(ref SocketBufWr, FSocketWriteBufSize);
			SocketBufIndex = 0;
			SocketBufBound = 0;
			NoSleepingActivity = 0;
			// PrevTick marks the last activity for backoff, and LastKeepAlive marks the last
			// activity or keepalive.
			uint PrevTick = SBDateUtils.__Global.GetTickCount();
			uint LastKeepAlive = PrevTick;
			//	main loop
			while (!this.Terminated && ( !(this.FSocketState == TSBSSHForwardingSocketState.fssClosed && this.FChannelState == TSBSSHForwardingChannelState.fcsClosed) ))
			{
				ActiveStep = false;
				//	session's socket messages
				if (this.FSocketState == TSBSSHForwardingSocketState.fssActive && this.FSocket.State == TSBSocketState.ssConnected)
				{
					//	reading from socket
					try
					{
						// Reads only while the channel-bound buffer is under FMaxCacheSize.
						if ((FChannelBufferLen < FMaxCacheSize) && FSocket.CanReceive(ReceiveTimeout))
						{
							FSocket.Receive(ref SocketBufRd, SocketBufRd == null ? 0 : SocketBufRd.Length, 100, ref SocketReadSize);
							// Zero bytes after CanReceive reported readiness are taken as the peer
							// closing the socket.
							if (SocketReadSize > 0)
							{
								Intercept = this.GetIntercept();
								if (Intercept == null)
								{
									WriteToChannelBuffer(SocketBufRd, 0, SocketReadSize);
								}
								else
								{
									// The intercept receives a copy because SocketBufRd is
									// overwritten on the next read.
									Intercept.SocketRead(this, SBBufferUtils.__Global.CloneArray(SocketBufRd, 0, SocketReadSize)
									);
								}
							}
							else
							{
								this.FSocketState = TSBSSHForwardingSocketState.fssClosed;
								this.FSocket.Close(true);
								Intercept = this.GetIntercept();
								if (Intercept != null)
								{
									Intercept.SocketClose(this);
								}
							}
							FReceivedFromSocket = FReceivedFromSocket + SocketReadSize;
							ActiveStep = true;
						}
						//	writing to socket
						if (SocketBufBound > SocketBufIndex || !this.FSocketBufferEmpty)
						{
							// SocketBufIndex..SocketBufBound is the part of the current chunk not
							// yet sent; a new chunk is pulled from FSocketBuffer only after the
							// previous one is fully sent. The outer loop repeats only while chunks
							// keep coming and no channel-bound data is waiting, so the two
							// directions take turns.
							do
							{
								if (SocketBufIndex >= SocketBufBound)
								{
									SocketReadSize = ReadFromSocketBuffer(SocketBufWr, 0, SocketBufWr == null ? 0 : SocketBufWr.Length);
									SocketBufIndex = 0;
									SocketBufBound = SocketReadSize;
								}
								if (SocketBufIndex < SocketBufBound)
								{
									BytesLeft = SocketBufBound - SocketBufIndex;
									SendIndex = SocketBufIndex;
									SocketReadSize = BytesLeft;
									// Counts 100 ms waits for the socket to become writable; after
									// more than 10 it sets SocketReadSize to 0 to leave the do
									// loop, and the unsent range stays in
									// SocketBufIndex..SocketBufBound for the next pass.
									int WriteErrCounter = 0; 
									while (BytesLeft > 0)
									{
										if (FSocket.CanSend(100))
										{
											FSocket.Send(SocketBufWr, SendIndex, BytesLeft, 100, ref SentBytes);
											if (SentBytes > 0)
											{
												SendIndex = SendIndex + SentBytes;
												BytesLeft = BytesLeft - SentBytes;
												FSentToSocket = FSentToSocket + SentBytes;
												SocketBufIndex = SocketBufIndex + SentBytes;
											}
											else
											{
												// A send that reports 0 bytes is treated as the
												// socket having closed.
												this.FSocketState = TSBSSHForwardingSocketState.fssClosed;
												this.FSocket.Close(true);
												Intercept = this.GetIntercept();
												if (Intercept != null)
												{
													Intercept.SocketClose(this);
												}
												break;
											}
										}
										else
										{
											Thread.Sleep(100);
											WriteErrCounter ++;
										}
										if (WriteErrCounter > 10)
										{
											SocketReadSize = 0;
											break;
										}
									}
									ActiveStep = true;
								}
								if ((FSocketState != TSBSSHForwardingSocketState.fssActive) || FSocket.State != TSBSocketState.ssConnected)
									break;
							}
							while (SocketReadSize != 0 && FChannelBufferLen <= 0);
						}
					}
					catch (System.Exception E)
					{
					    	// Socket errors close only the socket side; the channel is closed
					    	// later by the shutdown rules below once its buffer is empty.
					    	if (SBBaseClasses.__Global.DefaultExceptionHandler(E, ""))
					    		throw;
						this.FSocketState = TSBSSHForwardingSocketState.fssClosed;
						ActiveStep = true;
						Intercept = this.GetIntercept();
						if (Intercept != null)
						{
							Intercept.SocketClose(this);
						}
					}
				}
				//	messages from the associated channel
				if (this.FChannelState == TSBSSHForwardingChannelState.fcsActive && FChannelBufferLen > 0)
				{
					//	writing to channel
					bool CanSend;
					// CanSend is checked under the session lock because ConnClosed can clear
					// FConnection from another thread.
					FOwner.FCS.Acquire();
					try
					{
						CanSend = FConnection != null && FConnection.CanSend();
					}
					finally
					{
						FOwner.FCS.Release();
					}
					if (CanSend)
					{
						// Drains the whole channel-bound buffer in chunks of up to SocketBufRd's
						// length.
						do 
						{
							//	reading from the channel
							SocketReadSize = ReadFromChannelBuffer(SocketBufRd, 0, SocketBufRd == null ? 0 : SocketBufRd.Length);
							if (SocketReadSize > 0)
							{
								bool Sent = false;
								// Retries a chunk until it is sent, the thread is terminated, or
								// the channel stops being active; with SleepTime 0 the retry does
								// not pause.
								while (!Sent && !Terminated && FChannelState == TSBSSHForwardingChannelState.fcsActive)
								{
									FOwner.FCS.Acquire();
									try
									{
										if ((FConnection != null) && (FChannelState == TSBSSHForwardingChannelState.fcsActive))
										{
											FConnection.SendData(SocketBufRd, 0, SocketReadSize);
											Sent = true;
										}
									}
									finally
									{
										FOwner.FCS.Release();
									}
									if (!Sent)
									{
										Thread.Sleep(SleepTime);
									}
								}
								// Only chunks actually sent are counted; a chunk dropped because
								// the channel closed is lost.
								if (Sent)
								{
									FSentToChannel = FSentToChannel + SocketReadSize;
								}
								ActiveStep = true;
							}
						} while (SocketReadSize != 0);
					}
				}
				//	destroying...
				bool ExitFlag;
				FCS.Acquire();
				try
				{
					// Read under FCS because StartTermination sets these two flags from another
					// thread.
					ExitFlag = this.FTerminating && !this.FFlushCachedData;
				}
				finally
				{
					FCS.Release();
				}
				// Closes the socket when the channel is closed or closing and the socket-bound
				// queue is empty, or when termination without flushing was requested.
				if (( (this.FSocketState == TSBSSHForwardingSocketState.fssActive && (this.FChannelState == TSBSSHForwardingChannelState.fcsClosed || this.FChannelState == TSBSSHForwardingChannelState.fcsClosing)) && ((FSocketBuffer == null ? 0 : FSocketBuffer.Length) == 0 || ExitFlag)))
				{
					//	closing socket when the channel is closed and all the data has been transmitted
					ActiveStep = true;
					this.FSocketState = TSBSSHForwardingSocketState.fssClosing;
					this.FSocket.Close(true);
					Intercept = this.GetIntercept();
					if (Intercept != null)
					{
						Intercept.SocketClose(this);
					}
				}
				else
				{
					// Closes the channel when the socket is closing or closed and nothing remains
					// to send to it; the channel state moves to closed only when ConnClosed later
					// runs.
					if ((this.FChannelState == TSBSSHForwardingChannelState.fcsActive && (this.FSocketState == TSBSSHForwardingSocketState.fssClosing || this.FSocketState == TSBSSHForwardingSocketState.fssClosed)) && FChannelBufferLen == 0)
					{
						//	closing channel when the socket is closed and all the data has been transmitted
						FOwner.FCS.Acquire();
						try
						{
							ActiveStep = true;
							if (FConnection != null)
							{
								this.FChannelState = TSBSSHForwardingChannelState.fcsClosing;
								FConnection.Close(true);
							}
						}
						finally
						{
							FOwner.FCS.Release();
						}
					}
					else if ((this.FSocketState == TSBSSHForwardingSocketState.fssClosing && FSocket.State != TSBSocketState.ssConnected))
					{
						ActiveStep = true;
						FSocketState = TSBSSHForwardingSocketState.fssClosed;
						Intercept = GetIntercept();
						if (Intercept != null)
						{
							Intercept.SocketClose(this);
						}
					}
				}
				// Tick differences use unsigned subtraction, so they stay correct when the tick
				// counter wraps.
				uint U = SBDateUtils.__Global.GetTickCount();
				if (ActiveStep)
				{
					// Activity refreshes this connection with the session and resets both idle
					// timers.
					FOwner.RefreshConnection(this);
					PrevTick = U;
					LastKeepAlive = U;
				}
				else
				{
					// Sends a keepalive over the channel only when idle longer than
					// KeepAlivePeriod and the channel is active; a period of 0 disables it.
					if (KeepAlivePeriod > 0 && (int)(U - LastKeepAlive) > KeepAlivePeriod && FChannelState == TSBSSHForwardingChannelState.fcsActive)
					{
						FOwner.FCS.Acquire();
						try
						{
							FOwner.FClient.SendKeepAlive(FConnection);
						}
						finally
						{
							FOwner.FCS.Release();
						}
						LastKeepAlive = SBDateUtils.__Global.GetTickCount();
					}
					if (FAutoAdjustPriority)
					{
						for (int _I = 3; _I >= 0; _I --)
						{
							if (U - PrevTick > TickValues[_I])
							{
								System.Threading.Thread.Sleep(SleepValues[_I]);
								break;
							}
						}
					}
				}
				// The session gets a hook on every pass, active or idle.
				FOwner.DoConnectionWork(this);
				NoSleepingActivity++;
				// Example: normal priority (SleepInterval 2000) sleeps 10 ms once
				// NoSleepingActivity passes 2000, that is every 2001 passes; with SleepInterval 0
				// the thread sleeps every pass.
				if (SleepInterval == 0 || NoSleepingActivity > SleepInterval)
				{
					NoSleepingActivity = 0;
					System.Threading.Thread.Sleep(SleepTime);
				}
			}
			//	finalizing...
			if (Terminated)
			{
				// After Terminate, an active socket and an active channel are closed directly,
				// without waiting for the buffers to drain.
				if (this.FSocketState == TSBSSHForwardingSocketState.fssActive)
				{
					this.FSocketState = TSBSSHForwardingSocketState.fssClosing;
					this.FSocket.Close(true);
					Intercept = this.GetIntercept();
					if (Intercept != null)
					{
						Intercept.SocketClose(this);
					}
				}
				if (this.FChannelState == TSBSSHForwardingChannelState.fcsActive)
				{
					FOwner.FCS.Acquire();
					try
					{
						if (FConnection != null)
						{
							this.FChannelState = TSBSSHForwardingChannelState.fcsClosing;
							FConnection.Close(false);
						}
					}
					finally
					{
						FOwner.FCS.Release();
					}
				}
			}
			// Final cleanup: the data handler is unhooked under FCS so no callback arrives after
			// the session drops this connection.
			SBUtils.__Global.SetLength(ref SocketBufRd, 0);
			FCS.Acquire();
			try
			{
				if (FConnection != null)
				{
					FConnection.OnData -= new TSSHDataEvent(OnConnectionData);
				}
			}
			finally
			{
				FCS.Release();
			}
			FOwner.RemoveConnectionFromList(this);
		}
		
		protected internal bool EstablishSocketConnection
		{
			get
			{
				return FEstablishSocketConnection;
			}
			set
			{
				this.FEstablishSocketConnection = value;
			}
		}
		
		protected internal string Host
		{
			get
			{
				return FHost;
			}
			set
			{
				this.FHost = value;
			}
		}
		
		protected internal int Port
		{
			get
			{
				return FPort;
			}
			set
			{
				this.FPort = value;
			}
		}
		
		protected internal bool UseOwnerProxySettings
		{
			get
			{
				return FUseOwnerProxySettings;
			}
			set
			{
				this.FUseOwnerProxySettings = value;
			}
		}
		
		protected internal TElSSHTunnelConnection Connection
		{
			get
			{
				return FConnection;
			}
			set
			{
				this.SetConnection(value);
			}
		}
		
		/// <summary>
		/// Records the SOCKS destination for ConnectLocalTunnel and lets the local forwarding
		/// session allow or refuse it; any other owner refuses.
		/// </summary>
		internal void SocksConnect(object Sender, string DestHost, int DestPort, ref bool Allow)
		{
			FDynDestHost = DestHost;
			FDynDestPort = DestPort;
			if (FOwner is TElSSHLocalPortForwardingSession)
			{
				((TElSSHLocalPortForwardingSession)(FOwner)).DoConnectionSocksConnect(this, DestHost, DestPort, ref Allow);
			}
			else
			{
				Allow = false;
			}
		}
		
		/// <summary>
		/// Defers the SOCKS auth method choice to the local forwarding session; with any other
		/// owner the negotiation is cancelled.
		/// </summary>
		internal void SocksAuthMethodChoose(object Sender, int[] AuthMethods, ref int AuthMethod, ref bool Cancel)
		{
			if (FOwner is TElSSHLocalPortForwardingSession)
			{
				((TElSSHLocalPortForwardingSession)(FOwner)).DoConnectionSocksAuthMethodChoose(this, AuthMethods, ref AuthMethod, ref Cancel);
			}
			else
			{
				Cancel = true;
			}
		}
		
		/// <summary>
		/// Password check is deferred to the local forwarding session; otherwise the credentials
		/// are rejected.
		/// </summary>
		internal void SocksAuthPassword(object Sender, string Username, string Password, ref bool Accept)
		{
			if (FOwner is TElSSHLocalPortForwardingSession)
			{
				((TElSSHLocalPortForwardingSession)(FOwner)).DoConnectionSocksAuthPassword(this, Username, Password, ref Accept);
			}
			else
			{
				Accept = false;
			}
		}
		
		/// <summary>
		/// Value must not be null because its OnData event is hooked at once; assigning a
		/// connection also marks the channel active.
		/// </summary>
		internal void SetConnection(TElSSHTunnelConnection Value)
		{
			FCS.Acquire();
			try
			{
				FConnection = Value;
				FConnection.OnData += new TSSHDataEvent(OnConnectionData);
				this.FChannelState = TSBSSHForwardingChannelState.fcsActive;
			}
			finally
			{
				FCS.Release();
			}
		}
		
		/// <summary>
		/// Maps the socket's own state: connected becomes active, connecting becomes establishing,
		/// and anything else becomes closed.
		/// </summary>
		internal void SetSocket(TElSocket Value)
		{
			FCS.Acquire();
			try
			{
				FSocket = Value;
				if (FSocket.State == TSBSocketState.ssConnected)
					this.FSocketState = TSBSSHForwardingSocketState.fssActive;
				else if (FSocket.State == TSBSocketState.ssConnecting)
					this.FSocketState = TSBSSHForwardingSocketState.fssEstablishing;
				else
					this.FSocketState = TSBSSHForwardingSocketState.fssClosed;
			}
			finally
			{
				FCS.Release();
			}
		}
		
		/// <summary>
		/// The four counters are updated by the relay thread without a lock.
		/// </summary>
		public long ReceivedFromSocket
		{
			get
			{
				return FReceivedFromSocket;
			}
		}
		
		public long SentToSocket
		{
			get
			{
				return FSentToSocket;
			}
		}
		
		public long ReceivedFromChannel
		{
			get
			{
				return FReceivedFromChannel;
			}
		}
		
		public long SentToChannel
		{
			get
			{
				return FSentToChannel;
			}
		}
		
		public TSBSSHForwardingSocketState SocketState
		{
			get
			{
				return FSocketState;
			}
		}
		
		public TSBSSHForwardingChannelState ChannelState
		{
			get
			{
				return FChannelState;
			}
		}
		
		public object Data
		{
			get
			{
				return FData;
			}
			set
			{
				this.FData = value;
			}
		}
		
		public string ForwardedHost
		{
			get
			{
				return FForwardedHost;
			}
		}
		
		public int ForwardedPort
		{
			get
			{
				return FForwardedPort;
			}
		}
		
		public string DestHost
		{
			get
			{
				return FDestHost;
			}
		}
		
		public int DestPort
		{
			get
			{
				return FDestPort;
			}
		}
		
		public int BoundPort
		{
			get
			{
				return FBoundPort;
			}
		}
		
		/// <summary>
		/// Measured against GetTickCount differences, so in milliseconds.
		/// </summary>
		public int KeepAlivePeriod
		{
			get
			{
				return FKeepAlivePeriod;
			}
			set
			{
				this.FKeepAlivePeriod = value;
			}
		}
		
		public bool DestUsingIPv6
		{
			get
			{
				return FDestUsingIPv6;
			}
		}
		
		public bool ForwardedUsingIPv6
		{
			get
			{
				return FForwardedUsingIPv6;
			}
		}
		
		/// <summary>
		/// Changing the buffer sizes after Execute has started has no effect, since the buffers are
		/// allocated once.
		/// </summary>
		public int SocketReadBufSize
		{
			get
			{
				return FSocketReadBufSize;
			}
			set
			{
				this.FSocketReadBufSize = value;
			}
		}
		
		public int SocketWriteBufSize
		{
			get
			{
				return FSocketWriteBufSize;
			}
			set
			{
				this.FSocketWriteBufSize = value;
			}
		}
		
		/// <summary>
		/// Unlike the buffer sizes, this limit is read on every loop pass.
		/// </summary>
		public int MaxCacheSize
		{
			get
			{
				return FMaxCacheSize;
			}
			set
			{
				this.FMaxCacheSize = value;
			}
		}
		
		public int ExitStatus
		{
			get
			{
				return FExitStatus;
			}
		}
		
		public string ExitSignal
		{
			get
			{
				return FExitSignal;
			}
		}
		
		public string ExitMessage
		{
			get
			{
				return FExitMessage;
			}
		}
		
		/// <summary>
		/// Returns the shared factory instance for this type.
		/// </summary>
		public override SBThreading.TElThread.MetaClass GetMetaClass()
		{
			return TElSSHForwardedConnection.MetaClass.Instance;
		}
	}
}
