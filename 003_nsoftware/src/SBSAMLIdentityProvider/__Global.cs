// Written from the callers: the unit's globals the IdP host names (session stages as text, for the session
// state it saves and restores and the stage events it reports). A stage's text is its name without the "idps" prefix.
using System;

namespace SBSAMLIdentityProvider
{
	public class __Global
	{
		public static string IdPSessionStageEnumToStr(TSBSAMLIDPStage Stage)
		{
			return Stage.ToString().Substring(4);
		}

		/// <summary>The stage named (case ignored); unknown text raises.</summary>
		public static TSBSAMLIDPStage IdPSessionStageStrToEnum(string S)
		{
			foreach (TSBSAMLIDPStage Stage in Enum.GetValues(typeof(TSBSAMLIDPStage)))
				if (string.Equals(IdPSessionStageEnumToStr(Stage), S, StringComparison.OrdinalIgnoreCase))
					return Stage;
			throw new EElSAMLIDPError("Unknown IdP session stage: " + S);
		}
	}
}
