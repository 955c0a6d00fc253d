/*
 * Handles the FTP control commands TYPE, REST, QUIT, CWD, PASV, LIST, NLST, MLST, MLSD, RETR and
 * ABOR for the server component. Each handler checks its preconditions in order, usually the
 * FAuthenticated login flag first and then the argument, and answers with a numeric FTP reply.
 * Work on the file system is handed to the application through event handlers such as
 * FOnChangeDirectoryRequest and FOnFileListRequest, whose error codes VFSCodeToFTPCode turns into
 * FTP replies. The listing and retrieval commands share one sequence: they ask for a data
 * connection, clear FReplySent, call PrepareTransfer, and set the FDownloadInProgress and
 * FListInProgress flags that mark a transfer as started.
 */
using System;
using SBConstants;
using SBUtils;
using SBDumper;
using SBBaseClasses;

namespace SBFTPSServer
{
	public partial class TElFTPSServer : TSBControlBase
	{
		/// <summary>
		/// Parses "TYPE &lt;mode&gt; [subtype]": "A" or "A N" sets ASCII mode, "I" sets binary, and
		/// "L 8" is accepted with 200 without changing FASCIIMode. Any other mode or subtype is
		/// refused with 504. The mode letter is upper-cased, so "a" works like "A".
		/// </summary>
		protected internal virtual void ProcessCommandType(string Param)
		{
			// Every debug write in this file has this guard, so nothing is formatted or logged
			// when no dumper is set or its level is ddlNone.
			if ((SBDumper.__Global.Dumper() != null) && (SBDumper.__Global.Dumper().Level != TSBDumperDetailLevel.ddlNone))
				SBDumper.__Global.Dumper().WriteString(TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "FTPSServer", "SBFTPSServer", "TElFTPSServer", "ProcessCommandType", "Param: " + Param);
			// Commands other than QUIT get 530 before login, and the argument is not examined.
			if (!FAuthenticated)
			{
				this.SendCommandReply("TYPE", "", 530);
				return;
			}
			// An empty or null argument gets 501, and because of this return the Param[0] read
			// below always has at least one character.
			if ((Param?.Length ?? 0) == 0)
			{
				this.SendCommandReply("TYPE", "", 501);
				return;
			}
			Char mode = char.ToUpper(Param[0]);
			String subtype = null;
			if ((Param?.Length ?? 0) > 1)
			{
				// A subtype must follow exactly one space (char code 32) and must not be empty.
				// For example "A " (length 2) and "AN" both get 501, while "A N" gives subtype
				// "N".
				if (((Param?.Length ?? 0) < 3) || (Param[1] != 32))
				{
					this.SendCommandReply("TYPE", Param, 501);
					return;
				}
				subtype = SBStrUtils.__Global.StringSubstring(Param, 2 , (Param?.Length ?? 0) - 2);
			}
			// For "I" the subtype is not checked, so "I N" is also accepted as binary.
			if (mode == 65) /*A*/
			{
				if (((subtype?.Length ?? 0) == 0) || (SBStrUtils.__Global.CompareStr(subtype, new string('N', 1)) == 0))
					FASCIIMode = true;
				else
				{
					this.SendCommandReply("TYPE", Param, 501);
					return;
				}
			}
			else
				if (mode == 73) /*I*/
					FASCIIMode = false;
				else
					if (mode == 76) /*L*/
					{
						// Only "L" followed by subtype "8" passes. A different byte size gets 504.
						if (SBStrUtils.__Global.CompareStr(subtype, new string('8', 1)) != 0)
						{
							this.SendCommandReply("TYPE", Param, 504);
							return;
						}
					}
					else
					{
						this.SendCommandReply("TYPE", Param, 504);
						return;
					}
			// The reply is sent only on the paths that did not return early with an error.
			this.SendCommandReply("TYPE", Param, 200);
		}
	
