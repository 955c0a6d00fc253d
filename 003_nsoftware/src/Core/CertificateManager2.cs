/*
 * Holds one certificate or certificate request plus an optional issuing CA certificate, and
 * exposes their X.509 extensions as named string properties alongside generation, signing,
 * loading, export and validation. Two owned CertificateEntry objects, PrimaryHolder and CaHolder,
 * exist for the whole lifetime of the component. ActiveHolder and ActiveCaHolder either point at
 * them or are null, and most operations read ActiveHolder's kind (1 for a certificate, 2 for a
 * request) to choose between its NativeCertificate and its NativeRequest. Config names that start
 * with "Ext" pass through GetConfig and SetConfig to GetExtensionValue and SetExtensionValue,
 * which parse "Name[suffix]" and keep each extension's bit in Extensions.Included in step with its
 * content. GenerateAndSign fills a GenerationState and hands it to one of four static generators,
 * and remote-sign events are forwarded to the owner's IPasswordEvents.
 */
using System;
using System.Collections.Generic;
using System.Security.Cryptography.X509Certificates;

using System.IO;

namespace Core
{
    [TypeInfoAttribute("CertificateManager", 260, "")]
    public class CertificateManager2 : ProviderSettings
    {
        /// <summary>
        /// Owned entry that lives for the whole component lifetime. SetPrimaryHolder copies a
        /// caller's entry into it rather than keeping the caller's object. The load methods write
        /// straight into its native certificate or native request and then make it active.
        /// </summary>
        protected internal CertificateEntry PrimaryHolder;
        /// <summary>
        /// Owned entry for the issuing CA. SetCaHolder copies into it. When the CA is cleared it is
        /// disposed and replaced by a new entry, so the field is not left null while the component
        /// is alive.
        /// </summary>
        protected internal CertificateEntry CaHolder;
        /// <summary>
        /// Holds either null, meaning nothing is attached, or PrimaryHolder. Every assignment in
        /// this class uses one of those two values. Most public operations check it first and then
        /// read its kind to decide which native object to work on.
        /// </summary>
        protected internal CertificateEntry ActiveHolder;
        /// <summary>
        /// Holds either null or CaHolder. Whether it is null decides between the self-signed and
        /// CA-signed paths in GenerateAndSign, GenerateKey, Validate and UpdateCertificate, and
        /// between issuing a certificate from a request and generating a new request.
        /// </summary>
        protected internal CertificateEntry ActiveCaHolder;
        protected internal CertificateList2 KeyCache;
        /// <summary>
        /// Taken from the owner in the constructor when the owner implements IPasswordEvents. Both
        /// remote-sign callbacks and the password prompts in the load methods go through it. When
        /// it is null, a signing callback returns an empty array as the signature.
        /// </summary>
        protected internal IPasswordEvents ExternalSigner;
        /// <summary>
        /// Read and written only through the "TempPath" config name. ResetState empties it.
        /// </summary>
        protected internal String TempPath;
        /// <summary>
        /// Owned settings object. Its Version and Enabled values decide whether remote-signing
        /// parameters are copied onto the native objects before generation, and how
        /// ExternalHashCalculation is set.
        /// </summary>
        protected internal ExternalCryptoSettings SigningOptions;
        /// <summary>
        /// Symmetric algorithm id set through the "EncAlgorithm" config name. The value 32767 marks
        /// it as unset: ResetState stores that value, and GetConfig then returns an empty string
        /// instead of a name.
        /// </summary>
        protected internal int EncAlgorithm;
        /// <summary>
        /// Text that PbeAlgorithmSelector parses for PFX export (format 3). When it is empty,
        /// ExportToStream uses the default PFX overload, while ExportToFile and ExportToBuffer fall
        /// through to their generic save calls.
        /// </summary>
        protected internal string PfxAlgorithm;
        /// <summary>
        /// Scratch record passed by ref through the four static generators. GenerateAndSign fills
        /// Owner and GenerateFlags. Each generator fills in the algorithm ids and the two
        /// identifier objects, and disposes and nulls those identifiers before it returns.
        /// </summary>
        internal struct GenerationState
        {
            /// <summary>
            /// The component whose entries, signing options and intercept hooks the static
            /// generators act on.
            /// </summary>
            public CertificateManager2 Owner;
            /// <summary>
            /// The generators overwrite this, either from the entry's public key algorithm name or
            /// by deriving it from SigAlgorithm, before the key identifier is created.
            /// </summary>
            public int KeyAlgorithm;
            /// <summary>
            /// Starts as 0 in a new state. The CA, request and from-request generators set it
            /// before any use.
            /// </summary>
            public int HashAlgorithm;
            /// <summary>
            /// Drives creation of SigAlgId. In the self-signed and request paths it also drives the
            /// key algorithm.
            /// </summary>
            public int SigAlgorithm;
            /// <summary>
            /// Created from SigAlgorithm and disposed in the generator's outer finally block, with
            /// the nulled reference written back here.
            /// </summary>
            public SBAlgorithmIdentifier.TElAlgorithmIdentifier SigAlgId;
            /// <summary>
            /// Created from KeyAlgorithm, tuned by the EC and RSA helpers, and disposed in the
            /// generator's inner finally block.
            /// </summary>
            public SBAlgorithmIdentifier.TElAlgorithmIdentifier KeyAlgId;
            /// <summary>
            /// Flags taken from GenerateAndSign and passed to the native Generate calls.
            /// GenerateFromRequest does not read them.
            /// </summary>
            public int GenerateFlags;
        }


        /// <summary>
        /// Inputs and output of one IterateOverExtensions pass. It is passed by ref to the match
        /// helpers so that the caller sees their writes to OutExt and to Exts.Included.
        /// </summary>
        internal struct ExtensionSearch
        {
            /// <summary>
            /// Each match helper clears this before testing. After the walk it therefore holds only
            /// what the last helper wrote: the extension that ended the search, null, or an
            /// extension created because CreateFlag was set.
            /// </summary>
            public SBX509Ext.TElCustomExtension OutExt;
            /// <summary>
            /// A null or empty value switches the helpers to listing mode, where the OID of every
            /// present extension is added to ListToAdd.
            /// </summary>
            public string LookForOid;
            /// <summary>
            /// Encoded form of LookForOid, compared byte for byte with each extension's OID. It is
            /// an empty array when no OID is given, and is not compared in that case.
            /// </summary>
            public byte[] OidBytes;
            /// <summary>
            /// On a matching extension the helpers check remove first, then find, then listing, and
            /// only one of these acts.
            /// </summary>
            public bool RemoveFlag;
            /// <summary>
            /// Extension set of the active certificate or request. IterateOverExtensions fills it
            /// from the entry's kind before the helpers run.
            /// </summary>
            public SBX509Ext.TElCertificateExtensions Exts;
            public bool FindFlag;
            /// <summary>
            /// Used only in find mode. For a standard extension it sets the inclusion bit. For an
            /// unknown OID it appends a new custom extension after the walk.
            /// </summary>
            public bool CreateFlag;
            /// <summary>
            /// When it is non-null, the helpers append OID text to it instead of removing or
            /// returning extensions.
            /// </summary>
            public SBStringList.TElStringList ListToAdd;
        }


        /// <summary>
        /// Returns the component to its freshly built state. Both owned entries and the signing
        /// options are reset, the active pointers are dropped, and the remote-sign handlers are
        /// attached to the current native objects. It dereferences PrimaryHolder, CaHolder and
        /// SigningOptions, so it may only run after they have been created, which the constructor
        /// ensures.
        /// </summary>
        internal void ResetState()
        {
            CertificateManager2 self = this;
            PrimaryHolder.Reset();
            CaHolder.Reset();
            SigningOptions.ResetDefaults();
            // Dropping both pointers detaches everything while the owned entries stay allocated,
            // so later loads and generation reuse them.
            ActiveHolder = null;
            ActiveCaHolder = null;
            // Both entries take the component's list delimiter. The constructor sets that
            // delimiter before it first calls this method.
            PrimaryHolder.ListSeparator = ListDelimiterValue;
            CaHolder.ListSeparator = ListDelimiterValue;
            // Reattaches the signing handlers so that signing on these native objects calls back
            // into this instance. CaHolder only gets the certificate handler because its request
            // object is never generated in this class.
            self.PrepareRequest(PrimaryHolder.NativeRequest);
            self.PrepareCert(PrimaryHolder.NativeCertificate);
            self.PrepareCert(CaHolder.NativeCertificate);
            // The unset marker, so GetConfig("EncAlgorithm") returns an empty string until
            // SetConfig stores an algorithm.
            EncAlgorithm = 32767;
            PfxAlgorithm = "";
            TempPath = "";
        }


        /// <summary>
        /// Completes a newly created key algorithm identifier before generation. An EC identifier
        /// gets the curve named on ActiveHolder, or whatever GetOIDByCurve returns for -1 when
        /// nothing is active. A GOST identifier gets one of two fixed parameter sets, chosen by
        /// PKAlg. Any other identifier is left unchanged.
        /// </summary>
        protected internal void OptionallyTuneupECParams(SBAlgorithmIdentifier.TElAlgorithmIdentifier KeyAlgId, SBAlgorithmIdentifier.TElAlgorithmIdentifier SigAlgId, int PKAlg)
        {
            if (KeyAlgId is SBAlgorithmIdentifier.TElECAlgorithmIdentifier)
            {
                // Stays -1 when no entry is active and is passed on as it is.
                int CP = -1;
                if (ActiveHolder != null)
                {
                    // The curve name is turned into a curve id, then the id into the OID stored on
                    // the identifier.
                    CP = CryptoHelpers.FindEcCurveId(ActiveHolder.CurveName);
                }
                (KeyAlgId as SBAlgorithmIdentifier.TElECAlgorithmIdentifier).Curve = SBECCommon.__Global.GetOIDByCurve(CP);
            }
            else if (KeyAlgId is SBAlgorithmIdentifier.TElGOST3410AlgorithmIdentifier)
            {
                // Key algorithm id 23 selects the R3410-1994 parameter set. Every other GOST key
                // algorithm id gets the EC GOST parameter set.
                if (PKAlg == 23)
                {
                    (KeyAlgId as SBAlgorithmIdentifier.TElGOST3410AlgorithmIdentifier).PublicKeyParamSet =
                        (byte[])SBConstants.__Global.SB_OID_GOST_R3410_1994_PARAM_CP_A;
                }
                else
                {
                    (KeyAlgId as SBAlgorithmIdentifier.TElGOST3410AlgorithmIdentifier).PublicKeyParamSet =
                        (byte[])SBConstants.__Global.SB_OID_EC_GOST_CP_A;
                }
            }
        }


        /// <summary>
        /// Fills in PSS parameters when the key identifier is RSA-PSS: the hash, the MGF hash and
        /// the salt size all follow HashAlg. The signature identifier is updated the same way only
        /// when it is PSS as well. A non-PSS key identifier leaves both identifiers unchanged.
        /// </summary>
        protected internal void OptionallyTuneupRSAParams(SBAlgorithmIdentifier.TElAlgorithmIdentifier KeyAlgId, SBAlgorithmIdentifier.TElAlgorithmIdentifier SigAlgId, int HashAlg)
        {
            // The check is made on the key identifier, so the signature identifier is tuned only
            // when the key identifier is PSS.
            if (KeyAlgId is SBAlgorithmIdentifier.TElRSAPSSAlgorithmIdentifier)
            {
                (KeyAlgId as SBAlgorithmIdentifier.TElRSAPSSAlgorithmIdentifier).HashAlgorithm = HashAlg;
                (KeyAlgId as SBAlgorithmIdentifier.TElRSAPSSAlgorithmIdentifier).SaltSize = SBUtils.__Global.GetDigestSizeBits(HashAlg) >> 3;
                (KeyAlgId as SBAlgorithmIdentifier.TElRSAPSSAlgorithmIdentifier).MGFHashAlgorithm = HashAlg;
                // This check sits inside the key check, so a PSS signature identifier paired with
                // a non-PSS key identifier keeps the defaults it was created with.
                if (SigAlgId is SBAlgorithmIdentifier.TElRSAPSSAlgorithmIdentifier)
                {
                    (SigAlgId as SBAlgorithmIdentifier.TElRSAPSSAlgorithmIdentifier).HashAlgorithm = HashAlg;
                    (SigAlgId as SBAlgorithmIdentifier.TElRSAPSSAlgorithmIdentifier).SaltSize = SBUtils.__Global.GetDigestSizeBits(HashAlg) >> 3;
                    (SigAlgId as SBAlgorithmIdentifier.TElRSAPSSAlgorithmIdentifier).MGFHashAlgorithm = HashAlg;
                }
            }
        }


        /// <summary>
        /// Splits an extension property name of the form "Base[suffix]". The suffix is everything
        /// between the first '[' and the last character. That last character is taken to be the
        /// closing bracket and is dropped without being checked. A name without '[' is returned
        /// whole, with an empty suffix.
        /// </summary>
        protected internal string SplitExtensionName(string name, ref string suffix)
        {
            string baseName;
            int p;

            // Only the first '[' counts, so any later bracket stays inside the suffix.
            p = SBStrUtils.__Global.StringIndexOf(name, '[');
            if (p >= 0)
            {
                // The base name is everything before the bracket. For "SubjAlternativeName[2]" it
                // is "SubjAlternativeName".
                baseName = SBStrUtils.__Global.StringSubstring(name, 0, p - 0);
                // Worked example: "KeyUsage[State]" has length 15 and '[' at position 8. The
                // suffix starts at 9 with length 15 - 8 - 1 - 1 = 5, which gives "State".
                suffix = SBStrUtils.__Global.StringSubstring(name, p + 1, ( (name != null) ? name.Length : 0 ) - p - 1 - 1);
            }
            else
            { 
                baseName = name;
                // Without a bracket the suffix is empty. For several list extensions an empty
                // suffix means "all items" on read and "append" on write.
                suffix = "";
            }
            return baseName;
        }


