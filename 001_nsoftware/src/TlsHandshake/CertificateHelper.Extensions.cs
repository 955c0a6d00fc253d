/*
 * Helpers that turn ASN.1 certificate-request structures into text, and move keys between PEM, DER
 * and in-memory key objects. The public-key methods all branch on the runtime type of
 * SubjectPublicKeyInfo.PublicKey: RsaPublicKey2 takes the RSA path, Asn1Serial the DSA path (with
 * P, Q and G read from the algorithm parameters), and KeyUsageEncoder the elliptic or Edwards
 * curve path. ParseCertificateRequest is the main entry: it loads and decodes a CSR, checks its
 * signature, builds a Certificate2, and can fill in an OpenSSL-like text dump. For that dump it
 * uses FormatRequestedExtensions, FormatAttributes, FormatPublicKeyDetails and FormatHexDump. The
 * key export methods first fill a KeyMaterial2, then use BuildKeyEncoding to turn it into a typed
 * key blob.
 */
namespace TlsHandshake;
using System;
using System.Security.Cryptography;
using System.Text;
using Common;

internal partial class CertificateHelper
{
    /// <summary>
    /// Decodes a DER GeneralNames value and joins its entries with commas, each tagged by its
    /// GeneralName choice number. For example, two DNS names give "dns:host1,dns:host2".
    /// </summary>
    public static string FormatSubjectAltNames(byte[] data)
    {
        GeneralNames names = new GeneralNames();
        names.Decode(data);
        string result = "";
        for (int index = 0; index < names.GetCount(); ++index)
        {
            // Entries with a null NameValue are skipped completely, so they add neither text nor a
            // comma.
            GeneralName name = (GeneralName)((object)names.GetItem(index));
            if (name.NameValue != null)
            {
                // The comma goes in before the type switch, so it is already there if the switch
                // throws.
                if (result.Length > 0)
                {
                    result = result + ",";
                }
                switch (name.NameType)
                {
                    case 1:
                        result = result + "email:";
                        break;
                    case 2:
                        result = result + "dns:";
                        break;
                    case 4:
                        result = result + "dirname:";
                        break;
                    case 6:
                        result = result + "uri:";
                        break;
                    case 7:
                        result = result + "ip:";
                        break;
                    case 8:
                        result = result + "rid:";
                        break;
                    // Choices 3 and 5, and any number above 8, throw and abort the whole format.
                    default:
                        throw new MailException("SubjectAltName type is not supported.");
                    // Choice 0 gets no prefix; only its raw value is appended.
                    case 0:
                        break;
                }
                result = result + name.NameValue;
            }
        }
        return result;
    }

    /// <summary>
    /// 1.2.840.113549.1.9.14 is the PKCS#9 extension request attribute. The names are stored as a
    /// subject alternative name extension in the attribute's single value.
    /// </summary>
    public static AttributeEntry3 CreateExtensionRequest(string subjectAltNames)
    {
        GeneralNames names = ParseSubjectAltNames(subjectAltNames);
        Extension extension = new Extension();
        extension.ExtensionId.Oid = "2.5.29.17";
        extension.ExtensionValue.Value = names.ToDer();
        extension.Critical.IsPresent = false;
        ExtensionList extensions = new ExtensionList();
        extensions.AddItem(extension);
        return new AttributeEntry3
        {
            Type = {
                Oid = "1.2.840.113549.1.9.14"
            },
            Values = {
                Value = extensions.ToDer()
            }
        };
    }
    /// <summary>
    /// Rounds the unsigned big-endian value's bit length up to a whole byte count. A modulus with
    /// bit length 2047 gives (2047 + 7) / 8 * 8 = 2048, and bit length 1023 gives 1024.
    /// </summary>
    public static int GetKeySizeInBits(byte[] data)
    {
        return (new BigNumber(1, data).BitLength() + 7) / 8 * 8;
    }
    /// <summary>
    /// Returns the key size in bits: the RSA modulus length, the DSA prime P length, or the curve's
    /// size from AlgorithmParameters. Any other key type gives 0 instead of an error.
    /// </summary>
    public static int GetKeySize(SubjectPublicKeyInfo keyInfo)
    {
        AsnElement key = keyInfo.PublicKey;
        if (key is RsaPublicKey2)
        {
            return GetKeySizeInBits(((RsaPublicKey2)(object)key).Modulus.Value);
        }
        else if (key is Asn1Serial)
        {
            DsaPrivateKeyData dsaParameters = new DsaPrivateKeyData();
            dsaParameters.Decode(keyInfo.Algorithm.Parameters.ToDer());
            return GetKeySizeInBits(dsaParameters.P.Value);
        }
        else if (key is KeyUsageEncoder)
        {
            AsnElement parameters = keyInfo.Algorithm.Parameters;
            string curveOid;
            // Curve lookup tries three places in turn. First, parameters that are an OID give the
            // curve directly. Second, other present parameters are decoded by ReadEcPublicKey and
            // matched with CurveNames.FindCurve. Third, with no parameters at all, the algorithm
            // OID itself is taken as the curve OID.
            if (parameters.IsPresent)
            {
                if (parameters is ObjectIdentifier2)
                {
                    curveOid = ((ObjectIdentifier2)(object)parameters).Oid;
                }
                else
                {
                    curveOid = AlgorithmParameters.GetCurveOid(CurveNames.FindCurve(ReadEcPublicKey(parameters.Value)));
                }
            }
            else
            {
                parameters = keyInfo.Algorithm.AlgorithmId;
                curveOid = ((ObjectIdentifier2)(object)parameters).Oid;
            }
            return AlgorithmParameters.GetKeySize(AlgorithmParameters.GetCurveId(curveOid));
        }
        else
        {
            return 0;
        }
    }

