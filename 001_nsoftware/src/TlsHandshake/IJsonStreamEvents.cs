/*
 * Same streaming parse callbacks as IContentEvents: document and element boundaries, character
 * data, whitespace, raw JSON text and errors.
 */
namespace TlsHandshake{
public interface IJsonStreamEvents{void FireError(int errorCode ,string description);void FireCharacters(string text);void FireEndElement(string element);void FireIgnorableWhitespace
(string text);void FireStartElement(string element);void FireJSON(string text);void FireStartDocument();void FireEndDocument();}}
