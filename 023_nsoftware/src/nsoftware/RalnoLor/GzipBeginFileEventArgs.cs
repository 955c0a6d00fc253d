using System;
using Archiving;

namespace nsoftware.RalnoLor {
	/// <summary>The event arguments for the BeginFile event. </summary>
	public class GzipBeginFileEventArgs : EventArgs {
		internal string Charset = null;
		
		
		/// <summary>
		/// Use this index to look up the entry, for example through GetEntryProperty.
		/// </summary>
		internal int _Index = 0;
		/// <summary>
		///  Index of the file that is about to be read or written. 
		/// </summary>
		public int Index { get { return _Index;} }
	
		
		
		
		
		/// <summary>
		/// Default false: unless a handler sets it, every file is written.
		/// </summary>
		internal bool _Skip = false;
		/// <summary>
		///  Used to skip a file when the tar stream is being written. 
		/// </summary><remarks>
		/// If Skip is set by the application, this file is not written to the tar stream.<br/> <br/> To use this event, call SetTarStream before calling either StoreFile or Store. As each file is written to the tarstream the provider will fire this event. If Skip is set false the file will be written to the tarstream. Files can be skipped by setting Skip to true.<br/> <br/> To figure out which file the call to BeginFile represents use the Index parameter<br/> For example,<br/> <code>
		/// void tarWriter_BeginFile(object sender, GzipBeginFileEventArgs e)
		/// { 
		///     String filename = tar.GetEntryProperty(e.Index, "Filename");
		///     e.Skip = true;
		/// }
		/// </code><br/> <br/> The Skip parameter is only relevant when writing a tarfile, and will have no effect when called in reading mode.
		/// </remarks>
		public bool Skip {
			get {
				return _Skip;
			}
			set {
				// Has no effect when reading, only while writing a tar stream.
				_Skip = value;
			}
		}
		
	}
	
}
