/*
 * Computes an XML signature value: canonicalizes the given XML's SignedInfo with the chosen
 * method, signs the UTF-8 bytes of that text with RSA, DSA, ECDSA or HMAC as picked by
 * signatureMethod, and stores the base64 result in signatureValue.
 */
using System;
using System.Text;
using System.Windows.Forms;
namespace XmlEncryption {
internal sealed class SignatureValueCalculator : PipeBase
{

  /// <summary>
  /// All four signing objects are created up front, but only the one selected by signerType is
  /// configured and used. The certificate is needed for the RSA, DSA and ECDSA methods, and hmacKey
  /// only for HMAC-SHA1.
  /// </summary>
  public void CalculateSignatureValue(string xml, string canonicalizationMethod, bool includeComments, bool exclusive, string signatureMethod, CertificateHandle certificate, ByteBuffer2 hmacKey, ByteBuffer signatureValue)  {
    ByteBuffer canonical = new ByteBuffer();


    RsaProcessor rsa = new RsaProcessor(null, new object());
    DsaProcessor dsa = new DsaProcessor(null, new object());
    CryptoProcessor2 ecdsa = new CryptoProcessor2(null, new object());
    HashEngine hmac = new HashEngine(null, new object());
    TransformPipe2 pipe=new TransformPipe2();
    // Set by the method name below: 0 RSA, 1 DSA, 2 HMAC, 3 ECDSA. The value -1 never reaches
    // signing, because an unknown name throws first.
    int signerType = -1;

    LogStatus(@"Starting to calculate signature value.");
    LogStatus(Format("Signature method: {0}", signatureMethod));
    pipe.SetProcessor(GetProcessor());
    // Only the SignedInfo element is canonicalized, with the comment and exclusive flags passed
    // through.
    pipe.AddCanonicalProcessor(canonicalizationMethod, "SignedInfo", includeComments, exclusive, "");
    pipe.ProcessInput(xml, true);
    canonical.SetText(pipe.GetResult());


    // Names are matched one by one, and each one sets the hash id on the matching signer. Any name
    // not listed throws 602, so adding a method needs a new branch here.
    if (NameEquals(signatureMethod, @"RSA-SHA256"))
    {
      rsa.SetHashAlgorithm(2);
      signerType = 0;
    }
    else if (NameEquals(signatureMethod, @"RSA-SHA1"))
    {
      rsa.SetHashAlgorithm(0);
      signerType = 0;
    }
    else if (NameEquals(signatureMethod, @"RSA-SHA224"))
    {
      rsa.SetHashAlgorithm(1);
      signerType = 0;
    }
    else if (NameEquals(signatureMethod, @"RSA-SHA384"))
    {
      rsa.SetHashAlgorithm(3);
      signerType = 0;
    }
    else if (NameEquals(signatureMethod, @"RSA-SHA512"))
    {
      rsa.SetHashAlgorithm(4);
      signerType = 0;
    }
    else if (NameEquals(signatureMethod, @"RSA-MD5"))
    {
      rsa.SetHashAlgorithm(7);
      signerType = 0;
    }
    else if (NameEquals(signatureMethod, @"DSA-SHA1"))
    {
      dsa.SetHashAlgorithm(0);
      signerType = 1;
    }
    else if (NameEquals(signatureMethod, @"ECDSA-SHA1"))
    {
      ecdsa.SetHashAlgorithm(0);
      signerType = 3;
    }
    else if (NameEquals(signatureMethod, @"ECDSA-SHA224"))
    {
      ecdsa.SetHashAlgorithm(1);
      signerType = 3;
    }
    else if (NameEquals(signatureMethod, @"ECDSA-SHA256"))
    {
      ecdsa.SetHashAlgorithm(2);
      signerType = 3;
    }
    else if (NameEquals(signatureMethod, @"ECDSA-SHA384"))
    {
      ecdsa.SetHashAlgorithm(3);
      signerType = 3;
    }
    else if (NameEquals(signatureMethod, @"ECDSA-SHA512"))
    {
      ecdsa.SetHashAlgorithm(4);
      signerType = 3;
    }
    else if (NameEquals(signatureMethod, @"HMAC-SHA1"))
    {
      signerType = 2;
    }
    else
    {
      throw new EngineException(602, Format(@"Signature algorithm '{0}' is not supported.", signatureMethod));
    }

    // The signed bytes are the UTF-8 encoding of the canonical text, so the verifier has to
    // canonicalize in the same way.
    Byte[] data =ByteArrayHelper.ToUtf8Bytes(canonical.GetText());
    if (signerType == 0)
    {
      rsa.PrivateKeyCertificate(certificate);


      rsa.SetInputData(data);

      rsa.ComputeSignature();
      signatureValue.SetText(ByteArrayHelper.ToText(ByteArrayHelper.Base64Encode(rsa.GetSignature(), false)));

    }
    else if (signerType == 1)
    {
      dsa.SetCertificate(certificate);


      dsa.SetInputData(data);

      dsa.Sign();
      signatureValue.SetText(ByteArrayHelper.ToText(ByteArrayHelper.Base64Encode(dsa.GetSignature(), false)));

    }
    else if (signerType == 2)
    {
      // HMAC output is kept raw here and base64-encoded below like the other signatures.
      hmac.SetEncodeOutput(false);
      hmac.SetAlgorithm(11);
      hmac.SetInputData(data);
      // An empty HMAC key is rejected; the signature must be keyed.
      if (hmacKey.GetLength() == 0)
      {
        throw new EngineException(602, @"HMAC key is not set.");
      }
      hmac.SetKey(hmacKey.GetBytes());

      hmac.ComputeHash();
      signatureValue.SetText(ByteArrayHelper.ToText(ByteArrayHelper.Base64Encode(hmac.GetHashValue(), false)));

    }
    else if (signerType == 3)
    {
      ecdsa.SetKeyCertificate(certificate);


      ecdsa.SetInputData(data);

      ecdsa.SignData();
      signatureValue.SetText(ByteArrayHelper.ToText(ByteArrayHelper.Base64Encode(ecdsa.GetSignatureBuffer(), false)));
    }

    LogStatus(Format("Signature value: {0}", signatureValue.GetText()));
  }

}
}
