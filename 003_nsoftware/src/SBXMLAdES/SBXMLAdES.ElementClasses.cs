/*
 * Provides XAdES element objects for revocation references: a CRL identifier, an OCSP identifier,
 * and an "OtherRef" wrapper that adds nothing to its any-type base. Each identifier keeps its
 * values as strings (or a number), sets them to defaults in the constructor, and resets them to
 * the same defaults in Clear. LoadFromXML calls the base first, reads the URI attribute, then
 * fills fields from child elements found in FNamespaceURI. SaveToXML asks the base for the element
 * and appends children through the formatter. The OCSP identifier writes and reads ResponderID as
 * plain text for versions 1 and 2, and as a ByName or ByKey child for every other version.
 */
using System;
using SBUtils;
using SBXMLCore;
using SBXMLDefs;
using SBXMLSec;
using SBXMLUtils;

namespace SBXMLAdES
{
#pragma warning disable CA1028 // Enum Storage should be Int32
#pragma warning disable CS0282, CS1591, CS1570, CS1573, CS1572, CS1734, CS1587, CS0105

    /// <summary>
    /// Holds the issuer, issue time, sequence number and URI of one CRL reference; a Number of -1
    /// marks the number as absent.
    /// </summary>
    public class TElXMLCRLIdentifier : TElXMLAdESElement
    {
        #region Protected members

        protected internal string FIssuer;
        /// <summary>
        /// Kept as XML date-time text; IssueTime and IssueTimeUTC both read and write this one
        /// field, so setting either replaces the other's value.
        /// </summary>
        protected internal string FIssueTime;
        /// <summary>
        /// -1 means no number: IsEmpty treats any negative value as absent, and SaveToXML writes no
        /// Number element for it.
        /// </summary>
        protected internal int FNumber;
        protected internal string FURI;

        /// <summary>
        /// Returns a new object of the same class for the given version, with default field values;
        /// nothing is copied from this instance.
        /// </summary>
        protected internal override TElXMLAdESElement CreateInstance(short AVersion)
        {
            TElXMLAdESElement Result = new TElXMLCRLIdentifier(AVersion);
            return Result;
        }

        /// <summary>
        /// Parses FIssueTime with XMLStringToDateTime on every call, so what comes back for empty
        /// or malformed text is whatever that helper yields.
        /// </summary>
        protected internal DateTime GetIssueTimeUTC()
        {
            DateTime Result = SBXMLUtils.__Global.XMLStringToDateTime(FIssueTime);
            return Result;
        }

        
        protected internal void SetIssueTimeUTC(DateTime Value)
        {
            FIssueTime = SBXMLUtils.__Global.DateTimeToXMLString(Value);
        }
        #endregion

        
        public TElXMLCRLIdentifier(short AVersion) : this(AVersion, "CRLIdentifier", false)
        { }

        public TElXMLCRLIdentifier(short AVersion, string AName) : this(AVersion, AName, false)
        { }

        /// <summary>
        /// Sets the same defaults Clear restores, so a new object and a cleared one hold the same
        /// field values.
        /// </summary>
        public TElXMLCRLIdentifier(short AVersion, string AName, bool SupportedV141) : base(AVersion, AName, SupportedV141)
        {
            FIssuer = SBXMLDefs.__Global.EmptyXMLString;
            FIssueTime = SBXMLDefs.__Global.EmptyXMLString;
            FNumber = -1;
            FURI = SBXMLDefs.__Global.EmptyXMLString;
        }

        /// <summary>
        /// Releases the three string fields before the base teardown; FNumber needs no release.
        /// </summary>
        public override void Destroy()
        {
            SBUtils.__Global.ReleaseString(ref FIssuer);
            SBUtils.__Global.ReleaseString(ref FIssueTime);
            SBUtils.__Global.ReleaseString(ref FURI);
            base.Destroy();
        }

        /// <summary>
        /// Always throws, so copying an identifier has to be done through its public properties.
        /// </summary>
        public override void Assign(TElXMLAdESElement Source)
        {
            throw new EElXMLAdESError("Not implemented");
        }

