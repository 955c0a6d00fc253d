/*
 * Keeps one object for each known certificate extension type, plus an owned list of extra generic
 * extensions, and lets callers read, copy, clear, load and save the whole set. The constructor
 * creates every slot, and Destroy frees each one. Load first clears every slot, then gives this
 * object to an extension reader that fills it from a byte buffer. Save gives it to an extension
 * writer and returns the encoded bytes. Assign and CopyExtension copy each extension by moving its
 * encoded value and OID. The second class parses the subject key identifier from its encoded
 * value.
 */
using System.Runtime.CompilerServices;

namespace SBX509Ext {
/// <summary>
/// Each fixed extension field is always non-null between construction and Destroy. Clear, Assign
/// and ClearExtensions call members on them without null checks.
/// </summary>
public class TElCertificateExtensions : SBBaseClasses.TSBDisposableBase {
    /// <summary>
    /// The constructor creates each of these fields and Destroy frees them. The properties that
    /// have setters store the given reference directly in the field.
    /// </summary>
    protected internal TElAuthorityKeyIdentifierExtension FAuthorityKeyIdentifier;
    protected internal TElSubjectKeyIdentifierExtension FSubjectKeyIdentifier;
    protected internal TElKeyUsageExtension FKeyUsage;
    protected internal TElPrivateKeyUsagePeriodExtension FPrivateKeyUsagePeriod;
    protected internal TElCertificatePoliciesExtension FCertificatePolicies;
    protected internal TElPolicyMappingsExtension FPolicyMappings;
    /// <summary>
    /// Both alternative-name slots share one type. The constructor tells them apart by passing
    /// false for the subject and true for the issuer.
    /// </summary>
    protected internal TElAlternativeNameExtension FSubjectAlternativeName;
    protected internal TElAlternativeNameExtension FIssuerAlternativeName;
    protected internal TElBasicConstraintsExtension FBasicConstraints;
    protected internal TElNameConstraintsExtension FNameConstraints;
    protected internal TElPolicyConstraintsExtension FPolicyConstraints;
    protected internal TElExtendedKeyUsageExtension FExtendedKeyUsage;
    protected internal TElCRLDistributionPointsExtension FCRLDistributionPoints;
    protected internal TElFreshestCRLExtension FFreshestCRL;
    protected internal TElAuthorityInformationAccessExtension FAuthorityInformationAccess;
    protected internal TElNetscapeCertTypeExtension FNetscapeCertType;
    protected internal TElNetscapeComment FNetscapeComment;
    protected internal TElNetscapeCAPolicy FNetscapeCAPolicy;
    protected internal TElNetscapeCARevokeURL FNetscapeCARevokeURL;
    protected internal TElNetscapeRevokeURL FNetscapeRevokeURL;
    protected internal TElNetscapeServerName FNetscapeServerName;
    protected internal TElNetscapeBaseURL FNetscapeBaseURL;
    protected internal TElNetscapeRenewalURL FNetscapeRenewalURL;
    protected internal TElCommonName FCommonName;
    protected internal TElSubjectDirectoryAttributesExtension FSubjectDirectoryAttributes;
    protected internal TElOCSPNoCheckExtension FOCSPNoCheck;
    protected internal TElQualifiedStatementsExtension FQualifiedStatements;
    /// <summary>
    /// A plain integer that this class never interprets. ClearExtensions resets it to 0, Assign
    /// copies it from the source, and the Included property reads and writes it.
    /// </summary>
    protected internal int FIncluded;