        /// <summary>
        /// Reads one extension property of the active certificate or request as a string. The base
        /// name picks the extension, by exact name or by prefix for names that carry a sub-field.
        /// The suffix picks what is read. "State" gives 0 for absent, 1 for critical and 2 for
        /// non-critical. "Value" gives the raw encoded bytes, "Count" gives the number of items in
        /// list extensions, and a number selects one list item. Most reads of an absent extension
        /// return an empty string.
        /// </summary>
        protected internal string GetExtensionValue(string name)
        {
            CertificateManager2 self = this;
            SBX509Ext.TElCertificateExtensions exts;
            int i, j, k, flags;
            bool included;
            string baseName, joined;
            
            string suffix = null;
            string result = null;
            
            // This check must come first, because the kind checks below dereference ActiveHolder.
            if (ActiveHolder == null)
            {
                ValueUtilities.ThrowWithCode(0x100002, "No certificate provided");
            }
            
            exts = null;
            // Kind 1 reads the certificate's extensions and kind 2 the request's. Any other kind
            // is reported with the same error as a missing certificate.
            if (ActiveHolder.GetKind() == 1)
            {
                exts = ActiveHolder.NativeCertificate.Extensions;
            }
            else if (ActiveHolder.GetKind() == 2)
            {
                exts = ActiveHolder.NativeRequest.Extensions;
            }
            else
            {
               ValueUtilities.ThrowWithCode(0x100002, "No certificate provided");
            }
               
            // The name is split once here. Every branch below tests baseName to choose the
            // extension and suffix to choose the sub-field.
            baseName = self.SplitExtensionName(name, ref suffix);
            // Three property names share one extension and its inclusion bit 0x1. The base name
            // only matters once a specific field is read.
            if ((SBStrUtils.__Global.StringEqualsIgnoreCase(baseName, "AuthKeyId") || SBStrUtils.__Global.StringEqualsIgnoreCase(baseName, "AuthCertIssuer") || SBStrUtils.__Global.StringEqualsIgnoreCase(baseName, "AuthCertSerial")))
            {
                // Presence comes from a bit in exts.Included, not from the extension's content. An
                // extension that holds data but has its bit cleared therefore reads as absent.
                included = CommonHelpers.HasAllFlags(1, exts.Included);
                // State encoding used by every branch: 0 when the inclusion bit is clear,
                // otherwise 1 for critical and 2 for non-critical. GetExtensionState returns the
                // same numbers for a lookup by OID.
                if (SBStrUtils.__Global.StringEqualsIgnoreCase(suffix, "State"))
                {
                    if (!included)
                    {
                        // Numbers go through the converter's FormatLong, so their text form
                        // follows the descriptor returned by GetConverter.
                        result = GetConverter().FormatLong(0);
                    }
                    else if (exts.AuthorityKeyIdentifier.Critical)
                    {
                        result = GetConverter().FormatLong(1);
                    }
                    else
                    {
                        result = GetConverter().FormatLong(2);
                    }
                }
                else
                {
                    if (included)
                    {
                        // This test comes before any base-name test, so AuthCertIssuer[Value] and
                        // AuthKeyId[Value] both return the whole encoded extension rather than one
                        // field.
                        if (SBStrUtils.__Global.StringEqualsIgnoreCase(suffix, "Value"))
                        {
                            result = GetConverter().FormatString(SBBufferUtils.__Global.BinaryToString(exts.AuthorityKeyIdentifier.Value));
                        }
                        else if (SBStrUtils.__Global.StringEqualsIgnoreCase(baseName, "AuthKeyId"))
                        {
                            result = GetConverter().FormatString(SBBufferUtils.__Global.BinaryToString(exts.AuthorityKeyIdentifier.KeyIdentifier));
                        }
                        else if (SBStrUtils.__Global.StringEqualsIgnoreCase(baseName, "AuthCertIssuer"))
                        {
                            // With no index, all issuer names are joined with '|'. Two names "a"
                            // and "b" give "a|b", and the joined text is passed through
                            // FormatString once at the end.
                            if (SBStrUtils.__Global.StringIsEmpty(suffix))
                            {
                                if (exts.AuthorityKeyIdentifier.AuthorityCertIssuer.Count > 0)
                                {
                                    result = CryptoHelpers.GetGeneralName(exts.AuthorityKeyIdentifier.AuthorityCertIssuer[0]);
                                    for (k = 1; k < exts.AuthorityKeyIdentifier.AuthorityCertIssuer.Count; k++)
                                    {
                                        result = result + '|' + CryptoHelpers.GetGeneralName(exts.AuthorityKeyIdentifier.AuthorityCertIssuer[k]);
                                    }
                                    result = GetConverter().FormatString(result);
                                }
                                else
                                {
                                    // An included extension with no issuer names reads as an empty
                                    // string, which is not passed through the converter.
                                    result = "";
                                }
                            }
                            else
                            {
                                // Indexed read of a single issuer name, for example
                                // "AuthCertIssuer[1]".
                                try
                                {
                                    // Both parsing and the bound check sit inside this try.
                                    // Anything thrown there is reported by the catch below as
                                    // "Invalid extension name".
                                    i = ValueUtilities.ParseInt(suffix);
                                    if (i >= exts.AuthorityKeyIdentifier.AuthorityCertIssuer.Count)
                                    {
                                        ValueUtilities.ThrowWithCode(0x100001, "Property index out of bound");
                                    }
                                    result = GetConverter().FormatString(CryptoHelpers.GetGeneralName(exts.AuthorityKeyIdentifier.AuthorityCertIssuer[i]));
                                }
                                catch (Exception)
                                {
                                    ValueUtilities.ThrowWithCode(0x100001, "Invalid extension name");
                                }
                            }
                        }
                        else
                        {
                            // Only AuthCertSerial reaches this point, because the other two base
                            // names were handled above.
                            result = GetConverter().FormatString(SBBufferUtils.__Global.BinaryToString(exts.AuthorityKeyIdentifier.AuthorityCertSerial));
                        }
                    }
                    else
                    {
                        // An absent extension reads as an empty string for every field except
                        // State.
                        result = "";
                    }
                }
            }
            else if (SBStrUtils.__Global.StringEqualsIgnoreCase(baseName, "SubjKeyId"))
            {
                // Presence of the subject key identifier is bit 0x2.
                included = CommonHelpers.HasAllFlags(2, exts.Included);
                if (SBStrUtils.__Global.StringEqualsIgnoreCase(suffix, "State"))
                {
                    if (!included)
                    {
                        result = GetConverter().FormatLong(0);
                    }
                    else if (exts.SubjectKeyIdentifier.Critical)
                    {
                        result = GetConverter().FormatLong(1);
                    }
                    else
                    {
                        result = GetConverter().FormatLong(2);
                    }
                }
                else
                {
                    if (included)
                    {
                        if (SBStrUtils.__Global.StringEqualsIgnoreCase(suffix, "Value"))
                        {
                            result = GetConverter().FormatString(SBBufferUtils.__Global.BinaryToString(exts.SubjectKeyIdentifier.Value));
                        }
                        else
                        {
                            // Any suffix other than State and Value, including an index, returns
                            // the key identifier itself.
                            result = GetConverter().FormatString(SBBufferUtils.__Global.BinaryToString(exts.SubjectKeyIdentifier.KeyIdentifier));
                        }
                    }
                    else
                    {
                        result = "";
                    }
                }
            }
            else if (SBStrUtils.__Global.StringEqualsIgnoreCase(baseName, "KeyUsage"))
            {
                // Presence of key usage is bit 0x4.
                included = CommonHelpers.HasAllFlags(4, exts.Included);
                if (SBStrUtils.__Global.StringEqualsIgnoreCase(suffix, "State"))
                {
                    if (!included)
                    {
                        result = GetConverter().FormatLong(0);
                    }
                    else if (exts.KeyUsage.Critical)
                    {
                        result = GetConverter().FormatLong(1);
                    }
                    else
                    {
                        result = GetConverter().FormatLong(2);
                    }
                }
                else
                {
                    if (included)
                    {
                        if (SBStrUtils.__Global.StringEqualsIgnoreCase(suffix, "Value"))
                        {
                            result = GetConverter().FormatString(SBBufferUtils.__Global.BinaryToString(exts.KeyUsage.Value));
                        }
                        else
                        {
                            // Packs the nine usage booleans into one number, from 1 for
                            // DigitalSignature up to 256 for DecipherOnly. With DigitalSignature
                            // and KeyEncipherment set, the result is 1 | 4 = 5. SetExtensionValue
                            // decodes the same layout.
                            flags = 0;
                            if (exts.KeyUsage.DigitalSignature)
                                flags = flags | 1;
                            if (exts.KeyUsage.NonRepudiation)
                                flags = flags | 2;
                            if (exts.KeyUsage.KeyEncipherment)
                                flags = flags | 4;
                            if (exts.KeyUsage.DataEncipherment)
                                flags = flags | 8;
                            if (exts.KeyUsage.KeyAgreement)
                                flags = flags | 16;
                            if (exts.KeyUsage.KeyCertSign)
                                flags = flags | 32;
                            if (exts.KeyUsage.CRLSign)
                                flags = flags | 64;
                            if (exts.KeyUsage.EncipherOnly)
                                flags = flags | 128;
                            if (exts.KeyUsage.DecipherOnly)
                                flags = flags | 256;
                            result = GetConverter().FormatLong(flags);
                        }
                    }
                    else
                    {
                        result = "";
                    }
                }
            }
            else if (SBStrUtils.__Global.StringStartsWith(baseName, "PrivKeyValid", true))
            {
                // Matched by prefix, so "PrivKeyValidFrom" and "PrivKeyValidTo" both land here.
                // Presence is bit 0x8.
                included = CommonHelpers.HasAllFlags(8, exts.Included);
                if (SBStrUtils.__Global.StringEqualsIgnoreCase(suffix, "State"))
                {
                    if (!included)
                    {
                        result = GetConverter().FormatLong(0);
                    }
                    else if (exts.PrivateKeyUsagePeriod.Critical)
                    {
                        result = GetConverter().FormatLong(1);
                    }
                    else
                    {
                        result = GetConverter().FormatLong(2);
                    }
                }
                else
                {
                    if (included)
                    {
                        if (SBStrUtils.__Global.StringEqualsIgnoreCase(suffix, "Value"))
                        {
                            result = GetConverter().FormatString(SBBufferUtils.__Global.BinaryToString(exts.PrivateKeyUsagePeriod.Value));
                        }
                        else
                        {
                            // Removes the 12-character prefix "PrivKeyValid", leaving "From" or
                            // "To". Any other remainder is rejected.
                            baseName = SBStrUtils.__Global.StringSubstring(baseName, 12);
                            if (SBStrUtils.__Global.StringEqualsIgnoreCase(baseName, "From"))
                            {
                                // Dates are turned into text by ValueUtilities.FormatDateTime
                                // before FormatString is applied.
                                result = GetConverter().FormatString(ValueUtilities.FormatDateTime(exts.PrivateKeyUsagePeriod.NotBefore));
                            }
                            else if (SBStrUtils.__Global.StringEqualsIgnoreCase(baseName, "To"))
                            {
                                result = GetConverter().FormatString(ValueUtilities.FormatDateTime(exts.PrivateKeyUsagePeriod.NotAfter));
                            }
                            else
                            {
                                ValueUtilities.ThrowWithCode(0x100001, "Invalid extension name");
                            }
                        }
                    }
                    else
                    {
                        result = "";
                    }
                }
            }
            else if (SBStrUtils.__Global.StringStartsWith(baseName, "CertPolicy", true))
            {
                // Prefix match: "CertPolicyId", "CertPolicyURI", "CertPolicyOrg", "CertPolicyText"
                // and "CertPolicyNumbers" all land here. Presence is bit 0x10.
                included = CommonHelpers.HasAllFlags(0x10, exts.Included);
                if (SBStrUtils.__Global.StringEqualsIgnoreCase(suffix, "State"))
                {
                    if (!included)
                    {
                        result = GetConverter().FormatLong(0);
                    }
                    else if (exts.CertificatePolicies.Critical)
                    {
                        result = GetConverter().FormatLong(1);
                    }
                    else
                    {
                        result = GetConverter().FormatLong(2);
                    }
                }
                else if (SBStrUtils.__Global.StringEqualsIgnoreCase(suffix, "Count"))
                {
                    if (included)
                    {
                        result = GetConverter().FormatLong(exts.CertificatePolicies.Count);
                    }
                    else
                    {
                        result = GetConverter().FormatLong(0);
                    }
                }
                else
                {
                    if (included)
                    {
                        if (SBStrUtils.__Global.StringEqualsIgnoreCase(suffix, "Value"))
                        {
                            result = GetConverter().FormatString(SBBufferUtils.__Global.BinaryToString(exts.CertificatePolicies.Value));
                        }
                        else
                        {
                            try
                            {
                                // Field reads need a numeric policy index, for example
                                // "CertPolicyId[0]". An index that ParseInt rejects, or one at or
                                // past Count, ends in the catch below.
                                i = ValueUtilities.ParseInt(suffix);
                                if (i >= exts.CertificatePolicies.Count)
                                {
                                    ValueUtilities.ThrowWithCode(0x100001, "Property index out of bound");
                                }
                                // Strips the 10-character "CertPolicy" prefix to get the field
                                // name.
                                baseName = SBStrUtils.__Global.StringSubstring(baseName, 10);
                                if (SBStrUtils.__Global.StringEqualsIgnoreCase(baseName, "Id"))
                                {
                                    result = GetConverter().FormatString(SBStrUtils.__Global.OIDToStr(exts.CertificatePolicies[i].PolicyIdentifier));
                                }
                                else if (SBStrUtils.__Global.StringEqualsIgnoreCase(baseName, "URI"))
                                {
                                    // The URI is taken from the first qualifier whose CPSURI is
                                    // non-empty. When there is none, the result stays an empty
                                    // string.
                                    result = "";
                                    for (j = 0; j < exts.CertificatePolicies[i].QualifierCount; j++)
                                    {
                                        if (!SBStrUtils.__Global.StringIsEmpty(exts.CertificatePolicies[i][j].CPSURI))
                                        {
                                            result = GetConverter().FormatString(exts.CertificatePolicies[i][j].CPSURI);
                                            break;
                                        }
                                    }
                                }
                                else if (SBStrUtils.__Global.StringEqualsIgnoreCase(baseName, "Org"))
                                {
                                    // A qualifier with an empty CPSURI is treated as the
                                    // user-notice qualifier. Org, Text and Numbers all read the
                                    // first such qualifier.
                                    result = "";
                                    for (j = 0; j < exts.CertificatePolicies[i].QualifierCount; j++)
                                    {
                                        if (SBStrUtils.__Global.StringIsEmpty(exts.CertificatePolicies[i][j].CPSURI))
                                        {
                                            result = GetConverter().FormatString(exts.CertificatePolicies[i][j].UserNotice.Organization);
                                            break;
                                        }
                                    }
                                }
                                else if (SBStrUtils.__Global.StringEqualsIgnoreCase(baseName, "Text"))
                                {
                                    result = "";
                                    for (j = 0; j < exts.CertificatePolicies[i].QualifierCount; j++)
                                    {
                                        if (SBStrUtils.__Global.StringIsEmpty(exts.CertificatePolicies[i][j].CPSURI))
                                        {
                                            result = GetConverter().FormatString(exts.CertificatePolicies[i][j].UserNotice.ExplicitText);
                                            break;
                                        }
                                    }
                                }
                                else if (SBStrUtils.__Global.StringEqualsIgnoreCase(baseName, "Numbers"))
                                {
                                    // Notice numbers are joined with ',' and returned without
                                    // FormatString, so numbers 1, 2 and 3 give "1,2,3". A user
                                    // notice without numbers gives an empty string. Either way the
                                    // loop stops at the first user-notice qualifier.
                                    result = "";
                                    for (j = 0; j < exts.CertificatePolicies[i].QualifierCount; j++)
                                    {
                                        if (SBStrUtils.__Global.StringIsEmpty(exts.CertificatePolicies[i][j].CPSURI))
                                        {
                                            if (exts.CertificatePolicies[i][j].UserNotice.NoticeNumbersCount > 0)
                                            {
                                                result = ValueUtilities.IntToString(exts.CertificatePolicies[i][j].UserNotice[0]);
                                                for (k = 1; k < exts.CertificatePolicies[i][j].UserNotice.NoticeNumbersCount; k++)
                                                {
                                                    result = result + ',' + ValueUtilities.IntToString(exts.CertificatePolicies[i][j].UserNotice[k]);

                                                }
                                            }
                                            break;
                                        }
                                    }
                                }
                                else
                                {
                                    ValueUtilities.ThrowWithCode(0x100001, "Invalid extension name");
                                }
                            }
                            catch (Exception)
                            {
                                ValueUtilities.ThrowWithCode(0x100001, "Invalid extension name");
                            }
                        }
                    }
                    else
                    {
                        result = "";
                    }
                }
            }
            else if (SBStrUtils.__Global.StringEqualsIgnoreCase(baseName, "IssuerDomainPolicy") || SBStrUtils.__Global.StringEqualsIgnoreCase(baseName, "SubjDomainPolicy"))
            {
                // Both policy-mapping names share bit 0x20. The base name decides which side of
                // the indexed mapping is returned.
                included = CommonHelpers.HasAllFlags(0x20, exts.Included);
                if (SBStrUtils.__Global.StringEqualsIgnoreCase(suffix, "State"))
                {
                    if (!included)
                    {
                        result = GetConverter().FormatLong(0);
                    }
                    else if (exts.PolicyMappings.Critical)
                    {
                        result = GetConverter().FormatLong(1);
                    }
                    else
                    {
                        result = GetConverter().FormatLong(2);
                    }
                }
                else if (SBStrUtils.__Global.StringEqualsIgnoreCase(suffix, "Count"))
                {
                    if (included)
                    {
                        // Number of mapping pairs. Each index holds one issuer-side and
                        // subject-side pair.
                        result = GetConverter().FormatLong(exts.PolicyMappings.Count);
                    }
                    else
                    {
                        result = GetConverter().FormatLong(0);
                    }
                }
                else
                {
                    if (included)
                    {
                        if (SBStrUtils.__Global.StringEqualsIgnoreCase(suffix, "Value"))
                        {
                            result = GetConverter().FormatString(SBBufferUtils.__Global.BinaryToString(exts.PolicyMappings.Value));
                        }
                        else
                        {
                            try
                            {
                                i = ValueUtilities.ParseInt(suffix);
                                if (i >= exts.PolicyMappings.Count)
                                {
                                    ValueUtilities.ThrowWithCode(0x100001, "Property index out of bound");
                                }
                                // Returns the issuer side for IssuerDomainPolicy and the subject
                                // side otherwise. Both are turned into dotted OID text by
                                // OIDToStr.
                                if (SBStrUtils.__Global.StringEqualsIgnoreCase(baseName, "IssuerDomainPolicy"))
                                {
                                    result = GetConverter().FormatString(SBStrUtils.__Global.OIDToStr(exts.PolicyMappings[i].IssuerDomainPolicy));
                                }
                                else
                                {
                                    result = GetConverter().FormatString(SBStrUtils.__Global.OIDToStr(exts.PolicyMappings[i].SubjectDomainPolicy));
                                }
                            }
                            catch (Exception)
                            {
                                ValueUtilities.ThrowWithCode(0x100001, "Invalid extension name");
                            }
                        }
                    }
                    else
                    {
                        result = "";
                    }
                }
            }
            else if (SBStrUtils.__Global.StringEqualsIgnoreCase(baseName, "SubjAlternativeName"))
            {
                // Subject alternative names use bit 0x40 and support State, Count, Value, a
                // numeric index or no suffix.
                included = CommonHelpers.HasAllFlags(0x40, exts.Included);
                if (SBStrUtils.__Global.StringEqualsIgnoreCase(suffix, "State"))
                {
                    if (!included)
                    {
                        result = GetConverter().FormatLong(0);
                    }
                    else if (exts.SubjectAlternativeName.Critical)
                    {
                        result = GetConverter().FormatLong(1);
                    }
                    else
                    {
                        result = GetConverter().FormatLong(2);
                    }
                }
                else if (SBStrUtils.__Global.StringEqualsIgnoreCase(suffix, "Count"))
                {
                    if (included)
                    {
                        result = GetConverter().FormatLong(exts.SubjectAlternativeName.Content.Count);
                    }
                    else
                    {
                        result = GetConverter().FormatLong(0);
                    }
                }
                else
                {
                    if (included)
                    {
                        if (SBStrUtils.__Global.StringEqualsIgnoreCase(suffix, "Value"))
                        {
                            result = GetConverter().FormatString(SBBufferUtils.__Global.BinaryToString(exts.SubjectAlternativeName.Value));
                        }
                        else if (SBStrUtils.__Global.StringIsEmpty(suffix))
                        {
                            // With no suffix every name is joined with '|', so three names give
                            // "n0|n1|n2". An included but empty list reads as an empty string.
                            if (exts.SubjectAlternativeName.Content.Count > 0)
                            {
                                result = CryptoHelpers.GetGeneralName(exts.SubjectAlternativeName.Content[0]);
                                for (k = 1; k < exts.SubjectAlternativeName.Content.Count; k++)
                                {
                                    result = result + '|' + CryptoHelpers.GetGeneralName(exts.SubjectAlternativeName.Content[k]);
                                }
                                result = GetConverter().FormatString(result);
                            }
                            else
                            {
                                result = "";
                            }
                        }
                        else
                        {
                            try
                            {
                                i = ValueUtilities.ParseInt(suffix);
                                if (i >= exts.SubjectAlternativeName.Content.Count)
                                {
                                    ValueUtilities.ThrowWithCode(0x100001, "Property index out of bound");
                                }
                                // GetGeneralName turns one general name into text. The same helper
                                // renders authority issuer names, name-constraint bases and access
                                // locations.
                                result = GetConverter().FormatString(CryptoHelpers.GetGeneralName(exts.SubjectAlternativeName.Content[i]));
                            }
                            catch (Exception)
                            {
                                ValueUtilities.ThrowWithCode(0x100001, "Invalid extension name");
                            }
                        }
                    }
                    else
                    {
                        result = "";
                    }
                }
            }
            else if (SBStrUtils.__Global.StringEqualsIgnoreCase(baseName, "IssuerAlternativeName"))
            {
                // Issuer alternative names follow the subject branch step for step, using bit
                // 0x80.
                included = CommonHelpers.HasAllFlags(0x80, exts.Included);
                if (SBStrUtils.__Global.StringEqualsIgnoreCase(suffix, "State"))
                {
                    if (!included)
                    {
                        result = GetConverter().FormatLong(0);
                    }
                    else if (exts.IssuerAlternativeName.Critical)
                    {
                        result = GetConverter().FormatLong(1);
                    }
                    else
                    {
                        result = GetConverter().FormatLong(2);
                    }
                }
                else if (SBStrUtils.__Global.StringEqualsIgnoreCase(suffix, "Count"))
                {
                    if (included)
                    {
                        result = GetConverter().FormatLong(exts.IssuerAlternativeName.Content.Count);
                    }
                    else
                    {
                        result = GetConverter().FormatLong(0);
                    }
                }
                else
                {
                    if (included)
                    {
                        if (SBStrUtils.__Global.StringEqualsIgnoreCase(suffix, "Value"))
                        {
                            result = GetConverter().FormatString(SBBufferUtils.__Global.BinaryToString(exts.IssuerAlternativeName.Value));
                        }
                        else if (SBStrUtils.__Global.StringIsEmpty(suffix))
                        {
                            if (exts.IssuerAlternativeName.Content.Count > 0)
                            {
                                result = CryptoHelpers.GetGeneralName(exts.IssuerAlternativeName.Content[0]);
                                for (k = 1; k < exts.IssuerAlternativeName.Content.Count; k++)
                                {
                                    result = result + '|' + CryptoHelpers.GetGeneralName(exts.IssuerAlternativeName.Content[k]);
                                }
                                result = GetConverter().FormatString(result);
                            }
                            else
                            {
                                result = "";
                            }
                        }
                        else
                        {
                            try
                            {
                                i = ValueUtilities.ParseInt(suffix);
                                if (i >= exts.IssuerAlternativeName.Content.Count)
                                {
                                    ValueUtilities.ThrowWithCode(0x100001, "Property index out of bound");
                                }
                                result = GetConverter().FormatString(CryptoHelpers.GetGeneralName(exts.IssuerAlternativeName.Content[i]));
                            }
                            catch (Exception)
                            {
                                ValueUtilities.ThrowWithCode(0x100001, "Invalid extension name");
                            }
                        }
                    }
                    else
                    {
                        result = "";
                    }
                }
            }
            else if (SBStrUtils.__Global.StringStartsWith(baseName, "BasicConstraint", true))
            {
                // Prefix match for "BasicConstraintCA" and "BasicConstraintPathLen". Presence is
                // bit 0x100.
                included = CommonHelpers.HasAllFlags(0x100, exts.Included);
                if (SBStrUtils.__Global.StringEqualsIgnoreCase(suffix, "State"))
                {
                    if (!included)
                    {
                        result = GetConverter().FormatLong(0);
                    }
                    else if (exts.BasicConstraints.Critical)
                    {
                        result = GetConverter().FormatLong(1);
                    }
                    else
                    {
                        result = GetConverter().FormatLong(2);
                    }
                }
                else
                {
                    if (included)
                    {
                        if (SBStrUtils.__Global.StringEqualsIgnoreCase(suffix, "Value"))
                        {
                            result = GetConverter().FormatString(SBBufferUtils.__Global.BinaryToString(exts.BasicConstraints.Value));
                        }
                        else
                        {
                            // Removes the 15-character "BasicConstraint" prefix, leaving "CA"
                            // (returned as a boolean) or "PathLen" (returned as a number).
                            baseName = SBStrUtils.__Global.StringSubstring(baseName, 15);
                            if (SBStrUtils.__Global.StringEqualsIgnoreCase(baseName, "CA"))
                            {
                                result = GetConverter().FormatBool(exts.BasicConstraints.CA);
                            }
                            else if (SBStrUtils.__Global.StringEqualsIgnoreCase(baseName, "PathLen"))
                            {
                                result = GetConverter().FormatLong(exts.BasicConstraints.PathLenConstraint);
                            }
                            else
                            {
                                ValueUtilities.ThrowWithCode(0x100001, "Invalid extension name");
                            }
                        }
                    }
                    else
                    {
                        result = "";
                    }
                }
            }
            else if (SBStrUtils.__Global.StringEqualsIgnoreCase(baseName, "PermConstraint"))
            {
                // Permitted and excluded subtrees share the name-constraints extension and bit
                // 0x200. State and Value therefore give the same answer for both names, and Count
                // here is the permitted count.
                included = CommonHelpers.HasAllFlags(0x200, exts.Included);
                if (SBStrUtils.__Global.StringEqualsIgnoreCase(suffix, "State"))
                {
                    if (!included)
                    {
                        result = GetConverter().FormatLong(0);
                    }
                    else if (exts.NameConstraints.Critical)
                    {
                        result = GetConverter().FormatLong(1);
                    }
                    else
                    {
                        result = GetConverter().FormatLong(2);
                    }
                }
                else if (SBStrUtils.__Global.StringEqualsIgnoreCase(suffix, "Count"))
                {
                    if (included)
                    {
                        result = GetConverter().FormatLong(exts.NameConstraints.PermittedCount);
                    }
                    else
                    {
                        result = GetConverter().FormatLong(0);
                    }
                }
                else
                {
                    if (included)
                    {
                        if (SBStrUtils.__Global.StringEqualsIgnoreCase(suffix, "Value"))
                        {
                            result = GetConverter().FormatString(SBBufferUtils.__Global.BinaryToString(exts.NameConstraints.Value));
                        }
                        else
                        {
                            try
                            {
                                i = ValueUtilities.ParseInt(suffix);
                                if (i >= exts.NameConstraints.PermittedCount)
                                {
                                    ValueUtilities.ThrowWithCode(0x100001, "Property index out of bound");
                                }
                                baseName = SBStrUtils.__Global.StringSubstring(baseName, 14);
                                if (SBStrUtils.__Global.StringEqualsIgnoreCase(baseName, "Name"))
                                {
                                    result = GetConverter().FormatString(CryptoHelpers.GetGeneralName(exts.NameConstraints[i].Base));
                                }
                                else if (SBStrUtils.__Global.StringEqualsIgnoreCase(baseName, "Min"))
                                {
                                    result = GetConverter().FormatLong(exts.NameConstraints[i].Minimum);
                                }
                                else if (SBStrUtils.__Global.StringEqualsIgnoreCase(baseName, "Max"))
                                {
                                    result = GetConverter().FormatLong(exts.NameConstraints[i].Maximum);
                                }
                                else
                                {
                                    ValueUtilities.ThrowWithCode(0x100001, "Invalid extension name");
                                }
                            }
                            catch (Exception)
                            {
                                ValueUtilities.ThrowWithCode(0x100001, "Invalid extension name");
                            }
                        }
                    }
                    else
                    {
                        result = "";
                    }
                }
            }
            else if (SBStrUtils.__Global.StringEqualsIgnoreCase(baseName, "ExclConstraint"))
            {
                // Uses the same bit 0x200 as PermConstraint. Only Count and the indexed items
                // differ, because they read the excluded subtrees.
                included = CommonHelpers.HasAllFlags(0x200, exts.Included);
                if (SBStrUtils.__Global.StringEqualsIgnoreCase(suffix, "State"))
                {
                    if (!included)
                    {
                        result = GetConverter().FormatLong(0);
                    }
                    else if (exts.NameConstraints.Critical)
                    {
                        result = GetConverter().FormatLong(1);
                    }
                    else
                    {
                        result = GetConverter().FormatLong(2);
                    }
                }
                else if (SBStrUtils.__Global.StringEqualsIgnoreCase(suffix, "Count"))
                {
                    if (included)
                    {
                        result = GetConverter().FormatLong(exts.NameConstraints.ExcludedCount);
                    }
                    else
                    {
                        result = GetConverter().FormatLong(0);
                    }
                }
                else
                {
                    if (included)
                    {
                        if (SBStrUtils.__Global.StringEqualsIgnoreCase(suffix, "Value"))
                        {
                            result = GetConverter().FormatString(SBBufferUtils.__Global.BinaryToString(exts.NameConstraints.Value));
                        }
                        else
                        {
                            try
                            {
                                i = ValueUtilities.ParseInt(suffix);
                                if (i >= exts.NameConstraints.ExcludedCount)
                                {
                                    ValueUtilities.ThrowWithCode(0x100001, "Property index out of bound");
                                }
                                baseName = SBStrUtils.__Global.StringSubstring(baseName, 14);
                                if (SBStrUtils.__Global.StringEqualsIgnoreCase(baseName, "Name"))
                                {
                                    result = GetConverter().FormatString(CryptoHelpers.GetGeneralName(exts.NameConstraints.get_ExcludedSubtrees(i).Base));
                                }
                                else if (SBStrUtils.__Global.StringEqualsIgnoreCase(baseName, "Min"))
                                {
                                    result = GetConverter().FormatLong(exts.NameConstraints.get_ExcludedSubtrees(i).Minimum);
                                }
                                else if (SBStrUtils.__Global.StringEqualsIgnoreCase(baseName, "Max"))
                                {
                                    result = GetConverter().FormatLong(exts.NameConstraints.get_ExcludedSubtrees(i).Maximum);
                                }
                                else
                                {
                                    ValueUtilities.ThrowWithCode(0x100001, "Invalid extension name");
                                }
                            }
                            catch (Exception)
                            {
                                ValueUtilities.ThrowWithCode(0x100001, "Invalid extension name");
                            }
                        }
                    }
                    else
                    {
                        result = "";
                    }
                }
            }
            else if (SBStrUtils.__Global.StringEqualsIgnoreCase(baseName, "RequireExplicitPolicy") || SBStrUtils.__Global.StringEqualsIgnoreCase(baseName, "InhibitPolicyMapping"))
            {
                // Both policy-constraint numbers live in one extension, on bit 0x400. The base
                // name picks which number is returned.
                included = CommonHelpers.HasAllFlags(0x400, exts.Included);
                if (SBStrUtils.__Global.StringEqualsIgnoreCase(suffix, "State"))
                {
                    if (!included)
                    {
                        result = GetConverter().FormatLong(0);
                    }
                    else if (exts.PolicyConstraints.Critical)
                    {
                        result = GetConverter().FormatLong(1);
                    }
                    else
                    {
                        result = GetConverter().FormatLong(2);
                    }
                }
                else
                {
                    if (included)
                    {
                        if (SBStrUtils.__Global.StringEqualsIgnoreCase(suffix, "Value"))
                        {
                            result = GetConverter().FormatString(SBBufferUtils.__Global.BinaryToString(exts.PolicyConstraints.Value));
                        }
                        else if (SBStrUtils.__Global.StringEqualsIgnoreCase(baseName, "RequireExplicitPolicy"))
                        {
                            result = GetConverter().FormatLong(exts.PolicyConstraints.RequireExplicitPolicy);
                        }
                        else
                        {
                            // Only InhibitPolicyMapping can reach this branch.
                            result = GetConverter().FormatLong(exts.PolicyConstraints.InhibitPolicyMapping);
                        }
                    }
                    else
                    {
                        result = "";
                    }
                }
            }
            else if (SBStrUtils.__Global.StringEqualsIgnoreCase(baseName, "ExtendedKeyUsage"))
            {
                // Presence of extended key usage is bit 0x800.
                included = CommonHelpers.HasAllFlags(0x800, exts.Included);
                if (SBStrUtils.__Global.StringEqualsIgnoreCase(suffix, "State"))
                {
                    if (!included)
                    {
                        result = GetConverter().FormatLong(0);
                    }
                    else if (exts.ExtendedKeyUsage.Critical)
                    {
                        result = GetConverter().FormatLong(1);
                    }
                    else
                    {
                        result = GetConverter().FormatLong(2);
                    }
                }
                else
                {
                    if (included)
                    {
                        if (SBStrUtils.__Global.StringEqualsIgnoreCase(suffix, "Value"))
                        {
                            result = GetConverter().FormatString(SBBufferUtils.__Global.BinaryToString(exts.ExtendedKeyUsage.Value));
                        }
                        else
                        {
                            // Packs nine purposes into bits 0x200 through 0x20000. Server and
                            // client authentication together give 0x200 | 0x400 = 0x600, which is
                            // 1536. SetExtensionValue decodes the same layout.
                            flags = 0;
                            if (exts.ExtendedKeyUsage.ServerAuthentication)
                                flags = flags | 0x200;
                            if (exts.ExtendedKeyUsage.ClientAuthentication)
                                flags = flags | 0x400;
                            if (exts.ExtendedKeyUsage.CodeSigning)
                                flags = flags | 0x800;
                            if (exts.ExtendedKeyUsage.EmailProtection)
                                flags = flags | 0x1000;
                            if (exts.ExtendedKeyUsage.TimeStamping)
                                flags = flags | 0x2000;
                            if (exts.ExtendedKeyUsage.OCSPSigning)
                                flags = flags | 0x4000;
                            if (exts.ExtendedKeyUsage.SmartCardLogon)
                                flags = flags | 0x8000;
                            if (exts.ExtendedKeyUsage.KeyPurposeClientAuth)
                                flags = flags | 0x10000;
                            if (exts.ExtendedKeyUsage.KeyPurposeKDC)
                                flags = flags | 0x20000;
                            result = GetConverter().FormatLong(flags);
                        }
                    }
                    else
                    {
                        result = "";
                    }
                }
            }
            else if (SBStrUtils.__Global.StringEqualsIgnoreCase(baseName, "AuthInfoAccess"))
            {
                // Presence of authority information access is bit 0x2000, and Count is the number
                // of access descriptions.
                included = CommonHelpers.HasAllFlags(0x2000, exts.Included);
                if (SBStrUtils.__Global.StringEqualsIgnoreCase(suffix, "State"))
                {
                    if (!included)
                    {
                        result = GetConverter().FormatLong(0);
                    }
                    else if (exts.AuthorityInformationAccess.Critical)
                    {
                        result = GetConverter().FormatLong(1);
                    }
                    else
                    {
                        result = GetConverter().FormatLong(2);
                    }
                }
                else if (SBStrUtils.__Global.StringEqualsIgnoreCase(suffix, "Count"))
                {
                    if (included)
                    {
                        result = GetConverter().FormatLong(exts.AuthorityInformationAccess.Count);
                    }
                    else
                    {
                        result = GetConverter().FormatLong(0);
                    }
                }
                else
                {
                    if (included)
                    {
                        if (SBStrUtils.__Global.StringEqualsIgnoreCase(suffix, "Value"))
                        {
                            result = GetConverter().FormatString(SBBufferUtils.__Global.BinaryToString(exts.AuthorityInformationAccess.Value));
                        }
                        else
                        {
                            try
                            {
                                i = ValueUtilities.ParseInt(suffix);
                                if (i >= exts.AuthorityInformationAccess.Count)
                                {
                                    ValueUtilities.ThrowWithCode(0x100001, "Property index out of bound");
                                }
                                baseName = SBStrUtils.__Global.StringSubstring(baseName, 14);
                                if (SBStrUtils.__Global.StringEqualsIgnoreCase(baseName, "Method"))
                                {
                                    result = GetConverter().FormatString(SBStrUtils.__Global.OIDToStr(exts.AuthorityInformationAccess[i].AccessMethod));
                                }
                                else if (SBStrUtils.__Global.StringEqualsIgnoreCase(baseName, "Location"))
                                {
                                    result = GetConverter().FormatString(CryptoHelpers.GetGeneralName(exts.AuthorityInformationAccess[i].AccessLocation));
                                }
                                else
                                {
                                    ValueUtilities.ThrowWithCode(0x100001, "Invalid extension name");
                                }
                            }
                            catch (Exception)
                            {
                                ValueUtilities.ThrowWithCode(0x100001, "Invalid extension name");
                            }
                        }
                    }
                    else
                    {
                        result = "";
                    }
                }
            }
            else if (SBStrUtils.__Global.StringEqualsIgnoreCase(baseName, "NetscapeCertType"))
            {
                // Presence of the Netscape certificate type is bit 0x4000.
                included = CommonHelpers.HasAllFlags(0x4000, exts.Included);
                if (SBStrUtils.__Global.StringEqualsIgnoreCase(suffix, "State"))
                {
                    if (!included)
                    {
                        result = GetConverter().FormatLong(0);
                    }
                    else if (exts.NetscapeCertType.Critical)
                    {
                        result = GetConverter().FormatLong(1);
                    }
                    else
                    {
                        result = GetConverter().FormatLong(2);
                    }
                }
                else
                {
                    if (included)
                    {
                        if (SBStrUtils.__Global.StringEqualsIgnoreCase(suffix, "Value"))
                        {
                            result = GetConverter().FormatString(SBBufferUtils.__Global.BinaryToString(exts.NetscapeCertType.Value));
                        }
                        else
                        {
                            // Builds the result from the seven low bits, 0x1 through 0x40, of
                            // CertType, testing each with HasAllFlagsAlt. No higher bit is carried
                            // into the number.
                            flags = 0;
                            if (CommonHelpers.HasAllFlagsAlt(1, exts.NetscapeCertType.CertType))
                                flags = flags | 0x1;
                            if (CommonHelpers.HasAllFlagsAlt(2, exts.NetscapeCertType.CertType))
                                flags = flags | 0x2;
                            if (CommonHelpers.HasAllFlagsAlt(4, exts.NetscapeCertType.CertType))
                                flags = flags | 0x4;
                            if (CommonHelpers.HasAllFlagsAlt(8, exts.NetscapeCertType.CertType))
                                flags = flags | 0x8;
                            if (CommonHelpers.HasAllFlagsAlt(16, exts.NetscapeCertType.CertType))
                                flags = flags | 0x10;
                            if (CommonHelpers.HasAllFlagsAlt(32, exts.NetscapeCertType.CertType))
                                flags = flags | 0x20;
                            if (CommonHelpers.HasAllFlagsAlt(64, exts.NetscapeCertType.CertType))
                                flags = flags | 0x40;
                            result = GetConverter().FormatLong(flags);
                        }
                    }
                    else
                    {
                        result = "";
                    }
                }
            }
            else if (SBStrUtils.__Global.StringEqualsIgnoreCase(baseName, "NetscapeComment"))
            {
                // The Netscape comment is a single text value on bit 0x200000. Any suffix other
                // than State and Value returns that text.
                included = CommonHelpers.HasAllFlags(0x200000, exts.Included);
                if (SBStrUtils.__Global.StringEqualsIgnoreCase(suffix, "State"))
                {
                    if (!included)
                    {
                        result = GetConverter().FormatLong(0);
                    }
                    else if (exts.NetscapeComment.Critical)
                    {
                        result = GetConverter().FormatLong(1);
                    }
                    else
                    {
                        result = GetConverter().FormatLong(2);
                    }
                }
                else
                {
                    if (included)
                    {
                        if (SBStrUtils.__Global.StringEqualsIgnoreCase(suffix, "Value"))
                        {
                            result = GetConverter().FormatString(SBBufferUtils.__Global.BinaryToString(exts.NetscapeComment.Value));
                        }
                        else
                        {
                            result = GetConverter().FormatString(exts.NetscapeComment.Content);
                        }
                    }
                    else
                    {
                        result = "";
                    }
                }
            }
            else if (SBStrUtils.__Global.StringEqualsIgnoreCase(baseName, "NetscapeBaseURL"))
            {
                // Base URL text on bit 0x8000, read from Content like the other single-text
                // Netscape extensions.
                included = CommonHelpers.HasAllFlags(0x8000, exts.Included);
                if (SBStrUtils.__Global.StringEqualsIgnoreCase(suffix, "State"))
                {
                    if (!included)
                    {
                        result = GetConverter().FormatLong(0);
                    }
                    else if (exts.NetscapeBaseURL.Critical)
                    {
                        result = GetConverter().FormatLong(1);
                    }
                    else
                    {
                        result = GetConverter().FormatLong(2);
                    }
                }
                else
                {
                    if (included)
                    {
                        if (SBStrUtils.__Global.StringEqualsIgnoreCase(suffix, "Value"))
                        {
                            result = GetConverter().FormatString(SBBufferUtils.__Global.BinaryToString(exts.NetscapeBaseURL.Value));
                        }
                        else
                        {
                            result = GetConverter().FormatString(exts.NetscapeBaseURL.Content);
                        }
                    }
                    else
                    {
                        result = "";
                    }
                }
            }
            else if (SBStrUtils.__Global.StringEqualsIgnoreCase(baseName, "NetscapeRevokeURL"))
            {
                // Revocation URL text on bit 0x10000.
                included = CommonHelpers.HasAllFlags(0x10000, exts.Included);
                if (SBStrUtils.__Global.StringEqualsIgnoreCase(suffix, "State"))
                {
                    if (!included)
                    {
                        result = GetConverter().FormatLong(0);
                    }
                    else if (exts.NetscapeRevokeURL.Critical)
                    {
                        result = GetConverter().FormatLong(1);
                    }
                    else
                    {
                        result = GetConverter().FormatLong(2);
                    }
                }
                else
                {
                    if (included)
                    {
                        if (SBStrUtils.__Global.StringEqualsIgnoreCase(suffix, "Value"))
                        {
                            result = GetConverter().FormatString(SBBufferUtils.__Global.BinaryToString(exts.NetscapeRevokeURL.Value));
                        }
                        else
                        {
                            result = GetConverter().FormatString(exts.NetscapeRevokeURL.Content);
                        }
                    }
                    else
                    {
                        result = "";
                    }
                }
            }
            else if (SBStrUtils.__Global.StringEqualsIgnoreCase(baseName, "NetscapeCARevokeURL"))
            {
                // CA revocation URL text on bit 0x20000.
                included = CommonHelpers.HasAllFlags(0x20000, exts.Included);
                if (SBStrUtils.__Global.StringEqualsIgnoreCase(suffix, "State"))
                {
                    if (!included)
                    {
                        result = GetConverter().FormatLong(0);
                    }
                    else if (exts.NetscapeCARevokeURL.Critical)
                    {
                        result = GetConverter().FormatLong(1);
                    }
                    else
                    {
                        result = GetConverter().FormatLong(2);
                    }
                }
                else
                {
                    if (included)
                    {
                        if (SBStrUtils.__Global.StringEqualsIgnoreCase(suffix, "Value"))
                        {
                            result = GetConverter().FormatString(SBBufferUtils.__Global.BinaryToString(exts.NetscapeCARevokeURL.Value));
                        }
                        else
                        {
                            result = GetConverter().FormatString(exts.NetscapeCARevokeURL.Content);
                        }
                    }
                    else
                    {
                        result = "";
                    }
                }
            }
            else if (SBStrUtils.__Global.StringEqualsIgnoreCase(baseName, "NetscapeRenewalURL"))
            {
                // Renewal URL text on bit 0x40000.
                included = CommonHelpers.HasAllFlags(0x40000, exts.Included);
                if (SBStrUtils.__Global.StringEqualsIgnoreCase(suffix, "State"))
                {
                    if (!included)
                    {
                        result = GetConverter().FormatLong(0);
                    }
                    else if (exts.NetscapeRenewalURL.Critical)
                    {
                        result = GetConverter().FormatLong(1);
                    }
                    else
                    {
                        result = GetConverter().FormatLong(2);
                    }
                }
                else
                {
                    if (included)
                    {
                        if (SBStrUtils.__Global.StringEqualsIgnoreCase(suffix, "Value"))
                        {
                            result = GetConverter().FormatString(SBBufferUtils.__Global.BinaryToString(exts.NetscapeRenewalURL.Value));
                        }
                        else
                        {
                            result = GetConverter().FormatString(exts.NetscapeRenewalURL.Content);
                        }
                    }
                    else
                    {
                        result = "";
                    }
                }
            }
            else if (SBStrUtils.__Global.StringEqualsIgnoreCase(baseName, "NetscapeCAPolicy"))
            {
                // CA policy text on bit 0x80000.
                included = CommonHelpers.HasAllFlags(0x80000, exts.Included);
                if (SBStrUtils.__Global.StringEqualsIgnoreCase(suffix, "State"))
                {
                    if (!included)
                    {
                        result = GetConverter().FormatLong(0);
                    }
                    else if (exts.NetscapeCAPolicy.Critical)
                    {
                        result = GetConverter().FormatLong(1);
                    }
                    else
                    {
                        result = GetConverter().FormatLong(2);
                    }
                }
                else
                {
                    if (included)
                    {
                        if (SBStrUtils.__Global.StringEqualsIgnoreCase(suffix, "Value"))
                        {
                            result = GetConverter().FormatString(SBBufferUtils.__Global.BinaryToString(exts.NetscapeCAPolicy.Value));
                        }
                        else
                        {
                            result = GetConverter().FormatString(exts.NetscapeCAPolicy.Content);
                        }
                    }
                    else
                    {
                        result = "";
                    }
                }
            }
            else if (SBStrUtils.__Global.StringEqualsIgnoreCase(baseName, "NetscapeServerName"))
            {
                // Server name text on bit 0x100000.
                included = CommonHelpers.HasAllFlags(0x100000, exts.Included);
                if (SBStrUtils.__Global.StringEqualsIgnoreCase(suffix, "State"))
                {
                    if (!included)
                    {
                        result = GetConverter().FormatLong(0);
                    }
                    else if (exts.NetscapeServerName.Critical)
                    {
                        result = GetConverter().FormatLong(1);
                    }
                    else
                    {
                        result = GetConverter().FormatLong(2);
                    }
                }
                else
                {
                    if (included)
                    {
                        if (SBStrUtils.__Global.StringEqualsIgnoreCase(suffix, "Value"))
                        {
                            result = GetConverter().FormatString(SBBufferUtils.__Global.BinaryToString(exts.NetscapeServerName.Value));
                        }
                        else
                        {
                            result = GetConverter().FormatString(exts.NetscapeServerName.Content);
                        }
                    }
                    else
                    {
                        result = "";
                    }
                }
            }
            else if (SBStrUtils.__Global.StringEqualsIgnoreCase(baseName, "CommonName"))
            {
                // Common-name extension text on bit 0x400000. It is read from the extension set,
                // not from the certificate subject.
                included = CommonHelpers.HasAllFlags(0x400000, exts.Included);
                if (SBStrUtils.__Global.StringEqualsIgnoreCase(suffix, "State"))
                {
                    if (!included)
                    {
                        result = GetConverter().FormatLong(0);
                    }
                    else if (exts.CommonName.Critical)
                    {
                        result = GetConverter().FormatLong(1);
                    }
                    else
                    {
                        result = GetConverter().FormatLong(2);
                    }
                }
                else
                {
                    if (included)
                    {
                        if (SBStrUtils.__Global.StringEqualsIgnoreCase(suffix, "Value"))
                        {
                            result = GetConverter().FormatString(SBBufferUtils.__Global.BinaryToString(exts.CommonName.Value));
                        }
                        else
                        {
                            result = GetConverter().FormatString(exts.CommonName.Content);
                        }
                    }
                    else
                    {
                        result = "";
                    }
                }
            }
            else if (SBStrUtils.__Global.StringStartsWith(baseName, "SubjDirAttr", true))
            {
                // Prefix match for "SubjDirAttrName" and "SubjDirAttrValue". Presence is bit
                // 0x800000.
                included = CommonHelpers.HasAllFlags(0x800000, exts.Included);
                if (SBStrUtils.__Global.StringEqualsIgnoreCase(suffix, "State"))
                {
                    if (!included)
                    {
                        result = GetConverter().FormatLong(0);
                    }
                    else if (exts.SubjectDirectoryAttributes.Critical)
                    {
                        result = GetConverter().FormatLong(1);
                    }
                    else
                    {
                        result = GetConverter().FormatLong(2);
                    }
                }
                else if (SBStrUtils.__Global.StringEqualsIgnoreCase(suffix, "Count"))
                {
                    if (included)
                    {
                        result = GetConverter().FormatLong(exts.SubjectDirectoryAttributes.Attributes.Count);
                    }
                    else
                    {
                        result = GetConverter().FormatLong(0);
                    }
                }
                else
                {
                    if (included)
                    {
                        if (SBStrUtils.__Global.StringEqualsIgnoreCase(suffix, "Value"))
                        {
                            result = GetConverter().FormatString(SBBufferUtils.__Global.BinaryToString(exts.SubjectDirectoryAttributes.Value));
                        }
                        else
                        {
                            try
                            {
                                i = ValueUtilities.ParseInt(suffix);
                                if (i >= exts.SubjectDirectoryAttributes.Attributes.Count)
                                {
                                    ValueUtilities.ThrowWithCode(0x100001, "Property index out of bound");
                                }
                                // Removes the 11-character "SubjDirAttr" prefix.
                                // "SubjDirAttr[Value]" returns the whole encoded extension, while
                                // "SubjDirAttrValue[0]" returns the first value of attribute 0.
                                baseName = SBStrUtils.__Global.StringSubstring(baseName, 11);
                                if (SBStrUtils.__Global.StringEqualsIgnoreCase(baseName, "Name"))
                                {
                                    result = GetConverter().FormatString(SBStrUtils.__Global.OIDToStr(exts.SubjectDirectoryAttributes.Attributes[i]));
                                }
                                else if (SBStrUtils.__Global.StringEqualsIgnoreCase(baseName, "Value"))
                                {
                                    // Only the first value of an attribute is exposed. An
                                    // attribute without values reads as an empty string.
                                    if (exts.SubjectDirectoryAttributes.Attributes.get_Values(i).Count > 0)
                                    {
                                        result = GetConverter().FormatString(SBBufferUtils.__Global.BinaryToString(exts.SubjectDirectoryAttributes.Attributes.get_Values(i)[0]));
                                    }
                                    else
                                    {
                                        result = "";
                                    }
                                }
                                else
                                {
                                    ValueUtilities.ThrowWithCode(0x100001, "Invalid extension name");
                                }
                            }
                            catch (Exception)
                            {
                                ValueUtilities.ThrowWithCode(0x100001, "Invalid extension name");
                            }
                        }
                    }
                    else
                    {
                        result = "";
                    }
                }
            }
            else if (SBStrUtils.__Global.StringEqualsIgnoreCase(baseName, "OCSPNoCheck"))
            {
                // OCSP no-check presence is bit 0x1000000. The extension has no fields of its own.
                included = CommonHelpers.HasAllFlags(0x1000000, exts.Included);
                if (SBStrUtils.__Global.StringEqualsIgnoreCase(suffix, "State"))
                {
                    if (!included)
                    {
                        result = GetConverter().FormatLong(0);
                    }
                    else if (exts.OCSPNoCheck.Critical)
                    {
                        result = GetConverter().FormatLong(1);
                    }
                    else
                    {
                        result = GetConverter().FormatLong(2);
                    }
                }
                else
                {
                    if (included)
                    {
                        if (SBStrUtils.__Global.StringEqualsIgnoreCase(suffix, "Value"))
                        {
                            result = GetConverter().FormatString(SBBufferUtils.__Global.BinaryToString(exts.OCSPNoCheck.Value));
                        }
                        else
                        {
                            // Reading the extension itself gives a boolean, which is true whenever
                            // the extension is included.
                            result = GetConverter().FormatBool(true);
                        }
                    }
                    else
                    {
                        // Unlike the other branches, an absent extension reads as false rather
                        // than an empty string.
                        result = GetConverter().FormatBool(false);
                    }
                }
            }
            else if (SBStrUtils.__Global.StringStartsWith(baseName, "QualifiedStatement", true))
            {
                // Prefix match for "QualifiedStatementCompliance", "QualifiedStatementTypes" and
                // the other statement fields. Presence is bit 0x2000000.
                included = CommonHelpers.HasAllFlags(0x2000000, exts.Included);
                if (SBStrUtils.__Global.StringEqualsIgnoreCase(suffix, "State"))
                {
                    if (!included)
                    {
                        result = GetConverter().FormatLong(0);
                    }
                    else if (exts.QualifiedStatements.Critical)
                    {
                        result = GetConverter().FormatLong(1);
                    }
                    else
                    {
                        result = GetConverter().FormatLong(2);
                    }
                }
                else
                {
                    if (included)
                    {
                        if (SBStrUtils.__Global.StringEqualsIgnoreCase(suffix, "Value"))
                        {
                            result = GetConverter().FormatString(SBBufferUtils.__Global.BinaryToString(exts.QualifiedStatements.Value));
                        }
                        else
                        {
                            // Removes the 18-character "QualifiedStatement" prefix to get the
                            // field name.
                            baseName = SBStrUtils.__Global.StringSubstring(baseName, 18);
                            if (SBStrUtils.__Global.StringEqualsIgnoreCase(baseName, "Compliance"))
                            {
                                result = GetConverter().FormatBool(exts.QualifiedStatements.EuQcCompliance);
                            }
                            else if (SBStrUtils.__Global.StringEqualsIgnoreCase(baseName, "LimitCurrency"))
                            {
                                result = GetConverter().FormatString(exts.QualifiedStatements.EuQcLimitValueCurrency);
                            }
                            else if (SBStrUtils.__Global.StringEqualsIgnoreCase(baseName, "LimitAmount"))
                            {
                                result = GetConverter().FormatLong(exts.QualifiedStatements.EuQcLimitValueAmount);
                            }
                            else if (SBStrUtils.__Global.StringEqualsIgnoreCase(baseName, "LimitExponent"))
                            {
                                result = GetConverter().FormatLong(exts.QualifiedStatements.EuQcLimitValueExponent);
                            }
                            else if (SBStrUtils.__Global.StringEqualsIgnoreCase(baseName, "RetentionPeriod"))
                            {
                                result = GetConverter().FormatLong(exts.QualifiedStatements.EuQcRetentionPeriod);
                            }
                            else if (SBStrUtils.__Global.StringEqualsIgnoreCase(baseName, "SSCD"))
                            {
                                result = GetConverter().FormatBool(exts.QualifiedStatements.EuQcSSCD);
                            }
                            else if (SBStrUtils.__Global.StringEqualsIgnoreCase(baseName, "PdsLocations"))
                            {
                                // List fields are joined with ';', so locations "a" and "b" give
                                // "a;b". Writing splits on the same separator.
                                if (exts.QualifiedStatements.EuQcPdsLocations.Count > 0)
                                {
                                    joined = exts.QualifiedStatements.EuQcPdsLocations[0];
                                    for (k = 1; k < exts.QualifiedStatements.EuQcPdsLocations.Count; k++)
                                    {
                                        joined = joined + ';' + exts.QualifiedStatements.EuQcPdsLocations[k];
                                    }
                                    result = GetConverter().FormatString(joined);
                                }
                                else
                                {
                                    result = GetConverter().FormatString("");
                                }
                            }
                            else if (SBStrUtils.__Global.StringEqualsIgnoreCase(baseName, "CertTypes") || SBStrUtils.__Global.StringEqualsIgnoreCase(baseName, "Types"))
                            {
                                // Both "CertTypes" and "Types" read the same list. Entries come
                                // back as they are stored, so types written as "esign" read back
                                // as the OID text they were mapped to.
                                if (exts.QualifiedStatements.EuQcCertTypes.Count > 0)
                                {
                                    joined = exts.QualifiedStatements.EuQcCertTypes[0];
                                    for (k = 1; k < exts.QualifiedStatements.EuQcCertTypes.Count; k++)
                                    {
                                        joined = joined + ';' + exts.QualifiedStatements.EuQcCertTypes[k];
                                    }
                                    result = GetConverter().FormatString(joined);
                                }
                                else
                                {
                                    result = GetConverter().FormatString("");
                                }
                            }
                            else if (SBStrUtils.__Global.StringEqualsIgnoreCase(baseName, "Legislations"))
                            {
                                if (exts.QualifiedStatements.EuQcLegislations.Count > 0)
                                {
                                    joined = exts.QualifiedStatements.EuQcLegislations[0];
                                    for (k = 1; k < exts.QualifiedStatements.EuQcLegislations.Count; k++)
                                    {
                                        joined = joined + ';' + exts.QualifiedStatements.EuQcLegislations[k];
                                    }
                                    result = GetConverter().FormatString(joined);
                                }
                                else
                                {
                                    result = GetConverter().FormatString("");
                                }
                            }
                            else if (SBStrUtils.__Global.StringEqualsIgnoreCase(baseName, "TrConformity"))
                            {
                                result = GetConverter().FormatString(exts.QualifiedStatements.TrQcConformity);
                            }
                            else if (SBStrUtils.__Global.StringEqualsIgnoreCase(baseName, "CustomCount"))
                            {
                                result = GetConverter().FormatLong(exts.QualifiedStatements.OtherCount);
                            }
                            else if (SBStrUtils.__Global.StringEqualsIgnoreCase(baseName, "CustomID"))
                            {
                                // ParseLongOrDefault is given -1 as its default, and the range
                                // check rejects -1 as well as any value at or past OtherCount.
                                // These reads are not inside a try, so the error reads "Property
                                // index out of bound".
                                i = (int)ValueUtilities.ParseLongOrDefault(suffix, -1);
                                if (i < 0 || i >= exts.QualifiedStatements.OtherCount)
                                {
                                    ValueUtilities.ThrowWithCode(0x100001, "Property index out of bound");
                                }
                                result = GetConverter().FormatString(SBStrUtils.__Global.OIDToStr(exts.QualifiedStatements[i].StatementId));
                            }
                            else if (SBStrUtils.__Global.StringEqualsIgnoreCase(baseName, "CustomInfo"))
                            {
                                i = (int)ValueUtilities.ParseLongOrDefault(suffix, -1);
                                if (i < 0 || i >= exts.QualifiedStatements.OtherCount)
                                {
                                    ValueUtilities.ThrowWithCode(0x100001, "Property index out of bound");
                                }
                                // The raw statement-info bytes are turned into text over their
                                // full length. Null info is treated as length 0.
                                result = GetConverter().FormatString(SBBufferUtils.__Global.BinaryToString(exts.QualifiedStatements[i].StatementInfo, 0, (exts.QualifiedStatements[i].StatementInfo != null ? exts.QualifiedStatements[i].StatementInfo.Length : 0)));
                            }
                            else
                            {
                                ValueUtilities.ThrowWithCode(0x100001, "Invalid extension name");
                            }
                        }
                    }
                    else
                    {
                        result = "";
                    }
                }
            }
            else
            {
               // Base names that match none of the branches above end here.
               ValueUtilities.ThrowWithCode(0x100001, "Invalid extension name");
            }
            return result;
        }