		/// <summary>
		/// Handles "REST &lt;offset&gt;": it checks that the offset is all decimal digits, passes
		/// it to FOnRestartTransferRequest, and replies 350 with the offset if the handler accepts
		/// it.
		/// </summary>
		protected internal virtual void ProcessCommandRest(string Param)
		{
			if ((SBDumper.__Global.Dumper() != null) && (SBDumper.__Global.Dumper().Level != TSBDumperDetailLevel.ddlNone))
				SBDumper.__Global.Dumper().WriteString(TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "FTPSServer", "SBFTPSServer", "TElFTPSServer", "ProcessCommandRest", "Param: " + Param);
			if (!FAuthenticated)
			{
				this.SendCommandReply("REST", "", 530);
				return;
			}
			if ((Param?.Length ?? 0) == 0)
			{
				this.SendCommandReply("REST", "", 501);
				return;
			}
			// Any character outside '0'..'9' gets 501, so signs, spaces and hex are refused before
			// conversion.
			for (int i = 0; i <= ((Param?.Length ?? 0) - 1); i++)
				if ((Param[i] < 48) || (Param[i] > 57))
				{
					this.SendCommandReply("REST", "", 501);
					return;
				}
			// -1 is the value StrToInt64Def returns when it cannot convert. A digit string too
			// long for a 64-bit value therefore ends in 501, and a real offset of -1 cannot pass
			// the digit check above.
			long pos = SBStrUtils.__Global.StrToInt64Def(Param, -1);
			if (pos == -1)
			{
				this.SendCommandReply("REST", "", 501);
				return;
			}
			// success starts false, so with no handler attached the command gets 550 rather than a
			// silent acceptance.
			bool success = false;
			if ((FOnRestartTransferRequest != null))
				FOnRestartTransferRequest(this, pos, ref success);
			if ((SBDumper.__Global.Dumper() != null) && (SBDumper.__Global.Dumper().Level != TSBDumperDetailLevel.ddlNone))
				SBDumper.__Global.Dumper().WriteString(TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "FTPSServer", "SBFTPSServer", "TElFTPSServer", "ProcessCommandRest", "Success: " + SBUtils.__Global.SBBoolToStr(success));
			if (!success)
			{
				this.SendCommandReply("REST", "", 550);
				return;
			}
			// The 350 text comes from the message table entry for the last command, and every
			// "%pos%" in it is replaced by the offset string as the client sent it. For example
			// "REST 1024" yields a message with "1024" in place of the placeholder.
			String msg = FMessageTable.GetMessage(350, FLastCommand);
			if (SBStrUtils.__Global.StringIndexOf(msg, "%pos%") >= 0)
				msg = msg.Replace("%pos%", Param);
			this.SendReply(350, msg, FLastCommand, false);
		}
	
		/// <summary>
		/// QUIT is allowed before login. With an argument it is refused with 500 and the session
		/// stays open.
		/// </summary>
		protected internal virtual void ProcessCommandQuit(string Param)
		{
			if ((SBDumper.__Global.Dumper() != null) && (SBDumper.__Global.Dumper().Level != TSBDumperDetailLevel.ddlNone))
				SBDumper.__Global.Dumper().WriteString(TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "FTPSServer", "SBFTPSServer", "TElFTPSServer", "ProcessCommandQuit", "Param: " + Param);
			if ((Param?.Length ?? 0) > 0)
				this.SendCommandReply("QUIT", Param, 500);
			else
			{
				// The 221 goodbye is sent before Close, so the client receives the reply before
				// the connection is torn down.
				this.SendCommandReply("QUIT", Param, 221);
				this.Close();
			}
		}
	
		/// <summary>
		/// Handles CWD by passing the path to FOnChangeDirectoryRequest. A zero error code gives
		/// 250, and any other code is mapped to an FTP reply.
		/// </summary>
		protected internal virtual void ProcessCommandCwd(string Param)
		{
			if ((SBDumper.__Global.Dumper() != null) && (SBDumper.__Global.Dumper().Level != TSBDumperDetailLevel.ddlNone))
				SBDumper.__Global.Dumper().WriteString(TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "FTPSServer", "SBFTPSServer", "TElFTPSServer", "ProcessCommandCwd", "Param: " + Param);
			if (!FAuthenticated)
			{
				this.SendCommandReply("CWD", "", 530);
				return;
			}
			if ((Param?.Length ?? 0) == 0)
			{
				this.SendCommandReply("CWD", "", 501);
				return;
			}
			// The error code starts non-zero, so with no handler attached the request fails
			// through VFSCodeToFTPCode instead of replying 250.
			int ec = 104448;
			// The handler gets a copy by reference and may change it, but the reply always echoes
			// the client's original Param.
			String tmp = Param;
			if ((FOnChangeDirectoryRequest != null))
				FOnChangeDirectoryRequest(this, ref tmp, ref ec);
			if (ec != 0)
				this.SendCommandReply("CWD", Param, this.VFSCodeToFTPCode(ec));
			else
				this.SendCommandReply("CWD", Param, 250);
		}
	
