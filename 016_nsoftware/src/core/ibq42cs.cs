/*
 * Defines the columns of a purchase order line table. abm and abn are set to the line and
 * line-group names, and then eleven columns are registered in order on the ibq42fx base.
 */
namespace nsoftware.core
{
	using nsoftware.core.j2cs;
	
	internal class ibq42cs:ibq42fx
	{
		internal ibq42cs()
		{
		}
		
		internal ibq42cs(object A_0, ibq42d A_1, ibq42d A_2, int A_3, int A_4, int A_5) : base(A_0, A_1, A_2, A_3, A_4, A_5)
		{
			abm = ibq42d.a("PurchaseOrderLine");
			abn = ibq42d.a("PurchaseOrderLineGroup");
			AddColumn(ibq42br.aa, ibq42d.a("LineId"), ibq42d.a("TxnLineID"), 2, 0, 0, 0);
			AddColumn(ibq42br.y, ibq42d.a("Item"), ibq42d.a("ItemRef"), 1, 1, 2, 0);
			AddColumn(ibq42br.y, ibq42d.a("ItemGroup"), ibq42d.a("ItemGroupRef"), 1, 1, 2, 0);
			AddColumn(ibq42br.aa, ibq42d.a("Description"), ibq42d.a("Desc"), 1, 1, 2, 4095);
			AddColumn(ibq42br.ab, ibq42d.a("Quantity"), ibq42d.a("Quantity"), 1, 1, 2, 1);
			AddColumn(ibq42br.ac, ibq42d.a("Rate"), ibq42d.a("Rate"), 1, 1, 2, 0);
			AddColumn(ibq42br.y, ibq42d.a("Class"), ibq42d.a("ClassRef"), 1, 1, 2, 0);
			AddColumn(ibq42br.z, ibq42d.a("Amount"), ibq42d.a("Amount"), 1, 1, 2, 0);
			// Unlike ibq42b0 and ibq42t, this layout has Customer and ServiceDate columns and no
			// RatePercent or sales tax column.
			AddColumn(ibq42br.y, ibq42d.a("Customer"), ibq42d.a("CustomerRef"), 1, 1, 2, 0);
			AddColumn(ibq42br.ad, ibq42d.a("ServiceDate"), ibq42d.a("ServiceDate"), 1, 1, 2, 0);
			AddColumn(ibq42br.y, ibq42d.a("OverrideItemAccount"), ibq42d.a("OverrideItemAccountRef"), 1, 1, 2, 0);
			// SetMinVersion reaches OverrideItemAccount only because that is the last column
			// added.
			LastColumn().SetMinVersion(ibq42d.a("2.0"));
		}
	}
}
