/*
 * Holds a certificate, a CA certificate and a certificate request in owned buffer objects, and
 * offers import, export, validation, generation and extension editing over whichever of them is
 * attached. GetSetting and SetSetting send names that start with "Ext" to GetExtensionValue and
 * SetExtensionValue. Those methods address fields as Name[Part] and keep the Included bit of each
 * fixed extension in step with its content. OID-based calls walk the fixed extensions by bit, then
 * the other extensions, through IterateOverExtensions. Generate picks self-signed, CA-signed or
 * request-based issuing from which of CurrentCaCertificate and CurrentRequest are set. Remote-sign
 * callbacks hand hashes to an owner that implements IPasswordEvents.
 */
namespace CadesSigning {
    [ComponentAttribute("CertificateManager", 260, "")]
    public class CertificateManager : ProviderSettings {
        /// <summary>
        /// Owned certificate object behind CurrentCertificate. SetCertificate copies into it with
        /// CopyFrom, the imports load into it, and Generate, GenerateExternal and GenerateSample
        /// fall back to it. In the shown code CurrentCertificate is therefore either null or this
        /// buffer. The constructor attaches the remote-sign handler to its native certificate, and
        /// SetCertificate attaches it again.
        /// </summary>
        protected internal CertificateInfo CertificateBuffer;
        /// <summary>
        /// Owned object behind CurrentCaCertificate, filled by SetCaCertificate through CopyFrom.
        /// It is the issuer used by CA-signed generation, by Update for certificates that are not
        /// self-signed, and by Validate.
        /// </summary>
        protected internal CertificateInfo CaCertificateBuffer;
        /// <summary>
        /// Owned request object behind CurrentRequest. SetRequest, the imports, GenerateCsr and
        /// GenerateExternal point CurrentRequest at it. Its native request gets the remote-sign
        /// handler in the constructor, and again when SetRequest(null) replaces it with a fresh
        /// object.
        /// </summary>
        protected internal CertificateRequest RequestBuffer;
        /// <summary>
        /// Attached certificate, or null when none. Extension access, key import, Update and
        /// certificate export need it. When both it and CurrentRequest are set, the export methods,
        /// ExportKey and Validate act on the certificate and ignore the request.
        /// </summary>
        protected internal CertificateInfo CurrentCertificate;
        /// <summary>
        /// Issuer certificate. While it is null, Generate produces a self-signed certificate, and
        /// Validate returns 3 for a certificate that is not self-signed.
        /// </summary>
        protected internal CertificateInfo CurrentCaCertificate;
        protected internal CertificateCollection ConfigState;
        /// <summary>
        /// Attached request. When a CA certificate is also attached, Generate issues a certificate
        /// for this request. The export methods use it only when no certificate is attached.
        /// </summary>
        protected internal CertificateRequest CurrentRequest;
        /// <summary>
        /// Set in the constructor, and only when the owner implements IPasswordEvents. While it is
        /// null, the remote-sign callbacks return an empty signature, and ImportFromStream does not
        /// prompt for a password.
        /// </summary>
        protected internal IPasswordEvents ExternalSigner;
        /// <summary>
        /// Stored and returned only through the "TempPath" setting.
        /// </summary>
        protected internal string TempPath;
        /// <summary>
        /// Generation options owned by this manager and released in ReleaseResources.
        /// GenerateExternal refuses to run unless its _FGc member is 0 or 2. When _FGc equals 2,
        /// the generation paths copy _6kA into the remote-signing parameters.
        /// </summary>
        protected internal CrlManagerOptions Settings;
        /// <summary>
        /// Algorithm constant set from text through the "EncAlgorithm" setting. The constructor
        /// sets it to 32767, and GetSetting reports an empty string while it still holds that
        /// value.
        /// </summary>
        protected internal int EncAlgorithm;
        /// <summary>
        /// Text listing PFX encryption choices. When it is non-empty, PFX exports parse it with
        /// PbeSelection and pass the resulting ciphers, KDF and hash to SaveToStreamPFX. When it is
        /// empty, they take the plain PFX path.
        /// </summary>
        protected internal string PfxAlgorithm;
        /// <summary>
        /// Carries the state of one IterateOverExtensions pass by ref through MatchExtension and
        /// MatchOtherExtension. It holds the OID filter in text and encoded form, the mode flags,
        /// the extension container and an optional list to fill. OutExt is the result slot; each
        /// match call resets it to null before it may set it again.
        /// </summary>
        internal struct ExtensionLookup {
            public SBX509Ext.TElCustomExtension OutExt;
            /// <summary>
            /// Null or empty means no specific OID. The matchers then only add OIDs to ListToAdd
            /// and never stop the walk.
            /// </summary>
            public string OidFilter;
            /// <summary>
            /// Encoded form of OidFilter, compared byte for byte with each extension's OID. It is
            /// an empty array when there is no filter.
            /// </summary>
            public byte[] OidBytes;
            /// <summary>
            /// Remove mode: a match clears the Included bit of a fixed extension, or deletes an
            /// other extension, and stops the walk.
            /// </summary>
            public bool RemoveMode;
            public SBX509Ext.TElCertificateExtensions Exts;
            /// <summary>
            /// Find mode: a matching OID puts the extension into OutExt, or leaves OutExt null for
            /// an absent fixed extension, and stops the walk.
            /// </summary>
            public bool FindMode;
            /// <summary>
            /// In find mode, lets an absent fixed extension with the matching OID be marked
            /// included. It also lets IterateOverExtensions append a new other extension when
            /// nothing matched.
            /// </summary>
            public bool CreateIfMissing;
            /// <summary>
            /// List that receives OID text during a listing walk; null unless the caller asks for a
            /// listing.
            /// </summary>
            public SBStringList.TElStringList ListToAdd;
        }
        /// <summary>
        /// Bundles the algorithm choices for one Generate call. It is passed by ref to
        /// GenerateSelfSigned, GenerateWithCa or GenerateFromRequest, which create SigAlgId and
        /// KeyAlgId inside it and release both in finally blocks before returning. Owner gives the
        /// static helpers access to the manager's certificates, options and hooks.
        /// </summary>
        internal struct GenerationContext {
            public CertificateManager Owner;
            public int KeyAlgorithm;
            public int HashAlgorithm;
            public int SigAlgorithm;
            public SBAlgorithmIdentifier.TElAlgorithmIdentifier SigAlgId;
            public SBAlgorithmIdentifier.TElAlgorithmIdentifier KeyAlgId;
            /// <summary>
            /// Carries the keyBits argument of Generate to the native Generate calls of the
            /// self-signed and CA-signed paths.
            /// </summary>
            public int Flags;
        }
        /// <summary>
        /// Adjusts the key algorithm identifier according to its runtime type; SigAlgId is not read
        /// here. An EC identifier gets its curve OID from the cached curve name of the attached
        /// certificate or request. A GOST 34.10 identifier gets a fixed public-key parameter set.
        /// Any other identifier type is left unchanged.
        /// </summary>
        protected internal void OptionallyTuneupECParams(SBAlgorithmIdentifier.TElAlgorithmIdentifier KeyAlgId, SBAlgorithmIdentifier.TElAlgorithmIdentifier SigAlgId, int PKAlg) {
            if (KeyAlgId is SBAlgorithmIdentifier.TElECAlgorithmIdentifier) {
                int curve = -1;
                if (CurrentCertificate != null) {
                    // The certificate is checked before the request, so when both are attached the
                    // certificate's cached curve name decides. With neither attached, curve stays
                    // -1 and is still passed to GetOIDByCurve.
                    curve = AlgorithmMapper._uyb(CurrentCertificate.CachedCurveName);
                } else if (CurrentRequest != null) {
                    curve = AlgorithmMapper._uyb(CurrentRequest._jrB);
                }
                (KeyAlgId as SBAlgorithmIdentifier.TElECAlgorithmIdentifier).Curve = SBECCommon.__Global.GetOIDByCurve(curve);
            } else if (KeyAlgId is SBAlgorithmIdentifier.TElGOST3410AlgorithmIdentifier) {
                // PKAlg is the caller's key algorithm constant. The value 23 selects
                // SB_OID_GOST_R3410_1994_PARAM_CP_A; any other value selects SB_OID_EC_GOST_CP_A.
                if (PKAlg == 23) {
                    (KeyAlgId as SBAlgorithmIdentifier.TElGOST3410AlgorithmIdentifier).PublicKeyParamSet = (byte[])SBConstants.__Global.SB_OID_GOST_R3410_1994_PARAM_CP_A;
                } else {
                    (KeyAlgId as SBAlgorithmIdentifier.TElGOST3410AlgorithmIdentifier).PublicKeyParamSet = (byte[])SBConstants.__Global.SB_OID_EC_GOST_CP_A;
                }
            }
        }
        /// <summary>
        /// Acts only when the key identifier is RSA-PSS. It then sets the hash, the MGF hash and
        /// the salt size from HashAlg. The salt size is the digest size in bytes: GetDigestSizeBits
        /// gives bits and &gt;&gt; 3 divides by 8, so a 256-bit digest gives a 32-byte salt and a
        /// 512-bit digest a 64-byte salt.
        /// </summary>
        protected internal void OptionallyTuneupRSAParams(SBAlgorithmIdentifier.TElAlgorithmIdentifier KeyAlgId, SBAlgorithmIdentifier.TElAlgorithmIdentifier SigAlgId, int HashAlg) {
            if (KeyAlgId is SBAlgorithmIdentifier.TElRSAPSSAlgorithmIdentifier) {
                (KeyAlgId as SBAlgorithmIdentifier.TElRSAPSSAlgorithmIdentifier).HashAlgorithm = HashAlg;
                (KeyAlgId as SBAlgorithmIdentifier.TElRSAPSSAlgorithmIdentifier).SaltSize = SBUtils.__Global.GetDigestSizeBits(HashAlg) >> 3;
                (KeyAlgId as SBAlgorithmIdentifier.TElRSAPSSAlgorithmIdentifier).MGFHashAlgorithm = HashAlg;
                // The signature identifier receives the same three values only when it is PSS as
                // well, and only inside the key-identifier PSS check. A PSS signature identifier
                // paired with a non-PSS key identifier is left as created.
                if (SigAlgId is SBAlgorithmIdentifier.TElRSAPSSAlgorithmIdentifier) {
                    (SigAlgId as SBAlgorithmIdentifier.TElRSAPSSAlgorithmIdentifier).HashAlgorithm = HashAlg;
                    (SigAlgId as SBAlgorithmIdentifier.TElRSAPSSAlgorithmIdentifier).SaltSize = SBUtils.__Global.GetDigestSizeBits(HashAlg) >> 3;
                    (SigAlgId as SBAlgorithmIdentifier.TElRSAPSSAlgorithmIdentifier).MGFHashAlgorithm = HashAlg;
                }
            }
        }
        /// <summary>
        /// Splits "Name[Part]" at the first '[' and returns the name, putting the bracket contents
        /// into part. Text without a bracket comes back whole, with an empty part. The callers use
        /// an empty part to mean "no index".
        /// </summary>
        protected internal string SplitExtensionName(string fullName, ref string part) {
            // Only the first '[' counts. For example, "A[1][2]" yields the name "A" and the part
            // "1][2", because the part runs from just after the bracket up to, but not including,
            // the final character.
            int bracket = SBStrUtils.__Global.StringIndexOf(fullName, '[');
            string name;
            if (bracket >= 0) {
                name = SBStrUtils.__Global.StringSubstring(fullName, 0, bracket);
                // The part length is Length - bracket - 2, which drops the final character,
                // expected to be ']'. For "SubjAlternativeName[2]" the bracket is at 19 and the
                // length is 22, so this takes substring(20, 1), which is "2".
                part = SBStrUtils.__Global.StringSubstring(fullName, bracket + 1, fullName.Length - bracket - 1 - 1);
            } else {
                name = fullName;
                // With no bracket, the part is empty. On write the callers then append a new list
                // entry; on read they join all entries or return the single field.
                part = "";
            }
            return name;
        }
        /// <summary>
        /// Reads one field of one extension of CurrentCertificate, chosen by the name before the
        /// bracket and by the bracket part. Most branches share one shape. "State" gives 0, 1 or 2
        /// for absent, critical or non-critical. "Count", where supported, gives the entry count,
        /// or 0 when the extension is absent. "Value" gives the raw encoded extension bytes as
        /// text. Any other part gives a decoded field, or the list entry whose number it holds.
        /// While an extension's Included bit is clear, reads other than State and Count give an
        /// empty string.
        /// </summary>
        protected internal string GetExtensionValue(string fullName) {
            string joined;
            int index, qualifier, number;
            bool included;
            string name;
            string part = null;
            int last;
            // Every branch below reads CurrentCertificate.NativeCertificate, so the
            // missing-certificate case is reported here, before any branch runs.
            if (CurrentCertificate == null) {
                ErrorUtils._iGc(1048578, "No certificate provided");
            }
            // GetSetting has already stripped the "Ext" prefix, so fullName looks like "KeyUsage",
            // "KeyUsage[State]" or "CertPolicyId[0]".
            name = SplitExtensionName(fullName, ref part);
            string result = default;
            // These three names share the authority key identifier extension and its Included bit
            // 1. For a plain read, the name decides which field of that extension is returned.
            if (SBStrUtils.__Global.StringEqualsIgnoreCase(name, "AuthKeyId") || SBStrUtils.__Global.StringEqualsIgnoreCase(name, "AuthCertIssuer") || SBStrUtils.__Global.StringEqualsIgnoreCase(name, "AuthCertSerial")) {
                // Extensions.Included is a bitmask with one bit per fixed extension, the same mask
                // MatchExtension tests with (Flag & Included) == Flag. Here it is checked for bit
                // 1 through IsFlagSubset.
                included = SecureBlackboxConstants.IsFlagSubset(1, CurrentCertificate.NativeCertificate.Extensions.Included);
                // State is answered even when the extension is absent, so a caller can probe for
                // presence without triggering a report.
                if (SBStrUtils.__Global.StringEqualsIgnoreCase(part, "State")) {
                    if (!included) {
                        // 0 means the extension is not included. When it is included, 1 and 2
                        // below tell critical from non-critical.
                        result = GetFactory()._P0A(0);
                    } else if (CurrentCertificate.NativeCertificate.Extensions.AuthorityKeyIdentifier.Critical) {
                        result = GetFactory()._P0A(1);
                    } else {
                        result = GetFactory()._P0A(2);
                    }
                } else if (included) {
                    // Value is checked before the field name, so "AuthCertIssuer[Value]" returns
                    // the whole encoded extension rather than an issuer entry.
                    if (SBStrUtils.__Global.StringEqualsIgnoreCase(part, "Value")) {
                        result = GetFactory()._wQA(SBBufferUtils.__Global.BinaryToString(CurrentCertificate.NativeCertificate.Extensions.AuthorityKeyIdentifier.Value));
                    } else if (SBStrUtils.__Global.StringEqualsIgnoreCase(name, "AuthKeyId")) {
                        // The name is compared again here because all three names share this
                        // block. AuthKeyId returns the key identifier bytes as text.
                        result = GetFactory()._wQA(SBBufferUtils.__Global.BinaryToString(CurrentCertificate.NativeCertificate.Extensions.AuthorityKeyIdentifier.KeyIdentifier));
                    } else if (SBStrUtils.__Global.StringEqualsIgnoreCase(name, "AuthCertIssuer")) {
                        // With no part, the issuer names are joined with '|'. For example, three
                        // entries give "t0|t1|t2", where each t is the text GetGeneralName makes
                        // of that entry.
                        if (SBStrUtils.__Global.StringIsEmpty(part)) {
                            if (CurrentCertificate.NativeCertificate.Extensions.AuthorityKeyIdentifier.AuthorityCertIssuer.Count > 0) {
                                result = AlgorithmMapper.GetGeneralName(CurrentCertificate.NativeCertificate.Extensions.AuthorityKeyIdentifier.AuthorityCertIssuer[0]);
                                // This loop covers indexes 1 to Count-1. Entry 0 was taken just
                                // above; last is raised to Count so that the do-while stops when
                                // index reaches it. With a single entry, the guard skips the loop
                                // altogether.
                                last = CurrentCertificate.NativeCertificate.Extensions.AuthorityKeyIdentifier.AuthorityCertIssuer.Count - 1;
                                index = 1;
                                if (index <= last) {
                                    last++;
                                    do {
                                        result = string.Concat(result, "|", AlgorithmMapper.GetGeneralName(CurrentCertificate.NativeCertificate.Extensions.AuthorityKeyIdentifier.AuthorityCertIssuer[index]));
                                        index++;
                                    } while (index != last);
                                }
                                result = GetFactory()._wQA(result);
                            } else {
                                // An included extension with no issuer names reads as an empty
                                // string.
                                result = "";
                            }
                        } else {
                            // A non-empty part is taken as the number of one issuer name. Any
                            // exception while converting the part or reading the entry ends in the
                            // "Invalid extension name" report from the catch below.
                            try {
                                index = ErrorUtils._aSb(part);
                                // Indexes are zero-based. With 2 issuer names, 0 and 1 are read,
                                // and 2 is reported as out of bound.
                                if (index >= CurrentCertificate.NativeCertificate.Extensions.AuthorityKeyIdentifier.AuthorityCertIssuer.Count) {
                                    ErrorUtils._iGc(1048577, "Property index out of bound");
                                }
                                result = GetFactory()._wQA(AlgorithmMapper.GetGeneralName(CurrentCertificate.NativeCertificate.Extensions.AuthorityKeyIdentifier.AuthorityCertIssuer[index]));
                            } catch (System.Exception) {
                                ErrorUtils._iGc(1048577, "Invalid extension name");
                            }
                        }
                    } else {
                        // The remaining name of the group, AuthCertSerial, returns the authority
                        // certificate serial bytes as text.
                        result = GetFactory()._wQA(SBBufferUtils.__Global.BinaryToString(CurrentCertificate.NativeCertificate.Extensions.AuthorityKeyIdentifier.AuthorityCertSerial));
                    }
                } else {
                    // The extension is absent, so every read other than State gives an empty
                    // string.
                    result = "";
                }
            } else if (SBStrUtils.__Global.StringEqualsIgnoreCase(name, "SubjKeyId")) {
                // SubjKeyId uses bit 2 and has no list. Apart from State and Value, any part,
                // including an empty one, returns the key identifier bytes as text.
                included = SecureBlackboxConstants.IsFlagSubset(2, CurrentCertificate.NativeCertificate.Extensions.Included);
                if (SBStrUtils.__Global.StringEqualsIgnoreCase(part, "State")) {
                    if (!included) {
                        result = GetFactory()._P0A(0);
                    } else if (CurrentCertificate.NativeCertificate.Extensions.SubjectKeyIdentifier.Critical) {
                        result = GetFactory()._P0A(1);
                    } else {
                        result = GetFactory()._P0A(2);
                    }
                } else if (included) {
                    if (SBStrUtils.__Global.StringEqualsIgnoreCase(part, "Value")) {
                        result = GetFactory()._wQA(SBBufferUtils.__Global.BinaryToString(CurrentCertificate.NativeCertificate.Extensions.SubjectKeyIdentifier.Value));
                    } else {
                        result = GetFactory()._wQA(SBBufferUtils.__Global.BinaryToString(CurrentCertificate.NativeCertificate.Extensions.SubjectKeyIdentifier.KeyIdentifier));
                    }
                } else {
                    result = "";
                }
            } else if (SBStrUtils.__Global.StringEqualsIgnoreCase(name, "KeyUsage")) {
                // KeyUsage uses bit 4. A plain read packs the nine usage booleans into one number.
                included = SecureBlackboxConstants.IsFlagSubset(4, CurrentCertificate.NativeCertificate.Extensions.Included);
                if (SBStrUtils.__Global.StringEqualsIgnoreCase(part, "State")) {
                    if (!included) {
                        result = GetFactory()._P0A(0);
                    } else if (CurrentCertificate.NativeCertificate.Extensions.KeyUsage.Critical) {
                        result = GetFactory()._P0A(1);
                    } else {
                        result = GetFactory()._P0A(2);
                    }
                } else if (included) {
                    if (SBStrUtils.__Global.StringEqualsIgnoreCase(part, "Value")) {
                        result = GetFactory()._wQA(SBBufferUtils.__Global.BinaryToString(CurrentCertificate.NativeCertificate.Extensions.KeyUsage.Value));
                    } else {
                        // The usages are packed from bit 0 (DigitalSignature, 1) to bit 8
                        // (DecipherOnly, 256), the same layout SetExtensionValue unpacks. For
                        // example, DigitalSignature plus KeyCertSign gives 1 | 32 = 33, and no
                        // usage set gives 0.
                        number = 0;
                        if (CurrentCertificate.NativeCertificate.Extensions.KeyUsage.DigitalSignature) {
                            number |= 1;
                        }
                        if (CurrentCertificate.NativeCertificate.Extensions.KeyUsage.NonRepudiation) {
                            number |= 2;
                        }
                        if (CurrentCertificate.NativeCertificate.Extensions.KeyUsage.KeyEncipherment) {
                            number |= 4;
                        }
                        if (CurrentCertificate.NativeCertificate.Extensions.KeyUsage.DataEncipherment) {
                            number |= 8;
                        }
                        if (CurrentCertificate.NativeCertificate.Extensions.KeyUsage.KeyAgreement) {
                            number |= 16;
                        }
                        if (CurrentCertificate.NativeCertificate.Extensions.KeyUsage.KeyCertSign) {
                            number |= 32;
                        }
                        if (CurrentCertificate.NativeCertificate.Extensions.KeyUsage.CRLSign) {
                            number |= 64;
                        }
                        if (CurrentCertificate.NativeCertificate.Extensions.KeyUsage.EncipherOnly) {
                            number |= 128;
                        }
                        if (CurrentCertificate.NativeCertificate.Extensions.KeyUsage.DecipherOnly) {
                            number |= 256;
                        }
                        result = GetFactory()._P0A(number);
                    }
                } else {
                    result = "";
                }
            } else if (SBStrUtils.__Global.StringStartsWith(name, "PrivKeyValid", true)) {
                included = SecureBlackboxConstants.IsFlagSubset(8, CurrentCertificate.NativeCertificate.Extensions.Included);
                if (SBStrUtils.__Global.StringEqualsIgnoreCase(part, "State")) {
                    if (!included) {
                        result = GetFactory()._P0A(0);
                    } else if (CurrentCertificate.NativeCertificate.Extensions.PrivateKeyUsagePeriod.Critical) {
                        result = GetFactory()._P0A(1);
                    } else {
                        result = GetFactory()._P0A(2);
                    }
                } else if (included) {
                    if (SBStrUtils.__Global.StringEqualsIgnoreCase(part, "Value")) {
                        result = GetFactory()._wQA(SBBufferUtils.__Global.BinaryToString(CurrentCertificate.NativeCertificate.Extensions.PrivateKeyUsagePeriod.Value));
                    } else {
                        // Strips the 12-character prefix. The bracket part was split off earlier,
                        // so "PrivKeyValidFrom[x]" still reads NotBefore; the part is only
                        // compared with State and Value.
                        name = SBStrUtils.__Global.StringSubstring(name, 12);
                        if (SBStrUtils.__Global.StringEqualsIgnoreCase(name, "From")) {
                            // The dates are turned into text by ErrorUtils._KrA before going
                            // through _wQA.
                            result = GetFactory()._wQA(ErrorUtils._KrA(CurrentCertificate.NativeCertificate.Extensions.PrivateKeyUsagePeriod.NotBefore));
                        } else if (SBStrUtils.__Global.StringEqualsIgnoreCase(name, "To")) {
                            result = GetFactory()._wQA(ErrorUtils._KrA(CurrentCertificate.NativeCertificate.Extensions.PrivateKeyUsagePeriod.NotAfter));
                        } else {
                            // Any other suffix, including the bare "PrivKeyValid", is reported as
                            // an invalid name.
                            ErrorUtils._iGc(1048577, "Invalid extension name");
                        }
                    }
                } else {
                    result = "";
                }
            } else if (SBStrUtils.__Global.StringStartsWith(name, "CertPolicy", true)) {
                included = SecureBlackboxConstants.IsFlagSubset(16, CurrentCertificate.NativeCertificate.Extensions.Included);
                if (SBStrUtils.__Global.StringEqualsIgnoreCase(part, "State")) {
                    if (!included) {
                        result = GetFactory()._P0A(0);
                    } else if (CurrentCertificate.NativeCertificate.Extensions.CertificatePolicies.Critical) {
                        result = GetFactory()._P0A(1);
                    } else {
                        result = GetFactory()._P0A(2);
                    }
                } else if (SBStrUtils.__Global.StringEqualsIgnoreCase(part, "Count")) {
                    // Count is answered even when the extension is absent, in which case it reads
                    // 0.
                    if (included) {
                        result = GetFactory()._P0A(CurrentCertificate.NativeCertificate.Extensions.CertificatePolicies.Count);
                    } else {
                        result = GetFactory()._P0A(0);
                    }
                } else if (included) {
                    if (SBStrUtils.__Global.StringEqualsIgnoreCase(part, "Value")) {
                        result = GetFactory()._wQA(SBBufferUtils.__Global.BinaryToString(CurrentCertificate.NativeCertificate.Extensions.CertificatePolicies.Value));
                    } else {
                        // Any other part is taken as a policy index; there is no joined form for
                        // policies. The catch turns conversion errors, and failures while reading
                        // the field, into the "Invalid extension name" report.
                        try {
                            index = ErrorUtils._aSb(part);
                            if (index >= CurrentCertificate.NativeCertificate.Extensions.CertificatePolicies.Count) {
                                ErrorUtils._iGc(1048577, "Property index out of bound");
                            }
                            // The prefix is removed only after the index check, leaving just the
                            // field name.
                            name = SBStrUtils.__Global.StringSubstring(name, 10);
                            if (SBStrUtils.__Global.StringEqualsIgnoreCase(name, "Id")) {
                                // Id returns the policy OID as dotted text through OIDToStr.
                                result = GetFactory()._wQA(SBStrUtils.__Global.OIDToStr(CurrentCertificate.NativeCertificate.Extensions.CertificatePolicies[index].PolicyIdentifier));
                            } else if (SBStrUtils.__Global.StringEqualsIgnoreCase(name, "URI")) {
                                // URI returns the first qualifier whose CPSURI is not empty. It
                                // returns an empty string when no qualifier has one, or when the
                                // policy has no qualifiers.
                                result = "";
                                // Walks qualifiers 0 to QualifierCount-1 and leaves at the first
                                // match through break. With no qualifiers the guard skips the
                                // loop, and the empty result set above stays.
                                last = CurrentCertificate.NativeCertificate.Extensions.CertificatePolicies[index].QualifierCount - 1;
                                qualifier = 0;
                                if (qualifier <= last) {
                                    last++;
                                    do {
                                        if (!SBStrUtils.__Global.StringIsEmpty(CurrentCertificate.NativeCertificate.Extensions.CertificatePolicies[index][qualifier].CPSURI)) {
                                            result = GetFactory()._wQA(CurrentCertificate.NativeCertificate.Extensions.CertificatePolicies[index][qualifier].CPSURI);
                                            break;
                                        }
                                        qualifier++;
                                    } while (qualifier != last);
                                }
                            } else if (SBStrUtils.__Global.StringEqualsIgnoreCase(name, "Org")) {
                                // Org, Text and Numbers read the first qualifier whose CPSURI is
                                // empty, treating it as the user notice. SetExtensionValue picks
                                // its write target by the same rule, so a field written there
                                // reads back here.
                                result = "";
                                last = CurrentCertificate.NativeCertificate.Extensions.CertificatePolicies[index].QualifierCount - 1;
                                qualifier = 0;
                                if (qualifier <= last) {
                                    last++;
                                    do {
                                        if (SBStrUtils.__Global.StringIsEmpty(CurrentCertificate.NativeCertificate.Extensions.CertificatePolicies[index][qualifier].CPSURI)) {
                                            result = GetFactory()._wQA(CurrentCertificate.NativeCertificate.Extensions.CertificatePolicies[index][qualifier].UserNotice.Organization);
                                            break;
                                        }
                                        qualifier++;
                                    } while (qualifier != last);
                                }
                            } else if (SBStrUtils.__Global.StringEqualsIgnoreCase(name, "Text")) {
                                result = "";
                                last = CurrentCertificate.NativeCertificate.Extensions.CertificatePolicies[index].QualifierCount - 1;
                                qualifier = 0;
                                if (qualifier <= last) {
                                    last++;
                                    do {
                                        if (SBStrUtils.__Global.StringIsEmpty(CurrentCertificate.NativeCertificate.Extensions.CertificatePolicies[index][qualifier].CPSURI)) {
                                            // Text returns the ExplicitText of that user-notice
                                            // qualifier, and an empty string when the policy has
                                            // no such qualifier.
                                            result = GetFactory()._wQA(CurrentCertificate.NativeCertificate.Extensions.CertificatePolicies[index][qualifier].UserNotice.ExplicitText);
                                            break;
                                        }
                                        qualifier++;
                                    } while (qualifier != last);
                                }
                            } else if (SBStrUtils.__Global.StringEqualsIgnoreCase(name, "Numbers")) {
                                // Notice numbers are joined with ',' and no spaces; for example,
                                // numbers 1, 2 and 5 read as "1,2,5".
                                result = "";
                                last = CurrentCertificate.NativeCertificate.Extensions.CertificatePolicies[index].QualifierCount - 1;
                                qualifier = 0;
                                if (qualifier <= last) {
                                    last++;
                                    do {
                                        if (SBStrUtils.__Global.StringIsEmpty(CurrentCertificate.NativeCertificate.Extensions.CertificatePolicies[index][qualifier].CPSURI)) {
                                            // The first user-notice qualifier ends the search even
                                            // when it holds no numbers. The break sits outside the
                                            // count check, so later qualifiers are never examined,
                                            // and the result stays empty.
                                            if (CurrentCertificate.NativeCertificate.Extensions.CertificatePolicies[index][qualifier].UserNotice.NoticeNumbersCount > 0) {
                                                result = ErrorUtils._OJ(CurrentCertificate.NativeCertificate.Extensions.CertificatePolicies[index][qualifier].UserNotice[0]);
                                                int lastNumber = CurrentCertificate.NativeCertificate.Extensions.CertificatePolicies[index][qualifier].UserNotice.NoticeNumbersCount - 1;
                                                number = 1;
                                                if (number <= lastNumber) {
                                                    lastNumber++;
                                                    do {
                                                        result = string.Concat(result, ",", ErrorUtils._OJ(CurrentCertificate.NativeCertificate.Extensions.CertificatePolicies[index][qualifier].UserNotice[number]));
                                                        number++;
                                                    } while (number != lastNumber);
                                                }
                                            }
                                            break;
                                        }
                                        qualifier++;
                                    } while (qualifier != last);
                                }
                            } else {
                                ErrorUtils._iGc(1048577, "Invalid extension name");
                            }
                        } catch (System.Exception) {
                            ErrorUtils._iGc(1048577, "Invalid extension name");
                        }
                    }
                } else {
                    result = "";
                }
            } else if (SBStrUtils.__Global.StringEqualsIgnoreCase(name, "IssuerDomainPolicy") || SBStrUtils.__Global.StringEqualsIgnoreCase(name, "SubjDomainPolicy")) {
                included = SecureBlackboxConstants.IsFlagSubset(32, CurrentCertificate.NativeCertificate.Extensions.Included);
                if (SBStrUtils.__Global.StringEqualsIgnoreCase(part, "State")) {
                    if (!included) {
                        result = GetFactory()._P0A(0);
                    } else if (CurrentCertificate.NativeCertificate.Extensions.PolicyMappings.Critical) {
                        result = GetFactory()._P0A(1);
                    } else {
                        result = GetFactory()._P0A(2);
                    }
                } else if (SBStrUtils.__Global.StringEqualsIgnoreCase(part, "Count")) {
                    // Count is the number of mappings, or 0 when the extension is absent.
                    if (included) {
                        result = GetFactory()._P0A(CurrentCertificate.NativeCertificate.Extensions.PolicyMappings.Count);
                    } else {
                        result = GetFactory()._P0A(0);
                    }
                } else if (included) {
                    if (SBStrUtils.__Global.StringEqualsIgnoreCase(part, "Value")) {
                        result = GetFactory()._wQA(SBBufferUtils.__Global.BinaryToString(CurrentCertificate.NativeCertificate.Extensions.PolicyMappings.Value));
                    } else {
                        try {
                            // An index part is required here, and the name picks which OID of the
                            // mapping is returned as dotted text.
                            index = ErrorUtils._aSb(part);
                            if (index >= CurrentCertificate.NativeCertificate.Extensions.PolicyMappings.Count) {
                                ErrorUtils._iGc(1048577, "Property index out of bound");
                            }
                            if (SBStrUtils.__Global.StringEqualsIgnoreCase(name, "IssuerDomainPolicy")) {
                                result = GetFactory()._wQA(SBStrUtils.__Global.OIDToStr(CurrentCertificate.NativeCertificate.Extensions.PolicyMappings[index].IssuerDomainPolicy));
                            } else {
                                result = GetFactory()._wQA(SBStrUtils.__Global.OIDToStr(CurrentCertificate.NativeCertificate.Extensions.PolicyMappings[index].SubjectDomainPolicy));
                            }
                        } catch (System.Exception) {
                            ErrorUtils._iGc(1048577, "Invalid extension name");
                        }
                    }
                } else {
                    result = "";
                }
            } else if (SBStrUtils.__Global.StringEqualsIgnoreCase(name, "SubjAlternativeName")) {
                included = SecureBlackboxConstants.IsFlagSubset(64, CurrentCertificate.NativeCertificate.Extensions.Included);
                if (SBStrUtils.__Global.StringEqualsIgnoreCase(part, "State")) {
                    if (!included) {
                        result = GetFactory()._P0A(0);
                    } else if (CurrentCertificate.NativeCertificate.Extensions.SubjectAlternativeName.Critical) {
                        result = GetFactory()._P0A(1);
                    } else {
                        result = GetFactory()._P0A(2);
                    }
                } else if (SBStrUtils.__Global.StringEqualsIgnoreCase(part, "Count")) {
                    if (included) {
                        result = GetFactory()._P0A(CurrentCertificate.NativeCertificate.Extensions.SubjectAlternativeName.Content.Count);
                    } else {
                        result = GetFactory()._P0A(0);
                    }
                } else if (included) {
                    if (SBStrUtils.__Global.StringEqualsIgnoreCase(part, "Value")) {
                        result = GetFactory()._wQA(SBBufferUtils.__Global.BinaryToString(CurrentCertificate.NativeCertificate.Extensions.SubjectAlternativeName.Value));
                    } else if (SBStrUtils.__Global.StringIsEmpty(part)) {
                        // With two entries, for example, the result is "t0|t1", where each t is
                        // the GetGeneralName text of that entry.
                        if (CurrentCertificate.NativeCertificate.Extensions.SubjectAlternativeName.Content.Count > 0) {
                            result = AlgorithmMapper.GetGeneralName(CurrentCertificate.NativeCertificate.Extensions.SubjectAlternativeName.Content[0]);
                            last = CurrentCertificate.NativeCertificate.Extensions.SubjectAlternativeName.Content.Count - 1;
                            index = 1;
                            if (index <= last) {
                                last++;
                                do {
                                    result = string.Concat(result, "|", AlgorithmMapper.GetGeneralName(CurrentCertificate.NativeCertificate.Extensions.SubjectAlternativeName.Content[index]));
                                    index++;
                                } while (index != last);
                            }
                            result = GetFactory()._wQA(result);
                        } else {
                            result = "";
                        }
                    } else {
                        try {
                            // Zero-based index into the name list. Conversion failures and reads
                            // past the end end in the "Invalid extension name" report.
                            index = ErrorUtils._aSb(part);
                            if (index >= CurrentCertificate.NativeCertificate.Extensions.SubjectAlternativeName.Content.Count) {
                                ErrorUtils._iGc(1048577, "Property index out of bound");
                            }
                            result = GetFactory()._wQA(AlgorithmMapper.GetGeneralName(CurrentCertificate.NativeCertificate.Extensions.SubjectAlternativeName.Content[index]));
                        } catch (System.Exception) {
                            ErrorUtils._iGc(1048577, "Invalid extension name");
                        }
                    }
                } else {
                    result = "";
                }
            } else if (SBStrUtils.__Global.StringEqualsIgnoreCase(name, "IssuerAlternativeName")) {
                included = SecureBlackboxConstants.IsFlagSubset(128, CurrentCertificate.NativeCertificate.Extensions.Included);
                if (SBStrUtils.__Global.StringEqualsIgnoreCase(part, "State")) {
                    if (!included) {
                        result = GetFactory()._P0A(0);
                    } else if (CurrentCertificate.NativeCertificate.Extensions.IssuerAlternativeName.Critical) {
                        result = GetFactory()._P0A(1);
                    } else {
                        result = GetFactory()._P0A(2);
                    }
                } else if (SBStrUtils.__Global.StringEqualsIgnoreCase(part, "Count")) {
                    if (included) {
                        result = GetFactory()._P0A(CurrentCertificate.NativeCertificate.Extensions.IssuerAlternativeName.Content.Count);
                    } else {
                        result = GetFactory()._P0A(0);
                    }
                } else if (included) {
                    if (SBStrUtils.__Global.StringEqualsIgnoreCase(part, "Value")) {
                        result = GetFactory()._wQA(SBBufferUtils.__Global.BinaryToString(CurrentCertificate.NativeCertificate.Extensions.IssuerAlternativeName.Value));
                    } else if (SBStrUtils.__Global.StringIsEmpty(part)) {
                        if (CurrentCertificate.NativeCertificate.Extensions.IssuerAlternativeName.Content.Count > 0) {
                            result = AlgorithmMapper.GetGeneralName(CurrentCertificate.NativeCertificate.Extensions.IssuerAlternativeName.Content[0]);
                            last = CurrentCertificate.NativeCertificate.Extensions.IssuerAlternativeName.Content.Count - 1;
                            index = 1;
                            if (index <= last) {
                                last++;
                                do {
                                    result = string.Concat(result, "|", AlgorithmMapper.GetGeneralName(CurrentCertificate.NativeCertificate.Extensions.IssuerAlternativeName.Content[index]));
                                    index++;
                                } while (index != last);
                            }
                            result = GetFactory()._wQA(result);
                        } else {
                            result = "";
                        }
                    } else {
                        try {
                            index = ErrorUtils._aSb(part);
                            if (index >= CurrentCertificate.NativeCertificate.Extensions.IssuerAlternativeName.Content.Count) {
                                ErrorUtils._iGc(1048577, "Property index out of bound");
                            }
                            result = GetFactory()._wQA(AlgorithmMapper.GetGeneralName(CurrentCertificate.NativeCertificate.Extensions.IssuerAlternativeName.Content[index]));
                        } catch (System.Exception) {
                            ErrorUtils._iGc(1048577, "Invalid extension name");
                        }
                    }
                } else {
                    result = "";
                }
            } else if (SBStrUtils.__Global.StringStartsWith(name, "BasicConstraint", true)) {
                included = SecureBlackboxConstants.IsFlagSubset(256, CurrentCertificate.NativeCertificate.Extensions.Included);
                if (SBStrUtils.__Global.StringEqualsIgnoreCase(part, "State")) {
                    if (!included) {
                        result = GetFactory()._P0A(0);
                    } else if (CurrentCertificate.NativeCertificate.Extensions.BasicConstraints.Critical) {
                        result = GetFactory()._P0A(1);
                    } else {
                        result = GetFactory()._P0A(2);
                    }
                } else if (included) {
                    if (SBStrUtils.__Global.StringEqualsIgnoreCase(part, "Value")) {
                        result = GetFactory()._wQA(SBBufferUtils.__Global.BinaryToString(CurrentCertificate.NativeCertificate.Extensions.BasicConstraints.Value));
                    } else {
                        // After stripping, CA is returned as a boolean through _rsB and PathLen as
                        // an integer through _P0A. Any other suffix is reported as an invalid
                        // name.
                        name = SBStrUtils.__Global.StringSubstring(name, 15);
                        if (SBStrUtils.__Global.StringEqualsIgnoreCase(name, "CA")) {
                            result = GetFactory()._rsB(CurrentCertificate.NativeCertificate.Extensions.BasicConstraints.CA);
                        } else if (SBStrUtils.__Global.StringEqualsIgnoreCase(name, "PathLen")) {
                            result = GetFactory()._P0A(CurrentCertificate.NativeCertificate.Extensions.BasicConstraints.PathLenConstraint);
                        } else {
                            ErrorUtils._iGc(1048577, "Invalid extension name");
                        }
                    }
                } else {
                    result = "";
                }
            } else if (SBStrUtils.__Global.StringEqualsIgnoreCase(name, "PermConstraint")) {
                included = SecureBlackboxConstants.IsFlagSubset(512, CurrentCertificate.NativeCertificate.Extensions.Included);
                if (SBStrUtils.__Global.StringEqualsIgnoreCase(part, "State")) {
                    if (!included) {
                        result = GetFactory()._P0A(0);
                    } else if (CurrentCertificate.NativeCertificate.Extensions.NameConstraints.Critical) {
                        result = GetFactory()._P0A(1);
                    } else {
                        result = GetFactory()._P0A(2);
                    }
                } else if (SBStrUtils.__Global.StringEqualsIgnoreCase(part, "Count")) {
                    if (included) {
                        result = GetFactory()._P0A(CurrentCertificate.NativeCertificate.Extensions.NameConstraints.PermittedCount);
                    } else {
                        result = GetFactory()._P0A(0);
                    }
                } else if (included) {
                    if (SBStrUtils.__Global.StringEqualsIgnoreCase(part, "Value")) {
                        result = GetFactory()._wQA(SBBufferUtils.__Global.BinaryToString(CurrentCertificate.NativeCertificate.Extensions.NameConstraints.Value));
                    } else {
                        try {
                            index = ErrorUtils._aSb(part);
                            if (index >= CurrentCertificate.NativeCertificate.Extensions.NameConstraints.PermittedCount) {
                                ErrorUtils._iGc(1048577, "Property index out of bound");
                            }
                            name = SBStrUtils.__Global.StringSubstring(name, 14);
                            if (SBStrUtils.__Global.StringEqualsIgnoreCase(name, "Name")) {
                                result = GetFactory()._wQA(AlgorithmMapper.GetGeneralName(CurrentCertificate.NativeCertificate.Extensions.NameConstraints[index].Base));
                            } else if (SBStrUtils.__Global.StringEqualsIgnoreCase(name, "Min")) {
                                result = GetFactory()._P0A(CurrentCertificate.NativeCertificate.Extensions.NameConstraints[index].Minimum);
                            } else if (SBStrUtils.__Global.StringEqualsIgnoreCase(name, "Max")) {
                                result = GetFactory()._P0A(CurrentCertificate.NativeCertificate.Extensions.NameConstraints[index].Maximum);
                            } else {
                                ErrorUtils._iGc(1048577, "Invalid extension name");
                            }
                        } catch (System.Exception) {
                            ErrorUtils._iGc(1048577, "Invalid extension name");
                        }
                    }
                } else {
                    result = "";
                }
            } else if (SBStrUtils.__Global.StringEqualsIgnoreCase(name, "ExclConstraint")) {
                included = SecureBlackboxConstants.IsFlagSubset(512, CurrentCertificate.NativeCertificate.Extensions.Included);
                if (SBStrUtils.__Global.StringEqualsIgnoreCase(part, "State")) {
                    if (!included) {
                        result = GetFactory()._P0A(0);
                    } else if (CurrentCertificate.NativeCertificate.Extensions.NameConstraints.Critical) {
                        result = GetFactory()._P0A(1);
                    } else {
                        result = GetFactory()._P0A(2);
                    }
                } else if (SBStrUtils.__Global.StringEqualsIgnoreCase(part, "Count")) {
                    if (included) {
                        result = GetFactory()._P0A(CurrentCertificate.NativeCertificate.Extensions.NameConstraints.ExcludedCount);
                    } else {
                        result = GetFactory()._P0A(0);
                    }
                } else if (included) {
                    if (SBStrUtils.__Global.StringEqualsIgnoreCase(part, "Value")) {
                        result = GetFactory()._wQA(SBBufferUtils.__Global.BinaryToString(CurrentCertificate.NativeCertificate.Extensions.NameConstraints.Value));
                    } else {
                        try {
                            index = ErrorUtils._aSb(part);
                            if (index >= CurrentCertificate.NativeCertificate.Extensions.NameConstraints.ExcludedCount) {
                                ErrorUtils._iGc(1048577, "Property index out of bound");
                            }
                            name = SBStrUtils.__Global.StringSubstring(name, 14);
                            if (SBStrUtils.__Global.StringEqualsIgnoreCase(name, "Name")) {
                                result = GetFactory()._wQA(AlgorithmMapper.GetGeneralName(CurrentCertificate.NativeCertificate.Extensions.NameConstraints.ExcludedSubtrees[index].Base));
                            } else if (SBStrUtils.__Global.StringEqualsIgnoreCase(name, "Min")) {
                                result = GetFactory()._P0A(CurrentCertificate.NativeCertificate.Extensions.NameConstraints.ExcludedSubtrees[index].Minimum);
                            } else if (SBStrUtils.__Global.StringEqualsIgnoreCase(name, "Max")) {
                                result = GetFactory()._P0A(CurrentCertificate.NativeCertificate.Extensions.NameConstraints.ExcludedSubtrees[index].Maximum);
                            } else {
                                ErrorUtils._iGc(1048577, "Invalid extension name");
                            }
                        } catch (System.Exception) {
                            ErrorUtils._iGc(1048577, "Invalid extension name");
                        }
                    }
                } else {
                    result = "";
                }
            } else if (SBStrUtils.__Global.StringEqualsIgnoreCase(name, "RequireExplicitPolicy") || SBStrUtils.__Global.StringEqualsIgnoreCase(name, "InhibitPolicyMapping")) {
                included = SecureBlackboxConstants.IsFlagSubset(1024, CurrentCertificate.NativeCertificate.Extensions.Included);
                if (SBStrUtils.__Global.StringEqualsIgnoreCase(part, "State")) {
                    if (!included) {
                        result = GetFactory()._P0A(0);
                    } else if (CurrentCertificate.NativeCertificate.Extensions.PolicyConstraints.Critical) {
                        result = GetFactory()._P0A(1);
                    } else {
                        result = GetFactory()._P0A(2);
                    }
                } else if (included) {
                    if (SBStrUtils.__Global.StringEqualsIgnoreCase(part, "Value")) {
                        result = GetFactory()._wQA(SBBufferUtils.__Global.BinaryToString(CurrentCertificate.NativeCertificate.Extensions.PolicyConstraints.Value));
                    } else if (SBStrUtils.__Global.StringEqualsIgnoreCase(name, "RequireExplicitPolicy")) {
                        result = GetFactory()._P0A(CurrentCertificate.NativeCertificate.Extensions.PolicyConstraints.RequireExplicitPolicy);
                    } else {
                        result = GetFactory()._P0A(CurrentCertificate.NativeCertificate.Extensions.PolicyConstraints.InhibitPolicyMapping);
                    }
                } else {
                    result = "";
                }
            } else if (SBStrUtils.__Global.StringEqualsIgnoreCase(name, "ExtendedKeyUsage")) {
                included = SecureBlackboxConstants.IsFlagSubset(2048, CurrentCertificate.NativeCertificate.Extensions.Included);
                if (SBStrUtils.__Global.StringEqualsIgnoreCase(part, "State")) {
                    if (!included) {
                        result = GetFactory()._P0A(0);
                    } else if (CurrentCertificate.NativeCertificate.Extensions.ExtendedKeyUsage.Critical) {
                        result = GetFactory()._P0A(1);
                    } else {
                        result = GetFactory()._P0A(2);
                    }
                } else if (included) {
                    if (SBStrUtils.__Global.StringEqualsIgnoreCase(part, "Value")) {
                        result = GetFactory()._wQA(SBBufferUtils.__Global.BinaryToString(CurrentCertificate.NativeCertificate.Extensions.ExtendedKeyUsage.Value));
                    } else {
                        // For example, ServerAuthentication plus ClientAuthentication gives 512 |
                        // 1024 = 1536. No purpose set gives 0, and SetExtensionValue unpacks the
                        // same layout.
                        number = 0;
                        if (CurrentCertificate.NativeCertificate.Extensions.ExtendedKeyUsage.ServerAuthentication) {
                            number |= 512;
                        }
                        if (CurrentCertificate.NativeCertificate.Extensions.ExtendedKeyUsage.ClientAuthentication) {
                            number |= 1024;
                        }
                        if (CurrentCertificate.NativeCertificate.Extensions.ExtendedKeyUsage.CodeSigning) {
                            number |= 2048;
                        }
                        if (CurrentCertificate.NativeCertificate.Extensions.ExtendedKeyUsage.EmailProtection) {
                            number |= 4096;
                        }
                        if (CurrentCertificate.NativeCertificate.Extensions.ExtendedKeyUsage.TimeStamping) {
                            number |= 8192;
                        }
                        if (CurrentCertificate.NativeCertificate.Extensions.ExtendedKeyUsage.OCSPSigning) {
                            number |= 16384;
                        }
                        if (CurrentCertificate.NativeCertificate.Extensions.ExtendedKeyUsage.SmartCardLogon) {
                            number |= 32768;
                        }
                        if (CurrentCertificate.NativeCertificate.Extensions.ExtendedKeyUsage.KeyPurposeClientAuth) {
                            number |= 65536;
                        }
                        if (CurrentCertificate.NativeCertificate.Extensions.ExtendedKeyUsage.KeyPurposeKDC) {
                            number |= 131072;
                        }
                        result = GetFactory()._P0A(number);
                    }
                } else {
                    result = "";
                }
            } else if (SBStrUtils.__Global.StringEqualsIgnoreCase(name, "AuthInfoAccess")) {
                included = SecureBlackboxConstants.IsFlagSubset(8192, CurrentCertificate.NativeCertificate.Extensions.Included);
                if (SBStrUtils.__Global.StringEqualsIgnoreCase(part, "State")) {
                    if (!included) {
                        result = GetFactory()._P0A(0);
                    } else if (CurrentCertificate.NativeCertificate.Extensions.AuthorityInformationAccess.Critical) {
                        result = GetFactory()._P0A(1);
                    } else {
                        result = GetFactory()._P0A(2);
                    }
                } else if (SBStrUtils.__Global.StringEqualsIgnoreCase(part, "Count")) {
                    if (included) {
                        result = GetFactory()._P0A(CurrentCertificate.NativeCertificate.Extensions.AuthorityInformationAccess.Count);
                    } else {
                        result = GetFactory()._P0A(0);
                    }
                } else if (included) {
                    if (SBStrUtils.__Global.StringEqualsIgnoreCase(part, "Value")) {
                        result = GetFactory()._wQA(SBBufferUtils.__Global.BinaryToString(CurrentCertificate.NativeCertificate.Extensions.AuthorityInformationAccess.Value));
                    } else {
                        try {
                            index = ErrorUtils._aSb(part);
                            if (index >= CurrentCertificate.NativeCertificate.Extensions.AuthorityInformationAccess.Count) {
                                ErrorUtils._iGc(1048577, "Property index out of bound");
                            }
                            name = SBStrUtils.__Global.StringSubstring(name, 14);
                            if (SBStrUtils.__Global.StringEqualsIgnoreCase(name, "Method")) {
                                result = GetFactory()._wQA(SBStrUtils.__Global.OIDToStr(CurrentCertificate.NativeCertificate.Extensions.AuthorityInformationAccess[index].AccessMethod));
                            } else if (SBStrUtils.__Global.StringEqualsIgnoreCase(name, "Location")) {
                                result = GetFactory()._wQA(AlgorithmMapper.GetGeneralName(CurrentCertificate.NativeCertificate.Extensions.AuthorityInformationAccess[index].AccessLocation));
                            } else {
                                ErrorUtils._iGc(1048577, "Invalid extension name");
                            }
                        } catch (System.Exception) {
                            ErrorUtils._iGc(1048577, "Invalid extension name");
                        }
                    }
                } else {
                    result = "";
                }
            } else if (SBStrUtils.__Global.StringEqualsIgnoreCase(name, "NetscapeCertType")) {
                included = SecureBlackboxConstants.IsFlagSubset(16384, CurrentCertificate.NativeCertificate.Extensions.Included);
                if (SBStrUtils.__Global.StringEqualsIgnoreCase(part, "State")) {
                    if (!included) {
                        result = GetFactory()._P0A(0);
                    } else if (CurrentCertificate.NativeCertificate.Extensions.NetscapeCertType.Critical) {
                        result = GetFactory()._P0A(1);
                    } else {
                        result = GetFactory()._P0A(2);
                    }
                } else if (included) {
                    if (SBStrUtils.__Global.StringEqualsIgnoreCase(part, "Value")) {
                        result = GetFactory()._wQA(SBBufferUtils.__Global.BinaryToString(CurrentCertificate.NativeCertificate.Extensions.NetscapeCertType.Value));
                    } else {
                        // For example, a CertType with mask bits 1 and 4 set reads as 5.
                        // SetExtensionValue performs the reverse copy.
                        number = 0;
                        if (SecureBlackboxConstants.IsMaskSet(1, CurrentCertificate.NativeCertificate.Extensions.NetscapeCertType.CertType)) {
                            number |= 1 << 0;
                        }
                        if (SecureBlackboxConstants.IsMaskSet(2, CurrentCertificate.NativeCertificate.Extensions.NetscapeCertType.CertType)) {
                            number |= 1 << 1;
                        }
                        if (SecureBlackboxConstants.IsMaskSet(4, CurrentCertificate.NativeCertificate.Extensions.NetscapeCertType.CertType)) {
                            number |= 1 << 2;
                        }
                        if (SecureBlackboxConstants.IsMaskSet(8, CurrentCertificate.NativeCertificate.Extensions.NetscapeCertType.CertType)) {
                            number |= 1 << 3;
                        }
                        if (SecureBlackboxConstants.IsMaskSet(16, CurrentCertificate.NativeCertificate.Extensions.NetscapeCertType.CertType)) {
                            number |= 1 << 4;
                        }
                        if (SecureBlackboxConstants.IsMaskSet(32, CurrentCertificate.NativeCertificate.Extensions.NetscapeCertType.CertType)) {
                            number |= 1 << 5;
                        }
                        if (SecureBlackboxConstants.IsMaskSet(64, CurrentCertificate.NativeCertificate.Extensions.NetscapeCertType.CertType)) {
                            number |= 1 << 6;
                        }
                        result = GetFactory()._P0A(number);
                    }
                } else {
                    result = "";
                }
            } else if (SBStrUtils.__Global.StringEqualsIgnoreCase(name, "NetscapeComment")) {
                included = SecureBlackboxConstants.IsFlagSubset(2097152, CurrentCertificate.NativeCertificate.Extensions.Included);
                if (SBStrUtils.__Global.StringEqualsIgnoreCase(part, "State")) {
                    if (!included) {
                        result = GetFactory()._P0A(0);
                    } else if (CurrentCertificate.NativeCertificate.Extensions.NetscapeComment.Critical) {
                        result = GetFactory()._P0A(1);
                    } else {
                        result = GetFactory()._P0A(2);
                    }
                } else if (included) {
                    if (SBStrUtils.__Global.StringEqualsIgnoreCase(part, "Value")) {
                        result = GetFactory()._wQA(SBBufferUtils.__Global.BinaryToString(CurrentCertificate.NativeCertificate.Extensions.NetscapeComment.Value));
                    } else {
                        result = GetFactory()._wQA(CurrentCertificate.NativeCertificate.Extensions.NetscapeComment.Content);
                    }
                } else {
                    result = "";
                }
            } else if (SBStrUtils.__Global.StringEqualsIgnoreCase(name, "NetscapeBaseURL")) {
                included = SecureBlackboxConstants.IsFlagSubset(32768, CurrentCertificate.NativeCertificate.Extensions.Included);
                if (SBStrUtils.__Global.StringEqualsIgnoreCase(part, "State")) {
                    if (!included) {
                        result = GetFactory()._P0A(0);
                    } else if (CurrentCertificate.NativeCertificate.Extensions.NetscapeBaseURL.Critical) {
                        result = GetFactory()._P0A(1);
                    } else {
                        result = GetFactory()._P0A(2);
                    }
                } else if (included) {
                    if (SBStrUtils.__Global.StringEqualsIgnoreCase(part, "Value")) {
                        result = GetFactory()._wQA(SBBufferUtils.__Global.BinaryToString(CurrentCertificate.NativeCertificate.Extensions.NetscapeBaseURL.Value));
                    } else {
                        result = GetFactory()._wQA(CurrentCertificate.NativeCertificate.Extensions.NetscapeBaseURL.Content);
                    }
                } else {
                    result = "";
                }
            } else if (SBStrUtils.__Global.StringEqualsIgnoreCase(name, "NetscapeRevokeURL")) {
                included = SecureBlackboxConstants.IsFlagSubset(65536, CurrentCertificate.NativeCertificate.Extensions.Included);
                if (SBStrUtils.__Global.StringEqualsIgnoreCase(part, "State")) {
                    if (!included) {
                        result = GetFactory()._P0A(0);
                    } else if (CurrentCertificate.NativeCertificate.Extensions.NetscapeRevokeURL.Critical) {
                        result = GetFactory()._P0A(1);
                    } else {
                        result = GetFactory()._P0A(2);
                    }
                } else if (included) {
                    if (SBStrUtils.__Global.StringEqualsIgnoreCase(part, "Value")) {
                        result = GetFactory()._wQA(SBBufferUtils.__Global.BinaryToString(CurrentCertificate.NativeCertificate.Extensions.NetscapeRevokeURL.Value));
                    } else {
                        result = GetFactory()._wQA(CurrentCertificate.NativeCertificate.Extensions.NetscapeRevokeURL.Content);
                    }
                } else {
                    result = "";
                }
            } else if (SBStrUtils.__Global.StringEqualsIgnoreCase(name, "NetscapeCARevokeURL")) {
                included = SecureBlackboxConstants.IsFlagSubset(131072, CurrentCertificate.NativeCertificate.Extensions.Included);
                if (SBStrUtils.__Global.StringEqualsIgnoreCase(part, "State")) {
                    if (!included) {
                        result = GetFactory()._P0A(0);
                    } else if (CurrentCertificate.NativeCertificate.Extensions.NetscapeCARevokeURL.Critical) {
                        result = GetFactory()._P0A(1);
                    } else {
                        result = GetFactory()._P0A(2);
                    }
                } else if (included) {
                    if (SBStrUtils.__Global.StringEqualsIgnoreCase(part, "Value")) {
                        result = GetFactory()._wQA(SBBufferUtils.__Global.BinaryToString(CurrentCertificate.NativeCertificate.Extensions.NetscapeCARevokeURL.Value));
                    } else {
                        result = GetFactory()._wQA(CurrentCertificate.NativeCertificate.Extensions.NetscapeCARevokeURL.Content);
                    }
                } else {
                    result = "";
                }
            } else if (SBStrUtils.__Global.StringEqualsIgnoreCase(name, "NetscapeRenewalURL")) {
                included = SecureBlackboxConstants.IsFlagSubset(262144, CurrentCertificate.NativeCertificate.Extensions.Included);
                if (SBStrUtils.__Global.StringEqualsIgnoreCase(part, "State")) {
                    if (!included) {
                        result = GetFactory()._P0A(0);
                    } else if (CurrentCertificate.NativeCertificate.Extensions.NetscapeRenewalURL.Critical) {
                        result = GetFactory()._P0A(1);
                    } else {
                        result = GetFactory()._P0A(2);
                    }
                } else if (included) {
                    if (SBStrUtils.__Global.StringEqualsIgnoreCase(part, "Value")) {
                        result = GetFactory()._wQA(SBBufferUtils.__Global.BinaryToString(CurrentCertificate.NativeCertificate.Extensions.NetscapeRenewalURL.Value));
                    } else {
                        result = GetFactory()._wQA(CurrentCertificate.NativeCertificate.Extensions.NetscapeRenewalURL.Content);
                    }
                } else {
                    result = "";
                }
            } else if (SBStrUtils.__Global.StringEqualsIgnoreCase(name, "NetscapeCAPolicy")) {
                included = SecureBlackboxConstants.IsFlagSubset(524288, CurrentCertificate.NativeCertificate.Extensions.Included);
                if (SBStrUtils.__Global.StringEqualsIgnoreCase(part, "State")) {
                    if (!included) {
                        result = GetFactory()._P0A(0);
                    } else if (CurrentCertificate.NativeCertificate.Extensions.NetscapeCAPolicy.Critical) {
                        result = GetFactory()._P0A(1);
                    } else {
                        result = GetFactory()._P0A(2);
                    }
                } else if (included) {
                    if (SBStrUtils.__Global.StringEqualsIgnoreCase(part, "Value")) {
                        result = GetFactory()._wQA(SBBufferUtils.__Global.BinaryToString(CurrentCertificate.NativeCertificate.Extensions.NetscapeCAPolicy.Value));
                    } else {
                        result = GetFactory()._wQA(CurrentCertificate.NativeCertificate.Extensions.NetscapeCAPolicy.Content);
                    }
                } else {
                    result = "";
                }
            } else if (SBStrUtils.__Global.StringEqualsIgnoreCase(name, "NetscapeServerName")) {
                included = SecureBlackboxConstants.IsFlagSubset(1048576, CurrentCertificate.NativeCertificate.Extensions.Included);
                if (SBStrUtils.__Global.StringEqualsIgnoreCase(part, "State")) {
                    if (!included) {
                        result = GetFactory()._P0A(0);
                    } else if (CurrentCertificate.NativeCertificate.Extensions.NetscapeServerName.Critical) {
                        result = GetFactory()._P0A(1);
                    } else {
                        result = GetFactory()._P0A(2);
                    }
                } else if (included) {
                    if (SBStrUtils.__Global.StringEqualsIgnoreCase(part, "Value")) {
                        result = GetFactory()._wQA(SBBufferUtils.__Global.BinaryToString(CurrentCertificate.NativeCertificate.Extensions.NetscapeServerName.Value));
                    } else {
                        result = GetFactory()._wQA(CurrentCertificate.NativeCertificate.Extensions.NetscapeServerName.Content);
                    }
                } else {
                    result = "";
                }
            } else if (SBStrUtils.__Global.StringEqualsIgnoreCase(name, "CommonName")) {
                included = SecureBlackboxConstants.IsFlagSubset(4194304, CurrentCertificate.NativeCertificate.Extensions.Included);
                if (SBStrUtils.__Global.StringEqualsIgnoreCase(part, "State")) {
                    if (!included) {
                        result = GetFactory()._P0A(0);
                    } else if (CurrentCertificate.NativeCertificate.Extensions.CommonName.Critical) {
                        result = GetFactory()._P0A(1);
                    } else {
                        result = GetFactory()._P0A(2);
                    }
                } else if (included) {
                    if (SBStrUtils.__Global.StringEqualsIgnoreCase(part, "Value")) {
                        result = GetFactory()._wQA(SBBufferUtils.__Global.BinaryToString(CurrentCertificate.NativeCertificate.Extensions.CommonName.Value));
                    } else {
                        result = GetFactory()._wQA(CurrentCertificate.NativeCertificate.Extensions.CommonName.Content);
                    }
                } else {
                    result = "";
                }
            } else if (SBStrUtils.__Global.StringStartsWith(name, "SubjDirAttr", true)) {
                included = SecureBlackboxConstants.IsFlagSubset(8388608, CurrentCertificate.NativeCertificate.Extensions.Included);
                if (SBStrUtils.__Global.StringEqualsIgnoreCase(part, "State")) {
                    if (!included) {
                        result = GetFactory()._P0A(0);
                    } else if (CurrentCertificate.NativeCertificate.Extensions.SubjectDirectoryAttributes.Critical) {
                        result = GetFactory()._P0A(1);
                    } else {
                        result = GetFactory()._P0A(2);
                    }
                } else if (SBStrUtils.__Global.StringEqualsIgnoreCase(part, "Count")) {
                    if (included) {
                        result = GetFactory()._P0A(CurrentCertificate.NativeCertificate.Extensions.SubjectDirectoryAttributes.Attributes.Count);
                    } else {
                        result = GetFactory()._P0A(0);
                    }
                } else if (included) {
                    if (SBStrUtils.__Global.StringEqualsIgnoreCase(part, "Value")) {
                        result = GetFactory()._wQA(SBBufferUtils.__Global.BinaryToString(CurrentCertificate.NativeCertificate.Extensions.SubjectDirectoryAttributes.Value));
                    } else {
                        try {
                            index = ErrorUtils._aSb(part);
                            if (index >= CurrentCertificate.NativeCertificate.Extensions.SubjectDirectoryAttributes.Attributes.Count) {
                                ErrorUtils._iGc(1048577, "Property index out of bound");
                            }
                            // Strips the 11-character "SubjDirAttr", leaving Name or Value.
                            name = SBStrUtils.__Global.StringSubstring(name, 11);
                            if (SBStrUtils.__Global.StringEqualsIgnoreCase(name, "Name")) {
                                result = GetFactory()._wQA(SBStrUtils.__Global.OIDToStr(CurrentCertificate.NativeCertificate.Extensions.SubjectDirectoryAttributes.Attributes[index]));
                            } else if (SBStrUtils.__Global.StringEqualsIgnoreCase(name, "Value")) {
                                // Only the first value of the attribute is returned. An attribute
                                // with no values reads as an empty string, not as an error.
                                if (CurrentCertificate.NativeCertificate.Extensions.SubjectDirectoryAttributes.Attributes.Values[index].Count > 0) {
                                    result = GetFactory()._wQA(SBBufferUtils.__Global.BinaryToString(CurrentCertificate.NativeCertificate.Extensions.SubjectDirectoryAttributes.Attributes.Values[index][0]));
                                } else {
                                    result = "";
                                }
                            } else {
                                ErrorUtils._iGc(1048577, "Invalid extension name");
                            }
                        } catch (System.Exception) {
                            ErrorUtils._iGc(1048577, "Invalid extension name");
                        }
                    }
                } else {
                    result = "";
                }
            } else if (SBStrUtils.__Global.StringEqualsIgnoreCase(name, "OCSPNoCheck")) {
                included = SecureBlackboxConstants.IsFlagSubset(16777216, CurrentCertificate.NativeCertificate.Extensions.Included);
                if (SBStrUtils.__Global.StringEqualsIgnoreCase(part, "State")) {
                    if (!included) {
                        result = GetFactory()._P0A(0);
                    } else if (CurrentCertificate.NativeCertificate.Extensions.OCSPNoCheck.Critical) {
                        result = GetFactory()._P0A(1);
                    } else {
                        result = GetFactory()._P0A(2);
                    }
                } else if (included) {
                    if (SBStrUtils.__Global.StringEqualsIgnoreCase(part, "Value")) {
                        result = GetFactory()._wQA(SBBufferUtils.__Global.BinaryToString(CurrentCertificate.NativeCertificate.Extensions.OCSPNoCheck.Value));
                    } else {
                        result = GetFactory()._rsB(true);
                    }
                } else {
                    result = GetFactory()._rsB(false);
                }
            } else if (SBStrUtils.__Global.StringStartsWith(name, "QualifiedStatement", true)) {
                included = SecureBlackboxConstants.IsFlagSubset(33554432, CurrentCertificate.NativeCertificate.Extensions.Included);
                if (SBStrUtils.__Global.StringEqualsIgnoreCase(part, "State")) {
                    if (!included) {
                        result = GetFactory()._P0A(0);
                    } else if (CurrentCertificate.NativeCertificate.Extensions.QualifiedStatements.Critical) {
                        result = GetFactory()._P0A(1);
                    } else {
                        result = GetFactory()._P0A(2);
                    }
                } else if (included) {
                    if (SBStrUtils.__Global.StringEqualsIgnoreCase(part, "Value")) {
                        result = GetFactory()._wQA(SBBufferUtils.__Global.BinaryToString(CurrentCertificate.NativeCertificate.Extensions.QualifiedStatements.Value));
                    } else {
                        name = SBStrUtils.__Global.StringSubstring(name, 18);
                        if (SBStrUtils.__Global.StringEqualsIgnoreCase(name, "Compliance")) {
                            // Compliance and SSCD are booleans returned through _rsB. LimitAmount,
                            // LimitExponent and RetentionPeriod are integers returned through
                            // _P0A.
                            result = GetFactory()._rsB(CurrentCertificate.NativeCertificate.Extensions.QualifiedStatements.EuQcCompliance);
                        } else if (SBStrUtils.__Global.StringEqualsIgnoreCase(name, "LimitCurrency")) {
                            result = GetFactory()._wQA(CurrentCertificate.NativeCertificate.Extensions.QualifiedStatements.EuQcLimitValueCurrency);
                        } else if (SBStrUtils.__Global.StringEqualsIgnoreCase(name, "LimitAmount")) {
                            result = GetFactory()._P0A(CurrentCertificate.NativeCertificate.Extensions.QualifiedStatements.EuQcLimitValueAmount);
                        } else if (SBStrUtils.__Global.StringEqualsIgnoreCase(name, "LimitExponent")) {
                            result = GetFactory()._P0A(CurrentCertificate.NativeCertificate.Extensions.QualifiedStatements.EuQcLimitValueExponent);
                        } else if (SBStrUtils.__Global.StringEqualsIgnoreCase(name, "RetentionPeriod")) {
                            result = GetFactory()._P0A(CurrentCertificate.NativeCertificate.Extensions.QualifiedStatements.EuQcRetentionPeriod);
                        } else if (SBStrUtils.__Global.StringEqualsIgnoreCase(name, "SSCD")) {
                            result = GetFactory()._rsB(CurrentCertificate.NativeCertificate.Extensions.QualifiedStatements.EuQcSSCD);
                        } else if (SBStrUtils.__Global.StringEqualsIgnoreCase(name, "PdsLocations")) {
                            // Entries are joined with ';'; for example, two locations read as
                            // "loc0;loc1". An empty list gives an empty string passed through
                            // _wQA.
                            if (CurrentCertificate.NativeCertificate.Extensions.QualifiedStatements.EuQcPdsLocations.Count > 0) {
                                joined = CurrentCertificate.NativeCertificate.Extensions.QualifiedStatements.EuQcPdsLocations[0];
                                last = CurrentCertificate.NativeCertificate.Extensions.QualifiedStatements.EuQcPdsLocations.Count - 1;
                                qualifier = 1;
                                if (qualifier <= last) {
                                    last++;
                                    do {
                                        joined = string.Concat(joined, ";", CurrentCertificate.NativeCertificate.Extensions.QualifiedStatements.EuQcPdsLocations[qualifier]);
                                        qualifier++;
                                    } while (qualifier != last);
                                }
                                result = GetFactory()._wQA(joined);
                            } else {
                                result = GetFactory()._wQA("");
                            }
                        } else if (SBStrUtils.__Global.StringEqualsIgnoreCase(name, "CertTypes") || SBStrUtils.__Global.StringEqualsIgnoreCase(name, "Types")) {
                            // CertTypes and Types are two names for the same list. Entries are
                            // returned as stored, so the keywords esign, eseal and web, which
                            // writes turn into OID strings, read back as those OID strings.
                            if (CurrentCertificate.NativeCertificate.Extensions.QualifiedStatements.EuQcCertTypes.Count > 0) {
                                joined = CurrentCertificate.NativeCertificate.Extensions.QualifiedStatements.EuQcCertTypes[0];
                                last = CurrentCertificate.NativeCertificate.Extensions.QualifiedStatements.EuQcCertTypes.Count - 1;
                                qualifier = 1;
                                if (qualifier <= last) {
                                    last++;
                                    do {
                                        joined = string.Concat(joined, ";", CurrentCertificate.NativeCertificate.Extensions.QualifiedStatements.EuQcCertTypes[qualifier]);
                                        qualifier++;
                                    } while (qualifier != last);
                                }
                                result = GetFactory()._wQA(joined);
                            } else {
                                result = GetFactory()._wQA("");
                            }
                        } else if (SBStrUtils.__Global.StringEqualsIgnoreCase(name, "Legislations")) {
                            if (CurrentCertificate.NativeCertificate.Extensions.QualifiedStatements.EuQcLegislations.Count > 0) {
                                joined = CurrentCertificate.NativeCertificate.Extensions.QualifiedStatements.EuQcLegislations[0];
                                last = CurrentCertificate.NativeCertificate.Extensions.QualifiedStatements.EuQcLegislations.Count - 1;
                                qualifier = 1;
                                if (qualifier <= last) {
                                    last++;
                                    do {
                                        joined = string.Concat(joined, ";", CurrentCertificate.NativeCertificate.Extensions.QualifiedStatements.EuQcLegislations[qualifier]);
                                        qualifier++;
                                    } while (qualifier != last);
                                }
                                result = GetFactory()._wQA(joined);
                            } else {
                                result = GetFactory()._wQA("");
                            }
                        } else if (SBStrUtils.__Global.StringEqualsIgnoreCase(name, "TrConformity")) {
                            result = GetFactory()._wQA(CurrentCertificate.NativeCertificate.Extensions.QualifiedStatements.TrQcConformity);
                        } else if (SBStrUtils.__Global.StringEqualsIgnoreCase(name, "CustomCount")) {
                            // CustomCount is the number of other statements, which CustomID and
                            // CustomInfo index.
                            result = GetFactory()._P0A(CurrentCertificate.NativeCertificate.Extensions.QualifiedStatements.OtherCount);
                        } else if (SBStrUtils.__Global.StringEqualsIgnoreCase(name, "CustomID")) {
                            // Unlike the other indexed reads, this check rejects a negative index
                            // as well as one at or above OtherCount.
                            index = (int)ErrorUtils._2Ic(part, -1L);
                            if (index < 0 || index >= CurrentCertificate.NativeCertificate.Extensions.QualifiedStatements.OtherCount) {
                                ErrorUtils._iGc(1048577, "Property index out of bound");
                            }
                            result = GetFactory()._wQA(SBStrUtils.__Global.OIDToStr(CurrentCertificate.NativeCertificate.Extensions.QualifiedStatements[index].StatementId));
                        } else if (SBStrUtils.__Global.StringEqualsIgnoreCase(name, "CustomInfo")) {
                            index = (int)ErrorUtils._2Ic(part, -1L);
                            if (index < 0 || index >= CurrentCertificate.NativeCertificate.Extensions.QualifiedStatements.OtherCount) {
                                ErrorUtils._iGc(1048577, "Property index out of bound");
                            }
                            // StatementInfo may be null; the length passed is then 0.
                            result = GetFactory()._wQA(SBBufferUtils.__Global.BinaryToString(CurrentCertificate.NativeCertificate.Extensions.QualifiedStatements[index].StatementInfo, 0, CurrentCertificate.NativeCertificate.Extensions.QualifiedStatements[index].StatementInfo == null ? 0 : CurrentCertificate.NativeCertificate.Extensions.QualifiedStatements[index].StatementInfo.Length));
                        } else {
                            ErrorUtils._iGc(1048577, "Invalid extension name");
                        }
                    }
                } else {
                    result = "";
                }
            } else {
                // Names that match no branch above end here, including prefixes of the recognised
                // names.
                ErrorUtils._iGc(1048577, "Invalid extension name");
            }
            return result;
        }
        /// <summary>
        /// Writes one field of one extension of CurrentCertificate, using the same Name[Part]
        /// addressing as GetExtensionValue. "Value" stores raw extension bytes converted from the
        /// text by ErrorUtils._rtc. "State" 0 clears the Included bit and returns at once, while 1
        /// and 2 set criticality. Other parts write decoded fields; list fields append an entry
        /// when the part is empty and overwrite entry i when it is a number. Each branch then
        /// recomputes the Included bit from the decoded content, so writing empty or zero values
        /// drops the extension.
        /// </summary>
        protected internal void SetExtensionValue(string fullName, string value) {
            int loop, index, qualifier, number, previousCount;
            bool included;
            string[] parts;
            int certType;
            string name;
            string part = null;
            int last;
            if (CurrentCertificate == null) {
                ErrorUtils._iGc(1048578, "No certificate provided");
            }
            // Starts at 0 so that index has a value on paths where conversion of the part inside a
            // try block does not assign it.
            index = 0;
            // SetSetting has already stripped the "Ext" prefix.
            name = SplitExtensionName(fullName, ref part);
            // The three names share bit 1. A plain write of AuthKeyId or AuthCertSerial replaces
            // bytes, while AuthCertIssuer appends or overwrites a general name.
            if (SBStrUtils.__Global.StringEqualsIgnoreCase(name, "AuthKeyId") || SBStrUtils.__Global.StringEqualsIgnoreCase(name, "AuthCertIssuer") || SBStrUtils.__Global.StringEqualsIgnoreCase(name, "AuthCertSerial")) {
                if (SBStrUtils.__Global.StringEqualsIgnoreCase(part, "Value")) {
                    CurrentCertificate.NativeCertificate.Extensions.AuthorityKeyIdentifier.Value = ErrorUtils._rtc(value);
                } else if (SBStrUtils.__Global.StringEqualsIgnoreCase(part, "State")) {
                    // Only 0, 1 and 2 are acted on. Other numbers fall out of the switch and
                    // change nothing before the recompute below.
                    try {
                        number = ErrorUtils._aSb(value);
                        switch (number) {
                            case 0:
                                // Returns at once so that the content test below cannot set the
                                // bit again from fields that still hold data.
                                SecureBlackboxConstants.SetExtensionIncluded(CurrentCertificate.NativeCertificate.Extensions, 1, false);
                                return;
                            case 1:
                                // 1 and 2 only change criticality. The content test after the
                                // branch still decides whether the extension stays included, so
                                // State 1 on an empty extension leaves it excluded.
                                CurrentCertificate.NativeCertificate.Extensions.AuthorityKeyIdentifier.Critical = true;
                                break;
                            case 2:
                                CurrentCertificate.NativeCertificate.Extensions.AuthorityKeyIdentifier.Critical = false;
                                break;
                        }
                    } catch (System.Exception) {
                        ErrorUtils._iGc(1048577, "Invalid extension name");
                    }
                } else if (SBStrUtils.__Global.StringEqualsIgnoreCase(name, "AuthKeyId")) {
                    CurrentCertificate.NativeCertificate.Extensions.AuthorityKeyIdentifier.KeyIdentifier = ErrorUtils._rtc(value);
                } else if (SBStrUtils.__Global.StringEqualsIgnoreCase(name, "AuthCertIssuer")) {
                    // Remembered so that a failed SetGeneralName can remove the entry that Add
                    // just appended. Overwriting an existing entry does not grow the count, so a
                    // failure then removes nothing.
                    previousCount = CurrentCertificate.NativeCertificate.Extensions.AuthorityKeyIdentifier.AuthorityCertIssuer.Count;
                    if (SBStrUtils.__Global.StringIsEmpty(part)) {
                        // An empty part appends a new general name; three writes of
                        // "AuthCertIssuer" build a three-entry list.
                        index = CurrentCertificate.NativeCertificate.Extensions.AuthorityKeyIdentifier.AuthorityCertIssuer.Add();
                    } else {
                        try {
                            // A numeric part overwrites an existing issuer name. Indexes at or
                            // beyond Count are reported, as are conversion failures.
                            index = ErrorUtils._aSb(part);
                            if (index >= CurrentCertificate.NativeCertificate.Extensions.AuthorityKeyIdentifier.AuthorityCertIssuer.Count) {
                                ErrorUtils._iGc(1048577, "Property index out of bound");
                            }
                        } catch (System.Exception) {
                            ErrorUtils._iGc(1048577, "Invalid extension name");
                        }
                    }
                    try {
                        AlgorithmMapper.SetGeneralName(CurrentCertificate.NativeCertificate.Extensions.AuthorityKeyIdentifier.AuthorityCertIssuer[index], value);
                    } catch (System.Exception) {
                        // Removes the last entry only when the count grew during this call, which
                        // undoes the append from the empty-part case.
                        if (CurrentCertificate.NativeCertificate.Extensions.AuthorityKeyIdentifier.AuthorityCertIssuer.Count > previousCount) {
                            CurrentCertificate.NativeCertificate.Extensions.AuthorityKeyIdentifier.AuthorityCertIssuer.Remove(CurrentCertificate.NativeCertificate.Extensions.AuthorityKeyIdentifier.AuthorityCertIssuer.Count - 1);
                        }
                        ErrorUtils._iGc(1048577, "Invalid extension value");
                    }
                } else if (SBStrUtils.__Global.StringEqualsIgnoreCase(name, "AuthCertSerial")) {
                    CurrentCertificate.NativeCertificate.Extensions.AuthorityKeyIdentifier.AuthorityCertSerial = ErrorUtils._rtc(value);
                }
                byte[] keyId = CurrentCertificate.NativeCertificate.Extensions.AuthorityKeyIdentifier.KeyIdentifier;
                byte[] serial = CurrentCertificate.NativeCertificate.Extensions.AuthorityKeyIdentifier.AuthorityCertSerial;
                // The extension stays included while any of the key identifier, the issuer list or
                // the serial is non-empty. Clearing all three removes it.
                included = (keyId != null && keyId.Length > 0) || CurrentCertificate.NativeCertificate.Extensions.AuthorityKeyIdentifier.AuthorityCertIssuer.Count > 0 || (serial != null && serial.Length > 0);
                SecureBlackboxConstants.SetExtensionIncluded(CurrentCertificate.NativeCertificate.Extensions, 1, included);
            } else if (SBStrUtils.__Global.StringEqualsIgnoreCase(name, "SubjKeyId")) {
                if (SBStrUtils.__Global.StringEqualsIgnoreCase(part, "Value")) {
                    CurrentCertificate.NativeCertificate.Extensions.SubjectKeyIdentifier.Value = ErrorUtils._rtc(value);
                } else if (SBStrUtils.__Global.StringEqualsIgnoreCase(part, "State")) {
                    try {
                        number = ErrorUtils._aSb(value);
                        switch (number) {
                            case 0:
                                SecureBlackboxConstants.SetExtensionIncluded(CurrentCertificate.NativeCertificate.Extensions, 2, false);
                                return;
                            case 1:
                                CurrentCertificate.NativeCertificate.Extensions.SubjectKeyIdentifier.Critical = true;
                                break;
                            case 2:
                                CurrentCertificate.NativeCertificate.Extensions.SubjectKeyIdentifier.Critical = false;
                                break;
                        }
                    } catch (System.Exception) {
                        ErrorUtils._iGc(1048577, "Invalid extension name");
                    }
                } else {
                    // Any part other than Value and State, including none, replaces the key
                    // identifier bytes.
                    CurrentCertificate.NativeCertificate.Extensions.SubjectKeyIdentifier.KeyIdentifier = ErrorUtils._rtc(value);
                }
                byte[] subjectKeyId = CurrentCertificate.NativeCertificate.Extensions.SubjectKeyIdentifier.KeyIdentifier;
                // The extension is included exactly while the key identifier is non-empty.
                included = subjectKeyId != null && subjectKeyId.Length > 0;
                SecureBlackboxConstants.SetExtensionIncluded(CurrentCertificate.NativeCertificate.Extensions, 2, included);
            } else if (SBStrUtils.__Global.StringEqualsIgnoreCase(name, "KeyUsage")) {
                if (SBStrUtils.__Global.StringEqualsIgnoreCase(part, "Value")) {
                    CurrentCertificate.NativeCertificate.Extensions.KeyUsage.Value = ErrorUtils._rtc(value);
                } else if (SBStrUtils.__Global.StringEqualsIgnoreCase(part, "State")) {
                    try {
                        number = ErrorUtils._aSb(value);
                        switch (number) {
                            case 0:
                                SecureBlackboxConstants.SetExtensionIncluded(CurrentCertificate.NativeCertificate.Extensions, 4, false);
                                return;
                            case 1:
                                CurrentCertificate.NativeCertificate.Extensions.KeyUsage.Critical = true;
                                break;
                            case 2:
                                CurrentCertificate.NativeCertificate.Extensions.KeyUsage.Critical = false;
                                break;
                        }
                    } catch (System.Exception) {
                        ErrorUtils._iGc(1048577, "Invalid extension name");
                    }
                } else {
                    try {
                        // The number uses the packed layout that GetExtensionValue returns. Every
                        // usage is reassigned from its bit, so zero bits clear usages: 33 sets
                        // DigitalSignature and KeyCertSign and clears the other seven.
                        number = ErrorUtils._aSb(value);
                        CurrentCertificate.NativeCertificate.Extensions.KeyUsage.DigitalSignature = SecureBlackboxConstants.HasAllFlags(1, number);
                        CurrentCertificate.NativeCertificate.Extensions.KeyUsage.NonRepudiation = SecureBlackboxConstants.HasAllFlags(2, number);
                        CurrentCertificate.NativeCertificate.Extensions.KeyUsage.KeyEncipherment = SecureBlackboxConstants.HasAllFlags(4, number);
                        CurrentCertificate.NativeCertificate.Extensions.KeyUsage.DataEncipherment = SecureBlackboxConstants.HasAllFlags(8, number);
                        CurrentCertificate.NativeCertificate.Extensions.KeyUsage.KeyAgreement = SecureBlackboxConstants.HasAllFlags(16, number);
                        CurrentCertificate.NativeCertificate.Extensions.KeyUsage.KeyCertSign = SecureBlackboxConstants.HasAllFlags(32, number);
                        CurrentCertificate.NativeCertificate.Extensions.KeyUsage.CRLSign = SecureBlackboxConstants.HasAllFlags(64, number);
                        CurrentCertificate.NativeCertificate.Extensions.KeyUsage.EncipherOnly = SecureBlackboxConstants.HasAllFlags(128, number);
                        CurrentCertificate.NativeCertificate.Extensions.KeyUsage.DecipherOnly = SecureBlackboxConstants.HasAllFlags(256, number);
                    } catch (System.Exception) {
                        ErrorUtils._iGc(1048577, "Invalid extension value");
                    }
                }
                // Included while at least one usage is set. Writing 0 removes the extension.
                included = (CurrentCertificate.NativeCertificate.Extensions.KeyUsage.DigitalSignature || CurrentCertificate.NativeCertificate.Extensions.KeyUsage.NonRepudiation || CurrentCertificate.NativeCertificate.Extensions.KeyUsage.KeyEncipherment || CurrentCertificate.NativeCertificate.Extensions.KeyUsage.DataEncipherment || CurrentCertificate.NativeCertificate.Extensions.KeyUsage.KeyAgreement || CurrentCertificate.NativeCertificate.Extensions.KeyUsage.KeyCertSign || CurrentCertificate.NativeCertificate.Extensions.KeyUsage.CRLSign || CurrentCertificate.NativeCertificate.Extensions.KeyUsage.EncipherOnly || CurrentCertificate.NativeCertificate.Extensions.KeyUsage.DecipherOnly);
                SecureBlackboxConstants.SetExtensionIncluded(CurrentCertificate.NativeCertificate.Extensions, 4, included);
            } else if (SBStrUtils.__Global.StringStartsWith(name, "PrivKeyValid", true)) {
                if (SBStrUtils.__Global.StringEqualsIgnoreCase(part, "Value")) {
                    CurrentCertificate.NativeCertificate.Extensions.PrivateKeyUsagePeriod.Value = ErrorUtils._rtc(value);
                } else if (SBStrUtils.__Global.StringEqualsIgnoreCase(part, "State")) {
                    try {
                        number = ErrorUtils._aSb(value);
                        switch (number) {
                            case 0:
                                SecureBlackboxConstants.SetExtensionIncluded(CurrentCertificate.NativeCertificate.Extensions, 8, false);
                                return;
                            case 1:
                                CurrentCertificate.NativeCertificate.Extensions.PrivateKeyUsagePeriod.Critical = true;
                                break;
                            case 2:
                                CurrentCertificate.NativeCertificate.Extensions.PrivateKeyUsagePeriod.Critical = false;
                                break;
                        }
                    } catch (System.Exception) {
                        ErrorUtils._iGc(1048577, "Invalid extension name");
                    }
                } else {
                    // Strips the 12-character "PrivKeyValid" prefix, leaving From or To.
                    name = SBStrUtils.__Global.StringSubstring(name, 12);
                    if (SBStrUtils.__Global.StringEqualsIgnoreCase(name, "From")) {
                        // From and To set NotBefore and NotAfter from the text through
                        // ErrorUtils._emA. Any other suffix is reported as an invalid name.
                        CurrentCertificate.NativeCertificate.Extensions.PrivateKeyUsagePeriod.NotBefore = ErrorUtils._emA(value);
                    } else if (SBStrUtils.__Global.StringEqualsIgnoreCase(name, "To")) {
                        CurrentCertificate.NativeCertificate.Extensions.PrivateKeyUsagePeriod.NotAfter = ErrorUtils._emA(value);
                    } else {
                        ErrorUtils._iGc(1048577, "Invalid extension name");
                    }
                }
                // Included while either bound is a non-empty date, so clearing both dates removes
                // the extension.
                included = !SBDateUtils.__Global.IsEmptyDateTime(CurrentCertificate.NativeCertificate.Extensions.PrivateKeyUsagePeriod.NotBefore) || !SBDateUtils.__Global.IsEmptyDateTime(CurrentCertificate.NativeCertificate.Extensions.PrivateKeyUsagePeriod.NotAfter);
                SecureBlackboxConstants.SetExtensionIncluded(CurrentCertificate.NativeCertificate.Extensions, 8, included);
            } else if (SBStrUtils.__Global.StringStartsWith(name, "CertPolicy", true)) {
                if (SBStrUtils.__Global.StringEqualsIgnoreCase(part, "Value")) {
                    CurrentCertificate.NativeCertificate.Extensions.CertificatePolicies.Value = ErrorUtils._rtc(value);
                } else if (SBStrUtils.__Global.StringEqualsIgnoreCase(part, "State")) {
                    try {
                        number = ErrorUtils._aSb(value);
                        switch (number) {
                            case 0:
                                SecureBlackboxConstants.SetExtensionIncluded(CurrentCertificate.NativeCertificate.Extensions, 16, false);
                                return;
                            case 1:
                                CurrentCertificate.NativeCertificate.Extensions.CertificatePolicies.Critical = true;
                                break;
                            case 2:
                                CurrentCertificate.NativeCertificate.Extensions.CertificatePolicies.Critical = false;
                                break;
                        }
                    } catch (System.Exception) {
                        ErrorUtils._iGc(1048577, "Invalid extension name");
                    }
                } else {
                    name = SBStrUtils.__Global.StringSubstring(name, 10);
                    // Only these five field names are accepted. Anything else is reported before
                    // any policy is added.
                    if (SBStrUtils.__Global.StringEqualsIgnoreCase(name, "Id") || SBStrUtils.__Global.StringEqualsIgnoreCase(name, "URI") || SBStrUtils.__Global.StringEqualsIgnoreCase(name, "Org") || SBStrUtils.__Global.StringEqualsIgnoreCase(name, "Text") || SBStrUtils.__Global.StringEqualsIgnoreCase(name, "Numbers")) {
                        // Kept so that the catch below can shrink the policy list back when the
                        // write fails, which undoes an append made for an empty part.
                        previousCount = CurrentCertificate.NativeCertificate.Extensions.CertificatePolicies.Count;
                        if (SBStrUtils.__Global.StringIsEmpty(part)) {
                            // An empty part appends a new policy by growing Count. With 2
                            // policies, index becomes 2 and Count becomes 3.
                            index = CurrentCertificate.NativeCertificate.Extensions.CertificatePolicies.Count;
                            CurrentCertificate.NativeCertificate.Extensions.CertificatePolicies.Count = index + 1;
                        } else {
                            try {
                                // A numeric part selects an existing policy. Indexes at or beyond
                                // Count are reported.
                                index = ErrorUtils._aSb(part);
                                if (index >= CurrentCertificate.NativeCertificate.Extensions.CertificatePolicies.Count) {
                                    ErrorUtils._iGc(1048577, "Property index out of bound");
                                }
                            } catch (System.Exception) {
                                ErrorUtils._iGc(1048577, "Invalid extension name");
                            }
                        }
                        try {
                            if (SBStrUtils.__Global.StringEqualsIgnoreCase(name, "Id")) {
                                CurrentCertificate.NativeCertificate.Extensions.CertificatePolicies[index].PolicyIdentifier = SBStrUtils.__Global.StrToOID(value);
                            } else if (SBStrUtils.__Global.StringEqualsIgnoreCase(name, "URI")) {
                                // URI reuses the first qualifier that already has a CPSURI, so a
                                // second URI write replaces the first URI rather than adding
                                // another.
                                qualifier = -1;
                                last = CurrentCertificate.NativeCertificate.Extensions.CertificatePolicies[index].QualifierCount - 1;
                                loop = 0;
                                if (loop <= last) {
                                    last++;
                                    do {
                                        if (!SBStrUtils.__Global.StringIsEmpty(CurrentCertificate.NativeCertificate.Extensions.CertificatePolicies[index][loop].CPSURI)) {
                                            qualifier = loop;
                                            break;
                                        }
                                        loop++;
                                    } while (loop != last);
                                }
                                // No qualifier has a CPSURI yet, so the qualifier list grows by
                                // one and the new last qualifier receives it. With 1 user-notice
                                // qualifier, for example, qualifier 1 is created.
                                if (qualifier == -1) {
                                    qualifier = CurrentCertificate.NativeCertificate.Extensions.CertificatePolicies[index].QualifierCount;
                                    CurrentCertificate.NativeCertificate.Extensions.CertificatePolicies[index].QualifierCount = qualifier + 1;
                                }
                                CurrentCertificate.NativeCertificate.Extensions.CertificatePolicies[index][qualifier].CPSURI = value;
                            } else if (SBStrUtils.__Global.StringEqualsIgnoreCase(name, "Org") || SBStrUtils.__Global.StringEqualsIgnoreCase(name, "Text") || SBStrUtils.__Global.StringEqualsIgnoreCase(name, "Numbers")) {
                                // Org, Text and Numbers share the first qualifier whose CPSURI is
                                // empty. Writing all three therefore fills one user notice rather
                                // than creating three.
                                qualifier = -1;
                                last = CurrentCertificate.NativeCertificate.Extensions.CertificatePolicies[index].QualifierCount - 1;
                                loop = 0;
                                if (loop <= last) {
                                    last++;
                                    do {
                                        if (SBStrUtils.__Global.StringIsEmpty(CurrentCertificate.NativeCertificate.Extensions.CertificatePolicies[index][loop].CPSURI)) {
                                            qualifier = loop;
                                            break;
                                        }
                                        loop++;
                                    } while (loop != last);
                                }
                                // With no such qualifier, a new one is appended at index
                                // QualifierCount. Its CPSURI is not set, so later Org, Text or
                                // Numbers writes find it again.
                                if (qualifier == -1) {
                                    qualifier = CurrentCertificate.NativeCertificate.Extensions.CertificatePolicies[index].QualifierCount;
                                    CurrentCertificate.NativeCertificate.Extensions.CertificatePolicies[index].QualifierCount = qualifier + 1;
                                }
                                if (SBStrUtils.__Global.StringEqualsIgnoreCase(name, "Org")) {
                                    CurrentCertificate.NativeCertificate.Extensions.CertificatePolicies[index][qualifier].UserNotice.Organization = value;
                                } else if (SBStrUtils.__Global.StringEqualsIgnoreCase(name, "Text")) {
                                    CurrentCertificate.NativeCertificate.Extensions.CertificatePolicies[index][qualifier].UserNotice.ExplicitText = value;
                                } else if (SBStrUtils.__Global.StringEqualsIgnoreCase(name, "Numbers")) {
                                    // Numbers replaces the whole list. The count is reset to 0
                                    // first, then each comma-separated piece is converted and
                                    // appended. A piece whose conversion throws is skipped, and
                                    // the rest are still added.
                                    CurrentCertificate.NativeCertificate.Extensions.CertificatePolicies[index][qualifier].UserNotice.NoticeNumbersCount = 0;
                                    parts = SBStrUtils.__Global.StringSplit(value, ',', true);
                                    if (parts != null) {
                                        for (loop = 0; loop < parts.Length; loop++) {
                                            try {
                                                number = ErrorUtils._aSb(parts[loop]);
                                                // Grows the count first so that the new last slot
                                                // exists, then writes the number into it.
                                                CurrentCertificate.NativeCertificate.Extensions.CertificatePolicies[index][qualifier].UserNotice.NoticeNumbersCount = CurrentCertificate.NativeCertificate.Extensions.CertificatePolicies[index][qualifier].UserNotice.NoticeNumbersCount + 1;
                                                CurrentCertificate.NativeCertificate.Extensions.CertificatePolicies[index][qualifier].UserNotice[CurrentCertificate.NativeCertificate.Extensions.CertificatePolicies[index][qualifier].UserNotice.NoticeNumbersCount - 1] = number;
                                            } catch (System.Exception) {
                                            }
                                        }
                                    }
                                }
                            }
                        } catch (System.Exception) {
                            // Restores the policy count taken before the write, dropping a policy
                            // appended for an empty part. The failure is then reported as an
                            // invalid value.
                            CurrentCertificate.NativeCertificate.Extensions.CertificatePolicies.Count = previousCount;
                            ErrorUtils._iGc(1048577, "Invalid extension value");
                        }
                    } else {
                        ErrorUtils._iGc(1048577, "Invalid extension name");
                    }
                }
                // Included while at least one policy exists.
                included = (CurrentCertificate.NativeCertificate.Extensions.CertificatePolicies.Count > 0);
                SecureBlackboxConstants.SetExtensionIncluded(CurrentCertificate.NativeCertificate.Extensions, 16, included);
            } else if (SBStrUtils.__Global.StringEqualsIgnoreCase(name, "IssuerDomainPolicy") || SBStrUtils.__Global.StringEqualsIgnoreCase(name, "SubjDomainPolicy")) {
                if (SBStrUtils.__Global.StringEqualsIgnoreCase(part, "Value")) {
                    CurrentCertificate.NativeCertificate.Extensions.PolicyMappings.Value = ErrorUtils._rtc(value);
                } else if (SBStrUtils.__Global.StringEqualsIgnoreCase(part, "State")) {
                    try {
                        number = ErrorUtils._aSb(value);
                        switch (number) {
                            case 0:
                                SecureBlackboxConstants.SetExtensionIncluded(CurrentCertificate.NativeCertificate.Extensions, 32, false);
                                return;
                            case 1:
                                CurrentCertificate.NativeCertificate.Extensions.PolicyMappings.Critical = true;
                                break;
                            case 2:
                                CurrentCertificate.NativeCertificate.Extensions.PolicyMappings.Critical = false;
                                break;
                        }
                    } catch (System.Exception) {
                        ErrorUtils._iGc(1048577, "Invalid extension name");
                    }
                } else {
                    // Mapping writes append for an empty part and overwrite for an index. Writing
                    // IssuerDomainPolicy with no part on an empty list creates mapping 0, and
                    // SubjDomainPolicy[0] then fills the other side of the same mapping. Without
                    // the index, a second mapping would be appended instead.
                    previousCount = CurrentCertificate.NativeCertificate.Extensions.PolicyMappings.Count;
                    if (SBStrUtils.__Global.StringIsEmpty(part)) {
                        index = CurrentCertificate.NativeCertificate.Extensions.PolicyMappings.Count;
                        CurrentCertificate.NativeCertificate.Extensions.PolicyMappings.Count = index + 1;
                    } else {
                        try {
                            index = ErrorUtils._aSb(part);
                            if (index >= CurrentCertificate.NativeCertificate.Extensions.PolicyMappings.Count) {
                                ErrorUtils._iGc(1048577, "Property index out of bound");
                            }
                        } catch (System.Exception) {
                            ErrorUtils._iGc(1048577, "Invalid extension name");
                        }
                    }
                    try {
                        if (SBStrUtils.__Global.StringEqualsIgnoreCase(name, "IssuerDomainPolicy")) {
                            // The value is dotted OID text converted with StrToOID. A conversion
                            // failure is caught below, and the count is rolled back.
                            CurrentCertificate.NativeCertificate.Extensions.PolicyMappings[index].IssuerDomainPolicy = SBStrUtils.__Global.StrToOID(value);
                        } else {
                            CurrentCertificate.NativeCertificate.Extensions.PolicyMappings[index].SubjectDomainPolicy = SBStrUtils.__Global.StrToOID(value);
                        }
                    } catch (System.Exception) {
                        CurrentCertificate.NativeCertificate.Extensions.PolicyMappings.Count = previousCount;
                        ErrorUtils._iGc(1048577, "Invalid extension value");
                    }
                }
                // Included while at least one mapping exists.
                included = (CurrentCertificate.NativeCertificate.Extensions.PolicyMappings.Count > 0);
                SecureBlackboxConstants.SetExtensionIncluded(CurrentCertificate.NativeCertificate.Extensions, 32, included);
            } else if (SBStrUtils.__Global.StringEqualsIgnoreCase(name, "SubjAlternativeName")) {
                if (SBStrUtils.__Global.StringEqualsIgnoreCase(part, "Value")) {
                    CurrentCertificate.NativeCertificate.Extensions.SubjectAlternativeName.Value = ErrorUtils._rtc(value);
                } else if (SBStrUtils.__Global.StringEqualsIgnoreCase(part, "State")) {
                    try {
                        number = ErrorUtils._aSb(value);
                        switch (number) {
                            case 0:
                                SecureBlackboxConstants.SetExtensionIncluded(CurrentCertificate.NativeCertificate.Extensions, 64, false);
                                return;
                            case 1:
                                CurrentCertificate.NativeCertificate.Extensions.SubjectAlternativeName.Critical = true;
                                break;
                            case 2:
                                CurrentCertificate.NativeCertificate.Extensions.SubjectAlternativeName.Critical = false;
                                break;
                        }
                    } catch (System.Exception) {
                        ErrorUtils._iGc(1048577, "Invalid extension name");
                    }
                } else {
                    // Same append-or-overwrite flow as AuthCertIssuer, using the subject
                    // alternative name list and bit 64.
                    previousCount = CurrentCertificate.NativeCertificate.Extensions.SubjectAlternativeName.Content.Count;
                    if (SBStrUtils.__Global.StringIsEmpty(part)) {
                        // Add returns the index of the new entry, which SetGeneralName fills
                        // below.
                        index = CurrentCertificate.NativeCertificate.Extensions.SubjectAlternativeName.Content.Add();
                    } else {
                        try {
                            index = ErrorUtils._aSb(part);
                            if (index >= CurrentCertificate.NativeCertificate.Extensions.SubjectAlternativeName.Content.Count) {
                                ErrorUtils._iGc(1048577, "Property index out of bound");
                            }
                        } catch (System.Exception) {
                            ErrorUtils._iGc(1048577, "Invalid extension name");
                        }
                    }
                    try {
                        AlgorithmMapper.SetGeneralName(CurrentCertificate.NativeCertificate.Extensions.SubjectAlternativeName.Content[index], value);
                    } catch (System.Exception) {
                        // Removes the appended entry only when this call grew the list, so a
                        // failed overwrite keeps the old entry.
                        if (CurrentCertificate.NativeCertificate.Extensions.SubjectAlternativeName.Content.Count > previousCount) {
                            CurrentCertificate.NativeCertificate.Extensions.SubjectAlternativeName.Content.Remove(CurrentCertificate.NativeCertificate.Extensions.SubjectAlternativeName.Content.Count - 1);
                        }
                        ErrorUtils._iGc(1048577, "Invalid extension value");
                    }
                }
                // Included while the name list is non-empty.
                included = CurrentCertificate.NativeCertificate.Extensions.SubjectAlternativeName.Content.Count > 0;
                SecureBlackboxConstants.SetExtensionIncluded(CurrentCertificate.NativeCertificate.Extensions, 64, included);
            } else if (SBStrUtils.__Global.StringEqualsIgnoreCase(name, "IssuerAlternativeName")) {
                if (SBStrUtils.__Global.StringEqualsIgnoreCase(part, "Value")) {
                    CurrentCertificate.NativeCertificate.Extensions.IssuerAlternativeName.Value = ErrorUtils._rtc(value);
                } else if (SBStrUtils.__Global.StringEqualsIgnoreCase(part, "State")) {
                    try {
                        number = ErrorUtils._aSb(value);
                        switch (number) {
                            case 0:
                                SecureBlackboxConstants.SetExtensionIncluded(CurrentCertificate.NativeCertificate.Extensions, 128, false);
                                return;
                            case 1:
                                CurrentCertificate.NativeCertificate.Extensions.IssuerAlternativeName.Critical = true;
                                break;
                            case 2:
                                CurrentCertificate.NativeCertificate.Extensions.IssuerAlternativeName.Critical = false;
                                break;
                        }
                    } catch (System.Exception) {
                        ErrorUtils._iGc(1048577, "Invalid extension name");
                    }
                } else {
                    // IssuerAlternativeName uses the same append-or-overwrite flow on its own list
                    // and bit 128.
                    previousCount = CurrentCertificate.NativeCertificate.Extensions.IssuerAlternativeName.Content.Count;
                    if (SBStrUtils.__Global.StringIsEmpty(part)) {
                        index = CurrentCertificate.NativeCertificate.Extensions.IssuerAlternativeName.Content.Add();
                    } else {
                        try {
                            index = ErrorUtils._aSb(part);
                            if (index >= CurrentCertificate.NativeCertificate.Extensions.IssuerAlternativeName.Content.Count) {
                                ErrorUtils._iGc(1048577, "Property index out of bound");
                            }
                        } catch (System.Exception) {
                            ErrorUtils._iGc(1048577, "Invalid extension name");
                        }
                    }
                    try {
                        AlgorithmMapper.SetGeneralName(CurrentCertificate.NativeCertificate.Extensions.IssuerAlternativeName.Content[index], value);
                    } catch (System.Exception) {
                        if (CurrentCertificate.NativeCertificate.Extensions.IssuerAlternativeName.Content.Count > previousCount) {
                            CurrentCertificate.NativeCertificate.Extensions.IssuerAlternativeName.Content.Remove(CurrentCertificate.NativeCertificate.Extensions.IssuerAlternativeName.Content.Count - 1);
                        }
                        ErrorUtils._iGc(1048577, "Invalid extension value");
                    }
                }
                included = CurrentCertificate.NativeCertificate.Extensions.IssuerAlternativeName.Content.Count > 0;
                SecureBlackboxConstants.SetExtensionIncluded(CurrentCertificate.NativeCertificate.Extensions, 128, included);
            } else if (SBStrUtils.__Global.StringStartsWith(name, "BasicConstraint", true)) {
                if (SBStrUtils.__Global.StringEqualsIgnoreCase(part, "Value")) {
                    CurrentCertificate.NativeCertificate.Extensions.BasicConstraints.Value = ErrorUtils._rtc(value);
                } else if (SBStrUtils.__Global.StringEqualsIgnoreCase(part, "State")) {
                    try {
                        number = ErrorUtils._aSb(value);
                        switch (number) {
                            case 0:
                                SecureBlackboxConstants.SetExtensionIncluded(CurrentCertificate.NativeCertificate.Extensions, 256, false);
                                return;
                            case 1:
                                CurrentCertificate.NativeCertificate.Extensions.BasicConstraints.Critical = true;
                                break;
                            case 2:
                                CurrentCertificate.NativeCertificate.Extensions.BasicConstraints.Critical = false;
                                break;
                        }
                    } catch (System.Exception) {
                        ErrorUtils._iGc(1048577, "Invalid extension name");
                    }
                } else {
                    // Strips the 15-character "BasicConstraint" prefix, leaving CA or PathLen.
                    name = SBStrUtils.__Global.StringSubstring(name, 15);
                    if (SBStrUtils.__Global.StringEqualsIgnoreCase(name, "CA")) {
                        CurrentCertificate.NativeCertificate.Extensions.BasicConstraints.CA = GetFactory()._Nd(value);
                    } else if (SBStrUtils.__Global.StringEqualsIgnoreCase(name, "PathLen")) {
                        CurrentCertificate.NativeCertificate.Extensions.BasicConstraints.PathLenConstraint = GetFactory()._E1(value);
                    } else {
                        ErrorUtils._iGc(1048577, "Invalid extension name");
                    }
                }
                // Included while CA is true or the path length is positive. A non-CA certificate
                // with PathLen 0 therefore drops the extension.
                included = CurrentCertificate.NativeCertificate.Extensions.BasicConstraints.CA || CurrentCertificate.NativeCertificate.Extensions.BasicConstraints.PathLenConstraint > 0;
                SecureBlackboxConstants.SetExtensionIncluded(CurrentCertificate.NativeCertificate.Extensions, 256, included);
            } else if (SBStrUtils.__Global.StringEqualsIgnoreCase(name, "PermConstraint")) {
                // Value and State act on the name constraints extension, bit 512, which
                // PermConstraint and ExclConstraint share.
                if (SBStrUtils.__Global.StringEqualsIgnoreCase(part, "Value")) {
                    CurrentCertificate.NativeCertificate.Extensions.NameConstraints.Value = ErrorUtils._rtc(value);
                } else if (SBStrUtils.__Global.StringEqualsIgnoreCase(part, "State")) {
                    try {
                        number = ErrorUtils._aSb(value);
                        switch (number) {
                            case 0:
                                SecureBlackboxConstants.SetExtensionIncluded(CurrentCertificate.NativeCertificate.Extensions, 512, false);
                                return;
                            case 1:
                                CurrentCertificate.NativeCertificate.Extensions.NameConstraints.Critical = true;
                                break;
                            case 2:
                                CurrentCertificate.NativeCertificate.Extensions.NameConstraints.Critical = false;
                                break;
                        }
                    } catch (System.Exception) {
                        ErrorUtils._iGc(1048577, "Invalid extension name");
                    }
                } else {
                    name = SBStrUtils.__Global.StringSubstring(name, 14);
                    if (SBStrUtils.__Global.StringEqualsIgnoreCase(name, "Name") || SBStrUtils.__Global.StringEqualsIgnoreCase(name, "Min") || SBStrUtils.__Global.StringEqualsIgnoreCase(name, "Max")) {
                        previousCount = CurrentCertificate.NativeCertificate.Extensions.NameConstraints.PermittedCount;
                        if (SBStrUtils.__Global.StringIsEmpty(part)) {
                            index = CurrentCertificate.NativeCertificate.Extensions.NameConstraints.PermittedCount;
                            CurrentCertificate.NativeCertificate.Extensions.NameConstraints.PermittedCount = index + 1;
                        } else {
                            try {
                                index = ErrorUtils._aSb(part);
                                if (index >= CurrentCertificate.NativeCertificate.Extensions.NameConstraints.PermittedCount) {
                                    ErrorUtils._iGc(1048577, "Property index out of bound");
                                }
                            } catch (System.Exception) {
                                ErrorUtils._iGc(1048577, "Invalid extension name");
                            }
                        }
                        try {
                            if (SBStrUtils.__Global.StringEqualsIgnoreCase(name, "Name")) {
                                AlgorithmMapper.SetGeneralName(CurrentCertificate.NativeCertificate.Extensions.NameConstraints[index].Base, value);
                            } else if (SBStrUtils.__Global.StringEqualsIgnoreCase(name, "Min")) {
                                CurrentCertificate.NativeCertificate.Extensions.NameConstraints[index].Minimum = GetFactory()._E1(value);
                            } else {
                                CurrentCertificate.NativeCertificate.Extensions.NameConstraints[index].Maximum = GetFactory()._E1(value);
                            }
                        } catch (System.Exception) {
                            CurrentCertificate.NativeCertificate.Extensions.NameConstraints.PermittedCount = previousCount;
                            ErrorUtils._iGc(1048577, "Invalid extension value");
                        }
                    } else {
                        ErrorUtils._iGc(1048577, "Invalid extension name");
                    }
                }
                // Included while either subtree list is non-empty, so the permitted and excluded
                // lists keep one shared bit.
                included = CurrentCertificate.NativeCertificate.Extensions.NameConstraints.PermittedCount > 0 || CurrentCertificate.NativeCertificate.Extensions.NameConstraints.ExcludedCount > 0;
                SecureBlackboxConstants.SetExtensionIncluded(CurrentCertificate.NativeCertificate.Extensions, 512, included);
            } else if (SBStrUtils.__Global.StringEqualsIgnoreCase(name, "ExclConstraint")) {
                // Same extension and bit as PermConstraint. State 0 here clears bit 512 for the
                // permitted subtrees as well.
                if (SBStrUtils.__Global.StringEqualsIgnoreCase(part, "Value")) {
                    CurrentCertificate.NativeCertificate.Extensions.NameConstraints.Value = ErrorUtils._rtc(value);
                } else if (SBStrUtils.__Global.StringEqualsIgnoreCase(part, "State")) {
                    try {
                        number = ErrorUtils._aSb(value);
                        switch (number) {
                            case 0:
                                SecureBlackboxConstants.SetExtensionIncluded(CurrentCertificate.NativeCertificate.Extensions, 512, false);
                                return;
                            case 1:
                                CurrentCertificate.NativeCertificate.Extensions.NameConstraints.Critical = true;
                                break;
                            case 2:
                                CurrentCertificate.NativeCertificate.Extensions.NameConstraints.Critical = false;
                                break;
                        }
                    } catch (System.Exception) {
                        ErrorUtils._iGc(1048577, "Invalid extension name");
                    }
                } else {
                    name = SBStrUtils.__Global.StringSubstring(name, 14);
                    if (SBStrUtils.__Global.StringEqualsIgnoreCase(name, "Name") || SBStrUtils.__Global.StringEqualsIgnoreCase(name, "Min") || SBStrUtils.__Global.StringEqualsIgnoreCase(name, "Max")) {
                        previousCount = CurrentCertificate.NativeCertificate.Extensions.NameConstraints.ExcludedCount;
                        if (SBStrUtils.__Global.StringIsEmpty(part)) {
                            index = CurrentCertificate.NativeCertificate.Extensions.NameConstraints.ExcludedCount;
                            CurrentCertificate.NativeCertificate.Extensions.NameConstraints.ExcludedCount = index + 1;
                        } else {
                            try {
                                index = ErrorUtils._aSb(part);
                                if (index >= CurrentCertificate.NativeCertificate.Extensions.NameConstraints.ExcludedCount) {
                                    ErrorUtils._iGc(1048577, "Property index out of bound");
                                }
                            } catch (System.Exception) {
                                ErrorUtils._iGc(1048577, "Invalid extension name");
                            }
                        }
                        try {
                            if (SBStrUtils.__Global.StringEqualsIgnoreCase(name, "Name")) {
                                AlgorithmMapper.SetGeneralName(CurrentCertificate.NativeCertificate.Extensions.NameConstraints.ExcludedSubtrees[index].Base, value);
                            } else if (SBStrUtils.__Global.StringEqualsIgnoreCase(name, "Min")) {
                                CurrentCertificate.NativeCertificate.Extensions.NameConstraints.ExcludedSubtrees[index].Minimum = GetFactory()._E1(value);
                            } else {
                                CurrentCertificate.NativeCertificate.Extensions.NameConstraints.ExcludedSubtrees[index].Maximum = GetFactory()._E1(value);
                            }
                        } catch (System.Exception) {
                            CurrentCertificate.NativeCertificate.Extensions.NameConstraints.ExcludedCount = previousCount;
                            ErrorUtils._iGc(1048577, "Invalid extension value");
                        }
                    } else {
                        ErrorUtils._iGc(1048577, "Invalid extension name");
                    }
                }
                // The same two-list test as PermConstraint decides the shared bit.
                included = CurrentCertificate.NativeCertificate.Extensions.NameConstraints.PermittedCount > 0 || CurrentCertificate.NativeCertificate.Extensions.NameConstraints.ExcludedCount > 0;
                SecureBlackboxConstants.SetExtensionIncluded(CurrentCertificate.NativeCertificate.Extensions, 512, included);
            } else if (SBStrUtils.__Global.StringEqualsIgnoreCase(name, "RequireExplicitPolicy") || SBStrUtils.__Global.StringEqualsIgnoreCase(name, "InhibitPolicyMapping")) {
                // Both names act on the policy constraints extension, bit 1024. A plain write sets
                // the integer named by the name.
                if (SBStrUtils.__Global.StringEqualsIgnoreCase(part, "Value")) {
                    CurrentCertificate.NativeCertificate.Extensions.PolicyConstraints.Value = ErrorUtils._rtc(value);
                } else if (SBStrUtils.__Global.StringEqualsIgnoreCase(part, "State")) {
                    try {
                        number = ErrorUtils._aSb(value);
                        switch (number) {
                            case 0:
                                SecureBlackboxConstants.SetExtensionIncluded(CurrentCertificate.NativeCertificate.Extensions, 1024, false);
                                return;
                            case 1:
                                CurrentCertificate.NativeCertificate.Extensions.PolicyConstraints.Critical = true;
                                break;
                            case 2:
                                CurrentCertificate.NativeCertificate.Extensions.PolicyConstraints.Critical = false;
                                break;
                        }
                    } catch (System.Exception) {
                        ErrorUtils._iGc(1048577, "Invalid extension name");
                    }
                } else if (SBStrUtils.__Global.StringEqualsIgnoreCase(name, "RequireExplicitPolicy")) {
                    CurrentCertificate.NativeCertificate.Extensions.PolicyConstraints.RequireExplicitPolicy = GetFactory()._E1(value);
                } else {
                    CurrentCertificate.NativeCertificate.Extensions.PolicyConstraints.InhibitPolicyMapping = GetFactory()._E1(value);
                }
                // Included while either integer is non-zero; writing 0 to both removes the
                // extension.
                included = CurrentCertificate.NativeCertificate.Extensions.PolicyConstraints.RequireExplicitPolicy != 0 || CurrentCertificate.NativeCertificate.Extensions.PolicyConstraints.InhibitPolicyMapping != 0;
                SecureBlackboxConstants.SetExtensionIncluded(CurrentCertificate.NativeCertificate.Extensions, 1024, included);
            } else if (SBStrUtils.__Global.StringEqualsIgnoreCase(name, "ExtendedKeyUsage")) {
                if (SBStrUtils.__Global.StringEqualsIgnoreCase(part, "Value")) {
                    CurrentCertificate.NativeCertificate.Extensions.ExtendedKeyUsage.Value = ErrorUtils._rtc(value);
                } else if (SBStrUtils.__Global.StringEqualsIgnoreCase(part, "State")) {
                    try {
                        number = ErrorUtils._aSb(value);
                        switch (number) {
                            case 0:
                                SecureBlackboxConstants.SetExtensionIncluded(CurrentCertificate.NativeCertificate.Extensions, 2048, false);
                                return;
                            case 1:
                                CurrentCertificate.NativeCertificate.Extensions.ExtendedKeyUsage.Critical = true;
                                break;
                            case 2:
                                CurrentCertificate.NativeCertificate.Extensions.ExtendedKeyUsage.Critical = false;
                                break;
                        }
                    } catch (System.Exception) {
                        ErrorUtils._iGc(1048577, "Invalid extension name");
                    }
                } else {
                    try {
                        // The number uses the packed layout that GetExtensionValue returns. For
                        // example, 1536 sets ServerAuthentication and ClientAuthentication and
                        // clears the other seven. Bits below 512, such as KeyUsage values, are not
                        // looked at.
                        number = ErrorUtils._aSb(value);
                        CurrentCertificate.NativeCertificate.Extensions.ExtendedKeyUsage.ServerAuthentication = SecureBlackboxConstants.HasAllFlags(512, number);
                        CurrentCertificate.NativeCertificate.Extensions.ExtendedKeyUsage.ClientAuthentication = SecureBlackboxConstants.HasAllFlags(1024, number);
                        CurrentCertificate.NativeCertificate.Extensions.ExtendedKeyUsage.CodeSigning = SecureBlackboxConstants.HasAllFlags(2048, number);
                        CurrentCertificate.NativeCertificate.Extensions.ExtendedKeyUsage.EmailProtection = SecureBlackboxConstants.HasAllFlags(4096, number);
                        CurrentCertificate.NativeCertificate.Extensions.ExtendedKeyUsage.TimeStamping = SecureBlackboxConstants.HasAllFlags(8192, number);
                        CurrentCertificate.NativeCertificate.Extensions.ExtendedKeyUsage.OCSPSigning = SecureBlackboxConstants.HasAllFlags(16384, number);
                        CurrentCertificate.NativeCertificate.Extensions.ExtendedKeyUsage.SmartCardLogon = SecureBlackboxConstants.HasAllFlags(32768, number);
                        CurrentCertificate.NativeCertificate.Extensions.ExtendedKeyUsage.KeyPurposeClientAuth = SecureBlackboxConstants.HasAllFlags(65536, number);
                        CurrentCertificate.NativeCertificate.Extensions.ExtendedKeyUsage.KeyPurposeKDC = SecureBlackboxConstants.HasAllFlags(131072, number);
                    } catch (System.Exception) {
                        ErrorUtils._iGc(1048577, "Invalid extension value");
                    }
                }
                // Included while at least one purpose is set.
                included = CurrentCertificate.NativeCertificate.Extensions.ExtendedKeyUsage.ServerAuthentication || CurrentCertificate.NativeCertificate.Extensions.ExtendedKeyUsage.ClientAuthentication || CurrentCertificate.NativeCertificate.Extensions.ExtendedKeyUsage.CodeSigning || CurrentCertificate.NativeCertificate.Extensions.ExtendedKeyUsage.EmailProtection || CurrentCertificate.NativeCertificate.Extensions.ExtendedKeyUsage.TimeStamping || CurrentCertificate.NativeCertificate.Extensions.ExtendedKeyUsage.OCSPSigning || CurrentCertificate.NativeCertificate.Extensions.ExtendedKeyUsage.SmartCardLogon || CurrentCertificate.NativeCertificate.Extensions.ExtendedKeyUsage.KeyPurposeClientAuth || CurrentCertificate.NativeCertificate.Extensions.ExtendedKeyUsage.KeyPurposeKDC;
                SecureBlackboxConstants.SetExtensionIncluded(CurrentCertificate.NativeCertificate.Extensions, 2048, included);
            } else if (SBStrUtils.__Global.StringEqualsIgnoreCase(name, "AuthInfoAccess")) {
                // Value and State act on the authority information access extension, bit 8192.
                if (SBStrUtils.__Global.StringEqualsIgnoreCase(part, "Value")) {
                    CurrentCertificate.NativeCertificate.Extensions.AuthorityInformationAccess.Value = ErrorUtils._rtc(value);
                } else if (SBStrUtils.__Global.StringEqualsIgnoreCase(part, "State")) {
                    try {
                        number = ErrorUtils._aSb(value);
                        switch (number) {
                            case 0:
                                SecureBlackboxConstants.SetExtensionIncluded(CurrentCertificate.NativeCertificate.Extensions, 8192, false);
                                return;
                            case 1:
                                CurrentCertificate.NativeCertificate.Extensions.AuthorityInformationAccess.Critical = true;
                                break;
                            case 2:
                                CurrentCertificate.NativeCertificate.Extensions.AuthorityInformationAccess.Critical = false;
                                break;
                        }
                    } catch (System.Exception) {
                        ErrorUtils._iGc(1048577, "Invalid extension name");
                    }
                } else {
                    name = SBStrUtils.__Global.StringSubstring(name, 14);
                    if (SBStrUtils.__Global.StringEqualsIgnoreCase(name, "Method") || SBStrUtils.__Global.StringEqualsIgnoreCase(name, "Location")) {
                        previousCount = CurrentCertificate.NativeCertificate.Extensions.AuthorityInformationAccess.Count;
                        if (SBStrUtils.__Global.StringIsEmpty(part)) {
                            index = CurrentCertificate.NativeCertificate.Extensions.AuthorityInformationAccess.Count;
                            CurrentCertificate.NativeCertificate.Extensions.AuthorityInformationAccess.Count = index + 1;
                        } else {
                            try {
                                index = ErrorUtils._aSb(part);
                                if (index >= CurrentCertificate.NativeCertificate.Extensions.AuthorityInformationAccess.Count) {
                                    ErrorUtils._iGc(1048577, "Property index out of bound");
                                }
                            } catch (System.Exception) {
                                ErrorUtils._iGc(1048577, "Invalid extension name");
                            }
                        }
                        try {
                            if (SBStrUtils.__Global.StringEqualsIgnoreCase(name, "Method")) {
                                CurrentCertificate.NativeCertificate.Extensions.AuthorityInformationAccess[index].AccessMethod = SBStrUtils.__Global.StrToOID(value);
                            } else {
                                AlgorithmMapper.SetGeneralName(CurrentCertificate.NativeCertificate.Extensions.AuthorityInformationAccess[index].AccessLocation, value);
                            }
                        } catch (System.Exception) {
                            CurrentCertificate.NativeCertificate.Extensions.AuthorityInformationAccess.Count = previousCount;
                            ErrorUtils._iGc(1048577, "Invalid extension value");
                        }
                    } else {
                        ErrorUtils._iGc(1048577, "Invalid extension name");
                    }
                }
                // Included while at least one access description exists.
                included = CurrentCertificate.NativeCertificate.Extensions.AuthorityInformationAccess.Count > 0;
                SecureBlackboxConstants.SetExtensionIncluded(CurrentCertificate.NativeCertificate.Extensions, 8192, included);
            } else if (SBStrUtils.__Global.StringEqualsIgnoreCase(name, "NetscapeCertType")) {
                // NetscapeCertType, bit 16384, is written from the same seven-bit number that
                // GetExtensionValue reads.
                if (SBStrUtils.__Global.StringEqualsIgnoreCase(part, "Value")) {
                    CurrentCertificate.NativeCertificate.Extensions.NetscapeCertType.Value = ErrorUtils._rtc(value);
                } else if (SBStrUtils.__Global.StringEqualsIgnoreCase(part, "State")) {
                    try {
                        number = ErrorUtils._aSb(value);
                        switch (number) {
                            case 0:
                                SecureBlackboxConstants.SetExtensionIncluded(CurrentCertificate.NativeCertificate.Extensions, 16384, false);
                                return;
                            case 1:
                                CurrentCertificate.NativeCertificate.Extensions.NetscapeCertType.Critical = true;
                                break;
                            case 2:
                                CurrentCertificate.NativeCertificate.Extensions.NetscapeCertType.Critical = false;
                                break;
                        }
                    } catch (System.Exception) {
                        ErrorUtils._iGc(1048577, "Invalid extension name");
                    }
                } else {
                    try {
                        // Copies bits 0 to 6 of the number into the same CertType bits and ignores
                        // higher bits. For example, 5 gives CertType 1 | 4 = 5, while 128 gives 0,
                        // which drops the extension.
                        number = ErrorUtils._aSb(value);
                        certType = 0;
                        if ((number & (1 << 0)) != 0) {
                            certType |= 1;
                        }
                        if ((number & (1 << 1)) != 0) {
                            certType |= 2;
                        }
                        if ((number & (1 << 2)) != 0) {
                            certType |= 4;
                        }
                        if ((number & (1 << 3)) != 0) {
                            certType |= 8;
                        }
                        if ((number & (1 << 4)) != 0) {
                            certType |= 16;
                        }
                        if ((number & (1 << 5)) != 0) {
                            certType |= 32;
                        }
                        if ((number & (1 << 6)) != 0) {
                            certType |= 64;
                        }
                        CurrentCertificate.NativeCertificate.Extensions.NetscapeCertType.CertType = certType;
                    } catch (System.Exception) {
                        ErrorUtils._iGc(1048577, "Invalid extension value");
                    }
                }
                // Included while any CertType bit is set.
                included = CurrentCertificate.NativeCertificate.Extensions.NetscapeCertType.CertType != 0;
                SecureBlackboxConstants.SetExtensionIncluded(CurrentCertificate.NativeCertificate.Extensions, 16384, included);
            } else if (SBStrUtils.__Global.StringEqualsIgnoreCase(name, "NetscapeComment")) {
                if (SBStrUtils.__Global.StringEqualsIgnoreCase(part, "Value")) {
                    CurrentCertificate.NativeCertificate.Extensions.NetscapeComment.Value = ErrorUtils._rtc(value);
                } else if (SBStrUtils.__Global.StringEqualsIgnoreCase(part, "State")) {
                    try {
                        number = ErrorUtils._aSb(value);
                        switch (number) {
                            case 0:
                                SecureBlackboxConstants.SetExtensionIncluded(CurrentCertificate.NativeCertificate.Extensions, 2097152, false);
                                return;
                            case 1:
                                CurrentCertificate.NativeCertificate.Extensions.NetscapeComment.Critical = true;
                                break;
                            case 2:
                                CurrentCertificate.NativeCertificate.Extensions.NetscapeComment.Critical = false;
                                break;
                        }
                    } catch (System.Exception) {
                        ErrorUtils._iGc(1048577, "Invalid extension name");
                    }
                } else {
                    CurrentCertificate.NativeCertificate.Extensions.NetscapeComment.Content = GetFactory()._2wb(value);
                }
                // Included exactly while Content is non-empty.
                included = !SBStrUtils.__Global.StringIsEmpty(CurrentCertificate.NativeCertificate.Extensions.NetscapeComment.Content);
                SecureBlackboxConstants.SetExtensionIncluded(CurrentCertificate.NativeCertificate.Extensions, 2097152, included);
            } else if (SBStrUtils.__Global.StringEqualsIgnoreCase(name, "NetscapeBaseURL")) {
                if (SBStrUtils.__Global.StringEqualsIgnoreCase(part, "Value")) {
                    CurrentCertificate.NativeCertificate.Extensions.NetscapeBaseURL.Value = ErrorUtils._rtc(value);
                } else if (SBStrUtils.__Global.StringEqualsIgnoreCase(part, "State")) {
                    try {
                        number = ErrorUtils._aSb(value);
                        switch (number) {
                            case 0:
                                SecureBlackboxConstants.SetExtensionIncluded(CurrentCertificate.NativeCertificate.Extensions, 32768, false);
                                return;
                            case 1:
                                CurrentCertificate.NativeCertificate.Extensions.NetscapeBaseURL.Critical = true;
                                break;
                            case 2:
                                CurrentCertificate.NativeCertificate.Extensions.NetscapeBaseURL.Critical = false;
                                break;
                        }
                    } catch (System.Exception) {
                        ErrorUtils._iGc(1048577, "Invalid extension name");
                    }
                } else {
                    CurrentCertificate.NativeCertificate.Extensions.NetscapeBaseURL.Content = GetFactory()._2wb(value);
                }
                included = !SBStrUtils.__Global.StringIsEmpty(CurrentCertificate.NativeCertificate.Extensions.NetscapeBaseURL.Content);
                SecureBlackboxConstants.SetExtensionIncluded(CurrentCertificate.NativeCertificate.Extensions, 32768, included);
            } else if (SBStrUtils.__Global.StringEqualsIgnoreCase(name, "NetscapeRevokeURL")) {
                if (SBStrUtils.__Global.StringEqualsIgnoreCase(part, "Value")) {
                    CurrentCertificate.NativeCertificate.Extensions.NetscapeRevokeURL.Value = ErrorUtils._rtc(value);
                } else if (SBStrUtils.__Global.StringEqualsIgnoreCase(part, "State")) {
                    try {
                        number = ErrorUtils._aSb(value);
                        switch (number) {
                            case 0:
                                SecureBlackboxConstants.SetExtensionIncluded(CurrentCertificate.NativeCertificate.Extensions, 65536, false);
                                return;
                            case 1:
                                CurrentCertificate.NativeCertificate.Extensions.NetscapeRevokeURL.Critical = true;
                                break;
                            case 2:
                                CurrentCertificate.NativeCertificate.Extensions.NetscapeRevokeURL.Critical = false;
                                break;
                        }
                    } catch (System.Exception) {
                        ErrorUtils._iGc(1048577, "Invalid extension name");
                    }
                } else {
                    CurrentCertificate.NativeCertificate.Extensions.NetscapeRevokeURL.Content = GetFactory()._2wb(value);
                }
                included = !SBStrUtils.__Global.StringIsEmpty(CurrentCertificate.NativeCertificate.Extensions.NetscapeRevokeURL.Content);
                SecureBlackboxConstants.SetExtensionIncluded(CurrentCertificate.NativeCertificate.Extensions, 65536, included);
            } else if (SBStrUtils.__Global.StringEqualsIgnoreCase(name, "NetscapeCARevokeURL")) {
                if (SBStrUtils.__Global.StringEqualsIgnoreCase(part, "Value")) {
                    CurrentCertificate.NativeCertificate.Extensions.NetscapeCARevokeURL.Value = ErrorUtils._rtc(value);
                } else if (SBStrUtils.__Global.StringEqualsIgnoreCase(part, "State")) {
                    try {
                        number = ErrorUtils._aSb(value);
                        switch (number) {
                            case 0:
                                SecureBlackboxConstants.SetExtensionIncluded(CurrentCertificate.NativeCertificate.Extensions, 131072, false);
                                return;
                            case 1:
                                CurrentCertificate.NativeCertificate.Extensions.NetscapeCARevokeURL.Critical = true;
                                break;
                            case 2:
                                CurrentCertificate.NativeCertificate.Extensions.NetscapeCARevokeURL.Critical = false;
                                break;
                        }
                    } catch (System.Exception) {
                        ErrorUtils._iGc(1048577, "Invalid extension name");
                    }
                } else {
                    CurrentCertificate.NativeCertificate.Extensions.NetscapeCARevokeURL.Content = GetFactory()._2wb(value);
                }
                included = !SBStrUtils.__Global.StringIsEmpty(CurrentCertificate.NativeCertificate.Extensions.NetscapeCARevokeURL.Content);
                SecureBlackboxConstants.SetExtensionIncluded(CurrentCertificate.NativeCertificate.Extensions, 131072, included);
            } else if (SBStrUtils.__Global.StringEqualsIgnoreCase(name, "NetscapeRenewalURL")) {
                if (SBStrUtils.__Global.StringEqualsIgnoreCase(part, "Value")) {
                    CurrentCertificate.NativeCertificate.Extensions.NetscapeRenewalURL.Value = ErrorUtils._rtc(value);
                } else if (SBStrUtils.__Global.StringEqualsIgnoreCase(part, "State")) {
                    try {
                        number = ErrorUtils._aSb(value);
                        switch (number) {
                            case 0:
                                SecureBlackboxConstants.SetExtensionIncluded(CurrentCertificate.NativeCertificate.Extensions, 262144, false);
                                return;
                            case 1:
                                CurrentCertificate.NativeCertificate.Extensions.NetscapeRenewalURL.Critical = true;
                                break;
                            case 2:
                                CurrentCertificate.NativeCertificate.Extensions.NetscapeRenewalURL.Critical = false;
                                break;
                        }
                    } catch (System.Exception) {
                        ErrorUtils._iGc(1048577, "Invalid extension name");
                    }
                } else {
                    CurrentCertificate.NativeCertificate.Extensions.NetscapeRenewalURL.Content = GetFactory()._2wb(value);
                }
                included = !SBStrUtils.__Global.StringIsEmpty(CurrentCertificate.NativeCertificate.Extensions.NetscapeRenewalURL.Content);
                SecureBlackboxConstants.SetExtensionIncluded(CurrentCertificate.NativeCertificate.Extensions, 262144, included);
            } else if (SBStrUtils.__Global.StringEqualsIgnoreCase(name, "NetscapeCAPolicy")) {
                if (SBStrUtils.__Global.StringEqualsIgnoreCase(part, "Value")) {
                    CurrentCertificate.NativeCertificate.Extensions.NetscapeCAPolicy.Value = ErrorUtils._rtc(value);
                } else if (SBStrUtils.__Global.StringEqualsIgnoreCase(part, "State")) {
                    try {
                        number = ErrorUtils._aSb(value);
                        switch (number) {
                            case 0:
                                SecureBlackboxConstants.SetExtensionIncluded(CurrentCertificate.NativeCertificate.Extensions, 524288, false);
                                return;
                            case 1:
                                CurrentCertificate.NativeCertificate.Extensions.NetscapeCAPolicy.Critical = true;
                                break;
                            case 2:
                                CurrentCertificate.NativeCertificate.Extensions.NetscapeCAPolicy.Critical = false;
                                break;
                        }
                    } catch (System.Exception) {
                        ErrorUtils._iGc(1048577, "Invalid extension name");
                    }
                } else {
                    CurrentCertificate.NativeCertificate.Extensions.NetscapeCAPolicy.Content = GetFactory()._2wb(value);
                }
                included = !SBStrUtils.__Global.StringIsEmpty(CurrentCertificate.NativeCertificate.Extensions.NetscapeCAPolicy.Content);
                SecureBlackboxConstants.SetExtensionIncluded(CurrentCertificate.NativeCertificate.Extensions, 524288, included);
            } else if (SBStrUtils.__Global.StringEqualsIgnoreCase(name, "NetscapeServerName")) {
                if (SBStrUtils.__Global.StringEqualsIgnoreCase(part, "Value")) {
                    CurrentCertificate.NativeCertificate.Extensions.NetscapeServerName.Value = ErrorUtils._rtc(value);
                } else if (SBStrUtils.__Global.StringEqualsIgnoreCase(part, "State")) {
                    try {
                        number = ErrorUtils._aSb(value);
                        switch (number) {
                            case 0:
                                SecureBlackboxConstants.SetExtensionIncluded(CurrentCertificate.NativeCertificate.Extensions, 1048576, false);
                                return;
                            case 1:
                                CurrentCertificate.NativeCertificate.Extensions.NetscapeServerName.Critical = true;
                                break;
                            case 2:
                                CurrentCertificate.NativeCertificate.Extensions.NetscapeServerName.Critical = false;
                                break;
                        }
                    } catch (System.Exception) {
                        ErrorUtils._iGc(1048577, "Invalid extension name");
                    }
                } else {
                    CurrentCertificate.NativeCertificate.Extensions.NetscapeServerName.Content = GetFactory()._2wb(value);
                }
                included = !SBStrUtils.__Global.StringIsEmpty(CurrentCertificate.NativeCertificate.Extensions.NetscapeServerName.Content);
                SecureBlackboxConstants.SetExtensionIncluded(CurrentCertificate.NativeCertificate.Extensions, 1048576, included);
            } else if (SBStrUtils.__Global.StringEqualsIgnoreCase(name, "CommonName")) {
                if (SBStrUtils.__Global.StringEqualsIgnoreCase(part, "Value")) {
                    CurrentCertificate.NativeCertificate.Extensions.CommonName.Value = ErrorUtils._rtc(value);
                } else if (SBStrUtils.__Global.StringEqualsIgnoreCase(part, "State")) {
                    try {
                        number = ErrorUtils._aSb(value);
                        switch (number) {
                            case 0:
                                SecureBlackboxConstants.SetExtensionIncluded(CurrentCertificate.NativeCertificate.Extensions, 4194304, false);
                                return;
                            case 1:
                                CurrentCertificate.NativeCertificate.Extensions.CommonName.Critical = true;
                                break;
                            case 2:
                                CurrentCertificate.NativeCertificate.Extensions.CommonName.Critical = false;
                                break;
                        }
                    } catch (System.Exception) {
                        ErrorUtils._iGc(1048577, "Invalid extension name");
                    }
                } else {
                    CurrentCertificate.NativeCertificate.Extensions.CommonName.Content = GetFactory()._2wb(value);
                }
                included = !SBStrUtils.__Global.StringIsEmpty(CurrentCertificate.NativeCertificate.Extensions.CommonName.Content);
                SecureBlackboxConstants.SetExtensionIncluded(CurrentCertificate.NativeCertificate.Extensions, 4194304, included);
            } else if (SBStrUtils.__Global.StringStartsWith(name, "SubjDirAttr", true)) {
                if (SBStrUtils.__Global.StringEqualsIgnoreCase(part, "Value")) {
                    CurrentCertificate.NativeCertificate.Extensions.SubjectDirectoryAttributes.Value = ErrorUtils._rtc(value);
                } else if (SBStrUtils.__Global.StringEqualsIgnoreCase(part, "State")) {
                    try {
                        number = ErrorUtils._aSb(value);
                        switch (number) {
                            case 0:
                                SecureBlackboxConstants.SetExtensionIncluded(CurrentCertificate.NativeCertificate.Extensions, 8388608, false);
                                return;
                            case 1:
                                CurrentCertificate.NativeCertificate.Extensions.SubjectDirectoryAttributes.Critical = true;
                                break;
                            case 2:
                                CurrentCertificate.NativeCertificate.Extensions.SubjectDirectoryAttributes.Critical = false;
                                break;
                        }
                    } catch (System.Exception) {
                        ErrorUtils._iGc(1048577, "Invalid extension name");
                    }
                } else {
                    // Strips the 11-character "SubjDirAttr" prefix, leaving Name or Value.
                    // Anything else is reported before the attribute list changes.
                    name = SBStrUtils.__Global.StringSubstring(name, 11);
                    if (SBStrUtils.__Global.StringEqualsIgnoreCase(name, "Name") || SBStrUtils.__Global.StringEqualsIgnoreCase(name, "Value")) {
                        previousCount = CurrentCertificate.NativeCertificate.Extensions.SubjectDirectoryAttributes.Attributes.Count;
                        if (SBStrUtils.__Global.StringIsEmpty(part)) {
                            // An empty part appends a new attribute by growing Count. Its name and
                            // first value are then filled by separate writes addressed with the
                            // new index.
                            index = CurrentCertificate.NativeCertificate.Extensions.SubjectDirectoryAttributes.Attributes.Count;
                            CurrentCertificate.NativeCertificate.Extensions.SubjectDirectoryAttributes.Attributes.Count = index + 1;
                        } else {
                            try {
                                index = ErrorUtils._aSb(part);
                                if (index >= CurrentCertificate.NativeCertificate.Extensions.SubjectDirectoryAttributes.Attributes.Count) {
                                    ErrorUtils._iGc(1048577, "Property index out of bound");
                                }
                            } catch (System.Exception) {
                                ErrorUtils._iGc(1048577, "Invalid extension name");
                            }
                        }
                        try {
                            if (SBStrUtils.__Global.StringEqualsIgnoreCase(name, "Name")) {
                                // Name sets the attribute type from dotted OID text.
                                CurrentCertificate.NativeCertificate.Extensions.SubjectDirectoryAttributes.Attributes[index] = SBStrUtils.__Global.StrToOID(value);
                            } else {
                                // Value overwrites the first value, or adds one when the attribute
                                // has none, which matches the read side that returns only the
                                // first value.
                                if (CurrentCertificate.NativeCertificate.Extensions.SubjectDirectoryAttributes.Attributes.Values[index].Count > 0) {
                                    CurrentCertificate.NativeCertificate.Extensions.SubjectDirectoryAttributes.Attributes.Values[index][0] = ErrorUtils._rtc(value);
                                } else {
                                    CurrentCertificate.NativeCertificate.Extensions.SubjectDirectoryAttributes.Attributes.Values[index].Add(ErrorUtils._rtc(value));
                                }
                            }
                        } catch (System.Exception) {
                            // Restores the attribute count on failure, dropping an attribute
                            // appended by this call.
                            CurrentCertificate.NativeCertificate.Extensions.SubjectDirectoryAttributes.Attributes.Count = previousCount;
                            ErrorUtils._iGc(1048577, "Invalid extension value");
                        }
                    } else {
                        ErrorUtils._iGc(1048577, "Invalid extension name");
                    }
                }
                // Included while at least one attribute exists.
                included = CurrentCertificate.NativeCertificate.Extensions.SubjectDirectoryAttributes.Attributes.Count > 0;
                SecureBlackboxConstants.SetExtensionIncluded(CurrentCertificate.NativeCertificate.Extensions, 8388608, included);
            } else if (SBStrUtils.__Global.StringEqualsIgnoreCase(name, "OCSPNoCheck")) {
                // OCSPNoCheck, bit 16777216, has no fields. Value and State work as for the other
                // extensions.
                if (SBStrUtils.__Global.StringEqualsIgnoreCase(part, "Value")) {
                    CurrentCertificate.NativeCertificate.Extensions.OCSPNoCheck.Value = ErrorUtils._rtc(value);
                } else if (SBStrUtils.__Global.StringEqualsIgnoreCase(part, "State")) {
                    try {
                        number = ErrorUtils._aSb(value);
                        switch (number) {
                            case 0:
                                SecureBlackboxConstants.SetExtensionIncluded(CurrentCertificate.NativeCertificate.Extensions, 16777216, false);
                                return;
                            case 1:
                                CurrentCertificate.NativeCertificate.Extensions.OCSPNoCheck.Critical = true;
                                break;
                            case 2:
                                CurrentCertificate.NativeCertificate.Extensions.OCSPNoCheck.Critical = false;
                                break;
                        }
                    } catch (System.Exception) {
                        ErrorUtils._iGc(1048577, "Invalid extension name");
                    }
                } else {
                    // A plain write only switches presence: the boolean converted from the text
                    // goes straight into the Included bit, and no recompute follows.
                    included = GetFactory()._Nd(value);
                    SecureBlackboxConstants.SetExtensionIncluded(CurrentCertificate.NativeCertificate.Extensions, 16777216, included);
                }
            } else if (SBStrUtils.__Global.StringStartsWith(name, "QualifiedStatement", true)) {
                // QualifiedStatement, bit 33554432, is matched by prefix like the read side.
                if (SBStrUtils.__Global.StringEqualsIgnoreCase(part, "Value")) {
                    CurrentCertificate.NativeCertificate.Extensions.QualifiedStatements.Value = ErrorUtils._rtc(value);
                } else if (SBStrUtils.__Global.StringEqualsIgnoreCase(part, "State")) {
                    try {
                        number = ErrorUtils._aSb(value);
                        switch (number) {
                            case 0:
                                SecureBlackboxConstants.SetExtensionIncluded(CurrentCertificate.NativeCertificate.Extensions, 33554432, false);
                                return;
                            case 1:
                                CurrentCertificate.NativeCertificate.Extensions.QualifiedStatements.Critical = true;
                                break;
                            case 2:
                                CurrentCertificate.NativeCertificate.Extensions.QualifiedStatements.Critical = false;
                                break;
                        }
                    } catch (System.Exception) {
                        ErrorUtils._iGc(1048577, "Invalid extension name");
                    }
                } else {
                    // Strips the 18-character "QualifiedStatement" prefix, leaving the field name.
                    name = SBStrUtils.__Global.StringSubstring(name, 18);
                    if (SBStrUtils.__Global.StringEqualsIgnoreCase(name, "Compliance")) {
                        CurrentCertificate.NativeCertificate.Extensions.QualifiedStatements.EuQcCompliance = GetFactory()._Nd(value);
                    } else if (SBStrUtils.__Global.StringEqualsIgnoreCase(name, "LimitCurrency")) {
                        CurrentCertificate.NativeCertificate.Extensions.QualifiedStatements.EuQcLimitValueCurrency = GetFactory()._2wb(value);
                    } else if (SBStrUtils.__Global.StringEqualsIgnoreCase(name, "LimitAmount")) {
                        CurrentCertificate.NativeCertificate.Extensions.QualifiedStatements.EuQcLimitValueAmount = GetFactory()._E1(value);
                    } else if (SBStrUtils.__Global.StringEqualsIgnoreCase(name, "LimitExponent")) {
                        CurrentCertificate.NativeCertificate.Extensions.QualifiedStatements.EuQcLimitValueExponent = GetFactory()._E1(value);
                    } else if (SBStrUtils.__Global.StringEqualsIgnoreCase(name, "RetentionPeriod")) {
                        CurrentCertificate.NativeCertificate.Extensions.QualifiedStatements.EuQcRetentionPeriod = GetFactory()._E1(value);
                    } else if (SBStrUtils.__Global.StringEqualsIgnoreCase(name, "SSCD")) {
                        CurrentCertificate.NativeCertificate.Extensions.QualifiedStatements.EuQcSSCD = GetFactory()._Nd(value);
                    } else if (SBStrUtils.__Global.StringEqualsIgnoreCase(name, "PdsLocations")) {
                        // List fields append: each ';'-separated piece is added, so repeated
                        // writes add to the list rather than replace it.
                        parts = SBStrUtils.__Global.StringSplit(value, ';', true);
                        if (parts != null) {
                            for (loop = 0; loop < parts.Length; loop++) {
                                CurrentCertificate.NativeCertificate.Extensions.QualifiedStatements.EuQcPdsLocations.Add(parts[loop]);
                            }
                        }
                    } else if (SBStrUtils.__Global.StringEqualsIgnoreCase(name, "CertTypes") || SBStrUtils.__Global.StringEqualsIgnoreCase(name, "Types")) {
                        parts = SBStrUtils.__Global.StringSplit(value, ';', true);
                        if (parts != null) {
                            for (loop = 0; loop < parts.Length; loop++) {
                                // The keywords esign, eseal and web, compared without regard to
                                // case, are stored as fixed OID strings. Any other piece is stored
                                // as given.
                                if (SBStrUtils.__Global.StringEqualsIgnoreCase(parts[loop], "esign")) {
                                    CurrentCertificate.NativeCertificate.Extensions.QualifiedStatements.EuQcCertTypes.Add("0.4.0.1862.1.6.1");
                                } else if (SBStrUtils.__Global.StringEqualsIgnoreCase(parts[loop], "eseal")) {
                                    CurrentCertificate.NativeCertificate.Extensions.QualifiedStatements.EuQcCertTypes.Add("0.4.0.1862.1.6.2");
                                } else if (SBStrUtils.__Global.StringEqualsIgnoreCase(parts[loop], "web")) {
                                    CurrentCertificate.NativeCertificate.Extensions.QualifiedStatements.EuQcCertTypes.Add("0.4.0.1862.1.6.3");
                                } else {
                                    CurrentCertificate.NativeCertificate.Extensions.QualifiedStatements.EuQcCertTypes.Add(parts[loop]);
                                }
                            }
                        }
                    } else if (SBStrUtils.__Global.StringEqualsIgnoreCase(name, "Legislations")) {
                        // Legislations appends each ';'-separated piece, like PdsLocations.
                        parts = SBStrUtils.__Global.StringSplit(value, ';', true);
                        if (parts != null) {
                            for (loop = 0; loop < parts.Length; loop++) {
                                CurrentCertificate.NativeCertificate.Extensions.QualifiedStatements.EuQcLegislations.Add(parts[loop]);
                            }
                        }
                    } else {
                        // CustomID, CustomInfo and CustomCount are read-only here and land in this
                        // report together with unknown names.
                        ErrorUtils._iGc(1048577, "Invalid extension name");
                    }
                }
                // Included while any of these fields has content. LimitAmount and LimitExponent on
                // their own do not count.
                included = CurrentCertificate.NativeCertificate.Extensions.QualifiedStatements.EuQcCompliance || !SBStrUtils.__Global.StringIsEmpty(CurrentCertificate.NativeCertificate.Extensions.QualifiedStatements.EuQcLimitValueCurrency) || CurrentCertificate.NativeCertificate.Extensions.QualifiedStatements.EuQcRetentionPeriod != 0 || CurrentCertificate.NativeCertificate.Extensions.QualifiedStatements.EuQcSSCD || CurrentCertificate.NativeCertificate.Extensions.QualifiedStatements.EuQcPdsLocations.Count > 0 || CurrentCertificate.NativeCertificate.Extensions.QualifiedStatements.EuQcCertTypes.Count > 0 || CurrentCertificate.NativeCertificate.Extensions.QualifiedStatements.EuQcLegislations.Count > 0;
                SecureBlackboxConstants.SetExtensionIncluded(CurrentCertificate.NativeCertificate.Extensions, 33554432, included);
            } else {
                // Names that match no branch above are reported here.
                ErrorUtils._iGc(1048577, "Invalid extension name");
            }
        }
        /// <summary>
        /// Find mode of IterateOverExtensions: returns the extension whose OID matches, or null.
        /// With CreateIfNotFound, a matching fixed extension that was absent gets its Included bit
        /// set, and an OID matching nothing is added as a new other extension.
        /// </summary>
        protected internal SBX509Ext.TElCustomExtension FindExtensionByOID(string OID, bool CreateIfNotFound) {
            SBX509Ext.TElCustomExtension extension = IterateOverExtensions(OID, false, true, CreateIfNotFound, null);
            return extension;
        }
        /// <summary>
        /// Remove mode: clears the bit of a matching fixed extension that is included, or deletes a
        /// matching other extension. When nothing matches, nothing changes.
        /// </summary>
        protected internal void RemoveExtension(string oid) {
            IterateOverExtensions(oid, true, false, false, null);
        }
        /// <summary>
        /// Listing mode with an empty filter: each included fixed extension and every other
        /// extension adds its OID text to a temporary list, whose Text is returned. The list is
        /// handed to ErrorUtils._0RA in the finally block, whether the walk succeeds or not.
        /// </summary>
        protected internal string GetExtensionListText() {
            SBStringList.TElStringList list = new SBStringList.TElStringList();
            try {
                IterateOverExtensions("", false, false, false, list);
                return list.Text;
            } finally {
                object disposed = list;
                ErrorUtils._0RA(ref disposed);
                list = (SBStringList.TElStringList)disposed;
            }
        }
        /// <summary>
        /// Visits the fixed extensions in a set order, each paired with its Included bit, then the
        /// other extensions by index. It stops at the first match call that returns true and
        /// returns OutExt. If no call stops the walk and CreateIfMissing is set with a non-empty
        /// filter, a new other extension with the filter OID is appended and returned.
        /// </summary>
        protected internal SBX509Ext.TElCustomExtension IterateOverExtensions(string LookForSpecificOID, bool Remove, bool Find, bool CreateIfNotFound, SBStringList.TElStringList ListToAdd) {
            CertificateManager.ExtensionLookup lookup = default(CertificateManager.ExtensionLookup);
            lookup.OidFilter = LookForSpecificOID;
            lookup.RemoveMode = Remove;
            lookup.FindMode = Find;
            lookup.CreateIfMissing = CreateIfNotFound;
            lookup.ListToAdd = ListToAdd;
            if (CurrentCertificate == null) {
                ErrorUtils._iGc(1048578, "No certificate provided");
            }
            lookup.OutExt = null;
            // An empty or null filter means no specific OID. OidBytes is then empty, and the
            // matchers only list.
            if ((lookup.OidFilter != null ? lookup.OidFilter.Length : 0) > 0) {
                lookup.OidBytes = SBStrUtils.__Global.StrToOID(lookup.OidFilter);
            } else {
                lookup.OidBytes = SBUtils.__Global.EmptyArray();
            }
            lookup.Exts = CurrentCertificate.NativeCertificate.Extensions;
            // In find mode, a fixed extension whose OID equals the filter ends the walk even when
            // absent, so the other extensions are not searched for it. In remove mode, an absent
            // fixed match does not stop the walk.
            if (MatchExtension(ref lookup, lookup.Exts.AuthorityKeyIdentifier, 1)) {
                return lookup.OutExt;
            }
            if (MatchExtension(ref lookup, lookup.Exts.SubjectKeyIdentifier, 2)) {
                return lookup.OutExt;
            }
            if (MatchExtension(ref lookup, lookup.Exts.KeyUsage, 4)) {
                return lookup.OutExt;
            }
            if (MatchExtension(ref lookup, lookup.Exts.PrivateKeyUsagePeriod, 8)) {
                return lookup.OutExt;
            }
            if (MatchExtension(ref lookup, lookup.Exts.CertificatePolicies, 16)) {
                return lookup.OutExt;
            }
            if (MatchExtension(ref lookup, lookup.Exts.PolicyMappings, 32)) {
                return lookup.OutExt;
            }
            if (MatchExtension(ref lookup, lookup.Exts.SubjectAlternativeName, 64)) {
                return lookup.OutExt;
            }
            if (MatchExtension(ref lookup, lookup.Exts.IssuerAlternativeName, 128)) {
                return lookup.OutExt;
            }
            if (MatchExtension(ref lookup, lookup.Exts.BasicConstraints, 256)) {
                return lookup.OutExt;
            }
            if (MatchExtension(ref lookup, lookup.Exts.NameConstraints, 512)) {
                return lookup.OutExt;
            }
            if (MatchExtension(ref lookup, lookup.Exts.PolicyConstraints, 1024)) {
                return lookup.OutExt;
            }
            if (MatchExtension(ref lookup, lookup.Exts.ExtendedKeyUsage, 2048)) {
                return lookup.OutExt;
            }
            // CRLDistributionPoints, bit 4096, is visited for OID lookup and listing, although the
            // named getters and setters have no branch for it.
            if (MatchExtension(ref lookup, lookup.Exts.CRLDistributionPoints, 4096)) {
                return lookup.OutExt;
            }
            if (MatchExtension(ref lookup, lookup.Exts.AuthorityInformationAccess, 8192)) {
                return lookup.OutExt;
            }
            if (MatchExtension(ref lookup, lookup.Exts.NetscapeCertType, 16384)) {
                return lookup.OutExt;
            }
            if (MatchExtension(ref lookup, lookup.Exts.NetscapeComment, 2097152)) {
                return lookup.OutExt;
            }
            if (MatchExtension(ref lookup, lookup.Exts.NetscapeBaseURL, 32768)) {
                return lookup.OutExt;
            }
            if (MatchExtension(ref lookup, lookup.Exts.NetscapeRevokeURL, 65536)) {
                return lookup.OutExt;
            }
            if (MatchExtension(ref lookup, lookup.Exts.NetscapeCARevokeURL, 131072)) {
                return lookup.OutExt;
            }
            if (MatchExtension(ref lookup, lookup.Exts.NetscapeRenewalURL, 262144)) {
                return lookup.OutExt;
            }
            if (MatchExtension(ref lookup, lookup.Exts.NetscapeCAPolicy, 524288)) {
                return lookup.OutExt;
            }
            if (MatchExtension(ref lookup, lookup.Exts.NetscapeServerName, 1048576)) {
                return lookup.OutExt;
            }
            if (MatchExtension(ref lookup, lookup.Exts.CommonName, 4194304)) {
                return lookup.OutExt;
            }
            if (MatchExtension(ref lookup, lookup.Exts.SubjectDirectoryAttributes, 8388608)) {
                return lookup.OutExt;
            }
            if (MatchExtension(ref lookup, lookup.Exts.OCSPNoCheck, 16777216)) {
                return lookup.OutExt;
            }
            if (MatchExtension(ref lookup, lookup.Exts.QualifiedStatements, 33554432)) {
                return lookup.OutExt;
            }
            // Other extensions are visited only after all fixed ones. In remove mode the match
            // returns right after RemoveOther, so the loop never goes on over shifted indexes.
            int otherCount = lookup.Exts.OtherCount;
            for (int index = 0; index < otherCount; index++) {
                if (MatchOtherExtension(ref lookup, index)) {
                    return lookup.OutExt;
                }
            }
            // Reached only when nothing matched. Creation needs both CreateIfMissing and a filter
            // OID.
            if (lookup.CreateIfMissing && (lookup.OidFilter != null ? lookup.OidFilter.Length : 0) > 0) {
                // Growing OtherCount creates the new slot, which is then the last index, and the
                // filter OID is written into it.
                lookup.Exts.OtherCount = lookup.Exts.OtherCount + 1;
                lookup.OutExt = lookup.Exts[lookup.Exts.OtherCount - 1];
                lookup.OutExt.OID = lookup.OidBytes;
            }
            return lookup.OutExt;
        }
        /// <summary>
        /// Attaches the remote-sign handler to a native request. The handler belongs to that
        /// object, so each new native request needs this call; SetRequest makes it again after
        /// replacing RequestBuffer.
        /// </summary>
        protected internal void PrepareRequest(SBPKCS10.TElCertificateRequest Req) {
            Req.OnRemoteSign += new SBPKCS10.TSBCSRRemoteSignEvent(tsbcsrRemoteSignEventCallback);
        }
        /// <summary>
        /// Attaches the remote-sign handler to a native certificate. The constructor,
        /// SetCertificate and SetCaCertificate call it for their buffers.
        /// </summary>
        protected internal void PrepareCert(SBX509Ex.TElX509CertificateEx Cert) {
            Cert.OnRemoteSign += new SBX509Ex.TSBCertRemoteSignEvent(OnCertificateRemoteSign);
        }
        /// <summary>
        /// Called by a native request when it needs a signature. It builds a parameter string and
        /// hash name from the request's signature algorithm, passes the hash to
        /// ExternalSigner.FireExternalSign, and returns the signature text converted back to bytes.
        /// Without an ExternalSigner the signature is an empty array.
        /// </summary>
        protected internal void tsbcsrRemoteSignEventCallback(object Sender, byte[] Hash, ref byte[] SignedHash) {
            if (ExternalSigner != null) {
                SBPKCS10.TElCertificateRequest request = Sender as SBPKCS10.TElCertificateRequest;
                string pars;
                string[] signatureHolder;
                string hashName = "";
                // The flag is inverted: ExternalHashCalculation true sends InputIsHash=0. A PSS
                // request with external hashing therefore yields "InputIsHash=0;Scheme=PSS"
                // followed by the parameters from GetPSSSchemeParamsFromCSR.
                if (request.RemoteSigningParams.ExternalHashCalculation) {
                    pars = "InputIsHash=0";
                } else {
                    pars = "InputIsHash=1";
                }
                // PSS adds its scheme and parameters, plain RSA adds Scheme=PKCS1, and ECDSA adds
                // no scheme. Any other identifier type leaves the hash name empty.
                if (request.SignatureAlgorithmIdentifier is SBAlgorithmIdentifier.TElRSAPSSAlgorithmIdentifier) {
                    pars += ";Scheme=PSS";
                    pars += AlgorithmMapper.GetPSSSchemeParamsFromCSR(request);
                    hashName = AlgorithmMapper._iCb((request.SignatureAlgorithmIdentifier as SBAlgorithmIdentifier.TElRSAPSSAlgorithmIdentifier).HashAlgorithm);
                } else if (request.SignatureAlgorithmIdentifier is SBAlgorithmIdentifier.TElRSAAlgorithmIdentifier) {
                    pars += ";Scheme=PKCS1";
                    hashName = AlgorithmMapper._iCb((request.SignatureAlgorithmIdentifier as SBAlgorithmIdentifier.TElRSAAlgorithmIdentifier).HashAlgorithm);
                } else if (request.SignatureAlgorithmIdentifier is SBAlgorithmIdentifier.TElECDSAAlgorithmIdentifier) {
                    hashName = AlgorithmMapper._iCb((request.SignatureAlgorithmIdentifier as SBAlgorithmIdentifier.TElECDSAAlgorithmIdentifier).HashAlgorithm);
                }
                // A string-array holder serves as the out slot: FireExternalSign fills it, _bec
                // reads the text back, and _rtc turns it into the signed bytes.
                signatureHolder = ErrorUtils._UZb("");
                ExternalSigner.FireExternalSign("", hashName, pars, ErrorUtils._dXb(Hash, 0, Hash == null ? 0 : Hash.Length), signatureHolder);
                SignedHash = ErrorUtils._rtc(ErrorUtils._bec(signatureHolder));
            } else {
                SignedHash = SBUtils.__Global.EmptyArray();
            }
        }
        /// <summary>
        /// Same flow as the request callback, for a native certificate. It reads
        /// GenSignatureAlgorithm and uses GetPSSSchemeParamsFromSigAlg for the PSS parameters.
        /// </summary>
        protected internal void OnCertificateRemoteSign(object sender, byte[] hash, ref byte[] signedHash) {
            if (ExternalSigner != null) {
                SBX509Ex.TElX509CertificateEx certificate = sender as SBX509Ex.TElX509CertificateEx;
                string pars;
                string[] signatureHolder;
                string hashName = "";
                // ExternalHashCalculation true sends InputIsHash=0, and false sends 1, as in the
                // request callback.
                if (certificate.RemoteSigningParams.ExternalHashCalculation) {
                    pars = "InputIsHash=0";
                } else {
                    pars = "InputIsHash=1";
                }
                if (certificate.GenSignatureAlgorithm is SBAlgorithmIdentifier.TElRSAPSSAlgorithmIdentifier) {
                    pars += ";Scheme=PSS";
                    pars += AlgorithmMapper.GetPSSSchemeParamsFromSigAlg(certificate.GenSignatureAlgorithm);
                    hashName = AlgorithmMapper._iCb((certificate.GenSignatureAlgorithm as SBAlgorithmIdentifier.TElRSAPSSAlgorithmIdentifier).HashAlgorithm);
                } else if (certificate.GenSignatureAlgorithm is SBAlgorithmIdentifier.TElRSAAlgorithmIdentifier) {
                    pars += ";Scheme=PKCS1";
                    hashName = AlgorithmMapper._iCb((certificate.GenSignatureAlgorithm as SBAlgorithmIdentifier.TElRSAAlgorithmIdentifier).HashAlgorithm);
                } else if (certificate.GenSignatureAlgorithm is SBAlgorithmIdentifier.TElECDSAAlgorithmIdentifier) {
                    hashName = AlgorithmMapper._iCb((certificate.GenSignatureAlgorithm as SBAlgorithmIdentifier.TElECDSAAlgorithmIdentifier).HashAlgorithm);
                }
                signatureHolder = ErrorUtils._UZb("");
                ExternalSigner.FireExternalSign("", hashName, pars, ErrorUtils._dXb(hash, 0, hash == null ? 0 : hash.Length), signatureHolder);
                signedHash = ErrorUtils._rtc(ErrorUtils._bec(signatureHolder));
            } else {
                signedHash = SBUtils.__Global.EmptyArray();
            }
        }
        public CertificateInfo GetCertificate() {
            CertificateInfo result = CurrentCertificate;
            return result;
        }
        /// <summary>
        /// Passing the object that is already current does nothing, so reading Certificate and
        /// assigning it back is harmless. Otherwise a non-null value goes into CertificateBuffer
        /// through CopyFrom and the buffer becomes current. Null hands the old buffer to
        /// ErrorUtils._0RA, creates an empty one and detaches.
        /// </summary>
        public void SetCertificate(CertificateInfo value) {
            if ((object)value != (object)CurrentCertificate) {
                if (value != null) {
                    CertificateBuffer.CopyFrom((SettingsItem)value);
                    CurrentCertificate = CertificateBuffer;
                } else {
                    object disposed = CertificateBuffer;
                    ErrorUtils._0RA(ref disposed);
                    CertificateBuffer = (CertificateInfo)disposed;
                    CertificateBuffer = new CertificateInfo();
                    CurrentCertificate = null;
                }
                // The fresh buffer created for null needs the remote-sign handler; the call runs
                // after a copy as well.
                PrepareCert(CertificateBuffer.NativeCertificate);
            }
        }
        public CertificateInfo GetCaCertificate() {
            CertificateInfo result = CurrentCaCertificate;
            return result;
        }
        /// <summary>
        /// Same flow as SetCertificate for the issuer slot and CaCertificateBuffer.
        /// </summary>
        public void SetCaCertificate(CertificateInfo value) {
            if ((object)value != (object)CurrentCaCertificate) {
                if (value != null) {
                    CaCertificateBuffer.CopyFrom((SettingsItem)value);
                    CurrentCaCertificate = CaCertificateBuffer;
                } else {
                    object disposed = CaCertificateBuffer;
                    ErrorUtils._0RA(ref disposed);
                    CaCertificateBuffer = (CertificateInfo)disposed;
                    CaCertificateBuffer = new CertificateInfo();
                    CurrentCaCertificate = null;
                }
                PrepareCert(CaCertificateBuffer.NativeCertificate);
            }
        }
        public CertificateRequest GetRequest() {
            CertificateRequest result = CurrentRequest;
            return result;
        }
        /// <summary>
        /// Same flow as SetCertificate for the request slot. PrepareRequest runs only when a fresh
        /// buffer is created for null.
        /// </summary>
        public void SetRequest(CertificateRequest value) {
            if ((object)value != (object)CurrentRequest) {
                if (value != null) {
                    RequestBuffer.CopyFrom((SettingsItem)value);
                    CurrentRequest = RequestBuffer;
                } else {
                    object disposed = RequestBuffer;
                    ErrorUtils._0RA(ref disposed);
                    RequestBuffer = (CertificateRequest)disposed;
                    RequestBuffer = new CertificateRequest();
                    PrepareRequest(RequestBuffer.NativeRequest);
                    CurrentRequest = null;
                }
            }
        }
        /// <summary>
        /// Returns the owned options object itself, so changes a caller makes to it reach later
        /// generation calls.
        /// </summary>
        public CrlManagerOptions GetOptions() {
            CrlManagerOptions result = Settings;
            return result;
        }
        /// <summary>
        /// Returns an empty string when no certificate, native certificate or key material is
        /// attached.
        /// </summary>
        public string GetKeyExchangePin() {
            string result;
            if (CurrentCertificate == null || CurrentCertificate.NativeCertificate == null || CurrentCertificate.NativeCertificate.KeyMaterial == null) {
                result = "";
            } else {
                result = CurrentCertificate.NativeCertificate.KeyMaterial.KeyExchangePIN;
            }
            return result;
        }
        /// <summary>
        /// Does nothing when no certificate or key material is attached.
        /// </summary>
        public void SetKeyExchangePin(string pin) {
            if (CurrentCertificate == null || CurrentCertificate.NativeCertificate == null || CurrentCertificate.NativeCertificate.KeyMaterial == null) {
                return;
            }
            CurrentCertificate.NativeCertificate.KeyMaterial.KeyExchangePIN = pin;
        }
        /// <summary>
        /// When the key lives in a PKCS#11 crypto provider, the PIN goes to the provider options'
        /// OperationPIN; otherwise it goes to the key material's SignaturePIN. The "SignaturePIN"
        /// setting reads back from the same place.
        /// </summary>
        public void SetSignaturePin(string pin) {
            if (CurrentCertificate == null || CurrentCertificate.NativeCertificate == null || CurrentCertificate.NativeCertificate.KeyMaterial == null) {
                return;
            }
            if ((CurrentCertificate.NativeCertificate.KeyMaterial.CryptoKey != null) && (CurrentCertificate.NativeCertificate.KeyMaterial.CryptoKey.CryptoProvider is SBCryptoProvPKCS11.TElPKCS11CryptoProvider)) {
                ((CurrentCertificate.NativeCertificate.KeyMaterial.CryptoKey.CryptoProvider as SBCryptoProvPKCS11.TElPKCS11CryptoProvider).Options as SBCryptoProvPKCS11.TElPKCS11CryptoProviderOptions).OperationPIN = pin;
            } else {
                CurrentCertificate.NativeCertificate.KeyMaterial.SignaturePIN = pin;
            }
        }
        /// <summary>
        /// Handles manager-specific setting names without regard to case and passes the rest to the
        /// base class. A name starting with "Ext" goes to GetExtensionValue with the three-letter
        /// prefix removed; for example, "ExtKeyUsage[State]" becomes "KeyUsage[State]".
        /// </summary>
        protected internal override string GetSetting(string name) {
            string result;
            if (SBStrUtils.__Global.StringEquals(name, "TempPath", true)) {
                result = GetFactory()._wQA(TempPath);
            } else if (SBStrUtils.__Global.StringEquals(name, "KeyExchangePIN", true)) {
                result = GetKeyExchangePin();
            } else if (SBStrUtils.__Global.StringEquals(name, "SignaturePIN", true)) {
                // Reads the PIN from the place SetSignaturePin writes it, and gives an empty
                // string when no key material is attached.
                if (CurrentCertificate == null || CurrentCertificate.NativeCertificate == null || CurrentCertificate.NativeCertificate.KeyMaterial == null) {
                    result = "";
                } else if ((CurrentCertificate.NativeCertificate.KeyMaterial.CryptoKey != null) && (CurrentCertificate.NativeCertificate.KeyMaterial.CryptoKey.CryptoProvider is SBCryptoProvPKCS11.TElPKCS11CryptoProvider)) {
                    result = ((CurrentCertificate.NativeCertificate.KeyMaterial.CryptoKey.CryptoProvider as SBCryptoProvPKCS11.TElPKCS11CryptoProvider).Options as SBCryptoProvPKCS11.TElPKCS11CryptoProviderOptions).OperationPIN;
                } else {
                    result = CurrentCertificate.NativeCertificate.KeyMaterial.SignaturePIN;
                }
            } else if (SBStrUtils.__Global.StringEquals(name, "EncAlgorithm", true)) {
                // 32767 is the value the constructor assigns; while EncAlgorithm still holds it,
                // the setting reads as empty.
                if (EncAlgorithm == 32767) {
                    result = "";
                } else {
                    result = GetFactory()._wQA(AlgorithmMapper._02b(EncAlgorithm));
                }
            } else if (SBStrUtils.__Global.StringEquals(name, "PfxAlgorithm", true)) {
                result = GetFactory()._wQA(PfxAlgorithm);
            } else if (SBStrUtils.__Global.StringStartsWith(name, "Ext", true)) {
                result = GetExtensionValue(SBStrUtils.__Global.StringSubstring(name, 3));
            } else if (SBStrUtils.__Global.StringEquals(name, "PKCS11Label", true)) {
                // PKCS11Label and FriendlyName read from the native certificate and give an empty
                // string when none is attached.
                if (CurrentCertificate == null || CurrentCertificate.NativeCertificate == null) {
                    result = "";
                } else {
                    result = GetFactory()._wQA(CurrentCertificate.NativeCertificate.PKCS11Label);
                }
            } else if (SBStrUtils.__Global.StringEquals(name, "FriendlyName", true)) {
                if (CurrentCertificate == null || CurrentCertificate.NativeCertificate == null) {
                    result = "";
                } else {
                    result = GetFactory()._wQA(CurrentCertificate.NativeCertificate.GetFriendlyName());
                }
            } else {
                result = base.GetSetting(name);
            }
            return result;
        }
        /// <summary>
        /// Mirror of GetSetting. The same names are stored or routed, and "Ext" names go to
        /// SetExtensionValue with the prefix removed.
        /// </summary>
        protected internal override void SetSetting(string name, string value) {
            if (SBStrUtils.__Global.StringEquals(name, "TempPath", true)) {
                TempPath = GetFactory()._2wb(value);
            } else if (SBStrUtils.__Global.StringEquals(name, "KeyExchangePIN", true)) {
                SetKeyExchangePin(value);
            } else if (SBStrUtils.__Global.StringEquals(name, "SignaturePIN", true)) {
                SetSignaturePin(value);
            } else if (SBStrUtils.__Global.StringEquals(name, "EncAlgorithm", true)) {
                // Text is mapped to an algorithm constant by AlgorithmMapper._fsc. GetSetting maps
                // it back through AlgorithmMapper._02b.
                EncAlgorithm = AlgorithmMapper._fsc(GetFactory()._2wb(value));
            } else if (SBStrUtils.__Global.StringEquals(name, "PfxAlgorithm", true)) {
                PfxAlgorithm = GetFactory()._2wb(value);
            } else if (SBStrUtils.__Global.StringStartsWith(name, "Ext", true)) {
                SetExtensionValue(SBStrUtils.__Global.StringSubstring(name, 3), value);
            } else {
                base.SetSetting(name, value);
            }
        }
        /// <summary>
        /// Creates the three owned buffers and the options object, starts with nothing attached,
        /// and attaches the remote-sign handlers to each buffer's native object. EncAlgorithm
        /// starts at 32767 and PfxAlgorithm empty, which select the empty read-back and the plain
        /// PFX export path.
        /// </summary>
        public CertificateManager(object owner, object data) : base(owner, data) {
            CertificateBuffer = new CertificateInfo();
            CaCertificateBuffer = new CertificateInfo();
            RequestBuffer = new CertificateRequest();
            Settings = new CrlManagerOptions();
            CurrentCertificate = null;
            CurrentCaCertificate = null;
            CurrentRequest = null;
            EncAlgorithm = 32767;
            PfxAlgorithm = "";
            // The owner doubles as the external signer and password source when it implements
            // IPasswordEvents.
            if (owner is IPasswordEvents) {
                ExternalSigner = (IPasswordEvents)owner;
            }
            PrepareRequest(RequestBuffer.NativeRequest);
            PrepareCert(CertificateBuffer.NativeCertificate);
            PrepareCert(CaCertificateBuffer.NativeCertificate);
            ComponentRegistry._vlc()._TMB();
        }
        /// <summary>
        /// Hands each owned buffer and the options to ErrorUtils._0RA, storing back what it leaves
        /// in the ref, before the base class releases its own resources.
        /// </summary>
        public override void ReleaseResources() {
            object disposed = CertificateBuffer;
            ErrorUtils._0RA(ref disposed);
            CertificateBuffer = (CertificateInfo)disposed;
            disposed = CaCertificateBuffer;
            ErrorUtils._0RA(ref disposed);
            CaCertificateBuffer = (CertificateInfo)disposed;
            disposed = RequestBuffer;
            ErrorUtils._0RA(ref disposed);
            RequestBuffer = (CertificateRequest)disposed;
            disposed = Settings;
            ErrorUtils._0RA(ref disposed);
            Settings = (CrlManagerOptions)disposed;
            base.ReleaseResources();
        }
        /// <summary>
        /// Registers use of the shared factory Instance through AcquireConverter;
        /// ReleaseSharedConverter is its counterpart.
        /// </summary>
        public static void AcquireSharedConverter() {
            AcquireConverter(CertificateManager.CertificateManagerFactory.Instance);
        }
        public static void ReleaseSharedConverter() {
            ReleaseConverter(CertificateManager.CertificateManagerFactory.Instance);
        }
        /// <summary>
        /// Writes the current certificate, or else the current request, to a file. For a
        /// certificate, FileType 2 with ExportKey writes the certificate buffer followed by the key
        /// buffer; FileType 3 with a non-empty PfxAlgorithm writes PFX using options parsed from
        /// it. Every other case goes through SaveToFile, where a result of -1 is reported as an
        /// unsupported format. Requests accept only types 1 and 2.
        /// </summary>
        [Action("ExportToFile")]
        public void ExportToFile(string Filename, string Password, int FileType, bool ExportKey) {
            int format;
            System.IO.Stream output;
            byte[] certData, keyData, combined;
            PbeSelection pfxOptions;
            object disposed;
            if (CurrentCertificate != null) {
                // AlgorithmMapper._ud maps FileType to the native format used by SaveToBuffer and
                // SaveToFile.
                format = AlgorithmMapper._ud(FileType);
                // ExportKey is set on the native certificate before the hook and the save calls,
                // so both run with the caller's choice.
                CurrentCertificate.NativeCertificate.ExportKey = ExportKey;
                _6H(0, "CertificateManager.BeforeSave.Certificate", CurrentCertificate.NativeCertificate);
                if (FileType == 2) {
                    if (ExportKey) {
                        certData = CurrentCertificate.NativeCertificate.SaveToBuffer("", format);
                        keyData = CurrentCertificate.NativeCertificate.SaveKeyToBuffer(Password, 2);
                        // The certificate bytes come first and the key bytes right after, with
                        // nothing between them. The key is saved with Password and the fixed
                        // format 2.
                        combined = SBBufferUtils.__Global.SBConcatArrays(certData, keyData);
                        // The output stream comes from ErrorUtils._oLc and is handed to _0RA in
                        // the finally block, even when Write fails.
                        output = ErrorUtils._oLc(Filename);
                        try {
                            output.Write(combined, 0, combined == null ? 0 : combined.Length);
                        } finally {
                            disposed = output;
                            ErrorUtils._0RA(ref disposed);
                            output = (System.IO.Stream)disposed;
                        }
                    } else {
                        // Without the key, only the certificate is saved, with an empty password.
                        CurrentCertificate.NativeCertificate.SaveToFile(Filename, "", format);
                    }
                } else if (FileType == 3 && ((PfxAlgorithm != null ? PfxAlgorithm.Length : 0) > 0)) {
                    pfxOptions = new PbeSelection();
                    try {
                        if (!pfxOptions.ParseAlgorithms(PfxAlgorithm)) {
                            ErrorUtils._iGc(28311573, "Unsupported PFX parameters");
                        }
                        output = ErrorUtils._oLc(Filename);
                        try {
                            CurrentCertificate.NativeCertificate.SaveToStreamPFX(output, Password, pfxOptions.FirstCipher, pfxOptions.SecondCipher, pfxOptions.Kdf, pfxOptions.Hash);
                        } finally {
                            disposed = output;
                            ErrorUtils._0RA(ref disposed);
                            output = (System.IO.Stream)disposed;
                        }
                    } finally {
                        disposed = pfxOptions;
                        ErrorUtils._0RA(ref disposed);
                        pfxOptions = (PbeSelection)disposed;
                    }
                } else if (CurrentCertificate.NativeCertificate.SaveToFile(Filename, Password, format) == -1) {
                    ErrorUtils._iGc(28311573, "Unsupported certificate or certificate request format");
                }
            } else if (CurrentRequest != null) {
                _6H(0, "CertificateManager.BeforeSave.CertificateRequest", CurrentRequest.NativeRequest);
                output = ErrorUtils._oLc(Filename);
                try {
                    // For a request, types 1 and 2 select SaveToStream and SaveToStreamPEM, and
                    // any other type is reported as unsupported.
                    if (FileType == 1) {
                        CurrentRequest.NativeRequest.SaveToStream(output);
                    } else if (FileType == 2) {
                        CurrentRequest.NativeRequest.SaveToStreamPEM(output);
                    } else {
                        ErrorUtils._iGc(28311573, "Unsupported certificate or certificate request format");
                    }
                } finally {
                    disposed = output;
                    ErrorUtils._0RA(ref disposed);
                    output = (System.IO.Stream)disposed;
                }
            } else {
                ErrorUtils._iGc(1048578, "No certificate or certificate request object attached: nothing to export");
            }
        }
        /// <summary>
        /// Stream counterpart of ExportToFile with its own type switch, which does not use
        /// AlgorithmMapper._ud. It passes 2 directly in the combined certificate-and-key case and
        /// has a default PFX save when PfxAlgorithm is empty. Type 4 saves with SaveToStreamSPC.
        /// The method does not release the stream.
        /// </summary>
        [Action("ExportToStream")]
        public void ExportToStream(System.IO.Stream stream, string password, int fileType, bool exportKey) {
            if (CurrentCertificate != null) {
                CurrentCertificate.NativeCertificate.ExportKey = exportKey;
                _6H(0, "CertificateManager.BeforeSave.Certificate", CurrentCertificate.NativeCertificate);
                // Type 1 saves the certificate alone; the key choice is only recorded in
                // ExportKey.
                if (fileType == 1) {
                    CurrentCertificate.NativeCertificate.SaveToStream(stream);
                } else if (fileType == 2) {
                    if (exportKey) {
                        byte[] certData = CurrentCertificate.NativeCertificate.SaveToBuffer("", 2);
                        byte[] keyData = CurrentCertificate.NativeCertificate.SaveKeyToBuffer(password, 2);
                        byte[] combined = SBBufferUtils.__Global.SBConcatArrays(certData, keyData);
                        // Writes the certificate buffer followed by the key buffer, the same
                        // layout as ExportToFile.
                        stream.Write(combined, 0, combined == null ? 0 : combined.Length);
                    } else {
                        CurrentCertificate.NativeCertificate.SaveToStreamPEM(stream, "");
                    }
                } else if (fileType == 3 && ((PfxAlgorithm != null ? PfxAlgorithm.Length : 0) > 0)) {
                    PbeSelection pfxOptions = new PbeSelection();
                    try {
                        if (!pfxOptions.ParseAlgorithms(PfxAlgorithm)) {
                            ErrorUtils._iGc(28311573, "Unsupported PFX parameters");
                        }
                        CurrentCertificate.NativeCertificate.SaveToStreamPFX(stream, password, pfxOptions.FirstCipher, pfxOptions.SecondCipher, pfxOptions.Kdf, pfxOptions.Hash);
                    } finally {
                        object disposed = pfxOptions;
                        ErrorUtils._0RA(ref disposed);
                        pfxOptions = (PbeSelection)disposed;
                    }
                } else if (fileType == 3) {
                    // Type 3 with no PfxAlgorithm uses the PFX save that takes only the password.
                    CurrentCertificate.NativeCertificate.SaveToStreamPFX(stream, password);
                } else if (fileType == 4) {
                    CurrentCertificate.NativeCertificate.SaveToStreamSPC(stream);
                } else {
                    // Types other than 1 to 4 are reported as unsupported for certificates.
                    ErrorUtils._iGc(28311562, "Unsupported certificate format");
                }
            } else if (CurrentRequest != null) {
                _6H(0, "CertificateManager.BeforeSave.CertificateRequest", CurrentRequest.NativeRequest);
                if (fileType == 1) {
                    CurrentRequest.NativeRequest.SaveToStream(stream);
                } else if (fileType == 2) {
                    CurrentRequest.NativeRequest.SaveToStreamPEM(stream);
                } else {
                    ErrorUtils._iGc(28311573, "Unsupported certificate or certificate request format");
                }
            } else {
                ErrorUtils._iGc(1048578, "No certificate or certificate request object attached: nothing to export");
            }
        }
        /// <summary>
        /// Returns the certificate export as bytes, using the same dispatch as ExportToFile:
        /// certificate plus key for type 2 with exportKey, parsed PFX options for type 3 with a
        /// non-empty PfxAlgorithm, and SaveToBuffer with the password otherwise. Only
        /// CurrentCertificate is considered; ExportCsr handles requests.
        /// </summary>
        [Action("ExportCert")]
        public byte[] ExportCert(string password, int fileType, bool exportKey) {
            int format;
            byte[] certData, keyData;
            PbeSelection pfxOptions;
            System.IO.MemoryStream buffer;
            int saveResult;
            byte[] result = default;
            if (CurrentCertificate != null) {
                format = AlgorithmMapper._ud(fileType);
                CurrentCertificate.NativeCertificate.ExportKey = exportKey;
                _6H(0, "CertificateManager.BeforeSave.Certificate", CurrentCertificate.NativeCertificate);
                if (fileType == 2) {
                    if (exportKey) {
                        certData = CurrentCertificate.NativeCertificate.SaveToBuffer("", format);
                        keyData = CurrentCertificate.NativeCertificate.SaveKeyToBuffer(password, 2);
                        result = SBBufferUtils.__Global.SBConcatArrays(certData, keyData);
                    } else {
                        result = CurrentCertificate.NativeCertificate.SaveToBuffer("", format);
                    }
                } else if (fileType == 3 && ((PfxAlgorithm != null ? PfxAlgorithm.Length : 0) > 0)) {
                    pfxOptions = new PbeSelection();
                    object disposed;
                    try {
                        if (!pfxOptions.ParseAlgorithms(PfxAlgorithm)) {
                            ErrorUtils._iGc(28311573, "Unsupported PFX parameters");
                        }
                        buffer = new System.IO.MemoryStream();
                        try {
                            // A non-zero result from SaveToStreamPFX is passed on as the error
                            // code of the report. Zero leads to reading the buffer back with
                            // StreamReadAll.
                            saveResult = CurrentCertificate.NativeCertificate.SaveToStreamPFX((System.IO.Stream)buffer, password, pfxOptions.FirstCipher, pfxOptions.SecondCipher, pfxOptions.Kdf, pfxOptions.Hash);
                            if (saveResult == 0) {
                                result = SBStreams.__Global.StreamReadAll(buffer);
                            } else {
                                ErrorUtils._iGc(saveResult, "Operation failed");
                            }
                        } finally {
                            disposed = buffer;
                            ErrorUtils._0RA(ref disposed);
                            buffer = (System.IO.MemoryStream)disposed;
                        }
                    } finally {
                        disposed = pfxOptions;
                        ErrorUtils._0RA(ref disposed);
                        pfxOptions = (PbeSelection)disposed;
                    }
                } else {
                    result = CurrentCertificate.NativeCertificate.SaveToBuffer(password, format);
                }
            } else {
                ErrorUtils._iGc(1048578, "No certificate or certificate request object attached: nothing to export");
            }
            return result;
        }
        /// <summary>
        /// Exports only the request: 1 selects SaveToBuffer and 2 selects SaveToBufferPEM.
        /// </summary>
        [Action("ExportCSR")]
        public byte[] ExportCsr(int fileType) {
            byte[] result = default;
            if (CurrentRequest != null) {
                _6H(0, "CertificateManager.BeforeSave.CertificateRequest", CurrentRequest.NativeRequest);
                if (fileType == 1) {
                    result = CurrentRequest.NativeRequest.SaveToBuffer();
                } else if (fileType == 2) {
                    result = CurrentRequest.NativeRequest.SaveToBufferPEM();
                } else {
                    ErrorUtils._iGc(28311573, "Unsupported certificate or certificate request format");
                }
            } else {
                ErrorUtils._iGc(1048578, "No certificate or certificate request object attached: nothing to export");
            }
            return result;
        }
        /// <summary>
        /// Exports the private key of the certificate, or of the request when no certificate is
        /// attached. For the certificate, AlgorithmMapper._Ff maps keyType to a format. A request
        /// accepts key types 1, 2 and 5 only; 2 and 5 use the password and 1 does not.
        /// </summary>
        [Action("ExportKey")]
        public byte[] ExportKey(string password, int keyType) {
            int format;
            byte[] result = default;
            if (CurrentCertificate != null) {
                format = AlgorithmMapper._Ff(keyType);
                result = CurrentCertificate.NativeCertificate.SaveKeyToBuffer(password, format);
            } else if (CurrentRequest != null) {
                if (keyType == 1) {
                    result = CurrentRequest.NativeRequest.SaveKeyToBuffer();
                } else if (keyType == 2) {
                    result = CurrentRequest.NativeRequest.SaveKeyToBufferPEM(password);
                } else if (keyType == 5) {
                    result = CurrentRequest.NativeRequest.SaveKeyToBufferPVK(password);
                } else {
                    ErrorUtils._iGc(28311573, "Unsupported certificate or certificate request format");
                }
            } else {
                ErrorUtils._iGc(1048578, "No certificate or certificate request object attached: nothing to export");
            }
            return result;
        }
        [Action("ExportKeyToFile")]
        public void ExportKeyToFile(string fileName, string password, int keyType) {
            // The key bytes come from ExportKey, so its certificate-before-request rule and its
            // type checks apply here too.
            byte[] keyData = ExportKey(password, keyType);
            try {
                System.IO.Stream output = ErrorUtils._oLc(fileName);
                try {
                    output.Write(keyData, 0, keyData == null ? 0 : keyData.Length);
                } finally {
                    object disposed = output;
                    ErrorUtils._0RA(ref disposed);
                    output = (System.IO.Stream)disposed;
                }
            } finally {
                // Drops the local reference to the key bytes once the write has finished or
                // failed.
                keyData = null;
            }
        }
        [Action("ExportKeyToStream")]
        public void ExportKeyToStream(System.IO.Stream stream, string password, int keyType) {
            // Same source as ExportKeyToFile. The stream is written to but not released here.
            byte[] keyData = ExportKey(password, keyType);
            try {
                stream.Write(keyData, 0, keyData == null ? 0 : keyData.Length);
            } finally {
                keyData = null;
            }
        }
        [Action("Download")]
        public void Download(string url) {
        }
        /// <summary>
        /// Returns 0 for a valid signature and 2 for an invalid one. It returns 3 when a
        /// certificate that is not self-signed has no CA certificate to check against. A
        /// self-signed certificate is checked on its own, any other certificate against
        /// CurrentCaCertificate, and a request checks its own signature.
        /// </summary>
        [Action("Validate")]
        public int Validate() {
            int result = 1;
            if (CurrentCertificate != null) {
                _6H(0, "CertificateManager.BeforeValidate.Certificate", CurrentCertificate.NativeCertificate);
                if (CurrentCertificate.NativeCertificate.SelfSigned) {
                    if (CurrentCertificate.NativeCertificate.Validate()) {
                        result = 0;
                    } else {
                        result = 2;
                    }
                } else if (CurrentCaCertificate == null) {
                    result = 3;
                } else {
                    _6H(0, "CertificateManager.BeforeValidate.CACertificate", CurrentCaCertificate.NativeCertificate);
                    if (CurrentCertificate.NativeCertificate.ValidateWithCA(CurrentCaCertificate.NativeCertificate)) {
                        result = 0;
                    } else {
                        result = 2;
                    }
                }
            } else if (CurrentRequest != null) {
                _6H(0, "CertificateManager.BeforeValidate.CertificateRequest", CurrentRequest.NativeRequest);
                if (CurrentRequest.NativeRequest.ValidateSignature()) {
                    result = 0;
                } else {
                    result = 2;
                }
            } else {
                ErrorUtils._iGc(1048578, "No certificate or certificate request object attached: nothing to export");
            }
            return result;
        }
        /// <summary>
        /// Chooses the issuing path from what is attached. With no CA certificate, the result is
        /// self-signed. With a CA certificate and a request, the request path runs. With a CA
        /// certificate alone, a certificate is issued under that CA.
        /// </summary>
        [Action("Generate")]
        public void Generate(int keyBits) {
            CertificateManager.GenerationContext context;
            context = default(CertificateManager.GenerationContext);
            context.Owner = this;
            context.Flags = keyBits;
            // A missing certificate is replaced by the owned buffer, so Generate works on an empty
            // manager and the result appears under Certificate.
            if (CurrentCertificate == null) {
                CurrentCertificate = CertificateBuffer;
            }
            if (CurrentCaCertificate == null) {
                GenerateSelfSigned(ref context);
            } else if (CurrentRequest != null) {
                // When both a CA certificate and a request are attached, the request path wins, so
                // GenerateWithCa is not reached while a request is present.
                GenerateFromRequest(ref context);
            } else {
                GenerateWithCa(ref context);
            }
        }
        /// <summary>
        /// Generates the request or certificate around a key supplied in keyData instead of a new
        /// one. The first part works out the key algorithm and EC curve from the request or
        /// certificate and passes them to CreateKeyInstance. Without a known algorithm, the factory
        /// is called with the raw data only. The key material and the factory are released in
        /// finally blocks.
        /// </summary>
        [Action("GenerateExternal")]
        public void GenerateExternal(bool forRequest, byte[] keyData, string keyPassword) {
            int sigAlgorithm;
            int keyAlgorithm = -1;
            int hashAlgorithm, normalized;
            SBAlgorithmIdentifier.TElAlgorithmIdentifier sigAlgId, keyAlgId;
            SBPublicKeyCrypto.TElPublicKeyCryptoFactory factory;
            SBPublicKeyCrypto.TElPublicKeyMaterial keyMaterial;
            int curve;
            int fallbackCurve = -1;
            // Default hash constant used when no hash name maps to a known value.
            hashAlgorithm = 28932;
            object disposed;
            bool useRequestAlgorithm;
            // Hints come from the request only when forRequest is set and the request has a
            // configured key algorithm name. Otherwise, for certificate generation, they come from
            // the certificate's cached algorithm and curve names.
            if (forRequest && (CurrentRequest != null)) {
                string requestAlgorithm = CurrentRequest._EtB();
                useRequestAlgorithm = (requestAlgorithm != null ? requestAlgorithm.Length : 0) > 0;
            } else {
                useRequestAlgorithm = false;
            }
            if (useRequestAlgorithm) {
                keyAlgorithm = AlgorithmMapper._hWB(CurrentRequest._EtB());
                fallbackCurve = AlgorithmMapper._uyb(CurrentRequest._ARc);
            } else {
                bool useCertificateAlgorithm;
                if (!forRequest && (CurrentCertificate != null)) {
                    string certificateAlgorithm = CurrentCertificate.CachedPublicKeyAlgorithm;
                    useCertificateAlgorithm = (certificateAlgorithm != null ? certificateAlgorithm.Length : 0) > 0;
                } else {
                    useCertificateAlgorithm = false;
                }
                if (useCertificateAlgorithm) {
                    keyAlgorithm = AlgorithmMapper._hWB(CurrentCertificate.CachedPublicKeyAlgorithm);
                    fallbackCurve = AlgorithmMapper._uyb(CurrentCertificate.CurveName);
                }
            }
            curve = -1;
            normalized = -1;
            // Only the normalized EC constants 29701 and 29702 look for a curve.
            if (keyAlgorithm >= 0 && keyAlgorithm != 32767) {
                normalized = SBConstants.__Global.NormalizeAlgorithmConstant(keyAlgorithm);
                if (normalized == 29701 || normalized == 29702) {
                    sigAlgId = new SBAlgorithmIdentifier.TElECAlgorithmIdentifier();
                    try {
                        sigAlgId.Algorithm = keyAlgorithm;
                        // A temporary EC identifier created for keyAlgorithm supplies the curve
                        // OID it starts with. That OID is turned into a curve constant, and the
                        // identifier is released right after.
                        curve = SBECCommon.__Global.GetCurveByOID((sigAlgId as SBAlgorithmIdentifier.TElECAlgorithmIdentifier).Curve);
                        // 25088 from GetCurveByOID is replaced by the curve taken from the request
                        // or certificate, which stays -1 when none was named.
                        if (curve == 25088) {
                            curve = fallbackCurve;
                        }
                    } finally {
                        disposed = sigAlgId;
                        ErrorUtils._0RA(ref disposed);
                        sigAlgId = (SBAlgorithmIdentifier.TElAlgorithmIdentifier)disposed;
                    }
                }
            }
            factory = new SBPublicKeyCrypto.TElPublicKeyCryptoFactory((SBCryptoProv.TElCustomCryptoProvider)null);
            try {
                // normalized stays -1 when no algorithm was found or it equals 32767. That selects
                // the CreateKeyInstance overload without algorithm and curve.
                if (normalized == -1) {
                    keyMaterial = factory.CreateKeyInstance(keyData, 0, keyData == null ? 0 : keyData.Length, keyPassword);
                } else {
                    keyMaterial = factory.CreateKeyInstance(normalized, curve, keyData, 0, keyData == null ? 0 : keyData.Length, keyPassword);
                }
                // Key data that the factory cannot turn into key material is reported as an
                // unsupported key type.
                if (keyMaterial == null) {
                    ErrorUtils._iGc(1048577, "Unsupported key type");
                }
                try {
                    if (forRequest) {
                        // External generation of a request is refused unless Settings._FGc is 0 or
                        // 2.
                        if (Settings._FGc != 0 && Settings._FGc != 2) {
                            ErrorUtils._iGc(1048578, "External generation requires external signing to be enabled too");
                        }
                        if (CurrentRequest == null) {
                            CurrentRequest = RequestBuffer;
                        }
                        string requestKeyAlgorithm = CurrentRequest._EtB();
                        if ((requestKeyAlgorithm != null ? requestKeyAlgorithm.Length : 0) > 0) {
                            // 32767 from the mapper becomes 0 for the key and 28932 for the hash,
                            // so an unknown name still produces a signature algorithm.
                            keyAlgorithm = AlgorithmMapper._hWB(CurrentRequest._EtB());
                            if (keyAlgorithm == 32767) {
                                keyAlgorithm = 0;
                            }
                            hashAlgorithm = AlgorithmMapper._F9(CurrentRequest._2M);
                            if (hashAlgorithm == 32767) {
                                hashAlgorithm = 28932;
                            }
                            sigAlgorithm = SBConstants.__Global.GetSigAlgorithmByHashAlgorithm(keyAlgorithm, hashAlgorithm);
                        } else {
                            // Without a configured algorithm, GetDefaultSigAlgorithm derives one
                            // from the type of the supplied key material.
                            sigAlgorithm = GetDefaultSigAlgorithm(AlgorithmMapper._F9(CurrentRequest._2M), keyMaterial);
                        }
                        // The key algorithm is derived again from the chosen signature algorithm,
                        // so the key and signature identifiers come from one value.
                        keyAlgorithm = SBConstants.__Global.GetKeyAlgorithmBySigAlgorithm(sigAlgorithm);
                        sigAlgId = SBAlgorithmIdentifier.TElAlgorithmIdentifier.CreateByAlgorithm(sigAlgorithm);
                        try {
                            keyAlgId = SBAlgorithmIdentifier.TElAlgorithmIdentifier.CreateByAlgorithm(keyAlgorithm);
                            try {
                                OptionallyTuneupECParams(keyAlgId, sigAlgId, keyAlgorithm);
                                OptionallyTuneupRSAParams(keyAlgId, sigAlgId, hashAlgorithm);
                                CurrentRequest.NativeRequest.PreserveKeyMaterial = true;
                                CurrentRequest.NativeRequest.SetKeyMaterial(keyMaterial);
                                // This path sets the remote-signing parameters regardless of _FGc,
                                // whereas GenerateCsr sets them only when _FGc is 2.
                                CurrentRequest.NativeRequest.RemoteSigningParams.CertificateIndex = 0;
                                CurrentRequest.NativeRequest.RemoteSigningParams.ExternalHashCalculation = Settings._6kA;
                                _6H(0, "CertificateManager.BeforeGenerateCSR.CertificateRequest", CurrentRequest.NativeRequest);
                                // The key size is passed as 0; the key material was set just
                                // above.
                                CurrentRequest.NativeRequest.Generate(keyAlgId, 0, sigAlgId);
                                _6H(0, "CertificateManager.AfterGenerateCSR.CertificateRequest", CurrentRequest.NativeRequest);
                            } finally {
                                disposed = keyAlgId;
                                ErrorUtils._0RA(ref disposed);
                                keyAlgId = (SBAlgorithmIdentifier.TElAlgorithmIdentifier)disposed;
                            }
                        } finally {
                            disposed = sigAlgId;
                            ErrorUtils._0RA(ref disposed);
                            sigAlgId = (SBAlgorithmIdentifier.TElAlgorithmIdentifier)disposed;
                        }
                    } else {
                        if (CurrentCertificate == null) {
                            CurrentCertificate = CertificateBuffer;
                        }
                        // Self-signed external generation applies the same _FGc check as the
                        // request path and derives the algorithms from the certificate's cached
                        // names.
                        if (CurrentCaCertificate == null) {
                            if (Settings._FGc != 0 && Settings._FGc != 2) {
                                ErrorUtils._iGc(1048578, "External generation requires external signing to be enabled too");
                            }
                            string selfKeyAlgorithm = CurrentCertificate.CachedPublicKeyAlgorithm;
                            if ((selfKeyAlgorithm != null ? selfKeyAlgorithm.Length : 0) > 0) {
                                keyAlgorithm = AlgorithmMapper._hWB(CurrentCertificate.CachedPublicKeyAlgorithm);
                                hashAlgorithm = AlgorithmMapper._F9(CurrentCertificate.SignatureHashName);
                                if (hashAlgorithm == 32767) {
                                    hashAlgorithm = 28932;
                                }
                                sigAlgorithm = SBConstants.__Global.GetSigAlgorithmByHashAlgorithm(keyAlgorithm, hashAlgorithm);
                            } else {
                                // Without a cached key algorithm name, GetDefaultSigAlgorithm
                                // picks from the type of the supplied key material.
                                sigAlgorithm = GetDefaultSigAlgorithm(AlgorithmMapper._F9(CurrentCertificate.SignatureHashName), keyMaterial);
                            }
                            keyAlgorithm = SBConstants.__Global.GetKeyAlgorithmBySigAlgorithm(sigAlgorithm);
                            sigAlgId = SBAlgorithmIdentifier.TElAlgorithmIdentifier.CreateByAlgorithm(sigAlgorithm);
                            try {
                                keyAlgId = SBAlgorithmIdentifier.TElAlgorithmIdentifier.CreateByAlgorithm(keyAlgorithm);
                                try {
                                    OptionallyTuneupECParams(keyAlgId, sigAlgId, keyAlgorithm);
                                    OptionallyTuneupRSAParams(keyAlgId, sigAlgId, hashAlgorithm);
                                    CurrentCertificate.NativeCertificate.PreserveKeyMaterial = true;
                                    CurrentCertificate.NativeCertificate.SetKeyMaterial(keyMaterial);
                                    CurrentCertificate.NativeCertificate.RemoteSigningParams.CertificateIndex = 0;
                                    CurrentCertificate.NativeCertificate.RemoteSigningParams.ExternalHashCalculation = Settings._6kA;
                                    _6H(0, "CertificateManager.BeforeGenerate.Certificate", CurrentCertificate.NativeCertificate);
                                    CurrentCertificate.NativeCertificate.Generate(keyAlgId, sigAlgId, 0);
                                    _6H(0, "CertificateManager.AfterGenerate.Certificate", CurrentCertificate.NativeCertificate);
                                } finally {
                                    disposed = keyAlgId;
                                    ErrorUtils._0RA(ref disposed);
                                    keyAlgId = (SBAlgorithmIdentifier.TElAlgorithmIdentifier)disposed;
                                }
                            } finally {
                                disposed = sigAlgId;
                                ErrorUtils._0RA(ref disposed);
                                sigAlgId = (SBAlgorithmIdentifier.TElAlgorithmIdentifier)disposed;
                            }
                        } else {
                            // With an issuer attached, the signature algorithm follows the CA's
                            // public key algorithm. A configured hash name is also stored as the
                            // certificate's PreferredHashAlgorithm, as in GenerateWithCa.
                            string caKeyAlgorithm = CurrentCertificate.CachedPublicKeyAlgorithm;
                            if ((caKeyAlgorithm != null ? caKeyAlgorithm.Length : 0) > 0) {
                                keyAlgorithm = AlgorithmMapper._hWB(CurrentCertificate.CachedPublicKeyAlgorithm);
                            } else {
                                keyAlgorithm = 0;
                            }
                            string hashName = CurrentCertificate.SignatureHashName;
                            if ((hashName != null ? hashName.Length : 0) > 0) {
                                hashAlgorithm = AlgorithmMapper._F9(CurrentCertificate.SignatureHashName);
                                if (hashAlgorithm == 32767) {
                                    hashAlgorithm = 28932;
                                }
                                sigAlgorithm = SBConstants.__Global.GetSigAlgorithmByHashAlgorithm(CurrentCaCertificate.NativeCertificate.PublicKeyAlgorithm, hashAlgorithm);
                                CurrentCertificate.NativeCertificate.PreferredHashAlgorithm = hashAlgorithm;
                            } else {
                                sigAlgorithm = SBConstants.__Global.GetSigAlgorithmByKeyAlgorithm(CurrentCaCertificate.NativeCertificate.PublicKeyAlgorithm);
                            }
                            keyAlgorithm = SBConstants.__Global.GetKeyAlgorithmBySigAlgorithm(keyAlgorithm);
                            sigAlgId = SBAlgorithmIdentifier.TElAlgorithmIdentifier.CreateByAlgorithm(sigAlgorithm);
                            try {
                                keyAlgId = SBAlgorithmIdentifier.TElAlgorithmIdentifier.CreateByAlgorithm(keyAlgorithm);
                                try {
                                    OptionallyTuneupECParams(keyAlgId, sigAlgId, keyAlgorithm);
                                    OptionallyTuneupRSAParams(keyAlgId, sigAlgId, hashAlgorithm);
                                    CurrentCertificate.NativeCertificate.PreserveKeyMaterial = true;
                                    CurrentCertificate.NativeCertificate.SetKeyMaterial(keyMaterial);
                                    // Remote-signing parameters are set here only when _FGc is 2.
                                    if (Settings._FGc == 2) {
                                        CurrentCertificate.NativeCertificate.RemoteSigningParams.CertificateIndex = 0;
                                        CurrentCertificate.NativeCertificate.RemoteSigningParams.ExternalHashCalculation = Settings._6kA;
                                    }
                                    _6H(0, "CertificateManager.BeforeGenerate.CACertificate", CurrentCaCertificate.NativeCertificate);
                                    _6H(0, "CertificateManager.BeforeGenerate.Certificate", CurrentCertificate.NativeCertificate);
                                    // The CA certificate is passed as issuer; the supplied key
                                    // becomes the new certificate's key.
                                    CurrentCertificate.NativeCertificate.Generate(CurrentCaCertificate.NativeCertificate, keyAlgId, sigAlgId, 0);
                                    _6H(0, "CertificateManager.AfterGenerate.Certificate", CurrentCertificate.NativeCertificate);
                                } finally {
                                    disposed = keyAlgId;
                                    ErrorUtils._0RA(ref disposed);
                                    keyAlgId = (SBAlgorithmIdentifier.TElAlgorithmIdentifier)disposed;
                                }
                            } finally {
                                disposed = sigAlgId;
                                ErrorUtils._0RA(ref disposed);
                                sigAlgId = (SBAlgorithmIdentifier.TElAlgorithmIdentifier)disposed;
                            }
                        }
                    }
                } finally {
                    disposed = keyMaterial;
                    ErrorUtils._0RA(ref disposed);
                    keyMaterial = (SBPublicKeyCrypto.TElPublicKeyMaterial)disposed;
                }
            } finally {
                disposed = factory;
                ErrorUtils._0RA(ref disposed);
                factory = (SBPublicKeyCrypto.TElPublicKeyCryptoFactory)disposed;
            }
        }
        [Action("GenerateAsyncBegin")]
        public string GenerateAsyncBegin(int keyBits) {
            ErrorUtils._YcA();
            string result = default;
            return result;
        }
        [Action("GenerateAsyncEnd")]
        public void GenerateAsyncEnd(string asyncReply) {
            ErrorUtils._YcA();
        }
        /// <summary>
        /// Generates a new key pair and request into the current request, or into RequestBuffer
        /// when none is attached. Key algorithm and hash come from the request's configured names,
        /// with 0 and 28932 as fallbacks. Without a configured algorithm, the signature algorithm
        /// is 8. keyBits goes straight to the native Generate call.
        /// </summary>
        [Action("GenerateCSR")]
        public void GenerateCsr(int keyBits) {
            if (CurrentRequest == null) {
                CurrentRequest = RequestBuffer;
            }
            int sigAlgorithm, keyAlgorithm;
            int hashAlgorithm = 28932;
            string requestKeyAlgorithm = CurrentRequest._EtB();
            if ((requestKeyAlgorithm != null ? requestKeyAlgorithm.Length : 0) > 0) {
                keyAlgorithm = AlgorithmMapper._hWB(CurrentRequest._EtB());
                // Both a negative constant and 32767 fall back to 0 here, a wider check than in
                // GenerateExternal.
                if (keyAlgorithm < 0 || keyAlgorithm == 32767) {
                    keyAlgorithm = 0;
                }
                hashAlgorithm = AlgorithmMapper._F9(CurrentRequest._2M);
                if (hashAlgorithm == 32767) {
                    hashAlgorithm = 28932;
                }
                sigAlgorithm = SBConstants.__Global.GetSigAlgorithmByHashAlgorithm(keyAlgorithm, hashAlgorithm);
            } else {
                sigAlgorithm = 8;
            }
            // The key algorithm is derived from the chosen signature algorithm, replacing the
            // value above.
            keyAlgorithm = SBConstants.__Global.GetKeyAlgorithmBySigAlgorithm(sigAlgorithm);
            SBAlgorithmIdentifier.TElAlgorithmIdentifier sigAlgId = SBAlgorithmIdentifier.TElAlgorithmIdentifier.CreateByAlgorithm(sigAlgorithm);
            SBAlgorithmIdentifier.TElAlgorithmIdentifier keyAlgId;
            object disposed;
            try {
                keyAlgId = SBAlgorithmIdentifier.TElAlgorithmIdentifier.CreateByAlgorithm(keyAlgorithm);
                try {
                    OptionallyTuneupECParams(keyAlgId, sigAlgId, keyAlgorithm);
                    OptionallyTuneupRSAParams(keyAlgId, sigAlgId, hashAlgorithm);
                    // Remote-signing parameters are set only when Settings._FGc is 2; otherwise
                    // the request keeps whatever it had.
                    if (Settings._FGc == 2) {
                        CurrentRequest.NativeRequest.RemoteSigningParams.CertificateIndex = 0;
                        CurrentRequest.NativeRequest.RemoteSigningParams.ExternalHashCalculation = Settings._6kA;
                    }
                    _6H(0, "CertificateManager.BeforeGenerateCSR.CertificateRequest", CurrentRequest.NativeRequest);
                    CurrentRequest.NativeRequest.Generate(keyAlgId, keyBits, sigAlgId);
                    _6H(0, "CertificateManager.AfterGenerateCSR.CertificateRequest", CurrentRequest.NativeRequest);
                } finally {
                    disposed = keyAlgId;
                    ErrorUtils._0RA(ref disposed);
                    keyAlgId = (SBAlgorithmIdentifier.TElAlgorithmIdentifier)disposed;
                }
            } finally {
                disposed = sigAlgId;
                ErrorUtils._0RA(ref disposed);
                sigAlgId = (SBAlgorithmIdentifier.TElAlgorithmIdentifier)disposed;
            }
        }
        /// <summary>
        /// Copies the bytes into a memory stream rewound to position 0 and reuses ImportFromStream.
        /// The certificate-then-request fallback and the password prompt therefore apply to byte
        /// input too.
        /// </summary>
        [Action("ImportCert")]
        public void ImportCert(byte[] certBytes, string password) {
            System.IO.MemoryStream buffer = new System.IO.MemoryStream();
            try {
                buffer.Write(certBytes, 0, certBytes == null ? 0 : certBytes.Length);
                buffer.Position = 0L;
                ImportFromStream(buffer, password);
            } finally {
                object disposed = buffer;
                ErrorUtils._0RA(ref disposed);
                buffer = (System.IO.MemoryStream)disposed;
            }
        }
        /// <summary>
        /// Detaches both certificate and request. It then tries the file as a certificate in
        /// CertificateBuffer and, if that did not load, as a request in RequestBuffer. A missing
        /// file is reported first. If the request attempt fails too, the failure is reported as
        /// "Unrecognized object format".
        /// </summary>
        [Action("ImportFromFile")]
        public void ImportFromFile(string path, string password) {
            CurrentCertificate = null;
            CurrentRequest = null;
            bool cancelled;
            string newPassword;
            string[] passwordHolder;
            bool[] cancelHolder;
            bool loaded = false;
            if (!ErrorUtils._QFc(path)) {
                ErrorUtils._iGc(1048583, "The input file does not exist");
            }
            // The buffer's cached curve and key algorithm names are cleared before loading.
            CertificateBuffer.CurveName = "";
            CertificateBuffer.PublicKeyAlgorithm = "";
            try {
                CrlLoader.LoadCertificate(CertificateBuffer.NativeCertificate, path, password);
                _6H(0, "CertificateManager.AfterLoad.Certificate", CertificateBuffer.NativeCertificate);
                loaded = true;
            } catch (BlackboxException loadError) {
                // 7426 and 7955 are the two codes that lead to a password prompt. Any other
                // BlackboxException falls through with loaded still false, so the file is then
                // tried as a request.
                if (loadError._iSb() == 7426 || loadError._iSb() == 7955) {
                    cancelled = false;
                    newPassword = "";
                    passwordHolder = ErrorUtils._UZb(newPassword);
                    cancelHolder = ErrorUtils._TxB(cancelled);
                    // Here the retry runs even without an ExternalSigner, using whatever the
                    // holders contain; ImportFromStream prompts and retries only when an
                    // ExternalSigner exists.
                    if (ExternalSigner != null) {
                        ExternalSigner.FirePasswordNeeded(passwordHolder, cancelHolder);
                    }
                    newPassword = ErrorUtils._bec(passwordHolder);
                    cancelled = ErrorUtils._g1A(cancelHolder);
                    if (!cancelled) {
                        // An exception from this retry leaves the method, because the catch
                        // clauses of the same try do not cover code inside a catch block.
                        CrlLoader.LoadCertificate(CertificateBuffer.NativeCertificate, path, newPassword);
                        _6H(0, "CertificateManager.AfterLoad.Certificate", CertificateBuffer.NativeCertificate);
                        CurrentCertificate = CertificateBuffer;
                        loaded = true;
                    } else {
                        ErrorUtils._iGc(1048582, "Cancelled by the user");
                    }
                }
            } catch (System.Exception) {
            }
            // loaded decides between the certificate and the request attempt. CurrentCertificate
            // is set here for both the first load and the retry.
            if (loaded) {
                CurrentCertificate = CertificateBuffer;
            } else {
                try {
                    CrlLoader.LoadCSR(RequestBuffer.NativeRequest, path);
                    CurrentRequest = RequestBuffer;
                    _6H(0, "CertificateManager.AfterLoad.CertificateRequest", CurrentRequest.NativeRequest);
                } catch (System.Exception) {
                    ErrorUtils._iGc(28311574, "Unrecognized object format");
                }
            }
        }
        /// <summary>
        /// Same certificate-then-request order as ImportFromFile, on a stream. The stream is
        /// rewound with SetStreamPosition before the password retry and before the request attempt.
        /// A BlackboxException from the request load is rethrown unchanged; other exceptions go to
        /// ErrorLogger._BCb with "Unrecognized object format".
        /// </summary>
        [Action("ImportFromStream")]
        public void ImportFromStream(System.IO.Stream stream, string password) {
            CurrentCertificate = null;
            CurrentRequest = null;
            bool cancelled;
            string newPassword;
            string[] passwordHolder;
            bool[] cancelHolder;
            bool loaded = false;
            System.IO.Stream source = stream;
            CertificateBuffer.CurveName = "";
            CertificateBuffer.PublicKeyAlgorithm = "";
            BlackboxException loadError;
            System.Exception lastError;
            try {
                CrlLoader.LoadCertificate(CertificateBuffer.NativeCertificate, source, password);
                _6H(0, "CertificateManager.AfterLoad.Certificate", CertificateBuffer.NativeCertificate);
                loaded = true;
            } catch (BlackboxException certificateError) {
                loadError = certificateError;
                // The prompt and retry happen only when an ExternalSigner exists. Otherwise a
                // password error falls through to the request attempt.
                if ((loadError._iSb() == 7426 || loadError._iSb() == 7955) && ExternalSigner != null) {
                    cancelled = false;
                    newPassword = "";
                    passwordHolder = ErrorUtils._UZb(newPassword);
                    cancelHolder = ErrorUtils._TxB(cancelled);
                    ExternalSigner.FirePasswordNeeded(passwordHolder, cancelHolder);
                    newPassword = ErrorUtils._bec(passwordHolder);
                    cancelled = ErrorUtils._g1A(cancelHolder);
                    if (!cancelled) {
                        // The first load has already moved the stream, so it is rewound before the
                        // retry reads it again.
                        SBStreams.__Global.SetStreamPosition(source, 0L);
                        CrlLoader.LoadCertificate(CertificateBuffer.NativeCertificate, source, newPassword);
                        _6H(0, "CertificateManager.AfterLoad.Certificate", CertificateBuffer.NativeCertificate);
                        loaded = true;
                    } else {
                        ErrorUtils._iGc(1048582, "Cancelled by the user");
                    }
                }
            } catch (System.Exception otherError) {
                lastError = otherError;
            }
            if (loaded) {
                CurrentCertificate = CertificateBuffer;
            } else {
                try {
                    // Rewound again because the certificate attempt consumed part or all of the
                    // stream.
                    SBStreams.__Global.SetStreamPosition(source, 0L);
                    CrlLoader.LoadCSR(RequestBuffer.NativeRequest, source);
                    CurrentRequest = RequestBuffer;
                    _6H(0, "CertificateManager.AfterLoad.CertificateRequest", CurrentRequest.NativeRequest);
                } catch (BlackboxException requestError) {
                    loadError = requestError;
                    // A BlackboxException from the request load keeps its own code rather than
                    // being replaced by the format message.
                    throw;
                } catch (System.Exception requestError) {
                    lastError = requestError;
                    ErrorLogger._BCb(lastError, 28311574, "Unrecognized object format");
                }
            }
        }
        /// <summary>
        /// Only an X509Certificate2 is accepted; its content goes into CertificateBuffer through
        /// FromX509Certificate2. Any other object, including null, is reported as an unsupported
        /// format. Certificate and request are detached first, even when the object is rejected.
        /// </summary>
        [Action("ImportFromObject")]
        public void ImportFromObject(object source) {
            CurrentCertificate = null;
            CurrentRequest = null;
            bool loaded = false;
            CertificateBuffer.CurveName = "";
            CertificateBuffer.PublicKeyAlgorithm = "";
            if (source is System.Security.Cryptography.X509Certificates.X509Certificate2) {
                CertificateBuffer.NativeCertificate.FromX509Certificate2(source as System.Security.Cryptography.X509Certificates.X509Certificate2);
                loaded = true;
            }
            if (loaded) {
                CurrentCertificate = CertificateBuffer;
            } else {
                ErrorUtils._iGc(28311562, "Unsupported certificate format");
            }
        }
        /// <summary>
        /// Attaches a private key from bytes to the current certificate. There is no request
        /// variant, so a manager holding only a request reports "No certificate provided".
        /// </summary>
        [Action("ImportKey")]
        public void ImportKey(byte[] keyBytes, string password) {
            if (CurrentCertificate != null) {
                CrlLoader.LoadPrivateKey(CurrentCertificate.NativeCertificate, keyBytes, 0, keyBytes == null ? 0 : keyBytes.Length, password);
            } else {
                ErrorUtils._iGc(1048578, "No certificate provided");
            }
        }
        /// <summary>
        /// Loads the key from a file path into the current certificate's native object.
        /// </summary>
        [Action("ImportKeyFromFile")]
        public void ImportKeyFromFile(string path, string password) {
            if (CurrentCertificate != null) {
                CrlLoader.LoadPrivateKey(CurrentCertificate.NativeCertificate, path, password);
            } else {
                ErrorUtils._iGc(1048578, "No certificate provided");
            }
        }
        /// <summary>
        /// Loads the key from a stream into the current certificate's native object.
        /// </summary>
        [Action("ImportKeyFromStream")]
        public void ImportKeyFromStream(System.IO.Stream stream, string password) {
            if (CurrentCertificate != null) {
                CrlLoader.LoadPrivateKey(CurrentCertificate.NativeCertificate, stream, password);
            } else {
                ErrorUtils._iGc(1048578, "No certificate provided");
            }
        }
        /// <summary>
        /// Signs the current certificate again after edits. A self-signed certificate is signed
        /// with its own private key; any other uses CurrentCaCertificate, which must have a private
        /// key. PreferredHashAlgorithm is set to 28932 only while it is still 32767.
        /// </summary>
        [Action("Update")]
        public void Update() {
            if (CurrentCertificate == null) {
                ErrorUtils._iGc(1048578, "No certificate provided");
            }
            // The self-signed case is checked before the issuer, so an attached CA certificate is
            // ignored for a self-signed certificate.
            if (CurrentCertificate.NativeCertificate.SelfSigned) {
                if (!CurrentCertificate.NativeCertificate.PrivateKeyExists) {
                    ErrorUtils._iGc(1048581, "Private key not found");
                }
                if (CurrentCertificate.NativeCertificate.PreferredHashAlgorithm == 32767) {
                    CurrentCertificate.NativeCertificate.PreferredHashAlgorithm = 28932;
                }
                CurrentCertificate.NativeCertificate.PreserveKeyMaterial = true;
                _6H(0, "CertificateManager.BeforeUpdate.Certificate", CurrentCertificate.NativeCertificate);
                // Passes the certificate's own PublicKeyAlgorithm and 0 to the native Generate.
                CurrentCertificate.NativeCertificate.Generate(CurrentCertificate.NativeCertificate.PublicKeyAlgorithm, 0);
                _6H(0, "CertificateManager.AfterUpdate.Certificate", CurrentCertificate.NativeCertificate);
            } else if (CurrentCaCertificate != null) {
                if (!CurrentCaCertificate.NativeCertificate.PrivateKeyExists) {
                    ErrorUtils._iGc(1048581, "Private key not found");
                }
                if (CurrentCertificate.NativeCertificate.PreferredHashAlgorithm == 32767) {
                    CurrentCertificate.NativeCertificate.PreferredHashAlgorithm = 28932;
                }
                CurrentCertificate.NativeCertificate.PreserveKeyMaterial = true;
                _6H(0, "CertificateManager.BeforeUpdate.Certificate", CurrentCertificate.NativeCertificate);
                _6H(0, "CertificateManager.BeforeUpdate.CACertificate", CurrentCaCertificate.NativeCertificate);
                CurrentCertificate.NativeCertificate.Generate(CurrentCaCertificate.NativeCertificate, CurrentCertificate.NativeCertificate.PublicKeyAlgorithm, 0);
                _6H(0, "CertificateManager.AfterUpdate.Certificate", CurrentCertificate.NativeCertificate);
            } else {
                ErrorUtils._iGc(1048578, "No certificate provided");
            }
        }
        /// <summary>
        /// Fills the current certificate, or the owned buffer when none is attached, with a sample
        /// made by the native object. kind is compared with case, so "TLS" selects the generic
        /// sample. Any kind other than "tls", "tls-client" and "email" does the same.
        /// </summary>
        [Action("GetSampleCert")]
        public void GenerateSample(string kind, string subject) {
            if (CurrentCertificate == null) {
                CurrentCertificate = CertificateBuffer;
            }
            if (kind == "tls") {
                CurrentCertificate.NativeCertificate.GenerateSampleForTLSServer(subject);
            } else if (kind == "tls-client") {
                CurrentCertificate.NativeCertificate.GenerateSampleForTLSClient(subject);
            } else if (kind == "email") {
                CurrentCertificate.NativeCertificate.GenerateSampleForSMIME(subject);
            } else {
                CurrentCertificate.NativeCertificate.GenerateSample(subject);
            }
        }
        /// <summary>
        /// Looks up by OID without creating. A missing extension, including an absent fixed one,
        /// yields the value of ErrorUtils._G3b() instead of null.
        /// </summary>
        public byte[] GetExtensionBytes(string oid) {
            SBX509Ext.TElCustomExtension extension = FindExtensionByOID(oid, false);
            byte[] result;
            if (extension != null) {
                result = extension.Value;
            } else {
                result = ErrorUtils._G3b();
            }
            return result;
        }
        /// <summary>
        /// 0 means not found, 1 critical and 2 non-critical, the same encoding the State part uses
        /// for named extensions. An absent fixed extension reads 0, because find mode leaves OutExt
        /// null for it.
        /// </summary>
        public int GetExtensionCriticality(string oid) {
            SBX509Ext.TElCustomExtension extension = FindExtensionByOID(oid, false);
            int result;
            if (extension != null) {
                if (extension.Critical) {
                    result = 1;
                } else {
                    result = 2;
                }
            } else {
                result = 0;
            }
            return result;
        }
        /// <summary>
        /// Finds or creates the extension for the OID. A fixed extension that was absent becomes
        /// included through the lookup itself. The value is stored after conversion by
        /// ErrorUtils._3oB, and the encoded OID is written only when it differs from the one found.
        /// </summary>
        public void SetExtensionBytes(string oid, byte[] value) {
            SBX509Ext.TElCustomExtension extension = FindExtensionByOID(oid, true);
            if (extension != null) {
                extension.Value = ErrorUtils._3oB(value);
                byte[] oidBytes = SBStrUtils.__Global.StrToOID(oid);
                if (!SBBufferUtils.__Global.CompareContent(extension.OID, oidBytes)) {
                    extension.OID = oidBytes;
                }
            }
        }
        /// <summary>
        /// 0 removes the extension. 1 makes it critical and any other value non-critical, creating
        /// the extension first when needed.
        /// </summary>
        public void SetExtensionCriticality(string oid, int criticality) {
            if (criticality == 0) {
                RemoveExtension(oid);
            } else {
                SBX509Ext.TElCustomExtension extension = FindExtensionByOID(oid, true);
                if (extension != null) {
                    if (criticality == 1) {
                        extension.Critical = true;
                    } else {
                        extension.Critical = false;
                    }
                    byte[] oidBytes = SBStrUtils.__Global.StrToOID(oid);
                    if (!SBBufferUtils.__Global.CompareContent(extension.OID, oidBytes)) {
                        extension.OID = oidBytes;
                    }
                }
            }
        }
        /// <summary>
        /// Returns the OID list built by GetExtensionListText.
        /// </summary>
        public string ListExtensions() {
            string result = GetExtensionListText();
            return result;
        }
        /// <summary>
        /// The setter goes through SetCertificate, so the getter returns the manager's owned buffer
        /// rather than the object that was assigned.
        /// </summary>
        public CertificateInfo Certificate {
            get {
                return GetCertificate();
            }
            set {
                SetCertificate(value);
            }
        }
        /// <summary>
        /// Same pattern for the issuer certificate, through SetCaCertificate.
        /// </summary>
        public CertificateInfo CaCertificate {
            get {
                return GetCaCertificate();
            }
            set {
                SetCaCertificate(value);
            }
        }
        /// <summary>
        /// Same pattern for the request, through SetRequest.
        /// </summary>
        public CertificateRequest Request {
            get {
                return GetRequest();
            }
            set {
                SetRequest(value);
            }
        }
        /// <summary>
        /// Read-only property; the options object itself is owned and replaced only by
        /// ReleaseResources.
        /// </summary>
        public CrlManagerOptions Options {
            get {
                return GetOptions();
            }
        }
        /// <summary>
        /// Every manager returns the one shared factory Instance, which the value conversions in
        /// this class are called on.
        /// </summary>
        public override ComponentHost.ValueConverter GetFactory() {
            return CertificateManager.CertificateManagerFactory.Instance;
        }
        public static void AcquireConverter(ComponentHost.ValueConverter converter) {
            ProviderSettings.SettingsFactory.Manager._hLA();
        }
        public static void ReleaseConverter(ComponentHost.ValueConverter converter) {
            ProviderSettings.SettingsFactory.Manager._Tuc();
        }
        /// <summary>
        /// Applies one lookup mode to one fixed extension and returns true to stop the walk. OutExt
        /// is reset first, so no extension from an earlier call is returned by mistake. With no
        /// filter or a different OID, it only lists. On a matching OID, remove mode clears the bit
        /// if it is set, and find mode returns the extension when included, or includes it first
        /// when CreateIfMissing, stopping either way.
        /// </summary>
        internal static bool MatchExtension(ref CertificateManager.ExtensionLookup lookup, SBX509Ext.TElCustomExtension Ext, int Flag) {
            bool result = false;
            lookup.OutExt = null;
            int filterLength = lookup.OidFilter != null ? lookup.OidFilter.Length : 0;
            // Both the listing case, with no filter, and a non-matching OID land here.
            if (filterLength <= 0 || !SBBufferUtils.__Global.CompareContent(Ext.OID, lookup.OidBytes)) {
                // Listing adds a fixed extension only when its bit is set, so absent fixed
                // extensions are not listed.
                if (filterLength == 0 && (Flag & lookup.Exts.Included) == Flag && lookup.ListToAdd != null) {
                    lookup.ListToAdd.Add(SBStrUtils.__Global.OIDToStr(Ext.OID));
                }
                return result;
            }
            // (Flag & Included) == Flag tests the single bit this extension owns. Flag 64 against
            // Included 69, which is 64 + 4 + 1, counts as present.
            if (lookup.RemoveMode && (Flag & lookup.Exts.Included) == Flag) {
                // & ~Flag clears only this extension's bit: 69 & ~64 = 5, and the other bits stay.
                lookup.Exts.Included = lookup.Exts.Included & ~Flag;
                result = true;
            } else if (lookup.FindMode) {
                // Find mode stops the walk on any matching OID. OutExt is set only when the
                // extension is included or CreateIfMissing adds it; otherwise the caller receives
                // null.
                if ((Flag & lookup.Exts.Included) == Flag) {
                    lookup.OutExt = Ext;
                } else if (lookup.CreateIfMissing) {
                    lookup.Exts.Included = lookup.Exts.Included | Flag;
                    lookup.OutExt = Ext;
                }
                result = true;
            } else if (lookup.ListToAdd != null) {
                lookup.ListToAdd.Add(lookup.OidFilter);
            }
            return result;
        }
        /// <summary>
        /// Same contract for extensions outside the fixed set, which have no Included bit. Listing
        /// adds every one of them, remove deletes the matching one by index, and find returns it.
        /// </summary>
        internal static bool MatchOtherExtension(ref CertificateManager.ExtensionLookup lookup, int index) {
            SBX509Ext.TElCustomExtension extension;
            bool result = false;
            extension = lookup.Exts[index];
            lookup.OutExt = null;
            int filterLength = lookup.OidFilter != null ? lookup.OidFilter.Length : 0;
            if (filterLength <= 0 || !SBBufferUtils.__Global.CompareContent(extension.OID, lookup.OidBytes)) {
                if (filterLength == 0 && lookup.ListToAdd != null) {
                    lookup.ListToAdd.Add(SBStrUtils.__Global.OIDToStr(extension.OID));
                }
                return result;
            }
            if (lookup.RemoveMode) {
                // Deleting shifts later indexes down. Returning true right after stops
                // IterateOverExtensions from going on with stale indexes.
                lookup.Exts.RemoveOther(index);
                result = true;
            } else if (lookup.FindMode) {
                lookup.OutExt = extension;
                result = true;
            } else if (lookup.ListToAdd != null) {
                lookup.ListToAdd.Add(lookup.OidFilter);
            }
            return result;
        }
        /// <summary>
        /// Builds the identifiers from the certificate's cached key algorithm and signature hash
        /// names, or uses signature algorithm 8 when no key algorithm name is set. It then calls
        /// the native self-signed Generate with context.Flags as the key size. The key identifier
        /// is released before the signature identifier in nested finally blocks.
        /// </summary>
        internal static void GenerateSelfSigned(ref CertificateManager.GenerationContext context) {
            string keyAlgorithmName = context.Owner.CurrentCertificate.CachedPublicKeyAlgorithm;
            if ((keyAlgorithmName != null ? keyAlgorithmName.Length : 0) > 0) {
                context.KeyAlgorithm = AlgorithmMapper._hWB(context.Owner.CurrentCertificate.CachedPublicKeyAlgorithm);
                context.HashAlgorithm = AlgorithmMapper._F9(context.Owner.CurrentCertificate.SignatureHashName);
                // A hash name that maps to 32767 is replaced by 28932.
                if (context.HashAlgorithm == 32767) {
                    context.HashAlgorithm = 28932;
                }
                context.SigAlgorithm = SBConstants.__Global.GetSigAlgorithmByHashAlgorithm(context.KeyAlgorithm, context.HashAlgorithm);
            } else {
                context.SigAlgorithm = 8;
            }
            // The key algorithm is derived again from the signature algorithm, so with the default
            // 8 it follows whatever that constant maps to.
            context.KeyAlgorithm = SBConstants.__Global.GetKeyAlgorithmBySigAlgorithm(context.SigAlgorithm);
            context.SigAlgId = SBAlgorithmIdentifier.TElAlgorithmIdentifier.CreateByAlgorithm(context.SigAlgorithm);
            object disposed;
            try {
                context.KeyAlgId = SBAlgorithmIdentifier.TElAlgorithmIdentifier.CreateByAlgorithm(context.KeyAlgorithm);
                try {
                    context.Owner.OptionallyTuneupECParams(context.KeyAlgId, context.SigAlgId, context.KeyAlgorithm);
                    context.Owner.OptionallyTuneupRSAParams(context.KeyAlgId, context.SigAlgId, context.HashAlgorithm);
                    context.Owner._6H(0, "CertificateManager.BeforeGenerate.Certificate", context.Owner.CurrentCertificate.NativeCertificate);
                    context.Owner.CurrentCertificate.NativeCertificate.Generate(context.KeyAlgId, context.SigAlgId, context.Flags);
                    context.Owner._6H(0, "CertificateManager.AfterGenerate.Certificate", context.Owner.CurrentCertificate.NativeCertificate);
                } finally {
                    disposed = context.KeyAlgId;
                    ErrorUtils._0RA(ref disposed);
                    context.KeyAlgId = (SBAlgorithmIdentifier.TElAlgorithmIdentifier)disposed;
                }
            } finally {
                disposed = context.SigAlgId;
                ErrorUtils._0RA(ref disposed);
                context.SigAlgId = (SBAlgorithmIdentifier.TElAlgorithmIdentifier)disposed;
            }
        }
        /// <summary>
        /// The signature algorithm follows the CA's public key algorithm, because the CA
        /// certificate is passed as issuer. The subject's key algorithm comes from the
        /// certificate's cached name, or is 0 when none is set. A configured hash name is also
        /// stored as PreferredHashAlgorithm; without one, GetSigAlgorithmByKeyAlgorithm picks for
        /// the CA key.
        /// </summary>
        internal static void GenerateWithCa(ref CertificateManager.GenerationContext context) {
            // This default also reaches OptionallyTuneupRSAParams when the certificate names no
            // hash.
            int hashAlgorithm = 28932;
            string keyAlgorithmName = context.Owner.CurrentCertificate.CachedPublicKeyAlgorithm;
            if ((keyAlgorithmName != null ? keyAlgorithmName.Length : 0) > 0) {
                context.KeyAlgorithm = AlgorithmMapper._hWB(context.Owner.CurrentCertificate.CachedPublicKeyAlgorithm);
            } else {
                context.KeyAlgorithm = 0;
            }
            string hashName = context.Owner.CurrentCertificate.SignatureHashName;
            if ((hashName != null ? hashName.Length : 0) > 0) {
                hashAlgorithm = AlgorithmMapper._F9(context.Owner.CurrentCertificate.SignatureHashName);
                if (hashAlgorithm == 32767) {
                    hashAlgorithm = 28932;
                }
                context.SigAlgorithm = SBConstants.__Global.GetSigAlgorithmByHashAlgorithm(context.Owner.CurrentCaCertificate.NativeCertificate.PublicKeyAlgorithm, hashAlgorithm);
                context.Owner.CurrentCertificate.NativeCertificate.PreferredHashAlgorithm = hashAlgorithm;
            } else {
                context.SigAlgorithm = SBConstants.__Global.GetSigAlgorithmByKeyAlgorithm(context.Owner.CurrentCaCertificate.NativeCertificate.PublicKeyAlgorithm);
            }
            context.SigAlgId = SBAlgorithmIdentifier.TElAlgorithmIdentifier.CreateByAlgorithm(context.SigAlgorithm);
            object disposed;
            try {
                context.KeyAlgId = SBAlgorithmIdentifier.TElAlgorithmIdentifier.CreateByAlgorithm(context.KeyAlgorithm);
                try {
                    context.Owner.OptionallyTuneupECParams(context.KeyAlgId, context.SigAlgId, context.KeyAlgorithm);
                    context.Owner.OptionallyTuneupRSAParams(context.KeyAlgId, context.SigAlgId, hashAlgorithm);
                    // Remote signing here concerns the certificate being generated, and its
                    // parameters are set only when Settings._FGc is 2.
                    if (context.Owner.Settings._FGc == 2) {
                        context.Owner.CurrentCertificate.NativeCertificate.RemoteSigningParams.CertificateIndex = 0;
                        context.Owner.CurrentCertificate.NativeCertificate.RemoteSigningParams.ExternalHashCalculation = context.Owner.Settings._6kA;
                    }
                    // The CA hook runs before the certificate hook, and both run before the native
                    // Generate.
                    context.Owner._6H(0, "CertificateManager.BeforeGenerate.CACertificate", context.Owner.CurrentCaCertificate.NativeCertificate);
                    context.Owner._6H(0, "CertificateManager.BeforeGenerate.Certificate", context.Owner.CurrentCertificate.NativeCertificate);
                    context.Owner.CurrentCertificate.NativeCertificate.Generate(context.Owner.CurrentCaCertificate.NativeCertificate, context.KeyAlgId, context.SigAlgId, context.Flags);
                    context.Owner._6H(0, "CertificateManager.AfterGenerate.Certificate", context.Owner.CurrentCertificate.NativeCertificate);
                } finally {
                    disposed = context.KeyAlgId;
                    ErrorUtils._0RA(ref disposed);
                    context.KeyAlgId = (SBAlgorithmIdentifier.TElAlgorithmIdentifier)disposed;
                }
            } finally {
                disposed = context.SigAlgId;
                ErrorUtils._0RA(ref disposed);
                context.SigAlgId = (SBAlgorithmIdentifier.TElAlgorithmIdentifier)disposed;
            }
        }
        /// <summary>
        /// The CA certificate issues CurrentCertificate from CurrentRequest through its own
        /// Generate. Remote-signing parameters are set on the CA certificate, the signer on this
        /// path, when Settings._FGc is 2. A configured hash name selects an explicit signature
        /// algorithm for the CA's key; otherwise the overload without one is used.
        /// </summary>
        internal static void GenerateFromRequest(ref CertificateManager.GenerationContext context) {
            if (context.Owner.Settings._FGc == 2) {
                context.Owner.CurrentCaCertificate.NativeCertificate.RemoteSigningParams.CertificateIndex = 0;
                context.Owner.CurrentCaCertificate.NativeCertificate.RemoteSigningParams.ExternalHashCalculation = context.Owner.Settings._6kA;
            }
            string hashName = context.Owner.CurrentCertificate.SignatureHashName;
            if ((hashName != null ? hashName.Length : 0) > 0) {
                context.HashAlgorithm = AlgorithmMapper._F9(context.Owner.CurrentCertificate.SignatureHashName);
                // The CA's key algorithm comes from its name through AlgorithmMapper._hWB,
                // combined with the hash taken from the certificate's SignatureHashName.
                context.SigAlgorithm = SBConstants.__Global.GetSigAlgorithmByHashAlgorithm(AlgorithmMapper._hWB(context.Owner.CurrentCaCertificate.GetPublicKeyAlgorithmName()), context.HashAlgorithm);
                context.SigAlgId = SBAlgorithmIdentifier.TElAlgorithmIdentifier.CreateByAlgorithm(context.SigAlgorithm);
                try {
                    context.Owner._6H(0, "CertificateManager.BeforeGenerate.CertificateRequest", context.Owner.CurrentRequest.NativeRequest);
                    context.Owner._6H(0, "CertificateManager.BeforeGenerate.Certificate", context.Owner.CurrentCertificate.NativeCertificate);
                    context.Owner.CurrentCaCertificate.NativeCertificate.Generate(context.Owner.CurrentRequest.NativeRequest, context.Owner.CurrentCertificate.NativeCertificate, context.SigAlgId, true);
                    context.Owner._6H(0, "CertificateManager.AfterGenerate.Certificate", context.Owner.CurrentCertificate.NativeCertificate);
                } finally {
                    object disposed = context.SigAlgId;
                    ErrorUtils._0RA(ref disposed);
                    context.SigAlgId = (SBAlgorithmIdentifier.TElAlgorithmIdentifier)disposed;
                }
            } else {
                // The hooks run for the request, the CA certificate and the new certificate, in
                // that order, before issuing.
                context.Owner._6H(0, "CertificateManager.BeforeGenerate.CertificateRequest", context.Owner.CurrentRequest.NativeRequest);
                context.Owner._6H(0, "CertificateManager.BeforeGenerate.CACertificate", context.Owner.CurrentCaCertificate.NativeCertificate);
                context.Owner._6H(0, "CertificateManager.BeforeGenerate.Certificate", context.Owner.CurrentCertificate.NativeCertificate);
                context.Owner.CurrentCaCertificate.NativeCertificate.Generate(context.Owner.CurrentRequest.NativeRequest, context.Owner.CurrentCertificate.NativeCertificate, true);
                context.Owner._6H(0, "CertificateManager.AfterGenerate.Certificate", context.Owner.CurrentCertificate.NativeCertificate);
            }
        }
        /// <summary>
        /// Picks a signature algorithm from the runtime type of the key material when none is
        /// configured. RSA keys in PSS or OAEP format get 11 or 12. Other RSA keys and all EC keys
        /// combine their normalized key constant with HA. DSA gives 35, EdDSA 93 and any other type
        /// 8. HA equal to 32767 is first replaced by 28932.
        /// </summary>
        internal static int GetDefaultSigAlgorithm(int HA, SBPublicKeyCrypto.TElPublicKeyMaterial KeyMaterial) {
            if (HA == 32767) {
                HA = 28932;
            }
            int result;
            if (KeyMaterial is SBPublicKeyCrypto.TElRSAKeyMaterial) {
                if ((KeyMaterial as SBPublicKeyCrypto.TElRSAKeyMaterial).KeyFormat == SBPublicKeyCrypto.TSBRSAKeyFormat.rsaPSS) {
                    result = 11;
                } else if ((KeyMaterial as SBPublicKeyCrypto.TElRSAKeyMaterial).KeyFormat == SBPublicKeyCrypto.TSBRSAKeyFormat.rsaOAEP) {
                    result = 12;
                } else {
                    result = SBConstants.__Global.GetCertAlgorithmFromNormalizedAlgorithms(29697, HA);
                }
            } else if (KeyMaterial is SBPublicKeyCrypto.TElECKeyMaterial) {
                result = SBConstants.__Global.GetCertAlgorithmFromNormalizedAlgorithms(29701, HA);
            } else if (KeyMaterial is SBPublicKeyCrypto.TElDSAKeyMaterial) {
                result = 35;
            } else if (KeyMaterial is SBPublicKeyCrypto.TElEdDSAKeyMaterial) {
                result = 93;
            } else {
                result = 8;
            }
            return result;
        }
        /// <summary>
        /// Singleton factory. Instance is created once by the static constructor, and GetFactory
        /// returns it for every manager. CreateInstance builds a manager for an owner, which
        /// becomes the external signer when it implements IPasswordEvents.
        /// </summary>
        public class CertificateManagerFactory : ProviderSettings.SettingsFactory {
            public static readonly CertificateManager.CertificateManagerFactory Instance;
            protected internal CertificateManagerFactory() {
            }
            static CertificateManagerFactory() {
                Instance = new CertificateManager.CertificateManagerFactory();
            }
            public override System.Type GetManagedType() {
                return typeof(CertificateManager);
            }
            /// <summary>
            /// Builds a manager whose constructor creates the owned buffers and attaches the
            /// remote-sign handlers.
            /// </summary>
            public override object CreateInstance(object owner, object data) {
                return new CertificateManager(owner, data);
            }
            public override void _hLA() {
                CertificateManager.AcquireConverter(this);
            }
            public override void _Tuc() {
                CertificateManager.ReleaseConverter(this);
            }
        }
    }
}
