/*
 * Wraps an SSH client session as a blocking component that runs a shell, a subsystem or a list of
 * commands over one channel, and buffers that channel's output for synchronous reads. Open builds
 * the tunnel for the chosen mode and pumps the message loop until the channel opens. The tunnel
 * callbacks then append incoming stdout and stderr bytes to FDataBuf and FExtDataBuf, which
 * ReceiveData drains. ExecuteCommand either opens a fresh session for the command or, if a session
 * is already active, opens a second command channel on it. While that second channel is in use,
 * primary-channel data is set aside in caches and put back afterwards. Exit status, signal and
 * message are shared fields, copied from a closing channel and cleared when a new command request
 * goes out.
 */
using System;
using SBBaseClasses;
using SBDumper;
using SBSharedResource;
using SBDateUtils;
using SBSSHCommon;
using SBConstants;
using SBTypes;
using SBSimpleSSH;
using SBUtils;
using SBStrUtils;
using SBSSHConstants;
using SBSSHKeyStorage;
using SBSSHClient;
using SBThreading;
using SBX509;
using SBBufferUtils;
using SBSSHTerm;
using SBStringList;

namespace SBSimpleSSH {
	#pragma warning disable
	[SBTypes.PopulateAsyncMethods(true)]
	public partial class TElSimpleSSHClient : SBSSHBaseClient.TElSSHBaseClient {
		/// <summary>
		/// Primary channel connection, set by OnTunnelOpen and cleared by OnTunnelClose; Open waits
		/// until this is non-null.
		/// </summary>
		protected internal SBSSHCommon.TElSSHTunnelConnection FConnection;
		/// <summary>
		/// Extra command channel opened by PrepareTunnel on an already active session; while set,
		/// SendData and SendEOF go here instead of the primary channel.
		/// </summary>
		protected internal SBSSHCommon.TElSSHTunnelConnection FSecondConnection;
		/// <summary>
		/// True for the whole of an ExecuteCommand that runs on a second channel, even before that
		/// channel opens, so primary data is diverted to the caches from the start.
		/// </summary>
		protected internal bool FSecondaryConnUsed;
		/// <summary>
		/// Last tunnel failure code for the tunnel currently being opened; zero means no failure,
		/// and the error handlers never store zero.
		/// </summary>
		protected internal int FTunnelErrorCode;
		protected internal SBSSHTerm.TElTerminalInfo FTerminalInfo;
		protected internal SBStringList.TElStringList FEnvironment;
		/// <summary>
		/// Pending stderr (extended) bytes. Only the first FExtDataLen bytes are valid; the array
		/// may be longer.
		/// </summary>
		protected internal byte[] FExtDataBuf;
		protected internal int FExtDataLen;
		protected internal int FExtDataType;
		/// <summary>
		/// Controls the wait loop in ReceiveData; it is set to true on entry there.
		/// </summary>
		protected internal bool FDataReceived;
		/// <summary>
		/// Holds primary-channel stdout while a second channel is in use; InternalExecuteCommand
		/// moves it back into FDataBuf once it finishes.
		/// </summary>
		protected internal byte[] FPrimaryDataCache;
		protected internal byte[] FPrimaryExtDataCache;
		/// <summary>
		/// Command list used by Open; the Command property reads and writes only its first entry.
		/// </summary>
		protected internal SBStringList.TElStringList FCommands;
		protected internal string FSubsystem;
		protected internal SBSSHCommon.TSSHErrorEvent FOnTunnelError;
		protected internal SBSSHCommon.TSSHCommandExecutionEvent FOnSendCommandRequest;
		protected internal SBSSHCommon.TSSHCommandCompletedEvent FOnCommandCompleted;
		protected internal bool FRequestTerminal;
		protected internal int FExitStatus;
		protected internal string FExitSignal;
		protected internal string FExitMessage;
		protected internal bool FSendCommandEOF;
		protected internal bool FThrottleControl;
		protected internal bool FRaiseExceptionOnCommandTimeout;
		protected internal bool FRaiseExceptionOnTunnelFailure;
		protected internal bool FCheckForIncomingDataOnSend;
		/// <summary>
		/// Reports buffered output from either stream, stdout or stderr; for example FDataLen 0 and
		/// FExtDataLen 3 still gives true.
		/// </summary>
		protected internal override bool DataAreInBuffers() {
			bool result = FDataLen <= 0 ? FExtDataLen > 0 : true;
			return result;
		}
		
		/// <summary>
		/// Receive checks use a wait value of 1, while send checks below use the full
		/// SocketTimeout.
		/// </summary>
		protected internal override int GetCheckWaitTimeForReceive() {
			int result = 1;
			return result;
		}
		
		protected internal override int GetCheckWaitTimeForSend() {
			int result = SocketTimeout;
			return result;
		}
		
		/// <summary>
		/// Closing of any hooked channel ends here. Exit information is copied first so that
		/// OnCommandCompleted handlers and the Exit* properties agree. For a command tunnel, the
		/// reported command is the entry at ActiveCommand if that index lies inside Commands, and
		/// otherwise falls back to the tunnel's single Command. For example, with two commands and
		/// ActiveCommand 1, the second command is reported; with ActiveCommand -1, Command is used.
		/// </summary>
		protected internal void DoConnClosed(object Sender, SBSSHCommon.TSSHCloseType CloseType) {
			if (Sender is SBSSHCommon.TElSSHTunnelConnection) {
				SBSSHCommon.TElSSHTunnelConnection connection;
				connection = Sender as SBSSHCommon.TElSSHTunnelConnection;
				CopyExitInfo(connection);
				if (connection.Tunnel is SBSSHCommon.TElCommandSSHTunnel) {
					string command;
					if (((connection.Tunnel as SBSSHCommon.TElCommandSSHTunnel)).ActiveCommand >= 0 && ((connection.Tunnel as SBSSHCommon.TElCommandSSHTunnel)).ActiveCommand < ((connection.Tunnel as SBSSHCommon.TElCommandSSHTunnel).Commands).Count) {
						command = ((connection.Tunnel as SBSSHCommon.TElCommandSSHTunnel).Commands)[((connection.Tunnel as SBSSHCommon.TElCommandSSHTunnel)).ActiveCommand];
					} 
					else {
						command = (connection.Tunnel as SBSSHCommon.TElCommandSSHTunnel).Command;
					}
					DoCommandCompleted(command, connection.ExitStatus, connection.ExitMessage, connection.ExitSignal);
				}
			}
		}
		
		/// <summary>
		/// Passes a tunnel error code on to subscribers, with this component as the sender instead
		/// of the tunnel.
		/// </summary>
		protected internal void DoTunnelError(object Sender, int ErrorCode) {
			if (FOnTunnelError != null) {
				FOnTunnelError(this, ErrorCode);
			}
		}
		
		/// <summary>
		/// Hooked to FClient in the constructor. Subscribers are told first, and the exit fields
		/// are reset afterwards so values from the previous command are not read as this command's
		/// result.
		/// </summary>
		protected internal void DoSendCommandRequest(object Sender, string Command, int CommandIdx) {
			if (FOnSendCommandRequest != null) {
				FOnSendCommandRequest(this, Command, CommandIdx);
			}
			FExitStatus = 0;
			FExitSignal = "";
			FExitMessage = "";
		}
		
		protected internal void DoCommandCompleted(string Command, int ExitStatus, string ExitMessage, string ExitSignal) {
			if (FOnCommandCompleted != null) {
				FOnCommandCompleted(this, Command, ExitStatus, ExitMessage, ExitSignal);
			}
		}
		
