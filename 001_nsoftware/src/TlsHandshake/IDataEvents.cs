/*
 * Stream callbacks over ISslEvents: lifecycle, incoming data with an end-of-line flag, errors and
 * readiness to send.
 */
namespace TlsHandshake{
public interface IDataEvents:ISslEvents{void FireConnected(int statusCode ,string description);void FireConnectionStatus(string connectionEvent ,int statusCode
,string description);void FireDataIn(byte[] text ,bool EOL);void FireDisconnected(int statusCode ,string description);void FireError(int errorCode
 ,string description);void FireReadyToSend();}}
