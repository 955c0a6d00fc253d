/*
 * Translates between the numeric codes and option strings a signing layer works with and the
 * objects of the XML-signature library it wraps. It also prepares references and element IDs in an
 * XML DOM. Mapping methods turn a key type plus a hash code into a signature-method code and back,
 * and convert canonicalization, XAdES version and form codes. Parse and format pairs turn
 * comma-separated keywords into bit flags and back. CopyReferencesAndSetup clones each reference
 * into the library list and binds its target through GetElementId, SetElementId and ID lookups.
 * Getters and setters expose indexed XAdES and object lists as name[index] string properties, and
 * GetElementXPointer builds paths whose prefixes EnsureNamespacePrefix records in the bindings
 * held by XPointerContext.
 */
namespace Core
{
  using System;
  using SBXMLDefs;
  using SBXMLCore;

  public partial class XmlSignatureHelper
  {
    /// <summary>
    /// Carries the state passed by ref through the XPointer helpers: the namespace bindings in
    /// which prefixes are looked up and added, and the element whose qualified name is being built.
    /// </summary>
    internal struct XPointerContext
    {
      /// <summary>
      /// Prefix-to-namespace pairs. EnsureNamespacePrefix appends to it when an element's namespace
      /// has no usable prefix yet, so it can grow while a path is built.
      /// </summary>
      public NamespaceCollection NamespaceBindings;

      /// <summary>
      /// The element that BuildQualifiedElementName names. GetElementXPointer sets it to the
      /// element of the current path step.
      /// </summary>
      public TElXMLDOMElement Element;
    }

    /// <summary>
    /// Picks the signing certificate from Certs and derives the signature-method code from its key
    /// and HashAlgorithm. With UseFirstCert the first entry is taken whatever its key. Otherwise
    /// the first entry with PrivateKeyExists is taken. If Certs is empty, or no entry has a private
    /// key, cert keeps its default value and is passed on unchanged, so
    /// GetSignatureMethodBasedOnCertificate must reject it through its IsNotNull test.
    /// </summary>
    public static short ConvertSignatureMethod(SBCustomCertStorage.TElCustomCertStorage Certs, int HashAlgorithm, bool UsePSS, bool UseFirstCert)
    {
      SBX509.TElX509Certificate cert = default;
      int index, last;
      if (UseFirstCert)
      {
        if (Certs.Count > 0)
          cert = Certs[0];
      }
      else
      {
        // Loop idiom used throughout: last starts at Count - 1 and the guard skips an empty
        // collection. last is then raised to Count, so the do-while visits every index from 0 to
        // Count - 1. For Count 3 the body sees 0, 1 and 2.
        last = Certs.Count - 1;
        index = 0;
        if (index <= last)
        {
          last++;
          do
          {
            if (Certs[index].PrivateKeyExists)
            {
              cert = Certs[index];
              // Stops at the first certificate with a private key; later entries are never
              // examined.
              break;
            }
            index++;
          }
          while (index != last);
        }
      }

      short method = GetSignatureMethodBasedOnCertificate(cert, HashAlgorithm, UsePSS);
      return method;
    }

    /// <summary>
    /// Maps a key type and a hash code to a signature-method code. RSA keys map eight hash codes
    /// one to one, with a separate range of codes when UsePSS is set. DSA accepts two hash codes
    /// and EC keys seven, and the two GOST key types ignore HashAlgorithm. Any other key type, or a
    /// hash code outside a branch's list, raises a coded error: 39845893 for the key type, 39845892
    /// for the hash.
    /// </summary>
    public static short GetSignatureMethodBasedOnCertificate(SBX509.TElX509Certificate Cert, int HashAlgorithm, bool UsePSS)
    {
      short method = default;
      method = 0;
      // A missing certificate is reported with the same code and message as an unknown kind of key
      // material.
      if (!StreamUtils.IsNotNull(Cert))
      {
        ValueUtilities.ThrowWithCode(39845893, "Unsupported key type");
      }

      int hash;
      if (Cert.KeyMaterial is SBPublicKeyCrypto.TElRSAKeyMaterial)
      {
        // PSS codes 20 to 27 pair one to one with the plain RSA codes below. For example hash
        // 28932 gives 23 here and 3 without PSS, and GetHashAlgorithmFromSignatureMethod maps both
        // back to 28932.
        if (UsePSS)
        {
          hash = HashAlgorithm;
          switch (hash)
          {
            case 28930:
              method = 20;
              break;
            case 28929:
              method = 21;
              break;
            case 28932:
              method = 23;
              break;
            case 28933:
              method = 24;
              break;
            case 28934:
              method = 25;
              break;
            case 28935:
              method = 22;
              break;
            case 28937:
              method = 26;
              break;
            case 28941:
              method = 27;
              break;
            default:
              ValueUtilities.ThrowWithCode(39845892, "Unsupported hash algorithm");
              break;
          }
        }
        else
        {
          hash = HashAlgorithm;
          switch (hash)
          {
            case 28930:
              method = 1;
              break;
            case 28929:
              method = 2;
              break;
            case 28932:
              method = 3;
              break;
            case 28933:
              method = 4;
              break;
            case 28934:
              method = 5;
              break;
            case 28935:
              method = 10;
              break;
            case 28937:
              method = 6;
              break;
            case 28941:
              method = 11;
              break;
            default:
              ValueUtilities.ThrowWithCode(39845892, "Unsupported hash algorithm");
              break;
          }
        }
      }
      else
      {
        // DSA supports only two hash codes. 28929 yields method 0, which is also the starting
        // value, so GetHashAlgorithmFromSignatureMethod must later inspect the key's QBits to
        // recover the hash.
        if (Cert.KeyMaterial is SBPublicKeyCrypto.TElDSAKeyMaterial)
        {
          if (HashAlgorithm == 28932)
            method = 12;
          else
          {
            if (HashAlgorithm == 28929)
              method = 0;
            else
              ValueUtilities.ThrowWithCode(39845892, "Unsupported hash algorithm");
          }
        }
        else
        {
          // For EC keys, 28929 is handled in the default branch and yields 7, and any code not
          // listed raises the hash error. UsePSS plays no part here.
          if (Cert.KeyMaterial is SBPublicKeyCrypto.TElECKeyMaterial)
          {
            hash = HashAlgorithm;
            switch (hash)
            {
              case 28932:
                method = 14;
                break;
              case 28933:
                method = 15;
                break;
              case 28934:
                method = 16;
                break;
              case 28935:
                method = 13;
                break;
              case 28937:
                method = 17;
                break;
              case 28941:
                method = 18;
                break;
              default:
                if (hash == 28929)
                  method = 7;
                else
                  ValueUtilities.ThrowWithCode(39845892, "Unsupported hash algorithm");
                break;
            }
          }
          else
          {
            // For GOST keys the method depends only on the key class, giving 8 or 9, and
            // HashAlgorithm is not checked at all.
            if (Cert.KeyMaterial is SBPublicKeyCrypto.TElGOST94KeyMaterial)
              method = 8;
            else
            {
              if (Cert.KeyMaterial is SBPublicKeyCrypto.TElGOST2001KeyMaterial)
                method = 9;
              else
                ValueUtilities.ThrowWithCode(39845893, "Unsupported key type");
            }
          }
        }
      }

      return method;
    }

    /// <summary>
    /// Inverse of GetSignatureMethodBasedOnCertificate: returns the hash code that a
    /// signature-method code implies, or 32767 when it cannot tell. Each hash code collects its
    /// RSA, PSS and EC method codes, so 3, 12, 14, 19 and 23 all give 28932. SignerCertificate is
    /// consulted only for method 0.
    /// </summary>
    public static int GetHashAlgorithmFromSignatureMethod(short SignatureMethod, SBX509.TElX509Certificate SignerCertificate)
    {
      int hash;
      short method = default;
      method = SignatureMethod;
      switch (method)
      {
        // Method 0 is shared with the DSA case for 28929 and carries no hash by itself, so the
        // result comes from the DSA key's QBits: 160 gives 28929, 256 gives 28932, 384 gives 28933
        // and 512 gives 28934. With no certificate, a non-DSA key or another QBits size, the
        // result is 32767.
        case 0:
          if (StreamUtils.IsNotNull(SignerCertificate) && SignerCertificate.KeyMaterial is SBPublicKeyCrypto.TElDSAKeyMaterial)
          {
            switch ((SignerCertificate.KeyMaterial as SBPublicKeyCrypto.TElDSAKeyMaterial).QBits)
            {
              case 160:
                hash = 28929;
                break;
              case 256:
                hash = 28932;
                break;
              case 384:
                hash = 28933;
                break;
              case 512:
                hash = 28934;
                break;
              default:
                hash = 32767;
                break;
            }
          }
          else
            hash = 32767;
          break;
        case 1:
        case 20:
          hash = 28930;
          break;
        case 2:
        case 7:
        case 21:
          hash = 28929;
          break;
        case 10:
        case 13:
        case 22:
          hash = 28935;
          break;
        case 3:
        case 12:
        case 14:
        case 19:
        case 23:
          hash = 28932;
          break;
        case 4:
        case 15:
        case 24:
          hash = 28933;
          break;
        case 5:
        case 16:
        case 25:
          hash = 28934;
          break;
        case 6:
        case 17:
        case 26:
          hash = 28937;
          break;
        case 11:
        case 18:
        case 27:
          hash = 28941;
          break;
        // Both GOST method codes map to the same hash code, 28940.
        case 8:
          hash = 28940;
          break;
        case 9:
          hash = 28940;
          break;
        // Unknown method codes fall back to 32767, the same marker used for undecidable DSA keys,
        // so callers have to test for it.
        default:
          hash = 32767;
          break;
      }

      return hash;
    }

    /// <summary>
    /// Maps canonicalization codes 0 to 7 to the same index. Any other value becomes index 0 rather
    /// than an error, unlike ParseCanonicalizationMethod.
    /// </summary>
    public static int GetCanonicalizationIndex(short method)
    {
      int index;
      short value = default;
      value = method;
      switch (value)
      {
        case 0:
          index = 0;
          break;
        case 1:
          index = 1;
          break;
        case 2:
          index = 2;
          break;
        case 3:
          index = 3;
          break;
        case 4:
          index = 4;
          break;
        case 5:
          index = 5;
          break;
        case 6:
          index = 6;
          break;
        case 7:
          index = 7;
          break;
        default:
          index = 0;
          break;
      }

      return index;
    }

    /// <summary>
    /// Reverse of GetCanonicalizationIndex for indexes 0 to 7, returning the same number as a
    /// short. An index outside that range raises code 1048580 instead of falling back to 0.
    /// </summary>
    public static short ParseCanonicalizationMethod(int index)
    {
      short method = default;
      method = 0;
      int value = default;
      value = index;
      switch (value)
      {
        case 0:
          method = 0;
          break;
        case 1:
          method = 1;
          break;
        case 2:
          method = 2;
          break;
        case 3:
          method = 3;
          break;
        case 4:
          method = 4;
          break;
        case 5:
          method = 5;
          break;
        case 6:
          method = 6;
          break;
        case 7:
          method = 7;
          break;
        default:
          ValueUtilities.ThrowWithCode(1048580, "Unsupported canonicalization method");
          break;
      }

      return method;
    }

    /// <summary>
    /// Passes 1, 2 and 4 through and maps every other value, including 0 and 3, to 4. For example,
    /// 3 gives 4.
    /// </summary>
    public static int NormalizeEnumToInt(short value)
    {
      int result;
      short source = default;
      source = value;
      switch (source)
      {
        case 1:
          result = 1;
          break;
        case 2:
          result = 2;
          break;
        case 4:
          result = 4;
          break;
        default:
          result = 4;
          break;
      }

      return result;
    }

    /// <summary>
    /// Same mapping as NormalizeEnumToInt in the other direction: 1, 2 and 4 stay unchanged and
    /// anything else becomes 4. Both directions therefore agree on every input.
    /// </summary>
    public static short NormalizeIntToEnum(int value)
    {
      short result;
      int source = default;
      source = value;
      switch (source)
      {
        case 1:
          result = 1;
          break;
        case 2:
          result = 2;
          break;
        case 4:
          result = 4;
          break;
        default:
          result = 4;
          break;
      }

      return result;
    }

    /// <summary>
    /// Keeps 1 to 4 as they are and turns anything else, such as 0, 5 or a negative value, into 0.
    /// </summary>
    public static int ToIntOrZero(short value)
    {
      int result;
      short source = default;
      source = value;
      switch (source)
      {
        case 1:
          result = 1;
          break;
        case 2:
          result = 2;
          break;
        case 3:
          result = 3;
          break;
        case 4:
          result = 4;
          break;
        default:
          result = 0;
          break;
      }

      return result;
    }

