/*
 * Plain data holder with public string and bool fields, two Odp and two Ods references, one Odd,
 * two lists that start empty and a byte array that starts null. It has no behavior of its own.
 */
using System.Collections;
using braranex;

namespace braranex
{
	internal sealed class OdA
	{
		public string a;

		public string m;

		public string C;

		public string S;

		public string V;

		public string w;

		public string H;

		public string p;

		public bool I;

		public bool W;

		public bool cvi;

		public bool Y;

		public string f;

		public string n;

		public string r;

		public string l;

		public string T;

		public bool N;

		public bool O;

		public bool v;

		public bool cvj;

		public Odp L;

		public Odp X;

		public Ods c;

		public Ods g;

		public Odd q;

		public bool cvm;

		public bool cvn;

		public ArrayList cvk = new ArrayList();

		public ArrayList D = new ArrayList();

		public byte[] cvl = null;

		public OdA()
		{
		}
	}
}
