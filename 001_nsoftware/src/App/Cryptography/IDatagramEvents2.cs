/*
 * Datagram endpoint callbacks: received packets with sender address and port, errors, and
 * readiness to send.
 */
namespace App.Cryptography{
public interface IDatagramEvents2{void FireDataIn(byte[] datagram ,string sourceAddress ,int sourcePort);void FireError(int errorCode ,string description
);void FireReadyToSend();}}
