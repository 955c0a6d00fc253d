/*
 * Defines four TSL XML node classes and an empty Unit class. TElTSLDigitalIdentity holds
 * certificate bytes with a lazily parsed certificate object, plus a subject name, key value, SKI
 * and an Other child, and can match or check certificates against them. TElTSLServiceHistory owns
 * a list of service history instances. TElTSLAttributedURI maps element text and a "type"
 * attribute. TElTSLElectronicAddress writes either its multi-language form or a plain URI list,
 * depending on FTSLVersion. Each node class follows the same cycle: the constructor sets defaults,
 * Assign copies from the same type, Clear and Destroy release state, LoadFromXML reads children
 * and SaveToXML writes the non-empty ones, and a singleton MetaClass creates instances by XML
 * name.
 */
using SBBaseClasses;
using SBStrUtils;
using SBTypes;
using SBX509;
using SBUtils;
using SBXMLCore;
using SBXMLSec;
using System;

namespace SBTrustedListCore
{
    /// <summary>
    /// Keeps the certificate in two forms: FX509CertificateData is what is loaded and saved, and
    /// FX509Certificate is a parsed cache rebuilt from those bytes on demand.
    /// </summary>
    public class TElTSLDigitalIdentity : TElTSLNode
    {
        /// <summary>
        /// Certificate bytes, written as base64 text in the X509Certificate child; an empty array
        /// means no certificate.
        /// </summary>
        protected internal byte[] FX509CertificateData;

        /// <summary>
        /// Parsed certificate cache owned by this node; it is freed by SetX509Certificate(null),
        /// Clear and Destroy.
        /// </summary>
        protected internal TElX509Certificate FX509Certificate;

        protected internal string FX509SubjectName;

        protected internal TElXMLKeyInfoData FKeyValue;

        protected internal byte[] FX509SKI;

        protected internal TElTSLAnyType FOther;

        /// <summary>
        /// True when the bytes changed after the cache was last loaded; GetX509Certificate reloads
        /// the cache only while this is set.
        /// </summary>
        protected internal bool FX509CertificateDataUpdated;

        /// <summary>
        /// When true this node frees FKeyValue itself; LoadFromXML sets it when it builds a key
        /// value, and callers can set it through OwnKeyValue.
        /// </summary>
        protected internal bool FOwnKeyValue;

        /// <summary>
        /// Set when parsing or checking failed inside IsMatch or IsIssued, so later calls return
        /// false at once; it is reset whenever new bytes arrive through SetX509Certificate,
        /// SetX509CertificateData or Assign.
        /// </summary>
        protected internal bool FInvalidX509CertificateData;

        /// <summary>
        /// Returns null for null or empty bytes, otherwise the cached object, creating it if needed
        /// and loading it from the bytes only when the dirty flag is set; if LoadFromBuffer throws,
        /// the flag stays true, so the next call tries again.
        /// </summary>
        protected internal TElX509Certificate GetX509Certificate()
        {
            TElX509Certificate result;

            if (((FX509CertificateData is object) ? FX509CertificateData.Length : 0) == 0)
            {
                result = null;
                return result;
            }

            if (FX509Certificate is null)
            {
                FX509Certificate = new TElX509Certificate(null);
            }

            if (FX509CertificateDataUpdated)
            {
                FX509Certificate.LoadFromBuffer(FX509CertificateData, 0, (FX509CertificateData is object) ? FX509CertificateData.Length : 0);
                FX509Certificate.Source = csSCTL;
                FX509CertificateDataUpdated = false;
            }

            result = FX509Certificate;
            return result;
        }

        /// <summary>
        /// A null Value frees the cache and releases the bytes, leaving no certificate. Otherwise
        /// Value is cloned into the cache, so the caller keeps its own object, and its binary is
        /// copied into the bytes; the dirty flag is cleared because cache and bytes already agree.
        /// </summary>
        protected internal void SetX509Certificate(TElX509Certificate Value)
        {
            if (Value is null)
            {
                object __generatedFreeAndNilvalue = FX509Certificate;
                SBUtils.__Global.FreeAndNil(ref __generatedFreeAndNilvalue);
                FX509Certificate = (TElX509Certificate)__generatedFreeAndNilvalue;
                SBUtils.__Global.ReleaseArray<byte>(ref FX509CertificateData);
                FX509CertificateDataUpdated = false;
                FInvalidX509CertificateData = false;
                return;
            }

            if (FX509Certificate is null)
            {
                FX509Certificate = new TElX509Certificate(null);
            }

            Value.Clone(FX509Certificate, false);
            // Sizes the byte array to CertificateSize, then copies exactly that many bytes of
            // CertificateBinary into it.
            SBUtils.__Global.SetLength(ref FX509CertificateData, Value.CertificateSize);
            SBBufferUtils.__Global.SBMove(Value.CertificateBinary, 0, FX509CertificateData, 0, Value.CertificateSize);
            FX509CertificateDataUpdated = false;
            FInvalidX509CertificateData = false;
        }

