/*
 * Wraps one X.509 certificate object held in W and exposes its fields as strings, byte arrays,
 * ints and bools. Getters read W directly or through the mnK and zQ helpers, and setters write
 * back into W. Each extension handled here is switched on or off by its own bit in
 * W.Extensions.Included, so a getter reports that extension only while its bit is set. List-valued
 * extensions travel as '|'-joined strings. Constructors either build a blank certificate valid for
 * one year or load one through mng, and n and elc cache the key algorithm and curve names.
 */
using System;
using System.IO;
using System.Security.Cryptography.X509Certificates;
using System.Net.Security;
using System.Net.Sockets;

namespace sbx220x
{
  [EK("Certificate", 257, "")]
  public class mmJ : zn
  {
    /// <summary>
    /// The certificate that every member reads and writes. m, T and Es assign a new object to it
    /// rather than editing it in place.
    /// </summary>
    protected internal SBX509Ex.TElX509CertificateEx W;
    /// <summary>
    /// Cached public key algorithm name. While it is empty, Mj derives the name from W on the next
    /// read and stores it here.
    /// </summary>
    protected internal string n;
    /// <summary>
    /// Cached curve name. While it is empty, p derives the name from an EC key in W and stores it
    /// here.
    /// </summary>
    protected internal string elc;

    public override zn Ec()
    {
      return (zn) new mmJ();
    }

    /// <summary>
    /// Copies the source together with its key. yb relies on this so that copying one mmJ carries
    /// the key along.
    /// </summary>
    protected internal void J(SBX509Ex.TElX509CertificateEx source)
    {
      this.m(source, true);
    }

    /// <summary>
    /// Replaces W with a copy of source. The old W is first passed through zQ.T by reference and
    /// reassigned, and only then is a new empty certificate created.
    /// </summary>
    protected internal void m(SBX509Ex.TElX509CertificateEx source, bool cloneKey)
    {
      if (this.W != null)
      {
        object old = (object) this.W;
        zQ.T(ref old);
        this.W = (SBX509Ex.TElX509CertificateEx) old;
      }
      this.W = new SBX509Ex.TElX509CertificateEx((SBBaseClasses.TSBComponentBase) null);
      // A source with encoded bytes (CertificateSize > 0) is cloned whole, with the key only when
      // cloneKey is true. An unencoded source instead has its extensions, hash algorithm, serial,
      // validity and names copied field by field, and this branch copies no key.
      if (source.CertificateSize > 0)
        source.Clone((SBX509.TElX509Certificate) this.W, cloneKey);
      else
      {
        this.W.Extensions.Assign(source.Extensions);
        this.W.PreferredHashAlgorithm = source.PreferredHashAlgorithm;
        this.W.SerialNumber = source.SerialNumber;
        this.W.ValidFrom = source.ValidFrom;
        this.W.ValidTo = source.ValidTo;
        this.W.IssuerRDN.Assign(source.IssuerRDN);
        this.W.SubjectRDN.Assign(source.SubjectRDN);
      }
    }

    protected internal void R(SBX509.TElX509Certificate source)
    {
      this.T(source, true);
    }

    /// <summary>
    /// Works like m for the base certificate type, but its field-by-field branch does not copy
    /// PreferredHashAlgorithm.
    /// </summary>
    protected internal void T(SBX509.TElX509Certificate source, bool cloneKey)
    {
      if (this.W != null)
      {
        object old = (object) this.W;
        zQ.T(ref old);
        this.W = (SBX509Ex.TElX509CertificateEx) old;
      }
      this.W = new SBX509Ex.TElX509CertificateEx((SBBaseClasses.TSBComponentBase) null);
      if (source.CertificateSize > 0)
        source.Clone((SBX509.TElX509Certificate) this.W, cloneKey);
      else
      {
        this.W.Extensions.Assign(source.Extensions);
        this.W.SerialNumber = source.SerialNumber;
        this.W.ValidFrom = source.ValidFrom;
        this.W.ValidTo = source.ValidTo;
        this.W.IssuerRDN.Assign(source.IssuerRDN);
        this.W.SubjectRDN.Assign(source.SubjectRDN);
      }
    }

