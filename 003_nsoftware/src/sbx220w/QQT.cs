/*
 * Declares a list type tagged "SSHTermList". Its factory methods return a fresh QQT list and fresh
 * QQc items.
 */
using System.Collections;
namespace sbx220w
{
	[zr("SSHTermList", "SSHTerm")]
	public class QQT : zm, System.Collections.IList
	{
		public override zm Lc()
		{
			return new QQT();
		}

		public override zs Lq()
		{
			return new QQc();
		}

		public QQT()
		{
		}

		public override void Lu()
		{
			base.Lu();
		}

		public override void ku(zm a)
		{
			if (!(a is QQT))
			{
				zE.Y();
			}
			base.ku(a);
		}
	}
}
