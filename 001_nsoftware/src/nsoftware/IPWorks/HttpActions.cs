/*
 * Lists the HTTP actions, with idle at zero and the request methods numbered after it.
 */
namespace nsoftware.IPWorks {

	public enum HttpActions {
		httpIdle = 0,
		httpGet = 1,
		httpPost = 2,
		httpHead = 3,
		httpResetHeaders = 4,
		/// <summary>
		/// Put takes 5, after ResetHeaders, so the numbers do not follow the grouping of the
		/// request methods.
		/// </summary>
		httpPut = 5
	}

}
