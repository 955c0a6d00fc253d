/*
 * A client-side SSH channel that sends tunnel data through its parent TElSSHClient while
 * respecting the remote flow-control window. On protocol version 2, bytes that do not fit in
 * WindowSize, or any bytes sent while key exchange is active, are appended to FWindowBuffer. Later
 * SendData calls flush that buffer first, before any new bytes. Every send takes the parent's
 * shared resource as a writer and releases it in a finally block, so buffer and window updates
 * never interleave with other writers. On version 1 data goes straight to the parent with no
 * window accounting. Most other members pass through to the base tunnel connection.
 */
using System;

using SBCustomCertStorage;
using SBSSHCommon;
using SBSSHClient;
using SBSSHConstants;
using SBSSHKeyStorage;
using SBBufferUtils;
using SBConstants;
using SBRandom;
using SBSSHUtils;
using SBSymmetricCrypto;
using SBUtils;
using SBX509;


namespace SBSSHClient
{
	/// <summary>
	/// Accessor overrides and properties below forward to the base class. The send paths and
	/// GetHasUnsentData cast Parent to TElSSHClient, so they expect a client as parent.
	/// </summary>
	public class TElSSHClientTunnelConnection : SBSSHCommon.TElSSHTunnelConnection
{
	/// <summary>
	/// Exposed read-only through ExtendedDataType. It is set to 0 in the constructor and not
	/// changed by any code shown here.
	/// </summary>
	protected internal int FExtDataType;

	protected internal override void DoClose(TSSHCloseType CloseType) => base.DoClose(CloseType);

	protected internal override void DoWindowChanged(int Cols, int Rows, int Width, int Height) => base.DoWindowChanged(Cols, Rows, Width, Height);

	protected internal override TSSHCloseType GetCloseType() {
		return base.GetCloseType();
	}

	protected internal override bool GetCloseWhenDataIsSent() {
		return base.GetCloseWhenDataIsSent();
	}

	protected internal override bool GetSendEOFWhenDataIsSent() {
		return base.GetSendEOFWhenDataIsSent();
	}

	protected internal override int GetInternalState() {
		return base.GetInternalState();
	}

	protected internal override int GetInternalType() {
		return base.GetInternalType();
	}

	protected internal override int GetLocalChannel() {
		return base.GetLocalChannel();
	}

	protected internal override bool GetLocalChannelClosed() {
		return base.GetLocalChannelClosed();
	}

	protected internal override int GetLocalWindowSize() {
		return base.GetLocalWindowSize();
	}

	protected internal override SBSSHCommon.TElSSHClass GetParent() {
		return base.GetParent();
	}

	protected internal override int GetRemoteChannel() {
		return base.GetRemoteChannel();
	}

	protected internal override bool GetRemoteChannelClosed() {
		return base.GetRemoteChannelClosed();
	}

	protected internal override uint GetWindowSize() {
		return base.GetWindowSize();
	}

	protected internal override int GetMaxPacketSize() {
		return base.GetMaxPacketSize();
	}

	protected internal override void SetCloseType(TSSHCloseType Value) => base.SetCloseType(Value);

	protected internal override void SetCloseWhenDataIsSent(bool Value) => base.SetCloseWhenDataIsSent(Value);

	protected internal override void SetSendEOFWhenDataIsSent(bool Value) => base.SetSendEOFWhenDataIsSent(Value);

	protected internal override void SetExitMessage(string Value) => base.SetExitMessage(Value);

	protected internal override void SetExitSignal(string Value) => base.SetExitSignal(Value);

	protected internal override void SetExitStatus(int Value) => base.SetExitStatus(Value);

	protected internal override void SetInternalState(int Value) => base.SetInternalState(Value);

	protected internal override void SetInternalType(int Value) => base.SetInternalType(Value);

	protected internal override void SetLocalChannel(int Value) => base.SetLocalChannel(Value);

	protected internal override void SetLocalChannelClosed(bool Value) => base.SetLocalChannelClosed(Value);

	protected internal override void SetLocalWindowSize(int Value) => base.SetLocalWindowSize(Value);

	protected internal override void SetParent(SBSSHCommon.TElSSHClass Value) => base.SetParent(Value);

	protected internal override void SetRemoteChannel(int Value) => base.SetRemoteChannel(Value);

	protected internal override void SetRemoteChannelClosed(bool Value) => base.SetRemoteChannelClosed(Value);

	protected internal override void SetWindowBufferLength(int NewLength) => base.SetWindowBufferLength(NewLength);

	protected internal override void SetWindowSize(uint Value) => base.SetWindowSize(Value);

	protected internal override void SetMaxPacketSize(int Value) => base.SetMaxPacketSize(Value);