        /// <summary>
        /// Writes one extension property of the active certificate or request, using the same
        /// "Base[suffix]" names as GetExtensionValue. After most writes the inclusion bit is
        /// recomputed from the structured fields, so writing content adds the extension and
        /// clearing it removes the extension. "State" 0 clears the bit and returns at once. 1 and 2
        /// set criticality and then fall through to the recomputation.
        /// </summary>
        protected internal void SetExtensionValue(string name, string value)
        {
            CertificateManager2 self = this;
            SBX509Ext.TElCertificateExtensions exts;
            bool included;
            int i, j, k, qualifier;
            string[] parts;
            string baseName, suffix;
            
            suffix = null;

            // As on the read side, the null check must come before the kind checks that
            // dereference ActiveHolder.
            if (ActiveHolder == null)
            {
                ValueUtilities.ThrowWithCode(0x100002, "No certificate provided");
            }
            
            exts = null;
            if (ActiveHolder.GetKind() == 1)
            {
                exts = ActiveHolder.NativeCertificate.Extensions;
            }
            else if (ActiveHolder.GetKind() == 2)
            {
                exts = ActiveHolder.NativeRequest.Extensions;
            }
            else
            {
               ValueUtilities.ThrowWithCode(0x100002, "No certificate provided");
            }
               
            i = 0;
            baseName = self.SplitExtensionName(name, ref suffix);
            if ((SBStrUtils.__Global.StringEqualsIgnoreCase(baseName, "AuthKeyId") || SBStrUtils.__Global.StringEqualsIgnoreCase(baseName, "AuthCertIssuer") || SBStrUtils.__Global.StringEqualsIgnoreCase(baseName, "AuthCertSerial")))
            {
                // "Value" stores the raw encoding. The inclusion bit is still recomputed below
                // from the structured fields, not from these raw bytes.
                if (SBStrUtils.__Global.StringEqualsIgnoreCase(suffix, "Value"))
                    exts.AuthorityKeyIdentifier.Value = ValueUtilities.StringToBytes(value);
                else if (SBStrUtils.__Global.StringEqualsIgnoreCase(suffix, "State"))
                {
                    try
                    {
                        // State values other than 0, 1 or 2 change nothing by themselves and only
                        // trigger the recomputation below.
                        i = ValueUtilities.ParseInt(value);
                        switch (i)
                        {
                            case 0:
                                // Removal returns immediately. This skips the recomputation, which
                                // would otherwise set the bit again for an extension that still
                                // has content.
                                CommonHelpers.SetExtensionIncluded(exts, 1, false);
                                return;
                            case 1:
                                // Marking the extension critical does not add it. The bit is set
                                // only when the content check below finds data.
                                exts.AuthorityKeyIdentifier.Critical = true;
                                break;
                            case 2:
                                exts.AuthorityKeyIdentifier.Critical = false;
                                break;
                        }
                    }
                    catch (Exception)
                    {
                        ValueUtilities.ThrowWithCode(0x100001, "Invalid extension name");
                    }
                }
                else if (SBStrUtils.__Global.StringEqualsIgnoreCase(baseName, "AuthKeyId"))
                {
                    exts.AuthorityKeyIdentifier.KeyIdentifier = ValueUtilities.StringToBytes(value);
                }
                else if (SBStrUtils.__Global.StringEqualsIgnoreCase(baseName, "AuthCertIssuer"))
                {
                    // Records the count before any append, so that a failed write can remove the
                    // new entry again.
                    j = exts.AuthorityKeyIdentifier.AuthorityCertIssuer.Count;
                    if (SBStrUtils.__Global.StringIsEmpty(suffix))
                    {
                        // With no index, a new issuer name is appended and written. To change an
                        // existing name, use "AuthCertIssuer[n]".
                        i = exts.AuthorityKeyIdentifier.AuthorityCertIssuer.Add();
                    }
                    else
                    {
                        try
                        {
                            i = ValueUtilities.ParseInt(suffix);
                            if (i >= exts.AuthorityKeyIdentifier.AuthorityCertIssuer.Count)
                            {
                                ValueUtilities.ThrowWithCode(0x100001, "Property index out of bound");
                            }
                        }
                        catch (Exception)
                        {
                            ValueUtilities.ThrowWithCode(0x100001, "Invalid extension name");
                        }
                    }
                    try
                    {
                        CryptoHelpers.SetGeneralName(exts.AuthorityKeyIdentifier.AuthorityCertIssuer[i], value);
                    }
                    catch (Exception)
                    {
                        // Only an entry appended by this call is removed. When an existing index
                        // was targeted, the count did not grow, so nothing is removed.
                        if (exts.AuthorityKeyIdentifier.AuthorityCertIssuer.Count > j)
                            exts.AuthorityKeyIdentifier.AuthorityCertIssuer.Remove(exts.AuthorityKeyIdentifier.AuthorityCertIssuer.Count - 1);
                        ValueUtilities.ThrowWithCode(0x100001, "Invalid extension value");
                    }
                }
                else if (SBStrUtils.__Global.StringEqualsIgnoreCase(baseName, "AuthCertSerial"))
                {
                    exts.AuthorityKeyIdentifier.AuthorityCertSerial = ValueUtilities.StringToBytes(value);
                }
                // The extension counts as present when it has a non-empty key id, at least one
                // issuer name, or a non-empty serial. Clearing all three drops it from the set.
                included = (exts.AuthorityKeyIdentifier.KeyIdentifier != null && (exts.AuthorityKeyIdentifier.KeyIdentifier != null ? exts.AuthorityKeyIdentifier.KeyIdentifier.Length : 0) > 0) || (exts.AuthorityKeyIdentifier.AuthorityCertIssuer.Count > 0) || ((exts.AuthorityKeyIdentifier.AuthorityCertSerial != null && (exts.AuthorityKeyIdentifier.AuthorityCertSerial != null ? exts.AuthorityKeyIdentifier.AuthorityCertSerial.Length : 0) > 0));
                CommonHelpers.SetExtensionIncluded(exts, 0x1, included);
            }
            else if (SBStrUtils.__Global.StringEqualsIgnoreCase(baseName, "SubjKeyId"))
            {
                if (SBStrUtils.__Global.StringEqualsIgnoreCase(suffix, "Value"))
                {
                    exts.SubjectKeyIdentifier.Value = ValueUtilities.StringToBytes(value);
                }
                else if (SBStrUtils.__Global.StringEqualsIgnoreCase(suffix, "State"))
                {
                    try
                    {
                        i = ValueUtilities.ParseInt(value);
                        switch (i)
                        {
                            case 0:
                                CommonHelpers.SetExtensionIncluded(exts, 2, false);
                                return;
                            case 1:
                                exts.SubjectKeyIdentifier.Critical = true;
                                break;
                            case 2:
                                exts.SubjectKeyIdentifier.Critical = false;
                                break;
                        }
                    }
                    catch (Exception)
                    {
                        ValueUtilities.ThrowWithCode(0x100001, "Invalid extension name");
                    }
                }
                else
                {
                    exts.SubjectKeyIdentifier.KeyIdentifier = ValueUtilities.StringToBytes(value);
                }
                // The extension is present only while KeyIdentifier is non-empty. Any suffix other
                // than State or Value writes the key id.
                included = (exts.SubjectKeyIdentifier.KeyIdentifier != null && (exts.SubjectKeyIdentifier.KeyIdentifier != null ? exts.SubjectKeyIdentifier.KeyIdentifier.Length : 0) > 0);
                CommonHelpers.SetExtensionIncluded(exts, 0x2, included);
            }
            else if (SBStrUtils.__Global.StringEqualsIgnoreCase(baseName, "KeyUsage"))
            {
                if (SBStrUtils.__Global.StringEqualsIgnoreCase(suffix, "Value"))
                {
                    exts.KeyUsage.Value = ValueUtilities.StringToBytes(value);
                }
                else if (SBStrUtils.__Global.StringEqualsIgnoreCase(suffix, "State"))
                {
                    try
                    {
                        i = ValueUtilities.ParseInt(value);
                        switch (i)
                        {
                            case 0:
                                CommonHelpers.SetExtensionIncluded(exts, 4, false);
                                return;
                            case 1:
                                exts.KeyUsage.Critical = true;
                                break;
                            case 2:
                                exts.KeyUsage.Critical = false;
                                break;
                        }
                    }
                    catch (Exception)
                    {
                        ValueUtilities.ThrowWithCode(0x100001, "Invalid extension name");
                    }
                }
                else
                {
                    // The number uses the same layout that GetExtensionValue produces. "5" sets
                    // DigitalSignature and KeyEncipherment and clears the other seven. "0" clears
                    // all nine, which drops the extension. Bits above 0x100 are ignored.
                    try
                    {
                        i = ValueUtilities.ParseInt(value);
                        exts.KeyUsage.DigitalSignature = CommonHelpers.HasAllFlagsOther(0x1, i);
                        exts.KeyUsage.NonRepudiation = CommonHelpers.HasAllFlagsOther(0x2, i);
                        exts.KeyUsage.KeyEncipherment = CommonHelpers.HasAllFlagsOther(0x4, i);
                        exts.KeyUsage.DataEncipherment = CommonHelpers.HasAllFlagsOther(0x8, i);
                        exts.KeyUsage.KeyAgreement = CommonHelpers.HasAllFlagsOther(0x10, i);
                        exts.KeyUsage.KeyCertSign = CommonHelpers.HasAllFlagsOther(0x20, i);
                        exts.KeyUsage.CRLSign = CommonHelpers.HasAllFlagsOther(0x40, i);
                        exts.KeyUsage.EncipherOnly = CommonHelpers.HasAllFlagsOther(0x80, i);
                        exts.KeyUsage.DecipherOnly = CommonHelpers.HasAllFlagsOther(0x100, i);
                    }
                    catch (Exception)
                    {
                        ValueUtilities.ThrowWithCode(0x100001, "Invalid extension value");
                    }
                }
                // Included while any usage bit is set.
                included = (exts.KeyUsage.DigitalSignature || exts.KeyUsage.NonRepudiation || exts.KeyUsage.KeyEncipherment || exts.KeyUsage.DataEncipherment || exts.KeyUsage.KeyAgreement || exts.KeyUsage.KeyCertSign || exts.KeyUsage.CRLSign || exts.KeyUsage.EncipherOnly || exts.KeyUsage.DecipherOnly);
                CommonHelpers.SetExtensionIncluded(exts, 0x4, included);
            }
            else if (SBStrUtils.__Global.StringStartsWith(baseName, "PrivKeyValid", true))
            {
                if (SBStrUtils.__Global.StringEqualsIgnoreCase(suffix, "Value"))
                {
                    exts.PrivateKeyUsagePeriod.Value = ValueUtilities.StringToBytes(value);
                }
                else if (SBStrUtils.__Global.StringEqualsIgnoreCase(suffix, "State"))
                {
                    try
                    {
                        i = ValueUtilities.ParseInt(value);
                        switch (i)
                        {
                            case 0:
                                CommonHelpers.SetExtensionIncluded(exts, 8, false);
                                return;
                            case 1:
                                exts.PrivateKeyUsagePeriod.Critical = true;
                                break;
                            case 2:
                                exts.PrivateKeyUsagePeriod.Critical = false;
                                break;
                        }
                    }
                    catch (Exception)
                    {
                        ValueUtilities.ThrowWithCode(0x100001, "Invalid extension name");
                    }
                }
                else
                {
                    // Strips the prefix as the read side does: "PrivKeyValidFrom" sets NotBefore
                    // and "PrivKeyValidTo" sets NotAfter, each parsed by ParseDateTime.
                    baseName = SBStrUtils.__Global.StringSubstring(baseName, 12);
                    if (SBStrUtils.__Global.StringEqualsIgnoreCase(baseName, "From"))
                    {
                        exts.PrivateKeyUsagePeriod.NotBefore = ValueUtilities.ParseDateTime(value);
                    }
                    else if (SBStrUtils.__Global.StringEqualsIgnoreCase(baseName, "To"))
                    {
                        exts.PrivateKeyUsagePeriod.NotAfter = ValueUtilities.ParseDateTime(value);
                    }
                    else
                    {
                        ValueUtilities.ThrowWithCode(0x100001, "Invalid extension name");
                    }
                }
                // Included while either date is non-empty according to IsEmptyDateTime.
                included = !SBDateUtils.__Global.IsEmptyDateTime(exts.PrivateKeyUsagePeriod.NotBefore) || !SBDateUtils.__Global.IsEmptyDateTime(exts.PrivateKeyUsagePeriod.NotAfter);
                CommonHelpers.SetExtensionIncluded(exts, 0x8, included);
            }
            else if (SBStrUtils.__Global.StringStartsWith(baseName, "CertPolicy", true))
            {
                if (SBStrUtils.__Global.StringEqualsIgnoreCase(suffix, "Value"))
                {
                    exts.CertificatePolicies.Value = ValueUtilities.StringToBytes(value);
                }
                else if (SBStrUtils.__Global.StringEqualsIgnoreCase(suffix, "State"))
                {
                    try
                    {
                        i = ValueUtilities.ParseInt(value);
                        switch (i)
                        {
                            case 0:
                                CommonHelpers.SetExtensionIncluded(exts, 0x10, false);
                                return;
                            case 1:
                                exts.CertificatePolicies.Critical = true;
                                break;
                            case 2:
                                exts.CertificatePolicies.Critical = false;
                                break;
                        }
                    }
                    catch (Exception)
                    {
                        ValueUtilities.ThrowWithCode(0x100001, "Invalid extension name");
                    }
                }
                else
                {
                    // After "CertPolicy" is stripped, only the five known field names are
                    // accepted. Any other name falls to the final else.
                    baseName = SBStrUtils.__Global.StringSubstring(baseName, 10);
                    if (SBStrUtils.__Global.StringEqualsIgnoreCase(baseName, "Id") || SBStrUtils.__Global.StringEqualsIgnoreCase(baseName, "URI") || SBStrUtils.__Global.StringEqualsIgnoreCase(baseName, "Org") || SBStrUtils.__Global.StringEqualsIgnoreCase(baseName, "Text") || SBStrUtils.__Global.StringEqualsIgnoreCase(baseName, "Numbers"))
                    {
                        // Policy count before any append. The catch below restores it if the write
                        // fails.
                        j = exts.CertificatePolicies.Count;
                        // With no index, a new empty policy is appended and written. On an empty
                        // list, "CertPolicyId" = "1.2.3" makes Count 1 and sets policy 0. A
                        // following "CertPolicyURI" without an index would create policy 1, so
                        // fields of the same policy need "[0]".
                        if (SBStrUtils.__Global.StringIsEmpty(suffix))
                        {
                            i = exts.CertificatePolicies.Count;
                            exts.CertificatePolicies.Count = i + 1;
                        }
                        else
                        {
                            try
                            {
                                i = ValueUtilities.ParseInt(suffix);
                                if (i >= exts.CertificatePolicies.Count)
                                {
                                    ValueUtilities.ThrowWithCode(0x100001, "Property index out of bound");
                                }
                            }
                            catch (Exception)
                            {
                                ValueUtilities.ThrowWithCode(0x100001, "Invalid extension name");
                            }
                        }
                        try
                        {
                            if (SBStrUtils.__Global.StringEqualsIgnoreCase(baseName, "Id"))
                            {
                                exts.CertificatePolicies[i].PolicyIdentifier = SBStrUtils.__Global.StrToOID(value);
                            }
                            else if (SBStrUtils.__Global.StringEqualsIgnoreCase(baseName, "URI"))
                            {
                                // The URI goes into the first qualifier that already has one. If
                                // none has a URI, a new qualifier is appended to hold it.
                                qualifier = -1;
                                for (k = 0; k < exts.CertificatePolicies[i].QualifierCount; k++)
                                {
                                    if (!SBStrUtils.__Global.StringIsEmpty(exts.CertificatePolicies[i][k].CPSURI))
                                    {
                                        qualifier = k;
                                        break;
                                    }
                                }
                                if (qualifier == -1)
                                {
                                    qualifier = exts.CertificatePolicies[i].QualifierCount;
                                    exts.CertificatePolicies[i].QualifierCount = qualifier + 1;
                                }
                                exts.CertificatePolicies[i][qualifier].CPSURI = value;
                            }
                            else if (SBStrUtils.__Global.StringEqualsIgnoreCase(baseName, "Org") || SBStrUtils.__Global.StringEqualsIgnoreCase(baseName, "Text") || SBStrUtils.__Global.StringEqualsIgnoreCase(baseName, "Numbers"))
                            {
                                // Org, Text and Numbers share the first qualifier without a
                                // CPSURI, and one is appended when none exists, so all three end
                                // up in the same user notice.
                                qualifier = -1;
                                for (k = 0; k < exts.CertificatePolicies[i].QualifierCount; k++)
                                {
                                    if (SBStrUtils.__Global.StringIsEmpty(exts.CertificatePolicies[i][k].CPSURI))
                                    {
                                        qualifier = k;
                                        break;
                                    }
                                }
                                if (qualifier == -1)
                                {
                                    qualifier = exts.CertificatePolicies[i].QualifierCount;
                                    exts.CertificatePolicies[i].QualifierCount = qualifier + 1;
                                }
                                if (SBStrUtils.__Global.StringEqualsIgnoreCase(baseName, "Org"))
                                {
                                    exts.CertificatePolicies[i][qualifier].UserNotice.Organization = value;
                                }
                                else if (SBStrUtils.__Global.StringEqualsIgnoreCase(baseName, "Text"))
                                {
                                    exts.CertificatePolicies[i][qualifier].UserNotice.ExplicitText = value;
                                }
                                else if (SBStrUtils.__Global.StringEqualsIgnoreCase(baseName, "Numbers"))
                                {
                                    // Numbers replaces the whole list. The count is reset, the
                                    // value is split on ',', and each piece that parses is
                                    // appended. With "1,x,3", the values 1 and 3 are stored and
                                    // the piece that does not parse is skipped without an error.
                                    exts.CertificatePolicies[i][qualifier].UserNotice.NoticeNumbersCount = 0;
                                    parts = SBStrUtils.__Global.StringSplit(value, ',', true);
                                    if (parts != null)
                                    {
                                        for (k = 0; k < parts.Length; k++)
                                        {
                                            try
                                            {
                                                int number = ValueUtilities.ParseInt(parts[k]);
                                                exts.CertificatePolicies[i][qualifier].UserNotice.NoticeNumbersCount = exts.CertificatePolicies[i][qualifier].UserNotice.NoticeNumbersCount + 1;
                                                exts.CertificatePolicies[i][qualifier].UserNotice[exts.CertificatePolicies[i][qualifier].UserNotice.NoticeNumbersCount - 1] = number;
                                            }
                                            catch (Exception)
                                            {
                                            }
                                        }
                                    }
                                }
                            }
                        }
                        catch (Exception)
                        {
                            // Restores the policy count, which removes a policy appended by this
                            // call. A qualifier appended to an existing policy is not removed.
                            exts.CertificatePolicies.Count = j;
                            ValueUtilities.ThrowWithCode(0x100001, "Invalid extension value");
                        }
                    }
                    else
                    {
                        ValueUtilities.ThrowWithCode(0x100001, "Invalid extension name");
                    }
                }
                // Included while at least one policy exists, whatever its fields hold.
                included = exts.CertificatePolicies.Count > 0;
                CommonHelpers.SetExtensionIncluded(exts, 0x10, included);
            }
            else if (SBStrUtils.__Global.StringEqualsIgnoreCase(baseName, "IssuerDomainPolicy") || SBStrUtils.__Global.StringEqualsIgnoreCase(baseName, "SubjDomainPolicy"))
            {
                if (SBStrUtils.__Global.StringEqualsIgnoreCase(suffix, "Value"))
                {
                    exts.PolicyMappings.Value = ValueUtilities.StringToBytes(value);
                }
                else if (SBStrUtils.__Global.StringEqualsIgnoreCase(suffix, "State"))
                {
                    try
                    {
                        i = ValueUtilities.ParseInt(value);
                        switch (i)
                        {
                            case 0:
                                CommonHelpers.SetExtensionIncluded(exts, 0x20, false);
                                return;
                            case 1:
                                exts.PolicyMappings.Critical = true;
                                break;
                            case 2:
                                exts.PolicyMappings.Critical = false;
                                break;
                        }
                    }
                    catch (Exception)
                    {
                        ValueUtilities.ThrowWithCode(0x100001, "Invalid extension name");
                    }
                }
                else
                {
                    // Uses the same append-or-index scheme as policies. The base name decides
                    // which side of the pair receives the OID.
                    j = exts.PolicyMappings.Count;
                    if (SBStrUtils.__Global.StringIsEmpty(suffix))
                    {
                        i = exts.PolicyMappings.Count;
                        exts.PolicyMappings.Count = i + 1;
                    }
                    else
                    {
                        try
                        {
                            i = ValueUtilities.ParseInt(suffix);
                            if (i >= exts.PolicyMappings.Count)
                            {
                                ValueUtilities.ThrowWithCode(0x100001, "Property index out of bound");
                            }
                        }
                        catch (Exception)
                        {
                            ValueUtilities.ThrowWithCode(0x100001, "Invalid extension name");
                        }
                    }
                    try
                    {
                        if (SBStrUtils.__Global.StringEqualsIgnoreCase(baseName, "IssuerDomainPolicy"))
                        {
                            // StrToOID encodes dotted OID text. A failure here rolls the mapping
                            // count back to what it was before the call.
                            exts.PolicyMappings[i].IssuerDomainPolicy = SBStrUtils.__Global.StrToOID(value);
                        }
                        else
                        {
                            exts.PolicyMappings[i].SubjectDomainPolicy = SBStrUtils.__Global.StrToOID(value);
                        }
                    }
                    catch (Exception)
                    {
                        exts.PolicyMappings.Count = j;
                        ValueUtilities.ThrowWithCode(0x100001, "Invalid extension value");
                    }
                }
                // Included while any mapping exists.
                included = exts.PolicyMappings.Count > 0;
                CommonHelpers.SetExtensionIncluded(exts, 0x20, included);
                
            }
            else if (SBStrUtils.__Global.StringEqualsIgnoreCase(baseName, "SubjAlternativeName"))
            {
                if (SBStrUtils.__Global.StringEqualsIgnoreCase(suffix, "Value"))
                {
                    exts.SubjectAlternativeName.Value = ValueUtilities.StringToBytes(value);
                }
                else if (SBStrUtils.__Global.StringEqualsIgnoreCase(suffix, "State"))
                {
                    try
                    {
                        i = ValueUtilities.ParseInt(value);
                        switch (i)
                        {
                            case 0:
                                CommonHelpers.SetExtensionIncluded(exts, 0x40, false);
                                return;
                            case 1:
                                exts.SubjectAlternativeName.Critical = true;
                                break;
                            case 2:
                                exts.SubjectAlternativeName.Critical = false;
                                break;
                        }
                    }
                    catch (Exception)
                    {
                        ValueUtilities.ThrowWithCode(0x100001, "Invalid extension name");
                    }
                }
                else
                {
                    // Uses the same append-or-index scheme as the authority issuer names, and
                    // removes an appended entry again if the write fails.
                    j = exts.SubjectAlternativeName.Content.Count;
                    if (SBStrUtils.__Global.StringIsEmpty(suffix))
                    {
                        i = exts.SubjectAlternativeName.Content.Add();
                    }
                    else
                    {
                        try
                        {
                            i = ValueUtilities.ParseInt(suffix);
                            if (i >= exts.SubjectAlternativeName.Content.Count)
                            {
                                ValueUtilities.ThrowWithCode(0x100001, "Property index out of bound");
                            }
                        }
                        catch (Exception)
                        {
                            ValueUtilities.ThrowWithCode(0x100001, "Invalid extension name");
                        }
                    }
                    try
                    {
                        CryptoHelpers.SetGeneralName(exts.SubjectAlternativeName.Content[i], value);
                    }
                    catch (Exception)
                    {
                        if (exts.SubjectAlternativeName.Content.Count > j)
                            exts.SubjectAlternativeName.Content.Remove(exts.SubjectAlternativeName.Content.Count - 1);
                        ValueUtilities.ThrowWithCode(0x100001, "Invalid extension value");
                    }
                }
                // Included while the name list is non-empty.
                included = exts.SubjectAlternativeName.Content.Count > 0;
                CommonHelpers.SetExtensionIncluded(exts, 0x40, included);
            }
            else if (SBStrUtils.__Global.StringEqualsIgnoreCase(baseName, "IssuerAlternativeName"))
            {
                if (SBStrUtils.__Global.StringEqualsIgnoreCase(suffix, "Value"))
                {
                    exts.IssuerAlternativeName.Value = ValueUtilities.StringToBytes(value);
                }
                else if (SBStrUtils.__Global.StringEqualsIgnoreCase(suffix, "State"))
                {
                    try
                    {
                        i = ValueUtilities.ParseInt(value);
                        switch (i)
                        {
                            case 0:
                                CommonHelpers.SetExtensionIncluded(exts, 0x80, false);
                                return;
                            case 1:
                                exts.IssuerAlternativeName.Critical = true;
                                break;
                            case 2:
                                exts.IssuerAlternativeName.Critical = false;
                                break;
                        }
                    }
                    catch (Exception)
                    {
                        ValueUtilities.ThrowWithCode(0x100001, "Invalid extension name");
                    }
                }
                else
                {
                    // Issuer alternative names follow the subject branch step for step, on bit
                    // 0x80.
                    j = exts.IssuerAlternativeName.Content.Count;
                    if (SBStrUtils.__Global.StringIsEmpty(suffix))
                    {
                        i = exts.IssuerAlternativeName.Content.Add();
                    }
                    else
                    {
                        try
                        {
                            i = ValueUtilities.ParseInt(suffix);
                            if (i >= exts.IssuerAlternativeName.Content.Count)
                            {
                                ValueUtilities.ThrowWithCode(0x100001, "Property index out of bound");
                            }
                        }
                        catch (Exception)
                        {
                            ValueUtilities.ThrowWithCode(0x100001, "Invalid extension name");
                        }
                    }
                    try
                    {
                        CryptoHelpers.SetGeneralName(exts.IssuerAlternativeName.Content[i], value);
                    }
                    catch (Exception)
                    {
                        if (exts.IssuerAlternativeName.Content.Count > j)
                            exts.IssuerAlternativeName.Content.Remove(exts.IssuerAlternativeName.Content.Count - 1);
                        ValueUtilities.ThrowWithCode(0x100001, "Invalid extension value");
                    }
                }
                included = exts.IssuerAlternativeName.Content.Count > 0;
                CommonHelpers.SetExtensionIncluded(exts, 0x80, included);
            }
            else if (SBStrUtils.__Global.StringStartsWith(baseName, "BasicConstraint", true))
            {
                if (SBStrUtils.__Global.StringEqualsIgnoreCase(suffix, "Value"))
                {
                    exts.BasicConstraints.Value = ValueUtilities.StringToBytes(value);
                }
                else if (SBStrUtils.__Global.StringEqualsIgnoreCase(suffix, "State"))
                {
                    try
                    {
                        i = ValueUtilities.ParseInt(value);
                        switch (i)
                        {
                            case 0:
                                CommonHelpers.SetExtensionIncluded(exts, 0x100, false);
                                return;
                            case 1:
                                exts.BasicConstraints.Critical = true;
                                break;
                            case 2:
                                exts.BasicConstraints.Critical = false;
                                break;
                        }
                    }
                    catch (Exception)
                    {
                        ValueUtilities.ThrowWithCode(0x100001, "Invalid extension name");
                    }
                }
                else
                {
                    // Strips "BasicConstraint" and writes CA as a boolean or PathLen as an
                    // integer, using the converter's parsers.
                    baseName = SBStrUtils.__Global.StringSubstring(baseName, 15);
                    if (SBStrUtils.__Global.StringEqualsIgnoreCase(baseName, "CA"))
                    {
                        exts.BasicConstraints.CA = GetConverter().ParseBoolValue(value);
                    }
                    else if (SBStrUtils.__Global.StringEqualsIgnoreCase(baseName, "PathLen"))
                    {
                        exts.BasicConstraints.PathLenConstraint = GetConverter().ParseIntValue(value);
                    }
                    else
                    {
                        ValueUtilities.ThrowWithCode(0x100001, "Invalid extension name");
                    }
                }
                // Included only when CA is true or PathLen is above 0. With CA false and PathLen 0
                // the bit is cleared, even if State was set to 1 earlier.
                included = exts.BasicConstraints.CA || exts.BasicConstraints.PathLenConstraint > 0;
                CommonHelpers.SetExtensionIncluded(exts, 0x100, included);
            }
            else if (SBStrUtils.__Global.StringEqualsIgnoreCase(baseName, "PermConstraint"))
            {
                if (SBStrUtils.__Global.StringEqualsIgnoreCase(suffix, "Value"))
                {
                    exts.NameConstraints.Value = ValueUtilities.StringToBytes(value);
                }
                else if (SBStrUtils.__Global.StringEqualsIgnoreCase(suffix, "State"))
                {
                    try
                    {
                        i = ValueUtilities.ParseInt(value);
                        switch (i)
                        {
                            case 0:
                                CommonHelpers.SetExtensionIncluded(exts, 0x200, false);
                                return;
                            case 1:
                                exts.NameConstraints.Critical = true;
                                break;
                            case 2:
                                exts.NameConstraints.Critical = false;
                                break;
                        }
                    }
                    catch (Exception)
                    {
                        ValueUtilities.ThrowWithCode(0x100001, "Invalid extension name");
                    }
                }
                else
                {
                    baseName = SBStrUtils.__Global.StringSubstring(baseName, 14);
                    if (SBStrUtils.__Global.StringEqualsIgnoreCase(baseName, "Name") || SBStrUtils.__Global.StringEqualsIgnoreCase(baseName, "Min") || SBStrUtils.__Global.StringEqualsIgnoreCase(baseName, "Max"))
                    {
                        j = exts.NameConstraints.PermittedCount;
                        if (SBStrUtils.__Global.StringIsEmpty(suffix))
                        {
                            i = exts.NameConstraints.PermittedCount;
                            exts.NameConstraints.PermittedCount = i + 1;
                        }
                        else
                        {
                            try
                            {
                                i = ValueUtilities.ParseInt(suffix);
                                if (i >= exts.NameConstraints.PermittedCount)
                                {
                                    ValueUtilities.ThrowWithCode(0x100001, "Property index out of bound");
                                }
                            }
                            catch (Exception)
                            {
                                ValueUtilities.ThrowWithCode(0x100001, "Invalid extension name");
                            }
                        }
                        try
                        {
                            if (SBStrUtils.__Global.StringEqualsIgnoreCase(baseName, "Name"))
                            {
                                CryptoHelpers.SetGeneralName(exts.NameConstraints[i].Base, value);
                            }
                            else if (SBStrUtils.__Global.StringEqualsIgnoreCase(baseName, "Min"))
                            {
                                exts.NameConstraints[i].Minimum = GetConverter().ParseIntValue(value);
                            }
                            else
                            {
                                exts.NameConstraints[i].Maximum = GetConverter().ParseIntValue(value);
                            }
                        }
                        catch (Exception)
                        {
                            exts.NameConstraints.PermittedCount = j;
                            ValueUtilities.ThrowWithCode(0x100001, "Invalid extension value");
                        }
                    }
                    else
                    {
                        ValueUtilities.ThrowWithCode(0x100001, "Invalid extension name");
                    }
                }
                // Included while either subtree list has entries, so a write through either name
                // keeps the shared bit set.
                included = exts.NameConstraints.PermittedCount > 0 || exts.NameConstraints.ExcludedCount > 0;
                CommonHelpers.SetExtensionIncluded(exts, 0x200, included);
            }
            else if (SBStrUtils.__Global.StringEqualsIgnoreCase(baseName, "ExclConstraint"))
            {
                if (SBStrUtils.__Global.StringEqualsIgnoreCase(suffix, "Value"))
                {
                    exts.NameConstraints.Value = ValueUtilities.StringToBytes(value);
                }
                else if (SBStrUtils.__Global.StringEqualsIgnoreCase(suffix, "State"))
                {
                    try
                    {
                        i = ValueUtilities.ParseInt(value);
                        switch (i)
                        {
                            case 0:
                                CommonHelpers.SetExtensionIncluded(exts, 0x200, false);
                                return;
                            case 1:
                                exts.NameConstraints.Critical = true;
                                break;
                            case 2:
                                exts.NameConstraints.Critical = false;
                                break;
                        }
                    }
                    catch (Exception)
                    {
                        ValueUtilities.ThrowWithCode(0x100001, "Invalid extension name");
                    }
                }
                else
                {
                    baseName = SBStrUtils.__Global.StringSubstring(baseName, 14);
                    if (SBStrUtils.__Global.StringEqualsIgnoreCase(baseName, "Name") || SBStrUtils.__Global.StringEqualsIgnoreCase(baseName, "Min") || SBStrUtils.__Global.StringEqualsIgnoreCase(baseName, "Max"))
                    {
                        j = exts.NameConstraints.ExcludedCount;
                        if (SBStrUtils.__Global.StringIsEmpty(suffix))
                        {
                            i = exts.NameConstraints.ExcludedCount;
                            exts.NameConstraints.ExcludedCount = i + 1;
                        }
                        else
                        {
                            try
                            {
                                i = ValueUtilities.ParseInt(suffix);
                                if (i >= exts.NameConstraints.ExcludedCount)
                                {
                                    ValueUtilities.ThrowWithCode(0x100001, "Property index out of bound");
                                }
                            }
                            catch (Exception)
                            {
                                ValueUtilities.ThrowWithCode(0x100001, "Invalid extension name");
                            }
                        }
                        try
                        {
                            if (SBStrUtils.__Global.StringEqualsIgnoreCase(baseName, "Name"))
                            {
                                CryptoHelpers.SetGeneralName(exts.NameConstraints.get_ExcludedSubtrees(i).Base, value);
                            }
                            else if (SBStrUtils.__Global.StringEqualsIgnoreCase(baseName, "Min"))
                            {
                                exts.NameConstraints.get_ExcludedSubtrees(i).Minimum = GetConverter().ParseIntValue(value);
                            }
                            else
                            {
                                exts.NameConstraints.get_ExcludedSubtrees(i).Maximum = GetConverter().ParseIntValue(value);
                            }
                        }
                        catch (Exception)
                        {
                            exts.NameConstraints.ExcludedCount = j;
                            ValueUtilities.ThrowWithCode(0x100001, "Invalid extension value");
                        }
                    }
                    else
                    {
                        ValueUtilities.ThrowWithCode(0x100001, "Invalid extension name");
                    }
                }
                included = exts.NameConstraints.PermittedCount > 0 || exts.NameConstraints.ExcludedCount > 0;
                CommonHelpers.SetExtensionIncluded(exts, 0x200, included);
            }
            else if (SBStrUtils.__Global.StringEqualsIgnoreCase(baseName, "RequireExplicitPolicy") || SBStrUtils.__Global.StringEqualsIgnoreCase(baseName, "InhibitPolicyMapping"))
            {
                if (SBStrUtils.__Global.StringEqualsIgnoreCase(suffix, "Value"))
                {
                    exts.PolicyConstraints.Value = ValueUtilities.StringToBytes(value);
                }
                else if (SBStrUtils.__Global.StringEqualsIgnoreCase(suffix, "State"))
                {
                    try
                    {
                        i = ValueUtilities.ParseInt(value);
                        switch (i)
                        {
                            case 0:
                                CommonHelpers.SetExtensionIncluded(exts, 0x400, false);
                                return;
                            case 1:
                                exts.PolicyConstraints.Critical = true;
                                break;
                            case 2:
                                exts.PolicyConstraints.Critical = false;
                                break;
                        }
                    }
                    catch (Exception)
                    {
                        ValueUtilities.ThrowWithCode(0x100001, "Invalid extension name");
                    }
                }
                else if (SBStrUtils.__Global.StringEqualsIgnoreCase(baseName, "RequireExplicitPolicy"))
                {
                    // Both policy-constraint numbers are parsed with ParseIntValue.
                    exts.PolicyConstraints.RequireExplicitPolicy = GetConverter().ParseIntValue(value);
                }
                else
                {
                    exts.PolicyConstraints.InhibitPolicyMapping = GetConverter().ParseIntValue(value);
                }
                // Included while either number is non-zero. Setting both to 0 drops the extension.
                included = (exts.PolicyConstraints.RequireExplicitPolicy != 0 || exts.PolicyConstraints.InhibitPolicyMapping != 0);
                CommonHelpers.SetExtensionIncluded(exts, 0x400, included);
            }
            else if (SBStrUtils.__Global.StringEqualsIgnoreCase(baseName, "ExtendedKeyUsage"))
            {
                if (SBStrUtils.__Global.StringEqualsIgnoreCase(suffix, "Value"))
                {
                    exts.ExtendedKeyUsage.Value = ValueUtilities.StringToBytes(value);
                }
                else if (SBStrUtils.__Global.StringEqualsIgnoreCase(suffix, "State"))
                {
                    try
                    {
                        i = ValueUtilities.ParseInt(value);
                        switch (i)
                        {
                            case 0:
                                CommonHelpers.SetExtensionIncluded(exts, 0x800, false);
                                return;
                            case 1:
                                exts.ExtendedKeyUsage.Critical = true;
                                break;
                            case 2:
                                exts.ExtendedKeyUsage.Critical = false;
                                break;
                        }
                    }
                    catch (Exception)
                    {
                        ValueUtilities.ThrowWithCode(0x100001, "Invalid extension name");
                    }
                }
                else
                {
                    // "1536" (0x600) turns on server and client authentication and clears the
                    // other seven purposes. Bits outside 0x200 to 0x20000 are ignored.
                    try
                    {
                        i = ValueUtilities.ParseInt(value);
                        exts.ExtendedKeyUsage.ServerAuthentication = CommonHelpers.HasAllFlagsOther(0x200, i);
                        exts.ExtendedKeyUsage.ClientAuthentication = CommonHelpers.HasAllFlagsOther(0x400, i);
                        exts.ExtendedKeyUsage.CodeSigning = CommonHelpers.HasAllFlagsOther(0x800, i);
                        exts.ExtendedKeyUsage.EmailProtection = CommonHelpers.HasAllFlagsOther(0x1000, i);
                        exts.ExtendedKeyUsage.TimeStamping = CommonHelpers.HasAllFlagsOther(0x2000, i);
                        exts.ExtendedKeyUsage.OCSPSigning = CommonHelpers.HasAllFlagsOther(0x4000, i);
                        exts.ExtendedKeyUsage.SmartCardLogon = CommonHelpers.HasAllFlagsOther(0x8000, i);
                        exts.ExtendedKeyUsage.KeyPurposeClientAuth = CommonHelpers.HasAllFlagsOther(0x10000, i);
                        exts.ExtendedKeyUsage.KeyPurposeKDC = CommonHelpers.HasAllFlagsOther(0x20000, i);
                    }
                    catch (Exception)
                    {
                        ValueUtilities.ThrowWithCode(0x100001, "Invalid extension value");
                    }
                }
                // Included while any purpose is on.
                included = exts.ExtendedKeyUsage.ServerAuthentication || exts.ExtendedKeyUsage.ClientAuthentication || exts.ExtendedKeyUsage.CodeSigning || exts.ExtendedKeyUsage.EmailProtection || exts.ExtendedKeyUsage.TimeStamping || exts.ExtendedKeyUsage.OCSPSigning || exts.ExtendedKeyUsage.SmartCardLogon || exts.ExtendedKeyUsage.KeyPurposeClientAuth || exts.ExtendedKeyUsage.KeyPurposeKDC;
                CommonHelpers.SetExtensionIncluded(exts, 0x800, included);
            }
            else if (SBStrUtils.__Global.StringEqualsIgnoreCase(baseName, "AuthInfoAccess"))
            {
                if (SBStrUtils.__Global.StringEqualsIgnoreCase(suffix, "Value"))
                {
                    exts.AuthorityInformationAccess.Value = ValueUtilities.StringToBytes(value);
                }
                else if (SBStrUtils.__Global.StringEqualsIgnoreCase(suffix, "State"))
                {
                    try
                    {
                        i = ValueUtilities.ParseInt(value);
                        switch (i)
                        {
                            case 0:
                                CommonHelpers.SetExtensionIncluded(exts, 0x2000, false);
                                return;
                            case 1:
                                exts.AuthorityInformationAccess.Critical = true;
                                break;
                            case 2:
                                exts.AuthorityInformationAccess.Critical = false;
                                break;
                        }
                    }
                    catch (Exception)
                    {
                        ValueUtilities.ThrowWithCode(0x100001, "Invalid extension name");
                    }
                }
                else
                {
                    baseName = SBStrUtils.__Global.StringSubstring(baseName, 14);
                    if (SBStrUtils.__Global.StringEqualsIgnoreCase(baseName, "Method") || SBStrUtils.__Global.StringEqualsIgnoreCase(baseName, "Location"))
                    {
                        j = exts.AuthorityInformationAccess.Count;
                        if (SBStrUtils.__Global.StringIsEmpty(suffix))
                        {
                            i = exts.AuthorityInformationAccess.Count;
                            exts.AuthorityInformationAccess.Count = i + 1;
                        }
                        else
                        {
                            try
                            {
                                i = ValueUtilities.ParseInt(suffix);
                                if (i >= exts.AuthorityInformationAccess.Count)
                                {
                                    ValueUtilities.ThrowWithCode(0x100001, "Property index out of bound");
                                }
                            }
                            catch (Exception)
                            {
                                ValueUtilities.ThrowWithCode(0x100001, "Invalid extension name");
                            }
                        }
                        try
                        {
                            if (SBStrUtils.__Global.StringEqualsIgnoreCase(baseName, "Method"))
                            {
                                exts.AuthorityInformationAccess[i].AccessMethod = SBStrUtils.__Global.StrToOID(value);
                            }
                            else
                            {
                                CryptoHelpers.SetGeneralName(exts.AuthorityInformationAccess[i].AccessLocation, value);
                            }
                        }
                        catch (Exception)
                        {
                            exts.AuthorityInformationAccess.Count = j;
                            ValueUtilities.ThrowWithCode(0x100001, "Invalid extension value");
                        }
                    }
                    else
                    {
                        ValueUtilities.ThrowWithCode(0x100001, "Invalid extension name");
                    }
                }
                // Included while any access description exists.
                included = exts.AuthorityInformationAccess.Count > 0;
                CommonHelpers.SetExtensionIncluded(exts, 0x2000, included);
            }
            else if (SBStrUtils.__Global.StringEqualsIgnoreCase(baseName, "NetscapeCertType"))
            {
                if (SBStrUtils.__Global.StringEqualsIgnoreCase(suffix, "Value"))
                {
                    exts.NetscapeCertType.Value = ValueUtilities.StringToBytes(value);
                }
                else if (SBStrUtils.__Global.StringEqualsIgnoreCase(suffix, "State"))
                {
                    try
                    {
                        i = ValueUtilities.ParseInt(value);
                        switch (i)
                        {
                            case 0:
                                CommonHelpers.SetExtensionIncluded(exts, 0x4000, false);
                                return;
                            case 1:
                                exts.NetscapeCertType.Critical = true;
                                break;
                            case 2:
                                exts.NetscapeCertType.Critical = false;
                                break;
                        }
                    }
                    catch (Exception)
                    {
                        ValueUtilities.ThrowWithCode(0x100001, "Invalid extension name");
                    }
                }
                else
                {
                    // Keeps only bits 0x1 to 0x40 of the number. "133" is 0x85, so 0x80 is dropped
                    // and CertType becomes 0x05.
                    try
                    {
                        i = ValueUtilities.ParseInt(value);
                        k = 0;
                        if ((i & 0x1) != 0)
                            k = k | 0x1;
                        if ((i & 0x2) != 0)
                            k = k | 0x2;
                        if ((i & 0x4) != 0)
                            k = k | 0x4;
                        if ((i & 0x8) != 0)
                            k = k | 0x8;
                        if ((i & 0x10) != 0)
                            k = k | 0x10;
                        if ((i & 0x20) != 0)
                            k = k | 0x20;
                        if ((i & 0x40) != 0)
                            k = k | 0x40;
                        exts.NetscapeCertType.CertType = k;
                    }
                    catch (Exception)
                    {
                        ValueUtilities.ThrowWithCode(0x100001, "Invalid extension value");
                    }
                }
                // Included while CertType is non-zero.
                included = exts.NetscapeCertType.CertType != 0;
                CommonHelpers.SetExtensionIncluded(exts, 0x4000, included);
            }
            else if (SBStrUtils.__Global.StringEqualsIgnoreCase(baseName, "NetscapeComment"))
            {
                if (SBStrUtils.__Global.StringEqualsIgnoreCase(suffix, "Value"))
                {
                    exts.NetscapeComment.Value = ValueUtilities.StringToBytes(value);
                }
                else if (SBStrUtils.__Global.StringEqualsIgnoreCase(suffix, "State"))
                {
                    try
                    {
                        i = ValueUtilities.ParseInt(value);
                        switch (i)
                        {
                            case 0:
                                CommonHelpers.SetExtensionIncluded(exts, 0x200000, false);
                                return;
                            case 1:
                                exts.NetscapeComment.Critical = true;
                                break;
                            case 2:
                                exts.NetscapeComment.Critical = false;
                                break;
                        }
                    }
                    catch (Exception)
                    {
                        ValueUtilities.ThrowWithCode(0x100001, "Invalid extension name");
                    }
                }
                else
                {
                    // The text goes through FormatRaw before it is stored. An empty result drops
                    // the extension on the next line.
                    exts.NetscapeComment.Content = GetConverter().FormatRaw(value);
                }
                included = !SBStrUtils.__Global.StringIsEmpty(exts.NetscapeComment.Content);
                CommonHelpers.SetExtensionIncluded(exts, 0x200000, included);
            }
            else if (SBStrUtils.__Global.StringEqualsIgnoreCase(baseName, "NetscapeBaseURL"))
            {
                if (SBStrUtils.__Global.StringEqualsIgnoreCase(suffix, "Value"))
                {
                    exts.NetscapeBaseURL.Value = ValueUtilities.StringToBytes(value);
                }
                else if (SBStrUtils.__Global.StringEqualsIgnoreCase(suffix, "State"))
                {
                    try
                    {
                        i = ValueUtilities.ParseInt(value);
                        switch (i)
                        {
                            case 0:
                                CommonHelpers.SetExtensionIncluded(exts, 0x8000, false);
                                return;
                            case 1:
                                exts.NetscapeBaseURL.Critical = true;
                                break;
                            case 2:
                                exts.NetscapeBaseURL.Critical = false;
                                break;
                        }
                    }
                    catch (Exception)
                    {
                        ValueUtilities.ThrowWithCode(0x100001, "Invalid extension name");
                    }
                }
                else
                {
                    // The base URL uses the same single-text scheme on bit 0x8000.
                    exts.NetscapeBaseURL.Content = GetConverter().FormatRaw(value);
                }
                included = !SBStrUtils.__Global.StringIsEmpty(exts.NetscapeBaseURL.Content);
                CommonHelpers.SetExtensionIncluded(exts, 0x8000, included);
            }
            else if (SBStrUtils.__Global.StringEqualsIgnoreCase(baseName, "NetscapeRevokeURL"))
            {
                if (SBStrUtils.__Global.StringEqualsIgnoreCase(suffix, "Value"))
                {
                    exts.NetscapeRevokeURL.Value = ValueUtilities.StringToBytes(value);
                }
                else if (SBStrUtils.__Global.StringEqualsIgnoreCase(suffix, "State"))
                {
                    try
                    {
                        i = ValueUtilities.ParseInt(value);
                        switch (i)
                        {
                            case 0:
                                CommonHelpers.SetExtensionIncluded(exts, 0x10000, false);
                                return;
                            case 1:
                                exts.NetscapeRevokeURL.Critical = true;
                                break;
                            case 2:
                                exts.NetscapeRevokeURL.Critical = false;
                                break;
                        }
                    }
                    catch (Exception)
                    {
                        ValueUtilities.ThrowWithCode(0x100001, "Invalid extension name");
                    }
                }
                else
                {
                    // The revocation URL uses the same scheme on bit 0x10000.
                    exts.NetscapeRevokeURL.Content = GetConverter().FormatRaw(value);
                }
                included = !SBStrUtils.__Global.StringIsEmpty(exts.NetscapeRevokeURL.Content);
                CommonHelpers.SetExtensionIncluded(exts, 0x10000, included);
            }
            else if (SBStrUtils.__Global.StringEqualsIgnoreCase(baseName, "NetscapeCARevokeURL"))
            {
                if (SBStrUtils.__Global.StringEqualsIgnoreCase(suffix, "Value"))
                {
                    exts.NetscapeCARevokeURL.Value = ValueUtilities.StringToBytes(value);
                }
                else if (SBStrUtils.__Global.StringEqualsIgnoreCase(suffix, "State"))
                {
                    try
                    {
                        i = ValueUtilities.ParseInt(value);
                        switch (i)
                        {
                            case 0:
                                CommonHelpers.SetExtensionIncluded(exts, 0x20000, false);
                                return;
                            case 1:
                                exts.NetscapeCARevokeURL.Critical = true;
                                break;
                            case 2:
                                exts.NetscapeCARevokeURL.Critical = false;
                                break;
                        }
                    }
                    catch (Exception)
                    {
                        ValueUtilities.ThrowWithCode(0x100001, "Invalid extension name");
                    }
                }
                else
                {
                    // The CA revocation URL uses the same scheme on bit 0x20000.
                    exts.NetscapeCARevokeURL.Content = GetConverter().FormatRaw(value);
                }
                included = !SBStrUtils.__Global.StringIsEmpty(exts.NetscapeCARevokeURL.Content);
                CommonHelpers.SetExtensionIncluded(exts, 0x20000, included);
            }
            else if (SBStrUtils.__Global.StringEqualsIgnoreCase(baseName, "NetscapeRenewalURL"))
            {
                if (SBStrUtils.__Global.StringEqualsIgnoreCase(suffix, "Value"))
                {
                    exts.NetscapeRenewalURL.Value = ValueUtilities.StringToBytes(value);
                }
                else if (SBStrUtils.__Global.StringEqualsIgnoreCase(suffix, "State"))
                {
                    try
                    {
                        i = ValueUtilities.ParseInt(value);
                        switch (i)
                        {
                            case 0:
                                CommonHelpers.SetExtensionIncluded(exts, 0x40000, false);
                                return;
                            case 1:
                                exts.NetscapeRenewalURL.Critical = true;
                                break;
                            case 2:
                                exts.NetscapeRenewalURL.Critical = false;
                                break;
                        }
                    }
                    catch (Exception)
                    {
                        ValueUtilities.ThrowWithCode(0x100001, "Invalid extension name");
                    }
                }
                else
                {
                    // The renewal URL uses the same scheme on bit 0x40000.
                    exts.NetscapeRenewalURL.Content = GetConverter().FormatRaw(value);
                }
                included = !SBStrUtils.__Global.StringIsEmpty(exts.NetscapeRenewalURL.Content);
                CommonHelpers.SetExtensionIncluded(exts, 0x40000, included);
            }
            else if (SBStrUtils.__Global.StringEqualsIgnoreCase(baseName, "NetscapeCAPolicy"))
            {
                if (SBStrUtils.__Global.StringEqualsIgnoreCase(suffix, "Value"))
                {
                    exts.NetscapeCAPolicy.Value = ValueUtilities.StringToBytes(value);
                }
                else if (SBStrUtils.__Global.StringEqualsIgnoreCase(suffix, "State"))
                {
                    try
                    {
                        i = ValueUtilities.ParseInt(value);
                        switch (i)
                        {
                            case 0:
                                CommonHelpers.SetExtensionIncluded(exts, 0x80000, false);
                                return;
                            case 1:
                                exts.NetscapeCAPolicy.Critical = true;
                                break;
                            case 2:
                                exts.NetscapeCAPolicy.Critical = false;
                                break;
                        }
                    }
                    catch (Exception)
                    {
                        ValueUtilities.ThrowWithCode(0x100001, "Invalid extension name");
                    }
                }
                else
                {
                    // The CA policy text uses the same scheme on bit 0x80000.
                    exts.NetscapeCAPolicy.Content = GetConverter().FormatRaw(value);
                }
                included = !SBStrUtils.__Global.StringIsEmpty(exts.NetscapeCAPolicy.Content);
                CommonHelpers.SetExtensionIncluded(exts, 0x80000, included);
            }
            else if (SBStrUtils.__Global.StringEqualsIgnoreCase(baseName, "NetscapeServerName"))
            {
                if (SBStrUtils.__Global.StringEqualsIgnoreCase(suffix, "Value"))
                {
                    exts.NetscapeServerName.Value = ValueUtilities.StringToBytes(value);
                }
                else if (SBStrUtils.__Global.StringEqualsIgnoreCase(suffix, "State"))
                {
                    try
                    {
                        i = ValueUtilities.ParseInt(value);
                        switch (i)
                        {
                            case 0:
                                CommonHelpers.SetExtensionIncluded(exts, 0x100000, false);
                                return;
                            case 1:
                                exts.NetscapeServerName.Critical = true;
                                break;
                            case 2:
                                exts.NetscapeServerName.Critical = false;
                                break;
                        }
                    }
                    catch (Exception)
                    {
                        ValueUtilities.ThrowWithCode(0x100001, "Invalid extension name");
                    }
                }
                else
                {
                    // The server name uses the same scheme on bit 0x100000.
                    exts.NetscapeServerName.Content = GetConverter().FormatRaw(value);
                }
                included = !SBStrUtils.__Global.StringIsEmpty(exts.NetscapeServerName.Content);
                CommonHelpers.SetExtensionIncluded(exts, 0x100000, included);
            }
            else if (SBStrUtils.__Global.StringEqualsIgnoreCase(baseName, "CommonName"))
            {
                if (SBStrUtils.__Global.StringEqualsIgnoreCase(suffix, "Value"))
                {
                    exts.CommonName.Value = ValueUtilities.StringToBytes(value);
                }
                else if (SBStrUtils.__Global.StringEqualsIgnoreCase(suffix, "State"))
                {
                    try
                    {
                        i = ValueUtilities.ParseInt(value);
                        switch (i)
                        {
                            case 0:
                                CommonHelpers.SetExtensionIncluded(exts, 0x400000, false);
                                return;
                            case 1:
                                exts.CommonName.Critical = true;
                                break;
                            case 2:
                                exts.CommonName.Critical = false;
                                break;
                        }
                    }
                    catch (Exception)
                    {
                        ValueUtilities.ThrowWithCode(0x100001, "Invalid extension name");
                    }
                }
                else
                {
                    // Writes the common-name text of the extension, not the certificate subject.
                    exts.CommonName.Content = GetConverter().FormatRaw(value);
                }
                included = !SBStrUtils.__Global.StringIsEmpty(exts.CommonName.Content);
                CommonHelpers.SetExtensionIncluded(exts, 0x400000, included);
            }
            else if (SBStrUtils.__Global.StringStartsWith(baseName, "SubjDirAttr", true))
            {
                if (SBStrUtils.__Global.StringEqualsIgnoreCase(suffix, "Value"))
                {
                    exts.SubjectDirectoryAttributes.Value = ValueUtilities.StringToBytes(value);
                }
                else if (SBStrUtils.__Global.StringEqualsIgnoreCase(suffix, "State"))
                {
                    try
                    {
                        i = ValueUtilities.ParseInt(value);
                        switch (i)
                        {
                            case 0:
                                CommonHelpers.SetExtensionIncluded(exts, 0x800000, false);
                                return;
                            case 1:
                                exts.SubjectDirectoryAttributes.Critical = true;
                                break;
                            case 2:
                                exts.SubjectDirectoryAttributes.Critical = false;
                                break;
                        }
                    }
                    catch (Exception)
                    {
                        ValueUtilities.ThrowWithCode(0x100001, "Invalid extension name");
                    }
                }
                else
                {
                    // After the 11-character prefix, "Name" sets the attribute type OID and
                    // "Value" sets its first value. With no index, a new attribute is appended.
                    baseName = SBStrUtils.__Global.StringSubstring(baseName, 11);
                    if (SBStrUtils.__Global.StringEqualsIgnoreCase(baseName, "Name") || SBStrUtils.__Global.StringEqualsIgnoreCase(baseName, "Value"))
                    {
                        j = exts.SubjectDirectoryAttributes.Attributes.Count;
                        if (SBStrUtils.__Global.StringIsEmpty(suffix))
                        {
                            i = exts.SubjectDirectoryAttributes.Attributes.Count;
                            exts.SubjectDirectoryAttributes.Attributes.Count = i + 1;
                        }
                        else
                        {
                            try
                            {
                                i = ValueUtilities.ParseInt(suffix);
                                if (i >= exts.SubjectDirectoryAttributes.Attributes.Count)
                                {
                                    ValueUtilities.ThrowWithCode(0x100001, "Property index out of bound");
                                }
                            }
                            catch (Exception)
                            {
                                ValueUtilities.ThrowWithCode(0x100001, "Invalid extension name");
                            }
                        }
                        try
                        {
                            if (SBStrUtils.__Global.StringEqualsIgnoreCase(baseName, "Name"))
                            {
                                exts.SubjectDirectoryAttributes.Attributes[i] = SBStrUtils.__Global.StrToOID(value);
                            }
                            else
                            {
                                // An existing first value is replaced, and an attribute without
                                // values gets one added, so this path only ever writes one value.
                                if (exts.SubjectDirectoryAttributes.Attributes.get_Values(i).Count > 0)
                                {
                                    exts.SubjectDirectoryAttributes.Attributes.get_Values(i)[0] = ValueUtilities.StringToBytes(value);
                                }
                                else
                                {
                                    exts.SubjectDirectoryAttributes.Attributes.get_Values(i).Add(ValueUtilities.StringToBytes(value));
                                }
                            }
                        }
                        catch (Exception)
                        {
                            // Removes an appended attribute again when the OID text or the value
                            // conversion fails.
                            exts.SubjectDirectoryAttributes.Attributes.Count = j;
                            ValueUtilities.ThrowWithCode(0x100001, "Invalid extension value");
                        }
                    }
                    else
                    {
                        ValueUtilities.ThrowWithCode(0x100001, "Invalid extension name");
                    }
                }
                // Included while any attribute exists.
                included = exts.SubjectDirectoryAttributes.Attributes.Count > 0;
                CommonHelpers.SetExtensionIncluded(exts, 0x800000, included);
            }
            else if (SBStrUtils.__Global.StringEqualsIgnoreCase(baseName, "OCSPNoCheck"))
            {
                if (SBStrUtils.__Global.StringEqualsIgnoreCase(suffix, "Value"))
                {
                    exts.OCSPNoCheck.Value = ValueUtilities.StringToBytes(value);
                }
                else if (SBStrUtils.__Global.StringEqualsIgnoreCase(suffix, "State"))
                {
                    try
                    {
                        i = ValueUtilities.ParseInt(value);
                        switch (i)
                        {
                            case 0:
                                CommonHelpers.SetExtensionIncluded(exts, 0x1000000, false);
                                return;
                            case 1:
                                exts.OCSPNoCheck.Critical = true;
                                break;
                            case 2:
                                exts.OCSPNoCheck.Critical = false;
                                break;
                        }
                    }
                    catch (Exception)
                    {
                        ValueUtilities.ThrowWithCode(0x100001, "Invalid extension name");
                    }
                }
                else
                {
                    // The parsed boolean sets the inclusion bit directly. This branch has no
                    // recomputation step, and criticality is left as it was.
                    included = GetConverter().ParseBoolValue(value);
                    CommonHelpers.SetExtensionIncluded(exts, 0x1000000, included);
                }
            }
            else if (SBStrUtils.__Global.StringStartsWith(baseName, "QualifiedStatement", true))
            {
                if (SBStrUtils.__Global.StringEqualsIgnoreCase(suffix, "Value"))
                {
                    exts.QualifiedStatements.Value = ValueUtilities.StringToBytes(value);
                }
                else if (SBStrUtils.__Global.StringEqualsIgnoreCase(suffix, "State"))
                {
                    try
                    {
                        i = ValueUtilities.ParseInt(value);
                        switch (i)
                        {
                            case 0:
                                CommonHelpers.SetExtensionIncluded(exts, 0x2000000, false);
                                return;
                            case 1:
                                exts.QualifiedStatements.Critical = true;
                                break;
                            case 2:
                                exts.QualifiedStatements.Critical = false;
                                break;
                        }
                    }
                    catch (Exception)
                    {
                        ValueUtilities.ThrowWithCode(0x100001, "Invalid extension name");
                    }
                }
                else
                {
                    // After the 18-character prefix, the field name picks which statement value is
                    // written.
                    baseName = SBStrUtils.__Global.StringSubstring(baseName, 18);
                    if (SBStrUtils.__Global.StringEqualsIgnoreCase(baseName, "Compliance"))
                    {
                        exts.QualifiedStatements.EuQcCompliance = GetConverter().ParseBoolValue(value);
                    }
                    else if (SBStrUtils.__Global.StringEqualsIgnoreCase(baseName, "LimitCurrency"))
                    {
                        // The currency is stored as text after FormatRaw. Amount, exponent and
                        // retention period are parsed as integers.
                        exts.QualifiedStatements.EuQcLimitValueCurrency = GetConverter().FormatRaw(value);
                    }
                    else if (SBStrUtils.__Global.StringEqualsIgnoreCase(baseName, "LimitAmount"))
                    {
                        exts.QualifiedStatements.EuQcLimitValueAmount = GetConverter().ParseIntValue(value);
                    }
                    else if (SBStrUtils.__Global.StringEqualsIgnoreCase(baseName, "LimitExponent"))
                    {
                        exts.QualifiedStatements.EuQcLimitValueExponent = GetConverter().ParseIntValue(value);
                    }
                    else if (SBStrUtils.__Global.StringEqualsIgnoreCase(baseName, "RetentionPeriod"))
                    {
                        exts.QualifiedStatements.EuQcRetentionPeriod = GetConverter().ParseIntValue(value);
                    }
                    else if (SBStrUtils.__Global.StringEqualsIgnoreCase(baseName, "SSCD"))
                    {
                        exts.QualifiedStatements.EuQcSSCD = GetConverter().ParseBoolValue(value);
                    }
                    else if (SBStrUtils.__Global.StringEqualsIgnoreCase(baseName, "PdsLocations"))
                    {
                        // List fields are appended to. Each ';'-separated piece is added and
                        // existing entries are kept, so writing "a;b" twice leaves four entries.
                        parts = SBStrUtils.__Global.StringSplit(value, ';', true);
                        if (parts != null)
                        {
                            for (k = 0; k < parts.Length; k++)
                            {
                                exts.QualifiedStatements.EuQcPdsLocations.Add(parts[k]);
                            }
                        }
                    }
                    else if (SBStrUtils.__Global.StringEqualsIgnoreCase(baseName, "CertTypes") || SBStrUtils.__Global.StringEqualsIgnoreCase(baseName, "Types"))
                    {
                        parts = SBStrUtils.__Global.StringSplit(value, ';', true);
                        if (parts != null)
                        {
                            for (k = 0; k < parts.Length; k++)
                            {
                                // The words "esign", "eseal" and "web" are stored as the fixed OID
                                // strings shown. Any other piece is stored as given.
                                if (SBStrUtils.__Global.StringEqualsIgnoreCase(parts[k], "esign"))
                                {
                                    exts.QualifiedStatements.EuQcCertTypes.Add("0.4.0.1862.1.6.1");
                                }
                                else if (SBStrUtils.__Global.StringEqualsIgnoreCase(parts[k], "eseal"))
                                {
                                    exts.QualifiedStatements.EuQcCertTypes.Add("0.4.0.1862.1.6.2");
                                }
                                else if (SBStrUtils.__Global.StringEqualsIgnoreCase(parts[k], "web"))
                                {
                                    exts.QualifiedStatements.EuQcCertTypes.Add("0.4.0.1862.1.6.3");
                                }
                                else
                                {
                                    exts.QualifiedStatements.EuQcCertTypes.Add(parts[k]);
                                }
                            }
                        }
                    }
                    else if (SBStrUtils.__Global.StringEqualsIgnoreCase(baseName, "Legislations"))
                    {
                        parts = SBStrUtils.__Global.StringSplit(value, ';', true);
                        if (parts != null)
                        {
                            for (k = 0; k < parts.Length; k++)
                            {
                                exts.QualifiedStatements.EuQcLegislations.Add(parts[k]);
                            }
                        }
                    }
                    else
                    {
                        ValueUtilities.ThrowWithCode(0x100001, "Invalid extension name");
                    }
                }
                // Included when compliance, currency, retention period, SSCD or any of the three
                // lists has a value. LimitAmount and LimitExponent on their own do not make it
                // included.
                included = exts.QualifiedStatements.EuQcCompliance || !SBStrUtils.__Global.StringIsEmpty(exts.QualifiedStatements.EuQcLimitValueCurrency) || exts.QualifiedStatements.EuQcRetentionPeriod != 0 || exts.QualifiedStatements.EuQcSSCD || exts.QualifiedStatements.EuQcPdsLocations.Count > 0 || exts.QualifiedStatements.EuQcCertTypes.Count > 0 || exts.QualifiedStatements.EuQcLegislations.Count > 0;
                CommonHelpers.SetExtensionIncluded(exts, 0x2000000, included);
            }
            else
            {
               // Base names that match no branch end here.
               ValueUtilities.ThrowWithCode(0x100001, "Invalid extension name");
            }
        }


