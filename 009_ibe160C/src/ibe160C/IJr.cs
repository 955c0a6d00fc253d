using System;

namespace ibe160C
{
	//IBEDataElement class is the holder for a member of a composite: its position, rule, mandatory flag,
	//the values it sets or excludes and the loops it belongs to.
	internal sealed class IJr : uK
	{
		private IJK parent_ = null;
		private int pos = 0;
		private int rule = 0;
		private bool mandatory = false;
		private EngineArrayList values = new EngineArrayList();
		private EngineArrayList exclusives = new EngineArrayList();
		private EngineArrayList subLoops = new EngineArrayList();
		private EngineArrayList loops = new EngineArrayList();

		//local list containing all set/clr values
		private EngineArrayList valueList = null;
		
		public IJr() 
		{
		}

		public int w() 
		{
			return pos;
		}
		public void w(IJK parent) 
		{
			this.parent_ = parent;
		}
		public void m(int pos) 
		{
			this.pos = pos;
		}
		public void o(int rule) 
		{
			this.rule = rule;
		}
		public void F(bool mandatory) 
		{
			this.mandatory = mandatory;
		}
		public void y(string value, bool set) 
		{
			if (set)
				values.Add(value);
			else
				exclusives.Add(value);
		}
		public void n(string value) 
		{
			this.subLoops.Add(value);
		}
		public void v(IJt loop) 
		{
			this.loops.Add(loop);
		}
		
		/// <summary>
		/// The value list is built once and cached, so values added after the first call are not
		/// picked up.
		/// </summary>
		public EngineArrayList m() 
		{
			if (valueList == null) 
			{
				valueList = new EngineArrayList();
				
				if (mandatory && (parent_ != null)) 
				{	//the parent's placeholders are removed from the list
					// This merges the parent's names into subLoops, not into valueList, which
					// changes what the last step removes.
					SetListArray(subLoops, parent_.j(), false);
				}
				
				// A rule greater than zero names the position of another member whose value list
				// is merged in; two members that point at each other would recurse without end.
				if (rule > 0 && (parent_ != null)) 
				{ //gotta merge the values of the member at the rule position
					IJr m = parent_.U(rule);
					if (m != null)
						SetListArray(valueList, m.m(), false);
				}
					
				//merge the exclusives
				if (!mandatory)
					SetListArray(valueList, exclusives, true);
			
				//last but not least
				SetListArray(valueList, values, true);
				
				//remove the names of any sub-loop specified
				RemoveListArray(this.valueList, this.subLoops);
			}
			return valueList;
		}
		
		public bool W(string segId, string code, int pos, int len, int index) 
		{ 
			// When f is 0 the loop matches on segment id and position; otherwise it matches on
			// code; both also need equal length and index.
			if (this.loops.j() == 0) return false;
			for (int ix=0; ix < this.loops.j(); ix++)
			{
				IJt loop = (IJt)this.loops.T(ix);
				if (loop.f == 0) {
					if (loop.s.Equals(segId) && (loop.b == pos) && (loop.I == len))
						if (loop.A == index) return(true);					
				}
				else {
					if (loop.c.Equals(code) && (loop.I == len))
						if (loop.A == index) return(true);
				}
			}
			return(false);
		}
		
		
		//merges the values into the list, expanding the names that stand for a list of names when asked to.
		private void SetListArray(EngineArrayList mergeTo, EngineArrayList values, bool expand) 
		{
			int ix;
			
			for (ix=0; ix < values.j(); ix++) 
			{
				string name = (string) values.T(ix);
				if (expand) 
				{
					if (EdiUtils.x(name))
						EdiUtils.x(name, mergeTo);
					else
						mergeTo.Add(name);
				}
				else 
				{
					mergeTo.Add(name);
				}
			}
		}

		//removes the first occurrence of each of the values from the list.
		private void RemoveListArray(EngineArrayList removeFrom, EngineArrayList values) 
		{
			for (int ix=0; ix < values.j(); ix++) 
			{
				string name = (string) values.T(ix);
				for (int ix2=0; ix2 < removeFrom.j(); ix2++) 
				{
					if (name.Equals(removeFrom.T(ix2))) 
					{
						removeFrom.y(ix2);
						break;
					}
				}
			}
		}
			
	}
}
