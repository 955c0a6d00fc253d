/*
 * KMIP crypto enums: context operations, context types (which include HMAC), TTLV, XML or JSON
 * encoders, and TLS or HTTP transport.
 */
using System.Security.Cryptography;

namespace SBCryptoProvKMIP
{
	public enum TSBKMIPCryptoContextOperation
	{
		ccoUndefined = 0,
		ccoEncrypt = 1,
		ccoDecrypt = 2,
		ccoSign = 3,
		ccoVerify = 4,
		ccoSignDetached = 5,
		ccoVerifyDetached = 6,
		ccoHash = 7
	}

	public enum TSBKMIPCryptoContextType
	{
		cctUndefined = 0,
		cctSymCrypto = 1,
		cctPKICrypto = 2,
		cctHash = 3,
		cctHMAC = 4
	}

	public enum TSBKMIPCryptoEncoderType
	{
		kcetTTLV = 0,
		kcetXML = 1,
		kcetJSON = 2
	}

	public enum TSBKMIPCryptoTransportType
	{
		kcttTLS = 0,
		kcttHTTP = 1
	}
}