    /// <summary>
    /// Maps the key's algorithm OID to a short name. Both RSA OIDs give "RSA_RSA", the four
    /// 1.3.101.x OIDs give "EdDSA", and any unknown OID gives an empty string rather than an
    /// exception.
    /// </summary>
    public static string GetKeyAlgorithmName(SubjectPublicKeyInfo keyInfo)
    {
        string oid = keyInfo.Algorithm.AlgorithmId.Oid;
        if (oid.Equals("1.2.840.113549.1.1.1") || oid.Equals("1.2.840.113549.1.1.10"))
        {
            return "RSA_RSA";
        }
        else if (oid.Equals("1.2.840.10040.4.1"))
        {
            return "X957_DSA";
        }
        else if (oid.Equals("1.2.840.10045.2.1"))
        {
            return "IdEcPublicKey";
        }
        else if (oid.Equals("1.3.101.110") || oid.Equals("1.3.101.111") || oid.Equals("1.3.101.112") || oid.Equals("1.3.101.113"))
        {
            return "EdDSA";
        }
        else
        {
            return "";
        }
    }

    /// <summary>
    /// In FIPS mode the factory is asked for by the "BCFIPS" provider name. Any failure is rethrown
    /// as a CryptographicException that keeps only the original message.
    /// </summary>
    public static KeyEncoderFactory GetKeyFactory(string algorithm)
    {
        try
        {
            if (LicenseChecker.FipsMode)
            {
                return KeyEncoderFactory.GetInstance(algorithm, "BCFIPS");
            }
            else
            {
                return KeyEncoderFactory.GetInstance(algorithm);
            }
        }
        catch (Exception ex)
        {
            throw new CryptographicException(ex.Message);
        }
    }

    /// <summary>
    /// Builds a usable public key object from the SubjectPublicKeyInfo, using the same type
    /// dispatch as GetKeySize. Any failure inside a branch, and any unknown key type, is reported
    /// as MailException code 280.
    /// </summary>
    public static CertificateResult ParsePublicKey(SubjectPublicKeyInfo keyInfo)
    {
        CertificateResult result = null;
        AsnElement key = keyInfo.PublicKey;
        if (key is RsaPublicKey2)
        {
            try
            {
                KeyEncoderFactory factory = GetKeyFactory("RSA");
                // The sign argument 1 makes the modulus and exponent positive big integers,
                // whatever the top bit of their first byte.
                BigNumber modulus = new BigNumber(1, ((RsaPublicKey2)(object)key).Modulus.Value);
                BigNumber exponent = new BigNumber(1, ((RsaPublicKey2)(object)key).PublicExponent.Value);
                result = factory.GeneratePublic(new RsaPublicKey(modulus, exponent));
            }
            catch (Exception)
            {
                string message = "Could not validate key data.";
                throw new MailException(280, message);
            }
        }
        else if (key is Asn1Serial)
        {
            try
            {
                DsaPrivateKeyData dsaParameters = new DsaPrivateKeyData();
                dsaParameters.Decode(keyInfo.Algorithm.Parameters.ToDer());
                BigNumber y = new BigNumber(1, ((Asn1Serial)(object)key).Value);
                BigNumber p = new BigNumber(1, dsaParameters.P.Value);
                BigNumber q = new BigNumber(1, dsaParameters.Q.Value);
                BigNumber g = new BigNumber(1, dsaParameters.G.Value);
                KeyParameters spec = new DsaPublicKey(y, p, q, g);
                result = GetKeyFactory("DSA").GeneratePublic(spec);
            }
            catch (Exception)
            {
                string message = "Could not validate key data.";
                throw new MailException(280, message);
            }
        }
        else if (key is KeyUsageEncoder)
        {
            try
            {
                string curveOid = "";
                AsnElement parameters = keyInfo.Algorithm.Parameters;
                if (parameters.IsPresent)
                {
                    if (parameters is ObjectIdentifier2)
                    {
                        curveOid = ((ObjectIdentifier2)(object)parameters).Oid;
                    }
                    else
                    {
                        curveOid = AlgorithmParameters.GetCurveOid(CurveNames.FindCurve(ReadEcPublicKey(parameters.Value)));
                    }
                }
                // This check runs after the block above and catches the absent-parameters case, so
                // curveOid is always set before GetCurveId.
                if (!parameters.IsPresent)
                {
                    parameters = keyInfo.Algorithm.AlgorithmId;
                    curveOid = ((ObjectIdentifier2)(object)parameters).Oid;
                }
                int curveId = AlgorithmParameters.GetCurveId(curveOid);
                // The four 1.3.101.x OIDs take the Edwards branch, which uses the raw key bits as
                // they are. All other curves decode an X/Y point.
                if (curveOid.Equals("1.3.101.112") || curveOid.Equals("1.3.101.113") || curveOid.Equals("1.3.101.110") || curveOid.Equals("1.3.101.111"))
                {
                    EdwardsCurve edwardsCurve = new EdwardsCurve(curveId);
                    result = new EdPrivateKey(key.Value, edwardsCurve);
                }
                else
                {
                    EcCurve curve = CurveNames.GetCurve(curveId);
                    // The key bits pass through ByteUtils.StripUnusedBits before point decoding.
                    // SetCurve must be called before DecodePoint so the point is read for the
                    // right curve.
                    byte[] point = ByteUtils.StripUnusedBits(key.Value);
                    AlgorithmParameters ecParameters = new AlgorithmParameters();
                    ecParameters.SetCurve(curveOid);
                    ecParameters.DecodePoint(point);
                    result = new EcPublicKey(new BigNumber(1, ecParameters.X), new BigNumber(1, ecParameters.Y), curve, curveOid);
                }
            }
            catch (Exception)
            {
                string message = "Could not validate key data.";
                throw new MailException(280, message);
            }
        }
        else
        {
            throw new MailException(280, "Unrecognized public key format.");
        }
        return result;
    }

    public static string EncodePublicKeyPem(SubjectPublicKeyInfo keyInfo)
    {
        return StringUtil.ToText(StringUtil.PemEncode(keyInfo.ToDer(), "PUBLIC KEY"));
    }

