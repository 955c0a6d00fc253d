/*
 * Moves UDP traffic for an owning DtlsServer on two background threads, and keeps a first-in,
 * first-out queue of OutgoingMessage objects. The socket I/O thread reads at most one datagram
 * each cycle and passes it to the owner's incoming queue if the owner allows that client. In the
 * same cycle it takes one packet from the owner and sends it in chunks. The dispatch thread takes
 * received packets from the owner, feeds each payload to the session for its node and port, and
 * clears deleted clients. Both threads derive from WorkerThread, which runs ProcessCycle each time
 * its wake event is set and must be stopped before its events are disposed.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Net.Sockets;

namespace Core
{
	using SBBaseClasses;
	using SBSocket;
	using SBThreading;
	using SBUtils;
	using SBStrUtils;
	using SBSSLServer;
	using SBSSLConstants;

	// ServerConfigurator moved unchanged to Core/ServerConfigurator.cs.
	/// <summary>
	/// Messages are linked from head toward tail through PreviousMessage. Enqueue adds at the tail
	/// and Dequeue takes from the head, giving first-in, first-out order.
	/// </summary>
	public class PacketQueue : DisposableBase
	{
		/// <summary>
		/// Only the constructor, Clear, Enqueue and Remove change count; it is kept separately and
		/// never recounted from the links.
		/// </summary>
		internal int count;
		internal OutgoingMessage head;
		internal OutgoingMessage tail;

		internal bool CountIsZero()
		{
			bool result = count == 0;
			return result;
		}


		public PacketQueue() : base()
		{
			count = 0;
			head = null;
			tail = null;
		}


		public override void DisposeManaged()
		{
			PacketQueue __self = this;
			__self.Clear();
			base.DisposeManaged();
		}


		public void Clear()
		{
			while (head != null)
			{
				// The successor is read first so the walk can go on after the current head has
				// been disposed.
				OutgoingMessage Temp = head.PreviousMessage;
				object TempObj = head;
				ValueUtilities.DisposeAndNull(ref TempObj);
				head = (OutgoingMessage)TempObj;
				head = Temp;
			}
			// The loop moves only head, so tail and count are reset once it ends.
			tail = null;
			count = 0;
		}


		public void RemoveAll(string ANode, int APort)
		{
			PacketQueue __self = this;
			OutgoingMessage Item = head;
			while (Item != null)
			{
				// A message matches only when both its label text and its sequence number match.
				// The I/O thread uses these two values as the destination node and port.
				if ((Item.LabelText == ANode) && (Item.SequenceNumber == APort))
				{
					// Remove unlinks Item, so its successor is read beforehand to keep walking the
					// list.
					OutgoingMessage NextItem = Item.PreviousMessage;
					__self.Remove(Item);
					Item = NextItem;
				}
				else
					Item = Item.PreviousMessage;
			}
		}


		public OutgoingMessage Dequeue()
		{
			PacketQueue __self = this;
			OutgoingMessage RetVal = head;
			if (RetVal != null)
				__self.Remove(RetVal);
			return RetVal;
		}


		public void Enqueue(OutgoingMessage AData)
		{
			if (tail == null)
			{
				head = AData;
				tail = AData;
			}
			else
			{
				// A non-null tail means the queue already holds messages, so the new one is linked
				// after it and head stays as it is.
				AData.InsertAfter(tail);
				tail = AData;
			}
			count++;
		}


		public OutgoingMessage Peek()
		{
			OutgoingMessage RetVal = head;
			return RetVal;
		}


		public void Remove(OutgoingMessage AData)
		{
			// Removing the head moves head on toward the tail; removing the tail moves tail back
			// through NextMessage toward the head.
			if (head == AData)
				head = AData.PreviousMessage;
			if (tail == AData)
				tail = AData.NextMessage;
			AData.Unlink();
			count--;
		}


		public int Count
		{
			get
			{
				return count;
			}
		}
		public bool IsEmpty
		{
			get
			{
				PacketQueue __self = this;
				return __self.CountIsZero();
			}
		}
		public OutgoingMessage Head
		{
			get
			{
				return head;
			}
		}
		public OutgoingMessage Tail
		{
			get
			{
				return tail;
			}
		}
	}
	public class SocketIoThread : WorkerThread
	{
		/// <summary>
		/// The constructor sizes this buffer to 10240 bytes. Its length is passed to ReceiveFrom as
		/// the maximum, and only the first DataLength bytes are queued.
		/// </summary>
		protected internal byte[] ReceiveBuffer;

		protected internal TElSocket FSocket;

		protected internal override void Cleanup()
		{
			FSocket = null;
		}


		protected internal override void ProcessCycle()
		{
			SocketIoThread __self = this;
			int RetCode;
			int ChunkSent, BytesSent, DataLength, BytesToReceive;
			string Node;
			ushort Port;
			OutgoingMessage Message;

			ESecureBlackboxError badVarErr;
			Exception e;
			try
			{
				DataLength = 0;
				Node = "";
				Port = (ushort)0;
				// This is the receive phase. A nonzero RetCode is reported to the owner, and a
				// datagram from a client the owner rejects is dropped.
				if (FSocket.CanReceive(10))
				{
					if (__self.Terminated)
						return;
					RetCode = FSocket.ReceiveFrom(ref ReceiveBuffer, ReceiveBuffer == null ? 0 : ReceiveBuffer.Length, ref DataLength, ref Node, ref Port);
					if (RetCode != 0)
						__self.Owner.RaiseError(0, RetCode, SBStrUtils.__Global.EmptyString);
					else if (__self.Owner.IsClientAllowed(Node, Port))
						__self.Owner.QueueIncomingPacket(Node, Port, ReceiveBuffer, 0, DataLength);
				}
			}
			catch (ESecureBlackboxError ex)
			{
				badVarErr = ex;
				__self.Owner.RaiseError(0, badVarErr.ErrorCode, badVarErr.Message);
			}
			catch (Exception ex)
			{
				e = ex;
				__self.Owner.RaiseError(0, 0, e.Message);
			}
			// Each phase has its own try block, so a failed receive is reported and the send phase
			// still runs in the same cycle.
			if (__self.Terminated)
				return;
			try
			{
				if (FSocket.CanSend(10))
				{
					Message = __self.Owner.DequeuePacket();
					if (Message == null)
						return;
					BytesSent = 0;
					BytesToReceive = Message.Payload == null ? 0 : Message.Payload.Length;
					// BytesSent is the offset and BytesToReceive the part still unsent. Example:
					// with a 1500-byte payload and 1000 bytes sent by the first call, the second
					// call starts at offset 1000 with 500 left. A null payload counts as length 0,
					// so the loop is skipped.
					while (BytesToReceive != 0)
					{
						if (__self.Terminated)
							return;
						ChunkSent = 0;
						RetCode = FSocket.SendTo(Message.Payload, BytesSent, BytesToReceive, ref ChunkSent, Message.LabelText, (ushort)Message.SequenceNumber, __self.Owner.NetworkOptions.TimeoutValue);
						if (__self.Terminated)
							return;
						// After a send error the message is not retried and is not passed to
						// SendQueuedPacket.
						if (RetCode != 0)
						{
							__self.Owner.RaiseError(0, RetCode, SBStrUtils.__Global.EmptyString);
							return;
						}
						BytesSent += ChunkSent;
						BytesToReceive -= ChunkSent;
					}
					__self.Owner.SendQueuedPacket(ref Message);
				}
			}
			catch (ESecureBlackboxError ex)
			{
				badVarErr = ex;
				__self.Owner.RaiseError(0, badVarErr.ErrorCode, badVarErr.Message);
			}
			catch (Exception ex)
			{
				e = ex;
				__self.Owner.RaiseError(0, 0, e.Message);
			}
		}


		/// <summary>
		/// ALoop is true here, so Execute sets the wake event again after every cycle and the
		/// thread keeps polling without outside Signal calls.
		/// </summary>
		public SocketIoThread(DtlsServer AOwner, TElSocket ASocket) : base(AOwner, true)
		{
			FSocket = ASocket;
			SBUtils.__Global.SetLength(ref ReceiveBuffer, 10240);
		}


		public override MetaClass GetMetaClass()
		{
			return SocketIoThread.SocketIoThreadMeta.Instance62;
		}


		public class SocketIoThreadMeta : WorkerThread.WorkerThreadMeta
		{
			public static readonly SocketIoThread.SocketIoThreadMeta Instance62;

			protected internal SocketIoThreadMeta() : base()
			{
			}


			static SocketIoThreadMeta()
			{
				Instance62 = new SocketIoThread.SocketIoThreadMeta();
			}


			public override Type ActualType()
			{
				return typeof(SocketIoThread);
			}


			public object Create(DtlsServer AOwner, TElSocket ASocket)
			{
				return new SocketIoThread(AOwner, ASocket);
			}
		}
	}
	public class DispatchThread : WorkerThread
	{
		protected internal override void Cleanup()
		{
		}


		protected internal override void ProcessCycle()
		{
			DispatchThread __self = this;
			OutgoingMessage Message;
			DtlsServerSession UDPPeer;
			// This thread is created without auto re-signal, so once signalled it stays in this
			// loop until terminated, sleeping 10 ms between passes.
			while (!__self.Terminated)
			{
				Message = __self.Owner.ReceivePacket();
				if (Message != null)
				{
					// The label and sequence number select the session, and the message is
					// disposed once its payload has been processed.
					UDPPeer = __self.Owner.GetOrAddClient(Message.LabelText, Message.SequenceNumber);
					UDPPeer.ProcessInput(Message.Payload);
					object TempObj = Message;
					ValueUtilities.DisposeAndNull(ref TempObj);
					Message = (OutgoingMessage)TempObj;
				}
				if (__self.Terminated)
					break;
				// Deleted clients are cleared on every pass, even when no packet arrived.
				__self.Owner.ClearDeletedClients();
				Thread.Sleep(10);
			}
		}


		public DispatchThread(DtlsServer AOwner) : base(AOwner, false)
		{
		}


		public override MetaClass GetMetaClass()
		{
			return DispatchThread.DispatchThreadMeta.Instance51;
		}


		public class DispatchThreadMeta : WorkerThread.WorkerThreadMeta
		{
			public static readonly DispatchThread.DispatchThreadMeta Instance51;

			protected internal DispatchThreadMeta() : base()
			{
			}


			static DispatchThreadMeta()
			{
				Instance51 = new DispatchThread.DispatchThreadMeta();
			}


			public override Type ActualType()
			{
				return typeof(DispatchThread);
			}


			public object Create(DtlsServer AOwner)
			{
				return new DispatchThread(AOwner);
			}
		}
	}
	public abstract class WorkerThread : TElThread
	{
		/// <summary>
		/// When true, Execute sets wakeEvent after each cycle so that ProcessCycle repeats. When
		/// false, the thread waits for Signal.
		/// </summary>
		internal bool autoSignal;

		internal DtlsServer owner;

		internal System.Threading.ManualResetEvent wakeEvent;

		internal System.Threading.ManualResetEvent doneEvent;

		protected internal abstract void Cleanup();


		protected internal abstract void ProcessCycle();


		protected internal override void Execute()
		{
			WorkerThread __self = this;
			try
			{
				for (; ;)
				{
					__self.wakeEvent.WaitOne();
					// The event is manual-reset, so it has to be reset on waking; otherwise
					// WaitOne would return at once on every pass. A Signal that arrives during
					// ProcessCycle is kept and causes one more cycle.
					__self.wakeEvent.Reset();
					if (__self.Terminated)
						break;
					__self.ProcessCycle();
					if (__self.Terminated)
						break;
					if (__self.autoSignal)
						__self.wakeEvent.Set();
				}
			}
			finally
			{
				// This finally block runs even if ProcessCycle throws, so doneEvent is set and
				// StopAndWait does not block for good.
				__self.Cleanup();
				__self.doneEvent.Set();

			}
		}


		public WorkerThread(DtlsServer AOwner, bool ALoop) : base(true)
		{
			autoSignal = ALoop;
			owner = AOwner;
			wakeEvent = new System.Threading.ManualResetEvent(false);
			doneEvent = new System.Threading.ManualResetEvent(false);
			// The thread starts only after both events exist, because Execute waits on wakeEvent
			// at once.
			Resume();
		}


		public void Dispose()
		{
			WorkerThread __self = this;
			// The thread is stopped first because it still waits on both events; disposing them
			// while it runs would break those waits.
			__self.StopAndWait();
			object TempObj = wakeEvent;
			ValueUtilities.DisposeAndNull(ref TempObj);
			wakeEvent = (System.Threading.ManualResetEvent)TempObj;
			TempObj = doneEvent;
			ValueUtilities.DisposeAndNull(ref TempObj);
			doneEvent = (System.Threading.ManualResetEvent)TempObj;
			owner = null;
		}


		public virtual void Signal()
		{
			wakeEvent.Set();
		}


		public void StopAndWait()
		{
			WorkerThread __self = this;
			__self.Terminate();
			// Setting wakeEvent after Terminate wakes a thread blocked in WaitOne, so it sees
			// Terminated and leaves the loop.
			__self.wakeEvent.Set();
			__self.doneEvent.WaitOne();
		}


		public DtlsServer Owner
		{
			get
			{
				return owner;
			}
		}
		public override MetaClass GetMetaClass()
		{
			return WorkerThread.WorkerThreadMeta.Instance;
		}


		public class WorkerThreadMeta : TElThread.MetaClass
		{
			public static readonly WorkerThread.WorkerThreadMeta Instance;

			protected internal WorkerThreadMeta() : base()
			{
			}


			static WorkerThreadMeta()
			{
				Instance = new WorkerThread.WorkerThreadMeta();
			}


			public override Type ActualType()
			{
				return typeof(WorkerThread);
			}


			public object Create(DtlsServer ANetwork, bool ALoop)
			{
				// WorkerThread is abstract, so this meta class cannot create instances; each
				// derived meta class supplies its own Create.
				throw new Exception("abstract method");
			}
		}
	}
}
