/*
 * Supplies row-level access to a table of transaction lines held in ace, plus a second table in
 * acf, for derived transaction classes. Each accessor reads or writes one tag in a row by index,
 * such as ItemRef, Quantity, Amount or PriceLevelRef, through list id, full name, text, number,
 * cents or flag calls. The pricing setters keep Rate, RatePercent and the price level apart by
 * clearing the others, and the markup setters do the same for MarkupRate and MarkupRatePercent.
 * Configuration for the Items section and the ItemsAggregate property are routed to ace, and
 * everything else goes to the base class.
 */
namespace nsoftware.core
{
   using nsoftware.core.j2cs;

   	abstract class ibq42r:ibq42b
	{
		internal ibq42fx ace;
		public ibq42a8 acg;
		public ibq42r(object parent):base(parent){
		}

		/// <summary>
		/// Several overloads share a name but address different tags; for example l(int) reads the
		/// ItemGroupRef full name while l(int, value) sets the ItemRef list id, so the signature
		/// decides which tag is touched.
		/// </summary>
		public int ax(){
			return ace.GetRowCount();
		}
		public ibq42d x(int index){
			return ace.GetFullName(index,ibq42d.a("ItemRef"));
		}
		public ibq42d l(int index){
			return ace.GetFullName(index,ibq42d.a("ItemGroupRef"));
		}
		public ibq42d aq(int index){
			return ace.GetText(index,ibq42d.a("Desc"));
		}
		public int ap(int index){
			return ace.GetNumber(index,ibq42d.a("Quantity"));
		}
		/// <summary>
		/// Cost, Rate and MarkupRate go through ace.j and ace.c rather than the number or cents
		/// calls used for Quantity and Amount.
		/// </summary>
		public int ag(int index){
			return ace.j(index,ibq42d.a("Cost"));
		}
		public int ao(int index){
			return ace.GetCents(index,ibq42d.a("Amount"));
		}
		public ibq42d al(int index){
			return ace.GetFullName(index,ibq42d.a("CustomerRef"));
		}
		public ibq42d aa(int index){
			return ace.GetFullName(index,ibq42d.a("ClassRef"));
		}
		public ibq42d af(int index){
			return ace.GetText(index,ibq42d.a("BillableStatus"));
		}


		public void n(int count){
			ace.SetRowCount(count);
		}
		public void t(int index, ibq42d value){
			ace.SetFullName(index, ibq42d.a("ItemRef"), value);
		}
		public void w(int index, ibq42d value){
			ace.SetFullName(index, ibq42d.a("ItemGroupRef"), value);
		}
		public void j(int index, ibq42d value){
			ace.SetText(index, ibq42d.a("Desc"), value);
		}
		public void b(int index, int value){
			ace.SetNumber(index, ibq42d.a("Quantity"), value);
		}
		public void g(int index, int value){
			ace.c(index, ibq42d.a("Cost"), value);
		}
		public void e(int index, int value){
			ace.SetCents(index, ibq42d.a("Amount"), value);
		}
		public void m(int index, ibq42d value){
			ace.SetFullName(index, ibq42d.a("CustomerRef"), value);
		}
		public void k(int index, ibq42d value){
			ace.SetFullName(index, ibq42d.a("ClassRef"), value);
		}
		public void q(int index, ibq42d value){
			ace.SetFullName(index, ibq42d.a("SalesTaxCodeRef"), value);
		}
		public void r(int index, ibq42d value){
			ace.SetText(index, ibq42d.a("BillableStatus"), value);
		}
		public ibq42d y(int index){
			return ace.GetFullName(index,ibq42d.a("SalesTaxCodeRef"));
		}
		public ibq42d r(int index){
			return ace.GetListId(index,ibq42d.a("ItemRef"));
		}
		public ibq42d u(int index){
			return ace.GetListId(index,ibq42d.a("ItemGroupRef"));
		}
		public ibq42d q(int index){
			return ace.GetListId(index,ibq42d.a("CustomerRef"));
		}
		public ibq42d ak(int index){
			return ace.GetListId(index,ibq42d.a("ClassRef"));
		}
		public ibq42d am(int index){
			return ace.GetListId(index,ibq42d.a("SalesTaxCodeRef"));
		}
		public void l(int index, ibq42d value){
			ace.SetListId(index, ibq42d.a("ItemRef"), value);
		}
		public void o(int index, ibq42d value){
			ace.SetListId(index, ibq42d.a("ItemGroupRef"), value);
		}
		public void u(int index, ibq42d value){
			ace.SetListId(index, ibq42d.a("CustomerRef"), value);
		}
		public void n(int index, ibq42d value){
			ace.SetListId(index, ibq42d.a("ClassRef"), value);
		}
		public void v(int index, ibq42d value){
			ace.SetListId(index, ibq42d.a("SalesTaxCodeRef"), value);
		}
		/// <summary>
		/// Setting a fixed rate clears RatePercent and both the list id and full name of
		/// PriceLevelRef, so one pricing form remains on the row; f does the same with RatePercent
		/// as the kept value.
		/// </summary>
		public void c(int index, int value){
			ace.c(index,ibq42d.a("Rate"),value);
			ace.SetListIdOrText(index,ibq42d.a("RatePercent"),ibq42d.a(""));
			ace.SetListId(index, ibq42d.a("PriceLevelRef"), ibq42d.a(""));
			ace.SetFullName(index, ibq42d.a("PriceLevelRef"), ibq42d.a(""));
		}
		public void f(int index, int value){
			ace.SetListIdOrText(index,ibq42d.a("Rate"),ibq42d.a(""));
			ace.SetNumber(index,ibq42d.a("RatePercent"),value);
			ace.SetListId(index, ibq42d.a("PriceLevelRef"), ibq42d.a(""));
			ace.SetFullName(index, ibq42d.a("PriceLevelRef"), ibq42d.a(""));
		}
		/// <summary>
		/// Price levels are refused with error 752 unless ar("4.0") returns true; the check runs
		/// before any tag changes, so a refused call leaves the row as it was. This method sets the
		/// reference by list id and p sets it by full name; neither clears the other form.
		/// </summary>
		public void i(int index, ibq42d value){
			if(!ar(ibq42d.a("4.0"))){
				throw new ibq42cx(752, ibq42d.a("QBXMLVersion must be 4.0 or higher to use Price Levels."));
			}
			ace.SetListIdOrText(index,ibq42d.a("Rate"),ibq42d.a(""));
			ace.SetListIdOrText(index,ibq42d.a("RatePercent"),ibq42d.a(""));
			ace.SetListId(index, ibq42d.a("PriceLevelRef"), value);
		}
		public void p(int index, ibq42d value){
			if(!ar(ibq42d.a("4.0"))){
				throw new ibq42cx(752, ibq42d.a("QBXMLVersion must be 4.0 or higher to use Price Levels."));
			}
			ace.SetListIdOrText(index,ibq42d.a("Rate"),ibq42d.a(""));
			ace.SetListIdOrText(index,ibq42d.a("RatePercent"),ibq42d.a(""));
			ace.SetFullName(index, ibq42d.a("PriceLevelRef"), value);
		}
		public int an(int index){
			return ace.j(index,ibq42d.a("Rate"));
		}
		public int m(int index){
			return ace.GetNumber(index,ibq42d.a("RatePercent"));
		}
		public ibq42d ad(int index){
			return ace.GetListId(index,ibq42d.a("PriceLevelRef"));
		}
		public ibq42d ah(int index){
			return ace.GetFullName(index,ibq42d.a("PriceLevelRef"));
		}
		public void s(int index, ibq42d value){
			ace.SetText(index, ibq42d.a("ServiceDate"), value);
		}
		public ibq42d ab(int index){
			return ace.GetText(index,ibq42d.a("ServiceDate"));
		}

