/*
 * Callbacks for a multi-connection endpoint: each per-connection event carries a connection id
 * string, while FireConnectionRequest gets the remote address and port plus a bool array the
 * handler can write to.
 */
namespace App.Cryptography{
public interface IConnectionEvents:ISslEvents{void FireConnected(string connectionId ,int statusCode ,string description);void FireConnectionRequest(string address
 ,int port ,bool[] accept);void FireDataIn(string connectionId ,byte[] text ,bool EOL);void FireDisconnected(string connectionId ,int statusCode
 ,string description);void FireError(string connectionId ,int errorCode ,string description);void FireReadyToSend(string connectionId);}}
