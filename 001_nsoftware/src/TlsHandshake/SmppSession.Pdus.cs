/*
 * Builds, sends and awaits SMPP-style PDUs, each with a 16-byte header of length, command id,
 * status and sequence number. SendCommandAsync and WritePduAsync take the next sequence number
 * from ReferenceCounter and pass it to WriteHeaderAsync, which fills the header and sends the
 * bytes. SendPduInternalAsync sends a request and pumps StartAsync until a response arrives or the
 * connection drops. SubmitMessageAsync serializes message fields into a PacketBuffer and then
 * builds it offline, sends it, or waits for a reply, depending on isSecure and isAutoReconnect.
 */
using System;
using System.Threading.Tasks;

namespace TlsHandshake
{
	internal partial class SmppSession:ProxyTunnel{
		/// <summary>
		/// Uses the current ReferenceCounter as the sequence number and post-increments it, so
		/// consecutive calls get n, n+1 and so on; the status is always 0.
		/// </summary>
		public async Task SendCommandAsync(int commandId, PacketBuffer body) {
			await WriteHeaderAsync(commandId, ReferenceCounter++, 0, body).ConfigureAwait(continueOnCapturedContext:false);
		}
		public async Task WritePduAsync(int commandId, int commandStatus, PacketBuffer body) {
			await WriteHeaderAsync(commandId, ReferenceCounter++, commandStatus, body).ConfigureAwait(continueOnCapturedContext:false);
		}
		public async Task WriteHeaderAsync(int commandId, int sequenceNumber, int commandStatus, PacketBuffer body) {
			// A null body yields a header-only 16-byte PDU. Header fields go at offsets 0, 4, 8
			// and 12, and the length is the whole PDU: a 10-byte body gives 26.
			byte[] pdu=body!=null?body._9RC():new byte[16];
			StringUtil._OFd(pdu.Length, pdu, 0, 4);
			StringUtil._OFd(commandId, pdu, 4, 4);
			StringUtil._OFd(commandStatus, pdu, 8, 4);
			StringUtil._OFd(sequenceNumber, pdu, 12, 4);
			string commandName=GetCommandName(commandId);
			string statusText=GetErrorDescription(commandStatus);
			// For commands 9, 2 and 1, when GetVerifyPeer is true, SendPartAsync gets the output
			// of MaskEscapedBytes instead of the raw PDU; ReceiveBufferAsync below still gets the
			// raw one.
			if(GetVerifyPeer()&&(commandId==9||commandId==2||commandId==1)){
				byte[] masked=MaskEscapedBytes(pdu);
				await SendPartAsync(0, masked, masked.Length, commandId, commandName, statusText, sequenceNumber).ConfigureAwait(continueOnCapturedContext:false);
			}
			else{
				await SendPartAsync(0, pdu, pdu.Length, commandId, commandName, statusText, sequenceNumber).ConfigureAwait(continueOnCapturedContext:false);
			}
			await ReceiveBufferAsync(pdu, 2).ConfigureAwait(continueOnCapturedContext:false);
		}
		public async Task<PacketBuffer> ReceivePduAsync(int commandId, PacketBuffer request) {
			return await SendPduInternalAsync(commandId, request, false).ConfigureAwait(continueOnCapturedContext:false);
		}
		/// <summary>
		/// The sequence number that WritePduAsync will use is captured first. Until MaxDataCoding
		/// equals that number, StartAsync keeps running and the isDisposed flag stays true; a lost
		/// connection also ends the loop.
		/// </summary>
		public async Task<PacketBuffer> SendPduInternalAsync(int commandId, PacketBuffer request, bool expectDisconnect) {
			EnsureProtocol(0);
			isDisposed=true;
			segmentLength=commandId|ErrorMinInt;
			ResetSession();
			MaxDataCoding=-1;
			int previousCounter=ReferenceCounter;
			await WritePduAsync(commandId, 0, request).ConfigureAwait(continueOnCapturedContext:false);
			while(isDisposed&&IsConnected3()){
				await StartAsync().ConfigureAwait(continueOnCapturedContext:false);
				isDisposed=MaxDataCoding!=previousCounter;
				NetworkHelpers.ResetHandle(_pMe);
			}
			// A drop ends the loop silently only when expectDisconnect is set; otherwise it is an
			// error.
			if(!IsConnected3()&&!expectDisconnect)throw new MailException(ErrorNotConnected, "Server disconnected before responding.");
			return new PacketBuffer(messageBytes);
		}
		public async Task<string> SubmitMessageAsync(byte[] body, int messageMode) {
			EnsureProtocol(0);
			// A body of 65535 bytes is accepted; 65536 is rejected.
			if(body.Length>65535){
				int maxLength=65535;
				throw new MailException(ErrorBindFailed, "Message body too long: cannot be longer than "+maxLength.ToString()+".");
			}
			responseTlvs=new PacketBuffer();
			responseTlvs._04A(ServiceTypeNames[serviceType]);
			responseTlvs._1Ed(sourceTon);
			responseTlvs._1Ed(sourceNpi);
			responseTlvs._04A(GetServerHost());
			int commandId;
			// One recipient whose _Q1() is 0 gives command 4 with a single address. Otherwise
			// command 33 writes a count, then per recipient either flag 1 with ton, npi and
			// address, or flag 2 with the address alone.
			if(pendingParts.Count==1&&GetRecipient(0)._Q1()==0){
				commandId=4;
				responseTlvs._1Ed(destTon);
				responseTlvs._1Ed(destNpi);
				responseTlvs._04A(GetRecipient(0)._J9E());
			}
			else{
				commandId=33;
				responseTlvs._1Ed(pendingParts.Count);
				for(int i=0;i<pendingParts.Count;i++){
					if(GetRecipient(i)._Q1()==0){
						responseTlvs._1Ed(1);
						responseTlvs._1Ed(destTon);
						responseTlvs._1Ed(destNpi);
						responseTlvs._04A(GetRecipient(i)._J9E());
					}
					else{
						responseTlvs._1Ed(2);
						responseTlvs._04A(GetRecipient(i)._J9E());
					}
				}
			}
			responseTlvs._1Ed(BuildTypeByteFor(messageMode));
			responseTlvs._1Ed(GetProtocolId());
			responseTlvs._1Ed(priority);
			responseTlvs._04A(addressRange);
			responseTlvs._04A(scheduleDeliveryTime);
			responseTlvs._UMc(BuildDataCodingByte());
			responseTlvs._NAf(isLogging);
			int dataCoding=EncodingCode;
			// The bit is added only when the code is 0 and both flags are set, giving 32.
			if(dataCoding==0&&UseSegmentedEncoding&&UseGsm7Packing)dataCoding|=32;
			responseTlvs._1Ed(dataCoding);
			responseTlvs._1Ed(0);
			// A longer body is written as a zero length byte plus a tagged ExtendedDataTag field;
			// a shorter one is written inline with a one-byte length.
			if(body.Length>CommandStatusInvalidVersion){
				responseTlvs._1Ed(0);
				responseTlvs.WriteTaggedBytes(PacketBuffer.ExtendedDataTag, body);
			}
			else{
				responseTlvs.WriteLengthPrefixed(body);
			}
			if(ConcatMode==1&&responseBytes!=null&&responseBytes.Length!=0)responseTlvs._IhC(responseBytes);
			if(scheduleTimeText.Length>0)responseTlvs._IhC(StringUtil._1wG(StringUtil._KQA(8, scheduleTimeText)));
			// Nothing is sent here: the header is filled in place, a sequence number is used up,
			// and the encoded PDU is returned as a string.
			if(!isSecure){
				byte[] pdu=responseTlvs._9RC();
				StringUtil._OFd(pdu.Length, pdu, 0, 4);
				StringUtil._OFd(commandId, pdu, 4, 4);
				StringUtil._OFd(ReferenceCounter++, pdu, 12, 4);
				return StringUtil._FXI(StringUtil._k8I(8, pdu));
			}
			// Fire-and-forget: the returned value is the sequence number the sent PDU carried.
			if(!isAutoReconnect){
				int sequenceNumber=ReferenceCounter;
				await WritePduAsync(commandId, 0, responseTlvs).ConfigureAwait(continueOnCapturedContext:false);
				return sequenceNumber.ToString()??"";
			}
			// Waits for the reply. For command 33, a failure is reported for each entry the reply
			// lists.
			PacketBuffer response=await ReceivePduAsync(commandId, responseTlvs).ConfigureAwait(continueOnCapturedContext:false);
			if(response.PayloadLength()==0)throw new MailException(ErrorNotConnected, "Server disconnected before responding.");
			sourceAddress=response._kCH();
			if(commandId==33){
				int count=response._XmD();
				for(int i=0;i<count;i++){
					response._XmD();
					response._XmD();
					string address=response._kCH();
					int status=response._OJd();
					string message="Message submission failed for \""+address+"\": "+GetErrorDescription(status)+".";
					await OpenTunnelAsync(ErrorNoResponse, message, _NRH()).ConfigureAwait(continueOnCapturedContext:false);
				}
			}
			return sourceAddress;
		}
		/// <summary>
		/// Rebinds with the stored credentials, or closes only if still connected; otherwise it
		/// does nothing.
		/// </summary>
		public async Task RebindOrCloseAsync(bool reconnect) {
			if(reconnect){
				await BindAsync(userId, password).ConfigureAwait(continueOnCapturedContext:false);
			}
			else if(IsConnected3()){
				await CloseAsync4().ConfigureAwait(continueOnCapturedContext:false);
			}
		}
	}
	/// <summary>
	/// PayloadLength assumes a 16-byte header: the parameterless constructor writes four zero
	/// placeholders for it, and the byte-array constructor reads four values to step past it.
	/// </summary>
	internal class PacketBuffer : ByteBuffer2{
		public const int ExtendedDataTag = 1060;
		public const int KeepAliveSeconds = 30;
		public const int ReadRequestType = 524;
		public const int WriteRequestType = 526;
		public const int ResultType = 527;
		public PacketBuffer() {
			_7rg(0);
			_7rg(0);
			_7rg(0);
			_7rg(0);
		}
		public PacketBuffer(byte[] e):base(e) {
			_OJd();
			_OJd();
			_OJd();
			_OJd();
		}
		/// <summary>
		/// A buffer with _IvH of 26 reports 10.
		/// </summary>
		public override int PayloadLength() {
			return _IvH-16;
		}
		public bool HasMoreData() {
			return _Bsj<_IvH;
		}
		public override void WriteLengthPrefixed(byte[] e) {
			// The length goes out as one byte, e.Length & 255.
			_1Ed(e.Length&255);
			_NuA(e, 0, e.Length);
		}
		public override byte[] ReadLengthPrefixed() {
			return _dLf(_XmD()&255);
		}
		/// <summary>
		/// Writes the tag, then the length, then the raw bytes.
		/// </summary>
		public void WriteTaggedBytes(int e, byte[] o) {
			_AeF(e);
			_AeF(o.Length);
			_NuA(o, 0, o.Length);
		}
		public void SkipBytes(int e) {
			// Moves the read position _Bsj forward by e after calling _PnC(e).
			_PnC(e);
			_Bsj+=e;
		}
	}
}