    /// <summary>
    /// Accepts versions 1 to 4 unchanged. version starts at 3, but any other input raises code
    /// 1048580 instead of returning that value.
    /// </summary>
    public static short ParseXAdESVersion(int value)
    {
      short version = default;
      version = 3;
      int source = default;
      source = value;
      switch (source)
      {
        case 1:
          version = 1;
          break;
        case 2:
          version = 2;
          break;
        case 3:
          version = 3;
          break;
        case 4:
          version = 4;
          break;
        default:
          ValueUtilities.ThrowWithCode(1048580, "Unsupported XAdES version");
          break;
      }

      return version;
    }

    /// <summary>
    /// Translates a XAdES form code from 1 to 16 into the id that ParseXAdESForm reads back. Forms
    /// 1 and 2 share id 6, and unknown forms give 0. For example, form 8 gives 16, which
    /// ParseXAdESForm maps back to 8.
    /// </summary>
    public static int GetXAdESFormId(short form)
    {
      int id;
      short source = default;
      source = form;
      switch (source)
      {
        case 1:
          id = 6;
          break;
        case 2:
          id = 6;
          break;
        case 3:
          id = 7;
          break;
        case 4:
          id = 8;
          break;
        case 5:
          id = 9;
          break;
        case 6:
          id = 10;
          break;
        case 7:
          id = 13;
          break;
        case 8:
          id = 16;
          break;
        case 9:
          id = 17;
          break;
        case 10:
          id = 18;
          break;
        case 11:
          id = 19;
          break;
        case 12:
          id = 20;
          break;
        case 13:
          id = 21;
          break;
        case 14:
          id = 24;
          break;
        case 15:
          id = 25;
          break;
        case 16:
          id = 28;
          break;
        default:
          id = 0;
          break;
      }

      return id;
    }

    /// <summary>
    /// Reverse of GetXAdESFormId, also accepting extra ids as aliases. Ids 2 to 5 and 29 to 32 map
    /// onto forms that have their own id as well, so 29 and 18 both give form 10. Ids not listed
    /// raise code 1048580.
    /// </summary>
    public static short ParseXAdESForm(int id, int mode)
    {
      short form = default;
      form = 2;
      int source = default;
      source = id;
      switch (source)
      {
        case 2:
          form = 3;
          break;
        case 3:
          form = 4;
          break;
        case 4:
          form = 7;
          break;
        case 5:
          form = 8;
          break;
        // Id 6 is produced by both form 1 and form 2, so mode decides how it is read back. Mode 1
        // gives form 1 for ids 6 and 7. Otherwise 6 gives 2 and 7 gives 3, so form 1 round-trips
        // only when mode is 1.
        case 6:
          if (mode == 1)
            form = 1;
          else
            form = 2;
          break;
        case 7:
          if (mode == 1)
            form = 1;
          else
            form = 3;
          break;
        case 8:
          form = 4;
          break;
        case 9:
          form = 5;
          break;
        case 10:
          form = 6;
          break;
        case 13:
          form = 7;
          break;
        case 16:
          form = 8;
          break;
        case 17:
          form = 9;
          break;
        case 18:
          form = 10;
          break;
        case 19:
          form = 11;
          break;
        case 20:
          form = 12;
          break;
        case 21:
          form = 13;
          break;
        case 24:
          form = 14;
          break;
        case 25:
          form = 15;
          break;
        case 28:
          form = 16;
          break;
        case 29:
          form = 10;
          break;
        case 30:
          form = 11;
          break;
        case 31:
          form = 15;
          break;
        case 32:
          form = 16;
          break;
        default:
          ValueUtilities.ThrowWithCode(1048580, "Unsupported XAdES form");
          break;
      }

      return form;
    }

    /// <summary>
    /// Maps 1 to 5 onto 10 to 14, and 6 onto 7. Every other input, including 0, gives 0.
    /// </summary>
    public static int MapIssuerIdType(int value)
    {
      int result;
      int source = default;
      source = value;
      switch (source)
      {
        case 1:
          result = 10;
          break;
        case 2:
          result = 11;
          break;
        case 3:
          result = 12;
          break;
        case 4:
          result = 13;
          break;
        case 5:
          result = 14;
          break;
        case 6:
          result = 7;
          break;
        default:
          result = 0;
          break;
      }

      return result;
    }

    /// <summary>
    /// Parses a comma-separated list of key-info keywords into bit flags: certificate 8,
    /// issuerserial 1, subjectname 4, ski 2, crl 16. The input is trimmed and lowercased first and
    /// each item is trimmed, so " SKI , Certificate " gives 10. A repeated keyword just sets the
    /// same bit again.
    /// </summary>
    public static short ParseKeyInfoTypes(string value, short defaultValue)
    {
      string rest = ValueUtilities.ToLowerSafe(ValueUtilities.TrimOrEmpty(value));
      string item;
      int pos;
      short flags = default;
      // The single word none gives 0. An empty or null value skips this test but also skips the
      // loop below, so it gives 0 as well.
      if ((!ValueUtilities.IsNullOrEmptyString(rest)) && SBStrUtils.__Global.StringEquals(rest, "none", true))
      {
        flags = 0;
        return flags;
      }

      flags = 0;
      try
      {
        // Each pass cuts the text before the next comma into item and keeps the trimmed rest.
        // Without a comma the whole remainder is the last item. An empty item, as in "ski,,crl",
        // matches no keyword and throws.
        while (!ValueUtilities.IsNullOrEmptyString(rest))
        {
          pos = ValueUtilities.IndexOfOrdinal(rest, new string(',', 1));
          if (pos >= ValueUtilities.Zero())
          {
            item = ValueUtilities.TrimOrEmpty(ValueUtilities.SubstringSafe(rest, ValueUtilities.Zero(), pos - ValueUtilities.Zero()));
            rest = ValueUtilities.TrimOrEmpty(ValueUtilities.SubstringFrom(rest, pos + 1));
          }
          else
          {
            item = rest;
            rest = "";
          }

          if (SBStrUtils.__Global.StringEquals(item, "certificate", true))
            flags |= 8;
          else
          {
            if (SBStrUtils.__Global.StringEquals(item, "issuerserial", true))
              flags |= 1;
            else
            {
              if (SBStrUtils.__Global.StringEquals(item, "subjectname", true))
                flags |= 4;
              else
              {
                if (SBStrUtils.__Global.StringEquals(item, "ski", true))
                  flags |= 2;
                else
                {
                  // This comparison uses ==, but rest was lowercased above, so crl written in any
                  // case still matches.
                  if (item == "crl")
                    flags |= 16;
                  else
                    throw new SecureBlackboxErrorBase(1048580, "Invalid value");
                }
              }
            }
          }
        }
      }
      catch (Exception)
      {
        // An unrecognized item discards any bits already collected and returns defaultValue as a
        // whole, not a partial result.
        flags = defaultValue;
      }

      return flags;
    }

    /// <summary>
    /// Writes flags back as the keyword list that ParseKeyInfoTypes reads, in a fixed order:
    /// certificate, issuerserial, subjectname, ski, crl. Bits outside these five are ignored, and 0
    /// gives an empty string rather than none. For example, 9 gives "certificate,issuerserial".
    /// </summary>
    public static string FormatKeyInfoTypes(short flags)
    {
      string result = "";
      if ((8 & flags) > 0)
        result = "certificate";
      if ((1 & flags) > 0)
      {
        // A comma is added only once something has been written, so the list never starts with a
        // comma.
        if (!ValueUtilities.IsNullOrEmptyString(result))
          result += ",";
        result += "issuerserial";
      }

      if ((4 & flags) > 0)
      {
        if (!ValueUtilities.IsNullOrEmptyString(result))
          result += ",";
        result += "subjectname";
      }

      if ((2 & flags) > 0)
      {
        if (!ValueUtilities.IsNullOrEmptyString(result))
          result += ",";
        result += "ski";
      }

      if ((16 & flags) > 0)
      {
        if (!ValueUtilities.IsNullOrEmptyString(result))
          result += ",";
        result += "crl";
      }

      return result;
    }

    /// <summary>
    /// Adds a Clone() of each wrapper's NativeReference to Destination rather than the native
    /// object itself. ClearDestination is applied before the null check, so a null Source with
    /// clearing requested still leaves Destination empty.
    /// </summary>
    public static void CopyReferences(ReferenceCollection Source, SBXMLSec.TElXMLReferenceList Destination, bool ClearDestination)
    {
      if (ClearDestination)
        Destination.Clear();
      if (!StreamUtils.IsNotNull(Source))
        return;
      int index;
      int last = Source.Count - 1;
      index = 0;
      if (index <= last)
      {
        last++;
        do
        {
          Destination.Add(Source.GetReference(index).NativeReference.Clone());
          index++;
        }
        while (index != last);
      }
    }

    /// <summary>
    /// Reverse copy: wraps each library reference in a new SignedXmlReference through
    /// AssignReference and appends it. If AssignReference throws, the new wrapper is disposed
    /// before the exception is rethrown. Wrappers already appended for earlier indexes stay in
    /// Destination.
    /// </summary>
    public static void CopyReferences(SBXMLSec.TElXMLReferenceList Source, ReferenceCollection Destination, bool ClearDestination)
    {
      if (ClearDestination)
        Destination.Clear();
      if (!StreamUtils.IsNotNull(Source))
        return;
      SignedXmlReference reference;
      int index;
      int last = Source.Count - 1;
      index = 0;
      if (index <= last)
      {
        last++;
        do
        {
          reference = new SignedXmlReference();
          try
          {
            reference.AssignReference(Source[index]);
          }
          catch (Exception)
          {
            // DisposeAndNull takes an object by ref, so the local goes through an object variable
            // and is cast back afterwards. The same pattern appears everywhere this file disposes
            // something.
            object disposed = reference;
            ValueUtilities.DisposeAndNull(ref disposed);
            reference = (SignedXmlReference)disposed;
            throw;
          }

          Destination.AppendReference(reference);
          index++;
        }
        while (index != last);
      }
    }

