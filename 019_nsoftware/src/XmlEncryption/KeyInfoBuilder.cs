/*
 * Reads and writes the XML Signature KeyInfo block that sits inside an encrypted element.
 * ParseKeyInfo pulls KeyInfo attributes and children from a parser into string buffers and
 * collects X509Certificate entries into Certificates. It also joins the RetrievalMethod transform
 * algorithms into one comma-separated Transforms value and, when given a certificate object, loads
 * it from the X509Data or KeyValue content. WriteKeyInfo reverses this: it either replays
 * CachedXml or rebuilds the markup from the same buffers. EncryptedDataBuilder owns one instance
 * and calls both methods.
 */
namespace XmlEncryption {
  using System;
    #pragma warning disable 1591
  internal sealed class KeyInfoBuilder : SignatureUtilities {
    // Constructor
    public KeyInfoBuilder() : base() {
      Reset();
    }

    /// <summary>
    /// Runs from the constructor, and also sets CertificateParsed back to false.
    /// </summary>
    public override void Reset() {

      KeyId.xF();
      KeyName.xF();
      KeyValue.xF();
      X509Data.xF();
      RetrievalType.xF();
      RetrievalUri.xF();
      Transforms.xF();
      CachedXml.xF();
      Certificates.U();
      CertificateParsed = false;
    }
    /// <summary>
    /// basePath positions the parser, and baseParamsPath is prefixed to every KeyInfo lookup, so a
    /// caller passes the path of the enclosing element. With a null certificate only the buffers
    /// are filled. With a null sender, failures only set CertificateParsed and are not reported.
    /// </summary>
    public void ParseKeyInfo(XmlTransformer sender, XmlNodeContext xpathParser, string basePath, string baseParamsPath, CertificateRef certificate, bool requireCertificate) {
      r("Parsing KeyInfo element:");
      r(basePath);

      xpathParser.St(true);

      xpathParser.ii(basePath);

      // PGPData ends parsing with error 602 before any field is read.
      if (xpathParser.SG(U("{0}{1}", baseParamsPath, "/KeyInfo/PGPData"))) {
        throw new ArchiveException(602, "PGPData format is not supported.");
      }

      e(xpathParser, U("{0}{1}", baseParamsPath, "/KeyInfo"), "id", KeyId);
      I(xpathParser, U("{0}{1}", baseParamsPath, "/KeyInfo/KeyName"), KeyName);

      e(xpathParser, U("{0}{1}", baseParamsPath, "/KeyInfo/RetrievalMethod"), "URI", RetrievalUri);
      e(xpathParser, U("{0}{1}", baseParamsPath, "/KeyInfo/RetrievalMethod"), "Type", RetrievalType);

      b(xpathParser, U("{0}{1}", baseParamsPath, "/KeyInfo/X509Data"), X509Data);
      b(xpathParser, U("{0}{1}", baseParamsPath, "/KeyInfo/KeyValue"), KeyValue);

      // X509Data is stored wrapped in its own element so WriteKeyInfo can copy it out unchanged.
      // KeyValue, by contrast, is wrapped at write time.
      if (X509Data.xu() > 0) {
        X509Data.v(Be("<X509Data>{0}</X509Data>", X509Data.xw()));
      }

      // Certificates are looked up by 1-based index until the first missing one. With two
      // certificates the loop reads [1] and [2], then stops when [3] is not found.
      Certificates.U();
      string x509CertificateParam = U("{0}{1}", baseParamsPath, "/KeyInfo/X509Data/X509Certificate");
      if (xpathParser.SG(x509CertificateParam)) {
        int num = 1;
        x509CertificateParam = p("{0}{1}[{2}]", baseParamsPath, "/KeyInfo/X509Data/X509Certificate", num);
        while (xpathParser.SG(x509CertificateParam)) {

          xpathParser.Sm(x509CertificateParam);
          Certificates.e(xpathParser.EE());

          num++;
          x509CertificateParam = p("{0}{1}[{2}]", baseParamsPath, "/KeyInfo/X509Data/X509Certificate", num);
        }
      }
      // pathCount stays -1 when there is no Transforms element, which keeps the loop below from
      // running.
      int pathCount = -1;
      if (xpathParser.SG(U("{0}{1}", baseParamsPath, "/KeyInfo/RetrievalMethod/Transforms"))) {
        xpathParser.Sm(U("{0}{1}", baseParamsPath, "/KeyInfo/RetrievalMethod/Transforms"));
        pathCount = xpathParser.EN();
      }
      ByteBuffer3 transPathBase = new ByteBuffer3();
      transPathBase.v(U("{0}{1}", baseParamsPath, "/KeyInfo/RetrievalMethod/Transforms"));
      // transPathBaseCount is taken before any child index is added and is handed to EN at the
      // start of each pass. Every pass therefore builds its child path from the same base value.
      int transPathBaseCount = transPathBase.xu();

      for (int i = 0; i < pathCount; i++) {
        transPathBase.EN(transPathBaseCount);
        transPathBase.k(Bk("/[{0}]", i + 1));
        xpathParser.Sm(transPathBase.xw());
        string transform1 = xpathParser.c("Algorithm");
        ByteBuffer3 transMem = new ByteBuffer3();
        v(transform1, transMem);
        // A comma is added only when Transforms already has content, so there is never a leading
        // comma. WriteKeyInfo passes the same comma to D when rebuilding the Transform elements.
        if (Transforms.xu() > 0) {
          Transforms.k(",");
        }
        Transforms.k(transMem.xw());
      }
      // The certificate is loaded only when a certificate object was supplied. X509Data wins over
      // KeyValue when both are present.
      if (certificate != null) {
        if (X509Data.xu() > 0 || KeyValue.xu() > 0) {

          ByteBuffer3 decodedMem = new ByteBuffer3();
          if (X509Data.xu() > 0) {
            decodedMem.k(X509Data.xw());
          } else {
            decodedMem.k(KeyValue.xw());
          }

          // Any exception during loading is reported as error 611 through sender and returns early
          // with CertificateParsed false. The caller therefore learns of the failure from the
          // flag, not from an exception.
          try {
            certificate.d(StringUtils.nJ(decodedMem.xw()));
            certificate.k(17);
            certificate.I("*");

          }  catch (Exception ex) {
            // fire a FireError event
            
            if (sender != null) {
              sender.FireError(611, "Failed to parse certificate: " + ArchiveException.k(ex));
            }
            CertificateParsed = false;
            return;
          }
          CertificateParsed = true;
        } else if (requireCertificate) {
          // fire a FireError event
          if (sender != null) {
            // Reached only when requireCertificate is set. Without it, a KeyInfo lacking both
            // sources leaves CertificateParsed at its earlier value.
            sender.FireError(611, "Failed to parse certificate: KeyInfo does not contain X509Data or KeyValue.");
          }
          CertificateParsed = false;
        }
      }
    }

