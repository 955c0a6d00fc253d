/*
 * Defines a line table layout with eleven columns registered in order on ibq42fx. It matches
 * ibq42b0 up to SalesTax, but ends with IsManuallyClosed instead of the markup and
 * override-account columns.
 */
namespace nsoftware.core
{
	using nsoftware.core.j2cs;
	
	internal class ibq42t:ibq42fx
	{
		internal ibq42t()
		{
		}
		
		internal ibq42t(object A_0, ibq42d A_1, ibq42d A_2, int A_3, int A_4, int A_5) : base(A_0, A_1, A_2, A_3, A_4, A_5)
		{
			abm = ibq42d.a("Error: not initialized");
			abn = ibq42d.a("Error: not initialized");
			AddColumn(ibq42br.aa, ibq42d.a("LineId"), ibq42d.a("TxnLineID"), 2, 0, 0, 0);
			AddColumn(ibq42br.y, ibq42d.a("Item"), ibq42d.a("ItemRef"), 1, 1, 2, 0);
			AddColumn(ibq42br.y, ibq42d.a("ItemGroup"), ibq42d.a("ItemGroupRef"), 1, 1, 2, 0);
			AddColumn(ibq42br.aa, ibq42d.a("Description"), ibq42d.a("Desc"), 1, 1, 2, 4095);
			AddColumn(ibq42br.ab, ibq42d.a("Quantity"), ibq42d.a("Quantity"), 1, 1, 2, 1);
			AddColumn(ibq42br.ac, ibq42d.a("Rate"), ibq42d.a("Rate"), 1, 1, 2, 0);
			AddColumn(ibq42br.ab, ibq42d.a("RatePercent"), ibq42d.a("RatePercent"), 1, 1, 2, 0);
			AddColumn(ibq42br.y, ibq42d.a("Class"), ibq42d.a("ClassRef"), 1, 1, 2, 0);
			AddColumn(ibq42br.z, ibq42d.a("Amount"), ibq42d.a("Amount"), 1, 1, 2, 0);
			AddColumn(ibq42br.y, ibq42d.a("SalesTax"), ibq42d.a("SalesTaxCodeRef"), 1, 1, 2, 0);
			// This call must stay right after the SalesTax AddColumn, because LastColumn() takes
			// the newest column.
			LastColumn().SetNonUSTag(ibq42d.a("TaxCodeRef"));
			// IsManuallyClosed is the only column here registered with ibq42br.ae, and it has no
			// minimum version set.
			AddColumn(ibq42br.ae, ibq42d.a("IsManuallyClosed"), ibq42d.a("IsManuallyClosed"), 1, 1, 2, 0);
		}
	}
}
