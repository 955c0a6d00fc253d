/*
 * Keeps the per-session state of an FTP server control connection that can run in plain text or
 * through TLS, and turns raw control-channel bytes into dispatched FTP commands. ReadCommandData
 * pulls input either by driving the command SSL server or through the OnCmdReceive event,
 * appending plain bytes to FCommandSpool. ProcessCommandData then cuts that spool at line feeds
 * and hands each line to ProcessCommand, which parses the verb and parameter and calls a
 * per-command handler or the unhandled event. SendReplyData flushes whatever FReplySpool holds
 * through OnCmdSend. USER and PASS set FUsername and FAuthenticated, which later handlers such as
 * SYST and PWD check before doing anything.
 */
using System;
using System.Globalization;

using SBBaseClasses;
using SBFTPSCommon;
using SBSSLCommon;
using SBSSLServer;

using SBUtils;
using SBDumper;

using SBTypes;
using SBX509;
using SBSSLConstants;

using SBDateUtils;
using SBStrUtils;
using SBBufferUtils;
using SBConstants;


using SBRandom;


using SBCryptoProv;
using SBWinCertStorage;

using SBCustomCertStorage;




using SBASN1Tree;

using System.IO;


using SBPKCS7Utils;
using SBPKCS12;

using SBSymmetricCrypto;
using SBPEM;

using static SBStrUtils.__Global;
using static SBUtils.__Global;
using static SBFTPSCommon.__Global;
using static SBDateUtils.__Global;
using static SBBufferUtils.__Global;
using static SBDumper.__Global;

namespace SBFTPSServer
{
	public partial class TElFTPSServer : TSBControlBase
	{
		#region Internal state fields

		protected internal bool FDisposed;
		
		protected internal bool FActive;
		/// <summary>
		/// Set by USER when the name is allowed and no password is needed, or by PASS on success;
		/// SYST and PWD answer 530 while it is false.
		/// </summary>
		protected internal bool FAuthenticated;
		protected internal bool FASCIIMode;
		protected internal bool FCurrentASCIIMode;
		protected internal bool FPassiveMode;
		protected internal bool FExtPassiveOnly;
		protected internal TElFTPSServerMessageTable FMessageTable;

		// data buffers

		protected internal byte[] FCommandSpool;
		/// <summary>
		/// SendReplyData sends the whole array in one OnCmdSend call and then empties it.
		/// </summary>
		protected internal byte[] FReplySpool;
		protected internal byte[] FReplySSLSpool;

		protected internal byte[] FDataInSpool;
		protected internal int FDataInSpoolLen;
		protected internal byte[] FDataInSSLSpool;
		protected internal int FDataInSSLSpoolLen;

		protected internal byte[] FDataOutSpool;
		protected internal int FDataOutSpoolLen;
		protected internal byte[] FDataOutSSLSpool;
		protected internal int FDataOutSSLSpoolLen;

		protected internal byte[] FTransferSpool;
		protected internal int FTransferSpoolLen;

		protected internal byte[] FTmpBuffer;

		protected internal byte[] FDataBlock;

		// state variables

		protected internal bool FDownloadInProgress;
		protected internal bool FUploadInProgress;
		protected internal bool FTransferAborted;
		protected internal bool FTransferFinished;
		protected internal bool FTransferDataFinished;
		protected internal bool FListInProgress;
		protected internal bool FListCompleted;
		protected internal bool FTransferSizeKnown;
		protected internal long FTransferSize, FAllocateSize;
		protected internal long FTransferProgress;
		/// <summary>
		/// ProcessCommand resets this to false before each command is handled.
		/// </summary>
		protected internal bool FReplySent;
		/// <summary>
		/// Empty means no accepted USER is pending; PASS then answers 503, and a failed PASS or
		/// refused USER empties it again.
		/// </summary>
		protected internal string FUsername;
		protected internal string FSystemType;
		/// <summary>
		/// Upper-cased verb of the command being processed, set before OnCommandReceived fires; PWD
		/// uses it as the key for its reply message.
		/// </summary>
		protected internal string FLastCommand;
		protected internal string FLastTransferCommand;
		protected internal int FTransferBlockSize;
		protected internal int FTransferListItems;
		/// <summary>
		/// ProcessCommand clears this and FRenameFrom when any command other than RNTO arrives, so
		/// an RNFR only counts if RNTO comes next.
		/// </summary>
		protected internal bool FWasRNFR;
		protected internal string FRenameFrom;
		
		protected internal bool FImplicitSSL;
		/// <summary>
		/// USER tests bit 1: when that bit is clear and the control channel is unencrypted, USER is
		/// refused with 534.
		/// </summary>
		protected internal int FSecurityOptions;
		protected internal bool FControlChannelEncrypted;
		/// <summary>
		/// When set and the command SSL server has gone inactive, ReadCommandData frees that server
		/// and drops the control channel back to plain reads.
		/// </summary>
		protected internal bool FClearingControlChannel;
		protected internal bool FDataChannelEncrypted;
		protected internal bool FEncryptDataChannel;

