// Written from the callers: the SBIMAPClient unit's enums and event delegates, absent from every file of the
// repo. The member order follows the unit's __Global constants (TElIMAPClient.CheckState compares TSBIMAPState values).
namespace SBIMAPClient
{
	public enum TSBIMAPLogDirection
	{
		imapDataSent,
		imapDataReceived
	}

	public enum TSBIMAPAutoCAPAMode
	{
		capaNone,
		capaOnConnect,
		capaOnLogin,
		capaBoth
	}

	public enum TSBIMAPState
	{
		imapNotAuthenticated,
		imapAuthenticated,
		imapSelected
	}

	public enum TSBIMAPToken
	{
		imapUnknownToken,
		imapOkToken,
		imapOkFinalToken,
		imapBadToken,
		imapBadFinalToken,
		imapNoToken,
		imapNoFinalToken,
		imapPreAuthToken,
		imapByeToken,
		imapContinueToken,
		imapCapabilityToken,
		imapListToken,
		imapLSubToken,
		imapStatusToken,
		imapSearchToken,
		imapFlagsToken,
		imapExistsToken,
		imapRecentToken,
		imapExpungeToken,
		imapFetchToken,
		imapUidNextToken,
		imapUidNotSticky,
		imapUidValidToken,
		imapUnseenToken,
		imapReadOnlyToken,
		imapReadWriteToken,
		imapPermanentFlagsToken,
		imapTrycreateToken,
		imapAppendUidToken,
		imapCopyUidToken,
		imapAlertToken,
		imapBadcharsetToken,
		imapParseToken
	}

	public enum TElIMAPFetchResponseItemType
	{
		imapFetchUunknown,
		imapFetchUid,
		imapFetchEnvelope,
		imapFetchFlags,
		imapFetchInternaldate,
		imapFetchRfc822,
		imapFetchRfc822Header,
		imapFetchRfc822Size,
		imapFetchRfc822Text
	}

	public enum TSBIMAPStoreFlagsOperation
	{
		imapReplaceFlags,
		imapAddFlags,
		imapRemoveFlags
	}

	public delegate void TSBIMAPLogEvent(object Sender, TSBIMAPLogDirection Direction, string Info);

	public delegate void TSBIMAPTextLineEvent(object Sender, string Line);

	public delegate void TSBIMAPIdleEvent(object Sender, TElIMAPIdleUpdate Update);
}
