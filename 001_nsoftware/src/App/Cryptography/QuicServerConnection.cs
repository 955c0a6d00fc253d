/*
 * Server-side QUIC connection that adds only the "host:port" key its QuicServer assigns.
 */
namespace App.Cryptography
{
 internal class QuicServerConnection : QuicConnection
 {
 private string _connectionId="";
 public QuicServerConnection(object owner,object state,QuicServer server,string connectionId):base(owner,state,server)
 {
 _connectionId=connectionId;
 }
 }
}