		/// <summary>
		/// Handles PASV. It asks FOnPassiveModeRequest for an IPv4 address and port, encodes them
		/// as the six comma-separated numbers of a 227 reply, and sets FPassiveMode.
		/// </summary>
		protected internal virtual void ProcessCommandPasv(string Param)
		{
			if ((SBDumper.__Global.Dumper() != null) && (SBDumper.__Global.Dumper().Level != TSBDumperDetailLevel.ddlNone))
				SBDumper.__Global.Dumper().WriteString(TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "FTPSServer", "SBFTPSServer", "TElFTPSServer", "ProcessCommandPasv", "Param: " + Param);
			if (!FAuthenticated)
			{
				this.SendCommandReply("PASV", "", 530);
				return;
			}
			// When FExtPassiveOnly is set, plain PASV is refused with 421 even for an
			// authenticated client.
			if (FExtPassiveOnly)
			{
				this.SendCommandReply("PASV", "", 421);
				return;
			}
			// PASV takes no argument, so any text after it gets 501.
			if ((Param?.Length ?? 0) > 0)
			{
				this.SendCommandReply("PASV", "", 501);
				return;
			}
			int ts = (int) SBUtils.__Global.GetTimeLen();
			if (ts != 1 && !__Global.TickCounter())
			{
				this.SendCommandReply("PASV", "", 421);
				return;
			}
			int port = 0;
			bool success = false;
			String address = null;
			// address, port and success are all outputs of the handler. Without a handler success
			// stays false and the reply is 421.
			if ((FOnPassiveModeRequest != null))
				FOnPassiveModeRequest(this, ref address, ref port, ref success);
			if ((SBDumper.__Global.Dumper() != null) && (SBDumper.__Global.Dumper().Level != TSBDumperDetailLevel.ddlNone))
			{
				SBDumper.__Global.Dumper().WriteString(TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "FTPSServer", "SBFTPSServer", "TElFTPSServer", "ProcessCommandPasv", "Address: " + address);
				SBDumper.__Global.Dumper().WriteString(TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "FTPSServer", "SBFTPSServer", "TElFTPSServer", "ProcessCommandPasv", "Port: " + SBStrUtils.__Global.IntToStr(port));
				SBDumper.__Global.Dumper().WriteString(TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "FTPSServer", "SBFTPSServer", "TElFTPSServer", "ProcessCommandPasv", "Success: " + SBUtils.__Global.SBBoolToStr(success));
			}
			if (!success)
				this.SendCommandReply("PASV", Param, 421);
			else
			{
				// The address is parsed by hand into val[0..3]. prev marks where the current
				// dotted group starts and nt counts completed groups. Any character other than a
				// digit or '.' gets 421.
				int prev = 0;
				int nt = -1;
				int[] val = new int[6];
				for (int i = 0; i <= ((address?.Length ?? 0) - 1); i++)
				{
					if (((address[i] < 48) || (address[i] > 57)) && (address[i] != 46 /*.*/))
					{
						this.SendCommandReply("PASV", Param, 421);
						return;
					}
					// A group ends at a dot or at the last character. On the last character, if it
					// is a digit, that digit is added after the digits before it.
					if ((address[i] == '.' || i >= (address?.Length ?? 0) - 1))
					{
						nt++;
						// A fifth group gets 421. This includes a trailing dot such as "1.2.3.4.",
						// where the final '.' closes a fifth, empty group.
						if (nt > 3)
						{
							this.SendCommandReply("PASV", Param, 421);
							return;
						}
						val[nt] = 0;
						for (int j = prev; j <= i - 1; j++)
							val[nt] = val[nt] * 10 + (int) address[j] - 48;
						if (address[i] != 46 )
							val[nt] = val[nt] * 10 + (int) address[i] - 48;
						prev = i + 1;
					}
				}
				// The port is split into high and low bytes. For example port 2121 gives 2121 >> 8
				// = 8 and 2121 & 255 = 73, so the reply shows "(192,168,0,5,8,73)".
				val[4] = port >> 8;
				val[5] = port & 255;
				address = "(" + 
					SBStrUtils.__Global.IntToStr(val[0]) + "," + 
					SBStrUtils.__Global.IntToStr(val[1]) + "," + 
					SBStrUtils.__Global.IntToStr(val[2]) + "," + 
					SBStrUtils.__Global.IntToStr(val[3]) + "," + 
					SBStrUtils.__Global.IntToStr(val[4]) + "," + 
					SBStrUtils.__Global.IntToStr(val[5]) + ")";
				// The "%address%" placeholder in the message-table text is replaced with the
				// parenthesised list.
				String msg = FMessageTable.GetMessage(227, "PASV");
				if (SBStrUtils.__Global.StringIndexOf(msg, "%address%") >= 0)
					msg = msg.Replace("%address%", address);
				this.SendReply(227, msg, "PASV", false);
				// Passive mode is recorded only after the 227 reply has gone out. Every failure
				// path above leaves FPassiveMode unchanged.
				FPassiveMode = true;
			}
		}
	
