/*
 * Builds and sends the client's SSH2 connection-layer messages: window adjustments, terminal size
 * changes, TCP/IP forwarding requests, channel data and environment variables. Every sender writes
 * the message type into FOutBuffer[5] and the payload from offset 6 on. It then calls
 * SSH2SendOnTransportLayer with a length that counts the type byte plus the payload. Data senders
 * split large buffers into several packets inside one packet batch. Channel teardown and the start
 * of user authentication reset the shared channel and authentication state.
 */
using System;

namespace SBSSHClient
{
    public partial class TElSSHClient : SBSSHCommon.TElSSHClass
    {
		protected internal void SSH2SendChannelWindowAdjust(int RemoteChannel, uint WinSize)
		{
			// 93 is the SSH window adjust message; the payload is two big-endian 4-byte fields, so
			// the sent length is 1 + 4 + 4 = 9.
			FOutBuffer[5] = 93;
			{
				byte[] channel = SBBufferUtils.__Global.GetByteArrayFromDWordBE((uint)RemoteChannel);
				byte[] winSize = SBBufferUtils.__Global.GetByteArrayFromDWordBE(WinSize);
				byte[] stackArray0 = SBBufferUtils.__Global.SBConcatArrays(channel, winSize);
				SBUtils.__Global.ReleaseArray(ref channel);
				SBUtils.__Global.ReleaseArray(ref winSize);
				SBBufferUtils.__Global.SBMove(stackArray0, 0, FOutBuffer, 6, 8);
				SBUtils.__Global.ReleaseArray(ref stackArray0);
			}
			SSH2SendOnTransportLayer(9);
		}

		/// <summary>
		/// Sends a "window-change" channel request with want-reply false, so the server sends no
		/// answer. Columns, rows, width and height each follow as big-endian 4-byte values.
		/// </summary>
		protected internal void SSH2SendChannelRequestWindowChange(int RemoteChannel, int Cols, int Rows, int Width, int Height)
		{
			byte[] Buffer;
			int size;
			FOutBuffer[5] = 98;
			byte[] channel = SBBufferUtils.__Global.GetByteArrayFromDWordBE((uint)RemoteChannel);
			byte[] request = SBSSHUtils.__Global.WriteString((byte[])SBSSHConstants.__Global.SSH_CONST_BUF_WINDOW_CHANGE, false);
			byte[] wantReply = SBSSHUtils.__Global.WriteBoolean(false);
			byte[] cols = SBBufferUtils.__Global.GetByteArrayFromDWordBE((uint)Cols);
			byte[] rows = SBBufferUtils.__Global.GetByteArrayFromDWordBE((uint)Rows);
			byte[] width = SBBufferUtils.__Global.GetByteArrayFromDWordBE((uint)Width);
			byte[] height = SBBufferUtils.__Global.GetByteArrayFromDWordBE((uint)Height);
			Buffer = SBBufferUtils.__Global.SBConcatMultipleArrays(new byte[][] { channel, request, wantReply, cols, rows, width, height });
			SBUtils.__Global.ReleaseArray(ref channel);
			SBUtils.__Global.ReleaseArray(ref request);
			SBUtils.__Global.ReleaseArray(ref wantReply);
			SBUtils.__Global.ReleaseArray(ref cols);
			SBUtils.__Global.ReleaseArray(ref rows);
			SBUtils.__Global.ReleaseArray(ref width);
			SBUtils.__Global.ReleaseArray(ref height);
			// A null concatenation result copies and sends nothing beyond the type byte.
			if (Buffer != null)
				size = Buffer.Length;
			else
				size = 0;
			SBBufferUtils.__Global.SBMove(Buffer, 0, FOutBuffer, 6, size);
			SBUtils.__Global.ReleaseArray(ref Buffer);
			SSH2SendOnTransportLayer(1 + size);
		}

		/// <summary>
		/// Global request (type 80) with want-reply true. The ushort port is widened to a 4-byte
		/// big-endian field after the length-prefixed address string.
		/// </summary>
		protected internal void SSH2SendGlobalRequestTcpIpForward(byte[] Addr, ushort Port)
		{
			byte[] Buffer;
			int size;
			FOutBuffer[5] = 80;
			byte[] request = SBSSHUtils.__Global.WriteString((byte[])SBSSHConstants.__Global.SSH_CONST_BUF_TCPIP_FORWARD, false);
			byte[] wantReply = SBSSHUtils.__Global.WriteBoolean(true);
			byte[] address = SBSSHUtils.__Global.WriteString(Addr, false);
			byte[] port = SBBufferUtils.__Global.GetByteArrayFromDWordBE(Port);
			Buffer = SBBufferUtils.__Global.SBConcatArrays(request, wantReply, address, port);
			SBUtils.__Global.ReleaseArray(ref request);
			SBUtils.__Global.ReleaseArray(ref wantReply);
			SBUtils.__Global.ReleaseArray(ref address);
			SBUtils.__Global.ReleaseArray(ref port);
			if (Buffer != null)
				size = Buffer.Length;
			else
				size = 0;
			SBBufferUtils.__Global.SBMove(Buffer, 0, FOutBuffer, 6, size);
			SBUtils.__Global.ReleaseArray(ref Buffer);
			SSH2SendOnTransportLayer(1 + size);
		}

