using System;


namespace nsoftware.RalnoLor {
///<summary>
///	This event is fired after each file is written to the archive.
/// 
///<para>This event is fired for each file in the local filesystem directory, just after a file is compressed or stored in the archive by <c>StoreFile</c> (see <link JarBeginFileEventArgs, JarBeginFileEventArgs>).</para>
///</summary>		
public class JarEndFileEventArgs : EventArgs {
	#region Properties
	
	///<summary>
	///		The index of the current file.
	///	</summary>
	///	<remarks>
	///		This parameter indicates the index of the current file, which can be between 0 and <c>FileCount</c>-1.
	///		
	///	</remarks>
	public int Index{
		get { return _Index; }
	}
	
	#endregion


    #region Fields


      /// <summary>
      /// Not exposed through a public property.
      /// </summary>
      internal string Charset = null;
      /// <summary>
      /// This is zero-based and matches the Index from the BeginFile event for the same file.
      /// </summary>
      internal int _Index = 0;

    #endregion
}

}
