/*
 * Declares a list type tagged "ConnectionInfoList". Its factory methods return a fresh QQf list
 * and fresh QQr items, and its ku checks the source type before the base copy.
 */
using System.Collections;
namespace sbx220w
{
	[zr("ConnectionInfoList", "ConnectionInfo")]
	public class QQf : zm, System.Collections.IList
	{
		public override zm Lc()
		{
			return new QQf();
		}

		public override zs Lq()
		{
			return new QQr();
		}

		public QQf()
		{
		}

		public override void Lu()
		{
			base.Lu();
		}

		public override void ku(zm a)
		{
			if (!(a is QQf))
			{
				zE.Y();
			}
			base.ku(a);
		}
	}
}