        /// <summary>
        /// Looks up an extension by dotted OID text in find mode. With CreateIfNotFound set, a
        /// known standard extension gets its inclusion bit set, and an unknown OID gets a new
        /// custom extension. Otherwise a null result means the extension is not present.
        /// </summary>
        protected internal SBX509Ext.TElCustomExtension FindExtensionByOID(string OID, bool CreateIfNotFound)
        {
            CertificateManager2 self = this;
            return self.IterateOverExtensions(OID, false, true, CreateIfNotFound, null);
        }


        /// <summary>
        /// Remove mode: clears the inclusion bit of a matching standard extension, or deletes a
        /// matching custom extension.
        /// </summary>
        protected internal void RemoveExtension(string oid)
        {
            CertificateManager2 self = this;
            self.IterateOverExtensions(oid, true, false, false, null);
        }


        /// <summary>
        /// Listing mode with an empty OID. Every included standard extension and every custom
        /// extension adds its OID text to the list. The list's Text is read before the list is
        /// disposed in finally.
        /// </summary>
        protected internal string GetExtensionList()
        {
            CertificateManager2 self = this;
            SBStringList.TElStringList list = new SBStringList.TElStringList();
            try
            {
                self.IterateOverExtensions("", false, false, false, list);
                return list.Text;
            }
            finally
            {
                object disposable = list;
                ValueUtilities.DisposeAndNull(ref disposable);
            }
        }


