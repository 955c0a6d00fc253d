/*
 * Holds the SmppSession logic for three jobs: querying a sent message's status, reading and
 * writing settings by name, and logging in. QueryMessageAsync picks its wire format from Protocol:
 * 0 sends a PacketBuffer, 1 sends a CimdFrame. Both paths hand the parsed fields to
 * ReadMessageAsync. ConfigAsync is a string-keyed dispatcher: a flag request reads a value back as
 * text, any other request stores it, and unmatched keys go to SendRequestAsync. ConnectAsync binds
 * with the userId and password fields, which LoginAsync fills, so LoginAsync must run before
 * ConnectAsync.
 */
namespace TlsHandshake {
	internal partial class SmppSession : ProxyTunnel {
		/// <summary>
		/// Builds a status query for messageId in the active protocol and parses the reply into
		/// prefix, errorCode and length. It then calls ReadMessageAsync with those values.
		/// </summary>
		private async global::System.Threading.Tasks.Task QueryMessageAsync(string messageId) {
			int tag;
			EnsureProtocol(-1);
			// These defaults are what ReadMessageAsync receives when Protocol is neither 0 nor 1.
			// In that case messageId is passed on unchanged.
			string prefix = "";
			int errorCode = 0;
			int length = 0;
			if (Protocol == 0) {
				responseTlvs = new PacketBuffer();
				// Field order is message id, source TON, source NPI, then server host. The reply
				// must be read back in a matching order.
				responseTlvs._04A(messageId);
				responseTlvs._1Ed((sourceTon));
				responseTlvs._1Ed((sourceNpi));
				responseTlvs._04A(GetServerHost());
				PacketBuffer _as = await ReceivePduAsync(3, responseTlvs).ConfigureAwait(false);
				// The reply's first string replaces messageId, so ReadMessageAsync sees the id the
				// server returned rather than the caller's.
				messageId = _as._kCH();
				prefix = _as._kCH();
				errorCode = _as._XmD();
				length = _as._XmD();
			} else if (Protocol == 1) {
				// IndexOf <= 0 rejects a null id, an id with no colon (-1), and an id that starts
				// with a colon (0). This ensures there is a non-empty address before the
				// separator.
				if (messageId == null || messageId.IndexOf((":"), global::System.StringComparison.Ordinal) <= 0) {
					throw new MailException((ErrorReceiveFailed), ("Invalid CIMD2 message id. Format is <Destination address>:<Service centre time stamp>."));
				}
				CimdFrame request = new CimdFrame((4), NextReference());
				// For "12345:678" the separator is 5. Parameter 21 gets the text before index 5,
				// and the second parameter is built from index 6 onward.
				int separator = messageId.IndexOf((":"), global::System.StringComparison.Ordinal);
				request._Y6d(21, StringUtil._Cad(messageId, 0, separator));
				request._Y6d((ResetCommand), StringUtil._05G(messageId, separator + 1));
				// ValidateResponse runs before the tag loop, so a rejected reply never reaches the
				// field parsing below.
				CimdFrame _id = await ValidatePartAsync(request, false).ConfigureAwait(false);
				ValidateResponse(_id, (true));
				// Reads tagged fields until the frame reports none left. An unlisted tag goes to
				// _glA instead of being stored, so the loop still advances past it. A tag that
				// appears twice leaves its last value.
				while (_id._dMe()) {
					tag = _id._cQC();
					if (tag == (TlvTagSixtyOne)) {
						errorCode = _id._sdJ();
					} else if (tag == (TlvTagSixtyTwo)) {
						length = _id._sdJ();
					} else if (tag == (TlvTagSixtyThree)) {
						prefix = _id._vhj();
					}
					else {
						_id._glA();
					}
				}
			}

			await ReadMessageAsync(messageId, errorCode, length, prefix).ConfigureAwait(false);
		}

