/*
 * Holds an id, a container entry and a flag, and answers questions about the entry's innermost
 * element. B(entry) first passes the entry's element to its owner's W, then follows OQ links to
 * the last element and returns it only when OK() holds. Every query goes through B(entry) and
 * falls back to false or an empty array when it yields null. K and B pick out key containers
 * (IDv), and h and V check the object type of IDa elements held in IDu containers.
 */
using System.Collections;

namespace talvilin
{
	internal sealed class IDD : SBBaseClasses.TSBDisposableBase
	{
		protected internal long gsa;

		protected internal IDb gsb;

		protected internal bool f;

		protected internal ArrayList N;

		protected internal IEO B(IDb entry)
		{
			entry.M.W(entry.A());
			IEO element = entry.A();
			while (element.OQ() != null)
			{
				element = element.OQ();
			}
			if (element == null || !element.OK())
			{
				return null;
			}
			return element;
		}

		public IDD(long id, IDb entry, bool flag)
		{
			gsa = id;
			gsb = entry;
			f = flag;
			N = new ArrayList();
		}

		public override void Destroy()
		{
			object list = N;
			SBUtils.__Global.FreeAndNil(ref list);
			N = (ArrayList)list;
			base.Destroy();
		}

		public bool K()
		{
			return gsb is IDv;
		}

		public bool B()
		{
			if (gsb is IDv)
			{
				IDh keyElement = (IDh)(object)B(gsb);
				// A resolved IDh counts only when its O is 1, 2 or 3; any other value gives false.
				if (keyElement != null && (keyElement.O == 1 || keyElement.O == 2 || keyElement.O == 3))
				{
					return true;
				}
			}
			return false;
		}

		public bool h()
		{
			if (gsb is IDu)
			{
				IDa objectElement = (IDa)(object)B(gsb);
				if (objectElement != null)
				{
					return objectElement.B();
				}
			}
			return false;
		}

		public bool V()
		{
			if (gsb is IDu)
			{
				IDa objectElement = (IDa)(object)B(gsb);
				if (objectElement != null)
				{
					return objectElement.i();
				}
			}
			return false;
		}

		public byte[] i()
		{
			IEO element = B(gsb);
			if (element != null)
			{
				return element.M();
			}
			return SBUtils.__Global.EmptyArray();
		}

		public byte[] g()
		{
			IEO element = B(gsb);
			if (element != null)
			{
				return element.C();
			}
			return SBUtils.__Global.EmptyArray();
		}

		public byte[] l()
		{
			IEO element = B(gsb);
			if (element != null)
			{
				return element.W();
			}
			return SBUtils.__Global.EmptyArray();
		}
	}
}
