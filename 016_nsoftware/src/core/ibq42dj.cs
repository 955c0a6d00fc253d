/*
 * Models one inventory adjustment transaction as a set of typed field objects plus a table of
 * adjustment rows. The constructor links the owner when it is an ibq42d9 and then runs d0, which
 * builds twelve fields, registers them in a fixed order and applies version "3.0". The public
 * getters and setters forward to those field objects. The per-row methods read and write tags such
 * as ItemRef, QuantityDifference, NewQuantity and NewValue in the adjustments table, and dw
 * handles three property names itself and passes every other name to the base class.
 */
namespace nsoftware.core
{
   using nsoftware.core.j2cs;

   	class ibq42dj:ibq42b
	{
		internal override ibq42d dz(){
			return ibq42d.a("InventoryAdjustment");
		}
		private ibq42q txnId = null;
		private ibq42q timeCreated = null;
		private ibq42q timeModified = null;
		private ibq42q editSequence = null;
		private ibq42dn txnNumber = null;
		private ibq42a8 account = null;
		private ibq42co txnDate = null;
		private ibq42q refNumber = null;
		private ibq42a8 customer = null;
		private ibq42a8 classRef = null;
		private ibq42q memo = null;
		private ibq42bx adjustments=null;

		/// <summary>
		/// The owner link is made before d0 runs, so field setup and the version call inside d0
		/// already see it; any other owner type leaves it unset.
		/// </summary>
		public ibq42dj(object owner, object parent):base(parent){
			if(owner is ibq42d9){
				((ibq42ci)this).bo=(ibq42d9)owner;
			}
			d0();
		}

		protected internal override void d0(){
			// The array length of 12 matches the twelve fields registered below; adding a field
			// means raising this size too, or the extra assignment runs past the end of the array.
			base.k=new ibq42do[12];
			txnId=new ibq42q(this,ibq42d.a(""),ibq42d.a("Id"),ibq42d.a(""),2,2,0);
			timeCreated=new ibq42q(this,ibq42d.a(""),ibq42d.a("TimeCreated"),ibq42d.a("TimeCreated"),2 ,2 ,0);
			timeModified=new ibq42q(this,ibq42d.a(""),ibq42d.a("TimeModified"),ibq42d.a("TimeModified"),2 ,2 ,0);
			editSequence=new ibq42q(this,ibq42d.a(""),ibq42d.a("EditSequence"),ibq42d.a("EditSequence"),2 ,2,2,16);
			txnNumber=new ibq42dn(this, 0,ibq42d.a("TransactionNumber"),ibq42d.a("TxnNumber"),2 ,2 ,0);
			account=new ibq42a8(this,ibq42d.a(""),ibq42d.a("Account"),ibq42d.a("AccountRef"),0 ,2 ,2);
			txnDate=new ibq42co(this,ibq42d.a(""),ibq42d.a("TransactionDate"),ibq42d.a("TxnDate"),1 ,2 ,2);
			refNumber=new ibq42q(this,ibq42d.a(""),ibq42d.a("RefNumber"),ibq42d.a("RefNumber"),1 ,2 ,2,20);
			customer=new ibq42a8(this,ibq42d.a(""),ibq42d.a("Customer"),ibq42d.a("CustomerRef"),1 ,2 ,2);
			classRef=new ibq42a8(this,ibq42d.a(""),ibq42d.a("Class"),ibq42d.a("ClassRef"),1 ,2 ,2);
			memo=new ibq42q(this,ibq42d.a(""),ibq42d.a("Memo"),ibq42d.a("Memo"),1 ,2 ,2,4095);
			adjustments=new ibq42bx(this,ibq42d.a("InventoryAdjustment"),ibq42d.a("InventoryAdjustment"),0 ,2,2);
			// Registration order below is fixed; the counter starts at 0 and ends at 12, so
			// lastFieldIndex becomes 11, the position of adjustments.
			base.l=0;
			base.k[base.l++]=txnId;
			base.k[base.l++]=timeCreated;
			base.k[base.l++]=timeModified;
			base.k[base.l++]=editSequence;
			base.k[base.l++]=txnNumber;
			base.k[base.l++]=account;
			base.k[base.l++]=txnDate;
			base.k[base.l++]=refNumber;
			base.k[base.l++]=customer;
			base.k[base.l++]=classRef;
			base.k[base.l++]=memo;
			base.k[base.l++]=adjustments;
			lastFieldIndex=base.l-1;
			// An ibq42ez thrown while applying version "3.0" is swallowed so construction still
			// completes; other exception types still propagate.
			try{
				cu(ibq42d.a("3.0"));
			}catch(ibq42ez){
			}
		}
 		/// <summary>
 		/// Throws error 999 when version.f("1.") returns 0, before the base class sees the version;
 		/// any other result passes the version on to base.cu.
 		/// </summary>
 		public override void cu(ibq42d version){
 			if(version.f("1.")==0){
 				throw new ibq42cx(999, ibq42d.a("The AdjustInventory component requires that QBXMLVersion be 2.0 or higher."));
 			}
 			base.cu(version);
 		}

