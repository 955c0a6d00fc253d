/*
 * Wraps X.509 certificates, certificate lists, CRLs, CRL lists and OCSP responses from the SB*
 * library types as elements (deriving from zs) and lists (deriving from zm). The elements expose
 * string, byte-array and integer accessors. Each of the three element classes owns one library
 * object, which every one of its constructors creates and its Lu hands to zE.J; its ko copies from
 * another element of the same class. Certificate extensions are switched on and off through bit
 * flags in Extensions.Included. Multi-valued extensions cross the boundary as '|'-joined strings
 * that setters split and getters rebuild. Key algorithm and curve names are cached in fields that
 * the getters fill only while empty.
 */
using System;

namespace sbx220w
{
#region Element: cert (Certificate)

/// <summary>
/// Holds one TElX509CertificateEx plus cached key algorithm and curve names. The default
/// constructor starts a blank certificate. Every other constructor loads the certificate through
/// QOr from a file, stream or buffer, with an optional password, and some take a separate key
/// source.
/// </summary>
[zG("Certificate", 257, "")]
public class CertificateWrapper : zs
 {
  /// <summary>
  /// Set by every constructor and replaced by both LoadFrom methods. Accessors read it with no null
  /// check, so it must be non-null before any Get or Set call.
  /// </summary>
  protected internal SBX509Ex.TElX509CertificateEx certificate;
  /// <summary>
  /// Cache behind GetKeyAlgorithm. A null or empty value makes the next read recompute it from
  /// PublicKeyAlgorithm, so SetKeyAlgorithm("") drops an override.
  /// </summary>
  protected internal string keyAlgorithm;
  /// <summary>
  /// Cache behind GetCurve. Empty means not yet known, and it is refilled only when the key
  /// material is elliptic-curve.
  /// </summary>
  protected internal string curve;

  public override zs Lj() // NewInstance
  {
    // Builds through the default constructor, so the new element gets a fresh certificate with the
    // default one-year validity window, not a copy of this one.
    return new CertificateWrapper();
  }

  /// <summary>
  /// Shorthand for the two-argument overload with copyPrivateKey set to true.
  /// </summary>
  protected internal void LoadFromCertificateEx(SBX509Ex.TElX509CertificateEx source)
  {
    CertificateWrapper self = this;
    self.LoadFromCertificateEx(source, true);
  }

  /// <summary>
  /// Discards the current certificate object and builds a new one filled from source. source itself
  /// is not kept by this wrapper.
  /// </summary>
  protected internal void LoadFromCertificateEx(SBX509Ex.TElX509CertificateEx source, bool copyPrivateKey)
  {
    // The old object goes through zE.J by reference, and the field takes back whatever the call
    // leaves in the variable. A new object then overwrites it in every case.
    if (certificate != null)
    {
      object instance = certificate;
      zE.J(ref instance);
      certificate = (SBX509Ex.TElX509CertificateEx)instance;
    }
    certificate = new SBX509Ex.TElX509CertificateEx((SBBaseClasses.TSBComponentBase)null);
    // A source with encoded data (CertificateSize > 0) is cloned whole, and copyPrivateKey is
    // passed through to Clone. A source without encoded data gets only extensions, preferred hash,
    // serial, validity and issuer and subject names copied field by field, so key material is not
    // carried over on that branch.
    if (source.CertificateSize > 0) source.Clone((SBX509.TElX509Certificate)certificate, copyPrivateKey);
    else
     {
      certificate.Extensions.Assign(source.Extensions);
      certificate.PreferredHashAlgorithm = source.PreferredHashAlgorithm;
      certificate.SerialNumber = source.SerialNumber;
      certificate.ValidFrom = source.ValidFrom;
      certificate.ValidTo = source.ValidTo;
      certificate.IssuerRDN.Assign(source.IssuerRDN);
      certificate.SubjectRDN.Assign(source.SubjectRDN);
     }
  }

  protected internal void LoadFromCertificate(SBX509.TElX509Certificate source)
  {
    CertificateWrapper self = this;
    self.LoadFromCertificate(source, true);
  }

  /// <summary>
  /// Same flow as LoadFromCertificateEx, but it takes the base certificate type. Its field-by-field
  /// branch does not copy PreferredHashAlgorithm, so the new object keeps its own default there.
  /// </summary>
  protected internal void LoadFromCertificate(SBX509.TElX509Certificate source, bool copyPrivateKey)
  {
    if (certificate != null)
    {
      object instance = certificate;
      zE.J(ref instance);
      certificate = (SBX509Ex.TElX509CertificateEx)instance;
    }
    certificate = new SBX509Ex.TElX509CertificateEx((SBBaseClasses.TSBComponentBase)null);
    if (source.CertificateSize > 0) source.Clone((SBX509.TElX509Certificate)certificate, copyPrivateKey);
    else
     {
      certificate.Extensions.Assign(source.Extensions);
      certificate.SerialNumber = source.SerialNumber;
      certificate.ValidFrom = source.ValidFrom;
      certificate.ValidTo = source.ValidTo;
      certificate.IssuerRDN.Assign(source.IssuerRDN);
      certificate.SubjectRDN.Assign(source.SubjectRDN);
     }
  }

  /// <summary>
  /// The first SaveToBuffer call runs with a null buffer and updates size by reference. The buffer
  /// is then rebuilt through zE.g with that size, and the second call writes into it. The result
  /// goes through zE.g once more with the final size before it is returned.
  /// </summary>
  public byte[] GetBytes()
  {
    int size = 0;
    byte[] buffer = default(byte[]);
    certificate.SaveToBuffer(ref buffer, ref size);
    buffer = zE.g(buffer, size);
    certificate.SaveToBuffer(ref buffer, ref size);
    return zE.g(buffer, size);
  }

  public bool GetCA()
  {
    // True only when bit 0x100 of Included is set and BasicConstraints.CA is true. A CA value left
    // true while the bit is clear reads as false.
    return (0x100 & certificate.Extensions.Included) == 0x100 && certificate.Extensions.BasicConstraints.CA;
  }

  /// <summary>
  /// Setting false only clears bit 0x100 and leaves BasicConstraints.CA untouched. GetCA still
  /// reports false because it checks the bit first.
  /// </summary>
  public void SetCA(bool value)
  {
    if (value)
     {
      certificate.Extensions.Included = certificate.Extensions.Included | 0x100;
      certificate.Extensions.BasicConstraints.CA = true;
     }
    else certificate.Extensions.Included = certificate.Extensions.Included & ~0x100;
  }

  public byte[] GetCAKeyID()
  {
    // Bit 0x1 of Included gates the authority key identifier. Without it the result of zE.d() is
    // returned in place of the stored identifier.
    if ((0x1 & certificate.Extensions.Included) == 0x1) return certificate.Extensions.AuthorityKeyIdentifier.KeyIdentifier;
    else return zE.d();
  }

