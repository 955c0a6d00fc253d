/*
 * Keeps XAdES lists of encapsulated PKI data and of certified roles, each paired with a cache of
 * parsed X.509 certificates held at the same indices as the stored items. Adding a certificate
 * stores only its binary encoding. Reading a certificate back parses the stored bytes on first
 * access and caches the result. Insert and Delete shift the cache together with the main list, and
 * Clear and Destroy free the cached certificates. The CompleteCertificateRefsV2 element loads and
 * saves an Id attribute and a CertRefs list, and it also accepts bare Cert children when the
 * CertRefs wrapper is absent.
 */
using SBBaseClasses;
using SBLists;
using SBUtils;
using SBXMLDefs;
using SBXMLCore;
using SBX509;
namespace SBXMLAdES
{
    /// <summary>
    /// Each item's data can be read as a certificate, and FCerts caches these by index. The cache
    /// can be shorter than Count, and its slots stay null until read.
    /// </summary>
    public class TElXMLEncapsulatedX509Certificates : TElXMLEncapsulatedPKIDataList
    {
        protected internal ArrayList FCerts;

        /// <summary>
        /// Factory used by AddCertificate to build each new item. TElXMLCertifiedRolesList
        /// overrides it so that the same code produces certified-role items.
        /// </summary>
        protected internal virtual TElXMLEncapsulatedPKIData CreatePKIData(short AXAdESVersion)
        {
            TElXMLEncapsulatedPKIData result = new TElXMLEncapsulatedPKIData(AXAdESVersion);
            return result;
        }

        /// <summary>
        /// Bounds are checked against Count, the stored items, not against the cache. Example: with
        /// Count 3, FCerts empty and Index 2, the cache is padded to three nulls, item 2's Data is
        /// parsed, and the certificate is stored in slot 2 and returned.
        /// </summary>
        protected internal TElX509Certificate GetCertificate(int Index)
        {
            if ((Index < 0) || (Index >= Count))
                throw new EElXMLAdESError(724995, "Index out of bounds ({0}).", Index);
            if (Index >= FCerts.Count)
            {
                while (Index >= FCerts.Count)
                    FCerts.Add(null);
            }
            TElX509Certificate result = FCerts[Index] as TElX509Certificate;
            if (result == null)
            {
                TElXMLEncapsulatedPKIData pkiData = GetPKIData(Index);
                TElX509Certificate x509Cert = new TElX509Certificate((TSBComponentBase)null);
                try
                {
                    // Null Data is passed with length 0 instead of failing on the Length read, so
                    // the outcome depends on LoadFromBuffer.
                    x509Cert.LoadFromBuffer(pkiData.Data, 0, pkiData.Data != null ? pkiData.Data.Length : 0);
                    FCerts[Index] = x509Cert;
                    result = x509Cert;
                }
                catch (System.Exception)
                {
                    object certObj = x509Cert;
                    SBUtils.__Global.FreeAndNil(ref certObj);
                    x509Cert = (TElX509Certificate)certObj;
                    throw;
                }
            }
            return result;
        }

        #region Public properties

        /// <summary>
        /// Contains certificates at respective indices.
        /// </summary>
        [System.Runtime.CompilerServices.IndexerName("Certificates")]
        public TElX509Certificate this[int Index]
        {
            get
            {
                return GetCertificate(Index);
            }
        }

        #endregion
        public TElXMLEncapsulatedX509Certificates() : base()
        {
            FCerts = new ArrayList();
        }
        
        
        /// <summary>
        /// Clear runs first so the cached certificates are freed while FCerts still exists. Only
        /// then is the list itself released.
        /// </summary>
        public override void Destroy()
        {
            Clear();
            object certsObj = FCerts;
            SBUtils.__Global.FreeAndNil(ref certsObj);
            FCerts = (ArrayList)certsObj;
            base.Destroy();
        }
        
        /// <summary>
        /// Only ACert's CertificateBinary is stored and the cache is not filled, so a later read
        /// parses a separate certificate object rather than returning ACert. Encoding is set to 1
        /// for any version other than 1; for version 1 it keeps whatever CreatePKIData gave it.
        /// </summary>
        public int AddCertificate(TElX509Certificate ACert, short AXAdESVersion)
        {
            int Result = 0;
            byte[] certBinary;
            TElXMLEncapsulatedPKIData pkidata;
            certBinary = ACert.CertificateBinary;
            pkidata = CreatePKIData(AXAdESVersion);
            pkidata.Data = certBinary;
            if (AXAdESVersion != 1)
            {
                pkidata.Encoding = 1;
            }
            Result = Add(pkidata);
            
            return Result;
        }
        
