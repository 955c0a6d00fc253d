/*
 * Callbacks for received datagrams with sender address and port, errors and send readiness.
 */
namespace TlsHandshake{
public interface IDatagramListener{void FireDataIn(byte[] datagram ,string sourceAddress ,int sourcePort);void FireError(int errorCode ,string description
);void FireReadyToSend();}}
