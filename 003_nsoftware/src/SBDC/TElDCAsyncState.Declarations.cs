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
		// The signature value a DC response carries (TElXMLSigner.CompleteAsyncSign reads it).
		public byte[] OperationResult;
		// SBCMS' CompleteAsyncSign reads these (a declared state holds no messages).
		public Messaging.TSBDCOperation Operation;
		public TElDCBaseMessage OriginalMessage;

		public class MetaClass
		{
			public static readonly MetaClass Instance = new MetaClass();
		}
	}

	// SBCMS' CompleteAsyncSign (declared: no state carries them).
	public class TElDCErrorMessage : TElDCBaseMessage
	{
		public string ErrorMessage = "";
		public int Code;
	}

	public class TElDCOperationRequestMessage : TElDCBaseMessage
	{
	}

	public class TElDCAsyncState : SBBaseClasses.TSBDisposableBase
	{
		// SBCMS' CompleteAsyncSign: a declared state has no type, subtypes or messages.
		public string StateType = "";
		public readonly SBLists.ArrayList Messages = new SBLists.ArrayList();

		public bool SubtypePresent(string Subtype)
		{
			return false;
		}

		public TElDCBaseMessage FindMessageByType(object MessageType)
		{
			throw new SBBaseClasses.ESecureBlackboxError("Distributed cryptography (async states) is not supported");
		}

		// The XML signer engine saves its remote-signing state with the JSON or XML DC encoding.
		public void SaveToStream(System.IO.Stream Stream, object Encoding)
		{
			throw new SBBaseClasses.ESecureBlackboxError("Distributed cryptography (async states) is not supported");
		}
	}
}
