using System.Formats.Asn1;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using IRP.Common.CustomException;
using Secure.Auth.Suite.Common.Extensions;

namespace Secure.Auth.Suite.Mobile.Extensions
{
    /// <summary>
    /// Absent from the first commit: the app's helpers for errors, the IRP client, navigation and lists, written from
    /// their callers.
    /// </summary>
    public static class Extensions
    {
        /// <summary>The text to show for a failure: the server's own text, the app's message, else the default.</summary>
        public static string GetMsg(this Exception ex, string defaultMessage)
        {
            if (ex is IrpException irp)
                return irp.OriginalMessage.IsNotNullNorEmpty() ? irp.OriginalMessage : defaultMessage;
            return ex.GetType() == typeof(Exception) && ex.Message.IsNotNullNorEmpty() ? ex.Message : defaultMessage;
        }

        public static string GetErrorMessage(this Exception ex) =>
            ex is IrpException irp && irp.OriginalMessage.IsNotNullNorEmpty() ? irp.OriginalMessage : ex.Message;

        /// <summary>Logs the status and server text of an IRP failure (the exception or one it wraps).</summary>
        public static void PrintIrpFailureInfo(this Exception ex, NLog.ILogger log)
        {
            for (Exception e = ex; e != null; e = e.InnerException)
            {
                if (e is IrpException irp)
                {
                    log.Warn($"IRP failure {irp.Status}: {irp.OriginalMessage}");
                    return;
                }
            }
        }

        /// <summary>Disconnects the client if there is one; failures of the disconnect are ignored.</summary>
        public static void TryToDisconnect(this IRP.Client client)
        {
            try
            {
                client?.Disconnect();
            }
            catch (Exception)
            {
            }
        }

        public static Type GetCurrentPageType(this INavigation navigation) =>
            navigation.NavigationStack.LastOrDefault()?.GetType();

        /// <summary>Removes the pages between the last page of type T and the top page.</summary>
        public static Task PopToPage<T>(this INavigation navigation) where T : Page
        {
            var stack = navigation.NavigationStack.ToList();
            int index = stack.GetRange(0, Math.Max(stack.Count - 1, 0)).FindLastIndex(p => p is T);
            if (index >= 0)
            {
                for (int i = stack.Count - 2; i > index; i--)
                    navigation.RemovePage(stack[i]);
            }
            return Task.CompletedTask;
        }

        public static bool IsCurrentPage<T>(this INavigation navigation) where T : Page =>
            navigation.NavigationStack.LastOrDefault() is T;

        /// <summary>True for a readable JWT whose expiry is still ahead.</summary>
        public static bool IsJwtValid(this string token)
        {
            try
            {
                return token.IsNotNullNorEmpty() && new System.IdentityModel.Tokens.Jwt.JwtSecurityTokenHandler().ReadJwtToken(token).ValidTo > DateTime.UtcNow;
            }
            catch (Exception)
            {
                return false;
            }
        }

        public static int IndexOf<T>(this IEnumerable<T> values, T value)
        {
            int index = 0;
            foreach (T item in values)
            {
                if (Equals(item, value)) return index;
                index++;
            }
            return -1;
        }
    }

    /// <summary>Absent from the first commit: the certificate helpers the app calls, written from their callers.</summary>
    public static class CertificateExtension
    {
        private const string OID_UPN = "1.3.6.1.4.1.311.20.2.3";
        private const string OID_SAN = "2.5.29.17";

        /// <summary>A certificate from the stored bytes: a PKCS#12 (no password) with its key, or a DER certificate.</summary>
        public static X509Certificate2 ToXCert(this byte[] content) =>
            X509Certificate2.GetCertContentType(content) == X509ContentType.Pkcs12
                ? X509CertificateLoader.LoadPkcs12(content, "", X509KeyStorageFlags.Exportable)
                : X509CertificateLoader.LoadCertificate(content);

        /// <summary>The certificate as a SecureBlackbox certificate (loaded from its DER), as the platform's validation takes it.</summary>
        public static SBX509.TElX509Certificate X509ToTelX509(this X509Certificate2 cert)
        {
            var telCert = new SBX509.TElX509Certificate();
            telCert.LoadFromBuffer(cert.RawData);
            return telCert;
        }

        /// <summary>Hex SHA-256 of the issuer's distinguished name (DER).</summary>
        public static string ComputeIssuerDNHash(this X509Certificate2 cert) =>
            Convert.ToHexString(SHA256.HashData(cert.IssuerName.RawData));

        public static DateTime ValidFrom(this X509Certificate2 cert) => cert.NotBefore.ToUniversalTime();

        public static DateTime ValidTo(this X509Certificate2 cert) => cert.NotAfter.ToUniversalTime();

        public static string CommonName(this X509Certificate2 cert, bool issuer = false) => cert?.GetNameInfo(X509NameType.SimpleName, issuer);

        public static string Email(this X509Certificate2 cert, bool issuer = false) => NamePart(cert, issuer, "1.2.840.113549.1.9.1");

        public static string Organization(this X509Certificate2 cert, bool issuer = false) => NamePart(cert, issuer, "2.5.4.10");

        public static string OrganizationUnit(this X509Certificate2 cert, bool issuer = false) => NamePart(cert, issuer, "2.5.4.11");

        public static string Locality(this X509Certificate2 cert, bool issuer = false) => NamePart(cert, issuer, "2.5.4.7");

        public static string Country(this X509Certificate2 cert, bool issuer = false) => NamePart(cert, issuer, "2.5.4.6");

        public static string UserId(this X509Certificate2 cert) => NamePart(cert, false, "0.9.2342.19200300.100.1.1");

        public static string DNSName(this X509Certificate2 cert) => SanName(cert, 2);

        public static string RFC822Name(this X509Certificate2 cert) => SanName(cert, 1);

        public static string UPN(this X509Certificate2 cert) => SanName(cert, 0);

        private static string NamePart(X509Certificate2 cert, bool issuer, string oid)
        {
            if (cert == null) return null;
            X500DistinguishedName name = issuer ? cert.IssuerName : cert.SubjectName;
            foreach (X500RelativeDistinguishedName rdn in name.EnumerateRelativeDistinguishedNames())
            {
                if (!rdn.HasMultipleElements && rdn.GetSingleElementType().Value == oid)
                    return rdn.GetSingleElementValue();
            }
            return null;
        }

        /// <summary>The first subject alternative name of the tag: 1 rfc822Name, 2 dNSName, 0 otherName (UPN).</summary>
        private static string SanName(X509Certificate2 cert, int tag)
        {
            X509Extension ext = cert?.Extensions[OID_SAN];
            if (ext == null) return null;
            AsnReader names = new AsnReader(ext.RawData, AsnEncodingRules.DER).ReadSequence();
            while (names.HasData)
            {
                Asn1Tag next = names.PeekTag();
                if (next.TagClass == TagClass.ContextSpecific && next.TagValue == tag)
                {
                    if (tag != 0)
                        return names.ReadCharacterString(UniversalTagNumber.IA5String, new Asn1Tag(TagClass.ContextSpecific, tag));
                    AsnReader other = names.ReadSequence(new Asn1Tag(TagClass.ContextSpecific, 0, true));
                    if (other.ReadObjectIdentifier() == OID_UPN)
                        return other.ReadSequence(new Asn1Tag(TagClass.ContextSpecific, 0, true)).ReadCharacterString(UniversalTagNumber.UTF8String);
                    continue;
                }
                names.ReadEncodedValue();
            }
            return null;
        }
    }
}
