namespace CadesSigning
{
	/// <summary>
	/// List whose new items are Parameter objects; no type check on copy is added here.
	/// </summary>
	public class ParameterList : KeyListBase, System.Collections.IList
	{
		public ParameterList()
		{
		}

		public override void Reset()
		{
			base.Reset();
		}

		public override SettingsItem CreateItem()
		{
			SettingsItem item = new Parameter();


			return item;
		}

		public override KeyListBase CreateList()
		{
			KeyListBase list = new ParameterList();


			return list;
		}
	}
}
