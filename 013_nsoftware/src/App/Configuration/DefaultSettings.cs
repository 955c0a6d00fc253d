/*
 * Assigns fixed starting numbers to three static values inherited from SettingsBase, once, before
 * DefaultSettings is first used.
 */
namespace App.Configuration
{
	internal sealed class DefaultSettings : SettingsBase
	{
		static DefaultSettings()
		{
			w = 0;
			o = 1;
			k = 2;
		}
	}
}