		/// <summary>
		/// A flag request returns the current value as text. Otherwise the value is stored and the
		/// method returns "" at the end. Keys are tested in order, and the first matching branch
		/// wins.
		/// </summary>
		private async global::System.Threading.Tasks.Task<string> ConfigAsync(ConfigEntry request) {
			if (request.KeyEquals("AddressRange")) {
				if (request.IsFlag()) {
					// The getter and setter used here may apply their own checks; this method only
					// converts to and from text.
					return GetSourceAddressValue();
				}
				else {
					SetSourceAddressValue(request.GetValue());
				}
			}
			else if (request.KeyEquals("SourceTON")) {
				if (request.IsFlag()) {
					// Numeric settings are written with GetInt and read back with the number's
					// default ToString. For example, 5 round-trips as "5".
					return GetSourceTon().ToString() ?? "";
				}
				else {
					SetSourceTon(request.GetInt());
				}
			}
			else if (request.KeyEquals("SourceNPI")) {
				if (request.IsFlag()) {
					return GetSourceNpi().ToString() ?? "";
				}
				else {
					SetSourceNpi(request.GetInt());
				}
			}
			else if (request.KeyEquals("DestinationTON")) {
				if (request.IsFlag()) {
					return GetDestTon().ToString() ?? "";
				}
				else {
					SetDestTon(request.GetInt());
				}
			}
			else if (request.KeyEquals("DestinationNPI")) {
				if (request.IsFlag()) {
					return GetDestNpi().ToString() ?? "";
				}
				else {
					SetDestNpi(request.GetInt());
				}
			}
			else if (request.KeyEquals("ANSISpecificFeatures")) {
				if (request.IsFlag()) {
					return GetAnsiFeatures().ToString() ?? "";
				}
				else {
					SetAnsiFeatures(request.GetInt());
				}
			}
			else if (request.KeyEquals("GSMSpecificFeatures")) {
				if (request.IsFlag()) {
					return GetGsmFeatures().ToString() ?? "";
				}
				else {
					SetGsmFeatures(request.GetInt());
				}
			}
			else if (request.KeyEquals("MessageInError")) {
				if (request.IsFlag()) {
					return timeoutMs.ToString() ?? "";
				}
				else {
					timeoutMs = request.GetInt();
				}
			}
			else if (request.KeyEquals("MessageMode")) {
				if (request.IsFlag()) {
					return GetMessageMode().ToString() ?? "";
				}
				else {
					SetMessageMode(request.GetInt());
				}
			}
			else if (request.KeyEquals("MessageType")) {
				if (request.IsFlag()) {
					return GetMessageType().ToString() ?? "";
				}
				else {
					SetMessageType(request.GetInt());
				}
			}
			else if (request.KeyEquals("ProtocolId")) {
				if (request.IsFlag()) {
					return GetProtocolId().ToString() ?? "";
				}
				else {
					SetProtocolId(request.GetInt());
				}
			}
			else if (request.KeyEquals("DataCoding")) {
				if (request.IsFlag()) {
					return GetEsmClass().ToString() ?? "";
				}
				else {
					SetEsmClass(request.GetInt());
				}
			}
			else if (request.KeyEquals("HexString")) {
				if (request.IsFlag()) {
					// Reading HexString always yields "". Setting it does not store anything; it
					// sends the converted value at once through ExecuteSendAsync and returns that
					// call's result.
					return "";
				}
				else {
					return await ExecuteSendAsync(StringUtil._mrE(8, StringUtil._1wG(request.GetValue())), "", true, true).ConfigureAwait(false);
				}
			}
			else if (request.KeyEquals("MCReceipt")) {
				if (request.IsFlag()) {
					return GetMcReceipt().ToString() ?? "";
				}
				else {
					SetMcReceipt(request.GetInt());
				}
			}
			else if (request.KeyEquals("SMEAcknowledgement")) {
				if (request.IsFlag()) {
					return GetSmeAckReceipt().ToString() ?? "";
				}
				else {
					SetSmeAckReceipt(request.GetInt());
				}
			}
			else if (request.KeyEquals("IntermediateNotification")) {
				if (request.IsFlag()) {
					return GetIntermediateNotification().ToString() ?? "";
				}
				else {
					SetIntermediateNotification(request.GetBool());
				}
			}
			else if (request.KeyEquals("BindAsTransmitter")) {
				if (request.IsFlag()) {
					return IsTransmitterBind().ToString() ?? "";
				}
				else {
					SetTransmitterBind(request.GetBool());
				}
			}
			else if (request.KeyEquals("BindAsReceiver")) {
				if (request.IsFlag()) {
					return IsReceiverBind().ToString() ?? "";
				}
				else {
					SetReceiverBind(request.GetBool());
				}
			}
			else if (request.KeyEquals("SynchronousSendMessage") || request.KeyEquals("SynchronousSendCommand")) {
				if (request.IsFlag()) {
					return isAutoReconnect.ToString() ?? "";
				}
				else {
					isAutoReconnect = request.GetBool();
				}
			}
			else if (request.KeyEquals("MessageInServiceType") && request.IsFlag()) {
				return serviceTypeValue;
			}
			else if (request.KeyEquals("MessageInSourceAddressTON") && request.IsFlag()) {
				return dataCodingScheme.ToString() ?? "";
			}
			else if (request.KeyEquals("MessageInSourceAddressNPI") && request.IsFlag()) {
				return smDefaultMsgIdByte.ToString() ?? "";
			}
			else if (request.KeyEquals("MessageInSourceAddress") && request.IsFlag()) {
				return destinationAddress;
			}
			else if (request.KeyEquals("MessageInDestinationAddressTON") && request.IsFlag()) {
				return priorityByte.ToString() ?? "";
			}
			else if (request.KeyEquals("MessageInDestinationAddressNPI") && request.IsFlag()) {
				return replaceByte.ToString() ?? "";
			}
			else if (request.KeyEquals("MessageInDestinationAddress") && request.IsFlag()) {
				return destinationAddressAlt;
			}
			else if (request.KeyEquals("MessageInESMClass") && request.IsFlag()) {
				return sourceNpiByte.ToString() ?? "";
			}
			else if (request.KeyEquals("MessageInProtID") && request.IsFlag()) {
				return destNpiByte.ToString() ?? "";
			}
			else if (request.KeyEquals("MessageInPriority") && request.IsFlag()) {
				return registeredByte.ToString() ?? "";
			}
			else if (request.KeyEquals("messageInScheduledDelivery") && request.IsFlag()) {
				return messageIdText;
			}
			else if (request.KeyEquals("MessageInValidityPeriod") && request.IsFlag()) {
				return sourceNameText;
			}
			else if (request.KeyEquals("MessageInRegisteredDelivery") && request.IsFlag()) {
				return smeAckByte.ToString() ?? "";
			}
			else if (request.KeyEquals("MessageInReplaceIfPresent") && request.IsFlag()) {
				return isCompressed.ToString() ?? "";
			}
			else if (request.KeyEquals("MessageInDataCoding") && request.IsFlag()) {
				return udhiByte.ToString() ?? "";
			}
			else if (request.KeyEquals("MessageInSMDefaultMsgId") && request.IsFlag()) {
				return segmentByte.ToString() ?? "";
			}
			else if (request.KeyEquals("MessageInMessage") && request.IsFlag()) {
				return destNameText;
			}
			else if (request.KeyEquals("MessageInTimestamp") && request.IsFlag()) {
				return userDataText;
			}
			else if (request.KeyEquals("MessageInReceiptedMessageId") && request.IsFlag()) {
				return shortMessageText;
			}
			else if (request.KeyEquals("CustomTLV")) {
				if (request.IsFlag()) {
					return scheduleTimeText;
				}
				else {
					scheduleTimeText = request.GetValue();
				}
			}
			else if (request.KeyEquals("SplitLargeMessages")) {
				if (request.IsFlag()) {
					return isAsync.ToString() ?? "";
				}
				else {
					isAsync = request.GetBool();
				}
			}
			else if (request.KeyEquals("DoSplitLargeMessages") && !request.IsFlag()) {
				return BuildPartsString(request.GetValue());
			}
			else if (request.KeyEquals("SplitMessageMethod")) {
				if (request.IsFlag()) {
					return ConcatMode.ToString() ?? "";
				}
				else {
					ConcatMode = request.GetInt();
				}
			}
			else if (request.KeyEquals("ParseIncomingMessagePDU")) {
				// A read of this key returns "" with no effect. A write converts the value and
				// passes it to ReadFrameCountAsync, then returns "".
				if (!request.IsFlag()) {
					await ReadFrameCountAsync(StringUtil._mrE(8, StringUtil._1wG(request.GetValue()))).ConfigureAwait(false);
				}
			}
			else if (request.KeyEquals("SendSubmitPDU")) {
				if (request.IsFlag()) {
					return isSecure.ToString() ?? "";
				}
				else {
					isSecure = request.GetBool();
				}
			}
			else if (request.KeyEquals("SubAddr")) {
				if (request.IsFlag()) {
					return retryCount.ToString() ?? "";
				}
				else {
					retryCount = request.GetInt();
				}
			}
			else if (request.KeyEquals("WaitForBanner")) {
				if (request.IsFlag()) {
					return passwordAlt;
				}
				else {
					passwordAlt = request.GetValue();
				}
			}
			else if (request.KeyEquals("StatusReportRequest")) {
				if (request.IsFlag()) {
					return windowSize.ToString() ?? "";
				}
				else {
					windowSize = request.GetInt();
				}
			}
			else if (request.KeyEquals("MaxSMSLength")) {
				if (request.IsFlag()) {
					return MaxPartLengthPdu.ToString() ?? "";
				}
				else {
					MaxPartLengthPdu = request.GetInt();
				}
			}
			else if (request.KeyEquals("MaxCIMDSMSLength")) {
				if (request.IsFlag()) {
					return MaxPartLengthText.ToString() ?? "";
				}
				else {
					MaxPartLengthText = request.GetInt();
				}
			}
			else if (request.KeyEquals("DetectCIMDUDH")) {
				if (request.IsFlag()) {
					return useSsl.ToString() ?? "";
				}
				else {
					useSsl = request.GetBool();
				}
			}
			else if (request.KeyEquals("UseGSM7bitEncoding")) {
				if (request.IsFlag()) {
					return UseSegmentedEncoding.ToString() ?? "";
				}
				else {
					UseSegmentedEncoding = request.GetBool();
				}
			}
			else if (request.KeyEquals("UseGSM7bitEncodingCompression")) {
				if (request.IsFlag()) {
					return UseGsm7Packing.ToString() ?? "";
				}
				else {
					UseGsm7Packing = request.GetBool();
				}
			}
			else if (request.KeyEquals("binaryDataCoding")) {
				if (request.IsFlag()) {
					return IsReady.ToString() ?? "";
				}
				else {
					IsReady = request.GetBool();
				}
			}
			else if (request.KeyEquals("DefaultEncoding")) {
				if (request.IsFlag()) {
					return lastResponse ?? "";
				}
				else {
					// This branch uses GetRawValue, not GetValue, to store the text. A read
					// returns "" while nothing has been stored.
					lastResponse = request.GetRawValue();
				}
			}
			else if (request.KeyEquals("PDUFormat")) {
				if (request.IsFlag()) {
					// The read takes pduFormatValue directly, while a write goes through
					// SetPduFormat. A read therefore shows whatever SetPduFormat left in that
					// field.
					return pduFormatValue.ToString() ?? "";
				}
				else {
					SetPduFormat(request.GetInt());
				}
			}
			else if (request.KeyEquals("ReplaceIfPresent")) {
				if (request.IsFlag()) {
					return isLogging.ToString() ?? "";
				}
				else {
					isLogging = request.GetBool();
				}
			}
			else {
				// Any key not matched above, including blocked read-only or write-only forms, is
				// handed to SendRequestAsync, and its reply is returned.
				return await SendRequestAsync(request).ConfigureAwait(false);
			}

			return "";
		}

