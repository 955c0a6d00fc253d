// Written from their callers: the DC server units' errors, the signing-certificate search criteria, the order in
// which a request signature covers its target messages (by message ID), and the key-usage match of the certificate
// search ("digitalSignature", "nonRepudiation" ... names, comma-separated, all required).
using System.Collections;

namespace SBDCServer
{
	public class EElDCServerError : SBBaseClasses.ESecureBlackboxError
	{
		public EElDCServerError(string AMessage) : base(AMessage) { }
		public EElDCServerError(int AErrorCode, string AMessage) : base(AErrorCode, AMessage) { }
	}

	public class TElDCSignCertificateSearchCriteria : SBBaseClasses.TSBDisposableBase
	{
		public string CommonName = "";
		public string KeyID = "";
		public string KeyUsage = "";
		public string Fingerprint = "";

		public bool Empty()
		{
			return string.IsNullOrEmpty(CommonName) && string.IsNullOrEmpty(KeyID) && string.IsNullOrEmpty(KeyUsage) && string.IsNullOrEmpty(Fingerprint);
		}
	}

	public class TElDCSigMessageSortComparer : SBBaseClasses.TSBDisposableBase, IComparer
	{
		public int Compare(object X, object Y)
		{
			return string.CompareOrdinal(((SBDC.TElDCBaseMessage)X).ID, ((SBDC.TElDCBaseMessage)Y).ID);
		}
	}

	public static class __Global
	{
		static readonly string[] UsageNames = { "digitalSignature", "nonRepudiation", "keyEncipherment", "dataEncipherment",
			"keyAgreement", "keyCertSign", "cRLSign", "encipherOnly", "decipherOnly" };

		public static bool CheckKeyUsage(SBX509.TElX509Certificate Cert, string KeyUsage)
		{
			SBX509Ext.TElKeyUsageExtension Ext = Cert.Extensions.KeyUsage;
			bool[] Bits = { Ext.DigitalSignature, Ext.NonRepudiation, Ext.KeyEncipherment, Ext.DataEncipherment, Ext.KeyAgreement,
				Ext.KeyCertSign, Ext.CRLSign, Ext.EncipherOnly, Ext.DecipherOnly };
			foreach (string Part in KeyUsage.Split(','))
			{
				string Name = Part.Trim();
				if (Name.Length == 0) continue;
				int Index = System.Array.FindIndex(UsageNames, n => string.Equals(n, Name, System.StringComparison.OrdinalIgnoreCase));
				if (Index < 0 || !Bits[Index])
					return false;
			}
			return true;
		}
	}
}

namespace SBDCPKI
{
	public class EElDCX509SignOperationHandlerError : SBDCServer.EElDCServerError
	{
		public EElDCX509SignOperationHandlerError(int AErrorCode, string AMessage) : base(AErrorCode, AMessage) { }
	}
}

namespace SBDCCMS
{
	public class EElDCCMSSignOperationHandlerError : SBDCServer.EElDCServerError
	{
		public EElDCCMSSignOperationHandlerError(int AErrorCode, string AMessage) : base(AErrorCode, AMessage) { }
		public EElDCCMSSignOperationHandlerError(string AMessage) : base(AMessage) { }
	}
}

namespace SBDCStateStorage
{
	public class EElDCStateStorageError : SBBaseClasses.ESecureBlackboxError
	{
		public EElDCStateStorageError(int AErrorCode, string AMessage) : base(AErrorCode, AMessage) { }
	}
}
