/*
 * Typed KeyListBase list of HTTPResponseParameters items. The two factory overrides return a new
 * HTTPResponseParametersList or HTTPResponseParameters, and CopyFrom sends a source of any other
 * type to ErrorUtils.RaiseInvalidTypeError before the base copy.
 */
namespace CadesSigning
{
	[AttributeNames("HTTPResponseParametersList", "HTTPResponseParameters")]
	public class HTTPResponseParametersList : KeyListBase, System.Collections.IList
	{
		public override KeyListBase CreateList()
		{
			KeyListBase list = new HTTPResponseParametersList();


			return list;
		}

		public override SettingsItem CreateItem()
		{
			SettingsItem item = new HTTPResponseParameters();


			return item;
		}

		public HTTPResponseParametersList()
		{
		}

		public override void Reset()
		{
			base.Reset();
		}

		public override void CopyFrom(KeyListBase source)
		{
			if (!(source is HTTPResponseParametersList))
			{
				ErrorUtils.RaiseInvalidTypeError();
			}


			base.CopyFrom(source);
		}
	}
}
