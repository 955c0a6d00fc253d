using SBKMIPAttributes;
using SBKMIPCommon;

// Written from its caller (the server base's Query completion, SBKMIPServer/TElKMIPBaseServer.Query.cs), additive to cr's
// written Query response: the server information text, the extension/RNG/profile/validation/capability information lists
// and the client registration methods the completion sets. They are held with the response (the simple server, the only
// caller, leaves them empty); the payload carries the fields of SBKMIPOperations.Items.cs only.
namespace SBKMIPOperations
{
	public partial class TElKMIPQueryResponse
	{
		public string ServerInformation = "";
		public readonly TElKMIPExtensionInformationList ExtensionInformations = new TElKMIPExtensionInformationList();
		public readonly TElKMIPRNGParametersList RNGParameters = new TElKMIPRNGParametersList();
		public readonly TElKMIPProfileInformationList ProfileInformations = new TElKMIPProfileInformationList();
		public readonly TElKMIPValidationInformationList ValidationInformations = new TElKMIPValidationInformationList();
		public readonly TElKMIPCapabilityInformationList CapabilityInformations = new TElKMIPCapabilityInformationList();
		public readonly System.Collections.Generic.List<int> ClientRegistrationMethods = new System.Collections.Generic.List<int>();

		public int AddClientRegistrationMethod(int Method)
		{
			ClientRegistrationMethods.Add(Method);
			return ClientRegistrationMethods.Count - 1;
		}
	}
}
