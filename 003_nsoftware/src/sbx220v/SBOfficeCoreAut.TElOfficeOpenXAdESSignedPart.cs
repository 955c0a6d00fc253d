/*
 * Records one signed part or entry of an Office signature: its index, canonicalization and digest
 * methods, digest value, URI, content type, relationship flag and a validity value. Each Load
 * method first calls Reset and then copies only the fields its source type provides, so the rest
 * keep the Reset defaults. Getters expose the fields; the canonicalization method is limited to 0
 * through 7 and the digest method is turned into a hash algorithm name. OfficeSignedPartList
 * creates and returns OfficeSignedPart elements by index.
 */
using System.Collections;
using System.Collections.Generic;
using SBUtils;
using SBStrUtils;
using SBASN1Tree;
using SBAsymmetricKeyMaterial;
using SBPointer;
using SBXMLCrypt;
using SBXMLOffice;
using SBOpenOffice;
using SBOfficeCore;
using SBOfficeXMLCore;
using SBOfficeBase;
using SBOfficeXmlBase;
using SBOfficeXAdES;
using SBXMLDefs;
using SBX509;
using SBXmlUtils;
using SBXMLSec;
using SBOfficeSecurity;
using ECA33A73E09D20A6BFD9B3F00CE34E5E2BE45EE144C927EE06DFBE5D68019882E;
#pragma warning disable 0219
#pragma warning disable 0414
namespace sbx220v
{
    [RZ("OfficeSignedPart", 4354, "")]
    public class OfficeSignedPart : ZH
    {
        public int index;
        public short canonicalizationMethod;
        public short digestMethod;
        /// <summary>
        /// Neither Reset nor any Load method sets this, so it stays null on a new part until
        /// written directly. CM copies the array reference, not its contents.
        /// </summary>
        public byte[] digestValue;
        public string uri;
        public string contentType;
        public bool isRelationshipPart;
        public int signatureValidity;
        public void LoadFromOpenXmlPart(SBOfficeSecurity.TElOfficeOpenXMLSignedPart part)
        {
            OfficeSignedPart self = this;
            self.Reset();
            self.canonicalizationMethod = part.CanonicalizationMethod;
            self.digestMethod = part.DigestMethod;
            self.uri = part.URI;
            self.contentType = part.ContentType;
            self.isRelationshipPart = part.IsRelationshipPart;
        }

        /// <summary>
        /// Binary entries supply no canonicalization method or relationship flag, so those stay 0
        /// and false from Reset.
        /// </summary>
        public void LoadFromBinaryEntry(SBOfficeSecurity.TElOfficeBinarySignedEntry entry)
        {
            OfficeSignedPart self = this;
            self.Reset();
            self.digestMethod = entry.DigestMethod;
            self.uri = entry.Path;
            self.contentType = entry.ContentType;
        }

        /// <summary>
        /// Only the digest method and path are taken here. contentType stays empty and
        /// canonicalizationMethod stays 0.
        /// </summary>
        public void LoadFromOpenOfficeEntry(SBOfficeSecurity.TElOpenOfficeSignedEntry entry)
        {
            OfficeSignedPart self = this;
            self.Reset();
            self.digestMethod = entry.DigestMethod;
            self.uri = entry.Path;
        }

        /// <summary>
        /// These defaults are used by the constructor and by every Load method. They are index 0,
        /// canonicalization 0, digest method 3, empty uri and content type, no relationship part
        /// and signatureValidity 1.
        /// </summary>
        public void Reset()
        {
            this.index = 0;
            this.canonicalizationMethod = 0;
            this.digestMethod = 3;
            this.uri = "";
            this.contentType = "";
            this.isRelationshipPart = false;
            this.signatureValidity = 1;
        }

        public override ZH sp()
        {
            return (ZH)new OfficeSignedPart();
        }

