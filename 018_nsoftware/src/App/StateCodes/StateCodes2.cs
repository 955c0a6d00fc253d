/*
 * Assigns 0, 1 and 2 to three inherited static members once, before StateCodes2 is first used.
 */
using System.Windows.Forms;

namespace App.StateCodes
{
	internal sealed class StateCodes2 : DB
	{
		static StateCodes2() {
			p     = 0;
			l     = 1;
			F     = 2;
		}
	}

}
