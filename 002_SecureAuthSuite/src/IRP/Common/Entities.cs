using System.Security.Cryptography.X509Certificates;
using System.Xml.Serialization;
using IRP.Common.Enumerator;

// Absent from the first commit: the objects the IRP client exchanges with the server, written from their callers in
// 002 (only the members called). They travel as XML (XmlSerializer) inside an IRP.Message.Envelope.
namespace IRP.Common
{
	public class Credential
	{
		public string EntityId { get; set; }
		public string Passphrase { get; set; }
	}

	public class User
	{
		public string Id { get; set; }
		public string Name { get; set; }
		public string EmailAddress { get; set; }
		public string Organization { get; set; }
		public string OrganizationUnit { get; set; }
		public string StateOrProvince { get; set; }
		public string CountryCode { get; set; }
	}

	public class Hierarchy
	{
		public string Name { get; set; }
		public string ContactName { get; set; }
		public string ContactEmail { get; set; }
		public string ContactPhone { get; set; }
	}

	public class Profile
	{
		public string HierarchyName { get; set; }
		public string ProfileName { get; set; }
		public CertificateType CertType { get; set; }
		[XmlIgnore] public TimeSpan RenewalThreshold { get => TimeSpan.FromDays(RenewalThresholdDays); set => RenewalThresholdDays = value.TotalDays; }
		[XmlIgnore] public TimeSpan ValidationThreshold { get => TimeSpan.FromHours(ValidationThresholdHours); set => ValidationThresholdHours = value.TotalHours; }
		[XmlIgnore] public TimeSpan Validity { get => TimeSpan.FromDays(ValidityDays); set => ValidityDays = value.TotalDays; }
		public double RenewalThresholdDays { get; set; }
		public double ValidationThresholdHours { get; set; }
		public double ValidityDays { get; set; }
		public string KeyAlgorithm { get; set; }
		public string HashAlgorithm { get; set; }
		public string KeyStoreName { get; set; }
		public string KeyStoreType { get; set; }
		public string KeyStorePath { get; set; }
		public bool KeyStoreAuto { get; set; }
		public string OtaUri { get; set; }
	}

	public class EntityCapability
	{
		public EntityCapabilities Capability { get; set; }
		public string Token { get; set; }
	}

	public class Attribute
	{
		public string Name { get; set; }
		public string Value { get; set; }
	}

	public class Node
	{
		public string Id { get; set; }
		public string Name { get; set; }
		public NodeStatus Status { get; set; }
		public string Organization { get; set; }
		public string OrganizationUnit { get; set; }
		public string StateOrProvince { get; set; }
		public string CountryCode { get; set; }
		public List<Attribute> Attributes { get; set; } = new List<Attribute>();
	}

	public class Certificate
	{
		public CertificateStatus Status { get; set; }
		public byte[] RawContent { get; set; }
		public List<IRP.Message.Attribute> ProvisioningAttributes { get; set; } = new List<IRP.Message.Attribute>();

		[XmlIgnore]
		public X509Certificate2 XCert => RawContent == null ? null : X509CertificateLoader.LoadCertificate(RawContent);
	}

	public class OIDCParams
	{
		public string Issuer { get; set; }
		public string ClientId { get; set; }
		public List<string> AdditionalIssuers { get; set; }
	}
}