		/// <summary>
		/// Checked by ReadCommandData after reading; once set, the SSL server is closed and freed
		/// and Close is called.
		/// </summary>
		protected internal bool FControlChannelClosed;
		protected internal TSBFTPSInternalConnectionStatus FDataChannelStatus;

		// network components
		protected internal TElSSLServer FTplServer;
		protected internal TElSSLServer FCmdSSLServer;
		protected internal TElSSLServer FDataSSLServer;
 
		protected internal int FMLSDFileAttributes;
        protected internal TElFTPSServerFileInfo FTemporaryFileInfo;

        /// <summary>
        /// Selects UTF-8 instead of the default encoding in ConvertStringFromLocal and
        /// ConvertStringToLocal, and so decides how command parameters are decoded.
        /// </summary>
        protected internal bool FUseUTF8;

		protected internal TNotifyEvent FOnOpen;

		/// <summary>
		/// ReadCommandData invokes this directly on the unencrypted path, so it has to be assigned
		/// before plain control data arrives.
		/// </summary>
		protected internal TSBReceiveEvent FOnCmdReceive;

		/// <summary>
		/// SendReplyData invokes this directly whenever FReplySpool is non-empty.
		/// </summary>
		protected internal TSBSendEvent FOnCmdSend;

		protected internal TSBReceiveEvent FOnDataReceive;

		protected internal TSBSendEvent FOnDataSend;

		protected internal TSBReceiveEvent FOnTransferDataNeeded;

		protected internal TSBSendEvent FOnTransferDataAvailable;

		protected internal TSBFTPSServerTransferProgressEvent FOnTransferProgress;

		protected internal TNotifyEvent FOnTransferCompleted;

		protected internal TNotifyEvent FOnAbortTransfer;

		protected internal TNotifyEvent FOnClose;

		/// <summary>
		/// Called by USER with Allow starting false and NeedsPassword starting true; if unassigned,
		/// every name is refused.
		/// </summary>
		protected internal TSBFTPSServerUsernameReceivedEvent FOnUsernameReceived;

		/// <summary>
		/// Setting Handled to true skips all built-in processing for that command, including the
		/// RNFR reset.
		/// </summary>
		protected internal TSBFTPSServerCommandReceivedEvent FOnCommandReceived;

		/// <summary>
		/// Setting the flag to true suppresses the default 502 reply for a verb the dispatcher does
		/// not know.
		/// </summary>
		protected internal TSBFTPSServerCommandUnhandledEvent FOnCommandUnhandled;

		protected internal TSBFTPSServerCommandProcessedEvent FOnCommandProcessed;

		/// <summary>
		/// Called by PASS with Allow starting false; if unassigned, every password fails with 530.
		/// </summary>
		protected internal TSBFTPSServerPasswordAuthEvent FOnPasswordAuth;

		protected internal TSBFTPSServerBeforeSendReplyEvent FOnBeforeSendReply;

		/// <summary>
		/// PWD passes ErrorCode already non-zero, so the handler must set it to 0 for the directory
		/// to be reported.
		/// </summary>
		protected internal TSBFTPSServerDirectoryRequestEvent FOnWorkingDirectoryRequest;

		protected internal TSBFTPSServerDirectoryRequestEvent FOnMakeDirectoryRequest;

		protected internal TSBFTPSServerDirectoryRequestEvent FOnRemoveDirectoryRequest;

		protected internal TSBFTPSServerRestartTransferRequestEvent FOnRestartTransferRequest;

		protected internal TSBFTPSServerDirectoryRequestEvent FOnChangeDirectoryRequest;

		protected internal TSBFTPSServerDataPortChangeEvent FOnDataPortChange;

		protected internal TSBFTPSServerPassiveModeRequestEvent FOnPassiveModeRequest;

		protected internal TSBFTPSServerDataConnectionNeededEvent FOnDataConnectionNeeded;

		protected internal TSBFTPSServerDataConnectionCloseEvent FOnDataConnectionClose;

		protected internal TSBFTPSServerDirectoryRequestEvent FOnFileListRequest;

		protected internal TSBFTPSServerFileListItemRequestEvent FOnFileListItemRequest;

		protected internal TNotifyEvent FOnFileListCompleted;

		protected internal TSBFTPSServerInformationRequestEvent FOnStatusRequest;

		protected internal TSBFTPSServerFileRequestEvent FOnFileRetrieveRequest;

		protected internal TSBFTPSServerFileAllocateEvent FOnFileAllocate;

		protected internal TSBFTPSServerFileRequestEvent FOnFileStoreRequest;