		/// <summary>
		/// Markup follows the same rule as rate: d keeps MarkupRate and clears MarkupRatePercent,
		/// and h does the reverse.
		/// </summary>
		public void d(int index, int value){
			ace.c(index,ibq42d.a("MarkupRate"),value);
			ace.SetListIdOrText(index,ibq42d.a("MarkupRatePercent"),ibq42d.a(""));
		}
		public int s(int index){
			return ace.j(index,ibq42d.a("MarkupRate"));
		}
		public void h(int index, int value){
			ace.SetListIdOrText(index,ibq42d.a("MarkupRate"),ibq42d.a(""));
			ace.SetNumber(index,ibq42d.a("MarkupRatePercent"),value);
		}
		public int w(int index){
			return ace.GetNumber(index,ibq42d.a("MarkupRatePercent"));
		}
		public void a(int index, bool value){
			ace.SetFlag(index, ibq42d.a("IsManuallyClosed"), value);
		}
		public bool ac(int index){
			return ace.GetFlag(index,ibq42d.a("IsManuallyClosed"));
		}
		public int k(int index){
			return ace.GetNumber(index, ibq42d.a("Invoiced"));
		}


		/// <summary>
		/// Only when section.c("Items") is true is the value written into ace at the given row; any
		/// other section goes to the base class.
		/// </summary>
		internal override void dg(ibq42d section, ibq42d name, ibq42d value, int index)
		{
			if(section.c("Items")){
				ace.WriteConfig(index, name, value);
			}else{
				base.dg(section, name, value, index);
			}
		}

		internal override ibq42d dh(ibq42d section, ibq42d name, int index)
		{
			if(section.c("Items")){
				// A lookup by name that throws ibq42cx is retried by tag, so either key form works
				// for the Items section.
				try{
					return ace.ReadConfigByName(index, name);
				}catch(ibq42cx){
					return ace.ReadConfigByTag(index, name);
				}
			}else{
				return base.dh(section, name, index);
			}
		}

		/// <summary>
		/// acf starts null; de forwards data to it only once it has been set, while the accessors
		/// below call it directly and so need it assigned first.
		/// </summary>
		public ibq42cv acf=null;

		/// <summary>
		/// acf receives the data before the base class handles it.
		/// </summary>
		protected internal override void de(ibq42d data)
		{
			if(acf!=null){
				acf.dq(data);
			}
			base.de(data);
		}

		public int ay(){
			return acf.GetRowCount();
		}
		public ibq42d ai(int index){
			return acf.GetText(index,ibq42d.a(""));
		}
		public ibq42d aj(int index){
			return acf.GetText(index,ibq42d.a("TxnType"));
		}
		public ibq42d ae(int index){
			return acf.GetText(index,ibq42d.a("TxnDate"));
		}
		public ibq42d p(int index){
			return acf.GetText(index,ibq42d.a("RefNumber"));
		}
		public ibq42d o(int index){
			return acf.GetText(index,ibq42d.a("LinkType"));
		}
		public ibq42d v(int index){
			return acf.GetText(index,ibq42d.a("Amount"));
		}

		/// <summary>
		/// ItemsAggregate is read from or written to ace depending on property.a(); a write returns
		/// an empty string, and every other name goes to the base class.
		/// </summary>
		protected internal override ibq42d dw(ibq42bg property)
		{
			if(property.a(ibq42d.a("ItemsAggregate"))){
				if(property.a()){
					return ace.GetItemsAggregate();
				} else {
					ace.SetItemsAggregate(property.b());
				}
 			} else {
 				return base.dw(property);
 			}
			return ibq42d.a("");
		}
	}
}
