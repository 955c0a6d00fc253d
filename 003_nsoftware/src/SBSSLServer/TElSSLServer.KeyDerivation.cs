/*
 * Derives TLS key material on the server side of the handshake. TLS1PRF expands a secret into a
 * requested number of bytes, either by XOR-ing two HMAC expansions over the split secret or by
 * using one HMAC expansion with the cipher suite's PRF hash; TLS1PSHA and TLS1PHash are those
 * expansion loops. The AEAD helpers build per-record nonces from the write IVs in
 * FTLS1SecureParams. For TLS 1.3, TLS13ProcessClientHelloParams picks a certificate, a
 * key-exchange mode and a server key share from the peer's extensions.
 * TLS13CalculateEncryptionKeys then uses the shared secret from TLS13CalculateSharedDHESecret to
 * derive traffic secrets for each secrecy level. SRP setup loads a stored verifier or a fake one
 * derived from the user name.
 */
namespace SBSSLServer
{
	
	public partial class TElSSLServer : SBSSLCommon.TElSSLClass
	{
		#region Methods
		/// <summary>
		/// TLS P_hash expansion with HMAC algorithm 29441, in fixed 20-byte blocks. Starting from
		/// chain = HMAC(Secret, Seed), each block is HMAC(Secret, chain + Seed), and chain is then
		/// re-hashed. The output is 20 * blockCount bytes and is not trimmed to Bytes, so callers
		/// must cut it. For example, Bytes = 48 gives 3 blocks and 60 bytes. Bytes = 0 still gives
		/// one block, because (0 - 1) / 20 truncates to 0.
		/// </summary>
		protected internal byte[] TLS1PSHA(byte[] Secret, byte[] Seed, int Bytes)
		{
			int blockCount;
			int i;
			byte[] chain;
			byte[] block = null;
			blockCount = (Bytes - 1) / 20 + 1;
			SBHashFunction.TElHashFunction hash;
			SBHashFunction.TElHMACKeyMaterial keyMaterial;
			byte[] output = default;
			SBUtils.__Global.SetLength(ref output, 20 * blockCount);
			keyMaterial = new SBHashFunction.TElHMACKeyMaterial((SBCryptoProv.TElCustomCryptoProvider)null);
			keyMaterial.Key = Secret;
			hash = new SBHashFunction.TElHashFunction(29441, keyMaterial);
			hash.Update(Seed, 0, Seed != null ? Seed.Length : 0);
			chain = hash.Finish();
			for (i = 0; i < blockCount; i++)
			{
				hash.Reset();
				hash.Update(chain, 0, chain != null ? chain.Length : 0);
				hash.Update(Seed, 0, Seed != null ? Seed.Length : 0);
				block = hash.Finish();
				SBBufferUtils.__Global.SBMove(block, 0, output, i * 20, 20);
				hash.Reset();
				hash.Update(chain, 0, chain != null ? chain.Length : 0);
				chain = hash.Finish();
			}
			object obj = hash;
			SBUtils.__Global.FreeAndNil(ref obj);
			obj = keyMaterial;
			SBUtils.__Global.FreeAndNil(ref obj);
			SBUtils.__Global.ReleaseArray(ref chain);
			SBUtils.__Global.ReleaseArray(ref block);
			return output;
		}

