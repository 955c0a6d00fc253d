/*
 * Declares HTTP-style callbacks together with XML-parsing callbacks for elements, characters,
 * whitespace, comments, processing instructions, special sections, prefix mappings and entity
 * evaluation. Vlz declares the same members signature for signature, but over Val.
 */
using System;

namespace norviNor {
  /// <summary>
  /// Combined HTTP and XML event contract that inherits ISslClientEvents.
  /// </summary>
  internal interface IXmlHttpEvents : ISslClientEvents {
    void FireConnected(int statusCode,String Description);
    void FireConnectionStatus(String connectionEvent,int statusCode,String Description);
    void FireDisconnected(int statusCode,String Description);
    void FireHeader(String field,String value);
    void FireRedirect(String location,bool[] accept);
    void FireSetCookie(String name,String value,String expires,String domain,String path,bool secure);
    void FireStatus(String httpVersion,int statusCode,String Description);
    void FireLog(int logLevel,String message,String logType);
    void FireCharacters(String value);
    void FireComment(String value);
    /// <summary>
    /// matched is a bool passed by value, so a handler cannot report back through it.
    /// </summary>
    void FireEndElement(String elem,String prefix,String uri,bool matched);
    void FireEndPrefixMapping(String prefix);
    void FireEndTransfer(int direction);
    void FireError(int errorCode,String Description);
    /// <summary>
    /// value is a String array, so a handler can place a string into an element for the raiser to
    /// read. Writing to an empty array throws.
    /// </summary>
    void FireEvalEntity(String name,String[] value);
    void FireIgnorableWhitespace(String value);
    void FireMeta(String value);
    void FirePI(String target);
    void FireSpecialSection(String type,String value);
    void FireStartElement(String elem,String prefix,String uri,bool matched);
    void FireStartPrefixMapping(String prefix,String uri);
    void FireStartTransfer(int direction);
    void FireTransfer(int direction,long bytesTransferred,int percentDone,byte[] text);
  }
}
