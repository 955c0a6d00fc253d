/*
 * Represents an integer field that holds a current value D and an initial value g, reports a
 * change when they differ, and always writes its element.
 */
using System;

namespace telrira160V
{
	internal class ppY : Hz
	{
		protected internal int D;
		protected internal int g;
		
		internal ppY() 
		{
		}
		
		internal ppY(object owner, int value, string namespac, string tName, int sDefIsAssoc, int fReadable, int fWritable)
			: base(owner, namespac, tName, sDefIsAssoc, fReadable, fWritable) 
		{
			D=value;
			g=value;
		}

		internal void J(int value)
		{
			D=value;
		}
		
		internal virtual void oq(int value) 
		{
			// Sets v() before storing, unlike J, which stores directly.
			this.v(true);
			J(value);
		}
		
		internal override void BZ(string text) 
		{
			if (text.Equals("")) return;
			int parsed;
			try 
			{
				// Surrounding spaces are trimmed; on a format failure the exception is replaced by
				// CT(105) and D keeps its old value.
				parsed=Int32.Parse(text.Trim());
			}
			catch (System.FormatException) 
			{
				parsed = 0;
				throw new CT(105, "Failure to parse integer "+text);
			}
			D = parsed;
		}
		
		internal override string oq() 
		{
			return ""+D;
		}
		
		internal int u()
		{
			return D;
		}
		
		internal override bool oP() 
		{
			return(D!=g);    
		}
		
		internal override string oy() 
		{
			return("<"+oL()+">"+D+"</"+oL()+">");
		}
	}
}
