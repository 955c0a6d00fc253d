/*
 * Computes an XML signature value. The SignedInfo text is loaded into a Cmi, canonicalised with
 * the given method and turned into bytes. Those bytes are signed with RSA, DSA, ECDSA or
 * HMAC-SHA1, chosen by the method name, and written to signatureValue as base64. The certificate
 * serves only the public-key signers, and hmacKey only HMAC-SHA1. An unknown method name and an
 * empty HMAC key both throw 602.
 */
namespace lorrezo
{
	/// <summary>
	/// Generates the SignatureValue.
	/// </summary>
	internal sealed class Cmr : Cmo
	{
		/// <summary>
		/// Internal codes that pick the signing branch once the method name has been matched.
		/// </summary>
		private const int SIGNATURE_RSA = 0;
		private const int SIGNATURE_DSA = 1;
		private const int SIGNATURE_HMACSHA1 = 2;
		private const int SIGNATURE_ECDSA = 3;

		public void n(string canonicalization,
			string signedInfo,
			bool firstOption,
			bool secondOption,
			string signatureMethod,
			oQm certificate,
			oeS hmacKey,
			owz signatureValue
		)
		{
			owz canonicalXml = new owz();
			Cue rsa = new Cue(null, new object());
			Cax dsa = new Cax(null, new object());
			Cal ecdsa = new Cal(null, new object());
			Cuo hmac = new Cuo(null, new object());
			Cmi signedInfoBuilder = new Cmi();

			int signatureType = -1;

			K("Starting to calculate signature value.");
			K(Gb("Signature method: {0}", signatureMethod));

			//
			// Calculate SignatureValue.
			//
			signedInfoBuilder.a(h());

			// The SignedInfo string and both options are passed to Cmi unchanged, together with
			// the element name "SignedInfo".
			signedInfoBuilder.a(signedInfo, "SignedInfo"
			, firstOption
			, secondOption
			, ""
			);

			signedInfoBuilder.X(canonicalization, true);
			canonicalXml.I(signedInfoBuilder.W());

			// The code given to rsa.Q for each hash (SHA1 0, SHA224 1, SHA256 2, SHA384 3, SHA512
			// 4) matches the code given to ecdsa.r below; MD5, code 7, exists only for RSA, and
			// DSA accepts only SHA1.
			if (Cmo.GM(signatureMethod, "RSA-SHA256"))
			{
				rsa.Q(2);
				signatureType = SIGNATURE_RSA;
			}
			else if (Cmo.GM(signatureMethod, "RSA-SHA1"))
			{
				rsa.Q(0);
				signatureType = SIGNATURE_RSA;
			}
			else if (Cmo.GM(signatureMethod, "RSA-SHA224"))
			{
				rsa.Q(1);
				signatureType = SIGNATURE_RSA;
			}
			else if (Cmo.GM(signatureMethod, "RSA-SHA384"))
			{
				rsa.Q(3);
				signatureType = SIGNATURE_RSA;
			}
			else if (Cmo.GM(signatureMethod, "RSA-SHA512"))
			{
				rsa.Q(4);
				signatureType = SIGNATURE_RSA;
			}
			else if (Cmo.GM(signatureMethod, "RSA-MD5"))
			{
				rsa.Q(7);
				signatureType = SIGNATURE_RSA;
			}
			else if (Cmo.GM(signatureMethod, "DSA-SHA1"))
			{
				dsa.K(0);
				signatureType = SIGNATURE_DSA;
			}
			else if (Cmo.GM(signatureMethod, "ECDSA-SHA1"))
			{
				ecdsa.r(0);
				signatureType = SIGNATURE_ECDSA;
			}
			else if (Cmo.GM(signatureMethod, "ECDSA-SHA224"))
			{
				ecdsa.r(1);
				signatureType = SIGNATURE_ECDSA;
			}
			else if (Cmo.GM(signatureMethod, "ECDSA-SHA256"))
			{
				ecdsa.r(2);
				signatureType = SIGNATURE_ECDSA;
			}
			else if (Cmo.GM(signatureMethod, "ECDSA-SHA384"))
			{
				ecdsa.r(3);
				signatureType = SIGNATURE_ECDSA;
			}
			else if (Cmo.GM(signatureMethod, "ECDSA-SHA512"))
			{
				ecdsa.r(4);
				signatureType = SIGNATURE_ECDSA;
			}
			else if (Cmo.GM(signatureMethod, "HMAC-SHA1"))
			{
				signatureType = SIGNATURE_HMACSHA1;
			}
			else
			{
				throw new oeJ(602,
					Gb("Signature algorithm '{0}' is not supported.",
						signatureMethod));
			}

			// Every branch signs these canonical bytes, not the SignedInfo string as it was passed
			// in.
			byte[] data = oeu.aT(canonicalXml.F());

			if (signatureType == SIGNATURE_RSA)
			{
				rsa.m(certificate);
				rsa.h(data);
				rsa.JE();
				signatureValue.I(oeu.al(oeu.a(rsa.F(), false)));
			}
			else if (signatureType == SIGNATURE_DSA)
			{
				dsa.I(certificate);
				dsa.P(data);
				dsa.a();
				signatureValue.I(oeu.al(oeu.a(dsa.W(), false)));
			}
			else if (signatureType == SIGNATURE_HMACSHA1)
			{
				hmac.B(false);
				hmac.m(11);
				hmac.V(data);
				// The key is checked after the data is set, and an empty key throws 602 before
				// hmac.I() is called.
				if (hmacKey.B() > 0)
				{
					hmac.J(hmacKey.e());
				}
				else
				{
					throw new oeJ(602, "HMAC key is not set.");
				}
				hmac.I();
				signatureValue.I(oeu.al(oeu.a(hmac.Q(), false)));
			}
			else if (signatureType == SIGNATURE_ECDSA)
			{
				ecdsa.fP(certificate);
				ecdsa.e(data);
				ecdsa.sc();
				signatureValue.I(oeu.al(oeu.a(ecdsa.e(), false)));
			}

			K(Gb("Signature value: {0}", signatureValue.F()));
		}
	}
}
