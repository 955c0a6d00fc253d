namespace Core
{
	/// <summary>
	/// Absent under this name, written from Core.WebDavHost's calls: the depth as the host's events give it (0, 1,
	/// infinity 2), as App.Events.WebDavDepthConverter (another version, not built) maps it; other values give 0.
	/// </summary>
	public static class WebDavHelper
	{
		public static int GetWebDAVDepth(SBWebDAVCommon.TSBWebDAVDepth Value)
		{
			int Depth = (int)Value;
			return Depth >= 0 && Depth <= 2 ? Depth : 0;
		}
	}
}
