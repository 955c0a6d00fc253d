namespace nsoftware.core
{
	using nsoftware.core.j2cs;
	
	/// <summary>
	/// Invoice-style line with price level and override account; the flag makes usage depend on GetRowCount()
	/// instead of the base check.
	/// </summary>
	internal class ibq42ct:ibq42fx
	{
		public bool a = false;
		
		internal ibq42ct()
		{
		}
		
		internal ibq42ct(object A_0, ibq42d A_1, ibq42d A_2, int A_3, int A_4, int A_5) : base(A_0, A_1, A_2, A_3, A_4, A_5)
		{
			abm = ibq42d.a("Error: not initialized");
			abn = ibq42d.a("Error: not initialized");
			base.AddColumn(ibq42br.aa, ibq42d.a("LineId"), ibq42d.a("TxnLineID"), 2, 0, 0, 0);
			base.AddColumn(ibq42br.y, ibq42d.a("Item"), ibq42d.a("ItemRef"), 1, 1, 2, 0);
			base.AddColumn(ibq42br.y, ibq42d.a("ItemGroup"), ibq42d.a("ItemGroupRef"), 1, 1, 2, 0);
			base.AddColumn(ibq42br.aa, ibq42d.a("Description"), ibq42d.a("Desc"), 1, 1, 2, 4095);
			base.AddColumn(ibq42br.ab, ibq42d.a("Quantity"), ibq42d.a("Quantity"), 1, 1, 2, 1);
			base.AddColumn(ibq42br.ac, ibq42d.a("Rate"), ibq42d.a("Rate"), 1, 1, 2, 0);
			base.AddColumn(ibq42br.ab, ibq42d.a("RatePercent"), ibq42d.a("RatePercent"), 1, 1, 2, 0);
			base.AddColumn(ibq42br.y, ibq42d.a("PriceLevel"), ibq42d.a("PriceLevelRef"), 1, 1, 2, 0);
			LastColumn().SetMinVersion(ibq42d.a("4.0"));
			base.AddColumn(ibq42br.y, ibq42d.a("Class"), ibq42d.a("ClassRef"), 1, 1, 2, 0);
			base.AddColumn(ibq42br.z, ibq42d.a("Amount"), ibq42d.a("Amount"), 1, 1, 2, 0);
			base.AddColumn(ibq42br.ad, ibq42d.a("ServiceDate"), ibq42d.a("ServiceDate"), 1, 1, 2, 0);
			base.AddColumn(ibq42br.y, ibq42d.a("TaxCode"), ibq42d.a("SalesTaxCodeRef"), 1, 1, 2, 0);
			LastColumn().SetNonUSTag(ibq42d.a("TaxCodeRef"));
			base.AddColumn(ibq42br.y, ibq42d.a("OverrideItemAccount"), ibq42d.a("OverrideItemAccountRef"), 1, 1, 2, 0);
			LastColumn().SetMinVersion(ibq42d.a("2.0"));
			a = false;
		}
		
		internal override bool ds()
		{
			bool vResult;
			
			// A non-empty abo marks the line as used regardless of the flag.
			if (abo.b() > 0)
			{
				vResult = true;
			} // if
			else
			{
				if (a)
				{
					vResult = (GetRowCount() > 0);
				} // if
				else
				{
					vResult = base.ds();
				} // else
			} // else
			
			return vResult;
		} // Used
		
		internal override ibq42d c8(int A_0, int A_1)
		{
			ibq42d vResult;
			
			// Only mode 1 adjusts fields before writing; other modes go straight to the base.
			if (A_1 == 1)
			{
				//only test some of the fields
				if ((ag() == null) || (ag().zo))
				{
					bool vFieldCount = false;
					//rate
					ibq42d vTestStr = GetText(A_0, ibq42d.a("Rate"));
					if (vTestStr.b() > 0)
					{
						// Each later test overwrites the earlier one, so a zero RatePercent can
						// undo a non-zero Rate until a price level sets it true again.
						vFieldCount = !(vTestStr.c("0.00"));
					}
					//rate percent
					vTestStr = GetText(A_0, ibq42d.a("RatePercent"));
					if (vTestStr.b() > 0)
					{
						vFieldCount = !(vTestStr.c("0"));
					}
					//price level
					if (GetListId(A_0, ibq42d.a("PriceLevelRef")).b() > 0)
					{
						vFieldCount = true;
					} // if
					if (GetFullName(A_0, ibq42d.a("PriceLevelRef")).b() > 0)
					{
						vFieldCount = true;
					} // if
					
					//if the fields contain any values, clear the amount
					if (vFieldCount)
					{
						// Amount is cleared when a rate or price level is present, so the two are
						// not written together.
						SetListIdOrText(A_0, ibq42d.a("Amount"), ibq42d.a("")); //clear the amount
					} // if
					else
					{
						//clear the fields so that the treatment of field loading is consistent in all contexts
						SetListIdOrText(A_0, ibq42d.a("Rate"), ibq42d.a(""));
						SetListIdOrText(A_0, ibq42d.a("RatePercent"), ibq42d.a(""));
					}
					
					// Lines whose item ref matches "subtotal" produce no XML at all.
					if (GetFullName(A_0, ibq42d.a("ItemRef")).e("subtotal"))
					{
						vResult = ibq42d.a(""); //do not write subtotals
						return vResult;
					} // if
				} // if
				vResult = base.c8(A_0, A_1);
			} // if
			else
			{
				vResult = base.c8(A_0, A_1);
			} // else
			
			return vResult;
		}
	}
}
