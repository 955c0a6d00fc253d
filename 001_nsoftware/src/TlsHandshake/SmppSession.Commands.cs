/*
 * Builds, sends and checks the session's protocol commands along two paths chosen by Protocol. For
 * protocol 0, methods fill a fresh PacketBuffer with body fields in a fixed order and pass it with
 * a numeric command id to ReceivePduAsync. For protocol 1, they build a CimdFrame numbered by
 * NextReference() with tagged fields, run it through ValidatePartAsync or ReceivePartAsync, and
 * check the reply with ValidateResponse. Public methods call EnsureProtocol first: 0 or 1 for a
 * single path, and -1 in the methods that branch on both. Two lookup helpers turn numeric status
 * and command ids into readable text.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Threading.Tasks;

namespace TlsHandshake {
    internal partial class SmppSession : ProxyTunnel {
            /// <summary>
            /// Maps a numeric status code to fixed text. Only the listed values have text; gaps
            /// such as 9, 16, 18 or 53 and any negative code fall to the default string rather than
            /// failing.
            /// </summary>
            private string GetErrorDescription(int errorCode) {
                switch (errorCode) {
                    case 0: return "no error";
                    case 1: return "message length is invalid";
                    case 2: return "command length is invalid";
                    case 3: return "command id is invalid";
                    case 4: return "invalid bind status";
                    case 5: return "already bound";
                    case 6: return "invalid priority value";
                    case 7: return "invalid registered delivery value";
                    case 8: return "MC error (system unavailable)";
                    case 10: return "invalid source address";
                    case 11: return "invalid destination address";
                    case 12: return "invalid message id";
                    case 13: return "bind operation failed";
                    case 14: return "invalid password";
                    case 15: return "invalid user id";
                    case 17: return "cancel operation failed";
                    case 19: return "replace operation failed";
                    case 20: return "message queue full";
                    case 21: return "invalid service type";
                    case 51: return "invalid number of recipients";
                    case 52: return "invalid distribution list name";
                    case 64: return "invalid recipient type";
                    case 66: return "submit with replace option invalid";
                    case 67: return "invalid esm class";
                    case 68: return "cannot submit to distribution list";
                    case 69: return "submit operation failed";
                    case 72: return "invalid source TON (Type Of Number)";
                    case 73: return "invalid source NPI (Numbering Plan Indicator)";
                    case 80: return "invalid destination TON (Type Of Number)";
                    case 81: return "invalid destination NPI (Numbering Plan Indicator)";
                    case 83: return "invalid system type";
                    case 84: return "invalid replace if present value";
                    case 85: return "invalid number of messages";
                    case 88: return "message throttled (exceeded message limit)";
                    case 97: return "invalid scheduled delivery value";
                    case 98: return "invalid expiration date";
                    case 99: return "invalid message id";
                    case 100: return "receiver temporary application error (retry message)";
                    case 101: return "receiver permanent application error (do not retry message)";
                    case 102: return "receiver reject error (message rejected)";
                    case 103: return "query operation failed";
                    case 192: return "error in TLV options";
                    case 193: return "TLV not allowed for this PDU";
                    case 194: return "invalid TLV length";
                    case 195: return "missing an expected TLV";
                    case 196: return "invalid TLV value";
                    case 254: return "delivery failure";
                    case 255: return "unknown error";
                    case 256: return "unauthorized use of service type";
                    case 257: return "operation prohibited due to use";
                    case 258: return "service type unavailable";
                    case 259: return "service type denied due to use";
                    case 260: return "invalid data coding scheme";
                    case 261: return "invalid source address sub unit";
                    case 262: return "invalid destination address sub unit";
                    case 263: return "invalid broadcast frequency interval";
                    case 264: return "invalid broadcast alias name";
                    case 265: return "invalid broadcast area format";
                    case 266: return "invalid number of broadcast areas";
                    case 267: return "invalid broadcast content type";
                    case 268: return "invalid broadcast message class";
                    case 269: return "broadcast operation failed";
                    case 270: return "query broadcast operation failed";
                    case 271: return "cancel broadcast operation failed";
                    default: return "no error description available";
                }
            }
        private string GetCommandName(int commandId) {
                string name = "";
                // The id counts as a response only when every bit of ErrorMinInt is set in it.
                bool isResponse = (commandId & ErrorMinInt) == ErrorMinInt;
                if (isResponse) {
                    // Masking with int.MaxValue clears only the top bit, so the low bits select
                    // the base name. For example, a response id whose low bits are 4 yields the
                    // CommandNameSubmitSm text followed by " Response".
                    commandId = commandId & int.MaxValue;
                }
                switch (commandId) {
                    case 0: name = CommandNameNoOperation; break;
                    case 1: name = BindAsReceiverName; break;
                    case 2: name = BindAsTransmitterName; break;
                    case 3: name = CommandNameQuerySm; break;
                    case 4: name = CommandNameSubmitSm; break;
                    case 5: name = CommandNameDeliverSm; break;
                    case 6: name = CommandNameUnbind; break;
                    case 7: name = CommandNameReplaceSm; break;
                    case 8: name = CancelSmName; break;
                    case 9: name = BindAsTransceiverName; break;
                    case 21: name = CommandNameEnquireLink; break;
                    case 33: name = CommandNameSubmitMulti; break;
                    case 259: name = CommandNameDataSm; break;
                    // Unknown ids still get the " Response" suffix below when the response bit was
                    // set.
                    default: name = "Unrecognized command"; break;
                }
                if (isResponse)
                    name += " Response";
                return name;
            }
		/// <summary>
		/// DebuggerHidden keeps the debugger from stepping into this thin pass-through to
		/// base.ProcessOptionAsync.
		/// </summary>
		[System.Diagnostics.DebuggerHiddenAttribute]
        private System.Threading.Tasks.Task<string> SendRequestAsync(ConfigEntry entry) { return base.ProcessOptionAsync(entry); }
		/// <summary>
		/// Forwards its flag unchanged to base.ConnectAsync and returns that task.
		/// </summary>
		[System.Diagnostics.DebuggerHiddenAttribute]
        private System.Threading.Tasks.Task CloseAsync(bool value) { return base.ConnectAsync(value); }

            public async Task BindAsync() {
                // Only valid on path 0. The body fields below are appended in the bind order: user
                // id, password, system type, a version byte from ExtraCharCodes indexed by
                // smppVersion, source TON, source NPI, then source address.
                EnsureProtocol(0);
                // A new buffer each call, so nothing from an earlier command leaks into this body.
                responseTlvs = new PacketBuffer();
                responseTlvs._04A(userId);
                responseTlvs._04A(password);
                responseTlvs._04A(systemType);
                responseTlvs._UMc(ExtraCharCodes[smppVersion]);
                responseTlvs._1Ed(sourceTon);
                responseTlvs._1Ed(sourceNpi);
                responseTlvs._04A(sourceAddressValue);
                // bindMode picks the command id, using the names in GetCommandName: 0 sends 9
                // (transceiver), 1 sends 2 (transmitter), 2 sends 1 (receiver). Any other value
                // sends nothing and completes quietly.
                switch (bindMode) {
                    case 0:
                        await ReceivePduAsync(9, responseTlvs).ConfigureAwait(false);
                        break;
                    case 1:
                        await ReceivePduAsync(2, responseTlvs).ConfigureAwait(false);
                        break;
                    case 2:
                        await ReceivePduAsync(1, responseTlvs).ConfigureAwait(false);
                        break;
                }
            }

        public async Task SubmitAsync(string address) {
            CimdFrame frame = new CimdFrame(6, NextReference());
            // Field TlvTagFiftyNine records which address form follows: 1 for none, 2 for a split
            // address, 0 for a plain one.
            if (address == null || address.Length <= 0) {
                frame._hng(TlvTagFiftyNine, 1);
            } else if (address.IndexOf(":", StringComparison.Ordinal) > 0) {
                frame._hng(TlvTagFiftyNine, 2);
                int index = address.IndexOf(":", StringComparison.Ordinal);
                // The text before the first colon goes under field 21, and the rest after it under
                // ResetCommand, as split by _Cad and _05G.
                frame._Y6d(21, StringUtil._Cad(address, 0, index));
                frame._Y6d(ResetCommand, StringUtil._05G(address, index + 1));
            } else {
                frame._hng(TlvTagFiftyNine, 0);
                frame._Y6d(21, address);
            }
            // The frame is replaced by the one ValidatePartAsync returns, and that returned frame
            // is what gets checked.
            frame = await ValidatePartAsync(frame, false).ConfigureAwait(false);
            ValidateResponse(frame, true);
        }
            public async Task ReceiveResponseAsync() {
                EnsureProtocol(1);
                CimdFrame frame = await ReceivePartAsync(TlvTagForty, false).ConfigureAwait(false);
                ValidateResponse(frame, true);
            }
        public async Task SendMessageAsync() {
            EnsureProtocol(1);
            // With a non-empty passwordAlt, the loop keeps awaiting StartAsync until _6oD on
            // smppDataRequest returns a non-negative result for the encoded value. It has no upper
            // bound on retries.
            if (passwordAlt != null && passwordAlt.Length > 0) {
                RecordActivity();
                while (smppDataRequest._6oD(StringUtil.EncodeLabel(passwordAlt)) < 0)
                    await StartAsync().ConfigureAwait(false);
            }
            // Cleared before the request, so parts collected by an earlier exchange are not mixed
            // with this one.
            receivedParts.Clear();
            CimdFrame frame = new CimdFrame(1, NextReference());
            frame._Y6d(10, userId);
            frame._Y6d(11, password);
            // Fields 10, 11 and 12 carry user id, password and retryCount in that order.
            frame._hng(12, retryCount);
            frame = await ValidatePartAsync(frame, false).ConfigureAwait(false);
            ValidateResponse(frame, true);
        }
        public async Task ReceiveAsync() {
            EnsureProtocol(1);
            CimdFrame frame = await ReceivePartAsync(2, true).ConfigureAwait(false);
            // ReceivePartAsync may yield null here. That case is skipped without validation and
            // the call still completes normally.
            if (frame != null) {
                ValidateResponse(frame, true);
            }
        }
        public async Task AddRecipientAsync(string address, int addressType) {
            // Caps the list at 255 entries; adding a 256th throws. The method never awaits, so the
            // exception is stored in the returned Task and surfaces only when the caller awaits
            // it.
            if (pendingParts.Count < 255) {
                Recipient recipient = new Recipient(address, addressType);
                pendingParts.Add(recipient);
            } else {
                string message = "Cannot add recipient: already reached max recipient count.";
                throw new MailException(ErrorInvalidValue, message);
            }
        }
        public async Task SendBindAsync(string systemId) {
            EnsureProtocol(-1);
            // Protocol 0 sends command 8, which GetCommandName names CancelSmName. Its body is
            // service type from ServiceTypeNames[serviceType], systemId, source TON/NPI,
            // GetServerHost() as source address, destination TON/NPI, then the first recipient's
            // _J9E() value. Any protocol other than 0 or 1 sends nothing.
            if (Protocol == 0) {
                responseTlvs = new PacketBuffer();
                responseTlvs._04A(ServiceTypeNames[serviceType]);
                responseTlvs._04A(systemId);
                responseTlvs._1Ed(sourceTon);
                responseTlvs._1Ed(sourceNpi);
                responseTlvs._04A(GetServerHost());
                responseTlvs._1Ed(destTon);
                responseTlvs._1Ed(destNpi);
                responseTlvs._04A(GetRecipient(0)._J9E());
                await ReceivePduAsync(8, responseTlvs).ConfigureAwait(false);
            } else if (Protocol == 1) {
                // Protocol 1 writes systemId as a single text line instead of building a frame.
                await WriteLineAsync(systemId).ConfigureAwait(false);
            }
        }
        public async Task SendUnbindAsync() {
            EnsureProtocol(-1);
            if (Protocol == 0) {
                // Protocol 0 sends command 21, named CommandNameEnquireLink in GetCommandName,
                // with a null body. Protocol 1 runs InitSequenceAsync instead.
                await ReceivePduAsync(21, null).ConfigureAwait(false);
            } else if (Protocol == 1) {
                await InitSequenceAsync().ConfigureAwait(false);
            }
        }
        [StructLayout(LayoutKind.Auto)]
        private partial struct SendMessageState : IAsyncStateMachine {
          /// <summary>
          /// Holds one suspended async operation. State is its resume point, Builder completes the
          /// task, Owner is the session it runs on, and MessageId is its input. LayoutKind.Auto
          /// lets the runtime reorder these fields.
          /// </summary>
          public int State;
          public AsyncTaskMethodBuilder Builder;
          public SmppSession Owner;
          public string MessageId;
          /// <summary>
          /// Prefix, ErrorCode and Length keep working values alive across awaits.
          /// </summary>
          private string Prefix;
          private int ErrorCode;
          private int Length;
          /// <summary>
          /// There is one awaiter slot per awaited result type: a PacketBuffer result, a CimdFrame
          /// result, and a task with no result.
          /// </summary>
          private ConfiguredTaskAwaitable<PacketBuffer>.ConfiguredTaskAwaiter AwaitSendResult;
          private ConfiguredTaskAwaitable<CimdFrame>.ConfiguredTaskAwaiter AwaitFrameResult;
          private ConfiguredTaskAwaitable.ConfiguredTaskAwaiter AwaitCompletion;
        }
    }
}
