/*
 * Describes one Office signature as a set of named values and keeps a typed list of them.
 * OfficeSignature holds its own flags, an expire time, an id, a signature line index and a
 * TElOfficeXMLSignatureInfoV1 object. Cp, Cl and CY route the same sixteen names to those fields
 * or to the info object, converting through ZE.LR.g(), and pass any other name to the base class.
 * rC and the constructor set defaults, CM copies another instance, and sG hands the info object to
 * ZS.sh. OfficeSignatureList creates and returns OfficeSignature elements by index.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using SBUtils;
using SBStrUtils;
using SBX509;
using SBASN1Tree;
using SBAsymmetricKeyMaterial;
using SBPointer;
using SBXMLOffice;
using SBOfficeCore;
using SBOfficeXMLCore;
using SBOfficeBase;
using SBOfficeXmlBase;
using SBOfficeXAdES;
using SBXMLDefs;
using SBASN1;
using SBPKCS7;
using SBWinCrypt;
using SBCustomCertStorage;
using SBPDF;
using SBOfficeSecurity;
using ECA33A73E09D20A6BFD9B3F00CE34E5E2BE45EE144C927EE06DFBE5D68019882E;
#pragma warning disable 0219
#pragma warning disable 0414
namespace sbx220v
{
    [RZ("OfficeSignature", 4353, "")]
    public class OfficeSignature : uM
    {
        /// <summary>
        /// SetSignatureType keeps this in the range 0 to 5. It is separate from
        /// signatureInfo.SignatureType, which the SignatureInfoSignatureType name reads and writes
        /// with no range check.
        /// </summary>
        protected internal int signatureType;
        protected internal bool documentSigned;
        protected internal bool signatureInfoSigned;
        protected internal bool corePropertiesSigned;
        protected internal DateTime expireTime;
        /// <summary>
        /// Created once in the constructor and then reused: rC clears it and CM assigns into it, so
        /// the reference stays the same until sG.
        /// </summary>
        protected internal SBOfficeXMLCore.TElOfficeXMLSignatureInfoV1 signatureInfo;
        protected internal string signatureId;
        protected internal int signatureLineIndex;
        /// <summary>
        /// Returns true when base.Cp does, or when ZS.H matches name against any of the sixteen
        /// names that Cl and CY also handle. A name added to one of these three methods has to be
        /// added to the other two.
        /// </summary>
        protected internal override bool Cp(string name)
        {
            return !(!(!(!(!(!(!(!(!(!(!(!(!(!(!(!base.Cp(name) ? ZS.H(name, "SignatureInfoIncluded") : true) ? ZS.H(name, "SignatureInfoText") : true) ? ZS.H(name, "SignatureInfoComments") : true) ? ZS.H(name, "SignatureInfoDelegateSuggestedSigner") : true) ? ZS.H(name, "SignatureInfoDelegateSuggestedSigner2") : true) ? ZS.H(name, "SignatureInfoDelegateSuggestedSignerEmail") : true) ? ZS.H(name, "SignatureInfoImage") : true) ? ZS.H(name, "SignatureInfoValidLnImage") : true) ? ZS.H(name, "SignatureInfoInvalidLnImage") : true) ? ZS.H(name, "SignatureInfoSignatureType") : true) ? ZS.H(name, "SignatureInfoAddress1") : true) ? ZS.H(name, "SignatureInfoAddress2") : true) ? ZS.H(name, "SignatureId") : true) ? ZS.H(name, "SignatureLineIndex") : true) ? ZS.H(name, "SignTime") : true) ? ZS.H(name, "ExpireTime") : true;
        }

        /// <summary>
        /// SignTime reads the inherited eag field and ExpireTime reads expireTime, and ZS.sD turns
        /// both into text first. Address1 and Address2 come from signatureInfo.SignatureInfoV2.
        /// </summary>
        protected internal override string Cl(string name)
        {
            if (ZS.H(name, "SignatureInfoIncluded")) return ZE.LR.g().so(this.signatureInfo.Included); else if (ZS.H(name, "SignatureInfoText")) return ZE.LR.g().so(this.signatureInfo.SignatureText); else if (ZS.H(name, "SignatureInfoComments")) return ZE.LR.g().so(this.signatureInfo.SignatureComments); else if (ZS.H(name, "SignatureInfoDelegateSuggestedSigner")) return ZE.LR.g().so(this.signatureInfo.DelegateSuggestedSigner); else if (ZS.H(name, "SignatureInfoDelegateSuggestedSigner2")) return ZE.LR.g().so(this.signatureInfo.DelegateSuggestedSigner2); else if (ZS.H(name, "SignatureInfoDelegateSuggestedSignerEmail")) return ZE.LR.g().so(this.signatureInfo.DelegateSuggestedSignerEmail); else if (ZS.H(name, "SignatureInfoImage")) return ZE.LR.g().so(this.signatureInfo.SignatureImage); else if (ZS.H(name, "SignatureInfoValidLnImage")) return ZE.LR.g().so(this.signatureInfo.ValidSignatureLnImage); else if (ZS.H(name, "SignatureInfoInvalidLnImage")) return ZE.LR.g().so(this.signatureInfo.InvalidSignatureLnImage); else if (ZS.H(name, "SignatureInfoSignatureType")) return ZE.LR.g().so((long)this.signatureInfo.SignatureType); else if (ZS.H(name, "SignatureInfoAddress1")) return ZE.LR.g().so(this.signatureInfo.SignatureInfoV2.Address1); else if (ZS.H(name, "SignatureInfoAddress2")) return ZE.LR.g().so(this.signatureInfo.SignatureInfoV2.Address2); else if (ZS.H(name, "SignatureId")) return ZE.LR.g().so(this.signatureId); else if (ZS.H(name, "SignatureLineIndex")) return ZE.LR.g().so((long)this.signatureLineIndex); else if (ZS.H(name, "SignTime")) return ZE.LR.g().so(ZS.sD(this.eag)); else if (ZS.H(name, "ExpireTime")) return ZE.LR.g().so(ZS.sD(this.expireTime)); else
                return base.Cl(name);
        }

        /// <summary>
        /// Mirrors Cl. Text is converted with X, images with F, SignatureInfoIncluded with g and
        /// the two integers with K, while times go through ZS.sk. SignatureLineIndex is stored
        /// without a range check.
        /// </summary>
        protected internal override void CY(string name, string value)
        {
            if (ZS.H(name, "SignatureInfoIncluded")) this.signatureInfo.Included = ZE.LR.g().g(value); else if (ZS.H(name, "SignatureInfoText")) this.signatureInfo.SignatureText = ZE.LR.g().X(value); else if (ZS.H(name, "SignatureInfoComments")) this.signatureInfo.SignatureComments = ZE.LR.g().X(value); else if (ZS.H(name, "SignatureInfoDelegateSuggestedSigner")) this.signatureInfo.DelegateSuggestedSigner = ZE.LR.g().X(value); else if (ZS.H(name, "SignatureInfoDelegateSuggestedSigner2")) this.signatureInfo.DelegateSuggestedSigner2 = ZE.LR.g().X(value); else if (ZS.H(name, "SignatureInfoDelegateSuggestedSignerEmail")) this.signatureInfo.DelegateSuggestedSignerEmail = ZE.LR.g().X(value); else if (ZS.H(name, "SignatureInfoImage")) this.signatureInfo.SignatureImage = ZE.LR.g().F(value); else if (ZS.H(name, "SignatureInfoValidLnImage")) this.signatureInfo.ValidSignatureLnImage = ZE.LR.g().F(value); else if (ZS.H(name, "SignatureInfoInvalidLnImage")) this.signatureInfo.InvalidSignatureLnImage = ZE.LR.g().F(value); else if (ZS.H(name, "SignatureInfoSignatureType")) this.signatureInfo.SignatureType = ZE.LR.g().K(value); else if (ZS.H(name, "SignatureInfoAddress1")) this.signatureInfo.SignatureInfoV2.Address1 = ZE.LR.g().X(value); else if (ZS.H(name, "SignatureInfoAddress2")) this.signatureInfo.SignatureInfoV2.Address2 = ZE.LR.g().X(value); else if (ZS.H(name, "SignatureId")) this.signatureId = ZE.LR.g().X(value); else if (ZS.H(name, "SignatureLineIndex")) this.signatureLineIndex = ZE.LR.g().K(value); else if (ZS.H(name, "SignTime")) this.eag = ZS.sk(ZE.LR.g().X(value)); else if (ZS.H(name, "ExpireTime")) this.expireTime = ZS.sk(ZE.LR.g().X(value)); else
                base.CY(name, value);
        }

        /// <summary>
        /// One default differs from the constructor: documentSigned becomes false here, while a new
        /// instance starts with it true. signatureInfo is cleared and Included set back to true,
        /// signatureId becomes #auto and signatureLineIndex -1.
        /// </summary>
        public override void rC()
        {
            base.rC();
            this.signatureType = 0;
            this.documentSigned = false;
            this.signatureInfoSigned = false;
            this.corePropertiesSigned = false;
            this.expireTime = SBDateUtils.__Global.EmptyDateTime();
            this.signatureInfo.Clear();
            this.signatureInfo.Included = true;
            this.signatureId = "#auto";
            this.signatureLineIndex = -1;
        }

        /// <summary>
        /// Returns a new OfficeSignature with constructor defaults, typed as ZH.
        /// </summary>
        public override ZH sp()
        {
            return (ZH)new OfficeSignature();
        }

        /// <summary>
        /// ZS.O is called when source is of another type. The fields are then copied one by one,
        /// with signatureInfo copied through Assign into this object's own instance, and base.CM
        /// runs last.
        /// </summary>
        public override void CM(ZH source)
        {
            if (!((object)source is OfficeSignature)) ZS.O();
            this.signatureType = ((object)source as OfficeSignature).signatureType;
            this.documentSigned = ((object)source as OfficeSignature).documentSigned;
            this.signatureInfoSigned = ((object)source as OfficeSignature).signatureInfoSigned;
            this.corePropertiesSigned = ((object)source as OfficeSignature).corePropertiesSigned;
            this.expireTime = ((object)source as OfficeSignature).expireTime;
            this.signatureInfo.Assign((SBOfficeXMLCore.TElOfficeXMLSignatureInfoV1)(((object)source as OfficeSignature).signatureInfo));
            this.signatureId = ((object)source as OfficeSignature).signatureId;
            this.signatureLineIndex = ((object)source as OfficeSignature).signatureLineIndex;
            base.CM(source);
        }

        [Zp("OfficeSignatureType")]
        public int SignatureType
        {
            get
            {
                OfficeSignature self = this;
                return self.GetSignatureType();
            }

            set
            {
                OfficeSignature self = this;
                self.SetSignatureType(value);
            }
        }

        public int GetSignatureType()
        {
            return this.signatureType;
        }

        public void SetSignatureType(int value)
        {
            // Out-of-range values fall back to 0 rather than failing. For example, 3 is stored as
            // 3, while 6 or -1 are stored as 0.
            if (value >= 0 ? value <= 5 : false) this.signatureType = value; else this.signatureType = 0;
        }

        /// <summary>
        /// This Read/Write pair and the two pairs below it only forward to the matching Get and Set
        /// methods.
        /// </summary>
        [System.Runtime.CompilerServices.SpecialName]
        public bool ReadDocumentSigned()
        {
            OfficeSignature self = this;
            return self.GetDocumentSigned();
        }

        [System.Runtime.CompilerServices.SpecialName]
        public void WriteDocumentSigned(bool value)
        {
            OfficeSignature self = this;
            self.SetDocumentSigned(value);
        }

        [System.Runtime.CompilerServices.SpecialName]
        public bool ReadSignatureInfoSigned()
        {
            OfficeSignature self = this;
            return self.GetSignatureInfoSigned();
        }

        [System.Runtime.CompilerServices.SpecialName]
        public void WriteSignatureInfoSigned(bool value)
        {
            OfficeSignature self = this;
            self.SetSignatureInfoSigned(value);
        }

        [System.Runtime.CompilerServices.SpecialName]
        public bool ReadCorePropertiesSigned()
        {
            OfficeSignature self = this;
            return self.GetCorePropertiesSigned();
        }

        [System.Runtime.CompilerServices.SpecialName]
        public void WriteCorePropertiesSigned(bool value)
        {
            OfficeSignature self = this;
            self.SetCorePropertiesSigned(value);
        }

        public bool GetDocumentSigned()
        {
            return this.documentSigned;
        }

        public void SetDocumentSigned(bool value)
        {
            this.documentSigned = value;
        }

        public bool GetSignatureInfoSigned()
        {
            return this.signatureInfoSigned;
        }

        public void SetSignatureInfoSigned(bool value)
        {
            this.signatureInfoSigned = value;
        }

        public bool GetCorePropertiesSigned()
        {
            return this.corePropertiesSigned;
        }

        public void SetCorePropertiesSigned(bool value)
        {
            this.corePropertiesSigned = value;
        }

        /// <summary>
        /// Works directly on signatureInfo, so it sees the same value as the SignatureInfoText
        /// name.
        /// </summary>
        public string GetSignatureText()
        {
            return ((SBOfficeXMLCore.TElOfficeXMLSignatureInfoV1)(this.signatureInfo)).SignatureText;
        }

        public void SetSignatureText(string value)
        {
            ((SBOfficeXMLCore.TElOfficeXMLSignatureInfoV1)(this.signatureInfo)).SignatureText = value;
        }

        public string GetSignatureComments()
        {
            return ((SBOfficeXMLCore.TElOfficeXMLSignatureInfoV1)(this.signatureInfo)).SignatureComments;
        }

        public void SetSignatureComments(string value)
        {
            ((SBOfficeXMLCore.TElOfficeXMLSignatureInfoV1)(this.signatureInfo)).SignatureComments = value;
        }

        /// <summary>
        /// Uses the same ZS.sD conversion as Cl does for the ExpireTime name. An unset time holds
        /// SBDateUtils EmptyDateTime.
        /// </summary>
        public string GetExpireTimeText()
        {
            return ZS.sD(this.expireTime);
        }

        /// <summary>
        /// Defaults are documentSigned true, the other flags false, signatureId #auto and
        /// signatureLineIndex -1. signatureInfo is created here and marked Included.
        /// </summary>
        public OfficeSignature() : base()
        {
            this.signatureType = 0;
            this.documentSigned = true;
            this.signatureInfoSigned = false;
            this.corePropertiesSigned = false;
            this.expireTime = SBDateUtils.__Global.EmptyDateTime();
            this.signatureInfo = new SBOfficeXMLCore.TElOfficeXMLSignatureInfoV1();
            this.signatureInfo.Included = true;
            this.signatureId = "#auto";
            this.signatureLineIndex = -1;
        }

        /// <summary>
        /// Passes signatureInfo to ZS.sh and stores the result before base.sG runs.
        /// </summary>
        public override void sG()
        {
            object obj = (object)this.signatureInfo;
            ZS.sh(ref obj);
            this.signatureInfo = (SBOfficeXMLCore.TElOfficeXMLSignatureInfoV1)obj;
            base.sG();
        }
    }

    /// <summary>
    /// sl creates an empty list of this type and sv a new element. GetSignature casts whatever Q
    /// returns at index to OfficeSignature.
    /// </summary>
    [Zd("OfficeSignatureList", "OfficeSignature")]
    public class OfficeSignatureList : uo, System.Collections.IList
    {
        public override ZC sl()
        {
            return (ZC)new OfficeSignatureList();
        }

        public override ZH sv()
        {
            return (ZH)new OfficeSignature();
        }

        public OfficeSignature GetSignature(int index)
        {
            OfficeSignatureList self = this;
            return (OfficeSignature)self.Q(index);
        }

        public OfficeSignatureList() : base()
        {
        }

        public override void sG()
        {
            base.sG();
        }

        /// <summary>
        /// For a source list of another type, ZS.O is called before base.CG does the copy.
        /// </summary>
        public override void CG(ZC source)
        {
            if (!((object)source is OfficeSignatureList)) ZS.O();
            base.CG(source);
        }
    }
}
