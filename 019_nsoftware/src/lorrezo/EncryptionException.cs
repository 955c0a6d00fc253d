/*
 * Declares a sealed exception that passes an error code and message, optionally with an inner
 * exception, to its base class.
 */
using System;
namespace lorrezo
{
internal sealed class EncryptionException : oin
{
#region Class Initialization
internal EncryptionException(int code,string message):base(code, message)
{
}

internal EncryptionException(Exception innerException,int code,string message):base(innerException, code, message)
{
}
#endregion
}
}