    /// <summary>
    /// When CachedXml has content it is written in place of rebuilt markup, and freeMemAfterFlush
    /// decides whether xF is then applied to it.
    /// </summary>
    public void WriteKeyInfo(ByteBuffer3 data, bool freeMemAfterFlush) {

      if (CachedXml.xu() > 0) {
        data.Ek(CachedXml);
        if (freeMemAfterFlush) {
          CachedXml.xF();
        }
      } else {
        ByteBuffer3 xmlInfoMem = new ByteBuffer3();
        ByteBuffer3 postMem = new ByteBuffer3();
        ByteBuffer3 preMem = new ByteBuffer3();

        // With an Id the opening tag goes into preMem, and preMem alone decides whether anything
        // is written, so an Id-only KeyInfo is still emitted. Without an Id the tag waits in
        // xmlInfoMem and is dropped if no child content follows.
        if (KeyId.xu() > 0) {
          preMem.k(U("<KeyInfo xmlns=\"{0}\" Id=\"{1}\">", "http://www.w3.org/2000/09/xmldsig#", KeyId.xw()));
        } else {
          xmlInfoMem.k(Be("<KeyInfo xmlns=\"{0}\">", "http://www.w3.org/2000/09/xmldsig#"));
        }
        if (KeyName.xu() > 0) {
          preMem.k(Be("<KeyName>{0}</KeyName>", KeyName.xw()));
        }
        if (KeyValue.xu() > 0) {
          preMem.k(Be("<KeyValue>{0}</KeyValue>", KeyValue.xw()));
        }
        // RetrievalMethod is written when any of its three values exist. Without Transforms it
        // closes itself; otherwise its Transform children are rebuilt from the comma-joined list.
        if (RetrievalUri.xu() > 0 || RetrievalType.xu() > 0 || Transforms.xu() > 0) {
          preMem.k("<RetrievalMethod");
          if (RetrievalUri.xu() > 0) {
            preMem.k(Be(" URI=\"{0}\"", RetrievalUri.xw()));
          }
          if (RetrievalType.xu() > 0) {
            preMem.k(Be(" Type=\"{0}\"", RetrievalType.xw()));
          }
          if (Transforms.xu() > 0) {
            preMem.k(">");
            StringList Strings = new StringList();
            D(Transforms.xw(), ",", Strings);
            if (Strings.X() > 0) {
              preMem.k("<Transforms>");
              for (int i = 0; i < Strings.X(); i++) {
                ByteBuffer3 mem = new ByteBuffer3();
                v(Strings.p(i), mem);
                preMem.k(Be("<Transform Algorithm=\"{0}\"></Transform>", mem.xw()));
              }
              preMem.k("</Transforms>");
            }
            preMem.k("</RetrievalMethod>");
          } else {
            preMem.k("/>");
          }
        }
        // X509Data is copied without a wrapper here because ParseKeyInfo already stored it with
        // its element tags.
        if (X509Data.xu() > 0) {
          preMem.k(X509Data.xw());
        }
        if (ExtraXml.xu() > 0) {
          preMem.k(ExtraXml.xw());
        }
        postMem.k("</KeyInfo>");
        if (preMem.xu() > 0) {
          data.k(xmlInfoMem.xw());
          data.k(preMem.xw());
          data.k(postMem.xw());
        }
      }
    }


    // Properties
    public bool CertificateParsed = false;
    public ByteBuffer3 KeyId = new ByteBuffer3();
    public ByteBuffer3 KeyName = new ByteBuffer3();
    public ByteBuffer3 KeyValue = new ByteBuffer3();
    public ByteBuffer3 X509Data = new ByteBuffer3();
    public ByteBuffer3 RetrievalType = new ByteBuffer3();
    public ByteBuffer3 RetrievalUri = new ByteBuffer3();
    public ByteBuffer3 Transforms = new ByteBuffer3();
    public ByteBuffer3 CachedXml = new ByteBuffer3();
    public ByteBuffer3 ExtraXml = new ByteBuffer3();
    /// <summary>
    /// One entry per X509Certificate element in document order, filled by ParseKeyInfo;
    /// WriteKeyInfo does not read it.
    /// </summary>
    public StringList Certificates = new StringList();
  }
  #pragma warning restore 1591

}