        /// <summary>
        /// Stores the result of CloneArray and marks it dirty, so the next X509Certificate read
        /// parses these bytes; clearing the invalid flag lets IsMatch and IsIssued try again.
        /// </summary>
        protected internal void SetX509CertificateData(byte[] Value)
        {
            FX509CertificateData = SBBufferUtils.__Global.CloneArray(Value);
            FX509CertificateDataUpdated = true;
            FInvalidX509CertificateData = false;
        }

        /// <summary>
        /// Passing the same reference does nothing, which keeps an owned value from being freed
        /// while it is kept. Otherwise the old value is freed only if owned, and Value is stored
        /// without ownership, so FOwnKeyValue is false after any change.
        /// </summary>
        protected internal void SetKeyValue(TElXMLKeyInfoData Value)
        {
            if (!object.ReferenceEquals(FKeyValue, Value))
            {
                if (FOwnKeyValue)
                {
                    object __generatedFreeAndNilvalue = FKeyValue;
                    SBUtils.__Global.FreeAndNil(ref __generatedFreeAndNilvalue);
                    FKeyValue = (TElXMLKeyInfoData)__generatedFreeAndNilvalue;
                    FOwnKeyValue = false;
                }

                FKeyValue = Value;
            }
        }

        public TElTSLDigitalIdentity() : this("DigitalId")
        {
        }

        /// <summary>
        /// AXMLName is the element name given to the base; the parameterless constructor uses
        /// "DigitalId". FOther is created here and stays non-null and owned until Destroy.
        /// </summary>
        public TElTSLDigitalIdentity(string AXMLName) : base(AXMLName)
        {
            FX509CertificateData = SBUtils.__Global.EmptyArray<byte>();
            FX509Certificate = null;
            FX509CertificateDataUpdated = false;
            FX509SubjectName = SBStrUtils.__Global.EmptyString;
            FKeyValue = null;
            FOwnKeyValue = false;
            FInvalidX509CertificateData = false;
            FX509SKI = SBUtils.__Global.EmptyArray<byte>();
            FOther = new TElTSLAnyType("Other");
        }

        /// <summary>
        /// Frees every owned part. The key value is freed only when owned; otherwise the reference
        /// is just dropped, because its owner frees it.
        /// </summary>
        public override void Destroy()
        {
            SBUtils.__Global.ReleaseArray<byte>(ref FX509CertificateData);
            object __generatedFreeAndNilvalue = FX509Certificate;
            SBUtils.__Global.FreeAndNil(ref __generatedFreeAndNilvalue);
            FX509Certificate = (TElX509Certificate)__generatedFreeAndNilvalue;
            SBUtils.__Global.ReleaseArray<byte>(ref FX509SKI);
            SBUtils.__Global.ReleaseString(ref FX509SubjectName);
            if (FOwnKeyValue)
            {
                __generatedFreeAndNilvalue = FKeyValue;
                SBUtils.__Global.FreeAndNil(ref __generatedFreeAndNilvalue);
                FKeyValue = (TElXMLKeyInfoData)__generatedFreeAndNilvalue;
            }
            else
            {
                FKeyValue = null;
            }

            __generatedFreeAndNilvalue = FOther;
            SBUtils.__Global.FreeAndNil(ref __generatedFreeAndNilvalue);
            FOther = (TElTSLAnyType)__generatedFreeAndNilvalue;
            base.Destroy();
        }

        /// <summary>
        /// Throws EElTSLError 741381 unless Source is a TElTSLDigitalIdentity. The bytes are copied
        /// and marked dirty, so any existing cache object is reloaded from them on next access. The
        /// key value is shared by reference and not owned, so this node never frees it.
        /// </summary>
        public override void Assign(TElTSLNode Source)
        {
            if (!(Source is TElTSLDigitalIdentity))
            {
                throw new EElTSLError(741381, "Invalid type cast");
            }

            base.Assign(Source);
            FX509CertificateData = SBBufferUtils.__Global.CloneArray((Source as TElTSLDigitalIdentity).FX509CertificateData);
            FX509CertificateDataUpdated = true;
            FX509SubjectName = (Source as TElTSLDigitalIdentity).FX509SubjectName;
            FKeyValue = (Source as TElTSLDigitalIdentity).FKeyValue;
            FOwnKeyValue = false;
            FInvalidX509CertificateData = false;
            FX509SKI = SBBufferUtils.__Global.CloneArray((Source as TElTSLDigitalIdentity).FX509SKI);
            FOther.Assign((Source as TElTSLDigitalIdentity).FOther);
        }

