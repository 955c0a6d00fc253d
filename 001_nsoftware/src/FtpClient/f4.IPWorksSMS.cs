/*
 * Reads, writes and acts on named session settings, and runs the session's connect, logon, logoff
 * and message-send steps. ConfigAsync checks a ConfigLine against each setting name in turn. On a
 * query it returns the current value as text; on a set it stores the value and returns an empty
 * string. Names it does not handle go to SendRequestAsync. StartAsync stores the host and
 * credential that ConnectAsync later reads, and StopAsync undoes the logon and closes the link.
 */
using System;
using System.Threading.Tasks;

namespace FtpClient
{
	internal partial class CimdClient : SessionBase
	{
		/// <summary>
		/// The first name that matches decides the result, so the order of the checks matters. Most
		/// settings go through a getter and setter pair, but some read and write a field directly.
		/// A few names act at once instead of storing anything.
		/// </summary>
		internal async Task<string> ConfigAsync(ConfigLine config)
		{
			if (config.Matches("AddressRange"))
			{
				// AddressRange keeps the raw text from GetValue, while the numeric settings below
				// are parsed with GetInt.
				if (config.IsQuery()) return GetAddressRange();
				SetAddressRange(config.GetValue());
				return "";
			}
			if (config.Matches("SourceTON"))
			{
				if (config.IsQuery()) return GetSourceTon().ToString();
				SetSourceTon(config.GetInt());
				return "";
			}
			if (config.Matches("SourceNPI"))
			{
				if (config.IsQuery()) return GetSourceNpi().ToString();
				SetSourceNpi(config.GetInt());
				return "";
			}
			if (config.Matches("DestinationTON"))
			{
				if (config.IsQuery()) return GetDestinationTon().ToString();
				SetDestinationTon(config.GetInt());
				return "";
			}
			if (config.Matches("DestinationNPI"))
			{
				if (config.IsQuery()) return GetDestinationNpi().ToString();
				SetDestinationNpi(config.GetInt());
				return "";
			}
			if (config.Matches("ANSISpecificFeatures"))
			{
				if (config.IsQuery()) return GetAnsiSpecificFeatures().ToString();
				SetAnsiSpecificFeatures(config.GetInt());
				return "";
			}
			if (config.Matches("GSMSpecificFeatures"))
			{
				if (config.IsQuery()) return GetGsmSpecificFeatures().ToString();
				SetGsmSpecificFeatures(config.GetInt());
				return "";
			}
			if (config.Matches("MessageInError"))
			{
				// MessageInError has no accessor pair and lives only in the messageInError field.
				if (config.IsQuery()) return messageInError.ToString();
				messageInError = config.GetInt();
				return "";
			}
			if (config.Matches("MessageMode"))
			{
				if (config.IsQuery()) return GetMessageMode().ToString();
				SetMessageMode(config.GetInt());
				return "";
			}
			if (config.Matches("MessageType"))
			{
				if (config.IsQuery()) return GetMessageType().ToString();
				SetMessageType(config.GetInt());
				return "";
			}
			if (config.Matches("ProtocolId"))
			{
				if (config.IsQuery()) return GetProtocolId().ToString();
				SetProtocolId(config.GetInt());
				return "";
			}
			if (config.Matches("DataCoding"))
			{
				if (config.IsQuery()) return GetDataCoding().ToString();
				SetDataCoding(config.GetInt());
				return "";
			}
			if (config.Matches("HexString"))
			{
				// A query sends nothing. A set decodes the value's bytes with StringUtil.Decode
				// mode 8, sends them through SendRawDataAsync and returns that call's result
				// instead of an empty string.
				if (config.IsQuery()) return "";
				return await SendRawDataAsync(StringUtil.Decode(8, StringUtil.GetBytes(config.GetValue())), "", true, true);
			}
			if (config.Matches("MCReceipt"))
			{
				if (config.IsQuery()) return GetMcReceipt().ToString();
				SetMcReceipt(config.GetInt());
				return "";
			}
			if (config.Matches("SMEAcknowledgement"))
			{
				if (config.IsQuery()) return GetSmeAcknowledgement().ToString();
				SetSmeAcknowledgement(config.GetInt());
				return "";
			}
			if (config.Matches("IntermediateNotification"))
			{
				if (config.IsQuery()) return GetIntermediateNotification().ToString();
				SetIntermediateNotification(config.GetBool());
				return "";
			}
			if (config.Matches("BindAsTransmitter"))
			{
				if (config.IsQuery()) return GetBindAsTransmitter().ToString();
				SetBindAsTransmitter(config.GetBool());
				return "";
			}
			if (config.Matches("BindAsReceiver"))
			{
				if (config.IsQuery()) return GetBindAsReceiver().ToString();
				SetBindAsReceiver(config.GetBool());
				return "";
			}
			// Both names read and write the same synchronousSend flag, so setting either one
			// changes the value returned for the other.
			if (config.Matches("SynchronousSendMessage") || config.Matches("SynchronousSendCommand"))
			{
				if (config.IsQuery()) return synchronousSend.ToString();
				synchronousSend = config.GetBool();
				return "";
			}
			// The MessageIn values answer only queries. A set on any of these names matches none
			// of these lines and carries on to the later checks.
			if (config.Matches("MessageInServiceType") && config.IsQuery()) return messageInServiceType;
			if (config.Matches("MessageInSourceAddressTON") && config.IsQuery()) return messageInSourceTon.ToString();
			if (config.Matches("MessageInSourceAddressNPI") && config.IsQuery()) return messageInSourceNpi.ToString();
			if (config.Matches("MessageInSourceAddress") && config.IsQuery()) return messageInSourceAddress;
			if (config.Matches("MessageInDestinationAddressTON") && config.IsQuery()) return messageInDestinationTon.ToString();
			if (config.Matches("MessageInDestinationAddressNPI") && config.IsQuery()) return messageInDestinationNpi.ToString();
			if (config.Matches("MessageInDestinationAddress") && config.IsQuery()) return messageInDestinationAddress;
			if (config.Matches("MessageInESMClass") && config.IsQuery()) return messageInEsmClass.ToString();
			if (config.Matches("MessageInProtID") && config.IsQuery()) return messageInProtocolId.ToString();
			if (config.Matches("MessageInPriority") && config.IsQuery()) return messageInPriority.ToString();
			if (config.Matches("messageInScheduledDelivery") && config.IsQuery()) return messageInScheduledDelivery;
			if (config.Matches("MessageInValidityPeriod") && config.IsQuery()) return messageInValidityPeriod;
			if (config.Matches("MessageInRegisteredDelivery") && config.IsQuery()) return messageInRegisteredDelivery.ToString();
			if (config.Matches("MessageInReplaceIfPresent") && config.IsQuery()) return messageInReplaceIfPresent.ToString();
			if (config.Matches("MessageInDataCoding") && config.IsQuery()) return messageInDataCoding.ToString();
			if (config.Matches("MessageInSMDefaultMsgId") && config.IsQuery()) return messageInDefaultMsgId.ToString();
			if (config.Matches("MessageInMessage") && config.IsQuery()) return messageInMessage;
			if (config.Matches("MessageInTimestamp") && config.IsQuery()) return messageInTimestamp;
			if (config.Matches("MessageInReceiptedMessageId") && config.IsQuery()) return messageInReceiptedMessageId;
			if (config.Matches("CustomTLV"))
			{
				if (config.IsQuery()) return customTlv;
				customTlv = config.GetValue();
				return "";
			}
			if (config.Matches("SplitLargeMessages"))
			{
				if (config.IsQuery()) return splitLargeMessages.ToString();
				splitLargeMessages = config.GetBool();
				return "";
			}
			// This name does work only on a set, returning what SplitLargeMessage produces from
			// the value. A query skips this branch and goes on down the chain.
			if (config.Matches("DoSplitLargeMessages") && !config.IsQuery())
			{
				return SplitLargeMessage(config.GetValue());
			}
			if (config.Matches("SplitMessageMethod"))
			{
				if (config.IsQuery()) return splitMessageMethod.ToString();
				splitMessageMethod = config.GetInt();
				return "";
			}
			if (config.Matches("ParseIncomingMessagePDU"))
			{
				if (config.IsQuery()) return "";
				// The value is decoded the same way as HexString, then parsed in place. The parse
				// result is not returned, so a set always returns an empty string.
				ParseIncomingMessagePdu(StringUtil.Decode(8, StringUtil.GetBytes(config.GetValue())));
				return "";
			}
			if (config.Matches("SendSubmitPDU"))
			{
				if (config.IsQuery()) return sendSubmitPdu.ToString();
				sendSubmitPdu = config.GetBool();
				return "";
			}
			if (config.Matches("SubAddr"))
			{
				if (config.IsQuery()) return subAddress.ToString();
				subAddress = config.GetInt();
				return "";
			}
			if (config.Matches("WaitForBanner"))
			{
				if (config.IsQuery()) return waitForBanner;
				waitForBanner = config.GetValue();
				return "";
			}
			if (config.Matches("StatusReportRequest"))
			{
				if (config.IsQuery()) return statusReportRequest.ToString();
				statusReportRequest = config.GetInt();
				return "";
			}
			if (config.Matches("MaxSMSLength"))
			{
				if (config.IsQuery()) return maxSmsLength.ToString();
				maxSmsLength = config.GetInt();
				return "";
			}
			if (config.Matches("MaxCIMDSMSLength"))
			{
				if (config.IsQuery()) return maxCimdSmsLength.ToString();
				maxCimdSmsLength = config.GetInt();
				return "";
			}
			if (config.Matches("DetectCIMDUDH"))
			{
				if (config.IsQuery()) return detectCimdUdh.ToString();
				detectCimdUdh = config.GetBool();
				return "";
			}
			if (config.Matches("UseGSM7bitEncoding"))
			{
				if (config.IsQuery()) return useGsm7BitEncoding.ToString();
				useGsm7BitEncoding = config.GetBool();
				return "";
			}
			if (config.Matches("UseGSM7bitEncodingCompression"))
			{
				if (config.IsQuery()) return useGsm7BitEncodingCompression.ToString();
				useGsm7BitEncodingCompression = config.GetBool();
				return "";
			}
			if (config.Matches("binaryDataCoding"))
			{
				if (config.IsQuery()) return binaryDataCoding.ToString();
				binaryDataCoding = config.GetBool();
				return "";
			}
			if (config.Matches("DefaultEncoding"))
			{
				// defaultEncoding may be null, in which case a query returns an empty string. A
				// set stores GetRawValue rather than GetValue.
				if (config.IsQuery()) return defaultEncoding ?? "";
				defaultEncoding = config.GetRawValue();
				return "";
			}
			if (config.Matches("PDUFormat"))
			{
				if (config.IsQuery()) return pduFormat.ToString();
				// The query reads the pduFormat field directly, but a set goes through
				// SetPduFormat.
				SetPduFormat(config.GetInt());
				return "";
			}
			if (config.Matches("ReplaceIfPresent"))
			{
				if (config.IsQuery()) return replaceIfPresent.ToString();
				replaceIfPresent = config.GetBool();
				return "";
			}
			// Any name none of the checks above claimed, including a set on a query-only name,
			// ends up here.
			return await SendRequestAsync(config);
		}

