/*
 * Stretches a secret and seed to any requested length. PHash chains HMAC calls: A starts as the
 * seed, each round replaces it with HMAC(A), and HMAC(A ‖ seed) gives the next output block, the
 * last one truncated. The SHA-256 and SHA-384 variants call it directly, MixedPrf XORs an MD5
 * stream and a SHA-1 stream keyed by two halves of the secret, and DeriveKeyPkcs12 joins MD5
 * digests over SHA-1 digests of growing letter prefixes.
 */
using System;
using System.Security.Cryptography;

namespace NamedPipes {
    internal class TlsPrf {
			public static byte[] Sha256Prf(byte[] secret, byte[] seed, int length) {
				return PHash("hmacsha256", secret, seed, length );
			}

			public static byte[] Sha384Prf(byte[] secret, byte[] seed, int length) {
				return PHash("hmacsha384", secret, seed, length );
			}

			public static byte[] MixedPrf(byte[] secret, byte[] seed, int length) {
				if (FipsState.Enabled) {
					throw new CryptographicException("Not supported in FIPS compliance mode.");
				} else {
					int secretLength = secret.Length;
					// Halves are ceil(n/2) bytes and share the middle byte for odd n; e.g. a
					// 47-byte secret gives bytes 0–23 and 23–46.
					int halfLength = (int) Math.Ceiling((double) secretLength / 2); 
					byte[] firstHalf = new byte[halfLength];
					byte[] secondHalf = new byte[halfLength];
					Array.Copy(secret, 0, firstHalf, 0, halfLength);
					Array.Copy(secret, secretLength - halfLength, secondHalf, 0, halfLength);
					byte[] md5Output = PHash("hmacmd5", firstHalf, seed, length );
					byte[] sha1Output = PHash("hmacsha1", secondHalf, seed, length );
					// Both streams have the requested length, so the XOR covers every byte.
					byte[] result = new byte[md5Output.Length];
					for (int i = 0; i < result.Length; i++) {
						result[i] = (byte) (md5Output[i] ^ sha1Output[i]);
					}
					return result;
				}
			}

			public static byte[] DeriveKeyPkcs12( byte[] secret, byte[] seed, int length ) {
				HashContext md5 = new HashContext();
				md5.SetAlgorithm("MD5");
				HashContext sha = new HashContext();
				sha.SetAlgorithm("SHA1");
				byte label = (byte) 'A';
				byte[] output = new byte[length];
				byte[] prefix = new byte[100];
				int prefixLength = 1;
				int remaining = output.Length;
				int offset = 0;
				while (remaining > 0) {
					// Round r uses r copies of a letter counting up from 'A': 'A', 'BB', 'CCC' and
					// so on, within the 100-byte prefix buffer.
					for (int i = 0; i< prefixLength; i++) prefix[i] = label;
					sha.Reset();
					sha.Update(prefix, 0, prefixLength, false);
					sha.Update(secret, false);
					sha.Update(seed, true);
					byte[] shaDigest = sha.GetHash();
					md5.Reset();
					md5.Update(secret, false);
					md5.Update(shaDigest, true);
					byte[] md5Digest = md5.GetHash();
					// Each round adds one MD5 digest; e.g. length 40 takes 16 + 16 + 8 bytes over
					// three rounds.
					int count = Math.Min(md5Digest.Length, remaining);
					Array.Copy(md5Digest, 0, output, offset, count);
					remaining -= count;
					offset += count;
					prefixLength += 1;
					label += (byte) 1;
				}
				return output;
			}

			private static byte[] PHash( string algorithm, byte[] secret, byte[] seed, int length ) {
				HashContext hmac = new HashContext();
                hmac.InitHmac(algorithm, secret);

				byte[] output = new byte[length];
				byte[] a = seed;

				int hashLength = hmac.HashLength();
				// input is laid out as [A | seed]: the seed is copied once at offset hashLength
				// and only the A part is rewritten each round, which relies on each MAC being
				// hashLength bytes.
				byte[] input = new byte[hashLength + seed.Length];

				Array.Copy(seed, 0, input, hashLength, seed.Length);
				int remaining = length;
				int offset = 0;
				while (remaining > 0) {
					hmac.Reset();
                    hmac.UpdateMac(a, true);
					// nextA must outlast the next Reset and GetMac on the same hmac, so a copy is
					// kept.
					byte[] nextA = (byte[]) hmac.GetMac().Clone();
					Array.Copy(nextA, 0, input, 0, nextA.Length);
					hmac.Reset();
					hmac.UpdateMac(input, true);
					byte[] chunk = (byte[]) hmac.GetMac().Clone();
					// The last block is cut to what remains; e.g. 100 bytes from 32-byte
					// HMAC-SHA-256 output take 32 + 32 + 32 + 4.
					int count = Math.Min(chunk.Length, remaining);
					Array.Copy(chunk, 0, output, offset, count);
					offset += count;
					remaining -= count;
					a = nextA;
				}
				return output;
			}
    }
}
