/*
 * Declares error, document, element, text and JSON callbacks with no base contract. XXf extends
 * it, and Vls repeats its signatures.
 */
using System;

namespace norviNor {
  internal interface XXn {
    void FireError(int errorCode,String Description);
    void FireCharacters(String value);
    void FireEndElement(String elem);
    void FireIgnorableWhitespace(String value);
    void FireStartElement(String elem);
    void FireJSON(String value);
    void FireStartDocument();
    void FireEndDocument();
  }
}