    /// <summary>
    /// Prepares references in four steps. For each wrapper in Source it resolves XPath namespaces
    /// and adds a clone of the native reference to Destination. It then binds the clone's target
    /// from XMLDocument. References without a URI but with a CustomPrefix get their element located
    /// and, if needed, an ID generated and written into the document. Other references whose URI is
    /// not yet bound to data get the document element, a copy of Data, or the element their ID
    /// names. Unlike CopyReferences, Destination is never cleared first.
    /// </summary>
    public static void CopyReferencesAndSetup(ReferenceCollection Source, SBXMLSec.TElXMLReferenceList Destination, SBXMLCore.TElXMLDOMDocument XMLDocument, byte[] Data, NamespaceCollection XPathNamespaces, string IDName, string IDNamespaceURI, string URIPrefix)
    {
      if (!StreamUtils.IsNotNull(Source))
        return;
      SignedXmlReference reference;
      SBXMLSec.TElXMLReference target;
      SBXMLCore.TElXMLDOMElement element;
      string localUri, id;
      int index, added;
      int last = Source.Count - 1;
      index = 0;
      if (index <= last)
      {
        last++;
        do
        {
          reference = Source.GetReference(index);
          reference.ResolveNamespaces(XPathNamespaces);
          // Add returns the position of the new entry. The target is read back from Destination so
          // that the edits below apply to the clone in the list, not to the Source object.
          added = Destination.Add(reference.NativeReference.Clone());
          target = Destination[added];
          // Branch for references that name their element through CustomPrefix instead of through
          // a URI.
          if (ValueUtilities.IsNullOrEmptyString(target.URI) && !ValueUtilities.IsNullOrEmptyString(reference.CustomPrefix))
          {
            // FindXMLElement is called with CustomPrefix and XPathNamespaces. A null result raises
            // code 39845896, with CustomPrefix in the message.
            element = FindXMLElement(XMLDocument, reference.CustomPrefix, XPathNamespaces);
            if (!StreamUtils.IsNotNull(element))
            {
              ValueUtilities.ThrowWithCode(39845896, "XML element not found: " + reference.CustomPrefix);
            }

            // An element whose parent is the document is the root, so it is referenced by an empty
            // local URI, and no ID is read or written.
            if (element.ParentNode is SBXMLCore.TElXMLDOMDocument)
            {
              localUri = "";
            }
            else
            {
              localUri = GetElementId(element, IDName, IDNamespaceURI);
              // The element has no ID yet. With a URIPrefix an ID is required, so code 39845897 is
              // raised. Otherwise the ID is taken from ValueMode, or generated as "id-" plus a
              // random number when IsEnabled. It is then written to the element through
              // SetElementId under IDName and IDNamespaceURI.
              if ((localUri != null ? localUri.Length : 0) <= 0)
              {
                if ((URIPrefix != null ? URIPrefix.Length : 0) > 0)
                {
                  ValueUtilities.ThrowWithCode(39845897, "XML element has no ID: " + reference.CustomPrefix);
                }

                if (!ValueUtilities.IsNullOrEmptyString(reference.ValueMode))
                  localUri = reference.ValueMode;
                else
                {
                  if (reference.IsEnabled)
                    localUri = "id-" + ValueUtilities.LongToString(SBRandom.__Global.SBRndGenerate(2147483647u));
                  else
                  {
                    ValueUtilities.ThrowWithCode(39845897, "XML element has no ID: " + reference.CustomPrefix);
                  }
                }

                SetElementId(element, localUri, IDName, IDNamespaceURI);
              }

              // Makes a same-document reference: an ID "sig1" becomes "#sig1". The final URI is
              // URIPrefix followed by this value.
              localUri = "#" + localUri;
            }

            target.URI = URIPrefix + localUri;
            // URINode is set together with the URI, so the element does not have to be found again
            // by its ID.
            target.URINode = element;
          }
          else
          {
            // Only references that have a URI but no data source yet (no node, node set, stream or
            // bytes) are resolved. References that already carry data are left as they are.
            if (!StreamUtils.IsNotNull(target.URINode) && !StreamUtils.IsNotNull(target.URINodes) && !StreamUtils.IsNotNull(target.URIStream) && (target.URIData == null || target.URIData.Length == 0) && target.HasURI)
            {
              // Strips URIPrefix when the URI starts with it, so "pfx#a" with prefix "pfx" leaves
              // "#a". Other URIs are used unchanged.
              if (!ValueUtilities.IsNullOrEmptyString(URIPrefix) && !ValueUtilities.IsNullOrEmptyString(target.URI) && SBStrUtils.__Global.StringStartsWith(target.URI, URIPrefix))
                localUri = ValueUtilities.SubstringSafe(target.URI, ValueUtilities.Zero() + (URIPrefix != null ? URIPrefix.Length : 0), (target.URI != null ? target.URI.Length : 0) - (URIPrefix != null ? URIPrefix.Length : 0));
              else
                localUri = target.URI;
              // An empty local URI means the whole document: the document element if one exists,
              // otherwise a copy of the raw Data bytes.
              if ((localUri != null ? localUri.Length : 0) == 0)
              {
                if (StreamUtils.IsNotNull(XMLDocument.DocumentElement))
                  target.URINode = XMLDocument.DocumentElement;
                else
                  target.URIData = SBBufferUtils.__Global.CloneArray(Data);
              }
              else
              {
                // For a local ID reference the element is searched in three ways, stopping at the
                // first hit. The first search uses IDName and IDNamespaceURI, the second the
                // default ID lookup, and the third "*" as the attribute name. If all three fail,
                // URINode stays unset and no error is raised here.
                if (SBXMLUtils.__Global.ExtractIdFromLocalURI(localUri, out id))
                {
                  target.URINode = SBXMLUtils.__Global.FindElementById(XMLDocument.DocumentElement, id, IDName, IDNamespaceURI);
                  if (!StreamUtils.IsNotNull(target.URINode))
                  {
                    target.URINode = SBXMLUtils.__Global.FindElementById(XMLDocument.DocumentElement, id);
                    if (!StreamUtils.IsNotNull(target.URINode))
                      target.URINode = SBXMLUtils.__Global.FindElementById(XMLDocument.DocumentElement, id, new string('*', 1));
                  }
                }
              }
            }
          }

          // Precomputed references need an ID. A missing UserTag is generated as "Reference-" plus
          // a random number and stored on the Source wrapper, so a later call reuses it instead of
          // creating a new one.
          if (reference.IsPrecomputed && ValueUtilities.IsNullOrEmptyString(target.ID))
          {
            if (ValueUtilities.IsNullOrEmptyString(reference.UserTag))
            {
              reference.UserTag = "Reference-" + ValueUtilities.LongToString(SBRandom.__Global.SBRndGenerate(2147483647u));
            }

            target.ID = reference.UserTag;
          }

          index++;
        }
        while (index != last);
      }
    }

    /// <summary>
    /// Picks one digest code from two. Codes 1 and then 0 act as "no preference": if either side is
    /// 1 the other side is returned, and after that the same holds for 0. Otherwise the first code
    /// present in the order 4, 2, 5, 3 wins, and if none of these appears the result is 4. For
    /// example (1, 0) gives 0, (0, 1) gives 0, (3, 5) gives 5, (2, 4) gives 4 and (6, 7) gives 4.
    /// </summary>
    public static int ChooseCommonDigest(int first, int second)
    {
      int result;
      if (first == 1)
      {
        result = second;
        return result;
      }

      if (second == 1)
      {
        result = first;
        return result;
      }

      if (first == 0)
      {
        result = second;
        return result;
      }

      if (second == 0)
      {
        result = first;
        return result;
      }

      if ((first == 4) || (second == 4))
      {
        result = 4;
        return result;
      }

      if ((first == 2) || (second == 2))
      {
        result = 2;
        return result;
      }

      if ((first == 5) || (second == 5))
      {
        result = 5;
        return result;
      }

      if ((first == 3) || (second == 3))
      {
        result = 3;
        return result;
      }

      result = 4;
      return result;
    }

    /// <summary>
    /// Reads an element's ID; the first matching test decides how. With no attribute name and
    /// namespace, or for an element in the XML-DSig namespace, the generic GetElementId is used.
    /// For the SOAP security or WS-Security utility namespace, given either as the attribute
    /// namespace with name Id or as the element's own namespace, the matching specialised getter is
    /// used. Otherwise the attributes are scanned, and the generic getter is the fallback. A null
    /// element raises an XML error with code 725003.
    /// </summary>
    public static string GetElementId(TElXMLDOMElement Element, string IdAttrName, string IdAttrNamespaceURI)
    {
      if (!StreamUtils.IsNotNull(Element))
      {
        throw new EElXMLError(725003, "No XML element available.");
      }

      SBXMLCore.TElXMLDOMNode attribute;
      string localName;
      int index;
      string result;
      if ((ValueUtilities.IsNullOrEmptyString(IdAttrName) && ValueUtilities.IsNullOrEmptyString(IdAttrNamespaceURI)) || (Element.NamespaceURI == "http://www.w3.org/2000/09/xmldsig#"))
      {
        result = SBXMLUtils.__Global.GetElementId(Element);
        return result;
      }

      if (((ValueUtilities.IsNullOrEmptyString(IdAttrName) || SBStrUtils.__Global.StringEquals(IdAttrName, "Id", true)) && (IdAttrNamespaceURI == "http://schemas.xmlsoap.org/soap/security/2000-12")) || (Element.NamespaceURI == "http://schemas.xmlsoap.org/soap/security/2000-12"))
      {
        result = SBXMLSOAPCore.__Global.SOAPSecGetElementId(Element);
        return result;
      }

      if (((ValueUtilities.IsNullOrEmptyString(IdAttrName) || SBStrUtils.__Global.StringEquals(IdAttrName, "Id", true)) && (IdAttrNamespaceURI == "http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-wssecurity-utility-1.0.xsd")) || (Element.NamespaceURI == "http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-wssecurity-utility-1.0.xsd"))
      {
        result = SBXMLWSSCore.__Global.WSUGetElementId(Element);
        return result;
      }

      result = "";
      // Attributes are compared with the local part that XMLGetLocalName returns for IdAttrName,
      // not with IdAttrName itself.
      localName = SBXMLCore.__Global.XMLGetLocalName(IdAttrName);
      int last = Element.Attributes.Count - 1;
      index = 0;
      if (index <= last)
      {
        last++;
        do
        {
          attribute = Element.Attributes.get_ItemDefault(index);
          // An attribute (type 2) matches only when its namespace equals IdAttrNamespaceURI
          // exactly. In addition, either its local name must equal localName, or localName must be
          // empty or Id in any case and the attribute must be named Id, ID or id. So with
          // IdAttrName "id", an attribute named ID in the right namespace is accepted.
          if ((attribute.NodeType == 2) && (((!SBStrUtils.__Global.StringIsEmpty(localName)) && attribute.LocalName == localName) || ((SBStrUtils.__Global.StringIsEmpty(localName) || SBStrUtils.__Global.StringEquals(localName, "Id", true)) && (attribute.LocalName == "Id" || attribute.LocalName == "ID" || attribute.LocalName == "id"))) && attribute.NamespaceURI == IdAttrNamespaceURI)
          {
            result = attribute.NodeValue;
            return result;
          }

          index++;
        }
        while (index != last);
      }

      // Reached when the scan finds nothing, including when the element has no attributes at all.
      result = SBXMLUtils.__Global.GetElementId(Element);
      return result;
    }

    /// <summary>
    /// Writes an ID using the same dispatch as GetElementId, so a value set here is found again by
    /// GetElementId with the same name and namespace. In the scan case an existing matching
    /// attribute is overwritten; otherwise a new attribute is added. A null element raises code
    /// 725003.
    /// </summary>
    public static void SetElementId(TElXMLDOMElement Element, string Value, string IdAttrName, string IdAttrNamespaceURI)
    {
      if (!StreamUtils.IsNotNull(Element))
      {
        throw new EElXMLError(725003, "No XML element available.");
      }

      if ((ValueUtilities.IsNullOrEmptyString(IdAttrName) && ValueUtilities.IsNullOrEmptyString(IdAttrNamespaceURI)) || (Element.NamespaceURI == "http://www.w3.org/2000/09/xmldsig#"))
      {
        SBXMLUtils.__Global.SetElementId(Element, Value);
        return;
      }

      if (((ValueUtilities.IsNullOrEmptyString(IdAttrName) || SBStrUtils.__Global.StringEquals(IdAttrName, "Id", true)) && (IdAttrNamespaceURI == "http://schemas.xmlsoap.org/soap/security/2000-12")) || (Element.NamespaceURI == "http://schemas.xmlsoap.org/soap/security/2000-12"))
      {
        SBXMLSOAPCore.__Global.SOAPSecSetElementId(Element, Value);
        return;
      }

      if (((ValueUtilities.IsNullOrEmptyString(IdAttrName) || SBStrUtils.__Global.StringEquals(IdAttrName, "Id", true)) && (IdAttrNamespaceURI == "http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-wssecurity-utility-1.0.xsd")) || (Element.NamespaceURI == "http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-wssecurity-utility-1.0.xsd"))
      {
        SBXMLWSSCore.__Global.WSUSetElementId(Element, Value);
        return;
      }

      SBXMLCore.TElXMLDOMNode attribute;
      string localName = SBXMLCore.__Global.XMLGetLocalName(IdAttrName);
      int index;
      int last = Element.Attributes.Count - 1;
      index = 0;
      if (index <= last)
      {
        last++;
        do
        {
          attribute = Element.Attributes.get_ItemDefault(index);
          // Uses the same matching rule as GetElementId. The first match receives the new value
          // and no attribute is added.
          if ((attribute.NodeType == 2) && (((!SBStrUtils.__Global.StringIsEmpty(localName)) && attribute.LocalName == localName) || ((SBStrUtils.__Global.StringIsEmpty(localName) || SBStrUtils.__Global.StringEquals(localName, "Id", true)) && (attribute.LocalName == "Id" || attribute.LocalName == "ID" || attribute.LocalName == "id"))) && attribute.NamespaceURI == IdAttrNamespaceURI)
          {
            attribute.NodeValue = Value;
            return;
          }

          index++;
        }
        while (index != last);
      }

      // No match was found, so a new attribute is created. An empty local name yields x:Id in
      // IdAttrNamespaceURI, and no namespace yields IdAttrName without a namespace. An unprefixed
      // name with a namespace gets the prefix x, so "Ref" becomes "x:Ref". A name that already has
      // a prefix is used as given.
      if (SBStrUtils.__Global.StringIsEmpty(localName))
        Element.SetAttributeNS(IdAttrNamespaceURI, "x:Id", Value);
      else
      {
        if (SBStrUtils.__Global.StringIsEmpty(IdAttrNamespaceURI))
          Element.SetAttributeNS("", IdAttrName, Value);
        else
        {
          if (SBStrUtils.__Global.StringIsEmpty(SBXMLCore.__Global.XMLGetPrefix(IdAttrName)))
            Element.SetAttributeNS(IdAttrNamespaceURI, "x:" + localName, Value);
          else
            Element.SetAttributeNS(IdAttrNamespaceURI, IdAttrName, Value);
        }
      }
    }

    /// <summary>
    /// Returns, through one XPath union, every XML-DSig Signature element and every EBICS
    /// AuthSignature element of the H003, H004 and H005 schemas anywhere in the document. The
    /// namespace map is built only for this query and disposed in the finally block after
    /// SelectNodes has returned.
    /// </summary>
    public static SBXMLCore.TElXMLNodeSet FindAllSignatures(SBXMLCore.TElXMLDOMDocument XMLDocument)
    {
      SBXMLCore.TElXMLNamespaceMap map = new SBXMLCore.TElXMLNamespaceMap();
      try
      {
        map.AddNamespace("ds", "http://www.w3.org/2000/09/xmldsig#");
        map.AddNamespace("h3", "http://www.ebics.org/H003");
        map.AddNamespace("h4", "urn:org:ebics:H004");
        map.AddNamespace("h5", "urn:org:ebics:H005");
        return XMLDocument.SelectNodes("//ds:Signature | //h3:AuthSignature | //h4:AuthSignature | //h5:AuthSignature", map);
      }
      finally
      {
        object disposed = map;
        ValueUtilities.DisposeAndNull(ref disposed);
        map = (SBXMLCore.TElXMLNamespaceMap)disposed;
      }
    }

