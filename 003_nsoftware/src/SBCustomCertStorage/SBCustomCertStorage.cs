/*
 * Validation callback returning validity, reason code and DoContinue through ref, plus storage
 * access timing and key-size lookup options.
 */
using System.Security.Cryptography;
using SBX509;

namespace SBCustomCertStorage
{
	public delegate void TSBCertificateValidationEvent(object Sender, SBX509.TElX509Certificate Certificate, SBCustomCertStorage.TElCustomCertStorage AdditionalCertificates, ref TSBCertificateValidity Validity, ref int Reason, ref bool DoContinue);

	public enum TSBFileCertStorageAccessType
	{
		csatImmediate = 0,
		csatOnDemand = 1
	}

	public enum TSBKeySizeLookupOption
	{
		ksloSmaller = 0,
		ksloGreater = 1,
		ksloBetween = 2
	}

}