        /// <summary>
        /// The base state is reset first, then this class's fields go back to their constructor
        /// defaults.
        /// </summary>
        public override void Clear()
        {
            base.Clear();

            FIssuer = SBXMLDefs.__Global.EmptyXMLString;
            FIssueTime = SBXMLDefs.__Global.EmptyXMLString;
            FNumber = -1;
            FURI = SBXMLDefs.__Global.EmptyXMLString;
        }

        /// <summary>
        /// True only when all three strings are null or empty and the number is negative; for
        /// example, empty strings with Number 0 count as not empty.
        /// </summary>
        public override bool IsEmpty()
        {
            bool Result = string.IsNullOrEmpty(FIssuer) && string.IsNullOrEmpty(FURI) && string.IsNullOrEmpty(FIssueTime) && FNumber < 0;
            return Result;
        }

        /// <summary>
        /// A missing child leaves its field unchanged, so loading into an object that was not
        /// cleared can keep old values; the URI attribute, by contrast, is always overwritten.
        /// </summary>
        public override void LoadFromXML(TElXMLDOMElement Element)
        {
            base.LoadFromXML(Element);
            FURI = Element["URI"];

            TElXMLDOMElement TmpElement = SBXMLSec.__Global.FindChildElementXAdES(Element, "Issuer",
                FNamespaceURI);
            if (TmpElement != null)
            {
                FIssuer = SBStrUtils.__Global.StringTrim(SBXMLUtils.__Global.GetStrictTextFromXMLElement(TmpElement));
            }

            TmpElement = SBXMLSec.__Global.FindChildElementXAdES(Element, "IssueTime", FNamespaceURI);
            if (TmpElement != null)
            {
                FIssueTime = SBStrUtils.__Global.StringTrim(SBXMLUtils.__Global.GetStrictTextFromXMLElement(TmpElement));
            }

            TmpElement = SBXMLSec.__Global.FindChildElementXAdES(Element, "Number", FNamespaceURI);
            if (TmpElement != null)
            {
                // StrToIntDef falls back to the current FNumber when the text is not an integer;
                // on a fresh object, a Number of "abc" leaves it at -1.
                FNumber = SBStrUtils.__Global.StrToIntDef(
                    SBStrUtils.__Global.StringTrim(SBXMLUtils.__Global.GetStrictTextFromXMLElement(TmpElement)), FNumber);
            }
        }

        /// <summary>
        /// Children come out in the order Issuer, IssueTime, Number. Issuer and IssueTime are
        /// always written, even when empty, while URI and Number are written only when set.
        /// </summary>
        public override TElXMLDOMElement SaveToXML(TElXMLDOMDocument Document, TElXMLCustomFormatter Formatter)
        {
            TElXMLDOMElement eTmp1;
            TElXMLDOMElement Result = base.SaveToXML(Document, Formatter);
            if (!string.IsNullOrEmpty(FURI))
            {
                Result["URI"] = FURI;
            }

            eTmp1 = Document.CreateElementNS(FNamespaceURI, "Issuer");
            TElXMLCustomFormatter.AppendElementWithText(Formatter, Result, eTmp1, FIssuer, 0);
            eTmp1 = Document.CreateElementNS(FNamespaceURI, "IssueTime");
            TElXMLCustomFormatter.AppendElementWithText(Formatter, Result, eTmp1, FIssueTime, 0);

            // Reads FNumber through the Number property; a negative value skips the element.
            if (Number >= 0)
            {
                eTmp1 = Document.CreateElementNS(FNamespaceURI, "Number");
                TElXMLCustomFormatter.AppendElementWithText(Formatter, Result, eTmp1, SBStrUtils.__Global.IntToStr(Number), 0);
            }

            return Result;
        }

        #region Public properties

        public string Issuer
        {
            get { return FIssuer; }
            set { FIssuer = value; }
        }

        public string IssueTime
        {
            get { return FIssueTime; }
            set { FIssueTime = value; }
        }

        public DateTime IssueTimeUTC
        {
            get { return GetIssueTimeUTC(); }
            set { SetIssueTimeUTC(value); }
        }

        public int Number
        {
            get { return FNumber; }
            set { FNumber = value; }
        }

        public string URI
        {
            get { return FURI; }
            set { FURI = value; }
        }
        #endregion