  /// <summary>
  /// Walks every distribution point and every general name inside it. It keeps only non-empty DNS,
  /// URI and IP address names, each followed by '|', and then cuts the last separator. Example: two
  /// points with URI names x and y build "x|y|", which is returned as "x|y". With bit 0x1000 clear
  /// the result is "".
  /// </summary>
  public string GetCRLDistributionPoints()
  {
    string result = "";
    if ((0x1000 & certificate.Extensions.Included) == 0x1000)
     {
      int last = certificate.Extensions.CRLDistributionPoints.Count - 1;
      int index = 0;
      // Loop idiom used throughout this file: the body runs only when Count is at least 1. last is
      // then bumped to Count, so the do-while stops after index Count - 1.
      if (index <= last)
       {
        last++;
        do
         {
          SBX509Ext.TElDistributionPoint point = certificate.Extensions.CRLDistributionPoints[index];
          int lastName = point.Name.Count - 1;
          int nameIndex = 0;
          if (nameIndex <= lastName)
           {
            lastName++;
            do
             {
              SBX509Ext.TElGeneralName generalName = point.Name[nameIndex];
              string name;
              // Any other name type maps to "" and is then skipped by the length check below, so
              // such names never appear in the output.
              switch (generalName.NameType)
               {
                case SBX509Ext.TSBGeneralName.gnDNSName:
                 name = generalName.DNSName;
                 break;
                case SBX509Ext.TSBGeneralName.gnUniformResourceIdentifier:
                 name = generalName.UniformResourceIdentifier;
                 break;
                case SBX509Ext.TSBGeneralName.gnIPAddress:
                 name = generalName.IpAddress;
                 break;
                default:
                 name = "";
                 break;
               }
              string nameCopy = name;
              int nameLength;
              // A null name counts as length zero, so it is skipped exactly like an empty one.
              if ((object)name != null) nameLength = nameCopy.Length;
              else
               {
                nameLength = 0;
               }
              if (nameLength > 0) result = string.Concat(result, name, "|");
              nameIndex++;
             }
            while (nameIndex != lastName);
           }
          index++;
         }
        while (index != last);
       }
      string resultCopy = result;
      int resultLength;
      if ((object)result != null) resultLength = resultCopy.Length;
      else
       {
        resultLength = 0;
       }
      // When nothing was collected, result stays "" and no cut happens. Otherwise Length - 1 is
      // passed to StringSubstring to drop the trailing '|'.
      if (resultLength > 0)
       {
        string source = result;
        int start = 0;
        string lengthSource = result;
        int sourceLength;
        if ((object)result != null) sourceLength = lengthSource.Length;
        else
         {
          sourceLength = 0;
         }
        result = SBStrUtils.__Global.StringSubstring(source, start, sourceLength - 1);
       }
     }
    return result;
  }

  /// <summary>
  /// A null or empty value clears bit 0x1000 and leaves the point list as it was. Otherwise the
  /// value is split on '|', the list is resized to the part count, and each point is rewritten with
  /// a single URI name.
  /// </summary>
  public void SetCRLDistributionPoints(string value)
  {
    string valueCopy = value;
    int valueLength;
    if ((object)value != null) valueLength = valueCopy.Length;
    else
     {
      valueLength = 0;
     }
    if (valueLength == 0) certificate.Extensions.Included = certificate.Extensions.Included & ~0x1000;
    else
     {
      // StringSplit gets true as its third argument. If the split yields no parts, the bit is
      // cleared just as for empty input.
      string[] parts = SBStrUtils.__Global.StringSplit(value, '|', true);
      string[] partsCopy = parts;
      int partCount;
      if (parts != null) partCount = ((System.Array)partsCopy).Length;
      else
       {
        partCount = 0;
       }
      if (partCount > 0)
       {
        certificate.Extensions.Included = certificate.Extensions.Included | 0x1000;
        SBX509Ext.TElCRLDistributionPointsExtension points = certificate.Extensions.CRLDistributionPoints;
        string[] countParts = parts;
        int newCount;
        if (parts != null) newCount = ((System.Array)countParts).Length;
        else
         {
          newCount = 0;
         }
        // Count is set before the loop indexes points 0 to parts - 1. Points that already existed
        // are reused, which is why each point's name list is cleared before its single name is
        // added.
        points.Count = newCount;
        string[] loopParts = parts;
        int loopCount;
        if (parts != null) loopCount = ((System.Array)loopParts).Length;
        else
         {
          loopCount = 0;
         }
        int last = loopCount - 1;
        int index = 0;
        if (index <= last)
         {
          last++;
          do
           {
            SBX509Ext.TElDistributionPoint point = certificate.Extensions.CRLDistributionPoints[index];
            // Every part is stored as a URI whatever its text looks like. So a value that
            // GetCRLDistributionPoints returned from a DNS or IP address name comes back as a URI
            // entry after a round trip.
            point.Included = 1;
            point.Name.Clear();
            point.Name.Add();
            point.Name[0].NameType = SBX509Ext.TSBGeneralName.gnUniformResourceIdentifier;
            point.Name[0].UniformResourceIdentifier = parts[index];
            index++;
           }
          while (index != last);
         }
       }
      else certificate.Extensions.Included = certificate.Extensions.Included & ~0x1000;
     }
  }

  /// <summary>
  /// Returns the cached curve when it is set. Otherwise, for elliptic-curve key material only, it
  /// stores the result of QOG.Yp on the key's Curve value. If that comes back empty, it stores
  /// OIDToStr of CurveOID instead. Non-EC keys leave the field untouched, so an empty result is
  /// possible. The computed name is kept in the field and reused by later reads.
  /// </summary>
  public string GetCurve()
  {
    string stored = curve;
    int storedLength;
    if ((object)stored != null) storedLength = stored.Length;
    else
     {
      storedLength = 0;
     }
    if (storedLength == 0 && (object)certificate.KeyMaterial is SBPublicKeyCrypto.TElECKeyMaterial)
     {
      curve = QOG.Yp(((object)certificate.KeyMaterial as SBPublicKeyCrypto.TElECKeyMaterial).Curve);
      string name = curve;
      int nameLength;
      if ((object)name != null) nameLength = name.Length;
      else
       {
        nameLength = 0;
       }
      if (nameLength == 0) curve = SBStrUtils.__Global.OIDToStr(((object)certificate.KeyMaterial as SBPublicKeyCrypto.TElECKeyMaterial).CurveOID);
     }
    return curve;
  }

  /// <summary>
  /// Stores the name only and does not change the certificate's key material. An empty value makes
  /// the next GetCurve recompute it.
  /// </summary>
  public void SetCurve(string value)
  {
    curve = value;
  }

  /// <summary>
  /// SHA-1 of the certificate from GetHashSHA1, turned into a 160-bit, 20-byte array by
  /// DigestToByteArray160. GetKeyFingerprint does the same with the key hash.
  /// </summary>
  public byte[] GetFingerprint()
  {
    return SBBufferUtils.__Global.DigestToByteArray160(certificate.GetHashSHA1());
  }

  public byte[] GetKeyFingerprint()
  {
    return SBBufferUtils.__Global.DigestToByteArray160(certificate.GetKeyHashSHA1());
  }

  /// <summary>
  /// Always empty, because this wrapper keeps no friendly name.
  /// </summary>
  public string GetFriendlyName()
  {
    return "";
  }

