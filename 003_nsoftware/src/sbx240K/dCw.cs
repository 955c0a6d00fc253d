/*
 * Holds archived file entries (dCB) and guards changes to the list. While D and S are both false,
 * the overridden hooks refuse entries whose o flag is set, reject a name that is already present,
 * and also process every entry under a removed folder. While S is false, each added entry gets
 * this list as fio and E as its v.
 */
using System.Collections;
namespace sbx240K
{
	[aO("ArchivedFileList", "ArchivedFile")]
	public class dCw : QC, IList  
	{
		protected internal bool E;
		protected internal bool D;
		protected internal bool S;

		/// <summary>
		/// An entry matches when its path starts with the folder path plus a backslash, after
		/// ZipPathNormalizeSlashes. When an entry's o is false, the index steps back one before the
		/// increment, so that position is read again after d().
		/// </summary>
		protected internal void J(dCB folder) 
		{
			if ( folder.dw() ) 
			{
				int index = 0;
				while (index < P()) 
				{
					if ( SBStrUtils.__Global.StringStartsWith(b(index).dr(), SBStrUtils.__Global.ZipPathNormalizeSlashes(folder.dr() + "\\")) ) 
					{
						int next = index;
						if ( !b(index).o ) next = next - 1;
						b(index).d();
						index = next;
					}
					index = index + 1;
				}
			}
		}
		
		protected internal override void gm() {
			// Returns when D or S is set, so the checks run only when both are false.
			if ((!D && !S) == false)
				return;
			
			int last = P() - 1;
			int index = 0;
			
			if (index <= last) {
				do {
					if ( b(index).o ) Qe.y(40894470, "Cannot delete file in archive");
					index++;
				} while (index <= last);
			}
		}

		protected internal override void vU(object item) 
		{
			if ((!D && !S) == false)
				return;
			int last = P() - 1;
			int index = 0;
			
			if (index <= last) {
					do {
						// Names are compared with the true flag against every existing entry, so
						// one match is enough to stop the add.
						if ( SBStrUtils.__Global.StringEquals((item as dCB).dr(), b(index).dr(), true) ) Qe.y(40894471, "The archive already contains file with this name");
						index = index + 1;
					} while (index <= last);
			}
		}
		
		protected internal override void Yo(int index, object item) {
			if ( !S ) {
				if ( item is dCB ) {
					(item as dCB).fio = this;
					(item as dCB).v = E;
				}
			}
		}
		
		protected internal override void vm(object item) {
			if ((!D && !S) == false)
				return;
			if ( item is dCB && (item as dCB).o ) Qe.y(40894470, "Cannot delete file in archive");
			if ( item is dCB ) J(item as dCB);
		}
		
		protected internal override void ve(int index) {
			if ((!D && !S) == false)
				return;
			if ( b(index).o ) Qe.y(40894470, "Cannot delete file in archive");
			J(b(index));
		}


		public override QC vn() 
		{
			return new dCw();
		}
		
		public override Qm vU() 
		{
			return new dCB();
		}

		public dCB b(int index) 
		{
			return (dCB) Q(index);
		}

		public dCw() : base() 
		{
		    D = false;
			S = false;
			E = false;
		}

		public override void vo() 
		{
			base.vo();
		}

		/// <summary>
		/// Accepts only another dCw as the source; any other type goes to Qe.Q before the base
		/// copy.
		/// </summary>
		public override void Ya(QC source) 
		{
			if ( !(source is dCw) ) Qe.Q();
			base.Ya(source);
		}
		
		[System.Runtime.CompilerServices.SpecialName]
		public void M(bool value)
		{
			S = value;
		}
	}
}
