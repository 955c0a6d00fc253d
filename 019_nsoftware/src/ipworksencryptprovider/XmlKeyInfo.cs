/*
 * Holds the pieces of one ds:KeyInfo element, reads them with ParseKeyInfo and writes them with
 * ConstructKeyInfo. ParseKeyInfo rejects PGPData, fills the string fields and the certificate list
 * from paths under prefix, and joins RetrievalMethod transform algorithms with commas. When a jGH
 * is given, it loads that object from X509Data or KeyValue and records the result in
 * ParseSucceeded. ConstructKeyInfo writes rawKeyInfo as is when present, and otherwise builds
 * markup from the fields.
 */
using System;

namespace ipworksencryptprovider {
  internal sealed class XmlKeyInfo : QUz
  {
    public jEW id = new jEW();

    public jEW keyName = new jEW();

    public jEW x509Data = new jEW();

    public jEW keyValue = new jEW();

    public jEW retrievalMethodURI = new jEW();

    public jEW retrievalMethodType = new jEW();

    public jEW retrievalMethodTransforms = new jEW();

    public jEW rawKeyInfo = new jEW();

    /// <summary>
    /// Extra markup written after X509Data inside a built KeyInfo.
    /// </summary>
    public jEW extraKeyInfo = new jEW();

    public jEz x509Certificates = new jEz();

    public bool ParseSucceeded;

    public XmlKeyInfo() {
      nF();
    }

    public override void nF()
    {
      id.a();
      keyName.a();
      x509Data.a();
      keyValue.a();
      retrievalMethodURI.a();
      retrievalMethodType.a();
      retrievalMethodTransforms.a();
      rawKeyInfo.a();
      x509Certificates.L();
      ParseSucceeded = false;
    }

    public void ParseKeyInfo(QHU sender, jfD xNav, string startPath, string prefix, jGH cert, bool errorIfFailure)
    {
      W("Parsing KeyInfo element:");
      W(startPath);

      xNav.OO(true);
      xNav.bo(startPath);

      // PGPData stops parsing with jAv code 602 before any field is read.
      if (xNav.OJ(ty("{0}{1}", prefix, "/KeyInfo/PGPData")))
        throw new jAv(602, "PGPData format is not supported.");

      s(xNav, ty("{0}{1}", prefix, "/KeyInfo"), "id", id);
      tJ(xNav, ty("{0}{1}", prefix, "/KeyInfo/KeyName"), keyName);
      s(xNav, ty("{0}{1}", prefix, "/KeyInfo/RetrievalMethod"), "URI", retrievalMethodURI);
      s(xNav, ty("{0}{1}", prefix, "/KeyInfo/RetrievalMethod"), "Type", retrievalMethodType);
      tC(xNav, ty("{0}{1}", prefix, "/KeyInfo/X509Data"), x509Data);
      tC(xNav, ty("{0}{1}", prefix, "/KeyInfo/KeyValue"), keyValue);

      // The captured X509Data content is wrapped in its own tags here, so ConstructKeyInfo writes
      // x509Data without adding tags.
      if (x509Data.N() > 0)
        x509Data.W(QQ("<X509Data>{0}</X509Data>", x509Data.Q()));

      x509Certificates.L();

      string certPath = ty("{0}{1}", prefix, "/KeyInfo/X509Data/X509Certificate");

      // Certificates are numbered from [1], and the loop stops at the first missing index, so a
      // gap ends the list.
      if (xNav.OJ(certPath))
      {
        int i = 1;

        certPath = T("{0}{1}[{2}]", prefix, "/KeyInfo/X509Data/X509Certificate", i);

        while (xNav.OJ(certPath))
        {
          xNav.Oq(certPath);

          x509Certificates.wl(xNav.Te());

          i++;

          certPath = T("{0}{1}[{2}]", prefix, "/KeyInfo/X509Data/X509Certificate", i);
        }
      }

      // -1 marks a missing Transforms element; the loop below then does not run.
      int numOfTransforms = -1;

      if (xNav.OJ(ty("{0}{1}", prefix, "/KeyInfo/RetrievalMethod/Transforms")))
      {
        xNav.Oq(ty("{0}{1}", prefix, "/KeyInfo/RetrievalMethod/Transforms"));
        numOfTransforms = xNav.TT();
      }

      jEW path = new jEW();

      path.W(ty("{0}{1}", prefix, "/KeyInfo/RetrievalMethod/Transforms"));

      int prevPathLen = path.N();

      for (int i = 0; i < numOfTransforms; i++)
      {
        // path is cut back to the Transforms path before each index is added, giving
        // ".../Transforms/[1]", then "[2]", and so on.
        path.QJ(prevPathLen);
        path.Q(QN("/[{0}]", i + 1));

        xNav.Oq(path.Q());

        string xpath = xNav.e("Algorithm");

        jEW algorithmPath = new jEW();

        U(xpath, algorithmPath);

        // Algorithms are joined with commas, which ConstructKeyInfo splits on with tP.
        if (retrievalMethodTransforms.N() > 0)
          retrievalMethodTransforms.Q(",");
        retrievalMethodTransforms.Q(algorithmPath.Q());
      }

      // Without a certificate object, no load is tried and ParseSucceeded keeps its earlier value.
      if (cert != null) {
        if (x509Data.N() > 0 || keyValue.N() > 0) {
          jEW certBase64 = new jEW();

          // X509Data takes priority over KeyValue as the source for the certificate.
          if (x509Data.N() > 0)
            certBase64.Q(x509Data.Q());
          else
            certBase64.Q(keyValue.Q());

          try
          {
            cert.x(jAU.ok(certBase64.Q()));

            cert.L(17);
            cert.M("*");
          }
          catch (Exception ex1)
          {
            if (sender != null)
              sender.FireError(611, "Failed to parse certificate: " + jAv.d(ex1));

            ParseSucceeded = false;
            return;
          }

          ParseSucceeded = true;
        }
        else if (errorIfFailure)
        {
          if (sender != null)
            sender.FireError(611, "Failed to parse certificate: KeyInfo does not contain X509Data or KeyValue.");

          ParseSucceeded = false;
        }
      }
    }

