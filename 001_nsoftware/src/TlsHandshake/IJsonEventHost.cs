using System.Threading;
using System.Threading.Tasks;

namespace TlsHandshake {
	// Absent event interface of the asynchronous JSON component, written from the component that
	// implements it: the async counterpart of CertificateTools.IXmlContentHandler.
	public interface IJsonEventHost {
		Task FireCharacters(string text, CancellationToken cancellationToken);
		Task FireEndDocument(CancellationToken cancellationToken);
		Task FireEndElement(string element, CancellationToken cancellationToken);
		Task FireError(int errorCode, string description, CancellationToken cancellationToken);
		Task FireIgnorableWhitespace(string text, CancellationToken cancellationToken);
		Task FireJSON(string text, CancellationToken cancellationToken);
		Task FireStartDocument(CancellationToken cancellationToken);
		Task FireStartElement(string element, CancellationToken cancellationToken);
	}
}
