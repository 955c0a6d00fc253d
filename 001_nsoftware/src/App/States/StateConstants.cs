/*
 * Assigns three static members the values 0, 1 and 2 when the class is initialized.
 */
using System.Security;
using nsoftware.IPWorks;

namespace App.States
{
	internal sealed class StateConstants : QP
	{
		static StateConstants()
		{
			e = 0;
			I = 1;
			h = 2;
		}
	}
}