    /// <summary>
    /// Holds TElCustomExtension objects that this instance owns. Entries are freed when they are
    /// removed through ClearOtherList, SetOtherCount or RemoveOther.
    /// </summary>
    protected internal SBLists.ArrayList FOtherList;
    /// <summary>
    /// Takes entries from the front one at a time. Each entry is removed from the list before it is
    /// freed, so the list never holds a freed object. An empty list makes the loop exit at once.
    /// </summary>
    protected internal void ClearOtherList() {
        while (FOtherList.Count > 0) {
            TElCustomExtension element = FOtherList[0] as TElCustomExtension;
            FOtherList.RemoveAt(0);
            // FreeAndNil takes a ref object, so the typed local is copied into an object variable
            // and cast back afterwards.
            object changedVar_1 = element;
            SBUtils.__Global.FreeAndNil(ref changedVar_1);
            element = (TElCustomExtension)changedVar_1;
        }
    }

    protected internal int GetOtherCount() {
        int result = FOtherList.Count;
        return result;
    }

    /// <summary>
    /// Makes the list exactly Value long. When shrinking, it removes and frees entries from the
    /// end. When growing, it appends blank TElCustomExtension objects. Example: with 3 entries,
    /// Value 1 frees the entries at indices 2 and 1. Value 5 appends two blanks. Value 3 does
    /// nothing.
    /// </summary>
    protected internal void SetOtherCount(int Value) {
        if (Value < FOtherList.Count) {
            while (FOtherList.Count > Value) {
                TElCustomExtension element = FOtherList[FOtherList.Count - 1] as TElCustomExtension;
                FOtherList.RemoveAt(FOtherList.Count - 1);
                object changedVar_2 = element;
                SBUtils.__Global.FreeAndNil(ref changedVar_2);
                element = (TElCustomExtension)changedVar_2;
            }
        } else if (Value > FOtherList.Count) {
            while (FOtherList.Count < Value) {
                FOtherList.Add(new TElCustomExtension());
            }
        }
    }

    /// <summary>
    /// Passes Index straight to the list with no range check here. The cast returns the entry as a
    /// TElCustomExtension.
    /// </summary>
    public TElCustomExtension GetOtherExtensions(int Index) {
        TElCustomExtension result;
        result = FOtherList[Index] as TElCustomExtension;
        return result;
    }

    /// <summary>
    /// Creates every fixed slot and the empty other-extension list, so later calls can use all
    /// fields without checking for null.
    /// </summary>
    public TElCertificateExtensions() : base() {
        FAuthorityKeyIdentifier = new TElAuthorityKeyIdentifierExtension();
        FSubjectKeyIdentifier = new TElSubjectKeyIdentifierExtension();
        FKeyUsage = new TElKeyUsageExtension();
        FPrivateKeyUsagePeriod = new TElPrivateKeyUsagePeriodExtension();
        FSubjectAlternativeName = new TElAlternativeNameExtension(false);
        FIssuerAlternativeName = new TElAlternativeNameExtension(true);
        FBasicConstraints = new TElBasicConstraintsExtension();
        FExtendedKeyUsage = new TElExtendedKeyUsageExtension();
        FPolicyMappings = new TElPolicyMappingsExtension();
        FNameConstraints = new TElNameConstraintsExtension();
        FPolicyConstraints = new TElPolicyConstraintsExtension();
        FCertificatePolicies = new TElCertificatePoliciesExtension();
        FCRLDistributionPoints = new TElCRLDistributionPointsExtension();
        FFreshestCRL = new TElFreshestCRLExtension();
        FAuthorityInformationAccess = new TElAuthorityInformationAccessExtension();
        FNetscapeCertType = new TElNetscapeCertTypeExtension();
        FNetscapeCAPolicy = new TElNetscapeCAPolicy();
        FNetscapeCARevokeURL = new TElNetscapeCARevokeURL();
        FNetscapeRevokeURL = new TElNetscapeRevokeURL();
        FNetscapeServerName = new TElNetscapeServerName();
        FNetscapeBaseURL = new TElNetscapeBaseURL();
        FNetscapeRenewalURL = new TElNetscapeRenewalURL();
        FNetscapeComment = new TElNetscapeComment();
        FCommonName = new TElCommonName();
        FSubjectDirectoryAttributes = new TElSubjectDirectoryAttributesExtension();
        FOCSPNoCheck = new TElOCSPNoCheckExtension();
        FQualifiedStatements = new TElQualifiedStatementsExtension();
        FOtherList = new SBLists.ArrayList();
    }