    /// <summary>
    /// The first SaveToBuffer call passes a null buffer and reports the needed size through ref.
    /// The second call writes into the array that zQ.D returns for that size, and the result is
    /// passed through zQ.D again with the final size.
    /// </summary>
    public byte[] i()
    {
      int size = 0;
      byte[] buffer = (byte[]) null;
      this.W.SaveToBuffer(ref buffer, ref size);
      byte[] data = zQ.D(buffer, size);
      this.W.SaveToBuffer(ref data, ref size);
      return zQ.D(data, size);
    }

    public bool o()
    {
      // True only when the 0x100 bit is set and BasicConstraints.CA is also true.
      return ((int) this.W.Extensions.Included & 256 /*0x0100*/) == 256 && this.W.Extensions.BasicConstraints.CA;
    }

    /// <summary>
    /// Setting true turns on both the 0x100 bit and CA. Setting false clears only the bit and
    /// leaves CA as it was, and o still reads false because it checks the bit first.
    /// </summary>
    public void Q(bool value)
    {
      if (value)
      {
        this.W.Extensions.Included = this.W.Extensions.Included | 256 /*0x0100*/;
        this.W.Extensions.BasicConstraints.CA = true;
      }
      else
        this.W.Extensions.Included = this.W.Extensions.Included & -257;
    }

    /// <summary>
    /// Returns the authority key identifier when bit 1 of Included is set; otherwise it returns
    /// whatever zQ.g() gives.
    /// </summary>
    public byte[] R()
    {
      if (((int) this.W.Extensions.Included & 1) == 1)
        return this.W.Extensions.AuthorityKeyIdentifier.KeyIdentifier;
      return zQ.g();
    }

    /// <summary>
    /// Joins the names of every CRL distribution point into one '|'-separated string. It returns ""
    /// when the 0x1000 bit is clear or no name yields text. For example, one point holding URI "x"
    /// and another holding DNS "y" build "x|y|", which is then trimmed to "x|y".
    /// </summary>
    public string g()
    {
      string result = "";
      if (((int) this.W.Extensions.Included & 4096 /*0x1000*/) == 4096 /*0x1000*/)
      {
        int num1 = this.W.Extensions.CRLDistributionPoints.Count - 1;
        int index1 = 0;
        // Guards the empty list: when Count is 0, num1 is -1 and the loop body never runs. The
        // loop exits through break once it reaches the last index.
        if (index1 <= num1)
        {
          int num2 = num1 + 1;
          while (true)
          {
            SBX509Ext.TElDistributionPoint distributionPoint = this.W.Extensions.CRLDistributionPoints[index1];
            int num3 = distributionPoint.Name.Count - 1;
            int index2 = 0;
            if (index2 <= num3)
            {
              int num4 = num3 + 1;
              while (true)
              {
                SBX509Ext.TElGeneralName name = distributionPoint.Name[index2];
                // Only DNS, URI and IP names give text. Any other name type maps to "", which the
                // length check below skips.
                string str = name.NameType != SBX509Ext.TSBGeneralName.gnDNSName ? (name.NameType != SBX509Ext.TSBGeneralName.gnUniformResourceIdentifier ? (name.NameType != SBX509Ext.TSBGeneralName.gnIPAddress ? "" : name.IpAddress) : name.UniformResourceIdentifier) : name.DNSName;
                if (str != null && str.Length > 0)
                  result = result + str + "|";
                if (index2 != num3)
                {
                  ++index2;
                  continue;
                }
                break;
              }
            }
            if (index1 != num1)
            {
              ++index1;
              continue;
            }
            break;
          }
        }
        // Drops the trailing '|' that the loop leaves after the last name.
        if (result != null && result.Length > 0)
          result = SBStrUtils.__Global.StringSubstring(result, 0, result == null ? 0 : result.Length - 1);
      }
      return result;
    }

