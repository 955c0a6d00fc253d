/*
 * Typed list of XMLReference items built on ZC: sl and sv create a new list and a new item,
 * GetReference casts the entry from Q, and CG accepts only another XMLReferenceList.
 */
using System.Collections;
using sbx220v;

namespace sbx220v
{
	[Zd( "XMLReferenceList", "XMLReference")]
	public class XMLReferenceList : ZC, IList
	{
		public override ZC sl()
		{
			return new XMLReferenceList();
		}

		public override ZH sv()
		{
			return new XMLReference();
		}

		public XMLReference GetReference(int index)
		{
			XMLReferenceList self = this;
			return (XMLReference)self.Q(index);
		}

		public XMLReferenceList()
		{
		}

		public override void sG()
		{
			base.sG();
		}

		public override void CG(ZC a)
		{
			if (!(a is XMLReferenceList)) ZS.O();
			base.CG(a);
		}
	}
}
