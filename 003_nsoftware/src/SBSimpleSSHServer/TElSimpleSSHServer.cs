// Written from its callers: the simple SSH server the first-commit SBSimpleSSHServer unit's event types name
// (absent from every file): a TCP listener whose session threads each run a TElSSHServer over the accepted socket, with
// OnBeforeNewConnection (reject before a session exists), OnNewConnection (the session's TElSSHServer is set up there)
// and the session's connection information (Core.ConnectionInfoData.ImportFromInternalInfo reads it).
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using SBSSHKeyStorage;
using SBSSHServer;

namespace SBSimpleSSHServer
{
	public delegate void TSBSimpleSSHServerSessionClosedEvent(object Sender, TElSimpleSSHServerSessionThread Session);

	public class TElSimpleSSHServerConnectionInfo
	{
		public string Address = "";
		public int Port;
		public int EncryptionAlgorithmCS = -1, EncryptionAlgorithmSC = -1, EncryptionKeyBitsCS, EncryptionKeyBitsSC;
		public int MacAlgorithmCS = -1, MacAlgorithmSC = -1, KexAlgorithm = -1, KexBits, PublicKeyAlgorithm = -1;
		public int CompressionAlgorithmCS = -1, CompressionAlgorithmSC = -1;
		public short Version;
		public string ClientSoftwareName = "", KexLines = "", CloseReason = "";
		public long TotalBytesSent, TotalBytesReceived;
		public TElSSHKey ServerKey, ClientKey;
	}

	public class TElSimpleSSHServerSessionThread
	{
		readonly TElSimpleSSHServer FOwner;
		readonly Socket FSocket;
		bool FClosed;
		public readonly long ID;
		public readonly TElSSHServer Server = new TElSSHServer();
		public readonly string RemoteAddress;
		public readonly int RemotePort;
		public TElSSHKey ClientKey;
		public object Data;
		public long TotalBytesSent, TotalBytesReceived;
		public string CloseReason = "";

		internal TElSimpleSSHServerSessionThread(TElSimpleSSHServer Owner, Socket Socket, long ID)
		{
			FOwner = Owner;
			FSocket = Socket;
			FSocket.NoDelay = true; // each SSH packet is its own send: no wait for the peer's delayed ACK
			this.ID = ID;
			var EP = (IPEndPoint)Socket.RemoteEndPoint;
			RemoteAddress = EP.Address.ToString();
			RemotePort = EP.Port;
		}

		/// <summary>Runs the session: the SSH server reads the socket until either side closes it.</summary>
		internal void Execute()
		{
			try
			{
				Server.KeyStorage = FOwner.KeyStorage;
				Server.OnSend = (s, Buf) => { try { FSocket.Send(Buf); TotalBytesSent += Buf.Length; } catch (SocketException) { FClosed = true; } catch (ObjectDisposedException) { FClosed = true; } };
				Server.OnReceive = (object s, ref byte[] Buf, int Max, out int Written) =>
				{
					try { Written = FSocket.Receive(Buf, 0, Max, SocketFlags.None); }
					catch (SocketException) { Written = 0; }
					catch (ObjectDisposedException) { Written = 0; }
					FClosed |= Written == 0;
					TotalBytesReceived += Written;
				};
				Server.OnCloseConnection = s => FClosed = true;
				FOwner.DoNewConnection(this);
				Server.Open();
				while (!FClosed)
					Server.DataAvailable();
			}
			catch (Exception E)
			{
				if (SBBaseClasses.__Global.DefaultExceptionHandler(E, ""))
					throw;
				CloseReason = E.Message;
			}
			finally
			{
				try { FSocket.Close(); } catch (Exception) { }
				FOwner.DoSessionClosed(this);
			}
		}

		/// <summary>Ends the session: a graceful drop says goodbye with DISCONNECT first.</summary>
		public void Terminate(bool Forced)
		{
			if (!Forced)
			{
				try { Server.CloseByError(11, "Disconnected by server"); } catch (Exception) { }
			}
			FClosed = true;
			try { FSocket.Shutdown(SocketShutdown.Both); } catch (Exception) { }
			try { FSocket.Close(); } catch (Exception) { }
		}