    /// <summary>
    /// Same query as FindAllSignatures, but returns only the element that SelectFirstElement picks.
    /// The map is again disposed once the call has returned.
    /// </summary>
    public static SBXMLCore.TElXMLDOMElement FindFirstSignature(SBXMLCore.TElXMLDOMDocument XMLDocument)
    {
      SBXMLCore.TElXMLNamespaceMap map = new SBXMLCore.TElXMLNamespaceMap();
      try
      {
        map.AddNamespace("ds", "http://www.w3.org/2000/09/xmldsig#");
        map.AddNamespace("h3", "http://www.ebics.org/H003");
        map.AddNamespace("h4", "urn:org:ebics:H004");
        map.AddNamespace("h5", "urn:org:ebics:H005");
        return XMLDocument.SelectFirstElement("//ds:Signature | //h3:AuthSignature | //h4:AuthSignature | //h5:AuthSignature", map);
      }
      finally
      {
        object disposed = map;
        ValueUtilities.DisposeAndNull(ref disposed);
        map = (SBXMLCore.TElXMLNamespaceMap)disposed;
      }
    }

    /// <summary>
    /// Builds a path of qualified element names from the document down to Element, such as
    /// "/a/b[2]". Parent steps come first, through the recursive call. A step gets a [position]
    /// suffix only when its parent has other child elements with the same local name and namespace.
    /// Prefixes come from BuildQualifiedElementName, which may add bindings to XPathNamespaces, so
    /// that collection must hold every prefix the path uses. A null element gives an empty string.
    /// </summary>
    public static string GetElementXPointer(SBXMLCore.TElXMLDOMElement Element, NamespaceCollection XPathNamespaces)
    {
      XPointerContext context;
      SBXMLCore.TElXMLDOMNode sibling;
      int position;
      bool found, hasSiblings;
      XPointerContext empty;
      empty = default(XPointerContext);
      context = empty;
      context.NamespaceBindings = XPathNamespaces;
      context.Element = Element;
      string result = "";
      if (!StreamUtils.IsNotNull(context.Element))
        return result;
      // With a parent, the path starts with the parent's path plus a slash when the parent is an
      // element, or with a single slash when it is the document. Any other kind of parent adds
      // nothing. An element without a parent gives just its qualified name, with no leading slash.
      if (StreamUtils.IsNotNull(context.Element.ParentNode))
      {
        if (context.Element.ParentNode is SBXMLCore.TElXMLDOMElement)
          result = GetElementXPointer(context.Element.ParentNode as SBXMLCore.TElXMLDOMElement, context.NamespaceBindings) + "/";
        else
        {
          if (context.Element.ParentNode is SBXMLCore.TElXMLDOMDocument)
            result = new string('/', 1);
        }

        // Walks every child of the parent once. position counts the same-named element siblings
        // (type 1) before Element, starting at 1. hasSiblings records whether any other same-named
        // sibling exists, before or after. For children b, c, b, b with Element the second b,
        // position ends at 2 and hasSiblings is true.
        position = 1;
        hasSiblings = false;
        found = false;
        for (sibling = context.Element.ParentNode.FirstChild; StreamUtils.IsNotNull(sibling); sibling = sibling.NextSibling)
        {
          if ((sibling.NodeType == 1) && sibling.LocalName == context.Element.LocalName && sibling.NamespaceURI == context.Element.NamespaceURI)
          {
            // The element itself is recognised by reference identity, not by having an equal name.
            if ((object)sibling == (object)context.Element)
              found = true;
            else
            {
              hasSiblings = true;
              if (!found)
                position++;
            }
          }
        }

        result += BuildQualifiedElementName(ref context);
        // An element that is the only child with its name gets no index, so the path is "/a/b"
        // rather than "/a/b[1]".
        if (hasSiblings)
          result = result + "[" + ValueUtilities.IntToString(position) + "]";
      }
      else
        result = BuildQualifiedElementName(ref context);
      return result;
    }

    /// <summary>
    /// Turns an OID qualifier code into its XML name: 2 gives OIDAsURN, 3 gives OIDAsURI and any
    /// other code an empty string.
    /// </summary>
    public static string FormatOidQualifier(short qualifier)
    {
      string result;
      if (qualifier == 2)
        result = "OIDAsURN";
      else
      {
        if (qualifier == 3)
          result = "OIDAsURI";
        else
          result = "";
      }

      return result;
    }

    /// <summary>
    /// Inverse of FormatOidQualifier, matching case-insensitively. Any other text, including an
    /// empty string, gives 1, so the empty string written for code 1 reads back as 1.
    /// </summary>
    public static short ParseOidQualifier(string value)
    {
      short qualifier;
      if (SBStrUtils.__Global.StringEquals(value, "OIDAsURN", true))
        qualifier = 2;
      else
      {
        if (SBStrUtils.__Global.StringEquals(value, "OIDAsURI", true))
          qualifier = 3;
        else
          qualifier = 1;
      }

      return qualifier;
    }

    /// <summary>
    /// Concatenates the outer XML of each item that has a Value, in list order and with no
    /// separator. Items without a Value are skipped, and an empty list gives an empty string. The
    /// result can be fed back to SetXAdESAnyTypeListFromXML.
    /// </summary>
    public static string GetXAdESAnyTypeListAsXML(SBXMLAdES.TElXMLAnyTypeList List)
    {
      SBXMLAdES.TElXMLAnyType item;
      int index;
      string result = "";
      int last = List.Count - 1;
      index = 0;
      if (index <= last)
      {
        last++;
        do
        {
          item = List[index];
          if (StreamUtils.IsNotNull(item.Value))
          {
            result += item.Value.OuterXML;
          }

          index++;
        }
        while (index != last);
      }

      return result;
    }

    /// <summary>
    /// Refills List from an XML string parsed with TmpXMLDocument. Each element whose local name is
    /// ItemName becomes one item holding a deep copy, and other nodes are dropped. If no such
    /// element exists, the whole string becomes one item whose Value is a "temp" element with the
    /// string as its inner XML. TemplItem is consumed: it becomes the last item, clones serve
    /// earlier ones, and it is disposed on failure. Callers must not reuse it.
    /// </summary>
    public static void SetXAdESAnyTypeListFromXML(string XML, SBXMLCore.TElXMLDOMDocument TmpXMLDocument, SBXMLAdES.TElXMLAnyTypeList List, SBXMLAdES.TElXMLAnyType TemplItem, string ItemName)
    {
      SBXMLCore.TElXMLDOMNodeList nodes;
      SBXMLCore.TElXMLDOMNode node;
      SBXMLAdES.TElXMLAnyType item = null;
      int index;
      int matchCount = 0;
      // The list is cleared before parsing, so if a later step throws, the list is left empty or
      // only partly filled.
      List.Clear();
      nodes = SBXMLUtils.__Global.ParseNodeListFromXMLString(XML, TmpXMLDocument);
      int last;
      object disposed;
      if (StreamUtils.IsNotNull(nodes))
      {
        try
        {
          last = nodes.Length - 1;
          index = 0;
          if (index <= last)
          {
            last++;
            do
            {
              node = nodes.get_ItemDefault(index);
              // The first pass only counts matches, so the second pass knows which match is the
              // last and can hand that one TemplItem itself.
              if ((node.NodeType == 1) && node.LocalName == ItemName)
              {
                matchCount++;
              }

              index++;
            }
            while (index != last);
          }

          if (matchCount > 0)
          {
            last = nodes.Length - 1;
            index = 0;
            if (index <= last)
            {
              last++;
              do
              {
                node = nodes.get_ItemDefault(index);
                if ((node.NodeType == 1) && node.LocalName == ItemName)
                {
                  // matchCount counts down. While matches remain, a clone of the template is used.
                  // The final match takes the template itself and sets TemplItem to null, so the
                  // catch below does not dispose an object already stored as item.
                  matchCount--;
                  if (matchCount > 0)
                    item = (SBXMLAdES.TElXMLAnyType)TemplItem.Clone();
                  else
                  {
                    item = TemplItem;
                    TemplItem = null;
                  }

                  try
                  {
                    item.Value = node.CloneNode(true);
                    List.Add(item);
                  }
                  catch (Exception)
                  {
                    // Disposes the item being built and TemplItem. TemplItem is null once the
                    // template has been handed to the last match.
                    disposed = item;
                    ValueUtilities.DisposeAndNull(ref disposed);
                    item = (SBXMLAdES.TElXMLAnyType)disposed;
                    disposed = TemplItem;
                    ValueUtilities.DisposeAndNull(ref disposed);
                    TemplItem = (SBXMLAdES.TElXMLAnyType)disposed;
                    throw;
                  }
                }

                index++;
              }
              while (index != last);
            }

            // All matches are now in the list. The finally block disposes the parsed node list;
            // the stored values were deep copies made with CloneNode(true).
            return;
          }
        }
        finally
        {
          disposed = nodes;
          ValueUtilities.DisposeAndNull(ref disposed);
          nodes = (SBXMLCore.TElXMLDOMNodeList)disposed;
        }
      }

      // Fallback for a null parse result or for XML with no matching element: the raw string is
      // kept as a single item, wrapped in a "temp" element created by TmpXMLDocument.
      try
      {
        item = TemplItem;
        TemplItem = null;
        item.Value = TmpXMLDocument.CreateElement("temp");
        (item.Value as SBXMLCore.TElXMLDOMElement).InnerXML = XML;
        List.Add(item);
      }
      catch (Exception)
      {
        disposed = item;
        ValueUtilities.DisposeAndNull(ref disposed);
        item = (SBXMLAdES.TElXMLAnyType)disposed;
        throw;
      }
    }

    /// <summary>
    /// True for any name starting with DataObjectFormat, in any case. Lets a caller tell whether
    /// the two methods below handle a property name.
    /// </summary>
    public static bool IsDataObjectFormatProperty(string name)
    {
      bool result = SBStrUtils.__Global.StringStartsWith(name, "DataObjectFormat", true);
      return result;
    }

    /// <summary>
    /// Reads one DataObjectFormat property. PropName may carry a bracketed index, which the bracket
    /// helpers split off; without one, index 0 is used. DataObjectFormatCount returns the list
    /// size. Every other name needs an index from 0 to Count - 1 and selects one field of that
    /// entry, with the qualifier formatted by FormatOidQualifier. Unknown names go through
    /// ThrowError. Coded errors pass through unchanged, and any other exception is reported with
    /// code 1048580.
    /// </summary>
    public static string GetDataObjectFormatConfigProp(SBXMLAdES.TElXMLDataObjectFormatList DataObjectFormats, string PropName)
    {
      string result = default;
      try
      {
        SBXMLAdES.TElXMLDataObjectFormat format;
        string name;
        int index;
        if (ValueUtilities.HasBracketIndex(PropName))
        {
          name = ValueUtilities.ExtractBaseName(PropName);
          index = ValueUtilities.ExtractBracketInt(PropName);
        }
        else
        {
          name = PropName;
          index = 0;
        }

        if (SBStrUtils.__Global.StringEquals(name, "DataObjectFormatCount", true))
        {
          result = ValueUtilities.IntToString(DataObjectFormats.Count);
          return result;
        }

        // Checked after the Count case, so reading the count never depends on the index. On an
        // empty list every indexed name fails here.
        if ((index < 0) || (index >= DataObjectFormats.Count))
        {
          ValueUtilities.ThrowWithCode(1048580, "Property index out of bound");
        }

        format = DataObjectFormats[index];
        if (SBStrUtils.__Global.StringEquals(name, "DataObjectFormatObjectReference", true))
          result = format.ObjectReference;
        else
        {
          if (SBStrUtils.__Global.StringEquals(name, "DataObjectFormatMimeType", true))
            result = format.MimeType;
          else
          {
            if (SBStrUtils.__Global.StringEquals(name, "DataObjectFormatEncoding", true))
              result = format.Encoding;
            else
            {
              if (SBStrUtils.__Global.StringEquals(name, "DataObjectFormatDescription", true))
                result = format.Description;
              else
              {
                if (SBStrUtils.__Global.StringEquals(name, "DataObjectFormatObjectIdentifier", true))
                  result = format.ObjectIdentifier.Identifier;
                else
                {
                  if (SBStrUtils.__Global.StringEquals(name, "DataObjectFormatObjectIdentifierDescription", true))
                    result = format.ObjectIdentifier.Description;
                  else
                  {
                    // The documentation references are returned as their Text, with surrounding
                    // whitespace trimmed.
                    if (SBStrUtils.__Global.StringEquals(name, "DataObjectFormatObjectIdentifierDocumentationReferences", true))
                      result = ValueUtilities.TrimOrEmpty(format.ObjectIdentifier.DocumentationReferences.Text);
                    else
                    {
                      if (SBStrUtils.__Global.StringEquals(name, "DataObjectFormatObjectIdentifierQualifier", true))
                        result = FormatOidQualifier(format.ObjectIdentifier.IdentifierQualifier);
                      else
                        ValueUtilities.ThrowError("Unknown config property name: " + PropName);
                    }
                  }
                }
              }
            }
          }
        }
      }
      catch (SecureBlackboxErrorBase)
      {
        // Coded errors raised inside the try, such as the index check, keep their own code and
        // message.
        throw;
      }
      catch (Exception ex)
      {
        // Any other failure, for example a null list, is reported through ThrowWithCode with ex
        // and code 1048580.
        StreamUtils.ThrowWithCode(ex, 1048580, "Invalid value");
      }

      return result;
    }