		protected internal TSBFTPSServerFileRequestEvent FOnFileAppendRequest;

		protected internal TSBFTPSServerFileInfoNeededEvent FOnFileInfoNeeded;

		protected internal TSBFTPSServerFileRequestEvent FOnFileRemoveRequest;

		protected internal TSBFTPSServerFileRenameRequestEvent FOnFileRenameRequest;

		protected internal TSBFTPSServerEstablishSecureConnectionEvent FOnEstablishSecureConnection;

		protected internal TSBFTPSServerHostRequestEvent FOnHostRequest;

		protected internal TSBFTPSServerExtPassiveModeRequestEvent FOnExtPassiveModeRequest;

		protected internal TSBFTPSServerSiteCommandEvent FOnSiteCommand;

		protected internal TSBFTPSServerCertificateValidateEvent FOnCertificateValidate;

		protected internal TSBSSLRemoteSignEvent FOnRemoteSign;

		protected internal TSBSSLRemoteDecryptEvent FOnRemoteDecrypt;

		#endregion

		protected internal bool GetTransferInProgress()
		{
			// Only uploads and downloads count; a listing in progress does not make this true.
			return FDownloadInProgress || FUploadInProgress;
		}

		protected internal byte[] ConvertStringFromLocal(string St)
		{
			// Encodes outgoing text with UTF-8 or the default encoding depending on FUseUTF8;
			// ConvertStringToLocal is the matching decoder.
			if (FUseUTF8)
			{
				return StrToUTF8(St);
			}
			else
			{
				return StrToDefEncoding(St);
			}
		}

		protected internal string ConvertStringToLocal(byte[] St)
		{
			if (FUseUTF8)
			{
				return UTF8ToStr(St);
			}
			else
			{
				return DefEncodingToStr(St);
			}
		}

		protected internal string ListLineForFile(TElFTPSServerFileInfo FileInfo)
		{
			// Builds one Unix "ls -l" style line; a null FileInfo yields the "total 8" header line
			// instead.
			string[] months = new string[] {"Jan", "Feb", "Mar", "Apr", "May", "Jun", "Jul", "Aug", "Sep", "Oct", "Nov", "Dec"};
			string result;
			string line;
			if (FileInfo == null)
			{
				result = "total 8\r\n";
			}
			else
			{
				// Attribute bit 32 means UnixPermissions is filled in; otherwise directories and
				// files each get a fixed default permission value.
				if (FileInfo.AttributeIncluded(32))
				{
					result = UnixPermissionsToStringRwx((uint)FileInfo.UnixPermissions);
				}
				else
				{
					if (FileInfo.FileType == TSBFTPSServerFileType.fstDirectory)
					{
						result = UnixPermissionsToStringRwx(1023);
					}
					else
					{
						result = UnixPermissionsToStringRwx(511);
					}
				}
				// Link count, owner and group are fixed text; only mode, size, date and name come
				// from FileInfo.
				result = result + "    1";
				result = result + " user    ";
				result = result + " group     ";

				line = IntToStr(FileInfo.Size);
				// Size is right-aligned in 12 characters, e.g. 4096 becomes eight spaces followed
				// by "4096".
				while (line.Length < 12)
				{
					line = " " + line;
				}
				result = result + line + " ";

				// Month is 1 to 12, so Month - 1 indexes the twelve abbreviations.
				result = result + months[FileInfo.ModificationDate.Month - 1] + " ";

				line = IntToStr(FileInfo.ModificationDate.Day);
				while (line.Length < 4)
				{
					line = " " + line;
				}
				result += line;

				// Entries older than 180 days before the current UTC time show the year; newer
				// ones show the time of day instead.
				if (DateTimeBefore(FileInfo.ModificationDate, DateTimeAddDays(DateTimeUtcNow(), -180)))
				{
					result = result + " " + IntToStr(FileInfo.ModificationDate.Year) + " ";
				}
				else
				{
					// Hour and minute are zero-padded to two digits, e.g. 9:05 becomes "09:05".
					line = IntToStr(DateTimeGetHour(FileInfo.ModificationDate));
					while (line.Length < 2)
					{
						line = "0" + line;
					}
					result = result + " " + line;
					line = IntToStr(DateTimeGetMinute(FileInfo.ModificationDate));
					while (line.Length < 2)
					{
						line = "0" + line;
					}
					result = result + ":" + line + " ";
				}
				result = result + FileInfo.Name + "\r\n";
			}
			return result;
		}