        /// <summary>
        /// Shared walker behind find, remove and list. It tests the standard extensions in a fixed
        /// order through MatchExtension and stops at the first one that reports a hit. It then
        /// tests each custom extension the same way, and may finally append a new custom extension.
        /// It returns the extension found or created, or null.
        /// </summary>
        protected internal SBX509Ext.TElCustomExtension IterateOverExtensions(string LookForSpecificOID, bool Remove, bool Find, bool CreateIfNotFound, SBStringList.TElStringList ListToAdd)
        {
            ExtensionSearch search = new ExtensionSearch();
            search.LookForOid = LookForSpecificOID;
            search.RemoveFlag = Remove;
            search.FindFlag = Find;
            search.CreateFlag = CreateIfNotFound;
            search.ListToAdd = ListToAdd;
            if (ActiveHolder == null)
            {
                ValueUtilities.ThrowWithCode(0x100002, "No certificate provided");
            }
            search.OutExt = null;
            // OidBytes is compared only when LookForOid is non-empty, so the empty array used in
            // list mode never matches.
            if ((search.LookForOid != null ? search.LookForOid.Length : 0) > 0)
            {
                search.OidBytes = SBStrUtils.__Global.StrToOID(search.LookForOid);
            }
            else
            {
                search.OidBytes = SBUtils.__Global.EmptyArray();
            }
            if (ActiveHolder.GetKind() == 1)
            {
                search.Exts = ActiveHolder.NativeCertificate.Extensions;
            }
            else if (ActiveHolder.GetKind() == 2)
            {
                search.Exts = ActiveHolder.NativeRequest.Extensions;
            }
            else
            {
                // Unlike a missing entry, which raises the error above, an entry of another kind
                // just yields null.
                return null;
            }
            // The || chain stops at the first helper that returns true. In find mode a matching
            // standard extension always stops it, even when OutExt stays null because the
            // extension is absent and creation is off, so no custom extension is created for that
            // OID. CRLDistributionPoints (0x1000) appears only here, not in the named properties.
            if (MatchExtension(ref search, search.Exts.AuthorityKeyIdentifier, 0x1) ||
                MatchExtension(ref search, search.Exts.SubjectKeyIdentifier, 0x2) ||
                MatchExtension(ref search, search.Exts.KeyUsage, 0x4) ||
                MatchExtension(ref search, search.Exts.PrivateKeyUsagePeriod, 0x8) ||
                MatchExtension(ref search, search.Exts.CertificatePolicies, 0x10) ||
                MatchExtension(ref search, search.Exts.PolicyMappings, 0x20) ||
                MatchExtension(ref search, search.Exts.SubjectAlternativeName, 0x40) ||
                MatchExtension(ref search, search.Exts.IssuerAlternativeName, 0x80) ||
                MatchExtension(ref search, search.Exts.BasicConstraints, 0x100) ||
                MatchExtension(ref search, search.Exts.NameConstraints, 0x200) ||
                MatchExtension(ref search, search.Exts.PolicyConstraints, 0x400) ||
                MatchExtension(ref search, search.Exts.ExtendedKeyUsage, 0x800) ||
                MatchExtension(ref search, search.Exts.CRLDistributionPoints, 0x1000) ||
                MatchExtension(ref search, search.Exts.AuthorityInformationAccess, 0x2000) ||
                MatchExtension(ref search, search.Exts.NetscapeCertType, 0x4000) ||
                MatchExtension(ref search, search.Exts.NetscapeComment, 0x200000) ||
                MatchExtension(ref search, search.Exts.NetscapeBaseURL, 0x8000) ||
                MatchExtension(ref search, search.Exts.NetscapeRevokeURL, 0x10000) ||
                MatchExtension(ref search, search.Exts.NetscapeCARevokeURL, 0x20000) ||
                MatchExtension(ref search, search.Exts.NetscapeRenewalURL, 0x40000) ||
                MatchExtension(ref search, search.Exts.NetscapeCAPolicy, 0x80000) ||
                MatchExtension(ref search, search.Exts.NetscapeServerName, 0x100000) ||
                MatchExtension(ref search, search.Exts.CommonName, 0x400000) ||
                MatchExtension(ref search, search.Exts.SubjectDirectoryAttributes, 0x800000) ||
                MatchExtension(ref search, search.Exts.OCSPNoCheck, 0x1000000) ||
                MatchExtension(ref search, search.Exts.QualifiedStatements, 0x2000000))
            {
                return search.OutExt;
            }
            // Custom extensions count as present by default. A removal deletes at the current
            // index and returns immediately, so the shift caused by RemoveOther never affects the
            // loop.
            for (int i = 0; i < search.Exts.OtherCount; i++)
            {
                if (MatchOtherExtension(ref search, i))
                {
                    return search.OutExt;
                }
            }
            // Reached only when nothing matched. It appends a custom extension carrying the
            // encoded OID and returns it.
            if (search.CreateFlag && (search.LookForOid != null ? search.LookForOid.Length : 0) > 0)
            {
                search.Exts.OtherCount = search.Exts.OtherCount + 1;
                search.OutExt = search.Exts[search.Exts.OtherCount - 1];
                search.OutExt.OID = search.OidBytes;
            }
            return search.OutExt;
        }


        /// <summary>
        /// Subscribes this instance to the request's remote-sign event. It is called again after
        /// each reset or reassignment of the primary entry.
        /// </summary>
        protected internal void PrepareRequest(SBPKCS10.TElCertificateRequest Req)
        {
            Req.OnRemoteSign += new SBPKCS10.TSBCSRRemoteSignEvent(tsbcsrRemoteSignEventCallback);
        }


        /// <summary>
        /// Subscribes this instance to a native certificate's remote-sign event. It is used on both
        /// the primary certificate and the CA certificate.
        /// </summary>
        protected internal void PrepareCert(SBX509Ex.TElX509CertificateEx Cert)
        {
            Cert.OnRemoteSign += new SBX509Ex.TSBCertRemoteSignEvent(OnCertificateRemoteSign);
        }