    /// <summary>
    /// Writes one DataObjectFormat property. An indexed name may use index Count, which appends a
    /// new entry built with argument 3 before the field is set, so entries can be filled one index
    /// at a time.
    /// </summary>
    public static void SetDataObjectFormatConfigProp(SBXMLAdES.TElXMLDataObjectFormatList DataObjectFormats, string PropName, string PropValue)
    {
      try
      {
        SBXMLAdES.TElXMLDataObjectFormat format;
        string name;
        int index;
        if (ValueUtilities.HasBracketIndex(PropName))
        {
          name = ValueUtilities.ExtractBaseName(PropName);
          index = ValueUtilities.ExtractBracketInt(PropName);
        }
        else
        {
          name = PropName;
          index = 0;
        }

        if (SBStrUtils.__Global.StringEquals(name, "DataObjectFormatCount", true))
        {
          // A negative count, or a count above Count + 1, raises the out-of-bound error.
          int count = ValueUtilities.ParseInt(PropValue);
          if ((count < 0) || (count > DataObjectFormats.Count + 1))
          {
            ValueUtilities.ThrowWithCode(1048580, "Property index out of bound");
          }

          // 0 clears the list. A lower number removes entries from the end until Count equals it,
          // so Count 5 set to 2 deletes indexes 4, 3 and 2.
          if (count == 0)
            DataObjectFormats.Clear();
          while (count < DataObjectFormats.Count)
            DataObjectFormats.Delete(DataObjectFormats.Count - 1);
          return;
        }

        // Index Count itself is allowed here, unlike in the getter, so that a new entry can be
        // appended.
        if ((index < 0) || (index > DataObjectFormats.Count))
        {
          ValueUtilities.ThrowWithCode(1048580, "Property index out of bound");
        }

        if (index >= DataObjectFormats.Count)
          DataObjectFormats.Add(new SBXMLAdES.TElXMLDataObjectFormat(3));
        format = DataObjectFormats[index];
        if (SBStrUtils.__Global.StringEquals(name, "DataObjectFormatObjectReference", true))
          format.ObjectReference = PropValue;
        else
        {
          if (SBStrUtils.__Global.StringEquals(name, "DataObjectFormatMimeType", true))
            format.MimeType = PropValue;
          else
          {
            if (SBStrUtils.__Global.StringEquals(name, "DataObjectFormatEncoding", true))
              format.Encoding = PropValue;
            else
            {
              if (SBStrUtils.__Global.StringEquals(name, "DataObjectFormatDescription", true))
                format.Description = PropValue;
              else
              {
                if (SBStrUtils.__Global.StringEquals(name, "DataObjectFormatObjectIdentifier", true))
                  format.ObjectIdentifier.Identifier = PropValue;
                else
                {
                  if (SBStrUtils.__Global.StringEquals(name, "DataObjectFormatObjectIdentifierDescription", true))
                    format.ObjectIdentifier.Description = PropValue;
                  else
                  {
                    if (SBStrUtils.__Global.StringEquals(name, "DataObjectFormatObjectIdentifierDocumentationReferences", true))
                      format.ObjectIdentifier.DocumentationReferences.Text = PropValue;
                    else
                    {
                      // The qualifier goes through ParseOidQualifier, so an unknown string stores
                      // 1 instead of failing.
                      if (SBStrUtils.__Global.StringEquals(name, "DataObjectFormatObjectIdentifierQualifier", true))
                        format.ObjectIdentifier.IdentifierQualifier = ParseOidQualifier(PropValue);
                      else
                        ValueUtilities.ThrowError("Unknown config property name: " + PropName);
                    }
                  }
                }
              }
            }
          }
        }
      }
      catch (SecureBlackboxErrorBase)
      {
        throw;
      }
      catch (Exception ex)
      {
        StreamUtils.ThrowWithCode(ex, 1048580, "Invalid value");
      }
    }

    /// <summary>
    /// True for names starting with CommitmentTypeIndication, in any case.
    /// </summary>
    public static bool IsCommitmentTypeIndicationProperty(string name)
    {
      bool result = SBStrUtils.__Global.StringStartsWith(name, "CommitmentTypeIndication", true);
      return result;
    }

    /// <summary>
    /// Reads one CommitmentTypeIndication property, following the same name[index], count and error
    /// rules as GetDataObjectFormatConfigProp. Booleans come back as "True" or "False" and
    /// reference lists as trimmed text. The qualifier is formatted by FormatOidQualifier, and the
    /// qualifier list is returned as concatenated XML from GetXAdESAnyTypeListAsXML.
    /// </summary>
    public static string GetCommitmentTypeIndicationConfigProp(SBXMLAdES.TElXMLCommitmentTypeIndicationList CommitmentTypeIndications, string PropName)
    {
      string result = default;
      try
      {
        SBXMLAdES.TElXMLCommitmentTypeIndication indication;
        string name;
        int index;
        if (ValueUtilities.HasBracketIndex(PropName))
        {
          name = ValueUtilities.ExtractBaseName(PropName);
          index = ValueUtilities.ExtractBracketInt(PropName);
        }
        else
        {
          name = PropName;
          index = 0;
        }

        if (SBStrUtils.__Global.StringEquals(name, "CommitmentTypeIndicationCount", true))
        {
          result = ValueUtilities.IntToString(CommitmentTypeIndications.Count);
          return result;
        }

        if ((index < 0) || (index >= CommitmentTypeIndications.Count))
        {
          ValueUtilities.ThrowWithCode(1048580, "Property index out of bound");
        }

        indication = CommitmentTypeIndications[index];
        if (SBStrUtils.__Global.StringEquals(name, "CommitmentTypeIndicationAllSignedDataObjects", true))
        {
          if (indication.AllSignedDataObjects)
            result = "True";
          else
            result = "False";
        }
        else
        {
          if (SBStrUtils.__Global.StringEquals(name, "CommitmentTypeIndicationObjectReference", true))
            result = ValueUtilities.TrimOrEmpty(indication.ObjectReference.Text);
          else
          {
            if (SBStrUtils.__Global.StringEquals(name, "CommitmentTypeIndicationIdentifier", true))
              result = indication.CommitmentTypeId.Identifier;
            else
            {
              if (SBStrUtils.__Global.StringEquals(name, "CommitmentTypeIndicationIdentifierDescription", true))
                result = indication.CommitmentTypeId.Description;
              else
              {
                if (SBStrUtils.__Global.StringEquals(name, "CommitmentTypeIndicationIdentifierDocumentationReferences", true))
                  result = ValueUtilities.TrimOrEmpty(indication.CommitmentTypeId.DocumentationReferences.Text);
                else
                {
                  if (SBStrUtils.__Global.StringEquals(name, "CommitmentTypeIndicationIdentifierQualifier", true))
                    result = FormatOidQualifier(indication.CommitmentTypeId.IdentifierQualifier);
                  else
                  {
                    if (SBStrUtils.__Global.StringEquals(name, "CommitmentTypeIndicationQualifiersXML", true))
                      result = GetXAdESAnyTypeListAsXML(indication.CommitmentTypeQualifiers);
                    else
                      ValueUtilities.ThrowError("Unknown config property name: " + PropName);
                  }
                }
              }
            }
          }
        }
      }
      catch (SecureBlackboxErrorBase)
      {
        throw;
      }
      catch (Exception ex)
      {
        StreamUtils.ThrowWithCode(ex, 1048580, "Invalid value");
      }

      return result;
    }

    /// <summary>
    /// Writes one CommitmentTypeIndication property, with the same count, index and append rules as
    /// SetDataObjectFormatConfigProp; new entries are built with argument 3. TmpXMLDocument is
    /// needed only for CommitmentTypeIndicationQualifiersXML.
    /// </summary>
    public static void SetCommitmentTypeIndicationConfigProp(SBXMLAdES.TElXMLCommitmentTypeIndicationList CommitmentTypeIndications, SBXMLCore.TElXMLDOMDocument TmpXMLDocument, string PropName, string PropValue)
    {
      try
      {
        SBXMLAdES.TElXMLCommitmentTypeIndication indication;
        string name, flag;
        int index;
        if (ValueUtilities.HasBracketIndex(PropName))
        {
          name = ValueUtilities.ExtractBaseName(PropName);
          index = ValueUtilities.ExtractBracketInt(PropName);
        }
        else
        {
          name = PropName;
          index = 0;
        }

        if (SBStrUtils.__Global.StringEquals(name, "CommitmentTypeIndicationCount", true))
        {
          int count = ValueUtilities.ParseInt(PropValue);
          if ((count < 0) || (count > CommitmentTypeIndications.Count + 1))
          {
            ValueUtilities.ThrowWithCode(1048580, "Property index out of bound");
          }

          if (count == 0)
            CommitmentTypeIndications.Clear();
          while (count < CommitmentTypeIndications.Count)
            CommitmentTypeIndications.Delete(CommitmentTypeIndications.Count - 1);
          return;
        }

        if ((index < 0) || (index > CommitmentTypeIndications.Count))
        {
          ValueUtilities.ThrowWithCode(1048580, "Property index out of bound");
        }

        if (index >= CommitmentTypeIndications.Count)
          CommitmentTypeIndications.Add(new SBXMLAdES.TElXMLCommitmentTypeIndication(3));
        indication = CommitmentTypeIndications[index];
        if (SBStrUtils.__Global.StringEquals(name, "CommitmentTypeIndicationAllSignedDataObjects", true))
        {
          // Accepts true, 1 or yes, and false, 0 or no, in any case. Any other value leaves
          // AllSignedDataObjects as it was and raises no error.
          flag = ValueUtilities.ToLowerSafe(PropValue);
          if (flag == "true" || flag == new string('1', 1) || flag == "yes")
            indication.AllSignedDataObjects = true;
          else
          {
            if (flag == "false" || flag == new string('0', 1) || flag == "no")
              indication.AllSignedDataObjects = false;
          }
        }
        else
        {
          if (SBStrUtils.__Global.StringEquals(name, "CommitmentTypeIndicationObjectReference", true))
            indication.ObjectReference.Text = PropValue;
          else
          {
            if (SBStrUtils.__Global.StringEquals(name, "CommitmentTypeIndicationIdentifier", true))
              indication.CommitmentTypeId.Identifier = PropValue;
            else
            {
              if (SBStrUtils.__Global.StringEquals(name, "CommitmentTypeIndicationIdentifierDescription", true))
                indication.CommitmentTypeId.Description = PropValue;
              else
              {
                if (SBStrUtils.__Global.StringEquals(name, "CommitmentTypeIndicationIdentifierDocumentationReferences", true))
                  indication.CommitmentTypeId.DocumentationReferences.Text = PropValue;
                else
                {
                  if (SBStrUtils.__Global.StringEquals(name, "CommitmentTypeIndicationIdentifierQualifier", true))
                    indication.CommitmentTypeId.IdentifierQualifier = ParseOidQualifier(PropValue);
                  else
                  {
                    // A fresh qualifier built with argument 3 serves as template.
                    // SetXAdESAnyTypeListFromXML takes ownership of it and replaces the whole
                    // qualifier list with CommitmentTypeQualifier items.
                    if (SBStrUtils.__Global.StringEquals(name, "CommitmentTypeIndicationQualifiersXML", true))
                      SetXAdESAnyTypeListFromXML(PropValue, TmpXMLDocument, indication.CommitmentTypeQualifiers, new SBXMLAdES.TElXMLCommitmentTypeQualifier(3), "CommitmentTypeQualifier");
                    else
                      ValueUtilities.ThrowError("Unknown config property name: " + PropName);
                  }
                }
              }
            }
          }
        }
      }
      catch (SecureBlackboxErrorBase)
      {
        throw;
      }
      catch (Exception ex)
      {
        StreamUtils.ThrowWithCode(ex, 1048580, "Invalid value");
      }
    }

    /// <summary>
    /// True for names starting with QualifyingPropertiesReference, in any case.
    /// </summary>
    public static bool IsQualifyingPropertiesReferenceProperty(string name)
    {
      bool result = SBStrUtils.__Global.StringStartsWith(name, "QualifyingPropertiesReference", true);
      return result;
    }