		/// <summary>
		/// Starts a LIST transfer: it checks login, refuses with 550 while another transfer is
		/// running or when either file-list event is missing, then asks FOnFileListRequest to open
		/// the listing.
		/// </summary>
		protected internal virtual void ProcessCommandList(string Param)
		{
			if ((SBDumper.__Global.Dumper() != null) && (SBDumper.__Global.Dumper().Level != TSBDumperDetailLevel.ddlNone))
				SBDumper.__Global.Dumper().WriteString(TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "FTPSServer", "SBFTPSServer", "TElFTPSServer", "ProcessCommandList", "Param: " + Param);
			if (!FAuthenticated)
			{
				this.SendCommandReply("LIST", "", 530);
				return;
			}
			if (this.TransferInProgress)
			{
				this.SendCommandReply("LIST", Param, 550);
				return;
			}
			if ((FOnFileListRequest == null) || (FOnFileListItemRequest == null))
			{
				this.SendCommandReply("LIST", Param, 550);
				return;
			}
			// The error code starts non-zero, so a handler that leaves it unchanged makes the
			// command fail through VFSCodeToFTPCode.
			int ec = 104448;
			String tmp = Param;
			FOnFileListRequest(this, ref tmp, ref ec);
			if ((SBDumper.__Global.Dumper() != null) && (SBDumper.__Global.Dumper().Level != TSBDumperDetailLevel.ddlNone))
				SBDumper.__Global.Dumper().WriteString(TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "FTPSServer", "SBFTPSServer", "TElFTPSServer", "ProcessCommandList", "ErrorCode: " + SBStrUtils.__Global.IntToStr(ec));
			if (ec != 0)
			{
				this.SendCommandReply("LIST", Param, this.VFSCodeToFTPCode(ec));
				return;
			}
			Boolean success = false;
			// If no data connection is obtained, this method sends no reply of its own.
			this.DoDataConnectionNeeded(ref success);
			if ((SBDumper.__Global.Dumper() != null) && (SBDumper.__Global.Dumper().Level != TSBDumperDetailLevel.ddlNone))
				SBDumper.__Global.Dumper().WriteString(TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "FTPSServer", "SBFTPSServer", "TElFTPSServer", "ProcessCommandList", "Success: " + SBUtils.__Global.SBBoolToStr(success));
			if (success)
			{
				// FReplySent is cleared and PrepareTransfer runs before the download flags are
				// set, the same sequence NLST, MLSD and RETR use.
				FReplySent = false;
				success = false;
				this.PrepareTransfer();
				// The text ListLineForFile returns for a null file is copied into FTransferSpool
				// only if it is non-empty and strictly shorter than the spool. Otherwise the spool
				// starts empty (FTransferSpoolLen = 0).
				byte[] line = SBUtils.__Global.BytesOfString(this.ListLineForFile(null));
				if (((line?.Length ?? 0) > 0) && ((line?.Length ?? 0) < (FTransferSpool?.Length ?? 0)))
				{
					FTransferSpoolLen = (line?.Length ?? 0);
					SBBufferUtils.__Global.SBMove(line, 0, FTransferSpool, 0, FTransferSpoolLen);
				}
				else
					FTransferSpoolLen = 0;
				// FListInProgress together with FDownloadInProgress marks this download as a
				// directory listing rather than a file.
				FDownloadInProgress = true;
				FListInProgress = true;
			}
		}
	