	/// <summary>
	/// Reads the buffered length under the parent's write lock, so a concurrent SendData cannot be
	/// halfway through moving bytes while the length is read. True means some bytes are still
	/// waiting for window space.
	/// </summary>
	protected internal override bool GetHasUnsentData() {
		TElSSHClientTunnelConnection Self = this;
		(Self.Parent as TElSSHClient).GetSharedResource().WaitToWrite();
		try {
			return GetWindowBufferLength() > 0;
		}
		finally {
			(Self.Parent as TElSSHClient).GetSharedResource().Done();
		}
	}

	public override int GetWindowBufferLength() {
		return base.GetWindowBufferLength();
	}

	protected internal override void DoData(byte[] Buffer) => base.DoData(Buffer);

	protected internal override void DoExtendedData(byte[] Buffer) => base.DoExtendedData(Buffer);

	protected internal TElSSHClass Parent { get { return GetParent(); } set { SetParent(value); } }
	protected internal int LocalChannel { get { return GetLocalChannel(); } set { SetLocalChannel(value); } }
	protected internal int RemoteChannel { get { return GetRemoteChannel(); } set { SetRemoteChannel(value); } }
	protected internal bool LocalChannelClosed { get { return GetLocalChannelClosed(); } set { SetLocalChannelClosed(value); } }
	protected internal bool RemoteChannelClosed { get { return GetRemoteChannelClosed(); } set { SetRemoteChannelClosed(value); } }
	protected internal int InternalType { get { return GetInternalType(); } set { SetInternalType(value); } }
	protected internal int InternalState { get { return GetInternalState(); } set { SetInternalState(value); } }
	protected internal int ExitStatus { set { SetExitStatus(value); } }
	protected internal string ExitSignal { set { SetExitSignal(value); } }
	protected internal string ExitMessage { set { SetExitMessage(value); } }
	protected internal TSSHCloseType CloseType { get { return GetCloseType(); } set { SetCloseType(value); } }
	protected internal uint WindowSize { get { return GetWindowSize(); } set { SetWindowSize(value); } }
	protected internal int MaxPacketSize { get { return GetMaxPacketSize(); } set { SetMaxPacketSize(value); } }
	protected internal int LocalWindowSize { get { return GetLocalWindowSize(); } set { SetLocalWindowSize(value); } }
	protected internal bool CloseWhenDataIsSent { get { return GetCloseWhenDataIsSent(); } set { SetCloseWhenDataIsSent(value); } }
	protected internal bool SendEOFWhenDataIsSent { get { return GetSendEOFWhenDataIsSent(); } set { SetSendEOFWhenDataIsSent(value); } }

	/// <summary>
	/// Sends the whole array. A null buffer becomes a zero-length send, which still runs the flush,
	/// EOF and close checks of the three-argument overload.
	/// </summary>
	public override void SendData(byte[] Buffer) {
		byte[] tempBuf_0 = Buffer;
		int tempLen_0 = 0;
		byte[] tempObj_1 = Buffer;
		SendData(tempBuf_0,tempLen_0,((tempObj_1!=null) ? (((Array)tempObj_1).Length): (0)));
	}

