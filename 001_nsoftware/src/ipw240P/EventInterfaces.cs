/*
 * Declares the callback contracts through which shared internal code reports events and progress
 * back to whatever object implements them, plus a few value structs laid out for native
 * marshaling. Many interfaces extend dHc, dHz, dHP or dQW, so an implementer must also supply
 * every inherited member; for example, dHW pulls in dHk, dHP and dHc. Where several interfaces
 * declare the same name with the same parameter types, such as FireError(int, string), one public
 * method on a class satisfies all of them, because parameter names are not part of a C# signature.
 * Array parameters such as bool[] cancel let the implementer write into an element that the caller
 * can read after the call returns.
 */
using System;
using System.Runtime.InteropServices;
using System.Security;

namespace ipw240P {
	/// <summary>
	/// dHN extends dHc, so implementers also provide the two members declared there. Its
	/// FireConnected takes an int followed by a string, which is the same parameter list as
	/// FireConnected in dHT and dQN. A class implementing several of these interfaces can therefore
	/// serve all of them with one method, despite the different parameter names.
	/// </summary>
	internal interface dHN : dHc
	{
		// These methods are required in order to fire the associated events.
		void FireConnected(int connectionID, string statusCode);
		void FireConnectionStatus(string connectionEvent, int statusCode, string description);
		void FireDisconnected(int connectionID, string statusCode);
		void FireHeader(string field, string value);
		void FireRedirect(string location, bool[] cancel);
		void FireSetCookie(string name, string value, string expires, string domain, string path, bool secure);
		void FireStatus(string httpVersion, int statusCode, string description);
		void FireLog(int logLevel, string message, string logType);
		void FireCharacters(string characters);
		void FireComment(string text);
		void FireEndElement(string uri, string localName, string qname, bool recursing);
		void FireEndPrefixMapping(string prefix);
		void FireEndTransfer(int direction);
		void FireError(int errorCode, string description);
		/// <summary>
		/// replacement is an array rather than a plain string like the other parameters here, so
		/// this member can return a value from the handler to the caller.
		/// </summary>
		void FireEvalEntity(string name, string[] replacement);
		void FireIgnorableWhitespace(string whitespace);
		void FireMeta(string text);
		void FirePI(string text);
		void FireSpecialSection(string startText, string endText);
		void FireStartElement(string uri, string localName, string qname, bool recursing);
		void FireStartPrefixMapping(string prefix, string uri);
		void FireStartTransfer(int direction);
		/// <summary>
		/// bytesTransferred is a long, so running totals above int.MaxValue (2,147,483,647) still
		/// fit. percentDone stays an int.
		/// </summary>
		void FireTransfer(int direction, long bytesTransferred, int percentDone, byte[] text);
	}
	/// <summary>
	/// dHP extends dHc. dHk and dHW build on it, so adding a member here adds it to every
	/// implementer of those interfaces as well.
	/// </summary>
	internal interface dHP : dHc
	{
		// These methods are required in order to fire the associated events.
		void FireEndTransfer(int direction);
		void FireError(int errorCode, string description);
		void FireHeader(string field, string value);
		void FireLog(int logLevel, string message, string logType);
		/// <summary>
		/// This FireProgress takes two long counts and an int. dHd and dQL each declare
		/// FireProgress(int), so a class implementing dHP together with either of them needs two
		/// separate overloads.
		/// </summary>
		void FireProgress(int direction, long bytesTransferred, long total, int percentDone);
		void FireStartTransfer(int direction);
		void FireTransfer(int direction, long bytesTransferred, int percentDone, byte[] text);
	}
	/// <summary>
	/// dHQ has no base interface. Three of its eleven members return Task; a caller must await
	/// those tasks to observe their completion and any exception they carry. The void members give
	/// the caller nothing to await.
	/// </summary>
	internal interface dHQ
	{
		// These methods are required in order to fire the associated events.
		System.Threading.Tasks.Task jH (int transferred, string textReceived);

		void jD (string metaName, int charset, string description);
		/// <summary>
		/// jG has the same parameter list and return type as jH, so the two are told apart only by
		/// name.
		/// </summary>
		System.Threading.Tasks.Task jG (int transferred, string textReceived);
		void FireError (int errorCode, string description);

		void jC (int logLevel, string message, string logType);

		void BZ (long bytesTransferred);

		void BI (long bytesTransferred);

		System.Threading.Tasks.Task K (long bytesTransferred, byte[] text, int textLength, int eol);

		void BK (long operationIdleTime);

		void BL (string totalIdleTime);

