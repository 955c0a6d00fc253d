/*
 * Declares two callbacks of a simple OAuth2 client: one receives a URL to open, the other reports
 * remaining wait time.
 */
using System.Runtime.InteropServices.ComTypes;
using SBConstants;
using SBUtils;
using SBArrayBuilder;
using SBX509;
using SBLDAP;
using SBStringUtils;
using System.Web;

namespace SBSimpleOAuth2
{
//type
	public delegate void TSBSimpleOAuth2LaunchBrowserEvent(object Sender, string URL);

	/// <summary>
	/// Stop is by ref, so the handler can end the wait.
	/// </summary>
	public delegate void TSBSimpleOAuth2WaitEvent(object Sender, uint TimeLeft, ref bool Stop);
} // namespace SBSimpleOAuth2