        /// <summary>
        /// ZS.O is called for a source of another type, then all eight fields are copied. base.CM
        /// is not called here.
        /// </summary>
        public override void CM(ZH source)
        {
            if (!((object)source is OfficeSignedPart)) ZS.O();
            this.index = ((object)source as OfficeSignedPart).index;
            this.canonicalizationMethod = ((object)source as OfficeSignedPart).canonicalizationMethod;
            this.digestMethod = ((object)source as OfficeSignedPart).digestMethod;
            this.digestValue = ((object)source as OfficeSignedPart).digestValue;
            this.uri = ((object)source as OfficeSignedPart).uri;
            this.contentType = ((object)source as OfficeSignedPart).contentType;
            this.isRelationshipPart = ((object)source as OfficeSignedPart).isRelationshipPart;
            this.signatureValidity = ((object)source as OfficeSignedPart).signatureValidity;
        }

        [System.Runtime.CompilerServices.SpecialName]
        public int ReadIndex()
        {
            OfficeSignedPart self = this;
            return self.GetIndex();
        }

        public int GetIndex()
        {
            return this.index;
        }

        [Zp("XMLCanonicalizationMethod")]
        public int CanonicalizationMethod
        {
            get
            {
                OfficeSignedPart self = this;
                return self.GetCanonicalizationMethod();
            }
        }

        /// <summary>
        /// Values 0 through 7 come back unchanged and anything else becomes 0. For example, a
        /// stored 5 gives 5 and a stored 9 gives 0.
        /// </summary>
        public int GetCanonicalizationMethod()
        {
            switch (this.canonicalizationMethod)
            {
            case 0:
                return 0;
            case 1:
                return 1;
            case 2:
                return 2;
            case 3:
                return 3;
            case 4:
                return 4;
            case 5:
                return 5;
            case 6:
                return 6;
            case 7:
                return 7;
            default:
                return 0;
            }
        }

        /// <summary>
        /// Maps digestMethod through SBXMLSec DigestMethodToHashAlgorithm, then converts the result
        /// with dVZ.Wr.
        /// </summary>
        public string GetHashAlgorithm()
        {
            return dVZ.Wr(SBXMLSec.__Global.DigestMethodToHashAlgorithm(this.digestMethod));
        }

        public string GetUri()
        {
            return this.uri;
        }

        public string GetContentType()
        {
            return this.contentType;
        }

        public bool GetIsRelationshipPart()
        {
            return this.isRelationshipPart;
        }

        [Zp("SignatureValidity")]
        public int SignatureValidity
        {
            get
            {
                OfficeSignedPart self = this;
                return self.GetSignatureValidity();
            }
        }

        public int GetSignatureValidity()
        {
            return this.signatureValidity;
        }

        /// <summary>
        /// Starts from the Reset defaults, so a part built without a Load method already has digest
        /// method 3 and validity 1.
        /// </summary>
        public OfficeSignedPart() : base()
        {
            OfficeSignedPart self = this;
            self.Reset();
        }

        public override void sG()
        {
            base.sG();
        }
    }

    /// <summary>
    /// sl builds an empty list, sv a new OfficeSignedPart, and GetPart casts Q's result at index.
    /// </summary>
    [Zd("OfficeSignedPartList", "OfficeSignedPart")]
    public class OfficeSignedPartList : ZC, System.Collections.IList
    {
        public override ZC sl()
        {
            return (ZC)new OfficeSignedPartList();
        }

        public override ZH sv()
        {
            return (ZH)new OfficeSignedPart();
        }

        public OfficeSignedPart GetPart(int index)
        {
            OfficeSignedPartList self = this;
            return (OfficeSignedPart)self.Q(index);
        }

        public OfficeSignedPartList() : base()
        {
        }

        public override void sG()
        {
            base.sG();
        }

        /// <summary>
        /// For a source list of another type, ZS.O is called before base.CG.
        /// </summary>
        public override void CG(ZC source)
        {
            if (!((object)source is OfficeSignedPartList)) ZS.O();
            base.CG(source);
        }
    }
}
