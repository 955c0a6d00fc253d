// Absent from the first commit (issue 21): the SBSASL unit's __Global (Unit derives from it), written from its callers
// (TElSASLMechanisms, the POP3 client unit, Core/Pop3Session.cs). The unit's only mechanism class in the repo is
// TElSASLPlainClient: CreateSASLClient makes it for "PLAIN" and returns null (not supported) for every other name.
namespace SBSASL
{
	public class __Global
	{
		public static TElSASLClient CreateSASLClient(string Mechanism)
		{
			if (string.Equals(Mechanism, "PLAIN", System.StringComparison.OrdinalIgnoreCase))
				return (TElSASLClient)TElSASLPlainClient.MetaClass.Instance.CreateInstance();
			return null;
		}

		// The unit raises EElSASLError with its own codes; there is no error table to register.
		public static void RegisterErrors()
		{
		}
	}
}
