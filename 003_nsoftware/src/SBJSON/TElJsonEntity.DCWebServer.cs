// Written from its caller (Core.SigningWebServer's settings reply): a JSON array of the strings of a string list.
namespace SBJSON
{
	public partial class TElJsonArray
	{
		public TElJsonArray()
		{
		}

		public TElJsonArray(SBStringList.TElStringList Values)
		{
			for (int i = 0; i < Values.Count; i++)
				Append(Values[i]);
		}
	}
}
