/*
 * Sets three static members not declared in this class to 0, 1 and 2.
 */
using System.Security.Cryptography;
using System.Net.Sockets;

#region Global Scope
namespace App.Constants
{
	internal sealed class CodeTable : CodeBase
	{
		#region Constructors
		/// <summary>
		/// Runs once, when CodeTable is first used; reads through CodeBase alone may not trigger
		/// it.
		/// </summary>
		static CodeTable(){l = 0; O = 1; c = 2;}
		#endregion
	}
}
#endregion