        /// <summary>
        /// Answers a request's remote-sign event by asking ExternalSigner to sign. It builds a
        /// parameter string, names the hash algorithm, and passes the hash as a string together
        /// with a one-element box for the reply. The reply is then turned back into bytes. Without
        /// a signer, the signature is an empty array.
        /// </summary>
        protected internal void tsbcsrRemoteSignEventCallback(object Sender, byte[] Hash, ref byte[] SignedHash)
        {
            if (ExternalSigner != null)
            {
                SBPKCS10.TElCertificateRequest request = Sender as SBPKCS10.TElCertificateRequest;
                string pars;
                string[] signedData;
                string hashAlg = "";
                // ExternalHashCalculation true means the handler receives data that still needs
                // hashing, which is reported as "InputIsHash=0".
                if (request.RemoteSigningParams.ExternalHashCalculation)
                {
                    pars = "InputIsHash=0";
                }
                else
                {
                    pars = "InputIsHash=1";
                }
                // Example parameter strings: "InputIsHash=1;Scheme=PKCS1" for plain RSA, and the
                // PSS form followed by the parameters from GetPSSSchemeParamsFromCSR for PSS.
                // ECDSA gets no Scheme. Other algorithms leave the hash name empty.
                if (request.SignatureAlgorithmIdentifier is SBAlgorithmIdentifier.TElRSAPSSAlgorithmIdentifier)
                {
                    pars += ";Scheme=PSS";
                    pars += CryptoHelpers.GetPSSSchemeParamsFromCSR(request);
                    hashAlg = CryptoHelpers.GetHashAlgorithmName((request.SignatureAlgorithmIdentifier as SBAlgorithmIdentifier.TElRSAPSSAlgorithmIdentifier).HashAlgorithm);
                }
                else if (request.SignatureAlgorithmIdentifier is SBAlgorithmIdentifier.TElRSAAlgorithmIdentifier)
                {
                    pars += ";Scheme=PKCS1";
                    hashAlg = CryptoHelpers.GetHashAlgorithmName((request.SignatureAlgorithmIdentifier as SBAlgorithmIdentifier.TElRSAAlgorithmIdentifier).HashAlgorithm);
                }
                else if (request.SignatureAlgorithmIdentifier is SBAlgorithmIdentifier.TElECDSAAlgorithmIdentifier)
                {
                    hashAlg = CryptoHelpers.GetHashAlgorithmName((request.SignatureAlgorithmIdentifier as SBAlgorithmIdentifier.TElECDSAAlgorithmIdentifier).HashAlgorithm);
                }
                // PackString creates the box the handler writes its answer into, and UnpackString
                // reads the answer back.
                signedData = ValueUtilities.PackString("");
                ExternalSigner.FireExternalSign("", hashAlg, pars, ValueUtilities.BytesToString(Hash, 0, (Hash != null ? Hash.Length : 0)), signedData);
                SignedHash = ValueUtilities.StringToBytes(ValueUtilities.UnpackString(signedData));
            }
            else
            {
                SignedHash = SBUtils.__Global.EmptyArray();
            }
        }


        /// <summary>
        /// Certificate counterpart of the request callback. It builds the parameters the same way,
        /// but takes the algorithm from GenSignatureAlgorithm and the PSS parameters from
        /// GetPSSSchemeParamsFromSigAlg.
        /// </summary>
        protected internal void OnCertificateRemoteSign(object sender, byte[] hash, ref byte[] signedHash)
        {
            if (ExternalSigner != null)
            {
                SBX509Ex.TElX509CertificateEx cert = sender as SBX509Ex.TElX509CertificateEx;
                string pars;
                string[] signedData;
                string hashAlg = "";
                if (cert.RemoteSigningParams.ExternalHashCalculation)
                {
                    pars = "InputIsHash=0";
                }
                else
                {
                    pars = "InputIsHash=1";
                }
                if (cert.GenSignatureAlgorithm is SBAlgorithmIdentifier.TElRSAPSSAlgorithmIdentifier)
                {
                    pars += ";Scheme=PSS";
                    pars += CryptoHelpers.GetPSSSchemeParamsFromSigAlg(cert.GenSignatureAlgorithm);
                    hashAlg = CryptoHelpers.GetHashAlgorithmName((cert.GenSignatureAlgorithm as SBAlgorithmIdentifier.TElRSAPSSAlgorithmIdentifier).HashAlgorithm);
                }
                else if (cert.GenSignatureAlgorithm is SBAlgorithmIdentifier.TElRSAAlgorithmIdentifier)
                {
                    pars += ";Scheme=PKCS1";
                    hashAlg = CryptoHelpers.GetHashAlgorithmName((cert.GenSignatureAlgorithm as SBAlgorithmIdentifier.TElRSAAlgorithmIdentifier).HashAlgorithm);
                }
                else if (cert.GenSignatureAlgorithm is SBAlgorithmIdentifier.TElECDSAAlgorithmIdentifier)
                {
                    hashAlg = CryptoHelpers.GetHashAlgorithmName((cert.GenSignatureAlgorithm as SBAlgorithmIdentifier.TElECDSAAlgorithmIdentifier).HashAlgorithm);
                }
                signedData = ValueUtilities.PackString("");
                ExternalSigner.FireExternalSign("", hashAlg, pars, ValueUtilities.BytesToString(hash, 0, (hash != null ? hash.Length : 0)), signedData);
                signedHash = ValueUtilities.StringToBytes(ValueUtilities.UnpackString(signedData));
            }
            else
            {
                signedHash = SBUtils.__Global.EmptyArray();
            }
        }


        /// <summary>
        /// Tests one standard extension during a walk. On a matching OID: remove mode clears its
        /// bit only if it is included. Find mode always ends the walk and returns the extension
        /// when it is included or when creation is on, which also sets its bit. List mode adds the
        /// searched OID text but does not stop the walk. With no OID, the extension's OID is listed
        /// when it is included.
        /// </summary>
        internal static bool MatchExtension(ref ExtensionSearch a, SBX509Ext.TElCustomExtension Ext, int Flag)
        {
            bool RET = false;
            a.OutExt = null;
            if ((a.LookForOid != null ? a.LookForOid.Length : 0) > 0 && SBBufferUtils.__Global.CompareContent(Ext.OID, a.OidBytes))
            {
                // In remove mode, a matching but absent extension is not removed. With find and
                // list both off, the walk then goes on to the next extension.
                if (a.RemoveFlag && ((Flag & a.Exts.Included) == Flag))
                {
                    a.Exts.Included = a.Exts.Included & (~Flag);
                    RET = true;
                }
                else if (a.FindFlag)
                {
                    if ((Flag & a.Exts.Included) == Flag)
                    {
                        a.OutExt = Ext;
                    }
                    else if (a.CreateFlag)
                    {
                        // Creating a standard extension only sets its inclusion bit, because the
                        // object already exists inside the extension set.
                        a.Exts.Included = a.Exts.Included | Flag;
                        a.OutExt = Ext;
                    }
                    // Reported as a hit even when OutExt stays null, which ends the walk.
                    RET = true;
                }
                else if (a.ListToAdd != null)
                {
                    a.ListToAdd.Add(a.LookForOid);
                }
            }
            else if (((a.LookForOid == null) || (a.LookForOid.Length == 0)) && ((Flag & a.Exts.Included) == Flag) && (a.ListToAdd != null))
            {
                a.ListToAdd.Add(SBStrUtils.__Global.OIDToStr(Ext.OID));
            }
            return RET;
        }


        /// <summary>
        /// Custom counterpart of MatchExtension. Custom extensions have no inclusion bit, so each
        /// one present counts as included. Matches are removed with RemoveOther or returned, and
        /// list mode adds every OID.
        /// </summary>
        internal static bool MatchOtherExtension(ref ExtensionSearch a, int index)
        {
            SBX509Ext.TElCustomExtension ext;
            bool RET = false;
            
            ext = a.Exts[index];
            a.OutExt = null;
            if (((a.LookForOid != null ? a.LookForOid.Length : 0) > 0 && SBBufferUtils.__Global.CompareContent(ext.OID, a.OidBytes)))
            {
                if (a.RemoveFlag)
                {
                    a.Exts.RemoveOther(index);
                    RET = true;
                }
                else if (a.FindFlag)
                {
                    a.OutExt = ext;
                    RET = true;
                }
                else if (a.ListToAdd != null)
                {
                    a.ListToAdd.Add(a.LookForOid);
                }
            }
            else if (((a.LookForOid == null) || (a.LookForOid.Length == 0)) && (a.ListToAdd != null))
            {
                a.ListToAdd.Add(SBStrUtils.__Global.OIDToStr(ext.OID));
            }
            return RET;
        }


        /// <summary>
        /// Generates a self-signed certificate. When a public key algorithm name is set, the key
        /// algorithm comes from that name, the hash from HashAlgorithm (32767 is replaced by
        /// 28932), and the signature algorithm from both. Without a name, signature algorithm 8 is
        /// used. The key algorithm is then re-derived from the signature algorithm before the
        /// identifiers are built, tuned, and passed to Generate between the before and after
        /// intercepts.
        /// </summary>
        internal static void GenerateSelfSignedCertificate(ref GenerationState a)
        {
            if (a.Owner.ActiveHolder.PublicKeyAlgorithmName != null && (a.Owner.ActiveHolder.PublicKeyAlgorithmName != null ? a.Owner.ActiveHolder.PublicKeyAlgorithmName.Length : 0) > 0)
            {
                a.KeyAlgorithm = CryptoHelpers.FindPublicKeyAlgorithmId(a.Owner.ActiveHolder.PublicKeyAlgorithmName);
                a.HashAlgorithm = CryptoHelpers.GetHashAlgorithmId(a.Owner.ActiveHolder.HashAlgorithm);
                if (a.HashAlgorithm == 32767)
                    a.HashAlgorithm = 28932;
                // Ids 102, 103 and 104 are rejected with an error saying the algorithm cannot
                // sign.
                if (a.KeyAlgorithm == 102 || a.KeyAlgorithm == 103 || a.KeyAlgorithm == 104)
                {
                    ValueUtilities.ThrowWithCode(0x100001, "The selected key algorithm does not support signing");
                }
                a.SigAlgorithm = SBConstants.__Global.GetSigAlgorithmByHashAlgorithm(a.KeyAlgorithm, a.HashAlgorithm);
            }
            else
            {
                a.SigAlgorithm = 8;
            }
            // Replaces the key algorithm taken from the name, so the key identifier and the
            // signature identifier come from one algorithm pair.
            a.KeyAlgorithm = SBConstants.__Global.GetKeyAlgorithmBySigAlgorithm(a.SigAlgorithm);
            a.SigAlgId = SBAlgorithmIdentifier.TElAlgorithmIdentifier.CreateByAlgorithm(a.SigAlgorithm);
            // The nested try/finally blocks dispose each identifier even when creating the other
            // one, or Generate, throws. The nulled reference is written back into the state.
            try
            {
                a.KeyAlgId = SBAlgorithmIdentifier.TElAlgorithmIdentifier.CreateByAlgorithm(a.KeyAlgorithm);
                try
                {
                    a.Owner.OptionallyTuneupECParams(a.KeyAlgId, a.SigAlgId, a.KeyAlgorithm);
                    a.Owner.OptionallyTuneupRSAParams(a.KeyAlgId, a.SigAlgId, a.HashAlgorithm);
                    // The intercept hooks bracket the native call, so observers see the
                    // certificate both before and after generation.
                    a.Owner.RaiseIntercept(0, "CertificateManager.BeforeGenerate.Certificate", a.Owner.ActiveHolder.NativeCertificate);
                    a.Owner.ActiveHolder.NativeCertificate.Generate(a.KeyAlgId, a.SigAlgId, a.GenerateFlags);
                    a.Owner.RaiseIntercept(0, "CertificateManager.AfterGenerate.Certificate", a.Owner.ActiveHolder.NativeCertificate);
                }
                finally
                {
                    object keyAlgId = a.KeyAlgId;
                    ValueUtilities.DisposeAndNull(ref keyAlgId);
                    a.KeyAlgId = (SBAlgorithmIdentifier.TElAlgorithmIdentifier)keyAlgId;
                }
            }
            finally
            {
                object sigAlgId = a.SigAlgId;
                ValueUtilities.DisposeAndNull(ref sigAlgId);
                a.SigAlgId = (SBAlgorithmIdentifier.TElAlgorithmIdentifier)sigAlgId;
            }
        }


        /// <summary>
        /// Generates a certificate signed by the active CA. The signature algorithm follows the CA
        /// certificate's public key algorithm, combined with HashAlgorithm when one is named; that
        /// hash also becomes the certificate's PreferredHashAlgorithm. The key algorithm comes from
        /// the entry's public key algorithm name, or is 0 when no name is set.
        /// </summary>
        internal static void GenerateCaSignedCertificate(ref GenerationState a)
        {
            a.HashAlgorithm = 28932;
            if (a.Owner.ActiveHolder.PublicKeyAlgorithmName != null && (a.Owner.ActiveHolder.PublicKeyAlgorithmName != null ? a.Owner.ActiveHolder.PublicKeyAlgorithmName.Length : 0) > 0)
            {
                a.KeyAlgorithm = CryptoHelpers.FindPublicKeyAlgorithmId(a.Owner.ActiveHolder.PublicKeyAlgorithmName);
            }
            else
            {
                a.KeyAlgorithm = 0;
            }
            if (a.Owner.ActiveHolder.HashAlgorithm != null && (a.Owner.ActiveHolder.HashAlgorithm != null ? a.Owner.ActiveHolder.HashAlgorithm.Length : 0) > 0)
            {
                a.HashAlgorithm = CryptoHelpers.GetHashAlgorithmId(a.Owner.ActiveHolder.HashAlgorithm);
                if (a.HashAlgorithm == 32767)
                    a.HashAlgorithm = 28932;
                // The signature algorithm here is based on the CA's key, and the key algorithm is
                // not re-derived from it as in the self-signed path.
                a.SigAlgorithm = SBConstants.__Global.GetSigAlgorithmByHashAlgorithm(a.Owner.ActiveCaHolder.NativeCertificate.PublicKeyAlgorithm,
                    a.HashAlgorithm);
                a.Owner.ActiveHolder.NativeCertificate.PreferredHashAlgorithm = a.HashAlgorithm;
            }
            else
            {
                a.SigAlgorithm = SBConstants.__Global.GetSigAlgorithmByKeyAlgorithm(a.Owner.ActiveCaHolder.NativeCertificate.PublicKeyAlgorithm);
            }
            a.SigAlgId = SBAlgorithmIdentifier.TElAlgorithmIdentifier.CreateByAlgorithm(a.SigAlgorithm);
            try
            {
                a.KeyAlgId = SBAlgorithmIdentifier.TElAlgorithmIdentifier.CreateByAlgorithm(a.KeyAlgorithm);
                try
                {
                    a.Owner.OptionallyTuneupECParams(a.KeyAlgId, a.SigAlgId, a.KeyAlgorithm);
                    a.Owner.OptionallyTuneupRSAParams(a.KeyAlgId, a.SigAlgId, a.HashAlgorithm);
                    // Remote-signing parameters are copied only when SigningOptions.Version is 2:
                    // index 0, and ExternalHashCalculation taken from Enabled.
                    if (a.Owner.SigningOptions.Version == 2)
                    {
                        a.Owner.ActiveHolder.NativeCertificate.RemoteSigningParams.CertificateIndex = 0;
                        a.Owner.ActiveHolder.NativeCertificate.RemoteSigningParams.ExternalHashCalculation = a.Owner.SigningOptions.Enabled;
                    }
                    // The CA certificate is offered to the intercept first, then the certificate
                    // being generated.
                    a.Owner.RaiseIntercept(0, "CertificateManager.BeforeGenerate.CACertificate", a.Owner.ActiveCaHolder.NativeCertificate);
                    a.Owner.RaiseIntercept(0, "CertificateManager.BeforeGenerate.Certificate", a.Owner.ActiveHolder.NativeCertificate);
                    a.Owner.ActiveHolder.NativeCertificate.Generate(a.Owner.ActiveCaHolder.NativeCertificate, a.KeyAlgId, a.SigAlgId, a.GenerateFlags);
                    a.Owner.RaiseIntercept(0, "CertificateManager.AfterGenerate.Certificate", a.Owner.ActiveHolder.NativeCertificate);
                }
                finally
                {
                    object keyAlgId = a.KeyAlgId;
                    ValueUtilities.DisposeAndNull(ref keyAlgId);
                    a.KeyAlgId = (SBAlgorithmIdentifier.TElAlgorithmIdentifier)keyAlgId;
                }
            }
            finally
            {
                object sigAlgId = a.SigAlgId;
                ValueUtilities.DisposeAndNull(ref sigAlgId);
                a.SigAlgId = (SBAlgorithmIdentifier.TElAlgorithmIdentifier)sigAlgId;
            }
        }


        /// <summary>
        /// Issues a certificate from the active request using the CA. A temporary certificate
        /// receives the entry's validity dates, serial number and the request's extensions. The CA
        /// certificate's Generate is then called with the request and the temporary certificate.
        /// The result is handed to ActiveHolder through AssignCert before the temporary object is
        /// disposed.
        /// </summary>
        internal static void GenerateFromRequest(ref GenerationState a)
        {
            // The remote-signing parameters go on the CA certificate here, because its Generate
            // call does the signing.
            if (a.Owner.SigningOptions.Version == 2)
            {
                a.Owner.ActiveCaHolder.NativeCertificate.RemoteSigningParams.CertificateIndex = 0;
                a.Owner.ActiveCaHolder.NativeCertificate.RemoteSigningParams.ExternalHashCalculation = a.Owner.SigningOptions.Enabled;
            }
            SBX509Ex.TElX509CertificateEx cert = new SBX509Ex.TElX509CertificateEx((SBBaseClasses.TSBComponentBase)null);
            try
            {
                cert.ValidFrom = ValueUtilities.ParseDateTime(a.Owner.ActiveHolder.ValidFrom);
                cert.ValidTo = ValueUtilities.ParseDateTime(a.Owner.ActiveHolder.ValidTo);
                cert.SerialNumber = a.Owner.ActiveHolder.SerialNumber;
                // Extensions are copied by saving the request's extension set to bytes and loading
                // those bytes into the new certificate.
                byte[] extData = a.Owner.ActiveHolder.NativeRequest.Extensions.Save();
                cert.Extensions.Load(extData, 0, (extData != null ? extData.Length : 0));
                // A named hash builds an explicit signature identifier from the CA's key
                // algorithm. Without one, the Generate overload that takes no identifier is used.
                if (a.Owner.ActiveHolder.HashAlgorithm != null && (a.Owner.ActiveHolder.HashAlgorithm != null ? a.Owner.ActiveHolder.HashAlgorithm.Length : 0) > 0)
                {
                    a.HashAlgorithm = CryptoHelpers.GetHashAlgorithmId(a.Owner.ActiveHolder.HashAlgorithm);
                    a.SigAlgorithm = SBConstants.__Global.GetSigAlgorithmByHashAlgorithm(CryptoHelpers.FindPublicKeyAlgorithmId(a.Owner.ActiveCaHolder.GetPublicKeyAlgorithmName()), a.HashAlgorithm);
                    a.SigAlgId = SBAlgorithmIdentifier.TElAlgorithmIdentifier.CreateByAlgorithm(a.SigAlgorithm);
                    try
                    {
                        a.Owner.RaiseIntercept(0, "CertificateManager.BeforeGenerate.CertificateRequest", a.Owner.ActiveHolder.NativeRequest);
                        a.Owner.RaiseIntercept(0, "CertificateManager.BeforeGenerate.Certificate", cert);
                        a.Owner.ActiveCaHolder.NativeCertificate.Generate(a.Owner.ActiveHolder.NativeRequest, cert, a.SigAlgId, true);
                        a.Owner.RaiseIntercept(0, "CertificateManager.AfterGenerate.Certificate", cert);
                    }
                    finally
                    {
                        object sigAlgId = a.SigAlgId;
                        ValueUtilities.DisposeAndNull(ref sigAlgId);
                        a.SigAlgId = (SBAlgorithmIdentifier.TElAlgorithmIdentifier)sigAlgId;
                    }
                }
                else
                {
                    a.Owner.RaiseIntercept(0, "CertificateManager.BeforeGenerate.CertificateRequest", a.Owner.ActiveHolder.NativeRequest);
                    a.Owner.RaiseIntercept(0, "CertificateManager.BeforeGenerate.CACertificate", a.Owner.ActiveCaHolder.NativeCertificate);
                    a.Owner.RaiseIntercept(0, "CertificateManager.BeforeGenerate.Certificate", cert);
                    a.Owner.ActiveCaHolder.NativeCertificate.Generate(a.Owner.ActiveHolder.NativeRequest, cert, true);
                    a.Owner.RaiseIntercept(0, "CertificateManager.AfterGenerate.Certificate", cert);
                }
                // Passes the generated certificate to the active entry before the temporary object
                // is disposed in finally.
                a.Owner.ActiveHolder.AssignCert(cert, false);
            }
            finally
            {
                object disposable = cert;
                ValueUtilities.DisposeAndNull(ref disposable);
            }
        }


        /// <summary>
        /// Generates a request. It mirrors the self-signed path, with three differences: the hash
        /// id is taken directly from RequestHashAlgorithm, an unknown key algorithm (negative or
        /// 32767) becomes 0, and the key algorithm is re-derived only when the signature algorithm
        /// is not 32767.
        /// </summary>
        internal static void GenerateCsr(ref GenerationState a)
        {
            a.HashAlgorithm = 28932;
            if (a.Owner.ActiveHolder.GetPublicKeyAlgorithmName() != null && (a.Owner.ActiveHolder.GetPublicKeyAlgorithmName() != null ? a.Owner.ActiveHolder.GetPublicKeyAlgorithmName().Length : 0) > 0)
            {
                a.KeyAlgorithm = CryptoHelpers.FindPublicKeyAlgorithmId(a.Owner.ActiveHolder.GetPublicKeyAlgorithmName());
                if (a.KeyAlgorithm < 0 || a.KeyAlgorithm == 32767)
                    a.KeyAlgorithm = 0;
                a.HashAlgorithm = a.Owner.ActiveHolder.RequestHashAlgorithm;
                if (a.HashAlgorithm == 32767)
                    a.HashAlgorithm = 28932;
                if (a.KeyAlgorithm == 102 || a.KeyAlgorithm == 103 || a.KeyAlgorithm == 104)
                    ValueUtilities.ThrowWithCode(0x100001, "The selected key algorithm does not support signing");
                a.SigAlgorithm = SBConstants.__Global.GetSigAlgorithmByHashAlgorithm(a.KeyAlgorithm, a.HashAlgorithm);
            }
            else
            {
                a.SigAlgorithm = 8;
            }
            // When the signature lookup gives 32767, the key algorithm taken from the name is
            // kept.
            if (a.SigAlgorithm != 32767)
                a.KeyAlgorithm = SBConstants.__Global.GetKeyAlgorithmBySigAlgorithm(a.SigAlgorithm);
            a.SigAlgId = SBAlgorithmIdentifier.TElAlgorithmIdentifier.CreateByAlgorithm(a.SigAlgorithm);
            try
            {
                a.KeyAlgId = SBAlgorithmIdentifier.TElAlgorithmIdentifier.CreateByAlgorithm(a.KeyAlgorithm);
                try
                {
                    a.Owner.OptionallyTuneupECParams(a.KeyAlgId, a.SigAlgId, a.KeyAlgorithm);
                    a.Owner.OptionallyTuneupRSAParams(a.KeyAlgId, a.SigAlgId, a.HashAlgorithm);
                    if (a.Owner.SigningOptions.Version == 2)
                    {
                        a.Owner.ActiveHolder.NativeRequest.RemoteSigningParams.CertificateIndex = 0;
                        a.Owner.ActiveHolder.NativeRequest.RemoteSigningParams.ExternalHashCalculation = a.Owner.SigningOptions.Enabled;
                    }
                    // The request intercepts use their own hook names, distinct from those used
                    // for certificates.
                    a.Owner.RaiseIntercept(0, "CertificateManager.BeforeGenerateCSR.CertificateRequest", a.Owner.ActiveHolder.NativeRequest);
                    a.Owner.ActiveHolder.NativeRequest.Generate(a.KeyAlgId, a.GenerateFlags, a.SigAlgId);
                    a.Owner.RaiseIntercept(0, "CertificateManager.AfterGenerateCSR.CertificateRequest", a.Owner.ActiveHolder.NativeRequest);
                }
                finally
                {
                    object keyAlgId = a.KeyAlgId;
                    ValueUtilities.DisposeAndNull(ref keyAlgId);
                    a.KeyAlgId = (SBAlgorithmIdentifier.TElAlgorithmIdentifier)keyAlgId;
                }
            }
            finally
            {
                object sigAlgId = a.SigAlgId;
                ValueUtilities.DisposeAndNull(ref sigAlgId);
                a.SigAlgId = (SBAlgorithmIdentifier.TElAlgorithmIdentifier)sigAlgId;
            }
        }


        /// <summary>
        /// Chooses a signature algorithm id from the type of imported key material, for use when no
        /// key algorithm name is set. RSA keys depend on their format, EC keys combine a normalized
        /// id with the hash, DSA and EdDSA use fixed ids, and ML-DSA uses its own OID. ML-KEM is
        /// rejected, and any other type gets 8.
        /// </summary>
        internal static int GetCertAlgorithm(int HA, SBPublicKeyCrypto.TElPublicKeyMaterial KeyMaterial)
        {
            // Every branch except ML-KEM overwrites this starting value.
            int RET = 65535;
            
            // A hash id of 32767 is replaced by 28932 before it feeds the RSA and EC lookups.
            if (HA == 32767)
                HA = 28932;

            if (KeyMaterial is SBPublicKeyCrypto.TElRSAKeyMaterial)
            {
                if ((KeyMaterial as SBPublicKeyCrypto.TElRSAKeyMaterial).KeyFormat == SBPublicKeyCrypto.TSBRSAKeyFormat.rsaPSS)
                {
                    RET = 11;
                }
                else if ((KeyMaterial as SBPublicKeyCrypto.TElRSAKeyMaterial).KeyFormat == SBPublicKeyCrypto.TSBRSAKeyFormat.rsaOAEP)
                {
                    RET = 12;
                }
                else
                {
                    RET = SBConstants.__Global.GetCertAlgorithmFromNormalizedAlgorithms(29697, HA);
                }
            }
            else if (KeyMaterial is SBPublicKeyCrypto.TElECKeyMaterial)
            {
                RET = SBConstants.__Global.GetCertAlgorithmFromNormalizedAlgorithms(29701, HA);
            }
            else if (KeyMaterial is SBPublicKeyCrypto.TElDSAKeyMaterial)
            {
                RET = 35;
            }
            else if (KeyMaterial is SBPublicKeyCrypto.TElEdDSAKeyMaterial)
            {
                RET = 93;
            }
            else if (KeyMaterial is SBPublicKeyCrypto.TElMLDSAKeyMaterial)
            {
                RET = SBConstants.__Global.GetAlgorithmByOID((KeyMaterial as SBPublicKeyCrypto.TElMLDSAKeyMaterial).AlgorithmOID, false);
            }
            else if (KeyMaterial is SBPublicKeyCrypto.TElMLKEMKeyMaterial)
            {
                ValueUtilities.ThrowWithCode(0x100001, "The selected key algorithm does not support signing");
            }
            else
            {
                RET = 8;
            }
            return RET;
        }


        /// <summary>
        /// Returns the active CA entry. That is either null or the owned CaHolder, never the object
        /// a caller assigned.
        /// </summary>
        public CertificateEntry GetCaHolder()
        {
            return ActiveCaHolder;
        }


        /// <summary>
        /// Copies a caller's entry into the owned CaHolder instead of keeping it. Passing the
        /// object returned by GetCaHolder does nothing, because of the identity check. A value that
        /// IsNotNull rejects disposes the owned entry, replaces it with a new one and clears the
        /// CA. Either way, the certificate handler is attached again afterwards.
        /// </summary>
        public void SetCaHolder(CertificateEntry value)
        {
            CertificateManager2 self = this;
            if ((object)value != (object)ActiveCaHolder)
            {
                if (StreamUtils.IsNotNull(value))
                {
                    CaHolder.CopyFrom((CloneableItem)value);
                    ActiveCaHolder = CaHolder;
                }
                else
                {
                    object holder = CaHolder;
                    ValueUtilities.DisposeAndNull(ref holder);
                    CaHolder = new CertificateEntry();
                    ActiveCaHolder = null;
                }
                // The handler is attached after the copy or the replacement, so the certificate
                // the entry now holds is the one subscribed.
                self.PrepareCert(CaHolder.NativeCertificate);
            }
        }


        public CertificateEntry GetPrimaryHolder()
        {
            return ActiveHolder;
        }


        /// <summary>
        /// Primary counterpart of SetCaHolder. It copies into PrimaryHolder, or disposes and
        /// recreates it for a null value, and then reattaches both the request handler and the
        /// certificate handler.
        /// </summary>
        public void SetPrimaryHolder(CertificateEntry value)
        {
            CertificateManager2 self = this;
            if ((object)value != (object)ActiveHolder)
            {
                if (StreamUtils.IsNotNull(value))
                {
                    PrimaryHolder.CopyFrom((CloneableItem)value);
                    ActiveHolder = PrimaryHolder;
                }
                else
                {
                    object holder = PrimaryHolder;
                    ValueUtilities.DisposeAndNull(ref holder);
                    PrimaryHolder = new CertificateEntry();
                    ActiveHolder = null;
                }
                self.PrepareRequest(PrimaryHolder.NativeRequest);
                self.PrepareCert(PrimaryHolder.NativeCertificate);
            }
        }


        /// <summary>
        /// Returns an empty string unless the active entry is a certificate with key material.
        /// </summary>
        public string GetKeyExchangePin()
        {
            if ((ActiveHolder == null) || (ActiveHolder.GetKind() != 1) || (ActiveHolder.NativeCertificate == null) || (ActiveHolder.NativeCertificate.KeyMaterial == null))
                return "";
            return ActiveHolder.NativeCertificate.KeyMaterial.KeyExchangePIN;
        }


        /// <summary>
        /// Ignored without an error when there is no active certificate with key material.
        /// </summary>
        public void SetKeyExchangePin(string value)
        {
            if ((ActiveHolder == null) || (ActiveHolder.GetKind() != 1) || (ActiveHolder.NativeCertificate == null) || (ActiveHolder.NativeCertificate.KeyMaterial == null))
            {
                return;
            }
            ActiveHolder.NativeCertificate.KeyMaterial.KeyExchangePIN = value;
        }


