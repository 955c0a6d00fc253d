using System;
using nsoftware.IPWorks;

namespace ipw240T
{
	internal sealed class DataQuery : System.ICloneable
	{
		/// <summary>
		/// Each XUM is created with the object, so these fields are never null, even after the
		/// parameterless constructor.
		/// </summary>
		private XUM field = new XUM();
		private XUM table = new XUM();
		private XUM sortOrder = new XUM();
		private XUM filter = new XUM();
		public DataQuery() { }
        public DataQuery(string field, string table, string sortOrder, string filter) 
        {
            this.field.r(field);
            this.table.r(table);
            this.sortOrder.r(sortOrder);
            this.filter.r(filter);
        }
        public string GetField() { return field.o(); }
        public void SetField(string field) { this.field.r(field); }
		public string GetTable() { return table.o(); }
		public void SetTable(string table) { this.table.r(table); }
		public string GetSortOrder() { return sortOrder.o(); }
		public void SetSortOrder(string sortOrder) { this.sortOrder.r(sortOrder); }
		public string GetFilter() { return filter.o(); }
		public void SetFilter(string filter) { this.filter.r(filter); }

        /// <summary>
        /// The copy gets its own four XUM instances holding the same values, so a setter called on
        /// either one does not change the other.
        /// </summary>
        public object Clone() { return new DataQuery(field.o(), table.o(), sortOrder.o(), filter.o()); }
    }
}
