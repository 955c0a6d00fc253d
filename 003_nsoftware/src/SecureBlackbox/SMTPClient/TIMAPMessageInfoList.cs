/*
 * Typed list of TIMAPMessageInfo items over the shared serializable list. Its factory creates
 * message info objects, and GetItem and GetMessage cast with as, returning null for an item of
 * another type.
 */
namespace SecureBlackbox.SMTPClient
{
	using System.Collections;

	public class TIMAPMessageInfoList : TSBMailSerializableList, System.Collections.IList
	{
		protected internal new TIMAPMessageInfo GetItem(int index)
		{
			return base.GetItem(index) as TIMAPMessageInfo;
		}
		public TIMAPMessageInfoList() { }
		public override void Dispose() => base.Dispose();
		public override TSBMailSerializable CreateMailSerializable() => new TIMAPMessageInfo();
		public override TSBMailSerializableList CreateMailSerializableList() => new TMailItemList();
		[System.Runtime.CompilerServices.SpecialName]
		public TIMAPMessageInfo GetMessage(int index)
		{
			TIMAPMessageInfoList self = this;
			return self.GetItem(index);
		}
	}
}
