/*
 * Sealed parse error type whose constructors pass a numeric code and message, optionally with a
 * causing exception, to EngineException.
 */
using System;
namespace XmlEncryption
{
	internal sealed class ParseException : EngineException
	{
		internal ParseException(int code, string message) : base(code, message) {}

		internal ParseException(System.Exception innerException, int code, string message) : base(innerException, code, message) {}
	}
}
