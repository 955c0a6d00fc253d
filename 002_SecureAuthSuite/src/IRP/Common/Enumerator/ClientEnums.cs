// Absent from the first commit (007_IRP holds only ResponseStatus, ServerCapabilities, UserIdChoice): the client-side
// enums of the IRP protocol, written from their callers in 002 (only the members called).
namespace IRP.Common.Enumerator
{
	/// <summary>
	/// The certificate type of a profile. The app names each of its two types three ways: by key (RSA, ECC, the types
	/// it supports: Config.SUPPORTED_CERT_TYPES), by product (SDADeviceCert, WiFiAuthDeviceCert: ProductModel.CertType)
	/// and by platform profile (AndDev/AndWifi, WIFI); a profile is found by any of them.
	/// </summary>
	public enum CertificateType
	{
		None = 0,
		RSA = 1,
		SDADeviceCert = RSA,
		AndDev = RSA,
		ECC = 2,
		WiFiAuthDeviceCert = ECC,
		AndWifi = ECC,
		WIFI = ECC,
		SCEP_MS = 3
	}

	public enum CertificateStatus
	{
		VALID = 0,
		RENEWING,
		REVOKED,
		EXPIRED
	}

	public enum EntityCapabilities
	{
		None = 0,
		AndDevEnum = 1,
		LogonEnum = 2
	}

	public enum NodeStatus
	{
		PENDING = 0,
		APPROVED,
		REJECTED,
		BLOCKED,
		COMPLETED,
		PROVISIONED,
		APPROVAL_MISSING
	}

	public enum ProfileType
	{
		User = 0,
		Group
	}

	public enum ProtocolVersion
	{
		V1 = 1,
		V2 = 2
	}
}
