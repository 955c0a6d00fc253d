/*
 * Builds and sends the client side of SSH-1 session messages and drives the session through its
 * setup stages after login. Every sender writes the message type at FOutBuffer[16] and the payload
 * from index 17, then passes SSH1SendOnTransportLayer a length that counts the type byte plus the
 * payload. Setup runs as a chain: login completion requests compression, then a pty, then walks
 * FTunnelList one forwarding request at a time. Each server reply handler advances the chain
 * through shared indexes (FLastTunnelIndex, FLastKeyIndex, FLastAuthMask). When the list is
 * exhausted, the shell or command is started. Authentication follows the same pattern, trying one
 * method bit and then one key at a time.
 */
using System;
using SBSSHCommon;
using SBUtils;
using SBConstants;
using SBSSHKeyStorage;
using SBSSHTerm;

namespace SBSSHClient {
public partial class TElSSHClient : TElSSHClass
{
    #region Protected methods

    /// <summary>
    /// Answers a server request to open an agent channel. The first agent tunnel in FTunnelList
    /// gets a new client channel, a confirmation and its DoOpen call. If there is no such tunnel,
    /// or FTunnelList is null, an open failure is sent instead.
    /// </summary>
    protected internal void SSH1ParseServerAgentOpen(byte[] Buffer, int Size) {
        int ServerChannel;
        int ClientChannel;
        bool b = false;

        TElSSHClientTunnelConnection Tunnel = null;
        // Five bytes is the minimum: the message type byte followed by the 4-byte server channel
        // read from offset 1.
        if (Size < 5) {
            this.DoError((int)(TSecureBlackboxError.seBadData));
            this.CloseByError("Invalid packet");
            return;
        }

        ServerChannel = SBSSHUtils.__Global.ReadLengthInt32(Buffer, 1, Size);
        if (this.FTunnelList != null) {
            b = false;
            for (int i = 0, stop_ = (this.FTunnelList.Count - 1); i <= stop_; i++) {
                if (this.FTunnelList[i] is TElAuthenticationAgentSSHTunnel)  {
                    // The confirmation must carry the client channel number created here, so the
                    // channel has to exist before the reply is sent.
                    ClientChannel = SSH1CreateServerClientChannel(ServerChannel, i, ref Tunnel);
                    this.SSH1SendChannelOpenConfirmation(ServerChannel, ClientChannel);
                    this.FTunnelList[i].DoOpen(Tunnel);
                    b = true;
                    break;
                }
            }
        }

        if (!b) {
            this.SSH1SendChannelOpenFailure(ServerChannel);
        }

        if ((SBDumper.__Global.Dumper() != null) && (SBDumper.__Global.Dumper().Level != SBDumper.TSBDumperDetailLevel.ddlNone)) {
            SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug,
                this.InternalObjectID, "SSH", "SBSSHClient", "TElSSHClient",
                "SSH1ParseServerAgentOpen", "Authentication agent tunnel opened"
            );
        }
    }

