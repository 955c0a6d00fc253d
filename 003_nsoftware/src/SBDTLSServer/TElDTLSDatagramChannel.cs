// Absent from the first commit, written for the DTLS engines TElDTLSClient and TElDTLSServer: the datagram
// channel between their event-driven transport (OnReceive gives a datagram when the caller pumps DataAvailable, OnSend
// takes one) and BouncyCastle's DTLS protocol, which has no non-blocking form. The handshake runs on its own thread over
// this channel: each datagram the caller puts is handed to it, and the caller waits until the handshake thread has taken
// it and waits for the next (or has ended), so the handshake advances one pumped datagram at a time, as the callers'
// loops expect. After the handshake the records are read on the caller's thread, from the datagrams put.
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using Org.BouncyCastle.Tls;

namespace SBDTLSServer
{
	internal class TElDTLSDatagramChannel : DatagramTransport
	{
		readonly object FLock = new object();
		readonly Queue<byte[]> FInbox = new Queue<byte[]>();
		readonly Action<byte[]> FSend;
		readonly int FSendLimit;
		bool FWaiting;
		bool FDone;
		bool FClosed;
		DtlsTransport FTransport;
		Exception FError;

		/// <summary>SendLimit: the largest datagram (the engine's DatagramSize); Send: the engine's OnSend.</summary>
		public TElDTLSDatagramChannel(int SendLimit, Action<byte[]> Send)
		{
			FSendLimit = SendLimit;
			FSend = Send;
		}

		/// <summary>The established session (null until the handshake has ended well).</summary>
		public DtlsTransport Transport { get { return FTransport; } }

		/// <summary>What ended the handshake, when it failed.</summary>
		public Exception Error { get { return FError; } }

		public bool Done { get { return FDone; } }

		/// <summary>Starts the handshake on its own thread; returns once it waits for the peer's first datagram (its own
		/// first flight sent) or has ended.</summary>
		public void Start(Func<DatagramTransport, DtlsTransport> Handshake)
		{
			Thread Worker = new Thread(() =>
			{
				DtlsTransport Result = null;
				Exception Failure = null;
				try
				{
					Result = Handshake(this);
				}
				catch (Exception E)
				{
					Failure = E;
				}
				lock (FLock)
				{
					FTransport = Result;
					FError = Failure;
					FDone = true;
					Monitor.PulseAll(FLock);
				}
			});
			Worker.IsBackground = true;
			Worker.Start();
			Settle();
		}

		void Settle()
		{
			lock (FLock)
				while (!FDone && !(FWaiting && FInbox.Count == 0))
					Monitor.Wait(FLock);
		}

		/// <summary>A datagram from the peer. During the handshake this returns once the handshake thread has taken it and
		/// waits for more, or has ended.</summary>
		public void Put(byte[] Datagram)
		{
			bool Handshaking;
			lock (FLock)
			{
				FInbox.Enqueue(Datagram);
				FWaiting = false;
				Handshaking = !FDone;
				Monitor.PulseAll(FLock);
			}
			if (Handshaking)
				Settle();
		}

		/// <summary>After the handshake: the next application data from the datagrams put (null when they hold no more).</summary>
		public byte[] Read()
		{
			byte[] Buffer = new byte[Math.Max(FTransport.GetReceiveLimit(), 1)];
			while (true)
			{
				int Size = FTransport.Receive(Buffer, 0, Buffer.Length, 1);
				if (Size >= 0)
				{
					byte[] Data = new byte[Size];
					Array.Copy(Buffer, Data, Size);
					return Data;
				}
				lock (FLock)
					if (FInbox.Count == 0)
						return null;
			}
		}

		/// <summary>Ends the channel: a handshake still waiting fails; a session sends close_notify unless Silent.</summary>
		public void Close(bool Silent)
		{
			DtlsTransport Session;
			lock (FLock)
			{
				FClosed = true;
				Session = FTransport;
				Monitor.PulseAll(FLock);
			}
			if (Session != null && !Silent)
			{
				try
				{
					Session.Close();
				}
				catch (Exception)
				{
				}
			}
		}

		public int GetReceiveLimit()
		{
			return 65535;
		}

		public int GetSendLimit()
		{
			return FSendLimit;
		}

		/// <summary>The handshake thread waits up to WaitMillis (0: no limit) for a datagram; after the handshake what has
		/// been put is given at once (-1 when nothing is left).</summary>
		public int Receive(byte[] Buf, int Off, int Len, int WaitMillis)
		{
			lock (FLock)
			{
				if (!FDone)
				{
					DateTime End = DateTime.UtcNow.AddMilliseconds(WaitMillis);
					while (FInbox.Count == 0)
					{
						if (FClosed)
							throw new IOException("The DTLS channel is closed");
						FWaiting = true;
						Monitor.PulseAll(FLock);
						int Left = WaitMillis > 0 ? (int)(End - DateTime.UtcNow).TotalMilliseconds : Timeout.Infinite;
						if (WaitMillis > 0 && Left <= 0)
							return -1;
						Monitor.Wait(FLock, Left);
					}
				}
				else if (FInbox.Count == 0 || FClosed)
					return -1;
				byte[] Datagram = FInbox.Dequeue();
				int Size = Math.Min(Len, Datagram.Length);
				Array.Copy(Datagram, 0, Buf, Off, Size);
				return Size;
			}
		}

		public void Send(byte[] Buf, int Off, int Len)
		{
			if (FClosed && !FDone)
				throw new IOException("The DTLS channel is closed");
			byte[] Datagram = new byte[Len];
			Array.Copy(Buf, Off, Datagram, 0, Len);
			FSend(Datagram);
		}

#if NET6_0_OR_GREATER
		public int Receive(Span<byte> Buffer, int WaitMillis)
		{
			byte[] Tmp = new byte[Buffer.Length];
			int Size = Receive(Tmp, 0, Tmp.Length, WaitMillis);
			if (Size > 0)
				Tmp.AsSpan(0, Size).CopyTo(Buffer);
			return Size;
		}

		public void Send(ReadOnlySpan<byte> Buffer)
		{
			byte[] Tmp = Buffer.ToArray();
			Send(Tmp, 0, Tmp.Length);
		}
#endif

		void TlsCloseable.Close()
		{
		}
	}
}