    /// <summary>
    /// Frees each fixed slot and sets its field to null, then frees the other extensions, then the
    /// list, then calls the base Destroy.
    /// </summary>
    public override void Destroy() {
        var Self = this;
        object changedVar_3 = FAuthorityKeyIdentifier;
        SBUtils.__Global.FreeAndNil(ref changedVar_3);
        FAuthorityKeyIdentifier = (TElAuthorityKeyIdentifierExtension)changedVar_3;
        changedVar_3 = FKeyUsage;
        SBUtils.__Global.FreeAndNil(ref changedVar_3);
        FKeyUsage = (TElKeyUsageExtension)changedVar_3;
        changedVar_3 = FPrivateKeyUsagePeriod;
        SBUtils.__Global.FreeAndNil(ref changedVar_3);
        FPrivateKeyUsagePeriod = (TElPrivateKeyUsagePeriodExtension)changedVar_3;
        changedVar_3 = FSubjectAlternativeName;
        SBUtils.__Global.FreeAndNil(ref changedVar_3);
        FSubjectAlternativeName = (TElAlternativeNameExtension)changedVar_3;
        changedVar_3 = FIssuerAlternativeName;
        SBUtils.__Global.FreeAndNil(ref changedVar_3);
        FIssuerAlternativeName = (TElAlternativeNameExtension)changedVar_3;
        changedVar_3 = FBasicConstraints;
        SBUtils.__Global.FreeAndNil(ref changedVar_3);
        FBasicConstraints = (TElBasicConstraintsExtension)changedVar_3;
        changedVar_3 = FExtendedKeyUsage;
        SBUtils.__Global.FreeAndNil(ref changedVar_3);
        FExtendedKeyUsage = (TElExtendedKeyUsageExtension)changedVar_3;
        changedVar_3 = FPolicyMappings;
        SBUtils.__Global.FreeAndNil(ref changedVar_3);
        FPolicyMappings = (TElPolicyMappingsExtension)changedVar_3;
        changedVar_3 = FNameConstraints;
        SBUtils.__Global.FreeAndNil(ref changedVar_3);
        FNameConstraints = (TElNameConstraintsExtension)changedVar_3;
        changedVar_3 = FPolicyConstraints;
        SBUtils.__Global.FreeAndNil(ref changedVar_3);
        FPolicyConstraints = (TElPolicyConstraintsExtension)changedVar_3;
        changedVar_3 = FSubjectKeyIdentifier;
        SBUtils.__Global.FreeAndNil(ref changedVar_3);
        FSubjectKeyIdentifier = (TElSubjectKeyIdentifierExtension)changedVar_3;
        changedVar_3 = FCertificatePolicies;
        SBUtils.__Global.FreeAndNil(ref changedVar_3);
        FCertificatePolicies = (TElCertificatePoliciesExtension)changedVar_3;
        changedVar_3 = FCRLDistributionPoints;
        SBUtils.__Global.FreeAndNil(ref changedVar_3);
        FCRLDistributionPoints = (TElCRLDistributionPointsExtension)changedVar_3;
        changedVar_3 = FFreshestCRL;
        SBUtils.__Global.FreeAndNil(ref changedVar_3);
        FFreshestCRL = (TElFreshestCRLExtension)changedVar_3;
        changedVar_3 = FAuthorityInformationAccess;
        SBUtils.__Global.FreeAndNil(ref changedVar_3);
        FAuthorityInformationAccess = (TElAuthorityInformationAccessExtension)changedVar_3;
        changedVar_3 = FOCSPNoCheck;
        SBUtils.__Global.FreeAndNil(ref changedVar_3);
        FOCSPNoCheck = (TElOCSPNoCheckExtension)changedVar_3;
        changedVar_3 = FQualifiedStatements;
        SBUtils.__Global.FreeAndNil(ref changedVar_3);
        FQualifiedStatements = (TElQualifiedStatementsExtension)changedVar_3;
        changedVar_3 = FNetscapeCertType;
        SBUtils.__Global.FreeAndNil(ref changedVar_3);
        FNetscapeCertType = (TElNetscapeCertTypeExtension)changedVar_3;
        changedVar_3 = FNetscapeCAPolicy;
        SBUtils.__Global.FreeAndNil(ref changedVar_3);
        FNetscapeCAPolicy = (TElNetscapeCAPolicy)changedVar_3;
        changedVar_3 = FNetscapeCARevokeURL;
        SBUtils.__Global.FreeAndNil(ref changedVar_3);
        FNetscapeCARevokeURL = (TElNetscapeCARevokeURL)changedVar_3;
        changedVar_3 = FNetscapeRevokeURL;
        SBUtils.__Global.FreeAndNil(ref changedVar_3);
        FNetscapeRevokeURL = (TElNetscapeRevokeURL)changedVar_3;
        changedVar_3 = FNetscapeServerName;
        SBUtils.__Global.FreeAndNil(ref changedVar_3);
        FNetscapeServerName = (TElNetscapeServerName)changedVar_3;
        changedVar_3 = FNetscapeBaseURL;
        SBUtils.__Global.FreeAndNil(ref changedVar_3);
        FNetscapeBaseURL = (TElNetscapeBaseURL)changedVar_3;
        changedVar_3 = FNetscapeRenewalURL;
        SBUtils.__Global.FreeAndNil(ref changedVar_3);
        FNetscapeRenewalURL = (TElNetscapeRenewalURL)changedVar_3;
        changedVar_3 = FNetscapeComment;
        SBUtils.__Global.FreeAndNil(ref changedVar_3);
        FNetscapeComment = (TElNetscapeComment)changedVar_3;
        changedVar_3 = FCommonName;
        SBUtils.__Global.FreeAndNil(ref changedVar_3);
        FCommonName = (TElCommonName)changedVar_3;
        changedVar_3 = FSubjectDirectoryAttributes;
        SBUtils.__Global.FreeAndNil(ref changedVar_3);
        FSubjectDirectoryAttributes = (TElSubjectDirectoryAttributesExtension)changedVar_3;
        // This must run before FOtherList itself is freed, because it reads the list to free each
        // entry it holds.
        Self.ClearOtherList();
        changedVar_3 = FOtherList;
        SBUtils.__Global.FreeAndNil(ref changedVar_3);
        FOtherList = (SBLists.ArrayList)changedVar_3;
        base.Destroy();
    }

