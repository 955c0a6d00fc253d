/*
 * A line group whose AddLine wraps each parsed line's XML in a new AdjustmentLine and appends it
 * to Lines.
 */
using System;
namespace App.Transactions
{
	internal sealed class SimpleLineGroup : LineGroupBase
	{
		internal SimpleLineGroup(System.Object x, System.String s1, System.String s, System.String s2, System.String s3, System.Int32 n, System.Int32 n1, System.Int32 n2):base(x, s1, s, s2, s3, n, n1, n2)
		{
		}
		
		public override void  AddLine(System.String s1)
		{
			Lines.Add(new AdjustmentLine(s1));
		}
	}
}
