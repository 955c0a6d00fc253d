// Minimal declaration: the member of the Apple platform unit the certificate validator names. The unit's platform
// code (SBAppleCommon.cs, Core Foundation/Security framework) stays out of the build; this process is never an iOS keychain.
namespace SBAppleCommon
{
	public partial class __Global
	{
		public static bool IsAppleKeychainIOS()
		{
			return false;
		}
	}
}