		protected internal string MListLineForFile(TElFTPSServerFileInfo FileInfo)
		{
			// Builds one MLSD/MLST line of "fact=value;" pairs in a fixed order, each written only
			// when its attribute bit is set (4 type, 1 size, 8 modify, 16 create, 32 mode);
			// FileInfo must not be null. A 10-byte file with bits 4 and 1 gives
			// "type=file;size=10; name" plus CRLF.
			string mlsdLine = "";
			if (FileInfo.AttributeIncluded(4))
			{
				// A file type other than directory, file or current directory writes no type fact
				// at all.
				if (FileInfo.FileType == TSBFTPSServerFileType.fstDirectory)
				{
					mlsdLine = mlsdLine + "type=dir;";
				}
				else if (FileInfo.FileType == TSBFTPSServerFileType.fstFile)
				{
					mlsdLine = mlsdLine + "type=file;";
				}
				else if (FileInfo.FileType == TSBFTPSServerFileType.fstCurrentDirectory)
				{
					mlsdLine = mlsdLine + "type=cdir;";
				}
			}

			if (FileInfo.AttributeIncluded(1))
			{
				// Size is never written for a directory, even when bit 1 is set.
				if (FileInfo.FileType != TSBFTPSServerFileType.fstDirectory)
				{
					mlsdLine = mlsdLine + "size=" + IntToStr(FileInfo.Size) + ";";
				}
			}

			if (FileInfo.AttributeIncluded(8))
			{
				mlsdLine = mlsdLine + "modify=" + DateTimeToFTPTimeVal(FileInfo.ModificationDate) + ";";
			}

			if (FileInfo.AttributeIncluded(16))
			{
				mlsdLine = mlsdLine + "create=" + DateTimeToFTPTimeVal(FileInfo.CreationDate) + ";";
			}

			if (FileInfo.AttributeIncluded(32))
			{
				mlsdLine = mlsdLine + "UNIX.mode=" + UnixPermissionsToStringOct((uint)FileInfo.UnixPermissions) + ";";
			}

			// A single space separates the facts from the name, as MLSD requires.
			mlsdLine = mlsdLine + " " + FileInfo.Name + "\r\n";
			return mlsdLine;
		}

		// data spool reading/processing
		protected internal void ReadCommandData()
		{
			// Moves newly arrived control-channel input toward FCommandSpool; the caller then runs
			// ProcessCommandData to act on complete lines.
			TElFTPSServer Self = this;
			int Pos, Size;
			byte[] Buf = null;
			if ((Dumper() != null) && (Dumper().Level != TSBDumperDetailLevel.ddlNone))
			{
				Dumper().WriteString(TSBDumperDetailLevel.ddlDebug, Self.InternalObjectID, "FTPSServer", "SBFTPSServer", "TElFTPSServer", "ReadCommandData", "ControlChannelEncrypted: " + SBBoolToStr(FControlChannelEncrypted));
			}

			if (FControlChannelEncrypted)
			{
				// Clearing has finished once the SSL server is no longer active: the server is
				// freed and the method returns without reading, so the next call reads plain data.
				if (FClearingControlChannel && !(FCmdSSLServer.Active))
				{
                    object swapObj;
                    swapObj = FCmdSSLServer; SBUtils.__Global.FreeAndNil(ref swapObj); FCmdSSLServer = (TElSSLServer)swapObj;
					this.FControlChannelEncrypted = false;
					this.FClearingControlChannel = false;
					return;
				}
				// Lets the command SSL server consume pending encrypted input; this path does not
				// touch FCommandSpool itself.
				FCmdSSLServer.DataAvailable();
				if (FControlChannelClosed)
				{
					// The peer closed while the SSL layer was processing, so the SSL session is
					// shut down and freed before the shared Close below.
					FCmdSSLServer.Close(true);
                    object swapObj;
                    swapObj = FCmdSSLServer; SBUtils.__Global.FreeAndNil(ref swapObj); FCmdSSLServer = (TElSSLServer)swapObj;
					this.FControlChannelEncrypted = false;
				}
			}
			else
			{
				// At most 256 bytes are read per call and appended after whatever partial line the
				// spool already holds.
				Size = 256;
				Pos = FCommandSpool == null ? 0 : ((System.Array)FCommandSpool).Length;
				SetLength(ref Buf, Size);
				// The handler reports through the out parameter how many bytes it actually placed
				// in Buf; zero leaves the spool unchanged.
				FOnCmdReceive(this, ref Buf, Size, out Size);
				if (Size > 0)
				{
					SetLength(ref FCommandSpool, Pos + Size);
					SBMove(Buf, 0, FCommandSpool, Pos, Size);
				}

				if ((null != Dumper() && Dumper().Level != TSBDumperDetailLevel.ddlNone) && (Size > 0))
				{
					Dumper().WriteString(TSBDumperDetailLevel.ddlDebug, Self.InternalObjectID, "FTPSServer", "SBFTPSServer", "TElFTPSServer", "ReadCommandData", "FTPSServer: received raw (non-SSL) CMD data: " + IntToStr(Size) + " bytes");
					Dumper().WriteBinary(TSBDumperDetailLevel.ddlDebug, Self.InternalObjectID, "FTPSServer", "SBFTPSServer", "TElFTPSServer", "ReadCommandData", FCommandSpool, Pos, Size);
				}
			}
			// Runs after either path, so a close seen during plain or encrypted reading ends the
			// session.
			if (FControlChannelClosed)
			{
				Self.Close();
			}
		}

