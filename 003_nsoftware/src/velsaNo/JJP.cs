/*
 * Wraps either an X.509 certificate (exw) or a PKCS#10 certificate request (exx) behind one set of
 * getters and setters, with the int exv choosing which one is live: 1 for the certificate, 2 for
 * the request, anything else for neither. Most accessors branch on exv, and the extension
 * accessors go through s(), which returns the extensions of the live object or null. Multi-valued
 * properties such as CRL locations, OCSP locations, policies and alternative names are read and
 * written as one string, joined or split on the separator S. Serial number and validity dates are
 * kept in separate fields whenever exv is not 1. Loaders reset both wrapped objects through f()
 * before copying data in, and then set exv.
 */
namespace velsaNo
{
  [aJ("Certificate", 257, "")]
  public class JJP: aw
  {
    /// <summary>
    /// Mode selector read by nearly every method: 1 means exw is live, 2 means exx is live, and any
    /// other value makes most getters return empty results and most setters do nothing.
    /// </summary>
    protected internal int exv;
    protected internal SBX509Ex.TElX509CertificateEx exw;
    protected internal SBPKCS10.TElCertificateRequest exx;
    /// <summary>
    /// Hash algorithm code used only in request mode; h() falls back to the request's signature
    /// algorithm while it holds 65535 or 32767, and every constructor starts it at 32767.
    /// </summary>
    protected internal int O;
    /// <summary>
    /// Serial number used whenever exv is not 1, because only the certificate object stores a
    /// serial itself.
    /// </summary>
    protected internal byte[] exy;
    /// <summary>
    /// Validity start used whenever exv is not 1; J is the matching validity end.
    /// </summary>
    protected internal System.DateTime exz;
    protected internal System.DateTime J;
    /// <summary>
    /// Cached or caller-set public key algorithm name; ks() refills it from the live object while
    /// it is empty.
    /// </summary>
    protected internal string eya;
    /// <summary>
    /// Cached or caller-set curve name; M() computes it only while it is empty.
    /// </summary>
    protected internal string eyb;
    /// <summary>
    /// Separator for every multi-valued string this class builds or splits; Fl() can replace it,
    /// which changes both directions at once.
    /// </summary>
    protected internal string S = "\r\n";
    /// <summary>
    /// Qualified flag and status string written by b(); sW() also reads eyc to upgrade its result.
    /// </summary>
    protected internal bool eyc;
    protected internal string eyd;

    /// <summary>
    /// Passes the current certificate and request through aT.j by reference and then replaces both
    /// with new instances, so every loader that calls this starts from fresh objects, whatever mode
    /// was active before.
    /// </summary>
    protected internal void f()
    {
      object holder = exw;
      aT.j(ref holder);
      exw = (SBX509Ex.TElX509CertificateEx)holder;
      exw = new SBX509Ex.TElX509CertificateEx(null);
      holder = exx;
      aT.j(ref holder);
      exx = (SBPKCS10.TElCertificateRequest)holder;
      exx = new SBPKCS10.TElCertificateRequest(null);
    }
    
    /// <summary>
    /// Central lookup for every extension accessor: with exv 1 it returns the certificate's
    /// extensions, with 2 the request's, otherwise null, and each caller treats null as nothing to
    /// read or write.
    /// </summary>
    protected internal SBX509Ext.TElCertificateExtensions s()
    {
      if (exv == 1)
        return exw.Extensions;
      else if (exv == 2)
        return exx.Extensions;
      else
        return null;
    }

    /// <summary>
    /// Returns a new instance built by the parameterless constructor, so it starts in certificate
    /// mode with a one-year validity window rather than as a copy of this object.
    /// </summary>
    public override aw xV()
    {
      return new JJP();
    }

    /// <summary>
    /// Always copies the private key (copyPrivateKey is true) and passes withProvider on to U.
    /// </summary>
    protected internal void e(SBX509Ex.TElX509CertificateEx cert, bool withProvider)
    {
      exv = 1;
      U(cert, true, withProvider);
    }

    /// <summary>
    /// Puts this object in certificate mode and copies cert into a fresh exw. A certificate with
    /// encoded content (CertificateSize above 0) is cloned whole; otherwise only the fields set so
    /// far are copied one by one.
    /// </summary>
    protected internal void U(SBX509Ex.TElX509CertificateEx cert, bool copyPrivateKey, bool withProvider)
    {
      exv = 1;
      f();
      // withProvider only chooses between the two Clone overloads: the three-argument one passes a
      // null third argument.
      if (cert.CertificateSize > 0)
        if (withProvider)
          cert.Clone((SBX509.TElX509Certificate)exw, copyPrivateKey, null);
        else
          cert.Clone((SBX509.TElX509Certificate)exw, copyPrivateKey);
      else
      {
        // The field-by-field branch covers a certificate that has no encoded form yet, where Clone
        // is not used.
        exw.Extensions.Assign(cert.Extensions);
        exw.PreferredHashAlgorithm = cert.PreferredHashAlgorithm;
        exw.SerialNumber = cert.SerialNumber;
        exw.ValidFrom = cert.ValidFrom;
        exw.ValidTo = cert.ValidTo;
        exw.IssuerRDN.Assign(cert.IssuerRDN);
        exw.SubjectRDN.Assign(cert.SubjectRDN);
      }
    }

    protected internal void o(SBX509.TElX509Certificate cert, bool withProvider)
    {
      f(cert, true, withProvider);
    }