		void r (byte[] httpHeaders, string responseURL, string mediaType, string charSet, bool[] cancel);

	}
	/// <summary>
	/// dHS adds three members to the two it inherits from dHc.
	/// </summary>
	internal interface dHS : dHc
	{
		// These methods are required in order to fire the associated events.
		void V(string field, int statusCode, string description);
		void U(int statusCode, string responseText);
		void j(int logLevel, string message);
	}
	/// <summary>
	/// dHT extends dHc. Its FireConnected and FireDisconnected take (int, string), the same
	/// parameter lists used by dHV, dHe, dHy, dQH, dQN, dQc and dQk.
	/// </summary>
	internal interface dHT : dHc
	{
		// These methods are required in order to fire the associated events.
		void FireConnectionStatus(string connectionEvent, int statusCode, string description);
		void FireConnected(int statusCode, string description);
		void FireDisconnected(int statusCode, string description);
		void FireReadyToSend();
		void FireError(int errorCode, string description);
		/// <summary>
		/// The cancel parameter here is an int array, not the bool[] used by most other interfaces,
		/// so the handler stores an int in it.
		/// </summary>
		void FireMessageIn(string fromAddress, string toAddress, string subject, string date, int encoding, int flags, int size, string messageID, int[] cancel);
		void FireMessageStatus(string messageID, int recipientNum, int statusCode, string description);
		/// <summary>
		/// This FirePITrail takes raw bytes plus several int and string values. dHa, dHx, dQB, dQF,
		/// dQa and dQr declare FirePITrail(int, string) instead, so a class implementing dHT
		/// alongside any of those needs both overloads.
		/// </summary>
		void FirePITrail(int direction, byte[] data, int dataLength, int piOffset, string piName, string piDesc, int qdCount);
	}
	/// <summary>
	/// dHV extends dHc. Apart from FireEntity, FireEntry and FireProperty, its members match
	/// signatures found in dHN and dQN, so one class can share those methods across these
	/// interfaces.
	/// </summary>
	internal interface dHV : dHc
	{
		// These methods are required in order to fire the associated events.
		void FireEntity(string name);
		void FireEntry(string uri, string title, string summary, string className);
		void FireProperty(string name, string value, bool anyProp);
		void FireConnected(int statusCode, string description);
		void FireDisconnected(int statusCode, string description);
		void FireEndTransfer(int direction);
		void FireError(int errorCode, string description);
		void FireHeader(string field, string value);
		void FireSetCookie(string name, string value, string expires, string domain, string path, bool secure);
		void FireStartTransfer(int direction);
		void FireStatus(string httpVersion, int statusCode, string description);
		void FireLog(int logLevel, string message, string logType);
		void FireTransfer(int direction, long bytesTransferred, int percentDone, byte[] text);
	}
	/// <summary>
	/// dHW inherits from dHk and from dHP. dHk already extends dHP and dHc, so naming dHP again
	/// adds no members; the implementer supplies the union of all of them once, plus
	/// FireFragmentComplete.
	/// </summary>
	internal interface dHW : dHk, dHP
	{
		// These methods are required in order to fire the associated events.
		void FireFragmentComplete(int connectionId, int eod, bool[] cancel);
	}
	/// <summary>
	/// dHa extends dHc. It is the only interface here that declares FireMessageList.
	/// </summary>
	internal interface dHa : dHc
	{
		// These methods are required in order to fire the associated events.
		void FireConnectionStatus(string connectionEvent, int statusCode, string description);
		void FireHeader(string field, string value);
		void FireMessageList(int messageID, string messageIDString, int messageSize);
		void FirePITrail(int direction, string trail);
		void FireStartTransfer(int direction);
		/// <summary>
		/// This FireTransfer takes an extra bool after the bytes, so its signature differs from the
		/// four-argument FireTransfer in dHN, dHP and others. A class implementing dHa together
		/// with one of those needs both overloads.
		/// </summary>
		void FireTransfer(int direction, long bytesTransferred, int percentDone, byte[] textB, bool eom);
		void FireEndTransfer(int direction);
		void FireError(int errorCode, string description);
	}
	/// <summary>
	/// dHc is the base interface of many callback interfaces here. A change to either of its
	/// members changes what every derived interface, including indirect ones such as dHW, requires
	/// of its implementers.
	/// </summary>
	internal interface dHc
	{
		// These methods are required in order to fire the associated events.
		void FireSSLStatus(string message);
		/// <summary>
		/// dQe declares a FireSSLServerAuthentication that takes a connection ID and a port first.
		/// A class implementing both dHc and dQe therefore needs two overloads.
		/// </summary>
		void FireSSLServerAuthentication(byte[] certEncoded, string certSubject, string certIssuer, string status, bool[] accept);
	}
	/// <summary>
	/// dHd has no base interface. Its FireProgress takes a single int, unlike the four-argument
	/// form in dHP.
	/// </summary>
	internal interface dHd
	{
		// These methods are required in order to fire the associated events.
		void FireError(int errorCode, string description);
		void FireProgress(int progress);
	}
	/// <summary>
	/// dHe extends dHc. Its members other than FireReturnURL and FireLaunchBrowser have the same
	/// signatures as the twelve members of dQN.
	/// </summary>
	internal interface dHe : dHc
	{
		// These methods are required in order to fire the associated events.
		void FireReturnURL(string url, string method, string[] fields, string[] values);
		/// <summary>
		/// Both url and postData are arrays rather than strings, which gives the handler a way to
		/// hand changed values back to the caller.
		/// </summary>
		void FireLaunchBrowser(string[] url, string[] postData);
		void FireConnected(int statusCode, string description);
		void FireConnectionStatus(string connectionEvent, int statusCode, string description);
		void FireDisconnected(int statusCode, string description);
		void FireEndTransfer(int direction);
		void FireError(int errorCode, string description);
		void FireHeader(string field, string value);
		void FireRedirect(string location, bool[] cancel);
		void FireSetCookie(string name, string value, string expires, string domain, string path, bool secure);
		void FireStatus(string httpVersion, int statusCode, string description);
		void FireLog(int logLevel, string message, string logType);
		void FireStartTransfer(int direction);
		void FireTransfer(int direction, long bytesTransferred, int percentDone, byte[] text);
	}
	/// <summary>
	/// dHg declares two members named h that differ in their parameter lists. The second has
	/// exactly the parameter types of dHc's FireSSLServerAuthentication but a different name, so an
	/// implementer must provide both.
	/// </summary>
	internal interface dHg : dHc
	{
		// These methods are required in order to fire the associated events.
		void h(byte[] bytes, int offset, int len);
		/// <summary>
		/// t has the same parameter list as the first h, so the two are told apart only by name.
		/// </summary>
		void t(byte[] bytes, int offset, int len);
		void f();
		void g();
		void O(int posted, string contentType);
		void h(byte[] certEncoded, string certSubject, string certIssuer, string status, bool[] accept);
	}
	/// <summary>
	/// dHk extends both dHP and dHc, so implementers provide dHP's seven members and dHc's two
	/// members in addition to the five declared here.
	/// </summary>
	internal interface dHk : dHP, dHc
	{
		// These methods are required in order to fire the associated events.
		void FireBucketList(string bucket, string ownerId, string ownerName, string createDate);
		void FireMetadataList(string metaHeader, string metaValue);
		/// <summary>
		/// fileSize is a long, as is partSize in FirePartList, so values above int.MaxValue fit.
		/// </summary>
		void FireObjectList(string key, string eTag, string version, long fileSize, string modDate, string storageClass, string ownerId, string ownerName, string displayName, bool isDeleteMarker, bool isLatestVersion);
		void FirePrefixList(string commonPrefix, string owner);
		void FirePartList(int partNumber, string eTag, string version, long partSize, string modDate, string ownerId, string ownerName);
	}
	/// <summary>
	/// dHo has no base interface. Its six members take either an int followed by a string, a
	/// leading token string, or a byte array with a bool.
	/// </summary>
	internal interface dHo
	{
		// These methods are required in order to fire the associated events.
		void O(int responseCode, string responseText);
		void U(string token, int responseCode, string responseText);
		void k(int responseCode, string responseText);
		void B(int responseCode, string responseText);
		void e(byte[] bytes, bool eol);
		void V(byte[] bytes, bool eol);
	}
	/// <summary>
	/// dHr declares two overloads of h, (string, int, string) and (int, string). Any new member
	/// named h must use a parameter list distinct from both.
	/// </summary>
	internal interface dHr
	{
		// These methods are required in order to fire the associated events.
		void g(int responseCode, string responseText);
		void h(string token, int responseCode, string responseText);
		void h(int responseCode, string responseText);
		void C(int responseCode, string responseText);
		void i(byte[] bytes, bool eol);
		void D(byte[] bytes, bool eol);
	}
	internal interface dHu
	{
		// These methods are required in order to fire the associated events.
		void MM(string iD, string name);
		void U(int entryRank, string entryID, string entryText, string description, string sN, string fQDN, string mACAddress, string vendorKey, string lastReported, string registration);
	}
	/// <summary>
	/// dHx declares the same six members as dQa, plus FireExpand, so one class can implement both
	/// interfaces with a single set of shared methods.
	/// </summary>
	internal interface dHx : dHc
	{
		// These methods are required in order to fire the associated events.
		void FireConnectionStatus(string connectionEvent, int statusCode, string description);
		void FireExpand(string items);
		void FirePITrail(int direction, string trail);
		void FireStartTransfer(int direction);
		void FireTransfer(int direction, long bytesTransferred, int percentDone, byte[] text);
		void FireEndTransfer(int direction);
		void FireError(int errorCode, string description);
	}
	/// <summary>
	/// dHy has the same twelve member signatures as dQN, plus the two OPML members.
	/// </summary>
	internal interface dHy : dHc
	{
		// These methods are required in order to fire the associated events.
		void FireConnected(int statusCode, string description);
		void FireConnectionStatus(string connectionEvent, int statusCode, string description);
		void FireDisconnected(int statusCode, string description);
		void FireHeader(string field, string value);
		void FireRedirect(string location, bool[] cancel);
		void FireSetCookie(string name, string value, string expires, string domain, string path, bool secure);
		void FireStatus(string httpVersion, int statusCode, string description);
		void FireLog(int logLevel, string message, string logType);
		void FireStartTransfer(int direction);
		void FireTransfer(int direction, long bytesTransferred, int percentDone, byte[] text);
		void FireEndTransfer(int direction);
		void FireError(int errorCode, string description);
		void FireOPMLHeader(string field, string value);
		/// <summary>
		/// isComment and isBreakpoint are passed as strings, not bools, so any test on them is a
		/// string comparison.
		/// </summary>
		void FireOPMLOutline(int level, string outlineDescription, string outlineURL, string created, string htmlUrl, string isComment, string isBreakpoint, string category, string scriptingLanguage, string scriptingModule);
	}
	/// <summary>
	/// dHz has no base interface and is itself the base of dQQ, dQo and dQy. Its FireSSLStatus
	/// takes a connection ID first, so it is a different overload from dHc's FireSSLStatus(string).
	/// </summary>
	internal interface dHz
	{
		// These methods are required in order to fire the associated events.
		void FireSSLClientAuthentication(string caList, byte[] certEncoded, string certIssuer, string certSubject, string certStoreType, bool[] send);
		void FireSSLStatus(string connectionID, string message);
		/// <summary>
		/// sslStatusCode, certSubject, certIssuer and statusString are arrays, while connectionID,
		/// serverHost and cipherSuite are plain strings. Only the array parameters can carry values
		/// back to the caller.
		/// </summary>
		void FireSSLConnectionRequest(string connectionID, string serverHost, string cipherSuite, int[] sslStatusCode, string[] certSubject, string[] certIssuer, string[] statusString);
	}
	/// <summary>
	/// dQB declares exactly the same six members as dQa and extends the same base.
	/// </summary>
	internal interface dQB : dHc
	{
		void FireConnectionStatus(string connectionEvent, int statusCode, string description);
		void FireError(int errorCode, string description);
		void FirePITrail(int direction, string trail);
		void FireStartTransfer(int direction);
		void FireTransfer(int direction, long bytesTransferred, int percentDone, byte[] text);
		void FireEndTransfer(int direction);
	}
	/// <summary>
	/// dQF declares the same six members as dQa, plus FireDirList.
	/// </summary>
	internal interface dQF : dHc
	{
		// These methods are required in order to fire the associated events.
		void FireConnectionStatus(string connectionEvent, int statusCode, string description);
		/// <summary>
		/// size is a long, so entries above int.MaxValue bytes are representable.
		/// </summary>
		void FireDirList(string dirEntry, string shortDirEntry, bool isDir, long size, string date);
		void FirePITrail(int direction, string trail);
		void FireStartTransfer(int direction);
		void FireTransfer(int direction, long bytesTransferred, int percentDone, byte[] text);
		void FireEndTransfer(int direction);
		void FireError(int errorCode, string description);
	}
	/// <summary>
	/// dQH extends dHc. It shares most of its signatures with dQN but has no FireHeader or
	/// FireSetCookie.
	/// </summary>
	internal interface dQH : dHc
	{
		// These methods are required in order to fire the associated events.
		void FireConnected(int statusCode, string description);
		void FireConnectionStatus(string connectionEvent, int statusCode, string description);
		void FireDisconnected(int statusCode, string description);
		void FireEndTransfer(int direction);
		void FireError(int errorCode, string description);
		void FireLog(int logLevel, string message, string logType);
		void FireRedirect(string location, bool[] cancel);
		void FireStatus(string httpVersion, int statusCode, string description);
		void FireStartTransfer(int direction);
		void FireTransfer(int direction, long bytesTransferred, int percentDone, byte[] text);
		/// <summary>
		/// FireMessageIn here takes (bool, int), a different parameter list from dHT's
		/// nine-argument FireMessageIn. A class implementing both interfaces needs two overloads.
		/// </summary>
		void FireMessageIn(bool delivered, int size);
	}
	internal interface dQI
	{
		// These methods are required in order to fire the associated events.
		void R(int statusCode, string description);
		void L(int statusCode, string description);
		void g(int statusCode, string description, string messageId);
	}
	/// <summary>
	/// dQJ has no base interface. Its FireError and FireLog match the signatures used by dHN and
	/// dHP.
	/// </summary>
	internal interface dQJ
	{
		// These methods are required in order to fire the associated events.
		void FireCertChain(byte[] certEncoded, string certSubject, string certBinaryThumbprint, string certHexThumbprint, int valid, int tag);
		void FireCertList(byte[] certEncoded, string certSubject, string certIssuer, string certStore, bool hasPrivateKey);
		void FireKeyList(string containerName, int provType, string provName, int keyType);
		void FireError(int errorCode, string description);
		void FireStoreList(string storeName);
		void FireLog(int logLevel, string message, string logType);
	}
	internal interface dQL
	{
		// These methods are required in order to fire the associated events.
		void FireProgress(int bytesTransferred);
		void FireError(int errorCode, string description);
		/// <summary>
		/// This FireHeader takes (int, string, byte[]), unlike the (string, string) FireHeader
		/// declared in dHN, dHP and others.
		/// </summary>
		void FireHeader(int rawHeaderLength, string rawHeader, byte[] contents);
	}
	/// <summary>
	/// dQM's single member returns Task, so a caller must await it to see completion or failure.
	/// </summary>
	internal interface dQM
	{
		// These methods are required in order to fire the associated events.
		System.Threading.Tasks.Task O (byte[] bytes, int offset, int len);
	}
	/// <summary>
	/// dQN extends dHc. All twelve of its members also appear in dHe and dHy with identical
	/// signatures.
	/// </summary>
	internal interface dQN : dHc
	{
		// These methods are required in order to fire the associated events.
		void FireConnected(int statusCode, string description);
		void FireConnectionStatus(string connectionEvent, int statusCode, string description);
		void FireDisconnected(int statusCode, string description);
		void FireEndTransfer(int direction);
		void FireError(int errorCode, string description);
		void FireHeader(string field, string value);
		void FireLog(int logLevel, string message, string logType);
		void FireRedirect(string location, bool[] cancel);
		void FireSetCookie(string name, string value, string expires, string domain, string path, bool secure);
		void FireStatus(string httpVersion, int statusCode, string description);
		void FireStartTransfer(int direction);
		void FireTransfer(int direction, long bytesTransferred, int percentDone, byte[] text);
	}
	/// <summary>
	/// dQP has no base interface. FireRequestComplete and FireDNSCacheEntry are declared only here.
	/// </summary>
	internal interface dQP
	{
		// These methods are required in order to fire the associated events.
		void FireError(int errorCode, string description);
		void FireRequestComplete(int requestID, int resultType, string resultString);
		void FireDNSCacheEntry(string name, int type, int IPVersion, int ttl, string IP, string targetHost, string arecord);
	}
	/// <summary>
	/// dQQ extends dHz and declares four overloads of V and two of S, each with a distinct
	/// parameter list. A new overload that repeats an existing list would not compile.
	/// </summary>
	internal interface dQQ : dHz
	{
		// These methods are required in order to fire the associated events.
		void b(string connectionID, int state, string message);
		void U(string connectionID, int eventCode, string name, string description);
		void C(string connectionID, int status, string description);
		void j(string connectionID, string directory, string fileName, string[] shareData);
		void h(string connectionID, string defaultName, string fileWritten, bool overwritten, int[] cancel, string[] cancelMsg);
		void k(string connectionID, string directory, bool recursive, int[] cancel, string[] cancelMsg);
		void V(string connectionID, string directory, string fileName, bool recursive, string[] shareName, string[] cancelMsg, int[] status, string[] errorMsg);
		void B(string connectionID, string peer, bool recursive, int[] cancel, string[] cancelMsg);
		void e(string connectionID, string peer, bool recursive, int[] cancel, string[] cancelMsg);
		void V(string connectionID, string shareName, long fileSize, bool overwritten, string[] peers, int[] cancel, string[] cancelMsg);
		void t(string connectionID, string shareName, bool forCopy, string[] peers, int[] cancel, string[] cancelMsg);
		void Y(string connectionID, string shareName, bool forCopy, string[] peers, int[] cancel, string[] cancelMsg);
		void g(string connectionID, string shareName, string path, bool forCopy, int[] cancel, string[] cancelMsg);
		void O(string connectionID, string fileName, long fileSize, bool finished, bool overwritten, bool known, string[] peers, int[] cancel, string[] cancelMsg);
		void S(string connectionID, string peer, int statusCode, string description, string fileName, string[] shareName, string[] shareData, bool[] cancel);
		void V(string shareName);
		void S(string shareName);
		void J(string shareName, int status, bool[] cancel);
		void w(string shareName, string fullPath, int status);
		void V(string shareName, string peer, int position, long count, byte[] chunk);
		void f(string shareName, string peer, int position, int count, string errorMessage);
	}
	/// <summary>
	/// dQS extends dQW and adds Q. Q's description parameter is a string array, so Q's signature
	/// differs from FireError(int, string).
	/// </summary>
	internal interface dQS : dQW
	{
		void Q (int errorCode, string[] description);
	}
	/// <summary>
	/// dQT extends dHc. It declares two overloads of F, one taking (int) and one taking six
	/// parameters. B and C share the parameter list (int, string) and are told apart only by name.
	/// </summary>
	internal interface dQT : dHc
	{
		// These methods are required in order to fire the associated events.
		void P(int statusCode, string description);
		void c(string connectionEvent, int statusCode, string description);
		void C(int errorCode, string description);
		void F(int direction);
		void B(int errorCode, string description);
		void X(string header, string value);
		void U(string location, bool[] cancel);
		void F(string name, string value, string expires, string domain, string path, bool secure);
		void y(string httpVersion, int statusCode, string description);
		void u(string message);
		void q(string message);
		void w(string message);
		void d(string message);
		void N(int direction);
		void V(int direction, long bytesTransferred, int percentDone, byte[] text);
	}
	/// <summary>
	/// dQV has no base interface. It declares two overloads of O, (int, string) and (string).
	/// </summary>
	internal interface dQV
	{
		// These methods are required in order to fire the associated events.
		void t(string commandName, int resultCode, int respCodeLen, string respMessage);
		void V(byte[] byteBuffer, string mediaType, int byteCount);
		void n(string line, int respCodeLen, int pos, string respMessage);
		void O(int logLevel, string message);
		void f(string mailbox, int uidValidity, byte[] mailboxID, string name, string attributes, string quota, bool[] cancel);
		void S(int resultCode, string partNumber, string partMimeType);
		void O(string partNumber);
	}
	/// <summary>
	/// dQW has no base interface and is the base of dQS. Members added here must also be
	/// implemented by every dQS implementer.
	/// </summary>
	internal interface dQW
	{
		// These methods are required in order to fire the associated events.
		void FireError(int errorCode, string description);
		void FireCharacters(string chars);
		void FireEndElement(string tag);
		void FireIgnorableWhitespace(string whitespace);
		void FireStartElement(string tag);
		void FireJSON(string title);
		void FireStartDocument();
		void FireEndDocument();
	}
	/// <summary>
	/// dQa extends dHc and has the same member set as dQB.
	/// </summary>
	internal interface dQa : dHc
	{
		// These methods are required in order to fire the associated events.
		void FireConnectionStatus(string connectionEvent, int statusCode, string description);
		void FireError(int errorCode, string description);
		void FirePITrail(int direction, string trail);
		void FireStartTransfer(int direction);
		void FireTransfer(int direction, long bytesTransferred, int percentDone, byte[] text);
		void FireEndTransfer(int direction);
	}
	/// <summary>
	/// dQc's FireError names its parameters resultCode and diagnosticMessage, but the types (int,
	/// string) match FireError elsewhere, so one method can serve both.
	/// </summary>
	internal interface dQc : dHc
	{
		// These methods are required in order to fire the associated events.
		void FireConnected(int statusCode, string description);
		void FireConnectionStatus(string connectionEvent, int statusCode, string description);
		void FireDisconnected(int statusCode, string description);
		void FireError(int resultCode, string diagnosticMessage);
		void FireResult(int resultCode, string diagnosticMessage, int responseLength, string responseString);
		void FireSearchComplete(int resultCode, string diagnosticMessage, int searchResponseLength, string searchResponse);
		void FirePITrail(int direction, string trail, string label);
		/// <summary>
		/// FireSearchPage is the only member of dQc with a cancel array.
		/// </summary>
		void FireSearchPage(int resultCode, string diagnosticMessage, int byteSize, string data, bool[] cancel);
		void FireSearchResult(int byteSize, string data);
		void FireSearchResultReference(int byteSize, string data);
		void FireExtendedResponse(int byteSize, string data, int resultCode, string responseOID, string diagnosticMessage, byte[] trailer);
		void FireGroupList(string distinguishedName, string name, string description);
		void FireUserList(string distinguishedName, string name, string displayName, string firstName, string phone);
		void FireComputerList(string distinguishedName, string name, string displayName, int osType, string description);
	}
	internal interface dQd
	{
		void jv (byte[] b, int off, int len);
		byte[] pQ ();
		long pE();
	}
	/// <summary>
	/// dQe has no base interface. Its SSL members carry a connection ID and a server port, so they
	/// are distinct overloads from the SSL members of dHc and dHz.
	/// </summary>
	internal interface dQe
	{
		// These methods are required in order to fire the associated events.
		void FireError(int errorCode, string description);
		void FireResponse(int respCode, string responseStr, int portMin, string propName, bool append);
		void FireLog(int logLevel, string message, string logType);
		void FireSSLServerAuthentication(string connectionId, int serverPort, byte[] certEncoded, string certSubject, string certIssuer, string status, bool[] accept);
		void FireSSLStatus(string connectionId, int serverPort, string message);
	}
	internal interface dQg
	{
		// These methods are required in order to fire the associated events.
		void FireDataIn(byte[] text, string address, int port);
		void FireError(int errorCode, string description);
		void FireReadyToSend();
	}
	internal interface dQk : dHc
	{
		// These methods are required in order to fire the associated events.
		void FireConnected(int statusCode, string description);
		void FireConnectionStatus(string connectionEvent, int statusCode, string description);
		void FireDataIn(byte[] text, bool eolDetected);
		void FireDisconnected(int statusCode, string description);
		void FireError(int errorCode, string description);
		void FireReadyToSend();
	}
	/// <summary>
	/// dQo extends dHz and declares two overloads of f that differ by a trailing string parameter.
	/// </summary>
	internal interface dQo : dHz
	{
		// These methods are required in order to fire the associated events.
		void f(string connectionId, int state, string message, string type);
		void R(string connectionId, int respCode, string respText);
		void L(string connectionId, int respCode, bool[] cancel);
		void W(string connectionId, byte[] message, bool eolDetected);
		void f(string connectionId, int readyState, string message);
		void m(string connectionId, int deliveryStatus, string messageId);
		void G(string connectionId, string fromName, string fromEmail);
		void g(string connectionId, string toName, string toEmail, string failureReason);
		void U(string connectionId, string keyHash, string dKIMAlgorithm, string bodyHash, bool[] valid);
		void j(string connectionId, string keyHash, string spFType, string spFResult, string[] identityScope);
		void b(string connectionId, string keyHash, string mark, string authResultHeader, string aRType, string result, bool[] valid);
	}
	/// <summary>
	/// dQr extends dHc. Its FireTransfer takes the text as a string rather than bytes, so it is a
	/// separate overload from the byte[] versions.
	/// </summary>
	internal interface dQr : dHc
	{
		// These methods are required in order to fire the associated events.
		void FireConnectionStatus(string connectionEvent, int statusCode, string description);
		void FireHeader(string field, string value);
		void FireMailboxACL(string mailbox, string userName, string rights);
		void FireMailboxList(string mailbox, string folders, string flags);
		/// <summary>
		/// flags is a long here, not an int.
		/// </summary>
		void FireMessageInfo(string uID, string subject, string from, string to, string cc, long flags);
		void FireMessagePart(string uID, long number, string parent, string mimeType, string description, string id, string disposition, string fileName, string extra);
		void FirePITrail(int direction, string trail);
		void FireStartTransfer(int direction);
		void FireTransfer(int direction, long bytesTransferred, int percentDone, string text);
		void FireEndTransfer(int direction);
		void FireError(int errorCode, string description);
		void FireIdleInfo(string serverID, bool[] cancel);
	}
	/// <summary>
	/// dQu has no base interface. It declares two overloads each of h and b with distinct parameter
	/// lists.
	/// </summary>
	internal interface dQu
	{
		// These methods are required in order to fire the associated events.
		void h(string messageId, string lsubEntry, int number, int size, string messageHeaders);
		void h(string dialogId, int rtCode, bool[] cancel);
		void R(string serverId, byte[] capabilityList);
		void t(string dialogId, int rtCode, string inResponseTo);
		void Y(string messageId, int rtCode, string inResponseTo);
		void b(string dialogId, byte[] challenge, string realm, string nonce, string qOP, bool[] cancel);
		void b(string commandId, int rtCode, string message, string line);
		void L(string messageId, string headers);
	}
	/// <summary>
	/// dQx has no base interface. Three of its ten members return Task and must be awaited by
	/// callers to observe completion.
	/// </summary>
	internal interface dQx
	{
		// These methods are required in order to fire the associated events.
		void BM (string response);
		System.Threading.Tasks.Task py (string propertyName);
		void pB (string responseString);
		System.Threading.Tasks.Task pp (string propertyName);
		void FireError(int responseCode, string responseText);
		void By(string response);
		void pE (string propertyName);
		void BL ();
		void BZ ();
		System.Threading.Tasks.Task pU ();
	}
	/// <summary>
	/// dQy extends dHz. Several of its members take an address string first, which separates them
	/// from the same-named members elsewhere.
	/// </summary>
	internal interface dQy : dHz
	{
		// These methods are required in order to fire the associated events.
		void FireConnected(string address, int port, string result);
		void FireConnectionRequest(string address, int port, bool[] accept);
		void FireDataIn(string address, byte[] chunk, bool truncated);
		void FireDisconnected(string address, int port, string result);
		/// <summary>
		/// The leading address string makes this FireError (string, int, string), a different
		/// overload from FireError(int, string).
		/// </summary>
		void FireError(string address, int errorCode, string description);
		void FireReadyToSend(string address);
	}
	/// <summary>
	/// dQz has no base interface. FireResponse here takes eight parameters, so it does not match
	/// the FireResponse in dQe or eeJ.
	/// </summary>
	internal interface dQz
	{
		// These methods are required in order to fire the associated events.
		void FireError (int errorCode, string description);
		void FireResponse (int requestId, string idHeader, string messageType, int numCookies, int numCrowdControlPages, int refresh, string location, bool rejected);
	}
	internal interface dTx {
		void CH(int p0);
		void CS(bool p0);
		void Cx(dTr p0);
		System.Threading.Tasks.Task Cv(dTr p0);
		void Qv();
		System.Threading.Tasks.Task QH();
		void CO(bool p0);
		void I(byte[] p0, int p1, int p2);
		System.Threading.Tasks.Task Bj(byte[] p0, int p1, int p2);
		void yC(int p0);
		void QG();
		System.Threading.Tasks.Task Qr();
		void yD();
		void CG(string p0);
		void Cr(long p0);
	}
	internal interface dWJ { void yf(byte[] p0,int p1,int p2);}
	internal interface dWP : dkc {
		void EG(int description, string[] token);
	}
	/// <summary>
	/// dWd extends dWJ and adds CT, which takes a dWJ. Any dWd implementer is itself a dWJ and can
	/// therefore be passed to CT.
	/// </summary>
	internal interface dWd : dWJ { void CT(dWJ p0);}
	internal interface dWe {
		void Ef(long p0, int p1);
	}
	/// <summary>
	/// dWk declares the same three parameter lists as eVI, (byte[]), (byte[]) and (int, string),
	/// under different names.
	/// </summary>
	internal interface dWk {
		void px(byte[] p0);
		void pv(byte[] p0);
		void Mp(int p0, string p1);
	}
	/// <summary>
	/// dWy overloads h, t, Y, g, i and m, two forms each. A new member reusing one of these names
	/// must have a distinct parameter list.
	/// </summary>
	internal interface dWy {
		void U(byte[] p0, string p1, long p2, int p3);
		void h(string[] p0, bool[] p1);
		void t(int p0, bool[] p1);
		void h(int p0);
		void Y(int p0, string p1);
		void t(string p0);
		void Y(string p0);
		void j(string p0, string p1, string p2, bool p3);
		void g(string p0);
		void g(string p0, string[] p1);
		void i(string p0);
		void m(string p0);
		void s(string p0);
		void i(string p0, string p1);
		void M(string p0, string p1, string p2, bool p3);
		void m(string p0, string p1);
	}
	/// <summary>
	/// dkL's single member has the same parameter list (long, int) as dWe's Ef but a different
	/// name, so a class implementing both needs two methods.
	/// </summary>
	internal interface dkL { void EI(long p0, int p1);}
	/// <summary>
	/// Any method that takes one object and returns object can be bound to dIM. Value types passed
	/// through it are boxed.
	/// </summary>
	internal delegate Object dIM(Object o);
	/// <summary>
	/// BM and BN share the parameter list (byte[], int, int), and BN returns a Task. CK and QL are
	/// the only members here that return a value, a bool.
	/// </summary>
	internal interface dxJ {
		void Ca(bool p0);
		void BM(byte[] p0, int p1, int p2);
		System.Threading.Tasks.Task BN(byte[] bytes, int offset, int len);
		void Cf(int p0);
		void Qa();
		System.Threading.Tasks.Task Qf();
		void QI();
		void CI(string p0);
		bool CK(string p0);
		void QK();
		bool QL();
	}
	internal interface dxW {
		string[] GetDescriptiveProps();
		bool GetShouldSerialize();
	}
	/// <summary>
	/// DD returns dzI, so the caller receives an object of the same interface type, which may or
	/// may not be the same instance.
	/// </summary>
	internal interface dzI {
		void TB(string p0);
		void Ma(byte[] p0, int p1, int p2, bool p3);
		void DE();
		byte[] DQ();
		dzI DD();
	}
	/// <summary>
	/// x takes CipherMode and PaddingMode from System.Security.Cryptography, along with an encrypt
	/// flag. NU is the only one of the five block members that returns void.
	/// </summary>
	internal interface dzL {
		void x(string p0, byte[] p1, byte[] p2, bool encrypt, System.Security.Cryptography.CipherMode mode, System.Security.Cryptography.PaddingMode padding, string chain);
		byte[] ML(byte[] p0, int p1, int p2, bool last);
		byte[] MZ(byte[] p0, int p1, int p2, bool last);
		void NU(byte[] p0, int p1, byte[] p2, bool last);
		byte[] Nj(byte[] p0, int p1, int p2, bool last);
		byte[] NM(byte[] p0, int p1, int p2, bool last);
	}
	internal interface dzS {
		void Tj(dLH p0);
		void DB();
		dLH Dp();
		dLH TM(int p0);
		void Ty(int p0);
		byte[] TN(byte[] p0);
		bool EK(byte[] p0, byte[] p1);
		byte[] BE(byte[] p0, bool p1, byte[] p2);
		bool Mr(byte[] p0, byte[] p1, bool p2, byte[] p3);
		byte[] jD(dLH p0, int p1, byte[] p2, byte[] p3, byte[] p4);
		byte[] S(dLH p0, string p1, byte[] p2, byte[] p3, byte[] p4, byte[] p5, byte[] p6);
	}
	/// <summary>
	/// Implementers must provide TransformBlock, TransformFinalBlock, InputBlockSize,
	/// OutputBlockSize, CanTransformMultipleBlocks, CanReuseTransform and Dispose from
	/// ICryptoTransform and IDisposable, in addition to DO and TD.
	/// </summary>
	internal interface dzT : System.Security.Cryptography.ICryptoTransform, IDisposable {
		byte[] DO();
		void TD(byte[] p0); }
	internal interface eML {
		// These methods are required in order to fire the associated events.
		void FireDataIn (int altitude, int id, byte[] payload, int payloadOffset, string address);
		void FireError (int errorCode, string description);
		void FireReadyToSend ();
	}

