/*
 * Pairs a loop identifier with its list of segments. Both fields are public, so callers can
 * replace or change the list without going through the getters.
 */
namespace ibe160C
{
	/// <summary>
	/// Summary description for neXLoop.
	/// </summary>
	internal sealed partial class EdiLoop : uK
	{
		public string identifier = "";
		public EngineArrayList segments = new EngineArrayList();

		public EdiLoop()
		{
		}

		public EdiLoop(string identifier)
		{
			this.identifier = identifier;
		}

		public string GetIdentifier()
		{
			return identifier;
		}

		public EngineArrayList GetSegments()
		{
			return segments;
		}
	}
}
