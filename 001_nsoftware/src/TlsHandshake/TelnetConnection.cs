/*
 * Parses an incoming Telnet byte stream and builds outgoing Telnet command packets on top of
 * TransferSession. Received chunks enter SendPayloadAsync, which is a byte-by-byte state machine.
 * Its state and buffer carry over between chunks. Plain data is gathered and delivered through
 * OnDataInAsync. IAC sequences are routed to OnDoAsync, OnDontAsync, OnWillAsync, OnWontAsync,
 * OnSubOptionAsync or HandleCommandAsync. Each event hook forwards to the owner only when the
 * owner implements ITelnetEvents, and outgoing helpers frame option and sub-negotiation packets
 * for WriteAsync2.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
#pragma warning disable 1591

namespace TlsHandshake {
    internal class TelnetConnection : TransferSession {
        internal const int ErrorCodeBase = 4000;
        public const int MaxOptionCode = 191;
        /// <summary>
        /// Used for the exception raised when a sub-option block is followed by IAC and then a byte
        /// other than SE or IAC.
        /// </summary>
        public const int InvalidResponseCode = 4001;

        /// <summary>
        /// Iac introduces every command, and the bytes below are compared against the byte that
        /// follows it.
        /// </summary>
        private const byte Iac = 255;
        private const byte Do = 253;
        private const byte Dont = 254;
        private const byte Will = 251;
        private const byte Wont = 252;
        private const byte Sb = 250;
        private const byte Se = 240;

        /// <summary>
        /// Values held in parseState; every state except StateData and StateSubOption means a
        /// sequence has started and is waiting for more input.
        /// </summary>
        private const int StateData = 1;
        private const int StateIac = 2;
        private const int StateSubOption = 3;
        private const int StateSubOptionIac = 4;
        private const int StateDo = 5;
        private const int StateDont = 6;
        private const int StateWill = 7;
        private const int StateWont = 8;

        /// <summary>
        /// Initialize passes this value both as the remote port and as SuccessCode.
        /// </summary>
        internal const int InitialStep = 23;
        internal const int MaxBufferSize = 992;

        /// <summary>
        /// When true, SendPayloadAsync stops interpreting IAC and hands the rest of each chunk to
        /// OnDataInAsync unchanged.
        /// </summary>
        private bool accepting;
        private ITelnetEvents events;
        /// <summary>
        /// Kept between calls so a sequence split across chunks is still recognised, for example
        /// IAC ending one chunk and DO starting the next.
        /// </summary>
        private int parseState = StateData;
        /// <summary>
        /// Holds both pending plain data and the body of a sub-option block; the flush done after a
        /// non-IAC command byte keeps the two apart.
        /// </summary>
        private ByteBuffer buffer = new ByteBuffer();

        /// <summary>
        /// events stays null when the owner does not implement ITelnetEvents, and then every
        /// forwarding hook below does nothing.
        /// </summary>
        public TelnetConnection(object owner, object context) : base(owner, context) {
            if (owner is ITelnetEvents) {
                events = (ITelnetEvents)owner;
            }
            Initialize();
        }

        /// <summary>
        /// Opens nothing itself; it only resets the parser and connection settings through
        /// Initialize.
        /// </summary>
        public override async Task ConnectAsync() {
            Initialize();
        }

        /// <summary>
        /// Returns the parser to plain data with an empty buffer. A MailException from
        /// SetRemotePort is swallowed so that SuccessCode is still set.
        /// </summary>
        private void Initialize() {
            parseState = StateData;
            accepting = false;
            buffer = new ByteBuffer();
            SetTimeout8(0);
            try {
                SetRemotePort(InitialStep);
            } catch (MailException) {
            }
            SuccessCode = InitialStep;
        }

        /// <summary>
        /// Reconnects to the host that is already configured by passing GetRemoteHost back through
        /// SendLineAsync5.
        /// </summary>
        public override async Task ShutdownAsync2() {
            await SendLineAsync5(GetRemoteHost()).ConfigureAwait(false);
        }

        /// <summary>
        /// The remote host is stored before the base ConnectAsync(true) runs, so the connect uses
        /// the new value.
        /// </summary>
        public async Task SendLineAsync5(string text) {
            SetRemoteHost(text);
            await ConnectAsync(true).ConfigureAwait(false);
        }

        internal override void ResetSession() {
            base.ResetSession();
            HandshakeState = 0;
            OnStarting();
        }

        /// <summary>
        /// An IP version of 0 is stored as 1; any other value is copied into SecurityMode as is.
        /// </summary>
        internal override void UpdateIpVersionEffective() {
            SecurityMode = GetIpVersion();
            if (SecurityMode == 0) {
                SecurityMode = 1;
            }
        }

        public async Task FeedAsync(byte[] data, int offset, int count) {
            await ProcessSegmentAsync(data, offset, count).ConfigureAwait(false);
        }

        public async Task ProcessAsync(byte[] data) {
            await ProcessSegmentAsync(data, 0, data.Length).ConfigureAwait(false);
        }

        /// <summary>
        /// Bytes go to WriteBufferAsync as given; no IAC doubling is done on this path.
        /// </summary>
        public async Task ProcessSegmentAsync(byte[] data, int offset, int count) {
            await WriteBufferAsync(data, offset, count).ConfigureAwait(false);
        }

        /// <summary>
        /// Converts text with StringUtil._1wG and sends the resulting bytes through ProcessAsync.
        /// </summary>
        public async Task SendStringAsync2(string text) {
            await ProcessAsync(StringUtil._1wG(text)).ConfigureAwait(false);
        }

        /// <summary>
        /// Builds a three-byte packet; for example, SendDoAsync(24) writes 255, 253, 24.
        /// </summary>
        public async Task SendOptionAsync(byte command, byte option) {
            byte[] packet = new byte[] { Iac, command, option };
            await WriteAsync2(packet).ConfigureAwait(false);
        }

        public void SetAccepting(bool value) {
            accepting = value;
        }

        public bool IsAccepting() {
            return accepting;
        }

        public async Task FeedAllAsync(byte[] data) {
            await FeedAsync(data, 0, data.Length).ConfigureAwait(false);
        }

        /// <summary>
        /// The int is cast to byte, so only its low eight bits are sent; 257 becomes 1. The option
        /// senders below cast the same way.
        /// </summary>
        public async Task SendIacCommandAsync(int command) {
            byte[] packet = new byte[] { Iac, (byte)command };
            await WriteAsync2(packet).ConfigureAwait(false);
        }

        public async Task SendCommandAsync(int code) {
            await SendIacCommandAsync(code).ConfigureAwait(false);
        }

        public async Task SendDoAsync(int option) {
            await SendOptionAsync(Do, (byte)option).ConfigureAwait(false);
        }

        /// <summary>
        /// Writes the same bytes as SendDoAsync, and each Request variant below likewise matches
        /// its plain counterpart.
        /// </summary>
        public async Task SendDoRequestAsync(int option) {
            await SendOptionAsync(Do, (byte)option).ConfigureAwait(false);
        }

        public async Task SendDontAsync(int option) {
            await SendOptionAsync(Dont, (byte)option).ConfigureAwait(false);
        }

        public async Task SendDontRequestAsync(int option) {
            await SendOptionAsync(Dont, (byte)option).ConfigureAwait(false);
        }

        public async Task SendWillAsync(int option) {
            await SendOptionAsync(Will, (byte)option).ConfigureAwait(false);
        }

        public async Task SendWillRequestAsync(int option) {
            await SendOptionAsync(Will, (byte)option).ConfigureAwait(false);
        }

        public async Task SendWontAsync(int option) {
            await SendOptionAsync(Wont, (byte)option).ConfigureAwait(false);
        }

        public async Task SendWontRequestAsync(int option) {
            await SendOptionAsync(Wont, (byte)option).ConfigureAwait(false);
        }

        public async Task SendBytesAsync4(byte[] data) {
            await SendSegmentAsync(data, 0, data.Length).ConfigureAwait(false);
        }

        public async Task SendSegmentAsync(byte[] data, int offset, int count) {
            await SendSubNegotiationSegmentAsync(data, offset, count).ConfigureAwait(false);
        }

        public async Task SendSubNegotiationAsync(byte[] data) {
            await SendSubNegotiationSegmentAsync(data, 0, data.Length).ConfigureAwait(false);
        }

        /// <summary>
        /// Frames the payload as IAC SB, payload, IAC SE. The third AppendRange argument is an end
        /// position, so count + offset marks where copying stops. IAC bytes inside the payload are
        /// copied without escaping.
        /// </summary>
        public async Task SendSubNegotiationSegmentAsync(byte[] data, int offset, int count) {
            ByteBuffer packet = new ByteBuffer();
            packet.AppendInt32(Iac);
            packet.AppendInt32(Sb);
            packet.AppendRange(data, offset, count + offset);
            packet.AppendInt32(Iac);
            packet.AppendInt32(Se);
            await WriteAsync2(packet.ToArray()).ConfigureAwait(false);
        }

        /// <summary>
        /// An empty buffer raises no event, and the buffer is cleared only after OnDataInAsync
        /// completes.
        /// </summary>
        private async Task FlushPendingAsync() {
            if (buffer.GetLength() > 0) {
                await OnDataInAsync(buffer.ToArray()).ConfigureAwait(false);
                buffer.ResetBuffer();
            }
        }

        /// <summary>
        /// Consumes received bytes one at a time. For the bytes 'A', IAC, DO, 1, 'B': 'A' is
        /// buffered and IAC moves to StateIac. DO then flushes 'A' through OnDataInAsync and moves
        /// to StateDo. Next, 1 raises OnDoAsync(1), and 'B' is buffered and flushed when the chunk
        /// ends.
        /// </summary>
        public override async Task SendPayloadAsync(byte[] data, bool isFinal) {
            for (int i = 0; i < data.Length; i++) {
                // Once accepting is set, bytes from position i to the end go out unparsed in one
                // OnDataInAsync call, and the rest of the loop is skipped.
                if (accepting) {
                    buffer.AppendRange(data, i, data.Length);
                    await FlushPendingAsync().ConfigureAwait(false);
                    return;
                }
                byte current = data[i];
                switch (parseState) {
                case StateData:
                    if (current == Iac) {
                        parseState = StateIac;
                    } else {
                        buffer.AppendByte(current);
                    }
                    break;
                case StateIac:
                    // A doubled IAC is a literal 255 data byte and does not flush the buffer.
                    if (current == Iac) {
                        buffer.AppendByte(Iac);
                        parseState = StateData;
                        break;
                    }
                    // Pending data is flushed before any command is handled. Data received before
                    // a command is therefore delivered ahead of it, and a sub-option body starts
                    // in an empty buffer.
                    await FlushPendingAsync().ConfigureAwait(false);
                    if (current == Do) {
                        parseState = StateDo;
                    } else if (current == Dont) {
                        parseState = StateDont;
                    } else if (current == Will) {
                        parseState = StateWill;
                    } else if (current == Wont) {
                        parseState = StateWont;
                    } else if (current == Sb) {
                        parseState = StateSubOption;
                    } else {
                        // Any other byte after IAC is treated as a single-byte command with no
                        // option byte.
                        await HandleCommandAsync(current).ConfigureAwait(false);
                        parseState = StateData;
                    }
                    break;
                // These four states consume exactly one option byte and then return to plain data.
                case StateDo:
                    await OnDoAsync(current).ConfigureAwait(false);
                    parseState = StateData;
                    break;
                case StateDont:
                    await OnDontAsync(current).ConfigureAwait(false);
                    parseState = StateData;
                    break;
                case StateWill:
                    await OnWillAsync(current).ConfigureAwait(false);
                    parseState = StateData;
                    break;
                case StateWont:
                    await OnWontAsync(current).ConfigureAwait(false);
                    parseState = StateData;
                    break;
                case StateSubOption:
                    if (current == Iac) {
                        parseState = StateSubOptionIac;
                    } else {
                        buffer.AppendByte(current);
                    }
                    break;
                case StateSubOptionIac:
                    // IAC IAC inside a sub-option block is a literal 255 in the body.
                    if (current == Iac) {
                        buffer.AppendByte(Iac);
                        parseState = StateSubOption;
                        break;
                    }
                    // On a malformed terminator the rest of the chunk is dropped, and parseState
                    // stays StateSubOptionIac with the body still buffered.
                    if (current != Se) {
                        await _waf(new MailException(InvalidResponseCode, "Invalid server response.")).ConfigureAwait(false);
                        return;
                    }
                    // An empty block such as IAC SB IAC SE raises no OnSubOptionAsync.
                    if (buffer.GetLength() > 0) {
                        await OnSubOptionAsync(buffer.ToArray()).ConfigureAwait(false);
                        buffer.ResetBuffer();
                    }
                    parseState = StateData;
                    break;
                }
            }
            // Data still buffered when the chunk ends is delivered through OnDataInAsync; an
            // unfinished sub-option block stays buffered for the next chunk.
            if (parseState != StateSubOption && parseState != StateSubOptionIac) {
                await FlushPendingAsync().ConfigureAwait(false);
            }
        }

        /// <summary>
        /// The parser calls this for any byte after IAC other than IAC, DO, DONT, WILL, WONT and
        /// SB.
        /// </summary>
        public virtual async Task HandleCommandAsync(int code) {
            if (events != null) {
                await events.FireCommand(code, _NRH()).ConfigureAwait(false);
            }
        }

        /// <summary>
        /// Forwards to FireConnected.
        /// </summary>
        public override async Task SendReplyAsync(int code, string text) {
            if (events != null) {
                await events.FireConnected(code, text, _NRH()).ConfigureAwait(false);
            }
        }

        /// <summary>
        /// Only address, port, status and cancel reach FireConnectionStatus; detail is not passed
        /// on.
        /// </summary>
        public override async Task ConnectThroughProxyAsync(string address, int port, string status, string detail, CancellationToken cancel) {
            if (events != null) {
                await events.FireConnectionStatus(address, port, status, cancel).ConfigureAwait(false);
            }
        }

        /// <summary>
        /// Forwards to FireDisconnected.
        /// </summary>
        public override async Task SendAuthenticationAsync(int code, string text) {
            if (events != null) {
                await events.FireDisconnected(code, text, _NRH()).ConfigureAwait(false);
            }
        }

        public virtual async Task OnDataInAsync(byte[] data) {
            if (events != null) {
                await events.FireDataIn(data, _NRH()).ConfigureAwait(false);
            }
        }

        public virtual async Task OnDoAsync(int option) {
            if (events != null) {
                await events.FireDo(option, _NRH()).ConfigureAwait(false);
            }
        }

        public virtual async Task OnDontAsync(int option) {
            if (events != null) {
                await events.FireDont(option, _NRH()).ConfigureAwait(false);
            }
        }

        /// <summary>
        /// Forwards to FireError with the caller's cancellation token.
        /// </summary>
        public override async Task OpenTunnelAsync(int code, string text, CancellationToken cancel) {
            if (events != null) {
                await events.FireError(code, text, cancel).ConfigureAwait(false);
            }
        }

        /// <summary>
        /// Synchronous counterpart of OpenTunnelAsync: it blocks with WaitSync until FireError
        /// finishes and passes _NRH() instead of a caller token.
        /// </summary>
        public override void OnProxyError(int code, string text) {
            if (events != null) {
                Common.SyncExtensions.WaitSync(events.FireError(code, text, _NRH()));
            }
        }

        /// <summary>
        /// FireReadyToSend is raised only after the base greeting step completes, and the base step
        /// runs whether or not events is set.
        /// </summary>
        public override async Task ReadGreetingAsync() {
            await base.ReadGreetingAsync().ConfigureAwait(false);
            if (events != null) {
                await events.FireReadyToSend(_NRH()).ConfigureAwait(false);
            }
        }

        public virtual async Task OnSubOptionAsync(byte[] data) {
            if (events != null) {
                await events.FireSubOption(data, _NRH()).ConfigureAwait(false);
            }
        }

        public virtual async Task OnWillAsync(int option) {
            if (events != null) {
                await events.FireWill(option, _NRH()).ConfigureAwait(false);
            }
        }

        public virtual async Task OnWontAsync(int option) {
            if (events != null) {
                await events.FireWont(option, _NRH()).ConfigureAwait(false);
            }
        }
    }
}
