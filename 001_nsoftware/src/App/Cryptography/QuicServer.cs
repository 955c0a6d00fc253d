/*
 * Runs a UDP listener that splits datagrams into per-peer QUIC connections keyed by the string
 * "host:port". OnPacketReceived holds _syncLock while it works. It either passes a packet to a
 * known connection or, for a new peer, checks the size, asks OnConnectionRequest for approval and
 * registers a new QuicServerConnection. Connections report back through the Fire* methods, and
 * FireDisconnected removes them under the same lock. Public per-connection operations look the
 * connection up by its key and throw error 1008 when it is absent.
 */
using System;
using System.Collections;

namespace App.Cryptography
{
 internal class QuicServer : UdpServerBase {
 public const int ErrorInvalidConnectionId = 1008;
 public const int ErrorIgnoredPacket = 1009;
 private Hashtable _connections=new Hashtable();
 private int _timeout=60;
 private long[] _supportedVersions=new long[]{(long)4278190109L};
 public QuicServer(object owner,object state):base(owner,state)
 { }
 public void SetListening(bool listening) {
 SetActive(listening);
 }
 public override void OnPacketReceived(byte[] data,string host,int port){
 string key=(host+(":"+port));
 lock(_syncLock){
 QuicServerConnection connection=null;
 if(!_connections.ContainsKey(key)){
 // A first datagram from an unknown peer that is shorter than 1200 bytes is dropped with error
 // 1009, and no connection is created. This follows the QUIC minimum size for client Initial
 // datagrams.
 if(data.Length<1200){
 FireError(1009,("Ignore the QUIC initial packets that length < "+Convert.ToString(1200)));
 return ;
 }
 connection=CreateConnection(key);
 // accept is a one-element array so the hook can change it. It starts as true, and the empty
 // OnConnectionRequest here leaves it true.
 bool[] accept=new bool[]{true};
 OnConnectionRequest(host,port,accept);
 if(!accept[0]){
 return ;
 }
 HeaderLookup.Put(_connections,key,connection);
 connection.OnPacketReceived(data,host,port);
 }else {
 GetConnection(key).OnPacketReceived(data,host,port);
 }
 }
 }
 protected internal override string Config(ConfigArgs args) {
 return base.Config(args);
 }
 public long[] GetSupportedVersions() {
 return _supportedVersions;
 }
 public void SetDefaultTimeout(int timeout) {
 _timeout=timeout;
 }
 public int GetDefaultTimeout() {
 return _timeout;
 }
 /// <summary>
 /// Returns the live table, so callers see and can change the registered connections directly.
 /// </summary>
 public Hashtable GetConnections() {
 return _connections;
 }
 public bool IsListening() {
 return IsActive();
 }
 public void Shutdown() {
 SetListening(false);
 }
 public void SendData(string connectionId,byte[] data){
 GetConnection(connectionId).Send(data);
 }
 public void Disconnect(string connectionId){
 GetConnection(connectionId).Close();
 }
 public void Interrupt(string connectionId){
 GetConnection(connectionId).Interrupt();
 }
 public int GetTimeout() {
 return _timeout;
 }
 public void SetTimeout(int timeout) {
 _timeout=timeout;
 }
 protected internal QuicServerConnection GetConnection(string connectionId){
 object connection=HeaderLookup.Get(_connections,connectionId);
 if(connection==null){
 throw new AtomException(1008,"Invalid connectionID.");
 }
 return (QuicServerConnection)connection;
 }
 private QuicServerConnection CreateConnection(string connectionId){
 return new QuicServerConnection(null,new object(),this,connectionId);
 }
 private int GetConnectionCount() {
 return _connections.Count;
 }
 /// <summary>
 /// Remote host and port are base-class state, so they are set immediately before Send.
 /// </summary>
 public void SendTo(byte[] data,string host,int port){
 SetRemoteHost(host);
 SetRemotePort(port);
 Send(data);
 }
 public void FireConnected(string connectionId,int statusCode,string description){
 }
 public void FireConnectionStatus(string connectionId,int statusCode,string description){
 }
 public void FireDataIn(string connectionId,byte[] data){
 OnDataIn(connectionId,data);
 }
 public void FireDisconnected(string connectionId,int statusCode,string description){
 lock(_syncLock){
 // Checking membership first means a repeated disconnect for the same key fires OnDisconnected
 // only once.
 if(_connections.ContainsKey(connectionId)){
 OnDisconnected(connectionId,statusCode,description);
 _connections.Remove(connectionId);
 }
 }
 }
 public void FireConnectionError(string connectionId,int errorCode,string description){
 OnConnectionError(connectionId,errorCode,description);
 }
 public void FireReadyToSend(string connectionId){
 OnReadyToSend(connectionId);
 }
 public void FireLog(string connectionId,string message){
 }
 public void FireStreamError(string connectionId,int errorCode,string description){
 }
 public void OnConnectionRequest(string host,int port,bool[] accept){
 }
 public void OnDataIn(string connectionId,byte[] data){
 }
 public void OnDisconnected(string connectionId,int statusCode,string description){
 }
 public void OnConnectionError(string connectionId,int errorCode,string description){
 }
 public void OnReadyToSend(string connectionId){
 }
 }
}