		/// <summary>
		/// Same P_hash loop as TLS1PSHA, but the HMAC algorithm and the block size come from Alg.
		/// The output is rounded up to whole digests: a 32-byte digest with Bytes = 48 gives 2
		/// blocks and 64 bytes. If the HMAC lookup returns 32767, the method reports error 73731,
		/// closes the connection and returns null.
		/// </summary>
		protected internal byte[] TLS1PHash(int Alg, byte[] Secret, byte[] Seed, int Bytes)
		{
			int blockCount;
			int i;
			byte[] chain;
			byte[] block = null;
			SBHashFunction.TElHashFunction hash;
			SBHashFunction.TElHMACKeyMaterial keyMaterial;
			int hmacAlg = SBConstants.__Global.GetHMACAlgorithmByHashAlgorithm(Alg);
			int digestSize;
			byte[] output = default;
			if (hmacAlg == 32767)
			{
				DoError(73731, true, false);
				DoCloseConnection(SBUtils.TSBCloseReason.crError);
				return output;
			}
			// The digest size is given in bits, so shifting right by 3 turns it into bytes for the
			// block size.
			digestSize = SBHashFunction.TElHashFunction.GetDigestSizeBits(Alg, (SBCryptoProv.TElCustomCryptoProvider)null) >> 3;
			blockCount = (Bytes - 1) / digestSize + 1;
			SBUtils.__Global.SetLength(ref output, digestSize * blockCount);
			keyMaterial = new SBHashFunction.TElHMACKeyMaterial((SBCryptoProv.TElCustomCryptoProvider)null);
			keyMaterial.Key = Secret;
			hash = new SBHashFunction.TElHashFunction(hmacAlg, keyMaterial);
			hash.Update(Seed, 0, Seed != null ? Seed.Length : 0);
			chain = hash.Finish();
			for (i = 0; i < blockCount; i++)
			{
				hash.Reset();
				hash.Update(chain, 0, chain != null ? chain.Length : 0);
				hash.Update(Seed, 0, Seed != null ? Seed.Length : 0);
				block = hash.Finish();
				SBBufferUtils.__Global.SBMove(block, 0, output, i * digestSize, digestSize);
				hash.Reset();
				hash.Update(chain, 0, chain != null ? chain.Length : 0);
				chain = hash.Finish();
			}
			object obj = hash;
			SBUtils.__Global.FreeAndNil(ref obj);
			obj = keyMaterial;
			SBUtils.__Global.FreeAndNil(ref obj);
			SBUtils.__Global.ReleaseArray(ref chain);
			SBUtils.__Global.ReleaseArray(ref block);
			return output;
		}

		/// <summary>
		/// Returns exactly Bytes bytes, and an empty array for zero. When FVersion is not 16, the
		/// secret is split and the two expansions are XOR-ed byte by byte. When FVersion is 16, a
		/// single TLS1PHash expansion with the cipher suite's PRF hash is trimmed to Bytes. Lab and
		/// Seed are concatenated as the seed in both branches.
		/// </summary>
		protected internal byte[] TLS1PRF(byte[] Secret, byte[] Lab, byte[] Seed, int Bytes)
		{
			byte[] md5Secret = null;
			byte[] shaSecret = null;
			byte[] md5Part = null;
			byte[] shaPart = null;
			int i;
			int half;
			byte[] labelSeed;
			byte[] result = default;
			if (Bytes == 0)
			{
				result = SBUtils.__Global.EmptyArray();
				return result;
			}
			if (FVersion != 16)
			{
				int secretLen = Secret != null ? Secret.Length : 0;
				// Each half is ceil(len / 2) bytes long, so an odd-length secret shares its middle
				// byte. With 47 bytes, half = 24: the first half covers indexes 0–23 and the
				// second half starts at index 23.
				half = System.Convert.ToInt32(System.Math.Ceiling(secretLen / 2d));
				labelSeed = SBBufferUtils.__Global.SBConcatArrays(Lab, Seed);
				SBUtils.__Global.SetLength(ref md5Secret, half);
				SBBufferUtils.__Global.SBMove(Secret, 0, md5Secret, 0, half);
				SBUtils.__Global.SetLength(ref shaSecret, half);
				SBBufferUtils.__Global.SBMove(Secret, secretLen - half, shaSecret, 0, half);
				md5Part = TLS1PMD5(md5Secret, labelSeed, Bytes);
				shaPart = TLS1PSHA(shaSecret, labelSeed, Bytes);
				SBUtils.__Global.SetLength(ref result, Bytes);
				// Only the first Bytes bytes of each expansion are XOR-ed, so any extra bytes from
				// rounding up to whole blocks are dropped here.
				for (i = 0; i < Bytes; i++)
					result[i] = (byte)(md5Part[i] ^ shaPart[i]);
			}
			else
			{
				labelSeed = SBBufferUtils.__Global.SBConcatArrays(Lab, Seed);
				result = TLS1PHash(FTLS1SecureParams.CipherSuite.PRFHashAlgorithm, Secret, labelSeed, Bytes);
				// TLS1PHash returns whole digest blocks, so the result is cut down to the
				// requested length.
				result = SBBufferUtils.__Global.CloneArray(result, 0, Bytes);
			}
			SBUtils.__Global.ReleaseArray(ref labelSeed);
			SBUtils.__Global.ReleaseArray(ref md5Secret);
			SBUtils.__Global.ReleaseArray(ref shaSecret);
			SBUtils.__Global.ReleaseArray(ref md5Part);
			SBUtils.__Global.ReleaseArray(ref shaPart);
			return result;
		}

