/*
 * Stores each added line text as an ExpenseLine, creating the list on the first AddLine call, and
 * reads entries back by index.
 */
namespace App.Transactions {
	internal sealed class RefListField: LineGroupBase  {
    internal RefListField(object owner, string name, string tag, string alternateTag, string key, int level, int mode, int flags) : base(owner, name, tag, alternateTag, key, level, mode, flags)
    {
    }

    public override void AddLine(string line)
    {
        if (Lines == null)
            Lines = new NativeList();
        Lines.Add(new ExpenseLine(line));
    }

    public ExpenseLine GetRefItemAt(int index)
    {
        // Returns null when nothing has been added yet or when the index is negative or not below
        // Lines.L().
        if (Lines == null)
            return null;
        if (index < 0 || index >= Lines.L())
            return null;
        return (ExpenseLine) Lines.i(index);
    }
	}
}
