/*
 * Turns each added line text into a PriceLevelItemImpl and stores it in the inherited Lines list.
 */
namespace App.Transactions {
	internal sealed class TextListField : LineGroupBase {

		internal TextListField(object owner, string name, string tag, string alternateTag, string key, int level, int mode, int flags) : base(owner, name, tag, alternateTag, key, level, mode, flags)
		{
     
    }
    public override void AddLine(string line)
    {
            Lines.Add(new PriceLevelItemImpl(line));
    }
  }
}
