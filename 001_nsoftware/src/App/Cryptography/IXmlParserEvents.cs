/*
 * Callback contract for an XML parser that can fetch documents over HTTP with TLS. Parsing
 * callbacks cover elements with namespace, QName and an empty flag, prefix mapping start and end,
 * character data, comments, processing instructions, meta text, special sections and ignorable
 * whitespace, while the HTTP callbacks mirror the other client interfaces.
 */
namespace App.Cryptography{
/// <summary>
/// FireEvalEntity gets a string array the handler can write a value into, and FireRedirect a bool
/// array that works the same way.
/// </summary>
public interface IXmlParserEvents:ISslEvents2{void FireConnected(int statusCode ,string description);void FireConnectionStatus(string connectionEvent ,int statusCode
,string description);void FireDisconnected(int statusCode ,string description);void FireHeader(string field ,string value);void FireRedirect(
string location ,bool[] accept );void FireSetCookie(string name ,string value ,string expires ,string domain ,string path ,bool secure);void FireStatus(
string HTTPVersion ,int statusCode ,string description);void FireLog(int logLevel ,string message ,string logType);void FireCharacters(string
 text);void FireComment(string text);void FireEndElement(string nameSpace ,string element ,string QName ,bool isEmpty);void FireEndPrefixMapping(
string prefix);void FireEndTransfer(int direction);void FireError(int errorCode ,string description);void FireEvalEntity(string entity ,string[] value
);void FireIgnorableWhitespace(string text);void FireMeta(string text);void FirePI(string text);void FireSpecialSection(string sectionId ,string
 text);void FireStartElement(string nameSpace ,string element ,string QName ,bool isEmpty);void FireStartPrefixMapping(string prefix ,string URI
);void FireStartTransfer(int direction);void FireTransfer(int direction ,long bytesTransferred ,int percentDone ,byte[] text);}}
