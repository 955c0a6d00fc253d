/*
 * Sealed internal ArchiveException subclass that adds no members and hands the code, the message
 * and any inner exception to the base constructors.
 */
using System;

namespace XmlEncryption
{
internal sealed class ResponseException : ArchiveException {
internal ResponseException(int code, string message) : base(code, message) {
}
internal ResponseException(System.Exception inner, int code, string message) : base(inner, code, message) {
}
	}
}