		/// <summary>
		/// Builds a 12-byte nonce for an outgoing AEAD record. The 8-byte explicit part is filled
		/// with random bytes and handed back through ExpNonce, so the caller can send it with the
		/// record. The nonce is the first 4 bytes of ServerWriteIV followed by those 8 bytes.
		/// </summary>
		protected internal byte[] TLS1GenerateAEADNonce(ref byte[] ExpNonce)
		{
			SBUtils.__Global.SetLength(ref ExpNonce, 8);
			SBRandom.__Global.SBRndGenerate(ExpNonce, 0, ExpNonce != null ? ExpNonce.Length : 0);
			byte[] nonce = default;
			SBUtils.__Global.SetLength(ref nonce, 12);
			SBBufferUtils.__Global.SBMove(FTLS1SecureParams.ServerWriteIV, 0, nonce, 0, 4);
			SBBufferUtils.__Global.SBMove(ExpNonce, 0, nonce, 4, 8);
			return nonce;
		}

		/// <summary>
		/// Rebuilds the nonce of a received record: 4 bytes of ClientWriteIV followed by
		/// ExpNonceLen bytes read from ExpNonce at ExpNonceIndex. It mirrors the outgoing nonce but
		/// uses the client's IV, because the record came from the client.
		/// </summary>
		protected internal byte[] TLS1BuildRemoteAEADNonce(byte[] ExpNonce, int ExpNonceIndex, int ExpNonceLen)
		{
			byte[] nonce = default;
			SBUtils.__Global.SetLength(ref nonce, 4 + ExpNonceLen);
			SBBufferUtils.__Global.SBMove(FTLS1SecureParams.ClientWriteIV, 0, nonce, 0, 4);
			SBBufferUtils.__Global.SBMove(ExpNonce, ExpNonceIndex, nonce, 4, ExpNonceLen);
			return nonce;
		}

		/// <summary>
		/// Loads SRP parameters for UserName, and then always prepares the server key parameter.
		/// The first store entry whose user name matches supplies the prime, generator, salt and
		/// verifier.
		/// </summary>
		protected internal void TLS1PrepareServerSRPValues(string UserName)
		{
			int i;
			bool found = false;
			byte[] fakeData;
			byte[] salt;
			byte[] verifier;
			string fakeKey;
			if (FSRPCredentialStore != null)
			{
				for (i = 0; i < FSRPCredentialStore.Count; i++)
				{
					if (SBStrUtils.__Global.StringEquals(FSRPCredentialStore[i].Username, UserName))
					{
						FSRPParams.LoadVerifier(FSRPCredentialStore[i].Prime, FSRPCredentialStore[i].Generator, FSRPCredentialStore[i].Salt, FSRPCredentialStore[i].Verifier);
						found = true;
						break;
					}
				}
			}
			// For a name not in the store, the salt and verifier are derived from the name itself,
			// keyed by a fixed string. The same unknown name therefore always gets the same
			// values, and the handshake goes on as it would for a stored user. A 1536-bit prime
			// and generator 2 are used.
			if (!found)
			{
				fakeKey = SBUtils.__Global.GetCompanyName();
				// TLS1PSHA rounds 212 up to 11 blocks, or 220 bytes. The first 20 bytes become the
				// salt, and the remaining 200 bytes become the verifier.
				fakeData = TLS1PSHA(SBStrUtils.__Global.StrToUTF8(fakeKey), SBStrUtils.__Global.StrToUTF8(UserName), 212);
				salt = SBBufferUtils.__Global.CloneArray(fakeData, 0, 20);
				verifier = SBBufferUtils.__Global.CloneArray(fakeData, 20, (fakeData != null ? fakeData.Length : 0) - 20);
				byte[] prime = SBSRP.__Global.TSRPPrimes_1536;
				FSRPParams.LoadVerifier(SBBufferUtils.__Global.CloneArray(prime, 0, prime != null ? prime.Length : 0), SBBufferUtils.__Global.GetByteArrayFromByte(2), salt, verifier);
			}
			FSRPParams.PrepareServerKeyParam();
		}