    /// <summary>
    /// Replaces the CRL distribution points with one point per '|'-separated part, each holding a
    /// single URI name. For example, "a|b" gives two points. A null or empty string, or a split
    /// with no parts, clears the 0x1000 bit instead.
    /// </summary>
    public void K(string urls)
    {
      if (urls == null || urls.Length == 0)
      {
        this.W.Extensions.Included = this.W.Extensions.Included & -4097;
      }
      else
      {
        string[] parts = SBStrUtils.__Global.StringSplit(urls, '|', true);
        if (parts != null && parts.Length > 0)
        {
          this.W.Extensions.Included = this.W.Extensions.Included | 4096 /*0x1000*/;
          // Count is set to the number of parts, and every index below it is rewritten by the
          // loop.
          this.W.Extensions.CRLDistributionPoints.Count = parts == null ? 0 : parts.Length;
          int num1 = (parts == null ? 0 : parts.Length) - 1;
          int index = 0;
          if (index <= num1)
          {
            int num2 = num1 + 1;
            do
            {
              SBX509Ext.TElDistributionPoint distributionPoint = this.W.Extensions.CRLDistributionPoints[index];
              distributionPoint.Included = (byte) 1;
              // Clear followed by Add leaves one name at index 0, which becomes the URI. As a
              // result, DNS or IP names that g reads come back as URIs after passing through K.
              distributionPoint.Name.Clear();
              distributionPoint.Name.Add();
              distributionPoint.Name[0].NameType = SBX509Ext.TSBGeneralName.gnUniformResourceIdentifier;
              distributionPoint.Name[0].UniformResourceIdentifier = parts[index];
              ++index;
            }
            while (index != num2);
          }
        }
        else
          this.W.Extensions.Included = this.W.Extensions.Included & -4097;
      }
    }

    /// <summary>
    /// Computes the curve name lazily. It does so only when elc is empty and the key is EC, trying
    /// mnK.Tc on the curve first and falling back to the dotted OID string. For a non-EC key, elc
    /// stays empty and "" is returned.
    /// </summary>
    public string p()
    {
      if (this.elc == null || this.elc.Length == 0)
      {
        if (this.W.KeyMaterial is SBPublicKeyCrypto.TElECKeyMaterial)
        {
          this.elc = mnK.Tc(((SBPublicKeyCrypto.TElECKeyMaterial) this.W.KeyMaterial).Curve);
          if (this.elc == null || this.elc.Length == 0)
            this.elc = SBStrUtils.__Global.OIDToStr(((SBPublicKeyCrypto.TElECKeyMaterial) this.W.KeyMaterial).CurveOID);
        }
      }
      return this.elc;
    }

    /// <summary>
    /// A non-empty value set here is returned by p without recomputation. Setting "" makes p derive
    /// the name again.
    /// </summary>
    public void w(string curve)
    {
      this.elc = curve;
    }

    /// <summary>
    /// The certificate's SHA-1 digest as a 20-byte array.
    /// </summary>
    public byte[] B()
    {
      return SBBufferUtils.__Global.DigestToByteArray160(this.W.GetHashSHA1());
    }

    /// <summary>
    /// The SHA-1 digest from GetKeyHashSHA1, also returned as 20 bytes.
    /// </summary>
    public byte[] D()
    {
      return SBBufferUtils.__Global.DigestToByteArray160(this.W.GetKeyHashSHA1());
    }

    public string Q()
    {
      return "";
    }

    public string C()
    {
      // The getter and the setter both convert between W's algorithm value and a string through
      // mnK.
      return mnK.TD(this.W.PreferredHashAlgorithm);
    }

    public void L(string algorithm)
    {
      this.W.PreferredHashAlgorithm = mnK.To(algorithm);
    }

    /// <summary>
    /// Mi formats the issuer name through mnK.T, while MM returns the library's own DN string form.
    /// </summary>
    public string Mi()
    {
      return mnK.T(this.W.IssuerRDN);
    }

    public string MM()
    {
      return this.W.IssuerRDN.SaveToDNString();
    }

    public void i(string distinguishedName)
    {
      this.W.IssuerRDN.LoadFromDNString(distinguishedName, true);
    }

    /// <summary>
    /// Fills n from W.PublicKeyAlgorithm on first read when it is empty. After that, the cached
    /// value is returned even if W is later replaced, until h sets a new value.
    /// </summary>
    public string Mj()
    {
      if (this.n == null || this.n.Length == 0)
      {
        this.n = mnK.TB(this.W.PublicKeyAlgorithm);
        return this.n;
      }
      return this.n;
    }

    public void h(string algorithm)
    {
      this.n = algorithm;
    }

    public int MW()
    {
      return this.W.GetPublicKeySize();
    }

    public int MU()
    {
      return mnK.m(this.W.Extensions);
    }

    /// <summary>
    /// The usage int is handed to mnK.C, which writes it into W.Extensions. MU reads it back
    /// through mnK.m.
    /// </summary>
    public void u(int usage)
    {
      mnK.C(usage, this.W.Extensions);
    }

    public bool MH()
    {
      return this.W.IsKeyValid();
    }