        /// <summary>
        /// The signature PIN goes to the provider's OperationPIN when the key lives in a PKCS#11
        /// provider, and to the key material's SignaturePIN otherwise. GetConfig reads it back from
        /// the same place.
        /// </summary>
        public void SetSignaturePin(string value)
        {
            if ((ActiveHolder == null) || (ActiveHolder.GetKind() != 1) || (ActiveHolder.NativeCertificate == null) || (ActiveHolder.NativeCertificate.KeyMaterial == null))
            {
                return;
            }
            if (ActiveHolder.NativeCertificate.KeyMaterial.CryptoKey != null && ActiveHolder.NativeCertificate.KeyMaterial.CryptoKey.CryptoProvider is SBCryptoProvPKCS11.TElPKCS11CryptoProvider)
            {
                ((ActiveHolder.NativeCertificate.KeyMaterial.CryptoKey.CryptoProvider as SBCryptoProvPKCS11.TElPKCS11CryptoProvider).Options as SBCryptoProvPKCS11.TElPKCS11CryptoProviderOptions).OperationPIN = value;
            }
            else
            {
                ActiveHolder.NativeCertificate.KeyMaterial.SignaturePIN = value;
            }
        }


        public ExternalCryptoSettings GetSigningOptions()
        {
            return SigningOptions;
        }


        /// <summary>
        /// Config getter. A few names are served directly. Any name starting with "Ext" has that
        /// prefix removed and is read as an extension property, so "ExtKeyUsage[State]" calls
        /// GetExtensionValue("KeyUsage[State]"). All other names go to the base class.
        /// </summary>
        protected internal override string GetConfig(string name)
        {
            CertificateManager2 self = this;
            string result;
            
            if (SBStrUtils.__Global.StringEquals(name, "TempPath", true))
            {
                // The stored path passes through FormatString on the way out and through FormatRaw
                // on the way in.
                result = GetConverter().FormatString(TempPath);
            }
            else if (SBStrUtils.__Global.StringEquals(name, "KeyExchangePIN", true))
            {
                result = self.GetKeyExchangePin();
            }
            else if (SBStrUtils.__Global.StringEquals(name, "SignaturePIN", true))
            {
                // Reads from the same place SetSignaturePin writes to.
                if (ActiveHolder == null || ActiveHolder.GetKind() != 1 || ActiveHolder.NativeCertificate == null || ActiveHolder.NativeCertificate.KeyMaterial == null)
                {
                    result = "";
                }
                else if (ActiveHolder.NativeCertificate.KeyMaterial.CryptoKey != null && ActiveHolder.NativeCertificate.KeyMaterial.CryptoKey.CryptoProvider is SBCryptoProvPKCS11.TElPKCS11CryptoProvider)
                {
                    result = ((ActiveHolder.NativeCertificate.KeyMaterial.CryptoKey.CryptoProvider as SBCryptoProvPKCS11.TElPKCS11CryptoProvider).Options as SBCryptoProvPKCS11.TElPKCS11CryptoProviderOptions).OperationPIN;
                }
                else
                {
                   result = ActiveHolder.NativeCertificate.KeyMaterial.SignaturePIN;
               }
            }
            else if (SBStrUtils.__Global.StringEquals(name, "EncAlgorithm", true))
            {
                // The unset marker maps to an empty string. Otherwise the id is turned back into
                // an algorithm name.
                if (EncAlgorithm == 32767)
                {
                    result = "";
                }
                else
                {
                    result = GetConverter().FormatString(CryptoHelpers.GetSymmetricAlgorithmName(EncAlgorithm));
                }
            }
            else if (SBStrUtils.__Global.StringEquals(name, "PfxAlgorithm", true))
            {
                result = GetConverter().FormatString(PfxAlgorithm);
            }
            else if (SBStrUtils.__Global.StringStartsWith(name, "Ext", true))
            {
               // Any name starting with "Ext" is routed to the extension reader and never reaches
               // the base class.
               result = self.GetExtensionValue(SBStrUtils.__Global.StringSubstring(name, 3));
            }
            else if (SBStrUtils.__Global.StringEquals(name, "PKCS11Label", true))
            {
                if (ActiveHolder == null || ActiveHolder.GetKind() != 1 || ActiveHolder.NativeCertificate == null)
                {
                    result = "";
                }
                else
                {
                    result = GetConverter().FormatString(ActiveHolder.NativeCertificate.PKCS11Label);
                }
            }
            else if (SBStrUtils.__Global.StringEquals(name, "PKCS11AlwaysAuthenticate", true))
            {
                // The literal "false" is returned when there is no active certificate with key
                // material. Otherwise the converter formats the flag.
                result = "false";
                if (ActiveHolder != null && ActiveHolder.GetKind() == 1 && ActiveHolder.NativeCertificate != null && ActiveHolder.NativeCertificate.KeyMaterial != null)
                {
                    result = GetConverter().FormatBool(ActiveHolder.NativeCertificate.KeyMaterial.AlwaysAuthenticate);									
                }
            }
            else if (SBStrUtils.__Global.StringEquals(name, "FriendlyName", true))
            {
                if (ActiveHolder == null || ActiveHolder.GetKind() != 1 || ActiveHolder.NativeCertificate == null)
                {
                    result = "";
                }
                else
                {
                    result = GetConverter().FormatString(ActiveHolder.NativeCertificate.GetFriendlyName());
                }
            }
            else
            {
                result = base.GetConfig(name);
            }
            return result;
        }


        /// <summary>
        /// Config setter matching GetConfig. String settings pass through FormatRaw, "EncAlgorithm"
        /// is stored as the id of the named algorithm, the PIN names use the PIN setters, and "Ext"
        /// names go to SetExtensionValue.
        /// </summary>
        protected internal override void SetConfig(string name, string value)
        {
            CertificateManager2 self = this;
            if (SBStrUtils.__Global.StringEquals(name, "TempPath", true))
            {
                TempPath = GetConverter().FormatRaw(value);
            }
            else if (SBStrUtils.__Global.StringEquals(name, "KeyExchangePIN", true))
            {
                self.SetKeyExchangePin(value);
            }
            else if (SBStrUtils.__Global.StringEquals(name, "SignaturePIN", true))
            {
                self.SetSignaturePin(value);
            }
            else if (SBStrUtils.__Global.StringEquals(name, "EncAlgorithm", true))
            {
                // An algorithm name that GetSymmetricAlgorithmId cannot resolve is stored as
                // whatever id it returns. GetConfig shows it as empty only when that id is 32767.
                EncAlgorithm = CryptoHelpers.GetSymmetricAlgorithmId(GetConverter().FormatRaw(value));
            }
            else if (SBStrUtils.__Global.StringEquals(name, "PfxAlgorithm", true))
            {
                PfxAlgorithm = GetConverter().FormatRaw(value);
            }
            else if (SBStrUtils.__Global.StringStartsWith(name, "Ext", true))
            {
                // The "Ext" prefix is stripped, so "ExtSubjAlternativeName" appends a name and
                // "ExtSubjAlternativeName[0]" overwrites the first one.
                self.SetExtensionValue(SBStrUtils.__Global.StringSubstring(name, 3), value);
            }
            else
            {
                base.SetConfig(name, value);
            }
        }


        /// <summary>
        /// The base state is cleared first, then this class's own state.
        /// </summary>
        protected internal override void ClearState()
        {
            CertificateManager2 self = this;
            base.ClearState();
            self.ResetState();
        }


        /// <summary>
        /// The holders and signing options are created before ResetState, which dereferences them.
        /// The list delimiter is set before it too, so ResetState can copy it to both holders.
        /// </summary>
        public CertificateManager2(object owner, object context)
            : base(owner, context)
        {
            // An owner that implements IPasswordEvents becomes both the external signer and the
            // password source.
            if (owner is IPasswordEvents)
            {
                ExternalSigner = (IPasswordEvents)owner;
            }
            CertificateManager2 self = this;
            
            PrimaryHolder = new CertificateEntry();
            CaHolder = new CertificateEntry();
            SigningOptions = new ExternalCryptoSettings();
            ListDelimiterValue = "\r\n";
            self.ResetState();
            // The shared registrar is initialised on every construction, after this instance's own
            // state is ready.
            RetrieverRegistrar.GetInstance().EnsureInitialized();
        }


        /// <summary>
        /// Disposes the three owned objects, storing each nulled reference back into its field, and
        /// then lets the base class dispose its own resources.
        /// </summary>
        public override void DisposeManaged()
        {
            object item = PrimaryHolder;
            ValueUtilities.DisposeAndNull(ref item);
            PrimaryHolder = (CertificateEntry)item;
            item = CaHolder;
            ValueUtilities.DisposeAndNull(ref item);
            CaHolder = (CertificateEntry)item;
            item = SigningOptions;
            ValueUtilities.DisposeAndNull(ref item);
            SigningOptions = (ExternalCryptoSettings)item;
            base.DisposeManaged();
        }


		
        /// <summary>
        /// Factory for this component. Its single instance, created in the static constructor, is
        /// also what GetConverter returns, so it also serves as the value converter used by the
        /// property code above.
        /// </summary>
        public class Descriptor2 : ProviderSettings.ProviderFactory
        {
            /// <summary>
            /// Created once by the static constructor and shared by registration, unregistration
            /// and GetConverter.
            /// </summary>
            public static readonly CertificateManager2.Descriptor2 Instance42;


            protected internal Descriptor2() : base()
            {}


            static Descriptor2()
            {
                Instance42 = new CertificateManager2.Descriptor2();
            }


            public override Type GetComponentType()
            {
                return typeof(CertificateManager2);
            }


            /// <summary>
            /// Each call builds a new component tied to the given owner and context.
            /// </summary>
            public override object CreateComponent(object owner, object context)
            {
                return new CertificateManager2(owner, context);
            }


            /// <summary>
            /// Open2 and Close2 go through the outer class's static register and unregister
            /// methods.
            /// </summary>
            public override void Open2()
            {
                CertificateManager2.RegisterDescriptor(this);
            }


            public override void Close2()
            {
                CertificateManager2.UnregisterDescriptor(this);
            }
        }
        

        /// <summary>
        /// Registers the shared descriptor instance. UnregisterFactory undoes this.
        /// </summary>
        public static void RegisterFactory()
        {
            RegisterDescriptor(CertificateManager2.Descriptor2.Instance42);
        }


        public static void UnregisterFactory()
        {
            UnregisterDescriptor(CertificateManager2.Descriptor2.Instance42);
        }


        /// <summary>
        /// Prepares the active entry from scratch. certType 1 resets it to a sample certificate
        /// chosen by purpose: "tls", "tls-client", "email", or a generic sample for anything else.
        /// certType 2 resets it to a request whose subject is built from name. Other types are
        /// rejected. With no active entry, the owned PrimaryHolder becomes active first.
        /// </summary>
        public void GenerateCertificate(int certType, string purpose, string name)
        {
            CertificateManager2 self = this;
            
            if (certType == 1)
            {
                if (ActiveHolder == null)
                    ActiveHolder = PrimaryHolder;
                ActiveHolder.Reset();
                ActiveHolder.SetKind(1);
                // The entry was just reset, so the handler is attached to its current certificate
                // before the sample is generated.
                self.PrepareCert(ActiveHolder.NativeCertificate);
                // Purposes are compared with ==, which is case-sensitive, so "TLS" falls through
                // to the generic sample.
                if (purpose == "tls")
                    ActiveHolder.NativeCertificate.GenerateSampleForTLSServer(name, true);
                else if (purpose == "tls-client")
                    ActiveHolder.NativeCertificate.GenerateSampleForTLSClient(name, true);
                else if (purpose == "email")
                    ActiveHolder.NativeCertificate.GenerateSampleForSMIME(name, true);
                else
                    ActiveHolder.NativeCertificate.GenerateSample(name, true);
            }
            else if (certType == 2)
            {
                // Requests take no purpose. Any non-empty value is rejected before anything is
                // reset.
                if (purpose != null && ((purpose != null ? purpose.Length : 0) > 0))
                {
                    ValueUtilities.ThrowWithCode(0x100001, "CSR purpose not supported: " + purpose);
                }
                if (ActiveHolder == null)
                    ActiveHolder = PrimaryHolder;
                ActiveHolder.Reset();
                ActiveHolder.SetKind(2);
                self.PrepareRequest(ActiveHolder.NativeRequest);
                ActiveHolder.NativeRequest.Subject.Clear();
                if (name != null && (name != null ? name.Length : 0) > 0)
                {
                    // The name is first parsed as a distinguished name. If parsing fails or leaves
                    // the subject empty, the whole string becomes a single common-name attribute,
                    // encoded as UTF-8.
                    if (!ActiveHolder.NativeRequest.Subject.LoadFromDNString(name, true) || ActiveHolder.NativeRequest.Subject.Count == 0)
                    {
                        ActiveHolder.NativeRequest.Subject.Add((byte[])SBConstants.__Global.SB_CERT_OID_COMMON_NAME, SBStrUtils.__Global.StrToUTF8(name), 12);
                    }
                }
            }
            else
            {
                ValueUtilities.ThrowWithCode(0x100001, "Unsupported certificate type");
            }
        }


        /// <summary>
        /// Writes the active certificate or request to a file. For a certificate, format 2 with
        /// exportKey writes the certificate bytes followed by the key saved with key format 2.
        /// Format 3 with PfxAlgorithm set writes PFX using the parsed parameters. Other cases use
        /// SaveToFile, and a -1 result is reported as an unsupported format. Requests support
        /// formats 1 and 2.
        /// </summary>
        public void ExportToFile(string fileName, int format, bool exportKey, string password)
        {
            CertificateManager2 self = this;
            int certFormat;

            if ((ActiveHolder != null) && (ActiveHolder.GetKind() == 1))
            {
                // MapCertificateFormat turns the public format number into the native certificate
                // format.
                certFormat = CryptoHelpers.MapCertificateFormat(format);
                // ExportKey is set before the intercept, so observers see the setting that will be
                // used for saving.
                ActiveHolder.NativeCertificate.ExportKey = exportKey;
                self.RaiseIntercept(0, "CertificateManager.BeforeSave.Certificate", ActiveHolder.NativeCertificate);
                if (format == 2)
                {
                    if (exportKey)
                    {
                        byte[] certBytes = ActiveHolder.NativeCertificate.SaveToBuffer("", certFormat);
                        byte[] keyBytes = ActiveHolder.NativeCertificate.SaveKeyToBuffer(password, 2);
                        // The certificate and key encodings are joined into one buffer and written
                        // with a single call.
                        byte[] RET = SBBufferUtils.__Global.SBConcatArrays(certBytes, keyBytes);
                        using (Stream stream = ValueUtilities.CreateFileWrite(fileName))
                        {
                            stream.Write(RET, 0, (RET != null ? RET.Length : 0));
                        }
                    }
                    else
                    {
                        ActiveHolder.NativeCertificate.SaveToFile(fileName, "", certFormat);
                    }
                }
                else if ((format == 3) && (PfxAlgorithm != null && (PfxAlgorithm != null ? PfxAlgorithm.Length : 0) > 0))
                {
                    using (PbeAlgorithmSelector pbe = new PbeAlgorithmSelector())
                    {
                        // An unparsable PfxAlgorithm is rejected before the file is created.
                        if (!pbe.Parse(PfxAlgorithm))
                        {
                            ValueUtilities.ThrowWithCode(0x1B00015, "Unsupported PFX parameters");
                        }
                        using (Stream stream = ValueUtilities.CreateFileWrite(fileName))
                        {
                            ActiveHolder.NativeCertificate.SaveToStreamPFX(stream, password, pbe.CipherAlgorithmId, pbe.MacAlgorithmId, pbe.KeyDerivationId, pbe.HashAlgorithmId);
                        }
                    }
                }
                else if (ActiveHolder.NativeCertificate.SaveToFile(fileName, password, certFormat) == -1)
                {
                    ValueUtilities.ThrowWithCode(0x1B00015, "Unsupported certificate or certificate request format");
                }
            }
            else if ((ActiveHolder != null) && (ActiveHolder.GetKind() == 2))
            {
                // Requests have no key-export option, so only the intercept runs before the format
                // choice.
                self.RaiseIntercept(0, "CertificateManager.BeforeSave.CertificateRequest", ActiveHolder.NativeRequest);
                using (Stream stream = ValueUtilities.CreateFileWrite(fileName))
                {
                    if (format == 1)
                    {
                        ActiveHolder.NativeRequest.SaveToStream(stream);
                    }
                    else if (format == 2)
                    {
                        ActiveHolder.NativeRequest.SaveToStreamPEM(stream);
                    }
                    else
                    {
                        ValueUtilities.ThrowWithCode(0x1B00015, "Unsupported certificate or certificate request format");
                    }
                }
            }
            else
            {
                ValueUtilities.ThrowWithCode(0x100002, "No certificate or certificate request object attached: nothing to export");
            }
        }


        /// <summary>
        /// Stream counterpart of ExportToFile, with its own certificate format numbering: 1 for the
        /// native stream save, 2 for PEM (optionally followed by the key), 3 for PFX with default
        /// or parsed parameters, and 4 for SPC. The kind is read from PrimaryHolder, which is the
        /// object ActiveHolder refers to whenever it is set.
        /// </summary>
        public void ExportToStream(Stream stream, int format, bool exportKey, string password)
        {
            CertificateManager2 self = this;
            if ((ActiveHolder != null) && (PrimaryHolder.GetKind() == 1))
            {
                ActiveHolder.NativeCertificate.ExportKey = exportKey;
                self.RaiseIntercept(0, "CertificateManager.BeforeSave.Certificate", ActiveHolder.NativeCertificate);
                if (format == 1)
                {
                    ActiveHolder.NativeCertificate.SaveToStream(stream);
                }
                else if (format == 2)
                {
                    if (exportKey)
                    {
                        // Passes the number 2 to SaveToBuffer directly, where ExportToFile passes
                        // the mapped format.
                        byte[] certBytes = ActiveHolder.NativeCertificate.SaveToBuffer("", 2);
                        byte[] keyBytes = ActiveHolder.NativeCertificate.SaveKeyToBuffer(password, 2);
                        byte[] RET = SBBufferUtils.__Global.SBConcatArrays(certBytes, keyBytes);
                        stream.Write(RET, 0, (RET != null ? RET.Length : 0));
                    }
                    else
                    {
                        ActiveHolder.NativeCertificate.SaveToStreamPEM(stream, "");
                    }
                }
                else if (format == 3)
                {
                    // Unlike the file and buffer versions, an empty PfxAlgorithm still writes PFX,
                    // using the default overload.
                    if ((PfxAlgorithm != null && (PfxAlgorithm != null ? PfxAlgorithm.Length : 0) > 0))
                    { 
                        using (PbeAlgorithmSelector pbe = new PbeAlgorithmSelector())
                        {
                            if (!pbe.Parse(PfxAlgorithm))
                            {
                                ValueUtilities.ThrowWithCode(0x1B00015, "Unsupported PFX parameters");
                            }
                            ActiveHolder.NativeCertificate.SaveToStreamPFX(stream, password, pbe.CipherAlgorithmId, pbe.MacAlgorithmId, pbe.KeyDerivationId, pbe.HashAlgorithmId);
                        }
                    }
                    else
                    {
                        ActiveHolder.NativeCertificate.SaveToStreamPFX(stream, password);
                    }
                }
                else if (format == 4)
                {
                    ActiveHolder.NativeCertificate.SaveToStreamSPC(stream);
                }
                else
                {
                    ValueUtilities.ThrowWithCode(0x1B0000A, "Unsupported certificate format");
                }
            }
            else if ((ActiveHolder != null) && (PrimaryHolder.GetKind() == 2))
            {
                self.RaiseIntercept(0, "CertificateManager.BeforeSave.CertificateRequest", ActiveHolder.NativeRequest);
                if (format == 1)
                {
                    ActiveHolder.NativeRequest.SaveToStream(stream);
                }
                else if (format == 2)
                {
                    ActiveHolder.NativeRequest.SaveToStreamPEM(stream);
                }
                else
                {
                    ValueUtilities.ThrowWithCode(0x1B00015, "Unsupported certificate or certificate request format");
                }
            }
            else
            {
                ValueUtilities.ThrowWithCode(0x100002, "No certificate or certificate request object attached: nothing to export");
            }
        }


        /// <summary>
        /// Buffer counterpart of ExportToFile, with the same format choices. For PFX with parsed
        /// parameters, the native call writes into a memory stream whose content is returned.
        /// </summary>
        public byte[] ExportToBuffer(int format, bool exportKey, string password)
        {
            CertificateManager2 self = this;
            int certFormat;
            byte[] result = null;
            
            if ((ActiveHolder != null) && (ActiveHolder.GetKind() == 1))
            {
                certFormat = CryptoHelpers.MapCertificateFormat(format);
                ActiveHolder.NativeCertificate.ExportKey = exportKey;
                self.RaiseIntercept(0, "CertificateManager.BeforeSave.Certificate", ActiveHolder.NativeCertificate);
                if (format == 2)
                {
                    if (exportKey)
                    {
                        byte[] certBytes = ActiveHolder.NativeCertificate.SaveToBuffer("", certFormat);
                        byte[] keyBytes = ActiveHolder.NativeCertificate.SaveKeyToBuffer(password, 2);
                        result = SBBufferUtils.__Global.SBConcatArrays(certBytes, keyBytes);
                    }
                    else
                    {
                        result = ActiveHolder.NativeCertificate.SaveToBuffer("", certFormat);
                    }
                }
                else if ((format == 3) && (PfxAlgorithm != null && (PfxAlgorithm != null ? PfxAlgorithm.Length : 0) > 0))
                {
                    using (PbeAlgorithmSelector pbe = new PbeAlgorithmSelector())
                    {
                        if (!pbe.Parse(PfxAlgorithm))
                        {
                            ValueUtilities.ThrowWithCode(0x1B00015, "Unsupported PFX parameters");
                        }
                        using (MemoryStream stream = new MemoryStream())
                        {
                            int rc = ActiveHolder.NativeCertificate.SaveToStreamPFX(stream, password, pbe.CipherAlgorithmId, pbe.MacAlgorithmId, pbe.KeyDerivationId, pbe.HashAlgorithmId);
                            // A non-zero return code from the PFX save becomes the code of the
                            // raised error.
                            if (rc == 0)
                            {
                                result = SBStreams.__Global.StreamReadAll(stream);
                            }
                            else
                            {
                                ValueUtilities.ThrowWithCode(rc, "Operation failed");
                            }
                        }
                    }
                }
                else
                {
                    // Other formats, including PFX without parsed parameters, go through
                    // SaveToBuffer with the password.
                    result = ActiveHolder.NativeCertificate.SaveToBuffer(password, certFormat);
                }
            }
            else if ((ActiveHolder != null) && (ActiveHolder.GetKind() == 2))
            {
                self.RaiseIntercept(0, "CertificateManager.BeforeSave.CertificateRequest", ActiveHolder.NativeRequest);
                if (format == 1)
                {
                    result = ActiveHolder.NativeRequest.SaveToBuffer();
                }
                else if (format == 2)
                {
                    result = ActiveHolder.NativeRequest.SaveToBufferPEM();
                }
                else
                {
                    ValueUtilities.ThrowWithCode(0x1B00015, "Unsupported certificate or certificate request format");
                }
            }
            else
            {
                result = null;
                ValueUtilities.ThrowWithCode(0x100002, "No certificate or certificate request object attached: nothing to export");
            }
            return result;
        }


        /// <summary>
        /// Returns the private key bytes of the active entry. Certificates accept any format that
        /// MapPrivateKeyFormat maps. Requests accept 1 (the password is not used), 2 (PEM with the
        /// password) and 5 (PVK with the password).
        /// </summary>
        public byte[] GetKeyBuffer(int format, string password)
        {
            int KeyFormat;
            byte[] result = null;
            if ((ActiveHolder != null) && (ActiveHolder.GetKind() == 1))
            {
                // The public format number is mapped to the native key format before saving.
                KeyFormat = CryptoHelpers.MapPrivateKeyFormat(format);
                result = ActiveHolder.NativeCertificate.SaveKeyToBuffer(password, KeyFormat);
            }
            else if ((ActiveHolder != null) && (ActiveHolder.GetKind() == 2))
            {
                if (format == 1)
                { 
                    result = ActiveHolder.NativeRequest.SaveKeyToBuffer();
                }
                else if (format == 2)
                { 
                    result = ActiveHolder.NativeRequest.SaveKeyToBufferPEM(password);
                }
                else if (format == 5)
                { 
                    result = ActiveHolder.NativeRequest.SaveKeyToBufferPVK(password);
                }
                else
                {
                    ValueUtilities.ThrowWithCode(0x1B00015, "Unsupported certificate or certificate request format");
                }
            }
            else
            {
                ValueUtilities.ThrowWithCode(0x100002, "No certificate or certificate request object attached: nothing to export");
            }
            return result;
        }


        /// <summary>
        /// Writes the result of GetKeyBuffer to a new file. A null buffer writes zero bytes.
        /// </summary>
        public void SaveKeyToFile(string fileName, int format, string password)
        {
            byte[] keyData = GetKeyBuffer(format, password);
            try
            {
                using (Stream stream = ValueUtilities.CreateFileWrite(fileName))
                {
                    stream.Write(keyData, 0, (keyData != null ? keyData.Length : 0));
                }
            }
            finally
            {
                // This only drops the local reference; the byte contents are not cleared.
                keyData = null;
            }
        }


        /// <summary>
        /// Stream counterpart of SaveKeyToFile. The caller keeps ownership of the stream, which is
        /// not closed here.
        /// </summary>
        public void SaveKeyToStream(Stream stream, int format, string password)
        {
            byte[] keyData = GetKeyBuffer(format, password);
            try
            {
                stream.Write(keyData, 0, (keyData != null ? keyData.Length : 0));
            }
            finally
            {
                keyData = null;
            }
        }


        /// <summary>
        /// Checks the active entry's signature. It returns 0 when the signature verifies and 2 when
        /// it does not. It returns 3 for a certificate that is not self-signed and has no active CA
        /// to check against. Self-signed certificates use Validate, others ValidateWithCA against
        /// the CA certificate, and requests use ValidateSignature.
        /// </summary>
        public int Validate()
        {
            CertificateManager2 self = this;
            int RET = 1;
            if ((ActiveHolder != null) && (ActiveHolder.GetKind() == 1))
            {
                self.RaiseIntercept(0, "CertificateManager.BeforeValidate.Certificate", ActiveHolder.NativeCertificate);
                if (ActiveHolder.NativeCertificate.SelfSigned)
                {
                    if (ActiveHolder.NativeCertificate.Validate() == true)
                    {
                        RET = 0;
                    }
                    else
                    {
                        RET = 2;
                    }
                }
                else if (ActiveCaHolder == null)
                {
                    RET = 3;
                }
                else
                {
                    // The CA certificate gets its own intercept before the chained check.
                    self.RaiseIntercept(0, "CertificateManager.BeforeValidate.CACertificate", ActiveCaHolder.NativeCertificate);
                    if (ActiveHolder.NativeCertificate.ValidateWithCA(ActiveCaHolder.NativeCertificate) == true)
                    {
                        RET = 0;
                    }
                    else
                    {
                        RET = 2;
                    }
                }
            }
            else if ((ActiveHolder != null) && (ActiveHolder.GetKind() == 2))
            {
                self.RaiseIntercept(0, "CertificateManager.BeforeValidate.CertificateRequest", ActiveHolder.NativeRequest);
                if (ActiveHolder.NativeRequest.ValidateSignature() == true)
                {
                    RET = 0;
                }
                else
                {
                    RET = 2;
                }
            }
            else
            {
               ValueUtilities.ThrowWithCode(0x100002, "No certificate or certificate request object attached: nothing to export");
            }
            return RET;
        }


        /// <summary>
        /// Main generation entry point. It builds a GenerationState and picks a generator from the
        /// entry kind and whether a CA is active. A certificate without a CA is self-signed, and a
        /// certificate with a CA is signed by it. A request without a CA becomes a new request, and
        /// a request with a CA becomes a certificate issued from it and handed to the entry. Other
        /// kinds do nothing.
        /// </summary>
        public void GenerateAndSign(int flags)
        {
            CertificateManager2 self = this;
            GenerationState state = new GenerationState();
            state.Owner = self;
            state.GenerateFlags = flags;
            if (ActiveHolder == null)
            {
                ValueUtilities.ThrowWithCode(0x100002, "No certificate provided");
            }
            if (ActiveHolder.GetKind() == 1)
            {
                if (ActiveCaHolder == null)
                {
                    GenerateSelfSignedCertificate(ref state);
                }
                else
                {
                    GenerateCaSignedCertificate(ref state);
                }
            }
            else if (ActiveHolder.GetKind() == 2)
            {
                if (ActiveCaHolder == null)
                {
                    GenerateCsr(ref state);
                }
                else
                {
                    GenerateFromRequest(ref state);
                }
            }
        }


