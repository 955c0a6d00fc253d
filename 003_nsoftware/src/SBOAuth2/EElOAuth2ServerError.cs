/*
 * Exposes the error, description, state and URI strings of an OAuth2 server error through
 * read-only properties. The fields behind them are protected internal, so they are set from inside
 * the assembly or subclasses.
 */
using SBConstants;
using SBBaseClasses;

namespace SBOAuth2
{
	public partial class EElOAuth2ServerError : ESecureBlackboxError
	{
		protected internal string FDescription;
		protected internal string FError;
		protected internal string FState;
		protected internal string FURI;

		public string Description
		{
			get { return FDescription; }
		}

		public string Error
		{
			get { return FError; }
		}

		public string State
		{
			get { return FState; }
		}

		public string URI
		{
			get { return FURI; }
		}
	}
}