    		public ibq42d GetRefId(){
    			return txnId.GetText();
    		}
    		public ibq42d GetAccountName(){
    			return account.GetFullName();
    		}
    		public ibq42d GetAccountId(){
    			return account.GetListId();
    		}
    		public ibq42d GetClassId(){
    			return classRef.GetListId();
    		}
    		public ibq42d GetClassName(){
    			return classRef.GetFullName();
    		}
    		public ibq42d GetCustomerName(){
    			return customer.GetFullName();
    		}
    		public ibq42d GetCustomerId(){
    			return customer.GetListId();
    		}
    		public ibq42d GetMemo(){
    			return memo.GetText();
    		}
    		public ibq42d GetRefNumber(){
    			return refNumber.GetText();
    		}
    		public ibq42d GetTransactionDate(){
    			return txnDate.GetText();
    		}
    		public void SetAccountName(ibq42d value){
    			account.SetFullName(value);
    		}
    		public void SetAccountId(ibq42d value){
    			account.SetListId(value);
    		}
    		public void SetClassId(ibq42d value){
    			classRef.SetListId(value);
    		}
    		public void SetClassName(ibq42d value){
    			classRef.SetFullName(value);
    		}
    		public void SetCustomerName(ibq42d value){
    			customer.SetFullName(value);
    		}
    		public void SetCustomerId(ibq42d value){
    			customer.SetListId(value);
    		}
    		public void SetRefNumber(ibq42d value){
    			refNumber.SetText(value);
    		}
    		public void SetTransactionDate(ibq42d value){
    			txnDate.SetText(value);
    		}
    		public void SetMemo(ibq42d value){
    			memo.SetText(value);
    		}