		/// <summary>
		/// Called once the primary channel opens. It stores the connection and routes its data,
		/// stderr and close events into this component. When SendCommandEOF is set on a command or
		/// subsystem channel, the local side is closed at once via CloseLocal(false).
		/// </summary>
		protected internal void OnTunnelOpen(object Sender, SBSSHCommon.TElSSHTunnelConnection Conn) {
			FConnection = Conn as SBSSHClient.TElSSHClientTunnelConnection;
			FConnection.OnData += OnTunnelData;
			FConnection.OnExtendedData += OnTunnelExtData;
			FConnection.OnClose += DoConnClosed;
			if ((((FConnection.Tunnel is SBSSHCommon.TElCommandSSHTunnel)) || ((FConnection.Tunnel is SBSSHCommon.TElSubsystemSSHTunnel))) && FSendCommandEOF) {
				FConnection.CloseLocal(false);
			}
		}
		
		/// <summary>
		/// Copies the final exit information before unhooking, so it stays readable after the
		/// channel is gone. Clearing FConnection is what ends the wait loops and makes Active false
		/// for non-command modes.
		/// </summary>
		protected internal void OnTunnelClose(object Sender, SBSSHCommon.TElSSHTunnelConnection Conn) {
			CopyExitInfo(Conn);
			if (FConnection != null) {
				FConnection.OnData -= OnTunnelData;
				FConnection.OnExtendedData -= OnTunnelExtData;
				FConnection.OnClose -= DoConnClosed;
			}
			FConnection = null;
		}
		
		/// <summary>
		/// A zero code from the tunnel is stored as 705, so FTunnelErrorCode is non-zero after any
		/// error call and the open loops notice the failure. Subscribers still receive the original
		/// Code.
		/// </summary>
		protected internal void HandleTunnelError(object Sender, int Code, object Data) {
			if (Code != 0) {
				FTunnelErrorCode = Code;
			} 
			else {
				FTunnelErrorCode = 705;
			}
			if (FOnTunnelError != null) {
				FOnTunnelError(this, Code);
			}
		}
		
		/// <summary>
		/// Before the second channel starts delivering data, any primary output not yet read is
		/// appended to the caches and the live buffers are emptied. From here on ReceiveData
		/// returns only the second channel's output. InternalExecuteCommand's finally block
		/// restores the cached bytes.
		/// </summary>
		protected internal void OnSecondTunnelOpen(object Sender, SBSSHCommon.TElSSHTunnelConnection Conn) {
			FPrimaryDataCache = SBBufferUtils.__Global.SBConcatArrays(FPrimaryDataCache, SBBufferUtils.__Global.CloneArray(FDataBuf, 0, FDataLen));
			FPrimaryExtDataCache = SBBufferUtils.__Global.SBConcatArrays(FPrimaryExtDataCache, SBBufferUtils.__Global.CloneArray(FExtDataBuf, 0, FExtDataLen));
			FDataLen = 0;
			FExtDataLen = 0;
			// The rest mirrors OnTunnelOpen, including the early CloseLocal(false) under
			// SendCommandEOF, but for the second channel.
			FSecondConnection = Conn as SBSSHClient.TElSSHClientTunnelConnection;
			FSecondConnection.OnData += OnTunnelData;
			FSecondConnection.OnExtendedData += OnTunnelExtData;
			FSecondConnection.OnClose += DoConnClosed;
			if ((((FSecondConnection.Tunnel is SBSSHCommon.TElCommandSSHTunnel)) || ((FSecondConnection.Tunnel is SBSSHCommon.TElSubsystemSSHTunnel))) && FSendCommandEOF) {
				FSecondConnection.CloseLocal(false);
			}
		}
		
		/// <summary>
		/// Same clean-up as OnTunnelClose, for the second channel. A null FSecondConnection ends
		/// InternalExecuteCommand's loop once an idle pass follows.
		/// </summary>
		protected internal void OnSecondTunnelClose(object Sender, SBSSHCommon.TElSSHTunnelConnection Conn) {
			CopyExitInfo(Conn);
			if (FSecondConnection != null) {
				FSecondConnection.OnData -= OnTunnelData;
				FSecondConnection.OnExtendedData -= OnTunnelExtData;
				FSecondConnection.OnClose -= DoConnClosed;
			}
			FSecondConnection = null;
		}
		
		/// <summary>
		/// Same code mapping as HandleTunnelError; both channels share FTunnelErrorCode and the
		/// OnTunnelError event.
		/// </summary>
		protected internal void HandleSecondTunnelError(object Sender, int Code, object Data) {
			if (Code != 0) {
				FTunnelErrorCode = Code;
			} 
			else {
				FTunnelErrorCode = 705;
			}
			if (FOnTunnelError != null) {
				FOnTunnelError(this, Code);
			}
		}
		
		/// <summary>
		/// Appends stdout bytes from any hooked channel.
		/// </summary>
		protected internal void OnTunnelData(object Sender, byte[] Buffer) {
			int len;
			if (SBDumper.__Global.Dumper() != null && SBDumper.__Global.Dumper().Level != SBDumper.TSBDumperDetailLevel.ddlNone) {
				len = (Buffer != null) ? (Buffer.Length) : (0);
				SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "SSHClient", "SBSimpleSSH", "TElSimpleSSHClient", "OnTunnelData", "Tunnel data received (" + SBStrUtils.__Global.IntToStr(len) + " bytes)");
			}
			// While a second channel is in use or pending, data from any other sender goes to the
			// primary cache so it is not mixed into the command's output.
			if ((FSecondConnection != null || FSecondaryConnUsed) && Sender != FSecondConnection) {
				FPrimaryDataCache = SBBufferUtils.__Global.SBConcatArrays(FPrimaryDataCache, Buffer);
			} 
			else {
				if (Buffer == null) {
					return;
				}
				len = (Buffer != null) ? (Buffer.Length) : (0);
				if (len == 0) {
					return;
				}
				// The buffer grows exactly to the needed size. For example, with FDataLen 10, an
				// incoming 5 bytes and a 12-byte buffer, it is resized to 15 and the bytes land at
				// offset 10.
				if ((FDataBuf != null ? FDataBuf.Length : 0) < FDataLen + len) {
					SBUtils.__Global.SetLength(ref FDataBuf, FDataLen + len);
				}
				SBBufferUtils.__Global.SBMove(Buffer, 0, FDataBuf, FDataLen, len);
				FDataLen += len;
			}
		}
		