		/// <summary>
		/// Uses the credentials held in userId and password. LoginAsync needs to have stored them
		/// first, or BindAsync gets whatever those fields currently hold.
		/// </summary>
		private async global::System.Threading.Tasks.Task ConnectAsync() {
			await BindAsync(userId, password).ConfigureAwait(false);
		}

		/// <summary>
		/// The credentials are stored on every call, even when the session is already connected. In
		/// that case nothing else happens and no reply is sent.
		/// </summary>
		private async global::System.Threading.Tasks.Task LoginAsync(string username, string password) {
			EnsureProtocol(-1);
			userId = username;
			this.password = password;
			if (!(isConnected)) {
				if (!(IsConnected3())) {
					// If the lower-level check reports no connection, the reference counter is
					// reset to 1 before CloseAsync(true) runs.
					ReferenceCounter = 1;
					await CloseAsync(true).ConfigureAwait(false);
				}

				// Each protocol has its own follow-up step. Any other Protocol value skips
				// straight to marking the session connected.
				if (Protocol == 0) {
					await UnbindAsync().ConfigureAwait(false);
				}
				else if (Protocol == 1) {
					await CheckStatusAsync().ConfigureAwait(false);
				}

				// isConnected is set before the reply goes out, so a repeated call will not redo
				// the sequence even if SendReplyAsync fails.
				isConnected = true;
				await SendReplyAsync(0, "OK.").ConfigureAwait(false);
			}
		}
	}
}
