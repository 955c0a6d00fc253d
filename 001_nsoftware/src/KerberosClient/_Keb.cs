/*
 * Declares event-sink interfaces for client, certificate, HTTP and XML notifications, plus a
 * general object-to-object delegate. A component holding an implementation reports each event by
 * calling the matching Fire method, passing the event data as arguments. Several methods take
 * single-value array parameters; since the caller and implementer share the same array object, an
 * element the implementer sets is visible to the caller once the call returns, which lets the
 * handler send a decision back. Three of the interfaces also extend IBaseEvents.
 */
using System.Runtime.CompilerServices;
using nsoftware.IPWorks;
using IPWorks.KeyChecks;
using FtpLogging;
using KerberosClient;
namespace KerberosClient
{
	/// <summary>
	/// Extends IBaseEvents, so an implementer also supplies that interface's members.
	/// </summary>
	public interface IClientEvents : IBaseEvents
	{
		void FireConnectionStatus(string connectionEvent, int statusCode, string description);
		void FireConnected(int statusCode, string description);
		void FireDisconnected(int statusCode, string description);
		void FireReadyToSend();
		void FireError(int errorCode, string description);
		void FirePITrail(int direction, string pi);
		void FireMessageIn(string messageId, string from, string domain, string resource, int messageType, string subject, string messageThread, string messageText, string messageHTML, string other);
		void FirePresence(string user, string domain, string resource, int availability, string status);
		/// <summary>
		/// Setting an element of accept inside the handler is seen by the caller after the call
		/// returns.
		/// </summary>
		void FireSubscriptionRequest(string from, string domain, bool[] accept);
		void FireIQ(string iq, string id, string from, string iqType, bool[] ignore);
		void FireSync();
		void FireBuddyUpdate(int buddyIdx);
		/// <summary>
		/// Both filename and accept are arrays, so the handler can write back a replacement name
		/// and an accept decision through them.
		/// </summary>
		void FireStartTransfer(int direction, string fileId, string user, string domain, string resource, string[] filename, string datetime, long size, bool[] accept);
		/// <summary>
		/// Setting an element of cancel lets the handler pass a cancel decision back to the caller.
		/// </summary>
		void FireTransfer(int direction, string fileId, string filename, long bytesTransferred, int percentDone, byte[] text, bool[] cancel);
		void FireEndTransfer(int direction, string fileId, string filename, bool success);
	}
	/// <summary>
	/// Unlike the other three event interfaces here, this one does not extend IBaseEvents.
	/// </summary>
	public interface ICertificateEvents
	{
		void FireCertChain(byte[] certEncoded, string certSubject, string certIssuer, string certSerialNumber, int trustStatus, int trustInfo);
		void FireCertList(byte[] certEncoded, string certSubject, string certIssuer, string certSerialNumber, bool hasPrivateKey);
		void FireKeyList(string keyContainer, int keyType, string algId, int keyLen);
		void FireError(int errorCode, string description);
		void FireStoreList(string certStore);
		void FireLog(int logLevel, string message, string logType);
	}
	/// <summary>
	/// Takes and returns object, so any mapping can be plugged in; callers must cast the result
	/// back to the type they expect.
	/// </summary>
	internal delegate object ObjectHandler(object o);
	public interface IHttpEvents : IBaseEvents
	{
		void FireContactDetails(string resourceURI, string responseStatus, string ETag, string contactData);
		void FireConnected(int statusCode, string description);
		void FireConnectionStatus(string connectionEvent, int statusCode, string description);
		void FireDisconnected(int statusCode, string description);
		void FireHeader(string field, string value);
		/// <summary>
		/// Setting an element of accept tells the caller whether the redirect is accepted.
		/// </summary>
		void FireRedirect(string location, bool[] accept);
		void FireSetCookie(string name, string value, string expires, string domain, string path, bool secure);
		void FireStatus(string HTTPVersion, int statusCode, string description);
		void FireStartTransfer(int direction);
		void FireTransfer(int direction, long bytesTransferred, int percentDone, byte[] text);
		void FireEndTransfer(int direction);
		void FireError(int errorCode, string description);
		void FireLog(int logLevel, string message, string logType);
	}
	/// <summary>
	/// Repeats many signatures from IHttpEvents (connection, header, redirect, cookie, status,
	/// transfer, error and log) without inheriting them; a class implementing both can satisfy each
	/// identical pair with one public method.
	/// </summary>
	public interface IXmlEvents : IBaseEvents
	{
		void FireConnected(int statusCode, string description);
		void FireConnectionStatus(string connectionEvent, int statusCode, string description);
		void FireDisconnected(int statusCode, string description);
		void FireHeader(string field, string value);
		void FireRedirect(string location, bool[] accept);
		void FireSetCookie(string name, string value, string expires, string domain, string path, bool secure);
		void FireStatus(string HTTPVersion, int statusCode, string description);
		void FireLog(int logLevel, string message, string logType);
		void FireCharacters(string text);
		void FireComment(string text);
		void FireEndElement(string nameSpace, string element, string QName, bool isEmpty);
		void FireEndPrefixMapping(string prefix);
		void FireEndTransfer(int direction);
		void FireError(int errorCode, string description);
		/// <summary>
		/// The value array lets the handler supply text for the entity back to the caller.
		/// </summary>
		void FireEvalEntity(string entity, string[] value);
		void FireIgnorableWhitespace(string text);
		void FireMeta(string text);
		void FirePI(string text);
		void FireSpecialSection(string sectionId, string text);
		void FireStartElement(string nameSpace, string element, string QName, bool isEmpty);
		void FireStartPrefixMapping(string prefix, string URI);
		void FireStartTransfer(int direction);
		void FireTransfer(int direction, long bytesTransferred, int percentDone, byte[] text);
	}
}