    /// <summary>
    /// Collects the extensions from every PKCS#9 extension-request attribute into one list. Only
    /// the first value of each such attribute is read.
    /// </summary>
    public static ExtensionList ParseExtensionRequest(SignatureData attributes)
    {
        ExtensionList extensions = new ExtensionList();
        for (int index = 0; index < attributes.GetCount(); ++index)
        {
            AttributeEntry3 attribute = (AttributeEntry3)(object)attributes.GetItem(index);
            if (attribute.Type.Oid.Equals("1.2.840.113549.1.9.14"))
            {
                Asn1Node sequence = new Asn1Node(attribute.Values.GetItem(0).Value);
                int position = 0;
                Asn1Node entry = null;
                // The child count is not known in advance; the loop ends when GetChild throws past
                // the last child.
                while (true)
                {
                    try
                    {
                        entry = sequence.GetChild(position);
                    }
                    catch (Exception)
                    {
                        break;
                    }
                    // Each entry is read as child 0 holding the OID, an optional critical flag,
                    // and the value last. Without the flag, ToExtensionList reports the entry as
                    // non-critical.
                    string oid = entry.GetString(0);
                    Asn1Node value = entry.GetChild(1);
                    Asn1Node critical = null;
                    // A third child shows that the middle child is the critical flag; if it is
                    // absent, the exception is ignored and the two-child layout is kept.
                    try
                    {
                        Asn1Node last = entry.GetChild(2);
                        critical = value;
                        value = last;
                    }
                    catch (Exception)
                    {
                    }
                    Extension extension = new Extension();
                    extension.ExtensionId.Oid = oid;
                    extension.ExtensionValue.Value = value.Content;
                    extension.Critical.IsPresent = critical != null;
                    if (critical != null)
                    {
                        extension.Critical.Value = critical.Content;
                    }
                    extensions.AddItem(extension);
                    ++position;
                }
            }
        }
        return extensions;
    }

    /// <summary>
    /// Hex-dumps every attribute except the extension request, which FormatRequestedExtensions
    /// shows in decoded form. Only each attribute's first value is printed, indented four spaces
    /// past its OID line.
    /// </summary>
    public static string FormatAttributes(string indent, SignatureData attributes)
    {
        string result = "";
        for (int index = 0; index < attributes.GetCount(); ++index)
        {
            AttributeEntry3 attribute = (AttributeEntry3)(object)attributes.GetItem(index);
            string oid = attribute.Type.Oid;
            if (!oid.Equals("1.2.840.113549.1.9.14"))
            {
                result = result + indent + oid + ":\n";
                result = result + FormatHexDump(attribute.Values.GetItem(0).Value, indent + "    ", ":", false, CertificateHelper.AesBlockSize, "\n");
            }
        }
        return result;
    }

    /// <summary>
    /// Flattens extensions into NamedBlob items of OID, raw value and a critical flag. The flag is
    /// true only when a critical value is present and its first byte is nonzero.
    /// </summary>
    public static ObjectList ToExtensionList(ExtensionList extensions)
    {
        ObjectList result = new ObjectList();
        for (int index = 0; index < extensions.GetCount(); ++index)
        {
            Extension extension = (Extension)(object)extensions.GetItem(index);
            result.Add(new NamedBlob(extension.ExtensionId.Oid, extension.ExtensionValue.Value, extension.Critical.HasValue() && extension.Critical.Value[0] != 0));
        }
        return result;
    }

    /// <summary>
    /// An empty list returns an empty string, so no "Requested Extension" header is printed.
    /// </summary>
    public static string FormatRequestedExtensions(string indent, ObjectList extensions)
    {
        if (extensions.Count == 0)
        {
            return "";
        }
        string result = indent + "Requested Extension:\n";
        string nameIndent = indent + "    ";
        string valueIndent = indent + "        ";
        for (int index = 0; index < extensions.Count; ++index)
        {
            NamedBlob extension = (NamedBlob)extensions[index];
            // Known OIDs get a readable label and any other OID is printed as it is. All of them,
            // except the alternative names, are then hex-dumped under the label.
            if (extension.GetName12().Equals("2.5.29.14"))
            {
                result = result + nameIndent + "X509v3 Subject Key Identifier:\n";
            }
            else if (extension.GetName12().Equals("2.5.29.15"))
            {
                result = result + nameIndent + "X509v3 Key Usage:\n";
            }
            else if (extension.GetName12().Equals("2.5.29.17"))
            {
                result = result + nameIndent + "X509 Subject Alternative Name:\n";
                result += valueIndent + FormatSubjectAltNames(extension.GetData()) + "\n";
                // Alternative names are printed as decoded text, and continue skips the hex dump
                // at the end of the loop.
                continue;
            }
            else if (extension.GetName12().Equals("2.5.29.19"))
            {
                result = result + nameIndent + "X509v3 Basic Constraints:\n";
            }
            else if (extension.GetName12().Equals("2.5.29.31"))
            {
                result = result + nameIndent + "X509v3 CRL Distribution Points:\n";
            }
            else if (extension.GetName12().Equals("2.5.29.32"))
            {
                result = result + nameIndent + "X509v3 Certificate Policies:\n";
            }
            else if (extension.GetName12().Equals("2.5.29.35"))
            {
                result = result + nameIndent + "X509v3 Authority Key Identifier:\n";
            }
            else if (extension.GetName12().Equals("2.5.29.37"))
            {
                result = result + nameIndent + "X509v3 Extended Key Usage:\n";
            }
            else
            {
                result = result + nameIndent + extension.GetName12() + ":\n";
            }
            result += FormatHexDump(extension.GetData(), valueIndent, ":", false, CertificateHelper.AesBlockSize, "\n");
        }
        return result;
    }

    /// <summary>
    /// Joins the OIDs of a DER list of key-purpose identifiers with ", ". Null or empty input gives
    /// an empty string without any decoding.
    /// </summary>
    public static string FormatKeyPurposes(byte[] data)
    {
        if (data == null || data.Length == 0)
        {
            return "";
        }
        string result = "";
        KeyPurposeIdList purposes = new KeyPurposeIdList();
        purposes.Decode(data);
        for (int index = 0; index < purposes.GetCount(); ++index)
        {
            result = result + ((result.Length > 0) ? ", " : "") + ((ObjectIdentifier2)(object)purposes.GetItem(index)).Oid;
        }
        return result;
    }

