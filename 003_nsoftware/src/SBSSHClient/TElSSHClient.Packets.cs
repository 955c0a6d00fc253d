/*
 * Handles the SSH2 connection-layer messages that arrive from the server: replies to channel and
 * global requests, channel data and extended data, server-initiated channel opens, open failures,
 * EOF, close, channel requests and window adjustments. Most handlers read fixed fields after the
 * message byte with the SBSSHUtils readers, bounded by Size, and find the connection through
 * SSH1GetTunnelConnectionByLocalChannel. Malformed input or an unknown channel usually ends the
 * whole session through DoError(6) followed by CloseByError. Session setup is driven by
 * Connection.InternalState: one request is sent, the state is advanced, and the matching success
 * or failure reply picks the next step. The reply handlers then call
 * SSH2EstablishSingleInteractiveSession(FLastTunnelIndex + 1), and the remote-forward replies are
 * matched in order against the FRequestedRemoteForwardings queue.
 */
using System;

namespace SBSSHClient
{
	public partial class TElSSHClient : SBSSHCommon.TElSSHClass
	{

		/// <summary>
		/// Advances a channel's setup when the server accepts a channel request. In state 2 it
		/// sends the request that matches the tunnel type and moves to state 6, 8, 9 or 10, so that
		/// the next success reply for that channel lands in the matching branch below. In those
		/// four states the reply confirms the main request, so the tunnel is opened and setup of
		/// the next tunnel starts. In state 11 it hands the connection to the SSH2Establish method
		/// for its tunnel type. In any other state it does nothing.
		/// </summary>
		protected internal void SSH2ParseServerChannelSuccess(byte[] Buffer, int Size)
		{
			int LocalChannel;
			TElSSHClientTunnelConnection Connection;

			var _ = this;

			try
			{
				// Offset 1 skips the message-type byte, so the first field read is the recipient
				// channel number, which is this client's local channel.
				LocalChannel = (int)SBSSHUtils.__Global.ReadLengthInt32(Buffer, 1, Size);
			}
			catch (Exception E)
			{
				// When DefaultExceptionHandler returns true the exception is rethrown. Otherwise
				// the parse failure ends the session as an invalid packet; the same pattern
				// appears in every handler below.
				if (SBBaseClasses.__Global.DefaultExceptionHandler(E, _.InternalObjectID))
					throw;
				_.DoError(6);
				_.CloseByError("Invalid packet");
				return;
			}

			if (SBDumper.__Global.Dumper() != null && (SBDumper.__Global.Dumper().Level != SBDumper.TSBDumperDetailLevel.ddlNone))
				SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, _.InternalObjectID, "SSH", "SBSSHClient", "TElSSHClient", "SSH2ParseServerChannelSuccess",
					SBStrUtils.__Global.IntToStr(LocalChannel));

			// A reply for a channel that has no connection is treated as a protocol error, and the
			// whole session is closed.
			Connection = _.SSH1GetTunnelConnectionByLocalChannel(LocalChannel);
			if (Connection == null)
			{
				_.DoError(6);
				_.CloseByError("Invalid packet");
				return;
			}
			
