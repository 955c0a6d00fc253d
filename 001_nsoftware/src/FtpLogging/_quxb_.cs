/*
 * Declares two internal interfaces that each return a bool, one from a byte stream and string, one
 * from the stream alone.
 */
using System.Runtime.CompilerServices;
using nsoftware.IPWorks;
using IPWorks.KeyChecks;
using FtpLogging;
using KerberosClient;
namespace FtpLogging
{
	internal interface IChainValidator
	{
		bool Validate(ByteBufferStream p0, string p1);
	}
	internal interface ICertificateCheck
	{
		bool IsTrusted(ByteBufferStream p0);
	}
}
