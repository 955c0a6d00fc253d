using System;

namespace ibe160C
{
	internal sealed class ICf : ICA 
	{
		private int recordType = 1; // record type specification
		private EngineArrayList nodeList = new EngineArrayList();
		
		public ICf() 
		{
			this.recordType = 1;
			// Calls the base setter, because this class's own x(int) hides it and sets the record
			// type instead.
			base.x(1);
		}

		public int w() 
		{
			return this.recordType;
		}

		public void x(int value) 
		{
			this.recordType = value;
		}

		//Readonly property.
		public EngineArrayList j() 
		{
			return nodeList;
		}
		
		//this function is called to account for CMP's without any SDE's - meaning that the root is the CMP's code
		public void v() 
		{
			if (nodeList.j() > 0) 
			{ //first node in list is the child of this group
				Object child = nodeList.T(0);
				if (child is SegmentContainer) 
				{
					((SegmentContainer) child).P(true);
					if ((this.b().Length == 0))
						d(((ICA) child).b()); //so we can locate this parent from within the GetComments method
				}
			}
		}
	}
}
