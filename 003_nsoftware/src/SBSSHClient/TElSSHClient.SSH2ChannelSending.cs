/*
 * Builds and sends the client's outgoing SSH-2 messages: GSS-API user authentication,
 * keyboard-interactive answers, replies to global and channel requests, and channel open, request,
 * close and EOF messages. It also holds two handlers that react to a failed GSS-API or GSS
 * key-exchange authentication. Each sender writes its message number into FOutBuffer[5], builds
 * the fields in small temporary arrays that are concatenated and then released, copies the result
 * into FOutBuffer from index 6, and calls SSH2SendOnTransportLayer with a length that counts the
 * message byte plus the payload. Every sender reuses the shared FOutBuffer, so one message must be
 * passed to SSH2SendOnTransportLayer before the next one is built.
 */
using SBUtils;
using SBRandom;
using SBSSHConstants;
using SBSSHUtils;
using SBSSHCommon;
using SBSSHTerm;
using SBStrUtils;
using SBBufferUtils;
using SBDumper;
using SBStringList;

namespace SBSSHClient
{
	public partial class TElSSHClient : TElSSHClass
	{
		// SSH2 packets composition and sending
		protected internal void SSH2SendUserauthRequestGSSAPIWithMic()
		{
			TElSSHClient m = this;
			// Reports the attempt under method code 32 before any bytes are built. The same code
			// is stored in FSSH2LastUserauthMethod below, and it is the bit that
			// SSH2GSSAPIAuthFailure clears from FSSH2EnabledAuthTypes.
			DoAuthenticationAttempt(32, null);
			
			// Logging runs only when a dumper exists and its level is not ddlNone. The username is
			// part of the debug text.
			if (SBDumper.__Global.Dumper() != null && SBDumper.__Global.Dumper().Level != TSBDumperDetailLevel.ddlNone)
				SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, m.InternalObjectID, "SSH", "SBSSHClient", "TElSSHClient", "SSH2SendUserauthRequestGSSAPIWithMic", "Attempting GSS-API with MIC authentication. Username: " + FUserName);
			
			byte[] TempBuffer, TempBuffer2, TempBuffer3, TempBuffer4, TempBuffer5;
			// The username bytes come from EncodeString, so the client's string encoding decides
			// what the server receives.
			byte[] Username = m.EncodeString(FUserName);
			
			// Stored so that a failure handler can later pass the failed method to
			// DoAuthenticationFailed.
			FSSH2LastUserauthMethod = 32;
			FOutBuffer[5] = SBSSHConstants.__Global.SSH_MSG_USERAUTH_REQUEST;
			// The fixed part of the request is the username, the service-name constant and the
			// method-name constant, each written by WriteString. A 4-byte big-endian mechanism
			// count follows. With two mechanisms the count is 00 00 00 02, and two OID strings
			// come after it.
			TempBuffer2 = SBSSHUtils.__Global.WriteString(Username, false);
			TempBuffer3 = SBSSHUtils.__Global.WriteString(SBSSHConstants.__Global.SSH_CONST_BUF_SSH_CONNECTION, false);
			TempBuffer4 = SBSSHUtils.__Global.WriteString(SBSSHConstants.__Global.SSH_CONST_BUF_GSSAPI_WITH_MIC, false);
			// The count comes from FGSSMechanism.Count. The loop below appends one entry for each
			// index up to that same Count, which keeps the two in step.
			TempBuffer5 = SBBufferUtils.__Global.GetByteArrayFromDWordBE((uint)FGSSMechanism.Count);
			TempBuffer = SBBufferUtils.__Global.SBConcatArrays(TempBuffer2, TempBuffer3, TempBuffer4, TempBuffer5);
			
			SBUtils.__Global.ReleaseArray(ref TempBuffer2);
			SBUtils.__Global.ReleaseArray(ref TempBuffer3);
			SBUtils.__Global.ReleaseArray(ref TempBuffer4);
			SBUtils.__Global.ReleaseArray(ref TempBuffer5);
			
			int i;
			// Each pass appends one mechanism. EncodeMechOID produces its OID bytes, WriteString
			// wraps them, and the growing buffer is replaced by a concatenation. The previous
			// buffer, held in TempBuffer2, and the parts are released after every step. With zero
			// mechanisms the count field is zero and nothing is appended.
			for (i = 0; i < FGSSMechanism.Count; i++)
			{
				TempBuffer2 = TempBuffer;
				TempBuffer3 = SBGSSAPIBase.__Global.EncodeMechOID(FGSSMechanism[i]);
				TempBuffer4 = SBSSHUtils.__Global.WriteString(TempBuffer3, false);
				TempBuffer = SBBufferUtils.__Global.SBConcatArrays(TempBuffer2, TempBuffer4);
				
				SBUtils.__Global.ReleaseArray(ref TempBuffer2);
				SBUtils.__Global.ReleaseArray(ref TempBuffer3);
				SBUtils.__Global.ReleaseArray(ref TempBuffer4);
			}
			
			int TempBufferLength, Length;
			// The length is computed null-safely. The payload starts at index 6, right after the
			// message number at index 5.
			TempBufferLength = ((TempBuffer != null) ? TempBuffer.Length : 0);
			Length = TempBufferLength;
			
			SBBufferUtils.__Global.SBMove(TempBuffer, 0, FOutBuffer, 6, Length);
			SBUtils.__Global.ReleaseArray(ref TempBuffer);
			SBUtils.__Global.ReleaseArray(ref Username);
			
			// 1 + Length covers the message-number byte plus the payload.
			m.SSH2SendOnTransportLayer(1 + Length);
		}
		
