// Minimal declaration (issue 21): only the members SBXMLUtils' ExtractSigningCertificateFromAsyncState names. The
// first-commit TElDCAsyncState.cs rests on the absent distributed-crypto message/node/encoding units and stays out: a
// declared state holds no messages; looking one up raises "unsupported".
namespace SBDC
{
	public class TElDCBaseMessage : SBBaseClasses.TSBDisposableBase
	{
	}

	public class TElDCOperationResponseMessage : TElDCBaseMessage
	{
		public SBRDN.TElRelativeDistinguishedName KeysRDN = new SBRDN.TElRelativeDistinguishedName();

		public class MetaClass
		{
			public static readonly MetaClass Instance = new MetaClass();
		}
	}

	public class TElDCAsyncState : SBBaseClasses.TSBDisposableBase
	{
		public TElDCBaseMessage FindMessageByType(object MessageType)
		{
			throw new SBBaseClasses.ESecureBlackboxError("Distributed cryptography (async states) is not supported");
		}
	}
}
