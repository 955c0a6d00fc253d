/*
 * Common base for vendor transactions. After the item and expense base has reset its state, it
 * adds a vendor reference and an AP account reference and replaces TxnDate. It places none of
 * these in Fields; derived classes such as BillTransaction do that.
 */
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
      // The AP account reference needs version 2.0; the vendor reference has no version
      // requirement here.
      APAccountRef.SetRequiredVersion("2.0");
    }
    
    public string GetAPAccountFullName()
    {
      return APAccountRef.GetFullName();
    }
    
    public string GetAPAccountListId()
    {
      return APAccountRef.GetListId();
    }
    
    public string GetVendorFullName()
    {
      return VendorRef.GetFullName();
    }
    
    public string GetVendorListId()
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
    
    public void SetVendorListId(string value)
    {
      VendorRef.SetListId(value);
    }
  }
}
