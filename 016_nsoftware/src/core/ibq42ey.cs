/*
 * Keeps five ibq42q fields in step as one value. b(ibq42d) splits a string into them with ibq42g,
 * a() joins them back, and a(int) and b(int) pass one code to each field's k.
 */
namespace nsoftware.core
{
	using nsoftware.core.j2cs;
	
	internal class ibq42ey:ibq42br
	{
		internal ibq42q c;
		internal ibq42q d;
		internal ibq42q e;
		internal ibq42q avw;
		internal ibq42q avx;
		
		/// <summary>
		/// The argument order differs from the field order: A_1 goes to e and A_2 to avx.
		/// </summary>
		internal ibq42ey(ibq42q A_0, ibq42q A_1, ibq42q A_2, ibq42q A_3, ibq42q A_4)
		{
			avw = A_0;
			avx = A_2;
			c = A_3;
			d = A_4;
			e = A_1;
		}
		
		internal ibq42d a()
		{
			ibq42d result;
			if (!avw.GetText().c(""))
			{
				result = avw.GetText();
			}
			else
			{
				// Each non-empty part gets a trailing space, and d is appended as is, so e="A",
				// avx="", c="B" and d="C" give "A B C".
				ibq42d vResult = ibq42d.a("");
				if (!e.GetText().c(""))
				{
					vResult = ibq42d.a(vResult, ibq42d.a(e.GetText(), ibq42d.a(" ")));
				}
				if (!avx.GetText().c(""))
				{
					vResult = ibq42d.a(vResult, ibq42d.a(avx.GetText(), ibq42d.a(" ")));
				}
				if (!c.GetText().c(""))
				{
					vResult = ibq42d.a(vResult, ibq42d.a(c.GetText(), ibq42d.a(" ")));
				}
				vResult = ibq42d.a(vResult, d.GetText());
				result = vResult;
			}
			return result;
		}
		
		internal void b(ibq42d A_0)
		{
			ibq42g vNameParser = new ibq42g();
			
			bool vParsed = vNameParser.b(A_0);
			
			avw.SetTextUnmarked(vNameParser.d());
			e.SetTextUnmarked(vNameParser.a());
			avx.SetTextUnmarked(vNameParser.e());
			c.SetTextUnmarked(vNameParser.c());
			d.SetTextUnmarked(vNameParser.b());
			// When avw.ds() holds and avx.ai() is 0, neither branch runs and no k code is set.
			if (avw.ds() && (avx.ai() != 0))
			{
				a(2);
			}
			else if (!(avw.ds()))
			{
				a(1);
			}//if
		}
		
		internal void a(ibq42d A_0)
		{
			avw.d(true);
			avx.d(true);
			c.d(true);
			d.d(true);
			e.d(true);
			
			b(A_0);
		}
		
		public void a(int A_0)
		{
			avx.k(A_0);
			c.k(A_0);
			d.k(A_0);
			e.k(A_0);
		}
		
		public void b(int A_0)
		{
			a(A_0);
			avw.k(A_0);
		}
	}
}