        /// <summary>
        /// Resets to the empty state but keeps the node usable: FOther is cleared rather than
        /// freed, and both flags go back to false.
        /// </summary>
        public override void Clear()
        {
            SBUtils.__Global.ReleaseArray<byte>(ref FX509CertificateData);
            object __generatedFreeAndNilvalue = FX509Certificate;
            SBUtils.__Global.FreeAndNil(ref __generatedFreeAndNilvalue);
            FX509Certificate = (TElX509Certificate)__generatedFreeAndNilvalue;
            FX509CertificateDataUpdated = false;
            FInvalidX509CertificateData = false;
            SBUtils.__Global.ReleaseArray<byte>(ref FX509SKI);
            SBUtils.__Global.ReleaseString(ref FX509SubjectName);
            if (FOwnKeyValue)
            {
                __generatedFreeAndNilvalue = FKeyValue;
                SBUtils.__Global.FreeAndNil(ref __generatedFreeAndNilvalue);
                FKeyValue = (TElXMLKeyInfoData)__generatedFreeAndNilvalue;
                FOwnKeyValue = false;
            }
            else
            {
                FKeyValue = null;
            }

            FOther.Clear();
        }

        /// <summary>
        /// Looks only at the stored fields and FOther, not at the parsed cache. For example, a node
        /// holding only a subject name is not empty.
        /// </summary>
        public override bool IsEmpty()
        {
            return ((FX509CertificateData is null) ? 0 : FX509CertificateData.Length) == 0 && ((FX509SKI is null) ? 0 : FX509SKI.Length) == 0 && ((FX509SubjectName is null) ? 0 : FX509SubjectName.Length) == 0 && FKeyValue is null && FOther.IsEmpty();
        }

        /// <summary>
        /// Children are looked up in the namespace GetTSLNamespaceURI gives for ATSLVersion. An
        /// absent child leaves the current value unchanged, so loading into a used node can mix old
        /// and new data. Certificate bytes are only marked dirty here, and parsing waits until
        /// first use.
        /// </summary>
        public override void LoadFromXML(TElXMLDOMElement Element, short ATSLVersion)
        {
            TElXMLDOMElement xmlElem;
            string vNamespaceURI = null;
            base.LoadFromXML(Element, ATSLVersion);
            vNamespaceURI = __Global.GetTSLNamespaceURI(ATSLVersion);
            xmlElem = SBXMLUtils.__Global.FindChildElement(Element, "X509Certificate", vNamespaceURI);
            if (xmlElem is object)
            {
                FX509CertificateData = SBXMLUtils.__Global.ConvertFromBase64String(SBXMLUtils.__Global.GetStrictTextFromXMLElement(xmlElem));
                FX509CertificateDataUpdated = true;
            }

            xmlElem = SBXMLUtils.__Global.FindChildElement(Element, "X509SubjectName", vNamespaceURI);
            if (xmlElem is object)
            {
                FX509SubjectName = SBXMLUtils.__Global.XMLStringToString(SBXMLUtils.__Global.GetStrictTextFromXMLElement(xmlElem));
            }

            // KeyValue is found with FindChildElementSig, not in the TSL namespace. Ownership is
            // taken only when the loader returns an object.
            xmlElem = SBXMLSec.__Global.FindChildElementSig(Element, "KeyValue");
            if (xmlElem is object)
            {
                FKeyValue = SBXMLSec.__Global.LoadKeyValueFromXML(xmlElem);
                if (FKeyValue is object)
                {
                    FOwnKeyValue = true;
                }
            }

            xmlElem = SBXMLUtils.__Global.FindChildElement(Element, "X509SKI", vNamespaceURI);
            if (xmlElem is object)
            {
                FX509SKI = SBXMLUtils.__Global.ConvertFromBase64String(SBXMLUtils.__Global.GetStrictTextFromXMLElement(xmlElem));
            }

            xmlElem = SBXMLUtils.__Global.FindChildElement(Element, "Other", vNamespaceURI);
            if (xmlElem is object)
            {
                FOther.LoadFromXML(xmlElem, ATSLVersion);
            }
        }

