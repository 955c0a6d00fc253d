// Minimal declaration (issue 21): the JSON DOM is absent from the first commit; only what the built engines name (Core.JwsSettingsStore,
// Core.JwsHashFunction: header objects/arrays and Read). Parsing raises "unsupported": the JSON/JWS path is not in the build.
namespace SBJSON
{
	public class TElJsonEntity : SBBaseClasses.TSBDisposableBase
	{
		public static TElJsonEntity Read(string Value)
		{
			throw new System.NotSupportedException("The JSON DOM (SBJSON) is not in the build");
		}

		public string Write()
		{
			throw new System.NotSupportedException("The JSON DOM (SBJSON) is not in the build");
		}
	}

	public class TElJsonObject : TElJsonEntity
	{
		public string Text
		{
			get { throw new System.NotSupportedException("The JSON DOM (SBJSON) is not in the build"); }
		}
	}

	public class TElJsonArray : TElJsonEntity
	{
	}
}