        #region MetaClass
        public override TElXMLAdESElement.MetaClass GetMetaClass()
        {
            return MetaClass.Instance;
        }
        /// <summary>
        /// A single shared descriptor for this class. The one- and two-argument Create overloads
        /// hide the base ones with new, so a call through a base MetaClass reference reaches only
        /// the three-argument override.
        /// </summary>
        public new class MetaClass : TElXMLAdESElement.MetaClass
        {
            public static readonly MetaClass Instance = new MetaClass();
            protected internal MetaClass() : base()
            { }

            public override Type ActualType()
            {
                return typeof (TElXMLCRLIdentifier);
            }

            public new object Create(short AVersion)
            {
                return new TElXMLCRLIdentifier(AVersion);
            }

            public new object Create(short AVersion, string AName)
            {
                return new TElXMLCRLIdentifier(AVersion, AName);
            }

            public override object Create(short AVersion, string AName, bool SupportedV141)
            {
                return new TElXMLCRLIdentifier(AVersion, AName, SupportedV141);
            }
        }
        #endregion
    }

    /// <summary>
    /// Holds an OCSP response reference: responder ID, production time, URI, and responder ID type
    /// (1 = ByName, 2 = ByKey, as LoadFromXML and SaveToXML use them).
    /// </summary>
    public class TElXMLOCSPIdentifier : TElXMLAdESElement
    {
        #region Protected members

        protected internal string FResponderID;
        protected internal string FProducedAt;
        protected internal string FURI;
        /// <summary>
        /// Only affects XML for versions other than 1 and 2; SaveToXML writes ByKey for 2 and
        /// ByName for any other value.
        /// </summary>
        protected internal short FResponderIDType;

        protected internal override TElXMLAdESElement CreateInstance(short AVersion)
        {
            TElXMLAdESElement Result = new TElXMLOCSPIdentifier(AVersion);
            return Result;
        }

        protected internal DateTime GetProducedAtUTC()
        {
            DateTime Result = SBXMLUtils.__Global.XMLStringToDateTime(FProducedAt);
            return Result;
        }

        protected internal void SetProducedAtUTC(DateTime Value)
        {
            FProducedAt = SBXMLUtils.__Global.DateTimeToXMLString(Value);
        }

        /// <summary>
        /// Throws for versions 1 and 2, where the XML has no ByName/ByKey wrapper. Other versions
        /// accept any short value unchecked.
        /// </summary>
        protected internal void SetResponderIDType(short Value)
        {
            if (FVersion == 1 || FVersion == 2)
                throw new EElXMLAdESError(726279, "Property not supported in specified XAdES version.");
            FResponderIDType = Value;
        }
        #endregion
        
        public TElXMLOCSPIdentifier(short AVersion) : this(AVersion, "OCSPIdentifier", false)
        { }

        public TElXMLOCSPIdentifier(short AVersion, string AName) : this(AVersion, AName, false)
        { }

        /// <summary>
        /// The responder ID type starts at 1 (ByName); Clear restores the same defaults.
        /// </summary>
        public TElXMLOCSPIdentifier(short AVersion, string AName, bool SupportedV141) : base(AVersion, AName, SupportedV141)
        {
            FResponderID = SBXMLDefs.__Global.EmptyXMLString;
            FProducedAt = SBXMLDefs.__Global.EmptyXMLString;
            FURI = SBXMLDefs.__Global.EmptyXMLString;
            FResponderIDType = 1;
        }

        public override void Destroy()
        {
            SBUtils.__Global.ReleaseString(ref FResponderID);
            SBUtils.__Global.ReleaseString(ref FProducedAt);
            SBUtils.__Global.ReleaseString(ref FURI);
            base.Destroy();
        }

        public override void Assign(TElXMLAdESElement Source)
        {
            throw new EElXMLAdESError("Not implemented");
        }

        public override void Clear()
        {
            base.Clear();

            FResponderID = SBXMLDefs.__Global.EmptyXMLString;
            FProducedAt = SBXMLDefs.__Global.EmptyXMLString;
            FURI = SBXMLDefs.__Global.EmptyXMLString;
            FResponderIDType = 1;
        }

        /// <summary>
        /// FResponderIDType is ignored, so an object with only a ByKey type set still counts as
        /// empty.
        /// </summary>
        public override bool IsEmpty()
        {
            bool Result = string.IsNullOrEmpty(FResponderID) && string.IsNullOrEmpty(FProducedAt) && string.IsNullOrEmpty(FURI);
            return Result;
        }

