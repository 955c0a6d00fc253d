// Written from its caller (Collections/MailAddressParser.cs, which the mail message parses addresses with): the absent helper
// class of the Collections folder, only the member called; partial, so others' callers can add theirs.
namespace Collections
{
	internal static partial class CollectionHelper
	{
		public static string EmptyString()
		{
			return "";
		}
	}
}