    /// <summary>
    /// Returns false and leaves the list unchanged when Index is at or past Count. Example: with 2
    /// entries, RemoveOther(2) returns false. RemoveOther(0) frees the first entry and the second
    /// entry moves to index 0.
    /// </summary>
    public bool RemoveOther(int Index) {
        TElCustomExtension element;
        object changedVar_4;
        bool result;
        if (Index < FOtherList.Count) {
            element = FOtherList[Index] as TElCustomExtension;
            changedVar_4 = element;
            SBUtils.__Global.FreeAndNil(ref changedVar_4);
            element = (TElCustomExtension)changedVar_4;
            FOtherList.RemoveAt(Index);
            result = true;
        } else {
            result = false;
        }

        return result;
    }

    /// <summary>
    /// Resets each fixed slot in place through its own Clear, so the slot objects stay the same
    /// instances. Frees and removes every other extension and sets FIncluded back to 0.
    /// </summary>
    public void ClearExtensions() {
        var Self = this;
        FAuthorityKeyIdentifier.Clear();
        FSubjectKeyIdentifier.Clear();
        FKeyUsage.Clear();
        FPrivateKeyUsagePeriod.Clear();
        FCertificatePolicies.Clear();
        FPolicyMappings.Clear();
        FSubjectAlternativeName.Clear();
        FIssuerAlternativeName.Clear();
        FBasicConstraints.Clear();
        FNameConstraints.Clear();
        FPolicyConstraints.Clear();
        FExtendedKeyUsage.Clear();
        FCRLDistributionPoints.Clear();
        FFreshestCRL.Clear();
        FAuthorityInformationAccess.Clear();
        FNetscapeCertType.Clear();
        FNetscapeComment.Clear();
        FNetscapeCAPolicy.Clear();
        FNetscapeCARevokeURL.Clear();
        FNetscapeRevokeURL.Clear();
        FNetscapeServerName.Clear();
        FNetscapeBaseURL.Clear();
        FNetscapeRenewalURL.Clear();
        FCommonName.Clear();
        FSubjectDirectoryAttributes.Clear();
        FOCSPNoCheck.Clear();
        FQualifiedStatements.Clear();
        Self.ClearOtherList();
        FIncluded = 0;
    }