        /// <summary>
        /// Generates the active certificate or request around externally supplied key material
        /// instead of a new key. The key is parsed from keyData and password, with algorithm and
        /// curve hints from the entry when they are known. The three cases follow GenerateCsr,
        /// GenerateSelfSignedCertificate and GenerateCaSignedCertificate, with the key attached
        /// through SetKeyMaterial. The key material and the factory are disposed in finally blocks.
        /// </summary>
        public void GenerateKey(byte[] keyData, string password)
        {
            CertificateManager2 self = this;
            if (ActiveHolder == null)
            {
                ValueUtilities.ThrowWithCode(0x100002, "No certificate provided");
            }
            int sigAlg;
            int keyAlg = -1;
            int hashAlg;
            
            int curve;
            int normAlg;
            
            int curveFallback = -1;
            hashAlg = 28932;
            // Request entries take the name from GetPublicKeyAlgorithmName and certificate entries
            // from PublicKeyAlgorithmName. In both cases the entry's curve name is kept as a
            // fallback for EC keys.
            if ((ActiveHolder.GetKind() == 2)
                && ActiveHolder.GetPublicKeyAlgorithmName() != null && (ActiveHolder.GetPublicKeyAlgorithmName() != null ? ActiveHolder.GetPublicKeyAlgorithmName().Length : 0) > 0)
            {
                keyAlg = CryptoHelpers.FindPublicKeyAlgorithmId(ActiveHolder.GetPublicKeyAlgorithmName());
                curveFallback = CryptoHelpers.FindEcCurveId(ActiveHolder.CurveNameProperty);
            }
            else if ((ActiveHolder.GetKind() == 1)
                 && (ActiveHolder.PublicKeyAlgorithmName != null && (ActiveHolder.PublicKeyAlgorithmName != null ? ActiveHolder.PublicKeyAlgorithmName.Length : 0) > 0))
            {
                keyAlg = CryptoHelpers.FindPublicKeyAlgorithmId(ActiveHolder.PublicKeyAlgorithmName);
                curveFallback = CryptoHelpers.FindEcCurveId(ActiveHolder.CurveNameProperty);
            }
            curve = -1;
            normAlg = -1;
            // Only a known algorithm id (non-negative and not 32767) yields a normalized id.
            // Otherwise normAlg stays -1, which selects the factory overload that takes no
            // algorithm or curve.
            if (keyAlg >= 0 && keyAlg != 32767)
            {
                normAlg = SBConstants.__Global.NormalizeAlgorithmConstant(keyAlg);
                // For the two EC-family normalized ids, the curve implied by the algorithm is
                // looked up through a temporary EC identifier. A result of 25088 is replaced with
                // the curve named on the entry.
                if (normAlg == 29701 || normAlg == 29702)
                {
                    using (SBAlgorithmIdentifier.TElAlgorithmIdentifier ecAlgId = new SBAlgorithmIdentifier.TElECAlgorithmIdentifier())
                    {
                        ecAlgId.Algorithm = keyAlg;
                        curve = SBECCommon.__Global.GetCurveByOID((ecAlgId as SBAlgorithmIdentifier.TElECAlgorithmIdentifier).Curve);
                        if (curve == 25088)
                            curve = curveFallback;
                    }
                }
            }
            SBPublicKeyCrypto.TElPublicKeyCryptoFactory factory = new SBPublicKeyCrypto.TElPublicKeyCryptoFactory((SBCryptoProv.TElCustomCryptoProvider)null);
            try
            {
                SBPublicKeyCrypto.TElPublicKeyMaterial keyMaterial;
                if (normAlg == -1)
                {
                    keyMaterial = factory.CreateKeyInstance(keyData, 0, (keyData != null ? keyData.Length : 0), password);
                }
                else
                {
                    keyMaterial = factory.CreateKeyInstance(normAlg, curve, keyData, 0, (keyData != null ? keyData.Length : 0), password);
                }
                // A null key instance is reported as an unsupported key type.
                if (keyMaterial == null)
                {
                    ValueUtilities.ThrowWithCode(0x100001, "Unsupported key type");
                }
                try
                {
                    if (ActiveHolder.GetKind() == 2)
                    {
                        if (ActiveCaHolder != null)
                        {
                            // Requests cannot be issued by a CA through this path. This check runs
                            // only after the key has been parsed.
                            ValueUtilities.ThrowWithCode(0x100002, "External generation of certificates from CSRs is not currently supported");
                        }
                        // SigningOptions.Version must be 0 or 2 here, and any other value is
                        // rejected. The self-signed case applies the same rule.
                        if (SigningOptions.Version != 0 && SigningOptions.Version != 2)
                        {
                            ValueUtilities.ThrowWithCode(0x100002, "External generation requires external signing to be enabled too");
                        }
                        if (ActiveHolder.GetPublicKeyAlgorithmName() != null && (ActiveHolder.GetPublicKeyAlgorithmName() != null ? ActiveHolder.GetPublicKeyAlgorithmName().Length : 0) > 0)
                        {
                            keyAlg = CryptoHelpers.FindPublicKeyAlgorithmId(ActiveHolder.GetPublicKeyAlgorithmName());
                            if (keyAlg == 32767)
                                keyAlg = 0;
                            hashAlg = ActiveHolder.RequestHashAlgorithm;
                            if (hashAlg == 32767)
                                hashAlg = 28932;
                            if (keyAlg == 102 || keyAlg == 103 || keyAlg == 104)
                            {
                                ValueUtilities.ThrowWithCode(0x100001, "The selected key algorithm does not support signing");
                            }
                            sigAlg = SBConstants.__Global.GetSigAlgorithmByHashAlgorithm(keyAlg, hashAlg);
                        }
                        else
                        {
                            // Without an algorithm name, the signature algorithm comes from the
                            // key material's type through GetCertAlgorithm.
                            sigAlg = GetCertAlgorithm(ActiveHolder.RequestHashAlgorithm, keyMaterial);
                        }
                        if (sigAlg != 32767)
                        {
                            keyAlg = SBConstants.__Global.GetKeyAlgorithmBySigAlgorithm(sigAlg);
                        }
                        using (SBAlgorithmIdentifier.TElAlgorithmIdentifier sigAlgId = SBAlgorithmIdentifier.TElAlgorithmIdentifier.CreateByAlgorithm(sigAlg))
                        {
                            using (SBAlgorithmIdentifier.TElAlgorithmIdentifier keyAlgId = SBAlgorithmIdentifier.TElAlgorithmIdentifier.CreateByAlgorithm(keyAlg))
                            {
                                self.OptionallyTuneupECParams(keyAlgId, sigAlgId, keyAlg);
                                self.OptionallyTuneupRSAParams(keyAlgId, sigAlgId, hashAlg);
                                // PreserveKeyMaterial is set before SetKeyMaterial and Generate,
                                // on the same native object that is then generated.
                                ActiveHolder.NativeRequest.PreserveKeyMaterial = true;
                                ActiveHolder.NativeRequest.SetKeyMaterial(keyMaterial);
                                // In the request and self-signed cases the remote-signing
                                // parameters are always copied. The CA case copies them only when
                                // Version is 2.
                                ActiveHolder.NativeRequest.RemoteSigningParams.CertificateIndex = 0;
                                ActiveHolder.NativeRequest.RemoteSigningParams.ExternalHashCalculation = SigningOptions.Enabled;
                                self.RaiseIntercept(0, "CertificateManager.BeforeGenerateCSR.CertificateRequest", ActiveHolder.NativeRequest);
                                // The flags here are 0, not a value supplied by the caller.
                                ActiveHolder.NativeRequest.Generate(keyAlgId, 0, sigAlgId);
                                self.RaiseIntercept(0, "CertificateManager.AfterGenerateCSR.CertificateRequest", ActiveHolder.NativeRequest);
                            }
                        }
                    }
                    else if (ActiveCaHolder == null)
                    {
                        if (SigningOptions.Version != 0 && SigningOptions.Version != 2)
                        {
                            ValueUtilities.ThrowWithCode(0x100002, "External generation requires external signing to be enabled too");
                        }
                        if (ActiveHolder.PublicKeyAlgorithmName != null && (ActiveHolder.PublicKeyAlgorithmName != null ? ActiveHolder.PublicKeyAlgorithmName.Length : 0) > 0)
                        {
                            keyAlg = CryptoHelpers.FindPublicKeyAlgorithmId(ActiveHolder.PublicKeyAlgorithmName);
                            hashAlg = CryptoHelpers.GetHashAlgorithmId(ActiveHolder.HashAlgorithm);
                            if (hashAlg == 32767)
                                hashAlg = 28932;
                            if (keyAlg == 102 || keyAlg == 103 || keyAlg == 104)
                            {
                                ValueUtilities.ThrowWithCode(0x100001, "The selected key algorithm does not support signing");
                            }
                            sigAlg = SBConstants.__Global.GetSigAlgorithmByHashAlgorithm(keyAlg, hashAlg);
                        }
                        else
                        {
                            sigAlg = GetCertAlgorithm(CryptoHelpers.GetHashAlgorithmId(ActiveHolder.HashAlgorithm), keyMaterial);
                        }
                        if (sigAlg != 32767)
                        {
                            keyAlg = SBConstants.__Global.GetKeyAlgorithmBySigAlgorithm(sigAlg);
                        }
                        using (SBAlgorithmIdentifier.TElAlgorithmIdentifier sigAlgId = SBAlgorithmIdentifier.TElAlgorithmIdentifier.CreateByAlgorithm(sigAlg))
                        {
                            using (SBAlgorithmIdentifier.TElAlgorithmIdentifier keyAlgId = SBAlgorithmIdentifier.TElAlgorithmIdentifier.CreateByAlgorithm(keyAlg))
                            {
                                self.OptionallyTuneupECParams(keyAlgId, sigAlgId, keyAlg);
                                self.OptionallyTuneupRSAParams(keyAlgId, sigAlgId, hashAlg);
                                ActiveHolder.NativeCertificate.PreserveKeyMaterial = true;
                                ActiveHolder.NativeCertificate.SetKeyMaterial(keyMaterial);
                                ActiveHolder.NativeCertificate.RemoteSigningParams.CertificateIndex = 0;
                                ActiveHolder.NativeCertificate.RemoteSigningParams.ExternalHashCalculation = SigningOptions.Enabled;
                                self.RaiseIntercept(0, "CertificateManager.BeforeGenerate.Certificate", ActiveHolder.NativeCertificate);
                                ActiveHolder.NativeCertificate.Generate(keyAlgId, sigAlgId, 0);
                                self.RaiseIntercept(0, "CertificateManager.AfterGenerate.Certificate", ActiveHolder.NativeCertificate);
                            }
                        }
                    }
                    else
                    {
                        // CA case: the signature algorithm follows the CA's key, as in
                        // GenerateCaSignedCertificate.
                        keyAlg = 0;
                        if (ActiveHolder.PublicKeyAlgorithmName != null && (ActiveHolder.PublicKeyAlgorithmName != null ? ActiveHolder.PublicKeyAlgorithmName.Length : 0) > 0)
                            keyAlg = CryptoHelpers.FindPublicKeyAlgorithmId(ActiveHolder.PublicKeyAlgorithmName);
                        if (ActiveHolder.HashAlgorithm != null && (ActiveHolder.HashAlgorithm != null ? ActiveHolder.HashAlgorithm.Length : 0) > 0)
                        {
                            hashAlg = CryptoHelpers.GetHashAlgorithmId(ActiveHolder.HashAlgorithm);
                            if (hashAlg == 32767)
                                hashAlg = 28932;
                            sigAlg = SBConstants.__Global.GetSigAlgorithmByHashAlgorithm(ActiveCaHolder.NativeCertificate.PublicKeyAlgorithm,
                                hashAlg);
                            ActiveHolder.NativeCertificate.PreferredHashAlgorithm = hashAlg;
                        }
                        else
                        {
                            sigAlg = SBConstants.__Global.GetSigAlgorithmByKeyAlgorithm(ActiveCaHolder.NativeCertificate.PublicKeyAlgorithm);
                        }
                        keyAlg = SBConstants.__Global.GetKeyAlgorithmBySigAlgorithm(keyAlg);
                        using (SBAlgorithmIdentifier.TElAlgorithmIdentifier sigAlgId = SBAlgorithmIdentifier.TElAlgorithmIdentifier.CreateByAlgorithm(sigAlg))
                        {
                            using (SBAlgorithmIdentifier.TElAlgorithmIdentifier keyAlgId = SBAlgorithmIdentifier.TElAlgorithmIdentifier.CreateByAlgorithm(keyAlg))
                            {
                                self.OptionallyTuneupECParams(keyAlgId, sigAlgId, keyAlg);
                                self.OptionallyTuneupRSAParams(keyAlgId, sigAlgId, hashAlg);
                                ActiveHolder.NativeCertificate.PreserveKeyMaterial = true;
                                ActiveHolder.NativeCertificate.SetKeyMaterial(keyMaterial);
                                if (SigningOptions.Version == 2)
                                {
                                    ActiveHolder.NativeCertificate.RemoteSigningParams.CertificateIndex = 0;
                                    ActiveHolder.NativeCertificate.RemoteSigningParams.ExternalHashCalculation = SigningOptions.Enabled;
                                }
                                self.RaiseIntercept(0, "CertificateManager.BeforeGenerate.CACertificate", ActiveCaHolder.NativeCertificate);
                                self.RaiseIntercept(0, "CertificateManager.BeforeGenerate.Certificate", ActiveHolder.NativeCertificate);
                                ActiveHolder.NativeCertificate.Generate((SBX509.TElX509Certificate)ActiveCaHolder.NativeCertificate, keyAlgId, sigAlgId, 0);
                                self.RaiseIntercept(0, "CertificateManager.AfterGenerate.Certificate", ActiveHolder.NativeCertificate);
                            }
                        }
                    }
                }
                finally
                {
                    // The key material is disposed after generation, including when generation
                    // fails.
                    object disposable = keyMaterial;
                    ValueUtilities.DisposeAndNull(ref disposable);
                }
            }
            finally
            {
                object disposable = factory;
                ValueUtilities.DisposeAndNull(ref disposable);
            }
        }


        /// <summary>
        /// Both of these members hand off to ThrowNotImplemented, whatever argument they receive.
        /// </summary>
        public string GetUnsupportedString(int code)
        {
            ValueUtilities.ThrowNotImplemented();
            string RET = default(string);
            return RET;
        }


        public void ThrowUnsupported(string message)
        {
            ValueUtilities.ThrowNotImplemented();
        }


        /// <summary>
        /// Copies the buffer into a memory stream, rewinds it and loads it through LoadFromStream3,
        /// which needs a seekable stream for its retries.
        /// </summary>
        public void ImportFromBuffer(byte[] data, string password)
        {
            CertificateManager2 self = this;
            using (MemoryStream ms = new MemoryStream())
            {
                ms.Write(data, 0, (data != null ? data.Length : 0));
                ms.Position = 0L;
                self.LoadFromStream3(ms, password);
            }
        }


        /// <summary>
        /// Loads a certificate or request from a file. The certificate loader runs first with the
        /// given password. On errors 7426 or 7955 a password is requested through ExternalSigner
        /// and the load is retried once. If no certificate was loaded, the file is tried as a
        /// request, and if that fails too the format is reported as unrecognised.
        /// </summary>
        public void LoadFromFile(string fileName, string password)
        {
            CertificateManager2 self = this;
            // Cleared first, so a failed load leaves no entry attached.
            ActiveHolder = null;
            string pass;
            
            string[] passBox;
            bool[] cancelBox;
            bool loaded = false;
            if (!ValueUtilities.FileExists(fileName))
            {
                ValueUtilities.ThrowWithCode(0x100007, "The input file does not exist: " + fileName);
            }
            // Algorithm and curve hints left from earlier generation are cleared, so they do not
            // carry over to the loaded object.
            PrimaryHolder.CurveNameProperty = "";
            PrimaryHolder.PublicKeyAlgorithm = "";
            try
            {
                CertificateLoader.LoadCertificate(PrimaryHolder.NativeCertificate, fileName, password);
                PrimaryHolder.SetKind(1);
                self.RaiseIntercept(0, "CertificateManager.AfterLoad.Certificate", PrimaryHolder.NativeCertificate);
                loaded = true;
            }
            catch (SecureBlackboxErrorBase error)
            {
                // These two loader error codes trigger the password prompt. Any other loader error
                // leaves loaded false, so the request attempt below runs.
                if (error.GetErrorCode() == 7426 || error.GetErrorCode() == 7955)
                {
                    bool cancel = false;
                    pass = "";
                    passBox = ValueUtilities.PackString(pass);
                    cancelBox = ValueUtilities.PackBool(cancel);
                    // Without a signer the prompt is skipped, and the retry uses an empty
                    // password.
                    if (ExternalSigner != null)
                    {
                        ExternalSigner.FirePasswordNeeded(passBox, cancelBox);
                    }
                    pass = ValueUtilities.UnpackString(passBox);
                    cancel = ValueUtilities.UnpackBool(cancelBox);
                    // An exception thrown inside this catch block, from the retry or from the
                    // cancel error, is not handled by the catch clause below and leaves the
                    // method.
                    if (cancel == false)
                    {
                        CertificateLoader.LoadCertificate(PrimaryHolder.NativeCertificate, fileName, pass);
                        PrimaryHolder.SetKind(1);
                        self.RaiseIntercept(0, "CertificateManager.AfterLoad.Certificate", PrimaryHolder.NativeCertificate);
                        ActiveHolder = PrimaryHolder;
                        loaded = true;
                    }
                    else
                    {
                        ValueUtilities.ThrowWithCode(0x100006, "Cancelled by the user");
                    }
                }
            }
            catch (Exception)
            {
            }
            if (loaded)
            {
                ActiveHolder = PrimaryHolder;
            }
            else
            {
                try
                {
                    // Second attempt: the same file read as a request.
                    CertificateLoader.LoadCSR(PrimaryHolder.NativeRequest, fileName);
                    ActiveHolder = PrimaryHolder;
                    PrimaryHolder.SetKind(2);
                    self.RaiseIntercept(0, "CertificateManager.AfterLoad.CertificateRequest", ActiveHolder.NativeRequest);
                }
                catch (Exception)
                {
                    ValueUtilities.ThrowWithCode(0x1B00016, "Unrecognized object format");
                }
            }
        }


        /// <summary>
        /// Stream version of LoadFromFile. It rewinds the stream to position 0 before the password
        /// retry and before the request attempt, so the stream must support seeking. The password
        /// prompt happens only when ExternalSigner is set.
        /// </summary>
        public void LoadFromStream3(Stream stream, string password)
        {
            CertificateManager2 self = this;
            ActiveHolder = null;
            string pass;
            
            string[] passBox;
            bool[] cancelBox;
            bool loaded = false;
            Stream source = stream;
            PrimaryHolder.CurveNameProperty = "";
            PrimaryHolder.PublicKeyAlgorithm = "";
            try
            {
                CertificateLoader.LoadCertificate(PrimaryHolder.NativeCertificate, source, password);
                PrimaryHolder.SetKind(1);
                self.RaiseIntercept(0, "CertificateManager.AfterLoad.Certificate", PrimaryHolder.NativeCertificate);
                loaded = true;
            }
            catch (SecureBlackboxErrorBase error)
            {
                if ((error.GetErrorCode() == 7426 || error.GetErrorCode() == 7955) && ExternalSigner != null)
                {
                    bool cancel = false;
                    pass = "";
                    passBox = ValueUtilities.PackString(pass);
                    cancelBox = ValueUtilities.PackBool(cancel);
                    ExternalSigner.FirePasswordNeeded(passBox, cancelBox);
                    pass = ValueUtilities.UnpackString(passBox);
                    cancel = ValueUtilities.UnpackBool(cancelBox);
                    if (cancel == false)
                    {
                        // The first attempt consumed the stream, so it is rewound before the retry
                        // with the new password.
                        SBStreams.__Global.SetStreamPosition(source, 0L);
                        CertificateLoader.LoadCertificate(PrimaryHolder.NativeCertificate, source, pass);
                        PrimaryHolder.SetKind(1);
                        self.RaiseIntercept(0, "CertificateManager.AfterLoad.Certificate", PrimaryHolder.NativeCertificate);
                        loaded = true;
                    }
                    else
                    {
                        ValueUtilities.ThrowWithCode(0x100006, "Cancelled by the user");
                    }
                }
            }
            catch (Exception)
            {
            }
            if (loaded)
            {
                ActiveHolder = PrimaryHolder;
            }
            else
            {
                try
                {
                    // Rewound again so the request parser starts from the beginning, whatever the
                    // certificate attempt read.
                    SBStreams.__Global.SetStreamPosition(source, 0L);
                    CertificateLoader.LoadCSR(PrimaryHolder.NativeRequest, source);
                    PrimaryHolder.SetKind(2);
                    ActiveHolder = PrimaryHolder;
                    self.RaiseIntercept(0, "CertificateManager.AfterLoad.CertificateRequest", ActiveHolder.NativeRequest);
                }
                catch (SecureBlackboxErrorBase)
                {
                    // Library errors from the request attempt are passed on unchanged. Other
                    // exceptions are wrapped with code 0x1B00016.
                    throw;
                }
                catch (Exception ex)
                {
                    StreamUtils.ThrowWithCode(ex, 0x1B00016, "Unrecognized object format");
                }
            }
        }


        /// <summary>
        /// Accepts only an X509Certificate2, which is converted into the primary certificate. Any
        /// other object is rejected, and the entry stays detached.
        /// </summary>
        public void LoadFromX509Object(object obj)
        {
            ActiveHolder = null;
            bool loaded = false;
            PrimaryHolder.CurveNameProperty = "";
            PrimaryHolder.PublicKeyAlgorithm = "";
            if (obj is X509Certificate2)
            {
                PrimaryHolder.NativeCertificate.FromX509Certificate2(obj as X509Certificate2);
                PrimaryHolder.SetKind(1);
                loaded = true;
            }
            if (loaded)
            {
                ActiveHolder = PrimaryHolder;
            }
            else
            {
                ValueUtilities.ThrowWithCode(0x1B0000A, "Unsupported certificate format");
            }
        }


        /// <summary>
        /// All three private-key loaders require an active certificate. A request entry is rejected
        /// with the same error as a missing certificate.
        /// </summary>
        public void LoadPrivateKeyBytes(byte[] keyData, string password)
        {
            if (ActiveHolder == null)
            {
                ValueUtilities.ThrowWithCode(0x100002, "No certificate provided");
            }
            if (ActiveHolder.GetKind() == 1)
            {
                CertificateLoader.LoadPrivateKey(ActiveHolder.NativeCertificate, keyData, 0, (keyData != null ? keyData.Length : 0), password);
            }
            else
            {
                ValueUtilities.ThrowWithCode(0x100002, "No certificate provided");
            }
        }


        /// <summary>
        /// File variant of the key loader, with the same checks on the active entry.
        /// </summary>
        public void LoadPrivateKeyFile(string fileName, string password)
        {
            if (ActiveHolder == null)
            {
                ValueUtilities.ThrowWithCode(0x100002, "No certificate provided");
            }
            if (ActiveHolder.GetKind() == 1)
            {
                CertificateLoader.LoadPrivateKey(ActiveHolder.NativeCertificate, fileName, password);
            }
            else
            {
                ValueUtilities.ThrowWithCode(0x100002, "No certificate provided");
            }
        }


        /// <summary>
        /// Stream variant of the key loader. The stream is read from its current position by the
        /// loader.
        /// </summary>
        public void LoadPrivateKeyStream(Stream stream, string password)
        {
            if (ActiveHolder == null)
            {
                ValueUtilities.ThrowWithCode(0x100002, "No certificate provided");
            }
            if (ActiveHolder.GetKind() == 1)
            {
                CertificateLoader.LoadPrivateKey(ActiveHolder.NativeCertificate, stream, password);
            }
            else
            {
                ValueUtilities.ThrowWithCode(0x100002, "No certificate provided");
            }
        }


        /// <summary>
        /// Re-signs the active certificate with its existing key material. A self-signed
        /// certificate needs its own private key; otherwise an active CA with a private key signs
        /// it. In both cases a preferred hash of 32767 becomes 28932, and PreserveKeyMaterial is
        /// turned on before Generate runs with the certificate's own public key algorithm.
        /// </summary>
        public void UpdateCertificate()
        {
            CertificateManager2 self = this;
            if (ActiveHolder == null)
            {
                ValueUtilities.ThrowWithCode(0x100002, "No certificate provided");
            }
            if (ActiveHolder.GetKind() != 1)
            {
                ValueUtilities.ThrowWithCode(0x100002, "No certificate provided");
            }
            if (ActiveHolder.NativeCertificate.SelfSigned)
            {
                if (ActiveHolder.NativeCertificate.PrivateKeyExists == false)
                {
                    ValueUtilities.ThrowWithCode(0x100005, "Private key not found");
                }
                // The same hash fallback as in generation, applied to the value stored on the
                // certificate.
                if (ActiveHolder.NativeCertificate.PreferredHashAlgorithm == 32767)
                    ActiveHolder.NativeCertificate.PreferredHashAlgorithm = 28932;
                ActiveHolder.NativeCertificate.PreserveKeyMaterial = true;
                self.RaiseIntercept(0, "CertificateManager.BeforeUpdate.Certificate", ActiveHolder.NativeCertificate);
                ActiveHolder.NativeCertificate.Generate(ActiveHolder.NativeCertificate.PublicKeyAlgorithm, 0);
                self.RaiseIntercept(0, "CertificateManager.AfterUpdate.Certificate", ActiveHolder.NativeCertificate);
            }
            else if (ActiveCaHolder != null)
            {
                if (ActiveCaHolder.NativeCertificate.PrivateKeyExists == false)
                {
                    ValueUtilities.ThrowWithCode(0x100005, "Private key not found");
                }
                if (ActiveHolder.NativeCertificate.PreferredHashAlgorithm == 32767)
                    ActiveHolder.NativeCertificate.PreferredHashAlgorithm = 28932;
                ActiveHolder.NativeCertificate.PreserveKeyMaterial = true;
                self.RaiseIntercept(0, "CertificateManager.BeforeUpdate.Certificate", ActiveHolder.NativeCertificate);
                // The intercept order here is the certificate first and then the CA, the reverse
                // of the CA-signed generation path.
                self.RaiseIntercept(0, "CertificateManager.BeforeUpdate.CACertificate", ActiveCaHolder.NativeCertificate);
                ActiveHolder.NativeCertificate.Generate((SBX509.TElX509Certificate)ActiveCaHolder.NativeCertificate, ActiveHolder.NativeCertificate.PublicKeyAlgorithm, 0);
                self.RaiseIntercept(0, "CertificateManager.AfterUpdate.Certificate", ActiveHolder.NativeCertificate);
            }
            else
            {
                ValueUtilities.ThrowWithCode(0x100002, "No certificate provided");
            }
        }


        /// <summary>
        /// Returns the raw value of the extension with the given OID. An absent extension,
        /// including a standard one whose bit is clear, gives an empty array.
        /// </summary>
        public byte[] GetExtensionBytes(string oid)
        {
            CertificateManager2 self = this;
            byte[] RET;
            SBX509Ext.TElCustomExtension ext = self.FindExtensionByOID(oid, false);
            if (ext != null)
            {
                RET = ext.Value;
            }
            else
            {
                RET = ValueUtilities.EmptyBytes();
            }
            return RET;
        }


        /// <summary>
        /// Uses the same 0/1/2 encoding as the State suffix, looked up by OID.
        /// </summary>
        public int GetExtensionState(string oid)
        {
            CertificateManager2 self = this;
            int RET;
            SBX509Ext.TElCustomExtension ext = self.FindExtensionByOID(oid, false);
            if (ext != null)
            {
                if (ext.Critical)
                    RET = 1;
                else
                    RET = 2;
            }
            else
            {
                RET = 0;
            }
            return RET;
        }


        /// <summary>
        /// Finds or creates the extension by OID, then stores a copy of the bytes. For a standard
        /// extension this also sets its inclusion bit. The OID is rewritten only when the found
        /// extension's OID differs from the encoded text.
        /// </summary>
        public void SetExtensionBytes(string oid, byte[] value)
        {
            CertificateManager2 self = this;
            SBX509Ext.TElCustomExtension ext = self.FindExtensionByOID(oid, true);
            if (ext != null)
            {
                ext.Value = ValueUtilities.CloneBytes(value);
                byte[] oidBytes = SBStrUtils.__Global.StrToOID(oid);
                if (!SBBufferUtils.__Global.CompareContent(ext.OID, oidBytes))
                {
                    ext.OID = oidBytes;
                }
            }
        }


        /// <summary>
        /// State 0 removes the extension. State 1 makes it critical and any other value makes it
        /// non-critical, creating the extension when needed.
        /// </summary>
        public void SetExtensionState(string oid, int state)
        {
            CertificateManager2 self = this;
            if (state == 0)
            {
                self.RemoveExtension(oid);
            }
            else
            {
                SBX509Ext.TElCustomExtension ext = self.FindExtensionByOID(oid, true);
                if (ext != null)
                {
                    if (state == 1)
                        ext.Critical = true;
                    else
                        ext.Critical = false;
                    byte[] oidBytes = SBStrUtils.__Global.StrToOID(oid);
                    if (!SBBufferUtils.__Global.CompareContent(ext.OID, oidBytes))
                    {
                        ext.OID = oidBytes;
                    }
                }
            }
        }


        public string GetExtensionListText()
        {
            return GetExtensionList();
        }


        /// <summary>
        /// Property wrapper over the primary getter and setter. Assigning copies into the owned
        /// entry, so later changes to the assigned object are not seen here.
        /// </summary>
        public CertificateEntry Active
        {
            get
            {
                return GetPrimaryHolder();
            }
            set
            {
                SetPrimaryHolder(value);
            }
        }


        /// <summary>
        /// Property wrapper over the CA getter and setter, with the same copy-on-assign behaviour.
        /// </summary>
        public CertificateEntry ActiveCa
        {
            get
            {
                return GetCaHolder();
            }
            set
            {
                SetCaHolder(value);
            }
        }


        /// <summary>
        /// Read-only access to the owned signing options. Callers change Version and Enabled on the
        /// returned object.
        /// </summary>
        public ExternalCryptoSettings Signing
        {
            get
            {
                return GetSigningOptions();
            }
        }


        /// <summary>
        /// The descriptor singleton acts as the converter for all formatting and parsing in this
        /// class.
        /// </summary>
        public override ComponentBase.ValueConverter GetConverter()
        {
            return CertificateManager2.Descriptor2.Instance42;
        }


        /// <summary>
        /// Registration and unregistration both go through
        /// ProviderSettings.ProviderFactory.Instance.
        /// </summary>
        public static void RegisterDescriptor(ComponentBase.ValueConverter descriptor)
        {
            ProviderSettings.ProviderFactory.Instance.Open2();
        }


        public static void UnregisterDescriptor(ComponentBase.ValueConverter descriptor)
        {
            ProviderSettings.ProviderFactory.Instance.Close2();
        }
    }
}