		/// <summary>
		/// NLST follows the same checks and transfer setup as LIST, but nothing is placed in
		/// FTransferSpool before the transfer starts.
		/// </summary>
		protected internal virtual void ProcessCommandNlst(string Param)
		{
			if ((SBDumper.__Global.Dumper() != null) && (SBDumper.__Global.Dumper().Level != TSBDumperDetailLevel.ddlNone))
				SBDumper.__Global.Dumper().WriteString(TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "FTPSServer", "SBFTPSServer", "TElFTPSServer", "ProcessCommandNlst", "Param: " + Param);
			if (!FAuthenticated)
			{
				this.SendCommandReply("NLST", "", 530);
				return;
			}
			if (this.TransferInProgress)
			{
				this.SendCommandReply("NLST", Param, 550);
				return;
			}
			if ((FOnFileListRequest == null) || (FOnFileListItemRequest == null))
			{
				this.SendCommandReply("NLST", Param, 550);
				return;
			}
			int ec = 104448;
			String tmp = Param;
			FOnFileListRequest(this, ref tmp, ref ec);
			if ((SBDumper.__Global.Dumper() != null) && (SBDumper.__Global.Dumper().Level != TSBDumperDetailLevel.ddlNone))
				SBDumper.__Global.Dumper().WriteString(TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "FTPSServer", "SBFTPSServer", "TElFTPSServer", "ProcessCommandNlst", "ErrorCode: " + SBStrUtils.__Global.IntToStr(ec));
			if (ec != 0)
			{
				this.SendCommandReply("NLST", Param, this.VFSCodeToFTPCode(ec));
				return;
			}
			Boolean success = false;
			this.DoDataConnectionNeeded(ref success);
			if ((SBDumper.__Global.Dumper() != null) && (SBDumper.__Global.Dumper().Level != TSBDumperDetailLevel.ddlNone))
				SBDumper.__Global.Dumper().WriteString(TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "FTPSServer", "SBFTPSServer", "TElFTPSServer", "ProcessCommandNlst", "Success: " + SBUtils.__Global.SBBoolToStr(success));
			if (success)
			{
				FReplySent = false;
				success = false;
				this.PrepareTransfer();
				FDownloadInProgress = true;
				FListInProgress = true;
			}
		}
	
