/*
 * Provides static helpers for KMIP attribute objects. One helper reports whether an attribute name
 * allows several values by building a temporary instance through the factory. Two helpers write an
 * attribute, or a cryptographic parameters object, to the global dumper one field per line. Both
 * dump routines follow the same pattern: fetch the global dumper, stop when it is absent or set to
 * ddlNone, then send each labelled line with the same level and source identifiers, so every line
 * from one call is tagged alike. No state is kept between calls.
 */
namespace SBKMIPAttributes
{
    public class __Global
    {
        /// <summary>
        /// Gets its answer by creating an instance of the named attribute and reading its Multiple
        /// flag. The attribute and the factory are each freed in a finally block, so both are
        /// released even when CreateInstance or the property read throws. Any such exception
        /// reaches the caller rather than producing a false result.
        /// </summary>
        public static bool IsMultipleAttribute(string Name)
        {
            bool result;
            TElKMIPAttributeFactory factory = new TElKMIPAttributeFactory();
            try
            {
                // The attribute is created outside the inner try, so if CreateInstance throws,
                // only the factory needs freeing and the outer finally handles it.
                TElKMIPAttribute attribute = factory.CreateInstance(Name);
                try
                {
                    result = attribute.Multiple;
                }
                finally
                {
                    // FreeAndNil takes a ref object, so the typed local is first copied into an
                    // object variable; only that copy is set to null, not attribute itself.
                    object attributeObj = attribute;
                    SBUtils.__Global.FreeAndNil(ref attributeObj);
                }
            }
            finally
            {
                object factoryObj = factory;
                SBUtils.__Global.FreeAndNil(ref factoryObj);
            }
            return result;
        }

