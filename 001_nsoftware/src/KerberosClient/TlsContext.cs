/*
 * Holds one TLS connection's negotiated state: version, cipher suite, randoms, master secret, keys
 * and PSK data. It routes key, MAC and hash setup to the read or write CipherState according to
 * IsClient. ResolvePrfHash sets prfHashId from the read cipher suite, and ComputePrf and
 * ComputeVerifyHash rely on it, so it must run after that suite is known. RSA operations use
 * parameters imported through SetRsaParameters when present, otherwise the certificates. A 512-bit
 * default RSA key is generated lazily and shared across the process.
 */
using System;
using System.Resources;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using IPWorks.KeyChecks;

namespace KerberosClient
{
	internal class TlsContext
	{
		/// <summary>
		/// Values of prfHashId. ComputePrfByVersion treats any value other than 1 or 2 like 0,
		/// while ComputeVerifyHash throws for it.
		/// </summary>
		private const int HashMd5Sha1 = 0;
		private const int HashSha256 = 1;
		private const int HashSha384 = 2;

		/// <summary>
		/// Process-wide state for GetDefaultRsaParameters, shared by every instance.
		/// </summary>
		private static object defaultKeyLock = new object();
		private static bool defaultKeyReady = false;
		private static System.Security.Cryptography.RSAParameters defaultRsaParameters;

		public bool isExtendedMasterSecret;
		public int[] offeredGroups;
		/// <summary>
		/// Stored as a short, so 0xfefd becomes -259; comparisons with the int constants
		/// sign-extend it.
		/// </summary>
		public short protocolVersion;//tls version see 0x0300
		public short cipherSuite;

		public byte[] sessionId;
		public byte[] masterSecret;
		public byte[] clientRandom;
		public byte[] serverRandom;
		
		public Certificate peerRsaKey;
		public int prfHashId;//hash type
		
		public Certificate localRsaKey;
		/// <summary>
		/// Set only through SetRsaParameters or CopyFrom. The struct has no null state, so
		/// hasRsaParameters records whether it holds a key.
		/// </summary>
		private System.Security.Cryptography.RSAParameters rsaParameters;
		private bool hasRsaParameters = false;

		public ExchangeParameters exchangeParameters;//dhe key pair
		
		/// <summary>
		/// Decides which of ReadCipherState and WriteCipherState each Advance and Initialize call
		/// targets.
		/// </summary>
		public    bool IsClient = true; // originator of the connection 
		public CipherState ReadCipherState = new CipherState ();
		public CipherState WriteCipherState = new CipherState ();

		public byte[] clientHandshakeHash;
		public byte[] serverHandshakeHash;
		public byte[] clientWriteMac;
		
		public byte[] serverWriteMac;
		public byte[] clientWriteKey;
		public byte[] serverWriteKey;
		public byte[] clientWriteIv;
		public byte[] serverWriteIv;
		public byte[] clientFinishedVerify;
		public byte[] serverFinishedVerify;
		public byte[] certificateVerifyHash;
		public byte[] finishedHash;
		public int keyExchangeMode;
		public byte[] pskIdentity;

		public int pskIdentityLength;

		public bool hasPsk = false;
		public int negotiatedGroup = 0;

		public byte[] resumptionSecret;
		
		public bool IsSsl3Version()
		{
			return protocolVersion == TlsConstants.VersionSsl3;
		}
		
		public bool IsTls10OrLater()
		{
			return protocolVersion >= TlsConstants.VersionTls10; 
		}
		
		/// <summary>
		/// The mask undoes sign extension: -259 &amp; 0xffff equals 0xfefd. The first test is true
		/// for every version from 0x0302 upward, TLS 1.2 and 1.3 included.
		/// </summary>
		public bool IsDatagramVersion()
		{
			return protocolVersion >= TlsConstants.VersionTls11 ||
				(protocolVersion & 0xffff) == TlsConstants.VersionDtls12;//dtls
		}
		
		public bool IsTls12Version()
		{
			return protocolVersion ==  TlsConstants.VersionTls12;
		}

		public bool IsTls13Negotiated()
		{
			return IsTls13Version(protocolVersion);
		}
		
		public CipherSuiteInfo GetCipherContext(bool write)
		{
			if (!write)
			{
				return ReadCipherState.CipherSuite;
			}
			else
			{
				return WriteCipherState.CipherSuite;
			}
		}

		public bool IsWriteActive()
		{
			return WriteCipherState.IsActive();
		}
		
		public bool IsReadActive()
		{
			return ReadCipherState.IsActive();
		}

		public void SetRsaParameters( System.Security.Cryptography.RSAParameters parameters )
		{
			rsaParameters = parameters;
			hasRsaParameters = true;
		}

		/// <summary>
		/// Uses the key-exchange parameters first. Next it returns 512 for an export suite whose
		/// local key is missing or larger. Last it asks the RSA key: the peer's on a client, its
		/// own on a server. Any exception, such as from a null key, yields 0.
		/// </summary>
		public int GetPeerKeyBits()
		{
			if( exchangeParameters != null ) {
				return exchangeParameters.GetKeyBits() ;
			}

			if (UsesLargeDhParameters())
				return 512;

			try {
				return IsClient ? peerRsaKey.GetVersion() : localRsaKey.GetVersion();
			} catch( Exception ) {
				return 0;
			}
		}

