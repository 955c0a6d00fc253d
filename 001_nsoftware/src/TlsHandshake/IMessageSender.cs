/*
 * Sending contract that spells out Task and CancellationToken fully: commands and requests carry a
 * code and text, and records a code, name and value.
 */
namespace TlsHandshake {
public interface IMessageSender {
	System.Threading.Tasks.Task SendCommand(int code, string text, System.Threading.CancellationToken cancellationToken);
	System.Threading.Tasks.Task SendRequest(int code, string text, System.Threading.CancellationToken cancellationToken);
	System.Threading.Tasks.Task SendRecord(int code, string name, string value, System.Threading.CancellationToken cancellationToken);
}
}