		/// <summary>
		/// Returns 0 on success or a nonzero code, and stores its choices in FCertificateIndex, the
		/// cipher suite's key-exchange fields, the key shares and the outgoing extensions.
		/// </summary>
		protected internal int TLS13ProcessClientHelloParams()
		{
			int[] supportedGroups = new int[]{ 23, 24, 25, 29, 30, 256, 257, 258, 259, 260, 512, 513, 514, 4587, 4588, 4589 };
			int i;
			SBSSLCommon.TElServerNameSSLExtension serverName;
			bool certFound;
			bool[] groupSeen = new bool[16];
			int j;
			SBSSLCommon.TElSSLKeyShareInfo keyShare;
			bool withDHE;
			int result = 0;
			if (FIgnoreServerNameExtension || !FPeerExtensions.ServerName.Enabled)
				serverName = null;
			else
				serverName = FPeerExtensions.ServerName;
			// The peer must send either signature algorithms or a pre-shared key, otherwise the
			// method returns 109.
			if ((!FPeerExtensions.SignatureAlgorithms.Enabled) && (!FPeerExtensions.PreSharedKey.Enabled))
			{
				result = 109;
				return result;
			}
			FCertificateIndex = -1;
			certFound = false;
			if (FPeerExtensions.SignatureAlgorithms.Enabled)
			{
				// Certificates are tried against the peer's signature algorithms in the order the
				// peer listed them, stopping at the first match.
				for (i = 0; i < FPeerExtensions.SignatureAlgorithms.Count; i++)
				{
					if (CheckForCertificatePresence13(serverName, FPeerExtensions.SignatureAlgorithms.get_TLS13Algorithms(i), FPeerExtensions.CertificateAuthorities))
					{
						certFound = true;
						break;
					}
				}
			}
			// Fallback when no algorithm matched. Without a remote-signing setup (no index or no
			// handler), the first stored certificate that has a private key is chosen. With such a
			// setup, the configured index is used, but only if it is inside the storage.
			if (!certFound && FCertStorage != null)
			{
				if ((FRemoteSigningParams.CertificateIndex < 0) || !(FOnRemoteSign != null))
				{
					for (i = 0; i < FCertStorage.Count; i++)
					{
						if (FCertStorage[i].PrivateKeyExists)
						{
							FCertificateIndex = i;
							break;
						}
					}
				}
				else
				{
					if (FRemoteSigningParams.CertificateIndex >= 0 && FOnRemoteSign != null && FRemoteSigningParams.CertificateIndex < FCertStorage.Count)
						FCertificateIndex = FRemoteSigningParams.CertificateIndex;
				}
			}
			// Having no certificate is allowed only when the peer offers a pre-shared key.
			if (FCertificateIndex < 0 && !FPeerExtensions.PreSharedKey.Enabled)
			{
				result = 40;
				return result;
			}
			if (FPeerExtensions.KeyShare.Enabled)
			{
				// With our PSK enabled, DHE is used only if the peer's PSK modes allow PSK with
				// DHE. Without PSK, the exchange is plain DHE.
				if (FExtensions.PreSharedKey.Enabled)
				{
					withDHE = FPeerExtensions.PSKExchangeModes.Enabled && FPeerExtensions.PSKExchangeModes.PSKWithDHE;
					if (withDHE)
						FTLS1SecureParams.CipherSuite.KeyExchangeAlgorithm = SBSSLCommon.TSBKeyExchangeAlgorithm.kaDHEPSK;
					else
						FTLS1SecureParams.CipherSuite.KeyExchangeAlgorithm = SBSSLCommon.TSBKeyExchangeAlgorithm.kaPSK;
				}
				else
				{
					FTLS1SecureParams.CipherSuite.KeyExchangeAlgorithm = SBSSLCommon.TSBKeyExchangeAlgorithm.kaDHE;
					withDHE = true;
				}
				if (withDHE)
				{
					if (FPeerExtensions.KeyShare.Count != 0)
					{
						if (FPeerExtensions.ECCurves.Enabled)
						{
							// Checks the peer's key shares. Each share's group must be enabled in
							// the peer's curves extension, and no group from supportedGroups may
							// appear twice. Groups outside that list are not checked for
							// duplicates. Any violation, or a missing curves extension, returns
							// 47.
							for (i = 0; i < 16; i++)
								groupSeen[i] = false;
							for (i = 0; i < FPeerExtensions.KeyShare.Count; i++)
							{
								if (!FPeerExtensions.ECCurves.IsCurveEnabled(FPeerExtensions.KeyShare[i].NamedGroup))
								{
									result = 47;
									break;
								}
								for (j = 0; j < 16; j++)
								{
									if (supportedGroups[j] == FPeerExtensions.KeyShare[i].NamedGroup)
									{
										if (groupSeen[j])
											result = 47;
										else
											groupSeen[j] = true;
										break;
									}
								}
								if (result != 0)
									break;
							}
						}
						else
						{
							result = 47;
						}
						if (result != 0)
							return result;
						// Picks the first peer share whose group the key-share provider supports
						// and has enabled. Groups 1–30 must also pass this class's indexer. If no
						// share qualifies, no server share is set here and the result stays 0.
						for (i = 0; i < FPeerExtensions.KeyShare.Count; i++)
						{
							if ((SBSSLCommon.__Global.SSLEnvironment().KeyShareProvider.IsGroupSupported(FPeerExtensions.KeyShare[i].NamedGroup) && SBSSLCommon.__Global.SSLEnvironment().KeyShareProvider.IsGroupEnabled(FPeerExtensions.KeyShare[i].NamedGroup)) && (FPeerExtensions.KeyShare[i].NamedGroup < 1 || FPeerExtensions.KeyShare[i].NamedGroup > 30 || this[FPeerExtensions.KeyShare[i].NamedGroup]))
							{
								keyShare = SBSSLCommon.__Global.SSLEnvironment().KeyShareProvider.GetNextKeyShare(FPeerExtensions.KeyShare[i].NamedGroup);
								try
								{
									FTLS13ServerKeyShare.Assign(keyShare);
									FTLS13ClientKeyShare.Assign(FPeerExtensions.KeyShare[i]);
									FExtensions.KeyShare.Enabled = true;
									FExtensions.KeyShare.Share.NamedGroup = keyShare.KexAlgorithm;
									FExtensions.KeyShare.Share.Share = keyShare.PublicValue;
								}
								finally
								{
									// The provider's key share is freed after its values are
									// copied into FTLS13ServerKeyShare and the outgoing extension.
									object obj = keyShare;
									SBUtils.__Global.FreeAndNil(ref obj);
								}
								// A group in 1–30 switches the exchange to an elliptic-curve
								// variant: DHE-PSK becomes ECDHE_PSK, and any other mode becomes
								// ECDHE_ECDSA.
								if (FTLS13ServerKeyShare.KexAlgorithm >= 1 && FTLS13ServerKeyShare.KexAlgorithm <= 30)
								{
									if (FTLS1SecureParams.CipherSuite.KeyExchangeAlgorithm == SBSSLCommon.TSBKeyExchangeAlgorithm.kaDHEPSK)
										FTLS1SecureParams.CipherSuite.KeyExchangeAlgorithm = SBSSLCommon.TSBKeyExchangeAlgorithm.kaECDHE_PSK;
									else
										FTLS1SecureParams.CipherSuite.KeyExchangeAlgorithm = SBSSLCommon.TSBKeyExchangeAlgorithm.kaECDHE_ECDSA;
									FTLS1SecureParams.CipherSuite.KeyExchangeBits = SBSSLCommon.__Global.GetKeyExchangeNamedGroupBits(FTLS13ServerKeyShare.KexAlgorithm);
								}
								else
								{
									FTLS1SecureParams.CipherSuite.KeyExchangeBits = SBSSLCommon.__Global.GetKeyExchangeNamedGroupBits(FTLS13ServerKeyShare.KexAlgorithm);
								}
								FTLS1SecureParams.CipherSuite.KeyExchangeGroup = FTLS13ServerKeyShare.KexAlgorithm;
								// For ML-KEM shares the secret is computed right away.
								// TLS13CalculateSharedDHESecret rewrites the outgoing share with
								// the server's public value for groups 512–514 and 4587–4589. A
								// failure returns 47.
								if (FTLS13ServerKeyShare.IsMLKEMShare())
								{
									try
									{
										FTLS13DHESecret = TLS13CalculateSharedDHESecret();
									}
									catch (System.Exception)
									{
										result = 47;
									}
								}
								break;
							}
						}
					}
				}
				else
				{
					// PSK without DHE answers with no key share.
					FExtensions.KeyShare.Enabled = false;
				}
			}
			else
			{
				if (FExtensions.PreSharedKey.Enabled)
					FTLS1SecureParams.CipherSuite.KeyExchangeAlgorithm = SBSSLCommon.TSBKeyExchangeAlgorithm.kaPSK;
				else
					FTLS1SecureParams.CipherSuite.KeyExchangeAlgorithm = SBSSLCommon.TSBKeyExchangeAlgorithm.kaNULL;
			}
			// Early data is accepted only when the peer requested it, PSK is enabled and
			// FAllowEarlyData is set.
			if (FPeerExtensions.EarlyData && FExtensions.PreSharedKey.Enabled && FAllowEarlyData)
				FExtensions.EarlyData = true;
			return result;
		}