		protected internal virtual void ProcessCommandMlst(string Param)
		{
			if ((SBDumper.__Global.Dumper() != null) && (SBDumper.__Global.Dumper().Level != TSBDumperDetailLevel.ddlNone))
				SBDumper.__Global.Dumper().WriteString(TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "FTPSServer", "SBFTPSServer", "TElFTPSServer", "ProcessCommandMlst", "Param: " + Param);
			if (!FAuthenticated)
			{
				this.SendCommandReply("MLST", "", 530);
				return;
			}
			if (this.TransferInProgress)
			{
				this.SendCommandReply("MLST", Param, 550);
				return;
			}
			// Only FOnFileInfoNeeded is required here, unlike the listing commands, which need the
			// two list events.
			if (FOnFileInfoNeeded == null)
			{
				this.SendCommandReply("MLST", Param, 550);
				return;
			}
			String line, msg;
			int ec = 104448;
			// Limits the facts MListLineForFile will report to the FMLSDFileAttributes set, which
			// is shared with the MLSD listing settings.
			FTemporaryFileInfo.IncludedAttributes = FMLSDFileAttributes;
			// These values are logged before DoFileInfoNeeded runs, so they show whatever
			// FTemporaryFileInfo held from its previous use, not the file being queried.
			if ((SBDumper.__Global.Dumper() != null) && (SBDumper.__Global.Dumper().Level != TSBDumperDetailLevel.ddlNone))
			{
				SBDumper.__Global.Dumper().WriteString(TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "FTPSServer", "SBFTPSServer", "TElFTPSServer", "ProcessCommandMlst", "TemporaryFileInfo Name: " + FTemporaryFileInfo.Name);
				SBDumper.__Global.Dumper().WriteString(TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "FTPSServer", "SBFTPSServer", "TElFTPSServer", "ProcessCommandMlst", "TemporaryFileInfo Size: " + SBStrUtils.__Global.IntToStr(FTemporaryFileInfo.Size));
				SBDumper.__Global.Dumper().WriteString(TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "FTPSServer", "SBFTPSServer", "TElFTPSServer", "ProcessCommandMlst", "TemporaryFileInfo UnixPermissions: " + SBStrUtils.__Global.IntToStr(FTemporaryFileInfo.UnixPermissions));
				SBDumper.__Global.Dumper().WriteString(TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "FTPSServer", "SBFTPSServer", "TElFTPSServer", "ProcessCommandMlst", "TemporaryFileInfo FileType: " + SBStrUtils.__Global.IntToStr((int) FTemporaryFileInfo.FileType));
				SBDumper.__Global.Dumper().WriteString(TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "FTPSServer", "SBFTPSServer", "TElFTPSServer", "ProcessCommandMlst", "TemporaryFileInfo CreationDate: " + SBDateUtils.__Global.DateTimeToString(FTemporaryFileInfo.CreationDate));
				SBDumper.__Global.Dumper().WriteString(TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "FTPSServer", "SBFTPSServer", "TElFTPSServer", "ProcessCommandMlst", "TemporaryFileInfo ModificationDate: " + SBDateUtils.__Global.DateTimeToString(FTemporaryFileInfo.ModificationDate));
				SBDumper.__Global.Dumper().WriteString(TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "FTPSServer", "SBFTPSServer", "TElFTPSServer", "ProcessCommandMlst", "TemporaryFileInfo Owner: " + FTemporaryFileInfo.Owner);
				SBDumper.__Global.Dumper().WriteString(TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "FTPSServer", "SBFTPSServer", "TElFTPSServer", "ProcessCommandMlst", "TemporaryFileInfo Group: " + FTemporaryFileInfo.Group);
			}
			this.DoFileInfoNeeded(Param, FTemporaryFileInfo, ref ec);
			if ((SBDumper.__Global.Dumper() != null) && (SBDumper.__Global.Dumper().Level != TSBDumperDetailLevel.ddlNone))
				SBDumper.__Global.Dumper().WriteString(TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "FTPSServer", "SBFTPSServer", "TElFTPSServer", "ProcessCommandMlst", "ErrorCode: " + SBStrUtils.__Global.IntToStr(ec));
			if (ec != 0)
				this.SendCommandReply("MLST", Param, this.VFSCodeToFTPCode(ec));
			else
			{
				line = this.MListLineForFile(FTemporaryFileInfo);
				msg = FMessageTable.GetMessage(250, "MLST");
				if (SBStrUtils.__Global.StringIndexOf(msg, "%path%") >= 0)
					msg = msg.Replace("%path%", Param);
				// Builds the reply "250-<message>\r\n <fact line>250 End\r\n" by hand: the fact
				// line is prefixed by one space and followed directly by the closing "250 End".
				msg = SBStrUtils.__Global.IntToStr(250) +
					"-" +
					msg +
					"\r\n" +
					" " +
					line +
					SBStrUtils.__Global.IntToStr(250) +
					" " + "End\r\n";
				// The fully formatted multi-line text is passed with true here, where single-line
				// replies elsewhere pass false.
				this.SendReply(250, msg, "MLST", true);
			}
		}
	
