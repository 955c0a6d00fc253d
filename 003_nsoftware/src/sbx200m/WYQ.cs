/*
 * Exception type derived from the library's base error; its only constructor passes the message to
 * the base.
 */
using System;
using System.Security;

using SBBaseClasses;

namespace sbx200m
{
	internal sealed class WYQ : SBBaseClasses.ESecureBlackboxError
	{
		#region Constants
		#endregion

		#region Variables
		#endregion

		#region Class Constructor, Destructor and Methods
		public WYQ(String message)
			: base(message)
		{
		}
		#endregion

		#region Events
		#endregion
	}
}