		/// <summary>
		/// Same layout as the forward request but under the cancel request name, so the address and
		/// port must match those of the earlier forward.
		/// </summary>
		protected internal void SSH2SendGlobalRequestCancelTcpIpForward(byte[] Addr, ushort Port)
		{
			byte[] Buffer;
			int size;
			FOutBuffer[5] = 80;
			byte[] request = SBSSHUtils.__Global.WriteString((byte[])SBSSHConstants.__Global.SSH_CONST_BUF_CANCEL_TCPIP_FORWARD, false);
			byte[] wantReply = SBSSHUtils.__Global.WriteBoolean(true);
			byte[] address = SBSSHUtils.__Global.WriteString(Addr, false);
			byte[] port = SBBufferUtils.__Global.GetByteArrayFromDWordBE(Port);
			Buffer = SBBufferUtils.__Global.SBConcatArrays(request, wantReply, address, port);
			SBUtils.__Global.ReleaseArray(ref request);
			SBUtils.__Global.ReleaseArray(ref wantReply);
			SBUtils.__Global.ReleaseArray(ref address);
			SBUtils.__Global.ReleaseArray(ref port);
			if (Buffer != null)
				size = Buffer.Length;
			else
				size = 0;
			SBBufferUtils.__Global.SBMove(Buffer, 0, FOutBuffer, 6, size);
			SBUtils.__Global.ReleaseArray(ref Buffer);
			SSH2SendOnTransportLayer(1 + size);
		}

		/// <summary>
		/// Closes the connection object first, then unlinks it from the client's channel list and
		/// from its tunnel before freeing it. The connection-close check still runs when Conn is
		/// null.
		/// </summary>
		protected internal void SSH2DestroyChannel(TElSSHClientTunnelConnection Conn, bool KeepConnection = false)
		{
			if (Conn != null)
			{
				Conn.DoClose(Conn.CloseType);
				FChannels.Remove(Conn);
				Conn.Tunnel.RemoveConnection(Conn);
				{
					object tmp0_arg = Conn;
					SBUtils.__Global.FreeAndNil(ref tmp0_arg);
					Conn = (TElSSHClientTunnelConnection)tmp0_arg;
				}
			}
			// The whole SSH connection closes only when auto-close is enabled, no channels remain,
			// and the caller did not pass KeepConnection.
			if (FCloseIfNoActiveTunnels && FChannels.Count == 0 && !KeepConnection)
			{
				DoCloseConnection();
			}
		}

		protected internal void SSH2StartClientAuthentication()
		{
			// Resets key iteration and the attempt counter, and sets every bit of the enabled-auth
			// mask, before authentication begins with a "none" request.
			FSSH2LastKeyIndex = 0;
			FSSH2EnabledAuthTypes = uint.MaxValue;
			FAuthAttemptsDone = 0;
			SSH2SendUserauthRequestNone();
		}

		protected internal void SSH2SendTunnelData(int RemoteChannel, byte[] Buffer, int Offset, int Size)
		{
			TElSSHClientTunnelConnection Conn;
			int BytesToSend;
			int BufOfs;
			byte[] PacketLength;
			byte[] Channel;

			Conn = SSH1GetTunnelConnectionByRemoteChannel(RemoteChannel);
			BufOfs = 0;

			// begin packet batch to avoid sending each packet separately
			SSH2BeginPacketBatch();
			while (Size > 0)
			{
				// The chunk is capped by the channel packet size, by 128 less than that size to
				// leave room for the headers, by 34000 for Tectia servers and by 131944. Example:
				// MaxPacketSize 32768 and Size 50000 give 32640, then 17360.
				BytesToSend = (int)SBUtils.__Global.Min((long)Conn.MaxPacketSize, (long)Size);
				BytesToSend = (int)SBUtils.__Global.Min((long)BytesToSend, (long)(Conn.MaxPacketSize - 128));
				if (FIsTectia)
					BytesToSend = (int)SBUtils.__Global.Min(34000L, (long)BytesToSend);

				BytesToSend = (int)SBUtils.__Global.Min((long)BytesToSend, 131944L);

				// 94 is channel data: the channel and data length take bytes 6 to 13, the data
				// starts at 14, and the sent length 9 + BytesToSend counts the type, both fields
				// and the data.
				FOutBuffer[5] = 94;
				Channel = SBBufferUtils.__Global.GetByteArrayFromDWordBE((uint)RemoteChannel);
				PacketLength = SBBufferUtils.__Global.GetByteArrayFromDWordBE((uint)BytesToSend);

				var Data = SBBufferUtils.__Global.SBConcatArrays(Channel, PacketLength);
				SBUtils.__Global.ReleaseArray(ref Channel);
				SBUtils.__Global.ReleaseArray(ref PacketLength);
				SBBufferUtils.__Global.SBMove(Data, 0, FOutBuffer, 6, 8);
				SBBufferUtils.__Global.SBMove(Buffer, Offset + BufOfs,
					FOutBuffer, 14, BytesToSend);

				SBUtils.__Global.ReleaseArray(ref Data);
				SSH2SendOnTransportLayer(9 + BytesToSend);
				// BufOfs moves forward through the caller's buffer while Size counts down the
				// bytes still to send, which ends the loop at zero.
				BufOfs += BytesToSend;
				Size -= BytesToSend;
			}
			SSH2EndPacketBatch();
		}

