/*
 * Computes an XML signature value. The claim text is fed through a TransformPipe set up with a
 * reference to SignedInfo, and its output text is converted to bytes. Those bytes are signed by
 * RSA, DSA, ECDSA or HMAC, chosen by the signature method name, which also picks the processor's
 * hash setting. An unrecognized name throws before any key is used, and the encoded signature is
 * written into the caller's buffer and logged through r.
 */
namespace XmlEncryption
{
	/// <summary>
	/// Calculates XML signature values.
	/// </summary>
	sealed class SignatureCalculator : SignatureUtilities
	{
		/// <summary>
		/// Calculates the signature over SignedInfo with the supplied method and key
		/// and stores the encoded signature in signatureValue.
		/// </summary>
		public void CalculateSignatureValue(string claim, string namespaceUri, bool prefix, bool defaultNamespaceUri,
			string signatureMethod, CertificateRef key, ByteBuffer2 hmacKey, ByteBuffer3 signatureValue)
		{
			// All four processors are built up front, but only the one chosen by method is
			// configured and run.
			ByteBuffer3 signedInfo = new ByteBuffer3();
			CryptoProcessor rsa = new CryptoProcessor(null, new object());
			DsaVerifier dsa = new DsaVerifier(null, new object());
			AsymmetricCryptoTransform ecdsa = new AsymmetricCryptoTransform(null, new object());
			HmacProcessor hmac = new HmacProcessor(null, new object());
			TransformPipe pipe = new TransformPipe();
			// Method codes are 0 for RSA, 1 for DSA, 2 for HMAC and 3 for ECDSA; -1 remains only
			// until the chain below either sets a code or throws.
			int method = -1;
			r("Starting to calculate signature value.");
			r(Be("Signature method: {0}", signatureMethod));
			pipe.l(this.k());
			pipe.AddReference(namespaceUri, "SignedInfo", prefix, defaultNamespaceUri, "");
			pipe.FeedInput(claim, true);
			signedInfo.v(pipe.GetOutput());
			// Each RSA or ECDSA name maps to a hash id on its processor, e.g. "RSA-SHA256" gives
			// SetHashAlgorithmId(2) and method 0; HMAC-SHA1 sets no hash id here.
			if (SignatureUtilities.j(signatureMethod, "RSA-SHA256"))
			{
				rsa.SetHashAlgorithmId(2);
				method = 0;
			}
			else if (SignatureUtilities.j(signatureMethod, "RSA-SHA1"))
			{
				rsa.SetHashAlgorithmId(0);
				method = 0;
			}
			else if (SignatureUtilities.j(signatureMethod, "RSA-SHA224"))
			{
				rsa.SetHashAlgorithmId(1);
				method = 0;
			}
			else if (SignatureUtilities.j(signatureMethod, "RSA-SHA384"))
			{
				rsa.SetHashAlgorithmId(3);
				method = 0;
			}
			else if (SignatureUtilities.j(signatureMethod, "RSA-SHA512"))
			{
				rsa.SetHashAlgorithmId(4);
				method = 0;
			}
			else if (SignatureUtilities.j(signatureMethod, "RSA-MD5"))
			{
				rsa.SetHashAlgorithmId(7);
				method = 0;
			}
			else if (SignatureUtilities.j(signatureMethod, "DSA-SHA1"))
			{
				dsa.U(0);
				method = 1;
			}
			else if (SignatureUtilities.j(signatureMethod, "ECDSA-SHA1"))
			{
				ecdsa.SetHashAlgorithmIndex(0);
				method = 3;
			}
			else if (SignatureUtilities.j(signatureMethod, "ECDSA-SHA224"))
			{
				ecdsa.SetHashAlgorithmIndex(1);
				method = 3;
			}
			else if (SignatureUtilities.j(signatureMethod, "ECDSA-SHA256"))
			{
				ecdsa.SetHashAlgorithmIndex(2);
				method = 3;
			}
			else if (SignatureUtilities.j(signatureMethod, "ECDSA-SHA384"))
			{
				ecdsa.SetHashAlgorithmIndex(3);
				method = 3;
			}
			else if (SignatureUtilities.j(signatureMethod, "ECDSA-SHA512"))
			{
				ecdsa.SetHashAlgorithmIndex(4);
				method = 3;
			}
			else if (SignatureUtilities.j(signatureMethod, "HMAC-SHA1"))
			{
				method = 2;
			}
			else
			{
				// Error 602 covers both an unsupported method and, further down, a missing HMAC
				// key.
				throw new ArchiveException(602, Be("Signature algorithm '{0}' is not supported.", signatureMethod));
			}
			byte[] data = StringUtils.nc(signedInfo.xw());
			if (method == 0)
			{
				rsa.SetPrivateKey(key);
				rsa.SetDataBuffer(data);
				rsa.ComputeSignature();
				// Every branch passes the raw signature bytes through StringUtils.H with false and
				// then StringUtils.nK, so all four methods store the same text form.
				signatureValue.v(StringUtils.nK(StringUtils.H(rsa.GetSignatureValue(), false)));
			}
			else if (method == 1)
			{
				dsa.Q(key);
				dsa.v(data);
				dsa.Y();
				signatureValue.v(StringUtils.nK(StringUtils.H(dsa.c(), false)));
			}
			else if (method == 2)
			{
				hmac.I(false);
				hmac.d(11);
				hmac.S(data);
				// The key length is checked after the data is set but before hmac.m() runs, so an
				// empty key throws instead of producing a signature.
				if (hmacKey.v() > 0)
				{
					hmac.p(hmacKey.m());
				}
				else
				{
					throw new ArchiveException(602, "HMAC key is not set.");
				}
				hmac.m();
				signatureValue.v(StringUtils.nK(StringUtils.H(hmac.d(), false)));
			}
			else if (method == 3)
			{
				ecdsa.SetDecryptionCertificate(key);
				ecdsa.SetInputBytes(data);
				ecdsa.Process();
				signatureValue.v(StringUtils.nK(StringUtils.H(ecdsa.GetSignature(), false)));
			}
			r(Be("Signature value: {0}", signatureValue.xw()));
		}
	}
}
