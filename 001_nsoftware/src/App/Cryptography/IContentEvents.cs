/*
 * Streaming parse callbacks: document start and end, element start and end, character data,
 * ignorable whitespace, raw JSON text and errors.
 */
namespace App.Cryptography{
public interface IContentEvents{void FireError(int errorCode ,string description);void FireCharacters(string text);void FireEndElement(string element);void FireIgnorableWhitespace(
string text);void FireStartElement(string element);void FireJSON(string text);void FireStartDocument();void FireEndDocument();}}
