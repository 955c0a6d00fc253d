using System;
using System.Drawing.Design;

namespace nsoftware.ZenviRio {
	/// <summary>Information about errors during data delivery.</summary>
	public class QbobjectErrorEventArgs : EventArgs {

		private int __ErrorCode;
		private String __Description;

		/// <summary>The QuickBooks specific error code.</summary>
		public int _ErrorCode {
			get { return __ErrorCode; }
			set { __ErrorCode = value; }
		}
		/// <summary>A message describing the error.</summary>
		public string _Description {
			get { return __Description; }
			set { __Description = value; }
		}
		#region Other Properties
		internal string Charset;
		/// <summary>
		/// Converts only what is already set, so assign _Description before Language. Charset is
		/// otherwise filled by FireError from obj.
		/// </summary>
		internal string Language {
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