    /// <summary>
    /// Makes this object match Source. It first clears everything, then copies each fixed slot by
    /// value and OID through CopyExtension. Source must be non-null, because its fields are read
    /// directly.
    /// </summary>
    public void Assign(TElCertificateExtensions Source) {
        TElCertificateExtensions Self = this;
        Self.ClearExtensions();
        CopyExtension(Source.FAuthorityKeyIdentifier, FAuthorityKeyIdentifier);
        CopyExtension(Source.FSubjectKeyIdentifier, FSubjectKeyIdentifier);
        CopyExtension(Source.FKeyUsage, FKeyUsage);
        CopyExtension(Source.FPrivateKeyUsagePeriod, FPrivateKeyUsagePeriod);
        CopyExtension(Source.FCertificatePolicies, FCertificatePolicies);
        CopyExtension(Source.FPolicyMappings, FPolicyMappings);
        CopyExtension(Source.FSubjectAlternativeName, FSubjectAlternativeName);
        CopyExtension(Source.FIssuerAlternativeName, FIssuerAlternativeName);
        CopyExtension(Source.FBasicConstraints, FBasicConstraints);
        CopyExtension(Source.FNameConstraints, FNameConstraints);
        CopyExtension(Source.FPolicyConstraints, FPolicyConstraints);
        CopyExtension(Source.FExtendedKeyUsage, FExtendedKeyUsage);
        CopyExtension(Source.FCRLDistributionPoints, FCRLDistributionPoints);
        CopyExtension(Source.FFreshestCRL, FFreshestCRL);
        CopyExtension(Source.FAuthorityInformationAccess, FAuthorityInformationAccess);
        CopyExtension(Source.FNetscapeCertType, FNetscapeCertType);
        CopyExtension(Source.FNetscapeComment, FNetscapeComment);
        CopyExtension(Source.FNetscapeCAPolicy, FNetscapeCAPolicy);
        CopyExtension(Source.FNetscapeCARevokeURL, FNetscapeCARevokeURL);
        CopyExtension(Source.FNetscapeRevokeURL, FNetscapeRevokeURL);
        CopyExtension(Source.FNetscapeServerName, FNetscapeServerName);
        CopyExtension(Source.FNetscapeBaseURL, FNetscapeBaseURL);
        CopyExtension(Source.FNetscapeRenewalURL, FNetscapeRenewalURL);
        CopyExtension(Source.FCommonName, FCommonName);
        CopyExtension(Source.FSubjectDirectoryAttributes, FSubjectDirectoryAttributes);
        CopyExtension(Source.FOCSPNoCheck, FOCSPNoCheck);
        CopyExtension(Source.FQualifiedStatements, FQualifiedStatements);
        // FIncluded is copied as a raw integer, with no check against the slots that were actually
        // copied.
        FIncluded = Source.FIncluded;
        // ClearExtensions has just emptied the list, so this only appends blank entries, one for
        // each source entry. The loop then fills them. Example: a source with 2 other extensions
        // gets 2 blanks, filled at i = 0 and i = 1.
        Self.SetOtherCount(Source.FOtherList.Count);
        // stop is computed once from the source count. For an empty source it is -1, and the loop
        // body never runs.
        for (int i = 0, stop = Source.FOtherList.Count - 1; i <= stop; i++) {
            // Both sides use the OtherExtensions indexer, so the entries are copied through
            // CopyExtension, not shared.
            CopyExtension(Source[i], Self[i]);
        }
    }

