/*
 * Holds an item's purchase-side values: cost, description, date, preferred vendor, and the
 * expense, COGS and asset accounts. Each value is a field object created in the constructor with
 * this class as its parent and "N/A" as its XML element name. Every getter and setter delegates to
 * one of those objects. Reference fields are exposed three ways: list id, full name, and a display
 * form from GetFormattedValue.
 */
using System;

namespace App.Transactions
{
	internal sealed class ItemPurchaseInfo2 : ICloneable
	{
		/// <summary>
		/// MemberwiseClone copies only the seven references, so a clone shares its field objects
		/// with the original; setting the vendor on either one changes both.
		/// </summary>
		public object Clone()										
		{ 
			return this.MemberwiseClone(); 
		}
		internal AmountField PurchaseCost = null;
		internal TextField PurchaseDescription = null;
		internal DateField PurchaseDate = null;
		internal ReferenceField PurchasePreferredVendor = null;
		internal ReferenceField PurchaseExpenseAccount = null;
		internal ReferenceField PurchaseCogsAccount = null;
		internal ReferenceField PurchaseAssetAccount = null;


		/// <summary>
		/// Every field gets "N/A" as its XML element name. PurchaseExpenseAccount is the only one
		/// built with 2 rather than 0 as its second numeric argument.
		/// </summary>
		public ItemPurchaseInfo2()													
		{
			PurchaseDate = new DateField(this, "", "PurchaseDate", "N/A", 0, 0, 2);
			PurchaseCost = new AmountField(this, "", "PurchaseCost", "N/A", 0, 0, 2);
			PurchaseDescription = new TextField(this, "", "PurchaseDescription", "N/A", 0, 0, 2);
			PurchasePreferredVendor = new ReferenceField(	this, "", "PurchasePreferredVendor", "N/A", 0, 0, 2);
			PurchaseExpenseAccount = new ReferenceField(	this, "", "PurchaseExpenseAccount", "N/A", 0, 2, 2);
			PurchaseCogsAccount = new ReferenceField(	this, "", "PurchaseCOGSAccount", "N/A", 0, 0, 2);
			PurchaseAssetAccount = new ReferenceField(	this, "", "PurchaseAssetAccount", "N/A", 0, 0, 2);

		}
		public string GetPurchaseCost()
		{
			return PurchaseCost.GetText();
		}

		public string GetPurchaseDate()
		{
			return PurchaseDate.GetText();
		}

		public string GetPurchaseDescription()
		{
			return PurchaseDescription.GetText();
		}

		public string GetAssetAccountListId()
		{
			return PurchaseAssetAccount.GetListId();
		}

		public string GetAssetAccountFullName()
		{
			return PurchaseAssetAccount.GetFullName();
		}

		public string GetCogsAccountListId()
		{
			return PurchaseCogsAccount.GetListId();
		}

		public string GetCogsAccountFullName()
		{
			return PurchaseCogsAccount.GetFullName();
		}

		public string GetExpenseAccountListId()
		{
			return PurchaseExpenseAccount.GetListId();
		}

		public string GetExpenseAccountFullName()
		{
			return PurchaseExpenseAccount.GetFullName();
		}

		public string GetVendorListId()
		{
			return PurchasePreferredVendor.GetListId();
		}

		public string GetVendorFullName()
		{
			return PurchasePreferredVendor.GetFullName();
		}

		public void SetAssetAccountListId(string s)
		{
			PurchaseAssetAccount.SetListId(s);
		}

		public void SetAssetAccountFullName(string s)
		{
			PurchaseAssetAccount.SetFullName(s);
		}

		public void SetCogsAccountListId(string s)
		{
			PurchaseCogsAccount.SetListId(s);
		}

		public void SetCogsAccountFullName(string s)
		{
			PurchaseCogsAccount.SetFullName(s);
		}

		public void SetExpenseAccountListId(string s)
		{
			PurchaseExpenseAccount.SetListId(s);
		}

		public void SetExpenseAccountFullName(string s)
		{
			PurchaseExpenseAccount.SetFullName(s);
		}

		public void SetVendorListId(string s)
		{
			PurchasePreferredVendor.SetListId(s);
		}

		public void SetVendorFullName(string s)
		{
			PurchasePreferredVendor.SetFullName(s);
		}

		/// <summary>
		/// The description, date and cost setters pass text straight to SetValue, while the
		/// reference setters go through SetListId or SetFullName.
		/// </summary>
		public void SetPurchaseDescription(string s)
		{
			PurchaseDescription.SetValue(s);
		}

		public void SetPurchaseDate(string s)
		{
			PurchaseDate.SetValue(s);
		}

		public void SetPurchaseCost(string s)
		{
			PurchaseCost.SetValue(s);
		}

		/// <summary>
		/// Display getters return the formatted value of the whole reference rather than only its
		/// list id or full name.
		/// </summary>
		public string GetAssetAccountDisplay()
		{
			return PurchaseAssetAccount.GetFormattedValue();
		}

		public string GetCogsAccountDisplay()
		{
			return PurchaseCogsAccount.GetFormattedValue();
		}

		public string GetExpenseAccountDisplay()
		{
			return PurchaseExpenseAccount.GetFormattedValue();
		}

		public string GetVendorDisplay()
		{
			return PurchasePreferredVendor.GetFormattedValue();
		}

	}       // class

}