    /// <summary>
    /// Same as U for the base certificate type, except that the field-by-field branch leaves
    /// PreferredHashAlgorithm at the fresh object's value.
    /// </summary>
    protected internal void f(SBX509.TElX509Certificate cert, bool copyPrivateKey, bool withProvider)
    {
      exv = 1;
      f();
      if (cert.CertificateSize > 0)
        if (withProvider)
          cert.Clone((SBX509.TElX509Certificate)exw, copyPrivateKey, null);
        else
          cert.Clone((SBX509.TElX509Certificate)exw, copyPrivateKey);
      else
      {
        exw.Extensions.Assign(cert.Extensions);
        exw.SerialNumber = cert.SerialNumber;
        exw.ValidFrom = cert.ValidFrom;
        exw.ValidTo = cert.ValidTo;
        exw.IssuerRDN.Assign(cert.IssuerRDN);
        exw.SubjectRDN.Assign(cert.SubjectRDN);
      }
    }

    /// <summary>
    /// Switches to request mode and copies request into a fresh exx with Assign; exw is also
    /// recreated by f(), so any earlier certificate is dropped.
    /// </summary>
    protected internal void K(SBPKCS10.TElCertificateRequest request)
    {
      exv = 2;
      f();
      exx.Assign(request);
    }

    /// <summary>
    /// eyc and eyd are cleared first so that a failed or negative lookup never keeps a result from
    /// an earlier call. eyc receives the qualified flag by reference from GetQualifiedStatusEx, and
    /// eyd keeps the status string.
    /// </summary>
    protected internal void b(bool allowDownload, SBStringList.TElStringList locations, SBHTTPSClient.TElHTTPSClient httpClient, SBCertValidator.TElX509CertificateValidator validator, System.DateTime validationTime)
    {
      SBTrustedList.TElTrustServiceStatusList statusList = null;
      SBTrustedListCore.TElTSLTSPType provider = null;
      SBTrustedListCore.TElTSLTSPService service = null;
      SBTrustedListCore.TElTSLServiceHistoryInstance historyInstance = null;
      bool found = false;
      eyc = false;
      eyd = "";
      // The certificate from sT() is checked whatever the mode; the list, provider, service,
      // history and found values come back by reference into locals and are not kept.
      string status = SBTrustedList.__Global.TSLManager().GetQualifiedStatusEx((SBX509.TElX509Certificate)sT(), (SBCustomCertStorage.TElCertificateLookup)null, allowDownload, locations, httpClient, validator, validationTime, ref statusList, ref provider, ref service, ref historyInstance, ref found, ref eyc);
      eyd = status;
    }

    public int e()
    {
      return exv;
    }

    /// <summary>
    /// Sets the mode directly without loading or resetting anything, so the wrapped objects keep
    /// whatever they held.
    /// </summary>
    public void q(int value)
    {
      exv = value;
    }

    /// <summary>
    /// Returns the encoded certificate or request for the live mode. Outside both modes it returns
    /// aT.P().
    /// </summary>
    public byte[] P()
    {
      int size;
      byte[] buffer = default(byte[]);
      if (exv == 1)
      {
        // The certificate is saved twice: the first call starts with size 0 and reports a size by
        // reference, and the buffer is passed through aT.El with that size before the second call
        // and again after it.
        size = 0;
        exw.SaveToBuffer(ref buffer, ref size);
        buffer = aT.El(buffer, size);
        exw.SaveToBuffer(ref buffer, ref size);
        buffer = aT.El(buffer, size);
      }
      else if (exv == 2)
        buffer = exx.SaveToBuffer();
      else
        buffer = aT.P();
      return buffer;
    }

    /// <summary>
    /// True only when bit 256 of Included is set and BasicConstraints.CA is true; with no live
    /// object it returns false.
    /// </summary>
    public bool a()
    {
      SBX509Ext.TElCertificateExtensions exts = s();
      if (exts != null)
        return (256 & exts.Included) == 256 && exts.BasicConstraints.CA;
      else
        return false;
    }

    /// <summary>
    /// Turning the flag on sets bit 256 and marks the constraint both CA and critical. Turning it
    /// off clears only that bit (-257 is ~256), leaving the BasicConstraints values in place but no
    /// longer marked as included.
    /// </summary>
    public void R(bool value)
    {
      SBX509Ext.TElCertificateExtensions exts = s();
      if (exts == null)
        return;
      if (value)
      {
        exts.Included = exts.Included | 256;
        exts.BasicConstraints.CA = true;
        exts.BasicConstraints.Critical = true;
      }
      else
        exts.Included = exts.Included & -257;
    }

    /// <summary>
    /// Returns the authority key identifier only while bit 1 of Included is set; otherwise, and
    /// with no live object, it returns aT.P().
    /// </summary>
    public byte[] U()
    {
      SBX509Ext.TElCertificateExtensions exts = s();
      if ((exts != null) && (1 & exts.Included) == 1)
        return exts.AuthorityKeyIdentifier.KeyIdentifier;
      else
        return aT.P();
    }

    /// <summary>
    /// Joins the DNS, URI and IP names of every CRL distribution point, in order, adding S after
    /// each one; names of other types and empty names are skipped. Returns "" unless bit 4096 is
    /// set.
    /// </summary>
    public string j()
    {
      SBX509Ext.TElCertificateExtensions exts = s();
      string result = "";
      if ((exts != null) && (4096 & exts.Included) == 4096)
      {
        for (int last = exts.CRLDistributionPoints.Count - 1, index = 0; index <= last; index++)
        {
          SBX509Ext.TElDistributionPoint point = exts.CRLDistributionPoints[index];
          for (int lastName = point.Name.Count - 1, nameIndex = 0; nameIndex <= lastName; nameIndex++)
          {
            SBX509Ext.TElGeneralName name = point.Name[nameIndex];
            string location;
            switch (name.NameType)
            {
              case SBX509Ext.TSBGeneralName.gnDNSName:
                location = name.DNSName;
                break;
              case SBX509Ext.TSBGeneralName.gnUniformResourceIdentifier:
                location = name.UniformResourceIdentifier;
                break;
              case SBX509Ext.TSBGeneralName.gnIPAddress:
                location = name.IpAddress;
                break;
              default:
                location = "";
                break;
            }

            if (((location != null) ? location.Length : 0) > 0)
              result = result + location + S;
          }
        }

        if (((result != null) ? result.Length : 0) > 0)
          result = SBStrUtils.__Global.StringSubstring(result, 0, ((result != null) ? result.Length : 0) - 1);
      }

      return result;
    }

