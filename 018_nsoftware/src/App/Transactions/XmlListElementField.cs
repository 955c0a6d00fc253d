/*
 * A variant of XmlElementField whose AddLine adds a CreditMemoLine built from the text, without
 * the tag and key setup the parent class applies.
 */
namespace App.Transactions
{
  using App.Transactions;
  
  internal sealed class XmlListElementField : XmlElementField
  {
    
    internal XmlListElementField(object owner, string name, string tag, string xmlName, string key, int addMode, int modMode, int queryMode) : 
        base(owner, name, tag, xmlName, key, addMode, modMode, queryMode)
    {
    }
    
    public override void AddLine(string value)
    {
      if (Lines == null)
        Lines = new NativeList();
      Lines.Add(new CreditMemoLine(value));
    }
  }
}