        /// <summary>
        /// Writes children in a fixed order (X509Certificate, X509SubjectName, KeyValue, X509SKI,
        /// Other) and skips each empty one. The namespace comes from FTSLVersion, which the caller
        /// sets before saving. vBase64 is reused for the escaped subject name, which is not base64.
        /// </summary>
        public override TElXMLDOMElement SaveToXML(TElXMLDOMDocument Document, TElXMLCustomFormatter Formatter)
        {
            TElXMLDOMNode itemElem;
            string vBase64 = null;
            string vNamespaceURI = null;

            TElXMLDOMElement Result = base.SaveToXML(Document, Formatter);
            vNamespaceURI = __Global.GetTSLNamespaceURI(FTSLVersion);
            if (((FX509CertificateData is object) ? FX509CertificateData.Length : 0) > 0)
            {
                TElXMLDOMElement X509CertificateElem = Document.CreateElementNS(vNamespaceURI, "X509Certificate");
                vBase64 = SBXMLUtils.__Global.ConvertToBase64String(FX509CertificateData);
                TElXMLCustomFormatter.AppendElementWithText(Formatter, Result, X509CertificateElem, vBase64, true);
            }

            if (((FX509SubjectName is object) ? FX509SubjectName.Length : 0) > 0)
            {
                TElXMLDOMElement X509SubjectNameElem = Document.CreateElementNS(vNamespaceURI, "X509SubjectName");
                vBase64 = SBXMLUtils.__Global.StringToXMLString(FX509SubjectName);
                TElXMLCustomFormatter.AppendElementWithText(Formatter, Result, X509SubjectNameElem, vBase64, false);
            }

            if (FKeyValue is object)
            {
                // Push and Pop bracket SaveKeyItemToXML so the formatter treats Result as the
                // current parent while the key item is built. The item is then appended through
                // the formatter when there is one and the item is an element, or else with a plain
                // AppendChild.
                TElXMLCustomFormatter.Push(Formatter, Result);
                itemElem = SBXMLSec.__Global.SaveKeyItemToXML(FKeyValue, Document, Formatter);
                TElXMLCustomFormatter.Pop(Formatter);
                if (itemElem is object)
                {
                    if (Formatter is object && itemElem is TElXMLDOMElement)
                    {
                        TElXMLCustomFormatter.AppendElement(Formatter, Result, (TElXMLDOMElement)itemElem);
                    }
                    else
                    {
                        Result.AppendChild(itemElem);
                    }
                }
            }

            if (((FX509SKI is object) ? FX509SKI.Length : 0) > 0)
            {
                TElXMLDOMElement X509SKIElem = Document.CreateElementNS(vNamespaceURI, "X509SKI");
                vBase64 = SBXMLUtils.__Global.ConvertToBase64String(FX509SKI);
                TElXMLCustomFormatter.AppendElementWithText(Formatter, Result, X509SKIElem, vBase64, true);
            }

            if (!FOther.IsEmpty())
            {
                // Copies this node's version into Other so that it saves in the same namespace.
                FOther.FTSLVersion = FTSLVersion;
                TElXMLCustomFormatter.AppendElement(Formatter, Result, FOther, Document);
            }

            return Result;
        }

        /// <summary>
        /// Returns false at once for empty bytes or bytes already marked invalid. Any exception,
        /// whether from parsing the stored bytes or from SameCertificate, marks the data invalid
        /// and returns false, so later calls skip parsing until new bytes are set.
        /// </summary>
        public bool IsMatch(TElX509Certificate Cert)
        {
            TElX509Certificate vLocalCert = null;

            bool Result = false;
            if (!FInvalidX509CertificateData && (((FX509CertificateData is object) ? FX509CertificateData.Length : 0) > 0))
            {
                try
                {
                    vLocalCert = X509Certificate;
                    if (vLocalCert is object && vLocalCert.SameCertificate(Cert))
                    {
                        Result = true;
                        return Result;
                    }
                }
                catch (Exception)
                {
                    FInvalidX509CertificateData = true;
                }
            }

            return Result;
        }