	/// <summary>
	/// FLockFlag stays true for the whole call. If FDirtyFlag becomes true before the call ends,
	/// the outer finally disposes the object, after the shared resource has already been released.
	/// </summary>
	public override void SendData(byte[] Buffer, int Offset, int Size) {
		TElSSHClientTunnelConnection Self = this;
		FDirtyFlag = false;
		FLockFlag = true;
		try {
			// A closed end or an EOF already sent drops the data silently, without buffering it.
			if (Self.LocalChannelClosed || Self.RemoteChannelClosed || Self.EOFSent) {
				return;
			}

		(Self.Parent as TElSSHClient).GetSharedResource().WaitToWrite();
		try {
			if ((Self.Parent as TElSSHClient).Version == 2) {
				// Bytes sent during key exchange are not counted against the window. They wait in
				// FWindowBuffer until a later SendData call runs with key exchange inactive.
				if (!(Self.Parent as TElSSHClient).GetIsKexActive()) {
					// Older buffered bytes go first to keep stream order. Example: 10 bytes
					// buffered and WindowSize 4 send 4, shift the other 6 to the front, and leave
					// WindowSize at 0.
					if (GetWindowBufferLength() > 0) {
						uint toSend = SBUtils.__Global.Min((uint)GetWindowBufferLength(), Self.WindowSize);
						if (toSend > 0) {
							(Self.Parent as TElSSHClient).SendTunnelData(Self.RemoteChannel, FWindowBuffer, 0, (int)toSend);
							SBBufferUtils.__Global.SBMove(FWindowBuffer, (int)toSend, FWindowBuffer, 0, GetWindowBufferLength() - (int)toSend);
							SetWindowBufferLength(GetWindowBufferLength() - (int)toSend);
							Self.WindowSize -= toSend;
						}
					}
					// Whatever window is left is spent on the new data. Continuing the example,
					// with WindowSize 0 and Size 5, nothing is sent here and all 5 bytes are
					// appended, making the buffer 11 bytes.
					uint windowAvail = SBUtils.__Global.Min((uint)Size, Self.WindowSize);
					if (windowAvail > 0) {
						(Self.Parent as TElSSHClient).SendTunnelData(Self.RemoteChannel, Buffer, Offset, (int)windowAvail);
						Self.WindowSize -= windowAvail;
					}
					// The unsent tail (Size minus windowAvail) is grown into the buffer first and
					// then copied after the bytes that were already there.
					if (Size != (int)windowAvail) {
						uint oldBufLen = (uint) GetWindowBufferLength();
						SetWindowBufferLength((int)(oldBufLen + Size - windowAvail));
						SBBufferUtils.__Global.SBMove(Buffer, Offset + (int)windowAvail, FWindowBuffer, (int)oldBufLen, Size - (int)windowAvail);
					}
					// EOF and close only happen once the buffer is empty, so queued data is never
					// cut off. EOFSent then makes later sends return early.
					if (Self.SendEOFWhenDataIsSent && GetWindowBufferLength() == 0) {
						(Self.Parent as TElSSHClient).SendTunnelEOF(Self.RemoteChannel);
						EOFSent = true;
					}
					if (Self.CloseWhenDataIsSent && GetWindowBufferLength() == 0) {
						// The close event is raised before the parent closes the tunnel.
						DoClose(TSSHCloseType.ctReturn);
						(Self.Parent as TElSSHClient).CloseTunnel(this, false);
					}
				}
				else {
					// Key exchange is active, so every new byte is queued and none is sent. The
					// EOF and close checks are skipped until a later call finds the buffer
					// drained.
					uint oldBufLen = (uint)GetWindowBufferLength();
					SetWindowBufferLength((int)(oldBufLen + Size));
					SBBufferUtils.__Global.SBMove(Buffer, Offset, FWindowBuffer, (int)oldBufLen, Size);
				}
			}
			else {
				(Self.Parent as TElSSHClient).SendTunnelData(Self.RemoteChannel, Buffer, Offset, Size);
			}
		}
		finally {
		(Self.Parent as TElSSHClient).GetSharedResource().Done();
		}
		
		}
		finally {
			FLockFlag = false;
			if (FDirtyFlag) {
				Self.Dispose();
			}
		}
	}