			if (Connection.InternalState == 2)
			{
				if (Connection.Tunnel is SBSSHCommon.TElShellSSHTunnel)
				{
					// The environment goes out before the shell request. InternalState is changed
					// before the request is sent, so a reply that comes back for it is handled by
					// the state 6 branch.
					_.SSH2SendEnvironment(Connection.RemoteChannel, ((Connection.Tunnel as SBSSHCommon.TElShellSSHTunnel)).Environment);
					Connection.InternalState = 6;
					_.SSH2SendChannelRequestShell(Connection.RemoteChannel);
				}
				else
				if (Connection.Tunnel is SBSSHCommon.TElCommandSSHTunnel)
				{
					_.SSH2SendEnvironment(Connection.RemoteChannel, ((Connection.Tunnel as SBSSHCommon.TElCommandSSHTunnel)).Environment);
					Connection.InternalState = 8;
                    // ActiveCommand indexes into Commands. If it is past the end, an exec request
                    // with an empty command is sent instead. For example, with two commands and
                    // ActiveCommand equal to 2, the command is "".
                    int index = ((Connection.Tunnel as SBSSHCommon.TElCommandSSHTunnel)).ActiveCommand;
                    if (index < ((Connection.Tunnel as SBSSHCommon.TElCommandSSHTunnel)).Commands.Count)
                    {
                        String command = ((Connection.Tunnel as SBSSHCommon.TElCommandSSHTunnel)).Commands[index];
                        // DoSendCommandRequest is raised with the command and its index before the
                        // exec request is sent.
                        _.DoSendCommandRequest(Connection.Tunnel as SBSSHCommon.TElCommandSSHTunnel, command, index);
                        _.SSH2SendChannelRequestExec(Connection.RemoteChannel, command);
                    }
                    else
                    {
                        _.SSH2SendChannelRequestExec(Connection.RemoteChannel, "");
                    }

					// With FIsPMPServer set, the tunnel is opened right after the exec request is
					// sent, without waiting for the server's reply to it.
					if (FIsPMPServer)
						Connection.Tunnel.DoOpen(Connection);
				}
				else
				if (Connection.Tunnel is SBSSHCommon.TElSubsystemSSHTunnel)
				{
					Connection.InternalState = 9;
					// Subsystem tunnels send no environment; only the subsystem name, as bytes,
					// goes into the request.
					_.SSH2SendChannelRequestSubsystem(Connection.RemoteChannel, SBUtils.__Global.BytesOfString((Connection.Tunnel as SBSSHCommon.TElSubsystemSSHTunnel).Subsystem));
				}
				else
				if (Connection.Tunnel is SBSSHCommon.TElX11ForwardSSHTunnel)
				{
					_.SSH2SendEnvironment(Connection.RemoteChannel, ((Connection.Tunnel as SBSSHCommon.TElX11ForwardSSHTunnel)).Environment);
					Connection.InternalState = 10;
					_.SSH2SendChannelRequestX11(Connection.RemoteChannel, ((Connection.Tunnel as SBSSHCommon.TElX11ForwardSSHTunnel)).AuthenticationProtocol, ((Connection.Tunnel as SBSSHCommon.TElX11ForwardSSHTunnel)).ScreenNumber, ((Connection.Tunnel as SBSSHCommon.TElX11ForwardSSHTunnel)).Cookie);
				}
				// This runs for every tunnel in state 2, including a tunnel whose type matched
				// none of the branches above.
				_.SSH2EstablishSingleInteractiveSession(FLastTunnelIndex + 1);
			}
			else
			if (Connection.InternalState == 6)
			{
				// The server accepted the main request, so the tunnel is opened and setup moves to
				// the next tunnel. States 8, 9 and 10 below do the same.
				Connection.Tunnel.DoOpen(Connection);
				_.SSH2EstablishSingleInteractiveSession(FLastTunnelIndex + 1);
			}
			else
			if (Connection.InternalState == 8)
			{
				Connection.Tunnel.DoOpen(Connection);
				_.SSH2EstablishSingleInteractiveSession(FLastTunnelIndex + 1);
			}
			else
			if (Connection.InternalState == 9)
			{
				Connection.Tunnel.DoOpen(Connection);
				_.SSH2EstablishSingleInteractiveSession(FLastTunnelIndex + 1);
			}
			else
			if (Connection.InternalState == 10)
			{
				Connection.Tunnel.DoOpen(Connection);
				_.SSH2EstablishSingleInteractiveSession(FLastTunnelIndex + 1);
			}
			else
			if (Connection.InternalState == 11)
			{
				// State 11 only dispatches to the establish method for the tunnel type. Nothing
				// else is sent from here.
				if (Connection.Tunnel is SBSSHCommon.TElShellSSHTunnel)
				{
					_.SSH2EstablishShell(Connection);
				}
				else
				if (Connection.Tunnel is SBSSHCommon.TElCommandSSHTunnel)
				{
					_.SSH2EstablishCommand(Connection);
				}
				else
				if (Connection.Tunnel is SBSSHCommon.TElSubsystemSSHTunnel)
				{
					_.SSH2EstablishSubsystem(Connection);
				}
				else
				if (Connection.Tunnel is SBSSHCommon.TElX11ForwardSSHTunnel)
				{
					_.SSH2EstablishX11(Connection);
				}
			}
		}
		
