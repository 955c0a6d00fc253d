/*
 * Lists the NNTP actions as members numbered 0 to 11, with idle at zero.
 */
namespace nsoftware.IPWorks {

	public enum NntpActions {
		nntpIdle = 0,
		nntpConnect = 1,
		nntpDisconnect = 2,
		nntpListGroups = 3,
		nntpListNewGroups = 4,
		nntpGroupOverview = 5,
		nntpGetArticle = 6,
		nntpGetArticleHeaders = 7,
		nntpGetArticleBody = 8,
		nntpPostArticle = 9,
		nntpResetHeaders = 10,
		/// <summary>
		/// GroupSearch takes 11, after ResetHeaders, so the numbering does not keep the group
		/// actions together.
		/// </summary>
		nntpGroupSearch = 11
	}

}