		public TElSimpleSSHServerConnectionInfo GetConnectionInfo()
		{
			var P = Server.FSSH2Params;
			var I = new TElSimpleSSHServerConnectionInfo { Address = RemoteAddress, Port = RemotePort, ClientKey = ClientKey, Version = 2,
				ClientSoftwareName = Server.ClientSoftwareName, TotalBytesSent = TotalBytesSent, TotalBytesReceived = TotalBytesReceived, CloseReason = CloseReason };
			if (Server.FSSH2State == SBSSHCommon.TSSH1State.stEncrypted)
			{
				I.EncryptionAlgorithmCS = P.EncryptionAlgorithmCS; I.EncryptionAlgorithmSC = P.EncryptionAlgorithmSC;
				I.EncryptionKeyBitsCS = KeyBits(P.EncryptionAlgorithmCS); I.EncryptionKeyBitsSC = KeyBits(P.EncryptionAlgorithmSC);
				I.MacAlgorithmCS = P.MacAlgorithmCS; I.MacAlgorithmSC = P.MacAlgorithmSC;
				I.KexAlgorithm = P.KexAlgorithm;
				I.KexBits = P.KexAlgorithm == SBSSHConstants.__Global.SSH_KEX_CURVE25519 ? 256 : 0;
				I.CompressionAlgorithmCS = P.CompAlgorithmCS; I.CompressionAlgorithmSC = P.CompAlgorithmSC;
				I.ServerKey = FOwner.KeyStorage != null && FOwner.KeyStorage.Count > 0 ? FOwner.KeyStorage[0] : null;
				if (I.ServerKey != null)
					I.PublicKeyAlgorithm = Array.IndexOf(SBSSHConstants.__Global.SSH2PublicStrings, Server.HostKeyAlgorithm);
			}
			return I;
		}

		static int KeyBits(int Cipher)
		{
			string Name = Cipher >= 0 ? SBSSHConstants.__Global.SSH2CipherStrings[Cipher] : "";
			return Name.StartsWith("aes") ? int.Parse(Name.Substring(3, 3)) : 0;
		}
	}

	public class TElSimpleSSHServer
	{
		TcpListener FListener;
		Thread FAcceptThread;
		long FNextID;
		readonly List<TElSimpleSSHServerSessionThread> FSessions = new List<TElSimpleSSHServerSessionThread>();

		public string ListenAddress = "";
		public int Port = 22;
		public TElSSHCustomKeyStorage KeyStorage;
		public TSBSimpleSSHServerBeforeNewConnectionEvent OnBeforeNewConnection;
		public TSBSimpleSSHServerNewConnectionEvent OnNewConnection;
		public TSBSimpleSSHServerSessionClosedEvent OnSessionClosed;

		public bool Active { get { return FListener != null; } }

		/// <summary>The port actually listened on (Port 0 takes a free one).</summary>
		public int BoundPort { get { return FListener != null ? ((IPEndPoint)FListener.LocalEndpoint).Port : Port; } }

		public void Start()
		{
			if (FListener != null)
				return;
			IPAddress Address = string.IsNullOrEmpty(ListenAddress) ? IPAddress.Any : IPAddress.Parse(ListenAddress);
			FListener = new TcpListener(Address, Port);
			FListener.Start();
			TcpListener Listener = FListener;
			FAcceptThread = new Thread(() => AcceptLoop(Listener)) { IsBackground = true };
			FAcceptThread.Start();
		}

		void AcceptLoop(TcpListener Listener)
		{
			while (true)
			{
				Socket S;
				try { S = Listener.AcceptSocket(); }
				catch (Exception) { return; }
				var EP = (IPEndPoint)S.RemoteEndPoint;
				bool Reject = false;
				if (OnBeforeNewConnection != null)
					OnBeforeNewConnection(this, EP.Address.ToString(), EP.Port, ref Reject);
				if (Reject)
				{
					S.Close();
					continue;
				}
				var Session = new TElSimpleSSHServerSessionThread(this, S, Interlocked.Increment(ref FNextID));
				lock (FSessions)
					FSessions.Add(Session);
				new Thread(Session.Execute) { IsBackground = true }.Start();
			}
		}

		public void Stop()
		{
			if (FListener == null)
				return;
			FListener.Stop();
			FListener = null;
			foreach (TElSimpleSSHServerSessionThread S in GetSessions())
				S.Terminate(true);
			FAcceptThread.Join(5000);
		}

		public TElSimpleSSHServerSessionThread[] GetSessions()
		{
			lock (FSessions)
				return FSessions.ToArray();
		}

		public TElSimpleSSHServerSessionThread FindSession(long ID)
		{
			foreach (TElSimpleSSHServerSessionThread S in GetSessions())
				if (S.ID == ID)
					return S;
			return null;
		}

		internal void DoNewConnection(TElSimpleSSHServerSessionThread Session)
		{
			if (OnNewConnection != null)
				OnNewConnection(this, Session);
		}

		internal void DoSessionClosed(TElSimpleSSHServerSessionThread Session)
		{
			lock (FSessions)
				FSessions.Remove(Session);
			if (OnSessionClosed != null)
				OnSessionClosed(this, Session);
		}
	}
}