    /// <summary>
    /// Builds the DER list that FormatKeyPurposes reads: it splits on commas, trims each part and
    /// uses it as a dotted OID.
    /// </summary>
    public static byte[] EncodeKeyPurposes(string purposes)
    {
        KeyPurposeIdList list = new KeyPurposeIdList();
        string[] parts = StringUtil.Split(purposes, ",");
        foreach (string part in parts)
        {
            string oid = part.Trim();
            ObjectIdentifier2 identifier = new ObjectIdentifier2();
            identifier.Oid = oid;
            list.AddItem(identifier);
        }
        return list.ToDer();
    }

    /// <summary>
    /// Reads the key-usage bits as an integer over all their bytes, masked with ByteMask. Null or
    /// empty input gives 0.
    /// </summary>
    public static int ComputeKeyUsageFlags(byte[] data)
    {
        if (data == null || data.Length == 0)
        {
            return 0;
        }
        KeyUsageEncoder bits = new KeyUsageEncoder();
        bits.Decode(data);
        return StringUtil.ToInt(bits.Value, 0, bits.Value.Length) & CertificateHelper.ByteMask;
    }
    /// <summary>
    /// KeyUsageNames and KeyUsageBits are parallel arrays, and a name at index i turns on the bits
    /// at the same index. Names match case-insensitively, unknown names are ignored, and a repeated
    /// name changes nothing.
    /// </summary>
    public static int ParsePurposeFlags(string purposes)
    {
        int flags = 0;
        string[] parts = StringUtil.Split(purposes, ",");
        foreach (string part in parts)
        {
            string name = part.Trim();
            for (int index = 0; index < KeyUsageNames.Length; ++index)
            {
                if (StringUtil.EqualsIgnoreCase(name, KeyUsageNames[index]))
                {
                    flags |= KeyUsageBits[index];
                }
            }
        }
        return flags;
    }

    /// <summary>
    /// Reverses ParsePurposeFlags. A name is listed only when all the bits of its entry are set.
    /// </summary>
    public static string FormatPurposeFlags(int flags)
    {
        if (flags == 0)
        {
            return "";
        }
        string result = "";
        for (int index = 0; index < KeyUsageBits.Length; ++index)
        {
            if ((flags & KeyUsageBits[index]) == KeyUsageBits[index])
            {
                if (result.Length > 0)
                {
                    result += ", ";
                }
                result += KeyUsageNames[index];
            }
            // The entry's bits are cleared even when they were only partly set, so such partial
            // bits are also left out of the Other Purposes remainder.
            flags &= ~KeyUsageBits[index];
        }
        // Bits that match no entry are printed at the end as a hex value through StringUtil.ToHex
        // with argument 4.
        if (flags != 0)
        {
            if (result.Length > 0)
            {
                result += ", ";
            }
            result = result + "Other Purposes: " + StringUtil.ToHex(flags, 4);
        }
        return result;
    }

    /// <summary>
    /// Reads the whole file into memory in 64 KiB chunks. A path that fails IsValidPathSafe returns
    /// LicenseChecker.Empty without trying to open the file.
    /// </summary>
    public static byte[] ReadFileBytes(string path)
    {
        LocalFile file = new LocalFile(path);
        if (!NetworkHelpers.IsValidPathSafe(path))
        {
            return LicenseChecker.Empty;
        }
        ByteBuffer buffer = new ByteBuffer();
        byte[] chunk = new byte[65536];
        int count = 0;
        FileReadAdapter reader = null;
        try
        {
            reader = new FileReadAdapter(file);
            while ((count = reader.ReadBuffer(chunk)) > 0)
            {
                buffer.AppendRange(chunk, 0, count);
            }
            // Close is also called in finally, so the reader is closed even after a read error;
            // any exception from that second close is ignored.
            reader.Close();
        }
        catch (Exception)
        {
            throw new MailException(305, "Could not read file (" + file.GetPath() + ").");
        }
        finally
        {
            if (reader != null)
            {
                try
                {
                    reader.Close();
                }
                catch (Exception)
                {
                }
            }
        }
        return buffer.ToArray();
    }