        /// <summary>
        /// Same flow as the certificate overload, but the test is Lookup.CertMatches against the
        /// stored certificate, and an exception there also marks the data invalid.
        /// </summary>
        public bool IsMatch(SBCustomCertStorage.TElCertificateLookup Lookup)
        {
            TElX509Certificate vLocalCert = null;

            bool Result = false;
            if (!FInvalidX509CertificateData && (((FX509CertificateData is object) ? FX509CertificateData.Length : 0) > 0))
            {
                try
                {
                    vLocalCert = X509Certificate;
                    if (vLocalCert is object && Lookup.CertMatches(vLocalCert))
                    {
                        Result = true;
                        return Result;
                    }
                }
                catch (Exception)
                {
                    FInvalidX509CertificateData = true;
                }
            }

            return Result;
        }

        /// <summary>
        /// True only when the stored certificate passes both IsIssuerCertificate (called with true
        /// as its third argument) and SubjectCert.ValidateWithCA; a failing first test skips the
        /// second. As in IsMatch, an exception marks the stored data invalid and gives false.
        /// </summary>
        public bool IsIssued(TElX509Certificate SubjectCert)
        {
            TElX509Certificate ParentCert = null;

            bool Result = false;
            if (!FInvalidX509CertificateData && (((FX509CertificateData is object) ? FX509CertificateData.Length : 0) > 0))
            {
                try
                {
                    ParentCert = X509Certificate;
                    if (ParentCert is object && SBCustomCertStorage.__Global.IsIssuerCertificate(SubjectCert, ParentCert, true) && SubjectCert.ValidateWithCA(ParentCert))
                    {
                        Result = true;
                        return Result;
                    }
                }
                catch (Exception)
                {
                    FInvalidX509CertificateData = true;
                }
            }

            return Result;
        }

        /// <summary>
        /// The getter returns the internal array itself, while the setter stores the result of
        /// CloneArray and marks it dirty.
        /// </summary>
        public byte[] X509CertificateData { get => FX509CertificateData; set => SetX509CertificateData(value); }

        public TElX509Certificate X509Certificate { get => GetX509Certificate(); set => SetX509Certificate(value); }

        /// <summary>
        /// Stored as given, with no escaping; SaveToXML escapes it with StringToXMLString.
        /// </summary>
        public string X509SubjectName { get => FX509SubjectName; set => FX509SubjectName = value; }

        public TElXMLKeyInfoData KeyValue { get => FKeyValue; set => SetKeyValue(value); }

        /// <summary>
        /// Set this to true after assigning KeyValue to make the node free it in Clear, Destroy or
        /// the next SetKeyValue.
        /// </summary>
        public bool OwnKeyValue { get => FOwnKeyValue; set => FOwnKeyValue = value; }

        /// <summary>
        /// Unlike X509CertificateData, the setter stores the array reference directly.
        /// </summary>
        public byte[] X509SKI { get => FX509SKI; set => FX509SKI = value; }

        public TElTSLAnyType Other => FOther;

        public new class MetaClass : TElTSLNode.MetaClass
        {
            public readonly static MetaClass Instance;

            protected internal MetaClass()
            {
            }

            public override Type ActualType()
            {
                return typeof(TElTSLDigitalIdentity);
            }

            public object @new()
            {
                return new TElTSLDigitalIdentity();
            }

            public override object @new(string AXMLName)
            {
                return new TElTSLDigitalIdentity(AXMLName);
            }

            static MetaClass()
            {
                Instance = new MetaClass();
            }
        }

        /// <summary>
        /// Returns the shared singleton, so each call gives the same object.
        /// </summary>
        public override TElTSLNode.MetaClass GetMetaClass()
        {
            return TElTSLDigitalIdentity.MetaClass.Instance;
        }
    }

    /// <summary>
    /// Owns its TElTSLServiceHistoryInstance items: Delete, Clear, Assign and Destroy free them.
    /// </summary>
    public class TElTSLServiceHistory : TElTSLNode
    {
        protected internal SBLists.ArrayList FInstances;

        /// <summary>
        /// Frees each item and nulls its slot before emptying the list. The list must hold only
        /// TElTSLServiceHistoryInstance objects, because the cast result is called directly.
        /// </summary>
        protected internal void ClearInstances()
        {
            int I = 0;
            for (int stop = FInstances.Count - 1; I <= stop; I++)
            {
                (FInstances[I] as TElTSLServiceHistoryInstance).Free();
                FInstances[I] = null;
            }

            FInstances.Clear();
        }

        protected internal int GetCount()
        {
            return FInstances.Count;
        }

