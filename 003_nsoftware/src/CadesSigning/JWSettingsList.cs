/*
 * Typed KeyListBase list of JWSettings items, adding a typed read-only accessor on top of the
 * base. CreateList and CreateItem supply new instances, CopyFrom checks the source type, and the
 * indexer goes through GetJWSettings.
 */
namespace CadesSigning
{
	[AttributeNames("JWSettingsList", "JWSettings")]
	public class JWSettingsList : KeyListBase, System.Collections.IList
	{
		public override KeyListBase CreateList()
		{
			KeyListBase list = new JWSettingsList();


			return list;
		}

		public override SettingsItem CreateItem()
		{
			SettingsItem item = new JWSettings();


			return item;
		}

		public JWSettings GetJWSettings(int index)
		{
			JWSettingsList self = this;


			// The cast turns a non-JWSettings item into an InvalidCastException and passes a null
			// item through unchanged.
			JWSettings settings = (JWSettings)self.GetItem(index);


			return settings;
		}

		public JWSettingsList()
		{
		}

		public override void Reset()
		{
			base.Reset();
		}

		public override void CopyFrom(KeyListBase source)
		{
			if (!(source is JWSettingsList))
			{
				ErrorUtils.RaiseInvalidTypeError();
			}


			base.CopyFrom(source);
		}

		/// <summary>
		/// IndexerName only renames the indexer for other .NET languages; C# callers still write
		/// list[index].
		/// </summary>
		[System.Runtime.CompilerServices.IndexerName("Settings")]
		public JWSettings this[int index]
		{
			get
			{
				JWSettingsList self = this;


				return self.GetJWSettings(index);
			}
		}
	}
}
