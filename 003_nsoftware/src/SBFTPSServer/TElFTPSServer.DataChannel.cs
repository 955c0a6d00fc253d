// Written from their callers: the TElFTPSServer members that are in no first-commit partial: the data-channel
// read (ReceiveData), the download source pull (TransferDataNeeded) and the PORT command, on the fields and events the
// first-commit partials declare (modelled on ProcessCommandEPrt and the spool handling of HandleSSLServerReceive/Send).
namespace SBFTPSServer
{
	public partial class TElFTPSServer
	{
		/// <summary>
		/// Reads what the data channel has into the raw spool: FDataInSSLSpool when the channel is encrypted (the data
		/// TLS server takes it from there), else FDataInSpool. Spools grow by at least 16384 bytes.
		/// </summary>
		protected internal void ReceiveData()
		{
			byte[] buf = new byte[16384];
			int written;
			FOnDataReceive(this, ref buf, buf.Length, out written);
			if (written <= 0)
				return;
			if (FDataChannelEncrypted || FDataChannelStatus == TSBFTPSInternalConnectionStatus.fcisEstablishingSSL)
			{
				if ((FDataInSSLSpool == null ? 0 : FDataInSSLSpool.Length) < FDataInSSLSpoolLen + written)
					SBUtils.__Global.SetLength(ref FDataInSSLSpool, (int)SBUtils.__Global.Max((long)(FDataInSSLSpoolLen + written), (long)((FDataInSSLSpool == null ? 0 : FDataInSSLSpool.Length) + 16384)));
				SBBufferUtils.__Global.SBMove(buf, 0, FDataInSSLSpool, FDataInSSLSpoolLen, written);
				FDataInSSLSpoolLen += written;
			}
			else
			{
				if ((FDataInSpool == null ? 0 : FDataInSpool.Length) < FDataInSpoolLen + written)
					SBUtils.__Global.SetLength(ref FDataInSpool, (int)SBUtils.__Global.Max((long)(FDataInSpoolLen + written), (long)((FDataInSpool == null ? 0 : FDataInSpool.Length) + 16384)));
				SBBufferUtils.__Global.SBMove(buf, 0, FDataInSpool, FDataInSpoolLen, written);
				FDataInSpoolLen += written;
			}
		}

		/// <summary>
		/// Pulls the next part of a download into the transfer spool and moves it on to the data output spool. A listing
		/// (LIST/NLST/MLSD) takes its items one by one from OnFileListItemRequest, formatted as the command asks, until the
		/// handler returns a non-zero code; a file takes its bytes from OnTransferDataNeeded until it returns none.
		/// Either end finishes the source (TransferDataFinished), unless the handler already did.
		/// </summary>
		protected internal void TransferDataNeeded()
		{
			byte[] buf = null;
			int written = 0;
			if (FListInProgress)
			{
				int ec = 0;
				FTemporaryFileInfo.Reset();
				FTemporaryFileInfo.IncludedAttributes = SBStrUtils.__Global.CompareStr(FLastTransferCommand, "MLSD") == 0 ? FMLSDFileAttributes : 0;
				FOnFileListItemRequest(this, FTemporaryFileInfo, ref ec);
				if (ec == 0)
				{
					string line;
					if (SBStrUtils.__Global.CompareStr(FLastTransferCommand, "NLST") == 0)
						line = FTemporaryFileInfo.Name + "\r\n";
					else if (SBStrUtils.__Global.CompareStr(FLastTransferCommand, "MLSD") == 0)
						line = MListLineForFile(FTemporaryFileInfo);
					else
						line = ListLineForFile(FTemporaryFileInfo);
					buf = ConvertStringFromLocal(line);
					written = buf.Length;
				}
			}
			else
			{
				buf = new byte[16384];
				FOnTransferDataNeeded(this, ref buf, buf.Length, out written);
			}
			if (written > 0)
			{
				if ((FTransferSpool == null ? 0 : FTransferSpool.Length) < FTransferSpoolLen + written)
					SBUtils.__Global.SetLength(ref FTransferSpool, FTransferSpoolLen + written);
				SBBufferUtils.__Global.SBMove(buf, 0, FTransferSpool, FTransferSpoolLen, written);
				FTransferSpoolLen += written;
				if (!FTransferDataFinished)
					ProcessTransferData(false);
			}
			else if (!FTransferDataFinished)
				TransferDataFinished();
		}

		/// <summary>PORT h1,h2,h3,h4,p1,p2 (RFC 959): the IPv4 form of EPRT.</summary>
		protected internal virtual void ProcessCommandPort(string Param)
		{
			if (!FAuthenticated)
			{
				SendCommandReply("PORT", "", 530);
				return;
			}
			if (FExtPassiveOnly)
			{
				SendCommandReply("PORT", "", 550);
				return;
			}
			string[] parts = SBStrUtils.__Global.StringSplit(Param ?? "", ',', true);
			int[] val = new int[6];
			if (parts.Length != 6)
			{
				SendCommandReply("PORT", "", 501);
				return;
			}
			for (int i = 0; i < 6; i++)
			{
				if (!SBStrUtils.__Global.TryStrToInt(parts[i].Trim(), out val[i]) || val[i] < 0 || val[i] > 255)
				{
					SendCommandReply("PORT", "", 501);
					return;
				}
			}
			int port = val[4] * 256 + val[5];
			if (port < 1)
			{
				SendCommandReply("PORT", "", 501);
				return;
			}
			bool success = false;
			if (FOnDataPortChange != null)
				FOnDataPortChange(this, val[0] + "." + val[1] + "." + val[2] + "." + val[3], port, ref success);
			if (!success)
			{
				SendCommandReply("PORT", "", 425);
				return;
			}
			FPassiveMode = false;
			SendCommandReply("PORT", "", 200);
		}
	}
}