		protected internal void ProcessCommandData()
		{
			// Each line feed ends a command. The scan walks back over CR and LF bytes to find the
			// command's last byte, passes that range to ProcessCommand, then skips whitespace to
			// reach the next command. For "NOOP\r\nPW" it processes "NOOP" and keeps "PW" for
			// later.
			int LastCommandPos = 0;
			int Pos = 0;
			int Len = FCommandSpool == null ? 0 : ((System.Array)FCommandSpool).Length;
			while (Pos < Len)
			{
				if (FCommandSpool[Pos] == 10)
				{
					int LineBreakPos = Pos;
					// For an empty line such as "\r\n" the walk goes one byte before
					// LastCommandPos, giving a size of 0; ProcessCommand then sees an empty verb,
					// which ends in the unhandled path.
					while ((LineBreakPos >= LastCommandPos) && ((FCommandSpool[LineBreakPos] == 10) || (FCommandSpool[LineBreakPos] == 13)))
					{
						LineBreakPos--;
					}
					ProcessCommand(FCommandSpool, LastCommandPos, LineBreakPos - LastCommandPos + 1);
					// Pos still points at the line feed here, so this loop has to treat the line
					// feed as whitespace to move past it.
					while ((Pos < Len) && (IsWhitespace(FCommandSpool[Pos])))
					{
						Pos++;
					}
					LastCommandPos = Pos;
				}
				else
				{
					Pos++;
				}
			}
			// Moves the unfinished tail to the front and trims the array, so the next
			// ReadCommandData appends straight after it.
			if (LastCommandPos < Len)
			{
				SBMove(FCommandSpool, LastCommandPos, FCommandSpool, 0, Len - LastCommandPos);
			}
			SetLength(ref FCommandSpool, Len - LastCommandPos);
		}

		protected internal void SendReplyData()
		{
			int Count;
			Count = FReplySpool == null ? 0 : ((System.Array)FReplySpool).Length;
			// An empty spool sends nothing, so OnCmdSend is only called when a reply is waiting.
			if (Count > 0)
			{
				FOnCmdSend(this, FReplySpool);
				SetLength(ref FReplySpool, 0);
			}
		}

		// commands and replies processing

