/*
 * Keeps ten string slots. S fills them in order and overwrites slot 9 once all are full, and K
 * joins slots a to b with spaces.
 */
namespace telrira160V
{
	internal sealed class ppS
	{
		
		public string[] o;

		public int buh;
		
		internal ppS() 
		{
			o = new string[10];
			buh = 0;
		} //constructor

		internal void S(string a)
		{
			o[buh] = a;
			if (buh<9) buh++;
		}
		
		internal string K(int a, int b)
		{
			string q = o[a];
			while (a<b)
			{
				a++;
				q =  q + " " + o[a];
			}
			return q;
		}


	}
}
