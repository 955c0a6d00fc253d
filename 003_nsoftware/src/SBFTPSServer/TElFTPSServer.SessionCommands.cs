/*
 * Handles FTP control-channel commands for a session: status queries, TLS/SSL security
 * negotiation, session reset, host selection, transfer mode, extended data-port setup and SITE.
 * Each handler checks Param and session state (FAuthenticated, FSecurityOptions bits,
 * FControlChannelEncrypted), may call a user event to get data or a decision, and then answers
 * through SendCommandReply. SendCommandReply fills a message-table template and passes it to
 * SendReply. SendReply lets events adjust the reply, turns it into numbered reply lines, and
 * either sends the bytes over the command SSL session or appends them to a spool. Handlers share
 * flags such as FEncryptDataChannel, FPassiveMode and FExtPassiveOnly, so one command can change
 * how later ones behave.
 */
using System;
using SBConstants;
using SBBaseClasses;
using SBSocket;
using SBFTPSCommon;

using SBUtils;
using SBBufferUtils;

using SBStrUtils;

using SBDumper;
namespace SBFTPSServer
{
	#pragma warning disable 1591
	public partial class TElFTPSServer : SBBaseClasses.TSBControlBase
	{
		/// <summary>
		/// With no parameter this reports server status from FOnStatusRequest. With a path it
		/// reports that file, or lists that directory, using the shared FTemporaryFileInfo scratch
		/// object. Only authenticated sessions are served.
		/// </summary>
		protected internal virtual void ProcessCommandStat(String Param)
		{
			int ErrorCode = 0;
			
			if (SBDumper.__Global.Dumper() != null && SBDumper.__Global.Dumper().Level != TSBDumperDetailLevel.ddlNone)
			{
				SBDumper.__Global.Dumper().WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID,
					"FTPSServer", "SBFTPSServer", "TElFTPSServer", "ProcessCommandStat", "Param: "+Param);
			}
			
			// Unauthenticated sessions get 530 before any handler runs, so no status or file data
			// leaks before login.
			if (!(FAuthenticated))
			{
				this.SendCommandReply("STAT", "", 530);
				return ;
			}
			
			if (SBStrUtils.__Global.SBLength(Param) == 0)
			{
				String St = "";
				// With no handler attached, St stays empty and the 450 branch below runs.
				if (FOnStatusRequest != null)
					FOnStatusRequest(this, ref St);
				
				if (SBDumper.__Global.Dumper() != null && SBDumper.__Global.Dumper().Level != TSBDumperDetailLevel.ddlNone)
				{
					SBDumper.__Global.Dumper().WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID,
						"FTPSServer", "SBFTPSServer", "TElFTPSServer", "ProcessCommandStat", "Status: "+St);
				}
				
				// The 200 template is filled with an empty %param%, because this branch runs only
				// when Param is empty, and %status% gets the handler's text.
				if (SBStrUtils.__Global.SBLength(St) > 0)
				{
					String Msg = FMessageTable.GetMessage(200, "STAT");
					
					if (SBDumper.__Global.Dumper() != null && SBDumper.__Global.Dumper().Level != TSBDumperDetailLevel.ddlNone)
					{
						SBDumper.__Global.Dumper().WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID,
							"FTPSServer", "SBFTPSServer", "TElFTPSServer", "ProcessCommandStat", "Msg: "+Msg);
					}
					
					Msg = Msg.Replace("%param%", Param);
					Msg = Msg.Replace("%status%", St);
					
					this.SendReply(200, Msg, "STAT", false);
				}
				else
					this.SendCommandReply("STAT", Param, 450);
				