        /// <summary>
        /// The cache is shifted only when Index falls inside it. Example: with FCerts.Count 2,
        /// inserting at 1 puts null at 1 and moves old slot 1 to 2. Inserting past the cache needs
        /// no shift, because GetCertificate pads as needed.
        /// </summary>
        public new void Insert(int Index, TElXMLEncapsulatedPKIData APKIData)
        {
            base.Insert(Index, APKIData);
            if (Index < FCerts.Count)
                FCerts.Insert(Index, null);
        }
        
        /// <summary>
        /// Any cached certificate at Index is freed before its slot is removed, which keeps later
        /// slots aligned with their items.
        /// </summary>
        public new void Delete(int Index)
        {
            base.Delete(Index);
            if (Index < FCerts.Count)
            {
                if (SBUtils.__Global.IsAlive(FCerts[Index]))
                    (FCerts[Index] as TElX509Certificate).Free();
                FCerts.RemoveAt(Index);
            }
        }
        
        /// <summary>
        /// Once FCerts is no longer alive, the guard limits Clear to the base list.
        /// </summary>
        public override void Clear()
        {
            base.Clear();
            if (!SBUtils.__Global.IsAlive(FCerts))
                return;
            for (int i = 0; i <= FCerts.Count - 1; ++i)
            {
                if (SBUtils.__Global.IsAlive(FCerts[i]))
                {
                    (FCerts[i] as TElX509Certificate).Free();
                    FCerts[i] = null;
                }
            }
            FCerts.Clear();
        }
    }
    
    /// <summary>
    /// Same caching behaviour as the base class. The only difference is that added items are
    /// TElXMLCertifiedRole objects.
    /// </summary>
    public class TElXMLCertifiedRolesList : TElXMLEncapsulatedX509Certificates
    {
        protected internal override TElXMLEncapsulatedPKIData CreatePKIData(short AXAdESVersion)
        {
            TElXMLEncapsulatedPKIData result = new TElXMLCertifiedRole(AXAdESVersion);
            return result;
        }
        public TElXMLCertifiedRolesList() : base()
        {
        }
    }
    
    /// <summary>
    /// Holds its own list of TElXMLCertifiedRoleV2 items rather than inheriting a PKI data list.
    /// The list frees its roles in Delete and Clear, so roles added to it belong to it. FCerts
    /// caches certificates parsed from each role's X509AttributeCertificate.
    /// </summary>
    public class TElXMLCertifiedRolesListV2 : TSBDisposableBase
    {
        protected internal ArrayList FCertifiedRoles;
        protected internal ArrayList FCerts;

        protected internal int GetCount()
        {
            int result = FCertifiedRoles.Count;
            return result;
        }

        protected internal TElXMLCertifiedRoleV2 GetCertifiedRole(int Index)
        {
            TElXMLCertifiedRoleV2 result;
            if ((Index >= 0) && (Index < Count))
                result = FCertifiedRoles[Index] as TElXMLCertifiedRoleV2;
            else
                throw new EElXMLAdESError(724995, "Index out of bounds ({0}).", Index);
            return result;
        }
        
        /// <summary>
        /// Returns null when the role has no attribute certificate or it is empty. That null is
        /// stored in the cache slot, so the role is checked again on every call.
        /// </summary>
        protected internal TElX509Certificate GetCertificate(int Index)
        {
            if ((Index < 0) || (Index >= Count))
                throw new EElXMLAdESError(724995, "Index out of bounds ({0}).", Index);
            // The cache is padded with nulls up to Index. It is kept in step by index: Insert
            // and Delete shift FCerts along with FCertifiedRoles.
            if (Index >= FCerts.Count)
            {
                while (Index >= FCerts.Count)
                    FCerts.Add(null);
            }
            TElX509Certificate result = FCerts[Index] as TElX509Certificate;
            if (result == null)
            {
                TElXMLCertifiedRoleV2 certifiedRole = GetCertifiedRole(Index);
                if ((certifiedRole.FX509AttributeCertificate != null) && !certifiedRole.FX509AttributeCertificate.IsEmpty())
                {
                    TElX509Certificate x509Cert = new TElX509Certificate((TSBComponentBase)null);
                    try
                    {
                        x509Cert.LoadFromBuffer(certifiedRole.FX509AttributeCertificate.Data, 0, certifiedRole.FX509AttributeCertificate.Data != null ? certifiedRole.FX509AttributeCertificate.Data.Length : 0);
                        FCerts[Index] = x509Cert;
                        result = x509Cert;
                    }
                    catch (System.Exception)
                    {
                        object certObj = x509Cert;
                        SBUtils.__Global.FreeAndNil(ref certObj);
                        x509Cert = (TElX509Certificate)certObj;
                        throw;
                    }
                }
            }
            return result;
        }