    /// <summary>
    /// Accepts a file path, PEM text or raw data, and checks the request's own signature before it
    /// builds anything. If details holds at least one slot, element 0 receives a text dump of the
    /// request.
    /// </summary>
    public static Certificate2 ParseCertificateRequest(string csr, string[] details)
    {
        Certificate2 result = null;
        // A string that passes the path check is treated as a file name and replaced by the file's
        // text. A failed read is reported as error 303.
        if (NetworkHelpers.IsValidPathSafe(csr))
        {
            try
            {
                csr = StringUtil.GetString(ReadFileBytes(csr));
            }
            catch (Exception ex)
            {
                throw new MailException(303, "Failed to open CSR file. (Error: " + MailException.GetMessage(ex) + ")");
            }
        }
        // The two PEM labels are tried in order. If neither matches, the input string is encoded
        // directly and taken to be the DER bytes.
        byte[] der = GetPemData(csr, "NEW CERTIFICATE REQUEST");
        if (der == null)
        {
            der = GetPemData(csr, "CERTIFICATE REQUEST");
        }
        if (der == null)
        {
            der = StringUtil.EncodeLabel(csr);
        }
        CertificationRequest request = new CertificationRequest();
        try
        {
            request.Decode(der);
        }
        catch (Exception ex)
        {
            throw new MailException(0, "Failed to parse CSR ASN.1 data. (Error: " + MailException.GetMessage(ex) + ")");
        }
        try
        {
            Asn1Node node = new Asn1Node(der);
            // The signed bytes are rebuilt from the first element of the outer sequence. Position
            // after skipping one node bounds the exact range that is copied and hashed.
            byte[] requestInfo = node.GetElement(0);
            node = new Asn1Node(requestInfo);
            node.Skip(1);
            byte[] signedData = StringUtil.CopyRange(requestInfo, 0, node.Position());
            CryptoProvider provider = new CryptoProvider();
            // Only RSA and DSA keys get through here. For any other key type
            // GetPublicKeyParameters throws, and that error is reported as the signature failure
            // below.
            object keyParameters = GetPublicKeyParameters(request.Info.SubjectPublicKeyInfo);
            // The hash name comes from the signature algorithm OID, and the same name is passed to
            // the verify call, so both use one digest.
            string hashAlgorithm = MapSignatureHashAlgorithm(request.SignatureAlgorithm.AlgorithmId.Oid);
            byte[] hash = CryptoProvider.ComputeHash(hashAlgorithm, signedData);
            if (keyParameters is RSAParameters)
            {
                provider.SetRsaParameters((RSAParameters)keyParameters);
                if (!provider.RsaVerifyHash(ByteUtils.StripUnusedBits(request.Signature.Value), hash, hashAlgorithm))
                {
                    throw new Exception("Verify Failed.");
                }
            }
            else if (keyParameters is DSAParameters)
            {
                provider.SetDsaParameters((DSAParameters)keyParameters);
                if (!provider.DsaVerify(ByteUtils.StripUnusedBits(request.Signature.Value), hash, hashAlgorithm))
                {
                    throw new Exception("Verify Failed.");
                }
            }
        }
        catch (Exception ex)
        {
            throw new MailException(0, "Failed to verify CSR signature. (Error: " + MailException.GetMessage(ex) + ")");
        }
        // The Certificate2 is built from the request's public key re-encoded as PEM, and then
        // marked as a request.
        result = new Certificate2(StringUtil.EncodeLabel(EncodePublicKeyPem(request.Info.SubjectPublicKeyInfo)));
        result.GetCertificate().SetIsRequest(true);
        result.GetCertificate().SetVersion(request.Info.Version.Value.ToString() ?? "");
        result.GetCertificate().SetSignatureAlgorithm(MapSignatureOid(request.SignatureAlgorithm.AlgorithmId.Oid));
        result.GetCertificate().SetSshKey(EncodeSshKey(request.Info.Subject.Names));
        result.GetCertificate().SetKeyBlob(EncodeKeyBlobRaw(request.Info.Subject.Names, true));
        ObjectList extensions = ToExtensionList(ParseExtensionRequest(request.Info.Attributes));
        result.GetCertificate().SetExtensions(extensions);
        if (details != null && details.Length != 0)
        {
            // The template uses {0} to {5} placeholders that are filled with string.Replace rather
            // than string.Format. The text pieces inserted by the helper calls are therefore not
            // parsed for braces.
            string text = "Certificate Request:\n    Data:\n        Version: {0} (0x{1})\n        Subject: {2}\n        Subject Public Key Info:\n            Public Key Algorithm: {3}\n                Public-Key: ({4} bit)\n" + FormatPublicKeyDetails(request.Info.SubjectPublicKeyInfo, "                ", AesBlockSize, "\n") + "        Attributes:\n" + FormatRequestedExtensions("        ", extensions) + FormatAttributes("        ", request.Info.Attributes) + "    Signature Algorithm: {5}\n" + FormatHexDump(request.Signature.Value, "         ", ":", false, AesBlockSize, "\n");
            details[0] = text.Replace("{0}", "" + request.Info.Version.Value).Replace("{1}", StringUtil.ToHexString(request.Info.Version.Value)).Replace("{2}", result.GetKeyName()).Replace("{3}", result.GetKeyAlgorithmName() + " (" + request.Info.SubjectPublicKeyInfo.Algorithm.AlgorithmId.Oid + ")").Replace("{4}", "" + GetKeySize(request.Info.SubjectPublicKeyInfo)).Replace("{5}", result.GetSignatureAlgorithm() + " (" + request.SignatureAlgorithm.AlgorithmId.Oid + ")");
        }
        return result;
    }

    /// <summary>
    /// Prints bytes as two hex digits each, followed by the separator, and puts the prefix at the
    /// start of each line. bytesPerLine is used as a modulus, so it must be positive.
    /// </summary>
    public static string FormatHexDump(byte[] data, string prefix, string separator, bool upperCase, int bytesPerLine, string lineBreak)
    {
        StringBuilder builder = new StringBuilder();
        int position = 0;
        char[] digits = upperCase ? new char[] {
                '0',
                '1',
                '2',
                '3',
                '4',
                '5',
                '6',
                '7',
                '8',
                '9',
                'A',
                'B',
                'C',
                'D',
                'E',
                'F'
        } : new char[] {
                '0',
                '1',
                '2',
                '3',
                '4',
                '5',
                '6',
                '7',
                '8',
                '9',
                'a',
                'b',
                'c',
                'd',
                'e',
                'f'
        };
        // Layout example for three bytes with bytesPerLine 2: prefix, two digit pairs each with a
        // separator, lineBreak, prefix, one pair with a separator, then the final lineBreak. Empty
        // data gives only the final lineBreak.
        while (position < data.Length)
        {
            if (position % bytesPerLine == 0)
            {
                builder.Append(prefix);
            }
            builder.Append(digits[(data[position] & 0xf0) >> 4]);
            builder.Append(digits[data[position] & CertificateHelper.CurveBrainpoolP320R1]);
            builder.Append(separator);
            ++position;
            // The line break between lines is left out after the last byte, because the final
            // lineBreak below always ends the output.
            if (position % bytesPerLine == 0 && position < data.Length)
            {
                builder.Append(lineBreak);
            }
        }
        builder.Append(lineBreak);
        return builder.ToString();
    }