	/// <summary>
	/// eMz has no base interface. FireIPPacket passes headerChecksum as a long and the DF and MF
	/// values as ints.
	/// </summary>
	internal interface eMz {
		// These methods are required in order to fire the associated events.
		void FireIPAddress (string address);
		void FireError (int errorCode, string description);
		void FireIPPacket (string address, int partnerPort, string hexSource, int id, int fragmentOffset, int fragmentFlag, int TTL, int protocol, int TOS, int DF, int MF, int packetType, byte[] packetData, long headerChecksum);
	}

	internal interface eVI {
		void xW(byte[] p0);
		void xS(byte[] p0);
		void DC(int p0, string p1);
	}
	internal interface eVr {
		long vp ();
	}

	/// <summary>
	/// eVy's f has the same parameter list as dWJ's yf, (byte[], int, int), but a different name.
	/// </summary>
	internal interface eVy {
		void f(byte[] p0,int p1,int p2);
	}
	/// <summary>
	/// eeH has no base interface. Its U, O, u and R members sit alongside the usual FireError(int,
	/// string).
	/// </summary>
	internal interface eeH {
		// These methods are required in order to fire the associated events.
		void FireError (int errorCode, string description);
		void U (int messageId, string fromAddress, string toAddress, bool received, string subject, string date, string messageID);
		void O (int status, int successfulRecipients);
		void u (byte[] to, string from, byte[] message, string sender, int dSNLevel, int dSNReturnType);
		/// <summary>
		/// hashcode is passed by ref, so the implementer can assign a different array and the
		/// caller's variable will then refer to it. smtpProperties is a non-generic Hashtable, so
		/// its keys and values come out as object and need casts.
		/// </summary>
		void R (byte[] from, string to, byte[] message, int dSNLevel, System.Collections.Hashtable smtpProperties, ref byte[] hashcode);
	}