    /// <summary>
    /// Replaces all CRL distribution points with one URI each, taken from value split on S. An
    /// empty value, or a split with no parts, clears bit 4096 instead.
    /// </summary>
    public void M(string value)
    {
      SBX509Ext.TElCertificateExtensions exts = s();
      if (exts != null)
      {
        if (((value != null) ? value.Length : 0) == 0)
          exts.Included = exts.Included & -4097;
        else
        {
          string[] parts = aT.d(value, S, true);
          if (((parts != null) ? parts.Length : 0) > 0)
          {
            exts.Included = exts.Included | 4096;
            SBX509Ext.TElCRLDistributionPointsExtension points = exts.CRLDistributionPoints;
            // Setting Count to the part count drops any extra points left from earlier data; each
            // remaining point is then rewritten from scratch, so none of its earlier names
            // survive.
            points.Count = (parts != null) ? parts.Length : 0;
            for (int last = ((parts != null) ? parts.Length : 0) - 1, index = 0; index <= last; index++)
            {
              SBX509Ext.TElDistributionPoint point = exts.CRLDistributionPoints[index];
              point.Included = 1;
              point.Name.Clear();
              point.Name.Add();
              point.Name[0].NameType = SBX509Ext.TSBGeneralName.gnUniformResourceIdentifier;
              point.Name[0].UniformResourceIdentifier = parts[index];
            }
          }
          else
            exts.Included = exts.Included & -4097;
        }
      }
    }

    /// <summary>
    /// Returns the curve name, computing it only while eyb is empty. Only EC key material fills it:
    /// the name from JfV.kD is tried first and the curve OID text is the fallback. For any other
    /// key eyb stays "" and the lookup runs again on the next call.
    /// </summary>
    public string M()
    {
      if ((((eyb != null) ? eyb.Length : 0) == 0))
      {
        SBPublicKeyCrypto.TElPublicKeyMaterial keyMaterial;
        if (exv == 1)
          keyMaterial = exw.KeyMaterial;
        else if (exv == 2)
          keyMaterial = exx.KeyMaterial;
        else
          keyMaterial = null;
        if (keyMaterial is SBPublicKeyCrypto.TElECKeyMaterial)
        {
          eyb = JfV.kD(((SBPublicKeyCrypto.TElECKeyMaterial)(keyMaterial)).Curve);
          if (((eyb != null) ? eyb.Length : 0) == 0)
            eyb = SBStrUtils.__Global.OIDToStr(((SBPublicKeyCrypto.TElECKeyMaterial)(keyMaterial)).CurveOID);
        }
      }

      return eyb;
    }

    /// <summary>
    /// Overrides the cached curve name; a non-empty value is then returned by M() without looking
    /// at the key.
    /// </summary>
    public void s(string value)
    {
      eyb = value;
    }

    /// <summary>
    /// Returns the certificate's SHA-1 hash as text via BinaryToString; in any other mode it
    /// returns "". L() does the same for the hash from GetKeyHashSHA1.
    /// </summary>
    public string c()
    {
      if (exv == 1)
        return SBBufferUtils.__Global.BinaryToString(SBBufferUtils.__Global.DigestToByteArray160(exw.GetHashSHA1()));
      else
        return "";
    }

    public string L()
    {
      if (exv == 1)
        return SBBufferUtils.__Global.BinaryToString(SBBufferUtils.__Global.DigestToByteArray160(exw.GetKeyHashSHA1()));
      else
        return "";
    }

    public string X()
    {
      return "";
    }

    /// <summary>
    /// Picks a hash algorithm code and names it with JfV.kU. In certificate mode the code is
    /// derived from the signature algorithm, and PreferredHashAlgorithm is used only when that is
    /// 65535 or 32767. In request mode O wins unless it is one of those two values, in which case
    /// the request's signature algorithm is used. With no mode, 32767 is passed on.
    /// </summary>
    public string h()
    {
      int hashAlgorithm;
      if (exv == 1)
        if (!(exw.SignatureAlgorithm == 65535 || exw.SignatureAlgorithm == 32767))
          hashAlgorithm = SBConstants.__Global.GetHashAlgorithmBySigAlgorithm(exw.SignatureAlgorithm);
        else
          hashAlgorithm = exw.PreferredHashAlgorithm;
      else if (exv == 2)
        if (!(O == 65535 || O == 32767))
          hashAlgorithm = O;
        else
          hashAlgorithm = SBConstants.__Global.GetHashAlgorithmBySigAlgorithm(exx.SignatureAlgorithm);
      else
        hashAlgorithm = 32767;
      return JfV.kU(hashAlgorithm);
    }

    /// <summary>
    /// Because h() prefers the signature algorithm in certificate mode, a value set here changes
    /// h() only for a certificate whose SignatureAlgorithm is 65535 or 32767. With no mode the
    /// value is ignored.
    /// </summary>
    public void I(string value)
    {
      if (exv == 1)
        exw.PreferredHashAlgorithm = JfV.kj(value);
      else if (exv == 2)
        O = JfV.kj(value);
    }

    /// <summary>
    /// In request mode this returns the request's subject, since the request object is read here
    /// through Subject only.
    /// </summary>
    public string v()
    {
      if (exv == 1)
        return JfV.I(exw.IssuerRDN);
      else if (exv == 2)
        return JfV.I(exx.Subject);
      else
        return "";
    }

