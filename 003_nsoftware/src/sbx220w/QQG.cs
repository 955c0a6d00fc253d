/*
 * Declares a list type tagged "SSHInfoList". Its factory methods return a fresh QQG list and fresh
 * QQO items.
 */
using System.Collections;
namespace sbx220w
{
	[zr("SSHInfoList", "SSHInfo")]
	public class QQG : zm, System.Collections.IList
	{
		public override zm Lc()
		{
			return new QQG();
		}

		public override zs Lq()
		{
			return new QQO();
		}

		public QQG()
		{
		}

		public override void Lu()
		{
			base.Lu();
		}

		public override void ku(zm a)
		{
			if (!(a is QQG))
			{
				zE.Y();
			}
			base.ku(a);
		}
	}
}