        /// <summary>
        /// FResponderIDType is set directly here, not through SetResponderIDType, so loading never
        /// hits the version check.
        /// </summary>
        public override void LoadFromXML(TElXMLDOMElement Element)
        {
            base.LoadFromXML(Element);
            FURI = Element["URI"];
            TElXMLDOMElement TmpElement  = SBXMLSec.__Global.FindChildElementXAdES(Element, "ResponderID", FNamespaceURI);
            if (TmpElement != null)
            {
                // Versions 1 and 2 store the responder as the ResponderID element's own text.
                if (FVersion == 1 || FVersion == 2)
                {
                    FResponderID = SBStrUtils.__Global.StringTrim(SBXMLUtils.__Global.GetStrictTextFromXMLElement(TmpElement));
                } 
                else
                {
                    // ByName is tried first and the type reset to 1. ByKey sets it to 2. If
                    // neither child exists, the non-strict text of ResponderID itself is used and
                    // the type stays 1.
                    TElXMLDOMElement LusubTmp = SBXMLSec.__Global.FindChildElementXAdES(TmpElement, "ByName", FNamespaceURI);
                    FResponderIDType = 1;
                    if (LusubTmp != null)
                    {
                        FResponderID = SBStrUtils.__Global.StringTrim(SBXMLUtils.__Global.GetStrictTextFromXMLElement(LusubTmp));
                    } 
                    else
                    {
                        LusubTmp = SBXMLSec.__Global.FindChildElementXAdES(TmpElement, "ByKey", FNamespaceURI);
                        if (LusubTmp != null)
                        {
                            FResponderIDType = 2;
                            FResponderID = SBStrUtils.__Global.StringTrim(SBXMLUtils.__Global.GetStrictTextFromXMLElement(LusubTmp));
                        } 
                        else
                        {
                            FResponderID = SBStrUtils.__Global.StringTrim(SBXMLUtils.__Global.GetTextFromXMLElement(TmpElement));
                        }
                    }
                }
            }

            // A missing ProducedAt child leaves FProducedAt unchanged, like the other optional
            // children.
            TmpElement = SBXMLSec.__Global.FindChildElementXAdES(Element, "ProducedAt", FNamespaceURI);
            if (TmpElement != null)
            {
                FProducedAt = SBStrUtils.__Global.StringTrim(SBXMLUtils.__Global.GetStrictTextFromXMLElement(TmpElement));
            }
        }

        /// <summary>
        /// Writes ResponderID before ProducedAt, and both are always present, even when empty; URI
        /// is added as an attribute only when set.
        /// </summary>
        public override TElXMLDOMElement SaveToXML(TElXMLDOMDocument Document, TElXMLCustomFormatter Formatter)
        {
            TElXMLDOMElement eTmp1, eTmp2;

            TElXMLDOMElement Result = base.SaveToXML(Document, Formatter);
            if (!string.IsNullOrEmpty(FURI))
            {
                Result["URI"] = FURI;
            }

            if (FVersion == 1 || FVersion == 2)
            {
                eTmp1 = Document.CreateElementNS(FNamespaceURI, "ResponderID");
                TElXMLCustomFormatter.AppendElementWithText(Formatter, Result, eTmp1, FResponderID, 0);
            } 
            else
            {
                eTmp1 = Document.CreateElementNS(FNamespaceURI, "ResponderID");
                // The ByName or ByKey child is added to eTmp1 between Push(Result) and Pop. Only
                // after that is eTmp1 itself appended to Result, so the nested element is complete
                // before it is attached.
                TElXMLCustomFormatter.Push(Formatter, Result);
                if (FResponderIDType == 2)
                {
                    eTmp2 = Document.CreateElementNS(FNamespaceURI, "ByKey");
                } else
                {
                    eTmp2 = Document.CreateElementNS(FNamespaceURI, "ByName");
                }

                TElXMLCustomFormatter.AppendElementWithText(Formatter, eTmp1, eTmp2, FResponderID, 0);
                TElXMLCustomFormatter.Pop(Formatter);
                TElXMLCustomFormatter.AppendElement(Formatter, Result, eTmp1);
            }

            // ProducedAt holds the stored text as is; ProducedAtUTC is the way to set it from a
            // DateTime.
            eTmp1 = Document.CreateElementNS(FNamespaceURI, "ProducedAt");
            TElXMLCustomFormatter.AppendElementWithText(Formatter, Result, eTmp1, FProducedAt, 0);

            return Result;
        }

