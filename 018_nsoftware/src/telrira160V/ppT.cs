/*
 * Represents a boolean field that tracks change with its own flag instead of comparing against the
 * initial value, and writes 1 or 0 inside an XML element.
 */
using System;


namespace telrira160V
{
	internal sealed class ppT : Hz
	{
		private bool current;
		private bool initial;
		
		private bool changed;
		
		internal ppT(object owner, bool value, string namespac, string tName, int sDefIsAssoc, int fReadable, int fWritable)
			: base(owner, namespac, tName, sDefIsAssoc, fReadable, fWritable) 
		{
			this.current=value;
			this.initial=value;
		}

		internal void a(bool value)
		{
			current=value;
			changed=true;
		}
		
		internal void M(bool value) 
		{
			this.v(true);
			a(value);
		}
		
		internal override void BZ(string text) 
		{
			// Empty text leaves both the value and the change flag untouched; any accepted
			// spelling sets the flag, even when the value stays the same.
			if (text.Equals("")) return;
			if (text.Equals("true")) current = true;
			else if (text.Equals("True")) current = true;
			else if (text.Equals("false")) current = false;
			else if (text.Equals("False")) current = false;
			else if (text.Equals("1")) current = true;
			else if (text.Equals("0")) current = false;
			else throw new CT(107, "Failure to parse "+text+" as boolean (must be 'true' or 'false')");
			changed=true;
		}
		
		internal override string oq() 
		{
			if (current) return "1";
			else return "0";
		}
		
		internal bool a()
		{
			return current;
		}	
		
		internal override bool oP() 
		{
			return(changed);    
		}
		
		internal override string oy() 
		{
			return("<"+oL()+">"+oq()+"</"+oL()+">");
		}	
		
		/// <summary>
		/// Clears the change flag, so oP reports false until the next set.
		/// </summary>
		internal void b()
		{
			changed = false;
		}
	}
}