		protected internal virtual void ProcessCommand(byte[] Command, int Index, int Size)
		{
			// Parses one command line given by Index and Size within Command, then dispatches it.
			// The OnCommandReceived event gets first refusal; otherwise the upper-cased verb
			// selects a ProcessCommandXxx handler, and an unknown verb goes to OnCommandUnhandled
			// or gets 502.
			TElFTPSServer Self = this;
			
			byte[] tmp = null;
			string CommandName;
			string Param;
			int I = 0;
	
			if ((Dumper() != null) && (Dumper().Level != TSBDumperDetailLevel.ddlNone))
			{
				SetLength(ref tmp, Size);
				SBMove(Command, Index, tmp, 0, Size);
				Dumper().WriteString(TSBDumperDetailLevel.ddlDebug, Self.InternalObjectID, "FTPSServer", "SBFTPSServer", "TElFTPSServer", "ProcessCommand", "Command: " + StringOfBytes(tmp));
			}
			// skip telnet opts
			while ((Size > 0) && (Command[Index] >= 240))
			{
				Index++;
				Size--;
			}
			// taking the command name
			
			while ((I < Size) && (!IsWhitespace(Command[Index + I])))
			{
				I++;
			}
			SetLength(ref tmp, I);
			SBMove(Command, Index, tmp, 0, I);
			CommandName = StringOfBytes(tmp);
			string _cmd = CommandName;
			CommandName = _cmd.ToUpper(CultureInfo.InvariantCulture);
			// The parameter starts exactly one byte after the verb and only trailing whitespace is
			// trimmed, so "RETR  a.txt " yields the parameter " a.txt" with its leading space
			// kept.
			if (Size > I)
			{
				SetLength(ref tmp, Size - I - 1);
				SBMove(Command, Index + I + 1, tmp, 0, Size - I - 1);
				int Count = tmp == null ? 0 : ((System.Array)tmp).Length;
				I = Count;
				while ((I > 0) && IsWhitespace(tmp[I - 1]))
				{	
					I--;
				}
				SetLength(ref tmp, I);
				Param = Self.ConvertStringToLocal(tmp);
			}
			else
			{
				Param = "";
			}
			// Both are set before OnCommandReceived fires, so the event handler and any reply it
			// sends see this command as the last one.
			FReplySent = false;
			FLastCommand = CommandName;
			bool Handled;
			if (FOnCommandReceived != null)
			{
				Handled = false;
				FOnCommandReceived(this, CommandName, Param, ref Handled);
				if (Handled)
				{
					return;
				}
			}
			
			// This reset runs only for commands the event did not handle, and before dispatch so
			// that RNFR itself can set the flag again.
			if (FWasRNFR && (CompareStr(CommandName, "RNTO") != 0))
			{
				FWasRNFR = false;
				FRenameFrom = "";
			}
			// Verbs are compared exactly against the upper-cased name; each branch receives the
			// decoded, trimmed parameter.
			if (CompareStr(CommandName, "CWD") == 0)
			{
				ProcessCommandCwd(Param);
			}
			else if (CompareStr(CommandName, "PWD") == 0)
			{
				ProcessCommandPwd(Param);
			}
			else if (CompareStr(CommandName, "LIST") == 0)
			{
				ProcessCommandList(Param);
			}
			else if (CompareStr(CommandName, "DELE") == 0)
			{
				ProcessCommandDele(Param);
			}
			else if (CompareStr(CommandName, "ABOR") == 0)
			{
				ProcessCommandAbor(Param);
			}
			else if (CompareStr(CommandName, "MDTM") == 0)
			{
				ProcessCommandMdtm(Param);
			}
			else if (CompareStr(CommandName, "MKD") == 0)
			{
				ProcessCommandMkd(Param);
			}
			else if (CompareStr(CommandName, "NLST") == 0)
			{
				ProcessCommandNlst(Param);
			}
			else if (CompareStr(CommandName, "MLST") == 0)
			{
				ProcessCommandMlst(Param);
			}
			else if (CompareStr(CommandName, "MLSD") == 0)
			{
				ProcessCommandMlsd(Param);
			}
			else if (CompareStr(CommandName, "PASS") == 0)
			{
				ProcessCommandPass(Param);
			}
			else if (CompareStr(CommandName, "PASV") == 0)
			{
				ProcessCommandPasv(Param);
			}
			else if (CompareStr(CommandName, "PORT") == 0)
			{
				ProcessCommandPort(Param);
			}
			else if (CompareStr(CommandName, "QUIT") == 0)
			{
				ProcessCommandQuit(Param);
			}
			else if (CompareStr(CommandName, "RETR") == 0)
			{
				ProcessCommandRetr(Param);
			}
			else if (CompareStr(CommandName, "RMD") == 0)
			{
				ProcessCommandRmd(Param);
			}
			else if (CompareStr(CommandName, "RNFR") == 0)
			{
				ProcessCommandRnfr(Param);
			}
			else if (CompareStr(CommandName, "RNTO") == 0)
			{
				ProcessCommandRnto(Param);
			}
			else if (CompareStr(CommandName, "SIZE") == 0)
			{
				ProcessCommandSize(Param);
			}
			else if (CompareStr(CommandName, "ALLO") == 0)
			{
				ProcessCommandAllo(Param);
			}
			else if (CompareStr(CommandName, "STOR") == 0)
			{
				ProcessCommandStor(Param);
			}
			else if (CompareStr(CommandName, "APPE") == 0)
			{
				ProcessCommandAppe(Param);
			}
			else if (CompareStr(CommandName, "TYPE") == 0)
			{
				ProcessCommandType(Param);
			}
			else if (CompareStr(CommandName, "USER") == 0)
			{
				ProcessCommandUser(Param);
			}
			else if (CompareStr(CommandName, "HELP") == 0)
			{
				ProcessCommandHelp(Param);
			}
			else if (CompareStr(CommandName, "NOOP") == 0)
			{
				ProcessCommandNoop(Param);
			}
			else if (CompareStr(CommandName, "CDUP") == 0)
			{
				ProcessCommandCdup(Param);
			}
			else if (CompareStr(CommandName, "STAT") == 0)
			{
				ProcessCommandStat(Param);
			}
			else if (CompareStr(CommandName, "SYST") == 0)
			{
				ProcessCommandSyst(Param);
			}
			else if (CompareStr(CommandName, "REST") == 0)
			{
				ProcessCommandRest(Param);
			}
			else if (CompareStr(CommandName, "FEAT") == 0)
			{
				ProcessCommandFeat(Param);
			}
			else if (CompareStr(CommandName, "HOST") == 0)
			{
				ProcessCommandHost(Param);
			}
			else if (CompareStr(CommandName, "OPTS") == 0)
			{
				ProcessCommandOpts(Param);
			}
			else if (CompareStr(CommandName, "AUTH") == 0)
			{
				ProcessCommandAuth(Param);
			}
			else if (CompareStr(CommandName, "PBSZ") == 0)
			{
				ProcessCommandPbsz(Param);
			}
			else if (CompareStr(CommandName, "PROT") == 0)
			{
				ProcessCommandProt(Param);
			}
			else if (CompareStr(CommandName, "CCC") == 0)
			{
				ProcessCommandCcc(Param);
			}
		    else if (CompareStr(CommandName, "REIN") == 0)
            {
                ProcessCommandRein(Param);
            }
            else if (CompareStr(CommandName, "MODE") == 0)
			{
				ProcessCommandMode(Param);
			}
			else if (CompareStr(CommandName, "EPRT") == 0)
			{
				ProcessCommandEPrt(Param);
			}
			else if (CompareStr(CommandName, "EPSV") == 0)
			{
				ProcessCommandEPsv(Param);
			}
			else if (CompareStr(CommandName, "SITE") == 0)
			{
				ProcessCommandSite(Param);
			}
			else
			{
                // The flag starts false, so without a handler, or when the handler leaves it
                // false, the client gets 502 for the verb.
                bool unhandled = false;
				if (FOnCommandUnhandled != null)
                    FOnCommandUnhandled(this, FLastCommand, Param, ref unhandled);

                if (!unhandled)
                    Self.SendCommandReply(CommandName, Param, 502);
			}
		}

