using System;
using System.Drawing.Design;

namespace nsoftware.ZenviRio {
	/// <summary>Fired when a warning occurs.</summary>
	public class QbobjectWarningEventArgs : EventArgs {

		private int __Code;
		private String __Description;

		/// <summary>A QuickBooks specific error code. Currently always 0.</summary>
		public int _Code {
			get { return __Code; }
			set { __Code = value; }
		}
		/// <summary>A message describing the warning.</summary>
		public string _Description {
			get { return __Description; }
			set { __Description = value; }
		}
		#region Other Properties
		internal string Charset;
		internal string Language {
			// Converts only a description already set, so assign _Description first. _Code is left
			// untouched.
			set {
				Charset = ZenviRioUtils.GetCharset(value);
				if(__Description != null) {
					__Description = ZenviRioUtils.ConvertString(__Description, Charset);
				}
			}
		}
		#endregion
	}
}