        #region Public properties

        public int Count
        {
            get
            {
                return GetCount();
            }
        }
        
        /// <summary>
        /// Contains certified roles with respective indices.
        /// </summary>
        [System.Runtime.CompilerServices.IndexerName("CertifiedRoles")]
        public TElXMLCertifiedRoleV2 this[int Index]
        {
            get
            {
                return GetCertifiedRole(Index);
            }
        }
        
        /// <summary>
        /// Contains certificates of certified roles with respective indices.
        /// </summary>
        public TElX509Certificate get_Certificates(int Index)
        {
            return GetCertificate(Index);
        }

        #endregion
        public TElXMLCertifiedRolesListV2() : base()
        {
            FCertifiedRoles = new ArrayList();
            FCerts = new ArrayList();
        }
        
        
        public override void Destroy()
        {
            Clear();
            object listObj = FCertifiedRoles;
            SBUtils.__Global.FreeAndNil(ref listObj);
            FCertifiedRoles = (ArrayList)listObj;
            listObj = FCerts;
            SBUtils.__Global.FreeAndNil(ref listObj);
            FCerts = (ArrayList)listObj;
            base.Destroy();
        }
        
        /// <summary>
        /// Each source role is copied into a new role built with AVersion, so the two lists share
        /// no role objects. Cached certificates are not copied and are parsed again on demand.
        /// </summary>
        public void Assign(TElXMLCertifiedRolesListV2 Source, short AVersion)
        {
            Clear();
            for (int i = 0; i <= Source.FCertifiedRoles.Count - 1; ++i)
            {
                TElXMLCertifiedRoleV2 certifiedRole = new TElXMLCertifiedRoleV2(AVersion);
                certifiedRole.Assign(Source.FCertifiedRoles[i] as TElXMLCertifiedRoleV2);
                FCertifiedRoles.Add(certifiedRole);
            }
        }
        
        /// <summary>
        /// Unlike the base class, Encoding is set to 1 here for every version. The new role is
        /// handed to Add, which stores it unless it is null.
        /// </summary>
        public int AddCertificate(TElX509Certificate ACert, short AXAdESVersion)
        {
            int Result = 0;
            byte[] certBinary;
            TElXMLCertifiedRoleV2 certRole;
            certBinary = ACert.CertificateBinary;
            certRole = new TElXMLCertifiedRoleV2(AXAdESVersion);
            certRole.X509AttributeCertificate.Data = certBinary;
            certRole.X509AttributeCertificate.Encoding = 1;
            Result = Add(certRole);
            
            return Result;
        }
        
        /// <summary>
        /// A null role adds nothing and returns -1. Otherwise the result is the new last index from
        /// ArrayList.Add, and the list then owns the role.
        /// </summary>
        public int Add(TElXMLCertifiedRoleV2 ARole)
        {
            int Result;
            if (ARole != null)
            {
                Result = FCertifiedRoles.Add(ARole);
            }
            else
            {
                Result = -1;
            }
            return Result;
        }
        
        /// <summary>
        /// The index is checked only by ArrayList.Insert, which accepts 0 to Count. The cache is
        /// shifted, as in the base class, only when Index lies inside it.
        /// </summary>
        public void Insert(int Index, TElXMLCertifiedRoleV2 ARole)
        {
            FCertifiedRoles.Insert(Index, ARole);
            if (Index < FCerts.Count)
                FCerts.Insert(Index, null);
        }
        
