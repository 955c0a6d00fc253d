/*
 * Holds a string key and two counters; x sets the height and clears the found count at once, and
 * ICf copies a child's key in through d.
 */
namespace ibe160C
{
	internal class ICA : uK 
	{
		private int lastFound = 0;
		private int keyHeight = 0;
		private string idRoot = ""; // key
		
		public ICA() 
		{
			this.lastFound = 0;
			this.keyHeight = 0;
		}
		
		public void x(int value) 
		{
			this.lastFound = 0;
			this.keyHeight = value;
		}
		
		//GetterSetter
		public string b() 
		{
			return idRoot;
		}

		public void d(string value) 
		{
			idRoot = value;
		}
		
		public int A() 
		{
			return lastFound;
		}
		
		public void m(int value) 
		{
			lastFound = value;
		}
	}
}
