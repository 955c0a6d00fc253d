/*
 * Holds a string field whose general setter accepts a changed value only in one of two shapes,
 * unless one of two bypass checks holds: ten digits with a dash at index 2, or eleven digits with
 * dashes at indexes 3 and 6.
 */
using System;

namespace telrira160V
{
	internal sealed class ppD : ppE
	{
		internal ppD(object owner, string value, string namespac, string tName, int sDefIsAssoc, int fReadable, int fWritable)
			: base(owner, value, namespac, tName, sDefIsAssoc, fReadable, fWritable) 
		{
			this.D=0;
		}

		
		internal override void BZ(string a) 
		{
			// Stores the text as given, without the shape check that on applies.
			h=a;
		}
		
		
		internal override void on(string a) 
		{
			if (a==null) throw new CT(102);
			if (this.O())
			{
				h=a.Trim();
			}
			else 
			{
				if (((Hx)((Hz)this).G()).N("6.0"))
				{
					h=a.Trim();
				}
				else 
				{
					// Re-entering the initial value k is accepted without checking its shape.
					if (!a.Equals(k))
					{
						bool valid=true;
						string trimmed=a.Trim();
						if (trimmed.Length<10) throw new CT(102);
						// The shape is tested on the trimmed text, but h receives a as passed, so
						// " 12-3456789 " passes and keeps its spaces.
						if (trimmed.Length==10) 
						{
							for (int i=0; i<10; i++)
							{
								if (i==2)
									valid = valid && (trimmed[2]=='-');
								else
									valid = valid && ((trimmed[i]>='0')&&(trimmed[i]<='9'));
							}
						}
						else
						{
							valid = false;
						}
						if (!valid)
						{
							if (trimmed.Length==11) 
							{
								valid = true;
								for (int i=0; i<11; i++)
								{
									if ((i==3)||(i==6))
										valid = valid && (trimmed[i]=='-');
									else
										valid = valid && ((trimmed[i]>='0')&&(trimmed[i]<='9'));
								}
							}
						}
						if (!valid) throw new CT(102);
					}
					h=a;
				}
			}
		}
		
	}
}