  public string GetHashAlgorithm()
  {
    return QOG.Yq(certificate.PreferredHashAlgorithm);
  }

  public void SetHashAlgorithm(string value)
  {
    certificate.PreferredHashAlgorithm = QOG.Ys(value);
  }

  /// <summary>
  /// Text comes from QOG.O on the issuer RDN, while GetIssuerRDN uses SaveToDNString on the same
  /// object. GetSubject and GetSubjectRDN follow the same split.
  /// </summary>
  public string GetIssuer()
  {
    return QOG.O(certificate.IssuerRDN);
  }

  public string GetIssuerRDN()
  {
    return certificate.IssuerRDN.SaveToDNString();
  }

  public void SetIssuerRDN(string value)
  {
    certificate.IssuerRDN.LoadFromDNString(value, true);
  }

  /// <summary>
  /// Fills the cache from QOG.Yl on PublicKeyAlgorithm only when the stored name is null or empty.
  /// A value set through SetKeyAlgorithm is returned unchanged, whatever the key is.
  /// </summary>
  public string GetKeyAlgorithm()
  {
    string stored = keyAlgorithm;
    int storedLength;
    if ((object)stored != null) storedLength = stored.Length;
    else
     {
      storedLength = 0;
     }
    if (storedLength == 0)
     {
      keyAlgorithm = QOG.Yl(certificate.PublicKeyAlgorithm);
      return keyAlgorithm;
     }
    else return keyAlgorithm;
  }

  public void SetKeyAlgorithm(string value)
  {
    keyAlgorithm = value;
  }

  public int GetKeyBits()
  {
    return certificate.GetPublicKeySize();
  }

  /// <summary>
  /// Key usage is read and written entirely through QOG on the Extensions object, with nothing
  /// cached here.
  /// </summary>
  public int GetKeyUsage()
  {
    return QOG.R(certificate.Extensions);
  }

  public void SetKeyUsage(int value)
  {
    QOG.kj(value, certificate.Extensions);
  }

  public bool GetKeyValid()
  {
    return certificate.IsKeyValid();
  }

  /// <summary>
  /// Scans the authority information access entries and keeps only those whose AccessMethod bytes
  /// match SB_OID_ACCESS_METHOD_OCSP. Their non-empty DNS, URI or IP address locations are joined
  /// with '|', and the trailing separator is cut. Entries with other access methods are ignored.
  /// With bit 0x2000 clear the result is "".
  /// </summary>
  public string GetOCSPLocations()
  {
    string result = "";
    if ((0x2000 & certificate.Extensions.Included) == 0x2000)
     {
      int last = certificate.Extensions.AuthorityInformationAccess.Count - 1;
      int index = 0;
      if (index <= last)
       {
        last++;
        do
         {
          // CompareContent compares the OID bytes, so two equal OIDs held in different arrays
          // still match.
          if (SBBufferUtils.__Global.CompareContent(certificate.Extensions.AuthorityInformationAccess[index].AccessMethod, SBConstants.__Global.SB_OID_ACCESS_METHOD_OCSP))
           {
            SBX509Ext.TElAccessDescription description = certificate.Extensions.AuthorityInformationAccess[index];
            string location;
            if (description.AccessLocation.NameType == SBX509Ext.TSBGeneralName.gnDNSName) location = description.AccessLocation.DNSName;
            else if (description.AccessLocation.NameType == SBX509Ext.TSBGeneralName.gnUniformResourceIdentifier) location = description.AccessLocation.UniformResourceIdentifier;
            else if (description.AccessLocation.NameType == SBX509Ext.TSBGeneralName.gnIPAddress) location = description.AccessLocation.IpAddress;
            else location = "";
            string locationCopy = location;
            int locationLength;
            if ((object)location != null) locationLength = locationCopy.Length;
            else
             {
              locationLength = 0;
             }
            if (locationLength > 0) result = string.Concat(result, location, "|");
           }
          index++;
         }
        while (index != last);
       }
      string resultCopy = result;
      int resultLength;
      if ((object)result != null) resultLength = resultCopy.Length;
      else
       {
        resultLength = 0;
       }
      if (resultLength > 0)
       {
        string source = result;
        int start = 0;
        string lengthSource = result;
        int sourceLength;
        if ((object)result != null) sourceLength = lengthSource.Length;
        else
         {
          sourceLength = 0;
         }
        result = SBStrUtils.__Global.StringSubstring(source, start, sourceLength - 1);
       }
     }
    return result;
  }

  /// <summary>
  /// A null or empty value clears bit 0x2000 and leaves the entries as they were. Otherwise the
  /// whole access list is rewritten: Count becomes the part count, and every entry becomes OCSP
  /// with a URI location. Any entries with other access methods that were there before are
  /// replaced.
  /// </summary>
  public void SetOCSPLocations(string value)
  {
    string valueCopy = value;
    int valueLength;
    if ((object)value != null) valueLength = valueCopy.Length;
    else
     {
      valueLength = 0;
     }
    if (valueLength == 0) certificate.Extensions.Included = certificate.Extensions.Included & ~0x2000;
    else
     {
      string[] parts = SBStrUtils.__Global.StringSplit(value, '|', true);
      string[] partsCopy = parts;
      int partCount;
      if (parts != null) partCount = ((System.Array)partsCopy).Length;
      else
       {
        partCount = 0;
       }
      if (partCount > 0)
       {
        certificate.Extensions.Included = certificate.Extensions.Included | 0x2000;
        SBX509Ext.TElAuthorityInformationAccessExtension access = certificate.Extensions.AuthorityInformationAccess;
        string[] countParts = parts;
        int newCount;
        if (parts != null) newCount = ((System.Array)countParts).Length;
        else
         {
          newCount = 0;
         }
        access.Count = newCount;
        string[] loopParts = parts;
        int loopCount;
        if (parts != null) loopCount = ((System.Array)loopParts).Length;
        else
         {
          loopCount = 0;
         }
        int last = loopCount - 1;
        int index = 0;
        if (index <= last)
         {
          last++;
          do
           {
            SBX509Ext.TElAccessDescription description = certificate.Extensions.AuthorityInformationAccess[index];
            description.AccessMethod = (byte[])SBConstants.__Global.SB_OID_ACCESS_METHOD_OCSP;
            description.AccessLocation.NameType = SBX509Ext.TSBGeneralName.gnUniformResourceIdentifier;
            description.AccessLocation.UniformResourceIdentifier = parts[index];
            index++;
           }
          while (index != last);
         }
       }
      else certificate.Extensions.Included = certificate.Extensions.Included & ~0x2000;
     }
  }

  /// <summary>
  /// Always 0, regardless of how the certificate was loaded.
  /// </summary>
  public int GetOrigin()
  {
    return 0;
  }

