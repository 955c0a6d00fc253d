/*
 * Keeps a list of dmd entries, each holding an id and a dfK payload, and does every write under a
 * shared resource lock taken from the pool. G stores data by reusing the first entry whose y()
 * holds, or by appending a new one. J passes every payload and entry to Qe.G and empties the list.
 * vo runs J before giving up the list and handing the lock back to the pool.
 */
using SBUtils;
using SBSharedResource;
using System.Collections;

namespace sbx240K
{
	public class dHz : Qf
	{
		protected ArrayList items;
		protected SBSharedResource.TElSharedResource sharedResource;
		protected int maxItems;
		
		protected void BeginWrite()
		{
			this.sharedResource.WaitToWrite();
		}
		
		protected void EndWrite()
		{
			this.sharedResource.Done();
		}
		
		public dHz()
		{
			this.items = new ArrayList();
			this.sharedResource = SBSharedResource.__Global.SharedResourcePool().Acquire();
			this.maxItems = 100;
		}
		
		public override void vo()
		{
			dHz self = this;
			self.J();
			object released = this.items;
			Qe.G(ref released);
			this.items = (ArrayList) released;
			SBSharedResource.__Global.SharedResourcePool().NeoReleaseAndNil(ref this.sharedResource);
		}
		
		public void G(long id, dfK data)
		{
			dHz self = this;
			// BeginWrite is paired with EndWrite in the finally, so the lock is given up even when
			// storing data throws.
			self.BeginWrite();
			try
			{
				dmd entry = null;
				int last = this.items.Count - 1;
				int index = 0;
				if (index <= last)
				{
					last++;
					
					do
					{
						if ((this.items[index] as dmd).y())
						{
							entry = this.items[index] as dmd;
							break;
						}
						
						index++;
					}
					while (!(index == last));
				}
				
				// A reused entry is reset with k(false) and the new id; when data is given, its
				// existing dfK, or a new one if it had none, is filled through YB.
				if (entry != null)
				{
					entry.k(false);
					entry.G(id);
					// A null data releases the old payload of the reused entry and clears its
					// reference.
					if (data == null)
					{
						if (entry.J() != null)
						{
							dfK stale = entry.J();
							object released = stale;
							Qe.G(ref released);
							stale = (dfK) released;
							entry.F((dfK)null);
						}
					}
					else
					{
						if (entry.J() == null)
							entry.F(new dfK());
						
						entry.J().YB(data);
					}
				}
				else
				{
					// A new entry gets this list through E and a fresh dfK filled from data
					// through YB.
					entry = new dmd();
					entry.E(this);
					entry.k(false);
					entry.G(id);
					entry.F(new dfK());
					entry.J().YB(data);
					this.items.Add(entry);
				}
			}
			finally
			{
				self.EndWrite();
			}
		}
		
		public void J()
		{
			dHz self = this;
			self.BeginWrite();
			try
			{
				int last = this.items.Count - 1;
				int index = 0;
				if (index <= last)
				{
					last++;
					
					do
					{
						dfK data;
						object released;
						if ((this.items[index] as dmd).J() != null)
						{
							data = (this.items[index] as dmd).J();
							released = data;
							Qe.G(ref released);
							data = (dfK) released;
						}
						
						// Each entry goes through Qe.G after its payload, and Clear then drops all
						// references in one step.
						dmd entry = this.items[index] as dmd;
						released = entry;
						Qe.G(ref released);
						entry = (dmd) released;
						index++;
					}
					while (!(index == last));
				}
				
				this.items.Clear();
			}
			finally
			{
				self.EndWrite();
			}
		}
	}
}
