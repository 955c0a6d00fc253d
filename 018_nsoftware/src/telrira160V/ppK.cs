/*
 * Adds text labels to an integer enumerated field. The array a maps each index from 0 to D onto a
 * label, and base.D holds the selected index. Parsing accepts either a label or a number, and
 * output writes the label.
 */
using System;

namespace telrira160V
{
	internal sealed class ppK : ppY
	{
		internal string[] a;
		internal new int D;

		internal bool bul;
		
		internal ppK(object owner, int value, string namespac, string tName, int sDefIsAssoc, int fReadable, int fWritable, int maxIndex)
			: base(owner, value, namespac, tName, sDefIsAssoc, fReadable, fWritable) 
		{
			// a[0] is empty; labels 1 to maxIndex stay null until J(text, index) sets them, and BZ
			// expects them set before it compares.
			a=new string[maxIndex+1];
			a[0] = "";
			D=maxIndex;

			bul = true;
		}

		internal void J(string text, int index)
		{
			this.a[index]=text;
		}
		
		internal override string oq() 
		{
			if ((base.D<0)||(base.D>this.D)) return("Internal error! Malformed enumerated field!");
			return(a[base.D]);
		}
		
		
		internal override void oq(int value) 
		{
			if ((value<0)||(value>this.D))
			{
				throw new CT(104, "Illegal value "+value+" for enumerated field "+oL());
			}
			this.v(true);
			J(value);
		}
		
		internal override void BZ(string text) 
		{
			if (text.Equals("")) return;
			bool found = false;
			for(int index = 0 ; index < this.D + 1 ; index++) 
			{
				if (this.a[index].Equals(text)) 
				{
					found = true;
					base.D = index;
					break;
				}
			}
			if (found == false) 
			{
				try 
				{
					// Text that matches no label is read as a number. With labels up to index 3,
					// "2" selects 2, while "4" is stored and then rejected by the range check
					// below.
					base.D = Int32.Parse(text.Trim());
				} 
				catch (System.FormatException) 
				{
					base.D = 0;
					throw new CT(104, "Unrecognized value "+text+" in enumerated field "+oL());
				}
			}
			if ((base.D < 0)||(base.D > this.D))
			{
				throw new CT(104, "Illegal value "+text+" for enumerated field "+oL());
			}
		}
		
		
		internal override string oy() 
		{
			if ((!this.u())&&(this.oq().Length==0)) return "";
			return("<"+this.oL()+">"+this.oq()+"</"+this.oL()+">");
		}
		
		
		public bool u()
		{
			return bul;
		}
		
		public void i(bool value)
		{
			bul = value;
		}
	}
}
