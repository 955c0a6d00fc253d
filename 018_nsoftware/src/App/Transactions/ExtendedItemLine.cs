/*
 * Extends the item line with a price level, an inventory site, a unit-of-measure set override, a
 * taxable flag, rate, rate percent, service date and two free-text fields. InitFields runs the
 * base version first and then replaces its child list with a new 22-slot list in a different
 * order. The setters keep Rate, RatePercent and PriceLevelRef mutually exclusive: setting one
 * excludes and empties the other two. BuildChildren cuts a subtotal line down to its line id and
 * item reference.
 */
using System;
namespace App.Transactions
{
	internal class ExtendedItemLine : ItemLine2
	{
        protected internal ReferenceField PriceLevelRef;
        protected internal ReferenceField SiteRef;
        protected internal ReferenceField OverrideUomSetRef;
        protected internal BoolField IsTaxable;
        protected internal AmountField Rate;
        protected internal RateField RatePercent;
        protected internal DateField ServiceDate;
        protected internal TextField Other1;
        protected internal TextField Other2;

        public ExtendedItemLine()
		{
			this.Initialize("Items Undefined", 1, 1, 2);
		}
		
		public ExtendedItemLine(System.String LineId)
		{
			this.Initialize("Items Undefined", 1, 1, 2);
			SetValue(LineId);
			base.CachedAlternate = LineId;
		}

		/// <summary>
		/// base.InitFields must run first, because it creates the shared fields such as ItemRef,
		/// ClassRef and SalesTaxCodeRef that this method reconfigures and reuses. SerialNumber and
		/// LotNumber are then created again, replacing the base instances.
		/// </summary>
		protected internal override void  InitFields()
		{
			base.InitFields();
            OverrideUomSetRef = new ReferenceField(null, (System.String) "", "OverrideUOMSet", "OverrideUOMSetRef", (System.Int32) 1, 1, 2);
            this.PriceLevelRef = new ReferenceField(null, (System.String) "", "PriceLevel", "PriceLevelRef", (System.Int32) 1, 1, 2);
            this.SiteRef = new ReferenceField(null, (System.String) "", "InventorySite", "InventorySiteRef", (System.Int32) 1, 1, 2);
            IsTaxable = new BoolField((System.Object) null, 0, (System.String) "IsTaxable", (System.String) "IsTaxable", (System.Int32) 1, 1, 2);
			Rate = new AmountField((System.Object) null, (System.String) "", "Rate", "Rate", (System.Int32) 1, 1, 2);
			RatePercent = new RateField((System.Object) null, (System.String) "", "RatePercent", "RatePercent", (System.Int32) 1, 1, 2);
			ServiceDate = new DateField((System.Object) null, (System.String) "", "ServiceDate", "ServiceDate", (System.Int32) 1, 1, 2);
			Other1 = new TextField((System.Object) null, (System.String) "", "Other1", "Other1", (System.Int32) 1, 1, 2);
			Other2 = new TextField((System.Object) null, (System.String) "", "Other2", "Other2", (System.Int32) 1, 1, 2);
            SerialNumber = new TextField((System.Object) null, (System.String) "", "SerialNumber", "SerialNumber", (System.Int32) 1, 1, 2);
            LotNumber = new TextField((System.Object) null, (System.String) "", "LotNumber", "LotNumber", (System.Int32) 1, 1, 2);
			OverrideUomSetRef.SetRequiredVersion((System.String) "7.0");
            PriceLevelRef.SetRequiredVersion((System.String) "4.0");
            SiteRef.SetRequiredVersion((System.String) "10.0");
            IsTaxable.SetRequiredVersion((System.String) "4.0");
            Other1.SetRequiredVersion((System.String) "6.0");
			Other2.SetRequiredVersion((System.String) "6.0");
			// The base sets SalesTaxCodeRef to require 6.0; this lowers it to 1.0. Its include
			// mode and alternate value are both set to TaxCodeRef.
			SalesTaxCodeRef.SetRequiredVersion((System.String) "1.0");
            SerialNumber.SetRequiredVersion((System.String) "11.0");
            LotNumber.SetRequiredVersion((System.String) "11.0");
			((QbField) SalesTaxCodeRef).SetIncludeMode((System.String) "TaxCodeRef");
			SalesTaxCodeRef.SetAlternateValue((System.String) "TaxCodeRef");
			// The base child list is discarded and rebuilt with exactly 22 entries, so a new child
			// needs a larger array. Cost, CustomerRef, BillableStatus, LinkToTxn and the base
			// InventorySiteRef are not in this list, and SiteRef takes the site's place.
			base.ChildCount = 0;
			base.Children = new QbField[22];
			base.Children[base.ChildCount++] = base.DateField;
			base.Children[base.ChildCount++] = this.ItemRef;
			base.Children[base.ChildCount++] = RefField;
			base.Children[base.ChildCount++] = Description;
			base.Children[base.ChildCount++] = SubRecord;
			base.Children[base.ChildCount++] = base.ExtraField;
			base.Children[base.ChildCount++] = OverrideUomSetRef;
			base.Children[base.ChildCount++] = this.Rate;
			base.Children[base.ChildCount++] = RatePercent;
			base.Children[base.ChildCount++] = this.PriceLevelRef;
			base.Children[base.ChildCount++] = ClassRef;
			base.Children[base.ChildCount++] = base.Amount;
			base.Children[base.ChildCount++] = this.SiteRef;
			base.Children[base.ChildCount++] = InventorySiteLocationRef;
			base.Children[base.ChildCount++] = SerialNumber;
			base.Children[base.ChildCount++] = LotNumber;
			base.Children[base.ChildCount++] = ServiceDate;
			base.Children[base.ChildCount++] = SalesTaxCodeRef;
			base.Children[base.ChildCount++] = IsTaxable;
			base.Children[base.ChildCount++] = OverrideItemAccountRef;
			base.Children[base.ChildCount++] = Other1;
			base.Children[base.ChildCount++] = Other2;
		}

