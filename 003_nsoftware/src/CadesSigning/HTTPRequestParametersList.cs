/*
 * Typed KeyListBase list of HTTPRequestParameters items. CreateList and CreateItem return fresh
 * instances of this list and of its item type, and CopyFrom checks that the source is an
 * HTTPRequestParametersList before delegating to the base copy.
 */
namespace CadesSigning
{
	[AttributeNames("HTTPRequestParametersList", "HTTPRequestParameters")]
	public class HTTPRequestParametersList : KeyListBase, System.Collections.IList
	{
		public override KeyListBase CreateList()
		{
			KeyListBase list = new HTTPRequestParametersList();


			return list;
		}

		public override SettingsItem CreateItem()
		{
			SettingsItem item = new HTTPRequestParameters();


			return item;
		}

		public HTTPRequestParametersList()
		{
		}

		public override void Reset()
		{
			base.Reset();
		}

		public override void CopyFrom(KeyListBase source)
		{
			if (!(source is HTTPRequestParametersList))
			{
				ErrorUtils.RaiseInvalidTypeError();
			}


			base.CopyFrom(source);
		}
	}
}