    /// <summary>
    /// Prints the RSA modulus and exponent, or the DSA public value with P, Q and G. Decoding
    /// errors show up as the text "Error." instead of an exception.
    /// </summary>
    public static string FormatPublicKeyDetails(SubjectPublicKeyInfo keyInfo, string indent, int bytesPerLine, string lineBreak)
    {
        StringBuilder builder = new StringBuilder();
        AsnElement key = keyInfo.PublicKey;
        if (key is RsaPublicKey2)
        {
            try
            {
                builder.Append(indent + "Modulus:\n");
                builder.Append(FormatHexDump(((RsaPublicKey2)(object)key).Modulus.Value, indent + "    ", ":", false, bytesPerLine, lineBreak));
                builder.Append(indent + "Exponent: ");
                BigNumber exponent = new BigNumber(1, ((RsaPublicKey2)(object)key).PublicExponent.Value);
                // The exponent goes through LongValue, so it is shown both as a decimal number and
                // as hex.
                builder.Append(exponent.LongValue().ToString() + " (0x");
                builder.Append(StringUtil.ToHexString(exponent.LongValue()));
                builder.Append(")\n");
            }
            catch (Exception)
            {
                builder.Append(indent + "Error.");
            }
        }
        else if (key is Asn1Serial)
        {
            try
            {
                DsaPrivateKeyData dsaParameters = new DsaPrivateKeyData();
                dsaParameters.Decode(keyInfo.Algorithm.Parameters.ToDer());
                builder.Append(indent + "pub:\n");
                builder.Append(FormatHexDump(((Asn1Serial)(object)key).Value, indent + "    ", ":", false, bytesPerLine, lineBreak));
                builder.Append(indent + "P:\n");
                builder.Append(FormatHexDump(dsaParameters.P.Value, indent + "    ", ":", false, bytesPerLine, lineBreak));
                builder.Append(indent + "Q:\n");
                builder.Append(FormatHexDump(dsaParameters.Q.Value, indent + "    ", ":", false, bytesPerLine, lineBreak));
                builder.Append(indent + "G:\n");
                builder.Append(FormatHexDump(dsaParameters.G.Value, indent + "    ", ":", false, bytesPerLine, lineBreak));
            }
            catch (Exception)
            {
                builder.Append(indent + "Error.");
            }
        }
        else
        {
            builder.Append(indent + "Data:\n");
            builder.Append(FormatHexDump(key.Value, indent + "    ", ":", false, CertificateHelper.AesBlockSize, "\n"));
        }
        return builder.ToString();
    }

    /// <summary>
    /// Returns a boxed RSAParameters or DSAParameters; callers tell them apart with an is check.
    /// Any other key type throws MailException code 0.
    /// </summary>
    public static object GetPublicKeyParameters(SubjectPublicKeyInfo keyInfo)
    {
        object parameters;
        AsnElement key = keyInfo.PublicKey;
        if (key is RsaPublicKey2)
        {
            try
            {
                parameters = new RSAParameters
                {
                    Modulus = ((RsaPublicKey2)(object)key).Modulus.Value,
                    Exponent = ((RsaPublicKey2)(object)key).PublicExponent.Value
                };
            }
            catch (Exception)
            {
                throw new MailException(0, "Failed to parse RSA public key.");
            }
        }
        else if (key is Asn1Serial)
        {
            try
            {
                DsaPrivateKeyData dsaParameters = new DsaPrivateKeyData();
                dsaParameters.Decode(keyInfo.Algorithm.Parameters.ToDer());
                parameters = new DSAParameters
                {
                    Y = ((Asn1Serial)(object)key).Value,
                    P = dsaParameters.P.Value,
                    Q = dsaParameters.Q.Value,
                    G = dsaParameters.G.Value
                };
            }
            catch (Exception)
            {
                throw new MailException(0, "Failed to parse DSA public key.");
            }
        }
        else
        {
            throw new MailException(0, "Failed to parse public key.");
        }
        return parameters;
    }

    /// <summary>
    /// Maps six signature algorithm OIDs to the hash names used for CryptoProvider.ComputeHash and
    /// for verifying. Any other OID throws, which includes every elliptic-curve signature OID.
    /// </summary>
    public static string MapSignatureHashAlgorithm(string oid)
    {
        if (oid.Equals("1.2.840.10040.4.3"))
        {
            return "SHA1";
        }
        else if (oid.Equals("2.16.840.1.101.3.4.3.2"))
        {
            return "SHA256";
        }
        else if (oid.Equals("1.2.840.113549.1.1.5"))
        {
            return "SHA1";
        }
        else if (oid.Equals("1.2.840.113549.1.1.11"))
        {
            return "SHA256";
        }
        else if (oid.Equals("1.2.840.113549.1.1.12"))
        {
            return "SHA384";
        }
        else if (oid.Equals("1.2.840.113549.1.1.13"))
        {
            return "SHA512";
        }
        else
        {
            throw new MailException(0, "Unknown signature Hash algorithm: " + oid + ".");
        }
    }

    /// <summary>
    /// Wraps key data in PKCS#8 EncryptedPrivateKeyInfo using PBES2 with PBKDF2 and 2048
    /// iterations. One PBKDF2 output of 32 + AesBlockSize bytes is split: the first 32 bytes are
    /// the cipher key and the rest is the IV.
    /// </summary>
    public static byte[] EncryptPrivateKey(string password, byte[] keyData)
    {
        // A new random salt is made on every call, so encrypting the same key twice gives
        // different output.
        byte[] salt = CryptoProvider.GenerateRandomBytes(CertificateHelper.AesBlockSize);
        string cipherOid = "2.16.840.1.101.3.4.1.42";
        int keyLength = 32;
        int ivLength = CertificateHelper.AesBlockSize;
        int iterations = 2048;
        string prf = "hmacsha1";
        byte[] key = new byte[keyLength];
        byte[] iv = new byte[ivLength];
        byte[] derived;
        try
        {
            derived = CryptoProvider.DeriveKeyPbkdf2(prf, StringUtil.GetBytes(password), salt, iterations, key.Length + iv.Length);
        }
        catch (Exception ex)
        {
            throw new MailException(9999, ex.Message);
        }
        Array.Copy(derived, 0, key, 0, key.Length);
        Array.Copy(derived, key.Length, iv, 0, iv.Length);
        EncryptedPrivateKeyInfo info = new EncryptedPrivateKeyInfo();
        info.EncryptionAlgorithm.Algorithm = "1.2.840.113549.1.5.13";
        // The salt, iteration count, PRF OID, cipher OID and IV are all written into the
        // parameters, so a reader can derive the key again from the password alone.
        info.EncryptionAlgorithm.Parameters = CreatePbes2Info(cipherOid, "1.2.840.113549.2.7", salt, iterations, iv);
        info.EncryptedData = EncryptWithCipher(keyData, cipherOid, key, iv);
        AsnBuilder builder = new AsnBuilder();
        info.EncodeTo(builder);
        return builder.GetEncoded();
    }

