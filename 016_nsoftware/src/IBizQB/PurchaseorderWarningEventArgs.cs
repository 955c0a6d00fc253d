/*
 * Event data for a warning: a numeric code and description, read publicly, set through internal
 * fields.
 */
using System;
namespace nsoftware.IBizQB
{
	
	public class PurchaseorderWarningEventArgs : EventArgs
	{
		
		
		public int Code 
		{ 
			get {return _Code;} 
		}
		internal int _Code; 
		
		
		public string Description 
		{ 
			get {return _Description;} 
		}
		internal string _Description; 
		
		/// <summary>
		/// Code stays 0 and Description null until assigned.
		/// </summary>
		public PurchaseorderWarningEventArgs()
		{
		}
	}
}
