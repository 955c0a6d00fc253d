namespace Core
{
	// Written from Authenticator2's event declarations (absent everywhere): the AuthStart and AuthAttemptResult
	// handlers, in the form of IAuthEvents' FireAuthStart / FireAuthAttemptResult with the in/out values by ref.
	public delegate void AuthMethodsEvent(object Sender, string UserID, ref string AuthMethods);
	public delegate void AuthResultEvent(object Sender, string UserID, string AuthMethod, ref int AuthRes, ref string RemainingAuthMethods);
}
