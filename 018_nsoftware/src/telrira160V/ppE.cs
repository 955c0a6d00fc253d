/*
 * Represents a string field that keeps a current value h beside its initial value k, reports a
 * change when they differ, and writes itself as one XML element. Its setters all go through on,
 * which applies the D length limit only when v() is true; a D of zero means no limit.
 */
using System;


namespace telrira160V
{
	internal class ppE : Hz
	{
		protected internal string h;
		protected internal string k;
		protected internal int D;

		internal bool buk;

		internal ppE() 
		{
		}
		
		internal ppE(object owner, string value, string namespac, string tName, int sDefIsAssoc, int fReadable, int fWritable)
			: base(owner, namespac, tName, sDefIsAssoc, fReadable, fWritable) 
		{
			h=value;
			k=value;
			D=0;

			buk = true;
		}
		
		internal ppE(object owner, string value, string namespac, string tName, int sDefIsAssoc, int fReadable, int fWritable, int maxlen) 
			: base(owner, namespac, tName, sDefIsAssoc, fReadable, fWritable) 
		{
			h=value;
			k=value;
			D=maxlen;

			buk = true;
		}


		internal virtual void on(string a) 
		{
			if (a==null) 
			{
				h="";
			}
			else 
			{
				if (!this.v()) 
				{
					h=a;
				}
				else 
				{
					if ((a.Length<=D)||(D==0)) 
					{
						h=a;
					}
					else 
					{
						// The result of Jn.v(a, 0, D) is stored before the throw, so h changes
						// even though the call fails with CT(101).
						h=Jn.v(a, 0, D);
						throw new CT(101, "String "+a+" too long. Maximum length: "+D);
					}
				}
			}
		}
		
		internal void K(string a)
		{
			// Turns on v() before on runs, so the D limit applies to this value.
			this.v(true);
			on(a);
		}
		
		internal override void BZ(string a) 
		{
			on(a);
		}
		
		
		internal string Y()
		{
			return h;
		}
		
		internal override string oq() 
		{
			return h;
		}
		
		internal string G()
		{
			return k;
		}
		
		internal override bool oP() 
		{
			return(!h.Equals(k));    
		}
		
		internal override string oy() 
		{
			if ((!p())&&(h.Length==0))
			{
				return "";
			}
			return("<"+oL()+">"+Cz.b(h)+"</"+oL()+">");
		}

        public bool p()
        {
            return buk;
        }

        public void r(bool a)
        {
            buk = a;
        }


	}
}