    /// <summary>
    /// Works like g but over authority information access. It keeps only entries whose access
    /// method equals the OCSP OID and skips all others, and it is gated by the 0x2000 bit.
    /// </summary>
    public string Mo()
    {
      string result = "";
      if (((int) this.W.Extensions.Included & 8192 /*0x2000*/) == 8192 /*0x2000*/)
      {
        int num1 = this.W.Extensions.AuthorityInformationAccess.Count - 1;
        int index = 0;
        if (index <= num1)
        {
          int num2 = num1 + 1;
          while (true)
          {
            if (SBBufferUtils.__Global.CompareContent(this.W.Extensions.AuthorityInformationAccess[index].AccessMethod, SBConstants.__Global.SB_OID_ACCESS_METHOD_OCSP))
            {
              SBX509Ext.TElAccessDescription accessDescription = this.W.Extensions.AuthorityInformationAccess[index];
              string str = accessDescription.AccessLocation.NameType != SBX509Ext.TSBGeneralName.gnDNSName ? (accessDescription.AccessLocation.NameType != SBX509Ext.TSBGeneralName.gnUniformResourceIdentifier ? (accessDescription.AccessLocation.NameType != SBX509Ext.TSBGeneralName.gnIPAddress ? "" : accessDescription.AccessLocation.IpAddress) : accessDescription.AccessLocation.UniformResourceIdentifier) : accessDescription.AccessLocation.DNSName;
              if (str != null && str.Length > 0)
                result = result + str + "|";
            }
            if (index != num1)
            {
              ++index;
              continue;
            }
            break;
          }
        }
        if (result != null && result.Length > 0)
          result = SBStrUtils.__Global.StringSubstring(result, 0, result == null ? 0 : result.Length - 1);
      }
      return result;
    }

    /// <summary>
    /// Rewrites the whole access list as OCSP URI entries, one per part, with Count set to the
    /// number of parts. Any non-OCSP entry at those indexes is overwritten, so Mo's output is all
    /// that survives a round trip. A null or empty input clears the 0x2000 bit.
    /// </summary>
    public void D(string urls)
    {
      if (urls == null || urls.Length == 0)
      {
        this.W.Extensions.Included = this.W.Extensions.Included & -8193;
      }
      else
      {
        string[] parts = SBStrUtils.__Global.StringSplit(urls, '|', true);
        if (parts != null && parts.Length > 0)
        {
          this.W.Extensions.Included = this.W.Extensions.Included | 8192 /*0x2000*/;
          this.W.Extensions.AuthorityInformationAccess.Count = parts == null ? 0 : parts.Length;
          int num1 = (parts == null ? 0 : parts.Length) - 1;
          int index = 0;
          if (index <= num1)
          {
            int num2 = num1 + 1;
            do
            {
              SBX509Ext.TElAccessDescription accessDescription = this.W.Extensions.AuthorityInformationAccess[index];
              accessDescription.AccessMethod = (byte[]) SBConstants.__Global.SB_OID_ACCESS_METHOD_OCSP;
              accessDescription.AccessLocation.NameType = SBX509Ext.TSBGeneralName.gnUniformResourceIdentifier;
              accessDescription.AccessLocation.UniformResourceIdentifier = parts[index];
              ++index;
            }
            while (index != num2);
          }
        }
        else
          this.W.Extensions.Included = this.W.Extensions.Included & -8193;
      }
    }

    public int MR()
    {
      return 0;
    }

    /// <summary>
    /// Returns the certificate policy OIDs as dotted strings joined by '|', gated by the 0x10 bit.
    /// str starts as null, which concatenation treats as empty, so an included but empty policy
    /// list returns null rather than "".
    /// </summary>
    public string MA()
    {
      string str = null;
      if (((int) this.W.Extensions.Included & 16 /*0x10*/) == 16 /*0x10*/)
      {
        int num1 = this.W.Extensions.CertificatePolicies.Count - 1;
        int index = 0;
        if (index <= num1)
        {
          int num2 = num1 + 1;
          do
          {
            str = str + SBStrUtils.__Global.OIDToStr((byte[]) this.W.Extensions.CertificatePolicies[index].PolicyIdentifier) + "|";
            ++index;
          }
          while (index != num2);
        }
        if (str != null && str.Length > 0)
          str = SBStrUtils.__Global.StringSubstring(str, 0, str == null ? 0 : str.Length - 1);
      }
      else
        str = "";
      return str;
    }