		public System.String GetRate()
		{
			return Rate.GetText();
		}

		/// <summary>
		/// The percent is read through RateField.GetRate, the same accessor the base uses for
		/// quantity.
		/// </summary>
		public System.String GetRatePercent()
		{
			return RatePercent.GetRate();
		}

		public System.String GetServiceDate()
		{
			return ServiceDate.GetText();
		}

		public System.String GetOther1()
		{
			return Other1.GetText();
		}

		public System.String GetOther2()
		{
			return Other2.GetText();
		}
		
		public System.String GetPriceLevelName()
		{
			return PriceLevelRef.GetFullName();
		}

		public System.String GetPriceLevelId()
		{
			return PriceLevelRef.GetListId();
		}

		public System.String GetSiteName()
		{
			return SiteRef.GetFullName();
		}

		public System.String GetSiteId()
		{
			return SiteRef.GetListId();
		}

		public System.String GetOverrideUOMSetName()
		{
			return OverrideUomSetRef.GetFullName();
		}

		public System.String GetOverrideUOMSetId()
		{
			return OverrideUomSetRef.GetListId();
		}

		/// <summary>
		/// Each setter in this class that changes a value calls EnsureEditable first, so a group
		/// line throws QbStatus 818 before any field changes.
		/// </summary>
		public void  SetServiceDate(System.String ServiceDate)
		{
			EnsureEditable();
			this.ServiceDate.AssignValue(ServiceDate);
		}

		public void  SetOther1(System.String Other1)
		{
			EnsureEditable();
			this.Other1.AssignValue(Other1);
		}

		public void  SetOther2(System.String Other2)
		{
			EnsureEditable();
			this.Other2.AssignValue(Other2);
		}

		public void  SetSiteName(System.String InventorySite)
		{
			EnsureEditable();
			SiteRef.SetFullName(InventorySite);
		}

		public void  SetSiteId(System.String InventorySite)
		{
			EnsureEditable();
			SiteRef.SetListId(InventorySite);
		}

		public void  SetOverrideUOMSetName(System.String OverrideUOMSet)
		{
			EnsureEditable();
			OverrideUomSetRef.SetFullName(OverrideUOMSet);
		}
		
		public void  SetOverrideUOMSetId(System.String OverrideUOMSet)
		{
			EnsureEditable();
			OverrideUomSetRef.SetListId(OverrideUOMSet);
		}

		/// <summary>
		/// Only toggles whether Rate is included and leaves the stored amount as it is.
		/// SetRateByPercent and the price-level setters, by contrast, also empty it.
		/// </summary>
		public void  SetRateEnabled(bool UseStdPrice)
		{
			Rate.SetIncluded(UseStdPrice);
		}

		public void SetRatePercentEnabled(bool isTextOnly)
		{
			RatePercent.SetIncluded(isTextOnly);
		}

		/// <summary>
		/// Whichever of SetRateByAmount, SetRateByPercent or a price-level setter is called last
		/// wins. For example, SetRateByPercent("10") followed by SetRateByAmount("5.00") leaves
		/// only Rate set, with RatePercent and PriceLevelRef excluded and emptied. Overrides must
		/// keep this clearing if the exclusivity is to hold.
		/// </summary>
		public virtual void  SetRateByAmount(System.String Rate)
		{
			EnsureEditable();
			this.Rate.ParseAmount(Rate);
			RatePercent.SetIncluded(false);
			RatePercent.AssignRate("");
			PriceLevelRef.SetIncluded(false);
			PriceLevelRef.SetValue("");
		}
		
		public virtual void  SetRateByPercent(System.String RatePercent)
		{
			EnsureEditable();
			this.RatePercent.AssignRate(RatePercent);
			Rate.SetIncluded(false);
			Rate.SetText("");
			PriceLevelRef.SetIncluded(false);
			PriceLevelRef.SetValue("");
		}

		/// <summary>
		/// Sets the reference by name, while SetPriceLevelFullName below passes its value to
		/// SetListId instead. Both clear Rate and RatePercent.
		/// </summary>
		public virtual void  SetPriceLevelName(System.String PriceLevel)
		{
			EnsureEditable();
			PriceLevelRef.SetFullName(PriceLevel);
			Rate.SetIncluded(false);
			Rate.SetText("");
			RatePercent.SetIncluded(false);
			RatePercent.AssignRate("");
		}
		
		public virtual void  SetPriceLevelFullName(System.String PriceLevel)
		{
			EnsureEditable();
			PriceLevelRef.SetListId(PriceLevel);
			Rate.SetIncluded(false);
			Rate.SetText("");
			RatePercent.SetIncluded(false);
			RatePercent.AssignRate("");
		}

		protected internal override System.String BuildChildren()
		{
			// When the operation is 1 and the base GetItemName result equals "subtotal" in any
			// case, only the line id and item ref are written and every other child is skipped.
			if (CurrentOperation == 1 && TextUtility.EqualsIgnoreCase(base.GetItemName(), "subtotal"))
			{
				// base.DateField is the TxnLineID field created in ItemLine2.InitFields, so this
				// returns the line id element followed by the item reference.
				return base.DateField.RenderFor(CurrentOperation) + ItemRef.RenderFor(CurrentOperation);
			}
			
			return base.BuildChildren();
		}
	}
}
