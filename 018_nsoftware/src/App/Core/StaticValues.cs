/*
 * Assigns three fixed values once, before StaticValues is first used.
 */
namespace App.Core
{
	internal sealed class StaticValues : BaseComponent
	{
		static StaticValues()
		{
			r = 0;
			x = 1;
			a = 2;
		}
	}
}