		/// <summary>
		/// On both sides this updates the client-to-server direction: the client's write state or
		/// the server's read state. AdvanceRemoteKeys updates the server-to-client direction the
		/// same way.
		/// </summary>
		public void AdvanceLocalKeys(byte[] key, byte[] iv)
		{
			if(IsClient)
			     WriteCipherState.UpdateKeys(key, iv);
			else
			     ReadCipherState.UpdateKeys(key, iv);
		}

		public void AdvanceRemoteKeys(byte[] key, byte[] iv)
		{
			if(IsClient)
				ReadCipherState.UpdateKeys(key, iv);
			else
				WriteCipherState.UpdateKeys(key, iv);
		}
		
		/// <summary>
		/// first always goes to the client-to-server direction and second to server-to-client,
		/// whichever side this is; InitializeMacKeys uses the same pairing.
		/// </summary>
		public void InitializeHashes(byte[] first, byte[] second)
		{
			if(IsClient)
			{
				ReadCipherState.InitializeHash(second);
				WriteCipherState.InitializeHash(first);
			}
			else
			{
				ReadCipherState.InitializeHash(first);
				WriteCipherState.InitializeHash(second);
			}
		}
		
		public void InitializeMacKeys(byte[] first, byte[] second)
		{
			if(IsClient)
			{
				ReadCipherState.InitializeMac(second);
				WriteCipherState.InitializeMac(first);
			}
			else
			{
				ReadCipherState.InitializeMac(first);
				WriteCipherState.InitializeMac(second);
			}
		}
		
		public static bool IsTls13Version(int version )
		{
			return version == TlsConstants.VersionTls13;
		}
		
		/// <summary>
		/// Must run after ReadCipherState.CipherSuite is set. If it never runs and CopyFrom is not
		/// used, prfHashId stays 0 and hashing falls to MD5SHA1.
		/// </summary>
		public void ResolvePrfHash()
		{
			prfHashId = ReadCipherState.CipherSuite.GetPrfHash(protocolVersion);
		}
		
		public byte[] ComputeVerifyHash( byte[] data)
		{
			switch(prfHashId )
			{
				case HashSha384:
					return CertificateSigner.Hash( "SHA384", data);
				case HashSha256:
					return CertificateSigner.Hash("SHA256", data);
				case HashMd5Sha1:
					return CertificateSigner.Hash("MD5SHA1", data);
				default:
					throw new MailException(276,
							"Unsupported TLS version.");
			}
		}

		//verify data
		public byte[] ComputeCertVerifyHash(byte[] data, bool local)
		{
			// Builds 64 spaces (byte 32), the role label, a zero byte and the hash. With a 32-byte
			// SHA256 digest that is 64 + 33 + 1 + 32 = 130 bytes.
			byte[] hash = ComputeVerifyHash(data);
			ByteBuffer buffer = new ByteBuffer();

			for(int i=0; i<64; ++i)
			{
				buffer.AppendByte(32);
			}

			// The label names the signer's role, so a client signing its own message and a server
			// checking a client's signature both use the client label.
			if (IsClient)
			{
				//TLS 1.3 verify data
				if (local) {
					buffer.Append(TlsConstants.ClientCertificateVerifyLabel);
				} else {
					buffer.Append(TlsConstants.ServerCertificateVerifyLabel);
				}
			} else {
				//TLS 1.3 verify data
				if (local) {
					buffer.Append(TlsConstants.ServerCertificateVerifyLabel);
				} else {
					buffer.Append(TlsConstants.ClientCertificateVerifyLabel);
				}
			}

			buffer.AppendByte(0);
			buffer.Append(hash);
			return buffer.ToArray();
		}

		/// <summary>
		/// Returns the label of whoever sends the Finished: this side when local is true, the peer
		/// otherwise.
		/// </summary>
		public byte[] GetFinishedLabel(bool local)
		{
			if (local) {
				if (IsSsl3Version()) {
					if (!IsClient) return TlsConstants.ServerSenderLabel;
					else return TlsConstants.ClientSenderLabel;

				} else {
					if (!IsClient)
						return TlsConstants.ServerFinishedLabel;
					else
						return TlsConstants.ClientFinishedLabel;
				}
			} else {
				if (IsSsl3Version()) {
					if (!IsClient) return TlsConstants.ClientSenderLabel;
					else return TlsConstants.ServerSenderLabel;
				} else {
					if (!IsClient)
						return TlsConstants.ClientFinishedLabel;
					else
						return TlsConstants.ServerFinishedLabel;
				}
			}
		}

