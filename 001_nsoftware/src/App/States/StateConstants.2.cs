/*
 * Sets c, v and Q to 0, 1 and 2 once, before StateConstants is first used.
 */
namespace App.States
{
	internal sealed class StateConstants : StateBase
	{
		// Methods

		static StateConstants()
		{
                        c =
                         0;
                      v
                 = 1  ;
                   Q    = 2;
                }
	}
}
