/*
 * Sealed validation error type; each constructor hands code and message to EngineException, and
 * the second also passes an inner exception.
 */
using System;
namespace XmlEncryption
{
	internal sealed class ValidationException : EngineException
	{
		internal ValidationException(int code, string message) : base(code, message) {}

		internal ValidationException(System.Exception innerException, int code, string message) :
			base(innerException, code, message){}
	}
}
