using System;
using System.IO;


namespace nsoftware.RalnoLor {
///<summary>
///	This event fires for each file in the archive, just before each file is written.
/// 
///<para>This event is fired for each file in the local filesystem directory, just before the file is compressed or stored in the archive. The amount of the file to be compressed or stored can be controlled by setting the <c>Skip</c> parameter.</para>
/// 
///<para>To skip files in an input JAR file and keep the files in an output JAR file, create a temporary buffer (e.g. a MemoryStream) and write the bytes from the input JAR to the buffer. Then in <link JarBeginFileEventArgs.Skip, Skip> set to "true" and call <link Jar.Store, Store>.</para>
/// 
///<para>To skip files in an input JAR and add additional content, perform the steps described above and then call <link Jar.StartBlock, StartBlock>, 
///<link Jar.PutBlock, PutBlock> and <link Jar.EndBlock, EndBlock> to add the content. Any number of blocks and content can be added after an file.</para>
/// 
///</summary>		
public class JarBeginFileEventArgs : EventArgs {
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
	
	///<summary>
	///		The skip setting of the current file.
	///	</summary>
	///	<remarks>This parameter can be set to true (<c>Skip=true</c>) to skip the current file. Skipped files are neither compressed nor stored.
	///	JAR signature files cannot be skipped or updated.
	///		
	///	</remarks>
	public bool Skip{
		// The handler's value is read back after the event returns.
		get { return _Skip; }
		set { _Skip = value; }
	}
	
	#endregion


    #region Fields


      /// <summary>
      /// Not exposed through a public property.
      /// </summary>
      internal string Charset = null;
      /// <summary>
      /// This is a zero-based position in the file list. Only the component sets it; handlers can
      /// read it but not change it.
      /// </summary>
      internal int _Index = 0;
      /// <summary>
      /// This starts false, so every file is compressed or stored unless a handler sets it to true.
      /// </summary>
      internal bool _Skip = false;

    #endregion
}

}