		/// <summary>
		/// Shallow copy of thirteen session fields; arrays and certificates are shared by
		/// reference. Cipher states, derived keys, exchangeParameters, IsClient and the PSK fields
		/// keep their current values.
		/// </summary>
		public void CopyFrom(TlsContext other)
		{
			clientRandom = other.clientRandom;
			cipherSuite = other.cipherSuite;
			isExtendedMasterSecret = other.isExtendedMasterSecret;
			offeredGroups = other.offeredGroups;
			masterSecret =  other.masterSecret;
			rsaParameters = other.rsaParameters;
			hasRsaParameters = other.hasRsaParameters;
			localRsaKey = other.localRsaKey;
			peerRsaKey = other.peerRsaKey;
			protocolVersion = other.protocolVersion;
			serverRandom = other.serverRandom;
			sessionId = other.sessionId;
			prfHashId = other.prfHashId;
		}
		
		public bool UsesLargeDhParameters()
		{
			return ReadCipherState.CipherSuite.IsExport() && (localRsaKey == null || localRsaKey.GetVersion() > 512);
		}
		
		/// <summary>
		/// A temp 512bit key used by unrestraint RSA_export cipher suite
		/// </summary>
		public static System.Security.Cryptography.RSAParameters GetDefaultRsaParameters()
		{
			// Double-checked locking: the key is generated once per process on the first call, and
			// every later call returns the same parameters.
			if (!defaultKeyReady)
			{
				lock (defaultKeyLock)
				{
					if (!defaultKeyReady)
					{
						defaultRsaParameters = CertificateSigner.GenerateKey(512);
						defaultKeyReady = true;
					}
				}
			}
			return defaultRsaParameters;
		}

		/// <summary>
		/// An empty prefix leaves seed unchanged. Otherwise the prefix comes first, so a label and
		/// randoms reach ComputePrfByVersion as label followed by seed.
		/// </summary>
		public byte[] ComputePrf(byte[] secret,byte[] prefix, byte[] seed,int length)
		{
			byte[] fullSeed = seed;
			if( prefix.Length != 0 )
			{
				fullSeed=TlsConstants.ConcatTwoArrays( prefix, seed );
			}
			return ComputePrfByVersion( secret, fullSeed, length );
		}

		public byte[] ComputePrfByVersion( byte[] secret, byte[] seed, int length)
		{
			// SSL 3.0 is checked first, so prfHashId is ignored for it.
			if( IsSsl3Version() )
			{
				return PrfFunctions.Ssl3(secret, seed, length);
			}
			else if( prfHashId == HashSha256 )
			{
				return PrfFunctions.Sha256(secret, seed, length);
			}
			else if( prfHashId == HashSha384 )
			{
				return PrfFunctions.Sha384(secret, seed, length);
			}
			else
			{
				return PrfFunctions.Md5Sha1(secret, seed, length);
			}
		}
		
		
		/// <summary>
		/// Uses the imported parameters when SetRsaParameters or CopyFrom supplied them, otherwise
		/// peerRsaKey.
		/// </summary>
		public byte[] DecryptPremasterSecret( byte[] data )
		{
			if( hasRsaParameters )
			{
				CertificateSigner signer = new CertificateSigner();
				signer.ImportParameters( rsaParameters );
				return signer.RawDecrypt( data );
			}

			return RsaOperations.Decrypt( peerRsaKey, data );
		}

		/// <summary>
		/// Makes the same choice, but decrypts through signer.Decrypt and otherwise falls back to
		/// localRsaKey.
		/// </summary>
		public byte[] DecryptClientKeyExchange(byte[] data )
		{
			if(hasRsaParameters)
			{
				CertificateSigner signer = new CertificateSigner();
				signer.ImportParameters(rsaParameters);
				return signer.Decrypt(data);
			}

			return RsaOperations.DecryptWithKey(localRsaKey, data );
		}

		public bool VerifyRsaSignature(byte[] data, byte[] signature, string hashName, bool usePss)
		{
			// The key always comes from peerRsaKey, and the signature is passed ahead of data.
			return RsaOperations.Verify(peerRsaKey, signature, data, hashName, usePss, -1, true );
		}
		
		public byte[] EncryptPremasterSecret(byte[] data, string hashName, bool usePss)
		{
			return RsaOperations.Encrypt(localRsaKey, data, hashName, usePss, true, 1);
		}

		/// <summary>
		/// Drops exactly one leading zero byte: {0,0,5} becomes {0,5}, and {7,1} comes back as the
		/// same array. An empty array throws IndexOutOfRangeException.
		/// </summary>
		public static byte[] StripLeadingZero(byte[] value)
		{
			if(value[0] == 0)
			{
				byte[] trimmed = new byte[value.Length-1];
				ArrayHelper.Copy(value, 1, trimmed, 0, trimmed.Length);
				return trimmed;
			}
			return value;
		}
		
		/// <summary>
		/// True only under TLS 1.3; 0x0804 in a TLS 1.2 context returns false.
		/// </summary>
		public bool IsRsaPssScheme( int scheme )
		{
			return IsTls13Negotiated() &&
				(scheme == TlsConstants.RsaPssSha256Id ||
				scheme == TlsConstants.RsaPssSha384Id ||
				scheme == TlsConstants.RsaPssSha512Id);
		}		
	}
}