    /// <summary>
    /// Builds the encoded extension block through a writer bound to this object. The writer is
    /// freed in the finally block even if WriteExtensions throws, in which case no result is
    /// returned.
    /// </summary>
    public byte[] Save() {
        byte[] result;
        TElExtensionWriter writer = new TElExtensionWriter(this, true);
        try {
            // Turns off the writer's A3 prefix option before writing. The output is whatever
            // WriteExtensions produces with that setting.
            writer.UseA3Prefix = false;
            result = writer.WriteExtensions();
        } finally {
            object changedVar_5 = writer;
            SBUtils.__Global.FreeAndNil(ref changedVar_5);
            writer = (TElExtensionWriter)changedVar_5;
        }

        return result;
    }

    /// <summary>
    /// Clears all slots first, so extensions missing from the buffer cannot keep values from an
    /// earlier load. The reader then parses Count bytes starting at StartIndex into this object.
    /// </summary>
    public void Load(byte[] Buffer, int StartIndex, int Count) {
        TElCertificateExtensions Self = this;
        Self.ClearExtensions();
        TElExtensionReader reader = new TElExtensionReader(this, false);
        try {
            // If parsing throws, the reader is still freed in the finally block, and this object
            // stays cleared or only partly filled.
            reader.ParseExtensions(Buffer, StartIndex, Count);
        } finally {
            object changedVar_6 = reader;
            SBUtils.__Global.FreeAndNil(ref changedVar_6);
            reader = (TElExtensionReader)changedVar_6;
        }
    }

