// Absent from the first commit: the SBTCPServer unit's listener and per-connection thread, written from their
// callers (the first-commit TElSimpleSSLServerThread, Core/TlsServerHost.cs): only the members they use. The listener
// runs over System.Net.Sockets on a background thread; each accepted connection gets the thread CreateSessionThread
// makes, which runs Setup, Open, then DataAvailable whenever its socket has data, until the connection is no longer
// active, then Cleanup and the OnDisconnect event.
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using SBBaseClasses;
using SBSocket;
using SBThreading;
using SBUtils;

namespace SBTCPServer
{
	public class EElTCPServerError : ESecureBlackboxError
	{
		public EElTCPServerError(string Message) : base(Message)
		{
		}

		public EElTCPServerError(int ErrorCode, string Message) : base(ErrorCode, Message)
		{
		}
	}

	public partial class TElTCPServer : TSBDisposableBase
	{
		protected internal TcpListener FListener;
		protected internal System.Threading.Thread FListenThread;
		protected internal readonly List<TElTCPServerClientThread> FThreads = new List<TElTCPServerClientThread>();
		protected internal long FLastConnectionId;
		protected internal string FBoundAddress = "";
		protected internal int FBoundPort;
		protected internal TElSocketSettings FSocketSettings = new TElSocketSettings(null);

		public string Host = "";
		public int Port;
		public int PortRangeFrom;
		public int PortRangeTo;
		public bool UseIPv6;
		public int SocketTimeout;
		/// <summary>How long (ms) a connection thread waits for data before it looks at its state again.</summary>
		public int SleepLen = 50;
		public int SessionTimeout;
		public int HandshakeTimeout;
		public int IncomingSpeedLimit;
		public int OutgoingSpeedLimit;

		protected internal TSBTCPServerAcceptEvent FOnAccept;
		protected internal TSBTCPServerConnectEvent FOnConnect;
		protected internal TSBTCPServerDisconnectEvent FOnDisconnect;
		protected internal TSBTCPServerInternalExceptionEvent FOnException;
		protected internal TSBTCPServerListeningStartedEvent FOnListeningStarted;
		protected internal TSBTCPServerListeningStoppedEvent FOnListeningStopped;
		protected internal TSBOpenConnectionEvent FOnOpenConnection;
		protected internal TSBCloseConnectionEvent FOnCloseConnection;

		public event TSBTCPServerAcceptEvent OnAccept { add { FOnAccept += value; } remove { FOnAccept -= value; } }
		public event TSBTCPServerConnectEvent OnConnect { add { FOnConnect += value; } remove { FOnConnect -= value; } }
		public event TSBTCPServerDisconnectEvent OnDisconnect { add { FOnDisconnect += value; } remove { FOnDisconnect -= value; } }
		public event TSBTCPServerInternalExceptionEvent OnException { add { FOnException += value; } remove { FOnException -= value; } }
		public event TSBTCPServerListeningStartedEvent OnListeningStarted { add { FOnListeningStarted += value; } remove { FOnListeningStarted -= value; } }
		public event TSBTCPServerListeningStoppedEvent OnListeningStopped { add { FOnListeningStopped += value; } remove { FOnListeningStopped -= value; } }
		public event TSBOpenConnectionEvent OnOpenConnection { add { FOnOpenConnection += value; } remove { FOnOpenConnection -= value; } }
		public event TSBCloseConnectionEvent OnCloseConnection { add { FOnCloseConnection += value; } remove { FOnCloseConnection -= value; } }

		public TElSocketSettings SocketSettings { get { return FSocketSettings; } }
		public string BoundAddress { get { return FBoundAddress; } }
		public int BoundPort { get { return FBoundPort; } }

		public int ThreadCount
		{
			get { lock (FThreads) return FThreads.Count; }
		}

		/// <summary>The connection threads in the order they were accepted.</summary>
		public TElTCPServerClientThread this[int Index]
		{
			get { lock (FThreads) return FThreads[Index]; }
		}

		public bool Active
		{
			get { return FListener != null; }
			set { SetActive(value); }
		}

		protected internal virtual void SetActive(bool Value)
		{
			if (Value && FListener == null)
				Start();
			else if (!Value && FListener != null)
				Stop();
		}

		/// <summary>The thread that serves one connection; the servers built on this one make their own.</summary>
		protected internal virtual TElTCPServerClientThread CreateSessionThread()
		{
			return new TElTCPServerClientThread();
		}

		protected internal virtual void BeforeStartServer()
		{
		}