    /// <summary>
    /// In request mode this returns ss(), the subject DN; in certificate mode the issuer DN is read
    /// only when both zq.ka checks pass.
    /// </summary>
    public string kf()
    {
      if (exv == 1)
        if (zq.ka((object)exw) && zq.ka((object)exw.IssuerRDN))
          return exw.IssuerRDN.SaveToDNString();
        else
          return "";
      else if (exv == 2)
        return ss();
      else
        return "";
    }

    /// <summary>
    /// Only certificate mode stores an issuer; in any other mode the value is silently ignored.
    /// </summary>
    public void Y(string value)
    {
      if (exv == 1)
        exw.IssuerRDN.LoadFromDNString(value, true);
    }

    /// <summary>
    /// Returns eya, refilling it from the live object's public key algorithm while it is empty or
    /// equal to the name JfV.kg gives for 65535. With no mode it stays unchanged, so a blank value
    /// is returned blank.
    /// </summary>
    public string ks()
    {
      string algorithm = eya;
      if (((algorithm != null) ? algorithm.Length : 0) == 0 || SBStrUtils.__Global.StringEquals(eya, JfV.kg(65535)))
      {
        if (exv == 1)
          eya = JfV.kg(exw.PublicKeyAlgorithm);
        else if (exv == 2)
          eya = JfV.kg(exx.PublicKeyAlgorithm);
        return eya;
      }
      else
        return eya;
    }

    public void X(string value)
    {
      eya = value;
    }

    /// <summary>
    /// Public key size from whichever object is live; 0 with no mode.
    /// </summary>
    public int ke()
    {
      if (exv == 1)
        return exw.GetPublicKeySize();
      else if (exv == 2)
        return exx.PublicKeySize;
      else
        return 0;
    }

    public int ki()
    {
      SBX509Ext.TElCertificateExtensions exts = s();
      if (exts != null)
        return JfV.L(exts);
      else
        return 0;
    }

    /// <summary>
    /// Applies the key usage value through JfV.f and then always marks the extension critical,
    /// whatever value was given.
    /// </summary>
    public void t(int value)
    {
      SBX509Ext.TElCertificateExtensions exts = s();
      if (exts != null)
      {
        JfV.f(value, exts);
        exts.KeyUsage.Critical = true;
      }
    }

    /// <summary>
    /// For a certificate, only a self-signed one is checked with Validate; any other certificate
    /// returns true without a check. A request is checked with ValidateSignature only when it has
    /// key material, otherwise false.
    /// </summary>
    public bool kP()
    {
      if (exv == 1)
        if (exw.SelfSigned)
          return exw.Validate();
        else
          return true;
      else if (exv == 2 && !(exx.KeyMaterial == null))
        return exx.ValidateSignature();
      else
        return false;
    }

    public bool ka()
    {
      if (exv == 1)
        return exw.IsKeyValid();
      else if (exv == 2 && !(exx.KeyMaterial == null))
        return exx.KeyMaterial.Valid;
      else
        return false;
    }

    /// <summary>
    /// Joins the access locations of the authority information entries whose AccessMethod equals
    /// the OCSP method OID, with S after each; entries with other methods are skipped. Returns ""
    /// unless bit 8192 is set.
    /// </summary>
    public string kU()
    {
      SBX509Ext.TElCertificateExtensions exts = s();
      string result = "";
      if ((exts != null) && (8192 & exts.Included) == 8192)
      {
        for (int last = exts.AuthorityInformationAccess.Count - 1, index = 0; index <= last; index++)
        {
          if (SBBufferUtils.__Global.CompareContent(exts.AuthorityInformationAccess[index].AccessMethod, SBConstants.__Global.SB_OID_ACCESS_METHOD_OCSP))
          {
            SBX509Ext.TElAccessDescription description = exts.AuthorityInformationAccess[index];
            string location;
            if (description.AccessLocation.NameType == SBX509Ext.TSBGeneralName.gnDNSName)
              location = description.AccessLocation.DNSName;
            else if (description.AccessLocation.NameType == SBX509Ext.TSBGeneralName.gnUniformResourceIdentifier)
              location = description.AccessLocation.UniformResourceIdentifier;
            else if (description.AccessLocation.NameType == SBX509Ext.TSBGeneralName.gnIPAddress)
              location = description.AccessLocation.IpAddress;
            else
              location = "";
            if (((location != null) ? location.Length : 0) > 0)
              result = result + location + S;
          }
        }

        if (((result != null) ? result.Length : 0) > 0)
          result = SBStrUtils.__Global.StringSubstring(result, 0, ((result != null) ? result.Length : 0) - 1);
      }

      return result;
    }

    /// <summary>
    /// Rewrites the whole authority information extension from value split on S, making every entry
    /// an OCSP URI. Since Count is set to the part count and each entry is overwritten, entries
    /// with other access methods are lost. Empty input clears bit 8192.
    /// </summary>
    public void n(string value)
    {
      SBX509Ext.TElCertificateExtensions exts = s();
      if (exts != null)
      {
        if (((value != null) ? value.Length : 0) == 0)
          exts.Included = exts.Included & -8193;
        else
        {
          string[] parts = aT.d(value, S, true);
          if (((parts != null) ? parts.Length : 0) > 0)
          {
            exts.Included = exts.Included | 8192;
            SBX509Ext.TElAuthorityInformationAccessExtension access = exts.AuthorityInformationAccess;
            access.Count = (parts != null) ? parts.Length : 0;
            for (int last = ((parts != null) ? parts.Length : 0) - 1, index = 0; index <= last; index++)
            {
              SBX509Ext.TElAccessDescription description = exts.AuthorityInformationAccess[index];
              description.AccessMethod = SBConstants.__Global.SB_OID_ACCESS_METHOD_OCSP;
              description.AccessLocation.NameType = SBX509Ext.TSBGeneralName.gnUniformResourceIdentifier;
              description.AccessLocation.UniformResourceIdentifier = parts[index];
            }
          }
          else
            exts.Included = exts.Included & -8193;
        }
      }
    }