    public void ConstructKeyInfo(jEW sb, bool raw)
    {
      // rawKeyInfo takes priority over every field; with raw true, a() is called on it after the
      // copy.
      if (rawKeyInfo.N() > 0)
      {
        sb.QB(rawKeyInfo);

        if (raw)
          rawKeyInfo.a();
      }
      else
      {
        jEW rawKeyInfoStart = new jEW();

        jEW rawKeyInfoInner = new jEW();

        jEW rawKeyInfoEnd = new jEW();

        // With an Id, the start tag goes into rawKeyInfoInner, so a KeyInfo holding only an Id is
        // still written; without one, the start tag is written only if inner content exists.
        if (id.N() > 0)
        {
          rawKeyInfoInner.Q(ty("<KeyInfo xmlns=\"{0}\" Id=\"{1}\">", "http://www.w3.org/2000/09/xmldsig#", id.Q()));
        }
        else
        {
          rawKeyInfoStart.Q(QQ("<KeyInfo xmlns=\"{0}\">", "http://www.w3.org/2000/09/xmldsig#"));
        }

        if (keyName.N() > 0)
        {
          rawKeyInfoInner.Q(QQ("<KeyName>{0}</KeyName>", keyName.Q()));
        }

        if (keyValue.N() > 0)
        {
          rawKeyInfoInner.Q(QQ("<KeyValue>{0}</KeyValue>", keyValue.Q()));
        }

        if (retrievalMethodURI.N() > 0 || retrievalMethodType.N() > 0 || retrievalMethodTransforms.N() > 0)
        {
          rawKeyInfoInner.Q("<RetrievalMethod");
          if (retrievalMethodURI.N() > 0)
          {
            rawKeyInfoInner.Q(QQ(" URI=\"{0}\"", retrievalMethodURI.Q()));
          }
          if (retrievalMethodType.N() > 0)
          {
            rawKeyInfoInner.Q(QQ(" Type=\"{0}\"", retrievalMethodType.Q()));
          }
          // Transforms make RetrievalMethod a full element: "a,b" yields two Transform entries;
          // otherwise the element is self-closing.
          if (retrievalMethodTransforms.N() > 0)
          {
            rawKeyInfoInner.Q(">");

            jEz transformList = new jEz();

            tP(retrievalMethodTransforms.Q(), ",", transformList);

            if (transformList.f() > 0)
            {
              rawKeyInfoInner.Q("<Transforms>");
              for (int i = 0; i < transformList.f(); i++)
              {
                jEW algorithmURI = new jEW();

                U(transformList.wh(i), algorithmURI);

                rawKeyInfoInner.Q(QQ("<Transform Algorithm=\"{0}\"></Transform>", algorithmURI.Q()));
              }
              rawKeyInfoInner.Q("</Transforms>");
            }

            rawKeyInfoInner.Q("</RetrievalMethod>");
          }
          else
          {
            rawKeyInfoInner.Q("/>");
          }
        }

        if (x509Data.N() > 0)
        {
          rawKeyInfoInner.Q(x509Data.Q());
        }

        if (extraKeyInfo.N() > 0)
        {
          rawKeyInfoInner.Q(extraKeyInfo.Q());
        }

        rawKeyInfoEnd.Q("</KeyInfo>");

        // Nothing is written when there is no inner content, not even the end tag.
        if (rawKeyInfoInner.N() > 0)
        {
          sb.Q(rawKeyInfoStart.Q());
          sb.Q(rawKeyInfoInner.Q());
          sb.Q(rawKeyInfoEnd.Q());
        }
      }
    }
  }
}