    /// <summary>
    /// Each part goes through StrToOID to become one policy identifier, with Count set to the
    /// number of parts. A null or empty input clears the 0x10 bit.
    /// </summary>
    public void F(string policies)
    {
      if (policies == null || policies.Length == 0)
      {
        this.W.Extensions.Included = this.W.Extensions.Included & -17;
      }
      else
      {
        string[] parts = SBStrUtils.__Global.StringSplit(policies, '|', true);
        if (parts != null && parts.Length > 0)
        {
          this.W.Extensions.Included = this.W.Extensions.Included | 16 /*0x10*/;
          this.W.Extensions.CertificatePolicies.Count = parts == null ? 0 : parts.Length;
          int num1 = (parts == null ? 0 : parts.Length) - 1;
          int index = 0;
          if (index <= num1)
          {
            int num2 = num1 + 1;
            do
            {
              this.W.Extensions.CertificatePolicies[index].PolicyIdentifier = SBStrUtils.__Global.StrToOID(parts[index]);
              ++index;
            }
            while (index != num2);
          }
        }
        else
          this.W.Extensions.Included = this.W.Extensions.Included & -17;
      }
    }

    public byte[] Mt()
    {
      return this.W.SaveKeyToBuffer("", 1);
    }

    public byte[] Mg()
    {
      return this.W.GetPublicKeyBlob();
    }

    public bool Mf()
    {
      return this.W.PrivateKeyExists;
    }

    public bool MV()
    {
      return this.W.PrivateKeyExtractable;
    }

    public bool Mk()
    {
      return this.W.SelfSigned;
    }

    public byte[] Mx()
    {
      return this.W.SerialNumber;
    }

    /// <summary>
    /// Stores the result of zF.i applied to the bytes, not the caller's array itself.
    /// </summary>
    public void B(byte[] serialNumber)
    {
      this.W.SerialNumber = zF.i(serialNumber);
    }

    public string Mp()
    {
      return mnK.TB(this.W.SignatureAlgorithm);
    }

    /// <summary>
    /// MB formats the subject name through mnK.T, while Ml returns the library's DN string form.
    /// </summary>
    public string MB()
    {
      return mnK.T(this.W.SubjectRDN);
    }

    public string Ml()
    {
      return this.W.SubjectRDN.SaveToDNString();
    }

    public void X(string distinguishedName)
    {
      this.W.SubjectRDN.LoadFromDNString(distinguishedName, true);
    }

    /// <summary>
    /// Returns the subject key identifier when bit 2 is set; otherwise it returns whatever zQ.g()
    /// gives.
    /// </summary>
    public byte[] MD()
    {
      if (((int) this.W.Extensions.Included & 2) == 2)
        return this.W.Extensions.SubjectKeyIdentifier.KeyIdentifier;
      return zQ.g();
    }

    /// <summary>
    /// A null or empty identifier clears bit 2. Otherwise bit 2 is set and the result of zF.i
    /// applied to the bytes is stored.
    /// </summary>
    public void m(byte[] keyIdentifier)
    {
      if (keyIdentifier == null || keyIdentifier.Length == 0)
      {
        this.W.Extensions.Included = this.W.Extensions.Included & -3;
      }
      else
      {
        this.W.Extensions.Included = this.W.Extensions.Included | 2;
        this.W.Extensions.SubjectKeyIdentifier.KeyIdentifier = zF.i(keyIdentifier);
      }
    }

    /// <summary>
    /// The validity dates pass through zQ.g to become strings, and back through zQ.w to become
    /// dates.
    /// </summary>
    public string MQ()
    {
      return zQ.g(this.W.ValidFrom);
    }

    public void a(string date)
    {
      this.W.ValidFrom = zQ.w(date);
    }

    public string My()
    {
      return zQ.g(this.W.ValidTo);
    }

    public void S(string date)
    {
      this.W.ValidTo = zQ.w(date);
    }

    /// <summary>
    /// Ms reads and Z toggles only the 0x1000000 bit; no other extension field is touched.
    /// </summary>
    public bool Ms()
    {
      return ((int) this.W.Extensions.Included & 16777216) == 16777216;
    }

    public void Z(bool value)
    {
      if (value)
        this.W.Extensions.Included = this.W.Extensions.Included | 16777216;
      else
        this.W.Extensions.Included = this.W.Extensions.Included & -16777217;
    }

