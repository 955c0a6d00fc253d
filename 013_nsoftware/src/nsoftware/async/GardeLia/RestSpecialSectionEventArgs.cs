using System;
using FtpClient;

namespace nsoftware.@async.GardeLia {
	/// <summary>
	///   The arguments to the SpecialSection event.
	/// </summary>
	public class RestSpecialSectionEventArgs : EventArgs {
		
		/// <summary>
		///   Identifies the special section being received.
		/// </summary>
		public string SectionId { 
			get {
					return _SectionId; }
		}
		
		/// <summary>
		///   The contents of the special section.
		/// </summary>
		public string Text { 
			get {
					return _Text; }
		}
		
		#region Internal Implementation
		
		/// <summary>
		/// Charset is not read; SectionId tells which kind of section Text holds.
		/// </summary>
		internal string Charset = null;
		internal string _SectionId = null;
		/// <summary>
		/// Null until the component assigns the section contents.
		/// </summary>
		internal string _Text = null;
		public RestSpecialSectionEventArgs() { }
		#endregion
	}
}