    /// <summary>
    /// Always returns 0; the k property reads its value from here.
    /// </summary>
    public int kj()
    {
      return 0;
    }

    /// <summary>
    /// Reads exw.Source through JfV.aw whatever the mode, guarded only by zq.ka on exw; otherwise
    /// returns 0.
    /// </summary>
    public int kM()
    {
      if (zq.ka((object)exw))
        return JfV.aw(exw.Source);
      else
        return 0;
    }

    /// <summary>
    /// Joins the text form of every policy identifier with S in between. result starts as null,
    /// which C# concatenation treats as empty. Returns "" unless bit 16 is set.
    /// </summary>
    public string kc()
    {
      SBX509Ext.TElCertificateExtensions exts = s();
      string result;
      if (exts != null && (16 & exts.Included) == 16)
      {
        result = null;
        for (int last = exts.CertificatePolicies.Count - 1, index = 0; index <= last; index++)
          result = result + SBStrUtils.__Global.OIDToStr(exts.CertificatePolicies[index].PolicyIdentifier) + S;
        if (((result != null) ? result.Length : 0) > 0)
          result = SBStrUtils.__Global.StringSubstring(result, 0, ((result != null) ? result.Length : 0) - 1);
      }
      else
        result = "";
      return result;
    }

    /// <summary>
    /// Replaces all certificate policies with the OIDs parsed by StrToOID from value split on S;
    /// empty input clears bit 16.
    /// </summary>
    public void e(string value)
    {
      SBX509Ext.TElCertificateExtensions exts = s();
      if (exts != null)
      {
        if (((value != null) ? value.Length : 0) == 0)
          exts.Included = exts.Included & -17;
        else
        {
          string[] parts = aT.d(value, S, true);
          if (((parts != null) ? parts.Length : 0) > 0)
          {
            exts.Included = exts.Included | 16;
            SBX509Ext.TElCertificatePoliciesExtension policies = exts.CertificatePolicies;
            policies.Count = (parts != null) ? parts.Length : 0;
            for (int last = ((parts != null) ? parts.Length : 0) - 1, index = 0; index <= last; index++)
              exts.CertificatePolicies[index].PolicyIdentifier = SBStrUtils.__Global.StrToOID(parts[index]);
          }
          else
            exts.Included = exts.Included & -17;
        }
      }
    }

    /// <summary>
    /// Exports the key of the live object; certificate mode calls SaveKeyToBuffer with an empty
    /// string and 1.
    /// </summary>
    public byte[] kL()
    {
      if (exv == 1)
        return exw.SaveKeyToBuffer("", 1);
      else if (exv == 2)
        return exx.SaveKeyToBuffer();
      else
        return aT.P();
    }

    public byte[] kX()
    {
      if (exv == 1)
        return exw.GetPublicKeyBlob();
      else if (exv == 2)
        return exx.PublicKeyBlob;
      else
        return aT.P();
    }

    /// <summary>
    /// In request mode this reports the key material's SecretKey flag, and false when there is no
    /// key material.
    /// </summary>
    public bool kB()
    {
      if (exv == 1)
        return exw.PrivateKeyExists;
      else if (exv == 2 && !(exx.KeyMaterial == null))
        return exx.KeyMaterial.SecretKey;
      else
        return false;
    }

    /// <summary>
    /// In request mode, exportability counts only when key material exists and its SecretKey flag
    /// is set; otherwise false.
    /// </summary>
    public bool kh()
    {
      if (exv == 1)
        return exw.PrivateKeyExtractable;
      else if (exv == 2 && exx.KeyMaterial != null && exx.KeyMaterial.SecretKey)
        return exx.KeyMaterial.Exportable;
      else
        return false;
    }

    /// <summary>
    /// Anything other than a certificate counts as self-signed, so a request or an empty object
    /// returns true.
    /// </summary>
    public bool kv()
    {
      if (exv == 1)
        return exw.SelfSigned;
      else
        return true;
    }

    /// <summary>
    /// The serial number comes from the certificate only in mode 1; in mode 2 and with no mode it
    /// comes from exy. D stores a new value the same way, after passing it through aG.L.
    /// </summary>
    public byte[] kZ()
    {
      if (exv == 1)
        return exw.SerialNumber;
      else
        return exy;
    }

    public void D(byte[] value)
    {
      if (exv == 1)
        exw.SerialNumber = aG.L(value);
      else
        exy = aG.L(value);
    }
    
    /// <summary>
    /// Signature algorithm name from the live object via JfV.kg; "" with no mode.
    /// </summary>
    public string sf()
    {
      if (exv == 1)
        return JfV.kg(exw.SignatureAlgorithm);
      else if (exv == 2)
        return JfV.kg(exx.SignatureAlgorithm);
      else
        return "";
    }

    public string sk()
    {
      if (exv == 1)
        return JfV.I(exw.SubjectRDN);
      else if (exv == 2)
        return JfV.I(exx.Subject);
      else
        return "";
    }

    /// <summary>
    /// Returns the subject DN string of the live object, and "" when zq.ka rejects the object or
    /// its subject.
    /// </summary>
    public string ss()
    {
      if (exv == 1)
        if (zq.ka((object)exw) && zq.ka((object)exw.SubjectRDN))
          return exw.SubjectRDN.SaveToDNString();
        else
          return "";
      else if (exv == 2)
        if (zq.ka((object)exx) && zq.ka((object)exx.Subject))
          return exx.Subject.SaveToDNString();
        else
          return "";
      else
        return "";
    }