		/// <summary>
		/// Sends two buffers as one logical stream, so the caller does not have to concatenate them
		/// first. Each packet takes from Buffer1 until it is used up, then fills the rest from
		/// Buffer2.
		/// </summary>
		protected internal void SSH2SendTunnelData2(int RemoteChannel, byte[] Buffer1, int Offset1, int Size1,
			byte[] Buffer2, int Offset2, int Size2)
		{
			TElSSHClientTunnelConnection Conn;
			int BytesToSend;
			byte[] PacketLength;
			byte[] Channel;

			Conn = SSH1GetTunnelConnectionByRemoteChannel(RemoteChannel);

			// begin packet batch to avoid sending each packet separately
			SSH2BeginPacketBatch();
			while (Size1 + Size2 > 0)
			{
				BytesToSend = (int)SBUtils.__Global.Min((long)Conn.MaxPacketSize, (long)(Size1 + Size2));
				BytesToSend = (int)SBUtils.__Global.Min((long)BytesToSend, (long)(Conn.MaxPacketSize - 128));
				if (FIsTectia)
					BytesToSend = ((int)SBUtils.__Global.Min(34000L, (long)BytesToSend));

				BytesToSend = (int)SBUtils.__Global.Min((long)BytesToSend, 131944L);


				FOutBuffer[5] = 94;

				Channel = SBBufferUtils.__Global.GetByteArrayFromDWordBE((uint)RemoteChannel);
				PacketLength = SBBufferUtils.__Global.GetByteArrayFromDWordBE((uint)BytesToSend);

				var Data = SBBufferUtils.__Global.SBConcatArrays(Channel, PacketLength);
				SBUtils.__Global.ReleaseArray(ref Channel);
				SBUtils.__Global.ReleaseArray(ref PacketLength);

				// Example: Size1 100, Size2 50000 and a chunk of 32640 give Part1 100 and Part2
				// 32540. The next chunk gives Part1 0 and Part2 17460.
				var Part1Size = (int)SBUtils.__Global.Min((long)Size1, (long)BytesToSend);
				var Part2Size = (int)SBUtils.__Global.Min((long)Size2, (long)(BytesToSend - Part1Size));

				SBBufferUtils.__Global.SBMove(Data, 0, FOutBuffer, 6, 8);
				if (Part1Size > 0)
				{
					SBBufferUtils.__Global.SBMove(Buffer1, (int) Offset1,
						FOutBuffer, 14, Part1Size);
				}
				if (Part2Size > 0)
				{
					SBBufferUtils.__Global.SBMove(Buffer2, (int) Offset2,
						FOutBuffer, (int) (14 + Part1Size), Part2Size);
				}
				SBUtils.__Global.ReleaseArray(ref Data);
				SSH2SendOnTransportLayer(9 + BytesToSend);
				Offset1 += Part1Size;
				Offset2 += Part2Size;
				Size1 -= Part1Size;
				Size2 -= Part2Size;
			}
			SSH2EndPacketBatch();
		}

		/// <summary>
		/// Sends each name/value pair as its own "env" channel request, with the value looked up by
		/// name. An empty list gives count -1 and sends nothing.
		/// </summary>
		protected internal void SSH2SendEnvironment(int RemoteChannel, SBStringList.TElStringList Environment)
		{
			int i;

			int count;
			count = Environment.Count - 1;
			byte[] name = null;
			byte[] value = null;
			try
			{
				i = 0;
				if (i <= count)
				{
					int stop = count;
					stop++;
					do
					{
						name = EncodeString((string)Environment.Name(i));
						value = EncodeString((string)Environment.Value(Environment.Name(i)));
						SSH2SendChannelRequestEnv(RemoteChannel, name, value);
						i++;
					} while (i != stop);
				}
			}
			finally
			{
				// Releases the arrays still held when the loop ends or a send throws.
				SBUtils.__Global.ReleaseArray(ref name);
				SBUtils.__Global.ReleaseArray(ref value);
			}
		}
	}
}