		protected internal void SSH2SendUserauthGSSAPIToken(byte[] Token)
		{
			TElSSHClient TempObj = this;
			
			// In SSH numbering, the GSS-API token message and the keyboard-interactive info
			// response share one value, so this byte is what the server reads as the token
			// message. The payload is only Token, written as one string.
			FOutBuffer[5] = SBSSHConstants.__Global.SSH_MSG_USERAUTH_INFO_RESPONSE;
			byte[] TempBuffer = SBSSHUtils.__Global.WriteString(Token, false);
			int TempBufferLength, Length;
			TempBufferLength = ((TempBuffer != null) ? TempBuffer.Length : 0);
			Length = TempBufferLength;
			
			SBBufferUtils.__Global.SBMove(TempBuffer, 0, FOutBuffer, 6, Length);
			SBUtils.__Global.ReleaseArray(ref TempBuffer);

			TempObj.SSH2SendOnTransportLayer(1 + Length);
		}
		
		protected internal void SSH2SendUserauthGSSAPIMIC(byte[] MIC)
		{
			TElSSHClient TempObj = this;
			
			// The MIC packet carries a single string that holds the MIC bytes exactly as the
			// caller supplied them.
			FOutBuffer[5] = SBSSHConstants.__Global.SSH_MSG_USERAUTH_GSSAPI_MIC;
			
			byte[] TempBuffer;
			TempBuffer = SBSSHUtils.__Global.WriteString(MIC, false);
			
			int TempBufferLength, Length;
			TempBufferLength = ((TempBuffer != null) ? TempBuffer.Length : 0);
			Length = TempBufferLength;
			
			SBBufferUtils.__Global.SBMove(TempBuffer, 0, FOutBuffer, 6, Length);
			SBUtils.__Global.ReleaseArray(ref TempBuffer);

			TempObj.SSH2SendOnTransportLayer(1 + Length);
		}
		
		protected internal void SSH2SendUserauthGSSAPIExchangeComplete()
		{
			TElSSHClient TempObj = this;

			// This message has no payload, so the length of 1 is just the message number.
			FOutBuffer[5] = SBSSHConstants.__Global.SSH_MSG_USERAUTH_GSSAPI_EXCHANGE_COMPLETE;

			TempObj.SSH2SendOnTransportLayer(1);
		}
		
		protected internal void SSH2GSSAPIAuthFailure()
		{
			TElSSHClient m = this;
			// Clears bit 32, the code used by SSH2SendUserauthRequestGSSAPIWithMic, so this method
			// is no longer enabled when authentication continues. Other bits are kept. For
			// example, 0x6F & ~0x20 gives 0x4F.
			FSSH2EnabledAuthTypes = FSSH2EnabledAuthTypes & ~32u;
			
			// DoAuthenticationFailed receives the method recorded by the last attempt, not a fixed
			// 32.
			m.DoAuthenticationFailed(FSSH2LastUserauthMethod);
			
			// The context and target name are released only through the mechanism object, so
			// nothing is freed when FGSSMechanism is null. Each one is released only if it is set.
			// This happens before SSH2ContinueAuthentication, so the next method starts after
			// these GSS-API resources are gone.
			if (FGSSMechanism != null)
			{
				if (FGSSContext != null)
					FGSSMechanism.ReleaseContext(ref FGSSContext);
				
				if (FGSSTargetName != null)
					FGSSMechanism.ReleaseName(ref FGSSTargetName);
			}

			// Resumes with the method list kept in FSSH2AuthTypesStr.
			m.SSH2ContinueAuthentication(FSSH2AuthTypesStr);
		}
		
		protected internal void SSH2GSSKEXAuthFailure()
		{
			TElSSHClient m = this;
			// Clears bit 64 for GSS key-exchange authentication. Unlike the GSS-API handler, this
			// one releases no context or name before continuing.
			FSSH2EnabledAuthTypes = FSSH2EnabledAuthTypes & ~64u;
			
			m.DoAuthenticationFailed(FSSH2LastUserauthMethod);

			m.SSH2ContinueAuthentication(FSSH2AuthTypesStr);
		}
		
		protected internal void SSH2SendUserauthInfoResponse(TElStringList Response, int Count)
		{
			TElSSHClient m = this;
			FOutBuffer[5] = SBSSHConstants.__Global.SSH_MSG_USERAUTH_INFO_RESPONSE;
			// Count is written first as a 4-byte big-endian number, and exactly Count answer
			// strings follow it.
			byte[] TempBuffer = SBBufferUtils.__Global.GetByteArrayFromDWordBE((uint)Count);
			
			int i;
			for (i = 0; i < Count; i++)
			{
				string S;
				// Missing answers are padded with empty strings, and entries in Response beyond
				// Count are never sent. For example, Count 3 with one response sends that answer
				// followed by two empty answers. Count 0 produces only the 4-byte count.
				if (i < Response.Count)
					S = Response[i];
				else
					S = "";
				
				byte[] TempBuffer2;
				byte[] TempBuffer3;
				// Each answer is encoded with EncodeString and written as a string. The
				// intermediate arrays and the string are released on every pass.
				byte[] s = m.EncodeString(S);
				TempBuffer2 = TempBuffer;
				TempBuffer3 = SBSSHUtils.__Global.WriteString(s, false);
				TempBuffer = SBBufferUtils.__Global.SBConcatArrays(TempBuffer2, TempBuffer3);
				
				SBUtils.__Global.ReleaseArray(ref s);
				SBUtils.__Global.ReleaseString(ref S);
				
				SBUtils.__Global.ReleaseArray(ref TempBuffer2);
				SBUtils.__Global.ReleaseArray(ref TempBuffer3);
			}
			
			int TempBufferLength, Length;
			TempBufferLength = ((TempBuffer != null) ? TempBuffer.Length : 0);
			Length = TempBufferLength;
			
			SBBufferUtils.__Global.SBMove(TempBuffer, 0, FOutBuffer, 6, Length);
			SBUtils.__Global.ReleaseArray(ref TempBuffer);
			
			m.SSH2SendOnTransportLayer(1 + Length);
		}
		
