/*
 * Sealed internal ArchiveException subclass whose constructors forward the numeric code and
 * message, with or without a wrapped inner exception, unchanged to the base.
 */
using System;

namespace XmlEncryption
{
internal sealed class TransferException : ArchiveException {
internal TransferException(int code, string message) : base(code, message) {
}
internal TransferException(System.Exception inner, int code, string message) : base(inner, code, message) {
}
	}
}