    /// <summary>
    /// Loads a subject DN into whichever object is live; with no mode the value is dropped.
    /// </summary>
    public void P(string value)
    {
      if (exv == 1)
        exw.SubjectRDN.LoadFromDNString(value, true);
      else if (exv == 2)
        exx.Subject.LoadFromDNString(value, true);
    }

    /// <summary>
    /// Subject key identifier while bit 2 is set, otherwise aT.P(). FK sets the bit when storing a
    /// non-empty value and clears it on empty or null input.
    /// </summary>
    public byte[] sr()
    {
      SBX509Ext.TElCertificateExtensions exts = s();
      if ((exts != null) && (2 & exts.Included) == 2)
        return exts.SubjectKeyIdentifier.KeyIdentifier;
      else
        return aT.P();
    }

    public void FK(byte[] value)
    {
      SBX509Ext.TElCertificateExtensions exts = s();
      if (exts != null)
      {
        if (((value != null) ? value.Length : 0) == 0)
          exts.Included = exts.Included & -3;
        else
        {
          exts.Included = exts.Included | 2;
          exts.SubjectKeyIdentifier.KeyIdentifier = aG.L(value);
        }
      }
    }

    /// <summary>
    /// Validity start as text through aT.U; outside certificate mode the value kept in exz is
    /// returned. FF writes to the same place after converting with aT.e.
    /// </summary>
    public string sN()
    {
      if (exv == 1)
        return aT.U(exw.ValidFrom);
      else
        return aT.U(exz);
    }

    public void FF(string value)
    {
      if (exv == 1)
        exw.ValidFrom = aT.e(value);
      else
        exz = aT.e(value);
    }

    /// <summary>
    /// Same pattern for the validity end, with J used outside certificate mode.
    /// </summary>
    public string sd()
    {
      if (exv == 1)
        return aT.U(exw.ValidTo);
      else
        return aT.U(J);
    }

    public void Fg(string value)
    {
      if (exv == 1)
        exw.ValidTo = aT.e(value);
      else
        J = aT.e(value);
    }

    /// <summary>
    /// Reads bit 16777216 of Included as a flag; Fq sets or clears only that bit (-16777217 is
    /// ~16777216) and touches no extension data.
    /// </summary>
    public bool se()
    {
      SBX509Ext.TElCertificateExtensions exts = s();
      if (exts != null)
        return (((16777216 & exts.Included)) == 16777216);
      else
        return false;
    }

    public void Fq(bool value)
    {
      SBX509Ext.TElCertificateExtensions exts = s();
      if (exts != null)
      {
        if (value)
          exts.Included = exts.Included | 16777216;
        else
          exts.Included = exts.Included & -16777217;
      }
    }

    /// <summary>
    /// Formats each subject alternative name with JfV.aa and puts S only between entries, so no
    /// trailing separator has to be removed. Returns "" when bit 64 is clear or the list is empty.
    /// </summary>
    public string sy()
    {
      SBX509Ext.TElCertificateExtensions exts = s();
      string result;
      if (exts != null && (64 & exts.Included) == 64)
      {
        if (exts.SubjectAlternativeName.Content.Count > 0)
        {
          result = JfV.aa(exts.SubjectAlternativeName.Content[0]);
          for (int last = exts.SubjectAlternativeName.Content.Count - 1, index = 1; index <= last; index++)
            result = result + S + JfV.aa(exts.SubjectAlternativeName.Content[index]);
        }
        else
          result = "";
      }
      else
        result = "";
      return result;
    }

    /// <summary>
    /// Clears every subject alternative name and adds one per part of value split on S, converting
    /// each with JfV.Y. If a conversion throws, bit 64 is cleared and aT.Ed is called; names
    /// already added stay in Content.
    /// </summary>
    public void FR(string value)
    {
      SBX509Ext.TElCertificateExtensions exts = s();
      if (exts != null)
      {
        if (((value != null) ? value.Length : 0) == 0)
          exts.Included = exts.Included & -65;
        else
        {
          string[] parts = aT.d(value, S, true);
          if (((parts != null) ? parts.Length : 0) > 0)
          {
            exts.Included = exts.Included | 64;
            exts.SubjectAlternativeName.Content.Clear();
            for (int last = ((parts != null) ? parts.Length : 0) - 1, index = 0; index <= last; index++)
            {
              int nameIndex = exts.SubjectAlternativeName.Content.Add();
              try
              {
                JfV.Y(exts.SubjectAlternativeName.Content[nameIndex], parts[index]);
              }
              catch (System.Exception)
              {
                exts.Included = exts.Included & -65;
                aT.Ed(1048577, "Invalid extension value");
              }
            }
          }
          else
            exts.Included = exts.Included & -65;
        }
      }
    }

    /// <summary>
    /// Maps the qualified statements to 1 (compliance with SSCD), 2 (compliance without SSCD) or 0
    /// (extension absent or no compliance). A 0 becomes 2 when b() set eyc: for example, a
    /// certificate without the extension but reported as qualified by the trusted list lookup
    /// yields 2.
    /// </summary>
    public int sW()
    {
      SBX509Ext.TElCertificateExtensions exts = s();
      int result;
      if (exts != null && (33554432 & exts.Included) == 33554432)
        if (exts.QualifiedStatements.EuQcCompliance)
          if (exts.QualifiedStatements.EuQcSSCD)
            result = 1;
          else
            result = 2;
        else
          result = 0;
      else
        result = 0;
      if (result == 0 && eyc)
        result = 2;
      return result;
    }