		/// <summary>
		/// Uses the remoteHost and credential fields, so it depends on StartAsync having stored
		/// them first.
		/// </summary>
		private async Task ConnectAsync()
		{
			await OpenConnectionAsync(remoteHost, credential);
		}

		internal async Task StartAsync(string host, string credential)
		{
			// The host and credential are stored before the loggedIn check. A call made while
			// already logged in still replaces them, and the new values are used on the next
			// connect.
			CheckState(-1);
			remoteHost = host;
			this.credential = credential;
			if (loggedIn) return;

			// A closed link is opened with ConnectAsync before logon, with connectState set first so
			// the connect runs in that state.
			if (!IsConnected())
			{
				connectState = 1;
				await ConnectAsync();
			}

			// sessionMode chooses the logon routine: 0 for LogonAsync, 1 for LogonAlternateAsync.
			if (sessionMode == 0) await LogonAsync();
			else if (sessionMode == 1) await LogonAlternateAsync();

			// The flag is set only after logon returns, so a logon that throws leaves loggedIn
			// false and skips the OK log line.
			loggedIn = true;
			await LogAsync(0, "OK.");
		}

		internal async Task StopAsync()
		{
			CheckState(-1);
			try
			{
				// Logoff runs only for a session marked logged in, using the routine that matches
				// sessionMode.
				if (loggedIn)
				{
					if (sessionMode == 0) await LogoffAsync();
					else if (sessionMode == 1) await LogoffAlternateAsync();
				}
			}
			finally
			{
				// The finally block closes the link even if logoff throws. loggedIn is cleared
				// only inside this branch, so when the link is already down the flag is left as it
				// was.
				if (IsConnected())
				{
					loggedIn = false;
					await CloseAsync(false);
				}
			}
		}