		/// <summary>
		/// Handles the server rejecting a channel request. In state 2 the rejection is not fatal:
		/// the main request is still sent, as it is on success, but without an environment. A
		/// rejected main request raises tunnel error 705; shell and command channels (states 6 and
		/// 8) are also closed first. In state 11 the X11 tunnel targeting this tunnel is told of
		/// the failure, and setup then goes on as it would on success.
		/// </summary>
		protected internal void SSH2ParseServerChannelFailure(byte[] Buffer, int Size)
		{
			var _ = this;
			// The whole body sits inside the try. An exception from any callback it raises is
			// therefore handled like a parse error unless DefaultExceptionHandler asks for a
			// rethrow.
			try
			{
				int LocalChannel = (int)SBSSHUtils.__Global.ReadLengthInt32(Buffer, 1, Size);
				if (SBDumper.__Global.Dumper() != null && (SBDumper.__Global.Dumper().Level != SBDumper.TSBDumperDetailLevel.ddlNone))
					SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, _.InternalObjectID, "SSH", "SBSSHClient", "TElSSHClient", "SSH2ParseServerChannelFailure",
						SBStrUtils.__Global.IntToStr(LocalChannel));
				
				TElSSHClientTunnelConnection Connection = _.SSH1GetTunnelConnectionByLocalChannel(LocalChannel);
				if (Connection == null)
				{
					_.DoError(6);
					_.CloseByError("Invalid packet");
					return;
				}
				if (Connection.InternalState == 2)
				{
					if (Connection.Tunnel is SBSSHCommon.TElShellSSHTunnel)
					{
						Connection.InternalState = 6;
						_.SSH2SendChannelRequestShell(Connection.RemoteChannel);
					}
					else
					if (Connection.Tunnel is SBSSHCommon.TElCommandSSHTunnel)
					{
						Connection.InternalState = 8;
                        int index = (Connection.Tunnel as SBSSHCommon.TElCommandSSHTunnel).ActiveCommand;
                        if (index < (Connection.Tunnel as SBSSHCommon.TElCommandSSHTunnel).Commands.Count)
                        {
                            String command = (Connection.Tunnel as SBSSHCommon.TElCommandSSHTunnel).Commands[index];
                            _.DoSendCommandRequest(Connection.Tunnel as SBSSHCommon.TElCommandSSHTunnel, command, index);
                            _.SSH2SendChannelRequestExec(Connection.RemoteChannel, command);
                        }
                        else
                        {
                            _.SSH2SendChannelRequestExec(Connection.RemoteChannel, "");
                        }

                        if (FIsPMPServer)
							Connection.Tunnel.DoOpen(Connection);
					}
					else
					if (Connection.Tunnel is SBSSHCommon.TElSubsystemSSHTunnel)
					{
						Connection.InternalState = 9;
						_.SSH2SendChannelRequestSubsystem(Connection.RemoteChannel, SBUtils.__Global.BytesOfString((Connection.Tunnel as SBSSHCommon.TElSubsystemSSHTunnel).Subsystem));
					}
					else
						if (Connection.Tunnel is SBSSHCommon.TElX11ForwardSSHTunnel)
					{
						Connection.InternalState = 10;
						_.SSH2SendChannelRequestX11(Connection.RemoteChannel, ((Connection.Tunnel as SBSSHCommon.TElX11ForwardSSHTunnel)).AuthenticationProtocol, ((Connection.Tunnel as SBSSHCommon.TElX11ForwardSSHTunnel)).ScreenNumber, ((Connection.Tunnel as SBSSHCommon.TElX11ForwardSSHTunnel)).Cookie);
					}
					_.SSH2EstablishSingleInteractiveSession(FLastTunnelIndex + 1);
				}
				else
				if (Connection.InternalState == 9 || Connection.InternalState == 10)
					DoTunnelError(Connection.Tunnel, 705, Connection.Data);
				else
				if (Connection.InternalState == 8 || Connection.InternalState == 6)
				{
					// The channel is closed before the error is raised, so the error handler sees
					// a tunnel that is already closing.
					_.SSH2CloseTunnel(Connection, false);
					DoTunnelError(Connection.Tunnel, 705, Connection.Data);
				}
				else
				if (Connection.InternalState == 11)
				{
					// Only the first X11 forward tunnel whose Target is this connection's tunnel
					// gets the error, because of the break.
					for (int i = 0; i < FTunnelList.Count; ++i)
					{
						if (((FTunnelList [i] is SBSSHCommon.TElX11ForwardSSHTunnel && (FTunnelList [i] as SBSSHCommon.TElX11ForwardSSHTunnel).Target == Connection.Tunnel)))
						{
							DoTunnelError(FTunnelList[i], 705, null);
							break;
						}
					}
					if (Connection.Tunnel is SBSSHCommon.TElShellSSHTunnel)
						_.SSH2EstablishShell(Connection);
					else
						if (Connection.Tunnel is SBSSHCommon.TElCommandSSHTunnel)
							_.SSH2EstablishCommand(Connection);
						else
							if (Connection.Tunnel is SBSSHCommon.TElSubsystemSSHTunnel)
								_.SSH2EstablishSubsystem(Connection);
							else
								if (Connection.Tunnel is SBSSHCommon.TElX11ForwardSSHTunnel)
									_.SSH2EstablishX11(Connection);
				}
			}
			catch (Exception E)
			{
				if (SBBaseClasses.__Global.DefaultExceptionHandler(E, _.InternalObjectID))
					throw;
				_.DoError(6);
				_.CloseByError("Invalid packet");
			}
		}
		
		/// <summary>
		/// Delivers a channel data message. Its layout is the channel number at offset 1, the
		/// payload length at offset 5 and the payload from offset 9. Before the payload is handed
		/// to the connection, the local receive window is charged for it.
		/// </summary>
		protected internal void SSH2ParseServerChannelData(byte[] Buffer, int Size)
		{
			var _ = this;
			int Local;
			uint DataSize;
			TElSSHClientTunnelConnection Connection;
			byte[] Data = null;
			
			if (SBDumper.__Global.Dumper() != null && (SBDumper.__Global.Dumper().Level != SBDumper.TSBDumperDetailLevel.ddlNone))
				SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, _.InternalObjectID, "SSH", "SBSSHClient", "TElSSHClient", "SSH2ParseServerChannelData",
					"");
			try {
			Local = (int)SBSSHUtils.__Global.ReadLengthInt32(Buffer, 1, Size);
			} catch (Exception E) {
				if (SBBaseClasses.__Global.DefaultExceptionHandler(E, _.InternalObjectID))
					throw;
				_.DoError(6);
				_.CloseByError("Invalid packet");
				return;
			}
			Connection = _.SSH1GetTunnelConnectionByLocalChannel(Local);
			if (Connection == null)
			{
				_.DoError(6);
				_.CloseByError("Invalid packet");
				return;
			}
			try {
			DataSize = SBSSHUtils.__Global.ReadLength(Buffer, 5, Size);
			} catch (Exception E) {
				if (SBBaseClasses.__Global.DefaultExceptionHandler(E, _.InternalObjectID))
					throw;
				_.DoError(6);
				_.CloseByError("Invalid packet");
				return;
			}
			// The payload must fit within Size after the 9 header bytes, and Size must not exceed
			// the buffer, with a null buffer counting as length 0. For example, Size 109 allows at
			// most 100 data bytes, so a length of 101 is rejected.
			if ((long)DataSize > (long)Size - 9 || (long)Size > ((Buffer == null) ? 0 : Buffer.Length))
			{
				_.DoError(6);
				_.CloseByError("Invalid packet");
				return;
			}
			// The window shrinks by each payload. When it drops below FMinWindowSize, it is raised
			// by FDefaultWindowSize and a window adjust for the same amount is sent. For example,
			// a window of 1000 that receives 800 bytes is left at 200; if 200 is under the
			// minimum, it becomes 200 + FDefaultWindowSize.
			Connection.LocalWindowSize = Connection.LocalWindowSize - (int)DataSize;
			if (Connection.LocalWindowSize < FMinWindowSize)
			{
				Connection.LocalWindowSize = Connection.LocalWindowSize + FDefaultWindowSize;
				_.SSH2SendChannelWindowAdjust(Connection.RemoteChannel, (uint)FDefaultWindowSize);
			}
			if (Connection != null)
			{
				// The payload is copied into its own array, and the finally block calls
				// ReleaseArray on it whether DoData returns or throws.
				SBUtils.__Global.SetLength(ref Data, (int)DataSize);
				SBBufferUtils.__Global.SBMove(Buffer, 9, Data, 0, (int)DataSize);
                try
                {
                    Connection.DoData(Data);
                }
                finally
                {
					SBUtils.__Global.ReleaseArray(ref Data);
                }
            }
		}

		/// <summary>
		/// Delivers extended channel data. Its layout is the channel at 1, the data type code at 5,
		/// the length at 9 and the payload from 13, so the length check subtracts 13 instead of 9.
		/// The window is accounted for exactly as for plain data.
		/// </summary>
		protected internal void SSH2ParseServerChannelExtendedData(byte[] Buffer, int Size)
		{
			var _ = this;
			uint Type, DataSize;
			int Local;
			TElSSHClientTunnelConnection Connection;
			Exception E;
			byte[] Data = null;
			try
			{
				Local = (int)SBSSHUtils.__Global.ReadLengthInt32(Buffer, 1, Size);
			}
			catch (Exception tempException_E)
			{
				E = tempException_E;
				if (SBBaseClasses.__Global.DefaultExceptionHandler(E, _.InternalObjectID))
					throw;
				_.DoError(6);
				_.CloseByError("Invalid packet");
				return;
			}
			Connection = _.SSH1GetTunnelConnectionByLocalChannel(Local);
			if (Connection == null)
			{
				_.DoError(6);
				_.CloseByError("Invalid packet");
				return;
			}
			try {
			Type = SBSSHUtils.__Global.ReadLength(Buffer, 5, Size);
			DataSize = SBSSHUtils.__Global.ReadLength(Buffer, 9, Size);
			} catch (Exception tempException2_E) {
				E = tempException2_E;
				if (SBBaseClasses.__Global.DefaultExceptionHandler(E, _.InternalObjectID))
					throw;
				_.DoError(6);
				_.CloseByError("Invalid packet");
				return;
			}
			if ((long)DataSize > (long)Size - 13 || (long)Size > ((Buffer == null) ? 0 : Buffer.Length))
			{
				_.DoError(6);
				_.CloseByError("Invalid packet");
				return;
			}
			Connection.LocalWindowSize = Connection.LocalWindowSize - (int)DataSize;
			if (Connection.LocalWindowSize < FMinWindowSize)
			{
				Connection.LocalWindowSize = Connection.LocalWindowSize + FDefaultWindowSize;
				_.SSH2SendChannelWindowAdjust(Connection.RemoteChannel, (uint)FDefaultWindowSize);
			}
			if (Connection != null)
			{
				// FExtDataType is set before DoExtendedData runs, so the handler can read the type
				// of the payload it is given.
				Connection.FExtDataType = (int)Type;
				SBUtils.__Global.SetLength(ref Data, (int)DataSize);
				SBBufferUtils.__Global.SBMove(Buffer, 13, Data, 0, (int)DataSize);
                try
                {
                    Connection.DoExtendedData(Data);
                }
                finally
                {
					SBUtils.__Global.ReleaseArray(ref Data);
                }
            }
		}
		
		/// <summary>
		/// Handles a channel the server opens toward the client. Only "forwarded-tcpip" and "x11"
		/// are acted on. The type string is read at offset 1, and p then tracks the offset of the
		/// next field. For "x11", which is 3 bytes long, the sender channel is at 8, the window at
		/// 12, the packet size at 16, and p ends at 20.
		/// </summary>
		protected internal void SSH2ParseServerChannelOpen(byte[] Buffer, int Size)
		{
			var _ = this;

			int Remote, LocalPort;
			uint WindowSize, PacketSize;
			TElSSHClientTunnelConnection Connection;
			SBSSHCommon.TElCustomSSHTunnel Tunnel;
			byte[] Type = null, OriginatorIP = null, OriginIP = null;
			Exception E;
			try
			{
				int p;
				try
				{
					Type = SBSSHUtils.__Global.ReadBuffer(Buffer, 1, Size);
					Remote = (int)SBSSHUtils.__Global.ReadLengthInt32(Buffer, 5 + ((Type == null) ? 0 : Type.Length), Size);
					p = 9 + ((Type == null) ? 0 : Type.Length);
					WindowSize = SBSSHUtils.__Global.ReadLength(Buffer, p, Size);
					p += 4;
					PacketSize = SBSSHUtils.__Global.ReadLength(Buffer, p, Size);
					p += 4;
				}
				catch (Exception tempException_E)
				{
					E = tempException_E;
					if (SBBaseClasses.__Global.DefaultExceptionHandler(E, _.InternalObjectID))
						throw;
					_.DoError(6);
					_.CloseByError("Invalid packet");
					return;
				}

				int i;

				if (SBBufferUtils.__Global.CompareContent(Type, SBUtils.__Global.BytesOfString("forwarded-tcpip")))
				{
					try
					{
						// The first string, then a 32-bit port and then a second string are read.
						// The port is the only value used to choose a tunnel.
						OriginatorIP = SBSSHUtils.__Global.ReadBuffer(Buffer, p, Size);
						p = p + 4 + ((OriginatorIP == null) ? 0 : OriginatorIP.Length);
						LocalPort = (int)SBSSHUtils.__Global.ReadLength(Buffer, p, Size);
						p += 4;
						OriginIP = SBSSHUtils.__Global.ReadBuffer(Buffer, p, Size);
					}
					catch (Exception tempException2_E)
					{
						E = tempException2_E;
						if (SBBaseClasses.__Global.DefaultExceptionHandler(E, _.InternalObjectID))
							throw;
						_.DoError(6);
						_.CloseByError("Invalid packet");
						return;
					}

					Tunnel = null;
					Connection = null;
					if (FTunnelList != null)
					{
						for (i = 0; i < FTunnelList.Count; ++i)
						{
							// The first remote port forward tunnel whose requested Port or
							// server-assigned BoundPort equals the port takes the channel. This
							// lets a forward requested with port 0 match on the port the server
							// bound.
							if (((FTunnelList[i] is SBSSHCommon.TElRemotePortForwardSSHTunnel) && (((FTunnelList[i] as SBSSHCommon.TElRemotePortForwardSSHTunnel)).Port == LocalPort || (FTunnelList[i] as SBSSHCommon.TElRemotePortForwardSSHTunnel).BoundPort == LocalPort)))
							{
								Tunnel = FTunnelList [i];
								break;
							}
						}
					}

					if (Tunnel != null)
					{
						// The application decides through DoTunnelRequest. On refusal, an open
						// failure with code 1 and the text "Forbidden" is sent to the server's
						// channel.
						if (_.DoTunnelRequest(Tunnel))
						{
							_.SSH2CreateChannel(Tunnel, ref Connection);
							Connection.RemoteChannel = Remote;
							Connection.WindowSize = WindowSize;
							// The local window is fixed at 32768, and both the window and the
							// packet size advertised in the confirmation are 32768. The server's
							// own packet size is stored as MaxPacketSize.
							Connection.LocalWindowSize = 32768;
							Connection.MaxPacketSize = (int)PacketSize;

							_.SSH2SendChannelOpenConfirmation(Connection.RemoteChannel, Connection.LocalChannel,
								32768, 32768);
							Tunnel.DoOpen(Connection);
						}
						else
							_.SSH2SendChannelOpenFailure(Remote, 1, SBStrUtils.__Global.StrToUTF8("Forbidden"), SBUtils.__Global.EmptyArray());
					}
				}
				else
					if (SBBufferUtils.__Global.CompareContent(Type, SBUtils.__Global.BytesOfString("x11")))
				{
					try
					{
						OriginatorIP = SBSSHUtils.__Global.ReadBuffer(Buffer, p, Size);
						p = p + 4 + ((OriginatorIP == null) ? 0 : OriginatorIP.Length);
						// The trailing 32-bit value is read only so that a truncated packet is
						// caught; the value itself is discarded.
						SBSSHUtils.__Global.ReadLength(Buffer, p, Size);
					}
					catch (Exception tempException3_E)
					{
						E = tempException3_E;
						if (SBBaseClasses.__Global.DefaultExceptionHandler(E, _.InternalObjectID))
							throw;
						_.DoError(6);
						_.CloseByError("Invalid packet");
						return;
					}

					Tunnel = null;
					Connection = null;
					if (FTunnelList != null)
					{
						for (i = 0; i < FTunnelList.Count; ++i)
						{
							// The first X11 forward tunnel in the list takes the channel. There is
							// no DoTunnelRequest check here, unlike for TCP forwards.
							if ((FTunnelList [i] is SBSSHCommon.TElX11ForwardSSHTunnel))
							{
								Tunnel = FTunnelList [i];
								break;
							}
						}
					}
					if (Tunnel != null)
					{
						_.SSH2CreateChannel(Tunnel, ref Connection);
						Connection.RemoteChannel = Remote;
						Connection.WindowSize = WindowSize;
						Connection.LocalWindowSize = 32768;
						// Unlike the TCP case, MaxPacketSize is set to 32768 rather than to the
						// PacketSize the server sent.
						Connection.MaxPacketSize = 32768;

						_.SSH2SendChannelOpenConfirmation(Connection.RemoteChannel, Connection.LocalChannel, Connection.LocalWindowSize,
							Connection.MaxPacketSize);
						Tunnel.DoOpen(Connection);
					}
					else
					{
						// An x11 open with no X11 forward tunnel configured ends the whole session
						// with error 200.
						_.DoError(200);
						_.CloseByError("Internal error");
						return;
					}
				}
			}
			finally
			{
				// The finally block releases the parsed strings on every path out of the method,
				// including the early returns.
				SBUtils.__Global.ReleaseArray(ref Type);
				SBUtils.__Global.ReleaseArray(ref OriginatorIP);
				SBUtils.__Global.ReleaseArray(ref OriginIP);
			}
		}

		/// <summary>
		/// Handles a rejected channel open. It reads the local channel, the server's error code and
		/// a description, and stores the decoded description in FErrorString. It then detaches the
		/// connection from FChannels and from its tunnel and passes the server's code to the
		/// tunnel's DoError.
		/// </summary>
		protected internal void SSH2ParseServerChannelOpenFailure(byte[] Buffer, int Size)
		{
			var _ = this;
			try
			{
				int LocalChannel = (int)SBSSHUtils.__Global.ReadLengthInt32(Buffer, 1, Size);
				uint ErrorCode = SBSSHUtils.__Global.ReadLength(Buffer, 5, Size);
				byte[] Error = SBSSHUtils.__Global.ReadBuffer(Buffer, 9, Size);
				byte[] tempArray = Error;
				// The raw description is passed to DoDataDebug only when it is non-empty.
				if (((tempArray == null) ? 0 : tempArray.Length) > 0)
					_.DoDataDebug(Error);
				if (SBDumper.__Global.Dumper() != null && (SBDumper.__Global.Dumper().Level != SBDumper.TSBDumperDetailLevel.ddlNone))
					SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, _.InternalObjectID, "SSH", "SBSSHClient", "TElSSHClient", "SSH2ParseServerChannelOpenFailure",
						SBStrUtils.__Global.IntToStr(LocalChannel) + ", " + SBStrUtils.__Global.IntToStr((long)ErrorCode) + ", " + SBStrUtils.__Global.UTF8ToStr(Error));

				FErrorString = _.DecodeString(Error);
				SBUtils.__Global.ReleaseArray(ref Error);
				TElSSHClientTunnelConnection Connection = _.SSH1GetTunnelConnectionByLocalChannel(LocalChannel);
				if (Connection != null)
				{
					FChannels.Remove(Connection);
					Connection.Tunnel.RemoveConnection(Connection);
					Connection.Tunnel.DoError((int)ErrorCode, Connection.Data);
					// A connection with FLockFlag set is not freed here; it is only marked with
					// FDirtyFlag. Otherwise it is freed through FreeAndNil, which takes an object
					// reference, so a temporary is used.
					if (Connection.FLockFlag)
					{
						Connection.FDirtyFlag = true;
					}
					else
					{
						object tempRefParam = Connection;
						SBUtils.__Global.FreeAndNil(ref tempRefParam);
						Connection = (TElSSHClientTunnelConnection)tempRefParam;
					}
				}
				else
				{
					_.DoError(6);
					_.CloseByError("Invalid packet");
					return;
				}
			}
			catch (Exception E)
			{
				if (SBBaseClasses.__Global.DefaultExceptionHandler(E, _.InternalObjectID))
					throw;
				_.DoError(6);
				_.CloseByError("Invalid packet");
			}
		}
		
		/// <summary>
		/// On EOF from the server the client sends its own channel close, once, guarded by
		/// LocalChannelClosed. The connection itself is kept until the server's close arrives.
		/// </summary>
		protected internal void SSH2ParseServerChannelEOF(byte[] Buffer, int Size)
		{
			var _ = this;
			int Local;
			TElSSHClientTunnelConnection Connection;
			try
			{
				Local = (int)SBSSHUtils.__Global.ReadLengthInt32(Buffer, 1, Size);
			}
			catch (Exception E)
			{
				if (SBBaseClasses.__Global.DefaultExceptionHandler(E, _.InternalObjectID))
					throw;
				_.DoError(6);
				_.CloseByError("Invalid packet");
				return;
			}
			Connection = _.SSH1GetTunnelConnectionByLocalChannel(Local);
			if (Connection == null)
			{
				_.DoError(6);
				_.CloseByError("Invalid packet");
				return;
			}
			if (Connection.LocalChannelClosed == false)
			{
				_.SSH2SendChannelClose(Connection.RemoteChannel);
				Connection.LocalChannelClosed = true;
			}
		}
		
		/// <summary>
		/// Handles the server closing a channel. Unlike the other handlers, a close for an unknown
		/// channel is ignored rather than treated as an error. The channel is destroyed, and a
		/// command tunnel with commands left then opens a new session channel for the next command.
		/// </summary>
		protected internal void SSH2ParseServerChannelClose(byte[] Buffer, int Size)
		{
			var _ = this;
			int Local;
			TElSSHClientTunnelConnection Connection;
			try
			{
				Local = (int)SBSSHUtils.__Global.ReadLengthInt32(Buffer, 1, Size);
			}
			catch (Exception E)
			{
				if (SBBaseClasses.__Global.DefaultExceptionHandler(E, _.InternalObjectID))
					throw;
				_.DoError(6);
				_.CloseByError("Invalid packet");
				return;
			}
			if (SBDumper.__Global.Dumper() != null && (SBDumper.__Global.Dumper().Level != SBDumper.TSBDumperDetailLevel.ddlNone))
				SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, _.InternalObjectID, "SSH", "SBSSHClient", "TElSSHClient", "SSH2ParseServerChannelClose",
					SBStrUtils.__Global.IntToStr(Local));
			Connection = _.SSH1GetTunnelConnectionByLocalChannel(Local);
			SBSSHCommon.TElCommandSSHTunnel PMPTunnel;
			object PMPData;
			if (Connection == null)
				return;

			// The close is sent back only if the client has not already sent one, for example
			// after an EOF.
			Connection.RemoteChannelClosed = true;
			if (Connection.LocalChannelClosed == false)
			{
				_.SSH2SendChannelClose(Connection.RemoteChannel);
				Connection.LocalChannelClosed = true;
			}
			if (Connection.Tunnel is SBSSHCommon.TElCommandSSHTunnel)
			{
				// The tunnel and its Data are saved before SSH2DestroyChannel, because the old
				// connection is not used after it is destroyed.
				PMPTunnel = Connection.Tunnel as SBSSHCommon.TElCommandSSHTunnel;
                PMPData = Connection.Data;
			}
			else
			{
                PMPTunnel = null;
                PMPData = null;
			}

			// The second argument is true only when another command follows. For example, with 3
			// commands and ActiveCommand at 0 or 1 it is true, and at 2 it is false.
			_.SSH2DestroyChannel(Connection, PMPTunnel != null && PMPTunnel.ActiveCommand < PMPTunnel.Commands.Count - 1);

            if ((PMPTunnel != null) && PMPTunnel.ActiveCommand < PMPTunnel.Commands.Count - 1)
            {
                PMPTunnel.ActiveCommand++;
                // Connection is cleared so that SSH2CreateChannel fills it with the new
                // connection. The saved Data is then carried over, and opening the session
                // restarts setup for the next command.
                Connection = null;
                _.SSH2CreateChannel(PMPTunnel, ref Connection);
                Connection.Data = PMPData;
                _.SSH2SendChannelOpenSession(Connection.LocalChannel);
            }
		}
		
		/// <summary>
		/// Handles a channel request from the server. Its layout is the channel at 1, the request
		/// name at 5, the want-reply byte at 9 plus the name length, and request-specific fields
		/// from 10 plus the name length. Exit status and exit signal are stored on the connection.
		/// Every other request, including OpenSSH keepalive, counts as unsupported.
		/// </summary>
		protected internal void SSH2ParseServerChannelRequest(byte[] Buffer, int Size)
		{
			var _ = this;
			int Local;
			bool WantReply;
			byte[] Signal = null;
			bool Success;
			byte[] Data = default(byte[]);
			Exception E;
			try
			{
				uint ExitStatus;
				int p;
				try
				{
					Local = (int)SBSSHUtils.__Global.ReadLengthInt32(Buffer, 1, Size);
					Data = SBSSHUtils.__Global.ReadBuffer(Buffer, 5, Size);
					WantReply = SBSSHUtils.__Global.ReadBoolean(Buffer, 9 + ((Data == null) ? 0 : Data.Length), Size);
				}
				catch (Exception tempException_E)
				{
					E = tempException_E;
					if (SBBaseClasses.__Global.DefaultExceptionHandler(E, _.InternalObjectID))
						throw;
					_.DoError(6);
					_.CloseByError("Invalid packet");
					return;
				}
				Success = true;
				if (SBBufferUtils.__Global.CompareContent(Data, SBUtils.__Global.BytesOfString("exit-status")) == true)
				{
					try
					{
						// exit-status and exit-signal must not ask for a reply.
						// ThrowSilentException inside the try sends such a packet down the
						// invalid-packet path.
						if (WantReply)
							ThrowSilentException();
						ExitStatus = SBSSHUtils.__Global.ReadLength(Buffer, 10 + ((Data == null) ? 0 : Data.Length), Size);
					}
					catch (Exception tempException2_E)
					{
						E = tempException2_E;
						if (SBBaseClasses.__Global.DefaultExceptionHandler(E, _.InternalObjectID))
							throw;
						_.DoError(6);
						_.CloseByError("Invalid packet");
						return;
					}
					TElSSHClientTunnelConnection tempConnection = _.SSH1GetTunnelConnectionByLocalChannel(Local);
					if (tempConnection != null)
					{
						tempConnection.ExitStatus = (int)ExitStatus;
						// The exit code is stored, and CloseType is set to ctReturn, only if the
						// channel is known. An unknown channel is skipped silently.
						tempConnection.CloseType = SBSSHCommon.TSSHCloseType.ctReturn;
					}
				}
				else
					if (SBBufferUtils.__Global.CompareContent(Data, SBUtils.__Global.BytesOfString("exit-signal")) == true)
				{
					try
					{
						if (WantReply)
							ThrowSilentException();
						Signal = SBSSHUtils.__Global.ReadBuffer(Buffer, 10 + ((Data == null) ? 0 : Data.Length), Size);
					}
					catch (Exception tempException3_E)
					{
						E = tempException3_E;
						if (SBBaseClasses.__Global.DefaultExceptionHandler(E, _.InternalObjectID))
							throw;
						_.DoError(6);
						_.CloseByError("Invalid packet");
						return;
					}
					// The offset skips the request name and the signal string. For "exit-signal",
					// which is 11 bytes, the signal is read at 21; a 4-byte signal puts the
					// boolean at 29 and the message string at 30.
					p = 10 + ((Data == null) ? 0 : Data.Length) + 4 + ((Signal == null) ? 0 : Signal.Length);
					SBSSHUtils.__Global.ReadBoolean(Buffer, p, Size);
					p++;
					try
					{
						Data = SBSSHUtils.__Global.ReadBuffer(Buffer, p, Size);
					}
					catch (Exception tempException4_E)
					{
						E = tempException4_E;
						if (SBBaseClasses.__Global.DefaultExceptionHandler(E, _.InternalObjectID))
							throw;
						// A missing or unreadable message is not fatal: Data is reset to empty,
						// and the signal is still recorded.
						SBUtils.__Global.SetLength(ref Data, 0);
					}
					TElSSHClientTunnelConnection tempConnection2 = _.SSH1GetTunnelConnectionByLocalChannel(Local);
					if (tempConnection2 != null)
					{
						tempConnection2.ExitStatus = 0;
						tempConnection2.ExitSignal = SBStrUtils.__Global.DefEncodingToStr(Signal);
						tempConnection2.ExitMessage = _.DecodeString(Data);
						tempConnection2.CloseType = SBSSHCommon.TSSHCloseType.ctSignal;
					}
				}
				else
					if (SBBufferUtils.__Global.CompareContent(Data, SBUtils.__Global.BytesOfString("keepalive@openssh.com")) == true)
				{
					// Keepalive requests get the same failure reply as unknown requests when a
					// reply is wanted. Data is the only thing the server needs back.
					Success = false;
				}
				else
				{
					Success = false;
				}
				if (WantReply)
				{
					// A reply needs the remote channel number. If a reply is wanted for an unknown
					// channel, the session is closed with error 102.
					TElSSHClientTunnelConnection tempConnection3 = _.SSH1GetTunnelConnectionByLocalChannel(Local);
					if (tempConnection3 != null)
					{
						if (Success)
							_.SSH2SendChannelSuccess(tempConnection3.RemoteChannel);
						else
							_.SSH2SendChannelFailure(tempConnection3.RemoteChannel);
					}
					else
					{
						_.DoError(102);
						_.CloseByError("Invalid packet");
					}
				}
			}
			finally
			{
				SBUtils.__Global.ReleaseArray(ref Signal);
				SBUtils.__Global.ReleaseArray(ref Data);
			}
		}
		
		/// <summary>
		/// Adds the server's window increment to the send window of a known channel; unknown
		/// channels are ignored. The sum is computed in ulong and capped at uint.MaxValue. For
		/// example, 0xFFFFFF00 plus 0x200 would pass 2^32-1, so the window is set to the cap.
		/// </summary>
		protected internal void SSH2ParseServerChannelWindowAdjust(byte[] Buffer, int Size)
		{
			var _ = this;
			try
			{
				int Local = (int)SBSSHUtils.__Global.ReadLengthInt32(Buffer, 1, Size);
				uint Add = SBSSHUtils.__Global.ReadLength(Buffer, 5, Size);
				TElSSHClientTunnelConnection Connection = _.SSH1GetTunnelConnectionByLocalChannel(Local);
				if (Connection != null)
				{
					if (((ulong)Connection.WindowSize + Add) > 0xffffffffu)
						Connection.WindowSize = uint.MaxValue; // we can not store window larger than 2^32-1
					else
						Connection.WindowSize = Connection.WindowSize + Add;
					if (SBDumper.__Global.Dumper() != null && (SBDumper.__Global.Dumper().Level != SBDumper.TSBDumperDetailLevel.ddlNone))
						SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, _.InternalObjectID, "SSH", "SBSSHClient", "TElSSHClient", "SSH2ParseServerChannelWindowAdjust",
							"Increasing window by " + SBStrUtils.__Global.IntToStr((long)Add) + " bytes");
					// if window size is too big attempt to decrease it
					if (FIsOpenSSH && Connection.WindowSize == (256 * 1024))
					{
						if (Add == (128 * 1024))
							Connection.WindowSize = (uint)(128 * 1024);
					}

					// SendData is called with an empty array after every adjust of a known
					// channel.
					Connection.SendData(SBUtils.__Global.EmptyArray());
				}
			}
			catch (Exception E)
			{
				if (SBBaseClasses.__Global.DefaultExceptionHandler(E, _.InternalObjectID))
					throw;
				_.DoError(6);
				_.CloseByError("Invalid packet");
			}
		}
		
		/// <summary>
		/// Matches a global request success reply to the oldest pending remote forward in
		/// FRequestedRemoteForwardings. A reply that arrives while the queue is empty is ignored.
		/// </summary>
		protected internal void SSH2ParseServerRequestSuccess(byte[] Buffer, int Size)
		{
			var _ = this;

            if (FRequestedRemoteForwardings.Count > 0)
            {
                SBSSHCommon.TElRemotePortForwardSSHTunnel Tunnel = FRequestedRemoteForwardings[0] as SBSSHCommon.TElRemotePortForwardSSHTunnel;

                // When port 0 was requested, the reply carries the port the server chose, at
                // offset 1. If it cannot be read, BoundPort becomes 0 instead of the session being
                // closed. Otherwise BoundPort is simply the requested Port.
                if (Tunnel.Port == 0)
                {
                    try
                    {
                        int BoundPort = (int)SBSSHUtils.__Global.ReadLength(Buffer, 1, Size);

                        Tunnel.BoundPort = BoundPort;
                    }
                    catch (Exception E)
                    {
                        if (SBBaseClasses.__Global.DefaultExceptionHandler(E, _.InternalObjectID))
                            throw;

                        Tunnel.BoundPort = 0;
                    }
                }
                else
                    Tunnel.BoundPort = Tunnel.Port;

                // The entry is dequeued before DoSetupSucceeded is raised, so the next reply
                // matches the following request.
                FRequestedRemoteForwardings.RemoveAt(0);
                Tunnel.DoSetupSucceeded();
            }
        }
    }	
}
