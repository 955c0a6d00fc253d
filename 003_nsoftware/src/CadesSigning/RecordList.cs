namespace CadesSigning
{
	/// <summary>
	/// List whose items are created as SessionSettings.
	/// </summary>
	public class RecordList : KeyListBase, System.Collections.IList
	{
		public override KeyListBase CreateList()
		{
			KeyListBase list = new RecordList();


			return list;
		}

		public override SettingsItem CreateItem()
		{
			SettingsItem item = new SessionSettings();


			return item;
		}

		/// <summary>
		/// The cast assumes every item is SessionSettings; any other item type throws an invalid
		/// cast.
		/// </summary>
		public SessionSettings GetRecord(int index)
		{
			RecordList self = this;


			SessionSettings record = (SessionSettings)self.GetItem(index);


			return record;
		}

		public RecordList()
		{
		}

		public override void Reset()
		{
			base.Reset();
		}

		/// <summary>
		/// Copying only from another RecordList; any other list type raises an error before the
		/// base copy.
		/// </summary>
		public override void CopyFrom(KeyListBase source)
		{
			if (!(source is RecordList))
			{
				ErrorUtils.RaiseInvalidTypeError();
			}


			base.CopyFrom(source);
		}

		[System.Runtime.CompilerServices.IndexerName("Records")]
		public SessionSettings this[int index]
		{
			get
			{
				RecordList self = this;


				return self.GetRecord(index);
			}
		}
	}
}