		protected internal virtual void BeforeStopServer()
		{
		}

		/// <summary>Binds Host:Port (an empty host: any address; a port range is tried in order when Port is 0) and listens.</summary>
		protected internal virtual void Start()
		{
			BeforeStartServer();
			IPAddress Address = Host.Length > 0 ? IPAddress.Parse(Host) : (UseIPv6 ? IPAddress.IPv6Any : IPAddress.Any);
			int From = Port, To = Port;
			if (Port == 0 && PortRangeFrom > 0)
			{
				From = PortRangeFrom;
				To = Math.Max(PortRangeFrom, PortRangeTo);
			}
			for (int P = From; ; P++)
			{
				TcpListener Listener = new TcpListener(Address, P);
				try
				{
					if (FSocketSettings.DualStack && Address.AddressFamily == AddressFamily.InterNetworkV6)
						Listener.Server.DualMode = true;
					Listener.Start();
					FListener = Listener;
					break;
				}
				catch (SocketException E)
				{
					if (P >= To)
						throw new EElTCPServerError((int)E.SocketErrorCode, string.Format(__Global.SFailedBindSocket, Address, P, (int)E.SocketErrorCode));
				}
			}
			IPEndPoint Bound = (IPEndPoint)FListener.LocalEndpoint;
			FBoundAddress = Bound.Address.ToString();
			FBoundPort = Bound.Port;
			FListenThread = new System.Threading.Thread(ListenLoop);
			FListenThread.IsBackground = true;
			FListenThread.Start(FListener);
			if (FOnListeningStarted != null)
				FOnListeningStarted(this, FBoundAddress, FBoundPort);
		}

		/// <summary>Stops listening and closes every connection.</summary>
		protected internal virtual void Stop()
		{
			BeforeStopServer();
			TcpListener Listener = FListener;
			FListener = null;
			Listener.Stop();
			TElTCPServerClientThread[] Threads;
			lock (FThreads)
				Threads = FThreads.ToArray();
			foreach (TElTCPServerClientThread Thread in Threads)
				Thread.Terminate();
			if (FOnListeningStopped != null)
				FOnListeningStopped(this, FBoundAddress, FBoundPort);
		}

		void ListenLoop(object State)
		{
			TcpListener Listener = (TcpListener)State;
			while (FListener == Listener)
			{
				Socket Accepted;
				try
				{
					Accepted = Listener.AcceptSocket();
				}
				catch (Exception)
				{
					return;
				}
				try
				{
					StartSession(Accepted);
				}
				catch (Exception E)
				{
					DoException(E);
				}
			}
		}

		protected internal void StartSession(Socket Accepted)
		{
			IPEndPoint Remote = (IPEndPoint)Accepted.RemoteEndPoint;
			TElSocket NewSocket = new TElSocket();
			NewSocket.FSocket = Accepted;
			NewSocket.FState = 4;
			NewSocket.FRemoteIPAddress = Remote.Address.ToString();
			NewSocket.FRemoteHostname = NewSocket.FRemoteIPAddress;
			NewSocket.Address = NewSocket.FRemoteIPAddress;
			NewSocket.Port = Remote.Port;
			bool Accept = true;
			if (FOnAccept != null)
				FOnAccept(this, NewSocket, ref Accept);
			if (!Accept)
			{
				NewSocket.Close(true);
				return;
			}
			TElTCPServerClientThread Thread = CreateSessionThread();
			Thread.FOwner = this;
			Thread.FSocket = NewSocket;
			Thread.FAddress = NewSocket.FRemoteIPAddress;
			Thread.FPort = Remote.Port;
			Thread.FConnectionId = System.Threading.Interlocked.Increment(ref FLastConnectionId);
			lock (FThreads)
				FThreads.Add(Thread);
			if (FOnConnect != null)
				FOnConnect(this, Thread.FConnectionId, NewSocket);
			Thread.Resume();
		}

		/// <summary>Reports an error no connection can take; a handler that raises in turn does not end the server.</summary>
		protected internal void DoException(Exception E)
		{
			try
			{
				if (FOnException != null)
					FOnException(this, E);
			}
			catch (Exception)
			{
			}
		}

		protected internal void SessionEnded(TElTCPServerClientThread Thread)
		{
			lock (FThreads)
				FThreads.Remove(Thread);
			if (FOnDisconnect != null)
				FOnDisconnect(Thread);
		}