    /// <summary>
    /// Re-exports a PEM private key as RSA or DSA PEM, encrypted when a password is given. KeyType
    /// 1 is handled as RSA and KeyType 2 as DSA; any other type returns an empty string.
    /// </summary>
    public static string ExportPrivateKeyPem(string keyText, string password)
    {
        KeyMaterial2 keyMaterial = new KeyMaterial2();
        ImportPrivateKeyPem(keyMaterial, keyText);
        if (keyMaterial.KeyType == 1)
        {
            RsaKeyBlob rsaKey = (RsaKeyBlob)BuildKeyEncoding(keyMaterial, "");
            RSAParameters rsa;
            rsa = default;
            // Missing components stay null instead of becoming empty arrays.
            rsa.Exponent = ((rsaKey.PublicExponent == null) ? null : rsaKey.PublicExponent.ToByteArray());
            rsa.Modulus = ((rsaKey.Modulus == null) ? null : rsaKey.Modulus.ToByteArray());
            rsa.D = ((rsaKey.PrivateExponent == null) ? null : rsaKey.PrivateExponent.ToByteArray());
            rsa.DP = ((rsaKey.Exponent1 == null) ? null : rsaKey.Exponent1.ToByteArray());
            rsa.DQ = ((rsaKey.Exponent2 == null) ? null : rsaKey.Exponent2.ToByteArray());
            rsa.P = ((rsaKey.Prime1 == null) ? null : rsaKey.Prime1.ToByteArray());
            rsa.Q = ((rsaKey.Prime2 == null) ? null : rsaKey.Prime2.ToByteArray());
            rsa.InverseQ = ((rsaKey.Coefficient == null) ? null : rsaKey.Coefficient.ToByteArray());
            if (StringUtil.IsEmpty(password))
            {
                return RsaToPem(rsa);
            }
            else
            {
                // The plain PEM is decoded back to DER and then encrypted by EncryptPemBlock under
                // the same label.
                return StringUtil.GetString(EncryptPemBlock(StringUtil.PemDecode(StringUtil.EncodeLabel(RsaToPem(rsa)), "RSA PRIVATE KEY"), "RSA PRIVATE KEY", password));
            }
        }
        else if (keyMaterial.KeyType == 2)
        {
            DsaKeyBlob dsaKey = (DsaKeyBlob)BuildKeyEncoding(keyMaterial, "");
            DSAParameters dsa;
            dsa = default;
            dsa.P = ((dsaKey.P == null) ? null : dsaKey.P.ToByteArray());
            dsa.Q = ((dsaKey.Q == null) ? null : dsaKey.Q.ToByteArray());
            dsa.G = ((dsaKey.G == null) ? null : dsaKey.G.ToByteArray());
            dsa.X = ((dsaKey.X == null) ? null : dsaKey.X.ToByteArray());
            dsa.Y = ((dsaKey.Y == null) ? null : dsaKey.Y.ToByteArray());
            if (StringUtil.IsEmpty(password))
            {
                return DsaToPem(dsa);
            }
            else
            {
                return StringUtil.GetString(EncryptPemBlock(StringUtil.PemDecode(StringUtil.EncodeLabel(DsaToPem(dsa)), "DSA PRIVATE KEY"), "DSA PRIVATE KEY", password));
            }
        }
        else
        {
            return "";
        }
    }
    /// <summary>
    /// Reads a plain PKCS#8 "PRIVATE KEY" block. With no password it returns that block as a PEM
    /// block under the same label; with a password it encrypts it and labels it "ENCRYPTED PRIVATE
    /// KEY".
    /// </summary>
    public static string ExportPkcs8PrivateKey(string keyText, string password)
    {
        byte[] keyData = StringUtil.PemDecode(StringUtil.EncodeLabel(keyText), "PRIVATE KEY");
        if (StringUtil.IsEmpty(password))
        {
            return StringUtil.GetString(StringUtil.PemEncode(keyData, "PRIVATE KEY"));
        }
        else
        {
            return StringUtil.GetString(StringUtil.PemEncode(EncryptPrivateKey(password, keyData), "ENCRYPTED PRIVATE KEY"));
        }
    }

    /// <summary>
    /// CompleteRsa and CompleteDsa take their structs by reference, so their changes stay in
    /// keyMaterial. The text from ExportPkcs8Plain is then read as a PEM block labelled PUBLIC KEY.
    /// </summary>
    public static SubjectPublicKeyInfo ExtractPublicKey(KeyMaterial2 keyMaterial)
    {
        SubjectPublicKeyInfo keyInfo = new SubjectPublicKeyInfo();
        if (keyMaterial.HasRsa())
        {
            ByteUtils.CompleteRsa(ref keyMaterial.Rsa);
        }
        if (keyMaterial.HasDsa())
        {
            ByteUtils.CompleteDsa(ref keyMaterial.Dsa);
        }
        byte[] der = StringUtil.PemDecode(StringUtil.EncodeLabel(ExportPkcs8Plain(keyMaterial)), "PUBLIC KEY");
        keyInfo.Decode(der);
        return keyInfo;
    }

    /// <summary>
    /// Loads the public key into keyMaterial by encoding it as a "PUBLIC KEY" PEM block for
    /// LoadPemKey.
    /// </summary>
    public static void WritePublicKey(KeyMaterial2 keyMaterial, SubjectPublicKeyInfo keyInfo)
    {
        string pem = StringUtil.ToText(StringUtil.PemEncode(keyInfo.ToDer(), "PUBLIC KEY"));
        LoadPemKey(keyMaterial, pem);
    }

    /// <summary>
    /// Imports through ImportPrivateKeyPem and builds a key blob with an empty password.
    /// </summary>
    public static IKeyBlob ParsePemKeyPair(string keyText)
    {
        KeyMaterial2 keyMaterial = new KeyMaterial2();
        ImportPrivateKeyPem(keyMaterial, keyText);
        return BuildKeyEncoding(keyMaterial, "");
    }

    /// <summary>
    /// Imports through ImportPublicKeyPem and builds a key blob with an empty password.
    /// </summary>
    public static IKeyBlob ParseEncryptedPemKey(string keyText)
    {
        KeyMaterial2 keyMaterial = new KeyMaterial2();
        ImportPublicKeyPem(keyMaterial, keyText);
        return BuildKeyEncoding(keyMaterial, "");
    }