        /// <summary>
        /// Writes the common fields (name, index, read-only and multiple flags), then the fields of
        /// the first subclass matched in the chain of type tests. Because the tests run in order,
        /// an object whose type derives from more than one tested class is dumped as the earliest
        /// match in the chain.
        /// </summary>
        public static void DumperKMIPAttribute(SBDumper.TSBDumperDetailLevel Level, string ObjectId, string SourcePackage, string SourceModule, string SourceClass, string SourceMethod, TElKMIPAttribute KMIPAttribute)
        {
            SBDumper.TElDumper dumper = SBDumper.__Global.Dumper();
            // This check runs before the null test and before any formatting, so nothing at all is
            // written or built while dumping is off.
            if (dumper == null || dumper.Level == SBDumper.TSBDumperDetailLevel.ddlNone)
                return;

            // Fetches the global dumper again on each call rather than reusing the local checked
            // above. Each line is tagged with the Level argument passed in, not with the dumper's
            // own level.
            void Write(string text) =>
                SBDumper.__Global.Dumper().WriteString(Level, ObjectId, SourcePackage, SourceModule, SourceClass, SourceMethod, text);

            // A null array is sent as zero bytes from offset 0, so a missing binary field still
            // produces a record instead of failing on data.Length.
            void WriteBytes(byte[] data) =>
                SBDumper.__Global.Dumper().WriteBinary(Level, ObjectId, SourcePackage, SourceModule, SourceClass, SourceMethod, data, 0, data != null ? data.Length : 0);

            // A null attribute yields a single marker line, and only when dumping is enabled.
            if (KMIPAttribute == null)
            {
                Write("Attribute: NULL");
                return;
            }

            // These four lines are written for every non-null attribute, ahead of any
            // type-specific lines.
            Write("Name: " + KMIPAttribute.Name);
            Write("Index: " + SBStrUtils.__Global.IntToStr(KMIPAttribute.Index));
            Write("ReadOnly: " + SBUtils.__Global.SBBoolToStr(KMIPAttribute.ReadOnly));
            Write("Multiple: " + SBUtils.__Global.SBBoolToStr(KMIPAttribute.Multiple));

            // Simple value types print one Value line, while compound types print each of their
            // fields on a separate labelled line.
            if (KMIPAttribute is TElKMIPCustomAttribute custom)
            {
                Write("Value: " + custom.Value);
            }
            else if (KMIPAttribute is TElKMIPStringAttribute str)
            {
                Write("Value: " + str.Value);
            }
            else if (KMIPAttribute is TElKMIPNameAttribute name)
            {
                // Coded fields such as the name type are printed as plain integers, not as
                // symbolic names.
                Write("Type: " + SBStrUtils.__Global.IntToStr(name.NameType));
                Write("Value: " + name.NameValue);
            }
            else if (KMIPAttribute is TElKMIPIntegerAttribute integer)
            {
                Write("Value: " + SBStrUtils.__Global.IntToStr(integer.Value));
            }
            else if (KMIPAttribute is TElKMIPCryptographicParametersAttribute cryptoParams)
            {
                // These thirteen lines use the same labels and order as
                // DumperKMIPCryptographicParameters, so both kinds of object produce matching
                // output; keep the two lists in step.
                Write("Block Cipher Mode: " + SBStrUtils.__Global.IntToStr(cryptoParams.BlockCipherMode));
                Write("Padding Method: " + SBStrUtils.__Global.IntToStr(cryptoParams.PaddingMethod));
                Write("Hash Algorithm: " + SBStrUtils.__Global.IntToStr(cryptoParams.HashAlgorithm));
                Write("Key Role Type: " + SBStrUtils.__Global.IntToStr(cryptoParams.KeyRoleType));
                Write("Digital Signature Algorithm: " + SBStrUtils.__Global.IntToStr(cryptoParams.DigitalSignatureAlgorithm));
                Write("Cryptographic Algorithm: " + SBStrUtils.__Global.IntToStr(cryptoParams.CryptographicAlgorithm));
                Write("Random IV: " + SBUtils.__Global.SBBoolToStr(cryptoParams.RandomIV));
                Write("IV Length: " + SBStrUtils.__Global.IntToStr(cryptoParams.IVLength));
                Write("Tag Length: " + SBStrUtils.__Global.IntToStr(cryptoParams.TagLength));
                Write("Fixed Field Length: " + SBStrUtils.__Global.IntToStr(cryptoParams.FixedFieldLength));
                Write("Invocation Field Length: " + SBStrUtils.__Global.IntToStr(cryptoParams.InvocationFieldLength));
                Write("Counter Length: " + SBStrUtils.__Global.IntToStr(cryptoParams.CounterLength));
                Write("Initial Counter Value: " + SBStrUtils.__Global.IntToStr(cryptoParams.InitialCounterValue));
            }
            else if (KMIPAttribute is TElKMIPCryptographicDomainParametersAttribute domainParams)
            {
                Write("Q Length: " + SBStrUtils.__Global.IntToStr(domainParams.QLength));
                Write("Recommended Curve: " + SBStrUtils.__Global.IntToStr(domainParams.RecommendedCurve));
            }
            else if (KMIPAttribute is TElKMIPX509CertificateIdentifierAttribute certId)
            {
                // Binary fields are written as a label line followed by a separate binary record,
                // since the WriteBinary call takes no text argument.
                Write("Issuer Distinguished Name:");
                WriteBytes(certId.IssuerDistinguishedName);
                Write("Certificate Serial Number:");
                WriteBytes(certId.CertificateSerialNumber);
            }
            else if (KMIPAttribute is TElKMIPX509CertificateSubjectAttribute subject)
            {
                Write("Subject Distinguished Name:");
                WriteBytes(subject.SubjectDistinguishedName);
                // The count is read once, and each alternative name is fetched through the indexer
                // from 0 to count minus 1. For example, a count of 0 prints only the distinguished
                // name, while a count of 2 adds two label-and-binary pairs.
                int count = subject.SubjectAlternativeNameCount;
                for (int i = 0; i < count; i++)
                {
                    Write("Subject Alternative Name:");
                    WriteBytes(subject[i]);
                }
            }
            else if (KMIPAttribute is TElKMIPX509CertificateIssuerAttribute issuer)
            {
                Write("Issuer Distinguished Name:");
                WriteBytes(issuer.IssuerDistinguishedName);
                // Follows the same loop as the subject branch, this time over the issuer's
                // alternative names.
                int count = issuer.IssuerAlternativeNameCount;
                for (int i = 0; i < count; i++)
                {
                    Write("Issuer Alternative Name:");
                    WriteBytes(issuer[i]);
                }
            }
            else if (KMIPAttribute is TElKMIPDigestAttribute digest)
            {
                Write("Hash Algorithm: " + SBStrUtils.__Global.IntToStr(digest.HashAlgorithm));
                Write("Digest Value:");
                WriteBytes(digest.DigestValue);
                Write("Key Format Type: " + SBStrUtils.__Global.IntToStr(digest.KeyFormatType));
            }
            else if (KMIPAttribute is TElKMIPUsageLimitsAttribute usageLimits)
            {
                Write("Usage Limits Total: " + SBStrUtils.__Global.IntToStr(usageLimits.ULTotal));
                Write("Usage Limits Count: " + SBStrUtils.__Global.IntToStr(usageLimits.ULCount));
                Write("Usage Limits Unit: " + SBStrUtils.__Global.IntToStr(usageLimits.ULUnit));
            }
            else if (KMIPAttribute is TElKMIPDateTimeAttribute dateTime)
            {
                // The date is formatted by the library's DateTimeToString helper, so its text form
                // follows that helper, not the default .NET formatting.
                Write("Value: " + SBDateUtils.__Global.DateTimeToString(dateTime.Value));
            }
            else if (KMIPAttribute is TElKMIPRevocationReasonAttribute revocation)
            {
                Write("Revocation Reason Code: " + SBStrUtils.__Global.IntToStr(revocation.ReasonCode));
                Write("Revocation Message: " + revocation.Message);
            }
            else if (KMIPAttribute is TElKMIPBooleanAttribute boolean)
            {
                Write("Value: " + SBUtils.__Global.SBBoolToStr(boolean.Value));
            }
            else if (KMIPAttribute is TElKMIPLinkAttribute link)
            {
                Write("Link Type: " + SBStrUtils.__Global.IntToStr(link.LinkType));
                Write("Object Identifier: " + link.ObjectIdentifier);
            }
            else if (KMIPAttribute is TElKMIPApplicationSpecificInformationAttribute appInfo)
            {
                Write("Application Namespace: " + appInfo.ApplicationNamespace);
                Write("Application Data: " + appInfo.ApplicationData);
            }
            else if (KMIPAttribute is TElKMIPAlternativeNameAttribute altName)
            {
                Write("Type: " + SBStrUtils.__Global.IntToStr(altName.NameType));
                Write("Value: " + altName.NameValue);
            }
            else if (KMIPAttribute is TElKMIPKeyValueLocationAttribute location)
            {
                Write("Location Type: " + SBStrUtils.__Global.IntToStr(location.LocationType));
                Write("Location Value: " + location.LocationValue);
            }
            else if (KMIPAttribute is TElKMIPRNGParametersAttribute rng)
            {
                Write("RNG Algorithm: " + SBStrUtils.__Global.IntToStr(rng.RNGAlgorithm));
                Write("Cryptographic Algorithm: " + SBStrUtils.__Global.IntToStr(rng.CryptographicAlgorithm));
                Write("Cryptographic Length: " + SBStrUtils.__Global.IntToStr(rng.CryptographicLength));
                Write("Hash Algorithm: " + SBStrUtils.__Global.IntToStr(rng.HashAlgorithm));
                Write("DRBG Algorithm: " + SBStrUtils.__Global.IntToStr(rng.DRBGAlgorithm));
                Write("Recommended Curve: " + SBStrUtils.__Global.IntToStr(rng.RecommendedCurve));
                Write("FIPS186 Variation: " + SBStrUtils.__Global.IntToStr(rng.FIPS186Variation));
                Write("PredictionResistance: " + SBUtils.__Global.SBBoolToStr(rng.PredictionResistance));
            }
            else
            {
                // Reached by any attribute whose type matches none of the tests above, including a
                // plain TElKMIPAttribute. By then only the common fields have been written.
                Write("Unknowm type of Attribute");
            }
        }

