// Written from its callers (the units' RegisterErrors, e.g. SBCRL's): the SBErrors unit's __Global is absent from the first commit.
// Only the member called: the descriptions of a unit's error codes First..Last go into the first-commit TElErrorList.
namespace SBErrors
{
	public class __Global
	{
		static readonly TElErrorList G_Errors = new TElErrorList();

		public static void RegisterErrors(string[] Descriptions, int First, int Last)
		{
			for (int Code = First; Code <= Last && Code - First < Descriptions.Length; Code++)
				G_Errors.Add(Code, Descriptions[Code - First]);
		}

		// Core.MultipartMessage (the Utils component's engine): the registered description of a code, empty when unknown.
		public static string GetErrorDescription(int ErrorCode)
		{
			return G_Errors.GetDescription(ErrorCode);
		}
	}
}