	/// <summary>
	/// Sends Buffer1's range and then Buffer2's range as one stream. It uses the same locking,
	/// flush, buffering and EOF/close rules as the single-buffer overload.
	/// </summary>
	public override void SendData(byte[] Buffer1, int Offset1, int Size1, byte[] Buffer2, int Offset2, int Size2) {
		TElSSHClientTunnelConnection Self = this;
		FDirtyFlag = false;
		FLockFlag = true;
		try {
			if (Self.LocalChannelClosed || Self.RemoteChannelClosed || Self.EOFSent) {
				return;
			}

		// The combined length of both ranges decides how much fits in the window.
		uint fullSize = (uint)(Size1 + Size2);
		(Self.Parent as TElSSHClient).GetSharedResource().WaitToWrite();
		try {
			if ((Self.Parent as TElSSHClient).Version == 2) {
				uint toSend;
				uint toSend1;
				uint toSend2;
				uint oldBufLen;
				if (!(Self.Parent as TElSSHClient).GetIsKexActive()) {
					if (GetWindowBufferLength() > 0) {
						toSend = SBUtils.__Global.Min((uint)GetWindowBufferLength(), Self.WindowSize);
						if (toSend > 0) {
							(Self.Parent as TElSSHClient).SendTunnelData(Self.RemoteChannel, FWindowBuffer, 0, (int)toSend);
							SBBufferUtils.__Global.SBMove(FWindowBuffer, (int)toSend, FWindowBuffer, 0, GetWindowBufferLength() - (int)toSend);
							SetWindowBufferLength(GetWindowBufferLength() - (int)toSend);
							Self.WindowSize -= toSend;
						}
					}
					// The window share is split with Buffer1 first. Example: Size1 3, Size2 5 and
					// window 6 give toSend1 3 and toSend2 3, so 2 bytes of Buffer2 remain to
					// buffer.
					toSend = SBUtils.__Global.Min(fullSize, Self.WindowSize);
					if (toSend > 0) {
						if (toSend <= Size1) {
							toSend1 = toSend;
							toSend2 = 0;
						}
						else {
							toSend1 = (uint)Size1;
							toSend2 = (uint)(toSend - Size1);
						}
						(Self.Parent as TElSSHClient).SendTunnelData2(Self.RemoteChannel, Buffer1, Offset1, (int)toSend1, Buffer2, Offset2, (int)toSend2);
						Self.WindowSize -= toSend;
					}
					else {
						// With no window, both counts stay 0, so both ranges are queued in full
						// below.
						toSend1 = 0;
						toSend2 = 0;
					}
					// The leftover of Buffer1 is appended before the leftover of Buffer2, and
					// oldBufLen is advanced between the two copies so they sit back to back in the
					// buffer.
					if (fullSize != toSend) {
						oldBufLen = (uint) GetWindowBufferLength();
						SetWindowBufferLength((int)(oldBufLen + fullSize - toSend));
						if (toSend1 != Size1 && Size1 > 0) {
							SBBufferUtils.__Global.SBMove(Buffer1, Offset1 + (int)toSend1, FWindowBuffer, (int)oldBufLen, Size1 - (int)toSend1);
							oldBufLen += (uint)Size1 - toSend1;
						}
						if (toSend2 != Size2 && Size2 != 0) {
							SBBufferUtils.__Global.SBMove(Buffer2, Offset2 + (int)toSend2, FWindowBuffer, (int)oldBufLen, Size2 - (int)toSend2);
						}
					}
					if (Self.SendEOFWhenDataIsSent && GetWindowBufferLength() == 0) {
						(Self.Parent as TElSSHClient).SendTunnelEOF(Self.RemoteChannel);
						EOFSent = true;
					}
					if (Self.CloseWhenDataIsSent && GetWindowBufferLength() == 0) {
						DoClose(TSSHCloseType.ctReturn);
						(Self.Parent as TElSSHClient).CloseTunnel(this, false);
					}
				}
				else {
					// Key exchange is active, so both ranges are queued whole, with Buffer2 placed
					// right after Buffer1's Size1 bytes.
					oldBufLen = (uint) GetWindowBufferLength();
					SetWindowBufferLength((int)(oldBufLen + fullSize));
					SBBufferUtils.__Global.SBMove(Buffer1, Offset1, FWindowBuffer, (int)oldBufLen, Size1);
					SBBufferUtils.__Global.SBMove(Buffer2, Offset2, FWindowBuffer, (int)oldBufLen + Size1, Size2);
				}
			}
			else {
				(Self.Parent as TElSSHClient).SendTunnelData2(Self.RemoteChannel, Buffer1, Offset1, Size1, Buffer2, Offset2, Size2);
			}
		}
		finally {
		(Self.Parent as TElSSHClient).GetSharedResource().Done();
		}
		
		}
		finally {
			FLockFlag = false;
			if (FDirtyFlag) {
				Self.Dispose();
			}
		}
	}

	/// <summary>
	/// Wraps the whole array as a range, with null giving size 0. The three-argument overload below
	/// it has an empty body.
	/// </summary>
	public override void SendExtendedData(byte[] Buffer) {
		byte[] tempBuf_0 = Buffer;
		int tempLen_0 = 0;
		byte[] tempObj_1 = Buffer;
		SendExtendedData(tempBuf_0,tempLen_0,((tempObj_1!=null) ? (((Array)tempObj_1).Length): (0)));
	}

	public override void SendExtendedData(byte[] Buffer, int Offset, int Size) {
	}

	/// <summary>
	/// True only when both channel ends are open, no EOF has been sent, and fewer bytes are queued
	/// than the current window allows. Once the queued bytes reach the window, this returns false.
	/// </summary>
	public override bool CanSend() {
		TElSSHClientTunnelConnection Self = this;
		return ((!Self.LocalChannelClosed && !Self.RemoteChannelClosed) && (uint)(GetWindowBufferLength()) < Self.WindowSize) && !Self.EOFSent;
	}

	public int ExtendedDataType { get { return FExtDataType; } }

	public override SBSSHCommon.TElSSHTunnelConnection.MetaClass GetMetaClass() {
		return MetaClass.Instance;
	}

	public TElSSHClientTunnelConnection() : base() {
		FExtDataType = 0;
	}

	public new class MetaClass : SBSSHCommon.TElSSHTunnelConnection.MetaClass 
	{
		public static readonly MetaClass Instance = new MetaClass();

		
		protected internal MetaClass() : base()
		{
		}

		public override System.Type ActualType() {
			return typeof(TElSSHClientTunnelConnection);
		}

		public override object @new() {
			return new TElSSHClientTunnelConnection();
		}

	}

	}
}