  /// <summary>
  /// Joins the OIDToStr text of each policy identifier with '|' and cuts the trailing one. result
  /// starts as null and string.Concat treats null as empty. So with bit 0x10 set and no policies,
  /// the method returns null; with the bit clear it returns "".
  /// </summary>
  public string GetPolicyIDs()
  {
    int last;
    int index;
    string result = default(string);
    if ((0x10 & certificate.Extensions.Included) == 0x10)
     {
      last = certificate.Extensions.CertificatePolicies.Count - 1;
      index = 0;
      if (index <= last)
       {
        last++;
        do
         {
          result = string.Concat(result, SBStrUtils.__Global.OIDToStr(certificate.Extensions.CertificatePolicies[index].PolicyIdentifier), "|");
          index++;
         }
        while (index != last);
       }
      string resultCopy = result;
      int resultLength;
      if ((object)result != null) resultLength = resultCopy.Length;
      else
       {
        resultLength = 0;
       }
      if (resultLength > 0)
       {
        string source = result;
        int start = 0;
        string lengthSource = result;
        int sourceLength;
        if ((object)result != null) sourceLength = lengthSource.Length;
        else
         {
          sourceLength = 0;
         }
        result = SBStrUtils.__Global.StringSubstring(source, start, sourceLength - 1);
       }
     }
    else result = "";
    return result;
  }

  /// <summary>
  /// Null or empty clears bit 0x10. Otherwise Count is set to the part count, and each entry's
  /// PolicyIdentifier alone is overwritten with StrToOID of its part. Other fields of reused
  /// entries are not touched here.
  /// </summary>
  public void SetPolicyIDs(string value)
  {
    string valueCopy = value;
    int valueLength;
    if ((object)value != null) valueLength = valueCopy.Length;
    else
     {
      valueLength = 0;
     }
    if (valueLength == 0) certificate.Extensions.Included = certificate.Extensions.Included & ~0x10;
    else
     {
      string[] parts = SBStrUtils.__Global.StringSplit(value, '|', true);
      string[] partsCopy = parts;
      int partCount;
      if (parts != null) partCount = ((System.Array)partsCopy).Length;
      else
       {
        partCount = 0;
       }
      if (partCount > 0)
       {
        certificate.Extensions.Included = certificate.Extensions.Included | 0x10;
        SBX509Ext.TElCertificatePoliciesExtension policies = certificate.Extensions.CertificatePolicies;
        string[] countParts = parts;
        int newCount;
        if (parts != null) newCount = ((System.Array)countParts).Length;
        else
         {
          newCount = 0;
         }
        policies.Count = newCount;
        string[] loopParts = parts;
        int loopCount;
        if (parts != null) loopCount = ((System.Array)loopParts).Length;
        else
         {
          loopCount = 0;
         }
        int last = loopCount - 1;
        int index = 0;
        if (index <= last)
         {
          last++;
          do
           {
            certificate.Extensions.CertificatePolicies[index].PolicyIdentifier = SBStrUtils.__Global.StrToOID(parts[index]);
            index++;
           }
          while (index != last);
         }
       }
      else certificate.Extensions.Included = certificate.Extensions.Included & ~0x10;
     }
  }

  public byte[] GetPrivateKeyBytes()
  {
    return certificate.SaveKeyToBuffer("", 1);
  }

  public byte[] GetPublicKeyBytes()
  {
    return certificate.GetPublicKeyBlob();
  }

  public bool GetPrivateKeyExists()
  {
    return certificate.PrivateKeyExists;
  }

  public bool GetPrivateKeyExtractable()
  {
    return certificate.PrivateKeyExtractable;
  }

  public bool GetSelfSigned()
  {
    return certificate.SelfSigned;
  }

  public byte[] GetSerialNumber()
  {
    return certificate.SerialNumber;
  }

  public void SetSerialNumber(byte[] value)
  {
    certificate.SerialNumber = zD.R(value);
  }

  public string GetSigAlgorithm()
  {
    return QOG.Yl(certificate.SignatureAlgorithm);
  }

  public string GetSubject()
  {
    return QOG.O(certificate.SubjectRDN);
  }

  public string GetSubjectRDN()
  {
    return certificate.SubjectRDN.SaveToDNString();
  }

  public void SetSubjectRDN(string value)
  {
    certificate.SubjectRDN.LoadFromDNString(value, true);
  }

  /// <summary>
  /// Same gate as GetCAKeyID but on bit 0x2. When the bit is clear, zE.d() is returned.
  /// </summary>
  public byte[] GetSubjectKeyID()
  {
    if ((0x2 & certificate.Extensions.Included) == 0x2) return certificate.Extensions.SubjectKeyIdentifier.KeyIdentifier;
    else return zE.d();
  }

  /// <summary>
  /// Null or empty clears bit 0x2 and keeps the stored identifier. Otherwise the bit is set and the
  /// identifier becomes zD.R(value).
  /// </summary>
  public void SetSubjectKeyID(byte[] value)
  {
    byte[] valueCopy = value;
    int valueLength;
    if (value != null) valueLength = ((System.Array)valueCopy).Length;
    else
     {
      valueLength = 0;
     }
    if (valueLength == 0) certificate.Extensions.Included = certificate.Extensions.Included & ~0x2;
    else
     {
      certificate.Extensions.Included = certificate.Extensions.Included | 0x2;
      certificate.Extensions.SubjectKeyIdentifier.KeyIdentifier = zD.R(value);
     }
  }

  public string GetValidFrom()
  {
    return zE.M(certificate.ValidFrom);
  }

  public void SetValidFrom(string value)
  {
    certificate.ValidFrom = zE.i(value);
  }

  public string GetValidTo()
  {
    return zE.M(certificate.ValidTo);
  }

  public void SetValidTo(string value)
  {
    certificate.ValidTo = zE.i(value);
  }

  /// <summary>
  /// The flag is bit 0x1000000 alone, with no data behind it, so presence of the bit is the whole
  /// value.
  /// </summary>
  public bool GetOCSPNoCheck()
  {
    return (0x1000000 & certificate.Extensions.Included) == 0x1000000;
  }

  public void SetOCSPNoCheck(bool value)
  {
    if (value) certificate.Extensions.Included = certificate.Extensions.Included | 0x1000000;
    else certificate.Extensions.Included = certificate.Extensions.Included & ~0x1000000;
  }

  /// <summary>
  /// Renders each SAN entry through QOG.Yz. Entry 0 goes first, and every later entry is preceded
  /// by '|', so no trailing separator needs cutting. Empty renderings still take a slot, which can
  /// produce text such as "a||b". Bit 0x40 clear or no entries gives "".
  /// </summary>
  public string GetSubjectAlternativeName()
  {
    string result;
    if ((0x40 & certificate.Extensions.Included) == 0x40)
     {
      if (certificate.Extensions.SubjectAlternativeName.Content.Count > 0)
       {
        result = QOG.Yz(certificate.Extensions.SubjectAlternativeName.Content[0]);
        int last = certificate.Extensions.SubjectAlternativeName.Content.Count - 1;
        int index = 1;
        if (index <= last)
         {
          last++;
          do
           {
            result = string.Concat(result, "|", QOG.Yz(certificate.Extensions.SubjectAlternativeName.Content[index]));
            index++;
           }
          while (index != last);
         }
       }
      else result = "";
     }
    else result = "";
    return result;
  }

