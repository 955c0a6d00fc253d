namespace CadesSigning
{
	/// <summary>
	/// List whose items are created as TrustListConfig.
	/// </summary>
	public class TokenList : KeyListBase, System.Collections.IList
	{
		public override KeyListBase CreateList()
		{
			KeyListBase list = new TokenList();


			return list;
		}

		public override SettingsItem CreateItem()
		{
			SettingsItem item = new TrustListConfig();


			return item;
		}

		/// <summary>
		/// The cast throws if an item of another type was put into the list.
		/// </summary>
		public TrustListConfig GetToken(int index)
		{
			TokenList self = this;


			TrustListConfig token = (TrustListConfig)self.GetItem(index);


			return token;
		}

		public TokenList()
		{
		}

		public override void Reset()
		{
			base.Reset();
		}

		/// <summary>
		/// Only a TokenList source is accepted; the base class does the copying.
		/// </summary>
		public override void CopyFrom(KeyListBase source)
		{
			if (!(source is TokenList))
			{
				ErrorUtils.RaiseInvalidTypeError();
			}


			base.CopyFrom(source);
		}

		[System.Runtime.CompilerServices.IndexerName("Tokens")]
		public TrustListConfig this[int index]
		{
			get
			{
				TokenList self = this;


				return self.GetToken(index);
			}
		}
	}
}
