/*
 * Pairs an activity request code with a boolean outcome.
 */
namespace Secure.Auth.Suite.Mobile.Platforms.Android
{
	internal class ActivityResult
	{
		public int RequestCode { get; set; }
		public bool Result { get; set; }
	}
}