		protected internal virtual void ProcessCommandNoop(string Param)
		{
			TElFTPSServer Self = this;
			if ((Dumper() != null) && (Dumper().Level != TSBDumperDetailLevel.ddlNone))
			{
				Dumper().WriteString(TSBDumperDetailLevel.ddlDebug, Self.InternalObjectID, "FTPSServer", "SBFTPSServer", "TElFTPSServer", "ProcessCommandNoop", "Param: " + Param);
			}
			Self.SendCommandReply("NOOP", Param, 200);
		}

		protected internal virtual void ProcessCommandUser(string Param)
		{
			// An empty name gets 332, and an unencrypted control channel without bit 1 of
			// FSecurityOptions gets 534, both before OnUsernameReceived is asked.
			TElFTPSServer Self = this;
			
			bool Allow;
			bool NeedsPassword;
			if ((Dumper() != null) && (Dumper().Level != TSBDumperDetailLevel.ddlNone))
			{
				Dumper().WriteString(TSBDumperDetailLevel.ddlDebug, Self.InternalObjectID, "FTPSServer", "SBFTPSServer", "TElFTPSServer", "ProcessCommandUser", "Param: " + Param);
			}
			if ((Param == null) || (Param.Length == 0))
			{
				Self.SendCommandReply("USER", Param, 332);
				return;
			}

			if (!FControlChannelEncrypted && (1 & FSecurityOptions) == 0)
			{
				Self.SendCommandReply("USER", Param, 534);
				return;
			}
			
			Allow = false;
			NeedsPassword = true;
			if (FOnUsernameReceived != null)
			{
				FOnUsernameReceived(this, Param, ref Allow, ref NeedsPassword);
			}
			if ((Dumper() != null) && (Dumper().Level != TSBDumperDetailLevel.ddlNone))
			{
				Dumper().WriteString(TSBDumperDetailLevel.ddlDebug, Self.InternalObjectID, "FTPSServer", "SBFTPSServer", "TElFTPSServer", "ProcessCommandUser", "Allow: " + SBBoolToStr(Allow));
				Dumper().WriteString(TSBDumperDetailLevel.ddlDebug, Self.InternalObjectID, "FTPSServer", "SBFTPSServer", "TElFTPSServer", "ProcessCommandUser", "NeedsPassword: " + SBBoolToStr(NeedsPassword));
			}
			
			// An allowed name that needs no password logs the user in at once with 230; otherwise
			// 331 asks for a password.
			if (Allow)
			{
				if (!NeedsPassword)
				{
					Self.SendCommandReply("USER", Param, 230);
					FAuthenticated = true;
				}
				else
				{
					Self.SendCommandReply("USER", Param, 331);
				}
				FUsername = Param;
			}
			else
			{
				// A refused name gets the same 331 as an accepted one, but FUsername is emptied so
				// the following PASS answers 503.
				Self.SendCommandReply("USER", Param, 331);
				FUsername = "";
			}
		}

