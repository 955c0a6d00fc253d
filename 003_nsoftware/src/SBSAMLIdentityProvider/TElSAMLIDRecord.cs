/*
 * Holds an email, an auth token and a dictionary of identifiers. The record creates the dictionary
 * in its constructor, owns it, and releases it in Destroy along with the token.
 */
using SBBaseClasses;
using SBDictionary;
using SBStrUtils;
using SBUtils;

namespace SBSAMLIdentityProvider
{
	public class TElSAMLIDRecord : TSBDisposableBase
	{

		internal string FEmail;

		internal string FAuthToken;

		internal TElDictionary FIdentifiers;

		public TElSAMLIDRecord() : base()
		{
			FAuthToken = SBStrUtils.__Global.EmptyString;
			FIdentifiers = new TElDictionary();
		}

		public override void Destroy()
		{
			// FreeAndNil takes an object by reference, so the dictionary goes through a temporary
			// and the result is cast back into the typed field.
			object Identifiers = FIdentifiers;
			SBUtils.__Global.FreeAndNil(ref Identifiers);
			FIdentifiers = Identifiers as TElDictionary;
			SBUtils.__Global.ReleaseString(ref FAuthToken);
		}

		public TElDictionary Identifiers
		{
			get { return FIdentifiers; }
		}

		public string AuthToken { get { return FAuthToken; } set { FAuthToken = value; } }

		public string Email { get { return FEmail; } set { FEmail = value; } }
	}
}
