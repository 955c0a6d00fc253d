/*
 * Encrypts text in pieces and emits the output as text. EncryptData stores the algorithm, makes an
 * IV with GenerateInitVector, sets up one of three cipher objects with the key and IV, and places
 * the IV bytes first in working so they lead the output. SpyData feeds each piece through
 * DoEncryptSpy with final false, and FinishStop makes the final call and logs. Output goes to the
 * parser's Eb, or to tempDataStream when no parser was given.
 */
namespace ipworksencryptprovider {
  internal sealed class XmlEncryptStream : XmlCipherStream
  {
    private QHj parser;

    private Qik desStream;
    private Qib aesStream;
    private QUX otherStream;

    private jEY working = new jEY();

    private jEW encryptLog = new jEW();

    private jEW tempDataStream = new jEW();

    public XmlEncryptStream() : base(null, new object())
    {
    }

    public void EncryptData(QHj notifier, jEY key, string rawAlg)
    {
      jEW iv = new jEW();

      parser = notifier;
      // The algorithm must be stored before GenerateInitVector, because that method decides
      // through isAES and isGCM, which read tempRawAlgorithmStr.
      tempRawAlgorithmStr.W(rawAlg);

      GenerateInitVector(rawAlg, iv);

      tempDataStream.a();
      encryptLog.a();

      if (notifier != null) {
        Y(((QUz)notifier).Q());
      }

      W("Starting to encrypt data.");
      W(QQ("Algorithm: {0}.", rawAlg));

      if (isAES()) {
        aesStream = new Qib(null, new object());
        int size = 128;

        if (QE(tempRawAlgorithmStr.Q(), "AES192")) size = 192;
        if (QE(tempRawAlgorithmStr.Q(), "AES256")) size = 256;

        aesStream.r(size);
        aesStream.L(key.p());
        aesStream.d(iv.H());

        if (isGCM())
        {
          aesStream.od(true);
          aesStream.oL(128);
          aesStream.x(6);
        }
      }
      else if (V(tempRawAlgorithmStr.Q(), "DES")) {
        if (jAQ.kvn) throw new jAv("DES is not supported in FIPS compliant mode.");
        desStream = new Qik(null, new object());
        desStream.L(key.p());
        desStream.d(iv.H());
      }
      else {
        otherStream = new QUX(null, new object());
        otherStream.L(key.p());
        otherStream.d(iv.H());
      }

      working.to(iv.H(), iv.N());
    }

    public void SpyData(string data)
    {
      DoEncryptSpy(jAU.ok(data), false);
    }

    public void FinishStop()
    {
      // The final call passes jAQ.A as data, so only what the cipher still holds is produced.
      DoEncryptSpy(jAQ.A, true);

      W("Encrypting finished.");
      e(QQ("Encrypt result: {0}", encryptLog.Q()));
      encryptLog.a();
    }

    private void DoEncryptSpy(byte[] data, bool final)
    {
      byte[] newData = null;

      if (isAES())
      {
        newData = aesStream.G(data, final);
      }
      else if (V(tempRawAlgorithmStr.Q(), "DES"))
      {
        if (jAQ.kvn) throw new jAv("DES is not supported in FIPS compliant mode.");
        newData = desStream.G(data, final);
      }
      else
      {
        newData = otherStream.G(data, final);
      }
      if (newData.Length != 0) {
        working.U(newData);

        // Unless final, only a multiple of three bytes is converted: with working.U() at 20, i is
        // 18, and on the final call i is the whole count.
        int i = working.U() / 3 * 3;

        jEW a = new jEW();
        jEY b = new jEY();

        if (final)
          i = working.U();

        b.to(working.p(), i);

        a.W(jAU.ou(jAU.Q(b.p(), false)));

        QD(working, i);

        PushData(a.Q());

        if (parser != null)
          parser.Eb(0, a.Q());
        else
          tempDataStream.Q(a.Q());
      }
    }

    private void PushData(string data)
    {
      if (Q() != null && Q().Dz() == 3)
        encryptLog.Q(data);
    }

    /// <summary>
    /// Bits chosen: 128 for AES, 64 for names passing the DES or 3DES test, and 96 for GCM, which
    /// overrides AES. After dividing by 8 that gives 16, 8 or 12 bytes, matching the IV lengths
    /// XmlDecryptStream expects for AES, DES and GCM; any other name leaves 0.
    /// </summary>
    private void GenerateInitVector(string algorithm, jEW iv)
    {
      int keyLength = 0;

      if (isAES()) keyLength = 128;

      if (V(algorithm, "DES") || V(algorithm, "3DES")) keyLength = 64;

      if (isGCM()) keyLength = 96;

      keyLength /= 8;
      iv.a();

      Qvj.G(iv, keyLength);
    }
  }
}