    /// <summary>
    /// Joins subject alternative names formatted by mnK.TQ. No trailing separator needs trimming,
    /// because the first name starts the string and each later one is prefixed with '|'. For
    /// example, three names give "n1|n2|n3". A clear 0x40 bit or an empty list gives "".
    /// </summary>
    public string MC()
    {
      string str;
      if (((int) this.W.Extensions.Included & 64 /*0x40*/) == 64 /*0x40*/)
      {
        if (this.W.Extensions.SubjectAlternativeName.Content.Count > 0)
        {
          str = mnK.TQ(this.W.Extensions.SubjectAlternativeName.Content[0]);
          int num1 = this.W.Extensions.SubjectAlternativeName.Content.Count - 1;
          int index = 1;
          if (index <= num1)
          {
            int num2 = num1 + 1;
            do
            {
              str = str + "|" + mnK.TQ(this.W.Extensions.SubjectAlternativeName.Content[index]);
              ++index;
            }
            while (index != num2);
          }
        }
        else
          str = "";
      }
      else
        str = "";
      return str;
    }

    /// <summary>
    /// Sets the 0x40 bit, clears any existing names, then adds one entry per part and fills it
    /// through mnK.i.
    /// </summary>
    public void EP(string names)
    {
      if (names == null || names.Length == 0)
      {
        this.W.Extensions.Included = this.W.Extensions.Included & -65;
      }
      else
      {
        string[] parts = SBStrUtils.__Global.StringSplit(names, '|', true);
        if (parts != null && parts.Length > 0)
        {
          this.W.Extensions.Included = this.W.Extensions.Included | 64 /*0x40*/;
          this.W.Extensions.SubjectAlternativeName.Content.Clear();
          int num1 = (parts == null ? 0 : parts.Length) - 1;
          int index = 0;
          if (index <= num1)
          {
            int num2 = num1 + 1;
            do
            {
              int num3 = this.W.Extensions.SubjectAlternativeName.Content.Add();
              // If mnK.i throws on a part, the 0x40 bit is cleared and zQ.o is called with code
              // 1048577. Entries already added stay in Content.
              try
              {
                mnK.i(this.W.Extensions.SubjectAlternativeName.Content[num3], parts[index]);
              }
              catch (Exception)
              {
                this.W.Extensions.Included = this.W.Extensions.Included & -65;
                zQ.o(1048577, "Invalid extension value");
              }
              ++index;
            }
            while (index != num2);
          }
        }
        else
          this.W.Extensions.Included = this.W.Extensions.Included & -65;
      }
    }

    /// <summary>
    /// Returns 0 when the 0x2000000 bit is clear or EU QC compliance is false. Otherwise it returns
    /// 1 when SSCD is set and 2 when it is not.
    /// </summary>
    public int Mn()
    {
      if (((int) this.W.Extensions.Included & 33554432) == 33554432)
      {
        if (this.W.Extensions.QualifiedStatements.EuQcCompliance)
          return this.W.Extensions.QualifiedStatements.EuQcSSCD ? 1 : 2;
        return 0;
      }
      return 0;
    }

    /// <summary>
    /// The inverse of Mn. Passing 0 only clears the bit, leaving the compliance and SSCD values
    /// stored but unread. Passing 1 or 2 sets the bit, compliance and SSCD accordingly. Any other
    /// value goes to zQ.o with code 1048580.
    /// </summary>
    public void EJ(int type)
    {
      switch (type)
      {
        case 0:
          this.W.Extensions.Included = this.W.Extensions.Included & -33554433;
          break;
        case 1:
          this.W.Extensions.Included = this.W.Extensions.Included | 33554432;
          this.W.Extensions.QualifiedStatements.EuQcCompliance = true;
          this.W.Extensions.QualifiedStatements.EuQcSSCD = true;
          break;
        case 2:
          this.W.Extensions.Included = this.W.Extensions.Included | 33554432;
          this.W.Extensions.QualifiedStatements.EuQcCompliance = true;
          this.W.Extensions.QualifiedStatements.EuQcSSCD = false;
          break;
        default:
          zQ.o(1048580, "Unsupported qualified statements");
          break;
      }
    }

