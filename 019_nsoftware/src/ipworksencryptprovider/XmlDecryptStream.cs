/*
 * Decrypts a cipher value that arrives in pieces. DecryptData stores the algorithm, builds one of
 * three cipher objects from it and sets ivlen. Each bo call turns a text piece through jXY into
 * bytes in working, and bz makes the final call. DoNextStep collects the first ivlen bytes in
 * original as the IV, hands them to DecryptCryptInit, and then sends the remaining bytes through
 * DoDecryptCrypt. Its output goes to the parser's Eb, or to tempDataStream when no parser was
 * given.
 */
namespace ipworksencryptprovider {
  internal sealed class XmlDecryptStream : XmlCipherStream
  {
    private QHj parser;

    private Qik desStream;
    private Qib aesStream;
    private QUX otherStream;

    private int ivlen;
    private int readoffs;

    private jEY working = new jEY();
    private jEY original = new jEY();

    private jEW decryptedLog = new jEW();

    private jAD tempDataStream = new jAD();

    public XmlDecryptStream() : base(null, new object())
    {
    }

    /// <summary>
    /// IV length by branch: 16 for AES, 12 for GCM, and 8 for DES and for every other name, which
    /// goes to QUX.
    /// </summary>
    public void DecryptData(QHj notifier, jEY key, string rawAlg)
    {
      parser = notifier;

      tempDataStream.B();

      if (notifier != null) {
        Y(((QUz)notifier).Q());
      }

      tempRawAlgorithmStr.W(rawAlg);

      original.a();
      decryptedLog.a();

      W("Starting to decrypt data.");
      W(QQ("Algorithm: {0}.", rawAlg));

      // readoffs 0 means the IV is still incomplete, and 1 means the cipher has been set up;
      // DoNextStep moves it from 0 to 1 once.
      readoffs = 0;
      if (isAES()) {
        aesStream = new Qib(null, new object());
        int size = 128;

        // The size starts at 128 and becomes 192 or 256 when the QE test for that name holds.
        if (QE(tempRawAlgorithmStr.Q(), "AES192")) size = 192;
        if (QE(tempRawAlgorithmStr.Q(), "AES256")) size = 256;

        aesStream.r(size);
        aesStream.L(key.p());

        ivlen = 16;

        if (isGCM())
        {
          ivlen = 12;
          aesStream.od(true);
          aesStream.oL(128);
          aesStream.x(6);
        }
      }
      else if (V(tempRawAlgorithmStr.Q(), "DES")) {
        // In jAQ.kvn mode a DES name throws jAv before any cipher object is made; the same check
        // guards the later DES steps.
        if (jAQ.kvn) throw new jAv("DES is not supported in FIPS compliant mode.");
        desStream = new Qik(null, new object());
        desStream.L(key.p());
        ivlen = 8;
      }
      else {
        otherStream = new QUX(null, new object());
        otherStream.L(key.p());
        ivlen = 8;
      }
    }

    public override void bo(string data)
    {
      jXY xpathData = new jXY(null, base.l);

      xpathData.N(jAU.ok(data));
      xpathData.B(1);
      xpathData.N();

      working.U(xpathData.B());
      // Every piece is passed on at once with final false; only bz passes true.
      DoNextStep(false);
    }

    public override void bz()
    {
      DoNextStep(true);

      W("Decrypting finished.");
      e(QQ("Decrypt result: {0}", decryptedLog.Q()));
    }

    private void DoNextStep(bool final)
    {
      int cnt = working.U();

      jEY box = new jEY();
      box.to(working.p(), cnt);
      QD(working, cnt);

      if (readoffs == 0)
      {
        // Takes the smaller of box.U() and the IV bytes still missing. With ivlen 16, original.U()
        // 10 and box.U() 20, the count is 6.
        int initVectorBytesCount = box.U() > ivlen - original.U() ? ivlen - original.U() : box.U();
        if (initVectorBytesCount > 0) {
          original.tm(box.p(), initVectorBytesCount);
          QD(box, initVectorBytesCount);
        }

        // Set-up happens once original.U() equals ivlen; until then nothing reaches
        // DoDecryptCrypt.
        if (original.U() == ivlen) {
          DecryptCryptInit(original.p());
          readoffs = 1;
        }
      }

      // Once readoffs is 1, this piece and every later one go straight to DoDecryptCrypt.
      if (readoffs == 1)
        DoDecryptCrypt(box.p(), final);
    }

    private void DecryptCryptInit(byte[] data)
    {
      if (isAES())
      {
        aesStream.d(data);
      }
      else if (V(tempRawAlgorithmStr.Q(), "DES"))
      {
        if (jAQ.kvn) throw new jAv("DES is not supported in FIPS compliant mode.");
        desStream.d(data);
      }
      else
      {
        otherStream.d(data);
      }
    }

    private void DoDecryptCrypt(byte[] data, bool final)
    {
      byte[] newData = null;

      if (isAES())
      {
        newData = aesStream.O(data, final);
      }
      else if (V(tempRawAlgorithmStr.Q(), "DES"))
      {
        if (jAQ.kvn) throw new jAv("DES is not supported in FIPS compliant mode.");
        newData = desStream.O(data, final);
      }
      else
      {
        newData = otherStream.O(data, final);
      }

      // Only non-empty output is logged and forwarded; with a parser it goes to Eb as type 0 text.
      if (newData.Length != 0) {
        PushData(newData);

        if (parser != null) {
          parser.Eb(0, jAU.oC(newData));
        }
        else {
          tempDataStream.W(newData);
        }
      }
    }

    private void PushData(byte[] data) {
      // decryptedLog grows only when Q() is set and its Dz() is 3; bz writes the log out.
      if (Q() != null && Q().Dz() == 3)
        decryptedLog.Q(jAU.oC(data));
    }
  }
}