        /// <summary>
        /// Uses the same enable check and line scheme as DumperKMIPAttribute, but for a standalone
        /// parameters object: a heading line first, then thirteen fields, each on its own line.
        /// </summary>
        public static void DumperKMIPCryptographicParameters(SBDumper.TSBDumperDetailLevel Level, string ObjectId, string SourcePackage, string SourceModule, string SourceClass, string SourceMethod, TElKMIPCryptographicParameters CryptographicParameters)
        {
            SBDumper.TElDumper dumper = SBDumper.__Global.Dumper();
            if (dumper == null || dumper.Level == SBDumper.TSBDumperDetailLevel.ddlNone)
                return;

            void Write(string text) =>
                SBDumper.__Global.Dumper().WriteString(Level, ObjectId, SourcePackage, SourceModule, SourceClass, SourceMethod, text);

            // A null object gets one marker line, and only after the enable check has passed.
            if (CryptographicParameters == null)
            {
                Write("Cryptographic Parameters: NULL");
                return;
            }

            Write("Cryptographic Parameters:");
            Write("Block Cipher Mode: " + SBStrUtils.__Global.IntToStr(CryptographicParameters.BlockCipherMode));
            Write("Padding Method: " + SBStrUtils.__Global.IntToStr(CryptographicParameters.PaddingMethod));
            Write("Hash Algorithm: " + SBStrUtils.__Global.IntToStr(CryptographicParameters.HashAlgorithm));
            Write("Key Role Type: " + SBStrUtils.__Global.IntToStr(CryptographicParameters.KeyRoleType));
            Write("Digital Signature Algorithm: " + SBStrUtils.__Global.IntToStr(CryptographicParameters.DigitalSignatureAlgorithm));
            Write("Cryptographic Algorithm: " + SBStrUtils.__Global.IntToStr(CryptographicParameters.CryptographicAlgorithm));
            Write("Random IV: " + SBUtils.__Global.SBBoolToStr(CryptographicParameters.RandomIV));
            Write("IV Length: " + SBStrUtils.__Global.IntToStr(CryptographicParameters.IVLength));
            Write("Tag Length: " + SBStrUtils.__Global.IntToStr(CryptographicParameters.TagLength));
            Write("Fixed Field Length: " + SBStrUtils.__Global.IntToStr(CryptographicParameters.FixedFieldLength));
            Write("Invocation Field Length: " + SBStrUtils.__Global.IntToStr(CryptographicParameters.InvocationFieldLength));
            Write("Counter Length: " + SBStrUtils.__Global.IntToStr(CryptographicParameters.CounterLength));
            Write("Initial Counter Value: " + SBStrUtils.__Global.IntToStr(CryptographicParameters.InitialCounterValue));
        }
    }
}