    /// <summary>
    /// Writes the reverse mapping of sW(): 0 clears bit 33554432, 1 and 2 set it with SSCD true or
    /// false, and any other value goes to aT.Ed with no change. With no live object nothing
    /// happens.
    /// </summary>
    public void FA(int value)
    {
      SBX509Ext.TElCertificateExtensions exts = s();
      if (exts != null)
      {
        if (value == 0)
          exts.Included = exts.Included & -33554433;
        else if (value == 1)
        {
          exts.Included = exts.Included | 33554432;
          exts.QualifiedStatements.EuQcCompliance = true;
          exts.QualifiedStatements.EuQcSSCD = true;
        }
        else if (value == 2)
        {
          exts.Included = exts.Included | 33554432;
          exts.QualifiedStatements.EuQcCompliance = true;
          exts.QualifiedStatements.EuQcSSCD = false;
        }
        else
          aT.Ed(1048580, "Unsupported qualified statements");
      }
    }

    public bool si()
    {
      return eyc;
    }

    public string sP()
    {
      return eyd;
    }

    /// <summary>
    /// Starts in certificate mode with a validity window from the current UTC time to one year
    /// later; exz and J get aT.a() but are read only outside certificate mode.
    /// </summary>
    public JJP()
    {
      exw = new SBX509Ex.TElX509CertificateEx(null);
      exw.ValidFrom = SBDateUtils.__Global.DateTimeUtcNow();
      exw.ValidTo = SBDateUtils.__Global.DateTimeAddYears(exw.ValidFrom, 1);
      exx = new SBPKCS10.TElCertificateRequest(null);
      O = 32767;
      exy = aT.P();
      exz = aT.a();
      J = aT.a();
      eyb = "";
      eya = "";
      S = "\r\n";
      eyc = false;
      eyd = "";
      exv = 1;
    }

    /// <summary>
    /// Each loading constructor starts with exv at 0 and defaults like sa(), then hands this object
    /// to a Jfr loader, which is left to choose the mode.
    /// </summary>
    [ae("", true)]
    public JJP(string path)
    {
      exv = 0;
      exw = new SBX509Ex.TElX509CertificateEx(null);
      exx = new SBPKCS10.TElCertificateRequest(null);
      eyb = "";
      eya = "";
      O = 32767;
      exy = aT.P();
      exz = aT.a();
      J = aT.a();
      eyc = false;
      eyd = "";
      Jfr.q(this, path, "");
    }

    [ae("", true)]
    public JJP(string path, string password)
    {
      exv = 0;
      exw = new SBX509Ex.TElX509CertificateEx(null);
      exx = new SBPKCS10.TElCertificateRequest(null);
      eyb = "";
      eya = "";
      O = 32767;
      exy = aT.P();
      exz = aT.a();
      J = aT.a();
      eyc = false;
      eyd = "";
      Jfr.q(this, path, password);
    }

    [ae("", true)]
    public JJP(System.IO.Stream stream)
    {
      exv = 0;
      exw = new SBX509Ex.TElX509CertificateEx(null);
      exx = new SBPKCS10.TElCertificateRequest(null);
      eyb = "";
      eya = "";
      O = 32767;
      exy = aT.P();
      exz = aT.a();
      J = aT.a();
      eyc = false;
      eyd = "";
      Jfr.I(this, stream, "");
    }

    [ae("", true)]
    public JJP(System.IO.Stream stream, string password)
    {
      exv = 0;
      exw = new SBX509Ex.TElX509CertificateEx(null);
      exx = new SBPKCS10.TElCertificateRequest(null);
      eyb = "";
      eya = "";
      O = 32767;
      exy = aT.P();
      exz = aT.a();
      J = aT.a();
      eyc = false;
      eyd = "";
      Jfr.I(this, stream, password);
    }

    [ae("", true)]
    public JJP(byte[] buffer, int offset, int count)
    {
      exv = 0;
      exw = new SBX509Ex.TElX509CertificateEx(null);
      exx = new SBPKCS10.TElCertificateRequest(null);
      eyb = "";
      eya = "";
      O = 32767;
      exy = aT.P();
      exz = aT.a();
      J = aT.a();
      eyc = false;
      eyd = "";
      Jfr.s(this, buffer, offset, count, "");
    }

    [ae("", true)]
    public JJP(byte[] buffer, int offset, int count, string password)
    {
      exv = 0;
      exw = new SBX509Ex.TElX509CertificateEx(null);
      exx = new SBPKCS10.TElCertificateRequest(null);
      eyb = "";
      eya = "";
      O = 32767;
      exy = aT.P();
      exz = aT.a();
      J = aT.a();
      eyc = false;
      eyd = "";
      Jfr.s(this, buffer, offset, count, password);
    }

    /// <summary>
    /// Unlike the other loaders, this one does not set exv before loading; it is 0 as the int field
    /// default. The loader fills exw directly, and the mode is set to 1 only after it returns.
    /// </summary>
    [ae("", true)]
    public JJP(byte[] certBuffer, int certOffset, int certCount, byte[] keyBuffer, int keyOffset, int keyCount, string password)
    {
      exw = new SBX509Ex.TElX509CertificateEx(null);
      exx = new SBPKCS10.TElCertificateRequest(null);
      eyb = "";
      eya = "";
      O = 32767;
      exy = aT.P();
      exz = aT.a();
      J = aT.a();
      eyc = false;
      eyd = "";
      Jfr.x(exw, certBuffer, certOffset, certCount, keyBuffer, keyOffset, keyCount, password);
      exv = 1;
    }

    /// <summary>
    /// The certificate and key are loaded straight into exw, and certificate mode is set only after
    /// the load returns.
    /// </summary>
    [ae("", true)]
    public JJP(string certPath, string keyPath, string password)
    {
      exv = 0;
      exw = new SBX509Ex.TElX509CertificateEx(null);
      exx = new SBPKCS10.TElCertificateRequest(null);
      eyb = "";
      eya = "";
      O = 32767;
      exy = aT.P();
      exz = aT.a();
      J = aT.a();
      eyc = false;
      eyd = "";
      Jfr.U(exw, certPath, keyPath, password);
      exv = 1;
    }