  /// <summary>
  /// Null or empty clears bit 0x40. Otherwise Content is cleared and one entry per part is added
  /// and parsed by QOG.kz. If parsing a part throws, bit 0x40 is cleared and zE.R is called with
  /// 1048577. Entries added before that point stay in Content.
  /// </summary>
  public void SetSubjectAlternativeName(string value)
  {
    string valueCopy = value;
    int valueLength;
    if ((object)value != null) valueLength = valueCopy.Length;
    else
     {
      valueLength = 0;
     }
    if (valueLength == 0) certificate.Extensions.Included = certificate.Extensions.Included & ~0x40;
    else
     {
      string[] parts = SBStrUtils.__Global.StringSplit(value, '|', true);
      string[] partsCopy = parts;
      int partCount;
      if (parts != null) partCount = ((System.Array)partsCopy).Length;
      else
       {
        partCount = 0;
       }
      if (partCount > 0)
       {
        certificate.Extensions.Included = certificate.Extensions.Included | 0x40;
        certificate.Extensions.SubjectAlternativeName.Content.Clear();
        string[] loopParts = parts;
        int loopCount;
        if (parts != null) loopCount = ((System.Array)loopParts).Length;
        else
         {
          loopCount = 0;
         }
        int last = loopCount - 1;
        int index = 0;
        if (index <= last)
         {
          last++;
          do
           {
            // Add returns the index of the new entry, and that slot is then passed to QOG.kz with
            // the current part.
            int added = certificate.Extensions.SubjectAlternativeName.Content.Add();
            try
             {
              QOG.kz(certificate.Extensions.SubjectAlternativeName.Content[added], parts[index]);
             }
            catch (System.Exception)
             {
              certificate.Extensions.Included = certificate.Extensions.Included & ~0x40;
              zE.R(1048577, "Invalid extension value");
             }
            index++;
           }
          while (index != last);
         }
       }
      else certificate.Extensions.Included = certificate.Extensions.Included & ~0x40;
     }
  }

  /// <summary>
  /// Encodes the qualified statements as 0 when bit 0x2000000 is clear or EuQcCompliance is false,
  /// 1 for compliance with EuQcSSCD, and 2 for compliance without it. SetQualifiedStatements writes
  /// back exactly these three values.
  /// </summary>
  public int GetQualifiedStatements()
  {
    if ((0x2000000 & certificate.Extensions.Included) == 0x2000000)
     {
      if (certificate.Extensions.QualifiedStatements.EuQcCompliance)
       {
        if (certificate.Extensions.QualifiedStatements.EuQcSSCD) return 1;
        else return 2;
       }
      else return 0;
     }
    else return 0;
  }

  public void SetQualifiedStatements(int value)
  {
    switch (value)
     {
      case 0:
       certificate.Extensions.Included = certificate.Extensions.Included & ~0x2000000;
       break;
      case 1:
       certificate.Extensions.Included = certificate.Extensions.Included | 0x2000000;
       certificate.Extensions.QualifiedStatements.EuQcCompliance = true;
       certificate.Extensions.QualifiedStatements.EuQcSSCD = true;
       break;
      case 2:
       certificate.Extensions.Included = certificate.Extensions.Included | 0x2000000;
       certificate.Extensions.QualifiedStatements.EuQcCompliance = true;
       certificate.Extensions.QualifiedStatements.EuQcSSCD = false;
       break;
      // Any value other than 0, 1 or 2 reaches zE.R with 1048580. Bit 0x2000000 and the statement
      // flags are left unchanged.
      default:
       zE.R(1048580, "Unsupported qualified statements");
       break;
     }
  }

  /// <summary>
  /// A new certificate is valid from the current UTC time for exactly one year, e.g. now to the
  /// same instant a year later via DateTimeAddYears, and both caches start empty. The loading
  /// constructors do not set these validity defaults.
  /// </summary>
  public CertificateWrapper()
  : base()
  {
    certificate = new SBX509Ex.TElX509CertificateEx((SBBaseClasses.TSBComponentBase)null);
    certificate.ValidFrom = SBDateUtils.__Global.DateTimeUtcNow();
    certificate.ValidTo = SBDateUtils.__Global.DateTimeAddYears(certificate.ValidFrom, 1);
    curve = "";
    keyAlgorithm = "";
  }

  /// <summary>
  /// Loads through QOr.O with "" in the password position, which the next overload fills from its
  /// own argument. Both caches start empty, so the first GetKeyAlgorithm or GetCurve reads from the
  /// loaded certificate.
  /// </summary>
  [zf("", true)]
  public CertificateWrapper(string fileName)
  : base()
  {
    certificate = new SBX509Ex.TElX509CertificateEx((SBBaseClasses.TSBComponentBase)null);
    curve = "";
    keyAlgorithm = "";
    QOr.O((SBX509.TElX509Certificate)certificate, fileName, "");
  }

  [zf("", true)]
  public CertificateWrapper(string fileName, string password)
  : base()
  {
    certificate = new SBX509Ex.TElX509CertificateEx((SBBaseClasses.TSBComponentBase)null);
    curve = "";
    keyAlgorithm = "";
    QOr.O((SBX509.TElX509Certificate)certificate, fileName, password);
  }

  [zf("", true)]
  public CertificateWrapper(System.IO.Stream stream)
  : base()
  {
    certificate = new SBX509Ex.TElX509CertificateEx((SBBaseClasses.TSBComponentBase)null);
    curve = "";
    keyAlgorithm = "";
    QOr.H(certificate, stream, "");
  }

  [zf("", true)]
  public CertificateWrapper(System.IO.Stream stream, string password)
  : base()
  {
    certificate = new SBX509Ex.TElX509CertificateEx((SBBaseClasses.TSBComponentBase)null);
    curve = "";
    keyAlgorithm = "";
    QOr.H(certificate, stream, password);
  }

  [zf("", true)]
  public CertificateWrapper(byte[] buffer, int startIndex, int count)
  : base()
  {
    certificate = new SBX509Ex.TElX509CertificateEx((SBBaseClasses.TSBComponentBase)null);
    curve = "";
    keyAlgorithm = "";
    QOr.j((SBX509.TElX509Certificate)certificate, buffer, startIndex, count, "");
  }

  [zf("", true)]
  public CertificateWrapper(byte[] buffer, int startIndex, int count, string password)
  : base()
  {
    certificate = new SBX509Ex.TElX509CertificateEx((SBBaseClasses.TSBComponentBase)null);
    curve = "";
    keyAlgorithm = "";
    QOr.j((SBX509.TElX509Certificate)certificate, buffer, startIndex, count, password);
  }

  /// <summary>
  /// Certificate and key come from two separate buffer slices, each with its own start and count,
  /// sharing one password argument.
  /// </summary>
  [zf("", true)]
  public CertificateWrapper(byte[] certificateBuffer, int certificateStart, int certificateCount, byte[] keyBuffer, int keyStart, int keyCount, string password)
  : base()
  {
    certificate = new SBX509Ex.TElX509CertificateEx((SBBaseClasses.TSBComponentBase)null);
    curve = "";
    keyAlgorithm = "";
    QOr.j((SBX509.TElX509Certificate)certificate, certificateBuffer, certificateStart, certificateCount, keyBuffer, keyStart, keyCount, password);
  }

