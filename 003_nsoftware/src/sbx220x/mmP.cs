/*
 * Keeps a typed list of mmJ certificates and searches it. EP and El supply a new list and a new
 * mmJ item for zt, and yf accepts only another mmP as its copy source. The two search methods walk
 * the list from index 0 and return the first matching index, or -1 when nothing matches.
 */
using System.Collections;
using System.Security.Cryptography.X509Certificates;
using System.Net.Security;
using System.Net.Sockets;

namespace sbx220x
{
  [Eg("CertificateList", "Certificate")]
  public class mmP : zt, IList
  {
    public override zt EP()
    {
      return (zt) new mmP();
    }

    public override zn El()
    {
      return (zn) new mmJ();
    }

    public mmJ m(int index)
    {
      return (mmJ) ((zt) this).v(index);
    }

    /// <summary>
    /// A null certificate, an empty list or no SameCertificate match gives -1. When duplicates
    /// exist, the lowest index wins because the loop breaks on the first hit.
    /// </summary>
    public int T(SBX509.TElX509Certificate certificate)
    {
      mmP list = this;
      int num1 = -1;
      if (certificate == null)
        return num1;
      int num2 = ((ICollection) list).Count - 1;
      int index = 0;
      if (index <= num2)
      {
        int num3 = num2 + 1;
        do
        {
          if (certificate.SameCertificate(list.m(index).h_))
          {
            num1 = index;
            break;
          }
          ++index;
        }
        while (index != num3);
      }
      return num1;
    }

    public mmP()
    {
    }

    public override void Es()
    {
      base.Es();
    }

    public override void yf(zt source)
    {
      if (!(source is mmP))
        zQ.o();
      base.yf(source);
    }

    /// <summary>
    /// An issuer of type issuer-and-serial matches on issuer name and serial number. Any other
    /// issuer type matches only a certificate whose bit 2 is set and whose subject key identifier
    /// equals the issuer's. An empty list returns -1.
    /// </summary>
    public int D(SBPKCS7Utils.TElPKCS7Issuer issuer)
    {
      mmP list = this;
      int num1 = -1;
      int num2 = ((ICollection) list).Count - 1;
      int index = 0;
      if (index <= num2)
      {
        int num3 = num2 + 1;
        while (true)
        {
          SBX509.TElX509Certificate certificate = list.m(index).h_;
          if (issuer.IssuerType == SBPKCS7Utils.TSBPKCS7IssuerType.itIssuerAndSerial)
          {
            if (SBRDN.__Global.CompareRDN(issuer.Issuer, certificate.IssuerRDN) && SBBufferUtils.__Global.CompareContent(certificate.SerialNumber, issuer.SerialNumber))
            {
              num1 = index;
              break;
            }
          }
          else if (((int) certificate.Extensions.Included & 2) == 2 && SBBufferUtils.__Global.CompareContent(issuer.SubjectKeyIdentifier, certificate.Extensions.SubjectKeyIdentifier.KeyIdentifier))
          {
            num1 = index;
            break;
          }
          if (index != num2)
          {
            ++index;
            continue;
          }
          break;
        }
      }
      return num1;
    }

    [System.Runtime.CompilerServices.SpecialName]
    public mmJ R(int index)
    {
      return this.m(index);
    }
  }
}