		protected internal virtual void ProcessCommandPass(string Param)
		{
			// Checks the password against the name stored by USER; the parameter is never written
			// to the dump log, only a mask.
			TElFTPSServer Self = this;
			
			bool Allow;
			if ((Dumper() != null) && (Dumper().Level != TSBDumperDetailLevel.ddlNone))
			{
				Dumper().WriteString(TSBDumperDetailLevel.ddlDebug, Self.InternalObjectID, "FTPSServer", "SBFTPSServer", "TElFTPSServer", "ProcessCommandPass", "Param: ********");
			}
			if ((FUsername == null) || (FUsername.Length == 0))
			{
				Self.SendCommandReply("PASS", "", 503);
				return;
			}
			Allow = false;
			if (FOnPasswordAuth != null)
			{
				FOnPasswordAuth(this, FUsername, Param, ref Allow);
			}
			if ((Dumper() != null) && (Dumper().Level != TSBDumperDetailLevel.ddlNone))
			{
				Dumper().WriteString(TSBDumperDetailLevel.ddlDebug, Self.InternalObjectID, "FTPSServer", "SBFTPSServer", "TElFTPSServer", "ProcessCommandPass", "Allow: " + SBBoolToStr(Allow));
			}
			if (Allow)
			{
				FAuthenticated = true;
				Self.SendCommandReply("PASS", "", 230);
			}
			else
			{
				// A wrong password also forgets the user name, so the client must send USER again
				// before retrying PASS.
				FUsername = "";
				Self.SendCommandReply("PASS", "", 530);
			}
		}

		protected internal virtual void ProcessCommandSyst(string Param)
		{
			// Requires login and no parameter (530 and 501 otherwise), then replies 215 with
			// FSystemType followed by " Type: L8".
			TElFTPSServer Self = this;
			if ((Dumper() != null) && (Dumper().Level != TSBDumperDetailLevel.ddlNone))
			{
				Dumper().WriteString(TSBDumperDetailLevel.ddlDebug, Self.InternalObjectID, "FTPSServer", "SBFTPSServer", "TElFTPSServer", "ProcessCommandSyst", "Param: " + Param);
			}
			if (!FAuthenticated)
			{
				Self.SendCommandReply("SYST", "", 530);
				return;
			}
			if ((Param != null) && (Param.Length > 0))
			{
				Self.SendCommandReply("SYST", "", 501);
				return;
			}
			string reply = FSystemType + " Type: L8";
			Self.SendReply(215, reply, "SYST", false);
		}

		protected internal virtual void ProcessCommandPwd(string Param)
		{
			// Requires login and no parameter; the working directory comes from
			// OnWorkingDirectoryRequest, whose non-zero ErrorCode is turned into an FTP code by
			// VFSCodeToFTPCode.
			TElFTPSServer Self = this;
			if ((Dumper() != null) && (Dumper().Level != TSBDumperDetailLevel.ddlNone))
			{
				Dumper().WriteString(TSBDumperDetailLevel.ddlDebug, Self.InternalObjectID, "FTPSServer", "SBFTPSServer", "TElFTPSServer", "ProcessCommandPwd", "Param: " + Param);
			}
			if (!FAuthenticated)
			{
				Self.SendCommandReply("PWD", "", 530);
				return;
			}
			if ((Param != null) && (Param.Length > 0))
			{
				Self.SendCommandReply("PWD", "", 501);
				return;
			}
			string Dir = "";
			string Message; 
			int ErrorCode = 104448;
			if (FOnWorkingDirectoryRequest != null)
			{
				FOnWorkingDirectoryRequest(this, ref Dir, ref ErrorCode);
			}
			if ((Dumper() != null) && (Dumper().Level != TSBDumperDetailLevel.ddlNone))
			{
				Dumper().WriteString(TSBDumperDetailLevel.ddlDebug, Self.InternalObjectID, "FTPSServer", "SBFTPSServer", "TElFTPSServer", "ProcessCommandPwd", "ErrorCode: " + IntToStr(ErrorCode));
			}
			if (ErrorCode != 0)
			{
				Self.SendCommandReply("PWD", "", Self.VFSCodeToFTPCode(ErrorCode));
			}
			else
			{
				if ((Dumper() != null) && (Dumper().Level != TSBDumperDetailLevel.ddlNone))
				{
					Dumper().WriteString(TSBDumperDetailLevel.ddlDebug, Self.InternalObjectID, "FTPSServer", "SBFTPSServer", "TElFTPSServer", "ProcessCommandPwd", "LastCommand: " + FLastCommand);
				}
				// On success the 257 text comes from the message table keyed by the last command,
				// and any "%dir%" placeholder is replaced with the directory the handler returned.
				Message = FMessageTable.GetMessage(257, FLastCommand);
				if ((Dumper() != null) && (Dumper().Level != TSBDumperDetailLevel.ddlNone))
				{
					Dumper().WriteString(TSBDumperDetailLevel.ddlDebug, Self.InternalObjectID, "FTPSServer", "SBFTPSServer", "TElFTPSServer", "ProcessCommandPwd", "Msg: " + Message);
				}
				if (StringIndexOf(Message, "%dir%") >= 0)
				{
					Message = Message.Replace("%dir%", Dir);
				}
				Self.SendReply(257, Message, FLastCommand, false);
			}
		}
    }
}
