// Written from their caller (Core/DtlsServer.cs's client list): the object kept with an item, by the names the
// DTLS server calls (the same as get_Objects/set_Objects).
namespace SBStringList
{
	public partial class TElStringList
	{
		public object GetObject(int Index)
		{
			return get_Objects(Index);
		}

		public void SetObject(int Index, object Value)
		{
			set_Objects(Index, Value);
		}
	}
}
