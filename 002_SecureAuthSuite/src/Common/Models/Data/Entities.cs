using IRP.Common.Enumerator;

// Absent from the first commit: the rows of the app's local database (SASDbContext), written from their callers.
namespace Secure.Auth.Suite.Common.Models.Data
{
    public class Account
    {
        public int Id { get; set; }
        public string UserId { get; set; }
        public string Name { get; set; }
        public string Email { get; set; }
        public string Organization { get; set; }
        public string Domain { get; set; }
        public AccountStatus Status { get; set; }
        public byte[] Token { get; set; }
        public string ContactName { get; set; }
        public string ContactEmail { get; set; }
        public string ContactPhone { get; set; }
        public bool IsDefault { get; set; }
        public DateTime CreatedTime { get; set; }
        public DateTime ModifiedTime { get; set; }
    }

    public class Device
    {
        public int Id { get; set; }
        public string DeviceId { get; set; }
        public string DeviceName { get; set; }
        public int UserId { get; set; }
        public Product Product { get; set; }
        public byte[] Token { get; set; }
        public DeviceStatus Status { get; set; }
        public DateTime CreatedTime { get; set; }
        public DateTime ModifiedTime { get; set; }
    }

    public class Certificate
    {
        public int Id { get; set; }
        public int DeviceId { get; set; }
        public int ProfileId { get; set; }
        public string SerialNumber { get; set; }
        public string IssuerDNHash { get; set; }
        public byte[] Content { get; set; }
        public DateTime ValidFrom { get; set; }
        public DateTime ValidTo { get; set; }
        public CertificateStatus Status { get; set; }
        public byte[] TokenId { get; set; }
        public DateTime CreatedTime { get; set; }
        public DateTime ModifiedTime { get; set; }
    }

    public class Profile
    {
        public int Id { get; set; }
        public int UserId { get; set; }
        public string HierarchyName { get; set; }
        public string ProfileName { get; set; }
        public CertificateType CertificateType { get; set; }
        public int RenewalThreshold { get; set; }
        public int ValidationThreshold { get; set; }
        public int ValidityDays { get; set; }
        public bool AllowRevocation { get; set; }
        public string KeyAlgorithm { get; set; }
        public string HashAlgorithm { get; set; }
        public string KeystoreName { get; set; }
        public string KeystoreType { get; set; }
        public string KeystorePath { get; set; }
        public string KeystorePin { get; set; }
        public bool KeystoreAuto { get; set; }
        public string OtaUri { get; set; }
        public DateTime CreatedTime { get; set; }
        public DateTime ModifiedTime { get; set; }
    }

    public class Attribute
    {
        public int Id { get; set; }
        public int DeviceId { get; set; }
        public string Name { get; set; }
        public string Value { get; set; }
        public DateTime CreatedTime { get; set; }
        public DateTime ModifiedTime { get; set; }
    }
}
