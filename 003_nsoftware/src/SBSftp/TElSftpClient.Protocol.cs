// Written from its callers: the SFTP protocol core of TElSftpClient, absent from every file of the first commit
// (the first-commit partials hold the request queues, the transfer/removal manager handlers, the text-mode caches and the
// tunnel handlers). SFTP version 3 (draft-ietf-secsh-filexfer-02): the INIT/VERSION handshake, the packet parser
// AnalizeBuffer with its STATUS/HANDLE/DATA/ATTRS/VERSION replies, the requests the transfer and removal managers send
// (SendRead/SendWrite/SendRemoveFile) and the synchronous calls TElSftpStream makes, which wait through MessageLoop.
// Status codes are reported as 119808 + the SSH_FX_ code, as the first-commit transfer manager does.
using System;
using SBSftpCommon;
using SBSSHCommon;

namespace SBSftp
{
	public partial class TElSftpClient
	{
		const byte SSH_FXP_INIT = 1, SSH_FXP_VERSION = 2, SSH_FXP_OPEN = 3, SSH_FXP_CLOSE = 4, SSH_FXP_READ = 5, SSH_FXP_WRITE = 6,
			SSH_FXP_FSTAT = 8, SSH_FXP_REMOVE = 13, SSH_FXP_STATUS = 101, SSH_FXP_HANDLE = 102, SSH_FXP_DATA = 103, SSH_FXP_ATTRS = 105;
		const int SSH_FX_EOF = 1, StatusErrorBase = 119808;

		public TElSftpClient() : base()
		{
			FRequests = new SBLists.ArrayList();
			FOpenRequests = new SBLists.ArrayList();
			FTextHandles = new SBLists.ArrayList();
			FTransfers = new SBLists.ArrayList();
			FSFTPExt = new SBLists.ArrayList();
			FTransferCS = new SBSharedResource.TElSharedResource();
			FOutBuffer = new byte[0];
			FVersion = 3;
			FUseUTF8 = true;
			FUploadBlockSize = 32768;
			FDownloadBlockSize = 32768;
			FPipelineLength = 4;
			FNewLineConvention = SBConstants.__Global.CRLFByteArray;
			FLocalNewLineConvention = SBConstants.__Global.CRLFByteArray;
		}

		/// <summary>The SSH tunnel (a "sftp" subsystem) the client runs over.</summary>
		public TElCustomSSHTunnel Tunnel
		{
			get { return FTunnel; }
			set
			{
				FTunnel = value;
				FTunnel.OnOpen += HandleTunnelOpen;
				FTunnel.OnClose += HandleTunnelClose;
				FTunnel.OnError += HandleTunnelError;
			}
		}

		public bool Active { get { return FActive; } }
		public short Version { get { return FVersion; } }
		/// <summary>When set, requests complete before the call returns: the caller's MessageLoop is run until the reply arrives.</summary>
		public bool SynchronousMode { get { return FSynchronousMode; } set { FSynchronousMode = value; } }
		public TSBSftpMessageLoopEvent MessageLoop { get { return FMessageLoop; } set { FMessageLoop = value; } }
		public event SBTypes.TNotifyEvent OnOpenConnection
		{
			add { FOnOpenConnection = (SBTypes.TNotifyEvent)Delegate.Combine(FOnOpenConnection, value); }
			remove { FOnOpenConnection = (SBTypes.TNotifyEvent)Delegate.Remove(FOnOpenConnection, value); }
		}

		#region packets

		static byte[] U32(long V) { return SBBufferUtils.__Global.GetByteArrayFromDWordBE((uint)V); }
		static byte[] Str(byte[] B) { return SBSSHUtils.__Global.WriteString(B ?? new byte[0], false); }

		/// <summary>Sends one packet (uint32 length, type, then the parts).</summary>
		void SendPacket(byte Type, params byte[][] Parts)
		{
			byte[] Body = SBBufferUtils.__Global.SBConcatMultipleArrays(Parts);
			byte[] Packet = SBBufferUtils.__Global.SBConcatArrays(U32(Body.Length + 1), new byte[] { Type }, Body);
			DoSend(Packet, 0, Packet.Length);
		}

		/// <summary>Sends a request with the next id (remembered with its type for the reply); returns the id.</summary>
		uint SendRequest(byte Type, params byte[][] Parts)
		{
			uint Id = FCurrentID++;
			TSBSftpRequestInfo Request = new TSBSftpRequestInfo();
			Request.Id = Id;
			Request.Request = Type;
			PushRequest(Request);
			byte[][] All = new byte[Parts.Length + 1][];
			All[0] = U32(Id);
			Array.Copy(Parts, 0, All, 1, Parts.Length);
			SendPacket(Type, All);
			return Id;
		}

