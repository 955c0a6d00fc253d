/*
 * Sealed storage error type whose constructors forward code and message to EngineException, one
 * also wrapping the causing exception.
 */
using System;
namespace XmlEncryption
{
	internal sealed class StorageException : EngineException
	{
		internal StorageException(int code, string message) : base(code, message) {}

		internal StorageException(System.Exception innerException, int code, string message) : base(innerException, code, message) {}
	}
}