        /// <summary>
        /// The role is freed before it is removed. The matching cache slot is then freed and
        /// removed, so the following indices stay paired.
        /// </summary>
        public void Delete(int Index)
        {
            if ((Index >= 0) && (Index < Count))
            {
                (FCertifiedRoles[Index] as TElXMLCertifiedRoleV2).Free();
                FCertifiedRoles.RemoveAt(Index);
                if (Index < FCerts.Count)
                {
                    if (SBUtils.__Global.IsAlive(FCerts[Index]))
                        (FCerts[Index] as TElX509Certificate).Free();
                    FCerts.RemoveAt(Index);
                }
            }
            else
                throw new EElXMLAdESError(724995, "Index out of bounds ({0}).", Index);
        }
        
        /// <summary>
        /// Every stored role is freed here, and each cached certificate is freed if alive. Each
        /// list is checked with IsAlive before use.
        /// </summary>
        public virtual void Clear()
        {
            if (SBUtils.__Global.IsAlive(FCertifiedRoles))
            {
                for (int i = 0; i <= FCertifiedRoles.Count - 1; ++i)
                {
                    (FCertifiedRoles[i] as TElXMLCertifiedRoleV2).Free();
                    FCertifiedRoles[i] = null;
                }
                FCertifiedRoles.Clear();
            }
            if (SBUtils.__Global.IsAlive(FCerts))
            {
                for (int i = 0; i <= FCerts.Count - 1; ++i)
                {
                    if (SBUtils.__Global.IsAlive(FCerts[i]))
                    {
                        (FCerts[i] as TElX509Certificate).Free();
                        FCerts[i] = null;
                    }
                }
                FCerts.Clear();
            }
        }
    }
    
    public class TElXMLSignedAssertionsList : TElXMLAnyTypeList
    {
        public TElXMLSignedAssertionsList() : base()
        {
        }
    }
    
    /// <summary>
    /// Element for CompleteCertificateRefsV2, holding an optional Id and a TElXMLCertIDListV2 of
    /// certificate references.
    /// </summary>
    public class TElXMLCompleteCertificateRefsV2 : TElXMLAdESElement
    {
        protected internal override TElXMLAdESElement CreateInstance(short AVersion)
        {
            TElXMLAdESElement result = new TElXMLCompleteCertificateRefsV2(AVersion);
            return result;
        }

        /// <summary>
        /// Metaclass that creates this element type by version and name. Instance is a single
        /// shared object built once in the static constructor.
        /// </summary>
        public new class MetaClass : TElXMLAdESElement.MetaClass
        {
            public static readonly MetaClass Instance;
            protected internal MetaClass() : base()
            {
            }
            
            static MetaClass()
            {
                Instance = new MetaClass();
            }
            
            public override System.Type ActualType()
            {
                return typeof(TElXMLCompleteCertificateRefsV2);
            }
            public new object @new(short AVersion)
            {
                return new TElXMLCompleteCertificateRefsV2(AVersion);
            }
            public new object @new(short AVersion, string AName)
            {
                return new TElXMLCompleteCertificateRefsV2(AVersion, AName);
            }
            public override object Create(short AVersion, string AName, bool SupportedV141)
            {
                return new TElXMLCompleteCertificateRefsV2(AVersion, AName, SupportedV141);
            }
        }

        public TElXMLCompleteCertificateRefsV2(short AVersion) : this(AVersion, "CompleteCertificateRefsV2")
        {
        }
        public TElXMLCompleteCertificateRefsV2(short AVersion, string AName) : this(AVersion, AName, true)
        {
        }
        /// <summary>
        /// The CertRefs child list is created with the same version and a fixed element name. ID
        /// starts as EmptyXMLString.
        /// </summary>
        public TElXMLCompleteCertificateRefsV2(short AVersion, string AName, bool SupportedV141) : base(AVersion, AName, SupportedV141)
        {
            FCertRefs = new TElXMLCertIDListV2(AVersion, "CertRefs", true);
            FID = SBXMLDefs.__Global.EmptyXMLString;
        }
        
        
        /// <summary>
        /// FCertRefs is released here, so IsEmpty and Clear must not run on FCertRefs after
        /// Destroy.
        /// </summary>
        public override void Destroy()
        {
            object certRefsObj = FCertRefs;
            SBUtils.__Global.FreeAndNil(ref certRefsObj);
            FCertRefs = (TElXMLCertIDListV2)certRefsObj;
            SBUtils.__Global.ReleaseString(ref FID);
            base.Destroy();
        }
        