		/// <summary>The protocol start: SSH_FXP_INIT with the version asked for.</summary>
		protected internal void OpenInternal()
		{
			FInBufferIndex = 0;
			SendPacket(SSH_FXP_INIT, U32(FVersion));
		}

		protected internal void SendRead(byte[] Handle, long Offset, int Reserved, int Size, int Flags)
		{
			SendRequest(SSH_FXP_READ, Str(Handle), SBBufferUtils.__Global.GetByteArrayFromInt64BE(Offset), U32(Size));
		}

		protected internal void SendWrite(byte[] Handle, long Offset, byte[] Buffer, int StartIndex, int Size, ref uint Id)
		{
			Id = SendRequest(SSH_FXP_WRITE, Str(Handle), SBBufferUtils.__Global.GetByteArrayFromInt64BE(Offset), Str(SBBufferUtils.__Global.CloneArray(Buffer, StartIndex, Size)));
		}

		protected internal void SendRemoveFile(byte[] Name, ref uint Id)
		{
			Id = SendRequest(SSH_FXP_REMOVE, Str(Name));
		}

		/// <summary>Parses the complete packets received so far and hands each reply to its request.</summary>
		protected internal void AnalizeBuffer()
		{
			while (FInBufferIndex >= 4)
			{
				int Len = (int)SBSSHUtils.__Global.ReadLength(FInBuffer, 0, FInBufferIndex);
				if (FInBufferIndex < 4 + Len)
					return;
				byte[] P = SBBufferUtils.__Global.CloneArray(FInBuffer, 4, Len);
				SBBufferUtils.__Global.SBMove(FInBuffer, 4 + Len, FInBuffer, 0, FInBufferIndex - 4 - Len);
				FInBufferIndex -= 4 + Len;
				try
				{
					ParseReply(P);
				}
				catch (SBBaseClasses.ESecureBlackboxError E)
				{
					DoError(120845, "Invalid packet: " + E.Message);
				}
			}
		}

		void ParseReply(byte[] P)
		{
			if (P[0] == SSH_FXP_VERSION)
			{
				FSFTPVersion = SBSSHUtils.__Global.ReadLength(P, 1, P.Length);
				FSelectedVersion = (short)FSFTPVersion;
				FVersion = FSelectedVersion;
				for (int i = 5; i < P.Length; )
				{
					TSBSftpExtendedAttribute Ext = new TSBSftpExtendedAttribute();
					Ext.ExtType = SBSSHUtils.__Global.ReadBuffer(P, i, P.Length);
					i += 4 + Ext.ExtType.Length;
					Ext.ExtData = SBSSHUtils.__Global.ReadBuffer(P, i, P.Length);
					i += 4 + Ext.ExtData.Length;
					FSFTPExt.Add(Ext);
				}
				DoOpenConnection();
				return;
			}
			uint Id = SBSSHUtils.__Global.ReadLength(P, 1, P.Length);
			switch (P[0])
			{
				case SSH_FXP_STATUS:
				{
					int Code = (int)SBSSHUtils.__Global.ReadLength(P, 5, P.Length);
					string Message = P.Length >= 13 ? SBStrUtils.__Global.UTF8ToStr(SBSSHUtils.__Global.ReadBuffer(P, 9, P.Length)) : "";
					for (int i = 0; i < FTransfers.Count; i++)
						if (((TElSftpTransferManager)FTransfers[i]).ProcessStatus(Id, Code, Message))
							return;
					if (FRemovalManager != null && FRemovalManager.ProcessStatus(Id, Code, Message))
						return;
					TSBSftpRequestInfo Request;
					PopRequest(Id, out Request);
					if (Code == 0)
						DoSuccess(Message);
					else
						DoError(StatusErrorBase + Code, Message);
					break;
				}
				case SSH_FXP_HANDLE:
				{
					TSBSftpRequestInfo Request;
					PopRequest(Id, out Request);
					int Modes = 0;
					PopOpenRequest(ref Modes);
					DoOpenFile(SBSSHUtils.__Global.ReadBuffer(P, 5, P.Length));
					break;
				}
				case SSH_FXP_DATA:
				{
					int Size = (int)SBSSHUtils.__Global.ReadLength(P, 5, P.Length);
					for (int i = 0; i < FTransfers.Count; i++)
						if (((TElSftpTransferManager)FTransfers[i]).ProcessData(Id, P, 9, Size))
							return;
					break;
				}
				case SSH_FXP_ATTRS:
				{
					TSBSftpRequestInfo Request;
					PopRequest(Id, out Request);
					TElSftpFileAttributes Attributes = new TElSftpFileAttributes();
					Attributes.LoadFromBuffer(SBBufferUtils.__Global.CloneArray(P, 5, P.Length - 5), P.Length - 5, (int)FSFTPVersion);
					FLastSyncAttributes = Attributes;
					if (FOnFileAttributes != null)
						FOnFileAttributes(this, Attributes);
					if (FSynchronousMode)
					{
						FLastSyncError = 0;
						FSyncRequestComplete = FSyncRequest;
					}
					break;
				}
				case SSH_FXP_NAME:
					ParseName(P, Id);
					break;
				case SSH_FXP_EXTENDED_REPLY:
					ParseExtendedReply(P, Id);
					break;
				default:
					DoError(120845, "Unexpected reply " + P[0]);
					break;
			}
		}

