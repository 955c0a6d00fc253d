using System;
using System.Threading.Tasks;

namespace TlsHandshake
{
	internal partial class ClientHandshake : HandshakeBase, ITlsConnection
	{
		private async Task ReceiveEcdhClientKeyExchangeAsync(ByteBuffer2 reader)
		{
			await NotifyCloseAsync("ClientKeyExchange with client's Elliptic Curve Diffie-Hellman public key received").ConfigureAwait(continueOnCapturedContext: false);
			// The length prefix is one byte, masked to 0 to 255, so the client's public key can be
			// at most 255 bytes.
			int length = reader.ReadByte() & 0xFF;
			byte[] publicKey = reader.ReadBytes(length);
			// An empty key always ends the handshake with an exception; the error code depends on
			// whether a client certificate was received.
			if (publicKey.Length != 0)
			{
				handshakeState.KeyAgreement.SetPeerPublicKey(publicKey);
			}
			else
			{
				if (handshakeState.ClientCertificate == null)
				{
					throw new MailException(ErrorUnrecognizedSsl, "Client has no certificate and didn't provide ECDH keys");
				}
				throw new MailException(ErrorProtocolVersion, "Certificates with Fixed Elliptic Curve Diffie-Hellman keys not supported at this time");
			}
			// For algorithm codes 13 and 14, the key pair from keyProvider is also set on the key
			// agreement before the secret is derived.
			if (handshakeState.CipherSuite.KeyExchange.GetAlgorithm() == 14 || handshakeState.CipherSuite.KeyExchange.GetAlgorithm() == 13)
			{
				AlgorithmParameters parameters = (AlgorithmParameters)CertificateHelper.ExtractEcKey(keyProvider);
				((EcdhKeyExchange)handshakeState.KeyAgreement).SetPeerKeyPair(parameters);
			}
			byte[] preMasterSecret = handshakeState.KeyAgreement.GetSecret();
			await ProcessPreMasterSecretAsync(preMasterSecret).ConfigureAwait(continueOnCapturedContext: false);
			// The secret is released only after ProcessPreMasterSecretAsync has finished with it.
			ReleasePreMasterSecret(preMasterSecret);
		}
	}
}
