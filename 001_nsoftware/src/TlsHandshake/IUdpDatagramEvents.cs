/*
 * Datagram callbacks: received packet with sender address and port, errors, send readiness.
 */
namespace TlsHandshake{
public interface IUdpDatagramEvents{void FireDataIn(byte[] datagram ,string sourceAddress ,int sourcePort);void FireError(int errorCode ,string description);void FireReadyToSend
();}}
