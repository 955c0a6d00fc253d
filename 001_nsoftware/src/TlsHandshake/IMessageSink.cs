/*
 * Single callback reporting a code with a message.
 */
namespace TlsHandshake{
public interface IMessageSink{void Report(int code ,string message);}}