    /// <summary>
    /// Reads the ID or URI of one qualifying-properties reference, or the count, under the same
    /// name[index] and error rules as the other getters.
    /// </summary>
    public static string GetQualifyingPropertiesReferenceConfigProp(SBXMLAdES.TElXMLQualifyingPropertiesReferenceList QualifyingPropertiesReferences, string PropName)
    {
      string result = default;
      try
      {
        SBXMLAdES.TElXMLQualifyingPropertiesReference reference;
        string name;
        int index;
        if (ValueUtilities.HasBracketIndex(PropName))
        {
          name = ValueUtilities.ExtractBaseName(PropName);
          index = ValueUtilities.ExtractBracketInt(PropName);
        }
        else
        {
          name = PropName;
          index = 0;
        }

        if (SBStrUtils.__Global.StringEquals(name, "QualifyingPropertiesReferenceCount", true))
        {
          result = ValueUtilities.IntToString(QualifyingPropertiesReferences.Count);
          return result;
        }

        if ((index < 0) || (index >= QualifyingPropertiesReferences.Count))
        {
          ValueUtilities.ThrowWithCode(1048580, "Property index out of bound");
        }

        reference = QualifyingPropertiesReferences[index];
        if (SBStrUtils.__Global.StringEquals(name, "QualifyingPropertiesReferenceID", true))
          result = reference.ID;
        else
        {
          if (SBStrUtils.__Global.StringEquals(name, "QualifyingPropertiesReferenceURI", true))
            result = reference.URI;
          else
            ValueUtilities.ThrowError("Unknown config property name: " + PropName);
        }
      }
      catch (SecureBlackboxErrorBase)
      {
        throw;
      }
      catch (Exception ex)
      {
        StreamUtils.ThrowWithCode(ex, 1048580, "Invalid value");
      }

      return result;
    }

    /// <summary>
    /// Sets the ID or URI of one qualifying-properties reference, or shrinks the list through the
    /// count. Index Count appends a new reference built with argument 3.
    /// </summary>
    public static void SetQualifyingPropertiesReferenceConfigProp(SBXMLAdES.TElXMLQualifyingPropertiesReferenceList QualifyingPropertiesReferences, string PropName, string PropValue)
    {
      try
      {
        SBXMLAdES.TElXMLQualifyingPropertiesReference reference;
        string name;
        int index;
        if (ValueUtilities.HasBracketIndex(PropName))
        {
          name = ValueUtilities.ExtractBaseName(PropName);
          index = ValueUtilities.ExtractBracketInt(PropName);
        }
        else
        {
          name = PropName;
          index = 0;
        }

        if (SBStrUtils.__Global.StringEquals(name, "QualifyingPropertiesReferenceCount", true))
        {
          int count = ValueUtilities.ParseInt(PropValue);
          if ((count < 0) || (count > QualifyingPropertiesReferences.Count + 1))
          {
            ValueUtilities.ThrowWithCode(1048580, "Property index out of bound");
          }

          if (count == 0)
            QualifyingPropertiesReferences.Clear();
          while (count < QualifyingPropertiesReferences.Count)
            QualifyingPropertiesReferences.Delete(QualifyingPropertiesReferences.Count - 1);
          return;
        }

        if ((index < 0) || (index > QualifyingPropertiesReferences.Count))
        {
          ValueUtilities.ThrowWithCode(1048580, "Property index out of bound");
        }

        if (index >= QualifyingPropertiesReferences.Count)
          QualifyingPropertiesReferences.Add(new SBXMLAdES.TElXMLQualifyingPropertiesReference(3));
        reference = QualifyingPropertiesReferences[index];
        if (SBStrUtils.__Global.StringEquals(name, "QualifyingPropertiesReferenceID", true))
          reference.ID = PropValue;
        else
        {
          if (SBStrUtils.__Global.StringEquals(name, "QualifyingPropertiesReferenceURI", true))
            reference.URI = PropValue;
          else
            ValueUtilities.ThrowError("Unknown config property name: " + PropName);
        }
      }
      catch (SecureBlackboxErrorBase)
      {
        throw;
      }
      catch (Exception ex)
      {
        StreamUtils.ThrowWithCode(ex, 1048580, "Invalid value");
      }
    }

    /// <summary>
    /// Every ObjectSignatureProperties or ObjectSignatureProperty name also starts with Object. The
    /// result is therefore true exactly for names starting with Object or Manifest, in any case.
    /// </summary>
    public static bool IsObjectProperty(string name)
    {
      bool result = SBStrUtils.__Global.StringStartsWith(name, "Object", true) || SBStrUtils.__Global.StringStartsWith(name, "ObjectSignatureProperties", true) || SBStrUtils.__Global.StringStartsWith(name, "ObjectSignatureProperty", true) || SBStrUtils.__Global.StringStartsWith(name, "Manifest", true);
      return result;
    }

    /// <summary>
    /// Reads properties of signature objects and of the items they contain. SignatureProperties
    /// containers, single properties and manifests are numbered across all objects in list order,
    /// so an index is not tied to one object. The ObjectIndex and PropertiesIndex names report
    /// where a found entry sits. Error handling matches the other getters.
    /// </summary>
    public static string GetObjectConfigProp(SBXMLSig.TElXMLObjectList Objects, string PropName)
    {
      SBXMLSig.TElXMLObject obj;
      SBXMLSig.TElXMLSignatureProperties properties;
      SBXMLSec.TElXMLProperty property;
      SBXMLSig.TElXMLManifest manifest;
      string name;
      int objIndex, dataIndex, index, counter, foundObjectIndex, propertiesIndex;
      string result = default;
      try
      {
        if (ValueUtilities.HasBracketIndex(PropName))
        {
          name = ValueUtilities.ExtractBaseName(PropName);
          index = ValueUtilities.ExtractBracketInt(PropName);
        }
        else
        {
          name = PropName;
          index = 0;
        }

        result = "";
        int lastObject, lastData;
        // Routing tests PropName itself, in this order: ObjectSignatureProperties,
        // ObjectSignatureProperty, Object, Manifest. The two longer prefixes must come before
        // Object, which also matches them. The field checks below compare name, the part before
        // any bracket.
        if (SBStrUtils.__Global.StringStartsWith(PropName, "ObjectSignatureProperties", true))
        {
          // Counts the SignatureProperties containers in the DataList of every object.
          if (SBStrUtils.__Global.StringEquals(name, "ObjectSignaturePropertiesCount", true))
          {
            counter = 0;
            lastObject = Objects.Count - 1;
            objIndex = 0;
            if (objIndex <= lastObject)
            {
              lastObject++;
              do
              {
                obj = Objects.get_ObjectsDefault(objIndex);
                lastData = obj.DataList.Count - 1;
                dataIndex = 0;
                if (dataIndex <= lastData)
                {
                  lastData++;
                  do
                  {
                    if (obj.DataList[dataIndex] is SBXMLSig.TElXMLSignatureProperties)
                    {
                      counter++;
                    }

                    dataIndex++;
                  }
                  while (dataIndex != lastData);
                }

                objIndex++;
              }
              while (objIndex != lastObject);
            }

            result = ValueUtilities.IntToString(counter);
          }
          else
          {
            // A negative index fails at once. An index past the last container fails only after
            // the search finds nothing.
            if (index < 0)
            {
              ValueUtilities.ThrowWithCode(1048580, "Property index out of bound");
            }

            // Searches objects in order, and within each object its DataList in order. With
            // objects holding one and two containers, index 2 is the second container of object 1,
            // and ObjectSignaturePropertiesObjectIndex returns 1.
            properties = null;
            counter = 0;
            foundObjectIndex = 0;
            lastObject = Objects.Count - 1;
            objIndex = 0;
            if (objIndex <= lastObject)
            {
              lastObject++;
              do
              {
                obj = Objects.get_ObjectsDefault(objIndex);
                lastData = obj.DataList.Count - 1;
                dataIndex = 0;
                if (dataIndex <= lastData)
                {
                  lastData++;
                  do
                  {
                    if (obj.DataList[dataIndex] is SBXMLSig.TElXMLSignatureProperties)
                    {
                      if (counter == index)
                      {
                        foundObjectIndex = objIndex;
                        properties = obj.DataList[dataIndex] as SBXMLSig.TElXMLSignatureProperties;
                        // Leaves only the inner loop. The test after that loop stops the outer
                        // loop once properties is set.
                        break;
                      }
                      counter++;
                    }
                    dataIndex++;
                  }
                  while (dataIndex != lastData);
                }

                if (StreamUtils.IsNotNull(properties))
                  break;
                objIndex++;
              }
              while (objIndex != lastObject);
            }

            if (!StreamUtils.IsNotNull(properties))
            {
              ValueUtilities.ThrowWithCode(1048580, "Property index out of bound");
            }

            if (SBStrUtils.__Global.StringEquals(name, "ObjectSignaturePropertiesXML", true))
              result = properties.XMLElement.InnerXML;
            else
            {
              if (SBStrUtils.__Global.StringEquals(name, "ObjectSignaturePropertiesID", true))
                result = properties.ID;
              else
              {
                if (SBStrUtils.__Global.StringEquals(name, "ObjectSignaturePropertiesObjectIndex", true))
                  result = ValueUtilities.IntToString(foundObjectIndex);
                else
                {
                  ValueUtilities.ThrowError("Unknown config property name: " + PropName);
                }
              }
            }
          }
        }
        else
        {
          if (SBStrUtils.__Global.StringStartsWith(PropName, "ObjectSignatureProperty", true))
          {
            // Counts single properties: the sum of Count over every SignatureProperties container
            // in every object.
            if (SBStrUtils.__Global.StringEquals(name, "ObjectSignaturePropertyCount", true))
            {
              counter = 0;
              lastObject = Objects.Count - 1;
              objIndex = 0;
              if (objIndex <= lastObject)
              {
                lastObject++;
                do
                {
                  obj = Objects.get_ObjectsDefault(objIndex);
                  lastData = obj.DataList.Count - 1;
                  dataIndex = 0;
                  if (dataIndex <= lastData)
                  {
                    lastData++;
                    do
                    {
                      if (obj.DataList[dataIndex] is SBXMLSig.TElXMLSignatureProperties)
                      {
                        properties = obj.DataList[dataIndex] as SBXMLSig.TElXMLSignatureProperties;
                        counter += properties.Count;
                      }

                      dataIndex++;
                    }
                    while (dataIndex != lastData);
                  }

                  objIndex++;
                }
                while (objIndex != lastObject);
              }

              result = ValueUtilities.IntToString(counter);
            }
            else
            {
              if (index < 0)
              {
                ValueUtilities.ThrowWithCode(1048580, "Property index out of bound");
              }

              // counter holds how many properties come before the current container, and
              // propertiesIndex how many containers were skipped. With containers of 2 and 3
              // properties, index 3 skips the first container (counter 2, propertiesIndex 1). Then
              // 2 + 3 > 3 selects item 3 - 2 = 1 of the second, and
              // ObjectSignaturePropertyPropertiesIndex returns 1.
              property = null;
              counter = 0;
              propertiesIndex = 0;
              lastObject = Objects.Count - 1;
              objIndex = 0;
              if (objIndex <= lastObject)
              {
                lastObject++;
                do
                {
                  obj = Objects.get_ObjectsDefault(objIndex);
                  lastData = obj.DataList.Count - 1;
                  dataIndex = 0;
                  if (dataIndex <= lastData)
                  {
                    lastData++;
                    do
                    {
                      if (obj.DataList[dataIndex] is SBXMLSig.TElXMLSignatureProperties)
                      {
                        properties = obj.DataList[dataIndex] as SBXMLSig.TElXMLSignatureProperties;
                        if (counter + properties.Count > index)
                        {
                          property = properties.get_PropertiesDefault(index - counter);
                          break;
                        }
                        else
                        {
                          counter += properties.Count;
                          propertiesIndex++;
                        }
                      }
                      dataIndex++;
                    }
                    while (dataIndex != lastData);
                  }

                  if (StreamUtils.IsNotNull(property))
                    break;
                  objIndex++;
                }
                while (objIndex != lastObject);
              }

              if (!StreamUtils.IsNotNull(property))
              {
                ValueUtilities.ThrowWithCode(1048580, "Property index out of bound");
              }

              // Returns the inner XML of the property's node, its ID, its Target, or the index of
              // the container that holds it.
              if (SBStrUtils.__Global.StringEquals(name, "ObjectSignaturePropertyXML", true))
                result = property.PropertyNode.InnerXML;
              else
              {
                if (SBStrUtils.__Global.StringEquals(name, "ObjectSignaturePropertyID", true))
                  result = property.ID;
                else
                {
                  if (SBStrUtils.__Global.StringEquals(name, "ObjectSignaturePropertyTarget", true))
                    result = property.Target;
                  else
                  {
                    if (SBStrUtils.__Global.StringEquals(name, "ObjectSignaturePropertyPropertiesIndex", true))
                      result = ValueUtilities.IntToString(propertiesIndex);
                    else
                    {
                      ValueUtilities.ThrowError("Unknown config property name: " + PropName);
                    }
                  }
                }
              }
            }
          }
          else
          {
            if (SBStrUtils.__Global.StringStartsWith(PropName, "Object", true))
            {
              // Plain object names index the Objects list directly and need an index from 0 to
              // Count - 1.
              if (SBStrUtils.__Global.StringEquals(name, "ObjectCount", true))
                result = ValueUtilities.IntToString(Objects.Count);
              else
              {
                if ((index < 0) || (index >= Objects.Count))
                {
                  ValueUtilities.ThrowWithCode(1048580, "Property index out of bound");
                }

                obj = Objects.get_ObjectsDefault(index);
                if (SBStrUtils.__Global.StringEquals(name, "ObjectXML", true))
                  result = obj.XMLElement.InnerXML;
                else
                {
                  if (SBStrUtils.__Global.StringEquals(name, "ObjectID", true))
                    result = obj.ID;
                  else
                  {
                    if (SBStrUtils.__Global.StringEquals(name, "ObjectEncoding", true))
                      result = obj.Encoding;
                    else
                    {
                      if (SBStrUtils.__Global.StringEquals(name, "ObjectMimeType", true))
                        result = obj.MimeType;
                      else
                      {
                        ValueUtilities.ThrowError("Unknown config property name: " + PropName);
                      }
                    }
                  }
                }
              }
            }
            else
            {
              if (SBStrUtils.__Global.StringStartsWith(PropName, "Manifest", true))
              {
                // Counts Manifest entries across all objects, the same way the SignatureProperties
                // count works.
                if (SBStrUtils.__Global.StringEquals(name, "ManifestCount", true))
                {
                  counter = 0;
                  lastObject = Objects.Count - 1;
                  objIndex = 0;
                  if (objIndex <= lastObject)
                  {
                    lastObject++;
                    do
                    {
                      obj = Objects.get_ObjectsDefault(objIndex);
                      lastData = obj.DataList.Count - 1;
                      dataIndex = 0;
                      if (dataIndex <= lastData)
                      {
                        lastData++;
                        do
                        {
                          if (obj.DataList[dataIndex] is SBXMLSig.TElXMLManifest)
                          {
                            counter++;
                          }

                          dataIndex++;
                        }
                        while (dataIndex != lastData);
                      }

                      objIndex++;
                    }
                    while (objIndex != lastObject);
                  }

                  result = ValueUtilities.IntToString(counter);
                }
                else
                {
                  if (index < 0)
                  {
                    ValueUtilities.ThrowWithCode(1048580, "Property index out of bound");
                  }

                  // Finds a manifest the same way as a SignatureProperties container: by a global
                  // index over all objects. ManifestObjectIndex reports the object that holds it.
                  manifest = null;
                  counter = 0;
                  foundObjectIndex = 0;
                  lastObject = Objects.Count - 1;
                  objIndex = 0;
                  if (objIndex <= lastObject)
                  {
                    lastObject++;
                    do
                    {
                      obj = Objects.get_ObjectsDefault(objIndex);
                      lastData = obj.DataList.Count - 1;
                      dataIndex = 0;
                      if (dataIndex <= lastData)
                      {
                        lastData++;
                        do
                        {
                          if (obj.DataList[dataIndex] is SBXMLSig.TElXMLManifest)
                          {
                            if (counter == index)
                            {
                              foundObjectIndex = objIndex;
                              manifest = obj.DataList[dataIndex] as SBXMLSig.TElXMLManifest;
                              break;
                            }
                            counter++;
                          }
                          dataIndex++;
                        }
                        while (dataIndex != lastData);
                      }

                      if (StreamUtils.IsNotNull(manifest))
                        break;
                      objIndex++;
                    }
                    while (objIndex != lastObject);
                  }

                  if (!StreamUtils.IsNotNull(manifest))
                  {
                    ValueUtilities.ThrowWithCode(1048580, "Property index out of bound");
                  }

                  if (SBStrUtils.__Global.StringEquals(name, "ManifestXML", true))
                    result = manifest.XMLElement.InnerXML;
                  else
                  {
                    if (SBStrUtils.__Global.StringEquals(name, "ManifestID", true))
                      result = manifest.ID;
                    else
                    {
                      if (SBStrUtils.__Global.StringEquals(name, "ManifestObjectIndex", true))
                        result = ValueUtilities.IntToString(foundObjectIndex);
                      else
                      {
                        ValueUtilities.ThrowError("Unknown config property name: " + PropName);
                      }
                    }
                  }
                }
              }
            }
          }
        }
      }
      catch (SecureBlackboxErrorBase)
      {
        throw;
      }
      catch (Exception ex)
      {
        StreamUtils.ThrowWithCode(ex, 1048580, "Invalid value");
      }

      return result;
    }