        #region Public properties

        public string ResponderID
        {
            get { return FResponderID; }
            set { FResponderID = value; }
        }

        public string ProducedAt
        {
            get { return FProducedAt; }
            set { FProducedAt = value; }
        }

        /// <summary>
        /// Converts through FProducedAt on every access, the same way IssueTimeUTC does for CRL
        /// identifiers.
        /// </summary>
        public DateTime ProducedAtUTC
        {
            get { return GetProducedAtUTC(); }
            set { SetProducedAtUTC(value); }
        }

        public string URI
        {
            get { return FURI; }
            set { FURI = value; }
        }

        /// <summary>
        /// The setter goes through SetResponderIDType, so assigning in versions 1 or 2 throws. The
        /// getter has no such check.
        /// </summary>
        public short ResponderIDType
        {
            get { return FResponderIDType; }
            set { SetResponderIDType(value); }
        }
        #endregion

        #region MetaClass
        public override TElXMLAdESElement.MetaClass GetMetaClass()
        {
            return MetaClass.Instance;
        }
        /// <summary>
        /// A single shared descriptor with the same Create pattern as the CRL identifier's: only
        /// the three-argument Create overrides the base.
        /// </summary>
        public new class MetaClass : TElXMLAdESElement.MetaClass
        {
            public static readonly MetaClass Instance = new MetaClass();
            protected internal MetaClass() : base()
            { }

            public override Type ActualType()
            {
                return typeof (TElXMLOCSPIdentifier);
            }

            public new object Create(short AVersion)
            {
                return new TElXMLOCSPIdentifier(AVersion);
            }

            public new object Create(short AVersion, string AName)
            {
                return new TElXMLOCSPIdentifier(AVersion, AName);
            }

            public override object Create(short AVersion, string AName, bool SupportedV141)
            {
                return new TElXMLOCSPIdentifier(AVersion, AName, SupportedV141);
            }
        }
        #endregion
    }

    /// <summary>
    /// An any-type element named "OtherRef" by default; it adds no fields, and all loading, saving
    /// and clearing come from TElXMLAnyType.
    /// </summary>
    public class TElXMLOtherRef : TElXMLAnyType
    {
        #region Protected members
        /// <summary>
        /// Returns a new, empty OtherRef for the version; content is not carried over.
        /// </summary>
        protected internal override TElXMLAdESElement CreateInstance(short AVersion)
        {
            TElXMLAdESElement Result = new TElXMLOtherRef(AVersion);
            return Result;
        }
        #endregion

        public TElXMLOtherRef(short AVersion) : this(AVersion, "OtherRef", false)
        { }

        public TElXMLOtherRef(short AVersion, string AName) : this(AVersion, AName, false)
        { }

        public TElXMLOtherRef(short AVersion, string AName, bool SupportedV141) : base(AVersion, AName, SupportedV141)
        { }

        #region MetaClass
        public override TElXMLAdESElement.MetaClass GetMetaClass()
        {
            return MetaClass.Instance;
        }
        /// <summary>
        /// Descends from the any-type MetaClass and reports TElXMLOtherRef as the actual type; the
        /// hidden Create overloads behave as in the other two classes.
        /// </summary>
        public new class MetaClass : TElXMLAnyType.MetaClass
        {
            public static readonly MetaClass Instance = new MetaClass();
            protected internal MetaClass() : base()
            { }

            public override Type ActualType()
            {
                return typeof (TElXMLOtherRef);
            }

            public new object Create(short AVersion)
            {
                return new TElXMLOtherRef(AVersion);
            }

            public new object Create(short AVersion, string AName)
            {
                return new TElXMLOtherRef(AVersion, AName);
            }

            public override object Create(short AVersion, string AName, bool SupportedV141)
            {
                return new TElXMLOtherRef(AVersion, AName, SupportedV141);
            }
        }
        #endregion
    }
}