    /// <summary>
    /// Properties without a setter only return the slot object. Callers change the extension
    /// through that object rather than replacing it.
    /// </summary>
    public TElAuthorityKeyIdentifierExtension AuthorityKeyIdentifier { get {
        return FAuthorityKeyIdentifier;
    } }
    public TElSubjectKeyIdentifierExtension SubjectKeyIdentifier { get {
        return FSubjectKeyIdentifier;
    } }
    /// <summary>
    /// The setter stores the given reference as is. Destroy, ClearExtensions and Assign then act on
    /// the new object.
    /// </summary>
    public TElKeyUsageExtension KeyUsage { get {
        return FKeyUsage;
    }

        set {
            FKeyUsage = value;
        }
    }
    public TElPrivateKeyUsagePeriodExtension PrivateKeyUsagePeriod { get {
        return FPrivateKeyUsagePeriod;
    }

        set {
            FPrivateKeyUsagePeriod = value;
        }
    }
    public TElCertificatePoliciesExtension CertificatePolicies { get {
        return FCertificatePolicies;
    } }
    public TElPolicyMappingsExtension PolicyMappings { get {
        return FPolicyMappings;
    }

        set {
            FPolicyMappings = value;
        }
    }
    public TElAlternativeNameExtension SubjectAlternativeName { get {
        return FSubjectAlternativeName;
    }

        set {
            FSubjectAlternativeName = value;
        }
    }
    public TElAlternativeNameExtension IssuerAlternativeName { get {
        return FIssuerAlternativeName;
    }

        set {
            FIssuerAlternativeName = value;
        }
    }
    public TElBasicConstraintsExtension BasicConstraints { get {
        return FBasicConstraints;
    }

        set {
            FBasicConstraints = value;
        }
    }
    public TElNameConstraintsExtension NameConstraints { get {
        return FNameConstraints;
    } }
    public TElPolicyConstraintsExtension PolicyConstraints { get {
        return FPolicyConstraints;
    }

        set {
            FPolicyConstraints = value;
        }
    }
    public TElExtendedKeyUsageExtension ExtendedKeyUsage { get {
        return FExtendedKeyUsage;
    } }
    public TElCRLDistributionPointsExtension CRLDistributionPoints { get {
        return FCRLDistributionPoints;
    } }
    public TElFreshestCRLExtension FreshestCRL { get {
        return FFreshestCRL;
    } }
    public TElAuthorityInformationAccessExtension AuthorityInformationAccess { get {
        return FAuthorityInformationAccess;
    } }
    public TElNetscapeCertTypeExtension NetscapeCertType { get {
        return FNetscapeCertType;
    }

        set {
            FNetscapeCertType = value;
        }
    }
    public TElNetscapeComment NetscapeComment { get {
        return FNetscapeComment;
    }

        set {
            FNetscapeComment = value;
        }
    }
    public TElNetscapeBaseURL NetscapeBaseURL { get {
        return FNetscapeBaseURL;
    }

        set {
            FNetscapeBaseURL = value;
        }
    }
    public TElNetscapeRevokeURL NetscapeRevokeURL { get {
        return FNetscapeRevokeURL;
    }

        set {
            FNetscapeRevokeURL = value;
        }
    }
    public TElNetscapeCARevokeURL NetscapeCARevokeURL { get {
        return FNetscapeCARevokeURL;
    }

        set {
            FNetscapeCARevokeURL = value;
        }
    }
    public TElNetscapeRenewalURL NetscapeRenewalURL { get {
        return FNetscapeRenewalURL;
    }

        set {
            FNetscapeRenewalURL = value;
        }
    }
    public TElNetscapeCAPolicy NetscapeCAPolicy { get {
        return FNetscapeCAPolicy;
    }

        set {
            FNetscapeCAPolicy = value;
        }
    }
    public TElNetscapeServerName NetscapeServerName { get {
        return FNetscapeServerName;
    }

        set {
            FNetscapeServerName = value;
        }
    }
    public TElCommonName CommonName { get {
        return FCommonName;
    }

        set {
            FCommonName = value;
        }
    }
    public TElSubjectDirectoryAttributesExtension SubjectDirectoryAttributes { get {
        return FSubjectDirectoryAttributes;
    } }
    public TElOCSPNoCheckExtension OCSPNoCheck { get {
        return FOCSPNoCheck;
    } }
    public TElQualifiedStatementsExtension QualifiedStatements { get {
        return FQualifiedStatements;
    } }
    /// <summary>
    /// The attribute gives the indexer the property name OtherExtensions instead of the default
    /// Item. The get accessor goes through GetOtherExtensions, so it has the same range behaviour.
    /// </summary>
    [IndexerName("OtherExtensions")]
    public TElCustomExtension this[int Index] { get {
        var Self = this;
        return Self.GetOtherExtensions(Index);
    } }
    /// <summary>
    /// Setting OtherCount resizes the list through SetOtherCount. Lowering it frees entries from
    /// the end, and raising it adds blank TElCustomExtension objects.
    /// </summary>
    public int OtherCount { get {
        var Self = this;
        return Self.GetOtherCount();
    }

        set {
            var Self = this;
            Self.SetOtherCount(value);
        }
    }
    public int Included { get {
        return FIncluded;
    }

        set {
            FIncluded = value;
        }
    }