  [zf("", true)]
  public CertificateWrapper(string certificateFile, string keyFile, string password)
  : base()
  {
    certificate = new SBX509Ex.TElX509CertificateEx((SBBaseClasses.TSBComponentBase)null);
    curve = "";
    keyAlgorithm = "";
    QOr.j((SBX509.TElX509Certificate)certificate, certificateFile, keyFile, password);
  }

  [zf("", true)]
  public CertificateWrapper(System.IO.Stream certificateStream, System.IO.Stream keyStream, string password)
  : base()
  {
    certificate = new SBX509Ex.TElX509CertificateEx((SBBaseClasses.TSBComponentBase)null);
    curve = "";
    keyAlgorithm = "";
    QOr.U((SBX509.TElX509Certificate)certificate, certificateStream, keyStream, password);
  }

  /// <summary>
  /// Hands the certificate to zE.J by reference and stores back the result before base.Lu runs.
  /// Accessors read the field with no further check.
  /// </summary>
  public override void Lu() // Destroy
  {
    object instance = certificate;
    zE.J(ref instance);
    certificate = (SBX509Ex.TElX509CertificateEx)instance;
    base.Lu();
  }

  /// <summary>
  /// zE.Y is called when source is not a CertificateWrapper. Otherwise the certificate is reloaded
  /// from the source's object, private key included. The source's cached curve and key algorithm
  /// are copied verbatim, so overrides set there carry over.
  /// </summary>
  public override void ko(zs source) // Assign
  {
    CertificateWrapper self = this;
    if (!((object)source is CertificateWrapper)) zE.Y();
    self.LoadFromCertificateEx(((object)source as CertificateWrapper).Certificate);
    curve = ((object)source as CertificateWrapper).curve;
    keyAlgorithm = ((object)source as CertificateWrapper).keyAlgorithm;
  }

  /// <summary>
  /// These get_ and set_ methods forward to the matching Get and Set methods, so both entry points
  /// share one implementation.
  /// </summary>
  [System.Runtime.CompilerServices.SpecialName]
  public string get_CRLDistributionPoints()
  {
    CertificateWrapper self = this;
    return self.GetCRLDistributionPoints();
  }

  [System.Runtime.CompilerServices.SpecialName]
  public void set_CRLDistributionPoints(string value)
  {
    CertificateWrapper self = this;
    self.SetCRLDistributionPoints(value);
  }

  [System.Runtime.CompilerServices.SpecialName]
  public string get_Curve()
  {
    CertificateWrapper self = this;
    return self.GetCurve();
  }

  [System.Runtime.CompilerServices.SpecialName]
  public void set_Curve(string value)
  {
    CertificateWrapper self = this;
    self.SetCurve(value);
  }

  [System.Runtime.CompilerServices.SpecialName]
  public string get_KeyAlgorithm()
  {
    CertificateWrapper self = this;
    return self.GetKeyAlgorithm();
  }

  [System.Runtime.CompilerServices.SpecialName]
  public void set_KeyAlgorithm(string value)
  {
    CertificateWrapper self = this;
    self.SetKeyAlgorithm(value);
  }

  [System.Runtime.CompilerServices.SpecialName]
  public string get_HashAlgorithm()
  {
    CertificateWrapper self = this;
    return self.GetHashAlgorithm();
  }

  [System.Runtime.CompilerServices.SpecialName]
  public void set_HashAlgorithm(string value)
  {
    CertificateWrapper self = this;
    self.SetHashAlgorithm(value);
  }

  [System.Runtime.CompilerServices.SpecialName]
  public int get_KeyBits()
  {
    CertificateWrapper self = this;
    return self.GetKeyBits();
  }

  [System.Runtime.CompilerServices.SpecialName]
  public byte[] get_SerialNumber()
  {
    CertificateWrapper self = this;
    return self.GetSerialNumber();
  }

  [System.Runtime.CompilerServices.SpecialName]
  public void set_SerialNumber(byte[] value)
  {
    CertificateWrapper self = this;
    self.SetSerialNumber(value);
  }

  [System.Runtime.CompilerServices.SpecialName]
  public string get_ValidFrom()
  {
    CertificateWrapper self = this;
    return self.GetValidFrom();
  }

  [System.Runtime.CompilerServices.SpecialName]
  public void set_ValidFrom(string value)
  {
    CertificateWrapper self = this;
    self.SetValidFrom(value);
  }

  [System.Runtime.CompilerServices.SpecialName]
  public string get_ValidTo()
  {
    CertificateWrapper self = this;
    return self.GetValidTo();
  }

  [System.Runtime.CompilerServices.SpecialName]
  public void set_ValidTo(string value)
  {
    CertificateWrapper self = this;
    self.SetValidTo(value);
  }

  [System.Runtime.CompilerServices.SpecialName]
  public string get_OCSPLocations()
  {
    CertificateWrapper self = this;
    return self.GetOCSPLocations();
  }

  [System.Runtime.CompilerServices.SpecialName]
  public void set_OCSPLocations(string value)
  {
    CertificateWrapper self = this;
    self.SetOCSPLocations(value);
  }

  [System.Runtime.CompilerServices.SpecialName]
  public string get_PolicyIDs()
  {
    CertificateWrapper self = this;
    return self.GetPolicyIDs();
  }

  [System.Runtime.CompilerServices.SpecialName]
  public void set_PolicyIDs(string value)
  {
    CertificateWrapper self = this;
    self.SetPolicyIDs(value);
  }

  [System.Runtime.CompilerServices.SpecialName]
  public string get_IssuerRDN()
  {
    CertificateWrapper self = this;
    return self.GetIssuerRDN();
  }

  [System.Runtime.CompilerServices.SpecialName]
  public string get_SubjectRDN()
  {
    CertificateWrapper self = this;
    return self.GetSubjectRDN();
  }

  [System.Runtime.CompilerServices.SpecialName]
  public void set_SubjectRDN(string value)
  {
    CertificateWrapper self = this;
    self.SetSubjectRDN(value);
  }

  [System.Runtime.CompilerServices.SpecialName]
  public byte[] get_SubjectKeyID()
  {
    CertificateWrapper self = this;
    return self.GetSubjectKeyID();
  }

  [System.Runtime.CompilerServices.SpecialName]
  public void set_SubjectKeyID(byte[] value)
  {
    CertificateWrapper self = this;
    self.SetSubjectKeyID(value);
  }

  [System.Runtime.CompilerServices.SpecialName]
  public int get_KeyUsage()
  {
    CertificateWrapper self = this;
    return self.GetKeyUsage();
  }

  [System.Runtime.CompilerServices.SpecialName]
  public void set_KeyUsage(int value)
  {
    CertificateWrapper self = this;
    self.SetKeyUsage(value);
  }

  /// <summary>
  /// Values outside 0 to 2 on set go to the default branch of SetQualifiedStatements.
  /// </summary>
  [zJ("QualifiedStatementsType")]
  public int QualifiedStatements
   {
    get
    {
      CertificateWrapper self = this;
      return self.GetQualifiedStatements();
    }

    set
    {
      CertificateWrapper self = this;
      self.SetQualifiedStatements(value);
    }
  }

