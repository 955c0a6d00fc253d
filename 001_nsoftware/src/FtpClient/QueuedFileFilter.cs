/*
 * Passes a name only when it ends with the .queued suffix, in any letter case.
 */
using FtpLogging;
using System;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Runtime.CompilerServices;
using System.Net.NetworkInformation;

namespace FtpClient {
internal class QueuedFileFilter : IChainValidator
{
public bool Validate(ByteBufferStream e, string o)
{
// The ordinal case-insensitive check accepts "a.QUEUED", and a null name throws.
return o.EndsWith(".queued", StringComparison.OrdinalIgnoreCase);
}
}
}