        /// <summary>
        /// Valid indices are 0 to Count-1. For example, with Count 3, index 3 or -1 throws
        /// EElTSLError 741379 with the index in the message.
        /// </summary>
        protected internal TElTSLServiceHistoryInstance GetServiceHistoryInstance(int Index)
        {
            TElTSLServiceHistoryInstance Result = default;
            if (Index >= 0 && Index < Count)
            {
                Result = FInstances[Index] as TElTSLServiceHistoryInstance;
            }
            else
            {
                throw new EElTSLError(741379, "Index out of bounds ({0}).", Index);
            }

            return Result;
        }

        public TElTSLServiceHistory() : this("ServiceHistory")
        {
        }

        public TElTSLServiceHistory(string AXMLName) : base(AXMLName)
        {
            FInstances = new SBLists.ArrayList();
        }

        /// <summary>
        /// Items are freed before the list that holds them.
        /// </summary>
        public override void Destroy()
        {
            ClearInstances();
            object __generatedFreeAndNilvalue = FInstances;
            SBUtils.__Global.FreeAndNil(ref __generatedFreeAndNilvalue);
            FInstances = (SBLists.ArrayList)__generatedFreeAndNilvalue;
            base.Destroy();
        }

        /// <summary>
        /// Throws EElTSLError 741381 for another node type. Its own items are freed first, then
        /// each source item is copied into a new instance, so the two nodes share no items.
        /// </summary>
        public override void Assign(TElTSLNode Source)
        {
            TElTSLServiceHistoryInstance tmpInst = default;
            if (!(Source is TElTSLServiceHistory))
            {
                throw new EElTSLError(741381, "Invalid type cast");
            }

            base.Assign(Source);
            ClearInstances();
            TElTSLServiceHistory vSource = (Source as TElTSLServiceHistory);
            int I = 0;
            for (int stop1 = vSource.Count - 1; I <= stop1; I++)
            {
                tmpInst = new TElTSLServiceHistoryInstance();
                tmpInst.Assign(vSource[I]);
                FInstances.Add(tmpInst);
            }
        }

        public override void Clear()
        {
            base.Clear();
            ClearInstances();
        }

        public override bool IsEmpty()
        {
            return FInstances.Count == 0;
        }

        /// <summary>
        /// Appends a new default instance and returns its index from FInstances.Add.
        /// </summary>
        public int Add()
        {
            TElTSLServiceHistoryInstance NewInst = new TElTSLServiceHistoryInstance();
            return FInstances.Add(NewInst);
        }

        /// <summary>
        /// A null argument adds nothing and returns -1. Otherwise the element name is forced to
        /// "ServiceHistoryInstance", so the item saves under that name whatever it was built with,
        /// and this list then owns and frees it.
        /// </summary>
        public int Add(TElTSLServiceHistoryInstance HistoryInst)
        {
            int Result;
            if (HistoryInst is null)
            {
                Result = -1;
                return Result;
            }

            HistoryInst.FXMLName = "ServiceHistoryInstance";
            Result = FInstances.Add(HistoryInst);
            return Result;
        }

        /// <summary>
        /// Unlike Add, there is no null or bounds check here; Index and the item go straight to
        /// FInstances.Insert, and the list takes ownership.
        /// </summary>
        public void Insert(int Index, TElTSLServiceHistoryInstance HistoryInst)
        {
            HistoryInst.FXMLName = "ServiceHistoryInstance";
            FInstances.Insert(Index, HistoryInst);
        }

        /// <summary>
        /// Frees the item, then removes it, so later items move down one index; an out-of-range
        /// index throws EElTSLError 741379.
        /// </summary>
        public void Delete(int Index)
        {
            if (Index >= 0 && Index < Count)
            {
                (FInstances[Index] as TElTSLServiceHistoryInstance).Free();
                FInstances.RemoveAt(Index);
            }
            else
            {
                throw new EElTSLError(741379, "Index out of bounds ({0}).", Index);
            }
        }

        /// <summary>
        /// Scans only direct children and takes every element whose local name is
        /// "ServiceHistoryInstance", whatever its namespace. New items are added after the current
        /// ones, since the list is not cleared first.
        /// </summary>
        public override void LoadFromXML(TElXMLDOMElement Element, short ATSLVersion)
        {
            TElTSLServiceHistoryInstance tmpInst;
            TElXMLDOMElement tmpElement;

            base.LoadFromXML(Element, ATSLVersion);
            TElXMLDOMNode xmlCurNode = Element.FirstChild;
            while (xmlCurNode is object)
            {
                if (xmlCurNode.NodeType == ntElement && (xmlCurNode).LocalName == "ServiceHistoryInstance")
                {
                    tmpInst = new TElTSLServiceHistoryInstance();
                    try
                    {
                        tmpElement = xmlCurNode as TElXMLDOMElement;
                        tmpInst.LoadFromXML(tmpElement, ATSLVersion);
                        FInstances.Add(tmpInst);
                    }
                    catch (Exception)
                    {
                        object __generatedFreeAndNilvalue = tmpInst;
                        SBUtils.__Global.FreeAndNil(ref __generatedFreeAndNilvalue);
                        tmpInst = (TElTSLServiceHistoryInstance)__generatedFreeAndNilvalue;
                        throw;
                    }
                }

                xmlCurNode = xmlCurNode.NextSibling;
            }
        }