    /// <summary>
    /// Builds a blank certificate valid from the current UTC time for one year. Empty caches make
    /// Mj and p derive their names on first read.
    /// </summary>
    public mmJ()
    {
      this.W = new SBX509Ex.TElX509CertificateEx((SBBaseClasses.TSBComponentBase) null);
      this.W.ValidFrom = SBDateUtils.__Global.DateTimeUtcNow();
      this.W.ValidTo = SBDateUtils.__Global.DateTimeAddYears(this.W.ValidFrom, 1);
      this.elc = "";
      this.n = "";
    }

    /// <summary>
    /// Each loading constructor starts from an empty certificate and lets mng fill it, so validity
    /// comes from the loaded data. The caches start empty.
    /// </summary>
    [EC("", true)]
    public mmJ(string path)
    {
      this.W = new SBX509Ex.TElX509CertificateEx((SBBaseClasses.TSBComponentBase) null);
      this.elc = "";
      this.n = "";
      mng.L((SBX509.TElX509Certificate) this.W, path, "");
    }

    [EC("", true)]
    public mmJ(string path, string password)
    {
      this.W = new SBX509Ex.TElX509CertificateEx((SBBaseClasses.TSBComponentBase) null);
      this.elc = "";
      this.n = "";
      mng.L((SBX509.TElX509Certificate) this.W, path, password);
    }

    [EC("", true)]
    public mmJ(Stream stream)
    {
      this.W = new SBX509Ex.TElX509CertificateEx((SBBaseClasses.TSBComponentBase) null);
      this.elc = "";
      this.n = "";
      mng.p((SBX509.TElX509Certificate) this.W, stream, "");
    }

    [EC("", true)]
    public mmJ(Stream stream, string password)
    {
      this.W = new SBX509Ex.TElX509CertificateEx((SBBaseClasses.TSBComponentBase) null);
      this.elc = "";
      this.n = "";
      mng.p((SBX509.TElX509Certificate) this.W, stream, password);
    }

    [EC("", true)]
    public mmJ(byte[] buffer, int offset, int count)
    {
      this.W = new SBX509Ex.TElX509CertificateEx((SBBaseClasses.TSBComponentBase) null);
      this.elc = "";
      this.n = "";
      mng.v(this.W, buffer, offset, count, "");
    }

    [EC("", true)]
    public mmJ(byte[] buffer, int offset, int count, string password)
    {
      this.W = new SBX509Ex.TElX509CertificateEx((SBBaseClasses.TSBComponentBase) null);
      this.elc = "";
      this.n = "";
      mng.v(this.W, buffer, offset, count, password);
    }

    [EC("", true)]
    public mmJ(byte[] certBuffer, int certOffset, int certCount, byte[] keyBuffer, int keyOffset, int keyCount, string password)
    {
      this.W = new SBX509Ex.TElX509CertificateEx((SBBaseClasses.TSBComponentBase) null);
      this.elc = "";
      this.n = "";
      mng.L((SBX509.TElX509Certificate) this.W, certBuffer, certOffset, certCount, keyBuffer, keyOffset, keyCount, password);
    }

    [EC("", true)]
    public mmJ(string certPath, string keyPath, string password)
    {
      this.W = new SBX509Ex.TElX509CertificateEx((SBBaseClasses.TSBComponentBase) null);
      this.elc = "";
      this.n = "";
      mng.w(this.W, certPath, keyPath, password);
    }

    [EC("", true)]
    public mmJ(Stream certStream, Stream keyStream, string password)
    {
      this.W = new SBX509Ex.TElX509CertificateEx((SBBaseClasses.TSBComponentBase) null);
      this.elc = "";
      this.n = "";
      mng.r(this.W, certStream, keyStream, password);
    }

    /// <summary>
    /// Passes W through zQ.T by reference and keeps whatever comes back before the base Es runs.
    /// </summary>
    public override void Es()
    {
      object certificate = (object) this.W;
      zQ.T(ref certificate);
      this.W = (SBX509Ex.TElX509CertificateEx) certificate;
      base.Es();
    }

    /// <summary>
    /// Rejects a source that is not an mmJ through zQ.o. It then copies the certificate with its
    /// key via J, and takes the cached names so that values set with w or h carry over.
    /// </summary>
    public override void yb(zn source)
    {
      if (!(source is mmJ))
        zQ.o();
      this.J(((mmJ) ((object) source)).h_);
      this.elc = ((mmJ) ((object) source)).elc;
      this.n = ((mmJ) ((object) source)).n;
    }

