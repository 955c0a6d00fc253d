/*
 * Sealed internal ArchiveException subclass whose two constructors pass a code, a message and,
 * optionally, an inner exception straight to the base.
 */
using System;

namespace XmlEncryption
{
internal sealed class RequestException : ArchiveException {
internal RequestException(int code, string message) : base(code, message) {
}
internal RequestException(System.Exception inner, int code, string message) : base(inner, code, message) {
}
	}
}