		/// <summary>
		/// Starts an MLSD listing with the same checks, list request and data-connection sequence
		/// as LIST.
		/// </summary>
		protected internal virtual void ProcessCommandMlsd(string Param)
		{
			if ((SBDumper.__Global.Dumper() != null) && (SBDumper.__Global.Dumper().Level != TSBDumperDetailLevel.ddlNone))
				SBDumper.__Global.Dumper().WriteString(TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "FTPSServer", "SBFTPSServer", "TElFTPSServer", "ProcessCommandMlsd", "Param: " + Param);
			if (!FAuthenticated)
			{
				this.SendCommandReply("MLSD", "", 530);
				return;
			}
			if (this.TransferInProgress)
			{
				this.SendCommandReply("MLSD", Param, 550);
				return;
			}
			if ((FOnFileListRequest == null) || (FOnFileListItemRequest == null))
			{
				this.SendCommandReply("MLSD", Param, 550);
				return;
			}
			Boolean success = false;
			int ec = 104448;
			String tmp = Param;
			FOnFileListRequest(this, ref tmp, ref ec);
			if ((SBDumper.__Global.Dumper() != null) && (SBDumper.__Global.Dumper().Level != TSBDumperDetailLevel.ddlNone))
				SBDumper.__Global.Dumper().WriteString(TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "FTPSServer", "SBFTPSServer", "TElFTPSServer", "ProcessCommandMlsd", "ErrorCode: " + SBStrUtils.__Global.IntToStr(ec));
			if (ec != 0)
			{
				this.SendCommandReply("MLSD", Param, this.VFSCodeToFTPCode(ec));
				return;
			}
			this.DoDataConnectionNeeded(ref success);
			if ((SBDumper.__Global.Dumper() != null) && (SBDumper.__Global.Dumper().Level != TSBDumperDetailLevel.ddlNone))
				SBDumper.__Global.Dumper().WriteString(TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "FTPSServer", "SBFTPSServer", "TElFTPSServer", "ProcessCommandMlsd", "Success: " + SBUtils.__Global.SBBoolToStr(success));
			if (success)
			{
				FReplySent = false;
				success = false;
				this.PrepareTransfer();
				// FCurrentASCIIMode is forced off for MLSD, so the listing is sent in binary
				// whatever TYPE selected.
				FCurrentASCIIMode = false;
				FDownloadInProgress = true;
				FListInProgress = true;
			}
		}
	
