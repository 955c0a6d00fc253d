/*
 * A line group whose AddLine creates an ExtendedItemLine from the given text. It then configures
 * that line with the group's element tag, type key, value tag and ID key.
 */
namespace App.Transactions
{
  using App.Transactions;
  
  internal class XmlElementField : LineGroupBase
  {

    internal XmlElementField(object owner, string name, string tag, string xmlName, string key, int addMode, int modMode, int queryMode) : 
        base(owner, name, tag, xmlName, key, addMode, modMode, queryMode)
    {
    }

    public override void AddLine(string value)
    {
      // Lines is created on the first add, so a group that never receives a line keeps Lines null.
      if (Lines == null)
        Lines = new NativeList();
      Lines.Add(new ExtendedItemLine(value));
      ((ExtendedItemLine)(Lines.W())).SetListName(ElementTag);
      ((AddModField)(((ExtendedItemLine)(Lines.W())))).SetTagBase(TypeKey);
      ((AddModField)(((ExtendedItemLine)(Lines.W())))).SetElementName(ValueTag);
      ((ExtendedItemLine)(Lines.W())).SetModSuffix(IdKey);
    }
  }
}
