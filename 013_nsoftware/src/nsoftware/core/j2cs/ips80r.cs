/*
 * Walks an ArrayList by position: bt reports whether an element remains at index, and bs returns
 * it and advances index. While list is null, bt returns false and bs throws ips80m.
 */
using System;
namespace nsoftware.core.j2cs{
	internal class ips80r {
		
		
		
		private int index;
		
		private System.Collections.ArrayList list;
		
		internal ips80r() {
			index = 0;
			list = null;
		}

		public virtual System.Object bs() {
			if ((list==null || index>list.Count))
				throw new ips80m();
			else
				return list[index++];
		}

		public virtual bool bt() {
			return (list==null || index>=list.Count)?false:true;
		}
	}
}
