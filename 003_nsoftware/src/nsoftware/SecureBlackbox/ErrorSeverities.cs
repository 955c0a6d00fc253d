/*
 * Declares int-backed enums with fixed numbers: ten server or client types each get the same
 * severity scale (info 0, warning 1, fatal 2), and one enum lists message signature kinds from 0
 * to 5.
 */
using System.Security.Cryptography;

namespace nsoftware.SecureBlackbox {
/// <summary>
/// Values rise with severity, so a test such as value &gt;= esWarning selects both warnings and
/// fatal errors.
/// </summary>
public enum HttpserverErrorSeverities : int {
  esInfo = 0,
  esWarning = 1,
  esFatal = 2,
}
/// <summary>
/// Zero is stUnknown, so a default-initialised value of this type reads as unknown rather than as a
/// real signature kind.
/// </summary>
public enum MessagesignerSignatureTypes : int {
  stUnknown = 0,
  stPKCS1Detached = 1,
  stPKCS7Detached = 2,
  stPKCS7Enveloping = 3,
  stPKCS7MACDetached = 4,
  stPKCS7MACEnveloping = 5,
}
/// <summary>
/// Same numbers as the other severity enums, but a distinct type, so converting between them needs
/// a cast through int.
/// </summary>
public enum OcspserverErrorSeverities : int {
  esInfo = 0,
  esWarning = 1,
  esFatal = 2,
}
public enum RestserverErrorSeverities : int {
  esInfo = 0,
  esWarning = 1,
  esFatal = 2,
}
public enum SamlidpserverErrorSeverities : int {
  esInfo = 0,
  esWarning = 1,
  esFatal = 2,
}
public enum SamlspserverErrorSeverities : int {
  esInfo = 0,
  esWarning = 1,
  esFatal = 2,
}
public enum TlsclientErrorSeverities : int {
  esInfo = 0,
  esWarning = 1,
  esFatal = 2,
}
public enum TlsserverErrorSeverities : int {
  esInfo = 0,
  esWarning = 1,
  esFatal = 2,
}
public enum TspserverErrorSeverities : int {
  esInfo = 0,
  esWarning = 1,
  esFatal = 2,
}
public enum WebdavserverErrorSeverities : int {
  esInfo = 0,
  esWarning = 1,
  esFatal = 2,
}
public enum WebsocketserverErrorSeverities : int {
  esInfo = 0,
  esWarning = 1,
  esFatal = 2,
}
}