    [ae("", true)]
    public JJP(System.IO.Stream certStream, System.IO.Stream keyStream, string password)
    {
      exv = 0;
      exw = new SBX509Ex.TElX509CertificateEx(null);
      exx = new SBPKCS10.TElCertificateRequest(null);
      eyb = "";
      eya = "";
      O = 32767;
      exy = aT.P();
      exz = aT.a();
      J = aT.a();
      eyc = false;
      eyd = "";
      Jfr.f((SBX509.TElX509Certificate)exw, certStream, keyStream, password);
      exv = 1;
    }

    /// <summary>
    /// Passes both wrapped objects through aT.j before the base class runs its own xC.
    /// </summary>
    public override void xC()
    {
      object holder = exw;
      aT.j(ref holder);
      exw = (SBX509Ex.TElX509CertificateEx)holder;
      holder = exx;
      aT.j(ref holder);
      exx = (SBPKCS10.TElCertificateRequest)holder;
      base.xC();
    }

    /// <summary>
    /// Copies another instance: aT.c() is called when other is not a JJP. The live object is copied
    /// with its private key through e or K, and then every other field is copied, including exv, so
    /// mode 0 copies only the fields.
    /// </summary>
    public override void ES(aw other)
    {
      if (!(other is JJP))
        aT.c();
      if ((((JJP)other)).exv == 1)
        e((((JJP)other)).sT(), false);
      else if ((((JJP)other)).exv == 2)
        K((((JJP)other)).sZ());
      exv = (((JJP)other)).exv;
      eyb = (((JJP)other)).eyb;
      eya = (((JJP)other)).eya;
      O = (((JJP)other)).O;
      // exy is assigned by reference, so both instances share the same serial number array
      // afterwards.
      exy = (((JJP)other)).exy;
      exz = (((JJP)other)).exz;
      J = (((JJP)other)).J;
      eyc = (((JJP)other)).eyc;
      eyd = (((JJP)other)).eyd;
    }

    /// <summary>
    /// Like ES but accepts only a source in certificate mode (aT.c() is called otherwise) and
    /// clones through the overload that takes the extra null argument.
    /// </summary>
    public void FV(JJP source)
    {
      if (source.exv != 1)
        aT.c();
      e(source.sT(), true);
      exv = source.exv;
      eyb = source.eyb;
      eya = source.eya;
      O = source.O;
      exy = source.exy;
      exz = source.exz;
      J = source.J;
      eyc = source.eyc;
      eyd = source.eyd;
    }

    /// <summary>
    /// Resets to mode 0 with fresh wrapped objects and the same field defaults the loading
    /// constructors use; S is left as it is.
    /// </summary>
    public void sa()
    {
      f();
      exv = 0;
      eya = "";
      eyb = "";
      O = 32767;
      exy = aT.P();
      exz = aT.a();
      J = aT.a();
      eyc = false;
      eyd = "";
    }

    /// <summary>
    /// Returns the cached or computed curve name from M(). The wrappers that follow forward in the
    /// same way to the setters and getters named in their bodies.
    /// </summary>
    [System.Runtime.CompilerServices.SpecialName]
    public string sg()
    {
      return this.M();
    }

    [System.Runtime.CompilerServices.SpecialName]
    public void FM(string value)
    {
      this.s(value);
    }

    [System.Runtime.CompilerServices.SpecialName]
    public void Fs(string value)
    {
      this.X(value);
    }

    [System.Runtime.CompilerServices.SpecialName]
    public string sU()
    {
      return this.h();
    }

    [System.Runtime.CompilerServices.SpecialName]
    public string sO()
    {
      return this.c();
    }

    [System.Runtime.CompilerServices.SpecialName]
    public byte[] sj()
    {
      return this.kZ();
    }

    [System.Runtime.CompilerServices.SpecialName]
    public string sM()
    {
      return this.sN();
    }

    [System.Runtime.CompilerServices.SpecialName]
    public string sc()
    {
      return this.sd();
    }

    [System.Runtime.CompilerServices.SpecialName]
    public string sL()
    {
      return this.kf();
    }

    [System.Runtime.CompilerServices.SpecialName]
    public string sX()
    {
      return this.ss();
    }

    [System.Runtime.CompilerServices.SpecialName]
    public byte[] sB()
    {
      return this.sr();
    }

    /// <summary>
    /// Qualified statements type as an int property: get returns sW() and set goes through FA(), so
    /// the values allowed are 0, 1 and 2.
    /// </summary>
    [ar("QualifiedStatementsType")]
    public int s_
    {
      get
      {
        return this.sW();
      }

      set
      {
        this.FA(value);
      }
    }

    [af("", "", "Storage", "-linux", "always_writable")]
    public int k
    {
      get
      {
        return this.kj();
      }
    }

    [System.Runtime.CompilerServices.SpecialName]
    public int sv()
    {
      return this.kM();
    }

    /// <summary>
    /// Returns the live certificate object itself, not a copy, so changes made by a caller go
    /// straight into this instance; sZ() does the same for the request.
    /// </summary>
    [System.Runtime.CompilerServices.SpecialName]
    public SBX509Ex.TElX509CertificateEx sT()
    {
      return exw;
    }

    [System.Runtime.CompilerServices.SpecialName]
    public SBPKCS10.TElCertificateRequest sZ()
    {
      return exx;
    }

    [System.Runtime.CompilerServices.SpecialName]
    public string rf()
    {
      return eya;
    }

    [System.Runtime.CompilerServices.SpecialName]
    public string rk()
    {
      return eyb;
    }

    [System.Runtime.CompilerServices.SpecialName]
    public int rs()
    {
      return O;
    }

    /// <summary>
    /// Replaces the separator for every later join and split, including setters that parse values
    /// built with the previous separator.
    /// </summary>
    [System.Runtime.CompilerServices.SpecialName]
    public void Fl(string value)
    {
      S = value;
    }
  }
}