		/// <summary>One line a connection: "id|address|port".</summary>
		public void ListClients(SBStringList.TElStringList List)
		{
			lock (FThreads)
				foreach (TElTCPServerClientThread Thread in FThreads)
					List.Add(Thread.FConnectionId + "|" + Thread.FAddress + "|" + Thread.FPort);
		}

		/// <summary>Closes a connection (Forced: at once, without the closing handshake); false when there is no such connection.</summary>
		public bool CloseClient(int ConnectionId, bool Forced)
		{
			TElTCPServerClientThread Thread = GetClientThreadByID(ConnectionId);
			if (Thread == null)
				return false;
			Thread.Close(Forced);
			return true;
		}

		public TElTCPServerClientThread GetClientThreadByID(int ConnectionId)
		{
			lock (FThreads)
				return FThreads.Find(T => T.FConnectionId == ConnectionId);
		}

		public override void Destroy()
		{
			if (FListener != null)
				Stop();
			base.Destroy();
		}
	}

	public partial class TElTCPServerClientThread : TElThread
	{
		protected internal TElTCPServer FOwner;
		protected internal TElSocket FSocket;
		protected internal long FConnectionId;
		protected internal string FAddress = "";
		protected internal int FPort;
		protected internal bool FHandshakeCompleted;

		// Created suspended: the server starts it once the owner and the socket are set.
		public TElTCPServerClientThread() : base(true)
		{
		}

		public long ConnectionId { get { return FConnectionId; } set { FConnectionId = value; } }
		public string Address { get { return FAddress; } }
		public int Port { get { return FPort; } }
		public TElSocket Socket { get { return FSocket; } }
		public bool HandshakeCompleted { get { return FHandshakeCompleted; } }

		/// <summary>Takes the owner's settings before the connection starts.</summary>
		protected internal virtual void Setup()
		{
		}

		protected internal virtual void Open()
		{
			FHandshakeCompleted = true;
		}

		/// <summary>The socket has data (or the peer closed it).</summary>
		protected internal virtual void DataAvailable()
		{
		}

		protected internal virtual void Cleanup()
		{
			if (FSocket != null)
				FSocket.Close(false);
		}

		public virtual void Close(bool Silent)
		{
			if (FSocket != null)
				FSocket.Close(Silent);
		}

		public virtual bool Active()
		{
			return FSocket != null && FSocket.State == 4;
		}

		protected internal override void Execute()
		{
			try
			{
				Setup();
				Open();
				while (!Terminated && Active())
				{
					if (FSocket.CanReceive(FOwner.SleepLen))
						DataAvailable();
				}
			}
			catch (Exception E)
			{
				FOwner.DoException(E);
			}
			try
			{
				Cleanup();
			}
			catch (Exception E)
			{
				FOwner.DoException(E);
			}
			FOwner.SessionEnded(this);
		}

		protected internal void DoSrvSend(object Sender, byte[] Buffer)
		{
			int Sent = 0;
			while (Sent < Buffer.Length)
			{
				int Written = 0;
				int Error = FSocket.Send(Buffer, Sent, Buffer.Length - Sent, FOwner.SocketTimeout, ref Written);
				if (Error != 0 || Written == 0)
					throw new EElSocketError(Error, "Failed to send data to the client (error " + Error + ")");
				Sent += Written;
			}
		}

		/// <summary>Written 0: the peer closed the connection (or it failed).</summary>
		protected internal void DoSrvReceive(object Sender, ref byte[] Buffer, int MaxSize, out int Written)
		{
			Written = 0;
			if (FSocket.Receive(ref Buffer, MaxSize, FOwner.SocketTimeout, ref Written) != 0)
				Written = 0;
		}

		protected internal void DoSrvOpen(object Sender)
		{
			FHandshakeCompleted = true;
			if (FOwner.FOnOpenConnection != null)
				FOwner.FOnOpenConnection(this);
		}

		protected internal void DoSrvClose(object Sender, TSBCloseReason CloseReason)
		{
			if (FOwner.FOnCloseConnection != null)
				FOwner.FOnCloseConnection(this, CloseReason);
		}

		public override TElThread.MetaClass GetMetaClass()
		{
			return MetaClass.Instance;
		}

		public new class MetaClass : TElThread.MetaClass
		{
			public new static readonly TElTCPServerClientThread.MetaClass Instance = new TElTCPServerClientThread.MetaClass();

			protected internal MetaClass()
			{
			}

			public override Type ActualType()
			{
				return typeof(TElTCPServerClientThread);
			}
		}
	}
}