    /// <summary>
    /// The SpecialName members below are thin forwarders to the methods above, so any change in
    /// behavior belongs in those methods.
    /// </summary>
    [System.Runtime.CompilerServices.SpecialName]
    public string ME()
    {
      return this.g();
    }

    [System.Runtime.CompilerServices.SpecialName]
    public void ER(string value)
    {
      this.K(value);
    }

    [System.Runtime.CompilerServices.SpecialName]
    public string Mz()
    {
      return this.p();
    }

    [System.Runtime.CompilerServices.SpecialName]
    public void EQ(string value)
    {
      this.w(value);
    }

    [System.Runtime.CompilerServices.SpecialName]
    public string ji()
    {
      return this.Mj();
    }

    [System.Runtime.CompilerServices.SpecialName]
    public void EK(string value)
    {
      this.h(value);
    }

    [System.Runtime.CompilerServices.SpecialName]
    public string jM()
    {
      return this.C();
    }

    [System.Runtime.CompilerServices.SpecialName]
    public void Ew(string value)
    {
      this.L(value);
    }

    [System.Runtime.CompilerServices.SpecialName]
    public int jj()
    {
      return this.MW();
    }

    [System.Runtime.CompilerServices.SpecialName]
    public byte[] jW()
    {
      return this.Mx();
    }

    [System.Runtime.CompilerServices.SpecialName]
    public void EL(byte[] value)
    {
      this.B(value);
    }

    [System.Runtime.CompilerServices.SpecialName]
    public string jU()
    {
      return this.MQ();
    }

    [System.Runtime.CompilerServices.SpecialName]
    public void Ei(string value)
    {
      this.a(value);
    }

    [System.Runtime.CompilerServices.SpecialName]
    public string jH()
    {
      return this.My();
    }

    [System.Runtime.CompilerServices.SpecialName]
    public void Eh(string value)
    {
      this.S(value);
    }

    [System.Runtime.CompilerServices.SpecialName]
    public string jo()
    {
      return this.Mo();
    }

    [System.Runtime.CompilerServices.SpecialName]
    public void Eu(string value)
    {
      this.D(value);
    }

    [System.Runtime.CompilerServices.SpecialName]
    public string jR()
    {
      return this.MA();
    }

    [System.Runtime.CompilerServices.SpecialName]
    public void ED(string value)
    {
      this.F(value);
    }

    [System.Runtime.CompilerServices.SpecialName]
    public string jA()
    {
      return this.MM();
    }

    [System.Runtime.CompilerServices.SpecialName]
    public string jt()
    {
      return this.Ml();
    }

    [System.Runtime.CompilerServices.SpecialName]
    public void EF(string value)
    {
      this.X(value);
    }

    [System.Runtime.CompilerServices.SpecialName]
    public byte[] jg()
    {
      return this.MD();
    }

    [System.Runtime.CompilerServices.SpecialName]
    public void EB(byte[] value)
    {
      this.m(value);
    }

    [System.Runtime.CompilerServices.SpecialName]
    public int jf()
    {
      return this.MU();
    }

    [System.Runtime.CompilerServices.SpecialName]
    public void EX(int value)
    {
      this.u(value);
    }

    /// <summary>
    /// Get and set map through Mn and EJ: 0 means none, 1 means compliance with SSCD, and 2 means
    /// compliance without SSCD.
    /// </summary>
    [EX("QualifiedStatementsType")]
    public int y
    {
      get
      {
        return this.Mn();
      }
      set
      {
        this.EJ(value);
      }
    }

    [EH("", "", "Storage", "-linux", "always_writable")]
    public int I
    {
      get
      {
        return this.MR();
      }
    }

    /// <summary>
    /// Returns W itself. Because m, T and Es assign a new object to W, a reference taken earlier
    /// stops tracking this mmJ.
    /// </summary>
    [EH(false)]
    public SBX509Ex.TElX509CertificateEx h_
    {
      get
      {
        return this.W;
      }
    }

    /// <summary>
    /// jp and jB return the raw cached fields without the lazy lookup that Mj and p perform, so
    /// they can be "" where those methods would not.
    /// </summary>
    [System.Runtime.CompilerServices.SpecialName]
    public string jp()
    {
      return this.n;
    }

    [System.Runtime.CompilerServices.SpecialName]
    public string jB()
    {
      return this.elc;
    }
  }
}