        /// <summary>
        /// Copying is not supported, and every call throws.
        /// </summary>
        public override void Assign(TElXMLAdESElement Source)
        {
            throw new EElXMLAdESError("Not implemented");
        }
        
        /// <summary>
        /// The CertRefs list object is kept and only emptied, so the CertRefs property keeps
        /// returning the same list.
        /// </summary>
        public override void Clear()
        {
            base.Clear();
            FID = SBXMLDefs.__Global.EmptyXMLString;
            if (SBUtils.__Global.IsAlive(FCertRefs))
            {
                FCertRefs.Clear();
            }
        }
        
        /// <summary>
        /// True only when ID is null or has length 0 and there are no references.
        /// </summary>
        public override bool IsEmpty()
        {
            bool Result = (FID == null ? 0 : FID.Length) == 0 && (FCertRefs.Count == 0);
            return Result;
        }
        
        /// <summary>
        /// The Id attribute is read first. A CertRefs child in this element's namespace is
        /// preferred; if none exists, direct children are scanned instead. In that scan, DOM
        /// element nodes (NodeType 1) with local name Cert are taken whatever their namespace.
        /// Parsed references are appended to whatever FCertRefs already holds.
        /// </summary>
        public override void LoadFromXML(TElXMLDOMElement Element)
        {
            TElXMLDOMElement certRefsEl;
            TElXMLDOMNode curEl;
            TElXMLCertIDV2 certIdV2;
            base.LoadFromXML(Element);
            FID = Element["Id"];
            certRefsEl = SBXMLSec.__Global.FindChildElementXAdES(Element, "CertRefs", FNamespaceURI);
            if (certRefsEl != null)
            {
                FCertRefs.LoadFromXML(certRefsEl);
            }
            else
            {
                for (curEl = Element.FirstChild; curEl != null; curEl = curEl.NextSibling)
                    if ((int)curEl.NodeType == 1 && curEl.LocalName == "Cert")
                    {
                        certIdV2 = new TElXMLCertIDV2(FVersion);
                        try
                        {
                            certIdV2.LoadFromXML(curEl as TElXMLDOMElement);
                            FCertRefs.Add(certIdV2);
                        }
                        catch (System.Exception)
                        {
                            object certIdObj = certIdV2;
                            SBUtils.__Global.FreeAndNil(ref certIdObj);
                            certIdV2 = (TElXMLCertIDV2)certIdObj;
                            throw;
                        }
                    }
            }
        }
        
        /// <summary>
        /// Id is written only when non-empty. The CertRefs wrapper is always appended, even when it
        /// is empty, so input that used bare Cert children is saved in the wrapper form.
        /// </summary>
        public override TElXMLDOMElement SaveToXML(TElXMLDOMDocument Document, TElXMLCustomFormatter Formatter)
        {
            TElXMLDOMElement Result, certRefsEl;
            Result = base.SaveToXML(Document, Formatter);
            if (FID != null && FID.Length > 0)
                Result["Id"] = FID;
            certRefsEl = FCertRefs.SaveToXML(Document, Formatter);
            TElXMLCustomFormatter.AppendElement(Formatter, Result, certRefsEl);
            return Result;
        }
        
        #region Fields

        /// <summary>
        /// Contains the XML element ID attribute value.
        /// </summary>
        public string ID
        {
            get
            {
                return FID;
            }
            set
            {
                FID = value;
            }
        }

        /// <summary>
        /// ID is public and writable through the property. FCertRefs is created in the constructor
        /// and replaced only by Destroy.
        /// </summary>
        protected internal string FID;
        protected internal TElXMLCertIDListV2 FCertRefs;

        /// <summary>
        /// Contains list of the certificate identifiers for verifying XAdES signature.
        /// </summary>
        public TElXMLCertIDListV2 CertRefs
        {
            get
            {
                return FCertRefs;
            }
        }
        
        /// <summary>
        /// Returns the shared MetaClass.Instance, so every object of this type reports the same
        /// metaclass.
        /// </summary>
        public override TElXMLAdESElement.MetaClass GetMetaClass()
        {
            return TElXMLCompleteCertificateRefsV2.MetaClass.Instance;
        }
        #endregion
    }
}