	/// <summary>
	/// A C# struct without a StructLayout attribute gets sequential layout, so marshaling follows
	/// declaration order. Reordering, inserting or removing a field shifts the offsets of every
	/// later field.
	/// </summary>
	internal struct eeI {
		public IntPtr C;
		public int Q;
		/// <summary>
		/// ByValTStr with SizeConst 260 embeds a fixed 260-character buffer inline. The marshaler
		/// truncates longer strings and the terminator uses one slot, so at most 259 characters get
		/// through.
		/// </summary>
		[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 260)]
        public string xra;
		/// <summary>
		/// Same fixed inline buffer rule with 132 slots, so at most 131 characters get through.
		/// </summary>
		[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 132)]
        public string s;
        public int xrb;
        /// <summary>
        /// ByValArray with SizeConst 8 embeds exactly eight bytes inline. Marshaling to native
        /// throws an ArgumentException if b holds fewer elements.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 8)]
        public byte[] b;
        public int R;
        public int I;
        public int l;
        /// <summary>
        /// IntPtr is 4 bytes in a 32-bit process and 8 in a 64-bit one, so the offsets of the
        /// fields after it depend on the process bitness.
        /// </summary>
        public IntPtr xrc;
        /// <summary>
        /// Each eeS field (xrd, xre, xrf, xrg, xrh) is embedded by value, so any change to eeS's
        /// size changes eeI's size five times over.
        /// </summary>
        public eeS xrd;
        public eeS xre;
        public eeS xrf;
        /// <summary>
        /// By default, a bool in a marshaled struct becomes a four-byte Win32 BOOL rather than a
        /// single byte.
        /// </summary>
        public bool f;
        public eeS xrg;
        public eeS xrh;
        public int c;
        public int xri;
	}
	internal interface eeJ {
		// These methods are required in order to fire the associated events.
		void FireError(int errorCode, string description);
		void FireResponse(int respCode, string responseStr, string propName, int appendItem);
	}

	/// <summary>
	/// eeP holds five pointer-sized fields with no padding between them: 20 bytes in a 32-bit
	/// process and 40 bytes in a 64-bit one.
	/// </summary>
	internal struct eeP {
		public IntPtr f;
		public IntPtr g;
		public IntPtr I;
		public IntPtr U;
		public IntPtr j;
	}

    /// <summary>
    /// eeS embeds two eex values by value, so a change to eex alters the layout of eeS and, through
    /// it, of eeI.
    /// </summary>
    internal struct eeS {
        public IntPtr X;
        public eex F;
        public eex u;
        public int V;
	}

	/// <summary>
	/// eeT embeds eeW first, then two ints: 8 + 4 + 4 = 16 bytes. All fields are 4-byte aligned, so
	/// no padding is inserted.
	/// </summary>
	internal struct eeT
	{
		public eeW b;
		public int x;
		public int j;
	}

	/// <summary>
	/// Two ints in sequence give eeW a size of 8 bytes, which eeT embeds at offset 0.
	/// </summary>
	internal struct eeW {
		public int i;
		public int S;
	}
}