		protected internal void SSH2SendRequestSuccess(byte[] Data)
		{
			TElSSHClient TempObj = this;

			// Data is copied raw, with no length prefix, so the caller must pass fields that are
			// already encoded. Null or empty Data gives a message of length 1.
			FOutBuffer[5] = SBSSHConstants.__Global.SSH_MSG_REQUEST_SUCCESS;
			int DataLength, Length;
			DataLength = ((Data != null) ? Data.Length : 0);
			Length = DataLength;
			
			SBBufferUtils.__Global.SBMove(Data, 0, FOutBuffer, 6, Length);

			TempObj.SSH2SendOnTransportLayer(1 + Length);
		}
		
		protected internal void SSH2SendRequestFailure()
		{
			TElSSHClient TempObj = this;

			FOutBuffer[5] = SBSSHConstants.__Global.SSH_MSG_REQUEST_FAILURE;

			TempObj.SSH2SendOnTransportLayer(1);
		}
		
		protected internal void SSH2SendChannelSuccess(int Channel)
		{
			TElSSHClient TempObj = this;
			if (SBDumper.__Global.Dumper() != null && SBDumper.__Global.Dumper().Level != TSBDumperDetailLevel.ddlNone)
				SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, TempObj.InternalObjectID, "SSH", "SBSSHClient", "TElSSHClient", "SSH2SendChannelSuccess", "Channel: " + SBStrUtils.__Global.IntToStr(Channel));

			// The payload is only the recipient channel number, as 4 bytes big-endian.
			FOutBuffer[5] = SBSSHConstants.__Global.SSH_MSG_CHANNEL_SUCCESS;
			byte[] TempBuffer = SBBufferUtils.__Global.GetByteArrayFromDWordBE((uint)Channel);
			int TempBufferLength, Length;
            TempBufferLength = ((TempBuffer != null) ? TempBuffer.Length : 0);
            Length = TempBufferLength;
			
			SBBufferUtils.__Global.SBMove(TempBuffer, 0, FOutBuffer, 6, Length);
			SBUtils.__Global.ReleaseArray(ref TempBuffer);