		/// <summary>
		/// Derives and installs traffic secrets for the given secrecy level, only for the sides
		/// flagged by Client and Server. The DHE secret is computed lazily and just once. It is
		/// skipped at the early level, and a secret already set, for example by the ML-KEM path, is
		/// reused.
		/// </summary>
		protected internal void TLS13CalculateEncryptionKeys(SBSSLCommon.TSBTLS13SecrecyLevel Level, bool Client, bool Server)
		{
			byte[] pskSecret, dheSecret, principalSecret;
			int hashAlg, digestSize;
			byte[] clientSecret = null;
			byte[] serverSecret = null;
			pskSecret = FTLS13PSKSecret;
			bool needDHE;
			if (Level != SBSSLCommon.TSBTLS13SecrecyLevel.slEarly)
				needDHE = (FTLS13DHESecret != null ? FTLS13DHESecret.Length : 0) == 0;
			else
				needDHE = false;
			if (needDHE)
				FTLS13DHESecret = TLS13CalculateSharedDHESecret();
			dheSecret = FTLS13DHESecret;
			hashAlg = SBSSLCommon.__Global.ConvertSSLDigestAlgorithm(FTLS1SecureParams.CipherSuite.DigestAlgorithm);
			principalSecret = TLS13DerivePrincipalSecret(Level, hashAlg, pskSecret, dheSecret);
			byte[] transcript;
			// Early level: derives the client early-traffic secret and the early exporter secret.
			// The server secret stays null, so passing Server here stores null.
			if (Level == SBSSLCommon.TSBTLS13SecrecyLevel.slEarly)
			{
				transcript = SBBufferUtils.__Global.CloneArray(FHandshakeBufferMK);
				clientSecret = TLS13DeriveSecret(hashAlg, principalSecret, SBStrUtils.__Global.StrToUTF8("c e traffic"), transcript);
				FTLS13ExporterMasterSecret = TLS13DeriveSecret(hashAlg, principalSecret, SBStrUtils.__Global.StrToUTF8("e exp master"), transcript);
			}
			else
			{
				if (Level == SBSSLCommon.TSBTLS13SecrecyLevel.slHandshake)
				{
					// The handshake level hashes the ClientHello…ServerHello transcript. The
					// master level uses FHandshakeBufferMK for the traffic and exporter secrets,
					// but the full FHandshakeBuffer for the resumption secret.
					transcript = SBBufferUtils.__Global.CloneArray(FHandshakeBufferCHSH);
					if (Client)
					{
						clientSecret = TLS13DeriveSecret(hashAlg, principalSecret, SBStrUtils.__Global.StrToUTF8("c hs traffic"), transcript);
					}
					if (Server)
					{
						serverSecret = TLS13DeriveSecret(hashAlg, principalSecret, SBStrUtils.__Global.StrToUTF8("s hs traffic"), transcript);
					}
				}
				else
				{
					if (Level == SBSSLCommon.TSBTLS13SecrecyLevel.slMaster)
					{
						transcript = SBBufferUtils.__Global.CloneArray(FHandshakeBufferMK);
						if (Client)
						{
							clientSecret = TLS13DeriveSecret(hashAlg, principalSecret, SBStrUtils.__Global.StrToUTF8("c ap traffic"), transcript);
						}
						if (Server)
						{
							serverSecret = TLS13DeriveSecret(hashAlg, principalSecret, SBStrUtils.__Global.StrToUTF8("s ap traffic"), transcript);
						}
						FTLS13ResMasterSecret = TLS13DeriveSecret(hashAlg, principalSecret, SBStrUtils.__Global.StrToUTF8("res master"), FHandshakeBuffer);
						FTLS13ExporterMasterSecret = TLS13DeriveSecret(hashAlg, principalSecret, SBStrUtils.__Global.StrToUTF8("exp master"), transcript);
					}
					else
					{
						// At any other level, the requested sides get random secrets of the hash's
						// digest size instead of derived ones.
						digestSize = SBHashFunction.TElHashFunction.GetDigestSizeBits(hashAlg, (SBCryptoProv.TElCustomCryptoProvider)null) >> 3;
						if (Client)
						{
							SBUtils.__Global.SetLength(ref clientSecret, digestSize);
							SBRandom.__Global.SBRndGenerate(clientSecret, 0, clientSecret != null ? clientSecret.Length : 0);
						}
						if (Server)
						{
							SBUtils.__Global.SetLength(ref serverSecret, digestSize);
							SBRandom.__Global.SBRndGenerate(serverSecret, 0, serverSecret != null ? serverSecret.Length : 0);
						}
					}
				}
			}
			if (Client)
			{
				FTLS13ClientTrafficSecret = clientSecret;
			}
			if (Server)
			{
				FTLS13ServerTrafficSecret = serverSecret;
			}
			TLS13DeriveApplyEncryptionKeys(hashAlg, clientSecret, serverSecret, Client, Server);
		}