				return ;
			}
			else
			{
				// Resets the requested attribute set before the lookup, because the handler may
				// narrow IncludedAttributes on the shared object.
				FTemporaryFileInfo.IncludedAttributes = FMLSDFileAttributes;
				this.DoFileInfoNeeded(Param, FTemporaryFileInfo, ref ErrorCode);
				
				if (SBDumper.__Global.Dumper() != null && SBDumper.__Global.Dumper().Level != TSBDumperDetailLevel.ddlNone)
				{
					SBDumper.__Global.Dumper().WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID,
						"FTPSServer", "SBFTPSServer", "TElFTPSServer", "ProcessCommandStat", "ErrorCode: "+SBStrUtils.__Global.IntToStr(ErrorCode));
					SBDumper.__Global.Dumper().WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID,
						"FTPSServer", "SBFTPSServer", "TElFTPSServer", "ProcessCommandStat",
						"TemporaryFileInfo included FileType attribute: "+SBUtils.__Global.SBBoolToStr(FTemporaryFileInfo.AttributeIncluded(4)));
					SBDumper.__Global.Dumper().WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID,
						"FTPSServer", "SBFTPSServer", "TElFTPSServer", "ProcessCommandStat", 
						"TemporaryFileInfo FileType: "+SBStrUtils.__Global.IntToStr((int) (FTemporaryFileInfo.FileType)));
				}
				
				// A lookup failure, including the case with no FOnFileInfoNeeded handler, is
				// mapped from the VFS error code to an FTP reply code.
				if (ErrorCode != 0)
				{
					this.SendCommandReply("STAT", Param, this.VFSCodeToFTPCode(ErrorCode));
					return ;
				}
				
				// If the handler did not fill attribute 4, FileType is not trusted, so the server
				// replies 450 instead of guessing between file and directory.
				if (!(FTemporaryFileInfo.AttributeIncluded(4)))
				{
					this.SendCommandReply("STAT", Param, 450);
					return ;
				}
				
				if (FTemporaryFileInfo.FileType == TSBFTPSServerFileType.fstDirectory)
				{
					// A listing needs both the list-start and list-item handlers, and missing
					// either one gives 450.
					if (FOnFileListRequest == null || FOnFileListItemRequest == null)
					{
						this.SendCommandReply("STAT", Param, 450);
						return ;
					}
					
					String D = Param;
					// ErrorCode starts nonzero, so FOnFileListRequest must explicitly set it to 0
					// for the listing to go ahead.
					ErrorCode = 104448;
					FOnFileListRequest(this, ref D, ref ErrorCode);
					
					if (SBDumper.__Global.Dumper() != null && SBDumper.__Global.Dumper().Level != TSBDumperDetailLevel.ddlNone)
					{
						SBDumper.__Global.Dumper().WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID,
							"FTPSServer", "SBFTPSServer", "TElFTPSServer", "ProcessCommandStat", "ErrorCode: "+SBStrUtils.__Global.IntToStr(ErrorCode));
					}
					
					if (ErrorCode != 0)
					{
						this.SendCommandReply("STAT", Param, this.VFSCodeToFTPCode(ErrorCode));
						return ;
					}
					
					String St = "";
					// Pulls items until the handler returns any nonzero ErrorCode. Any nonzero
					// value ends the list, and the reply is still 212 with whatever lines were
					// gathered. For example, three items and then a nonzero code give three lines.
					do
					{
						// Resets the attribute set for each item, because FTemporaryFileInfo is
						// reused and the previous item's handler call may have changed it.
						FTemporaryFileInfo.IncludedAttributes = FMLSDFileAttributes;
						FOnFileListItemRequest(this, FTemporaryFileInfo, ref ErrorCode);
						
						if (ErrorCode == 0)
							St += this.ListLineForFile(FTemporaryFileInfo);
					}
					while (ErrorCode == 0);
					
					// SendReply later splits the gathered multi-line St at '\n', so each listing
					// line goes out as its own "212-" line and the last as "212 ".
					String Msg = FMessageTable.GetMessage(212, "STAT");
					if (SBDumper.__Global.Dumper() != null && SBDumper.__Global.Dumper().Level != TSBDumperDetailLevel.ddlNone)
					{
						SBDumper.__Global.Dumper().WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID,
							"FTPSServer", "SBFTPSServer", "TElFTPSServer", "ProcessCommandStat", "Msg: "+Msg);
					}
					
					Msg = Msg.Replace("%param%", Param);
					Msg = Msg.Replace("%status%", St);
					
					this.SendReply(212, Msg, "STAT", false);
				}
				else
				{
					// A non-directory yields a single list line, sent with code 213.
					String St = this.ListLineForFile(FTemporaryFileInfo);
					
					String Msg = FMessageTable.GetMessage(213, "STAT");
					
					if (SBDumper.__Global.Dumper() != null && SBDumper.__Global.Dumper().Level != TSBDumperDetailLevel.ddlNone)
					{
						SBDumper.__Global.Dumper().WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID,
							"FTPSServer", "SBFTPSServer", "TElFTPSServer", "ProcessCommandStat", "Status: "+St);
						SBDumper.__Global.Dumper().WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID,
							"FTPSServer", "SBFTPSServer", "TElFTPSServer", "ProcessCommandStat", "Msg: "+Msg);
					}
					
					Msg = Msg.Replace("%param%", Param);
					Msg = Msg.Replace("%status%", St);
					
					this.SendReply(213, Msg, "STAT", false);
				}
			}
		}
		
		/// <summary>
		/// Switches the command channel to TLS/SSL for "TLS", "TLS-C", "SSL" or "TLS-P", matched
		/// after conversion to upper case with the invariant culture. Each accepted variant sends
		/// 234 and then starts the SSL session.
		/// </summary>
		protected internal virtual void ProcessCommandAuth(String Param)
		{
			if (SBDumper.__Global.Dumper() != null && SBDumper.__Global.Dumper().Level != TSBDumperDetailLevel.ddlNone)
			{
				SBDumper.__Global.Dumper().WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID,
					"FTPSServer", "SBFTPSServer", "TElFTPSServer", "ProcessCommandAuth", "Param: "+Param);
			}
			
			if (SBStrUtils.__Global.SBLength(Param) == 0)
			{
				this.SendCommandReply("AUTH", "", 501);
				return ;
			}
			
			// Every AUTH variant needs both bit 4 and bit 2 of FSecurityOptions, or the reply is
			// 534.
			if (((4 & FSecurityOptions) == 0 || (2 & FSecurityOptions) == 0))
			{
				this.SendCommandReply("AUTH", Param, 534);
				return ;
			}
			
			String St = Param.ToUpper(System.Globalization.CultureInfo.InvariantCulture);
			
			if (SBStrUtils.__Global.CompareStr(St, "TLS") == 0)
			{
				// The 234 reply is queued before EstablishCommandSSLSession. It is formatted while
				// FControlChannelEncrypted still reflects the pre-handshake state. FAuthenticated
				// is cleared so the client must log in again over the secured channel. Plain "TLS"
				// leaves FEncryptDataChannel as it was.
				this.SendCommandReply("AUTH", Param, 234);
				this.EstablishCommandSSLSession();
				FAuthenticated = false;
			}
			else
			{
				if (SBStrUtils.__Global.CompareStr(St, "TLS-C") == 0)
				{
					// TLS-C also needs bit 16, the same bit PROT C checks, and it leaves the data
					// channel unencrypted.
					if ((16 & FSecurityOptions) == 0)
					{
						this.SendCommandReply("AUTH", Param, 534);
						return ;
					}
					
					this.SendCommandReply("AUTH", Param, 234);
					this.EstablishCommandSSLSession();
					FAuthenticated = false;
					FEncryptDataChannel = false;
				}
				else if (SBStrUtils.__Global.CompareStr(St, "SSL") == 0 || SBStrUtils.__Global.CompareStr(St, "TLS-P") == 0)
				{
					// SSL and TLS-P also need bit 32, the same bit PROT P checks, and they turn
					// data-channel encryption on.
					if ((32 & FSecurityOptions) == 0)
					{
						this.SendCommandReply("AUTH", Param, 534);
						return ;
					}
					
					this.SendCommandReply("AUTH", Param, 234);
					this.EstablishCommandSSLSession();
					FAuthenticated = false;
					FEncryptDataChannel = true;
				}
				else
				{
					// Any other mechanism name gets 504, and the channel stays as it was.
					this.SendCommandReply("AUTH", Param, 504);
					return ;
				}
			}
		}
		
		/// <summary>
		/// Accepts only a buffer size of "0" and needs bit 4 of FSecurityOptions. An empty value
		/// and any other value, such as "1024", both get 501.
		/// </summary>
		protected internal virtual void ProcessCommandPbsz(String Param)
		{
			if (SBDumper.__Global.Dumper() != null && SBDumper.__Global.Dumper().Level != TSBDumperDetailLevel.ddlNone)
			{
				SBDumper.__Global.Dumper().WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID,
					"FTPSServer", "SBFTPSServer", "TElFTPSServer", "ProcessCommandPbsz", "Param: "+Param);
			}
			
			if ((4 & FSecurityOptions) == 0)
			{
				this.SendCommandReply("PBSZ", Param, 534);
				return ;
			}
			
			if (SBStrUtils.__Global.SBLength(Param) == 0)
			{
				this.SendCommandReply("PBSZ", Param, 501);
				return ;
			}
			
			if (SBStrUtils.__Global.CompareStr(Param, "0") != 0)
			{
				this.SendCommandReply("PBSZ", Param, 501);
				return ;
			}
			
			this.SendCommandReply("PBSZ", Param, 200);
		}
		
		/// <summary>
		/// Chooses data-channel protection: "C" clears FEncryptDataChannel if bit 16 allows it, and
		/// "P" sets it if bit 32 allows it. Anything else gets 504, or 501 when empty.
		/// </summary>
		protected internal virtual void ProcessCommandProt(String Param)
		{
			if (SBDumper.__Global.Dumper() != null && SBDumper.__Global.Dumper().Level != TSBDumperDetailLevel.ddlNone)
			{
				SBDumper.__Global.Dumper().WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID,
					"FTPSServer", "SBFTPSServer", "TElFTPSServer", "ProcessCommandProt", "Param: "+Param);
			}
			
			if ((2 & FSecurityOptions) == 0)
			{
				this.SendCommandReply("PROT", Param, 534);
				return ;
			}
			
			if (SBStrUtils.__Global.SBLength(Param) == 0)
			{
				this.SendCommandReply("PROT", Param, 501);
				return ;
			}
			
			if (SBStrUtils.__Global.CompareStr(Param, "C") == 0)
			{
				// When the needed bit is missing, the reply is 534 and FEncryptDataChannel keeps
				// its previous value.
				if ((16 & FSecurityOptions) != 0)
				{
					FEncryptDataChannel = false;
					this.SendCommandReply("PROT", Param, 200);
				}
				else
					this.SendCommandReply("PROT", Param, 534);
				
				return ;
			}
			
			if (SBStrUtils.__Global.CompareStr(Param, "P") == 0)
			{
				if ((32 & FSecurityOptions) != 0)
				{
					FEncryptDataChannel = true;
					this.SendCommandReply("PROT", Param, 200);
				}
				else
					this.SendCommandReply("PROT", Param, 534);
				
				return ;
			}
			
			this.SendCommandReply("PROT", Param, 504);
		}
		
		/// <summary>
		/// Drops TLS on the command channel. It needs an authenticated session, bits 4 and 8 of
		/// FSecurityOptions, no parameter, and a channel that is currently encrypted, which
		/// otherwise gives 533.
		/// </summary>
		protected internal virtual void ProcessCommandCcc(String Param)
		{
			if (SBDumper.__Global.Dumper() != null && SBDumper.__Global.Dumper().Level != TSBDumperDetailLevel.ddlNone)
			{
				SBDumper.__Global.Dumper().WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID,
					"FTPSServer", "SBFTPSServer", "TElFTPSServer", "ProcessCommandCcc", "Param: "+Param);
			}
			
			if (!(FAuthenticated))
			{
				this.SendCommandReply("OPTS", "", 530);
				return ;
			}
			
			if ((4 & FSecurityOptions) == 0 || (8 & FSecurityOptions) == 0)
			{
				this.SendCommandReply("AUTH", Param, 534);
				return ;
			}
			
			if (SBStrUtils.__Global.SBLength(Param) > 0)
			{
				this.SendCommandReply("CCC", "", 501);
				return ;
			}
			
			if (!(FControlChannelEncrypted))
			{
				this.SendCommandReply("CCC", Param, 533);
				return ;
			}
			
			// The 200 reply goes out before ClearCommandSSLSession. At that point
			// FControlChannelEncrypted is still set, so SendReply routes it through the SSL
			// session and the client receives the confirmation before the channel drops to plain
			// text.
			this.SendCommandReply("CCC", Param, 200);
			this.ClearCommandSSLSession();
		}
		
		/// <summary>
		/// Returns the session to its pre-login state without closing the connection. A parameter
		/// gives 501 and leaves the state untouched.
		/// </summary>
		protected internal virtual void ProcessCommandRein(String Param)
		{
			if (SBDumper.__Global.Dumper() != null && SBDumper.__Global.Dumper().Level != TSBDumperDetailLevel.ddlNone)
			{
				SBDumper.__Global.Dumper().WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID,
					"FTPSServer", "SBFTPSServer", "TElFTPSServer", "ProcessCommandRein", "Param: "+Param);
			}
			
			if (SBStrUtils.__Global.SBLength(Param) > 0)
			{
				this.SendCommandReply("REIN", Param, 501);
				return ;
			}
			
			// Clears login, restores ASCII mode, forgets the user name and discards a pending
			// rename source (FWasRNFR). Security settings such as FEncryptDataChannel and
			// FControlChannelEncrypted are not reset here.
			FAuthenticated = false;
			FASCIIMode = true;
			FUsername = "";
			FWasRNFR = false;
			
			// An active transfer is aborted and its data connection closed before 220 is sent, so
			// no data keeps flowing under the old login.
			if (this.TransferInProgress)
			{
				this.AbortTransfer();
				this.DataConnectionClosed(true);
			}
			
			this.SendCommandReply("REIN", Param, 220);
		}
		
		/// <summary>
		/// Passes the requested host name to FOnHostRequest. The reply code defaults to 250, so
		/// with no handler, or a handler that leaves Code alone, any non-empty host is accepted.
		/// </summary>
		protected internal virtual void ProcessCommandHost(String Param)
		{
			if (SBDumper.__Global.Dumper() != null && SBDumper.__Global.Dumper().Level != TSBDumperDetailLevel.ddlNone)
			{
				SBDumper.__Global.Dumper().WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID,
					"FTPSServer", "SBFTPSServer", "TElFTPSServer", "ProcessCommandHost", "Param: "+Param);
			}
			
			if (SBStrUtils.__Global.SBLength(Param) == 0)
			{
				this.SendCommandReply("HOST", "", 501);
				return ;
			}
			
			int Code = 250;
			
			if (FOnHostRequest != null)
				FOnHostRequest(this, Param, ref Code);
			
			this.SendCommandReply("HOST", Param, Code);
		}
		
		/// <summary>
		/// Only stream mode "S" is accepted. The check upper-cases Param, so "s" also passes, and
		/// every other mode gets 501.
		/// </summary>
		protected internal virtual void ProcessCommandMode(String Param)
		{
			if (SBDumper.__Global.Dumper() != null && SBDumper.__Global.Dumper().Level != TSBDumperDetailLevel.ddlNone)
			{
				SBDumper.__Global.Dumper().WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID,
					"FTPSServer", "SBFTPSServer", "TElFTPSServer", "ProcessCommandMode", "Param: "+Param);
			}
			
			if (SBStrUtils.__Global.SBLength(Param) == 0 || Param.ToUpper() != "S")
			{
				this.SendCommandReply("MODE", Param, 501);
				return ;
			}
			else
				this.SendCommandReply("MODE", Param, 200);
		}
		
		/// <summary>
		/// Sets an active-mode data address from an EPRT parameter made of protocol, address and
		/// port. The actual connection target is left to FOnDataPortChange.
		/// </summary>
		protected internal virtual void ProcessCommandEPrt(String Param)
		{
			if (SBDumper.__Global.Dumper() != null && SBDumper.__Global.Dumper().Level != TSBDumperDetailLevel.ddlNone)
			{
				SBDumper.__Global.Dumper().WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID,
					"FTPSServer", "SBFTPSServer", "TElFTPSServer", "ProcessCommandEPrt", "Param: "+Param);
			}
			
			if (!(FAuthenticated))
			{
				this.SendCommandReply("EPRT", "", 530);
				return ;
			}
			
			// After EPSV ALL has set FExtPassiveOnly, EPRT is refused with 550 for the rest of the
			// session.
			if (FExtPassiveOnly)
			{
				this.SendCommandReply("EPRT", "", 550);
				return ;
			}
			
			if (SBStrUtils.__Global.SBLength(Param) == 0)
			{
				this.SendCommandReply("EPRT", "", 501);
				return ;
			}
			
			if (1u - SBUtils.__Global.GetTimeLen() != 0u && !(__Global.TickCounter()))
			{
				this.SendCommandReply("EPRT", "", 421);
				this.Close();
				return ;
			}
			
			String[] Parts = SBStrUtils.__Global.StringSplit(Param, '|', true);
			if (SBUtils.__Global.SBLength(Parts) != 3)
			{
				this.SendCommandReply("EPRT", "", 501);
				return ;
			}
			
			String St;
			bool Success;
			int Port, I;
			
			if (Parts[0] == "1")
			{
				// IPv4.
				St = Parts[1];
				// Checks the IPv4 address only by character class, so digits and dots pass and the
				// dotted-quad layout is not checked. An address such as "999..1" passes here.
				for (I = SBStrUtils.__Global.SBLength(St) - 1; I >= 0; I--)
				{
					if (St[I] != '.' && ((St[I] < '0') || (St[I] > '9')))
					{
						this.SendCommandReply("EPRT", "", 501);
						SBUtils.__Global.ReleaseString(ref St);
						return ;
					}
				}
				
				SBUtils.__Global.ReleaseString(ref St);
			}
			else if (Parts[0] == "2")
			{
				// IPv6.
				St = Parts[1];
				// Checks the IPv6 address only by character class, allowing hex digits in either
				// case and colons.
				for (I = SBStrUtils.__Global.SBLength(St) - 1; I >= 0; I--)
				{
					if (St[I] != ':' && ((St[I] < '0') || (St[I] > '9')) && ((St[I] < 'a') || (St[I] > 'f')) && ((St[I] < 'A') || (St[I] > 'F')))
					{
						this.SendCommandReply("EPRT", "", 501);
						SBUtils.__Global.ReleaseString(ref St);
						return ;
					}
				}
				
				SBUtils.__Global.ReleaseString(ref St);
			}
			else
			{
				// An unknown protocol number gets 522, with "1,2" passed as the parameter listing
				// the protocols this handler supports.
				this.SendCommandReply("EPRT", "1,2", 522);
				return ;
			}
			
			// A port that is not an integer or lies outside 1..65535, such as "0" or "70000", gets
			// 501.
			if (!SBStrUtils.__Global.TryStrToInt(Parts[2], out Port) || (Port < 1) || (Port > 65535))
			{
				this.SendCommandReply("EPRT", "", 501);
				return ;
			}
			
			// Success starts false, so with no FOnDataPortChange handler the reply is 425.
			Success = false;
			if (FOnDataPortChange != null)
				FOnDataPortChange(this, Parts[1], Port, ref Success);
			
			if (SBDumper.__Global.Dumper() != null && SBDumper.__Global.Dumper().Level != TSBDumperDetailLevel.ddlNone)
			{
				SBDumper.__Global.Dumper().WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID,
					"FTPSServer", "SBFTPSServer", "TElFTPSServer", "ProcessCommandEPrt", "Success: "+SBUtils.__Global.SBBoolToStr(Success));
			}
			
			if (!(Success))
			{
				this.SendCommandReply("EPRT", "", 425);
				return ;
			}
			else
			{
				// Accepting an EPRT leaves passive mode, so later transfers use the
				// client-supplied address.
				FPassiveMode = false;
				
				this.SendCommandReply("EPRT", "", 200);
			}
		}
		
		/// <summary>
		/// Opens an extended passive listener through FOnExtPassiveModeRequest and reports its
		/// port. "EPSV ALL" instead sets FExtPassiveOnly, which makes later EPRT requests fail.
		/// </summary>
		protected internal virtual void ProcessCommandEPsv(String Param)
		{
			if (SBDumper.__Global.Dumper() != null && SBDumper.__Global.Dumper().Level != TSBDumperDetailLevel.ddlNone)
			{
				SBDumper.__Global.Dumper().WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID,
					"FTPSServer", "SBFTPSServer", "TElFTPSServer", "ProcessCommandEPsv", "Param: "+Param);
			}
			
			if (!(FAuthenticated))
			{
				this.SendCommandReply("EPSV", "", 530);
				
				return ;
			}
			
			// EPSV ALL only sets the flag and replies 200. It does not open a listener.
			if (SBStrUtils.__Global.StringEquals(Param, "ALL", true))
			{
				FExtPassiveOnly = true;
				
				this.SendCommandReply("EPSV", "", 200);
				return ;
			}
			
			// Besides an empty value, only protocol "1" or "2" is accepted, and any other value
			// gets 501.
			if (!SBStrUtils.__Global.StringIsEmpty(Param) && Param != "1" && Param != "2")
			{
				this.SendCommandReply("EPSV", "", 501);
				
				return ;
			}
			
			if (1u - SBUtils.__Global.GetTimeLen() != 0u && !(__Global.TickCounter()))
			{
				this.SendCommandReply("EPSV", "", 421);
				this.Close();
				return ;
			}
			
			// The handler must set Success and the listening Port. Both start unset, so with no
			// handler the request fails.
			int Port = 0;
			bool Success = false;
			if (FOnExtPassiveModeRequest != null)
				FOnExtPassiveModeRequest(this, Param, ref Port, ref Success);
			
			if (SBDumper.__Global.Dumper() != null && SBDumper.__Global.Dumper().Level != TSBDumperDetailLevel.ddlNone)
			{
				SBDumper.__Global.Dumper().WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID,
					"FTPSServer", "SBFTPSServer", "TElFTPSServer", "ProcessCommandEPsv", "Port: "+SBStrUtils.__Global.IntToStr(Port));
				SBDumper.__Global.Dumper().WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID,
					"FTPSServer", "SBFTPSServer", "TElFTPSServer", "ProcessCommandEPsv", "Success: "+SBUtils.__Global.SBBoolToStr(Success));
			}
			
			// On failure an empty Param gives 550. A specific protocol gives 522 and offers the
			// other protocol number, so "1" suggests "2" and "2" suggests "1".
			if (!(Success))
			{
				if (SBStrUtils.__Global.StringIsEmpty(Param))
					this.SendCommandReply("EPSV", Param, 550);
				else if (Param == "1")
					this.SendCommandReply("EPSV", "2", 522);
				else if (Param == "2")
					this.SendCommandReply("EPSV", "1", 522);
				else
					this.SendCommandReply("EPSV", "1,2", 522);
				
				return ;
			}
			else
			{
				// The port is sent in the extended passive form. For example, Port 6446 gives the
				// parameter "|||6446|" with code 229, and the session then counts as passive.
				this.SendCommandReply("EPSV", "|||"+SBStrUtils.__Global.IntToStr(Port)+"|", 229);
				FPassiveMode = true;
			}
		}
		
		/// <summary>
		/// Forwards SITE arguments to FOnSiteCommand. The code defaults to 502, so with no handler
		/// the command is reported through the 502 template.
		/// </summary>
		protected internal virtual void ProcessCommandSite(String Param)
		{
			if (SBDumper.__Global.Dumper() != null && SBDumper.__Global.Dumper().Level != TSBDumperDetailLevel.ddlNone)
			{
				SBDumper.__Global.Dumper().WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID,
					"FTPSServer", "SBFTPSServer", "TElFTPSServer", "ProcessCommandSite", "Param: "+Param);
			}
			
			if (!(FAuthenticated))
			{
				this.SendCommandReply("SITE", "", 530);
				return ;
			}
			
			int Code = 502;
			String St = SBStrUtils.__Global.EmptyString;
			
			if (FOnSiteCommand != null)
				FOnSiteCommand(this, Param, ref Code, ref St);
			
			if (SBDumper.__Global.Dumper() != null && SBDumper.__Global.Dumper().Level != TSBDumperDetailLevel.ddlNone)
			{
				SBDumper.__Global.Dumper().WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID,
					"FTPSServer", "SBFTPSServer", "TElFTPSServer", "ProcessCommandSite", "ErrorCode: "+SBStrUtils.__Global.IntToStr(Code));
				SBDumper.__Global.Dumper().WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID,
					"FTPSServer", "SBFTPSServer", "TElFTPSServer", "ProcessCommandSite", "Response: "+St);
			}
			
			// If the handler supplies its own response text, that text is sent through
			// SendCustomReply with the handler's code, bypassing the message table.
			if (SBStrUtils.__Global.SBLength(St) > 0)
				this.SendCustomReply(Code, St);
			else
				this.SendCommandReply("SITE", Param, Code);
		}
		
		/// <summary>
		/// Formats and queues a single reply. FOnBeforeSendReply may change Code and text first,
		/// and FOnCommandProcessed is notified. Non-raw text is split into numbered FTP reply lines
		/// before it is encoded and sent or spooled.
		/// </summary>
		protected internal void SendReply(int Code, String Reply, String Command, bool Raw)
		{
			if (SBDumper.__Global.Dumper() != null && SBDumper.__Global.Dumper().Level != TSBDumperDetailLevel.ddlNone)
			{
				SBDumper.__Global.Dumper().WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID,
					"FTPSServer", "SBFTPSServer", "TElFTPSServer", "SendReply", "Code: "+SBStrUtils.__Global.IntToStr(Code));
				SBDumper.__Global.Dumper().WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID,
					"FTPSServer", "SBFTPSServer", "TElFTPSServer", "SendReply", "Reply: "+Reply);
				SBDumper.__Global.Dumper().WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID,
					"FTPSServer", "SBFTPSServer", "TElFTPSServer", "SendReply", "Command: "+Command);
				SBDumper.__Global.Dumper().WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID,
					"FTPSServer", "SBFTPSServer", "TElFTPSServer", "SendReply", "Raw: "+SBUtils.__Global.SBBoolToStr(Raw));
			}
			
			byte[] BytesToSend = SBUtils.__Global.EmptyArray();
			
			// Returns at once once FReplySent is set, and the flag is set at the end of every
			// send, so any later reply for the same command is dropped.
			if (FReplySent)
				return ;
			
			String St = Reply;
			
			if (FOnBeforeSendReply != null)
				FOnBeforeSendReply(this, ref Code, ref St, Command);
			
			// FOnCommandProcessed is skipped only when a transfer is in progress and this reply
			// belongs to the transfer's own command (FLastTransferCommand).
			if (FOnCommandProcessed != null)
			{
				if (!(this.TransferInProgress) || (SBStrUtils.__Global.CompareStr(Command, FLastTransferCommand) != 0))
					FOnCommandProcessed(this, Command, Code);
			}
			
			int I, StartPos = 0, EndPos;
			// With Raw set, the possibly edited text is sent exactly as given. Otherwise it is
			// rebuilt line by line, each line prefixed with Code.
			if (Raw)
				Reply = St;
			else
			{
				Reply = "";
				for (I = 0; I < SBStrUtils.__Global.SBLength(St); I++)
				{
					// A line ends at each '\n' or at the last character. The line ending at the
					// last character gets "Code " and every earlier line gets "Code-". For
					// example, code 212 with two lines gives "212-first" then "212 second", each
					// followed by CRLF.
					if (St[I] == '\n' || I == SBStrUtils.__Global.SBLength(St) - 1)
					{
						EndPos = I;
						// Trims trailing characters that IsWhitespace accepts before cutting the
						// line, and never moves back past the line's start.
						while (EndPos >= StartPos && SBFTPSCommon.__Global.IsWhitespace((byte) St[EndPos]))
							EndPos--;
						
						String Line = SBStrUtils.__Global.StringSubstring(St, StartPos, EndPos - StartPos + 1);
						Reply = Reply + SBStrUtils.__Global.IntToStr(Code) + (I == SBStrUtils.__Global.SBLength(St) - 1 ? " " : "-") + Line + "\r\n";
						StartPos = I + 1;
					}
				}
			}
			
			// If St is empty, the loop adds nothing, an empty byte array is queued, and FReplySent
			// is still set.
			BytesToSend = this.ConvertStringFromLocal(Reply);
			
			if (SBDumper.__Global.Dumper() != null && SBDumper.__Global.Dumper().Level != TSBDumperDetailLevel.ddlNone)
			{
				SBDumper.__Global.Dumper().WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID,
					"FTPSServer", "SBFTPSServer", "TElFTPSServer", "SendReply", "ReplyData: "+SBUtils.__Global.StringOfBytes(BytesToSend));
				SBDumper.__Global.Dumper().WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID,
					"FTPSServer", "SBFTPSServer", "TElFTPSServer", "SendReply", "ControlChannelEncrypted: "+SBUtils.__Global.SBBoolToStr(FControlChannelEncrypted));
			}
			
			// Replies on an encrypted channel go directly to FCmdSSLServer when it is active.
			// Otherwise they are appended to FReplySSLSpool, kept apart from the plain-text spool.
			if (FControlChannelEncrypted)
			{
				if (FCmdSSLServer.Active)
					FCmdSSLServer.SendData(BytesToSend);
				else
				{
					StartPos = SBUtils.__Global.SBLength(FReplySSLSpool);
					SBUtils.__Global.SetLength(ref FReplySSLSpool, StartPos + SBUtils.__Global.SBLength(BytesToSend));
					SBBufferUtils.__Global.SBMove(BytesToSend, 0, FReplySSLSpool, StartPos, SBUtils.__Global.SBLength(BytesToSend));
				}
			}
			else
			{
				// Plain-text replies are appended to the end of FReplySpool instead of being
				// written here, so earlier queued bytes keep their order.
				StartPos = SBUtils.__Global.SBLength(FReplySpool);
				SBUtils.__Global.SetLength(ref FReplySpool, StartPos + SBUtils.__Global.SBLength(BytesToSend));
				SBBufferUtils.__Global.SBMove(BytesToSend, 0, FReplySpool, StartPos, SBUtils.__Global.SBLength(BytesToSend));
			}
			
			FReplySent = true;
		}
		
		/// <summary>
		/// Builds reply text from FMessageTable for the given code and command. It substitutes
		/// %cmd% with Command and %param% with Parameters, then sends the result unformatted as
		/// non-raw. For example, a template "%cmd% okay" for "PBSZ" becomes "PBSZ okay".
		/// </summary>
		protected internal void SendCommandReply(String Command, String Parameters, int Reply)
		{
			if (SBDumper.__Global.Dumper() != null && SBDumper.__Global.Dumper().Level != TSBDumperDetailLevel.ddlNone)
			{
				SBDumper.__Global.Dumper().WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID,
					"FTPSServer", "SBFTPSServer", "TElFTPSServer", "SendCommandReply", "Command: "+Command);
				SBDumper.__Global.Dumper().WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID,
					"FTPSServer", "SBFTPSServer", "TElFTPSServer", "SendCommandReply", "Parameters: "+Parameters);
				SBDumper.__Global.Dumper().WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID,
					"FTPSServer", "SBFTPSServer", "TElFTPSServer", "SendCommandReply", "Reply: "+SBStrUtils.__Global.IntToStr(Reply));
			}
			
			String Msg = FMessageTable.GetMessage(Reply, Command);
			if (SBStrUtils.__Global.StringIndexOf(Msg, "%cmd%") >= 0)
				Msg = Msg.Replace("%cmd%", Command);
			
			if (SBStrUtils.__Global.StringIndexOf(Msg, "%param%") >= 0)
				Msg = Msg.Replace("%param%", Parameters);
			
			this.SendReply(Reply, Msg, Command, false);
		}
		
		/// <summary>
		/// Asks FOnFileInfoNeeded to fill Info for Path. ErrorCode is preset to a nonzero value, so
		/// a missing handler, or one that does not set it to 0, is reported to callers as a failed
		/// lookup.
		/// </summary>
		protected internal void DoFileInfoNeeded(String Path, TElFTPSServerFileInfo Info, ref int ErrorCode)
		{
			ErrorCode = 104448;
			if (FOnFileInfoNeeded != null)
				FOnFileInfoNeeded(this, Path, Info, ref ErrorCode);
		}
	}
	#pragma warning restore 1591
}
