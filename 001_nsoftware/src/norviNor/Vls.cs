/*
 * Declares error, document, element, text and JSON callbacks with the same signatures as XXn, and
 * has no base contract.
 */
using System;

namespace norviNor {
  internal interface Vls {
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