		/// <summary>
		/// Rows are addressed by index into the adjustments table; each row's item is stored under
		/// the ItemRef tag, either by list id or by full name.
		/// </summary>
		public void SetAdjustmentCount(int count){
			adjustments.SetRowCount(count);
		}
		public void SetAdjustmentItemId(int index, ibq42d value){
			adjustments.SetListId(index, ibq42d.a("ItemRef"), value);
		}
		public void SetAdjustmentItemName(int index, ibq42d value){
			adjustments.SetFullName(index, ibq42d.a("ItemRef"), value);
		}
		public int GetAdjustmentCount(){
			return adjustments.GetRowCount();
		}
		public ibq42d GetAdjustmentItemId(int index){
			return adjustments.GetListId(index, ibq42d.a("ItemRef"));
		}
		public ibq42d GetAdjustmentItemName(int index){
			return adjustments.GetFullName(index, ibq42d.a("ItemRef"));
		}
		public int GetAdjustmentQuantityDifference(int index){
			return adjustments.GetNumber(index, ibq42d.a("QuantityDifference"));
		}
		public int GetAdjustmentValueDifference(int index){
			return adjustments.GetCents(index, ibq42d.a("ValueDifference"));
		}
		/// <summary>
		/// An empty NewQuantity text is reported as -1 without calling GetNumber, so -1 means no
		/// value is set; GetAdjustmentNewValue applies the same rule to NewValue.
		/// </summary>
		public int GetAdjustmentNewQuantity(int index){
			if(adjustments.GetText(index, ibq42d.a("NewQuantity")).b()==0){
				return -1;
			} else {
				return adjustments.GetNumber(index, ibq42d.a("NewQuantity"));
			}
		}
		public int GetAdjustmentNewValue(int index){
			if(adjustments.GetText(index, ibq42d.a("NewValue")).b()==0){
				return -1;
			} else {
				return adjustments.GetCents(index, ibq42d.a("NewValue"));
			}
		}
		/// <summary>
		/// Setting a new quantity first clears the row's QuantityDifference, so the row carries an
		/// absolute quantity rather than a difference; passing -1 clears NewQuantity, matching the
		/// -1 the getter returns for an empty value.
		/// </summary>
		public void SetAdjustmentNewQuantity(int index, int value){
			adjustments.SetText(index, ibq42d.a("QuantityDifference"), ibq42d.a(""));
			if(value==-1){
				adjustments.SetText(index, ibq42d.a("NewQuantity"), ibq42d.a(""));
			} else {
				adjustments.SetNumber(index, ibq42d.a("NewQuantity"), value);
			}
		}
		/// <summary>
		/// Clears QuantityDifference as SetAdjustmentNewQuantity does, but leaves NewQuantity
		/// untouched; -1 clears NewValue instead of storing cents.
		/// </summary>
		public void SetAdjustmentNewValue(int index, int value){
			adjustments.SetText(index, ibq42d.a("QuantityDifference"), ibq42d.a(""));
			if(value==-1){
				adjustments.SetText(index, ibq42d.a("NewValue"),ibq42d.a(""));
			} else {
				adjustments.SetCents(index, ibq42d.a("NewValue"), value);
			}
		}
		/// <summary>
		/// A difference clears both NewQuantity and NewValue, and a difference of 0 is stored as
		/// empty text rather than the number 0, so setting 0 leaves the row with none of the three
		/// tags set.
		/// </summary>
		public void SetAdjustmentQuantityDifference(int index, int value){
			adjustments.SetText(index, ibq42d.a("NewQuantity"), ibq42d.a(""));
			adjustments.SetText(index, ibq42d.a("NewValue"), ibq42d.a(""));
			if(value==0){
				adjustments.SetText(index, ibq42d.a("QuantityDifference"), ibq42d.a(""));
			} else {
				adjustments.SetNumber(index, ibq42d.a("QuantityDifference"), value);
			}
		}

		internal override int dc()
		{
			return -1;
		}

		/// <summary>
		/// Returns lastFieldIndex, which is 11 once d0 has run in the constructor.
		/// </summary>
		internal override int dd()
		{
			return lastFieldIndex;
		}

		/// <summary>
		/// Each handled name has a read branch that returns a value from the adjustments table and
		/// a write branch, chosen by property.a(); the write branch stores property.b() and then
		/// returns an empty string. For the two Adjustments names, property.e() supplies the row
		/// index, reads go by tag and writes go through SetListIdOrText.
		/// </summary>
		protected internal override ibq42d dw(ibq42bg property)
		{
			if(property.a(ibq42d.a("ItemsAggregate"))){
				if(property.a()){
					return adjustments.GetItemsAggregate();
				} else {
					adjustments.SetItemsAggregate(property.b());
				}
			} else if(property.a(ibq42d.a("Adjustments.QuantityDifference"))){
				if(property.a()){
					return adjustments.ReadConfigByTag(property.e(),ibq42d.a("QuantityDifference"));
				} else {
					adjustments.SetListIdOrText(property.e(), ibq42d.a("QuantityDifference"), property.b());
				}
			} else if(property.a(ibq42d.a("Adjustments.NewQuantity"))){
				if(property.a()){
					return adjustments.ReadConfigByTag(property.e(),ibq42d.a("NewQuantity"));
				} else {
					adjustments.SetListIdOrText(property.e(), ibq42d.a("NewQuantity"), property.b());
				}
			} else{
				return base.dw(property);
			}
			return ibq42d.a("");
		}
		private int lastFieldIndex=0;
	}
}
