// Written from its caller (WebDavClientComponent.SetLockStrings): a list made from a text, one item per line. The
// parameterless constructor is spelled out because a declared constructor removes the implicit one.
namespace SBStringList
{
	public partial class TElStringList
	{
		public TElStringList()
		{
		}

		public TElStringList(string Text)
		{
			this.Text = Text;
		}
	}
}
