/*
 * Tracks one QUIC stream's send and receive state. Writes go into a send buffer capped by
 * GetWritableBytes. NextFrame builds STREAM frames from lost frames first and new data second,
 * charges stream flow control, and keeps each sent frame in flight by offset until OnFrameAcked or
 * OnFrameLost settles it. ReceiveFrame reassembles incoming data. The stop-sending, reset and
 * close flags decide whether writes are refused and which frames GetCloseFrames produces.
 */
using System;
using System.IO;
using System.Collections;
using System.Net.Security;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;

namespace App.Cryptography
{
internal class QuicStream:DavPropertyBase {
public const int ClientBidirectional=0;
public const int ServerBidirectional=1;
public const int ClientUnidirectional=2;
public const int ServerUnidirectional=3;
private long _streamId;
private int _streamType;
private bool _closed;
private int _lastWritten;
private bool _used;
private bool _notifyWhenWritable;
private int _bufferedBytes;
private long _sendOffset;
private bool _stopSending;
private bool _finQueued;
private bool _reset;
private bool _finReceived;
private long _errorCode;
private StreamFlowControl _flowControl;
private QuicConnection _connection;
private SendBuffer _sendBuffer = new SendBuffer();
private Filtering.ObjectList _retransmitQueue = new Filtering.ObjectList();
private Hashtable _inFlight = new Hashtable();
private ReceiveBuffer _receiveBuffer = new ReceiveBuffer();
public QuicStream(QuicConnection connection,long streamId){
// The low two bits of a QUIC stream ID give its type. Bit 0 is set for server-initiated streams
// and bit 1 for unidirectional ones, matching the constants above.
_streamType=((int)(streamId&3));
_streamId=(streamId);
_connection=connection;
TransportParameters parameters=connection.GetTls().GetPeerTransportParameters();
long limit = parameters.InitialMaxStreamDataUni;
// The send limit comes from the peer's parameters. It is bidi_remote when this endpoint opened the
// stream, bidi_local when the peer did, and the uni limit for unidirectional streams.
if(_streamType==0||_streamType==1) {
limit=((_streamType==0&&connection.IsClient())||(_streamType==1&&(!connection.IsClient())))?parameters.InitialMaxStreamDataBidiRemote:parameters.InitialMaxStreamDataBidiLocal;
 }
_flowControl=new StreamFlowControl(connection,_streamId,connection.GetLocalWindow(),connection.GetRemoteWindow(),limit);
}
public int Write(byte[] buffer,int offset,int count,bool fin){
 CheckWritable();
 _lastWritten=((int)(Math.Min(count, GetWritableBytes())));
 if(_lastWritten>0){
 _sendBuffer.Write(buffer,offset,_lastWritten);
}
 _bufferedBytes+=_lastWritten;
 // On a short write the accepted bytes stay buffered and are reported by GetLastWritten, and then
 // error 135 is thrown. For example, a count of 5000 with 3000 writable buffers 3000 bytes and
 // throws. A ReadyToSend callback is armed only when the connection timeout is zero, and fin is
 // not recorded.
 if (_lastWritten<count) {
 _notifyWhenWritable=(_connection.GetTimeout()==0);
 throw new AtomException(135,"Operation would block.");
 }
 _used=true;
 _finQueued=fin;
 return _lastWritten;
}
public byte[] ReceiveFrame(StreamFrame frame){
 _used=true;
 _finReceived=_finReceived||frame.IsFin();
 long offset=frame.HasOffset()?frame.Offset:0L;
 // Insert returns -1 for data already received and 1 for data beyond a gap. In every case only the
 // contiguous bytes are returned.
 switch(_receiveBuffer.Insert(offset,frame.Data)){
 case - 1:
 _connection.Log("Duplicated Stream Frame received: stream id: "+frame.StreamId+", offset: "+offset+", expected offset: "+_receiveBuffer.GetExpectedOffset());
 break;
 case 1:
 _connection.Log("Out of order Stream Frame received: stream id: "+frame.StreamId+", offset: "+offset+", expected offset: "+_receiveBuffer.GetExpectedOffset());
 break;
}
 return _receiveBuffer.ReadAvailable();
}
public void OnStopSending(StopSendingFrame frame){
 // All data not yet acknowledged is discarded, and the stop flag makes CheckWritable refuse later
 // writes. _sendOffset is kept, so GetCloseFrames still uses the highest offset sent.
 _sendBuffer=new SendBuffer();
 _retransmitQueue.Clear();
 _inFlight.Clear();
 _bufferedBytes=0;
 _stopSending=true;
}
public void OnResetStream(ResetStreamFrame frame){
 _receiveBuffer.Clear();
 _reset=true;
}
public void Close(long errorCode){
 _reset=true;
 _stopSending=true;
 _closed=true;
 _errorCode=errorCode;
}
public StreamFrame NextFrame(int maxLength){
 if(IsClosed()||(!HasPendingData())) {
 return null;
}
 if(maxLength>_flowControl.GetAvailable()) {
 maxLength=((int)(_flowControl.GetAvailable()));
}
 StreamFrame frame=null;
 // A queued retransmission is only taken whole, never split. The first one that fits maxLength
 // wins, and new data is read only when none fits.
 if(_retransmitQueue.Count>0) {
 for(int i=0;i<_retransmitQueue.Count;i++){
 StreamFrame queued=(StreamFrame)_retransmitQueue[i];
 if(maxLength>=queued.Data.Length) {
 _retransmitQueue.RemoveItemAt(i);
 frame=queued;
 break;
 }
 }
}
 if(frame==null&&_sendBuffer.GetLength()>0) {
 byte[] data=_sendBuffer.Read(maxLength);
 frame=new StreamFrame(_streamId,_sendOffset,data.Length,data,false);
 _sendOffset+=data.Length;
}
 if(frame!=null) {
 _flowControl.Consume(frame.Data.Length);
 HeaderLookup.Put(_inFlight,(frame.Offset),frame);
}
 // Fin goes on the frame that ends at _sendOffset once the send buffer is empty. For example, with
 // _sendOffset 1000, a frame at offset 600 carrying 400 bytes gets fin, even if it is a
 // retransmission.
 if(frame!=null&&_finQueued&&_sendBuffer.GetLength()==0&&frame.Offset+frame.Data.Length==_sendOffset) {
 frame.SetFin(true);
}
 return frame;
}
public bool HasPendingData() {
 return _sendBuffer.GetLength()>0||_retransmitQueue.Count>0;
}
public int GetPendingBytes() {
 int pending=_sendBuffer.GetLength();
 if(_retransmitQueue.Count>0) {
 for(int i=0;i<_retransmitQueue.Count;i++){
 StreamFrame queued=(StreamFrame)_retransmitQueue[i];
 pending+=queued.Data.Length;
}
}
 return pending;
}
public Filtering.ObjectList GetCloseFrames(){
 Filtering.ObjectList frames=new Filtering.ObjectList();
 if(CanSendFin()) {
 // Error code 0 closes gracefully with an empty fin frame at the final offset. Any other code
 // sends RESET_STREAM with that offset as the final size.
 if(_errorCode==0L) {
 frames.Add(new StreamFrame(_streamId,_sendOffset,0,Constants.EmptyBytes,true));
}else {
 frames.Add(new ResetStreamFrame(_streamId,_errorCode,_sendOffset));
}
}
 if(CanReceive()) {
 frames.Add(new StopSendingFrame(_streamId,_errorCode));
}
 return frames;
}
public void OnFrameAcked(StreamFrame frame){
 _inFlight.Remove((frame.Offset));
 // _bufferedBytes counts bytes written but not yet acknowledged. Both HasBufferedData and the 1
 // MiB cap in GetWritableBytes rely on it.
 _bufferedBytes-=frame.Data.Length;
 if(_notifyWhenWritable) {
 _notifyWhenWritable=false;
 _connection.FireReadyToSend(_streamId);
}
}
public void OnFrameLost(StreamFrame frame){
 _inFlight.Remove((frame.Offset));
 _retransmitQueue.Add(frame);
 // The flow-control credit is returned because NextFrame charges it again when the frame is
 // resent.
 _flowControl.Consume(-1*frame.Data.Length);
}
public StreamFlowControl GetFlowControl(){
 return _flowControl;
}
private bool CanSendFin(){
 if(_finQueued) {
 return false;
}
 if(_streamType==0||_streamType==1) {
 return true;
}
 if(_streamType==2) {
 return _connection.IsClient();
}
 if(_streamType==3) {
 return !_connection.IsClient();
}
 return false;
}
private bool CanReceive(){
 if(_streamType==0||_streamType==1) {
 return true;
}
 if(_streamType==2) {
 return !_connection.IsClient();
}
 if(_streamType==3) {
 return _connection.IsClient();
}
 return false;
}
private void CheckWritable(){
 if(_closed) {
 throw new AtomException(1003,"Cannot write to a closed stream");
}
 if(_stopSending) {
 throw new AtomException(1003,"Cannot write to a stop sending stream");
}
 switch(_streamType){
 case 2:
 if(!_connection.IsClient()) {
 throw new AtomException(1003,"Server cannot write to a Client-Initiated Unidirectional Stream");
}
 break;
 case 3:
 if(_connection.IsClient()) {
 throw new AtomException(1003,"Client cannot write to a Server-Initiated Unidirectional Stream");
}
 break;
}
}
/// <summary>
/// The result is the smaller of flow-control credit and the connection send window, minus pending
/// bytes. That is then capped by the 1048576-byte buffer allowance and floored at 0. For example,
/// 50000 and 30000 with 10000 pending and 1040000 buffered gives min(20000, 8576) = 8576.
/// </summary>
public long GetWritableBytes(){
 long available=_flowControl.GetAvailable();
 int pending=GetPendingBytes();
 int bufferSpace=1048576-_bufferedBytes;
 long writable=_connection.GetSendWindow();
 writable=Math.Min(available,writable);
 writable-=pending;
 writable=Math.Min(writable,bufferSpace);
 return Math.Max(writable,0L);
}
public QuicStream(){}
public QuicStream(long streamId,int offset,int length,bool fin,byte[] data){}
public long GetStreamId(){
 return _streamId;
}
public void SetStreamId(long streamId){
 _streamId=streamId;
}
public int GetStreamType(){
 return _streamType;
}
public void SetStreamType(int streamType){
 _streamType=streamType;
}
public int GetLastWritten(){
 return _lastWritten;
}
public void SetLastWritten(int count){
 _lastWritten=count;
}
public bool IsClosed(){
 return _closed;
}
public bool CanWrite(){
 if(!_connection.IsConnected()) {
 return false;
}
 return GetWritableBytes()>0L;
}
public void Append(byte[] data){}
public void Append(byte[] data,int offset,int count){}
public bool IsUsed(){
 return _used;
}
public bool HasBufferedData(){
 return _bufferedBytes>0;
}
public bool IsFinReceived(){
 return _finReceived;
}
}
}
