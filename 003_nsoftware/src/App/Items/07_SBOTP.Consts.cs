/*
 * Integer constants for a two-state toggle: 0 disabled, 1 enabled.
 */
namespace App.Items
{
	public class ToggleStates
	{
		public const int Disabled = 0;
		public const int Enabled = 1;
	}
}
