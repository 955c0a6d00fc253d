namespace App.Transactions
{
  using App.Transactions;
  
  internal abstract class VendorTransaction : ItemExpenseTransaction
  {
    
    internal ReferenceField VendorRef;
    
    internal ReferenceField APAccountRef;
    
    public VendorTransaction(object owner) : 
        base(owner)
    {
    }
    
    protected internal override void ResetState()
    {
      base.ResetState();
      VendorRef = new ReferenceField(this, "", "Vendor", "VendorRef", 0, 1, 2);
      APAccountRef = new ReferenceField(this, "", "APAccount", "APAccountRef", 1, 1, 2);
      TxnDate = new DateField(this, "", "TransactionDate", "TxnDate", 0, 1, 2);
      APAccountRef.SetRequiredVersion("2.0");
    }
    
    public string GetRequestXml()
    {
      return APAccountRef.GetFullName();
    }
    
    public string AddOpenXml()
    {
      return APAccountRef.GetListId();
    }
    
    public string GetRequestMode()
    {
      return VendorRef.GetFullName();
    }
    
    public string IsDebugTrace()
    {
      return VendorRef.GetListId();
    }
    
    public void SetAPAccountFullName(string value)
    {
      APAccountRef.SetFullName(value);
    }
    
    public void SetAPAccountListId(string value)
    {
      APAccountRef.SetListId(value);
    }
    
    public void SetVendorFullName(string value)
    {
      VendorRef.SetFullName(value);
    }
    
    public void SetRefNumber(string value)
    {
      VendorRef.SetListId(value);
    }
  }
}
