// Written from its callers: TElOAuth2Client raises the server's error answer with (error, description, URI, state);
// 174084 is the one free code between the unit's 174083 (state) and 174085 (refresh token).
namespace SBOAuth2
{
	public partial class EElOAuth2ServerError
	{
		public EElOAuth2ServerError(string Error, string Description, string URI, string State) : base(174084, "OAuth server error: {0}", string.IsNullOrEmpty(Description) ? Error : Error + " (" + Description + ")")
		{
			FError = Error;
			FDescription = Description;
			FURI = URI;
			FState = State;
		}
	}
}