		#endregion

		#region events and synchronous calls

		protected internal void DoSuccess(string Comment)
		{
			if (FOnSuccess != null && !FSynchronousMode)
				FOnSuccess(this, Comment);
			if (FSynchronousMode)
			{
				FLastSyncError = 0;
				FLastSyncComment = Comment;
				FSyncRequestComplete = FSyncRequest;
			}
		}

		protected internal void DoCloseConnection()
		{
			bool WasActive = FActive;
			FActive = false;
			if (WasActive && FOnCloseConnection != null)
				FOnCloseConnection(this);
		}

		/// <summary>The block size and the number of blocks in flight for a transfer.</summary>
		protected internal void GetEffectiveBlockSize(TSBSftpTransferDirection Direction, bool TextMode, ref int BlockSize, ref int Pipeline)
		{
			BlockSize = Direction == TSBSftpTransferDirection.tdUpload ? FUploadBlockSize : FDownloadBlockSize;
			Pipeline = TextMode ? 1 : Math.Max(1, FPipelineLength);
		}

		void BeginSync(TElSftpOperation Operation)
		{
			if (!FActive)
				throw new EElSFTPError(120844, "The SFTP session is not open");
			FSyncRequest = Operation;
			FSyncRequestComplete = TElSftpOperation.soNone;
			FLastSyncError = 0;
			FLastSyncComment = "";
		}

		/// <summary>Runs the message loop until the pending request completes; its error raises.</summary>
		void WaitSync(params int[] Accepted)
		{
			while (FSyncRequestComplete != FSyncRequest)
				if (!FActive || FMessageLoop == null || !FMessageLoop())
				{
					FSyncRequest = TElSftpOperation.soNone;
					throw new EElSFTPError(120844, "Connection closed by lower level protocol");
				}
			FSyncRequest = TElSftpOperation.soNone;
			if (FLastSyncError != 0 && Array.IndexOf(Accepted, FLastSyncError) < 0)
				throw new EElSFTPError(FLastSyncError, FLastSyncComment);
		}

		protected internal byte[] OpenFileSync(string Filename, int Modes, TElSftpFileAttributes Attributes)
		{
			BeginSync(TElSftpOperation.soOpenFile);
			PushOpenRequest(Modes);
			SendRequest(SSH_FXP_OPEN, Str(EncodeString(Filename)), U32(Modes & 0x3F), (Attributes ?? new TElSftpFileAttributes()).SaveToBuffer((int)FSFTPVersion));
			WaitSync();
			return FLastSyncHandle;
		}

		protected internal void CloseHandleSync(byte[] Handle)
		{
			BeginSync(TElSftpOperation.soCloseHandle);
			SendRequest(SSH_FXP_CLOSE, Str(Handle));
			WaitSync();
		}

		protected internal void RequestAttributesSync(byte[] Handle)
		{
			BeginSync(TElSftpOperation.soRequestAttributes);
			SendRequest(SSH_FXP_FSTAT, Str(Handle));
			WaitSync();
		}

		/// <summary>Reads up to Count bytes at Offset into Buffer[StartIndex..]; fewer at the end of the file.</summary>
		protected internal int ReadSync(byte[] Handle, long Offset, byte[] Buffer, int StartIndex, int Count)
		{
			BeginSync(TElSftpOperation.soRead);
			FReceivedSize = 0;
			PrepareTransfer(Handle, Offset, ref Buffer, StartIndex, Count, TSBSftpTransferDirection.tdDownload).Run();
			WaitSync(StatusErrorBase + SSH_FX_EOF);
			return (int)FReceivedSize;
		}

		protected internal void WriteSync(byte[] Handle, long Offset, byte[] Buffer, int StartIndex, int Count)
		{
			BeginSync(TElSftpOperation.soWrite);
			PrepareTransfer(Handle, Offset, ref Buffer, StartIndex, Count, TSBSftpTransferDirection.tdUpload).Run();
			WaitSync();
		}

		#endregion
	}
}