        /// <summary>
        /// Gives each item this node's version before appending it, so every instance uses the same
        /// namespace; items are written in list order.
        /// </summary>
        public override TElXMLDOMElement SaveToXML(TElXMLDOMDocument Document, TElXMLCustomFormatter Formatter)
        {
            TElTSLServiceHistoryInstance tmpInst;

            TElXMLDOMElement Result = base.SaveToXML(Document, Formatter);
            int I = 0;
            for (int stop = FInstances.Count - 1; I <= stop; I++)
            {
                tmpInst = FInstances[I] as TElTSLServiceHistoryInstance;
                tmpInst.FTSLVersion = FTSLVersion;
                TElXMLCustomFormatter.AppendElement(Formatter, Result, tmpInst, Document);
            }

            return Result;
        }

        public int Count => GetCount();

        /// <summary>
        /// Read-only indexer that goes through GetServiceHistoryInstance, so a bad index throws
        /// EElTSLError; the IndexerName attribute exposes it as ServiceHistoryInstances.
        /// </summary>
        [System.Runtime.CompilerServices.IndexerName("ServiceHistoryInstances")]
        public TElTSLServiceHistoryInstance this[int Index] => GetServiceHistoryInstance(Index);

        public new class MetaClass : TElTSLNode.MetaClass
        {
            public readonly static MetaClass Instance;

            protected internal MetaClass()
            {
            }

            public override Type ActualType()
            {
                return typeof(TElTSLServiceHistory);
            }

            public object @new()
            {
                return new TElTSLServiceHistory();
            }

            public override object @new(string AXMLName)
            {
                return new TElTSLServiceHistory(AXMLName);
            }

            static MetaClass()
            {
                Instance = new MetaClass();
            }
        }

        public override TElTSLNode.MetaClass GetMetaClass()
        {
            return TElTSLServiceHistory.MetaClass.Instance;
        }
    }

    /// <summary>
    /// Makes the members of __Global reachable under the name Unit.
    /// </summary>
    public class Unit : __Global
    {
    }

    /// <summary>
    /// Maps one element: its text is URI and its "type" attribute is URIType. The parameterless
    /// constructor passes an empty element name.
    /// </summary>
    public class TElTSLAttributedURI : TElTSLNode
    {
        protected internal string FURI;

        protected internal string FURIType;

        public TElTSLAttributedURI() : this("")
        {
        }

        public TElTSLAttributedURI(string AXMLName) : base(AXMLName)
        {
            FURI = SBStrUtils.__Global.EmptyString;
            FURIType = SBStrUtils.__Global.EmptyString;
        }

        public override void Destroy()
        {
            SBUtils.__Global.ReleaseString(ref FURI);
            SBUtils.__Global.ReleaseString(ref FURIType);
            base.Destroy();
        }

        public override void Assign(TElTSLNode Source)
        {
            if (!(Source is TElTSLAttributedURI))
            {
                throw new EElTSLError(741381, "Invalid type cast");
            }

            base.Assign(Source);
            FURI = (Source as TElTSLAttributedURI).FURI;
            FURIType = (Source as TElTSLAttributedURI).FURIType;
        }

        /// <summary>
        /// Unlike the digital identity node, this calls base.Clear before releasing its own
        /// strings.
        /// </summary>
        public override void Clear()
        {
            base.Clear();
            SBUtils.__Global.ReleaseString(ref FURI);
            SBUtils.__Global.ReleaseString(ref FURIType);
        }

        /// <summary>
        /// Empty only when both the URI and the type are empty strings or null.
        /// </summary>
        public override bool IsEmpty()
        {
            return ((FURI is null) ? 0 : FURI.Length) == 0 && ((FURIType is null) ? 0 : FURIType.Length) == 0;
        }