		/// <summary>
		/// Starts a file download: it fills FTemporaryFileInfo for the path, asks
		/// FOnFileRetrieveRequest to open the file, then obtains a data connection and records
		/// whether the size is known.
		/// </summary>
		protected internal virtual void ProcessCommandRetr(string Param)
		{
			if ((SBDumper.__Global.Dumper() != null) && (SBDumper.__Global.Dumper().Level != TSBDumperDetailLevel.ddlNone))
				SBDumper.__Global.Dumper().WriteString(TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "FTPSServer", "SBFTPSServer", "TElFTPSServer", "ProcessCommandRetr", "Param: " + Param);
			if (!FAuthenticated)
			{
				this.SendCommandReply("RETR", "", 530);
				return;
			}
			if (this.TransferInProgress)
			{
				this.SendCommandReply("RETR", Param, 550);
				return;
			}
			int ec = 0;
			// Sets IncludedAttributes to 1 before the info request, instead of the MLSD attribute
			// set that MLST uses.
			FTemporaryFileInfo.IncludedAttributes = 1;
			if ((SBDumper.__Global.Dumper() != null) && (SBDumper.__Global.Dumper().Level != TSBDumperDetailLevel.ddlNone))
			{
				SBDumper.__Global.Dumper().WriteString(TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "FTPSServer", "SBFTPSServer", "TElFTPSServer", "ProcessCommandRetr", "TemporaryFileInfo Name: " + FTemporaryFileInfo.Name);
				SBDumper.__Global.Dumper().WriteString(TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "FTPSServer", "SBFTPSServer", "TElFTPSServer", "ProcessCommandRetr", "TemporaryFileInfo Size: " + SBStrUtils.__Global.IntToStr(FTemporaryFileInfo.Size));
				SBDumper.__Global.Dumper().WriteString(TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "FTPSServer", "SBFTPSServer", "TElFTPSServer", "ProcessCommandRetr", "TemporaryFileInfo UnixPermissions: " + SBStrUtils.__Global.IntToStr(FTemporaryFileInfo.UnixPermissions));
				SBDumper.__Global.Dumper().WriteString(TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "FTPSServer", "SBFTPSServer", "TElFTPSServer", "ProcessCommandRetr", "TemporaryFileInfo FileType: " + SBStrUtils.__Global.IntToStr((int) FTemporaryFileInfo.FileType));
				SBDumper.__Global.Dumper().WriteString(TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "FTPSServer", "SBFTPSServer", "TElFTPSServer", "ProcessCommandRetr", "TemporaryFileInfo CreationDate: " + SBDateUtils.__Global.DateTimeToString(FTemporaryFileInfo.CreationDate));
				SBDumper.__Global.Dumper().WriteString(TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "FTPSServer", "SBFTPSServer", "TElFTPSServer", "ProcessCommandRetr", "TemporaryFileInfo ModificationDate: " + SBDateUtils.__Global.DateTimeToString(FTemporaryFileInfo.ModificationDate));
				SBDumper.__Global.Dumper().WriteString(TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "FTPSServer", "SBFTPSServer", "TElFTPSServer", "ProcessCommandRetr", "TemporaryFileInfo Owner: " + FTemporaryFileInfo.Owner);
				SBDumper.__Global.Dumper().WriteString(TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "FTPSServer", "SBFTPSServer", "TElFTPSServer", "ProcessCommandRetr", "TemporaryFileInfo Group: " + FTemporaryFileInfo.Group);
			}
			// The error code DoFileInfoNeeded returns is overwritten on the next line, so only
			// FOnFileRetrieveRequest decides whether RETR proceeds. The file info is kept for the
			// size below.
			this.DoFileInfoNeeded(Param, FTemporaryFileInfo, ref ec);
			// Reset to a non-zero value so that a missing retrieve handler refuses the command.
			ec = 104448;
			if ((FOnFileRetrieveRequest != null))
				FOnFileRetrieveRequest(this, Param, ref ec);
			if ((SBDumper.__Global.Dumper() != null) && (SBDumper.__Global.Dumper().Level != TSBDumperDetailLevel.ddlNone))
				SBDumper.__Global.Dumper().WriteString(TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "FTPSServer", "SBFTPSServer", "TElFTPSServer", "ProcessCommandRetr", "ErrorCode: " + SBStrUtils.__Global.IntToStr(ec));
			if (ec != 0)
			{
				this.SendCommandReply("RETR", Param, this.VFSCodeToFTPCode(ec));
				return;
			}
			Boolean success = false;
			this.DoDataConnectionNeeded(ref success);
			if ((SBDumper.__Global.Dumper() != null) && (SBDumper.__Global.Dumper().Level != TSBDumperDetailLevel.ddlNone))
				SBDumper.__Global.Dumper().WriteString(TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "FTPSServer", "SBFTPSServer", "TElFTPSServer", "ProcessCommandRetr", "Success: " + SBUtils.__Global.SBBoolToStr(success));
			if (success)
			{
				FReplySent = false;
				this.PrepareTransfer();
				// A negative size means unknown. In that case FTransferSize is set to 0 and
				// FTransferSizeKnown is false.
				FTransferSizeKnown = FTemporaryFileInfo.Size >= 0;
				if (FTransferSizeKnown)
					FTransferSize = FTemporaryFileInfo.Size;
				else
					FTransferSize = 0;
				FDownloadInProgress = true;
			}
			else
				this.AbortTransfer();
		}
	
		/// <summary>
		/// Handles ABOR. It requires login and no argument (otherwise 530 or 500). If nothing is
		/// transferring it just replies 226.
		/// </summary>
		protected internal virtual void ProcessCommandAbor(string Param)
		{
			if ((SBDumper.__Global.Dumper() != null) && (SBDumper.__Global.Dumper().Level != TSBDumperDetailLevel.ddlNone))
				SBDumper.__Global.Dumper().WriteString(TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "FTPSServer", "SBFTPSServer", "TElFTPSServer", "ProcessCommandAbor", "Param: " + Param);
			if (!FAuthenticated)
				this.SendCommandReply("ABOR", "", 530);
			else
				if ((Param?.Length ?? 0) > 0)
					this.SendCommandReply("ABOR", Param, 500);
				else
				{
					// A running transfer is stopped and its data connection closed first. Then the
					// client gets 426 for the aborted transfer followed by 226.
					if (this.TransferInProgress)
					{
						this.AbortTransfer();
						this.DataConnectionClosed(true);
						this.SendCommandReply("ABOR", Param, 426);
						// FReplySent is cleared again between the two replies, as it is before
						// every transfer, so that the 226 follows the 426.
						FReplySent = false;
						this.SendCommandReply("ABOR", Param, 226);
					}
					else
						this.SendCommandReply("ABOR", Param, 226);
				}
		}
	}
}