		internal async Task SendMessageAsync(string body, string sender)
		{
			CheckState(0);
			// The limit counts string characters. For example, a 255-character body passes, while
			// a 256-character body throws before any packet is built.
			if (body.Length > 255)
			{
				throw new OAuthException(InvalidValueErrorCode, "Message body too long: cannot be longer than " + 255 + ".");
			}

			// The new packet replaces the one held in outgoingPacket, and its fields are written
			// in a fixed order. That order is sender, address TON and NPI, validity period, two
			// empty strings, registered delivery, a false flag, then the body bytes.
			outgoingPacket = new CimdPacket();
			outgoingPacket.WriteString(sender);
			outgoingPacket.WriteByte(addressTon);
			outgoingPacket.WriteByte(addressNpi);
			outgoingPacket.WriteString(GetValidityPeriod());
			outgoingPacket.WriteString("");
			outgoingPacket.WriteString("");
			outgoingPacket.WriteValue(GetRegisteredDelivery());
			outgoingPacket.WriteFlag(false);
			outgoingPacket.WriteBytes(StringUtil.GetBytes(body));

			// The packet goes out with type 7 through SendPacketAsync, and this method returns
			// nothing from the send.
			await SendPacketAsync(7, outgoingPacket);
		}

		private async Task ProcessAsync()
		{
			// ProcessPending runs synchronously, so the returned task is already complete by the
			// time the caller sees it.
			ProcessPending();
		}
	}
}