		/// <summary>
		/// Computes the shared secret by the range of the server share's group. Groups 1–30 use
		/// ECDHE, 256–260 use FFDHE, and 512–514 and 4587–4589 use post-quantum routines. An
		/// undefined share or a group outside these ranges gives an empty array.
		/// </summary>
		protected internal byte[] TLS13CalculateSharedDHESecret()
		{
			byte[] result = SBUtils.__Global.EmptyArray();
			if (FTLS13ServerKeyShare.IsUndefined())
				return result;
			if (FTLS13ServerKeyShare.KexAlgorithm >= 1 && FTLS13ServerKeyShare.KexAlgorithm <= 30)
				result = TLS13CalculateSharedECDHESecret(FTLS13ServerKeyShare, FTLS13ClientKeyShare);
			else
			{
				if (FTLS13ServerKeyShare.KexAlgorithm >= 256 && FTLS13ServerKeyShare.KexAlgorithm <= 260)
					result = TLS13CalculateSharedFFDHESecret(FTLS13ServerKeyShare, FTLS13ClientKeyShare);
				else
				{
					if (FTLS13ServerKeyShare.KexAlgorithm >= 512 && FTLS13ServerKeyShare.KexAlgorithm <= 514)
					{
						result = TLS13CalculateSharedPQCSecret(FTLS13ServerKeyShare, FTLS13ClientKeyShare, true);
						// The post-quantum calculation updates FTLS13ServerKeyShare.PublicValue,
						// so the outgoing key-share extension is refreshed from it.
						FExtensions.KeyShare.Share.Share = FTLS13ServerKeyShare.PublicValue;
					}
					else
					{
						if (FTLS13ServerKeyShare.KexAlgorithm >= 4587 && FTLS13ServerKeyShare.KexAlgorithm <= 4589)
						{
							result = TLS13CalculateSharedPQTSecretServer(FTLS13ServerKeyShare, FTLS13ClientKeyShare);
							FExtensions.KeyShare.Share.Share = FTLS13ServerKeyShare.PublicValue;
						}
					}
				}
			}
			return result;
		}
		#endregion
	}
}