    /// <summary>
    /// Parses a comma list of sigandrefs and refsonly into a mode code. Nothing, or none, gives 3.
    /// sigandrefs alone gives 2, refsonly alone gives 1, and both together in either order give 0.
    /// Any other keyword returns defaultValue. For example, "refsonly, SigAndRefs" goes from 3 to 1
    /// to 0.
    /// </summary>
    public static short ParseSigAndRefsMode(string value, short defaultValue)
    {
      string rest = ValueUtilities.ToLowerSafe(ValueUtilities.TrimOrEmpty(value));
      string item;
      int pos;
      short mode = 3;
      if (ValueUtilities.IsNullOrEmptyString(rest) || SBStrUtils.__Global.StringEquals(rest, "none", true))
      {
        return mode;
      }

      try
      {
        while (!ValueUtilities.IsNullOrEmptyString(rest))
        {
          pos = ValueUtilities.IndexOfOrdinal(rest, new string(',', 1));
          if (pos >= ValueUtilities.Zero())
          {
            item = ValueUtilities.TrimOrEmpty(ValueUtilities.SubstringSafe(rest, ValueUtilities.Zero(), pos - ValueUtilities.Zero()));
            rest = ValueUtilities.TrimOrEmpty(ValueUtilities.SubstringFrom(rest, pos + 1));
          }
          else
          {
            item = rest;
            rest = "";
          }

          if (SBStrUtils.__Global.StringEquals(item, "sigandrefs", true))
          {
            // A repeated keyword keeps its mode, so a second sigandrefs after the first still
            // gives 2.
            if ((mode == 1) || (mode == 0))
              mode = 0;
            else
              mode = 2;
          }
          else
          {
            if (SBStrUtils.__Global.StringEquals(item, "refsonly", true))
            {
              if ((mode == 2) || (mode == 0))
                mode = 0;
              else
                mode = 1;
            }
            else
              throw new SecureBlackboxErrorBase(1048580, "Invalid value");
          }
        }
      }
      catch (Exception)
      {
        mode = defaultValue;
      }

      return mode;
    }

    /// <summary>
    /// Inverse of ParseSigAndRefsMode: 2, 1 and 0 give their keyword lists. Any other mode, 3
    /// included, gives an empty string, which ParseSigAndRefsMode reads back as 3.
    /// </summary>
    public static string FormatSigAndRefsMode(short mode)
    {
      string result;
      if (mode == 2)
        result = "SigAndRefs";
      else
      {
        if (mode == 1)
          result = "RefsOnly";
        else
        {
          if (mode == 0)
            result = "SigAndRefs,RefsOnly";
          else
            result = "";
        }
      }

      return result;
    }

    /// <summary>
    /// Parses certificate-inclusion keywords into bits: certificate 1, crl 2, ocsp 4,
    /// attrcertificate 8, attrcrl 16, attrocsp 32, responderidbyname 64. Empty input or none gives
    /// 0, and any unknown keyword makes the whole result defaultValue. For example, "crl,ocsp"
    /// gives 6.
    /// </summary>
    public static short ParseCertificateInclusionFlags(string value, short defaultValue)
    {
      string rest = ValueUtilities.ToLowerSafe(ValueUtilities.TrimOrEmpty(value));
      string item;
      int pos;
      short flags = 0;
      if (ValueUtilities.IsNullOrEmptyString(rest) || SBStrUtils.__Global.StringEquals(rest, "none", true))
      {
        return flags;
      }

      try
      {
        while (!ValueUtilities.IsNullOrEmptyString(rest))
        {
          pos = ValueUtilities.IndexOfOrdinal(rest, new string(',', 1));
          if (pos >= ValueUtilities.Zero())
          {
            item = ValueUtilities.TrimOrEmpty(ValueUtilities.SubstringSafe(rest, ValueUtilities.Zero(), pos - ValueUtilities.Zero()));
            rest = ValueUtilities.TrimOrEmpty(ValueUtilities.SubstringFrom(rest, pos + 1));
          }
          else
          {
            item = rest;
            rest = "";
          }

          if (SBStrUtils.__Global.StringEquals(item, "certificate", true))
            flags |= 1;
          else
          {
            if (SBStrUtils.__Global.StringEquals(item, "crl", true))
              flags |= 2;
            else
            {
              if (SBStrUtils.__Global.StringEquals(item, "ocsp", true))
                flags |= 4;
              else
              {
                if (SBStrUtils.__Global.StringEquals(item, "attrcertificate", true))
                  flags |= 8;
                else
                {
                  if (SBStrUtils.__Global.StringEquals(item, "attrcrl", true))
                    flags |= 16;
                  else
                  {
                    if (SBStrUtils.__Global.StringEquals(item, "attrocsp", true))
                      flags |= 32;
                    else
                    {
                      if (SBStrUtils.__Global.StringEquals(item, "responderidbyname", true))
                        flags |= 64;
                      else
                        throw new SecureBlackboxErrorBase(1048580, "Invalid value");
                    }
                  }
                }
              }
            }
          }
        }
      }
      catch (Exception)
      {
        flags = defaultValue;
      }

      return flags;
    }

    /// <summary>
    /// Writes the inclusion bits back as comma-separated keywords, in fixed order from bit 1 to bit
    /// 64; 0 gives an empty string. For example, 65 gives "certificate,responderidbyname".
    /// </summary>
    public static string FormatCertificateInclusionFlags(short flags)
    {
      string result = "";
      if ((1 & flags) > 0)
        result = "certificate";
      if ((2 & flags) > 0)
      {
        if (!ValueUtilities.IsNullOrEmptyString(result))
          result += ",";
        result += "crl";
      }

      if ((4 & flags) > 0)
      {
        if (!ValueUtilities.IsNullOrEmptyString(result))
          result += ",";
        result += "ocsp";
      }

      if ((8 & flags) > 0)
      {
        if (!ValueUtilities.IsNullOrEmptyString(result))
          result += ",";
        result += "attrcertificate";
      }

      if ((16 & flags) > 0)
      {
        if (!ValueUtilities.IsNullOrEmptyString(result))
          result += ",";
        result += "attrcrl";
      }

      if ((32 & flags) > 0)
      {
        if (!ValueUtilities.IsNullOrEmptyString(result))
          result += ",";
        result += "attrocsp";
      }

      if ((64 & flags) > 0)
      {
        if (!ValueUtilities.IsNullOrEmptyString(result))
          result += ",";
        result += "responderidbyname";
      }

      return result;
    }

    /// <summary>
    /// Same keyword parser as ParseCertificateInclusionFlags, except that its last keyword is
    /// allowduplication. That keyword sets three bits at once, 64, 128 and 256, together 448.
    /// </summary>
    public static short ParseCertificateStorageFlags(string value, short defaultValue)
    {
      string rest = ValueUtilities.ToLowerSafe(ValueUtilities.TrimOrEmpty(value));
      string item;
      int pos;
      short flags = 0;
      if (ValueUtilities.IsNullOrEmptyString(rest) || SBStrUtils.__Global.StringEquals(rest, "none", true))
      {
        return flags;
      }

      try
      {
        while (!ValueUtilities.IsNullOrEmptyString(rest))
        {
          pos = ValueUtilities.IndexOfOrdinal(rest, new string(',', 1));
          if (pos >= ValueUtilities.Zero())
          {
            item = ValueUtilities.TrimOrEmpty(ValueUtilities.SubstringSafe(rest, ValueUtilities.Zero(), pos - ValueUtilities.Zero()));
            rest = ValueUtilities.TrimOrEmpty(ValueUtilities.SubstringFrom(rest, pos + 1));
          }
          else
          {
            item = rest;
            rest = "";
          }

          if (SBStrUtils.__Global.StringEquals(item, "certificate", true))
            flags |= 1;
          else
          {
            if (SBStrUtils.__Global.StringEquals(item, "crl", true))
              flags |= 2;
            else
            {
              if (SBStrUtils.__Global.StringEquals(item, "ocsp", true))
                flags |= 4;
              else
              {
                if (SBStrUtils.__Global.StringEquals(item, "attrcertificate", true))
                  flags |= 8;
                else
                {
                  if (SBStrUtils.__Global.StringEquals(item, "attrcrl", true))
                    flags |= 16;
                  else
                  {
                    if (SBStrUtils.__Global.StringEquals(item, "attrocsp", true))
                      flags |= 32;
                    else
                    {
                      if (SBStrUtils.__Global.StringEquals(item, "allowduplication", true))
                      {
                        flags |= 64;
                        flags |= 128;
                        flags |= 256;
                      }
                      else
                        throw new SecureBlackboxErrorBase(1048580, "Invalid value");
                    }
                  }
                }
              }
            }
          }
        }
      }
      catch (Exception)
      {
        flags = defaultValue;
      }

      return flags;
    }

