/*
 * Command set for a mail sending session: HELO greeting, sender and recipients, data and headers,
 * authentication, reset, no-op and quit. The MAIL FROM and recipient variants take options, and
 * all but SendRcptTo add a name and a notify flag.
 */
namespace TlsHandshake{
public interface IMailCommands{void SendHelo(string domain);void SendFrom(string address);void SendRecipient(string address ,string name ,string options ,bool notify);void SendData(string data);void SendHeaders
(string header ,string[] values);void SendQuit(string text);void SendReset(string text);void SendNoop(string text);void SendAuth(string mechanism ,string credentials);void SendMailFrom(string address ,string
 name ,string options ,bool notify);void SendRcptTo(string address ,string options);}}
