/*
 * Event data holding a warning code and description, which callers can read but only internal code
 * sets.
 */
using System;

namespace nsoftware.IBizQB {
	public class SalesorderWarningEventArgs : EventArgs {
		#region Properties

		internal int _Code;
		public int Code {
			get { 
				int result = _Code; 
				return result; 
			}
		}
		internal string _Description;
		public string Description {
			get { 
				string result = _Description; 
				return result; 
			}
		}
		#endregion

		/// <summary>
		/// Code starts at zero and Description at null until assigned.
		/// </summary>
		public SalesorderWarningEventArgs() {}
	}
}