        /// <summary>
        /// The URI comes from the element's strict text and the type from its "type" attribute,
        /// both unescaped with XMLStringToString.
        /// </summary>
        public override void LoadFromXML(TElXMLDOMElement Element, short ATSLVersion)
        {
            base.LoadFromXML(Element, ATSLVersion);
            FURI = SBXMLUtils.__Global.XMLStringToString(SBXMLUtils.__Global.GetStrictTextFromXMLElement(Element));
            FURIType = SBXMLUtils.__Global.XMLStringToString(Element["type"]);
        }

        /// <summary>
        /// The "type" attribute is written only when URIType is non-empty, but the text is always
        /// appended, so an empty URI still gives an element with empty text.
        /// </summary>
        public override TElXMLDOMElement SaveToXML(TElXMLDOMDocument Document, TElXMLCustomFormatter Formatter)
        {
            TElXMLDOMElement Result = base.SaveToXML(Document, Formatter);
            if (((FURIType is null) ? 0 : FURIType.Length) > 0)
            {
                Result["type"] = SBXMLUtils.__Global.StringToXMLString(FURIType);
            }

            TElXMLCustomFormatter.AppendText(Formatter, Result, SBXMLUtils.__Global.StringToXMLString(FURI), false);
            return Result;
        }

        public string URI { get => FURI; set => FURI = value; }

        public string URIType { get => FURIType; set => FURIType = value; }

        public new class MetaClass : TElTSLNode.MetaClass
        {
            public readonly static MetaClass Instance;

            protected internal MetaClass()
            {
            }

            public override Type ActualType()
            {
                return typeof(TElTSLAttributedURI);
            }

            public object @new()
            {
                return new TElTSLAttributedURI();
            }

            public override object @new(string AXMLName)
            {
                return new TElTSLAttributedURI(AXMLName);
            }

            static MetaClass()
            {
                Instance = new MetaClass();
            }
        }

        public override TElTSLNode.MetaClass GetMetaClass()
        {
            return TElTSLAttributedURI.MetaClass.Instance;
        }
    }

    /// <summary>
    /// Keeps the multi-language list in memory but picks its XML form from FTSLVersion when saving.
    /// </summary>
    public class TElTSLElectronicAddress : TElTSLMultiLangURIList
    {
        public TElTSLElectronicAddress() : base("ElectronicAddress")
        {
        }

        public TElTSLElectronicAddress(string AXMLName) : base(AXMLName)
        {
        }

        public override TElXMLDOMElement SaveToXML(TElXMLDOMDocument Document, TElXMLCustomFormatter Formatter)
        {
            TElXMLDOMElement Result;

            // For versions from tsl4 to tsl6 inclusive, the base multi-language form is written.
            // For example, tsl5 keeps language data, while any version outside that range takes
            // the else branch.
            if (FTSLVersion >= tsl4 && FTSLVersion <= tsl6)
            {
                Result = base.SaveToXML(Document, Formatter);
            }
            else
            {
                // Outside that range a temporary plain URI list with the same element name is
                // built from each item's URI, dropping language data, and it is freed in finally
                // even if saving throws.
                TElTSLURIList tmpList = new TElTSLURIList("ElectronicAddress");
                try
                {
                    tmpList.FTSLVersion = FTSLVersion;
                    for (int I = 0; I <= Count - 1; I++)
                    {
                        TElTSLMultiLangURI Curr = this[I];
                        tmpList.Add(Curr.URI);
                    }

                    // The element built by the temporary list is stored in FXMLElement before it
                    // is returned, so this node refers to the element that was written.
                    FXMLElement = tmpList.SaveToXML(Document, Formatter);
                    return FXMLElement;
                }
                finally
                {
                    object __generatedFreeAndNilvalue = tmpList;
                    SBUtils.__Global.FreeAndNil(ref __generatedFreeAndNilvalue);
                    tmpList = (TElTSLURIList)__generatedFreeAndNilvalue;
                }
            }

            return Result;
        }

        public new class MetaClass : TElTSLMultiLangURIList.MetaClass
        {
            public readonly static MetaClass Instance;

            protected internal MetaClass()
            {
            }

            public override Type ActualType()
            {
                return typeof(TElTSLElectronicAddress);
            }

            public object @new()
            {
                return new TElTSLElectronicAddress();
            }

            public override object @new(string AXMLName)
            {
                return new TElTSLElectronicAddress(AXMLName);
            }

            static MetaClass()
            {
                Instance = new MetaClass();
            }
        }

        public override TElTSLNode.MetaClass GetMetaClass()
        {
            return TElTSLElectronicAddress.MetaClass.Instance;
        }
    }
}
