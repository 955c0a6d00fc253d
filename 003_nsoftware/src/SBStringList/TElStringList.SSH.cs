// Written from its caller (the SFTP client's removal manager errors): a copy of the items with their objects.
namespace SBStringList
{
	public partial class TElStringList
	{
		/// <summary>Replaces the items and their objects with Source's.</summary>
		public void AssignDeep(TElStringList Source)
		{
			Clear();
			for (int i = 0; i < Source.Count; i++)
				AddObject(Source[i], Source.get_Objects(i));
		}
	}
}
