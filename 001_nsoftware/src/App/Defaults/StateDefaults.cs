/*
 * Static constructor runs once, setting three static members to 0, 1 and 2 before first use of
 * StateDefaults.
 */
namespace App.Defaults
{
	internal sealed class StateDefaults : BaseRecord
	{
		static StateDefaults()
		{
			StateDefaults.T = 0;
			StateDefaults.k = 1;
			StateDefaults.l = 2;
		}
	}
}