  [zw("", "", "Storage", "-linux", "always_writable")]
  public int Origin
   {
    get
    {
      CertificateWrapper self = this;
      return self.GetOrigin();
    }
  }

  /// <summary>
  /// Returns the owned object itself. Changes made through it show up in every accessor and in
  /// GetBytes.
  /// </summary>
  [zw(false)]
  public SBX509Ex.TElX509CertificateEx Certificate
   {
    get
    {
      return certificate;
    }
  }

  /// <summary>
  /// Reads the raw field without the lazy lookup. It stays empty until GetKeyAlgorithm,
  /// SetKeyAlgorithm or ko fills it.
  /// </summary>
  [System.Runtime.CompilerServices.SpecialName]
  public string get_StoredKeyAlgorithm()
  {
    return keyAlgorithm;
  }

  [System.Runtime.CompilerServices.SpecialName]
  public string get_StoredCurve()
  {
    return curve;
  }
}
#endregion

#region Element: certs (CertificateList)

/// <summary>
/// List whose elements are CertificateWrapper instances created by Lq. Both index lookups compare
/// against the certificate inside each element and return -1 when nothing matches.
/// </summary>
[zr("CertificateList", "Certificate")]
public class CertificateListWrapper : zm, System.Collections.IList
 {
  public override zm Lc() // NewInstance
  {
    return new CertificateListWrapper();
  }

  public override zs Lq() // CreateElement
  {
    return new CertificateWrapper();
  }

  /// <summary>
  /// The hard cast throws InvalidCastException for an element of another type. GetCRL in
  /// CRLListWrapper uses as instead and yields null.
  /// </summary>
  public CertificateWrapper GetCertificate(int index)
  {
    CertificateListWrapper self = this;
    return (CertificateWrapper)self.E(index);
  }

  /// <summary>
  /// Linear scan that returns the first index whose certificate SameCertificate reports as matching
  /// value. A null value returns -1 before the scan.
  /// </summary>
  public int IndexOfCertificate(SBX509.TElX509Certificate value)
  {
    CertificateListWrapper self = this;
    int result = -1;
    if (value == null) return result;
    int last = self.Count - 1;
    int index = 0;
    if (index <= last)
     {
      last++;
      do
       {
        if (value.SameCertificate(self.GetCertificate(index).Certificate))
         {
          result = index;
          break;
         }
        index++;
       }
      while (index != last);
     }
    return result;
  }

  public CertificateListWrapper()
  : base()
  {
  }

  public override void Lu() // Destroy
  {
    base.Lu();
  }

  /// <summary>
  /// zE.Y is called for a source of any other list type, before base.ku copies the elements.
  /// </summary>
  public override void ku(zm source) // Assign
  {
    if (!((object)source is CertificateListWrapper)) zE.Y();
    base.ku(source);
  }

  /// <summary>
  /// For an issuer-and-serial reference, a candidate matches when CompareRDN accepts issuer.Issuer
  /// against its IssuerRDN and the serial bytes are equal. For any other issuer type, it matches on
  /// subject key identifier bytes, but only when the candidate has bit 2 of Included set. The first
  /// match wins.
  /// </summary>
  public int IndexOfIssuer(SBPKCS7Utils.TElPKCS7Issuer issuer)
  {
    CertificateListWrapper self = this;
    int result = -1;
    int last = self.Count - 1;
    int index = 0;
    if (index <= last)
     {
      last++;
      do
       {
        SBX509.TElX509Certificate candidate = self.GetCertificate(index).Certificate;
        if (issuer.IssuerType == SBPKCS7Utils.TSBPKCS7IssuerType.itIssuerAndSerialNumber)
         {
          if (SBRDN.__Global.CompareRDN(issuer.Issuer, candidate.IssuerRDN) && SBBufferUtils.__Global.CompareContent(candidate.SerialNumber, issuer.SerialNumber))
           {
            result = index;
            break;
           }
         }
        else if ((2 & candidate.Extensions.Included) == 2 && SBBufferUtils.__Global.CompareContent(issuer.SubjectKeyIdentifier, candidate.Extensions.SubjectKeyIdentifier.KeyIdentifier))
         {
          result = index;
          break;
         }
        index++;
       }
      while (index != last);
     }
    return result;
  }

  [System.Runtime.CompilerServices.SpecialName]
  public CertificateWrapper get_Certificates(int index)
  {
    CertificateListWrapper self = this;
    return self.GetCertificate(index);
  }
}
#endregion

#region Element: crl (CRL)

/// <summary>
/// Wraps one TElCertificateRevocationListEx plus a location string. The file constructor sets
/// location to the file name, the buffer constructor leaves it null, and no setter is shown.
/// </summary>
[zG("CRL", 263, "")]
public class CRLWrapper : zs
 {
  /// <summary>
  /// Null unless a constructor or ko assigned it. GetLocation returns it as is.
  /// </summary>
  protected string location;
  protected SBCRLEx.TElCertificateRevocationListEx crl;

  /// <summary>
  /// Copies the CRL contents into the existing crl object through Assign instead of building a new
  /// one, then copies location.
  /// </summary>
  public override void ko(zs source) // Assign
  {
    if (!((object)source is CRLWrapper)) zE.Y();
    crl.Assign((SBCRL.TElAbstractCRL)((object)source as CRLWrapper).crl);
    location = ((object)source as CRLWrapper).location;
  }

  public override zs Lj() // NewInstance
  {
    return new CRLWrapper();
  }

  public string GetLocation()
  {
    return location;
  }

  public byte[] GetBytes()
  {
    return crl.SaveToBuffer();
  }

  public string GetIssuerRDN()
  {
    return crl.Issuer.SaveToDNString();
  }

  public string GetIssuer()
  {
    return QOG.O(crl.Issuer);
  }

  public string GetThisUpdate()
  {
    return zE.M(crl.ThisUpdate);
  }

  public string GetNextUpdate()
  {
    return zE.M(crl.NextUpdate);
  }

  public int GetEntryCount()
  {
    return crl.Count;
  }

  public byte[] GetTBS()
  {
    return crl.TBS;
  }

  public string GetSigAlgorithm()
  {
    return QOG.Yl(crl.SignatureAlgorithm);
  }

  public byte[] GetCAKeyID()
  {
    if ((0x1 & crl.Extensions.Included) == 0x1) return crl.Extensions.AuthorityKeyIdentifier.KeyIdentifier;
    else return zE.d();
  }

  /// <summary>
  /// A non-empty value sets bit 0x1 and passes value straight to KeyIdentifier, without the zD.R
  /// step that SetSubjectKeyID applies. Null or empty clears bit 0x1 through the mask 0xfffe.
  /// </summary>
  public void SetCAKeyID(byte[] value)
  {
    byte[] valueCopy = value;
    int valueLength;
    if (value != null) valueLength = ((System.Array)valueCopy).Length;
    else
     {
      valueLength = 0;
     }
    if (valueLength > 0)
     {
      crl.Extensions.Included = crl.Extensions.Included | 0x1;
      crl.Extensions.AuthorityKeyIdentifier.KeyIdentifier = value;
     }
    else crl.Extensions.Included = crl.Extensions.Included & 0xfffe;
  }

