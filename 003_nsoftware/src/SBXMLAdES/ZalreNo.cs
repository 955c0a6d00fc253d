/*
 * Two XAdES elements are read from and written to XML. One is a list of certificate identifiers,
 * with the default element name "SigningCertificateV2". The other is a signature policy identifier
 * that holds either an explicit policy id or an implied-policy flag. Both derive from
 * TElXMLAdESElement and call its LoadFromXML and SaveToXML first, then handle their own child
 * elements. The list owns its TElXMLCertIDV2 entries, and the policy identifier owns its policy
 * id. Each object frees what it owns in Clear, Destroy and related methods, and each class exposes
 * a singleton MetaClass whose Create overloads build new instances.
 */
using System;
using SBUtils;
using SBXMLDefs;
using SBX509;
using SBHashFunction;
namespace SBXMLAdES
{
#pragma warning disable 109, 114, 219, 429, 168, 162

  /// <summary>
  /// An ordered collection of TElXMLCertIDV2 entries, each saved as a child element of this element
  /// in list order.
  /// </summary>
  public class TElXMLCertIDListV2  : TElXMLAdESElement
  {
    /// <summary>
    /// Holds the owned entries; Delete, Clear and Destroy free them, so callers must not keep
    /// references after removal.
    /// </summary>
    protected internal SBLists.ArrayList FCertIDs;
    protected internal override TElXMLAdESElement CreateInstance(short AVersion)
{
  TElXMLAdESElement __Result = null;
  __Result = new TElXMLCertIDListV2( AVersion) ;
  return __Result;
}
    protected internal int GetCount()
{
  int __Result = 0;
  __Result = FCertIDs.Count;
  return __Result;
}
    protected internal TElXMLCertIDV2 GetCertID(int Index)
{
  TElXMLCertIDV2 __Result = null;
  TElXMLCertIDListV2 __with1 = this;
  // Range is checked against Count; an out-of-range index raises EElXMLAdESError 724995 carrying
  // the index.
  if (((Index >= 0) && (Index < Count)))
    __Result = (FCertIDs[Index] as TElXMLCertIDV2) ;
  else
    throw new EElXMLAdESError( 724995, "Index out of bounds ({0})." , Index) ;
  return __Result;
}
    public TElXMLCertIDListV2( short AVersion) : this( AVersion, "SigningCertificateV2", false)
{
}
    public TElXMLCertIDListV2( short AVersion, string AName) : this( AVersion, AName, false)
{
}
    public TElXMLCertIDListV2( short AVersion, string AName, bool SupportedV141) : base( AVersion, AName, SupportedV141)
{
  FCertIDs = new SBLists.ArrayList();
}
    /// <summary>
    /// Clear runs first so every entry is freed while the list still exists; only then is the list
    /// itself freed.
    /// </summary>
    public override void  Destroy()
{
  Clear();
  object tempObject;
  tempObject = FCertIDs;
  SBUtils.__Global.FreeAndNil(ref tempObject);
  FCertIDs = (SBLists.ArrayList) tempObject;
  base.Destroy();
}
    public override void  Assign(TElXMLAdESElement Source)
{
  throw new SBXMLDefs.EElXMLAdESError( "Not implemented") ;
}
    public override bool IsEmpty()
{
  bool __Result = false;
  // A freed list counts as empty, as does a live list with no entries; the base element's own
  // state is not considered.
  __Result = (SBUtils.__Global.IsAlive(FCertIDs) ? FCertIDs.Count == 0 : true) ;
  return __Result;
}
    public override void  LoadFromXML(SBXMLCore.TElXMLDOMElement Element)
{
  TElXMLCertIDListV2 __with2 = this;
  SBXMLCore.TElXMLDOMNode CertNode = null;
  TElXMLCertIDV2 CertID = null;
  base.LoadFromXML( Element) ;
  CertNode = Element.FirstChild;
  while (CertNode != null)
{
    // Only element nodes (NodeType 1) whose local name is "Cert" become entries; the namespace is
    // not checked, and text, comments and other elements are skipped.
    if (((CertNode.NodeType == 1) && (CertNode.LocalName == "Cert")))
{
      CertID = new TElXMLCertIDV2( FVersion) ;
      try
{
        CertID.LoadFromXML( CertNode as SBXMLCore.TElXMLDOMElement) ;
        __with2.Add( CertID) ;
      }
      catch (System.Exception __exception)
{
        object tempObject2;
        tempObject2 = CertID;
        SBUtils.__Global.FreeAndNil(ref tempObject2);
        CertID = (TElXMLCertIDV2) tempObject2;
        throw;
      }
    }
    CertNode = CertNode.NextSibling;
  }
}
    public override SBXMLCore.TElXMLDOMElement SaveToXML(SBXMLCore.TElXMLDOMDocument Document, SBXMLCore.TElXMLCustomFormatter Formatter)
{
  SBXMLCore.TElXMLDOMElement __Result = null;
  TElXMLCertIDListV2 __with3 = this;
  int i = 0;
  __Result = base.SaveToXML( Document, Formatter) ;
  // The base call creates the element, then each entry is appended through the formatter in index
  // order.
  for (int stop = FCertIDs.Count - 1, __stop4 = stop; i <= __stop4; i += 1)
    SBXMLCore.TElXMLCustomFormatter.AppendElement( Formatter, __Result, __with3[i], Document) ;
  return __Result;
}
    /// <summary>
    /// Always records a SHA-1 digest, the 160-bit value from GetHashSHA1, with the xmldsig SHA-1
    /// URI. It returns the new index, or -1 for a null certificate.
    /// </summary>
    public int AddCertificate( TElX509Certificate ACertificate, short AXAdESVersion)
{
  int __Result = 0;
  TElXMLCertIDV2 CertID = null;
  if (ACertificate == null)
{
    __Result = -1;
    return __Result;
  }
  CertID = new TElXMLCertIDV2( AXAdESVersion) ;
  CertID.CertDigest.DigestMethod = "http://www.w3.org/2000/09/xmldsig#sha1";
  CertID.CertDigest.DigestValue = SBBufferUtils.__Global.DigestToBinary160(ACertificate.GetHashSHA1());
  __Result = FCertIDs.Add(CertID);
  return __Result;
}
    public int AddCertificate( TElX509Certificate ACertificate, short DigestMethod, short AXAdESVersion)
{
  int __Result = 0;
  TElXMLCertIDV2 CertID = null;
  SBHashFunction.TElHashFunction HashFunction = null;
  if (ACertificate == null)
{
    __Result = -1;
    return __Result;
  }
  CertID = new TElXMLCertIDV2( AXAdESVersion) ;
  try
{
    CertID.CertDigest.DigestMethod = SBXMLSec.__Global.DigestMethodToURI(DigestMethod);
    // Codes 1 and 0 use the certificate's SHA-1 and MD5 helpers. Any other code maps to a hash
    // algorithm, and that hash runs over the first CertificateSize bytes of CertificateBinary.
    if (DigestMethod == 1)
{
      CertID.CertDigest.DigestValue = SBBufferUtils.__Global.DigestToBinary160(ACertificate.GetHashSHA1());
    }
    else if (DigestMethod == 0)
{
      CertID.CertDigest.DigestValue = SBBufferUtils.__Global.DigestToBinary128(ACertificate.GetHashMD5());
    }
    else
{
      HashFunction = new SBHashFunction.TElHashFunction( SBXMLSec.__Global.DigestMethodToHashAlgorithm(DigestMethod), (SBCryptoProv.TElCustomCryptoProvider) null) ;
      try
{
        HashFunction.Update( ACertificate.CertificateBinary, 0, ACertificate.CertificateSize) ;
        CertID.CertDigest.DigestValue = HashFunction.Finish();
      }
      finally
{
        object tempObject3;
        tempObject3 = HashFunction;
        SBUtils.__Global.FreeAndNil(ref tempObject3);
        HashFunction = (SBHashFunction.TElHashFunction) tempObject3;
      }
    }
  }
  catch (System.Exception __exception)
{
    object tempObject4;
    tempObject4 = CertID;
    SBUtils.__Global.FreeAndNil(ref tempObject4);
    CertID = (TElXMLCertIDV2) tempObject4;
    throw;
  }
  __Result = FCertIDs.Add(CertID);
  return __Result;
}
    /// <summary>
    /// A linear scan using IsMatch gives the first matching index. It returns -1 for a null
    /// certificate or when nothing matches.
    /// </summary>
    public int HasCertificate( TElX509Certificate ACertificate)
{
  int __Result = 0;
  int i = 0;
  __Result = -1;
  if (ACertificate == null)
    return __Result;
  for (int stop = FCertIDs.Count - 1, __stop5 = stop; i <= __stop5; i += 1)
    if ((FCertIDs[i] as TElXMLCertIDV2).IsMatch( ACertificate))
{
      __Result = i;
      return __Result;
    }
  return __Result;
}
    public int Add( TElXMLCertIDV2 ACertID)
{
  int __Result = 0;
  // A null entry is rejected with -1; otherwise the list takes ownership and returns the new
  // index.
  if (ACertID != null)
    __Result = FCertIDs.Add(ACertID);
  else
    __Result = -1;
  return __Result;
}
    public void  Insert( int Index,  TElXMLCertIDV2 ACertID)
{
  FCertIDs.Insert(Index, ACertID) ;
}
    public void  Delete(int Index)
{
  // Frees the entry before removing its slot; an invalid index raises the same error as the
  // indexer.
  TElXMLCertIDListV2 __with6 = this;
  if (((Index >= 0) && (Index < Count)))
{
    (FCertIDs[Index] as TElXMLCertIDV2).Free() ;
    FCertIDs.RemoveAt(Index) ;
  }
  else
    throw new EElXMLAdESError( 724995, "Index out of bounds ({0})." , Index) ;
}
    public override void  Clear()
{
  int i = 0;
  base.Clear();
  // This guard lets Clear run safely after FCertIDs has been freed and set to nil.
  if (!SBUtils.__Global.IsAlive(FCertIDs))
    return;
  // Each entry is freed and its slot nulled before the list is emptied, so no freed object stays
  // reachable through the list.
  for (int stop = FCertIDs.Count - 1, __stop7 = stop; i <= __stop7; i += 1)
{
    (FCertIDs[i] as TElXMLCertIDV2).Free() ;
    FCertIDs[i] = null;
  }
  FCertIDs.Clear() ;
}
    public int Count
{
      get
{
        TElXMLCertIDListV2 __with8 = this;
        return __with8.GetCount();
      }
}
    /// <summary>
    /// The indexer is published under the name "CertIDs" and is range-checked by GetCertID.
    /// </summary>
    [System.Runtime.CompilerServices.IndexerName("CertIDs")]
    public TElXMLCertIDV2 this[int Index]
{
      get
{
        TElXMLCertIDListV2 __with9 = this;
        return __with9.GetCertID(Index);
      }
}
    public override TElXMLAdESElement.MetaClass GetMetaClass()
{
  return TElXMLCertIDListV2.MetaClass.Instance;
}
    /// <summary>
    /// A singleton factory for this class; the one- and two-argument Create overloads fall back to
    /// the default name and a false SupportedV141.
    /// </summary>
    new public class MetaClass  : TElXMLAdESElement.MetaClass
{
      public static readonly TElXMLCertIDListV2.MetaClass Instance;
      protected internal MetaClass()
{
}
      static MetaClass()
{
  Instance = new TElXMLCertIDListV2.MetaClass() ;
}
      public override System.Type ActualType()
{
  return typeof(TElXMLCertIDListV2);
}
      public object Create(short AVersion)
{
  return new TElXMLCertIDListV2( AVersion) ;
}
      public object Create(short AVersion, string AName)
{
  return new TElXMLCertIDListV2( AVersion, AName) ;
}
      public override object Create(short AVersion, string AName, bool SupportedV141)
{
  return new TElXMLCertIDListV2( AVersion, AName, SupportedV141) ;
}
}
  }
}
namespace SBXMLAdES
{
  /// <summary>
  /// Holds an explicit TElXMLSignaturePolicyId or the implied-policy flag; SaveToXML writes exactly
  /// one of the two.
  /// </summary>
  public class TElXMLSignaturePolicyIdentifier  : TElXMLAdESElement
  {
    protected internal TElXMLSignaturePolicyId FSignaturePolicyId;
    /// <summary>
    /// Defaults to true only when the version is 1, both in the constructor and after Clear.
    /// </summary>
    protected internal bool FSignaturePolicyImplied;
    protected internal override TElXMLAdESElement CreateInstance(short AVersion)
{
  TElXMLAdESElement __Result = null;
  __Result = new TElXMLSignaturePolicyIdentifier( AVersion) ;
  return __Result;
}
    protected internal TElXMLSignaturePolicyId GetSignaturePolicyId()
{
  TElXMLSignaturePolicyId __Result = null;
  TElXMLSignaturePolicyIdentifier __with10 = this;
  // Created on first read, so the SignaturePolicyId property never returns null.
  if (FSignaturePolicyId == null)
    FSignaturePolicyId = new TElXMLSignaturePolicyId( FVersion) ;
  __Result = FSignaturePolicyId;
  return __Result;
}
    protected internal void  SetSignaturePolicyImplied(bool Value)
{
  TElXMLSignaturePolicyIdentifier __with11 = this;
  FSignaturePolicyImplied = Value;
  // Turning the flag off makes sure a policy id exists to save. Turning it on keeps any existing
  // id, which SaveToXML then ignores.
  if ((!FSignaturePolicyImplied && !(FSignaturePolicyId != null)))
    FSignaturePolicyId = new TElXMLSignaturePolicyId( FVersion) ;
}
    public TElXMLSignaturePolicyIdentifier( short AVersion) : this( AVersion, "SignaturePolicyIdentifier", false)
{
}
    public TElXMLSignaturePolicyIdentifier( short AVersion, string AName) : this( AVersion, AName, false)
{
}
    public TElXMLSignaturePolicyIdentifier( short AVersion, string AName, bool SupportedV141) : base( AVersion, AName, SupportedV141)
{
  FSignaturePolicyImplied = AVersion == 1;
}
    public override void  Destroy()
{
  object tempObject;
  tempObject = FSignaturePolicyId;
  SBUtils.__Global.FreeAndNil(ref tempObject);
  FSignaturePolicyId = (TElXMLSignaturePolicyId) tempObject;
  base.Destroy();
}
    public override void  Assign(TElXMLAdESElement Source)
{
  TElXMLSignaturePolicyIdentifier __with12 = this;
  // The source must be a TElXMLSignaturePolicyIdentifier, or error 726275 is raised.
  if (!(Source is TElXMLSignaturePolicyIdentifier))
    throw new SBXMLDefs.EElXMLAdESError( 726275, "Invalid type cast") ;
  base.Assign( Source) ;
  FSignaturePolicyImplied = (Source as TElXMLSignaturePolicyIdentifier).FSignaturePolicyImplied;
  object tempObject2;
  tempObject2 = FSignaturePolicyId;
  SBUtils.__Global.FreeAndNil(ref tempObject2);
  FSignaturePolicyId = (TElXMLSignaturePolicyId) tempObject2;
  // The old id was freed just above, so the getter builds a fresh instance and copies into it; the
  // two objects do not share a policy id.
  if ((Source as TElXMLSignaturePolicyIdentifier).FSignaturePolicyId != null)
    __with12.SignaturePolicyId.Assign( (Source as TElXMLSignaturePolicyIdentifier).FSignaturePolicyId) ;
}
    public override void  Clear()
{
  base.Clear();
  object tempObject;
  tempObject = FSignaturePolicyId;
  SBUtils.__Global.FreeAndNil(ref tempObject);
  FSignaturePolicyId = (TElXMLSignaturePolicyId) tempObject;
  // Clear frees the policy id and resets the flag to its version default. For version 1 this makes
  // the element non-empty again.
  FSignaturePolicyImplied = FVersion == 1;
}
    public override bool IsEmpty()
{
  bool __Result = false;
  // Empty only when the flag is false and the id is missing or empty. For example, a version-1
  // object right after construction has the flag true, so IsEmpty returns false.
  __Result = ((FSignaturePolicyId != null ? FSignaturePolicyId.IsEmpty() : true) && !FSignaturePolicyImplied);
  return __Result;
}
    public override void  LoadFromXML(SBXMLCore.TElXMLDOMElement Element)
{
  TElXMLSignaturePolicyIdentifier __with13 = this;
  SBXMLCore.TElXMLDOMElement ChildElement = null;
  base.LoadFromXML( Element) ;
  // Children are looked up in FNamespaceURI, and a found SignaturePolicyId is loaded into the
  // lazily created id.
  ChildElement = SBXMLSec.__Global.FindChildElementXAdES(Element, "SignaturePolicyId", FNamespaceURI);
  if (ChildElement != null)
    __with13.SignaturePolicyId.LoadFromXML( ChildElement) ;
  ChildElement = SBXMLSec.__Global.FindChildElementXAdES(Element, "SignaturePolicyImplied", FNamespaceURI);
  // The flag comes only from whether a SignaturePolicyImplied child is present. When both children
  // appear, both are kept, but saving writes only the implied element.
  FSignaturePolicyImplied = ChildElement != null;
}
    public override SBXMLCore.TElXMLDOMElement SaveToXML(SBXMLCore.TElXMLDOMDocument Document, SBXMLCore.TElXMLCustomFormatter Formatter)
{
  SBXMLCore.TElXMLDOMElement __Result = null;
  SBXMLCore.TElXMLDOMElement ChildElement = null;
  __Result = base.SaveToXML( Document, Formatter) ;
  // The implied flag takes priority; in that case an empty SignaturePolicyImplied element is
  // written in FNamespaceURI instead of the policy id.
  if (!FSignaturePolicyImplied)
    SBXMLCore.TElXMLCustomFormatter.AppendElement( Formatter, __Result, FSignaturePolicyId, Document) ;
  else
{
    ChildElement = Document.CreateElementNS(FNamespaceURI, "SignaturePolicyImplied");
    SBXMLCore.TElXMLCustomFormatter.AppendElement( Formatter, __Result, ChildElement) ;
  }
  return __Result;
}
    public TElXMLSignaturePolicyId SignaturePolicyId
{
      get
{
        TElXMLSignaturePolicyIdentifier __with14 = this;
        return __with14.GetSignaturePolicyId();
      }
      set
{
        // Stores the given object as is; from then on this element frees it in Clear, Assign and
        // Destroy.
        FSignaturePolicyId = value;
      }
}
    public bool SignaturePolicyImplied
{
      get
{
        return FSignaturePolicyImplied;
      }
      set
{
        TElXMLSignaturePolicyIdentifier __with15 = this;
        __with15.SetSignaturePolicyImplied( value) ;
      }
}
    public override TElXMLAdESElement.MetaClass GetMetaClass()
{
  return TElXMLSignaturePolicyIdentifier.MetaClass.Instance;
}
    /// <summary>
    /// A singleton factory for this class, mirroring the list's MetaClass; the shorter Create
    /// overloads use the default name "SignaturePolicyIdentifier".
    /// </summary>
    new public class MetaClass  : TElXMLAdESElement.MetaClass
{
      public static readonly TElXMLSignaturePolicyIdentifier.MetaClass Instance;
      protected internal MetaClass()
{
}
      static MetaClass()
{
  Instance = new TElXMLSignaturePolicyIdentifier.MetaClass() ;
}
      public override System.Type ActualType()
{
  return typeof(TElXMLSignaturePolicyIdentifier);
}
      public object Create(short AVersion)
{
  return new TElXMLSignaturePolicyIdentifier( AVersion) ;
}
      public object Create(short AVersion, string AName)
{
  return new TElXMLSignaturePolicyIdentifier( AVersion, AName) ;
}
      public override object Create(short AVersion, string AName, bool SupportedV141)
{
  return new TElXMLSignaturePolicyIdentifier( AVersion, AName, SupportedV141) ;
}
}
  }
}