    public static string FormatCertificateStorageFlags(short flags)
    {
      string result = "";
      if ((1 & flags) > 0)
        result = "certificate";
      if ((2 & flags) > 0)
      {
        if (!ValueUtilities.IsNullOrEmptyString(result))
          result += ",";
        result += "crl";
      }

      if ((4 & flags) > 0)
      {
        if (!ValueUtilities.IsNullOrEmptyString(result))
          result += ",";
        result += "ocsp";
      }

      if ((8 & flags) > 0)
      {
        if (!ValueUtilities.IsNullOrEmptyString(result))
          result += ",";
        result += "attrcertificate";
      }

      if ((16 & flags) > 0)
      {
        if (!ValueUtilities.IsNullOrEmptyString(result))
          result += ",";
        result += "attrcrl";
      }

      if ((32 & flags) > 0)
      {
        if (!ValueUtilities.IsNullOrEmptyString(result))
          result += ",";
        result += "attrocsp";
      }

      // allowduplication is written only when all three of its bits are set. A value with only 64
      // or only 128 set gives no keyword for those bits.
      if (((64 & flags) > 0) && ((128 & flags) > 0) && (256 & flags) > 0)
      {
        if (!ValueUtilities.IsNullOrEmptyString(result))
          result += ",";
        result += "allowduplication";
      }

      return result;
    }

    /// <summary>
    /// Revocation variant with keywords certificate 1, crl 2 and ocsp 4. allowduplication sets 8,
    /// 16 and 32 together, which is 56.
    /// </summary>
    public static short ParseRevocationInclusionFlags(string value, short defaultValue)
    {
      string rest = ValueUtilities.ToLowerSafe(ValueUtilities.TrimOrEmpty(value));
      string item;
      int pos;
      short flags = 0;
      if (ValueUtilities.IsNullOrEmptyString(rest) || SBStrUtils.__Global.StringEquals(rest, "none", true))
      {
        return flags;
      }

      try
      {
        while (!ValueUtilities.IsNullOrEmptyString(rest))
        {
          pos = ValueUtilities.IndexOfOrdinal(rest, new string(',', 1));
          if (pos >= ValueUtilities.Zero())
          {
            item = ValueUtilities.TrimOrEmpty(ValueUtilities.SubstringSafe(rest, ValueUtilities.Zero(), pos - ValueUtilities.Zero()));
            rest = ValueUtilities.TrimOrEmpty(ValueUtilities.SubstringFrom(rest, pos + 1));
          }
          else
          {
            item = rest;
            rest = "";
          }

          if (SBStrUtils.__Global.StringEquals(item, "certificate", true))
            flags |= 1;
          else
          {
            if (SBStrUtils.__Global.StringEquals(item, "crl", true))
              flags |= 2;
            else
            {
              if (SBStrUtils.__Global.StringEquals(item, "ocsp", true))
                flags |= 4;
              else
              {
                if (SBStrUtils.__Global.StringEquals(item, "allowduplication", true))
                {
                  flags |= 8;
                  flags |= 16;
                  flags |= 32;
                }
                else
                  throw new SecureBlackboxErrorBase(1048580, "Invalid value");
              }
            }
          }
        }
      }
      catch (Exception)
      {
        flags = defaultValue;
      }

      return flags;
    }

    public static string FormatRevocationInclusionFlags(short flags)
    {
      string result = "";
      if ((1 & flags) > 0)
        result = "certificate";
      if ((2 & flags) > 0)
      {
        if (!ValueUtilities.IsNullOrEmptyString(result))
          result += ",";
        result += "crl";
      }

      if ((4 & flags) > 0)
      {
        if (!ValueUtilities.IsNullOrEmptyString(result))
          result += ",";
        result += "ocsp";
      }
      // Emits allowduplication only when bits 8, 16 and 32 are all set, matching the parser. So 56
      // gives "allowduplication", and 8 alone gives an empty string.
      if (((8 & flags) > 0) && ((16 & flags) > 0) && (32 & flags) > 0)
      {
        if (!ValueUtilities.IsNullOrEmptyString(result))
          result += ",";
        result += "allowduplication";
      }

      return result;
    }

    /// <summary>
    /// Trims whitespace text in place under RootNode, recursing into child elements. A text node is
    /// trimmed at its start when it begins a run: first under its parent, or right after an element
    /// or a type 7 node. It is trimmed at its end when followed by nothing, an element or a type 7
    /// node. Text that trims to nothing is removed, and text between other kinds of nodes is left
    /// alone.
    /// </summary>
    public static void StripWhitespace(SBXMLCore.TElXMLDOMNode RootNode)
    {
      SBXMLCore.TElXMLDOMNode node = RootNode.FirstChild;
      SBXMLCore.TElXMLDOMNode next;
      SBXMLCore.TElXMLDOMText text;
      string trimmed;
      bool atStart = true;
      for (; StreamUtils.IsNotNull(node); node = next)
      {
        // next is read before any removal, so the walk can continue after RemoveChild detaches the
        // current node.
        next = node.NextSibling;
        if (node.NodeType == 3)
        {
          bool atEnd = !StreamUtils.IsNotNull(next) || next.NodeType == 1 || next.NodeType == 7;
          text = node as SBXMLCore.TElXMLDOMText;
          // Example: in "<a> x <b/> y </a>" the first text becomes "x", being both at a start and
          // at an end, and the text after b becomes "y". Whitespace-only text in these positions
          // would be removed.
          if (atStart || atEnd)
          {
            if (atStart && atEnd)
              trimmed = SBStrUtils.__Global.StringTrim(text.Data);
            else
            {
              if (atStart)
                trimmed = SBStrUtils.__Global.StringTrimStart(text.Data);
              else
                trimmed = SBStrUtils.__Global.StringTrimEnd(text.Data);
            }

            if (ValueUtilities.IsNullOrEmptyString(trimmed))
            {
              RootNode.RemoveChild(node);
            }
            else
            {
              text.NodeValue = trimmed;
              // After kept text, the next text node no longer begins a run, so only its end can be
              // trimmed.
              atStart = false;
            }
          }
        }
        else
        {
          if (node.NodeType == 1)
          {
            StripWhitespace(node);
            // Text that follows a child element begins a new run.
            atStart = true;
          }
          else
          {
            // A type 7 node also begins a new run. Any other node type ends the current run.
            if (node.NodeType == 7)
              atStart = true;
            else
              atStart = false;
          }
        }
      }
    }

    /// <summary>
    /// Turns a date-time pattern string into the format enum. Seven exact patterns are recognised;
    /// for example, "YYYY-MM-DD" gives xdfFullDate. Anything else raises code 1048580.
    /// </summary>
    public static SBXMLUtils.TSBXMLDateTimeFormat StringToDateTimeFormat(string Value)
    {
      SBXMLUtils.TSBXMLDateTimeFormat format;
      if (SBStrUtils.__Global.StringEquals(Value, "YYYY-MM-DDThh:mm:ss.sssTZD"))
        format = SBXMLUtils.TSBXMLDateTimeFormat.xdfFullDateTime;
      else
      {
        if (SBStrUtils.__Global.StringEquals(Value, "YYYY-MM-DDThh:mm:ss.sTZD"))
          format = SBXMLUtils.TSBXMLDateTimeFormat.xdfDateTimeWithSecondFraction;
        else
        {
          if (SBStrUtils.__Global.StringEquals(Value, "YYYY-MM-DD"))
            format = SBXMLUtils.TSBXMLDateTimeFormat.xdfFullDate;
          else
          {
            if (SBStrUtils.__Global.StringEquals(Value, "YYYY"))
              format = SBXMLUtils.TSBXMLDateTimeFormat.xdfYear;
            else
            {
              if (SBStrUtils.__Global.StringEquals(Value, "YYYY-MM"))
                format = SBXMLUtils.TSBXMLDateTimeFormat.xdfYearMonth;
              else
              {
                if (SBStrUtils.__Global.StringEquals(Value, "YYYY-MM-DDThh:mmTZD"))
                  format = SBXMLUtils.TSBXMLDateTimeFormat.xdfDateHoursMinutes;
                else
                {
                  if (SBStrUtils.__Global.StringEquals(Value, "YYYY-MM-DDThh:mm:ssTZD"))
                    format = SBXMLUtils.TSBXMLDateTimeFormat.xdfDateTimeWithSeconds;
                  else
                  {
                    // Assigns format on this path too, as C# requires the variable to be assigned
                    // on every path before the return.
                    format = SBXMLUtils.TSBXMLDateTimeFormat.xdfFullDateTime;
                    ValueUtilities.ThrowWithCode(1048580, "Invalid value");
                  }
                }
              }
            }
          }
        }
      }

      return format;
    }

    /// <summary>
    /// Returns the namespace bound to prefix in the context's bindings, taking the first match in
    /// list order. Returns an empty string when the prefix is not bound.
    /// </summary>
    internal static string FindNamespaceUriByPrefix(ref XPointerContext context, string prefix)
    {
      NamespaceEntry entry;
      int index;
      string result = "";
      int last = context.NamespaceBindings.Count - 1;
      index = 0;
      if (index <= last)
      {
        last++;
        do
        {
          entry = context.NamespaceBindings.GetNamespace(index);
          if (SBStrUtils.__Global.StringEquals(entry.Prefix, prefix))
          {
            result = entry.NamespaceUri;
            return result;
          }

          index++;
        }
        while (index != last);
      }

      return result;
    }

    /// <summary>
    /// Returns the first prefix bound to namespaceUri, or an empty string when there is none. Lets
    /// EnsureNamespacePrefix reuse an existing prefix before inventing a new one.
    /// </summary>
    internal static string FindPrefixByNamespaceUri(ref XPointerContext context, string namespaceUri)
    {
      NamespaceEntry entry;
      int index;
      string result = "";
      int last = context.NamespaceBindings.Count - 1;
      index = 0;
      if (index <= last)
      {
        last++;
        do
        {
          entry = context.NamespaceBindings.GetNamespace(index);
          if (SBStrUtils.__Global.StringEquals(entry.NamespaceUri, namespaceUri))
          {
            result = entry.Prefix;
            return result;
          }

          index++;
        }
        while (index != last);
      }

      return result;
    }

    /// <summary>
    /// Returns the prefix to use for namespaceUri, adding a binding when needed. No namespace gives
    /// an empty prefix. A given prefix is kept if it is unbound, in which case it is bound now, or
    /// if it is already bound to this namespace. Otherwise any prefix already bound to namespaceUri
    /// is reused, and failing that the first free name among x1, x2, x3 and so on is bound. For
    /// example, with x1 taken, a new namespace gets x2.
    /// </summary>
    internal static string EnsureNamespacePrefix(ref XPointerContext context, string prefix, string namespaceUri)
    {
      NamespaceEntry entry;
      string boundUri;
      int counter;
      string result = "";
      if (ValueUtilities.IsNullOrEmptyString(namespaceUri))
      {
        return result;
      }

      if (!ValueUtilities.IsNullOrEmptyString(prefix))
      {
        boundUri = FindNamespaceUriByPrefix(ref context, prefix);
        if (SBStrUtils.__Global.StringEquals(boundUri, namespaceUri))
        {
          result = prefix;
          return result;
        }

        if (ValueUtilities.IsNullOrEmptyString(boundUri))
        {
          result = prefix;
          entry = new NamespaceEntry(result, namespaceUri);
          context.NamespaceBindings.AppendReference(entry);
          return result;
        }
      }

      result = FindPrefixByNamespaceUri(ref context, namespaceUri);
      if (!ValueUtilities.IsNullOrEmptyString(result))
        return result;
      counter = 1;
      // The loop body is empty; all the work happens in the condition, which advances counter
      // until "x" plus counter is unbound.
      for (; !ValueUtilities.IsNullOrEmptyString(FindNamespaceUriByPrefix(ref context, "x" + ValueUtilities.IntToString(counter))); counter++)
      {
      }

      result = "x" + ValueUtilities.IntToString(counter);
      entry = new NamespaceEntry(result, namespaceUri);
      context.NamespaceBindings.AppendReference(entry);
      return result;
    }

    /// <summary>
    /// Gives the element's local name, prefixed with the prefix EnsureNamespacePrefix chose.
    /// Elements in no namespace come out unprefixed, for example "b" rather than "x1:b".
    /// </summary>
    internal static string BuildQualifiedElementName(ref XPointerContext context)
    {
      string prefix = EnsureNamespacePrefix(ref context, SBXMLUtils.__Global.XMLStringToString(context.Element.Prefix), SBXMLUtils.__Global.XMLStringToString(context.Element.NamespaceURI));
      string name = SBXMLUtils.__Global.XMLStringToString(context.Element.LocalName);
      if (!ValueUtilities.IsNullOrEmptyString(prefix))
        name = prefix + ":" + name;
      return name;
    }
  }
}