    /// <summary>
    /// Same matching as the agent open, but for X11 tunnels. It also reads the string that follows
    /// the channel at offset 5, and the finally block releases that buffer on every exit path.
    /// </summary>
    protected internal void SSH1ParseServerX11Open(byte[] Buffer, int Size) {
        int ServerChannel, ClientChannel;
        byte[] sa = null;
        try {
            try {
                ServerChannel = SBSSHUtils.__Global.ReadLengthInt32(Buffer, 1, Size);

                sa = SBSSHUtils.__Global.ReadBuffer(Buffer, 5, Size);
            } catch (Exception E) {
                // Parse exceptions are rethrown only when the default handler asks for it.
                // Otherwise they become a bad-data error and the connection is closed, with no
                // reply sent.
                if (SBBaseClasses.__Global.DefaultExceptionHandler(E, InternalObjectID))
                    throw;
                this.DoError((int)(TSecureBlackboxError.seBadData));
                this.CloseByError("Invalid packet");
                return;
            }

            bool b = false;

            TElSSHClientTunnelConnection Tunnel = null;
            if (this.FTunnelList != null) {
                b = false;
                for (int i = 0, stop_ = (this.FTunnelList.Count - 1); i <= stop_; i++) {
                    if (this.FTunnelList[i] is TElX11ForwardSSHTunnel) {
                        ClientChannel = this.SSH1CreateServerClientChannel(ServerChannel, i, ref Tunnel);
                        this.SSH1SendChannelOpenConfirmation(ServerChannel, ClientChannel);
                        this.FTunnelList[i].DoOpen(Tunnel);
                        b = true;
                        break;
                    }
                }
            }

            if (!b) {
                this.SSH1SendChannelOpenFailure(ServerChannel);
            }

            if ((SBDumper.__Global.Dumper() != null) && (SBDumper.__Global.Dumper().Level != SBDumper.TSBDumperDetailLevel.ddlNone)) {
                SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug,
                    this.InternalObjectID, "SSH", "SBSSHClient", "TElSSHClient",
                    "SSH1ParseServerX11Open", "X11 tunnel opened"
                );
            }
        } finally {
            SBUtils.__Global.ReleaseArray(ref sa);
        }
    }

    /// <summary>
    /// Hands the server's debug string to DoDataDebug. A malformed packet closes the connection,
    /// the same way as in the channel-open parsers.
    /// </summary>
    protected internal void SSH1ParseServerDebug(byte[] Buffer, int Size) {
        byte[] DebugString = null;
        try {
            try {
                DebugString = SBSSHUtils.__Global.ReadBuffer(Buffer, 1, Size);
            } catch (Exception E) {
                if (SBBaseClasses.__Global.DefaultExceptionHandler(E, InternalObjectID))
                    throw;
                this.DoError((int)(TSecureBlackboxError.seBadData));
                this.CloseByError("Invalid packet");
                return;
            }

            this.DoDataDebug(DebugString);
        } finally {
            SBUtils.__Global.ReleaseArray(ref DebugString);
        }
    }

    /// <summary>
    /// The payload is exactly the 16 bytes at the start of Buffer, so the length sent is 17. Size
    /// is not used to bound the copy.
    /// </summary>
    protected internal void SSH1SendAuthRSAResponse(byte[] Buffer, int Size) {
        FOutBuffer[16] = (byte)(TSecConst.SSH1_CMSG_AUTH_RSA_RESPONSE);
        SBBufferUtils.__Global.SBMove(Buffer, 0, FOutBuffer, 17, 16);
        this.SSH1SendOnTransportLayer(17);
    }

    /// <summary>
    /// The user name is sent as a 4-byte big-endian length followed by its bytes. For example,
    /// "bob" gives 00 00 00 03 62 6F 62, and the length passed is 1 + 7 = 8.
    /// </summary>
    protected internal void SSH1SendAuthRhosts() {
        FOutBuffer[16] = (byte)(TSecConst.SSH1_CMSG_AUTH_RHOSTS);
        byte[] s = SBUtils.__Global.BytesOfString(this.FUserName);
        byte[] t = SBBufferUtils.__Global.GetByteArrayFromDWordBE((uint)(s != null ? s.Length : 0));
        byte[] tmp_ = SBBufferUtils.__Global.SBConcatArrays(t, s);
        byte[] buff = tmp_;
        SBUtils.__Global.ReleaseArray(ref t);
        SBBufferUtils.__Global.SBMove(buff, 0, FOutBuffer, 17, (buff != null ? buff.Length : 0));
        try {
            this.SSH1SendOnTransportLayer(1 + (buff != null ? buff.Length : 0));
        } finally {
          SBUtils.__Global.ReleaseArray(ref buff);
          SBUtils.__Global.ReleaseArray(ref s);
        }
    }

    /// <summary>
    /// Builds the pty request in FOutBuffer: the length-prefixed terminal type, then height, width
    /// and the two pixel fields, then the encoded modes.
    /// </summary>
    protected internal void SSH1SendRequestPty() {
        byte[] TE = null;
        byte[] Modes;
        TElTerminalInfo ti = null;
        uint w, h, wp, hp;

        // Session type codes 1 and 2 are matched to the shell and command tunnel classes, and both
        // read TerminalInfo from the tunnel at FSSH1ShellTunnelIndex. With no match, ti stays null
        // and the defaults below apply.
        if (( this.FSSH1SessionType == 1 ) && ( this.FSSH1ShellTunnelIndex >= 0 )) {
            ti = (this.FTunnelList[this.FSSH1ShellTunnelIndex] as TElShellSSHTunnel).TerminalInfo;
        }
        else if (( this.FSSH1SessionType == 2 ) && ( this.FSSH1ShellTunnelIndex >= 0 )) {
            ti = (this.FTunnelList[this.FSSH1ShellTunnelIndex] as TElCommandSSHTunnel).TerminalInfo;
        }

        if (ti != null) {
            TE = SBUtils.__Global.BytesOfString(ti.TerminalType);
        } else {
            TE = SBUtils.__Global.BytesOfString("vt100");
        }

        // TES becomes the 4-byte big-endian length followed by the name, and is then copied back
        // into TE. After this, TE.Length includes the prefix: "vt100" gives 4 + 5 = 9.
        byte[] tmp_ = SBBufferUtils.__Global.GetByteArrayFromDWordBE((uint)( TE.Length ));
        byte[] TES = tmp_;
        int i = tmp_.Length;
        SBUtils.__Global.SetLength( ref TES, i + TE.Length );
        SBBufferUtils.__Global.SBMove(TE, 0, TES, i + 0, TE.Length );

        SBUtils.__Global.SetLength( ref TE, TES.Length );
        SBBufferUtils.__Global.SBMove(TES, 0, TE, 0, TE.Length );

        // The value is shifted into the top byte because BitConverter.GetBytes writes the host
        // byte order. On a little-endian host, 80 << 24 gives the bytes 00 00 00 50, which reads
        // as big-endian 80. The same applies to 24 rows.
        w = (uint)(80 << 24);
        h = (uint)(24 << 24);
        wp = 0;
        hp = 0 ;

        Modes = this.SSH1EncodePtyModes(ti);

        FOutBuffer[16] = (byte)(TSecConst.SSH1_CMSG_REQUEST_PTY);
        SBBufferUtils.__Global.SBMove(TE, 0, FOutBuffer, 17, TE.Length);
        // Height is written before width, each as 4 bytes. The pixel sizes are both zero.
        byte[] lv_1 = System.BitConverter.GetBytes(h);
        SBBufferUtils.__Global.SBMove(lv_1, 0, FOutBuffer, 17 + TE.Length, 4);
        byte[] lv_2 = System.BitConverter.GetBytes(w);
        SBBufferUtils.__Global.SBMove(lv_2, 0, FOutBuffer, 21 + TE.Length, 4);
        byte[] lv_3 = System.BitConverter.GetBytes(wp);
        SBBufferUtils.__Global.SBMove(lv_3, 0, FOutBuffer, 25 + TE.Length, 4);
        byte[] lv_4 = System.BitConverter.GetBytes(hp);
        SBBufferUtils.__Global.SBMove(lv_4, 0, FOutBuffer, 29 + TE.Length, 4);
        SBBufferUtils.__Global.SBMove(Modes, 0, FOutBuffer, 33 + TE.Length, Modes.Length);
        try {
          this.SSH1SendOnTransportLayer(17 + TE.Length + Modes.Length);
        } finally {
          SBUtils.__Global.ReleaseArray(ref TE);
          SBUtils.__Global.ReleaseArray(ref Modes);
          SBUtils.__Global.ReleaseArray(ref TES);
        }
    }

    protected internal void SSH1SendExecShell() {
        FOutBuffer[16] = (byte)(TSecConst.SSH1_CMSG_EXEC_SHELL);
        this.SSH1SendOnTransportLayer(1);
    }

    /// <summary>
    /// The compression level goes out as a 4-byte big-endian integer, so the message length is
    /// always 5.
    /// </summary>
    protected internal void SSH1SendRequestCompression() {
        byte[] BE = SBBufferUtils.__Global.GetByteArrayFromDWordBE((uint)( FCompressionLevel ));
        FOutBuffer[16] = (byte)(TSecConst.SSH1_CMSG_REQUEST_COMPRESSION);
        SBBufferUtils.__Global.SBMove(BE, 0, FOutBuffer, 17, 4);
        try {
            this.SSH1SendOnTransportLayer(5);
        } finally {
          SBUtils.__Global.ReleaseArray(ref BE);
        }
    }

    protected internal void SSH1SendExitConfirmation() {
        FOutBuffer[16] = (byte)(TSecConst.SSH1_CMSG_EXIT_CONFIRMATION);
        this.SSH1SendOnTransportLayer(1);
    }

    /// <summary>
    /// Payload layout: local channel (4 bytes, big-endian), host as an SSH string, port widened to
    /// 4 bytes, and the originator string. The temporary arrays are released in finally even if
    /// sending throws.
    /// </summary>
    protected internal void SSH1SendPortOpen(int LocalChannel, string Host, ushort Port, byte[] OriginatorString) {
        byte[] Packet;
        FOutBuffer[16] = (byte)(TSecConst.SSH1_MSG_PORT_OPEN);
        byte[] lv_1 = SBBufferUtils.__Global.GetByteArrayFromDWordBE((uint)LocalChannel);
        byte[] lv_2 = SBSSHUtils.__Global.WriteString(SBUtils.__Global.BytesOfString(Host), false);
        byte[] lv_3 = SBBufferUtils.__Global.GetByteArrayFromDWordBE(Port);
        byte[] lv_4 = SBSSHUtils.__Global.WriteString(OriginatorString, false);
        Packet = SBBufferUtils.__Global.SBConcatArrays(lv_1, lv_2, lv_3, lv_4);
        SBBufferUtils.__Global.SBMove(Packet, 0, FOutBuffer, 17, (Packet != null ? Packet.Length : 0));
        try {
            this.SSH1SendOnTransportLayer(1 + (Packet != null ? Packet.Length : 0));
        } finally {
          SBUtils.__Global.ReleaseArray(ref lv_1);
          SBUtils.__Global.ReleaseArray(ref lv_2);
          SBUtils.__Global.ReleaseArray(ref lv_3);
          SBUtils.__Global.ReleaseArray(ref lv_4);
          SBUtils.__Global.ReleaseArray(ref Packet);
        }
    }

    /// <summary>
    /// Asks the server to listen on RemotePort and forward connections to Host:Port. The port
    /// numbers are widened to 4-byte big-endian values.
    /// </summary>
    protected internal void SSH1SendPortForwardRequest(ushort RemotePort, string Host, ushort Port) {
        byte[] Packet;
        FOutBuffer[16] = (byte)(TSecConst.SSH1_CMSG_PORT_FORWARD_REQUEST);
        byte[] lv_1 = SBBufferUtils.__Global.GetByteArrayFromDWordBE(RemotePort);
        byte[] lv_2 = SBSSHUtils.__Global.WriteString(SBUtils.__Global.BytesOfString(Host), false);
        byte[] lv_3 = SBBufferUtils.__Global.GetByteArrayFromDWordBE(Port);
        Packet = SBBufferUtils.__Global.SBConcatArrays(lv_1, lv_2, lv_3);
        SBBufferUtils.__Global.SBMove(Packet, 0, FOutBuffer, 17, (Packet != null ? Packet.Length : 0));
        try {
            this.SSH1SendOnTransportLayer(1 + (Packet != null ? Packet.Length : 0));
        } finally {
          SBUtils.__Global.ReleaseArray(ref lv_1);
          SBUtils.__Global.ReleaseArray(ref lv_2);
          SBUtils.__Global.ReleaseArray(ref lv_3);
          SBUtils.__Global.ReleaseArray(ref Packet);
        }
    }

    protected internal void SSH1SendEOF() {
        FOutBuffer[16] = (byte)(TSecConst.SSH1_CMSG_EOF);
        this.SSH1SendOnTransportLayer(1);
    }

    protected internal void SSH1SendAgentRequestForwarding() {
        FOutBuffer[16] = (byte)(TSecConst.SSH1_CMSG_AGENT_REQUEST_FORWARDING);
        this.SSH1SendOnTransportLayer(1);
    }

    /// <summary>
    /// The payload is the server's channel followed by the local channel, 8 bytes in all, so the
    /// length passed is 9.
    /// </summary>
    protected internal void SSH1SendChannelOpenConfirmation(int ServerChannel, int ClientChannel) {
        byte[] Packet;
        FOutBuffer[16] = (byte)(TSecConst.SSH1_MSG_CHANNEL_OPEN_CONFIRMATION);
        byte[] lv_1 = SBBufferUtils.__Global.GetByteArrayFromDWordBE((uint)ServerChannel);
        byte[] lv_2 = SBBufferUtils.__Global.GetByteArrayFromDWordBE((uint)ClientChannel);
        Packet = SBBufferUtils.__Global.SBConcatArrays(lv_1, lv_2);
        SBBufferUtils.__Global.SBMove(Packet, 0, FOutBuffer, 17, (Packet != null ? Packet.Length : 0));
        try {
            this.SSH1SendOnTransportLayer(1 + (Packet != null ? Packet.Length : 0));
        } finally {
          SBUtils.__Global.ReleaseArray(ref lv_1);
          SBUtils.__Global.ReleaseArray(ref lv_2);
          SBUtils.__Global.ReleaseArray(ref Packet);
        }
    }

    /// <summary>
    /// A 4-byte channel and a 4-byte data length are followed by Size raw bytes from Buffer at
    /// Offset. For example, 10 bytes give a length of 1 + 8 + 10 = 19.
    /// </summary>
    protected internal void SSH1SendChannelData(int ServerChannel, byte[] Buffer, int Offset, int Size) {
        byte[] Packet;
        FOutBuffer[16] = (byte)(TSecConst.SSH1_MSG_CHANNEL_DATA);
        byte[] lv_1 = SBBufferUtils.__Global.GetByteArrayFromDWordBE((uint)ServerChannel);
        byte[] lv_2 = SBBufferUtils.__Global.GetByteArrayFromDWordBE((uint)Size);
        Packet = SBBufferUtils.__Global.SBConcatArrays(lv_1, lv_2);
        SBBufferUtils.__Global.SBMove(Packet, 0, FOutBuffer, 17, (Packet != null ? Packet.Length : 0));
        SBBufferUtils.__Global.SBMove(Buffer, Offset, FOutBuffer, 17 + (Packet != null ? Packet.Length : 0), Size);
        try {
            this.SSH1SendOnTransportLayer(1 + (Packet != null ? Packet.Length : 0) + Size);
        } finally {
          SBUtils.__Global.ReleaseArray(ref lv_1);
          SBUtils.__Global.ReleaseArray(ref lv_2);
          SBUtils.__Global.ReleaseArray(ref Packet);
        }
    }

    /// <summary>
    /// A remote channel of -1 marks the shell or command session connection created in
    /// SSH1EstablishTunneling. Its data goes out as stdin data instead of channel data.
    /// </summary>
    protected internal void SSH1SendTunnelData(int RemoteChannel, byte[] Buffer, int Offset, int Size) {
        if( RemoteChannel == -1 ) {
            this.SSH1SendStdinData(Buffer, Offset, Size);
            return;
        }
        this.SSH1SendChannelData(RemoteChannel, Buffer, Offset, Size);
    }

    /// <summary>
    /// The packet holds a length-prefixed protocol name, a length-prefixed fixed cookie string and
    /// a final 4-byte value. The string arrays are released as soon as they are concatenated,
    /// because only Packet is needed afterwards.
    /// </summary>
    protected internal void SSH1SendX11RequestForwarding() {
        byte[] Packet;
        FOutBuffer[16] = (byte)(TSecConst.SSH1_CMSG_X11_REQUEST_FORWARDING);
        byte[] s = SBUtils.__Global.BytesOfString("MIT-MAGIC-COOKIE-1");
        int i = (s != null ? s.Length : 0);

        byte[] lv_1 = SBBufferUtils.__Global.GetByteArrayFromDWordBE((uint)i);
        byte[] s1 = SBUtils.__Global.BytesOfString("abcd");
        byte[] lv_3 = SBBufferUtils.__Global.GetByteArrayFromDWordBE((uint)(s1 != null ? s1.Length : 0));
        byte[] lv_4 = SBBufferUtils.__Global.GetByteArrayFromDWordBE(150u);
        Packet = SBBufferUtils.__Global.SBConcatArrays(lv_1, s, lv_3, s1, lv_4);
        SBUtils.__Global.ReleaseArray(ref s);
        SBUtils.__Global.ReleaseArray(ref s1);
        SBBufferUtils.__Global.SBMove(Packet, 0, FOutBuffer, 17, (Packet != null ? Packet.Length : 0));
        this.SSH1SendOnTransportLayer(1 + (Packet != null ? Packet.Length : 0));
        SBUtils.__Global.ReleaseArray(ref lv_1);
        SBUtils.__Global.ReleaseArray(ref lv_3);
        SBUtils.__Global.ReleaseArray(ref lv_4);
        SBUtils.__Global.ReleaseArray(ref Packet);
    }

    /// <summary>
    /// Each of the four values is written by hand as 4 big-endian bytes. For example, Rows = 24
    /// gives 00 00 00 18. That makes 16 payload bytes and a length of 17.
    /// </summary>
    protected internal void SSH1SendWindowSize(int Rows, int Cols, int Width, int Height) {
        FOutBuffer[16] = (byte)(TSecConst.SSH1_CMSG_WINDOW_SIZE);
        FOutBuffer[17] = (byte)(Rows >> 24 & 0xFF);
        FOutBuffer[18] = (byte)(Rows >> 16 & 0xFF);
        FOutBuffer[19] = (byte)(Rows >> 8 & 0xFF);
        FOutBuffer[20] = (byte)(Rows & 0xFF);
        FOutBuffer[21] = (byte)(Cols >> 24 & 0xFF);
        FOutBuffer[22] = (byte)(Cols >> 16 & 0xFF);
        FOutBuffer[23] = (byte)(Cols >> 8 & 0xFF);
        FOutBuffer[24] = (byte)(Cols & 0xFF);
        FOutBuffer[25] = (byte)(Width >> 24 & 0xFF);
        FOutBuffer[26] = (byte)(Width >> 16 & 0xFF);
        FOutBuffer[27] = (byte)(Width >> 8 & 0xFF);
        FOutBuffer[28] = (byte)(Width & 0xFF);
        FOutBuffer[29] = (byte)(Height >> 24 & 0xFF);
        FOutBuffer[30] = (byte)(Height >> 16 & 0xFF);
        FOutBuffer[31] = (byte)(Height >> 8 & 0xFF);
        FOutBuffer[32] = (byte)(Height & 0xFF);
        this.SSH1SendOnTransportLayer(17);
    }

    /// <summary>
    /// Starts authentication with the full method mask from FSSH1Params.Auth.
    /// </summary>
    protected internal void SSH1StartClientAuthentication() {
        this.SSH1ContinueClientAuthentication((uint)this.FSSH1Params.Auth);
    }

    /// <summary>
    /// Tries the lowest set bit, in the order 1 (rhosts), 2 (RSA), 4 (password), 8 (rhosts-RSA).
    /// That bit is cleared into FLastAuthMask so a later failure resumes with the rest. For
    /// example, mask 6 tries RSA first and leaves 4, so password comes next. A mask of 0 ends with
    /// an authentication failure and a close.
    /// </summary>
    protected internal void SSH1ContinueClientAuthentication(uint AuthMask) {
        if ((AuthMask & 1) > 0) {
            FLastAuthMask = AuthMask & unchecked((~1u));
            this.SSH1SendAuthRhosts();
        }
        else if ((AuthMask & 2) > 0) {
            // FCurrentRSAAuth records which RSA variant is in progress, 2 or 8.
            FCurrentRSAAuth = 2;
            FLastAuthMask = AuthMask & unchecked((~2u));
            this.SSH1EstablishAuthRSA(0);
        }
        else if ((AuthMask & 4) > 0) {
            FLastAuthMask = AuthMask & unchecked((~4u));
            this.SSH1SendAuthPassword();
        }
        else if ((AuthMask & 8) > 0) {
            FCurrentRSAAuth = 8;
            FLastAuthMask = AuthMask & unchecked((~8u));
            this.SSH1EstablishAuthRhostsRSA(0);
        } else {
            this.DoError((int)(TSecureBlackboxError.seAuthenticationFailed));
            this.CloseByError("Authentication failed");
        }
    }

    /// <summary>
    /// After the success callback, the first shell or command tunnel in the list becomes the
    /// session, and its index is kept for later pty and exec steps.
    /// </summary>
    protected internal void SSH1LoginCompleted() {
        if (this.FObribeMexationSuccess != null) {
            this.FObribeMexationSuccess(this);
        }

        this.FSSH1ShellTunnelIndex = -1;
        this.FSSH1SessionType = (int)(TSSHSessionType.sseNone);
        if (this.FTunnelList != null) {
            for (int i = 0, stop_ = (this.FTunnelList.Count - 1); i <= stop_; i++) {
                if (this.FTunnelList[i] is TElShellSSHTunnel) {
                    this.FSSH1SessionType = (int)(TSSHSessionType.sseShell);
                    this.FSSH1ShellTunnelIndex = i;
                    break;
                }

                if (this.FTunnelList[i] is TElCommandSSHTunnel) {
                    this.FSSH1SessionType = (int)(TSSHSessionType.sseExecute);
                    this.FSSH1ShellTunnelIndex = i;
                    break;
                }
            }
        }

        // Setup order: compression first if requested, and its reply then triggers the pty
        // request. Otherwise a pty is requested only for a shell or command session, and in all
        // other cases forwarding starts at once.
        if (FRequestCompression) {
            this.SSH1SendRequestCompression();
        }
        else if ((this.FSSH1SessionType == (int)(TSSHSessionType.sseExecute)) || (this.FSSH1SessionType == (int)(TSSHSessionType.sseShell))) {
            this.SSH1SendRequestPty();
        }
        else {
            this.SSH1EstablishTunneling(0);
        }
    }

    /// <summary>
    /// A granted pty lets forwarding requests begin with the first tunnel.
    /// </summary>
    protected internal void SSH1PtyAllocated() {
        this.SSH1EstablishTunneling(0);
    }

    protected internal void SSH1ShellAllocated() {
        this.DoOpenConnection();
    }

    /// <summary>
    /// Both directions switch to compression code 1, or both back to 0, before the pty request is
    /// sent. Either way the setup chain continues.
    /// </summary>
    protected internal void SSH1CompressionAllowed(bool Allow) {
        FUseCompression = Allow;
        if (Allow) {
            this.InitZlib(false);
            this.FCompressionAlgorithmCS = 1;
            this.FCompressionAlgorithmSC = 1;
        }
        else {
            this.FCompressionAlgorithmCS = 0;
            this.FCompressionAlgorithmSC = 0;
        }
        this.SSH1SendRequestPty();
    }

    /// <summary>
    /// A refusal moves on to the next key in storage. Acceptance needs no step in this method.
    /// </summary>
    protected internal void SSH1AuthRSAAllowed(bool Allow) {
        if (!Allow) {
            this.SSH1EstablishAuthRSA(FLastKeyIndex + 1);
        }
    }

    protected internal void SSH1AuthRhostsRSAAllowed(bool Allow) {
        if (!Allow) {
            this.SSH1EstablishAuthRhostsRSA(FLastKeyIndex + 1);
        }
    }

    protected internal void SSH1AuthTISAllowed(bool Allow) {
    }

    /// <summary>
    /// A refused method is reported, then the remaining bits in FLastAuthMask are tried.
    /// </summary>
    protected internal void SSH1AuthRhostsAllowed(bool Allow) {
        if (!Allow) {
            this.DoAuthenticationFailed((int)(TAuthenticationMethod.amRhosts));
            this.SSH1ContinueClientAuthentication(FLastAuthMask);
        }
    }

    protected internal void SSH1AuthPasswordAllowed(bool Allow) {
        if (!Allow) {
            this.DoAuthenticationFailed((int)(TAuthenticationMethod.amPassword));
            this.SSH1ContinueClientAuthentication(FLastAuthMask);
        }
    }

    /// <summary>
    /// A refusal is reported to that tunnel only, and setup continues with the next tunnel either
    /// way. The agent and X11 variants below behave the same.
    /// </summary>
    protected internal void SSH1PortForwardAllowed(bool Allow) {
        if (!Allow) {
            this.FTunnelList[FLastTunnelIndex].DoError(1, null);
        }
        this.SSH1EstablishTunneling(FLastTunnelIndex + 1);
    }

    protected internal void SSH1X11ForwardAllowed(bool Allow) {
        if (!Allow) {
            this.FTunnelList[FLastTunnelIndex].DoError(1, null);
        }
        this.SSH1EstablishTunneling(FLastTunnelIndex + 1);
    }

    protected internal void SSH1AgentForwardAllowed(bool Allow) {
        if (!Allow) {
            this.FTunnelList[FLastTunnelIndex].DoError(1, null);
        }
        this.SSH1EstablishTunneling(FLastTunnelIndex + 1);
    }

    /// <summary>
    /// Handles one tunnel per call and stores its index so the reply handler can continue at index
    /// + 1. Tunnel kinds that need no SSH-1 request are skipped recursively. Once the index passes
    /// the end of the list, the shell or command is started.
    /// </summary>
    protected internal void SSH1EstablishTunneling(int TunnelIndex) {
        FLastTunnelIndex = TunnelIndex;
        if (FTunnelList != null && TunnelIndex < FTunnelList.Count) {
            TElCustomSSHTunnel Tunnel = this.FTunnelList[TunnelIndex];
            if (Tunnel is TElRemotePortForwardSSHTunnel) {
                this.SSH1SendPortForwardRequest((ushort)(   ((Tunnel as TElRemotePortForwardSSHTunnel).Port)
                    ), (   ((Tunnel as TElRemotePortForwardSSHTunnel).ToHost)
                    ), (ushort)(   ((Tunnel as TElRemotePortForwardSSHTunnel).ToPort)
                ));
            } else if (Tunnel is TElX11ForwardSSHTunnel) {
                this.SSH1SendX11RequestForwarding();
            } else if (Tunnel is TElAuthenticationAgentSSHTunnel) {
                this.SSH1SendAgentRequestForwarding();
            } else {
                this.SSH1EstablishTunneling(TunnelIndex + 1);
            }
        } else {
            if (FSSH1SessionType == (int)(TSSHSessionType.sseShell)) {
                this.SSH1SendExecShell();
                // The session connection uses -1 for both channel numbers, which
                // SSH1SendTunnelData treats as stdin. It is registered in FChannels and with its
                // tunnel before DoOpen runs.
                TElSSHClientTunnelConnection Tunnel = new TElSSHClientTunnelConnection();
                Tunnel.Tunnel = this.FTunnelList[FSSH1ShellTunnelIndex];
                Tunnel.SetParent(this as TElSSHClass);
                Tunnel.SetLocalChannel(-1);
                Tunnel.SetRemoteChannel(-1);
                Tunnel.SetInternalType(SBSSHConstants.__Global.SSH_CONN_INTERNAL_TYPE_SHELL);
                this.FChannels.Add(Tunnel);
                Tunnel.Tunnel.ConnectionsList.Add(Tunnel);
                this.FTunnelList[FSSH1ShellTunnelIndex].DoOpen(Tunnel);
                this.DoOpenConnection();
            } else if (FSSH1SessionType == (int)(TSSHSessionType.sseExecute)) {
                this.SSH1SendExecCmd(SBUtils.__Global.BytesOfString((this.FTunnelList[FSSH1ShellTunnelIndex] as TElCommandSSHTunnel).Command));
                TElSSHClientTunnelConnection Tunnel = new TElSSHClientTunnelConnection();
                Tunnel.Tunnel = this.FTunnelList[FSSH1ShellTunnelIndex];
                Tunnel.SetParent(this as TElSSHClass);
                Tunnel.SetLocalChannel(-1);
                Tunnel.SetRemoteChannel(-1);
                Tunnel.SetInternalType(SBSSHConstants.__Global.SSH_CONN_INTERNAL_TYPE_COMMAND);
                this.FChannels.Add(Tunnel);
                Tunnel.Tunnel.AddConnection(Tunnel);
                this.FTunnelList[FSSH1ShellTunnelIndex].DoOpen(Tunnel);
                this.DoOpenConnection();
            } else {
                this.DoOpenConnection();
            }
        }
    }

    /// <summary>
    /// Walks FKeyStorage starting at KeyIndex. Null entries are skipped, and non-RSA keys are
    /// treated as a refusal, which advances to the next key. Only the RSA public modulus is sent.
    /// When no keys remain, public-key failure is reported and the next auth method bit is tried.
    /// </summary>
    protected internal void SSH1EstablishAuthRSA(int KeyIndex) {
        SBSSHKeyStorage.TElSSHKey Key;
        FLastKeyIndex = KeyIndex;
        if (FKeyStorage != null && KeyIndex < FKeyStorage.Count) {
            Key = FKeyStorage[KeyIndex];
            if (Key == null) {
                this.SSH1EstablishAuthRSA(KeyIndex + 1);
                return;
            }

            if (Key.Algorithm == (int)(TSSHKeyAlgorithm.ssaRSA)) {
                this.SSH1SendAuthRSA((   Key.RSAPublicModulus
                ), (Key.RSAPublicModulus != null ? Key.RSAPublicModulus.Length : 0));
            } else {
                this.SSH1AuthRSAAllowed(false);
            }
        } else {
            this.DoAuthenticationFailed((int)(TAuthenticationMethod.amPublicKey));
            this.SSH1ContinueClientAuthentication(FLastAuthMask);
        }
    }

    /// <summary>
    /// Same key walk as SSH1EstablishAuthRSA, but the message carries both the public modulus and
    /// the exponent, and running out of keys reports the host-based method as failed.
    /// </summary>
    protected internal void SSH1EstablishAuthRhostsRSA(int KeyIndex) {
        SBSSHKeyStorage.TElSSHKey Key;
        FLastKeyIndex = KeyIndex;
        if (FKeyStorage != null && KeyIndex < FKeyStorage.Count) {
            Key = FKeyStorage[KeyIndex];
            if (Key == null) {
                this.SSH1EstablishAuthRhostsRSA(KeyIndex + 1);
                return;
            }

            if (Key.Algorithm == (int)(TSSHKeyAlgorithm.ssaRSA)) {
                this.SSH1SendAuthRhostsRSA((   Key.RSAPublicModulus
                ), (Key.RSAPublicModulus != null ? Key.RSAPublicModulus.Length : 0), (   Key.RSAPublicExponent
                ), (Key.RSAPublicExponent != null ? Key.RSAPublicExponent.Length : 0));
            } else {
                this.SSH1AuthRhostsRSAAllowed(false);
            }
        } else {
            this.DoAuthenticationFailed((int)(TAuthenticationMethod.amHostBasedPublicKeyAndRhosts));
            this.SSH1ContinueClientAuthentication(FLastAuthMask);
        }
    }

    /// <summary>
    /// The local side is marked closed before the close message is sent to the peer channel.
    /// </summary>
    protected internal void SSH1CloseTunnel(TElSSHClientTunnelConnection Tunnel) {
        Tunnel.SetLocalChannelClosed(true);
        this.SSH1SendChannelClose(Tunnel.GetRemoteChannel());
    }

    #endregion
} // class TElSSHClient
} // namespace SBSSHClient
