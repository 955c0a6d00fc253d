/*
 * Plain data holders describing a device certificate: status, subject and issuer names, validity
 * dates, SAN entries, serial number, certificate data as text, the X509Certificate2 instance and
 * the profile it belongs to. Nothing here parses or checks these values; callers fill every
 * property.
 */
using Secure.Auth.Suite.Common.Models.Data;
using System.Security.Cryptography.X509Certificates;

namespace Secure.Auth.Suite.Mobile.Models
{
    public class DeviceCertificate
    {
        public CertViewStatus CertStatus { get; set; }

        public SubjectInformation SubjectDetails { get; set; }

        public SubjectInformation IssuerDetails { get; set; }

        /// <summary>
        /// ValidFrom and ValidTo are stored as given; this class does not compare them with each
        /// other or with the current time.
        /// </summary>
        public DateTime ValidFrom { get; set; }

        public DateTime ValidTo { get; set; }

        public SAN SANDetails { get; set; }

        public string SerialNumber { get; set; }

        /// <summary>
        /// Kept as text next to XCertificate, so the two can diverge if only one is updated.
        /// </summary>
        public string CertificateData { get; set; }

        /// <summary>
        /// Certificate Instance
        /// Not to serialize this property
        /// </summary>
        public X509Certificate2 XCertificate { get; set; }


        /// <summary>
        /// Certificate profile
        /// Certificate fetched from URI will use this.
        /// Device could be enrolled with multiple profiles.
        /// </summary>
        public Profile Profile { get; set; }
    }

    /// <summary>
    /// Subject and Issuer information of certificate
    /// </summary>
    public class SubjectInformation
    {
        /// <summary>
        /// One string per subject attribute, shared by the subject and issuer details.
        /// </summary>
        public string CommonName { get; set; }

        public string Email { get; set; }

        public string UserId { get; set; }

        public string Organization { get; set; }

        public string OrganizationUnit { get; set; }

        public string Locality { get; set; }

        public string Country { get; set; }
    }

    /// <summary>
    /// Subject Alternative Name(SAN) Information for certificate
    /// </summary>
    public class SAN
    {
        /// <summary>
        /// One string per SAN kind: DNS name, RFC 822 e-mail name and UPN.
        /// </summary>
        public string DNSName { get; set; }

        public string RFC822Name { get; set; }

        public string UPN { get; set; }
    }
}
