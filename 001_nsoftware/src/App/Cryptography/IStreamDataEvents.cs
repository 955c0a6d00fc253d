/*
 * Plain stream callbacks over TLS: connection lifecycle, incoming data with an end-of-line flag,
 * errors and readiness to send.
 */
namespace App.Cryptography{
public interface IStreamDataEvents:ISslEvents2{void FireConnected(int statusCode ,string description);void FireConnectionStatus(string connectionEvent ,int statusCode
,string description);void FireDataIn(byte[] text ,bool EOL);void FireDisconnected(int statusCode ,string description);void FireError(int errorCode
 ,string description);void FireReadyToSend();}}
