/*
 * Typed KeyListBase list of Challenge items. Its factory overrides return a new ChallengeList or
 * Challenge, and CopyFrom sends any other source type to ErrorUtils.RaiseInvalidTypeError before
 * the base copy.
 */
namespace CadesSigning
{
	public class ChallengeList : KeyListBase, System.Collections.IList
	{
		public override KeyListBase CreateList()
		{
			KeyListBase list = new ChallengeList();


			return list;
		}

		public override SettingsItem CreateItem()
		{
			SettingsItem item = new Challenge();


			return item;
		}

		public ChallengeList()
		{
		}

		public override void Reset()
		{
			base.Reset();
		}

		public override void CopyFrom(KeyListBase source)
		{
			if (!(source is ChallengeList))
			{
				ErrorUtils.RaiseInvalidTypeError();
			}


			base.CopyFrom(source);
		}
	}
}