    /// <summary>
    /// Same steps as ParsePemKeyPair: ImportPrivateKeyPem followed by BuildKeyEncoding with an
    /// empty password.
    /// </summary>
    public static IKeyBlob ParseDerKeyPair(string keyText)
    {
        KeyMaterial2 keyMaterial = new KeyMaterial2();
        ImportPrivateKeyPem(keyMaterial, keyText);
        return BuildKeyEncoding(keyMaterial, "");
    }

    /// <summary>
    /// Same steps as ParseEncryptedPemKey: ImportPublicKeyPem followed by BuildKeyEncoding with an
    /// empty password.
    /// </summary>
    public static IKeyBlob ParseEncryptedDerKey(string keyText)
    {
        KeyMaterial2 keyMaterial = new KeyMaterial2();
        ImportPublicKeyPem(keyMaterial, keyText);
        return BuildKeyEncoding(keyMaterial, "");
    }

    /// <summary>
    /// Builds a key blob by KeyType: 1 gives RsaKeyBlob, 2 gives DsaKeyBlob, 3 gives CurveNames and
    /// 4 gives EdKeyBlob. Any other type returns null. Null or empty components are left unset
    /// instead of becoming zero.
    /// </summary>
    public static IKeyBlob BuildKeyEncoding(KeyMaterial2 keyMaterial, string password)
    {
        IKeyBlob result = null;
        if (keyMaterial.KeyType == 1)
        {
            RsaKeyBlob rsaKey = new RsaKeyBlob();
            if (keyMaterial.Rsa.Modulus != null && keyMaterial.Rsa.Modulus.Length != 0)
            {
                rsaKey.Modulus = new BigNumber(1, keyMaterial.Rsa.Modulus);
            }
            if (keyMaterial.Rsa.Exponent != null && keyMaterial.Rsa.Exponent.Length != 0)
            {
                rsaKey.PublicExponent = new BigNumber(1, keyMaterial.Rsa.Exponent);
            }
            if (keyMaterial.Rsa.D != null && keyMaterial.Rsa.D.Length != 0)
            {
                rsaKey.PrivateExponent = new BigNumber(1, keyMaterial.Rsa.D);
            }
            if (keyMaterial.Rsa.P != null && keyMaterial.Rsa.P.Length != 0)
            {
                rsaKey.Prime1 = new BigNumber(1, keyMaterial.Rsa.P);
            }
            if (keyMaterial.Rsa.Q != null && keyMaterial.Rsa.Q.Length != 0)
            {
                rsaKey.Prime2 = new BigNumber(1, keyMaterial.Rsa.Q);
            }
            if (keyMaterial.Rsa.DP != null && keyMaterial.Rsa.DP.Length != 0)
            {
                rsaKey.Exponent1 = new BigNumber(1, keyMaterial.Rsa.DP);
            }
            if (keyMaterial.Rsa.DQ != null && keyMaterial.Rsa.DQ.Length != 0)
            {
                rsaKey.Exponent2 = new BigNumber(1, keyMaterial.Rsa.DQ);
            }
            if (keyMaterial.Rsa.InverseQ != null && keyMaterial.Rsa.InverseQ.Length != 0)
            {
                rsaKey.Coefficient = new BigNumber(1, keyMaterial.Rsa.InverseQ);
            }
            rsaKey.SetPassword(password);
            result = rsaKey;
        }
        else if (keyMaterial.KeyType == 3)
        {
            CurveNames ecKey = new CurveNames();
            ecKey.CurveName = keyMaterial.Ec.Curve;
            // If only the private value is present, the public point is computed first and stored
            // in keyMaterial, so the caller's object changes.
            if (keyMaterial.Ec.HasPrivate() && !keyMaterial.Ec.HasPublic())
            {
                keyMaterial.Ec.ComputePublic();
            }
            if (keyMaterial.Ec.HasPublic())
            {
                ecKey.X = new BigNumber(1, keyMaterial.Ec.X);
                ecKey.Y = new BigNumber(1, keyMaterial.Ec.Y);
            }
            if (keyMaterial.Ec.HasPrivate())
            {
                ecKey.D = new BigNumber(1, keyMaterial.Ec.D);
            }
            ecKey.SetPassword(password);
            result = ecKey;
        }
        else if (keyMaterial.KeyType == 4)
        {
            // The optional "comment" property goes into the blob, and a missing comment becomes an
            // empty string.
            string comment = (string)NetworkHelpers.SyncGet(keyMaterial.Properties, "comment");
            if (keyMaterial.Ed.HasPrivate() && !keyMaterial.Ed.HasPublic())
            {
                keyMaterial.Ed.ComputePublic();
            }
            result = new EdKeyBlob(keyMaterial.Ed.Curve, keyMaterial.Ed.PublicKey, keyMaterial.Ed.PrivateKey, (comment == null) ? "" : comment, password);
        }
        else if (keyMaterial.KeyType == 2)
        {
            DsaKeyBlob dsaKey = new DsaKeyBlob();
            if (keyMaterial.Dsa.P != null && keyMaterial.Dsa.P.Length != 0)
            {
                dsaKey.P = new BigNumber(1, keyMaterial.Dsa.P);
            }
            if (keyMaterial.Dsa.Q != null && keyMaterial.Dsa.Q.Length != 0)
            {
                dsaKey.Q = new BigNumber(1, keyMaterial.Dsa.Q);
            }
            if (keyMaterial.Dsa.G != null && keyMaterial.Dsa.G.Length != 0)
            {
                dsaKey.G = new BigNumber(1, keyMaterial.Dsa.G);
            }
            if (keyMaterial.Dsa.Y != null && keyMaterial.Dsa.Y.Length != 0)
            {
                dsaKey.Y = new BigNumber(1, keyMaterial.Dsa.Y);
            }
            if (keyMaterial.Dsa.X != null && keyMaterial.Dsa.X.Length != 0)
            {
                dsaKey.X = new BigNumber(1, keyMaterial.Dsa.X);
            }
            dsaKey.SetPassword(password);
            result = dsaKey;
        }
        return result;
    }
}