			TempObj.SSH2SendOnTransportLayer(1 + Length);
		}
		
		protected internal void SSH2SendChannelFailure(int Channel)
		{
			TElSSHClient m = this;
			if (SBDumper.__Global.Dumper() != null && SBDumper.__Global.Dumper().Level != TSBDumperDetailLevel.ddlNone)
				SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, m.InternalObjectID, "SSH", "SBSSHClient", "TElSSHClient", "SSH2SendChannelFailure", "Channel: " + SBStrUtils.__Global.IntToStr(Channel));

			// Uses the same layout as SSH2SendChannelSuccess: one big-endian channel number after
			// the message byte.
			FOutBuffer[5] = SBSSHConstants.__Global.SSH_MSG_CHANNEL_FAILURE;
			byte[] TempBuffer = SBBufferUtils.__Global.GetByteArrayFromDWordBE((uint)Channel);
			int TempBufferLength, Length;
			TempBufferLength = ((TempBuffer != null) ? TempBuffer.Length : 0);
			Length = TempBufferLength;
			
			SBBufferUtils.__Global.SBMove(TempBuffer, 0, FOutBuffer, 6, Length);
			SBUtils.__Global.ReleaseArray(ref TempBuffer);

			m.SSH2SendOnTransportLayer(1 + Length);
		}
		
		protected internal void SSH2SendChannelOpenSession(int Channel)
		{
			TElSSHClient m = this;
			// The channel open carries the session type-name string, then the sender channel, the
			// initial window 32768 and the maximum packet size FCurMaxPacketSize, each as a 4-byte
			// big-endian value.
			FOutBuffer[5] = SBSSHConstants.__Global.SSH_MSG_CHANNEL_OPEN;
			
			byte[] TempBuffer;
			byte[] TempBuffer2, TempBuffer3, TempBuffer4, TempBuffer5;
			TempBuffer2 = SBSSHUtils.__Global.WriteString(SBSSHConstants.__Global.SSH_CONST_BUF_SESSION, false);
			TempBuffer3 = SBBufferUtils.__Global.GetByteArrayFromDWordBE((uint)Channel);
			// The initial window is fixed at 32768 and does not depend on any field.
			TempBuffer4 = SBBufferUtils.__Global.GetByteArrayFromDWordBE(32768u);
			TempBuffer5 = SBBufferUtils.__Global.GetByteArrayFromDWordBE((uint)FCurMaxPacketSize);
			TempBuffer = SBBufferUtils.__Global.SBConcatArrays(TempBuffer2, TempBuffer3, TempBuffer4, TempBuffer5);
			
			SBUtils.__Global.ReleaseArray(ref TempBuffer2);
			SBUtils.__Global.ReleaseArray(ref TempBuffer3);
			SBUtils.__Global.ReleaseArray(ref TempBuffer4);
			SBUtils.__Global.ReleaseArray(ref TempBuffer5);

			int TempBufferLength, Length;
			TempBufferLength = ((TempBuffer != null) ? TempBuffer.Length : 0);
			Length = TempBufferLength;
			
			SBBufferUtils.__Global.SBMove(TempBuffer, 0, FOutBuffer, 6, Length);
			SBUtils.__Global.ReleaseArray(ref TempBuffer);

			m.SSH2SendOnTransportLayer(1 + Length);
		}
		
		protected internal void SSH2SendChannelOpenDirectTcpIp(int Channel, byte[] Host, ushort Port, byte[] OrigIP, ushort OrigPort)
		{
			TElSSHClient m = this;
			// The direct-tcpip open starts like the session open, but its maximum packet size is
			// fixed at 16384 instead of FCurMaxPacketSize. The target host, target port,
			// originator IP and originator port follow.
			FOutBuffer[5] = SBSSHConstants.__Global.SSH_MSG_CHANNEL_OPEN;
			
			byte[] TempBuffer;
			byte[] TempBuffer2, TempBuffer3, TempBuffer4, TempBuffer5;
			TempBuffer2 = SBSSHUtils.__Global.WriteString(SBSSHConstants.__Global.SSH_CONST_BUF_DIRECT_TCPIP, false);
			TempBuffer3 = SBBufferUtils.__Global.GetByteArrayFromDWordBE((uint)Channel);
			TempBuffer4 = SBBufferUtils.__Global.GetByteArrayFromDWordBE(32768u);
			TempBuffer5 = SBBufferUtils.__Global.GetByteArrayFromDWordBE(16384u);
			TempBuffer = SBBufferUtils.__Global.SBConcatArrays(TempBuffer2, TempBuffer3, TempBuffer4, TempBuffer5);
			
			SBUtils.__Global.ReleaseArray(ref TempBuffer2);
			SBUtils.__Global.ReleaseArray(ref TempBuffer3);
			SBUtils.__Global.ReleaseArray(ref TempBuffer4);
			SBUtils.__Global.ReleaseArray(ref TempBuffer5);
			
			// The second stage appends to the header. TempBuffer2 keeps the header so it can be
			// released after the concatenation.
			TempBuffer2 = TempBuffer;
			TempBuffer3 = SBSSHUtils.__Global.WriteString(Host, false);
			// Each ushort port is widened to a 4-byte big-endian value, so port 22 becomes 00 00
			// 00 16. Host and OrigIP are written as the given bytes, each as a string.
			TempBuffer4 = SBBufferUtils.__Global.GetByteArrayFromDWordBE(Port);
			TempBuffer5 = SBSSHUtils.__Global.WriteString(OrigIP, false);
			byte[] orig_port_buff = SBBufferUtils.__Global.GetByteArrayFromDWordBE(OrigPort);
			TempBuffer = SBBufferUtils.__Global.SBConcatArrays(TempBuffer2, TempBuffer3, TempBuffer4, TempBuffer5, orig_port_buff);
			
			SBUtils.__Global.ReleaseArray(ref TempBuffer2);
			SBUtils.__Global.ReleaseArray(ref TempBuffer3);
			SBUtils.__Global.ReleaseArray(ref TempBuffer4);
			SBUtils.__Global.ReleaseArray(ref TempBuffer5);
			SBUtils.__Global.ReleaseArray(ref orig_port_buff);

			int TempBufferLength, Length;
			TempBufferLength = ((TempBuffer != null) ? TempBuffer.Length : 0);
			Length = TempBufferLength;
			
			SBBufferUtils.__Global.SBMove(TempBuffer, 0, FOutBuffer, 6, Length);
			SBUtils.__Global.ReleaseArray(ref TempBuffer);
			
			m.SSH2SendOnTransportLayer(1 + Length);
		}
		
		protected internal void SSH2SendChannelRequestPty(int Channel)
		{
			TElSSHClient m = this;

			byte[] catString;
			TElTerminalInfo termInfo = null;

			// Terminal settings come from the tunnel of the connection that has this remote
			// channel. Shell, command and X11-forward tunnels carry TerminalInfo. Any other tunnel
			// type leaves termInfo null, and the defaults below apply.
			TElCustomSSHTunnel tunnel = m.SSH1GetTunnelConnectionByRemoteChannel(Channel).Tunnel;
			if (tunnel is TElShellSSHTunnel)
				termInfo = (tunnel as TElShellSSHTunnel).TerminalInfo;
			else if (tunnel is TElCommandSSHTunnel)
				termInfo = (tunnel as TElCommandSSHTunnel).TerminalInfo;
			else if (tunnel is TElX11ForwardSSHTunnel)
				termInfo = (tunnel as TElX11ForwardSSHTunnel).TerminalInfo;

			// Without terminal info, the terminal type sent is vt100.
			if (termInfo != null)
				catString = SBUtils.__Global.BytesOfString(termInfo.TerminalType);
			else
				catString = SBUtils.__Global.BytesOfString("vt100");

			// The pty request holds the recipient channel, the pty-req name, want_reply true, the
			// terminal type, then four dimensions, then the encoded modes, in that order.
			FOutBuffer[5] = SBSSHConstants.__Global.SSH_MSG_CHANNEL_REQUEST;

			byte[] TempBuffer;
			byte[] TempBuffer2, TempBuffer3, TempBuffer4, TempBuffer5, TempBuffer6;
			TempBuffer2 = SBBufferUtils.__Global.GetByteArrayFromDWordBE((uint)Channel);
			TempBuffer3 = SBSSHUtils.__Global.WriteString(SBSSHConstants.__Global.SSH_CONST_BUF_PTY_REQ, false);
			TempBuffer4 = SBSSHUtils.__Global.WriteBoolean(true);
			TempBuffer5 = SBSSHUtils.__Global.WriteString(catString, false);
			TempBuffer = SBBufferUtils.__Global.SBConcatArrays(TempBuffer2, TempBuffer3, TempBuffer4, TempBuffer5);

			SBUtils.__Global.ReleaseArray(ref TempBuffer2);
			SBUtils.__Global.ReleaseArray(ref TempBuffer3);
			SBUtils.__Global.ReleaseArray(ref TempBuffer4);
			SBUtils.__Global.ReleaseArray(ref TempBuffer5);
			SBUtils.__Global.ReleaseArray(ref catString);

			TempBuffer2 = TempBuffer;
			// Columns, rows, width and height are each sent as a 4-byte big-endian value. The
			// defaults are 80 columns, 24 rows and a width and height of 0. The cast to uint keeps
			// the bit pattern, so a negative value goes out as a large number.
			if (termInfo != null)
			{
				TempBuffer3 = SBBufferUtils.__Global.GetByteArrayFromDWordBE((uint)termInfo.Cols);
				TempBuffer4 = SBBufferUtils.__Global.GetByteArrayFromDWordBE((uint)termInfo.Rows);
				TempBuffer5 = SBBufferUtils.__Global.GetByteArrayFromDWordBE((uint)termInfo.Width);
				TempBuffer6 = SBBufferUtils.__Global.GetByteArrayFromDWordBE((uint)termInfo.Height);
			}
			else
			{
				TempBuffer3 = SBBufferUtils.__Global.GetByteArrayFromDWordBE(80);
				TempBuffer4 = SBBufferUtils.__Global.GetByteArrayFromDWordBE(24);
				TempBuffer5 = SBBufferUtils.__Global.GetByteArrayFromDWordBE(0);
				TempBuffer6 = SBBufferUtils.__Global.GetByteArrayFromDWordBE(0);
			}

			TempBuffer = SBBufferUtils.__Global.SBConcatArrays(TempBuffer2, TempBuffer3, TempBuffer4, TempBuffer5, TempBuffer6);
			
			SBUtils.__Global.ReleaseArray(ref TempBuffer2);
			SBUtils.__Global.ReleaseArray(ref TempBuffer3);
			SBUtils.__Global.ReleaseArray(ref TempBuffer4);
			SBUtils.__Global.ReleaseArray(ref TempBuffer5);
			SBUtils.__Global.ReleaseArray(ref TempBuffer6);

			TempBuffer2 = TempBuffer;
			byte[] pty_buff;
			// SSH2EncodePtyModes receives termInfo even when it is null. Its result is wrapped as
			// one string, which is the last field of the request.
			pty_buff = m.SSH2EncodePtyModes(termInfo);

			byte[] pty_buff2 = SBSSHUtils.__Global.WriteString(pty_buff, false);
			TempBuffer = SBBufferUtils.__Global.SBConcatArrays(TempBuffer2, pty_buff2);
			
			SBUtils.__Global.ReleaseArray(ref TempBuffer2);
			SBUtils.__Global.ReleaseArray(ref pty_buff);
			SBUtils.__Global.ReleaseArray(ref pty_buff2);

			int TempBufferLength, Length;
			TempBufferLength = ((TempBuffer != null) ? TempBuffer.Length : 0);
			Length = TempBufferLength;
			SBBufferUtils.__Global.SBMove(TempBuffer, 0, FOutBuffer, 6, Length);
			SBUtils.__Global.ReleaseArray(ref TempBuffer);

			m.SSH2SendOnTransportLayer(1 + Length);
		}
		
		protected internal void SSH2SendChannelRequestShell(int Channel)
		{
			TElSSHClient m = this;
			// The shell request has the channel, the shell name and want_reply true, with no
			// further fields.
			FOutBuffer[5] = SBSSHConstants.__Global.SSH_MSG_CHANNEL_REQUEST;
			
			byte[] TempBuffer;
			byte[] TempBuffer2, TempBuffer3, TempBuffer4;
			TempBuffer2 = SBBufferUtils.__Global.GetByteArrayFromDWordBE((uint)Channel);
			TempBuffer3 = SBSSHUtils.__Global.WriteString(SBSSHConstants.__Global.SSH_CONST_BUF_SHELL, false);
			TempBuffer4 = SBSSHUtils.__Global.WriteBoolean(true);
			TempBuffer = SBBufferUtils.__Global.SBConcatArrays(TempBuffer2, TempBuffer3, TempBuffer4);
			
			SBUtils.__Global.ReleaseArray(ref TempBuffer2);
			SBUtils.__Global.ReleaseArray(ref TempBuffer3);
			SBUtils.__Global.ReleaseArray(ref TempBuffer4);

			int TempBufferLength, Length;
			TempBufferLength = ((TempBuffer != null) ? TempBuffer.Length : 0);
			Length = TempBufferLength;
			
			SBBufferUtils.__Global.SBMove(TempBuffer, 0, FOutBuffer, 6, Length);
			SBUtils.__Global.ReleaseArray(ref TempBuffer);

			m.SSH2SendOnTransportLayer(1 + Length);
		}
		
		protected internal void SSH2SendChannelRequestExec(int Channel, string Command)
		{
			TElSSHClient m = this;
			// The exec request has the channel, the exec name, want_reply true and then the
			// command.
			FOutBuffer[5] = SBSSHConstants.__Global.SSH_MSG_CHANNEL_REQUEST;
			
			byte[] TempBuffer;
			byte[] TempBuffer2, TempBuffer3, TempBuffer4, TempBuffer5, TempBuffer6;
			TempBuffer2 = SBBufferUtils.__Global.GetByteArrayFromDWordBE((uint)Channel);
			TempBuffer3 = SBSSHUtils.__Global.WriteString(SBSSHConstants.__Global.SSH_CONST_BUF_EXEC, false);
			TempBuffer4 = SBSSHUtils.__Global.WriteBoolean(true);
			// The command is encoded with EncodeString. Only its string-wrapped form, TempBuffer6,
			// goes into the packet, and TempBuffer5 is just released.
			TempBuffer5 = m.EncodeString(Command);
			TempBuffer6 = SBSSHUtils.__Global.WriteString(TempBuffer5, false);
			TempBuffer = SBBufferUtils.__Global.SBConcatArrays(TempBuffer2, TempBuffer3, TempBuffer4, TempBuffer6);
			
			SBUtils.__Global.ReleaseArray(ref TempBuffer2);
			SBUtils.__Global.ReleaseArray(ref TempBuffer3);
			SBUtils.__Global.ReleaseArray(ref TempBuffer4);
			SBUtils.__Global.ReleaseArray(ref TempBuffer5);
			SBUtils.__Global.ReleaseArray(ref TempBuffer6);
			
			int TempBufferLength, Length;
			TempBufferLength = ((TempBuffer != null) ? TempBuffer.Length : 0);
			Length = TempBufferLength;
			
			SBBufferUtils.__Global.SBMove(TempBuffer, 0, FOutBuffer, 6, Length);
			SBUtils.__Global.ReleaseArray(ref TempBuffer);

			m.SSH2SendOnTransportLayer(1 + Length);
		}

		protected internal void SSH2SendChannelRequestKeepAlive(int Channel)
		{
			TElSSHClient m = this;
			// The keepalive request is sent with want_reply false, so it asks for no answer.
			FOutBuffer[5] = SBSSHConstants.__Global.SSH_MSG_CHANNEL_REQUEST;

			byte[] TempBuffer;
			byte[] TempBuffer2, TempBuffer3, TempBuffer4;
			TempBuffer2 = SBBufferUtils.__Global.GetByteArrayFromDWordBE((uint)Channel);
			TempBuffer3 = SBSSHUtils.__Global.WriteString(SBSSHConstants.__Global.SSH_CONST_BUF_KEEPALIVE, false);
			TempBuffer4 = SBSSHUtils.__Global.WriteBoolean(false);
			TempBuffer = SBBufferUtils.__Global.SBConcatArrays(TempBuffer2, TempBuffer3, TempBuffer4);

			SBUtils.__Global.ReleaseArray(ref TempBuffer2);
			SBUtils.__Global.ReleaseArray(ref TempBuffer3);
			SBUtils.__Global.ReleaseArray(ref TempBuffer4);

			int TempBufferLength, Length;
			TempBufferLength = ((TempBuffer != null) ? TempBuffer.Length : 0);
			Length = TempBufferLength;

			SBBufferUtils.__Global.SBMove(TempBuffer, 0, FOutBuffer, 6, Length);
			SBUtils.__Global.ReleaseArray(ref TempBuffer);

			m.SSH2SendOnTransportLayer(1 + Length);
		}
		
		protected internal void SSH2SendChannelRequestSubsystem(int Channel, byte[] SubSystem)
		{
			TElSSHClient m = this;
			// The subsystem request is sent with want_reply true, and the subsystem name bytes are
			// written as given.
			FOutBuffer[5] = SBSSHConstants.__Global.SSH_MSG_CHANNEL_REQUEST;
			
			byte[] TempBuffer;
			byte[] TempBuffer2, TempBuffer3, TempBuffer4, TempBuffer5;
			TempBuffer2 = SBBufferUtils.__Global.GetByteArrayFromDWordBE((uint)Channel);
			TempBuffer3 = SBSSHUtils.__Global.WriteString(SBSSHConstants.__Global.SSH_CONST_BUF_SUBSYSTEM, false);
			TempBuffer4 = SBSSHUtils.__Global.WriteBoolean(true);
			TempBuffer5 = SBSSHUtils.__Global.WriteString(SubSystem, false);
			TempBuffer = SBBufferUtils.__Global.SBConcatArrays(TempBuffer2, TempBuffer3, TempBuffer4, TempBuffer5);
			
			SBUtils.__Global.ReleaseArray(ref TempBuffer2);
			SBUtils.__Global.ReleaseArray(ref TempBuffer3);
			SBUtils.__Global.ReleaseArray(ref TempBuffer4);
			SBUtils.__Global.ReleaseArray(ref TempBuffer5);
			
			int TempBufferLength, Length;
			TempBufferLength = ((TempBuffer != null) ? TempBuffer.Length : 0);
			Length = TempBufferLength;
			
			SBBufferUtils.__Global.SBMove(TempBuffer, 0, FOutBuffer, 6, Length);
			SBUtils.__Global.ReleaseArray(ref TempBuffer);

			m.SSH2SendOnTransportLayer(1 + Length);
		}
		
		protected internal void SSH2SendChannelRequestX11(int Channel, byte[] AuthProto, int ScreenNumber, byte[] Cookie)
		{
			TElSSHClient m = this;

			byte[] ba;
			byte[]  b, c, d, e, f, g, h;
			int calcLength;
			byte[] sid = null;
			// vTempKey is the 16-entry table that random cookie bytes are drawn from when no
			// cookie is supplied.
			byte[] vTempKey = new byte[] {0x30,0x31,0x32,0x33,0x34,0x35,0x36,0x37,
				                      		0x38,0x39,0x61,0x62,0x63,0x64,0x65,0x66};
			int t;
			
			FOutBuffer[5] = SBSSHConstants.__Global.SSH_MSG_CHANNEL_REQUEST;
			// A null or empty Cookie makes the method generate a 32-byte cookie. Each byte is
			// taken from vTempKey at the index returned by SBRndGenerate(16). Otherwise the
			// caller's cookie bytes are sent.
			if ((Cookie == null) || ((((Cookie != null) ? Cookie.Length : 0) == 0)))
			{
				SBUtils.__Global.SetLength(ref sid, 32);
				int upperBound = 31;
				for (t = 0; t <= upperBound; t++)
                {
					sid[t] = vTempKey[(int)SBRandom.__Global.SBRndGenerate(16)];
				}
			}
			else
			{
				sid = SBBufferUtils.__Global.CloneArray(Cookie);
			}
			
			b = SBBufferUtils.__Global.GetByteArrayFromDWordBE((uint)Channel);
			// The fields go in this order: channel, x11-req name, want_reply true,
			// single-connection flag false, authentication protocol, cookie, and screen number as
			// a 4-byte big-endian value.
			c = SBSSHUtils.__Global.WriteString(SBSSHConstants.__Global.SSH_CONST_BUF_X11_REQ, false);
			d = SBSSHUtils.__Global.WriteBoolean(true);
			e = SBSSHUtils.__Global.WriteBoolean(false);
			f = SBSSHUtils.__Global.WriteString(AuthProto, false);
			g = SBSSHUtils.__Global.WriteString(sid, false);
			h = SBBufferUtils.__Global.GetByteArrayFromDWordBE((uint)ScreenNumber);
			// SBConcatMultipleArrays joins the seven parts in the order they appear in the array.
			ba = SBBufferUtils.__Global.SBConcatMultipleArrays(new byte[][] {b, c, d, e, f, g, h});
			
			SBUtils.__Global.ReleaseArray(ref b);
			SBUtils.__Global.ReleaseArray(ref c);
			SBUtils.__Global.ReleaseArray(ref d);
			SBUtils.__Global.ReleaseArray(ref e);
			SBUtils.__Global.ReleaseArray(ref f);
			SBUtils.__Global.ReleaseArray(ref g);
			SBUtils.__Global.ReleaseArray(ref h);
			// The cookie buffer is released together with the parts once it has been written.
			SBUtils.__Global.ReleaseArray(ref sid);
			
			calcLength = ((ba != null) ? ba.Length : 0);
			SBBufferUtils.__Global.SBMove(ba, 0, FOutBuffer, 6, calcLength);
			SBUtils.__Global.ReleaseArray(ref ba);

			// calcLength has the same role as Length in the other senders: the payload size, with
			// 1 added for the message byte.
			m.SSH2SendOnTransportLayer(1 + calcLength);
		}
		
		protected internal void SSH2SendChannelRequestSignal(int Channel, byte[] Signal)
		{
			TElSSHClient m = this;
			// The signal request is sent with want_reply false, and the signal name bytes are
			// written as given.
			FOutBuffer[5] = SBSSHConstants.__Global.SSH_MSG_CHANNEL_REQUEST;
			
			byte[] TempBuffer;
			byte[] TempBuffer2, TempBuffer3, TempBuffer4, TempBuffer5;
			TempBuffer2 = SBBufferUtils.__Global.GetByteArrayFromDWordBE((uint)Channel);
			TempBuffer3 = SBSSHUtils.__Global.WriteString(SBSSHConstants.__Global.SSH_CONST_BUF_SIGNAL, false);
			TempBuffer4 = SBSSHUtils.__Global.WriteBoolean(false);
			TempBuffer5 = SBSSHUtils.__Global.WriteString(Signal, false);
			TempBuffer = SBBufferUtils.__Global.SBConcatArrays(TempBuffer2, TempBuffer3, TempBuffer4, TempBuffer5);
			
			SBUtils.__Global.ReleaseArray(ref TempBuffer2);
			SBUtils.__Global.ReleaseArray(ref TempBuffer3);
			SBUtils.__Global.ReleaseArray(ref TempBuffer4);
			SBUtils.__Global.ReleaseArray(ref TempBuffer5);
			
			int TempBufferLength, Length;
			TempBufferLength = ((TempBuffer != null) ? TempBuffer.Length : 0);
			Length = TempBufferLength;
			
			SBBufferUtils.__Global.SBMove(TempBuffer, 0, FOutBuffer, 6, Length);
			SBUtils.__Global.ReleaseArray(ref TempBuffer);

			m.SSH2SendOnTransportLayer(1 + Length);
		}
		
		protected internal void SSH2SendChannelRequestEnv(int Channel, byte[] VarName, byte[] VarValue)
		{
			TElSSHClient m = this;
			// The env request is sent with want_reply false, followed by the variable name and the
			// value as two strings.
			FOutBuffer[5] = SBSSHConstants.__Global.SSH_MSG_CHANNEL_REQUEST;
			
			byte[] TempBuffer;
			byte[] TempBuffer2, TempBuffer3, TempBuffer4, TempBuffer5, TempBuffer6;
			TempBuffer2 = SBBufferUtils.__Global.GetByteArrayFromDWordBE((uint)Channel);
			TempBuffer3 = SBSSHUtils.__Global.WriteString(SBSSHConstants.__Global.SSH_CONST_BUF_ENV, false);
			TempBuffer4 = SBSSHUtils.__Global.WriteBoolean(false);
			TempBuffer5 = SBSSHUtils.__Global.WriteString(VarName, false);
			TempBuffer6 = SBSSHUtils.__Global.WriteString(VarValue, false);
			TempBuffer = SBBufferUtils.__Global.SBConcatArrays(TempBuffer2, TempBuffer3, TempBuffer4, TempBuffer5, TempBuffer6);
			
			SBUtils.__Global.ReleaseArray(ref TempBuffer2);
			SBUtils.__Global.ReleaseArray(ref TempBuffer3);
			SBUtils.__Global.ReleaseArray(ref TempBuffer4);
			SBUtils.__Global.ReleaseArray(ref TempBuffer5);
			SBUtils.__Global.ReleaseArray(ref TempBuffer6);
			
			int TempBufferLength, Length;
			TempBufferLength = ((TempBuffer != null) ? TempBuffer.Length : 0);
			Length = TempBufferLength;
			
			SBBufferUtils.__Global.SBMove(TempBuffer, 0, FOutBuffer, 6, Length);
			SBUtils.__Global.ReleaseArray(ref TempBuffer);

			m.SSH2SendOnTransportLayer(1 + Length);
		}
		
		protected internal void SSH2SendChannelClose(int Channel)
		{
			TElSSHClient TempObj = this;
			if (SBDumper.__Global.Dumper() != null && SBDumper.__Global.Dumper().Level != TSBDumperDetailLevel.ddlNone)
				SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, TempObj.InternalObjectID, "SSH", "SBSSHClient", "TElSSHClient", "SSH2SendChannelClose", "Channel: " + SBStrUtils.__Global.IntToStr(Channel));

			// The payload is always exactly 4 bytes, so the send length is a fixed 5: the message
			// byte plus the channel number.
			FOutBuffer[5] = SBSSHConstants.__Global.SSH_MSG_CHANNEL_CLOSE;
			byte[] TempBuffer = SBBufferUtils.__Global.GetByteArrayFromDWordBE((uint)Channel);
			SBBufferUtils.__Global.SBMove(TempBuffer, 0, FOutBuffer, 6, 4);
			SBUtils.__Global.ReleaseArray(ref TempBuffer);

			TempObj.SSH2SendOnTransportLayer(5);
		}
		
		protected internal void SSH2SendChannelOpenConfirmation(int RemoteChannel, int LocalChannel, int WinSize, int MaxPacketSize)
		{
			TElSSHClient m = this;
			if (SBDumper.__Global.Dumper() != null && SBDumper.__Global.Dumper().Level != TSBDumperDetailLevel.ddlNone)
				SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, m.InternalObjectID, "SSH", "SBSSHClient", "TElSSHClient", "SSH2SendChannelOpenConfirmation", "Remote channel: " + SBStrUtils.__Global.IntToStr(RemoteChannel) + ", Local channel:" + SBStrUtils.__Global.IntToStr(LocalChannel) + ", Window: " + SBStrUtils.__Global.IntToStr(WinSize) + ", Packet size: " + SBStrUtils.__Global.IntToStr(MaxPacketSize));
			
			// The recipient field is RemoteChannel, the peer's number, and the sender field is
			// LocalChannel. Window and packet size follow, each as a 4-byte big-endian value. A
			// negative int goes out as its two's-complement bit pattern, so -1 becomes FF FF FF
			// FF.
			FOutBuffer[5] = SBSSHConstants.__Global.SSH_MSG_CHANNEL_OPEN_CONFIRMATION;
			
			byte[] TempBuffer;
			byte[] TempBuffer2, TempBuffer3, TempBuffer4, TempBuffer5;
			TempBuffer2 = SBBufferUtils.__Global.GetByteArrayFromDWordBE((uint)RemoteChannel);
			TempBuffer3 = SBBufferUtils.__Global.GetByteArrayFromDWordBE((uint)LocalChannel);
			TempBuffer4 = SBBufferUtils.__Global.GetByteArrayFromDWordBE((uint)WinSize);
			TempBuffer5 = SBBufferUtils.__Global.GetByteArrayFromDWordBE((uint)MaxPacketSize);
			TempBuffer = SBBufferUtils.__Global.SBConcatArrays(TempBuffer2, TempBuffer3, TempBuffer4, TempBuffer5);
			
			SBUtils.__Global.ReleaseArray(ref TempBuffer2);
			SBUtils.__Global.ReleaseArray(ref TempBuffer3);
			SBUtils.__Global.ReleaseArray(ref TempBuffer4);
			SBUtils.__Global.ReleaseArray(ref TempBuffer5);

			int TempBufferLength, Length;
			TempBufferLength = ((TempBuffer != null) ? TempBuffer.Length : 0);
			Length = TempBufferLength;
			
			SBBufferUtils.__Global.SBMove(TempBuffer, 0, FOutBuffer, 6, Length);
			SBUtils.__Global.ReleaseArray(ref TempBuffer);

			m.SSH2SendOnTransportLayer(1 + Length);
		}
		
		protected internal void SSH2SendChannelOpenFailure(int RemoteChannel, int ReasonCode, byte[] Comment, byte[] LanguageTag)
		{
			TElSSHClient m = this;
			// Comment is decoded as UTF-8 only for the log text. The packet carries the original
			// bytes.
			if (SBDumper.__Global.Dumper() != null && SBDumper.__Global.Dumper().Level != TSBDumperDetailLevel.ddlNone)
				SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, m.InternalObjectID, "SSH", "SBSSHClient", "TElSSHClient", "SSH2SendChannelOpenFailure", "Remote channel: " + SBStrUtils.__Global.IntToStr(RemoteChannel) + ", Reason code: " + SBStrUtils.__Global.IntToStr(ReasonCode) + ", Comment: " + SBStrUtils.__Global.UTF8ToStr(Comment));
			
			// The failure message holds the recipient channel, the reason code, a comment string
			// and a language-tag string.
			FOutBuffer[5] = SBSSHConstants.__Global.SSH_MSG_CHANNEL_OPEN_FAILURE;
			
			byte[] TempBuffer;
			byte[] TempBuffer2, TempBuffer3, TempBuffer4, TempBuffer5;
			TempBuffer2 = SBBufferUtils.__Global.GetByteArrayFromDWordBE((uint)RemoteChannel);
			TempBuffer3 = SBBufferUtils.__Global.GetByteArrayFromDWordBE((uint)ReasonCode);
			TempBuffer4 = SBSSHUtils.__Global.WriteString(Comment, false);
			TempBuffer5 = SBSSHUtils.__Global.WriteString(LanguageTag, false);
			TempBuffer = SBBufferUtils.__Global.SBConcatArrays(TempBuffer2, TempBuffer3, TempBuffer4, TempBuffer5);
			
			SBUtils.__Global.ReleaseArray(ref TempBuffer2);
			SBUtils.__Global.ReleaseArray(ref TempBuffer3);
			SBUtils.__Global.ReleaseArray(ref TempBuffer4);
			SBUtils.__Global.ReleaseArray(ref TempBuffer5);
			
			int TempBufferLength, Length;
			TempBufferLength = ((TempBuffer != null) ? TempBuffer.Length : 0);
			Length = TempBufferLength;
			
			SBBufferUtils.__Global.SBMove(TempBuffer, 0, FOutBuffer, 6, Length);
			SBUtils.__Global.ReleaseArray(ref TempBuffer);

			m.SSH2SendOnTransportLayer(1 + Length);
		}
		
		protected internal void SSH2SendChannelEOF(int RemoteChannel)
		{
			TElSSHClient TempObj = this;

			// Uses the same fixed 5-byte layout as SSH2SendChannelClose: the message byte plus the
			// 4-byte recipient channel.
			FOutBuffer[5] = SBSSHConstants.__Global.SSH_MSG_CHANNEL_EOF;
			byte[] TempBuffer = SBBufferUtils.__Global.GetByteArrayFromDWordBE((uint)RemoteChannel);
			SBBufferUtils.__Global.SBMove(TempBuffer, 0, FOutBuffer, 6, 4);
			SBUtils.__Global.ReleaseArray(ref TempBuffer);

			TempObj.SSH2SendOnTransportLayer(5);
		}
	}
}