  public CRLWrapper()
  : base()
  {
    crl = new SBCRLEx.TElCertificateRevocationListEx((SBBaseClasses.TSBComponentBase)null);
  }

  [zf("", true)]
  public CRLWrapper(string fileName)
  : base()
  {
    crl = new SBCRLEx.TElCertificateRevocationListEx((SBBaseClasses.TSBComponentBase)null);
    QOr.S((SBCRL.TElCertificateRevocationList)crl, fileName);
    location = fileName;
  }

  [zf("", true)]
  public CRLWrapper(System.IO.Stream stream)
  : base()
  {
    CRLWrapper self = this;
    crl = new SBCRLEx.TElCertificateRevocationListEx((SBBaseClasses.TSBComponentBase)null);
    QOr.J(crl, stream);
    // get_Location reads this same field, so location keeps the value it already has, which is
    // null for a new object.
    location = self.get_Location();
  }

  [zf("", true)]
  public CRLWrapper(byte[] buffer, int startIndex, int count)
  : base()
  {
    crl = new SBCRLEx.TElCertificateRevocationListEx((SBBaseClasses.TSBComponentBase)null);
    QOr.O((SBCRL.TElCertificateRevocationList)crl, buffer, startIndex, count);
  }

  /// <summary>
  /// Same teardown order as CertificateWrapper.Lu: the CRL object goes through zE.J by reference
  /// before base.Lu.
  /// </summary>
  public override void Lu() // Destroy
  {
    object instance = crl;
    zE.J(ref instance);
    crl = (SBCRLEx.TElCertificateRevocationListEx)instance;
    base.Lu();
  }

  [System.Runtime.CompilerServices.SpecialName]
  public string get_Location()
  {
    CRLWrapper self = this;
    return self.GetLocation();
  }

  /// <summary>
  /// Returns the owned CRL object itself rather than a copy.
  /// </summary>
  [zw(false)]
  public SBCRLEx.TElCertificateRevocationListEx Crl
   {
    get
    {
      return crl;
    }
  }
}
#endregion

#region Element: clist (CRLList)

/// <summary>
/// List of CRLWrapper elements created by Lq. Its ku calls zE.Y for any source that is not a
/// CRLListWrapper.
/// </summary>
[zr("CRLList", "CRL")]
public class CRLListWrapper : zm
 {
  /// <summary>
  /// Uses as, so an element of another type yields null rather than an exception.
  /// </summary>
  protected internal CRLWrapper GetCRL(int index)
  {
    CRLListWrapper self = this;
    return self.E(index) as CRLWrapper;
  }

  public override zm Lc() // NewInstance
  {
    return new CRLListWrapper();
  }

  public override zs Lq() // CreateElement
  {
    return new CRLWrapper();
  }

  public CRLListWrapper()
  : base()
  {
  }

  public override void Lu() // Destroy
  {
    base.Lu();
  }

  public override void ku(zm source) // Assign
  {
    if (!((object)source is CRLListWrapper)) zE.Y();
    base.ku(source);
  }

  [System.Runtime.CompilerServices.SpecialName]
  public CRLWrapper get_CRLs(int index)
  {
    CRLListWrapper self = this;
    return self.GetCRL(index);
  }
}
#endregion

#region Element: ocsp (OCSPResponse)

/// <summary>
/// Wraps one TElOCSPResponse plus a location. Unlike CRLWrapper, this class has SetLocation, so
/// location can change after construction.
/// </summary>
[zG("OCSPResponse", 264, "")]
public class OCSPResponseWrapper : zs
 {
  protected internal SBOCSPClient.TElOCSPResponse response;
  protected internal string location;

  public override zs Lj() // NewInstance
  {
    return new OCSPResponseWrapper();
  }

  public override void ko(zs source) // Assign
  {
    if (!((object)source is OCSPResponseWrapper)) zE.Y();
    // Copies into the existing response through Assign and takes the source's location.
    response.Assign(((object)source as OCSPResponseWrapper).response);
    location = ((object)source as OCSPResponseWrapper).location;
  }

  /// <summary>
  /// Same two-call pattern as CertificateWrapper.GetBytes, using SaveBasic with 0 as its second
  /// argument. The first call updates size, and the second fills the buffer rebuilt through zE.g.
  /// </summary>
  public byte[] GetBytes()
  {
    int size = 0;
    byte[] buffer = default(byte[]);
    response.SaveBasic(ref buffer, 0, ref size);
    buffer = zE.g(buffer, size);
    response.SaveBasic(ref buffer, 0, ref size);
    return zE.g(buffer, size);
  }

  public int GetResponseCount()
  {
    return response.ResponseCount;
  }

  public string GetResponder()
  {
    return QOG.O(response.ResponderID.Name);
  }

  public string GetResponderRDN()
  {
    return response.ResponderID.Name.SaveToDNString();
  }

  public string GetProducedAt()
  {
    return zE.M(response.ProducedAt);
  }

  public string GetLocation()
  {
    return location;
  }

  public void SetLocation(string value)
  {
    location = value;
  }

  public OCSPResponseWrapper()
  : base()
  {
    response = new SBOCSPClient.TElOCSPResponse();
  }

  [zf("", true)]
  public OCSPResponseWrapper(byte[] buffer, int startIndex, int count)
  : base()
  {
    response = new SBOCSPClient.TElOCSPResponse();
    QOr.Q(response, buffer, startIndex, count);
  }

  [zf("", true)]
  public OCSPResponseWrapper(string fileName)
  : base()
  {
    response = new SBOCSPClient.TElOCSPResponse();
    QOr.x(response, fileName);
    // Only the file constructor records a location. The buffer constructor leaves it null until
    // SetLocation or ko sets it.
    location = fileName;
  }

  [zf("", true)]
  public OCSPResponseWrapper(System.IO.Stream stream)
  : base()
  {
    OCSPResponseWrapper self = this;
    response = new SBOCSPClient.TElOCSPResponse();
    QOr.b(response, stream);
    // get_Location returns this same field, so the assignment leaves location as it was, null for
    // a new object.
    location = self.get_Location();
  }

  /// <summary>
  /// The response goes through zE.J by reference, and the field takes back the result before
  /// base.Lu runs.
  /// </summary>
  public override void Lu() // Destroy
  {
    object instance = response;
    zE.J(ref instance);
    response = (SBOCSPClient.TElOCSPResponse)instance;
    base.Lu();
  }

  /// <summary>
  /// Returns the owned response object itself, so edits through it affect GetBytes and every Get
  /// method here.
  /// </summary>
  [zw(false)]
  public SBOCSPClient.TElOCSPResponse Response
   {
    get
    {
      return response;
    }
  }

  [System.Runtime.CompilerServices.SpecialName]
  public string get_Location()
  {
    OCSPResponseWrapper self = this;
    return self.GetLocation();
  }
}
#endregion
}
