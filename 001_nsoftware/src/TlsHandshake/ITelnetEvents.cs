/*
 * Telnet callbacks over ISslEvents: lifecycle, incoming data, readiness, errors, command codes,
 * option negotiation as separate do, don't, will and won't callbacks with the option code, and raw
 * sub-option bytes.
 */
namespace TlsHandshake{
public interface ITelnetEvents:ISslEvents{void FireCommand(int commandCode);void FireConnected(int statusCode ,string description);void FireConnectionStatus(
string connectionEvent ,int statusCode ,string description);void FireDataIn(byte[] text);void FireDisconnected(int statusCode ,string description
);void FireDo(int optionCode);void FireDont(int optionCode);void FireError(int errorCode ,string description);void FireReadyToSend();void FireSubOption
(byte[] subOption);void FireWill(int optionCode);void FireWont(int optionCode);}}