		/// <summary>
		/// Stderr counterpart of OnTunnelData. It uses the same routing to the primary cache, and
		/// it also records the extended data type of the last stderr chunk.
		/// </summary>
		protected internal void OnTunnelExtData(object Sender, byte[] Buffer) {
			int len;
			if (SBDumper.__Global.Dumper() != null && SBDumper.__Global.Dumper().Level != SBDumper.TSBDumperDetailLevel.ddlNone) {
				len = (Buffer != null) ? (Buffer.Length) : (0);
				SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "SSHClient", "SBSimpleSSH", "TElSimpleSSHClient", "OnTunnelExtData", "Tunnel extended data received (" + SBStrUtils.__Global.IntToStr(len) + " bytes)");
			}
			if ((FSecondConnection != null || FSecondaryConnUsed) && Sender != FSecondConnection) {
				FPrimaryExtDataCache = SBBufferUtils.__Global.SBConcatArrays(FPrimaryExtDataCache, Buffer);
			} 
			else {
				// Unlike the stdout path, there is no early return for a null or empty buffer; a
				// length of zero is moved and added.
				len = (Buffer != null) ? (Buffer.Length) : (0);
				if ((FExtDataBuf != null ? FExtDataBuf.Length : 0) < FExtDataLen + len) {
					SBUtils.__Global.SetLength(ref FExtDataBuf, FExtDataLen + len);
				}
				SBBufferUtils.__Global.SBMove(Buffer, 0, FExtDataBuf, FExtDataLen, len);
				FExtDataLen += len;
				if (Sender is SBSSHClient.TElSSHClientTunnelConnection) {
					FExtDataType = (Sender as SBSSHClient.TElSSHClientTunnelConnection).ExtendedDataType;
				}
			}
		}
		
		/// <summary>
		/// Takes the channel's exit status, signal and message as they are at the moment of the
		/// call.
		/// </summary>
		protected internal void CopyExitInfo(SBSSHCommon.TElSSHTunnelConnection Conn) {
			FExitStatus = Conn.ExitStatus;
			FExitSignal = Conn.ExitSignal;
			FExitMessage = Conn.ExitMessage;
		}
		
		/// <summary>
		/// The tunnel is detached from the tunnel list before it is freed, so the list does not
		/// keep a freed tunnel. Going through an object local lets FreeAndNil clear FTunnel itself.
		/// </summary>
		protected internal void ReleaseTunnel() {
			if (FTunnel != null) {
				FTunnel.TunnelList = null;
				object tunnel = FTunnel;
				SBUtils.__Global.FreeAndNil(ref tunnel);
				FTunnel = tunnel as SBSSHCommon.TElCustomSSHTunnel;
			}
		}
		
		/// <summary>
		/// Same as the parameterless form, but for a caller's tunnel variable, such as the
		/// second-channel tunnel from PrepareTunnel.
		/// </summary>
		protected internal void ReleaseTunnel(ref SBSSHCommon.TElCustomSSHTunnel Tunnel) {
			if (Tunnel != null) {
				Tunnel.TunnelList = null;
				object tunnel = Tunnel;
				SBUtils.__Global.FreeAndNil(ref tunnel);
				Tunnel = tunnel as SBSSHCommon.TElCustomSSHTunnel;
			}
		}
		
		/// <summary>
		/// Opens an extra command channel on the already active session and blocks until it opens
		/// or fails. The tunnel copies the current RequestTerminal, Environment and TerminalInfo,
		/// and it is hooked to the second-channel handlers, so its data takes the secondary path in
		/// OnTunnelData. The caller owns the returned tunnel and must release it.
		/// </summary>
		protected internal SBSSHCommon.TElCustomSSHTunnel PrepareTunnel(string Cmd) {
			FTunnelErrorCode = 0;
			SBSSHCommon.TElCustomSSHTunnel tunnel;
			tunnel = new SBSSHCommon.TElCommandSSHTunnel();
			(tunnel as SBSSHCommon.TElCommandSSHTunnel).RequestTerminal = FRequestTerminal;
			(tunnel as SBSSHCommon.TElCommandSSHTunnel).Environment.Assign(FEnvironment);
			(tunnel as SBSSHCommon.TElCommandSSHTunnel).TerminalInfo = FTerminalInfo;
			(tunnel as SBSSHCommon.TElCommandSSHTunnel).Command = Cmd;
			// AutoOpen is off, so the channel is requested only by the explicit Open call below,
			// after the handlers are in place.
			tunnel.AutoOpen = false;
			tunnel.TunnelList = FTunnelList;
			tunnel.OnOpen += OnSecondTunnelOpen;
			tunnel.OnClose += OnSecondTunnelClose;
			tunnel.OnError += HandleSecondTunnelError;
			tunnel.Open(null);
			// The message loop is pumped until the second connection appears, a session error is
			// set, or a tunnel error is recorded. A failed loop pass sets error 501 and raises
			// DoError, which ends the loop.
			while ((FSecondConnection == null && FErrorCode == 0) && FTunnelErrorCode == 0) {
				if (!DoMessageLoop(false)) {
					FErrorCode = 501;
					DoError(this, FErrorCode);
				}
				if (FTunnelErrorCode != 0 && RaiseExceptionOnTunnelFailure) {
					break;
				}
			}
			// On a session error the tunnel is released before throwing, so the caller gets no
			// tunnel to clean up.
			if (FErrorCode != 0) {
				ReleaseTunnel(ref tunnel);
				throw new EElSimpleSSHClientError(FErrorCode, "Connection failed due to error %d", FErrorCode);
			}
			// A tunnel error throws only when RaiseExceptionOnTunnelFailure is set. Otherwise the
			// tunnel is returned without a connection, and InternalExecuteCommand then stops after
			// its first idle pass.
			if (FTunnelErrorCode != 0 && RaiseExceptionOnTunnelFailure) {
				ReleaseTunnel(ref tunnel);
				throw new EElSimpleSSHClientError(FTunnelErrorCode, "Failed to open SSH tunnel due to error %d", FTunnelErrorCode);
			}
			return tunnel;
		}
		
		/// <summary>
		/// Versions, Version, EarlyIdString, UseUTF8 and the byte counters are read from and
		/// written to FClient directly; this class keeps no copy.
		/// </summary>
		protected internal short GetVersions() {
			short result = FClient.Versions;
			return result;
		}
		
		protected internal void SetVersions(short Value) {
			FClient.Versions = Value;
		}
		
		/// <summary>
		/// In command mode the component stays active between commands. With no open channel it
		/// counts as active while entries remain past ActiveCommand. For example, with 3 commands,
		/// ActiveCommand 1 is active and ActiveCommand 3 is not. In other modes either channel
		/// being open is enough.
		/// </summary>
		protected internal override bool GetActive() {
			bool result;
			if (FTunnel is SBSSHCommon.TElCommandSSHTunnel) {
				result = FClient.Active && (FConnection == null ? ((FTunnel as SBSSHCommon.TElCommandSSHTunnel)).Commands.Count > ((FTunnel as SBSSHCommon.TElCommandSSHTunnel)).ActiveCommand : true);
			}
			else {
				result = FClient.Active && (FConnection != null || FSecondConnection != null);
			}
			return result;
		}
		
		protected internal short GetVersion() {
			short result = FClient.Version;
			return result;
		}
		
		/// <summary>
		/// Command is only the first entry of Commands; an empty list reads as an empty string.
		/// </summary>
		protected internal string GetCommand() {
			string result;
			if (FCommands.Count > 0) {
				result = FCommands[0];
			}
			else {
				result = "";
			}
			return result;
		}
		
		/// <summary>
		/// A non-empty value replaces only Commands[0] and keeps any later commands. A null or
		/// empty value clears the whole list, which makes Open choose shell mode.
		/// </summary>
		protected internal void SetCommand(string Value) {
			int len;
			len = (Value != null) ? (Value.Length) : (0);
			if (len > 0) {
				if (FCommands.Count > 0) {
					FCommands[0] =  Value;
				}
				else {
					FCommands.Add(Value);
				}
			}
			else {
				FCommands.Clear();
			}
		}
		
		/// <summary>
		/// Besides storing the value for later tunnels, this updates the current shell or command
		/// tunnel directly. A subsystem tunnel is left as it is.
		/// </summary>
		protected internal void SetTerminalInfo(SBSSHTerm.TElTerminalInfo Value) {
			FTerminalInfo = Value;
			if (FTunnel != null) {
				if (FTunnel is SBSSHCommon.TElShellSSHTunnel) {
					(FTunnel as SBSSHCommon.TElShellSSHTunnel).TerminalInfo = Value;
				}
				else if (FTunnel is SBSSHCommon.TElCommandSSHTunnel) {
					(FTunnel as SBSSHCommon.TElCommandSSHTunnel).TerminalInfo = Value;
				}
			}
		}
		
		protected internal bool GetEarlyIdString() {
			bool result = FClient.EarlyIdString;
			return result;
		}
		
		protected internal void SetEarlyIdString(bool Value) {
			FClient.EarlyIdString = Value;
		}
		
		/// <summary>
		/// Runs Cmd and collects its output until the channel ends, the session drops or
		/// FCommandTimeout passes. If not yet active, Cmd becomes Commands[0] and Open starts a
		/// session for it; if Subsystem is non-empty, Open opens that subsystem instead. If already
		/// active, Cmd runs on a second channel via PrepareTunnel. Stdout forms the result, and
		/// stderr is appended to it or to StdErrData depending on RedirectStdErr.
		/// </summary>
		protected internal byte[] InternalExecuteCommand(string Cmd, ref byte[] StdErrData, bool RedirectStdErr, bool KeepConnectionOpen) {
			uint startTick;
			byte[] dataBuf = null;
			byte[] extDataBuf = null;
			int dataSize, extDataSize, idleCount, sleepTime;
			byte[] oldData, newData;
			bool wasActive;
			SBSSHCommon.TElCustomSSHTunnel tunnel = null;
			SBUtils.__Global.SetLength(ref dataBuf, 65536);
			SBUtils.__Global.SetLength(ref extDataBuf, 65536);
			bool timedOut, canReceive, tunnelPrepared = false;
			byte[] result = new byte[0];
			StdErrData = new byte[0];
			wasActive = Active;
			timedOut = false;
			FSecondaryConnUsed = false;
			if (!(wasActive)) {
				Command = Cmd;
				Open();
				// Without this, FClient may close the session once the command channel ends,
				// leaving nothing open to keep.
				if (KeepConnectionOpen) {
					FClient.CloseIfNoActiveTunnels = false;
				}
			}
			else {
				FSecondaryConnUsed = true;
			}
			try {
				try {
					if (FSecondaryConnUsed) {
						tunnel = PrepareTunnel(Cmd);
					}
					tunnelPrepared = true;
					idleCount = 0;
					startTick = SBDateUtils.__Global.GetTickCount();
					for (;;) {
						// The elapsed time is measured from the start of collection, not since the
						// last data. When the limit passes, the loop stops with the data gathered
						// so far, and the exception below is raised only if
						// RaiseExceptionOnCommandTimeout is set.
						if (SBDateUtils.__Global.TickDiff(startTick, SBDateUtils.__Global.GetTickCount()) > FCommandTimeout) {
							timedOut = true;
							break;
						}
						// Any failure while checking for data counts as no data; the loop then
						// decides from Active whether to stop.
						try {
							canReceive = CanReceive(500);
						}
						catch (System.Exception ) {
							canReceive = false;
						}
						if ((!(Active)) || (canReceive)) {
							if (canReceive) {
								dataSize = 65536;
								extDataSize = 65536;
								// Up to 64 KiB of each stream is taken per pass. Each chunk is
								// appended to a fresh array and the old one is released.
								ReceiveData(ref dataBuf, ref dataSize, ref extDataBuf, ref extDataSize);
								if (dataSize > 0) {
									oldData = result;
									newData = SBBufferUtils.__Global.CloneArray(dataBuf, 0, dataSize);
									result = SBBufferUtils.__Global.SBConcatArrays(oldData, newData);
									SBUtils.__Global.ReleaseArray(ref oldData);
									SBUtils.__Global.ReleaseArray(ref newData);
								}
								if (extDataSize > 0) {
									if (RedirectStdErr) {
										oldData = result;
										newData = SBBufferUtils.__Global.CloneArray(extDataBuf, 0, extDataSize);
										result = SBBufferUtils.__Global.SBConcatArrays(oldData, newData);
										SBUtils.__Global.ReleaseArray(ref oldData);
										SBUtils.__Global.ReleaseArray(ref newData);
									}
									else {
										oldData = StdErrData;
										newData = SBBufferUtils.__Global.CloneArray(extDataBuf, 0, extDataSize);
										StdErrData = SBBufferUtils.__Global.SBConcatArrays(oldData, newData);
										SBUtils.__Global.ReleaseArray(ref oldData);
										SBUtils.__Global.ReleaseArray(ref newData);
									}
								}
							}
							else {
								dataSize = 0;
								extDataSize = 0;
							}
							if (dataSize + extDataSize > 0) {
								idleCount = 0;
							}
							else {
								idleCount++;
							}
							// With throttling on, polling slows down as idle passes add up: passes
							// 1 to 20 do not sleep, passes 21 to 120 sleep 50 ms, and after that
							// 500 ms. Data of any size resets the count to 0.
							sleepTime = 0;
							if (FThrottleControl) {
								if (idleCount > 120) {
									sleepTime = 500;
								}
								else if (idleCount > 20) {
									sleepTime = 50;
								}
								else {
									sleepTime = 0;
								}
							}
						}
						else {
							sleepTime = 0;
						}
						if (!(Active)) {
							break;
						}
						// The second channel has closed and at least one pass found nothing more
						// buffered, so all its output has been read.
						if ((FSecondaryConnUsed && FSecondConnection == null) && idleCount > 0) {
							break;
						}
						// With the session kept open, the end of the primary command channel ends
						// collection in the same way.
						if (((!(FClient.CloseIfNoActiveTunnels)) && idleCount > 0) && FConnection == null) {
							break;
						}
						SBThreading.__Global.Sleep(sleepTime);
					}
				}
				finally {
					// Puts back the primary output set aside in OnSecondTunnelOpen and
					// OnTunnelData, so later ReceiveData calls see it again.
					if (FSecondaryConnUsed) {
						FDataBuf = SBBufferUtils.__Global.CloneArray(FPrimaryDataCache);
						FExtDataBuf = SBBufferUtils.__Global.CloneArray(FPrimaryExtDataCache);
						FDataLen = (FDataBuf != null ? FDataBuf.Length : 0);
						FExtDataLen = (FExtDataBuf != null ? FExtDataBuf.Length : 0);
						FPrimaryDataCache = new byte[0];
						FPrimaryExtDataCache = new byte[0];
						FSecondaryConnUsed = false;
					}
					// Only a second-channel tunnel made here is released; the tunnel from Open
					// stays in FTunnel.
					if (wasActive) {
						ReleaseTunnel(ref tunnel);
					}
					// Unless KeepConnectionOpen is set, the session is closed after flushing, even
					// if it was already open before this call.
					if (!(KeepConnectionOpen)) {
						Close(true);
					}
					SBUtils.__Global.ReleaseArray(ref dataBuf);
					SBUtils.__Global.ReleaseArray(ref extDataBuf);
				}
			}
			catch (System.Exception E) {
				// When the default handler swallows the exception, execution goes on and the
				// output gathered so far is returned.
				// A failed PrepareTunnel still raises, as it did before it moved inside the try.
				if (!tunnelPrepared || SBBaseClasses.__Global.DefaultExceptionHandler(E, InternalObjectID)) {
					throw;
				}
			}
			// This check runs only when the catch above did not rethrow, so a swallowed exception
			// can still end in a timeout error.
			if (timedOut && FRaiseExceptionOnCommandTimeout) {
				throw new EElSimpleSSHClientError("Command execution timeout exceeded");
			}
			return result;
		}
		
		protected internal bool GetUseUTF8() {
			bool result = FClient.UseUTF8;
			return result;
		}
		
		protected internal void SetUseUTF8(bool Value) {
			FClient.UseUTF8 = Value;
		}
		
		protected internal Int64 GetTotalBytesSent() {
			Int64 result = FClient.TotalBytesSent;
			return result;
		}
		
		protected internal Int64 GetTotalBytesReceived() {
			Int64 result = FClient.TotalBytesReceived;
			return result;
		}
		
		/// <summary>
		/// Sets the defaults: a terminal is requested, throttling is on, failures and timeouts do
		/// not throw, and incoming data is processed on send. FClient is already created when this
		/// body runs, so the command-request hook can be attached here and exit information is
		/// reset for every command.
		/// </summary>
		public TElSimpleSSHClient(SBBaseClasses.TSBComponentBase AOwner) {
			FEnvironment = new SBStringList.TElStringList();
			FCommands = new SBStringList.TElStringList();
			FRequestTerminal = true;
			FExitStatus = 0;
			FExitSignal = "";
			FExitMessage = "";
			FExtDataType = 1;
			FSendCommandEOF = false;
			FThrottleControl = true;
			FRaiseExceptionOnCommandTimeout = false;
			FRaiseExceptionOnTunnelFailure = false;
			FCheckForIncomingDataOnSend = true;
			FSecondConnection = null;
			FSecondaryConnUsed = false;
			FClient.OnSendCommandRequest += DoSendCommandRequest;
		}
		
		public TElSimpleSSHClient() : this((SBBaseClasses.TSBComponentBase)(null)) {
		}
		
		/// <summary>
		/// Frees the owned lists, the current tunnel and the buffers, then hands the rest of the
		/// teardown to the base class.
		/// </summary>
		public override void Destroy() {
			object obj = FEnvironment;
			SBUtils.__Global.FreeAndNil(ref obj);
			FEnvironment = obj as SBStringList.TElStringList;
			obj = FTunnel;
			SBUtils.__Global.FreeAndNil(ref obj);
			FTunnel = obj as SBSSHCommon.TElCustomSSHTunnel;
			obj = FCommands;
			SBUtils.__Global.FreeAndNil(ref obj);
			FCommands = obj as SBStringList.TElStringList;
			SBUtils.__Global.ReleaseArray(ref FExtDataBuf);
			SBUtils.__Global.ReleaseString(ref FSubsystem);
			SBUtils.__Global.ReleaseArray(ref FPrimaryDataCache);
			SBUtils.__Global.ReleaseArray(ref FPrimaryExtDataCache);
			base.Destroy();
		}
		
		/// <summary>
		/// When the component is not active, the socket is closed silently. The flag is reset in
		/// finally, so a failing close does not leave it set. All buffered and cached output is
		/// then dropped, so nothing read after Close comes from the old session.
		/// </summary>
		public void Close() {
			FSocketSilentClose = !(Active);
			try {
				FClient.Close(FSocketSilentClose);
			}
			finally {
				FSocketSilentClose = false;
			}
			ReleaseTunnel();
			FDataLen = 0;
			SBUtils.__Global.SetLength(ref FDataBuf, 0);
			FExtDataLen = 0;
			SBUtils.__Global.SetLength(ref FExtDataBuf, 0);
			SBUtils.__Global.SetLength(ref FPrimaryDataCache, 0);
			SBUtils.__Global.SetLength(ref FPrimaryExtDataCache, 0);
			FSecondaryConnUsed = false;
		}
		
		/// <summary>
		/// With FlushPendingData, the message loop is pumped until neither channel has unsent data,
		/// the client goes inactive or an error is set. A failed loop pass sets 501, which ends the
		/// wait. Both paths then close in the same way.
		/// </summary>
		public void Close(bool FlushPendingData) {
			if (FlushPendingData) {
				for (;;) {
					bool primaryPending, secondaryPending;
					primaryPending = FConnection != null && FConnection.HasUnsentData;
					secondaryPending = FSecondConnection != null && FSecondConnection.HasUnsentData;
					if (((primaryPending || secondaryPending)) && FClient.Active && FErrorCode == 0) {
						if (!DoMessageLoop(false)) {
							FErrorCode = 501;
							DoError(this, FErrorCode);
						}
					}
					else {
						break;
					}
				}
				Close();
			}
			else {
				Close();
			}
		}
		
		/// <summary>
		/// Blocks until the session and its channel are open. Earlier state, exit information and
		/// keyboard-interactive text are cleared, and the old tunnel is released first.
		/// CloseIfNoActiveTunnels is turned back on each time, so an earlier KeepConnectionOpen
		/// does not carry over.
		/// </summary>
		public override void Open() {
			if (SBDumper.__Global.Dumper() != null && SBDumper.__Global.Dumper().Level != SBDumper.TSBDumperDetailLevel.ddlNone) {
				SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "SSHClient", "SBSimpleSSH", "TElSimpleSSHClient", "Open", "Establishing new connection");
			}
			FTunnelErrorCode = 0;
			FConnection = null;
			FSecondConnection = null;
			FSecondaryConnUsed = false;
			FExitStatus = 0;
			FExitSignal = "";
			FExitMessage = "";
			FKbdIntName = "";
			FKbdIntInstruction = "";
			ReleaseTunnel();
			base.Open();
			FClient.CloseIfNoActiveTunnels = true;
			string subsystem;
			int subsystemLen;
			subsystem = FSubsystem;
			subsystemLen = (subsystem != null) ? (subsystem.Length) : (0);
			// The mode is chosen in this order: a non-empty Subsystem wins, then an empty Commands
			// list gives a shell, and otherwise a command tunnel holds a copy of every command.
			// Later edits to Commands do not affect the open tunnel.
			if (subsystemLen > 0) {
				if (SBDumper.__Global.Dumper() != null && SBDumper.__Global.Dumper().Level != SBDumper.TSBDumperDetailLevel.ddlNone) {
					SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "SSHClient", "SBSimpleSSH", "TElSimpleSSHClient", "Open", "Mode: subsystem");
				}
				FTunnel = new SBSSHCommon.TElSubsystemSSHTunnel(null);
				(FTunnel as SBSSHCommon.TElSubsystemSSHTunnel).Subsystem = FSubsystem;
				(FTunnel as SBSSHCommon.TElSubsystemSSHTunnel).Environment.Assign(FEnvironment);
			}
			else {
				if (Commands.Count == 0) {
					if (SBDumper.__Global.Dumper() != null && SBDumper.__Global.Dumper().Level != SBDumper.TSBDumperDetailLevel.ddlNone) {
						SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "SSHClient", "SBSimpleSSH", "TElSimpleSSHClient", "Open", "Mode: shell");
					}
					FTunnel = new SBSSHCommon.TElShellSSHTunnel(null);
				}
				else {
					if (SBDumper.__Global.Dumper() != null && SBDumper.__Global.Dumper().Level != SBDumper.TSBDumperDetailLevel.ddlNone) {
						SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "SSHClient", "SBSimpleSSH", "TElSimpleSSHClient", "Open", "Mode: command (" + Commands[0] + ")");
					}
					FTunnel = new SBSSHCommon.TElCommandSSHTunnel(null);
					int index;
					for (index = 0; index <= Commands.Count - 1; index++) {
						(FTunnel as SBSSHCommon.TElCommandSSHTunnel).Commands.Add(Commands[index]);
					}
				}
				(FTunnel as SBSSHCommon.TElInteractiveSSHTunnel).Environment.Assign(FEnvironment);
				(FTunnel as SBSSHCommon.TElInteractiveSSHTunnel).TerminalInfo = FTerminalInfo;
				(FTunnel as SBSSHCommon.TElInteractiveSSHTunnel).RequestTerminal = FRequestTerminal;
			}
			FTunnel.TunnelList = FTunnelList;
			FTunnel.OnOpen += OnTunnelOpen;
			FTunnel.OnClose += OnTunnelClose;
			FTunnel.OnError += HandleTunnelError;
			// With the internal socket, an empty GSS host name defaults to the connection Address.
			if (FDoUseInternalSocket) {
				string hostName;
				int hostNameLen;
				hostName = FClient.GSSHostName;
				hostNameLen = (hostName != null) ? (hostName.Length) : (0);
				if (hostNameLen == 0) {
					FClient.GSSHostName = Address;
				}
			}
			FClient.Open();
			// The first wait ends when the SSH session is up and the second when the channel
			// opens. A tunnel error breaks either wait only when RaiseExceptionOnTunnelFailure is
			// set.
			while (!(FClient.Active) && FErrorCode == 0) {
				if (!DoMessageLoop(false)) {
					FErrorCode = 501;
					DoError(this, FErrorCode);
				}
				if (FTunnelErrorCode != 0 && FRaiseExceptionOnTunnelFailure) {
					break;
				}
			}
			if (SBDumper.__Global.Dumper() != null && SBDumper.__Global.Dumper().Level != SBDumper.TSBDumperDetailLevel.ddlNone) {
				SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "SSHClient", "SBSimpleSSH", "TElSimpleSSHClient", "Open", "SSH connection established. Waiting for shell connection to be opened.");
			}
			while (FConnection == null && FErrorCode == 0) {
				if (!DoMessageLoop(false)) {
					FErrorCode = 501;
					DoError(this, FErrorCode);
				}
				if (FTunnelErrorCode != 0 && FRaiseExceptionOnTunnelFailure) {
					break;
				}
			}
			if (SBDumper.__Global.Dumper() != null && SBDumper.__Global.Dumper().Level != SBDumper.TSBDumperDetailLevel.ddlNone) {
				if (FErrorCode == 0) {
					SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "SSHClient", "SBSimpleSSH", "TElSimpleSSHClient", "Open", "Shell connection opened.");
				}
				else {
					SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "SSHClient", "SBSimpleSSH", "TElSimpleSSHClient", "Open", "Shell connection is not opened");
				}
			}
			// Session errors always throw; tunnel errors throw only under
			// RaiseExceptionOnTunnelFailure.
			if (FErrorCode != 0) {
				throw new EElSimpleSSHClientError(FErrorCode, "Connection failed due to error %d", FErrorCode);
			}
			if (FTunnelErrorCode != 0 && RaiseExceptionOnTunnelFailure) {
				throw new EElSimpleSSHClientError(FTunnelErrorCode, "Failed to open SSH tunnel due to error %d", FTunnelErrorCode);
			}
		}
		
		/// <summary>
		/// Buffered output on either stream answers true at once. With empty buffers, a Timeout of
		/// -2 answers false without polling; any other value goes to the base check.
		/// </summary>
		public override bool CanReceive(int Timeout) {
			bool result;
			if (FDataLen <= 0 && FExtDataLen <= 0) {
				switch (Timeout) {
					case -2:
						result = false;
						break;
					default:
						result = base.CanReceive(Timeout);
						break;
				}
			}
			else {
				result = true;
			}
			return result;
		}
		
		/// <summary>
		/// Sends data to the remote side.
		/// </summary>
		public void SendData(byte[] Buffer, int Size) {
			// Throws when the session is not active. The second channel, if open, takes precedence
			// over the primary; with neither open, nothing is sent.
			if (!(FClient.Active)) {
				throw new EElSimpleSSHClientError("SSH component not connected");
			}
			FLastOpTick = SBDateUtils.__Global.GetTickCount();
			if (FSecondConnection != null) {
				FSecondConnection.SendData(Buffer, 0, Size);
			}
			else if (FConnection != null) {
				FConnection.SendData(Buffer, 0, Size);
			}
			// With the internal socket, all data already readable is processed right after
			// sending, so replies reach the buffers without waiting for a receive call.
			if (FCheckForIncomingDataOnSend && FDoUseInternalSocket) {
				while (FSocket.CanReceive(0)) {
					FClient.DataAvailable();
				}
			}
		}
		
		/// <summary>
		/// A null buffer is passed on with a count of zero.
		/// </summary>
		public void SendData(byte[] Buffer) {
			int len;
			len = (Buffer != null) ? (Buffer.Length) : (0);
			SendData(Buffer, 0, len);
		}
		
		/// <summary>
		/// Sends data to the remote side.
		/// </summary>
		public void SendData(byte[] Buffer, int StartIndex, int Count) {
			// Same routing and incoming-data processing as the two-argument form, for a slice of
			// Buffer starting at StartIndex.
			FLastOpTick = SBDateUtils.__Global.GetTickCount();
			if (FSecondConnection != null) {
				FSecondConnection.SendData(Buffer, StartIndex, Count);
			}
			else if (FConnection != null) {
				FConnection.SendData(Buffer, StartIndex, Count);
			}
			if (FCheckForIncomingDataOnSend && FDoUseInternalSocket) {
				while (FSocket.CanReceive(0)) {
					FClient.DataAvailable();
				}
			}
		}
		
		/// <summary>
		/// Receives data from the remote side.
		/// </summary>
		public void ReceiveData(ref byte[] Buffer, ref int Size, ref byte[] StdErrBuffer, ref int StdErrSize) {
			// Blocks until some stdout or stderr is buffered, then copies into both caller buffers
			// at offset 0. Size and StdErrSize give capacities on entry and bytes copied on
			// return. A null buffer or zero capacity returns 0 for that stream and leaves its data
			// buffered.
			if (SBDumper.__Global.Dumper() != null && SBDumper.__Global.Dumper().Level != SBDumper.TSBDumperDetailLevel.ddlNone) {
				SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "SSHClient", "SBSimpleSSH", "TElSimpleSSHClient", "ReceiveData", "Start");
			}
			FLastOpTick = SBDateUtils.__Global.GetTickCount();
			FDataReceived = true;
			// Each pass pumps one message-loop step and processes the data. An
			// EElSimpleSSHClientError from that ends the wait quietly, while a failed loop step
			// throws.
			while (FDataLen == 0 && FExtDataLen == 0 && FDataReceived && FClient.Active) {
				if (SBDumper.__Global.Dumper() != null && SBDumper.__Global.Dumper().Level != SBDumper.TSBDumperDetailLevel.ddlNone) {
					SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "SSHClient", "SBSimpleSSH", "TElSimpleSSHClient", "ReceiveData", "Size is greater than FDataLen. Calling DoMessageLoop.");
				}
				if (DoMessageLoop(true)) {
					try {
						FClient.DataAvailable();
					}
					catch (EElSimpleSSHClientError E) {
						if (SBDumper.__Global.Dumper() != null && SBDumper.__Global.Dumper().Level != SBDumper.TSBDumperDetailLevel.ddlNone) {
							SBDumper.__Global.Dumper().WriteException(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "SSHClient", "SBSimpleSSH", "TElSimpleSSHClient", "ReceiveData", E);
						}
						break;
					}
				}
				else {
					throw new EElSimpleSSHClientError(94209, "Connection error %d", 501);
				}
			}
			int count;
			if (FDataLen > 0) {
				count = (int)(SBUtils.__Global.Min(Size, FDataLen));
				if (count > 0 && Buffer != null) {
					SBBufferUtils.__Global.SBMove(FDataBuf, 0, Buffer, 0, count);
					// Copied bytes are removed by shifting the rest down. For example, with 100
					// buffered and Size 40, 40 are copied and 60 move to offset 0.
					if (Size < FDataLen) {
						SBBufferUtils.__Global.SBMove(FDataBuf, Size, FDataBuf, 0, FDataLen - Size);
						FDataLen -= Size;
					}
					else {
						Size = FDataLen;
						FDataLen = 0;
					}
					// The buffer shrinks when less than half of it stays in use. With 100 bytes,
					// 30 left after a read shrinks it to 30, while 60 left keeps it at 100.
					if (FDataLen < (FDataBuf != null ? FDataBuf.Length : 0) >> 1) {
						SBUtils.__Global.SetLength(ref FDataBuf, FDataLen);
					}
				}
				else {
					Size = 0;
				}
			}
			else {
				Size = 0;
			}
			// Same copying, shifting and shrinking for stderr, using StdErrSize and FExtDataBuf.
			if (FExtDataLen > 0) {
				count = (int)(SBUtils.__Global.Min(StdErrSize, FExtDataLen));
				if (count > 0 && StdErrBuffer != null) {
					SBBufferUtils.__Global.SBMove(FExtDataBuf, 0, StdErrBuffer, 0, count);
					if (StdErrSize < FExtDataLen) {
						SBBufferUtils.__Global.SBMove(FExtDataBuf, StdErrSize, FExtDataBuf, 0, FExtDataLen - StdErrSize);
						FExtDataLen -= StdErrSize;
					}
					else {
						StdErrSize = FExtDataLen;
						FExtDataLen = 0;
					}
					if (FExtDataLen < (FExtDataBuf != null ? FExtDataBuf.Length : 0) >> 1) {
						SBUtils.__Global.SetLength(ref FExtDataBuf, FExtDataLen);
					}
				}
				else {
					StdErrSize = 0;
				}
			}
			else {
				StdErrSize = 0;
			}
		}
		
		/// <summary>
		/// Reads up to Count stdout bytes into Buffer at StartIndex and returns how many were
		/// copied. A stderr capacity of zero leaves stderr buffered for other calls.
		/// </summary>
		public int ReceiveData(byte[] Buffer, int StartIndex, int Count, bool ReadAll = true) {
			byte[] data = null;
			byte[] extData = null;
			int size = Count;
			int extSize = 0;
			SBUtils.__Global.SetLength(ref data, size);
			int result;
			try {
				ReceiveData(ref data, ref size, ref extData, ref extSize);
				result = size;
				SBBufferUtils.__Global.SBMove(data, 0, Buffer, StartIndex, size);
			}
			finally {
				SBUtils.__Global.ReleaseArray(ref data);
				SBUtils.__Global.ReleaseArray(ref extData);
			}
			return result;
		}
		
		/// <summary>
		/// The text is encoded per UseUTF8 and CustomEncoding before it is sent.
		/// </summary>
		public void SendText(string S) {
			SendData(SBSSHCommon.__Global.SSHEncodeString(S, UseUTF8, CustomEncoding, null));
		}
		
		/// <summary>
		/// Receives text and extended (stderr) text from the remote side.
		/// </summary>
		public void ReceiveText(out string Text, out string StdErrText) {
			// Takes up to 32768 bytes of each stream, trims each array to the amount received, and
			// decodes both per UseUTF8 and CustomEncoding.
			byte[] data = null;
			byte[] extData = null;
			int size = 32768;
			int extSize = 32768;
			SBUtils.__Global.SetLength(ref data, size);
			SBUtils.__Global.SetLength(ref extData, extSize);
			try {
				ReceiveData(ref data, ref size, ref extData, ref extSize);
				SBUtils.__Global.SetLength(ref data, size);
				SBUtils.__Global.SetLength(ref extData, extSize);
				Text = SBSSHCommon.__Global.SSHDecodeString(data, UseUTF8, CustomEncoding, null);
				StdErrText = SBSSHCommon.__Global.SSHDecodeString(extData, UseUTF8, CustomEncoding, null);
			}
			finally {
				SBUtils.__Global.ReleaseArray(ref data);
				SBUtils.__Global.ReleaseArray(ref extData);
			}
		}
		
		/// <summary>
		/// Receives text from the remote side.
		/// </summary>
		public string ReceiveText() {
			// Takes stdout only, up to 32768 bytes. Stderr has zero capacity here and stays
			// buffered.
			byte[] data = null;
			byte[] extData = null;
			int size = 32768;
			int extSize = 0;
			SBUtils.__Global.SetLength(ref data, size);
			try {
				ReceiveData(ref data, ref size, ref extData, ref extSize);
				SBUtils.__Global.SetLength(ref data, size);
				return SBSSHCommon.__Global.SSHDecodeString(data, UseUTF8, CustomEncoding, null);
			}
			finally {
				SBUtils.__Global.ReleaseArray(ref data);
				SBUtils.__Global.ReleaseArray(ref extData);
			}
		}
		
		/// <summary>
		/// Receives extended (stderr) text from the remote side.
		/// </summary>
		public string ReceiveExtendedText() {
			// Stderr-only counterpart: with no stdout buffer, any stdout stays buffered for
			// ReceiveText.
			byte[] data = null;
			byte[] extData = null;
			int size = 0;
			int extSize = 32768;
			SBUtils.__Global.SetLength(ref extData, extSize);
			try {
				ReceiveData(ref data, ref size, ref extData, ref extSize);
				SBUtils.__Global.SetLength(ref extData, extSize);
				return SBSSHCommon.__Global.SSHDecodeString(extData, UseUTF8, CustomEncoding, null);
			}
			finally {
				SBUtils.__Global.ReleaseArray(ref data);
				SBUtils.__Global.ReleaseArray(ref extData);
			}
		}
		
		/// <summary>
		/// Sends the keep alive message.
		/// </summary>
		public void SendKeepAlive() {
			// Sent only on the primary channel and only while the session is active; otherwise
			// nothing happens.
			if (FClient.Active && FConnection != null) {
				FClient.SendKeepAlive(FConnection);
			}
		}
		
		/// <summary>
		/// Executes a command on the remote host and returns its output.
		/// </summary>
		public byte[] ExecuteCommand(string Cmd) {
			// Stderr is merged into the returned output, and the session is closed afterwards.
			byte[] stdErr = null;
			byte[] result = InternalExecuteCommand(Cmd, ref stdErr, true, false);
			SBUtils.__Global.ReleaseArray(ref stdErr);
			return result;
		}
		
		/// <summary>
		/// Executes a command on the remote host and returns its output. If the RedirectStdErr parameter is set to true, output on StdErr will be returned through this method.
		/// </summary>
		public byte[] ExecuteCommand(string Cmd, bool RedirectStdErr) {
			byte[] stdErr = null;
			byte[] result = InternalExecuteCommand(Cmd, ref stdErr, RedirectStdErr, false);
			SBUtils.__Global.ReleaseArray(ref stdErr);
			return result;
		}
		
		/// <summary>
		/// Executes a command on the remote host and returns its output. Output on StdErr is returned through the StdErrData parameter.
		/// </summary>
		public byte[] ExecuteCommand(string Cmd, ref byte[] StdErrData) {
			// Stderr is kept separate in StdErrData, which is replaced on each call, and the
			// session is closed afterwards.
			byte[] result = InternalExecuteCommand(Cmd, ref StdErrData, false, false);
			return result;
		}
		
		/// <summary>
		/// Executes a command on the remote host and returns its output. If the KeepConnectionOpen parameter is set to false, the connection is closed after receiving the command's output; otherwise it is left open.
		/// </summary>
		public byte[] ExecuteCommand(string Cmd, bool RedirectStdErr, bool KeepConnectionOpen) {
			byte[] stdErr = null;
			byte[] result = InternalExecuteCommand(Cmd, ref stdErr, RedirectStdErr, KeepConnectionOpen);
			SBUtils.__Global.ReleaseArray(ref stdErr);
			return result;
		}
		
		/// <summary>
		/// Executes a command on the remote host and returns its output. If the KeepConnectionOpen parameter is set to false, the connection is closed after receiving the command's output; otherwise it is left open.
		/// </summary>
		public byte[] ExecuteCommand(string Cmd, ref byte[] StdErrData, bool KeepConnectionOpen) {
			byte[] result = InternalExecuteCommand(Cmd, ref StdErrData, false, KeepConnectionOpen);
			return result;
		}
		
		/// <summary>
		/// Sends EOF to the remote side.
		/// </summary>
		public void SendEOF() {
			// The second channel is preferred, as in SendData. Unlike the automatic close under
			// SendCommandEOF, CloseLocal is called with true here.
			if (!(FClient.Active)) {
				throw new EElSimpleSSHClientError("SSH component not connected");
			}
			FLastOpTick = SBDateUtils.__Global.GetTickCount();
			if (FSecondConnection != null) {
				FSecondConnection.CloseLocal(true);
			}
			else if (FConnection != null) {
				FConnection.CloseLocal(true);
			}
		}
		
		/// <summary>
		/// Returns the SSH protocol version used for the connection.
		/// </summary>
		public short Version {
			get {
				return GetVersion();
			}
		}
		
		/// <summary>
		/// Terminal information used when requesting a pseudo-terminal.
		/// </summary>
		public SBSSHTerm.TElTerminalInfo TerminalInfo {
			// The setter also updates an open shell or command tunnel; see SetTerminalInfo.
			get {
				return FTerminalInfo;
			}
			set {
				SetTerminalInfo(value);
			}
		}
		
		/// <summary>
		/// Returns the exit status of a command executed by the remote host.
		/// </summary>
		public int ExitStatus {
			// Copied from a channel when it closes and reset to 0 when a new command request is
			// sent.
			get {
				return FExitStatus;
			}
		}
		
		/// <summary>
		/// Returns the signal name of a command executed by the remote host.
		/// </summary>
		public string ExitSignal {
			get {
				return FExitSignal;
			}
		}
		
		/// <summary>
		/// Returns the error message corresponding to an exit status of a command executed by the remote host.
		/// </summary>
		public string ExitMessage {
			get {
				return FExitMessage;
			}
		}
		
		/// <summary>
		/// Extended data type returned by the server.
		/// </summary>
		public int ExtendedDataType {
			// The type of the last stderr chunk received; it is 1 until stderr arrives.
			get {
				return FExtDataType;
			}
		}
		
		/// <summary>
		/// Returns the total number of bytes sent by this client for the current connection.
		/// </summary>
		public Int64 TotalBytesSent {
			get {
				return GetTotalBytesSent();
			}
		}
		
		/// <summary>
		/// Returns the total number of bytes received by this client for the current connection.
		/// </summary>
		public Int64 TotalBytesReceived {
			get {
				return GetTotalBytesReceived();
			}
		}
		
		/// <summary>
		/// Command to execute remotely.
		/// </summary>
		public string Command {
			get {
				return GetCommand();
			}
			set {
				SetCommand(value);
			}
		}
		
		/// <summary>
		/// The list is read by Open and copied into the command tunnel there. Changes after opening
		/// apply from the next Open.
		/// </summary>
		public SBStringList.TElStringList Commands {
			get {
				return FCommands;
			}
		}
		
		/// <summary>
		/// Subsystem to enable on the remote side.
		/// </summary>
		public string Subsystem {
			// A non-empty value makes Open choose subsystem mode over shell or commands.
			get {
				return FSubsystem;
			}
			set {
				FSubsystem = value;
			}
		}
		
		/// <summary>
		/// If this property is set to true, the component will automatically issue EOF once a command or subsystem channel is opened.
		/// </summary>
		public bool SendCommandEOF {
			get {
				return FSendCommandEOF;
			}
			set {
				FSendCommandEOF = value;
			}
		}
		
		/// <summary>
		/// Which protocol versions are supported.
		/// </summary>
		public short Versions {
			get {
				return GetVersions();
			}
			set {
				SetVersions(value);
			}
		}
		
		/// <summary>
		/// Custom environment variables to set.
		/// </summary>
		public SBStringList.TElStringList Environment {
			// Copied into each tunnel when it is created, so changes affect only channels opened
			// later.
			get {
				return FEnvironment;
			}
		}
		
		/// <summary>
		/// Should terminal be requested.
		/// This is only used in shell and command modes.
		/// </summary>
		public bool RequestTerminal {
			// Read when a shell, command or second-channel tunnel is created.
			get {
				return FRequestTerminal;
			}
			set {
				FRequestTerminal = value;
			}
		}
		
		/// <summary>
		/// Whether to wait a little bit before polling again when no data arrives while a command is being executed.
		/// </summary>
		public bool ThrottleControl {
			// Read on every pass of the ExecuteCommand loop, so a change takes effect at once.
			get {
				return FThrottleControl;
			}
			set {
				FThrottleControl = value;
			}
		}
		
		/// <summary>
		/// Determines whether the ExecuteCommand method should raise an exception if the timeout is exceeded while receiving the command output, or just return the data received so far.
		/// </summary>
		public bool RaiseExceptionOnCommandTimeout {
			get {
				return FRaiseExceptionOnCommandTimeout;
			}
			set {
				FRaiseExceptionOnCommandTimeout = value;
			}
		}
		
		/// <summary>
		/// Determines whether an exception should be raised if any tunnel fails to be opened.
		/// </summary>
		public bool RaiseExceptionOnTunnelFailure {
			get {
				return FRaiseExceptionOnTunnelFailure;
			}
			set {
				FRaiseExceptionOnTunnelFailure = value;
			}
		}
		
		/// <summary>
		/// Raised by both the primary and second-channel error handlers with this component as the
		/// sender.
		/// </summary>
		public event SBSSHCommon.TSSHErrorEvent OnTunnelError {
			add {
				FOnTunnelError = System.Delegate.Combine(FOnTunnelError, value) as SBSSHCommon.TSSHErrorEvent;
			}
			remove {
				FOnTunnelError = System.Delegate.Remove(FOnTunnelError, value) as SBSSHCommon.TSSHErrorEvent;
			}
		}
		
		/// <summary>
		/// Raised before each command request, just before the exit fields are reset.
		/// </summary>
		public event SBSSHCommon.TSSHCommandExecutionEvent OnSendCommandRequest {
			add {
				FOnSendCommandRequest = System.Delegate.Combine(FOnSendCommandRequest, value) as SBSSHCommon.TSSHCommandExecutionEvent;
			}
			remove {
				FOnSendCommandRequest = System.Delegate.Remove(FOnSendCommandRequest, value) as SBSSHCommon.TSSHCommandExecutionEvent;
			}
		}
		
		/// <summary>
		/// Fired when a command completes.
		/// </summary>
		public event SBSSHCommon.TSSHCommandCompletedEvent OnCommandCompleted {
			add {
				FOnCommandCompleted = System.Delegate.Combine(FOnCommandCompleted, value) as SBSSHCommon.TSSHCommandCompletedEvent;
			}
			remove {
				FOnCommandCompleted = System.Delegate.Remove(FOnCommandCompleted, value) as SBSSHCommon.TSSHCommandCompletedEvent;
			}
		}
		
		/// <summary>
		/// Set to true if you want the component to encode/decode all string data to/from UTF-8.
		/// </summary>
		public bool UseUTF8 {
			get {
				return GetUseUTF8();
			}
			set {
				SetUseUTF8(value);
			}
		}
		
		/// <summary>
		/// Specifies whether incoming data should be processed when data is sent.
		/// </summary>
		public bool CheckForIncomingDataOnSend {
			// Only has an effect when the internal socket is used.
			get {
				return FCheckForIncomingDataOnSend;
			}
			set {
				FCheckForIncomingDataOnSend = value;
			}
		}
		
		/// <summary>
		/// Sends the SSH ID string early (before version negotiation).
		/// </summary>
		public bool EarlyIdString {
			get {
				return GetEarlyIdString();
			}
			set {
				SetEarlyIdString(value);
			}
		}
		
		/// <summary>
		/// The remote SSH server address.
		/// </summary>
		public override string Address {
			get {
				return FAddress;
			}
			// Assignment goes through SetAddress; Open also uses the Address as the default GSS
			// host name.
			set {
				SetAddress(value);
			}
		}
		
		/// <summary>
		/// The remote SSH server port.
		/// </summary>
		public override int Port {
			get {
				return FPort;
			}
			set {
				SetPortValue(value);
			}
		}
	}
	
	#pragma warning restore
}