    /// <summary>
    /// Copies one extension by clearing Dest, then passing it Src's value and then Src's OID. A
    /// typed Dest parses the value in its own SetValue and may raise an error on bad data. A Dest
    /// whose SetOID does nothing keeps its own OID.
    /// </summary>
    internal static void CopyExtension(TElCustomExtension Src, TElCustomExtension Dest) {
        Dest.Clear();
        Dest.SetValue(Src.GetValue());
        Dest.SetOID(Src.GetOID());
    }
}
}

namespace SBX509Ext {
/// <summary>
/// Stores the raw key identifier bytes of the subject key identifier extension. The OID is fixed by
/// GetOID and cannot be changed.
/// </summary>
public class TElSubjectKeyIdentifierExtension : TElCustomExtension {
    /// <summary>
    /// Set either by parsing an encoded value in SetValue, where it takes the parsed tag's Content,
    /// or by SetKeyIdentifier, which stores a clone of the given array.
    /// </summary>
    protected internal byte[] FKeyIdentifier;
    /// <summary>
    /// Leaves an empty array rather than null. After Clear, KeyIdentifier therefore returns a
    /// zero-length array.
    /// </summary>
    protected internal override void Clear() {
        SBUtils.__Global.SetLength(ref FKeyIdentifier, 0);
    }

    /// <summary>
    /// Returns a clone of the shared OID constant, so a caller that changes the returned array
    /// cannot change the constant.
    /// </summary>
    protected internal override byte[] GetOID() {
        byte[] result;
        result = SBBufferUtils.__Global.CloneArray(__Global.SB_CERT_OID_SUBJECT_KEY_IDENTIFIER);
        return result;
    }

    /// <summary>
    /// Does nothing on purpose in effect, since the OID is fixed. The SetOID call in CopyExtension
    /// has no effect on this type.
    /// </summary>
    protected internal override void SetOID(byte[] Value) {
    }

    /// <summary>
    /// Passes Value to the base implementation first, then parses it. The buffer must load as a
    /// constrained tag that has exactly one field, and that field must pass CheckType(4, false).
    /// Anything else, such as a buffer with two top-level fields or one that fails to load, leads
    /// to RaiseInvalidExtensionError.
    /// </summary>
    protected internal override void SetValue(byte[] Value) {
        var Self = this;
        base.SetValue(Value);
        // The temporary tag is freed in the finally block, whether parsing succeeds or raises an
        // error.
        SBASN1Tree.TElASN1ConstrainedTag tag = SBASN1Tree.TElASN1ConstrainedTag.CreateInstance();
        try {
            if (tag.LoadFromBuffer(Value)) {
                if ((tag.Count == 1) && tag.GetField(0).CheckType(4, false)) {
                    // The identifier is taken from the Content of the single field found above.
                    FKeyIdentifier = (tag.GetField(0) as SBASN1Tree.TElASN1CustomTag).Content;
                } else {
                    Self.RaiseInvalidExtensionError();
                }
            } else {
                Self.RaiseInvalidExtensionError();
            }
        } finally {
            object changedVar_7 = tag;
            SBUtils.__Global.FreeAndNil(ref changedVar_7);
            tag = (SBASN1Tree.TElASN1ConstrainedTag)changedVar_7;
        }
    }

    /// <summary>
    /// Stores a clone, so later changes to the caller's array do not change the stored identifier.
    /// </summary>
    protected internal void SetKeyIdentifier(byte[] V) {
        FKeyIdentifier = SBBufferUtils.__Global.CloneArray(V);
    }

    /// <summary>
    /// The getter returns the stored array itself. Changing the elements of the returned array
    /// changes the identifier held here, while the setter goes through SetKeyIdentifier and clones
    /// its input.
    /// </summary>
    public byte[] KeyIdentifier { get {
        return FKeyIdentifier;
    }

        set {
            var Self = this;
            Self.SetKeyIdentifier(value);
        }
    }

    public TElSubjectKeyIdentifierExtension() : base() {
    }
}
}
