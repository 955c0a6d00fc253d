/*
 * Sets three static members inherited from StateBase to 0, 1 and 2.
 */
namespace App.States
{
	internal sealed class StateDefaults : StateBase {
		/// <summary>
		/// Runs once, on first use of StateDefaults itself; touching only StateBase members does
		/// not trigger it.
		/// </summary>
		static StateDefaults() {
			T = 0;
			C = 1;
			s = 2;
		}
	}
}
