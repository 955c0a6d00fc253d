/*
 * Creates, counts and looks up a connection's streams in a table keyed by stream ID. New IDs come
 * from a counter kept for each of the four stream types. A stream is added only while the number
 * of open streams of its type is below the limit for the initiating side. Removed IDs are
 * remembered, so IsClosed can tell them apart from IDs that were never opened.
 */
using System.Collections;
using System.Net.Security;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;

namespace App.Cryptography
{
internal class QuicStreamManager {
private long _nextStreamIndex;
private long[] _nextStreamIndexes = new long[4];
private QuicConnection _connection;
private long _localMaxBidiStreams;
private long _localMaxUniStreams;
private long _peerMaxBidiStreams;
private long _peerMaxUniStreams;
private Hashtable _streams = new Hashtable();
private Filtering.ObjectList _closedStreams = new Filtering.ObjectList();
public QuicStreamManager(QuicConnection connection){
_connection=connection;
}
public QuicStream CreateStream(bool bidirectional,bool clientInitiated){
 long streamId=NextStreamId(bidirectional,clientInitiated);
 return AddStream(streamId);
}
public QuicStream AddStream(long streamId){
 // Returns null when the stream limit for this type is already reached.
 if(!CanOpen(streamId)) {
 return null;
}
 QuicStream stream=new QuicStream(_connection,streamId);
 HeaderLookup.Put(_streams,(streamId),stream);
 return stream;
}
public QuicStream GetStream(long streamId){
 return (QuicStream)HeaderLookup.Get(_streams,(streamId));
}
public Filtering.ObjectList GetStreams(){
 Filtering.ObjectList streams = new Filtering.ObjectList();
 IEnumerator keys = HeaderLookup.Keys(_streams);
 while(keys.MoveNext()) {
 streams.Add(HeaderLookup.Get(_streams, keys.Current));
}
 return streams;
}
public void RemoveStream(long streamId){
 _streams.Remove((streamId));
 _closedStreams.Add((streamId));
}
public void RemoveAll(){
 IEnumerator keys = HeaderLookup.Keys(_streams);
 while(keys.MoveNext()) {
 _closedStreams.Add(keys.Current);
}
 _streams.Clear();
}
public bool IsClosed(long streamId){
 // Scans linearly over every stream ID ever removed.
 for(int i=0;i<_closedStreams.Count;i++){
 if(((long)_closedStreams[i])==streamId) {
 return true;
}
}
 return false;
}
public long GetLocalMaxBidiStreams(){
 return _localMaxBidiStreams;
}
public void SetLocalMaxBidiStreams(long count){
 _localMaxBidiStreams=count;
}
public long GetLocalMaxUniStreams(){
 return _localMaxUniStreams;
}
public void SetLocalMaxUniStreams(long count){
 _localMaxUniStreams=count;
}
public long GetPeerMaxBidiStreams(){
 return _peerMaxBidiStreams;
}
public void SetPeerMaxBidiStreams(long count){
 _peerMaxBidiStreams=count;
}
public long GetPeerMaxUniStreams(){
 return _peerMaxUniStreams;
}
public void SetPeerMaxUniStreams(long count){
 _peerMaxUniStreams=count;
}
private bool CanOpen(long streamId){
 int streamType=((int)(streamId&3));
 int count=CountStreams(streamType);
 long limit=0L;
 // Streams the local side opens are limited by the peer's maximum, and streams the peer opens by
 // the local maximum. For example, a client opening type 0 uses GetPeerMaxBidiStreams.
 if(streamType==0) {
 limit=_connection.IsClient()?GetPeerMaxBidiStreams():GetLocalMaxBidiStreams();
}else if(streamType==1) {
 limit=_connection.IsClient()?GetLocalMaxBidiStreams():GetPeerMaxBidiStreams();
}else if(streamType==2) {
 limit=_connection.IsClient()?GetPeerMaxUniStreams():GetLocalMaxUniStreams();
}else {
 limit=_connection.IsClient()?GetLocalMaxUniStreams():GetPeerMaxUniStreams();
}
 // Only streams still in the table are counted, so removing a stream frees room for another.
 return count<limit;
}
private int CountStreams(int streamType){
 int count=0;
 IEnumerator keys = HeaderLookup.Keys(_streams);
 while(keys.MoveNext()) {
 if((((long)keys.Current)&3)==streamType) {
 count++;
}
}
 return count;
}
private long NextStreamId(bool bidirectional,bool clientInitiated){
 int streamType=(clientInitiated?0:1)+(bidirectional?0:2);
 // The ID is the per-type index shifted left two bits, plus the type bits. For example, the third
 // server-initiated unidirectional stream (index 2) gets 8 + 1 + 2 = 11. The mask clears the sign
 // bit.
 long streamId=_nextStreamIndexes[streamType]<<2 & long.MaxValue;
 if(!clientInitiated) {
 streamId++;
}
 if(!bidirectional) {
 streamId+=2;
}
 // The counter advances even when CanOpen later refuses the stream, so that ID is never handed out
 // again.
 _nextStreamIndexes[streamType]++;
 _nextStreamIndex++;
 return streamId;
}
}
}
